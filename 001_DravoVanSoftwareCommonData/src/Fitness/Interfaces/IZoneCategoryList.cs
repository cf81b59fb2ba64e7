using System.Collections.Generic;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// The logbook's zone categories of one kind (heart rate, speed, climb, cadence or power).
	/// </summary>
	public interface IZoneCategoryList : IList<IZoneCategory>, INotifyCollectionChanged<IZoneCategory>
	{
		/// <summary>
		/// Adds a new category with default zones.
		/// </summary>
		IZoneCategory Add();

		/// <summary>
		/// Adds a new category with the name and zones of the given one.
		/// </summary>
		IZoneCategory AddCopy(IZoneCategory category);

		/// <summary>
		/// Moves the category one place up; false when it can't move.
		/// </summary>
		bool MoveUp(IZoneCategory category);

		/// <summary>
		/// Moves the category one place down; false when it can't move.
		/// </summary>
		bool MoveDown(IZoneCategory category);
	}
}
