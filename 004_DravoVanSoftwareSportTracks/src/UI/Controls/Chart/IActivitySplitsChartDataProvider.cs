using System.Collections.Generic;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Data;
using ZedGraph;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
    /// <summary>
    /// Supplies one series of the splits chart: a value per lap, its axis and the label of a
    /// selected span of laps.
    /// </summary>
    public interface IActivitySplitsChartDataProvider : IChartDataProvider
    {
        ActivityCharts.ZoneBandTypes ZoneBandType { get; }

        string GetName(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity);

        string GetChartAxisLabel(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity);

        void ConfigureValueAxis(IActivity activity, Axis axis);

        bool ForceZeroYValue { get; set; }

        void AddCalculateSpanHandler(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, CurveItem curveItem, IList<LapDetailInfo> laps);

        IList<ChartDataSeriesInfo<LapDetailInfo>> GetLapsData(ActivityCharts.SplitsChartXAxisLabelType labelType, IActivity activity, IList<LapDetailInfo> laps);
    }
}
