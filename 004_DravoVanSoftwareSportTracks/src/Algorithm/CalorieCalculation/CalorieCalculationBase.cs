using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;

namespace DravoVanSoftware.SportTracks.Algorithm.CalorieCalculation
{
    /// <summary>
    /// Common base of the built-in calorie calculation methods. The speed-based methods share the
    /// reading of the athlete's weight and the activity's distance and time.
    /// </summary>
    internal abstract class CalorieCalculationBase
    {
        /// <summary>
        /// The athlete's latest weight on or before the activity's start, the activity's distance
        /// in kilometers and its time in hours. False when any of them is missing or zero.
        /// </summary>
        protected static bool GetWeightDistanceTime(IAthlete athlete, IActivity activity,
            out double weightKilograms, out double kilometers, out double hours)
        {
            weightKilograms = 0;
            kilometers = 0;
            hours = 0;
            if (activity == null || athlete == null)
                return false;
            float weight = athlete.InfoEntries.LastEntryAsOfDate(activity.StartTime).WeightKilograms;
            if (float.IsNaN(weight) || weight == 0)
                return false;
            ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
            if (info.DistanceMeters == 0 || info.Time.TotalSeconds == 0)
                return false;
            weightKilograms = weight;
            kilometers = Length.Convert(info.DistanceMeters, Length.Units.Meter, Length.Units.Kilometer);
            hours = info.Time.TotalHours;
            return true;
        }

        /// <summary>
        /// Energy of an activity from its metabolic equivalent: kcal = MET x kg x hours.
        /// </summary>
        protected static int MetCalories(double met, double weightKilograms, double hours)
        {
            return (int)(met * weightKilograms * hours);
        }
    }
}
