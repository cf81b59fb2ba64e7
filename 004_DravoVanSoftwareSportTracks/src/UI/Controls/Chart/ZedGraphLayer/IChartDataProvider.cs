namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
    /// <summary>
    /// Chart series source of the ZedGraph-based charts, identified by Id. The value axis is
    /// set up by the provider itself, so there is no axis formatter here.
    /// </summary>
    public interface IChartDataProvider
    {
        string Id { get; }
        string Name { get; }
        string ChartAxisLabel { get; }
    }
}
