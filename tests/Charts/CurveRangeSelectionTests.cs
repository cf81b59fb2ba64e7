/*
 * Tests of range selection on the ZedGraph-based chart control. Dragging along a curve stores one
 * range whose ends carry the curve's values, and raises the selecting and select events. A new
 * press clears the old range. A curve's span label comes from the handler attached to its
 * selection. The MouseChart subclass feeds mouse events to the protected handlers and maps data
 * coordinates to pixels.
 */
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using Xunit;
using ZedGraph;
using ZedGraphControl = DravoVanSoftware.SportTracks.UI.Controls.Chart.ZedGraphControl;

namespace DravoVanSoftware.Tests.Charts
{
    public class CurveRangeSelectionTests
    {
        /// <summary>
        /// Lets the test drive the mouse handlers.
        /// </summary>
        private class MouseChart : ZedGraphControl
        {
            public void Mouse(string what, Point p)
            {
                MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0);
                if (what == "down") OnMouseDown(e);
                if (what == "move") OnMouseMove(e);
                if (what == "up") OnMouseUp(e);
            }

            /// <summary>
            /// Uses the pane's current scale, so AxisChange must have run first or the pixels are
            /// meaningless.
            /// </summary>
            public Point Pixel(double x, double y)
            {
                PointF p = GraphPane.GeneralTransform(x, y, CoordType.AxisXYScale);
                return new Point((int)System.Math.Round(p.X), (int)System.Math.Round(p.Y));
            }
        }

        [Fact]
        public void DraggingSelectsTheRangeOnTheCurveAndRaisesTheEvents()
        {
            MouseChart chart = new MouseChart();
            chart.Size = new Size(500, 300);
            // Eleven points on y = 100 + 2x for x from 0 to 10.
            PointPairList points = new PointPairList();
            for (int i = 0; i <= 10; i++)
                points.Add(i, 100 + 2 * i);
            LineItem curve = chart.GraphPane.AddCurve("", points, Color.Blue, SymbolType.None);
            chart.GraphPane.XAxis.Scale.Min = 0;
            chart.GraphPane.XAxis.Scale.Max = 10;
            // Fixing the x scale and then recalculating the axes makes the data-to-pixel mapping
            // stable before any mouse input.
            chart.AxisChange();

            int selecting = 0;
            CurveItem selected = null;
            chart.SelectingData += delegate(object sender, ZedGraphControl.SelectDataEventArgs e) { selecting++; };
            chart.SelectData += delegate(object sender, ZedGraphControl.SelectDataEventArgs e) { selected = e.Curve; };

            // Every event lies on the curve itself, so the press and the release pick out this
            // curve.
            chart.Mouse("down", chart.Pixel(2, 104));
            chart.Mouse("move", chart.Pixel(5, 110));
            chart.Mouse("up", chart.Pixel(6, 112));

            Assert.True(selecting > 0);
            Assert.Same(curve, selected);
            RangeSelectionList ranges = curve.Selection().RangeSelection;
            Assert.Single(ranges);
            // Pixel rounding moves the ends slightly, so the test checks them within 0.1 of 2 and
            // 6.
            Assert.InRange(ranges[0].Min.X, 1.9, 2.1);
            Assert.InRange(ranges[0].Max.X, 5.9, 6.1);
            // The ends carry the curve's values there, so the span's change is 2 per x unit.
            Assert.InRange(ranges.Change(chart.GraphPane), 7.6, 8.4);

            // A new press starts over: the old range is gone.
            chart.Mouse("down", chart.Pixel(8, 116));
            Assert.Empty(curve.Selection().RangeSelection);
        }

        [Fact]
        public void SpanLabelComesFromTheCurvesHandler()
        {
            LineItem curve = new LineItem("", new double[] { 0, 1, 2 }, new double[] { 5, 7, 9 }, Color.Red, SymbolType.None);
            // The handler builds the label from the range's change, which is the difference in the
            // curve's values between the ends.
            curve.Selection().CalculateSpanLabel += delegate(GraphPane pane, CurveItem c)
            {
                return "+" + c.Selection().RangeSelection.Change(pane);
            };
            // The ends are given high first and stored low first. At 0.5 the curve reads 6
            // (halfway between 5 and 7) and at 2 it reads 9, so the change is 3.
            curve.AddSelectedRange(2, 0.5, null);

            Assert.Equal(0.5f, curve.Selection().RangeSelection[0].Min.X);
            Assert.Equal("+3", curve.CalculateSpanLabel(null));
            curve.ClearSelectedRange();
            // Once the range is cleared the handler still runs, and an empty selection has a
            // change of 0.
            Assert.Equal("+0", curve.CalculateSpanLabel(null));
        }
    }
}
