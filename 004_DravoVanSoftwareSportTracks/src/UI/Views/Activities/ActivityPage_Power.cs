/*
 * Shows power data for one activity: two text boxes for average and maximum power, a tree that
 * splits the activity by power zone, and a chart below them in a split container. Setting Activity
 * or calling RefreshPage reads the activity's cached ActivityInfo, fills the text boxes, and loads
 * the zones of the selected power zone category into the tree through the embedded label provider.
 * It also points the chart at that same zone category. Selections pass between the tree, the chart
 * and the owner panel's route, and bIgnoreCtrlChange is set around changes the page makes itself
 * so the events they raise do not echo back. Column layout, chart type, secondary charts and
 * splitter height are written to the plugin's PowerPageOptions as the user changes them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using System.ComponentModel;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.UI.Forms;
using DravoVanSoftware.SportTracks.UI.Content;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.Data;
using ZoneColumnIds = DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.ZoneInfoList.ColumnIds;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.UI.Views.Activities
{
    public partial class ActivityPage_Power : UserControl, IActivityDetailPage, IDialogPage, INotifyPropertyChanged {
        #region Embedded classes

        /// <summary>
        /// Formats the tree cells of a ZoneInfo row, converting metric totals into the units of the
        /// activity's category. An activity must be set through Activity before any text other than
        /// empty is produced.
        /// </summary>
        private class ActivityPowerZonesLabelProvider : TreeList.DefaultLabelProvider
        {
            /// <summary>
            /// Activity whose category supplies the units; while it is null, every cell renders as
            /// an empty string.
            /// </summary>
            private IActivity activity;

            /// <summary>
            /// Chooses the text by column id. Columns not handled here fall through to the base
            /// provider's text, and so does the Distance column when its total is NaN. An element
            /// that is not a ZoneInfo, or a call made while no activity is set, gives an empty
            /// string.
            /// </summary>
            public override string GetText(object element, TreeList.Column column) {
            if ((activity != null) && (element is ZoneInfo))
            {
                ZoneInfo info = (ZoneInfo)element;
                if (column.Id == ZoneColumnIds.ElevationChange)
                {
                    double elevationMeters = info.ElevationChangeMeters;
                    // The sign is split off and only the magnitude is formatted, so a drop of 12.4
                    // m gives "-" followed by the text for 12.4; zero gets no sign.
                    string sign = (elevationMeters < 0) ? @"-" : ((elevationMeters > 0) ? @"+" : "");
                    Length.Units units = activity.Category.ElevationUnits;
                    double elevationInUnits = Length.Convert(elevationMeters, Length.Units.Meter, units);
                    // The format string is built from N, the unit's default decimal precision and
                    // u, so a precision of 1 gives "N1u".
                    return sign + Length.ToString(Math.Abs(elevationInUnits), units, @"N" +
                        Length.DefaultDecimalPrecision(units) + "u");
                }
                else if (column.Id == ZoneColumnIds.Range)
                {
                    // The totals row has no single zone, so its range cell is left blank.
                    if (info.TotalInfo == info) return "";
                    return DravoVanSoftware.SportTracks.Data.PowerZone.RangeText(info.Zone);
                }
                else if (column.Id == ZoneColumnIds.Percent)
                {
                    // Percent is held as a fraction: 0.1234 becomes 12.34, rounds to 12.3 and
                    // shows as "12.3 %".
                    double percent = Math.Round(info.Percent * 100.0, 1);
                    return percent.ToString("0.0") + " %";
                }
                else if (column.Id == ZoneColumnIds.Time)
                {
                    return DravoVanSoftware.Common.Data.Measurement.Time.ToString(info.TotalTime);
                }
                else if (column.Id == ZoneColumnIds.Distance)
                {
                    double dist = info.TotalDistanceMeters;
                    // A NaN distance skips the conversion and falls through to the base provider's
                    // text.
                    if (!double.IsNaN(dist))
                    {
                        IActivityCategory cat = activity.Category;
                        Length.Units units = cat.DistanceUnits;
                        double distInUnits = Length.Convert(dist, Length.Units.Meter, units);
                        return Length.ToString(distInUnits, units, @"N" +
                            Length.DefaultDecimalPrecision(units) + "u");
                    }
                }
                else if (column.Id == ZoneColumnIds.Speed)
                {
                    // Speed comes from the zone's total distance and total time, expressed per one
                    // distance unit of the activity's category.
                    return DravoVanSoftware.SportTracks.Util.TextUtils.ToSpeedText(info.TotalDistanceMeters,
                        info.TotalTime, activity.Category.SpeedUnits, new Length(1, activity.Category.DistanceUnits));
                }
                else if (column.Id == ZoneColumnIds.SpeedVsAverage)
                {
                    // The totals row is not compared with the activity average, so its cell stays
                    // blank.
                    if (info.TotalInfo == info) return "";

                    // Compute the speed of the whole activity.
                    ActivityInfo wholeInfo = ActivityInfoCache.Instance.GetInfo(activity);
                    TimeSpan wholeTime = wholeInfo.Time;
                    double wholeSeconds = wholeTime.TotalSeconds;
                    // Both the whole-activity time and the zone time must be positive, since each
                    // is a divisor below; otherwise an empty string is returned.
                    if (wholeSeconds > 0)
                    {
                        TimeSpan total = info.TotalTime;
                        if (total.TotalSeconds > 0)
                        {
                            double wholeDistance = wholeInfo.DistanceMeters;
                            // Example: 40000 m over 5000 s gives an average of 8 m/s; a zone
                            // covering 9000 m in 1000 s gives 9 m/s, and the change text compares
                            // the two speeds.
                            double averageSpeed = wholeDistance / wholeSeconds;
                            double speed = info.TotalDistanceMeters / info.TotalTime.TotalSeconds;
                            return DravoVanSoftware.SportTracks.Util.TextUtils.ToSpeedChangeText(averageSpeed,
                                speed, activity.Category.SpeedUnits, new Length(1, activity.Category.DistanceUnits), 2);
                        }
                    }
                    return "";
                }
                else if (column.Id == ZoneColumnIds.AverageHeartRate)
                {
                    // The text depends on the logbook athlete and on the percent type from system
                    // preferences; the athlete is null when no logbook is available.
                    return DravoVanSoftware.SportTracks.Data.HeartRatePercent.ToHeartRateText((float)info.AverageHeartRate,
                        LogbookAthlete, HeartRatePercentType, false, true);
                }
                else if (column.Id == ZoneColumnIds.MaximumHeartRate)
                {
                    return DravoVanSoftware.SportTracks.Data.HeartRatePercent.ToHeartRateText((float)info.MaximumHeartRate,
                        LogbookAthlete, HeartRatePercentType, false, true);
                }
            }
            else
            {
                return "";
            }
            return base.GetText(element, column); 
            }

            /// <summary>
            /// Write-only. The page passes its current activity here whenever its own Activity
            /// changes.
            /// </summary>
            public IActivity Activity {
                set { activity = value; }
            }

            /// <summary>
            /// Static copy of the page's Logbook lookup, needed because this nested class has no
            /// page instance to ask.
            /// </summary>
            private static ILogbook Logbook
            {
                get
                {
                    if (ActivitiesPlugin.Instance.Application != null) return ActivitiesPlugin.Instance.Application.Logbook;
                    return null;
                }
            }

            /// <summary>
            /// Reads the heart rate percent type from the application's analysis settings, or uses
            /// PercentOfMax when there is no application.
            /// </summary>
            private static DravoVanSoftware.SportTracks.Data.HeartRatePercent.PercentTypes HeartRatePercentType
            {
                get
                {
                    if (ActivitiesPlugin.Instance.Application != null)
                        return (DravoVanSoftware.SportTracks.Data.HeartRatePercent.PercentTypes)((DravoVanSoftware.SportTracks.Data.Settings.SystemPreferences)ActivitiesPlugin.Instance.Application.SystemPreferences).AnalysisSettings.HeartRatePercentType;
                    return DravoVanSoftware.SportTracks.Data.HeartRatePercent.PercentTypes.PercentOfMax;
                }
            }

            private static IAthlete LogbookAthlete { get { return Logbook == null ? null : Logbook.Athlete; } }
        }

        #endregion

        #region Private members

        /// <summary>
        /// Last theme received in ThemeChanged; it is used again when the context menu and the list
        /// settings dialog are built.
        /// </summary>
        private ITheme theme;

        /// <summary>
        /// Activity currently shown. While it is null, the text boxes and the zone tree are
        /// cleared.
        /// </summary>
        private IActivity activity;

        /// <summary>
        /// Set while a text box writes its entered power back to the activity, so any RefreshPage
        /// call made in that span returns at once.
        /// </summary>
        private bool bIgnoreRefresh;

        /// <summary>
        /// Set while the page changes the tree selection or pushes a route selection itself.
        /// Handlers that see it return without reacting, which keeps the tree, the chart and the
        /// route from updating one another in a loop.
        /// </summary>
        private bool bIgnoreCtrlChange;

        /// <summary>
        /// Panel that hosts this page. RefreshRouteSelectedDistances reports selections to it, so
        /// it must be set before a selection is made.
        /// </summary>
        private ActivityDetailPagesPanel ownerPanel;

        /// <summary>
        /// A single provider is used for the life of the page, and the Activity setter keeps its
        /// activity in step with the page's own.
        /// </summary>
        private ActivityPowerZonesLabelProvider treeZonesLabelProvider = new ActivityPowerZonesLabelProvider();

        #endregion

        #region Constructor, dispose

        /// <summary>
        /// Connects the tree's label provider and row renderer, hooks the text box, chart, tree and
        /// splitter events, and restores the columns, chart type, secondary charts and splitter
        /// position from PowerPageOptions before the first refresh.
        /// </summary>
        public ActivityPage_Power()
        {
            InitializeComponent();

            treeZones.LabelProvider = treeZonesLabelProvider;
            treeZones.RowDataRenderer = new ZoneInfoRowDataRenderer(treeZones);
            txtAvgPower.Validated += new System.EventHandler(this.txtAvgPower_Validated);
            txtMaxPower.Validated += new System.EventHandler(this.txtMaxPower_Validated);

            ConfigureTreeColumns(ActivitiesPlugin.Instance.PowerPageOptions.Columns, ActivitiesPlugin.Instance.PowerPageOptions.NumLockedColumns);

            // The chart menu on this page offers only the power and zone charts.
            chart.MenuCharts = new ActivityDetailChart.ChartType[] {
				ActivityDetailChart.ChartType.PowerDistance,
				ActivityDetailChart.ChartType.PowerTime,
				ActivityDetailChart.ChartType.ZoneDistance,
				ActivityDetailChart.ChartType.ZoneTime };
            chart.Type = ActivitiesPlugin.Instance.PowerPageOptions.ChartType;
            chart.SecondaryCharts = ActivitiesPlugin.Instance.PowerPageOptions.SecondaryCharts;
            chart.ViewState = ViewPanel.PanelState.Panel2LowerHalf;
            chart.MaximizeViewButtonClick += new EventHandler(this.chart_MaximizeViewButtonClick);
            chart.ChartTypeChanged += new EventHandler(this.chart_ChartTypeChanged);
            chart.SecondaryChartsChanged += new EventHandler(this.chart_SecondaryChartsChanged);
            chart.SelectedDistanceChanged += new ActivityDetailChart.SelectedDistanceChangedHandler(chart_SelectedDistanceChanged);
            chart.SelectedZonesChanged += new ActivityDetailChart.SelectedZonesChangedHandler(chart_SelectedZonesChanged);
            treeZones.ColumnResized += new DravoVanSoftware.Common.Visuals.TreeList.ColumnEventHandler(this.treeZones_ColumnResized);
            treeZones.SelectedChanged += new System.EventHandler(this.treeZones_SelectedChanged);

            this.Resize += new System.EventHandler(this.ActivityPage_Power_Resize);
            splitTableChart.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitTableChart_SplitterMoved);

            // The control is enlarged before the splitter distance is restored, so a stored height
            // greater than the designer height of 279 falls inside the container's range; the
            // resize handler later pulls it back within the real height.
            this.Size = new System.Drawing.Size(1600, 1280);
            splitTableChart.SplitterDistance = ActivitiesPlugin.Instance.PowerPageOptions.Height;

            this.PerformLayout();

            // No activity is set yet, so this leaves the text boxes empty and the tree without
            // rows.
            RefreshPage();
        }

        #endregion

        #region Interface implementations

        public string PageName
        {
            get
            {
                return DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Activities_ActivityPage_Power_Title;
            }
        }

        public IPageStatus Status
        {
            get
            {
                return null;
            }
        }

        public string Title
        {
            get
            {
                return PageName;
            }
        }

        /// <summary>
        /// Always lets the page be hidden.
        /// </summary>
        public bool HidePage()
        {
            return true;
        }

        /// <summary>
        /// The page is its own control, so the same instance is returned on every call.
        /// </summary>
        public Control CreatePageControl()
        {
            return this;
        }

        public void ShowPage(string bookmark)
        {
        }

        /// <summary>
        /// Keeps the theme for menus and dialogs built later, and passes it to each themed child
        /// control.
        /// </summary>
        public void ThemeChanged(ITheme visualTheme)
        {
            theme = visualTheme;
            labelAvgPower.ForeColor = visualTheme.ControlText;
            txtAvgPower.ThemeChanged(visualTheme);
            labelMaxPower.ForeColor = visualTheme.ControlText;
            txtMaxPower.ThemeChanged(visualTheme);
            treeZones.ThemeChanged(visualTheme);
            chart.ThemeChanged(visualTheme);
        }

        /// <summary>
        /// Re-reads the label texts and column titles in the new culture, rebuilds the context menu
        /// from resources, and forwards the culture to the chart.
        /// </summary>
        public void UICultureChanged(System.Globalization.CultureInfo culture)
        {
            // Texts
            labelAvgPower.Text = CommonResources.Text.LabelAvgPower + @":";
            labelMaxPower.Text = CommonResources.Text.LabelMaxPower + @":";
            RefreshTreeColumnNames();

            // Context menu. Rebuild it, since it has lots of text.
            RefreshTreeContextMenu();

            chart.UICultureChanged(culture);
        }
        #endregion

        #region IActivityDetailPage members

        /// <summary>
        /// Assigning the activity already shown does nothing. A different activity refreshes the
        /// page, goes to the label provider, reloads the column titles and rows, sets the chart's
        /// zone category from the activity's power zone info, and is then handed to the chart
        /// together with the selected zone.
        /// </summary>
        public IActivity Activity
        {
            set
            {
                if (activity != value)
                {
                    activity = value;
                    RefreshPage();
                    treeZonesLabelProvider.Activity = value;
                    RefreshTreeColumnNames();
                    // Rows are loaded again here because RefreshPage ran before the label provider
                    // received the new activity.
                    RefreshListRowData();
                    if (activity != null)
                    {
                        // Have to adjust chart to this zone set.
                        ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                        chart.ZoneCategory = info.PowerZoneInfo(SelectedPowerZone);
                    }
                    else
                    {
                        chart.ZoneCategory = null;
                    }
                    chart.SetActivity(value, SelectedZone);
                }
            }
        }

        /// <summary>
        /// Does nothing while bIgnoreRefresh is set. Otherwise it refreshes the text boxes, column
        /// titles and rows, and applies the tree's selected zone to the chart. It then recomputes
        /// the chart's zone category from the cached info before the chart reloads its data.
        /// </summary>
        public void RefreshPage()
        {
            if (bIgnoreRefresh) return;

            RefreshTextControls();
            RefreshTreeColumnNames();
            RefreshListRowData();
            chart.SetSelectedRanges(SelectedZone, false);
            if (activity != null)
            {
                // Have to adjust chart to this zone set.
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                chart.ZoneCategory = info.PowerZoneInfo(SelectedPowerZone);
            }
            else
            {
                chart.ZoneCategory = null;
            }
            chart.RefreshData();
        }

        /// <summary>
        /// Ignored while the page is pushing a route selection itself, and skipped while the page
        /// is hidden.
        /// </summary>
        public void OnRouteSelectedChanged(ActivityRouteSelectionInfo selectionInfo)
        {
            // Deselect the zone, and highlight the given range, or ranges.
            if (bIgnoreCtrlChange) return;

            if (Visible)
            {
                try
                {
                    bIgnoreCtrlChange = true;
                    treeZones.Selected = null;
                    IValueRangeSeries<DateTime> selTimes = selectionInfo.SelectedTimes;
                    // Several selected time ranges go to the chart as a series. With one or none,
                    // the overall selection span is applied from its lower and upper times.
                    if (selTimes.Count > 1)
                    {
                        chart.SetSelectedRanges(selTimes, true);
                    }
                    else
                    {
                        IValueRange<DateTime> sel = selectionInfo.SelectionTimes;
                        chart.SetSelectedRange(sel.Lower, sel.Upper);
                    }
                }
                finally
                {
                    bIgnoreCtrlChange = false;
                }
            }
        }

        /// <summary>
        /// Write-only. The host sets it, and the page uses it to publish route selections.
        /// </summary>
        public ActivityDetailPagesPanel OwnerPanel
        {
            set { ownerPanel = value; }
        }

        public event EventHandler MaximizeChartViewButtonClick;

        /// <summary>
        /// Hidden from the designer and the property grid; it reads and writes the chart's own view
        /// state.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ViewPanel.PanelState ChartViewState
        {
            get { return chart.ViewState; }
            set { chart.ViewState = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Private methods

        /// <summary>
        /// First selected tree row as a ZoneInfo, or null when there is no activity or nothing is
        /// selected; only the first entry of the selection is used.
        /// </summary>
        private ZoneInfo SelectedZone
        {
            get
            {
                if (activity != null && treeZones.Selected != null && treeZones.Selected.Count > 0)
                {
                    return (ZoneInfo)treeZones.Selected[0];
                }
                return null;
            }
        }
        /// <summary>
        /// Logbook of the running application, or null when the plugin has no application.
        /// </summary>
        private ILogbook Logbook
        {
            get
            {
                if (ActivitiesPlugin.Instance.Application != null) return ActivitiesPlugin.Instance.Application.Logbook;
                return null;
            }
        }
        private IAthlete LogbookAthlete { get { return Logbook == null ? null : Logbook.Athlete; } }
        /// <summary>
        /// The category chosen in the application's display options. When none is chosen, the
        /// logbook's first power zone category is used, and the result is null if the logbook has
        /// none.
        /// </summary>
        private IZoneCategory SelectedPowerZone
        {
            get
            {
                IZoneCategory category = ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedPowerZone;
                if (category == null && Logbook.PowerZones.Count > 0) category = Logbook.PowerZones[0];
                return category;
            }
        }

        /// <summary>
        /// Converts a value to a string for numeric text boxes.
        /// </summary>
        private static string ValueToString(float value)
        {
            // NaN means no value and gives an empty box. Other values keep one decimal, so 215.46
            // shows as "215.5".
            if (float.IsNaN(value)) return "";
            else return value.ToString("0.0");
        }

        private void RefreshTextControls()
        {
            if (activity == null)
            {
                txtAvgPower.Text = "";
                txtMaxPower.Text = "";
            }
            else
            {
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                txtAvgPower.Text = ValueToString(info.AveragePower);
                txtMaxPower.Text = ValueToString(info.MaximumPower);
            }
            // The boxes are editable only when the activity uses entered data or has no recorded
            // power track. An activity with recorded power and no entered-data flag leaves both
            // boxes disabled.
            txtAvgPower.Enabled = (activity != null && (activity.UseEnteredData ||
                activity.PowerWattsTrack == null || activity.PowerWattsTrack.Count == 0));
            txtMaxPower.Enabled = (activity != null && (activity.UseEnteredData ||
                activity.PowerWattsTrack == null || activity.PowerWattsTrack.Count == 0));
        }
        /// <summary>
        /// Builds a new menu on each call: a copy-to-clipboard item, a separator, a Show zones
        /// submenu when the logbook has at least two power zone categories, and a list settings
        /// item.
        /// </summary>
        private void RefreshTreeContextMenu()
        {
            treeZones.ContextMenuStrip = new STContextMenu(theme);
            treeZones.ContextMenuStrip.Items.Add(Actions.TreeListActions.CopyTextToClipboard.MenuItem(treeZones));

            treeZones.ContextMenuStrip.Items.Add(new ToolStripSeparator());

            if (Logbook != null && Logbook.PowerZones.Count > 1)
            {
                treeZones.ContextMenuStrip.Items.Add(new ToolStripSeparator());
                ToolStripMenuItem[] items = new ToolStripMenuItem[Logbook.PowerZones.Count];
                for (int i = 0; i < Logbook.PowerZones.Count; i++)
                {
                    IZoneCategory category = Logbook.PowerZones[i];
                    // Each item keeps its category in Tag for treeZones_ContextMenu_ZoneCategory,
                    // and only the item for the category in use is checked.
                    items[i] = new ToolStripMenuItem(category.Name, null, treeZones_ContextMenu_ZoneCategory);
                    items[i].Tag = category;
                    items[i].Checked = (SelectedPowerZone == category);
                }
                treeZones.ContextMenuStrip.Items.Add(new ToolStripMenuItem(
                    Properties.Resources.Common_Action_ShowZones, null, items));
            }
            treeZones.ContextMenuStrip.Items.Add(new ToolStripMenuItem(
                Properties.Resources.Common_Action_ListSettings,
                CommonResources.Images.Table16, treeZones_ContextMenu_ListSettings));
        }

        /// <summary>
        /// Rebuilds the tree's columns in the order of the stored options between BeginUpdate and
        /// EndUpdate, so the tree repaints once. Option ids that have no definition for the
        /// activity are skipped.
        /// </summary>
        private void ConfigureTreeColumns(IList<ListItemOptions> columns, int numLocked)
        {
            try
            {
                treeZones.BeginUpdate();

                // Clear the old sorting construct.
                treeZones.Columns.Clear();

                // The column definitions depend on the activity, which is still null when the
                // constructor calls this method.
                IDictionary<string, IListColumnDefinition> allCols = ActivitiesPlugin.Instance.PowerPageOptions.AllColumns(activity);

                // Use the new ones.
                bool first = true;
                foreach (ListItemOptions option in columns)
                {
                    if (allCols.ContainsKey(option.Id))
                    {
                        // The first column is Near aligned so that tree structures get displayed properly.
                        StringAlignment align = first ? StringAlignment.Near : allCols[option.Id].Align;
                        TreeList.Column col = new TreeList.Column(allCols[option.Id].Id, allCols[option.Id].Text(option.Id), option.Width, align);
                        treeZones.Columns.Add(col);
                        first = false;
                    }
                }
                treeZones.NumLockedColumns = numLocked;
            }
            finally
            {
                treeZones.EndUpdate();
            }
        }

        /// <summary>
        /// Only the titles change; column widths, order and alignment stay as they are.
        /// </summary>
        private void RefreshTreeColumnNames()
        {
            IDictionary<string, IListColumnDefinition> allCols = ActivitiesPlugin.Instance.PowerPageOptions.AllColumns(activity);

            // Reset the column names, since this might just be a UICulture change.
            foreach (TreeList.Column column in treeZones.Columns)
            {
                if (allCols.ContainsKey(column.Id))
                {
                    column.Text = allCols[column.Id].Text(column.Id);
                }
            }
        }

        /// <summary>
        /// With no activity, the rows and the selection are cleared. Otherwise the tree gets the
        /// zones of the activity's info for the selected category, or no rows when there is no
        /// logbook or no such info.
        /// </summary>
        private void RefreshListRowData()
        {
            if (activity == null)
            {
                treeZones.RowData = null;
                treeZones.Selected = null;
                return;
            }
            try
            {
                treeZones.BeginUpdate();
                ZoneCategoryInfo info = null;
                if (activity != null && Logbook != null)
                {
                    ActivityInfo acInfo = ActivityInfoCache.Instance.GetInfo(activity);
                    info = acInfo.PowerZoneInfo(SelectedPowerZone);
                }

                if (info != null)
                {
                    treeZones.RowData = info.Zones;
                }
                else
                    treeZones.RowData = null;
            }
            finally
            {
                treeZones.EndUpdate();
            }
        }

        // Sets the selected distances in the route panel, based on the given range.
        // And if there's a zone selected, sets its value too.
        private void RefreshRouteSelectedDistances(float start, float end)
        {
            // Stays true unless at least one zone time span maps onto the distance track, and is
            // passed to the owner panel along with the ranges.
            bool first = true;
            // The explicit range from the chart goes first, but only when both ends are numbers.
            // The tree passes NaN for both ends so that only the zone's ranges are sent.
            IList<ValueRange<float>> results = new List<ValueRange<float>>();
            if (!float.IsNaN(start) && !float.IsNaN(end))
            {
                results.Add(new ValueRange<float>(start, end));
            }

            if (activity != null)
            {
                ZoneInfo selZone = SelectedZone;
                if (selZone != null)
                {
                    ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                    INumericTimeDataSeries dist = info.ActualDistanceMetersTrack;
                    // Each time span of the zone becomes a distance span by interpolating the
                    // actual distance track at both ends, and spans whose ends cannot be
                    // interpolated are left out. Example: ends that interpolate to 1200 m and 1850
                    // m add the range 1200 to 1850.
                    foreach (IValueRange<DateTime> times in selZone.Times)
                    {
                        ITimeValueEntry<float> startInfo = dist.GetInterpolatedValue(times.Lower);
                        ITimeValueEntry<float> endInfo = dist.GetInterpolatedValue(times.Upper);
                        if (startInfo != null && endInfo != null)
                        {
                            results.Add(new ValueRange<float>(startInfo.Value, endInfo.Value));
                            first = false;
                        }
                    }
                }
            }

            // The guard is held during the call, so any selection the owner panel sends back
            // through OnRouteSelectedChanged is ignored.
            try
            {
                bIgnoreCtrlChange = true;
                ownerPanel.RouteSelectedDistanceChanged(results, first);
            }
            finally
            {
                bIgnoreCtrlChange = false;
            }
        }

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Keeps at least 10 pixels below the splitter when the page shrinks. For example, at a
        /// height of 200 a splitter distance of 250 is capped at 190.
        /// </summary>
        private void ActivityPage_Power_Resize(object sender, EventArgs e) {
            if (splitTableChart.SplitterDistance > (splitTableChart.Height - 10)) splitTableChart.SplitterDistance = splitTableChart.Height - 10;
        }

        /// <summary>
        /// Stores the splitter position so the next page that is created starts with it.
        /// </summary>
        private void splitTableChart_SplitterMoved(object sender, SplitterEventArgs e) {
            ActivitiesPlugin.Instance.PowerPageOptions.Height = e.SplitY;
        }

        /// <summary>
        /// Writes a typed average power back to the activity while bIgnoreRefresh is set. Empty
        /// text stores NaN, negative numbers are raised to 0, and a parse failure is caught, which
        /// leaves the stored value unchanged. The box is then rewritten from the stored value, so
        /// text that was not accepted is replaced.
        /// </summary>
        private void txtAvgPower_Validated(object sender, System.EventArgs e) {
            if (Logbook == null || activity == null || txtAvgPower.ReadOnly || !txtAvgPower.Enabled) return;
            try
            {
                bIgnoreRefresh = true;
                float val = float.NaN;
                // Example: "-15" parses to -15 and is stored as 0, while "182.34" is stored as
                // 182.34 and shown as "182.3".
                if (txtAvgPower.Text.Trim().Length > 0) val = Math.Max(0, float.Parse(txtAvgPower.Text));
                // The value is assigned only when it differs from the stored one. Because NaN
                // never equals NaN, an empty box assigns NaN again on every validation.
                if (val != activity.AveragePowerWattsEntered) activity.AveragePowerWattsEntered = val;
            }
            catch
            { }
            finally
            { bIgnoreRefresh = false; }
            txtAvgPower.Text = ValueToString(activity.AveragePowerWattsEntered);
        }

        /// <summary>
        /// Same flow as the average power box, applied to the entered maximum power.
        /// </summary>
        private void txtMaxPower_Validated(object sender, System.EventArgs e) {
            if (Logbook == null || activity == null || txtMaxPower.ReadOnly || !txtMaxPower.Enabled) return;
            try
            {
                bIgnoreRefresh = true;
                float val = float.NaN;
                if (txtMaxPower.Text.Trim().Length > 0) val = Math.Max(0, float.Parse(txtMaxPower.Text));
                if (val != activity.MaximumPowerWattsEntered) activity.MaximumPowerWattsEntered = val;
            }
            catch
            { }
            finally
            { bIgnoreRefresh = false; }
            txtMaxPower.Text = ValueToString(activity.MaximumPowerWattsEntered);
        }

        /// <summary>
        /// Copies the new width of a resized column into the matching stored column option, so the
        /// width is kept when the columns are rebuilt.
        /// </summary>
        private void treeZones_ColumnResized(object sender, TreeList.ColumnEventArgs e) {
            if (e.Column != null)
            {
                foreach (ListItemOptions columnOpt in ActivitiesPlugin.Instance.PowerPageOptions.Columns)
                {
                    if (columnOpt.Id == e.Column.Id)
                    {
                        columnOpt.Width = e.Column.Width;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A user selection in the tree highlights the zone's ranges on the chart. While the page
        /// is visible, it also sends only the zone's distance ranges to the route.
        /// </summary>
        private void treeZones_SelectedChanged(object sender, EventArgs e) {
            if (bIgnoreCtrlChange) return;

            chart.SetSelectedRanges(SelectedZone, true);

            if (this.Visible) RefreshRouteSelectedDistances(float.NaN, float.NaN);
        }

        /// <summary>
        /// Opens the list settings dialog with every column available for the activity, the stored
        /// selection and the locked column count. On OK the stored options are replaced and the
        /// columns rebuilt; any other result changes nothing.
        /// </summary>
        private void treeZones_ContextMenu_ListSettings(object sender, EventArgs e) {
            IDictionary<string, IListColumnDefinition> allCols = ActivitiesPlugin.Instance.PowerPageOptions.AllColumns(activity);

            DravoVanSoftware.Common.Visuals.Forms.ListSettingsDialog settings = new DravoVanSoftware.Common.Visuals.Forms.ListSettingsDialog();
            settings.ThemeChanged(theme);
            settings.AllowFixedColumnSelect = true;
            settings.AvailableColumns = allCols.Values;
            settings.SelectedColumns = ListItemOptions.ItemIds(ActivitiesPlugin.Instance.PowerPageOptions.Columns);
            settings.NumFixedColumns = ActivitiesPlugin.Instance.PowerPageOptions.NumLockedColumns;

            if (settings.ShowDialog() == DialogResult.OK)
            {
                ActivitiesPlugin.Instance.PowerPageOptions.Columns = ListItemOptions.NewItems(
                    ActivitiesPlugin.Instance.PowerPageOptions.Columns, settings.SelectedColumns, allCols.Values);
                ActivitiesPlugin.Instance.PowerPageOptions.NumLockedColumns = settings.NumFixedColumns;
                ConfigureTreeColumns(ActivitiesPlugin.Instance.PowerPageOptions.Columns, ActivitiesPlugin.Instance.PowerPageOptions.NumLockedColumns);
            }
        }

        /// <summary>
        /// Stores the chosen category in the application's display options, rebuilds the menu so
        /// the check moves to it, and refreshes the page so the rows and the chart use the new
        /// category.
        /// </summary>
        private void treeZones_ContextMenu_ZoneCategory(object sender, EventArgs e) {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedPowerZone = (IZoneCategory)item.Tag;
            RefreshTreeContextMenu();
            RefreshPage();
        }

        /// <summary>
        /// In the lower-half state the table panel collapses so the chart fills the page, and in
        /// the lower-left state the table is shown again. Other states leave the panel as it is,
        /// and the click is then passed on to the page's own listeners.
        /// </summary>
        private void chart_MaximizeViewButtonClick(object sender, EventArgs e) {
            switch (ChartViewState)
            {
                case ViewPanel.PanelState.Panel2LowerHalf:
                    splitTableChart.Panel1Collapsed = true;
                    break;
                case ViewPanel.PanelState.Panel3LowerLeft:
                    splitTableChart.Panel1Collapsed = false;
                    break;
            }
            if (MaximizeChartViewButtonClick != null) MaximizeChartViewButtonClick(this, e);
        }

        /// <summary>
        /// Stores the new chart type. For chart types whose x axis is a category, it reapplies the
        /// activity's power zone info for the selected category.
        /// </summary>
        private void chart_ChartTypeChanged(object sender, EventArgs e) {
            ActivityDetailChart.ChartType type = chart.Type;
            ActivitiesPlugin.Instance.PowerPageOptions.ChartType = type;
            if (ActivityDetailChart.XAxisTypeForChartType(type) == ActivityDetailChart.XAxisTypes.Category)
            {
                if (activity != null)
                {
                    ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                    chart.ZoneCategory = info.PowerZoneInfo(SelectedPowerZone);
                }
                else
                {
                    chart.ZoneCategory = null;
                }
            }
        }

        private void chart_SecondaryChartsChanged(object sender, EventArgs e) {
            ActivitiesPlugin.Instance.PowerPageOptions.SecondaryCharts = chart.SecondaryCharts;
        }

        /// <summary>
        /// A range picked on the chart clears the tree selection under the guard, so
        /// treeZones_SelectedChanged does not react. The chart's range then goes to the route, and
        /// because no zone is selected, no zone ranges are added.
        /// </summary>
        private void chart_SelectedDistanceChanged(object sender, ActivityDetailChart.SelectedDistanceChangedEventArgs e) {
            try
            {
                bIgnoreCtrlChange = true;
                treeZones.Selected = null;
            }
            finally
            {
                bIgnoreCtrlChange = false;
            }

            RefreshRouteSelectedDistances(e.StartDistance, e.EndDistance);
        }

        /// <summary>
        /// Selects the first zone given by the chart, or clears the tree selection when none is
        /// given. No guard is set here, so any SelectedChanged the tree raises is handled as usual.
        /// </summary>
        private void chart_SelectedZonesChanged(object sender, ActivityDetailChart.SelectedZonesChangedEventArgs e) {
            if (e.Zones.Count > 0) treeZones.Selected = new object[] { e.Zones[0] };
            else treeZones.Selected = null;
        }
        #endregion
    }
}
