/*
 * Banner controller for activity detail charts that puts the chart-type menu in a fixed order:
 * time and distance charts first, then a separator, then zone charts. It overrides only the
 * menu-building step of ChartTypeBannerController.
 */
using System.Collections.Generic;

using System.Windows.Forms;

using DravoVanSoftware.SportTracks.UI.Controls.Chart;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView
{
    class ChartPageBannerController : ChartTypeBannerController<IActivityDetailsChartDataProvider>
    {
        public ChartPageBannerController(DravoVanSoftware.Common.Visuals.ActionBanner banner, ConfiguredChart<IActivityDetailsChartDataProvider> chart)
            : base(banner, chart)
        {
        }
        /// <summary>
        /// Types whose XAxisType is neither Time, Distance nor Zone never appear in the menu. The
        /// separator is added even when one of the two groups is empty.
        /// </summary>
        protected override void AddChartTypeMenuItems(ContextMenuStrip menu, IList<IActivityDetailsChartDataProvider> types)
        {
            foreach (IActivityDetailsChartDataProvider type in types)
                if (type.XAxisType == ActivityCharts.DetailChartXAxisType.Time || 
                    type.XAxisType == ActivityCharts.DetailChartXAxisType.Distance)
                {
                    AddChartTypeMenuItem(menu, type);
                }

            menu.Items.Add(new ToolStripSeparator());
 
            foreach (IActivityDetailsChartDataProvider type in types)
                if (type.XAxisType == ActivityCharts.DetailChartXAxisType.Zone)
                {
                    AddChartTypeMenuItem(menu, type);
                }
        }        
    }
}
