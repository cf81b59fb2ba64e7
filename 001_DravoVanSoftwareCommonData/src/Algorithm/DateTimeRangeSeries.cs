using System;

namespace DravoVanSoftware.Common.Data.Algorithm
{
	/// <summary>
	/// Moving time against clock time, for a series of pauses (ascending, not overlapping).
	/// </summary>
	public static class DateTimeRangeSeries
	{
		/// <summary>
		/// Time from start to end outside the pauses. A moment inside a pause counts as the
		/// moment the pause began; an end at or before start gives zero.
		/// </summary>
		public static TimeSpan TimeNotPaused(DateTime start, DateTime end, IValueRangeSeries<DateTime> pauses)
		{
			if (end <= start)
				return TimeSpan.Zero;
			TimeSpan time = end - start;
			if (pauses != null)
			{
				foreach (IValueRange<DateTime> pause in pauses)
				{
					DateTime overlapStart = pause.Lower > start ? pause.Lower : start;
					DateTime overlapEnd = pause.Upper < end ? pause.Upper : end;
					if (overlapEnd > overlapStart)
						time -= overlapEnd - overlapStart;
				}
			}
			return time;
		}

		/// <summary>
		/// The clock time reached after moving for the given time from start, stepping over every
		/// pause met on the way; a pause that starts exactly at the result is not stepped over.
		/// The inverse of TimeNotPaused.
		/// </summary>
		public static DateTime AddTimeAndPauses(DateTime start, TimeSpan time, IValueRangeSeries<DateTime> pauses)
		{
			DateTime result = start + time;
			if (pauses != null)
			{
				foreach (IValueRange<DateTime> pause in pauses)
				{
					if (pause.Upper <= start)
						continue;
					DateTime pauseStart = pause.Lower > start ? pause.Lower : start;
					if (pauseStart >= result)
						break;
					result += pause.Upper - pauseStart;
				}
			}
			return result;
		}
	}
}
