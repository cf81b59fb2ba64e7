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
            return MetCaloriesBySpeed(athlete, activity, new double[] { 4, 6.5, 9 }, new double[] { 6.8, 9, 12.5, 15 });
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
