/*
 * Holds the application-wide preferences and persists them as one XML document. The constructor
 * fills defaults, creates the subsection objects with a reference back to this instance, and
 * switches to imperial units when the UI culture is en-US. Load tries the user data folder file,
 * then a file in the install folder, then the 2.0-era path, and ReadXml lays whatever each section
 * of the first existing file holds over those defaults. Save rebuilds the whole document through
 * WriteXml into the user data folder. Setters for culture, units, theme and weather raise
 * PropertyChanged with names from PropertyName, and setting the UI culture also rewrites the
 * current thread's cultures.
 */
using System;
using System.IO;
using System.Drawing;
using System.Resources;
using System.Collections;
using System.Threading;
using System.Globalization;
using System.Windows.Forms;

using System.Xml;
using System.ComponentModel;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.Data.Settings
{
    /// <summary>
    /// Implements ISystemPreferences with private fields plus subsection objects. ReadXml and
    /// WriteXml must stay in step, because every attribute or element name one writes is looked up
    /// by the other through xmlTags.
    /// </summary>
    internal class SystemPreferences : ISystemPreferences, INotifyPropertyChanged
    {
        /// <summary>
        /// Written as the version attribute of the root element on every save. ReadXml never reads
        /// it back, so it does not decide how a file is parsed.
        /// </summary>
        private const string xmlVersionNumber = "3.0";

        // Main preferences
        private DateTime lastUpdateCheck = DateTime.MinValue;

        // Import preferences
        ImportPreferences importPreferences = null;

        // Appearance preferences
        private IList<ITheme> themes = new List<ITheme>();
        /// <summary>
        /// The constructor sets this to the first theme, and ReadXml may choose another from the
        /// saved visualTheme reference id. WriteXml reads its ReferenceId, so it must be set before
        /// saving.
        /// </summary>
        private ITheme visualTheme;

        // Regional preferences
        private CultureInfo uiCulture;
        private DayOfWeek startOfWeek = DayOfWeek.Monday; // Monday
        private Length.Units distanceUnits = Length.Units.Kilometer;
        private Length.Units elevationUnits = Length.Units.Meter;
        private Weight.Units weightUnits = Weight.Units.Kilogram;
        private Temperature.Units temperatureUnits = Temperature.Units.Celsius;
        /// <summary>
        /// The constructor leaves this at the enum's default value; only ReadXml or the property
        /// setter changes it.
        /// </summary>
        private GPSLocation.Units gpsLocationUnits;

        /// <summary>
        /// Not set by the constructor. ReadXml takes it from the file or, when the attribute is
        /// absent, from DefaultEnergyUnits, which depends on the current UI culture.
        /// </summary>
        private Energy.Units energyUnits;

        // Weather preferences
        private string weatherProviderId = "6080c4da-fa66-4683-a2d3-62e1a7228ebe";
        /// <summary>
        /// Stays empty until a Weather element is read. GetAttribute returns an empty string for a
        /// missing attribute, so these fields hold empty strings rather than null after a read.
        /// </summary>
        private string weatherLocation = "";
        private string weatherConfiguration = "";

        // Route preferences
        private RouteSettings routeSettings = null;

        // Logbook preferences
        private IList<string> logbookMru = new List<string>();

        // Data File preferences
        private DataFileSettings dataFileSettings = null;

        // Internet preferences
        private InternetSettings internetSettings = null;

        // Import preferences
        private ImportSettings importSettings = null;

        // Analysis preferences
        private IAnalysisSettings analysisSettings = null;

        // Devices preferences
        IList<IConfiguredDevice> fitnessDevices = new List<IConfiguredDevice>();

        // Plugins preferences
        public class PluginOptionsInfo
        {
            /// <summary>
            /// Stored by name in the loadState attribute. WriteXml skips Deactivated entries, so
            /// that state is never written back to the file.
            /// </summary>
            public enum PluginLoadState { Installed, Uninstalled, Disabled, Deactivated }

            public PluginLoadState LoadState = PluginLoadState.Installed;
            /// <summary>
            /// Guid.Empty marks an entry that WriteXml will not save. ReadXml fills this through
            /// XmlConvert.ToGuid, which throws on a malformed id, and that entry is then dropped.
            /// </summary>
            public Guid Id = System.Guid.Empty;
            public String Name;
            public String Version;
            public String AssemblyName;
        }
        /// <summary>
        /// Rebuilt from PluginOptions/Plugin elements on each ReadXml. The PluginOptions property
        /// hands out this same list, so callers edit it in place.
        /// </summary>
        IList<PluginOptionsInfo> pluginOptions = new List<PluginOptionsInfo>();

        // Main window preferences
        private Rectangle mainWindowBounds = new Rectangle(0, 0, 600, 800);
        /// <summary>
        /// Together with the bounds above (x 0, y 0, width 600, height 800), these are the values
        /// kept when no MainWindow element is read. Neither property raises PropertyChanged when
        /// set.
        /// </summary>
        private bool mainWindowMaximized = true;

        // Construction

        public SystemPreferences(ApplicationConfiguration configuration)
        {
            // Regional Settings
            SetUICulture(null);

            // Themes
            foreach (UI.Theme t in UI.Theme.DefaultThemes)
                themes.Add(t);
            // UI.Theme.DefaultThemes may be empty, so a built-in DefaultTheme is added to make
            // sure themes[0] exists for the next line.
            if (themes.Count == 0)
                themes.Add(new DefaultTheme());
            visualTheme = themes[0];

            // Subsections
            importPreferences = new ImportPreferences(configuration, this);
            // Each subsection object is created with a reference to this instance.
            // importPreferences and the subsections must exist before ReadXml runs, because
            // ReadXml and CheckBrytonFolder write into them without null checks.
            routeSettings = new RouteSettings(this);
            dataFileSettings = new DataFileSettings(this);
            internetSettings = new InternetSettings(this);
            importSettings = new ImportSettings(this);
            analysisSettings = new AnalysisSettings(this);

            // Defaults per country
            if (Thread.CurrentThread.CurrentUICulture.Name == "en-US")
            {
                // The culture check runs after SetUICulture(null) has set the thread UI culture to
                // the installed UI culture, so these defaults follow the installed language. For
                // example, en-US gives Mile, Feet, Pound and Fahrenheit, while en-GB keeps the
                // metric defaults from the fields.
                distanceUnits = Length.Units.Mile;
                elevationUnits = Length.Units.Feet;
                weightUnits = Weight.Units.Pound;
                temperatureUnits = Temperature.Units.Fahrenheit;
            }
        }

        public ImportPreferences ImportPreferences
        {
            get { return importPreferences; }
        }

        // Main preferences
        public DateTime LastUpdateCheck
        {
            // No change notification. WriteXml saves the value as UTC, and it stays
            // DateTime.MinValue until it is set or read from a file.
            get { return lastUpdateCheck; }
            set { lastUpdateCheck = value; }
        }

        public ITheme VisualTheme
        {
            get { return visualTheme; }
            // Raises PropertyChanged on every assignment, even when the same theme is assigned
            // again, unlike the unit setters below.
            set { visualTheme = value; NotifyPropertyChanged(PropertyName.VisualTheme); }
        }

        public CultureInfo UICulture
        {
            get { return uiCulture; }
            set
            {
                // Only a different value goes through SetUICulture, which stores it, rewrites the
                // current thread's UI and formatting cultures, and then notifies. Null means
                // following the installed UI culture.
                if (uiCulture != value)
                    SetUICulture(value);
            }
        }

        public DayOfWeek StartOfWeek
        {
            get { return startOfWeek; }
            set
            {
                // The week and unit setters raise PropertyChanged only when the value actually
                // changes, so assigning the current value is silent.
                if (startOfWeek != value)
                {
                    startOfWeek = value;
                    NotifyPropertyChanged(PropertyName.StartOfWeek);
                }
            }
        }

        public Length.Units DistanceUnits
        {
            get { return distanceUnits; }
            set
            {
                if (distanceUnits != value)
                {
                    distanceUnits = value;
                    NotifyPropertyChanged(PropertyName.DistanceUnits);
                }
            }
        }

        public Length.Units ElevationUnits
        {
            get { return elevationUnits; }
            set
            {
                if (elevationUnits != value)
                {
                    elevationUnits = value;
                    NotifyPropertyChanged(PropertyName.ElevationUnits);
                }
            }
        }

        public Weight.Units WeightUnits
        {
            get { return weightUnits; }
            set
            {
                if (weightUnits != value)
                {
                    weightUnits = value;
                    NotifyPropertyChanged(PropertyName.WeightUnits);
                }
            }
        }

        public Energy.Units EnergyUnits
        {
            get { return energyUnits; }
            set
            {
                if (energyUnits != value)
                {
                    energyUnits = value;
                    NotifyPropertyChanged(PropertyName.EnergyUnits);
                }
            }
        }

        public Temperature.Units TemperatureUnits
        {
            get { return temperatureUnits; }
            set
            {
                if (temperatureUnits != value)
                {
                    temperatureUnits = value;
                    NotifyPropertyChanged(PropertyName.TemperatureUnits);
                }
            }
        }

        public GPSLocation.Units GPSLocationUnits
        {
            get { return gpsLocationUnits; }
            set
            {
                if (gpsLocationUnits != value)
                {
                    gpsLocationUnits = value;
                    NotifyPropertyChanged(PropertyName.GPSLocationUnits);
                }
            }
        }

        public string WeatherProviderId
        {
            get { return weatherProviderId; }
            // The three weather setters store the value and notify on every assignment, without
            // comparing it to the old value.
            set { weatherProviderId = value; NotifyPropertyChanged(PropertyName.WeatherProviderId); }
        }

        public string WeatherLocation
        {
            get { return weatherLocation; }
            set { weatherLocation = value; NotifyPropertyChanged(PropertyName.WeatherLocation); }
        }

        public string WeatherConfiguration
        {
            get { return weatherConfiguration; }
            set { weatherConfiguration = value; NotifyPropertyChanged(PropertyName.WeatherConfiguration); }
        }

        // Subsections

        public RouteSettings RouteSettings
        {
            get { return routeSettings; }
        }

        /// <summary>
        /// Explicit interface implementation that returns the same RouteSettings object typed as
        /// IRouteSettings, so callers through ISystemPreferences see only the interface.
        /// </summary>
        IRouteSettings ISystemPreferences.RouteSettings
        {
            get { return routeSettings; }
        }

        public DataFileSettings DataFileSettings
        {
            get { return dataFileSettings; }
        }

        public IInternetSettings InternetSettings
        {
            get { return internetSettings; }
        }

        public IImportSettings ImportSettings
        {
            get { return importSettings; }
        }

        public IAnalysisSettings AnalysisSettings
        {
            get { return analysisSettings; }
        }

        /// <summary>
        /// Returns the live list. ReadXml clears and refills this same instance, and
        /// Upgrade20Preferences removes entries from it, so callers holding the reference see those
        /// changes.
        /// </summary>
        public IList<IConfiguredDevice> FitnessDevices
        {
            get { return fitnessDevices; }
        }

        public IList<PluginOptionsInfo> PluginOptions
        {
            get { return pluginOptions; }
        }

        /// <summary>
        /// List of logbook file names with the most recent first. AddFilenameToLogbookMru keeps
        /// that order, and WriteXml saves entries in the same order.
        /// </summary>
        public IList<string> LogbookMru
        {
            get { return logbookMru; }
        }

        // Main window properties
        public Rectangle MainWindowBounds
        {
            get { return mainWindowBounds; }
            // The main window size and maximized state are plain stores without notification, read
            // and written only through the MainWindow element.
            set { mainWindowBounds = value; }
        }

        public bool MainWindowMaximized
        {
            get { return mainWindowMaximized; }
            set { mainWindowMaximized = value; }
        }

        public IList<ITheme> Themes
        {
            // Live list of themes. ReadXml replaces its contents, and WriteXml saves only the
            // entries that are UI.Theme instances.
            get { return themes; }
        }

        /// <summary>
        /// Moves or adds filename to the front of the list. Removing it first prevents duplicates,
        /// and List.Remove compares strings exactly, so paths that differ only by case count as
        /// separate entries. The trim runs before the insert: a list of 12 names drops to 10 and
        /// then grows to 11, so the list holds at most eleven entries after any call.
        /// </summary>
        public void AddFilenameToLogbookMru(string filename)
        {
            logbookMru.Remove(filename);
            while (logbookMru.Count > 10)
                logbookMru.RemoveAt(logbookMru.Count - 1);
            logbookMru.Insert(0, filename);
        }

        /// <summary>
        /// File name shared by the user data folder lookup, the install folder lookup and Save.
        /// </summary>
        private static string DefaultFilename = "Preferences.System.xml";

        /// <summary>
        /// Returns true when a preferences file was found and read. Each candidate Load call
        /// returns false only when its file does not exist, so the first existing file wins. An
        /// exception from any attempt ends the search, is logged, and returns false, leaving the
        /// defaults or whatever had already been applied.
        /// </summary>
        public bool Load(IApplication application)
        {
            try
            {
                // Try loading 3.0 preferences.
                string filename = GetPath();
                if (Load(application, filename))
                    return true;
                // Default
                filename = Path.Combine(RegistryHelper.InstallFolder, DefaultFilename);
                // A file of the same name in the install folder serves as a default set when the
                // user data folder has none.
                if (Load(application, filename))
                    return true;
                // Try for 2.0 preferences.
                filename = Get20Path();
                // The 2.0 file is read with the same ReadXml; only this path then runs
                // Upgrade20Preferences.
                if (Load20Preferences(application, filename))
                    return true;
            }
            catch (Exception exc)
            {
                Logger.GetLogger(typeof(SystemPreferences)).Error("Could not read Preferences.System.xml file, a new one will be created.", exc);
            }

            return false;
        }

        /// <summary>
        /// Always writes to the user data folder path from GetPath, never to the install-folder or
        /// 2.0 location that Load may have read. The first save after reading an older file
        /// therefore creates the 3.0 file.
        /// </summary>
        public void Save()
        {
            string filename = GetPath();

            // Create directory if necessary
            Directory.CreateDirectory(Path.GetDirectoryName(filename));

            // Save the file
            XmlDocument xmlDoc = new XmlDocument();

            XmlDeclaration xmldecl;
            xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            // DocumentElement is still null here, so InsertBefore places the declaration as the
            // first node of the empty document, ahead of the root appended below.
            xmlDoc.InsertBefore(xmldecl, xmlDoc.DocumentElement);

            XmlElement xmlSystemPreferences = xmlDoc.CreateElement(xmlTags.rootElement);
            // The root is filled before it is attached; WriteXml only needs xmlDoc to create the
            // new elements.
            WriteXml(xmlDoc, xmlSystemPreferences);
            xmlDoc.AppendChild(xmlSystemPreferences);
            // Overwrites any existing file. Save has no catch, so an exception here, for example
            // from a folder that cannot be written, reaches the caller.
            xmlDoc.Save(filename);
        }
        internal static string GetPath()
        {
            // Requires Application.Instance and its Configuration to be set up before the call.
            return Path.Combine(Application.Instance.Configuration.UserDataFolder, DefaultFilename);
        }

        /// <summary>
        /// Builds
        /// &lt;LocalApplicationData&gt;\DravoVanSoftware\SportTracks\2.0\Preferences.System.xml.
        /// </summary>
        private static string Get20Path()
        {
            // Old filename assumes the default user folder (ApplicationData)
            string filename = Path.Combine(@"DravoVanSoftware", Path.Combine(@"SportTracks", @"2.0"));
            // Unlike GetPath, this ignores the configured user data folder and uses the current
            // Windows user's local application data folder.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            return Path.Combine(Path.Combine(path, filename), "Preferences.System.xml");
        }

        /// <summary>
        /// Stores value, which may be null to mean following the installed UI culture, and applies
        /// it to the current thread only; other threads keep their cultures. The formatting culture
        /// is cloned because the thread's CurrentCulture can be read-only, and writing to its
        /// DateTimeFormat would then throw. PropertyChanged for UICulture is raised on every call,
        /// including the constructor's call with null.
        /// </summary>
        private void SetUICulture(System.Globalization.CultureInfo value)
        {
            uiCulture = value;

            // Set the thread's culture.
            CultureInfo cultureInfo = uiCulture;
            if (cultureInfo == null)
                cultureInfo = System.Globalization.CultureInfo.InstalledUICulture;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;

            // Set the misc. culture settings to match.
            CultureInfo threadCulture = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
            // Only day and month names and the short time pattern change. Number, currency and
            // date-order formats still come from the thread's existing culture.
            SetThreadCultureInfo(threadCulture, cultureInfo);
            Thread.CurrentThread.CurrentCulture = threadCulture;

            NotifyPropertyChanged(PropertyName.UICulture);
        }

        /// <summary>
        /// Returns false only when the file is missing. Otherwise it returns ReadXml's result,
        /// which is true, while malformed XML throws from xmlDoc.Load into the public Load's catch.
        /// </summary>
        private bool Load(IApplication application, string filename)
        {
            if (!File.Exists(filename))
                return false;

            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, DTDs and external entities referenced by the file are not fetched
            // during parsing.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(filename);

            XmlElement node = xmlDoc.DocumentElement;

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
            // WriteXml puts this URN on the root as the xmlns value. XPath has no default
            // namespace, so every query in ReadXml uses the ns prefix bound here to that same URN.
            nsmgr.AddNamespace("ns", "urn:uuid:D0EB2ED5-49B6-44e3-B13C-CF15BE7DD7DD");

            return ReadXml(application, xmlDoc, nsmgr, node);
        }

        private bool Load20Preferences(IApplication application, string filename)
        {
            // The upgrade runs only when the 2.0 file existed and was read.
            bool rc = Load(application, filename);
            if (rc)
                Upgrade20Preferences();
            return rc;
        }

        /// <summary>
        /// Adjusts settings read from a 2.0 file. It sets the daily activity list grouping to day
        /// and drops configured devices whose ids do not match any device DataImporterManager
        /// currently lists.
        /// </summary>
        private void Upgrade20Preferences()
        {
            // Group by day by default
            ActivitiesPlugin.Instance.Preferences.DailyActivityView.List.GroupBy = GroupedActivities.GroupBy.Day.ToString();

            // Remove unknown configured devices
            IList<Guid> ids = new List<Guid>();
            // Ids are collected from each fitness device DataImporterManager lists, reading each
            // Id through the IDataImporter interface.
            foreach (IFitnessDevice dev in DataImporterManager.Instance.FitnessDevices)
                ids.Add(((IDataImporter)dev).Id);
            // Removals are gathered first and applied after the loop, because removing from
            // fitnessDevices while enumerating it would break the enumeration.
            IList<IConfiguredDevice> remList = new List<IConfiguredDevice>();
            foreach (IConfiguredDevice dev in fitnessDevices)
                if (!ids.Contains(dev.Id)) remList.Add(dev);
            foreach (IConfiguredDevice dev in remList)
                fitnessDevices.Remove(dev);
        }

        /// <summary>
        /// Writes into threadCulture's DateTimeFormat, so threadCulture must be writable;
        /// SetUICulture passes a clone. Example: LongTimePattern "h:mm:ss tt" gives the short
        /// pattern "h:mm tt", and "HH:mm:ss" gives "HH:mm". The second Replace covers patterns that
        /// use a single s.
        /// </summary>
        private static void SetThreadCultureInfo(CultureInfo threadCulture, CultureInfo uiCulture)
        {
            // Short times without seconds; day and month names from the UI culture.
            DateTimeFormatInfo dateTimeFormat = threadCulture.DateTimeFormat;
            dateTimeFormat.ShortTimePattern = dateTimeFormat.LongTimePattern.Replace(":ss", "").Replace(":s", "");
            // Neutral cultures such as "fr" have no full date format of their own.
            // CreateSpecificCulture turns the name into a specific culture such as "fr-FR", whose
            // DateTimeFormat names can be copied.
            if (uiCulture.IsNeutralCulture)
                uiCulture = CultureInfo.CreateSpecificCulture(uiCulture.Name);
            uiCulture = CultureInfo.CreateSpecificCulture(uiCulture.Name);
            // Day and month names come from the UI culture so that dates read in the UI language.
            // For example, thread culture en-US with UI culture de gives German day and month
            // names with US date ordering.
            dateTimeFormat.AbbreviatedDayNames = uiCulture.DateTimeFormat.AbbreviatedDayNames;
            dateTimeFormat.AbbreviatedMonthNames = uiCulture.DateTimeFormat.AbbreviatedMonthNames;
            dateTimeFormat.DayNames = uiCulture.DateTimeFormat.DayNames;
            dateTimeFormat.MonthNames = uiCulture.DateTimeFormat.MonthNames;
            dateTimeFormat.ShortestDayNames = uiCulture.DateTimeFormat.ShortestDayNames;
        }

        /// <summary>
        /// Internal so that code elsewhere in this assembly can raise PropertyChanged for this
        /// object. The dotted constants in PropertyName, such as RouteSettings.RouteColor, name
        /// properties of the subsection objects. Does nothing when no handler is attached.
        /// </summary>
        internal void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raised synchronously inside the setter that made the change, on that setter's thread,
        /// with a name from PropertyName.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Applies a preferences element onto the current values. Each section sits in its own
        /// try/catch, so a malformed section is skipped and the others still load. The current
        /// field is passed as the fallback argument to the XmlUtils readers, so an absent attribute
        /// leaves its value as it was. Element lookups match only when the ns prefix in nsmgr is
        /// bound to the file's namespace.
        /// </summary>
        public bool ReadXml(IApplication application, XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
        {
            // Main preferences

            // lastUpdateCheck - remains the system default value if not specified
            lastUpdateCheck = XmlUtils.ReadAttrib(node, xmlTags.lastUpdateCheck, lastUpdateCheck);

            // Regional preferences

            // uiCulture
            string s = node.GetAttribute(xmlTags.uiCulture);
            // An unknown culture name makes the CultureInfo constructor throw, and the empty catch
            // keeps the culture unchanged. The culture is applied before the unit reads, so
            // DefaultEnergyUnits below sees the stored UI culture.
            if (s.Length > 0)
                try { SetUICulture(new CultureInfo(s)); }
                catch { }

            // startOfWeek
            startOfWeek = XmlUtils.ReadEnumAttrib(node, xmlTags.startOfWeek, startOfWeek);

            // distanceUnits
            distanceUnits = XmlUtils.ReadEnumAttrib(node, xmlTags.distanceUnits, distanceUnits);

            // elevationUnits
            elevationUnits = XmlUtils.ReadEnumAttrib(node, xmlTags.elevationUnits, elevationUnits);

            // weightUnits
            weightUnits = XmlUtils.ReadEnumAttrib(node, xmlTags.weightUnits, weightUnits);

            // energyUnits
            energyUnits = XmlUtils.ReadEnumAttrib(node, xmlTags.energyUnits, DefaultEnergyUnits());

            // temperatureUnits
            temperatureUnits = XmlUtils.ReadEnumAttrib(node, xmlTags.temperatureUnits, temperatureUnits);

            // gpsUnits
            gpsLocationUnits = XmlUtils.ReadEnumAttrib(node, xmlTags.gpsLocationUnits, gpsLocationUnits);

            // Weather preferences
            try
            {
                XmlElement xmlWeather = (XmlElement)node.SelectSingleNode("ns:Weather", nsmgr);
                // When a Weather element exists, all three values are replaced. A missing
                // attribute yields an empty string, including for the provider id, rather than
                // keeping the field's default.
                if (xmlWeather != null)
                {
                    weatherProviderId = xmlWeather.GetAttribute(xmlTags.providerId);
                    weatherLocation = xmlWeather.GetAttribute(xmlTags.location);
                    weatherConfiguration = xmlWeather.GetAttribute(xmlTags.configuration);
                }
            }
            catch { }

            // Route preferences
            try
            {
                XmlElement xmlRouteSettings = (XmlElement)node.SelectSingleNode("ns:RouteSettings", nsmgr);
                if (xmlRouteSettings != null)
                {
                    // The four colors are child elements read with the current color as the
                    // fallback. Widths, sizes, shapes and flags are attributes of RouteSettings
                    // itself.
                    routeSettings.RouteColor = XmlUtils.ReadColorAttributes(xmlRouteSettings.SelectSingleNode("ns:RouteColor", nsmgr), routeSettings.RouteColor);
                    routeSettings.RouteSelectedColor = XmlUtils.ReadColorAttributes(xmlRouteSettings.SelectSingleNode("ns:RouteSelectedColor", nsmgr), routeSettings.RouteSelectedColor);
                    routeSettings.RouteWidth = XmlUtils.ReadAttrib(xmlRouteSettings, xmlTags.routeWidth, routeSettings.RouteWidth);
                    routeSettings.ShowRouteArrows = XmlUtils.ReadAttrib(xmlRouteSettings, xmlTags.showRouteArrows, routeSettings.ShowRouteArrows);
                    routeSettings.MarkerShape = XmlUtils.ReadEnumAttrib(xmlRouteSettings, xmlTags.markerShape, routeSettings.MarkerShape);
                    routeSettings.MarkerSize = XmlUtils.ReadAttrib(xmlRouteSettings, xmlTags.markerSize, routeSettings.MarkerSize);
                    routeSettings.MarkerColor = XmlUtils.ReadColorAttributes(xmlRouteSettings.SelectSingleNode("ns:MarkerColor", nsmgr), routeSettings.MarkerColor);
                    routeSettings.ShowGPSPoints = XmlUtils.ReadAttrib(xmlRouteSettings, xmlTags.showGPSPoints, routeSettings.ShowGPSPoints);
                    routeSettings.ShowStoppedMarkers = XmlUtils.ReadAttrib(xmlRouteSettings, xmlTags.showStoppedMarkers, routeSettings.ShowStoppedMarkers);
                    string sMarkerDetails = xmlRouteSettings.GetAttribute(xmlTags.markerDetails);
                    // Detail lists are stored joined with commas, so "A,B" becomes the two entries
                    // A and B. An empty or missing attribute leaves the current list unchanged.
                    if (sMarkerDetails != null && sMarkerDetails.Length > 0)
                        routeSettings.MarkerDetails = sMarkerDetails.Split(',');
                    string sLapMarkerDetails = xmlRouteSettings.GetAttribute(xmlTags.lapMarkerDetails);
                    if (sLapMarkerDetails != null && sLapMarkerDetails.Length > 0)
                        routeSettings.LapMarkerDetails = sLapMarkerDetails.Split(',');
                    routeSettings.ShowLatLonLines = XmlUtils.ReadAttrib(xmlRouteSettings, xmlTags.showLatLonLines, routeSettings.ShowLatLonLines);
                    routeSettings.LatLonLineColor = XmlUtils.ReadColorAttributes(xmlRouteSettings.SelectSingleNode("ns:LatLonLineColor", nsmgr), routeSettings.LatLonLineColor);
                    routeSettings.LatLonLineWidth = XmlUtils.ReadAttrib(xmlRouteSettings, xmlTags.latLonLineWidth, routeSettings.LatLonLineWidth);
                }
            }
            catch { }

            // Data File preferences
            try
            {
                XmlElement xmlDataFileSettings = (XmlElement)node.SelectSingleNode("ns:DataFileSettings", nsmgr);
                if (xmlDataFileSettings != null)
                {
                    // Each data file value uses the current setting as its fallback, so an element
                    // with only some attributes changes only those settings.
                    dataFileSettings.PromptToSave = XmlUtils.ReadAttrib(xmlDataFileSettings, xmlTags.promptToSave, dataFileSettings.PromptToSave);
                    dataFileSettings.NumBackupCopies = XmlUtils.ReadAttrib(xmlDataFileSettings, xmlTags.numBackupCopies, dataFileSettings.NumBackupCopies);
                    dataFileSettings.DataFolder = XmlUtils.ReadAttrib(xmlDataFileSettings, xmlTags.dataFolder, dataFileSettings.DataFolder);
                    dataFileSettings.BackupFolder = XmlUtils.ReadAttrib(xmlDataFileSettings, xmlTags.backupFolder, dataFileSettings.BackupFolder);
                }
            }
            catch { }

            // Internet preferences
            try
            {
                XmlElement xmlInternetSettings = (XmlElement)node.SelectSingleNode("ns:InternetSettings", nsmgr);
                if (xmlInternetSettings != null)
                {
                    internetSettings.UseProxy = XmlUtils.ReadAttrib(xmlInternetSettings, xmlTags.useProxy, internetSettings.UseProxy);
                    internetSettings.ProxyHost = XmlUtils.ReadAttrib(xmlInternetSettings, xmlTags.proxyHost, internetSettings.ProxyHost);
                    internetSettings.ProxyPort = XmlUtils.ReadAttrib(xmlInternetSettings, xmlTags.proxyPort, internetSettings.ProxyPort);
                    internetSettings.ProxyUsername = XmlUtils.ReadAttrib(xmlInternetSettings, xmlTags.proxyUsername, internetSettings.ProxyUsername);
                    // The attribute holds the PasswordCrypto.Encrypt output that WriteXml writes.
                    // An empty value skips decryption, and a decryption failure leaves
                    // ProxyPassword unchanged.
                    string encryptedPass = XmlUtils.ReadAttrib(xmlInternetSettings, xmlTags.proxyPassword, internetSettings.ProxyPassword);
                    if (encryptedPass.Length > 0)
                        try { internetSettings.ProxyPassword = PasswordCrypto.Decrypt(encryptedPass); }
                        catch { }
                }
            }
            catch { }

            // Import preferences
            try
            {
                XmlElement xmlImportSettings = (XmlElement)node.SelectSingleNode("ns:ImportSettings", nsmgr);
                if (xmlImportSettings != null)
                {
                    // Uses GetAttribute directly, so a missing lastImportFolder sets the folder to
                    // an empty string instead of keeping the previous value.
                    importPreferences.LastImportFolder = xmlImportSettings.GetAttribute(xmlTags.lastImportFolder);
                    importPreferences.LastImportSourceType = XmlUtils.ReadEnumAttrib(xmlImportSettings, xmlTags.lastImportSourceType, importPreferences.LastImportSourceType);

                    int width = importPreferences.ImportWindowSize.Width;
                    int height = importPreferences.ImportWindowSize.Height;
                    // The window size has a minimum of 550 by 460; for example, a stored 400 by
                    // 700 becomes 550 by 700.
                    width = Math.Max(550, XmlUtils.ReadAttrib(xmlImportSettings, xmlTags.importWindowWidth, width));
                    height = Math.Max(460, XmlUtils.ReadAttrib(xmlImportSettings, xmlTags.importWindowHeight, height));
                    importPreferences.ImportWindowSize = new Size(width, height);

                    XmlNode xmlImportFileListOptions = xmlImportSettings.SelectSingleNode("ns:ImportFileListOptions", nsmgr);
                    // File list options are passed to the FileList object, which reads its own
                    // child element.
                    if (xmlImportFileListOptions != null)
                        importPreferences.FileList.ReadXml(xmlDoc, nsmgr, (XmlElement)xmlImportFileListOptions);
                    importSettings.PrefillLocation = XmlUtils.ReadAttrib(xmlImportSettings, xmlTags.prefillLocation, importSettings.PrefillLocation);
                    importSettings.PrefillCategory = XmlUtils.ReadAttrib(xmlImportSettings, xmlTags.prefillCategory, importSettings.PrefillCategory);
                    importSettings.SplitActivity = XmlUtils.ReadAttrib(xmlImportSettings, xmlTags.splitActivity, importSettings.SplitActivity);
                    // SplitActivityHours is read through the float reader. After this block,
                    // CheckBrytonFolder runs whether or not an ImportSettings element exists, and
                    // it may overwrite the LastImportFolder and LastImportSourceType read above.
                    importSettings.SplitActivityHours = XmlUtils.ReadFloatAttrib(xmlImportSettings, xmlTags.splitActivityHours, importSettings.SplitActivityHours);

                    // read BDX
                    importPreferences.ReadBryton = XmlUtils.ReadAttrib(xmlImportSettings, xmlTags.readBryton, importPreferences.ReadBryton);
                }

                // The user may not be aware of the app and so we check in case
                CheckBrytonFolder();
            }
            catch { }

            // Analysis preferences
            try
            {
                XmlElement xmlAnalysisSettings = (XmlElement)node.SelectSingleNode("ns:AnalysisSettings", nsmgr);
                if (xmlAnalysisSettings != null)
                {
                    // Each analysis value falls back to its current setting when its attribute is
                    // missing.
                    analysisSettings.IncludeStopped = XmlUtils.ReadAttrib(xmlAnalysisSettings, xmlTags.includeStopped, analysisSettings.IncludeStopped);
                    analysisSettings.IncludePaused = XmlUtils.ReadAttrib(xmlAnalysisSettings, xmlTags.includePaused, analysisSettings.IncludePaused);
                    analysisSettings.HeartRatePercentType = XmlUtils.ReadEnumAttrib(xmlAnalysisSettings, xmlTags.heartRatePercentType, analysisSettings.HeartRatePercentType);
                    analysisSettings.CadenceCutoff = XmlUtils.ReadAttrib(xmlAnalysisSettings, xmlTags.cadenceCutoff, analysisSettings.CadenceCutoff);
                    analysisSettings.PowerCutoff = XmlUtils.ReadAttrib(xmlAnalysisSettings, xmlTags.powerCutoff, analysisSettings.PowerCutoff);
                    analysisSettings.SpeedSmoothingSeconds = XmlUtils.ReadAttrib(xmlAnalysisSettings, xmlTags.speedSmoothing, analysisSettings.SpeedSmoothingSeconds);
                    analysisSettings.ElevationSmoothingSeconds = XmlUtils.ReadAttrib(xmlAnalysisSettings, xmlTags.elevationSmoothing, analysisSettings.ElevationSmoothingSeconds);
                    analysisSettings.HeartRateSmoothingSeconds = XmlUtils.ReadAttrib(xmlAnalysisSettings, xmlTags.heartRateSmoothing, analysisSettings.HeartRateSmoothingSeconds);
                    analysisSettings.CadenceSmoothingSeconds = XmlUtils.ReadAttrib(xmlAnalysisSettings, xmlTags.cadenceSmoothing, analysisSettings.CadenceSmoothingSeconds);
                    analysisSettings.PowerSmoothingSeconds = XmlUtils.ReadAttrib(xmlAnalysisSettings, xmlTags.powerSmoothing, analysisSettings.PowerSmoothingSeconds);
                }
            }
            catch { }

            // Devices preferences
            try
            {
                // The list is cleared first, so a file without FitnessDevices leaves no configured
                // devices. Each Device becomes a GPSDevice built from deviceId and configInfo. A
                // malformed id makes new Guid throw, which ends the loop and keeps only the
                // devices added before it.
                fitnessDevices.Clear();
                XmlNodeList xmlFitnessDevicesList = node.SelectNodes("ns:FitnessDevices/ns:Device", nsmgr);
                foreach (XmlElement xmlDevice in xmlFitnessDevicesList)
                {
                    string id = xmlDevice.GetAttribute(xmlTags.deviceId);
                    string config = xmlDevice.GetAttribute(xmlTags.configInfo);
                    fitnessDevices.Add(new GPSDevice(new Guid(id), config));
                }
            }
            catch { }

            // Logbooks preferences
            try
            {
                // Cleared and then refilled in file order, which WriteXml writes with the most
                // recent first. Empty Filename elements are skipped.
                logbookMru.Clear();
                XmlNodeList xmlFilenameList = node.SelectNodes("ns:Logbooks/ns:Filename", nsmgr);
                foreach (XmlNode childNode in xmlFilenameList)
                {
                    string filename = childNode.InnerText;
                    if (filename.Length > 0)
                        logbookMru.Add(filename);
                }
            }
            catch { }

            // Main window preferences
            try
            {
                XmlElement xmlMainWindow = (XmlElement)node.SelectSingleNode("ns:MainWindow", nsmgr);
                if (xmlMainWindow != null)
                {
                    mainWindowMaximized = XmlUtils.ReadAttrib(xmlMainWindow, xmlTags.maximized, mainWindowMaximized);
                    // The rectangle is read with the current bounds as the fallback.
                    mainWindowBounds = XmlUtils.ReadRectangleAttributes(xmlMainWindow, mainWindowBounds);
                }
            }
            catch { }

            // Themes
            try
            {
                // The theme list is cleared and rebuilt. Each Theme element is parsed on its own,
                // so a failing entry is skipped, and an entry whose UI.Theme.ReadXml returns false
                // is also dropped.
                themes.Clear();
                XmlNodeList xmlThemes = node.SelectNodes("ns:Themes/ns:Theme", nsmgr);
                foreach (XmlElement xmlTheme in xmlThemes)
                {
                    try
                    {
                        UI.Theme theme = new UI.Theme();
                        if (theme.ReadXml(xmlDoc, nsmgr, xmlTheme))
                            themes.Add(theme);
                    }
                    catch { }
                }
                // The root's visualTheme attribute holds a theme ReferenceId. The first theme with
                // an equal id becomes current; if none matches, visualTheme keeps its earlier
                // value.
                s = node.GetAttribute(xmlTags.visualTheme);
                foreach (ITheme theme in themes)
                    if (theme.ReferenceId.Equals(s))
                {
                    visualTheme = theme;
                    break;
                }
            }
            catch { }
            // When no theme was read, the list is filled from UI.Theme.SystemThemes, which is not
            // the DefaultThemes source the constructor uses.
            if (themes.Count == 0)
            {
                foreach (UI.Theme t in UI.Theme.SystemThemes)
                    themes.Add(t);
            }
            if (visualTheme == null)
                visualTheme = themes[0];

            // PluginOptions preferences
            try
            {
                // Each Plugin element is parsed separately, so one bad id drops only that entry. A
                // missing loadState reads as Installed.
                pluginOptions.Clear();
                XmlNodeList xmlPluginOptions = node.SelectNodes("ns:PluginOptions/ns:Plugin", nsmgr);
                foreach (XmlElement xmlOption in xmlPluginOptions)
                {
                    try
                    {
                        PluginOptionsInfo.PluginLoadState state = XmlUtils.ReadEnumAttrib(xmlOption, xmlTags.loadState, PluginOptionsInfo.PluginLoadState.Installed);
                        PluginOptionsInfo info = new PluginOptionsInfo();
                        info.LoadState = state;
                        info.Id = System.Xml.XmlConvert.ToGuid(xmlOption.GetAttribute(xmlTags.pluginId));
                        info.Name = xmlOption.GetAttribute(xmlTags.pluginName);
                        info.Version = xmlOption.GetAttribute(xmlTags.pluginVersion);
                        info.AssemblyName = xmlOption.GetAttribute(xmlTags.pluginAssemblyName);
                        pluginOptions.Add(info);
                    }
                    catch { }
                }
            }
            catch { }

            // Plugin-specific preferences
            try
            {
                // Plugin-specific settings are passed to PluginManager as the Plugins element;
                // nothing is read when that element is absent.
                XmlNode xmlPlugins = node.SelectSingleNode("ns:Plugins", nsmgr);
                if (xmlPlugins != null)
                    PluginManager.Instance.ReadXml(application, xmlDoc, nsmgr, (XmlElement)xmlPlugins);
            }
            catch { }

            // Reached even when every section failed, so this value cannot tell a partly read file
            // from a complete one.
            return true;
        }

        /// <summary>
        /// Fills node with every preference, as attributes and child elements, in the layout
        /// ReadXml expects. All children are created through xmlDoc, so xmlDoc must be the document
        /// that owns node.
        /// </summary>
        public void WriteXml(XmlDocument xmlDoc, XmlElement node)
        {
            // Preferences file version. Use a default namespace
            node.SetAttribute("xmlns", "urn:uuid:D0EB2ED5-49B6-44e3-B13C-CF15BE7DD7DD");
            node.SetAttribute(xmlTags.version, xmlVersionNumber);

            // Main preferences
            node.SetAttribute(xmlTags.lastUpdateCheck, System.Xml.XmlConvert.ToString(lastUpdateCheck, XmlDateTimeSerializationMode.Utc));

            // Regional preferences
            if (uiCulture != null)
                node.SetAttribute(xmlTags.uiCulture, uiCulture.Name);
            // Enums are written by name, for example Monday or Kilometer, and ReadEnumAttrib reads
            // them back by name. The uiCulture attribute above is omitted when the culture is
            // null, so the next load keeps following the installed culture.
            node.SetAttribute(xmlTags.startOfWeek, startOfWeek.ToString());
            node.SetAttribute(xmlTags.distanceUnits, distanceUnits.ToString());
            node.SetAttribute(xmlTags.elevationUnits, elevationUnits.ToString());
            node.SetAttribute(xmlTags.weightUnits, weightUnits.ToString());
            node.SetAttribute(xmlTags.energyUnits, energyUnits.ToString());
            node.SetAttribute(xmlTags.temperatureUnits, temperatureUnits.ToString());
            node.SetAttribute(xmlTags.gpsLocationUnits, gpsLocationUnits.ToString());

            // Appearance preferences
            node.SetAttribute(xmlTags.visualTheme, visualTheme.ReferenceId);

            // Weather preferences
            XmlElement xmlWeather = xmlDoc.CreateElement(xmlTags.Weather);
            // Each section is a separately named child element. ReadXml finds each one by XPath
            // name, so the order of sections in the file does not matter.
            node.AppendChild(xmlWeather);
            xmlWeather.SetAttribute(xmlTags.providerId, weatherProviderId);
            xmlWeather.SetAttribute(xmlTags.location, weatherLocation);
            xmlWeather.SetAttribute(xmlTags.configuration, weatherConfiguration);

            // Route preferences
            XmlElement xmlRouteSettings = xmlDoc.CreateElement(xmlTags.RouteSettings);
            node.AppendChild(xmlRouteSettings);
            XmlElement xmlRouteColor = xmlDoc.CreateElement(xmlTags.RouteColor);
            xmlRouteSettings.AppendChild(xmlRouteColor);
            XmlUtils.WriteColorAttributes(xmlRouteColor, routeSettings.RouteColor);
            XmlElement xmlRouteSelectedColor = xmlDoc.CreateElement(xmlTags.RouteSelectedColor);
            xmlRouteSettings.AppendChild(xmlRouteSelectedColor);
            XmlUtils.WriteColorAttributes(xmlRouteSelectedColor, routeSettings.RouteSelectedColor);
            xmlRouteSettings.SetAttribute(xmlTags.routeWidth, System.Xml.XmlConvert.ToString(routeSettings.RouteWidth));
            xmlRouteSettings.SetAttribute(xmlTags.showRouteArrows, System.Xml.XmlConvert.ToString(routeSettings.ShowRouteArrows));
            xmlRouteSettings.SetAttribute(xmlTags.markerShape, routeSettings.MarkerShape.ToString());
            xmlRouteSettings.SetAttribute(xmlTags.markerSize, System.Xml.XmlConvert.ToString(routeSettings.MarkerSize));
            XmlElement xmlMarkerColor = xmlDoc.CreateElement(xmlTags.MarkerColor);
            xmlRouteSettings.AppendChild(xmlMarkerColor);
            XmlUtils.WriteColorAttributes(xmlMarkerColor, routeSettings.MarkerColor);
            xmlRouteSettings.SetAttribute(xmlTags.showGPSPoints, System.Xml.XmlConvert.ToString(routeSettings.ShowGPSPoints));
            xmlRouteSettings.SetAttribute(xmlTags.showStoppedMarkers, System.Xml.XmlConvert.ToString(routeSettings.ShowStoppedMarkers));
            string sMarkerDetails = "";
            // Marker details are joined with commas, the separator ReadXml splits on; for example,
            // entries A and B give "A,B". An empty list writes no attribute, so ReadXml keeps its
            // current list.
            foreach (string s in routeSettings.MarkerDetails)
            {
                if (sMarkerDetails.Length > 0)
                    sMarkerDetails += ",";
                sMarkerDetails += s;
            }
            if (sMarkerDetails.Length > 0)
                xmlRouteSettings.SetAttribute(xmlTags.markerDetails, sMarkerDetails);
            string sLapMarkerDetails = "";
            foreach (string s in routeSettings.LapMarkerDetails)
            {
                if (sLapMarkerDetails.Length > 0)
                    sLapMarkerDetails += ",";
                sLapMarkerDetails += s;
            }
            if (sLapMarkerDetails.Length > 0)
                xmlRouteSettings.SetAttribute(xmlTags.lapMarkerDetails, sLapMarkerDetails);
            xmlRouteSettings.SetAttribute(xmlTags.showLatLonLines, System.Xml.XmlConvert.ToString(routeSettings.ShowLatLonLines));
            XmlElement xmlLatLonLineColor = xmlDoc.CreateElement(xmlTags.LatLonLineColor);
            xmlRouteSettings.AppendChild(xmlLatLonLineColor);
            XmlUtils.WriteColorAttributes(xmlLatLonLineColor, routeSettings.LatLonLineColor);
            xmlRouteSettings.SetAttribute(xmlTags.latLonLineWidth, System.Xml.XmlConvert.ToString(routeSettings.LatLonLineWidth));

            // Data File preferences
            XmlElement xmlDataFileSettings = xmlDoc.CreateElement(xmlTags.DataFileSettings);
            node.AppendChild(xmlDataFileSettings);
            xmlDataFileSettings.SetAttribute(xmlTags.promptToSave, System.Xml.XmlConvert.ToString(dataFileSettings.PromptToSave));
            xmlDataFileSettings.SetAttribute(xmlTags.numBackupCopies, System.Xml.XmlConvert.ToString(dataFileSettings.NumBackupCopies));
            xmlDataFileSettings.SetAttribute(xmlTags.dataFolder, dataFileSettings.DataFolder);
            xmlDataFileSettings.SetAttribute(xmlTags.backupFolder, dataFileSettings.BackupFolder);

            // Internet preferences
            XmlElement xmlInternetSettings = xmlDoc.CreateElement(xmlTags.InternetSettings);
            node.AppendChild(xmlInternetSettings);
            xmlInternetSettings.SetAttribute(xmlTags.useProxy, System.Xml.XmlConvert.ToString(internetSettings.UseProxy));
            // Proxy host and user name are omitted when empty, and the port is omitted when it
            // equals 80. ReadXml then keeps its current value for each missing attribute.
            if (internetSettings.ProxyHost.Length > 0)
                xmlInternetSettings.SetAttribute(xmlTags.proxyHost, internetSettings.ProxyHost);
            if (internetSettings.ProxyPort != 80)
                xmlInternetSettings.SetAttribute(xmlTags.proxyPort, System.Xml.XmlConvert.ToString(internetSettings.ProxyPort));
            if (internetSettings.ProxyUsername.Length > 0)
                xmlInternetSettings.SetAttribute(xmlTags.proxyUsername, internetSettings.ProxyUsername);
            // The password is written only in PasswordCrypto-encrypted form, which matches the
            // Decrypt call in ReadXml.
            if (internetSettings.ProxyPassword.Length > 0)
                xmlInternetSettings.SetAttribute(xmlTags.proxyPassword, PasswordCrypto.Encrypt(internetSettings.ProxyPassword));

            // Import preferences
            XmlElement xmlImportSettings = xmlDoc.CreateElement(xmlTags.ImportSettings);
            node.AppendChild(xmlImportSettings);
            xmlImportSettings.SetAttribute(xmlTags.lastImportFolder, importPreferences.LastImportFolder);
            xmlImportSettings.SetAttribute(xmlTags.lastImportSourceType, importPreferences.LastImportSourceType.ToString());
            // Width and height are written as they are; the 550 by 460 minimum is applied only
            // when reading.
            xmlImportSettings.SetAttribute(xmlTags.importWindowWidth, importPreferences.ImportWindowSize.Width.ToString());
            xmlImportSettings.SetAttribute(xmlTags.importWindowHeight, importPreferences.ImportWindowSize.Height.ToString());
            XmlElement xmlImportFileListOptions = xmlDoc.CreateElement(xmlTags.ImportFileListOptions);
            // The file list writes into its element before that element is attached to the import
            // section.
            importPreferences.FileList.WriteXml(xmlDoc, xmlImportFileListOptions);
            xmlImportSettings.AppendChild(xmlImportFileListOptions);
            xmlImportSettings.SetAttribute(xmlTags.prefillLocation, System.Xml.XmlConvert.ToString(importSettings.PrefillLocation));
            xmlImportSettings.SetAttribute(xmlTags.prefillCategory, System.Xml.XmlConvert.ToString(importSettings.PrefillCategory));
            xmlImportSettings.SetAttribute(xmlTags.splitActivity, System.Xml.XmlConvert.ToString(importSettings.SplitActivity));
            xmlImportSettings.SetAttribute(xmlTags.splitActivityHours, System.Xml.XmlConvert.ToString(importSettings.SplitActivityHours));
            // readBDX is written only when true. When it is absent, ReadXml keeps the current
            // value, and CheckBrytonFolder may set it again from the registry.
            if (importPreferences.ReadBryton)
                xmlImportSettings.SetAttribute(xmlTags.readBryton, System.Xml.XmlConvert.ToString(importPreferences.ReadBryton));

            // Analysis preferences
            XmlElement xmlAnalysisSettings = xmlDoc.CreateElement(xmlTags.AnalysisSettings);
            node.AppendChild(xmlAnalysisSettings);
            xmlAnalysisSettings.SetAttribute(xmlTags.includeStopped, System.Xml.XmlConvert.ToString(analysisSettings.IncludeStopped));
            xmlAnalysisSettings.SetAttribute(xmlTags.includePaused, System.Xml.XmlConvert.ToString(analysisSettings.IncludePaused));
            xmlAnalysisSettings.SetAttribute(xmlTags.heartRatePercentType, analysisSettings.HeartRatePercentType.ToString());
            xmlAnalysisSettings.SetAttribute(xmlTags.cadenceCutoff, System.Xml.XmlConvert.ToString(analysisSettings.CadenceCutoff));
            xmlAnalysisSettings.SetAttribute(xmlTags.powerCutoff, System.Xml.XmlConvert.ToString(analysisSettings.PowerCutoff));
            xmlAnalysisSettings.SetAttribute(xmlTags.speedSmoothing, System.Xml.XmlConvert.ToString(analysisSettings.SpeedSmoothingSeconds));
            xmlAnalysisSettings.SetAttribute(xmlTags.elevationSmoothing, System.Xml.XmlConvert.ToString(analysisSettings.ElevationSmoothingSeconds));
            xmlAnalysisSettings.SetAttribute(xmlTags.heartRateSmoothing, System.Xml.XmlConvert.ToString(analysisSettings.HeartRateSmoothingSeconds));
            xmlAnalysisSettings.SetAttribute(xmlTags.cadenceSmoothing, System.Xml.XmlConvert.ToString(analysisSettings.CadenceSmoothingSeconds));
            xmlAnalysisSettings.SetAttribute(xmlTags.powerSmoothing, System.Xml.XmlConvert.ToString(analysisSettings.PowerSmoothingSeconds));

            // Devices Preferences
            XmlElement xmlFitnessDevices = xmlDoc.CreateElement(xmlTags.FitnessDevices);
            node.AppendChild(xmlFitnessDevices);
            // Each configured device is saved with its Id and Configuration string, the two values
            // ReadXml passes to GPSDevice.
            foreach (IConfiguredDevice device in fitnessDevices)
            {
                XmlElement xmlDevice = xmlDoc.CreateElement(xmlTags.Device);
                xmlFitnessDevices.AppendChild(xmlDevice);
                xmlDevice.SetAttribute(xmlTags.deviceId, device.Id.ToString());
                xmlDevice.SetAttribute(xmlTags.configInfo, device.Configuration);
            }

            // Logbooks Preferences
            XmlElement xmlLogbooks = xmlDoc.CreateElement(xmlTags.Logbooks);
            node.AppendChild(xmlLogbooks);
            // Saved in list order, front first, so the most-recent-first ordering survives a
            // reload.
            foreach (string filename in logbookMru)
            {
                XmlElement xmlFilename = xmlDoc.CreateElement(xmlTags.Filename);
                xmlLogbooks.AppendChild(xmlFilename);
                xmlFilename.InnerText = filename;
            }

            // Main window preferences
            XmlElement xmlMainWindow = xmlDoc.CreateElement(xmlTags.MainWindow);
            node.AppendChild(xmlMainWindow);
            xmlMainWindow.SetAttribute(xmlTags.maximized, System.Xml.XmlConvert.ToString(mainWindowMaximized));
            XmlUtils.WriteRectangleAttributes(xmlMainWindow, mainWindowBounds);

            // Themes
            XmlElement xmlThemes = xmlDoc.CreateElement(xmlTags.Themes);
            node.AppendChild(xmlThemes);
            // Only UI.Theme instances can write themselves, so other ITheme implementations in the
            // list are not saved. DefaultTheme derives from UI.Theme and is saved.
            foreach (ITheme theme in themes)
                if (theme is UI.Theme)
                {
                    XmlElement xmlTheme = xmlDoc.CreateElement(xmlTags.Theme);
                    ((UI.Theme)theme).WriteXml(xmlDoc, xmlTheme);
                    xmlThemes.AppendChild(xmlTheme);
                }

            // PluginOptions Preferences
            XmlElement xmlPluginOptions = xmlDoc.CreateElement(xmlTags.PluginOptions);
            node.AppendChild(xmlPluginOptions);
            foreach (PluginOptionsInfo info in pluginOptions)
            {
                // Entries with an empty Id or a Deactivated state are left out of the file.
                if (info.Id != Guid.Empty && (info.LoadState != PluginOptionsInfo.PluginLoadState.Deactivated))
                {
                    XmlElement xmlPluginOption = xmlDoc.CreateElement(xmlTags.Plugin);
                    xmlPluginOptions.AppendChild(xmlPluginOption);
                    xmlPluginOption.SetAttribute(xmlTags.pluginId, System.Xml.XmlConvert.ToString(info.Id));
                    xmlPluginOption.SetAttribute(xmlTags.pluginName, info.Name);
                    xmlPluginOption.SetAttribute(xmlTags.pluginVersion, info.Version);
                    xmlPluginOption.SetAttribute(xmlTags.pluginAssemblyName, info.AssemblyName);
                    xmlPluginOption.SetAttribute(xmlTags.loadState, info.LoadState.ToString());
                }
            }

            // Plugin preferences
            XmlElement xmlPlugins = xmlDoc.CreateElement(xmlTags.Plugins);
            node.AppendChild(xmlPlugins);
            // Save data
            XmlElement xmlPluginsElement = PluginManager.Instance.WriteXml(xmlDoc);
            if (xmlPluginsElement != null)
                xmlPlugins.AppendChild(xmlPluginsElement);
        }

        /// <summary>
        /// Used only as the ReadXml fallback for energyUnits. It gives Calorie for en-US and Joule
        /// for any other current thread UI culture, including a culture set moments earlier from
        /// the file's uiCulture.
        /// </summary>
        private Energy.Units DefaultEnergyUnits()
        {
            if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name == "en-US")
                return Energy.Units.Calorie;
            else
                return Energy.Units.Joule;
        }

        // Check for an existing Bryton install
        private void CheckBrytonFolder()
        {
            // First, don't override existing information
            if (importPreferences.ReadBryton)
                return;

            // Looks up HKEY_CURRENT_USER\Software\Bryton\Bryton Bridge and reads its bdx_export
            // value as the folder to import from. Each key is opened only if its parent was found.
            Microsoft.Win32.RegistryKey rkSoftware = null, rkBryton = null, rkBrytonBridge = null;
            string brytonImportFolder = null;
            try
            {
                rkSoftware = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software");
                if (rkSoftware != null)
                    rkBryton = rkSoftware.OpenSubKey("Bryton");
                if (rkBryton != null)
                    rkBrytonBridge = rkBryton.OpenSubKey("Bryton Bridge");

                if (rkBrytonBridge != null)
                {
                    object value = rkBrytonBridge.GetValue("bdx_export");
                    if (value != null)
                        brytonImportFolder = value.ToString();
                }                
            }
            catch
            {
            }
            finally
            {
                // Keys are closed child first in finally, so they are released even when a
                // registry call throws; such an error only leaves the folder unset.
                if (rkBrytonBridge != null)
                    rkBrytonBridge.Close();
                if (rkBryton != null)
                    rkBryton.Close();
                if (rkSoftware != null)
                    rkSoftware.Close();
            }

            // Only a non-empty folder switches import to reading that folder as a file source.
            // After that, ReadBryton is true, so later calls return at the top without touching
            // the registry.
            if (null != brytonImportFolder && brytonImportFolder.Length > 0)
            {
                importPreferences.ReadBryton = true;
                importPreferences.LastImportSourceType = ImportPreferences.ImportSourceType.File;
                importPreferences.LastImportFolder = brytonImportFolder;
            }
        }

        #region preference property names for tracing PropertyChanged

        /// <summary>
        /// Names passed as PropertyChanged arguments. The plain ones match this class's property
        /// names, and the dotted ones address properties of the subsection objects, so listeners
        /// compare against these constants.
        /// </summary>
        public class PropertyName
        {
            public const string VisualTheme = "VisualTheme";
            public const string UICulture = "UICulture";
            public const string StartOfWeek = "StartOfWeek";
            public const string DistanceUnits = "DistanceUnits";
            public const string ElevationUnits = "ElevationUnits";
            public const string WeightUnits = "WeightUnits";
            public const string EnergyUnits = "EnergyUnits";
            public const string TemperatureUnits = "TemperatureUnits";
            public const string GPSLocationUnits = "GPSLocationUnits";

            public const string WeatherProviderId = "WeatherProviderId";
            public const string WeatherLocation = "WeatherLocation";
            public const string WeatherConfiguration = "WeatherConfiguration";

            public const string RouteSettings_RouteColor = "RouteSettings.RouteColor";
            public const string RouteSettings_RouteSelectedColor = "RouteSettings.RouteSelectedColor";
            public const string RouteSettings_RouteWidth = "RouteSettings.RouteWidth";
            public const string RouteSettings_ShowRouteArrows = "RouteSettings.ShowRouteArrows";
            public const string RouteSettings_MarkerShape = "RouteSettings.MarkerShape";
            public const string RouteSettings_MarkerSize = "RouteSettings.MarkerSize";
            public const string RouteSettings_MarkerColor = "RouteSettings.MarkerColor";
            public const string RouteSettings_ShowStoppedMarkers = "RouteSettings.ShowStoppedMarkers";
            public const string RouteSettings_ShowGPSPoints = "RouteSettings.ShowGPSPoints";
            public const string RouteSettings_MarkerDetails = "RouteSettings.MarkerDetails";
            public const string RouteSettings_LapMarkerDetails = "RouteSettings.LapMarkerDetails";
            public const string RouteSettings_ShowLatLonLines = "RouteSettings.ShowLatLonLines";
            public const string RouteSettings_LatLonLineColor = "RouteSettings.LatLonLineColor";
            public const string RouteSettings_LatLonLineWidth = "RouteSettings.LatLonLineWidth";

            public const string DataFileSettings_PromptToSave = "DataFileSettings.PromptToSave";
            public const string DataFileSettings_NumBackupCopies = "DataFileSettings.NumBackupCopies";
            public const string DataFileSettings_DataFolder = "DataFileSettings.DataFolder";
            public const string DataFileSettings_BackupFolder = "DataFileSettings.BackupFolder";

            public const string AnalysisSettings_IncludeStopped = "AnalysisSettings.IncludeStopped";
            public const string AnalysisSettings_IncludePaused = "AnalysisSettings.IncludePaused";
            public const string AnalysisSettings_HeartRatePercentType = "AnalysisSettings.HeartRatePercentType";
            public const string AnalysisSettings_CadenceCutoff = "AnalysisSettings.CadenceCutoff";
            public const string AnalysisSettings_PowerCutoff = "AnalysisSettings.PowerCutoff";
            public const string AnalysisSettings_SpeedSmoothingSeconds = "AnalysisSettings.SpeedSmoothingSeconds";
            public const string AnalysisSettings_ElevationSmoothingSeconds = "AnalysisSettings.ElevationSmoothingSeconds";
            public const string AnalysisSettings_HeartRateSmoothingSeconds = "AnalysisSettings.HeartRateSmoothingSeconds";
            public const string AnalysisSettings_CadenceSmoothingSeconds = "AnalysisSettings.CadenceSmoothingSeconds";
            public const string AnalysisSettings_PowerSmoothingSeconds = "AnalysisSettings.PowerSmoothingSeconds";

            public const string InternetSettings_UseProxy = "InternetSettings.UseProxy";
            public const string InternetSettings_ProxyHost = "InternetSettings.ProxyHost";
            public const string InternetSettings_ProxyPort = "InternetSettings.ProxyPort";
            public const string InternetSettings_ProxyUsername = "InternetSettings.ProxyUsername";
            public const string InternetSettings_ProxyPassword = "InternetSettings.ProxyPassword";
        }

        #endregion

        // Default theme if no themes are found
        class DefaultTheme : UI.Theme
        {
            /// <summary>
            /// Gives the base theme a fixed Guid, so every instance is created with the same
            /// identifier. Its colors apply only when the constructor finds UI.Theme.DefaultThemes
            /// empty.
            /// </summary>
            public DefaultTheme()
                : base(new Guid("d7130ccf-749e-49f1-a9f4-2573c41d1d8d"))
            {
                Name = "Default";
                Border = Color.Silver;
                Control = Color.FromArgb(240, 240, 240);
                ControlText = Color.Black;
                Highlight = Color.FromArgb(220, 242, 200);
                HighlightText = Color.Black;
                MainHeader = Color.FromArgb(32, 29, 101);
                MainHeaderText = Color.White;
                SubHeader = Color.FromArgb(219, 230, 238);
                SubHeaderText = Color.Black;
                Selected = Color.FromArgb(171, 218, 252);
                SelectedText = Color.FromArgb(38, 0, 66);
                Window = Color.White;
            }
        }
        #region XML Tags

        /// <summary>
        /// Attribute and element names shared by ReadXml and WriteXml. Lowercase constants are
        /// attribute names and capitalized ones are element names. Changing a value makes
        /// preference files already saved lose that setting on the next load.
        /// </summary>
        class xmlTags
        {
            /// <summary>
            /// Name of the root element Save creates. ReadXml does not check it and reads
            /// DocumentElement whatever its name.
            /// </summary>
            public const string rootElement = "SystemPreferences";

            public const string version = "version";

            // Main preferences
            public const string lastUpdateCheck = "lastUpdateCheck";

            // Regional preferences
            public const string visualTheme = "visualTheme";
            public const string uiCulture = "uiCulture";
            public const string startOfWeek = "startOfWeek";
            public const string distanceUnits = "distanceUnits";
            public const string elevationUnits = "elevationUnits";
            public const string weightUnits = "weightUnits";
            public const string energyUnits = "energyUnits";
            public const string temperatureUnits = "temperatureUnits";
            public const string gpsLocationUnits = "gpsLocationUnits";

            // Weather preferences
            public const string providerId = "providerId";
            public const string location = "location";
            public const string configuration = "configuration";

            // RouteSettings attributes
            public const string routeWidth = "routeWidth";
            public const string showRouteArrows = "showRouteArrows";
            public const string markerShape = "markerShape";
            public const string markerSize = "markerSize";
            public const string showStoppedMarkers = "showStoppedMarkers";
            public const string showGPSPoints = "showGPSPoints";
            public const string markerDetails = "markerDetails";
            public const string lapMarkerDetails = "lapMarkerDetails";

            public const string showLatLonLines = "showLatLonLines";
            public const string latLonLineWidth = "latLonLineWidth";

            // DataFileSettings
            public const string promptToSave = "promptToSave";
            public const string numBackupCopies = "numBackupCopies";
            public const string dataFolder = "dataFolder";
            public const string backupFolder = "backupFolder";

            // InternetSettings
            public const string useProxy = "useProxy";
            public const string proxyHost = "proxyHost";
            public const string proxyPort = "proxyPort";
            public const string proxyUsername = "proxyUsername";
            public const string proxyPassword = "proxyPassword";

            // ImportSettings
            public const string lastImportFolder = "lastImportFolder";
            public const string lastImportSourceType = "lastImportSourceType";
            public const string importWindowWidth = "importWindowWidth";
            public const string importWindowHeight = "importWindowHeight";
            /// <summary>
            /// The attribute written for ReadBryton is readBDX, and files already saved use that
            /// text.
            /// </summary>
            public const string readBryton = "readBDX";
            public const string prefillLocation = "prefillLocation";
            public const string prefillCategory = "prefillCategory";
            public const string splitActivity = "splitActivity";
            public const string splitActivityHours = "splitActivityHours";

            // AnalysisSettings
            public const string includeStopped = "includeStopped";
            public const string includePaused = "includePaused";
            public const string heartRatePercentType = "heartRatePercentType";
            public const string cadenceCutoff = "cadenceCutoff";
            public const string powerCutoff = "powerCutoff";
            public const string speedSmoothing = "speedSmoothing";
            public const string elevationSmoothing = "elevationSmoothing";
            public const string heartRateSmoothing = "heartRateSmoothing";
            public const string cadenceSmoothing = "cadenceSmoothing";
            public const string powerSmoothing = "powerSmoothing";

            // Devices
            public const string deviceId = "deviceId";
            public const string configInfo = "configInfo";

            // MainWindow
            public const string maximized = "maximized";

            // Plugins preferences
            public const string pluginId = "pluginId";
            public const string pluginName = "pluginName";
            public const string pluginVersion = "pluginVersion";
            public const string pluginAssemblyName = "pluginAssemblyName";
            public const string loadState = "loadState";

            // Element names
            public const string Themes = "Themes";
            public const string Theme = "Theme";
            public const string Plugins = "Plugins";
            public const string Logbooks = "Logbooks";
            public const string Filename = "Filename";

            public const string Weather = "Weather";

            public const string RouteSettings = "RouteSettings";
            public const string RouteColor = "RouteColor";
            public const string RouteSelectedColor = "RouteSelectedColor";
            public const string LatLonLineColor = "LatLonLineColor";
            public const string MarkerColor = "MarkerColor";

            public const string DataFileSettings = "DataFileSettings";
            public const string InternetSettings = "InternetSettings";
            public const string ImportSettings = "ImportSettings";
            public const string AnalysisSettings = "AnalysisSettings";
            public const string FitnessDevices = "FitnessDevices";
            public const string Device = "Device";
            public const string PluginOptions = "PluginOptions";
            public const string Plugin = "Plugin";
            public const string MainWindow = "MainWindow";
            public const string ImportFileListOptions = "ImportFileListOptions";
        }

        #endregion
    }
}
