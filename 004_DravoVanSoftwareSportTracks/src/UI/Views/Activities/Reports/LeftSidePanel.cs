using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI.Controls;

namespace DravoVanSoftware.SportTracks.UI.Views.Activities.Reports
{
    /// <summary>
    /// Left side of the report view's lower half: the report chart of the listed activities under
    /// a banner whose view state button maximizes or restores this side. The chart settings come
    /// from the shown report and are written back into it when the report is saved.
    /// </summary>
    internal class LeftSidePanel : UserControl
    {
        private ViewPanelBanner banner;
        private ActivityReportChart chart;
        private IList<IActivity> activities = new List<IActivity>();
        private ActivityReportChart.ChartTypes chartType;
        private ActivityReportChart.IChartVariable valueVariable;
        private ActivityReportChart.IChartVariable byVariable;

        public LeftSidePanel()
        {
            InitializeComponent();
            ActivityReportChart.GetDefaultChartParameters(out chartType, out valueVariable, out byVariable);
            banner.Text = Properties.Resources.UI_Views_Activities_Reports_PageChart_Title;
            banner.ViewStateButtonClicked += new EventHandler(banner_ViewStateButtonClicked);
        }

        /// <summary>
        /// Layout state of this side; the banner button shows its image.
        /// </summary>
        public ViewPanel.PanelState ViewState
        {
            get { return banner.ViewState; }
            set { banner.ViewState = value; }
        }

        public event EventHandler MaximizeViewButtonClick;

        public void ThemeChanged(ITheme visualTheme)
        {
            banner.ThemeChanged(visualTheme);
            chart.ThemeChanged(visualTheme);
        }

        public void UICultureChanged(CultureInfo culture)
        {
            banner.Text = Properties.Resources.UI_Views_Activities_Reports_PageChart_Title;
            chart.RefreshData();
        }

        /// <summary>
        /// Takes the report's chart type, variables and secondary charts and redraws the chart
        /// with the activities last given.
        /// </summary>
        public void ShowReport(ActivityReport report)
        {
            chartType = report.ChartType;
            valueVariable = report.ChartValueVariable;
            byVariable = report.ChartByVariable;
            chart.SetParameters(activities, chartType, valueVariable, byVariable,
                new List<ActivityReportChart.IChartVariable>(report.ChartSecondaryVariables));
        }

        /// <summary>
        /// Writes the chart settings shown, including the secondary charts the user picked, into
        /// the report.
        /// </summary>
        public void SaveReportOptions(ActivityReport report)
        {
            report.ChartType = chartType;
            report.ChartValueVariable = valueVariable;
            report.ChartByVariable = byVariable;
            report.ChartSecondaryVariables.Clear();
            foreach (ActivityReportChart.IChartVariable variable in chart.SecondaryCharts)
                report.ChartSecondaryVariables.Add(variable);
        }

        public void SetActivities(IList<IActivity> allActivities, IList<IActivity> selectedActivities)
        {
            activities = allActivities;
            chart.SetParameters(activities, chartType, valueVariable, byVariable);
        }

        /// <summary>
        /// The chart plots totals of all listed activities, so a change of selection leaves it as
        /// it is.
        /// </summary>
        public void SetSelected(IList<IActivity> selectedActivities)
        {
        }

        private void banner_ViewStateButtonClicked(object sender, EventArgs e)
        {
            if (MaximizeViewButtonClick != null)
                MaximizeViewButtonClick(this, e);
        }

        private void InitializeComponent()
        {
            this.banner = new ViewPanelBanner();
            this.chart = new ActivityReportChart();
            this.SuspendLayout();
            // 
            // banner
            // 
            this.banner.BackColor = Color.Transparent;
            this.banner.Dock = DockStyle.Top;
            this.banner.HasMenuButton = false;
            this.banner.Location = new Point(0, 0);
            this.banner.Name = "banner";
            this.banner.Size = new Size(400, 24);
            this.banner.Style = ActionBanner.BannerStyle.Default;
            this.banner.TabIndex = 0;
            this.banner.UseStyleFont = true;
            // 
            // chart
            // 
            this.chart.Dock = DockStyle.Fill;
            this.chart.Location = new Point(0, 24);
            this.chart.Name = "chart";
            this.chart.Size = new Size(400, 309);
            this.chart.TabIndex = 1;
            // 
            // LeftSidePanel
            // 
            this.Controls.Add(this.chart);
            this.Controls.Add(this.banner);
            this.Name = "LeftSidePanel";
            this.Size = new Size(400, 333);
            this.ResumeLayout(false);
        }
    }
}
