using System;
using System.Collections.Generic;

namespace DravoVanSoftware.Common.Data
{
	/// <summary>
	/// Values ordered by time. Each entry stores whole seconds from StartTime.
	/// </summary>
	public interface ITimeDataSeries<T> : IEnumerable<ITimeValueEntry<T>>
	{
		ITimeValueEntry<T> this[int index] { get; }

		int Count { get; }

		/// <summary>
		/// Time of elapsed second 0. Setting it moves every entry, since entries keep their offsets.
		/// </summary>
		DateTime StartTime { get; set; }

		/// <summary>
		/// Offset of the last entry, 0 when empty.
		/// </summary>
		uint TotalElapsedSeconds { get; }

		/// <summary>
		/// When false, adding at a time that already has an entry replaces that entry's value.
		/// </summary>
		bool AllowMultipleAtSameTime { get; set; }

		/// <summary>
		/// Adds a value in time order; a time before StartTime moves StartTime back.
		/// </summary>
		/// <returns>Index of the entry holding the value.</returns>
		int Add(DateTime time, T value);

		/// <summary>
		/// Inserts at the given index whatever the time order.
		/// </summary>
		void InsertAtPosition(int index, DateTime time, T value);

		void SetValueAt(int index, T value);

		void RemoveAt(int index);

		int IndexOf(ITimeValueEntry<T> entry);

		void Clear();

		DateTime EntryDateTime(ITimeValueEntry<T> entry);

		/// <summary>
		/// Value at the given time, interpolated between the entries around it.
		/// </summary>
		/// <returns>null when the series is empty or the time lies outside it.</returns>
		ITimeValueEntry<T> GetInterpolatedValue(DateTime time);
	}
}
