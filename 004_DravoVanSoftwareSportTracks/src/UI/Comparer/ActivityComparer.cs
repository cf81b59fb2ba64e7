/*
 * Sorts activities for a list view by one chosen column or by one custom data field, and works as
 * both a generic and a non-generic comparer. Create resolves a column id string against the
 * logbook's custom fields first and then against the names in Columns; IsValidColumn runs the same
 * check without building a comparer. Compare swaps its arguments when the order is descending and
 * computes a key for the column, often read from the shared ActivityInfoCache. It then breaks ties
 * by case-insensitive name, then by hash code, and finally by returning -1. Default sorts by start
 * time with newest first.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Activities;

namespace DravoVanSoftware.SportTracks.UI.Comparer
{
    /// <summary>
    /// Each instance holds one sort key: when customField is set, column is never read. The bAscend
    /// flag applies in both modes.
    /// </summary>
    class ActivityComparer : IComparer<IActivity>, System.Collections.IComparer
    {
        #region Private Members

        /// <summary>
        /// When this is non-null, Compare hands the whole comparison to CustomFieldComparerUtils
        /// and skips the column switch and the hash and -1 tie-breaks.
        /// </summary>
        ICustomDataFieldDefinition customField;
        /// <summary>
        /// Only read when customField is null. The custom-field constructor leaves it at its
        /// default, StartTime (the first member, value 0).
        /// </summary>
        Columns column;
        /// <summary>
        /// When false, Compare swaps x and y before comparing, which reverses the column key and
        /// the name tie-break but not the hash tie-break, since that one reads x and y directly.
        /// </summary>
        bool bAscend;


        #endregion
        #region Types and Enums

        /// <summary>
        /// Create parses these member names with Enum.Parse and IsValidColumn matches them with
        /// ToString, so renaming a member changes which column id strings are accepted. Several
        /// pairs share one comparison, for example MaxGrade and MaxMaxGrade, and pace columns reuse
        /// the speed key with the sign flipped.
        /// </summary>
        public enum Columns
        {
            StartTime,
            DayOfWeek,
            TimeOfDayText,
            Name,
            Notes,
            Location,
            CategoryPath,
            CategoryName,
            TotalDistance,
            TotalTime,
            EndTime,
            StoppedTime,
            Climb,
            Ascend,
            Descend,
            AvgGrade,
            MaxGrade,
            MaxMaxGrade,
            TotalCalories,
            Intensity,
            AvgPace,
            AvgSpeed,
            MaxPace,
            MaxSpeed,
            AvgHR,
            MaxHR,
            MaxMaxHR,
            AvgCadence,
            MaxCadence,
            MaxMaxCadence,
            AvgPower,
            MaxPower,
            MaxMaxPower,
            DataTracks, // Data source
            Weather,
            IntervalRestTime,
            IntervalRestDistance,
            IntervalRestAvgPace,
            IntervalRestAvgSpeed,
            IntervalRestAvgHR,
            IntervalRestAvgCadence,
            IntervalRestAvgPower,
            IntervalActiveTime,
            IntervalActiveDistance,
            IntervalActiveAvgPace,
            IntervalActiveAvgSpeed,
            IntervalActiveAvgHR,
            IntervalActiveAvgCadence,
            IntervalActiveAvgPower
        }

        #endregion

        #region Constructor and creator methods

        /// <summary>
        /// A custom field match takes precedence, so an id that is both a custom field id and an
        /// enum name sorts by the custom field. Enum.Parse is case-sensitive here and also accepts
        /// numeric strings. Any exception raised while resolving, such as Enum.Parse rejecting an
        /// unknown name, is caught, and null is returned, so callers must check the result.
        /// </summary>
        public static ActivityComparer Create(ILogbook logbook, string columnId, bool bAscend)
        // Creates a comparer from a column id string, allows for custom field columns
        {
            try
            {
                ICustomDataFieldDefinition customField = CustomFieldComparerUtils.GetFieldDefinitionForColumnId(logbook, columnId);
                if (customField != null)
                {
                    return new ActivityComparer(customField, bAscend);
                }
                else
                {
                    return new ActivityComparer((Columns)Enum.Parse(typeof(Columns), columnId), bAscend);
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// bAscend false makes Compare swap its arguments, so later start times come first.
        /// </summary>
        public static ActivityComparer Default()
        {
            return new ActivityComparer(Columns.StartTime, false);
        }

        /// <summary>
        /// Enum names must match exactly and case-sensitively. Unlike Create, a numeric string such
        /// as "3" is not accepted here.
        /// </summary>
        public static bool IsValidColumn(ILogbook logbook, string columnId)
        {
            if (CustomFieldComparerUtils.IsCustomFieldColumnId(logbook, columnId))
            {
                return true;
            }

            foreach (Columns col in Enum.GetValues(typeof(Columns)))
            {
                if (columnId.Equals(col.ToString()))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region IComparer<IActivity> Members

        /// <summary>
        /// If either argument is not an IActivity, including null, the pair is reported as equal.
        /// </summary>
        public int Compare(object x, object y)
        {
            if (x is IActivity && y is IActivity)
            {
                return Compare((IActivity)x, (IActivity)y);
            }
            return 0;
        }

        /// <summary>
        /// Outside the custom-field path, this returns 0 only when x and y are the same instance,
        /// because the fallbacks at the end turn every remaining tie into a non-zero result.
        /// </summary>
        public int Compare(IActivity x, IActivity y)
        {
            // IActivity is an interface, so == is a reference comparison here.
            if (x == y)
                return 0;

            IActivity a = x;
            IActivity b = y;
            // Swapping a and b reverses the sign of every key comparison below. This gives
            // descending order without negating each case separately.
            if (!bAscend)
            {
                a = y;
                b = x;
            }

            // Fall back to comparing activity names
            int activityCompare = a.Name.ToLower().CompareTo(b.Name.ToLower());
            // The name comparison already computed above is passed in as the fallback for ties on
            // the custom value.
            if (customField != null)
            {
                // For Custom Data Fields, fall back to name comparison
                return CustomFieldComparerUtils.CompareCustomValues(customField, a, b, activityCompare);
            }

            // These hold the cached info for a and b after any swap, not for x and y. Some cases
            // below call GetInfo again instead of using them.
            ActivityInfo xInfo = ActivityInfoCache.Instance.GetInfo(a);
            ActivityInfo yInfo = ActivityInfoCache.Instance.GetInfo(b);
            switch (column)
            {
                case Columns.StartTime:
                    // The raw StartTime values are compared, without the local-time conversion
                    // that the other time-based columns use.
                    activityCompare = a.StartTime.CompareTo(b.StartTime);
                    break;
                case Columns.DayOfWeek:
                    // Each day is ranked by its distance from the preferred first day of the week,
                    // wrapped into 0..6. For example, with the week starting Monday (1), a Sunday
                    // (0) gives 0-1 = -1, then +7 = 6, so Sunday sorts after Saturday (5) and
                    // Monday gets 0.
                    int xDiff = Activity.LocalTime(a, a.StartTime).DayOfWeek - ActivitiesPlugin.Instance.Application.SystemPreferences.StartOfWeek;
                    if (xDiff < 0) xDiff += 7;
                    int yDiff = Activity.LocalTime(b, b.StartTime).DayOfWeek - ActivitiesPlugin.Instance.Application.SystemPreferences.StartOfWeek;
                    if (yDiff < 0) yDiff += 7;
                    activityCompare = xDiff.CompareTo(yDiff);
                    break;
                case Columns.TimeOfDayText:
                    // Only the local time of day is compared, so the calendar date is ignored. An
                    // activity without a start time ranks as noon.
                    activityCompare = TimeOfDay(a, a.StartTime, a.HasStartTime).CompareTo(TimeOfDay(b, b.StartTime, b.HasStartTime));
                    break;
                case Columns.Name:
                    // This recomputes the same key already held in activityCompare as the name
                    // fallback.
                    activityCompare = a.Name.ToLower().CompareTo(b.Name.ToLower());
                    break;
                case Columns.Notes:
                    activityCompare = a.Notes.ToLower().CompareTo(b.Notes.ToLower());
                    break;
                case Columns.Location:
                    activityCompare = a.Location.ToLower().CompareTo(b.Location.ToLower());
                    break;
                case Columns.CategoryPath:
                    // Compares the category path string case-insensitively, so subcategories are
                    // grouped under their parents.
                    activityCompare = ActivityCategory.CategoryPath(a.Category).ToLower().CompareTo(ActivityCategory.CategoryPath(b.Category).ToLower());
                    break;
                case Columns.CategoryName:
                    activityCompare = ActivityCategory.CategoryName(a.Category).ToLower().CompareTo(ActivityCategory.CategoryName(b.Category).ToLower());
                    break;
                case Columns.TotalDistance:
                    double meters1 = ActivityInfoCache.Instance.GetInfo(a).DistanceMeters;
                    activityCompare = meters1.CompareTo(ActivityInfoCache.Instance.GetInfo(b).DistanceMeters);
                    break;
                case Columns.TotalTime:
                    double seconds1 = ActivityInfoCache.Instance.GetInfo(a).Time.TotalSeconds;
                    activityCompare = seconds1.CompareTo(ActivityInfoCache.Instance.GetInfo(b).Time.TotalSeconds);
                    break;
                // Only the clock time of the local end time is compared, as seconds since
                // midnight, and the date is dropped. For example, 23:30:10 gives 82800+1800+10 =
                // 84610, while 00:05:00 gives 300, so a session that ends just after midnight
                // sorts before one that ends late in the evening.
                case Columns.EndTime:
                    DateTime endTime1 = Activity.LocalTime(a, ActivityInfoCache.Instance.GetInfo(a).EndTime);
                    double ts1 = (endTime1.Hour * 60 * 60) + (endTime1.Minute * 60) + endTime1.Second;
                    DateTime endTime2 = Activity.LocalTime(b, ActivityInfoCache.Instance.GetInfo(b).EndTime);
                    double ts2 = (endTime2.Hour * 60 * 60) + (endTime2.Minute * 60) + endTime2.Second;
                    activityCompare = ts1.CompareTo(ts2);
                    break;
                case Columns.StoppedTime:
                    double stopped1 = ActivityInfoCache.Instance.GetInfo(a).StoppedTime.TotalSeconds;
                    activityCompare = stopped1.CompareTo(ActivityInfoCache.Instance.GetInfo(b).StoppedTime.TotalSeconds);
                    break;
                case Columns.Climb:
                    // Climb is net elevation (ascent minus descent) measured with the currently
                    // selected climb zone, so it can be negative, and the order can change when
                    // that display option changes.
                    IZoneCategory selectedZoneClimb = ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedClimbZone;
                    double climb1 = xInfo.TotalAscendingMeters(selectedZoneClimb) - xInfo.TotalDescendingMeters(selectedZoneClimb);
                    double climb2 = yInfo.TotalAscendingMeters(selectedZoneClimb) - yInfo.TotalDescendingMeters(selectedZoneClimb);
                    activityCompare = climb1.CompareTo(climb2);
                    break;
                case Columns.Ascend:
                    IZoneCategory selectedZoneAscend = ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedClimbZone;
                    double ascend1 = xInfo.TotalAscendingMeters(selectedZoneAscend);
                    activityCompare = ascend1.CompareTo(yInfo.TotalAscendingMeters(selectedZoneAscend));
                    break;
                case Columns.Descend:
                    IZoneCategory selectedZoneDescend = ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedClimbZone;
                    activityCompare = xInfo.TotalDescendingMeters(selectedZoneDescend).CompareTo(yInfo.TotalDescendingMeters(selectedZoneDescend));
                    break;
                case Columns.AvgGrade:
                    float grade1 = xInfo.AverageGrade;
                    activityCompare = grade1.CompareTo(yInfo.AverageGrade);
                    break;
                case Columns.MaxGrade:
                // Both columns sort by the same per-activity maximum grade.
                case Columns.MaxMaxGrade:
                    float grade2 = xInfo.MaximumGrade;
                    activityCompare = grade2.CompareTo(yInfo.MaximumGrade);
                    break;
                case Columns.TotalCalories:
                    float cal1 = a.TotalCalories;
                    activityCompare = cal1.CompareTo(b.TotalCalories);
                    break;
                case Columns.Intensity:
                    int intensity1 = a.Intensity;
                    activityCompare = intensity1.CompareTo(b.Intensity);
                    break;
                case Columns.AvgPace:
                case Columns.AvgSpeed:
                    // Average speed is distance over total seconds. It stays 0 when the time is
                    // zero, so no division by zero occurs. For example, 10000 m in 2500 s gives
                    // 4.0 m/s and 10000 m in 3000 s gives about 3.33 m/s.
                    double avgSpeed1 = 0;
                    double avgSpeed2 = 0;
                    double seconds3 = xInfo.Time.TotalSeconds;
                    if (seconds3 > 0)
                    {
                        avgSpeed1 = xInfo.DistanceMeters / seconds3;
                    }
                    double seconds4 = yInfo.Time.TotalSeconds;
                    if (seconds4 > 0)
                    {
                        avgSpeed2 = yInfo.DistanceMeters / seconds4;
                    }
                    activityCompare = avgSpeed1.CompareTo(avgSpeed2);
                    if (column == Columns.AvgPace)
                    {
                        // Pace is the inverse of speed, so negating the speed comparison orders by
                        // pace. A zero-time activity has speed 0 and therefore ranks as the
                        // slowest pace.
                        activityCompare = -1 * activityCompare;
                    }
                    break;
                case Columns.MaxPace:
                case Columns.MaxSpeed:
                    // The pace column reuses the fastest speed and flips the sign below, just like
                    // the average pace case.
                    double maxSpeed1 = xInfo.FastestSpeedMetersPerSecond;
                    double maxSpeed2 = yInfo.FastestSpeedMetersPerSecond;
                    activityCompare = maxSpeed1.CompareTo(maxSpeed2);
                    if (column == Columns.MaxPace)
                    {
                        activityCompare = -1 * activityCompare;
                    }
                    break;
                case Columns.AvgHR:
                    float avgHR1 = xInfo.AverageHeartRate;
                    activityCompare = avgHR1.CompareTo(yInfo.AverageHeartRate);
                    break;
                case Columns.MaxHR:
                case Columns.MaxMaxHR:
                    // MaxHR and MaxMaxHR read the same value, and so do the cadence and power
                    // pairs below.
                    float maxHR1 = xInfo.MaximumHeartRate;
                    activityCompare = maxHR1.CompareTo(yInfo.MaximumHeartRate);
                    break;
                case Columns.AvgCadence:
                    float avgCad1 = xInfo.AverageCadence;
                    activityCompare = avgCad1.CompareTo(yInfo.AverageCadence);
                    break;
                case Columns.MaxCadence:
                case Columns.MaxMaxCadence:
                    float maxCad1 = xInfo.MaximumCadence;
                    activityCompare = maxCad1.CompareTo(yInfo.MaximumCadence);
                    break;
                case Columns.AvgPower:
                    float avgPower1 = xInfo.AveragePower;
                    activityCompare = avgPower1.CompareTo(yInfo.AveragePower);
                    break;
                case Columns.MaxPower:
                case Columns.MaxMaxPower:
                    float maxPower1 = xInfo.MaximumPower;
                    activityCompare = maxPower1.CompareTo(yInfo.MaximumPower);
                    break;
                case Columns.DataTracks:
                    // Compares the weighted track-presence scores built by DataTrackBits.
                    activityCompare = DataTrackBits(a).CompareTo(DataTrackBits(b));
                    break;
                case Columns.Weather:
                    float temp1 = 0;
                    float temp2 = 0;
                    // A missing weather object or a NaN temperature counts as 0 °C, so such
                    // activities tie with ones recorded at exactly 0 °C and fall through to the
                    // name tie-break.
                    if (a.Weather != null && !float.IsNaN(a.Weather.TemperatureCelsius))  // One of our time series values that doesn't have valid data points
                    {
                        temp1 = a.Weather.TemperatureCelsius;
                    }

                    if (b.Weather != null && !float.IsNaN(b.Weather.TemperatureCelsius))  // One of our time series values that doesn't have valid data points
                    {
                        temp2 = b.Weather.TemperatureCelsius;
                    }
                    activityCompare = temp1.CompareTo(temp2);
                    break;
                case Columns.IntervalRestTime:
                    // Compares the elapsed TimeSpan summed over the rest laps.
                    activityCompare = xInfo.RestLapsTotalDetail.LapElapsed.CompareTo(yInfo.RestLapsTotalDetail.LapElapsed);
                    break;
                case Columns.IntervalRestDistance:
                    activityCompare = xInfo.RestLapsTotalDetail.LapDistanceMeters.CompareTo(yInfo.RestLapsTotalDetail.LapDistanceMeters);
                    break;
                case Columns.IntervalRestAvgPace:
                case Columns.IntervalRestAvgSpeed:
                    double avgRestSpeed1 = 0;
                    double avgRestSpeed2 = 0;
                    // This follows the same speed-then-negate pattern as AvgPace, but uses only
                    // the totals of the rest laps. Zero elapsed rest time gives speed 0.
                    double seconds5 = xInfo.RestLapsTotalDetail.LapElapsed.TotalSeconds;
                    if (seconds5 > 0)
                    {
                        avgRestSpeed1 = xInfo.RestLapsTotalDetail.LapDistanceMeters / seconds5;
                    }
                    double seconds6 = yInfo.RestLapsTotalDetail.LapElapsed.TotalSeconds;
                    if (seconds6 > 0)
                    {
                        avgRestSpeed2 = yInfo.RestLapsTotalDetail.LapDistanceMeters / seconds6;
                    }
                    activityCompare = avgRestSpeed1.CompareTo(avgRestSpeed2);
                    if (column == Columns.IntervalRestAvgPace)
                    {
                        activityCompare = -1 * activityCompare;
                    }
                    break;
                case Columns.IntervalRestAvgHR:
                        // Compares the average heart rate over the rest-lap totals.
                        float avgRestHR1 = xInfo.RestLapsTotalDetail.AverageHeartRatePerMinute;
                        activityCompare = avgRestHR1.CompareTo(yInfo.RestLapsTotalDetail.AverageHeartRatePerMinute);
                        break;
                case Columns.IntervalRestAvgCadence:
                        float avgRestCadence1 = xInfo.RestLapsTotalDetail.AverageCadencePerMinute;
                        activityCompare = avgRestCadence1.CompareTo(yInfo.RestLapsTotalDetail.AverageCadencePerMinute);
                        break;
                case Columns.IntervalRestAvgPower:
                        float avgRestPower1 = xInfo.RestLapsTotalDetail.AveragePowerWatts;
                        activityCompare = avgRestPower1.CompareTo(yInfo.RestLapsTotalDetail.AveragePowerWatts);
                        break;
                case Columns.IntervalActiveTime:
                    // Compares the elapsed TimeSpan summed over the active laps.
                    activityCompare = xInfo.ActiveLapsTotalDetail.LapElapsed.CompareTo(yInfo.ActiveLapsTotalDetail.LapElapsed);
                    break;
                case Columns.IntervalActiveDistance:
                        float avgActiveDistance1 = xInfo.ActiveLapsTotalDetail.LapDistanceMeters;
                        activityCompare = avgActiveDistance1.CompareTo(yInfo.ActiveLapsTotalDetail.LapDistanceMeters);
                        break;
                case Columns.IntervalActiveAvgPace:
                case Columns.IntervalActiveAvgSpeed:
                    double avgActiveSpeed1 = 0;
                    double avgActiveSpeed2 = 0;
                    // This follows the same speed-then-negate pattern as AvgPace, but uses the
                    // totals of the active laps.
                    double seconds7 = xInfo.ActiveLapsTotalDetail.LapElapsed.TotalSeconds;
                    if (seconds7 > 0)
                    {
                        avgActiveSpeed1 = xInfo.ActiveLapsTotalDetail.LapDistanceMeters / seconds7;
                    }
                    double seconds8 = yInfo.ActiveLapsTotalDetail.LapElapsed.TotalSeconds;
                    if (seconds8 > 0)
                    {
                        avgActiveSpeed2 = yInfo.ActiveLapsTotalDetail.LapDistanceMeters / seconds8;
                    }
                    activityCompare = avgActiveSpeed1.CompareTo(avgActiveSpeed2);
                    if (column == Columns.IntervalActiveAvgPace)
                    {
                        activityCompare = -1 * activityCompare;
                    }
                    break;
                case Columns.IntervalActiveAvgHR:
                        float avgActiveHR1 = xInfo.ActiveLapsTotalDetail.AverageHeartRatePerMinute;
                        // Compares the average heart rate over the active-lap totals.
                        activityCompare = avgActiveHR1.CompareTo(yInfo.ActiveLapsTotalDetail.AverageHeartRatePerMinute);
                        break;
                case Columns.IntervalActiveAvgCadence:
                        float avgActiveCadence1 = xInfo.ActiveLapsTotalDetail.AverageCadencePerMinute;
                        activityCompare = avgActiveCadence1.CompareTo(yInfo.ActiveLapsTotalDetail.AverageCadencePerMinute);
                        break;
                case Columns.IntervalActiveAvgPower:
                        float avgActivePower1 = xInfo.ActiveLapsTotalDetail.AveragePowerWatts;
                        activityCompare = avgActivePower1.CompareTo(yInfo.ActiveLapsTotalDetail.AveragePowerWatts);
                        break;
            }

            // Fall back to comparing activity names
            if (activityCompare == 0)
            {
                // The name is compared again here because the column key has overwritten the name
                // comparison stored at the start.
                activityCompare = a.Name.ToLower().CompareTo(b.Name.ToLower());
            }

            // Fall back to comparing hash code, to give every row a stable order
            if (activityCompare == 0)
            {
                // This uses the unswapped x and y, so this tie-break keeps the same direction
                // whether the order is ascending or descending. Distinct instances can still share
                // a hash code, which falls through to the last step.
                int hash1 = x.GetHashCode();
                activityCompare = hash1.CompareTo(y.GetHashCode());
            }

            // Fall back so earlier selections are on top during grouped sorting.
            if (activityCompare == 0)
            {
                // After this step, two distinct activities never compare as equal on the column
                // path.
                activityCompare = -1;
            }

            return activityCompare;
        }

        #endregion

        /// <summary>
        /// The constructors are private, so instances come only from Create and Default.
        /// </summary>
        private ActivityComparer(Columns column, bool bAscend)
        {
            this.column = column;
            this.bAscend = bAscend;
        }

        private ActivityComparer(ICustomDataFieldDefinition customField, bool bAscend)
        {
            this.customField = customField;
            this.bAscend = bAscend;
        }

        /// <summary>
        /// Converts the start time into the activity's own local time before taking its time of
        /// day.
        /// </summary>
        private DravoVanSoftware.Common.Data.Measurement.Time.TimeOfDay TimeOfDay(IActivity activity, DateTime date, bool bHasStartTime)
        {
            // Defaults to noon when there is no start time
            return (bHasStartTime ?
                    DravoVanSoftware.Common.Data.Measurement.Time.FromDateTime(Activity.LocalTime(activity, date)) :
                    DravoVanSoftware.Common.Data.Measurement.Time.TimeOfDay.Noon);
        }

        // GPS, HR, Cadence, Power
        private int DataTrackBits(IActivity activity)
        {
            // The score weights GPS 16, elevation 8 (counted only when there is no GPS route),
            // heart rate 4, cadence 2 and power 1, which gives a range of 0 to 23. For example,
            // GPS plus heart rate scores 20, which beats elevation, heart rate, cadence and power
            // at 15, so any activity with a GPS route outranks every activity without one.
            int value = 0;
            if (activity.GPSRoute != null && activity.GPSRoute.Count > 0)
            {
                value += 16;
            }
            else if (activity.ElevationMetersTrack != null && activity.ElevationMetersTrack.Count > 0)
            {
                value += 8;
            }

            if (activity.HeartRatePerMinuteTrack != null && activity.HeartRatePerMinuteTrack.Count > 0)
            {
                value += 4;
            }
            if (activity.CadencePerMinuteTrack != null && activity.CadencePerMinuteTrack.Count > 0)
            {
                value += 2;
            }
            if (activity.PowerWattsTrack != null && activity.PowerWattsTrack.Count > 0)
            {
                value += 1;
            }

            return value;
        }
    }
}
