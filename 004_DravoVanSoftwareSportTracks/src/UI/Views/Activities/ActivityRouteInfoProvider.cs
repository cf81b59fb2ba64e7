/*
 * Builds the text lines a map shows beside a point on a GPS route, such as distance, elapsed time,
 * elevation, pace or speed, heart rate, cadence and power. GetInfoLines turns each requested
 * property id into one line by calling a matching text method. Most of those methods work only
 * when the route passed in is the same object as the assigned activity's GPS route. They then read
 * a track from the shared ActivityInfoCache at the point's absolute time. That time is first moved
 * by MovingTime to the start of any pause it falls inside.
 */
namespace DravoVanSoftware.SportTracks.UI.Views.Activities
{
    using GPS = DravoVanSoftware.Common.Data.GPS;
    using Common.Data;
    using Common.Data.Fitness;
    using Common.Data.Measurement;
    using System;
    using System.Collections.Generic;
    using Common.Visuals;
    using Common.Visuals.Fitness.GPS;
    using Common.Visuals.Util;
    using Plugin.Activities;
    using Util;

    /// <summary>
    /// Data lines need the activity set through Activity beforehand; without it only the
    /// time-of-day and location lines have content.
    /// </summary>
    internal class ActivityRouteInfoProvider : Common.Visuals.GPS.MapControlLayer.GPSRoutes.IInfoTextProvider
    {
        #region Members
        /// <summary>
        /// Stays null until the Activity setter runs, and every activity-based text method checks
        /// for null before use.
        /// </summary>
        private IActivity activity;
        #endregion
        public ActivityRouteInfoProvider() { }

        #region Properties
        public IActivity Activity
        {
            set { activity = value; }
        }
        #endregion

        #region IInfoTextProvider
        /// <summary>
        /// Nothing is kept per route, so a route change needs no work; every GetInfoLines call
        /// reads the cache again.
        /// </summary>
        public void RouteChanged(GPS.IGPSRoute route) { }

        /// <summary>
        /// Returns one entry per recognized property id, in the order given; an entry is an empty
        /// string when its data is missing.
        /// </summary>
        public IList<String> GetInfoLines(IMapDrawContext drawContext,
            String[] propertyIds, GPS.IGPSRoute route, ITimeValueEntry<GPS.IGPSPoint> from,
            ITimeValueEntry<GPS.IGPSPoint> location, ITimeValueEntry<GPS.IGPSPoint> to)
        {
            // With no ids requested, distance alone is shown as a single line.
            if (propertyIds.Length == 0)
            {
                return new String[] { DistanceText(drawContext, route, from, location) };
            }

            IList<String> lines = new List<String>();
            foreach (String propertyId in propertyIds)
            {
                // Unrecognized ids fall through the switch and add nothing, so the result can be
                // shorter than propertyIds.
                switch (propertyId)
                {
                    case "Distance":
                        lines.Add(DistanceText(drawContext, route, from, location));
                        break;

                    case "TimeElapsed":
                        lines.Add(TimeElapsedText(drawContext, route, from, location));
                        break;

                    case "Elevation":
                        lines.Add(ElevationText(drawContext, route, from, location));
                        break;

                    case "Time":
                        lines.Add(TimeAtText(drawContext, route, location));
                        break;

                    case "Location":
                        // Uses only the point's coordinates, so this line appears even when no
                        // activity is set or the route belongs to another activity.
                        lines.Add(LocationText(drawContext, location.Value));
                        break;

                    case "PaceOrSpeed":
                        lines.Add(PaceOrSpeedText(drawContext, route, from, location));
                        break;

                    case "HeartRate":
                        lines.Add(HeartRateText(drawContext, route, from, location));
                        break;

                    case "Cadence":
                        lines.Add(CadenceText(drawContext, route, from, location));
                        break;

                    case "Power":
                        lines.Add(PowerText(drawContext, route, from, location));
                        break;
                }
            }
            return lines;
        }
        #endregion

        #region Implementation
        protected string DistanceText(IMapDrawContext drawContext, GPS.IGPSRoute route,
            ITimeValueEntry<GPS.IGPSPoint> from, ITimeValueEntry<GPS.IGPSPoint> location)
        {
            Length.Units units = drawContext.DistanceUnits;
            // The number format is built from the units' default precision; a precision of 2 gives
            // "N2u", which Length.ToString then applies.
            String format = "N" + Length.DefaultDecimalPrecision(units).ToString() + "u";

            // The == on the interface compares references, so a route that only has the same
            // points as the activity's route still yields an empty line.
            if (activity != null && activity.GPSRoute == route && activity.GPSRoute.Count > 0)
            {
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                INumericTimeDataSeries movingMetersTrack = info.MovingDistanceMetersTrack;
                if (movingMetersTrack != null && movingMetersTrack.Count > 0)
                {
                    // The point's absolute time is the route start plus its elapsed seconds, moved
                    // back to a pause start if needed so it matches the moving-distance track.
                    ITimeValueEntry<float> meters = movingMetersTrack.GetInterpolatedValue(
                        MovingTime(info, route.StartTime.AddSeconds(location.ElapsedSeconds)));
                    if (meters != null && !float.IsNaN(meters.Value))
                    {
                        // The interpolated value is in meters and is converted into the map's
                        // distance units before formatting.
                        return Length.ToString(Length.Convert((double)meters.Value, Length.Units.Meter, units), units, format);
                    }
                }
            }
            return "";
        }

