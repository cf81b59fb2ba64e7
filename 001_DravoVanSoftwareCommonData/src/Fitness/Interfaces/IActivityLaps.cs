using System;
using System.Collections.Generic;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// The laps of an activity, in order of their start.
	/// </summary>
	public interface IActivityLaps : IEnumerable<ILapInfo>, INotifyCollectionChanged<ILapInfo>
	{
		int Count { get; }
		ILapInfo this[int index] { get; }

		/// <summary>
		/// Adds a lap at the end.
		/// </summary>
		ILapInfo Add(DateTime lapStart, TimeSpan duration);

		ILapInfo Insert(int index, DateTime lapStart, TimeSpan duration);
		bool Remove(ILapInfo lap);
		void Clear();
	}
}
