using System.ComponentModel;
using DravoVanSoftware.Common.Data.Measurement;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// A category of activities. Categories form a tree; a category that uses its parent's
	/// settings reads the units, zones and calorie settings of its parent.
	/// </summary>
	public interface IActivityCategory : INotifyPropertyChanged
	{
		string ReferenceId { get; }
		IItemMetadata Metadata { get; }
		string Name { get; set; }

		/// <summary>
		/// Null for a top level category.
		/// </summary>
		IActivityCategory Parent { get; set; }

		IActivityCategoryList SubCategories { get; }
		bool UseParentSettings { get; set; }
		Speed.Units SpeedUnits { get; set; }
		bool UseAdvancedSpeedOptions { get; set; }
		Length PaceDistance { get; set; }
		Length SpeedDistance { get; set; }

		/// <summary>
		/// Below this speed the athlete counts as stopped.
		/// </summary>
		float StoppedMetersPerSecond { get; set; }

		ICalorieCalculationMethod CalorieCalculationMethod { get; set; }
		string CalorieCalculationOptions { get; set; }
		IZoneCategory SpeedZone { get; set; }
		IZoneCategory HeartRateZone { get; set; }

		/// <summary>
		/// True when distances and elevations show in the system's units rather than DistanceUnits
		/// and ElevationUnits.
		/// </summary>
		bool UseSystemLengthUnits { get; set; }
		Length.Units DistanceUnits { get; set; }
		Length.Units ElevationUnits { get; set; }
	}
}
