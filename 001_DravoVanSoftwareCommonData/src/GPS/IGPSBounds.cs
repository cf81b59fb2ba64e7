namespace DravoVanSoftware.Common.Data.GPS
{
	/// <summary>
	/// A latitude/longitude rectangle, edges included.
	/// </summary>
	public interface IGPSBounds
	{
		float NorthLatitudeDegrees { get; }

		float SouthLatitudeDegrees { get; }

		float WestLongitudeDegrees { get; }

		float EastLongitudeDegrees { get; }

		IGPSLocation NorthWest { get; }

		IGPSLocation SouthEast { get; }

		IGPSLocation Center { get; }

		/// <summary>
		/// Height in degrees of latitude.
		/// </summary>
		float LatitudeDegrees { get; }

		/// <summary>
		/// Width in degrees of longitude.
		/// </summary>
		float LongitudeDegrees { get; }

		bool Contains(IGPSLocation location);

		/// <summary>
		/// True when the other bounds lie wholly inside these.
		/// </summary>
		bool Contains(IGPSBounds bounds);

		/// <summary>
		/// Smallest bounds holding both.
		/// </summary>
		IGPSBounds Union(IGPSBounds bounds);

		/// <summary>
		/// The shared part, or null when the bounds do not meet.
		/// </summary>
		IGPSBounds Intersect(IGPSBounds bounds);
	}
}
