namespace DravoVanSoftware.Common.Visuals.Chart
{
	/// <summary>
	/// The chart control the program places on its pages: lines, areas and bars as each
	/// series' ChartType says.
	/// </summary>
	public class LineChart : ChartBase
	{
	}
}
