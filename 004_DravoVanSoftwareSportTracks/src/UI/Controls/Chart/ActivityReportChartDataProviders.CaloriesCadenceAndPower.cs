/*
 * Chart data providers for an activity report: each turns a list of activities or activity groups,
 * and for maximum heart rate also heart rate zones, into one series of float values keyed by the
 * item each value belongs to. Most providers follow the same path: walk the input, fill a
 * dictionary through the inherited AddValue or AddHRValue, and wrap it in a single
 * ChartDataSeriesInfo that carries the provider's DataType and DataColor. Per-activity values come
 * from ActivityInfoCache.Instance or from the activity itself, and group values come from
 * GroupedActivities aggregate properties. Energy values are stored in calories and converted to
 * the EnergyUnits setting before they are added. Swimming providers share a base that collects the
 * pool lengths that have a non-zero stroke count.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using ZedGraph;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Data;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
   internal partial class ActivityReportChartDataProviders
   {
      public partial class MaxHR : HeartRateDataProvider, IActivityReportChartDataProvider, IChartDataProvider
      {
         private static Guid id = new Guid("92ef4385-6ff5-4b9d-9068-00c14c38d519");

         /// <summary>
         /// Maximum heart rate provider. The constructor is protected, so a subclass must supply
         /// its own id and say whether values are shown as a percentage; in the code here only
         /// MaxHRPercent does so, passing true.
         /// </summary>
         protected MaxHR(Guid id, bool isPercent, ChartDataSeriesType chartType)
             : base(id, isPercent, chartType)
         {
            DataColor = Color.FromArgb(164, 0, 0);
         }

         public override string Name
         {
            get { return CommonResources.Text.LabelMaxHR; }
         }

         /// <summary>
         /// Adds one value per group, the group's MaximumHeartRate, through AddHRValue, the
         /// heart-rate adder inherited from HeartRateDataProvider, rather than through AddValue.
         /// </summary>
         public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
         {
            IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
            foreach (GroupedActivities group in groups)
            {
               AddHRValue(values, group, group.MaximumHeartRate);
            }
            return new[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
         }

         public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
         {
            IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
            foreach (IActivity activity in activities)
            {
               // Per-activity maximum comes from the shared info cache rather than from the
               // activity itself, so each call here reads whatever the cache holds for that
               // activity.
               AddHRValue(values, activity, ActivityInfoCache.Instance.GetInfo(activity).MaximumHeartRate);
            }
            return new[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
         }

         /// <summary>
         /// For a real zone grouping this takes, for each zone, the highest zone maximum seen
         /// across all activities. Example: zone Z2 has a maximum of 150 in activity A and 162 in
         /// activity B, so Z2 plots 162. A zone with no value in any activity is left off the
         /// series.
         /// </summary>
         public override IList<ChartDataSeriesInfo<INamedLowHighZone>> GetZoneData(IList<IActivity> activities, GroupedActivities.ZoneGroupBy groupBy, IZoneCategory zoneCategory)
         {
            // Grouping by all selected activities, or having no zone category, goes back to the
            // base class's zone data instead of the per-zone maximum below.
            if (groupBy == GroupedActivities.ZoneGroupBy.AllSelectedActivities || zoneCategory == null)
               return base.GetZoneData(activities, groupBy, zoneCategory);
            // Every zone of the category starts at NaN, which marks "no value seen yet" for that
            // zone.
            IDictionary<INamedLowHighZone, double> maxByZone = new Dictionary<INamedLowHighZone, double>();
            foreach (INamedLowHighZone zone in zoneCategory.Zones)
            {
               maxByZone.Add(zone, double.NaN);
            }
            foreach (IActivity activity in activities)
            {
               ZoneCategoryInfo info = GetZoneCategoryInfo(activity, groupBy, zoneCategory);
               // Activities that yield no zone info for this grouping add nothing.
               if (info == null)
                  continue;

               foreach (ZoneInfo zoneInfo in info.Zones)
               {
                  double newMax = zoneInfo.MaximumHeartRate;

                  // Skips zone entries with no heart rate value and zones that are not in the
                  // requested category, so only seeded keys are ever updated.
                  if (double.IsNaN(newMax) || !maxByZone.ContainsKey(zoneInfo.Zone))
                     continue;
                  // The NaN test is needed because any comparison with NaN is false, so without it
                  // the first real value could never replace the seed.
                  if (double.IsNaN(maxByZone[zoneInfo.Zone]) || maxByZone[zoneInfo.Zone] < newMax)
                     maxByZone[zoneInfo.Zone] = newMax;
               }
            }
            IActivityCategory categoryFilter = CategoryFilter;
            IDictionary<INamedLowHighZone, float> values = new Dictionary<INamedLowHighZone, float>();
            foreach (KeyValuePair<INamedLowHighZone, double> pair in maxByZone)
            {
               // Zones that stayed NaN are dropped instead of being plotted as missing values.
               if (!double.IsNaN(pair.Value))
                  AddHRValue(values, pair.Key, (float)pair.Value);
            }
            return new[] { new ChartDataSeriesInfo<INamedLowHighZone>(DataType, DataColor, values) };
         }
      }

      public class MaxHRPercent : MaxHR
      {
         private static Guid id = new Guid("2231bfb0-68ae-4fe3-a2fd-59a4b505091f");

         /// <summary>
         /// Same data as MaxHR, but the base is told to work in percent mode.
         /// </summary>
         public MaxHRPercent(ChartDataSeriesType chartType)
             : base(id, true, chartType)
         {
         }

         public override string Name
         {
            // The display name is the base label with the percent label appended in parentheses,
            // so the two providers can be told apart in menus.
            get { return base.Name + " (" + HeartRatePercentLabel + ")"; }
         }
      }

      /// <summary>
      /// Total energy per activity or per group, shown in the user's chosen energy unit.
      /// </summary>
      public class TotalCalories : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider, IChartDataProvider
      {
         private static Guid id = new Guid("100a42dc-bcaa-43cf-9ba3-c97621b2b4a3");

         public TotalCalories(ChartDataSeriesType chartType)
             : base(id, chartType)
         {
            DataColor = Color.FromArgb(62, 125, 4);
         }

         public override string Name
         {
            // The name joins the generic "total" label with the label of the current energy unit,
            // so it follows changes to EnergyUnits.
            get { return CommonResources.Text.LabelTotal + " " + Energy.Label(EnergyUnits); }
         }

         public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
         {
            IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
            foreach (GroupedActivities group in groups)
            {
               // Totals are kept in calories and converted to EnergyUnits here, then narrowed to
               // float for the chart.
               AddValue(values, group, (float)Energy.Convert(group.TotalCalories, Energy.Units.Calories, EnergyUnits));
            }
            return new[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
         }

         public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
         {
            IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
            foreach (IActivity activity in activities)
            {
               AddValue(values, activity, (float)Energy.Convert(activity.TotalCalories, Energy.Units.Calories, EnergyUnits));
            }
            return new[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
         }
      }

      /// <summary>
      /// Average energy per activity in a group. For a single activity this is that activity's
      /// total.
      /// </summary>
      public class AvgCalories : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider, IChartDataProvider
      {
         private static Guid id = new Guid("d79c54d9-7c05-438e-aef5-0d95a74c306f");

         public AvgCalories(ChartDataSeriesType chartType)
             : base(id, chartType)
         {
            DataColor = Color.FromArgb(62, 125, 4);
         }

         public override string Name
         {
            get
            {
               // Only the Calories unit gets the calories label; any other unit gets the kJ label.
               return EnergyUnits == Energy.Units.Calories ?
                  CommonResources.Text.LabelAvgCalories :
                  CommonResources.Text.LabelAvgEnergyKJ;
            }
         }

         public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
         {
            IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
            foreach (GroupedActivities group in groups)
            {
               // The group total is divided only by the activities that recorded energy, so
               // activities with no calorie value do not pull the average down.
               double totalCalories = group.TotalCalories;
               float nOfActivities = 0;
               foreach (IActivity activity in group.AllContainedItems)
               {
                  if (activity.TotalCalories > 0)
                     nOfActivities++;
               }
               // Example: a group total of 1500 made up of activities with 600, 900 and 0 counts
               // two activities and gives 750. A group where no activity recorded calories yields
               // NaN instead of a division by zero.
               float avgCalories = nOfActivities > 0 ? (float)(totalCalories / nOfActivities) : float.NaN;
               AddValue(values, group, (float)Energy.Convert(avgCalories, Energy.Units.Calories, EnergyUnits));
            }
            return new[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
         }

         public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
         {
            IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
            foreach (IActivity activity in activities)
            {
               // An activity is its own average, so this matches the TotalCalories value for that
               // activity.
               AddValue(values, activity, (float)Energy.Convert(activity.TotalCalories, Energy.Units.Calories, EnergyUnits));
            }
            return new[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
         }
      }

      /// <summary>
      /// Average cadence: a group uses its AverageCadence aggregate, and an activity uses the
      /// cached per-activity average.
      /// </summary>
      public class AvgCadence : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider, IChartDataProvider
      {
         private static Guid id = new Guid("6fbcf719-6e92-458c-bd6c-1fa6fafb382c");

         public AvgCadence(ChartDataSeriesType chartType)
             : base(id, chartType)
         {
            DataColor = Color.FromArgb(78, 154, 6);
         }

         public override string Name
         {
            get { return CommonResources.Text.LabelAvgCadence; }
         }

         public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
         {
            IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
            foreach (GroupedActivities group in groups)
            {
               AddValue(values, group, group.AverageCadence);
            }
            return new[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
         }

         public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
         {
            IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
            foreach (IActivity activity in activities)
            {
               AddValue(values, activity, ActivityInfoCache.Instance.GetInfo(activity).AverageCadence);
            }
            return new[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
         }
      }

      /// <summary>
      /// Highest average cadence. For a group this uses the group's MaximumAverageCadence
      /// aggregate.
      /// </summary>
      public class MaxAvgCadence : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider, IChartDataProvider
      {
         private static Guid id = new Guid("9e5b8c07-12fa-4745-aab8-a42277bc8c93");

         public MaxAvgCadence(ChartDataSeriesType chartType)
             : base(id, chartType)
         {
            DataColor = Color.FromArgb(62, 125, 4);
         }

         public override string Name
         {
            get { return CommonResources.Text.LabelMaxAvgCadence; }
         }

         public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
         {
            IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
            foreach (GroupedActivities group in groups)
            {
               AddValue(values, group, group.MaximumAverageCadence);
            }
            return new[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
         }

         public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
         {
            IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
            foreach (IActivity activity in activities)
            {
               AddValue(values, activity, ActivityInfoCache.Instance.GetInfo(activity).MaximumCadence);
            }
            return new[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
         }
      }

      /// <summary>
      /// Highest cadence reached, read from the group aggregate or from the cached activity info.
      /// </summary>
      public class MaxCadence : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider, IChartDataProvider
      {
         private static Guid id = new Guid("2c41b219-ff56-4637-932e-c4a0e971b65e");

         public MaxCadence(ChartDataSeriesType chartType)
             : base(id, chartType)
         {
            DataColor = Color.FromArgb(62, 125, 4);         }

         public override string Name
         {
            get { return CommonResources.Text.LabelMaxCadence; }
         }

         public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
         {
            IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
            foreach (GroupedActivities group in groups)
            {
               AddValue(values, group, group.MaximumCadence);
            }
            return new[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
         }

         public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
         {
            IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
            foreach (IActivity activity in activities)
            {
               AddValue(values, activity, ActivityInfoCache.Instance.GetInfo(activity).MaximumCadence);
            }
            return new[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
         }
      }

      /// <summary>
      /// Average power: a group uses its AveragePower aggregate, and an activity uses the cached
      /// per-activity average.
      /// </summary>
      public class AvgPower : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider, IChartDataProvider
      {
         private static Guid id = new Guid("1898f9b3-fefd-4311-9772-ab971ab1dc84");

         public AvgPower(ChartDataSeriesType chartType)
             : base(id, chartType)
         {
            DataColor = Color.FromArgb(117, 68, 130);
         }

         public override string Name
         {
            get { return CommonResources.Text.LabelAvgPower; }
         }

         public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
         {
            IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
            foreach (GroupedActivities group in groups)
            {
               AddValue(values, group, group.AveragePower);
            }
            return new[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
         }

         public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
         {
            IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
            foreach (IActivity activity in activities)
            {
               AddValue(values, activity, ActivityInfoCache.Instance.GetInfo(activity).AveragePower);
            }
            return new[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
         }
      }

      /// <summary>
      /// Highest average power. For a group this uses the group's MaximumAveragePower aggregate.
      /// </summary>
      public class MaxAvgPower : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider, IChartDataProvider
      {
         private static Guid id = new Guid("e6911625-f08d-4349-b6a0-dc292446806a");

         public MaxAvgPower(ChartDataSeriesType chartType)
             : base(id, chartType)
         {
            DataColor = Color.FromArgb(92, 53, 102);
         }

         public override string Name
         {
            get { return CommonResources.Text.LabelMaxAvgPower; }
         }

         public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
         {
            IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
            foreach (GroupedActivities group in groups)
            {
               AddValue(values, group, group.MaximumAveragePower);
            }
            return new[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
         }

         public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
         {
            IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
            foreach (IActivity activity in activities)
            {
               AddValue(values, activity, ActivityInfoCache.Instance.GetInfo(activity).MaximumPower);
            }
            return new[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
         }
      }

      /// <summary>
      /// Highest power reached, read from the group aggregate or from the cached activity info.
      /// </summary>
      public class MaxPower : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider, IChartDataProvider
      {
         private static Guid id = new Guid("64656939-9107-4cbd-b41c-6ec640497cac");

         public MaxPower(ChartDataSeriesType chartType)
             : base(id, chartType)
         {
            DataColor = Color.FromArgb(92, 53, 102);
         }

         public override string Name
         {
            get { return CommonResources.Text.LabelMaxPower; }
         }

         public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
         {
            IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
            foreach (GroupedActivities group in groups)
            {
               AddValue(values, group, group.MaximumPower);
            }
            return new[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
         }

         public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
         {
            IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
            foreach (IActivity activity in activities)
            {
               AddValue(values, activity, ActivityInfoCache.Instance.GetInfo(activity).MaximumPower);
            }
            return new[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
         }
      }

      /// <summary>
      /// Abstract base for swimming providers. It adds only the pool-length collection helpers, and
      /// subclasses still supply the name, color and data methods.
      /// </summary>
      public abstract class SwimDataProviderBase : ActivityReportChartDataProviderBase
      {
         public SwimDataProviderBase(Guid id, ChartDataSeriesType chartType)
             : base(id, chartType)
         {
         }

         /// <summary>
         /// Flattens every pool length of every lap of every activity in the group into one list,
         /// in enumeration order: activity, then lap, then length.
         /// </summary>
         protected IList<IPoolLengthInfo> GetPoolLengths(GroupedActivities group)
         {
            IList<IPoolLengthInfo> poolLengths = new List<IPoolLengthInfo>();
            foreach (IActivity activity in group.AllContainedItems)
            {
               foreach (ILapInfo lapInfo in activity.Laps)
               {
                  foreach (IPoolLengthInfo poolLengthInfo in lapInfo.PoolLengths)
                  {
                     // Lengths with a stroke count of zero are left out, so per-stroke figures
                     // built from this list only see lengths that have strokes. Example: a lap
                     // with lengths of 12, 0 and 14 strokes contributes two entries.
                     if (poolLengthInfo.StrokeCount == 0)
                        continue;

                     poolLengths.Add(poolLengthInfo);
                  }
               }
            }
            return poolLengths;
         }

         /// <summary>
         /// Single-activity form of the group overload above, with the same rule of skipping
         /// lengths that have zero strokes.
         /// </summary>
         protected IList<IPoolLengthInfo> GetPoolLengths(IActivity activity)
         {
            IList<IPoolLengthInfo> poolLengths = new List<IPoolLengthInfo>();
            foreach (ILapInfo lapInfo in activity.Laps)
            {
               foreach (IPoolLengthInfo poolLengthInfo in lapInfo.PoolLengths)
               {
                  if (poolLengthInfo.StrokeCount == 0)
                     continue;

                  poolLengths.Add(poolLengthInfo);
               }
            }
            return poolLengths;
         }


      }

      public partial class SwimAverageStrokes : SwimDataProviderBase, IActivityReportChartDataProvider, IChartDataProvider
      {
         /// <summary>
         /// Average strokes provider for swimming, built on the pool-length helpers of
         /// SwimDataProviderBase.
         /// </summary>
         public SwimAverageStrokes(ChartDataSeriesType chartType)
             : base(id, chartType)
         {
            DataColor = Color.FromArgb(92, 53, 102);
         }

         public override string Name
         {
            get { return Properties.Resources.Common_Label_SwimAverageStrokes; }
         }

         /// <summary>
         /// MenuGroup places this provider under the swimming activity category name instead of the
         /// default group.
         /// </summary>
         public override string MenuGroup
         {
            get { return Properties.Resources.Data_ActivityCategory_MyActivities_Swimming_Name; }
         }
      }
   }

}
