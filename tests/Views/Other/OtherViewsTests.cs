/*
 * Tests the athlete, equipment, routes and browser plug-ins' actions and pages against an empty
 * Logbook wrapped in a TestApplication. The constructor makes that application the current
 * instance and hands it to each of the four plug-ins, and xUnit builds a new test class object per
 * test, so every test gets its own logbook. Actions that open modal dialogs run through
 * RunAnswering, whose timer ticks run inside the dialog's modal message loop and answer each form.
 * Some page state that the UI shows only through controls is reached through private fields by
 * reflection, and view requests are checked in TestApplication.shownViews.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Xml;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Settings;
using DravoVanSoftware.SportTracks.Plugin.Athlete;
using DravoVanSoftware.SportTracks.Plugin.Athlete.Views.AthleteView.Actions;
using DravoVanSoftware.SportTracks.Plugin.Athlete.Views.AthleteView.Pages;
using DravoVanSoftware.SportTracks.Plugin.Browser;
using DravoVanSoftware.SportTracks.Plugin.Browser.Actions;
using DravoVanSoftware.SportTracks.Plugin.Browser.Preferences;
using DravoVanSoftware.SportTracks.Plugin.Browser.Views;
using DravoVanSoftware.SportTracks.Plugin.Equipment;
using DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView.Actions;
using DravoVanSoftware.SportTracks.Plugin.Routes;
using DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView.Actions;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.Util;
using Xunit;

using Application = DravoVanSoftware.SportTracks.Application;

namespace DravoVanSoftware.Tests.Views.Other
{
    /// <summary>
    /// The athlete, equipment, routes and browser views' actions and pages on a logbook made here,
    /// with the program's own application in its trial state. Dialogs the actions open are
    /// answered by a timer.
    /// </summary>
    [Collection("Application instance")]
    public class OtherViewsTests : ApplicationInstanceScope
    {
        private readonly TestApplication application;
        private readonly Logbook logbook;

        /// <summary>
        /// The configuration is loaded and the application set as the instance before any plug-in
        /// receives it, so the plug-ins' pages and actions use this logbook.
        /// </summary>
        public OtherViewsTests()
        {
            ApplicationConfiguration.LoadConfiguration();
            logbook = new Logbook();
            application = TestApplication.Create(logbook);
            SetInstance(application);
            AthletePlugin.Instance.Application = application;
            EquipmentPlugin.Instance.Application = application;
            RoutesPlugin.Instance.Application = application;
            BrowserPlugin.Instance.Application = application;
        }

        /// <summary>
        /// Runs the action while a timer handles each modal form it opens.
        /// </summary>
        private static void RunAnswering(IAction action, Action<Form> answer)
        {
            // A Windows Forms timer ticks on the UI thread's message loop. That is why it keeps
            // firing while action.Run blocks inside ShowDialog.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                // OpenForms is copied with ToList so that answering, which may close a form, never
                // enumerates the live collection.
                foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
                {
                    if (form.Modal && form.Visible)
                        answer(form);
                }
            };
            timer.Start();
            // The finally block stops the timer even if the action throws. Otherwise it would go
            // on answering forms opened by later tests.
            try
            {
                action.Run(Rectangle.Empty);
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
        }

        /// <summary>
        /// Setting DialogResult on a modal form closes it with that result.
        /// </summary>
        private static void RunAnswering(IAction action, DialogResult answer)
        {
            RunAnswering(action, delegate(Form form) { form.DialogResult = answer; });
        }

        /// <summary>
        /// Each date is added by answering the add dialog with that date, after which the action
        /// selects the new date. Kilograms are set so that the typed 71.5 is stored as 71.5 kg.
        /// Clearing asks first: No keeps both entries, and Yes removes the selected date's entry.
        /// </summary>
        [Fact]
        public void AthleteEntriesAreAddedOnTheChosenDateAndOneIsClearedWhenConfirmed()
        {
            ((SystemPreferences)application.SystemPreferences).WeightUnits = DravoVanSoftware.Common.Data.Measurement.Weight.Units.Kilogram;
            TestSelection selection = new TestSelection();
            AddAthleteInfoAction add = new AddAthleteInfoAction(application, selection);
            AthleteHistoryEntryDetailPage page = new AthleteHistoryEntryDetailPage();
            page.Application = application;
            page.SelectionProvider = selection;

            DateTime[] dates = { DateTime.Today.AddDays(-2), DateTime.Today.AddDays(-1) };
            float[] kilograms = { 71.5f, 70.5f };
            for (int i = 0; i < dates.Length; i++)
            {
                // The date is declared inside the loop so that each dialog delegate captures its
                // own iteration's date rather than a shared variable.
                DateTime date = dates[i];
                RunAnswering(add, delegate(Form form)
                {
                    ((AddAthleteInfo)form).Date = date;
                    form.DialogResult = DialogResult.OK;
                });
                Assert.Equal(date, Assert.IsType<DateTime>(Assert.Single(selection.SelectedItems)));

                // The detail page writes the typed weight into the selected date's entry.
                IList<IControlModelAccessor> accessors = (IList<IControlModelAccessor>)typeof(AthleteHistoryEntryDetailPage)
                    .GetField("modelAccessors", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);
                IList<DravoVanSoftware.Common.Visuals.TextBox> textBoxes = (IList<DravoVanSoftware.Common.Visuals.TextBox>)typeof(AthleteHistoryEntryDetailPage)
                    .GetField("allTextControls", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);
                // Index 0 pairs the first text box with the first accessor. UpdateModel pushes the
                // typed text into the entry of the selected date, and "N1" gives one decimal
                // place.
                textBoxes[0].Text = kilograms[i].ToString("N1");
                accessors[0].UpdateModel();
            }

            // Dates are sorted before comparing, so the order EntryDates returns does not matter.
            // The weight is compared to one decimal place.
            Assert.Equal(dates, logbook.Athlete.InfoEntries.EntryDates.OrderBy(d => d).ToArray());
            Assert.Equal(71.5f, logbook.Athlete.InfoEntries.EntryForDate(dates[0]).WeightKilograms, 1);

            ClearAthleteInfoAction clear = new ClearAthleteInfoAction(application, selection);
            selection.SelectedItems = new object[] { dates[0] };
            // Clear is enabled only once a date is selected.
            Assert.True(clear.Enabled);
            RunAnswering(clear, DialogResult.No);
            Assert.Equal(2, logbook.Athlete.InfoEntries.EntryDates.Count);
            RunAnswering(clear, DialogResult.Yes);
            Assert.Equal(new[] { dates[1] }, logbook.Athlete.InfoEntries.EntryDates.ToArray());
        }

        /// <summary>
        /// Another logbook opened: the details page shows the selected date's values from that
        /// logbook, not the previous one's.
        /// </summary>
        [Fact]
        public void AthleteDetailsFollowTheOpenedLogbook()
        {
            TestSelection selection = new TestSelection();
            AthleteHistoryEntryDetailPage page = new AthleteHistoryEntryDetailPage();
            page.Application = application;
            page.SelectionProvider = selection;
            // This runs on the fresh empty logbook, so the call gives today an entry that then
            // takes the weight.
            logbook.Athlete.InfoEntries.EntryForDate(DateTime.Today).WeightKilograms = 70;
            selection.SelectedItems = new object[] { DateTime.Today };
            IList<DravoVanSoftware.Common.Visuals.TextBox> textBoxes = (IList<DravoVanSoftware.Common.Visuals.TextBox>)typeof(AthleteHistoryEntryDetailPage)
                .GetField("allTextControls", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);
            Assert.NotEqual("", textBoxes[0].Text);

            // The private logbook field is swapped and then announced. The page has to reread from
            // the new logbook, where today has no entry, so its text box empties.
            application.SetField("logbook", new Logbook());
            application.OnPropertyChanged("Logbook");
            Assert.Equal("", textBoxes[0].Text);
        }

        /// <summary>
        /// The weight chart's span: none for a date before the first entry, the signed change
        /// over the part of a range that lies on the curve.
        /// </summary>
        [Fact]
        public void WeightChartSpanCoversOnlyTheDatesOnItsCurve()
        {
            ((SystemPreferences)application.SystemPreferences).WeightUnits = DravoVanSoftware.Common.Data.Measurement.Weight.Units.Kilogram;
            // Entries lie two days ago (75 kg) and today (74 kg). The chart starts four days back,
            // before the first entry, and the initial call selects no range.
            logbook.Athlete.InfoEntries.EntryForDate(DateTime.Today.AddDays(-2)).WeightKilograms = 75;
            logbook.Athlete.InfoEntries.EntryForDate(DateTime.Today).WeightKilograms = 74;
            DravoVanSoftware.SportTracks.UI.Controls.Chart.AthleteHistoryChart chart = new DravoVanSoftware.SportTracks.UI.Controls.Chart.AthleteHistoryChart();
            chart.SetAthlete(logbook.Athlete, DateTime.Today.AddDays(-4), DateTime.MinValue);
            ZedGraph.CurveItem curve = chart.GraphPane.CurveList[0];
            Assert.Empty(DravoVanSoftware.SportTracks.UI.Controls.Chart.CurveItemSelectionExtensions.Selection(curve).RangeSelection);

            // The range from four days back to tomorrow is wider than the curve, which spans only
            // the two entries. The signed change is therefore 74 − 75 = −1.0 kg.
            chart.SetSelectedDates(DateTime.Today.AddDays(-4), DateTime.Today.AddDays(1));
            Assert.Equal("-1.0", DravoVanSoftware.SportTracks.UI.Controls.Chart.CurveItemSelectionExtensions.CalculateSpanLabel(curve, chart.GraphPane));
        }

        [Fact]
        public void AthleteEntriesSortByTheirCustomFieldColumn()
        {
            // A number field for athlete entries. The comparer below is created from the key
            // "Custom." followed by the field's id.
            ICustomDataFieldDefinition resting = logbook.CustomDataFieldDefinitions.Add(CustomDataFieldDefinitions.StandardObjectType(typeof(IAthleteInfoEntry)),
                CustomDataFieldDefinitions.StandardDataType(CustomDataFieldDefinitions.StandardDataTypes.NumberDataTypeId), "Resting heart rate");
            IAthleteInfoEntry earlier = logbook.Athlete.InfoEntries.EntryForDate(DateTime.Today.AddDays(-1));
            IAthleteInfoEntry later = logbook.Athlete.InfoEntries.EntryForDate(DateTime.Today);
            earlier.SetCustomDataValue(resting, 60.0);
            later.SetCustomDataValue(resting, 50.0);

            IComparer<IAthleteInfoEntry> comparer = DravoVanSoftware.SportTracks.UI.Comparer.AthleteInfoEntryComparer.Create(logbook, "Custom." + resting.Id, true);
            // Later (50) sorts before earlier (60), so the order follows the field's values and
            // not the dates.
            Assert.True(comparer.Compare(later, earlier) < 0);
        }

        [Fact]
        public void TrialAddsTwoEquipmentItemsAndRefusesTheThird()
        {
            // The application is unlicensed, so the trial limit applies.
            Assert.False(application.IsLicensed);
            TestSelection selection = new TestSelection();
            AddEquipmentItemAction add = new AddEquipmentItemAction(application, selection);
            // The first two adds open no dialog, which is why they run without RunAnswering: a
            // dialog there would block the test. Each add selects the new item.
            add.Run(Rectangle.Empty);
            object first = Assert.Single(selection.SelectedItems);
            add.Run(Rectangle.Empty);
            object second = Assert.Single(selection.SelectedItems);
            Assert.Equal(2, logbook.Equipment.Count);
            Assert.NotSame(first, second);
            Assert.Contains((IEquipmentItem)second, logbook.Equipment);

            // Once there are two items, the action is greyed and running it only shows one dialog,
            // which is answered with OK. The count stays at two.
            Assert.True(add.Greyed);
            int dialogs = 0;
            RunAnswering(add, delegate(Form form) { dialogs++; form.DialogResult = DialogResult.OK; });
            Assert.Equal(1, dialogs);
            Assert.Equal(2, logbook.Equipment.Count);

            // Duplicating is adding too.
            DuplicateEquipmentItemAction duplicate = new DuplicateEquipmentItemAction(selection);
            Assert.True(duplicate.Greyed);
            RunAnswering(duplicate, delegate(Form form) { dialogs++; form.DialogResult = DialogResult.OK; });
            Assert.Equal(2, dialogs);
            Assert.Equal(2, logbook.Equipment.Count);
        }

        /// <summary>
        /// Adding selects the new route. Duplicating copies its name and GPS points into a separate
        /// GPSRoute object and asks the routes view to show the copy by its reference id. Removing
        /// asks first: No keeps the copy and Yes deletes it.
        /// </summary>
        [Fact]
        public void RoutesAreAddedDuplicatedAndRemovedWhenConfirmed()
        {
            TestSelection selection = new TestSelection();
            AddRouteAction add = new AddRouteAction(application, RoutesPlugin.Instance.Preferences.RoutesView.List, selection);
            add.Run(Rectangle.Empty);
            IRoute route = Assert.Single(logbook.Routes);
            Assert.Same(route, Assert.Single(selection.SelectedItems));

            route.Name = "Harbour loop";
            route.GPSRoute = new DravoVanSoftware.Common.Data.GPS.GPSRoute2();
            route.GPSRoute.Add(new DateTime(2026, 3, 14, 10, 0, 0, DateTimeKind.Utc), new DravoVanSoftware.Common.Data.GPS.GPSPoint(51.50f, -0.12f, 10));
            route.GPSRoute.Add(new DateTime(2026, 3, 14, 10, 5, 0, DateTimeKind.Utc), new DravoVanSoftware.Common.Data.GPS.GPSPoint(51.51f, -0.11f, 12));
            DuplicateRouteAction duplicate = new DuplicateRouteAction(selection);
            duplicate.Run(Rectangle.Empty);
            Assert.Equal(2, logbook.Routes.Count);
            IRoute copy = logbook.Routes.Single(r => r != route);
            Assert.Contains("Harbour loop", copy.Name);
            Assert.Equal(2, copy.GPSRoute.Count);
            Assert.NotSame(route.GPSRoute, copy.GPSRoute);
            Assert.Contains(application.shownViews, v => v.Key == StandardViewIds.Routes && v.Value.Contains("id=" + copy.ReferenceId));

            RemoveRouteAction remove = new RemoveRouteAction(application, selection);
            selection.SelectedItems = new object[] { copy };
            RunAnswering(remove, DialogResult.No);
            Assert.Equal(2, logbook.Routes.Count);
            RunAnswering(remove, DialogResult.Yes);
            Assert.Same(route, Assert.Single(logbook.Routes));
        }

        /// <summary>
        /// Adding to favorites does not change the favorites itself. It asks to show the
        /// organize-favorites view with a page string, and passing that string to ShowPage appends
        /// the shortcut as the last item of the root folder.
        /// </summary>
        [Fact]
        public void AddToFavoritesPutsTheShownPageInTheFavoritesAndItIsSaved()
        {
            TestSelection selection = new TestSelection();
            selection.SelectedItems = new object[] { new UrlShortcut(null, "Trail conditions", "http://127.0.0.1/trails") };
            new AddToFavoritesAction(application, selection).Run(Rectangle.Empty);
            KeyValuePair<Guid, string> shown = Assert.Single(application.shownViews);
            Assert.Equal(OrganizeFavoritesView.ViewId, shown.Key);

            new OrganizeFavoritesView().ShowPage(shown.Value);
            BrowserFavorites favorites = BrowserPlugin.Instance.Favorites;
            UrlShortcut added = favorites.RootFolder.Items.OfType<UrlShortcut>().Last();
            Assert.Equal("Trail conditions", added.Name);
            Assert.Equal("http://127.0.0.1/trails", added.Url);
            Assert.Same(favorites.RootFolder, added.ParentFolder);

            // The plug-in's options keep the new favorite.
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement node = xmlDoc.CreateElement("Plugin");
            BrowserPlugin.Instance.WriteOptions(xmlDoc, node);
            // The shortcut is removed after writing, so finding it again after ReadOptions shows
            // that it came from the written XML.
            favorites.RootFolder.Items.Remove(added);
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
            // Binds the "ns" prefix to the empty namespace, which ReadOptions receives with the
            // node.
            nsmgr.AddNamespace("ns", "");
            BrowserPlugin.Instance.ReadOptions(xmlDoc, nsmgr, node);
            Assert.Contains(BrowserPlugin.Instance.Favorites.RootFolder.Items.OfType<UrlShortcut>(), s => s.Url == "http://127.0.0.1/trails");
        }
    }
}
