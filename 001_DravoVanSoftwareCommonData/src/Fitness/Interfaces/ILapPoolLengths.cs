using System;
using System.Collections.Generic;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// The pool lengths swum in a lap, in order of their start.
	/// </summary>
	public interface ILapPoolLengths : IEnumerable<IPoolLengthInfo>, INotifyCollectionChanged<IPoolLengthInfo>
	{
		int Count { get; }
		IPoolLengthInfo this[int index] { get; }

		/// <summary>
		/// Adds a length at the end.
		/// </summary>
		IPoolLengthInfo Add(DateTime startTime, TimeSpan duration);

		IPoolLengthInfo Insert(int index, DateTime startTime, TimeSpan duration);
		bool Remove(IPoolLengthInfo length);
		void Clear();
	}
}
