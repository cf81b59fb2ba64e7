using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

namespace DravoVanSoftware.Common.Visuals
{
    /// <summary>
    /// Gives the tree its rows: the root elements of the input, and the children and parent of
    /// each element.
    /// </summary>
    public interface IContentProvider
    {
        IList GetElements(object inputElement);
        IList GetChildren(object parentElement);
        object GetParent(object element);
        bool HasChildren(object element);
        void InputChanged(object oldInput, object newInput);
    }

    public partial class TreeList
    {
        /// <summary>
        /// Lines of text in the column header. None hides the header; Auto takes as many lines as
        /// the longest heading needs.
        /// </summary>
        public enum HeaderRows
        {
            None = 0,
            One = 1,
            Two = 2,
            Four = 4,
            Auto = 5,

            // Other names callers use for the same settings.
            Zero = None,
            NoHeaders = None,
            First = One,
            OneRow = One,
            OnePlusExtraColumns = One,
            TwoLines = Two,
        }

        /// <summary>
        /// Text and image of a cell.
        /// </summary>
        public interface ILabelProvider
        {
            Image GetImage(object element, Column column);
            string GetText(object element, Column column);
        }

        /// <summary>
        /// A label provider that also gives the text copied to the clipboard, where it differs
        /// from the text shown.
        /// </summary>
        public interface IClipboardTextProvider
        {
            string GetText(object element, Column column);
        }

        /// <summary>
        /// State of a row while it is drawn.
        /// </summary>
        public struct DrawItemState
        {
            [Flags]
            public enum DrawItemStateBits
            {
                Normal = 0,
                Selected = 1,
                Hotlight = 2,
                Focused = 4,
            }

            private DrawItemStateBits bits;

            public DrawItemState(DrawItemStateBits bits)
            {
                this.bits = bits;
            }

            public bool Selected
            {
                get { return (bits & DrawItemStateBits.Selected) != 0; }
            }

            public bool Hotlight
            {
                get { return (bits & DrawItemStateBits.Hotlight) != 0; }
            }

            public bool Focused
            {
                get { return (bits & DrawItemStateBits.Focused) != 0; }
            }
        }

        public delegate void ColumnEventHandler(object sender, ColumnEventArgs e);

        public class ColumnEventArgs : EventArgs
        {
            private Column column;

            public ColumnEventArgs(Column column)
            {
                this.column = column;
            }

            public Column Column
            {
                get { return column; }
            }
        }

        public delegate void ItemEventHandler(object sender, ItemEventArgs e);

        public class ItemEventArgs : EventArgs
        {
            private object item;

            public ItemEventArgs(object item)
            {
                this.item = item;
            }

            public object Item
            {
                get { return item; }
            }
        }

        public delegate void BeforeSelectedChangeEventHandler(object sender, BeforeSelectedChangeEventArgs e);

        /// <summary>
        /// Raised before the user changes the selection. Handlers may replace Selected; setting
        /// it to null keeps the current selection.
        /// </summary>
        public class BeforeSelectedChangeEventArgs : EventArgs
        {
            private IList selected;

            public BeforeSelectedChangeEventArgs(IList selected)
            {
                this.selected = selected;
            }

            public IList Selected
            {
                get { return selected; }
                set { selected = value; }
            }
        }

        /// <summary>
        /// A node of a simple tree: an element with a parent and child nodes. The default content
        /// provider shows such nodes as a tree, the default label provider shows their element.
        /// </summary>
        public class TreeListNode
        {
            private TreeListNode parent;
            private object element;
            private IList<TreeListNode> children = new List<TreeListNode>();

            /// <summary>
            /// The node is not added to the parent's children; callers do that.
            /// </summary>
            public TreeListNode(TreeListNode parent, object element)
            {
                this.parent = parent;
                this.element = element;
            }

            public TreeListNode Parent
            {
                get { return parent; }
            }

            public object Element
            {
                get { return element; }
            }

            public IList<TreeListNode> Children
            {
                get { return children; }
            }

            public override string ToString()
            {
                return element != null ? element.ToString() : "";
            }
        }

        /// <summary>
        /// A column of the list. Id is the key label providers look at.
        /// </summary>
        public class Column
        {
            private string id;
            private string text;
            private int width;
            private StringAlignment textAlign;
            private bool canSelect;
            private TreeList parent;

            /// <summary>
            /// A column of width 0: as the last column it fills the rest of the list.
            /// </summary>
            public Column()
                : this(null, "", 0, StringAlignment.Near)
            {
            }

            public Column(string id)
                : this(id, id, 100, StringAlignment.Near)
            {
            }

            public Column(string id, string text, int width, StringAlignment textAlign)
            {
                this.id = id;
                this.text = text;
                this.width = width;
                this.textAlign = textAlign;
            }

            public string Id
            {
                get { return id; }
            }

            /// <summary>
            /// The list the column is in, or null.
            /// </summary>
            public TreeList Parent
            {
                get { return parent; }
                internal set { parent = value; }
            }

            public string Text
            {
                get { return text; }
                set
                {
                    text = value;
                    Changed(false);
                }
            }

            public int Width
            {
                get { return width; }
                set
                {
                    width = Math.Max(0, value);
                    Changed(true);
                }
            }

            public StringAlignment TextAlign
            {
                get { return textAlign; }
                set
                {
                    textAlign = value;
                    Changed(false);
                }
            }

            /// <summary>
            /// Whether a click on the header raises ColumnClicked (used for sorting).
            /// </summary>
            public bool CanSelect
            {
                get { return canSelect; }
                set { canSelect = value; }
            }

            private void Changed(bool layout)
            {
                if (parent != null)
                {
                    parent.OnColumnsChanged(layout);
                }
            }
        }

        /// <summary>
        /// The columns of a list; adding or removing one lays the list out again.
        /// </summary>
        public class ColumnCollection : Collection<Column>
        {
            private TreeList owner;

            internal ColumnCollection(TreeList owner)
            {
                this.owner = owner;
            }

            protected override void InsertItem(int index, Column item)
            {
                base.InsertItem(index, item);
                item.Parent = owner;
                owner.OnColumnsChanged(true);
            }

            protected override void SetItem(int index, Column item)
            {
                this[index].Parent = null;
                base.SetItem(index, item);
                item.Parent = owner;
                owner.OnColumnsChanged(true);
            }

            protected override void RemoveItem(int index)
            {
                this[index].Parent = null;
                base.RemoveItem(index);
                owner.OnColumnsChanged(true);
            }

            protected override void ClearItems()
            {
                foreach (Column column in this)
                {
                    column.Parent = null;
                }
                base.ClearItems();
                owner.OnColumnsChanged(true);
            }
        }
    }
}
