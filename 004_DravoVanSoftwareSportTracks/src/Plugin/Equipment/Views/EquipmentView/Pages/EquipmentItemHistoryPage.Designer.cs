namespace DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView.Pages
{
    partial class EquipmentItemHistoryPage
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.SplitContainer mainSplitContainer;
        private EquipmentItemActivitiesList activitiesList;
        private DravoVanSoftware.SportTracks.UI.Controls.Chart.EquipmentUseChart chart;
        private DravoVanSoftware.SportTracks.UI.Controls.Chart.ConfiguredChartToolBar chartToolbar;
        private DravoVanSoftware.Common.Visuals.Panel chartPanel;
        protected DravoVanSoftware.Common.Visuals.ActionBanner chartBanner;
        protected DravoVanSoftware.Common.Visuals.Button maximizeViewButton;
        private System.Windows.Forms.TableLayoutPanel chartLayoutPanel;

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
            this.mainSplitContainer = new System.Windows.Forms.SplitContainer();
            this.activitiesList = new DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView.Pages.EquipmentItemActivitiesList();
            this.chartPanel = new DravoVanSoftware.Common.Visuals.Panel();
            this.chartLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.chart = new DravoVanSoftware.SportTracks.UI.Controls.Chart.EquipmentUseChart();
            this.chartToolbar = new DravoVanSoftware.SportTracks.UI.Controls.Chart.ConfiguredChartToolBar();
            this.chartBanner = new DravoVanSoftware.Common.Visuals.ActionBanner();
            this.maximizeViewButton = new DravoVanSoftware.Common.Visuals.Button();
            this.mainSplitContainer.Panel1.SuspendLayout();
            this.mainSplitContainer.Panel2.SuspendLayout();
            this.mainSplitContainer.SuspendLayout();
            this.chartPanel.SuspendLayout();
            this.chartLayoutPanel.SuspendLayout();
            this.chartBanner.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainSplitContainer
            // 
            this.mainSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.mainSplitContainer.Location = new System.Drawing.Point(0, 0);
            this.mainSplitContainer.Name = "mainSplitContainer";
            this.mainSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // mainSplitContainer.Panel1
            // 
            this.mainSplitContainer.Panel1.Controls.Add(this.activitiesList);
            // 
            // mainSplitContainer.Panel2
            // 
            this.mainSplitContainer.Panel2.Controls.Add(this.chartPanel);
            this.mainSplitContainer.Size = new System.Drawing.Size(600, 300);
            this.mainSplitContainer.SplitterDistance = 150;
            this.mainSplitContainer.SplitterWidth = 3;
            this.mainSplitContainer.TabIndex = 0;
            // 
            // activitiesList
            // 
            this.activitiesList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.activitiesList.BackColor = System.Drawing.Color.Transparent;
            this.activitiesList.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.SmallRoundShadow;
            this.activitiesList.CheckBoxes = false;
            this.activitiesList.DefaultIndent = 15;
            this.activitiesList.DefaultRowHeight = -1;
            this.activitiesList.GroupBy = "";
            this.activitiesList.HeaderRowHeight = 21;
            this.activitiesList.Location = new System.Drawing.Point(0, 0);
            this.activitiesList.MultiSelect = false;
            this.activitiesList.Name = "activitiesList";
            this.activitiesList.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.Auto;
            this.activitiesList.NumLockedColumns = 0;
            this.activitiesList.RowAlternatingColors = true;
            this.activitiesList.RowHotlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(49)))), ((int)(((byte)(106)))), ((int)(((byte)(197)))));
            this.activitiesList.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
            this.activitiesList.RowHotlightMouse = false;
            this.activitiesList.RowSelectedColor = System.Drawing.SystemColors.Highlight;
            this.activitiesList.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
            this.activitiesList.RowSeparatorLines = true;
            this.activitiesList.ShowLines = false;
            this.activitiesList.ShowPlusMinus = false;
            this.activitiesList.SimpleMultiSelect = false;
            this.activitiesList.Size = new System.Drawing.Size(600, 150);
            this.activitiesList.SortAscend = true;
            this.activitiesList.SortColumn = "";
            this.activitiesList.TabIndex = 0;
            // 
            // chartPanel
            // 
            this.chartPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chartPanel.BackColor = System.Drawing.Color.Transparent;
            this.chartPanel.BorderColor = System.Drawing.Color.Gray;
            this.chartPanel.Controls.Add(this.chartLayoutPanel);
            this.chartPanel.Controls.Add(this.chartBanner);
            this.chartPanel.HeadingBackColor = System.Drawing.Color.LightBlue;
            this.chartPanel.HeadingFont = null;
            this.chartPanel.HeadingLeftMargin = 0;
            this.chartPanel.HeadingText = null;
            this.chartPanel.HeadingTextColor = System.Drawing.Color.Black;
            this.chartPanel.HeadingTopMargin = 3;
            this.chartPanel.Location = new System.Drawing.Point(0, 0);
            this.chartPanel.Name = "chartPanel";
            this.chartPanel.Size = new System.Drawing.Size(600, 147);
            this.chartPanel.TabIndex = 11;
            // 
            // chartLayoutPanel
            // 
            this.chartLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chartLayoutPanel.ColumnCount = 1;
            this.chartLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.chartLayoutPanel.Controls.Add(this.chart, 0, 1);
            this.chartLayoutPanel.Controls.Add(this.chartToolbar, 0, 0);
            this.chartLayoutPanel.Location = new System.Drawing.Point(0, 23);
            this.chartLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.chartLayoutPanel.Name = "chartLayoutPanel";
            this.chartLayoutPanel.RowCount = 2;
            this.chartLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            this.chartLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.chartLayoutPanel.Size = new System.Drawing.Size(600, 124);
            this.chartLayoutPanel.TabIndex = 11;
            // 
            // chart
            // 
            this.chart.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chart.BackColor = System.Drawing.Color.Transparent;
            this.chart.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.None;
            this.chart.Location = new System.Drawing.Point(3, 22);
            this.chart.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.chart.Name = "chart";
            this.chart.Padding = new System.Windows.Forms.Padding(5);
            this.chart.Size = new System.Drawing.Size(594, 99);
            this.chart.TabIndex = 3;
            // 
            // chartToolbar
            // 
            this.chartToolbar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chartToolbar.BottomBorder = true;
            this.chartToolbar.Location = new System.Drawing.Point(3, 0);
            this.chartToolbar.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.chartToolbar.Name = "chartToolbar";
            this.chartToolbar.Size = new System.Drawing.Size(594, 22);
            this.chartToolbar.TabIndex = 2;
            // 
            // chartBanner
            // 
            this.chartBanner.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chartBanner.BackColor = System.Drawing.Color.Transparent;
            this.chartBanner.Controls.Add(this.maximizeViewButton);
            this.chartBanner.HasMenuButton = true;
            this.chartBanner.Location = new System.Drawing.Point(0, 0);
            this.chartBanner.Name = "chartBanner";
            this.chartBanner.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.chartBanner.Size = new System.Drawing.Size(600, 22);
            this.chartBanner.Style = DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle.Header2;
            this.chartBanner.TabIndex = 1;
            this.chartBanner.Text = "Chart";
            this.chartBanner.UseStyleFont = true;
            // 
            // maximizeViewButton
            // 
            this.maximizeViewButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right))); 
            this.maximizeViewButton.BackColor = System.Drawing.Color.Transparent;
            this.maximizeViewButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.maximizeViewButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.maximizeViewButton.HyperlinkStyle = false;
            this.maximizeViewButton.ImageMargin = 2;
            this.maximizeViewButton.LeftImage = null;
            this.maximizeViewButton.Location = new System.Drawing.Point(6914, 0);
            this.maximizeViewButton.Name = "maximizeViewButton";
            this.maximizeViewButton.PushStyle = true;
            this.maximizeViewButton.RightImage = null;
            this.maximizeViewButton.Size = new System.Drawing.Size(21, 21);
            this.maximizeViewButton.TabIndex = 13;
            this.maximizeViewButton.TextAlign = System.Drawing.StringAlignment.Center;
            this.maximizeViewButton.TextLeftMargin = 2;
            this.maximizeViewButton.TextRightMargin = 2;
            this.maximizeViewButton.Visible = false;
            // 
            // EquipmentItemHistoryPage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.mainSplitContainer);
            this.Name = "EquipmentItemHistoryPage";
            this.Size = new System.Drawing.Size(600, 300);
            this.mainSplitContainer.Panel1.ResumeLayout(false);
            this.mainSplitContainer.Panel2.ResumeLayout(false);
            this.mainSplitContainer.ResumeLayout(false);
            this.chartPanel.ResumeLayout(false);
            this.chartLayoutPanel.ResumeLayout(false);
            this.chartBanner.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
