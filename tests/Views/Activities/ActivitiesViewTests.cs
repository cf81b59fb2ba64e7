/*
 * Tests the activities and reports views on a logbook built in code. The constructor creates a
 * TestApplication around a new logbook, fills the private fields the views read, and installs it
 * both as the shared instance and as the activities plug-in's application. Dialogs opened by the
 * actions are answered from a Windows Forms timer that runs while the modal loop waits. The report
 * test stands in for the main window with an object whose only set field is the side bar's
 * calendar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Settings;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView;
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Actions;
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Pages;
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using DravoVanSoftware.SportTracks.Util;
using Xunit;

using Application = DravoVanSoftware.SportTracks.Application;
using Column = DravoVanSoftware.Common.Visuals.TreeList.Column;

namespace DravoVanSoftware.Tests.Views.Activities
{
    /// <summary>
    /// The activities and reports views on a logbook made here: the add and remove actions, a lap
    /// added through the splits page, and the report list's totals per month. The application is
    /// the program's own in its trial state, with a calendar of its own instead of the main window.
    /// </summary>
    [Collection("Application instance")]
    public class ActivitiesViewTests : ApplicationInstanceScope
    {
        private readonly TestApplication application;
        /// <summary>
        /// xUnit creates a new instance for each test, so every test starts with an empty logbook.
        /// </summary>
        private readonly Logbook logbook;

        public ActivitiesViewTests()
        {
            ApplicationConfiguration.LoadConfiguration();
            logbook = new Logbook();
            application = TestApplication.Create(logbook);
            // Display options and logbook property-change events are set through private fields;
            // the zone selection test reads DisplayOptions afterwards.
            application.SetField("displayOptions", new DravoVanSoftware.SportTracks.Data.Options.DisplayOptions());
            application.SetField("logbookEvents", new DravoVanSoftware.SportTracks.Events.ApplicationLogbookPropertyChangeEvents(application));
            SetInstance(application);
            ActivitiesPlugin.Instance.Application = application;
        }

        /// <summary>Noon of a local day, as the logbook keeps it (UTC).</summary>
        private static DateTime LocalNoon(int year, int month, int day)
        {
            // Local noon is converted to UTC; in a UTC+1 zone, for example, it becomes 11:00 UTC
            // the same day.
            return new DateTime(year, month, day, 12, 0, 0, DateTimeKind.Local).ToUniversalTime();
        }

        /// <summary>
        /// Runs the action while a timer answers the confirmation dialog it opens.
        /// </summary>
        private static void RunAnswering(IAction action, DialogResult answer)
        {
            // A Windows Forms timer ticks on this thread's message loop, which the modal dialog
            // keeps running, so a tick can answer the dialog while action.Run is still blocked.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                // The forms are copied to a list first, because setting DialogResult closes the
                // form and changes OpenForms.
                foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
                {
                    if (form is MessageDialog && form.Visible)
                    {
                        // The timer stops before answering so that a later tick cannot answer
                        // another dialog.
                        timer.Stop();
                        form.DialogResult = answer;
                    }
                }
            };
            timer.Start();
            try
            {
                // If the action opens no dialog, Run returns normally and the finally block stops
                // the timer.
                action.Run(Rectangle.Empty);
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
        }

        [Fact]
        public void ActionsAddAnActivityOnTheCalendarDayAndRemoveItOnlyWhenConfirmed()
        {
            // The calendar's selected day becomes the date of the added activity.
            application.calendar.Selected = new DateTime(2026, 3, 14);
            TestSelection selection = new TestSelection();

            AddActivityAction add = new AddActivityAction(application, selection);
            int added = 0;
            IList selectedOnAdd = null;
            // The selection is captured at the moment the event fires, to show that the new
            // activity is already selected.
            add.ItemAdded += delegate { added++; selectedOnAdd = selection.SelectedItems; };
            add.Run(Rectangle.Empty);

            IActivity activity = Assert.Single(logbook.Activities);
            Assert.Equal(1, added);
            Assert.Same(activity, Assert.Single(selectedOnAdd));
            Assert.Equal(new DateTime(2026, 3, 14), activity.StartTime.ToLocalTime().Date);
            // The activity has a date but no start time, because the calendar gives only a day.
            Assert.False(activity.HasStartTime);

            RemoveActivityAction remove = new RemoveActivityAction(application, selection);
            selection.SelectedItems = new object[0];
            // Refresh recomputes Enabled from the current selection: nothing selected means
            // disabled.
            remove.Refresh();
            Assert.False(remove.Enabled);

            selection.SelectedItems = new object[] { activity };
            remove.Refresh();
            Assert.True(remove.Enabled);

            // Answering No keeps the activity; answering Yes below removes it.
            RunAnswering(remove, DialogResult.No);
            Assert.Same(activity, Assert.Single(logbook.Activities));

            RunAnswering(remove, DialogResult.Yes);
            Assert.Empty(logbook.Activities);
        }

        [Fact]
        public void ClosingTheLogbookClearsTheZoneSelections()
        {
            // The Logbook change is raised, the logbook field is cleared, and the change is raised
            // again, after which the speed zone selection must be empty.
            application.OnPropertyChanged("Logbook");
            application.SetField("logbook", null);
            application.OnPropertyChanged("Logbook");
            Assert.Null(application.DisplayOptions.SelectedSpeedZone);
        }

        /// <summary>The splits page showing an activity of 30 minutes at 3 m/s (5.4 km).</summary>
        private ActivitySplitsPage SplitsPageOnNewActivity(out IActivity activity)
        {
            DateTime start = LocalNoon(2026, 3, 14);
            activity = logbook.Activities.Add(start);
            activity.Category = ActivityCategory.FindCategoryById(logbook.ActivityCategories, ActivityCategory.MyCategories_ID);
            activity.DistanceMetersTrack = new DravoVanSoftware.Common.Data.DistanceDataTrack2();
            // A sample every 10 s from 0 to 1800 s at 3 m per second gives 181 points ending at
            // 5400 m.
            for (int second = 0; second <= 1800; second += 10)
            {
                activity.DistanceMetersTrack.Add(start.AddSeconds(second), second * 3.0f);
            }

            ActivitySplitsPage page = new ActivitySplitsPage();
            page.Application = application;
            page.ThemeChanged(application.VisualTheme);
            TestSelection selection = new TestSelection();
            // The selection provider is attached before the activity is selected.
            page.SelectionProvider = selection;
            selection.SelectedItems = new object[] { activity };
            return page;
        }

        [Fact]
        public void SplitsChartPlotsTheSplitsOfTheChosenType()
        {
            IActivity activity;
            ActivitySplitsPage page = SplitsPageOnNewActivity(out activity);
            ActivitySplitsChart chart = (ActivitySplitsChart)typeof(ActivitySplitsPage).GetField("chart", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);

            page.SplitType = ActivitySplit.SplitTypes.Kilometer;
            // 5.4 km makes five full kilometres plus 0.4 km, so six labels; two-kilometre splits
            // make 2, 2 and 1.4 km, so three labels.
            Assert.Equal(6, chart.GraphPane.XAxis.Scale.TextLabels.Length);
            page.SplitType = ActivitySplit.SplitTypes.TwoKilometer;
            Assert.Equal(3, chart.GraphPane.XAxis.Scale.TextLabels.Length);
        }

        [Fact]
        public void SplitsPageAddsALapEndingAtTheChosenTime()
        {
            IActivity activity;
            ActivitySplitsPage page = SplitsPageOnNewActivity(out activity);
            // Custom time splits are chosen before the add button is pressed.
            page.SplitType = ActivitySplit.SplitTypes.CustomTime;

            // The page's add button opens the add-lap dialog; the lap ends 10 minutes in.
            Timer timer = new Timer();
            timer.Interval = 50;
            // The same timer pattern as RunAnswering, but it fills the add-lap dialog with a
            // 10-minute end time and confirms it with OK.
            timer.Tick += delegate
            {
                foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
                {
                    AddLap dialog = form as AddLap;
                    if (dialog != null && dialog.Visible)
                    {
                        timer.Stop();
                        dialog.EndTime = TimeSpan.FromMinutes(10);
                        dialog.DialogResult = DialogResult.OK;
                    }
                }
            };
            timer.Start();
            try
            {
                // The private button handler takes no parameters, so it is invoked with null
                // arguments.
                typeof(ActivitySplitsPage).GetMethod("OnAddSplitButtonClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, null);
            }
            finally
            {
                timer.Dispose();
            }

            ILapInfo lap = Assert.Single(activity.Laps);
            // The single lap starts at the activity's start and lasts until the chosen 10 minutes.
            Assert.Equal(activity.StartTime, lap.StartTime);
            Assert.Equal(TimeSpan.FromMinutes(10), lap.TotalTime);
            // The lap just added can be edited.
            Control edit = (Control)typeof(ActivitySplitsPage).GetField("editSplitButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);
            Assert.True(edit.Enabled);
        }

        [Fact]
        public void StartTimeTypedAsAnHourThenPmIsThatHourOfTheAfternoon()
        {
            // For example, "7 pm" is 7 plus 12 hours, so 19:00.
            Assert.Equal(new TimeSpan(19, 0, 0), TextUtils.ParseTimeOfDayText("7 pm"));
        }

        [Fact]
        public void ReportListTotalsTheActivitiesOfEachMonth()
        {
            // Two activities fall in March and one in April.
            IActivity[] activities = new IActivity[]
            {
                logbook.Activities.Add(LocalNoon(2026, 3, 3)),
                logbook.Activities.Add(LocalNoon(2026, 3, 20)),
                logbook.Activities.Add(LocalNoon(2026, 4, 2)),
            };
            float[] kilometers = { 5, 7, 10 };
            for (int i = 0; i < activities.Length; i++)
            {
                // Entered totals are used instead of tracks: March has 5 + 7 = 12 km, April has 10
                // km, and each activity lasts 30 minutes.
                activities[i].UseEnteredData = true;
                activities[i].TotalDistanceMetersEntered = kilometers[i] * 1000;
                activities[i].TotalTimeEntered = TimeSpan.FromMinutes(30);
            }

            // The list selects the main window's calendar day on its first fill: a window holding
            // only its side bar's calendar.
            object sideBar = FormatterServices.GetUninitializedObject(typeof(DravoVanSoftware.SportTracks.UI.Controls.SideBar));
            object window = FormatterServices.GetUninitializedObject(typeof(DravoVanSoftware.SportTracks.MainWindow));
            GC.SuppressFinalize(sideBar);
            GC.SuppressFinalize(window);
            sideBar.GetType().GetField("calendar", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(sideBar, new Calendar());
            window.GetType().GetField("sideBar", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(window, sideBar);
            application.SetField("mainWindow", window);
            ReportsActivityList list = new ReportsActivityList();
            list.Logbook = logbook;
            list.DistanceUnits = Length.Units.Kilometer;
            // GroupBy takes the enum member's name as a string.
            list.GroupBy = GroupedActivities.GroupBy.Month.ToString();
            list.SetActivities(activities);

            // The totals row is filtered out, which leaves one group per month.
            IList<GroupedActivities> months = ((IList)list.RowData).OfType<GroupedActivities>()
                .Where(group => !GroupedActivities.IsTotalsRow(group)).ToList();
            Assert.Equal(2, months.Count);
            GroupedActivities march = months.Single(group => group.AllContainedItems.Contains(activities[0]));
            GroupedActivities april = months.Single(group => group.AllContainedItems.Contains(activities[2]));
            Assert.Equal(2, march.AllContainedItems.Count);

            Column distance = list.Columns.Single(column => column.Id == DravoVanSoftware.SportTracks.Plugin.Activities.Controls.ActivityList.ColumnIds.TotalDistance);
            // The labels are parsed in the current culture and compared to one decimal place.
            Assert.Equal(12.0, double.Parse(list.LabelProvider.GetText(march, distance)), 1);
            Assert.Equal(10.0, double.Parse(list.LabelProvider.GetText(april, distance)), 1);
        }
    }
}
