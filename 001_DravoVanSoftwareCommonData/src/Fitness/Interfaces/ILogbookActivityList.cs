using System;
using System.Collections.Generic;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// The activities of a logbook.
	/// </summary>
	public interface ILogbookActivityList : IList<IActivity>, INotifyCollectionChanged<IActivity>
	{
		/// <summary>
		/// Adds a new empty activity that starts at the given time.
		/// </summary>
		IActivity Add(DateTime startTime);

		/// <summary>
		/// Adds a new activity with the data of the given one.
		/// </summary>
		IActivity AddCopy(IActivity activity);
	}
}
