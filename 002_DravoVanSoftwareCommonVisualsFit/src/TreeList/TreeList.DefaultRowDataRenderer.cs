/*
 * Paints a tree list's visible rows for its owning TreeList, reading rows, columns, colours and
 * state through the tree field. DrawRows is the entry point: it first fills all row backgrounds,
 * then draws each column's cell under a per-column clip, then separators, row decorations and the
 * focus rectangle. For the first column it lays out indent, plus/minus and check box with
 * TreeCellLayout, draws those, and gives only the remaining content area to DrawCell. Derived
 * renderers override the protected virtual hooks to change heights, decorations, font styles,
 * string formats, backgrounds or cell drawing. Fonts for non-default styles are cached and owned
 * by the renderer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DravoVanSoftware.Common.Visuals
{
    public partial class TreeList
    {
        /// <summary>
        /// Draws the rows of a tree list: backgrounds, the tree column (indent, plus/minus, check
        /// box), cell images and text, and row decorations. Derived renderers change pieces of it.
        /// </summary>
        public class DefaultRowDataRenderer
        {
            /// <summary>
            /// Extra marking of a row.
            /// </summary>
            public enum RowDecoration
            {
                None = 0,
                /// <summary>A line under the row, separating it from the rows below (such as totals).</summary>
                Solid,
                /// <summary>A shaded band under the row.</summary>
                Shadow,
                /// <summary>The row's background is highlighted.</summary>
                Highlight,
                /// <summary>The row gets a group background band.</summary>
                Background,

                // Other names callers use for the same decorations.
                BlueLines = None,
                /// <summary>
                /// These share the integer values of the decorations above, so a row returning one
                /// of them is drawn exactly like the member it equals; for example GetRowDecoration
                /// returning ShadedBelow draws the Shadow band.
                /// </summary>
                BoldBorder = Solid,
                AngleBottom = Solid,
                Normal = Solid,
                ShadedBelow = Shadow,
                GroupBackgroundType2 = Background,
            }

            /// <summary>
            /// The owning list; every colour, row, column and layout value is read from it at paint
            /// time, so changes to the tree show on the next paint.
            /// </summary>
            protected TreeList tree;
            /// <summary>
            /// Derived fonts keyed by style, all built from fontsBase; they are disposed and
            /// cleared whenever the tree's font changes.
            /// </summary>
            private Dictionary<FontStyle, Font> fonts = new Dictionary<FontStyle, Font>();
            private Font fontsBase;

            public DefaultRowDataRenderer(TreeList tree)
            {
                this.tree = tree;
            }

            public TreeList Tree
            {
                get { return tree; }
            }

            /// <summary>
            /// Height of the row of the element.
            /// </summary>
            public virtual int RowHeight(object element)
            {
                // The same height for every element unless a derived renderer overrides this.
                return tree.DefaultRowHeightValue;
            }

            #region For derived renderers

            /// <summary>
            /// The shown rows' elements.
            /// </summary>
            protected IList GetRows()
            {
                // Elements in display order, so an index into this list lines up with the row
                // indices used by RowItemState and VScrollBarPos.
                return tree.ShownElements;
            }

            /// <summary>
            /// Index of the first row shown.
            /// </summary>
            protected int VScrollBarPos
            {
                get { return tree.TopRow; }
            }

            protected DrawItemState RowItemState(int row)
            {
                return tree.RowState(row);
            }

            protected Color RowSelectedColor
            {
                get { return tree.RowSelectedColor; }
            }

            protected bool IsRightToLeft
            {
                get { return tree.IsRightToLeft; }
            }

            /// <summary>
            /// Highlight and Background are applied while filling backgrounds; Solid and Shadow are
            /// drawn after the row's cells.
            /// </summary>
            protected virtual RowDecoration GetRowDecoration(object element)
            {
                return RowDecoration.None;
            }

            protected virtual FontStyle GetCellFontStyle(object element, Column column)
            {
                return FontStyle.Regular;
            }

            protected virtual StringFormat GetCellStringFormat(object rowElement, Column column)
            {
                // A new format is built on every call; DrawImageAndText disposes it, so overrides
                // must also return an object the caller may dispose.
                StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
                if (IsRightToLeft)
                {
                    format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                }
                format.Alignment = column.TextAlign;
                format.LineAlignment = StringAlignment.Center;
                format.Trimming = StringTrimming.EllipsisCharacter;
                return format;
            }

            /// <summary>
            /// Fills the row backgrounds: alternating colours, selection, hot row and
            /// decorations that colour the row.
            /// </summary>
            protected virtual void DrawRowBackground(Graphics graphics, Rectangle clipRect, Rectangle rectDraw)
            {
                // Blend ignores alpha, so a translucent BackColor is replaced by the opaque window
                // colour before it is used as a blend base.
                Color back = tree.BackColor.A == 255 ? tree.BackColor : SystemColors.Window;
                // A 4% step toward the text colour; for a white back and black text each channel
                // is 255 + (0 - 255) * 0.04 = 244.8, truncated to 244.
                Color alternate = Blend(back, tree.ForeColor, 0.04f);
                int count = tree.RowCount;
                int y = rectDraw.Top;
                // Starts at the top shown row and stops at the last row or once y passes the
                // bottom, so rows scrolled off either edge are never visited.
                for (int i = tree.TopRow; i < count && y < rectDraw.Bottom; i++)
                {
                    RowInfo row = tree.RowAt(i);
                    int height = tree.RowHeightAt(i);
                    Rectangle rect = new Rectangle(rectDraw.Left, y, rectDraw.Width, height);
                    // Rows outside the clip are skipped but their height is still added below,
                    // keeping y aligned with later rows.
                    if (rect.IntersectsWith(clipRect))
                    {
                        DrawItemState state = RowItemState(i);
                        Color color = Color.Empty;
                        RowDecoration decoration = GetRowDecoration(row.Element);
                        // Order sets priority: selection beats hot tracking, which beats the
                        // Highlight and Background decorations, which beat alternating stripes; a
                        // row matching none stays unfilled and shows the control's own background.
                        if (state.Selected)
                        {
                            color = tree.RowSelectedColor;
                        }
                        else if (state.Hotlight)
                        {
                            color = tree.RowHotlightColor;
                        }
                        else if (decoration == RowDecoration.Highlight)
                        {
                            color = Blend(back, tree.RowSelectedColor, 0.25f);
                        }
                        else if (decoration == RowDecoration.Background)
                        {
                            color = Blend(back, tree.HeaderColor, 0.6f);
                        }
                        else if (tree.RowAlternatingColors && (i % 2) == 1)
                        {
                            color = alternate;
                        }
                        if (!color.IsEmpty)
                        {
                            using (Brush brush = new SolidBrush(color))
                            {
                                graphics.FillRectangle(brush, rect);
                            }
                        }
                    }
                    y += height;
                }
            }

            /// <summary>
            /// Draws a cell: its image at the left and its text. The first column hands the
            /// text to DrawTreeColumnCell.
            /// </summary>
            protected virtual void DrawCell(Graphics graphics, DrawItemState rowState, object element, Column column, Rectangle cellRect)
            {
                // A null label is drawn as empty text rather than passed on.
                string text = tree.LabelProvider.GetText(element, column) ?? "";
                // Compares column references, so only the tree's current first column gets the
                // tree-column path.
                if (tree.Columns.Count > 0 && tree.Columns[0] == column)
                {
                    DrawTreeColumnCell(graphics, rowState, element, column, cellRect, text);
                }
                else
                {
                    DrawImageAndText(graphics, rowState, element, column, cellRect, text);
                }
            }

            /// <summary>
            /// Draws the content of the first column, right of the indent, plus/minus and check box.
            /// </summary>
            protected virtual void DrawTreeColumnCell(Graphics graphics, DrawItemState rowState, object element, Column column, Rectangle cellRect, string cellText)
            {
                DrawImageAndText(graphics, rowState, element, column, cellRect, cellText);
            }

            #endregion

            private void DrawImageAndText(Graphics graphics, DrawItemState rowState, object element, Column column, Rectangle cellRect, string text)
            {
                // The text area is the cell inset 2 pixels on each side; for a cell 100 wide at X
                // 0 it runs from X 2 with width 96.
                Rectangle textRect = new Rectangle(cellRect.X + 2, cellRect.Y, Math.Max(0, cellRect.Width - 4), cellRect.Height);
                Image image = tree.LabelProvider.GetImage(element, column);
                if (image != null)
                {
                    // The image is cropped, not scaled, to the room available: the source
                    // rectangle takes its top-left width by height pixels.
                    int width = Math.Min(image.Width, textRect.Width);
                    int height = Math.Min(image.Height, cellRect.Height);
                    int x = IsRightToLeft ? textRect.Right - width : textRect.X;
                    int y = cellRect.Y + (cellRect.Height - height) / 2;
                    graphics.DrawImage(image, new Rectangle(x, y, width, height), new Rectangle(0, 0, width, height), GraphicsUnit.Pixel);
                    // Left to right, text moves past the image plus a 2-pixel gap; with a 16-pixel
                    // image in a 96-wide text area the text starts 18 pixels further right and is
                    // 78 wide. Right to left, the image sits at the right end and only the width
                    // shrinks.
                    if (!IsRightToLeft)
                    {
                        textRect.X += width + 2;
                    }
                    textRect.Width = Math.Max(0, textRect.Width - width - 2);
                }
                // Skips string setup when there is nothing to draw or the image has taken all the
                // room.
                if (text.Length == 0 || textRect.Width <= 0)
                {
                    return;
                }
                Color color = rowState.Selected ? tree.RowSelectedColorText : rowState.Hotlight ? tree.RowHotlightColorText : tree.ForeColor;
                using (StringFormat format = GetCellStringFormat(element, column))
                using (Brush brush = new SolidBrush(color))
                {
                    graphics.DrawString(text, CellFont(GetCellFontStyle(element, column)), brush, textRect, format);
                }
            }

            private Font CellFont(FontStyle style)
            {
                // Any change of the tree's font invalidates every cached style, since each was
                // derived from the old font.
                if (fontsBase != tree.Font)
                {
                    foreach (Font font in fonts.Values)
                    {
                        font.Dispose();
                    }
                    fonts.Clear();
                    fontsBase = tree.Font;
                }
                // The tree's own font is returned uncached for its own style; callers must not
                // dispose the result because the tree or this cache owns it.
                if (style == tree.Font.Style)
                {
                    return tree.Font;
                }
                Font cached;
                if (!fonts.TryGetValue(style, out cached))
                {
                    cached = new Font(tree.Font, style);
                    fonts.Add(style, cached);
                }
                return cached;
            }

            /// <summary>
            /// Places the plus/minus box, the check box and the content in the first column's cell.
            /// </summary>
            internal void TreeCellLayout(RowInfo row, Rectangle cell, out Rectangle plusMinus, out Rectangle checkBox, out Rectangle content)
            {
                // Worked layout: indent 16, level 2, cell X 0 gives x = 0 + 2 + 2 * 16 = 34; the
                // plus/minus box spans 34 to 50, then the check box, then a 3-pixel gap before the
                // content.
                int indent = tree.DefaultIndent;
                int x = cell.X + 2 + row.Level * indent;
                plusMinus = Rectangle.Empty;
                checkBox = Rectangle.Empty;
                if (tree.ShowPlusMinus)
                {
                    // The plus/minus slot is at least 11 pixels wide even when the indent is
                    // smaller, and fills the full cell height.
                    plusMinus = new Rectangle(x, cell.Y, Math.Max(indent, 11), cell.Height);
                    x += plusMinus.Width;
                }
                if (tree.CheckBoxes)
                {
                    // The check box is a CheckBoxSize square centred vertically in the cell.
                    checkBox = new Rectangle(x, cell.Y + (cell.Height - CheckBoxSize) / 2, CheckBoxSize, CheckBoxSize);
                    x += CheckBoxSize + 3;
                }
                // Width is clamped at zero so a deep indent in a narrow column yields an empty
                // content rectangle rather than a negative one.
                content = new Rectangle(x, cell.Y, Math.Max(0, cell.Right - x), cell.Height);
            }

            /// <summary>
            /// Draws the rows shown in rowsRect.
            /// </summary>
            internal void DrawRows(Graphics graphics, Rectangle clipRect, Rectangle rowsRect)
            {
                // Backgrounds are filled for all visible rows before any cell text, so no
                // background fill covers text drawn for another row.
                DrawRowBackground(graphics, clipRect, rowsRect);
                // Same opaque fallback as in DrawRowBackground, used as the base for the separator
                // colour.
                Color back = tree.BackColor.A == 255 ? tree.BackColor : SystemColors.Window;
                int count = tree.RowCount;
                int y = rowsRect.Top;
                for (int i = tree.TopRow; i < count && y < rowsRect.Bottom; i++)
                {
                    RowInfo row = tree.RowAt(i);
                    int height = tree.RowHeightAt(i);
                    Rectangle rowRect = new Rectangle(rowsRect.Left, y, rowsRect.Width, height);
                    if (rowRect.IntersectsWith(clipRect))
                    {
                        DrawItemState state = RowItemState(i);
                        // Columns are drawn from last to first, so the first column is drawn last.
                        for (int c = tree.Columns.Count - 1; c >= 0; c--)
                        {
                            Rectangle clip = tree.ColumnClip(c, rowRect);
                            // Columns that are hidden, zero-width or outside the invalidated area
                            // are not drawn at all.
                            if (clip.Width <= 0 || !clip.IntersectsWith(clipRect))
                            {
                                continue;
                            }
                            Column column = tree.Columns[c];
                            Rectangle cell = tree.ColumnBounds(c, rowRect);
                            // Saving and restoring the graphics state around SetClip keeps each
                            // column's clip from narrowing the clip of the next column.
                            GraphicsState saved = graphics.Save();
                            graphics.SetClip(clip, CombineMode.Intersect);
                            if (c == 0)
                            {
                                Rectangle plus, check, content;
                                TreeCellLayout(row, cell, out plus, out check, out content);
                                DrawTreeDecorations(graphics, row, cell, plus, check, state);
                                // After its indent, plus/minus and check box are drawn, the first
                                // column's cell shrinks to the content area for DrawCell.
                                cell = content;
                            }
                            DrawCell(graphics, state, row.Element, column, cell);
                            graphics.Restore(saved);
                        }
                        if (tree.RowSeparatorLines)
                        {
                            using (Pen pen = new Pen(Blend(back, tree.ForeColor, 0.12f)))
                            {
                                // Separator drawn on the row's last pixel line, in a colour 12% of
                                // the way from background to text colour.
                                graphics.DrawLine(pen, rowRect.Left, rowRect.Bottom - 1, rowRect.Right, rowRect.Bottom - 1);
                            }
                        }
                        // Decorations come after the cells and separator so their lines and
                        // shading lie over the row's content.
                        DrawDecoration(graphics, GetRowDecoration(row.Element), rowRect);
                        // The focus rectangle is drawn only when several rows can be selected.
                        if (state.Focused && tree.MultiSelect)
                        {
                            ControlPaint.DrawFocusRectangle(graphics, rowRect);
                        }
                    }
                    y += height;
                }
            }

            private void DrawDecoration(Graphics graphics, RowDecoration decoration, Rectangle rowRect)
            {
                if (decoration == RowDecoration.Solid)
                {
                    using (Pen pen = new Pen(tree.ForeColor, 2))
                    {
                        graphics.DrawLine(pen, rowRect.Left, rowRect.Bottom - 1, rowRect.Right, rowRect.Bottom - 1);
                    }
                }
                else if (decoration == RowDecoration.Shadow)
                {
                    // A 4-pixel band at the bottom of the row, shaded from transparent at its top
                    // to black at alpha 90 at its bottom.
                    Rectangle band = new Rectangle(rowRect.Left, rowRect.Bottom - 4, rowRect.Width, 4);
                    using (Brush brush = new LinearGradientBrush(new Rectangle(band.X, band.Y - 1, band.Width, band.Height + 2),
                        Color.FromArgb(0, Color.Black), Color.FromArgb(90, Color.Black), LinearGradientMode.Vertical))
                    {
                        graphics.FillRectangle(brush, band);
                    }
                }
            }

            private void DrawTreeDecorations(Graphics graphics, RowInfo row, Rectangle cell, Rectangle plus, Rectangle check, DrawItemState state)
            {
                int indent = tree.DefaultIndent;
                if (tree.ShowLines && tree.ShowPlusMinus)
                {
                    using (Pen pen = new Pen(SystemColors.GrayText))
                    {
                        pen.DashStyle = DashStyle.Dot;
                        int midY = cell.Y + cell.Height / 2;
                        // For each ancestor level that still has a later sibling, a full-height
                        // dotted line continues that ancestor's branch through this row.
                        for (int level = 0; level < row.Level; level++)
                        {
                            if (row.AncestorHasNext[level])
                            {
                                int lx = cell.X + 2 + level * indent + plus.Width / 2;
                                graphics.DrawLine(pen, lx, cell.Top, lx, cell.Bottom);
                            }
                        }
                        int cx = plus.X + plus.Width / 2;
                        // The row's own vertical line starts at the middle for root-level rows and
                        // at the top for nested rows, and stops at the middle for a last child so
                        // the branch ends at this row.
                        graphics.DrawLine(pen, cx, row.Level > 0 ? cell.Top : midY, cx, row.IsLastChild ? midY : cell.Bottom);
                        graphics.DrawLine(pen, cx, midY, plus.Right - 1, midY);
                    }
                }
                if (tree.ShowPlusMinus && row.HasChildren)
                {
                    int size = 9;
                    // Drawn as size - 1 because DrawRectangle outlines one pixel beyond the given
                    // width and height, giving a 9 by 9 pixel box centred in the plus/minus slot.
                    Rectangle box = new Rectangle(plus.X + (plus.Width - size) / 2, plus.Y + (plus.Height - size) / 2, size - 1, size - 1);
                    Color back = tree.BackColor.A == 255 ? tree.BackColor : SystemColors.Window;
                    using (Brush fill = new SolidBrush(back))
                    using (Pen pen = new Pen(SystemColors.GrayText))
                    using (Pen sign = new Pen(tree.ForeColor))
                    {
                        graphics.FillRectangle(fill, box);
                        graphics.DrawRectangle(pen, box);
                        int midX = box.X + box.Width / 2;
                        int midY = box.Y + box.Height / 2;
                        // The horizontal bar is always drawn; the vertical bar is added only when
                        // the element is collapsed, turning minus into plus.
                        graphics.DrawLine(sign, box.X + 2, midY, box.Right - 2, midY);
                        if (!tree.IsExpanded(row.Element))
                        {
                            graphics.DrawLine(sign, midX, box.Y + 2, midX, box.Bottom - 2);
                        }
                    }
                }
                if (tree.CheckBoxes)
                {
                    CheckState checkState = tree.ElementCheckState(row.Element);
                    // Only Checked draws a tick; Indeterminate draws an unchecked box and then
                    // fills an inner gray square inset 3 pixels on each side.
                    ControlPaint.DrawCheckBox(graphics, check, checkState == CheckState.Checked ? ButtonState.Flat | ButtonState.Checked : ButtonState.Flat);
                    if (checkState == CheckState.Indeterminate)
                    {
                        Rectangle mark = Rectangle.Inflate(check, -3, -3);
                        using (Brush brush = new SolidBrush(SystemColors.GrayText))
                        {
                            graphics.FillRectangle(brush, mark);
                        }
                    }
                }
            }

            /// <summary>
            /// Linear per-channel mix from a toward b by amount (0 gives a, 1 gives b), truncated
            /// to integers; the result is always opaque because alpha is not blended.
            /// </summary>
            private static Color Blend(Color a, Color b, float amount)
            {
                return Color.FromArgb(
                    (int)(a.R + (b.R - a.R) * amount),
                    (int)(a.G + (b.G - a.G) * amount),
                    (int)(a.B + (b.B - a.B) * amount));
            }
        }
    }
}
