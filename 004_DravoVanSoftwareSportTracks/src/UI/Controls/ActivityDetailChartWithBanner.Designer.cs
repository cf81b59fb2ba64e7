using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
   partial class ActivityDetailChartWithBanner
   {
      private System.ComponentModel.IContainer components;
      private DravoVanSoftware.SportTracks.UI.Controls.ActivityDetailChart chart;
      private DravoVanSoftware.Common.Visuals.ActionBanner bannerChart;
      private System.Windows.Forms.Panel panelChartTools;
      private DravoVanSoftware.Common.Visuals.Button btnSave;
      private DravoVanSoftware.Common.Visuals.Button btnCenter;
      private DravoVanSoftware.Common.Visuals.Button btnZoomOut;
      private DravoVanSoftware.Common.Visuals.Button btnZoomIn;
      private DravoVanSoftware.Common.Visuals.Button btnMoreCharts;
      private ToolTip toolTip;
      private DravoVanSoftware.Common.Visuals.Button btnViewMaximize;
      private DravoVanSoftware.Common.Visuals.Panel panelPage;
      private DravoVanSoftware.Common.Visuals.Button btnZoneBands;
      private DravoVanSoftware.Common.Visuals.Button btnShowLapType;

      #region Component Designer generated code

      /// <summary> 
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         this.bannerChart = new ActionBanner();
         this.btnViewMaximize = new DravoVanSoftware.Common.Visuals.Button();
         this.panelChartTools = new System.Windows.Forms.Panel();
         this.btnShowLapType = new DravoVanSoftware.Common.Visuals.Button();
         this.btnZoneBands = new DravoVanSoftware.Common.Visuals.Button();
         this.btnMoreCharts = new DravoVanSoftware.Common.Visuals.Button();
         this.btnSave = new DravoVanSoftware.Common.Visuals.Button();
         this.btnCenter = new DravoVanSoftware.Common.Visuals.Button();
         this.btnZoomOut = new DravoVanSoftware.Common.Visuals.Button();
         this.btnZoomIn = new DravoVanSoftware.Common.Visuals.Button();
         this.toolTip = new System.Windows.Forms.ToolTip(this.components);
         this.panelPage = new DravoVanSoftware.Common.Visuals.Panel();
         this.chart = new DravoVanSoftware.SportTracks.UI.Controls.ActivityDetailChart();
         this.bannerChart.SuspendLayout();
         this.panelChartTools.SuspendLayout();
         this.panelPage.SuspendLayout();
         this.SuspendLayout();
         // 
         // bannerChart
         // 
         this.bannerChart.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.bannerChart.BackColor = System.Drawing.Color.Transparent;
         this.bannerChart.Controls.Add(this.btnViewMaximize);
         this.bannerChart.HasMenuButton = true;
         this.bannerChart.Location = new System.Drawing.Point(0, 0);
         this.bannerChart.Name = "bannerChart";
         this.bannerChart.RightToLeft = RightToLeft.No;
         this.bannerChart.Size = new System.Drawing.Size(400, 22);
         this.bannerChart.Style = ActionBanner.BannerStyle.Header2;
         this.bannerChart.TabIndex = 3;
         this.bannerChart.Text = "Chart";
         this.bannerChart.UseStyleFont = true;
         // 
         // btnViewMaximize
         // 
         this.btnViewMaximize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.btnViewMaximize.BackColor = System.Drawing.Color.Transparent;
         this.btnViewMaximize.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
         this.btnViewMaximize.CenterImage = ((System.Drawing.Image)(Resources.Image_16_View_2Pane_LowerHalf));
         this.btnViewMaximize.DialogResult = System.Windows.Forms.DialogResult.None;
         this.btnViewMaximize.HyperlinkStyle = false;
         this.btnViewMaximize.ImageMargin = 2;
         this.btnViewMaximize.LeftImage = null;
         this.btnViewMaximize.Location = new System.Drawing.Point(353, 1);
         this.btnViewMaximize.Name = "btnViewMaximize";
         this.btnViewMaximize.PushStyle = true;
         this.btnViewMaximize.RightImage = null;
         this.btnViewMaximize.Size = new System.Drawing.Size(21, 21);
         this.btnViewMaximize.TabIndex = 1;
         this.btnViewMaximize.TextAlign = System.Drawing.StringAlignment.Center;
         this.btnViewMaximize.TextLeftMargin = 2;
         this.btnViewMaximize.TextRightMargin = 2;
         // 
         // panelChartTools
         // 
         this.panelChartTools.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.panelChartTools.Controls.Add(this.btnShowLapType);
         this.panelChartTools.Controls.Add(this.btnZoneBands);
         this.panelChartTools.Controls.Add(this.btnMoreCharts);
         this.panelChartTools.Controls.Add(this.btnSave);
         this.panelChartTools.Controls.Add(this.btnCenter);
         this.panelChartTools.Controls.Add(this.btnZoomOut);
         this.panelChartTools.Controls.Add(this.btnZoomIn);
         this.panelChartTools.Location = new System.Drawing.Point(0, 22);
         this.panelChartTools.Name = "panelChartTools";
         this.panelChartTools.Size = new System.Drawing.Size(400, 23);
         this.panelChartTools.TabIndex = 5;
         // 
         // btnShowLapType
         // 
         this.btnShowLapType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.btnShowLapType.BackColor = System.Drawing.Color.Transparent;
         this.btnShowLapType.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
         this.btnShowLapType.CenterImage = ((System.Drawing.Image)(Resources.Image_16_SelectLapMarkerType));
         this.btnShowLapType.DialogResult = System.Windows.Forms.DialogResult.None;
         this.btnShowLapType.HyperlinkStyle = false;
         this.btnShowLapType.ImageMargin = 2;
         this.btnShowLapType.LeftImage = null;
         this.btnShowLapType.Location = new System.Drawing.Point(224, 1);
         this.btnShowLapType.Name = "btnShowLapType";
         this.btnShowLapType.PushStyle = true;
         this.btnShowLapType.RightImage = null;
         this.btnShowLapType.Size = new System.Drawing.Size(21, 21);
         this.btnShowLapType.TabIndex = 29;
         this.btnShowLapType.TextAlign = System.Drawing.StringAlignment.Center;
         this.btnShowLapType.TextLeftMargin = 2;
         this.btnShowLapType.TextRightMargin = 2;
         // 
         // btnZoneBands
         // 
         this.btnZoneBands.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.btnZoneBands.BackColor = System.Drawing.Color.Transparent;
         this.btnZoneBands.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
         this.btnZoneBands.CenterImage = ((System.Drawing.Image)(Resources.Image_16_ChartZoneBand));
         this.btnZoneBands.DialogResult = System.Windows.Forms.DialogResult.None;
         this.btnZoneBands.HyperlinkStyle = false;
         this.btnZoneBands.ImageMargin = 2;
         this.btnZoneBands.LeftImage = null;
         this.btnZoneBands.Location = new System.Drawing.Point(250, 1);
         this.btnZoneBands.Name = "btnZoneBands";
         this.btnZoneBands.PushStyle = true;
         this.btnZoneBands.RightImage = null;
         this.btnZoneBands.Size = new System.Drawing.Size(21, 21);
         this.btnZoneBands.TabIndex = 28;
         this.btnZoneBands.TextAlign = System.Drawing.StringAlignment.Center;
         this.btnZoneBands.TextLeftMargin = 2;
         this.btnZoneBands.TextRightMargin = 2;
         // 
         // btnMoreCharts
         // 
         this.btnMoreCharts.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.btnMoreCharts.BackColor = System.Drawing.Color.Transparent;
         this.btnMoreCharts.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
         this.btnMoreCharts.CenterImage = ((System.Drawing.Image)(Resources.Image_16_Chart));
         this.btnMoreCharts.DialogResult = System.Windows.Forms.DialogResult.None;
         this.btnMoreCharts.Enabled = false;
         this.btnMoreCharts.HyperlinkStyle = false;
         this.btnMoreCharts.ImageMargin = 2;
         this.btnMoreCharts.LeftImage = null;
         this.btnMoreCharts.Location = new System.Drawing.Point(276, 1);
         this.btnMoreCharts.Name = "btnMoreCharts";
         this.btnMoreCharts.PushStyle = true;
         this.btnMoreCharts.RightImage = null;
         this.btnMoreCharts.Size = new System.Drawing.Size(21, 21);
         this.btnMoreCharts.TabIndex = 25;
         this.btnMoreCharts.TextAlign = System.Drawing.StringAlignment.Center;
         this.btnMoreCharts.TextLeftMargin = 2;
         this.btnMoreCharts.TextRightMargin = 2;
         // 
         // btnSave
         // 
         this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.btnSave.BackColor = System.Drawing.Color.Transparent;
         this.btnSave.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
         this.btnSave.CenterImage = null;
         this.btnSave.DialogResult = System.Windows.Forms.DialogResult.None;
         this.btnSave.Enabled = false;
         this.btnSave.HyperlinkStyle = false;
         this.btnSave.ImageMargin = 2;
         this.btnSave.LeftImage = null;
         this.btnSave.Location = new System.Drawing.Point(303, 1);
         this.btnSave.Name = "btnSave";
         this.btnSave.PushStyle = true;
         this.btnSave.RightImage = null;
         this.btnSave.Size = new System.Drawing.Size(21, 21);
         this.btnSave.TabIndex = 24;
         this.btnSave.TextAlign = System.Drawing.StringAlignment.Center;
         this.btnSave.TextLeftMargin = 2;
         this.btnSave.TextRightMargin = 2;
         // 
         // btnCenter
         // 
         this.btnCenter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.btnCenter.BackColor = System.Drawing.Color.Transparent;
         this.btnCenter.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
         this.btnCenter.CenterImage = ((System.Drawing.Image)(Resources.Image_16_CenterChart));
         this.btnCenter.DialogResult = System.Windows.Forms.DialogResult.None;
         this.btnCenter.Enabled = false;
         this.btnCenter.HyperlinkStyle = false;
         this.btnCenter.ImageMargin = 2;
         this.btnCenter.LeftImage = null;
         this.btnCenter.Location = new System.Drawing.Point(330, 1);
         this.btnCenter.Name = "btnCenter";
         this.btnCenter.PushStyle = true;
         this.btnCenter.RightImage = null;
         this.btnCenter.Size = new System.Drawing.Size(21, 21);
         this.btnCenter.TabIndex = 25;
         this.btnCenter.TextAlign = System.Drawing.StringAlignment.Center;
         this.btnCenter.TextLeftMargin = 2;
         this.btnCenter.TextRightMargin = 2;
         // 
         // btnZoomOut
         // 
         this.btnZoomOut.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.btnZoomOut.BackColor = System.Drawing.Color.Transparent;
         this.btnZoomOut.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
         this.btnZoomOut.CenterImage = ((System.Drawing.Image)(Resources.Image_16_ZoomOut));
         this.btnZoomOut.DialogResult = System.Windows.Forms.DialogResult.None;
         this.btnZoomOut.Enabled = false;
         this.btnZoomOut.HyperlinkStyle = false;
         this.btnZoomOut.ImageMargin = 2;
         this.btnZoomOut.LeftImage = null;
         this.btnZoomOut.Location = new System.Drawing.Point(354, 1);
         this.btnZoomOut.Name = "btnZoomOut";
         this.btnZoomOut.PushStyle = true;
         this.btnZoomOut.RightImage = null;
         this.btnZoomOut.Size = new System.Drawing.Size(21, 21);
         this.btnZoomOut.TabIndex = 26;
         this.btnZoomOut.TextAlign = System.Drawing.StringAlignment.Center;
         this.btnZoomOut.TextLeftMargin = 2;
         this.btnZoomOut.TextRightMargin = 2;
         // 
         // btnZoomIn
         // 
         this.btnZoomIn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.btnZoomIn.BackColor = System.Drawing.Color.Transparent;
         this.btnZoomIn.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
         this.btnZoomIn.CenterImage = ((System.Drawing.Image)(Resources.Image_16_ZoomIn));
         this.btnZoomIn.DialogResult = System.Windows.Forms.DialogResult.None;
         this.btnZoomIn.Enabled = false;
         this.btnZoomIn.HyperlinkStyle = false;
         this.btnZoomIn.ImageMargin = 2;
         this.btnZoomIn.LeftImage = null;
         this.btnZoomIn.Location = new System.Drawing.Point(377, 1);
         this.btnZoomIn.Name = "btnZoomIn";
         this.btnZoomIn.PushStyle = true;
         this.btnZoomIn.RightImage = null;
         this.btnZoomIn.Size = new System.Drawing.Size(21, 21);
         this.btnZoomIn.TabIndex = 27;
         this.btnZoomIn.TextAlign = System.Drawing.StringAlignment.Center;
         this.btnZoomIn.TextLeftMargin = 2;
         this.btnZoomIn.TextRightMargin = 2;
         // 
         // panelPage
         // 
         this.panelPage.BackColor = System.Drawing.Color.Transparent;
         this.panelPage.BorderColor = Color.Gray;
         this.panelPage.Controls.Add(this.bannerChart);
         this.panelPage.Controls.Add(this.chart);
         this.panelPage.Controls.Add(this.panelChartTools);
         this.panelPage.Dock = System.Windows.Forms.DockStyle.Fill;
         this.panelPage.HeadingBackColor = System.Drawing.Color.LightBlue;
         this.panelPage.HeadingFont = null;
         this.panelPage.HeadingLeftMargin = 0;
         this.panelPage.HeadingText = null;
         this.panelPage.HeadingTextColor = System.Drawing.Color.Black;
         this.panelPage.HeadingTopMargin = 3;
         this.panelPage.Location = new System.Drawing.Point(0, 0);
         this.panelPage.Name = "panelPage";
         this.panelPage.Size = new System.Drawing.Size(400, 400);
         this.panelPage.TabIndex = 6;
         // 
         // chart
         // 
         this.chart.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.chart.CanSelectMoreCharts = true;
         this.chart.Location = new System.Drawing.Point(2, 47);
         this.chart.Name = "chart";
         this.chart.ReadOnly = true;
         this.chart.Size = new System.Drawing.Size(395, 350);
         this.chart.TabIndex = 4;
         this.chart.ZoneCategory = null;
         // 
         // ActivityDetailChartWithBanner
         // 
         this.Controls.Add(this.panelPage);
         this.Name = "ActivityDetailChartWithBanner";
         this.Size = new System.Drawing.Size(400, 400);
         this.bannerChart.ResumeLayout(false);
         this.panelChartTools.ResumeLayout(false);
         this.panelPage.ResumeLayout(false);
         this.ResumeLayout(false);

      }

      #endregion
   }
}