        protected string TimeElapsedText(IMapDrawContext drawContext, GPS.IGPSRoute route,
            ITimeValueEntry<GPS.IGPSPoint> from, ITimeValueEntry<GPS.IGPSPoint> location)
        {
            if (activity != null && activity.GPSRoute == route && activity.GPSRoute.Count > 0)
            {
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                INumericTimeDataSeries movingMetersTrack = info.MovingDistanceMetersTrack;
                if (movingMetersTrack != null && movingMetersTrack.Count > 0)
                {
                    // Counts from the moving-distance track's start to the point's time, with the
                    // non-moving ranges passed in so paused time is handled. The track has to
                    // exist and be non-empty even though only its start time is read here.
                    TimeSpan span = Common.Data.Algorithm.DateTimeRangeSeries.TimeNotPaused(
                        movingMetersTrack.StartTime,
                        route.StartTime.AddSeconds(location.ElapsedSeconds),
                        info.NonMovingTimes);
                    return DravoVanSoftware.Common.Data.Measurement.Time.ToString(span);
                }
            }
            return "";
        }

        protected string LocationText(IMapDrawContext drawContext, GPS.IGPSPoint gpsPoint)
        {
            return TextUtils.ToString(gpsPoint, drawContext.GPSLocationUnits);
        }

        protected string TimeAtText(IMapDrawContext drawContext, GPS.IGPSRoute route, ITimeValueEntry<GPS.IGPSPoint> location)
        {
            // An empty route has no usable start time, so the line is left blank.
            if (route.Count > 0)
            {
                DateTime start = route.StartTime;
                DateTime time = start.AddSeconds(location.ElapsedSeconds);
                // Adds the point's elapsed seconds to the route start, then shows the result as a
                // long time string in the machine's local time zone.
                return time.ToLocalTime().ToLongTimeString();
            }
            return "";
        }

        protected string ElevationText(IMapDrawContext drawContext, GPS.IGPSRoute route,
            ITimeValueEntry<GPS.IGPSPoint> from, ITimeValueEntry<GPS.IGPSPoint> location)
        {
            if (activity != null && activity.GPSRoute == route && activity.GPSRoute.Count > 0)
            {
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                INumericTimeDataSeries elevation = info.SmoothedElevationTrack;
                if (elevation != null && elevation.Count > 0)
                {
                    ITimeValueEntry<float> meters = elevation.GetInterpolatedValue(
                        MovingTime(info, route.StartTime.AddSeconds(location.ElapsedSeconds)));
                    if (meters != null && !float.IsNaN(meters.Value))
                    {
                        Length.Convert(meters.Value, Length.Units.Meter, drawContext.ElevationUnits);
                        // Elevation uses the smoothed track and the map's elevation units, and it
                        // is formatted with "N0U".
                        return Length.ToString(Length.Convert(meters.Value, Length.Units.Meter, drawContext.ElevationUnits),
                            drawContext.ElevationUnits, "N0U");
                    }
                }
            }
            return "";
        }

        protected string PaceOrSpeedText(IMapDrawContext drawContext, GPS.IGPSRoute route,
            ITimeValueEntry<GPS.IGPSPoint> from, ITimeValueEntry<GPS.IGPSPoint> location)
        {
            if (activity != null && activity.GPSRoute == route && activity.GPSRoute.Count > 0)
            {
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                INumericTimeDataSeries speed = info.SmoothedSpeedTrack;
                if (speed != null && speed.Count > 0)
                {
                    ITimeValueEntry<float> mps = speed.GetInterpolatedValue(
                        MovingTime(info, route.StartTime.AddSeconds(location.ElapsedSeconds)));
                    if (mps != null && !float.IsNaN(mps.Value))
                    {
                        // The units come from the activity's category, not from the map context.
                        // The value goes to TextUtils.ToSpeedText with a one-second span and a
                        // one-unit length.
                        Speed.Units speedUnits = activity.Category.SpeedUnits;
                        Length.Units distanceUnits = activity.Category.DistanceUnits;
                        return TextUtils.ToSpeedText(mps.Value, TimeSpan.FromSeconds(1), speedUnits, new Length(1, distanceUnits));
                    }
                }
            }
            return "";
        }

