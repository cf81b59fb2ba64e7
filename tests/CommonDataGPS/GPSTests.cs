/*
 * Checks the GPS types: great-circle distance and bearing between points, projecting an end point
 * from a bearing and a distance, interpolating a time-stamped route and building its running
 * distance track, and building, testing and combining latitude/longitude boxes. It also checks how
 * degrees are written as text. Each test builds its own points from plain degrees, so the tests
 * share only the start instant T0.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.GPS;
using Xunit;

namespace DravoVanSoftware.Tests.CommonDataGPS
{
    public class GPSTests
    {
        /// <summary>
        /// Fixed UTC instant; route entries are placed at whole-second offsets from it.
        /// </summary>
        private static readonly DateTime T0 = new DateTime(2020, 5, 1, 10, 0, 0, DateTimeKind.Utc);

        [Fact]
        public void DistanceIsGreatCircleOnTheMeanEarthRadius()
        {
            // A NaN elevation marks the height as unknown, while north carries 500 m.
            GPSPoint a = new GPSPoint(0, 0, float.NaN);
            GPSPoint north = new GPSPoint(1, 0, 500);
            GPSPoint east60 = new GPSPoint(60, 1, float.NaN);

            // One degree of arc on a 6371 km sphere is 6371000 × π / 180 ≈ 111194.9 m, which
            // rounds to 111195. The 500 m height of north does not enter the result, so the
            // distance is measured along the surface.
            Assert.Equal(111195, a.DistanceMetersToPoint(north), 0);
            // The distance must not depend on which point it is measured from.
            Assert.Equal(a.DistanceMetersToPoint(north), north.DistanceMetersToPoint(a));
            // A degree of longitude at 60 degrees north is half as long as at the equator.
            Assert.InRange(new GPSPoint(60, 0, 0).DistanceMetersToPoint(east60), 55590f, 55605f);
        }

        [Fact]
        public void BearingAndEndPointAreInverse()
        {
            GPSPoint start = new GPSPoint(47, 8, float.NaN);
            // Bearings are degrees clockwise from north, so due north gives 0.
            Assert.Equal(0, GPSPoint.CalculateBearing(start, new GPSLocation(48, 8)), 3);
            // Due west comes out as -90 rather than 270, so callers cannot assume a 0 to 360
            // range.
            Assert.Equal(-90, GPSPoint.CalculateBearing(new GPSLocation(0, 1), new GPSLocation(0, 0)), 3);

            // The end point has no elevation, so it is wrapped in a GPSPoint with NaN height to
            // measure it.
            IGPSLocation end = GPSPoint.CalculateEndPoint(start, 135, 2000);
            GPSPoint endPoint = new GPSPoint(end.LatitudeDegrees, end.LongitudeDegrees, float.NaN);

            // Going 2000 m out must land within 1 m of that distance when measured back.
            Assert.InRange(start.DistanceMetersToPoint(endPoint), 1999f, 2001f);
            // With precision 0 the bearing is compared after rounding to whole degrees.
            Assert.Equal(135, GPSPoint.CalculateBearing(start, end), 0);
        }

        [Fact]
        public void RouteInterpolatesPointsAndKeepsTheKnownElevation()
        {
            GPSRoute route = new GPSRoute();
            // The first point's elevation is unknown and the second's is 100 m.
            route.Add(T0, new GPSPoint(10, 20, float.NaN));
            route.Add(T0.AddSeconds(10), new GPSPoint(11, 22, 100));

            IGPSPoint point = route.GetInterpolatedValue(T0.AddSeconds(5)).Value;

            // At 5 s of 10, latitude and longitude are each halfway: 10→11 gives 10.5 and 20→22
            // gives 21.
            Assert.Equal(10.5f, point.LatitudeDegrees);
            Assert.Equal(21f, point.LongitudeDegrees);
            // The unknown first elevation is not blended in; the known 100 m is kept.
            Assert.Equal(100f, point.ElevationMeters);
        }

        [Fact]
        public void RouteDistanceTrackAccumulatesPerPointEvenAtTheSameTime()
        {
            GPSRoute route = new GPSRoute();
            route.Add(T0, new GPSPoint(0, 0, 0));
            // A second point at the same time is kept rather than replacing the first.
            route.Add(T0, new GPSPoint(1, 0, 0));
            route.Add(T0.AddSeconds(60), new GPSPoint(1, 1, 0));

            IDistanceDataTrack track = route.GetDistanceMetersTrack();

            // The track holds one entry per route point, including both points at T0.
            Assert.Equal(3, track.Count);
            Assert.Equal(0f, track[0].Value);
            // The second point is one degree north, so the running distance jumps by 111195 m even
            // though no time passed.
            Assert.Equal(111195, track[1].Value, 0);
            Assert.Equal(route.TotalDistanceMeters, track[2].Value);
            // The last track entry keeps the time of its route point.
            Assert.Equal(T0.AddSeconds(60), track.EntryDateTime(track[2]));
        }

        [Fact]
        public void BoundsCoverThePointsAndCombine()
        {
            // The third point has a NaN latitude and is left out entirely: its longitude of 50
            // does not widen the east edge past 9.
            IGPSBounds bounds = GPSBounds.FromGPSPoints(new List<IGPSPoint> {
                new GPSPoint(47, 9, 0), new GPSPoint(46, 7, 0), new GPSPoint(float.NaN, 50, 0) });
            Assert.Equal(47f, bounds.NorthLatitudeDegrees);
            Assert.Equal(46f, bounds.SouthLatitudeDegrees);
            Assert.Equal(7f, bounds.WestLongitudeDegrees);
            Assert.Equal(9f, bounds.EastLongitudeDegrees);
            // The center longitude is the midpoint of the west and east edges: (7 + 9) / 2 = 8.
            Assert.Equal(8f, bounds.Center.LongitudeDegrees);
            // A point on the north-west corner counts as inside, so the edges are inclusive.
            Assert.True(bounds.Contains(new GPSLocation(47, 7)));
            Assert.False(bounds.Contains(new GPSLocation(45.9f, 8)));
            // An empty point list yields null, not an empty box.
            Assert.Null(GPSBounds.FromGPSPoints(new List<IGPSPoint>()));

            // The two corners are north-west (46.5, 8) and south-east (45, 10).
            IGPSBounds other = new GPSBounds(new GPSLocation(46.5f, 8), new GPSLocation(45, 10));
            IGPSBounds union = bounds.Union(other);
            Assert.True(union.Contains(bounds) && union.Contains(other));
            // The union runs from 47 down to 45, so its latitude span is 2 degrees.
            Assert.Equal(2f, union.LatitudeDegrees);
            IGPSBounds shared = bounds.Intersect(other);
            // Intersection takes the inner edges: north min(47, 46.5), south max(46, 45), west
            // max(7, 8), east min(9, 10).
            Assert.Equal(new[] { 46.5f, 46f, 8f, 9f }, new[] { shared.NorthLatitudeDegrees, shared.SouthLatitudeDegrees, shared.WestLongitudeDegrees, shared.EastLongitudeDegrees });
            // Boxes that do not overlap intersect to null.
            Assert.Null(bounds.Intersect(new GPSBounds(new GPSLocation(10, 0), new GPSLocation(5, 1))));
        }

        [Fact]
        public void DegreesAreWrittenToThePrecisionAsked()
        {
            // With the second argument true the sign is dropped. Precision -2 gives whole degrees,
            // -1 adds minutes and 0 adds seconds. For example, 0.1234° × 60 = 7.404′ gives 07′,
            // and 0.404′ × 60 = 24.24″.
            Assert.Equal("47°", GPSLocation.AbsoluteDegreeToString(-47.1234f, true, -2));
            Assert.Equal("47°07'", GPSLocation.AbsoluteDegreeToString(-47.1234f, true, -1));
            Assert.Equal("47°07'24\"", GPSLocation.AbsoluteDegreeToString(-47.1234f, true, 0));
            // Precision 1 adds tenths of seconds: 24.24 is shown as 24.2.
            Assert.Equal("47°07'24.2\"", GPSLocation.AbsoluteDegreeToString(47.1234f, true, 1));
            // With the second argument false the value stays a signed decimal, with the precision
            // counting decimal places.
            Assert.Equal("-47.12", GPSLocation.AbsoluteDegreeToString(-47.1234f, false, 2));
            // The "+" format writes signed decimals: 3 places each for latitude and longitude.
            Assert.Equal("+47.123, -8.457", new GPSPoint(47.1234f, -8.4567f, 0).ToString("+3"));
            // The "m" format puts N or W in place of the sign. With -1 it yields tenths of
            // seconds; for example 0.4567° gives 27′ and 24.1″.
            Assert.Equal("N 47°07'24.2\", W 8°27'24.1\"", new GPSPoint(47.1234f, -8.4567f, 0).ToString("m-1"));
        }
    }
}
