using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.Algorithm.CalorieCalculation
{
    /// <summary>
    /// Swimming calorie estimate from the athlete's weight and the average speed, by the metabolic
    /// equivalent of each speed band.
    /// </summary>
    internal class Swimming : CalorieCalculationBase, ICalorieCalculationMethod
    {
        public static string Id
        {
            get { return "5c8e9f21-7b4a-4d36-8e2f-1a9c3b6d5e02"; } // do not change -- permanently identifies this provider
        }

        /// <summary>
        /// MET by average speed in km/h: below 2: 6, below 3: 8.3, below 4: 10, otherwise 11. Example:
        /// 2.5 km in 1 h at 70 kg gives 8.3 x 70 x 1 = 581.
        /// </summary>
        public int CalculateCaloriesExpended(IAthlete athlete, IActivity activity, string configurationOptions)
        {
            return MetCaloriesBySpeed(athlete, activity, new double[] { 2, 3, 4 }, new double[] { 6, 8.3, 10, 11 });
        }

        public string Name
        {
            get { return Resources.Algorithm_CalorieCalculation_Swimming; }
        }

        public string ReferenceId
        {
            get { return Id; }
        }
    }
}
