/*
 * Shows activity-report totals as a pie chart under a chart toolbar, with a lazily created
 * PieChartControls side panel for choosing the data series and the grouping. SetActivities stores
 * the logbook and activity lists, refreshes the choice of data types and passes all activities
 * with the current groupBy to the chart. The control panel feeds changes back through
 * OnControlPanelDataChanged and OnControlPanelGroupByChanged. Culture and theme are cached so a
 * panel created later starts with them. GetChartPreferences writes the chart's type, grouping and
 * secondary types into preferences; the ChartPreferences setter turns stored ids back into
 * providers via FindProvider. The pie data types are a fixed set of totals plus the logbook's
 * number and time-span custom fields for activities.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Preferences;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using static DravoVanSoftware.SportTracks.UI.Controls.Chart.ActivityReportChartDataProviders;
using DevPanel = DravoVanSoftware.Common.Visuals.Panel;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Pages.Chart
{
    class PieChartPage : ActivityReportChartPage
    {
        #region Controls

        private TableLayoutPanel chartLayoutPanel;
        private ConfiguredChartToolBar chartToolbar;
        private DevPanel chartPanel;
        private ActivityReportPieChart chart;

        #endregion

        #region Private members

        /// <summary>
        /// Toolbar row height from the designer (24), captured in the constructor so ShowChartTools
        /// can restore it after collapsing the row to 0.
        /// </summary>
        private float chartToolsRowHeight;
        /// <summary>
        /// Cached together with theme so ControlPanel can apply both when it first builds the
        /// panel.
        /// </summary>
        private CultureInfo uiCulture;
        private ITheme theme;

        private PieChartControls controlPanel;
        private ILogbook logbook;
        private IList<IActivity> allActivities;
        private IList<IActivity> selectedActivities;

        /// <summary>
        /// Grouping passed to chart.SetActivities and saved in preferences as the enum name string;
        /// CategoryList until the panel or preferences change it.
        /// </summary>
        private string groupBy = GroupedActivities.GroupBy.CategoryList.ToString();

        #endregion

        public PieChartPage() :
            base(PageId)
        {
            // Create controls
            InitializeComponent();

            // Set up localization
            uiCulture = Thread.CurrentThread.CurrentUICulture;

            // Set up chart toolbar
            chartToolsRowHeight = chartLayoutPanel.RowStyles[chartLayoutPanel.GetCellPosition(chartToolbar).Row].Height;
            chartToolbar.Chart = chart;
        }

        #region <<< Implementation of IDetailPage interface methods >>>

        public static Guid PageId
        {
            // A new Guid is built on each call, but its value is the same each time.
            get { return new System.Guid("72488804-5772-4aef-b8fd-5cf07b735038"); }
        }

        public override string Title
        {
            get { return ""; }
        }

        public override Image Image
        {
            get { return Properties.Resources.Image_24_ChartPie; }
        }

        public override void UICultureChanged(CultureInfo culture)
        {
            uiCulture = culture;

            // The panel may not exist yet; in that case ControlPanel applies the cached uiCulture
            // when it creates it.
            if (controlPanel != null)
            {
                controlPanel.UICultureChanged(uiCulture);
            }

            chartToolbar.UICultureChanged(culture);
            chart.UICultureChanged(culture);
        }

        public override void ThemeChanged(ITheme visualTheme)
        {
            theme = visualTheme;

            if (controlPanel != null)
            {
                controlPanel.ThemeChanged(theme);
            }

            chartPanel.ThemeChanged(visualTheme);
            // Sets the panel background to the theme's Window color explicitly after the panel's
            // own ThemeChanged.
            chartPanel.BackColor = visualTheme.Window;

            chart.ThemeChanged(visualTheme);
        }

        #endregion

        #region <<< ActivityReportChartPage methods >>>

        public override void SetActivities(ILogbook logbook, IList<IActivity> allActivities, IList<IActivity> selectedActivities)
        {
            this.logbook = logbook;
            this.allActivities = allActivities;
            this.selectedActivities = selectedActivities;

            // Updates an existing panel only; a panel created later reads the same logbook in the
            // ControlPanel getter.
            if (controlPanel != null)
            {
                controlPanel.Logbook = logbook;
                controlPanel.DataAvailable = GetAvailableDataTypes(logbook);
            }

            // Always an empty list on this page, since GetAvailableSecondaryTypes returns no
            // types.
            chart.AvailableSecondaryTypes = GetAvailableSecondaryTypes(logbook);

            chartToolbar.Chart = chart;
            // The chart receives allActivities; selectedActivities is only stored.
            chart.SetActivities(logbook, allActivities, groupBy);
        }

        public override Control ControlPanel
        {
            get
            {
                // Built on first access. Culture and theme go on first, then the logbook, data
                // types, current chart type and grouping, and the change handlers are attached
                // only after these initial values are set.
                if (controlPanel == null)
                {
                    controlPanel = new PieChartControls();
                    if (uiCulture != null)
                    {
                        controlPanel.UICultureChanged(uiCulture);
                    }
                    if (theme != null)
                    {
                        controlPanel.ThemeChanged(theme);
                    }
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

        public override void GetChartPreferences(ChartsPagePreferences.ChartPreferences preferences)
        {
            preferences.ChartTypePageId = Id;
            preferences.PrimaryData = new ChartsPagePreferences.ChartProviderInfo(chart.Type.Id);
            preferences.PrimaryData.CustomFieldId = chart.Type.CustomFieldId;
            preferences.PrimaryData.CustomFieldName = chart.Type.CustomFieldName;
            preferences.GroupBy = groupBy;

            // Cleared before refilling, so calling this twice with the same object does not
            // duplicate secondary entries.
            preferences.SecondaryData.Clear();
            foreach (IActivityReportChartDataProvider type in chart.SecondaryTypes)
            {
                ChartsPagePreferences.ChartProviderInfo info = new ChartsPagePreferences.ChartProviderInfo(type.Id);
                info.CustomFieldId = type.CustomFieldId;
                info.CustomFieldName = type.CustomFieldName;
                preferences.SecondaryData.Add(info);
            }
        }

        public override ChartsPagePreferences.ChartPreferences ChartPreferences
        {
            set
            {
                // Resolved against the pie data types for the current logbook; when nothing
                // matches, the chart keeps its current type.
                IActivityReportChartDataProvider type = FindProvider(GetAvailableDataTypes(logbook), value.PrimaryData, ChartDataSeriesType.Pie);
                if (type != null)
                {
                    chart.Type = type;
                }

                // Stored as is; the chart uses it on the next SetActivities call or grouping
                // change.
                groupBy = value.GroupBy;

                IList<IActivityReportChartDataProvider> availableSecondaryTypes = GetAvailableSecondaryTypes(logbook);
                IList<IActivityReportChartDataProvider> secondaryTypes = new List<IActivityReportChartDataProvider>();
                foreach (ChartsPagePreferences.ChartProviderInfo info in value.SecondaryData)
                {
                    // availableSecondaryTypes is empty here, so only entries that FindProvider
                    // builds directly as Custom_Number survive; all other stored secondary ids are
                    // dropped.
                    IActivityReportChartDataProvider foundType = FindProvider(availableSecondaryTypes, info, ChartDataSeriesType.Line);
                    if (foundType != null)
                    {
                        secondaryTypes.Add(foundType);
                    }
                }
                chart.SecondaryTypes = secondaryTypes;

                if (controlPanel != null)
                {
                    controlPanel.Data = chart.Type;
                }
                if (controlPanel != null)
                {
                    controlPanel.GroupBy = groupBy;
                }
                // Reloads the chart's data after its type and secondary types have been set.
                chart.RefreshData(true);
            }
        }

        /// <summary>
        /// Returns a provider for saved chart info, or null when none matches.
        /// </summary>
        private IActivityReportChartDataProvider FindProvider(IEnumerable<IActivityReportChartDataProvider> providers,
                                                              ChartsPagePreferences.ChartProviderInfo info,
                                                              ChartDataSeriesType dataType)
        {
            // If this is a custom data type, it won't have an ID yet, so we create our 
            // own version of it here
            if ((info.CustomFieldId != Guid.Empty) &&
                (info.DataId == Custom_Number.ProviderId.ToString()))
            {
                return new Custom_Number(dataType, info.CustomFieldId, info.CustomFieldName);
            }

            // Otherwise the first provider whose Id equals DataId is returned, and null if none
            // does.
            foreach (IActivityReportChartDataProvider provider in providers)
            {
                if (provider.Id == info.DataId)
                {
                    return provider;
                }
            }

            return null;
        }
        #endregion

        #region <<< Private/Internal methods >>>

        private bool ShowChartTools
        {
            set
            {
                // true restores the captured height; false sets it to 0, which hides the toolbar
                // row while the chart row keeps 100%.
                chartLayoutPanel.RowStyles[chartLayoutPanel.GetCellPosition(chartToolbar).Row].Height = value ? chartToolsRowHeight : 0;
            }
        }

        private IList<IActivityReportChartDataProvider> GetAvailableDataTypes(ILogbook logbook)
        {
            return GetAvailableDataTypes(logbook, ChartDataSeriesType.Pie);
        }

        private IList<IActivityReportChartDataProvider> GetAvailableSecondaryTypes(ILogbook logbook)
        {
            // No secondary types
            return new List<IActivityReportChartDataProvider>();
        }

        private IList<IActivityReportChartDataProvider> GetAvailableDataTypes(ILogbook logbook, ChartDataSeriesType chartDataType)
        {
            // Thirteen built-in providers, each created anew for the given series type on every
            // call.
            IList<IActivityReportChartDataProvider> providers = new List<IActivityReportChartDataProvider>(
                new IActivityReportChartDataProvider[]
				{
					new TotalDistance	    (chartDataType),
					new TotalTime	        (chartDataType),
					new NumActivities       (chartDataType),
					new TotalAscend	        (chartDataType),
					new TotalDescend	    (chartDataType),
					new TotalCalories	    (chartDataType),
					new ActiveLapsTotalDistance(chartDataType),
					new ActiveLapsTotalTime(chartDataType),
					new RestLapsTotalDistance(chartDataType),
					new RestLapsTotalTime(chartDataType),
		            new AthleteSick         (chartDataType),
		            new AthleteInjured      (chartDataType),
		            new AthleteMissedWorkout(chartDataType),
				});

            // With a null logbook only the built-in providers are offered.
            if (logbook != null)
            {
                // Only activity field definitions are used: number fields become Custom_Number,
                // time-span fields Custom_TimeSpan, and any other data type is skipped.
                IList<ICustomDataFieldDefinition> definitions = CustomDataFieldDefinition.FieldDefinitionsForObjectType(logbook.CustomDataFieldDefinitions, typeof(IActivity));
                foreach (ICustomDataFieldDefinition definition in definitions)
                {
                    if (definition.DataType.Id == CustomDataFieldDefinitions.StandardDataTypes.NumberDataTypeId)
                    {
                        providers.Add(new Custom_Number(chartDataType, definition.Id, definition.Name));
                    }
                    else if (definition.DataType.Id == CustomDataFieldDefinitions.StandardDataTypes.TimeSpanDataTypeId)
                    {
                        providers.Add(new Custom_TimeSpan(chartDataType, definition.Id, definition.Name));
                    }
                }
            }
            return providers;
        }
        #endregion

        #region <<< Event handlers >>>

        private void OnControlPanelDataChanged(object sender, EventArgs e)
        {
            // Changing the data series only swaps the chart type; the activities are not reloaded.
            chart.Type = controlPanel.Data;
        }

        private void OnControlPanelGroupByChanged(object sender, EventArgs e)
        {
            groupBy = controlPanel.GroupBy;
            // A new grouping needs the activities regrouped, so they are passed to the chart again
            // with the new groupBy.
            chart.SetActivities(logbook, allActivities, groupBy);
        }

        #endregion

        #region <<< Designer code >>>

        /// <summary>
        /// chartPanel fills the page and holds a one-column layout whose row 0 (absolute 24)
        /// carries the toolbar and row 1 (100%) the chart.
        /// </summary>
        private void InitializeComponent()
        {
            this.chart = new ActivityReportPieChart();
            this.chartLayoutPanel = new TableLayoutPanel();
            this.chartToolbar = new ConfiguredChartToolBar();
            this.chartPanel = new DravoVanSoftware.Common.Visuals.Panel();
            this.chartLayoutPanel.SuspendLayout();
            this.chartPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // chart
            // 
            this.chart.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.chart.BackColor = System.Drawing.Color.Transparent;
            this.chart.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.None;
            this.chart.Location = new System.Drawing.Point(3, 23);
            this.chart.Margin = new Padding(3, 0, 3, 3);
            this.chart.Name = "chart";
            this.chart.Padding = new Padding(5);
            this.chart.Size = new System.Drawing.Size(594, 374);
            this.chart.TabIndex = 0;
            // 
            // chartLayoutPanel
            // 
            this.chartLayoutPanel.ColumnCount = 1;
            this.chartLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.chartLayoutPanel.Controls.Add(this.chart, 0, 1);
            this.chartLayoutPanel.Controls.Add(this.chartToolbar, 0, 0);
            this.chartLayoutPanel.Dock = DockStyle.Fill;
            this.chartLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.chartLayoutPanel.Margin = new Padding(0);
            this.chartLayoutPanel.Name = "chartLayoutPanel";
            this.chartLayoutPanel.RowCount = 2;
            this.chartLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            this.chartLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.chartLayoutPanel.Size = new System.Drawing.Size(600, 400);
            this.chartLayoutPanel.TabIndex = 1;
            // 
            // chartToolbar
            // 
            this.chartToolbar.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.chartToolbar.BottomBorder = true;
            this.chartToolbar.Location = new System.Drawing.Point(3, 2);
            this.chartToolbar.Margin = new Padding(3, 2, 3, 0);
            this.chartToolbar.Name = "chartToolbar";
            this.chartToolbar.Size = new System.Drawing.Size(594, 22);
            this.chartToolbar.TabIndex = 1;
            // 
            // chartPanel
            // 
            this.chartPanel.BackColor = System.Drawing.Color.Transparent;
            this.chartPanel.BorderColor = System.Drawing.Color.Gray;
            this.chartPanel.Controls.Add(this.chartLayoutPanel);
            this.chartPanel.Dock = DockStyle.Fill;
            this.chartPanel.HeadingBackColor = System.Drawing.Color.LightBlue;
            this.chartPanel.HeadingFont = null;
            this.chartPanel.HeadingLeftMargin = 0;
            this.chartPanel.HeadingText = null;
            this.chartPanel.HeadingTextColor = System.Drawing.Color.Black;
            this.chartPanel.HeadingTopMargin = 3;
            this.chartPanel.Location = new System.Drawing.Point(0, 0);
            this.chartPanel.Margin = new Padding(0);
            this.chartPanel.Name = "chartPanel";
            this.chartPanel.Size = new System.Drawing.Size(600, 400);
            this.chartPanel.TabIndex = 2;
            // 
            // PieChartPage
            // 
            this.Controls.Add(this.chartPanel);
            this.Margin = new Padding(0);
            this.Name = "PieChartPage";
            this.chartLayoutPanel.ResumeLayout(false);
            this.chartPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
