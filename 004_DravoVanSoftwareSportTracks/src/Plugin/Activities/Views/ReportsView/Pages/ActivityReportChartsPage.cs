/*
 * Shows the charts page of the activity reports view: a banner with a layout button sits above a
 * multi-part panel, and each pane of that panel holds one chart panel. The user picks a layout
 * from a popup menu. Chart settings and splitter positions live in one ChartsPagePreferences
 * object. That object is read from the active report's extension text under this page's id when
 * the report changes, and written back before the report saves, or for a new default report when
 * the page is disposed or the report is switched. A layout change runs SetPanelStyle, which
 * rebuilds the panes through RefreshChartPanelControls. RefreshChartPanelData then pushes theme,
 * culture, activities and each chart's preferences into the panels, so the panels' settings must
 * be harvested before they are replaced.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Pages.Chart;
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Preferences;
using DravoVanSoftware.SportTracks.UI.Controls;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Pages
{
   /// <summary>
   /// Report page whose panes each show a chart, driven by the current report's activities and by
   /// per-chart preferences.
   /// </summary>
   internal class ActivityReportChartsPage : ActivityReportPage
   {
      #region Construction

      public ActivityReportChartsPage()
         : base(new Guid("6942ebb7-507f-4045-abae-dc344a19331f"))
      {
         // Must run before RefreshChartPanelControls, which reads topPanel.PanelStyle; the
         // designer sets it to One, so the page starts with one chart panel and default
         // preferences.
         InitializeComponent();

         // Save culture info so we can restore it when we need to update the dropdown list in other cultures
         uiCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;

         viewLayoutButton.CenterImage = CommonResources.Images.ViewMaximize16;
         viewLayoutButton.Click += new EventHandler(OnViewLayoutButtonClick);

         // Saving on dispose keeps edits made to a new default report from being lost when the
         // page goes away.
         this.Disposed += delegate(object sender, EventArgs e)
                          {
                             SaveDefaultPreferences();
                          };

         // Create chart panel UIs
         RefreshChartPanelControls();

         // Push report respects to chart panel controls
         RefreshChartPanelData();
      }
      #endregion

      #region Public methods

      public override string PageName
      {
         get
         {
            return CommonResources.Text.LabelCharts;
         }
      }

      public override void ThemeChanged(ITheme visualTheme)
      {
         // Only panels that exist now are themed here; panels built later get the theme in
         // RefreshChartPanelData.
         base.ThemeChanged(visualTheme);
         banner.ThemeChanged(visualTheme);
         foreach (ChartPanel chartPanel in chartPanels)
         {
            chartPanel.ThemeChanged(visualTheme);
         }
      }

      public override void UICultureChanged(CultureInfo culture)
      {
         // Stored so that panels created after this call can be given the current culture in
         // RefreshChartPanelData.
         uiCulture = culture;
         base.UICultureChanged(culture);
         banner.Text = CommonResources.Text.LabelCharts;
         foreach (ChartPanel chartPanel in chartPanels)
         {
            chartPanel.UICultureChanged(culture);
         }
      }
      #endregion

      #region ActivityReportPage overrides
      /// <summary>
      /// Preferences are saved first because they still belong to the old report; after the base
      /// call ActiveReport is the new one. If the new report is null, pagePreferences keeps the
      /// previous values.
      /// </summary>
      protected override void OnActiveReportChanged(IActivityReport report)
      {
         // Save any changes to preferences before report path changed
         SaveDefaultPreferences();
         base.OnActiveReportChanged(report);

         // Retrieve chart preferences if present
         if (this.ActiveReport != null)
         {
            // Replaces the in-memory preferences, layout included, with the text stored on the
            // report under this page's id.
            pagePreferences.PersistentData = this.ActiveReport.GetExtensionText(this.Id /*this page id*/);
         }

         // Change to preferences layout style
         SetPanelStyle(pagePreferences.PanelStyle);

         // Load data
         RefreshChartPanelData();
      }

      protected override void OnActiveReportBeforeSave(object sender, EventArgs e)
      {
         // The chart settings are first copied out of the live panels, so the serialized text
         // matches what is on screen.
         base.OnActiveReportBeforeSave(sender, e);

         // Preserve (i.e. create) chart preferences for saving path
         SaveChartPreferences();

         // Save chart preferences in path for persistence
         ActiveReport.SetExtensionText(this.Id /*this page id*/, pagePreferences.PersistentData);
      }

      protected override void OnActivitiesChanged(IList<IActivity> activities)
      {
         // Get report activities
         base.OnActivitiesChanged(activities);

         // Each panel receives both the changed activities and the full selection, as in
         // RefreshChartPanelData.
         IList<IActivity> allReportActivities = AllSelectedActivities;

         // Load in new data
         foreach (ChartPanel chartPanel in chartPanels)
         {
            chartPanel.SetActivities(Logbook, activities, allReportActivities);
         }
      }

      /// <summary>
      /// Nothing to do; panel contents are updated through RefreshChartPanelData and
      /// OnActivitiesChanged.
      /// </summary>
      protected override void RefreshControls()
      {
         // do nothing
      }

      #endregion

      #region Page specific

      /// <summary>
      /// Show context menu item popup with available page layout styles
      /// </summary>
      void OnViewLayoutButtonClick(object sender, EventArgs e)
      {
         // A new menu is built on each click, with one item per value of the PanelStyles enum.
         ContextMenuStrip viewMenu = new ContextMenuStrip();
         viewMenu.RightToLeft = this.RightToLeft;
         viewMenu.ImageScalingSize = new Size(24, 24);
         viewMenu.ShowCheckMargin = false;
         ThemedContextMenuStripRenderer renderer = new ThemedContextMenuStripRenderer(Theme);
         renderer.ShowRowSelectedWhenChecked = true;
         viewMenu.Renderer = renderer;
         foreach (MultiPartPanel.PanelStyles panelStyle in panelStyles)
         {
            // Create closure
            MultiPartPanel.PanelStyles savedPanelStyle = panelStyle;
            // Choosing the current style does nothing. Otherwise the old panels' settings are
            // saved before SetPanelStyle clears and rebuilds chartPanels, and then the new panels
            // are loaded from those saved settings.
            ToolStripMenuItem viewMenuItem = new ToolStripMenuItem("", MultiPartPanel.PanelPartImage(panelStyle), delegate(object menuItemSender, EventArgs menuItemEventArgs)
                                                                                        {
                                                                                           // Handle menu item click
                                                                                           if (savedPanelStyle != this.pagePreferences.PanelStyle)
                                                                                           {
                                                                                              // Handle new panel style selected
                                                                                              this.pagePreferences.PanelStyle = savedPanelStyle;

                                                                                              // Save to preferences
                                                                                              SaveChartPreferences();

                                                                                              // Change to preferences layout style
                                                                                              SetPanelStyle(pagePreferences.PanelStyle);

                                                                                              // Load data
                                                                                              RefreshChartPanelData();
                                                                                           }
                                                                                        });
            // Marks the current layout; the renderer draws a checked item as a selected row, since
            // the check margin is hidden.
            viewMenuItem.Checked = panelStyle == pagePreferences.PanelStyle;
            viewMenuItem.AutoSize = false; // we will apply our size
            // The item text is empty, so a fixed 36-pixel width shows just the layout icon.
            viewMenuItem.Width = 36;
            viewMenuItem.Height = viewMenuItem.GetPreferredSize(Size.Empty).Height;
            viewMenu.Items.Add(viewMenuItem);
         }
         viewMenu.AutoSize = false;
         viewMenu.Width = 36;
         viewMenu.Height = viewMenu.GetPreferredSize(Size.Empty).Height;
         // In left-to-right layout the menu's right edge sits 2 pixels inside the button's right
         // edge, e.g. button Right 598 and width 36 give left 560. Otherwise the menu aligns with
         // the button's left edge.
         int left = this.Parent.RightToLeft == RightToLeft.No ? viewLayoutButton.Right - viewMenu.Width - 2 : viewLayoutButton.Left;
         // The button's bounds are relative to the banner, which sits at the page's top-left, so
         // they serve as page coordinates for PointToScreen.
         viewMenu.Show(PointToScreen(new Point(left, viewLayoutButton.Bottom)));
      }

      /// <summary>
      /// Change to preferences layout style
      /// </summary>
      /// <param name="panelStyle"></param>
      void SetPanelStyle(MultiPartPanel.PanelStyles panelStyle)
      {
         // With the same style there is no rebuild, so the existing panels and their unsaved
         // settings stay in place.
         if (topPanel.PanelStyle == panelStyle)
         {
            return;
         }

         // Hide to avoid lots of screen update noise
         topPanel.Visible = false;

         // Change to preferences layout style
         topPanel.PanelStyle = pagePreferences.PanelStyle;
         // A new style changes the set of panes in topPanel.Panels, so the chart panels must be
         // recreated to match.
         RefreshChartPanelControls();

         // Show
         topPanel.Visible = true;
      }

      /// <summary>
      /// Add added chart panel controls based on page preferences
      /// </summary>
      void RefreshChartPanelControls()
      {
         // Clean up
         chartPanels.Clear();

         // Setup saving of splitter locations based on panel style
         switch (topPanel.PanelStyle)
         {
            case MultiPartPanel.PanelStyles.TwoHorizontal:
               // Each splitter is bound to a stored location chosen by index; styles that pass the
               // same index share one stored location, e.g. the top splitter of TwoVertical,
               // ThreeTopHorizontal, ThreeBottomHorizontal and Four all use 1. A style with no
               // case, such as One, binds no splitter.
               new SplitContainerController(topPanel.TopSplitter, pagePreferences, pagePreferences.GetSplitterLocationPropertyName(0));
               break;
            case MultiPartPanel.PanelStyles.TwoVertical:
               new SplitContainerController(topPanel.TopSplitter, pagePreferences, pagePreferences.GetSplitterLocationPropertyName(1));
               break;
            case MultiPartPanel.PanelStyles.ThreeTopHorizontal:
               new SplitContainerController(topPanel.TopSplitter, pagePreferences, pagePreferences.GetSplitterLocationPropertyName(1));
               new SplitContainerController(topPanel.Child1Splitter, pagePreferences, pagePreferences.GetSplitterLocationPropertyName(2));
               break;
            case MultiPartPanel.PanelStyles.ThreeBottomHorizontal:
               new SplitContainerController(topPanel.TopSplitter, pagePreferences, pagePreferences.GetSplitterLocationPropertyName(1));
               new SplitContainerController(topPanel.Child1Splitter, pagePreferences, pagePreferences.GetSplitterLocationPropertyName(3));
               break;
            case MultiPartPanel.PanelStyles.ThreeHorizontal:
               new SplitContainerController(topPanel.TopSplitter, pagePreferences, pagePreferences.GetSplitterLocationPropertyName(4));
               new SplitContainerController(topPanel.Child1Splitter, pagePreferences, pagePreferences.GetSplitterLocationPropertyName(5));
               break;
            case MultiPartPanel.PanelStyles.Four:
               new SplitContainerController(topPanel.TopSplitter, pagePreferences, pagePreferences.GetSplitterLocationPropertyName(1));
               new SplitContainerController(topPanel.Child1Splitter, pagePreferences, pagePreferences.GetSplitterLocationPropertyName(2));
               new SplitContainerController(topPanel.Child2Splitter, pagePreferences, pagePreferences.GetSplitterLocationPropertyName(3));
               break;
         }

         // Create and add panels and associated controls
         foreach (System.Windows.Forms.Panel panel in topPanel.Panels)
         {
            // One chart panel per pane, so chartPanels follows the order of topPanel.Panels and
            // its count depends on the style.
            ChartPanel chartPanel = new ChartPanel();
            chartPanel.Dock = DockStyle.Fill;
            panel.AutoScroll = true;
            // Lets the pane scroll instead of shrinking the chart below its minimum size.
            panel.AutoScrollMinSize = new Size(chartPanel.MinimumSize.Width, chartPanel.MinimumSize.Height);
            panel.Controls.Add(chartPanel);
            chartPanels.Add(chartPanel);
         }
      }

      /// <summary>
      /// Push report settings into chart panel controls
      /// </summary>
      void RefreshChartPanelData()
      {
         // Panels get two lists: the report's own activities and all selected activities.
         IList<IActivity> reportActivities = base.ReportActivities;
         IList<IActivity> allReportActivities = AllSelectedActivities;

         foreach (ChartPanel chartPanel in chartPanels)
         {
            // Theme can be null before the page has been themed; the panels are then left with
            // their own look.
            if (Theme != null)
            {
               chartPanel.ThemeChanged(Theme);
            }
            chartPanel.UICultureChanged(uiCulture);
            chartPanel.SetActivities(Logbook, reportActivities, allReportActivities);
         }

         // Set the chart preferences
         int chartNumber;
         // Preferences are assigned after the activities. Pane i always gets
         // PreferencesForChart(i), so when switching from Four to TwoHorizontal, panes 0 and 1 get
         // the same settings as before.
         for (chartNumber = 0; chartNumber < (chartPanels.Count); chartNumber++)
         {
            chartPanels[chartNumber].ChartPreferences = this.pagePreferences.PreferencesForChart(chartNumber);
         }
      }

      /// <summary>
      /// Get the chart preferences
      /// </summary>
      void SaveChartPreferences()
      {
         // Each panel writes its current state into the preferences object at its own index; the
         // object is filled in place, not replaced.
         for (int cpIndex = 0; cpIndex < chartPanels.Count; ++cpIndex)
         {
            // Update saved chart preferences
            chartPanels[cpIndex].GetChartPreferences(pagePreferences.PreferencesForChart(cpIndex));
         }
      }

      void SaveDefaultPreferences()
      {
         // Applies only to a newly created default report; other reports persist through
         // OnActiveReportBeforeSave.
         if (ActiveReport == null || !ActiveReport.IsDefaultNew)
         {
            // No New default report, no need to save preferences since default report preferences saved on app shut-down
            return;
         }

         SaveChartPreferences();

         // Save chart preferences in path for persistence
         ActiveReport.SetExtensionText(Id /*this page id */, pagePreferences.PersistentData);
      }
      #endregion

      #region Component Designer generated code

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
      protected override void Dispose(bool disposing)
      {
         // The designer container is disposed only on an explicit dispose, not from a finalizer.
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.banner = new DravoVanSoftware.Common.Visuals.ActionBanner();
         this.viewLayoutButton = new DravoVanSoftware.Common.Visuals.Button();
         this.topPanel = new DravoVanSoftware.SportTracks.UI.Controls.MultiPartPanel();
         this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
         this.banner.SuspendLayout();
         this.tableLayoutPanel.SuspendLayout();
         this.SuspendLayout();
         // 
         // banner
         // 
         this.banner.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
         this.banner.BackColor = System.Drawing.Color.Transparent;
         this.banner.Controls.Add(this.viewLayoutButton);
         this.banner.HasMenuButton = false;
         this.banner.Location = new System.Drawing.Point(0, 0);
         this.banner.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
         this.banner.Name = "banner";
         this.banner.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.banner.Size = new System.Drawing.Size(600, 24);
         this.banner.Style = DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle.None;
         this.banner.TabIndex = 0;
         this.banner.UseStyleFont = true;
         // 
         // viewLayoutButton
         // 
         this.viewLayoutButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.viewLayoutButton.BackColor = System.Drawing.Color.Transparent;
         this.viewLayoutButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
         this.viewLayoutButton.CenterImage = null;
         this.viewLayoutButton.DialogResult = System.Windows.Forms.DialogResult.None;
         this.viewLayoutButton.HyperlinkStyle = false;
         this.viewLayoutButton.ImageMargin = 2;
         this.viewLayoutButton.LeftImage = null;
         this.viewLayoutButton.Location = new System.Drawing.Point(577, 1);
         this.viewLayoutButton.Name = "viewLayoutButton";
         this.viewLayoutButton.PushStyle = true;
         this.viewLayoutButton.RightImage = null;
         this.viewLayoutButton.Size = new System.Drawing.Size(21, 21);
         this.viewLayoutButton.TabIndex = 0;
         this.viewLayoutButton.TextAlign = System.Drawing.StringAlignment.Center;
         this.viewLayoutButton.TextLeftMargin = 2;
         this.viewLayoutButton.TextRightMargin = 2;
         // 
         // topPanel
         // 
         this.topPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
         this.topPanel.Location = new System.Drawing.Point(0, 27);
         this.topPanel.Margin = new System.Windows.Forms.Padding(0);
         this.topPanel.Name = "topPanel";
         this.topPanel.PanelStyle = DravoVanSoftware.SportTracks.UI.Controls.MultiPartPanel.PanelStyles.One;
         this.topPanel.Size = new System.Drawing.Size(600, 423);
         this.topPanel.TabIndex = 1;
         // 
         // tableLayoutPanel
         // 
         this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
         this.tableLayoutPanel.ColumnCount = 1;
         this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.tableLayoutPanel.Controls.Add(this.banner, 0, 0);
         this.tableLayoutPanel.Controls.Add(this.topPanel, 0, 1);
         this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
         this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
         this.tableLayoutPanel.Name = "tableLayoutPanel";
         this.tableLayoutPanel.RowCount = 2;
         this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
         this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.tableLayoutPanel.Size = new System.Drawing.Size(600, 450);
         this.tableLayoutPanel.TabIndex = 2;
         // 
         // ActivityReportChartsPage
         // 
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
         this.Controls.Add(this.tableLayoutPanel);
         this.Name = "ActivityReportChartsPage";
         this.Size = new System.Drawing.Size(600, 450);
         this.banner.ResumeLayout(false);
         this.tableLayoutPanel.ResumeLayout(false);
         this.ResumeLayout(false);
      }
      #endregion
      #region Fields
      /// <summary>
      /// Culture captured at construction and on each culture change, then applied to panels as
      /// they are filled.
      /// </summary>
      private CultureInfo uiCulture;
      /// <summary>
      /// One preferences object for the whole page; its contents are replaced on each report
      /// change, not the object.
      /// </summary>
      private ChartsPagePreferences pagePreferences = new ChartsPagePreferences();
      /// <summary>
      /// Kept in the same order as topPanel.Panels, which ties each chart to its preference index.
      /// </summary>
      private IList<ChartPanel> chartPanels = new List<ChartPanel>();
      /// <summary>
      /// All layout styles in enum declaration order; they define the layout menu's items and their
      /// order.
      /// </summary>
      private MultiPartPanel.PanelStyles[] panelStyles = (MultiPartPanel.PanelStyles[])Enum.GetValues(typeof(MultiPartPanel.PanelStyles));
      private System.ComponentModel.IContainer components;
      private ActionBanner banner;
      private DravoVanSoftware.Common.Visuals.Button viewLayoutButton;
      private MultiPartPanel topPanel;
      private TableLayoutPanel tableLayoutPanel;
      #endregion
   }
}
