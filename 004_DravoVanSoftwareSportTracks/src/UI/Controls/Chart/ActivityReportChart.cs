/*
 * Draws activity statistics on a chart with text categories along the x axis.
 * ActivityReportBarChart keeps a sorted copy of the activities, a grouping key string, and the
 * activity groups when the key names a category or period; SetActivities fills this state and then
 * calls RefreshData. AddDataSeries builds the chart in one of three modes chosen by the key: per
 * group, per zone of a logbook zone category, or per activity. It sets one text label per
 * position, places each provider value at its 1-based position, drops NaN values and turns each
 * non-empty series into one curve.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Diagnostics;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using ZedGraph;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Comparer;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
    internal class ActivityReportChart : ConfiguredChart<IActivityReportChartDataProvider>
    {
        /// <summary>
        /// The x axis starts as linear; the bar chart switches it to text when it adds series.
        /// </summary>
        public ActivityReportChart()
        {
            // X-axis properties
            GraphPane.XAxis.Type = AxisType.Linear;
            GraphPane.YAxis.Scale.FormatAuto = true;
        }
    }

    internal class ActivityReportBarChart : ActivityReportChart
    {
        public ActivityReportBarChart()
        {
            FitToSelection = false;
            GraphPane.XAxis.Title.Text = "";
            GraphPane.XAxis.MajorGrid.IsVisible = false;
            GraphPane.YAxis.Scale.FormatAuto = true;
            // The chart starts with a total-distance provider drawn as bars.
            Type = new ActivityReportChartDataProviders.TotalDistance(ChartDataSeriesType.Bar);
        }

        public void SetActivities(ILogbook logbook, IList<IActivity> allActivities, string groupBy)
        {
            // Sort the activities by date.
            // This is needed to determine if the current activity has a different splitType than
            // the previous activity when the data is be split by Category/Weeks/Months/Years
            IComparer<IActivity> comparer = ActivityComparer.Create(null, ActivityComparer.Columns.StartTime.ToString(), true);

            // The list is copied before sorting, so the caller's list keeps its order and later
            // changes to it don't reach the chart.
            this.logbook = logbook;
            this.allActivities = new List<IActivity>(allActivities);
            this.allActivities.Sort(comparer);
            this.groupBy = groupBy;

            // With GroupBy.None, groups stays empty and AddDataSeries uses the zone mode or the
            // per-activity mode.
            GroupedActivities.GroupBy splitType = GroupedActivities.ParseGroupBy(groupBy);

            // Sort the activities by the selected category or period
            groups.Clear();
            if (splitType != GroupedActivities.GroupBy.None)
            {
                // The grouping is given no category (null) and the same start-time comparer.
                IList<GroupedItem<IActivity>> list = GroupedActivities.GroupItems((IActivityCategory)null, allActivities, splitType, comparer);
                foreach (GroupedActivities groupedItem in list)
                    groups.Add(groupedItem);
            }

            // Do the maths
            RefreshData(true);
        }

        /// <summary>
        /// Return the correct category based on the provded ZoneGroupBy object.
        /// For example: Return (first) speed zone category if zoneGroupByType is "Speed1"
        /// </summary>
        /// <param name="zoneGroupByType">The ZoneGroupBy object to match.</param>
        /// <param name="zoneCategoryNum">The zone catagoray number (Index) corresponding to the zone group by.</param>
        /// <returns>A zone category.</returns>
        private IZoneCategory GetZoneGroupByCategory(GroupedActivities.ZoneGroupBy zoneGroupByType, int zoneCategoryNum)
        {
            // Maps the zone kind to the logbook's matching zone list. No logbook, no zone kind, an
            // unmatched kind or an empty list gives null.
            if ((logbook == null) || (zoneGroupByType == GroupedActivities.ZoneGroupBy.None)) return null;

            IZoneCategoryList categoryList = null;
            switch (zoneGroupByType)
            {
                case GroupedActivities.ZoneGroupBy.Speed: categoryList = logbook.SpeedZones; break;
                case GroupedActivities.ZoneGroupBy.Climb: categoryList = logbook.ClimbZones; break;
                case GroupedActivities.ZoneGroupBy.HeartRate: categoryList = logbook.HeartRateZones; break;
                case GroupedActivities.ZoneGroupBy.Cadence: categoryList = logbook.CadenceZones; break;
                case GroupedActivities.ZoneGroupBy.Power: categoryList = logbook.PowerZones; break;
            }

            if ((categoryList != null) && (categoryList.Count > 0))
            {
                // The index is capped at the last category, e.g. index 3 with two categories
                // returns the second one.
                return categoryList[Math.Min(zoneCategoryNum, categoryList.Count - 1)];
            }

            return null;
        }

        protected override bool AddDataSeries(ZedGraphControl chart, ZedGraph.Axis yAxis, IActivityReportChartDataProvider chartDataProvider)
        {
            // Determine if we processing named zones, i.e. heart rate names
            int zoneGroupByCategoryNum = 0;
            // The same groupBy string is parsed twice: once as a zone grouping with a category
            // index, and once as a category or period grouping.
            GroupedActivities.ZoneGroupBy zoneGroupByType = GroupedActivities.ParseZoneGroupBy(groupBy, out zoneGroupByCategoryNum);
            IZoneCategory zoneGroupByCategory = GetZoneGroupByCategory(zoneGroupByType, zoneGroupByCategoryNum);

            GroupedActivities.GroupBy groupByType = GroupedActivities.ParseGroupBy(groupBy);

            // On a text axis the i-th label sits at x = i + 1, which is why every series below
            // uses 1-based positions.
            GraphPane.XAxis.Type = AxisType.Text;

            // Determine the x-axis labels.
            List<string> textLabels = new List<string>();
            {
                if (groupByType == GroupedActivities.GroupBy.None)
                {
                    // With a zone category, each zone name becomes a label. With no grouping at
                    // all, each activity's local start date becomes a label, in sorted order. A
                    // zone kind without a resolved category adds no labels.
                    if (zoneGroupByCategory != null)
                        foreach (INamedLowHighZone zone in zoneGroupByCategory.Zones)
                            textLabels.Add(zone.Name);
                    else if (zoneGroupByType == GroupedActivities.ZoneGroupBy.None)
                        foreach (IActivity activity in allActivities)
                        {
                            string text = Activity.LocalTime(activity, activity.StartTime).ToShortDateString();
                            textLabels.Add(text);
                        }
                }
                else
                {
                    foreach (GroupedActivities group in groups)
                    {
                        string label = group.GroupName;

                        // Remove the category if splitting by category list. Otherwise we are seeing mostly the category list name.
                        if (groupByType == GroupedActivities.GroupBy.CategoryList)
                        {
                            // Example: in "Running: Trail" the colon is at 7 of 14 characters, so
                            // the label becomes "Trail". A colon in the last two places, as in
                            // "Bike:", keeps the whole name.
                            int idx = label.IndexOf(":");
                            if ((idx >= 0) && (idx < (label.Length - 2)))
                            {
                                label = label.Substring(idx + 1).Trim();
                            }
                        }

                        textLabels.Add(label);
                    }
                }
                GraphPane.XAxis.Scale.TextLabels = textLabels.ToArray();
            }

            // Setup the maximum number of labels to display.
            // This is the number of categories or tracks. Any more and it becomes unreadable.            
            int nrOfLabels = 0;

            // Determine the y-axis values for each x-axis division.
            {
                // Determine the y-axis values for each x-axis division
                IList<ChartDataSeriesInfo<float>> values = new List<ChartDataSeriesInfo<float>>();

                // IActivity related date
                if (groupByType != GroupedActivities.GroupBy.None)
                {
                    // nrOfLabels limits the point loop further down, so in each mode it matches
                    // the number of labels set above.
                    nrOfLabels = groups.Count;
                    // Each group's value goes to its position in groups, starting at 1, e.g. the
                    // third group's value to x = 3. A group with no entry or a NaN value leaves a
                    // gap at its position.
                    IList<ChartDataSeriesInfo<GroupedActivities>> groupedActivityData = chartDataProvider.GetGroupedData(groups);
                    foreach (ChartDataSeriesInfo<GroupedActivities> groupedActivityInfo in groupedActivityData)
                    {
                        // Series without any values are skipped, and a series whose values are all
                        // NaN is not added either.
                        if (groupedActivityInfo.Values.Count == 0)
                            continue;

                        IDictionary<float, float> dictionary = new Dictionary<float, float>();
                        int index = 1;
                        foreach (GroupedActivities groupedActivity in groups)
                        {
                            if (groupedActivityInfo.Values.ContainsKey(groupedActivity))
                            {
                                float val = groupedActivityInfo.Values[groupedActivity];
                                if (!float.IsNaN(val))
                                {
                                    float xValue = index;
                                    if (!dictionary.ContainsKey(xValue))
                                        dictionary.Add(xValue, val);
                                }
                            }
                            index++;
                        }

                        if (dictionary.Count > 0)
                            values.Add(new ChartDataSeriesInfo<float>(groupedActivityInfo.ChartType, groupedActivityInfo.Color, dictionary));
                    }
                }

                // A zone grouping without a resolved category has no labels and no values.
                else if ((zoneGroupByType != GroupedActivities.ZoneGroupBy.None) && (zoneGroupByCategory == null))
                {
                }

                // INamedLowHighZone related high/low values.
                else if (zoneGroupByType != GroupedActivities.ZoneGroupBy.None)
                {
                    // The zone mode works like the group mode, with positions following the
                    // category's zone order so they line up with the zone-name labels.
                    nrOfLabels = zoneGroupByCategory.Zones.Count;
                    IList<ChartDataSeriesInfo<INamedLowHighZone>> zoneData = chartDataProvider.GetZoneData(allActivities, zoneGroupByType, zoneGroupByCategory);
                    foreach (ChartDataSeriesInfo<INamedLowHighZone> zoneInfo in zoneData)
                    {
                        if (zoneInfo.Values.Count == 0)
                            continue;

                        IDictionary<float, float> dictionary = new Dictionary<float, float>();
                        int index = 1;
                        foreach (INamedLowHighZone zone in zoneGroupByCategory.Zones)
                        {
                            if (zoneInfo.Values.ContainsKey(zone))
                            {
                                float val = zoneInfo.Values[zone];
                                if (!float.IsNaN(val))
                                {
                                    float xValue = index;
                                    if (!dictionary.ContainsKey(xValue))
                                        dictionary.Add(xValue, val);
                                }
                            }
                            index++;
                        }

                        if (dictionary.Count > 0)
                            values.Add(new ChartDataSeriesInfo<float>(zoneInfo.ChartType, zoneInfo.Color, dictionary));
                    }
                }

                // IActivity related date
                else
                {
                    // Positions follow the sorted allActivities, which matches the date labels.
                    nrOfLabels = allActivities.Count;
                    IList<ChartDataSeriesInfo<IActivity>> allActivityData = chartDataProvider.GetActivityData(allActivities);
                    foreach (ChartDataSeriesInfo<IActivity> allActivityInfo in allActivityData)
                    {
                        if (allActivityInfo.Values.Count == 0)
                            continue;

                        IDictionary<float, float> dictionary = new Dictionary<float, float>();
                        int index = 1;
                        foreach (IActivity activity in allActivities)
                        {
                            // An activity missing from the series counts as NaN and leaves no
                            // point.
                            float val = float.NaN;
                            if (allActivityInfo.Values.ContainsKey(activity))
                                val = allActivityInfo.Values[activity];
                            if (!float.IsNaN(val))
                            {
                                float xValue = index;
                                if (!dictionary.ContainsKey(xValue))
                                    dictionary.Add(xValue, val);
                            }
                            index++;
                        }

                        if (dictionary.Count > 0)
                            values.Add(new ChartDataSeriesInfo<float>(allActivityInfo.ChartType, allActivityInfo.Color, dictionary));
                    }
                }

                // Configure the value axis
                chartDataProvider.ConfigureValueAxis(yAxis);

                // Configure the actual data
                bool includesValues = false;
                // The value axis has been set up by the provider before any curve is added.
                foreach (ChartDataSeriesInfo<float> info in values)
                {
                    if (info.Values.Count == 0)
                        continue;

                    PointPairList points = new PointPairList();
                    // x runs from 1 to nrOfLabels; keys outside that range are not drawn.
                    for (int ii = 0; ii < nrOfLabels; ii++)
                    {
                        float xVal = (ii + 1);
                        if (info.Values.ContainsKey(xVal))
                        {
                            float yVal = info.Values[xVal];
                            if (!float.IsNaN(yVal))
                                points.Add(new PointPair(xVal, yVal));
                        }
                    }

                    if (points.Count > 0)
                    {
                        includesValues = true;
                        // Each series with at least one point becomes one curve on the given y
                        // axis, in the chart type and color the provider chose.
                        CurveItem c = AddGraphCurveItem(yAxis, info.ChartType, points, info.Color);
                        // Positions with no value add no point, so each point is drawn at its own x value.
                        c.IsOverrideOrdinal = true;
                        // The finished curve is handed to the provider's AddCalculateSpanHandler.
                        chartDataProvider.AddCalculateSpanHandler(c);
                    }
                }
                // False when no series produced a point, which includes a zone grouping with no
                // resolved category.
                return includesValues;
            }
        }

        List<IActivity> allActivities = new List<IActivity>();
        /// <summary>
        /// The grouping is by month until SetActivities supplies a key.
        /// </summary>
        string groupBy = GroupedActivities.GroupBy.Month.ToString(); // Which groups should we use?
        /// <summary>
        /// Cleared and refilled by SetActivities; it stays empty when the key names no category or
        /// period grouping.
        /// </summary>
        IList<GroupedActivities> groups = new List<GroupedActivities>();
        /// <summary>
        /// Null until SetActivities runs; while it is null, GetZoneGroupByCategory returns null.
        /// </summary>
        ILogbook logbook = null;
    }
}
