using System.Collections.Generic;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// The sub-categories of an activity category.
	/// </summary>
	public interface IActivityCategoryList : IList<IActivityCategory>, INotifyCollectionChanged<IActivityCategory>
	{
		/// <summary>
		/// Adds a new sub-category to the owning category.
		/// </summary>
		IActivityCategory Add();

		/// <summary>
		/// Moves the category one place up; false when it can't move.
		/// </summary>
		bool MoveUp(IActivityCategory category);

		/// <summary>
		/// Moves the category one place down; false when it can't move.
		/// </summary>
		bool MoveDown(IActivityCategory category);
	}
}
