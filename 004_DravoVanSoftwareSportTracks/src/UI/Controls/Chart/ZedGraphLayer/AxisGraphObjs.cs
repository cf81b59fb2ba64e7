using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using ZedGraph;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
    /// <summary>
    /// Where a value of an axis lies in pane coordinates: a vertical position line for the x
    /// axes, a horizontal one for the value axes.
    /// </summary>
    internal static class AxisCoords
    {
        public static bool IsXAxis(Axis axis)
        {
            return axis is XAxis || axis is X2Axis;
        }

        public static CoordType For(Axis axis)
        {
            if (axis is XAxis)
                return CoordType.XScaleYChartFraction;
            if (axis is Y2Axis)
                return CoordType.XChartFractionY2Scale;
            return CoordType.XChartFractionYScale;
        }
    }

    /// <summary>
    /// A line across the whole chart at one value of an axis (vertical for an x axis, horizontal
    /// for a value axis).
    /// </summary>
    public class AxisLineObj : LineObj
    {
        public AxisLineObj(Axis axis, double value, Color color)
            : this(axis, value, color, 1.0f)
        {
        }

        public AxisLineObj(Axis axis, double value, Color color, float width)
            : base(color,
                   AxisCoords.IsXAxis(axis) ? value : 0.0, AxisCoords.IsXAxis(axis) ? 0.0 : value,
                   AxisCoords.IsXAxis(axis) ? value : 1.0, AxisCoords.IsXAxis(axis) ? 1.0 : value)
        {
            Location.CoordinateFrame = AxisCoords.For(axis);
            Line.Width = width;
            IsClippedToChartRect = true;
            ZOrder = ZOrder.E_BehindCurves;
        }
    }

    /// <summary>
    /// A text at one value of an axis, at the chart's edge. On a value axis Location.Height is the
    /// band the text belongs to, in scale units upward from the value: AlignV.Top puts the text
    /// at the band's top, AlignV.Bottom at its bottom.
    /// </summary>
    public class AxisTextObj : TextObj
    {
        private readonly bool xAxis;

        public AxisTextObj(Axis axis, double value, string text)
            : base(text, AxisCoords.IsXAxis(axis) ? value : 0.995, AxisCoords.IsXAxis(axis) ? 0.0 : value,
                   AxisCoords.For(axis),
                   AxisCoords.IsXAxis(axis) ? AlignH.Center : AlignH.Right, AlignV.Bottom)
        {
            xAxis = AxisCoords.IsXAxis(axis);
            if (xAxis)
                Location.AlignV = AlignV.Top;
            FontSpec.Border.IsVisible = false;
            FontSpec.Fill.IsVisible = false;
            FontSpec.Size = 8f;
            IsClippedToChartRect = true;
            ZOrder = ZOrder.D_BehindAxis;
        }

        public override void Draw(Graphics g, PaneBase pane, float scaleFactor)
        {
            if (xAxis || Location.Height == 0 || double.IsNaN(Location.Height))
            {
                base.Draw(g, pane, scaleFactor);
                return;
            }
            double y = Location.Y;
            double height = Location.Height;
            // Text on the band's upper edge hangs below it; text on the lower edge stands on it.
            Location.Y = Location.AlignV == AlignV.Top ? y + height : y;
            Location.Height = 0;
            AlignV align = Location.AlignV;
            Location.AlignV = align == AlignV.Top ? AlignV.Top : AlignV.Bottom;
            try
            {
                base.Draw(g, pane, scaleFactor);
            }
            finally
            {
                Location.Y = y;
                Location.Height = height;
                Location.AlignV = align;
            }
        }
    }

    /// <summary>
    /// An image at one value of the x axis, at the top of the chart, at its own size.
    /// </summary>
    public class AxisImageObj : ImageObj
    {
        public AxisImageObj(Axis axis, double value, Image image)
            : base(image, new RectangleF((float)value, 0f, 0f, 0f), AxisCoords.For(axis), AlignH.Center, AlignV.Top)
        {
            IsScaled = false;
            IsClippedToChartRect = true;
            ZOrder = ZOrder.A_InFront;
        }
    }

    /// <summary>
    /// A box filled with a vertical gradient from Fill.SecondaryValueGradientColor at its lower
    /// edge to Fill.Color at its upper edge. A MaximumSize height (in pixels) keeps only that much
    /// of the box above its lower edge; a zero size means no limit.
    /// </summary>
    public class GradientFillObj : BoxObj
    {
        public GradientFillObj(double x, double y, double width, double height, CoordType coordType)
            : base(x, y + height, width, height)
        {
            Location.CoordinateFrame = coordType;
            Border.IsVisible = false;
            IsClippedToChartRect = true;
            ZOrder = ZOrder.E_BehindCurves;
            MaximumSize = Size.Empty;
        }

        public Size MaximumSize { get; set; }

        public override void Draw(Graphics g, PaneBase pane, float scaleFactor)
        {
            GraphPane graphPane = pane as GraphPane;
            if (graphPane == null || !IsVisible)
                return;
            RectangleF rect = Location.TransformRect(pane);
            // The box may be given from its lower edge upward: normalise to top/left positive.
            if (rect.Height < 0)
                rect = new RectangleF(rect.X, rect.Y + rect.Height, rect.Width, -rect.Height);
            if (rect.Width < 0)
                rect = new RectangleF(rect.X + rect.Width, rect.Y, -rect.Width, rect.Height);
            if (MaximumSize.Height > 0 && rect.Height > MaximumSize.Height * scaleFactor)
                rect = new RectangleF(rect.X, rect.Bottom - MaximumSize.Height * scaleFactor, rect.Width, MaximumSize.Height * scaleFactor);
            if (MaximumSize.Width > 0 && rect.Width > MaximumSize.Width * scaleFactor)
                rect.Width = MaximumSize.Width * scaleFactor;
            rect.Intersect(graphPane.Chart.Rect);
            if (rect.Width <= 0 || rect.Height <= 0)
                return;
            Color lower = Fill.SecondaryValueGradientColor;
            Color upper = Fill.Color;
            RectangleF brushRect = new RectangleF(rect.X, rect.Y - 1, rect.Width, rect.Height + 2);
            using (LinearGradientBrush brush = new LinearGradientBrush(brushRect, upper, lower, LinearGradientMode.Vertical))
                g.FillRectangle(brush, rect);
        }
    }
}
