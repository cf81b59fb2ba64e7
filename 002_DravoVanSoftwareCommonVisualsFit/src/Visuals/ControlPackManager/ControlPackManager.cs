using System;
using System.Drawing;
using System.Windows.Forms;

namespace DravoVanSoftware.Common.Visuals.ControlPackManager
{
    /// <summary>
    /// Places a row of controls side by side against the left or right edge of their parent,
    /// each sized to its text, skipping hidden ones; in a right-to-left parent the sides swap.
    /// </summary>
    public class ControlPackManager<ControlType> where ControlType : Control
    {
        public enum Direction
        {
            Left,
            Right,
        }

        private const int Margin = 3;
        private const int MinimumWidth = 20;

        private readonly ControlType[] controls;

        public ControlPackManager(ControlType[] controls)
        {
            this.controls = controls;
        }

        public Direction PackDirection { get; set; }

        public void PackControls()
        {
            if (controls.Length == 0 || controls[0].Parent == null)
            {
                return;
            }
            Control parent = controls[0].Parent;
            Direction direction = PackDirection;
            if (parent.RightToLeft == RightToLeft.Yes)
            {
                direction = direction == Direction.Left ? Direction.Right : Direction.Left;
            }
            using (Graphics graphics = parent.CreateGraphics())
            {
                if (direction == Direction.Left)
                {
                    int x = 0;
                    foreach (ControlType control in controls)
                    {
                        if (!control.Visible) continue;
                        control.Width = FitWidth(graphics, control);
                        control.Left = x;
                        control.Anchor = AnchorStyles.Left | AnchorStyles.Top;
                        x = control.Right + Margin;
                    }
                }
                else
                {
                    int x = parent.ClientSize.Width;
                    for (int i = controls.Length - 1; i >= 0; i--)
                    {
                        ControlType control = controls[i];
                        if (!control.Visible) continue;
                        control.Width = FitWidth(graphics, control);
                        control.Left = x - control.Width;
                        control.Anchor = AnchorStyles.Right | AnchorStyles.Top;
                        x = control.Left - Margin;
                    }
                }
            }
        }

        private static int FitWidth(Graphics graphics, Control control)
        {
            float width = control.Text.Length > 0 ? graphics.MeasureString(control.Text, control.Font).Width + 10 : 0;
            Button button = control as Button;
            if (button != null)
            {
                if (button.LeftImage != null) width += button.LeftImage.Width + button.ImageMargin + 2;
                if (button.RightImage != null) width += button.RightImage.Width + button.ImageMargin + 2;
                if (button.CenterImage != null) width = Math.Max(width, button.CenterImage.Width + 8);
            }
            return Math.Max(MinimumWidth, (int)width);
        }
    }
}
