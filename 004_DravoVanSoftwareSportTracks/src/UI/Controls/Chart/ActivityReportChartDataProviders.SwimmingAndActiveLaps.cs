/*
 * Supplies chart series for activity reports, covering swimming metrics derived from pool lengths
 * and totals over the active laps of each activity. Every provider pairs GetGroupedData and
 * GetActivityData, which each build one dictionary from a group or an activity to a float and wrap
 * it in a single ChartDataSeriesInfo carrying the provider's DataType and DataColor. The swim
 * providers fetch pool lengths through GetPoolLengths and reduce them with a LapPoolLengths
 * function. The active-lap providers read interval totals from a group, or ActiveLapsTotalDetail
 * from the ActivityInfoCache singleton for an activity. Values enter the dictionary through
 * base-class Add helpers, and axis and pie-label formatting come from ConfigureValueAxis and
 * PieValueString overrides.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using ZedGraph;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
	//---------------------------------------------------------------------

	partial class ActivityReportChartDataProviders
	{
		public partial class SwimAverageStrokes : SwimDataProviderBase, IActivityReportChartDataProvider
		{
			/// <summary>
			/// Static, so every instance of this provider kind shares one identifier.
			/// </summary>
			static Guid id = new Guid ("ffd9558e-ffc2-4c68-b2ec-40a0f4f3b564");

			#region IActivityReportChartDataProvider members

			/// <summary>
			/// Returns exactly one series whatever the input size. An empty groups list yields a
			/// series over an empty dictionary. Each group's pool lengths are reduced to an average
			/// stroke count per length before AddValue records it.
			/// </summary>
			public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData (IList<GroupedActivities> groups)
			{
				// Groups themselves are the keys, so a group listed twice reaches AddValue twice
				// with the same key, and the outcome rests on how AddValue treats an existing key.
				IDictionary<GroupedActivities, float> dict = new Dictionary<GroupedActivities, float> ();
				foreach (GroupedActivities group in groups)
				{
					IList<IPoolLengthInfo> poollengths = GetPoolLengths (group);
					AddValue (dict, group, LapPoolLengths.AverageStrokesPerLength(poollengths));
				}
				return new[] { new ChartDataSeriesInfo<GroupedActivities> (DataType, DataColor, dict) };
			}

			/// <summary>
			/// Same reduction as the grouped path, but pool lengths are fetched per activity, so
			/// each bar or point is one activity.
			/// </summary>
			public IList<ChartDataSeriesInfo<IActivity>> GetActivityData (IList<IActivity> activities)
			{
				IDictionary<IActivity, float> dict = new Dictionary<IActivity, float> ();
				foreach (IActivity act in activities)
				{
					IList<IPoolLengthInfo> poollengths = GetPoolLengths (act);
					AddValue (dict, act, LapPoolLengths.AverageStrokesPerLength (poollengths));
				}
				return new[] { new ChartDataSeriesInfo<IActivity> (DataType, DataColor, dict) };
			}

			#endregion
		}

		//---------------------------------------------------------------------

		public class SwimSWOLF : SwimDataProviderBase, IActivityReportChartDataProvider
		{
			/// <summary>
			/// Identifier handed to the base constructor below; it differs from the other
			/// providers' ids so each can be told apart.
			/// </summary>
			static Guid id = new Guid ("5d6b6504-d6f1-4ff7-88ec-39d880587dd3");

			/// <summary>
			/// Passes the static id and chart type to SwimDataProviderBase, then sets the series
			/// colour after the base constructor has run, so this colour is the one used.
			/// </summary>
			public SwimSWOLF (ChartDataSeriesType chartType)
				: base (id, chartType)
			{
				DataColor = Color.FromArgb (204, 0, 0);
			}

			#region IActivityReportChartDataProvider members

			public override string Name
			{
				// Localized label used as the provider's display name.
				get { return Resources.Common_Label_SwimSWOLF; }
			}

			public override string MenuGroup
			{
				// Files this provider under the swimming category in the chart menu, like the
				// other swim providers here.
				get { return Resources.Data_ActivityCategory_MyActivities_Swimming_Name; }
			}

			/// <summary>
			/// Per group, the pool lengths are reduced by LapPoolLengths.AverageSWOLF, and the
			/// result is stored through AddValue under the group key.
			/// </summary>
			public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData (IList<GroupedActivities> groups)
			{
				IDictionary<GroupedActivities, float> dict = new Dictionary<GroupedActivities, float> ();
				foreach (GroupedActivities group in groups)
				{
					IList<IPoolLengthInfo> poollengths = GetPoolLengths (group);
					AddValue (dict, group, LapPoolLengths.AverageSWOLF (poollengths));
				}
				return new[] { new ChartDataSeriesInfo<GroupedActivities> (DataType, DataColor, dict) };
			}

			/// <summary>
			/// Per-activity counterpart of GetGroupedData, using the same AverageSWOLF reduction
			/// over that activity's pool lengths.
			/// </summary>
			public IList<ChartDataSeriesInfo<IActivity>> GetActivityData (IList<IActivity> activities)
			{
				IDictionary<IActivity, float> dict = new Dictionary<IActivity, float> ();
				foreach (IActivity act in activities)
				{
					IList<IPoolLengthInfo> poollengths = GetPoolLengths (act);
					AddValue (dict, act, LapPoolLengths.AverageSWOLF (poollengths));
				}
				return new[] { new ChartDataSeriesInfo<IActivity> (DataType, DataColor, dict) };
			}

			#endregion
		}

		//---------------------------------------------------------------------

		public class SwimEfficiency : SwimDataProviderBase, IActivityReportChartDataProvider
		{
			static Guid id = new Guid ("d73c8eaf-13e5-4e01-a829-757dd671dd11");

			/// <summary>
			/// Same construction pattern as SwimSWOLF, with its own id and colour.
			/// </summary>
			public SwimEfficiency (ChartDataSeriesType chartType)
				: base (id, chartType)
			{
				DataColor = Color.FromArgb (16, 144, 160);
			}

			#region IActivityReportChartDataProvider members

			public override string Name
			{
				get { return Resources.Common_Label_SwimEfficiency; }
			}

			public override string MenuGroup
			{
				get { return Resources.Data_ActivityCategory_MyActivities_Swimming_Name; }
			}

			/// <summary>
			/// Groups are reduced with LapPoolLengths.AverageEfficiency; how lengths are weighted
			/// is decided there, not here.
			/// </summary>
			public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData (IList<GroupedActivities> groups)
			{
				IDictionary<GroupedActivities, float> dict = new Dictionary<GroupedActivities, float> ();
				foreach (GroupedActivities group in groups)
				{
					IList<IPoolLengthInfo> poollengths = GetPoolLengths (group);
					AddValue (dict, group, LapPoolLengths.AverageEfficiency (poollengths));
				}
				return new[] { new ChartDataSeriesInfo<GroupedActivities> (DataType, DataColor, dict) };
			}

			/// <summary>
			/// Per-activity counterpart, using the same AverageEfficiency reduction.
			/// </summary>
			public IList<ChartDataSeriesInfo<IActivity>> GetActivityData (IList<IActivity> activities)
			{
				IDictionary<IActivity, float> dict = new Dictionary<IActivity, float> ();
				foreach (IActivity act in activities)
				{
					IList<IPoolLengthInfo> poollengths = GetPoolLengths (act);
					AddValue (dict, act, LapPoolLengths.AverageEfficiency (poollengths));
				}
				return new[] { new ChartDataSeriesInfo<IActivity> (DataType, DataColor, dict) };
			}

			#endregion
		}

		//---------------------------------------------------------------------

		public class SwimStrokeRate : SwimDataProviderBase, IActivityReportChartDataProvider
		{
			static Guid id = new Guid ("467c8eaf-9e06-4cc6-ad24-61441e70d390");

			/// <summary>
			/// Same construction pattern as the other swim providers, with its own id and colour.
			/// </summary>
			public SwimStrokeRate (ChartDataSeriesType chartType)
				: base (id, chartType)
			{
				DataColor = Color.FromArgb (234, 120, 24);
			}

			#region IActivityReportChartDataProvider members

			public override string Name
			{
				get { return Resources.Common_Label_SwimStrokeRate; }
			}

			public override string MenuGroup
			{
				get { return Resources.Data_ActivityCategory_MyActivities_Swimming_Name; }
			}

			/// <summary>
			/// Uses LapPoolLengths.StrokeRate over each group's pool lengths; how lengths are
			/// combined into one rate is decided inside that function.
			/// </summary>
			public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData (IList<GroupedActivities> groups)
			{
				IDictionary<GroupedActivities, float> dict = new Dictionary<GroupedActivities, float> ();
				foreach (GroupedActivities group in groups)
				{
					IList<IPoolLengthInfo> poollengths = GetPoolLengths (group);
					AddValue (dict, group, LapPoolLengths.StrokeRate (poollengths));
				}
				return new[] { new ChartDataSeriesInfo<GroupedActivities> (DataType, DataColor, dict) };
			}

			/// <summary>
			/// Per-activity counterpart using StrokeRate on the activity's pool lengths.
			/// </summary>
			public IList<ChartDataSeriesInfo<IActivity>> GetActivityData (IList<IActivity> activities)
			{
				IDictionary<IActivity, float> dict = new Dictionary<IActivity, float> ();
				foreach (IActivity act in activities)
				{
					IList<IPoolLengthInfo> poollengths = GetPoolLengths (act);
					AddValue (dict, act, LapPoolLengths.StrokeRate (poollengths));
				}
				return new[] { new ChartDataSeriesInfo<IActivity> (DataType, DataColor, dict) };
			}

			#endregion
		}

		//---------------------------------------------------------------------

		public class ActiveLapsTotalDistance : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
		{
			private static Guid id = new Guid ("ff1449c0-fe03-494c-8a79-ab0fb3360773");

			/// <summary>
			/// No DataColor is assigned, so this provider keeps whatever colour the base
			/// constructor leaves.
			/// </summary>
			public ActiveLapsTotalDistance (ChartDataSeriesType chartType)
				: base (id, chartType)
			{
			}

			#region IActivityReportChartDataProvider members

			public override string Name
			{
				get { return CommonResources.Text.LabelTotalDistance; }
			}

			public override string MenuGroup
			{
				get { return ActiveLapsLabel; }
			}

			/// <summary>
			/// Joins Name and the active-intervals label with a colon, so the full name reads as
			/// the total-distance label, then ": ", then that text.
			/// </summary>
			public override string FullName
			{
				get
				{
					return Name + ": " + Resources.Data_SplitInterval_ActiveIntervals_Text;
				}
			}

			/// <summary>
			/// Appends the plural name of the current DistanceUnits in parentheses, so the label
			/// follows the user's unit setting.
			/// </summary>
			public override string ChartAxisLabel
			{
				get
				{
					return Name + " (" + Length.LabelPlural (DistanceUnits) + ")";
				}
			}

			/// <summary>
			/// Base configuration runs first, so the one-decimal minimum set afterwards is applied
			/// last.
			/// </summary>
			public override void ConfigureValueAxis (Axis axis)
			{
				base.ConfigureValueAxis (axis);
				axis.SetMinimumDecimals(1);
			}

			public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData (IList<GroupedActivities> groups)
			{
				IDictionary<GroupedActivities, float> dict = new Dictionary<GroupedActivities, float> ();
				foreach (GroupedActivities group in groups)
				{
					// Groups carry a precomputed active-interval distance in meters.
					// AddDistanceValue receives meters here and in the per-activity path.
					AddDistanceValue (dict, group, group.IntervalActiveDistanceMeters);
				}
				return new[] { new ChartDataSeriesInfo<GroupedActivities> (DataType, DataColor, dict) };
			}

			public IList<ChartDataSeriesInfo<IActivity>> GetActivityData (IList<IActivity> activities)
			{
				IDictionary<IActivity, float> dict = new Dictionary<IActivity, float> ();
				foreach (IActivity act in activities)
				{
					// Each activity's info comes from the shared cache; ActiveLapsTotalDetail
					// holds the totals over its active laps, and its meter distance is what is
					// charted.
					AddDistanceValue (dict, act, ActivityInfoCache.Instance.GetInfo (act).ActiveLapsTotalDetail.LapDistanceMeters);
				}
				return new[] { new ChartDataSeriesInfo<IActivity> (DataType, DataColor, dict) };
			}

			/// <summary>
			/// labelFormat is not used; the value is formatted as a length in DistanceUnits with
			/// the "U" format string.
			/// </summary>
			public override string PieValueString (double value, System.Globalization.NumberFormatInfo labelFormat)
			{
				return Length.ToString (value, DistanceUnits, "U");
			}

			#endregion
		}

		//---------------------------------------------------------------------

		public class ActiveLapsTotalTime : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
		{
			private static Guid id = new Guid ("69f38c25-6db3-4bf8-9b2e-22b4da77078c");

			public ActiveLapsTotalTime (ChartDataSeriesType chartType)
				: base (id, chartType)
			{
				// Sets a fixed colour after the base constructor runs.
				DataColor = Color.FromArgb (85, 87, 83);
			}

			#region IActivityReportChartDataProvider members

			public override string Name
			{
				get { return CommonResources.Text.LabelTotalTime; }
			}

			public override string MenuGroup
			{
				get { return ActiveLapsLabel; }
			}

			public override string FullName
			{
				get { return Name + ": " + Resources.Data_SplitInterval_ActiveIntervals_Text; }
			}

			/// <summary>
			/// Marks the axis as a time axis, matching the second-based values stored below.
			/// </summary>
			public override void ConfigureValueAxis (Axis axis)
			{
				base.ConfigureValueAxis (axis);
				axis.SetTimeAxis();
			}

			public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData (IList<GroupedActivities> groups)
			{
				IDictionary<GroupedActivities, float> dict = new Dictionary<GroupedActivities, float> ();
				foreach (GroupedActivities group in groups)
				{
					// TimeSpan seconds are narrowed to float. For example, 5400.25 s becomes the
					// float 5400.25; very long totals lose sub-second precision.
					AddValue (dict, group, (float)group.IntervalActiveTime.TotalSeconds);
				}
				return new[] { new ChartDataSeriesInfo<GroupedActivities> (DataType, DataColor, dict) };
			}

			public IList<ChartDataSeriesInfo<IActivity>> GetActivityData (IList<IActivity> activities)
			{
				IDictionary<IActivity, float> dict = new Dictionary<IActivity, float> ();
				foreach (IActivity act in activities)
				{
					// Uses elapsed time over the activity's active laps, taken from the cached
					// detail.
					LapDetailInfo lapInfo = ActivityInfoCache.Instance.GetInfo (act).ActiveLapsTotalDetail;
					AddValue (dict, act, (float)lapInfo.LapElapsed.TotalSeconds);
				}
				return new[] { new ChartDataSeriesInfo<IActivity> (DataType, DataColor, dict) };
			}

			/// <summary>
			/// Treats the pie value as seconds, so 5400 becomes a time string for 1:30:00 in the
			/// Time formatter's style.
			/// </summary>
			public override string PieValueString (double value, System.Globalization.NumberFormatInfo labelFormat)
			{
				return Time.ToString (TimeSpan.FromSeconds (value));
			}

			#endregion
		}

		//---------------------------------------------------------------------

		public class ActiveLapsAvgPace : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
		{
			private static Guid id = new Guid ("c2ec72bc-beae-4eed-9765-0ecf2dae208c");

			public ActiveLapsAvgPace (ChartDataSeriesType chartType)
				: base (id, chartType)
			{
				DataColor = Color.FromArgb (32, 74, 135);
			}

			#region IActivityReportChartDataProvider members

			public override string Name
			{
				get { return CommonResources.Text.LabelAvgPace; }
			}

			/// <summary>
			/// Unlike Name, the axis label carries the pace unit label in parentheses.
			/// </summary>
			public override string ChartAxisLabel
			{
				get { return Name + " (" + GetSpeedUnitsLabel (Speed.Units.Pace) + ")"; }
			}

			public override string MenuGroup
			{
				get { return ActiveLapsLabel; }
			}

			public override string FullName
			{
				get { return Name + ": " + Resources.Data_SplitInterval_ActiveIntervals_Text; }
			}

			/// <summary>
			/// Time axis, matching the time-based pace values produced by AddPaceValue.
			/// </summary>
			public override void ConfigureValueAxis (Axis axis)
			{
				base.ConfigureValueAxis (axis);
				axis.SetTimeAxis();
			}

			public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData (IList<GroupedActivities> groups)
			{
				// CategoryFilter is read once before the loop and the same category goes to every
				// AddPaceValue call.
				IActivityCategory cat = CategoryFilter;
				IDictionary<GroupedActivities, float> dict = new Dictionary<GroupedActivities, float> ();
				foreach (GroupedActivities group in groups)
				{
					double dist = 0;
					TimeSpan time = TimeSpan.Zero;
					// Fills the group's active-lap distance and time totals through out
					// parameters.
					GetActiveLapsDistanceTimeTotals (group, out dist, out time);

					// Speed in meters per second. For example, 5000 m over 1500 s gives about
					// 3.333. A zero-second total yields 0 instead of a double division that would
					// give infinity or NaN. The value stays in meters per second; AddPaceValue
					// receives it together with the category.
					double metersPerSec = time.TotalSeconds > 0 ? dist / time.TotalSeconds : 0;
					AddPaceValue (cat, dict, group, metersPerSec);
				}
				return new[] { new ChartDataSeriesInfo<GroupedActivities> (DataType, DataColor, dict) };
			}

			public IList<ChartDataSeriesInfo<IActivity>> GetActivityData (IList<IActivity> activities)
			{
				IActivityCategory cat = CategoryFilter;
				IDictionary<IActivity, float> dict = new Dictionary<IActivity, float> ();
				foreach (IActivity act in activities)
				{
					// Per activity, the same ratio is taken from the cached active-lap distance
					// and elapsed time, with the same zero-time guard.
					LapDetailInfo lapInfo = ActivityInfoCache.Instance.GetInfo (act).ActiveLapsTotalDetail;
					double metersPerSec = lapInfo.LapElapsed.TotalSeconds > 0 ? lapInfo.LapDistanceMeters / lapInfo.LapElapsed.TotalSeconds : 0;
					AddPaceValue (cat, dict, act, metersPerSec);
				}
				return new[] { new ChartDataSeriesInfo<IActivity> (DataType, DataColor, dict) };
			}

			/// <summary>
			/// Pie values are formatted as a time span in seconds, like the axis.
			/// </summary>
			public override string PieValueString (double value, System.Globalization.NumberFormatInfo labelFormat)
			{
				return Time.ToString (TimeSpan.FromSeconds (value));
			}

			#endregion
		}

		//---------------------------------------------------------------------

		public class ActiveLapsAvgSpeed : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
		{
			private static Guid id = new Guid ("0ec30014-d541-49fc-b7b1-cce29f6ead08");

			public ActiveLapsAvgSpeed (ChartDataSeriesType chartType)
				: base (id, chartType)
			{
				DataColor = Color.FromArgb (32, 74, 135);
			}

			#region IActivityReportChartDataProvider members

			public override string Name
			{
				get { return CommonResources.Text.LabelAvgSpeed; }
			}

			/// <summary>
			/// Uses the speed units label rather than the pace label used by ActiveLapsAvgPace.
			/// </summary>
			public override string ChartAxisLabel
			{
				get { return Name + " (" + GetSpeedUnitsLabel (Speed.Units.Speed) + ")"; }
			}

			public override string MenuGroup
			{
				get { return ActiveLapsLabel; }
			}

			public override string FullName
			{
				get { return Name + ": " + Resources.Data_SplitInterval_ActiveIntervals_Text; }
			}

			public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData (IList<GroupedActivities> groups)
			{
				IActivityCategory cat = CategoryFilter;
				IDictionary<GroupedActivities, float> dict = new Dictionary<GroupedActivities, float> ();
				foreach (GroupedActivities group in groups)
				{
					double dist = 0;
					TimeSpan time = TimeSpan.Zero;
					// Same totals and zero-time guard as ActiveLapsAvgPace; only the final helper
					// differs, AddSpeedValue instead of AddPaceValue.
					GetActiveLapsDistanceTimeTotals (group, out dist, out time);

					double metersPerSec = time.TotalSeconds > 0 ? dist / time.TotalSeconds : 0;
					AddSpeedValue (cat, dict, group, metersPerSec);
				}
				return new[] { new ChartDataSeriesInfo<GroupedActivities> (DataType, DataColor, dict) };
			}

			public IList<ChartDataSeriesInfo<IActivity>> GetActivityData (IList<IActivity> activities)
			{
				IActivityCategory cat = CategoryFilter;
				IDictionary<IActivity, float> dict = new Dictionary<IActivity, float> ();
				foreach (IActivity act in activities)
				{
					// Per-activity speed comes from the cached active-lap totals, for example
					// 20000 m over 2400 s giving about 8.333 m/s before AddSpeedValue.
					LapDetailInfo lapInfo = ActivityInfoCache.Instance.GetInfo (act).ActiveLapsTotalDetail;
					double metersPerSec = lapInfo.LapElapsed.TotalSeconds > 0 ? lapInfo.LapDistanceMeters / lapInfo.LapElapsed.TotalSeconds : 0;
					AddSpeedValue (cat, dict, act, metersPerSec);
				}
				return new[] { new ChartDataSeriesInfo<IActivity> (DataType, DataColor, dict) };
			}

			#endregion
		}

		//---------------------------------------------------------------------

		public class ActiveLapsAvgHR : HeartRateDataProvider, IActivityReportChartDataProvider
		{
			private static Guid id = new Guid ("8f9b9d77-fa7f-4797-98e0-7222d5e7ca89");

			/// <summary>
			/// Public constructor chains to the protected one with isPercent false;
			/// ActiveLapsAvgHRPercent uses the protected one with true.
			/// </summary>
			public ActiveLapsAvgHR (ChartDataSeriesType chartType)
				: this (id, false, chartType)
			{
			}

			/// <summary>
			/// Protected so a subclass can supply its own id and percent flag. The colour is set
			/// here, so both heart-rate variants share it.
			/// </summary>
			protected ActiveLapsAvgHR (Guid id, bool isPercent, ChartDataSeriesType chartType)
				: base(id, isPercent, chartType)
			{
				DataColor = Color.FromArgb (204, 0, 0);
			}

			#region IActivityReportChartDataProvider members

			public override string Name
			{
				get { return CommonResources.Text.LabelAvgHR; }
			}

			public override string MenuGroup
			{
				get { return ActiveLapsLabel; }
			}

			/// <summary>
			/// FullName reads Name through virtual dispatch, so in ActiveLapsAvgHRPercent it picks
			/// up the percent suffix as well.
			/// </summary>
			public override string FullName
			{
				get
				{
					return Name + ": " + Resources.Data_SplitInterval_ActiveIntervals_Text;
				}
			}

			public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData (IList<GroupedActivities> groups)
			{
				IDictionary<GroupedActivities, float> dict = new Dictionary<GroupedActivities, float> ();
				foreach (GroupedActivities group in groups)
				{
					// The group's active-interval average heart rate goes to AddHRValue. The
					// isPercent flag given to the base and the Name override are the only
					// differences in this file from the percent variant.
					AddHRValue (dict, group, group.IntervalActiveAverageHeartRate);
				}
				return new[] { new ChartDataSeriesInfo<GroupedActivities> (DataType, DataColor, dict) };
			}

			public IList<ChartDataSeriesInfo<IActivity>> GetActivityData (IList<IActivity> activities)
			{
				IDictionary<IActivity, float> dict = new Dictionary<IActivity, float> ();
				foreach (IActivity act in activities)
				{
					// Per activity, the average heart rate per minute over the active laps comes
					// from the cached detail.
					LapDetailInfo lapInfo = ActivityInfoCache.Instance.GetInfo (act).ActiveLapsTotalDetail;
					AddHRValue (dict, act, lapInfo.AverageHeartRatePerMinute);
				}
				return new[] { new ChartDataSeriesInfo<IActivity> (DataType, DataColor, dict) };
			}

			#endregion
		}

		//---------------------------------------------------------------------

		public class ActiveLapsAvgHRPercent : ActiveLapsAvgHR
		{
			/// <summary>
			/// A separate id, so the percent variant is a distinct provider from ActiveLapsAvgHR.
			/// </summary>
			private static Guid id = new Guid ("564cb8fb-59d4-407b-8781-a856d76c9fe4");

			/// <summary>
			/// Passes true for isPercent through the protected ActiveLapsAvgHR constructor;
			/// everything else is inherited.
			/// </summary>
			public ActiveLapsAvgHRPercent (ChartDataSeriesType chartType)
				: base (id, true, chartType)
			{
			}

			public override string Name
			{
				// Adds HeartRatePercentLabel in parentheses after the inherited name.
				get { return base.Name + " (" + HeartRatePercentLabel + ")"; }
			}
		}

		//---------------------------------------------------------------------

		public partial class ActiveLapsAvgCadence : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
		{
			/// <summary>
			/// Passes id and chart type to the base, then sets the series colour.
			/// </summary>
			public ActiveLapsAvgCadence (ChartDataSeriesType chartType)
				: base (id, chartType)
			{
				DataColor = Color.FromArgb (78, 154, 6);
			}

			public override string Name
			{
				get { return CommonResources.Text.LabelAvgCadence; }
			}

			public override string MenuGroup
			{
				get { return ActiveLapsLabel; }
			}

			/// <summary>
			/// Same colon-joined pattern as the other active-lap providers, marking the value as
			/// covering active intervals only.
			/// </summary>
			public override string FullName
			{
				get { return Name + ": " + Resources.Data_SplitInterval_ActiveIntervals_Text; }
			}
		}
	}
}
