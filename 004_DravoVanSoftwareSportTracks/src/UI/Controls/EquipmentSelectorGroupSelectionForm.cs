/*
 * Shows a dialog that lists each distinct combination of in-use equipment found on the logbook's
 * activities, plus each in-use item with no activities, so the user can pick one combination.
 * RefreshRowData rebuilds the rows whenever the logbook or the sort changes. EquipmentGroupRow
 * identifies a combination by a key string built from its items' sorted reference ids, so
 * activities using the same items in any order fold into one row that counts them and tracks the
 * latest start. The sort column, sort direction and window size are static, so they carry over to
 * the next instance of the form. A nested renderer draws the cells, using the theme and distance
 * units set on the form at paint time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI.Comparer;
using DravoVanSoftware.SportTracks.UI.Content;
using Button=DravoVanSoftware.Common.Visuals.Button;
using Panel=System.Windows.Forms.Panel;
using Color=System.Drawing.Color;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
    /// <summary>
    /// Form that allows the user to choose a grouping of equipment items.
    /// </summary>
    internal class EquipmentSelectorGroupSelectionForm : Form
    {
        /// <summary>
        /// These ids drive both the sort switch in RefreshRowData and the cell switch in the
        /// renderer's DrawCell, so a renamed id must be changed in both places.
        /// </summary>
        private const string ColumnId_Items = "Items";
        private const string ColumnId_LastUsed = "LastUsedDate";
        private const string ColumnId_NumActivities = "NumActivities";

        /// <summary>
        /// Static, so the size saved on OK or Cancel is applied by RestoreFormSize in the next
        /// instance; it stays null until a size is first saved.
        /// </summary>
        private static System.Drawing.Size? windowSize = null;
        /// <summary>
        /// Shared by every instance of the form; the default is last used, descending, so the most
        /// recently used group comes first.
        /// </summary>
        private static string sortColumnId = ColumnId_LastUsed;
        private static bool sortAscend = false;

        private System.ComponentModel.IContainer components;
        private Button okButton;
        private Button cancelButton;
        private ToolTip toolTip;
        private TableLayoutPanel buttonTableLayoutPanel;
        private TreeList equipmentList;

        /// <summary>
        /// Null until ThemeChanged is called; OnPaint reads it, and so does the renderer when it
        /// draws the items cell.
        /// </summary>
        private ITheme theme;
        private ILogbook logbook;
        /// <summary>
        /// Read only by the renderer at paint time, which is why its setter only invalidates the
        /// list.
        /// </summary>
        private Length.Units distanceUnits;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; the placeholder texts set here are replaced by localized resources in
        /// the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.toolTip = new ToolTip(this.components);
            this.buttonTableLayoutPanel = new TableLayoutPanel();
            this.equipmentList = new TreeList();
            this.buttonTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right));
            this.okButton.BackColor = Color.Transparent;
            this.okButton.BorderColor = Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.okButton.CenterImage = null;
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.HyperlinkStyle = false;
            this.okButton.ImageMargin = 2;
            this.okButton.LeftImage = null;
            this.okButton.Location = new Point(554, 0);
            this.okButton.Margin = new Padding(3, 0, 3, 0);
            this.okButton.Name = "okButton";
            this.okButton.PushStyle = true;
            this.okButton.RightImage = null;
            this.okButton.Size = new Size(75, 23);
            this.okButton.TabIndex = 1000;
            this.okButton.Text = "Ok";
            this.okButton.TextAlign = StringAlignment.Center;
            this.okButton.TextLeftMargin = 2;
            this.okButton.TextRightMargin = 2;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right));
            this.cancelButton.BackColor = Color.Transparent;
            this.cancelButton.BorderColor = Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.cancelButton.CenterImage = null;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.HyperlinkStyle = false;
            this.cancelButton.ImageMargin = 2;
            this.cancelButton.LeftImage = null;
            this.cancelButton.Location = new Point(635, 0);
            this.cancelButton.Margin = new Padding(3, 0, 3, 0);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.PushStyle = true;
            this.cancelButton.RightImage = null;
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.TabIndex = 1001;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.TextAlign = StringAlignment.Center;
            this.cancelButton.TextLeftMargin = 2;
            this.cancelButton.TextRightMargin = 2;
            // 
            // buttonTableLayoutPanel
            // 
            this.buttonTableLayoutPanel.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.buttonTableLayoutPanel.BackColor = Color.Transparent;
            this.buttonTableLayoutPanel.ColumnCount = 3;
            this.buttonTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.buttonTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.buttonTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.buttonTableLayoutPanel.Controls.Add(this.cancelButton, 2, 0);
            this.buttonTableLayoutPanel.Controls.Add(this.okButton, 1, 0);
            this.buttonTableLayoutPanel.Location = new Point(9, 367);
            this.buttonTableLayoutPanel.Name = "buttonTableLayoutPanel";
            this.buttonTableLayoutPanel.RowCount = 1;
            this.buttonTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.buttonTableLayoutPanel.Size = new Size(713, 23);
            this.buttonTableLayoutPanel.TabIndex = 8;
            // 
            // equipmentList
            // 
            this.equipmentList.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.equipmentList.BackColor = Color.Transparent;
            this.equipmentList.Border = ControlBorder.Style.SolidLight;
            this.equipmentList.CheckBoxes = false;
            this.equipmentList.DefaultIndent = 15;
            this.equipmentList.DefaultRowHeight = 48;
            this.equipmentList.HeaderRowHeight = 21;
            this.equipmentList.Location = new Point(12, 12);
            this.equipmentList.MultiSelect = false;
            this.equipmentList.Name = "equipmentList";
            this.equipmentList.NumHeaderRows = TreeList.HeaderRows.TwoLines;
            this.equipmentList.NumLockedColumns = 0;
            this.equipmentList.RowAlternatingColors = false;
            this.equipmentList.RowHotlightColor = Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(49)))), ((int)(((byte)(106)))), ((int)(((byte)(197)))));
            this.equipmentList.RowHotlightColorText = SystemColors.HighlightText;
            this.equipmentList.RowHotlightMouse = false;
            this.equipmentList.RowSelectedColor = SystemColors.Highlight;
            this.equipmentList.RowSelectedColorText = SystemColors.HighlightText;
            this.equipmentList.RowSeparatorLines = true;
            this.equipmentList.ShowLines = false;
            this.equipmentList.ShowPlusMinus = false;
            this.equipmentList.Size = new Size(707, 333);
            this.equipmentList.TabIndex = 9;
            // 
            // EquipmentSelectorGroupSelectionForm
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(731, 395);
            this.Controls.Add(this.equipmentList);
            this.Controls.Add(this.buttonTableLayoutPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(450, 300);
            this.Name = "EquipmentSelectorGroupSelectionForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "NOTRANSLATE: Dialog Title";
            this.buttonTableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The order matters: columns must exist before SetFirstColumnWidth can size them, and
        /// RefreshRowData runs here with no logbook, so the list starts empty and OK starts
        /// disabled.
        /// </summary>
        public EquipmentSelectorGroupSelectionForm()
        {
            InitializeComponent();

            // Replaces the placeholder title and button texts that InitializeComponent set.
            Text = SportTracks.Properties.Resources.UI_Controls_EquipmentSelector_SelectByGroup_Text;
            okButton.Text = CommonResources.Text.ActionOk;
            cancelButton.Text = CommonResources.Text.ActionCancel;

            // Hook up event listeners
            okButton.Click += new EventHandler(OnOkButtonClick);
            cancelButton.Click += new EventHandler(OnCancelButtonClick);

            // Uses the static sort state, so a reopened dialog shows the previous sort on its
            // header.
            equipmentList.SetSortIndicator(sortColumnId, sortAscend);
            equipmentList.RowDataRenderer = new EquipmentListRowDataRenderer(this, equipmentList);
            equipmentList.Columns.Add(new TreeList.Column(ColumnId_Items, CommonResources.Text.LabelEquipment, 100, StringAlignment.Center));
            equipmentList.Columns.Add(new TreeList.Column(ColumnId_LastUsed, SportTracks.Properties.Resources.Common_Label_LastUsed, 100, StringAlignment.Center));
            equipmentList.Columns.Add(new TreeList.Column(ColumnId_NumActivities, CommonResources.Text.LabelNumActivities, 100, StringAlignment.Center));
            foreach (TreeList.Column col in equipmentList.Columns)
            {
                col.CanSelect = true;
            }
            equipmentList.ColumnClicked += new TreeList.ColumnEventHandler(OnEquipmentListColumnClicked);
            equipmentList.ColumnResized += new TreeList.ColumnEventHandler(OnEquipmentListColumnResized);
            // Keeps OK enabled only while a row is selected.
            equipmentList.SelectedItemsChanged += delegate
            {
                RefreshOkButtonStatus();
            };
            equipmentList.DoubleClick += new EventHandler(OnEquipmentListDoubleClick);

            // Returns early unless all three columns have been added above.
            SetFirstColumnWidth();

            RefreshRowData();

            RefreshOkButtonStatus();

            // Applied last, so the restored size triggers OnResize and refits the first column.
            RestoreFormSize();
        }

        /// <summary>
        /// Stores the theme for OnPaint and the items renderer, then passes it on to the list.
        /// </summary>
        public void ThemeChanged(ITheme theme)
        {
            this.theme = theme;
            this.BackColor = theme.Control;
            equipmentList.ThemeChanged(theme);
        }

        /// <summary>
        /// Supplies the logbook that is used to select equipment.  May supply null to clear the list.
        /// </summary>
        public ILogbook Logbook
        {
            set
            {
                // Setting null clears the rows; any other logbook rebuilds and re-sorts them
                // straight away.
                this.logbook = value;
                RefreshRowData();
            }
        }

        public Length.Units DistanceUnits
        {
            set
            {
                // Units only change drawing, so a repaint is enough and the rows are not rebuilt.
                this.distanceUnits = value;
                equipmentList.Invalidate();
            }
        }

        public IList<IEquipmentItem> SelectedEquipmentItems
        {
            get
            {
                // MultiSelect is false, so at most one row can be selected; when no group row
                // comes back, a new empty list is returned rather than null.
                EquipmentGroupRow groupRow = CollectionUtils.GetSingleItemOfType<EquipmentGroupRow>(equipmentList.SelectedItems);
                if (groupRow != null)
                {
                    // This is the row's own sorted list, not a copy.
                    return groupRow.Items;
                }
                return new List<IEquipmentItem>();
            }
        }

        // DrawButtonRowBackground needs to be called at the end, OnPaint exposes the graphics object.
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Without a theme the button row background is not drawn.
            if (theme != null)
            {
                MessageDialog.DrawButtonRowBackground(e.Graphics, this, theme);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Resize the first column to take up the whole width now
            SetFirstColumnWidth();
        }

        protected virtual void OnEquipmentListColumnClicked(object sender, TreeList.ColumnEventArgs e)
        {
            if (e.Column == null)
            {
                return;
            }

            if (!CanSortColumn(e.Column.Id))
            {
                return;
            }

            // Clicking the current column flips the direction. A new column starts ascending for
            // the items column (names A to Z) and descending for the date and count columns
            // (newest or busiest first).
            if (sortColumnId.Equals(e.Column.Id))
            {
                // Toggle the order
                sortAscend = !sortAscend;
            }
            else
            {
                sortColumnId = e.Column.Id;
                if (sortColumnId == ColumnId_Items)
                {
                    sortAscend = true;
                }
                else
                {
                    sortAscend = false;
                }
            }
            SetSortInfo(sortColumnId, sortAscend);
        }

        /// <summary>
        /// Hook for subclasses; the base allows every column to be sorted.
        /// </summary>
        protected virtual bool CanSortColumn(string columnId)
        {
            return true;
        }

        private void OnEquipmentListColumnResized(object sender, TreeList.ColumnEventArgs e)
        {
            // Resize the first column to take up the whole width now
            SetFirstColumnWidth();
        }

        private void OnEquipmentListDoubleClick(object sender, EventArgs e)
        {
            // Acts only with a selection and goes through the OK handler, so ProcessOkButton and
            // the size save still apply.
            if (equipmentList.SelectedItems.Count > 0)
            {
                // Attempt to hide
                OnOkButtonClick(sender, e);
            }
        }

        protected virtual void OnOkButtonClick(object sender, EventArgs e)
        {
            // This forces validation of any controls that implement the IValidatingControl
            if (!okButton.Focus()) return;

            // If a subclass returns false, the dialog stays open and the size is not saved.
            if (ProcessOkButton())
            {
                SaveFormSize();

                this.DialogResult = okButton.DialogResult;
                Close();
            }
        }

        protected virtual void OnCancelButtonClick(object sender, EventArgs e)
        {
            // Cancel also saves the size, so a resize sticks however the dialog closes.
            SaveFormSize();

            this.DialogResult = cancelButton.DialogResult;
            Close();
        }

        protected virtual bool ProcessOkButton()
        {
            return true;
        }

        /// <summary>
        /// Get and set the window size, persist it between open and close
        /// </summary>
        protected virtual void RestoreFormSize()
        {
            // Form's default border style is Sizable, so this applies unless a subclass or caller
            // changes the style.
            if (this.FormBorderStyle == FormBorderStyle.Sizable || this.FormBorderStyle == FormBorderStyle.SizableToolWindow)
            {
                if (windowSize != null)
                {
                    this.Size = (Size)windowSize;
                }
            }
        }

        protected virtual void SaveFormSize()
        {
            if (this.FormBorderStyle == FormBorderStyle.Sizable || this.FormBorderStyle == FormBorderStyle.SizableToolWindow)
            {
                windowSize = Size;
            }
        }

        /// <summary>
        /// Writes the static sort fields, updates the header indicator, then rebuilds and re-sorts
        /// the rows.
        /// </summary>
        private void SetSortInfo(string columnId, bool ascend)
        {
            sortColumnId = columnId;
            sortAscend = ascend;
            equipmentList.SetSortIndicator(sortColumnId, sortAscend);
            RefreshRowData();
        }

        private void SetFirstColumnWidth()
        {
            if (equipmentList.Columns.Count < 3)
            {
                return;
            }

            // The first column gets whatever the other two columns and the scroll bar leave, never
            // below 100. For example, with the designer width of 707, a 17 pixel scroll bar and
            // two 100 wide columns: 707-5-17-200 = 385.
            equipmentList.Columns[0].Width = Math.Max(100,
                equipmentList.Width - 5 - SystemInformation.VerticalScrollBarWidth 
                - equipmentList.Columns[1].Width - equipmentList.Columns[2].Width);
        }

        /// <summary>
        /// Builds one row per distinct item set. Activities fill the rows first, then unused in-use
        /// items are added, and the list is sorted by the static sort state.
        /// </summary>
        private void RefreshRowData()
        {
            if (logbook == null)
            {
                equipmentList.RowData = null;
                return;
            }

            List<EquipmentGroupRow> groupRows = new List<EquipmentGroupRow>();
            foreach (IActivity activity in logbook.Activities)
            {
                // Build this activity's equipment item list
                IList<IEquipmentItem> items = new List<IEquipmentItem>();
                // Drops items that are not in use and repeats, so an activity whose only equipment
                // is retired produces no row.
                foreach (IEquipmentItem item in activity.EquipmentUsed)
                {
                    if (item.InUse && !items.Contains(item))
                    {
                        items.Add(item);
                    }
                }
                if (items.Count == 0)
                {
                    continue;
                }

                // Get the equipment group row
                EquipmentGroupRow groupRow = new EquipmentGroupRow(items);

                // See if this row has already been added, otherwise this is a new group
                if (groupRows.Contains(groupRow))
                {
                    // The existing row gains the activity; the freshly built row is discarded.
                    groupRows[groupRows.IndexOf(groupRow)].AddActivity(activity);
                }
                else
                {
                    groupRow.AddActivity(activity);
                    groupRows.Add(groupRow);
                }
            }

            // Get all equipment groupings not associated with any activities
            foreach (IEquipmentItem item in logbook.Equipment)
            {
                // Only in-use items with no activities get a row here. Its NumActivities is 0 and
                // its LastUsedDate stays MinValue, so its date cell is left blank.
                if (item.InUse && item.ActivitiesUsedWith.Count == 0)
                {
                    IList<IEquipmentItem> items = new List<IEquipmentItem>();
                    items.Add(item);
                    EquipmentGroupRow groupRow = new EquipmentGroupRow(items);
                    // Skipped if an activity already produced a one-item row for this item.
                    if (!groupRows.Contains(groupRow))
                    {
                        groupRows.Add(groupRow);
                    }
                }
            }

            // Sort group row list
            IComparer<EquipmentGroupRow> sorter = new LastUsedSorter(true);
            // When sortColumnId matches none of the three ids, the default set above, last used
            // ascending, applies.
            switch (sortColumnId)
            {
                case ColumnId_Items:
                    sorter = new ItemsNameSorter(sortAscend);
                    break;
                case ColumnId_LastUsed:
                    sorter = new LastUsedSorter(sortAscend);
                    break;
                case ColumnId_NumActivities:
                    sorter = new NumActivitiesSorter(sortAscend);
                    break;
            }
            // List.Sort is not stable, so rows that compare equal may change order between
            // refreshes.
            groupRows.Sort(sorter);

            equipmentList.RowData = groupRows;
        }

        private void RefreshOkButtonStatus()
        {
            // Every path that changes the selection or the rows ends by calling this.
            okButton.Enabled = equipmentList.SelectedItems.Count > 0;
        }

        #region EquipmentGroupRow class
        /// <summary>
        /// Represents a row of data for the equipment grouping item.  Every row contains
        /// an equipment item.
        /// </summary>
        private class EquipmentGroupRow
        {
            /// <summary>
            /// Sorted by EquipmentComparer.Default for display; ItemsNameSorter compares these
            /// names position by position.
            /// </summary>
            private IList<IEquipmentItem> items;
            private IList<IActivity> activities = new List<IActivity>();
            /// <summary>
            /// Stays MinValue when no activity starts later than MinValue, and the renderer treats
            /// that as never used.
            /// </summary>
            private DateTime lastUsedDate = DateTime.MinValue;
            /// <summary>
            /// -1 marks the cached count and date as stale; AddActivity resets it, and the getters
            /// recompute on the next read.
            /// </summary>
            private int numActivities = -1;
            /// <summary>
            /// Identity key: each reference id followed by a colon, in reference id order. Equals
            /// and GetHashCode use only this key.
            /// </summary>
            private string hashString;

            /// <summary>
            /// Two separate sorts: a name order for display, and a reference id order for the key.
            /// For ids x and y where x sorts first, the key is "x:y:" whichever order the items
            /// arrive in.
            /// </summary>
            public EquipmentGroupRow(IList<IEquipmentItem> items)
            {
                // Sort items first
                List<IEquipmentItem> tempItems = new List<IEquipmentItem>(items);
                tempItems.Sort(EquipmentComparer.Default());
                this.items = tempItems;

                // Build items hash string using sorted items
                List<IEquipmentItem> tempItems2 = new List<IEquipmentItem>(items);
                tempItems2.Sort(new ReferenceIdComparer());
                StringBuilder str = new StringBuilder();
                foreach (IEquipmentItem item in tempItems2)
                {
                    str.Append(item.ReferenceId.ToString() + ":");
                }
                hashString = str.ToString();
            }

            public override int GetHashCode()
            {
                return hashString.GetHashCode();
            }

            /// <summary>
            /// Rows with the same items are equal even when their activity lists differ, which lets
            /// RefreshRowData find an existing group.
            /// </summary>
            public override bool Equals(object obj)
            {
                EquipmentGroupRow equipRow = obj as EquipmentGroupRow;
                if (equipRow == null)
                {
                    return false;
                }
                else
                {
                    return hashString.Equals(equipRow.hashString);
                }
            }

            public IList<IEquipmentItem> Items { get { return items; } }

            public void AddActivity(IActivity activity)
            {
                activities.Add(activity);
                numActivities = -1;
            }

            public DateTime LastUsedDate
            {
                get
                {
                    // Lazy recompute; a row built with no activities computes a count of 0 on
                    // first read.
                    if (numActivities == -1)
                    { 
                        CalculateActivityInfo(); 
                    }
                    return lastUsedDate;
                }
            }

            /// <summary>
            /// Internal use only: used as a column id so the renderer can draw the date text.
            /// </summary>
            public string LastUsedDateText
            {
                get
                {
                    return LastUsedDate.ToShortDateString();
                }
            }

            /// <summary>
            /// Internal use only: used as a column id so the renderer can draw the time text.
            /// </summary>
            public string LastUsedTimeText
            {
                get
                {
                    return LastUsedDate.ToShortTimeString();
                }
            }

            public int NumActivities
            {
                get
                {
                    if (numActivities == -1)
                    { 
                        CalculateActivityInfo();
                    }
                    return numActivities;
                }
            }

            private void CalculateActivityInfo()
            {
                // Rebuilds the count from the whole activity list, so reading the count or the
                // date after many AddActivity calls costs one pass.
                numActivities = 0;
                DateTime mostRecentActivityDate = DateTime.MinValue;
                IActivity mostRecentActivity = null;
                foreach (IActivity activity in activities)
                {
                    numActivities++;
                    // Strict comparison, so among activities with the same start time the first
                    // one added wins.
                    if (activity.StartTime > mostRecentActivityDate)
                    {
                        mostRecentActivity = activity;
                        mostRecentActivityDate = activity.StartTime;
                    }
                }
                // With no activities, or only MinValue start times, lastUsedDate keeps its current
                // value, which is MinValue from construction.
                if ((mostRecentActivity != null) && (mostRecentActivityDate != DateTime.MinValue))
                {
                    // Use the local start time if possible
                    lastUsedDate = Activity.LocalTime(mostRecentActivity, mostRecentActivityDate);
                }
            }

            private class ReferenceIdComparer : IComparer<IEquipmentItem>
            {
                public int Compare(IEquipmentItem x, IEquipmentItem y)
                {
                    // Orders by ReferenceId so the key string is the same for any input order.
                    return x.ReferenceId.CompareTo(y.ReferenceId);
                }
            }
        }
        #endregion

        #region ItemsNameSorter class
        /// <summary>
        /// Sorts items column on equipment group
        /// </summary>
        private class ItemsNameSorter : IComparer<EquipmentGroupRow>
        {
            private bool sortAscend;
            public ItemsNameSorter(bool sortAscend)
            {
                this.sortAscend = sortAscend;
            }
            /// <summary>
            /// Direction is applied by swapping the arguments. Names are then compared
            /// case-insensitively position by position, and after that by item count. For example,
            /// [Bike, Shoes] against [Bike]: the first names match, then 2 against 1, so ascending
            /// puts the single-item row first.
            /// </summary>
            public int Compare(EquipmentGroupRow x, EquipmentGroupRow y)
            {
                EquipmentGroupRow equipX = sortAscend ? x : y;
                EquipmentGroupRow equipY = sortAscend ? y : x;

                // First sort by equipment name
                int compareVal = 0;
                for (int i = 0; (i < equipX.Items.Count) && (i < equipY.Items.Count); ++i)
                {
                    compareVal = String.Compare(equipX.Items[i].Name, equipY.Items[i].Name, true);
                    if (compareVal != 0)
                    {
                        return compareVal;
                    }
                }

                // If names are the same for all items, use the number of equipment items
                compareVal = equipX.Items.Count.CompareTo(equipY.Items.Count);
                if (compareVal != 0)
                {
                    return compareVal;
                }

                // If names are the same, use last used date
                return y.LastUsedDate.CompareTo(x.LastUsedDate);
            }
        }
        #endregion

        #region LastUsedSorter class
        /// <summary>
        /// Sorts by LastUsedDate field on grouping.
        /// </summary>
        private class LastUsedSorter : IComparer<EquipmentGroupRow>
        {
            private bool sortAscend;
            public LastUsedSorter(bool sortAscend)
            {
                this.sortAscend = sortAscend;
            }
            public int Compare(EquipmentGroupRow x, EquipmentGroupRow y)
            {
                // Rows with no activities have MinValue dates, so they sort first when ascending
                // and last when descending.
                if (sortAscend)
                {
                    return x.LastUsedDate.CompareTo(y.LastUsedDate);
                }
                else
                {
                    return y.LastUsedDate.CompareTo(x.LastUsedDate);
                }
            }
        }
        #endregion

        #region NumActivitesSorter class
        /// <summary>
        /// Sorts by number of activities field on grouping.  Afterwards sorts by last used
        /// date.
        /// </summary>
        private class NumActivitiesSorter : IComparer<EquipmentGroupRow>
        {
            private bool sortAscend;
            public NumActivitiesSorter(bool sortAscend)
            {
                this.sortAscend = sortAscend;
            }
            public int Compare(EquipmentGroupRow x, EquipmentGroupRow y)
            {
                int compareVal;
                // Swapped arguments give descending order, where the busiest group comes first.
                if (sortAscend)
                {
                    compareVal = x.NumActivities.CompareTo(y.NumActivities);
                }
                else
                {
                    compareVal = y.NumActivities.CompareTo(x.NumActivities);
                }
                if (compareVal != 0)
                {
                    return compareVal;
                }

                // Always fallback to activity last used date
                return y.LastUsedDate.CompareTo(x.LastUsedDate);
           }
        }
        #endregion

        #region EquipmentListRowDataRenderer class
        /// <summary>
        /// Draws a row with data associated with each column.
        /// </summary>
        private class EquipmentListRowDataRenderer : TreeList.DefaultRowDataRenderer
        {
            private EquipmentSelectorGroupSelectionForm form;
            public EquipmentListRowDataRenderer(EquipmentSelectorGroupSelectionForm form, TreeList tree)
                : base(tree)
            {
                this.form = form;
            }

            /// <summary>
            /// Skips any element that is not a group row. The count column falls through to the
            /// base renderer, and its id matches the NumActivities property name, in the same way
            /// the LastUsedDateText column ids are used below.
            /// </summary>
            protected override void DrawCell(Graphics graphics, TreeList.DrawItemState rowState, Object element, TreeList.Column column, Rectangle cellRect)
            {
                EquipmentGroupRow row = element as EquipmentGroupRow;
                if (row == null)
                {
                    return;
                }

                switch (column.Id)
                {
                    case ColumnId_Items:
                        DrawItemsColumn(graphics, rowState, row, cellRect);
                        break;
                    case ColumnId_LastUsed:
                        DrawLastUsedColumn(graphics, rowState, row, column, cellRect);
                        break;
                    default:
                        base.DrawCell(graphics, rowState, element, column, cellRect);
                        break;
                }
            }

            private void DrawLastUsedColumn(Graphics graphics, TreeList.DrawItemState rowState, EquipmentGroupRow groupRow, TreeList.Column column, Rectangle cellRect)
            {
                // Groups with no activities get an empty last used cell.
                if (groupRow.LastUsedDate == DateTime.MinValue)
                {
                    return;
                }
                // The time line is drawn one font height plus a pixel below the date line; the 48
                // pixel default row height leaves room for both.
                int lineHeight = Tree.Font.Height + 1;

                // Date
                base.DrawCell(graphics, rowState, groupRow, new TreeList.Column("LastUsedDateText", column.Text, column.Width, column.TextAlign), cellRect);
                cellRect.Y += lineHeight;
                cellRect.Height -= lineHeight;

                // Time
                base.DrawCell(graphics, rowState, groupRow, new TreeList.Column("LastUsedTimeText", column.Text, column.Width, column.TextAlign), cellRect);
            }

            private void DrawItemsColumn(Graphics graphics, TreeList.DrawItemState rowState, EquipmentGroupRow groupRow, Rectangle cellRect)
            {
                // A new renderer is built for each cell paint, so it picks up the form's current
                // theme and distance units after ThemeChanged or DistanceUnits changes.
                EquipmentGroupRenderer renderer = new EquipmentGroupRenderer(Tree, Tree.Font, form.theme, groupRow.Items, form.distanceUnits);
                renderer.Paint(graphics, rowState, cellRect);
            }
        }
        #endregion

    }
}
