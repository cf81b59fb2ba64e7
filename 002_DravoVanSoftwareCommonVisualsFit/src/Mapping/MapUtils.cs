using System;
using System.Drawing;

using DravoVanSoftware.Common.Data.GPS;

namespace DravoVanSoftware.Common.Visuals.Mapping
{
	/// <summary>
	/// Map measurements that work with any projection.
	/// </summary>
	public static class MapUtils
	{
		/// <summary>
		/// Marker diameter in pixels when zoomed out; markers grow once a pixel covers less than
		/// a meter.
		/// </summary>
		private const int DefaultMarkerSize = 6;

		/// <summary>
		/// Ground meters per pixel eastward at the location (at 0,0 when null); infinite when the
		/// projection does not move a point 0.1 degree east by a whole pixel.
		/// </summary>
		public static double HorizontalMetersPerPixel(IMapProjection projection, IGPSLocation atLocation, double zoomLevel)
		{
			if (atLocation == null)
				atLocation = new GPSLocation(0, 0);
			IGPSPoint atCenter = new GPSPoint(atLocation.LatitudeDegrees, atLocation.LongitudeDegrees, 0F);
			IGPSPoint atEast = new GPSPoint(atLocation.LatitudeDegrees, atLocation.LongitudeDegrees + 0.1F, 0F);

			Point eastPixel = projection.GPSToPixel(atLocation, zoomLevel, atEast);
			if (eastPixel.X == 0)
				return double.PositiveInfinity;
			return Math.Abs(atEast.DistanceMetersToPoint(atCenter) / (double)eastPixel.X);
		}

		/// <summary>
		/// Size of GPS point markers: 6 pixels, growing by 6 for each meter per pixel below 1 and
		/// kept even so the marker centers on a pixel.
		/// </summary>
		public static int GetMarkerSize(IMapProjection projection, IGPSLocation center, double zoomLevel)
		{
			double metersPerPixel = HorizontalMetersPerPixel(projection, center, zoomLevel);
			if (double.IsInfinity(metersPerPixel) || double.IsNaN(metersPerPixel))
				return DefaultMarkerSize;
			int sizeFromZoom = (int)Math.Ceiling(DefaultMarkerSize + (1.0 - metersPerPixel) * 6.0);
			return Math.Max(DefaultMarkerSize, sizeFromZoom / 2 * 2);
		}

		/// <summary>
		/// The center the map gets when its content is moved by offset pixels: the old center
		/// shifted the opposite way.
		/// </summary>
		public static IGPSLocation CalculateOffsetLocation(IMapProjection projection, double zoomLevel, IGPSLocation center, Point offset)
		{
			return projection.PixelToGPS(center, zoomLevel, new Point(-offset.X, -offset.Y));
		}
	}
}
