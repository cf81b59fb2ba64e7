using System.Collections;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Activities.Controls;
using DravoVanSoftware.SportTracks.UI;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView
{
    /// <summary>
    /// The activity list of the reports view: shows the activities of the active report, grouped
    /// as the report chooses, instead of all the logbook's activities.
    /// </summary>
    internal class ReportsActivityList : ActivityList
    {
        private IList<IActivity> activities = new List<IActivity>();

        /// <summary>
        /// Shows these activities; the list keeps its grouping, sorting and columns.
        /// </summary>
        public void SetActivities(IList<IActivity> activities)
        {
            this.activities = activities != null ? activities : new List<IActivity>();
            DoRefreshRowData();
        }

        /// <summary>
        /// Every grouping the report list offers.
        /// </summary>
        public IList<GroupByInfo> AllGroupByAvailable
        {
            get { return AvailableGroupBy; }
        }

        protected override IList CreateRowData(IItemFilter<IActivity> activityFilter, IEnumerable<IActivity> items,
                                               GroupedActivities.GroupBy groupBy, IComparer<IActivity> comparer)
        {
            return base.CreateRowData(activityFilter, activities, groupBy, comparer);
        }
    }
}
