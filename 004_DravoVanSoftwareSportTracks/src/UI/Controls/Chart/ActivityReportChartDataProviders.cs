/*
 * Builds the value series behind activity report charts, each series keyed by activity group, by
 * single activity or by zone. A shared base class reads per-activity figures from
 * ActivityInfoCache and athlete entries from the logbook. It converts stored meters, meters per
 * second and kilograms into the units chosen by the category filter or the system preferences.
 * Concrete providers put one float per key into a dictionary through those helpers and wrap it in
 * a single ChartDataSeriesInfo, using the chart type and color they hold. ConfigureValueAxis and
 * PieValueString then label and format the chart for the same units.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Globalization;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using ZedGraph;
using DravoVanSoftware.SportTracks.Data;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
   /// <summary>
   /// Class with a list of IActivityReportChartDataProvider's
   /// </summary>
   internal partial class ActivityReportChartDataProviders
   {
      /// <summary>
      /// Base class with common functionality for all IActivityReportChartDataProvider's
      /// </summary>
      public class ActivityReportChartDataProviderBase
      {
         /// <summary>
         /// Kept as a Guid and exposed only as a string through Id; each concrete provider passes
         /// its own static Guid in.
         /// </summary>
         private System.Guid id;

         /// <summary>
         /// The chartType argument replaces the Bar default in the field initializer, so DataType
         /// always starts as the value the caller picked.
         /// </summary>
         public ActivityReportChartDataProviderBase(
            System.Guid id, 
            ChartDataSeriesType chartType
            )
         {
            this.id = id;
            this.chartType = chartType;
         }
         public virtual string Id { get { return id.ToString(); } }
         /// <summary>
         /// These defaults are empty, and FullName and ChartAxisLabel fall back to Name, so a
         /// provider that only overrides Name still gets a titled axis.
         /// </summary>
         public virtual string Name { get { return ""; } }
         public virtual string MenuGroup { get { return ""; } }
         public virtual string FullName { get { return Name; } }
         public virtual Guid CustomFieldId { get { return Guid.Empty; } }
         public virtual string CustomFieldName { get { return ""; } }
         public virtual string ChartAxisLabel { get { return Name; } }
         /// <summary>
         /// Resets the axis to linear with default label formatting before setting the title;
         /// overrides call this first and then add their own formatting.
         /// </summary>
         public virtual void ConfigureValueAxis(Axis axis)
         {
            axis.Type = AxisType.Linear; axis.ResetLabelFormat();
            axis.Title.Text = ChartAxisLabel;
         }

         public virtual void AddCalculateSpanHandler(CurveItem curveItem) {}
         
         /// <summary>
         /// Providers without zone support return an empty list, so a zone chart shows no series
         /// for them.
         /// </summary>
         public virtual IList<ChartDataSeriesInfo<INamedLowHighZone>> GetZoneData(
            IList<IActivity> activities,
            GroupedActivities.ZoneGroupBy groupBy,
            IZoneCategory zoneCategory
            )
         {
            return new List<ChartDataSeriesInfo<INamedLowHighZone>>();
         }
         
         /// <summary>
         /// Fixed-point "F" formatting uses labelFormat's number decimal digits; distance providers
         /// override this to print units instead.
         /// </summary>
         public virtual string PieValueString(double value, NumberFormatInfo labelFormat)
         {
            return value.ToString("F", labelFormat);
         }

         #region Helper functions

         /// <summary>
         /// Dictionary.Add throws on a duplicate key, so each key may be added only once per
         /// series; a NaN value is stored as is.
         /// </summary>
         protected void AddValue<T>(
            IDictionary<T, float> values,
            T key,
            float value)
         {
            values.Add(key, value);
         }

         /// <summary>
         /// Unlike the float overload and the distance, pace and speed helpers, this one drops NaN,
         /// so the key is left out of the series instead of holding NaN.
         /// </summary>
         protected void AddValue<T>(
            IDictionary<T, float> values,
            T key,
            double value)
         {
            if (double.IsNaN(value)) 
            { 
               return; 
            }
            // The cast selects the float overload; a double beyond float range becomes infinity
            // rather than failing.
            AddValue(values, key, (float)value);
         }

         /// <summary>
         /// Converts meters to DistanceUnits, so 1609.344 m becomes about 1 when the units are
         /// miles; NaN is still stored, keeping the key present with no value.
         /// </summary>
         protected void AddDistanceValue<T>(
            IDictionary<T, float> values,
            T key,
            double distance
            )
         {
            float v = float.NaN;
            if (!double.IsNaN(distance))
            {
               v = (float)Length.Convert(
                  (float)distance, // From meters
                  Length.Units.Meter,
                  DistanceUnits
               );
            }
            values.Add(key, v);
         }

         /// <summary>
         /// Produces seconds per category pace distance: with PaceDistance 1 km, 1/1 m converts to
         /// 0.001 km, times 2.5 m/s gives 0.0025, and the inverse is 400 s per km. Zero or negative
         /// speed stores NaN.
         /// </summary>
         protected void AddPaceValue<T>(
            IActivityCategory category,
            IDictionary<T, float> values,
            T key,
            double metersPerSecond
            )
         {
            float value = float.NaN;
            if (metersPerSecond > 0)
            {
               value = (float)(1.0 / (
                  Length.Convert(1.0 / category.PaceDistance.Value, Length.Units.Meter, category.PaceDistance.ValueUnits) * metersPerSecond
                  ));
            }
            values.Add(key, value);
         }

         /// <summary>
         /// Produces pace distances per hour: 2.5 m/s times 3600 times 0.001 (1 m in km) gives 9
         /// for a 1 km speed distance, or about 5.59 for a 1 mile one. Zero or negative speed
         /// stores NaN.
         /// </summary>
         protected void AddSpeedValue<T>(
            IActivityCategory category,
            IDictionary<T, float> values,
            T key,
            double metersPerSecond
            )
         {
            float value = float.NaN;
            if (metersPerSecond > 0)
            {
               value = (float)(metersPerSecond * ((double)60 * 60) * Length.Convert(1.0 / category.SpeedDistance.Value, Length.Units.Meter, category.SpeedDistance.ValueUnits));
            }
            values.Add(key, value);
         }

         /// <summary>
         /// Converts kilograms to WeightUnits; NaN skips conversion and is stored, so the key stays
         /// in the series.
         /// </summary>
         protected void AddWeightValue<T>(
            IDictionary<T, float> values,
            T key,
            float value)
         {
            if (!float.IsNaN(value))
            {
               value = (float)Weight.Convert(
                  (double)value,
                  Weight.Units.Kilogram,
                  WeightUnits
                  );
            }
            values.Add(key, value);
         }   
      
         /// <summary>
         /// Only activities with both positive distance and positive time add to the totals, so an
         /// average built from them is not pulled down by activities missing either figure. When
         /// none qualifies both outputs stay zero.
         /// </summary>
         protected void GetDistanceTimeTotals(
            GroupedActivities group,
            out double totalMeters, out TimeSpan totalTime
            )
         {
            totalMeters = 0;
            totalTime = TimeSpan.Zero;
            foreach (IActivity activity in group.AllContainedItems)
            {
               ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(activity);
               double meters = activityInfo.DistanceMeters;
               TimeSpan timeSpan = activityInfo.Time;
               if (meters > 0 && timeSpan.TotalSeconds > 0)
               {
                  totalMeters += meters;
                  totalTime += timeSpan;
               }
            }
         }

         /// <summary>
         /// Same rule as GetDistanceTimeTotals, but summing each activity's active-lap distance and
         /// elapsed time.
         /// </summary>
         protected void GetActiveLapsDistanceTimeTotals(
            GroupedActivities group,
            out double totalMeters, out TimeSpan totalTime
            )
         {
            totalMeters = 0;
            totalTime = TimeSpan.Zero;
            foreach (IActivity activity in group.AllContainedItems)
            {
               LapDetailInfo activeTotals = ActivityInfoCache.Instance.GetInfo(activity).ActiveLapsTotalDetail;
               double meters = activeTotals.LapDistanceMeters;
               TimeSpan timeSpan = activeTotals.LapElapsed;
               if (meters > 0 && timeSpan.TotalSeconds > 0)
               {
                  totalMeters += meters;
                  totalTime += timeSpan;
               }
            }
         }

         /// <summary>
         /// Same rule again, summing each activity's rest-lap distance and elapsed time.
         /// </summary>
         protected void GetRestLapsDistanceTimeTotals(
            GroupedActivities group,
            out double totalMeters, out TimeSpan totalTime
            )
         {
            totalMeters = 0;
            totalTime = TimeSpan.Zero;
            foreach (IActivity activity in group.AllContainedItems)
            {
               LapDetailInfo restTotals = ActivityInfoCache.Instance.GetInfo(activity).RestLapsTotalDetail;
               double meters = restTotals.LapDistanceMeters;
               TimeSpan timeSpan = restTotals.LapElapsed;
               if (meters > 0 && timeSpan.TotalSeconds > 0)
               {
                  totalMeters += meters;
                  totalTime += timeSpan;
               }
            }
         }

         /// <summary>
         /// Maps the grouping to the matching zone info of the cached activity; None or any other
         /// value returns null, so callers must check before reading zones.
         /// </summary>
         protected ZoneCategoryInfo GetZoneCategoryInfo(
            IActivity activity,
            GroupedActivities.ZoneGroupBy groupBy,
            IZoneCategory zoneCategory
            )
         {
            ActivityInfo aInfo = ActivityInfoCache.Instance.GetInfo(activity);

            switch (groupBy)
            {
               case GroupedActivities.ZoneGroupBy.Speed:     return aInfo.SpeedZoneInfo(zoneCategory);
               case GroupedActivities.ZoneGroupBy.Climb:     return aInfo.ClimbZoneInfo(zoneCategory);
               case GroupedActivities.ZoneGroupBy.HeartRate: return aInfo.HeartRateZoneInfo(zoneCategory);
               case GroupedActivities.ZoneGroupBy.Cadence:   return aInfo.CadenceZoneInfo(zoneCategory);
               case GroupedActivities.ZoneGroupBy.Power:     return aInfo.PowerZoneInfo(zoneCategory);
            }
            return null;
         }

         #endregion

         #region Protected properties

         /// <summary>
         /// Null when there is no application instance or no open logbook, and every athlete lookup
         /// below then yields null or empty.
         /// </summary>
         protected IAthlete LogbookAthlete
         {
            get 
            { 
               return Application.Instance != null && Application.Instance.Logbook != null ? 
                  Application.Instance.Logbook.Athlete : 
                  null;
            }
         }

         protected IAthleteInfoEntry LastAthleteInfoEntry(DateTime time)
         {
            IAthlete athlete = LogbookAthlete;
            return athlete == null ? null : athlete.InfoEntries.LastEntryAsOfDate(time);
         }

         /// <summary>
         /// The lookup uses the local calendar date of the activity start; .Date drops the time of
         /// day.
         /// </summary>
         protected IAthleteInfoEntry LastAthleteInfoEntry(IActivity activity)
         {
            return LastAthleteInfoEntry(Activity.LocalTime(activity, activity.StartTime).Date);
         }

         protected IAthleteInfoEntry AthleteInfoEntry(DateTime time)
         {
            IAthlete athlete = LogbookAthlete;
            return athlete == null ? null : athlete.InfoEntries.EntryForDate(time);
         }

         protected IAthleteInfoEntry AthleteInfoEntry(IActivity activity)
         {
            return AthleteInfoEntry(Activity.LocalTime(activity, activity.StartTime).Date);
         }

         /// <summary>
         /// Looks up one entry per distinct local start date, so three activities on two dates give
         /// two entries; useLastEntry picks LastEntryAsOfDate over EntryForDate. With no athlete an
         /// empty list is returned.
         /// </summary>
         protected ICollection<IAthleteInfoEntry> GetEntries(IList<IActivity> activities, bool useLastEntry)
         {
            IAthlete athlete = LogbookAthlete;
            if (athlete == null)
            { 
               return new List<IAthleteInfoEntry>(); 
            }

            IAthleteInfoEntries souceEntries = athlete.InfoEntries;
            IDictionary<DateTime, IAthleteInfoEntry> entries = new Dictionary<DateTime, IAthleteInfoEntry>();

            foreach (IActivity activity in activities)
            {
               DateTime activityTime = Activity.LocalTime(activity, activity.StartTime).Date;
               if (!entries.ContainsKey(activityTime))
               {
                  IAthleteInfoEntry entry = useLastEntry ? souceEntries.LastEntryAsOfDate(activityTime) : souceEntries.EntryForDate(activityTime);
                  entries.Add(activityTime, entry);
               }
            }

            return entries.Values;
         }

         /// <summary>
         /// Null without an application instance; when set, the category's units override the
         /// system preferences in the unit properties below.
         /// </summary>
         protected IActivityCategory CategoryFilter
         { 
            get 
            { 
               return Application.Instance == null ? null : Application.Instance.DisplayOptions.SelectedCategoryFilter; 
            } 
         }

         /// <summary>
         /// Falls back to the first climb zone of the logbook when none is selected in the display
         /// options, and stays null when the logbook has no climb zones.
         /// </summary>
         protected IZoneCategory SelectedClimbZone
         {
            get
            {
               IZoneCategory selectedZone = Application.Instance != null ? Application.Instance.DisplayOptions.SelectedClimbZone : null;
               if (selectedZone == null && 
                  Application.Instance != null &&
                  Application.Instance.Logbook != null && 
                  Application.Instance.Logbook.ClimbZones.Count > 0
                  )
               {
                  selectedZone = Application.Instance.Logbook.ClimbZones[0];
               }
               return selectedZone;
            }
         }

         /// <summary>
         /// Category units take precedence; without an application instance the result is miles.
         /// </summary>
         protected Length.Units DistanceUnits
         { 
            get 
            {
               IActivityCategory category = CategoryFilter;
               if (category != null) { return category.DistanceUnits; }
               return Application.Instance == null ? Length.Units.Mile : Application.Instance.SystemPreferences.DistanceUnits; 
            } 
         }

         /// <summary>
         /// Same precedence as DistanceUnits, with meters when there is no application instance.
         /// </summary>
         protected Length.Units ElevationUnits
         { 
            get 
            { 
               IActivityCategory category = CategoryFilter;
               if (category != null) { return category.ElevationUnits; }
               return Application.Instance == null ? Length.Units.Meter : Application.Instance.SystemPreferences.ElevationUnits; 
            } 
         }

         /// <summary>
         /// Energy, weight and heart rate settings come only from the system preferences, with
         /// fixed values when there is no application instance.
         /// </summary>
         protected Energy.Units EnergyUnits
         { 
            get 
            { 
               return Application.Instance == null ? Energy.Units.Calorie : Application.Instance.SystemPreferences.EnergyUnits; 
            } 
         }

         protected Weight.Units WeightUnits
         { 
            get 
            { 
               return Application.Instance == null ? Weight.Units.Kilogram : Application.Instance.SystemPreferences.WeightUnits; 
            } 
         }

         protected HeartRate.PercentTypes HeartRatePercentType 
         { 
            get 
            { 
               return Application.Instance == null ? HeartRate.PercentTypes.Max : Application.Instance.SystemPreferences.AnalysisSettings.HeartRatePercentType;
            } 
         }

         protected string GetSpeedUnitsLabel(Speed.Units speedUnits)
         {
            IActivityCategory category = CategoryFilter;
            // Minutes are labelled against the category's pace distance, and every other unit
            // against its speed distance. Without a category both are one of DistanceUnits.
            if (category == null) { return Speed.Label(speedUnits, new Length(1, DistanceUnits)); }
            return Speed.Label(speedUnits, speedUnits == Speed.Units.Minutes ? category.PaceDistance : category.SpeedDistance);
         }

         /// <summary>
         /// Reserve selects the reserve label; every other percent type gets the max label.
         /// </summary>
         protected virtual string HeartRatePercentLabel
         {
				get
				{
					HeartRate.PercentTypes heartRatePercentType = HeartRatePercentType;
					if (heartRatePercentType == HeartRate.PercentTypes.Reserve)
					{
						return CommonResources.Text.LabelPercentOfReserve;
					}
					else
					{
						return CommonResources.Text.LabelPercentOfMax;
					}
				}
         }

         protected string ActiveLapsLabel
         {
            get { return Properties.Resources.UI_Views_Activities_ActivityPage_Splits_SplitFilter_ActiveIntervals_Text; }
         }

         protected string RestLapsLabel
         {
            get { return Properties.Resources.UI_Views_Activities_ActivityPage_Splits_SplitFilter_RestIntervals_Text; }
         }

         /// <summary>
         /// Passes the logbook athlete, which may be null, and the current percent type to
         /// HeartRate.ToPercent.
         /// </summary>
         protected float BPMToHeartRatePercent(float bpm)
         {
            return HeartRate.ToPercent(bpm, LogbookAthlete, HeartRatePercentType);
         }

         /// <summary>
         /// Backing field for DataType; the constructor always overwrites this initial Bar.
         /// </summary>
         private ChartDataSeriesType chartType = ChartDataSeriesType.Bar;
         protected virtual ChartDataSeriesType DataType
         {
            get { return chartType; }
            set { chartType = value; }
         }

         /// <summary>
         /// Shared default series color; a provider replaces it by setting DataColor, as TotalTime
         /// does in its constructor.
         /// </summary>
         private Color dataColor = Color.FromArgb(46, 52, 54);
         protected virtual Color DataColor
         {
            get { return dataColor; }
            set { dataColor = value; }
         }

         #endregion

      }

      #region Concrete classes

      /// <summary>
      /// Total distance per group, per activity or per zone, in the current distance units.
      /// </summary>
      public class TotalDistance : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider, IChartDataProvider
      {
         /// <summary>
         /// The static id declared below is what base(id, ...) receives; the base class keeps its
         /// own private copy.
         /// </summary>
         public TotalDistance(ChartDataSeriesType chartType) : base(id, chartType) {}

         private static System.Guid id = new System.Guid("31b2d513-9474-4278-8006-2829480a8cdd");
         public override string Name { get { return CommonResources.Text.LabelTotalDistance; } }
         /// <summary>
         /// Name followed by the plural label of the current distance units in parentheses.
         /// </summary>
         public override string ChartAxisLabel { get { return Name + " (" + Length.LabelPlural(DistanceUnits) + ")"; } }
         
         public override void ConfigureValueAxis(Axis axis)
         {
            base.ConfigureValueAxis(axis);
            // Keeps at least one decimal on the axis, so short distances are not shown as whole
            // numbers only.
            axis.SetMinimumDecimals(1);
         }
         
         /// <summary>
         /// One value per group from the group's own distance in meters; a NaN distance keeps the
         /// group as a key with no value.
         /// </summary>
         public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
         {
            IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
            foreach (GroupedActivities group in groups)
            {
               AddDistanceValue(values, group, group.DistanceMeters);
            }
            return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
         }

         public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
         {
            IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
            foreach (IActivity activity in activities)
            {
               // Each activity's distance comes from the cache, not from the activity object.
               AddDistanceValue(values, activity, ActivityInfoCache.Instance.GetInfo(activity).DistanceMeters);
            }
            return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
         }

         /// <summary>
         /// Sums the distance each activity spent in each zone of the given category and converts
         /// the sums to the current distance units.
         /// </summary>
         public override IList<ChartDataSeriesInfo<INamedLowHighZone>> GetZoneData(
            IList<IActivity> activities,
            GroupedActivities.ZoneGroupBy groupBy,
            IZoneCategory zoneCategory
            )
         {
            // Without a grouping or a zone category there is nothing to sum, so the empty base
            // result is returned.
            if (groupBy == GroupedActivities.ZoneGroupBy.None || zoneCategory == null)
            {
               return base.GetZoneData(activities, groupBy, zoneCategory);
            }

            // Sum up the total meters in each zone
            IDictionary<INamedLowHighZone, double> totalsMeters = new Dictionary<INamedLowHighZone, double>();
            // Every zone starts as NaN so a zone that no activity reached can be told apart from
            // one that reached it with zero meters.
            foreach (INamedLowHighZone zone in zoneCategory.Zones) { totalsMeters.Add(zone, double.NaN); }

            foreach (IActivity activity in activities)
            {
               ZoneCategoryInfo zoneCategoryInfo = GetZoneCategoryInfo(activity, groupBy, zoneCategory);
               if (zoneCategoryInfo != null)
               {
                  foreach (ZoneInfo zoneInfo in zoneCategoryInfo.Zones)
                  {
                     double zoneMeters = zoneInfo.TotalDistanceMeters;
                     // NaN distances are skipped, and zones not in the requested category are
                     // ignored, because only seeded keys are accepted.
                     if (!double.IsNaN(zoneMeters) && totalsMeters.ContainsKey(zoneInfo.Zone))
                     {
                        // The first contribution turns NaN into 0 before adding, since NaN plus
                        // any number stays NaN.
                        if (double.IsNaN(totalsMeters[zoneInfo.Zone])) { totalsMeters[zoneInfo.Zone] = 0; }
                        totalsMeters[zoneInfo.Zone] += zoneMeters;
                     }
                  }
               }
            } // all activities

            // Convert the sums to the user's unit
            IDictionary<INamedLowHighZone, float> values = new Dictionary<INamedLowHighZone, float>();
            // Zones still NaN are left out: with zones A, B and C and activities giving A 1000 and
            // 2000 m and B 500 m, the result holds A 3 and B 0.5 in km, and no C.
            foreach (KeyValuePair<INamedLowHighZone, double> zoneInfo in totalsMeters)
            {
               if (!double.IsNaN(zoneInfo.Value))
               {
                  values.Add(zoneInfo.Key,
                     (float)Length.Convert(
                        zoneInfo.Value,
                        Length.Units.Meter,
                        DistanceUnits
                     )
                  );
               }
            }

            return new ChartDataSeriesInfo<INamedLowHighZone>[] { new ChartDataSeriesInfo<INamedLowHighZone>(DataType, DataColor, values) };
         }

         /// <summary>
         /// Ignores labelFormat and prints the value in the current distance units with the "U"
         /// format code.
         /// </summary>
         public override string PieValueString(double value, NumberFormatInfo labelFormat)
         {
            return Length.ToString(value, DistanceUnits, "U");
         }

      }

      /// <summary>
      /// Average distance per group, counting only activities that have a distance.
      /// </summary>
      public class AvgDistance : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider, IChartDataProvider
      {
         public AvgDistance(ChartDataSeriesType chartType) : base(id, chartType) { }

         private static System.Guid id = new System.Guid("e7425ec0-0935-4d64-a4dc-d7cc9936d507");
         public override string Name { get { return CommonResources.Text.LabelAvgDistance; } }
         public override string ChartAxisLabel { get { return Name + " (" + Length.LabelPlural(DistanceUnits) + ")"; } }
         
         public override void ConfigureValueAxis(Axis axis)
         {
            base.ConfigureValueAxis(axis);
            axis.SetMinimumDecimals(1);
         }
         
         public override string PieValueString(double value, NumberFormatInfo labelFormat)
         {
            return Length.ToString(value, DistanceUnits, "U");
         }
         
         public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
         {
            IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
            foreach (GroupedActivities group in groups)
            {
               // The total comes from the group, while the divisor counts only activities whose
               // cached distance is positive; a group of 10000 m with three activities, two with
               // distance, averages 5000 m.
               double totalMeters = group.DistanceMeters;
               float numberActivities = 0;
               foreach (IActivity activity in group.AllContainedItems)
               {
                  if (ActivityInfoCache.Instance.GetInfo(activity).DistanceMeters > 0) { numberActivities++; }
               }
               // A group with no such activity gets NaN, which AddDistanceValue stores as a key
               // with no value.
               float avgMeters = numberActivities > 0 ? (float)(totalMeters / numberActivities) : float.NaN;
               AddDistanceValue(values, group, avgMeters);
            }
            return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
         }

         /// <summary>
         /// For a single activity the average is just its own distance.
         /// </summary>
         public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
         {
            IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
            foreach (IActivity activity in activities)
            {
               AddDistanceValue(values, activity, ActivityInfoCache.Instance.GetInfo(activity).DistanceMeters);
            }
            return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
         }
      }

      public partial class TotalTime : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider, IChartDataProvider
      {
         /// <summary>
         /// Sets its own series color after the base constructor has run.
         /// </summary>
         public TotalTime(ChartDataSeriesType chartType) : base(id, chartType) 
         {
            DataColor = Color.FromArgb(85, 87, 83);
         }

         /// <summary>
         /// No ChartAxisLabel override, so the axis title is Name alone, with no unit.
         /// </summary>
         public override string Name { get { return CommonResources.Text.LabelTotalTime; } }
         
         public override void ConfigureValueAxis(Axis axis)
         {
            base.ConfigureValueAxis(axis);
            
            // Applied after the base reset so the time formatting is not cleared; the values it
            // shows are seconds.
            axis.SetTimeAxis();
         }
         
         public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
         {
            IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
            foreach (GroupedActivities group in groups)
            {
               // The float cast selects the overload that keeps NaN, and the value is the group's
               // total seconds.
               AddValue(values, group, (float)group.Time.TotalSeconds);
            }
            return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
         }

         public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
         {
            IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
            foreach (IActivity activity in activities)
            {
               // Per-activity time in seconds from the cached activity info.
               AddValue(values, activity, (float)ActivityInfoCache.Instance.GetInfo(activity).Time.TotalSeconds);
            }
            return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
         }
      }

      #endregion

      /// <summary>
      /// Turns the axis into a text axis with a label for no mood first, followed by the texts for
      /// moods 1 to 3.
      /// </summary>
      private static void ConfigureMoodAxis(Axis axis)
      {
         axis.Type = AxisType.Text;
         axis.Scale.TextLabels = new string[] { CommonResources.Text.LabelNone, Athlete.MoodText(1), Athlete.MoodText(2), Athlete.MoodText(3) };
      }
   }
}
