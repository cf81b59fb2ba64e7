/*
 * Tests of range selection on a LineChart. Dragged pixel positions become an x range that is
 * always ordered. A click keeps only a start. Bar charts snap to whole bars. A press, moves and a
 * release raise SelectingData and then SelectData. A small subclass reaches the protected mouse
 * handlers, and a helper turns x values into pixels, so tests can drive real input.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals.Chart;
using Xunit;

namespace DravoVanSoftware.Tests.Chart
{
    public class RangeSelectionTests
    {
        /// <summary>
        /// Lets the test drive the mouse handlers.
        /// </summary>
        private class MouseChart : LineChart
        {
            /// <summary>
            /// Feeds one left-button event to the chosen handler. Any other text for what does
            /// nothing.
            /// </summary>
            public void Mouse(string what, int x, int y)
            {
                MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
                if (what == "down") OnMouseDown(e);
                if (what == "move") OnMouseMove(e);
                if (what == "up") OnMouseUp(e);
            }
        }

        /// <summary>
        /// Builds a 500×300 chart of count points at x = i, y = 10 + i and autozooms it, so pixel
        /// conversions are set before use.
        /// </summary>
        private static MouseChart Chart(ChartDataSeries.Type type, int count)
        {
            MouseChart chart = new MouseChart();
            chart.Size = new Size(500, 300);
            ChartDataSeries series = new ChartDataSeries(chart, chart.YAxis);
            series.ChartType = type;
            for (int i = 0; i < count; i++)
            {
                series.Points.Add(i, new PointF(i, 10 + i));
            }
            chart.DataSeries.Add(series);
            chart.AutozoomToData(true);
            return chart;
        }

        /// <summary>
        /// Rounds to a whole pixel, so positions read back from the chart are near the asked x but
        /// not exact.
        /// </summary>
        private static int Pixel(LineChart chart, double x)
        {
            return (int)System.Math.Round(((AxisBase)chart.XAxis).ValueToPixel(x));
        }

        [Fact]
        public void DraggedPixelsBecomeAnOrderedRangeOfXValues()
        {
            MouseChart chart = Chart(ChartDataSeries.Type.Line, 101);
            ChartDataSeries series = chart.DataSeries[0];
            AxisBase x = (AxisBase)chart.XAxis;
            float start, end;

            // The pixels are given right to left, yet the stored range runs from 20 to 70. On a
            // line chart the start is the pixel's own x, not snapped to a data point.
            chart.SelectPixelRange(series, Pixel(chart, 70), Pixel(chart, 20));
            series.GetSelectedRange(out start, out end);
            Assert.Equal(20, start, 0);
            Assert.Equal(70, end, 0);
            Assert.Equal(x.PixelToValue(Pixel(chart, 20)), start, 3);

            // A click keeps one x and no end.
            chart.SelectPixelRange(series, Pixel(chart, 40), Pixel(chart, 40) + 1);
            series.GetSelectedRange(out start, out end);
            Assert.Equal(40, start, 0);
            Assert.True(float.IsNaN(end));
        }

        [Fact]
        public void BarSelectionsSnapToWholeBars()
        {
            MouseChart chart = Chart(ChartDataSeries.Type.Bar, 5);
            ChartDataSeries series = chart.DataSeries[0];
            float start, end;

            // Bars sit at whole x values: 0.7 lies nearest bar 1 and 3.2 nearest bar 3, so the
            // selection covers bars 1 to 3 inclusive.
            chart.SelectPixelRange(series, Pixel(chart, 0.7), Pixel(chart, 3.2));
            series.GetSelectedRange(out start, out end);
            Assert.Equal(1, start);
            Assert.Equal(3, end);
            Assert.True(series.IsInSelectedRange(2));

            // Both ends fall within bar 2, so only a start is kept, even though the drag ran
            // backwards.
            chart.SelectPixelRange(series, Pixel(chart, 2.2), Pixel(chart, 1.8));
            series.GetSelectedRange(out start, out end);
            Assert.Equal(2, start);
            Assert.True(float.IsNaN(end));
        }

        [Fact]
        public void DragRaisesSelectingDataThenSelectData()
        {
            MouseChart chart = Chart(ChartDataSeries.Type.Line, 101);
            List<string> raised = new List<string>();
            chart.SelectingData += delegate(object sender, ChartBase.SelectDataEventArgs e) { raised.Add("selecting"); Assert.Same(chart.DataSeries[0], e.DataSeries); };
            chart.SelectData += delegate(object sender, ChartBase.SelectDataEventArgs e) { raised.Add("select"); Assert.Same(chart.DataSeries[0], e.DataSeries); };
            // The press goes mid-height in the plot area so that it lands on the chart's data
            // region.
            int y = chart.PlotArea.Top + chart.PlotArea.Height / 2;

            chart.Mouse("down", Pixel(chart, 10), y);
            chart.Mouse("move", Pixel(chart, 30), y);
            chart.Mouse("move", Pixel(chart, 50), y);
            chart.Mouse("up", Pixel(chart, 50), y);

            // The press raises nothing, each move raises SelectingData, and only the release
            // raises SelectData.
            Assert.Equal(new[] { "selecting", "selecting", "select" }, raised);
            float start, end;
            chart.DataSeries[0].GetSelectedRange(out start, out end);
            Assert.Equal(10, start, 0);
            Assert.Equal(50, end, 0);
        }
    }
}
