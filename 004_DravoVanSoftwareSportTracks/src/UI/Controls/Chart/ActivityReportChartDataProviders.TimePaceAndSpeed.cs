/*
 * Builds chart series for an activity report: total and average time, activity count, average and
 * fastest pace, and average and fastest speed. The providers turn a list of activity groups,
 * single activities or the zones of a zone category into a dictionary from item to float. They
 * wrap that dictionary in one ChartDataSeriesInfo carrying the provider's DataType and DataColor.
 * Per-activity figures come from ActivityInfoCache.Instance, and values pass through the
 * base-class helpers AddValue, AddPaceValue or AddSpeedValue; the last two also receive
 * CategoryFilter. The zone breakdowns fall back to the base class when grouping is None or no zone
 * category is given. Otherwise they sum per-zone totals seeded with NaN, so zones that get no data
 * drop out of the result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals.Chart;
using ZedGraph;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Data;
using CommonResources = DravoVanSoftware.Common.Visuals.CommonResources;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
    partial class ActivityReportChartDataProviders
    {
        #region Chart Data Providers

        #region Time

        public partial class TotalTime : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
        {
            private static Guid id = new Guid("f9d7ed7c-2549-46a3-b4cc-26a5c08b052d");

            #region IActivityReportChartDataProvider Members

            /// <summary>
            /// Sums, over all given activities, the seconds spent in each zone of zoneCategory and
            /// returns one series keyed by zone.
            /// </summary>
            public override IList<ChartDataSeriesInfo<INamedLowHighZone>> GetZoneData(IList<IActivity> activities, GroupedActivities.ZoneGroupBy groupBy, IZoneCategory zoneCategory)
            {
                // With no grouping or no category there is nothing to split by, so the base class
                // builds the result instead.
                if (GroupedActivities.ZoneGroupBy.None == groupBy || zoneCategory == null)
                {
                    return base.GetZoneData(activities, groupBy, zoneCategory);
                }
                // Every zone starts as NaN, meaning no data yet; a zone still NaN at the end is
                // left out rather than shown as a zero. Dictionary.Add throws if
                // zoneCategory.Zones lists the same zone twice.
                IDictionary<INamedLowHighZone, double> values = new Dictionary<INamedLowHighZone, double>();
                foreach (INamedLowHighZone zone in zoneCategory.Zones)
                {
                    values.Add(zone, double.NaN);
                }
                foreach (IActivity activity in activities)
                {
                    // An activity with no zone information for this grouping adds nothing and is
                    // skipped.
                    ZoneCategoryInfo categoryInfo = GetZoneCategoryInfo(activity, groupBy, zoneCategory);
                    if (categoryInfo == null)
                    {
                        continue;
                    }
                    foreach (ZoneInfo zoneInfo in categoryInfo.Zones)
                    {
                        double value = zoneInfo.TotalTime.TotalSeconds;
                        // Only zones that belong to zoneCategory are summed; a ZoneInfo for any
                        // other zone is ignored. Unlike the pace and speed sums, a zero duration
                        // is not filtered out here, so a zone whose only entries are 0 s ends as 0
                        // and still appears.
                        if (!double.IsNaN(value) && values.ContainsKey(zoneInfo.Zone))
                        {
                            // The NaN marker must be replaced by 0 before the first addition,
                            // because NaN plus anything stays NaN. Example: entries of 600 s and
                            // 300 s for one zone go NaN, 0, 600, 900.
                            if (double.IsNaN(values[zoneInfo.Zone]))
                            {
                                values[zoneInfo.Zone] = 0.0;
                            }
                            values[zoneInfo.Zone] += value;
                        }
                    }
                }
                // Narrows the sums to float for the chart and drops zones that never received a
                // value.
                IDictionary<INamedLowHighZone, float> dataSet = new Dictionary<INamedLowHighZone, float>();
                foreach (KeyValuePair<INamedLowHighZone, double> item in values)
                {
                    if (!double.IsNaN(item.Value))
                    {
                        dataSet.Add(item.Key, (float)item.Value);
                    }
                }
                return new ChartDataSeriesInfo<INamedLowHighZone>[] {new ChartDataSeriesInfo<INamedLowHighZone>(DataType,
                                                                                                                DataColor,
                                                                                                                dataSet)};
            }

            /// <summary>
            /// The chart value is a number of seconds, so it is shown as a time span and
            /// labelFormat is not used; for example 3725 becomes a TimeSpan of 1 h 2 min 5 s before
            /// Time.ToString formats it.
            /// </summary>
            public override string PieValueString(double value, NumberFormatInfo labelFormat)
            {
                return Time.ToString(TimeSpan.FromSeconds(value));
            }

            #endregion
        }

        /// <summary>
        /// Charts average activity time: a group's total seconds divided by the number of its
        /// activities that have a positive time, or each activity's own time when activities are
        /// charted one by one.
        /// </summary>
        public class AvgTime : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
        {
            /// <summary>
            /// Identifier passed to the base constructor; it is the same for every AvgTime instance
            /// whatever chart type it is built with.
            /// </summary>
            private static Guid id = new Guid("784ad9f3-471f-452d-95b3-655cae2c462f");

            public AvgTime(ChartDataSeriesType chartType)
                : base(id, chartType)
            {
                this.DataColor = Color.FromArgb(85, 87, 83);
            }

            #region IActivityReportChartDataProvider Members

            public override string Name
            {
                get { return CommonResources.Text.LabelAvgTime; }
            }

            /// <summary>
            /// The base setup runs first and the time-axis setting is applied on top, so tick
            /// labels read as durations instead of raw seconds.
            /// </summary>
            public override void ConfigureValueAxis(Axis axis)
            {
                base.ConfigureValueAxis(axis);
                axis.SetTimeAxis();
            }

            #region Grouped Data

            /// <summary>
            /// Produces one value per group, keyed by the group itself.
            /// </summary>
            public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
            {
                IDictionary<GroupedActivities, float> dataSet = new Dictionary<GroupedActivities, float>();
                foreach (GroupedActivities group in groups)
                {
                    double sumTime = group.Time.TotalSeconds;
                    // Activities whose cached time is zero are not counted, so they do not pull
                    // the average down. Example: group time 5400 s over activities of 3600 s, 1800
                    // s and 0 s gives a count of 2 and an average of 2700 s.
                    float numActivitiesWithTime = 0;
                    foreach (IActivity activity in group.AllContainedItems)
                    {
                        if (ActivityInfoCache.Instance.GetInfo(activity).Time.TotalSeconds > 0)
                        {
                            numActivitiesWithTime++;
                        }
                    }
                    // When no contained activity has any time the value is NaN, not a division by
                    // zero; AddValue decides what to do with it.
                    float value = (numActivitiesWithTime > 0 ? (float)(sumTime / numActivitiesWithTime) : float.NaN);
                    AddValue(dataSet, group, value);
                }
                return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, dataSet) };
            }

            #endregion

            #region Individual Activity Data

            /// <summary>
            /// Each activity's value is its cached total time in seconds; zero times are passed on
            /// as they are.
            /// </summary>
            public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
            {
                IDictionary<IActivity, float> dataSet = new Dictionary<IActivity, float>();
                foreach (IActivity activity in activities)
                {
                    AddValue(dataSet, activity, (float)ActivityInfoCache.Instance.GetInfo(activity).Time.TotalSeconds);
                }
                return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, dataSet) };
            }

            #endregion

            /// <summary>
            /// Values are seconds, formatted as a time span like the other time providers.
            /// </summary>
            public override string PieValueString(double value, NumberFormatInfo labelFormat)
            {
                return Time.ToString(TimeSpan.FromSeconds(value));
            }

            #endregion
        }

        #endregion

        #region Count

        /// <summary>
        /// Charts how many activities there are, either per group or one per activity.
        /// </summary>
        public class NumActivities : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
        {
            public NumActivities(ChartDataSeriesType chartType)
                : base(id, chartType)
            {
                this.DataColor = Color.FromArgb(46, 52, 54);
            }

            /// <summary>
            /// Identifier handed to the base constructor above; static fields are initialised
            /// before any instance constructor runs, so its later position does not matter.
            /// </summary>
            private static Guid id = new Guid("d4cc6955-0858-4ac1-9858-62cd7b1863c3");

            #region IActivityReportChartDataProvider Members

            public override string Name
            {
                get { return CommonResources.Text.LabelNumActivities; }
            }

            #region Grouped Data

            public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
            {
                IDictionary<GroupedActivities, float> dataSet = new Dictionary<GroupedActivities, float>();
                foreach (GroupedActivities group in groups)
                {
                    // A group's value is the count of every item it contains, AllContainedItems,
                    // not only its direct children.
                    AddValue(dataSet, group, group.AllContainedItems.Count);
                }
                return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, dataSet) };
            }

            #endregion

            #region Individual Activity Data

            public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
            {
                IDictionary<IActivity, float> dataSet = new Dictionary<IActivity, float>();
                foreach (IActivity activity in activities)
                {
                    // Each activity contributes a constant 1.
                    AddValue(dataSet, activity, 1);
                }
                return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, dataSet) };
            }

            #endregion

            #endregion
        }

        #endregion

        #region Pace

        /// <summary>
        /// Charts average pace. The value handed on is an average speed in metres per second;
        /// turning it into a pace is left to AddPaceValue together with CategoryFilter.
        /// </summary>
        public class AvgPace : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
        {
            private static Guid id = new Guid("6b084812-9fb1-4f81-bc58-39f045f1a48f");

            public AvgPace(ChartDataSeriesType chartType)
                : base(id, chartType)
            {
                this.DataColor = Color.FromArgb(32, 74, 135);
            }

            #region IActivityReportChartDataProvider Members

            public override string Name
            {
                get { return CommonResources.Text.LabelAvgPace; }
            }

            /// <summary>
            /// Appends the pace units label, so the axis reads like "name (units)".
            /// </summary>
            public override string ChartAxisLabel
            {
                get
                {
                    return Name + " (" + GetSpeedUnitsLabel(Speed.Units.Pace) + ")";
                }
            }

            /// <summary>
            /// Pace is drawn on a time axis, matching the time-span labels from PieValueString.
            /// </summary>
            public override void ConfigureValueAxis(Axis axis)
            {
                base.ConfigureValueAxis(axis);
                axis.SetTimeAxis();
            }

            #region Grouped Data

            public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
            {
                IDictionary<GroupedActivities, float> dataSet = new Dictionary<GroupedActivities, float>();
                foreach (GroupedActivities group in groups)
                {
                    double totalDistanceMeters = 0.0;
                    TimeSpan totalMovingTime = TimeSpan.Zero;
                    // Distance and moving time for the whole group come from the base helper
                    // GetDistanceTimeTotals.
                    GetDistanceTimeTotals(group, out totalDistanceMeters, out totalMovingTime);
                    // Distance over moving time in m/s; a group with no moving time gives 0.
                    // Example: 10000 m in 3000 s gives 3.33 m/s.
                    double paceMetersPerSecond = (
                        totalMovingTime.TotalSeconds > 0 ?
                        totalDistanceMeters / totalMovingTime.TotalSeconds :
                        0
                    );
                    AddPaceValue(CategoryFilter, dataSet, group, paceMetersPerSecond);
                }
                return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, dataSet) };
            }

            #endregion

            #region Individual Activity Data

            public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
            {
                IDictionary<IActivity, float> dataSet = new Dictionary<IActivity, float>();
                foreach (IActivity activity in activities)
                {
                    // Here the divisor is the cached total Time of the activity, not a total from
                    // GetDistanceTimeTotals. Example: 5000 m in 1500 s gives 3.33 m/s; zero time
                    // gives 0.
                    ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(activity);
                    double paceMetersPerSecond = (
                        activityInfo.Time.TotalSeconds > 0 ?
                        activityInfo.DistanceMeters / activityInfo.Time.TotalSeconds :
                        0
                    );
                    AddPaceValue(CategoryFilter, dataSet, activity, paceMetersPerSecond);
                }
                return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, dataSet) };
            }

            #endregion

            #region Zone Data

            /// <summary>
            /// Pace per zone is the summed distance divided by the summed time over all activities,
            /// not an average of per-activity paces. Example: 2000 m in 600 s plus 1000 m in 400 s
            /// gives 3000 / 1000 = 3 m/s.
            /// </summary>
            public override IList<ChartDataSeriesInfo<INamedLowHighZone>> GetZoneData(IList<IActivity> activities, GroupedActivities.ZoneGroupBy groupBy, IZoneCategory zoneCategory)
            {
                if (GroupedActivities.ZoneGroupBy.None == groupBy || zoneCategory == null)
                {
                    return base.GetZoneData(activities, groupBy, zoneCategory);
                }
                // Distance and time are summed in two parallel maps, both seeded with NaN for
                // every zone, so a zone only counts once real data arrives.
                IDictionary<INamedLowHighZone, double> distanceValues = new Dictionary<INamedLowHighZone, double>();
                IDictionary<INamedLowHighZone, double> timeValues = new Dictionary<INamedLowHighZone, double>();
                foreach (INamedLowHighZone zone in zoneCategory.Zones)
                {
                    distanceValues.Add(zone, double.NaN);
                }
                foreach (INamedLowHighZone zone in zoneCategory.Zones)
                {
                    timeValues.Add(zone, double.NaN);
                }
                foreach (IActivity activity in activities)
                {
                    ZoneCategoryInfo categoryInfo = GetZoneCategoryInfo(activity, groupBy, zoneCategory);
                    if (categoryInfo == null)
                    {
                        continue;
                    }
                    foreach (ZoneInfo zoneInfo in categoryInfo.Zones)
                    {
                        // sum distance values
                        double value = zoneInfo.TotalDistanceMeters;
                        // Zero or NaN distances and zones outside the category are skipped, so a
                        // zone crossed only at zero distance stays NaN.
                        if (!double.IsNaN(value) && (0 != value) && distanceValues.ContainsKey(zoneInfo.Zone))
                        {
                            if (double.IsNaN(distanceValues[zoneInfo.Zone]))
                            {
                                distanceValues[zoneInfo.Zone] = 0.0;
                            }
                            distanceValues[zoneInfo.Zone] += value;
                        }
                        
                        // sum time values
                        value = zoneInfo.TotalTime.TotalSeconds;
                        // The same rule applies to time: only non-zero durations for zones of this
                        // category are added.
                        if (!double.IsNaN(value) && (0 != value) && timeValues.ContainsKey(zoneInfo.Zone))
                        {
                            if (double.IsNaN(timeValues[zoneInfo.Zone]))
                            {
                                timeValues[zoneInfo.Zone] = 0.0;
                            }
                            timeValues[zoneInfo.Zone] += value;
                        }
                    }
                }
                
                IDictionary<INamedLowHighZone, float> dataSet = new Dictionary<INamedLowHighZone, float>();
                // CategoryFilter is read once and reused for every zone.
                IActivityCategory paceCategory = CategoryFilter;
                foreach (INamedLowHighZone zone in zoneCategory.Zones)
                {
                    // A zone is charted only if it has both a distance sum and a positive time
                    // sum; a zone with time but no distance is left out, and the division below
                    // cannot be by zero.
                    if (distanceValues.ContainsKey(zone) && !double.IsNaN(distanceValues[zone]) &&
                        timeValues.ContainsKey(zone) && !double.IsNaN(timeValues[zone]) &&
                        (timeValues[zone] > 0))
                    {
                        double paceMetersPerSecond = distanceValues[zone] / timeValues[zone];
                        AddPaceValue(paceCategory, dataSet, zone, paceMetersPerSecond);
                    }
                }
                return new ChartDataSeriesInfo<INamedLowHighZone>[] {new ChartDataSeriesInfo<INamedLowHighZone>(DataType,
                                                                                                                DataColor,
                                                                                                                dataSet)};
            }

            #endregion

            /// <summary>
            /// Formats the value as a time span from seconds.
            /// </summary>
            public override string PieValueString(double value, NumberFormatInfo labelFormat)
            {
                return Time.ToString(TimeSpan.FromSeconds(value));
            }

            #endregion
        }

        /// <summary>
        /// Charts the fastest pace. It passes a fastest speed in metres per second to AddPaceValue
        /// and lets that helper produce the charted value.
        /// </summary>
        public class MaxPace : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
        {
            private static Guid id = new Guid("13949f2f-1cf2-45d5-bce6-9b6f6caca199");

            public MaxPace(ChartDataSeriesType chartType)
                : base(id, chartType)
            {
                // Colour differs from AvgPace so the average and fastest series can be told apart.
                this.DataColor = Color.FromArgb(53, 101, 164);
            }

            #region IActivityReportChartDataProvider Members

            public override string Name
            {
                get { return CommonResources.Text.LabelFastestPace; }
            }

            public override string ChartAxisLabel
            {
                get
                {
                    return Name + " (" + GetSpeedUnitsLabel(Speed.Units.Pace) + ")";
                }
            }

            public override void ConfigureValueAxis(Axis axis)
            {
                base.ConfigureValueAxis(axis);
                axis.SetTimeAxis();
            }

            #region Grouped Data

            public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
            {
                // CategoryFilter is read once before the loop and used for every group.
                IActivityCategory paceCategory = CategoryFilter;
                IDictionary<GroupedActivities, float> dataSet = new Dictionary<GroupedActivities, float>();
                foreach (GroupedActivities group in groups)
                {
                    // A group's value is its FastestAverageSpeedMetersPerSecond, taken as given
                    // from the group.
                    AddPaceValue(paceCategory, dataSet, group, group.FastestAverageSpeedMetersPerSecond);
                }
                return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, dataSet) };
            }

            #endregion

            #region Individual Activity Data

            public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
            {
                IActivityCategory paceCategory = CategoryFilter;
                IDictionary<IActivity, float> dataSet = new Dictionary<IActivity, float>();
                foreach (IActivity activity in activities)
                {
                    // Each activity's value is the cached FastestSpeedMetersPerSecond.
                    AddPaceValue(paceCategory, dataSet, activity, ActivityInfoCache.Instance.GetInfo(activity).FastestSpeedMetersPerSecond);
                }
                return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, dataSet) };
            }

            #endregion

            /// <summary>
            /// Formats the value as a time span from seconds.
            /// </summary>
            public override string PieValueString(double value, NumberFormatInfo labelFormat)
            {
                return Time.ToString(TimeSpan.FromSeconds(value));
            }

            #endregion
        }

        #endregion

        #region Speed

        /// <summary>
        /// Charts average speed. It uses the same distance-over-time arithmetic as AvgPace but
        /// hands the result to AddSpeedValue and labels the axis with speed units; with no
        /// ConfigureValueAxis override the base axis setup applies.
        /// </summary>
        public class AvgSpeed : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
        {
            private static Guid id = new Guid("5e6c2ee1-ed4b-460f-964a-0ffca30d83db");

            public AvgSpeed(ChartDataSeriesType chartType)
                : base(id, chartType)
            {
                // Same colour as AvgPace.
                this.DataColor = Color.FromArgb(32, 74, 135);
            }

            #region IActivityReportChartDataProvider Members

            public override string Name
            {
                get { return CommonResources.Text.LabelAvgSpeed; }
            }

            public override string ChartAxisLabel
            {
                get
                {
                    return Name + " (" + GetSpeedUnitsLabel(Speed.Units.Speed) + ")";
                }
            }

            #region Grouped Data

            /// <summary>
            /// Per group, moving-time speed from GetDistanceTimeTotals; a group with no moving time
            /// gives 0. Example: 12000 m over 2400 s gives 5 m/s.
            /// </summary>
            public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
            {
                IActivityCategory speedCategory = CategoryFilter;
                IDictionary<GroupedActivities, float> dataSet = new Dictionary<GroupedActivities, float>();
                foreach (GroupedActivities group in groups)
                {
                    double totalDistanceMeters = 0.0;
                    TimeSpan totalMovingTime = TimeSpan.Zero;
                    GetDistanceTimeTotals(group, out totalDistanceMeters, out totalMovingTime);
                    double speedMetersPerSecond = (
                        totalMovingTime.TotalSeconds > 0 ?
                        totalDistanceMeters / totalMovingTime.TotalSeconds :
                        0
                    );
                    AddSpeedValue(speedCategory, dataSet, group, speedMetersPerSecond);
                }
                return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, dataSet) };
            }

            #endregion

            #region Individual Activity Data

            public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
            {
                // Per activity, cached distance over cached total time, with 0 when the time is
                // zero.
                IActivityCategory speedCategory = CategoryFilter;
                IDictionary<IActivity, float> dataSet = new Dictionary<IActivity, float>();
                foreach (IActivity activity in activities)
                {
                    ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(activity);
                    double speedMetersPerSecond = (
                        activityInfo.Time.TotalSeconds > 0 ?
                        activityInfo.DistanceMeters / activityInfo.Time.TotalSeconds :
                        0
                    );
                    AddSpeedValue(speedCategory, dataSet, activity, speedMetersPerSecond);
                }
                return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, dataSet) };
            }

            #endregion

            #region Zone Data

            /// <summary>
            /// Sums distance and time per zone exactly as AvgPace.GetZoneData does; only the last
            /// step, AddSpeedValue instead of AddPaceValue, differs.
            /// </summary>
            public override IList<ChartDataSeriesInfo<INamedLowHighZone>> GetZoneData(IList<IActivity> activities, GroupedActivities.ZoneGroupBy groupBy, IZoneCategory zoneCategory)
            {
                if (GroupedActivities.ZoneGroupBy.None == groupBy || zoneCategory == null)
                {
                    return base.GetZoneData(activities, groupBy, zoneCategory);
                }
                // Both maps are seeded with NaN for every zone so zones without data can be told
                // apart from zero.
                IDictionary<INamedLowHighZone, double> distanceValues = new Dictionary<INamedLowHighZone, double>();
                IDictionary<INamedLowHighZone, double> timeValues = new Dictionary<INamedLowHighZone, double>();
                foreach (INamedLowHighZone zone in zoneCategory.Zones)
                {
                    distanceValues.Add(zone, double.NaN);
                }
                foreach (INamedLowHighZone zone in zoneCategory.Zones)
                {
                    timeValues.Add(zone, double.NaN);
                }
                foreach (IActivity activity in activities)
                {
                    ZoneCategoryInfo categoryInfo = GetZoneCategoryInfo(activity, groupBy, zoneCategory);
                    if (categoryInfo == null)
                    {
                        continue;
                    }
                    foreach (ZoneInfo zoneInfo in categoryInfo.Zones)
                    {
                        // sum distance values
                        double value = zoneInfo.TotalDistanceMeters;
                        // Zero or NaN distances and zones outside the category are skipped.
                        if (!double.IsNaN(value) && (0 != value) && distanceValues.ContainsKey(zoneInfo.Zone))
                        {
                            if (double.IsNaN(distanceValues[zoneInfo.Zone]))
                            {
                                distanceValues[zoneInfo.Zone] = 0.0;
                            }
                            distanceValues[zoneInfo.Zone] += value;
                        }
                        
                        // sum time values
                        value = zoneInfo.TotalTime.TotalSeconds;
                        // Likewise only non-zero durations for known zones are added to the time
                        // sum.
                        if (!double.IsNaN(value) && (0 != value) && timeValues.ContainsKey(zoneInfo.Zone))
                        {
                            if (double.IsNaN(timeValues[zoneInfo.Zone]))
                            {
                                timeValues[zoneInfo.Zone] = 0.0;
                            }
                            timeValues[zoneInfo.Zone] += value;
                        }
                    }
                }
                
                IDictionary<INamedLowHighZone, float> dataSet = new Dictionary<INamedLowHighZone, float>();
                IActivityCategory speedCategory = CategoryFilter;
                foreach (INamedLowHighZone zone in zoneCategory.Zones)
                {
                    // A zone needs a distance sum and a positive time sum before a speed is
                    // computed, so there is no division by zero.
                    if (distanceValues.ContainsKey(zone) && !double.IsNaN(distanceValues[zone]) &&
                        timeValues.ContainsKey(zone) && !double.IsNaN(timeValues[zone]) &&
                        (timeValues[zone] > 0))
                    {
                        // Example: 1500 m and 300 s summed for a zone gives 5 m/s.
                        double speedMetersPerSecond = distanceValues[zone] / timeValues[zone];
                        AddSpeedValue(speedCategory, dataSet, zone, speedMetersPerSecond);
                    }
                }
                return new ChartDataSeriesInfo<INamedLowHighZone>[] {new ChartDataSeriesInfo<INamedLowHighZone>(DataType,
                                                                                                                DataColor,
                                                                                                                dataSet)};
            }

            #endregion

            #endregion
        }

        public partial class MaxSpeed : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
        {
            /// <summary>
            /// Colour matches MaxPace, just as AvgSpeed's matches AvgPace.
            /// </summary>
            public MaxSpeed(ChartDataSeriesType chartType)
                : base(id, chartType)
            {
                this.DataColor = Color.FromArgb(53, 101, 164);
            }

            #region IActivityReportChartDataProvider Members

            public override string Name
            {
                get { return CommonResources.Text.LabelFastestSpeed; }
            }

            /// <summary>
            /// Appends the speed units label rather than the pace units used by MaxPace.
            /// </summary>
            public override string ChartAxisLabel
            {
                get
                {
                    return Name + " (" + GetSpeedUnitsLabel(Speed.Units.Speed) + ")";
                }
            }

            #endregion
        }

        #endregion

        #endregion
    }
}
