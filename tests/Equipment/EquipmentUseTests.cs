/*
 * Checks how an equipment item follows the activities it is used with: the item reports a change
 * when it is added to or removed from an activity, its use chart's total grows with new runs, and
 * a history-page splitter is placed from the saved list height. The base class puts a trial
 * application in place for each test.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.SportTracks;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Equipment.Preferences;
using DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView.Pages;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using Xunit;

namespace DravoVanSoftware.Tests.Equipment
{
    /// <summary>
    /// The equipment view's use figures: the list and the use chart follow an item's activities,
    /// and the history page shows its activity list above the chart.
    /// </summary>
    [Collection("Application instance")]
    public class EquipmentUseTests : TrialApplicationScope
    {
        /// <summary>
        /// Adds an activity starting at 08:00 UTC the given number of days before today, with 30
        /// route points 10 s apart (290 s), each 0.0003 degrees further north. Every call gives the
        /// same route.
        /// </summary>
        private static IActivity Run(Logbook logbook, int daysAgo)
        {
            DateTime start = DateTime.SpecifyKind(DateTime.UtcNow.Date.AddDays(-daysAgo).AddHours(8), DateTimeKind.Utc);
            IActivity activity = logbook.Activities.Add(start);
            activity.GPSRoute = new GPSRoute2();
            for (int i = 0; i < 30; i++)
                activity.GPSRoute.Add(start.AddSeconds(10 * i), new GPSPoint(47.5f + i * 0.0003f, 8.2f, 400));
            return activity;
        }

        [Fact]
        public void GivingAnActivityTheItemReportsTheItemsUse()
        {
            Logbook logbook = new Logbook();
            IEquipmentItem shoes = logbook.Equipment.Add();
            IActivity activity = Run(logbook, 3);
            // Holds the last property name raised. It is reset before the removal so the second
            // check cannot pass on the name left by the addition.
            string changed = null;
            shoes.PropertyChanged += (sender, e) => changed = e.PropertyName;

            // The list that changes belongs to the activity, yet the item itself must report the
            // change.
            activity.EquipmentUsed.Add(shoes);
            Assert.Equal("ActivitiesUsedWith", changed);

            changed = null;
            activity.EquipmentUsed.Remove(shoes);
            Assert.Equal("ActivitiesUsedWith", changed);
        }

        [Fact]
        public void UseChartFollowsTheItemsActivities()
        {
            Logbook logbook = new Logbook();
            IEquipmentItem shoes = logbook.Equipment.Add();
            Run(logbook, 10).EquipmentUsed.Add(shoes);
            using (EquipmentUseChart chart = new EquipmentUseChart())
            {
                chart.Size = new System.Drawing.Size(400, 200);
                chart.EquipmentItem = shoes;
                // The last point of the first curve is the use so far, which here comes from the
                // single run ten days back.
                double before = chart.GraphPane.CurveList[0].Points[chart.GraphPane.CurveList[0].Points.Count - 1].Y;

                // The item is not set on the chart again, so the chart must follow the new
                // activity by itself. An identical run doubles the total, which is checked to
                // three decimals.
                Run(logbook, 2).EquipmentUsed.Add(shoes);

                double after = chart.GraphPane.CurveList[0].Points[chart.GraphPane.CurveList[0].Points.Count - 1].Y;
                Assert.Equal(2 * before, after, 3);
            }
        }

        [Fact]
        public void HistoryPageKeepsItsListHeight()
        {
            using (Form form = new Form())
            using (EquipmentItemHistoryPage page = new EquipmentItemHistoryPage())
            {
                form.ClientSize = new System.Drawing.Size(600, 500);
                page.Dock = DockStyle.Fill;
                form.Controls.Add(page);
                page.Preferences = EquipmentPreferences.Instance;
                form.PerformLayout();
                page.Size = new System.Drawing.Size(600, 500);

                SplitContainer split = (SplitContainer)typeof(EquipmentItemHistoryPage)
                    .GetField("mainSplitContainer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);
                Assert.Equal(EquipmentPreferences.Instance.EquipmentView.HistoryPage.List.Height, split.SplitterDistance);
            }
        }

        [Fact]
        public void SavedListHeightIsRestoredIntoASplitterNotYetLaidOut()
        {
            HistoryPagePreferences preferences = new HistoryPagePreferences();
            preferences.List.Height = 600;
            using (Panel panel = new Panel())
            {
                // As in designer code, the splitter is docked and the panel sized while layout is
                // suspended, and layout resumes without running: the splitter keeps its small size.
                SplitContainer split = new SplitContainer();
                panel.SuspendLayout();
                split.Dock = DockStyle.Fill;
                split.FixedPanel = FixedPanel.Panel1;
                split.Orientation = Orientation.Horizontal;
                panel.Controls.Add(split);
                panel.Size = new System.Drawing.Size(2000, 1600);
                panel.ResumeLayout(false);

                // Constructing the controller is enough to apply the saved height of 600.
                new SplitContainerController(split, preferences.List, "Height");

                // The splitter is still much smaller than 600 px, so this passes only if its size
                // does not cut the restored value down.
                Assert.Equal(600, split.SplitterDistance);
            }
        }
    }
}
