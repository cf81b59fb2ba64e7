/*
 * Ties an activity details chart to a banner, driven by a banner controller, and to a toolbar, and
 * passes the chart's type, secondary-type and selection events on to its own listeners. The
 * constructor wires the three parts together and subscribes to the application's display options
 * when an application instance exists. Chart type changes, display option changes and RefreshData
 * all run RefreshShowLapsState and RefreshShowZonesState. These read plugin-wide flags and push
 * the laps and zones state into both the toolbar and the chart. The theme given to ThemeChanged is
 * kept for the laps popup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data;
using System.Globalization;
using DravoVanSoftware.SportTracks.UI.Controls;
using static DravoVanSoftware.SportTracks.UI.Controls.Chart.ActivityCharts;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView
	{
	/// <summary>
	/// A UserControl, coupling a ActivityDetailsChart with a 
	/// chart bar to switch between selected chart types.
	/// </summary>
	public partial class ActivityDetailChartWithBanner : UserControl
		{
		public event EventHandler ChartTypeChanged;
		public event EventHandler ChartSecondaryTypesChanged;
		public event EventHandler SelectionChanged;

		private ITheme theme;
		private ChartTypeBannerController<IActivityDetailsChartDataProvider> chartBannerController;
		private float chartToolsRowHeight;

		public ActivityDetailChartWithBanner()
			{
			InitializeComponent();
			// Saves the toolbar row's designer height before anything can zero it, so
			// ShowChartTools can restore it later; with the designer values this is 22.
			chartToolsRowHeight = chartLayoutPanel.RowStyles[chartLayoutPanel.GetCellPosition(chartToolbar).Row].Height;

			chartBanner.ViewState = UI.ViewPanel.PanelState.Panel2LowerHalf;
			// Raises the banner's view-state button click again as this control's own
			// ViewStateButtonClick, keeping the banner as sender.
			chartBanner.ViewStateButtonClick += delegate(object sender, EventArgs e) { if (ViewStateButtonClick != null) { ViewStateButtonClick(sender, e); } };

			chartBannerController = new ChartPageBannerController(chartBanner, chart);
			chartBannerController.CanSelectMoreCharts = true;
			// When the banner controller toggles chart tools, the row height is synced through
			// ShowChartTools before ShowChartToolsChanged listeners are told.
			chartBannerController.ShowChartToolsChanged += delegate(object sender, EventArgs e) {
				ShowChartTools = chartBannerController.ShowChartTools;
				if (ShowChartToolsChanged != null) { ShowChartToolsChanged(sender, e); }
			};

			//Handle chartToolbar button click events.
			chartToolbar.LapsButtonClick += delegate(object sender, EventArgs e) { OnChartShowLapsClick(); };
			chartToolbar.ShowZonesButtonClick += delegate(object sender, EventArgs e) { OnChartShowZonesClick(); };

			//Handle chart changed events.
			chart.TypeChanged += new EventHandler(OnChartTypeChanged);
			chart.SecondaryTypesChanged += new EventHandler(OnChartSecondaryTypesChanged);
			chart.SelectionChanged += new EventHandler(OnChartSelectionChanged);

			// The toolbar is given the chart again after each ChartType or AvailableCharts change.
			chartToolbar.Chart = chart;

			// Listen to changes in local display options
			if (Application.Instance != null)
				Application.Instance.DisplayOptions.PropertyChanged += new PropertyChangedEventHandler(OnDisplayOptionsPropertyChanged);
			}

		public void ThemeChanged(ITheme visualTheme)
			{
			// Kept for OnChartShowLapsClick, which passes it to the popup; it stays null until
			// ThemeChanged is first called.
			theme = visualTheme;
			chartPanel.ThemeChanged(visualTheme);
			chartPanel.BackColor = visualTheme.Window;
			chartBannerController.ThemeChanged(visualTheme);

			chart.ThemeChanged(visualTheme);
			}

		public void UICultureChanged(CultureInfo culture)
			{
			chartBannerController.UICultureChanged(culture);
			chartToolbar.UICultureChanged(culture);
			chart.UICultureChanged(culture);
			}

		public IActivityDetailsChartDataProvider ChartType 
			{
			get { 
				return chart.Type; 
			} 
			set
				{ 
				chart.Type = value;
				chartToolbar.Chart = chart;
				}
			}

		public IList<IActivityDetailsChartDataProvider> ChartSecondaryTypes 
			{
			get 
				{
				return chart.SecondaryTypes; 
				} 
			set 
				{
				chart.SecondaryTypes = value;
				}
			}

		public IList<IActivityDetailsChartDataProvider> AvailableCharts 
			{ 
			set 
				{
				// Secondary types always come from the plugin's standard provider list, whatever
				// value is passed; only the banner's primary choices follow the argument.
				chartBannerController.AvailableChartTypes = value;
				// Set the available secondary types.
				chart.AvailableSecondaryTypes = ActivitiesPlugin.Instance.StandardDetailChartProviders;
				chartToolbar.Chart = chart;
				}
			}

		public UI.ViewPanel.PanelState ViewState
			{
			set { chartBanner.ViewState = value; }
			get { return chartBanner.ViewState; }
			}

		public bool ShowChartTools {
			set
				{
				chartBannerController.ShowChartTools = value;
				// Hiding collapses the toolbar row to zero height rather than removing the
				// toolbar; showing restores the height saved in the constructor.
				chartLayoutPanel.RowStyles[chartLayoutPanel.GetCellPosition(chartToolbar).Row].Height = value ? chartToolsRowHeight : 0;
				}
			get { return chartBannerController.ShowChartTools; }
		}

		public void SetActivity(IActivity activity, ZoneInfo selectedZone)
			{
			// A null activity disables the toolbar buttons but is still passed to the chart.
			chartToolbar.ButtonsDisabled = activity == null;
			chart.SetActivity(activity, selectedZone);
			}

		public ZoneInfo SelectedZone
			{
			get { return chart.SelectedZone; }
			set { chart.SelectedZone = value; }
			}

		public ZoneCategoryInfo ZoneCategory
			{
			get { return chart.ZoneCategory; }
			set { chart.ZoneCategory = value; }
			}

		public IValueRange<DateTime> SelectedTimeRange
			{
			set { chart.SelectedTimeRange = value; }
			}

		public IList<IValueRange<float>> SelectedDistanceRanges
			{
			get { return chart.SelectedDistanceRanges; }
			}

		public void RefreshData(bool zoomToData)
			{
			// The chart is refreshed before the zones and laps state, because both read the
			// chart's current ZoneBandType and XAxisType.
			chartBannerController.RefreshBannerText();
			chart.RefreshData(zoomToData);
			RefreshShowZonesState();
			RefreshShowLapsState();
			}

		protected void OnChartShowLapsClick()
			{
			// The popup starts with "none" selected when lap markers are off, and its callback
			// writes the choice back: none hides the markers, and the lap type goes to the display
			// options.
			SplitsMarkerPopup.OpenPopup(theme, chartToolbar.LapsButton, !ActivitiesPlugin.Instance.ShowLapMarkersOnChart,
				ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedLapsType,
				delegate(bool none, ActivityLapsType lapType)
					{
					ActivitiesPlugin.Instance.ShowLapMarkersOnChart = !none;
					ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedLapsType = lapType;
					});
			}

		protected void OnChartShowZonesClick()
			{
			// Toggles against the toolbar's current state; cadence shares the heart-rate flag, as
			// in RefreshShowZonesState. For any other band type no flag changes, but the refresh
			// still runs.
			bool show = !chartToolbar.ShowZones;
			switch (chart.ZoneBandType)
				{
				case ZoneBandTypes.Cadence:
				case ZoneBandTypes.HeartRate:
				case ZoneBandTypes.HeartRatePercent:
					ActivitiesPlugin.Instance.ShowHeartRateZoneChartBand = show;
					break;
				case ZoneBandTypes.Grade:
					ActivitiesPlugin.Instance.ShowClimbZoneChartBand = show;
					break;
				case ZoneBandTypes.Speed:
					ActivitiesPlugin.Instance.ShowSpeedZoneChartBand = show;
					break;
				case ZoneBandTypes.Power:
					ActivitiesPlugin.Instance.ShowPowerZoneChartBand = show;
					break;
				}
			RefreshShowZonesState();
			}

		protected void OnChartTypeChanged(object sender, EventArgs e)
			{
			// The toolbar and chart state are updated before subscribers are notified, so they see
			// the new state.
			RefreshShowLapsState();
			RefreshShowZonesState();
			if (ChartTypeChanged != null)
				ChartTypeChanged(sender, e);
			}

		protected void OnChartSecondaryTypesChanged(object sender, EventArgs e)
			{
			if (ChartSecondaryTypesChanged != null)
				ChartSecondaryTypesChanged(sender, e);
			}

		private void OnChartSelectionChanged(object sender, EventArgs e)
			{
			if (this.SelectionChanged != null)
				{
				this.SelectionChanged(sender, e);
				}
			}

		private void OnDisplayOptionsPropertyChanged(object sender, PropertyChangedEventArgs e)
			{
			// A null property name is treated as a change to every property.
			if (e.PropertyName == null || e.PropertyName == "SelectedLapsType")
				RefreshShowLapsState();
			}

		private void RefreshShowLapsState()
			{
			// The laps button is hidden on a Zone x-axis, and laps show only when the button is
			// visible and the plugin flag is on. For example, with the flag on and a Zone axis,
			// ShowLaps is false.
			chartToolbar.LapsButtonVisible = (chart.XAxisType != DetailChartXAxisType.Zone);
			chart.ShowLaps = chartToolbar.LapsButtonVisible && ActivitiesPlugin.Instance.ShowLapMarkersOnChart;

			// Without an application instance the chart falls back to odometer laps of 1000
			// meters.
			ActivityLapsType.LapKind lapkind = ActivityLapsType.LapKind.Odometer;
			double distanceMeters = 1000;
			if (Application.Instance != null)
				{
				lapkind = Application.Instance.DisplayOptions.SelectedLapsType.Kind;
				distanceMeters = Application.Instance.DisplayOptions.SelectedLapsType.DistanceMeters;
				}

			chart.SetLapDetails(lapkind, distanceMeters);
			}

		private void RefreshShowZonesState()
			{
			// Any band type not listed below hides the zones button and forces zones off in both
			// the toolbar and the chart.
			bool show = false;
			bool showButton = true;
			switch (chart.ZoneBandType)
				{
				case ZoneBandTypes.Cadence:
					// Cadence reads the heart-rate flag, the same flag OnChartShowZonesClick
					// writes for cadence.
					show = ActivitiesPlugin.Instance.ShowHeartRateZoneChartBand;
					break;
				case ZoneBandTypes.HeartRate:
				case ZoneBandTypes.HeartRatePercent:
					show = ActivitiesPlugin.Instance.ShowHeartRateZoneChartBand;
					break;
				case ZoneBandTypes.Grade:
					show = ActivitiesPlugin.Instance.ShowClimbZoneChartBand;
					break;
				case ZoneBandTypes.Speed:
					show = ActivitiesPlugin.Instance.ShowSpeedZoneChartBand;
					break;
				case ZoneBandTypes.Power:
					show = ActivitiesPlugin.Instance.ShowPowerZoneChartBand;
					break;
				default:
					showButton = false;
					break;
				}
			chartToolbar.ShowZonesButtonVisible = showButton;
			chartToolbar.ShowZones = show;
			chart.ShowZones = show;
			}

		public event EventHandler ViewStateButtonClick;
		public event EventHandler ShowChartToolsChanged;
		}
	}
