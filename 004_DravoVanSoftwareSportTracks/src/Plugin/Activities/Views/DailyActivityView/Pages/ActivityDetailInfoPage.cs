/*
 * Shows the selected activity in a detail chart with a banner that fills the page. The constructor
 * loads the chart choices and the default chart type from the plugin, starts in the lower-half
 * state and wires two events. The banner's layout button toggles PageMaximized, whose setter keeps
 * the chart's state in step. The chart-tools choice is written to the plugin-wide setting, and
 * ShowPage reads it back each time the page is shown. RefreshControls, which the base page calls
 * when a shown activity changes, hands the selected activity to the chart.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using static DravoVanSoftware.SportTracks.UI.ViewPanel;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Pages
{
    /// <summary>
    /// Details page of the daily activity view: the selected activity's data tracks (speed,
    /// heart rate, elevation, ...) over time or distance in the detail chart, with its laps.
    /// </summary>
    internal class ActivityDetailInfoPage : ActivityDetailPage
    {
        private IContainer components;
        private ActivityDetailChartWithBanner chart;

        public ActivityDetailInfoPage()
            : base(new Guid("9a4f61d2-0c3b-47e8-b5a6-1e2d7c8f9b30"))
        {
            InitializeComponent();

            chart.AvailableCharts = ActivitiesPlugin.Instance.StandardDetailChartProviders;
            chart.ChartType = ActivitiesPlugin.Instance.DefaultDetailChartProvider;
            chart.ViewState = PanelState.Panel2LowerHalf;
            // The handler reads the state before changing it. In the lower half the page is
            // maximized; when maximized it returns to the lower half. The PageMaximized setter
            // then updates chart.ViewState.
            chart.ViewStateButtonClick += delegate(object sender, EventArgs e)
            {
                // Pressing the button in the lower half maximizes the page.
                PageMaximized = chart.ViewState == PanelState.Panel2LowerHalf;
            };
            // Storing the choice on the plugin instance keeps it after this page is hidden,
            // because ShowPage copies it back onto the chart.
            chart.ShowChartToolsChanged += delegate(object sender, EventArgs e)
            {
                ActivitiesPlugin.Instance.ShowChartTools = chart.ShowChartTools;
            };
        }

        public override string PageName
        {
            get { return CommonResources.Text.LabelDetails; }
        }

        public override void ThemeChanged(ITheme visualTheme)
        {
            base.ThemeChanged(visualTheme);
            chart.ThemeChanged(visualTheme);
        }

        public override void UICultureChanged(CultureInfo culture)
        {
            base.UICultureChanged(culture);
            chart.UICultureChanged(culture);
        }

        public override void ShowPage(string bookmark)
        {
            base.ShowPage(bookmark);
            // This reapplies the plugin-wide setting, so a change made while the page was hidden
            // shows up.
            chart.ShowChartTools = ActivitiesPlugin.Instance.ShowChartTools;
        }

        public override bool PageMaximized
        {
            get { return base.PageMaximized; }
            set
            {
                base.PageMaximized = value;
                // This keeps the banner button's image in step even when maximizing is set from
                // outside the page.
                chart.ViewState = value ? PanelState.Maximized : PanelState.Panel2LowerHalf;
            }
        }

        protected override void RefreshControls()
        {
            base.RefreshControls();
            // The second argument to SetActivity is passed as null.
            chart.SetActivity(SelectedActivity, null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.chart = new ActivityDetailChartWithBanner();
            this.SuspendLayout();
            this.chart.Dock = DockStyle.Fill;
            this.chart.Location = new System.Drawing.Point(0, 0);
            this.chart.Name = "chart";
            this.chart.Size = new System.Drawing.Size(400, 279);
            this.chart.TabIndex = 0;
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.chart);
            this.Name = "ActivityDetailInfoPage";
            this.Size = new System.Drawing.Size(400, 279);
            this.ResumeLayout(false);
        }
    }
}
