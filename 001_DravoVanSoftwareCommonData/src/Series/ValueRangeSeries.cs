using System.Collections;
using System.Collections.Generic;

namespace DravoVanSoftware.Common.Data
{
	/// <inheritdoc cref="IValueRangeSeries{T}"/>
	public class ValueRangeSeries<T> : IValueRangeSeries<T>
	{
		private List<IValueRange<T>> ranges = new List<IValueRange<T>>();
		private static readonly Comparer<T> comparer = Comparer<T>.Default;

		public IValueRange<T> this[int index]
		{
			get { return ranges[index]; }
			set
			{
				ranges.RemoveAt(index);
				Add(value);
			}
		}

		public int Count
		{
			get { return ranges.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// Adds the range in order. A reversed range is turned round first; ranges that overlap or
		/// touch it are replaced by one range covering them all.
		/// </summary>
		public void Add(IValueRange<T> item)
		{
			T lower = item.Lower;
			T upper = item.Upper;
			if (comparer.Compare(lower, upper) > 0)
			{
				T swap = lower;
				lower = upper;
				upper = swap;
			}
			bool changed = comparer.Compare(item.Lower, item.Upper) > 0;
			int index = 0;
			while (index < ranges.Count && comparer.Compare(ranges[index].Upper, lower) < 0)
				index++;
			while (index < ranges.Count && comparer.Compare(ranges[index].Lower, upper) <= 0)
			{
				if (comparer.Compare(ranges[index].Lower, lower) < 0)
					lower = ranges[index].Lower;
				if (comparer.Compare(ranges[index].Upper, upper) > 0)
					upper = ranges[index].Upper;
				ranges.RemoveAt(index);
				changed = true;
			}
			ranges.Insert(index, changed ? new ValueRange<T>(lower, upper) : item);
		}

		/// <summary>
		/// Same as Add: the order of the series is kept, so the index is not used.
		/// </summary>
		public void Insert(int index, IValueRange<T> item)
		{
			Add(item);
		}

		public void RemoveAt(int index)
		{
			ranges.RemoveAt(index);
		}

		public bool Remove(IValueRange<T> item)
		{
			return ranges.Remove(item);
		}

		public int IndexOf(IValueRange<T> item)
		{
			return ranges.IndexOf(item);
		}

		public bool Contains(IValueRange<T> item)
		{
			return ranges.Contains(item);
		}

		public void Clear()
		{
			ranges.Clear();
		}

		public void CopyTo(IValueRange<T>[] array, int arrayIndex)
		{
			ranges.CopyTo(array, arrayIndex);
		}

		public IEnumerator<IValueRange<T>> GetEnumerator()
		{
			return ranges.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
