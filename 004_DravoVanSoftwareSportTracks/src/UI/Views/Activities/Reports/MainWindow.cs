/*
 * Hosts the activity reports page: a filter bar and a sortable, groupable tree of logbook
 * activities above a detail panel with a map. Filter, logbook, sort and grouping changes all lead
 * to RefreshActivitiesListRowData, which rebuilds the tree rows; RefreshCalendarMarks and
 * RefreshLowerPanel then push the filtered set and the selection to the calendar and the detail
 * panel. Selection flows both ways: the tree updates the detail panel and the calendar day, while
 * map route selection and calendar day changes select tree rows, and bIgnoreRouteSelected stops
 * the tree and map from echoing each other. Sort column, grouping, column widths and splitter
 * sizes are kept in the plugin's ReportsViewOptions, and saved reports take a copy of the filter
 * and grouping.
 */
using DravoVanSoftware.SportTracks.UI.Controls;
#region Using directives

using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.UI.Content;
using DravoVanSoftware.SportTracks.UI.Controls.FilterBar;
using DravoVanSoftware.SportTracks.UI.Forms;
using DravoVanSoftware.SportTracks.UI.Comparer;
using D = DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Actions;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;
using TLC = DravoVanSoftware.Common.Visuals.TreeList.Column;
using DravoVanSoftware.SportTracks.Properties;

#endregion

namespace DravoVanSoftware.SportTracks.UI.Views.Activities.Reports
{
    /// <summary>
    /// Acts as the selection provider for actions such as activity removal, exposing the tree's
    /// selected rows, which can be activities or grouped rows.
    /// </summary>
    class MainWindow : UserControl, ISelectionProvider
    {
        #region Member variables

        /// <summary>
        /// Single backing delegate behind both SelectedItemsChanged and SelectedChanged, so a
        /// handler added through either one runs once per tree selection change.
        /// </summary>
        private event EventHandler SelectedChangedEvent;

        private ITheme theme;
        private ILogbook logbook;
        private ISystemPreferences preferences;
        /// <summary>
        /// Replaced in the constructor and on column clicks; it orders activities inside every row
        /// build, ungrouped or grouped.
        /// </summary>
        private IComparer<IActivity> comparer = ActivityComparer.Default();
        /// <summary>
        /// Current grouping mode; SetGroupBy compares against it and only rebuilds when the value
        /// actually changes.
        /// </summary>
        private D.GroupedActivities.GroupBy groupBy;
        /// <summary>
        /// Assigned only when rows are built without grouping, where it is the final row summing
        /// all listed activities; RefreshTree adds it to the elements it refreshes.
        /// </summary>
        private D.GroupedActivities totalsRow;

        /// <summary>
        /// Set at the end of the constructor so the first OnResize fits the map route to the window
        /// once, then cleared.
        /// </summary>
        private bool bRecenterMap = false;
        /// <summary>
        /// Calendar highlighting is skipped while this is false, so a hidden page does not
        /// overwrite the calendar marks of another view.
        /// </summary>
        private bool bPageShown = false;

        private IContainer components;
        private SplitContainer splitContainerMain;
        private Label labelShowActivities;
        private ActivityFilterBar activityFilterBar;
        private TreeList treeActivitiesList;
        private ToolTip toolTip;
        private GroupedActivitiesLabelProvider treeActivitiesLabelProvider = new GroupedActivitiesLabelProvider();
        private MainLowerReportPanel panelActivityDetail;
        /// <summary>
        /// True while this code pushes activities into the detail panel, so the
        /// RouteSelectedChanged that may result is ignored instead of rewriting the tree selection.
        /// </summary>
        private bool bIgnoreRouteSelected;

        #endregion

        /// <summary>
        /// Wires the tree, filter bar and detail panel events, restores the saved layout, and ends
        /// by loading the current logbook, which builds the first set of rows.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // Recreates the comparer from the saved sort column and direction; Create returns null
            // when it cannot build one for that column, and the default comparer is used instead.
            comparer = ActivityComparer.Create(ActivitiesPlugin.Instance.Application.Logbook,
                        ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.SortColumn,
                        ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.SortAscend);
            if (comparer == null)
                comparer = ActivityComparer.Default();

            ((INotifyPropertyChanged)ActivitiesPlugin.Instance.Application).PropertyChanged +=
                new PropertyChangedEventHandler(Application_PropertyChanged);
            // The preferences object is kept so SystemPreferences_PropertyChanged can react to
            // distance unit changes.
            preferences = ActivitiesPlugin.Instance.Application.SystemPreferences;
            ((INotifyPropertyChanged)preferences).PropertyChanged +=
                new PropertyChangedEventHandler(SystemPreferences_PropertyChanged);

            // Calendar day changes move the tree selection to a row for that day.
            ActivitiesPlugin.Instance.Application.Calendar.SelectedChanged +=
                new EventHandler(Calendar_SelectedChanged);

            ((INotifyPropertyChanged)ActivitiesPlugin.Instance.Application.DisplayOptions).PropertyChanged += delegate(object sender, PropertyChangedEventArgs e)
            {
                // Climb zone choice affects how rows are drawn but not which rows exist, so a
                // repaint is enough.
                if (e.PropertyName == DravoVanSoftware.SportTracks.Data.Options.DisplayOptions.PropertyName.SelectedClimbZone)
                {
                    treeActivitiesList.Invalidate();
                }
            };
        
            // Lists and views
            this.treeActivitiesList.ContentProvider = new GroupedItemContentProvider<IActivity>();
            // The same label provider instance is kept in a field so SetGroupBy and ShowReport can
            // pass it the grouping mode.
            this.treeActivitiesList.LabelProvider = treeActivitiesLabelProvider;
            this.treeActivitiesList.RowDataRenderer = new ActivityReportListRowDataRenderer(this.treeActivitiesList);
            // Builds the columns before any row data exists; SetLogbook and ShowPage configure
            // them again once the logbook and page state are known.
            ConfigureTreeColumns();

            /*
                This class needs to be able to show items only matching the activity filter 
                (a subclass of the report filter), if set
            */
            activityFilterBar.FilterChanged += new EventHandler(activityFilterBar_FilterChanged);
            // The filter bar can change its own height, which moves the top edge of the tree.
            activityFilterBar.PreferredHeightChanged += new EventHandler(activityFilterBar_PreferredHeightChanged);

