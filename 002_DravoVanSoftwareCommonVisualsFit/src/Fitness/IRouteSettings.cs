using System.Drawing;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// How routes are drawn on maps. The detail lists name the values shown beside GPS point and
	/// lap markers, in the order shown.
	/// </summary>
	public interface IRouteSettings
	{
		Color RouteColor { get; }
		Color RouteSelectedColor { get; }
		int RouteWidth { get; }
		bool ShowRouteArrows { get; }
		Marker.Type MarkerShape { get; }
		int MarkerSize { get; }
		Color MarkerColor { get; }
		bool ShowGPSPoints { get; }
		bool ShowStoppedMarkers { get; }
		string[] MarkerDetails { get; }
		string[] LapMarkerDetails { get; }
		bool ShowLatLonLines { get; }
		Color LatLonLineColor { get; }
		int LatLonLineWidth { get; }
	}
}
