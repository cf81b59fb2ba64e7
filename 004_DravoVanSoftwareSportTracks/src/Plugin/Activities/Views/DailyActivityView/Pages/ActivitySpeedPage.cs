/*
 * Shows speed or pace zones for the selected activity in a tree list above a chart, inside a
 * horizontal split container. The chosen zone category is stored in
 * Application.DisplayOptions.SelectedSpeedZone. Picking a category in the list writes it there. A
 * "SelectedSpeedZone" display option change sets the list's category and redraws the chart. When
 * no category is chosen, zone data falls back to the activity category's speed zone, then to the
 * logbook's first speed zone. Page name and zone range text follow the speed units of the selected
 * activity, or of the selected category when no activity is selected.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Pages
{
	/// <summary>
	/// Control for showing zones in tree list and activity details in a chart.
	/// </summary>
	internal class ActivitySpeedPage : ActivityZoneTreeChartPage
	{
        private IContainer components;
        private SplitContainer splitContainer;
        private SpeedZoneInfoList zonesList;
        protected ActivityDetailChartWithBanner chart;

        public ActivitySpeedPage()
            : base(new Guid("7eb793b8-a0af-4cf5-8141-c9f7247e7590"))
        {
            InitializeComponent();

            // Zone bounds are formatted per call from the page's current units and distance, so
            // they change with the selection.
            zonesList.RangeTextProvider = new SpeedRangeTextProvider(this);

            zonesList.VisibleChanged += delegate { RefreshTreeList(); };
            // Stores the list's category in the display options, shared with other views, then
            // rebuilds the tree list.
            zonesList.ZoneCategoryChanged += delegate
                                                            {
                                                                Application.DisplayOptions.SelectedSpeedZone = zonesList.ZoneCategory;
                                                                RefreshTreeList();
                                                            };
            zonesList.SelectedItemsChanged += delegate { OnListSelectedItemsChanged(); };

            // Six chart providers, looked up by name in a fixed order, handed to the base class to
            // set up the chart.
            ConfigureChart(ActivitiesPlugin.Instance.StandardDetailChartProviderForName("SpeedDistance"),
                           ActivitiesPlugin.Instance.StandardDetailChartProviderForName("SpeedTime"),
                           ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ZoneSpeed"),
                           ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ZoneSpeedVsAverage"),
                           ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ZoneDistance"),
                           ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ZoneTime")
                           );
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            splitContainer = new SplitContainer();
            zonesList = new SpeedZoneInfoList();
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
            Name = "ActivitySpeedPage";
            splitContainer.Panel1.ResumeLayout(false);
            splitContainer.Panel2.ResumeLayout(false);
            splitContainer.ResumeLayout(false);
            ResumeLayout(false);
        }

        #region Properties
        public override string PageName
        {
            get
            {
                // Only pace units give the pace label; every other unit gives the speed label.
                if (ActivitySpeedUnits != Speed.Units.Pace)
                {
                    return CommonResources.Text.LabelSpeed;
                }
                return CommonResources.Text.LabelPace;
            }
        }

        protected override Preferences.ZoneChartPagePreferences GetPagePreferences(Preferences.ActivityPreferences preferences)
        {
            return preferences.DailyActivityView.SpeedPage;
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

        /// <summary>
        /// Null when no logbook is loaded; otherwise the logbook's speed zone categories.
        /// </summary>
        protected override IZoneCategoryList LogbookZoneCategories
        {
            get { return Logbook == null ? null : Logbook.SpeedZones; }
        }

        /// <summary>
        /// Only the display option, or null; unlike FilterZoneCategory it has no fallback to the
        /// activity or logbook.
        /// </summary>
        protected override IZoneCategory SelectedZoneCategory
        {
            get
            {
                if ((Application != null) && (Application.DisplayOptions.SelectedSpeedZone != null))
                {
                    return Application.DisplayOptions.SelectedSpeedZone;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns null without an activity or any resolvable category; otherwise the activity's
        /// cached speed zone info for that category.
        /// </summary>
        protected override ZoneCategoryInfo GetZoneCategoryInfo(IActivity activity)
        {
            IZoneCategory filterZoneCategory = FilterZoneCategory;
            if (activity == null || filterZoneCategory == null)
            {
                return null;
            }

            return ActivityInfoCache.Instance.GetInfo(activity).SpeedZoneInfo(filterZoneCategory);
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Only "SelectedSpeedZone" is handled here; every name still reaches the base handler.
        /// </summary>
        protected override void OnDisplayOptionsPropertyChanged(string propertyName)
        {
            if (propertyName == "SelectedSpeedZone")
            {
                ZonesList.ZoneCategory = SelectedZoneCategory;
                RefreshChart();
            }
            base.OnDisplayOptionsPropertyChanged(propertyName);
        }

        protected override void RefreshControls()
        {
            base.RefreshControls();
            // Raised after every refresh, so listeners re-read the title once a new selection may
            // have changed the units.
            FirePropertyChanged("Title");
        }
        #endregion

        /// <summary>
        /// Fallback order, first non-null wins: display option, the selected activity category's
        /// speed zone, the logbook's first speed zone. For example, with no display option, no
        /// selected activity and three logbook zones, it returns the zone at index 0. It is null
        /// when all of these are missing or the logbook has no zones.
        /// </summary>
        private IZoneCategory FilterZoneCategory
        {
            get
            {
                if ((Application != null) && (Application.DisplayOptions.SelectedSpeedZone != null))
                {
                    return Application.DisplayOptions.SelectedSpeedZone;
                }
                IActivity selectedActivity = SelectedActivity;
                if ((selectedActivity != null) && (selectedActivity.Category.SpeedZone != null))
                {
                    return selectedActivity.Category.SpeedZone;
                }
                if ((Logbook != null) && (Logbook.SpeedZones.Count > 0))
                {
                    return Logbook.SpeedZones[0];
                }
                return null;
            }
        }

        private Speed.Units ActivitySpeedUnits
        {
            get
            {
                IActivity selectedActivity = SelectedActivity;
                return selectedActivity != null ? selectedActivity.Category.SpeedUnits : SelectedCategorySpeedUnits;
            }
        }
        private Length ActivitySpeedLength
        {
            get
            {
                IActivity selectedActivity = SelectedActivity;
                // With an activity, pace units take the category's pace distance and other units
                // its speed distance; without one, the selected category's length is used.
                return selectedActivity != null ? (selectedActivity.Category.SpeedUnits != Speed.Units.Pace ?
                                    selectedActivity.Category.SpeedDistance : selectedActivity.Category.PaceDistance) : SelectedCategorySpeedLength;
            }
        }

        /// <summary>
        /// Keeps a reference to the page rather than a copy of the units, so each call uses the
        /// current selection.
        /// </summary>
        private class SpeedRangeTextProvider : UI.IToStringConverter<INamedLowHighZone>
        {
            ActivitySpeedPage page;
            public SpeedRangeTextProvider(ActivitySpeedPage page)
            {
                this.page = page;
            }

            public string ToString(INamedLowHighZone value)
            {
                return DravoVanSoftware.SportTracks.Data.SpeedZone.RangeText(value, page.ActivitySpeedUnits, page.ActivitySpeedLength);
            }
        }

    }
}
