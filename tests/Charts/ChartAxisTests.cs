/*
 * Checks the chart controls' ZedGraph panes against a small logbook. Each test imports the sample
 * run.gpx through ImportFixture and the gpx importer, sometimes adds an earlier activity, hands
 * the activities to a chart control and asserts on the axes, curves and points it built. Being in
 * the xUnit collection "Application instance" keeps these tests from running in parallel with
 * other classes of that collection. That matters because one test writes a preference on
 * Application.Instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using DravoVanSoftware.Tests.ImportExport;
using Xunit;
using ZedGraph;

namespace DravoVanSoftware.Tests.Charts
{
    /// <summary>
    /// The program's charts on a small logbook: the daily view's speed chart of the imported run
    /// (whose speed is the same all along but for float rounding), a report line chart with one
    /// point, and the athlete history chart with one entry selected.
    /// </summary>
    [Collection("Application instance")]
    public class ChartAxisTests
    {
        /// <summary>
        /// CallerFilePath gives this source file's compile-time path, so the sample is found
        /// whatever the working directory is. For example, Sample("run.gpx") gives
        /// &lt;tests&gt;/Charts/../ImportExport/Data/run.gpx.
        /// </summary>
        private static string Sample(string name, [CallerFilePath] string source = "")
        {
            return Path.Combine(Path.GetDirectoryName(source), "..", "ImportExport", "Data", name);
        }

        /// <summary>
        /// Each row pairs the category's speed units with the smallest Y major step whose labels
        /// still differ: hundredths for speed, whole seconds for pace.
        /// </summary>
        [Theory]
        [InlineData(Speed.Units.Speed, 0.01)]
        [InlineData(Speed.Units.Pace, 1.0)]
        public void SteadyRunGetsTicksItsLabelsTellApart(Speed.Units units, double smallestLabelStep)
        {
            ImportFixture import = new ImportFixture();
            IActivity activity = Assert.Single(import.Import(FileImporterTests.Importer("gpx"), Sample("run.gpx")));
            // The units are set on the activity's category, the first one in the logbook, rather
            // than on the chart.
            activity.Category = import.Logbook.ActivityCategories[0];
            activity.Category.SpeedUnits = units;
            ActivityDetailsChart chart = new ActivityDetailsChart();
            chart.Size = new Size(400, 600);
            // Picks the speed-over-time detail chart by its provider name; without a type the
            // chart has nothing to plot.
            chart.Type = ActivitiesPlugin.Instance.StandardDetailChartProviderForName("SpeedTime");
            chart.SetActivity(activity, null);

            // Speed labels show at least one decimal, pace labels whole seconds.
            Assert.True(chart.GraphPane.YAxis.Scale.MajorStep >= smallestLabelStep, chart.GraphPane.YAxis.Scale.MajorStep.ToString());
        }

        /// <summary>
        /// Grouping a single run by week leaves one point, and a line needs at least two points to
        /// draw a segment.
        /// </summary>
        [Fact]
        public void ReportLineChartOfOneWeekShowsItsPoint()
        {
            ImportFixture import = new ImportFixture();
            IActivity activity = Assert.Single(import.Import(FileImporterTests.Importer("gpx"), Sample("run.gpx")));
            ActivityReportLineChart chart = new ActivityReportLineChart();
            chart.Size = new Size(400, 300);
            chart.SetActivities(import.Logbook, new List<IActivity> { activity }, GroupedActivities.GroupBy.Week);

            LineItem line = Assert.IsType<LineItem>(Assert.Single(chart.GraphPane.CurveList));
            Assert.Equal(1, line.Points.Count);
            // The one point is only visible if the curve has a symbol.
            Assert.NotEqual(SymbolType.None, line.Symbol.Type);
        }

        [Fact]
        public void ReportSpeedAxisWithoutCategoryFilterTakesThePreferredDistanceUnits()
        {
            // The fixture is built only for what its constructor sets up; the object itself is not
            // kept.
            new ImportFixture();
            ((DravoVanSoftware.SportTracks.Data.Settings.SystemPreferences)DravoVanSoftware.SportTracks.Application.Instance.SystemPreferences).DistanceUnits = Length.Units.Kilometer;
            YAxis axis = new YAxis();

            // No category filter is given, so the axis title can only come from the system
            // preference set just above.
            new ActivityReportChartDataProviders.AvgSpeed(ChartDataSeriesType.Line).ConfigureValueAxis(axis);
            Assert.EndsWith("(km/h)", axis.Title.Text);
        }

        [Fact]
        public void StackedBarChartStacksARunByHeartRateZones()
        {
            ImportFixture import = new ImportFixture();
            IActivity activity = Assert.Single(import.Import(FileImporterTests.Importer("gpx"), Sample("run.gpx")));
            activity.Category = import.Logbook.ActivityCategories[0];
            ActivityReportStackedBarChart chart = new ActivityReportStackedBarChart();
            chart.Size = new Size(400, 300);

            // The zone grouping is passed as the enum's text followed by ".0".
            chart.SetActivities(import.Logbook, new List<IActivity> { activity }, "Month", GroupedActivities.ZoneGroupBy.HeartRate + ".0");
            Assert.NotEmpty(chart.GraphPane.CurveList);
        }

        [Fact]
        public void StackedBarChartKeepsAMonthWithoutHeartRateUnderItsLabel()
        {
            ImportFixture import = new ImportFixture();
            IActivity run = Assert.Single(import.Import(FileImporterTests.Importer("gpx"), Sample("run.gpx")));
            run.Category = import.Logbook.ActivityCategories[0];
            // The added activity falls a month before the run and carries no heart rate.
            IActivity earlier = import.AddActivity(run.StartTime.AddMonths(-1));
            earlier.Category = run.Category;
            ActivityReportStackedBarChart chart = new ActivityReportStackedBarChart();
            chart.Size = new Size(400, 300);

            // The earlier month has no heart rate; the run's zones must still sit under the run's month.
            chart.SetActivities(import.Logbook, new List<IActivity> { earlier, run }, "Month", GroupedActivities.ZoneGroupBy.HeartRate + ".0");
            // There is one text label per month, two in all. Each curve must then hold two points,
            // so the run's zones stay under the run's month and do not shift onto the earlier one.
            Assert.Equal(2, chart.GraphPane.XAxis.Scale.TextLabels.Length);
            Assert.NotEmpty(chart.GraphPane.CurveList);
            foreach (CurveItem curve in chart.GraphPane.CurveList)
                Assert.Equal(2, curve.Points.Count);
        }

        [Fact]
        public void ReportBarChartDrawsARunUnderItsOwnMonthAfterAMonthWithoutHeartRate()
        {
            ImportFixture import = new ImportFixture();
            IActivity run = Assert.Single(import.Import(FileImporterTests.Importer("gpx"), Sample("run.gpx")));
            IActivity earlier = import.AddActivity(run.StartTime.AddMonths(-1));
            ActivityReportBarChart chart = new ActivityReportBarChart();
            chart.Size = new Size(400, 300);
            // Average heart rate per month, drawn as bars.
            chart.Type = new ActivityReportChartDataProviders.AvgHR(ChartDataSeriesType.Bar);

            chart.SetActivities(import.Logbook, new List<IActivity> { earlier, run }, "Month");
            CurveItem bar = Assert.Single(chart.GraphPane.CurveList);
            // Only the run has heart rate, so the bar curve holds one point.
            Assert.Equal(1, bar.Points.Count);
            // Drawing the pane once sets up its scale, so Transform returns pixel positions.
            using (Bitmap image = new Bitmap(400, 300))
            using (Graphics graphics = Graphics.FromImage(image))
                chart.GraphPane.Draw(graphics);
            Scale scale = chart.GraphPane.XAxis.Scale;
            // Ordinal 2.0 is the second text label, the run's month, and the bar's X must land on
            // the same pixel.
            Assert.Equal(scale.Transform(2.0), scale.Transform(bar.IsOverrideOrdinal, 0, bar.Points[0].X));
        }
    }
}
