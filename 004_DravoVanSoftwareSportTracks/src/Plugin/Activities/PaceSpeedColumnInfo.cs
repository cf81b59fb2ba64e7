/*
 * Builds the heading text for a list column of speed or pace values. When an activity category can
 * be found, it appends a unit suffix made from the stored speed units and that category's distance
 * units.
 */
using System.Drawing;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI;
using Resources = DravoVanSoftware.SportTracks.Properties.Resources;

namespace DravoVanSoftware.SportTracks.Plugin.Activities
{
    class PaceSpeedColumnInfo : ListItemInfo
    {
        private Common.Data.Measurement.Speed.Units units;

        /// <summary>
        /// The column is 80 wide and right-aligned, and it is created with an empty string
        /// argument. Setting bResourceIds marks the heading ids as resource ids.
        /// </summary>
        public PaceSpeedColumnInfo(string columnId, string resourceId, Common.Data.Measurement.Speed.Units units)
            : base(columnId, resourceId, "", 80, System.Drawing.StringAlignment.Far)
        {
            bResourceIds = true;
            this.units = units;
        }

        public override string Text(string columnId)
        {
            Common.Data.Fitness.IActivityCategory category = null;
            if (ActivitiesPlugin.Instance.Application != null)
            {
                category = ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter;

                // If no category filter is selected, the category matching
                // ActivityCategory.MyCategories_ID in the logbook is used instead. If neither is
                // available, the heading is returned without a unit suffix.
                if (category == null && ActivitiesPlugin.Instance.Application.Logbook != null)
                    category = ActivityCategory.FindCategoryById(ActivitiesPlugin.Instance.Application.Logbook.ActivityCategories, ActivityCategory.MyCategories_ID);
            }

            if (category != null)
                return base.Text(columnId) + " (" + Util.TextUtils.SpeedUnits(units, category.DistanceUnits) + ")";
            else
                return base.Text(columnId);
        }
    }
}
