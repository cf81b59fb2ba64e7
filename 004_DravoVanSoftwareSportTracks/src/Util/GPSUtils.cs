using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;

namespace DravoVanSoftware.SportTracks.Util
{
   class GPSUtils
   {
      /// <summary>
      /// Starting location of the route. Immutable.
      /// </summary>
      /// <param name="route">An immutable route.</param>
      /// <returns>Route's start location or null, if there is no route.</returns>
      public static IGPSPoint StartLocation(IGPSRouteItem route)
      {
         if (route == null || route.GPSRoute == null || route.GPSRoute.Count == 0)
            return null;

         return route.GPSRoute[0].Value;
      }

      /// <summary>
      /// Drops the timestamps and keeps the points in route order.
      /// </summary>
      public static IList<IGPSPoint> ToList(IEnumerable<ITimeValueEntry<IGPSPoint>> route)
      {
         List<IGPSPoint> locs = new List<IGPSPoint>();
         foreach (ITimeValueEntry<IGPSPoint> val in route)
            locs.Add(val.Value);
         return locs;
      }
      /// <summary>
      /// Point on line segment between from and to by distance.
      /// Adjusts latitude and longitude.
      /// Interpolates the elevation, or uses the one elevation that is known.
      /// </summary>
      /// <param name="from">Segment start.</param>
      /// <param name="to">Segment end.</param>
      /// <param name="fraction">Fraction of the distance between start and end.</param>
      /// <returns>Location based on given fraction of distance.</returns>
      public static IGPSPoint GetPointOnSegment(IGPSPoint from, IGPSPoint to, double fraction)
      {
         double lat = from.LatitudeDegrees + (to.LatitudeDegrees - from.LatitudeDegrees) * fraction;
         double lon = from.LongitudeDegrees + (to.LongitudeDegrees - from.LongitudeDegrees) * fraction;
         // NaN marks an unknown elevation. If both ends are unknown, the result stays NaN.
         float elv = float.NaN;
         if (!float.IsNaN(from.ElevationMeters))
         {
            if (!float.IsNaN(to.ElevationMeters))
            {
               elv = from.ElevationMeters + (float)((to.ElevationMeters - from.ElevationMeters) * fraction);
            }
            else
            {
               elv = from.ElevationMeters;
            }
         }
         else
         {
            // The start elevation is unknown here, so the end's value is used, which may itself be
            // NaN.
            elv = to.ElevationMeters;
         }

         // The points store float coordinates, so the interpolated doubles are narrowed back.
         return new GPSPoint((float)lat, (float)lon, elv);
      }