            // Header clicks change the sort order; resizes store the new width in the saved column
            // options.
            treeActivitiesList.ColumnClicked += new TreeList.ColumnEventHandler(treeActivitiesList_ColumnClicked);
            treeActivitiesList.ColumnResized += new TreeList.ColumnEventHandler(treeActivitiesList_ColumnResized);
            // Tree selection drives the detail panel, the SelectedChanged event and the calendar
            // day.
            treeActivitiesList.SelectedChanged += new EventHandler(treeActivitiesList_SelectedChanged);
            treeActivitiesList.KeyDown += new KeyEventHandler(treeActivitiesList_KeyDown);
            // Double click opens the daily view for a single selected activity.
            treeActivitiesList.DoubleClick += delegate(object sender, EventArgs e)
            {
                ShowSelectedActivityDetail();
            };

            // Detail panel
            splitContainerMain.SplitterMoved += new SplitterEventHandler(splitContainerMain_SplitterMoved);
            // Persists the width of the detail page whenever its inner splitter moves.
            panelActivityDetail.DetailSplitterMoved += new SplitterEventHandler(panelActivityDetail_DetailSplitterMoved);
            // Two handlers run in subscription order: this one first selects the double-clicked
            // activity in the tree, then the delegate below opens its daily view using that new
            // selection.
            panelActivityDetail.RouteMouseDoubleClick += new MouseEventHandler(panelActivityDetail_RouteMouseDoubleClick);
            // Map selection changes are turned back into tree selection.
            panelActivityDetail.RouteSelectedChanged += new EventHandler(panelActivityDetail_RouteSelectedChanged);
            panelActivityDetail.RouteMouseDoubleClick += delegate(object sender, MouseEventArgs e)
            {
                ShowSelectedActivityDetail();
            };

            // The designer size is 771 by 590; this larger size is in place when the saved
            // splitter distance and detail width are applied below.
            this.Size = new Size(1600, 1280);
            // Restores the height of the upper list panel saved by
            // splitContainerMain_SplitterMoved.
            splitContainerMain.SplitterDistance = ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.Height;

            // Enum.Parse throws if the saved text is not a GroupBy name. If the parsed value
            // equals the field's initial value SetGroupBy does nothing, but SetLogbook below
            // builds the rows anyway.
            SetGroupBy((D.GroupedActivities.GroupBy)Enum.Parse(typeof(D.GroupedActivities.GroupBy), ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.GroupBy));

            // Restores the detail page width saved by panelActivityDetail_DetailSplitterMoved.
            panelActivityDetail.DetailWidth = ActivitiesPlugin.Instance.ReportsViewOptions.DetailPageWidth;

            PerformLayout();

            // Subscribes to the logbook, configures columns and builds the initial rows; calendar
            // marks are not set yet because bPageShown is still false.
            SetLogbook(ActivitiesPlugin.Instance.Application.Logbook);

            bRecenterMap = true;
        }

        #region ISelectionProvider Members

        /// <summary>
        /// Reads and writes the tree selection directly; rows may be IActivity or GroupedActivities
        /// objects.
        /// </summary>
        public IList SelectedItems { get { return treeActivitiesList.Selected; } set { treeActivitiesList.Selected = value; } }

        /// <summary>
        /// Both event names attach to the same delegate, so callers can use either.
        /// </summary>
        public event EventHandler SelectedItemsChanged
        {
            add { SelectedChangedEvent += value; }
            remove { SelectedChangedEvent -= value; }
        }

        public event EventHandler SelectedChanged
        {
            add { SelectedChangedEvent += value; }
            remove { SelectedChangedEvent -= value; }
        }
        #endregion

        
        /// <summary>
        /// Keeps the theme for the list settings dialog and rebuilds the context menu, which is
        /// created with the theme.
        /// </summary>
        public void ThemeChanged(ITheme visualTheme)
        {
            // Stored for later use by RefreshTreeContextMenu and
            // treeActivitiesList_ContextMenu_ListSettings.
            this.theme = visualTheme;
            activityFilterBar.ThemeChanged(visualTheme);
            treeActivitiesList.ThemeChanged(visualTheme);
            panelActivityDetail.ThemeChanged(visualTheme);

            // The context menu is built with the theme, so it has to be recreated to pick up the
            // new one.
            RefreshTreeContextMenu();
        }

        /// <summary>
        /// Re-reads every localized text: the label, the filter bar, column titles, the context
        /// menu entries and the detail panel.
        /// </summary>
        public void UICultureChanged(System.Globalization.CultureInfo culture)
        {
            labelShowActivities.Text =
                    Resources.UI_Views_Activities_Reports_MainWindow_labelShowActivities_Text;
            activityFilterBar.UICultureChanged(culture);
            this.RefreshTreeColumnNames();
            this.RefreshTreeContextMenu();

            panelActivityDetail.UICultureChanged(culture);
        }

        /// <summary>
        /// bPageShown is set first so that RefreshCalendarMarks at the end actually writes the
        /// calendar highlights.
        /// </summary>
        public void ShowPage(string bookmark)
        {
            this.bPageShown = true;
            // Columns are rebuilt each time the page is shown so changes to the saved column
            // options are picked up.
            ConfigureTreeColumns();

            try
            {
                // Takes the application-wide category filter so this list shows the same category
                // as other views.
                activityFilterBar.Filter.ActivityCategory =
                    ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter;

                // The row rebuild and the calendar-driven selection happen inside one update
                // block, and the finally ensures EndUpdate runs even if either throws.
                treeActivitiesList.BeginUpdate();

                RefreshActivitiesListRowData();

                // Moves the selection to the calendar's current day if the current selection is
                // not already on that day.
                SelectTreeRowFromCalendarSelection();
            }
            finally { treeActivitiesList.EndUpdate(); }

            // Layout may have changed while hidden, so the tree is fitted to its panel again.
            RefreshTreeBounds();

            RefreshLowerPanel();

            RefreshCalendarMarks();
        }

        /// <summary>
        /// Always allows the page to be hidden; clearing bPageShown stops calendar mark updates
        /// until the next ShowPage.
        /// </summary>
        public bool HidePage()
        {
            this.bPageShown = false;
            return true;
        }

        /// <summary>
        /// Called when the global category filter changes; applies it to the local filter and
        /// refreshes the list, calendar and detail panel in that order.
        /// </summary>
        public void CategoryFilterChanged()
        {
            activityFilterBar.Filter.ActivityCategory =
                ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter;

            RefreshActivitiesListRowData();

            RefreshCalendarMarks();

            RefreshLowerPanel();
        }

