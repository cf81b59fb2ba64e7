/*
 * Tests the tree list through TestList, a subclass with a fixed layout, so that a row index
 * becomes a pixel point and the protected mouse and key handlers can be called directly without
 * any window messages. Each test builds columns and RowData, either plain strings through FlatList
 * or TreeListNode trees through Node. It then acts through clicks, drags, keys or property setters
 * and checks the selection, expansion, check states, raised events or copied text. The last tests
 * cover the default label provider, the popup list and the column arranger, which wrap or use a
 * TreeList.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Controls;
using Xunit;

namespace DravoVanSoftware.Tests.TreeList
{
    using TreeList = DravoVanSoftware.Common.Visuals.TreeList;

    /// <summary>
    /// A list with a fixed layout (header 21 px, rows 20 px, no border) whose mouse and key
    /// handlers the tests call directly.
    /// </summary>
    internal class TestList : TreeList
    {
        /// <summary>
        /// Header row height in pixels. Any point with y below 21 hits the header, so tests click
        /// headers at y 10.
        /// </summary>
        public const int Header = 21;
        /// <summary>
        /// Row height in pixels. Together with Header, it fixes where each row lies, because the
        /// list has no border.
        /// </summary>
        public const int Row = 20;

        /// <summary>
        /// The list is created without ever being put on a form. The 300 px width is what the
        /// zero-width fill column stretches to.
        /// </summary>
        public TestList()
        {
            Size = new Size(300, 200);
            DefaultRowHeight = Row;
            HeaderRowHeight = Header;
            NumHeaderRows = HeaderRows.One;
            CreateControl();
        }

        /// <summary>
        /// Returns a point at the vertical middle of a row, counted from the top of the unscrolled
        /// list. For example, row 0 gives y = 21 + 0 + 10 = 31 and row 2 gives y = 21 + 40 + 10 =
        /// 71.
        /// </summary>
        public Point RowPoint(int row, int x)
        {
            return new Point(x, Header + row * Row + Row / 2);
        }

        /// <summary>
        /// A click is a left-button down followed by an up at the same point. The click count of 1
        /// is what the handlers see.
        /// </summary>
        public void ClickAt(Point p)
        {
            OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
        }

        public void ClickRow(int row)
        {
            // x 150 lies inside the 200 px first column that FlatList adds, well right of any
            // indent, plus/minus box or check box.
            ClickAt(RowPoint(row, 150));
        }

        /// <summary>
        /// The button stays pressed in the single move, which jumps straight from the start point
        /// to the end point. The release happens at the end point.
        /// </summary>
        public void Drag(Point from, Point to)
        {
            OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
            OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
            OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
        }

        /// <summary>
        /// Only KeyDown is raised. Modifiers travel inside the Keys value, as in Keys.Shift |
        /// Keys.Up.
        /// </summary>
        public void Key(Keys keys)
        {
            OnKeyDown(new KeyEventArgs(keys));
        }

        /// <summary>
        /// Number of rows shown, from the height the list needs for them.
        /// </summary>
        public int ShownCount()
        {
            // Passing int.MaxValue asks for the height of every shown row with no cap. Integer
            // division drops any remainder. For example, a fit height of 61 gives (61 - 21) / 20 =
            // 2 rows.
            return (CalcFitHeight(int.MaxValue) - Header) / Row;
        }

        public string[] GetClipboardLines(string separator)
        {
            CopyTextToClipboard(true, separator);
            // The text goes through the system clipboard. TrimEnd removes the trailing line break
            // so that no empty last line appears, and CRLF is turned into LF before splitting.
            return Clipboard.GetText().TrimEnd().Replace("\r\n", "\n").Split('\n');
        }
    }

    public class TreeListTests
    {
        /// <summary>
        /// Builds one node with a single level of children, each of which gets this node as its
        /// parent. Pass null as the parent for a top-level row.
        /// </summary>
        private static TreeList.TreeListNode Node(TreeList.TreeListNode parent, string name, params string[] children)
        {
            TreeList.TreeListNode node = new TreeList.TreeListNode(parent, name);
            foreach (string child in children)
            {
                node.Children.Add(new TreeList.TreeListNode(node, child));
            }
            return node;
        }

        /// <summary>
        /// One 200 px column that shows each string row.
        /// </summary>
        private static TestList FlatList(params string[] items)
        {
            TestList list = new TestList();
            list.Columns.Add(new TreeList.Column("Name", "Name", 200, StringAlignment.Near));
            list.RowData = new List<string>(items);
            return list;
        }

        /// <summary>
        /// Header clicks at y 10 hit column A at x 50 (0–100) and column B at x 150 (100–200). Only
        /// A has CanSelect, so only A's id is recorded.
        /// </summary>
        [Fact]
        public void HeaderClickRaisesColumnClickedOnlyForSelectableColumns()
        {
            TestList list = new TestList();
            TreeList.Column sortable = new TreeList.Column("A", "A", 100, StringAlignment.Near);
            sortable.CanSelect = true;
            list.Columns.Add(sortable);
            list.Columns.Add(new TreeList.Column("B", "B", 100, StringAlignment.Near));
            List<string> clicked = new List<string>();
            list.ColumnClicked += delegate(object sender, TreeList.ColumnEventArgs e) { clicked.Add(e.Column.Id); };

            list.ClickAt(new Point(50, 10));
            list.ClickAt(new Point(150, 10));

            Assert.Equal(new[] { "A" }, clicked);
        }

        /// <summary>
        /// A takes 0–100, and B, given width 0 as the last column, takes the rest up to the 300 px
        /// list edge. The header click at x 250 lands in B only because of that stretch.
        /// </summary>
        [Fact]
        public void LastColumnOfWidthZeroFillsTheRestOfTheList()
        {
            TestList list = new TestList();
            list.Columns.Add(new TreeList.Column("A", "A", 100, StringAlignment.Near));
            TreeList.Column fill = new TreeList.Column("B", "B", 0, StringAlignment.Near);
            fill.CanSelect = true;
            list.Columns.Add(fill);
            List<string> clicked = new List<string>();
            list.ColumnClicked += delegate(object sender, TreeList.ColumnEventArgs e) { clicked.Add(e.Column.Id); };

            list.ClickAt(new Point(250, 10));

            Assert.Equal(new[] { "B" }, clicked);
        }

        /// <summary>
        /// The drag starts on A's right edge at x 100 and ends at x 140, so the new width is 140.
        /// ColumnResized is counted once, on release, and not for the move.
        /// </summary>
        [Fact]
        public void DraggingAHeaderEdgeResizesTheColumnAndRaisesColumnResizedOnRelease()
        {
            TestList list = new TestList();
            TreeList.Column column = new TreeList.Column("A", "A", 100, StringAlignment.Near);
            list.Columns.Add(column);
            int resized = 0;
            list.ColumnResized += delegate { resized++; };

            list.Drag(new Point(100, 10), new Point(140, 10));

            Assert.Equal(140, column.Width);
            Assert.Equal(1, resized);
        }

        /// <summary>
        /// In single selection the second click replaces the first. With SimpleMultiSelect each
        /// click toggles: the selection is still c, the click on a adds a, and the click on c
        /// removes c, which leaves only a.
        /// </summary>
        [Fact]
        public void ClickSelectsOneRowUnlessSimpleMultiSelectToggles()
        {
            TestList list = FlatList("a", "b", "c");
            list.ClickRow(0);
            list.ClickRow(2);
            Assert.Equal(new object[] { "c" }, list.Selected);

            list.MultiSelect = true;
            list.SimpleMultiSelect = true;
            list.ClickRow(0);
            list.ClickRow(2);
            Assert.Equal(new object[] { "a" }, list.Selected);
        }

        /// <summary>
        /// The click selects b and Down moves the selection to c. Two Shift+Up presses extend it
        /// from c up to a, and the assertion expects the result in row order. End then selects only
        /// the last row, d.
        /// </summary>
        [Fact]
        public void KeyboardMovesTheSelectionAndShiftExtendsItInMultiSelect()
        {
            TestList list = FlatList("a", "b", "c", "d");
            list.MultiSelect = true;
            list.ClickRow(1);
            list.Key(Keys.Down);
            Assert.Equal(new object[] { "c" }, list.Selected);

            list.Key(Keys.Shift | Keys.Up);
            list.Key(Keys.Shift | Keys.Up);
            Assert.Equal(new object[] { "a", "b", "c" }, list.Selected);

            list.Key(Keys.End);
            Assert.Equal(new object[] { "d" }, list.Selected);
        }

        /// <summary>
        /// The first assignment is a change. Setting the same element again and clicking the
        /// already selected row are not changes. Null is a change and leaves an empty selection
        /// rather than null, so two events are raised in all.
        /// </summary>
        [Fact]
        public void SelectionChangeEventsFireOnlyOnRealChanges()
        {
            TestList list = FlatList("a", "b");
            int changed = 0;
            list.SelectedItemsChanged += delegate { changed++; };

            list.Selected = new object[] { "a" };
            list.Selected = new object[] { "a" };
            list.ClickRow(0);
            list.Selected = null;

            Assert.Equal(2, changed);
            Assert.Empty(list.Selected);
        }

        /// <summary>
        /// The handler is attached after the programmatic selection of a, so only the click on b is
        /// vetted. Setting e.Selected to null refuses the change and keeps a selected.
        /// </summary>
        [Fact]
        public void BeforeSelectedChangeCanRefuseTheUsersSelection()
        {
            TestList list = FlatList("a", "b");
            list.Selected = new object[] { "a" };
            list.BeforeSelectedChange += delegate(object sender, TreeList.BeforeSelectedChangeEventArgs e)
            {
                if (e.Selected.Contains("b")) e.Selected = null;
            };

            list.ClickRow(1);

            Assert.Equal(new object[] { "a" }, list.Selected);
        }

        /// <summary>
        /// Collapsed, only g and h are shown. Expanding g adds x and y, giving four rows. With g
        /// selected, Left collapses it and Right expands it again. Clearing Expanded collapses
        /// everything, and EnsureVisible on child y has to expand its parent g again.
        /// </summary>
        [Fact]
        public void OnlyExpandedElementsShowTheirChildren()
        {
            TestList list = new TestList();
            list.ShowPlusMinus = true;
            list.Columns.Add(new TreeList.Column("Name", "Name", 200, StringAlignment.Near));
            TreeList.TreeListNode group = Node(null, "g", "x", "y");
            list.RowData = new List<TreeList.TreeListNode> { group, Node(null, "h") };
            Assert.Equal(2, list.ShownCount());

            // The plus/minus box sits in the indent at the left of the first column.
            list.ClickAt(list.RowPoint(0, 8));
            Assert.True(list.IsExpanded(group));
            Assert.Equal(4, list.ShownCount());

            list.Selected = new object[] { group };
            list.Key(Keys.Left);
            Assert.Equal(2, list.ShownCount());
            list.Key(Keys.Right);
            Assert.Equal(4, list.ShownCount());

            list.Expanded = null;
            list.EnsureVisible(group.Children[1]);
            Assert.True(list.IsExpanded(group));
        }

        [Fact]
        public void CheckBoxClickTogglesCheckAndCheckedElementsHoldsOnlyChecked()
        {
            TestList list = FlatList("a", "b", "c");
            list.CheckBoxes = true;
            List<object> events = new List<object>();
            list.CheckedChanged += delegate(object sender, TreeList.ItemEventArgs e) { events.Add(e.Item); };

            // Without plus/minus the check box starts 2 px into the first column.
            list.ClickAt(list.RowPoint(0, 8));
            // The indeterminate state set in code raises no CheckedChanged event and is not
            // counted among CheckedElements. The check box click does not select the row either.
            list.SetCheckedState("b", CheckState.Indeterminate);
            Assert.Equal(new object[] { "a" }, list.CheckedElements);
            Assert.Equal(new object[] { "a" }, events);
            Assert.Empty(list.Selected);

            // A click turns b from indeterminate to checked. The following click on a unchecks it,
            // leaving only b checked.
            list.ClickAt(list.RowPoint(1, 8));
            Assert.Equal(CheckState.Checked, list.ElementCheckState("b"));
            list.ClickAt(list.RowPoint(0, 8));
            Assert.Equal(new object[] { "b" }, list.CheckedElements);

            list.ClearAllChecked();
            Assert.Empty(list.CheckedElements);
        }

        /// <summary>
        /// With g expanded, the shown rows are g, x, y, h. Deleting g takes its children too, so
        /// the next row is h. Deleting the last row, h, falls back to the row above, y. An element
        /// that is not shown yields null.
        /// </summary>
        [Fact]
        public void NextSelectedAfterDeleteSkipsTheDeletedRowsChildren()
        {
            TestList list = new TestList();
            list.Columns.Add(new TreeList.Column("Name", "Name", 200, StringAlignment.Near));
            TreeList.TreeListNode first = Node(null, "g", "x", "y");
            TreeList.TreeListNode second = Node(null, "h");
            list.RowData = new List<TreeList.TreeListNode> { first, second };
            list.Expanded = new object[] { first };

            Assert.Same(second, list.FindNextSelectedAfterDelete(first));
            Assert.Same(first.Children[1], list.FindNextSelectedAfterDelete(second));
            Assert.Null(list.FindNextSelectedAfterDelete("not shown"));
        }

        /// <summary>
        /// Before the new rows, h and g's child x are selected. The new RowData no longer holds h,
        /// so h is dropped, while x stays selected although its parent is collapsed.
        /// SelectedChanged fires once for that.
        /// </summary>
        [Fact]
        public void NewRowDataDropsSelectedElementsNoLongerAmongItsRows()
        {
            TreeList.TreeListNode group = Node(null, "g", "x");
            TreeList.TreeListNode removed = Node(null, "h");
            TestList list = new TestList();
            list.MultiSelect = true;
            list.RowData = new List<TreeList.TreeListNode> { group, removed };
            list.Selected = new object[] { removed, group.Children[0] };
            int changed = 0;
            list.SelectedChanged += delegate { changed++; };

            // The kept child sits inside a collapsed row.
            list.RowData = new List<TreeList.TreeListNode> { group };

            Assert.Equal(new object[] { group.Children[0] }, list.Selected);
            Assert.Equal(1, changed);
        }

        /// <summary>
        /// Only the outermost BeginUpdate returns true. The caller that got false does not call
        /// EndUpdate, so the single EndUpdate ends the update and the next BeginUpdate is outermost
        /// again.
        /// </summary>
        [Fact]
        public void NestedBeginUpdateLeavesEndUpdateToTheOuterCaller()
        {
            TestList list = new TestList();
            Assert.True(list.BeginUpdate());
            Assert.False(list.BeginUpdate());
            list.EndUpdate();
            Assert.True(list.BeginUpdate());
        }

        /// <summary>
        /// A column id names a property of the element: Size.Height gives "4". A column with no id
        /// falls back to the element's ToString. For a TreeListNode with no id, the result is the
        /// node's name, "n".
        /// </summary>
        [Fact]
        public void DefaultLabelProviderShowsThePropertyNamedByTheColumn()
        {
            TreeList.DefaultLabelProvider labels = new TreeList.DefaultLabelProvider();
            Size size = new Size(3, 4);
            Assert.Equal("4", labels.GetText(size, new TreeList.Column("Height")));
            Assert.Equal(size.ToString(), labels.GetText(size, new TreeList.Column()));
            Assert.Equal("n", labels.GetText(new TreeList.TreeListNode(null, "n"), new TreeList.Column()));
        }

        /// <summary>
        /// The interface is implemented explicitly, so only copied text uses the bracketed form.
        /// Labels drawn on screen still come from DefaultLabelProvider.
        /// </summary>
        private class ClipboardLabels : TreeList.DefaultLabelProvider, TreeList.IClipboardTextProvider
        {
            string TreeList.IClipboardTextProvider.GetText(object element, TreeList.Column column)
            {
                return "<" + element + ">";
            }
        }

        /// <summary>
        /// The first line joins the column header texts, so the second column shows "Second" and
        /// not its id "X". Each row then shows the provider's text once per column, which is the
        /// same here because the provider ignores the column.
        /// </summary>
        [Fact]
        public void CopiedTextHasHeadersAndTheClipboardProvidersText()
        {
            TestList list = FlatList("a", "b");
            list.Columns.Add(new TreeList.Column("X", "Second", 50, StringAlignment.Near));
            list.LabelProvider = new ClipboardLabels();

            Assert.Equal(new[] { "Name;Second", "<a>;<a>", "<b>;<b>" }, list.GetClipboardLines(";"));
        }

        /// <summary>
        /// The popup must open either fully below or fully above the anchor rectangle, which spans
        /// y 100 to 120, so it never covers the anchor. Pressing Enter on the tree with b selected
        /// raises ItemSelected with b and disposes the popup.
        /// </summary>
        [Fact]
        public void PickingARowRaisesItemSelectedAndClosesThePopup()
        {
            TreeListPopup popup = new TreeListPopup();
            popup.Tree.Columns.Add(new TreeList.Column());
            popup.Tree.RowData = new List<string> { "a", "b" };
            object picked = null;
            popup.ItemSelected += delegate(object sender, TreeListPopup.ItemSelectedEventArgs e) { picked = e.Item; };
            popup.Popup(new Rectangle(100, 100, 120, 20));
            Assert.True(popup.Visible);
            Assert.True(popup.Top >= 120 || popup.Bottom <= 100);

            popup.Tree.Selected = new object[] { "b" };
            popup.Tree.Focus();
            SendEnter(popup.Tree);

            Assert.Equal("b", picked);
            Assert.True(popup.IsDisposed);
        }

        /// <summary>
        /// Two available items share the id "Distance", and only the first is offered. The private
        /// field treeAvailable is read to see the arranger's list.
        /// </summary>
        [Fact]
        public void ColumnArrangerOffersTheFirstOfTwoItemsWithTheSameId()
        {
            ItemListArranger arranger = new ItemListArranger();
            ListItemInfo first = new ListItemInfo("Distance", "Distance", null, 100, StringAlignment.Near);
            arranger.ItemsAvailable = new List<IListColumnDefinition> { first, new ListItemInfo("Distance", "Plug-in distance", null, 100, StringAlignment.Near) };

            TreeList available = DravoVanSoftware.Tests.Views.Settings.PrivateMembers.Field<TreeList>(arranger, "treeAvailable");
            Assert.Same(first, Assert.Single((IList)available.RowData));
        }

        /// <summary>
        /// OnKeyDown is protected on Control, and the popup's tree is a plain TreeList rather than
        /// a TestList, so the method is called through reflection. Invoke dispatches to TreeList's
        /// override like a virtual call.
        /// </summary>
        private static void SendEnter(TreeList tree)
        {
            typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(tree, new object[] { new KeyEventArgs(Keys.Enter) });
        }
    }
}
