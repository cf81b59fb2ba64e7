using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Pages;
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView;
using DravoVanSoftware.Tests.ImportExport;
using Xunit;
using Application = DravoVanSoftware.SportTracks.Application;

namespace DravoVanSoftware.Tests.Edit
{
    /// <summary>
    /// The splits page's lap list: the split types it offers and the buttons of the lap it selects.
    /// </summary>
    [Collection("Application instance")]
    public class LapsTests
    {
        [Fact]
        public void EverySplitTypeIsKeptInTheDisplayOptions()
        {
            foreach (ActivitySplit.SplitTypes type in Enum.GetValues(typeof(ActivitySplit.SplitTypes)))
            {
                Assert.Equal(type, ActivitySplit.GetSplitType(ActivitySplit.GetLapsType(type)));
            }
        }

        [Fact]
        public void TheLapJustAddedCanBeEdited()
        {
            ImportFixture fixture = new ImportFixture();
            DateTime start = new DateTime(2024, 7, 2, 18, 0, 0, DateTimeKind.Utc);
            IActivity activity = fixture.AddActivity(start);
            activity.DistanceMetersTrack = new DistanceDataTrack2();
            for (int second = 0; second <= 1800; second += 10)
            {
                activity.DistanceMetersTrack.Add(start.AddSeconds(second), second * 3.0f);
            }
            ActivitiesPlugin.Instance.Application = Application.Instance;
            ActivitySplitsPage page = new ActivitySplitsPage();
            page.Application = Application.Instance;
            page.ThemeChanged(Application.Instance.VisualTheme);
            Selection selection = new Selection();
            page.SelectionProvider = selection;
            selection.SelectedItems = new object[] { activity };
            page.SplitType = ActivitySplit.SplitTypes.CustomTime;

            Timer timer = new Timer();
            timer.Interval = 50;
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
                typeof(ActivitySplitsPage).GetMethod("OnAddSplitButtonClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, null);
            }
            finally
            {
                timer.Dispose();
            }

            Assert.Single(activity.Laps);
            Control edit = (Control)typeof(ActivitySplitsPage).GetField("editSplitButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);
            Assert.True(edit.Enabled);
        }

        [Fact]
        public void AnEmptyDistanceMarkerBoxKeepsTheDistance()
        {
            ImportFixture fixture = new ImportFixture();
            AddDistanceMarker add = new AddDistanceMarker();
            add.Activity = fixture.AddActivity(new DateTime(2024, 7, 2, 18, 0, 0, DateTimeKind.Utc));
            add.DistanceMeters = 200;
            BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            ((Control)typeof(AddDistanceMarker).GetField("txtDistanceRepeating", flags).GetValue(add)).Text = "";
            typeof(AddDistanceMarker).GetMethod("txtDistanceRepeating_Validated", flags).Invoke(add, new object[] { null, EventArgs.Empty });

            Assert.Equal(200f, add.DistanceMeters);
            add.Dispose();
        }

        private class Selection : ISelectionProvider
        {
            private IList selected = new object[0];

            public IList SelectedItems
            {
                get { return selected; }
                set
                {
                    selected = value;
                    if (SelectedItemsChanged != null) SelectedItemsChanged(this, EventArgs.Empty);
                }
            }

            public event EventHandler SelectedItemsChanged;
        }
    }
}
