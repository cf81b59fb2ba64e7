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
        /// Energy of an activity from the metabolic equivalent of its average speed band: kcal =
        /// MET x kg x hours, where mets[i] holds for speeds (km/h) below speedBands[i] and the last
        /// MET above them all. 0 when the weight, distance or time is missing.
        /// </summary>
        protected static int MetCaloriesBySpeed(IAthlete athlete, IActivity activity, double[] speedBands, double[] mets)
        {
            double kg, km, hours;
            if (!GetWeightDistanceTime(athlete, activity, out kg, out km, out hours))
                return 0;
            double speed = km / hours;
            int band = 0;
            while (band < speedBands.Length && speed >= speedBands[band])
                band++;
            return (int)(mets[band] * kg * hours);
        }
    }
}
