/*
 * Positions a borderless popup around a TreeList below a screen rectangle, sized from its content.
 * Popup works out a width from the anchor width, MinimumSize and measured column content. It takes
 * a height from Height, or from the tree's fit height when FitContent is set, and clamps both to
 * the screen's working area. It then places the window, stretches the last column, and shows and
 * focuses the tree. OnActivated and OnDeactivate share the activated flag, so losing focus closes
 * the popup only after it has been activated once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DravoVanSoftware.Common.Visuals
{
    /// <summary>
    /// A borderless window holding a TreeList, shown under a control to pick one item. Picking
    /// a row (click or Enter) raises ItemSelected and closes the popup; Escape or a click
    /// elsewhere closes it without a pick.
    /// </summary>
    public class TreeListPopup : Form
    {
        public delegate void ItemSelectedEventHandler(object sender, ItemSelectedEventArgs e);

        public class ItemSelectedEventArgs : EventArgs
        {
            private object item;

            public ItemSelectedEventArgs(object item)
            {
                this.item = item;
            }

            public object Item
            {
                get { return item; }
            }
        }

        private TreeList tree;
        private bool fitContent = true;
        /// <summary>
        /// Set on activation; until then a deactivation does not close the popup.
        /// </summary>
        private bool activated;

        public TreeListPopup()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            // Lets the form's OnKeyDown see Escape while the tree has focus.
            KeyPreview = true;
            // The one-pixel padding shows the border-coloured form background as a frame around
            // the docked tree.
            Padding = new Padding(1);
            BackColor = ControlBorder.Border;
            Size = new Size(200, 200);

            tree = new TreeList();
            tree.Dock = DockStyle.Fill;
            tree.NumHeaderRows = TreeList.HeaderRows.None;
            tree.BackColor = SystemColors.Window;
            tree.RowPicked += OnRowPicked;
            Controls.Add(tree);
        }

        public event ItemSelectedEventHandler ItemSelected;

        public TreeList Tree
        {
            get { return tree; }
        }

        /// <summary>
        /// Fit the popup to its rows: no taller than needed (Height is the most) and wide
        /// enough for the widest text. Without it the popup keeps its Height and is as wide as
        /// its columns.
        /// </summary>
        public bool FitContent
        {
            get { return fitContent; }
            set { fitContent = value; }
        }

        public virtual void ThemeChanged(ITheme visualTheme)
        {
            if (visualTheme == null)
            {
                return;
            }
            BackColor = visualTheme.Border;
            tree.ThemeChanged(visualTheme);
        }

        /// <summary>
        /// Shows the popup under the given screen rectangle (above it when there is no room
        /// below), at least as wide as it.
        /// </summary>
        public void Popup(Rectangle screenRect)
        {
            Rectangle area = Screen.FromRectangle(screenRect).WorkingArea;
            int width = Math.Max(screenRect.Width, MinimumSize.Width);
            // Reserves room for padding and a vertical scrollbar, e.g. content 150 + padding 2 +
            // scrollbar 17 gives 169, which wins over a 120-wide anchor.
            width = Math.Max(width, ContentWidth() + Padding.Horizontal + SystemInformation.VerticalScrollBarWidth);
            int height = Height;
            if (fitContent)
            {
                // The tree is asked to fit the inner space (never negative); e.g. Height 200,
                // padding 2, fit 90 gives min(200, 92) = 92.
                height = Math.Min(height, tree.CalcFitHeight(Math.Max(0, height - Padding.Vertical)) + Padding.Vertical);
                height = Math.Max(height, MinimumSize.Height);
            }
            width = Math.Min(width, area.Width);
            height = Math.Min(height, area.Height);

            int x = RightToLeft == RightToLeft.Yes ? screenRect.Right - width : screenRect.Left;
            int y = screenRect.Bottom;
            // Flips above the anchor only when it overflows below and fits fully above; otherwise
            // the clamp below shifts it up.
            if (y + height > area.Bottom && screenRect.Top - height >= area.Top)
            {
                y = screenRect.Top - height;
            }
            // Width and height were already capped to the working area, so these clamps keep the
            // whole window on screen.
            x = Math.Max(area.Left, Math.Min(x, area.Right - width));
            y = Math.Max(area.Top, Math.Min(y, area.Bottom - height));
            Bounds = new Rectangle(x, y, width, height);
            // Runs after Bounds is set so ClientSize already has the final width.
            FillWidth();

            // Owning the popup by the active form keeps it above that form; a form cannot own
            // itself.
            Form owner = Form.ActiveForm;
            if (owner != null && owner != this)
            {
                Owner = owner;
            }
            Show();
            Activate();
            tree.Focus();
            if (tree.Selected.Count > 0)
            {
                tree.EnsureVisible(tree.Selected[0]);
            }
        }

        /// <summary>
        /// Widens the last column to the popup's width.
        /// </summary>
        private void FillWidth()
        {
            if (tree.Columns.Count == 0)
            {
                return;
            }
            int used = 0;
            for (int i = 0; i < tree.Columns.Count - 1; i++)
            {
                used += tree.Columns[i].Width;
            }
            // The last column gets what the other columns and the scrollbar reserve leave over; it
            // is only ever widened, never shrunk.
            int available = ClientSize.Width - Padding.Horizontal - used - SystemInformation.VerticalScrollBarWidth;
            TreeList.Column last = tree.Columns[tree.Columns.Count - 1];
            if (available > last.Width)
            {
                last.Width = available;
            }
        }

        private int ContentWidth()
        {
            int width = 0;
            using (Graphics g = tree.CreateGraphics())
            {
                for (int c = 0; c < tree.Columns.Count; c++)
                {
                    TreeList.Column column = tree.Columns[c];
                    int columnWidth = column.Width;
                    // Only the last column is measured, and only when fitting; the other columns
                    // count at their set widths.
                    if (fitContent && c == tree.Columns.Count - 1)
                    {
                        for (int i = 0; i < tree.RowCount; i++)
                        {
                            object element = tree.RowAt(i).Element;
                            // A null label is measured as empty; 8 pixels are added as margin.
                            int textWidth = (int)Math.Ceiling(g.MeasureString(tree.LabelProvider.GetText(element, column) ?? "", tree.Font).Width) + 8;
                            Image image = tree.LabelProvider.GetImage(element, column);
                            if (image != null)
                            {
                                textWidth += image.Width + 2;
                            }
                            // The last column is also the first only when there is a single
                            // column, and that column holds the tree indent, expander and
                            // checkbox.
                            if (c == 0)
                            {
                                Rectangle plus, check, content;
                                // Laying out a zero-width cell gives, in content.X, the offset
                                // where the text begins for this row's depth.
                                tree.RowDataRenderer.TreeCellLayout(tree.RowAt(i), new Rectangle(0, 0, 0, 1), out plus, out check, out content);
                                textWidth += content.X;
                            }
                            columnWidth = Math.Max(columnWidth, textWidth);
                        }
                    }
                    width += columnWidth;
                }
            }
            return width;
        }

        private void OnRowPicked(object sender, TreeList.ItemEventArgs e)
        {
            if (ItemSelected != null)
            {
                ItemSelected(this, new ItemSelectedEventArgs(e.Item));
            }
            Close();
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            activated = true;
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            // Skips closing when the form is already disposed.
            if (activated && !IsDisposed)
            {
                Close();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Escape)
            {
                // Marks the key as handled so nothing else acts on Escape.
                e.Handled = true;
                Close();
            }
        }
    }
}