      /// <summary>
      /// Locate the user along the Route assuming a simple constant pace. Approximates the point's 
      /// Location and Time. There is typically an implied speed between two
      /// timestamped points in the GPS route. Stops and slows are not captured.
      /// </summary>
      /// <param name="route">An immutable route, if non-null.</param>
      /// <param name="actualDistanceMeters">Distance in meters along the route.</param>
      /// <param name="time">Timestamp along the route at same velocity as the route.
      /// If the route is null, this value is MinValue.</param>
      /// <param name="location">Corresponding location in the reference route.
      /// If the point doesn't occur along the route, the location at the start or
      /// end of the route is returned. In either case, find the within the route using
      /// the <paramref name="routeIndex"/> return value.</param>
      /// <param name="routeIndex">The entry index at or just after the located point.
      /// If there is no route, the index is -1.</param>
      public static void LocateActualTime(IGPSRoute route, double actualDistanceMeters,
                                         out DateTime time, out IGPSPoint location, out int routeIndex)
      {
         location = null;
         time = DateTime.MinValue;
         routeIndex = -1;

         double distanceMeters = 0;
         if (route == null || route.Count == 0 || actualDistanceMeters < 0)
            return;

         location = route[0].Value;
         time = route.StartTime;

         for (int index = 1; index < route.Count; index++)
         {
            routeIndex = index;
            location = route[index].Value;
            double segmentDist = location.DistanceMetersToPoint(route[index - 1].Value);
            // A target past the last point runs the loop to the end. It then reports the last
            // point, its time and index Count - 1.
            if (actualDistanceMeters > distanceMeters + segmentDist)
            {
               // the rest of the route doesn't have this much distance...
               distanceMeters += segmentDist;
               time = route.StartTime.AddSeconds(route[index].ElapsedSeconds);
            }
            else if (actualDistanceMeters == distanceMeters + segmentDist)
            {
               // there is an exact point matching the requested distance...
               distanceMeters += segmentDist;
               time = route.StartTime;
               time = time.AddSeconds(route[index].ElapsedSeconds);
               return;
            }
            else
            {
               // the end of the past sample is after the specified distance,
               // so find the point inbetween based on a simple avg. velocity.
               double fraction = 0;
               if (segmentDist > 0)
               {
                  // The fraction of this segment still to cover, e.g. 30 m left on a 120 m segment
                  // gives 0.25. A zero-length segment keeps 0 so there is no division by zero.
                  fraction = (actualDistanceMeters - distanceMeters) / segmentDist;
               }

               IGPSPoint p = GetPointOnSegment(route[index - 1].Value, route[index].Value, fraction);
               if (p == null)
                  break;
               location = p;

               TimeSpan sampleSpan = TimeSpan.FromSeconds((double)(route[index].ElapsedSeconds - route[index - 1].ElapsedSeconds));
               // in the past sample...
               time = route.StartTime;
               // Time is assumed to run in step with distance within the segment. With samples at
               // 10 s and 30 s and fraction 0.25, the result is 15 s after the start.
               time = time.AddSeconds(route[index - 1].ElapsedSeconds + TimeSpan.FromSeconds(sampleSpan.TotalSeconds * fraction).TotalSeconds);
               break;
            }
         }
      }
      /// <summary>
      /// Locate the point most closely matching the specified time and its distance within 
      /// a route. Approximates the point's Location, but distance is accurate.
      /// </summary>
      /// <param name="route">The route, or null if no route is specified.</param>
      /// <param name="actualTime">Time along the route.</param>
      /// <param name="distanceMeters">Distance a point at actual time has travelled along the route
      /// in meters. If the point doesn't occur along the route, the location at the start or
      /// end of the route is returned.</param>
      /// <param name="location">Location at the time along the route. Use the given time to determine values between
      /// intervals along the route. If there is no route (the caller didn't provide one) the return is null.</param>
      /// <param name="routeIndex">The entry index at or just after the requested time.
      /// If there is no route, the index is -1.</param>
      public static void LocationActualDistanceMeters(IGPSRoute route, DateTime actualTime,
         out double distanceMeters, out IGPSPoint location, out int routeIndex)
      {
         location = null;
         distanceMeters = 0;
         routeIndex = -1;

         if (route == null ||
             route.Count == 0 ||
             actualTime < route.StartTime)
            return;

         location = route[0].Value;

         // Any time at or past the last sample clamps to the end of the route and its total
         // distance.
         if (actualTime >= route.StartTime.AddSeconds(route[route.Count - 1].ElapsedSeconds))
         {
            location = route[route.Count - 1].Value;
            distanceMeters = route.TotalDistanceMeters;
            routeIndex = route.Count - 1;
            return;
         }
         // Compared with each entry's ElapsedSeconds, which count from StartTime.
         double seconds = (actualTime - route.StartTime).TotalSeconds;

         for (int index = 1; index < route.Count; index++)
         {
            routeIndex = index;
            location = route[index].Value;
            if (seconds > route[index].ElapsedSeconds)
            {
               // the rest of the route doesn't have this much time...
               distanceMeters += location.DistanceMetersToPoint(route[index - 1].Value);
            }
            else if (seconds == route[index].ElapsedSeconds)
            {
               // there is an exact point matching the requested time...
               distanceMeters += location.DistanceMetersToPoint(route[index - 1].Value);
               return;
            }
            else
            {
               // the end of the past sample is after the specified time,
               // so find the point inbetween based on a simple avg. velocity.
               ITimeValueEntry<IGPSPoint> est = route.GetInterpolatedValue(actualTime);
               if (est == null)
                  break;
               location = est.Value;
               // Adds only the partial leg from the previous point to the interpolated one, so the
               // result is the distance at that moment.
               distanceMeters += location.DistanceMetersToPoint(route[index - 1].Value);
               return;
            }
         }
      }

