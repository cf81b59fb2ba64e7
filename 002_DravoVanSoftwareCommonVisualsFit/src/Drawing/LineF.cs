using System;
using System.Drawing;

namespace DravoVanSoftware.Common.Visuals.Drawing
{
    /// <summary>
    /// A line segment in pixel space, from Start to End.
    /// </summary>
    public struct LineF
    {
        private readonly PointF start;
        private readonly PointF end;

        public LineF(PointF start, PointF end)
        {
            this.start = start;
            this.end = end;
        }

        public PointF Start
        {
            get { return start; }
        }

        public PointF End
        {
            get { return end; }
        }

        private float Length
        {
            get
            {
                float dx = end.X - start.X;
                float dy = end.Y - start.Y;
                return (float)Math.Sqrt(dx * dx + dy * dy);
            }
        }

        /// <summary>
        /// Direction from Start to End in degrees, clockwise from the x axis (y points down),
        /// from 0 up to 360; NaN when both points are the same.
        /// </summary>
        public float Angle()
        {
            if (Length == 0)
            {
                return float.NaN;
            }
            double degrees = Math.Atan2(end.Y - start.Y, end.X - start.X) * 180 / Math.PI;
            if (degrees < 0)
            {
                degrees += 360;
            }
            return (float)degrees;
        }

        /// <summary>
        /// The point distance beyond End on the line from Start through End; End itself when both
        /// points are the same.
        /// </summary>
        public PointF ExtendTo(float distance)
        {
            float length = Length;
            if (length == 0)
            {
                return end;
            }
            return new PointF(end.X + (end.X - start.X) / length * distance, end.Y + (end.Y - start.Y) / length * distance);
        }

        /// <summary>True when some part of the segment lies inside the rectangle.</summary>
        public bool Intersects(RectangleF rect)
        {
            // Liang-Barsky clipping of the segment against the rectangle.
            float dx = end.X - start.X;
            float dy = end.Y - start.Y;
            float t0 = 0, t1 = 1;
            float[] p = { -dx, dx, -dy, dy };
            float[] q = { start.X - rect.Left, rect.Right - start.X, start.Y - rect.Top, rect.Bottom - start.Y };
            for (int i = 0; i < 4; i++)
            {
                if (p[i] == 0)
                {
                    if (q[i] < 0)
                    {
                        return false;
                    }
                }
                else
                {
                    float t = q[i] / p[i];
                    if (p[i] < 0)
                    {
                        t0 = Math.Max(t0, t);
                    }
                    else
                    {
                        t1 = Math.Min(t1, t);
                    }
                    if (t0 > t1)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
