using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.Algorithm.CalorieCalculation
{
    /// <summary>
    /// Cycling calorie estimate from the athlete's weight and the average speed, by the metabolic
    /// equivalent of each speed band.
    /// </summary>
    internal class Cycling : CalorieCalculationBase, ICalorieCalculationMethod
    {
        public static string Id
        {
            get { return "a3d2bf40-2c61-4f0e-9c1e-4f3b0d7a6c01"; } // do not change -- permanently identifies this provider
        }

        /// <summary>
        /// MET by average speed in km/h: below 16: 4, below 19: 6, below 22.5: 8, below 25.7: 10,
        /// below 30.6: 12, otherwise 16. Example: 25 km in 1 h at 70 kg gives 10 x 70 x 1 = 700.
        /// </summary>
        public int CalculateCaloriesExpended(IAthlete athlete, IActivity activity, string configurationOptions)
        {
            return MetCaloriesBySpeed(athlete, activity, new double[] { 16, 19, 22.5, 25.7, 30.6 }, new double[] { 4, 6, 8, 10, 12, 16 });
        }

        public string Name
        {
            get { return Resources.Algorithm_CalorieCalculation_Cycling; }
        }

        public string ReferenceId
        {
            get { return Id; }
        }
    }
}
