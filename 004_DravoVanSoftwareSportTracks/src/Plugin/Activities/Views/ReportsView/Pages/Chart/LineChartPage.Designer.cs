namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Pages.Chart
{
    partial class LineChartPage
    {
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.chart = new DravoVanSoftware.SportTracks.UI.Controls.Chart.ActivityReportLineChart();
            this.chartLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.chartToolbar = new DravoVanSoftware.SportTracks.UI.Controls.Chart.ConfiguredChartToolBar();
            this.chartPanel = new DravoVanSoftware.Common.Visuals.Panel();
            this.chartLayoutPanel.SuspendLayout();
            this.chartPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // chart
            // 
            this.chart.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chart.BackColor = System.Drawing.Color.Transparent;
            this.chart.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.None;
            this.chart.Location = new System.Drawing.Point(3, 23);
            this.chart.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.chart.Name = "chart";
            this.chart.Padding = new System.Windows.Forms.Padding(5);
            this.chart.Size = new System.Drawing.Size(594, 374);
            this.chart.TabIndex = 0;
            // 
            // chartLayoutPanel
            // 
            this.chartLayoutPanel.ColumnCount = 1;
            this.chartLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.chartLayoutPanel.Controls.Add(this.chart, 0, 1);
            this.chartLayoutPanel.Controls.Add(this.chartToolbar, 0, 0);
            this.chartLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chartLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.chartLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.chartLayoutPanel.Name = "chartLayoutPanel";
            this.chartLayoutPanel.RowCount = 2;
            this.chartLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.chartLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.chartLayoutPanel.Size = new System.Drawing.Size(600, 400);
            this.chartLayoutPanel.TabIndex = 1;
            // 
            // chartToolbar
            // 
            this.chartToolbar.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chartToolbar.BottomBorder = true;
            this.chartToolbar.Location = new System.Drawing.Point(3, 2);
            this.chartToolbar.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.chartToolbar.Name = "chartToolbar";
            this.chartToolbar.Size = new System.Drawing.Size(594, 22);
            this.chartToolbar.TabIndex = 1;
            // 
            // chartPanel
            // 
            this.chartPanel.BackColor = System.Drawing.Color.Transparent;
            this.chartPanel.BorderColor = System.Drawing.Color.Gray;
            this.chartPanel.Controls.Add(this.chartLayoutPanel);
            this.chartPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chartPanel.HeadingBackColor = System.Drawing.Color.LightBlue;
            this.chartPanel.HeadingFont = null;
            this.chartPanel.HeadingLeftMargin = 0;
            this.chartPanel.HeadingText = null;
            this.chartPanel.HeadingTextColor = System.Drawing.Color.Black;
            this.chartPanel.HeadingTopMargin = 3;
            this.chartPanel.Location = new System.Drawing.Point(0, 0);
            this.chartPanel.Margin = new System.Windows.Forms.Padding(0);
            this.chartPanel.Name = "chartPanel";
            this.chartPanel.Size = new System.Drawing.Size(600, 400);
            this.chartPanel.TabIndex = 2;
            // 
            // LineChartPage
            // 
            this.Controls.Add(this.chartPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "LineChartPage";
            this.chartLayoutPanel.ResumeLayout(false);
            this.chartPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
