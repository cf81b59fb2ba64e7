/*
 * Runs the route edit commands one after another on a three-point route held by a stub item, then
 * undoes them last to first. RouteItem serves as both the route item and its route-control item,
 * and counts each route written back to it in RouteSets. The test reads the route through the item
 * because the commands write their results there. Dump turns a route into a string of elapsed
 * seconds and positions, so the route after undo can be compared with the one at the start.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping.PointerModes.EditCommands;
using Xunit;

namespace DravoVanSoftware.Tests.Maps
{
    public class RouteEditCommandTests
    {
        private class RouteItem : IGPSRouteItem, IRouteControlItem
        {
            public IGPSRoute Route;
            public int RouteSets;
            public string ReferenceId { get { return "r1"; } }
            public IItemMetadata Metadata { get { return null; } }
            public IGPSRoute GPSRoute { get { return Route; } set { Route = value; RouteSets++; } }
            public IGPSRouteItem Item { get { return this; } }
            public bool DisplayRoute { get { return true; } }
            public MapIcon Icon { get { return null; } }
            public int LineWidth { get { return 2; } }
            public Color LineColor { get { return Color.Red; } }
        }

        private static readonly DateTime Start = new DateTime(2024, 5, 1, 8, 0, 0, DateTimeKind.Utc);

        private static IGPSPoint P(double lat, double lon)
        {
            return new GPSPoint((float)lat, (float)lon, 0);
        }

        private static string Dump(IGPSRoute route)
        {
            List<string> parts = new List<string>();
            for (int i = 0; i < route.Count; i++)
                parts.Add(route[i].ElapsedSeconds + ":" + route[i].Value.LatitudeDegrees.ToString("0.0000") + "," + route[i].Value.LongitudeDegrees.ToString("0.0000"));
            return string.Join(" ", parts);
        }

        /// <summary>
        /// Insert, move, delete and extend at both ends change the route as asked and write it back
        /// to the item; undoing them in reverse order gives the route made at the start.
        /// </summary>
        [Fact]
        public void EditsApplyAndUndoInReverseOrder()
        {
            GPSRoute route = new GPSRoute();
            route.Add(Start, P(47.6000, -122.3000));
            route.Add(Start.AddSeconds(60), P(47.6010, -122.3000));
            route.Add(Start.AddSeconds(120), P(47.6020, -122.3000));
            RouteItem item = new RouteItem { Route = route };
            TestRouteControl control = new TestRouteControl { Items = new IRouteControlItem[] { item } };
            string original = Dump(route);

            List<IEditCommand> done = new List<IEditCommand>();
            Action<IEditCommand> run = delegate(IEditCommand c) { c.Do(); done.Add(c); };

            // Points sit at 0, 60 and 120 s; inserting at index 1 with time 30 s gives 0, 30, 60
            // and 120.
            run(new InsertPointCommand(control, item, 100, 1, Start.AddSeconds(30), P(47.6005, -122.3010)));
            Assert.Equal(4, route.Count);
            Assert.Equal(30u, route[1].ElapsedSeconds);
            Assert.Equal(-122.3010f, route[1].Value.LongitudeDegrees);

            // Index 2 is now the 60 s point: moving it changes its position and leaves its time.
            run(new MovePointsCommand(control, item, new Dictionary<int, IGPSPoint> { { 2, P(47.6011, -122.2990) } }, new List<IRouteControlSelection>()));
            Assert.Equal(-122.2990f, route[2].Value.LongitudeDegrees);
            Assert.Equal(60u, route[2].ElapsedSeconds);

            // The range 3..3 removes only the last point, the one at 120 s, leaving the moved
            // point at the end.
            run(new DeletePointsCommand(control, new Dictionary<IRouteControlItem, IList<IValueRange<int>>> {
                { item, new IValueRange<int>[] { new ValueRange<int>(3, 3) } } }));
            Assert.Equal(3, item.GPSRoute.Count);
            Assert.Equal(47.6011f, item.GPSRoute[item.GPSRoute.Count - 1].Value.LatitudeDegrees);

            // 111 m north of the end at 2 m/s: about 56 s later
            run(new ExtendAtEndCommand(control, item, new IGPSPoint[] { P(47.6021, -122.2990) }, true, 2));
            // Reads the route back from the item, where the command writes its result.
            IGPSRoute extended = item.GPSRoute;
            Assert.Equal(4, extended.Count);
            // 0.001 degrees of latitude is about 111 m, which takes about 56 s at 2 m/s; the range
            // allows for rounding of the distance.
            Assert.InRange((long)extended[3].ElapsedSeconds - extended[2].ElapsedSeconds, 50, 62);

            // Both new points come before the route start and lie 0.001 degrees (about 111 m)
            // apart, so the start time moves earlier.
            run(new ExtendAtStartCommand(control, item, new IGPSPoint[] { P(47.5980, -122.3000), P(47.5990, -122.3000) }, true, 2));
            extended = item.GPSRoute;
            Assert.Equal(6, extended.Count);
            Assert.Equal(47.5980f, extended[0].Value.LatitudeDegrees);
            Assert.Equal(47.5990f, extended[1].Value.LatitudeDegrees);
            Assert.True(extended.StartTime < Start);

            // Undoing last to first must rebuild the exact starting points and times, including
            // the start time that the start extension moved.
            for (int i = done.Count - 1; i >= 0; i--)
                done[i].Undo();
            Assert.Equal(original, Dump(item.GPSRoute));
            Assert.Equal(Start, item.GPSRoute.StartTime);
        }
    }
}
