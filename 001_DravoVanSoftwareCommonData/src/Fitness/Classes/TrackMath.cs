using System;
using System.Collections.Generic;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// One value of a data track at an absolute time.
	/// </summary>
	internal struct TrackSample
	{
		public DateTime Time;
		public float Value;

		public TrackSample(DateTime time, float value)
		{
			Time = time;
			Value = value;
		}
	}

	/// <summary>
	/// A time span from Lower (included) to Upper (excluded).
	/// </summary>
	internal struct TimeRange
	{
		public DateTime Lower;
		public DateTime Upper;

		public TimeRange(DateTime lower, DateTime upper)
		{
			Lower = lower;
			Upper = upper;
		}

		public TimeSpan Length
		{
			get { return Upper - Lower; }
		}
	}

	/// <summary>
	/// The arithmetic behind the activity statistics, on plain lists of samples and time ranges.
	/// Sample lists are in time order; range lists from Merge are sorted and disjoint.
	/// </summary>
	internal static class TrackMath
	{
		public static List<TrackSample> Read(ITimeDataSeries<float> track)
		{
			List<TrackSample> samples = new List<TrackSample>();
			if (track == null)
				return samples;
			DateTime start = track.StartTime;
			for (int i = 0; i < track.Count; i++)
			{
				ITimeValueEntry<float> entry = track[i];
				if (!float.IsNaN(entry.Value))
					samples.Add(new TrackSample(start.AddSeconds(entry.ElapsedSeconds), entry.Value));
			}
			return samples;
		}

		public static List<TimeRange> Read(IValueRangeSeries<DateTime> ranges)
		{
			List<TimeRange> result = new List<TimeRange>();
			if (ranges == null)
				return result;
			foreach (IValueRange<DateTime> range in ranges)
			{
				result.Add(new TimeRange(range.Lower, range.Upper));
			}
			return Merge(result);
		}

		/// <summary>
		/// Sorts the ranges and joins those that overlap or touch; empty ranges are dropped.
		/// </summary>
		public static List<TimeRange> Merge(IEnumerable<TimeRange> ranges)
		{
			List<TimeRange> sorted = new List<TimeRange>();
			foreach (TimeRange range in ranges)
			{
				if (range.Upper > range.Lower)
					sorted.Add(range);
			}
			sorted.Sort(delegate(TimeRange a, TimeRange b) { return a.Lower.CompareTo(b.Lower); });
			List<TimeRange> merged = new List<TimeRange>();
			foreach (TimeRange range in sorted)
			{
				int last = merged.Count - 1;
				if (last >= 0 && range.Lower <= merged[last].Upper)
				{
					if (range.Upper > merged[last].Upper)
						merged[last] = new TimeRange(merged[last].Lower, range.Upper);
				}
				else
				{
					merged.Add(range);
				}
			}
			return merged;
		}

		public static bool Contains(IList<TimeRange> ranges, DateTime time)
		{
			foreach (TimeRange range in ranges)
			{
				if (time >= range.Lower && time < range.Upper)
					return true;
			}
			return false;
		}

		/// <summary>
		/// How much of the span from start to end the ranges cover.
		/// </summary>
		public static TimeSpan Overlap(IList<TimeRange> ranges, DateTime start, DateTime end)
		{
			TimeSpan total = TimeSpan.Zero;
			foreach (TimeRange range in ranges)
			{
				DateTime lower = range.Lower > start ? range.Lower : start;
				DateTime upper = range.Upper < end ? range.Upper : end;
				if (upper > lower)
					total += upper - lower;
			}
			return total;
		}

		public static TimeSpan TotalLength(IList<TimeRange> ranges)
		{
			TimeSpan total = TimeSpan.Zero;
			foreach (TimeRange range in ranges)
			{
				total += range.Length;
			}
			return total;
		}

		/// <summary>
		/// The parts of the span from start to end that none of the excluded ranges cover.
		/// </summary>
		public static List<TimeRange> Subtract(DateTime start, DateTime end, IList<TimeRange> excluded)
		{
			List<TimeRange> result = new List<TimeRange>();
			DateTime from = start;
			foreach (TimeRange range in excluded)
			{
				if (range.Upper <= from || range.Lower >= end)
					continue;
				if (range.Lower > from)
					result.Add(new TimeRange(from, range.Lower));
				if (range.Upper > from)
					from = range.Upper;
			}
			if (end > from)
				result.Add(new TimeRange(from, end));
			return result;
		}

		/// <summary>
		/// The start time plus the given moving time, stepping over the excluded ranges.
		/// </summary>
		public static DateTime AddSkipping(DateTime start, TimeSpan time, IList<TimeRange> excluded)
		{
			DateTime at = start;
			foreach (TimeRange range in excluded)
			{
				if (range.Upper <= at)
					continue;
				if (range.Lower > at)
				{
					TimeSpan before = range.Lower - at;
					if (time <= before)
						return at + time;
					time -= before;
				}
				at = range.Upper;
			}
			return at + time;
		}

		/// <summary>
		/// Linear interpolation of the value at a time; NaN outside the samples.
		/// </summary>
		public static float ValueAt(IList<TrackSample> samples, DateTime time)
		{
			if (samples.Count == 0 || time < samples[0].Time || time > samples[samples.Count - 1].Time)
				return float.NaN;
			int lo = 0, hi = samples.Count - 1;
			while (hi - lo > 1)
			{
				int mid = (lo + hi) / 2;
				if (samples[mid].Time <= time)
					lo = mid;
				else
					hi = mid;
			}
			TrackSample a = samples[lo], b = samples[hi];
			if (time <= a.Time || b.Time <= a.Time)
				return time >= b.Time ? b.Value : a.Value;
			double part = (time - a.Time).TotalSeconds / (b.Time - a.Time).TotalSeconds;
			return (float)(a.Value + (b.Value - a.Value) * part);
		}

		/// <summary>
		/// The first time at which a rising track reaches the value (interpolated); MaxValue when
		/// it never does.
		/// </summary>
		public static DateTime TimeAtValue(IList<TrackSample> samples, double value)
		{
			for (int i = 0; i < samples.Count; i++)
			{
				if (samples[i].Value >= value)
				{
					if (i == 0 || samples[i].Value == samples[i - 1].Value)
						return samples[i].Time;
					TrackSample a = samples[i - 1], b = samples[i];
					double part = (value - a.Value) / (b.Value - a.Value);
					return a.Time.AddSeconds((b.Time - a.Time).TotalSeconds * part);
				}
			}
			return DateTime.MaxValue;
		}

		/// <summary>
		/// A cumulative track that starts at 0 and does not grow across the segments that start
		/// inside one of the excluded ranges; samples inside them are left out, but for the one
		/// that ends a counted segment.
		/// </summary>
		public static List<TrackSample> Excluding(IList<TrackSample> cumulative, IList<TimeRange> excluded)
		{
			List<TrackSample> result = new List<TrackSample>();
			double offset = cumulative.Count > 0 ? cumulative[0].Value : 0;
			for (int i = 0; i < cumulative.Count; i++)
			{
				bool segmentExcluded = i > 0 && Contains(excluded, cumulative[i - 1].Time);
				if (segmentExcluded)
					offset += cumulative[i].Value - cumulative[i - 1].Value;
				if (!segmentExcluded || !Contains(excluded, cumulative[i].Time))
					result.Add(new TrackSample(cumulative[i].Time, (float)(cumulative[i].Value - offset)));
			}
			return result;
		}

		/// <summary>
		/// Each value becomes the mean of the values within half the window before and after it.
		/// A window of 0 or less keeps the samples as they are.
		/// </summary>
		public static List<TrackSample> Smooth(IList<TrackSample> samples, int windowSeconds)
		{
			List<TrackSample> result = new List<TrackSample>(samples);
			if (windowSeconds <= 0)
				return result;
			double half = windowSeconds / 2.0;
			int lo = 0, hi = 0;
			double sum = 0;
			for (int i = 0; i < samples.Count; i++)
			{
				DateTime time = samples[i].Time;
				while (hi < samples.Count && (samples[hi].Time - time).TotalSeconds <= half)
				{
					sum += samples[hi].Value;
					hi++;
				}
				while ((time - samples[lo].Time).TotalSeconds > half)
				{
					sum -= samples[lo].Value;
					lo++;
				}
				result[i] = new TrackSample(time, (float)(sum / (hi - lo)));
			}
			return result;
		}

		/// <summary>
		/// Mean and maximum of the samples that lie in one of the included ranges (all samples
		/// when null), outside the excluded ranges and not below the cutoff. NaN when none.
		/// </summary>
		public static void MeanMax(IList<TrackSample> samples, IList<TimeRange> included, IList<TimeRange> excluded,
			float cutoff, out float mean, out float max)
		{
			double sum = 0;
			int count = 0;
			max = float.NaN;
			foreach (TrackSample sample in samples)
			{
				if (included != null && !Contains(included, sample.Time))
					continue;
				if (excluded != null && Contains(excluded, sample.Time))
					continue;
				if (sample.Value < cutoff)
					continue;
				sum += sample.Value;
				count++;
				if (float.IsNaN(max) || sample.Value > max)
					max = sample.Value;
			}
			mean = count > 0 ? (float)(sum / count) : float.NaN;
		}

		/// <summary>
		/// The spans in which the value lies from low (included) to high (excluded): each sample
		/// holds its value until the next sample. The excluded ranges are cut out.
		/// </summary>
		public static List<TimeRange> RangesWithin(IList<TrackSample> samples, float low, float high, IList<TimeRange> excluded)
		{
			List<TimeRange> spans = new List<TimeRange>();
			for (int i = 0; i + 1 < samples.Count; i++)
			{
				float value = samples[i].Value;
				if (value >= low && value < high)
					spans.Add(new TimeRange(samples[i].Time, samples[i + 1].Time));
			}
			List<TimeRange> result = new List<TimeRange>();
			foreach (TimeRange span in Merge(spans))
			{
				result.AddRange(Subtract(span.Lower, span.Upper, excluded));
			}
			return result;
		}

		public static INumericTimeDataSeries ToSeries(IList<TrackSample> samples)
		{
			NumericTimeDataSeries series = new NumericTimeDataSeries();
			Fill(series, samples);
			return series;
		}

		public static IDistanceDataTrack ToDistanceTrack(IList<TrackSample> samples)
		{
			DistanceDataTrack track = new DistanceDataTrack();
			Fill(track, samples);
			return track;
		}

		public static IValueRangeSeries<DateTime> ToRangeSeries(IList<TimeRange> ranges)
		{
			ValueRangeSeries<DateTime> series = new ValueRangeSeries<DateTime>();
			foreach (TimeRange range in ranges)
			{
				series.Add(new ValueRange<DateTime>(range.Lower, range.Upper));
			}
			return series;
		}

		private static void Fill(ITimeDataSeries<float> series, IList<TrackSample> samples)
		{
			foreach (TrackSample sample in samples)
			{
				series.Add(sample.Time, sample.Value);
			}
		}
	}
}
