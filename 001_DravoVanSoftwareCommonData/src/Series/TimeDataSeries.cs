using System;
using System.Collections;
using System.Collections.Generic;

namespace DravoVanSoftware.Common.Data
{
	/// <inheritdoc cref="ITimeDataSeries{T}"/>
	public class TimeDataSeries<T> : ITimeDataSeries<T>
	{
		private List<ITimeValueEntry<T>> entries = new List<ITimeValueEntry<T>>();
		private DateTime startTime = DateTime.MinValue;
		private bool allowMultipleAtSameTime;

		/// <summary>
		/// True for a null or empty series.
		/// </summary>
		public static bool IsEmpty(ITimeDataSeries<T> series)
		{
			return series == null || series.Count == 0;
		}

		public ITimeValueEntry<T> this[int index]
		{
			get { return entries[index]; }
		}

		public int Count
		{
			get { return entries.Count; }
		}

		public DateTime StartTime
		{
			get { return startTime; }
			set { startTime = value; }
		}

		public uint TotalElapsedSeconds
		{
			get { return entries.Count == 0 ? 0 : entries[entries.Count - 1].ElapsedSeconds; }
		}

		public bool AllowMultipleAtSameTime
		{
			get { return allowMultipleAtSameTime; }
			set { allowMultipleAtSameTime = value; }
		}

		public int Add(DateTime time, T value)
		{
			uint seconds = OffsetOf(time);
			// After the last entry with the same or an earlier offset, so equal times keep their
			// insertion order.
			int index = entries.Count;
			while (index > 0 && entries[index - 1].ElapsedSeconds > seconds)
				index--;
			if (!allowMultipleAtSameTime && index > 0 && entries[index - 1].ElapsedSeconds == seconds)
			{
				entries[index - 1] = new TimeValueEntry<T>(seconds, value);
				return index - 1;
			}
			entries.Insert(index, new TimeValueEntry<T>(seconds, value));
			return index;
		}

		public void InsertAtPosition(int index, DateTime time, T value)
		{
			entries.Insert(index, new TimeValueEntry<T>(OffsetOf(time), value));
		}

		public void SetValueAt(int index, T value)
		{
			entries[index] = new TimeValueEntry<T>(entries[index].ElapsedSeconds, value);
		}

		/// <summary>
		/// Removing the first entry moves StartTime to the new first entry.
		/// </summary>
		public void RemoveAt(int index)
		{
			entries.RemoveAt(index);
			uint shift = index == 0 && entries.Count > 0 ? entries[0].ElapsedSeconds : 0;
			for (int i = 0; shift > 0 && i < entries.Count; i++)
				entries[i] = new TimeValueEntry<T>(entries[i].ElapsedSeconds - shift, entries[i].Value);
			startTime = startTime.AddSeconds(shift);
		}

		public int IndexOf(ITimeValueEntry<T> entry)
		{
			return entries.IndexOf(entry);
		}

		public void Clear()
		{
			entries.Clear();
		}

		public DateTime EntryDateTime(ITimeValueEntry<T> entry)
		{
			return startTime.AddSeconds(entry.ElapsedSeconds);
		}

		public ITimeValueEntry<T> GetInterpolatedValue(DateTime time)
		{
			if (entries.Count == 0)
				return null;
			double seconds = (time - startTime).TotalSeconds;
			if (seconds < entries[0].ElapsedSeconds || seconds > entries[entries.Count - 1].ElapsedSeconds)
				return null;
			// Last entry at or before the time (binary search on the sorted offsets).
			int low = 0, high = entries.Count - 1;
			while (low < high)
			{
				int mid = (low + high + 1) / 2;
				if (entries[mid].ElapsedSeconds <= seconds)
					low = mid;
				else
					high = mid - 1;
			}
			ITimeValueEntry<T> before = entries[low];
			if (before.ElapsedSeconds == seconds || low == entries.Count - 1)
				return before;
			ITimeValueEntry<T> after = entries[low + 1];
			double fraction = (seconds - before.ElapsedSeconds) / (after.ElapsedSeconds - before.ElapsedSeconds);
			return new TimeValueEntry<T>((uint)seconds, Interpolate(before.Value, after.Value, fraction));
		}

		/// <summary>
		/// Value between two neighbouring entries. This series has no arithmetic on T, so it holds
		/// the earlier value; numeric and GPS series interpolate.
		/// </summary>
		protected virtual T Interpolate(T from, T to, double fraction)
		{
			return from;
		}

		public IEnumerator<ITimeValueEntry<T>> GetEnumerator()
		{
			return entries.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Whole seconds from StartTime. The first entry of an empty series sets StartTime, and
		/// an earlier time moves StartTime back and shifts every entry by the difference.
		/// </summary>
		private uint OffsetOf(DateTime time)
		{
			if (entries.Count == 0)
				startTime = time;
			if (time < startTime)
			{
				uint shift = (uint)Math.Ceiling((startTime - time).TotalSeconds);
				for (int i = 0; i < entries.Count; i++)
					entries[i] = new TimeValueEntry<T>(entries[i].ElapsedSeconds + shift, entries[i].Value);
				startTime = startTime.AddSeconds(-shift);
			}
			return (uint)(time - startTime).TotalSeconds;
		}
	}
}
