using System;
using System.Collections.Generic;

namespace DravoVanSoftware.Common.Data.Algorithm
{
	/// <summary>
	/// Statistics over part of a numeric time data series.
	/// </summary>
	public static class NumericTimeDataSeries
	{
		/// <summary>
		/// Smallest, largest, first, last and average value between start and end (clipped to
		/// the series). Values are interpolated at the two ends; the average weighs each stretch
		/// between neighbouring points by its time outside the pauses, with the mean of its two
		/// end values. When the range holds no values every result is emptyValue. When it has
		/// no moving time the average is the first value.
		/// </summary>
		public static void MinMaxAvgRange(INumericTimeDataSeries series, DateTime start, DateTime end,
			IValueRangeSeries<DateTime> pauses, float emptyValue,
			out float min, out float max, out float first, out float last, out float avg)
		{
			min = max = first = last = avg = emptyValue;
			if (series == null || series.Count == 0)
				return;
			DateTime seriesStart = series.EntryDateTime(series[0]);
			DateTime seriesEnd = series.EntryDateTime(series[series.Count - 1]);
			if (start < seriesStart)
				start = seriesStart;
			if (end > seriesEnd)
				end = seriesEnd;
			if (end < start)
				return;

			List<DateTime> times = new List<DateTime>();
			List<float> values = new List<float>();
			ITimeValueEntry<float> startValue = series.GetInterpolatedValue(start);
			if (startValue != null)
			{
				times.Add(start);
				values.Add(startValue.Value);
			}
			foreach (ITimeValueEntry<float> entry in series)
			{
				DateTime time = series.EntryDateTime(entry);
				if (time > start && time < end)
				{
					times.Add(time);
					values.Add(entry.Value);
				}
			}
			ITimeValueEntry<float> endValue = end > start ? series.GetInterpolatedValue(end) : null;
			if (endValue != null)
			{
				times.Add(end);
				values.Add(endValue.Value);
			}
			if (values.Count == 0)
				return;

			min = float.MaxValue;
			max = float.MinValue;
			foreach (float value in values)
			{
				min = Math.Min(min, value);
				max = Math.Max(max, value);
			}
			first = values[0];
			last = values[values.Count - 1];

			double weightedSum = 0;
			double totalSeconds = 0;
			for (int i = 1; i < values.Count; i++)
			{
				double seconds = DateTimeRangeSeries.TimeNotPaused(times[i - 1], times[i], pauses).TotalSeconds;
				weightedSum += seconds * (values[i - 1] + values[i]) / 2;
				totalSeconds += seconds;
			}
			avg = totalSeconds > 0 ? (float)(weightedSum / totalSeconds) : first;
		}
	}
}
