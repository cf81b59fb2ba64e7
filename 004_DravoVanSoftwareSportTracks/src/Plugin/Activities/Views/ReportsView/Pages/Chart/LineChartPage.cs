/*
 * Hosts a line chart page for activity reports: a toolbar above an ActivityReportLineChart, inside
 * a themed panel, plus a LineChartControls panel that is built on first request. SetActivities
 * stores the logbook and activity lists and passes them to the chart, grouped by the shared
 * groupBy field. The control panel's events feed the chart type and the grouping back into the
 * chart. GetChartPreferences saves the primary type, the grouping and the secondary series by
 * provider id. The ChartPreferences setter looks these up again in provider lists rebuilt from the
 * logbook. Culture and theme are cached so that a control panel created later starts with them.
 */
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using static DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Preferences.ChartsPagePreferences;
using System.Collections.Generic;
using System;
using System.Globalization;
using System.Threading;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI.Controls;
using System.Windows.Forms;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.Common.Data.Fitness.CustomData;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Pages.Chart
{
    partial class LineChartPage : ActivityReportChartPage
    {

        /// <summary>
        /// Constructor
        /// </summary>
        public LineChartPage()
            : base(PageId)
        {
            // InitializeComponent must run first, because it creates the chart, toolbar and layout
            // controls that the following lines read and link.
            InitializeComponent();
            // Caching the current culture lets the ControlPanel getter apply it even if
            // UICultureChanged is never called.
            this.uiCulture = Thread.CurrentThread.CurrentUICulture;

            // Initialize ChartToolbar
            this.chartToolsRowHeight = chartLayoutPanel.RowStyles[chartLayoutPanel.GetCellPosition(chartToolbar).Row].Height;
            // The height read just above is the toolbar row's Absolute 24 set in
            // InitializeComponent. ShowChartTools uses it to restore the row after collapsing it
            // to 0.
            chartToolbar.Chart = chart;
        }

        /// <summary>
        /// Gets the GUID of the chart type.
        /// </summary>
        public static Guid PageId
        {
            get
            {
                // A new Guid is parsed on every read, and GUID parsing ignores letter case. The
                // same value goes to the base constructor as the page identifier.
                return new Guid("42f90ab5-ad24-4409-9018-3a1ea31d29AB");
            }
        }

        /// <summary>
        /// Gets the user-friendly name of the chart type.
        /// </summary>
        public override string Title
        {
            get { return ""; }
        }

        /// <summary>
        /// Gets the icon
        /// </summary>
        public override System.Drawing.Image Image
        {
            get { return Properties.Resources.Image_24_ChartFill; }
        }

        #region Event Handlers

        /// <summary>
        /// Responds to UI culture changed.
        /// </summary>
        /// <param name="culture"></param>
        public override void UICultureChanged(CultureInfo culture)
        {
            // The culture is stored even when no control panel exists yet, so the ControlPanel
            // getter can apply it when it creates one.
            this.uiCulture = culture;
            if (this.controlPanel != null)
            {
                this.controlPanel.UICultureChanged(uiCulture);
            }

            this.chartToolbar.UICultureChanged(culture);
            this.chart.UICultureChanged(culture);
        }

        /// <summary>
        /// Responds to theme change.
        /// </summary>
        /// <param name="visualTheme"></param>
        public override void ThemeChanged(ITheme visualTheme)
        {
            // The theme is cached for the same reason as the culture: a control panel created
            // later is themed from this field.
            this.theme = visualTheme;
            if (this.controlPanel != null)
            {
                this.controlPanel.ThemeChanged(theme);
            }

            this.chartPanel.ThemeChanged(visualTheme);
            // This runs after the panel's own ThemeChanged, so the page background follows the
            // theme's Window color, replacing the Transparent set in InitializeComponent.
            this.chartPanel.BackColor = visualTheme.Window;
            this.chart.ThemeChanged(visualTheme);
        }
        #endregion

        #region State Handlers

        /// <summary>
        /// Sets the data that the rest of the activity pages will work on.
        /// </summary>
        /// <param name="logbook"></param>
        /// <param name="allActivities"></param>
        /// <param name="selectedActivities"></param>
        public override void SetActivities(ILogbook logbook, IList<IActivity> allActivities, IList<IActivity> selectedActivities)
        {
            // logbook and allActivities are kept because OnControlPanelGroupByChanged regroups the
            // chart from them without another SetActivities call.
            this.logbook = logbook;
            this.allActivities = allActivities;
            this.selectedActivities = selectedActivities;

            // Initialize controlPanel
            if (this.controlPanel != null)
            {
                // The list is rebuilt from the new logbook, so its custom number and timespan
                // fields appear in the panel's choices.
                this.controlPanel.DataAvailable = GetAvailableDataTypes(logbook);
            }

            // Initialize chart
            chart.AvailableSecondaryTypes = GetAvailableSecondaryTypes(logbook);
            // Secondary series use the Line-style providers, while the primary uses Fill. The
            // chart receives all activities, not the selected ones, grouped by the current
            // groupBy.
            chartToolbar.Chart = this.chart;
            this.chart.SetActivities(logbook, allActivities, groupBy);
        }

        /// <summary>
        /// Gets the control panel for this page.
        /// </summary>
        public override Control ControlPanel
        {
            get
            {
                // The panel is created once, on the first read. Its two event handlers are
                // therefore attached only once.
                if (this.controlPanel == null)
                {
                    this.controlPanel = new LineChartControls();
                    // Culture and theme are applied only if they have already been received.
                    // Before SetActivities the logbook is null, so DataAvailable then holds only
                    // the built-in types.
                    if (this.uiCulture != null) this.controlPanel.UICultureChanged(uiCulture);
                    if (this.theme != null) this.controlPanel.ThemeChanged(theme);

                    this.controlPanel.DataAvailable = GetAvailableDataTypes(logbook);
                    // The panel starts out showing whatever the chart and the page already use,
                    // for example Week grouping when nothing else has been set.
                    this.controlPanel.Data = chart.Type;
                    this.controlPanel.GroupBy = groupBy;

                    this.controlPanel.DataChanged += new EventHandler(OnControlPanelDataChanged);
                    this.controlPanel.GroupByChanged += new EventHandler(OnControlPanelGroupByChanged);
                }

                return controlPanel;
            }
        }
        #endregion

        #region Preferences Loading/Saving

        /// <summary>
        /// Fills the given preferences with the current chart settings so they can be saved
        /// and later restored with the ChartPreferences property.
        /// </summary>
        /// <param name="preferences"></param>
        public override void GetChartPreferences(DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Preferences.ChartsPagePreferences.ChartPreferences preferences)
        {
            preferences.ChartTypePageId = this.Id;

            // The primary type is saved as its provider Id together with the custom field id and
            // name. FindProvider uses that field id to rebuild custom number series.
            preferences.PrimaryData = new ChartProviderInfo(chart.Type.Id);
            preferences.PrimaryData.CustomFieldId = chart.Type.CustomFieldId;
            preferences.PrimaryData.CustomFieldName = chart.Type.CustomFieldName;

            // The enum name, for example "Week", is stored as text. The setter reads it back with
            // GroupedActivities.ParseGroupBy.
            preferences.GroupBy = groupBy.ToString();

            // Clearing first keeps repeated saves from piling up old entries. Secondary series are
            // written in the chart's own order.
            preferences.SecondaryData.Clear();
            foreach (IActivityReportChartDataProvider provider in chart.SecondaryTypes)
            {
                ChartProviderInfo info = new ChartProviderInfo(provider.Id);
                info.CustomFieldId = provider.CustomFieldId;
                info.CustomFieldName = provider.CustomFieldName;
                preferences.SecondaryData.Add(info);
            }
        }

        /// <summary>
        /// Sets the saved user preferences (data types and grouping) to display.
        /// </summary>
        public override ChartPreferences ChartPreferences
        {
            set
            {
                // Find the selected chart data type in the list of supported types
                IActivityReportChartDataProvider selectedChartType = FindProvider(GetAvailableDataTypes(logbook), value.PrimaryData, ChartDataSeriesType.Fill);
                // The primary type is searched among the Fill providers. If nothing matches, the
                // chart keeps its current type instead of being set to null.
                if (selectedChartType != null) chart.Type = selectedChartType;

                // Secondary entries are searched among the Line providers. Entries that don't
                // match are dropped, and the rest keep their saved order.
                IList<IActivityReportChartDataProvider> providers = GetAvailableSecondaryTypes(logbook);
                groupBy = GroupedActivities.ParseGroupBy(value.GroupBy);

                List<IActivityReportChartDataProvider> secondaries = new List<IActivityReportChartDataProvider>();
                foreach (ChartProviderInfo info in value.SecondaryData)
                {
                    IActivityReportChartDataProvider provider = FindProvider(providers, info, ChartDataSeriesType.Line);
                    if (provider != null)
                    {
                        secondaries.Add(provider);
                    }
                }
                chart.SecondaryTypes = secondaries;
     
                if (this.controlPanel != null)
                {
                    // This updates the panel only if it already exists. Otherwise the ControlPanel
                    // getter copies chart.Type and groupBy when it builds the panel.
                    this.controlPanel.Data = chart.Type;
                }

                if (this.controlPanel != null)
                {
                    this.controlPanel.GroupBy = groupBy;
                }
                // The chart is redrawn once, after both the primary and the secondary types are in
                // place.
                this.chart.RefreshData(true);
            }
        }

        /// <summary>
        /// A saved Custom_Number entry with a non-empty field id is rebuilt directly with the
        /// requested series type and the saved field id and name, without checking the list. Any
        /// other entry returns the first provider whose Id equals info.DataId, or null if none
        /// does. Ids are compared rather than instances because each list holds new provider
        /// objects.
        /// </summary>
        private IActivityReportChartDataProvider FindProvider(IEnumerable<IActivityReportChartDataProvider> providers, ChartProviderInfo info, ChartDataSeriesType dataType)
        {
            /* BEGIN HACK!   To support backup caused by ST2 - ST1 conversion. */
            if (info.CustomFieldId != Guid.Empty && info.DataId == ActivityReportChartDataProviders.Custom_Number.ProviderId.ToString())
            {
                return new ActivityReportChartDataProviders.Custom_Number(dataType, info.CustomFieldId, info.CustomFieldName);
            }
            /* END HACK! */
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

        /// <summary>
        /// Show or hide the chart toolbar above the chart
        /// </summary>
        private bool ShowChartTools
        {
            set
            {
                // True restores the remembered height (24 from the designer) and false sets 0. The
                // chart row is sized at Percent 100, so it takes over the space the toolbar row
                // frees.
                chartLayoutPanel.RowStyles[chartLayoutPanel.GetCellPosition(chartToolbar).Row].Height = value ? this.chartToolsRowHeight : 0;
            }
        }

        /// <summary>
        /// Collects all chart data types that are possible for this activity.
        /// </summary>
        /// <returns></returns>
        private IList<IActivityReportChartDataProvider> GetAvailableDataTypes(ILogbook logbook)
        {
            // Primary data uses Fill series. GetAvailableSecondaryTypes offers the same set of
            // types as Line series.
            return GetAvailableDataTypes(logbook, ChartDataSeriesType.Fill);
        }
        private IList<IActivityReportChartDataProvider> GetAvailableSecondaryTypes(ILogbook logbook)
        {
            return GetAvailableDataTypes(logbook, ChartDataSeriesType.Line);
        }
        private IList<IActivityReportChartDataProvider> GetAvailableDataTypes(ILogbook logbook, ChartDataSeriesType chartDataType)
        {
            // Every call builds new provider instances, each tagged with the requested series
            // type. Custom field types are appended after this fixed list.
            IList<IActivityReportChartDataProvider> availableDataTypes = new List<IActivityReportChartDataProvider>(new IActivityReportChartDataProvider[] { 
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
                new ActivityReportChartDataProviders.SwimAverageStrokes(chartDataType),
                new ActivityReportChartDataProviders.SwimSWOLF(chartDataType),
                new ActivityReportChartDataProviders.SwimEfficiency(chartDataType),
                new ActivityReportChartDataProviders.SwimStrokeRate(chartDataType),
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
                new ActivityReportChartDataProviders.AthleteWeight(chartDataType),
                new ActivityReportChartDataProviders.AthleteBodyFatPct(chartDataType),
                new ActivityReportChartDataProviders.AthleteBMI(chartDataType),
                new ActivityReportChartDataProviders.AthleteCaloriesConsumed(chartDataType),
                new ActivityReportChartDataProviders.AthleteMood(chartDataType),
                new ActivityReportChartDataProviders.AthleteSleepHours(chartDataType),
                new ActivityReportChartDataProviders.AthleteSleepQuality(chartDataType),
                new ActivityReportChartDataProviders.AthleteSick(chartDataType),
                new ActivityReportChartDataProviders.AthleteInjured(chartDataType),
                new ActivityReportChartDataProviders.AthleteMissedWorkout(chartDataType),
            });
            // With a null logbook only the built-in types are returned. Saved custom field entries
            // can then still match a custom number series through FindProvider's direct rebuild,
            // but not a timespan series.
            if (logbook != null)
            {
                // Only custom fields defined for activities are used. Number fields become
                // Custom_Number and TimeSpan fields become Custom_TimeSpan; fields of any other
                // data type are skipped.
                IList<ICustomDataFieldDefinition> customFields = CustomDataFieldDefinition.FieldDefinitionsForObjectType(logbook.CustomDataFieldDefinitions, typeof(IActivity));
                foreach (ICustomDataFieldDefinition customField in customFields)
                {
                    if (customField.DataType.Id == CustomDataFieldDefinitions.StandardDataTypes.NumberDataTypeId)
                    {
                        availableDataTypes.Add(new ActivityReportChartDataProviders.Custom_Number(chartDataType, customField.Id, customField.Name));
                    }
                    else if (customField.DataType.Id == CustomDataFieldDefinitions.StandardDataTypes.TimeSpanDataTypeId)
                    {
                        availableDataTypes.Add(new ActivityReportChartDataProviders.Custom_TimeSpan(chartDataType, customField.Id, customField.Name));
                    }
                }
            }
            return availableDataTypes;
        }

        private void OnControlPanelDataChanged(object sender, EventArgs e)
        {
            // The chart follows the panel's selection. No grouping or activity data changes here.
            this.chart.Type = this.controlPanel.Data;
        }

        private void OnControlPanelGroupByChanged(object sender, EventArgs e)
        {
            // A new grouping requires rebuilding the chart's groups, so SetActivities is called
            // again with the stored logbook and activities. These are still null if the page has
            // not received activities yet.
            groupBy = this.controlPanel.GroupBy;
            chart.SetActivities(logbook, allActivities, groupBy);
        }

        private TableLayoutPanel chartLayoutPanel;
        private UI.Controls.Chart.ConfiguredChartToolBar chartToolbar;
        private UI.Controls.Chart.ActivityReportLineChart chart;
        private DravoVanSoftware.Common.Visuals.Panel chartPanel;
        /// <summary>
        /// Toolbar row height captured in the constructor, for ShowChartTools to restore.
        /// </summary>
        private float chartToolsRowHeight;
        private CultureInfo uiCulture;
        private ITheme theme;
        /// <summary>
        /// Null until the ControlPanel property is first read. Every use elsewhere checks for null
        /// first.
        /// </summary>
        private LineChartControls controlPanel;
        private ILogbook logbook;
        private IList<IActivity> allActivities;
        private IList<IActivity> selectedActivities;
        /// <summary>
        /// The grouping is shared by the chart, the control panel and the saved preferences. It
        /// starts at Week until changed by the panel or by loaded preferences.
        /// </summary>
        private GroupedActivities.GroupBy groupBy = GroupedActivities.GroupBy.Week;
    }
}
