/*
 * Wraps an ActivityDetailChart with a banner header and a row of tool buttons. It passes activity,
 * selection, theme and culture changes into the chart, and keeps the banner title and the button
 * states in step with it. The banner's menu switches chart type, shows or hides the tool row, and
 * opens the secondary-chart picker. Tool row visibility, zone band flags and lap marker choices
 * live on ActivitiesPlugin.Instance, so other views that read those settings share them. Chart
 * selection events are raised again with this control as the sender, so callers never subscribe to
 * the inner chart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data.Options;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
   public partial class ActivityDetailChartWithBanner : UserControl
   {
      public ActivityDetailChartWithBanner()
      {
         // InitializeComponent has to run first, because every handler below attaches to controls
         // that it creates.
         InitializeComponent();

         // Application.Instance can be null, for example in the designer; in that case display
         // option changes are not followed.
         if (Application.Instance != null)
            Application.Instance.DisplayOptions.PropertyChanged += new PropertyChangedEventHandler(DisplayOptions_PropertyChanged);

         // The designer leaves the Save button's CenterImage null, so its icon is set here from
         // the shared common resources.
         btnSave.CenterImage = CommonResources.Images.Save16;

         panelChartTools.Paint += new PaintEventHandler(panelChartTools_Paint);
         btnViewMaximize.Click += new EventHandler(btnViewMaximize_Click);
         bannerChart.MenuClicked += new EventHandler(bannerChart_MenuClicked);

         chart.SelectedDistanceChanged += new ActivityChartBase.SelectedDistanceChangedHandler(chart_SelectedDistanceChanged);
         chart.SelectedZonesChanged += new ActivityDetailChart.SelectedZonesChangedHandler(chart_SelectedZonesChanged);

         btnShowLapType.Click += new EventHandler(btnShowLapType_Click);
         btnZoneBands.Click += new EventHandler(btnZoneBands_Click);
         btnMoreCharts.Click += new EventHandler(btnMoreCharts_Click);
         btnSave.Click += new EventHandler(btnSave_Click);
         btnCenter.Click += new EventHandler(btnCenter_Click);
         btnZoomIn.Click += new EventHandler(btnZoomIn_Click);
         btnZoomOut.Click += new EventHandler(btnZoomOut_Click);
      }
      #region Public fields

      /// <summary>
      /// Stays null until ThemeChanged is called. The paint handler, the menu renderer and the lap
      /// marker popup all read it.
      /// </summary>
      private ITheme theme;
      private IActivity activity;

      /// <summary>
      /// Chart types offered in the banner menu. Within each group of the menu (non-category axis
      /// first, category axis second) the items keep this order.
      /// </summary>
      private IList<ActivityChartBase.ChartType> menuCharts = new ActivityChartBase.ChartType[] {
         ActivityChartBase.ChartType.ElevationDistance, ActivityChartBase.ChartType.ElevationTime,
         ActivityChartBase.ChartType.GradeDistance, ActivityChartBase.ChartType.GradeTime,
         ActivityChartBase.ChartType.SpeedDistance, ActivityChartBase.ChartType.SpeedTime,
         ActivityChartBase.ChartType.HeartRateDistance, ActivityChartBase.ChartType.HeartRateTime,
         ActivityChartBase.ChartType.HeartRatePercentDistance, ActivityChartBase.ChartType.HeartRatePercentTime,
         ActivityChartBase.ChartType.ZoneElevationChange,
         ActivityChartBase.ChartType.ZoneDistance,
         ActivityChartBase.ChartType.ZoneTime,
         ActivityChartBase.ChartType.ZoneSpeed,
         ActivityChartBase.ChartType.ZoneSpeedVsAverage,
         ActivityChartBase.ChartType.ZoneAverageHeartRate,
         ActivityChartBase.ChartType.ZoneMaximumHeartRate,
         ActivityChartBase.ChartType.ZoneAverageHeartRatePercent,
         ActivityChartBase.ChartType.ZoneMaximumHeartRatePercent
      };
      /// <summary>
      /// Write-only. Nothing is rebuilt at once; the list is read each time the banner menu opens,
      /// so a new list shows up at the next opening.
      /// </summary>
      public IList<ActivityChartBase.ChartType> MenuCharts
      {
         set { menuCharts = value; }
      }

      /// <summary>
      /// Starts true, to match the designer layout with the tool row visible. The setter only
      /// changes bounds when the value actually flips.
      /// </summary>
      private bool bShowChartTools = true;
      public bool ShowChartTools
      {
         get { return bShowChartTools; }
         set {
            if (bShowChartTools != value) {
               bShowChartTools = value;
               if (bShowChartTools) {
                  // Shown, the chart starts under the tool row. With the designer sizes (tool row
                  // at y 22, 23 high, control 400 by 400) the chart gets (2, 45, 395, 352);
                  // hidden, it moves up to (2, 22, 395, 375) and takes the row's space.
                  chart.Bounds = new Rectangle(2, panelChartTools.Bottom, Width - 5, Height - panelChartTools.Bottom - 3);
                  panelChartTools.Visible = true;
               } else {
                  chart.Bounds = new Rectangle(2, panelChartTools.Top, Width - 5, Height - panelChartTools.Top - 3);
                  panelChartTools.Visible = false;
               }
            }
         }
      }

      private ViewPanel.PanelState viewState;
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      [Browsable(false)]
      public ViewPanel.PanelState ViewState
      {
         get { return viewState; }
         set
         {
            viewState = value;
            // Keeps the maximize button's icon in step with the panel state that was set.
            btnViewMaximize.CenterImage = ViewPanel.ImageForPanelState(viewState);
         }
      }

      public IActivity Activity
      {
         // The activity last passed to SetActivity, or null before the first call.
         get { return activity; }
      }

      public ZoneCategoryInfo ZoneCategory
      {
         get { return chart.ZoneCategory; }
         set { chart.ZoneCategory = value; }
      }

      /// <summary>
      /// Own copy of the chart type. It sets the menu check marks and picks which zone band flag
      /// the band button reads and toggles.
      /// </summary>
      private ActivityChartBase.ChartType chartType;
      public ActivityChartBase.ChartType Type
      {
         get { return chartType; }
         // Setting the type from code does not raise ChartTypeChanged; only a choice in the banner
         // menu does.
         set
         {
            chartType = value;
            chart.Type = value;
            RefreshZoneBandButton();
         }
      }

      public IList<ActivityDetailChart.SecondaryChartType> SecondaryCharts
      {
         get { return chart.SecondaryCharts; }
         set { chart.SecondaryCharts = value; }
      }

      public event EventHandler ChartTypeChanged;
      public event EventHandler SecondaryChartsChanged;
      public event ActivityChartBase.SelectedDistanceChangedHandler SelectedDistanceChanged;
      public event ActivityDetailChart.SelectedZonesChangedHandler SelectedZonesChanged;
      public event EventHandler MaximizeViewButtonClick;
      #endregion

      #region Public methods
      public void ThemeChanged(ITheme visualTheme) {
         // The theme is stored for later painting, menus and popups, then passed on to each themed
         // child.
         theme = visualTheme;
         bannerChart.ThemeChanged(visualTheme);
         chart.ThemeChanged(visualTheme);
         panelPage.ThemeChanged(visualTheme);
         panelPage.BackColor = visualTheme.Window;
      }

      /// <summary>
      /// Re-reads every piece of text that comes from resources: the chart's labels, the banner
      /// title, the zone band tooltip and the fixed button tooltips.
      /// </summary>
      public void UICultureChanged(CultureInfo culture)
      {
         chart.RefreshData();
         RefreshBannerText();
         RefreshZoneBandButton();
         toolTip.SetToolTip(btnShowLapType, CommonResources.Text.LabelSplits);
         toolTip.SetToolTip(btnMoreCharts, Properties.Resources.Common_Action_ShowMoreCharts);
         toolTip.SetToolTip(btnSave, Properties.Resources.Common_Action_SaveImage);
         toolTip.SetToolTip(btnCenter, Properties.Resources.Common_Action_FitToWindow);
         toolTip.SetToolTip(btnZoomIn, CommonResources.Text.ActionZoomIn);
         toolTip.SetToolTip(btnZoomOut, CommonResources.Text.ActionZoomOut);
      }

      /// <summary>
      /// A null activity disables every tool button except the zone band button, whose visibility
      /// follows the chart type instead. The maximize button is left alone.
      /// </summary>
      public void SetActivity(IActivity activity, ZoneInfo zone)
      {
         this.activity = activity;
         chart.SetActivity(activity, zone);
         RefreshBannerText();
         btnShowLapType.Enabled = activity != null;
         btnMoreCharts.Enabled = activity != null;
         btnSave.Enabled = activity != null;
         btnCenter.Enabled = activity != null;
         btnZoomIn.Enabled = activity != null;
         btnZoomOut.Enabled = activity != null;
      }

      /// <summary>
      /// Plain pass-throughs to the chart's range selection.
      /// </summary>
      public void SetSelectedRanges(IValueRangeSeries<DateTime> ranges, bool bClearSelected)
      {
         chart.SetSelectedRanges(ranges, bClearSelected);
      }

      public void SetSelectedRanges(ZoneInfo zone, bool bClearSelected)
      {
         chart.SetSelectedRanges(zone, bClearSelected);
      }

      public void SetSelectedRange(DateTime start, DateTime end)
      {
         chart.SetSelectedRange(start, end);
      }

      /// <summary>
      /// The banner text is refreshed after the chart, because the title is read back from the
      /// chart.
      /// </summary>
      public void RefreshData()
      {
         chart.RefreshData();
         RefreshBannerText();
      }
      #endregion

      #region Private methods
      /// <summary>
      /// Only the selected lap type matters here; the chart picks up the new option when it
      /// refreshes.
      /// </summary>
      void DisplayOptions_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         if (e.PropertyName == DisplayOptions.PropertyName.SelectedLapsType) {
            chart.RefreshData();
         }
      }
      /// <summary>
      /// Reads the plugin-wide setting each time the control becomes visible, so a tool row toggle
      /// made in another view applies here too.
      /// </summary>
      protected override void OnVisibleChanged(EventArgs e)
      {
         base.OnVisibleChanged(e);
         if (Visible) {
            ShowChartTools = Plugin.Activities.ActivitiesPlugin.Instance.ShowChartTools;
         }
      }
      /// <summary>
      /// Draws a faint separator (alpha 100 over the theme's border color) along the row's bottom
      /// pixel. It stops 3 pixels short of the right edge.
      /// </summary>
      void panelChartTools_Paint(object sender, PaintEventArgs e)
      {
         if (bShowChartTools) {
            using (Pen pen = new Pen(Color.FromArgb(100, ControlBorder.BorderColor(theme)))) {
               e.Graphics.DrawLine(pen, 0, panelChartTools.Height - 1, panelChartTools.Width - 3, panelChartTools.Height - 1);
            }
         }
      }

      /// <summary>
      /// Passes on the button as the sender, unlike the selection events, which use this control.
      /// </summary>
      void btnViewMaximize_Click(object sender, EventArgs e)
      {
         if (MaximizeViewButtonClick != null) {
            MaximizeViewButtonClick(sender, e);
         }
      }

      /// <summary>
      /// The menu is built fresh on every click. Two passes over menuCharts put time and distance
      /// charts first, then category-axis charts after a single separator. That separator is added
      /// only when at least one category chart is in the list.
      /// </summary>
      void bannerChart_MenuClicked(object sender, EventArgs e)
      {
         ContextMenuStrip menu = new ContextMenuStrip();
         menu.ShowCheckMargin = false;
         menu.Renderer = new ThemedToolStripRenderer(theme);

         foreach (ActivityChartBase.ChartType type in menuCharts)
         {
            if (ActivityChartBase.XAxisTypeForChartType(type) != ActivityChartBase.XAxisTypes.Category)
            {
                var item = new ToolStripMenuItem(ActivityChartBase.ChartTitleForType(activity, type), null, new EventHandler(bannerChartMenu_Select));
                item.Tag = type;
                // The check mark follows the stored chartType, so a type set through Type is also
                // shown as checked.
                item.Checked = chartType == type;
                menu.Items.Add(item);
            }
         }
         bool bAddedCategorySeparator = false;
         foreach (ActivityChartBase.ChartType type in menuCharts)
         {
            if (ActivityChartBase.XAxisTypeForChartType(type) == ActivityChartBase.XAxisTypes.Category)
            {
               if (!bAddedCategorySeparator) {
                  bAddedCategorySeparator = true;
                  menu.Items.Add(new ToolStripSeparator());
               }
                var item = new ToolStripMenuItem(ActivityChartBase.ChartTitleForType(activity, type), null, new EventHandler(bannerChartMenu_Select));
                item.Tag = type;
                item.Checked = chartType == type;
                menu.Items.Add(item);
            }
         }

         menu.Items.Add(new ToolStripSeparator());

         string toggle = Resources.UI_Controls_Chart_ShowChartToolsAction_Text;
         if (ShowChartTools) {
            toggle = Resources.UI_Controls_Chart_HideChartToolsAction_Text;
         }
         menu.Items.Add(new ToolStripMenuItem(toggle, Resources.Image_16_Wrench, new EventHandler(bannerChartMenu_ToggleChartTools)));

         menu.Items.Add(new ToolStripSeparator());

         menu.Items.Add(new ToolStripMenuItem(Resources.Common_Action_ShowMoreCharts, Resources.Image_16_Chart,
            new EventHandler(bannerChartMenu_MoreCharts)));

         // The width is set before the position is worked out, because the position uses it.
         menu.Width = 100;

         // Places the menu's right edge 2 pixels inside the banner's right edge, just below the
         // banner, converted to screen coordinates through the banner's parent.
         menu.Show(this.bannerChart.Parent.PointToScreen(new Point(this.bannerChart.Right - menu.Width - 2, this.bannerChart.Bottom + 1)));
      }

      /// <summary>
      /// chartType is stored before ChartTypeChanged is raised, so listeners that read Type see the
      /// new value. The inner chart is switched afterwards.
      /// </summary>
      void bannerChartMenu_Select(object sender, EventArgs e)
      {
         if (sender is ToolStripItem) {
            ToolStripItem item = (ToolStripItem) sender;
            if (item.Tag is ActivityChartBase.ChartType) {
               this.chartType = (ActivityChartBase.ChartType) item.Tag;
               if (ChartTypeChanged != null) {
                  ChartTypeChanged(this, null);
               }
               chart.Type = chartType;
            }
            RefreshZoneBandButton();
            // The banner is refreshed after chart.Type is set, so the title is read from the chart
            // that was just switched.
            RefreshBannerText();
         }
      }

      void bannerChartMenu_ToggleChartTools(object sender, EventArgs e)
      {
         // Flips the local state and then saves it to the plugin, so other instances pick it up
         // the next time they become visible.
         ShowChartTools = !ShowChartTools;
         Plugin.Activities.ActivitiesPlugin.Instance.ShowChartTools = ShowChartTools;
      }

      /// <summary>
      /// Does the same as the More Charts button, except that focus is not moved back to the chart.
      /// </summary>
      void bannerChartMenu_MoreCharts(object sender, EventArgs e)
      {
         chart.SelectMoreCharts();
         if (SecondaryChartsChanged != null)
         {
            SecondaryChartsChanged(this, null);
         }
      }

      /// <summary>
      /// Raised again with this control as the sender, so callers do not need the inner chart.
      /// </summary>
      void chart_SelectedDistanceChanged(object sender, ActivityChartBase.SelectedDistanceChangedEventArgs e)
      {
         if (SelectedDistanceChanged != null) {
            SelectedDistanceChanged(this, e);
         }
      }

      void chart_SelectedZonesChanged(object sender, ActivityDetailChart.SelectedZonesChangedEventArgs e)
      {
         if (SelectedZonesChanged != null)
         {
            SelectedZonesChanged(this, e);
         }
      }

      /// <summary>
      /// The popup gets "none" as the inverse of ShowLapMarkersOnChart. Its callback writes both
      /// plugin settings back.
      /// </summary>
      void btnShowLapType_Click(object sender, EventArgs e)
      {

         SplitsMarkerPopup.OpenPopup(theme, btnShowLapType, !Plugin.Activities.ActivitiesPlugin.Instance.ShowLapMarkersOnChart,
            Plugin.Activities.ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedLapsType,
            delegate(bool none, ActivityLapsType lapType) {
               Plugin.Activities.ActivitiesPlugin.Instance.ShowLapMarkersOnChart = !none;
               Plugin.Activities.ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedLapsType = lapType;
            });
      }


      /// <summary>
      /// Toggles the plugin flag of the band family that the current chart type belongs to; any
      /// other type changes no flag. The button is then refreshed, the chart redrawn, and focus
      /// given back to the chart.
      /// </summary>
      void btnZoneBands_Click(object sender, EventArgs e)
      {
         switch (chartType) {
            case ActivityChartBase.ChartType.HeartRateDistance:
            case ActivityChartBase.ChartType.HeartRateTime:
            case ActivityChartBase.ChartType.HeartRatePercentDistance:
            case ActivityChartBase.ChartType.HeartRatePercentTime:
            case ActivityChartBase.ChartType.ZoneAverageHeartRate:
            case ActivityChartBase.ChartType.ZoneMaximumHeartRate:
            case ActivityChartBase.ChartType.ZoneAverageHeartRatePercent:
            case ActivityChartBase.ChartType.ZoneMaximumHeartRatePercent:
               Plugin.Activities.ActivitiesPlugin.Instance.ShowHeartRateZoneChartBand = !Plugin.Activities.ActivitiesPlugin.Instance.ShowHeartRateZoneChartBand;
               break;
            case ActivityChartBase.ChartType.GradeDistance:
            case ActivityChartBase.ChartType.GradeTime:
               Plugin.Activities.ActivitiesPlugin.Instance.ShowClimbZoneChartBand = !Plugin.Activities.ActivitiesPlugin.Instance.ShowClimbZoneChartBand;
               break;
            case ActivityChartBase.ChartType.SpeedDistance:
            case ActivityChartBase.ChartType.SpeedTime:
            case ActivityChartBase.ChartType.ZoneSpeed:
            case ActivityChartBase.ChartType.ZoneAccumulatedSpeed:
               Plugin.Activities.ActivitiesPlugin.Instance.ShowSpeedZoneChartBand = !Plugin.Activities.ActivitiesPlugin.Instance.ShowSpeedZoneChartBand;
               break;
            case ActivityChartBase.ChartType.CadenceDistance:
            case ActivityChartBase.ChartType.CadenceTime:
               Plugin.Activities.ActivitiesPlugin.Instance.ShowCadenceZoneChartBand = !Plugin.Activities.ActivitiesPlugin.Instance.ShowCadenceZoneChartBand;
               break;
            case ActivityChartBase.ChartType.PowerDistance:
            case ActivityChartBase.ChartType.PowerTime:
               Plugin.Activities.ActivitiesPlugin.Instance.ShowPowerZoneChartBand = !Plugin.Activities.ActivitiesPlugin.Instance.ShowPowerZoneChartBand;
               break;
         }
         RefreshZoneBandButton();
         RefreshData();
         chart.Focus();
      }

      void btnMoreCharts_Click(object sender, EventArgs e)
      {
         // Focus goes back to the chart after each tool action, so keyboard input reaches the
         // chart and not the button.
         chart.SelectMoreCharts();
         if (SecondaryChartsChanged != null)
         {
            SecondaryChartsChanged(this, null);
         }
         chart.Focus();
      }

      void btnSave_Click(object sender, EventArgs e)
      {
         chart.SaveToImage();
         chart.Focus();
      }

      void btnCenter_Click(object sender, EventArgs e)
      {
         chart.FitToWindow();
         chart.Focus();
      }

      void btnZoomIn_Click(object sender, EventArgs e)
      {
         chart.ZoomIn();
         chart.Focus();
      }

      void btnZoomOut_Click(object sender, EventArgs e)
      {
         chart.ZoomOut();
         chart.Focus();
      }

      void RefreshBannerText()
      {
         // The banner shows whatever title the chart produces for its current type and activity.
         bannerChart.Text = chart.ChartTitle;
      }

      /// <summary>
      /// Reads the band flag for the current chart type's family and shows the button only when
      /// that family is not None. The lap type button is moved 2 pixels left of whichever button is
      /// its right neighbour. With the designer positions it sits at 250 - 2 - 21 = 227 next to the
      /// band button, or at 276 - 23 = 253 next to More Charts when the band button is hidden.
      /// </summary>
      void RefreshZoneBandButton()
      {
         bool showingZoneBand = false;
         switch (ActivityChartBase.ZoneBandTypeForChartType(chartType)) {
            case ActivityChartBase.ZoneBandTypes.HeartRate:
               showingZoneBand = Plugin.Activities.ActivitiesPlugin.Instance.ShowHeartRateZoneChartBand;
               break;
            case ActivityChartBase.ZoneBandTypes.Climb:
               showingZoneBand = Plugin.Activities.ActivitiesPlugin.Instance.ShowClimbZoneChartBand;
               break;
            case ActivityChartBase.ZoneBandTypes.Speed:
               showingZoneBand = Plugin.Activities.ActivitiesPlugin.Instance.ShowSpeedZoneChartBand;
               break;
            case ActivityChartBase.ZoneBandTypes.Cadence:
               showingZoneBand = Plugin.Activities.ActivitiesPlugin.Instance.ShowCadenceZoneChartBand;
               break;
            case ActivityChartBase.ZoneBandTypes.Power:
               showingZoneBand = Plugin.Activities.ActivitiesPlugin.Instance.ShowPowerZoneChartBand;
               break;
         }
         bool enabled = (ActivityChartBase.ZoneBandTypeForChartType(chartType) != ActivityChartBase.ZoneBandTypes.None);
         btnZoneBands.Visible = enabled;
         Control lastVisible = (enabled ? btnZoneBands : btnMoreCharts);
         btnShowLapType.Left = lastVisible.Left - 2 - btnShowLapType.Width;
         // The icon and tooltip show the current state: bands on shows the normal icon with a
         // "hide" tooltip; bands off shows the "off" icon with a "show" tooltip.
         if (showingZoneBand) {
            btnZoneBands.CenterImage = Properties.Resources.Image_16_ChartZoneBand;
            toolTip.SetToolTip(btnZoneBands, Properties.Resources.Common_Action_HideZones);
         } else {
            btnZoneBands.CenterImage = Properties.Resources.Image_16_ChartZoneBandOff;
            toolTip.SetToolTip(btnZoneBands, Properties.Resources.Common_Action_ShowZones);
         }
      }

      protected override void Dispose(bool disposing)
      {
         // components holds the tooltip, which is disposed here along with this control.
         if (disposing && (components != null)) {
            components.Dispose();
         }
         base.Dispose(disposing);
      } 
      #endregion
   }
}
