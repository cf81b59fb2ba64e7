using System;
using System.Collections.Generic;
using System.ComponentModel;
using DravoVanSoftware.Common.Data.Fitness.CustomData;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// A logbook file: the athlete, the activities, categories, routes, equipment, zones and custom
	/// data fields.
	/// </summary>
	public interface ILogbook : INotifyPropertyChanged
	{
		string ReferenceId { get; }
		IItemMetadata Metadata { get; }

		/// <summary>
		/// Path of the logbook file; empty for a logbook never saved.
		/// </summary>
		string FileLocation { get; set; }

		/// <summary>
		/// True when there are changes not yet saved.
		/// </summary>
		bool Modified { get; set; }

		/// <summary>
		/// True when the file can't be written (or there is no file).
		/// </summary>
		bool ReadOnly { get; }

		bool Unsaved { get; set; }

		/// <summary>
		/// Saves the logbook to its file; false when it was not saved.
		/// </summary>
		bool Save();

		/// <summary>
		/// While true the logbook holds back its change notifications; setting it back to false
		/// raises each held property change once.
		/// </summary>
		bool QueueEvents { get; set; }

		/// <summary>
		/// Raised just before the logbook is saved.
		/// </summary>
		event EventHandler BeforeSave;

		IAthlete Athlete { get; }
		ILogbookActivityList Activities { get; }
		ILogbookActivityCategoryList ActivityCategories { get; }
		ILogbookRouteList Routes { get; }
		ILogbookEquipmentItemList Equipment { get; }
		IZoneCategoryList ClimbZones { get; }
		IZoneCategoryList SpeedZones { get; }
		IZoneCategoryList HeartRateZones { get; }
		IZoneCategoryList CadenceZones { get; }
		IZoneCategoryList PowerZones { get; }
		ICustomDataFieldDefinitionList CustomDataFieldDefinitions { get; }

		/// <summary>
		/// Start times of activities the user left out of an earlier import, so they are not offered again.
		/// </summary>
		IList<DateTime> ExcludedOnPriorImport { get; }

		bool GetSharingEnabled(Guid id);
		void SetSharingEnabled(Guid id, bool enabled);
	}
}