        /// <summary>
        /// Loads a saved report: a new report takes the grouping from saved list options, otherwise
        /// the report's own grouping is used.
        /// </summary>
        public void ShowReport(D.ActivityReport report)
        {
            ActivitiesPlugin.Instance.CurrentReport = report;
            // Assigns the field directly instead of through SetGroupBy, so no rebuild happens
            // here; the panel's ShowReport below triggers it.
            groupBy = (report.IsNewReport) ?
                        (D.GroupedActivities.GroupBy)Enum.Parse(typeof(D.GroupedActivities.GroupBy), ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.GroupBy) :
                            report.ListGroupBy;
            treeActivitiesLabelProvider.GroupBy = groupBy;
            // The plus/minus expanders are only shown when rows are grouped.
            treeActivitiesList.ShowPlusMinus = (groupBy != D.GroupedActivities.GroupBy.None);
            RefreshTreeContextMenu();

            // The activity filter is a subclassed Report filter, but need to have the category in the filter
            D.ActivityFilter filter = (D.ActivityFilter)report.Filter.Clone();
            // The category always comes from the current display options, replacing any category
            // stored in the report's filter.
            filter.ActivityCategory = ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter;
                activityFilterBar.Filter = filter;

            // Sets detail page columns, etc, and calls RefreshActivitiesListRowData
            panelActivityDetail.ShowReport(report);
        }

        /// <summary>
        /// Writes the current filter, grouping and detail panel options into an existing report and
        /// makes it the current report.
        /// </summary>
        public void SaveUpdatedReport(D.ActivityReport report)
        {
            // Cloned so further filter bar changes do not change the saved report.
            report.Filter = (D.ActivityFilter)activityFilterBar.Filter.Clone();
            report.ListGroupBy = groupBy;
            panelActivityDetail.SaveReportOptions(report);
            ActivitiesPlugin.Instance.CurrentReport = report;
        }

        /// <summary>
        /// Creates a report from the current filter and grouping, adds it to the plugin's report
        /// list and makes it current.
        /// </summary>
        public void SaveNewReport(string reportName)
        {
            D.ActivityReport report = new D.ActivityReport(reportName);

            report.Filter = (D.ActivityFilter)this.activityFilterBar.Filter.Clone();
            report.ListGroupBy = groupBy;

            panelActivityDetail.SaveReportOptions(report);
            ActivitiesPlugin.Instance.ActivityReports.Add(report);
            ActivitiesPlugin.Instance.CurrentReport = report;
        }

        /// <summary>
        /// The first resize after construction also fits the map route to the window; every resize
        /// then refits the tree bounds.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            if (bRecenterMap)
            {
                bRecenterMap = false;
                panelActivityDetail.FitRouteToWindow();
            }

