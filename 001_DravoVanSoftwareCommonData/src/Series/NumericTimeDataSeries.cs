/*
 * Holds float samples over time, interpolates linearly between neighbouring entries and builds a
 * smoothed copy. Smooth centres a window on each entry, asks AverageOver for the time-weighted
 * mean of the linear track inside it, and records the least and greatest of those averages.
 */
using System;
using System.Collections.Generic;

namespace DravoVanSoftware.Common.Data
{
	/// <inheritdoc cref="INumericTimeDataSeries"/>
	public class NumericTimeDataSeries : TimeDataSeries<float>, INumericTimeDataSeries
	{
		protected override float Interpolate(float from, float to, double fraction)
		{
			return (float)(from + (to - from) * fraction);
		}

		public INumericTimeDataSeries Smooth(int smoothSeconds, out float minAverage, out float maxAverage)
		{
			NumericTimeDataSeries result = new NumericTimeDataSeries();
			result.AllowMultipleAtSameTime = AllowMultipleAtSameTime;
			minAverage = float.NaN;
			maxAverage = float.NaN;
			double half = smoothSeconds / 2.0;
			for (int i = 0; i < Count; i++)
			{
				// The subtraction runs in double, so a window reaching before offset 0 goes
				// negative rather than wrapping; AverageOver clips it to the track.
				float value = AverageOver(this[i].ElapsedSeconds - half, this[i].ElapsedSeconds + half, i);
				result.Add(EntryDateTime(this[i]), value);
				if (float.IsNaN(minAverage) || value < minAverage)
					minAverage = value;
				if (float.IsNaN(maxAverage) || value > maxAverage)
					maxAverage = value;
			}
			return result;
		}

		/// <summary>
		/// Time-weighted average of the linear track between two offsets, clipped to the track.
		/// A window that covers no time gives the value of the entry at the centre.
		/// </summary>
		private float AverageOver(double from, double to, int centre)
		{
			from = Math.Max(from, this[0].ElapsedSeconds);
			to = Math.Min(to, TotalElapsedSeconds);
			double sum = 0, seconds = 0;
			for (int i = 1; i < Count; i++)
			{
				double t0 = this[i - 1].ElapsedSeconds, t1 = this[i].ElapsedSeconds;
				double a = Math.Max(t0, from), b = Math.Min(t1, to);
				if (b <= a)
					continue;
				float va = ValueAt(i - 1, a), vb = ValueAt(i - 1, b);
				// Trapezoid area of the clipped segment, exact for a straight line: values 10 and
				// 20 over 4 seconds add 60.
				sum += (va + vb) / 2.0 * (b - a);
				seconds += b - a;
			}
			return seconds > 0 ? (float)(sum / seconds) : this[centre].Value;
		}

		private float ValueAt(int index, double seconds)
		{
			// AverageOver only calls this for segments it kept with b > a, so t1 > t0 here.
			double t0 = this[index].ElapsedSeconds, t1 = this[index + 1].ElapsedSeconds;
			return Interpolate(this[index].Value, this[index + 1].Value, (seconds - t0) / (t1 - t0));
		}
	}
}
