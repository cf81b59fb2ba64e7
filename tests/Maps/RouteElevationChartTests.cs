/*
 * Tests the route elevation chart on routes built in a fresh logbook. The chart provider found by
 * its id must map each point's travelled distance to its elevation. A RouteDetailChart bound to a
 * two-point route must show no selected span when the selection is NaN, and a zero-width span when
 * a single distance is selected. The routes plugin is given the application instance before any
 * chart reads the route.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks;
using DravoVanSoftware.SportTracks.Plugin.Routes;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using DravoVanSoftware.Tests.ImportExport;
using Xunit;

namespace DravoVanSoftware.Tests.Maps
{
    /// <summary>
    /// The elevation chart of a route's summary page places each point's elevation at the
    /// distance travelled to that point.
    /// </summary>
    [Collection("Application instance")]
    public class RouteElevationChartTests
    {
        [Fact]
        public void EachElevationSitsAtTheDistanceOfItsPoint()
        {
            ImportFixture fixture = new ImportFixture();
            RoutesPlugin.Instance.Application = (IApplication)Application.Instance;
            DateTime start = new DateTime(2024, 5, 1, 8, 0, 0, DateTimeKind.Utc);
            GPSRoute track = new GPSRoute();
            track.Add(start, new GPSPoint(40.000f, -105f, 400));
            track.Add(start.AddSeconds(60), new GPSPoint(40.001f, -105f, 402));
            track.Add(start.AddSeconds(120), new GPSPoint(40.002f, -105f, 405));
            IRoute route = fixture.Logbook.Routes.Add();
            route.GPSRoute = track;

            // Looks up the provider by its fixed id; Single throws if no provider, or more than
            // one, has that id. Values maps distance in metres to elevation.
            IDictionary<double, float> values = RouteDetailChart.AllChartProviders.Single(p => p.Id == "65dcc4da-95e3-490f-b2a2-1ba0c2afa7f8").GetDataByDistanceMeters(route)[0].Values;

            // Sorting by distance must give the elevations in track order: 400, 402 and 405 m.
            Assert.Equal(new float[] { 400, 402, 405 }, values.OrderBy(v => v.Key).Select(v => v.Value).ToArray());
            // The farthest key must equal the track's total distance to one decimal place.
            Assert.Equal(track.TotalDistanceMeters, values.Keys.Max(), 1);
        }

        /// <summary>The elevation chart of a route of two points 111 m apart.</summary>
        private static RouteDetailChart ChartOfATwoPointRoute()
        {
            ImportFixture fixture = new ImportFixture();
            RoutesPlugin.Instance.Application = (IApplication)Application.Instance;
            DateTime start = new DateTime(2024, 5, 1, 8, 0, 0, DateTimeKind.Utc);
            GPSRoute track = new GPSRoute();
            track.Add(start, new GPSPoint(40.000f, -105f, 400));
            track.Add(start.AddSeconds(60), new GPSPoint(40.001f, -105f, 402));
            IRoute route = fixture.Logbook.Routes.Add();
            route.GPSRoute = track;

            RouteDetailChart chart = new RouteDetailChart();
            chart.Route = route;
            return chart;
        }

        [Fact]
        public void ChartOfARouteWithNothingSelectedShowsNoSelectedSpan()
        {
            RouteDetailChart chart = ChartOfATwoPointRoute();
            // NaN at both ends stands for no selection.
            chart.SetSelectedDistanceMeters(float.NaN, float.NaN);

            Assert.NotEmpty(chart.GraphPane.CurveList);
            foreach (ZedGraph.CurveItem curve in chart.GraphPane.CurveList)
                Assert.Empty(curve.Selection().RangeSelection);
        }

        [Fact]
        public void OnePointSelectedShowsNoChangeAsItsSpan()
        {
            RouteDetailChart chart = ChartOfATwoPointRoute();
            // 50 m lies between the two points, which are about 111 m apart. Equal bounds make a
            // span of zero width, whose label must not contain NaN.
            chart.SetSelectedDistanceMeters(50, 50);

            ZedGraph.CurveItem curve = chart.GraphPane.CurveList[0];
            Assert.Equal(curve.Selection().RangeSelection[0].Min, curve.Selection().RangeSelection[0].Max);
            Assert.DoesNotContain("NaN", curve.CalculateSpanLabel(chart.GraphPane));
        }
    }
}
