/*
 * Shows the activities an equipment item was used with as a sortable list above a chart of that
 * use, and keeps the list selection and the chart's selected date in step. Setting EquipmentItem
 * calls RefreshPage, which rebuilds the rows, passes the item and the selected row's date to the
 * chart, and updates the banner and toolbar buttons. Column layout, sort column and direction,
 * splitter height, chart type and chart-tool visibility are read from the plugin's history-page
 * preferences and written back when the user changes them. Selecting a row sends its local start
 * time to the chart. Picking a chart date selects the latest activity that starts before it, and
 * bIgnoreCtrlChange stops that selection from being sent back to the chart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data;

namespace DravoVanSoftware.SportTracks.UI.Views.Equipment
{
    /// <summary>
    /// Implements the equipment detail page interfaces so the host can get the control from
    /// CreatePageControl and push item, theme and culture changes into it.
    /// </summary>
    internal class EquipmentPage_History : UserControl, IEquipmentDetailPage, IDialogPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Wiring order matters: InitializeComponent must create the controls first, and the
        /// content, label and row renderers are set before columns are configured. RefreshPage runs
        /// last, while equipmentItem is still null, so the list starts empty and the chart buttons
        /// disabled.
        /// </summary>
        public EquipmentPage_History()
        {
            InitializeComponent();

            btnSave.CenterImage = Common.Visuals.CommonResources.Images.Save16;

            // Monitor when system preferences change, e.g. speed or distance units
            Plugin.Equipment.EquipmentPlugin.Instance.Application.SystemPreferences.PropertyChanged += new PropertyChangedEventHandler(SystemPreferences_PropertyChanged);

            // Set up the list configuration
            treeHistory.ContentProvider = new UI.Content.GroupedItemContentProvider<IActivity>();
            treeHistory.LabelProvider = new Content.ActivitiesLabelProvider();
            // The custom renderer decides the bottom-corner decoration, taking into account the
            // totals row that RefreshHistoryListRowData appends.
            treeHistory.RowDataRenderer = new EquipmentPage_History.HistoryListRowDataRenderer(treeHistory);
            // Column ids, widths and the locked-column count come from the stored history list
            // preferences.
            ConfigureTreeColumns(Plugin.Equipment.EquipmentPlugin.Instance.Preferences.EquipmentView.HistoryPage.List.Columns,
                Plugin.Equipment.EquipmentPlugin.Instance.Preferences.EquipmentView.HistoryPage.List.NumLockedColumns);
            treeHistory.ColumnClicked += new TreeList.ColumnEventHandler(treeHistory_ColumnClicked);
            treeHistory.ColumnResized += new TreeList.ColumnEventHandler(treeHistory_ColumnResized);
            treeHistory.SelectedChanged += new EventHandler(treeHistory_SelectedChanged);

            splitContainerMain.SplitterMoved += new SplitterEventHandler(splitContainerMain_SplitterMoved);
            panelChartTools.Paint += new PaintEventHandler(panelChartTools_Paint);

            // Initialize the chart
            chart.Type = (UI.Controls.EquipmentUseChart.ChartType)Enum.Parse(typeof(UI.Controls.EquipmentUseChart.ChartType), Plugin.Equipment.EquipmentPlugin.Instance.Preferences.EquipmentView.HistoryPage.ChartType.Id);
            chart.SelectedDatesChanged += new UI.Controls.EquipmentUseChart.SelectedDatesChangedHandler(chart_SelectedDatesChanged);
            btnSave.Click += new EventHandler(btnSave_Click);
            btnCenter.Click += new System.EventHandler(btnCenter_Click);
            btnZoomIn.Click += new EventHandler(btnZoomIn_Click);
            btnZoomOut.Click += new EventHandler(btnZoomOut_Click);

            bannerChart.MenuClicked += new EventHandler(bannerChart_MenuClicked);

            // The control is enlarged before the stored list height is applied to the splitter,
            // and PerformLayout then lays out the children with the new sizes.
            this.Size = new System.Drawing.Size(1600, 1280);
            splitContainerMain.SplitterDistance = Plugin.Equipment.EquipmentPlugin.Instance.Preferences.EquipmentView.HistoryPage.List.Height;
            this.PerformLayout();

            RefreshPage();
        }

        #region IEquipmentDetailPage Members

        public string PageName
        {
            get
            {
                return Properties.Resources.UI_Views_Equipment_EquipmentPage_History_Title;
            }
        }

        /// <summary>
        /// No status object is reported for this page.
        /// </summary>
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
        /// Always agrees to be hidden.
        /// </summary>
        public bool HidePage()
        {
            return true;
        }

        public System.Windows.Forms.Control CreatePageControl()
        {
            return this;
        }

        /// <summary>
        /// The bookmark is not used. The rows are rebuilt between BeginUpdate and EndUpdate so the
        /// tree updates once, and the finally block ends the update even if rebuilding throws.
        /// </summary>
        public void ShowPage(string bookmark)
        {
            try
            {
                treeHistory.BeginUpdate();
                RefreshHistoryListRowData();
            }
            finally
            {
                treeHistory.EndUpdate();
            }
        }

        /// <summary>
        /// The theme is kept for controls built later: the list settings dialog, the context menus
        /// and the chart-tools border line.
        /// </summary>
        public void ThemeChanged(Common.Visuals.ITheme visualTheme)
        {
            theme = visualTheme;
            treeHistory.ThemeChanged(visualTheme);
            bannerChart.ThemeChanged(visualTheme);
            chart.ThemeChanged(visualTheme);
            panelPage.ThemeChanged(visualTheme);
            panelPage.BackColor = visualTheme.Window;
        }

        /// <summary>
        /// Column headings, the context menu, chart data, banner text and tooltips are all re-read
        /// so every visible string follows the new culture.
        /// </summary>
        public void UICultureChanged(System.Globalization.CultureInfo culture)
        {
            RefreshTreeColumnNames();
            RefreshTreeContextMenu();
            chart.RefreshData();
            RefreshBannerText();

            toolTip.SetToolTip(btnSave, Properties.Resources.Common_Action_SaveImage);
            toolTip.SetToolTip(btnCenter, Properties.Resources.Common_Action_FitToWindow);
            toolTip.SetToolTip(btnZoomIn, Common.Visuals.CommonResources.Text.ActionZoomIn);
            toolTip.SetToolTip(btnZoomOut, Common.Visuals.CommonResources.Text.ActionZoomOut);
        }

        /// <summary>
        /// Write-only. The reference comparison means assigning the same item again does not
        /// trigger a refresh.
        /// </summary>
        public Common.Data.Fitness.IEquipmentItem EquipmentItem
        {
            set
            {
                if (equipmentItem != value)
                {
                    equipmentItem = value;
                    RefreshPage();
                }
            }
        }

        /// <summary>
        /// The rows are rebuilt first. The chart then gets the item and the selected row's date,
        /// which is DateTime.MinValue when nothing is selected. The four chart buttons are enabled
        /// only while an item is set.
        /// </summary>
        public void RefreshPage()
        {
            RefreshHistoryListRowData();
            chart.SetEquipmentItem(equipmentItem, SelectedItemDate);
            RefreshBannerText();
            btnSave.Enabled = (equipmentItem != null);
            btnCenter.Enabled = (equipmentItem != null);
            btnZoomIn.Enabled = (equipmentItem != null);
            btnZoomOut.Enabled = (equipmentItem != null);
        }

        /// <summary>
        /// Only an actual change moves the chart. When the tools are shown, the chart starts at the
        /// tool panel's bottom; when hidden, it moves up to the panel's top. With the designer
        /// layout (panel top 23, height 23), the chart's top is 46 when shown and 23 when hidden,
        /// with 2-pixel side margins.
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
                        chart.Bounds = new System.Drawing.Rectangle(2, panelChartTools.Bottom, Width - 5, panelPage.Height - panelChartTools.Bottom - 3);
                        panelChartTools.Visible = true;
                    }
                    else
                    {
                        chart.Bounds = new System.Drawing.Rectangle(2, panelChartTools.Top, Width - 5, panelPage.Height - panelChartTools.Top - 3);
                        panelChartTools.Visible = false;
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Each time the page becomes visible, the stored chart-tools preference is applied, so a
        /// change made while the page was hidden takes effect.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                ShowChartTools = Plugin.Equipment.EquipmentPlugin.Instance.Preferences.EquipmentView.HistoryPage.ShowChartTools;
            }
        }

        private void splitContainerMain_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // SplitY is the top of the splitter, which is the list panel's height, so the next
            // constructor restores the same split.
            Plugin.Equipment.EquipmentPlugin.Instance.Preferences.EquipmentView.HistoryPage.List.Height = e.SplitY;
        }

        private void SystemPreferences_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Column titles are re-read from their definitions, and the tree is invalidated so the
            // rows repaint after the unit change.
            if (e.PropertyName == Data.Settings.SystemPreferences.PropertyName.DistanceUnits)
            {
                RefreshTreeColumnNames();
                treeHistory.Invalidate();
            }
        }

        /// <summary>
        /// Opens the list settings dialog pre-filled from the stored preferences. On OK, the new
        /// column list is built from the old preference entries, the chosen ids and all column
        /// definitions. The locked-column count is saved and the tree columns are rebuilt from the
        /// stored result.
        /// </summary>
        private void treeHistory_ContextMenu_ListSettings(object sender, EventArgs e)
        {
            Common.Visuals.Forms.ListSettingsDialog dlg = new Common.Visuals.Forms.ListSettingsDialog();
            dlg.ThemeChanged(theme);
            dlg.AllowFixedColumnSelect = true;
            dlg.SelectedGroupBy = Plugin.Equipment.EquipmentPlugin.Instance.Preferences.EquipmentView.HistoryPage.List.GroupBy;
            dlg.AvailableColumns = Plugin.Activities.ActivitiesPlugin.Instance.DailyViewOptions.ListOptions.GetAllColumns(Plugin.Equipment.EquipmentPlugin.Instance.Application.Logbook).Values;
            dlg.SelectedColumns = Data.Preferences.ListColumnPreferences.ColumnIds(Plugin.Equipment.EquipmentPlugin.Instance.Preferences.EquipmentView.HistoryPage.List.Columns);
            dlg.NumFixedColumns = Plugin.Equipment.EquipmentPlugin.Instance.Preferences.EquipmentView.HistoryPage.List.NumLockedColumns;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                Plugin.Equipment.EquipmentPlugin.Instance.Preferences.EquipmentView.HistoryPage.List.Columns =
                    ListColumnInfo.NewColumns(
                        Plugin.Equipment.EquipmentPlugin.Instance.Preferences.EquipmentView.HistoryPage.List.Columns,
                        dlg.SelectedColumns,
                        Plugin.Activities.ActivitiesPlugin.Instance.DailyViewOptions.ListOptions.GetAllColumns(Plugin.Equipment.EquipmentPlugin.Instance.Application.Logbook).Values);
                Plugin.Equipment.EquipmentPlugin.Instance.Preferences.EquipmentView.HistoryPage.List.NumLockedColumns = dlg.NumFixedColumns;
                ConfigureTreeColumns(Plugin.Equipment.EquipmentPlugin.Instance.Preferences.EquipmentView.HistoryPage.List.Columns, Plugin.Equipment.EquipmentPlugin.Instance.Preferences.EquipmentView.HistoryPage.List.NumLockedColumns);
            }
        }

        /// <summary>
        /// A click on a null column (for example, outside any header) does nothing. The same
        /// preference object holds both the sort column and its direction.
        /// </summary>
        private void treeHistory_ColumnClicked(object sender, TreeList.ColumnEventArgs e)
        {
            if (e.Column != null)
            {
                UI.Comparer.ActivityComparer newComparer = null;

                // Toggle if clicking the same column
                if (Plugin.Equipment.EquipmentPlugin.Instance.Preferences.EquipmentView.HistoryPage.List.SortColumn.Equals(e.Column.Id))
                {
                    Plugin.Equipment.EquipmentPlugin.Instance.Preferences.EquipmentView.HistoryPage.List.SortAscend = !Plugin.Equipment.EquipmentPlugin.Instance.Preferences.EquipmentView.HistoryPage.List.SortAscend;
                }
                else
                {
                    Plugin.Equipment.EquipmentPlugin.Instance.Preferences.EquipmentView.HistoryPage.List.SortAscend = true;
                }
                newComparer = UI.Comparer.ActivityComparer.Create(Plugin.Equipment.EquipmentPlugin.Instance.Application.Logbook, e.Column.Id, Plugin.Equipment.EquipmentPlugin.Instance.Preferences.EquipmentView.HistoryPage.List.SortAscend);

                // The sort column and comparer change only when Create returns a comparer for that
                // column id; the list is then re-sorted by rebuilding the rows.
                if (newComparer != null)
                {
                    Plugin.Equipment.EquipmentPlugin.Instance.Preferences.EquipmentView.HistoryPage.List.SortColumn = e.Column.Id;
                    comparer = newComparer;
                    RefreshHistoryListRowData();
                }
            }
        }

        private void treeHistory_ColumnResized(object sender, TreeList.ColumnEventArgs e)
        {
            // Keep track of are changed column widths
            if (e.Column != null)
            {
                // Only the first preference entry with the resized column's id gets the new width.
                // Columns with no entry are not recorded.
                foreach (Data.Preferences.ListColumnPreferences option in Plugin.Equipment.EquipmentPlugin.Instance.Preferences.EquipmentView.HistoryPage.List.Columns)
                {
                    if (option.Id == e.Column.Id)
                    {
                        option.Width = e.Column.Width;
                        break;
                    }
                }
            }
        }

        private void treeHistory_SelectedChanged(object sender, EventArgs e)
        {
            // Set while chart_SelectedDatesChanged changes the selection, so a chart-driven
            // selection is not sent back to the chart.
            if (bIgnoreCtrlChange)
            {
                return;
            }

            chart.SetSelectedDate(SelectedItemDate);
        }

        private void panelChartTools_Paint(object sender, PaintEventArgs e)
        {
            // Draws a separator along the tool panel's bottom edge in the theme's border color at
            // alpha 100, only while the tools are shown.
            if (bShowChartTools)
            {
                using (Pen p = new Pen(Color.FromArgb(100, Common.Visuals.ControlBorder.BorderColor(theme))))
                {
                    e.Graphics.DrawLine(p, 0, panelChartTools.Height - 1, panelChartTools.Width - 3, panelChartTools.Height - 1);
                }
            }
        }

        private void chart_SelectedDatesChanged(object sender, UI.Controls.EquipmentUseChart.SelectedDatesChangedEventArgs e)
        {
            // With no item there are no activities to match, so the chart's dates are ignored.
            if (equipmentItem == null)
            {
                return;
            }

            try
            {
                bIgnoreCtrlChange = true;
                // DateTime.MinValue is used as "no date": it clears the list selection, matching
                // what SelectedItemDate returns when nothing is selected.
                if (e.From == DateTime.MinValue)
                {
                    // Deselect
                    treeHistory.Selected = null;
                }
                else
                {
                    IActivity foundActivity = null;
                    // Chooses the activity with the latest local start strictly before e.From. For
                    // example, with starts at 08:00 and 18:00 and From at 12:00, the 08:00
                    // activity is chosen; with From at 07:00, nothing matches and the selection is
                    // cleared.
                    foreach (IActivity a in equipmentItem.ActivitiesUsedWith)
                    {
                        // Local time is used so the comparison matches the local times that
                        // SelectedItemDate sends to the chart.
                        DateTime startTime = a.StartTime.ToLocalTime();
                        if (startTime < e.From)
                        {
                            if ((foundActivity == null) || (startTime > foundActivity.StartTime.ToLocalTime()))
                            {
                                foundActivity = a;
                            }
                        }
                    }
                    if (foundActivity != null)
                    {
                        treeHistory.Selected = new object[] { foundActivity };
                    }
                    else
                    {
                        treeHistory.Selected = null;
                    }
                }
            }
            finally
            {
                // Reset in finally so a failure while selecting does not leave list-to-chart
                // syncing switched off.
                bIgnoreCtrlChange = false;
            }
        }

        /// <summary>
        /// Builds a new menu on every click, so the check marks, the chart titles for the current
        /// item and the show/hide text reflect the current state.
        /// </summary>
        private void bannerChart_MenuClicked(object sender, EventArgs e)
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.ShowCheckMargin = false;
            menu.Renderer = new ThemedToolStripRenderer(theme);

            // Chart options
            UI.Controls.EquipmentUseChart.ChartType[] types = new UI.Controls.EquipmentUseChart.ChartType[]
            {
                UI.Controls.EquipmentUseChart.ChartType.DistanceTime,
                UI.Controls.EquipmentUseChart.ChartType.TimeTime
            };
            foreach (UI.Controls.EquipmentUseChart.ChartType t in types)
            {
                ToolStripMenuItem mi = new ToolStripMenuItem(UI.Controls.EquipmentUseChart.ChartTitleForType(equipmentItem, t), null,
                    new EventHandler(bannerChartMenu_Select));
                mi.Tag = t;
                // The entry for the chart's current type is checked.
                mi.Checked = (chart.Type == t);
                menu.Items.Add(mi);
            }
            menu.Items.Add(new ToolStripSeparator());

            // Toggle chart tools
            {
                string s = Properties.Resources.UI_Controls_Chart_ShowChartToolsAction_Text;
                // The action text offers the opposite of the current state.
                if (ShowChartTools) s = Properties.Resources.UI_Controls_Chart_HideChartToolsAction_Text;
                menu.Items.Add(new ToolStripMenuItem(s, Properties.Resources.Image_16_Wrench,
                    new EventHandler(bannerChartMenu_ToggleChartTools)));
            }

            // The fixed width of 100 is used to right-align the menu under the banner. For
            // example, with the banner's Right at 400 and Bottom at 22, the menu opens at (298,
            // 23) in the parent's coordinates, converted to screen.
            menu.Width = 100;
            menu.Show(bannerChart.Parent.PointToScreen(new Point(bannerChart.Right - menu.Width - 2, bannerChart.Bottom + 1)));
        }

        /// <summary>
        /// Only menu items tagged with a ChartType change the chart; the banner text is refreshed
        /// for any ToolStripItem sender.
        /// </summary>
        private void bannerChartMenu_Select(object sender, EventArgs e)
        {
            if (sender is ToolStripItem)
            {
                ToolStripItem mi = (ToolStripItem)sender;
                if (mi.Tag is UI.Controls.EquipmentUseChart.ChartType)
                {
                    UI.Controls.EquipmentUseChart.ChartType t = (UI.Controls.EquipmentUseChart.ChartType)mi.Tag;
                    chart.Type = t;
                    // The preference stores the provider whose Id equals the enum name, which is
                    // the form the constructor parses back with Enum.Parse.
                    foreach (UI.Controls.Chart.EquipmentUseChart.IEquipmentUseChartDataProvider provider in UI.Controls.Chart.EquipmentUseChart.AllChartProviders)
                        if (provider.Id == t.ToString()) Plugin.Equipment.EquipmentPlugin.Instance.Preferences.EquipmentView.HistoryPage.ChartType = provider;
                }
                RefreshBannerText();
            }
        }

        private void bannerChartMenu_ToggleChartTools(object sender, EventArgs e)
        {
            // The property setter moves the chart and shows or hides the panel; the new state is
            // then saved as the preference.
            ShowChartTools = !ShowChartTools;
            Plugin.Equipment.EquipmentPlugin.Instance.Preferences.EquipmentView.HistoryPage.ShowChartTools = ShowChartTools;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            chart.SaveToImage();
        }

        private void btnCenter_Click(object sender, EventArgs e)
        {
            chart.FitToWindow();
        }

        private void btnZoomIn_Click(object sender, EventArgs e)
        {
            chart.ZoomIn();
        }

        private void btnZoomOut_Click(object sender, EventArgs e)
        {
            chart.ZoomOut();
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns the local start time of the first selected item when it is an IActivity.
        /// Otherwise, including when nothing is selected, it returns DateTime.MinValue, which the
        /// chart handler also treats as no selection.
        /// </summary>
        private DateTime SelectedItemDate
        {
            get
            {
                System.Collections.IList checkedActivities = treeHistory.Selected;
                if ((checkedActivities.Count > 0) && checkedActivities[0] is IActivity)
                {
                    return ((IActivity)checkedActivities[0]).StartTime.ToLocalTime();
                }
                return DateTime.MinValue;
            }
        }

        #region Private Methods
        /// <summary>
        /// Builds a new menu so the item texts use the current culture; the theme stored by
        /// ThemeChanged styles it.
        /// </summary>
        private void RefreshTreeContextMenu()
        {
            treeHistory.ContextMenuStrip = new UI.Controls.STContextMenu(theme);
            treeHistory.ContextMenuStrip.Items.Add(Actions.TreeListActions.CopyTextToClipboard.MenuItem(treeHistory));
            treeHistory.ContextMenuStrip.Items.Add(new ToolStripSeparator());
            treeHistory.ContextMenuStrip.Items.Add(new ToolStripMenuItem(Properties.Resources.Common_Action_ListSettings,
                Common.Visuals.CommonResources.Images.Table16, new EventHandler(treeHistory_ContextMenu_ListSettings)));
        }

        /// <summary>
        /// Rebuilds the columns in preference order. Ids with no definition in the logbook's column
        /// set are skipped. The first column actually added is left-aligned whatever its definition
        /// says. For example, for preferences [unknown, date, distance], the unknown id is dropped
        /// and the date column becomes first and Near-aligned.
        /// </summary>
        private void ConfigureTreeColumns(IList<Data.Preferences.ListColumnPreferences> columns, int numLocked)
        {
            try
            {
                treeHistory.BeginUpdate();
                treeHistory.Columns.Clear();

                // Add columns
                System.Collections.Generic.IDictionary<string, IListColumnDefinition> all = Plugin.Activities.ActivitiesPlugin.Instance.DailyViewOptions.ListOptions.GetAllColumns(Plugin.Equipment.EquipmentPlugin.Instance.Application.Logbook);
                bool first = true;
                foreach (Data.Preferences.ListColumnPreferences option in columns)
                {
                    if (all.ContainsKey(option.Id))
                    {
                        StringAlignment align =
                            (first ? StringAlignment.Near : all[option.Id].Align);
                        Common.Visuals.TreeList.Column c =
                            new Common.Visuals.TreeList.Column(all[option.Id].Id,
                                all[option.Id].Text(option.Id), option.Width, align);
                        // Headers can be selected only for columns that ActivityComparer accepts
                        // for sorting.
                        c.CanSelect =
                            UI.Comparer.ActivityComparer.IsValidColumn(Plugin.Equipment.EquipmentPlugin.Instance.Application.Logbook, option.Id);
                        treeHistory.Columns.Add(c);
                        first = false;
                    }
                }
                treeHistory.NumLockedColumns = numLocked;
            }
            finally
            {
                treeHistory.EndUpdate();
            }
        }

        /// <summary>
        /// Updates only the heading text of existing columns; order, widths and locking stay as
        /// they are.
        /// </summary>
        private void RefreshTreeColumnNames()
        {
            System.Collections.Generic.IDictionary<string, IListColumnDefinition> all = Plugin.Activities.ActivitiesPlugin.Instance.DailyViewOptions.ListOptions.GetAllColumns(Plugin.Equipment.EquipmentPlugin.Instance.Application.Logbook);
            foreach (Common.Visuals.TreeList.Column c in treeHistory.Columns)
            {
                if (all.ContainsKey(c.Id))
                {
                    c.Text = all[c.Id].Text(c.Id);
                }
            }
        }

        private void RefreshHistoryListRowData()
        {
            ILogbook logbook = Plugin.Equipment.EquipmentPlugin.Instance.Application.Logbook;
            // With no logbook, an empty logbook or no item, the list is cleared, and the totals
            // row is not added either.
            if (logbook == null || logbook.Activities.Count == 0 || equipmentItem == null)
            {
                treeHistory.RowData = null;
            }
            else
            {
                bool bWasLocked = true;
                try
                {
                    // EndUpdate is called only when this BeginUpdate returned true, so a call
                    // nested inside ShowPage's update leaves ending it to ShowPage.
                    bWasLocked = treeHistory.BeginUpdate();

                    treeHistory.SetSortIndicator(
                        Plugin.Equipment.EquipmentPlugin.Instance.Preferences.EquipmentView.HistoryPage.List.SortColumn,
                        Plugin.Equipment.EquipmentPlugin.Instance.Preferences.EquipmentView.HistoryPage.List.SortAscend);

                    // SortedList orders the activities with the current comparer. Add throws
                    // ArgumentException when the comparer reports two activities as equal, since
                    // SortedList keys must be distinct.
                    SortedList<IActivity, IActivity> activities =
                        new SortedList<IActivity, IActivity>(comparer);

                    // Populate the list of visible activities
                    foreach (IActivity activity in equipmentItem.ActivitiesUsedWith)
                    {
                        activities.Add(activity, activity);
                    }

                    ArrayList rowData = new ArrayList();

                    rowData.AddRange((ICollection)activities.Values);

                    // Add totals row
                    rowData.Add(Data.GroupedActivities.CreateTotalsRow((IActivityCategory)null, activities.Values));

                    treeHistory.RowData = rowData;
                }
                finally
                {
                    if (bWasLocked) treeHistory.EndUpdate();
                }
            }
        }

        private void RefreshBannerText()
        {
            bannerChart.Text = chart.ChartTitle;
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Replaced by treeHistory_ColumnClicked when the user sorts by another column.
        /// </summary>
        private System.Collections.Generic.IComparer<IActivity> comparer = UI.Comparer.ActivityComparer.Default();

        /// <summary>
        /// Renderer whose only change from the default is the decoration drawn for the last visible
        /// row of a branch.
        /// </summary>
        private class HistoryListRowDataRenderer : TreeList.DefaultRowDataRenderer
        {
            #region Constructors
            public HistoryListRowDataRenderer(TreeList tree)
                : base(tree)
            {
            }
            #endregion

            // Override just to implement this one vertical line decoration correctly for
            // the cases where a bottom grouping has been selected.
            protected override RowDecoration GetRowDecoration(object e)
            {
                // An expanded row with children gets no decoration. Otherwise the walk climbs
                // through parents and stops with None as soon as a row is not the last child at
                // its level.
                object o = e;
                IList rows = (IList)tree.RowData;
                IContentProvider c = tree.ContentProvider;

                // Walk back through parents.  If this is not the last visible sibling,
                // draw the normal line you'd expect.  If this is the last visible sibling,
                // the vertical line is only drawn all the way to this node, not to the bottom
                // of the visible item.

                if (!(c.HasChildren(o) && tree.Expanded.Contains(o)))
                {
                    object parent = c.GetParent(o);
                    while (parent != null)
                    {
                        IList children = c.GetChildren(parent);
                        if (children.IndexOf(o) < children.Count - 1)
                        {
                            return RowDecoration.None;
                        }
                        o = parent;
                        parent = c.GetParent(o);
                    }
                    // Down to the root node.  Check for being the last displayed entry
                    int i = rows.IndexOf(o);
                    // Count - 2 is the last activity row, because the totals row takes the last
                    // index. For example, with 5 activities plus totals (6 rows), index 4 gets
                    // AngleBottom.
                    if (i == rows.Count - 2)
                    {
                        return RowDecoration.AngleBottom;
                    }
                }

                return RowDecoration.None;
            }
        }

        private System.ComponentModel.IContainer components = null;
        private SplitContainer splitContainerMain;
        private Common.Visuals.TreeList treeHistory;
        private Common.Visuals.Panel panelPage;
        private Common.Visuals.ActionBanner bannerChart;
        private Common.Visuals.Button btnViewMaximize;
        private UI.Controls.EquipmentUseChart chart;
        private System.Windows.Forms.Panel panelChartTools;
        private Common.Visuals.Button btnMoreCharts;
        private Common.Visuals.Button btnSave;
        private Common.Visuals.Button btnCenter;
        private Common.Visuals.Button btnZoomOut;
        private Common.Visuals.Button btnZoomIn;
        private ToolTip toolTip;
        private ITheme theme;
        private Common.Data.Fitness.IEquipmentItem equipmentItem;
        /// <summary>
        /// Starts true to match the designer layout, where the chart already sits below the tool
        /// panel (panel bottom 46, chart top 47).
        /// </summary>
        private bool bShowChartTools = true;
        /// <summary>
        /// True only while chart_SelectedDatesChanged is setting the list selection.
        /// </summary>
        private bool bIgnoreCtrlChange = false;

        #endregion

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which owns the tooltip.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Designer layout for the split list and chart. The constructor later overrides the
        /// control size and splitter distance, and RefreshPage enables the chart buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.splitContainerMain = new System.Windows.Forms.SplitContainer();
            this.treeHistory = new Common.Visuals.TreeList();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panelPage = new Common.Visuals.Panel();
            this.bannerChart = new Common.Visuals.ActionBanner();
            this.chart = new UI.Controls.EquipmentUseChart();
            this.panelChartTools = new System.Windows.Forms.Panel();
            this.btnSave = new Common.Visuals.Button();
            this.btnCenter = new Common.Visuals.Button();
            this.btnZoomOut = new Common.Visuals.Button();
            this.btnZoomIn = new Common.Visuals.Button();
            this.btnMoreCharts = new Common.Visuals.Button();
            this.btnViewMaximize = new Common.Visuals.Button();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.Panel2.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            this.panelPage.SuspendLayout();
            this.bannerChart.SuspendLayout();
            this.panelChartTools.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerMain
            // 
            this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerMain.Location = new System.Drawing.Point(0, 0);
            this.splitContainerMain.Name = "splitContainerMain";
            this.splitContainerMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainerMain.Panel1.Controls.Add(this.treeHistory);
            this.splitContainerMain.Panel2.Controls.Add(this.panelPage);
            this.splitContainerMain.Size = new System.Drawing.Size(400, 279);
            this.splitContainerMain.SplitterDistance = 125;
            this.splitContainerMain.SplitterWidth = 3;
            this.splitContainerMain.TabIndex = 0;
            // 
            // treeHistory
            // 
            this.treeHistory.BackColor = System.Drawing.Color.Transparent;
            this.treeHistory.Border = Common.Visuals.ControlBorder.Style.SmallRoundShadow;
            this.treeHistory.CheckBoxes = false;
            this.treeHistory.DefaultIndent = 15;
            this.treeHistory.DefaultRowHeight = -1;
            this.treeHistory.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeHistory.HeaderRowHeight = 21;
            this.treeHistory.Location = new System.Drawing.Point(0, 0);
            this.treeHistory.MultiSelect = false;
            this.treeHistory.Name = "treeHistory";
            this.treeHistory.NumHeaderRows = Common.Visuals.TreeList.HeaderRows.Auto;
            this.treeHistory.NumLockedColumns = 0;
            this.treeHistory.RowAlternatingColors = true;
            this.treeHistory.RowHotlightColor = System.Drawing.Color.FromArgb(200, 51, 94, 168);
            this.treeHistory.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
            this.treeHistory.RowHotlightMouse = false;
            this.treeHistory.RowSelectedColor = System.Drawing.SystemColors.Highlight;
            this.treeHistory.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
            this.treeHistory.RowSeparatorLines = true;
            this.treeHistory.ShowLines = false;
            this.treeHistory.ShowPlusMinus = false;
            this.treeHistory.Size = new System.Drawing.Size(400, 125);
            this.treeHistory.TabIndex = 0;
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
            this.panelPage.Size = new System.Drawing.Size(400, 151);
            this.panelPage.TabIndex = 9;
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
            this.bannerChart.Size = new System.Drawing.Size(400, 22);
            this.bannerChart.Style = Common.Visuals.ActionBanner.BannerStyle.Header2;
            this.bannerChart.TabIndex = 5;
            this.bannerChart.Text = "Chart";
            this.bannerChart.UseStyleFont = true;
            // 
            // chart
            // 
            this.chart.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.chart.Location = new System.Drawing.Point(2, 47);
            this.chart.Name = "chart";
            this.chart.Size = new System.Drawing.Size(395, 101);
            this.chart.TabIndex = 6;
            // 
            // panelChartTools
            // 
            this.panelChartTools.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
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
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSave.BackColor = System.Drawing.Color.Transparent;
            this.btnSave.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
            this.btnSave.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnSave.Enabled = false;
            this.btnSave.HyperlinkStyle = false;
            this.btnSave.ImageMargin = 2;
            this.btnSave.LeftImage = null;
            this.btnSave.Location = new System.Drawing.Point(303, 0);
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
            this.btnCenter.Location = new System.Drawing.Point(330, 0);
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
            this.btnZoomOut.Location = new System.Drawing.Point(354, 0);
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
            this.btnZoomIn.Location = new System.Drawing.Point(377, 0);
            this.btnZoomIn.Name = "btnZoomIn";
            this.btnZoomIn.PushStyle = true;
            this.btnZoomIn.RightImage = null;
            this.btnZoomIn.Size = new System.Drawing.Size(21, 21);
            this.btnZoomIn.TabIndex = 27;
            this.btnZoomIn.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnZoomIn.TextLeftMargin = 2;
            this.btnZoomIn.TextRightMargin = 2;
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
            this.btnMoreCharts.Location = new System.Drawing.Point(276, 0);
            this.btnMoreCharts.Name = "btnMoreCharts";
            this.btnMoreCharts.PushStyle = true;
            this.btnMoreCharts.RightImage = null;
            this.btnMoreCharts.Size = new System.Drawing.Size(21, 21);
            this.btnMoreCharts.TabIndex = 25;
            this.btnMoreCharts.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnMoreCharts.TextLeftMargin = 2;
            this.btnMoreCharts.TextRightMargin = 2;
            this.btnMoreCharts.Visible = false;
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
            this.btnViewMaximize.Visible = false;
            // 
            // EquipmentPage_History
            // 
            this.Controls.Add(this.splitContainerMain);
            this.MinimumSize = new System.Drawing.Size(80, 80);
            this.Name = "EquipmentPage_History";
            this.Size = new System.Drawing.Size(400, 279);
            this.splitContainerMain.Panel1.ResumeLayout(false);
            this.splitContainerMain.Panel2.ResumeLayout(false);
            this.splitContainerMain.ResumeLayout(false);
            this.panelPage.ResumeLayout(false);
            this.bannerChart.ResumeLayout(false);
            this.panelChartTools.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