      /// <summary>
      /// Cumulative distance along the given points.
      /// </summary>
      /// <param name="gpsPoints">The route to compute the distance track on.</param>
      /// <returns>The distance travelled from the first point up to each point, one entry per point.</returns>
      public static IList<double> DistanceMetersTrack(IEnumerable<ITimeValueEntry<IGPSPoint>> gpsPoints)
      {
         IList<double> list = new List<double>();
         if (gpsPoints == null)
            return list;

         double meters = 0;
         IGPSPoint prev = null;
         foreach (ITimeValueEntry<IGPSPoint> entry in gpsPoints)
         {
            // The first entry is distance 0, so the list always has one value per input entry.
            if (prev == null)
               list.Add(0);
            else
            {
               meters += entry.Value.DistanceMetersToPoint(prev);
               list.Add(meters);
            }

            prev = entry.Value;
         }
         return list;
      }

      public static IValueRange<int> EntryIndexesInsideDistanceRange(
         IList<double> distanceMeters, IValueRange<double> rangeMeters)
      {
         // Rounding both bounds and each track value to 0.1 m lets a point a few millimetres off a
         // bound still match, e.g. 999.96 and 1000.0 both compare as 1000.0.
         double lower = Math.Round(rangeMeters.Lower, 1);
         double upper = Math.Round(rangeMeters.Upper, 1);
         // A bound at or below zero counts as met by entry 0, which the loop skips because it
         // starts at 1. With no such bound, -1 marks "not found yet".
         int look = lower <= 0 ? 0 : -1, look2 = upper <= 0 ? 0 : -1;
         for (int index = 1; index < distanceMeters.Count; index++)
         {
            double dis = Math.Round(distanceMeters[index], 1);
            if (look == -1 && dis >= lower)
            {
               look = index;
            }
            if (dis <= upper && look != -1)
            {
               look2 = index;
            }
            // The track is cumulative, so it never decreases. Once a point reaches the upper
            // bound, no later point can fall inside the range.
            if (dis >= upper)
               break;
         }
         // A range whose lower bound lies past the last point leaves look at -1, so the result is
         // null rather than an empty range.
         if (look != -1 && look2 != -1)
         {
            return new ValueRange<int>(look, look2);
         }
         return null; // out of range
      }
      public static int EntryIndexOnOrBeforeDistance(IList<double> distanceMeters, double meters)
      {
         for (int index = 0; index < distanceMeters.Count; index++)
         {
            // The first value past the target gives the previous index, and -1 if even entry 0 is
            // past it. A target beyond the last value returns the last index.
            if (distanceMeters[index] > meters)
               return index - 1;
            if (distanceMeters[index] == meters)
               return index;
         }
         return distanceMeters.Count - 1;
      }
      public static IValueRange<int> EntryIndexesInsideTimeRange(IGPSRoute route, 
         IValueRange<DateTime> rangeTime)
      {
         // A range that ends before the route starts matches nothing. One that starts after the
         // last point ends with look at -1 and also returns null.
         if (route.Count == 0 ||
             rangeTime.Upper < route.StartTime)
            return null;

         IValueRange<double> secondsRange = new ValueRange<double>(
            (rangeTime.Lower - route.StartTime).TotalSeconds,
            (rangeTime.Upper - route.StartTime).TotalSeconds);

         // Same rule as the distance search, on seconds from the start. A range beginning before
         // the start time counts as starting at entry 0.
         int look = secondsRange.Lower <= 0 ? 0 : -1, look2 = secondsRange.Upper <= 0 ? 0 : -1;
         for (int index = 1; index < route.Count; index++)
         {
            if (look == -1 && route[index].ElapsedSeconds >= secondsRange.Lower)
            {
               look = index;
            }
            if (route[index].ElapsedSeconds <= secondsRange.Upper && look != -1)
            {
               look2 = index;
            }
            if (route[index].ElapsedSeconds >= secondsRange.Upper)
               break;
         }
         if (look != -1 && look2 != -1)
         {
            return new ValueRange<int>(look, look2);
         }
         return null; // out of range
      }
   }
}
