using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using ZedGraph;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
    /// <summary>
    /// One selected x range of a curve: Min and Max are the curve's points (x, y) at both ends.
    /// </summary>
    public class RangeSelection
    {
        public RangeSelection(PointF min, PointF max)
        {
            Min = min;
            Max = max;
        }

        public PointF Min { get; set; }
        public PointF Max { get; set; }

        /// <summary>
        /// Value change across the range (y at Max minus y at Min).
        /// </summary>
        public double Change
        {
            get { return Max.Y - Min.Y; }
        }
    }

    /// <summary>
    /// The selected ranges of one curve, in the order they were added.
    /// </summary>
    public class RangeSelectionList : List<RangeSelection>
    {
        /// <summary>
        /// Sum of the value changes of all ranges. The pane is taken for the curve's axis context.
        /// </summary>
        public double Change(GraphPane pane)
        {
            double change = 0;
            foreach (RangeSelection range in this)
                change += range.Change;
            return change;
        }
    }

    /// <summary>
    /// Returns the text shown for a curve's selected ranges.
    /// </summary>
    public delegate string CalculateSpanLabelHandler(GraphPane pane, CurveItem curve);

    /// <summary>
    /// Selection state kept beside a ZedGraph curve (ZedGraph curves have none of their own).
    /// </summary>
    public class CurveSelection
    {
        private readonly RangeSelectionList rangeSelection = new RangeSelectionList();

        public RangeSelectionList RangeSelection
        {
            get { return rangeSelection; }
        }

        /// <summary>
        /// Keeps zero inside the value axis range when the chart is fitted to its data.
        /// </summary>
        public bool ForceZeroYValue { get; set; }

        /// <summary>
        /// Handlers that give the label of the selected span; the first non-empty answer is shown.
        /// </summary>
        public event CalculateSpanLabelHandler CalculateSpanLabel;

        internal string GetSpanLabel(GraphPane pane, CurveItem curve)
        {
            if (CalculateSpanLabel == null)
                return null;
            foreach (CalculateSpanLabelHandler handler in CalculateSpanLabel.GetInvocationList())
            {
                string label = handler(pane, curve);
                if (!string.IsNullOrEmpty(label))
                    return label;
            }
            return null;
        }
    }

    /// <summary>
    /// Range selection on ZedGraph curves.
    /// </summary>
    public static class CurveItemSelectionExtensions
    {
        private static readonly ConditionalWeakTable<CurveItem, CurveSelection> selections = new ConditionalWeakTable<CurveItem, CurveSelection>();

        /// <summary>
        /// The selection state of the curve, made on first use.
        /// </summary>
        public static CurveSelection Selection(this CurveItem curve)
        {
            return selections.GetValue(curve, c => new CurveSelection());
        }

        /// <summary>
        /// Selects the x range lower..upper; the y ends are read from the curve's points.
        /// </summary>
        public static void AddSelectedRange(this CurveItem curve, double lower, double upper, GraphPane pane)
        {
            // A NaN start means nothing is selected (the route chart passes it when no range is chosen);
            // a NaN end means the single point at the start (its one-point selection).
            if (double.IsNaN(lower))
                return;
            if (double.IsNaN(upper))
                upper = lower;
            if (upper < lower)
            {
                double t = lower; lower = upper; upper = t;
            }
            // A range wholly outside the curve's points selects nothing; one that overlaps them
            // keeps the part that lies on the curve.
            double first = double.NaN, last = double.NaN;
            IPointList points = curve.Points;
            for (int i = 0; points != null && i < points.Count; i++)
            {
                if (points[i].IsInvalid)
                    continue;
                if (double.IsNaN(first) || points[i].X < first)
                    first = points[i].X;
                if (double.IsNaN(last) || points[i].X > last)
                    last = points[i].X;
            }
            if (double.IsNaN(first) || upper < first || lower > last)
                return;
            lower = Math.Max(lower, first);
            upper = Math.Min(upper, last);
            curve.Selection().RangeSelection.Add(new RangeSelection(
                new PointF((float)lower, (float)YAt(curve, lower)),
                new PointF((float)upper, (float)YAt(curve, upper))));
        }

        public static void ClearSelectedRange(this CurveItem curve)
        {
            curve.Selection().RangeSelection.Clear();
        }

        /// <summary>
        /// Label of the selected span from the curve's span handlers (null if none).
        /// </summary>
        public static string CalculateSpanLabel(this CurveItem curve, GraphPane pane)
        {
            return curve.Selection().GetSpanLabel(pane, curve);
        }

        /// <summary>
        /// The curve's y value at x, linear between points; NaN outside the curve or with no points.
        /// </summary>
        internal static double YAt(CurveItem curve, double x)
        {
            IPointList points = curve.Points;
            if (points == null || points.Count == 0)
                return double.NaN;
            PointPair prev = null;
            for (int i = 0; i < points.Count; i++)
            {
                PointPair p = points[i];
                if (p.IsInvalid)
                    continue;
                if (p.X == x)
                    return p.Y;
                if (p.X > x)
                {
                    if (prev == null)
                        return double.NaN;
                    return prev.Y + (p.Y - prev.Y) * (x - prev.X) / (p.X - prev.X);
                }
                prev = p;
            }
            return double.NaN;
        }
    }
}
