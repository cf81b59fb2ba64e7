using System;
using System.Drawing;

using DravoVanSoftware.Common.Data.GPS;

namespace DravoVanSoftware.Common.Visuals.Mapping
{
	/// <summary>
	/// Spherical (web) Mercator as used by tiled maps: at zoom z the world is a square of
	/// tileSize * 2^z pixels, x growing east from longitude -180 and y growing south from
	/// latitude +85.05. Pixels are offsets from the origin's own pixel.
	/// </summary>
	public static class MercatorMapProjection
	{
		/// <summary>
		/// Latitudes beyond this map outside the square world.
		/// </summary>
		public const double MaxLatitude = 85.0511287798;

		public static Point GPSToPixel(int tileSize, IGPSLocation origin, double zoom, IGPSLocation gps)
		{
			double worldSize = WorldSize(tileSize, zoom);
			double x = WorldX(gps.LongitudeDegrees, worldSize) - WorldX(origin.LongitudeDegrees, worldSize);
			double y = WorldY(gps.LatitudeDegrees, worldSize) - WorldY(origin.LatitudeDegrees, worldSize);
			return new Point((int)Math.Round(x), (int)Math.Round(y));
		}

		public static IGPSLocation PixelToGPS(int tileSize, IGPSLocation origin, double zoom, Point pixel)
		{
			double worldSize = WorldSize(tileSize, zoom);
			double x = WorldX(origin.LongitudeDegrees, worldSize) + pixel.X;
			double y = WorldY(origin.LatitudeDegrees, worldSize) + pixel.Y;
			double longitude = x / worldSize * 360.0 - 180.0;
			double latitude = Math.Atan(Math.Sinh(Math.PI * (1.0 - 2.0 * y / worldSize))) * 180.0 / Math.PI;
			return new GPSLocation((float)latitude, (float)longitude);
		}

		private static double WorldSize(int tileSize, double zoom)
		{
			return tileSize * Math.Pow(2.0, zoom);
		}

		private static double WorldX(double longitude, double worldSize)
		{
			return (longitude + 180.0) / 360.0 * worldSize;
		}

		private static double WorldY(double latitude, double worldSize)
		{
			double sinLatitude = Math.Sin(Math.Max(-MaxLatitude, Math.Min(MaxLatitude, latitude)) * Math.PI / 180.0);
			return (0.5 - Math.Log((1 + sinLatitude) / (1 - sinLatitude)) / (4 * Math.PI)) * worldSize;
		}
	}
}
