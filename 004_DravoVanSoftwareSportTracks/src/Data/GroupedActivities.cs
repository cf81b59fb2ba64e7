/*
 * Groups activities for a grouped list and computes summary figures for each group. GroupItems can
 * first narrow the input with a category or custom filter. It then either hands the activities to
 * the base class's parts-field grouping, keyed by a path from ActivityFieldValueProvider, or sorts
 * them into up to seven total-time or total-distance buckets. For the calendar groupings it then
 * inserts empty groups so the sequence has no gaps. The nested key classes give each group its
 * sort order through CompareTo and, for dated groups, a Lower/Upper date span. Instance properties
 * aggregate over AllContainedItems using per-activity figures from ActivityInfoCache, and
 * CreateTotalsRow builds one flat row that IsTotalsRow recognises by its hierarchy string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Chart;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Comparer;

namespace DravoVanSoftware.SportTracks.Data
{	
	internal class GroupedActivities : GroupedItem<IActivity>	
	{		
		/// <summary>
		/// Selects one float from an activity's cached info, so Average, Maximum and Sum can share
		/// one loop and differ only in the value they read.
		/// </summary>
		private delegate float GetFloatValDelegate(ActivityInfo info);

		// the total row is special, it's hierarchy is not divided by :
		private static string TotalRowHierarchy = "Total\0";

		/// <summary>
		/// Category filter used by the category overloads: an activity passes when no category is
		/// set, when its category is the filter category, or when its category lies below the
		/// filter category.
		/// </summary>
		protected class GroupedActivitiesItemFilter : IItemFilter<IActivity>
		{
			private IActivityCategory category;
			
			public GroupedActivitiesItemFilter(IActivityCategory category)
			{
				this.category = category;
			}

			public bool Matches(IActivity item)
			{
				// A null category accepts every activity, but the overloads below never build a
				// filter for a null category; they pass a null filter instead.
				return (category == null) || (item.Category == category) || ActivityCategory.IsDecendant(category, item.Category);
			}
		}
		
		/// <summary>
		/// Passed to the base grouping so every group it creates is a GroupedActivities, which
		/// carries the aggregate properties below.
		/// </summary>
		protected class GroupedActivitiesItemFactory : GroupItemFactory<IActivity>
		{
			public GroupedItem<IActivity> CreateGroupedItem(string groupHierarchy, object groupItem, string groupName, IComparer<IActivity> comparer)
			{
				return new GroupedActivities(groupHierarchy, groupItem, groupName, comparer);
			}
		}
				
		/// <summary>
		/// Maps an activity to an array of group keys for the chosen GroupBy. The array is a path,
		/// outermost level first: YearMonth yields a year then a month, and the hierarchy modes
		/// yield a root-first chain, which is the shape GroupByYearMonth later relies on.
		/// </summary>
		protected class ActivityFieldValueProvider : ItemFieldValueProvider<IActivity>
		{
			private GroupBy groupBy;
			
			public ActivityFieldValueProvider(GroupBy groupBy)
			{
				this.groupBy = groupBy;
			}

			public object[] GetValue(IActivity item)
			{
				switch (groupBy)
				{
					case GroupBy.TimeOfDay:
						// Each key object supplies its label through ToString and its ordering
						// through CompareTo, defined in the nested classes further down.
						return new object[] { new TimeOfDayGroup(Activity.TimeOfDay(item)) };
					case GroupBy.DayOfWeek:
						// The weekday is taken from the activity's local start time, not the raw
						// StartTime, so an activity near midnight falls on the day the user saw.
						return new object[] { new DayOfWeekGroup(Activity.LocalTime(item, item.StartTime).DayOfWeek) };
					case GroupBy.Day:
						return new object[] { new DayGroup(Activity.LocalTime(item, item.StartTime).Date) };
					case GroupBy.Week:
						return new object[] { new WeekGroup(Activity.LocalTime(item, item.StartTime)) };
					case GroupBy.Month:
						return new object[] { new MonthGroup(Activity.LocalTime(item, item.StartTime)) };					
                    case GroupBy.YearMonth:
                        // Both keys are built from the same local start time, so the month always
                        // belongs to the year above it.
                        return new object[] { new YearGroup(Activity.LocalTime(item, item.StartTime)), new MonthGroup(Activity.LocalTime(item, item.StartTime)) };
					case GroupBy.LocationList:
						return new object[] { DravoVanSoftware.SportTracks.Data.Location.LocationText(item.Location.Trim()) };
					case GroupBy.LocationHierarchy:
						Location loc = DravoVanSoftware.SportTracks.Data.Location.Parse(item.Location.Trim());
						List<Location> locPath = new List<Location>();
						// Walks from the activity's location up through its parents and inserts
						// each one at the front, so the result runs root first; for a chain whose
						// root is A and whose leaf is C under B, the path is [A, B, C].
						for (;loc != null; loc = loc.Parent)
						{
							locPath.Insert(0, loc);
						}
						// When Parse yields no location, a single empty-named Location is used so
						// that the activity still lands in a group.
						if (locPath.Count == 0)
						{
							locPath.Add(new Location(null, ""));
						}
						Location[] locPathArr = new Location[locPath.Count];
						locPath.CopyTo(locPathArr);
						return locPathArr;
					case GroupBy.CategoryList:
						return new object[] { DravoVanSoftware.SportTracks.Data.ActivityCategory.FullCategoryPath(item.Category) };
					case GroupBy.CategoryHierarchy:
						ArrayList hierCatPath = new ArrayList();
						// Same root-first walk over categories. There is no empty fallback here,
						// so a null category produces an empty key path.
						for (IActivityCategory cat = item.Category; cat != null; cat = cat.Parent)
						{
							hierCatPath.Insert(0, cat);
						}
						object[] hierCatPathArr = new object[hierCatPath.Count];
						hierCatPath.CopyTo(hierCatPathArr);
						return hierCatPathArr;
					case GroupBy.Name:
						return new object[] { item.Name };
				}

				// None, TotalTime and TotalDistance reach this point; they get one shared empty
				// key. GroupItems sends the last two down their own bucket paths, so for those two
				// this key is not used.
				return new object[] { "" };
			}
		}

		public GroupedActivities(string groupHierarchy, object groupItem, string groupName, IComparer<IActivity> comparer)
			: base(groupHierarchy, groupItem, groupName, comparer)
		{
		}

		/// <summary>
		/// Category overload: a null category becomes a null filter, which the main overload treats
		/// as accepting every activity.
		/// </summary>
		public static GroupedActivities CreateTotalsRow(IActivityCategory categoryFilter, IEnumerable<IActivity> activities)
		{
			return CreateTotalsRow(
				categoryFilter == null ? null : new GroupedActivitiesItemFilter(categoryFilter),
				activities);
		}

		/// <summary>
		/// Totals rows are recognised only by their hierarchy string, which ordinary groups are not
		/// given by the grouping code in this class.
		/// </summary>
		public static bool IsTotalsRow(object element)
		{
			return element is GroupedActivities && ((GroupedActivities)element).GroupHierarchy == TotalRowHierarchy;
		}

		/// <summary>
		/// Builds one flat row whose children are every matching activity. Activities already
		/// present as keys are skipped, so an activity listed twice in the input is counted once.
		/// </summary>
		public static GroupedActivities CreateTotalsRow(IItemFilter<IActivity> activityFilter, IEnumerable<IActivity> activities)
		{
			TotalGroup totalGroup = new TotalGroup(activityFilter);
			GroupedActivities totals = new GroupedActivities(TotalRowHierarchy, totalGroup, "", ActivityComparer.Default());
			// Marked not expandable so the totals row is shown as a single line without children
			// to open.
			totals.IsExpandable = false;
			totals.GroupNameResourceId = "Common_Label_Total";
			foreach (IActivity activity in activities)
			{
				if (!totals.ChildItems.ContainsKey(activity))
				{
					if (activityFilter == null || activityFilter.Matches(activity))
					{
						totals.ChildItems.Add(activity, activity);
					}
				}
			}
			// Must run after the children are added, because TotalGroup derives its date span from
			// the row's contents.
			totalGroup.Activities = totals.AllContainedItems;
			return totals;
		}

		/// <summary>
		/// Group key for a totals row. Two keys are equal when they hold the same filter object, or
		/// when both have no filter, so a rebuilt totals row for the same filter matches the
		/// previous one.
		/// </summary>
		public class TotalGroup : IValueRange<DateTime>
		{
			private IItemFilter<IActivity> activityFilter;
			private object identity;
			private DateTime lower = DateTime.MinValue;
			private DateTime upper = DateTime.MaxValue;

			public TotalGroup(IItemFilter<IActivity> activityFilter)
			{
				this.activityFilter = activityFilter;
				// A null filter is replaced by a fixed string so that Equals and GetHashCode
				// always have a non-null identity, and all unfiltered totals compare equal.
				identity = activityFilter;
				if (identity == null)
				{
					identity = "NULLFILTER";
				}
			}

			public override string ToString()
			{
				return CommonResources.Text.LabelTotal;
			}

			public override bool Equals(object obj)
			{
				return obj is TotalGroup && identity.Equals(((TotalGroup)obj).identity);
			}
			
			public override int GetHashCode()
			{
				return identity.GetHashCode();
			}

			#region IValueRange<DateTime> Members

			public DateTime Lower
			{
				get { return lower; }
			}

			public DateTime Upper
			{
				get { return upper; }
			}

			/// <summary>
			/// Write-only. An empty list leaves the widest possible span. Otherwise the bounds
			/// start inverted and close in on the earliest and latest local start times; for
			/// example, starts of 5 March and 2 January give Lower 2 January and Upper 5 March.
			/// Upper is the last start time, not the end of that activity.
			/// </summary>
			public IList<IActivity> Activities
			{
				set
				{
					if (value.Count == 0)
					{
						lower = DateTime.MinValue;
						upper = DateTime.MaxValue;
					}
					else
					{
						lower = DateTime.MaxValue;
						upper = DateTime.MinValue;
						foreach (IActivity activity in value)
						{
							DateTime time = Activity.LocalTime(activity, activity.StartTime);
							if (time < lower) lower = time;
							if (time > upper) upper = time;
						}
					}
				}
			}
			#endregion
		}

		/// <summary>
		/// Key for the TimeOfDay grouping; its label and ordering both come from the wrapped
		/// time-of-day value.
		/// </summary>
		public class TimeOfDayGroup : IComparable
		{
			private Time.TimeOfDay tod;

			public TimeOfDayGroup(Time.TimeOfDay tod)
			{
				this.tod = tod;
			}

			public override string ToString()
			{
				return DravoVanSoftware.Common.Data.Measurement.Time.ToString(tod);
			}

			#region IComparable Members

			public int CompareTo(object o)
			{
				// The cast throws if the other key is not a TimeOfDayGroup, so keys of different
				// kinds must not be mixed in one sort.
				return tod.CompareTo(((TimeOfDayGroup)o).tod);
			}

			#endregion
		}

		/// <summary>
		/// Key for weekday grouping, labelled with the current culture's day name and ordered from
		/// the configured start of week.
		/// </summary>
		public class DayOfWeekGroup : IComparable
		{
			private DayOfWeek dow;

			public DayOfWeekGroup(DayOfWeek dow)
			{
				this.dow = dow;
			}

			public override string ToString()
			{
				// DayNames is indexed by the DayOfWeek value, with Sunday at 0.
				return System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.DayNames[(int)dow];
			}

			#region IComparable Members
			
			public int CompareTo(object o)
			{
                // Shifts each day so the configured first day becomes 0 and wraps negatives by
                // adding 7. With Monday as the start, Sunday gives 0 − 1 = −1, which becomes 6, so
                // Sunday sorts last and Monday first.
                int i1 = (int)dow - (int)Application.Instance.SystemPreferences.StartOfWeek;
                if (i1 < 0) i1 += 7;
                int i2 = (int)((DayOfWeekGroup)o).dow - (int)Application.Instance.SystemPreferences.StartOfWeek;
                if (i2 < 0) i2 += 7;
                return i1.CompareTo(i2);
            }

			#endregion
		}

		/// <summary>
		/// Key for one calendar day. Lower and Upper both return the stored date, which is a
		/// midnight value because the provider passes .Date.
		/// </summary>
		public class DayGroup : IComparable, IValueRange<DateTime>
		{
			private DateTime date;

			public DayGroup(DateTime date)
			{
				this.date = date;
			}
			
			public override string ToString()
			{
				return date.ToShortDateString();
			}

			#region IComparable Members

			public int CompareTo(object o)
			{
				return date.CompareTo(((DayGroup)o).date);
			}
			
			public DateTime Date
			{
				get { return date; }
			}
			
			#endregion

			#region IValueRange<DateTime> Members

			public DateTime Lower
			{
				get { return date; }
			}

			public DateTime Upper
			{
				get { return date; }
			}

			#endregion
		}

		/// <summary>
		/// Key for one week, stored as the first day of the week that contains the given date. All
		/// dates in the same week therefore map to equal keys.
		/// </summary>
		public class WeekGroup : IComparable, IValueRange<DateTime>
		{
			private DateTime week;

			public WeekGroup(DateTime date)
			{
				week = DateToWeek(date);
			}

			public override string ToString()
			{
				return week.ToShortDateString();
			}

			#region IComparable Members

			public int CompareTo(object o)
			{
				return week.CompareTo(((WeekGroup)o).week);
			}

			public DateTime Date
			{
				get { return week; }
			}

			#endregion

			#region IValueRange<DateTime> Members

			public DateTime Lower
			{
				get { return week; }
			}

			public DateTime Upper
			{
				// The span ends one tick before the next week starts, so consecutive weeks do not
				// overlap.
				get { return week.AddDays(7).AddTicks(-1); }
			}

			#endregion

			/// <summary>
			/// Drops the time of day, then steps back 0–6 days to the configured start of week. A
			/// positive offset would move forward, so 7 is subtracted. With Monday (1) as the
			/// start, Sunday (0) gives +1, then −6, landing on the previous Monday; Wednesday (3)
			/// gives −2.
			/// </summary>
			private DateTime DateToWeek(DateTime date)
			{
				DateTime wdate = new DateTime(date.Year, date.Month, date.Day);
				int startOffset = (int)Application.Instance.SystemPreferences.StartOfWeek - (int)wdate.DayOfWeek;
				if (startOffset > 0) startOffset -= 7;
				wdate = wdate.AddDays(startOffset);
				return wdate;
			}
		}

		/// <summary>
		/// Key for a calendar month, stored as the first day of that month and labelled with an
		/// abbreviated month name and year in the current culture.
		/// </summary>
		public class MonthGroup : IComparable, IValueRange<DateTime>
		{
			private DateTime month;

			public MonthGroup(DateTime date)
			{
				month = DateToMonth(date);
			}

			public override string ToString()
			{
				return month.ToString("MMM yyyy");
			}

			#region IComparable Members

			public int CompareTo(object o)
			{
				return month.CompareTo(((MonthGroup)o).month);
			}

			public int Year
			{
				get { return month.Year; }
			}

			public int Month
			{
				get { return month.Month; }
			}

			#endregion

			#region IValueRange<DateTime> Members

			public DateTime Lower
			{
				get { return month; }
			}

			public DateTime Upper
			{
				// Covers the whole month, ending one tick before the first day of the next month.
				get { return month.AddMonths(1).AddTicks(-1); }
			}

			#endregion

			private DateTime DateToMonth(DateTime date)
			{
				return new DateTime(date.Year, date.Month, 1);
			}
		}

		/// <summary>
		/// Key for a calendar year, stored as 1 January of that year.
		/// </summary>
		public class YearGroup : IComparable, IValueRange<DateTime>
		{
			private DateTime year;

			public YearGroup(DateTime date)
			{
				year = DateToYear(date);
			}

			public override string ToString()
			{
				return year.ToString("yyyy");
			}

            #region IComparable Members

            public int CompareTo(object o)
            {
                return year.CompareTo(((YearGroup)o).year);
            }

            public int Year
            {
                get { return year.Year; }
            }

            #endregion

            #region IValueRange<DateTime> Members

            public DateTime Lower
            {
                get { return year; }
            }

            public DateTime Upper
            {
                // Adding 12 months reaches 1 January of the next year; one tick earlier is the
                // last instant of this year.
                get { return year.AddMonths(12).AddTicks(-1); }
            }

            #endregion

            private DateTime DateToYear(DateTime date)
            {
                return new DateTime(date.Year, 1, 1);
            }
        }

		/// <summary>
		/// Returns the single name shared by the group's activities, ignoring empty names. For the
		/// names "", "Run", "Run" it gives "Run"; for "Run" and "Ride" it returns the localized
		/// multiple label in parentheses as soon as the conflict is seen. It gives an empty string
		/// when no activity has a name.
		/// </summary>
		public string Name
		{
			get
			{
				string name = "";
				foreach (IActivity activity in AllContainedItems)
				{
					if ((name.Length > 0) && (activity.Name.Length > 0) && (activity.Name != name))
					{
						return String.Format("({0})", DravoVanSoftware.Common.Visuals.CommonResources.Text.LabelMultiple);
					}
					else if (activity.Name.Length > 0)
					{
						name = activity.Name;
					}
				}
				return name;
			}
		}

		/// <summary>
		/// Same rule as Name, applied to the raw location text: empty locations are ignored, and
		/// two different non-empty values produce the parenthesised multiple label.
		/// </summary>
		public string Location
		{
			get
			{
				string location = "";
				foreach (IActivity activity in AllContainedItems)
				{
					if ((location.Length > 0) && (activity.Location.Length > 0) && (activity.Location != location))
					{
						return String.Format("({0})", DravoVanSoftware.Common.Visuals.CommonResources.Text.LabelMultiple);
					}
					else if (activity.Location.Length > 0)
					{
						location = activity.Location;
					}
				}
				return location;
			}
		}

		/// <summary>
		/// Sum of each activity's cached distance; an empty group gives 0.
		/// </summary>
		public double DistanceMeters
		{
			get
			{
				double distanceMeters = 0.0;
				foreach (IActivity activity in AllContainedItems)
				{
					ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
					distanceMeters += info.DistanceMeters;
				}
				return distanceMeters;
			}
		}

        /// <summary>
        /// Activities with zero distance are skipped, so one missing distance does not make the
        /// shortest 0. The result is NaN when the group is empty or every distance is zero.
        /// </summary>
        public double ShortestDistanceMeters
        {
            get
            {
                double shortestDistanceMeters = double.MaxValue;
                foreach (IActivity activity in AllContainedItems)
                {
                    ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                    double distanceMeters = info.DistanceMeters;
                    if (distanceMeters != 0)
                    {
                        shortestDistanceMeters = Math.Min(shortestDistanceMeters, distanceMeters);
                    }
                }
                if (shortestDistanceMeters == double.MaxValue) shortestDistanceMeters = double.NaN;
                return shortestDistanceMeters;
            }
        }

        public double LongestDistanceMeters
        {
            get
            {
                // Unlike the shortest, zero distances are included here, so the result is NaN only
                // for an empty group.
                double longestDistanceMeters = double.MinValue;
                foreach (IActivity activity in AllContainedItems)
                {
                    ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                    longestDistanceMeters = Math.Max(longestDistanceMeters, info.DistanceMeters);
                }
                if (longestDistanceMeters == double.MinValue) longestDistanceMeters = double.NaN;
                return longestDistanceMeters;
            }
        }

        /// <summary>
        /// Sum of the cached time of each activity.
        /// </summary>
        public TimeSpan Time
		{
			get
			{
				TimeSpan time = TimeSpan.Zero;
				foreach (IActivity activity in AllContainedItems)
				{
					ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
					time += info.Time;
				}
				return time;
			}
		}

		/// <summary>
		/// Sum of the cached stopped time of each activity.
		/// </summary>
		public TimeSpan StoppedTime
		{
			get
			{
				TimeSpan stoppedTime = TimeSpan.Zero;
				foreach (IActivity activity in AllContainedItems)
				{
					ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
					stoppedTime += info.StoppedTime;
				}
				return stoppedTime;
			}
		}
		
		/// <summary>
		/// Reads calories straight from each activity rather than from the info cache.
		/// </summary>
		public float TotalCalories
		{
			get
			{
				float totalCalories = 0;
				foreach (IActivity activity in AllContainedItems)
				{
					totalCalories += activity.TotalCalories;
				}
				return totalCalories;
			}
		}
		/// <summary>
		/// Time-weighted mean intensity over activities whose intensity is set and non-zero,
		/// rounded to an integer; 0 when nothing qualifies. For example, 4 over 1800 s and 7 over
		/// 600 s give (7200 + 4200) / 2400 = 4.75, which rounds to 5. Math.Round sends exact halves
		/// to the even neighbour, so 4.5 gives 4.
		/// </summary>
		public int AverageIntensity
		{
			get
			{
				double total = 0;
				double totalTime = 0;
				foreach (IActivity activity in AllContainedItems)
				{
					ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
					float intensity = activity.Intensity;
					
					if (!float.IsNaN(intensity) && intensity!=0.0)
					{
						total += (intensity*info.Time.TotalSeconds);
						totalTime += info.Time.TotalSeconds;
					}
				}
				if (totalTime>0)
					return (int)Math.Round(total/totalTime,0);
				else 
					return 0;
			}
		}

		/// <summary>
		/// Same single-or-multiple rule as Name, applied to each activity's category name.
		/// </summary>
		public string CategoryName
		{
			get
			{
				string category = "";
				foreach (IActivity activity in AllContainedItems)
				{
					string act_category =  ActivityCategory.CategoryName(activity.Category);
					if ((category.Length > 0) && (act_category.Length > 0) && (act_category != category))
					{
						return String.Format("({0})", DravoVanSoftware.Common.Visuals.CommonResources.Text.LabelMultiple);
					}
					else if (act_category.Length > 0)
					{
						category = act_category;
					}
				}
				return category;
			}
		}
		/// <summary>
		/// Same rule again, but compares full category paths, so two categories with equal names
		/// under different parents count as different.
		/// </summary>
		public string CategoryPath
		{
			get
			{
				string category = "";
				foreach (IActivity activity in AllContainedItems)
				{
					string act_category =  ActivityCategory.CategoryPath(activity.Category);
					if ((category.Length > 0) && (act_category.Length > 0) && (act_category != category))
					{
						return String.Format("({0})", DravoVanSoftware.Common.Visuals.CommonResources.Text.LabelMultiple);
					}
					else if (act_category.Length > 0)
					{
						category = act_category;
					}
				}
				return category;
			}
		}

		/// <summary>
		/// Totals ascent and descent for the given zone category across the group, then formats
		/// both in the requested elevation units through ClimbZone.
		/// </summary>
		public string ClimbText(IZoneCategory category, Length.Units elevationUnits)
		{
			double totalAscendingMeters = 0.0;
			double totalDescendingMeters = 0.0;
			foreach (IActivity activity in AllContainedItems)
			{
				ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
				totalAscendingMeters += info.TotalAscendingMeters(category);
				totalDescendingMeters += info.TotalDescendingMeters(category);
			}
			return ClimbZone.ClimbText(totalAscendingMeters, totalDescendingMeters, elevationUnits);
		}

		/// <summary>
		/// Ascent for the given zone category, summed over all contained activities.
		/// </summary>
		public double TotalAscendingMeters(IZoneCategory category)
		{
			double totalAscendingMeters = 0.0;
			foreach (IActivity activity in AllContainedItems)
			{
				ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
				totalAscendingMeters += info.TotalAscendingMeters(category);
			}
			return totalAscendingMeters;
		}

		/// <summary>
		/// Descent for the given zone category, summed over all contained activities.
		/// </summary>
		public double TotalDescendingMeters(IZoneCategory category)
		{
			double totalDescendingMeters = 0.0;
			foreach (IActivity activity in AllContainedItems)
			{
				ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
				totalDescendingMeters += info.TotalDescendingMeters(category);
			}
			return totalDescendingMeters;
		}

		/// <summary>
		/// Distance-weighted mean grade over activities with positive distance, and NaN when none
		/// have any. For example, 2% over 10 km and 5% over 5 km give (20000 + 25000) / 15000 = 3%,
		/// expressed in whatever units AverageGrade uses.
		/// </summary>
		public float AverageGrade
		{
			get
			{
				double totalDistance = 0.0;
				double totalGradeDistance = 0.0;
				foreach (IActivity activity in AllContainedItems)
				{
					ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
					double distance = info.DistanceMeters;
					if (distance > 0)
					{
						totalDistance += distance;
						totalGradeDistance += info.AverageGrade * distance;
					}
				}
				if (totalDistance > 0)
				{
					return (float)(totalGradeDistance / totalDistance);
				}
				return float.NaN;
			}
		}

		/// <summary>
		/// Maximum ignores zero values, so activities with exactly zero average grade are left out,
		/// while negative grades still take part.
		/// </summary>
		public float MaximumAverageGrade
		{
			get
			{
				return GroupedActivities.Maximum(AllContainedItems, delegate(ActivityInfo info) { return info.AverageGrade; });
			}
		}

		public float MaximumGrade
		{
			get
			{
				return GroupedActivities.Maximum(AllContainedItems, delegate(ActivityInfo info) { return info.MaximumGrade; });
			}
		}

		/// <summary>
		/// Highest distance-over-time ratio among activities with positive time; for example, 10000
		/// m in 3000 s gives about 3.33 m/s. NaN marks "no value yet", so the first qualifying
		/// activity sets it. The result stays NaN when no activity has time.
		/// </summary>
		public double FastestAverageSpeedMetersPerSecond
		{
			get
			{
				double maxSpeed = double.NaN;
				foreach (IActivity activity in AllContainedItems)
				{
					ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
					double distance = info.DistanceMeters;
					TimeSpan time = info.Time;
					if (time.TotalSeconds > 0)
					{
						if (double.IsNaN(maxSpeed))
						{
							maxSpeed = distance / time.TotalSeconds;
						}
						else
						{
							maxSpeed = Math.Max(maxSpeed, distance / time.TotalSeconds);
						}
					}
				}
				return maxSpeed;
			}
		}

		/// <summary>
		/// Time-weighted across activities through Average; activities with no heart rate (NaN or
		/// 0) add neither value nor weight.
		/// </summary>
		public float AverageHeartRate
		{
			get
			{
				return GroupedActivities.Average(AllContainedItems, delegate(ActivityInfo info) { return info.AverageHeartRate; });
			}
		}

		/// <summary>
		/// Largest per-activity average heart rate, not the largest single reading.
		/// </summary>
		public float MaximumAverageHeartRate
		{
			get
			{
				return GroupedActivities.Maximum(AllContainedItems, delegate(ActivityInfo info) { return info.AverageHeartRate; });
			}
		}

		/// <summary>
		/// Largest per-activity maximum heart rate.
		/// </summary>
		public float MaximumHeartRate
		{
			get
			{
				return GroupedActivities.Maximum(AllContainedItems, delegate(ActivityInfo info) { return info.MaximumHeartRate; });
			}
		}

		/// <summary>
		/// Time-weighted across activities through Average; activities with no cadence (NaN or 0)
		/// add neither value nor weight.
		/// </summary>
		public float AverageCadence
		{
			get
			{
				return GroupedActivities.Average(AllContainedItems, delegate(ActivityInfo info) { return info.AverageCadence; });
			}
		}

		/// <summary>
		/// Largest per-activity average cadence.
		/// </summary>
		public float MaximumAverageCadence
		{
			get
			{
				return GroupedActivities.Maximum(AllContainedItems, delegate(ActivityInfo info) { return info.AverageCadence; });
			}
		}

		/// <summary>
		/// Largest per-activity maximum cadence.
		/// </summary>
		public float MaximumCadence
		{
			get
			{
				return GroupedActivities.Maximum(AllContainedItems, delegate(ActivityInfo info) { return info.MaximumCadence; });
			}
		}

		/// <summary>
		/// Time-weighted across activities through Average; activities with no power (NaN or 0) add
		/// neither value nor weight.
		/// </summary>
		public float AveragePower
		{
			get
			{
				return GroupedActivities.Average(AllContainedItems, delegate(ActivityInfo info) { return info.AveragePower; });
			}
		}

		/// <summary>
		/// Largest per-activity average power.
		/// </summary>
		public float MaximumAveragePower
		{
			get
			{
				return GroupedActivities.Maximum(AllContainedItems, delegate(ActivityInfo info) { return info.AveragePower; });
			}
		}

		/// <summary>
		/// Largest per-activity maximum power.
		/// </summary>
		public float MaximumPower
		{
			get
			{
				return GroupedActivities.Maximum(AllContainedItems, delegate(ActivityInfo info) { return info.MaximumPower; });
			}
		}

		/// <summary>
		/// Adds up the elapsed time of each activity's rest-lap totals.
		/// </summary>
		public TimeSpan IntervalRestTime
		{
			get
			{
				TimeSpan intervalRestTime = TimeSpan.Zero;
				foreach (IActivity activity in AllContainedItems)
				{
					ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
					intervalRestTime = intervalRestTime.Add(info.RestLapsTotalDetail.LapElapsed);
				}
				return intervalRestTime;
			}
		}

		/// <summary>
		/// Uses Sum, which, unlike Average and Maximum, does not skip NaN values, so a single NaN
		/// lap distance makes the whole total NaN.
		/// </summary>
		public double IntervalRestDistanceMeters
		{
			get
			{
				return GroupedActivities.Sum(AllContainedItems, delegate(ActivityInfo info) { return info.RestLapsTotalDetail.LapDistanceMeters; });
			}
		}

		public float IntervalRestAverageHeartRate
		{
			get
			{
				// Average weights each value by the whole activity's time, not by the rest laps'
				// own time.
				return GroupedActivities.Average(AllContainedItems, delegate(ActivityInfo info) { return info.RestLapsTotalDetail.AverageHeartRatePerMinute; });
			}
		}

		public float IntervalRestAverageCadence
		{
			get
			{
				// Rest-lap cadence averaged across activities; each is weighted by the whole
				// activity's time.
				return GroupedActivities.Average(AllContainedItems, delegate(ActivityInfo info) { return info.RestLapsTotalDetail.AverageCadencePerMinute; });
			}
		}

		public float IntervalRestAveragePower
		{
			get
			{
				// Rest-lap power averaged across activities; each is weighted by the whole
				// activity's time.
				return GroupedActivities.Average(AllContainedItems, delegate(ActivityInfo info) { return info.RestLapsTotalDetail.AveragePowerWatts; });
			}
		}

		/// <summary>
		/// Adds up the elapsed time of each activity's active-lap totals.
		/// </summary>
		public TimeSpan IntervalActiveTime
		{
			get
			{
				TimeSpan intervalActiveTime = TimeSpan.Zero;
				foreach (IActivity activity in AllContainedItems)
				{
					ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
					intervalActiveTime = intervalActiveTime.Add(info.ActiveLapsTotalDetail.LapElapsed);
				}
				return intervalActiveTime;
			}
		}

		public double IntervalActiveDistanceMeters
		{
			get
			{
				// Summed with Sum, so a single NaN lap distance turns the total into NaN.
				return GroupedActivities.Sum(AllContainedItems, delegate(ActivityInfo info) { return info.ActiveLapsTotalDetail.LapDistanceMeters; });
			}
		}

		public float IntervalActiveAverageHeartRate
		{
			get
			{
				// Weighted by the whole activity's time, as with the rest-lap averages above.
				return GroupedActivities.Average(AllContainedItems, delegate(ActivityInfo info) { return info.ActiveLapsTotalDetail.AverageHeartRatePerMinute; });
			}
		}

		public float IntervalActiveAverageCadence
		{
			get
			{
				// Active-lap cadence averaged across activities; each is weighted by the whole
				// activity's time.
				return GroupedActivities.Average(AllContainedItems, delegate(ActivityInfo info) { return info.ActiveLapsTotalDetail.AverageCadencePerMinute; });
			}
		}

		public float IntervalActiveAveragePower
		{
			get
			{
				// Active-lap power averaged across activities; each is weighted by the whole
				// activity's time.
				return GroupedActivities.Average(AllContainedItems, delegate(ActivityInfo info) { return info.ActiveLapsTotalDetail.AveragePowerWatts; });
			}
		}

		/// <summary>
		/// Grouping modes. TotalTime and TotalDistance produce bucketed ranges, the calendar modes
		/// get gap-filling, and None has no case in GroupItems, so it returns null.
		/// </summary>
		public enum GroupBy
		{
			None,
			TimeOfDay,
			DayOfWeek,
			Day,
			Week,
			Month,
            YearMonth,
			LocationList,
			LocationHierarchy,
			CategoryList,
			CategoryHierarchy,
			Name,
			TotalTime,
            TotalDistance
        }

		/// <summary>
		/// Enum.Parse is case-sensitive here and also accepts numeric strings. Any failure,
		/// including null or an unknown name, falls back to None.
		/// </summary>
		public static GroupBy ParseGroupBy(string groupBy)
		{
			try
			{
				return (GroupBy) Enum.Parse(typeof(GroupBy), groupBy);
			}
			catch
			{
				return GroupBy.None;
			}
		}

		public enum ZoneGroupBy
		{
			None,
			Speed,
			Climb,
			HeartRate,
			Cadence,
			Power,
			Activity,
			AllSelectedActivities
		}

		/// <summary>
		/// Parses text of the form "Name.Number"; for example, "HeartRate.2" returns HeartRate with
		/// zoneNum 2. A missing or non-numeric suffix leaves zoneNum at 0, and null or unknown
		/// input is caught and returns None. Split always returns at least one element, so the
		/// outer length check always passes.
		/// </summary>
		public static ZoneGroupBy ParseZoneGroupBy(string groupBy, out int zoneNum)
		{
			zoneNum = 0;
			try
			{
				string[] splitGroupby = groupBy.Split('.');
				if (splitGroupby.Length > 0)
				{
					if (splitGroupby.Length > 1)
					{
						Int32.TryParse(splitGroupby[1], out zoneNum);
					}
					return (ZoneGroupBy)Enum.Parse(typeof(ZoneGroupBy), splitGroupby[0]);
				}
			}
			catch {}
			return ZoneGroupBy.None;
		}

		/// <summary>
		/// Category overload: a null category means no filtering, the same as the totals-row
		/// overload.
		/// </summary>
		public static IList<GroupedItem<IActivity>> GroupItems(IActivityCategory categoryFilter, IEnumerable<IActivity> items, GroupBy groupBy, IComparer<IActivity> comparer)
		{
			return GroupItems(
				categoryFilter == null ? null : new GroupedActivitiesItemFilter(categoryFilter),
				items,
				groupBy,
				comparer);
		}

		/// <summary>
		/// Sends each mode to its grouping routine. The calendar modes also get gap-filling, which
		/// relies on the base grouping giving back the groups already ordered by date, since the
		/// fillers step from the first group toward the last. Any mode without a case, such as
		/// None, leaves the result null.
		/// </summary>
		public static IList<GroupedItem<IActivity>> GroupItems(IItemFilter<IActivity> activityFilter, IEnumerable<IActivity> items, GroupBy groupBy, IComparer<IActivity> comparer)
		{
			IList<GroupedItem<IActivity>> groupedItems = null;
			GroupedActivitiesItemFactory groupedItemFactory = new GroupedActivitiesItemFactory();
			ActivityFieldValueProvider activityFieldValueProvider = new ActivityFieldValueProvider(groupBy);

			switch (groupBy)
			{
				case GroupBy.TimeOfDay:
				case GroupBy.DayOfWeek:
				case GroupBy.LocationList:
				case GroupBy.LocationHierarchy:
				case GroupBy.CategoryList:
				case GroupBy.CategoryHierarchy:
				case GroupBy.Name:
					groupedItems = GroupItemsByPartsField<IActivity>(items, activityFilter, groupedItemFactory, activityFieldValueProvider, comparer);
					break;
				case GroupBy.Day:
				case GroupBy.Week:
                case GroupBy.Month:
                case GroupBy.YearMonth:
					groupedItems = GroupItemsByPartsField<IActivity>(items, activityFilter, groupedItemFactory, activityFieldValueProvider, comparer);
					AddEmptyTimeGroups(groupedItems, groupedItemFactory, groupBy, comparer);
					break;
				case GroupBy.TotalTime:
					groupedItems = GroupItemsByTime(items, activityFilter, comparer);
					break;
				case GroupBy.TotalDistance:
					groupedItems = GroupItemsByDistance(items, activityFilter, comparer);
					break;
			}
			return groupedItems;
		}

		/// <summary>
		/// Sorts the matching activities into up to seven duration ranges with rounded boundaries,
		/// then drops empty ranges. The list is sorted by total time, and the last element is
		/// treated as the longest activity. Its time chooses the rounding unit: 5 minutes by
		/// default, 10 above 4 h, 15 above 6 h, 30 above 12 h, and 1 hour above 24 h.
		/// </summary>
		private static IList<GroupedItem<IActivity>> GroupItemsByTime(IEnumerable<IActivity> items, IItemFilter<IActivity> activityFilter, IComparer<IActivity> comparer)
		{
            double buckets = 7;

            List<IActivity> list = new List<IActivity>();
			foreach (IActivity activity in items)
			{
				if (activityFilter == null || activityFilter.Matches(activity))
				{
					list.Add(activity);
				}
			}

			list.Sort(ActivityComparer.Create(Application.Instance.Logbook, ActivityComparer.Columns.TotalTime.ToString(), true));

            IList<GroupedItem<IActivity>> timeGroups = new List<GroupedItem<IActivity>>();
                
            if (list.Count > 0)
            {
                double minSeconds = 300;
                TimeSpan maxTime = ActivityInfoCache.Instance.GetInfo(list[list.Count - 1]).Time;
                if (maxTime.TotalHours > 24) minSeconds = 3600;
                else if (maxTime.TotalHours > 12) minSeconds = 1800;
                else if (maxTime.TotalHours > 6) minSeconds = 900;
                else if (maxTime.TotalHours > 4) minSeconds = 600;

                // The longest time is rounded up to a whole unit; for example, 2 h 7 m with a
                // 5-minute unit becomes 2 h 10 m. It is used only as the label of the last range.
                maxTime = TimeSpan.FromSeconds(Math.Ceiling(maxTime.TotalSeconds / minSeconds) * minSeconds);
                // Samples boundaries at roughly every seventh of the sorted list. For 14
                // activities the step is 2, so indices 2, 4, …, 12 are sampled; the offset that
                // equals the count is dropped by the bounds check. This gives fewer than seven
                // samples, and the padding below makes up the rest.
                double rangesStep = list.Count / buckets;

                IList<double> range = new List<double>();
                for (double offset = rangesStep; offset <= list.Count; offset += rangesStep)
                {
                    int index = (int)Math.Floor(offset);
                    if (index >= 0 && index < list.Count)
                    {
                        ActivityInfo info = ActivityInfoCache.Instance.GetInfo(list[index]);
                        range.Add(info.Time.TotalSeconds);
                    }
                }

                IList<double> normalizedRange = new List<double>();
                foreach (double tick in range)
                {
                    // Boundaries become whole multiples of the unit; for example, 1420 s with a
                    // 300 s unit rounds to 5.
                    normalizedRange.Add(Math.Round(tick / minSeconds));
                }
                // Forces the boundaries to increase strictly, starting at no less than 1 unit, so
                // no range is empty by construction or has zero width. For example, [0, 2, 2, 5]
                // becomes [1, 2, 3, 5].
                double lastValue = 1;
                IList<double> realizedRange = new List<double>();
                foreach (double tick in normalizedRange)
                {
                    double fixedTick = tick;
                    if (fixedTick < lastValue)
                    {
                        fixedTick = lastValue;
                    }
                    realizedRange.Add(fixedTick);
                    lastValue = fixedTick + 1;
                }

                // This runs at most once and guarantees the padding loop below has a last element
                // to extend.
                while (realizedRange.Count == 0)
                    realizedRange.Add(1);

                // Pads to seven boundaries by adding one unit at a time after the last.
                while (realizedRange.Count < buckets)
                {
                    realizedRange.Add(realizedRange[realizedRange.Count - 1] + 1);
                }

                range.Clear();
                foreach (double tick in realizedRange)
                    range.Add(tick * minSeconds);

                // Each group is keyed by its upper bound and labelled "lower - upper". The last
                // group's label uses the rounded longest time instead of its computed boundary.
                TimeSpan lastStep = TimeSpan.FromSeconds(0.0);
                for (int i = 0; i < range.Count; i++)
                {
                    TimeSpan step = TimeSpan.FromSeconds(range[i]);
                    if (i == range.Count - 1) step = maxTime;
                    string name = DravoVanSoftware.Common.Data.Measurement.Time.ToString(lastStep) + " - " + DravoVanSoftware.Common.Data.Measurement.Time.ToString(step);
                    timeGroups.Add(new GroupedActivities("", step, name, comparer));
                    lastStep = step;
                }

                // Each activity goes into the highest range whose lower boundary it strictly
                // exceeds, and anything at or below the first boundary goes into range 0. With
                // boundaries 300, 600, …, 450 s lands in range 1 and exactly 300 s in range 0. The
                // last range takes everything above its lower boundary, whatever its label.
                foreach (IActivity item in list)
                {
                    ActivityInfo info = ActivityInfoCache.Instance.GetInfo(item);
                    double time = info.Time.TotalSeconds;
                    bool added = false;
                    for (int i = range.Count - 1; i > 0; i--)
                    {
                        if (time > range[i - 1])
                        {
                            added = true;
                            timeGroups[i].ChildItems.Add(item, item);
                            break;
                        }
                    }
                    if (!added)
                    {
                        timeGroups[0].ChildItems.Add(item, item);
                    }
                }
            }

            // Empty ranges are collected first and removed afterwards, because removing from
            // timeGroups while enumerating it would throw.
            IList<GroupedItem<IActivity>> removeList = new List<GroupedItem<IActivity>>();
			foreach (GroupedItem<IActivity> group in timeGroups)
			{
				if (group.ChildItems.Count == 0)
				{
					removeList.Add(group);
				}
			}
			foreach (GroupedItem<IActivity> group in removeList)
			{
				timeGroups.Remove(group);
			}

			return timeGroups;
		}

		/// <summary>
		/// Same bucketing as GroupItemsByTime, but over distance, with boundaries rounded to whole
		/// units of the user's distance setting, or kilometres when there is no application
		/// instance.
		/// </summary>
		private static IList<GroupedItem<IActivity>> GroupItemsByDistance(IEnumerable<IActivity> items, IItemFilter<IActivity> activityFilter, IComparer<IActivity> comparer)
		{
            double buckets = 7;

            Length.Units units = Length.Units.Kilometer;
            if (Application.Instance != null) units = Application.Instance.SystemPreferences.DistanceUnits;

            List<IActivity> list = new List<IActivity>();
			foreach (IActivity activity in items)
			{
				if (activityFilter == null || activityFilter.Matches(activity))
				{
					list.Add(activity);
				}
			}

			list.Sort(ActivityComparer.Create(Application.Instance.Logbook, ActivityComparer.Columns.TotalDistance.ToString(), true));

            IList<GroupedItem<IActivity>> distGroups = new List<GroupedItem<IActivity>>();
            if (list.Count > 0)
            {
                double maxMeters = ActivityInfoCache.Instance.GetInfo(list[list.Count - 1]).DistanceMeters;
                // The longest distance is rounded up to a whole display unit and converted back to
                // metres; for example, 12.3 km becomes 13 km, or 13000 m. It is used only for the
                // last label.
                maxMeters = Length.Convert(Math.Ceiling(Length.Convert(maxMeters, Length.Units.Meter, units)), units, Length.Units.Meter);

                double rangesStep = list.Count / buckets;

                IList<double> range = new List<double>();
                for (double offset = rangesStep; offset <= list.Count; offset += rangesStep)
                {
                    int index = (int)Math.Floor(offset);
                    if (index >= 0 && index < list.Count)
                    {
                        ActivityInfo info = ActivityInfoCache.Instance.GetInfo(list[index]);
                        range.Add(info.DistanceMeters);
                    }
                }

                IList<double> normalizedRange = new List<double>();
                foreach (double tick in range)
                {
                    // Boundaries are rounded to whole display units before being made strictly
                    // increasing.
                    normalizedRange.Add(Math.Round(Length.Convert(tick, Length.Units.Meter, units)));
                }
                double lastValue = 1;
                IList<double> realizedRange = new List<double>();
                foreach (double tick in normalizedRange)
                {
                    double fixedTick = tick;
                    if (fixedTick < lastValue)
                    {
                        fixedTick = lastValue;
                    }
                    realizedRange.Add(fixedTick);
                    lastValue = fixedTick + 1;
                }

                while (realizedRange.Count == 0)
                    realizedRange.Add(1);

                while (realizedRange.Count < buckets)
                {
                    realizedRange.Add(realizedRange[realizedRange.Count - 1] + 1);
                }

                range.Clear();
                foreach (double tick in realizedRange)
                    range.Add(Length.Convert(tick, units, Length.Units.Meter));

                double lastStep = 0.0;
                for (int i = 0; i < range.Count; i++)
                {
                    double step = range[i];
                    if (i == range.Count - 1) step = maxMeters;
                    // The range label shows both ends in the display unit; the upper end is
                    // formatted with an extra "u" option.
                    string name = Length.ToString(Length.Convert(lastStep, Length.Units.Meter, units), units) + " - " + Length.ToString(Length.Convert(step, Length.Units.Meter, units), units, "u");
                    distGroups.Add(new GroupedActivities("", step, name, comparer));
                    lastStep = step;
                }

                // Assignment works as in the time version: strictly greater than the previous
                // boundary moves an activity up, and equal values stay in the lower range.
                foreach (IActivity item in list)
                {
                    ActivityInfo info = ActivityInfoCache.Instance.GetInfo(item);
                    double dist = info.DistanceMeters;
                    bool added = false;
                    for (int i = range.Count - 1; i > 0; i--)
                    {
                        if (dist > range[i - 1])
                        {
                            added = true;
                            distGroups[i].ChildItems.Add(item, item);
                            break;
                        }
                    }
                    if (!added)
                    {
                        distGroups[0].ChildItems.Add(item, item);
                    }
                }
            }

            // Empty distance ranges are removed after enumeration, for the same reason as in the
            // time version.
            IList<GroupedItem<IActivity>> removeList = new List<GroupedItem<IActivity>>();
			foreach (GroupedItem<IActivity> group in distGroups) 
			{
				if (group.ChildItems.Count == 0)
				{
					removeList.Add(group);
				}
			}
			foreach (GroupedItem<IActivity> group in removeList)
			{
				distGroups.Remove(group);
			}

			return distGroups;			
		}

		/// <summary>
		/// With zero or one group there is no gap to fill for Day, Week or Month. YearMonth is
		/// always processed because a single year may still be missing months between its first and
		/// last.
		/// </summary>
		private static void AddEmptyTimeGroups(IList<GroupedItem<IActivity>> groupedItems, GroupItemFactory<IActivity> itemFactory, GroupBy groupBy, IComparer<IActivity> comparer)
		{
			switch (groupBy)
			{
				case GroupBy.Day:
					if (groupedItems.Count <= 1) return;
					GroupByDay(groupedItems, itemFactory, comparer);
					break;
				case GroupBy.Week:
					if (groupedItems.Count <= 1) return;
					GroupByWeek(groupedItems, itemFactory, comparer);
					break;
				case GroupBy.Month:
					if (groupedItems.Count <= 1) return;
					GroupByMonth(groupedItems, itemFactory, comparer);
					break;
				case GroupBy.YearMonth:
					GroupByYearMonth(groupedItems, itemFactory, comparer);
					break;
			}
		}

		/// <summary>
		/// Walks from the first group's date toward the last one day at a time, in whichever
		/// direction the list is ordered. Wherever the expected date comes before the actual group,
		/// a new empty DayGroup is inserted at that index. For [Jan 1, Jan 4], Jan 2 and Jan 3 are
		/// inserted in turn, giving four consecutive days. The label string serves as both
		/// hierarchy and name.
		/// </summary>
		private static void GroupByDay(IList<GroupedItem<IActivity>> groupedItems, GroupItemFactory<IActivity> itemFactory, IComparer<IActivity> comparer)
		{
			// first determine time range of all the groups
            DateTime lower = (groupedItems[0].GroupItem as DayGroup).Date;
			DateTime upper = (groupedItems[groupedItems.Count-1].GroupItem as DayGroup).Date;
			int addDateTicks = (lower < upper) ? 1 : -1;
            int index = 1;
            System.DateTime nextDate = lower.AddDays(addDateTicks);
			while (index < groupedItems.Count)
			{
				// if there are times missing, add a new group for the time range
                System.DateTime date = (groupedItems[index].GroupItem as DayGroup).Date;
				// A negative product means nextDate lies before the actual group in the walking
				// direction, so a day is missing. Equal dates advance both the index and the
				// expected date.
				int compare = nextDate.CompareTo(date);
				if (compare*addDateTicks < 0)
				{
                    DayGroup newDayGroup = new DayGroup(nextDate);
					GroupedItem<IActivity> newItem = itemFactory.CreateGroupedItem(newDayGroup.ToString(), newDayGroup, newDayGroup.ToString(), comparer);
					groupedItems.Insert(index, newItem);
				}

				index++;
				nextDate = nextDate.AddDays(addDateTicks);
			}
		}

		/// <summary>
		/// Same gap walk as GroupByDay in steps of 7 days. It assumes the stored week starts are
		/// whole weeks apart, which holds while the start-of-week preference stays as it was when
		/// the keys were made.
		/// </summary>
		private static void GroupByWeek(IList<GroupedItem<IActivity>> groupedItems, GroupItemFactory<IActivity> itemFactory, IComparer<IActivity> comparer)
		{
			const int oneWeek = 7;

			// first determine time range of all the groups
            DateTime lower = (groupedItems[0].GroupItem as WeekGroup).Date;
			DateTime upper = (groupedItems[groupedItems.Count-1].GroupItem as WeekGroup).Date;
			int addDateTicks = (lower < upper) ? oneWeek : -oneWeek;
            int index = 1;
            System.DateTime nextDate = lower.AddDays(addDateTicks);
			while (index < groupedItems.Count)
			{
				// if there are times missing, add a new group for the time range
                System.DateTime date = (groupedItems[index].GroupItem as WeekGroup).Date;
				int compare = nextDate.CompareTo(date);
				if (compare*addDateTicks < 0)
				{
                    // nextDate is already a week start, so WeekGroup maps it to itself.
                    WeekGroup newWeekGroup = new WeekGroup(nextDate);
					GroupedItem<IActivity> newItem = itemFactory.CreateGroupedItem(newWeekGroup.ToString(), newWeekGroup, newWeekGroup.ToString(), comparer);
					groupedItems.Insert(index, newItem);
				}

				index++;
				nextDate = nextDate.AddDays(addDateTicks);
			}
		}

		/// <summary>
		/// Same gap walk using calendar months, rebuilt from Year and Month so the comparison
		/// ignores everything but the month.
		/// </summary>
		private static void GroupByMonth(IList<GroupedItem<IActivity>> groupedItems, GroupItemFactory<IActivity> itemFactory, IComparer<IActivity> comparer)
		{
			// first determine time range of all the groups
			MonthGroup lowerGroup = groupedItems[0].GroupItem as MonthGroup;
			MonthGroup upperGroup = groupedItems[groupedItems.Count-1].GroupItem as MonthGroup;
			DateTime lower = new DateTime(lowerGroup.Year, lowerGroup.Month, 1);
			DateTime upper = new DateTime(upperGroup.Year, upperGroup.Month, 1);
			int addDateTicks = (lower < upper) ? 1 : -1;
            int index = 1;
			DateTime nextDate = lower.AddMonths(addDateTicks);
			while (index < groupedItems.Count)
			{
				// if there are times missing, add a new group for the time range
				MonthGroup group = groupedItems[index].GroupItem as MonthGroup;
				DateTime date = new DateTime(group.Year, group.Month, 1);
				int compare = nextDate.CompareTo(date);
				if (compare*addDateTicks < 0)
				{
					MonthGroup newMonthGroup = new MonthGroup(nextDate);
					GroupedItem<IActivity> newItem = itemFactory.CreateGroupedItem(newMonthGroup.ToString(), newMonthGroup, newMonthGroup.ToString(), comparer);
					groupedItems.Insert(index, newItem);
				}

				index++;
				nextDate = nextDate.AddMonths(addDateTicks);
			}
		}
        
        /// <summary>
        /// Fills gaps in a two-level year → month tree: missing years are added as empty groups,
        /// then missing months within each year. Inner years get all 12 months, the first year
        /// starts at its earliest existing month, and the last year stops at its latest existing
        /// month.
        /// </summary>
        private static void GroupByYearMonth(IList<GroupedItem<IActivity>> groupedItems, GroupItemFactory<IActivity> itemFactory, IComparer<IActivity> comparer)
        {
            if (groupedItems.Count == 0 || (groupedItems.Count == 1 && groupedItems[0].ChildSubGroups.Count <= 1))
            {
                // nothing to do
                return;
            }

			// first determine the range in terms of years only
            bool ascending = true;
            // With only one year, the direction comes from the order of its first and last months;
            // more than one month is guaranteed here by the early return above.
            if (groupedItems.Count == 1)
            {
                MonthGroup lowerGroup = groupedItems[0].ChildSubGroups[0].GroupItem as MonthGroup;
                MonthGroup upperGroup = groupedItems[0].ChildSubGroups[groupedItems[0].ChildSubGroups.Count - 1].GroupItem as MonthGroup;
                ascending = lowerGroup.Month < upperGroup.Month;
            }
            else
            {
                int lowerYear = (groupedItems[0].GroupItem as YearGroup).Year;
                int upperYear = (groupedItems[groupedItems.Count - 1].GroupItem as YearGroup).Year;
                ascending = lowerYear < upperYear;
            }
            
            // Year gaps are filled exactly as in GroupByDay, stepping by one year; each new year
            // uses its number as its hierarchy string.
            if (groupedItems.Count > 1)
            {
                int addDateTicks = ascending ? 1 : -1;
                int index = 1;
                int nextDate = (groupedItems[0].GroupItem as YearGroup).Year + addDateTicks;
                while (index < groupedItems.Count)
                {
                    // if there are times missing, add a new group for the time range
                    int date = (groupedItems[index].GroupItem as YearGroup).Year;
                    int compare = nextDate.CompareTo(date);
                    if (compare * addDateTicks < 0)
                    {
                        YearGroup newYearGroup = new YearGroup(new DateTime(nextDate, 1, 1));
                        GroupedItem<IActivity> newItem = itemFactory.CreateGroupedItem(nextDate.ToString(), newYearGroup, newYearGroup.ToString(), comparer);
                        groupedItems.Insert(index, newItem);
                    }

                    index++;
                    nextDate = nextDate + addDateTicks;
                }
            }

			// now determine the range of months in each year
			for (int i = 0; i < groupedItems.Count; ++i)
			{
				// For example, ascending with 2020 holding only November and 2021 holding only
				// February: 2020 walks November to December and appends December, and 2021 walks
				// January to February and inserts January before February.
				GroupedItem<IActivity> group = groupedItems[i];
				int year = (group.GroupItem as YearGroup).Year;
				// Defaults cover the full year in the walking direction: January to December
				// ascending, December to January descending.
				DateTime lower = new DateTime(year, ascending ? 1 : 12, 1);
				DateTime upper = new DateTime(year, ascending ? 12 : 1, 1);
				if (i == 0 && group.ChildSubGroups.Count > 0)
				{
					lower = new DateTime(year, (group.ChildSubGroups[0].GroupItem as MonthGroup).Month, 1);
				}
				if (i == groupedItems.Count-1 && group.ChildSubGroups.Count > 0)
				{
					upper = new DateTime(year, (group.ChildSubGroups[group.ChildSubGroups.Count-1].GroupItem as MonthGroup).Month, 1);
				}
                int addDateTicks = ascending ? 1 : -1;
                int index = 0;
                DateTime nextDate = lower;
                // The loop runs while nextDate has not passed upper in the walking direction and
                // steps by addDateTicks.
                while (ascending ? nextDate <= upper : nextDate >= upper)
                {
                    // Existing month children are matched in order, and a new month is inserted
                    // where one is missing. Past the last existing child, months are appended,
                    // which is how inserted empty years get all twelve.
                    if (index < group.ChildSubGroups.Count)
                    {
                        MonthGroup monthGroup = group.ChildSubGroups[index].GroupItem as MonthGroup;
                        DateTime groupDate = new DateTime(monthGroup.Year, monthGroup.Month, 1);
                        int compare = nextDate.CompareTo(groupDate);
                        if (compare * addDateTicks < 0)
                        {
                            MonthGroup monthGroup2 = new MonthGroup(nextDate);
                            // Month groups get their parent year's hierarchy plus ":" and the
                            // month label, matching the path form of the base grouping.
                            string hier = group.GroupHierarchy + ":" + monthGroup2.ToString();
                            GroupedItem<IActivity> newItem = itemFactory.CreateGroupedItem(hier, monthGroup2, monthGroup2.ToString(), comparer);
                            group.ChildSubGroups.Insert(index, newItem);
                        }
                    }
                    else
                    {
                        MonthGroup monthGroup = new MonthGroup(nextDate);
                        string hier = group.GroupHierarchy + ":" + monthGroup.ToString();
                        GroupedItem<IActivity> newItem = itemFactory.CreateGroupedItem(hier, monthGroup, monthGroup.ToString(), comparer);
                        group.ChildSubGroups.Add(newItem);
                    }

                    index++;
                    nextDate = nextDate.AddMonths(addDateTicks);
                }
			}
        }

		/// <summary>
		/// Time-weighted mean of the selected value, skipping activities where it is NaN or 0. For
		/// example, heart rates of 150 over 3600 s, 0 over 1800 s and 160 over 1800 s give (540000
		/// + 288000) / 5400 ≈ 153.3. The result is NaN when nothing qualifies or all qualifying
		/// time is zero.
		/// </summary>
		private static float Average(IEnumerable<IActivity> activities, GetFloatValDelegate getValue)
		{
			double total = 0;
			double totalTime = 0;
			foreach (IActivity activity in activities)
			{
				ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
				float value = getValue.Invoke(info);
				if (!float.IsNaN(value) && value != 0)
				{
					total += value * info.Time.TotalSeconds;
					totalTime += info.Time.TotalSeconds;
				}
			}
			if (totalTime > 0)
			{
				return (float)(total / totalTime);
			}
			return float.NaN;
		}

		/// <summary>
		/// Largest non-NaN, non-zero value, starting from NaN so the first qualifying value is
		/// taken as-is. The result stays NaN when no activity qualifies.
		/// </summary>
		private static float Maximum(IEnumerable<IActivity> activities, GetFloatValDelegate getValue)
		{
			float maximum = float.NaN;
			foreach (IActivity activity in activities)
			{
				ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
				float value = getValue.Invoke(info);
				if (!float.IsNaN(value) && value != 0)
				{
					if (float.IsNaN(maximum))
					{
						maximum = value;
					}
					else
					{
						maximum = Math.Max(maximum, value);
					}
				}
			}
			return maximum;
		}

		/// <summary>
		/// Plain sum with no skipping: zeros add nothing, and a NaN value makes the total NaN.
		/// </summary>
		private static double Sum(IEnumerable<IActivity> activities, GetFloatValDelegate getValue)
		{
			double total = 0;
			foreach (IActivity activity in activities)
			{
				ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
				total += getValue.Invoke(info);
			}
			return total;
		}

    }
}
