/*
 * Sorts athlete info entries into dated display groups: by week, by month, or by year with month
 * sub-groups. GroupItems takes a GroupBy value, usually from ParseGroupBy, and passes the work to
 * one of three private builders. Each builder keys its groups by start date in a sorted dictionary
 * and adds each entry to its group's ChildItems. It then walks from the latest period back to the
 * earliest and fills gaps with empty groups. Every non-empty result starts with a non-expandable
 * current group dated today, and each dated group spans its start up to one tick before the next
 * period.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.UI;

namespace DravoVanSoftware.SportTracks.Data
{
	class GroupedAthleteInfoEntries : GroupedItem<IAthleteInfoEntry>
	{
		#region Types

		/// <summary>
		/// None, or any unlisted value, makes GroupItems return null rather than a list.
		/// </summary>
		public enum GroupBy
		{
			None,
			Week,
			Month,
			YearMonth
		}
		
		#endregion

		#region Fields

		/// <summary>
		/// Holds the same start and end passed to the base range, so the year builder can read
		/// StartDate.Month when ordering month sub-groups.
		/// </summary>
		private DateTime startDate;
		private DateTime endDate;
		
		#endregion

		#region Construction

		public GroupedAthleteInfoEntries(
			string groupHierarchy,
			string groupName,
			DateTime startDate,
			DateTime endDate,
			IComparer<IAthleteInfoEntry> comparer) : base(
				groupHierarchy,
				new ValueRange<DateTime>(startDate, endDate),
				groupName,
				comparer)
		{
			this.startDate = startDate;
			this.endDate = endDate;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Expects the first of a month at midnight, which is what the builders pass; the first of
		/// March gives a range ending one tick before the first of April.
		/// </summary>
		public static GroupedAthleteInfoEntries MonthGroup(
			DateTime month,
			IComparer<IAthleteInfoEntry> comparer)
		{
			return new GroupedAthleteInfoEntries(
				MonthName(month),
				MonthName(month),
				month,
				month.AddMonths(1).AddTicks(-1),
				comparer);
		}

		/// <summary>
		/// The end is seven days minus one tick after the start, so adjacent week groups never
		/// share an instant.
		/// </summary>
		public static GroupedAthleteInfoEntries WeekGroup(
			DateTime week,
			IComparer<IAthleteInfoEntry> comparer)
		{
			return new GroupedAthleteInfoEntries(
				WeekName(week),
				WeekName(week),
				week,
				week.AddDays(7).AddTicks(-1),
				comparer);
		}

		public static GroupedAthleteInfoEntries YearGroup(
			DateTime year,
			IComparer<IAthleteInfoEntry> comparer)
		{
			return new GroupedAthleteInfoEntries(
				YearName(year),
				YearName(year),
				year,
				year.AddYears(1).AddTicks(-1),
				comparer);
		}

		/// <summary>
		/// Start and end are both today, and the fixed hierarchy key stays apart from the
		/// date-derived names used by the other groups.
		/// </summary>
		public static GroupedAthleteInfoEntries CurrentGroup(
			IComparer<IAthleteInfoEntry> comparer)
		{
			return new GroupedAthleteInfoEntries(
				"_Current_",
				Properties.Resources.Data_Athlete_Current_Text,
				DateTime.Today, DateTime.Today,
				comparer) { IsExpandable = false };
		}
		
		public DateTime StartDate { get { return startDate; } }
		public DateTime EndDate { get { return endDate; } }

		/// <summary>
		/// A null or unknown name makes Enum.Parse throw, which yields None. A numeric string such
		/// as "7" parses to an unnamed value, and GroupItems then treats it like None.
		/// </summary>
		public static GroupBy ParseGroupBy(string groupBy)
		{
			try
			{
				return (GroupBy) Enum.Parse(typeof (GroupBy), groupBy);
			}
			catch
			{
				return GroupBy.None;
			}
		}

		/// <summary>
		/// Always asks the builders to include empty groups. An empty entry list gives an empty
		/// list with no current group.
		/// </summary>
		public static IList<GroupedItem<IAthleteInfoEntry>> GroupItems(
			IList<IAthleteInfoEntry> entries,
			GroupBy groupBy,
			IComparer<IAthleteInfoEntry> comparer)
		{
			switch (groupBy)
			{
				case GroupBy.Week:
					return GroupByWeek(entries, true, comparer);
				case GroupBy.Month:
					return GroupByMonth(entries, true, comparer);
				case GroupBy.YearMonth:
					return GroupByYearMonth(entries, true, comparer);
				default:
					return null;
			}
		}
		
		#endregion

		#region Private methods

		private static IList<GroupedItem<IAthleteInfoEntry>> GroupByWeek(
			IList<IAthleteInfoEntry> entries,
			bool bIncludeEmptyGroups,
			IComparer<IAthleteInfoEntry> comparer)
		{
			if (entries.Count == 0)
			{
				return new List<GroupedItem<IAthleteInfoEntry>>();
			}

			IDictionary<DateTime, GroupedAthleteInfoEntries> weekGroups = new SortedDictionary<DateTime, GroupedAthleteInfoEntries>();
			DateTime minDate = DateTime.MaxValue, maxDate = DateTime.MinValue;
			foreach (IAthleteInfoEntry entry in entries)
			{
				// Drops the time of day so that all entries on one day map to the same midnight
				// before being moved back to the week start.
				DateTime date = new DateTime(entry.Date.Year, entry.Date.Month, entry.Date.Day);
				// Treats StartOfWeek's integer on the DayOfWeek scale, where Sunday is 0. With a
				// Monday start, a Wednesday gives -2 and moves back two days; a Sunday gives 1,
				// which becomes -6 and moves back to the previous Monday.
				int nDelta = ((int) Application.Instance.SystemPreferences.StartOfWeek) - (int) date.DayOfWeek;
				if (nDelta > 0) nDelta -= 7;
				date = date.AddDays(nDelta);
				if (!weekGroups.ContainsKey(date))
				{
					weekGroups.Add(date, WeekGroup(date, comparer));
				}
				weekGroups[date].ChildItems.Add(entry, entry);
				if (date < minDate)
				{
					minDate = date;
				}
				if (date > maxDate)
				{
					maxDate = date;
				}
			}
			IList<GroupedItem<IAthleteInfoEntry>> rOut = new List<GroupedItem<IAthleteInfoEntry>>();
			rOut.Add(CurrentGroup(comparer));
			// All keys are week starts on the same weekday, so stepping back seven days from
			// maxDate lands on each of them. Weeks in between with no entries become empty groups.
			for (DateTime date = maxDate; date >= minDate; date = date.AddDays(-7))
			{
				if (weekGroups.ContainsKey(date))
				{
					rOut.Add(weekGroups[date]);
				}
				else if (bIncludeEmptyGroups)
				{
					rOut.Add(WeekGroup(date, comparer));
				}
			}
			return rOut;			
		}

		private static IList<GroupedItem<IAthleteInfoEntry>> GroupByMonth(
			IList<IAthleteInfoEntry> entries,
			bool bIncludeEmptyGroups,
			IComparer<IAthleteInfoEntry> comparer)
		{
			if (entries.Count == 0)
			{
				return new List<GroupedItem<IAthleteInfoEntry>>();
			}

			IDictionary<DateTime, GroupedAthleteInfoEntries> monthGroups = new SortedDictionary<DateTime, GroupedAthleteInfoEntries>();
			DateTime minDate = DateTime.MaxValue, maxDate = DateTime.MinValue;

			foreach (IAthleteInfoEntry entry in entries)
			{
				// Keys every entry to the first of its month at midnight.
				DateTime date = new DateTime(entry.Date.Year, entry.Date.Month, 1);
				if (!monthGroups.ContainsKey(date))
				{
					monthGroups.Add(date, MonthGroup(date, comparer));
				}
				monthGroups[date].ChildItems.Add(entry, entry);
				if (date < minDate)
				{
					minDate = date;
				}
				if (date > maxDate)
				{
					maxDate = date;
				}
			}
			IList<GroupedItem<IAthleteInfoEntry>> rOut = new List<GroupedItem<IAthleteInfoEntry>>();
			rOut.Add(CurrentGroup(comparer));
			// Stepping back a month from day 1 stays on day 1, so the walk meets every dictionary
			// key.
			for (DateTime date = maxDate; date >= minDate; date = date.AddMonths(-1))
			{
				if (monthGroups.ContainsKey(date))
				{
					rOut.Add(monthGroups[date]);
				}
				else if (bIncludeEmptyGroups)
				{
					rOut.Add(MonthGroup(date, comparer));
				}
			}
			return rOut;
		}

		/// <summary>
		/// Group items as YearMonth groups.  Assumes a list of entries ordered by date.
		/// </summary>
		private static IList<GroupedItem<IAthleteInfoEntry>> GroupByYearMonth(
			IList<IAthleteInfoEntry> entries,
			bool bIncludeEmptyGroups,
			IComparer<IAthleteInfoEntry> comparer)
		{
			if (entries.Count == 0)
			{
				return new List<GroupedItem<IAthleteInfoEntry>>();
			}
			IDictionary<DateTime, GroupedAthleteInfoEntries> yearGroups = new SortedDictionary<DateTime, GroupedAthleteInfoEntries>();
			DateTime minDate = DateTime.MaxValue, maxDate = DateTime.MinValue;

			// This first pass finds the earliest and latest entry timestamps, time of day
			// included. They only limit which months get pre-filled in the year groups.
			foreach (IAthleteInfoEntry entry in entries)
			{
				if (entry.Date < minDate)
				{
					minDate = entry.Date;
				}
				if (entry.Date > maxDate)
				{
					maxDate = entry.Date;
				}
			}

			DateTime minYear = DateTime.MaxValue, maxYear = DateTime.MinValue;
			foreach (IAthleteInfoEntry entry in entries)
			{
				DateTime yearDate = new DateTime(entry.Date.Year, 1, 1);
				DateTime monthDate = new DateTime(entry.Date.Year, entry.Date.Month, 1);
				if (!yearGroups.ContainsKey(yearDate))
				{
					GroupedAthleteInfoEntries yearGroup = YearGroup(yearDate, comparer);

					// Fill in all the months
					if (bIncludeEmptyGroups)
					{
						// Builds months from December down to January, so ChildSubGroups starts in
						// descending order. A month is kept only if it overlaps the entry span: it
						// must start before maxDate and end after minDate. Entries from mid-March
						// to mid-May keep March, April and May.
						for (int i = 12; i >= 1; i--)
						{
							DateTime theMonth = new DateTime(yearDate.Year, i, 1);
							if (theMonth < maxDate && theMonth.AddMonths(1) > minDate)
							{
								yearGroup.ChildSubGroups.Add(MonthGroup(theMonth, comparer));
							}
						}
					}
					yearGroups.Add(yearDate, yearGroup);
					
				}
				GroupedAthleteInfoEntries ag = yearGroups[yearDate];
				GroupedAthleteInfoEntries found = null;
				int nMonthPosition = 0;
				// Walks the descending sub-groups and stops at the matching month. At the first
				// smaller month, it inserts a new group before that month. If no month is smaller,
				// the new group is appended after the loop. With [May, March] and an April entry,
				// the new group goes in at position 1, giving [May, April, March].
				foreach (GroupedAthleteInfoEntries subGroup in ag.ChildSubGroups)
				{
					// Because data is sorted, the months should also start out sorted
					if (subGroup.StartDate.Month == monthDate.Month)
					{
						found = subGroup;
						break;
					}
					else if (subGroup.StartDate.Month < monthDate.Month)
					{
						found = MonthGroup(monthDate, comparer);
						ag.ChildSubGroups.Insert(nMonthPosition, found);
						break;
					}
					nMonthPosition++;
				}
				if (found == null)
				{
					found = MonthGroup(monthDate, comparer);
					ag.ChildSubGroups.Add(found);
				}
				found.ChildItems.Add(entry, entry);
				// Tracks first-of-year keys for the year walk below.
				if (yearDate < minYear)
				{
					minYear = yearDate;
				}
				if (yearDate > maxYear )
				{
					maxYear= yearDate;
				}
			}
			IList<GroupedItem<IAthleteInfoEntry>> rOut = new List<GroupedItem<IAthleteInfoEntry>>();
			rOut.Add(CurrentGroup(comparer));
			// A year missing between minYear and maxYear lies wholly inside the entry span, so all
			// twelve of its months pass the overlap test and it shows as a full empty year.
			for (DateTime date = maxYear; date >= minYear; date = date.AddYears(-1))
			{
				if (yearGroups.ContainsKey(date))
				{
					rOut.Add(yearGroups[date]);
				}
				else if (bIncludeEmptyGroups)
				{
					GroupedAthleteInfoEntries yearGroup = YearGroup(date, comparer);
					for (int i = 12; i >= 1; i--)
					{
						DateTime theMonth = new DateTime(date.Year, i, 1);
						if (theMonth < maxDate && theMonth.AddMonths(1) > minDate)
						{
							yearGroup.ChildSubGroups.Add(MonthGroup(theMonth, comparer));
						}
					}
					rOut.Add(yearGroup);
				}
			}
			return rOut;
		}

		/// <summary>
		/// Group key for grouping by Week
		/// </summary>
		private static string WeekName(DateTime date)
		{
			// Uses the current culture's short date format, and the text serves as both the
			// hierarchy key and the display name.
			return date.ToShortDateString();
		}

		/// <summary>
		/// Group key for grouping by Month
		/// </summary>
		private static string MonthName(DateTime date)
		{
			// Gives the abbreviated month name and four-digit year in the current culture, used as
			// both key and name.
			return date.ToString("MMM yyyy");
		}

		/// <summary>
		/// Group key for grouping by Year
		/// </summary>
		private static string YearName(DateTime date)
		{
			// Gives only the four-digit year, which is unique per year group.
			return date.ToString("yyyy");
		}
		#endregion
	}
}
