using System;
using System.Xml;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data;

namespace DravoVanSoftware.SportTracks.Device.GarminAPI.Xml
{
    /// <summary>
    /// Appends timed positions to an activity's GPS route and keeps route times non-decreasing.
    /// </summary>
    class TrackUtil
    {
        /// <summary>
        /// In some TCX files, positions and time are separated (as well as distance points).
        /// </summary>
        /// <param name="activity"></param>
        /// <param name="time"></param>
        /// <param name="timeSpecified"></param>
        /// <param name="elevationMeters"></param>
        /// <param name="elevationSpecified"></param>
        /// <param name="latitude"></param>
        /// <param name="longitude"></param>
        /// <returns></returns>
        internal static DateTime AddActivityPoint(IActivity activity, DateTime time, bool timeSpecified,
                                                  double elevationMeters, bool elevationSpecified,
                                                  double latitude, double longitude)
        {
            // A point without a time takes the time of the last route entry. On an empty route it
            // takes DateTime.MinValue, which the later check reads as an untimed start.
            if (!timeSpecified)
            {
                if (activity.GPSRoute != null && activity.GPSRoute.Count > 0)
                    time = activity.GPSRoute.EntryDateTime(activity.GPSRoute[activity.GPSRoute.Count - 1]);
                else
                    time = DateTime.MinValue;
            }
            else
            {
                // A time of unspecified kind is taken as local and converted to UTC. For example,
                // 10:00 in a UTC+2 zone becomes 08:00 UTC.
                if (time.Kind == DateTimeKind.Unspecified)
                    time = DateTime.SpecifyKind(time, DateTimeKind.Local).ToUniversalTime();

                //if the time data doesn't correspond to the time entries 
                //(sometimes position and distance points are separate) then
                //tweek the current entries.
                if (activity.GPSRoute != null && activity.GPSRoute.StartTime == DateTime.MinValue)
                {
                    // The route started at MinValue, so its points came without time. All of them
                    // are re-stamped with this first real time.
                    IGPSRoute tmp = new GPSRoute();
                    foreach (ITimeValueEntry<IGPSPoint> entry in activity.GPSRoute)
                        tmp.Add(time, entry.Value);
                    activity.GPSRoute = tmp;
                }
            }

            // NaN marks a point with no elevation.
            float elevation = float.NaN;
            if(elevationSpecified)
                elevation = (float)elevationMeters;

            IGPSPoint pt = new GPSPoint((float)latitude, (float)longitude, elevation);
            // A missing or empty route takes the point unconditionally, whatever its time.
            if (activity.GPSRoute == null || activity.GPSRoute.Count == 0)
            {
                activity.GPSRoute = new GPSRoute();
                activity.GPSRoute.Add(time, pt);
                return time;
                
            }
            // Equal times are accepted. A point earlier than the last entry is dropped, and
            // MinValue is returned to signal that.
            if (time >= activity.GPSRoute.EntryDateTime(activity.GPSRoute[activity.GPSRoute.Count - 1]))
            {
                activity.GPSRoute.Add(time, pt);
                return time;
            }

            return DateTime.MinValue;
        }
  }
}
