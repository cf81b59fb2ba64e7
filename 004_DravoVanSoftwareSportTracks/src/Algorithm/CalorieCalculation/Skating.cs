using System;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Data.Algorithm;

namespace DravoVanSoftware.SportTracks.Algorithm.CalorieCalculation
{
    class Skating : CalorieCalculationBase, ICalorieCalculationMethod
    {
        /// <summary>
        /// Setting this ID for your implemenation to define different calorie configuration options
        /// </summary>
        public static string Id
        {
            get { return "6466bd6a-db40-11db-9705-005056c00008"; }
        }

        public int CalculateCaloriesExpended(IAthlete athlete, IActivity activity, string configurationOptions)
        {
            // Missing data gives 0 instead of an error, so callers always get a number.
            if (activity == null || athlete == null)
            {
                return 0;
            }

            float currentWeight = athlete.InfoEntries.LastEntryAsOfDate(activity.StartTime).WeightKilograms;
            if (float.IsNaN(currentWeight) || currentWeight == 0)
            {
                return 0;
            }

            ActivityInfo ai = ActivityInfoCache.Instance.GetInfo(activity);
            // Zero distance or zero time would leave the speed below undefined, so 0 is returned
            // first.
            if (ai.DistanceMeters == 0 || ai.Time.TotalSeconds == 0)
            {
                return 0;
            }

            // The weight is already in kilograms.
            double miles = Length.Convert(ai.DistanceMeters, Length.Units.Meter, Length.Units.Mile);
            double kg = currentWeight;
            double hours = ai.Time.TotalHours;

            // Example: 10 miles in 1 hour at 68.04 kg gives kcalbyWeight ≈ 136.1, and kcalbySpeed
            // ≈ 58.9 + 236.3 = 295.2. The cast drops the fraction, so 295 is returned.
            double metersPerHour = miles / hours;
            double kcalbyWeight = kg * 2.0 * hours;
            double kcalbySpeed = (kg - 47.0) * 2.8 + (metersPerHour - 7.5) * 94.5;

            return (int)(Math.Max(kcalbyWeight, kcalbySpeed)); // use highest number.
        }


        public string Name
        {
            get { return Properties.Resources.Algorithm_CalorieCalculation_Skating; }
        }

        public string ReferenceId
        {
            get { return Id; }
        }
    }
}
