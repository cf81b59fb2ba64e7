/*
 * Watches a logbook's activity categories and its cadence, climb, heart rate, power and speed zone
 * collections, and re-raises a property change on any of their items as one of two events. Each
 * collection has its own PropertyChangeListenerManager whose Items is the set being watched; the
 * constructor turns each manager's events into ActivityCategoryPropertyChanged, or into
 * ZoneCategoryPropertyChanged tagged with the collection's name. When a watched collection itself
 * changes, its manager's Items is reassigned so the current members are watched. Setting Logbook
 * unhooks everything from the old logbook before hooking the new one, and Dispose unhooks without
 * hooking again.
 */
namespace DravoVanSoftware.SportTracks.Events {
	internal class LogbookPropertyChangeEvents {
		public event ActivityCategoryPropertyChangeEventHandler ActivityCategoryPropertyChanged;
		public event ZoneCategoryPropertyChangeEventHandler ZoneCategoryPropertyChanged;

		/// <summary>
		/// Backing field for Logbook; change it only through the property so listeners stay paired
		/// with the logbook they were added to.
		/// </summary>
		private Common.Data.Fitness.ILogbook logbook;

		/// <summary>
		/// One manager per watched collection; each is fed items in AddEventListeners and emptied
		/// in RemoveEventListeners.
		/// </summary>
		private PropertyChangeListenerManager<Common.Data.Fitness.IActivityCategory> activityCategoryEvents = new PropertyChangeListenerManager<Common.Data.Fitness.IActivityCategory>();
		private PropertyChangeListenerManager<Common.Data.Fitness.IZoneCategory> cadenceZoneEvents = new PropertyChangeListenerManager<Common.Data.Fitness.IZoneCategory>();
		private PropertyChangeListenerManager<Common.Data.Fitness.IZoneCategory> climbZoneEvents = new PropertyChangeListenerManager<Common.Data.Fitness.IZoneCategory>();
		private PropertyChangeListenerManager<Common.Data.Fitness.IZoneCategory> heartRateZoneEvents = new PropertyChangeListenerManager<Common.Data.Fitness.IZoneCategory>();
		private PropertyChangeListenerManager<Common.Data.Fitness.IZoneCategory> powerZoneEvents = new PropertyChangeListenerManager<Common.Data.Fitness.IZoneCategory>();
		private PropertyChangeListenerManager<Common.Data.Fitness.IZoneCategory> speedZoneEvents = new PropertyChangeListenerManager<Common.Data.Fitness.IZoneCategory>();
		
