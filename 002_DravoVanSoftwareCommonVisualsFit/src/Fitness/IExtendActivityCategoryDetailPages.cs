using System.Collections.Generic;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Supplies detail pages for the activity categories page.
	/// </summary>
	public interface IExtendActivityCategoryDetailPages
	{
		IList<IDetailPage> GetDetailPages(IActivityCategoryView view);
	}
}
