using ZedGraph;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
    /// <summary>
    /// What a chart toolbar and the zoom helpers need of a configured chart, whatever its provider type.
    /// </summary>
    internal interface IConfiguredChart
    {
        GraphPane GraphPane { get; }

        /// <summary>Shows the range lower..upper on the axis, keeping the previous view on the zoom stack.</summary>
        void SetAxisZoom(Axis axis, double lower, double upper);

        void FitToWindow();
        void ZoomIn();
        void ZoomOut();
        void SaveToImage();
        void CopyToClipboard();
        void SelectMoreCharts();
    }
}
