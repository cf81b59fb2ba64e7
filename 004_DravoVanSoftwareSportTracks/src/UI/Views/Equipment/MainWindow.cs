/*
 * Shows the logbook's equipment as a sortable, optionally grouped tree, with a detail panel below
 * it for whatever row is selected. The constructor reads sort, columns, group-by, image size and
 * splitter sizes from the plugin preferences and hooks events on the application, the logbook, the
 * system preferences and the tree. Every change that affects the rows goes through
 * RefreshEquipmentItemsListRowData, which rebuilds the row data using the shared comparer and
 * groupBy fields. Selection changes flow to the detail panel and out through SelectedChanged and
 * SelectedItemsChanged. Sorting, resizing, splitter moves and context-menu choices are written
 * back to the preferences as they happen.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;

using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.SportTracks.Plugin.Equipment;
using DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView.Actions;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.UI.Comparer;
using DravoVanSoftware.SportTracks.UI.Forms;
using DravoVanSoftware.SportTracks.UI.Content;
using DravoVanSoftware.SportTracks.Util;

using Common = DravoVanSoftware.Common;
using CommonData = DravoVanSoftware.Common.Data;
using GroupBy = DravoVanSoftware.SportTracks.Data.GroupedEquipmentItems.GroupBy;

using DataMeasurement = DravoVanSoftware.Common.Data.Measurement;
using VisualData = DravoVanSoftware.Common.Visuals;
using VisualFitness = DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.UI.Views.Equipment
{
    partial class MainWindow : UserControl, VisualData.ISelectionProvider
    {
        #region Construction and Destruction ~~~~~~~~~~

        /// <summary>
        /// Sort order for equipment rows, shared by the flat and grouped refresh paths; the
        /// constructor replaces this initial value with one built from the saved sort preferences.
        /// </summary>
        IComparer<CommonData.Fitness.IEquipmentItem> comparer = EquipmentComparer.Default();

        /// <summary>
        /// The order of steps matters: the label provider must exist before SetGroupBy, which
        /// writes to it, and SetGroupBy runs while logbook is still null, so the rows are filled
        /// only by the final SetLogbook call.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // Set Sort column
            comparer = EquipmentComparer.Create(EquipmentPlugin.Instance.Application.Logbook, EquipmentPlugin.Instance.Preferences.EquipmentView.List.SortColumn, 
                                                EquipmentPlugin.Instance.Preferences.EquipmentView.List.SortAscend);
            // Create can return null, for example when the saved sort column id is not one the
            // comparer knows, so the default comparer is kept instead.
            if (comparer == null)
                comparer = EquipmentComparer.Default();

            // Register for logbook changes
            EquipmentPlugin.Instance.Application.PropertyChanged +=
                new PropertyChangedEventHandler(Application_PropertyChanged);
            
            // Register for preferences changes (to change list if units change)
            preferences = EquipmentPlugin.Instance.Application.SystemPreferences;
            preferences.PropertyChanged +=
                new PropertyChangedEventHandler(SystemPreferences_PropertyChanged);

            // Init custom tree elements
            treeEquipmentItemsLabelProvider = new GroupedEquipmentItemsLabelProvider(treeEquipmentList, EquipmentPlugin.Instance.Preferences.EquipmentView.List.ImageSize);
            // The label provider and the row renderer both start with the saved thumbnail size;
            // SetListImageSize later updates both of them together.
            treeEquipmentListRowDataRenderer = new EquipmentItemListRowDataRenderer(treeEquipmentList, EquipmentPlugin.Instance.Preferences.EquipmentView.List.ImageSize);

            treeEquipmentList.ContentProvider = new GroupedEquipmentItemContentProvider();
            treeEquipmentList.LabelProvider = treeEquipmentItemsLabelProvider;
            treeEquipmentList.RowDataRenderer = treeEquipmentListRowDataRenderer;
            // Builds the visible columns from the saved column list and locked-column count,
            // before any rows exist.
            ConfigureTreeColumns(EquipmentPlugin.Instance.Preferences.EquipmentView.List.Columns, EquipmentPlugin.Instance.Preferences.EquipmentView.List.NumLockedColumns);
            treeEquipmentList.ColumnClicked += new VisualData.TreeList.ColumnEventHandler(treeEquipmentList_ColumnClicked);
            treeEquipmentList.ColumnResized += new VisualData.TreeList.ColumnEventHandler(treeEquipmentList_ColumnResized);

            // Tree selection drives the detail panel and the public selection events, and the
            // Delete key starts item removal.
            treeEquipmentList.SelectedChanged += new EventHandler(treeEquipmentList_SelectedChanged);
            treeEquipmentList.KeyDown += new KeyEventHandler(treeEquipmentList_KeyDown);
            splitContainerMain.SplitterMoved += new SplitterEventHandler(splitContainerMain_SplitterMoved);
            panelEquipmentDetail.DetailSplitterMoved += new SplitterEventHandler(panelEquipmentDetail_DetailSplitterMoved);

            this.Size = new Size(1600, 1280);       // Allow box to grow if user wants it bigger
            // The saved list height is applied after the control has been enlarged, so the
            // splitter distance is measured against the larger size rather than the designer's 487
            // pixel height.
            splitContainerMain.SplitterDistance = EquipmentPlugin.Instance.Preferences.EquipmentView.List.Height;
            // The saved group-by is stored as the enum's name and parsed back here; a name that
            // does not match any member makes Enum.Parse throw.
            SetGroupBy((GroupBy)Enum.Parse(typeof(GroupBy), EquipmentPlugin.Instance.Preferences.EquipmentView.List.GroupBy));
            panelEquipmentDetail.DetailWidth = EquipmentPlugin.Instance.Preferences.EquipmentView.DetailWidth;
            PerformLayout();

            // Set Logbook
            CommonData.Fitness.ILogbook logbook = EquipmentPlugin.Instance.Application.Logbook;
            // Binds to the current logbook, subscribes to its data changes and fills the tree for
            // the first time.
            SetLogbook(logbook);
		}

        #endregion

        #region Fields

        /// <summary>
        /// Stays null until ThemeChanged is first called; the context menu and the list settings
        /// dialog are both built with this value.
        /// </summary>
        private VisualData.ITheme theme;
        private CommonData.Fitness.ILogbook logbook;
        private VisualFitness.ISystemPreferences preferences;
        /// <summary>
        /// Starts at the enum's default value, so SetGroupBy does nothing when it is asked for that
        /// same value.
        /// </summary>
        private GroupBy groupBy;
        /// <summary>
        /// Grouping used by the previous rebuild; comparing it with groupBy tells the refresh when
        /// the list has switched between grouping modes.
        /// </summary>
        private GroupBy priorGroupBy;
        /// <summary>
        /// Kept in fields so that grouping, cache clearing and image size changes can reach the
        /// custom providers after they have been installed in the tree.
        /// </summary>
        private GroupedEquipmentItemsLabelProvider treeEquipmentItemsLabelProvider;
        private EquipmentItemListRowDataRenderer treeEquipmentListRowDataRenderer;

        #endregion

        /// <summary>
        /// Passes straight through to the tree's selection list and is part of the
        /// ISelectionProvider contract this control implements.
        /// </summary>
        public IList SelectedItems
        {
            get
            { 
                return treeEquipmentList.Selected;
            }
            set
            {
                treeEquipmentList.Selected = value;
            }
        }

        /// <summary>
        /// Gives the first selected row, which can be an equipment item or a group, or null when
        /// nothing is selected.
        /// </summary>
        public object SelectedItem
        {
            get
            {
                IList selectedElements = treeEquipmentList.Selected;
                if (selectedElements != null && selectedElements.Count > 0) return selectedElements[0];
                return null;
            }
        }

        /// <summary>
        /// The theme is kept because the context menu is rebuilt on every theme change and the
        /// settings dialog needs it later.
        /// </summary>
        public void ThemeChanged(VisualData.ITheme visualTheme)
        {
            this.theme = visualTheme;
            treeEquipmentList.ThemeChanged(visualTheme);
            panelEquipmentDetail.ThemeChanged(visualTheme);
            RefreshTreeContextMenu();
        }

        /// <summary>
        /// Column headers and menu labels come from localized resources, so both are rebuilt, and
        /// the detail panel gets the new culture as well.
        /// </summary>
        public void UICultureChanged(CultureInfo culture)
        {
            RefreshTreeColumnNames();
            RefreshTreeContextMenu();
            panelEquipmentDetail.UICultureChanged(culture);
        }

        public void ShowPage(string bookmark)
        {
        }

        #region Tree Selection

        /// <summary>
        /// Both events are raised together each time the tree selection changes.
        /// </summary>
        public event EventHandler SelectedChanged;

        public event EventHandler SelectedItemsChanged;

        #endregion

        #region Event Handlers

        /// <summary>
        /// Persists the list height as soon as the splitter moves, and the constructor restores it
        /// from the same preference.
        /// </summary>
        void splitContainerMain_SplitterMoved(object sender, SplitterEventArgs e)
        {
            EquipmentPlugin.Instance.Preferences.EquipmentView.List.Height = e.SplitY;
        }

        /// <summary>
        /// Persists the width of the detail area within the detail panel.
        /// </summary>
        void panelEquipmentDetail_DetailSplitterMoved(object sender, SplitterEventArgs e)
        {
            EquipmentPlugin.Instance.Preferences.EquipmentView.DetailWidth = e.SplitX;
        }

        #region Data Source (Application/Logbook) Handlers

        /// <summary>
        /// Only a replaced logbook matters here; the new one is bound and the rows are rebuilt from
        /// it.
        /// </summary>
        void Application_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Application.PropertyName.Logbook)
            {
                SetLogbook(EquipmentPlugin.Instance.Application.Logbook);
            }
        }

        /// <summary>
        /// Only a change of distance units matters: column headers are re-read, and the repaint
        /// makes GetText format the distance cells again in the new units.
        /// </summary>
        void SystemPreferences_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == DravoVanSoftware.SportTracks.Data.Settings.SystemPreferences.PropertyName.DistanceUnits)
            {
                // UI for units
                RefreshTreeColumnNames();
                treeEquipmentList.Invalidate();
            }
        }

        /// <summary>
        /// Decides whether a logbook change touches equipment, then fixes the selection, rebuilds
        /// the rows and updates the detail panel according to the kind of change.
        /// </summary>
        void logbook_DataChanged(object sender, CommonData.NotifyDataChangedEventArgs e)
        {
            // A change counts when the Equipment property is among the properties set, or when a
            // replace includes at least one equipment item among its new items.
            bool equipmentAffected = e.PropertiesSet.Contains(DravoVanSoftware.SportTracks.Data.Logbook.PropertyName.Equipment);      // Any equipment items added/changed
            if (e.Action == CommonData.NotifyDataChangedAction.Replace)
                foreach (object item in e.NewItems)
                    if (item is CommonData.Fitness.IEquipmentItem) { equipmentAffected = true; break; }

            if (equipmentAffected)
            {
                // Check if the selected item was deleted, using context
                if (e.Action == CommonData.NotifyDataChangedAction.Remove)
                {
                    // This runs before the rows are rebuilt, so the tree can still locate the
                    // removed item and choose a neighbouring row; with no neighbour the selection
                    // is cleared.
                    object selectedItem = SelectedItem;
                    if (e.OldItems != null && e.OldItems.Contains(selectedItem))
                    {
                        // Try to re-select the item at the position the old item was at
                        object newSelection = treeEquipmentList.FindNextSelectedAfterDelete(selectedItem);
                        if (newSelection != null)
                            treeEquipmentList.Selected = new object[] { newSelection };
                        else
                            treeEquipmentList.Selected = null;
                    }
                }

                // Rebuilding clears the label cache, so derived values such as totals and life
                // remaining are computed again after any equipment change.
                RefreshEquipmentItemsListRowData();

                // Auto-select any new equipment item if we're visible
                if (Visible && e.Action == CommonData.NotifyDataChangedAction.Add &&
                    e.NewItems != null && e.NewItems.Count > 0)
                {
                    // Only the first new item is selected when several are added at once, and only
                    // while the control is visible.
                    treeEquipmentList.Selected = new object[] { e.NewItems[0] };
                    panelEquipmentDetail.AddedItem();
                }

                // And on modifications, refresh the details
                if (Visible && e.Action == CommonData.NotifyDataChangedAction.Replace)
                {
                    // The set of changed properties is passed on so the detail panel can refresh
                    // only what changed.
                    panelEquipmentDetail.DataChanged(e.PropertiesSet);
                }
            }
        }

        #endregion

        #region Equipment Items Tree ContextMenu Handlers

        /// <summary>
        /// Opens the list settings dialog filled from the current preferences; on OK it saves and
        /// applies the chosen columns, locked-column count and grouping, while on cancel nothing
        /// changes.
        /// </summary>
        void treeEquipmentList_ContextMenu_ListSettings(object sender, EventArgs e)
        {
            VisualData.Forms.ListSettingsDialog ls = new VisualData.Forms.ListSettingsDialog();
            ls.ThemeChanged(theme);
            ls.AllowFixedColumnSelect = true;
            // Offers the same five grouping choices as the context menu, identified by enum name
            // strings.
            ls.AvailableGroupBy = new List<VisualData.IListGroupByDefinition>(GroupByItems);
            ls.SelectedGroupBy = EquipmentPlugin.Instance.Preferences.EquipmentView.List.GroupBy.ToString();
            ls.AvailableColumns = MainView.AllColumns.Values;
            // The dialog works with column ids, while the preferences keep per-column settings
            // such as width; NewColumns builds the new preference list from the old list, the
            // chosen ids and all known column definitions.
            ls.SelectedColumns = ListColumnPreferences.ColumnIds(EquipmentPlugin.Instance.Preferences.EquipmentView.List.Columns);
            ls.NumFixedColumns = EquipmentPlugin.Instance.Preferences.EquipmentView.List.NumLockedColumns;
            if (ls.ShowDialog() == DialogResult.OK)
            {
                // Update to new columns
                EquipmentPlugin.Instance.Preferences.EquipmentView.List.Columns = ListColumnInfo.NewColumns(EquipmentPlugin.Instance.Preferences.EquipmentView.List.Columns, ls.SelectedColumns,
                    MainView.AllColumns.Values);
                EquipmentPlugin.Instance.Preferences.EquipmentView.List.NumLockedColumns = ls.NumFixedColumns;
                ConfigureTreeColumns(EquipmentPlugin.Instance.Preferences.EquipmentView.List.Columns, EquipmentPlugin.Instance.Preferences.EquipmentView.List.NumLockedColumns);

                // Update Group By now
                try
                {
                    // Any exception from storing or parsing the chosen grouping is caught and
                    // ignored, so the column changes above still stand.
                    EquipmentPlugin.Instance.Preferences.EquipmentView.List.GroupBy = ls.SelectedGroupBy;
                    SetGroupBy((GroupBy)Enum.Parse(typeof(GroupBy), EquipmentPlugin.Instance.Preferences.EquipmentView.List.GroupBy));
                }
                catch { };
            }
        }

        /// <summary>
        /// The menu item's Tag holds the enum name string set in RefreshTreeContextMenu, which is
        /// stored as the preference and then parsed back to apply the grouping.
        /// </summary>
        void treeEquipmentList_ContextMenu_GroupBy(object sender, EventArgs e)
        {
            ToolStripMenuItem i = (ToolStripMenuItem)sender;
            EquipmentPlugin.Instance.Preferences.EquipmentView.List.GroupBy = (string)i.Tag;
            SetGroupBy((GroupBy)Enum.Parse(typeof(GroupBy), EquipmentPlugin.Instance.Preferences.EquipmentView.List.GroupBy));
        }

        /// <summary>
        /// The Tag on each photo size item holds an ImageThumbnailSize value, assigned when the
        /// menu was built.
        /// </summary>
        void treeEquipmentList_ContextMenu_PhotoSize(object sender, EventArgs e)
        {
            ToolStripMenuItem i = (ToolStripMenuItem)sender;
            SetListImageSize((ImageThumbnailSize)i.Tag);
        }

        /// <summary>
        /// Clicking the current sort column flips the direction, while clicking another column
        /// sorts it ascending; for example a list sorted by one column, clicked twice on a second
        /// column, ends up sorting that second column descending.
        /// </summary>
        void treeEquipmentList_ColumnClicked(object sender, VisualData.TreeList.ColumnEventArgs e)
        {
            if (e.Column != null)
            {
                EquipmentComparer newSort = null;
                if (EquipmentPlugin.Instance.Preferences.EquipmentView.List.SortColumn.Equals(e.Column.Id))
                {
                    // Toggle Ascend
                    EquipmentPlugin.Instance.Preferences.EquipmentView.List.SortAscend = !EquipmentPlugin.Instance.Preferences.EquipmentView.List.SortAscend;
                }
                else
                {
                    EquipmentPlugin.Instance.Preferences.EquipmentView.List.SortAscend = true;
                }
                // The direction preference is already updated at this point; the sort column
                // preference and the comparer change only when Create accepts the column.
                newSort = EquipmentComparer.Create(logbook, e.Column.Id, EquipmentPlugin.Instance.Preferences.EquipmentView.List.SortAscend);
                if (newSort != null)
                {
                    // Apply new sort
                    EquipmentPlugin.Instance.Preferences.EquipmentView.List.SortColumn = e.Column.Id;
                    comparer = newSort;
                    RefreshEquipmentItemsListRowData();
                }
            }
        }

        /// <summary>
        /// Stores the new width on the first column preference whose id matches; when no preference
        /// matches, nothing is saved.
        /// </summary>
        void treeEquipmentList_ColumnResized(object sender, VisualData.TreeList.ColumnEventArgs e)
        {
            if (e.Column != null)
            {
                foreach (ListColumnPreferences option in EquipmentPlugin.Instance.Preferences.EquipmentView.List.Columns)
                {
                    if (option.Id == e.Column.Id) { option.Width = e.Column.Width; break; }
                }
            }
        }

        #region Item Keyboard Events

        /// <summary>
        /// The detail panel is updated before listeners hear of the change, so they see it already
        /// showing the new selection.
        /// </summary>
        void treeEquipmentList_SelectedChanged(object sender, EventArgs e)
        {
            RefreshSelectedEquipmentItemDetails();
            if (SelectedChanged != null) SelectedChanged(this, e);
            if (SelectedItemsChanged != null) SelectedItemsChanged(this, e);
        }

        void treeEquipmentList_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                // This control is passed in as the selection provider, so the remove action works
                // on whatever the tree has selected.
                RemoveEquipmentItemAction action = new RemoveEquipmentItemAction(
                    EquipmentPlugin.Instance.Application, this);
                action.Run(Rectangle.Empty);
            }
        }

        #endregion

        #endregion

        #endregion

        #region Implementation - Functions

        /// <summary>
        /// Stores the logbook and subscribes to its data changes when it is not null; a null
        /// logbook leaves the tree empty.
        /// </summary>
        private void SetLogbook(CommonData.Fitness.ILogbook logbook)
        {
            this.logbook = logbook;
            if (logbook != null)
            {
                // Register for Logbook changes
                ((CommonData.INotifyDataChanged)logbook).DataChanged +=
                    new DravoVanSoftware.Common.Data.NotifyDataChangedEventHandler(logbook_DataChanged);
            }

            // Runs for null as well, so switching to no logbook empties the list and the details.
            RefreshEquipmentItemsListRowData();
        }

        /// <summary>
        /// When the grouping really changes, the label provider, expand buttons, rows and context
        /// menu are all updated to match it.
        /// </summary>
        private void SetGroupBy(GroupBy groupBy)
        {
            if (this.groupBy != groupBy)
            {
                this.groupBy = groupBy;
                treeEquipmentItemsLabelProvider.GroupBy = groupBy;
                // Plus and minus buttons only make sense when rows are nested under groups.
                treeEquipmentList.ShowPlusMinus = (groupBy != GroupBy.None);
                RefreshEquipmentItemsListRowData();
                RefreshTreeContextMenu();
            }
        }

        /// <summary>
        /// Returns null both when nothing is selected and when the selected row is a group.
        /// </summary>
        private CommonData.Fitness.IEquipmentItem SelectedEquipmentItem()
        {
            object selected = SelectedItem;
            if (selected is CommonData.Fitness.IEquipmentItem) 
                return (CommonData.Fitness.IEquipmentItem)selected; 
            return null;
        }

        /// <summary>
        /// Built fresh on every read; each Id is the GroupBy enum name that SetGroupBy parses back,
        /// and the list order sets the order of both the menu entries and the dialog choices.
        /// </summary>
        private IList<GroupByInfo> GroupByItems
        {
            get
            {
                IList<GroupByInfo> list = new List<GroupByInfo>();
                list.Add(new GroupByInfo(GroupBy.None.ToString(), VisualData.CommonResources.Text.LabelNone, false));
                list.Add(new GroupByInfo(GroupBy.InUse.ToString(), Properties.Resources.Common_Label_InUse, false));
                list.Add(new GroupByInfo(GroupBy.Type.ToString(), VisualData.CommonResources.Text.LabelType, false));
                list.Add(new GroupByInfo(GroupBy.Brand.ToString(), Properties.Resources.Common_Label_Brand, false));
                list.Add(new GroupByInfo(GroupBy.Usage.ToString(), Properties.Resources.Common_Label_Usage, false));
                return list;
            }
        }

        #region Tree Management

        /// <summary>
        /// Replaces the whole context menu each time, so the check marks for photo size and
        /// grouping always match the current state.
        /// </summary>
        private void RefreshTreeContextMenu()
        {
            treeEquipmentList.ContextMenuStrip = new STContextMenu(theme);

            // Copy Text
            treeEquipmentList.ContextMenuStrip.Items.Add(
                Actions.TreeListActions.CopyTextToClipboard.MenuItem(treeEquipmentList));

            treeEquipmentList.ContextMenuStrip.Items.Add(new ToolStripSeparator());

            // Equipment Photo Size (extra sub menu)
            ToolStripMenuItem[] photoSizes = new ToolStripMenuItem[]{
                new ToolStripMenuItem(VisualData.CommonResources.Text.LabelNone, null, new EventHandler(treeEquipmentList_ContextMenu_PhotoSize)),
                new ToolStripMenuItem(VisualData.CommonResources.Text.LabelSmall, null, new EventHandler(treeEquipmentList_ContextMenu_PhotoSize)),
                new ToolStripMenuItem(VisualData.CommonResources.Text.LabelMedium, null, new EventHandler(treeEquipmentList_ContextMenu_PhotoSize)),
                new ToolStripMenuItem(VisualData.CommonResources.Text.LabelLarge, null, new EventHandler(treeEquipmentList_ContextMenu_PhotoSize))
            };
            // The tags map each menu entry to a size in the same order as the labels above.
            photoSizes[0].Tag = ImageThumbnailSize.None;
            photoSizes[1].Tag = ImageThumbnailSize.Small;
            photoSizes[2].Tag = ImageThumbnailSize.Medium;
            photoSizes[3].Tag = ImageThumbnailSize.Large;
            // Tag holds a boxed ImageThumbnailSize, and Equals against the stored preference
            // checks the entry whose size is currently used.
            foreach (ToolStripMenuItem i in photoSizes)
                if (i.Tag.Equals(EquipmentPlugin.Instance.Preferences.EquipmentView.List.ImageSize))
                    i.Checked = true;

            treeEquipmentList.ContextMenuStrip.Items.Add(new
                ToolStripMenuItem(Properties.Resources.Common_Label_PhotoSize, VisualData.CommonResources.Images.Camera16, photoSizes));
            treeEquipmentList.ContextMenuStrip.Items.Add(new ToolStripSeparator());

            // Group (extra sub menu)
            IList<GroupByInfo> groups = GroupByItems;
            // One submenu entry per grouping choice; the entry whose Id equals the current
            // grouping's name is checked.
            ToolStripMenuItem[] itemGroup = new ToolStripMenuItem[groups.Count];
            for (int i = 0; i < groups.Count; i++)
            {
                itemGroup[i] = new ToolStripMenuItem(groups[i].Text, null, new EventHandler(treeEquipmentList_ContextMenu_GroupBy));
                itemGroup[i].Tag = groups[i].Id;
                itemGroup[i].Checked = groupBy.ToString() == groups[i].Id;
            }
            treeEquipmentList.ContextMenuStrip.Items.Add(new
                ToolStripMenuItem(VisualData.CommonResources.Text.LabelGroupBy, VisualData.CommonResources.Images.Hierarchy16, itemGroup));

            // Settings
            treeEquipmentList.ContextMenuStrip.Items.Add(
                new ToolStripMenuItem(Properties.Resources.Common_Action_ListSettings,
                                      VisualData.CommonResources.Images.Table16,
                                      new EventHandler(treeEquipmentList_ContextMenu_ListSettings)));
        }

        /// <summary>
        /// Rebuilds every column from the saved preferences inside Begin and EndUpdate, so the tree
        /// redraws once at the end.
        /// </summary>
        private void ConfigureTreeColumns(IList<ListColumnPreferences> columns, int numLocked)
        {
            try
            {
                treeEquipmentList.BeginUpdate();
                treeEquipmentList.Columns.Clear();

                IDictionary<string, VisualData.IListColumnDefinition> allColumns = MainView.AllColumns;
                bool first = true;
                foreach (ListColumnPreferences option in columns)
                {
                    // Saved ids that have no known column definition are skipped without error.
                    if (allColumns.ContainsKey(option.Id))
                    {
                        // First column always align left
                        StringAlignment align = first ? StringAlignment.Near : allColumns[option.Id].Align;
                        VisualData.TreeList.Column column = new VisualData.TreeList.Column(allColumns[option.Id].Id,
                            allColumns[option.Id].Text(option.Id), option.Width, align);
                        // A column can be clicked for sorting only if the comparer supports it for
                        // this logbook; the result depends on the logbook field, which can still
                        // be null when the constructor calls this.
                        column.CanSelect = EquipmentComparer.IsValidColumn(logbook, option.Id);
                        treeEquipmentList.Columns.Add(column);
                        first = false;
                    }
                }
                // The finally block makes sure the tree leaves update mode even if building the
                // columns throws.
                treeEquipmentList.NumLockedColumns = numLocked;
            }
            finally
            {
                treeEquipmentList.EndUpdate();
            }
        }

        /// <summary>
        /// Updates only the header text of the existing columns, keeping their widths and order;
        /// columns without a known definition keep their old text.
        /// </summary>
        private void RefreshTreeColumnNames()
        {
            foreach (VisualData.TreeList.Column column in treeEquipmentList.Columns)
            {
                if (MainView.AllColumns.ContainsKey(column.Id))
                    column.Text = MainView.AllColumns[column.Id].Text(column.Id);
            }
        }

        #region Update TreeList Data

        /// <summary>
        /// Rebuilds the tree rows from the logbook with the current grouping and sort, keeping or
        /// setting the selection and clearing the label cache along the way.
        /// </summary>
        private void RefreshEquipmentItemsListRowData()
        {
            // RowData
            if (logbook == null || logbook.Equipment.Count == 0)
            {
                // With no logbook or no equipment the tree is emptied; if no selection was
                // cleared, the details are refreshed here directly so the panel still gets
                // cleared.
                treeEquipmentList.RowData = null;
                if (SelectedItem != null)
                    treeEquipmentList.Selected = null;
                else
                    RefreshSelectedEquipmentItemDetails();
                return;
            }
            try
            {
                // The sort arrow is shown on the saved sort column in the saved direction.
                treeEquipmentList.BeginUpdate();
                treeEquipmentList.SetSortIndicator(EquipmentPlugin.Instance.Preferences.EquipmentView.List.SortColumn,
                                            EquipmentPlugin.Instance.Preferences.EquipmentView.List.SortAscend);

                // Cached EquipmentInfo values can be out of date after the data has changed, so
                // they are all dropped before the rows are set.
                treeEquipmentItemsLabelProvider.ClearAllCachedInfo();
                // Read before RowData is replaced: it is true only when the tree held no rows
                // before this rebuild.
                bool initSelection = treeEquipmentList.RowData == null;

                // The flat list is a SortedList keyed by the items themselves, so the comparer
                // must never report two different items as equal, because Add throws on a
                // duplicate key.
                if (groupBy == GroupBy.None)
                {
                    // Single flat list
                    SortedList<CommonData.Fitness.IEquipmentItem, CommonData.Fitness.IEquipmentItem> activities = new SortedList<CommonData.Fitness.IEquipmentItem, CommonData.Fitness.IEquipmentItem>(comparer);
                    foreach (CommonData.Fitness.IEquipmentItem item in logbook.Equipment)
                    {
                        // Items with a PartOf value are left out of the flat list, so only
                        // top-level equipment appears there.
                        if (item.PartOf == null)
                            activities.Add(item, item);
                    }
                    treeEquipmentList.RowData = activities.Values;
                }
                else
                {
                    // In grouped mode the grouping and ordering of the rows are left to
                    // GroupItems, which gets the same comparer.
                    treeEquipmentList.RowData = GroupedEquipmentItems.GroupItems(logbook.Equipment, groupBy, comparer);
                }
                // Keeps the current selection scrolled into view after the rows are replaced.
                treeEquipmentList.EnsureVisible(SelectedItem);

                if (initSelection || groupBy != priorGroupBy)
                {
                    // Always select first item initially (or when switch between child/tree modes)
                    IList list = treeEquipmentList.ContentProvider.GetElements(treeEquipmentList.RowData);
                    if (list != null)
                    {
                        IEnumerator enumerator = list.GetEnumerator();
                        // Selects the first top-level row, which is a group header in grouped
                        // mode, and only when it is not null.
                        if (enumerator.MoveNext() && enumerator.Current != null)
                        {
                            object first = enumerator.Current;
                            treeEquipmentList.Selected = new object[] { first };
                        }
                        // In grouped mode every top-level group is expanded when the list is first
                        // filled or the grouping changes.
                        if (groupBy != GroupBy.None && list.Count > 0)
                        {
                            treeEquipmentList.Expanded = list;
                        }
                    }
                }
                // Recorded on every successful rebuild, so a later rebuild with the same grouping
                // keeps the user's selection.
                priorGroupBy = groupBy;
            }
            finally
            {
                treeEquipmentList.EndUpdate();
            }
        }

        /// <summary>
        /// Provides cell text and images for the equipment tree: group header names in the first
        /// column, and per-item values worked out from EquipmentInfo, which is cached per item
        /// between row-data refreshes.
        /// </summary>
        private class GroupedEquipmentItemsLabelProvider : EquipmentItemListLabelProviderBase
        {
            /// <summary>
            /// Set through the GroupBy property by SetGroupBy; group header text is overridden only
            /// while this is not None.
            /// </summary>
            GroupBy groupBy;
            /// <summary>
            /// Maps each item to its computed EquipmentInfo, so the many columns of one row share a
            /// single computation; it is emptied on every row-data refresh.
            /// </summary>
            IDictionary<CommonData.Fitness.IEquipmentItem, CommonData.Fitness.EquipmentInfo> cache =
                new Dictionary<CommonData.Fitness.IEquipmentItem, CommonData.Fitness.EquipmentInfo>();

            public GroupedEquipmentItemsLabelProvider(VisualData.TreeList tree, 
                ImageThumbnailSize imageSize)
                : base(tree, imageSize)
			{
			}

            #region Cached Label Info

            public void ClearAllCachedInfo()
            {
                cache.Clear();
            }

            #endregion

            #region ILableProvider Members

            /// <summary>
            /// Columns handled here return their own text, and any other column, or a group row in
            /// most of these columns, falls through to the base provider.
            /// </summary>
            public override string GetText(object element, VisualData.TreeList.Column column)
            {
                // Custom overrides for Group column
                if (groupBy != GroupBy.None && element is GroupedEquipmentItems)
                {
                    // The group name goes into whichever column is currently first, whatever that
                    // column's id is.
                    int columnIndex = column.Parent.Columns.IndexOf(column);
                    if (columnIndex == 0) // Group Name
                    {
                        string text = ((GroupedEquipmentItems)element).GroupName;
						// A group whose name is blank or only whitespace shows the localized none
						// label in parentheses instead.
						if (text.Trim().Length == 0) text = VisualData.CommonResources.Text.LabelNoneParens;
                        return text;
                    }
                }

                //computed on-demand columns
                if (column.Id == MainView.ColumnIds.ExpectedLife)
                {
                    // Units are read on every call, so a repaint after a units change shows the
                    // new units without clearing the cache.
                    DataMeasurement.Length.Units units = EquipmentPlugin.Instance.Application.SystemPreferences.DistanceUnits;
                    if (element is CommonData.Fitness.IEquipmentItem)
                    {
                        CommonData.Fitness.EquipmentInfo info = GetInfo((CommonData.Fitness.IEquipmentItem)element);
                        return info.ExpectedLifeText(units);
                    }
                    else
                    {
                        return "";
                    }
                }
                else if (column.Id == MainView.ColumnIds.LifeRemainingStatus)
                {
                    // This column shows only an image, which GetImage supplies, so it has no text.
                    return null;
                }
                else if (column.Id == MainView.ColumnIds.TotalUse)
                {
                    if (element is CommonData.Fitness.IEquipmentItem)
                    {
                        CommonData.Fitness.EquipmentInfo info = GetInfo((CommonData.Fitness.IEquipmentItem)element);
                        return info.TotalUseText(EquipmentPlugin.Instance.Application.SystemPreferences.DistanceUnits);
                    }
                }
                else if (column.Id == MainView.ColumnIds.TotalUseTime)
                {
                    if (element is CommonData.Fitness.IEquipmentItem)
                    {
                        CommonData.Fitness.EquipmentInfo info = GetInfo((CommonData.Fitness.IEquipmentItem)element);
						return DataMeasurement.Time.ToString(info.CurrentUseTime);
                    }
                }
                else if (column.Id == MainView.ColumnIds.TotalUseDistance)
                {
                    if (element is CommonData.Fitness.IEquipmentItem)
                    {
                        CommonData.Fitness.EquipmentInfo info = GetInfo((CommonData.Fitness.IEquipmentItem)element);
                        DataMeasurement.Length.Units units = EquipmentPlugin.Instance.Application.SystemPreferences.DistanceUnits;
                        // The stored kilometres are converted to the user's units and rounded to a
                        // whole number before formatting; for example 1234.6 kilometres shown in
                        // kilometres becomes 1235.
                        double dist = Math.Round(DataMeasurement.Length.Convert(info.CurrentUseKilometers, DataMeasurement.Length.Units.Kilometer, units));
                        return DataMeasurement.Length.ToString(dist, units, "N0");
                    }
                }
                else if (column.Id == MainView.ColumnIds.LastUsed)
                {
                    if (element is CommonData.Fitness.IEquipmentItem)
                    {
                        CommonData.Fitness.EquipmentInfo info = GetInfo((CommonData.Fitness.IEquipmentItem)element);
                        DateTime dt = info.LastUsed;
                        // DateTime.MinValue marks an item that has never been used, and it is
                        // shown as an empty cell.
                        if (dt != DateTime.MinValue)
                        {
                            return dt.ToShortDateString();
                        }
                        else
                        {
                            return "";
                        }
                    }
                }
                else if (column.Id == MainView.ColumnIds.Usage)
                {
                    if (element is CommonData.Fitness.IEquipmentItem)
                    {
                        CommonData.Fitness.EquipmentInfo info = GetInfo((CommonData.Fitness.IEquipmentItem)element);
                        return info.UsageText;
                    }
                }
                else if (column.Id == MainView.ColumnIds.LifeRemaining)
                {
                    if (element is CommonData.Fitness.IEquipmentItem)
                    {
                        CommonData.Fitness.EquipmentInfo info = GetInfo((CommonData.Fitness.IEquipmentItem)element);
                        return info.LifeRemainingText(EquipmentPlugin.Instance.Application.SystemPreferences.DistanceUnits);
                    }
                }
                else if (column.Id == MainView.ColumnIds.ReplacementDate)
                {
                    if (element is CommonData.Fitness.IEquipmentItem)
                    {
                        CommonData.Fitness.EquipmentInfo info = GetInfo((CommonData.Fitness.IEquipmentItem)element);
                        DateTime dt = info.ReplacementDate;
                        // DateTime.MaxValue marks an item with no replacement date, shown as
                        // empty; a date more than 547 days ahead, that is 365 plus 182 days, shows
                        // a fixed resource text instead of the date itself.
                        if (dt != DateTime.MaxValue)
                        {
                            if ((dt - DateTime.Today).TotalDays > 547)
                            {
                                return Properties.Resources.UI_Views_Equipment_MainWindow_GroupedEquipmentItemsLabelProvider_18MonthsFromNow;
                            }
                            else
                            {
                                return dt.ToShortDateString();
                            }
                        }
                        else
                        {
                            return "";
                        }
                    }
                }
                else if (column.Id == MainView.ColumnIds.DatePurchased)
                {
                    if (element is CommonData.Fitness.IEquipmentItem)
                    {
                        DateTime dt = ((CommonData.Fitness.IEquipmentItem)element).DatePurchased;
                        if (dt != DateTime.MinValue)
                        {
                            // A DatePurchased of MinValue means no date was entered; any other
                            // value is converted to local time before formatting, and group rows
                            // get an empty string.
                            return dt.ToLocalTime().ToShortDateString();
                        }
                    }
                    return "";
                }
                else if (column.Id == MainView.ColumnIds.Age)
                {
                    if (element is CommonData.Fitness.IEquipmentItem)
                    {
                        CommonData.Fitness.EquipmentInfo info = GetInfo((CommonData.Fitness.IEquipmentItem)element);
                        return info.Age;
                    }
                }
                else if (column.Id == MainView.ColumnIds.InUse)
                {
                    if (element is CommonData.Fitness.IEquipmentItem)
                    {
                        if (((CommonData.Fitness.IEquipmentItem)element).InUse)
                            return VisualData.CommonResources.Text.LabelYes;
                        else
                            return VisualData.CommonResources.Text.LabelNo;
                    }
                }
                else if (column.Id == MainView.ColumnIds.NumActivities)
                    if (element is CommonData.Fitness.IEquipmentItem)
                        return ((CommonData.Fitness.IEquipmentItem)element).ActivitiesUsedWith.Count.ToString();
                // Reached for group rows in the item-only columns and for every column not handled
                // above.
                return base.GetText(element, column);
            }

            /// <summary>
            /// Equipment rows take the base image first, such as a photo thumbnail; only when there
            /// is none does the life-remaining column get a status light, and group rows never get
            /// an image.
            /// </summary>
            public override Image GetImage(object element, VisualData.TreeList.Column column)
            {
                if (element is CommonData.Fitness.IEquipmentItem)
                {
                    Image image = base.GetImage(element, column);
                    if (image != null) return image;

                    if (column.Id == MainView.ColumnIds.LifeRemainingStatus)
                    {
                        CommonData.Fitness.IEquipmentItem item = (CommonData.Fitness.IEquipmentItem)element;
                        // A new EquipmentInfo is built here rather than read through the cache.
                        CommonData.Fitness.EquipmentInfo info = new CommonData.Fitness.EquipmentInfo(item);
                        // Each of the three status values maps to one icon; any other value falls
                        // through and yields no image.
                        switch (info.LifeRemainingStatus)
                        {
                            case CommonData.Fitness.EquipmentInfo.LifeRemainingStatusType.GREEN:
                                return Properties.Resources.Image_16_GreenLight;
                            case CommonData.Fitness.EquipmentInfo.LifeRemainingStatusType.YELLOW:
                                return VisualData.CommonResources.Images.Yeild16;
                            case CommonData.Fitness.EquipmentInfo.LifeRemainingStatusType.RED:
                                return VisualData.CommonResources.Images.Error16;
                        }
                    }
                }
                return null;
            }
            #endregion

            /// <summary>
            /// Write-only, because only SetGroupBy needs to change the grouping here.
            /// </summary>
            public GroupBy GroupBy { set { groupBy = value; } }

            /// <summary>
            /// Computes an item's info on first request and returns the same instance until
            /// ClearAllCachedInfo is called.
            /// </summary>
            private CommonData.Fitness.EquipmentInfo GetInfo(CommonData.Fitness.IEquipmentItem item)
            {
                if (cache.ContainsKey(item))
                {
                    return cache[item];
                }
                else
                {
                    CommonData.Fitness.EquipmentInfo info = new CommonData.Fitness.EquipmentInfo(item);
                    cache.Add(item, info);
                    return info;
                }
            }
        }

        /// <summary>
        /// Clears the detail panel when nothing is selected, and otherwise shows either one item or
        /// a whole group; a selected row of any other type leaves the panel unchanged.
        /// </summary>
        private void RefreshSelectedEquipmentItemDetails()
        {
            object selected = SelectedItem;
            if (selected == null) panelEquipmentDetail.ClearAll();
            else if (selected is CommonData.Fitness.IEquipmentItem) panelEquipmentDetail.ShowEquipmentItem((CommonData.Fitness.IEquipmentItem)selected);
            else if (selected is GroupedEquipmentItems) panelEquipmentDetail.ShowEquipmentItemGroup((GroupedEquipmentItems)selected);
        }
        #endregion

        /// <summary>
        /// The new size is saved first, then the menu is rebuilt so its check mark moves.
        /// </summary>
        private void SetListImageSize(ImageThumbnailSize imageSize)
        {
            EquipmentPlugin.Instance.Preferences.EquipmentView.List.ImageSize = imageSize;
            RefreshTreeContextMenu();
            // Both the renderer and the label provider hold their own copy of the size, so both
            // must be updated before the repaint.
            treeEquipmentListRowDataRenderer.ImageSize = imageSize;
            treeEquipmentItemsLabelProvider.ImageSize = imageSize;
            treeEquipmentList.Invalidate();
        }
        #endregion

        #endregion

    }
}
