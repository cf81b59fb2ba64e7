/*
 * Tests of how LineChart.AutozoomToData chooses axis ranges. The y axis is widened out to whole
 * multiples of its tick step, while x fits the data exactly. SmartZoom leaves out an isolated
 * spike unless the series sets its own extent.
 */
using System.Drawing;
using DravoVanSoftware.Common.Visuals.Chart;
using Xunit;

namespace DravoVanSoftware.Tests.Chart
{
    public class AxisScalingTests
    {
        /// <summary>
        /// Builds a 400×300 chart with one series whose points lie at x = 0, 10, 20, … and take the
        /// given y values.
        /// </summary>
        private static LineChart Chart(params float[] values)
        {
            LineChart chart = new LineChart();
            chart.Size = new Size(400, 300);
            ChartDataSeries series = new ChartDataSeries(chart, chart.YAxis);
            for (int i = 0; i < values.Length; i++)
            {
                series.Points.Add(i * 10, new PointF(i * 10, values[i]));
            }
            chart.DataSeries.Add(series);
            return chart;
        }

        [Fact]
        public void AutozoomWidensValueAxisToWholeTicksAndFitsXExactly()
        {
            // The data run from 3.2 to 47.5, so the y axis must open out to the step multiples
            // just below 3.2 and just above 47.5.
            LineChart chart = Chart(3.2f, 47.5f, 20f);
            chart.AutozoomToData(true);

            AxisBase y = (AxisBase)chart.YAxis;
            double step = y.TickSpacing();
            Assert.Contains(step, new double[] { 1, 2, 5, 10, 20 });
            Assert.Equal(0, y.MinValue / step, 6);
            Assert.True(y.MinValue <= 3.2 && y.MinValue > 3.2 - step);
            Assert.True(y.MaxValue >= 47.5 && y.MaxValue < 47.5 + step);
            Assert.Equal(System.Math.Round(y.MaxValue / step), y.MaxValue / step, 6);
            // Ticks sit on the multiples of the step, from the bottom to the top of the axis.
            Assert.Equal(y.MinValue, y.TickValues()[0], 6);
            Assert.Equal(y.MaxValue, y.TickValues()[y.TickValues().Count - 1], 6);

            Assert.Equal(0, chart.XAxis.MinValue);
            Assert.Equal(20, chart.XAxis.MaxValue);
        }

        [Fact]
        public void SmartZoomLeavesOutSpikesAndSetExtentsWin()
        {
            // Two hundred samples cycle through 10 to 14, and one spike of 500 sits at index 50.
            float[] values = new float[200];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = 10 + i % 5;
            }
            values[50] = 500;
            LineChart chart = Chart(values);
            chart.YAxis.SmartZoom = true;
            chart.AutozoomToData(true);
            // With SmartZoom the single spike is left out, so the top stays near the normal band.
            Assert.True(chart.YAxis.MaxValue < 20);

            // An extent set on the series overrides smart zoom, so the axis must reach 600 even
            // though no point does.
            chart.DataSeries[0].YMax = 600;
            chart.AutozoomToData(false);
            Assert.True(chart.YAxis.MaxValue >= 600);
        }
    }
}
