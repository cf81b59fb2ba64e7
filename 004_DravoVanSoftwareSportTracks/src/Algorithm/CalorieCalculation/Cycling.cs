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
            double kg, km, hours;
            if (!GetWeightDistanceTime(athlete, activity, out kg, out km, out hours))
                return 0;
            double speed = km / hours;
            double met;
            if (speed < 16) met = 4;
            else if (speed < 19) met = 6;
            else if (speed < 22.5) met = 8;
            else if (speed < 25.7) met = 10;
            else if (speed < 30.6) met = 12;
            else met = 16;
            return MetCalories(met, kg, hours);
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