		public LogbookPropertyChangeEvents(Common.Data.Fitness.ILogbook logbook) {
			// The setter hooks the collections and fills each manager's Items before the
			// forwarding delegates below are attached.
			this.Logbook = logbook;
			activityCategoryEvents.PropertyChanged += delegate(object sender, PropertyChangeListenerManager<Common.Data.Fitness.IActivityCategory>.ItemPropertyChangeEventArgs e) {
				// Every delegate drops events once Logbook is null, as after Dispose.
				if(null == Logbook)
					return;
				// A SubCategories change alters the set of categories, so the watched set is
				// rebuilt before the event is forwarded.
				if(e.PropertyName == "SubCategories")
					activityCategoryEvents.Items = Data.ActivityCategory.AllCategories(Logbook.ActivityCategories);

				if(ActivityCategoryPropertyChanged != null)
					ActivityCategoryPropertyChanged(this, new ActivityCategoryPropertyChangeEventArgs(e.Item, e.PropertyName));
			};
			cadenceZoneEvents.PropertyChanged += delegate(object sender, PropertyChangeListenerManager<Common.Data.Fitness.IZoneCategory>.ItemPropertyChangeEventArgs e) {
				if(null == Logbook)
					return;
				if(ZoneCategoryPropertyChanged != null)
					ZoneCategoryPropertyChanged(this, new ZoneCategoryPropertyChangeEventArgs("CadenceZones", e.Item, e.PropertyName));
			};
			climbZoneEvents.PropertyChanged += delegate(object sender, PropertyChangeListenerManager<Common.Data.Fitness.IZoneCategory>.ItemPropertyChangeEventArgs e) {
				if(null == Logbook)
					return;
				if(ZoneCategoryPropertyChanged != null)
					ZoneCategoryPropertyChanged(this, new ZoneCategoryPropertyChangeEventArgs("ClimbZones", e.Item, e.PropertyName));
			};
			heartRateZoneEvents.PropertyChanged += delegate(object sender, PropertyChangeListenerManager<Common.Data.Fitness.IZoneCategory>.ItemPropertyChangeEventArgs e) {
				if(null == Logbook)
					return;
				if(ZoneCategoryPropertyChanged != null)
					ZoneCategoryPropertyChanged(this, new ZoneCategoryPropertyChangeEventArgs("HeartRateZones", e.Item, e.PropertyName));
			};
			powerZoneEvents.PropertyChanged += delegate(object sender, PropertyChangeListenerManager<Common.Data.Fitness.IZoneCategory>.ItemPropertyChangeEventArgs e) {
				if(null == Logbook)
					return;
				if(ZoneCategoryPropertyChanged != null)
					ZoneCategoryPropertyChanged(this, new ZoneCategoryPropertyChangeEventArgs("PowerZones", e.Item, e.PropertyName));
			};
			speedZoneEvents.PropertyChanged += delegate(object sender, PropertyChangeListenerManager<Common.Data.Fitness.IZoneCategory>.ItemPropertyChangeEventArgs e) {
				if(null == Logbook)
					return;
				if(ZoneCategoryPropertyChanged != null)
					ZoneCategoryPropertyChanged(this, new ZoneCategoryPropertyChangeEventArgs("SpeedZones", e.Item, e.PropertyName));
			};
		}
		public Common.Data.Fitness.ILogbook Logbook {
			get { return logbook; }
			set {
				// Skipping an unchanged value keeps the same logbook from being hooked twice,
				// which would double every forwarded event.
				if(logbook == value) return;
				// Must run while logbook still holds the old value, since RemoveEventListeners
				// reads Logbook to find what to unhook.
				RemoveEventListeners();
				logbook = value;
				AddEventListeners();
			}
		}
		public void Dispose() {
			// Unhooks while the logbook is still set, then nulls the field directly, so the
			// managers keep their forwarding delegates but those drop every later event.
			RemoveEventListeners();
			logbook = null;
		}
		