            RefreshTreeBounds();
        }

        /// <summary>
        /// The control's size may not have been final while it was hidden, so the tree bounds are
        /// recalculated when it becomes visible.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            RefreshTreeBounds();
        }

        private void Calendar_SelectedChanged(object sender, EventArgs e)
        {
            SelectTreeRowFromCalendarSelection();
        }

        private void splitContainerMain_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // Persists the height of the upper list panel; the constructor reads it back.
            ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.Height = e.SplitY;
        }

        private void Application_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // When the application switches logbooks, the list is rebuilt from the new one.
            if (e.PropertyName == Application.PropertyName.Logbook)
                SetLogbook(ActivitiesPlugin.Instance.Application.Logbook);
        }

        private void SystemPreferences_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Column titles can include distance units, so they are renamed and the tree repainted
            // to redraw values.
            if (e.PropertyName == D.Settings.SystemPreferences.PropertyName.DistanceUnits)
            {
                RefreshTreeColumnNames();
                treeActivitiesList.Invalidate();
            }
        }

        /// <summary>
        /// Rebuilds when the logbook's Activities property is reported as set, or when an Add
        /// action includes at least one activity; other data changes are ignored.
        /// </summary>
        private void logbook_DataChanged(object sender, NotifyDataChangedEventArgs e)
        {
            bool change = e.PropertiesSet.Contains(D.Logbook.PropertyName.Activities);
            // Only Add actions are inspected item by item; any other action counts only if the
            // Activities property is listed as set.
            if (e.Action == NotifyDataChangedAction.Add)
                foreach (object added in e.NewItems)
                    if (added is IActivity)
                    {
                        change = true;
                        break;
                    }

            if (change)
            {
                RefreshActivitiesListRowData();
                RefreshCalendarMarks();
                RefreshLowerPanel();
            }
        }

        /// <summary>
        /// Any filter bar change refreshes rows, calendar highlights and the detail panel together
        /// so all three show the same filtered set.
        /// </summary>
        private void activityFilterBar_FilterChanged(object sender, EventArgs e)
        {
            RefreshActivitiesListRowData();
            RefreshCalendarMarks();
            RefreshLowerPanel();
        }

        /// <summary>
        /// Keeps the filter bar at its preferred height, then moves the tree so its top sits just
        /// below the bar.
        /// </summary>
        private void activityFilterBar_PreferredHeightChanged(object sender, EventArgs e)
        {
            if (activityFilterBar.Height != activityFilterBar.PreferredHeight)
                activityFilterBar.Height = activityFilterBar.PreferredHeight;
            RefreshTreeBounds();
        }

        /// <summary>
        /// Opens the list settings dialog with the available and selected columns, locked column
        /// count and grouping; on OK the choices are saved and applied.
        /// </summary>
        private void treeActivitiesList_ContextMenu_ListSettings(object sender, EventArgs e)
        {
            Common.Visuals.Forms.ListSettingsDialog form = new Common.Visuals.Forms.ListSettingsDialog();
            form.ThemeChanged(theme);
            form.AllowFixedColumnSelect = true;
            // Offers the same grouping choices as the context menu.
            form.AvailableGroupBy = new List<IListGroupByDefinition>(this.GroupByItems);
            form.SelectedGroupBy = ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.GroupBy;
            form.AvailableColumns = ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.GetAvailableColumns(logbook);
            form.SelectedColumns = D.ListItemOptions.ItemIds(ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.GetSelectedOptions());
            form.NumFixedColumns = ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.NumLockedColumns;
            if (form.ShowDialog() == DialogResult.OK)
            {
                // Columns are saved and the tree columns rebuilt before the grouping is applied,
                // so SetGroupBy fills the new columns.
                ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.SetSelectedColumns(logbook, form.SelectedColumns);
                ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.NumLockedColumns = form.NumFixedColumns;
                ConfigureTreeColumns();

                try
                {
                    // If the returned group id does not parse, the exception is caught after the
                    // columns have already been saved.
                    ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.GroupBy = (string)form.SelectedGroupBy;
                    SetGroupBy((D.GroupedActivities.GroupBy)Enum.Parse(typeof(D.GroupedActivities.GroupBy), ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.GroupBy));
                }
                catch { } // Bad item in XML somehow - don't save it
            }
        }

        /// <summary>
        /// Context menu grouping handler; the item's Tag holds the GroupBy name set in
        /// RefreshTreeContextMenu.
        /// </summary>
        private void treeActivitiesList_ContextMenu_GroupBy(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;

            ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.GroupBy = (string)item.Tag;

            // The tag comes from GroupByItems, which uses enum names, so the parse matches one of
            // the GroupBy values.
            SetGroupBy((D.GroupedActivities.GroupBy)Enum.Parse(typeof(D.GroupedActivities.GroupBy), ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.GroupBy));
        }

        /// <summary>
        /// Clicking the current sort column flips its direction; clicking another column sorts it
        /// ascending. For example, clicking Distance twice sorts ascending, then descending.
        /// </summary>
        private void treeActivitiesList_ColumnClicked(object sender, TreeList.ColumnEventArgs e)
        {
            if (e.Column != null)
            {
                IComparer<IActivity> comp = null;

                if (ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.SortColumn.Equals(e.Column.Id))
                    ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.SortAscend = !ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.SortAscend;
                else
                    ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.SortAscend = true;

                // Create returns null for columns it cannot sort, in which case the sort column
                // and comparer stay as they were and no rebuild happens.
                comp = ActivityComparer.Create(logbook, e.Column.Id, ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.SortAscend);

                if (comp != null)
                {
                    ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.SortColumn = e.Column.Id;

                    // The new comparer only takes effect when rows are rebuilt, so the rebuild
                    // follows right away.
                    comparer = comp;
                    RefreshActivitiesListRowData();
                }
            }
        }

        /// <summary>
        /// Stores a resized column's width in the saved column options, matched by full column id.
        /// </summary>
        private void treeActivitiesList_ColumnResized(object sender, TreeList.ColumnEventArgs e)
        {
            if (e.Column != null)
            {
                IList<D.ListItemOptions> columns = ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.SelectedColumns(logbook);
                foreach (D.ListItemOptions dlio in columns)
                    if (dlio.Id == e.Column.Id)
                    {
                        dlio.Width = e.Column.Width;

                        // The whole list is written back, with the one changed width, so the
                        // settings object is updated with it.
                        ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.SetSelectedColumns(columns);
                        break;
                    }
            }
        }

        /// <summary>
        /// Order matters: the detail panel is updated first, then listeners are told, then the
        /// calendar follows the first selected activity.
        /// </summary>
        private void treeActivitiesList_SelectedChanged(object sender, EventArgs e)
        {
            RefreshLowerPanelSelected();

            if (SelectedChangedEvent != null)
                SelectedChangedEvent(this, e);

            IList rows = treeActivitiesList.Selected;
            // Only an activity as the first row moves the calendar; a group row in first place
            // leaves the calendar day alone.
            if (rows.Count > 0 && rows[0] is IActivity)
                ActivitiesPlugin.Instance.Application.Calendar.Selected = ((IActivity)rows[0]).StartTime.ToLocalTime().Date;
        }

        /// <summary>
        /// The Delete key runs the remove activity action, which works on this control's selection
        /// as its selection provider.
        /// </summary>
        private void treeActivitiesList_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                Plugin.Activities.Views.DailyActivityView.Actions.RemoveActivityAction removeAction = new Plugin.Activities.Views.DailyActivityView.Actions.RemoveActivityAction(ActivitiesPlugin.Instance.Application, this);
                removeAction.Run(Rectangle.Empty);
            }
        }

        /// <summary>
        /// Toggles hiding the upper list panel so the detail panel fills the page.
        /// </summary>
        private void panelActivityDetail_MaximizeViewButtonClick(object sender, EventArgs e)
        {
            splitContainerMain.Panel1Collapsed = !splitContainerMain.Panel1Collapsed;
        }

        private void panelActivityDetail_DetailSplitterMoved(object sender, SplitterEventArgs e)
        {
            // Persists the detail page width; the constructor applies it through DetailWidth.
            ActivitiesPlugin.Instance.ReportsViewOptions.DetailPageWidth = e.SplitX;
        }

        /// <summary>
        /// Selects the activity behind the highlighted map marker; markers that are not activity
        /// markers, or have no activity, leave the selection unchanged.
        /// </summary>
        private void panelActivityDetail_RouteMouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Click inside single item will mean item selected, but inside a cluster of items - doubleclick
            // will show the clusters detail list to see which item in the cluster. When double clicking on
            // a single (non-clustered item) - we get the highlighted route, which is the same as the route
            // which was double-clicked.
            IMapControlObject highlighted = panelActivityDetail.RouteHighlight;
            if (highlighted is DravoVanSoftware.Common.Visuals.GPS.MapControlLayer.GPSMarkers.MapMarker)
            {
                IMapMarker c = ((DravoVanSoftware.Common.Visuals.GPS.MapControlLayer.GPSMarkers.MapMarker)highlighted).Marker;
                if (c is ActivityMapMarker)
                {
                    IActivity selectedActivity = ((ActivityMapMarker)c).Activity;
                    if (selectedActivity != null)
                        treeActivitiesList.Selected = new object[] { selectedActivity };
                }
            }
        }

        /// <summary>
        /// Mirrors the map's route selection into the tree, unless the map change came from this
        /// code pushing activities into the panel.
        /// </summary>
        private void panelActivityDetail_RouteSelectedChanged(object sender, EventArgs e)
        {
            if (bIgnoreRouteSelected)
                return;

            // Refresh tree on map route selection changes
            ICollection<IMapControlObject> selectedList = panelActivityDetail.RouteSelected;
            // Non-activity markers are skipped; if none of the selected markers is an activity,
            // the tree selection becomes empty.
            IList listNew = new System.Collections.ArrayList();
            foreach(IMapControlObject mco in selectedList)
                if (mco is DravoVanSoftware.Common.Visuals.GPS.MapControlLayer.GPSMarkers.MapMarker)
                {
                    IMapMarker marker = ((DravoVanSoftware.Common.Visuals.GPS.MapControlLayer.GPSMarkers.MapMarker)mco).Marker;
                    if (marker is ActivityMapMarker)
                        listNew.Add(((ActivityMapMarker)marker).Activity);
                }

            treeActivitiesList.Selected = listNew;
        }

        #region Private Properties
        /// <summary>
        /// The filter bar owns the current filter; callers read it through this property.
        /// </summary>
        private D.ActivityFilter ActivityFilter { get { return activityFilterBar.Filter; } }
        /// <summary>
        /// Keeps the logbook, listens for its data changes, then rebuilds columns, rows and
        /// calendar marks; a null logbook gives an empty list and no marks for activities.
        /// </summary>
        private void SetLogbook(ILogbook logbook)
        {
            this.logbook = logbook;

            if (logbook != null)
                ((INotifyDataChanged)logbook).DataChanged += new NotifyDataChangedEventHandler(logbook_DataChanged);

            // Columns come first because the available columns depend on the logbook.
            ConfigureTreeColumns();
            RefreshActivitiesListRowData();

            RefreshCalendarMarks();
        }

        /// <summary>
        /// Applies a new grouping to the label provider, expanders, rows and context menu check
        /// marks; a value equal to the current one does nothing.
        /// </summary>
        private void SetGroupBy(D.GroupedActivities.GroupBy groupBy)
        {
            if(this.groupBy != groupBy)
            {
                this.groupBy = groupBy;
                treeActivitiesLabelProvider.GroupBy = groupBy;
                treeActivitiesList.ShowPlusMinus = (groupBy != D.GroupedActivities.GroupBy.None);

                RefreshActivitiesListRowData();
                RefreshTreeContextMenu();

                // Selected items will be same, but reselect so detail view etc is updated
                RefreshLowerPanelSelected();
            }
        }

        /// <summary>
        /// Expands the selection into activities: selected activities are taken as they are, and
        /// selected groups add all activities they contain. An activity selected both directly and
        /// through its group appears twice.
        /// </summary>
        private IList<IActivity> SelectedActivities
        {
            get
            {
                IList selectedRows = this.SelectedItems;
                List<IActivity> selectedList = new List<IActivity>();
                foreach (object o in selectedRows)
                    if (o is IActivity)
                        selectedList.Add((IActivity)o);
                    else if (o is D.GroupedActivities)
                        selectedList.AddRange(((D.GroupedActivities)o).AllContainedItems);
                return selectedList;
            }
        }

        /// <summary>
        /// Builds the grouping choices in menu order, each with the GroupBy enum name as id and a
        /// localized label; the third argument is true only for Week, Month and YearMonth.
        /// </summary>
        private IList<GroupByInfo> GroupByItems
        {
            get
            {
                IList<GroupByInfo> groupByItems = new List<GroupByInfo>();
                
                groupByItems.Add(new GroupByInfo(D.GroupedActivities.GroupBy.None.ToString(), CommonResources.Text.LabelNone, false));
                groupByItems.Add(new GroupByInfo(D.GroupedActivities.GroupBy.TimeOfDay.ToString(), CommonResources.Text.LabelTimeOfDay, false));
                groupByItems.Add(new GroupByInfo(D.GroupedActivities.GroupBy.DayOfWeek.ToString(), CommonResources.Text.LabelDayOfWeek, false));
                groupByItems.Add(new GroupByInfo(D.GroupedActivities.GroupBy.Week.ToString(), CommonResources.Text.LabelWeek, true));
                groupByItems.Add(new GroupByInfo(D.GroupedActivities.GroupBy.Month.ToString(), CommonResources.Text.LabelMonth, true));
                groupByItems.Add(new GroupByInfo(D.GroupedActivities.GroupBy.YearMonth.ToString(), CommonResources.Text.LabelYearMonth, true));
                groupByItems.Add(new GroupByInfo(D.GroupedActivities.GroupBy.LocationHierarchy.ToString(), CommonResources.Text.LabelLocation, false));
                groupByItems.Add(new GroupByInfo(D.GroupedActivities.GroupBy.LocationList.ToString(), CommonResources.Text.LabelLocation + " (" + CommonResources.Text.LabelList + ")", false));
                groupByItems.Add(new GroupByInfo(D.GroupedActivities.GroupBy.CategoryHierarchy.ToString(), CommonResources.Text.LabelCategory, false));
                groupByItems.Add(new GroupByInfo(D.GroupedActivities.GroupBy.CategoryList.ToString(), CommonResources.Text.LabelCategory + " (" + CommonResources.Text.LabelList + ")", false));
                groupByItems.Add(new GroupByInfo(D.GroupedActivities.GroupBy.Name.ToString(), CommonResources.Text.LabelName, false));

                return groupByItems;
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds the tree's context menu from scratch with the current theme: copy to clipboard,
        /// a separator, a Group By submenu and List Settings.
        /// </summary>
        private void RefreshTreeContextMenu()
        {
            treeActivitiesList.ContextMenuStrip = new UI.Controls.STContextMenu(theme);
            treeActivitiesList.ContextMenuStrip.Items.Add(Actions.TreeListActions.CopyTextToClipboard.MenuItem(treeActivitiesList));
            treeActivitiesList.ContextMenuStrip.Items.Add(new ToolStripSeparator());

            IList<GroupByInfo> groupByItems = GroupByItems;
            ToolStripMenuItem[] children = new ToolStripMenuItem[groupByItems.Count];

            for (int i = 0; i < groupByItems.Count; i++)
            {
                children[i] = new ToolStripMenuItem(groupByItems[i].Text, null, new EventHandler(treeActivitiesList_ContextMenu_GroupBy));
                children[i].Tag = groupByItems[i].Id;
                // Only the item whose id equals the current grouping's name is checked.
                children[i].Checked = (groupBy.ToString() == groupByItems[i].Id);
            }

            treeActivitiesList.ContextMenuStrip.Items.Add(new ToolStripMenuItem(CommonResources.Text.LabelGroupBy, CommonResources.Images.Hierarchy16, children));
            treeActivitiesList.ContextMenuStrip.Items.Add(new ToolStripMenuItem(Resources.Common_Action_ListSettings, CommonResources.Images.Table16, new EventHandler(treeActivitiesList_ContextMenu_ListSettings)));
        }

        /// <summary>
        /// Rebuilds the tree columns from the visible column options, skipping any whose id has no
        /// definition in the full column list.
        /// </summary>
        private void ConfigureTreeColumns()
        {
            IList<D.ListItemOptions> columns = ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.VisibleColumns(logbook);
            int numLocked = ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.NumLockedColumns;

            try
            {
                this.treeActivitiesList.BeginUpdate();
                this.treeActivitiesList.Columns.Clear();

                IDictionary<string, IListColumnDefinition> allCols = ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.GetAllColumns(logbook);

                bool firstCol = true;
                foreach (D.ListItemOptions dlio in columns)
                {
                    String id = dlio.Id;
                    // Ids with dots are looked up by their first two parts, so an id with three
                    // parts finds the definition stored under its first two; an id without a dot
                    // is used as it is.
                    String[] parts = id.Split(new char[] { '.' });
                    if (parts.Length > 1)
                        id = parts[0] + "." + parts[1];
                    if (allCols.ContainsKey(id))
                    {
                        // The first added column is always aligned Near; the rest use their
                        // definition's alignment.
                        StringAlignment align = (firstCol) ? StringAlignment.Near : allCols[id].Align;
                        // The full original id is kept on the tree column and passed to Text, so
                        // the title can reflect the id's suffix.
                        TLC listColumn = new TLC(dlio.Id, allCols[id].Text(dlio.Id), dlio.Width, align);
                        // Columns that ActivityComparer cannot sort are marked as not selectable.
                        listColumn.CanSelect = ActivityComparer.IsValidColumn(logbook, dlio.Id);
                        this.treeActivitiesList.Columns.Add(listColumn);
                        firstCol = false;
                    }
                }
                // Locked columns are set after all columns are added.
                this.treeActivitiesList.NumLockedColumns = numLocked;
            }
            finally { this.treeActivitiesList.EndUpdate(); }
        }

        /// <summary>
        /// Renames existing columns in place, for instance after a unit or culture change, without
        /// rebuilding them.
        /// </summary>
        private void RefreshTreeColumnNames()
        {
            IDictionary<string, IListColumnDefinition> allCols = ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.GetAllColumns(logbook);
            foreach (TLC column in treeActivitiesList.Columns)
            {
                string id = column.Id.Split(new char[] { '.' })[0]; // Pace.MetricPerHour - column stored as "Pace" to keep units.
                if (allCols.ContainsKey(id))
                    column.Text = allCols[id].Text(column.Id);
            }
        }

        /// <summary>
        /// Rebuilds the tree rows from logbook activities that pass the filter, sorted by the
        /// comparer and grouped by the current mode; a missing or empty logbook clears rows and
        /// selection.
        /// </summary>
        private void RefreshActivitiesListRowData()
        {
            if (logbook == null || logbook.Activities.Count == 0)
            {
                this.treeActivitiesList.RowData = null;
                this.treeActivitiesList.Selected = null;
                RefreshLowerPanel();
            }
            else
            {
                bool activeUpdate = true;
                try
                {
                    // BeginUpdate reports whether this call started the update, and EndUpdate in
                    // the finally is only called in that case.
                    activeUpdate = treeActivitiesList.BeginUpdate();
                    treeActivitiesList.SetSortIndicator(ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.SortColumn, ActivitiesPlugin.Instance.ReportsViewOptions.ListOptions.SortAscend);

                    // Checked before new rows are assigned: a tree with no rows yet is a first
                    // build, which gets the default selection below.
                    bool bFirstUpdate = (treeActivitiesList.RowData == null);
                    D.ActivityFilter filter = ActivityFilter;

                    // Can't easily "group by none" when using sort and grouping - it also adds a totals row.
                    // Just have to handle this unique case separately.
                    if (this.groupBy == D.GroupedActivities.GroupBy.None)
                    {
                        // SortedList keys are compared with the comparer, and Add throws if it
                        // reports two activities as equal, so the comparer must tell every pair
                        // apart.
                        SortedList<IActivity, IActivity> list = new SortedList<IActivity, IActivity>(comparer);
                        foreach (IActivity activity in logbook.Activities)
                            if (filter.MatchesFilter(activity))
                            {
                                list.Add(activity, activity);
                            }

                        ArrayList totalsList = new ArrayList();
                        totalsList.AddRange(new List<IActivity>(list.Values));
                        // With five matching activities the row data is those five in order
                        // followed by this totals row, six elements in all, and the totals row is
                        // kept in the totalsRow field.
                        totalsRow = D.GroupedActivities.CreateTotalsRow((IActivityCategory)null, list.Values);
                        totalsList.Add(totalsRow);
                        treeActivitiesList.RowData = totalsList;
                    }
                    else
                    {
                        List<IActivity> matching = new List<IActivity>();
                        foreach (IActivity activity in logbook.Activities)
                            if (filter.MatchesFilter(activity))
                                matching.Add(activity);
                        // The grouping helper takes the comparer so activities within each group
                        // are sorted the same way.
                        IList<D.GroupedItem<IActivity>> group = D.GroupedActivities.GroupItems((IActivityCategory)null, matching, this.groupBy, this.comparer);
                        treeActivitiesList.RowData = group;
                    }

                    if (bFirstUpdate)
                    {
                        // Select last row at start - to show summary information in the lower report panel.
                        IList descendants = treeActivitiesList.ContentProvider.GetElements(treeActivitiesList.RowData);
                        if (descendants != null && descendants.Count > 0)
                            treeActivitiesList.Selected = new object[] { descendants[descendants.Count - 1] };
                    }

                    // If no selection (empty rows) - need to update lower panel too
                    if (treeActivitiesList.Selected.Count == 0)
                    {
                        RefreshLowerPanel();
                    }
                }
                finally
                {
                    // Must call only once for each BeginUpdate
                    if (activeUpdate)
                        treeActivitiesList.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Called on a changed selected calendar day - if possible, 
        /// move the currently selected row in the tree to match the calendar selection
        /// </summary>
        private void SelectTreeRowFromCalendarSelection()
        {
            // Date is taken from the calendar's selected day and compared with each activity's
            // start converted to local time.
            DateTime localDate = ActivitiesPlugin.Instance.Application.Calendar.Selected.Date;
            if (treeActivitiesList.RowData != null)
            {
                IList rows = treeActivitiesList.Selected;
                // If any selected row is already on that day, either an activity or a group whose
                // group item is a DateTime on that day, the selection is kept.
                foreach (object row in rows)
                    if (row is IActivity)
                    {
                        if (((IActivity)row).StartTime.ToLocalTime().Date == localDate.Date)
                            return;
                    }
                    else if (row is D.GroupedActivities)
                    {
                        D.GroupedActivities group = (D.GroupedActivities)row;
                        if (group.GroupItem is DateTime)
                            if (((DateTime)group.GroupItem).Date == localDate.Date)
                                return;
                    }

                // Otherwise the first matching activity found depth-first is selected, or the
                // selection is cleared when no activity falls on that day.
                object firstObject = FindFirstByDate((IList)treeActivitiesList.RowData, localDate);
                if (firstObject != null)
                    treeActivitiesList.Selected = new object[] { firstObject };
                else
                    treeActivitiesList.Selected = null;
            }
        }

        /// <summary>
        /// Depth-first search for an activity starting on the given local date; inside a group the
        /// direct items are searched before the subgroups, and null is returned when nothing
        /// matches.
        /// </summary>
        private object FindFirstByDate(IEnumerable items, DateTime date)
        {
            foreach (object o in items)
            {
                if (o is IActivity && ((IActivity)o).StartTime.ToLocalTime().Date == date)
                        return o;
                else if (o is D.GroupedActivities)
                {
                    object temp = FindFirstByDate(((D.GroupedActivities)o).Items.Values, date);
                    if (temp == null)
                        temp = FindFirstByDate(((D.GroupedActivities)o).SubGroups, date);
                    if (temp != null)
                        return temp;
                }
            }
            return null;
        }

        /// <summary>
        /// Null when no logbook is loaded, so RefreshCalendarMarks skips athlete entries.
        /// </summary>
        private IAthlete LogbookAthlete
        {
            get
            {
                if (logbook != null)
                    return logbook.Athlete;
                else
                    return null;
            }
        }

        /// <summary>
        /// Sets two calendar lists: highlighted days that have at least one activity passing the
        /// filter, and marked days with an athlete entry flagged sick, missed workout or injured.
        /// </summary>
        private void RefreshCalendarMarks()
        {
            if (!bPageShown)
                return;

            IList<DateTime> highlightList = new List<DateTime>();
            if (logbook != null)
            {
                D.ActivityFilter filter = ActivityFilter;
                foreach (IActivity act in logbook.Activities)
                    if (filter.MatchesFilter(act))
                    {
                        // Several activities on one day give a single highlighted date, since each
                        // date is added only once.
                        DateTime date = act.StartTime.ToLocalTime().Date;
                        if (!highlightList.Contains(date))
                            highlightList.Add(date);
                    }
            }

            IAthlete a = LogbookAthlete;
            IList<DateTime> markList = new List<DateTime>();
            if (a != null)
            {
                foreach (DateTime key in a.InfoEntries.EntryDates)
                {
                    IAthleteInfoEntry e = a.InfoEntries.EntryForDate(key);
                    if (e.Sick || e.MissedWorkout || e.Injured)
                        markList.Add(key);
                }
            }

            ActivitiesPlugin.Instance.Application.Calendar.SetHighlightedDates(highlightList);
            ActivitiesPlugin.Instance.Application.Calendar.SetMarkedDates(markList);
        }


        /// <summary>
        /// Refreshes one tree element, optionally with every ancestor and the totals row, whose
        /// counts can change with it.
        /// </summary>
        private void RefreshTree(object element, bool bAncestors)
        {
            // Find element and ancestors we should also refresh - because item counts might have changed
            if (bAncestors)
            {
                ArrayList elements = new ArrayList();
                elements.Add(element);

                object parent = treeActivitiesList.ContentProvider.GetParent(element);
                while (parent != null)
                {
                    elements.Add(parent);
                    parent = treeActivitiesList.ContentProvider.GetParent(parent);
                }

                // totalsRow is added whenever it is set, even if the current rows are grouped.
                if (totalsRow != null)
                    elements.Add(totalsRow);

                treeActivitiesList.RefreshElements(elements);
            }
            else
            {
                treeActivitiesList.RefreshElements(new object[] { element });
            }
        }

        /// <summary>
        /// Releases the designer's component container, which owns the tooltip.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {                
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places the tree just below the filter bar and fills the rest of the upper panel. With a
        /// panel height of 150 and the bar's bottom at 24, top is 25 and height 125; a negative
        /// height is clamped to 0.
        /// </summary>
        private void RefreshTreeBounds()
        {
            int width = splitContainerMain.Panel1.Width;
            int top = activityFilterBar.Bottom + 1;
            int height = Math.Max(0, splitContainerMain.Panel1.Height - top);

            // Bounds are set only when the size differs, to avoid needless layout work.
            if (treeActivitiesList.Height != height || treeActivitiesList.Width != width)
                treeActivitiesList.Bounds = new Rectangle(treeActivitiesList.Left, top, width, height);
        }

        /// <summary>
        /// Sends the detail panel the full activity set and the selected activities. The full set
        /// is the contents of the last top-level row when that row is a group, such as the totals
        /// row; otherwise it is empty.
        /// </summary>
        private void RefreshLowerPanel()
        {
            IList rows = treeActivitiesList.Selected;
            try
            {
                bIgnoreRouteSelected = true;
                IList<IActivity> selected = new List<IActivity>();
                // Only activity rows count as selected here; selected group rows add nothing, and
                // duplicates are dropped.
                foreach (object o in rows)
                    if (o is IActivity && !selected.Contains((IActivity)o))
                        selected.Add((IActivity)o);

                IList<IActivity> all = new List<IActivity>();
                IList elements = (IList)treeActivitiesList.RowData;
                if (elements != null && elements.Count > 0)
                {
                    object last = elements[elements.Count - 1];
                    if (last is D.GroupedActivities)
                        all = ((D.GroupedActivities)last).AllContainedItems;
                }
                panelActivityDetail.SetActivities(all, selected);
            }
            finally { bIgnoreRouteSelected = false; }
        }

        /// <summary>
        /// Lighter variant of RefreshLowerPanel that only updates the selection, leaving the
        /// panel's full activity set as it is.
        /// </summary>
        private void RefreshLowerPanelSelected()
        {
            IList rows = treeActivitiesList.Selected;
            try
            {
                bIgnoreRouteSelected = true;
                IList<IActivity> selected = new List<IActivity>();
                foreach (object o in rows)
                    if (o is IActivity && !selected.Contains((IActivity)o))
                        selected.Add((IActivity)o);

                panelActivityDetail.SetSelected(selected);
            }
            finally { bIgnoreRouteSelected = false; }
        }

        /// <summary>
        /// Opens the daily activity view for the selected activity, using an id bookmark built from
        /// its ReferenceId; it does nothing unless exactly one activity row is selected.
        /// </summary>
        private void ShowSelectedActivityDetail()
        {
            IList items = treeActivitiesList.Selected;

            if (items.Count == 1 && items[0] is IActivity)
            {
                string bookmark = "id=" + ((IActivity)items[0]).ReferenceId;
                ActivitiesPlugin.Instance.Application.ShowView(UI.Views.Activities.Daily.MainView.ViewId, bookmark);
            }
        }

        /// <summary>
        /// Designer layout: a horizontal split with the label, filter bar and tree in the fixed top
        /// panel and the detail panel filling the bottom.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DravoVanSoftware.SportTracks.Data.ActivityFilter activityFilter1 = new DravoVanSoftware.SportTracks.Data.ActivityFilter();
            this.splitContainerMain = new System.Windows.Forms.SplitContainer();
            this.labelShowActivities = new System.Windows.Forms.Label();
            this.activityFilterBar = new DravoVanSoftware.SportTracks.UI.Controls.FilterBar.ActivityFilterBar();
            this.treeActivitiesList = new DravoVanSoftware.Common.Visuals.TreeList();
            this.panelActivityDetail = new DravoVanSoftware.SportTracks.UI.Views.Activities.Reports.MainLowerReportPanel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.Panel2.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerMain
            // 
            this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainerMain.Location = new System.Drawing.Point(0, 0);
            this.splitContainerMain.Name = "splitContainerMain";
            this.splitContainerMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainerMain.Panel1.Controls.Add(this.labelShowActivities);
            this.splitContainerMain.Panel1.Controls.Add(this.activityFilterBar);
            this.splitContainerMain.Panel1.Controls.Add(this.treeActivitiesList);
            this.splitContainerMain.Panel2.Controls.Add(this.panelActivityDetail);
            this.splitContainerMain.Size = new System.Drawing.Size(771, 590);
            this.splitContainerMain.SplitterDistance = 150;
            this.splitContainerMain.SplitterWidth = 3;
            this.splitContainerMain.TabIndex = 0;
            // 
            // labelShowActivities
            // 
            this.labelShowActivities.Location = new System.Drawing.Point(3, 5);
            this.labelShowActivities.Name = "labelShowActivities";
            this.labelShowActivities.Size = new System.Drawing.Size(130, 16);
            this.labelShowActivities.TabIndex = 3;
            this.labelShowActivities.Text = "Show activities:";
            // 
            // activityFilterBar
            // 
            this.activityFilterBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            activityFilter1.ActivityCategory = null;
            this.activityFilterBar.Filter = activityFilter1;
            this.activityFilterBar.Location = new System.Drawing.Point(139, 0);
            this.activityFilterBar.Name = "activityFilterBar";
            this.activityFilterBar.Size = new System.Drawing.Size(632, 24);
            this.activityFilterBar.TabIndex = 2;
            // 
            // treeActivitiesList
            // 
            this.treeActivitiesList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.treeActivitiesList.BackColor = System.Drawing.Color.Transparent;
            this.treeActivitiesList.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.Sunken3D;
            this.treeActivitiesList.CheckBoxes = false;
            this.treeActivitiesList.DefaultIndent = 15;
            this.treeActivitiesList.DefaultRowHeight = -1;
            this.treeActivitiesList.HeaderRowHeight = 21;
            this.treeActivitiesList.Location = new System.Drawing.Point(0, 24);
            this.treeActivitiesList.MultiSelect = true;
            this.treeActivitiesList.Name = "treeActivitiesList";
            this.treeActivitiesList.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.Auto;
            this.treeActivitiesList.NumLockedColumns = 0;
            this.treeActivitiesList.RowAlternatingColors = true;
            this.treeActivitiesList.RowHotlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(51)))), ((int)(((byte)(94)))), ((int)(((byte)(168)))));
            this.treeActivitiesList.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
            this.treeActivitiesList.RowHotlightMouse = false;
            this.treeActivitiesList.RowSelectedColor = System.Drawing.SystemColors.Highlight;
            this.treeActivitiesList.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
            this.treeActivitiesList.RowSeparatorLines = true;
            this.treeActivitiesList.ShowLines = false;
            this.treeActivitiesList.ShowPlusMinus = false;
            this.treeActivitiesList.Size = new System.Drawing.Size(771, 126);
            this.treeActivitiesList.TabIndex = 1;
            // 
            // panelActivityDetail
            // 
            this.panelActivityDetail.DetailWidth = 400;
            this.panelActivityDetail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelActivityDetail.Location = new System.Drawing.Point(0, 0);
            this.panelActivityDetail.Name = "panelActivityDetail";
            this.panelActivityDetail.Size = new System.Drawing.Size(771, 437);
            this.panelActivityDetail.TabIndex = 0;
            // 
            // MainWindow
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.splitContainerMain);
            this.MinimumSize = new System.Drawing.Size(350, 400);
            this.Name = "MainWindow";
            this.Size = new System.Drawing.Size(771, 590);
            this.splitContainerMain.Panel1.ResumeLayout(false);
            this.splitContainerMain.Panel2.ResumeLayout(false);
            this.splitContainerMain.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #region Row Data Renderer
        /// <summary>
        /// Draws activity rows and adds a solid line under the visible row that comes just before
        /// the final top-level row.
        /// </summary>
        private class ActivityReportListRowDataRenderer : ActivityListRowDataRenderer
        {
            public ActivityReportListRowDataRenderer(TreeList tree)
                : base(tree)
            {
            }

            /// <summary>
            /// Decides whether row e is the last visible row before the final top-level row.
            /// </summary>
            protected override TreeList.DefaultRowDataRenderer.RowDecoration GetRowDecoration(object e)
            {
                // An element is on the last line in the whole tree if:
                // It is the last child of an expanded parent, unless that child is expanded and has children,
                // and is the last child of the last element in the tree. So go up all levels - if all last elements -
                // it is on the last line. The first time a non-last element in the chain is hit - break/return none
                // But if no items are expanded - that is the same as saying all items are last or last of last =>
                // we should return the last line decoration

                IContentProvider content = tree.ContentProvider;
                object e2 = e;
                IList rowdata = (IList)tree.RowData;
                // An expanded row with children has its children drawn below it, so it is never
                // that last visible row.
                if ((content.HasChildren(e2) && tree.Expanded.Contains(e2)))
                {
                    return TreeList.DefaultRowDataRenderer.RowDecoration.None;
                }
                else
                {
                    // Climbs toward the root; if at any level the element is not its parent's last
                    // child, another row follows it inside the same top-level row.
                    object parent = content.GetParent(e2);
                    while (parent != null)
                    {
                        IList siblings = content.GetChildren(parent);
                        if (siblings.IndexOf(e2) < siblings.Count - 1)
                            return TreeList.DefaultRowDataRenderer.RowDecoration.None;
                        e2 = parent;
                        parent = content.GetParent(e2);
                    }
                    // The climb ends at a top-level row. With six top-level rows (five activities
                    // and the totals row), only index 4 gets the solid line.
                    int i = rowdata.IndexOf(e2);
                    if (i == rowdata.Count - 2)
                        return TreeList.DefaultRowDataRenderer.RowDecoration.Solid;
                    else
                        return TreeList.DefaultRowDataRenderer.RowDecoration.None;
                }
            }
        }
        #endregion

        #region Label Provider

        /// <summary>
        /// Label provider that is told the current grouping mode by SetGroupBy and ShowReport.
        /// </summary>
        private class GroupedActivitiesLabelProvider : ActivitiesLabelProvider
        {
            /// <summary>
            /// Holds the grouping mode last passed in through the GroupBy setter.
            /// </summary>
            D.GroupedActivities.GroupBy groupBy;

            public D.GroupedActivities.GroupBy GroupBy { set { groupBy = value; } }
        }
        #endregion
    }
}
