namespace DravoVanSoftware.Common.Data.GPS
{
	/// <summary>
	/// A location with an elevation; NaN marks an unknown elevation.
	/// </summary>
	public interface IGPSPoint : IGPSLocation
	{
		float ElevationMeters { get; }

		/// <summary>
		/// Great-circle distance to the other point; elevations are not used.
		/// </summary>
		float DistanceMetersToPoint(IGPSPoint point);

		/// <summary>
		/// The location as text, see <see cref="GPSLocation.ToString(IGPSLocation, string)"/>.
		/// </summary>
		string ToString(string format);
	}
}