		private void RemoveEventListeners() {
			if(null == Logbook) return;
			// Each -= passes a new delegate to the same instance method, which compares equal to
			// the one added in AddEventListeners, so the right handler is removed.
			Logbook.ActivityCategories.CollectionChanged -= new Common.Data.NotifyCollectionChangedEventHandler<Common.Data.Fitness.IActivityCategory>(OnActivityCategoriesCollectionChanged);
			Logbook.CadenceZones.CollectionChanged -= new Common.Data.NotifyCollectionChangedEventHandler<Common.Data.Fitness.IZoneCategory>(OnCadenceZonesCollectionChanged);
			Logbook.ClimbZones.CollectionChanged -= new Common.Data.NotifyCollectionChangedEventHandler<Common.Data.Fitness.IZoneCategory>(OnClimbZonesCollectionChanged);
			Logbook.HeartRateZones.CollectionChanged -= new Common.Data.NotifyCollectionChangedEventHandler<Common.Data.Fitness.IZoneCategory>(OnHeartRateZonesCollectionChanged);
			Logbook.PowerZones.CollectionChanged -= new Common.Data.NotifyCollectionChangedEventHandler<Common.Data.Fitness.IZoneCategory>(OnPowerZonesCollectionChanged);
			Logbook.SpeedZones.CollectionChanged -= new Common.Data.NotifyCollectionChangedEventHandler<Common.Data.Fitness.IZoneCategory>(OnSpeedZonesCollectionChanged);

			// Clearing Items stops the managers watching the old logbook's items.
			activityCategoryEvents.Items = null;
			cadenceZoneEvents.Items = null;
			climbZoneEvents.Items = null;
			heartRateZoneEvents.Items = null;
			powerZoneEvents.Items = null;
			speedZoneEvents.Items = null;
		}
		private void AddEventListeners() {
			if(null == Logbook) return;
			
			Logbook.ActivityCategories.CollectionChanged += new Common.Data.NotifyCollectionChangedEventHandler<Common.Data.Fitness.IActivityCategory>(OnActivityCategoriesCollectionChanged);
			Logbook.CadenceZones.CollectionChanged += new Common.Data.NotifyCollectionChangedEventHandler<Common.Data.Fitness.IZoneCategory>(OnCadenceZonesCollectionChanged);
			Logbook.ClimbZones.CollectionChanged += new Common.Data.NotifyCollectionChangedEventHandler<Common.Data.Fitness.IZoneCategory>(OnClimbZonesCollectionChanged);
			Logbook.HeartRateZones.CollectionChanged += new Common.Data.NotifyCollectionChangedEventHandler<Common.Data.Fitness.IZoneCategory>(OnHeartRateZonesCollectionChanged);
			Logbook.PowerZones.CollectionChanged += new Common.Data.NotifyCollectionChangedEventHandler<Common.Data.Fitness.IZoneCategory>(OnPowerZonesCollectionChanged);
			Logbook.SpeedZones.CollectionChanged += new Common.Data.NotifyCollectionChangedEventHandler<Common.Data.Fitness.IZoneCategory>(OnSpeedZonesCollectionChanged);
			
			// Activity categories are watched through AllCategories rather than the collection
			// itself, unlike the zone collections.
			activityCategoryEvents.Items = Data.ActivityCategory.AllCategories(Logbook.ActivityCategories);
			cadenceZoneEvents.Items = Logbook.CadenceZones;
			climbZoneEvents.Items = Logbook.ClimbZones;
			heartRateZoneEvents.Items = Logbook.HeartRateZones;
			powerZoneEvents.Items = Logbook.PowerZones;
			speedZoneEvents.Items = Logbook.SpeedZones;
		}
		
		private void OnActivityCategoriesCollectionChanged(object sender, Common.Data.NotifyCollectionChangedEventArgs<Common.Data.Fitness.IActivityCategory> e) {
			// The collection handlers read Logbook without a null check; they are only hooked
			// while a logbook is set, and are unhooked before it is replaced or cleared.
			activityCategoryEvents.Items = Data.ActivityCategory.AllCategories(Logbook.ActivityCategories);
		}
		private void OnCadenceZonesCollectionChanged(object sender, Common.Data.NotifyCollectionChangedEventArgs<Common.Data.Fitness.IZoneCategory> e) {
			// Reassigning Items lets the manager pick up added zones and drop removed ones.
			cadenceZoneEvents.Items = Logbook.CadenceZones;
		}
		private void OnClimbZonesCollectionChanged(object sender, Common.Data.NotifyCollectionChangedEventArgs<Common.Data.Fitness.IZoneCategory> e) {
			climbZoneEvents.Items = Logbook.ClimbZones;
		}
		private void OnHeartRateZonesCollectionChanged(object sender, Common.Data.NotifyCollectionChangedEventArgs<Common.Data.Fitness.IZoneCategory> e) {
			heartRateZoneEvents.Items = Logbook.HeartRateZones;
		}
		private void OnPowerZonesCollectionChanged(object sender, Common.Data.NotifyCollectionChangedEventArgs<Common.Data.Fitness.IZoneCategory> e) {
			powerZoneEvents.Items = Logbook.PowerZones;
		}
		private void OnSpeedZonesCollectionChanged(object sender, Common.Data.NotifyCollectionChangedEventArgs<Common.Data.Fitness.IZoneCategory> e) {
			speedZoneEvents.Items = Logbook.SpeedZones;
		}
	}
}
