/*
 * Shows the input as rows and columns with an optional tree: root elements and the children of
 * expanded elements are flattened into a cached RowInfo list that EnsureRows rebuilds after
 * RowsChanged drops it. Layout changes reset the measured header height and recompute scroll bars,
 * deferred while BeginUpdate is in force. OnPaint draws border and header itself and hands rows to
 * the renderer, while mouse and keyboard handlers hit-test with the same column geometry and send
 * user selections through UserSelect. Selection, focus, check and expand states are kept by
 * element, not row index, so they outlast rebuilds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace DravoVanSoftware.Common.Visuals
{
    /// <summary>
    /// A list of rows and columns that can show a tree. The rows come from RowData through the
    /// ContentProvider, cell text and images from the LabelProvider, and the RowDataRenderer
    /// draws them. Rows can be selected (one or several), checked, expanded and collapsed, by
    /// mouse and keyboard.
    /// </summary>
    public partial class TreeList : Control, ISelectionProvider
    {
        /// <summary>
        /// A shown row: its element, depth and tree state.
        /// </summary>
        internal class RowInfo
        {
            /// <summary>
            /// The element is the key into rowIndex and the selection, check and expand tables, so
            /// elements are told apart by their Equals and GetHashCode.
            /// </summary>
            public object Element;
            /// <summary>
            /// Depth in the tree: 0 for the input's root elements, one more for each ancestor.
            /// </summary>
            public int Level;
            /// <summary>
            /// Taken from the content provider when the rows were built; it stays as it was until
            /// the next rebuild.
            /// </summary>
            public bool HasChildren;
            /// <summary>
            /// Set by position in the parent's list. When the list's last item is null or already
            /// shown, no row of that level is marked last.
            /// </summary>
            public bool IsLastChild;
            /// <summary>
            /// One entry per ancestor, from the root down, so its length equals Level. An entry is
            /// true when that ancestor was not the last child of its own parent.
            /// </summary>
            public bool[] AncestorHasNext;
        }

        /// <summary>
        /// HeaderSplit is the grab zone at a column's right edge. PlusMinus and CheckBox are only
        /// reported inside the first column.
        /// </summary>
        private enum HitPart { None, Header, HeaderSplit, PlusMinus, CheckBox, Row }

        private const int CheckBoxSize = 13;
        /// <summary>
        /// HitTest accepts a split within HeaderSplitWidth / 2 + 1 = 3 pixels of a column's right
        /// edge.
        /// </summary>
        private const int HeaderSplitWidth = 4;

        private object rowData;
        /// <summary>
        /// Both providers start as defaults; their setters replace null with a new default, so the
        /// rest of the code calls them without null checks.
        /// </summary>
        private IContentProvider contentProvider = new DefaultContentProvider();
        private ILabelProvider labelProvider = new DefaultLabelProvider();
        private DefaultRowDataRenderer rowDataRenderer;
        private ColumnCollection columns;

        /// <summary>
        /// The list keeps the order in which elements were expanded for the Expanded getter. The
        /// set answers IsExpanded without a scan. AddExpanded and SetExpanded change both together.
        /// </summary>
        private ArrayList expanded = new ArrayList();
        private Hashtable expandedSet = new Hashtable();
        /// <summary>
        /// Holds no nulls and no duplicates, in the order SetSelected received them.
        /// </summary>
        private ArrayList selected = new ArrayList();
        /// <summary>
        /// The list keeps the order of checking, and the table maps each element to its CheckState.
        /// An unchecked element is in neither.
        /// </summary>
        private ArrayList checkedElements = new ArrayList();
        private Hashtable checkStates = new Hashtable();

        /// <summary>
        /// Null means stale. rowIndex maps each shown element to its index in rows; EnsureRows
        /// rebuilds both together.
        /// </summary>
        private List<RowInfo> rows;
        private Hashtable rowIndex;

        /// <summary>
        /// Index of the first drawn row, kept between 0 and MaxTopRow by SetTopRow.
        /// </summary>
        private int topRow;
        /// <summary>
        /// Pixels by which the unlocked columns are shifted left; UpdateScrollBars clamps it.
        /// </summary>
        private int hOffset;
        /// <summary>
        /// Focus, Shift-range anchor and mouse-over row are held as elements, so they follow their
        /// rows through rebuilds.
        /// </summary>
        private object focusElement;
        private object anchorElement;
        private object hotElement;
        /// <summary>
        /// Set by BeginUpdate. While it is set, LayoutChanged and UpdateScrollBars skip scroll-bar
        /// and repaint work.
        /// </summary>
        private bool updating;
        /// <summary>
        /// -1 means not measured; HeaderHeight measures on the next read.
        /// </summary>
        private int headerHeight = -1;

        private string sortColumnId;
        private bool sortAscending = true;

        private Column resizeColumn;
        private int resizeStartX;
        private int resizeStartWidth;
        /// <summary>
        /// The header pressed on mouse down. ColumnClicked fires only if the button is released
        /// over the same column.
        /// </summary>
        private Column pressedColumn;

        private ControlBorder.Style border = ControlBorder.Style.None;
        private bool checkBoxes;
        private bool showPlusMinus;
        private bool showLines;
        private bool multiSelect;
        private bool simpleMultiSelect;
        private bool rowAlternatingColors;
        private bool rowSeparatorLines;
        private bool rowHotlightMouse;
        private int defaultIndent = 15;
        private int defaultRowHeight = -1;
        private int headerRowHeight = 21;
        private HeaderRows numHeaderRows = HeaderRows.One;
        private int numLockedColumns;
        private Color rowSelectedColor = SystemColors.Highlight;
        private Color rowSelectedColorText = SystemColors.HighlightText;
        private Color rowHotlightColor = Color.FromArgb(200, 51, 94, 168);
        private Color rowHotlightColorText = SystemColors.HighlightText;
        private Color headerColor = SystemColors.Control;
        private Color headerTextColor = SystemColors.ControlText;
        private Color borderColor = ControlBorder.Border;

        private VScrollBar vScroll;
        private bool vScrollShown;
        private bool hScrollShown;
        private HScrollBar hScroll;

        /// <summary>
        /// UserPaint with AllPaintingInWmPaint and OptimizedDoubleBuffer makes OnPaint draw
        /// everything into a buffer. ResizeRedraw repaints on every resize, and Selectable lets the
        /// control take focus.
        /// </summary>
        public TreeList()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw |
                ControlStyles.UserPaint | ControlStyles.Selectable, true);
            columns = new ColumnCollection(this);
            rowDataRenderer = new DefaultRowDataRenderer(this);

            // Until vScroll exists, UpdateScrollBars returns at its null check, so layouts raised
            // while the control is being built do no scroll work.
            vScroll = new VScrollBar();
            vScroll.Visible = false;
            vScroll.TabStop = false;
            vScroll.Cursor = Cursors.Default;
            // Moving the bar sets the top row. SetTopRow writes back to the bar only when the
            // value differs, so the two do not call each other endlessly.
            vScroll.ValueChanged += delegate { SetTopRow(vScroll.Value); };
            hScroll = new HScrollBar();
            hScroll.Visible = false;
            hScroll.TabStop = false;
            hScroll.Cursor = Cursors.Default;
            // The horizontal bar sets hOffset directly without clamping; UpdateScrollBars keeps it
            // in range.
            hScroll.ValueChanged += delegate
            {
                hOffset = hScroll.Value;
                Invalidate();
            };
            // Both bars are child controls, placed over the inner area by UpdateScrollBars.
            Controls.Add(vScroll);
            Controls.Add(hScroll);
        }

        #region Events

        /// <summary>Raised when the selection changes.</summary>
        public event EventHandler SelectedChanged;

        /// <summary>Raised when the selection changes, after SelectedChanged.</summary>
        public event EventHandler SelectedItemsChanged;

        /// <summary>Raised before the user changes the selection; handlers may change or refuse it.</summary>
        public event BeforeSelectedChangeEventHandler BeforeSelectedChange;

        /// <summary>Raised when the user clicks the header of a column whose CanSelect is set.</summary>
        public event ColumnEventHandler ColumnClicked;

        /// <summary>Raised when the user has resized a column.</summary>
        public event ColumnEventHandler ColumnResized;

        /// <summary>Raised when the user checks or unchecks a row.</summary>
        public event ItemEventHandler CheckedChanged;

        /// <summary>
        /// Raised when the user picks a row: a click on its content or Enter.
        /// </summary>
        internal event ItemEventHandler RowPicked;

        #endregion

        #region Content

        /// <summary>
        /// The input of the list; the ContentProvider gives its rows.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object RowData
        {
            get { return rowData; }
            set
            {
                // The provider is told the old and new input before the row cache is dropped, so
                // it can update itself before rows are read again.
                object old = rowData;
                rowData = value;
                if (contentProvider != null)
                {
                    contentProvider.InputChanged(old, value);
                }
                RowsChanged();
                if (selected.Count > 0)
                {
                    // Elements that are no longer among the rows (removed from the input) leave the selection.
                    Hashtable content = new Hashtable();
                    // The content includes descendants of collapsed rows, so a selected element
                    // hidden inside a collapsed node stays selected. A null input deselects
                    // everything. For example, with a and b selected and only a left in the new
                    // input, only a is kept.
                    AddContent(value != null ? contentProvider.GetElements(value) : null, content);
                    ArrayList kept = new ArrayList();
                    foreach (object element in selected)
                    {
                        if (content.ContainsKey(element))
                        {
                            kept.Add(element);
                        }
                    }
                    // SetSelected raises the change events only when the kept list differs from
                    // the current selection.
                    SetSelected(kept);
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IContentProvider ContentProvider
        {
            get { return contentProvider; }
            set
            {
                // The new provider is handed the current input as if it had just been set, and the
                // rows are built again from it.
                contentProvider = value ?? new DefaultContentProvider();
                contentProvider.InputChanged(null, rowData);
                RowsChanged();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ILabelProvider LabelProvider
        {
            get { return labelProvider; }
            set
            {
                labelProvider = value ?? new DefaultLabelProvider();
                Invalidate();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DefaultRowDataRenderer RowDataRenderer
        {
            get { return rowDataRenderer; }
            set
            {
                // A null value gets a new default renderer bound to this list. Rows are rebuilt,
                // since row heights come from the renderer.
                rowDataRenderer = value ?? new DefaultRowDataRenderer(this);
                RowsChanged();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ColumnCollection Columns
        {
            get { return columns; }
        }

        /// <summary>
        /// Reads the given elements again (their text and children) and redraws them.
        /// </summary>
        public void RefreshElements(ICollection elements)
        {
            RowsChanged();
        }

        /// <summary>
        /// Stops laying out and redrawing until EndUpdate. Returns false when an update is
        /// already under way, so that nested callers leave the EndUpdate to the outer one.
        /// </summary>
        public bool BeginUpdate()
        {
            if (updating)
            {
                return false;
            }
            updating = true;
            return true;
        }

        public void EndUpdate()
        {
            // One EndUpdate ends the update however many BeginUpdate calls came before it, which
            // is why nested callers that got false must not call it. The row cache itself is
            // rebuilt only when next read.
            updating = false;
            UpdateScrollBars();
            Invalidate();
        }

        #endregion

        #region Appearance

        public virtual void ThemeChanged(ITheme visualTheme)
        {
            // A null theme leaves every colour as it was.
            if (visualTheme == null)
            {
                return;
            }
            BackColor = visualTheme.Window;
            ForeColor = visualTheme.ControlText;
            headerColor = visualTheme.SubHeader;
            headerTextColor = visualTheme.SubHeaderText;
            borderColor = visualTheme.Border;
            rowSelectedColor = visualTheme.Selected;
            rowSelectedColorText = visualTheme.SelectedText;
            rowHotlightColor = visualTheme.Highlight;
            rowHotlightColorText = visualTheme.HighlightText;
            // The scroll bars are child controls that OnPaint does not draw, so they take the
            // theme's control colour directly.
            vScroll.BackColor = visualTheme.Control;
            hScroll.BackColor = visualTheme.Control;
            Invalidate();
        }

        public ControlBorder.Style Border
        {
            get { return border; }
            // The border's margin changes InnerRectangle, so scroll bars and layout are
            // recomputed.
            set { border = value; LayoutChanged(); }
        }

        public bool CheckBoxes
        {
            get { return checkBoxes; }
            // Goes through LayoutChanged, so the header is re-measured and scroll bars recomputed,
            // unless an update is under way.
            set { checkBoxes = value; LayoutChanged(); }
        }

        public bool ShowPlusMinus
        {
            get { return showPlusMinus; }
            set { showPlusMinus = value; LayoutChanged(); }
        }

        public bool ShowLines
        {
            get { return showLines; }
            // Lines do not change any size, so a repaint is enough.
            set { showLines = value; Invalidate(); }
        }

        public bool MultiSelect
        {
            get { return multiSelect; }
            // Neither repaints nor trims the current selection; turning it off leaves a selection
            // of several elements in place.
            set { multiSelect = value; }
        }

        /// <summary>
        /// With MultiSelect, a plain click adds or removes the row from the selection.
        /// </summary>
        public bool SimpleMultiSelect
        {
            get { return simpleMultiSelect; }
            set { simpleMultiSelect = value; }
        }

        public bool RowAlternatingColors
        {
            get { return rowAlternatingColors; }
            set { rowAlternatingColors = value; Invalidate(); }
        }

        public bool RowSeparatorLines
        {
            get { return rowSeparatorLines; }
            set { rowSeparatorLines = value; Invalidate(); }
        }

        /// <summary>
        /// Highlights the row under the mouse.
        /// </summary>
        public bool RowHotlightMouse
        {
            get { return rowHotlightMouse; }
            // The hot element is cleared so a stale row is not highlighted when the setting is
            // turned back on.
            set { rowHotlightMouse = value; hotElement = null; Invalidate(); }
        }

        public Color RowSelectedColor
        {
            get { return rowSelectedColor; }
            set { rowSelectedColor = value; Invalidate(); }
        }

        public Color RowSelectedColorText
        {
            get { return rowSelectedColorText; }
            set { rowSelectedColorText = value; Invalidate(); }
        }

        public Color RowHotlightColor
        {
            get { return rowHotlightColor; }
            set { rowHotlightColor = value; Invalidate(); }
        }

        public Color RowHotlightColorText
        {
            get { return rowHotlightColorText; }
            set { rowHotlightColorText = value; Invalidate(); }
        }

        /// <summary>
        /// Indent of each tree level, in pixels.
        /// </summary>
        public int DefaultIndent
        {
            get { return defaultIndent; }
            // Negative values are clamped to 0.
            set { defaultIndent = Math.Max(0, value); LayoutChanged(); }
        }

        /// <summary>
        /// Height of a row; -1 (or less than 1) takes it from the font.
        /// </summary>
        public int DefaultRowHeight
        {
            get { return defaultRowHeight; }
            // Values below 1 are stored as given; DefaultRowHeightValue then falls back to the
            // font.
            set { defaultRowHeight = value; LayoutChanged(); }
        }

        /// <summary>
        /// Height of a one-line header; each further line adds a line of the font.
        /// </summary>
        public int HeaderRowHeight
        {
            get { return headerRowHeight; }
            set { headerRowHeight = value; LayoutChanged(); }
        }

        public HeaderRows NumHeaderRows
        {
            get { return numHeaderRows; }
            set { numHeaderRows = value; LayoutChanged(); }
        }

        /// <summary>
        /// The first columns that stay in place when the list scrolls sideways.
        /// </summary>
        public int NumLockedColumns
        {
            get { return numLockedColumns; }
            // Counts above the number of columns are accepted; LockedWidth only sums the columns
            // that exist.
            set { numLockedColumns = Math.Max(0, value); LayoutChanged(); }
        }

        /// <summary>
        /// Shows the sort arrow on the column with the given id; null or an unknown id shows none.
        /// </summary>
        public void SetSortIndicator(string columnId, bool ascending)
        {
            // Only the arrow drawn in the header changes; the rows are not reordered here.
            sortColumnId = columnId;
            sortAscending = ascending;
            Invalidate();
        }

        #endregion

        #region Selection

        /// <summary>
        /// The selected elements; setting null clears the selection.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList Selected
        {
            // The getter returns a read-only copy, so callers cannot change the selection through
            // it and later changes do not show in it.
            get { return ArrayList.ReadOnly(new ArrayList(selected)); }
            set { SetSelected(value); }
        }

        /// <summary>
        /// Selects every row shown (rows inside collapsed nodes are left out), as Ctrl+A does.
        /// </summary>
        public void SelectAllVisible()
        {
            // Passes through UserSelect, so BeforeSelectedChange can change or refuse it. Unlike
            // Ctrl+A, it does not require MultiSelect.
            UserSelect(ShownElements);
        }

        /// <summary>
        /// Clears the selection, raising the change events as a user's choice does.
        /// </summary>
        public void SelectNone()
        {
            // An empty list clears the selection. A handler that sets Selected to null refuses the
            // change instead.
            UserSelect(new ArrayList());
        }

        /// <summary>
        /// Same as Selected.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList SelectedItems
        {
            get { return Selected; }
            set { Selected = value; }
        }

        /// <summary>
        /// The element to select once the given element is deleted: the next row that is not
        /// inside it, else the row before it, else its parent; null when nothing is left.
        /// </summary>
        public object FindNextSelectedAfterDelete(object element)
        {
            // Only shown rows are searched. An element inside a collapsed node, or not in the list
            // at all, gives null.
            EnsureRows();
            if (element == null || !rowIndex.ContainsKey(element))
            {
                return null;
            }
            int index = (int)rowIndex[element];
            int level = rows[index].Level;
            // Takes the first later row at the same or a higher level, which skips the element's
            // own shown descendants. With rows A(0), A1(1), A2(1), B(0), deleting A or A2 gives B.
            for (int i = index + 1; i < rows.Count; i++)
            {
                if (rows[i].Level <= level)
                {
                    return rows[i].Element;
                }
            }
            // A parent row comes before its children, so the previous row is either the parent or
            // the last shown row of an earlier sibling. The only row gives null.
            return index > 0 ? rows[index - 1].Element : null;
        }

        private void SetSelected(IList value)
        {
            // Nulls are dropped and duplicates removed by Equals and GetHashCode, keeping the
            // first occurrence and the given order.
            ArrayList newSelected = new ArrayList();
            Hashtable seen = new Hashtable();
            if (value != null)
            {
                foreach (object element in value)
                {
                    if (element != null && !seen.ContainsKey(element))
                    {
                        seen.Add(element, null);
                        newSelected.Add(element);
                    }
                }
            }
            // The comparison depends on order: the same elements in another order count as a
            // change and raise the events.
            if (SameElements(newSelected, selected))
            {
                return;
            }
            selected = newSelected;
            // Focus and anchor move to the first selected element only when the focus row is not
            // among the selection. An empty selection leaves focus where it was.
            if (selected.Count > 0 && !selected.Contains(focusElement))
            {
                focusElement = selected[0];
                anchorElement = focusElement;
            }
            Invalidate();
            RaiseSelectedChanged();
        }

        private void RaiseSelectedChanged()
        {
            if (SelectedChanged != null)
            {
                SelectedChanged(this, EventArgs.Empty);
            }
            if (SelectedItemsChanged != null)
            {
                SelectedItemsChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A selection change asked for by the user, which BeforeSelectedChange may change or
        /// refuse. Returns false when refused.
        /// </summary>
        private bool UserSelect(IList newSelected)
        {
            if (BeforeSelectedChange != null)
            {
                // Handlers see the proposed list and may replace it. The replacement still goes
                // through SetSelected, which drops nulls and duplicates.
                BeforeSelectedChangeEventArgs e = new BeforeSelectedChangeEventArgs(newSelected);
                BeforeSelectedChange(this, e);
                // A handler that sets Selected to null refuses the change: nothing is altered and
                // the caller gets false, so SelectRow leaves focus, anchor and scrolling alone.
                if (e.Selected == null)
                {
                    return false;
                }
                newSelected = e.Selected;
            }
            SetSelected(newSelected);
            return true;
        }

        private static bool SameElements(IList a, IList b)
        {
            if (a.Count != b.Count)
            {
                return false;
            }
            for (int i = 0; i < a.Count; i++)
            {
                // The static Equals also copes with null entries on either side.
                if (!Equals(a[i], b[i]))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Check boxes

        /// <summary>
        /// The checked elements (not those in the indeterminate state), in the order they were checked.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList CheckedElements
        {
            get
            {
                ArrayList result = new ArrayList();
                foreach (object element in checkedElements)
                {
                    // Every element in checkedElements has an entry in checkStates, since
                    // SetCheckedState and ClearAllChecked change both together. Indeterminate
                    // elements are filtered out here.
                    if ((CheckState)checkStates[element] == CheckState.Checked)
                    {
                        result.Add(element);
                    }
                }
                return result;
            }
        }

        public void SetChecked(object element, bool isChecked)
        {
            SetCheckedState(element, isChecked ? CheckState.Checked : CheckState.Unchecked);
        }

        public void SetCheckedState(object element, CheckState state)
        {
            if (element == null)
            {
                return;
            }
            // Unchecked is not stored; the element is removed from both tables instead.
            if (state == CheckState.Unchecked)
            {
                if (checkStates.ContainsKey(element))
                {
                    checkStates.Remove(element);
                    checkedElements.Remove(element);
                }
            }
            else
            {
                // An element enters the order list only the first time it leaves Unchecked. A
                // change from Indeterminate to Checked keeps its original place.
                if (!checkStates.ContainsKey(element))
                {
                    checkedElements.Add(element);
                }
                checkStates[element] = state;
            }
            // No CheckedChanged event is raised here; only the user's toggle raises it.
            Invalidate();
        }

        public CheckState ElementCheckState(object element)
        {
            // An element with no entry, or null, reads as Unchecked.
            if (element != null && checkStates.ContainsKey(element))
            {
                return (CheckState)checkStates[element];
            }
            return CheckState.Unchecked;
        }

        public void ClearAllChecked()
        {
            checkStates.Clear();
            checkedElements.Clear();
            Invalidate();
        }

        /// <summary>
        /// The user's toggle: a checked row becomes unchecked, any other becomes checked.
        /// </summary>
        private void ToggleChecked(object element)
        {
            // An Indeterminate row counts as not checked, so a toggle makes it Checked.
            SetChecked(element, ElementCheckState(element) != CheckState.Checked);
            // Raised only for toggles by mouse or Space, after the new state is stored.
            if (CheckedChanged != null)
            {
                CheckedChanged(this, new ItemEventArgs(element));
            }
        }

        #endregion

        #region Expand and collapse

        /// <summary>
        /// The expanded elements. Setting replaces them all.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList Expanded
        {
            get { return ArrayList.ReadOnly(new ArrayList(expanded)); }
            set
            {
                // Both tables are emptied and refilled through AddExpanded, which drops nulls and
                // duplicates. Elements need not have children to be stored.
                expanded.Clear();
                expandedSet.Clear();
                if (value != null)
                {
                    foreach (object element in value)
                    {
                        AddExpanded(element);
                    }
                }
                RowsChanged();
            }
        }

        public bool IsExpanded(object element)
        {
            return element != null && expandedSet.ContainsKey(element);
        }

        public void SetExpanded(object element, bool isExpanded)
        {
            // Nothing is changed or rebuilt when the element is already in the asked state.
            if (element == null || IsExpanded(element) == isExpanded)
            {
                return;
            }
            if (isExpanded)
            {
                AddExpanded(element);
            }
            else
            {
                // Equal elements are matched by Equals, and AddExpanded never stores two, so one
                // Remove clears each table.
                expanded.Remove(element);
                expandedSet.Remove(element);
            }
            RowsChanged();
        }

        /// <summary>
        /// Expands or collapses each of the elements and, when recursive, all their descendants.
        /// </summary>
        public void SetExpanded(IEnumerable elements, bool isExpanded, bool recursive)
        {
            if (elements == null)
            {
                return;
            }
            foreach (object element in elements)
            {
                SetExpanded(element, isExpanded);
                // Descends through the children whether or not the parent itself was expanded
                // before. Each element whose state changes runs RowsChanged, which recomputes
                // scroll bars unless an update is under way.
                if (recursive && contentProvider.HasChildren(element))
                {
                    SetExpanded(contentProvider.GetChildren(element), isExpanded, true);
                }
            }
        }

        private void AddExpanded(object element)
        {
            // The guard keeps the list and the set in step.
            if (element != null && !expandedSet.ContainsKey(element))
            {
                expanded.Add(element);
                expandedSet.Add(element, null);
            }
        }

        #endregion

        #region Scrolling

        /// <summary>
        /// Index of the first row shown.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int TopRow
        {
            get { return topRow; }
            set { SetTopRow(value); }
        }

        /// <summary>
        /// Expands the element's parents and scrolls until its row is shown.
        /// </summary>
        public void EnsureVisible(object element)
        {
            if (element == null)
            {
                return;
            }
            // Each ancestor is added straight to the expanded tables, so the rows are rebuilt once
            // after the walk. With the default provider only TreeListNode elements have parents.
            object parent = contentProvider.GetParent(element);
            while (parent != null)
            {
                AddExpanded(parent);
                parent = contentProvider.GetParent(parent);
            }
            RowsChanged();
            EnsureRows();
            // An element that is still not among the rows after expanding its ancestors is left
            // alone; the expanded ancestors stay expanded.
            if (!rowIndex.ContainsKey(element))
            {
                return;
            }
            ScrollToRow((int)rowIndex[element]);
        }

        /// <summary>
        /// Expands the parents of the elements and scrolls to the first of them.
        /// </summary>
        public void EnsureVisible(IList elements)
        {
            if (elements == null || elements.Count == 0)
            {
                return;
            }
            // Walks the list backwards, so the last scroll is for elements[0] and the first
            // element ends up shown.
            for (int i = elements.Count - 1; i >= 0; i--)
            {
                EnsureVisible(elements[i]);
            }
        }

        private void ScrollToRow(int index)
        {
            // A row above the top becomes the top row. Callers must have built the rows, since the
            // heights are read from them.
            if (index < topRow)
            {
                SetTopRow(index);
            }
            else
            {
                // Sums the heights from the top row through the target. If they exceed the rows
                // area, the target is at least partly below the bottom and is scrolled up to
                // become the last row shown.
                int height = RowsRectangle.Height;
                int used = 0;
                for (int i = topRow; i <= index && i < rows.Count; i++)
                {
                    used += RowHeightAt(i);
                }
                if (used > height)
                {
                    // With an area 100 pixels high, rows 20 high, top row 0 and target 5, the sum
                    // is 120, so the new top row is 1.
                    SetTopRow(FirstTopRowShowing(index));
                }
            }
        }

        /// <summary>
        /// The smallest top row with which the given row is still fully shown.
        /// </summary>
        private int FirstTopRowShowing(int index)
        {
            int height = RowsRectangle.Height;
            int top = index;
            int used = RowHeightAt(index);
            // Steps the top up while the row above still fits. With height 100 and rows 20 high,
            // index 5 goes from top 5 down to 1, using 100 pixels. A row taller than the area
            // gives its own index.
            while (top > 0 && used + RowHeightAt(top - 1) <= height)
            {
                top--;
                used += RowHeightAt(top);
            }
            return top;
        }

        private int MaxTopRow
        {
            get
            {
                EnsureRows();
                // The top row that shows the last row fully at the bottom; no rows gives 0.
                // Reading it may rebuild the rows.
                return rows.Count == 0 ? 0 : FirstTopRowShowing(rows.Count - 1);
            }
        }

        private void SetTopRow(int value)
        {
            // Clamped to 0 through MaxTopRow, so values past the end stop at the last full page.
            int top = Math.Max(0, Math.Min(value, MaxTopRow));
            if (top == topRow)
            {
                return;
            }
            topRow = top;
            // topRow is set first, so the ValueChanged that follows calls SetTopRow with the same
            // value and returns at once. The Maximum check keeps an out-of-range value away from
            // the bar.
            if (vScrollShown && vScroll.Value != top && top <= vScroll.Maximum)
            {
                vScroll.Value = top;
            }
            Invalidate();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            int lines = Math.Max(1, SystemInformation.MouseWheelScrollLines);
            // One wheel notch is a Delta of 120. With 3 lines per notch, scrolling up one notch
            // lowers the top row by 3. Deltas below 120 divide to 0 and do not scroll.
            SetTopRow(topRow - e.Delta / 120 * lines);
        }

        #endregion

        #region Clipboard

        /// <summary>
        /// Copies the text of the shown rows, a line per row and the columns split by the
        /// separator, to the clipboard. A label provider that is an IClipboardTextProvider gives
        /// the text.
        /// </summary>
        public void CopyTextToClipboard(bool includeHeaders, string separator)
        {
            string text = GetClipboardText(includeHeaders, separator);
            // Clipboard.SetText throws on an empty string, so an empty result is not copied.
            if (text.Length > 0)
            {
                Clipboard.SetText(text);
            }
        }

        internal string GetClipboardText(bool includeHeaders, string separator)
        {
            // Only shown rows are copied; descendants of collapsed rows are left out and no
            // indentation is added.
            EnsureRows();
            StringBuilder text = new StringBuilder();
            if (includeHeaders)
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    if (i > 0) text.Append(separator);
                    text.Append(columns[i].Text);
                }
                // Each line, the last one included, ends with Environment.NewLine. With columns
                // Name and Size, separator tab and one row, the text is the header line and then
                // the row line.
                text.Append(Environment.NewLine);
            }
            // The clipboard provider, when present, gives the text of every cell in place of the
            // shown text.
            IClipboardTextProvider clipboardProvider = labelProvider as IClipboardTextProvider;
            foreach (RowInfo row in rows)
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    if (i > 0) text.Append(separator);
                    string cell = clipboardProvider != null ? clipboardProvider.GetText(row.Element, columns[i]) : labelProvider.GetText(row.Element, columns[i]);
                    text.Append(cell);
                }
                text.Append(Environment.NewLine);
            }
            return text.ToString();
        }

        #endregion

        #region Rows and layout

        /// <summary>
        /// The rows shown, top to bottom.
        /// </summary>
        internal IList ShownElements
        {
            get
            {
                EnsureRows();
                // A fresh list on each call, so callers may keep it or change it.
                ArrayList elements = new ArrayList(rows.Count);
                foreach (RowInfo row in rows)
                {
                    elements.Add(row.Element);
                }
                return elements;
            }
        }

        internal RowInfo RowAt(int index)
        {
            EnsureRows();
            // An index outside the rows gives null rather than throwing.
            return index >= 0 && index < rows.Count ? rows[index] : null;
        }

        internal int RowCount
        {
            get
            {
                EnsureRows();
                return rows.Count;
            }
        }

        internal int HOffset
        {
            get { return hOffset; }
        }

        internal Color HeaderColor
        {
            get { return headerColor; }
        }

        internal Color BorderColor
        {
            get { return borderColor; }
        }

        /// <summary>
        /// Height the list needs to show all its rows (with header and border), at most maxHeight.
        /// </summary>
        public int CalcFitHeight(int maxHeight)
        {
            EnsureRows();
            Padding margin = ControlBorder.Margin(border);
            int height = margin.Vertical + HeaderHeight;
            // Stops adding rows once maxHeight is reached. With margin 2, header 21, rows 20 high
            // and maxHeight 100, the sum runs 23, 43, 63, 83, 103 and the result is 100.
            for (int i = 0; i < rows.Count && height < maxHeight; i++)
            {
                height += RowHeightAt(i);
            }
            // Space for a horizontal scroll bar is added when the columns are wider than the inner
            // area. The vertical bar's width is not taken into account.
            if (ColumnsWidth > InnerRectangle.Width)
            {
                height += SystemInformation.HorizontalScrollBarHeight;
            }
            return Math.Min(height, maxHeight);
        }

        internal DrawItemState RowState(int index)
        {
            RowInfo row = RowAt(index);
            DrawItemState.DrawItemStateBits bits = DrawItemState.DrawItemStateBits.Normal;
            if (row != null)
            {
                // Selected is read from the selection itself. Hotlight needs RowHotlightMouse, and
                // Focused needs the control to have focus.
                if (selected.Contains(row.Element)) bits |= DrawItemState.DrawItemStateBits.Selected;
                if (rowHotlightMouse && Equals(row.Element, hotElement)) bits |= DrawItemState.DrawItemStateBits.Hotlight;
                if (Focused && Equals(row.Element, focusElement)) bits |= DrawItemState.DrawItemStateBits.Focused;
            }
            return new DrawItemState(bits);
        }

        internal int RowHeightAt(int index)
        {
            // Each height is at least 1, so the loops that sum heights always advance. The rows
            // must already be built.
            return Math.Max(1, rowDataRenderer.RowHeight(rows[index].Element));
        }

        internal int DefaultRowHeightValue
        {
            // With a Font.Height of 15, a default row is 22 pixels high.
            get { return defaultRowHeight > 0 ? defaultRowHeight : Font.Height + 7; }
        }

        private void RowsChanged()
        {
            // Only drops the cache; EnsureRows rebuilds it when the rows are next read.
            rows = null;
            LayoutChanged();
        }

        private void LayoutChanged()
        {
            // The header is re-measured on its next read. During an update, scroll bars and
            // repaint wait for EndUpdate.
            headerHeight = -1;
            if (!updating)
            {
                UpdateScrollBars();
                Invalidate();
            }
        }

        internal void OnColumnsChanged(bool layout)
        {
            // The header height is reset even for text or alignment changes, because Auto header
            // lines depend on the text. Such changes only repaint.
            headerHeight = -1;
            if (layout)
            {
                LayoutChanged();
            }
            else
            {
                Invalidate();
            }
        }

        private void EnsureRows()
        {
            if (rows != null)
            {
                return;
            }
            // The rows and index are rebuilt from the input; no input gives no rows.
            rows = new List<RowInfo>();
            rowIndex = new Hashtable();
            if (rowData != null)
            {
                AddRows(contentProvider.GetElements(rowData), 0, new List<bool>());
            }
            // Keeps the top row inside the new row count. With 10 rows collapsed to 3 and top row
            // 7, it becomes 2; UpdateScrollBars may lower it further.
            if (topRow >= rows.Count)
            {
                topRow = Math.Max(0, rows.Count - 1);
            }
        }

        /// <summary>
        /// Adds the elements and all their descendants, shown or inside collapsed rows.
        /// </summary>
        private void AddContent(IList elements, Hashtable content)
        {
            if (elements == null)
            {
                return;
            }
            foreach (object element in elements)
            {
                // The table doubles as a visited set, so an element met twice, even through a
                // cycle of children, is expanded once.
                if (element != null && !content.ContainsKey(element))
                {
                    content.Add(element, null);
                    if (contentProvider.HasChildren(element))
                    {
                        AddContent(contentProvider.GetChildren(element), content);
                    }
                }
            }
        }

        private void AddRows(IList elements, int level, List<bool> ancestorHasNext)
        {
            if (elements == null)
            {
                return;
            }
            for (int i = 0; i < elements.Count; i++)
            {
                object element = elements[i];
                // An element gets a single row: nulls and elements already shown are skipped. This
                // also stops an expanded element that reappears among its own descendants.
                if (element == null || rowIndex.ContainsKey(element))
                {
                    continue;
                }
                RowInfo row = new RowInfo();
                row.Element = element;
                row.Level = level;
                row.HasChildren = contentProvider.HasChildren(element);
                row.IsLastChild = i == elements.Count - 1;
                // A snapshot copy, because the shared list is pushed and popped as the recursion
                // goes on.
                row.AncestorHasNext = ancestorHasNext.ToArray();
                // The index is taken before the add, so it is the row's position.
                rowIndex.Add(element, rows.Count);
                rows.Add(row);
                // Children of collapsed rows are not added at all, so they have no index and
                // cannot be hit, scrolled to or copied.
                if (row.HasChildren && expandedSet.ContainsKey(element))
                {
                    // The push and pop keep one entry per level while the children are added.
                    ancestorHasNext.Add(!row.IsLastChild);
                    AddRows(contentProvider.GetChildren(element), level + 1, ancestorHasNext);
                    ancestorHasNext.RemoveAt(ancestorHasNext.Count - 1);
                }
            }
        }

        /// <summary>
        /// Inside the border.
        /// </summary>
        private Rectangle InnerRectangle
        {
            get
            {
                Padding margin = ControlBorder.Margin(border);
                Rectangle r = ClientRectangle;
                // The client area less the border margin, never below zero size.
                return new Rectangle(r.X + margin.Left, r.Y + margin.Top,
                    Math.Max(0, r.Width - margin.Horizontal), Math.Max(0, r.Height - margin.Vertical));
            }
        }

        internal int HeaderHeight
        {
            get
            {
                if (headerHeight < 0)
                {
                    headerHeight = MeasureHeaderHeight();
                }
                return headerHeight;
            }
        }

        private int MeasureHeaderHeight()
        {
            // For None, One, Two and Four the enum value is the line count; Auto is measured.
            int lines = (int)numHeaderRows;
            if (numHeaderRows == HeaderRows.Auto)
            {
                lines = 1;
                // A 1x1 bitmap gives a Graphics to measure with, independent of the control's own
                // drawing.
                using (Bitmap bitmap = new Bitmap(1, 1))
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    float lineHeight = Font.GetHeight(g);
                    foreach (Column column in columns)
                    {
                        // Columns without text or 4 pixels wide or less are skipped. Width - 4
                        // matches the 2-pixel padding on each side that DrawHeader uses.
                        if (!string.IsNullOrEmpty(column.Text) && column.Width > 4)
                        {
                            SizeF size = g.MeasureString(column.Text, Font, column.Width - 4);
                            // The 0.1 lets a height just over whole lines round down. With a line
                            // height of 15 and a measured height of 30.9, 2.06 - 0.1 rounds up to
                            // 2 lines, not 3.
                            lines = Math.Max(lines, (int)Math.Ceiling(size.Height / lineHeight - 0.1));
                        }
                    }
                }
                // Auto never takes more than 4 lines, but can take 3.
                lines = Math.Min(lines, 4);
            }
            if (lines <= 0)
            {
                return 0;
            }
            // The first line is headerRowHeight; each further line adds Font.Height. With 21 and
            // 15, three lines give 51.
            return headerRowHeight + (lines - 1) * Font.Height;
        }

        internal Rectangle HeaderRectangle
        {
            get
            {
                Rectangle inner = InnerRectangle;
                // The vertical bar's width is taken off, so the header columns line up with the
                // rows.
                int width = inner.Width - (vScrollShown ? vScroll.Width : 0);
                return new Rectangle(inner.X, inner.Y, Math.Max(0, width), HeaderHeight);
            }
        }

        internal Rectangle RowsRectangle
        {
            get
            {
                Rectangle inner = InnerRectangle;
                int header = HeaderHeight;
                int width = inner.Width - (vScrollShown ? vScroll.Width : 0);
                // Below the header and above a shown horizontal bar; width and height are at least
                // 0.
                int height = inner.Height - header - (hScrollShown ? hScroll.Height : 0);
                return new Rectangle(inner.X, inner.Y + header, Math.Max(0, width), Math.Max(0, height));
            }
        }

        internal int LockedWidth
        {
            get
            {
                int width = 0;
                // Counts only as many locked columns as there are columns.
                for (int i = 0; i < Math.Min(numLockedColumns, columns.Count); i++)
                {
                    width += columns[i].Width;
                }
                return width;
            }
        }

        private int ColumnsWidth
        {
            get
            {
                int width = 0;
                foreach (Column column in columns)
                {
                    width += column.Width;
                }
                return width;
            }
        }

        /// <summary>
        /// Left edge and width of a column, in client coordinates, within the given area.
        /// </summary>
        internal Rectangle ColumnBounds(int index, Rectangle area)
        {
            // x is the sum of the widths to the left. Unlocked columns are shifted by the scroll
            // offset. With widths 100 and 50, area.X 2, hOffset 30 and one locked column, column 1
            // starts at 72.
            int x = area.X;
            for (int i = 0; i < index; i++)
            {
                x += columns[i].Width;
            }
            if (index >= numLockedColumns)
            {
                x -= hOffset;
            }
            // A last column of width 0 fills the rest of the area (single-column lists).
            int width = columns[index].Width == 0 && index == columns.Count - 1 ? Math.Max(0, area.Right - x) : columns[index].Width;
            return new Rectangle(x, area.Y, width, area.Height);
        }

        /// <summary>
        /// The part of the area a column may draw in: scrolled columns stay right of the locked ones.
        /// </summary>
        internal Rectangle ColumnClip(int index, Rectangle area)
        {
            Rectangle bounds = ColumnBounds(index, area);
            if (index >= numLockedColumns)
            {
                // Unlocked columns may only draw right of the locked ones. In the example above,
                // column 1 spans 72 to 122 and is clipped to 102 to 122.
                int left = area.X + LockedWidth;
                Rectangle allowed = new Rectangle(left, area.Y, Math.Max(0, area.Right - left), area.Height);
                bounds.Intersect(allowed);
            }
            else
            {
                // Locked columns are clipped only to the area.
                bounds.Intersect(area);
            }
            return bounds;
        }

        private void UpdateScrollBars()
        {
            // The null check covers calls made while the constructor is still running.
            if (vScroll == null || updating)
            {
                return;
            }
            EnsureRows();
            Rectangle inner = InnerRectangle;
            int header = HeaderHeight;
            // The width of the unlocked columns, which is all the horizontal bar scrolls.
            int scrollable = ColumnsWidth - LockedWidth;
            bool needV = false;
            bool needH = false;
            // Two passes, because each bar takes room from the other. For example, rows that fit
            // until a horizontal bar appears need a vertical bar on the second pass.
            for (int pass = 0; pass < 2; pass++)
            {
                int width = inner.Width - (needV ? vScroll.Width : 0);
                int height = inner.Height - header - (needH ? hScroll.Height : 0);
                // The width > 0 check keeps the bar hidden while the control has no width.
                needH = ColumnsWidth > width && width > 0;
                int used = 0;
                needV = false;
                for (int i = 0; i < rows.Count; i++)
                {
                    used += RowHeightAt(i);
                    if (used > height)
                    {
                        needV = true;
                        break;
                    }
                }
            }
            vScrollShown = needV;
            hScrollShown = needH;
            vScroll.Visible = needV;
            hScroll.Visible = needH;

            // Each bar runs along the inner edge but stops short of the other, leaving the corner
            // square that OnPaint fills.
            int rowsWidth = inner.Width - (needV ? vScroll.Width : 0);
            int rowsHeight = inner.Height - (needH ? hScroll.Height : 0);
            vScroll.SetBounds(inner.Right - vScroll.Width, inner.Y, vScroll.Width, Math.Max(0, rowsHeight));
            hScroll.SetBounds(inner.X, inner.Bottom - hScroll.Height, Math.Max(0, rowsWidth), hScroll.Height);

            if (needV)
            {
                int maxTop = MaxTopRow;
                vScroll.Minimum = 0;
                // LargeChange is the number of rows shown at the end of the list. With Maximum
                // rows.Count - 1, the highest value the bar reaches, Maximum - LargeChange + 1,
                // equals maxTop.
                vScroll.LargeChange = Math.Max(1, rows.Count - maxTop);
                vScroll.SmallChange = 1;
                vScroll.Maximum = rows.Count - 1;
                topRow = Math.Min(topRow, maxTop);
                // topRow is clamped before it is written to the bar, so the resulting ValueChanged
                // finds it unchanged.
                vScroll.Value = topRow;
            }
            else
            {
                // No vertical bar means all rows fit, so the list starts at the top.
                topRow = 0;
            }
            if (needH)
            {
                int visible = Math.Max(1, rowsWidth - LockedWidth);
                hScroll.Minimum = 0;
                // Maximum and LargeChange let the bar reach scrollable - visible, the same limit
                // as the clamp below. With 500 scrollable and 300 visible, the offset stays within
                // 0 to 200.
                hScroll.Maximum = Math.Max(0, scrollable - 1);
                hScroll.LargeChange = visible;
                hScroll.SmallChange = 20;
                hOffset = Math.Max(0, Math.Min(hOffset, scrollable - visible));
                hScroll.Value = hOffset;
            }
            else
            {
                // Without a bar, nothing is scrolled sideways.
                hOffset = 0;
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // Resizes and other layouts recompute the bars and their bounds.
            UpdateScrollBars();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            LayoutChanged();
        }

        #endregion

        #region Painting

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Rows are built before the header and renderer read them.
            EnsureRows();
            Graphics g = e.Graphics;
            ControlBorder.DrawBorder(g, ClientRectangle, border, borderColor, BackColor);

            Rectangle header = HeaderRectangle;
            // The header is drawn only when it has height and lies in the invalidated area.
            if (header.Height > 0 && header.IntersectsWith(e.ClipRectangle))
            {
                DrawHeader(g, header);
            }
            Rectangle rowsRect = RowsRectangle;
            if (rowsRect.Width > 0 && rowsRect.Height > 0)
            {
                Region oldClip = g.Clip;
                // Clipping to the rows area keeps the renderer off the header, border and scroll
                // bars; the old clip is put back afterwards.
                g.SetClip(rowsRect, System.Drawing.Drawing2D.CombineMode.Intersect);
                rowDataRenderer.DrawRows(g, e.ClipRectangle, rowsRect);
                g.Clip = oldClip;
            }
            // When both bars are shown, neither covers the corner square between them, so it is
            // filled here.
            if (vScrollShown && hScrollShown)
            {
                Rectangle inner = InnerRectangle;
                using (Brush brush = new SolidBrush(SystemColors.Control))
                {
                    g.FillRectangle(brush, vScroll.Left, hScroll.Top, vScroll.Width, hScroll.Height);
                }
            }
        }

        private void DrawHeader(Graphics g, Rectangle header)
        {
            using (Brush back = new SolidBrush(headerColor))
            {
                g.FillRectangle(back, header);
            }
            using (Pen line = new Pen(ControlPaint.Dark(headerColor, 0.1f)))
            using (Brush text = new SolidBrush(headerTextColor))
            {
                // A line under the full width of the header.
                g.DrawLine(line, header.Left, header.Bottom - 1, header.Right, header.Bottom - 1);
                for (int i = 0; i < columns.Count; i++)
                {
                    // Columns scrolled completely under the locked ones, or out of view, are
                    // skipped.
                    Rectangle clip = ColumnClip(i, header);
                    if (clip.Width <= 0)
                    {
                        continue;
                    }
                    Rectangle bounds = ColumnBounds(i, header);
                    Region oldClip = g.Clip;
                    g.SetClip(clip, System.Drawing.Drawing2D.CombineMode.Intersect);
                    Column column = columns[i];
                    // Text sits 2 pixels in from each side and 1 from top and bottom.
                    Rectangle textRect = new Rectangle(bounds.X + 2, bounds.Y + 1, Math.Max(0, bounds.Width - 4), bounds.Height - 2);
                    bool sorted = !string.IsNullOrEmpty(sortColumnId) && column.Id == sortColumnId;
                    if (sorted)
                    {
                        // A sorted column gives 10 pixels of its text area to the arrow: 8 for the
                        // arrow and a pixel of gap on each side.
                        textRect.Width = Math.Max(0, textRect.Width - 10);
                        DrawSortArrow(g, new Rectangle(textRect.Right + 1, bounds.Y, 8, bounds.Height), sortAscending, text);
                    }
                    using (StringFormat format = new StringFormat())
                    {
                        format.Alignment = column.TextAlign;
                        format.LineAlignment = StringAlignment.Center;
                        format.Trimming = StringTrimming.EllipsisCharacter;
                        // Only the text direction changes; columns keep their left-to-right order.
                        if (IsRightToLeft)
                        {
                            format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                        }
                        g.DrawString(column.Text ?? "", Font, text, textRect, format);
                    }
                    // The column separator is inset 3 pixels at the top and 4 at the bottom.
                    g.DrawLine(line, bounds.Right - 1, bounds.Top + 3, bounds.Right - 1, bounds.Bottom - 4);
                    g.Clip = oldClip;
                }
            }
        }

        private static void DrawSortArrow(Graphics g, Rectangle area, bool ascending, Brush brush)
        {
            int cx = area.X + area.Width / 2;
            int cy = area.Y + area.Height / 2;
            // Ascending points up with the tip at cy - 2; descending points down. Both are 8
            // pixels wide and 4 high around the centre of the area.
            Point[] points = ascending
                ? new Point[] { new Point(cx - 4, cy + 2), new Point(cx + 4, cy + 2), new Point(cx, cy - 2) }
                : new Point[] { new Point(cx - 4, cy - 2), new Point(cx + 4, cy - 2), new Point(cx, cy + 2) };
            g.FillPolygon(brush, points);
        }

        internal bool IsRightToLeft
        {
            get { return RightToLeft == RightToLeft.Yes; }
        }

        #endregion

        #region Mouse

        private HitPart HitTest(Point p, out int rowIndexHit, out Column columnHit)
        {
            // -1 and null mean no row and no column hit.
            rowIndexHit = -1;
            columnHit = null;
            Rectangle header = HeaderRectangle;
            if (header.Contains(p))
            {
                // Split zones are checked over all columns first, so near a boundary a resize wins
                // over a header click. For a right edge at x 150, points from 147 to 153 hit the
                // split.
                for (int i = 0; i < columns.Count; i++)
                {
                    Rectangle clip = ColumnClip(i, header);
                    if (clip.Width <= 0)
                    {
                        continue;
                    }
                    Rectangle bounds = ColumnBounds(i, header);
                    if (Math.Abs(p.X - bounds.Right) <= HeaderSplitWidth / 2 + 1 && p.X <= clip.Right + HeaderSplitWidth)
                    {
                        columnHit = columns[i];
                        return HitPart.HeaderSplit;
                    }
                }
                for (int i = 0; i < columns.Count; i++)
                {
                    // Uses the clip, so a locked column wins over an unlocked column scrolled
                    // under it.
                    if (ColumnClip(i, header).Contains(p))
                    {
                        columnHit = columns[i];
                        return HitPart.Header;
                    }
                }
                return HitPart.None;
            }
            Rectangle rowsRect = RowsRectangle;
            if (!rowsRect.Contains(p))
            {
                return HitPart.None;
            }
            EnsureRows();
            int y = rowsRect.Y;
            // Walks from the top row, summing heights, until it reaches the row under the point;
            // points below the last row give None.
            for (int i = topRow; i < rows.Count && y < rowsRect.Bottom; i++)
            {
                int height = RowHeightAt(i);
                if (p.Y >= y && p.Y < y + height)
                {
                    rowIndexHit = i;
                    for (int c = 0; c < columns.Count; c++)
                    {
                        // The column is found by x alone; the clips do not overlap, so at most one
                        // matches.
                        if (ColumnClip(c, rowsRect).Contains(p.X, rowsRect.Y))
                        {
                            columnHit = columns[c];
                        }
                    }
                    if (columns.Count > 0 && columnHit == columns[0])
                    {
                        // The first column's cell in this row, split by the renderer into
                        // plus/minus, check box and content areas.
                        Rectangle cell = ColumnBounds(0, new Rectangle(rowsRect.X, y, rowsRect.Width, height));
                        Rectangle plus, check, content;
                        rowDataRenderer.TreeCellLayout(rows[i], cell, out plus, out check, out content);
                        // The plus/minus area counts only with ShowPlusMinus and a row with
                        // children; otherwise a click there is a plain Row hit.
                        if (showPlusMinus && rows[i].HasChildren && plus.Contains(p))
                        {
                            return HitPart.PlusMinus;
                        }
                        if (checkBoxes && check.Contains(p))
                        {
                            return HitPart.CheckBox;
                        }
                    }
                    // Anywhere else in a row, in any column, is a Row hit.
                    return HitPart.Row;
                }
                y += height;
            }
            return HitPart.None;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Takes focus on any press, so the keys work and the focus row is drawn.
            if (!Focused && CanFocus)
            {
                Focus();
            }
            int index;
            Column column;
            HitPart part = HitTest(e.Location, out index, out column);
            if (e.Button == MouseButtons.Left && part == HitPart.HeaderSplit)
            {
                resizeColumn = column;
                resizeStartX = e.X;
                resizeStartWidth = column.Width;
                // Capture keeps mouse moves coming while the pointer leaves the control during the
                // drag.
                Capture = true;
                return;
            }
            if (e.Button == MouseButtons.Left && part == HitPart.Header)
            {
                // Only remembered here; OnMouseUp decides whether it was a click.
                pressedColumn = column;
                return;
            }
            // Presses that hit no row, such as a right click on the header or the empty space
            // below the rows, end here.
            if (index < 0)
            {
                return;
            }
            object element = rows[index].Element;
            if (e.Button == MouseButtons.Left && part == HitPart.PlusMinus)
            {
                SetExpanded(element, !IsExpanded(element));
                return;
            }
            if (e.Button == MouseButtons.Left && part == HitPart.CheckBox)
            {
                ToggleChecked(element);
                return;
            }
            // Right-clicking a selected row leaves the selection as it is. An unselected row
            // becomes the only selection, whatever the modifier keys.
            if (e.Button == MouseButtons.Right)
            {
                if (!selected.Contains(element))
                {
                    SelectRow(index, Keys.None);
                }
                return;
            }
            // The second click of a double-click on a selected row does not select again.
            // Otherwise Control or SimpleMultiSelect would add the row on the first click and
            // remove it on the second.
            if (e.Button == MouseButtons.Left && !(e.Clicks > 1 && selected.Contains(element)))
            {
                SelectRow(index, ModifierKeys);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (resizeColumn != null)
            {
                // The width follows the drag, reversed for right-to-left, and never goes below 4
                // pixels. Each change lays the list out again through the column's Width setter.
                resizeColumn.Width = Math.Max(4, resizeStartWidth + (IsRightToLeft ? resizeStartX - e.X : e.X - resizeStartX));
                return;
            }
            int index;
            Column column;
            HitPart part = HitTest(e.Location, out index, out column);
            // The split cursor shows over the resize zones.
            Cursor = part == HitPart.HeaderSplit ? Cursors.VSplit : Cursors.Default;
            if (rowHotlightMouse)
            {
                // Repaints only when the row under the mouse changes.
                object hot = index >= 0 ? rows[index].Element : null;
                if (!Equals(hot, hotElement))
                {
                    hotElement = hot;
                    Invalidate();
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (resizeColumn != null)
            {
                Column column = resizeColumn;
                resizeColumn = null;
                Capture = false;
                // ColumnResized is raised once, on release, and only if the width ends different
                // from where the drag began.
                if (column.Width != resizeStartWidth && ColumnResized != null)
                {
                    ColumnResized(this, new ColumnEventArgs(column));
                }
                return;
            }
            int index;
            Column hitColumn;
            HitPart part = HitTest(e.Location, out index, out hitColumn);
            if (pressedColumn != null)
            {
                Column column = pressedColumn;
                pressedColumn = null;
                // ColumnClicked needs the release over the same column's header and CanSelect set;
                // dragging off the header cancels it.
                if (part == HitPart.Header && hitColumn == column && column.CanSelect && ColumnClicked != null)
                {
                    ColumnClicked(this, new ColumnEventArgs(column));
                }
                return;
            }
            // A left release over a selected row picks it. A release on the plus/minus or check
            // box does not, and neither does a row whose selection a handler refused.
            if (e.Button == MouseButtons.Left && part == HitPart.Row && selected.Contains(rows[index].Element) && RowPicked != null)
            {
                RowPicked(this, new ItemEventArgs(rows[index].Element));
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (hotElement != null)
            {
                hotElement = null;
                Invalidate();
            }
        }

        /// <summary>
        /// Selects a row as a click with the given modifier keys does: Control toggles it,
        /// Shift selects the range from the anchor row, a plain click selects only it (or toggles
        /// it with SimpleMultiSelect).
        /// </summary>
        private void SelectRow(int index, Keys modifiers)
        {
            object element = rows[index].Element;
            IList newSelected;
            bool keepAnchor = false;
            // Shift selects a range only when the anchor row is still shown. The range runs in row
            // order from anchor to target, both included, and replaces the selection. Anchor 2 and
            // a click on 5 give rows 2 to 5.
            if (multiSelect && (modifiers & Keys.Shift) == Keys.Shift && anchorElement != null && rowIndex.ContainsKey(anchorElement))
            {
                int anchor = (int)rowIndex[anchorElement];
                ArrayList range = new ArrayList();
                for (int i = Math.Min(anchor, index); i <= Math.Max(anchor, index); i++)
                {
                    range.Add(rows[i].Element);
                }
                newSelected = range;
                // The anchor stays put, so further Shift clicks or Shift+arrows stretch the range
                // from the same row.
                keepAnchor = true;
            }
            else if (multiSelect && ((modifiers & Keys.Control) == Keys.Control || simpleMultiSelect))
            {
                // Control, or any click under SimpleMultiSelect, adds or removes this row; an
                // added row goes to the end of the selection.
                ArrayList toggled = new ArrayList(selected);
                if (toggled.Contains(element))
                {
                    toggled.Remove(element);
                }
                else
                {
                    toggled.Add(element);
                }
                newSelected = toggled;
            }
            else
            {
                // A plain click, or any click without MultiSelect, selects only this row.
                newSelected = new object[] { element };
            }
            // Focus, anchor and scrolling change only when BeforeSelectedChange did not refuse.
            if (UserSelect(newSelected))
            {
                focusElement = element;
                if (!keepAnchor)
                {
                    anchorElement = element;
                }
                ScrollToRow(index);
                Invalidate();
            }
        }

        #endregion

        #region Keyboard

        protected override bool IsInputKey(Keys keyData)
        {
            // These keys normally move focus between controls; returning true sends them to
            // OnKeyDown instead.
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                case Keys.PageUp:
                case Keys.PageDown:
                case Keys.Home:
                case Keys.End:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // A KeyDown handler that sets Handled stops the list's own processing.
            if (e.Handled)
            {
                return;
            }
            EnsureRows();
            if (rows.Count == 0)
            {
                return;
            }
            // -1 when there is no focus row, or when it is no longer shown.
            int current = focusElement != null && rowIndex.ContainsKey(focusElement) ? (int)rowIndex[focusElement] : -1;
            RowInfo row = current >= 0 ? rows[current] : null;
            int target = -1;
            switch (e.KeyCode)
            {
                case Keys.Up:
                    // With no current row, Up and Down go to the first row.
                    target = current < 0 ? 0 : Math.Max(0, current - 1);
                    break;
                case Keys.Down:
                    target = current < 0 ? 0 : Math.Min(rows.Count - 1, current + 1);
                    break;
                case Keys.Home:
                    target = 0;
                    break;
                case Keys.End:
                    target = rows.Count - 1;
                    break;
                case Keys.PageUp:
                    // A page is the visible row count less one, so one row stays in view. With 10
                    // visible rows and row 25 focused, PageUp goes to row 16.
                    target = Math.Max(0, (current < 0 ? 0 : current) - Math.Max(1, VisibleRowCount - 1));
                    break;
                case Keys.PageDown:
                    target = Math.Min(rows.Count - 1, (current < 0 ? 0 : current) + Math.Max(1, VisibleRowCount - 1));
                    break;
                case Keys.Left:
                // Left and Subtract collapse an expanded row. On a collapsed row or a leaf, Left
                // moves to the parent if it is shown; Subtract does nothing.
                case Keys.Subtract:
                    if (row == null)
                    {
                        break;
                    }
                    if (row.HasChildren && IsExpanded(row.Element))
                    {
                        SetExpanded(row.Element, false);
                    }
                    else if (e.KeyCode == Keys.Left)
                    {
                        object parent = contentProvider.GetParent(row.Element);
                        if (parent != null && rowIndex.ContainsKey(parent))
                        {
                            target = (int)rowIndex[parent];
                        }
                    }
                    break;
                case Keys.Right:
                case Keys.Add:
                    if (row == null)
                    {
                        break;
                    }
                    // Right and Add expand a collapsed row. On an expanded row Right moves to the
                    // next row, its first shown child.
                    if (row.HasChildren && !IsExpanded(row.Element))
                    {
                        SetExpanded(row.Element, true);
                    }
                    else if (e.KeyCode == Keys.Right && row.HasChildren && current + 1 < rows.Count)
                    {
                        target = current + 1;
                    }
                    break;
                case Keys.Space:
                    // Space toggles the check box of the focus row only when CheckBoxes is on.
                    if (row != null && checkBoxes)
                    {
                        ToggleChecked(row.Element);
                        e.Handled = true;
                    }
                    break;
                case Keys.Enter:
                    // Enter picks the focus row only when it is selected.
                    if (row != null && selected.Contains(row.Element) && RowPicked != null)
                    {
                        RowPicked(this, new ItemEventArgs(row.Element));
                        e.Handled = true;
                    }
                    break;
                case Keys.A:
                    // Ctrl+A selects all shown rows only when MultiSelect is on.
                    if (e.Control && multiSelect)
                    {
                        UserSelect(ShownElements);
                        e.Handled = true;
                    }
                    break;
            }
            if (target >= 0)
            {
                // Only Shift is passed on, so Shift+arrows extend the range from the anchor, while
                // Ctrl+arrows move like plain arrows and replace the selection.
                SelectRow(target, e.Modifiers & Keys.Shift);
                e.Handled = true;
            }
        }

        private int VisibleRowCount
        {
            get
            {
                int height = RowsRectangle.Height;
                int count = 0;
                // Counts a partly shown bottom row as well. With a height of 100 and rows 30 high,
                // four rows are counted.
                for (int i = topRow; i < rows.Count && height > 0; i++)
                {
                    height -= RowHeightAt(i);
                    count++;
                }
                return count;
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // The focus row is drawn as focused only while the control has focus, so each change
            // of focus repaints.
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        #endregion
    }
}
