/*
 * Wraps an ActivitySplitsChart in a WinForms user control, with a titled banner above it and an
 * optional strip of tool buttons. Callers pass in an activity, laps and the selected lap through
 * SetActivity, SetLaps and SetSelectedLap, and each is forwarded to the inner chart. The banner
 * text is read back from chart.ChartTitle after data or type changes. The banner's menu button
 * builds a new context menu each time, offering chart types, a tools toggle and a more-charts
 * entry. The zone band flags and the show-tools preference live on the ActivitiesPlugin singleton;
 * the buttons and menu toggle them, and RefreshZoneBandButton reads them back.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
   /// <summary>
   /// The layout nests everything in panelPage, which fills the control: the banner sits at y 0
   /// with height 22, the tools panel at y 22 with height 23, and the chart starts at y 47 and
   /// fills the rest.
   /// </summary>
   public class ActivitySplitsChartWithBanner : System.Windows.Forms.UserControl
   {
      /// <summary>
      /// The activity whose data we are charting.
      /// </summary>
      private IActivity activity;

      /// <summary>
      /// Whether we should show the chart tools (default true)
      /// </summary>
      private bool bShowChartTools = true;

      /// <summary>
      /// When false, RefreshZoneBandButton keeps the zone band button hidden whatever the chart
      /// type.
      /// </summary>
      private bool showZoneBandsButton = true;

      /// <summary>
      /// The type of chart we are using.
      /// </summary>
      private ActivityChartBase.ChartType chartType;

      /// <summary>
      /// The list of chart types that we can choose on the menu.
      /// </summary>
      private IList<ActivityChartBase.ChartType> menuCharts = new ActivityChartBase.ChartType[]
      {
         ActivityChartBase.ChartType.ZoneTime, 
         ActivityChartBase.ChartType.ZoneSpeed,
         ActivityChartBase.ChartType.ZoneAccumulatedSpeed,
         ActivityChartBase.ChartType.ZoneSpeedChangeLast, 
         ActivityChartBase.ChartType.ZoneSpeedVsAverage,
         ActivityChartBase.ChartType.ZoneElevationChange, 
         ActivityChartBase.ChartType.ZoneAverageHeartRate,
         ActivityChartBase.ChartType.ZoneAverageHeartRatePercent,
         ActivityChartBase.ChartType.ZoneAverageCadence,
         ActivityChartBase.ChartType.ZoneAveragePower,
      };

      #region Events

      /// <summary>
      /// Event raised when the chart type changes.
      /// </summary>
      public event EventHandler ChartTypeChanged;

      /// <summary>
      /// Event raised when the secondary charts change.
      /// </summary>
      public event EventHandler SecondaryChartsChanged;
      /// <summary>
      /// Re-raised from the inner chart with this control as the sender and the chart's event args
      /// passed through unchanged.
      /// </summary>
      public event ActivitySplitsChart.SelectedLapsChangedHandler SelectedLapsChanged;
      /// <summary>
      /// Raised with the maximize button as the sender, not this control.
      /// </summary>
      public event System.EventHandler MaximizeViewButtonClick;
      #endregion

      #region Controls
      private IContainer components;
      private ActivitySplitsChart chart;
      internal ActionBanner bannerChart;
      internal System.Windows.Forms.Panel panelChartTools;
      internal DravoVanSoftware.Common.Visuals.Button btnSave;
      private DravoVanSoftware.Common.Visuals.Button btnCenter;
      private DravoVanSoftware.Common.Visuals.Button btnZoomOut;
      private DravoVanSoftware.Common.Visuals.Button btnZoomIn;
      internal DravoVanSoftware.Common.Visuals.Button btnMoreCharts;
      internal ToolTip toolTip;
      internal DravoVanSoftware.Common.Visuals.Button btnViewMaximize;
      private DravoVanSoftware.Common.Visuals.Panel panelPage;
      internal DravoVanSoftware.Common.Visuals.Button btnZoneBands;
      /// <summary>
      /// The last theme given to ThemeChanged, used for the tools border pen and the banner menu
      /// renderer; it stays null until ThemeChanged is first called.
      /// </summary>
      private ITheme theme;
      #endregion

      /// <summary>
      /// Kept only to pick the maximize button's image; this control does not change its own layout
      /// from it.
      /// </summary>
      private ViewPanel.PanelState viewState;

      #region Constructor

      /// <summary>
      /// Builds the child controls, then sets images and wires handlers, since the fields only
      /// exist after InitializeComponent.
      /// </summary>
      public ActivitySplitsChartWithBanner()
      {
         InitializeComponent();
         // Subscribes to display option changes only when an application instance exists, so the
         // control can still be built without one.
         if (DravoVanSoftware.SportTracks.Application.Instance != null)
            ((System.ComponentModel.INotifyPropertyChanged)DravoVanSoftware.SportTracks.Application.Instance.DisplayOptions).PropertyChanged += new PropertyChangedEventHandler(DisplayOptions_PropertyChanged);
         // The Save image is assigned here because InitializeComponent leaves btnSave.CenterImage
         // null.
         btnSave.CenterImage = CommonResources.Images.Save16;
         btnViewMaximize.CenterImage = CommonResources.Images.View2PaneLowerHalf16;

         panelChartTools.Paint += new PaintEventHandler(panelChartTools_Paint);
         btnViewMaximize.Click += new EventHandler(btnViewMaximize_Click);
         bannerChart.MenuClicked += new EventHandler(bannerChart_MenuClicked);
         chart.SelectedLapsChanged += new ActivitySplitsChart.SelectedLapsChangedHandler(chart_SelectedLapsChanged);
         btnZoneBands.Click += new EventHandler(btnZoneBands_Click);
         btnMoreCharts.Click += new EventHandler(btnMoreCharts_Click);
         btnSave.Click += new EventHandler(btnSave_Click);
         btnCenter.Click += new EventHandler(btnCenter_Click);
         btnZoomIn.Click += new EventHandler(btnZoomIn_Click);
         btnZoomOut.Click += new EventHandler(btnZoomOut_Click);
      }
      #endregion
      /// <summary>
      /// Write-only; the new list is read the next time the banner menu is built, and a null list
      /// would throw in the foreach of AddSelectChartTypeMenuItems.
      /// </summary>
      public IList<ActivityChartBase.ChartType> MenuCharts
      {
         set { menuCharts = value; }
      }
      /// <summary>
      /// Relayouts only when the value actually changes, moving the chart's top to the panel's
      /// bottom or top edge. At 400x400 the panel spans 22 to 45, so showing gives the chart bounds
      /// (2, 45, 395, 352) and hiding gives (2, 22, 395, 375).
      /// </summary>
      public bool ShowChartTools
      {
         get { return bShowChartTools; }
         set
         {
            if (bShowChartTools != value)
            {
               bShowChartTools = value;

               if (bShowChartTools) 
               {
                  chart.Bounds = new Rectangle(2, panelChartTools.Bottom, Width - 5, Height - panelChartTools.Bottom - 3);
                  panelChartTools.Visible = true;
               }
               else 
               {
                  chart.Bounds = new Rectangle(2, panelChartTools.Top, Width - 5, Height - panelChartTools.Top - 3);
                  panelChartTools.Visible = false;
               }
            }
         }
      }

      /// <summary>
      /// Hidden from the designer; each set re-evaluates the zone band button's visibility at once.
      /// </summary>
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public bool ShowZoneBandsButton
      {
         get
         {
            return showZoneBandsButton;
         }
         set
         {
            showZoneBandsButton = value;
            RefreshZoneBandButton();
         }
      }

      /// <summary>
      /// Setting it swaps the maximize button image to the one ViewPanel gives for that state.
      /// </summary>
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public ViewPanel.PanelState ViewState
      {
         get
         {
            return viewState;
         }
         set
         {
            viewState = value;
            btnViewMaximize.CenterImage = ViewPanel.ImageForPanelState(viewState);
         }
      }
      /// <summary>
      /// The activity last passed to SetActivity; null before the first call.
      /// </summary>
      public IActivity Activity
      {
         get { return activity; }
      }
      /// <summary>
      /// The setter stores the type, pushes it to the chart and refreshes the zone band button.
      /// Unlike a menu pick, it neither raises ChartTypeChanged nor refreshes the banner text.
      /// </summary>
      public ActivityChartBase.ChartType Type
      {
         get { return chartType; }
         set
         {
            chartType = value;
            chart.Type = value;
            RefreshZoneBandButton();
         }
      }
      /// <summary>
      /// Passes straight through to the inner chart; this control keeps no copy of its own.
      /// </summary>
      public IList<ActivityChartBase.ChartType> SecondaryCharts
      {
         get
         {
            return chart.SecondaryCharts;
         }
         set
         {
            chart.SecondaryCharts = value;
         }
      }

      #region Methods
      /// <summary>
      /// Apply theme to this view
      /// </summary>
      /// <param name="visualTheme"></param>
      public void ThemeChanged(ITheme visualTheme)
      {
         // Stored for later use by the tools border paint and the banner menu renderer.
         theme = visualTheme;
         bannerChart.ThemeChanged(visualTheme);
         chart.ThemeChanged(visualTheme);
         panelPage.ThemeChanged(visualTheme);
         // Assigned after panelPage.ThemeChanged, so the theme's window colour is the final
         // background.
         panelPage.BackColor = visualTheme.Window;
      }

      /// <summary>
      /// Apply UI culture settings
      /// </summary>
      /// <param name="culture">The culture to use</param>
      public void UICultureChanged(System.Globalization.CultureInfo culture)
      {
         // The chart is refreshed first, then the banner text is read from chart.ChartTitle, then
         // the zone button and tooltips are reset to culture-specific strings.
         chart.RefreshData();
         RefreshBannerText();
         RefreshZoneBandButton();
         toolTip.SetToolTip(btnMoreCharts, DravoVanSoftware.SportTracks.Properties.Resources.Common_Action_ShowMoreCharts);
         toolTip.SetToolTip(btnSave, DravoVanSoftware.Common.Visuals.CommonResources.Text.ActionSaveImage);
         toolTip.SetToolTip(btnCenter, DravoVanSoftware.SportTracks.Properties.Resources.Common_Action_FitToWindow);
         toolTip.SetToolTip(btnZoomIn, DravoVanSoftware.Common.Visuals.CommonResources.Text.ActionZoomIn);
         toolTip.SetToolTip(btnZoomOut, DravoVanSoftware.Common.Visuals.CommonResources.Text.ActionZoomOut);
      }

      /// <summary>
      /// A null activity disables all six tool buttons, which also start disabled from the
      /// designer; the maximize button is never touched here.
      /// </summary>
      public void SetActivity(IActivity activity, LapDetailInfo lapDetailInfo)
      {
         this.activity = activity;
         chart.SetActivity(activity, lapDetailInfo);
         RefreshBannerText();
         btnZoneBands.Enabled = (activity != null);
         btnMoreCharts.Enabled = (activity != null);
         btnSave.Enabled = (activity != null);
         btnCenter.Enabled = (activity != null);
         btnZoomIn.Enabled = (activity != null);
         btnZoomOut.Enabled = (activity != null);

      }
      /// <summary>
      /// Forwards the laps and the x-axis label mode to the chart; the banner is not refreshed.
      /// </summary>
      public void SetLaps(IList<LapDetailInfo> laps, ActivitySplitsChart.XAxisLabelType xAxisLabelType)
      {
         chart.SetLaps(laps, xAxisLabelType);
      }
      public void SetSelectedLap(LapDetailInfo lapDetailInfo)
      {
         chart.SetSelectedLap(lapDetailInfo);
      }

      /// <summary>
      /// Refresh data
      /// </summary>
      public void RefreshData()
      {
         // Refreshes the chart before the banner reads the chart's title.
         chart.RefreshData();
         RefreshBannerText();
      }

      public void FitToWindow()
      {
         chart.FitToWindow();
      }

      /// <summary>
      /// Only a SelectedLapsType change triggers a chart refresh; the banner text is left as it is.
      /// </summary>
      private void DisplayOptions_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         if (e.PropertyName == "SelectedLapsType")
            chart.RefreshData();
      }
      #endregion

      #region Event Handlers

      /// <summary>
      /// Each time the control becomes visible it pulls the plugin-wide show-tools preference, so a
      /// toggle made in another instance shows up here.
      /// </summary>
      protected override void OnVisibleChanged(EventArgs e)
      {
         base.OnVisibleChanged(e);
         if (Visible)
         {
            ShowChartTools = DravoVanSoftware.SportTracks.Plugin.Activities.ActivitiesPlugin.Instance.ShowChartTools;
         }
      }

      /// <summary>
      /// Draws a 1-pixel line along the tools panel's bottom row in the theme border colour at
      /// alpha 100, stopping 3 pixels short of the right edge; nothing is drawn while the tools are
      /// hidden.
      /// </summary>
      private void panelChartTools_Paint(object sender, PaintEventArgs e)
      {
         // Draw a line at the bottom of the tool panel
         if (bShowChartTools) {
            using (Pen borderColor = new Pen(Color.FromArgb(100, ControlBorder.BorderColor(theme))))
            {
               e.Graphics.DrawLine(borderColor, 0, panelChartTools.Height - 1, panelChartTools.Width - 3, panelChartTools.Height - 1);
            }
         }
      }

      /// <summary>
      /// Only re-raises the click to the host; the view state is changed by the host through
      /// ViewState.
      /// </summary>
      private void btnViewMaximize_Click(object sender, EventArgs e)
      {
         if (MaximizeViewButtonClick != null)
            MaximizeViewButtonClick(sender, e);
      }
      #region Banner chart menu

      /// <summary>
      /// Called to create menu items to change the chart type
      /// </summary>
      /// <param name="menu"></param>
      internal void AddSelectChartTypeMenuItems(ContextMenuStrip menu)
      {
         // Adds one item per menuCharts entry, titled for the current activity, carrying its type
         // in Tag and checked when it matches the chart's current type. Every item shares
         // bannerChartMenu_Select.
         foreach (ActivityChartBase.ChartType type in menuCharts)
         {
            ToolStripMenuItem item =
               new ToolStripMenuItem(ActivitySplitsChart.ChartTitleForType(activity, type), null, bannerChartMenu_Select);
            item.Tag = type;
            item.Checked = (chart.Type == type);
            menu.Items.Add(item);
         }
      }

      /// <summary>
      /// Called when the menu button on the banner menu was clicked.
      /// </summary>
      private void bannerChart_MenuClicked(object sender, EventArgs e)
      {
         // A new menu is built on each click, so the item titles, checks and the tools label
         // reflect the current state.
         ContextMenuStrip bannerMenu = new ContextMenuStrip();
         bannerMenu.ShowCheckMargin = false;
         bannerMenu.Renderer = new DravoVanSoftware.Common.Visuals.ThemedContextMenuStripRenderer(theme);
         
         AddSelectChartTypeMenuItems(bannerMenu);

         bannerMenu.Items.Add(new ToolStripSeparator());

         // Add option to hide chart tools
         string hideToolsLabel = DravoVanSoftware.SportTracks.Properties.Resources.UI_Controls_Chart_ShowChartToolsAction_Text;

         // The label names the action the item will take: hide when the tools are shown, show when
         // they are hidden.
         if (ShowChartTools)
            hideToolsLabel = DravoVanSoftware.SportTracks.Properties.Resources.UI_Controls_Chart_HideChartToolsAction_Text;

         bannerMenu.Items.Add(new ToolStripMenuItem(hideToolsLabel, DravoVanSoftware.SportTracks.Properties.Resources.Image_16_Wrench,
            bannerChartMenu_ToggleChartTools));

         bannerMenu.Items.Add(new ToolStripSeparator());

         // Add option to select more charts
         bannerMenu.Items.Add(new ToolStripMenuItem(DravoVanSoftware.SportTracks.Properties.Resources.Common_Action_ShowMoreCharts, DravoVanSoftware.SportTracks.Properties.Resources.Image_16_Chart,
            bannerChartMenu_MoreCharts));

         bannerMenu.Width = 100;
         // Places the menu's top-left so a 100-pixel menu ends 2 pixels left of the banner's right
         // edge and 1 pixel below it. For a banner with Right 400 and Bottom 22, that is the
         // banner-parent point (298, 23), converted to screen coordinates.
         bannerMenu.Show(bannerChart.Parent.PointToScreen(new Point(bannerChart.Right - (bannerMenu.Width) - 2, bannerChart.Bottom + 1)));
      }

      /// <summary>
      /// Called when the user selects a chart type in the menu.
      /// </summary>
      private void bannerChartMenu_Select(object sender, EventArgs e)
      {
         // Senders that are not ToolStripItems are ignored. An item whose Tag is not a ChartType
         // still refreshes the zone band button and the banner.
         if (sender is ToolStripItem)
         {
            ToolStripItem menu = (ToolStripItem)sender;
            if (menu.Tag is ActivityChartBase.ChartType)
            {
               // chartType is set before the event, so handlers that read Type see the new value.
               // The inner chart only gets the type afterwards, so during the event it still holds
               // the old one.
               chartType = (ActivityChartBase.ChartType)menu.Tag;
               if (ChartTypeChanged != null)
                  ChartTypeChanged(this, null);

               chart.Type = chartType;
            }
            RefreshZoneBandButton();
            RefreshBannerText();
         }
      }

      /// <summary>
      /// Called when the user selects the option to hide/show chart tools
      /// </summary>
      private void bannerChartMenu_ToggleChartTools(object sender, EventArgs e)
      {
         // Goes through the property so the layout and panel visibility update, then stores the
         // result as the plugin-wide preference that OnVisibleChanged reads.
         ShowChartTools = !ShowChartTools;

         // Save user preference for future instances of SplitsChart.
         DravoVanSoftware.SportTracks.Plugin.Activities.ActivitiesPlugin.Instance.ShowChartTools = ShowChartTools;
      }

      /// <summary>
      /// Called when the user selects the option to show more charts
      /// </summary>
      private void bannerChartMenu_MoreCharts(object sender, EventArgs e)
      {
         // The same sequence as btnMoreCharts_Click: let the chart change its secondary charts,
         // then tell the host so it can read SecondaryCharts.
         chart.SelectMoreCharts();

         // Update the secondary chart option
         if (this.SecondaryChartsChanged != null)
            this.SecondaryChartsChanged(this, null);
      }
      #endregion
      #region Laps toggle on chart menu

      /// <summary>
      /// Called when the chart selected laps changes.
      /// </summary>
      private void chart_SelectedLapsChanged(object sender, ActivitySplitsChart.SelectedLapsChangedEventArgs e)
      {
         // Forwards the chart's event with this control as the sender.
         if (SelectedLapsChanged != null)
            SelectedLapsChanged(this, e);
      }
      #endregion
      #region Chart tools

      private void btnZoneBands_Click(object sender, EventArgs e)
      {
         // Flips the one plugin band flag matched by chartType; types not listed reach default and
         // change nothing. For example, ZoneAverageHeartRate flips ShowHeartRateZoneChartBand.
         switch (chartType)
         {
            case ActivityChartBase.ChartType.HeartRateDistance:
            case ActivityChartBase.ChartType.HeartRateTime:
            case ActivityChartBase.ChartType.HeartRatePercentDistance:
            case ActivityChartBase.ChartType.HeartRatePercentTime:
            case ActivityChartBase.ChartType.ZoneAverageHeartRate:
            case ActivityChartBase.ChartType.ZoneMaximumHeartRate:
            case ActivityChartBase.ChartType.ZoneAverageHeartRatePercent:
            case ActivityChartBase.ChartType.ZoneMaximumHeartRatePercent:
               DravoVanSoftware.SportTracks.Plugin.Activities.ActivitiesPlugin.Instance.ShowHeartRateZoneChartBand = !DravoVanSoftware.SportTracks.Plugin.Activities.ActivitiesPlugin.Instance.ShowHeartRateZoneChartBand;
               break;
            case ActivityChartBase.ChartType.GradeDistance:
            case ActivityChartBase.ChartType.GradeTime:
               DravoVanSoftware.SportTracks.Plugin.Activities.ActivitiesPlugin.Instance.ShowClimbZoneChartBand = !DravoVanSoftware.SportTracks.Plugin.Activities.ActivitiesPlugin.Instance.ShowClimbZoneChartBand;
               break;
            case ActivityChartBase.ChartType.SpeedDistance:
            case ActivityChartBase.ChartType.SpeedTime:
            case ActivityChartBase.ChartType.ZoneSpeed:
            case ActivityChartBase.ChartType.ZoneAccumulatedSpeed:
               DravoVanSoftware.SportTracks.Plugin.Activities.ActivitiesPlugin.Instance.ShowSpeedZoneChartBand = !DravoVanSoftware.SportTracks.Plugin.Activities.ActivitiesPlugin.Instance.ShowSpeedZoneChartBand;
               break;
            case ActivityChartBase.ChartType.CadenceDistance:
            case ActivityChartBase.ChartType.CadenceTime:
               DravoVanSoftware.SportTracks.Plugin.Activities.ActivitiesPlugin.Instance.ShowCadenceZoneChartBand = !DravoVanSoftware.SportTracks.Plugin.Activities.ActivitiesPlugin.Instance.ShowCadenceZoneChartBand;
               break;
            case ActivityChartBase.ChartType.PowerDistance:
            case ActivityChartBase.ChartType.PowerTime:
               DravoVanSoftware.SportTracks.Plugin.Activities.ActivitiesPlugin.Instance.ShowPowerZoneChartBand = !DravoVanSoftware.SportTracks.Plugin.Activities.ActivitiesPlugin.Instance.ShowPowerZoneChartBand;
               break;
            default:
               break;
         }
         // The button image is updated first, then RefreshData redraws the chart and banner, then
         // focus returns to the chart.
         RefreshZoneBandButton();
         RefreshData();
         chart.Focus();
      }

      private void btnMoreCharts_Click(object sender, EventArgs e)
      {
         chart.SelectMoreCharts();

         // Update the secondary chart option
         if (this.SecondaryChartsChanged != null)
            this.SecondaryChartsChanged(this, null);
         // Every tool button hands focus back to the chart after acting.
         chart.Focus();
      }

      private void btnSave_Click(object sender, EventArgs e)
      {
         chart.SaveToImage();
         chart.Focus();
      }

      private void btnCenter_Click(object sender, EventArgs e)
      {
         chart.FitToWindow();
         chart.Focus();
      }

      private void btnZoomIn_Click(object sender, EventArgs e)
      {
         chart.ZoomIn();
         chart.Focus();
      }

      private void btnZoomOut_Click(object sender, EventArgs e)
      {
         chart.ZoomOut();
         chart.Focus();
      }
      #endregion

      /// <summary>
      /// Updates the banner to display the correct description text.
      /// </summary>
      private void RefreshBannerText()
      {
         // The banner always shows whatever title the inner chart reports for its current type and
         // data.
         bannerChart.Text = chart.ChartTitle;
      }

      /// <summary>
      /// Maps chartType to a band type, reads that band's plugin flag and sets the image and
      /// tooltip. When bands are on, the tooltip offers to hide them; when off, to show them. The
      /// button is visible only when showZoneBandsButton is true and the type has a band.
      /// </summary>
      private void RefreshZoneBandButton() {
         
         bool showZoneBands = false;
         switch (ActivityChartBase.ZoneBandTypeForChartType(chartType)) {
            case ActivityChartBase.ZoneBandTypes.HeartRate:
               showZoneBands = (DravoVanSoftware.SportTracks.Plugin.Activities.ActivitiesPlugin.Instance.ShowHeartRateZoneChartBand);
               break;
            case ActivityChartBase.ZoneBandTypes.Climb:
               showZoneBands = (DravoVanSoftware.SportTracks.Plugin.Activities.ActivitiesPlugin.Instance.ShowClimbZoneChartBand);
               break;
            case ActivityChartBase.ZoneBandTypes.Speed:
               showZoneBands = (DravoVanSoftware.SportTracks.Plugin.Activities.ActivitiesPlugin.Instance.ShowSpeedZoneChartBand);
               break;
            case ActivityChartBase.ZoneBandTypes.Cadence:
               showZoneBands = (DravoVanSoftware.SportTracks.Plugin.Activities.ActivitiesPlugin.Instance.ShowCadenceZoneChartBand);
               break;
            case ActivityChartBase.ZoneBandTypes.Power:
               showZoneBands = (DravoVanSoftware.SportTracks.Plugin.Activities.ActivitiesPlugin.Instance.ShowPowerZoneChartBand);
               break;
            default:
               break;
         }
         btnZoneBands.Visible = (showZoneBandsButton && 
            (ActivityChartBase.ZoneBandTypeForChartType(chartType) != ActivityChartBase.ZoneBandTypes.None));
         if (showZoneBands) {
            btnZoneBands.CenterImage = DravoVanSoftware.SportTracks.Properties.Resources.Image_16_ChartZoneBand;
            toolTip.SetToolTip(btnZoneBands, DravoVanSoftware.SportTracks.Properties.Resources.Common_Action_HideZones);
         } else {
            btnZoneBands.CenterImage = DravoVanSoftware.SportTracks.Properties.Resources.Image_16_ChartZoneBandOff;
            toolTip.SetToolTip(btnZoneBands, DravoVanSoftware.SportTracks.Properties.Resources.Common_Action_ShowZones);
         }
      }
      #endregion

      #region Dispose, InitializeComponent

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         // Disposing components releases the tooltip, which was created with that container.
         if (disposing && components != null)
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }
      /// <summary>
      /// Designer-style layout at 400x400. The tool buttons are 21x21 and anchored top-right, the
      /// banner hosts the maximize button, and the chart is anchored on all sides so it grows with
      /// the control.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         this.bannerChart = new ActionBanner();
         this.btnViewMaximize = new DravoVanSoftware.Common.Visuals.Button();
         this.panelChartTools = new System.Windows.Forms.Panel();
         this.btnZoneBands = new DravoVanSoftware.Common.Visuals.Button();
         this.btnMoreCharts = new DravoVanSoftware.Common.Visuals.Button();
         this.btnSave = new DravoVanSoftware.Common.Visuals.Button();
         this.btnCenter = new DravoVanSoftware.Common.Visuals.Button();
         this.btnZoomOut = new DravoVanSoftware.Common.Visuals.Button();
         this.btnZoomIn = new DravoVanSoftware.Common.Visuals.Button();
         this.toolTip = new System.Windows.Forms.ToolTip(this.components);
         this.panelPage = new DravoVanSoftware.Common.Visuals.Panel();
         this.chart = new ActivitySplitsChart();
         this.bannerChart.SuspendLayout();
         this.panelChartTools.SuspendLayout();
         this.panelPage.SuspendLayout();
         this.SuspendLayout();
         // 
         // bannerChart
         // 
         this.bannerChart.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                     | AnchorStyles.Right)));
         this.bannerChart.BackColor = Color.Transparent;
         this.bannerChart.Controls.Add(this.btnViewMaximize);
         this.bannerChart.HasMenuButton = true;
         this.bannerChart.Location = new System.Drawing.Point(0, 0);
         this.bannerChart.Name = "bannerChart";
         this.bannerChart.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.bannerChart.Size = new System.Drawing.Size(400, 22);
         this.bannerChart.Style = DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle.Header2;
         this.bannerChart.TabIndex = 3;
         this.bannerChart.Text = "Chart";
         this.bannerChart.UseStyleFont = true;
         // 
         // btnViewMaximize
         // 
         this.btnViewMaximize.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
         this.btnViewMaximize.BackColor = System.Drawing.Color.Transparent;
         this.btnViewMaximize.BorderColor = System.Drawing.Color.FromArgb(((byte)(100)), ((byte)(40)), ((byte)(50)), ((byte)(120)));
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
         this.panelChartTools.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                     | AnchorStyles.Right)));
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
         // btnZoneBands
         // 
         this.btnZoneBands.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
         this.btnZoneBands.BackColor = System.Drawing.Color.Transparent;
         this.btnZoneBands.BorderColor = System.Drawing.Color.FromArgb(((byte)(100)), ((byte)(40)), ((byte)(50)), ((byte)(120)));
         this.btnZoneBands.CenterImage = DravoVanSoftware.SportTracks.Properties.Resources.Image_16_ChartZoneBand;
         this.btnZoneBands.DialogResult = System.Windows.Forms.DialogResult.None;
         this.btnZoneBands.Enabled = false;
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
         this.btnMoreCharts.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
         this.btnMoreCharts.BackColor = System.Drawing.Color.Transparent;
         this.btnMoreCharts.BorderColor = System.Drawing.Color.FromArgb(((byte)(100)), ((byte)(40)), ((byte)(50)), ((byte)(120)));
         this.btnMoreCharts.CenterImage = DravoVanSoftware.SportTracks.Properties.Resources.Image_16_Chart;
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
         this.btnSave.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
         this.btnSave.BackColor = System.Drawing.Color.Transparent;
         this.btnSave.BorderColor = System.Drawing.Color.FromArgb(((byte)(100)), ((byte)(40)), ((byte)(50)), ((byte)(120)));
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
         this.btnCenter.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
         this.btnCenter.BackColor = System.Drawing.Color.Transparent;
         this.btnCenter.BorderColor = System.Drawing.Color.FromArgb(((byte)(100)), ((byte)(40)), ((byte)(50)), ((byte)(120)));
         this.btnCenter.CenterImage = DravoVanSoftware.SportTracks.Properties.Resources.Image_16_CenterChart;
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
         this.btnZoomOut.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
         this.btnZoomOut.BackColor = System.Drawing.Color.Transparent;
         this.btnZoomOut.BorderColor = System.Drawing.Color.FromArgb(((byte)(100)), ((byte)(40)), ((byte)(50)), ((byte)(120)));
         this.btnZoomOut.CenterImage = DravoVanSoftware.SportTracks.Properties.Resources.Image_16_ZoomOut;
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
         this.btnZoomIn.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
         this.btnZoomIn.BackColor = System.Drawing.Color.Transparent;
         this.btnZoomIn.BorderColor = System.Drawing.Color.FromArgb(((byte)(100)), ((byte)(40)), ((byte)(50)), ((byte)(120)));
         this.btnZoomIn.CenterImage = DravoVanSoftware.SportTracks.Properties.Resources.Image_16_ZoomIn;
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
         this.panelPage.BorderColor = System.Drawing.Color.Gray;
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
         this.chart.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                     | AnchorStyles.Left)
                     | AnchorStyles.Right)));
         this.chart.CanSelectMoreCharts = true;
         this.chart.Location = new System.Drawing.Point(2, 47);
         this.chart.Name = "chart";
         this.chart.Size = new System.Drawing.Size(395, 350);
         this.chart.TabIndex = 4;
         // 
         // ActivitySplitsChartWithBanner
         // 
         this.Controls.Add(this.panelPage);
         this.Name = "ActivitySplitsChartWithBanner";
         this.Size = new System.Drawing.Size(400, 400);
         this.bannerChart.ResumeLayout(false);
         this.panelChartTools.ResumeLayout(false);
         this.panelPage.ResumeLayout(false);
         this.ResumeLayout(false);
      }
      #endregion
   }
}
