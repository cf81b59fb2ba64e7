namespace DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView
{
	partial class MainWindow
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose( );
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent( )
		{
         this.mainSplitContainer = new System.Windows.Forms.SplitContainer();
         this.routesList = new DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView.RoutesList();
         this.bottomSplitContainer = new System.Windows.Forms.SplitContainer();
         this.leftSidePagesContainer = new System.Windows.Forms.Panel();
         this.leftSideBanner = new DravoVanSoftware.SportTracks.UI.Controls.PageSelectorBanner();
         this.summaryInfoPage = new DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView.Pages.RouteSummaryInfoPage();
         this.rightSideBanner = new DravoVanSoftware.SportTracks.UI.Controls.RouteControlSelectorBanner();
         this.gpsRoutePage = new DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView.Pages.RouteGPSRoutePage();
         this.mainSplitContainer.Panel1.SuspendLayout();
         this.mainSplitContainer.Panel2.SuspendLayout();
         this.mainSplitContainer.SuspendLayout();
         this.bottomSplitContainer.Panel1.SuspendLayout();
         this.bottomSplitContainer.Panel2.SuspendLayout();
         this.bottomSplitContainer.SuspendLayout();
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
         this.mainSplitContainer.Panel1.Controls.Add(this.routesList);
         // 
         // mainSplitContainer.Panel2
         // 
         this.mainSplitContainer.Panel2.Controls.Add(this.bottomSplitContainer);
         this.mainSplitContainer.Size = new System.Drawing.Size(800, 600);
         this.mainSplitContainer.SplitterDistance = 300;
         this.mainSplitContainer.SplitterWidth = 3;
         this.mainSplitContainer.TabIndex = 0;
         // 
         // routesList
         // 
         this.routesList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                     | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.routesList.BackColor = System.Drawing.Color.Transparent;
         this.routesList.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.Sunken;
         this.routesList.CheckBoxes = false;
         this.routesList.DefaultIndent = 15;
         this.routesList.DefaultRowHeight = -1;
         this.routesList.GroupBy = "";
         this.routesList.HeaderRowHeight = 21;
         this.routesList.Location = new System.Drawing.Point(0, 0);
         this.routesList.MultiSelect = true;
         this.routesList.Name = "routesList";
         this.routesList.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.Four;
         this.routesList.NumLockedColumns = 0;
         this.routesList.RowAlternatingColors = true;
         this.routesList.RowHotlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(49)))), ((int)(((byte)(106)))), ((int)(((byte)(197)))));
         this.routesList.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
         this.routesList.RowHotlightMouse = false;
         this.routesList.RowSelectedColor = System.Drawing.SystemColors.Highlight;
         this.routesList.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
         this.routesList.RowSeparatorLines = true;
         this.routesList.ShowLines = false;
         this.routesList.ShowPlusMinus = true;
         this.routesList.SimpleMultiSelect = false;
         this.routesList.Size = new System.Drawing.Size(800, 300);
         this.routesList.SortAscend = true;
         this.routesList.SortColumn = "";
         this.routesList.TabIndex = 0;
         // 
         // bottomSplitContainer
         // 
         this.bottomSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
         this.bottomSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
         this.bottomSplitContainer.Location = new System.Drawing.Point(0, 0);
         this.bottomSplitContainer.Name = "bottomSplitContainer";
         // 
         // bottomSplitContainer.Panel1
         // 
         this.bottomSplitContainer.Panel1.Controls.Add(this.leftSidePagesContainer);
         this.bottomSplitContainer.Panel1.Controls.Add(this.leftSideBanner);
         this.bottomSplitContainer.Panel1.Controls.Add(this.summaryInfoPage);
         this.bottomSplitContainer.Panel1MinSize = 300;
         // 
         // bottomSplitContainer.Panel2
         // 
         this.bottomSplitContainer.Panel2.Controls.Add(this.gpsRoutePage);
         this.bottomSplitContainer.Panel2.Controls.Add(this.rightSideBanner);
         this.bottomSplitContainer.Size = new System.Drawing.Size(800, 297);
         this.bottomSplitContainer.SplitterDistance = 300;
         this.bottomSplitContainer.SplitterWidth = 3;
         this.bottomSplitContainer.TabIndex = 0;
         // 
         // leftSidePagesContainer
         // 
         this.leftSidePagesContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                     | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.leftSidePagesContainer.AutoScroll = true;
         this.leftSidePagesContainer.Location = new System.Drawing.Point(0, 72);
         this.leftSidePagesContainer.Name = "leftSidePagesContainer";
         this.leftSidePagesContainer.Size = new System.Drawing.Size(300, 225);
         this.leftSidePagesContainer.TabIndex = 2;
         // 
         // leftSideBanner
         // 
         this.leftSideBanner.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.leftSideBanner.BackColor = System.Drawing.Color.Transparent;
         this.leftSideBanner.HasMenuButton = true;
         this.leftSideBanner.Location = new System.Drawing.Point(0, 0);
         this.leftSideBanner.Name = "leftSideBanner";
         this.leftSideBanner.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.leftSideBanner.Size = new System.Drawing.Size(300, 24);
         this.leftSideBanner.Style = DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle.Tabs;
         this.leftSideBanner.TabIndex = 1;
         this.leftSideBanner.UseStyleFont = true;
         // 
         // summaryInfoPage
         // 
         this.summaryInfoPage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.summaryInfoPage.Location = new System.Drawing.Point(0, 27);
         this.summaryInfoPage.Name = "summaryInfoPage";
         this.summaryInfoPage.Size = new System.Drawing.Size(300, 42);
         this.summaryInfoPage.TabIndex = 0;
         // 
         // rightSideBanner
         // 
         this.rightSideBanner.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.rightSideBanner.BackColor = System.Drawing.Color.Transparent;
         this.rightSideBanner.HasMenuButton = true;
         this.rightSideBanner.Location = new System.Drawing.Point(0, 0);
         this.rightSideBanner.Name = "rightSideBanner";
         this.rightSideBanner.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.rightSideBanner.RouteControl = null;
         this.rightSideBanner.Size = new System.Drawing.Size(497, 24);
         this.rightSideBanner.Style = DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle.Tabs;
         this.rightSideBanner.TabIndex = 0;
         this.rightSideBanner.UseStyleFont = true;
         // 
         // gpsRoutePage
         // 
         this.gpsRoutePage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                     | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.gpsRoutePage.Location = new System.Drawing.Point(0, 27);
         this.gpsRoutePage.Name = "gpsRoutePage";
         this.gpsRoutePage.Size = new System.Drawing.Size(497, 270);
         this.gpsRoutePage.TabIndex = 1;
         // 
         // MainWindow
         // 
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
         this.Controls.Add(this.mainSplitContainer);
         this.Name = "MainWindow";
         this.Size = new System.Drawing.Size(800, 600);
         this.mainSplitContainer.Panel1.ResumeLayout(false);
         this.mainSplitContainer.Panel2.ResumeLayout(false);
         this.mainSplitContainer.ResumeLayout(false);
         this.bottomSplitContainer.Panel1.ResumeLayout(false);
         this.bottomSplitContainer.Panel2.ResumeLayout(false);
         this.bottomSplitContainer.ResumeLayout(false);
         this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.SplitContainer mainSplitContainer;
		private RoutesList routesList;
		private System.Windows.Forms.SplitContainer bottomSplitContainer;
		private Pages.RouteSummaryInfoPage summaryInfoPage;
      protected DravoVanSoftware.SportTracks.UI.Controls.PageSelectorBanner leftSideBanner;
      private System.Windows.Forms.Panel leftSidePagesContainer;
      private DravoVanSoftware.SportTracks.UI.Controls.RouteControlSelectorBanner rightSideBanner;
      private Pages.RouteGPSRoutePage gpsRoutePage;
}
}
