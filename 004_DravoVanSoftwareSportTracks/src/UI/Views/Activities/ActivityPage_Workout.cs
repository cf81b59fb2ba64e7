/*
 * Supplies the heart-rate-zone parts of the shared zone page. Columns, table height and chart
 * choices come from the plugin's workout page options, categories from the logbook's heart rate
 * zones and the chosen category from the display options. ActivityZonePageBase does the rest, and
 * its constructor reads these members before any subclass constructor body runs.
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
    /// Workout page: the activity's time and distance in each heart rate zone, and its heart rate chart.
    /// </summary>
    internal class ActivityPage_Workout : ActivityZonePageBase
    {
        public override string PageName
        {
            get { return Properties.Resources.UI_Views_Activities_ActivityPage_Workout_Title; }
        }

        protected override ListOptionsBase ListOptions
        {
            get { return ActivitiesPlugin.Instance.WorkoutPageOptions; }
        }

        protected override IDictionary<string, IListColumnDefinition> AllColumns(IActivity activity)
        {
            return ActivitiesPlugin.Instance.WorkoutPageOptions.AllColumns(activity);
        }

        protected override ActivityChartBase.ChartType ChartType
        {
            get { return ActivitiesPlugin.Instance.WorkoutPageOptions.ChartType; }
            // Stored in the plugin options, so every workout page shares and keeps the last chart
            // type chosen.
            set { ActivitiesPlugin.Instance.WorkoutPageOptions.ChartType = value; }
        }

        protected override IList<ActivityDetailChart.SecondaryChartType> SecondaryCharts
        {
            get { return ActivitiesPlugin.Instance.WorkoutPageOptions.SecondaryCharts; }
            set { ActivitiesPlugin.Instance.WorkoutPageOptions.SecondaryCharts = value; }
        }

        protected override ActivityChartBase.ChartType[] MenuCharts
        {
            get
            {
                // A new array is built on each read; the base reads it once, in its constructor.
                return new ActivityChartBase.ChartType[] {
                    ActivityChartBase.ChartType.HeartRateDistance,
                    ActivityChartBase.ChartType.HeartRateTime,
                    ActivityChartBase.ChartType.HeartRatePercentDistance,
                    ActivityChartBase.ChartType.HeartRatePercentTime,
                    ActivityChartBase.ChartType.ZoneDistance,
                    ActivityChartBase.ChartType.ZoneTime
                };
            }
        }

        protected override IZoneCategoryList ZoneCategories
        {
            // Null without an application; the base then shows no zones and offers no choice of
            // category.
            get { return Logbook == null ? null : Logbook.HeartRateZones; }
        }

        protected override IZoneCategory SelectedZoneCategory
        {
            get { return DisplayOptions.SelectedHeartRateZone; }
            // Used only when DisplayOptions is not null, which the base checks before calling the
            // getter.
            set { DisplayOptions.SelectedHeartRateZone = value; }
        }

        protected override ZoneCategoryInfo GetZoneInfo(ActivityInfo info, IZoneCategory category)
        {
            // Its Zones become the table rows, and it also feeds the zone charts.
            return info.HeartRateZoneInfo(category);
        }

        protected override string RangeText(IActivity activity, INamedLowHighZone zone)
        {
            return HeartRateZone.RangeText(zone);
        }
    }
}
