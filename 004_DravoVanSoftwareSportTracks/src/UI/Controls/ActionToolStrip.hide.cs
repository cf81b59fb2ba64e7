/*
 * Provides a ToolStrip that draws itself in the active visual theme and one of four render styles:
 * plain highlight, button-like, or tabs joined along the top or bottom edge. ActionToolStripItem
 * wraps an IAction as a button. It copies the action's title, image and enabled state, re-copies
 * them on each PropertyChanged, and runs the action on click. It can reserve room on its right for
 * an extra image. ThemedToolStripRenderer does all the painting and reads its theme and style from
 * the ActionToolStrip that owns it. Until ThemeChanged supplies a theme, most paths fall back to
 * the stock professional renderer. The tab and button paths rely on ControlBorder and Button
 * helpers for the actual strokes.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using DravoVanSoftware.SportTracks.Properties;
using System.Drawing.Imaging;
namespace DravoVanSoftware.SportTracks.UI.Controls
{
    /// <summary>
    /// Menu bar, supporting color themes theming.
    /// </summary>
    internal class ActionToolStrip : System.Windows.Forms.ToolStrip
    {

        /// <summary>
        /// Render styles.  Can load multiple render styles 
        /// depending on where the ToolStrip is located.
        /// </summary>
        public enum RenderStyles
        {
            /// <summary>
            /// Default style.
            /// </summary>
            Default,
            /// <summary>
            /// Render same style as SportTracks buttons.
            /// </summary>
            SportTracksButton,
            /// <summary>
            /// Load tab style render for the top
            /// </summary>
            TopTab,
            /// <summary>
            /// Load tab style render for the bottom
            /// </summary>
            BottomTab
        }

        /// <summary>
        /// Internal class for ActionToolStripItem.
        /// When ToolStrip is used to reender a SportTracks action menu,
        /// it must use ToolStripItems.
        /// </summary>
        internal class ActionToolStripItem : ToolStripButton
        {
            /// <summary>
            /// The wrapped action is the single source of this item's Text, Image and Enabled
            /// state, both at construction and after each property change.
            /// </summary>
            DravoVanSoftware.Common.Visuals.IAction action;
            /// <summary>
            /// Optional image drawn by the renderer at the item's right edge. Null means no extra
            /// image and no extra padding.
            /// </summary>
            Image rightImage;
            /// <summary>
            /// Gap in pixels between the right image and the item's right edge.
            /// </summary>
            int rightImageMargin;

            /// <summary>
            /// Creates an item with no right image and no margin.
            /// </summary>
            public ActionToolStripItem(DravoVanSoftware.Common.Visuals.IAction action) : this(action, null, 0)
            {
            }

            public ActionToolStripItem(DravoVanSoftware.Common.Visuals.IAction action, Image rightImage, int rightImageMargin)
            {
                this.action = action;
                this.rightImage = rightImage;
                this.rightImageMargin = rightImageMargin;

                ImageAlign = ContentAlignment.MiddleLeft;
                Text = action.Title;
                Image = action.Image;
                Enabled = action.Enabled;
                // The right padding reserves the space the renderer later fills with the right
                // image. For example, a 16-pixel-wide image with a margin of 4 gives 3 + 16 + 4 =
                // 23. The renderer then draws the image at x = Width - 16 - 4, inside that
                // reserved strip.
                int rightPadding;
                rightPadding = 3;
                if (rightImage != null)
                {
                    rightPadding += rightImage.Width + rightImageMargin;
                }
                Padding = new Padding(3, 0, rightPadding, 0);
                Margin = new Padding(3, 1, 0, 2);
                
                // The item subscribes to the action's PropertyChanged here and never unsubscribes,
                // so it tracks the action for as long as both exist.
                Click += new EventHandler(OnItemClick);
                action.PropertyChanged += new PropertyChangedEventHandler(OnActionPropertyChanged);
            }

            public DravoVanSoftware.Common.Visuals.IAction Action
            {
                get
                {
                    return action;
                }
            }

            public Image RightImage
            {
                get
                {
                    return rightImage;
                }
            }

            public int RightImageMargin
            {
                get
                {
                    return rightImageMargin;
                }
            }

            void OnItemClick(object sender, EventArgs e)
            {
                // Bounds is relative to the parent strip, so it is converted to screen coordinates
                // before the action receives the item's on-screen rectangle. This needs Parent to
                // be set, which it is while the item sits on a strip.
                action.Run(Parent.RectangleToScreen(Bounds));
            }

            /// <summary>
            /// Every property change refreshes all three mirrored values, whichever property was
            /// named in the event.
            /// </summary>
            void OnActionPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                Text = action.Title;
                Image = action.Image;
                Enabled = action.Enabled;
            }
        }

        /// <summary>
        /// Renders ActionToolStripItems.
        /// </summary>
        private class ThemedToolStripRenderer : ToolStripProfessionalRenderer
        {
            /// <summary>
            /// Size offset when rendering tabs.
            /// </summary>
            private static int TabRectOffset = 3;

            /// <summary>
            /// Semi-transparent (alpha 100) bluish border shared by the button, tab and separator
            /// drawing below.
            /// </summary>
            Color buttonBorderColor = Color.FromArgb(100, 40, 50, 120);

            /// <summary>
            /// The ActionToolStrip that owns this renderer. OnRenderToolStripBorder compares
            /// against it to skip that strip's own border.
            /// </summary>
            ToolStrip toolStrip;
            /// <summary>
            /// Null until ThemeChanged supplies a theme. While it is null, background, border,
            /// button and overflow drawing fall back to the base renderer or draw nothing. The tab
            /// colour properties fall back to system colours.
            /// </summary>
            DravoVanSoftware.Common.Visuals.ITheme theme;
            /// <summary>
            /// Starts as RenderStyles.Default, the enum's first value, until the owning strip sets
            /// RenderStyle.
            /// </summary>
            RenderStyles renderStyle;

            public ThemedToolStripRenderer(DravoVanSoftware.Common.Visuals.ITheme theme)
            {
                this.theme = theme;
            }

            #region Properties

            public ToolStrip ToolStrip
            {
                set
                {
                    toolStrip = value;
                }
            }

            public DravoVanSoftware.Common.Visuals.ITheme Theme
            {
                set
                {
                    theme = value;
                }
            }

            public RenderStyles RenderStyle
            {
                set
                {
                    renderStyle = value;
                }
            }

            #endregion

            #region Methods

            /// <summary>
            /// With a theme, the strip is filled with the theme's control colour unless its
            /// BackColor is Transparent. In that case nothing is painted here.
            /// </summary>
            protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
            {
                if (null != theme)
                {
                    if (e.ToolStrip.BackColor != Color.Transparent)
                    {
                        using (Brush brush = new SolidBrush(theme.Control))
                        {
                            e.Graphics.FillRectangle(brush, e.AffectedBounds);
                        }
                    }
                }
                else
                {
                    base.OnRenderToolStripBackground(e);
                }
            }


            protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
            {
                // Only strips other than the owning one get this one-pixel border, and only when a
                // theme is set. The owning strip gets no border at all, even with no theme,
                // because the base method is not called. The border is 1 pixel smaller in each
                // direction so that its right and bottom edges stay inside AffectedBounds.
                if (null != theme && e.ToolStrip != toolStrip)
                {
                    using (Pen pen = new Pen(theme.Border, 1f))
                    {
                        e.Graphics.DrawRectangle(pen,
                            new Rectangle(e.AffectedBounds.Location, new Size(e.AffectedBounds.Width - 1,
                                e.AffectedBounds.Height - 1)));
                    }
                }
            }

            protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
            {
                if (null == theme)
                {
                    base.OnRenderButtonBackground(e);
                }
                else
                {
                    // Each style has its own background routine. TopTab and BottomTab share one
                    // routine that reads renderStyle again to choose the vertical offset.
                    switch (renderStyle)
                    {
                        case RenderStyles.Default:
                            RenderButtonBackground_Default(e);
                            break;
                        case RenderStyles.SportTracksButton:
                            RenderButtonBackground_SportTracksButton(e);
                            break;
                        case RenderStyles.TopTab:
                        case RenderStyles.BottomTab:
                            RenderButtonBackground_Tab(e);
                            break;
                    }
                }
                // This runs after any background and whether or not a theme is set, so the right
                // image sits on top of the background. Non-action items are ignored inside.
                RenderActionToolStripItemImage(e);
            }

            protected override void OnRenderOverflowButtonBackground(ToolStripItemRenderEventArgs e)
            {
                if (null != theme)
                {
                    // The rectangle is one pixel shorter than the item, and only the left, right
                    // and top sides are bordered.
                    Rectangle itemRect = new Rectangle(0, 0, e.Item.Width, e.Item.Height - 1);
                    // Hover or press draws a stronger border (alpha 140) with a faint tinted
                    // colour. Otherwise the border is weaker (alpha 80) and the other colour is
                    // transparent.
                    if (e.Item.Selected || e.Item.Pressed)
                    {
                        ControlBorder.DrawBorder(e.Graphics,
                            itemRect,
                            ControlBorder.Style.Left |
                            ControlBorder.Style.Right |
                            ControlBorder.Style.Top,
                            Color.FromArgb(140, theme.Border),
                            Color.FromArgb(40, 40, 50, 120));
                    }
                    else
                    {
                        ControlBorder.DrawBorder(e.Graphics,
                            itemRect,
                            ControlBorder.Style.Left |
                            ControlBorder.Style.Right |
                            ControlBorder.Style.Top,
                            Color.FromArgb(80, theme.Border),
                            Color.Transparent);
                    }

                    Image arrowImage = Resources.Image_12_MenuCascadeArrowDown;
                    // The arrow is centred horizontally and sits against the bottom of the
                    // shortened rectangle. For example, a 20-pixel-wide item with a 12-pixel arrow
                    // puts it at x = 4.
                    Point arrowPoint = new Point((itemRect.Width - arrowImage.Width) / 2,
                        itemRect.Height - arrowImage.Height);
                    e.Graphics.DrawImage(arrowImage, arrowPoint);
                }
                else
                {
                    base.OnRenderOverflowButtonBackground(e);
                }
            }

            protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
            {
                // Arrows are always black, whatever the theme or style.
                e.ArrowColor = Color.FromKnownColor(KnownColor.Black);
                base.OnRenderArrow(e);
            }

            protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
            {
                // Default and SportTracksButton use stock text drawing. Tab styles draw their own
                // text, which falls back to stock drawing when no theme is set.
                switch (renderStyle)
                {
                    case RenderStyles.Default:
                    case RenderStyles.SportTracksButton:
                        base.OnRenderItemText(e);
                        break;
                    case RenderStyles.TopTab:
                    case RenderStyles.BottomTab:
                        RenderItemText_Tab(e);
                        break;
                }
            }

            protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
            {
                // Separators get the tab-style drawing only in the two tab styles. That path does
                // not check for a theme and uses the fallback tab colours when none is set.
                switch (renderStyle)
                {
                    case RenderStyles.Default:
                    case RenderStyles.SportTracksButton:
                        base.OnRenderSeparator(e);
                        break;
                    case RenderStyles.TopTab:
                    case RenderStyles.BottomTab:
                        RenderSeparator_Tab(e);
                        break;
                }
            }

            private void RenderActionToolStripItemImage(ToolStripItemRenderEventArgs e)
            {
                if (e.Item is ActionToolStripItem)
                {
                    ActionToolStripItem actionItem = (ActionToolStripItem)e.Item;
                    Image rightImage;
                    rightImage = actionItem.RightImage;
                    int rightImageMargin;
                    rightImageMargin = actionItem.RightImageMargin;
                    // The position mirrors the padding the item reserved: right-aligned at the
                    // margin and centred vertically. For example, a 24-pixel-high item with a
                    // 16-pixel image puts it at y = 4.
                    if (rightImage != null)
                    {
                        Point rightImagePoint = new Point(
                            e.Item.Width - rightImage.Width - rightImageMargin,
                            (e.Item.Height - rightImage.Height) / 2);

                        if (e.Item.Enabled)
                        {
                            e.Graphics.DrawImage(rightImage, rightImagePoint);
                        }
                        else
                        {
                            //Semi-transparent color matrix
                            ColorMatrix grayMatrix = new ColorMatrix();
                            grayMatrix.Matrix00 = 1f;
                            grayMatrix.Matrix11 = 1f;
                            grayMatrix.Matrix22 = 1f;
                            grayMatrix.Matrix33 = 0.35f;
                            grayMatrix.Matrix44 = 1f;

                            ImageAttributes imageAttributes = new ImageAttributes();
                            imageAttributes.SetColorMatrix(grayMatrix);

                            e.Graphics.DrawImage(rightImage,
                                                 new Rectangle(rightImagePoint, rightImage.Size),
                                                 0, 0, rightImage.Width, rightImage.Height,
                                                 GraphicsUnit.Pixel, imageAttributes);
                        }
                    }
                }
            }

            private void RenderButtonBackground_Default(ToolStripItemRenderEventArgs e)
            {
                // Idle items are left unpainted. Only hover or press draws a highlight.
                if (e.Item.Selected || e.Item.Pressed)
                {
                    Color highlightColor = theme.Highlight;
                    Color highlightText = theme.HighlightText;

                    Rectangle itemRect = new Rectangle(0, 0, e.Item.Width, e.Item.Height);

                    // A horizontal gradient runs from the full highlight colour at the left to the
                    // same colour at alpha 40 at the right.
                    using (LinearGradientBrush brush = new LinearGradientBrush(itemRect,
                        highlightColor, Color.FromArgb(40, highlightColor), LinearGradientMode.Horizontal))
                    {
                        e.Graphics.FillRectangle(brush, itemRect);
                    }

                    using (Pen pen = new Pen(Color.FromArgb(100, highlightText)))
                    {
                        // Width and height are reduced by one because a 1-pixel DrawRectangle
                        // covers width + 1 by height + 1 pixels. Without this, the right and
                        // bottom edges would fall outside the item.
                        itemRect.Width -= 1;
                        itemRect.Height -= 1;
                        e.Graphics.DrawRectangle(pen, itemRect);
                    }
                }
            }

            private Rectangle ButtonBorderRectangle(Rectangle itemRect)
            {
                // Shrinks the rectangle by 1 pixel in width and 2 in height, so a 60x24 item gives
                // a 59x22 border. This keeps the border's right and bottom strokes inside the
                // item.
                return new Rectangle(itemRect.Location, new Size(itemRect.Width - 1, itemRect.Height - 2));
            }

            private Rectangle ButtonShadowBorderRectangle(Rectangle itemRect)
            {
                // Shrinks only the height by 1, so a 60x24 item gives 60x23. Backgrounds fill this
                // slightly larger area under the border.
                return new Rectangle(itemRect.Location, new Size(itemRect.Width, itemRect.Height - 1));
            }

            private void RenderButtonBackground_SportTracksButton(ToolStripItemRenderEventArgs e)
            {
                Rectangle itemRect = new Rectangle(0, 0, e.Item.Width, e.Item.Height);
                // Only ToolStripButton items can be checked. Any other item type counts as
                // unchecked.
                bool checkedButton = (e.Item is ToolStripButton)
                    ? ((ToolStripButton)e.Item).Checked : false;
                // States are checked in priority order: pressed, then hovered, then checked. An
                // item that is none of these gets no background. Checked items get a three-sided
                // border on the tighter rectangle, leaving the bottom open. Unchecked pressed or
                // hovered items get a solid border on the background's own rectangle.
                if (e.Item.Pressed)
                {
                    Rectangle borderShadow = ButtonShadowBorderRectangle(itemRect);
                    Common.Visuals.Button.DrawBackground_Pushed(e.Graphics, borderShadow);
                    if (checkedButton)
                    {
                        ControlBorder.DrawBorder(e.Graphics,
                            ButtonBorderRectangle(itemRect),
                            ControlBorder.Style.Left |
                            ControlBorder.Style.Right |
                            ControlBorder.Style.Top,
                            buttonBorderColor,
                            Color.Transparent);
                    }
                    else
                    {
                        ControlBorder.DrawBorder(e.Graphics,
                            borderShadow,
                            ControlBorder.Style.Solid,
                            buttonBorderColor,
                            Color.Transparent);
                    }
                }
                else if (e.Item.Selected)
                {
                    Rectangle borderShadow = ButtonShadowBorderRectangle(itemRect);
                    Common.Visuals.Button.DrawBackground_Hover(e.Graphics, borderShadow);
                    if (checkedButton)
                    {
                        ControlBorder.DrawBorder(e.Graphics,
                            ButtonBorderRectangle(itemRect),
                            ControlBorder.Style.Left |
                            ControlBorder.Style.Right |
                            ControlBorder.Style.Top,
                            buttonBorderColor,
                            Color.Transparent);
                    }
                    else
                    {
                        ControlBorder.DrawBorder(e.Graphics,
                            borderShadow,
                            ControlBorder.Style.Solid,
                            buttonBorderColor,
                            Color.Transparent);
                    }
                }
                else if (checkedButton)
                {
                    Common.Visuals.Button.DrawBackground_Selected(e.Graphics, ButtonShadowBorderRectangle(itemRect));
                    ControlBorder.DrawBorder(e.Graphics,
                        ButtonBorderRectangle(itemRect),
                        ControlBorder.Style.Left |
                        ControlBorder.Style.Right |
                        ControlBorder.Style.Top,
                        buttonBorderColor,
                        Color.Transparent);
                }
            }

            private void RenderButtonBackground_Tab(ToolStripItemRenderEventArgs e)
            {
                // The Count guard stops Items[0] or Items[Count - 1] from being read when the
                // strip is empty. A lone item is both first and last.
                bool isFirstItem = e.ToolStrip.Items.Count > 0 && e.Item == e.ToolStrip.Items[0];
                bool isLastItem = e.ToolStrip.Items.Count > 0 && e.Item == e.ToolStrip.Items[e.ToolStrip.Items.Count - 1];
                int x = 0;
                int y = 0;
                int width = 0;
                // The rectangle is widened and lengthened by TabRectOffset (3) so that
                // neighbouring tabs' borders overlap and the open end runs past the item's edge.
                // For a middle 60x24 item in TopTab style the rectangle is (-3, 0, 66, 27). The
                // first item starts at x = 0 with width 63, and the last starts at x = -3 with
                // width 63. BottomTab moves y to -3, so the extra length sits above the item
                // instead of below it.
                int height = TabRectOffset;
                if (renderStyle == RenderStyles.BottomTab)
                {
                    y -= TabRectOffset;
                }
                if (!isFirstItem)
                {
                    x -= TabRectOffset;
                    width += TabRectOffset;
                }
                if (!isLastItem)
                {
                    width += TabRectOffset;
                }
                Rectangle itemRect = new Rectangle(x,
                    y,
                    e.Item.Width + width, e.Item.Height + height);

                bool selected = ((e.Item is ToolStripButton) ? ((ToolStripButton)e.Item).Checked : false);
                // Pressed and hovered tabs are drawn in three layers in this order: the tab colour
                // (selected or background), then the pushed or hover background, then the border
                // colour on top. Reordering the layers would hide the border or the tab colour.
                if (e.Item.Pressed)
                {
                    Color tabColor = selected ? TabColor_Selected
                        : TabColor_Background;
                    ControlBorder.DrawBorder(e.Graphics,
                        ButtonBorderRectangle(itemRect),
                        ControlBorder.Style.Left |
                        ControlBorder.Style.Right |
                        ControlBorder.Style.Top,
                        Color.Transparent,
                        tabColor);

                    Common.Visuals.Button.DrawBackground_Pushed(e.Graphics,
                        ButtonShadowBorderRectangle(itemRect));

                    ControlBorder.DrawBorder(e.Graphics,
                        ButtonBorderRectangle(itemRect),
                        ControlBorder.Style.Left |
                        ControlBorder.Style.Right |
                        ControlBorder.Style.Top,
                        buttonBorderColor,
                        Color.Transparent);
                }
                else if (e.Item.Selected)
                {
                    Color tabColor = selected ? TabColor_Selected
                        : TabColor_Background;
                    ControlBorder.DrawBorder(e.Graphics,
                        ButtonBorderRectangle(itemRect),
                        ControlBorder.Style.Left |
                        ControlBorder.Style.Right |
                        ControlBorder.Style.Top,
                        Color.Transparent,
                        tabColor);

                    Common.Visuals.Button.DrawBackground_Hover(e.Graphics,
                        ButtonShadowBorderRectangle(itemRect));

                    ControlBorder.DrawBorder(e.Graphics,
                        ButtonBorderRectangle(itemRect),
                        ControlBorder.Style.Left |
                        ControlBorder.Style.Right |
                        ControlBorder.Style.Top,
                        buttonBorderColor,
                        Color.Transparent);
                }
                else if (selected)
                {
                    Common.Visuals.Button.DrawBackground_Selected(e.Graphics,
                        ButtonShadowBorderRectangle(itemRect));
                    ControlBorder.DrawBorder(e.Graphics,
                        ButtonBorderRectangle(itemRect),
                        ControlBorder.Style.Left |
                        ControlBorder.Style.Right |
                        ControlBorder.Style.Top,
                        buttonBorderColor,
                        TabColor_Selected);
                }
                else
                {
                    ControlBorder.DrawBorder(e.Graphics,
                        ButtonBorderRectangle(itemRect),
                        ControlBorder.Style.Left |
                        ControlBorder.Style.Right |
                        ControlBorder.Style.Top,
                        buttonBorderColor,
                        TabColor_Background);
                }
                // Every tab but the first gets a 1-pixel divider at its left edge, so only
                // internal joints show a line.
                if (!isFirstItem)
                {
                    using (Pen pen = new Pen(buttonBorderColor, 1f))
                    {
                        e.Graphics.DrawLine(pen, 0, 0, 0, e.Item.Height);
                    }
                }
            }

            private void RenderItemText_Tab(ToolStripItemTextRenderEventArgs e)
            {
                if (null != theme)
                {
                    // A checked tab keeps the font it was given. An unchecked tab is redrawn in
                    // the Regular style of the same font, at alpha 120 when disabled.
                    bool selected = (e.Item is ToolStripButton) ? ((ToolStripButton)e.Item).Checked : false;
                    // Text position comes from TextLocation rather than the event's default
                    // layout, because text is drawn with DrawString at a single point.
                    Point textLocation = TextLocation(e.Graphics, e.TextFont, e.TextRectangle, e.Item);
                    if (selected)
                    {
                        using (Brush textBrush = new SolidBrush(TabTextColor_Selected))
                        {
                            e.Graphics.DrawString(e.Text, e.TextFont, textBrush, textLocation);
                        }
                    }
                    else
                    {
                        using (Font regularFont = new Font(e.TextFont, FontStyle.Regular))
                        {
                            Color menuTextColor = (e.Item.Enabled) ?
                                TabTextColor_Background : Color.FromArgb(120, TabTextColor_Background);

                            using (Brush textBrush = new SolidBrush(menuTextColor))
                            {
                                e.Graphics.DrawString(e.Text, regularFont, textBrush, textLocation);
                            }
                        }
                    }
                }
                else
                {
                    base.OnRenderItemText(e);
                }
            }

            private void RenderSeparator_Tab(ToolStripSeparatorRenderEventArgs e)
            {
                // The separator's rectangle reaches 3 pixels past each side and above, so its
                // border joins the neighbouring tabs' borders. For a 6x24 separator it is (-3, -3,
                // 12, 27). A divider line is then drawn at its left edge.
                Rectangle itemRect = new Rectangle(-TabRectOffset, -TabRectOffset,
                   e.Item.Width + 2 * TabRectOffset, e.Item.Height + TabRectOffset);
                ControlBorder.DrawBorder(e.Graphics,
                    ButtonBorderRectangle(itemRect),
                    ControlBorder.Style.Left |
                    ControlBorder.Style.Right |
                    ControlBorder.Style.Top,
                    buttonBorderColor,
                    TabColor_Background);
                using (Pen pen = new Pen(buttonBorderColor, 1f))
                {
                    e.Graphics.DrawLine(pen, 0, 0, 0, e.Item.Height);
                }
            }

            /// <summary>
            /// Each tab colour reads from the theme when one is set and otherwise uses a fixed
            /// system colour. This lets the tab paths draw before ThemeChanged is called.
            /// </summary>
            private Color TabColor_Selected
            {
                get
                {
                    return (null != theme) ? theme.Selected : Color.FromKnownColor(KnownColor.Highlight);
                }
            }

            private Color TabColor_Background
            {
                get
                {
                    return (null != theme) ? theme.SubHeader : Color.FromKnownColor(KnownColor.Control);
                }
            }

            private Color TabTextColor_Selected
            {
                get
                {
                    return (null != theme) ? theme.SelectedText : Color.FromKnownColor(KnownColor.HighlightText);
                }
            }

            private Color TabTextColor_Background
            {
                get
                {
                    return (null != theme) ? theme.SubHeaderText : Color.FromKnownColor(KnownColor.Black);
                }
            }

            #endregion

            #region Utility

            /// <summary>
            /// Text location for rendering.
            /// </summary>
            private static Point TextLocation(Graphics graphics, Font textFont, Rectangle textRectangle, ToolStripItem item)
            {
                // r1 is the text rectangle shrunk by the item's padding on all four sides.
                // Alignment is then worked out inside it.
                Rectangle r1 = new Rectangle(textRectangle.Left + item.Padding.Left, textRectangle.Top + item.Padding.Top, textRectangle.Width - item.Padding.Left - item.Padding.Right, textRectangle.Height - item.Padding.Top - item.Padding.Bottom);
                int y;
                switch (item.TextAlign)
                {
                    case ContentAlignment.MiddleLeft:
                    case ContentAlignment.MiddleCenter:
                    case ContentAlignment.MiddleRight:
                        // Middle alignments centre the font height in r1. For example, a height of
                        // 20, a font height of 14 and a top of 2 give y = 3 + 2 = 5. Bottom
                        // alignments place the text against r1.Bottom, and top alignments against
                        // r1.Top.
                        y = (r1.Height - textFont.Height) / 2 + r1.Top;
                        break;
                    case ContentAlignment.BottomLeft:
                    case ContentAlignment.BottomCenter:
                    case ContentAlignment.BottomRight:
                        y = r1.Bottom - textFont.Height;
                        break;
                    default:
                        y = r1.Top;
                        break;
                }
                int x;
                switch (item.TextAlign)
                {
                    case ContentAlignment.TopCenter:
                    case ContentAlignment.MiddleCenter:
                    case ContentAlignment.BottomCenter:
                        // The measured width is a float. It is truncated to an int after
                        // subtracting it from r1's width and before halving. Right alignments
                        // subtract the truncated width from r1.Right, and left alignments start at
                        // r1.Left.
                        x = (int)(r1.Width - TextWidth(graphics, textFont, item.Text)) / 2 + r1.Left;
                        break;
                    case ContentAlignment.TopRight:
                    case ContentAlignment.MiddleRight:
                    case ContentAlignment.BottomRight:
                        x = r1.Right - (int)(TextWidth(graphics, textFont, item.Text));
                        break;
                    default:
                        x = r1.Left;
                        break;
                }

                return new Point(x, y);
            }

            private static float TextWidth(Graphics graphics, Font font, string text)
            {
                // Measures with the Graphics being painted, so the width matches the font and
                // device in use for this draw.
                return graphics.MeasureString(text, font).Width;
            }

            #endregion

        }

        #region Private Members

        /// <summary>
        /// The single renderer created for this strip. RenderStyle and ThemeChanged both change it
        /// in place rather than replacing it.
        /// </summary>
        ThemedToolStripRenderer myRenderer;

        #endregion

        #region Constructor

        /// <summary>
        /// Construct ActionToolStrip.  Set a renderer so that it
        /// renders an ActionToolStip as if it was a SportTracks menu.
        /// </summary>
        public ActionToolStrip()
        {
            // The grip is hidden and item tooltips are turned off.
            GripStyle = ToolStripGripStyle.Hidden;
            ShowItemToolTips = false;
            // The renderer starts with no theme, so most drawing falls back to stock rendering
            // until ThemeChanged is called. It is told which strip owns it so that its border
            // check can skip this strip.
            myRenderer = new ThemedToolStripRenderer(null);
            myRenderer.ToolStrip = this;
            Renderer = myRenderer;
        }

        #endregion

        #region Properties

        public RenderStyles RenderStyle
        {
            set
            {
                // This only changes the renderer's state. It does not repaint by itself.
                myRenderer.RenderStyle = value;
            }
        }

        public DravoVanSoftware.Common.Visuals.Fitness.IApplication Application
        {
            set
            {
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Update text of ToolStripItems.
        /// </summary>
        /// <param name="culture"></param>
        public virtual void UICultureChanged(CultureInfo culture)
        {
            // Only ActionToolStripItems get their text re-read from their action's Title. Other
            // items keep their text, and images are not refreshed here.
            foreach (ToolStripItem item in Items)
            {
                if (item is ActionToolStripItem)
                {
                    item.Text = ((ActionToolStripItem)item).Action.Title;
                }
            }
        }

        /// <summary>
        /// Update renderer.
        /// </summary>
        /// <param name="visualTheme"></param>
        public virtual void ThemeChanged(DravoVanSoftware.Common.Visuals.ITheme visualTheme)
        {
            // The new theme, or null to fall back to stock rendering, is stored on the shared
            // renderer and takes effect on the next paint.
            myRenderer.Theme = visualTheme;
        }

        #endregion
    }
}
