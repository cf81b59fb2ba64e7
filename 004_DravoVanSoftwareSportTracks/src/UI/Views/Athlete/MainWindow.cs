/*
 * A user control that shows an athlete's history: an entry detail panel and a history chart in the
 * top pane, and a list page of history entries in the bottom pane. When the selection in the list
 * page changes, RefreshSelectedAthleteInfoEntryDetails shows that entry or group in the detail
 * panel and passes its date range to the chart, and then the control raises its own
 * SelectedChanged. If nothing is selected, the application's calendar date is used to look up an
 * entry instead. A change of logbook on the application re-targets the chart and subscribes to the
 * athlete's changes so the chart can reload. The chart type, the secondary charts and the splitter
 * height are held in static fields or options, so every window of this type shares them and starts
 * from the last values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Athlete;
using DravoVanSoftware.SportTracks.UI.Controls;

namespace DravoVanSoftware.SportTracks.UI.Views.Athlete
{
    internal class MainWindow : UserControl
    {
        private System.ComponentModel.IContainer components;
        private SplitContainer splitContainerMain;
        private DravoVanSoftware.Common.Visuals.Panel panelChartPage;
        /// <summary>
        /// Dialog pages handed to the page banner. ThemeChanged and UICultureChanged forward to
        /// each page here, and the constructor adds only the history list page.
        /// </summary>
        private IList<IDialogPage> pages = new List<IDialogPage>();
        private AthleteInfoEntryDetailPanel panelHistoryEntryDetail;
        private PageSelectorBanner bannerPage;
        private System.Windows.Forms.Panel panelPages;
        private ITheme theme = null;
        private AthletePage_HistoryList pageHistoryList;
        /// <summary>
        /// Raised after the detail panel and chart have been updated, passing on the history list
        /// page's sender and arguments.
        /// </summary>
        public event EventHandler SelectedChanged;
        // The chart choice of this older view, kept for the program's run (the athlete plug-in's
        // chart preferences hold the newer chart's providers).
        private static IAthleteHistoryChartDataProvider chartType = AthleteHistoryChartDataProviders.DefaultChartType;
        /// <summary>
        /// Static, so a new window restores the last set. It is replaced each time the chart raises
        /// SecondaryTypesChanged.
        /// </summary>
        private static IList<IAthleteHistoryChartDataProvider> secondaryCharts = new List<IAthleteHistoryChartDataProvider>();
        private ActionBanner bannerChart;
        private DravoVanSoftware.Common.Visuals.Button btnViewMaximize;
        private AthleteHistoryChart chart;
        private System.Windows.Forms.Panel panelChartTools;
        private DravoVanSoftware.Common.Visuals.Button btnMoreCharts;
        private DravoVanSoftware.Common.Visuals.Button btnSave;
        private DravoVanSoftware.Common.Visuals.Button btnCenter;
        private DravoVanSoftware.Common.Visuals.Button btnZoomOut;
        private DravoVanSoftware.Common.Visuals.Button btnZoomIn;
        /// <summary>
        /// Starts true to match the designer layout, where the chart sits below the tool strip. The
        /// ShowChartTools setter only re-lays out when the value actually changes.
        /// </summary>
        private bool bShowChartTools = true;
        private ToolTip toolTip;
        /// <summary>
        /// When true, RefreshSelectedAthleteInfoEntryDetails still updates the detail panel but
        /// leaves the chart's selected dates unchanged.
        /// </summary>
        private bool bIgnoreCtrlChange = false;

        protected override void Dispose(bool disposing)
        {
            // components holds the tooltip created with it in InitializeComponent, so disposing it
            // releases the tooltip too.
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
            this.components = new System.ComponentModel.Container();
            this.splitContainerMain = new System.Windows.Forms.SplitContainer();
            this.panelChartPage = new DravoVanSoftware.Common.Visuals.Panel();
            this.bannerChart = new DravoVanSoftware.Common.Visuals.ActionBanner();
            this.btnViewMaximize = new DravoVanSoftware.Common.Visuals.Button();
            this.chart = new DravoVanSoftware.SportTracks.UI.Controls.AthleteHistoryChart();
            this.panelChartTools = new System.Windows.Forms.Panel();
            this.btnMoreCharts = new DravoVanSoftware.Common.Visuals.Button();
            this.btnSave = new DravoVanSoftware.Common.Visuals.Button();
            this.btnCenter = new DravoVanSoftware.Common.Visuals.Button();
            this.btnZoomOut = new DravoVanSoftware.Common.Visuals.Button();
            this.btnZoomIn = new DravoVanSoftware.Common.Visuals.Button();
            this.panelHistoryEntryDetail = new DravoVanSoftware.SportTracks.UI.Views.Athlete.AthleteInfoEntryDetailPanel();
            this.panelPages = new System.Windows.Forms.Panel();
            this.bannerPage = new DravoVanSoftware.SportTracks.UI.Controls.PageSelectorBanner();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.Panel2.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            this.panelChartPage.SuspendLayout();
            this.bannerChart.SuspendLayout();
            this.panelChartTools.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerMain
            // 
            this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainerMain.Location = new System.Drawing.Point(0, 0);
            this.splitContainerMain.Name = "splitContainerMain";
            this.splitContainerMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerMain.Panel1
            // 
            this.splitContainerMain.Panel1.Controls.Add(this.panelChartPage);
            this.splitContainerMain.Panel1.Controls.Add(this.panelHistoryEntryDetail);
            // 
            // splitContainerMain.Panel2
            // 
            this.splitContainerMain.Panel2.Controls.Add(this.panelPages);
            this.splitContainerMain.Panel2.Controls.Add(this.bannerPage);
            this.splitContainerMain.Size = new System.Drawing.Size(907, 487);
            this.splitContainerMain.SplitterDistance = 350;
            this.splitContainerMain.SplitterWidth = 3;
            this.splitContainerMain.TabIndex = 0;
            // 
            // panelChartPage
            // 
            this.panelChartPage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.panelChartPage.BackColor = System.Drawing.Color.Transparent;
            this.panelChartPage.BorderColor = System.Drawing.Color.Gray;
            this.panelChartPage.Controls.Add(this.bannerChart);
            this.panelChartPage.Controls.Add(this.chart);
            this.panelChartPage.Controls.Add(this.panelChartTools);
            this.panelChartPage.HeadingBackColor = System.Drawing.Color.LightBlue;
            this.panelChartPage.HeadingFont = null;
            this.panelChartPage.HeadingLeftMargin = 0;
            this.panelChartPage.HeadingText = null;
            this.panelChartPage.HeadingTextColor = System.Drawing.Color.Black;
            this.panelChartPage.HeadingTopMargin = 3;
            this.panelChartPage.Location = new System.Drawing.Point(407, 50);
            this.panelChartPage.Name = "panelChartPage";
            this.panelChartPage.Size = new System.Drawing.Size(500, 300);
            this.panelChartPage.TabIndex = 1;
            // 
            // bannerChart
            // 
            this.bannerChart.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.bannerChart.BackColor = System.Drawing.Color.Transparent;
            this.bannerChart.Controls.Add(this.btnViewMaximize);
            this.bannerChart.HasMenuButton = true;
            this.bannerChart.Location = new System.Drawing.Point(0, 0);
            this.bannerChart.Name = "bannerChart";
            this.bannerChart.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.bannerChart.Size = new System.Drawing.Size(500, 22);
            this.bannerChart.Style = DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle.Header2;
            this.bannerChart.TabIndex = 8;
            this.bannerChart.Text = "Chart";
            this.bannerChart.UseStyleFont = true;
            // 
            // btnViewMaximize
            // 
            this.btnViewMaximize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnViewMaximize.BackColor = System.Drawing.Color.Transparent;
            this.btnViewMaximize.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.btnViewMaximize.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_View_2Pane_LowerHalf;
            this.btnViewMaximize.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnViewMaximize.HyperlinkStyle = false;
            this.btnViewMaximize.ImageMargin = 2;
            this.btnViewMaximize.LeftImage = null;
            this.btnViewMaximize.Location = new System.Drawing.Point(684, 0);
            this.btnViewMaximize.Name = "btnViewMaximize";
            this.btnViewMaximize.PushStyle = true;
            this.btnViewMaximize.RightImage = null;
            this.btnViewMaximize.Size = new System.Drawing.Size(21, 21);
            this.btnViewMaximize.TabIndex = 13;
            this.btnViewMaximize.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnViewMaximize.TextLeftMargin = 2;
            this.btnViewMaximize.TextRightMargin = 2;
            this.btnViewMaximize.Visible = false;
            // 
            // chart
            // 
            this.chart.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.chart.Location = new System.Drawing.Point(2, 47);
            this.chart.Name = "chart";
            this.chart.Size = new System.Drawing.Size(495, 250);
            this.chart.TabIndex = 9;
            // 
            // panelChartTools
            // 
            this.panelChartTools.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.panelChartTools.Controls.Add(this.btnMoreCharts);
            this.panelChartTools.Controls.Add(this.btnSave);
            this.panelChartTools.Controls.Add(this.btnCenter);
            this.panelChartTools.Controls.Add(this.btnZoomOut);
            this.panelChartTools.Controls.Add(this.btnZoomIn);
            this.panelChartTools.Location = new System.Drawing.Point(0, 23);
            this.panelChartTools.Name = "panelChartTools";
            this.panelChartTools.Size = new System.Drawing.Size(500, 23);
            this.panelChartTools.TabIndex = 10;
            // 
            // btnMoreCharts
            // 
            this.btnMoreCharts.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMoreCharts.BackColor = System.Drawing.Color.Transparent;
            this.btnMoreCharts.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.btnMoreCharts.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_Chart;
            this.btnMoreCharts.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnMoreCharts.HyperlinkStyle = false;
            this.btnMoreCharts.ImageMargin = 2;
            this.btnMoreCharts.LeftImage = null;
            this.btnMoreCharts.Location = new System.Drawing.Point(376, 0);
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
            this.btnSave.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.btnSave.CenterImage = null;
            this.btnSave.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnSave.HyperlinkStyle = false;
            this.btnSave.ImageMargin = 2;
            this.btnSave.LeftImage = null;
            this.btnSave.Location = new System.Drawing.Point(403, 0);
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
            this.btnCenter.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.btnCenter.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_CenterChart;
            this.btnCenter.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnCenter.HyperlinkStyle = false;
            this.btnCenter.ImageMargin = 2;
            this.btnCenter.LeftImage = null;
            this.btnCenter.Location = new System.Drawing.Point(430, 0);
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
            this.btnZoomOut.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.btnZoomOut.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_ZoomOut;
            this.btnZoomOut.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnZoomOut.HyperlinkStyle = false;
            this.btnZoomOut.ImageMargin = 2;
            this.btnZoomOut.LeftImage = null;
            this.btnZoomOut.Location = new System.Drawing.Point(454, 0);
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
            this.btnZoomIn.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.btnZoomIn.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_ZoomIn;
            this.btnZoomIn.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnZoomIn.HyperlinkStyle = false;
            this.btnZoomIn.ImageMargin = 2;
            this.btnZoomIn.LeftImage = null;
            this.btnZoomIn.Location = new System.Drawing.Point(477, 0);
            this.btnZoomIn.Name = "btnZoomIn";
            this.btnZoomIn.PushStyle = true;
            this.btnZoomIn.RightImage = null;
            this.btnZoomIn.Size = new System.Drawing.Size(21, 21);
            this.btnZoomIn.TabIndex = 27;
            this.btnZoomIn.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnZoomIn.TextLeftMargin = 2;
            this.btnZoomIn.TextRightMargin = 2;
            // 
            // panelHistoryEntryDetail
            // 
            this.panelHistoryEntryDetail.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left))));
            this.panelHistoryEntryDetail.Location = new System.Drawing.Point(0, 0);
            this.panelHistoryEntryDetail.Name = "panelHistoryEntryDetail";
            this.panelHistoryEntryDetail.Size = new System.Drawing.Size(404, 349);
            this.panelHistoryEntryDetail.TabIndex = 0;
            // 
            // panelPages
            // 
            this.panelPages.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.panelPages.AutoScroll = true;
            this.panelPages.Location = new System.Drawing.Point(0, 27);
            this.panelPages.Name = "panelPages";
            this.panelPages.Size = new System.Drawing.Size(907, 107);
            this.panelPages.TabIndex = 10;
            // 
            // bannerPage
            // 
            this.bannerPage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.bannerPage.BackColor = System.Drawing.Color.Transparent;
            this.bannerPage.HasMenuButton = true;
            this.bannerPage.Location = new System.Drawing.Point(0, 0);
            this.bannerPage.Name = "bannerPage";
            this.bannerPage.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.bannerPage.Size = new System.Drawing.Size(907, 24);
            this.bannerPage.Style = DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle.Header1;
            this.bannerPage.TabIndex = 2;
            this.bannerPage.UseStyleFont = true;
            // 
            // MainWindow
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.splitContainerMain);
            this.MinimumSize = new System.Drawing.Size(350, 400);
            this.Name = "MainWindow";
            this.Size = new System.Drawing.Size(907, 487);
            this.splitContainerMain.Panel1.ResumeLayout(false);
            this.splitContainerMain.Panel2.ResumeLayout(false);
            this.splitContainerMain.ResumeLayout(false);
            this.panelChartPage.ResumeLayout(false);
            this.bannerChart.ResumeLayout(false);
            this.panelChartTools.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        public MainWindow()
        {
            InitializeComponent();
            // The designer leaves btnSave without an image, so the shared save icon is assigned
            // here.
            btnSave.CenterImage = CommonResources.Images.Save16;

            // The plug-in's Application can be null, so both this subscription and the later
            // SetLogbook call are guarded.
            if (AthletePlugin.Instance.Application != null)
            {
                AthletePlugin.Instance.Application.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Application_PropertyChanged);
            }

            // The banner is given the panel that its pages are shown in before it receives the
            // page list.
            bannerPage.PageContentPanel = panelPages;
            pageHistoryList = new AthletePage_HistoryList();
            pageHistoryList.SelectedChanged += new EventHandler(pageHistoryList_SelectedChanged);
            pages.Add(pageHistoryList);
            bannerPage.Pages = pages;

            splitContainerMain.SplitterMoved += new SplitterEventHandler(splitContainerMain_SplitterMoved);
            panelChartTools.Paint += new PaintEventHandler(panelChartTools_Paint);

            // The chart picks up the shared static choices, and the handler below copies any
            // change to the secondary charts back into the static field.
            chart.Type = chartType;
            chart.SecondaryTypes = secondaryCharts;
            chart.SecondaryTypesChanged += (sender, e) => { secondaryCharts = chart.SecondaryTypes; };
            btnMoreCharts.Click += new EventHandler(btnMoreCharts_Click);
            btnSave.Click += new EventHandler(btnSave_Click);
            btnCenter.Click += new EventHandler(btnCenter_Click);
            btnZoomIn.Click += new EventHandler(btnZoomIn_Click);
            btnZoomOut.Click += new EventHandler(btnZoomOut_Click);
            bannerChart.MenuClicked += new EventHandler(bannerChart_MenuClicked);

            // The control is enlarged before the stored splitter distance is applied, so a
            // distance greater than the designer height of 487 fits inside the split container.
            Size = new Size(1600, 1280);

            // The stored height is the top pane height that splitContainerMain_SplitterMoved
            // writes back whenever the user drags the splitter.
            splitContainerMain.SplitterDistance = AthletePage_HistoryList.ListOptions.Height;
            PerformLayout();
            
            // finally, sync with current select Logbook
            if (AthletePlugin.Instance.Application != null)
            {
                // SetLogbook hooks the athlete's change event and resets the chart with no date
                // range.
                SetLogbook(AthletePlugin.Instance.Application.Logbook);
            }

            // finally, turn everything on
            RefreshSelectedAthleteInfoEntryDetails();
        }

        /// <summary>
        /// Passes straight through to the history list page, which owns the selection.
        /// </summary>
        public System.Collections.IList SelectedItems 
        {
            get
            {
                return pageHistoryList.SelectedItems;
            }
            set
            {
                pageHistoryList.SelectedItems = value;
            }
        }

        public object SelectedItem
        {
            get
            {
                return pageHistoryList.SelectedItem;
            }
        }

        public void ThemeChanged(ITheme visualTheme)
        {
            theme = visualTheme;
            panelHistoryEntryDetail.ThemeChanged(visualTheme);
            bannerChart.ThemeChanged(visualTheme);
            chart.ThemeChanged(visualTheme);
            panelChartPage.ThemeChanged(visualTheme);
            // The panel's back color is set explicitly to the theme's window color after its own
            // ThemeChanged call.
            panelChartPage.BackColor = visualTheme.Window;
            bannerPage.ThemeChanged(visualTheme);
            foreach (IDialogPage page in pages)
            {
                page.ThemeChanged(visualTheme);
            }
        }

        public void UICultureChanged(System.Globalization.CultureInfo culture)
        {
            // Reloads chart data, resets the banner title from the chart type's name, and re-reads
            // the tooltips from resources so they follow the new culture.
            chart.RefreshData();
            RefreshBannerText();
            toolTip.SetToolTip(btnMoreCharts, Properties.Resources.Common_Action_ShowMoreCharts);
            toolTip.SetToolTip(btnSave, Properties.Resources.Common_Action_SaveImage);
            toolTip.SetToolTip(btnCenter, Properties.Resources.Common_Action_FitToWindow);
            toolTip.SetToolTip(btnZoomIn, CommonResources.Text.ActionZoomIn);
            toolTip.SetToolTip(btnZoomOut, CommonResources.Text.ActionZoomOut);
            panelHistoryEntryDetail.UICultureChanged(culture);
            foreach (IDialogPage page in pages)
            {
                page.UICultureChanged(culture);
            }
        }

        public void ShowPage(string bookmark)
        {
            // Refreshes calendar marks and the banner title, then points the chart at the current
            // athlete with the range from GetSelectedDates.
            panelHistoryEntryDetail.RefreshCalendarMarks();
            RefreshBannerText();
            DateTime start;
            DateTime end;
            GetSelectedDates(out start, out end);
            chart.SetAthlete(Athlete, start, end);
        }

        public void AddItem(DateTime date)
        {
            // The calendar selection is moved to the date first, and then the list page and the
            // detail panel are notified.
            AthletePlugin.Instance.Application.Calendar.Selected = date;
            pageHistoryList.AddedItem();
            panelHistoryEntryDetail.AddedItem();
        }

        /// <summary>
        /// Moves the chart's top edge to the tool strip's bottom (tools shown) or top (tools
        /// hidden). With the tool strip at y 23 and height 23 and a 500x300 page, the chart is 495
        /// wide and at y 46 with height 251 when shown, or at y 23 with height 274 when hidden.
        /// </summary>
        public bool ShowChartTools
        {
            get
            {
                return bShowChartTools;
            }
            set
            {
                if (bShowChartTools != value)
                {
                    bShowChartTools = value;
                    if (bShowChartTools)
                    {
                        chart.Bounds = new Rectangle(2, panelChartTools.Bottom, panelChartPage.Width - 5, panelChartPage.Height - panelChartTools.Bottom - 3);
                        panelChartTools.Visible = true;
                    }
                    else
                    {
                        chart.Bounds = new Rectangle(2, panelChartTools.Top, panelChartPage.Width - 5, panelChartPage.Height - panelChartTools.Top - 3);
                        panelChartTools.Visible = false;
                    }
                }
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                // The preference is re-read each time the control becomes visible, so a toggle
                // saved by another window is picked up here.
                ShowChartTools = AthletePlugin.Instance.Preferences.AthleteView.ChartPage.ShowChartTools;
            }
        }

        void Application_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a logbook change is acted on, and other application properties are ignored.
            if (e.PropertyName == Application.PropertyName.Logbook)
            {
                SetLogbook(AthletePlugin.Instance.Application.Logbook);
            }
        }

        void Athlete_DataChanged(object sender, PropertyChangedEventArgs e)
        {
            chart.RefreshData();
        }

        void splitContainerMain_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // SplitY is stored in the list page's shared options, and the constructor uses it as
            // the next splitter distance.
            AthletePage_HistoryList.ListOptions.Height = e.SplitY;
        }

        void panelChartTools_Paint(object sender, PaintEventArgs e)
        {
            // The separator is drawn only while the tools are shown. It is the theme border color
            // at alpha 100 on the strip's last pixel row and stops 3 pixels short of the right
            // edge.
            if (bShowChartTools)
            {
                using (Pen pen = new Pen(Color.FromArgb(100, ControlBorder.BorderColor(theme))))
                {
                    e.Graphics.DrawLine(pen, 0, panelChartTools.Height - 1, panelChartTools.Width - 3, panelChartTools.Height - 1);
                }
            }
        }

        void bannerChart_MenuClicked(object sender, EventArgs e)
        {
            // build a context menu of additional command options
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.ShowCheckMargin = false;
            menu.Renderer = new ThemedToolStripRenderer(theme);

            foreach (IAthleteHistoryChartDataProvider provider in AthleteHistoryChartDataProviders.AllChartProviders)
            {
                ToolStripMenuItem itemProvider = new ToolStripMenuItem(provider.Name, null, new EventHandler(bannerChartMenu_Select));
                itemProvider.Tag = provider;
                itemProvider.Checked = (chart.Type == provider);
                menu.Items.Add(itemProvider);
            }

            menu.Items.Add(new ToolStripSeparator());

            string showhide = Properties.Resources.UI_Controls_Chart_ShowChartToolsAction_Text;
            if (ShowChartTools) showhide = Properties.Resources.UI_Controls_Chart_HideChartToolsAction_Text;
            menu.Items.Add(new ToolStripMenuItem(showhide, Properties.Resources.Image_16_Wrench, new EventHandler(bannerChartMenu_ToggleChartTools)));
            
            menu.Width = 100;
            // Right-aligned under the banner in screen coordinates: x is the banner's right edge
            // minus the 100-pixel menu width minus 2, and y is one pixel below the banner.
            menu.Show(bannerChart.Parent.PointToScreen(new Point(bannerChart.Right - menu.Width - 2, bannerChart.Bottom + 1)));
        }

        // event received for new data provider from the context menu
        void bannerChartMenu_Select(object sender, EventArgs e)
        {
            if (sender is ToolStripItem)
            {
                ToolStripItem item = (ToolStripItem)sender;

                // if this item came from a thingy, then it's provider is provided in its tag (nice)
                if (item.Tag is IChartDataProvider)
                {
                    chart.Type = (IAthleteHistoryChartDataProvider)item.Tag;
                    chartType = chart.Type;
                }
                RefreshBannerText();
            }
        }

        void bannerChartMenu_ToggleChartTools(object sender, EventArgs e)
        {
            ShowChartTools = !ShowChartTools;
            // The new state is saved to the preferences that OnVisibleChanged reads.
            AthletePlugin.Instance.Preferences.AthleteView.ChartPage.ShowChartTools = ShowChartTools;
        }

        void btnMoreCharts_Click(object sender, EventArgs e)
        {
            chart.SelectMoreCharts();
        }

        void btnSave_Click(object sender, EventArgs e)
        {
            chart.SaveToImage();
        }

        void btnCenter_Click(object sender, EventArgs e)
        {
            chart.FitToWindow();
        }

        void btnZoomIn_Click(object sender, EventArgs e)
        {
            chart.ZoomIn();
        }

        void btnZoomOut_Click(object sender, EventArgs e)
        {
            chart.ZoomOut();
        }

        void pageHistoryList_SelectedChanged(object sender, EventArgs e)
        {
            RefreshSelectedAthleteInfoEntryDetails();
            // The event is forwarded only after the details and chart dates have been refreshed.
            if(SelectedChanged != null) SelectedChanged(sender, e);
        }

        private void SetLogbook(ILogbook logbook)
        {
            if (logbook != null && logbook.Athlete != null)
            {
                // Each call adds a handler to the athlete it is given, so any athlete property
                // change reloads the chart.
                logbook.Athlete.PropertyChanged += new PropertyChangedEventHandler(Athlete_DataChanged);
            }
            // MinValue for both dates means no selected range.
            chart.SetAthlete(Athlete, DateTime.MinValue, DateTime.MinValue);
        }

        /// <summary>
        /// Returns null for a group or when nothing is selected, and returns the entry only for a
        /// single selected entry.
        /// </summary>
        private IAthleteInfoEntry SelectedIAthleteInfoEntry()
        {
            object sel = SelectedItem;
            if (sel is IAthleteInfoEntry)
            {
                return ((IAthleteInfoEntry)sel);
            }
            return null;
        }

        private void RefreshSelectedAthleteInfoEntryDetails()
        {
            object sel = SelectedItem;
            // With no list selection, the entry for the calendar's selected date is used. Without
            // an athlete, or when the calendar date is MinValue, no entry is looked up.
            if (sel == null && Athlete != null)
            {
                DateTime date = AthletePlugin.Instance.Application.Calendar.Selected.Date;
                if (date != DateTime.MinValue)
                {
                    sel = Athlete.InfoEntries.EntryForDate(date);
                }
            }

            // A selection of any other type leaves the detail panel as it was.
            if (sel == null)
            {
                panelHistoryEntryDetail.ClearAll();
            }
            else if (sel is IAthleteInfoEntry)
            {
                IAthleteInfoEntry historyEntry = (IAthleteInfoEntry)sel;
                panelHistoryEntryDetail.ShowHistoryEntry(historyEntry);
            }
            else if (sel is GroupedAthleteInfoEntries)
            {
                GroupedAthleteInfoEntries grpHistoryEntries = (GroupedAthleteInfoEntries)sel;
                panelHistoryEntryDetail.ShowHistoryEntryGroup(grpHistoryEntries);
            }

            if (!bIgnoreCtrlChange)
            {
                DateTime startDate, endDate;
                GetSelectedDates(sel, out startDate, out endDate);
                chart.SetSelectedDates(startDate, endDate);
            }
        }

        void GetSelectedDates(out DateTime start, out DateTime end)
        {
            GetSelectedDates(SelectedItem, out start, out end);
        }

        void GetSelectedDates(object selectedItem, out DateTime start, out DateTime end)
        {
            // if nothing is selected, find the date for the calendar
            if (selectedItem == null && Athlete != null)
            {
                DateTime date = AthletePlugin.Instance.Application.Calendar.Selected.Date;
                if (date != DateTime.MinValue)
                {
                    selectedItem = Athlete.InfoEntries.EntryForDate(date);
                }
            }

            // MinValue marks "no date". A single entry sets only the start, which leaves the end
            // unset.
            start = DateTime.MinValue;
            end = DateTime.MinValue;
            
            if (selectedItem is IAthleteInfoEntry)
            {
                IAthleteInfoEntry historyEntry = (IAthleteInfoEntry)selectedItem;
                start = historyEntry.Date;
                end = DateTime.MinValue;
            }
            else if (selectedItem is GroupedAthleteInfoEntries)
            {
                GroupedAthleteInfoEntries grpHistoryEntries = (GroupedAthleteInfoEntries)selectedItem;
                start = grpHistoryEntries.StartDate;
                // A group spanning days 1 to 7 gives start day 1 and end day 8, which covers the
                // whole last day. A group whose start and end are the same day keeps the end at
                // MinValue, like a single entry.
                if (grpHistoryEntries.EndDate != start)
                {
                    end = grpHistoryEntries.EndDate.AddDays(1);
                }
            }
        }

        private IAthlete Athlete
        {
            get
            {
                // Null when there is no application or no logbook, so callers check it before use.
                if (AthletePlugin.Instance.Application != null && AthletePlugin.Instance.Application.Logbook != null)
                {
                    return AthletePlugin.Instance.Application.Logbook.Athlete;
                }
                return null;
            }

        }

        void RefreshBannerText()
        {
            // The banner title always follows the chart type's name, so it is refreshed after a
            // type change or a culture change.
            bannerChart.Text = chart.Type.Name;
        }

    }
}
