/*
 * Draws a horizontal track bar itself instead of leaving it to the base control, and can add a
 * colored bar that starts at the thumb's center. CalculateRects recomputes the track and thumb
 * rectangles from ClientRectangle and Value whenever the value or size changes, and OnPaint only
 * reads those cached rectangles. Drawing goes through TrackBarRenderer when visual styles are
 * supported and through hand-drawn lines in system colors otherwise. The mouse handlers share
 * thumbClicked and thumbState: a press on the thumb shows it pressed, a release or a later move
 * returns it to hot or normal, and each of these events repaints.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Forms.VisualStyles;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
    class CustomTrackBar : TrackBar
    {
        private int barWidth;
        /// <summary>
        /// Default color is orange at alpha 150, so the track shows through the bar.
        /// </summary>
        private Color barColor = Color.FromArgb(150, System.Drawing.Color.Orange);
        private Rectangle trackRectangle = new Rectangle();
        private Rectangle ticksRectangle = new Rectangle();
        private Rectangle thumbRectangle = new Rectangle();
        private TrackBarThumbState thumbState = TrackBarThumbState.Normal;
        private bool thumbClicked;

        public CustomTrackBar()
            : base()
        {
            // With UserPaint set, OnPaint does all the drawing. Double buffering limits flicker,
            // since every mouse move invalidates the control.
            SetStyle(ControlStyles.UserPaint, true);
            this.DoubleBuffered = true;
        }

        /// <summary>
        /// Length of the colored bar in value units, not pixels; OnPaint scales it by the track's
        /// pixels per value. Zero or less draws no bar.
        /// </summary>
        public int BarWidth
        {
            get
            {
                return barWidth;
            }
            set
            {
                if (barWidth != value)
                {
                    barWidth = value;
                    Invalidate();
                }
            }
        }

        public Color BarColor
        {
            get
            {
                return barColor;
            }
            set
            {
                if (barColor != value)
                {
                    barColor = value;
                    Invalidate();
                }
            }
        }

        protected override void OnValueChanged(System.EventArgs e)
        {
            base.OnValueChanged(e);
            // The thumb's X depends on Value, so the rectangles are recomputed before the repaint
            // is queued.
            CalculateRects();
            this.Invalidate();
        }

        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            CalculateRects();
        }

        void CalculateRects()
        {
            // The rectangles depend only on ClientRectangle, Value, Minimum and Maximum, so a
            // temporary Graphics from CreateGraphics is enough and is disposed straight away.
            using (Graphics g = this.CreateGraphics())
            {
                CalculateRects(g);
            }
        }

        void CalculateRects(Graphics g)
        {
            // The track is inset 6 pixels on each side and is 4 pixels high.
            trackRectangle.X = ClientRectangle.X + 6;
            trackRectangle.Y = ClientRectangle.Y + 6;
            trackRectangle.Width = ClientRectangle.Width - 12;
            trackRectangle.Height = 4;

            ticksRectangle.X = trackRectangle.X + 4;
            ticksRectangle.Y = trackRectangle.Y - 8;
            ticksRectangle.Width = trackRectangle.Width - 8;
            ticksRectangle.Height = 4;

            // The size must be set before CurrentTickXCoordinate runs, because that method
            // subtracts thumbRectangle.Width from the track width.
            thumbRectangle.Size = new Size(8, 14);
            thumbRectangle.X = CurrentTickXCoordinate();
            // Starting 3 pixels above the track makes the 14-pixel thumb overlap the 4-pixel
            // track.
            thumbRectangle.Y = trackRectangle.Y - 3;
        }

        int CurrentTickXCoordinate()
        {
            // Value is offset by Minimum, so the mapping is linear from the left edge of the
            // track. Example: track width 100, thumb 8, Value 5, range 0..10
            // gives X + 93 * 5 / 10 = X + 46. Maximum equal to Minimum divides by zero and yields
            // infinity or NaN before the cast.
            return (int)(trackRectangle.X + (double)(trackRectangle.Width - thumbRectangle.Width + 1) * (Value - Minimum) / (Maximum - Minimum));
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            DrawHorizontalTrack(e.Graphics, trackRectangle);

            if (barWidth > 0)
            {
                // Converts value units to pixels over the thumb's travel. Example: BarWidth 2,
                // range 0..10, track 100 wide, thumb 8 gives 2 / 10 * 92 = 18.4, truncated to 18.
                int barOffsetWidth = (int)((double)barWidth / (Maximum - Minimum) * (trackRectangle.Width - thumbRectangle.Width));
                int barOffsetX = thumbRectangle.Left + thumbRectangle.Width / 2;
                // Clamps the width so the bar stops at the track's right end and is never
                // negative. Example: a bar starting 10 pixels before the right end is cut from 18
                // to 10.
                barOffsetWidth = Math.Max(0, Math.Min(barOffsetWidth, trackRectangle.Right - barOffsetX));
                using (Brush colorBrush = new SolidBrush(barColor))
                {
                    e.Graphics.FillRectangle(colorBrush, barOffsetX, thumbRectangle.Top + 1, barOffsetWidth, thumbRectangle.Height - 4);
                }
            }

            // The thumb is drawn last so it covers the start of the bar.
            DrawBottomPointingThumb(e.Graphics, thumbRectangle, thumbState);
        }

        #region TrackBar Renderer replacement

        /// <summary>
        /// Replacement for <see cref="TrackBarRenderer.DrawHorizontalTrack">TrackBarRenderer</see>
        /// </summary>
        private void DrawHorizontalTrack(Graphics g, Rectangle bounds)
        {
            if (TrackBarRenderer.IsSupported)
            {
                TrackBarRenderer.DrawHorizontalTrack(g, bounds);
                return;
            }

            int leftCoord = bounds.Left;
            int topCoord = bounds.Top;
            // Right and bottom are inclusive pixel coordinates, one less than Rectangle.Right and
            // Rectangle.Bottom.
            int rightCoord = bounds.Right - 1;
            int bottomCoord = bounds.Bottom - 1;

            using (Brush fillBrush = new SolidBrush(Color.FromKnownColor(KnownColor.Control)))
            {
                g.FillRectangle(fillBrush, bounds);
            }
            using (Pen darkDarkPen = new Pen(Color.FromKnownColor(KnownColor.ControlDarkDark)))
            {
                // A dark inner line one pixel below the top edge makes the groove look sunken.
                g.DrawLine(darkDarkPen, new Point(leftCoord + 1, topCoord + 1), new Point(rightCoord - 2, topCoord + 1));
            }
            using (Pen darkPen = new Pen(Color.FromKnownColor(KnownColor.ControlDark)))
            {
                g.DrawLines(darkPen, new Point[] {
						     new Point(leftCoord , bottomCoord),
						     new Point(leftCoord , topCoord),
						     new Point(rightCoord , topCoord)
                              });
            }
            using (Pen lightLightPen = new Pen(Color.FromKnownColor(KnownColor.ControlLightLight)))
            {
                g.DrawLines(lightLightPen, new Point[] {
						     new Point(leftCoord , bottomCoord),
						     new Point(rightCoord , bottomCoord),
						     new Point(rightCoord , topCoord)
                             });
            }
        }

        /// <summary>
        /// Replacement for <see cref="TrackBarRenderer.DrawBottomPointingThumb">TrackbarRenderer</see>
        /// </summary>
        private void DrawBottomPointingThumb(Graphics g, Rectangle bounds, TrackBarThumbState state)
        {
            if (TrackBarRenderer.IsSupported)
            {
                TrackBarRenderer.DrawBottomPointingThumb(g, bounds, state);
                return;
            }
            int leftCoord = bounds.Left;
            int topCoord = bounds.Top;
            int rightCoord = bounds.Right - 1;
            int bottomCoord = bounds.Bottom - 1;
            // This is half the thumb's width, used as an offset, not an X coordinate. Example:
            // width 8 gives right = left + 7 and an offset of 3, so the flat tip runs from left +
            // 3 to left + 4.
            int midCoord = (rightCoord - leftCoord) / 2;
            Point[] points = new Point[]{
										  new Point(leftCoord, topCoord),
										  new Point(rightCoord, topCoord),
										  new Point(rightCoord, bottomCoord-midCoord),
										  new Point(rightCoord-midCoord, bottomCoord),
										  new Point(leftCoord+midCoord, bottomCoord),
										  new Point(leftCoord, bottomCoord-midCoord),
										  new Point(leftCoord, topCoord)
                                        };
            using (Brush driedRainbrush = new SolidBrush(Color.FromKnownColor(KnownColor.Control)))
            {
                g.FillPolygon(driedRainbrush, points);
            }
            using (Pen lightlightPen = new Pen(Color.FromKnownColor(KnownColor.ControlLightLight)))
            {
                // Light on the lower-left slant, left side and top, and dark on the right side and
                // lower-right slant, make the thumb look raised.
                g.DrawLines(lightlightPen, new Point[] { points[4], points[5], points[0], points[1] });
            }
            using (Pen darkdarkPen = new Pen(Color.FromKnownColor(KnownColor.ControlDarkDark)))
            {
                g.DrawLines(darkdarkPen, new Point[] { points[1], points[2], points[3] });
            }
            using (Pen darkPen = new Pen(Color.FromKnownColor(KnownColor.ControlDark)))
            {
                // A second dark line one pixel inside the right edges adds depth to the shadow.
                g.DrawLines(darkPen, new Point[] { 
							new Point(points[1].X-1, points[1].Y+1), 
							new Point(points[2].X-1, points[2].Y), 
							new Point(points[3].X, points[3].Y-1)
													 });
            }
        }

        #endregion TrackBar Renderer replacement

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Only a press inside the thumb marks it clicked. A press elsewhere on the track is
            // left to the base TrackBar.
            if (thumbRectangle.Contains(e.Location))
            {
                thumbClicked = true;
                thumbState = TrackBarThumbState.Pressed;
            }
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // The thumb turns hot only if the release X lies between the track's left edge and its
            // right end minus the thumb width. Otherwise thumbState stays Pressed until the next
            // mouse move resets it.
            if (thumbClicked)
            {
                Point p = e.Location;
                if (p.X > trackRectangle.X)
                {
                    if (e.Location.X < trackRectangle.X + trackRectangle.Width - thumbRectangle.Width)
                    {
                        thumbClicked = false;
                        thumbState = TrackBarThumbState.Hot;
                        this.Invalidate();
                    }
                }
                thumbClicked = false;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // While the thumb is held, the pressed look is kept even when the pointer leaves the
            // thumb.
            if (!thumbClicked)
            {
                thumbState = thumbRectangle.Contains(e.Location) ? TrackBarThumbState.Hot : TrackBarThumbState.Normal;
            }
            Invalidate();
        }
    }
}
