/*
 * Draws a line chart with a date axis, plotting values supplied by a chart data provider for each
 * activity or for each grouped period. SetActivities stores the activities and the grouping,
 * rebuilds the period groups (ordered by the default start-time comparer) and then calls
 * RefreshData. The AddDataSeries override gathers each provider series into a map from date to
 * value plus a shared sorted set of dates, then turns each map into a ZedGraph point list in
 * ascending date order. A series becomes a curve only if it has at least one non-NaN value.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals.Chart;
using ZedGraph;
using DravoVanSoftware.SportTracks.Data;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
    internal class ActivityReportLineChart : ActivityReportChart
    {
        #region Private Members

        private ILogbook logbook;
        /// <summary>
        /// This starts empty, so the ungrouped path yields no series until SetActivities supplies a
        /// list.
        /// </summary>
        private IList<IActivity> allActivities = new List<IActivity>();
        /// <summary>
        /// The default is Week, so IsGrouped is already true before SetActivities runs, while
        /// groups is still empty.
        /// </summary>
        private GroupedActivities.GroupBy groupBy = GroupedActivities.GroupBy.Week;
        
        /// <summary>
        /// Rebuilt on every SetActivities call and read by AddDataSeries when grouping is on.
        /// </summary>
        private IList<GroupedActivities> groups = new List<GroupedActivities>();

        private bool IsGrouped
        {
            get { return (groupBy != GroupedActivities.GroupBy.None); }
        }

        #endregion

        public ActivityReportLineChart()
        {
            // X values are added as XDate values, which matches this date axis type.
            GraphPane.XAxis.Type = AxisType.Date;
            GraphPane.XAxis.Title.Text = "";

            GraphPane.YAxis.Scale.FormatAuto = true;

            // Defaults to Total Distance chart
            Type = new ActivityReportChartDataProviders.TotalDistance(ChartDataSeriesType.Fill);
        }

        /// <summary>
        /// Groups are cleared before any rebuilding, so switching to GroupBy.None leaves the list
        /// empty. RefreshData runs only after all three fields and the groups have been updated.
        /// </summary>
        public void SetActivities(ILogbook logbook, IList<IActivity> allActivities, GroupedActivities.GroupBy groupBy)
        {
            this.logbook = logbook;
            this.allActivities = allActivities;
            this.groupBy = groupBy;

            groups.Clear();
            // Need to create groups object here
            if (IsGrouped)
            {
                // The activities are grouped with no category filter. The foreach below casts each
                // grouped item to GroupedActivities, and an item of any other type would throw
                // InvalidCastException.
                IList<GroupedItem<IActivity>> boxGroups =
                    GroupedActivities.GroupItems((IActivityCategory)null, allActivities, groupBy,
                        DravoVanSoftware.SportTracks.UI.Comparer.ActivityComparer.Default());
                foreach (GroupedActivities group in boxGroups)
                {
                    groups.Add(group);
                }
            }

            RefreshData(true);
        }

        /// <summary>
        /// Returns true only when at least one curve was added to the chart.
        /// </summary>
        protected override bool AddDataSeries(ZedGraphControl chart, Axis yAxis,
                                              IActivityReportChartDataProvider chartDataProvider)
        {
            IList<ChartDataSeriesInfo<DateTime>> chartInfo = new List<ChartDataSeriesInfo<DateTime>>();
            // Used as a sorted set, with the same date as both key and value. It collects the
            // union of dates across all series, so every series is plotted in ascending date
            // order.
            SortedList<DateTime, DateTime> dates = new SortedList<DateTime, DateTime>();

            if (IsGrouped)
            {
                IList<ChartDataSeriesInfo<GroupedActivities>> groupedData = chartDataProvider.GetGroupedData(groups);
                foreach (ChartDataSeriesInfo<GroupedActivities> oneGroup in groupedData)
                {
                    if (oneGroup.Values.Count == 0)
                        continue;

                    IDictionary<DateTime, float> orderedVals = new Dictionary<DateTime, float>();
                    foreach (GroupedActivities indexSlicer in groups)
                    {
                        // Only groups whose item is a date range contribute values. Each one is
                        // plotted at the range's lower bound, for example the first day of a
                        // weekly group.
                        if (indexSlicer.GroupItem is IValueRange<DateTime>)
                        {
                            if (oneGroup.Values.ContainsKey(indexSlicer))
                            {
                                float val = oneGroup.Values[indexSlicer];
                                if (!float.IsNaN(val))
                                {
                                    DateTime date = ((IValueRange<DateTime>) indexSlicer.GroupItem).Lower;
                                    // When two groups share a lower bound, the first one met in
                                    // groups keeps its value and later ones are dropped.
                                    if (!orderedVals.ContainsKey(date))
                                    {
                                        orderedVals.Add(date, val);
                                        if (!dates.ContainsKey(date))
                                        {
                                            dates.Add(date, date);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (orderedVals.Count > 0)
                    {
                        chartInfo.Add(new ChartDataSeriesInfo<DateTime>(oneGroup.ChartType, oneGroup.Color, orderedVals));
                    }
                }
            }
            else
            {
                // Without grouping, each value is plotted at its activity's StartTime. Activities
                // with identical start times keep only the first value in allActivities order.
                IList<ChartDataSeriesInfo<IActivity>> activityData = chartDataProvider.GetActivityData(allActivities);
                foreach (ChartDataSeriesInfo<IActivity> oneGroup in activityData)
                {
                    if (oneGroup.Values.Count == 0)
                        continue;

                    IDictionary<DateTime, float> orderedVals = new Dictionary<DateTime, float>();
                    foreach (IActivity activity in allActivities)
                    {
                        if (oneGroup.Values.ContainsKey(activity))
                        {
                            float val = oneGroup.Values[activity];
                            if (!float.IsNaN(val))
                            {
                                DateTime date = activity.StartTime;
                                if (!orderedVals.ContainsKey(date))
                                {
                                    orderedVals.Add(date, val);
                                    if (!dates.ContainsKey(date))
                                    {
                                        dates.Add(date, date);
                                    }
                                }
                            }
                        }
                    }

                    if (orderedVals.Count > 0)
                    {
                        chartInfo.Add(new ChartDataSeriesInfo<DateTime>(oneGroup.ChartType, oneGroup.Color, orderedVals));
                    }
                }
            }

            // The value axis is configured before any curve is attached to it.
            chartDataProvider.ConfigureValueAxis(yAxis);

            bool atLeastOneSeries = false;
            foreach (ChartDataSeriesInfo<DateTime> info in chartInfo)
            {
                if (info.Values.Count == 0)
                    continue;

                PointPairList points = new PointPairList();
                // Iterating the shared sorted dates keeps points in ascending time order, whatever
                // order the dictionary holds its entries in.
                foreach (DateTime date in dates.Keys)
                {
                    if (info.Values.ContainsKey(date))
                    {
                        float value = info.Values[date];
                        if (!float.IsNaN(value))
                        {
                            points.Add(new PointPair(new XDate(date), value));
                        }
                    }
                }

                if (points.Count > 0)
                {
                    atLeastOneSeries = true;
                    CurveItem newCurveItem = AddGraphCurveItem(yAxis, info.ChartType, points, info.Color);
                    // Each new curve gets the provider's span calculation handler attached.
                    chartDataProvider.AddCalculateSpanHandler(newCurveItem);
                }
            }

            return atLeastOneSeries;
        }
    }
}
