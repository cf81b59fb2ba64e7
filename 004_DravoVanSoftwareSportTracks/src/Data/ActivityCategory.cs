/*
 * Models a tree of activity categories in which each node either inherits its speed, calorie and
 * zone settings from its parent or keeps its own, and separately either follows the system length
 * units or keeps its own. Getters resolve inherited values at read time by asking Parent, which in
 * turn may ask its own parent. Setters for inheritable settings throw unless UseParentSettings is
 * false, so callers must switch inheritance off before assigning them. Every change passes through
 * OnPropertyChanged, which stamps the metadata modified time (except while the logbook is loading)
 * and raises PropertyChanged. ReadXml and WriteXml persist the tree recursively, and static
 * helpers flatten it, search it and build path strings from it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Data
{

    /// <summary>
    /// A category and its parent are linked both ways: parent points up, and the parent's
    /// SubCategories list holds the child. SetParentNoPrefill keeps the two sides in step, so code
    /// that re-parents a category should go through Parent or SetParentNoPrefill rather than
    /// editing either side alone.
    /// </summary>
    internal class ActivityCategory : IActivityCategory, INotifyPropertyChanged, IExtensionData, IComparable
    {
        /// <summary>
        /// Holds plugin-keyed data; it is only replaced through the private SetExtensionData so
        /// that the DataChanged subscription follows the current object.
        /// </summary>
        private ExtensionData extensionData;
        private ILogbook logbook;
        private string referenceId;
        /// <summary>
        /// When true, name holds a resource key rather than display text, and the Name getter looks
        /// the key up in the resources.
        /// </summary>
        private bool resourceIdName;
        private IActivityCategory parent;
        /// <summary>
        /// Owned by this category and created with this category as its owner, so
        /// ActivityCategoryList.Add can attach new children to it.
        /// </summary>
        private ActivityCategoryList subCategories;
        private bool useAdvancedSpeedOptions;
        /// <summary>
        /// Speed in metres per second below which the category is treated as stopped; the setter
        /// stores anything under 0.02 as 0.
        /// </summary>
        private float stoppedSpeed;
        private ICalorieCalculationMethod calorieCalculationMethod;
        /// <summary>
        /// Options string that belongs to the current calorie calculation method; it is cleared
        /// whenever a different method is set.
        /// </summary>
        private string calorieCalculationOptions;
        private IZoneCategory speedZone;
        private IZoneCategory heartRateZone;
        /// <summary>
        /// The four extension accessors delegate to the current ExtensionData object, so a
        /// replacement made by ReadXml takes effect for all of them.
        /// </summary>
        public byte[] GetExtensionData(System.Guid id)
        {
            return extensionData.GetExtensionData(id);
        }
        public string GetExtensionText(System.Guid id)
        {
            return extensionData.GetExtensionText(id);
        }
        public void SetExtensionData(System.Guid id, byte[] data)
        {
            extensionData.SetExtensionData(id, data);
        }
        public void SetExtensionText(System.Guid id, string text)
        {
            extensionData.SetExtensionText(id, text);
        }
        /// <summary>
        /// Moves the DataChanged subscription from the old object to the new one, so edits to a
        /// discarded ExtensionData no longer mark this category as changed.
        /// </summary>
        private void SetExtensionData(ExtensionData extensionData)
        {
            if (this.extensionData != null)
            {
                this.extensionData.DataChanged -= new EventHandler(OnExtensionDataDataChanged);
            }
            this.extensionData = extensionData;
            if (this.extensionData != null)
            {
                this.extensionData.DataChanged += new EventHandler(OnExtensionDataDataChanged);
            }
        }
        /// <summary>
        /// Turns any change inside the extension data into an "ExtensionData" property change,
        /// which also updates the modified time.
        /// </summary>
        private void OnExtensionDataDataChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("ExtensionData");
        }

        /// <summary>
        /// Creates an unnamed category with a fresh reference id by chaining to the two-argument
        /// constructor with an empty name.
        /// </summary>
        public ActivityCategory(ILogbook logbook)
            : this(logbook, "")
        {

        }

        /// <summary>
        /// Default values below apply until a Parent is set or ReadXml overwrites them;
        /// useParentSettings starts true, so a new category inherits by default.
        /// </summary>
        private ItemMetadata metadata = new ItemMetadata();
        private string name = "";
        private bool useParentSettings = true;
        private DravoVanSoftware.Common.Data.Measurement.Speed.Units speedUnits = DravoVanSoftware.Common.Data.Measurement.Speed.Units.Speed;
        /// <summary>
        /// Pace and speed distances start at DefaultSpeedLength (1 km); they are only used while
        /// advanced speed options are on.
        /// </summary>
        private DravoVanSoftware.Common.Data.Measurement.Length paceDistance = DefaultSpeedLength;
        private DravoVanSoftware.Common.Data.Measurement.Length speedDistance = DefaultSpeedLength;
        private bool useSystemLengthUnits = true;
        private DravoVanSoftware.Common.Data.Measurement.Length.Units distanceUnits = DravoVanSoftware.Common.Data.Measurement.Length.Units.Kilometer;
        private DravoVanSoftware.Common.Data.Measurement.Length.Units elevationUnits = DravoVanSoftware.Common.Data.Measurement.Length.Units.Meter;

        /// <summary>
        /// Fixed reference ids of the two built-in root categories; ReadXml compares incoming ids
        /// against them to rebuild those roots with resource-based names.
        /// </summary>
        internal static string MyCategories_ID = "fa756214-cf71-11db-9705-005056c00008";
        /// <summary>
        /// Resource key for the built-in root's display name, looked up when the Name getter runs.
        /// </summary>
        private static string MyCategories_Name = "Data_ActivityCategory_MyActivities_Name";
        internal static string MyFriendsCategories_ID = "0277c86c-cf72-11db-9705-005056c00008";
        private static string MyFriendsCategories_Name = "Data_ActivityCategory_MyFriendsActivities_Name";

        /// <summary>
        /// Each new category gets a new GUID as its reference id, an empty child list and empty
        /// extension data. The UI culture check runs once here: only the exact culture name "en-US"
        /// switches the stored units to miles and feet; other cultures keep kilometres and metres.
        /// These stored units are only used while UseSystemLengthUnits is false.
        /// </summary>
        public ActivityCategory(ILogbook logbook, string name)
        {
            this.logbook = logbook;
            referenceId = Guid.NewGuid().ToString();
            subCategories = new ActivityCategoryList(logbook, this);
            SetExtensionData(new ExtensionData());
            this.name = name;
            if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name == "en-US")
            {
                distanceUnits  = DravoVanSoftware.Common.Data.Measurement.Length.Units.Mile;
                elevationUnits = DravoVanSoftware.Common.Data.Measurement.Length.Units.Foot;
            }
            // Subscribing here makes adding or removing a child raise a SubCategories change on
            // this category.
            subCategories.CollectionChanged += OnSubCategoriesCollectionChanged;
        }
        /// <summary>
        /// Property names passed to PropertyChanged; listeners compare against these strings, so
        /// renaming one changes what they receive.
        /// </summary>
        public class PropertyName
        {
            public const string Name = "Name";
            public const string Parent = "Parent";
            public const string SubCategories = "SubCategories";
            public const string UseParentSettings = "UseParentSettings";
            public const string SpeedUnits = "SpeedUnits";
            public const string UseAdvancedSpeedOptions = "UseAdvancedSpeedOptions";
            public const string PaceDistance = "PaceDistance";
            public const string SpeedDistance = "SpeedDistance";
            public const string StoppedMetersPerSecond = "StoppedMetersPerSecond";
            public const string CalorieCalculationMethod = "CalorieCalculationMethod";
            public const string CalorieCalculationOptions = "CalorieCalculationOptions";
            public const string SpeedZone = "SpeedZone";
            public const string HeartRateZone = "HeartRateZone";
            public const string UseSystemLengthUnits = "UseSystemLengthUnits";
            public const string DistanceUnits = "DistanceUnits";
            public const string ElevationUnits = "ElevationUnits";
            public const string ExtensionData = "ExtensionData";
        }
        #region IActivityCategory Members
        /// <summary>
        /// Used to find categories by id and written to XML; the internal setter lets the loading
        /// code assign a stored id.
        /// </summary>
        public string ReferenceId
        {
            get
            {
                return referenceId;
            }
            internal set
            {
                referenceId = value;
            }
        }
        public IItemMetadata Metadata
        {
            get
            {
                return metadata;
            }
        }
        /// <summary>
        /// Replaces the metadata object wholesale; ReadXml uses this to restore the stored created
        /// and modified times.
        /// </summary>
        private void SetMetadata(ItemMetadata metadata)
        {
            this.metadata = metadata;
        }
        /// <summary>
        /// With resourceIdName set, the getter returns the localized string for the stored key, and
        /// ResourceManager.GetString yields null if no such key exists. Setting Name later replaces
        /// the stored key, and the getter then looks the new value up as a key too. A null name is
        /// stored as an empty string.
        /// </summary>
        public virtual string Name
        {
            get
            {
                if (resourceIdName)
                {
                    return DravoVanSoftware.SportTracks.Properties.Resources.ResourceManager.GetString(name);
                }
                return name;
            }
            set
            {
                if (value == null) value = "";
                name = value;
                OnPropertyChanged(PropertyName.Name);
            }
        }
        /// <summary>
        /// On the first assignment the child's fields are seeded from the new parent so they hold
        /// valid values even before inheritance is turned off. The value must be an
        /// ActivityCategory, because of the cast below, and must not be null, since its properties
        /// are read.
        /// </summary>
        public IActivityCategory Parent
        {
            get
            {
                return parent;
            }
            set
            {
                if (parent == null)
                {
                    // Initial setup of Parent.
                    // Set settings to parents' settings, so that there is at least valid information
                    // in the child.
                    useSystemLengthUnits = value.UseSystemLengthUnits;
                    if (!useSystemLengthUnits)
                    {
                        distanceUnits = value.DistanceUnits;
                        elevationUnits = value.ElevationUnits;
                    }
                    // Inheritance is switched on every time a parent is first set, whatever the
                    // child held before.
                    useParentSettings = true;
                    speedUnits = value.SpeedUnits;
                    useAdvancedSpeedOptions = value.UseAdvancedSpeedOptions;
                    if (useAdvancedSpeedOptions)
                    {
                        paceDistance = new DravoVanSoftware.Common.Data.Measurement.Length(PaceDistance.Value, PaceDistance.ValueUnits);
                        speedDistance = new DravoVanSoftware.Common.Data.Measurement.Length(SpeedDistance.Value, SpeedDistance.ValueUnits);
                    }
                    stoppedSpeed = value.StoppedMetersPerSecond;
                    calorieCalculationMethod = value.CalorieCalculationMethod;
                    calorieCalculationOptions = value.CalorieCalculationOptions;
                    speedZone = value.SpeedZone;
                    heartRateZone = value.HeartRateZone;
                }
                // Raises the Parent change event; later re-parenting skips the seeding above and
                // only moves the category between child lists.
                SetParentNoPrefill((ActivityCategory)value, true);
            }
        }
        /// <summary>
        /// Exposes the owned list; adding to it through ActivityCategoryList.Add creates a child
        /// already attached to this category.
        /// </summary>
        public IActivityCategoryList SubCategories
        {
            get
            {
                return subCategories;
            }
        }
        /// <summary>
        /// When the flag changes and there is a parent, the parent's effective values are copied
        /// into local fields in both directions. Switching inheritance off therefore starts the
        /// child from what it showed a moment before rather than from stale fields. Setting the
        /// same value again returns early without events.
        /// </summary>
        public bool UseParentSettings
        {
            get
            {
                return useParentSettings;
            }
            set
            {
                if (useParentSettings == value) return;

                useParentSettings = value;
                if (Parent != null)
                {
                    speedUnits = Parent.SpeedUnits;
                    useAdvancedSpeedOptions = Parent.UseAdvancedSpeedOptions;
                    if (useAdvancedSpeedOptions)
                    {
                        paceDistance = new DravoVanSoftware.Common.Data.Measurement.Length(Parent.PaceDistance.Value, Parent.PaceDistance.ValueUnits);
                        speedDistance = new DravoVanSoftware.Common.Data.Measurement.Length(Parent.SpeedDistance.Value, Parent.SpeedDistance.ValueUnits);
                    }
                    stoppedSpeed = Parent.StoppedMetersPerSecond;
                    calorieCalculationMethod = Parent.CalorieCalculationMethod;
                    calorieCalculationOptions = Parent.CalorieCalculationOptions;
                    speedZone = Parent.SpeedZone;
                    heartRateZone = Parent.HeartRateZone;
                }
                // Changing the useParentSettings value changes which Speed Units are displayed.
                // So clear the cached info for each Activity, and re-create on demand at
                // display time.
                ActivityInfoCache.Instance.ClearAllInfo();
                OnPropertyChanged(PropertyName.UseParentSettings);
            }
        }
        /// <summary>
        /// The inheritance pattern used by the settings getters starts here: a parent's value wins
        /// only while the flag is set and a parent exists. A root with the flag still true falls
        /// back to its own field. The setters throw whenever the flag is true, even on a root
        /// without a parent.
        /// </summary>
        public DravoVanSoftware.Common.Data.Measurement.Speed.Units SpeedUnits
        {
            get
            {
                if (useParentSettings == true && Parent != null)
                {
                    return Parent.SpeedUnits;
                }
                return speedUnits;
            }
            set
            {
                if (useParentSettings == true)
                {
                    throw new InvalidOperationException("UseParentSettings must be false.");
                }
                speedUnits = value;
                OnPropertyChanged(PropertyName.SpeedUnits);
            }
        }
        /// <summary>
        /// Turning the option on resets both distances to 1.0 in the larger unit that
        /// Length.LargeUnits derives from DistanceUnits, so a previously stored custom value is not
        /// kept. Turning it off leaves the fields alone; the getters then ignore them.
        /// </summary>
        public bool UseAdvancedSpeedOptions
        {
            get
            {
                if (useParentSettings == true && Parent != null)
                {
                    return Parent.UseAdvancedSpeedOptions;
                }
                return useAdvancedSpeedOptions;
            }
            set
            {
                if (useParentSettings == true)
                {
                    throw new InvalidOperationException("UseParentSettings must be false.");
                }
                if (useAdvancedSpeedOptions == value) return;

                useAdvancedSpeedOptions = value;
                bool paceDistanceChanged = false;
                bool speedDistanceChanged = false;
                if (useAdvancedSpeedOptions)
                {
                    // The default is built from the effective DistanceUnits, so it follows the
                    // system or category length setting in force right now.
                    DravoVanSoftware.Common.Data.Measurement.Length defaultPaceDistance = new DravoVanSoftware.Common.Data.Measurement.Length(1.0, Common.Data.Measurement.Length.LargeUnits(DistanceUnits));
                    if (defaultPaceDistance != paceDistance)
                    {
                        paceDistanceChanged = true;
                        paceDistance = defaultPaceDistance;
                    }
                    
                    DravoVanSoftware.Common.Data.Measurement.Length defaultSpeedDistance = new DravoVanSoftware.Common.Data.Measurement.Length(1.0, Common.Data.Measurement.Length.LargeUnits(DistanceUnits));
                    if (defaultSpeedDistance != speedDistance)
                    {
                        speedDistanceChanged = true;
                        speedDistance = defaultSpeedDistance;
                    }
                }
                // The option's own event is raised first, then distance events only for the
                // distances that actually changed.
                OnPropertyChanged(PropertyName.UseAdvancedSpeedOptions);
                if (paceDistanceChanged)
                {
                    OnPropertyChanged(PropertyName.PaceDistance);
                }
                if (speedDistanceChanged)
                {
                    OnPropertyChanged(PropertyName.SpeedDistance);
                }
            }
        }
        /// <summary>
        /// Without advanced options the getter builds a new 1.0 large-unit length on each call, so
        /// callers always see one unit of the current distance setting. The setter needs
        /// inheritance off and advanced options on; an assignment equal to the current value by ==
        /// raises no event.
        /// </summary>
        public DravoVanSoftware.Common.Data.Measurement.Length PaceDistance
        {
            get
            {
                if (useParentSettings == true && Parent != null)
                {
                    return Parent.PaceDistance;
                }
                if (useAdvancedSpeedOptions == false)
                {
                    return new DravoVanSoftware.Common.Data.Measurement.Length(1.0, Common.Data.Measurement.Length.LargeUnits(DistanceUnits));
                }
                return paceDistance;
            }
            set
            {
                if (useParentSettings == true)
                {
                    throw new InvalidOperationException("UseParentSettings must be false.");
                }
                if (useAdvancedSpeedOptions == false)
                {
                    throw new InvalidOperationException("UseAdvancedSpeedOptions must be true.");
                }
                if (paceDistance == value) return;

                paceDistance = value;
                OnPropertyChanged(PropertyName.PaceDistance);
            }
        }
        /// <summary>
        /// Mirrors PaceDistance: 1.0 large unit unless advanced options are on, and settable only
        /// with inheritance off and advanced options on.
        /// </summary>
        public DravoVanSoftware.Common.Data.Measurement.Length SpeedDistance
        {
            get
            {
                if (useParentSettings == true && Parent != null)
                {
                    return Parent.SpeedDistance;
                }
                if (useAdvancedSpeedOptions == false)
                {
                    return new DravoVanSoftware.Common.Data.Measurement.Length(1.0, Common.Data.Measurement.Length.LargeUnits(DistanceUnits));
                }
                return speedDistance;
            }
            set
            {
                if (useParentSettings == true)
                {
                    throw new InvalidOperationException("UseParentSettings must be false.");
                }
                if (useAdvancedSpeedOptions == false)
                {
                    throw new InvalidOperationException("UseAdvancedSpeedOptions must be true.");
                }
                if (speedDistance == value) return;

                speedDistance = value;
                OnPropertyChanged(PropertyName.SpeedDistance);
            }
        }
        /// <summary>
        /// Values below 0.02 m/s are stored as 0, so 0.015 becomes 0 while 0.5 stays 0.5. There is
        /// no equality check, so every assignment clears the activity cache and raises the event.
        /// </summary>
        public float StoppedMetersPerSecond
        {
            get
            {
                if (useParentSettings == true && Parent != null)
                {
                    return Parent.StoppedMetersPerSecond;
                }
                return stoppedSpeed;
            }
            set
            {
                if (useParentSettings == true)
                {
                    throw new InvalidOperationException("UseParentSettings must be false.");
                }
                if (value < 0.02) // Smaller than Gps precision of 1cm per 0.5 sec.
                {
                    value = 0.0F;
                }
                stoppedSpeed = value;
                // Clear the cached info for each Activity, and re-create
                // on demand at display time.
                ActivityInfoCache.Instance.ClearAllInfo();
                OnPropertyChanged(PropertyName.StoppedMetersPerSecond);
            }
        }
        /// <summary>
        /// A different method makes the old options meaningless, so they are set to null. Events go
        /// out for the method first and then, only on a real change, for the options; assigning the
        /// same method still raises the method event.
        /// </summary>
        public ICalorieCalculationMethod CalorieCalculationMethod
        {
            get
            {
                if (useParentSettings == true && Parent != null)
                {
                    return Parent.CalorieCalculationMethod;
                }
                return calorieCalculationMethod;
            }
            set
            {
                if (useParentSettings == true)
                {
                    throw new InvalidOperationException("UseParentSettings must be false.");
                }
                bool wasChanged = calorieCalculationMethod != value;
                calorieCalculationMethod = value;
                if (wasChanged)
                {
                    calorieCalculationOptions = null;
                }
                OnPropertyChanged(PropertyName.CalorieCalculationMethod);
                if (wasChanged)
                {
                    OnPropertyChanged(PropertyName.CalorieCalculationOptions);
                }
            }
        }
        /// <summary>
        /// Stores the string as given; it is not checked against the current calorie method.
        /// </summary>
        public string CalorieCalculationOptions
        {
            get
            {
                if (useParentSettings == true && Parent != null)
                {
                    return Parent.CalorieCalculationOptions;
                }
                return calorieCalculationOptions;
            }
            set
            {
                if (useParentSettings == true)
                {
                    throw new InvalidOperationException("UseParentSettings must be false.");
                }
                calorieCalculationOptions = value;
                OnPropertyChanged(PropertyName.CalorieCalculationOptions);
            }
        }
        /// <summary>
        /// Both zone properties follow the inheritance pattern; ReadXml and the built-in root
        /// factories fill them with the logbook's first zone when nothing else is set.
        /// </summary>
        public IZoneCategory SpeedZone
        {
            get
            {
                if (useParentSettings == true && Parent != null)
                {
                    return Parent.SpeedZone;
                }
                return speedZone;
            }
            set
            {
                if (useParentSettings == true)
                {
                    throw new InvalidOperationException("UseParentSettings must be false.");
                }
                speedZone = value;
                OnPropertyChanged(PropertyName.SpeedZone);
            }
        }
        public IZoneCategory HeartRateZone
        {
            get
            {
                if (useParentSettings == true && Parent != null)
                {
                    return Parent.HeartRateZone;
                }
                return heartRateZone;
            }
            set
            {
                if (useParentSettings == true)
                {
                    throw new InvalidOperationException("UseParentSettings must be false.");
                }
                heartRateZone = value;
                OnPropertyChanged(PropertyName.HeartRateZone);
            }
        }
        /// <summary>
        /// Independent of UseParentSettings: each category decides its own length units. Turning
        /// the flag on copies the system preferences into the local fields, so a later switch back
        /// to false starts from the system units. That copy is skipped while Application.Instance
        /// or its SystemPreferences is null.
        /// </summary>
        public bool UseSystemLengthUnits
        {
            get
            {
                return useSystemLengthUnits;
            }
            set
            {
                if (useSystemLengthUnits == value) return;

                useSystemLengthUnits = value;
                if (useSystemLengthUnits == true && Application.Instance != null && Application.Instance.SystemPreferences != null)
                {
                    // setup the units as the system user preferences.
                    distanceUnits = Application.Instance.SystemPreferences.DistanceUnits;
                    elevationUnits = Application.Instance.SystemPreferences.ElevationUnits;
                }
                OnPropertyChanged(PropertyName.UseSystemLengthUnits);
            }
        }
        /// <summary>
        /// While following the system, the getter reads the preferences live on each call; it falls
        /// back to the stored field when the application or its preferences are not available yet.
        /// </summary>
        public DravoVanSoftware.Common.Data.Measurement.Length.Units DistanceUnits
        {
            get
            {
                if (useSystemLengthUnits == true && Application.Instance != null && Application.Instance.SystemPreferences != null)
                {
                    return Application.Instance.SystemPreferences.DistanceUnits;
                }
                return distanceUnits;
            }
            // Assignment is only allowed once UseSystemLengthUnits is false, matching the guard on
            // the inherited settings.
            set
            {
                if (useSystemLengthUnits == true)
                {
                    throw new InvalidOperationException("UseSystemLengthUnits must be false.");
                }
                distanceUnits = value;
                OnPropertyChanged(PropertyName.DistanceUnits);
            }
        }
        public DravoVanSoftware.Common.Data.Measurement.Length.Units ElevationUnits
        {
            get
            {
                if (useSystemLengthUnits == true && Application.Instance != null && Application.Instance.SystemPreferences != null)
                {
                    return Application.Instance.SystemPreferences.ElevationUnits;
                }
                return elevationUnits;
            }
            set
            {
                if (useSystemLengthUnits == true)
                {
                    throw new InvalidOperationException("UseSystemLengthUnits must be false.");
                }
                elevationUnits = value;
                OnPropertyChanged(PropertyName.ElevationUnits);
            }
        }
        #endregion
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The logbook must be the concrete Logbook type or the cast throws. While it is loading,
        /// the modified time is left alone so that reading a file does not mark every category as
        /// changed; the event itself is raised either way.
        /// </summary>
        internal void OnPropertyChanged(string propertyName)
        {
            if (!((Logbook)logbook).Loading)
            {
                metadata.Modified = ItemMetadata.NowTime;
            }
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Overrides of Object
        /// <summary>
        /// Returns Name, so a resource-named root shows its localized text wherever the category is
        /// converted to a string.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
        #endregion

        /// <summary>
        /// UseParentSettings must be switched off before the zones are assigned, because the zone
        /// setters throw while inheritance is on. Each zone defaults to the logbook's first zone of
        /// that kind, and is left unset when the logbook has none.
        /// </summary>
        public static IActivityCategory CreateMyActivities(ILogbook logbook)
        {
            IActivityCategory category = ByResourceName(logbook, MyCategories_ID, MyCategories_Name);
            category.UseParentSettings = false;
            if (logbook.SpeedZones.Count > 0)
            {
                category.SpeedZone = logbook.SpeedZones[0];
            }
            if (logbook.HeartRateZones.Count > 0)
            {
                category.HeartRateZone = logbook.HeartRateZones[0];
            }
            return category;
        }

        /// <summary>
        /// Same steps as CreateMyActivities, for the second built-in root and its own fixed id and
        /// resource key.
        /// </summary>
        public static IActivityCategory CreateMyFriendsActivities(ILogbook logbook)
        {
            IActivityCategory category = ByResourceName(logbook, MyFriendsCategories_ID, MyFriendsCategories_Name);
            category.UseParentSettings = false;
            if (logbook.SpeedZones.Count > 0)
            {
                category.SpeedZone = logbook.SpeedZones[0];
            }
            if (logbook.HeartRateZones.Count > 0)
            {
                category.HeartRateZone = logbook.HeartRateZones[0];
            }
            return category;
        }

        /// <summary>
        /// Child list of one category; the owner is kept so Add can attach new children to it.
        /// </summary>
        private class ActivityCategoryList : ObservableCollection<IActivityCategory>, IActivityCategoryList
        {
            private ILogbook logbook;
            private IActivityCategory owner;
            public ActivityCategoryList(ILogbook logbook, IActivityCategory owner)
            {
                this.logbook = logbook;
                this.owner = owner;
            }
            /// <summary>
            /// Setting Parent already calls SetParentNoPrefill, which adds the new category to the
            /// owner's list, which is this list. The Contains check below therefore finds it and
            /// stops a second insert, so each call leaves exactly one new entry.
            /// </summary>
            public IActivityCategory Add()
            {
                IActivityCategory category = new ActivityCategory(logbook);
                category.Parent = owner;
                if (!Contains(category))
                {
                    base.Add(category);
                }
                return category;
            }
        }

        // An ActivityCategory that is fixed, used for standard resource categories.
        // It will return the Name from the resource, and also use a fixed referencedId.
        private class ActivityCategoryResourceName : ActivityCategory
        {
            /// <summary>
            /// Resource key whose localized text this category reports as its name.
            /// </summary>
            private string resourceId;
            /// <summary>
            /// Keeps the given fixed reference id instead of the GUID the base constructor
            /// generates.
            /// </summary>
            public ActivityCategoryResourceName(ILogbook logbook, string referenceId, string resourceId)
                : base(logbook)
            {
                this.referenceId = referenceId;
                this.resourceId = resourceId;
            }
            public override string Name
            {
                get
                {
                    return DravoVanSoftware.SportTracks.Properties.Resources.ResourceManager.GetString(resourceId);
                }
                set
                {
                    // We will allow it to set the value, although not used.
                    base.Name = value;
                }
            }
        }

        /// <summary>
        /// Returns an empty string for a null category, so callers can show an unassigned category
        /// without a null check.
        /// </summary>
        public static string CategoryName(IActivityCategory category)
        {
            if (category == null)
            {
                return "";
            }
            return category.Name;
        }

        // Report whole path - parent: category
        public static string FullCategoryPath(IActivityCategory category)
        {
            return CategoryPath(category, true);
        }

        // Report everything but the root category - category (unless category is root)
        public static string CategoryPath(IActivityCategory category)
        {
            return CategoryPath(category, false);
        }

        // when calling made optional to be the full category path
        private static string CategoryPath(IActivityCategory category, bool includeRoot)
        {
            if (category == null)
            {
                return "";
            }
            string path = category.Name;
            for (IActivityCategory parent = category.Parent; parent != null; parent = parent.Parent)
            {
                if (includeRoot || parent.Parent != null)
                {
                    path = parent.Name + ": " + path;
                }
            }
            return path.Trim();
        }

        /// <summary>
        /// Flattens the trees in pre-order: each category comes right before its descendants. A
        /// null input yields an empty list rather than an exception.
        /// </summary>
        public static IList<IActivityCategory> AllCategories(IEnumerable<IActivityCategory> categories)
        {
            if (categories == null)
            {
                categories = new List<IActivityCategory>();
            }
            IList<IActivityCategory> allCategories = new List<IActivityCategory>();
            AddAllCategoriesRecursively(allCategories, categories);
            return allCategories;
        }

        private static void AddAllCategoriesRecursively(IList<IActivityCategory> allCategories, IEnumerable<IActivityCategory> categories)
        {
            foreach (IActivityCategory category in categories)
            {
                allCategories.Add(category);
                if (category.SubCategories.Count > 0)
                {
                    AddAllCategoriesRecursively(allCategories, category.SubCategories);
                }
            }
        }

        /// <summary>
        /// Depth-first search that returns the first category whose id equals referenceId, checking
        /// each category before its children. The comparison is ordinal and case-sensitive, and a
        /// null referenceId never matches. Returns null when nothing matches or categories is null.
        /// </summary>
        public static IActivityCategory FindCategoryById(IEnumerable<IActivityCategory> categories, string referenceId)
        {
            if (categories != null)
            {
                foreach (IActivityCategory category in categories)
                {
                    if (category.ReferenceId.Equals(referenceId))
                    {
                        return category;
                    }
                    else if (category.SubCategories.Count > 0)
                    {
                        IActivityCategory child = FindCategoryById(category.SubCategories, referenceId);
                        if (child != null)
                        {
                            return child;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Match modes for the name search: exact name, category name containing the search text,
        /// or search text containing the category name.
        /// </summary>
        private enum FindStyle
        {
            Exact,
            SubstringOfFind,
            SubstringOfCategory
        }

        /// <summary>
        /// The first pass looks for an exact, case-insensitive name. With no exact match, a
        /// category whose name occurs inside the search text is returned. If that also fails, a
        /// category whose name contains the search text is returned. An exact match is returned
        /// as found.
        /// </summary>
        public static IActivityCategory FindCategoryByName(IEnumerable<IActivityCategory> categories, string name, bool bExact)
        {
            // For "Mountain Biking" with categories "Biking" and "Mountain Biking Race": no exact
            // match, so the second pass finds "biking" inside the search text and returns
            // "Biking". Without "Biking", the third pass returns "Mountain Biking Race", whose
            // name contains the search text.
            IActivityCategory res = FindCategoryByName(categories, name, FindStyle.Exact);
            if (res == null)
            {
                res = FindCategoryByName(categories, name, FindStyle.SubstringOfCategory);
            }
            if (res == null)
            {
                res = FindCategoryByName(categories, name, FindStyle.SubstringOfFind);
            }
            return res;
        }

        /// <summary>
        /// Both strings are lowercased with the current culture; the already-lowered name is passed
        /// down the recursion. Each category is tested before its children, and the first hit in
        /// that order wins. With an empty category name, name.IndexOf("") returns 0, so in the
        /// SubstringOfCategory pass such a category matches any search text.
        /// </summary>
        private static IActivityCategory FindCategoryByName(IEnumerable<IActivityCategory> categories, string name, FindStyle style)
        {
            if (categories != null)
            {
                name = name.ToLower();
                foreach (IActivityCategory category in categories)
                {
                    string cat = category.Name.ToLower();
                    switch (style)
                    {
                        case FindStyle.Exact:
                            if (cat.Equals(name))
                            {
                                return category;
                            }
                            break;
                        case FindStyle.SubstringOfFind:
                            if (cat.IndexOf(name) != -1)
                            {
                                return category;
                            }
                            break;
                        case FindStyle.SubstringOfCategory:
                            if (name.IndexOf(cat) != -1)
                            {
                                return category;
                            }
                            break;
                    }
                    if (category.SubCategories.Count > 0)
                    {
                        IActivityCategory child = FindCategoryByName(category.SubCategories, name, style);
                        if (child != null)
                        {
                            return child;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Categories are compared by reference. With bSubCategories set, activities in any
        /// category below the given one are included as well; an activity whose category is null
        /// only matches a null category.
        /// </summary>
        public static IList<IActivity> ActivitiesForCategory(IEnumerable<IActivity> activities, IActivityCategory category, bool bSubCategories)
        {
            IList<IActivity> actList = new List<IActivity>();
            foreach (IActivity activity in activities)
            {
                if (activity.Category == category ||
                    (bSubCategories && IsDecendant(category, activity.Category)))
                {
                    actList.Add(activity);
                }
            }
            return actList;
        }

        /// <summary>
        /// Walks up from the candidate, starting with the candidate itself, so a category counts as
        /// its own descendant. The loop ends at a category with no parent, and returns false for a
        /// null candidate.
        /// </summary>
        public static bool IsDecendant(IActivityCategory parent, IActivityCategory decendant)
        {
            for (IActivityCategory category = decendant; category != null; category = category.Parent)
            {
                if (parent == category)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Any change to the child list is reported as a SubCategories change, which also updates
        /// this category's modified time.
        /// </summary>
        private void OnSubCategoriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs<IActivityCategory> e)
        {
            OnPropertyChanged(PropertyName.SubCategories);
        }

        /// <summary>
        /// Detaches from the old parent's child list, then adds to the new parent's list unless it
        /// is already there; the add raises a SubCategories change on the new parent. Unlike the
        /// Parent setter, no settings are copied, which lets ReadXml attach loaded children without
        /// overwriting what it read. The value must not be null.
        /// </summary>
        private void SetParentNoPrefill(ActivityCategory value, bool fireDataChanged)
        {
            if (parent != null)
            {
                parent.SubCategories.Remove(this);
            }
            parent = value;
            if (!value.subCategories.Contains(this))
            {
                value.subCategories.Add(this);
            }
            // ReadXml passes false so that loading raises no Parent event; the Parent setter
            // passes true.
            if (fireDataChanged)
            {
                OnPropertyChanged(PropertyName.Parent);
            }
        }

        /// <summary>
        /// Attribute and element names used in the saved XML; renaming any of them stops existing
        /// files from reading back those values.
        /// </summary>
        private class xmlTags
        {
            public static readonly string referenceId = "referenceId";
            public static readonly string name = "name";
            public static readonly string useParentSettings = "useParentSettings";
            public static readonly string speedUnits = "speedUnits";
            public static readonly string useAdvancedSpeedOptions = "useAdvancedSpeedOptions";
            public static readonly string paceDistanceUnits = "paceDistanceUnits";
            public static readonly string paceDistanceValue = "paceDistanceValue";
            public static readonly string speedDistanceUnits = "speedDistanceUnits";
            public static readonly string speedDistanceValue = "speedDistanceValue";
            public static readonly string stoppedSpeed = "stoppedSpeed";
            public static readonly string calorieCalculationMethod = "calorieCalculationMethod";
            public static readonly string calorieCalculationOptions = "calorieCalculationOptions";
            public static readonly string speedZone = "speedZone";
            public static readonly string heartRateZone = "heartRateZone";
            public static readonly string useSystemLengthUnits = "useSystemLengthUnits";
            public static readonly string distanceUnits = "distanceUnits";
            public static readonly string elevationUnits = "elevationUnits";
            public static readonly string Metadata = "Metadata";
            public static readonly string Categories = "Categories";
            public static readonly string ActivityCategory = "ActivityCategory";
            public static readonly string ExtensionData = "ExtensionData";
        }

        /// <summary>
        /// One kilometre, the starting pace and speed distance of every new category.
        /// </summary>
        public static DravoVanSoftware.Common.Data.Measurement.Length DefaultSpeedLength = new DravoVanSoftware.Common.Data.Measurement.Length(1.0, DravoVanSoftware.Common.Data.Measurement.Length.Units.Kilometer);

        /// <summary>
        /// Orders categories by comparing their full path strings with the culture-aware string
        /// comparison, so "Activities: Cycling" sorts before "Activities: Running". The argument
        /// must be an IActivityCategory or the cast throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            string otherCategoryPath = ActivityCategory.FullCategoryPath((IActivityCategory)obj);
            return ActivityCategory.FullCategoryPath(this).CompareTo(otherCategoryPath);
        }

        /// <summary>
        /// Builds a category and its subtree from an XML element, writing fields directly so setter
        /// guards and most events are bypassed. The two fixed ids rebuild the built-in roots with
        /// resource names and forced own settings; any other id creates a plain category using the
        /// stored id and name. Children are read and attached before this category's own settings
        /// are read. Returns null when the element has no reference id.
        /// </summary>
        public static ActivityCategory ReadXml(ILogbook logbook, XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
        {
            ActivityCategory category = null;
            string referenceId = node.GetAttribute(xmlTags.referenceId);
            bool readSettings = false;
            // For the built-in roots the name attribute is ignored, because WriteXml stores the
            // localized display text while the root keeps the resource key.
            if (referenceId.Equals(MyCategories_ID))
            {
                category = ByResourceName(logbook, MyCategories_ID, MyCategories_Name);
                category.useParentSettings = false;
                readSettings = true;
            }
            else if (referenceId.Equals(MyFriendsCategories_ID))
            {
                category = ByResourceName(logbook, MyFriendsCategories_ID, MyFriendsCategories_Name);
                category.useParentSettings = false;
                readSettings = true;
            }
            else
            {
                category = new ActivityCategory(logbook);
                category.referenceId = node.GetAttribute(xmlTags.referenceId);
                category.name = node.GetAttribute(xmlTags.name);
            }
            // Each child element is read recursively and attached without prefill and without a
            // Parent event; a null result from a child with no id drops that child and its
            // subtree.
            XmlNodeList catNodes = node.SelectNodes("ns:" + xmlTags.Categories + "/ns:" + xmlTags.ActivityCategory, nsmgr);
            if (catNodes != null)
            {
                foreach (XmlElement catNode in catNodes)
                {
                    ActivityCategory subCategory = ReadXml(logbook, xmlDoc, nsmgr, catNode);
                    if (subCategory != null)
                    {
                        subCategory.SetParentNoPrefill(category, false);
                    }
                }
            }
            // For the built-in roots the stored useParentSettings is not read, so they always keep
            // their own settings. Other categories fall back to the current value, true, as the
            // default.
            if (!readSettings)
            {
                category.useParentSettings = XmlUtils.ReadAttrib(node, xmlTags.useParentSettings, category.UseParentSettings);
            }
            if (category.UseParentSettings)
            {
                if (category.Parent != null)
                {
                    category.speedUnits = category.Parent.SpeedUnits;
                    category.useAdvancedSpeedOptions = category.Parent.UseAdvancedSpeedOptions;
                    if (category.useAdvancedSpeedOptions)
                    {
                        category.paceDistance = new DravoVanSoftware.Common.Data.Measurement.Length(category.Parent.PaceDistance.Value, category.Parent.PaceDistance.ValueUnits);
                        category.speedDistance = new DravoVanSoftware.Common.Data.Measurement.Length(category.Parent.SpeedDistance.Value, category.Parent.SpeedDistance.ValueUnits);
                    }
                    category.stoppedSpeed = category.Parent.StoppedMetersPerSecond;
                    category.calorieCalculationMethod = category.Parent.CalorieCalculationMethod;
                    category.calorieCalculationOptions = category.Parent.CalorieCalculationOptions;
                    category.speedZone = category.Parent.SpeedZone;
                    category.heartRateZone = category.Parent.HeartRateZone;
                }
            }
            else
            {
                // The defaults passed in are the current values; with inheritance off the getters
                // return the fields, so a missing pace distance falls back to the 1 km field
                // value.
                category.speedUnits = XmlUtils.ReadEnumAttrib<DravoVanSoftware.Common.Data.Measurement.Speed.Units>(node, xmlTags.speedUnits, category.SpeedUnits);
                category.useAdvancedSpeedOptions = XmlUtils.ReadAttrib(node, xmlTags.useAdvancedSpeedOptions, category.UseAdvancedSpeedOptions);
                if (category.useAdvancedSpeedOptions)
                {
                    DravoVanSoftware.Common.Data.Measurement.Length.Units paceUnits = XmlUtils.ReadEnumAttrib<DravoVanSoftware.Common.Data.Measurement.Length.Units>(node, xmlTags.paceDistanceUnits, category.PaceDistance.ValueUnits);
                    double paceValue = XmlUtils.ReadAttrib(node, xmlTags.paceDistanceValue, category.PaceDistance.Value);
                    category.paceDistance = new DravoVanSoftware.Common.Data.Measurement.Length(paceValue, paceUnits);

                    DravoVanSoftware.Common.Data.Measurement.Length.Units speedUnits = XmlUtils.ReadEnumAttrib<DravoVanSoftware.Common.Data.Measurement.Length.Units>(node, xmlTags.speedDistanceUnits, category.SpeedDistance.ValueUnits);
                    double speedValue = XmlUtils.ReadAttrib(node, xmlTags.speedDistanceValue, category.SpeedDistance.Value);
                    category.speedDistance = new DravoVanSoftware.Common.Data.Measurement.Length(speedValue, speedUnits);
                }
                // Read straight into the field, so the 0.02 m/s clamp in the setter is not applied
                // to loaded values.
                category.stoppedSpeed = XmlUtils.ReadFloatAttrib(node, xmlTags.stoppedSpeed, 0.0F);
                // An absent attribute gives an empty string, which leaves the method unset;
                // otherwise the id is resolved through the plugin manager.
                string calorieCalculationMethodId = node.GetAttribute(xmlTags.calorieCalculationMethod);
                if (calorieCalculationMethodId.Length > 0)
                {
                    category.calorieCalculationMethod = DravoVanSoftware.SportTracks.Plugin.CalorieCalculationManager.Instance.FindCalorieCalculationMethodById(calorieCalculationMethodId);
                }
                string calorieCalculationOptions = node.GetAttribute(xmlTags.calorieCalculationOptions);
                if (calorieCalculationOptions.Length > 0)
                {
                    category.calorieCalculationOptions = calorieCalculationOptions;
                }
                // Zones are stored by reference id and matched against the logbook's zone lists;
                // an id with no match leaves the zone unset.
                string refId = node.GetAttribute(xmlTags.speedZone);
                if (refId.Length > 0)
                {
                    foreach (IZoneCategory speedZone in logbook.SpeedZones)
                    {
                        if (speedZone.ReferenceId == refId)
                        {
                            category.speedZone = speedZone;
                            break;
                        }
                    }
                }
                refId = node.GetAttribute(xmlTags.heartRateZone);
                if (refId.Length > 0)
                {
                    foreach (IZoneCategory heartRateZone in logbook.HeartRateZones)
                    {
                        if (heartRateZone.ReferenceId == refId)
                        {
                            category.heartRateZone = heartRateZone;
                            break;
                        }
                    }
                }
            }
            // If the element follows the system units, the fields are refreshed from the current
            // preferences so a later switch to own units starts from them.
            category.useSystemLengthUnits = XmlUtils.ReadAttrib(node, xmlTags.useSystemLengthUnits, category.UseSystemLengthUnits);
            if (category.UseSystemLengthUnits)
            {
                if (Application.Instance != null && Application.Instance.SystemPreferences != null)
                {
                    category.distanceUnits = Application.Instance.SystemPreferences.DistanceUnits;
                    category.elevationUnits = Application.Instance.SystemPreferences.ElevationUnits;
                }
            }
            else
            {
                category.distanceUnits = XmlUtils.ReadEnumAttrib<DravoVanSoftware.Common.Data.Measurement.Length.Units>(node, xmlTags.distanceUnits, category.DistanceUnits);
                category.elevationUnits = XmlUtils.ReadEnumAttrib<DravoVanSoftware.Common.Data.Measurement.Length.Units>(node, xmlTags.elevationUnits, category.ElevationUnits);
            }
            // The empty extension data from the constructor is replaced only when the stored block
            // reads successfully.
            XmlNode extensionDataNode = node.SelectSingleNode("ns:" + xmlTags.ExtensionData, nsmgr);
            if (extensionDataNode != null)
            {
                DravoVanSoftware.SportTracks.Data.ExtensionData extensionData = new DravoVanSoftware.SportTracks.Data.ExtensionData();
                if (extensionData.ReadXml(xmlDoc, nsmgr, (XmlElement)extensionDataNode))
                {
                    category.SetExtensionData(extensionData);
                }
            }
            // A category still without a zone gets the logbook's first zone, so after loading a
            // zone is present whenever the logbook has one.
            if (category.SpeedZone == null && logbook.SpeedZones.Count > 0)
            {
                category.speedZone = logbook.SpeedZones[0];
            }
            if (category.HeartRateZone == null && logbook.HeartRateZones.Count > 0)
            {
                category.heartRateZone = logbook.HeartRateZones[0];
            }
            // Metadata is restored last, after the steps above, so the stored modified time is the
            // one that remains.
            category.SetMetadata(ItemMetadata.ReadXml(xmlDoc, nsmgr, (XmlElement)node.SelectSingleNode("ns:" + xmlTags.Metadata, nsmgr)));
            // A category created with an empty id is discarded, so the caller gets null.
            return (category.ReferenceId.Length > 0) ? category : null;
        }

        /// <summary>
        /// Writes this category and its subtree into the given element: metadata first, then the
        /// child elements recursively, then the setting attributes. Inherited settings are left out
        /// while UseParentSettings is true, and stored units are left out while system units are in
        /// use.
        /// </summary>
        public void WriteXml(XmlDocument xmlDoc, XmlElement node)
        {
            ActivityCategory category = this;
            node.SetAttribute(xmlTags.referenceId, category.ReferenceId);
            // Name goes through the getter, so a built-in root writes its localized text; ReadXml
            // ignores this value for the fixed ids.
            node.SetAttribute(xmlTags.name, category.Name);
            XmlElement metadataNode = xmlDoc.CreateElement(xmlTags.Metadata);
            node.AppendChild(metadataNode);
            ItemMetadata.WriteXml(category.Metadata, xmlDoc, metadataNode);
            if (category.SubCategories.Count > 0)
            {
                XmlElement subCategoriesNode = xmlDoc.CreateElement(xmlTags.Categories);
                node.AppendChild(subCategoriesNode);
                foreach (ActivityCategory subCategory in category.SubCategories)
                {
                    XmlElement subCategoryNode = xmlDoc.CreateElement(xmlTags.ActivityCategory);
                    subCategory.WriteXml(xmlDoc, subCategoryNode);
                    subCategoriesNode.AppendChild(subCategoryNode);
                }
            }
            node.SetAttribute(xmlTags.useParentSettings, System.Xml.XmlConvert.ToString(category.UseParentSettings));
            if (!category.UseParentSettings)
            {
                node.SetAttribute(xmlTags.speedUnits, category.SpeedUnits.ToString());
                // The useAdvancedSpeedOptions attribute is written only when true; on reading, a
                // missing attribute falls back to the category's current value.
                if (category.UseAdvancedSpeedOptions)
                {
                    node.SetAttribute(xmlTags.useAdvancedSpeedOptions, System.Xml.XmlConvert.ToString(category.UseAdvancedSpeedOptions));
                    node.SetAttribute(xmlTags.paceDistanceUnits, category.PaceDistance.ValueUnits.ToString());
                    node.SetAttribute(xmlTags.paceDistanceValue, System.Xml.XmlConvert.ToString(category.PaceDistance.Value));
                    node.SetAttribute(xmlTags.speedDistanceUnits, category.SpeedDistance.ValueUnits.ToString());
                    node.SetAttribute(xmlTags.speedDistanceValue, System.Xml.XmlConvert.ToString(category.SpeedDistance.Value));
                }
                node.SetAttribute(xmlTags.stoppedSpeed, System.Xml.XmlConvert.ToString(category.StoppedMetersPerSecond));
                if (category.CalorieCalculationMethod != null)
                {
                    node.SetAttribute(xmlTags.calorieCalculationMethod, category.CalorieCalculationMethod.ReferenceId);
                }
                if (category.CalorieCalculationOptions != null && category.CalorieCalculationOptions.Length > 0)
                {
                    node.SetAttribute(xmlTags.calorieCalculationOptions, category.calorieCalculationOptions);
                }
                if (category.SpeedZone != null)
                {
                    node.SetAttribute(xmlTags.speedZone, category.SpeedZone.ReferenceId);
                }
                if (category.HeartRateZone != null)
                {
                    node.SetAttribute(xmlTags.heartRateZone, category.HeartRateZone.ReferenceId);
                }
            }
            node.SetAttribute(xmlTags.useSystemLengthUnits, XmlConvert.ToString(category.UseSystemLengthUnits));
            if (!category.UseSystemLengthUnits)
            {
                node.SetAttribute(xmlTags.distanceUnits, category.DistanceUnits.ToString());
                node.SetAttribute(xmlTags.elevationUnits, category.ElevationUnits.ToString());
            }
            // The extension block is only written when it holds data, so a category without
            // extension data produces no element for it.
            if (!category.extensionData.Empty)
            {
                XmlElement extensionDataNode = xmlDoc.CreateElement(xmlTags.ExtensionData);
                node.AppendChild(extensionDataNode);
                category.extensionData.WriteXml(xmlDoc, extensionDataNode);
            }
        }
        /// <summary>
        /// Builds a plain category with a fixed id and a resource key as its name; resourceIdName
        /// makes Name return the localized text. Settings still start inherited, so callers switch
        /// UseParentSettings off as needed.
        /// </summary>
        private static ActivityCategory ByResourceName(ILogbook logbook, string id, string resourceId)
        {
            ActivityCategory category = new ActivityCategory(logbook);
            category.referenceId = id;
            category.name = resourceId;
            category.resourceIdName = true;
            return category;
        }
    }
}
