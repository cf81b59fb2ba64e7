namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView
	{
	partial class ActivityDetailChartWithBanner
		{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
			{
			if (disposing && (components != null))
				{
				components.Dispose();
				}
			base.Dispose(disposing);
			}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
			{
			this.chartLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.chartToolbar = new ChartPageChartToolbar();
			this.chart = new DravoVanSoftware.SportTracks.UI.Controls.Chart.ActivityDetailsChart();
			this.chartBanner = new ChartPageBanner();
			this.chartPanel = new DravoVanSoftware.Common.Visuals.Panel();
			this.chartLayoutPanel.SuspendLayout();
			this.chartPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// chartLayoutPanel
			// 
			this.chartLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.chartLayoutPanel.ColumnCount = 1;
			this.chartLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.chartLayoutPanel.Controls.Add(this.chartToolbar, 0, 0);
			this.chartLayoutPanel.Controls.Add(this.chart, 0, 1);
			this.chartLayoutPanel.Location = new System.Drawing.Point(0, 23);
			this.chartLayoutPanel.Name = "chartLayoutPanel";
			this.chartLayoutPanel.RowCount = 2;
			this.chartLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
			this.chartLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.chartLayoutPanel.Size = new System.Drawing.Size(457, 316);
			this.chartLayoutPanel.TabIndex = 2;
			// 
			// chartToolbar
			// 
			this.chartToolbar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.chartToolbar.BottomBorder = true;
			this.chartToolbar.Location = new System.Drawing.Point(3, 0);
			this.chartToolbar.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
			this.chartToolbar.Name = "chartToolbar";
			this.chartToolbar.Size = new System.Drawing.Size(451, 22);
			this.chartToolbar.TabIndex = 0;
			// 
			// chart
			// 
			this.chart.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.chart.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.None;
			this.chart.IsEnableSelection = true;
			this.chart.IsShowPointValues = true;
			this.chart.Location = new System.Drawing.Point(3, 22);
			this.chart.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
			this.chart.Name = "chart";
			this.chart.Padding = new System.Windows.Forms.Padding(5);
			this.chart.ScrollGrace = 0;
			this.chart.ScrollMaxX = 0;
			this.chart.ScrollMaxY = 0;
			this.chart.ScrollMaxY2 = 0;
			this.chart.ScrollMinX = 0;
			this.chart.ScrollMinY = 0;
			this.chart.ScrollMinY2 = 0;
			this.chart.Size = new System.Drawing.Size(451, 291);
			this.chart.TabIndex = 1;
			// 
			// chartBanner
			// 
			this.chartBanner.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.chartBanner.BackColor = System.Drawing.Color.Transparent;
			this.chartBanner.HasMenuButton = true;
			this.chartBanner.Location = new System.Drawing.Point(0, 0);
			this.chartBanner.Name = "chartBanner";
			this.chartBanner.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.chartBanner.Size = new System.Drawing.Size(457, 22);
			this.chartBanner.Style = DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle.Header2;
			this.chartBanner.TabIndex = 1;
			this.chartBanner.UseStyleFont = true;
			// 
			// chartPanel
			// 
			this.chartPanel.BackColor = System.Drawing.Color.Transparent;
			this.chartPanel.BorderColor = System.Drawing.Color.Gray;
			this.chartPanel.Controls.Add(this.chartBanner);
			this.chartPanel.Controls.Add(this.chartLayoutPanel);
			this.chartPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chartPanel.HeadingBackColor = System.Drawing.Color.LightBlue;
			this.chartPanel.HeadingFont = null;
			this.chartPanel.HeadingLeftMargin = 0;
			this.chartPanel.HeadingText = null;
			this.chartPanel.HeadingTextColor = System.Drawing.Color.Black;
			this.chartPanel.HeadingTopMargin = 3;
			this.chartPanel.Location = new System.Drawing.Point(0, 0);
			this.chartPanel.Name = "chartPanel";
			this.chartPanel.Size = new System.Drawing.Size(457, 339);
			this.chartPanel.TabIndex = 3;
			// 
			// ActivityDetailChartWithBanner
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.chartPanel);
			this.Name = "ActivityDetailChartWithBanner";
			this.Size = new System.Drawing.Size(457, 339);
			this.chartLayoutPanel.ResumeLayout(false);
			this.chartPanel.ResumeLayout(false);
			this.ResumeLayout(false);

			}

		#endregion

		private ChartPageBanner chartBanner;
		private System.Windows.Forms.TableLayoutPanel chartLayoutPanel;
		private ChartPageChartToolbar chartToolbar;
		private DravoVanSoftware.SportTracks.UI.Controls.Chart.ActivityDetailsChart chart;
		private DravoVanSoftware.Common.Visuals.Panel chartPanel;
		}
	}
