/*
 * A report page that draws the logbook's activities as a stacked bar chart, with bars grouped by
 * one key and each bar split by a second key, both held as strings. SetActivities stores the
 * logbook and activity lists and passes all activities to the chart together with the current
 * groupBy and stackBy values. The control panel is built on first request and reports the user's
 * changes of data type, grouping and stacking through events, and the handlers update the fields
 * and the chart. The ChartPreferences setter restores a saved provider, grouping and stacking, and
 * GetChartPreferences writes them back out. Culture and theme are cached so a control panel
 * created later still receives them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.UI.Forms;
using System.Threading;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Pages.Chart;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using static DravoVanSoftware.SportTracks.UI.Controls.Chart.ActivityReportChartDataProviders;
using static DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Preferences.ChartsPagePreferences;
using DravoVanSoftware.Common.Visuals.Chart;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Pages.Chart
{
    /// <summary>
    /// Chart the report from a stacked bar perspective
    /// </summary>
    internal class StackedBarChartPage : ActivityReportChartPage
    {
        /// <summary>
        /// InitializeComponent must run first because the following lines read chartLayoutPanel and
        /// chartToolbar. The toolbar row's designed height (24) is saved so ShowChartTools can
        /// restore it after collapsing the row to 0.
        /// </summary>
        public StackedBarChartPage()
            : base(PageId)
        {
            InitializeComponent();
            // Seeds the cached culture from the current thread so a control panel built before any
            // UICultureChanged call still gets a culture.
            uiCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;

            chartToolsRowHeight = chartLayoutPanel.RowStyles[chartLayoutPanel.GetCellPosition(chartToolbar).Row].Height;
            chartToolbar.Chart = chart;
        }

        //If this UID changes, you must also change the constant in ChartsPagePreferences
        public static Guid PageId { get { return new Guid("cdc49c42-da71-43fa-9d28-49c6fc3e9ccf"); } }

        public override string Title { get { return ""; } }
        public override System.Drawing.Image Image { get { return Properties.Resources.Image_24_ChartStackedBar; } }

        /// <summary>
        /// The control panel may not exist yet; the ControlPanel getter applies the stored
        /// uiCulture when it first builds the panel.
        /// </summary>
        public override void UICultureChanged(CultureInfo culture)
        {
            uiCulture = culture;
            if (controlPanel != null)
                controlPanel.UICultureChanged(uiCulture);
            chartToolbar.UICultureChanged(culture);
            chart.UICultureChanged(culture);
        }

        /// <summary>
        /// As with culture, the theme is cached for a panel that may be built later. The panel's
        /// back color is set to the theme's window color after its own ThemeChanged call.
        /// </summary>
        public override void ThemeChanged(ITheme visualTheme)
        {
            theme = visualTheme;
            if (controlPanel != null)
                controlPanel.ThemeChanged(theme);
            chartPanel.ThemeChanged(visualTheme);
            chartPanel.BackColor = visualTheme.Window;
            chart.ThemeChanged(visualTheme);
        }

        /// <summary>
        /// The list of data types is rebuilt here because a different logbook can define different
        /// custom fields. Only allActivities reaches the chart, not the selection.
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
            chartToolbar.Chart = chart;
            chart.SetActivities(logbook, allActivities, groupBy, stackBy);
        }

        /// <summary>
        /// Builds the panel lazily on first access. Culture and theme are applied, then the panel
        /// is seeded with the current chart type, grouping and stacking. The handlers are attached
        /// last, so any change events that these seeding setters raise are not handled by this
        /// page.
        /// </summary>
        public override Control ControlPanel
        {
            get
            {
                if (controlPanel == null)
                {
                    controlPanel = new StackedBarChartControls();
                    if (uiCulture != null)
                        controlPanel.UICultureChanged(uiCulture);
                    if (theme != null)
                        controlPanel.ThemeChanged(theme);
                    controlPanel.Logbook = logbook;
                    controlPanel.DataAvailable = GetAvailableDataTypes(logbook);
                    controlPanel.Data = chart.Type;
                    controlPanel.GroupBy = groupBy;
                    controlPanel.StackBy = stackBy;

                    controlPanel.DataChanged += new EventHandler(OnControlPanelDataChanged);
                    controlPanel.GroupByChanged += new EventHandler(OnControlPanelGroupByChanged);
                    controlPanel.StackByChanged += new EventHandler(OnControlPanelStackByChanged);
                }
                return controlPanel;
            }
        }
        /// <summary>
        /// Writes the custom field id and name alongside the provider id so FindProvider can
        /// rebuild a custom number provider when the preferences are applied again.
        /// </summary>
        public override void GetChartPreferences(ChartPreferences preferences)
        {
            preferences.ChartTypePageId = Id;
            preferences.PrimaryData = new ChartProviderInfo(chart.Type.Id);
            preferences.PrimaryData.CustomFieldId = chart.Type.CustomFieldId;
            preferences.PrimaryData.CustomFieldName = chart.Type.CustomFieldName;
            preferences.GroupBy = this.groupBy;
            preferences.StackBy = this.stackBy;
        }
        public override ChartPreferences ChartPreferences
        {
            set
            {
                // When no provider matches, chart.Type keeps its current value, but grouping and
                // stacking are still taken from the preferences.
                IActivityReportChartDataProvider chartType = FindProvider(GetAvailableDataTypes(logbook), value.PrimaryData, ChartDataSeriesType.StackedBar);
                if (chartType != null)
                    chart.Type = chartType;
                groupBy = value.GroupBy;
                stackBy = value.StackBy;
                //issue883: Some legacy code sometimes has GroupBy of None
                if (stackBy == DravoVanSoftware.SportTracks.Data.GroupedActivities.GroupBy.None.ToString())
                    stackBy = DravoVanSoftware.SportTracks.Data.GroupedActivities.ZoneGroupBy.HeartRate + ".0";
                // Each sync step is skipped while the panel has not been built; the ControlPanel
                // getter seeds a new panel from these fields later.
                if (controlPanel != null)
                    controlPanel.Data = chart.Type;
                if (controlPanel != null)
                    controlPanel.GroupBy = groupBy;
                if (controlPanel != null)
                    controlPanel.StackBy = stackBy;
                chart.RefreshData(true);
            }
        }

        /// <summary>
        /// A saved custom number field with a non-empty id is rebuilt directly, even when the
        /// logbook no longer lists that field. Every other entry is matched by a linear scan on Id:
        /// the first match wins, and the result is null when nothing matches.
        /// </summary>
        private IActivityReportChartDataProvider FindProvider(IEnumerable<IActivityReportChartDataProvider> providers, ChartProviderInfo info, ChartDataSeriesType dataType)
        {
            if (info.CustomFieldId != Guid.Empty &&
                info.DataId == Custom_Number.ProviderId.ToString())
                // Custom definitions have a valid guid and are of type number
                return new Custom_Number(dataType, info.CustomFieldId, info.CustomFieldName);

            foreach (IActivityReportChartDataProvider dataProvider in providers)
                if (dataProvider.Id == info.DataId)
                    return dataProvider;
            return null;
        }

        /// <summary>
        /// Setter only. true restores the saved toolbar row height and false sets it to 0, which
        /// hides the toolbar row.
        /// </summary>
        private bool ShowChartTools
        {
            set
            {
                chartLayoutPanel.RowStyles[chartLayoutPanel.GetCellPosition(chartToolbar).Row].Height = value ? chartToolsRowHeight : 0;
            }
        }

        private IList<IActivityReportChartDataProvider> GetAvailableDataTypes(ILogbook logbook)
        {
            return GetAvailableDataTypes(logbook, ChartDataSeriesType.StackedBar);
        }

        /// <summary>
        /// Each call creates new provider instances: thirteen built-in ones, then one for each
        /// activity custom field. For example, a logbook with one number field and one text field
        /// yields 14 providers.
        /// </summary>
        private IList<IActivityReportChartDataProvider> GetAvailableDataTypes(ILogbook logbook, ChartDataSeriesType chartDataType)
        {
            IList<IActivityReportChartDataProvider> providers = new List<IActivityReportChartDataProvider>(
                new IActivityReportChartDataProvider[] {
                    new TotalDistance(chartDataType),
                    new TotalTime(chartDataType),
                    new NumActivities(chartDataType),
                    new TotalAscend(chartDataType),
                    new TotalDescend(chartDataType),
                    new TotalCalories(chartDataType),
                    
                    new ActiveLapsTotalDistance(chartDataType),
                    new ActiveLapsTotalTime(chartDataType),

                    new RestLapsTotalDistance(chartDataType),
                    new RestLapsTotalTime(chartDataType),

                    new AthleteSick(chartDataType),
                    new AthleteInjured(chartDataType),
                    new AthleteMissedWorkout(chartDataType)
            });
            // With a null logbook, only the built-in providers are returned.
            if (logbook != null)
            {
                IList<ICustomDataFieldDefinition> activityCustomDataFields =
                    CustomDataFieldDefinition.FieldDefinitionsForObjectType(logbook.CustomDataFieldDefinitions, typeof(IActivity));
                foreach (ICustomDataFieldDefinition fieldDef in activityCustomDataFields)
                {
                    // Only number and time-span custom fields are chartable. Fields of any other
                    // data type are skipped, and the added fields keep the order of the
                    // definitions.
                    if (fieldDef.DataType.Id == CustomDataFieldDefinitions.StandardDataTypes.NumberDataTypeId)
                        providers.Add(new Custom_Number(chartDataType, fieldDef.Id, fieldDef.Name));
                    else if (fieldDef.DataType.Id == CustomDataFieldDefinitions.StandardDataTypes.TimeSpanDataTypeId)
                        providers.Add(new Custom_TimeSpan(chartDataType, fieldDef.Id, fieldDef.Name));
                }
            }
            return providers;

        }

        private void OnControlPanelDataChanged(object sender, EventArgs e)
        {
            chart.Type = controlPanel.Data;
        }

        /// <summary>
        /// A change of grouping or stacking resends the activities so the chart regroups them,
        /// using the latest value of both keys.
        /// </summary>
        private void OnControlPanelGroupByChanged(object sender, EventArgs e)
        {
            groupBy = controlPanel.GroupBy;
            chart.SetActivities(logbook, allActivities, groupBy, stackBy);
        }

        private void OnControlPanelStackByChanged(object sender, EventArgs e)
        {
            stackBy = controlPanel.StackBy;
            chart.SetActivities(logbook, allActivities, groupBy, stackBy);
        }

        #region Designer-generated Code
        private void InitializeComponent()
        {
            this.chart = new DravoVanSoftware.SportTracks.UI.Controls.Chart.ActivityReportStackedBarChart();
            this.chartLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.chartToolbar = new DravoVanSoftware.SportTracks.UI.Controls.Chart.ConfiguredChartToolBar();
            this.chartPanel = new DravoVanSoftware.Common.Visuals.Panel();
            this.chartLayoutPanel.SuspendLayout();
            this.chartPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // chart
            // 
            this.chart.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right;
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
            this.chartToolbar.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right;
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
            // StackedBarChartPage
            // 
            this.Controls.Add(this.chartPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "StackedBarChartPage";
            this.chartLayoutPanel.ResumeLayout(false);
            this.chartPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Captured once in the constructor from the designer layout.
        /// </summary>
        private float chartToolsRowHeight;
        private TableLayoutPanel chartLayoutPanel;
        private ConfiguredChartToolBar chartToolbar;
        private DravoVanSoftware.Common.Visuals.Panel chartPanel;
        private ActivityReportStackedBarChart chart;
        /// <summary>
        /// Stays null only if the constructor's culture assignment is skipped; the theme stays null
        /// until ThemeChanged is first called.
        /// </summary>
        private CultureInfo uiCulture = null;
        private ITheme theme = null;
        private StackedBarChartControls controlPanel;
        private ILogbook logbook;
        private IList<IActivity> allActivities;
        private IList<IActivity> selectedActivities;
        /// <summary>
        /// Holds the enum name as a string, for example "Month", in the same form that preferences
        /// and the control panel use.
        /// </summary>
        private string groupBy = DravoVanSoftware.SportTracks.Data.GroupedActivities.GroupBy.Month.ToString();
        /// <summary>
        /// The default is the ZoneGroupBy.HeartRate name followed by ".0". The ChartPreferences
        /// setter uses the same value to replace a legacy stacking of None.
        /// </summary>
        private string stackBy = DravoVanSoftware.SportTracks.Data.GroupedActivities.ZoneGroupBy.HeartRate + ".0";
        #endregion
    }
}
