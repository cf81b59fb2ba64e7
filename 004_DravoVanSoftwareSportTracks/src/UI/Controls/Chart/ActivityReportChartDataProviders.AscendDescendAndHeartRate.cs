/*
 * Builds the series that activity-report charts plot for fastest speed, climbing and descending
 * totals and averages, and heart rate, each keyed by activity group, single activity or zone. Each
 * provider fills a dictionary of float values and wraps it in a one-element ChartDataSeriesInfo
 * array carrying its DataType and DataColor. Two abstract bases hold shared behaviour: elevation
 * providers convert meters to ElevationUnits and turn zero into NaN, and heart-rate providers
 * optionally convert BPM to a percentage when values are added. The average and max heart-rate
 * providers also compute per-zone values across activities, and defer to the base class when
 * grouping by activity or when no zone category is given.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;

using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
	partial class ActivityReportChartDataProviders
	{
		#region Max Speed Data Provider

		/// <summary>
		/// Implements IActivityReportChartDataProvider to expose fastest average speed data to charts
		/// </summary>
		public partial class MaxSpeed : ActivityReportChartDataProviderBase,
									IActivityReportChartDataProvider						
		{
			/// <summary>
			/// Fixed identifier for this provider type; being static, every instance shares the
			/// same value.
			/// </summary>
			private static Guid id = new Guid("87403980-f018-4a0a-860a-2de73e2056b6");

			#region IActivityReportChartDataProvider Members

			/// <summary>
			/// Adds one value per group, its FastestAverageSpeedMetersPerSecond, through
			/// AddSpeedValue together with the current category filter. The result is a single
			/// series holding every group.
			/// </summary>
			public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
			{
				// Read once and passed to each AddSpeedValue call, so all groups in this call use
				// the same category.
				IActivityCategory activityCategory = CategoryFilter;
					
				IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
				foreach(GroupedActivities group in groups) {
					AddSpeedValue<GroupedActivities>(activityCategory, values, group, group.FastestAverageSpeedMetersPerSecond);
				}

				return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
			}
			
			/// <summary>
			/// Per-activity variant; it takes FastestSpeedMetersPerSecond from the activity's
			/// cached info rather than a fastest-average figure.
			/// </summary>
			public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
			{
				IActivityCategory activityCategory = CategoryFilter;
					
				IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
				foreach(IActivity activity in activities) {
					AddSpeedValue<IActivity>(activityCategory, values, activity, ActivityInfoCache.Instance.GetInfo(activity).FastestSpeedMetersPerSecond);
				}

				return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
			}
			#endregion
		}
		#endregion

		#region Ascend/Descend Data Providers
		/// <summary>
		/// Implements IActivityReportChartDataProvider and supports common behavior for metrics related to ascending and descending.
		/// </summary>
		public abstract class AscendDescendDataProvider : ActivityReportChartDataProviderBase
		{
			#region Construction
			/// <summary>
			/// Passes the identifier and chart type unchanged to the shared base; subclasses supply
			/// their own static id.
			/// </summary>
			public AscendDescendDataProvider(Guid id, ChartDataSeriesType chartType) : base(id, chartType)
			{
			}
			#endregion

			#region Overrides
			/// <summary>
			/// Builds the axis text as the provider name followed by the capitalised elevation unit
			/// label in parentheses, so the label follows the current ElevationUnits.
			/// </summary>
			public override string ChartAxisLabel
			{
				get				{
					return Name + " (" + Length.LabelCap(ElevationUnits) + ")";
				}
			}

			/// <summary>
			/// Converts a meter value into the chosen elevation units before storing it. The zero
			/// test runs after conversion, so only results that are exactly zero become NaN.
			/// Negative values, such as negated descents, are stored as they are.
			/// </summary>
			protected virtual void AddElevationValue<T>(IDictionary<T, float> values, T key, double meters, Length.Units elevationUnits) 
			{
				float value = (float)Length.Convert(meters, Length.Units.Meter, elevationUnits);

				// this is to set zero values to NaN so they are excluded from
				// average calculations as well as from being displayed
				if(value == 0) {
					value = float.NaN;
				}

				AddValue<T>(values, key, value);
			}

			/// <summary>
			/// Formats pie labels in the current elevation units; the labelFormat argument is not
			/// used.
			/// </summary>
			public override string PieValueString(double value, NumberFormatInfo labelFormat)
			{
				return Length.ToString(value, ElevationUnits, "U");
			}
			#endregion
		}
		#endregion
		#region Total Ascend Metric

		/// <summary>
		/// Charts the total ascent in the selected climb zone for each group or activity.
		/// </summary>
		public class TotalAscend : AscendDescendDataProvider,
			IActivityReportChartDataProvider
		{
			private static Guid id = new Guid("81ed9196-886f-43c8-a6cf-a5f4083c12da");

			#region Construction
			public TotalAscend(ChartDataSeriesType chartType)
				: base(id, chartType)
			{
				// Same colour as AvgAscend, so total and average ascent series look alike.
				DataColor = Color.FromArgb(143, 89, 2);
			}
			#endregion

			#region IActivityReportChartDataProvider Members
			public override string Name
			{
				get
				{
					return CommonResources.Text.LabelTotalAscending;
				}
			}

			public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
			{
				// Read once so every point in this call is converted to the same unit.
				Length.Units elevationUnits = ElevationUnits;
					
				IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
				foreach(GroupedActivities group in groups) {
					// A group with no ascent yields 0 meters, which AddElevationValue stores as
					// NaN, so the group drops out of averages and display.
					AddElevationValue<GroupedActivities>(values, group, group.TotalAscendingMeters(SelectedClimbZone), elevationUnits);
				}
				
				return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
			}
			
			public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
			{
				Length.Units elevationUnits = ElevationUnits;
					
				IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
				foreach(IActivity activity in activities) {
					AddElevationValue<IActivity>(values, activity, ActivityInfoCache.Instance.GetInfo(activity).TotalAscendingMeters(SelectedClimbZone), elevationUnits);
				}

				return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
			}
			#endregion
		}
		#endregion
		#region Avg Ascend Relative to Activities with distance

		/// <summary>
		/// Charts ascent per activity: for a group, total ascent divided by the number of its
		/// activities that have a distance.
		/// </summary>
		public class AvgAscend : AscendDescendDataProvider, IActivityReportChartDataProvider
		{
			private static Guid id = new Guid("67721c82-00df-4480-aadc-286e8b7e33cc");

			#region Construction
			public AvgAscend(ChartDataSeriesType chartType)
				: base(id, chartType)
			{
				DataColor = Color.FromArgb(143, 89, 2);
			}
			#endregion

			#region IActivityReportChartDataProvider Members
			public override string Name
			{
				get
				{
					return CommonResources.Text.LabelAvgAscend;
				}
			}

			public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
			{
				Length.Units elevationUnits = ElevationUnits;
					
				IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
				foreach(GroupedActivities group in groups) {
					double totalAscending = group.TotalAscendingMeters(SelectedClimbZone);
					// Kept as a float so the division below is done in floating point.
					float totalActivities = 0;

					// Only activities whose cached distance is above zero add to the divisor.
					foreach(IActivity activity in group.AllContainedItems) {
						if(ActivityInfoCache.Instance.GetInfo(activity).DistanceMeters > 0) {
							totalActivities++;
						}
					}

					// Example: 600 m of ascent over 3 activities with distance gives 200 m. With
					// no such activities the point is NaN, which passes through AddElevationValue
					// unchanged because NaN never equals 0.
					float dataPoint = totalActivities > 0 ?
						(float)(totalAscending / totalActivities) : float.NaN;
					AddElevationValue<GroupedActivities>(values, group, dataPoint, elevationUnits);
				}
				
				return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
			}

			public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities) 
			{
				Length.Units elevationUnits = ElevationUnits;

				IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
				foreach(IActivity activity in activities) {						
					// A single activity's point is its own total ascent, with no distance check.
					AddElevationValue<IActivity>(values, activity, ActivityInfoCache.Instance.GetInfo(activity).TotalAscendingMeters(SelectedClimbZone), elevationUnits);
				}

				return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
			}
			#endregion
		}
		#endregion
		#region Total Descend Metric

		/// <summary>
		/// Charts total descent; the value is negated before storage, so a positive descent total
		/// is plotted below zero.
		/// </summary>
		public class TotalDescend : AscendDescendDataProvider,
			IActivityReportChartDataProvider
		{
			private static Guid id = new Guid("89d3668a-9f8d-4404-b59f-285cbac733ab");

			#region Construction
			public TotalDescend(ChartDataSeriesType chartType)
				: base(id, chartType)
			{
				DataColor = Color.FromArgb(193, 125, 17);
			}
			#endregion

			#region IActivityReportChartDataProvider Members
			public override string Name
			{
				get
				{
					return CommonResources.Text.LabelTotalDescending;
				}
			}

			public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
			{
				Length.Units elevationUnits = ElevationUnits;
					
				IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
				foreach(GroupedActivities group in groups) {
					// Negated here, then converted; a zero total still becomes NaN.
					AddElevationValue<GroupedActivities>(values, group, -group.TotalDescendingMeters(SelectedClimbZone), elevationUnits);
				}
				
				return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
			}
			
			public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
			{
				Length.Units elevationUnits = ElevationUnits;
					
				IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
				foreach(IActivity activity in activities) {
					// Same negation as the grouped case, so both views plot descent with the same
					// sign.
					AddElevationValue<IActivity>(values, activity, -ActivityInfoCache.Instance.GetInfo(activity).TotalDescendingMeters(SelectedClimbZone), elevationUnits);
					
				}

				return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
			}
			#endregion
		}
		#endregion
		#region Avg Descend Relative to Activities with distance

		/// <summary>
		/// Charts descent per activity: for a group, the negated descent total divided by the
		/// number of its activities that have a distance.
		/// </summary>
		public class AvgDescend : AscendDescendDataProvider, IActivityReportChartDataProvider
		{
			private static Guid id = new Guid("9bd48de7-3699-4a2f-927b-566174f5fee1");

			#region Construction
			public AvgDescend(ChartDataSeriesType chartType)
				: base(id, chartType)
			{
				DataColor = Color.FromArgb(193, 125, 17);
			}
			#endregion

			#region IActivityReportChartDataProvider Members
			public override string Name
			{
				get
				{
					return CommonResources.Text.LabelAvgDescend;
				}
			}

			public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
			{
				Length.Units elevationUnits = ElevationUnits;
					
				IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
				foreach(GroupedActivities group in groups) {
					// Negated before the division, so the average carries the same sign as
					// TotalDescend.
					double totalDescending = -group.TotalDescendingMeters(SelectedClimbZone);
					float totalActivities = 0;

					foreach(IActivity activity in group.AllContainedItems) {
						if(ActivityInfoCache.Instance.GetInfo(activity).DistanceMeters > 0) {
							totalActivities++;
						}
					}

					// Example: -900 m over 3 activities with distance gives -300 m. With no such
					// activities the result is NaN and the group is not plotted.
					float dataPoint = totalActivities > 0 ?
						(float)(totalDescending / totalActivities) : float.NaN;
					AddElevationValue<GroupedActivities>(values, group, dataPoint, elevationUnits);
				}
				
				return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
			}

			public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities) 
			{
				Length.Units elevationUnits = ElevationUnits;

				IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
				foreach(IActivity activity in activities) {						
					// A single activity's point is its own negated descent, with no distance
					// check.
					AddElevationValue<IActivity>(values, activity, -ActivityInfoCache.Instance.GetInfo(activity).TotalDescendingMeters(SelectedClimbZone), elevationUnits);
				}

				return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
			}
			#endregion
		}
		#endregion

		#region HeartRate Data Providers
		/// <summary>
		/// Implements IActivityReportChartDataProvider and supports common behavior for heart rate metrics.
		/// </summary>
		public abstract class HeartRateDataProvider : ActivityReportChartDataProviderBase
		{
			/// <summary>
			/// Chosen at construction and never changed. It decides whether values are converted to
			/// a percentage when added, which unit text the axis shows and which percent type pie
			/// labels use.
			/// </summary>
			private bool isPercent;
			#region Construction
			public HeartRateDataProvider(Guid id, bool isPercent, ChartDataSeriesType chartType) : base(id, chartType)
			{
				this.isPercent = isPercent;
			}
			#endregion

			#region Overrides
			/// <summary>
			/// Combines the name with UnitsLabel. Percent variants put their percent label into
			/// Name instead, which is why UnitsLabel is empty for them.
			/// </summary>
			public override string ChartAxisLabel {
				get {
					return Name + UnitsLabel;	
				}
			}

			/// <summary>
			/// Returns the BPM unit in parentheses only for the BPM variant; percent variants get
			/// an empty string.
			/// </summary>
			protected virtual string UnitsLabel {
				get {
					if(!isPercent) {
						return " (" + CommonResources.Text.LabelBPM + ")";
					} else {
						return "";
					}
				}
			}

			/// <summary>
			/// Stores the value with Dictionary.Add, so a key added twice throws. The percent
			/// conversion happens here, after any averaging or max selection, which therefore works
			/// in BPM. Unlike AddElevationValue, zeros are not turned into NaN.
			/// </summary>
			protected virtual void AddHRValue<T>(IDictionary<T, float> values, T key, float value) 
			{	
				values.Add(key, isPercent ? BPMToHeartRatePercent(value) : value);
			}

			/// <summary>
			/// Pie labels use the MaxHR percent type for BPM providers and the configured
			/// HeartRatePercentType for percent providers, formatted against LogbookAthlete.
			/// </summary>
			public override string PieValueString(double value, NumberFormatInfo labelFormat)
			{
				HeartRate.PercentTypes percentType = HeartRate.PercentTypes.MaxHR;
				if(isPercent) {
					percentType = HeartRatePercentType;
				}
				return HeartRate.ToString((float)value, LogbookAthlete, percentType, true, false);
			}

			#endregion
		}
		
		#endregion

		#region Avg HR Data Provider
		/// <summary>
		/// Implements IActivityReportChartDataProvider to expose average HR data to charts.
		/// </summary>
		public class AvgHR : HeartRateDataProvider, IActivityReportChartDataProvider
		{
			private static Guid id = new Guid("37810143-cc6f-4c88-bb5a-4e06d5e04ece");

			/// <summary>
			/// Public entry point for the BPM variant: it passes this class's id and false for the
			/// percent flag.
			/// </summary>
			public AvgHR(ChartDataSeriesType chartType) : this(id, false, chartType) {
			}

			#region Construction
			/// <summary>
			/// Protected so AvgHRPercent can reuse the same calculation with its own id and the
			/// percent flag set.
			/// </summary>
			protected AvgHR(Guid id, bool isPercent, ChartDataSeriesType chartType) : base(id, isPercent, chartType)
			{
				DataColor = Color.FromArgb(204, 0, 0);
			}
			#endregion

			#region IActivityReportChartDataProvider Members
			public override string Name
			{
				get
				{
					return CommonResources.Text.LabelAvgHR;
				}
			}

			/// <summary>
			/// Each group's point is its AverageHeartRate, converted to a percentage if this is a
			/// percent variant.
			/// </summary>
			public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
			{
				IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
				foreach(GroupedActivities group in groups) {
					AddHRValue<GroupedActivities>(values, group, group.AverageHeartRate);
				}

				return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
			}
			
			public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
			{
				IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
				foreach(IActivity activity in activities) {
					// Each activity's point is the AverageHeartRate from its cached info.
					AddHRValue<IActivity>(values, activity, ActivityInfoCache.Instance.GetInfo(activity).AverageHeartRate);
				}

				return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
			}

			/// <summary>
			/// For each zone, computes a time-weighted average heart rate across all given
			/// activities.
			/// </summary>
			public override IList<ChartDataSeriesInfo<INamedLowHighZone>> GetZoneData(IList<IActivity> activities, GroupedActivities.ZoneGroupBy groupBy, IZoneCategory zoneCategory) {
				// Grouping by activity, or having no zone category, is left entirely to the base
				// implementation.
				if (GroupedActivities.ZoneGroupBy.Activity == groupBy || null == zoneCategory) {
					return base.GetZoneData(activities, groupBy, zoneCategory);
				}

				// Every zone in the category starts at NaN, meaning no data yet, which the code
				// treats differently from a real total of 0.
				IDictionary<INamedLowHighZone, double> zoneTimeTotals = new Dictionary<INamedLowHighZone, double>();
				IDictionary<INamedLowHighZone, double> zoneTimeWeightedHRTotals = new Dictionary<INamedLowHighZone, double>();
				foreach (INamedLowHighZone zone in zoneCategory.Zones) {
					zoneTimeTotals.Add(zone, double.NaN);
				}
				foreach (INamedLowHighZone zone in zoneCategory.Zones) {
					zoneTimeWeightedHRTotals.Add(zone, double.NaN);
				}

				// count the number of weighted hr values at a given zone across all activities				
				foreach(IActivity activity in activities) {
					// Activities with no zone breakdown for this grouping return null and are
					// skipped.
					ZoneCategoryInfo zoneCategoryInfo = GetZoneCategoryInfo(activity, groupBy, zoneCategory);
					if (null != zoneCategoryInfo) {
						foreach (ZoneInfo zoneInfo in zoneCategoryInfo.Zones) {
							double time = zoneInfo.TotalTime.TotalSeconds;
							double hr = zoneInfo.AverageHeartRate;
							// Skips entries with a NaN time, a NaN or zero heart rate, or a zone
							// that is not in the category, so none of them affects the weighted
							// average.
							if (double.IsNaN(time) || double.IsNaN(hr) || 
								0 == hr || !zoneTimeTotals.ContainsKey(zoneInfo.Zone) || !zoneTimeWeightedHRTotals.ContainsKey(zoneInfo.Zone)) {
								continue;
							}
							
							// The first real contribution replaces the NaN marker with 0;
							// otherwise adding to NaN would keep the total NaN forever.
							if (double.IsNaN(zoneTimeTotals[zoneInfo.Zone])) {
								zoneTimeTotals[zoneInfo.Zone] = 0;
							}
							if (double.IsNaN(zoneTimeWeightedHRTotals[zoneInfo.Zone])) {
								zoneTimeWeightedHRTotals[zoneInfo.Zone] = 0;
							}
							
							// Total seconds spent in the zone, used as the divisor below.
							zoneTimeTotals[zoneInfo.Zone] = zoneTimeTotals[zoneInfo.Zone] + time;

							// sum the weighted zone values
							zoneTimeWeightedHRTotals[zoneInfo.Zone] = zoneTimeWeightedHRTotals[zoneInfo.Zone] + (hr * time);
						}
					}
				}

				{
					// find the average hr for at given zone across all activity hrs and zones
					IDictionary<INamedLowHighZone, float> values = new Dictionary<INamedLowHighZone, float>();
					// Example: 600 s at 140 plus 300 s at 160 gives 132000 / 900 = about 146.7.
					// Zones still at NaN, or with zero total time, are left out of the series
					// rather than stored as NaN.
					foreach (INamedLowHighZone zone in zoneCategory.Zones) {
						// the totals have already been summed... compare zone value totals to wtd hr totals across all zones...
						if (zoneTimeTotals.ContainsKey(zone) && !double.IsNaN(zoneTimeTotals[zone])
							&& zoneTimeWeightedHRTotals.ContainsKey(zone) && !double.IsNaN(zoneTimeWeightedHRTotals[zone])
							&& zoneTimeTotals[zone] > 0) {
							// Averaging is done in BPM; AddHRValue converts the result to a
							// percentage only for AvgHRPercent.
							AddHRValue<INamedLowHighZone>(values, zone, (float)(zoneTimeWeightedHRTotals[zone] / zoneTimeTotals[zone]));
						}
					}
					return new ChartDataSeriesInfo<INamedLowHighZone>[] { new ChartDataSeriesInfo<INamedLowHighZone>(DataType, DataColor, values) };
				}
			}
			#endregion
		}

		/// <summary>
		/// Same calculations as AvgHR with the percent flag set, so values are stored as heart-rate
		/// percentages. The percent label is appended to the name because UnitsLabel is empty in
		/// this mode.
		/// </summary>
		public class AvgHRPercent : ActivityReportChartDataProviders.AvgHR
		{
			private static Guid id = new Guid("c49e205b-78ed-4e02-a629-a40fd1aa2e22");

			public AvgHRPercent(ChartDataSeriesType chartType) : base(id, true, chartType) {
			}	

			public override string Name
			{
				get
				{
					return base.Name + " (" + HeartRatePercentLabel + ")";
				}
			}
		}
		#endregion

		#region Max Avg HR Data Provider
		/// <summary>
		/// Implements IActivityReportChartDataProvider to expose max HR data to charts
		/// </summary>
		public class MaxAvgHR : HeartRateDataProvider, IActivityReportChartDataProvider
		{
			private static Guid id = new Guid("58935e10-6a33-4e7b-800b-13321b143fb2");

			/// <summary>
			/// Public entry point for the BPM variant: it passes this class's id and false for the
			/// percent flag.
			/// </summary>
			public MaxAvgHR(ChartDataSeriesType chartType) : this(id, false, chartType) {
			}

			#region Construction
			/// <summary>
			/// Protected so MaxAvgHRPercent can reuse the same calculation with its own id and the
			/// percent flag set.
			/// </summary>
			protected MaxAvgHR(Guid id, bool isPercent, ChartDataSeriesType chartType) : base(id, isPercent, chartType)
			{
				DataColor = Color.FromArgb(164, 0, 0);
			}
			#endregion

			#region IActivityReportChartDataProviderMembers
			public override string Name
			{
				get
				{
					return CommonResources.Text.LabelMaxAvgHR;
				}
			}

			public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
			{
				IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
				foreach(GroupedActivities group in groups) {
					// Groups use MaximumAverageHeartRate.
					AddHRValue<GroupedActivities>(values, group, group.MaximumAverageHeartRate);
				}

				return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
			}
			
			public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
			{
				IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
				foreach(IActivity activity in activities) {
					// Single activities use the cached MaximumHeartRate instead, so per-activity
					// points are not averages.
					AddHRValue<IActivity>(values, activity, ActivityInfoCache.Instance.GetInfo(activity).MaximumHeartRate);
				}

				return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
			}
			
			/// <summary>
			/// For each zone, keeps the highest zone average heart rate found among the given
			/// activities.
			/// </summary>
			public override IList<ChartDataSeriesInfo<INamedLowHighZone>> GetZoneData(IList<IActivity> activities, GroupedActivities.ZoneGroupBy groupBy, IZoneCategory zoneCategory) {
				// Grouping by activity, or having no zone category, is handled by the base
				// implementation.
				if (GroupedActivities.ZoneGroupBy.Activity == groupBy || null == zoneCategory) {
					return base.GetZoneData(activities, groupBy, zoneCategory);
				}

				// NaN marks a zone that has no average yet.
				IDictionary<INamedLowHighZone, double> zoneMaxAverageHeartRates = new Dictionary<INamedLowHighZone, double>();
				foreach (INamedLowHighZone zone in zoneCategory.Zones) {
					zoneMaxAverageHeartRates.Add(zone, double.NaN);
				}

				foreach(IActivity activity in activities) {
					ZoneCategoryInfo zoneCategoryInfo = GetZoneCategoryInfo(activity, groupBy, zoneCategory);
					if (null != zoneCategoryInfo) {
						foreach (ZoneInfo zoneInfo in zoneCategoryInfo.Zones) {
							double averageHR = zoneInfo.AverageHeartRate;
							// skip NaN averages and zones that are not part of the category
							if (double.IsNaN(averageHR) || !zoneMaxAverageHeartRates.ContainsKey(zoneInfo.Zone)) {
								continue;
							}
							
							// update the max heart rate value for this zone if necessary
							if (double.IsNaN(zoneMaxAverageHeartRates[zoneInfo.Zone]) || zoneMaxAverageHeartRates[zoneInfo.Zone] < averageHR) {
								zoneMaxAverageHeartRates[zoneInfo.Zone] = averageHR;
							}
						}
					}
				}

				{
					IDictionary<INamedLowHighZone, float> values = new Dictionary<INamedLowHighZone, float>();
					// Zones that never received an average stay NaN and are left out of the
					// series.
					foreach (KeyValuePair<INamedLowHighZone, double> zoneAverages in zoneMaxAverageHeartRates) {
						if (!double.IsNaN(zoneAverages.Value)) {
							AddHRValue<INamedLowHighZone>(values, zoneAverages.Key, (float)zoneAverages.Value);
						}
					}
					return new ChartDataSeriesInfo<INamedLowHighZone>[] { new ChartDataSeriesInfo<INamedLowHighZone>(DataType, DataColor, values) };
				}
			}
			#endregion
		}

		/// <summary>
		/// MaxAvgHR with the percent flag set; the percent label goes into the name because
		/// UnitsLabel is empty in this mode.
		/// </summary>
		public class MaxAvgHRPercent : ActivityReportChartDataProviders.MaxAvgHR
		{
			private static Guid id = new Guid("89f18d8e-44d3-44f8-9c1d-6a0ebd4a05f8");

			public MaxAvgHRPercent(ChartDataSeriesType chartType) : base(id, true, chartType) {
			}

			public override string Name
			{
				get
				{
					return base.Name + " (" + HeartRatePercentLabel + ")";
				}
			}
		}
		#endregion
		#region Max HR Data Provider
		/// <summary>
		/// Implements IActivityReportChartDataProvider to expose max HR data to charts
		/// </summary>
		public partial class MaxHR : HeartRateDataProvider, IActivityReportChartDataProvider
		{
			/// <summary>
			/// Creates the BPM variant by passing false for the percent flag.
			/// </summary>
			public MaxHR(ChartDataSeriesType chartType) : this(id, false, chartType) {
			}
		}
		#endregion
	}
}
