/*
 * Static helpers that translate a split choice into the values the splits display needs: a lap
 * definition, a length in meters, display units, the reference length for speed or pace, and a
 * caption. GetLapsType sizes standard splits through MetersForSplitType, and GetSplitType reverses
 * the mapping by choosing the largest standard split that fits a lap distance. Mile-based choices
 * use miles and metric ones use kilometers, while the custom choices defer to the activity's
 * category settings.
 */
using System;
using System.Text;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.Data
{
    class ActivitySplit
    {
        /// <summary>
        /// Mile-based lengths are converted from miles with Length.Convert and metric ones are
        /// literal meters; CustomTime, CustomDistance and any unlisted value give 0.0.
        /// </summary>
        public static Double MetersForSplitType(SplitTypes type)
        {
            switch (type)
            {
                case SplitTypes.QuarterMile:
                    return Length.Convert(.25, Length.Units.Mile, Length.Units.Meter);
                case SplitTypes.HalfMile:
                    return Length.Convert(.5, Length.Units.Mile, Length.Units.Meter);
                case SplitTypes.Mile:
                    return Length.Convert(1, Length.Units.Mile, Length.Units.Meter);
                case SplitTypes.TwoMile:
                    return Length.Convert(2, Length.Units.Mile, Length.Units.Meter);
                case SplitTypes.FiveMile:
                    return Length.Convert(5, Length.Units.Mile, Length.Units.Meter);
                case SplitTypes.Kilometer:
                    return 1000.0;
                case SplitTypes.TwoKilometer:
                    return 2000.0;
                case SplitTypes.FiveKilometer:
                    return 5000.0;
                case SplitTypes.TenKilometer:
                    return 10000.0;
                default:
                    return 0.0;
            }
        }

        /// <summary>
        /// Each standard distance becomes a regular-distance lap type sized in meters; CustomTime
        /// maps to recorded laps and CustomDistance to custom-distance laps.
        /// </summary>
        public static ActivityLapsType GetLapsType(SplitTypes type)
        {
            switch (type)
            {
                case SplitTypes.QuarterMile:
                case SplitTypes.HalfMile:
                case SplitTypes.Mile:
                case SplitTypes.TwoMile:
                case SplitTypes.FiveMile:
                case SplitTypes.Kilometer:
                case SplitTypes.TwoKilometer:
                case SplitTypes.FiveKilometer:
                case SplitTypes.TenKilometer:
                    return ActivityLapsType.RegularDistanceType(MetersForSplitType(type));
                case SplitTypes.CustomTime:
                    return ActivityLapsType.RecordedLapsType;
                case SplitTypes.CustomDistance:
                    return ActivityLapsType.CustomDistanceType;
                default:
                    return new ActivityLapsType();
            }
        }
        public static SplitTypes GetSplitType(ActivityLapsType type)
        {
            // Recorded and Custom kinds map straight to custom types; any other kind is matched
            // by distance.
            switch (type.Kind)
            {
                case ActivityLapsType.LapKind.Recorded:
                    return SplitTypes.CustomTime;
                case ActivityLapsType.LapKind.Custom:
                    return SplitTypes.CustomDistance;
                default:
                    // The candidates run from longest to shortest, so the first one not exceeding
                    // the lap distance is the largest that fits. For a 1700 m lap, 10000, about
                    // 8047, 5000, about 3219 and 2000 are all too long, and Mile at about 1609 m
                    // is returned before Kilometer is tested.
                    foreach (SplitTypes standardType in new SplitTypes[] {
                        SplitTypes.TenKilometer,
                        SplitTypes.FiveMile,
                        SplitTypes.FiveKilometer,
                        SplitTypes.TwoMile,
                        SplitTypes.TwoKilometer,
                        SplitTypes.Mile,
                        SplitTypes.Kilometer,
                        SplitTypes.HalfMile
                    })
                    {
                        if (MetersForSplitType(standardType) <= type.DistanceMeters)
                        {
                            return standardType;
                        }
                    }
                    // QuarterMile is absent from the list, so any distance under a half mile, zero
                    // included, lands here.
                    return SplitTypes.QuarterMile;
            }
        }

        /// <summary>
        /// For CustomTime, CustomDistance or unlisted values the units come from activity.Category,
        /// so activity and its Category must be non-null in those cases; standard types never touch
        /// activity.
        /// </summary>
        public static Length.Units DistanceUnits(SplitTypes type, IActivity activity)
        {
            switch (type)
            {
                case SplitTypes.QuarterMile:
                case SplitTypes.HalfMile:
                case SplitTypes.Mile:
                case SplitTypes.TwoMile:
                case SplitTypes.FiveMile:
                    return Length.Units.Mile;
                case SplitTypes.Kilometer:
                case SplitTypes.TwoKilometer:
                case SplitTypes.FiveKilometer:
                case SplitTypes.TenKilometer:
                    return Length.Units.Kilometer;
                default:
                    return activity.Category.DistanceUnits;
            }
        }

        /// <summary>
        /// Gives the length that speed or pace is expressed over: one mile or one kilometer for
        /// standard splits; otherwise the category's PaceDistance when speedUnits is Pace, else its
        /// SpeedDistance.
        /// </summary>
        public static Length SpeedLength(Speed.Units speedUnits, SplitTypes type, IActivity activity)
        {
            switch(type)
            {
                case SplitTypes.QuarterMile:
                case SplitTypes.HalfMile:
                case SplitTypes.Mile:
                case SplitTypes.TwoMile:
                case SplitTypes.FiveMile:
                    return new Length(1, Length.Units.Mile);
                case SplitTypes.Kilometer:
                case SplitTypes.TwoKilometer:
                case SplitTypes.FiveKilometer:
                case SplitTypes.TenKilometer:
                    return new Length(1, Length.Units.Kilometer);
                default:
                    return speedUnits == Speed.Units.Pace ? activity.Category.PaceDistance : activity.Category.SpeedDistance;
            }
        }

        /// <summary>
        /// The resource key embeds the enum member name, so SplitTypes.Mile looks up
        /// "UI_Views_Activities_ActivityPage_Splits_SplitBy_Mile_Text"; renaming a member changes
        /// the key it needs.
        /// </summary>
        public static String SplitText(SplitTypes type)
        {
            return Resources.ResourceManager.GetString(
                "UI_Views_Activities_ActivityPage_Splits_SplitBy_" + type.ToString() + "_Text");
        }

        /// <summary>
        /// Member names are part of the resource keys built in SplitText, so each member needs a
        /// matching resource entry.
        /// </summary>
        public enum SplitTypes
        {
            CustomTime,
            CustomDistance,
            QuarterMile,
            HalfMile,
            Mile,
            TwoMile,
            FiveMile,
            Kilometer,
            TwoKilometer,
            FiveKilometer,
            TenKilometer,
        };
    }
}
