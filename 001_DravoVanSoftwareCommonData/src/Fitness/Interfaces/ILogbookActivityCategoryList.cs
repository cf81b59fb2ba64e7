using System.Collections.Generic;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// The top level activity categories of a logbook.
	/// </summary>
	public interface ILogbookActivityCategoryList : IList<IActivityCategory>, INotifyCollectionChanged<IActivityCategory>
	{
	}
}