        protected string HeartRateText(IMapDrawContext drawContext, GPS.IGPSRoute route,
            ITimeValueEntry<GPS.IGPSPoint> from, ITimeValueEntry<GPS.IGPSPoint> location)
        {
            if (activity != null && activity.GPSRoute == route && activity.GPSRoute.Count > 0)
            {
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                INumericTimeDataSeries hr = info.SmoothedHeartRateTrack;
                if (hr != null && hr.Count > 0)
                {
                    ITimeValueEntry<float> bpm = hr.GetInterpolatedValue(
                        MovingTime(info, route.StartTime.AddSeconds(location.ElapsedSeconds)));
                    if (bpm != null && !float.IsNaN(bpm.Value))
                    {
                        // Goes to the float overload, which adds the athlete and percent-type
                        // settings.
                        return HeartRateText(bpm.Value);
                    }
                }
            }
            return "";
        }

        protected string CadenceText(IMapDrawContext drawContext, GPS.IGPSRoute route,
            ITimeValueEntry<GPS.IGPSPoint> from, ITimeValueEntry<GPS.IGPSPoint> location)
        {
            if (activity != null && activity.GPSRoute == route && activity.GPSRoute.Count > 0)
            {
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                INumericTimeDataSeries cadence = info.SmoothedCadenceTrack;
                if (cadence != null && cadence.Count > 0)
                {
                    ITimeValueEntry<float> srcm = cadence.GetInterpolatedValue(
                        MovingTime(info, route.StartTime.AddSeconds(location.ElapsedSeconds)));
                    if (srcm != null && !float.IsNaN(srcm.Value))
                    {
                        // The format string "0." plus one '0' makes "0.0", so a cadence of 87.46
                        // is shown as 87.5, followed by the RPM label.
                        return srcm.Value.ToString("0." + new String('0', 1))
                          + " " + CommonResources.Text.LabelRPM;
                    }
                }
            }
            return "";
        }

        protected string PowerText(IMapDrawContext drawContext, GPS.IGPSRoute route,
            ITimeValueEntry<GPS.IGPSPoint> from, ITimeValueEntry<GPS.IGPSPoint> location)
        {
            if (activity != null && activity.GPSRoute == route && activity.GPSRoute.Count > 0)
            {
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                INumericTimeDataSeries power = info.SmoothedPowerTrack;
                if (power != null && power.Count > 0)
                {
                    ITimeValueEntry<float> watts = power.GetInterpolatedValue(
                        MovingTime(info, route.StartTime.AddSeconds(location.ElapsedSeconds)));
                    if (watts != null && !float.IsNaN(watts.Value))
                    {
                        // Uses the same one-decimal "0.0" format as cadence, followed by the watts
                        // label.
                        return watts.Value.ToString("0." + new String('0', 1))
                          + " " + CommonResources.Text.LabelWatts;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// The loop expects NonMovingTimes in ascending order of lower bound. It stops at the first
        /// range that starts after the time, and it returns a range's start when the time lies
        /// strictly inside that range. With a pause from 10:00:00 to 10:02:00, a time of 10:01:00
        /// gives 10:00:00. A time exactly at either bound, or outside every range, is returned
        /// unchanged.
        /// </summary>
        private DateTime MovingTime(ActivityInfo info, DateTime time)
        {
            IValueRangeSeries<DateTime> nonMoving = info.NonMovingTimes;

            foreach (IValueRange<DateTime> nm in nonMoving)
            {
                if (nm.Lower > time)
                    break;
                if (nm.Lower < time && nm.Upper > time)
                    return nm.Lower;
            }

            return time;
        }

        private String HeartRateText(float heartRate)
        {
            // Gives the same empty result as missing data if a NaN reaches this overload directly.
            if (float.IsNaN(heartRate))
                return "";

            return Data.HeartRatePercent.ToHeartRateText(heartRate,
                LogbookAthlete, HeartRatePercentType, true, true);
        }

        private static Data.HeartRatePercent.PercentTypes HeartRatePercentType
        {
            // Casts the application's preferences to the concrete SystemPreferences class; any
            // other implementation would raise an InvalidCastException here.
            get { return (Data.HeartRatePercent.PercentTypes)((Data.Settings.SystemPreferences)ActivitiesPlugin.Instance.Application.SystemPreferences).AnalysisSettings.HeartRatePercentType; }
        }

        private static IAthlete LogbookAthlete
        {
            get
            {
                // Yields null when no logbook is open, and that null is passed on to the
                // heart-rate formatter.
                return ActivitiesPlugin.Instance.Application.Logbook == null ? null :
                    ActivitiesPlugin.Instance.Application.Logbook.Athlete;
            }
        }
        #endregion
    }
}
