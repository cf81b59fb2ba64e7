using System;

namespace DravoVanSoftware.Common.Data
{
	/// <summary>
	/// Cumulative distance in meters over time.
	/// </summary>
	public interface IDistanceDataTrack : INumericTimeDataSeries
	{
		/// <summary>
		/// Time at which the track reaches the distance, interpolated between entries. A distance
		/// before the first entry gives the first entry's time, one past the end the last entry's.
		/// </summary>
		DateTime GetTimeAtDistanceMeters(double meters);
	}
}
