using System.Drawing;

using DravoVanSoftware.Common.Data.GPS;

namespace DravoVanSoftware.Common.Visuals.Mapping
{
	/// <summary>
	/// Converts between GPS locations and pixel offsets from a map center at a zoom level;
	/// PixelToGPS is the inverse of GPSToPixel.
	/// </summary>
	public interface IMapProjection
	{
		Point GPSToPixel(IGPSLocation origin, double zoomLevel, IGPSLocation gps);
		IGPSLocation PixelToGPS(IGPSLocation origin, double zoomLevel, Point pixel);
	}
}
