/*
 * Estimates kayaking calories from the athlete's latest weight entry as of the activity's start
 * and from the activity's average speed, applying a per-pound hourly rate chosen by speed band.
 */
using System;
using System.Text;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;

namespace DravoVanSoftware.SportTracks.Algorithm.CalorieCalculation
{
   class Kayaking : CalorieCalculationBase, ICalorieCalculationMethod
   {
      #region ICalorieCalculation Members
      /// <summary>
      /// Fixed identifier string, which ReferenceId also returns.
      /// </summary>
      public static string Id
      {
         get
         {
            return "768a1484-db26-11db-9705-005056c00008";
         }
      }

      /// <summary>
      /// Calories per hour per pound of body weight, from the average speed in mph:
      /// 
      /// Less than 2.5 mph: 1.4
      /// More than 7 mph : 5.7
      /// Otherwise       : 0.95 * Mph – 1.1
      /// </summary>
      public int CalculateCaloriesExpended(IAthlete athlete, IActivity activity, string configurationOptions)
      {
         // A missing athlete or activity, an unknown or zero weight, and zero distance or zero
         // duration all give 0; the last check also keeps the mph division from dividing by zero.
         if (activity == null || athlete == null) return 0;

         float weightKG = athlete.InfoEntries.LastEntryAsOfDate(activity.StartTime).WeightKilograms;
         if (float.IsNaN(weightKG) || weightKG == 0) return 0;

         ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
         if (info.DistanceMeters == 0 || info.Time.TotalSeconds == 0) return 0;

         double distanceMiles = Length.Convert(info.DistanceMeters, Length.Units.Meter, Length.Units.Mile);

         double weightLBS = Weight.Convert(weightKG, Weight.Units.Kilogram, Weight.Units.Pound);

         double hours = info.Time.TotalHours;

         double mph = distanceMiles / hours;

         double caloriesPerHourPerLB = 0;

         if (mph < 2.5)
         {
            caloriesPerHourPerLB = 1.4;
         }
         else if (mph > 7)
         {
            caloriesPerHourPerLB = 5.7;
         }
         else
         {
            caloriesPerHourPerLB = (0.95 * mph) - 1.1;
         }

         // Example: 10 miles in 2 hours is 5 mph, giving 0.95 * 5 - 1.1 = 3.65; for a 150 lb
         // athlete that is 3.65 * 2 * 150 = 1095, and the int cast truncates any fraction.
         double calcVal = caloriesPerHourPerLB * hours * weightLBS;

         return ((int)calcVal);

      }

      public string Name
      {
         get { return Properties.Resources.Algorithm_CalorieCalculation_Kayaking; }
      }

      public string ReferenceId
      {
         get
         {
            return Id;
         }
      }

      #endregion
   }
}
