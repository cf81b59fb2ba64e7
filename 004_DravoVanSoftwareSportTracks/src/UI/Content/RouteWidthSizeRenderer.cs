/*
 * Paints line-width choices for an item selector as horizontal lines in the current path color,
 * each line as thick as the integer item it represents.
 */
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DrawItemState = DravoVanSoftware.Common.Visuals.TreeList.DrawItemState;

namespace DravoVanSoftware.SportTracks.UI.Content
{
    class RouteWidthSizeRenderer : ItemSelectorBase.IItemRenderer
    {
        private Control control;

        private Color pathColor = Color.Empty;
        public Color PathColor
        {
            set
            {
                // Alpha is forced to 255, so a translucent color is stored as opaque. The control
                // is repainted only when the opaque color actually changes.
                value = Color.FromArgb(255, value);
                if (pathColor != value)
                {
                    pathColor = value;
                    control.Invalidate();
                }
            }
        }
        public RouteWidthSizeRenderer(Control control)
        {
            this.control = control;
        }

        #region IItemRenderer Members

        public void PaintItem(Graphics graphics, Rectangle clientRect, object item, DrawItemState itemState)
        {
            // Nothing is painted until a color has been set, and nothing is painted for items that
            // are not ints.
            if ((item is int) && !pathColor.IsEmpty)
            {
                int width = (int)item;
                using (Pen p = new Pen(pathColor, width))
                {
                    int y = clientRect.Top + clientRect.Height / 2;
                    graphics.DrawLine(p, clientRect.Left, y, clientRect.Right, y);
                }
            }
        }

        #endregion
    }
}
