/*
 * Contracts for athlete history charts: a provider has an id, name, axis label and axis formatter,
 * and for a given athlete returns a list of series, each mapping dates to float values with its
 * own chart type, axis label type and color.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using DravoVanSoftware.Common.Visuals.Fitness;

using DravoVanSoftware.SportTracks.Data;

namespace DravoVanSoftware.SportTracks.UI
{
	public interface IChartDataProvider
	{
		string Id { get; }
		string Name { get; }
		string ChartAxisLabel { get; }
		IAxisFormatter ChartAxisFormatter { get; }
	}
	public interface IAthleteHistoryChartDataProvider : IChartDataProvider
	{
		IList<IAthleteHistoryChartDataSeries> GetDataByDate(IAthlete athlete);
	}
	public interface IAthleteHistoryChartDataSeries
	{
		IDictionary<DateTime, float> Values { get; }
		ChartDataSeries.ValueAxisLabelType ChartAxisLabelType { get; }
		ChartDataSeries.Type ChartType { get; }
		Color Color { get; }
	}
}
