using System;

namespace DravoVanSoftware.Common.Data.GPS
{
	/// <inheritdoc cref="IGPSPoint"/>
	public class GPSPoint : GPSLocation, IGPSPoint
	{
		/// <summary>
		/// Mean earth radius used for distances and end points.
		/// </summary>
		private const double EarthRadiusMeters = 6371000;

		/// <summary>
		/// Interpolates latitude, longitude and elevation linearly; an unknown elevation at one
		/// end gives the other end's elevation.
		/// </summary>
		public class ValueInterpolator : IInterpolateValues<IGPSPoint>
		{
			public IGPSPoint Interpolate(IGPSPoint from, IGPSPoint to, double percent)
			{
				float elevation;
				if (float.IsNaN(from.ElevationMeters))
					elevation = to.ElevationMeters;
				else if (float.IsNaN(to.ElevationMeters))
					elevation = from.ElevationMeters;
				else
					elevation = (float)(from.ElevationMeters + (to.ElevationMeters - from.ElevationMeters) * percent);
				return new GPSPoint(
					(float)(from.LatitudeDegrees + (to.LatitudeDegrees - from.LatitudeDegrees) * percent),
					(float)(from.LongitudeDegrees + (to.LongitudeDegrees - from.LongitudeDegrees) * percent),
					elevation);
			}
		}

		private float elevationMeters;

		public GPSPoint(float latitudeDegrees, float longitudeDegrees, float elevationMeters)
			: base(latitudeDegrees, longitudeDegrees)
		{
			this.elevationMeters = elevationMeters;
		}

		public float ElevationMeters
		{
			get { return elevationMeters; }
		}

		public float DistanceMetersToPoint(IGPSPoint point)
		{
			return (float)DistanceMeters(this, point);
		}

		public string ToString(string format)
		{
			return GPSLocation.ToString(this, format);
		}

		/// <summary>
		/// Initial great-circle bearing from one location to another, in degrees from north,
		/// between -180 and 180 (clockwise positive).
		/// </summary>
		public static double CalculateBearing(IGPSLocation from, IGPSLocation to)
		{
			double lat1 = ToRadians(from.LatitudeDegrees), lat2 = ToRadians(to.LatitudeDegrees);
			double dLon = ToRadians(to.LongitudeDegrees - from.LongitudeDegrees);
			double y = Math.Sin(dLon) * Math.Cos(lat2);
			double x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dLon);
			return Math.Atan2(y, x) * 180 / Math.PI;
		}

		/// <summary>
		/// The location reached by going the distance along the great circle that leaves the
		/// start at the bearing (degrees from north).
		/// </summary>
		public static IGPSLocation CalculateEndPoint(IGPSLocation start, double bearingDegrees, double meters)
		{
			double lat1 = ToRadians(start.LatitudeDegrees), lon1 = ToRadians(start.LongitudeDegrees);
			double bearing = ToRadians(bearingDegrees);
			double angle = meters / EarthRadiusMeters;
			double lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(angle) + Math.Cos(lat1) * Math.Sin(angle) * Math.Cos(bearing));
			double lon2 = lon1 + Math.Atan2(Math.Sin(bearing) * Math.Sin(angle) * Math.Cos(lat1), Math.Cos(angle) - Math.Sin(lat1) * Math.Sin(lat2));
			double lonDegrees = (lon2 * 180 / Math.PI + 540) % 360 - 180;
			return new GPSLocation((float)(lat2 * 180 / Math.PI), (float)lonDegrees);
		}

		/// <summary>
		/// Haversine distance over the mean earth radius.
		/// </summary>
		internal static double DistanceMeters(IGPSLocation from, IGPSLocation to)
		{
			double lat1 = ToRadians(from.LatitudeDegrees), lat2 = ToRadians(to.LatitudeDegrees);
			double dLat = lat2 - lat1;
			double dLon = ToRadians(to.LongitudeDegrees - from.LongitudeDegrees);
			double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
			return 2 * EarthRadiusMeters * Math.Asin(Math.Min(1, Math.Sqrt(a)));
		}

		private static double ToRadians(double degrees)
		{
			return degrees * Math.PI / 180;
		}
	}
}
