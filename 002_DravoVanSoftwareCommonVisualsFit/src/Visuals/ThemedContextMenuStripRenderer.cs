/*
 * Paints menus and tool strips with colours from a theme in place of the base renderer's palette.
 * Hovered rows get the Highlight colour. With ShowRowSelectedWhenChecked set, checked items get
 * the Selected colour instead of a check mark, and the text colour follows the same choice.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DravoVanSoftware.Common.Visuals
{
    /// <summary>
    /// Paints context menus with the colours of a theme.
    /// </summary>
    public class ThemedContextMenuStripRenderer : ToolStripProfessionalRenderer
    {
        private readonly ITheme theme;

        public ThemedContextMenuStripRenderer(ITheme theme)
        {
            // Every paint override takes its colours from the object DefaultTheme.Instance returns
            // here, not from the argument itself.
            this.theme = DefaultTheme.Instance(theme);
            RoundedEdges = false;
        }

        /// <summary>
        /// When true a checked item is drawn with the selected row colour instead of a check mark.
        /// </summary>
        public bool ShowRowSelectedWhenChecked { get; set; }

        private bool IsChecked(ToolStripItem item)
        {
            ToolStripMenuItem menuItem = item as ToolStripMenuItem;
            ToolStripButton button = item as ToolStripButton;
            return (menuItem != null && menuItem.Checked) || (button != null && button.Checked);
        }

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            using (Brush brush = new SolidBrush(theme.Window))
            {
                e.Graphics.FillRectangle(brush, e.AffectedBounds);
            }
        }

        protected override void OnRenderImageMargin(ToolStripRenderEventArgs e)
        {
            using (Brush brush = new SolidBrush(theme.Control))
            {
                e.Graphics.FillRectangle(brush, e.AffectedBounds);
            }
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            using (Pen pen = new Pen(theme.Border))
            {
                Rectangle r = e.AffectedBounds;
                // A GDI+ pen outline covers one pixel more than the given width and height, so
                // both are cut by one to keep the right and bottom edges inside the bounds.
                e.Graphics.DrawRectangle(pen, r.X, r.Y, r.Width - 1, r.Height - 1);
            }
        }

        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            bool selectedRow = e.Item.Selected || (ShowRowSelectedWhenChecked && IsChecked(e.Item));
            // Disabled items never get a row background, even when hovered or checked.
            if (selectedRow && e.Item.Enabled)
            {
                Rectangle r = new Rectangle(2, 0, e.Item.Width - 4, e.Item.Height - 1);
                // Hover wins over checked: a row that is both gets Highlight, and a row that is
                // only checked gets Selected. The rectangle is inset 2 pixels on the left and
                // right and stops one pixel short of the bottom.
                ControlBorder.DrawBorder(e.Graphics, r, ControlBorder.Style.FixedSingle, theme.Border,
                    e.Item.Selected ? theme.Highlight : theme.Selected);
            }
        }

        protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
        {
            // When checked rows are shown by colour, the check mark is not drawn at all.
            if (!ShowRowSelectedWhenChecked)
            {
                base.OnRenderItemCheck(e);
            }
        }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            if (e.Item.Enabled)
            {
                bool checkedRow = ShowRowSelectedWhenChecked && IsChecked(e.Item) && !e.Item.Selected;
                // Hovered text uses HighlightText, checked but not hovered text uses SelectedText,
                // and anything else uses ControlText. Disabled items keep the colour the event
                // already holds.
                e.TextColor = e.Item.Selected ? theme.HighlightText : checkedRow ? theme.SelectedText : theme.ControlText;
            }
            base.OnRenderItemText(e);
        }

        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
        {
            using (Pen pen = new Pen(theme.Border))
            {
                int y = e.Item.Height / 2;
                // The line sits at half the item height, e.g. y 3 for a 6-pixel separator, and
                // runs from x 28 to 2 pixels short of the right edge.
                e.Graphics.DrawLine(pen, 28, y, e.Item.Width - 2, y);
            }
        }
    }
}
