/*
 * Builds the colored zone bands that activity charts draw behind their data, from the heart rate,
 * grade, speed, cadence or power zones in use. GetZoneBands picks a zone category for the
 * requested band type and turns each zone into a ZoneBandInfo with axis-ready low and high values,
 * the zone name and a color. The category is the one selected in the application's display
 * options, else the activity category's zones (heart rate and speed only), else the logbook's
 * first category of that kind. Speed bands go through SpeedLength and SpeedAxisValue, so each band
 * matches a speed or pace axis. Band type None, or no category found, yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Activities;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
    /// <summary>
    /// Static helpers that read shared application state through
    /// ActivitiesPlugin.Instance.Application on every call. Nothing is cached, so a changed zone
    /// selection shows on the next call.
    /// </summary>
    public class ActivityCharts
    {
        public enum DetailChartXAxisType
        {
            Time,
            Distance,
            Zone
        }

        public enum SplitsChartXAxisLabelType
        {
            Time,
            DistanceActivity,
            DistanceMile,
            DistanceKilometer
        }

        /// <summary>
        /// GetZoneBands has no case for None, so None returns an empty list rather than failing.
        /// </summary>
        public enum ZoneBandTypes
        {
            None,
            HeartRate,
            HeartRatePercent,
            Grade,
            Speed,
            Cadence,
            Power
        };

        #region Zone colors and bands
        /// <summary>
        /// One chart band: a Low to High range in the units of the chart's axis, a label and a fill
        /// color. The field defaults (NaN bounds, empty color) are always replaced by the
        /// constructor.
        /// </summary>
        public class ZoneBandInfo
        {
            public Color Color = Color.Empty;
            public float Low = float.NaN;
            public float High = float.NaN;
            public string Label = "";

            public ZoneBandInfo(float low, float high, string label, Color color)
            {
                // LoHiZoneColor returns Color.Empty when a zone's color can't be read. This
                // substitution gives every band a drawable color.
                if (color.IsEmpty)
                {
                    // Zone color is not defined.  Default it.
                    color = Color.FromArgb(58, 30, 20);
                }
                Low = low;
                High = high;
                Label = label;
                Color = color;
            }
        }

        /// <summary>
        /// Returns a new list on each call, one band per zone in the chosen category's order.
        /// labelType matters only for Speed, where it picks the distance that speeds and paces are
        /// expressed per. Heart rate, cadence and power bounds are passed through unchanged.
        /// HeartRatePercent converts them and Grade clamps infinite ends.
        /// </summary>
        public static IList<ZoneBandInfo> GetZoneBands(SplitsChartXAxisLabelType labelType, IActivity activity, ZoneBandTypes zoneBandType)
        {
            IList<ZoneBandInfo> Zones = new List<ZoneBandInfo>();
            switch (zoneBandType)
            {
                case ZoneBandTypes.HeartRate:
                    IZoneCategory heartRateZones = SelectedHeartRateZone(activity);
                    if (heartRateZones != null)
                        for (int i = 0; i < heartRateZones.Zones.Count; i++)
                        {
                            INamedLowHighZone zone = heartRateZones.Zones[i];
                            Zones.Add(new ZoneBandInfo(zone.Low, zone.High, zone.Name, LoHiZoneColor(zone)));
                        }
                    break;
                case ZoneBandTypes.HeartRatePercent:
                    IZoneCategory zones = SelectedHeartRateZone(activity);
                    if (zones != null)
                        for (int i = 0; i < zones.Zones.Count; i++)
                        {
                            INamedLowHighZone zone = zones.Zones[i];
                            // Zone bounds are stored as beats per minute. They are converted to
                            // percents with the logbook athlete and the percent type from the
                            // analysis settings. LogbookAthlete is null when there is no logbook.
                            float lo = HeartRate.ToPercent(zone.Low, LogbookAthlete, HeartRatePercentType);
                            float hi = HeartRate.ToPercent(zone.High, LogbookAthlete, HeartRatePercentType);
                            Zones.Add(new ZoneBandInfo(lo, hi, zone.Name, LoHiZoneColor(zone)));
                        }
                    break;
                case ZoneBandTypes.Grade:
                    IZoneCategory climbZones = SelectedClimbZone;
                    if (climbZones != null)
                        for (int i = 0; i < climbZones.Zones.Count; i++)
                        {
                            INamedLowHighZone zone = climbZones.Zones[i];
                            float lo = zone.Low;
                            float hi = zone.High;
                            // The outermost climb zones can be open-ended, and a band needs finite
                            // edges. A zone from negative infinity to -5 becomes -10000 to -5,
                            // wide enough to cover any grade the axis shows.
                            if (float.IsNegativeInfinity(lo))
                                lo = -10000;
                            if (float.IsPositiveInfinity(hi))
                                hi = 10000;
                            Zones.Add(new ZoneBandInfo(lo, hi, zone.Name, LoHiZoneColor(zone)));
                        }
                    break;
                case ZoneBandTypes.Speed:
                    IZoneCategory speedZones = SelectedSpeedZone(activity);
                    if (speedZones != null)
                        for (int i = 0; i < speedZones.Zones.Count; i++)
                        {
                            INamedLowHighZone zone = speedZones.Zones[i];
                            // Both a pace distance and a speed distance are worked out.
                            // SpeedAxisValue uses only the one that matches the activity
                            // category's speed units.
                            float lo = SpeedAxisValue(activity,
                                                      zone.Low,
                                                      SpeedLength(Speed.Units.Pace, activity, labelType),
                                                      SpeedLength(Speed.Units.Speed, activity, labelType));
                            float hi = SpeedAxisValue(activity,
                                                      zone.High,
                                                      SpeedLength(Speed.Units.Pace, activity, labelType),
                                                      SpeedLength(Speed.Units.Speed, activity, labelType));
                            // We swap the low and high values if the sport is Pace based
                            if (lo > hi)
                            {
                                // For example, pace zone bounds of 2 m/s and 4 m/s come back as
                                // values in a 2:1 ratio, with the larger one first, because pace
                                // is the inverse of speed. The swap keeps Low below High.
                                float t = lo;
                                lo = hi;
                                hi = t;
                            }
                            Zones.Add(new ZoneBandInfo(lo, hi, zone.Name, LoHiZoneColor(zone)));
                        }
                    break;
                case ZoneBandTypes.Cadence:
                    IZoneCategory cadenceZones = SelectedCadenceZone;
                    if (cadenceZones != null)
                        for (int i = 0; i < cadenceZones.Zones.Count; i++)
                        {
                            INamedLowHighZone zone = cadenceZones.Zones[i];
                            Zones.Add(new ZoneBandInfo(zone.Low, zone.High, zone.Name, LoHiZoneColor(zone)));
                        }
                    break;
                case ZoneBandTypes.Power:
                    IZoneCategory powerZones = SelectedPowerZone;
                    if (powerZones != null)
                        for (int i = 0; i < powerZones.Zones.Count; i++)
                        {
                            INamedLowHighZone zone = powerZones.Zones[i];
                            Zones.Add(new ZoneBandInfo(zone.Low, zone.High, zone.Name, LoHiZoneColor(zone)));
                        }
                    break;
            }
            return Zones;
        }

        /// <summary>
        /// Any exception while reading the zone's color is swallowed and becomes Color.Empty, which
        /// ZoneBandInfo then replaces with its default color.
        /// </summary>
        private static Color LoHiZoneColor(INamedLowHighZone zone)
        {
            try
            {
                return zone.Color;
            }
            catch { }
            return Color.Empty;
        }

        /// <summary>
        /// Order of precedence: the display option selection, then the activity category's heart
        /// rate zone, then the logbook's first heart rate category. The result is null only if all
        /// three are missing.
        /// </summary>
        private static IZoneCategory SelectedHeartRateZone(IActivity activity)
        {
            IZoneCategory category = ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedHeartRateZone;
            if (category == null && activity != null)
                category = activity.Category.HeartRateZone;
            if (category == null && ActivitiesPlugin.Instance.Application.Logbook != null && ActivitiesPlugin.Instance.Application.Logbook.HeartRateZones.Count > 0)
                category = ActivitiesPlugin.Instance.Application.Logbook.HeartRateZones[0];
            return category;
        }

        /// <summary>
        /// Falls back to PercentMax when there is no application, so the percent conversion always
        /// has a type.
        /// </summary>
        private static HeartRate.PercentTypes HeartRatePercentType
        {
            get
            {
                if (ActivitiesPlugin.Instance.Application != null)
                    return ActivitiesPlugin.Instance.Application.SystemPreferences.AnalysisSettings.HeartRatePercentType;
                return HeartRate.PercentTypes.PercentMax;
            }
        }

        /// <summary>
        /// Null when there is no application or no logbook. The HeartRatePercent case passes it on
        /// to HeartRate.ToPercent as is.
        /// </summary>
        private static IAthlete LogbookAthlete
        {
            get
            {
                if (ActivitiesPlugin.Instance.Application != null && ActivitiesPlugin.Instance.Application.Logbook != null)
                    return ActivitiesPlugin.Instance.Application.Logbook.Athlete;
                return null;
            }
        }

        /// <summary>
        /// Unlike heart rate and speed, grade has no per-activity fallback. Only the display option
        /// selection or the logbook's first climb category is used.
        /// </summary>
        private static IZoneCategory SelectedClimbZone
        {
            get
            {
                IZoneCategory category = ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedClimbZone;
                if (category == null && ActivitiesPlugin.Instance.Application.Logbook != null && ActivitiesPlugin.Instance.Application.Logbook.ClimbZones.Count > 0)
                    category = ActivitiesPlugin.Instance.Application.Logbook.ClimbZones[0];
                return category;
            }
        }

        /// <summary>
        /// Same precedence as SelectedHeartRateZone: display option selection, then the activity
        /// category's speed zone, then the logbook's first speed category.
        /// </summary>
        private static IZoneCategory SelectedSpeedZone(IActivity activity)
        {
            IZoneCategory category = ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedSpeedZone;
            if (category == null && activity != null)
                category = activity.Category.SpeedZone;
            if (category == null && ActivitiesPlugin.Instance.Application.Logbook != null && ActivitiesPlugin.Instance.Application.Logbook.SpeedZones.Count > 0)
                category = ActivitiesPlugin.Instance.Application.Logbook.SpeedZones[0];
            return category;
        }

        /// <summary>
        /// A mile or kilometer label fixes the distance at one unit, whatever speedUnits is.
        /// Otherwise the distance comes from the activity's category, or else from the category
        /// filter in the display options. With neither, it is ActivityCategory.DefaultSpeedLength.
        /// speedUnits only chooses between the category's speed distance and pace distance.
        /// </summary>
        private static Length SpeedLength(Speed.Units speedUnits, IActivity activity, SplitsChartXAxisLabelType labelType)
        {
            switch (labelType)
            {
                case SplitsChartXAxisLabelType.DistanceMile:
                    return new Length(1, Length.Units.Mile);
                case SplitsChartXAxisLabelType.DistanceKilometer:
                    return new Length(1, Length.Units.Kilometer);
                default:
                    if (activity != null)
                    {
                        return (speedUnits == Speed.Units.Speed ? activity.Category.SpeedDistance : activity.Category.PaceDistance);
                    }
                    if (ActivitiesPlugin.Instance.Application != null)
                    {
                        IActivityCategory category = ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter;
                        return (speedUnits == Speed.Units.Speed ? category.SpeedDistance : category.PaceDistance);
                    }
                    return ActivityCategory.DefaultSpeedLength;
            }
        }

        /// <summary>
        /// Convert a speed value in m/s to a value that works on the Speed axis for the given sport and label.  Since the Speed axis
        /// is sometimes pace (min/km or min/mile) and sometimes speed (mph or kph) we need to convert based on the current
        /// sport and label type for the current units.
        /// </summary>
        private static float SpeedAxisValue(IActivity activity, float metersPerSecond, Length paceDistance, Length speedDistance)
        {
            // Without an activity there are no speed units to follow. Every bound becomes 0, so
            // all speed bands collapse to zero width.
            if (activity == null)
                return 0;
            // Speed axis: the result is meters per second scaled to speed distances per hour. The
            // larger the speed distance, the smaller the value.
            if (activity.Category.SpeedUnits == DravoVanSoftware.Common.Data.Measurement.Speed.Units.Speed)
                return (float)(metersPerSecond * 3600 * (double)Length.Convert(1 / (double)speedDistance.Value, Length.Units.Meter, speedDistance.ValueUnits)); //mps * (speedLength/Hour)
            else
            {
                // Pace axis: the result is the meters in the pace distance divided by meters per
                // second, a time per pace distance. A zero or negative speed would divide by zero
                // or give a negative time, so a very large pace stands in for it.
                if (metersPerSecond > 0)
                    return (float)((1 / (double)Length.Convert(1 / (double)paceDistance.Value, Length.Units.Meter, paceDistance.ValueUnits)) / metersPerSecond); //1 / (paceLength/Hour) / mps
                else
                    return 10000000; // heres a big time per unit distance
            }
        }

        /// <summary>
        /// Cadence uses only the display option selection, then the logbook's first cadence
        /// category. There is no activity fallback.
        /// </summary>
        private static IZoneCategory SelectedCadenceZone
        {
            get
            {
                IZoneCategory category = ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCadenceZone;
                if (category == null && ActivitiesPlugin.Instance.Application.Logbook != null && ActivitiesPlugin.Instance.Application.Logbook.CadenceZones.Count > 0)
                    category = ActivitiesPlugin.Instance.Application.Logbook.CadenceZones[0];
                return category;
            }
        }

        /// <summary>
        /// Power follows the same two-step precedence as cadence: the display option selection,
        /// then the logbook's first power category.
        /// </summary>
        private static IZoneCategory SelectedPowerZone
        {
            get
            {
                IZoneCategory category = ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedPowerZone;
                if (category == null && ActivitiesPlugin.Instance.Application.Logbook != null && ActivitiesPlugin.Instance.Application.Logbook.PowerZones.Count > 0)
                    category = ActivitiesPlugin.Instance.Application.Logbook.PowerZones[0];
                return category;
            }
        }

        #endregion
    }
}
