/*
 * A daily-activity page that shows heart rate zones in a tree list above a heart rate chart, split
 * by a horizontal splitter. It supplies its list, chart and splitter to the
 * ActivityZoneTreeChartPage base through overridden properties, and the base does the shared
 * zone-list and chart work. The zone category comes from the application's display options and,
 * when none is chosen there, from the activity's category. A category picked in the list is
 * written to the display options, and OnDisplayOptionsPropertyChanged copies the chosen category
 * back into the list and redraws the chart.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Pages
{
    /// <summary>
    /// Workout page: the activity's heart rate zones in a tree list and its heart rate in a chart.
    /// </summary>
    internal class ActivityWorkoutPage : ActivityZoneTreeChartPage
    {
        private IContainer components;
        private SplitContainer splitContainer;
        private HeartRateZoneInfoList zonesList;
        protected ActivityDetailChartWithBanner chart;

        public ActivityWorkoutPage()
            : base(new Guid("5d2b1c6e-4f3a-4a8e-9c1d-2b7e8f0a6c41"))
        {
            // zonesList and chart are created in InitializeComponent, so it must run before the
            // handlers below are attached or they would hit null fields.
            InitializeComponent();

            // Rebuilds the tree each time the list is shown or hidden.
            zonesList.VisibleChanged += delegate { RefreshTreeList(); };
            // The choice is kept in the shared display options; OnDisplayOptionsPropertyChanged
            // follows "SelectedHeartRateZone".
            zonesList.ZoneCategoryChanged += delegate
            {
                Application.DisplayOptions.SelectedHeartRateZone = zonesList.ZoneCategory;
                RefreshTreeList();
            };
            // Selection changes in the list go to the base page's handler.
            zonesList.SelectedItemsChanged += delegate { OnListSelectedItemsChanged(); };

            // The chart offers these six standard providers, fetched from the plug-in by name in
            // this order.
            ConfigureChart(new IActivityDetailsChartDataProvider[] {
                ActivitiesPlugin.Instance.StandardDetailChartProviderForName("HeartRateDistance"),
                ActivitiesPlugin.Instance.StandardDetailChartProviderForName("HeartRateTime"),
                ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ZoneAverageHeartRate"),
                ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ZoneMaximumHeartRate"),
                ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ZoneDistance"),
                ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ZoneTime")
            });
        }

        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit dispose and only if it was set;
            // base.Dispose runs in every case.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            splitContainer = new SplitContainer();
            zonesList = new HeartRateZoneInfoList();
            chart = new ActivityDetailChartWithBanner();
            splitContainer.Panel1.SuspendLayout();
            splitContainer.Panel2.SuspendLayout();
            splitContainer.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer
            // 
            splitContainer.Dock = DockStyle.Fill;
            splitContainer.FixedPanel = FixedPanel.Panel1;
            splitContainer.Location = new Point(0, 0);
            splitContainer.Name = "splitContainer";
            splitContainer.Orientation = Orientation.Horizontal;
            splitContainer.Panel1.Controls.Add(zonesList);
            splitContainer.Panel1MinSize = 38;
            splitContainer.Panel2.Controls.Add(chart);
            splitContainer.Size = new Size(400, 279);
            splitContainer.SplitterDistance = 128;
            splitContainer.SplitterWidth = 3;
            splitContainer.TabIndex = 0;
            // 
            // zonesList
            // 
            zonesList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            zonesList.BackColor = Color.Transparent;
            zonesList.Border = ControlBorder.Style.SmallRoundShadow;
            zonesList.CheckBoxes = false;
            zonesList.DefaultIndent = 15;
            zonesList.DefaultRowHeight = -1;
            zonesList.GroupBy = "";
            zonesList.HeaderRowHeight = 21;
            zonesList.Location = new Point(0, 0);
            zonesList.Margin = new Padding(0);
            zonesList.MultiSelect = false;
            zonesList.Name = "zonesList";
            zonesList.NumHeaderRows = TreeList.HeaderRows.Auto;
            zonesList.NumLockedColumns = 1;
            zonesList.RowAlternatingColors = true;
            zonesList.RowHotlightColor = Color.FromArgb(200, 51, 153, 255);
            zonesList.RowHotlightColorText = SystemColors.HighlightText;
            zonesList.RowHotlightMouse = false;
            zonesList.RowSelectedColor = SystemColors.Highlight;
            zonesList.RowSelectedColorText = SystemColors.HighlightText;
            zonesList.RowSeparatorLines = true;
            zonesList.ShowLines = false;
            zonesList.ShowPlusMinus = false;
            zonesList.SimpleMultiSelect = false;
            zonesList.Size = new Size(400, 128);
            zonesList.SortAscend = true;
            zonesList.SortColumn = "";
            zonesList.TabIndex = 5;
            // 
            // chart
            // 
            chart.Dock = DockStyle.Fill;
            chart.Location = new Point(0, 0);
            chart.Name = "chart";
            chart.Size = new Size(400, 148);
            chart.TabIndex = 9;
            // 
            // ActivitySpeedPage
            // 
            AutoScaleMode = AutoScaleMode.None;
            Controls.Add(splitContainer);
            Name = "ActivityWorkoutPage";
            splitContainer.Panel1.ResumeLayout(false);
            splitContainer.Panel2.ResumeLayout(false);
            splitContainer.ResumeLayout(false);
            ResumeLayout(false);
        }

        #region Properties
        public override string PageName
        {
            get { return Properties.Resources.UI_Views_Activities_ActivityPage_Workout_Title; }
        }

        protected override Preferences.ZoneChartPagePreferences GetPagePreferences(Preferences.ActivityPreferences preferences)
        {
            return preferences.DailyActivityView.WorkoutPage;
        }

        protected override ZoneInfoList ZonesList
        {
            get { return zonesList; }
        }

        protected override ActivityDetailChartWithBanner Chart
        {
            get { return chart; }
        }

        protected override SplitContainer ListChartSplitContainer
        {
            get { return splitContainer; }
        }

        protected override IZoneCategoryList LogbookZoneCategories
        {
            // Null while no logbook is loaded.
            get { return Logbook == null ? null : Logbook.HeartRateZones; }
        }

        protected override IZoneCategory SelectedZoneCategory
        {
            // Null until Application is set, which makes GetZoneCategoryInfo fall back to the
            // activity's own category.
            get { return Application != null ? Application.DisplayOptions.SelectedHeartRateZone : null; }
        }

        /// <summary>
        /// Zones of the category chosen in the display options, else of the activity's category.
        /// </summary>
        protected override ZoneCategoryInfo GetZoneCategoryInfo(IActivity activity)
        {
            if (activity == null) return null;
            // The display-option choice wins over the category. For example, with no display
            // choice and an activity category that has no heart rate zone set, both checks give
            // null and no zone info is returned.
            IZoneCategory zoneCategory = SelectedZoneCategory;
            if (zoneCategory == null) zoneCategory = activity.Category.HeartRateZone;
            if (zoneCategory == null) return null;
            // The zone breakdown comes from the shared activity info cache for the chosen
            // category.
            return ActivityInfoCache.Instance.GetInfo(activity).HeartRateZoneInfo(zoneCategory);
        }
        #endregion

        protected override void OnDisplayOptionsPropertyChanged(string propertyName)
        {
            // Only this property is handled here; every property, this one included, still goes on
            // to the base.
            if (propertyName == "SelectedHeartRateZone")
            {
                // Keeps the list in step when the choice changes outside this page, then redraws
                // the chart for the new zones.
                ZonesList.ZoneCategory = SelectedZoneCategory;
                RefreshChart();
            }
            base.OnDisplayOptionsPropertyChanged(propertyName);
        }
    }
}
