/*
 * Supplies chart data series for rest-interval laps (distance, time, pace, speed, heart rate,
 * cadence, power), plus active-interval cadence and power and athlete weight. Most provider
 * classes pass a fixed per-class Guid and the requested series type to a shared base constructor,
 * then override the labels, menu group or axis setup they need. Both data methods follow one
 * pattern: fill a dictionary keyed by the charted item through a base helper, then return a
 * one-element array holding a single series tagged with DataType and DataColor. Grouped data reads
 * interval totals already held on each group, while per-activity data reads the lap detail from
 * ActivityInfoCache.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals.Chart;
using ZedGraph;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data.Measurement;
using System.Drawing;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
  partial class ActivityReportChartDataProviders
  {
    public partial class ActiveLapsAvgCadence : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
    {
      /// <summary>
      /// Per-class identifier; being static, it is shared by every instance of this provider.
      /// </summary>
      private static Guid id = new Guid("c3463982-b057-4a17-a806-a3593ec7c8ad");

      #region IChartDataProvider Members

      /// <summary>
      /// Each group's active-interval average cadence goes through AddValue into a dictionary keyed
      /// by that group. The result is wrapped as the only series, with this provider's DataType and
      /// DataColor. An empty group list gives one series over an empty dictionary, not an empty
      /// array.
      /// </summary>
      public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
      {
        IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
        foreach (GroupedActivities group in groups)
          AddValue(values, group, group.IntervalActiveAverageCadence);

        return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
      }

      /// <summary>
      /// The per-activity counterpart takes the value from the cached info's active-lap total
      /// detail instead of a group property, so both views chart the same measure from different
      /// sources.
      /// </summary>
      public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
      {
        IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
        foreach (IActivity activity in activities)
          AddValue(values, activity, ActivityInfoCache.Instance.GetInfo(activity).ActiveLapsTotalDetail.AverageCadencePerMinute);

        return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
      }
      #endregion
    }

    public class ActiveLapsAvgPower : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
    {
      private static Guid id = new Guid("fee8b6f8-5836-4dcc-874a-0538b314b07d");

      /// <summary>
      /// The base gets this class's id and the requested series type, then the series color is
      /// fixed for this provider.
      /// </summary>
      public ActiveLapsAvgPower(ChartDataSeriesType chartType) : base(id, chartType)
      {
        DataColor = Color.FromArgb(117, 68, 130);
      }

      #region IChartDataProvider Members

      public override string Name
      {
        get { return CommonResources.Text.LabelAvgPower; }
      }

      public override string MenuGroup
      {
        get { return ActiveLapsLabel; }
      }

      /// <summary>
      /// The active-intervals suffix separates this entry from RestLapsAvgPower, whose Name is the
      /// same power label.
      /// </summary>
      public override String FullName
      {
        get { return Name + ": " + Properties.Resources.Data_SplitInterval_ActiveIntervals_Text; }
      }

      /// <summary>
      /// Same pattern as the active cadence provider, using the group's active-interval average
      /// power.
      /// </summary>
      public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
      {
        IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
        foreach (GroupedActivities group in groups)
          AddValue(values, group, group.IntervalActiveAveragePower);

        return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
      }

      /// <summary>
      /// Reads AveragePowerWatts from the cached active-lap total detail for each activity.
      /// </summary>
      public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
      {
        IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
        foreach (IActivity activity in activities)
          AddValue(values, activity, ActivityInfoCache.Instance.GetInfo(activity).ActiveLapsTotalDetail.AveragePowerWatts);

        return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
      }
      #endregion
    }

    public class RestLapsTotalDistance : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
    {
      private static Guid id = new Guid("b80e5b46-aab2-4ba2-9a0e-dc3388e37070");

      /// <summary>
      /// No color is set here, so DataColor keeps whatever the base constructor assigned.
      /// </summary>
      public RestLapsTotalDistance(ChartDataSeriesType chartType) : base(id, chartType){}

      #region IChartDataProvider Members

      public override string Name
      {
        get { return CommonResources.Text.LabelTotalDistance; }
      }

      public override string MenuGroup
      {
        get { return RestLapsLabel; }
      }

      public override String FullName
      {
        get { return Name + ": " + Properties.Resources.Data_SplitInterval_RestIntervals_Text; }
      }

      /// <summary>
      /// The axis label appends the plural name of the current DistanceUnits in parentheses after
      /// Name.
      /// </summary>
      public override string ChartAxisLabel
      {
        get { return Name + " (" + Length.LabelPlural(DistanceUnits) + ")"; }
      }

      /// <summary>
      /// Base setup runs first, and the minimum of one decimal is applied on top of it, so
      /// base.ConfigureValueAxis cannot undo it.
      /// </summary>
      public override void ConfigureValueAxis(Axis axis)
      {
        base.ConfigureValueAxis(axis);
        axis.SetMinimumDecimals(1);
      }

      /// <summary>
      /// Rest distance is handed over in metres through AddDistanceValue rather than AddValue. The
      /// axis label and pie text for this provider are both expressed in DistanceUnits.
      /// </summary>
      public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
      {
        IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
        foreach (GroupedActivities group in groups)
          AddDistanceValue(values, group, group.IntervalRestDistanceMeters);

        return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
      }

      /// <summary>
      /// Per activity, the metres come from LapDistanceMeters of the cached rest-lap total detail.
      /// </summary>
      public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
      {
        IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
        foreach (IActivity activity in activities)
          AddDistanceValue(values, activity, ActivityInfoCache.Instance.GetInfo(activity).RestLapsTotalDetail.LapDistanceMeters);

        return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
      }

      /// <summary>
      /// labelFormat is ignored here; Length.ToString formats the slice value in DistanceUnits.
      /// </summary>
      public override string PieValueString(double value, System.Globalization.NumberFormatInfo labelFormat)
      {
        return Length.ToString(value, DistanceUnits, "U");
      }
      #endregion
    }

    public class RestLapsTotalTime : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
    {
      private static Guid id = new Guid("332f2e76-75e7-4e90-b51a-0e032345adcb");

      /// <summary>
      /// The base gets this class's id and series type, and then the series color is set.
      /// </summary>
      public RestLapsTotalTime(ChartDataSeriesType chartType) : base(id, chartType) 
      {
        DataColor = Color.FromArgb(85, 87, 83);
      }

      #region IChartDataProvider Members

      public override string Name
      {
        get { return CommonResources.Text.LabelTotalTime; }
      }

      public override string MenuGroup
      {
        get { return RestLapsLabel; }
      }

      public override string FullName
      {
        get { return Name + ": " + Properties.Resources.Data_SplitInterval_RestIntervals_Text; }
      }

      /// <summary>
      /// Values are seconds, so the value axis is switched to a time axis after the base
      /// configuration.
      /// </summary>
      public override void ConfigureValueAxis(Axis axis)
      {
        base.ConfigureValueAxis(axis);
        axis.SetTimeAxis();
      }

      /// <summary>
      /// Total rest time is charted as seconds cast to float; for example, 1 h 30 min of rest
      /// becomes 5400.
      /// </summary>
      public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
      {
        IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();

        foreach (GroupedActivities group in groups)
          AddValue(values, group, (float)group.IntervalRestTime.TotalSeconds);

        return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
      }

      /// <summary>
      /// Uses LapElapsed of the cached rest-lap total detail, cast to float seconds like the
      /// grouped values.
      /// </summary>
      public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
      {
        IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
        foreach (IActivity activity in activities)
          AddValue(values, activity, (float)ActivityInfoCache.Instance.GetInfo(activity).RestLapsTotalDetail.LapElapsed.TotalSeconds);

        return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
      }

      /// <summary>
      /// Turns the seconds back into a TimeSpan for the slice label, so 5400 becomes 1 h 30 min
      /// before Time.ToString formats it.
      /// </summary>
      public override string PieValueString(double value, System.Globalization.NumberFormatInfo labelFormat)
      {
        return Time.ToString(TimeSpan.FromSeconds(value));
      }
      #endregion
    }

    public class RestLapsAvgPace : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
    {
      private static Guid id = new Guid("00adf6a7-3c3a-4aab-84ec-ae7686b345d0");

      public RestLapsAvgPace(ChartDataSeriesType chartType) : base(id, chartType)
      {
        DataColor = Color.FromArgb(32, 74, 135);
      }

      #region IChartDataProvider Members

      public override string Name
      {
        get { return CommonResources.Text.LabelAvgPace; }
      }

      public override string ChartAxisLabel
      {
        // The axis label uses the pace form of the speed units label, not the speed form used by
        // RestLapsAvgSpeed.
        get { return Name + " (" + GetSpeedUnitsLabel(Speed.Units.Pace) + ")"; }
      }

      public override string MenuGroup
      {
        get { return RestLapsLabel; }
      }

      public override String FullName
      {
        get { return Name + ": " + Properties.Resources.Data_SplitInterval_RestIntervals_Text; }
      }

      /// <summary>
      /// Pace values are shown on a time axis, matching the time-span text in PieValueString.
      /// </summary>
      public override void ConfigureValueAxis(Axis axis)
      {
        base.ConfigureValueAxis(axis);
        axis.SetTimeAxis();

      }

      /// <summary>
      /// CategoryFilter is read once, so every group in this call gets the same filter.
      /// GetRestLapsDistanceTimeTotals fills the group's rest distance and time, and their ratio is
      /// metres per second: 1200 m over 600 s gives 2.0. A group with no rest time gets 0 instead
      /// of dividing by zero. RestLapsAvgSpeed computes the same ratio, so only AddPaceValue, which
      /// receives it, sets pace apart.
      /// </summary>
      public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
      {
        IActivityCategory filter = CategoryFilter;
        IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
        foreach (GroupedActivities group in groups)
        {
          double totalDistance = 0;
          TimeSpan totalTime = TimeSpan.Zero;
          GetRestLapsDistanceTimeTotals(group, out totalDistance, out totalTime);
          double pace = totalTime.TotalSeconds > 0 ? totalDistance / totalTime.TotalSeconds : 0;

          AddPaceValue(filter, values, group, pace);
        }

        return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
      }

      /// <summary>
      /// The per-activity ratio comes from the cached rest-lap total detail, with the same
      /// zero-time guard and the same single filter read.
      /// </summary>
      public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
      {
        IActivityCategory filter = CategoryFilter;
        IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
        foreach (IActivity activity in activities)
        {
          LapDetailInfo totalDetail = ActivityInfoCache.Instance.GetInfo(activity).RestLapsTotalDetail;
          double pace = totalDetail.LapElapsed.TotalSeconds > 0 ? totalDetail.LapDistanceMeters / totalDetail.LapElapsed.TotalSeconds : 0;
          AddPaceValue(filter, values, activity, pace);
        }

        return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
      }

      /// <summary>
      /// Formats the slice value as a time span of that many seconds, as the total-time provider
      /// does.
      /// </summary>
      public override string PieValueString(double value, System.Globalization.NumberFormatInfo labelFormat)
      {
        return Time.ToString(TimeSpan.FromSeconds(value));
      }
      #endregion
    }

    public class RestLapsAvgSpeed : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
    {
      private static Guid id = new Guid("52883b3b-c50b-4763-9e93-31af27785472");

      /// <summary>
      /// The base gets this class's id and series type, and then the series color is set.
      /// </summary>
      public RestLapsAvgSpeed(ChartDataSeriesType chartType) : base(id, chartType)
      {
        DataColor = Color.FromArgb(32, 74, 135);
      }

      #region IChartDataProvider Members

      public override string Name
      {
        get { return CommonResources.Text.LabelAvgSpeed; }
      }

      public override string ChartAxisLabel
      {
        // The axis label uses the speed form of the units label.
        get { return Name + " (" + GetSpeedUnitsLabel(Speed.Units.Speed) + ")"; }
      }

      public override string MenuGroup
      {
        get { return RestLapsLabel; }
      }

      public override String FullName
      {
        get { return Name + ": " + Properties.Resources.Data_SplitInterval_RestIntervals_Text; }
      }

      /// <summary>
      /// Same distance-over-time ratio and zero-time guard as RestLapsAvgPace. For example, 900 m
      /// over 300 s gives 3.0 m/s, which goes to AddSpeedValue with the filter read once before the
      /// loop.
      /// </summary>
      public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
      {
        IActivityCategory filter = CategoryFilter;
        IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
        foreach (GroupedActivities group in groups)
        {
          double totalDistance = 0;
          TimeSpan totalTime = TimeSpan.Zero;
          GetRestLapsDistanceTimeTotals(group, out totalDistance, out totalTime);
          double speed = totalTime.TotalSeconds > 0 ? totalDistance / totalTime.TotalSeconds : 0;

          AddSpeedValue(filter, values, group, speed);
        }

        return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
      }

      /// <summary>
      /// The per-activity speed is built from LapDistanceMeters and LapElapsed of the cached
      /// rest-lap total detail.
      /// </summary>
      public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
      {
        IActivityCategory filter = CategoryFilter;
        IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
        foreach (IActivity activity in activities)
        {
          LapDetailInfo totalDetail = ActivityInfoCache.Instance.GetInfo(activity).RestLapsTotalDetail;
          double speed = totalDetail.LapElapsed.TotalSeconds > 0 ? totalDetail.LapDistanceMeters / totalDetail.LapElapsed.TotalSeconds : 0;
          AddSpeedValue(filter, values, activity, speed);
        }

        return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
      }
      #endregion
    }

    public class RestLapsAvgHR : HeartRateDataProvider, IActivityReportChartDataProvider
    {
      private static Guid id = new Guid("ddb6aa06-e419-4c2c-b040-9407f75abeec");

      /// <summary>
      /// Charts absolute heart rate by chaining to the protected constructor with isPercent false
      /// and this class's own id.
      /// </summary>
      public RestLapsAvgHR(ChartDataSeriesType chartType) : this(id, false, chartType) { }

      /// <summary>
      /// Shared by this class and RestLapsAvgHRPercent; the caller's id and isPercent flag go
      /// straight to the heart-rate base before the color is set.
      /// </summary>
      protected RestLapsAvgHR(Guid id, bool isPercent, ChartDataSeriesType chartType) : base(id, isPercent, chartType)
      {
        DataColor = Color.FromArgb(204, 0, 0);
      }

      #region IChartDataProvider Members

      public override string Name
      {
        get { return CommonResources.Text.LabelAvgHR; }
      }

      public override string MenuGroup
      {
        get { return RestLapsLabel; }
      }

      public override String FullName
      {
        get { return Name + ": " + Properties.Resources.Data_SplitInterval_RestIntervals_Text; }
      }

      /// <summary>
      /// Group rest-interval average heart rate goes through AddHRValue. The isPercent flag given
      /// to the base is the only difference from the percent subclass, which reuses these methods
      /// unchanged.
      /// </summary>
      public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
      {
        IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
        foreach (GroupedActivities group in groups)
          AddHRValue(values, group, group.IntervalRestAverageHeartRate);

        return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
      }

      /// <summary>
      /// Per activity, the value is the average heart rate of the cached rest-lap total detail,
      /// also passed through AddHRValue.
      /// </summary>
      public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
      {
        IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
        foreach (IActivity activity in activities)
          AddHRValue(values, activity, ActivityInfoCache.Instance.GetInfo(activity).RestLapsTotalDetail.AverageHeartRatePerMinute);

        return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
      }
      #endregion
    }

    public class RestLapsAvgHRPercent : RestLapsAvgHR
    {
      /// <summary>
      /// A separate static id from RestLapsAvgHR's; this one is passed to the base, so the percent
      /// variant registers under its own Guid.
      /// </summary>
      private static Guid id = new Guid("2c06e7ee-b5b3-4ea1-b38d-9c0e62766756");

      /// <summary>
      /// Passes true for isPercent, so the inherited data methods work in percent mode.
      /// </summary>
      public RestLapsAvgHRPercent(ChartDataSeriesType chartType) : base(id, true, chartType) { }

      #region IChartDataProvider Members

      /// <summary>
      /// The percent label is appended to the inherited name. Because RestLapsAvgHR.FullName is
      /// built from Name, the full name picks up this suffix too.
      /// </summary>
      public override string Name
      {
        get { return base.Name + " (" + HeartRatePercentLabel + ")"; }
      }

      #endregion
    }

    public class RestLapsAvgCadence : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
    {
      private static Guid id = new Guid("27f56b99-215e-42ea-8875-e4d8ab853fa0");

      /// <summary>
      /// The base gets this class's id and series type, and then the series color is set.
      /// </summary>
      public RestLapsAvgCadence(ChartDataSeriesType chartType) : base(id, chartType)
      {
        DataColor = Color.FromArgb(78, 154, 6);
      }

      #region IChartDataProvider Members

      public override string Name
      {
        get { return CommonResources.Text.LabelAvgCadence; }
      }

      public override string MenuGroup
      {
        get { return RestLapsLabel; }
      }

      public override String FullName
      {
        get { return Name + ": " + Properties.Resources.Data_SplitInterval_RestIntervals_Text; }
      }

      /// <summary>
      /// Each group's rest-interval average cadence goes through AddValue into one series.
      /// </summary>
      public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
      {
        IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
        foreach (GroupedActivities group in groups)
          AddValue(values, group, group.IntervalRestAverageCadence);

        return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
      }

      /// <summary>
      /// Per activity, the value is AverageCadencePerMinute of the cached rest-lap total detail.
      /// </summary>
      public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
      {
        IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
        foreach (IActivity activity in activities)
          AddValue(values, activity, ActivityInfoCache.Instance.GetInfo(activity).RestLapsTotalDetail.AverageCadencePerMinute);

        return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
      }
      #endregion
    }

    public class RestLapsAvgPower : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
    {
      private static Guid id = new Guid("e67a0ff2-1aaf-4f30-9331-20cf226a1932");

      /// <summary>
      /// The base gets this class's id and series type, and then the series color is set.
      /// </summary>
      public RestLapsAvgPower(ChartDataSeriesType chartType) : base(id, chartType)
      {
        DataColor = Color.FromArgb(117, 68, 130);
      }

      #region IChartDataProvider Members

      public override string Name
      {
        get { return CommonResources.Text.LabelAvgPower; }
      }

      public override string MenuGroup
      {
        get { return RestLapsLabel; }
      }

      public override String FullName
      {
        get { return Name + ": " + Properties.Resources.Data_SplitInterval_RestIntervals_Text; }
      }

      /// <summary>
      /// Each group's rest-interval average power goes through AddValue into one series.
      /// </summary>
      public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
      {
        IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
        foreach (GroupedActivities group in groups)
          AddValue(values, group, group.IntervalRestAveragePower);

        return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values) };
      }

      /// <summary>
      /// Per activity, the value is AveragePowerWatts of the cached rest-lap total detail.
      /// </summary>
      public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
      {
        IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
        foreach (IActivity activity in activities)
          AddValue(values, activity, ActivityInfoCache.Instance.GetInfo(activity).RestLapsTotalDetail.AveragePowerWatts);

        return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values) };
      }
      #endregion
    }

    public partial class AthleteWeight : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
    {
      /// <summary>
      /// The series color is set after base construction, like the lap providers.
      /// </summary>
      public AthleteWeight(ChartDataSeriesType chartType) : base(id, chartType)
      {
        DataColor = Color.FromArgb(46, 52, 54);
      }

      #region IChartDataProvider Members
      public override string Name
      {
        get { return DravoVanSoftware.Common.Visuals.CommonResources.Text.LabelWeight; }
      }

      public override string ChartAxisLabel
      {
        // The axis label appends the capitalised label of the current WeightUnits.
        get { return Name + " (" + Weight.LabelCap(WeightUnits) + ")"; }
      }

      public override string MenuGroup
      {
        // Listed under the athlete view title instead of an active or rest interval group.
        get { return Properties.Resources.UI_Views_Athlete_MainView_Title; }
      }

      /// <summary>
      /// Base setup runs first, and then at least one decimal place is kept on the weight axis.
      /// </summary>
      public override void ConfigureValueAxis(Axis axis)
      {
        base.ConfigureValueAxis(axis);
        axis.SetMinimumDecimals(1);
      }

      #endregion
    }
  }
}
