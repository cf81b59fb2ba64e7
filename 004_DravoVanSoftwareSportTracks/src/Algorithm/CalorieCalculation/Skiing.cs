using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.Algorithm.CalorieCalculation
{
    /// <summary>
    /// Cross-country skiing calorie estimate from the athlete's weight and the average speed, by
    /// the metabolic equivalent of each speed band.
    /// </summary>
    internal class Skiing : CalorieCalculationBase, ICalorieCalculationMethod
    {
        public static string Id
        {
            get { return "e71b4c93-0d5f-4a28-b6c7-3f2e8a1d9b03"; } // do not change -- permanently identifies this provider
        }

        /// <summary>
        /// MET by average speed in km/h: below 4: 6.8, below 6.5: 9, below 9: 12.5, otherwise 15.
        /// Example: 8 km in 1 h at 70 kg gives 12.5 x 70 x 1 = 875.
        /// </summary>
        public int CalculateCaloriesExpended(IAthlete athlete, IActivity activity, string configurationOptions)
        {
            double kg, km, hours;
            if (!GetWeightDistanceTime(athlete, activity, out kg, out km, out hours))
                return 0;
            double speed = km / hours;
            double met;
            if (speed < 4) met = 6.8;
            else if (speed < 6.5) met = 9;
            else if (speed < 9) met = 12.5;
            else met = 15;
            return MetCalories(met, kg, hours);
        }

        public string Name
        {
            get { return Resources.Algorithm_CalorieCalculation_Skiing; }
        }

        public string ReferenceId
        {
            get { return Id; }
        }
    }
}
