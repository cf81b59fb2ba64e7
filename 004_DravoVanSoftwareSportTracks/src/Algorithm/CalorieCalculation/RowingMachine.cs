using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.Algorithm.CalorieCalculation
{
	internal class RowingMachine : CalorieCalculationBase, ICalorieCalculationMethod
	{
		#region ICalorieCalculationMethod implementation

		/// <summary>
		/// Unique ID allowing references to the provider and allowing us to find
		/// it again on app restart
		/// </summary>
		public static string Id
		{
			get { return "60bf959c-db27-11db-9705-005056c00008";} // do not change -- permanently identifies this provider
		}

        // use Polar standard calculation (applies for rowing machine - activity "rowing")
        // Metabolism has to be set to 3.4 according to polar standard
		public int CalculateCaloriesExpended(IAthlete athlete, IActivity activity, string configurationOptions)
		{
            if ((activity == null) || (athlete == null))
            {
                return 0;
            }

            float weight = athlete.InfoEntries.LastEntryAsOfDate(activity.StartTime).WeightKilograms;

            // A missing weight (NaN) or a zero weight gives 0 kcal.
            if (float.IsNaN(weight) || weight == 0)
                return 0;

            ActivityInfo summary = ActivityInfoCache.Instance.GetInfo(activity);

            // Only time is checked, because distance plays no part in this formula.
            if (summary.Time.TotalSeconds == 0)
                return 0;

            // weight in lb
            double weightlb = Weight.Convert(weight, Weight.Units.Kilogram, Weight.Units.Pound);

            //elapsed time of activity in hours
            double time = summary.Time.TotalHours;

            double MetabolismCal = 3.4;
            
            // The result is kcal = 3.4 * hours * pounds. Example: 1 h at 70 kg (154.3 lb) gives
            // 524 kcal after truncation.
            return (int)(MetabolismCal * time * weightlb);
            
        }

		public string Name
		{
			get { return Resources.Algorithm_CalorieCalculation_RowingMachine; }
		}

		public string ReferenceId
		{
			get { return Id; }
		}
		#endregion

    }

}
