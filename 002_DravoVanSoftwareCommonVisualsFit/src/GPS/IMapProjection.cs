/*
 * Converts between pixels and GPS locations, both ways, relative to an origin location at a given
 * zoom level.
 */
#region Using directives



using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.GPS;
using System.Drawing;

#endregion

namespace DravoVanSoftware.Common.Visuals.Fitness.GPS
{
	public interface IMapProjection
	{
		IGPSLocation PixelToGPS(IGPSLocation origin, 
			double zoomLevel, Point pixel);
		Point GPSToPixel(IGPSLocation origin,
			double zoomLevel, IGPSLocation gps);
	}
}
