namespace DravoVanSoftware.Common.Data.GPS
{
	/// <summary>
	/// A position on the earth in degrees (WGS84).
	/// </summary>
	public interface IGPSLocation
	{
		float LatitudeDegrees { get; }

		float LongitudeDegrees { get; }
	}
}
