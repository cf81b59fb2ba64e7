using System;
using System.Collections.Generic;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
    /// <summary>
    /// Defines what type of item will be displayed for a data series 
    /// </summary>
    public enum ChartDataSeriesType
    {
        Line,
        Fill,
        Step,
        StepFill,
        Bar,
        Pie,
        /// <summary>
        /// Chart data series types are listed here in this order.
        /// </summary>
        StackedBar,
    }

    /// <summary>
    /// This interface is used to get the proper data to display on a TimeChart or DistanceChart
    /// </summary>
    public interface IActivityDetailsChartDataProvider : IChartDataProvider
    {
        /// <summary>
        /// Flag that indicates whether we should exclude outliers.
        /// </summary>
        bool ExcludeOutliers { get; }

        /// <summary>
        /// What kind of data to show as the x axis (e.g. distance or time
        /// </summary>
        ActivityCharts.DetailChartXAxisType XAxisType { get; }

        /// <summary>
        /// What type of zones to show as part of the zone band
        /// </summary>
        ActivityCharts.ZoneBandTypes ZoneBandType { get; }

        /// <summary>
        /// The group of the chart in the chart selection menu.
        /// </summary>
        string MenuGroup { get; }

        /// <summary>
        /// The base name of the data series we are going to get data for.
        /// </summary>
        /// <param name="activity">The activity</param>
        /// <returns>The name of the data series (e.g. speed, power, heart rate)</returns>
        string GetBaseName(Common.Data.Fitness.IActivity activity);

        /// <summary>
        /// The display name of the data series we are going to get data for.
        /// </summary>
        /// <param name="activity">The activity</param>
        /// <returns>The display the user sees for the data series</returns>
        string GetName(Common.Data.Fitness.IActivity activity);

        /// <summary>
        /// The label in the chart axis that is related to the data series values (.e.g. km/h, watts, bpm)
        /// </summary>
        /// <param name="activity">The activity</param>
        /// <returns>The axis label</returns>
        string GetChartAxisLabel(Common.Data.Fitness.IActivity activity);

        /// <summary>
        /// Configure how the axis shows its data (e.g min/max value, how labels are formatted).
        /// </summary>
        /// <param name="activity">The activity</param>
        /// <param name="axis">The axis to configure</param>
        void ConfigureValueAxis(Common.Data.Fitness.IActivity activity, ZedGraph.Axis axis);

        /// <summary>
        /// Indicates if the data series value should always be shown with a min of zero
        /// </summary>
        bool ForceZeroYValue { get; set; }

        /// <summary>
        /// Add a calc span handler to a curve that determines how how the value of the op bg
        /// should be displayed on the graph when you hover over it
        /// </summary>
        /// <param name="activity">The activity</param>
        /// <param name="curveItem">The curve to add the calc span handler to</param>
        void AddCalculateSpanHandler(Common.Data.Fitness.IActivity activity, ZedGraph.CurveItem curveItem);

        /// <summary>
        /// Add a calc span handler to a curve that determines how how the value of the bg
        /// should be displayed on the graph when you hover over it
        /// </summary>
        /// <param name="activity">The activity</param>
        /// <param name="curveItem">The curve to add the calc span handler to</param>
        /// <param name="zoneCategory">The zones to get the data for</param>
        void AddZoneCalculateSpanHandler(Common.Data.Fitness.IActivity activity, ZedGraph.CurveItem curveItem, Common.Data.Fitness.ZoneCategoryInfo zoneCategory);

        /// <summary>
        /// Get a copy of the same time of data provider but with a different typee of x axis
        /// </summary>
        /// <param name="xAxisType">The new x axis type for the provider</param>
        /// <returns>A new data provider</returns>
        IActivityDetailsChartDataProvider ConvertType(ActivityCharts.DetailChartXAxisType xAxisType);

        /// <summary>
        /// Determine if this provider needs refreshed when the configuration changes
        /// </summary>
        /// <param name="propertyName">The name of the configuration that changed</param>
        /// <returns>Whether it needs refreshed</returns>
        bool NeedsRefresh(string propertyName);

        /// <summary>
        /// Get the time of the first item in the data series.
        /// </summary>
        /// <param name="activity">The activity</param>
        /// <returns>The time of the first data item</returns>
        DateTime GetChartDataStartTime(Common.Data.Fitness.IActivity activity);

        /// <summary>
        /// Get the data for the data series
        /// </summary>
        /// <param name="activity">The activity to get the data from</param>
        /// <returns>A list of ChartDataSeriesInfo holding the data</returns>
        IList<ChartDataSeriesInfo<float>> GetDataByDetailTrack(Common.Data.Fitness.IActivity activity);

        /// <summary>
        /// Get the zone data for the data series
        /// </summary>
        /// <param name="activity">The activity to get the data from</param>
        /// <param name="zoneCategory">The zone to get the data for</param>
        /// <returns>A list of ChartDataSeriesInfo holding the data</returns>
        IList<ChartDataSeriesInfo<Common.Data.Fitness.ZoneInfo>> GetDataByZones(Common.Data.Fitness.IActivity activity, Common.Data.Fitness.ZoneCategoryInfo zoneCategory);
    }

    /// <summary>
    /// This interface is used to get the proper data to display on an ActivityReportChart
    /// </summary>
    interface IActivityReportChartDataProvider : IChartDataProvider
    {
        /// <summary>
        /// The display name of the chart.
        /// </summary>
        string FullName { get; }

        /// <summary>
        /// The group of the chart in the chart selection menu.
        /// </summary>
        string MenuGroup { get; }

        #region Used for custom data
        /// <summary>
        /// The id of the custom field that this chart is reporting on.
        /// </summary>
        Guid CustomFieldId { get; }

        /// <summary>
        /// The display name of the custom field
        /// </summary>
        string CustomFieldName { get; }
        #endregion Used for custom data

        /// <summary>
        /// Configure how the value axis behaves.
        /// </summary>
        /// <param name="axis">The axis to configure</param>
        void ConfigureValueAxis(ZedGraph.Axis axis);

        /// <summary>
        /// Add a calc span handler to a curve that determines how how the value of the bg
        /// should be displayed on the graph when you hover over it
        /// </summary>
        /// <param name="curveItem">The curve to add the calc span handler to</param>
        void AddCalculateSpanHandler(ZedGraph.CurveItem curveItem);

        /// <summary>
        /// Get the bar chart data to go in the chart
        /// </summary>
        /// <param name="groups">List of activity groups to get data from</param>
        /// <returns>A list of ChartDataSeriesInfo that holds the chart data</returns>
        IList<ChartDataSeriesInfo<Data.GroupedActivities>> GetGroupedData(IList<Data.GroupedActivities> groups);

        /// <summary>
        /// Get the line chart data to go in the chart
        /// </summary>
        /// <param name="activities">List of activities to get data from</param>
        /// <returns>A list of ChartDataSeriesInfo that holds the chart data</returns>
        IList<ChartDataSeriesInfo<Common.Data.Fitness.IActivity>> GetActivityData(IList<Common.Data.Fitness.IActivity> activities);

        /// <summary>
        /// Get the zone chart data to go in the chart
        /// </summary>
        /// <param name="activities">List of activities to get data from</param>
        /// <param name="groupBy">the group by option used to get zone data</param>
        /// <param name="zoneCategory">the zone category used to get zone data</param>
        /// <returns>A list of ChartDataSeriesInfo that holds the chart data</returns>
        IList<ChartDataSeriesInfo<Common.Data.Fitness.INamedLowHighZone>> GetZoneData(IList<Common.Data.Fitness.IActivity> activities, Data.GroupedActivities.ZoneGroupBy groupBy, Common.Data.Fitness.IZoneCategory zoneCategory);

        /// <summary>
        /// Gets the formatted string for display on a PieChart
        /// </summary>
        /// <param name="value">The value to format</param>
        /// <param name="labelFormat">The format to use.</param>
        /// <returns>A formatted string.</returns>
        string PieValueString(double value, System.Globalization.NumberFormatInfo labelFormat);
    }
}
