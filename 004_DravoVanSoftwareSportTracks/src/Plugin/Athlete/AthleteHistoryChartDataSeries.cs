using System;
using System.Collections.Generic;
using System.Drawing;
using DravoVanSoftware.Common.Visuals.Chart;
using DravoVanSoftware.SportTracks.UI;

namespace DravoVanSoftware.SportTracks.Plugin.Athlete
{
    /// <summary>
    /// One series of an athlete history chart: values by date with the axis, line type and colour
    /// they are drawn with. The dictionary is kept as given.
    /// </summary>
    class AthleteHistoryChartDataSeries : IAthleteHistoryChartDataSeries
    {
        private ChartDataSeries.ValueAxisLabelType chartAxisLabelType;
        private ChartDataSeries.Type chartType;
        private Color color;
        private IDictionary<DateTime, float> values;

        public AthleteHistoryChartDataSeries(ChartDataSeries.ValueAxisLabelType chartAxisLabelType, ChartDataSeries.Type chartType, Color color, IDictionary<DateTime, float> values)
        {
            this.chartAxisLabelType = chartAxisLabelType;
            this.chartType = chartType;
            this.color = color;
            this.values = values;
        }

        public IDictionary<DateTime, float> Values
        {
            get { return values; }
        }

        public ChartDataSeries.ValueAxisLabelType ChartAxisLabelType
        {
            get { return chartAxisLabelType; }
        }

        public ChartDataSeries.Type ChartType
        {
            get { return chartType; }
        }

        public Color Color
        {
            get { return color; }
        }
    }
}
