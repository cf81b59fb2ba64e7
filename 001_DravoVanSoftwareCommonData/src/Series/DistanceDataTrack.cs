/*
 * Finds when a cumulative distance track reaches a distance by scanning for the first entry at or
 * past it and interpolating on elapsed seconds between that entry and the one before.
 */
using System;

namespace DravoVanSoftware.Common.Data
{
	/// <inheritdoc cref="IDistanceDataTrack"/>
	public class DistanceDataTrack : NumericTimeDataSeries, IDistanceDataTrack
	{
		public DateTime GetTimeAtDistanceMeters(double meters)
		{
			if (Count == 0)
				return StartTime;
			if (meters <= this[0].Value)
				return EntryDateTime(this[0]);
			for (int i = 1; i < Count; i++)
			{
				if (this[i].Value >= meters)
				{
					double d0 = this[i - 1].Value, d1 = this[i].Value;
					double t0 = this[i - 1].ElapsedSeconds, t1 = this[i].ElapsedSeconds;
					// Equal distances take the later entry's time instead of dividing by zero; for
					// 100 m at 10 s and 200 m at 30 s, 150 m gives 20 s.
					double seconds = d1 > d0 ? t0 + (t1 - t0) * (meters - d0) / (d1 - d0) : t1;
					return StartTime.AddSeconds(seconds);
				}
			}
			return EntryDateTime(this[Count - 1]);
		}
	}
}
