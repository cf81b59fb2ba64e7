/*
 * Estimates calories as a fixed factor times the activity's duration in hours times the athlete's
 * weight in pounds. The weight comes from the athlete's last info entry as of the activity start,
 * and the duration comes from the shared activity info cache. A missing athlete or activity, a NaN
 * or zero weight, or a zero duration each yield 0.
 */
using System;
using System.Text;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;

namespace DravoVanSoftware.SportTracks.Algorithm.CalorieCalculation
{
   /// <summary>
   /// Simple plugin for SportTracks to calculate calories expended based on the
   /// default ACSM Stair Stepper CVM method
   /// </summary>
   class StairStep : CalorieCalculationBase, ICalorieCalculationMethod
   {
      public static string Id
      {
         get { return "07503f8e-db27-11db-9705-005056c00008"; }
      }

      #region ICalorieCalculationMethod Members

      public int CalculateCaloriesExpended(IAthlete athlete, IActivity activity, string configurationOptions)
      {
         const double mlPerKgPerKpm = 3.2;//conversion factor from McArdle et al. "Exercise Physiology"

         if (activity == null || athlete == null)
            return 0;

         float weight = athlete.InfoEntries.LastEntryAsOfDate(activity.StartTime).WeightKilograms;
         if (float.IsNaN(weight) || weight == 0)
            return 0;

         ActivityInfo duration = ActivityInfoCache.Instance.GetInfo(activity);

         double weightLbs, hours;
         if (duration.Time.TotalSeconds == 0)
            return 0;
         
         weightLbs = Weight.Convert(weight, Weight.Units.Kilogram, Weight.Units.Pound);
         hours = duration.Time.TotalHours;

         // Example: 80 kg converts to about 176.4 lb, and one hour gives 3.2 × 1 × 176.4 ≈ 564.5,
         // which the int cast truncates to 564.
         return (int)(mlPerKgPerKpm * hours * weightLbs);
      }

      public string ReferenceId
      {
         get { return Id; }
      }

      public string Name
      {
         get { return DravoVanSoftware.SportTracks.Properties.Resources.Algorithm_CalorieCalculation_StairStep; }
      }

      #endregion
   }
}
