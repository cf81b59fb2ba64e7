/*
 * Shows activity totals and averages as a bar chart, with a toolbar row above it and a control
 * panel that is built on first request. SetActivities stores the logbook and activity lists,
 * rebuilds the lists of bar (primary) and line (secondary) data providers, and passes the
 * activities and the current grouping to the chart. Once the control panel exists, its events set
 * the chart's data type or regroup the activities. GetChartPreferences saves provider ids and
 * custom field details, and the ChartPreferences setter maps them back to providers from freshly
 * built lists. The culture, theme, logbook and grouping fields are kept so that a control panel
 * created later starts with the same settings.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Globalization;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Preferences;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using DravoVanSoftware.Common.Data.Fitness.CustomData;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Pages.Chart
{
	internal class BarChartPage : ActivityReportChartPage
	{
		/// <summary>
		/// Fixed page identifier passed to the base constructor; each get builds a new Guid from
		/// the same text, so every returned value compares equal.
		/// </summary>
		public static System.Guid PageId { get {
                return new System.Guid("27328d67-8f25-47b2-b624-e04e5a031ce9");
            } }

		public BarChartPage() : base(PageId)
		{
			InitializeComponent();
			uiCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
			// Saves the toolbar row height set by the designer so ShowChartTools can restore it
			// after collapsing the row to zero; this has to run after InitializeComponent, because
			// the row styles do not exist before it.
			chartToolsRowHeight = chartLayoutPanel.RowStyles[chartLayoutPanel.GetCellPosition(chartToolbar).Row].Height;
			chartToolbar.Chart = chart;
		}

		public override string Title { get { return "";  } }
		public override System.Drawing.Image Image { get { return Properties.Resources.Image_24_ChartBar; } }

		#region Events
		public override void UICultureChanged(CultureInfo culture)
		{
			// The culture is stored even when no control panel exists yet, so that a panel created
			// later through ControlPanel can be given it.
			uiCulture = culture;
			if (controlPanel != null) { controlPanel.UICultureChanged(uiCulture); }
			chartToolbar.UICultureChanged(culture);
			chart.UICultureChanged(culture);
		}

		public override void ThemeChanged(ITheme visualTheme)
		{
			theme = visualTheme;
			if (controlPanel != null) { controlPanel.ThemeChanged(theme); }
			chartPanel.ThemeChanged(visualTheme);
			// The panel's background is set to the theme's window color after its own ThemeChanged
			// call.
			chartPanel.BackColor = visualTheme.Window;
			chart.ThemeChanged(visualTheme);
		}

		/// <summary>
		/// Builds new provider instances on every call, so custom fields added to the logbook since
		/// the last call are offered; the chart is given allActivities grouped by the current
		/// groupBy value.
		/// </summary>
		public override void SetActivities(ILogbook logbook, IList<IActivity> allActivities, IList<IActivity> selectedActivities)
		{
			this.logbook = logbook;
			this.allActivities = allActivities;
			this.selectedActivities = selectedActivities;
			if (controlPanel != null)
			{
				controlPanel.Logbook = logbook;
				controlPanel.DataAvailable = GetAvailableDataTypes(logbook);
			}
			// Secondary series are drawn as lines over the bars, so they come from the Line
			// variant of the provider list.
			chart.AvailableSecondaryTypes = GetAvailableSecondaryTypes(logbook);
			chartToolbar.Chart = chart;
			chart.SetActivities(logbook, allActivities, groupBy);
		}
		#endregion

		public override System.Windows.Forms.Control ControlPanel
		{
			get
			{
				// The panel is created once and then reused; it is given the stored culture,
				// theme, logbook, provider list, current chart type and grouping before any
				// handlers are attached, so these first assignments never reach this page's
				// handlers.
				if (controlPanel == null)
				{
					controlPanel = new BarChartControls();
					if (uiCulture != null) { controlPanel.UICultureChanged(uiCulture); }
					if (theme != null) { controlPanel.ThemeChanged(theme); }
					controlPanel.Logbook = logbook;
					controlPanel.DataAvailable = GetAvailableDataTypes(logbook);
					controlPanel.Data = chart.Type;
					controlPanel.GroupBy = groupBy;
					controlPanel.DataChanged += OnControlPanelDataChanged;
					controlPanel.GroupByChanged += OnControlPanelGroupByChanged;
				}
				return controlPanel;
			}
		}

		/// <summary>
		/// Fills a caller-supplied preferences object; SecondaryData is cleared first so that
		/// repeated calls do not pile up entries. The custom field id and name are saved so that
		/// FindProvider can rebuild custom-number providers.
		/// </summary>
		public override void GetChartPreferences(ChartsPagePreferences.ChartPreferences preferences)
		{
			preferences.ChartTypePageId = Id;
			preferences.PrimaryData = new ChartsPagePreferences.ChartProviderInfo(chart.Type.Id);
			preferences.PrimaryData.CustomFieldId = chart.Type.CustomFieldId;
			preferences.PrimaryData.CustomFieldName = chart.Type.CustomFieldName;
			preferences.GroupBy = groupBy;
			preferences.SecondaryData.Clear();
			ChartsPagePreferences.ChartProviderInfo new_info;
			foreach (IActivityReportChartDataProvider t in chart.SecondaryTypes)
			{
				new_info = new ChartsPagePreferences.ChartProviderInfo(t.Id);
				new_info.CustomFieldId = t.CustomFieldId;
				new_info.CustomFieldName = t.CustomFieldName;
				preferences.SecondaryData.Add(new_info);
			}
		}

		public override ChartsPagePreferences.ChartPreferences ChartPreferences
		{
			set
			{
				// If the saved primary id is not among the current bar providers, chart.Type keeps
				// its previous value rather than being cleared.
				IActivityReportChartDataProvider found_provider = FindProvider(GetAvailableDataTypes(logbook), value.PrimaryData, ChartDataSeriesType.Bar);
				if (found_provider != null) { chart.Type = found_provider; }
				// The new grouping is only stored here; the chart is not given the activities
				// again in this setter.
				groupBy = value.GroupBy;
				IList<IActivityReportChartDataProvider> available_secondary_types = GetAvailableSecondaryTypes(logbook);
				IList<IActivityReportChartDataProvider> new_secondary_types = new List<IActivityReportChartDataProvider>();
				IActivityReportChartDataProvider chart_provider;
				// Secondary entries keep their saved order and any that cannot be resolved are
				// dropped, e.g. saved ids [A, X] with X no longer available give the chart [A].
				foreach (ChartsPagePreferences.ChartProviderInfo info in value.SecondaryData)
				{
					chart_provider = FindProvider(available_secondary_types, info, ChartDataSeriesType.Line);
					if (chart_provider != null) { new_secondary_types.Add(chart_provider); }
				}
				chart.SecondaryTypes = new_secondary_types;
				if (controlPanel != null) { controlPanel.Data = chart.Type; }
				if (controlPanel != null) { controlPanel.GroupBy = groupBy; }
				// Redraws the chart once, after both the primary and the secondary types have been
				// replaced.
				chart.RefreshData(true);
			}
		}

		/// <summary>
		/// A custom-number entry with a non-empty field id is rebuilt directly with the requested
		/// series type rather than looked up. Every other entry, custom time-span fields included,
		/// is matched on Id against the given list; the first match wins, and null means nothing
		/// matched.
		/// </summary>
		private IActivityReportChartDataProvider FindProvider(IEnumerable<IActivityReportChartDataProvider> providers, ChartsPagePreferences.ChartProviderInfo info, ChartDataSeriesType dataType)
		{
			if (info.CustomFieldId != System.Guid.Empty && info.DataId == ActivityReportChartDataProviders.Custom_Number.ProviderId.ToString())
			{
				return new ActivityReportChartDataProviders.Custom_Number(dataType, info.CustomFieldId, info.CustomFieldName);
			}
			foreach (IActivityReportChartDataProvider p in providers)
			{
				if (p.Id == info.DataId)
				{
					return p;
				}
			}
			return null;
		}

		private bool ShowChartTools
		{
			// Write-only: true restores the saved toolbar row height, and false sets it to 0 so
			// the chart takes the whole panel.
			set { chartLayoutPanel.RowStyles[chartLayoutPanel.GetCellPosition(chartToolbar).Row].Height = value ? chartToolsRowHeight : 0; }
		}

		private IList<IActivityReportChartDataProvider> GetAvailableDataTypes(ILogbook logbook)
		{
			return GetAvailableDataTypes(logbook, ChartDataSeriesType.Bar);
		}

		private IList<IActivityReportChartDataProvider> GetAvailableSecondaryTypes(ILogbook logbook)
		{
			return GetAvailableDataTypes(logbook, ChartDataSeriesType.Line);
		}

		private IList<IActivityReportChartDataProvider> GetAvailableDataTypes(ILogbook logbook, ChartDataSeriesType chartDataType)
		{
			// The same fixed set of built-in providers is built for either series type; only the
			// ChartDataSeriesType passed to each constructor differs.
			IList<IActivityReportChartDataProvider> rt = new List<IActivityReportChartDataProvider>(new IActivityReportChartDataProvider[] {
					//Activity
					new ActivityReportChartDataProviders.TotalDistance(chartDataType),
					new ActivityReportChartDataProviders.AvgDistance(chartDataType),
					new ActivityReportChartDataProviders.TotalTime(chartDataType),
					new ActivityReportChartDataProviders.AvgTime(chartDataType),
					new ActivityReportChartDataProviders.NumActivities(chartDataType),
					new ActivityReportChartDataProviders.AvgPace(chartDataType),
					new ActivityReportChartDataProviders.MaxPace(chartDataType),
					new ActivityReportChartDataProviders.AvgSpeed(chartDataType),
					new ActivityReportChartDataProviders.MaxSpeed(chartDataType),
					new ActivityReportChartDataProviders.TotalAscend(chartDataType),
					new ActivityReportChartDataProviders.AvgAscend(chartDataType),
					new ActivityReportChartDataProviders.TotalDescend(chartDataType),
					new ActivityReportChartDataProviders.AvgDescend(chartDataType),
					new ActivityReportChartDataProviders.AvgHR(chartDataType),
					new ActivityReportChartDataProviders.MaxAvgHR(chartDataType),
					new ActivityReportChartDataProviders.MaxHR(chartDataType),
					new ActivityReportChartDataProviders.AvgHRPercent(chartDataType),
					new ActivityReportChartDataProviders.MaxAvgHRPercent(chartDataType),
					new ActivityReportChartDataProviders.MaxHRPercent(chartDataType),
					new ActivityReportChartDataProviders.TotalCalories(chartDataType),
					new ActivityReportChartDataProviders.AvgCalories(chartDataType),
                    new ActivityReportChartDataProviders.AvgCadence(chartDataType),
                    new ActivityReportChartDataProviders.MaxAvgCadence(chartDataType),
                    new ActivityReportChartDataProviders.MaxCadence(chartDataType),
                    new ActivityReportChartDataProviders.AvgPower(chartDataType),
                    new ActivityReportChartDataProviders.MaxAvgPower(chartDataType),
                    new ActivityReportChartDataProviders.MaxPower(chartDataType),

					// Swim
					new ActivityReportChartDataProviders.SwimAverageStrokes(chartDataType),
					new ActivityReportChartDataProviders.SwimSWOLF(chartDataType),
					new ActivityReportChartDataProviders.SwimEfficiency(chartDataType),
					new ActivityReportChartDataProviders.SwimStrokeRate(chartDataType),
                 
					// Lap
					new ActivityReportChartDataProviders.ActiveLapsTotalDistance(chartDataType),
					new ActivityReportChartDataProviders.ActiveLapsTotalTime(chartDataType),
					new ActivityReportChartDataProviders.ActiveLapsAvgPace(chartDataType),
					new ActivityReportChartDataProviders.ActiveLapsAvgSpeed(chartDataType),
					new ActivityReportChartDataProviders.ActiveLapsAvgHR(chartDataType),
					new ActivityReportChartDataProviders.ActiveLapsAvgHRPercent(chartDataType),
					new ActivityReportChartDataProviders.ActiveLapsAvgCadence(chartDataType),
					new ActivityReportChartDataProviders.ActiveLapsAvgPower(chartDataType),
					new ActivityReportChartDataProviders.RestLapsTotalDistance(chartDataType),
					new ActivityReportChartDataProviders.RestLapsTotalTime(chartDataType),
					new ActivityReportChartDataProviders.RestLapsAvgPace(chartDataType),
					new ActivityReportChartDataProviders.RestLapsAvgSpeed(chartDataType),
					new ActivityReportChartDataProviders.RestLapsAvgHR(chartDataType),
					new ActivityReportChartDataProviders.RestLapsAvgHRPercent(chartDataType),
					new ActivityReportChartDataProviders.RestLapsAvgCadence(chartDataType),
					new ActivityReportChartDataProviders.RestLapsAvgPower(chartDataType),

					//Athlete Data
					new ActivityReportChartDataProviders.AthleteWeight(chartDataType),
					new ActivityReportChartDataProviders.AthleteBodyFatPct(chartDataType),
					new ActivityReportChartDataProviders.AthleteBMI(chartDataType),
					new ActivityReportChartDataProviders.AthleteCaloriesConsumed(chartDataType),
					new ActivityReportChartDataProviders.AthleteMood(chartDataType),
					new ActivityReportChartDataProviders.AthleteSleepHours(chartDataType),
					new ActivityReportChartDataProviders.AthleteSleepQuality(chartDataType),
					new ActivityReportChartDataProviders.AthleteSick(chartDataType),
					new ActivityReportChartDataProviders.AthleteInjured(chartDataType),
					new ActivityReportChartDataProviders.AthleteMissedWorkout(chartDataType)
			});

			// With a null logbook only the built-in providers are returned.
			if (logbook != null)
			{
				// Only custom fields defined for activities are considered; number fields and
				// time-span fields each get one provider, and fields of any other data type are
				// skipped.
				IList<ICustomDataFieldDefinition> custom_props = CustomDataFieldDefinition.FieldDefinitionsForObjectType(logbook.CustomDataFieldDefinitions, typeof(IActivity));
				foreach (ICustomDataFieldDefinition cp in custom_props)
				{
					if (cp.DataType.Id == CustomDataFieldDefinitions.StandardDataTypes.NumberDataTypeId)
					{
						rt.Add(new ActivityReportChartDataProviders.Custom_Number(chartDataType, cp.Id, cp.Name));
					}
					else if (cp.DataType.Id == CustomDataFieldDefinitions.StandardDataTypes.TimeSpanDataTypeId)
					{
						rt.Add(new ActivityReportChartDataProviders.Custom_TimeSpan(chartDataType, cp.Id, cp.Name));
					}
				}
			}
			return rt;
		}

		void OnControlPanelDataChanged(object sender, System.EventArgs e)
		{
			// Changing the data type needs only the new provider; the activities and grouping
			// already held by the chart stay as they are.
			chart.Type = controlPanel.Data;
		}

		void OnControlPanelGroupByChanged(object sender, System.EventArgs e)
		{
			// Grouping is applied when activities are passed to the chart, so a change has to send
			// the full activity list again with the new value.
			groupBy = controlPanel.GroupBy;
			chart.SetActivities(logbook, allActivities, groupBy);
		}

		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.chart = new DravoVanSoftware.SportTracks.UI.Controls.Chart.ActivityReportBarChart();
			this.chartLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.chartToolbar = new DravoVanSoftware.SportTracks.UI.Controls.Chart.ConfiguredChartToolBar();
			this.chartPanel = new DravoVanSoftware.Common.Visuals.Panel();
			this.chartLayoutPanel.SuspendLayout();
			this.chartPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// chart
			// 
			this.chart.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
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
			this.chartToolbar.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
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
			// BarChartPage
			// 
			this.Controls.Add(this.chartPanel);
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "BarChartPage";
			this.chartLayoutPanel.ResumeLayout(false);
			this.chartPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private System.Windows.Forms.TableLayoutPanel chartLayoutPanel;
		private ActivityReportBarChart chart;
		private ConfiguredChartToolBar chartToolbar;
		private DravoVanSoftware.Common.Visuals.Panel chartPanel;
		/// <summary>
		/// Row height captured in the constructor; ShowChartTools uses it to undo a collapsed
		/// toolbar row.
		/// </summary>
		private float chartToolsRowHeight;
		/// <summary>
		/// Null until the first culture change; the control panel only receives a culture when this
		/// is set.
		/// </summary>
		private CultureInfo uiCulture = null;
		private ITheme theme = null;
		/// <summary>
		/// Null until ControlPanel is first read, which is why every method that uses it checks for
		/// null.
		/// </summary>
		private BarChartControls controlPanel = null;
		private ILogbook logbook;
		private IList<IActivity> allActivities;
		private IList<IActivity> selectedActivities;
		/// <summary>
		/// Defaults to grouping by month, stored as the enum name; this string is what the chart,
		/// the control panel and the preferences pass between them.
		/// </summary>
		private string groupBy = GroupedActivities.GroupBy.Month.ToString();
	}
}
