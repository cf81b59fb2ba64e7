using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data.Fitness;
using ZedGraph;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
    /// <summary>
    /// Source of an athlete history chart: series of values by date, on a value axis it sets up.
    /// </summary>
    public interface IAthleteHistoryChartDataProvider : IChartDataProvider
    {
        /// <summary>
        /// The group of the chart in the chart selection menu.
        /// </summary>
        string MenuGroup { get; }

        void ConfigureValueAxis(Axis axis);

        /// <summary>
        /// Gives the curve the label shown for a selected span of dates.
        /// </summary>
        void AddCalculateSpanHandler(CurveItem curveItem);

        /// <summary>
        /// The athlete's history as one or more series of values by date.
        /// </summary>
        IList<ChartDataSeriesInfo<DateTime>> GetDataByDate(IAthlete athlete);
    }
}
