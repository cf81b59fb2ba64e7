/*
 * Shows activities for a date range as a tree, either ungrouped or grouped by day. SetDateRange
 * stores the range and refreshes. CreateRowData takes the base rows; for day grouping it turns
 * one-activity days into plain activity rows and inserts empty groups for days without activities.
 * It then appends four totals rows for this week, last week, this month and last month.
 * DoRefreshRowData expands every top-level group after each rebuild. The nested label provider
 * names day rows by weekday, and the renderer draws a bar under the last data row before the
 * totals.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Activities.Controls;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Comparer;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView
{
    class DailyActivityList : ActivityList
    {
        /// <summary>
        /// The range is shared by the row filter, the empty-day fill and the totals. Both ends
        /// start at today.
        /// </summary>
        private DateTime startDate = DateTime.Today;
        private DateTime endDate = DateTime.Today;

        public DailyActivityList()
        {
            AvailableGroupBy = CreateAvailableGroupBy();
            SetLabelProvider(new DailyActivitiesLabelProvider(this));
            RowDataRenderer = new DailyActivitiesRowDataRenderer(this);
        }

        public void SetDateRange(DateTime start, DateTime end)
        {
            // Do nothing if the dates are unchanged.
            if (startDate == start && endDate == end)
            {
                return;
            }

            startDate = start;
            endDate = end;
            DoRefreshRowData();
        }

        public static GroupedActivities.GroupBy DefaultGroupBy
        {
            get { return GroupedActivities.GroupBy.Day; }
        }

        protected override void SetGroupBy(string groupBy)
        {
            base.SetGroupBy(groupBy);
            // Plus/minus glyphs stay hidden whatever grouping is chosen.
            ShowPlusMinus = false;
        }

        protected override IList<GroupByInfo> CreateAvailableGroupBy()
        {
            IList<GroupByInfo> list = new List<GroupByInfo>();

            // Only these two groupings are offered: none and by day.
            list.Add(new GroupByInfo(GroupedActivities.GroupBy.None.ToString(), DravoVanSoftware.Common.Visuals.CommonResources.Text.LabelNone, false));
            list.Add(new GroupByInfo(GroupedActivities.GroupBy.Day.ToString(), DravoVanSoftware.Common.Visuals.CommonResources.Text.LabelDay, true));

            return list;
        }

        protected override void DoRefreshRowData()
        {
            //Fix for Bug #760
            //Saving the expanded state between updates.
            bool success = true;

            try
            {
                // EndUpdate in the finally block runs only when BeginUpdate returned true.
                success = BeginUpdate();
                base.DoRefreshRowData();

                GroupedActivities.GroupBy itemGroupBy = GroupedActivities.ParseGroupBy(GroupBy);

                // All top-level groups are expanded, including the totals rows, since they derive
                // from GroupedActivities. Days coalesced into plain activity rows are not
                // GroupedActivities, so they are not added.
                if (itemGroupBy == GroupedActivities.GroupBy.Day && RowData is IList)
                {
                    IList expanded = new ArrayList();

                    foreach (object o in (IList)RowData)
                    {
                        if (o is GroupedActivities)
                        {
                            expanded.Add(o);
                        }
                    }

                    Expanded = expanded;
                }
            }
            finally
            {
                if (success)
                    EndUpdate();
            }
        }

        protected override IItemFilter<IActivity> CreateRowFilter()
        {
            // The filter captures the current category and range, so it has to be recreated after
            // either one changes.
            return new DailyActivityList.RowFilter(ActivityCategoryFilter, startDate, endDate);
        }

        protected override IList CreateRowData(IItemFilter<IActivity> activityFilter, IEnumerable<IActivity> items,
                                               GroupedActivities.GroupBy groupBy, IComparer<IActivity> comparer)
        {
            IList rows = base.CreateRowData(activityFilter, items, groupBy, comparer);

            // With no grouping, the rows are the base rows plus the totals.
            if (groupBy == GroupedActivities.GroupBy.Day)
            {
                CoalesceSingleActivityGroups(rows);
                AddDaysWithoutActivities(rows);
            }

            // Totals are built from the unfiltered items and apply their own category check, not
            // activityFilter.
            AddTotalRows(items, rows);

            return rows;
        }

        /// <summary>
        /// A day group with exactly one activity is replaced in place by that activity, so the day
        /// takes one row. The label provider then names that row by weekday, because it has no
        /// parent. Groups of any other size stay as they are.
        /// </summary>
        private void CoalesceSingleActivityGroups(IList rows)
        {
            for (int i = 0; i < rows.Count; i++)
            {
                if (rows[i] is GroupedActivities)
                {
                    GroupedActivities activities = (GroupedActivities)rows[i];
                    if (activities.AllContainedItems.Count == 1)
                    {
                        rows[i] = activities.AllContainedItems[0];
                    }
                }
            }
        }

        /// <summary>
        /// Walks each day from startDate up to, but not including, endDate, keeping a cursor into
        /// rows, which must already be in ascending date order. Example: the range is Mon to Thu
        /// and rows holds only a Tue group. For Mon, the Tue row is later, so Mon is inserted at 0
        /// and the cursor moves to 1. For Tue, the row at 1 matches, so nothing is added. For Wed,
        /// the cursor passes Tue and runs off the end, so Wed is appended. The result is Mon, Tue,
        /// Wed.
        /// </summary>
        private void AddDaysWithoutActivities(IList rows)
        {
            int rowLocation = 0;
            for (DateTime date = startDate; date < endDate; date = date.AddDays(1))
            {
                DateTime itemDate = ItemDate(rows, rowLocation);
                // This skips past rows dated before the current day. ItemDate returns MinValue
                // past the end, which stops the loop.
                while (itemDate != DateTime.MinValue && itemDate < date)
                {
                    rowLocation++;
                    itemDate = ItemDate(rows, rowLocation);
                }

                GroupedActivities total = new GroupedActivities(
                    date.ToShortDateString(),
                    new GroupedActivities.DayGroup(date),
                    date.ToString("dddd"),
                    ActivityComparer.Create(null, ActivityComparer.Columns.StartTime.ToString(), true));

                // An empty group is inserted only in front of a row for a later day. A day that
                // already has its row is left untouched.
                if (rowLocation < rows.Count && itemDate != DateTime.MinValue && itemDate > date)
                {
                    rows.Insert(rowLocation, total);
                    rowLocation++;
                }

                // Once the cursor is past the last row, each remaining day is appended in order.
                if (rowLocation >= rows.Count)
                {
                    rows.Add(total);
                    rowLocation++;
                }
            }
        }

        // Show a summary of this week, last week, this month and last month.
        private void AddTotalRows(IEnumerable<IActivity> items, IList rows)
        {
            // Last week is the current range shifted back seven days, e.g. the 8th–14th becomes
            // the 1st–7th.
            DateTime weekStart = startDate.AddDays(-7);
            DateTime weekEnd = endDate.AddDays(-7);

            // For an endDate in March, thisMonth is 1 March 00:00 and nextMonth is the last tick
            // of 31 March. lastMonth is 1 February and monthEnd is the last tick of February.
            DateTime thisMonth = new DateTime(endDate.Year, endDate.Month, 1);
            DateTime nextMonth = thisMonth.AddMonths(1).AddTicks(-1);
            DateTime lastMonth = thisMonth.AddMonths(-1);
            DateTime monthEnd = lastMonth.AddMonths(1).AddTicks(-1);

            IList<IActivity> weekFilter = new List<IActivity>();
            IList<IActivity> lastWeekFilter = new List<IActivity>();
            IList<IActivity> thisMonthFilter = new List<IActivity>();
            IList<IActivity> lastMonthFilter = new List<IActivity>();

            foreach (IActivity activity in items)
            {
                // This is the same category rule as RowFilter: keep the activity when there is no
                // filter, the same category, or a descendant category.
                if (ActivityCategoryFilter != null && activity.Category != ActivityCategoryFilter &&
                    !ActivityCategory.IsDecendant(ActivityCategoryFilter, activity.Category))
                {
                    continue;
                }

                DateTime activityTime = Activity.LocalTime(activity, activity.StartTime);

                // An activity can land in several lists. This week covers the whole current range,
                // with both ends included.
                if (activityTime >= startDate && activityTime <= endDate)
                {
                    weekFilter.Add(activity);
                }

                if (activityTime >= weekStart && activityTime <= weekEnd)
                {
                    lastWeekFilter.Add(activity);
                }

                if (activityTime >= thisMonth && activityTime <= nextMonth)
                {
                    thisMonthFilter.Add(activity);
                }

                if (activityTime >= lastMonth && activityTime <= monthEnd)
                {
                    lastMonthFilter.Add(activity);
                }
            }

            // Only the this-week row is flagged as first, which tells the renderer where the
            // totals begin. The two month rows pass an empty resource id, because their names come
            // from MonthTotalsRow.GroupName.
            rows.Add(new WeekTotalsRow("UI_Views_Activities_Daily_MainWindow_ActivitiesList_ThisWeek_Text", true, startDate, weekFilter));
            rows.Add(new WeekTotalsRow("UI_Views_Activities_Daily_MainWindow_ActivitiesList_LastWeek_Text", false, weekStart, lastWeekFilter));
            rows.Add(new MonthTotalsRow(thisMonth, thisMonthFilter));
            rows.Add(new MonthTotalsRow(lastMonth, lastMonthFilter));
        }

        /// <summary>
        /// Returns the local calendar date of the row at location: an activity's local start date
        /// or a DayGroup's date. Any other row, or an index out of range, yields MinValue, which
        /// callers treat as having no date.
        /// </summary>
        private DateTime ItemDate(IList rows, int location)
        {
            if (location < 0 || location >= rows.Count)
            {
                return DateTime.MinValue;
            }

            if (rows[location] is IActivity)
            {
                IActivity activity = (IActivity)rows[location];
                return Activity.LocalTime(activity, activity.StartTime).Date;
            }
            
            if (rows[location] is GroupedActivities)
            {
                GroupedActivities activities = (GroupedActivities)rows[location];
                if (activities.GroupItem is GroupedActivities.DayGroup)
                    return ((GroupedActivities.DayGroup)activities.GroupItem).Date;
            }

            return DateTime.MinValue;
        }

        protected class DailyActivitiesLabelProvider : GroupedActivitiesLabelProvider
        {
            private TreeList tree;

            public DailyActivitiesLabelProvider(TreeList tree)
                : base(tree)
            {
                this.tree = tree;
            }

            /// <summary>
            /// Group rows get the weekday for day groups, or else their name, with the none label
            /// when the name is blank. Activity rows get the weekday when top-level, or their local
            /// start time in the StartTime column. Everything else gets null.
            /// </summary>
            protected override string GetColumnZeroText(object element, TreeList.Column column)
            {
                if (element is GroupedActivities)
                {
                    GroupedActivities activities = (GroupedActivities)element;
                    if (activities.GroupItem is GroupedActivities.DayGroup)
                    {
                        DateTime date = ((GroupedActivities.DayGroup)activities.GroupItem).Date;
                        return date.ToString("dddd");
                    }

                    string name = activities.GroupName;
                    if (name.Trim().Length == 0)
                        name = DravoVanSoftware.Common.Visuals.CommonResources.Text.LabelNoneParens;

                    return name;
                }

                if (element is IActivity)
                {
                    IActivity activity = (IActivity)element;
                    object parent = tree.ContentProvider.GetParent(element);

                    // A parentless activity stands in for a whole day after coalescing, so it is
                    // labelled like a day group.
                    if (parent == null)
                    {
                        DateTime time = Activity.LocalTime(activity, activity.StartTime);
                        return time.ToString("dddd");
                    }

                    if (column.Id == ActivityComparer.Columns.StartTime.ToString())
                    {
                        if (activity.HasStartTime)
                        {
                            return Activity.LocalTime(activity, activity.StartTime).ToShortTimeString();
                        }

                        return Resources.Data_Activity_NoStartTime;
                    }
                }

                return null;
            }
        }

        class DailyActivitiesRowDataRenderer : ActivityListRowDataRenderer
        {
            public DailyActivitiesRowDataRenderer(TreeList tree) : base(tree) 
            {
            }

            //Fix for Bug #822 -- Strong rule doesn't print on current date bar
            protected override TreeList.DefaultRowDataRenderer.RowDecoration GetRowDecoration(object element)
            {

                // Returns Normal only for the row that visually ends the data: a collapsed row
                // that is the last child at every level up to a root sitting directly before the
                // first totals row. Example: for an expanded Mon group with children A and B, Mon
                // and A get None. B is last, its root Mon is followed by the first totals row, so
                // B gets Normal.
                IList rowData = (IList)Tree.RowData;
                IContentProvider content = Tree.ContentProvider;

                // An expanded row with children gets no bar.
                if (content.HasChildren(element) && Tree.Expanded.Contains(element))
                {
                    return TreeList.DefaultRowDataRenderer.RowDecoration.None;
                }

                object parent = content.GetParent(element);

                // Walk up through the parents; a row that is not the last of its siblings gets no bar.
                while (parent != null)
                {
                    IList children = content.GetChildren(parent);
                    if (children.IndexOf(element) < children.Count - 1)
                    {
                        return TreeList.DefaultRowDataRenderer.RowDecoration.None;
                    }
                    element = parent;
                    parent = content.GetParent(element);
                }
                //Have found the root element, we are now going to see if we are close to the total rows
                int index = rowData.IndexOf(element);

                // The bounds check keeps index + 1 inside rowData, and rejects roots that are not
                // found (-1).
                if (index >= 0 && index < rowData.Count - 1 && IsFirstTotalRow(rowData[index + 1]))
                {
                    return TreeList.DefaultRowDataRenderer.RowDecoration.Normal;
                }
                else
                    return TreeList.DefaultRowDataRenderer.RowDecoration.None;
            }

            // Check whether the element argument is the first weeks or month in the Totals section
            private bool IsFirstTotalRow(object element)
            {
                return element is TotalsRow &&
                       ((TotalsRow)element).FirstTotalsRow;
            }
        }

        /// <summary>
        /// A non-expandable group that holds a fixed set of activities. Its display name comes from
        /// a resource id, not from the empty group name passed to the base.
        /// </summary>
        class TotalsRow : GroupedActivities
        {
            private bool bFirstTotalsRow = false;

            public TotalsRow(string resourceId, bool bFirstTotalsRow, object groupItem, IList<IActivity> activities) :
                base("", groupItem, "", ActivityComparer.Default())
            {
                this.bFirstTotalsRow = bFirstTotalsRow;
                IsExpandable = false;
                GroupNameResourceId = resourceId;

                foreach (IActivity activity in activities)
                {
                    ChildItems.Add(activity, activity);
                }
            }
            /// <summary>
            /// True only for the this-week row. The renderer uses it to mark where the totals
            /// section starts.
            /// </summary>
            public bool FirstTotalsRow
            {
                get { return bFirstTotalsRow; }
            }
        }

        class WeekTotalsRow : TotalsRow
        {
            public WeekTotalsRow(string resourceId, bool bFirstTotalsRow, DateTime week, IList<IActivity> activities) :
                base(resourceId, bFirstTotalsRow, new GroupedActivities.WeekGroup(week), activities)
            {
            }
        }

        class MonthTotalsRow : TotalsRow
        {
            private int monthNumber;

            public MonthTotalsRow(DateTime month, IList<IActivity> activities) :
                base("", false, new GroupedActivities.MonthGroup(month), activities)
            {
                monthNumber = month.Month;
            }

            /// <summary>
            /// Looks up the month name in the current culture on every read, e.g. month 3 gives
            /// "March" under an English culture.
            /// </summary>
            public override string GroupName
            {
                get
                {
                    return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(monthNumber);
                }
            }
        }

        protected class RowFilter : IItemFilter<IActivity>
        {
            private IActivityCategory category;
            private DateTime start;
            private DateTime end;

            public RowFilter(IActivityCategory category, DateTime start, DateTime end)
            {
                this.category = category;
                this.start = start;
                this.end = end;
            }

            /// <summary>
            /// A null category matches every category. Otherwise the item must be in the category
            /// or a descendant. The local start time must lie between start and end, with both ends
            /// included.
            /// </summary>
            public bool Matches(IActivity item)
            {
                if( category == null || item.Category == category || ActivityCategory.IsDecendant( category, item.Category))
                {
                    DateTime t = Activity.LocalTime(item, item.StartTime);

                    return (t >= start && t <= end);
                }

                return false;
            }
        }
    }
}
