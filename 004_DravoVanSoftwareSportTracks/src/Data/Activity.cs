/*
 * Holds one logbook activity: its entered summary values, recorded tracks, laps, timer pauses,
 * distance markers, weather, equipment, extension data and custom data. Setters and the nested
 * EquipmentList and MarkerList all report changes through OnPropertyChanged. That method stamps
 * the modified time unless the owning Logbook is loading, and then raises PropertyChanged. Static
 * helpers work on any IActivity: converting between UTC and the activity's local clock, copying,
 * trimming at a time, and joining several activities into a new one in the logbook. ReadXml fills
 * fields directly from an element and needs Logbook set beforehand for category and custom field
 * lookups; WriteXml leaves out NaN, empty and missing values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.SportTracks.IO;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Data
{
    /// <summary>
    /// One activity of the logbook: its summary (entered) values, recorded tracks, laps, weather
    /// and equipment. Every change raises PropertyChanged and, outside loading, stamps Modified.
    /// Times are kept in UTC; TimeZoneUtcOffset gives the local time of the activity.
    /// </summary>
    internal class Activity : IActivity, IFirePropertyChanged
    {
        /// <summary>
        /// Names raised in PropertyChanged.
        /// </summary>
        public class PropertyName
        {
            /// <summary>
            /// Each value equals its property's name. Locations passes PropertyName.Location to a
            /// reflection helper, and ReadTrack/WriteTrack use the track names as XML element
            /// names. Changing a value therefore breaks that lookup or changes the stored format,
            /// so that files written before no longer load their tracks.
            /// </summary>
            public const string StartTime = "StartTime";
            public const string TimeZoneUtcOffset = "TimeZoneUtcOffset";
            public const string HasStartTime = "HasStartTime";
            public const string Name = "Name";
            public const string Location = "Location";
            public const string Notes = "Notes";
            public const string Category = "Category";
            public const string Intensity = "Intensity";
            public const string Weather = "Weather";
            public const string EquipmentUsed = "EquipmentUsed";
            public const string Laps = "Laps";
            public const string DistanceMarkersMeters = "DistanceMarkersMeters";
            public const string TimerPauses = "TimerPauses";
            public const string UseEnteredData = "UseEnteredData";
            public const string TotalDistanceMetersEntered = "TotalDistanceMetersEntered";
            public const string TotalTimeEntered = "TotalTimeEntered";
            public const string TotalCalories = "TotalCalories";
            public const string TotalAscendMetersEntered = "TotalAscendMetersEntered";
            public const string TotalDescendMetersEntered = "TotalDescendMetersEntered";
            public const string AverageHeartRatePerMinuteEntered = "AverageHeartRatePerMinuteEntered";
            public const string MaximumHeartRatePerMinuteEntered = "MaximumHeartRatePerMinuteEntered";
            public const string AverageCadencePerMinuteEntered = "AverageCadencePerMinuteEntered";
            public const string MaximumCadencePerMinuteEntered = "MaximumCadencePerMinuteEntered";
            public const string AveragePowerWattsEntered = "AveragePowerWattsEntered";
            public const string MaximumPowerWattsEntered = "MaximumPowerWattsEntered";
            public const string GPSRoute = "GPSRoute";
            public const string DistanceMetersTrack = "DistanceMetersTrack";
            public const string ElevationMetersTrack = "ElevationMetersTrack";
            public const string HeartRatePerMinuteTrack = "HeartRatePerMinuteTrack";
            public const string CadencePerMinuteTrack = "CadencePerMinuteTrack";
            public const string PowerWattsTrack = "PowerWattsTrack";
            public const string TemperatureCelsiusTrack = "TemperatureCelsiusTrack";
            public const string VerticalOscillationMillimetersTrack = "VerticalOscillationMillimetersTrack";
            public const string GroundContactTimeMillisecondsTrack = "GroundContactTimeMillisecondsTrack";
            public const string LeftPowerPercentTrack = "LeftPowerPercentTrack";
            public const string TotalHemoglobinConcentrationTrack = "TotalHemoglobinConcentrationTrack";
            public const string SaturatedHemoglobinPercentTrack = "SaturatedHemoglobinPercentTrack";
            public const string ExtensionData = "ExtensionData";
        }

        /// <summary>
        /// These are the attribute and element names of the stored activity. ReadXml and WriteXml
        /// both use them, so renaming one makes files written under the old name lose that value
        /// when read.
        /// </summary>
        private class xmlTags
        {
            public const string referenceId = "referenceId";
            public const string startTime = "startTime";
            public const string timeZoneUtcOffset = "timeZoneUtcOffset";
            public const string hasStartTime = "hasStartTime";
            public const string name = "name";
            public const string location = "location";
            public const string notes = "notes";
            public const string categoryReferenceId = "categoryReferenceId";
            public const string intensity = "intensity";
            public const string useEnteredData = "useEnteredData";
            public const string totalDistance = "totalDistance";
            public const string totalTime = "totalTime";
            public const string totalCalories = "totalCalories";
            public const string totalAscend = "totalAscend";
            public const string totalDescend = "totalDescend";
            public const string averageHeartRate = "averageHeartRate";
            public const string maximumHeartRate = "maximumHeartRate";
            public const string averageCadence = "averageCadence";
            public const string maximumCadence = "maximumCadence";
            public const string averagePower = "averagePower";
            public const string maximumPower = "maximumPower";
            public const string elevationChange = "elevationChange";
            public const string rest = "rest";
            public const string meters = "meters";
            public const string start = "start";
            public const string end = "end";
            public const string distanceUnits = "distanceUnits";
            public const string strokeCount = "strokeCount";
            public const string strokeType = "strokeType";
            /// <summary>
            /// The attribute on each CustomData Value element that holds the field definition's Id
            /// as a string. ReadXml matches it against the logbook's definitions for IActivity.
            /// </summary>
            public const string customDataField = "f";
            public const string Metadata = "Metadata";
            public const string Weather = "Weather";
            public const string Laps = "Laps";
            public const string Lap = "Lap";
            public const string PoolLengths = "PoolLengths";
            public const string PoolLength = "PoolLength";
            public const string DistanceMarkers = "DistanceMarkers";
            public const string Marker = "Marker";
            public const string TimerPauses = "TimerPauses";
            public const string Pause = "Pause";
            public const string GPSRoute = "GPSRoute";
            public const string ExtensionData = "ExtensionData";
            public const string CustomData = "CustomData";
            public const string Value = "Value";
        }

        /// <summary>
        /// The equipment list keeps the other end in step: an item added here lists this activity
        /// in its ActivitiesUsedWith, and loses it when removed.
        /// </summary>
        private class EquipmentList : Collection<IEquipmentItem>
        {
            /// <summary>
            /// The activity whose reference goes into each item's ActivitiesUsedWith, and whose
            /// OnPropertyChanged receives every change.
            /// </summary>
            private Activity owner;

            public EquipmentList(Activity owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Collection&lt;T&gt;.Add and Insert both end up here. The Contains check keeps an
            /// item that already lists this activity from listing it twice.
            /// </summary>
            protected override void InsertItem(int index, IEquipmentItem item)
            {
                base.InsertItem(index, item);
                if (!item.ActivitiesUsedWith.Contains(owner))
                    item.ActivitiesUsedWith.Add(owner);
                UseChanged(item);
                owner.OnPropertyChanged(PropertyName.EquipmentUsed);
            }

            /// <summary>
            /// The item is read before base.RemoveItem, because afterwards the index no longer
            /// points at it.
            /// </summary>
            protected override void RemoveItem(int index)
            {
                IEquipmentItem item = this[index];
                base.RemoveItem(index);
                item.ActivitiesUsedWith.Remove(owner);
                UseChanged(item);
                owner.OnPropertyChanged(PropertyName.EquipmentUsed);
            }

            /// <summary>
            /// Replacing an item through the indexer unlinks the old one and links the new one.
            /// Setting the same item again still leaves it linked: it is removed from the item's
            /// list first and then added back.
            /// </summary>
            protected override void SetItem(int index, IEquipmentItem item)
            {
                IEquipmentItem old = this[index];
                base.SetItem(index, item);
                old.ActivitiesUsedWith.Remove(owner);
                if (!item.ActivitiesUsedWith.Contains(owner))
                    item.ActivitiesUsedWith.Add(owner);
                UseChanged(old);
                UseChanged(item);
                owner.OnPropertyChanged(PropertyName.EquipmentUsed);
            }

            /// <summary>
            /// The items are copied out before base.ClearItems empties the list. Only one
            /// EquipmentUsed change is raised for the whole clear, not one per item.
            /// </summary>
            protected override void ClearItems()
            {
                List<IEquipmentItem> old = new List<IEquipmentItem>(this);
                base.ClearItems();
                foreach (IEquipmentItem item in old)
                {
                    item.ActivitiesUsedWith.Remove(owner);
                    UseChanged(item);
                }
                owner.OnPropertyChanged(PropertyName.EquipmentUsed);
            }

            // The item's lists and views refresh their totals on its ActivitiesUsedWith change.
            private static void UseChanged(IEquipmentItem item)
            {
                // Items that do not implement IFirePropertyChanged are skipped, so their listeners
                // get no notice of the changed use.
                IFirePropertyChanged fire = item as IFirePropertyChanged;
                if (fire != null) fire.OnPropertyChanged("ActivitiesUsedWith");
            }
        }

        /// <summary>
        /// A list of floats that reports every change to its activity.
        /// </summary>
        private class MarkerList : Collection<float>
        {
            /// <summary>
            /// The activity told of each change, as DistanceMarkersMeters. Every single add or
            /// remove raises its own event, so filling the list point by point raises one event per
            /// marker.
            /// </summary>
            private Activity owner;

            public MarkerList(Activity owner)
            {
                this.owner = owner;
            }

            protected override void InsertItem(int index, float item)
            {
                base.InsertItem(index, item);
                owner.OnPropertyChanged(PropertyName.DistanceMarkersMeters);
            }

            protected override void RemoveItem(int index)
            {
                base.RemoveItem(index);
                owner.OnPropertyChanged(PropertyName.DistanceMarkersMeters);
            }

            protected override void SetItem(int index, float item)
            {
                base.SetItem(index, item);
                owner.OnPropertyChanged(PropertyName.DistanceMarkersMeters);
            }

            protected override void ClearItems()
            {
                base.ClearItems();
                owner.OnPropertyChanged(PropertyName.DistanceMarkersMeters);
            }
        }

        #region Member variables

        /// <summary>
        /// Every new activity gets a fresh GUID string. ReadXml then overwrites it with the stored
        /// attribute, so a loaded activity keeps its identity across saves.
        /// </summary>
        private string referenceId = Guid.NewGuid().ToString();
        /// <summary>
        /// Replaced as a whole at the end of ReadXml. Any stamps OnPropertyChanged makes while the
        /// other parts are read are lost.
        /// </summary>
        private ItemMetadata metadata = new ItemMetadata();
        /// <summary>
        /// Set from outside through the Logbook property. While it is not the concrete Logbook
        /// type, OnPropertyChanged always stamps the modified time. ReadXml skips category and
        /// custom data lookups while it is null.
        /// </summary>
        private ILogbook logbook;
        private ExtensionData extensionData;
        private CustomDataFieldCollection customDataFieldCollection = new CustomDataFieldCollection();

        private DateTime startTime;
        private TimeSpan timeZoneUtcOffset;
        /// <summary>
        /// Starts true, and ReadXml also takes true when the attribute is missing.
        /// </summary>
        private bool hasStartTime = true;
        /// <summary>
        /// The three strings start empty, and their setters turn null into "". This keeps the
        /// Length checks in WriteXml and AddJoined from meeting null.
        /// </summary>
        private string name = "";
        private string location = "";
        private string notes = "";
        private IActivityCategory category;
        private int intensity;
        private WeatherInfo weather = new WeatherInfo();
        /// <summary>
        /// Created in the constructor because the nested lists need the owning instance.
        /// </summary>
        private EquipmentList equipmentUsed;
        private ActivityLaps laps;
        private MarkerList distanceMarkersMeters;
        /// <summary>
        /// Pause ranges in UTC; ReadXml and WriteXml store both ends in UTC form.
        /// </summary>
        private ValueRangeSeries<DateTime> timerPauses = new ValueRangeSeries<DateTime>();

        private bool useEnteredData;
        /// <summary>
        /// Entered values default to 0 and are read back with 0 as the default. Lap values differ:
        /// they use NaN to mean unset.
        /// </summary>
        private float totalDistanceMetersEntered;
        private TimeSpan totalTimeEntered = TimeSpan.Zero;
        private float totalCalories;
        private float totalAscendMetersEntered;
        private float totalDescendMetersEntered;
        private float averageHeartRatePerMinuteEntered;
        private float maximumHeartRatePerMinuteEntered;
        private float averageCadencePerMinuteEntered;
        private float maximumCadencePerMinuteEntered;
        private float averagePowerWattsEntered;
        private float maximumPowerWattsEntered;

        /// <summary>
        /// All recorded tracks start null, meaning no data. ReadTrack and the GPS read return null
        /// for missing or empty data, so an empty track never survives a save and load.
        /// </summary>
        private IGPSRoute gpsRoute;
        private IDistanceDataTrack distanceMetersTrack;
        private INumericTimeDataSeries elevationMetersTrack;
        private INumericTimeDataSeries heartRatePerMinuteTrack;
        private INumericTimeDataSeries cadencePerMinuteTrack;
        private INumericTimeDataSeries powerWattsTrack;
        private INumericTimeDataSeries temperatureCelsiusTrack;
        private INumericTimeDataSeries verticalOscillationMillimetersTrack;
        private INumericTimeDataSeries groundContactTimeMillisecondsTrack;
        private INumericTimeDataSeries leftPowerPercentTrack;
        private INumericTimeDataSeries totalHemoglobinConcentrationTrack;
        private INumericTimeDataSeries saturatedHemoglobinPercentTrack;

        #endregion

        /// <summary>
        /// A new activity starts now (to the second) in the machine's time zone.
        /// </summary>
        public Activity()
        {
            // The offset is taken from this machine's zone at the start moment, so a
            // daylight-saving start gets the summer offset. ReadXml later replaces it with the
            // stored one.
            startTime = ItemMetadata.NowTime;
            timeZoneUtcOffset = TimeZone.CurrentTimeZone.GetUtcOffset(startTime.ToLocalTime());
            equipmentUsed = new EquipmentList(this);
            laps = new ActivityLaps(this);
            distanceMarkersMeters = new MarkerList(this);
            // Any weather change is forwarded as a Weather change of the activity. This runs
            // through OnPropertyChanged, so it also stamps the modified time.
            weather.PropertyChanged += delegate(object sender, PropertyChangedEventArgs e) { OnPropertyChanged(PropertyName.Weather); };
            // The constructor always sets an ExtensionData, so extensionData is never null for the
            // accessor methods or for WriteXml's Empty check, and its DataChanged event is hooked
            // up.
            SetExtensionData(new ExtensionData());
        }

        #region Properties

        public string ReferenceId
        {
            get { return referenceId; }
        }

        public IItemMetadata Metadata
        {
            get { return metadata; }
        }

        /// <summary>
        /// Set by the logbook when the activity joins or leaves it.
        /// </summary>
        internal ILogbook Logbook
        {
            // Plain field access; joining or leaving a logbook neither raises PropertyChanged nor
            // stamps the modified time.
            get { return logbook; }
            set { logbook = value; }
        }

        public DateTime StartTime
        {
            get { return startTime; }
            // The property setters store the value without comparing it. Setting an equal value
            // still raises PropertyChanged and stamps Modified.
            set { startTime = value; OnPropertyChanged(PropertyName.StartTime); }
        }

        public TimeSpan TimeZoneUtcOffset
        {
            get { return timeZoneUtcOffset; }
            set { timeZoneUtcOffset = value; OnPropertyChanged(PropertyName.TimeZoneUtcOffset); }
        }

        public bool HasStartTime
        {
            get { return hasStartTime; }
            set { hasStartTime = value; OnPropertyChanged(PropertyName.HasStartTime); }
        }

        public string Name
        {
            get { return name; }
            // Null becomes "", so Name, Location and Notes never return null.
            set { name = value ?? ""; OnPropertyChanged(PropertyName.Name); }
        }

        public string Location
        {
            get { return location; }
            set { location = value ?? ""; OnPropertyChanged(PropertyName.Location); }
        }

        public string Notes
        {
            get { return notes; }
            set { notes = value ?? ""; OnPropertyChanged(PropertyName.Notes); }
        }

        public IActivityCategory Category
        {
            get { return category; }
            // Only the reference is kept. WriteXml stores the category's ReferenceId, and ReadXml
            // finds it again among the logbook's categories.
            set { category = value; OnPropertyChanged(PropertyName.Category); }
        }

        public int Intensity
        {
            get { return intensity; }
            set { intensity = value; OnPropertyChanged(PropertyName.Intensity); }
        }

        public IWeatherInfo Weather
        {
            // Returned as the live WeatherInfo. Changes made through it reach the activity through
            // the handler hooked up in the constructor.
            get { return weather; }
        }

        /// <summary>
        /// The EquipmentList itself is handed out, so callers' Add, Remove and Clear keep the
        /// items' ActivitiesUsedWith in step.
        /// </summary>
        public IList<IEquipmentItem> EquipmentUsed
        {
            get { return equipmentUsed; }
        }

        public IActivityLaps Laps
        {
            get { return laps; }
        }

        public IList<float> DistanceMarkersMeters
        {
            get { return distanceMarkersMeters; }
        }

        public IValueRangeSeries<DateTime> TimerPauses
        {
            // Returned without wrapping. Changes to the pause series do not go through
            // OnPropertyChanged here and so do not stamp Modified.
            get { return timerPauses; }
        }

        public bool UseEnteredData
        {
            get { return useEnteredData; }
            set { useEnteredData = value; OnPropertyChanged(PropertyName.UseEnteredData); }
        }

        public float TotalDistanceMetersEntered
        {
            get { return totalDistanceMetersEntered; }
            set { totalDistanceMetersEntered = value; OnPropertyChanged(PropertyName.TotalDistanceMetersEntered); }
        }

        public TimeSpan TotalTimeEntered
        {
            get { return totalTimeEntered; }
            set { totalTimeEntered = value; OnPropertyChanged(PropertyName.TotalTimeEntered); }
        }

        public float TotalCalories
        {
            get { return totalCalories; }
            set { totalCalories = value; OnPropertyChanged(PropertyName.TotalCalories); }
        }

        public float TotalAscendMetersEntered
        {
            get { return totalAscendMetersEntered; }
            set { totalAscendMetersEntered = value; OnPropertyChanged(PropertyName.TotalAscendMetersEntered); }
        }

        public float TotalDescendMetersEntered
        {
            get { return totalDescendMetersEntered; }
            set { totalDescendMetersEntered = value; OnPropertyChanged(PropertyName.TotalDescendMetersEntered); }
        }

        public float AverageHeartRatePerMinuteEntered
        {
            get { return averageHeartRatePerMinuteEntered; }
            set { averageHeartRatePerMinuteEntered = value; OnPropertyChanged(PropertyName.AverageHeartRatePerMinuteEntered); }
        }

        public float MaximumHeartRatePerMinuteEntered
        {
            get { return maximumHeartRatePerMinuteEntered; }
            set { maximumHeartRatePerMinuteEntered = value; OnPropertyChanged(PropertyName.MaximumHeartRatePerMinuteEntered); }
        }

        public float AverageCadencePerMinuteEntered
        {
            get { return averageCadencePerMinuteEntered; }
            set { averageCadencePerMinuteEntered = value; OnPropertyChanged(PropertyName.AverageCadencePerMinuteEntered); }
        }

        public float MaximumCadencePerMinuteEntered
        {
            get { return maximumCadencePerMinuteEntered; }
            set { maximumCadencePerMinuteEntered = value; OnPropertyChanged(PropertyName.MaximumCadencePerMinuteEntered); }
        }

        public float AveragePowerWattsEntered
        {
            get { return averagePowerWattsEntered; }
            set { averagePowerWattsEntered = value; OnPropertyChanged(PropertyName.AveragePowerWattsEntered); }
        }

        public float MaximumPowerWattsEntered
        {
            get { return maximumPowerWattsEntered; }
            set { maximumPowerWattsEntered = value; OnPropertyChanged(PropertyName.MaximumPowerWattsEntered); }
        }

        public IGPSRoute GPSRoute
        {
            get { return gpsRoute; }
            // The track setters replace the whole track object. Changing points inside a track
            // already set raises nothing from here.
            set { gpsRoute = value; OnPropertyChanged(PropertyName.GPSRoute); }
        }

        public IDistanceDataTrack DistanceMetersTrack
        {
            get { return distanceMetersTrack; }
            set { distanceMetersTrack = value; OnPropertyChanged(PropertyName.DistanceMetersTrack); }
        }

        public INumericTimeDataSeries ElevationMetersTrack
        {
            get { return elevationMetersTrack; }
            set { elevationMetersTrack = value; OnPropertyChanged(PropertyName.ElevationMetersTrack); }
        }

        public INumericTimeDataSeries HeartRatePerMinuteTrack
        {
            get { return heartRatePerMinuteTrack; }
            set { heartRatePerMinuteTrack = value; OnPropertyChanged(PropertyName.HeartRatePerMinuteTrack); }
        }

        public INumericTimeDataSeries CadencePerMinuteTrack
        {
            get { return cadencePerMinuteTrack; }
            set { cadencePerMinuteTrack = value; OnPropertyChanged(PropertyName.CadencePerMinuteTrack); }
        }

        public INumericTimeDataSeries PowerWattsTrack
        {
            get { return powerWattsTrack; }
            set { powerWattsTrack = value; OnPropertyChanged(PropertyName.PowerWattsTrack); }
        }

        public INumericTimeDataSeries TemperatureCelsiusTrack
        {
            get { return temperatureCelsiusTrack; }
            set { temperatureCelsiusTrack = value; OnPropertyChanged(PropertyName.TemperatureCelsiusTrack); }
        }

        public INumericTimeDataSeries VerticalOscillationMillimetersTrack
        {
            get { return verticalOscillationMillimetersTrack; }
            set { verticalOscillationMillimetersTrack = value; OnPropertyChanged(PropertyName.VerticalOscillationMillimetersTrack); }
        }

        public INumericTimeDataSeries GroundContactTimeMillisecondsTrack
        {
            get { return groundContactTimeMillisecondsTrack; }
            set { groundContactTimeMillisecondsTrack = value; OnPropertyChanged(PropertyName.GroundContactTimeMillisecondsTrack); }
        }

        public INumericTimeDataSeries LeftPowerPercentTrack
        {
            get { return leftPowerPercentTrack; }
            set { leftPowerPercentTrack = value; OnPropertyChanged(PropertyName.LeftPowerPercentTrack); }
        }

        public INumericTimeDataSeries TotalHemoglobinConcentrationTrack
        {
            get { return totalHemoglobinConcentrationTrack; }
            set { totalHemoglobinConcentrationTrack = value; OnPropertyChanged(PropertyName.TotalHemoglobinConcentrationTrack); }
        }

        public INumericTimeDataSeries SaturatedHemoglobinPercentTrack
        {
            get { return saturatedHemoglobinPercentTrack; }
            set { saturatedHemoglobinPercentTrack = value; OnPropertyChanged(PropertyName.SaturatedHemoglobinPercentTrack); }
        }

        #endregion

        #region INotifyPropertyChanged, IExtensionData, ICustomDataValueCollection

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Outside loading, any change stamps the modified time.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            // Only the concrete Logbook exposes Loading. Any other owner, or none, stamps the
            // modified time on every change.
            Logbook owner = logbook as Logbook;
            // PropertyChanged is still raised while loading; only the Modified stamp is
            // suppressed.
            if (owner == null || !owner.Loading)
                metadata.Modified = ItemMetadata.NowTime;
            // The null check skips raising the event when no handler is attached.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Called by the laps when a lap changes.
        /// </summary>
        internal void OnLapsChanged()
        {
            // The laps report here, so lap changes reach listeners as a single Laps property name.
            OnPropertyChanged(PropertyName.Laps);
        }

        public byte[] GetExtensionData(Guid id)
        {
            // The four extension accessors pass straight to the current ExtensionData. Its
            // DataChanged event, hooked up in SetExtensionData, marks the activity modified.
            return extensionData.GetExtensionData(id);
        }

        public string GetExtensionText(Guid id)
        {
            return extensionData.GetExtensionText(id);
        }

        public void SetExtensionData(Guid id, byte[] data)
        {
            extensionData.SetExtensionData(id, data);
        }

        public void SetExtensionText(Guid id, string text)
        {
            extensionData.SetExtensionText(id, text);
        }

        public object GetCustomDataValue(ICustomDataFieldDefinition fieldDefinition)
        {
            return customDataFieldCollection.GetCustomDataValue(fieldDefinition);
        }

        public void SetCustomDataValue(ICustomDataFieldDefinition fieldDefinition, object value)
        {
            // The activity is passed along with the definition and value, so the collection can
            // tie the value to this owner.
            customDataFieldCollection.SetCustomDataValue(this, fieldDefinition, value);
        }

        /// <summary>
        /// The handler is taken off the old object before the swap. Otherwise changes to a replaced
        /// ExtensionData would still mark this activity modified.
        /// </summary>
        private void SetExtensionData(ExtensionData data)
        {
            if (extensionData != null)
                extensionData.DataChanged -= OnExtensionDataChanged;
            extensionData = data;
            if (extensionData != null)
                extensionData.DataChanged += OnExtensionDataChanged;
        }

        private void OnExtensionDataChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(PropertyName.ExtensionData);
        }

        #endregion

        #region Static helpers

        /// <summary>
        /// The activity's local time for a UTC time, by the activity's own time zone offset.
        /// </summary>
        public static DateTime LocalTime(IActivity activity, DateTime time)
        {
            // A Local time is first made UTC. A Utc time, or one with Unspecified kind, is taken
            // as UTC as it stands.
            DateTime utc = time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : time;
            // For example, 14:00 UTC with an offset of +2:00 gives 16:00 marked Unspecified, so it
            // is not mistaken for machine-local time.
            return DateTime.SpecifyKind(utc + activity.TimeZoneUtcOffset, DateTimeKind.Unspecified);
        }

        /// <summary>
        /// The UTC time of a local time of the activity (the inverse of LocalTime).
        /// </summary>
        public static DateTime UniversalTime(IActivity activity, DateTime localTime)
        {
            // localTime's Kind is ignored. For example, 16:00 with an offset of +2:00 gives 14:00
            // marked Utc.
            return DateTime.SpecifyKind(localTime - activity.TimeZoneUtcOffset, DateTimeKind.Utc);
        }

        /// <summary>
        /// Part of the day the activity started in, by its local time.
        /// </summary>
        public static Time.TimeOfDay TimeOfDay(IActivity activity)
        {
            // The part of the day is judged by the activity's own clock. A 05:30 UTC start with
            // offset -8:00 is judged by 21:30 local time.
            return Time.FromDateTime(LocalTime(activity, activity.StartTime));
        }

        /// <summary>
        /// The distinct non-empty locations of the activities, sorted.
        /// </summary>
        public static IList<string> Locations(IEnumerable<IActivity> activities)
        {
            // The property is found by the string "Location", so it depends on
            // PropertyName.Location matching the property's real name.
            return ReflectionUtils.GetUniqueStringPropertyValues(activities, PropertyName.Location);
        }

        public static void CopyWeatherInfo(IWeatherInfo source, IWeatherInfo destination)
        {
            // Copies all nine weather values one by one. The names are used as they stand in
            // IWeatherInfo.
            destination.Conditions = source.Conditions;
            destination.TemperatureCelsius = source.TemperatureCelsius;
            destination.HumidityPercent = source.HumidityPercent;
            destination.ConditionsText = source.ConditionsText;
            destination.ConditionsNotes = source.ConditionsNotes;
            destination.WindSpeedKilometersPerHour = source.WindSpeedKilometersPerHour;
            destination.WindDirectionDegrees = source.WindDirectionDegrees;
            destination.CurentSpeedKilometersPerHour = source.CurentSpeedKilometersPerHour;
            destination.CurentDirectionDegrees = source.CurentDirectionDegrees;
        }

        /// <summary>
        /// Copies everything but the reference id, the metadata and the custom data: summary
        /// values, weather, equipment, laps, markers, pauses and copies of every track.
        /// </summary>
        public static void CopyTo(IActivity source, IActivity destination)
        {
            destination.StartTime = source.StartTime;
            destination.TimeZoneUtcOffset = source.TimeZoneUtcOffset;
            destination.HasStartTime = source.HasStartTime;
            destination.Name = source.Name;
            destination.Location = source.Location;
            destination.Notes = source.Notes;
            destination.Category = source.Category;
            destination.Intensity = source.Intensity;
            CopyWeatherInfo(source.Weather, destination.Weather);
            // The destination's list is cleared first, so it ends up with exactly the source's
            // items. When the destination is an Activity, EquipmentList also unlinks the old items
            // and links the new ones.
            destination.EquipmentUsed.Clear();
            foreach (IEquipmentItem item in source.EquipmentUsed)
                destination.EquipmentUsed.Add(item);
            // Laps.Add creates a lap in the destination from the start and duration and returns
            // it. CopyLap then fills in the rest of its values.
            destination.Laps.Clear();
            foreach (ILapInfo lap in source.Laps)
            {
                ILapInfo copy = destination.Laps.Add(lap.StartTime, lap.TotalTime);
                CopyLap(lap, copy);
            }
            destination.DistanceMarkersMeters.Clear();
            foreach (float marker in source.DistanceMarkersMeters)
                destination.DistanceMarkersMeters.Add(marker);
            // Each pause becomes a new ValueRange, so the two activities do not share range
            // objects.
            destination.TimerPauses.Clear();
            foreach (IValueRange<DateTime> pause in source.TimerPauses)
                destination.TimerPauses.Add(new ValueRange<DateTime>(pause.Lower, pause.Upper));
            // Entered values are copied after the collections, so the last change events carry the
            // summary values.
            destination.UseEnteredData = source.UseEnteredData;
            destination.TotalDistanceMetersEntered = source.TotalDistanceMetersEntered;
            destination.TotalTimeEntered = source.TotalTimeEntered;
            destination.TotalCalories = source.TotalCalories;
            destination.TotalAscendMetersEntered = source.TotalAscendMetersEntered;
            destination.TotalDescendMetersEntered = source.TotalDescendMetersEntered;
            destination.AverageHeartRatePerMinuteEntered = source.AverageHeartRatePerMinuteEntered;
            destination.MaximumHeartRatePerMinuteEntered = source.MaximumHeartRatePerMinuteEntered;
            destination.AverageCadencePerMinuteEntered = source.AverageCadencePerMinuteEntered;
            destination.MaximumCadencePerMinuteEntered = source.MaximumCadencePerMinuteEntered;
            destination.AveragePowerWattsEntered = source.AveragePowerWattsEntered;
            destination.MaximumPowerWattsEntered = source.MaximumPowerWattsEntered;
            // The GPS route and the distance track are built again with their own types. A null
            // source stays null, so a missing track is not turned into an empty one.
            destination.GPSRoute = source.GPSRoute != null ? new GPSRoute2(source.GPSRoute) : null;
            destination.DistanceMetersTrack = source.DistanceMetersTrack != null ? new DistanceDataTrack2(source.DistanceMetersTrack) : null;
            // CopyTrack gives the same null handling to the ten other numeric tracks.
            destination.ElevationMetersTrack = CopyTrack(source.ElevationMetersTrack);
            destination.HeartRatePerMinuteTrack = CopyTrack(source.HeartRatePerMinuteTrack);
            destination.CadencePerMinuteTrack = CopyTrack(source.CadencePerMinuteTrack);
            destination.PowerWattsTrack = CopyTrack(source.PowerWattsTrack);
            destination.TemperatureCelsiusTrack = CopyTrack(source.TemperatureCelsiusTrack);
            destination.VerticalOscillationMillimetersTrack = CopyTrack(source.VerticalOscillationMillimetersTrack);
            destination.GroundContactTimeMillisecondsTrack = CopyTrack(source.GroundContactTimeMillisecondsTrack);
            destination.LeftPowerPercentTrack = CopyTrack(source.LeftPowerPercentTrack);
            destination.TotalHemoglobinConcentrationTrack = CopyTrack(source.TotalHemoglobinConcentrationTrack);
            destination.SaturatedHemoglobinPercentTrack = CopyTrack(source.SaturatedHemoglobinPercentTrack);
        }

        /// <summary>
        /// Drops every recorded point, lap and pause after the time.
        /// </summary>
        public static void TrimAfterTime(IActivity activity, DateTime time)
        {
            // Points, laps and pauses right at the time are kept. Only those strictly after it go.
            Trim(activity, time, true);
        }

        /// <summary>
        /// Drops every recorded point, lap and pause before the time, and starts the activity at
        /// its first remaining point.
        /// </summary>
        public static void TrimBeforeTime(IActivity activity, DateTime time)
        {
            Trim(activity, time, false);
            // Starts the search at MaxValue, so any track start found is smaller.
            DateTime first = DateTime.MaxValue;
            foreach (ITimeDataSeries<float> track in NumericTracks(activity))
                if (track.Count > 0 && track.StartTime < first)
                    first = track.StartTime;
            // The GPS route is not in NumericTracks, so it is checked on its own.
            if (activity.GPSRoute != null && activity.GPSRoute.Count > 0 && activity.GPSRoute.StartTime < first)
                first = activity.GPSRoute.StartTime;
            // With no recorded points left at all, the activity starts at the cut time itself.
            activity.StartTime = first != DateTime.MaxValue ? first : time;
        }

        /// <summary>
        /// Sets the entered summary values from those calculated from the recorded data, so that
        /// switching to entered data starts from the current figures.
        /// </summary>
        public static void PrefillEnteredFromCalculated(IActivity activity, IZoneCategory climbZone)
        {
            // The figures come from the cached info for the activity, computed from its recorded
            // data.
            ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
            activity.TotalDistanceMetersEntered = (float)info.DistanceMeters;
            activity.TotalTimeEntered = info.Time;
            // Ascent and descent depend on the climb zone passed in, so different zones give
            // different entered figures.
            activity.TotalAscendMetersEntered = (float)info.TotalAscendingMeters(climbZone);
            activity.TotalDescendMetersEntered = (float)info.TotalDescendingMeters(climbZone);
            // TotalCalories is not set here; it keeps whatever value it had.
            activity.AverageHeartRatePerMinuteEntered = info.AverageHeartRate;
            activity.MaximumHeartRatePerMinuteEntered = info.MaximumHeartRate;
            activity.AverageCadencePerMinuteEntered = info.AverageCadence;
            activity.MaximumCadencePerMinuteEntered = info.MaximumCadence;
            activity.AveragePowerWattsEntered = info.AveragePower;
            activity.MaximumPowerWattsEntered = info.MaximumPower;
        }

        /// <summary>
        /// Adds to the logbook one activity made of the given ones in time order: the first one's
        /// details, every track, lap and pause joined, entered totals summed, and the time between
        /// two activities kept as a timer pause. Null when fewer than two activities are given.
        /// </summary>
        public static IActivity AddJoined(ILogbook logbook, IList<IActivity> activities)
        {
            // Null inputs and single activities return null before anything is added to the
            // logbook.
            if (logbook == null || activities == null || activities.Count < 2)
                return null;
            // Sorts a copy, so the caller's list keeps its order. List.Sort is not stable, so
            // activities with equal start times may come in either order.
            List<IActivity> sorted = new List<IActivity>(activities);
            sorted.Sort(delegate(IActivity a, IActivity b) { return a.StartTime.CompareTo(b.StartTime); });

            // The joined activity is added to the logbook at the earliest start and then takes the
            // earliest activity's details. The given activities stay in the logbook; nothing here
            // removes them.
            IActivity joined = logbook.Activities.Add(sorted[0].StartTime);
            CopyTo(sorted[0], joined);
            // CopyTo leaves custom data out, so the first activity's custom values are copied
            // separately through the logbook's field definitions.
            CustomDataFieldCollection.CopyTo(logbook, typeof(IActivity), sorted[0], joined);
            for (int i = 1; i < sorted.Count; i++)
            {
                IActivity next = sorted[i];
                // The end comes from the previous original activity, not from the joined one. For
                // example, an end of 10:30 and a next start of 11:00 add a pause from 10:30 to
                // 11:00. A next start of 10:20 overlaps and adds none.
                DateTime previousEnd = ActivityInfoCache.Instance.GetInfo(sorted[i - 1]).EndTime;
                // An end equal to DateTime.MinValue adds no pause.
                if (next.StartTime > previousEnd && previousEnd != DateTime.MinValue)
                    joined.TimerPauses.Add(new ValueRange<DateTime>(previousEnd, next.StartTime));
                // A newline goes between notes only when both sides have text. An empty note adds
                // nothing.
                if (joined.Notes.Length > 0 && next.Notes.Length > 0)
                    joined.Notes += Environment.NewLine;
                joined.Notes += next.Notes;
                // Equipment shared by several activities appears once in the joined one.
                foreach (IEquipmentItem item in next.EquipmentUsed)
                    if (!joined.EquipmentUsed.Contains(item))
                        joined.EquipmentUsed.Add(item);
                // Each lap is created in the joined activity with its own start and duration, then
                // filled by CopyLap.
                foreach (ILapInfo lap in next.Laps)
                    CopyLap(lap, joined.Laps.Add(lap.StartTime, lap.TotalTime));
                foreach (IValueRange<DateTime> pause in next.TimerPauses)
                    joined.TimerPauses.Add(new ValueRange<DateTime>(pause.Lower, pause.Upper));
                // Markers are appended with their values unchanged, with no offset from the
                // earlier activities' distance.
                foreach (float marker in next.DistanceMarkersMeters)
                    joined.DistanceMarkersMeters.Add(marker);

                // Only distance, time and calories are summed. Ascent, descent, heart rate,
                // cadence and power keep the first activity's entered values.
                joined.TotalDistanceMetersEntered += next.TotalDistanceMetersEntered;
                joined.TotalTimeEntered += next.TotalTimeEntered;
                joined.TotalCalories += next.TotalCalories;

                // Each join appends points to the joined activity's current track object and
                // assigns it back, which raises a change per track and per activity joined.
                joined.GPSRoute = JoinRoute(joined.GPSRoute, next.GPSRoute);
                // Passing true makes JoinTrack create a DistanceDataTrack2 when needed, which is
                // why the result can be cast back to IDistanceDataTrack.
                joined.DistanceMetersTrack = (IDistanceDataTrack)JoinTrack(joined.DistanceMetersTrack, next.DistanceMetersTrack, true);
                joined.ElevationMetersTrack = JoinTrack(joined.ElevationMetersTrack, next.ElevationMetersTrack, false);
                joined.HeartRatePerMinuteTrack = JoinTrack(joined.HeartRatePerMinuteTrack, next.HeartRatePerMinuteTrack, false);
                joined.CadencePerMinuteTrack = JoinTrack(joined.CadencePerMinuteTrack, next.CadencePerMinuteTrack, false);
                joined.PowerWattsTrack = JoinTrack(joined.PowerWattsTrack, next.PowerWattsTrack, false);
                joined.TemperatureCelsiusTrack = JoinTrack(joined.TemperatureCelsiusTrack, next.TemperatureCelsiusTrack, false);
                joined.VerticalOscillationMillimetersTrack = JoinTrack(joined.VerticalOscillationMillimetersTrack, next.VerticalOscillationMillimetersTrack, false);
                joined.GroundContactTimeMillisecondsTrack = JoinTrack(joined.GroundContactTimeMillisecondsTrack, next.GroundContactTimeMillisecondsTrack, false);
                joined.LeftPowerPercentTrack = JoinTrack(joined.LeftPowerPercentTrack, next.LeftPowerPercentTrack, false);
                joined.TotalHemoglobinConcentrationTrack = JoinTrack(joined.TotalHemoglobinConcentrationTrack, next.TotalHemoglobinConcentrationTrack, false);
                joined.SaturatedHemoglobinPercentTrack = JoinTrack(joined.SaturatedHemoglobinPercentTrack, next.SaturatedHemoglobinPercentTrack, false);
            }
            return joined;
        }

        /// <summary>
        /// Fills a lap that already exists. Its start and duration were set when it was added.
        /// </summary>
        private static void CopyLap(ILapInfo source, ILapInfo copy)
        {
            copy.TotalDistanceMeters = source.TotalDistanceMeters;
            copy.ElevationChangeMeters = source.ElevationChangeMeters;
            copy.TotalCalories = source.TotalCalories;
            copy.AverageHeartRatePerMinute = source.AverageHeartRatePerMinute;
            copy.AverageCadencePerMinute = source.AverageCadencePerMinute;
            copy.AveragePowerWatts = source.AveragePowerWatts;
            // The maxima are set only when the copy is the concrete LapInfo; other ILapInfo copies
            // keep their own maxima.
            LapInfo lapCopy = copy as LapInfo;
            if (lapCopy != null)
            {
                lapCopy.MaximumHeartRatePerMinute = source.MaximumHeartRatePerMinute;
                lapCopy.MaximumCadencePerMinute = source.MaximumCadencePerMinute;
                lapCopy.MaximumPowerWatts = source.MaximumPowerWatts;
            }
            copy.Rest = source.Rest;
            copy.Notes = source.Notes;
            // Pool lengths are appended to the copy's lengths without clearing them first. In this
            // file the copy is always a lap that was just added.
            foreach (IPoolLengthInfo length in source.PoolLengths)
            {
                IPoolLengthInfo lengthCopy = copy.PoolLengths.Add(length.StartTime, length.TotalTime);
                lengthCopy.TotalDistanceMeters = length.TotalDistanceMeters;
                lengthCopy.DistanceUnits = length.DistanceUnits;
                lengthCopy.StrokeCount = length.StrokeCount;
                lengthCopy.StrokeType = length.StrokeType;
            }
        }

        private static INumericTimeDataSeries CopyTrack(INumericTimeDataSeries track)
        {
            // A null track stays null rather than becoming an empty series.
            return track != null ? new NumericTimeDataSeries2(track) : null;
        }

        /// <summary>
        /// Gathers the numeric tracks that are set, so Trim and TrimBeforeTime can treat them
        /// alike.
        /// </summary>
        private static IList<INumericTimeDataSeries> NumericTracks(IActivity activity)
        {
            List<INumericTimeDataSeries> tracks = new List<INumericTimeDataSeries>();
            // The distance track is included with the others. The GPS route is a different type
            // and is handled separately.
            INumericTimeDataSeries[] all = new INumericTimeDataSeries[] {
                activity.DistanceMetersTrack, activity.ElevationMetersTrack, activity.HeartRatePerMinuteTrack,
                activity.CadencePerMinuteTrack, activity.PowerWattsTrack, activity.TemperatureCelsiusTrack,
                activity.VerticalOscillationMillimetersTrack, activity.GroundContactTimeMillisecondsTrack,
                activity.LeftPowerPercentTrack, activity.TotalHemoglobinConcentrationTrack,
                activity.SaturatedHemoglobinPercentTrack };
            foreach (INumericTimeDataSeries track in all)
                if (track != null)
                    tracks.Add(track);
            return tracks;
        }

        /// <summary>
        /// The same steps run on the numeric tracks and the GPS route: interpolate at the cut,
        /// remove the points beyond it, then add the cut point when needed. After that, laps and
        /// pauses beyond the cut are removed.
        /// </summary>
        private static void Trim(IActivity activity, DateTime time, bool after)
        {
            // A point interpolated at the cut is added where none was recorded, so the data between
            // the two points around it stays on both sides.
            foreach (INumericTimeDataSeries track in NumericTracks(activity))
            {
                // The value at the cut is taken before any removal, while the points on both sides
                // of it still exist.
                ITimeValueEntry<float> cut = track.GetInterpolatedValue(time);
                // The loop runs from the end, so removing at index i does not shift the entries
                // not yet checked.
                for (int i = track.Count - 1; i >= 0; i--)
                {
                    DateTime t = track.EntryDateTime(track[i]);
                    // The test is strict, so a point exactly at the cut time is kept.
                    if (after ? t > time : t < time)
                        track.RemoveAt(i);
                }
                // The cut point is added only when the remaining end has no point exactly at the
                // time, or nothing remains. For example, with points at 10:00 and 10:10 and a cut
                // after 10:05, the 10:10 point goes and a 10:05 point with the interpolated value
                // is added.
                if (cut != null && (track.Count == 0 || track.EntryDateTime(track[after ? track.Count - 1 : 0]) != time))
                    track.Add(time, cut.Value);
            }
            if (activity.GPSRoute != null)
            {
                // When interpolation yields null, no point is added at the cut.
                ITimeValueEntry<IGPSPoint> cut = activity.GPSRoute.GetInterpolatedValue(time);
                for (int i = activity.GPSRoute.Count - 1; i >= 0; i--)
                {
                    DateTime t = activity.GPSRoute.EntryDateTime(activity.GPSRoute[i]);
                    if (after ? t > time : t < time)
                        activity.GPSRoute.RemoveAt(i);
                }
                if (cut != null && (activity.GPSRoute.Count == 0 || activity.GPSRoute.EntryDateTime(activity.GPSRoute[after ? activity.GPSRoute.Count - 1 : 0]) != time))
                    activity.GPSRoute.Add(time, cut.Value);
            }
            // Iterates over a copy, so removing from activity.Laps does not change the sequence
            // being walked.
            List<ILapInfo> laps = new List<ILapInfo>(activity.Laps);
            foreach (ILapInfo lap in laps)
                if (after ? lap.StartTime > time : lap.StartTime + lap.TotalTime < time)
                    activity.Laps.Remove(lap);
            for (int i = activity.TimerPauses.Count - 1; i >= 0; i--)
            {
                IValueRange<DateTime> pause = activity.TimerPauses[i];
                // Pauses follow the same rule as laps: one that spans the cut is kept unchanged.
                if (after ? pause.Lower > time : pause.Upper < time)
                    activity.TimerPauses.RemoveAt(i);
            }
        }

        /// <summary>
        /// The first route is changed in place and returned. A new GPSRoute2 is made only when
        /// first is null.
        /// </summary>
        private static IGPSRoute JoinRoute(IGPSRoute first, IGPSRoute second)
        {
            // With nothing to add, first is returned as it is, even when it is null.
            if (second == null || second.Count == 0)
                return first;
            IGPSRoute joined = first != null ? first : new GPSRoute2();
            for (int i = 0; i < second.Count; i++)
            {
                DateTime time = second.EntryDateTime(second[i]);
                // Only points later than the last joined point are added. Where the second route
                // overlaps the first, its earlier points are dropped.
                if (joined.Count == 0 || time > joined.EntryDateTime(joined[joined.Count - 1]))
                    joined.Add(time, second[i].Value);
            }
            return joined;
        }

        /// <summary>
        /// Appends the points of the second track that come after the first one's last point. A
        /// distance track continues from the first one's last distance.
        /// </summary>
        private static INumericTimeDataSeries JoinTrack(INumericTimeDataSeries first, INumericTimeDataSeries second, bool distance)
        {
            if (second == null || second.Count == 0)
                return first;
            // A missing first track is created with the type the caller asked for. Otherwise the
            // first track object itself receives the points.
            INumericTimeDataSeries joined = first != null ? first : (distance ? (INumericTimeDataSeries)new DistanceDataTrack2() : new NumericTimeDataSeries2());
            // The offset moves the second track so its first value equals the first track's last
            // value. For example, last 5000 and second starting at 0 gives offset 5000, so a later
            // 120 becomes 5120. Non-distance tracks use 0.
            float offset = distance && joined.Count > 0 ? joined[joined.Count - 1].Value - second[0].Value : 0;
            for (int i = 0; i < second.Count; i++)
            {
                DateTime time = second.EntryDateTime(second[i]);
                // As with routes, points not after the joined track's last point are skipped.
                if (joined.Count == 0 || time > joined.EntryDateTime(joined[joined.Count - 1]))
                    joined.Add(time, second[i].Value + offset);
            }
            return joined;
        }

        #endregion

        #region Xml

        /// <summary>
        /// Reads the activity; the logbook must be set first (its categories and custom field
        /// definitions are looked up). False when the element has no reference id.
        /// </summary>
        public bool ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
        {
            // A missing attribute gives "", which makes the method return false at the end, though
            // all the other parts are still read.
            referenceId = node.GetAttribute(xmlTags.referenceId);
            // With no attribute, the start time the constructor gave is kept. A value whose kind
            // is not Utc is converted, so the field stays UTC.
            startTime = XmlUtils.ReadAttrib(node, xmlTags.startTime, startTime);
            if (startTime.Kind != DateTimeKind.Utc)
                startTime = startTime.ToUniversalTime();
            // The offset is stored in seconds. For example, 7200 reads as +2:00, and a missing
            // attribute keeps the constructor's offset.
            timeZoneUtcOffset = TimeSpan.FromSeconds(XmlUtils.ReadAttrib(node, xmlTags.timeZoneUtcOffset, timeZoneUtcOffset.TotalSeconds));
            hasStartTime = XmlUtils.ReadAttrib(node, xmlTags.hasStartTime, true);
            // GetAttribute returns "" for a missing attribute, so these fields never become null
            // even though the setters are bypassed.
            name = node.GetAttribute(xmlTags.name);
            location = node.GetAttribute(xmlTags.location);
            notes = node.GetAttribute(xmlTags.notes);
            string categoryId = node.GetAttribute(xmlTags.categoryReferenceId);
            // The category is looked up only when an id is stored and the logbook is set;
            // otherwise the current category stays.
            if (categoryId.Length > 0 && logbook != null)
                category = ActivityCategory.FindCategoryById(logbook.ActivityCategories, categoryId);
            intensity = XmlUtils.ReadAttrib(node, xmlTags.intensity, 0);
            useEnteredData = XmlUtils.ReadAttrib(node, xmlTags.useEnteredData, false);
            // The fields are set directly, so reading these values raises no PropertyChanged
            // events.
            totalDistanceMetersEntered = XmlUtils.ReadFloatAttrib(node, xmlTags.totalDistance, 0);
            totalTimeEntered = TimeSpan.FromSeconds(XmlUtils.ReadAttrib(node, xmlTags.totalTime, 0.0));
            totalCalories = XmlUtils.ReadFloatAttrib(node, xmlTags.totalCalories, 0);
            totalAscendMetersEntered = XmlUtils.ReadFloatAttrib(node, xmlTags.totalAscend, 0);
            totalDescendMetersEntered = XmlUtils.ReadFloatAttrib(node, xmlTags.totalDescend, 0);
            averageHeartRatePerMinuteEntered = XmlUtils.ReadFloatAttrib(node, xmlTags.averageHeartRate, 0);
            maximumHeartRatePerMinuteEntered = XmlUtils.ReadFloatAttrib(node, xmlTags.maximumHeartRate, 0);
            averageCadencePerMinuteEntered = XmlUtils.ReadFloatAttrib(node, xmlTags.averageCadence, 0);
            maximumCadencePerMinuteEntered = XmlUtils.ReadFloatAttrib(node, xmlTags.maximumCadence, 0);
            averagePowerWattsEntered = XmlUtils.ReadFloatAttrib(node, xmlTags.averagePower, 0);
            maximumPowerWattsEntered = XmlUtils.ReadFloatAttrib(node, xmlTags.maximumPower, 0);

            XmlElement weatherNode = (XmlElement)node.SelectSingleNode("ns:" + xmlTags.Weather, nsmgr);
            if (weatherNode != null)
                CopyWeatherInfo(WeatherInfo.ReadXml(xmlDoc, nsmgr, weatherNode), weather);

            // Laps are cleared first, so a second read does not add to laps already present.
            laps.Clear();
            foreach (XmlElement lapNode in node.SelectNodes("ns:" + xmlTags.Laps + "/ns:" + xmlTags.Lap, nsmgr))
            {
                // A lap without a start attribute defaults to the activity's start time; either
                // way the start is converted to UTC.
                LapInfo lap = new LapInfo(XmlUtils.ReadAttrib(lapNode, xmlTags.startTime, startTime).ToUniversalTime(),
                    TimeSpan.FromSeconds(XmlUtils.ReadAttrib(lapNode, xmlTags.totalTime, 0.0)));
                // Lap values default to NaN, so values left out by WriteFloat come back as unset
                // rather than as 0.
                lap.TotalDistanceMeters = XmlUtils.ReadFloatAttrib(lapNode, xmlTags.totalDistance, float.NaN);
                lap.ElevationChangeMeters = XmlUtils.ReadFloatAttrib(lapNode, xmlTags.elevationChange, float.NaN);
                lap.TotalCalories = XmlUtils.ReadFloatAttrib(lapNode, xmlTags.totalCalories, float.NaN);
                lap.AverageHeartRatePerMinute = XmlUtils.ReadFloatAttrib(lapNode, xmlTags.averageHeartRate, float.NaN);
                lap.MaximumHeartRatePerMinute = XmlUtils.ReadFloatAttrib(lapNode, xmlTags.maximumHeartRate, float.NaN);
                lap.AverageCadencePerMinute = XmlUtils.ReadFloatAttrib(lapNode, xmlTags.averageCadence, float.NaN);
                lap.MaximumCadencePerMinute = XmlUtils.ReadFloatAttrib(lapNode, xmlTags.maximumCadence, float.NaN);
                lap.AveragePowerWatts = XmlUtils.ReadFloatAttrib(lapNode, xmlTags.averagePower, float.NaN);
                lap.MaximumPowerWatts = XmlUtils.ReadFloatAttrib(lapNode, xmlTags.maximumPower, float.NaN);
                lap.Rest = XmlUtils.ReadAttrib(lapNode, xmlTags.rest, false);
                lap.Notes = lapNode.GetAttribute(xmlTags.notes);
                foreach (XmlElement lengthNode in lapNode.SelectNodes("ns:" + xmlTags.PoolLengths + "/ns:" + xmlTags.PoolLength, nsmgr))
                {
                    // A length without its own start takes its lap's start. Units and stroke type
                    // fall back to Meter and Unknown when missing.
                    IPoolLengthInfo length = lap.PoolLengths.Add(XmlUtils.ReadAttrib(lengthNode, xmlTags.startTime, lap.StartTime),
                        TimeSpan.FromSeconds(XmlUtils.ReadAttrib(lengthNode, xmlTags.totalTime, 0.0)));
                    length.TotalDistanceMeters = XmlUtils.ReadFloatAttrib(lengthNode, xmlTags.totalDistance, 0);
                    length.DistanceUnits = XmlUtils.ReadEnumAttrib<Length.Units>(lengthNode, xmlTags.distanceUnits, Length.Units.Meter);
                    length.StrokeCount = XmlUtils.ReadAttrib(lengthNode, xmlTags.strokeCount, 0);
                    length.StrokeType = XmlUtils.ReadEnumAttrib<SwimStroke.Type>(lengthNode, xmlTags.strokeType, SwimStroke.Type.Unknown);
                }
                // Adding through laps, like the marker and custom data changes below, goes through
                // OnPropertyChanged and may stamp the modified time while reading.
                laps.Add(lap);
            }

            distanceMarkersMeters.Clear();
            foreach (XmlElement markerNode in node.SelectNodes("ns:" + xmlTags.DistanceMarkers + "/ns:" + xmlTags.Marker, nsmgr))
            {
                // A marker without a meters attribute reads as NaN and is skipped.
                float meters = XmlUtils.ReadFloatAttrib(markerNode, xmlTags.meters, float.NaN);
                if (!float.IsNaN(meters))
                    distanceMarkersMeters.Add(meters);
            }

            timerPauses.Clear();
            // Both pause attributes are required: XmlConvert.ToDateTime throws on an empty string,
            // which ends the read.
            foreach (XmlElement pauseNode in node.SelectNodes("ns:" + xmlTags.TimerPauses + "/ns:" + xmlTags.Pause, nsmgr))
                timerPauses.Add(new ValueRange<DateTime>(
                    XmlConvert.ToDateTime(pauseNode.GetAttribute(xmlTags.start), XmlDateTimeSerializationMode.Utc),
                    XmlConvert.ToDateTime(pauseNode.GetAttribute(xmlTags.end), XmlDateTimeSerializationMode.Utc)));

            XmlElement gpsNode = (XmlElement)node.SelectSingleNode("ns:" + xmlTags.GPSRoute, nsmgr);
            // The route is cleared first, so a previous route does not stay when the element is
            // missing or unreadable.
            gpsRoute = null;
            if (gpsNode != null)
            {
                GPSRoute2 route = new GPSRoute2();
                // A route is kept only when it reads successfully and has at least one point.
                if (GPSRouteIO.ReadXml(route, xmlDoc, nsmgr, gpsNode) && route.Count > 0)
                    gpsRoute = route;
            }
            // The concrete track is kept in its own variable, because ReadTrack returns
            // INumericTimeDataSeries while the field needs IDistanceDataTrack.
            DistanceDataTrack2 distance = new DistanceDataTrack2();
            distanceMetersTrack = ReadTrack(xmlDoc, nsmgr, node, PropertyName.DistanceMetersTrack, distance) != null ? distance : null;
            // Each track is read from the element named by its PropertyName value and is null when
            // missing, unreadable or empty.
            elevationMetersTrack = ReadTrack(xmlDoc, nsmgr, node, PropertyName.ElevationMetersTrack, new NumericTimeDataSeries2());
            heartRatePerMinuteTrack = ReadTrack(xmlDoc, nsmgr, node, PropertyName.HeartRatePerMinuteTrack, new NumericTimeDataSeries2());
            cadencePerMinuteTrack = ReadTrack(xmlDoc, nsmgr, node, PropertyName.CadencePerMinuteTrack, new NumericTimeDataSeries2());
            powerWattsTrack = ReadTrack(xmlDoc, nsmgr, node, PropertyName.PowerWattsTrack, new NumericTimeDataSeries2());
            temperatureCelsiusTrack = ReadTrack(xmlDoc, nsmgr, node, PropertyName.TemperatureCelsiusTrack, new NumericTimeDataSeries2());
            verticalOscillationMillimetersTrack = ReadTrack(xmlDoc, nsmgr, node, PropertyName.VerticalOscillationMillimetersTrack, new NumericTimeDataSeries2());
            groundContactTimeMillisecondsTrack = ReadTrack(xmlDoc, nsmgr, node, PropertyName.GroundContactTimeMillisecondsTrack, new NumericTimeDataSeries2());
            leftPowerPercentTrack = ReadTrack(xmlDoc, nsmgr, node, PropertyName.LeftPowerPercentTrack, new NumericTimeDataSeries2());
            totalHemoglobinConcentrationTrack = ReadTrack(xmlDoc, nsmgr, node, PropertyName.TotalHemoglobinConcentrationTrack, new NumericTimeDataSeries2());
            saturatedHemoglobinPercentTrack = ReadTrack(xmlDoc, nsmgr, node, PropertyName.SaturatedHemoglobinPercentTrack, new NumericTimeDataSeries2());

            XmlElement extensionDataNode = (XmlElement)node.SelectSingleNode("ns:" + xmlTags.ExtensionData, nsmgr);
            if (extensionDataNode != null)
            {
                ExtensionData data = new ExtensionData();
                // The new data replaces the constructor's only when it reads successfully;
                // otherwise the empty one stays hooked up.
                if (data.ReadXml(xmlDoc, nsmgr, extensionDataNode))
                    SetExtensionData(data);
            }

            XmlNodeList valueNodes = node.SelectNodes("ns:" + xmlTags.CustomData + "/ns:" + xmlTags.Value, nsmgr);
            // Without a logbook there are no definitions to match, so stored custom values are
            // skipped.
            if (valueNodes.Count > 0 && logbook != null)
            {
                IDictionary<string, ICustomDataFieldDefinition> fieldMapping = new Dictionary<string, ICustomDataFieldDefinition>();
                foreach (ICustomDataFieldDefinition definition in CustomDataFieldDefinition.FieldDefinitionsForObjectType(logbook.CustomDataFieldDefinitions, typeof(IActivity)))
                    fieldMapping[definition.Id.ToString()] = definition;
                foreach (XmlElement valueNode in valueNodes)
                {
                    ICustomDataFieldDefinition definition;
                    // Values whose field id matches no IActivity definition in the logbook are
                    // dropped.
                    if (fieldMapping.TryGetValue(valueNode.GetAttribute(xmlTags.customDataField), out definition))
                    {
                        object value = definition.DataType.LoadValue(valueNode);
                        // A value that loads as null is not stored.
                        if (value != null)
                            customDataFieldCollection.SetCustomDataValue(this, definition, value);
                    }
                }
            }

            // Read last, so the stored times win over the stamps made while reading.
            metadata = ItemMetadata.ReadXml(xmlDoc, nsmgr, (XmlElement)node.SelectSingleNode("ns:" + xmlTags.Metadata, nsmgr));
            // Success rests only on the reference id. Values that could not be read have already
            // fallen back to their defaults.
            return referenceId.Length > 0;
        }

        /// <summary>
        /// Writes the activity; unset values (NaN, empty) and missing tracks are left out.
        /// </summary>
        public void WriteXml(XmlDocument xmlDoc, XmlElement node)
        {
            node.SetAttribute(xmlTags.referenceId, referenceId);
            // The start time and the pause and length times are written in UTC form, to match
            // ReadXml.
            node.SetAttribute(xmlTags.startTime, XmlConvert.ToString(startTime, XmlDateTimeSerializationMode.Utc));
            // The offset is written as seconds, which is what ReadXml expects.
            node.SetAttribute(xmlTags.timeZoneUtcOffset, XmlConvert.ToString(timeZoneUtcOffset.TotalSeconds));
            node.SetAttribute(xmlTags.hasStartTime, XmlConvert.ToString(hasStartTime));
            // Empty strings are left out; ReadXml gets "" back for them from GetAttribute.
            if (name.Length > 0) node.SetAttribute(xmlTags.name, name);
            if (location.Length > 0) node.SetAttribute(xmlTags.location, location);
            if (notes.Length > 0) node.SetAttribute(xmlTags.notes, notes);
            if (category != null) node.SetAttribute(xmlTags.categoryReferenceId, category.ReferenceId);
            node.SetAttribute(xmlTags.intensity, XmlConvert.ToString(intensity));
            node.SetAttribute(xmlTags.useEnteredData, XmlConvert.ToString(useEnteredData));
            // NaN entered values are left out and read back as 0; zeros are written.
            WriteFloat(node, xmlTags.totalDistance, totalDistanceMetersEntered);
            node.SetAttribute(xmlTags.totalTime, XmlConvert.ToString(totalTimeEntered.TotalSeconds));
            WriteFloat(node, xmlTags.totalCalories, totalCalories);
            WriteFloat(node, xmlTags.totalAscend, totalAscendMetersEntered);
            WriteFloat(node, xmlTags.totalDescend, totalDescendMetersEntered);
            WriteFloat(node, xmlTags.averageHeartRate, averageHeartRatePerMinuteEntered);
            WriteFloat(node, xmlTags.maximumHeartRate, maximumHeartRatePerMinuteEntered);
            WriteFloat(node, xmlTags.averageCadence, averageCadencePerMinuteEntered);
            WriteFloat(node, xmlTags.maximumCadence, maximumCadencePerMinuteEntered);
            WriteFloat(node, xmlTags.averagePower, averagePowerWattsEntered);
            WriteFloat(node, xmlTags.maximumPower, maximumPowerWattsEntered);

            // Metadata is always written, even when other parts are left out.
            XmlElement metadataNode = xmlDoc.CreateElement(xmlTags.Metadata);
            node.AppendChild(metadataNode);
            ItemMetadata.WriteXml(metadata, xmlDoc, metadataNode);

            // Weather with no content is left out, and ReadXml then keeps the current weather.
            if (!weather.IsEmpty)
            {
                XmlElement weatherNode = xmlDoc.CreateElement(xmlTags.Weather);
                node.AppendChild(weatherNode);
                WeatherInfo.WriteXml(weather, xmlDoc, weatherNode);
            }

            // Laps, markers, pauses and the route each get a wrapper element only when they have
            // entries. ReadXml treats a missing wrapper as empty.
            if (laps.Count > 0)
            {
                XmlElement lapsNode = xmlDoc.CreateElement(xmlTags.Laps);
                node.AppendChild(lapsNode);
                foreach (ILapInfo lap in laps)
                {
                    XmlElement lapNode = xmlDoc.CreateElement(xmlTags.Lap);
                    lapsNode.AppendChild(lapNode);
                    lapNode.SetAttribute(xmlTags.startTime, XmlConvert.ToString(lap.StartTime, XmlDateTimeSerializationMode.Utc));
                    lapNode.SetAttribute(xmlTags.totalTime, XmlConvert.ToString(lap.TotalTime.TotalSeconds));
                    // Unset lap values are NaN and are left out, so they stay unset after reading.
                    WriteFloat(lapNode, xmlTags.totalDistance, lap.TotalDistanceMeters);
                    WriteFloat(lapNode, xmlTags.elevationChange, lap.ElevationChangeMeters);
                    WriteFloat(lapNode, xmlTags.totalCalories, lap.TotalCalories);
                    WriteFloat(lapNode, xmlTags.averageHeartRate, lap.AverageHeartRatePerMinute);
                    WriteFloat(lapNode, xmlTags.maximumHeartRate, lap.MaximumHeartRatePerMinute);
                    WriteFloat(lapNode, xmlTags.averageCadence, lap.AverageCadencePerMinute);
                    WriteFloat(lapNode, xmlTags.maximumCadence, lap.MaximumCadencePerMinute);
                    WriteFloat(lapNode, xmlTags.averagePower, lap.AveragePowerWatts);
                    WriteFloat(lapNode, xmlTags.maximumPower, lap.MaximumPowerWatts);
                    // Rest is written only when true; ReadXml takes false when it is missing.
                    if (lap.Rest) lapNode.SetAttribute(xmlTags.rest, XmlConvert.ToString(true));
                    if (lap.Notes.Length > 0) lapNode.SetAttribute(xmlTags.notes, lap.Notes);
                    if (lap.PoolLengths.Count > 0)
                    {
                        XmlElement lengthsNode = xmlDoc.CreateElement(xmlTags.PoolLengths);
                        lapNode.AppendChild(lengthsNode);
                        foreach (IPoolLengthInfo length in lap.PoolLengths)
                        {
                            XmlElement lengthNode = xmlDoc.CreateElement(xmlTags.PoolLength);
                            lengthsNode.AppendChild(lengthNode);
                            lengthNode.SetAttribute(xmlTags.startTime, XmlConvert.ToString(length.StartTime, XmlDateTimeSerializationMode.Utc));
                            lengthNode.SetAttribute(xmlTags.totalTime, XmlConvert.ToString(length.TotalTime.TotalSeconds));
                            WriteFloat(lengthNode, xmlTags.totalDistance, length.TotalDistanceMeters);
                            // Units and stroke type are written as enum names, which
                            // ReadEnumAttrib parses back.
                            lengthNode.SetAttribute(xmlTags.distanceUnits, length.DistanceUnits.ToString());
                            lengthNode.SetAttribute(xmlTags.strokeCount, XmlConvert.ToString(length.StrokeCount));
                            lengthNode.SetAttribute(xmlTags.strokeType, length.StrokeType.ToString());
                        }
                    }
                }
            }

            if (distanceMarkersMeters.Count > 0)
            {
                XmlElement markersNode = xmlDoc.CreateElement(xmlTags.DistanceMarkers);
                node.AppendChild(markersNode);
                foreach (float meters in distanceMarkersMeters)
                {
                    XmlElement markerNode = xmlDoc.CreateElement(xmlTags.Marker);
                    markersNode.AppendChild(markerNode);
                    // Markers are written as they stand; ReadXml drops any that read back as NaN.
                    markerNode.SetAttribute(xmlTags.meters, XmlConvert.ToString(meters));
                }
            }

            if (timerPauses.Count > 0)
            {
                XmlElement pausesNode = xmlDoc.CreateElement(xmlTags.TimerPauses);
                node.AppendChild(pausesNode);
                foreach (IValueRange<DateTime> pause in timerPauses)
                {
                    XmlElement pauseNode = xmlDoc.CreateElement(xmlTags.Pause);
                    pausesNode.AppendChild(pauseNode);
                    pauseNode.SetAttribute(xmlTags.start, XmlConvert.ToString(pause.Lower, XmlDateTimeSerializationMode.Utc));
                    pauseNode.SetAttribute(xmlTags.end, XmlConvert.ToString(pause.Upper, XmlDateTimeSerializationMode.Utc));
                }
            }

            // An empty route is not written, so it comes back as null.
            if (gpsRoute != null && gpsRoute.Count > 0)
            {
                XmlElement gpsNode = xmlDoc.CreateElement(xmlTags.GPSRoute);
                node.AppendChild(gpsNode);
                GPSRouteIO.WriteXml(gpsRoute, xmlDoc, gpsNode, true);
            }
            // Each track goes under the element named by its PropertyName value; null and empty
            // tracks are skipped.
            WriteTrack(xmlDoc, node, PropertyName.DistanceMetersTrack, distanceMetersTrack);
            WriteTrack(xmlDoc, node, PropertyName.ElevationMetersTrack, elevationMetersTrack);
            WriteTrack(xmlDoc, node, PropertyName.HeartRatePerMinuteTrack, heartRatePerMinuteTrack);
            WriteTrack(xmlDoc, node, PropertyName.CadencePerMinuteTrack, cadencePerMinuteTrack);
            WriteTrack(xmlDoc, node, PropertyName.PowerWattsTrack, powerWattsTrack);
            WriteTrack(xmlDoc, node, PropertyName.TemperatureCelsiusTrack, temperatureCelsiusTrack);
            WriteTrack(xmlDoc, node, PropertyName.VerticalOscillationMillimetersTrack, verticalOscillationMillimetersTrack);
            WriteTrack(xmlDoc, node, PropertyName.GroundContactTimeMillisecondsTrack, groundContactTimeMillisecondsTrack);
            WriteTrack(xmlDoc, node, PropertyName.LeftPowerPercentTrack, leftPowerPercentTrack);
            WriteTrack(xmlDoc, node, PropertyName.TotalHemoglobinConcentrationTrack, totalHemoglobinConcentrationTrack);
            WriteTrack(xmlDoc, node, PropertyName.SaturatedHemoglobinPercentTrack, saturatedHemoglobinPercentTrack);

            // Extension data is written only when it holds something.
            if (!extensionData.Empty)
            {
                XmlElement extensionDataNode = xmlDoc.CreateElement(xmlTags.ExtensionData);
                node.AppendChild(extensionDataNode);
                extensionData.WriteXml(xmlDoc, extensionDataNode);
            }

            if (customDataFieldCollection.Data.Count > 0)
            {
                XmlElement customDataNode = xmlDoc.CreateElement(xmlTags.CustomData);
                node.AppendChild(customDataNode);
                foreach (KeyValuePair<ICustomDataFieldDefinition, object> data in customDataFieldCollection.Data)
                {
                    XmlElement valueNode = xmlDoc.CreateElement(xmlTags.Value);
                    customDataNode.AppendChild(valueNode);
                    // Each value is tied to its field by the definition's Id, and the field's data
                    // type writes the value itself.
                    valueNode.SetAttribute(xmlTags.customDataField, data.Key.Id.ToString());
                    data.Key.DataType.StoreValue(valueNode, data.Value);
                }
            }
        }

        private static void WriteFloat(XmlElement node, string attribute, float value)
        {
            // NaN marks an unset value and produces no attribute; every other value, 0 included,
            // is written.
            if (!float.IsNaN(value))
                node.SetAttribute(attribute, XmlConvert.ToString(value));
        }

        private static INumericTimeDataSeries ReadTrack(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node, string name, INumericTimeDataSeries track)
        {
            // The element is looked up by name with the "ns" prefix from nsmgr.
            XmlElement trackNode = (XmlElement)node.SelectSingleNode("ns:" + name, nsmgr);
            if (trackNode == null)
                return null;
            // A failed read or an empty track gives null, so callers store no empty tracks.
            if (!NumericTimeDataSeriesIO.ReadXml(track, xmlDoc, nsmgr, trackNode) || track.Count == 0)
                return null;
            return track;
        }

        private static void WriteTrack(XmlDocument xmlDoc, XmlElement node, string name, INumericTimeDataSeries track)
        {
            // Null and empty tracks write nothing, so both read back as null.
            if (track == null || track.Count == 0)
                return;
            XmlElement trackNode = xmlDoc.CreateElement(name);
            node.AppendChild(trackNode);
            NumericTimeDataSeriesIO.WriteXml(track, xmlDoc, trackNode, true);
        }

        #endregion

        public override string ToString()
        {
            // Returns the reference id, which is unique per activity, instead of the name, which
            // may be empty.
            return referenceId;
        }
    }
}
