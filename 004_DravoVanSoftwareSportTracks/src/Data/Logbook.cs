/*
 * Holds one training logbook in memory: the athlete, activities, activity categories, routes,
 * equipment, five kinds of zone categories, custom field definitions, excluded import dates,
 * extension data and per-service sharing switches. Nested list classes create and copy items so
 * that each new item is linked back to the owning logbook. The constructor attaches a handler to
 * each observable collection, so adds, removes and item property changes raise PropertyChanged and
 * set Modified. A new logbook starts with default zones and activity categories; ReadXml builds a
 * fresh instance and replaces those defaults only where the file supplies its own, and WriteXml
 * produces the matching element tree. Property notifications can be held back with QueueEvents and
 * released together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Xml;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Events;
namespace DravoVanSoftware.SportTracks.Data
{
	/// <summary>
	/// ReadXml sets the Loading field to true while it fills a new instance and back to false at
	/// the end.
	/// </summary>
	internal class Logbook : ILogbook, INotifyPropertyChanged, IExtensionData
	{
		/// <summary>
		/// A plain observable list that only keeps the owning logbook; unlike the other lists it
		/// has no creation helpers, so categories enter through InternalAddActivityCategory or the
		/// collection's own Add.
		/// </summary>
		private class ActivityCategoryList : ObservableCollection<IActivityCategory>, ILogbookActivityCategoryList
		{
			#region Private members

			private ILogbook logbook;
			
			#endregion

			#region Constructors

			public ActivityCategoryList(ILogbook logbook)
			{
				this.logbook = logbook;
			}

			#endregion
		}

		/// <summary>
		/// Route list whose Add creates routes already linked to the owning logbook; the same
		/// logbook is passed to CustomDataFieldCollection.CopyTo when a route is duplicated.
		/// </summary>
		private class RouteList : ObservableCollection<IRoute>, ILogbookRouteList
		{
			#region Private members

			private ILogbook logbook;

			#endregion

			#region Constructors

			public RouteList(ILogbook logbook)
			{
				this.logbook = logbook;
			}

			#endregion

			#region ILogbookRouteList Members

			/// <summary>
			/// Links the route to this logbook before inserting it, so it is never in the list
			/// unlinked; the insert raises CollectionChanged, which the logbook turns into a Routes
			/// notification and Modified.
			/// </summary>
			public IRoute Add()
			{
				Route route = new Route();
				route.Logbook = this.logbook;
				base.Add(route);
				return route;
			}

			/// <summary>
			/// A fresh route is added first and filled afterwards, so the copy is already in the
			/// list before any of its fields are set.
			/// </summary>
			public IRoute AddCopy(IRoute route)
			{
				IRoute copy = this.Add();
				this.CopyTo(route, copy);
				return copy;
			}

			protected virtual void CopyTo(IRoute selected, IRoute copy)
			{
				copy.Name = selected.Name;
				copy.Description = selected.Description;
				copy.Location = selected.Location;
				copy.Category = selected.Category;
				copy.Notes = selected.Notes;

				copy.Photo = selected.Photo;
				// The source's GPS track is passed to a new GPSRoute2 constructor rather than
				// assigned directly, so the copy gets its own route object.
				copy.GPSRoute = new DravoVanSoftware.Common.Data.GPS.GPSRoute2(selected.GPSRoute);
				// Custom field values are copied using the logbook's field definitions for the
				// IRoute type.
				CustomDataFieldCollection.CopyTo(
					this.logbook, typeof(IRoute),
					selected, copy);
			}

			#endregion
		}
		
		/// <summary>
		/// Equipment list that enforces the unlicensed item limit on both of its creation paths;
		/// InternalAddEquipmentItem calls the collection's Add(T) overload instead and so bypasses
		/// this check.
		/// </summary>
		private class EquipmentItemList : ObservableCollection<IEquipmentItem>, ILogbookEquipmentItemList
		{
			#region Private members

			private ILogbook logbook;

			#endregion

			#region Constructors

			public EquipmentItemList(ILogbook logbook)
			{
				this.logbook = logbook;
			}

			#endregion

			#region ILogbookEquipmentItemList Members

			public IEquipmentItem Add()
			{
				// Unlicensed installs may hold at most MaximumEquipmentItems entries: with a limit
				// of 5 and 5 items present, the next Add throws before anything is created. Sub
				// parts sit in the same flat list, so they count toward the limit too.
				if (!Application.Instance.IsLicensed
					&& this.logbook.Equipment.Count >= DravoVanSoftware.SportTracks.Util.Licensing.MaximumEquipmentItems)
					throw new InvalidOperationException(AddLicensingErrorMessage);
				EquipmentItem equip = new EquipmentItem(this.logbook);
				base.Add(equip);
				return equip;
			}

			public IEquipmentItem AddCopy(IEquipmentItem item)
			{
				// Tested here as well so a copy fails before Add runs; Add then repeats the same
				// test.
				if (!Application.Instance.IsLicensed
					&& this.logbook.Equipment.Count >= DravoVanSoftware.SportTracks.Util.Licensing.MaximumEquipmentItems)
					throw new InvalidOperationException(AddLicensingErrorMessage);
				IEquipmentItem copy = this.Add();
				this.CopyTo(item, copy);
				return copy;
			}

			/// <summary>
			/// Copies field by field into an item that Add already placed in the list, then copies
			/// the custom field values with the IEquipmentItem definitions.
			/// </summary>
			protected virtual void CopyTo(IEquipmentItem selected, IEquipmentItem copy)
			{
				copy.Brand = selected.Brand;
				copy.DatePurchased = selected.DatePurchased;
				copy.DisplayWithActivity = selected.DisplayWithActivity;
				// NaN values are skipped, so the copy keeps its initial expected life for that
				// measure instead of being assigned NaN.
				if (!Single.IsNaN(selected.ExpectedLifeKilometers))
					copy.ExpectedLifeKilometers = selected.ExpectedLifeKilometers;
				if (!Single.IsNaN(selected.ExpectedLifeMonths))
					copy.ExpectedLifeMonths = selected.ExpectedLifeMonths;
				if (!Single.IsNaN(selected.ExpectedLifeHours))
				copy.ExpectedLifeHours = selected.ExpectedLifeHours;
				copy.ExtraKilometersUsed = selected.ExtraKilometersUsed;
				copy.InUse = selected.InUse;
				copy.Model = selected.Model;
				copy.Notes = selected.Notes;
				copy.PartOf = selected.PartOf;
				copy.Photo = selected.Photo;
				copy.PhotoThumbnail = selected.PhotoThumbnail;
				// Prefill categories are cleared and refilled with the same category objects;
				// categories are not duplicated.
				copy.PrefillCategories.Clear();
				foreach (IActivityCategory category in selected.PrefillCategories)
					copy.PrefillCategories.Add(category);
				copy.SubParts.Clear();
				// Each sub part is duplicated through AddCopy, which adds a new entry to the
				// logbook list and runs the licence check per part: copying an item with two sub
				// parts adds three entries. If the limit is reached partway through, the entries
				// already added stay in the list.
				foreach (IEquipmentItem subPart in selected.SubParts)
					copy.SubParts.Add(this.AddCopy(subPart));
				// Type is copied only when PartOf is null after the assignment above, so copies of
				// sub parts keep their initial Type.
				if (copy.PartOf == null)
					copy.Type = selected.Type;
				copy.WeightKilograms = selected.WeightKilograms;
				copy.WeightUnits = selected.WeightUnits;
				CustomDataFieldCollection.CopyTo(
					this.logbook, typeof(IEquipmentItem),
					selected, copy);
			}

			/// <summary>
			/// Formats the licence error resource with a fixed application name as the first
			/// argument and the item limit as the second.
			/// </summary>
			private string AddLicensingErrorMessage
			{
				get
				{
					return string.Format(Properties.Resources.Licensing_Error_CantAddEquipment_Text,
						"SportTracks",
						DravoVanSoftware.SportTracks.Util.Licensing.MaximumEquipmentItems);
				}
			}

			#endregion
		}

		/// <summary>
		/// Names passed to PropertyChanged; several handlers use nameof instead, which yields the
		/// same strings only while the property names match these constants.
		/// </summary>
		public class PropertyName
		{
			public const string FileLocation = "FileLocation";
			public const string Modified = "Modified";
			public const string Activities = "Activities";
			public const string ActivityCategories = "ActivityCategories";
			public const string Routes = "Routes";
			public const string Equipment = "Equipment";

			public const string ClimbZones = "ClimbZones";
			public const string SpeedZones = "SpeedZones";
			public const string HeartRateZones = "HeartRateZones";
			public const string CadenceZones = "CadenceZones";
			public const string PowerZones = "PowerZones";
			
			public const string CustomDataFieldDefinitions = "CustomDataFieldDefinitions";

			public const string ExcludedOnPriorImport = "ExcludedOnPriorImport";

			public const string ExtensionData = "ExtensionData";
		}

		#region Private members

		/// <summary>
		/// Written as the version attribute of the root element; ReadXml does not read it back.
		/// </summary>
		private const string xmlVersionNumber = "3.0";
		/// <summary>
		/// Backing delegate for PropertyChanged, changed only through the lock-free add and remove
		/// accessors.
		/// </summary>
		private PropertyChangedEventHandler ph;
		/// <summary>
		/// Backing delegate for BeforeSave; FireBeforeSave invokes it.
		/// </summary>
		private EventHandler pi;
		/// <summary>
		/// Replaced by SetMetadata during ReadXml; the Modified setter stamps its modification
		/// time.
		/// </summary>
		private ItemMetadata metadata = new ItemMetadata();
		/// <summary>
		/// Empty until set; while it is empty, ReadOnly reports true because reading the file
		/// attributes fails.
		/// </summary>
		private string fileLocation = "";
		/// <summary>
		/// A new GUID string per instance; ReadXml overwrites it with the file's referenceId
		/// attribute when one is present.
		/// </summary>
		private string referenceId;
		private bool bModified;
		/// <summary>
		/// Only stored and returned by Unsaved, with no notification.
		/// </summary>
		private bool bUnsaved;

		internal bool Loading;
		/// <summary>
		/// Swap the store only through SetExtensionData so that the DataChanged subscription moves
		/// with it.
		/// </summary>
		private ExtensionData extensionData;

		/// <summary>
		/// Activity list whose Add creates an activity linked to this logbook with a given start
		/// time.
		/// </summary>
		private class ActivityList : ObservableCollection<IActivity>, ILogbookActivityList
		{
			private ILogbook logbook;

			public ActivityList(ILogbook logbook)
			{
				this.logbook = logbook;
			}

			/// <summary>
			/// Logbook and StartTime are set before base.Add, so the activity is already complete
			/// when the add is announced to the Activities handler.
			/// </summary>
			public IActivity Add(DateTime startTime)
			{
				Activity activity = new Activity();
				activity.Logbook = this.logbook;
				activity.StartTime = startTime;
				base.Add(activity);
				return activity;
			}

			/// <summary>
			/// The copy keeps the source's start time; everything else comes from Activity.CopyTo
			/// followed by the custom field copy.
			/// </summary>
			public IActivity AddCopy(IActivity activity)
			{
				IActivity copy = this.Add(activity.StartTime);
				this.CopyTo(activity, copy);
				return copy;
			}

			protected virtual void CopyTo(IActivity selected, IActivity copy)
			{
				Activity.CopyTo(selected, copy);
				CustomDataFieldCollection.CopyTo(
					this.logbook, typeof(IActivity),
					selected, copy);
			}
		}

		private IAthlete athlete;
		/// <summary>
		/// These list fields are assigned only in the constructor, so the handlers attached there
		/// stay attached for the logbook's lifetime.
		/// </summary>
		private ActivityList activities;
		private ActivityCategoryList activityCategories;
		private RouteList routes;
		private EquipmentItemList equipment;

		/// <summary>
		/// Forwards category property changes; the constructor uses it to set Modified.
		/// </summary>
		private DravoVanSoftware.SportTracks.Events.LogbookPropertyChangeEvents events;

		/// <summary>
		/// Each zone list starts empty and receives its defaults at the end of the constructor,
		/// after its change handler is attached.
		/// </summary>
		private ZoneCategoryList.ClimbZoneCategoryList climbZones = new ZoneCategoryList.ClimbZoneCategoryList();
		private ZoneCategoryList.SpeedZoneCategoryList speedZones = new ZoneCategoryList.SpeedZoneCategoryList();
		private ZoneCategoryList.HeartRateZoneCategoryList heartRateZones = new ZoneCategoryList.HeartRateZoneCategoryList();
		private ZoneCategoryList.CadenceZoneCategoryList cadenceZones = new ZoneCategoryList.CadenceZoneCategoryList();
		private ZoneCategoryList.PowerZoneCategoryList powerZones = new ZoneCategoryList.PowerZoneCategoryList();

		private CustomDataFieldDefinitionList customDataFieldDefinitions = new CustomDataFieldDefinitionList();

		/// <summary>
		/// Date-time values recorded as excluded on earlier imports; they are written as a binary
		/// array.
		/// </summary>
		private ObservableCollection<DateTime> excludedOnPriorImport = new ObservableCollection<DateTime>();

		/// <summary>
		/// Holds only disabled service ids, always with the value true; an id that is absent counts
		/// as enabled, and the value itself is never read.
		/// </summary>
		private IDictionary<Guid, bool> disabledSharingServices = new Dictionary<Guid, bool>();

		#endregion

		#region Constructors

		public Logbook()
		{
			// The collections are created before anything subscribes to them, since the handlers
			// attached below need them to exist.
			this.athlete = new Athlete(this);
			this.activities = new ActivityList(this);
			this.activityCategories = new ActivityCategoryList(this);
			this.routes = new RouteList(this);
			this.equipment = new EquipmentItemList(this);

			this.referenceId = Guid.NewGuid().ToString();
			
			// Installed through SetExtensionData so that the DataChanged subscription is made
			// together with the store.
			this.SetExtensionData(new ExtensionData());

			this.events = new LogbookPropertyChangeEvents(this);

			// Category property changes arrive through the events object rather than through
			// per-item listeners, because the category list handler below does not subscribe to
			// individual categories.
			this.events.ActivityCategoryPropertyChanged +=
				new ActivityCategoryPropertyChangeEventHandler(
					delegate(object sender, ActivityCategoryPropertyChangeEventArgs e)
					{
						Modified = true;
					});
			((INotifyPropertyChanged)this.athlete).PropertyChanged += this.MarkModified;

			// Activities and equipment use named handlers because removing either one must also
			// cut the link stored on the other side.
			this.activities.CollectionChanged += this.OnActivitiesCollectionChanged;
			// Categories raise ActivityCategories and set Modified, but no listener is attached to
			// the categories themselves.
			this.activityCategories.CollectionChanged +=
				new NotifyCollectionChangedEventHandler<IActivityCategory>(delegate(object sender, NotifyCollectionChangedEventArgs<IActivityCategory> e)
				{
					OnPropertyChanged(nameof(ActivityCategories));
					Modified = true;
				});
			// Routes, zones and field definitions share OnPropertyObjectCollectionChanged, which
			// also moves MarkModified listeners onto added items and off removed ones.
			this.routes.CollectionChanged +=
				new NotifyCollectionChangedEventHandler<IRoute>(delegate(object sender, NotifyCollectionChangedEventArgs<IRoute> e)
				{
					OnPropertyObjectCollectionChanged<IRoute>(sender, e, nameof(Routes));
				});
			this.equipment.CollectionChanged += this.OnEquipmentCollectionChanged;
			this.climbZones.CollectionChanged +=
				new NotifyCollectionChangedEventHandler<IZoneCategory>(delegate(object sender, NotifyCollectionChangedEventArgs<IZoneCategory> e)
				{
					OnPropertyObjectCollectionChanged<IZoneCategory>(sender, e, nameof(ClimbZones));
				});
			this.speedZones.CollectionChanged +=
				new NotifyCollectionChangedEventHandler<IZoneCategory>(delegate(object sender, NotifyCollectionChangedEventArgs<IZoneCategory> e)
				{
					OnPropertyObjectCollectionChanged<IZoneCategory>(sender, e, nameof(SpeedZones));
				});
			this.heartRateZones.CollectionChanged +=
				new NotifyCollectionChangedEventHandler<IZoneCategory>(delegate(object sender, NotifyCollectionChangedEventArgs<IZoneCategory> e)
				{
					OnPropertyObjectCollectionChanged<IZoneCategory>(sender, e, nameof(HeartRateZones));
				});
			this.cadenceZones.CollectionChanged +=
				new NotifyCollectionChangedEventHandler<IZoneCategory>(delegate(object sender, NotifyCollectionChangedEventArgs<IZoneCategory> e)
				{
					OnPropertyObjectCollectionChanged<IZoneCategory>(sender, e, nameof(CadenceZones));
				});
			this.powerZones.CollectionChanged +=
				new NotifyCollectionChangedEventHandler<IZoneCategory>(delegate(object sender, NotifyCollectionChangedEventArgs<IZoneCategory> e)
				{
					OnPropertyObjectCollectionChanged<IZoneCategory>(sender, e, nameof(PowerZones));
				});
			this.customDataFieldDefinitions.CollectionChanged +=
				new NotifyCollectionChangedEventHandler<ICustomDataFieldDefinition>(delegate(object sender, NotifyCollectionChangedEventArgs<ICustomDataFieldDefinition> e)
				{
					OnPropertyObjectCollectionChanged<ICustomDataFieldDefinition>(sender, e, nameof(CustomDataFieldDefinitions));
				});
			// Excluded dates are plain values with no property events, so only the notification
			// and Modified are needed.
			this.excludedOnPriorImport.CollectionChanged +=
				new NotifyCollectionChangedEventHandler<DateTime>(delegate(object sender, NotifyCollectionChangedEventArgs<DateTime> e)
				{
					OnPropertyChanged(nameof(ExcludedOnPriorImport));
					Modified = true;
				});


			if (this.extensionData != null)
				this.extensionData.DataChanged += this.OnExtensionDataDataChanged;

			// Defaults are added after all the handlers above are attached, so each default zone
			// category gets a MarkModified listener. Speed zones must exist before the categories
			// are built, because the default cycling category takes SpeedZones[1].
			this.CreateDefaultClimbZones();
			this.CreateDefaultSpeedZones();
			this.CreateDefaultHeartRateZones();
			this.CreateDefaultCadenceZones();
			this.CreateDefaultPowerZones();

			CreateDefaultActivityCategories(this);
		}

		#endregion

		#region ILogbook Members

		/// <summary>
		/// Compare-and-swap loop: the combined delegate is built from the value just read and
		/// stored only if ph still holds that value; otherwise the loop retries with the newer
		/// value. Two threads subscribing at the same moment both end up in the list without a
		/// lock.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				PropertyChangedEventHandler currentHandler = this.ph, expectedHandler, newHandler;
				do
				{
					expectedHandler = currentHandler;
					newHandler = (PropertyChangedEventHandler)Delegate.Combine(expectedHandler, value);
					currentHandler = System.Threading.Interlocked.CompareExchange(ref this.ph, newHandler, expectedHandler);
				}
				while ((object)currentHandler != (object)expectedHandler);
			}
			// Same retry loop using Delegate.Remove; removing a handler that was never added
			// leaves the list unchanged.
			remove
			{
				PropertyChangedEventHandler currentHandler = this.ph, expectedHandler, newHandler;
				do
				{
					expectedHandler = currentHandler;
					newHandler = (PropertyChangedEventHandler)Delegate.Remove(expectedHandler, value);
					currentHandler = System.Threading.Interlocked.CompareExchange(ref this.ph, newHandler, expectedHandler);
				}
				while ((object)currentHandler != (object)expectedHandler);
			}
		}

		public DravoVanSoftware.SportTracks.Events.LogbookPropertyChangeEvents Events
		{
			get
			{
				return this.events;
			}
		}

		public string ReferenceId
		{
			get
			{
				return this.referenceId;
			}
			set
			{
				this.referenceId = value;
			}
		}

		public IItemMetadata Metadata
		{
			get
			{
				return this.metadata;
			}
		}

		/// <summary>
		/// Replaces the whole metadata object; ReadXml calls this with the metadata read from the
		/// file.
		/// </summary>
		internal void SetMetadata(ItemMetadata metadata)
		{
			this.metadata = metadata;
		}

		public string FileLocation
		{
			get
			{
				return this.fileLocation;
			}
			set
			{
				this.fileLocation = value;
				OnPropertyChanged(nameof(FileLocation));
			}
		}

		public bool Modified
		{
			get
			{
				return bModified;
			}
			set
			{
				// Only a real change is acted on, so setting true again neither re-stamps the time
				// nor raises the event again.
				if (bModified != value)
				{
					// Only the false-to-true transition stamps metadata.Modified; clearing the
					// flag leaves the last stamp in place.
					if (value)
						this.metadata.Modified = ItemMetadata.NowTime;

					bModified = value;
					OnPropertyChanged(nameof(Modified));
				}
			}
		}

		public bool ReadOnly
		{
			get
			{
				// Any failure to read the attributes, including an empty or missing path, is
				// reported as read-only.
				try
				{
					var attributes = File.GetAttributes(this.FileLocation);
					return ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly);
				}
                catch { }
				return true;
			}
		}

		public bool Unsaved
		{
			get
			{
				return this.bUnsaved;
			}

			set
			{
				if (this.bUnsaved != value)
				{
					this.bUnsaved = value;
				}
			}
		}

		public bool Save()
		{
			return Application.Instance.SaveLogbook(true);
		}

		public IAthlete Athlete
		{
			get
			{
				return this.athlete;
			}
		}

		public ILogbookActivityList Activities
		{
			get
			{
				return this.activities;
			}
		}

		public ILogbookActivityCategoryList ActivityCategories
		{
			get
			{
				return this.activityCategories;
			}
		}

		public ILogbookRouteList Routes
		{
			get
			{
				return this.routes;
			}
		}

		public ILogbookEquipmentItemList Equipment
		{
			get
			{
				return this.equipment;
			}
		}

		public IZoneCategoryList ClimbZones
		{
			get
			{
				return this.climbZones;
			}
		}

		public IZoneCategoryList SpeedZones
		{
			get
			{
				return this.speedZones;
			}
		}

		public IZoneCategoryList HeartRateZones
		{
			get
			{
				return this.heartRateZones;
			}
		}

		public IZoneCategoryList CadenceZones
		{
			get
			{
				return this.cadenceZones;
			}
		}

		public IZoneCategoryList PowerZones
		{
			get
			{
				return this.powerZones;
			}
		}

		public ICustomDataFieldDefinitionList CustomDataFieldDefinitions
		{
			get
			{
				return this.customDataFieldDefinitions;
			}
		}

		/// <summary>
		/// Exposed as IList, so callers' adds and removes still go through the observable
		/// collection and mark the logbook modified.
		/// </summary>
		public System.Collections.Generic.IList<DateTime> ExcludedOnPriorImport
		{
			get
			{
				return this.excludedOnPriorImport;
			}
		}

		/// <summary>
		/// Enabling removes the id and disabling adds it, and Modified is set only when the state
		/// actually flips; disabling the same id twice stores it once and marks the logbook
		/// modified once.
		/// </summary>
		public void SetSharingEnabled(Guid id, bool enabled)
		{
			if (enabled)
			{
				if (this.disabledSharingServices.ContainsKey(id))
				{
					this.disabledSharingServices.Remove(id);
					Modified = true;
				}
			}
			else
			{
				if (!this.disabledSharingServices.ContainsKey(id))
				{
					this.disabledSharingServices.Add(id, true);
					Modified = true;
				}
			}
		}

		/// <summary>
		/// Any id not recorded as disabled, including one that has never been seen, counts as
		/// enabled.
		/// </summary>
		public bool GetSharingEnabled(Guid id)
		{
			if (disabledSharingServices.ContainsKey(id))
				return false;
			return true;
		}

		/// <summary>
		/// Uses the same lock-free combine loop as PropertyChanged, on the pi field.
		/// </summary>
		public event EventHandler BeforeSave
		{
			add
			{
				EventHandler currentHandler = this.pi, expectedHandler, newHandler;
				do
				{
					expectedHandler = currentHandler;
					newHandler = (EventHandler)Delegate.Combine(expectedHandler, value);
					currentHandler = System.Threading.Interlocked.CompareExchange(ref this.pi, newHandler, expectedHandler);
				}
				while ((object)currentHandler != (object)expectedHandler);
			}
			remove
			{
				EventHandler currentHandler = this.pi, expectedHandler, newHandler;
				do
				{
					expectedHandler = currentHandler;
					newHandler = (EventHandler)Delegate.Remove(expectedHandler, value);
					currentHandler = System.Threading.Interlocked.CompareExchange(ref this.pi, newHandler, expectedHandler);
				}
				while ((object)currentHandler != (object)expectedHandler);
			}
		}

		/// <summary>
		/// Any exception from Path.GetFileName yields an empty string instead of propagating.
		/// </summary>
		public static string FileName(ILogbook logbook)
		{
			try { return Path.GetFileName(logbook.FileLocation); }
			catch { }
			return "";
		}

		/// <summary>
		/// Any exception from Path.GetDirectoryName yields an empty string instead of propagating.
		/// </summary>
		public static string DirectoryName(ILogbook logbook)
		{
			try { return Path.GetDirectoryName(logbook.FileLocation); }
			catch { }
			return "";
		}

		/// <summary>
		/// Does nothing when any category already exists, so after a load it fills in only when the
		/// file had none. Otherwise it adds the two roots made by CreateMyActivities and
		/// CreateMyFriendsActivities, then builds children under the first root from the
		/// application configuration, or from the built-in set when no configuration is present.
		/// </summary>
		public static void CreateDefaultActivityCategories(Logbook logbook)
		{
			if (logbook.ActivityCategories.Count > 0)
				return;

			IActivityCategory myCategories = ActivityCategory.CreateMyActivities(logbook);
			logbook.InternalAddActivityCategory(myCategories);
			IActivityCategory myFriendCategories = ActivityCategory.CreateMyFriendsActivities(logbook);
			logbook.InternalAddActivityCategory(myFriendCategories);

			// If have a configuration file, use the configuration to determine
			// the initial categories.
			DravoVanSoftware.SportTracks.Util.ApplicationConfiguration.ActivityCategoryInfo rootCategory = DravoVanSoftware.SportTracks.Util.ApplicationConfiguration.Instance.MyActivitiesCategory();
			// With a configuration present, the first root takes its settings and subcategories
			// from it, the friends root copies only its speed units, and the built-in set below is
			// skipped.
			if (rootCategory != null)
			{
				// My Activities.
				FillCategoryInfo(myCategories, rootCategory);
	
				// and sub categories.
				foreach (DravoVanSoftware.SportTracks.Util.ApplicationConfiguration.ActivityCategoryInfo subCategoryInfo in rootCategory.SubCategories)
					CreateSubCategory(logbook, subCategoryInfo, myCategories);

				// My Friends Activities.
				myFriendCategories.SpeedUnits = myCategories.SpeedUnits;

				return;
			}

			// Otherwise, create the built-in default categories.
			
			// My Activities.
			IActivityCategory runningCategory;
			// Child categories are attached only by setting Parent; only the two roots are added
			// to the logbook's list here.
			IActivityCategory running = new ActivityCategory(logbook, Properties.Resources.Data_ActivityCategory_MyActivities_Running_Name);
			running.Parent = myCategories;
			running.UseParentSettings = false;
			running.SpeedUnits = Speed.Units.Pace;
			running.CalorieCalculationMethod = Plugin.CalorieCalculationManager.Instance.FindCalorieCalculationMethodById(DravoVanSoftware.SportTracks.Algorithm.CalorieCalculation.Running.Id);
			// The stopped-speed threshold depends on the UI culture name: en-US gets one value and
			// every other culture gets the other.
			if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name == "en-US")
				running.StoppedMetersPerSecond = 1.0729f;
			else
				running.StoppedMetersPerSecond = 1.11111f;
			// runningCategory is reused for each child; once Parent is set, the variable no longer
			// needs that child.
			runningCategory = new ActivityCategory(logbook, Properties.Resources.Data_ActivityCategory_MyActivities_Running_Speed_Name);
			runningCategory.Parent = running;
			runningCategory = new ActivityCategory(logbook, Properties.Resources.Data_ActivityCategory_MyActivities_Running_Hills_Name);
			runningCategory.Parent = running;
			runningCategory = new ActivityCategory(logbook, Properties.Resources.Data_ActivityCategory_MyActivities_Running_Trail_Name);
			runningCategory.Parent = running;
			runningCategory = new ActivityCategory(logbook, Properties.Resources.Data_ActivityCategory_MyActivities_Running_Treadmill_Name);
			runningCategory.Parent = running;
			runningCategory = new ActivityCategory(logbook, Properties.Resources.Data_ActivityCategory_MyActivities_Running_Race_Name);
			runningCategory.Parent = running;

			IActivityCategory cycling = new ActivityCategory(logbook, Properties.Resources.Data_ActivityCategory_MyActivities_Cycling_Name);
			cycling.Parent = myCategories;
			cycling.UseParentSettings = false;
			cycling.SpeedUnits = Speed.Units.Speed;
			// Guarded because the speed zone list can hold fewer than two categories after ReadXml
			// has replaced the zones from a file; with the constructor's defaults, index 1 is the
			// second default category.
			if (logbook.SpeedZones.Count > 1)
				cycling.SpeedZone = logbook.SpeedZones[1]; // Cycling.
			cycling.CalorieCalculationMethod = Plugin.CalorieCalculationManager.Instance.FindCalorieCalculationMethodById(DravoVanSoftware.SportTracks.Algorithm.CalorieCalculation.Cycling.Id);
			IActivityCategory cyclingCategory;
			cyclingCategory = new ActivityCategory(logbook, Properties.Resources.Data_ActivityCategory_MyActivities_Cycling_Road_Name);
			cyclingCategory.Parent = cycling;
			cyclingCategory = new ActivityCategory(logbook, Properties.Resources.Data_ActivityCategory_MyActivities_Cycling_Trail_Name);
			cyclingCategory.Parent = cycling;
			cyclingCategory = new ActivityCategory(logbook, Properties.Resources.Data_ActivityCategory_MyActivities_Cycling_Race_Name);
			cyclingCategory.Parent = cycling;

			IActivityCategory swimming = new ActivityCategory(logbook, Properties.Resources.Data_ActivityCategory_MyActivities_Swimming_Name);
			swimming.Parent = myCategories;
			swimming.UseParentSettings = false;
			swimming.CalorieCalculationMethod = Plugin.CalorieCalculationManager.Instance.FindCalorieCalculationMethodById(DravoVanSoftware.SportTracks.Algorithm.CalorieCalculation.Swimming.Id);
			// Swimming uses its own length units instead of the system ones, with pace per 100
			// units and speed per mile or kilometre, chosen by the same en-US check.
			swimming.UseSystemLengthUnits = false;
			swimming.UseAdvancedSpeedOptions = true;
			if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name == "en-US")
			{
				swimming.DistanceUnits = Length.Units.Yard;
				swimming.PaceDistance = new Length(100, Length.Units.Yard);
				swimming.SpeedDistance = new Length(1, Length.Units.Mile);
			}
			else
			{
				swimming.DistanceUnits = Length.Units.Meter;
				swimming.PaceDistance = new Length(100, Length.Units.Meter);
				swimming.SpeedDistance = new Length(1, Length.Units.Kilometer);
			}

			IActivityCategory otherCategory;
			// No settings of its own are set for this category here.
			otherCategory = new ActivityCategory(logbook, Properties.Resources.Data_ActivityCategory_MyActivities_Other_Name);
			otherCategory.Parent = myCategories;
			
		}

		#endregion

		#region IExtensionData Members

		/// <summary>
		/// All four extension accessors forward to whichever store SetExtensionData installed last,
		/// which ReadXml may replace.
		/// </summary>
		public byte[] GetExtensionData(Guid id)
		{
			return this.extensionData.GetExtensionData(id);
		}

		public string GetExtensionText(Guid id)
		{
			return this.extensionData.GetExtensionText(id);
		}

		public void SetExtensionData(Guid id, byte[] data)
		{
			this.extensionData.SetExtensionData(id, data);
		}

		public void SetExtensionText(Guid id, string text)
		{
			this.extensionData.SetExtensionText(id, text);
		}

		#endregion

		#region Internal methods

		/// <summary>
		/// Used by ReadXml; the cast selects the collection's Add(T), so the activity passes
		/// through the Activities change handler like any other add.
		/// </summary>
		internal void InternalAddActivity(Activity activity)
		{
			activity.Logbook = this;
			((ObservableCollection<IActivity>)this.activities).Add(activity);
		}

		internal void InternalClearActivityCategories()
		{
			this.activityCategories.Clear();
		}

		internal void InternalAddCustomFieldDefinition(ICustomDataFieldDefinition fieldDefinition)
		{
			this.customDataFieldDefinitions.Add(fieldDefinition);
		}

		internal void InternalAddActivityCategory(IActivityCategory activityCategory)
		{
			this.activityCategories.Add(activityCategory);
		}

		internal void InternalAddRoute(Route route)
		{
			route.Logbook = this;
			this.routes.Add((IRoute)route);
		}

		/// <summary>
		/// Calls the collection's Add(T) rather than the parameterless Add, so items loaded from a
		/// file are not subject to the unlicensed limit.
		/// </summary>
		internal void InternalAddEquipmentItem(IEquipmentItem item)
		{
			this.equipment.Add(item);
		}

		/// <summary>
		/// Handler exceptions are logged and do not reach the caller; as with any multicast
		/// delegate, handlers after a failing one are not run.
		/// </summary>
		internal void FireBeforeSave()
		{
			try
			{
				EventHandler invocationList = this.pi;
				if (invocationList != null) invocationList(this, new EventArgs());
			}
			catch (Exception ex)
			{
				Logger.GetLogger(this.GetType()).Error(ex);
			}
		}

		#endregion

		#region private methods

		/// <summary>
		/// Keeps both ends of the activity and equipment link, and the modified listeners, in step:
		/// removed activities are unlinked from this logbook, added ones are linked, and listeners
		/// are moved for the activity, its Laps collection and each lap. A Replace runs both
		/// halves, old items first.
		/// </summary>
		private void OnActivitiesCollectionChanged(object sender, NotifyCollectionChangedEventArgs<IActivity> e)
		{
			// If old activities are being removed - see what equipment was associated with
			// them and remove the association, since the other end is going away.
			if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
				foreach (IActivity removedActivity in e.OldItems)
				{
					foreach (IEquipmentItem equipment in this.Equipment)
						if (equipment.ActivitiesUsedWith.Contains(removedActivity))
							equipment.ActivitiesUsedWith.Remove(removedActivity);

					if (removedActivity is Activity)
						((Activity)removedActivity).Logbook = null;
					if (removedActivity is Route)
						((Route)removedActivity).Logbook = null;
				}

			if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
				foreach (IActivity addedActivity in e.NewItems)
				{
					if (addedActivity is Activity)
						((Activity)addedActivity).Logbook = this;
					if (addedActivity is Route)
						((Route)addedActivity).Logbook = this;
				}

			{
				// Raised before the listener swap and Modified, in the same order as the shared
				// collection handler.
				OnPropertyChanged(nameof(Activities));

				if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
					foreach (IActivity removedActivity in e.OldItems)
					{
						((INotifyPropertyChanged)removedActivity).PropertyChanged -= this.MarkModified;
						((INotifyCollectionChanged<ILapInfo>)removedActivity.Laps).CollectionChanged -= this.OnActivityLapsCollectionChanged;
						// Each lap also gains or loses a MarkModified listener, so editing a lap
						// marks the logbook modified, while adding or removing laps goes through
						// OnActivityLapsCollectionChanged.
						this.RemovePropertyObjectModifiedListeners<ILapInfo>(removedActivity.Laps);
					}

				if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
					foreach (IActivity addedActivity in e.NewItems)
					{
						((INotifyPropertyChanged)addedActivity).PropertyChanged += this.MarkModified;
						((INotifyCollectionChanged<ILapInfo>)addedActivity.Laps).CollectionChanged += this.OnActivityLapsCollectionChanged;
						this.AddPropertyObjectModifiedListeners<ILapInfo>(addedActivity.Laps);
					}

				Modified = true;
			}
		}

		/// <summary>
		/// Passes a null property name, so changes to a lap list raise no PropertyChanged but still
		/// move listeners and set Modified.
		/// </summary>
		private void OnActivityLapsCollectionChanged(object sender, NotifyCollectionChangedEventArgs<ILapInfo> e)
		{
			OnPropertyObjectCollectionChanged<ILapInfo>(sender, e, null);
		}

		/// <summary>
		/// Removing equipment first strips it from the EquipmentUsed list of every activity it was
		/// used with; the shared handler then moves listeners and raises Equipment.
		/// </summary>
		private void OnEquipmentCollectionChanged(object sender, NotifyCollectionChangedEventArgs<IEquipmentItem> e)
		{
			if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
			{
				foreach (IEquipmentItem removed in e.OldItems)
				{
					// Can't foreach directly since removing activities changes the collection being enumerated
					IList<IActivity> removedActivities =
						new List<IActivity>(removed.ActivitiesUsedWith);
					foreach (IActivity activity in removedActivities)
						if (activity.EquipmentUsed.Contains(removed))
							activity.EquipmentUsed.Remove(removed);
				}
			}

			this.OnPropertyObjectCollectionChanged<IEquipmentItem>(sender, e, nameof(Equipment));
		}

		private void OnZoneCategoryCollectionChanged<T>(object sender, NotifyCollectionChangedEventArgs<T> e, string propertyName) where T : IZoneCategory
		{
			OnPropertyChanged(propertyName);

			if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
				foreach (T zone in e.OldItems)
					zone.PropertyChanged -= this.MarkModified;

			if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
				foreach (T zone in e.NewItems)
					zone.PropertyChanged += this.MarkModified;

			Modified = true;
		}

		private void OnZonesCollectionChanged(object sender, NotifyCollectionChangedEventArgs<INamedLowHighZone> e)
		{
		}

		/// <summary>
		/// Each CreateDefault method fills only an empty list, so calling it on a list that already
		/// holds categories does nothing.
		/// </summary>
		private void CreateDefaultClimbZones()
		{
			if (climbZones.Count == 0)
				climbZones.Add(ClimbZone.DefaultZoneCategory);
		}

		/// <summary>
		/// Running is added first and cycling second; the default cycling activity category relies
		/// on this order through SpeedZones[1].
		/// </summary>
		private void CreateDefaultSpeedZones()
		{
			if (speedZones.Count == 0)
			{
				speedZones.Add(SpeedZone.DefaultRunningCategory);
				speedZones.Add(SpeedZone.DefaultCyclingCategory);
			}
		}

		/// <summary>
		/// Heart rate, cadence and power each get one standard category whose zones are copied in
		/// from that type's DefaultZones list.
		/// </summary>
		private void CreateDefaultHeartRateZones()
		{
			if (heartRateZones.Count == 0)
			{
				ZoneCategory category = new ZoneCategory(Properties.Resources.Data_HeartRateZone_Standard);
				heartRateZones.Add(category);
				IList<INamedLowHighZone> zones = HeartRateZone.DefaultZones;
				foreach (INamedLowHighZone zone in zones)
					category.Zones.Add(zone);
			}
		}

		private void CreateDefaultCadenceZones()
		{
			if (cadenceZones.Count == 0)
			{
				ZoneCategory category = new ZoneCategory(Properties.Resources.Data_CadenceZone_Standard);
				cadenceZones.Add(category);
				IList<INamedLowHighZone> zones = CadenceZone.DefaultZones;
				foreach (INamedLowHighZone zone in zones)
					category.Zones.Add(zone);
			}
		}

		private void CreateDefaultPowerZones()
		{
			if (powerZones.Count == 0)
			{
				ZoneCategory category = new ZoneCategory(Properties.Resources.Data_PowerZone_Standard);
				powerZones.Add(category);
				IList<INamedLowHighZone> zones = PowerZone.DefaultZones;
				foreach (INamedLowHighZone zone in zones)
					category.Zones.Add(zone);
			}
		}

		/// <summary>
		/// Settings are applied in two groups, and each group turns off inheritance only when the
		/// configuration supplies something for it. For example, a configuration that sets only
		/// DistanceUnits leaves UseParentSettings untouched but sets UseSystemLengthUnits to false.
		/// </summary>
		private static void FillCategoryInfo(IActivityCategory category, DravoVanSoftware.SportTracks.Util.ApplicationConfiguration.ActivityCategoryInfo categoryInfo)
		{
			// An empty calorie id and a NaN stopped speed both count as not supplied.
			if (categoryInfo.SpeedUnits.HasValue || !Single.IsNaN(categoryInfo.StoppedMetersPerSecond) || categoryInfo.CalorieCalculationId.Length > 0)
			{
				category.UseParentSettings = false;
				if (categoryInfo.SpeedUnits.HasValue)
					category.SpeedUnits = categoryInfo.SpeedUnits.Value;
				if (!Single.IsNaN(categoryInfo.StoppedMetersPerSecond))
					category.StoppedMetersPerSecond = categoryInfo.StoppedMetersPerSecond;
				// When the lookup returns null, the category keeps its current calorie method.
				ICalorieCalculationMethod calorieCalculationMethod = Plugin.CalorieCalculationManager.Instance.FindCalorieCalculationMethodById(categoryInfo.CalorieCalculationId);
				if (calorieCalculationMethod != null)
					category.CalorieCalculationMethod = calorieCalculationMethod;
			}

			if (categoryInfo.DistanceUnits.HasValue || categoryInfo.ElevationUnits.HasValue)
			{
				category.UseSystemLengthUnits = false;
				if (categoryInfo.DistanceUnits.HasValue)
					category.DistanceUnits = categoryInfo.DistanceUnits.Value;
				if (categoryInfo.ElevationUnits.HasValue)
					category.ElevationUnits = categoryInfo.ElevationUnits.Value;
			}
		}

		/// <summary>
		/// Entries with an empty name are skipped together with their settings; this builds a
		/// single level, attached under the given parent.
		/// </summary>
		private static void CreateSubCategory(ILogbook logbook, DravoVanSoftware.SportTracks.Util.ApplicationConfiguration.ActivityCategoryInfo categoryInfo, IActivityCategory parentCategory)
		{
			if (categoryInfo.Name.Length == 0)
				return;

			IActivityCategory category = new ActivityCategory(logbook, categoryInfo.Name);
			category.Parent = parentCategory;
			FillCategoryInfo(category, categoryInfo);
		}

		/// <summary>
		/// Shared collection handler: it raises propertyName, moves MarkModified listeners off old
		/// items and onto new ones, then sets Modified. A Replace event does both moves.
		/// </summary>
		private void OnPropertyObjectCollectionChanged<T>(object sender, NotifyCollectionChangedEventArgs<T> e, string propertyName) where T : INotifyPropertyChanged
		{
			OnPropertyChanged(propertyName);

			if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
				this.RemovePropertyObjectModifiedListeners(e.OldItems);

			if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
				this.AddPropertyObjectModifiedListeners(e.NewItems);

			Modified = true;
		}

		private void RemovePropertyObjectModifiedListeners<T>(IEnumerable<T> items) where T : INotifyPropertyChanged
		{
			foreach (T item in items)
				item.PropertyChanged -= this.MarkModified;
		}

		/// <summary>
		/// Subscribing the same item twice adds two handlers, and each removal drops only one of
		/// them.
		/// </summary>
		private void AddPropertyObjectModifiedListeners<T>(IEnumerable<T> items) where T : INotifyPropertyChanged
		{
			foreach (T item in items)
				item.PropertyChanged += this.MarkModified;
		}

		/// <summary>
		/// Target of every per-item listener; the sender and property name are ignored.
		/// </summary>
		private void MarkModified(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			Modified = true;
		}

		/// <summary>
		/// A null or empty name raises nothing, which lets callers such as the lap handler skip the
		/// notification.
		/// </summary>
		/// <summary>
		/// While set, property changes are collected (each name once, in first-seen order) and
		/// raised when it is cleared.
		/// </summary>
		public bool QueueEvents
		{
			get { return queueEvents; }
			set
			{
				// Setting the current value again is ignored, so a second true does not nest and a
				// single false releases everything held.
				if (value == queueEvents)
					return;
				queueEvents = value;
				if (!queueEvents)
				{
					// The queue is copied and cleared before raising, so a handler that turns
					// queueing back on starts a fresh queue rather than altering the list being
					// walked. Example: changes to Modified, Routes and then Modified again while
					// queued are released as Modified followed by Routes.
					List<string> held = new List<string>(queuedPropertyNames);
					queuedPropertyNames.Clear();
					foreach (string propertyName in held)
						OnPropertyChanged(propertyName);
				}
			}
		}
		private bool queueEvents;
		private readonly List<string> queuedPropertyNames = new List<string>();

		private void OnPropertyChanged(string propertyName)
		{
			if (propertyName == null || propertyName.Length == 0)
				return;
			if (queueEvents)
			{
				if (!queuedPropertyNames.Contains(propertyName))
					queuedPropertyNames.Add(propertyName);
				return;
			}
			// Copy to a temporary variable to be thread-safe.
			PropertyChangedEventHandler invocationList = this.ph;
			if (invocationList != null)
				invocationList(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Removes this logbook's handler from the old store before storing and subscribing to the
		/// new one.
		/// </summary>
		private void SetExtensionData(ExtensionData extensionData)
		{
			if (this.extensionData != null)
				this.extensionData.DataChanged -= this.OnExtensionDataDataChanged;
			this.extensionData = extensionData;
			if (this.extensionData != null)
				this.extensionData.DataChanged += this.OnExtensionDataDataChanged;
		}

		/// <summary>
		/// Any change to the extension data counts as an edit to the logbook.
		/// </summary>
		private void OnExtensionDataDataChanged(object sender, EventArgs e)
		{
			OnPropertyChanged(PropertyName.ExtensionData);
			Modified = true;
		}

		#region xml I/O

		/// <summary>
		/// Builds a new logbook from its root element; every path uses the ns prefix, so nsmgr must
		/// map that prefix to the namespace the document uses. Sections are read in a fixed order:
		/// metadata, field definitions, athlete, the five zone lists, categories, activities,
		/// routes, equipment, excluded dates, extension data and sharing. Zones come before
		/// categories so that rebuilt default categories see the file's speed zones.
		/// </summary>
		public static Logbook ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
		{
			// Only the element name is checked; the version attribute is not read.
			if (node.Name != xmlTags.rootElement)
				throw new Exception("Root document element is not correct.");

			Logbook logbook = new Logbook();
			logbook.Loading = true;

			// Files without a reference Id keep the newly assigned one.
			logbook.ReferenceId = DravoVanSoftware.SportTracks.Util.XmlUtils.ReadAttrib(node, xmlTags.referenceId, logbook.ReferenceId);

			logbook.SetMetadata(ItemMetadata.ReadXml(xmlDoc, nsmgr, (XmlElement)node.SelectSingleNode("ns:" + xmlTags.Metadata, nsmgr)));

			XmlNodeList customDataFieldDefinitionNodes = node.SelectNodes("ns:" + xmlTags.CustomDataFieldDefinitions + "/ns:" + xmlTags.Field, nsmgr);
			foreach (XmlElement customDataFieldDefinitionNode in customDataFieldDefinitionNodes)
			{
				CustomDataFieldDefinition fieldDefinition = CustomDataFieldDefinition.ReadXml(xmlDoc, nsmgr, customDataFieldDefinitionNode);
				if (fieldDefinition != null)
					logbook.InternalAddCustomFieldDefinition(fieldDefinition);
			}

			XmlNode athleteNode = node.SelectSingleNode("ns:" + xmlTags.Athlete, nsmgr);
			if (athleteNode != null)
				((Athlete)logbook.Athlete).ReadXml(xmlDoc, nsmgr, (XmlElement)athleteNode);

			// A zone list keeps its defaults unless the file yields at least one readable
			// category, because the list is cleared just before the first successful add. A file
			// whose ClimbZones section is missing, or holds only entries that ClimbZone.ReadXml
			// rejects, keeps the default climb category.
			XmlNodeList climbZoneNodes = node.SelectNodes("ns:" + xmlTags.ClimbZones + "/ns:" + xmlTags.Category, nsmgr);
			bool created = false;
			foreach (XmlElement climbZoneNode in climbZoneNodes)
			{
				ZoneCategory zone = ClimbZone.ReadXml(xmlDoc, nsmgr, climbZoneNode);
				if (zone != null)
				{
					if (!created)
					{
						created = true;
						logbook.ClimbZones.Clear();
					}
					logbook.climbZones.Add(zone);
				}
			}

			// The same deferred replacement applies to the speed, heart rate, cadence and power
			// lists below.
			XmlNodeList speedZoneNodes = node.SelectNodes("ns:" + xmlTags.SpeedZones + "/ns:" + xmlTags.Category, nsmgr);
			created = false;
			foreach (XmlElement speedZoneNode in speedZoneNodes)
			{
				ZoneCategory zone = SpeedZone.ReadXml(xmlDoc, nsmgr, speedZoneNode);
				if (zone != null)
				{
					if (!created)
					{
						created = true;
						logbook.SpeedZones.Clear();
					}
					logbook.speedZones.Add(zone);
				}
			}

			XmlNodeList heartRateZoneNodes = node.SelectNodes("ns:" + xmlTags.HeartRateZones + "/ns:" + xmlTags.Category, nsmgr);
			created = false;
			foreach (XmlElement heartRateZoneNode in heartRateZoneNodes)
			{
				ZoneCategory zone = HeartRateZone.ReadXml(xmlDoc, nsmgr, heartRateZoneNode);
				if (zone != null)
				{
					if (!created)
					{
						created = true;
						logbook.HeartRateZones.Clear();
					}
					logbook.heartRateZones.Add(zone);
				}
			}

			XmlNodeList cadenceZoneNodes = node.SelectNodes("ns:" + xmlTags.CadenceZones + "/ns:" + xmlTags.Category, nsmgr);
			created = false;
			foreach (XmlElement cadenceZoneNode in cadenceZoneNodes)
			{
				ZoneCategory zone = CadenceZone.ReadXml(xmlDoc, nsmgr, cadenceZoneNode);
				if (zone != null)
				{
					if (!created)
					{
						created = true;
						logbook.CadenceZones.Clear();
					}
					logbook.cadenceZones.Add(zone);
				}
			}

			XmlNodeList powerZoneNodes = node.SelectNodes("ns:" + xmlTags.PowerZones + "/ns:" + xmlTags.Category, nsmgr);
			created = false;
			foreach (XmlElement powerZoneNode in powerZoneNodes)
			{
				ZoneCategory zone = PowerZone.ReadXml(xmlDoc, nsmgr, powerZoneNode);
				if (zone != null)
				{
					if (!created)
					{
						created = true;
						logbook.PowerZones.Clear();
					}
					logbook.powerZones.Add(zone);
				}
			}

			// Clear categories before reading, they will have defaults.
			logbook.InternalClearActivityCategories();
			XmlNodeList activityCategoryNodes = node.SelectNodes("ns:" + xmlTags.ActivityCategories + "/ns:" + xmlTags.Category, nsmgr);
			foreach (XmlElement activityCategoryNode in activityCategoryNodes)
			{
				ActivityCategory activityCategory = ActivityCategory.ReadXml(logbook, xmlDoc, nsmgr, activityCategoryNode);
				if (activityCategory != null)
					logbook.InternalAddActivityCategory(activityCategory);
			}

			{
				// When the file holds more than one category with the My Activities reference id,
				// the first keeps that id and each later one is given the friends reference id and
				// a fixed name, so the two roots become distinct again.
				bool myFriendsActivitiesCategoryCreated = false;
				foreach (ActivityCategory activityCategory in logbook.ActivityCategories)
				{
					if (activityCategory.ReferenceId == ActivityCategory.MyCategories_ID)
					{
						if (myFriendsActivitiesCategoryCreated)
						{
							activityCategory.ReferenceId = ActivityCategory.MyFriendsCategories_ID;
							activityCategory.Name = "Data_ActivityCategory_MyFriendsActivities_Name";
						}
						else
						{
							myFriendsActivitiesCategoryCreated = true;
						}
					}
				}

				// Fills in defaults only when the file produced no categories at all; otherwise
				// the set read from the file is kept as it is.
				CreateDefaultActivityCategories(logbook);
			}

			logbook.Activities.Clear();
			XmlNodeList activityNodes = node.SelectNodes("ns:" + xmlTags.Activities + "/ns:" + xmlTags.Activity, nsmgr);
			foreach (XmlElement activityNode in activityNodes)
			{
				Activity activity = new Activity();
				activity.Logbook = logbook;
				// Activities and routes are linked to the logbook before their own ReadXml runs,
				// and those whose ReadXml returns false are not added.
				if (activity.ReadXml(xmlDoc, nsmgr, activityNode))
					logbook.InternalAddActivity(activity);
			}

			logbook.Routes.Clear();
			XmlNodeList routeNodes = node.SelectNodes("ns:" + xmlTags.Routes + "/ns:" + xmlTags.Route, nsmgr);
			foreach (XmlElement routeNode in routeNodes)
			{
				Route route = new Route();
				route.Logbook = logbook;
				if (route.ReadXml(xmlDoc, nsmgr, routeNode))
					logbook.InternalAddRoute(route);
			}


            logbook.Equipment.Clear();
			XmlNodeList equipmentNodes = node.SelectNodes("ns:" + xmlTags.Equipment + "/ns:" + xmlTags.EquipmentItem, nsmgr);
			foreach (XmlElement equipmentNode in equipmentNodes)
			{
				EquipmentItem item = EquipmentItem.ReadXml(logbook, xmlDoc, nsmgr, equipmentNode);
				if (item != null)
				{
					logbook.InternalAddEquipmentItem(item);
					// Sub parts are added to the flat list right after their parent; WriteXml
					// writes only items without PartOf, so the two methods must stay in step.
					foreach (IEquipmentItem subPart in item.SubParts)
						logbook.InternalAddEquipmentItem(subPart);
				}
			}

			XmlNode analysisOptionsNode = node.SelectSingleNode("ns:" + xmlTags.AnalysisOptions, nsmgr);

			logbook.ExcludedOnPriorImport.Clear();
			XmlNode excludedOnPriorImportNode = node.SelectSingleNode("ns:" + xmlTags.ExcludedOnPriorImport, nsmgr);
			if (excludedOnPriorImportNode != null)
				DravoVanSoftware.SportTracks.Util.XmlUtils.ReadBinaryArray(logbook.ExcludedOnPriorImport, xmlDoc, nsmgr, (XmlElement)excludedOnPriorImportNode);

			XmlNode extensionDataNode = node.SelectSingleNode("ns:" + xmlTags.ExtensionData, nsmgr);
			if (extensionDataNode != null)
			{
				ExtensionData extensionData = new ExtensionData();
				// The loaded store replaces the one the constructor created only when it reads
				// successfully.
				if (extensionData.ReadXml(xmlDoc, nsmgr, (XmlElement)extensionDataNode))
					logbook.SetExtensionData(extensionData);
			}

			XmlNodeList disabledSharingNodes = node.SelectNodes("ns:" + xmlTags.Sharing + "/ns:" + xmlTags.Disabled, nsmgr);
			foreach (XmlElement disabledSharingNode in disabledSharingNodes)
			{
				// A malformed id attribute makes the Guid constructor throw, and a repeated id
				// makes Dictionary.Add throw; either one ends the load with an exception.
				Guid id = new Guid(disabledSharingNode.GetAttribute(xmlTags.id));
				logbook.disabledSharingServices.Add(id, true);
			}
			logbook.Loading = false;
			return logbook;
		}

		/// <summary>
		/// Writes the root with its namespace, format version and reference id, then one child per
		/// section. Every section is written even when it is empty, except ExtensionData, which is
		/// written only when the store is not Empty, and Sharing, which is written only when some
		/// service is disabled. The returned element is created from xmlDoc but not attached to it
		/// here.
		/// </summary>
		public static XmlElement WriteXml(Logbook logbook, XmlDocument xmlDoc)
		{
			XmlElement node = xmlDoc.CreateElement(xmlTags.rootElement);
			// This fixed namespace value is the one the ns prefix must resolve to when the file is
			// read back.
			node.SetAttribute(xmlTags.xmlns, @"urn:uuid:D0EB2ED5-49B6-44e3-B13C-CF15BE7DD7DD");
			node.SetAttribute(xmlTags.version, xmlVersionNumber);
			node.SetAttribute(xmlTags.referenceId, logbook.ReferenceId);

			XmlElement metadataNode = xmlDoc.CreateElement(xmlTags.Metadata);
			node.AppendChild(metadataNode);
			ItemMetadata.WriteXml(logbook.Metadata, xmlDoc, metadataNode);

			XmlElement athleteNode = xmlDoc.CreateElement(xmlTags.Athlete);
			node.AppendChild(athleteNode);
			((Athlete)logbook.Athlete).WriteXml(xmlDoc, athleteNode);

			XmlElement climbZonesNode = xmlDoc.CreateElement(xmlTags.ClimbZones);
			node.AppendChild(climbZonesNode);
			foreach (IZoneCategory climbZone in logbook.ClimbZones)
			{
				XmlElement zoneNode = xmlDoc.CreateElement(xmlTags.Category);
				ClimbZone.WriteXml(climbZone, xmlDoc, zoneNode);
				climbZonesNode.AppendChild(zoneNode);
			}

			XmlElement speedZonesNode = xmlDoc.CreateElement(xmlTags.SpeedZones);
			node.AppendChild(speedZonesNode);
			foreach (IZoneCategory speedZone in logbook.SpeedZones)
			{
				XmlElement zoneNode = xmlDoc.CreateElement(xmlTags.Category);
				SpeedZone.WriteXml(speedZone, xmlDoc, zoneNode);
				speedZonesNode.AppendChild(zoneNode);
			}

			XmlElement heartRateZonesNode = xmlDoc.CreateElement(xmlTags.HeartRateZones);
			node.AppendChild(heartRateZonesNode);
			foreach (IZoneCategory heartRateZone in logbook.HeartRateZones)
			{
				XmlElement zoneNode = xmlDoc.CreateElement(xmlTags.Category);
				HeartRateZone.WriteXml(heartRateZone, xmlDoc, zoneNode);
				heartRateZonesNode.AppendChild(zoneNode);
			}

			XmlElement cadenceZonesNode = xmlDoc.CreateElement(xmlTags.CadenceZones);
			node.AppendChild(cadenceZonesNode);
			foreach (IZoneCategory cadenceZone in logbook.CadenceZones)
			{
				XmlElement zoneNode = xmlDoc.CreateElement(xmlTags.Category);
				HeartRateZone.WriteXml(cadenceZone, xmlDoc, zoneNode);
				cadenceZonesNode.AppendChild(zoneNode);
			}

			XmlElement powerZonesNode = xmlDoc.CreateElement(xmlTags.PowerZones);
			node.AppendChild(powerZonesNode);
			foreach (IZoneCategory powerZone in logbook.PowerZones)
			{
				XmlElement zoneNode = xmlDoc.CreateElement(xmlTags.Category);
				HeartRateZone.WriteXml(powerZone, xmlDoc, zoneNode);
				powerZonesNode.AppendChild(zoneNode);
			}

			XmlElement customDataFieldDefinitionsNode = xmlDoc.CreateElement(xmlTags.CustomDataFieldDefinitions);
			node.AppendChild(customDataFieldDefinitionsNode);
			foreach (ICustomDataFieldDefinition fieldDefinition in logbook.CustomDataFieldDefinitions)
			{
				XmlElement fdNode = xmlDoc.CreateElement(xmlTags.Field);
				CustomDataFieldDefinition.WriteXml(fieldDefinition, xmlDoc, fdNode);
				customDataFieldDefinitionsNode.AppendChild(fdNode);
			}

			// Categories and the sections after them are filled before being appended to the root,
			// while the earlier sections are appended first; the resulting element order is the
			// same either way.
			XmlElement activityCategoriesNode = xmlDoc.CreateElement(xmlTags.ActivityCategories);
			foreach (ActivityCategory category in logbook.ActivityCategories)
			{
				XmlElement categoryNode = xmlDoc.CreateElement(xmlTags.Category);
				category.WriteXml(xmlDoc, categoryNode);
				activityCategoriesNode.AppendChild(categoryNode);
			}
			node.AppendChild(activityCategoriesNode);

			XmlElement activitiesNode = xmlDoc.CreateElement(xmlTags.Activities);
			// The foreach casts each entry to the concrete Activity, so an IActivity of any other
			// type in the list would throw InvalidCastException; the category, route and equipment
			// loops do the same.
			foreach (Activity activity in logbook.Activities)
			{
				XmlElement activityNode = xmlDoc.CreateElement(xmlTags.Activity);
				activity.WriteXml(xmlDoc, activityNode);
				activitiesNode.AppendChild(activityNode);
			}
			node.AppendChild(activitiesNode);

			XmlElement routesNode = xmlDoc.CreateElement(xmlTags.Routes);
			foreach (Route route in logbook.Routes)
			{
				XmlElement routeNode = xmlDoc.CreateElement(xmlTags.Route);
				route.WriteXml(xmlDoc, routeNode);
				routesNode.AppendChild(routeNode);
			}
			node.AppendChild(routesNode);

			XmlElement equipmentNode = xmlDoc.CreateElement(xmlTags.Equipment);
			// Only top-level equipment is written here; sub parts are skipped, and ReadXml re-adds
			// them from their parent's SubParts.
			foreach (EquipmentItem equipment in logbook.Equipment)
				if (equipment.PartOf == null)
				{
					XmlElement equipmentItemNode = xmlDoc.CreateElement(xmlTags.EquipmentItem);
					EquipmentItem.WriteXml(equipment, xmlDoc, equipmentItemNode);
					equipmentNode.AppendChild(equipmentItemNode);
				}
			node.AppendChild(equipmentNode);

			XmlElement analysisOptionsNode = xmlDoc.CreateElement(xmlTags.AnalysisOptions);
			node.AppendChild(analysisOptionsNode);

			XmlElement excludedOnPriorImportNode = xmlDoc.CreateElement(xmlTags.ExcludedOnPriorImport);
			DravoVanSoftware.SportTracks.Util.XmlUtils.WriteBinaryArray(logbook.ExcludedOnPriorImport, xmlDoc, excludedOnPriorImportNode);
			node.AppendChild(excludedOnPriorImportNode);

			if (!logbook.extensionData.Empty)
			{
				XmlElement extensionDataNode = xmlDoc.CreateElement(xmlTags.ExtensionData);
				node.AppendChild(extensionDataNode);
				logbook.extensionData.WriteXml(xmlDoc, extensionDataNode);
			}

			if (logbook.disabledSharingServices.Count > 0)
			{
				XmlElement sharingNode = xmlDoc.CreateElement(xmlTags.Sharing);
				node.AppendChild(sharingNode);
				// Only the ids are written, because presence in the dictionary alone means
				// disabled.
				foreach (Guid id in logbook.disabledSharingServices.Keys)
				{
					XmlElement disabledNode = xmlDoc.CreateElement(xmlTags.Disabled);
					sharingNode.AppendChild(disabledNode);
					disabledNode.SetAttribute(xmlTags.id, id.ToString());
				}
			}
			return node;
		}

		#endregion

		// Tags and values used by XML I/O.
		private class xmlTags
		{
			/// <summary>
			/// These names make up the on-disk format; changing one stops files written with the
			/// old name from being read.
			/// </summary>
			public const string rootElement = "Logbook";
			public const string xmlns = "xmlns";
			public const string version = "version";
			public const string referenceId = "referenceId";
			public const string id = "id";
			public const string Metadata = "Metadata";
			public const string Athlete = "Athlete";
			public const string ActivityCategories = "ActivityCategories";
			public const string Category = "Category";
			public const string Activities = "Activities";
			public const string Activity = "Activity";
			public const string Routes = "Routes";
			public const string Route = "Route";
			public const string Equipment = "Equipment";
			public const string EquipmentItem = "EquipmentItem";
			public const string AnalysisOptions = "AnalysisOptions";
			public const string ClimbZones = "ClimbZones";
			public const string SpeedZones = "SpeedZones";
			public const string HeartRateZones = "HeartRateZones";
			public const string CadenceZones = "CadenceZones";
			public const string PowerZones = "PowerZones";
			public const string CustomDataFieldDefinitions = "CustomDataFieldDefinitions";
			public const string Field = "Field";
			public const string ExcludedOnPriorImport = "ExcludedOnPriorImport";
			public const string ExtensionData = "ExtensionData";
			public const string Sharing = "Sharing";
			public const string Disabled = "Disabled";
		}
		
		#endregion
	}
}
