/*
 * Shows an activity's splits as a list and a linked chart, and lets the user add, edit, remove and
 * retype manual laps and distance markers. The split mode and list filter are kept in shared
 * options. RefreshListRowData builds the tree rows from the cached ActivityInfo, and TreeLaps
 * hands the same rows, minus any totals row, to the chart. Each edit changes the activity's laps
 * or distance markers while bIgnoreRefresh is set and change events are queued, then clears the
 * info cache and calls RefreshPage once with the row to select. Selection is mirrored between the
 * tree, the chart and the route view, with bIgnoreCtrlChange breaking the feedback loop. The
 * nested label provider and row renderer read page state to format each cell and to mark the
 * active or rest totals row.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Algorithm;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Actions;
using DravoVanSoftware.Common.Visuals;

using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Options;
using DravoVanSoftware.SportTracks.Data.Settings;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.UI.Forms;
using DravoVanSoftware.SportTracks.UI.Views.Activities;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Properties;

#endregion

namespace DravoVanSoftware.SportTracks.UI.Views.Activities
{
    /// <summary>
    /// Activity detail page that shows the splits of an activity in a list and a chart.
    /// </summary>
    public class ActivityPage_Splits : UserControl, IActivityDetailPage, INotifyPropertyChanged
    {
        // Public constants are the column IDs
        public class ColumnIds
        {
            /// <summary>
            /// Column ids are matched by string equality against TreeList column ids in
            /// ActivitySplitsLabelProvider.GetText, and ConfigureTreeColumns looks them up in the
            /// column definitions from SplitsPageOptions.AllColumns. A renamed id stops both the
            /// header and the cell text from being found for saved column layouts.
            /// </summary>
            public static String StartTime = "StartTime";
            public static String EndElapsed = "EndElapsed";
            public static String EndDistanceMeters = "EndDistanceMeters";
            public static String EndTime = "EndTime";
            public static String LapElapsed = "LapElapsed";
            public static String LapDistanceMeters = "LapDistanceMeters";
            public static String SplitSpeed = "SplitSpeed";
            public static String AccumulatedSpeed = "AccumulatedSpeed";
            public static String SpeedChangeLast = "SpeedChangeLast";
            public static String SpeedVsAverage = "SpeedVsAverage";
            public static String ElevationChange = "ElevationChange";
            public static String StartingHeartRate = "StartingHeartRate";
            public static String EndingHeartRate = "EndingHeartRate";
            public static String AverageHeartRate = "AverageHeartRate";
            public static String MaximumHeartRate = "MaximumHeartRate";
            public static String AverageCadence = "AverageCadence";
            public static String MaximumCadence = "MaximumCadence";
            public static String AveragePower = "AveragePower";
            public static String MaximumPower = "MaximumPower";
            public static String Notes = "Notes";
            public static String LapNumber = "LapNumber";
        }

        #region Members

        /// <summary>
        /// Backing delegate for MaximizeChartViewButtonClick. It is raised after the split
        /// container has been collapsed or restored, so subscribers see the new layout.
        /// </summary>
        private EventHandler eMaximizeChartClicked;
        /// <summary>
        /// Backing delegate for the PropertyChanged event; OnPropertyChanged raises it only when at
        /// least one handler is attached.
        /// </summary>
        private PropertyChangedEventHandler ePropertyChanged;
        /// <summary>
        /// Current chart view state, set by the owner through ChartViewState. btnViewMaximize_Click
        /// reads it to decide whether to collapse or restore the list panel, but never changes it
        /// itself.
        /// </summary>
        private ViewPanel.PanelState viewState = ViewPanel.PanelState.Panel2LowerHalf;

        /// <summary>
        /// Mirrors panelChartTools visibility. The ShowChartTools setter keeps it in step with the
        /// chart bounds, and panelChartTools_Paint draws the separator line only while it is true.
        /// </summary>
        private bool bShowChartTools = true;

        /// <summary>
        /// Theme handed to every context menu and dialog this page creates; it is null until
        /// ThemeChanged is first called.
        /// </summary>
        private ITheme theme;
        /// <summary>
        /// Activity whose splits are shown. Null means an empty list, disabled chart tools and no
        /// edits; most handlers check it before touching laps or markers.
        /// </summary>
        private IActivity activity;
        /// <summary>
        /// Set during batch edits so RefreshPage returns at once. Each batch clears it in a finally
        /// block and then calls RefreshPage a single time when the activity is consistent again.
        /// </summary>
        private bool bIgnoreRefresh;
        /// <summary>
        /// Set while this page pushes a selection to the route view or takes one from it.
        /// OnRouteSelectedChanged and treeSplits_SelectedChanged return early while it is true, so
        /// a selection does not bounce back and forth.
        /// </summary>
        private bool bIgnoreCtrlChange;
        /// <summary>
        /// Kept as a field so the Activity setter can pass the new activity to the provider, which
        /// needs it for units and cached info.
        /// </summary>
        private ActivitySplitsLabelProvider treeSplitsLabelProvider;
        /// <summary>
        /// Receives route selection changes from RefreshRouteSelectedDistances; it must be set
        /// through OwnerPanel before the tree selection changes while the page is visible.
        /// </summary>
        private ActivityDetailPagesPanel ownerPanel;
        /// <summary>
        /// Moving distance in meters at a single selected route point, or NaN when no single point
        /// is selected. It pre-fills the add-distance-marker dialog.
        /// </summary>
        private float routeDistanceSelected = float.NaN;
        /// <summary>
        /// Time of the single selected route point, or DateTime.MinValue when there is none. It is
        /// used to find a lap ending there and to pre-fill the add-lap dialog.
        /// </summary>
        private DateTime routeTimeSelected = DateTime.MinValue;
        #endregion

        #region Public methods

        /// <summary>
        /// Constructor.
        /// </summary>
        public ActivityPage_Splits()
        {
            // Create the UI components and set up some initial properties
            InitializeComponent();

            // Monitor the display options object so we know when things change like the list of selected categories
            if (Application.Instance != null)
            {
                // The display options are shared by the application, so split-mode changes made by
                // another view also reach DisplayOptions_PropertyChanged and redraw this page.
                Application.Instance.DisplayOptions.PropertyChanged += new PropertyChangedEventHandler(DisplayOptions_PropertyChanged);
            }

            // Some images are set up at at runtime
            btnAddSplit.CenterImage = CommonResources.Images.DocumentAdd16;
            // These images are assigned in code; the designer leaves CenterImage null for these
            // buttons.
            btnEditSplit.CenterImage = CommonResources.Images.Edit16;
            btnRemoveSplit.CenterImage = CommonResources.Images.Delete16;
            btnRecalculate.CenterImage = CommonResources.Images.Calculator16;
            btnSave.CenterImage = CommonResources.Images.Save16;

            // Wire up the buttons to the methods that will handle clicks
            btnSplitBy.Click += new EventHandler(btnSplitBy_Click);
            // Both menu buttons build a fresh context menu on every click, so the check marks
            // always reflect the current options.
            btnListFilter.Click += new EventHandler(btnListFilter_Click);
            btnRecalculate.Click += new EventHandler(btnRecalculate_Click);
            btnAddSplit.Click += new EventHandler(btnAddSplit_Click);
            btnEditSplit.Click += new EventHandler(btnEditSplit_Click);
            btnRemoveSplit.Click += new EventHandler(btnRemoveSplit_Click);

            // Configure the tree that will show splits
            treeSplitsLabelProvider = new ActivitySplitsLabelProvider(this);
            // The label provider must exist before ConfigureTreeColumns and the first RefreshPage,
            // because the tree asks it for cell text as soon as rows are set.
            treeSplits.LabelProvider = treeSplitsLabelProvider;
            treeSplits.RowDataRenderer = new ActivitySplitsRowDataRenderer(this);
            // Builds the columns from the saved list settings and the number of locked columns
            // before any rows are loaded.
            ConfigureTreeColumns(ActivitiesPlugin.Instance.SplitsPageOptions.Columns, ActivitiesPlugin.Instance.SplitsPageOptions.NumLockedColumns);
            // Draws a thin separator under the chart tool strip; the handler skips drawing while
            // the tools are hidden.
            panelChartTools.Paint += new PaintEventHandler(panelChartTools_Paint);

            // Set up the chart view
            btnViewMaximize.Click += new EventHandler(btnViewMaximize_Click);
            chart.Type = ActivitiesPlugin.Instance.SplitsPageOptions.ChartType;
            chart.SecondaryCharts = ActivitiesPlugin.Instance.SplitsPageOptions.SecondaryCharts;
            // Clicking a lap in the chart selects it in the tree, which then runs
            // treeSplits_SelectedChanged and updates the buttons and the route view.
            chart.SelectedLapsChanged += new ActivitySplitsChart.SelectedLapsChangedHandler(chart_SelectedLapsChanged);

            // Wire up the chart tool buttons
            btnZoneBands.Click += new EventHandler(btnZoneBands_Click);
            btnMoreCharts.Click += new EventHandler(btnMoreCharts_Click);
            btnSave.Click += new EventHandler(btnSave_Click);
            btnCenter.Click += new EventHandler(btnCenter_Click);
            btnZoomIn.Click += new EventHandler(btnZoomIn_Click);
            btnZoomOut.Click += new EventHandler(btnZoomOut_Click);

            // Various events that we need to handle
            treeSplits.ColumnResized += new DravoVanSoftware.Common.Visuals.TreeList.ColumnEventHandler(treeSplits_ColumnResized);
            // Tree selection drives the edit and remove buttons, the chart highlight and the route
            // selection.
            treeSplits.SelectedChanged += new EventHandler(treeSplits_SelectedChanged);
            treeSplits.CheckedChanged += new DravoVanSoftware.Common.Visuals.TreeList.ItemEventHandler(treeSplits_CheckedChanged);
            // The resize handler keeps the splitter inside the control after the page shrinks.
            Resize += new EventHandler(ActivityPage_Splits_Resize);
            this.splitTableChart.SplitterMoved += new SplitterEventHandler(splitTableChart_SplitterMoved);
            this.bannerChart.MenuClicked += new EventHandler(bannerChart_MenuClicked);

            // Set the sizes
            Size = new Size(1600, 1280);
            // The control is first made large so that the saved splitter distance, which can
            // exceed the designer height of 279, can be applied; ActivityPage_Splits_Resize later
            // pulls it back inside the real height.
            splitTableChart.SplitterDistance = Plugin.Activities.ActivitiesPlugin.Instance.SplitsPageOptions.Height;
            PerformLayout();

            // Runs with a null activity here, which leaves the tree empty and the chart without
            // laps until the Activity setter is called.
            RefreshPage();
        }

        /// <summary>
        /// Shows or hides the chart tool strip and resizes the chart to match. With the tools shown
        /// the chart starts just below the strip; hidden, it starts at the strip's top and takes
        /// over its space. The width leaves a 5 pixel margin and the height a 3 pixel margin at the
        /// bottom of panelPage. Setting the same value does nothing.
        /// </summary>
        public bool ShowChartTools
        {
            get
            {
                return bShowChartTools;
            }
            set
            {
                if (bShowChartTools != value)
                {
                    bShowChartTools = value;
                    if (bShowChartTools)
                    {
                        chart.Bounds = new Rectangle(2, panelChartTools.Bottom, Width - 5, panelPage.Height - panelChartTools.Bottom - 3);
                        panelChartTools.Visible = true;
                    }
                    else
                    {
                        chart.Bounds = new Rectangle(2, panelChartTools.Top, Width - 5, panelPage.Height - panelChartTools.Top - 3);
                        panelChartTools.Visible = false;
                    }
                }
            }
        }

        #region IActivityDetailPage implementation

        /// <summary>
        /// The localized splits label serves both as the page name and, through Title, as the
        /// page's external identifier.
        /// </summary>
        public string PageName
        {
            get { return CommonResources.Text.LabelSplits; }
        }

        public IPageStatus Status
        {
            // No page status is reported for this page.
            get { return null; }
        }

        /// <summary>
        /// External identifier for the page.
        /// </summary>
        public string Title
        {
            get { return PageName; }
        }

        public bool HidePage()
        {
            // Hiding is never refused.
            return true;
        }

        public Control CreatePageControl()
        {
            // The page is its own control; no separate control is created.
            return (this);
        }

        public void ShowPage(string bookmark)
        {
            // The bookmark argument is not used; showing the page simply redraws it from the
            // current data.
            RefreshPage();
        }

        /// <summary>
        /// Stores the theme for later menus and dialogs and passes it to every themed child. The
        /// tree context menu is rebuilt because STContextMenu takes the theme when it is created.
        /// </summary>
        public void ThemeChanged(ITheme visualTheme)
        {
            theme = visualTheme;
            btnSplitBy.ForeColor = visualTheme.ControlText;
            btnListFilter.ForeColor = visualTheme.ControlText;
            treeSplits.ThemeChanged(visualTheme);
            bannerChart.ThemeChanged(visualTheme);
            chart.ThemeChanged(visualTheme);
            panelPage.ThemeChanged(visualTheme);
            panelPage.BackColor = visualTheme.Window;
            RefreshTreeContextMenu();
        }

        /// <summary>
        /// Reloads every localized text. RefreshSplitBy is called before the other steps because it
        /// also resizes the two menu buttons to their new text width.
        /// </summary>
        public void UICultureChanged(System.Globalization.CultureInfo culture)
        {
            labelShow.Text = CommonResources.Text.LabelShow + ":";
            toolTip.SetToolTip(btnRecalculate, Properties.Resources.UI_Views_Activities_ActivityPage_Splits_btnRecalculate_Tooltip);
            toolTip.SetToolTip(btnAddSplit, Properties.Resources.UI_Views_Activities_ActivityPage_Splits_btnAddSplit_Tooltip);
            toolTip.SetToolTip(btnEditSplit, Properties.Resources.UI_Views_Activities_ActivityPage_Splits_btnEditSplit_Tooltip);
            toolTip.SetToolTip(btnRemoveSplit, Properties.Resources.UI_Views_Activities_ActivityPage_Splits_btnRemoveSplit_Tooltip);

            RefreshSplitBy();
            RefreshTreeColumnNames();
            RefreshTreeContextMenu();
            chart.RefreshData();
            RefreshBannerText();
            RefreshZoneBandButton();

            // Set the tooltips
            toolTip.SetToolTip(btnMoreCharts, Properties.Resources.Common_Action_ShowMoreCharts);
            toolTip.SetToolTip(btnSave, Properties.Resources.Common_Action_SaveImage);
            toolTip.SetToolTip(btnCenter, Properties.Resources.Common_Action_FitToWindow);
            toolTip.SetToolTip(btnZoomIn, CommonResources.Text.ActionZoomIn);
            toolTip.SetToolTip(btnZoomOut, CommonResources.Text.ActionZoomOut);
        }

	    #endregion

    	/// <summary>
        /// Set the activity that should be displayed on the page.
        /// </summary>
        public IActivity Activity
        {
            // When the activity really changes, the route selection is reset, the label provider
            // gets the new activity, the column headers are renamed for its units, and the list is
            // reloaded with its first row selected. The chart gets the laps before the activity so
            // it can mark the selected lap. The banner text and the chart tool buttons are updated
            // even when the same activity is set again.
            set
            {
                if (activity != value)
                {
                    activity = value;
                    routeDistanceSelected = float.NaN;
                    routeTimeSelected = DateTime.MinValue;
                    treeSplitsLabelProvider.Activity = value;
                    RefreshTreeColumnNames();
                    RefreshListRowData(0);
                    RefreshSplitButtons();
                    // TreeLaps reads the rows RefreshListRowData has just set, so this call must
                    // come after it.
                    chart.SetLaps(TreeLaps, SplitByLabelType);
                    chart.SetActivity(value, SelectedLap);
                }
                RefreshBannerText();
                // The chart tool buttons are usable only while an activity is shown.
                btnMoreCharts.Enabled = (activity != null);
                btnSave.Enabled = (activity != null);
                btnCenter.Enabled = (activity != null);
                btnZoomIn.Enabled = (activity != null);
                btnZoomOut.Enabled = (activity != null);
            }
        }

        /// <summary>
        /// Refresh the UI to reflect the data and settings.
        /// </summary>
        public void RefreshPage()
        {
            // Passing -1 refreshes with no row selected; RefreshListRowData treats any
            // out-of-range index that way.
            RefreshPage(-1);
        }

        /// <summary>
        /// May be subscribed to for button events
        /// </summary>
        public event EventHandler MaximizeChartViewButtonClick
        {
            // Raised from btnViewMaximize_Click after the split container has been collapsed or
            // restored.
            add { eMaximizeChartClicked += value; }
            remove { eMaximizeChartClicked -= value; }
        }
        /// <summary>
        /// Sets the ChartView state
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ViewPanel.PanelState ChartViewState
        {
            // The setter only stores the state and swaps the button image from
            // ViewPanel.ImageForPanelState; the layout changes only when btnViewMaximize is
            // clicked.
            get { return viewState; }
            set
            {
                viewState = value;
                btnViewMaximize.CenterImage = ViewPanel.ImageForPanelState(viewState);	
            }
        }

        /// <summary>
        /// Takes a route selection from the owner panel. Only a single point, where the lower and
        /// upper times are equal and set, yields a distance, interpolated on the moving distance
        /// track. When a lap ends exactly at that time, it is selected in the tree and in the
        /// chart. Range selections, or points that match no lap end, clear the stored point and
        /// leave the tree as it is.
        /// </summary>
        public void OnRouteSelectedChanged(ActivityRouteSelectionInfo selectionInfo)
        {
            // Ignore if we just changed the distance range
            if (bIgnoreCtrlChange)
            {
                // The owner panel is echoing a selection this page has just sent from
                // RefreshRouteSelectedDistances.
                return;
            }

            // Determine the distance for the selected point or range
            routeDistanceSelected = float.NaN;
            routeTimeSelected = DateTime.MinValue;
            // DateTime.MinValue marks an unset bound, so an empty selection leaves both fields
            // reset.
            if (selectionInfo.SelectionTimes.Lower == selectionInfo.SelectionTimes.Upper && selectionInfo.SelectionTimes.Lower != DateTime.MinValue && activity != null)
            {
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                INumericTimeDataSeries distance = info.MovingDistanceMetersTrack;
                if (distance != null && distance.Count > 0)
                {
                    // The value is read from MovingDistanceMetersTrack, so the distance excludes
                    // stopped periods. It is the same track AddLap and AddDistanceMarker work
                    // with.
                    ITimeValueEntry<float> entry = distance.GetInterpolatedValue(selectionInfo.SelectionTimes.Lower);
                    if (entry != null)
                    {
                        routeDistanceSelected = entry.Value;
                        routeTimeSelected = selectionInfo.SelectionTimes.Lower;
                    }
                }
            }

            // Find and select the lap that ends at this point
            if (routeTimeSelected != DateTime.MinValue)
            {
                foreach (LapDetailInfo lap in TreeLaps)
                {
                    // Needs an exact time match; a point inside a lap does not select that lap.
                    if (routeTimeSelected == lap.EndTime)
                    {
                        // The previous flag value is saved and restored rather than cleared, so a
                        // nested call cannot drop an outer suppression. Setting Selected raises
                        // treeSplits_SelectedChanged, which must not send the selection straight
                        // back to the route view.
                        bool prev = bIgnoreCtrlChange;
                        try
                        {
                            bIgnoreCtrlChange = true;
                            treeSplits.Selected = new LapDetailInfo[] { lap };
                            RefreshSplitButtons();
                            chart.SetSelectedLap(SelectedLap);
                        }
                        finally
                        {
                            bIgnoreCtrlChange = prev;
                        }
                        break;
                    }
                }
            }
        }
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Must be set by the owning panel before the tree selection can change while the page is
        /// visible, because RefreshRouteSelectedDistances calls into it.
        /// </summary>
        public ActivityDetailPagesPanel OwnerPanel
        {
            set
            {
                ownerPanel = value;
            }
        }

        /// <summary>
        /// Subscribers are stored in ePropertyChanged and notified through OnPropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { ePropertyChanged += value; }
            remove { ePropertyChanged -= value; }
        }

        #endregion

        #endregion

        #region Private methods

        /// <summary>
        /// Reacts only to a change of SelectedLapsType, which is where SplitType is stored.
        /// RefreshSplitBy and RefreshSplitButtons run first so the labels and buttons match the new
        /// mode before the rows are rebuilt, and the chart gets its laps only after
        /// RefreshListRowData has set the rows that TreeLaps reads.
        /// </summary>
        void DisplayOptions_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // If the selected categories changed, then we may need to change how we show the laps.
            // In coth case we need to redo some stuff.  This has to happen BEFORE the call to
            // RefreshListRowData().
            if (e.PropertyName == DisplayOptions.PropertyName.SelectedLapsType)
            {
                RefreshSplitBy();
                RefreshSplitButtons();
                RefreshListRowData(0);
                chart.SetLaps(TreeLaps, SplitByLabelType);
                chart.SetSelectedLap(SelectedLap);
                chart.RefreshData();
            }
        }

        #region Controls event handlers

        /// <summary>
        /// The plugin-wide ShowChartTools setting is applied each time the page becomes visible, so
        /// a toggle made on another page also shows up here.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (this.Visible)
            {
                ShowChartTools = Plugin.Activities.ActivitiesPlugin.Instance.ShowChartTools;
            }
        }

        /// <summary>
        /// Draws the separator only while the tools are shown, at 100 of 255 alpha in the theme
        /// border colour, along the strip's bottom pixel row and 3 pixels short of its right edge.
        /// </summary>
        void panelChartTools_Paint(object sender, PaintEventArgs e)
        {
            if (bShowChartTools)
            {
                using(Pen p = new Pen(Color.FromArgb(100, ControlBorder.BorderColor(theme))))
                {
                    e.Graphics.DrawLine(p, 0, panelChartTools.Height - 1, panelChartTools.Width - 3, panelChartTools.Height - 1);
                }
            }
        }

        /// <summary>
        /// Keeps at least 10 pixels for the chart panel. For example, a control height of 200 with
        /// a saved distance of 250 is clamped to 190.
        /// </summary>
        private void ActivityPage_Splits_Resize(object sender, EventArgs e)
        {
            // The splitter is not always adjusting with the resize so fix it
            if (splitTableChart.SplitterDistance > splitTableChart.Height - 10)
            {
                splitTableChart.SplitterDistance = splitTableChart.Height - 10;
            }
        }

        /// <summary>
        /// In the lower-half state the list panel is collapsed so the chart fills the page; in the
        /// lower-left state it is shown again. Other states leave the layout alone. Subscribers are
        /// notified afterwards and are expected to update ChartViewState.
        /// </summary>
        private void btnViewMaximize_Click(object sender, EventArgs e)
        {
            switch (ChartViewState)
            {
                case ViewPanel.PanelState.Panel2LowerHalf:
                    splitTableChart.Panel1Collapsed = true;
                    break;
                case ViewPanel.PanelState.Panel3LowerLeft:
                    splitTableChart.Panel1Collapsed = false;
                    break;
            }

            if (eMaximizeChartClicked != null)
                eMaximizeChartClicked(this, e);
        }

        /// <summary>
        /// Saves the list height so the constructor can restore it the next time the page is built.
        /// </summary>
        private void splitTableChart_SplitterMoved(object sender, SplitterEventArgs e)
        {
            ActivitiesPlugin.Instance.SplitsPageOptions.Height = e.SplitY;
        }

        /// <summary>
        /// Adds one menu item for each split type, in enum order, with a separator after CustomTime
        /// to set the manual lap and custom modes apart from the rest. The menu opens at the
        /// button's top-right corner.
        /// </summary>
        private void btnSplitBy_Click(object sender, EventArgs e)
        {
            // Build the context menu
            ContextMenuStrip contextMenu = new STContextMenu(theme);
            foreach (ActivitySplit.SplitTypes type in Enum.GetValues(typeof(ActivitySplit.SplitTypes)))
            {
                contextMenu.Items.Add(CreateSplitByItem(type));
                if (type == ActivitySplit.SplitTypes.CustomTime)
                {
                    contextMenu.Items.Add(new ToolStripSeparator());
                }
            }
            contextMenu.Show(btnSplitBy.PointToScreen(new System.Drawing.Point(btnSplitBy.Width, 0)));
        }

        /// <summary>
        /// The Tag holds the split type set by CreateSplitByItem. Writing SplitType changes the
        /// shared display options; the page then refreshes its labels, buttons, rows with the first
        /// row selected, and chart, in the same order DisplayOptions_PropertyChanged uses.
        /// </summary>
        private void btnSplitBy_popupMenu_Selected(object sender, EventArgs e)
        {
            // Save the choice
            SplitType = (ActivitySplit.SplitTypes)((ToolStripMenuItem)sender).Tag;
            RefreshSplitBy();
            RefreshSplitButtons();

            // Update the list and chart
            RefreshListRowData(0);
            chart.SetLaps(TreeLaps, SplitByLabelType);
            chart.SetSelectedLap(SelectedLap);
            chart.RefreshData();
        }

        /// <summary>
        /// The item is checked when it matches the current SplitType, and its Tag carries the split
        /// type back to btnSplitBy_popupMenu_Selected.
        /// </summary>
        private ToolStripMenuItem CreateSplitByItem(ActivitySplit.SplitTypes splitType)
        {
            // Create a menu entry for the given value
            return new ToolStripMenuItem(
                ActivitySplit.SplitText(splitType),
                null,
                new EventHandler(btnSplitBy_popupMenu_Selected))
            {
                Tag = splitType,
                Checked = splitType == SplitType
            };
        }

        /// <summary>
        /// Offers the three interval filters with their icons. ShowCheckMargin is set so the
        /// current filter's check mark is drawn next to its image.
        /// </summary>
        private void btnListFilter_Click(object sender, EventArgs e)
        {
            // Build the context menu
            ContextMenuStrip contextMenu = new STContextMenu(theme);
            contextMenu.ShowCheckMargin = true;
            contextMenu.Items.Add(createListFilterItem(ActivitiesPlugin.SplitsListFilterType.AllIntervals, CommonResources.Images.Table16));
            contextMenu.Items.Add(createListFilterItem(ActivitiesPlugin.SplitsListFilterType.ActiveIntervals, Properties.Resources.Image_16_Interval_Active));
            contextMenu.Items.Add(createListFilterItem(ActivitiesPlugin.SplitsListFilterType.RestIntervals, Properties.Resources.Image_16_Interval_Rest));
            contextMenu.Show(btnListFilter.PointToScreen(new System.Drawing.Point(btnListFilter.Width, 0)));
        }

        /// <summary>
        /// Saves the chosen filter in the page options, then repeats the full refresh. The rows and
        /// TreeLaps change with the filter because filtered lists carry an extra totals row.
        /// </summary>
        private void btnListFilter_popupMenu_Selected(object sender, EventArgs e)
        {
            // Save the choice
            ActivitiesPlugin.Instance.SplitsPageOptions.ListFilterType = (ActivitiesPlugin.SplitsListFilterType)((ToolStripMenuItem)sender).Tag;
            RefreshSplitBy();
            RefreshSplitButtons();

            // Update the list and chart
            RefreshListRowData(0);
            chart.SetLaps(TreeLaps, SplitByLabelType);
            chart.SetSelectedLap(SelectedLap);
            chart.RefreshData();
        }

        /// <summary>
        /// Tag carries the filter value back to btnListFilter_popupMenu_Selected; Checked marks the
        /// stored filter.
        /// </summary>
        private ToolStripMenuItem createListFilterItem(ActivitiesPlugin.SplitsListFilterType type, Image image)
        {
            // Create a menu entry for the given value
            return new ToolStripMenuItem(
                ActivitiesPlugin.SplitFilterText(type),
                image,
                new EventHandler(btnListFilter_popupMenu_Selected))
            {
                Tag = type,
                Checked = ActivitiesPlugin.Instance.SplitsPageOptions.ListFilterType == type
            };
        }

        /// <summary>
        /// Replaces every manual lap distance with the distance measured from the track. All
        /// distances are set to NaN and the cache is cleared, so the recorded lap details are
        /// rebuilt from the track alone. Those computed lap distances are copied back onto the laps
        /// by position. The cache is cleared again so the next read uses the stored values. Details
        /// past the last manual lap are skipped.
        /// </summary>
        private void btnRecalculate_Click(object sender, EventArgs e)
        {
            if (activity != null)
            {
                try
                {
                    // Stop this class from refreshing
                    bIgnoreRefresh = true;

                    // Clear the existing manual lap distances
                    foreach (LapInfo lap in activity.Laps)
                    {
                        lap.TotalDistanceMeters = float.NaN;
                    }
                    ActivityInfoCache.Instance.ClearInfo(activity);

                    // Use the calculated distances for laps that had none
                    ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                    // Details and laps are paired by position; index i is the lap index.
                    int i = 0;
                    foreach (LapDetailInfo detail in info.RecordedLapDetailInfo)
                    {
                        if (i < activity.Laps.Count)
                        {
                            activity.Laps[i].TotalDistanceMeters = detail.LapDistanceMeters;
                        }
                        i++;
                    }
                    // The info read above was built from NaN distances and no longer matches the
                    // values just written.
                    ActivityInfoCache.Instance.ClearInfo(activity);
                }
                finally
                {
                    bIgnoreRefresh = false;
                }
                // One refresh after bIgnoreRefresh is cleared, so the page is drawn once with the
                // final distances.
                RefreshPage();
            }
        }

        /// <summary>
        /// In CustomTime mode opens the add-lap dialog, pre-filled with the selected route point
        /// converted to moving time from the start of the track. A repeating answer replaces all
        /// laps with equal-time laps; otherwise one lap is added or split in. In CustomDistance
        /// mode opens the marker dialog, pre-filled with the selected route distance, which is NaN
        /// when none is selected. Other modes do nothing.
        /// </summary>
        private void btnAddSplit_Click(object sender, EventArgs e)
        {
            if (activity != null)
            {
                ActivitySplit.SplitTypes type = SplitType;
                if (type == ActivitySplit.SplitTypes.CustomTime)
                {
                    AddLap lap = new AddLap();
                    lap.ThemeChanged(theme);
                    lap.Activity = activity;
                    if (routeTimeSelected != DateTime.MinValue)
                    {
                        ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                        if (info.MovingDistanceMetersTrack != null && info.MovingDistanceMetersTrack.Count > 0)
                        {
                            // TimeNotPaused drops the non-moving time between the track start and
                            // the selected point, so the dialog's end time is counted the same way
                            // AddTimeSplit reads it back.
                            lap.EndTime = DateTimeRangeSeries.TimeNotPaused(info.MovingDistanceMetersTrack.StartTime, routeTimeSelected, info.NonMovingTimes);
                        }
                    }
                    if (lap.ShowDialog() == DialogResult.OK)
                    {
                        if (lap.Repeating)
                        {
                            CreateRepeatingTimeSplits(lap.EndTime);
                        }
                        else
                        {
                            AddTimeSplit(lap.Rest, lap.EndTime, lap.EndDistanceMeters, lap.ElevationChangeMeters, lap.AverageHeartRate, lap.Notes);
                        }

                        // Clear the cached activity info so the values we just changed will be reloaded
                        ActivityInfoCache.Instance.ClearInfo(activity);
                    }
                }
                else if (type == ActivitySplit.SplitTypes.CustomDistance)
                {
                    AddDistanceMarker dist = new AddDistanceMarker();
                    dist.ThemeChanged(theme);
                    dist.Activity = activity;
                    dist.DistanceMeters = routeDistanceSelected;
                    if (dist.ShowDialog() == DialogResult.OK)
                    {
                        AddDistanceSplit(dist.DistanceMeters, dist.Repeating);
                    }
                }
            }
        }

        /// <summary>
        /// Editing applies only to manual laps in CustomTime mode. SelectedLapNumber maps the
        /// selected row, which may be a filtered row, to the index of the underlying lap; -1, for a
        /// totals row or a lap that cannot be matched, means nothing is edited.
        /// </summary>
        private void btnEditSplit_Click(object sender, EventArgs e)
        {
            if (activity != null && SelectedLap != null && treeSplits.RowData is IList<LapDetailInfo>)
            {
                if (SplitType == ActivitySplit.SplitTypes.CustomTime)
                {
                    int lap = SelectedLapNumber;
                    if (lap != -1)
                    {
                        EditSplit(lap);
                    }
                }
            }
        }

        /// <summary>
        /// Asks the user to confirm before anything changes. SelectedLapNumber converts the
        /// selected row into a lap or marker index, and RemoveSplit decides by SplitType whether a
        /// lap or a distance marker is removed.
        /// </summary>
        private void btnRemoveSplit_Click(object sender, EventArgs e)
        {
            ActivitySplit.SplitTypes type = SplitType;
            if ((activity != null && !IsFakeSplitSelected() && SelectedLap != null && treeSplits.RowData is IList<LapDetailInfo> && type == ActivitySplit.SplitTypes.CustomDistance) || type == ActivitySplit.SplitTypes.CustomTime)
            {
                if (MessageDialog.Show(Properties.Resources.Common_Prompt_ConfirmRemove_Message, Properties.Resources.Common_Prompt_ConfirmRemove_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                    return;

                int lap = SelectedLapNumber;
                if (lap != -1)
                {
                    RemoveSplit(lap);
                }
            }
        }

        /// <summary>
        /// Saves the new width on the matching column options so it is kept with the list settings.
        /// Only the first column with the same id is updated.
        /// </summary>
        private void treeSplits_ColumnResized(object sender, DravoVanSoftware.Common.Visuals.TreeList.ColumnEventArgs e)
        {
            // Save the width
            if (e.Column != null)
            {
                foreach (ListItemOptions loc in ActivitiesPlugin.Instance.SplitsPageOptions.Columns)
                {
                    if (loc.Id == e.Column.Id)
                    {
                        loc.Width = e.Column.Width;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Skipped while a selection is being set from the route view. The route is updated only
        /// while the page is visible, so hidden pages avoid the interpolation work.
        /// </summary>
        private void treeSplits_SelectedChanged(object sender, EventArgs e)
        {
            if (bIgnoreCtrlChange)
                return;
            // Update the buttons and chart
            RefreshSplitButtons();
            chart.SetSelectedLap(SelectedLap);
            // Update the route view only if the view is visible. 
            // Spend important startup time to update other pages in a hidden state.
            if (this.Visible) RefreshRouteSelectedDistances();
        }

        /// <summary>
        /// A checkbox means active, so toggling it flips the Rest flag of the lap for that row. The
        /// row's position in RecordedLapDetailInfo gives the lap index. A recorded lap with no
        /// manual lap yet first gets one built from its own start and non-paused duration. The list
        /// is then rebuilt with the same row selected and the same top row, so the view does not
        /// jump.
        /// </summary>
        private void treeSplits_CheckedChanged(object sender, DravoVanSoftware.Common.Visuals.TreeList.ItemEventArgs e)
        {
            if (activity != null && e.Item != null)
            {
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                int i = 0;
                foreach (LapDetailInfo detail in info.RecordedLapDetailInfo)
                {
                    if (detail == e.Item)
                    {
                        try
                        {
                            // Stop this class from refreshing
                            bIgnoreRefresh = true;

                            // Add the lap if there's none for this slot
                            if (i >= activity.Laps.Count)
                            {
                                // Activity.Laps stores durations without timer pauses, so the
                                // duration is measured with TimerPauses rather than as EndTime
                                // minus StartTime.
                                TimeSpan timenotpaused = DateTimeRangeSeries.TimeNotPaused(detail.StartTime, detail.EndTime, activity.TimerPauses);
                                activity.Laps.Add(detail.StartTime, timenotpaused);
                            }

                            // Change the rest flag
                            activity.Laps[i].Rest = !activity.Laps[i].Rest;
                            ActivityInfoCache.Instance.ClearInfo(activity);
                            // The rows are captured before RefreshListRowData replaces them;
                            // IndexOf on this old list gives the row index to select again.
                            IList<LapDetailInfo> details = (IList<LapDetailInfo>)treeSplits.RowData;

                            // Update the tree
                            bool bUpdate = treeSplits.BeginUpdate();
                            int top = treeSplits.TopRow;
                            try
                            {
                                RefreshListRowData(details.IndexOf(detail));
                                treeSplits.TopRow = top;
                            }
                            finally
                            {
                                if (bUpdate)
                                    treeSplits.EndUpdate();
                            }

                            // Update the chart
                            chart.SetLaps(TreeLaps, SplitByLabelType);
                            chart.SetSelectedLap(SelectedLap);
                            chart.RefreshData();
                        }
                        finally
                        {
                            bIgnoreRefresh = false;
                        }
                        break;
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// Opens the column chooser with every column available for the current activity. On OK the
        /// column list and the locked-column count are saved and the tree columns are rebuilt;
        /// ListItemOptions.NewItems is given the old options too, presumably so kept columns can
        /// retain their settings.
        /// </summary>
        private void treeSplits_ContextMenu_ListSettings(object sender, EventArgs e)
        {
            IDictionary<String,IListColumnDefinition> columns = ActivitiesPlugin.Instance.SplitsPageOptions.AllColumns(activity);
            DravoVanSoftware.Common.Visuals.Forms.ListSettingsDialog dialog = new DravoVanSoftware.Common.Visuals.Forms.ListSettingsDialog();
            dialog.ThemeChanged(theme);
            dialog.AllowFixedColumnSelect = true;
            dialog.AvailableColumns = columns.Values;
            dialog.SelectedColumns = ListItemOptions.ItemIds(ActivitiesPlugin.Instance.SplitsPageOptions.Columns);
            dialog.NumFixedColumns = ActivitiesPlugin.Instance.SplitsPageOptions.NumLockedColumns;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                ActivitiesPlugin.Instance.SplitsPageOptions.Columns = ListItemOptions.NewItems(ActivitiesPlugin.Instance.SplitsPageOptions.Columns, dialog.SelectedColumns, columns.Values);
                ActivitiesPlugin.Instance.SplitsPageOptions.NumLockedColumns = dialog.NumFixedColumns;
                ConfigureTreeColumns(ActivitiesPlugin.Instance.SplitsPageOptions.Columns, ActivitiesPlugin.Instance.SplitsPageOptions.NumLockedColumns);
            }
        }

        /// <summary>
        /// Builds the chart type menu from a fixed list of zone chart types, each titled for the
        /// current activity and checked when it is the active type. The list ends with the chart
        /// tools toggle, whose text reads hide or show according to the current state, and the
        /// more-charts action. The menu opens right-aligned under the banner.
        /// </summary>
        private void bannerChart_MenuClicked(object sender, EventArgs e)
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.ShowCheckMargin = false;
            menu.Renderer = new ThemedToolStripRenderer(theme);
            ActivityChartBase.ChartType[] chartTypes = new ActivityChartBase.ChartType[] {
                ActivityChartBase.ChartType.ZoneTime,
                ActivityChartBase.ChartType.ZoneSpeed,
                ActivityChartBase.ChartType.ZoneAccumulatedSpeed,
                ActivityChartBase.ChartType.ZoneSpeedChangeLast,
                ActivityChartBase.ChartType.ZoneSpeedVsAverage,
                ActivityChartBase.ChartType.ZoneElevationChange,
                ActivityChartBase.ChartType.ZoneAverageHeartRate,
                ActivityChartBase.ChartType.ZoneAverageHeartRatePercent,
                ActivityChartBase.ChartType.ZoneAverageCadence,
                ActivityChartBase.ChartType.ZoneAveragePower,
            };
            foreach (ActivityChartBase.ChartType type in chartTypes)
            {
                ToolStripMenuItem mitem = new ToolStripMenuItem(ActivitySplitsChart.ChartTitleForType(activity, type), null, new EventHandler(bannerChartMenu_Select));
                mitem.Tag = type;
                mitem.Checked = chart.Type == type;
                menu.Items.Add(mitem);
            }
            menu.Items.Add(new ToolStripSeparator());
            string toggleMenuName = Properties.Resources.UI_Controls_Chart_ShowChartToolsAction_Text;
            if (ShowChartTools)
            {
                toggleMenuName = Properties.Resources.UI_Controls_Chart_HideChartToolsAction_Text;
            }
            menu.Items.Add(new ToolStripMenuItem(toggleMenuName, Resources.Image_16_Wrench, new EventHandler(bannerChartMenu_ToggleChartTools)));
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(new ToolStripMenuItem(Properties.Resources.Common_Action_ShowMoreCharts, Resources.Image_16_Chart, new EventHandler(bannerChartMenu_MoreCharts)));
            // Set the menu width so all the items fit
            menu.Width = 100;
            menu.Show(bannerChart.Parent.PointToScreen(new Point(bannerChart.Right - menu.Width - 2, bannerChart.Bottom + 1)));
        }

        /// <summary>
        /// Switches the chart and stores the new type as the page default. The zone-band button and
        /// the banner are refreshed for any ToolStripItem sender, because the band button's
        /// visibility and the chart title both depend on the chart type.
        /// </summary>
        private void bannerChartMenu_Select(object sender, EventArgs e)
        {
            if (sender is ToolStripItem)
            {
                ToolStripItem item = ((ToolStripItem)sender);
                if (item.Tag is ActivityChartBase.ChartType)
                {
                    ActivityChartBase.ChartType type = (ActivityChartBase.ChartType)item.Tag;

                    // Set the chart, save it as the default type,
                    // and refresh the text since the chart type
                    // changed.
                    chart.Type = type;
                    Plugin.Activities.ActivitiesPlugin.Instance.SplitsPageOptions.ChartType = type;
                }
                RefreshZoneBandButton();
                RefreshBannerText();
            }
        }

        /// <summary>
        /// Also writes the setting to the plugin, so OnVisibleChanged on other pages picks up the
        /// same state.
        /// </summary>
        private void bannerChartMenu_ToggleChartTools(object sender, EventArgs e)
        {
            ShowChartTools = !ShowChartTools;
            Plugin.Activities.ActivitiesPlugin.Instance.ShowChartTools = ShowChartTools;
        }

        /// <summary>
        /// Saves the chart's secondary chart selection so the constructor restores it the next
        /// time.
        /// </summary>
        private void bannerChartMenu_MoreCharts(object sender, EventArgs e)
        {
            chart.SelectMoreCharts();
            ActivitiesPlugin.Instance.SplitsPageOptions.SecondaryCharts = chart.SecondaryCharts;
        }

        /// <summary>
        /// The tree is single-select, so only the first lap from the chart is used. An empty chart
        /// selection clears the tree selection, which in turn runs treeSplits_SelectedChanged.
        /// </summary>
        private void chart_SelectedLapsChanged(object sender, ActivitySplitsChart.SelectedLapsChangedEventArgs e)
        {
            if (e.Laps.Count > 0)
            {
                treeSplits.Selected = new object[] { e.Laps[0] };
            }
            else
            {
                treeSplits.Selected = null;
            }
        }

        /// <summary>
        /// Toggles the plugin-wide zone band flag for the family of the current chart type (heart
        /// rate, speed, cadence or power); other chart types change no flag. The button is
        /// refreshed, the chart redrawn, and focus returned to the chart so its keyboard handling
        /// keeps working.
        /// </summary>
        private void btnZoneBands_Click(object sender, EventArgs e)
        {
            switch (chart.Type)
            {
                case ActivityChartBase.ChartType.ZoneAverageHeartRate:
                case ActivityChartBase.ChartType.ZoneMaximumHeartRate:
                case ActivityChartBase.ChartType.ZoneAverageHeartRatePercent:
                case ActivityChartBase.ChartType.ZoneMaximumHeartRatePercent:
                    ActivitiesPlugin.Instance.ShowHeartRateZoneChartBand = !ActivitiesPlugin.Instance.ShowHeartRateZoneChartBand;
                    break;
                case ActivityChartBase.ChartType.ZoneSpeed:
                case ActivityChartBase.ChartType.ZoneAccumulatedSpeed:
                    ActivitiesPlugin.Instance.ShowSpeedZoneChartBand = !ActivitiesPlugin.Instance.ShowSpeedZoneChartBand;
                    break;
                case ActivityChartBase.ChartType.ZoneAverageCadence:
                    ActivitiesPlugin.Instance.ShowCadenceZoneChartBand = !ActivitiesPlugin.Instance.ShowCadenceZoneChartBand;
                    break;
                case ActivityChartBase.ChartType.ZoneAveragePower:
                    ActivitiesPlugin.Instance.ShowPowerZoneChartBand = !ActivitiesPlugin.Instance.ShowPowerZoneChartBand;
                    break;
            }
            RefreshZoneBandButton();
            chart.RefreshData();
            chart.Focus();
        }

        /// <summary>
        /// Same action as the banner menu entry; focus goes back to the chart after the dialog.
        /// </summary>
        private void btnMoreCharts_Click(object sender, EventArgs e)
        {
            chart.SelectMoreCharts();
            ActivitiesPlugin.Instance.SplitsPageOptions.SecondaryCharts = chart.SecondaryCharts;
            chart.Focus();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            chart.SaveToImage();
            chart.Focus();
        }

        private void btnCenter_Click(object sender, EventArgs e)
        {
            chart.FitToWindow();
            chart.Focus();
        }

        private void btnZoomIn_Click(object sender, EventArgs e)
        {
            chart.ZoomIn();
            chart.Focus();
        }

        private void btnZoomOut_Click(object sender, EventArgs e)
        {
            chart.ZoomOut();
            chart.Focus();
        }
        #endregion

        /// <summary>
        /// Returns a new list copied from the tree rows, so callers can change it without touching
        /// the tree. In filtered CustomTime mode RefreshListRowData appends a totals row at the
        /// end, and it is dropped here so the chart and the lap-number mapping see only real laps.
        /// No rows gives an empty list, never null.
        /// </summary>
        private IList<LapDetailInfo> TreeLaps
        {
            get
            {
                // Extract the actual lap objects
                IList<LapDetailInfo> selectedLaps = new List<LapDetailInfo>();
                if (treeSplits.RowData != null)
                {
                    selectedLaps = new List<LapDetailInfo>((IList<LapDetailInfo>)treeSplits.RowData);

                    // In the case of splits by non-laps we have a fake lap for the Active or Rest totals.
                    // Remove the fake lap
                    if (IsSplitListFiltered && selectedLaps.Count > 0)
                    {
                        selectedLaps.RemoveAt(selectedLaps.Count - 1);
                    }
                }
                return selectedLaps;
            }
        }

        /// <summary>
        /// The first selected tree item, or null when there is no activity or no selection. The
        /// tree shows only LapDetailInfo rows, so the cast holds.
        /// </summary>
        private LapDetailInfo SelectedLap
        {
            get
            {
                // The first selected lap is the first selected tree item
                if (activity != null && treeSplits.Selected != null && treeSplits.Selected.Count > 0)
                {
                    return (LapDetailInfo)treeSplits.Selected[0];
                }
                return null;
            }
        }

        /// <summary>
        /// Stored in the application's shared DisplayOptions.SelectedLapsType rather than on this
        /// page, which is why the property can be static. The setter's change is the property that
        /// DisplayOptions_PropertyChanged listens for.
        /// </summary>
        private static ActivitySplit.SplitTypes SplitType
        {
            get
            {
                return ActivitySplit.GetSplitType(Plugin.Activities.ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedLapsType);
            }
            set
            {
                Plugin.Activities.ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedLapsType = ActivitySplit.GetLapsType(value);
            }
        }

        /// <summary>
        /// Chooses the chart's x-axis labelling from the split mode: mile-based splits label in
        /// miles, kilometer-based ones in kilometers, manual laps by time, and any other mode,
        /// CustomDistance included, in the activity's own distance units.
        /// </summary>
        private ActivitySplitsChart.XAxisLabelType SplitByLabelType
        {
            get {
                switch (SplitType) {
                    case ActivitySplit.SplitTypes.QuarterMile:
                    case ActivitySplit.SplitTypes.HalfMile:
                    case ActivitySplit.SplitTypes.Mile:
                    case ActivitySplit.SplitTypes.TwoMile:
                    case ActivitySplit.SplitTypes.FiveMile:
                        return ActivitySplitsChart.XAxisLabelType.DistanceMile;

                    case ActivitySplit.SplitTypes.Kilometer:
                    case ActivitySplit.SplitTypes.TwoKilometer:
                    case ActivitySplit.SplitTypes.FiveKilometer:
                    case ActivitySplit.SplitTypes.TenKilometer:
                        return ActivitySplitsChart.XAxisLabelType.DistanceKilometer;

                    case ActivitySplit.SplitTypes.CustomTime:
                        return ActivitySplitsChart.XAxisLabelType.Time;

                    default:
                        return ActivitySplitsChart.XAxisLabelType.DistanceActivity;
                }
            }
        }

        /// <summary>
        /// Full redraw. Column names come first because units depend on the activity. Rows come
        /// next, then buttons that read the selection, then chart laps taken from the new rows, the
        /// selected lap, chart data, and finally the zone band button and the banner, which depend
        /// on the chart type. Any index outside the rows selects nothing.
        /// </summary>
        private void RefreshPage(int selectedRowNum)
        {
            if (bIgnoreRefresh)
                return;
            RefreshTreeColumnNames();
            RefreshListRowData(selectedRowNum);
            RefreshSplitButtons();
            chart.SetLaps(TreeLaps, SplitByLabelType);
            chart.SetSelectedLap(SelectedLap);
            chart.RefreshData();
            RefreshZoneBandButton();
            RefreshBannerText();
        }

        /// <summary>
        /// Update the banner text that shows the chart type.
        /// </summary>
        private void RefreshBannerText()
        {
            // Set the chart text
            bannerChart.Text = chart.ChartTitle;
        }

        /// <summary>
        /// A new menu is built on each call because STContextMenu takes the theme when it is
        /// created; it offers copy-to-clipboard and the list settings dialog.
        /// </summary>
        private void RefreshTreeContextMenu()
        {
            treeSplits.ContextMenuStrip = new STContextMenu(theme);
            treeSplits.ContextMenuStrip.Items.Add(TreeListActions.CopyTextToClipboard.MenuItem(treeSplits));
            treeSplits.ContextMenuStrip.Items.Add(new ToolStripSeparator());
            treeSplits.ContextMenuStrip.Items.Add(new ToolStripMenuItem(Properties.Resources.Common_Action_ListSettings, CommonResources.Images.Table16, new EventHandler(treeSplits_ContextMenu_ListSettings)));
        }

        /// <summary>
        /// Rebuilds the tree columns from the saved options. Ids with no definition in AllColumns
        /// are skipped rather than failing. The first column shown is left-aligned whatever its
        /// definition says. The locked count is applied after all columns are added.
        /// </summary>
        private void ConfigureTreeColumns(IList<ListItemOptions> columns, int numLocked)
        {
            try
            {
                treeSplits.BeginUpdate();
                treeSplits.Columns.Clear();
                IDictionary<string, IListColumnDefinition> all = ActivitiesPlugin.Instance.SplitsPageOptions.AllColumns(activity);
                bool bFirst = true;
                foreach (ListItemOptions loc in columns)
                {
                    // Check for valid IDs because a plugin may be missing
                    if (all.ContainsKey(loc.Id))
                    {
                        //strings are always left align
                        StringAlignment align = bFirst ? StringAlignment.Near : all[loc.Id].Align;
                        DravoVanSoftware.Common.Visuals.TreeList.Column col = new DravoVanSoftware.Common.Visuals.TreeList.Column(all[loc.Id].Id, all[loc.Id].Text(loc.Id), loc.Width, align);
                        treeSplits.Columns.Add(col);
                        bFirst = false;
                    }
                }
                treeSplits.NumLockedColumns = numLocked;
            }
            finally
            {
                // EndUpdate runs in finally so the tree is not left frozen if a column definition
                // throws.
                treeSplits.EndUpdate();
            }
        }

        /// <summary>
        /// Refresh the tree column header text for the current activity.  Every activity may use
        /// different units for the header.
        /// </summary>
        private void RefreshTreeColumnNames()
        {
            // Determine all the available columns
            IDictionary<String, IListColumnDefinition> allAvailableColumns = ActivitiesPlugin.Instance.SplitsPageOptions.AllColumns(activity);

            // Set the column header text
            foreach (DravoVanSoftware.Common.Visuals.TreeList.Column col in treeSplits.Columns)
            {
                if (allAvailableColumns.ContainsKey(col.Id))
                {
                    col.Text = allAvailableColumns[col.Id].Text(col.Id);
                }
            }
        }

        /// <summary>
        /// Builds the tree rows for the current split mode from the cached ActivityInfo. CustomTime
        /// uses the recorded lap details, filtered by rest or active when a filter is set, followed
        /// by the matching totals row; checkboxes appear only in the unfiltered view.
        /// CustomDistance uses the custom marker details, and every other mode uses fixed-distance
        /// details. Finally the requested row is selected when it exists, otherwise the selection
        /// is cleared.
        /// </summary>
        private void RefreshListRowData(int selectedRowNum)
        {
            // Clear the data if no activity is shown
            if (activity == null)
            {
                treeSplits.RowData = null;
                treeSplits.Selected = null;
                return;
            }

            // Stop the list from refreshing while we do some setup
            bool treeUpdated = treeSplits.BeginUpdate();
            try
            {
                // Get all the recorded data
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                IList<LapDetailInfo> lapDetails = null;
                switch (SplitType)
                {
                    case ActivitySplit.SplitTypes.CustomTime:

                        // Filter the laps
                        lapDetails = new List<LapDetailInfo>();
                        foreach (LapDetailInfo lapDetail in info.RecordedLapDetailInfo)
                        {
                            // All passes every lap; Rest keeps laps flagged Rest; Active keeps the
                            // others.
                            if (SplitListFilterType == ActivitiesPlugin.SplitsListFilterType.AllIntervals ||
                                (SplitListFilterType == ActivitiesPlugin.SplitsListFilterType.RestIntervals && lapDetail.Rest) ||
                                (SplitListFilterType == ActivitiesPlugin.SplitsListFilterType.ActiveIntervals && !lapDetail.Rest))
                            {
                                lapDetails.Add(lapDetail);
                            }
                        }
                        // Add the rest or active totals if we filtered the laps
                        if (SplitListFilterType == ActivitiesPlugin.SplitsListFilterType.RestIntervals)
                        {
                            // The totals row must stay last: TreeLaps and IsActiveRestTotalsRow
                            // both treat the final row as the totals row.
                            lapDetails.Add(info.RestLapsTotalDetail);
                        }
                        else if (SplitListFilterType == ActivitiesPlugin.SplitsListFilterType.ActiveIntervals)
                        {
                            lapDetails.Add(info.ActiveLapsTotalDetail);
                        }

                        // Set a checkbox for each lap that is active
                        treeSplits.ClearAllChecked();
                        if (SplitListFilterType == ActivitiesPlugin.SplitsListFilterType.AllIntervals)
                        {
                            foreach (LapDetailInfo detail in lapDetails)
                            {
                                // Checked means active, the reverse of Rest;
                                // treeSplits_CheckedChanged relies on this when it flips the flag.
                                treeSplits.SetChecked(detail, !detail.Rest);
                            }
                            treeSplits.CheckBoxes = true;
                        }
                        else
                        {
                            treeSplits.CheckBoxes = false;
                        }
                        break;

                    case ActivitySplit.SplitTypes.CustomDistance:
                        lapDetails = info.CustomDistanceLapDetailInfo;
                        treeSplits.CheckBoxes = false;
                        break;

                    default:
                        // The split length in meters comes from the split type, for example one
                        // mile or one kilometer.
                        lapDetails = info.DistanceLapDetailInfo(ActivitySplit.MetersForSplitType(SplitType));
                        treeSplits.CheckBoxes = false;
                        break;
                }

                // Show the split data
                treeSplits.RowData = lapDetails;

                // The caller may want to select a specific row
                if (lapDetails != null && selectedRowNum >= 0 && selectedRowNum < lapDetails.Count)
                {
                    treeSplits.Selected = new object[] { lapDetails[selectedRowNum] };
                }
                else
                {
                    treeSplits.Selected = null;
                }
            }
            finally
            {
                if (treeUpdated)
                    treeSplits.EndUpdate();
            }
        }

        /// <summary>
        /// Reads the button texts from resources whose keys are built from the enum names, so
        /// renaming a split type or filter value needs a matching resource key. Both buttons are
        /// then sized to their measured text.
        /// </summary>
        private void RefreshSplitBy()
        {
            // Update "Split By" text
            String splitByResName = "UI_Views_Activities_ActivityPage_Splits_SplitBy_" + SplitType.ToString() + "_Text";
            btnSplitBy.Text = Properties.Resources.ResourceManager.GetString(splitByResName);

            // Update "List filter" text
            String listFilterResName = "Data_SplitInterval_" + SplitListFilterType.ToString() + "_Text";
            btnListFilter.Text = Properties.Resources.ResourceManager.GetString(listFilterResName);

            // Resize the controls to the text
            using (Graphics g = CreateGraphics())
            {
                // Width is the measured text plus the arrow image plus 8 pixels of padding; the
                // filter button is placed 3 pixels right of the split-by button and allows 14
                // pixels of padding around both of its images.
                btnSplitBy.Width = (int)(g.MeasureString(btnSplitBy.Text, btnSplitBy.Font).Width + btnSplitBy.RightImage.Width + 8);
                btnListFilter.Bounds =  new Rectangle(btnSplitBy.Right + 3, btnListFilter.Top,
                    (int)(g.MeasureString(btnListFilter.Text, btnListFilter.Font).Width + btnListFilter.LeftImage.Width + btnListFilter.RightImage.Width + 14),
                    btnListFilter.Height);
            }
        }

        /// <summary>
        /// Shows and enables the lap buttons for the current split mode. CustomTime shows
        /// recalculate, add, edit and remove. CustomDistance hides recalculate and edit and moves
        /// add into edit's place. Every other mode hides all four. Edit and remove also require a
        /// selected row that maps to a real lap, and remove is refused for a synthesized row.
        /// </summary>
        private void RefreshSplitButtons()
        {
            switch (SplitType)
            {
                case ActivitySplit.SplitTypes.CustomTime:
                    // Set the position
                    btnRecalculate.Left = btnAddSplit.Left - btnRecalculate.Width - 2;
                    btnRecalculate.Visible = true;
                    btnAddSplit.Left = btnEditSplit.Left - btnAddSplit.Width - 2;
                    btnAddSplit.Visible = true;
                    btnEditSplit.Visible = true;
                    btnRemoveSplit.Visible = true;

                    // Set enable status
                    btnRecalculate.Enabled = activity != null && ActivityInfoCache.Instance.GetInfo(activity).HasDistanceData;
                    btnAddSplit.Enabled = activity != null;
                    btnEditSplit.Enabled = activity != null && treeSplits.Selected.Count > 0 && SelectedLapNumber != -1;
                    btnRemoveSplit.Enabled = activity != null && treeSplits.Selected.Count > 0 && SelectedLapNumber != -1 && !IsFakeSplitSelected();
                    break;

                case ActivitySplit.SplitTypes.CustomDistance:
                    // Set the position, the add button moves to where edit was
                    btnRecalculate.Visible = false;
                    btnAddSplit.Left = btnEditSplit.Left;
                    btnAddSplit.Visible = true;
                    btnEditSplit.Visible = false;
                    btnRemoveSplit.Visible = true;

                    // Set enable status
                    if (activity != null)
                    {
                        ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                        // New markers are placed along the moving distance track, so adding needs
                        // at least one entry in it.
                        btnAddSplit.Enabled = (info.MovingDistanceMetersTrack != null && info.MovingDistanceMetersTrack.Count > 0);
                    }
                    else
                    {
                        btnAddSplit.Enabled = false;
                    }
                    btnRemoveSplit.Enabled = activity != null && treeSplits.Selected.Count > 0 && !IsFakeSplitSelected();
                    break;

                default:
                    btnRecalculate.Visible = false;
                    btnAddSplit.Visible = false;
                    btnEditSplit.Visible = false;
                    btnRemoveSplit.Visible = false;
                    break;
            }

            // Lap filtering is only used for "called" laps, not for distance type splits
            btnListFilter.Visible = (SplitType == ActivitySplit.SplitTypes.CustomTime);

            // Set the button images based on the list filter type
            switch (SplitListFilterType)
            {
                case ActivitiesPlugin.SplitsListFilterType.ActiveIntervals:
                    btnListFilter.LeftImage = Properties.Resources.Image_16_Interval_Active;
                    break;

                case ActivitiesPlugin.SplitsListFilterType.RestIntervals:
                    btnListFilter.LeftImage = Properties.Resources.Image_16_Interval_Rest;
                    break;

                default:
                    btnListFilter.LeftImage = CommonResources.Images.Table16;
                    break;
            }
        }

        /// <summary>
        /// Index of the selected row's lap in the activity, or -1 when it cannot be matched.
        /// </summary>
        private int SelectedLapNumber
        {
            get
            {
                // Get the actual lap number for the lap that's selected in the list
                return ActualLapNumber(SelectedLap);
            }
        }

        /// <summary>
        /// Get the actual lap number from the given lap that's being shows in the list.
        /// </summary>
        private int ActualLapNumber(LapDetailInfo lap)
        {
            // If we are showing only a lap type then we show FEWER laps than there actually are
            switch (SplitListFilterType)
            {
                // In a filtered view the row index differs from the lap index, so the lap is found
                // by walking the laps of that kind.
                case ActivitiesPlugin.SplitsListFilterType.ActiveIntervals:
                    return ActualLapNumber(false, lap);

                case ActivitiesPlugin.SplitsListFilterType.RestIntervals:
                    return ActualLapNumber(true, lap);

                default:
                    // Unfiltered views list laps in lap order, so the row index is the lap index;
                    // a row that is not found gives -1.
                    return TreeLaps.IndexOf(lap);
            }
        }

        /// <summary>
        /// Get the actual lap number for the given type of lap
        /// </summary>
        private int ActualLapNumber(bool restLap, LapDetailInfo lap)
        {
            // Examine both lists
            IList<LapDetailInfo> lapDetails = TreeLaps;
            int skipped = 0;
            for (int i = 0; i < activity.Laps.Count; i++)
            {
                if (activity.Laps[i].Rest != restLap)
                {
                    skipped++;
                }
                else
                {
                    int index = i - skipped;
                    if (index < lapDetails.Count && lapDetails[index] == lap)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// True when the single selected row lies past the last real manual lap or distance marker,
        /// or is not in TreeLaps. In CustomTime the limit is the last lap index and in
        /// CustomDistance the last marker index; for example, with 3 markers, rows 0 to 2 are real
        /// and any later row is synthesized. Other modes leave the limit at -1, so every row counts
        /// as synthesized.
        /// </summary>
        private bool IsFakeSplitSelected()
        {
            if (activity != null && treeSplits.RowData is IList<LapDetailInfo>)
            {
                IList<LapDetailInfo> treeLaps = TreeLaps;
                if (treeLaps != null && treeLaps.Count > 0 && treeSplits.Selected.Count == 1)
                {
                    // The real last lap is the lap we checked against
                    int index = treeLaps.IndexOf(SelectedLap);
                    int real = -1;
                    if (SplitType == ActivitySplit.SplitTypes.CustomTime)
                    {
                        real = activity.Laps.Count - 1;
                    }
                    else if (SplitType == ActivitySplit.SplitTypes.CustomDistance)
                    {
                        real = activity.DistanceMarkersMeters.Count - 1;
                    }
                    return (index < 0 || index > real);
                }
            }
            return false;
        }

        /// <summary>
        /// Sends the selected lap's distance range to the owner panel so the route view highlights
        /// it. Start and end are interpolated on the actual distance track at the lap's start and
        /// end times, but are left at the track's first or last entry when the lap reaches past
        /// them. With no lap or no track the list stays empty, which clears the route selection.
        /// The flag keeps the echoed OnRouteSelectedChanged call from re-selecting.
        /// </summary>
        private void RefreshRouteSelectedDistances()
        {
            IList<ValueRange<float>> distances = new List<ValueRange<float>>();
            if (activity != null)
            {
                LapDetailInfo lap = SelectedLap;
                if (lap != null)
                {
                    ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                    INumericTimeDataSeries distance = info.ActualDistanceMetersTrack;
                    if (distance != null && distance.Count > 0)
                    {
                        ITimeValueEntry<float> start = distance[0];
                        ITimeValueEntry<float> end = distance[distance.Count - 1];
                        if (lap.StartTime > distance.EntryDateTime(start))
                        {
                            start = distance.GetInterpolatedValue(lap.StartTime);
                        }
                        if (lap.EndTime < distance.EntryDateTime(end))
                        {
                            end = distance.GetInterpolatedValue(lap.EndTime);
                        }
                        if (start != null && end != null)
                        {
                            distances.Add(new ValueRange<float>(start.Value, end.Value));
                        }
                    }
                }
            }
            try
            {
                // Stop the list from refreshing while we do some setup
                bIgnoreCtrlChange = true;
                ownerPanel.RouteSelectedDistanceChanged(distances, true);
            }
            finally
            {
                bIgnoreCtrlChange = false;
            }
        }

        /// <summary>
        /// Add laps every time the speicified amount of time has passed.
        /// </summary>
        private void CreateRepeatingTimeSplits(TimeSpan time)
        {
            try
            {
                // Stop this class from refreshing
                bIgnoreRefresh = true;

                // Stop notifications
                ((INotifyDataChanged)activity).QueueEvents = true;

                // Get the important info
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);

                // Remove all the existing laps
                activity.Laps.Clear();

                // Add repeating laps
                DateTime start = activity.StartTime;
                DateTime current = start;
                // The running total starts at one lap length, so the loop stops before creating a
                // lap that would start at or after the end of the activity.
                TimeSpan timeSoFar = time;
                while (timeSoFar.TotalSeconds < info.Time.TotalSeconds)
                {
                    DateTime lapStart = current;
                    DateTime lapEnd = DateTimeRangeSeries.AddTimeAndPauses(lapStart, time, info.NonMovingTimes);
                    TimeSpan timenotpaused = DateTimeRangeSeries.TimeNotPaused(lapStart, lapEnd, activity.TimerPauses);
                    activity.Laps.Add(lapStart, timenotpaused);

                    // Setup for the next lap
                    timeSoFar += time;
                    current = lapEnd;
                }
            }
            finally
            {
                // allow notifications again
                ((INotifyDataChanged)activity).QueueEvents = false;
                bIgnoreRefresh = false;
            }

            // Update the display
            RefreshPage(0);
        }


        /// <summary>
        /// Adds one manual lap ending at the given moving time from the start of the laps. If that
        /// time falls past the last manual lap, a lap is appended. If it falls strictly inside an
        /// existing lap, that lap is split in two: the new lap takes its beginning and the old lap
        /// starts at the new end. Distances of 0 for meters, elevation or heart rate mean the value
        /// was not entered. The new lap's row is selected afterwards.
        /// </summary>
        private void AddTimeSplit(bool restInterval, TimeSpan time, float meters, float elevationChange, float averageHeartRate, String notes)
        {
            // Remember which row we added
            int selectedRowNum = 0;
            try
            {
                // Stop this class from refreshing
                bIgnoreRefresh = true;

                // Stop notifications
                ((INotifyDataChanged)activity).QueueEvents = true;

                // Get the recorded lap info and any laps from the activity
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                // Without a track start the activity start is used as the reference for the
                // entered time.
                DateTime lapsStart = info.ActualTrackStart;
                if (lapsStart == DateTime.MinValue)
                {
                    lapsStart = activity.StartTime;
                }
                DateTime lapsEnd = lapsStart;
                float distanceSoFar = 0;
                // Lap boundaries are taken from the recorded details only when these cover every
                // manual lap; otherwise a new lap is appended starting from the track start with
                // no prior distance.
                if (activity.Laps.Count > 0 && info.RecordedLapDetailInfo.Count >= activity.Laps.Count)
                {
                    lapsStart = info.RecordedLapDetailInfo[0].StartTime;
                    lapsEnd = info.RecordedLapDetailInfo[activity.Laps.Count - 1].EndTime;
                    distanceSoFar = info.RecordedLapDetailInfo[activity.Laps.Count - 1].EndDistanceMeters;
                }

                // See if the requested time is after the laps end or duration of the
                // activity.
                DateTime end = DateTimeRangeSeries.AddTimeAndPauses(lapsStart, time, info.NonMovingTimes);
                ILapInfo newLap = null;
                if (end > lapsEnd)
                {
                    // Add a new lap starting at the end
                    DateTime start = lapsEnd;
                    TimeSpan timenotpaused = DateTimeRangeSeries.TimeNotPaused(start, end, activity.TimerPauses);
                    activity.Laps.Add(start, timenotpaused);
                    selectedRowNum = activity.Laps.Count - 1;
                    newLap = (ILapInfo)activity.Laps[activity.Laps.Count - 1];

                    // Set the distance for the new lap
                    if (meters != 0)
                    {
                        // The entered distance is the end distance, so the lap gets the part past
                        // the previous laps: with 5000 m so far and 7000 entered, the lap is 2000
                        // m.
                        newLap.TotalDistanceMeters = (meters - distanceSoFar);
                    }
                }
                else
                {
                    // Try to find a lap on the same day and time that the new one should
                    int i = 0;
                    foreach (LapDetailInfo detail in info.RecordedLapDetailInfo)
                    {
                        if (i < activity.Laps.Count)
                        {
                            DateTime lapStart = detail.StartTime;
                            // Strict comparisons: a time that lands exactly on a lap boundary
                            // matches no lap, and then nothing is added.
                            if (end > lapStart && end < detail.EndTime)
                            {
                                // Found a good place to insert the lap
                                TimeSpan timenotpaused = DateTimeRangeSeries.TimeNotPaused(lapStart, end, activity.TimerPauses);
                                ActivityLaps laps = (ActivityLaps)activity.Laps;
                                newLap = (ILapInfo)new LapInfo(lapStart, timenotpaused);

                                // Change the "next" lap that the new one would be placed in
                                ILapInfo existingLap = (ILapInfo)activity.Laps[i];
                                TimeSpan oldNextTotalTime = existingLap.TotalTime;
                                // The existing lap keeps its end and now starts where the new lap
                                // ends; its duration is measured again without timer pauses.
                                existingLap.StartTime = end;
                                existingLap.TotalTime = DateTimeRangeSeries.TimeNotPaused(existingLap.StartTime, detail.EndTime, activity.TimerPauses);

                                // Set the distance
                                if (meters != 0)
                                {
                                    newLap.TotalDistanceMeters = meters - detail.StartDistanceMeters;
                                }
                                // Distances are moved between the two laps only when the existing
                                // lap already has a manual distance; otherwise both are left to be
                                // calculated.
                                if (!float.IsNaN(existingLap.TotalDistanceMeters))
                                {
                                    float cd = meters;
                                    if (cd == 0)
                                    {
                                        if (existingLap.TotalDistanceMeters > 0 && oldNextTotalTime.TotalSeconds > 0)
                                        {
                                            float sd = detail.StartDistanceMeters;
                                            // Splits the existing distance by the share of time: a
                                            // 2000 m lap of 600 s split after 150 s gives a ratio
                                            // of 0.25, 500 m for the new lap and 1500 m left on
                                            // the old one.
                                            double ratio = (timenotpaused.TotalSeconds / oldNextTotalTime.TotalSeconds);
                                            double ed = (sd + (existingLap.TotalDistanceMeters * ratio));
                                            if (ed > sd)
                                            {
                                                cd = (float)(ed - sd);
                                            }
                                            newLap.TotalDistanceMeters = cd;
                                        }
                                        else
                                        {
                                            // Without a usable lap distance, the estimate falls
                                            // back to the activity's entered total distance,
                                            // scaled by the share of total moving time, taken from
                                            // the last entry of the moving distance track or, when
                                            // it is empty, the activity time.
                                            INumericTimeDataSeries distancenotpaused = info.MovingDistanceMetersTrack;
                                            TimeSpan total = TimeSpan.Zero;
                                            if (distancenotpaused.Count > 0)
                                            {
                                                total = TimeSpan.FromSeconds(((ITimeValueEntry<float>)distancenotpaused[distancenotpaused.Count - 1]).ElapsedSeconds);
                                            }
                                            else
                                            {
                                                total = info.Time;
                                            }
                                            if (activity.TotalDistanceMetersEntered > 0 && total.TotalSeconds > 0)
                                            {
                                                float previousEnd = 0;
                                                if (i > 0)
                                                {
                                                    previousEnd = info.RecordedLapDetailInfo[i - 1].StartDistanceMeters;
                                                }

                                                // For example, 10000 m entered over 3600 s with a
                                                // 900 s lap time gives 2500 m before the earlier
                                                // distance is subtracted.
                                                double ratio = time.TotalSeconds / total.TotalSeconds;
                                                double ded = activity.TotalDistanceMetersEntered * ratio;
                                                if (ded > previousEnd)
                                                {
                                                    cd = (float)(ded - previousEnd);
                                                }
                                                newLap.TotalDistanceMeters = cd;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        cd = meters - detail.StartDistanceMeters;
                                    }
                                    // Whatever the new lap received is taken off the old lap, so
                                    // the two together keep the old lap's distance.
                                    existingLap.TotalDistanceMeters -= cd;
                                }

                                // Insert the new lap
                                laps.Insert(i, newLap);
                                selectedRowNum = i;
                                break;
                            }
                        }
                        i++;
                    }
                }

                // Set the rest interval, elevation change, and HR
                if (newLap != null)
                {
                    // Zero means not entered and leaves the lap's value unset; Rest and Notes are
                    // always copied.
                    if (elevationChange != 0)
                    {
                        newLap.ElevationChangeMeters = elevationChange;
                    }
                    if (averageHeartRate != 0)
                    {
                        newLap.AverageHeartRatePerMinute = averageHeartRate;
                    }
                    newLap.Rest = restInterval;
                    newLap.Notes = notes;
                }
            }
            finally
            {
                // allow notifications again
                ((INotifyDataChanged)activity).QueueEvents = false;
                bIgnoreRefresh = false;
            }

            // Update the display
            RefreshPage(selectedRowNum);
        }

        /// <summary>
        /// Adds a distance marker. A repeating request replaces all markers with multiples of the
        /// distance below the activity distance: 1000 m over 3500 m gives 1000, 2000 and 3000, and
        /// row 0 is selected. A single marker is appended when it is past the last one, otherwise
        /// inserted before the first larger marker, keeping the list sorted. A value equal to an
        /// existing marker is not inserted.
        /// </summary>
        private void AddDistanceSplit(float meters, bool bRepeating)
        {
            // Remember which row we added
            int selectedRowNum = 0;
            try
            {
                // Stop this class from refreshing
                bIgnoreRefresh = true;

                // Stop notifications
                ((INotifyDataChanged)activity).QueueEvents = true;

                // Add the distance marker
                if (bRepeating)
                {
                    // Get the total activity distance
                    ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);

                    // Remove the existing markers
                    activity.DistanceMarkersMeters.Clear();

                    // Add a marker at every distance
                    for (float dist = meters; dist < info.DistanceMeters; dist += meters)
                    {
                        activity.DistanceMarkersMeters.Add(dist);
                    }
                }
                else if (activity.DistanceMarkersMeters.Count == 0 || activity.DistanceMarkersMeters[activity.DistanceMarkersMeters.Count - 1] < meters)
                {
                    // Add to the end
                    activity.DistanceMarkersMeters.Add(meters);
                    selectedRowNum = activity.DistanceMarkersMeters.Count - 1;
                }
                else
                {
                    // Try to find the spot in the middle
                    selectedRowNum = 0;
                    // selectedRowNum counts the markers passed, so it ends as the insertion index;
                    // the loop stops right after the insert, so the changed list is not enumerated
                    // any further.
                    foreach (float dist in activity.DistanceMarkersMeters)
                    {
                        if (((float)dist) > meters)
                        {
                            activity.DistanceMarkersMeters.Insert(selectedRowNum, meters);
                            break;
                        }
                        selectedRowNum++;
                    }
                }
            }
            finally
            {
                // allow notifications again
                ((INotifyDataChanged)activity).QueueEvents = false;
                bIgnoreRefresh = false;
            }

            // Update the display
            RefreshPage(selectedRowNum);
        }

        /// <summary>
        /// Total elapsed time of this lap and every earlier lap with the same Rest flag, following
        /// PriorLap to the first lap. Example: active 5 min, rest 2 min, active 6 min gives 11
        /// minutes for the last lap. Used for filtered views, where the end time should count only
        /// laps of one kind.
        /// </summary>
        private TimeSpan EndElapsedThisType(LapDetailInfo lapDetail)
        {
            TimeSpan time = TimeSpan.Zero;
            bool splitRest = lapDetail.Rest;
            while (lapDetail != null)
            {
                if (lapDetail.Rest == splitRest)
                {
                    time = time.Add(lapDetail.LapElapsed);
                }
                lapDetail = lapDetail.PriorLap;
            }
            return time;
        }

        /// <summary>
        /// Same walk as EndElapsedThisType, summing lap distances of the same kind; it adds in
        /// double and returns a float.
        /// </summary>
        private float EndDistanceMetersThisType(LapDetailInfo lapDetail)
        {
            double distance = 0;
            bool splitRest = lapDetail.Rest;
            while (lapDetail != null)
            {
                if (lapDetail.Rest == splitRest)
                {
                    distance += lapDetail.LapDistanceMeters;
                }
                lapDetail = lapDetail.PriorLap;
            }
            return (float)distance;
        }

        /// <summary>
        /// Opens the edit dialog for the lap at splitNumber, pre-filled from the recorded details.
        /// On OK a manual lap inside the existing laps is updated; a recorded lap past the manual
        /// laps first becomes a manual lap with the same span. Calculated or zero dialog values are
        /// ignored. Only when something changed is the cache cleared and the page refreshed,
        /// keeping the selected row.
        /// </summary>
        private void EditSplit(int splitNumber)
        {
            ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
            if (splitNumber >= 0 && splitNumber < info.RecordedLapDetailInfo.Count)
            {
                LapDetailInfo lapDetail = info.RecordedLapDetailInfo[splitNumber];
                EditLapDetails dialog = new EditLapDetails(splitNumber);
                dialog.ThemeChanged(theme);
                dialog.Activity = activity;
                dialog.Rest = lapDetail.Rest;
                dialog.EndTime = lapDetail.EndElapsed;
                dialog.EndDistanceMeters = lapDetail.EndDistanceMeters;
                dialog.ElevationChangeMeters = lapDetail.ElevationChangeMeters;
                dialog.AverageHeartRate = lapDetail.AverageHeartRatePerMinute;
                dialog.Notes = lapDetail.Notes;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    bool bChanged = false;
                    try
                    {
                        // Stop this class from refreshing
                        bIgnoreRefresh = true;

                        // Stop notifications
                        ((INotifyDataChanged)activity).QueueEvents = true;

                        ILapInfo lap = null;
                        if (splitNumber < activity.Laps.Count)
                        {
                            // The splitNumber is the index of the lap to edit, otherwise we need to add a new lap after it
                            lap = (ILapInfo)activity.Laps[splitNumber];

                            // Update the lap distance
                            if (!dialog.IsDistanceCalculated && dialog.EndDistanceMeters != 0)
                            {
                                // The dialog gives an end distance; the lap distance is that minus
                                // the lap's start. diff is the change from the shown distance:
                                // 1000 m shown and 1200 m entered gives a diff of 200.
                                float newdist = (dialog.EndDistanceMeters - info.RecordedLapDetailInfo[splitNumber].StartDistanceMeters);
                                float diff = (newdist - lapDetail.LapDistanceMeters);
                                if (newdist != lap.TotalDistanceMeters && diff != 0)
                                {
                                    // Changed from the calculated default
                                    bChanged = true;
                                    lap.TotalDistanceMeters = newdist;

                                    // See if we have to adjust the end distance of the next lap.  This
                                    // is not done if we don't have a manual distance for the next lap
                                    if (splitNumber + 1 < activity.Laps.Count && !float.IsNaN(activity.Laps[splitNumber + 1].TotalDistanceMeters))
                                    {
                                        // A following lap with a manual distance gives up the same
                                        // amount, so later end distances stay put: 800 m becomes
                                        // 600 m in the example.
                                        activity.Laps[splitNumber + 1].TotalDistanceMeters -= diff;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Add a new lap after the splitNumber, but we still need to updated with
                            // the additional data so we can't wait for the end
                            TimeSpan timenotpaused = DateTimeRangeSeries.TimeNotPaused(lapDetail.StartTime, lapDetail.EndTime, activity.TimerPauses);
                            bChanged = true;
                            activity.Laps.Add(lapDetail.StartTime, timenotpaused);
                            lap = (ILapInfo)activity.Laps[activity.Laps.Count - 1];

                            // Update distance
                            if (!dialog.IsDistanceCalculated && dialog.EndDistanceMeters != 0)
                            {
                                // Here the new distance is written to the lap at index
                                // splitNumber, and the next lap is not adjusted.
                                float newdist = (dialog.EndDistanceMeters - info.RecordedLapDetailInfo[splitNumber].StartDistanceMeters);
                                float diff = (newdist - lapDetail.LapDistanceMeters);
                                if (diff != 0)
                                {
                                    // Changed from the calculated default
                                    activity.Laps[splitNumber].TotalDistanceMeters = newdist;
                                }
                            }
                        }

                        // Update the remaining fields
                        if (lap != null)
                        {
                            // Each field is written only when the dialog marks it as entered
                            // rather than calculated, it is non-zero, and it differs from the
                            // lap's value, so unchanged laps do not trigger a refresh.
                            if (!dialog.IsElevationCalculated && dialog.ElevationChangeMeters != 0 && dialog.ElevationChangeMeters != lap.ElevationChangeMeters)
                            {
                                bChanged = true;
                                lap.ElevationChangeMeters = dialog.ElevationChangeMeters;
                            }
                            if (!dialog.IsHeartRateCalculated && dialog.AverageHeartRate != 0 && dialog.AverageHeartRate != lap.AverageHeartRatePerMinute)
                            {
                                bChanged = true;
                                lap.AverageHeartRatePerMinute = dialog.AverageHeartRate;
                            }
                            if (lap.Rest != dialog.Rest)
                            {
                                bChanged = true;
                                lap.Rest = dialog.Rest;
                            }
                            if (lap.Notes != dialog.Notes)
                            {
                                bChanged = true;
                                lap.Notes = dialog.Notes;
                            }
                        }
                    }
                    finally
                    {
                        ((INotifyDataChanged)activity).QueueEvents = false;
                        bIgnoreRefresh = false;
                    }

                    if (bChanged)
                    {
                        // Clear the info that has to be recalculated because these changes may
                        // have broken the internal consistency of the manual lap!
                        ActivityInfoCache.Instance.ClearInfo(activity);

                        // Update the display
                        RefreshPage(TreeLaps.IndexOf(SelectedLap));
                    }
                }
            }
        }

        /// <summary>
        /// Removes a manual lap or a distance marker, depending on SplitType. A removed lap that is
        /// not the last gives its time to the next lap: the next lap starts where it started and
        /// its duration grows by the non-paused time between the two starts. When the next lap has
        /// a manual distance, it also gains the removed lap's distance, taken from the recorded
        /// details when the removed lap has none; for example 1000 m into 800 m gives 1800 m.
        /// Indexes out of range remove nothing and skip the refresh.
        /// </summary>
        private void RemoveSplit(int splitNumber)
        {
            // Only lap types support removal
            ActivitySplit.SplitTypes type = SplitType;
            bool bRemoved = false;
            try
            {
                // Stop this class from refreshing
                bIgnoreRefresh = true;

                // Only laps can be removed
                if (type == ActivitySplit.SplitTypes.CustomTime)
                {
                    if (splitNumber >= 0 && splitNumber < activity.Laps.Count)
                    {
                        try
                        {
                            // Stop notifications for batch changes to laps
                            ((INotifyDataChanged)activity).QueueEvents = true;

                            // Unless this is the last lap, its time and distance go to the next lap
                            if (splitNumber < activity.Laps.Count - 1)
                            {
                                DateTime lapStart = activity.Laps[splitNumber].StartTime;
                                DateTime nextLapStart = activity.Laps[splitNumber+1].StartTime;
                                TimeSpan timenotpaused = DateTimeRangeSeries.TimeNotPaused(lapStart, nextLapStart, activity.TimerPauses);
                                activity.Laps[splitNumber + 1].StartTime = lapStart;
                                activity.Laps[splitNumber + 1].TotalTime += timenotpaused;

                                if (!float.IsNaN(activity.Laps[splitNumber + 1].TotalDistanceMeters))
                                {
                                    float thisDistance = activity.Laps[splitNumber].TotalDistanceMeters;
                                    if (float.IsNaN(thisDistance))
                                    {
                                        ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                                        if (splitNumber < info.RecordedLapDetailInfo.Count)
                                        {
                                            thisDistance = info.RecordedLapDetailInfo[splitNumber].LapDistanceMeters;
                                        }
                                    }
                                    activity.Laps[splitNumber + 1].TotalDistanceMeters += thisDistance;
                                }
                            }
                            // Removal happens after the merge, so the index still points at the
                            // lap being removed while the next lap is adjusted.
                            activity.Laps.Remove(activity.Laps[splitNumber]);
                        }
                        finally
                        {
                            ((INotifyDataChanged)activity).QueueEvents = false;
                        }
                        bRemoved = true;
                    }
                }
                else if (type == ActivitySplit.SplitTypes.CustomDistance)
                {
                    // Only existing splits can be removed
                    if (splitNumber >= 0 && splitNumber < activity.DistanceMarkersMeters.Count)
                    {
                        // Removes by value, so the first marker equal to the selected one is
                        // removed.
                        activity.DistanceMarkersMeters.Remove(activity.DistanceMarkersMeters[splitNumber]);
                        bRemoved = true;
                    }
                }
            }
            finally
            {
                // allow notifications again
                bIgnoreRefresh = false;
            }

            // Update the display
            if (bRemoved)
            {
                // The refresh selects no row, since the removed row is gone.
                RefreshPage(-1);
            }
        }

        /// <summary>
        /// Notifies PropertyChanged subscribers, if any, with the given property name.
        /// </summary>
        private void OnPropertyChanged(String propertyName)
        {
            if (ePropertyChanged != null)
                ePropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Update the button used to enable/disable zone banding on the chart.
        /// </summary>
        private void RefreshZoneBandButton()
        {
            bool isShowing = false;
            switch (chart.Type)
            {
                case ActivityChartBase.ChartType.ZoneAverageHeartRate:
                case ActivityChartBase.ChartType.ZoneMaximumHeartRate:
                case ActivityChartBase.ChartType.ZoneAverageHeartRatePercent:
                case ActivityChartBase.ChartType.ZoneMaximumHeartRatePercent:
                    btnZoneBands.Visible = true;
                    isShowing = ActivitiesPlugin.Instance.ShowHeartRateZoneChartBand;
                    break;
                case ActivityChartBase.ChartType.GradeDistance:
                case ActivityChartBase.ChartType.GradeTime:
                    btnZoneBands.Visible = true;
                    isShowing = ActivitiesPlugin.Instance.ShowClimbZoneChartBand;
                    break;
                case ActivityChartBase.ChartType.ZoneSpeed:
                case ActivityChartBase.ChartType.ZoneAccumulatedSpeed:
                    btnZoneBands.Visible = true;
                    isShowing = ActivitiesPlugin.Instance.ShowSpeedZoneChartBand;
                    break;
                case ActivityChartBase.ChartType.ZoneAverageCadence:
                    btnZoneBands.Visible = true;
                    isShowing = ActivitiesPlugin.Instance.ShowCadenceZoneChartBand;
                    break;
                case ActivityChartBase.ChartType.ZoneAveragePower:
                    btnZoneBands.Visible = true;
                    isShowing = ActivitiesPlugin.Instance.ShowPowerZoneChartBand;
                    break;
                default:
                    btnZoneBands.Visible = false;
                    break;
            }
            if (isShowing)
            {
                btnZoneBands.CenterImage = Properties.Resources.Image_16_ChartZoneBand;
                toolTip.SetToolTip(btnZoneBands, Properties.Resources.Common_Action_HideZones);
            }
            else
            {
                btnZoneBands.CenterImage = Properties.Resources.Image_16_ChartZoneBandOff;
                toolTip.SetToolTip(btnZoneBands, Properties.Resources.Common_Action_ShowZones);
            }
        }

        /// <summary>
        /// In the manual lap mode the last row is a total and active lap or rest lap, should
        /// not be editable as a normal lap.
        /// </summary>
        private bool IsActiveRestTotalsRow(object element)
        {
            // Needed by the label provider and the renderer for every cell, so it compares only
            // against the last row instead of searching.
            IList<LapDetailInfo> details = (IList<LapDetailInfo>)treeSplits.RowData;
            // Only filtered CustomTime lists end with a totals row; in other modes the last row is
            // a normal split.
            return IsSplitListFiltered && details != null && details.Count > 0 && details[details.Count - 1] == element;
        }

        private ActivitiesPlugin.SplitsListFilterType SplitListFilterType
        {
            get
            {
                // Read from the page options on each access, so menu changes apply straight away.
                return ActivitiesPlugin.Instance.SplitsPageOptions.ListFilterType;
            }
        }

        private bool IsSplitListFiltered
        {
            get
            {
                // True only for manual laps filtered to active or rest; this is also when
                // RefreshListRowData appends the totals row.
                return SplitType == ActivitySplit.SplitTypes.CustomTime &&
                    (SplitListFilterType == ActivitiesPlugin.SplitsListFilterType.ActiveIntervals || SplitListFilterType == ActivitiesPlugin.SplitsListFilterType.RestIntervals);
            }
        }
        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        private DravoVanSoftware.Common.Visuals.Button btnSplitBy;
        private System.Windows.Forms.SplitContainer splitTableChart;
        private DravoVanSoftware.Common.Visuals.TreeList treeSplits;
        private DravoVanSoftware.Common.Visuals.Button btnRemoveSplit;
        private DravoVanSoftware.Common.Visuals.Button btnEditSplit;
        private DravoVanSoftware.Common.Visuals.Button btnRecalculate;
        private DravoVanSoftware.Common.Visuals.Button btnAddSplit;
        private System.Windows.Forms.ToolTip toolTip;
        private DravoVanSoftware.Common.Visuals.ActionBanner bannerChart;
        private DravoVanSoftware.SportTracks.UI.Controls.ActivitySplitsChart chart;
        private System.Windows.Forms.Panel panelChartTools;
        private DravoVanSoftware.Common.Visuals.Button btnMoreCharts;
        private DravoVanSoftware.Common.Visuals.Button btnSave;
        private DravoVanSoftware.Common.Visuals.Button btnCenter;
        private DravoVanSoftware.Common.Visuals.Button btnZoomOut;
        private DravoVanSoftware.Common.Visuals.Button btnZoomIn;
        private DravoVanSoftware.Common.Visuals.Button btnViewMaximize;
        private DravoVanSoftware.Common.Visuals.Panel panelPage;
        private DravoVanSoftware.Common.Visuals.Button btnZoneBands;
        private DravoVanSoftware.Common.Visuals.Button btnListFilter;
        private System.Windows.Forms.Label labelShow;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container, which holds the tooltip, along with the
            // control.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the designer layout: a horizontal split container with the split list and its
        /// buttons in the top panel and the chart banner, tool strip and chart in the bottom panel.
        /// The top panel is fixed when the control resizes, and the chart tool buttons start
        /// disabled until an activity is set.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnSplitBy = new DravoVanSoftware.Common.Visuals.Button();
            this.splitTableChart = new System.Windows.Forms.SplitContainer();
            this.labelShow = new System.Windows.Forms.Label();
            this.btnListFilter = new DravoVanSoftware.Common.Visuals.Button();
            this.btnRecalculate = new DravoVanSoftware.Common.Visuals.Button();
            this.btnAddSplit = new DravoVanSoftware.Common.Visuals.Button();
            this.treeSplits = new DravoVanSoftware.Common.Visuals.TreeList();
            this.btnEditSplit = new DravoVanSoftware.Common.Visuals.Button();
            this.btnRemoveSplit = new DravoVanSoftware.Common.Visuals.Button();
            this.panelPage = new DravoVanSoftware.Common.Visuals.Panel();
            this.bannerChart = new DravoVanSoftware.Common.Visuals.ActionBanner();
            this.btnViewMaximize = new DravoVanSoftware.Common.Visuals.Button();
            this.chart = new DravoVanSoftware.SportTracks.UI.Controls.ActivitySplitsChart();
            this.panelChartTools = new System.Windows.Forms.Panel();
            this.btnZoneBands = new DravoVanSoftware.Common.Visuals.Button();
            this.btnMoreCharts = new DravoVanSoftware.Common.Visuals.Button();
            this.btnSave = new DravoVanSoftware.Common.Visuals.Button();
            this.btnCenter = new DravoVanSoftware.Common.Visuals.Button();
            this.btnZoomOut = new DravoVanSoftware.Common.Visuals.Button();
            this.btnZoomIn = new DravoVanSoftware.Common.Visuals.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.splitTableChart.Panel1.SuspendLayout();
            this.splitTableChart.Panel2.SuspendLayout();
            this.splitTableChart.SuspendLayout();
            this.panelPage.SuspendLayout();
            this.bannerChart.SuspendLayout();
            this.panelChartTools.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnSplitBy
            // 
            this.btnSplitBy.BackColor = System.Drawing.Color.Transparent;
            this.btnSplitBy.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
            this.btnSplitBy.CenterImage = null;
            this.btnSplitBy.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSplitBy.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnSplitBy.HyperlinkStyle = true;
            this.btnSplitBy.ImageMargin = 2;
            this.btnSplitBy.LeftImage = null;
            this.btnSplitBy.Location = new System.Drawing.Point(88, 0);
            this.btnSplitBy.Name = "btnSplitBy";
            this.btnSplitBy.PushStyle = true;
            this.btnSplitBy.RightImage = Properties.Resources.Image_16_MenuCascadeArrowRight;
            this.btnSplitBy.Size = new System.Drawing.Size(110, 20);
            this.btnSplitBy.TabIndex = 0;
            this.btnSplitBy.Text = "Recorded laps";
            this.btnSplitBy.TextAlign = System.Drawing.StringAlignment.Near;
            this.btnSplitBy.TextLeftMargin = 2;
            this.btnSplitBy.TextRightMargin = 2;
            // 
            // splitTableChart
            // 
            this.splitTableChart.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.splitTableChart.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitTableChart.Location = new System.Drawing.Point(0, 0);
            this.splitTableChart.Name = "splitTableChart";
            this.splitTableChart.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitTableChart.Panel1
            // 
            this.splitTableChart.Panel1.Controls.Add(this.labelShow);
            this.splitTableChart.Panel1.Controls.Add(this.btnListFilter);
            this.splitTableChart.Panel1.Controls.Add(this.btnRecalculate);
            this.splitTableChart.Panel1.Controls.Add(this.btnAddSplit);
            this.splitTableChart.Panel1.Controls.Add(this.treeSplits);
            this.splitTableChart.Panel1.Controls.Add(this.btnEditSplit);
            this.splitTableChart.Panel1.Controls.Add(this.btnSplitBy);
            this.splitTableChart.Panel1.Controls.Add(this.btnRemoveSplit);
            this.splitTableChart.Panel1MinSize = 50;
            // 
            // splitTableChart.Panel2
            // 
            this.splitTableChart.Panel2.Controls.Add(this.panelPage);
            this.splitTableChart.Size = new System.Drawing.Size(400, 279);
            this.splitTableChart.SplitterDistance = 99;
            this.splitTableChart.SplitterWidth = 3;
            this.splitTableChart.TabIndex = 12;
            // 
            // labelShow
            // 
            this.labelShow.AutoSize = true;
            this.labelShow.Location = new System.Drawing.Point(0, 3);
            this.labelShow.Name = "labelShow";
            this.labelShow.Size = new System.Drawing.Size(37, 13);
            this.labelShow.TabIndex = 5;
            this.labelShow.Text = "Show:";
            // 
            // btnListFilter
            // 
            this.btnListFilter.BackColor = System.Drawing.Color.Transparent;
            this.btnListFilter.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
            this.btnListFilter.CenterImage = null;
            this.btnListFilter.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnListFilter.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnListFilter.HyperlinkStyle = true;
            this.btnListFilter.ImageMargin = 2;
            this.btnListFilter.LeftImage = Properties.Resources.Image_16_Interval_Active;
            this.btnListFilter.Location = new System.Drawing.Point(204, 1);
            this.btnListFilter.Name = "btnListFilter";
            this.btnListFilter.PushStyle = true;
            this.btnListFilter.RightImage = Properties.Resources.Image_16_MenuCascadeArrowRight;
            this.btnListFilter.Size = new System.Drawing.Size(89, 20);
            this.btnListFilter.TabIndex = 1;
            this.btnListFilter.Text = "Active";
            this.btnListFilter.TextAlign = System.Drawing.StringAlignment.Near;
            this.btnListFilter.TextLeftMargin = 2;
            this.btnListFilter.TextRightMargin = 2;
            // 
            // btnRecalculate
            // 
            this.btnRecalculate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRecalculate.BackColor = System.Drawing.Color.Transparent;
            this.btnRecalculate.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
            this.btnRecalculate.CenterImage = null;
            this.btnRecalculate.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnRecalculate.HyperlinkStyle = false;
            this.btnRecalculate.ImageMargin = 2;
            this.btnRecalculate.LeftImage = null;
            this.btnRecalculate.Location = new System.Drawing.Point(311, 0);
            this.btnRecalculate.Name = "btnRecalculate";
            this.btnRecalculate.PushStyle = true;
            this.btnRecalculate.RightImage = null;
            this.btnRecalculate.Size = new System.Drawing.Size(21, 21);
            this.btnRecalculate.TabIndex = 1;
            this.btnRecalculate.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnRecalculate.TextLeftMargin = 2;
            this.btnRecalculate.TextRightMargin = 2;
            // 
            // btnAddSplit
            // 
            this.btnAddSplit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAddSplit.BackColor = System.Drawing.Color.Transparent;
            this.btnAddSplit.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
            this.btnAddSplit.CenterImage = null;
            this.btnAddSplit.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnAddSplit.HyperlinkStyle = false;
            this.btnAddSplit.ImageMargin = 2;
            this.btnAddSplit.LeftImage = null;
            this.btnAddSplit.Location = new System.Drawing.Point(334, 0);
            this.btnAddSplit.Name = "btnAddSplit";
            this.btnAddSplit.PushStyle = true;
            this.btnAddSplit.RightImage = null;
            this.btnAddSplit.Size = new System.Drawing.Size(21, 21);
            this.btnAddSplit.TabIndex = 1;
            this.btnAddSplit.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnAddSplit.TextLeftMargin = 2;
            this.btnAddSplit.TextRightMargin = 2;
            // 
            // treeSplits
            // 
            this.treeSplits.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.treeSplits.BackColor = System.Drawing.Color.Transparent;
            this.treeSplits.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.SmallRoundShadow;
            this.treeSplits.CheckBoxes = false;
            this.treeSplits.DefaultIndent = 15;
            this.treeSplits.DefaultRowHeight = -1;
            this.treeSplits.HeaderRowHeight = 21;
            this.treeSplits.Location = new System.Drawing.Point(0, 23);
            this.treeSplits.MultiSelect = false;
            this.treeSplits.Name = "treeSplits";
            this.treeSplits.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.Auto;
            this.treeSplits.NumLockedColumns = 0;
            this.treeSplits.RowAlternatingColors = true;
            this.treeSplits.RowHotlightColor = System.Drawing.Color.FromArgb(200, 51, 94, 168);
            this.treeSplits.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
            this.treeSplits.RowHotlightMouse = false;
            this.treeSplits.RowSelectedColor = System.Drawing.SystemColors.Highlight;
            this.treeSplits.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
            this.treeSplits.RowSeparatorLines = true;
            this.treeSplits.ShowLines = false;
            this.treeSplits.ShowPlusMinus = false;
            this.treeSplits.Size = new System.Drawing.Size(400, 76);
            this.treeSplits.TabIndex = 4;
            // 
            // btnEditSplit
            // 
            this.btnEditSplit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnEditSplit.BackColor = System.Drawing.Color.Transparent;
            this.btnEditSplit.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
            this.btnEditSplit.CenterImage = null;
            this.btnEditSplit.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnEditSplit.HyperlinkStyle = false;
            this.btnEditSplit.ImageMargin = 2;
            this.btnEditSplit.LeftImage = null;
            this.btnEditSplit.Location = new System.Drawing.Point(357, 0);
            this.btnEditSplit.Name = "btnEditSplit";
            this.btnEditSplit.PushStyle = true;
            this.btnEditSplit.RightImage = null;
            this.btnEditSplit.Size = new System.Drawing.Size(21, 21);
            this.btnEditSplit.TabIndex = 2;
            this.btnEditSplit.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnEditSplit.TextLeftMargin = 2;
            this.btnEditSplit.TextRightMargin = 2;
            // 
            // btnRemoveSplit
            // 
            this.btnRemoveSplit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRemoveSplit.BackColor = System.Drawing.Color.Transparent;
            this.btnRemoveSplit.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
            this.btnRemoveSplit.CenterImage = null;
            this.btnRemoveSplit.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnRemoveSplit.HyperlinkStyle = false;
            this.btnRemoveSplit.ImageMargin = 2;
            this.btnRemoveSplit.LeftImage = null;
            this.btnRemoveSplit.Location = new System.Drawing.Point(380, 0);
            this.btnRemoveSplit.Name = "btnRemoveSplit";
            this.btnRemoveSplit.PushStyle = true;
            this.btnRemoveSplit.RightImage = null;
            this.btnRemoveSplit.Size = new System.Drawing.Size(21, 21);
            this.btnRemoveSplit.TabIndex = 3;
            this.btnRemoveSplit.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnRemoveSplit.TextLeftMargin = 2;
            this.btnRemoveSplit.TextRightMargin = 2;
            // 
            // panelPage
            // 
            this.panelPage.BackColor = System.Drawing.Color.Transparent;
            this.panelPage.BorderColor = System.Drawing.Color.Gray;
            this.panelPage.Controls.Add(this.bannerChart);
            this.panelPage.Controls.Add(this.chart);
            this.panelPage.Controls.Add(this.panelChartTools);
            this.panelPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPage.HeadingBackColor = System.Drawing.Color.LightBlue;
            this.panelPage.HeadingFont = null;
            this.panelPage.HeadingLeftMargin = 0;
            this.panelPage.HeadingText = null;
            this.panelPage.HeadingTextColor = System.Drawing.Color.Black;
            this.panelPage.HeadingTopMargin = 3;
            this.panelPage.Location = new System.Drawing.Point(0, 0);
            this.panelPage.Name = "panelPage";
            this.panelPage.Size = new System.Drawing.Size(400, 177);
            this.panelPage.TabIndex = 8;
            // 
            // bannerChart
            // 
            this.bannerChart.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.bannerChart.BackColor = System.Drawing.Color.Transparent;
            this.bannerChart.Controls.Add(this.btnViewMaximize);
            this.bannerChart.HasMenuButton = true;
            this.bannerChart.Location = new System.Drawing.Point(0, 0);
            this.bannerChart.Name = "bannerChart";
            this.bannerChart.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.bannerChart.Size = new System.Drawing.Size(400, 22);
            this.bannerChart.Style = DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle.Header2;
            this.bannerChart.TabIndex = 5;
            this.bannerChart.Text = "Chart";
            this.bannerChart.UseStyleFont = true;
            // 
            // btnViewMaximize
            // 
            this.btnViewMaximize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnViewMaximize.BackColor = System.Drawing.Color.Transparent;
            this.btnViewMaximize.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
            this.btnViewMaximize.CenterImage = Properties.Resources.Image_16_View_2Pane_LowerHalf;
            this.btnViewMaximize.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnViewMaximize.HyperlinkStyle = false;
            this.btnViewMaximize.ImageMargin = 2;
            this.btnViewMaximize.LeftImage = null;
            this.btnViewMaximize.Location = new System.Drawing.Point(353, 1);
            this.btnViewMaximize.Name = "btnViewMaximize";
            this.btnViewMaximize.PushStyle = true;
            this.btnViewMaximize.RightImage = null;
            this.btnViewMaximize.Size = new System.Drawing.Size(21, 21);
            this.btnViewMaximize.TabIndex = 13;
            this.btnViewMaximize.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnViewMaximize.TextLeftMargin = 2;
            this.btnViewMaximize.TextRightMargin = 2;
            // 
            // chart
            // 
            this.chart.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.chart.CanSelectMoreCharts = true;
            this.chart.Location = new System.Drawing.Point(2, 47);
            this.chart.Name = "chart";
            this.chart.Size = new System.Drawing.Size(395, 127);
            this.chart.TabIndex = 6;
            // 
            // panelChartTools
            // 
            this.panelChartTools.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panelChartTools.Controls.Add(this.btnZoneBands);
            this.panelChartTools.Controls.Add(this.btnMoreCharts);
            this.panelChartTools.Controls.Add(this.btnSave);
            this.panelChartTools.Controls.Add(this.btnCenter);
            this.panelChartTools.Controls.Add(this.btnZoomOut);
            this.panelChartTools.Controls.Add(this.btnZoomIn);
            this.panelChartTools.Location = new System.Drawing.Point(0, 23);
            this.panelChartTools.Name = "panelChartTools";
            this.panelChartTools.Size = new System.Drawing.Size(400, 23);
            this.panelChartTools.TabIndex = 7;
            // 
            // btnZoneBands
            // 
            this.btnZoneBands.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnZoneBands.BackColor = System.Drawing.Color.Transparent;
            this.btnZoneBands.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
            this.btnZoneBands.CenterImage = Properties.Resources.Image_16_ChartZoneBand;
            this.btnZoneBands.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnZoneBands.HyperlinkStyle = false;
            this.btnZoneBands.ImageMargin = 2;
            this.btnZoneBands.LeftImage = null;
            this.btnZoneBands.Location = new System.Drawing.Point(249, 1);
            this.btnZoneBands.Name = "btnZoneBands";
            this.btnZoneBands.PushStyle = true;
            this.btnZoneBands.RightImage = null;
            this.btnZoneBands.Size = new System.Drawing.Size(21, 21);
            this.btnZoneBands.TabIndex = 29;
            this.btnZoneBands.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnZoneBands.TextLeftMargin = 2;
            this.btnZoneBands.TextRightMargin = 2;
            // 
            // btnMoreCharts
            // 
            this.btnMoreCharts.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMoreCharts.BackColor = System.Drawing.Color.Transparent;
            this.btnMoreCharts.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
            this.btnMoreCharts.CenterImage = Properties.Resources.Image_16_Chart;
            this.btnMoreCharts.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnMoreCharts.Enabled = false;
            this.btnMoreCharts.HyperlinkStyle = false;
            this.btnMoreCharts.ImageMargin = 2;
            this.btnMoreCharts.LeftImage = null;
            this.btnMoreCharts.Location = new System.Drawing.Point(276, 1);
            this.btnMoreCharts.Name = "btnMoreCharts";
            this.btnMoreCharts.PushStyle = true;
            this.btnMoreCharts.RightImage = null;
            this.btnMoreCharts.Size = new System.Drawing.Size(21, 21);
            this.btnMoreCharts.TabIndex = 25;
            this.btnMoreCharts.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnMoreCharts.TextLeftMargin = 2;
            this.btnMoreCharts.TextRightMargin = 2;
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSave.BackColor = System.Drawing.Color.Transparent;
            this.btnSave.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
            this.btnSave.CenterImage = null;
            this.btnSave.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnSave.Enabled = false;
            this.btnSave.HyperlinkStyle = false;
            this.btnSave.ImageMargin = 2;
            this.btnSave.LeftImage = null;
            this.btnSave.Location = new System.Drawing.Point(303, 1);
            this.btnSave.Name = "btnSave";
            this.btnSave.PushStyle = true;
            this.btnSave.RightImage = null;
            this.btnSave.Size = new System.Drawing.Size(21, 21);
            this.btnSave.TabIndex = 24;
            this.btnSave.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnSave.TextLeftMargin = 2;
            this.btnSave.TextRightMargin = 2;
            // 
            // btnCenter
            // 
            this.btnCenter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCenter.BackColor = System.Drawing.Color.Transparent;
            this.btnCenter.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
            this.btnCenter.CenterImage = Properties.Resources.Image_16_CenterChart;
            this.btnCenter.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnCenter.Enabled = false;
            this.btnCenter.HyperlinkStyle = false;
            this.btnCenter.ImageMargin = 2;
            this.btnCenter.LeftImage = null;
            this.btnCenter.Location = new System.Drawing.Point(330, 1);
            this.btnCenter.Name = "btnCenter";
            this.btnCenter.PushStyle = true;
            this.btnCenter.RightImage = null;
            this.btnCenter.Size = new System.Drawing.Size(21, 21);
            this.btnCenter.TabIndex = 25;
            this.btnCenter.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnCenter.TextLeftMargin = 2;
            this.btnCenter.TextRightMargin = 2;
            // 
            // btnZoomOut
            // 
            this.btnZoomOut.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnZoomOut.BackColor = System.Drawing.Color.Transparent;
            this.btnZoomOut.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
            this.btnZoomOut.CenterImage = Properties.Resources.Image_16_ZoomOut;
            this.btnZoomOut.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnZoomOut.Enabled = false;
            this.btnZoomOut.HyperlinkStyle = false;
            this.btnZoomOut.ImageMargin = 2;
            this.btnZoomOut.LeftImage = null;
            this.btnZoomOut.Location = new System.Drawing.Point(354, 1);
            this.btnZoomOut.Name = "btnZoomOut";
            this.btnZoomOut.PushStyle = true;
            this.btnZoomOut.RightImage = null;
            this.btnZoomOut.Size = new System.Drawing.Size(21, 21);
            this.btnZoomOut.TabIndex = 26;
            this.btnZoomOut.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnZoomOut.TextLeftMargin = 2;
            this.btnZoomOut.TextRightMargin = 2;
            // 
            // btnZoomIn
            // 
            this.btnZoomIn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnZoomIn.BackColor = System.Drawing.Color.Transparent;
            this.btnZoomIn.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
            this.btnZoomIn.CenterImage = Properties.Resources.Image_16_ZoomIn;
            this.btnZoomIn.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnZoomIn.Enabled = false;
            this.btnZoomIn.HyperlinkStyle = false;
            this.btnZoomIn.ImageMargin = 2;
            this.btnZoomIn.LeftImage = null;
            this.btnZoomIn.Location = new System.Drawing.Point(377, 1);
            this.btnZoomIn.Name = "btnZoomIn";
            this.btnZoomIn.PushStyle = true;
            this.btnZoomIn.RightImage = null;
            this.btnZoomIn.Size = new System.Drawing.Size(21, 21);
            this.btnZoomIn.TabIndex = 27;
            this.btnZoomIn.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnZoomIn.TextLeftMargin = 2;
            this.btnZoomIn.TextRightMargin = 2;
            // 
            // ActivityPage_Splits
            // 
            this.Controls.Add(this.splitTableChart);
            this.MinimumSize = new System.Drawing.Size(392, 100);
            this.Name = "ActivityPage_Splits";
            this.Size = new System.Drawing.Size(400, 279);
            this.splitTableChart.Panel1.ResumeLayout(false);
            this.splitTableChart.Panel1.PerformLayout();
            this.splitTableChart.Panel2.ResumeLayout(false);
            this.splitTableChart.ResumeLayout(false);
            this.panelPage.ResumeLayout(false);
            this.bannerChart.ResumeLayout(false);
            this.panelChartTools.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region LabelProvider / RowRenderer classes for the split list

        /// <summary>
        /// Labels the tree rows.
        /// </summary>
        private class ActivitySplitsLabelProvider : TreeList.DefaultLabelProvider
        {
            /// <summary>
            /// Set through the Activity property; units, speeds and cached info are read from it,
            /// so it must be set before rows are shown.
            /// </summary>
            IActivity activity;
            /// <summary>
            /// Back reference used to read the filter state and to call the same-type totals
            /// helpers.
            /// </summary>
            ActivityPage_Splits page;

            public ActivitySplitsLabelProvider(ActivityPage_Splits page)
            {
                this.page = page;
            }

            /// <summary>
            /// Returns the cell text for one lap and column. In filtered views, end elapsed, end
            /// distance, accumulated speed, speed change and speed versus average are computed over
            /// laps of the same kind only, so active and rest totals do not mix. Elements that are
            /// not laps get empty text, and unknown column ids fall back to the base provider.
            /// </summary>
            public override string GetText(object element, DravoVanSoftware.Common.Visuals.TreeList.Column column)
            {
                // This tree should only have splits in it, other nodes get no text
                if (element is LapDetailInfo)
                {
                    // Get the split
                    LapDetailInfo lapDetail = (LapDetailInfo)element;

                    // Handle the various possible columns
                    if (column.Id == ColumnIds.StartTime)
                    {
                        // Moment within the day that the interval started
                        if (lapDetail.StartTime == DateTime.MinValue)
                        {
                            // DateTime.MinValue marks an unset start; the cell is left blank
                            // rather than showing a far-past time.
                            return "";
                        }
                        return lapDetail.StartTime.ToLocalTime().ToShortTimeString();
                    }
                    else if (column.Id == ColumnIds.EndElapsed)
                    {
                        // Amount of time into the activity that the interval ended
                        ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                        // The reference time picks the time format for every row, so all rows in a
                        // column share one width. It is the larger of the activity time, or the
                        // filtered total, and the end of the last recorded lap: an activity of 55
                        // minutes whose last lap ends at 1:02 uses the hour format.
                        TimeSpan totalTime = info.Time;
                        TimeSpan endTime = lapDetail.EndElapsed;
                        if (info.RecordedLapDetailInfo.Count > 0)
                        {
                            TimeSpan timeBased = info.RecordedLapDetailInfo[info.RecordedLapDetailInfo.Count - 1].EndElapsed;
                            if (page.IsSplitListFiltered)
                            {
                                if (page.SplitListFilterType == ActivitiesPlugin.SplitsListFilterType.ActiveIntervals)
                                {
                                    totalTime = info.ActiveLapsTotalDetail.LapElapsed;
                                }
                                else if (page.SplitListFilterType == ActivitiesPlugin.SplitsListFilterType.RestIntervals)
                                {
                                    totalTime = info.RestLapsTotalDetail.LapElapsed;
                                }
                                endTime = page.EndElapsedThisType(lapDetail);
                            }
                            if (timeBased > totalTime)
                            {
                                totalTime = timeBased;
                            }
                        }
                        // Ten hours or more uses a two-digit hour field, one hour or more a
                        // one-digit hour, and shorter totals leave the hour out.
                        if (totalTime.TotalHours >= 10)
                        {
                            return DravoVanSoftware.Common.Data.Measurement.Time.ToString(endTime, "00:0:00");
                        }
                        else if (totalTime.TotalHours >= 1)
                        {
                            return DravoVanSoftware.Common.Data.Measurement.Time.ToString(endTime, "0:0:00");
                        }
                        return DravoVanSoftware.Common.Data.Measurement.Time.ToString(endTime, ":0:00");
                    }
                    else if (column.Id == ColumnIds.EndDistanceMeters)
                    {
                        // Distance after this interval
                        float meters = lapDetail.EndDistanceMeters;
                        if (page.IsSplitListFiltered)
                        {
                            meters = page.EndDistanceMetersThisType(lapDetail);
                        }
                        // Distances are formatted in the split's own units; see DistanceUnits.
                        return DistanceText(meters);
                    }
                    else if (column.Id == ColumnIds.EndTime)
                    {
                        // Moment within the day that the interval ended
                        if (lapDetail.EndTime == DateTime.MinValue)
                        {
                            return "";
                        }
                        return lapDetail.EndTime.ToLocalTime().ToShortTimeString();
                    }
                    else if (column.Id == ColumnIds.LapElapsed)
                    {
                        // Duration of this interval
                        return DravoVanSoftware.Common.Data.Measurement.Time.ToString(lapDetail.LapElapsed);
                    }
                    else if (column.Id == ColumnIds.LapDistanceMeters)
                    {
                        // Distance of this interval
                        return DistanceText(lapDetail.LapDistanceMeters);
                    }
                    else if (column.Id == ColumnIds.SplitSpeed)
                    {
                        // Speed for this interval
                        return TextUtils.ToSpeedText(lapDetail.LapDistanceMeters, lapDetail.LapElapsed, activity.Category.SpeedUnits, new Length(1, DistanceUnits));
                    }
                    else if (column.Id == ColumnIds.AccumulatedSpeed)
                    {
                        // Speed from the beginning of the activity to the end of this interval
                        float meters = lapDetail.EndDistanceMeters;
                        if (page.IsSplitListFiltered)
                        {
                            meters = page.EndDistanceMetersThisType(lapDetail);
                        }
                        TimeSpan elapsed = lapDetail.EndElapsed;
                        if (page.IsSplitListFiltered)
                        {
                            elapsed = page.EndElapsedThisType(lapDetail);
                        }
                        return TextUtils.ToSpeedText(meters, elapsed, activity.Category.SpeedUnits, new Length(1, DistanceUnits));
                    }
                    else if (column.Id == ColumnIds.SpeedChangeLast)
                    {
                        // % change in speed from one interval to the next
                        LapDetailInfo prior = lapDetail.PriorLap;
                        // In a filtered view the comparison skips back to the previous lap of the
                        // same kind, so an active lap is compared with the previous active lap.
                        if (page.IsSplitListFiltered)
                        {
                            while (prior != null && prior.Rest != lapDetail.Rest)
                            {
                                // The intervals are filtered by active or rest, so compare with the previous lap of the same type
                                prior = prior.PriorLap;
                            }
                        }
                        if (prior != null)
                        {
                            TimeSpan priorLapElapsed = prior.LapElapsed;
                            // Both durations must be positive, otherwise the cell is blank instead
                            // of dividing by zero.
                            if (priorLapElapsed.TotalSeconds > 0)
                            {
                                TimeSpan lapElapsed = lapDetail.LapElapsed;
                                if (lapElapsed.TotalSeconds > 0)
                                {
                                    // Separate speed text for positive and negative percentages
                                    double lapDetailSpeed = lapDetail.LapDistanceMeters / lapDetail.LapElapsed.TotalSeconds;
                                    // Speeds are in meters per second; ToSpeedChangeText formats
                                    // the change from the prior speed to this one.
                                    double priorLapSpeed = prior.LapDistanceMeters / prior.LapElapsed.TotalSeconds;
                                    return TextUtils.ToSpeedChangeText(priorLapSpeed, lapDetailSpeed, activity.Category.SpeedUnits, new Length(1, DistanceUnits), 2);
                                }
                            }
                        }
                        return "";
                    }
                    else if (column.Id == ColumnIds.SpeedVsAverage)
                    {
                        // Split speed vs activity average speed percent
                        if (page.IsActiveRestTotalsRow(element))
                        {
                            return "";
                        }

                        ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                        double seconds = info.Time.TotalSeconds;
                        float meters = (float)info.DistanceMeters;
                        if (page.IsSplitListFiltered)
                        {
                            if (page.SplitListFilterType == ActivitiesPlugin.SplitsListFilterType.ActiveIntervals)
                            {
                                seconds = info.ActiveLapsTotalDetail.LapElapsed.TotalSeconds;
                                meters = info.ActiveLapsTotalDetail.LapDistanceMeters;
                            }
                            else if (page.SplitListFilterType == ActivitiesPlugin.SplitsListFilterType.RestIntervals)
                            {
                                seconds = info.RestLapsTotalDetail.LapElapsed.TotalSeconds;
                                meters = info.RestLapsTotalDetail.LapDistanceMeters;
                            }
                        }
                        // With no total time, or a lap of zero duration, the cell is blank.
                        if (seconds > 0)
                        {
                            if (lapDetail.LapElapsed.TotalSeconds > 0)
                            {
                                double lapDetailSpeed = lapDetail.LapDistanceMeters / lapDetail.LapElapsed.TotalSeconds;
                                double averageSpeed = meters / seconds;
                                return TextUtils.ToSpeedChangeText(averageSpeed, lapDetailSpeed, activity.Category.SpeedUnits, new Length(1, DistanceUnits), 2);
                            }
                        }
                        return "";
                    }
                    else if (column.Id == ColumnIds.ElevationChange)
                    {
                        // Gain/loss in elevation
                        if (!float.IsNaN(lapDetail.ElevationChangeMeters))
                        {
                            // The value is converted from meters to the category's elevation
                            // units; a plus sign marks gains, negatives keep their own sign, and
                            // NaN means no elevation data and shows a blank.
                            double elev = Length.Convert((double)lapDetail.ElevationChangeMeters, Length.Units.Meter, activity.Category.ElevationUnits);
                            if (elev > 0) return "+" + Length.ToString(elev, activity.Category.ElevationUnits, "N0");
                            return Length.ToString(elev, activity.Category.ElevationUnits, "N0");
                        }
                        return "";
                    }
                    else if (column.Id == ColumnIds.StartingHeartRate)
                    {
                        // Heart rate at the beginning of the lap
                        return HeartRatePercent.ToHeartRateText(lapDetail.StartingHeartRatePerMinute, LogbookAthlete, HeartRatePercentType, false, true);
                    }
                    else if (column.Id == ColumnIds.EndingHeartRate)
                    {
                        // Heart rate at end of lap
                        return HeartRatePercent.ToHeartRateText(lapDetail.EndingHeartRatePerMinute, LogbookAthlete, HeartRatePercentType, false, true);
                    }
                    else if (column.Id == ColumnIds.AverageHeartRate)
                    {
                        // Average HR
                        return HeartRatePercent.ToHeartRateText(lapDetail.AverageHeartRatePerMinute, LogbookAthlete, HeartRatePercentType, false, true);
                    }
                    else if (column.Id == ColumnIds.MaximumHeartRate)
                    {
                        // Max HR
                        return HeartRatePercent.ToHeartRateText(lapDetail.MaximumHeartRatePerMinute, LogbookAthlete, HeartRatePercentType, false, true);
                    }
                    else if (column.Id == ColumnIds.AverageCadence)
                    {
                        // Cadence
                        return BlankNaNText(lapDetail.AverageCadencePerMinute, "0.0");
                    }
                    else if (column.Id == ColumnIds.MaximumCadence)
                    {
                        // Max Cadence
                        return BlankNaNText(lapDetail.MaximumCadencePerMinute, "0.0");
                    }
                    else if (column.Id == ColumnIds.AveragePower)
                    {
                        // Power
                        return BlankNaNText(lapDetail.AveragePowerWatts, "0.0");
                    }
                    else if (column.Id == ColumnIds.MaximumPower)
                    {
                        // Max Power
                        return BlankNaNText(lapDetail.MaximumPowerWatts, "0.0");
                    }
                    else if (column.Id == ColumnIds.Notes)
                    {
                        // Notes
                        return lapDetail.Notes;
                    }
                    else if (column.Id == ColumnIds.LapNumber)
                    {
                        // The totals row has no lap number of its own.
                        if (page.IsActiveRestTotalsRow(element))
                        {
                            return "";
                        }
                        return lapDetail.LapNumber.ToString();
                    }

                    return base.GetText(element, column);
                }

                return "";
            }

            /// <summary>
            /// Set the activity being displayed.
            /// </summary>
            public IActivity Activity
            {
                // Called from the page's Activity setter before the rows are reloaded.
                set
                {
                    activity = value;
                }
            }

            /// <summary>
            /// Format the given distance with the current units (yards for splits of a mile)
            /// </summary>
            private String DistanceText(double meters)
            {
                if (activity != null)
                {
                    Length.Units units = DistanceUnits;
                    return Length.ToString(Length.Convert(meters, Length.Units.Meter, units), units, "N" + Length.DefaultDecimalPrecision(units));
                }
                return "";
            }

            /// <summary>
            /// Shared by cadence and power: blank for NaN, otherwise formatted with the given
            /// pattern.
            /// </summary>
            private String BlankNaNText(float value, String format)
            {
                if (float.IsNaN(value))
                {
                    return "";
                }
                return value.ToString(format);
            }

            /// <summary>
            /// The distance units to use when displaying the split value.  This method
            /// can only be used when an activity is selected.  If the SplitType is CustomDistance
            /// and there is no selected activity, the distance units of SelectedCategoryFilter will be used (This is Activity List).
            /// </summary>
            private Length.Units DistanceUnits
            {
                // Normally taken from the split type and the activity. CustomDistance without an
                // activity falls back to the selected category filter's units.
                get
                {
                    if (SplitType == ActivitySplit.SplitTypes.CustomDistance && activity == null)
                    {
                        return Plugin.Activities.ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter.DistanceUnits;
                    }
                    return ActivitySplit.DistanceUnits(SplitType, activity);
                }
            }

            /// <summary>
            /// The system preferences are cast to the concrete SystemPreferences type to reach the
            /// analysis settings, which are read on each call so a changed preference applies at
            /// the next repaint.
            /// </summary>
            private static HeartRatePercent.PercentTypes HeartRatePercentType
            {
                get
                {
                    SystemPreferences preferences = (SystemPreferences)Plugin.Activities.ActivitiesPlugin.Instance.Application.SystemPreferences;
                    return (HeartRatePercent.PercentTypes)preferences.AnalysisSettings.HeartRatePercentType;
                }
            }

            /// <summary>
            /// Null when no logbook is open; heart rate text is then formatted without athlete
            /// data.
            /// </summary>
            private static IAthlete LogbookAthlete
            {
                get
                {
                    if (Plugin.Activities.ActivitiesPlugin.Instance.Application.Logbook != null)
                    {
                        return Plugin.Activities.ActivitiesPlugin.Instance.Application.Logbook.Athlete;
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Renders the tree rows.
        /// </summary>
        private class ActivitySplitsRowDataRenderer : DravoVanSoftware.Common.Visuals.TreeList.DefaultRowDataRenderer
        {
            /// <summary>
            /// Back reference used to recognize the totals row.
            /// </summary>
            ActivityPage_Splits page;

            /// <summary>
            /// The base renderer is bound to the page's tree, so the tree must already exist, which
            /// the page constructor ensures by calling InitializeComponent before creating this
            /// renderer.
            /// </summary>
            public ActivitySplitsRowDataRenderer(ActivityPage_Splits page) : base(page.treeSplits)
            {
                this.page = page;
            }

            /// <summary>
            /// Show the rest and active rows appear different
            /// </summary>
            override protected RowDecoration GetRowDecoration(object element)
            {
                // Only the trailing active or rest totals row is highlighted; every other row is
                // drawn normally.
                if (page.IsActiveRestTotalsRow(element))
                {
                    return RowDecoration.Highlight;
                }
                return RowDecoration.None;
            }

            /// <summary>
            /// Show the rest and active rows appear different
            /// </summary>
            override protected System.Drawing.FontStyle GetCellFontStyle(object element, DravoVanSoftware.Common.Visuals.TreeList.Column column)
            {
                // The totals row is drawn in bold; other cells keep the base renderer's font
                // style.
                if (page.IsActiveRestTotalsRow(element))
                {
                    return FontStyle.Bold;
                }
                return base.GetCellFontStyle(element, column);
            }

        }
        #endregion
    }
}
