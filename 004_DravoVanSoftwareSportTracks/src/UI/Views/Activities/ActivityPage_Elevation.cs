/*
 * Supplies the climb-zone parts of the shared zone page. Options and chart choices come from the
 * plugin's elevation page options, categories from the logbook's climb zones and the chosen
 * category from the display options; ActivityZonePageBase drives the table, the chart and the
 * route from them. The base constructor already reads ListOptions, ChartType, SecondaryCharts and
 * MenuCharts, so these members use no instance state.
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
    /// Elevation page: the activity's time and distance in each climb zone, and its elevation chart.
    /// </summary>
    internal class ActivityPage_Elevation : ActivityZonePageBase
    {
        public override string PageName
        {
            get { return Properties.Resources.UI_Views_Activities_ActivityPage_Elevation_Title; }
        }

        protected override ListOptionsBase ListOptions
        {
            // The base class reads and writes this page's columns, widths, locked column count and
            // table height here.
            get { return ActivitiesPlugin.Instance.ElevationPageOptions; }
        }

        protected override IDictionary<string, IListColumnDefinition> AllColumns(IActivity activity)
        {
            return ActivitiesPlugin.Instance.ElevationPageOptions.AllColumns(activity);
        }

        protected override ActivityChartBase.ChartType ChartType
        {
            get { return ActivitiesPlugin.Instance.ElevationPageOptions.ChartType; }
            // Stored in the plugin options, so a chart type picked on one elevation page is the
            // one the next elevation page starts with.
            set { ActivitiesPlugin.Instance.ElevationPageOptions.ChartType = value; }
        }

        protected override IList<ActivityDetailChart.SecondaryChartType> SecondaryCharts
        {
            get { return ActivitiesPlugin.Instance.ElevationPageOptions.SecondaryCharts; }
            set { ActivitiesPlugin.Instance.ElevationPageOptions.SecondaryCharts = value; }
        }

        protected override ActivityChartBase.ChartType[] MenuCharts
        {
            get
            {
                // A new array is built on each read; the base reads it once, in its constructor.
                return new ActivityChartBase.ChartType[] {
                    ActivityChartBase.ChartType.ElevationDistance,
                    ActivityChartBase.ChartType.ElevationTime,
                    ActivityChartBase.ChartType.GradeDistance,
                    ActivityChartBase.ChartType.GradeTime,
                    ActivityChartBase.ChartType.ZoneDistance,
                    ActivityChartBase.ChartType.ZoneTime
                };
            }
        }

        protected override IZoneCategoryList ZoneCategories
        {
            // Null without an application; the base then offers no choice of category and shows an
            // empty table.
            get { return Logbook == null ? null : Logbook.ClimbZones; }
        }

        protected override IZoneCategory SelectedZoneCategory
        {
            get { return DisplayOptions.SelectedClimbZone; }
            // Used only when DisplayOptions is not null, which the base checks before calling the
            // getter.
            set { DisplayOptions.SelectedClimbZone = value; }
        }

        protected override ZoneCategoryInfo GetZoneInfo(ActivityInfo info, IZoneCategory category)
        {
            // Its Zones become the table rows, and it also feeds the zone charts.
            return info.ClimbZoneInfo(category);
        }

        protected override string RangeText(IActivity activity, INamedLowHighZone zone)
        {
            // Never called for the total row; the base leaves that row's range cell empty.
            return ClimbZone.RangeText(zone);
        }
    }
}
