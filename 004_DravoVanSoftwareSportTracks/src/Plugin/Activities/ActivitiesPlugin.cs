/*
 * Keeps the session state of the activities view plugin in one lazily created instance. That state
 * covers the application and logbook hooks, two keyed tables of chart data providers, the chart
 * display toggles, and the options of the activity pages and reports. The nested Plugin class is
 * what the host calls, and it passes the application object and the options XML calls on to that
 * instance. Setting Application subscribes to application and system preference changes. On a
 * logbook change, the zone collection handlers move to the new logbook and the zone selections
 * reset, and later zone removals clear a selection that no longer exists. ReadOptions and
 * WriteOptions store the toggles as attributes of the plugin node and the page and report
 * preferences as child elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;

// plugin interfaces
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using static DravoVanSoftware.SportTracks.UI.Controls.Chart.ActivitySplitsChartDataProviders;
using static DravoVanSoftware.SportTracks.UI.Controls.Chart.ActivityDetailsChartDataProviders;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Data.Settings;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Activities.Preferences;

namespace DravoVanSoftware.SportTracks.Plugin.Activities
{
    /// <summary>
    /// Reached only through Instance, because the constructor is private, so every caller and the
    /// nested Plugin class share the same provider tables, toggles and preferences.
    /// </summary>
    internal class ActivitiesPlugin
    {
        /// <summary>
        /// Version strings for the ReportsView element. ReadOptions treats an element with no
        /// version attribute as "21". WriteOptions always stamps "30".
        /// </summary>
        private const string ReportsPrefs21 = "21"; // previous custom report format
        private const string ReportsPrefs30 = "30";

        /// <summary>
        /// Which laps of an interval workout the splits list shows.
        /// </summary>
        public enum SplitsListFilterType
        {
            AllIntervals,
            ActiveIntervals,
            RestIntervals
        }

        /// <summary>
        /// Menu text for a splits list filter.
        /// </summary>
        public static string SplitFilterText(SplitsListFilterType type)
        {
            // The default branch covers AllIntervals and also any integer cast to the enum that
            // matches no named value, so a resource string is always returned.
            switch (type)
            {
                case SplitsListFilterType.ActiveIntervals:
                    return Properties.Resources.UI_Views_Activities_ActivityPage_Splits_SplitFilter_ActiveIntervals_Text;
                case SplitsListFilterType.RestIntervals:
                    return Properties.Resources.UI_Views_Activities_ActivityPage_Splits_SplitFilter_RestIntervals_Text;
                default:
                    return Properties.Resources.UI_Views_Activities_ActivityPage_Splits_SplitFilter_AllIntervals_Text;
            }
        }

        #region Singleton
        /// <summary>
        /// Stays null until the first read of Instance. That read runs the constructor and fills
        /// both provider tables, and every later read returns the same object.
        /// </summary>
        private static ActivitiesPlugin instance = null;
        public static ActivitiesPlugin Instance
        {
            get
            {
                if (instance == null)
                    instance = new ActivitiesPlugin();
                return instance;
            }
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a duplicate key, so each key must be unique
        /// within its own table. The same key, such as "ZoneSpeed" or "ZoneTime", can appear in
        /// both tables because they are separate dictionaries holding different provider types.
        /// Every splits provider is built with ChartDataSeriesType.Bar.
        /// </summary>
        private ActivitiesPlugin()
        {
            standardSplitsCharts.Add("ZoneTime", new ZoneTime(ChartDataSeriesType.Bar));
            standardSplitsCharts.Add("ZoneSplitTime", new ZoneSplitTime(ChartDataSeriesType.Bar));
            standardSplitsCharts.Add("ZoneSpeed", new ZoneSpeed(ChartDataSeriesType.Bar));
            standardSplitsCharts.Add("ZoneAccumulatedSpeed", new ZoneAccumulatedSpeed(ChartDataSeriesType.Bar));
            standardSplitsCharts.Add("ZoneSpeedChangeLast", new ZoneSpeedChangeLast(ChartDataSeriesType.Bar));
            standardSplitsCharts.Add("ZoneSpeedVsAverage", new ZoneSpeedVsAverage(ChartDataSeriesType.Bar));
            standardSplitsCharts.Add("ZoneElevationChange", new ZoneElevationChange(ChartDataSeriesType.Bar));
            standardSplitsCharts.Add("ZoneAverageHeartRate", new ZoneAverageHeartRate(ChartDataSeriesType.Bar));
            standardSplitsCharts.Add("ZoneAverageHeartRatePercent", new ZoneAverageHeartRatePercent(ChartDataSeriesType.Bar));
            standardSplitsCharts.Add("ZoneAverageCadence", new ZoneAverageCadence(ChartDataSeriesType.Bar));
            standardSplitsCharts.Add("ZoneAveragePower", new ZoneAveragePower(ChartDataSeriesType.Bar));

            // Swim splits providers share the same table and bar series type as the other splits
            // providers, so they are found by the same key lookups.
            standardSplitsCharts.Add("ZoneSwimAverageStrokes", new ZoneSwimAverageStrokes(ChartDataSeriesType.Bar));
            standardSplitsCharts.Add("ZoneSwimSWOLF", new ZoneSwimSWOLF(ChartDataSeriesType.Bar));
            standardSplitsCharts.Add("ZoneSwimEfficiency", new ZoneSwimEfficiency(ChartDataSeriesType.Bar));
            standardSplitsCharts.Add("ZoneSwimStrokeRate", new ZoneSwimStrokeRate(ChartDataSeriesType.Bar));

            // Distance-based
            standardDetailCharts.Add("SpeedDistance", new SmoothedSpeedByDistance());
            standardDetailCharts.Add("ElevationDistance", new SmoothedElevationByDistance());
            standardDetailCharts.Add("GradeDistance", new SmoothedGradeByDistance());
            standardDetailCharts.Add("HeartRateDistance", new SmoothedHeartRateByDistance());
            standardDetailCharts.Add("HeartRatePercentDistance", new SmoothedHeartRatePercentByDistance());
            standardDetailCharts.Add("CadenceDistance", new SmoothedCadenceByDistance());
            standardDetailCharts.Add("PowerDistance", new SmoothedPowerByDistance());
            standardDetailCharts.Add("TemperatureDistance", new TemperatureByDistance());
            standardDetailCharts.Add("VerticalOscillationDistance", new VerticalOscillationByDistance());
            standardDetailCharts.Add("GroundContactTimeDistance", new GroundContactTimeByDistance());
            // The key is spelled "PoweBalanceDistance", and
            // LookupStandardDetailChartSecondaryProviderByName uses that exact string for
            // "PowerBalance", so the two strings must change together.
            standardDetailCharts.Add("PoweBalanceDistance", new PowerBalanceByDistance());
            standardDetailCharts.Add("TotalHemoglobinConcentrationDistance", new TotalHemoglobinConcentrationByDistance());
            standardDetailCharts.Add("SaturatedHemoglobinPercentDistance", new SaturatedHemoglobinPercentByDistance());

            // Time-based
            standardDetailCharts.Add("SpeedTime", new SmoothedSpeedByTime());
            standardDetailCharts.Add("ElevationTime", new SmoothedElevationByTime());
            standardDetailCharts.Add("GradeTime", new SmoothedGradeByTime());
            standardDetailCharts.Add("HeartRateTime", new SmoothedHeartRateByTime());
            standardDetailCharts.Add("HeartRatePercentTime", new SmoothedHeartRatePercentByTime());
            standardDetailCharts.Add("CadenceTime", new SmoothedCadenceByTime());
            standardDetailCharts.Add("PowerTime", new SmoothedPowerByTime());
            standardDetailCharts.Add("TemperatureTime", new TemperatureByTime());
            standardDetailCharts.Add("VerticalOscillationTime", new VerticalOscillationByTime());
            standardDetailCharts.Add("GroundContactTimeTime", new GroundContactTimeByTime());
            // The time-based power balance key follows the same spelling as its distance-based
            // counterpart. Callers of StandardDetailChartProviderForName must pass
            // "PoweBalanceTime".
            standardDetailCharts.Add("PoweBalanceTime", new PowerBalanceByTime());
            standardDetailCharts.Add("TotalHemoglobinConcentrationTime", new TotalHemoglobinConcentrationByTime());
            standardDetailCharts.Add("SaturatedHemoglobinPercentTime", new SaturatedHemoglobinPercentByTime());

            // Zone-based
            standardDetailCharts.Add("ZoneSpeed", new SpeedByZone());
            standardDetailCharts.Add("ZoneSpeedVsAverage", new SpeedVsAverageByZone());
            standardDetailCharts.Add("ZoneDistance", new DistanceByZone());
            standardDetailCharts.Add("ZoneTime", new TimeByZone());
            standardDetailCharts.Add("ZoneElevationChange", new ElevationChangeByZone());
            standardDetailCharts.Add("ZoneAverageHeartRate", new AverageHeartRateByZone());
            standardDetailCharts.Add("ZoneMaximumHeartRate", new MaximumHeartRateByZone());
            standardDetailCharts.Add("ZoneAverageHeartRatePercent", new AverageHeartRatePercentByZone());
            standardDetailCharts.Add("ZoneMaximumHeartRatePercent", new MaximumHeartRatePercentByZone());
        }

        #endregion

        #region Plugin interfaces
        /// <summary>
        /// Holds no state of its own. Each member passes on to ActivitiesPlugin.Instance, so the
        /// first host call that reaches it creates the singleton and its provider tables.
        /// </summary>
        class Plugin : IPlugin
        {
            #region IPlugin Members
            /// <summary>
            /// This is called before any of the other methods
            /// </summary>
            public IApplication Application { set { ActivitiesPlugin.Instance.Application = value; } }
            /// <summary>
            /// A new Guid is built on each read but always from the same string, so the host sees
            /// an equal identifier every time.
            /// </summary>
            public Guid Id { get { return new Guid("236da350-cf51-11db-9705-005056c00008"); } }
            public string Name { get { return "SportTracks Activities View Plugin"; } }
            public string Version { get { return GetType().Assembly.GetName().Version.ToString(3); } }
            #endregion

            #region IPlugin Members

            /// <summary>
            /// The host's XML document, namespace manager and plugin element pass through
            /// unchanged. All parsing happens in ActivitiesPlugin.ReadOptions.
            /// </summary>
            public void ReadOptions(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement pluginNode)
            {
                ActivitiesPlugin.Instance.ReadOptions(xmlDoc, nsmgr, pluginNode);
            }

            public void WriteOptions(XmlDocument xmlDoc, XmlElement pluginNode)
            {
                ActivitiesPlugin.Instance.WriteOptions(xmlDoc, pluginNode);
            }
            #endregion
        }
        #endregion

        // Set to the main application interface pointer as soon as this plugin is loaded
        private IApplication application;
        /// <summary>
        /// The logbook whose zone collections currently carry this object's handlers. It is kept so
        /// application_PropertyChanged can remove those handlers when another logbook replaces it.
        /// </summary>
        private ILogbook logbook;
        public IApplication Application
        {
            get
            {
                return this.application;
            }
            // A null value is stored, but no handlers are attached and the cache options are left
            // unchanged. A non-null value subscribes to both property change sources before the
            // first change event can arrive.
            set
            {
                this.application = value;
                if (this.application != null)
                {
                    this.application.PropertyChanged +=
                        new PropertyChangedEventHandler(application_PropertyChanged);
                    this.application.SystemPreferences.PropertyChanged +=
                        new PropertyChangedEventHandler(SystemPreferences_PropertyChanged);

                    // The cast throws InvalidCastException if SystemPreferences.AnalysisSettings
                    // is not an AnalysisSettings object. Copying the settings here gives
                    // ActivityInfoCache its options right away rather than waiting for a paused or
                    // stopped setting to change.
                    DravoVanSoftware.Common.Data.Fitness.ActivityInfoCache.Instance.Options = (AnalysisSettings)this.application.SystemPreferences.AnalysisSettings;
                }
            }
        }

        /// <summary>
        /// Returns the shared ActivityPreferences.Instance rather than a field. ReadOptions and
        /// WriteOptions load and save the page and report settings through this same object.
        /// </summary>
        public ActivityPreferences Preferences
        {
            get
            {
                return ActivityPreferences.Instance;
            }
        }

        // Options of the older activity screens (UI/Views/Activities), made on first use and
        // held for the session.
        private DailyViewOptions dailyViewOptions;
        private ActivitySplitsPageOptions splitsPageOptions;
        private ActivitySpeedPageOptions speedPageOptions;
        private ActivityElevationPageOptions elevationPageOptions;
        private ActivityWorkoutPageOptions workoutPageOptions;
        private ActivityCadencePageOptions cadencePageOptions;
        private ActivityPowerPageOptions powerPageOptions;

        /// <summary>
        /// Each options property below uses the same pattern. The ?? operator creates the object on
        /// the first read, stores it in the backing field, and returns that stored object on every
        /// later read, so the result is never null.
        /// </summary>
        public DailyViewOptions DailyViewOptions
        {
            get { return dailyViewOptions ?? (dailyViewOptions = new DailyViewOptions()); }
        }

        public ActivitySplitsPageOptions SplitsPageOptions
        {
            get { return splitsPageOptions ?? (splitsPageOptions = new ActivitySplitsPageOptions()); }
        }

        public ActivitySpeedPageOptions SpeedPageOptions
        {
            get { return speedPageOptions ?? (speedPageOptions = new ActivitySpeedPageOptions()); }
        }

        public ActivityElevationPageOptions ElevationPageOptions
        {
            get { return elevationPageOptions ?? (elevationPageOptions = new ActivityElevationPageOptions()); }
        }

        public ActivityWorkoutPageOptions WorkoutPageOptions
        {
            get { return workoutPageOptions ?? (workoutPageOptions = new ActivityWorkoutPageOptions()); }
        }

        public ActivityCadencePageOptions CadencePageOptions
        {
            get { return cadencePageOptions ?? (cadencePageOptions = new ActivityCadencePageOptions()); }
        }

        public ActivityPowerPageOptions PowerPageOptions
        {
            get { return powerPageOptions ?? (powerPageOptions = new ActivityPowerPageOptions()); }
        }

        // State of the older reports screen (UI/Views/Activities/Reports): its options, the
        // reports saved there and the one shown, held for the session.
        private ReportsViewOptions reportsViewOptions;
        /// <summary>
        /// Created by the field initializer, so it is never null. ActivityReports returns this same
        /// list, so callers add and remove reports on it directly.
        /// </summary>
        private IList<ActivityReport> activityReports = new List<ActivityReport>();
        private ActivityReport currentReport;

        public ReportsViewOptions ReportsViewOptions
        {
            get { return reportsViewOptions ?? (reportsViewOptions = new ReportsViewOptions()); }
        }

        public IList<ActivityReport> ActivityReports
        {
            get { return activityReports; }
        }

        public ActivityReport CurrentReport
        {
            // When the field is null, a fresh report comes from ActivityReport.NewActivityReport,
            // so the getter never returns null. Setting null makes the next read create a new
            // report.
            get { return currentReport ?? (currentReport = ActivityReport.NewActivityReport()); }
            set { currentReport = value; }
        }

        /// <summary>
        /// Acts only when PropertyName is "Logbook". The steps run in order: detach from the stored
        /// old logbook, replace the field, then attach to the new one. Removing with a freshly
        /// built delegate works because delegates compare equal by target and method.
        /// </summary>
        private void application_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Logbook")
            {
                // Detach from previous logbook
                if (this.logbook != null)
                {
                    // Detach from logbook events
                    this.logbook.SpeedZones.CollectionChanged -=
                        new DravoVanSoftware.Common.Data.NotifyCollectionChangedEventHandler<IZoneCategory>(OnLogbookSpeedZonesCollectionChanged);
                    this.logbook.HeartRateZones.CollectionChanged -=
                        new DravoVanSoftware.Common.Data.NotifyCollectionChangedEventHandler<IZoneCategory>(OnLogbookHeartRateZonesCollectionChanged);
                    this.logbook.CadenceZones.CollectionChanged -=
                        new DravoVanSoftware.Common.Data.NotifyCollectionChangedEventHandler<IZoneCategory>(OnLogbookCadenceZonesCollectionChanged);
                    this.logbook.PowerZones.CollectionChanged -=
                        new DravoVanSoftware.Common.Data.NotifyCollectionChangedEventHandler<IZoneCategory>(OnLogbookPowerZonesCollectionChanged);
                }

                // Must come after the detach block, because once the field is replaced it no
                // longer points at the collections that still carry the old handlers.
                this.logbook = this.Application.Logbook;

                if (this.logbook != null)
                {
                    // Set category and zone selection to values from logbook preferences
                    this.Application.DisplayOptions.SelectedCategoryFilter =
                        ActivityCategory.FindCategoryById(this.Application.Logbook.ActivityCategories,
                        ActivityCategory.MyCategories_ID);

                    // Assumes the new logbook has at least one climb zone. An empty ClimbZones
                    // collection would make this index fail before any zone handlers are attached.
                    this.Application.DisplayOptions.SelectedClimbZone = this.Application.Logbook.ClimbZones[0];

                    // Attach to logbook events
                    this.Application.Logbook.SpeedZones.CollectionChanged +=
                        new DravoVanSoftware.Common.Data.NotifyCollectionChangedEventHandler<IZoneCategory>(OnLogbookSpeedZonesCollectionChanged);
                    this.Application.Logbook.HeartRateZones.CollectionChanged +=
                        new DravoVanSoftware.Common.Data.NotifyCollectionChangedEventHandler<IZoneCategory>(OnLogbookHeartRateZonesCollectionChanged);
                    this.Application.Logbook.CadenceZones.CollectionChanged +=
                        new DravoVanSoftware.Common.Data.NotifyCollectionChangedEventHandler<IZoneCategory>(OnLogbookCadenceZonesCollectionChanged);
                    this.Application.Logbook.PowerZones.CollectionChanged +=
                        new DravoVanSoftware.Common.Data.NotifyCollectionChangedEventHandler<IZoneCategory>(OnLogbookPowerZonesCollectionChanged);
                }
                else
                {
                    // If no logbook, provide dummy climb zone.
                    this.Application.DisplayOptions.SelectedClimbZone = new ZoneCategory();
                }

                // The four zone selections are cleared on every logbook change, including a change
                // to no logbook, because a zone from the old logbook's collections would not
                // belong to the new one. The climb zone is not cleared here; it was set above.
                this.Application.DisplayOptions.SelectedSpeedZone = null;
                this.Application.DisplayOptions.SelectedHeartRateZone = null;
                this.Application.DisplayOptions.SelectedCadenceZone = null;
                this.Application.DisplayOptions.SelectedPowerZone = null;
            }
        }

        private void SystemPreferences_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the paused and stopped flags cause a refresh. Any other system preference
            // change leaves ActivityInfoCache.Options untouched.
            if (e.PropertyName == "AnalysisSettings.IncludePaused" || e.PropertyName == "AnalysisSettings.IncludeStopped")
            {
                DravoVanSoftware.Common.Data.Fitness.ActivityInfoCache.Instance.Options = (AnalysisSettings)this.application.SystemPreferences.AnalysisSettings;
            }
        }

        /// <summary>
        /// Only Remove and Replace can take the selected zone out of the collection, so Add and
        /// other actions are ignored. For example, deleting the selected speed zone category sets
        /// the selection to null, while deleting another category keeps it.
        /// </summary>
        private void OnLogbookSpeedZonesCollectionChanged(object sender, DravoVanSoftware.Common.Data.NotifyCollectionChangedEventArgs<IZoneCategory> e)
        {
            if (e.Action == DravoVanSoftware.Common.Data.NotifyCollectionChangedAction.Remove ||
                e.Action == DravoVanSoftware.Common.Data.NotifyCollectionChangedAction.Replace)
            {
                // The null check skips the Contains call when nothing is selected. Contains then
                // keeps a selection that is still present after a Replace.
                if (this.Application.DisplayOptions.SelectedSpeedZone != null &&
                    !this.Application.Logbook.SpeedZones.Contains(this.Application.DisplayOptions.SelectedSpeedZone))
                {
                    this.Application.DisplayOptions.SelectedSpeedZone = null;
                }
            }
        }

        /// <summary>
        /// Same rule as the speed zone handler, applied to HeartRateZones and
        /// SelectedHeartRateZone.
        /// </summary>
        private void OnLogbookHeartRateZonesCollectionChanged(object sender, DravoVanSoftware.Common.Data.NotifyCollectionChangedEventArgs<IZoneCategory> e)
        {
            if (e.Action == DravoVanSoftware.Common.Data.NotifyCollectionChangedAction.Remove ||
                e.Action == DravoVanSoftware.Common.Data.NotifyCollectionChangedAction.Replace)
            {
                if (this.Application.DisplayOptions.SelectedHeartRateZone != null &&
                    !this.Application.Logbook.HeartRateZones.Contains(this.Application.DisplayOptions.SelectedHeartRateZone))
                {
                    this.Application.DisplayOptions.SelectedHeartRateZone = null;
                }
            }
        }

        /// <summary>
        /// Same rule as the speed zone handler, applied to CadenceZones and SelectedCadenceZone.
        /// </summary>
        private void OnLogbookCadenceZonesCollectionChanged(object sender, DravoVanSoftware.Common.Data.NotifyCollectionChangedEventArgs<IZoneCategory> e)
        {
            if (e.Action == DravoVanSoftware.Common.Data.NotifyCollectionChangedAction.Remove ||
                e.Action == DravoVanSoftware.Common.Data.NotifyCollectionChangedAction.Replace)
            {
                if (this.Application.DisplayOptions.SelectedCadenceZone != null &&
                    !this.Application.Logbook.CadenceZones.Contains(this.Application.DisplayOptions.SelectedCadenceZone))
                {
                    this.Application.DisplayOptions.SelectedCadenceZone = null;
                }
            }
        }

        /// <summary>
        /// Same rule as the speed zone handler, applied to PowerZones and SelectedPowerZone.
        /// </summary>
        private void OnLogbookPowerZonesCollectionChanged(object sender, DravoVanSoftware.Common.Data.NotifyCollectionChangedEventArgs<IZoneCategory> e)
        {
            if (e.Action == DravoVanSoftware.Common.Data.NotifyCollectionChangedAction.Remove ||
                e.Action == DravoVanSoftware.Common.Data.NotifyCollectionChangedAction.Replace)
            {
                if (this.Application.DisplayOptions.SelectedPowerZone != null &&
                    !this.Application.Logbook.PowerZones.Contains(this.Application.DisplayOptions.SelectedPowerZone))
                {
                    this.Application.DisplayOptions.SelectedPowerZone = null;
                }
            }
        }

        #region Persistent plugin preferences

        /// <summary>
        /// Every chart toggle starts as true. ReadOptions passes the current value as the default,
        /// so an options file without an attribute leaves that toggle true.
        /// </summary>
        private bool showChartTools = true;
        public bool ShowChartTools { get { return showChartTools; } set { showChartTools = value; } }

        private bool showLapMarkersOnChart = true;
        public bool ShowLapMarkersOnChart { get { return showLapMarkersOnChart; } set { showLapMarkersOnChart = value; } }

        private bool showSpeedZoneChartBand = true;
        public bool ShowSpeedZoneChartBand { get { return showSpeedZoneChartBand; } set { showSpeedZoneChartBand = value; } }

        private bool showClimbZoneChartBand = true;
        public bool ShowClimbZoneChartBand { get { return showClimbZoneChartBand; } set { showClimbZoneChartBand = value; } }

        private bool showHeartRateZoneChartBand = true;
        public bool ShowHeartRateZoneChartBand { get { return showHeartRateZoneChartBand; } set { showHeartRateZoneChartBand = value; } }

        private bool showCadenceZoneChartBand = true;
        public bool ShowCadenceZoneChartBand { get { return showCadenceZoneChartBand; } set { showCadenceZoneChartBand = value; } }

        private bool showPowerZoneChartBand = true;
        public bool ShowPowerZoneChartBand { get { return showPowerZoneChartBand; } set { showPowerZoneChartBand = value; } }

        /// <summary>
        /// Names used in the options XML. ReadOptions queries the child elements with literal
        /// "ns:"-prefixed strings rather than these constants, so renaming an element here also
        /// means changing that query. Otherwise values written by WriteOptions are not read back.
        /// </summary>
        class xmlTags
        {
            public const string showChartTools = "showChartTools";
            public const string showLapMarkersOnChart = "showLapMarkersOnChart";
            public const string showSpeedZoneChartBand = "showSpeedZoneChartBand";
            public const string showClimbZoneChartBand = "showClimbZoneChartBand";
            public const string showHeartRateZoneChartBand = "showHeartRateZoneChartBand";
            public const string showCadenceZoneChartBand = "showCadenceZoneChartBand";
            public const string showPowerZoneChartBand = "showPowerZoneChartBand";
            public const string name = "name";
            public const string version = "version";

            public const string DailyView = "DailyView";
            public const string ReportsView = "ReportsView";
            public const string ActivitySplitsPage = "ActivitySplitsPage";
            public const string ActivitySpeedPage = "ActivitySpeedPage";
            public const string ActivityElevationPage = "ActivityElevationPage";
            public const string ActivityWorkoutPage = "ActivityWorkoutPage";
            public const string ActivityCadencePage = "ActivityCadencePage";
            public const string ActivityPowerPage = "ActivityPowerPage";
            public const string ActivityReports = "ActivityReports";
            public const string Report = "Report";
        }
        #endregion

        #region User interface customization

        /// <summary>
        /// Both tables are filled only in the constructor. The StandardSplitsChartProviders and
        /// StandardDetailChartProviders properties copy the values into a new List on each read, so
        /// a caller changing that list does not change these tables.
        /// </summary>
        private IDictionary<string, IActivitySplitsChartDataProvider> standardSplitsCharts = new Dictionary<string, IActivitySplitsChartDataProvider>();
        private IDictionary<string, IActivityDetailsChartDataProvider> standardDetailCharts = new Dictionary<string, IActivityDetailsChartDataProvider>();


        // splits

        public IActivitySplitsChartDataProvider DefaultSplitsChartProvider
        {
            get
            {
                // The indexer throws KeyNotFoundException for a missing key. "ZoneSpeed" is always
                // present because the constructor registers it before Instance returns.
                return standardSplitsCharts["ZoneSpeed"];
            }
        }

        // Note: ideally this class would be a central place for plugins to register chart data providers (and thus not have
        // to do all this explicit declaration of providers).  However, that doesn't work because plugins have all Activities 
        // assemblies as static references.  They would all have to add chart companion plugins to distinct assemblies. 
        // You could discover modules via API that used assembly guid for discovery, and then we could all go into the same
        // assembly, but that still doesn't solve the problem that the interfaces don't exist in an assembly shared by
        // this Activities assembly and the ActivitySplitsChartDataProviders assembly.
        //
        // Alternatively the chart module could store all plugin companion discovery and provide an API at run time, but
        // that would introduce dependencies on the chart code instead of the other way around.         
        public IList<IActivitySplitsChartDataProvider> StandardSplitsChartProviders { get { return new List<IActivitySplitsChartDataProvider>(standardSplitsCharts.Values); } }
        /// <summary>
        /// ContainsKey guards the indexer, so an unregistered name returns null instead of
        /// throwing. A null name still throws ArgumentNullException from the dictionary.
        /// </summary>
        public IActivitySplitsChartDataProvider StandardSplitsChartProviderForName(string name)
        {
            if (standardSplitsCharts.ContainsKey(name))
            {
                return standardSplitsCharts[name];
            }
            return null;
        }

        // chart provider stuff

        public IList<IActivityDetailsChartDataProvider> StandardDetailChartProviders { get { return new List<IActivityDetailsChartDataProvider>(standardDetailCharts.Values); } }

        /// <summary>
        /// This and DefaultSpeedPageChartProvider both read "SpeedTime", so they return the same
        /// provider object.
        /// </summary>
        public IActivityDetailsChartDataProvider DefaultDetailChartProvider
        {
            get
            {
                return standardDetailCharts["SpeedTime"];
            }
        }

        public IActivityDetailsChartDataProvider DefaultSpeedPageChartProvider
        {
            get
            {
                return standardDetailCharts["SpeedTime"];
            }
        }

        /// <summary>
        /// The page defaults below are all time-based providers. Each key is registered in the
        /// constructor, so these indexers do not throw.
        /// </summary>
        public IActivityDetailsChartDataProvider DefaultElevationPageChartProvider
        {
            get
            {
                return standardDetailCharts["ElevationTime"];
            }
        }

        public IActivityDetailsChartDataProvider DefaultHeartRatePageChartProvider
        {
            get
            {
                return standardDetailCharts["HeartRateTime"];
            }
        }

        public IActivityDetailsChartDataProvider DefaultCadencePageChartProvider
        {
            get
            {
                return standardDetailCharts["CadenceTime"];
            }
        }

        public IActivityDetailsChartDataProvider DefaultPowerPageChartProvider
        {
            get
            {
                return standardDetailCharts["PowerTime"];
            }
        }

        /// <summary>
        /// Works like StandardSplitsChartProviderForName: null for an unregistered name, an
        /// exception for a null name.
        /// </summary>
        public IActivityDetailsChartDataProvider StandardDetailChartProviderForName(string name)
        {
            if (standardDetailCharts.ContainsKey(name))
            {
                return standardDetailCharts[name];
            }
            return null;
        }

        /// <summary>
        /// Maps a bare measure name to its distance-based provider. For example, "Cadence" gives
        /// the "CadenceDistance" entry. Time-based and zone-based providers are never returned.
        /// Matching is case-sensitive, and any other name, including "CadenceTime", falls to the
        /// default and returns null.
        /// </summary>
        public IActivityDetailsChartDataProvider LookupStandardDetailChartSecondaryProviderByName(string name)
        {
            switch (name)
            {
                // distance
                case "Speed":
                    return standardDetailCharts["SpeedDistance"];
                case "Elevation":
                    return standardDetailCharts["ElevationDistance"];
                case "Grade":
                    return standardDetailCharts["GradeDistance"];
                case "HeartRate":
                    return standardDetailCharts["HeartRateDistance"];
                case "HeartRatePercent":
                    return standardDetailCharts["HeartRatePercentDistance"];
                case "Cadence":
                    return standardDetailCharts["CadenceDistance"];
                case "Power":
                    return standardDetailCharts["PowerDistance"];
                case "Temperature":
                    return standardDetailCharts["TemperatureDistance"];
                case "VerticalOscillation":
                    return standardDetailCharts["VerticalOscillationDistance"];
                case "GroundContactTime":
                    return standardDetailCharts["GroundContactTimeDistance"];
                // The input "PowerBalance" maps to the stored key "PoweBalanceDistance", spelled
                // as the constructor registers it.
                case "PowerBalance":
                    return standardDetailCharts["PoweBalanceDistance"];
                case "TotalHemoglobinConcentration":
                    return standardDetailCharts["TotalHemoglobinConcentrationDistance"];
                case "SaturatedHemoglobinPercent":
                    return standardDetailCharts["SaturatedHemoglobinPercentDistance"];
                   
                default:
                    return null;

            }
        }
        #endregion

        #region Plugin options file IO

        /// <summary>
        /// Each toggle is read with its current value as the default, so a missing attribute keeps
        /// that value. Every child element is optional, and an absent one leaves its preferences
        /// unchanged. nsmgr must define the "ns" prefix, or the XPath queries fail.
        /// </summary>
        public void ReadOptions(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement pluginNode)
        {
            showChartTools = XmlUtils.ReadAttrib(pluginNode, xmlTags.showChartTools, showChartTools);
            showLapMarkersOnChart = XmlUtils.ReadAttrib(pluginNode, xmlTags.showLapMarkersOnChart, showLapMarkersOnChart);
            showSpeedZoneChartBand = XmlUtils.ReadAttrib(pluginNode, xmlTags.showSpeedZoneChartBand, showSpeedZoneChartBand);
            showClimbZoneChartBand = XmlUtils.ReadAttrib(pluginNode, xmlTags.showClimbZoneChartBand, showClimbZoneChartBand);
            showHeartRateZoneChartBand = XmlUtils.ReadAttrib(pluginNode, xmlTags.showHeartRateZoneChartBand, showHeartRateZoneChartBand);
            showCadenceZoneChartBand = XmlUtils.ReadAttrib(pluginNode, xmlTags.showCadenceZoneChartBand, showCadenceZoneChartBand);
            showPowerZoneChartBand = XmlUtils.ReadAttrib(pluginNode, xmlTags.showPowerZoneChartBand, showPowerZoneChartBand);

            XmlNode dailyViewNode = pluginNode.SelectSingleNode("ns:DailyView", nsmgr);
            if (dailyViewNode != null)
            {
                // The page elements below are siblings of DailyView under pluginNode, not its
                // children. Each one feeds a sub-object of the same DailyActivityView preferences.
                Preferences.DailyActivityView.ReadXml(xmlDoc, nsmgr, (XmlElement)dailyViewNode);
            }

            XmlNode splitsNode = pluginNode.SelectSingleNode("ns:ActivitySplitsPage", nsmgr);
            if (splitsNode != null)
            {
                Preferences.DailyActivityView.SplitsPage.ReadXml(xmlDoc, nsmgr, (XmlElement)splitsNode);
            }

            XmlNode speedNode = pluginNode.SelectSingleNode("ns:ActivitySpeedPage", nsmgr);
            if (speedNode != null)
            {
                Preferences.DailyActivityView.SpeedPage.ReadXml(xmlDoc, nsmgr, (XmlElement)speedNode);
            }

            XmlNode elevationNode = pluginNode.SelectSingleNode("ns:ActivityElevationPage", nsmgr);
            if (elevationNode != null)
            {
                Preferences.DailyActivityView.ElevationPage.ReadXml(xmlDoc, nsmgr, (XmlElement)elevationNode);
            }


            XmlNode workoutNode = pluginNode.SelectSingleNode("ns:ActivityWorkoutPage", nsmgr);
            if (workoutNode != null)
            {
                Preferences.DailyActivityView.WorkoutPage.ReadXml(xmlDoc, nsmgr, (XmlElement)workoutNode);
            }

            XmlNode cadenceNode = pluginNode.SelectSingleNode("ns:ActivityCadencePage", nsmgr);
            if (cadenceNode != null)
            {
                Preferences.DailyActivityView.CadencePage.ReadXml(xmlDoc, nsmgr, (XmlElement)cadenceNode);
            }

            XmlNode powerNode = pluginNode.SelectSingleNode("ns:ActivityPowerPage", nsmgr);
            if (powerNode != null)
            {
                Preferences.DailyActivityView.PowerPage.ReadXml(xmlDoc, nsmgr, (XmlElement)powerNode);
            }

            // The version attribute chooses the reader. A missing attribute counts as "21", and a
            // value other than "21" or "30" matches no case, so report preferences stay as they
            // were.
            XmlNode reportsNode30 = pluginNode.SelectSingleNode("ns:ReportsView", nsmgr);
            if (reportsNode30 != null)
            {
                string version = XmlUtils.ReadAttrib((XmlElement)reportsNode30, xmlTags.version, ReportsPrefs21);
                switch (version)
                {
                    case ReportsPrefs21:
                        // The version-21 reader receives pluginNode rather than the ReportsView
                        // element.
                        ReadReportsPrefs21(xmlDoc, nsmgr, pluginNode);
                        break;

                    case ReportsPrefs30:
                        Preferences.ReportsView.ReadXml(xmlDoc, nsmgr, (XmlElement)reportsNode30);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads nothing, so a ReportsView element marked version "21" leaves the report
        /// preferences at their current values.
        /// </summary>
        private static void ReadReportsPrefs21(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement pluginNode)
        {
            // use default settings...
        }

        /// <summary>
        /// Writes the seven toggles as attributes on pluginNode, then appends eight child elements
        /// in a fixed order. Each element is created, filled by its preferences object and then
        /// appended. No existing children are removed, so each call adds a new set.
        /// </summary>
        public void WriteOptions(XmlDocument xmlDoc, XmlElement pluginNode)
        {
            // XmlConvert.ToString on a bool writes the lowercase XML Schema form, "true" or
            // "false".
            pluginNode.SetAttribute(xmlTags.showChartTools, XmlConvert.ToString(showChartTools));
            pluginNode.SetAttribute(xmlTags.showLapMarkersOnChart, XmlConvert.ToString(showLapMarkersOnChart));
            pluginNode.SetAttribute(xmlTags.showSpeedZoneChartBand, XmlConvert.ToString(showSpeedZoneChartBand));
            pluginNode.SetAttribute(xmlTags.showClimbZoneChartBand, XmlConvert.ToString(showClimbZoneChartBand));
            pluginNode.SetAttribute(xmlTags.showHeartRateZoneChartBand, XmlConvert.ToString(showHeartRateZoneChartBand));
            pluginNode.SetAttribute(xmlTags.showCadenceZoneChartBand, XmlConvert.ToString(showCadenceZoneChartBand));
            pluginNode.SetAttribute(xmlTags.showPowerZoneChartBand, XmlConvert.ToString(showPowerZoneChartBand));

            XmlElement dailyViewNode = xmlDoc.CreateElement(xmlTags.DailyView);
            Preferences.DailyActivityView.WriteXml(xmlDoc, dailyViewNode);
            pluginNode.AppendChild(dailyViewNode);

            XmlElement splitsNode = xmlDoc.CreateElement(xmlTags.ActivitySplitsPage);
            Preferences.DailyActivityView.SplitsPage.WriteXml(xmlDoc, splitsNode);
            pluginNode.AppendChild(splitsNode);

            XmlElement speedNode = xmlDoc.CreateElement(xmlTags.ActivitySpeedPage);
            Preferences.DailyActivityView.SpeedPage.WriteXml(xmlDoc, speedNode);
            pluginNode.AppendChild(speedNode);

            XmlElement elevationNode = xmlDoc.CreateElement(xmlTags.ActivityElevationPage);
            Preferences.DailyActivityView.ElevationPage.WriteXml(xmlDoc, elevationNode);
            pluginNode.AppendChild(elevationNode);

            XmlElement workoutNode = xmlDoc.CreateElement(xmlTags.ActivityWorkoutPage);
            Preferences.DailyActivityView.WorkoutPage.WriteXml(xmlDoc, workoutNode);
            pluginNode.AppendChild(workoutNode);

            XmlElement cadenceNode = xmlDoc.CreateElement(xmlTags.ActivityCadencePage);
            Preferences.DailyActivityView.CadencePage.WriteXml(xmlDoc, cadenceNode);
            pluginNode.AppendChild(cadenceNode);

            XmlElement powerNode = xmlDoc.CreateElement(xmlTags.ActivityPowerPage);
            Preferences.DailyActivityView.PowerPage.WriteXml(xmlDoc, powerNode);
            pluginNode.AppendChild(powerNode);

            XmlElement reportsNode = xmlDoc.CreateElement(xmlTags.ReportsView);
            // Always "30", so when this element is read back, ReadOptions takes the
            // Preferences.ReportsView.ReadXml branch.
            reportsNode.SetAttribute(xmlTags.version, ReportsPrefs30);
            Preferences.ReportsView.WriteXml(xmlDoc, reportsNode);
            pluginNode.AppendChild(reportsNode);
        }

        #endregion
    }
}
