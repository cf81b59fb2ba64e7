using System;

namespace DravoVanSoftware.Common.Data.Algorithm
{
	/// <summary>
	/// Searches in time data series.
	/// </summary>
	public static class TimeDataSeries
	{
		/// <summary>
		/// Index of the last entry at or before the time, or -1 when the time is before the first
		/// entry or the series is empty. Entries are taken to be in time order.
		/// </summary>
		public static int FindPosOnOrBefore<T>(ITimeDataSeries<T> series, DateTime time)
		{
			int low = 0;
			int high = series.Count - 1;
			int found = -1;
			while (low <= high)
			{
				int middle = (low + high) / 2;
				if (series.EntryDateTime(series[middle]) <= time)
				{
					found = middle;
					low = middle + 1;
				}
				else
					high = middle - 1;
			}
			return found;
		}
	}
}
