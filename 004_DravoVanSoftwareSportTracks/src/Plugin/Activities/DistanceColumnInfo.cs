/*
 * Column header for distance values. It appends the distance-unit abbreviation of the current
 * category filter, or of the category found by ActivityCategory.MyCategories_ID when no filter is
 * chosen.
 */
using System.Drawing;
using System.ComponentModel;

using DravoVanSoftware.SportTracks;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;

namespace DravoVanSoftware.SportTracks.Plugin.Activities
{
    class DistanceColumnInfo : ListItemInfo
    {
        public DistanceColumnInfo(string columnId, string resourceId, int width, StringAlignment alignment)
            : base(columnId, resourceId, "", width, alignment)
        {
            this.bResourceIds = true;
        }

        public override string Text(string columnId)
        {
            // Stays null when there is no application or logbook, and the header is then the plain
            // base text.
            IActivityCategory activityCategory = null;
            if (ActivitiesPlugin.Instance.Application != null)
            {
                //Pick the Category from the control if there is one.  
                activityCategory = ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter;
                //If that's null, try the default category.
                if (activityCategory == null && ActivitiesPlugin.Instance.Application.Logbook != null)
                {
                    activityCategory = ActivityCategory.FindCategoryById(ActivitiesPlugin.Instance.Application.Logbook.ActivityCategories, ActivityCategory.MyCategories_ID);
                }
            }
            if (activityCategory != null)
            {
                // The unit follows the category, not the system preferences, so the same column
                // can show different units for different filters.
                return base.Text(columnId) + " (" + Length.LabelAbbr(activityCategory.DistanceUnits) + ")";
            }
            else
            {
                return base.Text(columnId);
            }
        }
    }
}
