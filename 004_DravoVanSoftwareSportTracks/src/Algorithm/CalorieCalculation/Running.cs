using System;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.Algorithm.CalorieCalculation
{
	internal class Running : CalorieCalculationBase, ICalorieCalculationMethod
	{
		#region ICalorieCalculationMethod implementation

		/// <summary>
		/// Unique ID allowing references to the provider and allowing us to find
		/// it again on app restart
		/// </summary>
		public static string Id
		{
			get { return "eb285a9a-da4e-11db-9705-005056c00008"; } // do not change -- permanently identifies this provider
		}

        public int CalculateCaloriesExpended(IAthlete athlete, IActivity activity, string configurationOptions)
		{
			if ((activity == null) || (athlete == null))
			{
				return 0;
			}

			float weight = athlete.InfoEntries.LastEntryAsOfDate(activity.StartTime).WeightKilograms;

            // A missing weight (NaN) or a zero weight gives 0 kcal rather than a meaningless
            // result.
            if (float.IsNaN(weight) || weight == 0)
                return 0;

			ActivityInfo summary = ActivityInfoCache.Instance.GetInfo(activity);

            // Zero distance or zero time yields 0 here, which also keeps the speed division below
            // from dividing by zero.
            if ((summary.DistanceMeters == 0) || (summary.Time.TotalSeconds == 0))
                return 0;

             //distance in km
            double distance = Length.Convert(summary.DistanceMeters, Length.Units.Meter, Length.Units.Kilometer);

            // weight in lb
            double weightlb = Weight.Convert(weight, Weight.Units.Kilogram, Weight.Units.Pound);


            //elapsed time of activity in hours
            double time = summary.Time.TotalHours;

            // speed in km / h
            double speed = distance / time;

            double MetabolismCal = 0;

            // The factor is kcal per km per pound, chosen by speed band in km/h. Example: 10 km in
            // 1 h at 70 kg (154.3 lb) gives 0.785 * 10 * 154.3 = 1211 kcal.
            if (speed <= 3)
                MetabolismCal = 0.53;
            else if (speed <= 5)
                MetabolismCal = 0.0503 * Math.Pow(speed, 2) - 0.2921 * speed + 0.9536;
            else if (speed <= 10)
                MetabolismCal = 0.0025 * speed + 0.76;
            else 
                MetabolismCal = 0.79;
            
            // used kCal
            return (int)(MetabolismCal * distance * weightlb);
		
        }

		public string Name
		{
			get { return Resources.Algorithm_CalorieCalculation_Running; }
		}

		public string ReferenceId
		{
			get { return Id; }
		}
		#endregion
	}
}
