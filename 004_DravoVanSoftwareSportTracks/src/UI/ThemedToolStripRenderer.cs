/*
 * ToolStripRenderer that paints strip backgrounds, borders, separators, menu item highlights and
 * text with colours from an ITheme. With a null theme, the background, margin, border, separator
 * and menu item overrides draw nothing, and text falls back to the base renderer.
 * ShowRowSelectedWhenChecked switches checked buttons and menu items from a checkbox image to a
 * highlight that marks the whole row as selected.
 */
using System.Windows.Forms;
using System.Drawing;
using DravoVanSoftware.Common.Visuals;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.UI
{
    class ThemedToolStripRenderer:ToolStripRenderer
    {
        private ITheme theme;
        /// <summary>
        /// Read by OnRenderItemCheck, OnRenderMenuItemBackground and OnRenderItemText to decide
        /// whether a checked state is shown by an image or by colouring.
        /// </summary>
        private bool bShowRowSelectedWhenChecked;

        public ThemedToolStripRenderer(ITheme theme)
        {
            this.theme = theme;
        }

        public bool ShowRowSelectedWhenChecked
        {
            get
            {
                return bShowRowSelectedWhenChecked;
            }
            set
            {
                bShowRowSelectedWhenChecked = value;
            }
        }

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            if (this.theme != null)
            {
                // A horizontal gradient runs from the theme's Window colour to white across the
                // affected bounds.
                using (LinearGradientBrush fillBrush = new LinearGradientBrush(e.AffectedBounds, this.theme.Window, Color.White, LinearGradientMode.Horizontal))
                {
                    e.Graphics.FillRectangle(fillBrush, e.AffectedBounds);
                }
            }
        }

        protected override void OnRenderImageMargin(ToolStripRenderEventArgs e)
        {
            if (theme != null)
            {
                // The gradient fades the Control colour to the same colour at alpha 40 from left
                // to right.
                using (LinearGradientBrush fillBrush = new LinearGradientBrush(e.AffectedBounds, this.theme.Control, Color.FromArgb(40, this.theme.Control), LinearGradientMode.Horizontal))
                {
                    e.Graphics.FillRectangle(fillBrush, e.AffectedBounds);
                }
            }
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            if (theme != null)
            {
                //Draw a border around the toolstrip control
                using (Pen borderPen = new Pen(this.theme.Border, 1))
                {
                    // Width and height are reduced by 1 because DrawRectangle with a 1-pixel pen
                    // paints the right and bottom edges at x+width and y+height, which would fall
                    // just outside the bounds.
                    e.Graphics.DrawRectangle(borderPen, new Rectangle(e.AffectedBounds.Location, new Size(e.AffectedBounds.Width - 1, e.AffectedBounds.Height - 1)));
                }
            }
        }

        protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
        {
            // With the flag set, no checkbox image is drawn and the check shows only through the
            // background. Centring uses integer division: a 16-pixel-wide image rectangle and a
            // 13-pixel image give an offset of (16-13)/2 = 1.
            if (!bShowRowSelectedWhenChecked)
            {
                Image image = Resources.Image_13_CheckboxChecked;
                Rectangle rectangle = new Rectangle(e.ImageRectangle.X + ((e.ImageRectangle.Width - image.Width) / 2), e.ImageRectangle.Y + ((e.ImageRectangle.Height - image.Height) / 2), image.Width, image.Height);
                e.Graphics.DrawImage(image, rectangle);
            }
        }

        protected override void OnRenderItemImage(ToolStripItemImageRenderEventArgs e)
        {
            // Only labels that have an image are drawn here, shifted 3 pixels left; all other
            // items go to the base renderer.
            if (e.Item is ToolStripLabel && e.Image != null)
            {
                Rectangle rectangle = new Rectangle(e.ImageRectangle.X - 3, e.ImageRectangle.Y, e.ImageRectangle.Width, e.ImageRectangle.Height);
                if (e.Item.Enabled)
                {
                    e.Graphics.DrawImage(e.Image, rectangle);
                }
                else
                {
                    // The identity colour terms are kept and only alpha is scaled by 0.35, so a
                    // disabled label's image draws at 35% opacity in its own colours.
                    ColorMatrix cm = new ColorMatrix();
                    cm.Matrix00 = cm.Matrix11 = cm.Matrix22 = cm.Matrix44 = 1F;
                    cm.Matrix33 = 0.35F;

                    ImageAttributes attributes = new ImageAttributes();
                    attributes.SetColorMatrix(cm);

                    e.Graphics.DrawImage(e.Image, rectangle, 0, 0, e.Image.Width, e.Image.Height, GraphicsUnit.Pixel, attributes);
                }
            }
            else
                base.OnRenderItemImage(e);
        }

        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            if (theme != null)
            {
                // && binds tighter than ||, so this reads as the flag AND (a checked
                // ToolStripButton OR a checked ToolStripMenuItem).
                bool bChecked = (bShowRowSelectedWhenChecked && (e.Item is ToolStripButton && ((ToolStripButton)e.Item).Checked == true || e.Item is ToolStripMenuItem && ((ToolStripMenuItem)e.Item).Checked == true));
                
                if (e.Item.Selected || e.Item.Pressed || bChecked)
                {
                    Color startColor = this.theme.Highlight;
                    Color endColor = this.theme.HighlightText;

                    // The checked colours take precedence even when the item is also selected or
                    // pressed.
                    if (bChecked)
                    {
                        startColor = theme.Selected;
                        endColor = theme.SelectedText;
                    }

                    Rectangle rect = new Rectangle(0, 0, e.Item.Width, e.Item.Height);
                    // Shrinks the rectangle 2 pixels on each side horizontally, so a
                    // 100-pixel-wide item gets a fill from x=2 that is 96 pixels wide.
                    rect.Inflate(-2, 0);
                    using(LinearGradientBrush fillBrush = new LinearGradientBrush(rect, startColor, Color.FromArgb(40, startColor), LinearGradientMode.Horizontal))
                    {
                        e.Graphics.FillRectangle(fillBrush, rect);
                    }
                    using (Pen fillPen = new Pen(Color.FromArgb(100, endColor)))
                    {
                        // Trimmed by 1 so the 1-pixel outline stays inside the filled area.
                        rect.Width -= 1;
                        rect.Height -= 1;
                        e.Graphics.DrawRectangle(fillPen, rect);
                    }
                }
            }
        }

        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
        {
            if (theme != null)
            {
                // A separator 7 pixels high gets its line at y=3, inset 2 pixels from each end.
                int midpoint = e.Item.Height / 2;
                using(Pen drawPen = new Pen(theme.Border))
                {
                    e.Graphics.DrawLine(drawPen, 2, midpoint, e.Item.Width - 2, midpoint);
                }
            }
        }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {

            if (theme != null)
            {
                int fontHeight = e.TextFont.Height;

                // Centres the text vertically by font height: a 20-pixel text rectangle with a
                // 13-pixel font gives y+3, and the text is nudged 1 pixel left.
                Point textLocation = new Point(e.TextRectangle.X - 1, e.TextRectangle.Y + ((e.TextRectangle.Height - fontHeight) / 2));

                // Repeats the checked test from OnRenderMenuItemBackground so that text and
                // background agree on which items look selected.
                if (e.Item.Selected || e.Item.Pressed || (bShowRowSelectedWhenChecked && (e.Item is ToolStripButton && ((ToolStripButton)e.Item).Checked == true || e.Item is ToolStripMenuItem && ((ToolStripMenuItem)e.Item).Checked == true)))
                {
                    // A link label that is selected or pressed uses the hyperlink hover colour in
                    // place of theme colours.
                    if (e.Item is ToolStripLabel && ((ToolStripLabel)e.Item).IsLink)
                    {
                        using(Brush linkBrush = new SolidBrush(DravoVanSoftware.Common.Visuals.Button.HyperlinkHoverColor))
                        {
                            e.Graphics.DrawString(e.Text, e.TextFont, linkBrush, textLocation);
                        }
                    }
                    else
                    {
                        // Selected or pressed text uses HighlightText, and a checked item under
                        // the flag uses SelectedText instead.
                        Color drawColor = this.theme.HighlightText;
                        if(bShowRowSelectedWhenChecked && (e.Item is ToolStripButton && ((ToolStripButton)e.Item).Checked == true || e.Item is ToolStripMenuItem && ((ToolStripMenuItem)e.Item).Checked == true))
                            drawColor = this.theme.SelectedText;

                        using(Brush drawBrush = new SolidBrush(drawColor))
                        {
                            e.Graphics.DrawString(e.Text, e.TextFont, drawBrush, textLocation);
                        }
                    }
                }
                else
                {
                    //Use a normal weight font for button rendering
                    using (Font normalWeightFont = new Font(e.TextFont, FontStyle.Regular))
                    {
                        // Text that is not highlighted ignores theme text colours: disabled items
                        // are drawn black at alpha 120, enabled ones in solid black.
                        if (!e.Item.Enabled)
                        {
                            using (Brush textBrush = new SolidBrush(Color.FromArgb(120, 0, 0, 0)))
                            {
                                e.Graphics.DrawString(e.Text, normalWeightFont, textBrush, textLocation);
                            }
                        }
                        else
                            e.Graphics.DrawString(e.Text, normalWeightFont,Brushes.Black, textLocation);
                    }
                }
            }
            else
                base.OnRenderItemText(e);
        }

        protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
        {
            // The arrow colour is forced to black before the base class draws the arrow, whatever
            // the theme.
            e.ArrowColor = Color.Black;
            base.OnRenderArrow(e);
        }

    }
}
