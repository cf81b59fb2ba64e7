using System;
using System.Collections.Generic;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// The athlete's day by day history.
	/// </summary>
	public interface IAthleteInfoEntries
	{
		/// <summary>
		/// Days that have something recorded.
		/// </summary>
		IList<DateTime> EntryDates { get; }

		/// <summary>
		/// The entry of the given day; it exists (empty) even when nothing is recorded.
		/// </summary>
		IAthleteInfoEntry EntryForDate(DateTime date);

		/// <summary>
		/// An entry that reads, for each value, the latest one recorded on or before the date.
		/// </summary>
		IAthleteInfoEntry LastEntryAsOfDate(DateTime date);
	}
}
