/*
 * Shows one activity's time and distance per zone in a table above a detail chart, and links both
 * to the route map through the owning pages panel. Setting Activity calls RefreshPage, which
 * renews the captions, the rows from GetZoneInfo for the current category, and the chart's ranges
 * and zone data. Picking a row marks the zone's stretches on the chart and sends them to
 * ownerPanel as distances. Picking a chart range clears the row and sends that range, and a route
 * selection comes back through OnRouteSelectedChanged. The bIgnoreCtrlChange flag stops each of
 * these from echoing back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI.Controls;
using ZoneColumnIds = DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.ZoneInfoList.ColumnIds;

namespace DravoVanSoftware.SportTracks.UI.Views.Activities
{
    /// <summary>
    /// Body of the older speed, elevation and heart rate pages of the activity detail panel: a
    /// table of the activity's zones above a detail chart. Selecting a zone marks its stretches on
    /// the chart and the route; a chart range clears the zone selection and goes to the route.
    /// Each page supplies its options, chart types and zone category.
    /// </summary>
    internal abstract class ActivityZonePageBase : UserControl, IActivityDetailPage
    {
        private readonly SplitContainer splitTableChart = new SplitContainer();
        private readonly TreeList treeZones = new TreeList();
        private readonly ActivityDetailChartWithBanner chart = new ActivityDetailChartWithBanner();
        /// <summary>
        /// Keeps its own copy of the activity. The Activity setter updates it before refreshing, so
        /// the cells are rendered for the new activity.
        /// </summary>
        private readonly ZonesLabelProvider treeZonesLabelProvider;

        private ITheme theme;
        private IActivity activity;
        /// <summary>
        /// True while this page pushes a selection out. treeZones_SelectedChanged and
        /// OnRouteSelectedChanged return at once while it is set, so a change made here is not sent
        /// straight back.
        /// </summary>
        private bool bIgnoreCtrlChange;
        /// <summary>
        /// Set through OwnerPanel; until then, selections are not sent to the route.
        /// </summary>
        private ActivityDetailPagesPanel ownerPanel;

        protected ActivityZonePageBase()
        {
            // Created first because the tree takes it as its label provider below.
            treeZonesLabelProvider = new ZonesLabelProvider(this);

            splitTableChart.Dock = DockStyle.Fill;
            splitTableChart.FixedPanel = FixedPanel.Panel1;
            splitTableChart.Orientation = Orientation.Horizontal;
            splitTableChart.Panel1MinSize = 60;
            splitTableChart.SplitterWidth = 3;
            splitTableChart.Panel1.Controls.Add(treeZones);
            splitTableChart.Panel2.Controls.Add(chart);
            treeZones.Dock = DockStyle.Fill;
            treeZones.Border = ControlBorder.Style.FlatBorder;
            treeZones.MultiSelect = false;
            treeZones.RowAlternatingColors = true;
            treeZones.RowSeparatorLines = true;
            treeZones.ShowLines = false;
            treeZones.ShowPlusMinus = false;
            chart.Dock = DockStyle.Fill;
            chart.ShowChartTools = true;
            Controls.Add(splitTableChart);
            MinimumSize = new Size(392, 100);

            treeZones.LabelProvider = treeZonesLabelProvider;
            treeZones.RowDataRenderer = new Content.ZoneInfoRowDataRenderer(treeZones);
            // The activity is still null here, so AllColumns is asked for the columns without an
            // activity.
            ConfigureTreeColumns();

            // These abstract members are called from this constructor, before a subclass
            // constructor body has run, so they must not depend on subclass fields.
            chart.MenuCharts = MenuCharts;
            chart.Type = ChartType;
            chart.SecondaryCharts = SecondaryCharts;
            // Pages are created lazily in this state.
            chart.ViewState = ViewPanel.PanelState.Panel2LowerHalf;
            chart.MaximizeViewButtonClick += new EventHandler(chart_MaximizeViewButtonClick);
            chart.ChartTypeChanged += new EventHandler(chart_ChartTypeChanged);
            chart.SecondaryChartsChanged += new EventHandler(chart_SecondaryChartsChanged);
            chart.SelectedDistanceChanged += new ActivityChartBase.SelectedDistanceChangedHandler(chart_SelectedDistanceChanged);
            chart.SelectedZonesChanged += new ActivityDetailChart.SelectedZonesChangedHandler(chart_SelectedZonesChanged);
            treeZones.ColumnResized += new TreeList.ColumnEventHandler(treeZones_ColumnResized);
            treeZones.SelectedChanged += new EventHandler(treeZones_SelectedChanged);
            splitTableChart.SplitterMoved += new SplitterEventHandler(splitTableChart_SplitterMoved);
            Resize += new EventHandler(page_Resize);

            // Large enough for the saved table height to be accepted; the Resize handler pulls it
            // back inside the real page.
            Size = new Size(1600, 1280);
            // Restores the saved table height; splitTableChart_SplitterMoved writes the height
            // back whenever the splitter moves.
            splitTableChart.SplitterDistance = ListOptions.Height;
            PerformLayout();

            // With no activity yet this leaves an empty table. The context menu is not built here;
            // it first appears when ThemeChanged or UICultureChanged runs.
            RefreshPage();
        }

        #region Page parts

        public abstract string PageName { get; }

        /// <summary>Options holding this page's columns and table height.</summary>
        protected abstract ListOptionsBase ListOptions { get; }

        protected abstract IDictionary<string, IListColumnDefinition> AllColumns(IActivity activity);

        protected abstract ActivityChartBase.ChartType ChartType { get; set; }

        protected abstract IList<ActivityDetailChart.SecondaryChartType> SecondaryCharts { get; set; }

        protected abstract ActivityChartBase.ChartType[] MenuCharts { get; }

        /// <summary>The logbook's zone categories of this page's kind.</summary>
        protected abstract IZoneCategoryList ZoneCategories { get; }

        /// <summary>The category chosen in the display options.</summary>
        protected abstract IZoneCategory SelectedZoneCategory { get; set; }

        protected abstract ZoneCategoryInfo GetZoneInfo(ActivityInfo info, IZoneCategory category);

        protected abstract string RangeText(IActivity activity, INamedLowHighZone zone);

        #endregion

        #region IDialogPage Members

        public IPageStatus Status
        {
            // This page reports no status.
            get { return null; }
        }

        public string Title
        {
            get { return PageName; }
        }

        public Control CreatePageControl()
        {
            // The page is its own control, so repeated calls return the same instance.
            return this;
        }

        public void ShowPage(string bookmark)
        {
        }

        public bool HidePage()
        {
            // Always lets the page be hidden.
            return true;
        }

        public void ThemeChanged(ITheme visualTheme)
        {
            // Kept for the context menu and the list settings dialog, which are themed when they
            // are created.
            theme = visualTheme;
            treeZones.ThemeChanged(visualTheme);
            chart.ThemeChanged(visualTheme);
            // Rebuilt because the menu takes its theme only when it is created.
            RefreshTreeContextMenu();
        }

        public void UICultureChanged(System.Globalization.CultureInfo culture)
        {
            // Only the captions change; the columns, their widths and their order stay as they
            // are.
            RefreshTreeColumnNames();
            RefreshTreeContextMenu();
            chart.UICultureChanged(culture);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region IActivityDetailPage Members

        public IActivity Activity
        {
            set
            {
                // Setting the same activity again does nothing, so there is no refresh and no
                // chart reset.
                if (activity != value)
                {
                    activity = value;
                    // Set before RefreshPage so the rows are labelled for the new activity.
                    treeZonesLabelProvider.Activity = value;
                    RefreshPage();
                    // The chart gets the activity after the table has its new rows, along with the
                    // zone still selected there, if any.
                    chart.SetActivity(value, SelectedZone);
                }
            }
        }

        public void RefreshPage()
        {
            // Captions come first, since AllColumns is given the activity. Then come the rows, and
            // only after them the chart's ranges from the selected row and the data for the zone
            // charts.
            RefreshTreeColumnNames();
            RefreshListRowData();
            chart.SetSelectedRanges(SelectedZone, false);
            chart.ZoneCategory = ZoneInfo;
            chart.RefreshData();
        }

        #endregion

        public ActivityDetailPagesPanel OwnerPanel
        {
            // The pages panel that receives route selections; RefreshRouteSelectedDistances does
            // nothing while this is null.
            set { ownerPanel = value; }
        }

        /// <summary>
        /// Raised after the table has been collapsed or shown to suit the chart's state.
        /// </summary>
        public event EventHandler MaximizeChartViewButtonClick;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ViewPanel.PanelState ChartViewState
        {
            get { return chart.ViewState; }
            set { chart.ViewState = value; }
        }

        /// <summary>
        /// Shows the route's selection on the chart, unless this page caused it.
        /// </summary>
        public void OnRouteSelectedChanged(ActivityRouteSelectionInfo selectionInfo)
        {
            // Ignored while this page is sending its own selection, and while the page is hidden.
            if (bIgnoreCtrlChange || !Visible)
                return;

            try
            {
                bIgnoreCtrlChange = true;
                // Clearing the row under the flag keeps treeZones_SelectedChanged from sending a
                // zone back to the route.
                treeZones.Selected = null;
                IValueRangeSeries<DateTime> times = selectionInfo.SelectedTimes;
                // Several time ranges are shown as they are; otherwise the overall selection is
                // shown as one range.
                if (times.Count > 1)
                {
                    chart.SetSelectedRanges(times, true);
                }
                else
                {
                    IValueRange<DateTime> range = selectionInfo.SelectionTimes;
                    chart.SetSelectedRange(range.Lower, range.Upper);
                }
            }
            finally
            {
                bIgnoreCtrlChange = false;
            }
        }

        #region Event handlers

        private void page_Resize(object sender, EventArgs e)
        {
            // Keep at least 10 pixels of chart below the splitter.
            if (splitTableChart.SplitterDistance > splitTableChart.Height - 10)
            {
                // For example, a 300-pixel-high container with the splitter at 295 moves it to
                // 290. Math.Max keeps it at 0 when the container is less than 10 pixels high.
                splitTableChart.SplitterDistance = Math.Max(0, splitTableChart.Height - 10);
            }
        }

        private void splitTableChart_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // Stores the table height, which the constructor restores for the next page of this
            // kind.
            ListOptions.Height = e.SplitY;
        }

        private void treeZones_ColumnResized(object sender, TreeList.ColumnEventArgs e)
        {
            if (e.Column != null)
            {
                // The width goes into the option with the same column id; a column with no
                // matching option has its width left unsaved.
                foreach (ListItemOptions columnOption in ListOptions.Columns)
                {
                    if (columnOption.Id == e.Column.Id)
                    {
                        columnOption.Width = e.Column.Width;
                        break;
                    }
                }
            }
        }

        private void treeZones_SelectedChanged(object sender, EventArgs e)
        {
            // Selections that this page's code makes under the flag are not passed on.
            if (bIgnoreCtrlChange)
                return;

            // SelectedZone is null when no row is selected or no activity is shown.
            chart.SetSelectedRanges(SelectedZone, true);
            if (Visible)
            {
                // NaN at both ends sends no chart range, only the selected zone's stretches.
                // Nothing goes to the route while the page is hidden.
                RefreshRouteSelectedDistances(float.NaN, float.NaN);
            }
        }

        private void treeZones_ContextMenu_ListSettings(object sender, EventArgs e)
        {
            // The columns offered depend on the activity shown, which may be null.
            IDictionary<string, IListColumnDefinition> allColumns = AllColumns(activity);

            Common.Visuals.Forms.ListSettingsDialog dlg = new Common.Visuals.Forms.ListSettingsDialog();
            dlg.ThemeChanged(theme);
            dlg.AllowFixedColumnSelect = true;
            dlg.AvailableColumns = allColumns.Values;
            dlg.SelectedColumns = ListItemOptions.ItemIds(ListOptions.Columns);
            dlg.NumFixedColumns = ListOptions.NumLockedColumns;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // The options are replaced and the tree rebuilt only when the dialog ends with OK.
                ListOptions.Columns = ListItemOptions.NewItems(ListOptions.Columns, dlg.SelectedColumns, allColumns.Values);
                ListOptions.NumLockedColumns = dlg.NumFixedColumns;
                ConfigureTreeColumns();
            }
        }

        private void treeZones_ContextMenu_ZoneCategory(object sender, EventArgs e)
        {
            // Tag holds the category that RefreshTreeContextMenu built this item for.
            SelectedZoneCategory = (IZoneCategory)((ToolStripMenuItem)sender).Tag;
            // The menu is rebuilt so the check mark moves, and the page is refreshed to show the
            // new category's zones.
            RefreshTreeContextMenu();
            RefreshPage();
        }

        private void chart_MaximizeViewButtonClick(object sender, EventArgs e)
        {
            // Maximizing the chart hides the table; restoring shows it again.
            ViewPanel.PanelState state = ChartViewState;
            // From Panel2LowerHalf the table is collapsed and from Panel3LowerLeft it is shown
            // again; any other state leaves it as it is.
            if (state == ViewPanel.PanelState.Panel2LowerHalf)
            {
                splitTableChart.Panel1Collapsed = true;
            }
            else if (state == ViewPanel.PanelState.Panel3LowerLeft)
            {
                splitTableChart.Panel1Collapsed = false;
            }

            // The owner is told only after the table has changed.
            if (MaximizeChartViewButtonClick != null)
                MaximizeChartViewButtonClick(this, e);
        }

        private void chart_ChartTypeChanged(object sender, EventArgs e)
        {
            // Saves the choice in the subclass's options.
            ChartType = chart.Type;
            // Charts with a category x axis plot zones, so they are given the current zone data.
            if (ActivityChartBase.XAxisTypeForChartType(chart.Type) == ActivityChartBase.XAxisTypes.Category)
            {
                chart.ZoneCategory = ZoneInfo;
            }
        }

        private void chart_SecondaryChartsChanged(object sender, EventArgs e)
        {
            // Saved in the options for the next page of this kind.
            SecondaryCharts = chart.SecondaryCharts;
        }

        private void chart_SelectedDistanceChanged(object sender, ActivityChartBase.SelectedDistanceChangedEventArgs e)
        {
            try
            {
                // The row is cleared under the flag so treeZones_SelectedChanged does not send a
                // zone of its own.
                bIgnoreCtrlChange = true;
                treeZones.Selected = null;
            }
            finally
            {
                bIgnoreCtrlChange = false;
            }
            // Only the chart range goes to the route, because no row is selected now.
            RefreshRouteSelectedDistances(e.StartDistance, e.EndDistance);
        }

        private void chart_SelectedZonesChanged(object sender, ActivityDetailChart.SelectedZonesChangedEventArgs e)
        {
            // Selects only the first zone picked on the chart. This is done without the flag, so
            // treeZones_SelectedChanged is not held back and passes the zone on to the chart and
            // the route.
            treeZones.Selected = e.Zones.Count > 0 ? new object[] { e.Zones[0] } : null;
        }

        #endregion

        #region Refresh

        private void ConfigureTreeColumns()
        {
            try
            {
                // Paired with EndUpdate in finally, so the tree is not left suspended if building
                // a column throws.
                treeZones.BeginUpdate();
                treeZones.Columns.Clear();
                IDictionary<string, IListColumnDefinition> allColumns = AllColumns(activity);
                bool first = true;
                foreach (ListItemOptions option in ListOptions.Columns)
                {
                    // Saved columns that the definitions do not know are skipped.
                    if (allColumns.ContainsKey(option.Id))
                    {
                        // The first column is always left-aligned.
                        IListColumnDefinition definition = allColumns[option.Id];
                        StringAlignment align = first ? StringAlignment.Near : definition.Align;
                        treeZones.Columns.Add(new TreeList.Column(definition.Id, definition.Text(option.Id), option.Width, align));
                        // Cleared only after a column has been added, so a skipped saved column
                        // does not use up the left alignment.
                        first = false;
                    }
                }
                treeZones.NumLockedColumns = ListOptions.NumLockedColumns;
            }
            finally
            {
                treeZones.EndUpdate();
            }
        }

        private void RefreshTreeColumnNames()
        {
            IDictionary<string, IListColumnDefinition> allColumns = AllColumns(activity);
            foreach (TreeList.Column column in treeZones.Columns)
            {
                if (allColumns.ContainsKey(column.Id))
                {
                    // Only captions are updated; a column with no definition keeps its text.
                    column.Text = allColumns[column.Id].Text(column.Id);
                }
            }
        }

        private void RefreshTreeContextMenu()
        {
            // A new menu is built on each call, with the stored theme.
            treeZones.ContextMenuStrip = new STContextMenu(theme);
            treeZones.ContextMenuStrip.Items.Add(Actions.TreeListActions.CopyTextToClipboard.MenuItem(treeZones));
            IZoneCategoryList categories = ZoneCategories;
            // The choice of category is offered only when there is more than one.
            if (categories != null && categories.Count > 1)
            {
                treeZones.ContextMenuStrip.Items.Add(new ToolStripSeparator());
                ToolStripMenuItem[] zoneOptions = new ToolStripMenuItem[categories.Count];
                for (int i = 0; i < categories.Count; i++)
                {
                    zoneOptions[i] = new ToolStripMenuItem(categories[i].Name, null, treeZones_ContextMenu_ZoneCategory);
                    zoneOptions[i].Tag = categories[i];
                    // Compared with CurrentZoneCategory, so with no saved choice the first
                    // category is the one checked.
                    zoneOptions[i].Checked = CurrentZoneCategory == categories[i];
                }
                treeZones.ContextMenuStrip.Items.Add(new ToolStripMenuItem(Properties.Resources.Common_Action_ShowZones, null, zoneOptions));
            }
            treeZones.ContextMenuStrip.Items.Add(new ToolStripSeparator());
            treeZones.ContextMenuStrip.Items.Add(new ToolStripMenuItem(Properties.Resources.Common_Action_ListSettings, CommonResources.Images.Table16, treeZones_ContextMenu_ListSettings));
        }

        private void RefreshListRowData()
        {
            try
            {
                treeZones.BeginUpdate();
                ZoneCategoryInfo info = ZoneInfo;
                // With no activity or no category the table is emptied and its selection cleared.
                treeZones.RowData = info == null ? null : info.Zones;
                if (info == null)
                {
                    treeZones.Selected = null;
                }
            }
            finally
            {
                treeZones.EndUpdate();
            }
        }

        /// <summary>
        /// Sends the chart range and the selected zone's stretches to the route, as actual
        /// distances. With no zone stretch the whole selection is sent to be zoomed to.
        /// </summary>
        private void RefreshRouteSelectedDistances(float start, float end)
        {
            if (ownerPanel == null)
                return;

            // Stays true unless a zone stretch is added, which tells the route to take the whole
            // selection.
            bool sendWhole = true;
            IList<ValueRange<float>> selectedDistances = new List<ValueRange<float>>();
            if (!float.IsNaN(start) && !float.IsNaN(end))
            {
                // A chart range is sent only when both ends are numbers; callers pass NaN to send
                // none.
                selectedDistances.Add(new ValueRange<float>(start, end));
            }

            ZoneInfo selectedZone = SelectedZone;
            if (selectedZone != null)
            {
                // SelectedZone is non-null only when there is an activity, so GetInfo is given a
                // real activity here.
                INumericTimeDataSeries distances = ActivityInfoCache.Instance.GetInfo(activity).ActualDistanceMetersTrack;
                // Each time range of the zone is mapped onto the actual distance track. For
                // example, a stretch whose ends interpolate to 1500 m and 2900 m adds the range
                // 1500–2900.
                foreach (IValueRange<DateTime> range in selectedZone.Times)
                {
                    ITimeValueEntry<float> startEntry = distances.GetInterpolatedValue(range.Lower);
                    ITimeValueEntry<float> endEntry = distances.GetInterpolatedValue(range.Upper);
                    // A stretch whose ends cannot be interpolated is left out and does not clear
                    // sendWhole.
                    if (startEntry != null && endEntry != null)
                    {
                        selectedDistances.Add(new ValueRange<float>(startEntry.Value, endEntry.Value));
                        sendWhole = false;
                    }
                }
            }

            try
            {
                // The route's callback into OnRouteSelectedChanged returns at once meanwhile.
                bIgnoreCtrlChange = true;
                // With a chart range of 1000–2000 and a zone of two stretches, three ranges go out
                // and sendWhole is false. With the chart range alone, one range goes out and
                // sendWhole is true.
                ownerPanel.RouteSelectedDistanceChanged(selectedDistances, sendWhole);
            }
            finally
            {
                bIgnoreCtrlChange = false;
            }
        }

        #endregion

        #region Data accessors

        /// <summary>The activity shown; null when none.</summary>
        protected IActivity PageActivity
        {
            get { return activity; }
        }

        protected static ILogbook Logbook
        {
            get
            {
                // Null until the plugin has an application; both accessors then return null.
                IApplication application = Plugin.Activities.ActivitiesPlugin.Instance.Application;
                return application == null ? null : application.Logbook;
            }
        }

        protected static IDisplayOptions DisplayOptions
        {
            get
            {
                IApplication application = Plugin.Activities.ActivitiesPlugin.Instance.Application;
                return application == null ? null : application.DisplayOptions;
            }
        }

        /// <summary>
        /// The chosen category, else the logbook's first one; null when there is none.
        /// </summary>
        private IZoneCategory CurrentZoneCategory
        {
            get
            {
                // SelectedZoneCategory reads DisplayOptions, so it is called only when
                // DisplayOptions is not null.
                IZoneCategory category = DisplayOptions == null ? null : SelectedZoneCategory;
                IZoneCategoryList categories = ZoneCategories;
                if (category == null && categories != null && categories.Count > 0)
                {
                    category = categories[0];
                }
                return category;
            }
        }

        private ZoneCategoryInfo ZoneInfo
        {
            get
            {
                IZoneCategory category = CurrentZoneCategory;
                // Null with no activity or no category, which empties the table and the zone
                // charts.
                if (activity == null || category == null)
                    return null;
                // The zone data comes from the shared activity info cache.
                return GetZoneInfo(ActivityInfoCache.Instance.GetInfo(activity), category);
            }
        }

        private ZoneInfo SelectedZone
        {
            get
            {
                // Null when there is no activity, even if a row is still selected.
                if (activity != null && treeZones.Selected != null && treeZones.Selected.Count > 0)
                {
                    // The rows are the ZoneInfo items of ZoneInfo.Zones, so the cast holds for the
                    // tree's selection.
                    return (ZoneInfo)treeZones.Selected[0];
                }
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Text of the zone rows; empty until an activity is set.
        /// </summary>
        private class ZonesLabelProvider : TreeList.DefaultLabelProvider
        {
            private readonly ActivityZonePageBase page;
            private IActivity activity;

            public ZonesLabelProvider(ActivityZonePageBase page)
            {
                this.page = page;
            }

            public IActivity Activity
            {
                set { activity = value; }
            }

            public override string GetText(object element, TreeList.Column column)
            {
                // Cells are blank when there is no activity and for rows that are not ZoneInfo.
                if (activity == null || !(element is ZoneInfo))
                    return "";

                ZoneInfo info = (ZoneInfo)element;
                // The total row is the one whose TotalInfo is itself.
                bool totalRow = (object)info.TotalInfo == info;
                IActivityCategory category = activity.Category;
                switch (column.Id)
                {
                    case ZoneColumnIds.Range:
                        return totalRow ? "" : page.RangeText(activity, info.Zone);
                    case ZoneColumnIds.Percent:
                        // Percent is a fraction: 0.4567 gives 45.67, which is rounded and shown as
                        // 45.7 %.
                        return Math.Round(info.Percent * 100, 1).ToString("0.0") + " %";
                    case ZoneColumnIds.Time:
                        return Time.ToString(info.TotalTime);
                    case ZoneColumnIds.Distance:
                        // A NaN distance falls through to the default label provider's text.
                        if (double.IsNaN(info.TotalDistanceMeters))
                            break;
                        // Meters are converted to the category's distance units and shown with
                        // those units' default number of decimals.
                        return Length.ToString(Length.Convert(info.TotalDistanceMeters, Length.Units.Meter, category.DistanceUnits), category.DistanceUnits, "N" + Length.DefaultDecimalPrecision(category.DistanceUnits).ToString() + "u");
                    case ZoneColumnIds.ElevationChange:
                        {
                            double changeMeters = info.ElevationChangeMeters;
                            // The sign is written separately and the absolute value is formatted.
                            // So a change of -12.4 m shows as a minus sign followed by 12.4 m
                            // converted to the category's elevation units, and zero gets no sign.
                            string sign = changeMeters < 0 ? "-" : (changeMeters > 0 ? "+" : "");
                            Length.Units elevUnits = category.ElevationUnits;
                            return sign + Length.ToString(Math.Abs(Length.Convert(changeMeters, Length.Units.Meter, elevUnits)), elevUnits, "N" + Length.DefaultDecimalPrecision(elevUnits).ToString() + "u");
                        }
                    case ZoneColumnIds.Speed:
                        // Speed or pace text, following the category's speed units, per one of the
                        // category's distance units.
                        return Util.TextUtils.ToSpeedText(info.TotalDistanceMeters, info.TotalTime, category.SpeedUnits, new Length(1, category.DistanceUnits));
                    case ZoneColumnIds.SpeedVsAverage:
                        {
                            ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(activity);
                            double activitySeconds = activityInfo.Time.TotalSeconds;
                            // Blank for the total row and when either time is zero, which also
                            // keeps the divisions below from dividing by zero.
                            if (totalRow || activitySeconds <= 0 || info.TotalTime.TotalSeconds <= 0)
                                return "";
                            // Both speeds are in meters per second. For example, 5000 m in 1500 s
                            // gives 3.33, compared with 10000 m in 3600 s, or 2.78, for the whole
                            // activity.
                            double zoneSpeed = info.TotalDistanceMeters / info.TotalTime.TotalSeconds;
                            double activitySpeed = activityInfo.DistanceMeters / activitySeconds;
                            return Util.TextUtils.ToSpeedChangeText(activitySpeed, zoneSpeed, category.SpeedUnits, new Length(1, category.DistanceUnits), 2);
                        }
                    case ZoneColumnIds.AverageHeartRate:
                        // Shown with the logbook's athlete and the chosen percent type; the
                        // athlete is null without an application.
                        return HeartRatePercent.ToHeartRateText((float)info.AverageHeartRate, Athlete, HeartRatePercentType, false, true);
                    case ZoneColumnIds.MaximumHeartRate:
                        return HeartRatePercent.ToHeartRateText((float)info.MaximumHeartRate, Athlete, HeartRatePercentType, false, true);
                }
                return base.GetText(element, column);
            }

            private static IAthlete Athlete
            {
                get { return Logbook == null ? null : Logbook.Athlete; }
            }

            private static HeartRatePercent.PercentTypes HeartRatePercentType
            {
                get
                {
                    IApplication application = Plugin.Activities.ActivitiesPlugin.Instance.Application;
                    // Without an application, percent of maximum is used.
                    if (application == null)
                        return HeartRatePercent.PercentTypes.PercentOfMax;
                    return (HeartRatePercent.PercentTypes)((Data.Settings.SystemPreferences)application.SystemPreferences).AnalysisSettings.HeartRatePercentType;
                }
            }
        }
    }
}
