/*
 * Supplies the speed-zone parts of the shared zone page. Its options come from the plugin's speed
 * page options, its categories from the logbook's speed zones and the chosen category from the
 * display options. Unlike the other zone pages, its title and range text follow the speed units of
 * the activity's category, so the same page reads as speed or as pace. The base constructor reads
 * these members before any subclass constructor body runs.
 */
using System.Collections.Generic;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.UI.Controls;

namespace DravoVanSoftware.SportTracks.UI.Views.Activities
{
    /// <summary>
    /// Speed page: the activity's time and distance in each speed zone, and its speed chart.
    /// </summary>
    internal class ActivityPage_Speed : ActivityZonePageBase
    {
        public override string PageName
        {
            // Reads as pace only when an activity is shown and its category uses pace units. With
            // no activity it reads as speed.
            get { return PageActivity != null && PageActivity.Category.SpeedUnits == Common.Data.Measurement.Speed.Units.Pace ? CommonResources.Text.LabelPace : CommonResources.Text.LabelSpeed; }
        }

        protected override ListOptionsBase ListOptions
        {
            get { return ActivitiesPlugin.Instance.SpeedPageOptions; }
        }

        protected override IDictionary<string, IListColumnDefinition> AllColumns(IActivity activity)
        {
            return ActivitiesPlugin.Instance.SpeedPageOptions.AllColumns(activity);
        }

        protected override ActivityChartBase.ChartType ChartType
        {
            get { return ActivitiesPlugin.Instance.SpeedPageOptions.ChartType; }
            // Stored in the plugin options, so every speed page shares the last chart type chosen.
            set { ActivitiesPlugin.Instance.SpeedPageOptions.ChartType = value; }
        }

        protected override IList<ActivityDetailChart.SecondaryChartType> SecondaryCharts
        {
            get { return ActivitiesPlugin.Instance.SpeedPageOptions.SecondaryCharts; }
            set { ActivitiesPlugin.Instance.SpeedPageOptions.SecondaryCharts = value; }
        }

        protected override ActivityChartBase.ChartType[] MenuCharts
        {
            get
            {
                // A new array is built on each read; the base reads it once, in its constructor.
                return new ActivityChartBase.ChartType[] {
                    ActivityChartBase.ChartType.SpeedDistance,
                    ActivityChartBase.ChartType.SpeedTime,
                    ActivityChartBase.ChartType.ZoneDistance,
                    ActivityChartBase.ChartType.ZoneTime
                };
            }
        }

        protected override IZoneCategoryList ZoneCategories
        {
            // Null without an application, which leaves the table empty and hides the choice of
            // category.
            get { return Logbook == null ? null : Logbook.SpeedZones; }
        }

        protected override IZoneCategory SelectedZoneCategory
        {
            get { return DisplayOptions.SelectedSpeedZone; }
            set { DisplayOptions.SelectedSpeedZone = value; }
        }

        protected override ZoneCategoryInfo GetZoneInfo(ActivityInfo info, IZoneCategory category)
        {
            return info.SpeedZoneInfo(category);
        }

        protected override string RangeText(IActivity activity, INamedLowHighZone zone)
        {
            // The distance passed follows the units: a pace category gives its pace distance and a
            // speed category its speed distance, so each row's range matches how that category
            // shows speed.
            return SpeedZone.RangeText(zone, activity.Category.SpeedUnits,
                activity.Category.SpeedUnits == Common.Data.Measurement.Speed.Units.Pace ? activity.Category.PaceDistance : activity.Category.SpeedDistance);
        }
    }
}
