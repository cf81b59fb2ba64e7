namespace DravoVanSoftware.Common.Data.GPS
{
	/// <summary>
	/// GPS points over time. Points may share a time (a drawn route has no times), so
	/// AllowMultipleAtSameTime starts true.
	/// </summary>
	public interface IGPSRoute : ITimeDataSeries<IGPSPoint>
	{
		/// <summary>
		/// Sum of the distances between consecutive points.
		/// </summary>
		float TotalDistanceMeters { get; }

		/// <summary>
		/// Distance travelled from the first point up to each point, one entry per point at the
		/// point's time.
		/// </summary>
		IDistanceDataTrack GetDistanceMetersTrack();
	}
}
