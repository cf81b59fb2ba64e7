using System;
using System.Collections.Generic;
using System.ComponentModel;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Data.Measurement;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// A piece of equipment (shoes, bike, ...) or a part of one. Unset expected lives are NaN.
	/// </summary>
	public interface IEquipmentItem : INotifyPropertyChanged, IExtensionData, ICustomDataValueCollection
	{
		string ReferenceId { get; }
		IItemMetadata Metadata { get; }

		/// <summary>
		/// Name shown for the item.
		/// </summary>
		string Name { get; }

		string Brand { get; set; }
		string Model { get; set; }
		string Type { get; set; }
		string Notes { get; set; }
		DateTime DatePurchased { get; set; }
		string PurchaseLocation { get; set; }
		string PurchasePrice { get; set; }
		float WeightKilograms { get; set; }
		Weight.Units WeightUnits { get; set; }
		float ExpectedLifeKilometers { get; set; }
		float ExpectedLifeMonths { get; set; }
		float ExpectedLifeHours { get; set; }

		/// <summary>
		/// Distance used outside the logbook's activities (for example before the item was entered).
		/// </summary>
		float ExtraKilometersUsed { get; set; }

		bool InUse { get; set; }
		bool DisplayWithActivity { get; set; }
		IWebImage Photo { get; set; }
		IWebImage PhotoThumbnail { get; set; }

		/// <summary>
		/// The item this one is a part of; null for a top level item.
		/// </summary>
		IEquipmentItem PartOf { get; set; }

		IList<IEquipmentItem> SubParts { get; }

		/// <summary>
		/// Imported activities of these categories get this item.
		/// </summary>
		IList<IActivityCategory> PrefillCategories { get; }

		/// <summary>
		/// The logbook's activities that use this item.
		/// </summary>
		IList<IActivity> ActivitiesUsedWith { get; }
	}
}
