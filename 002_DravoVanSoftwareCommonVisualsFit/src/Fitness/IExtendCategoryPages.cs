using System.Collections.Generic;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Supplies pages for the categories view shown in the given view.
	/// </summary>
	public interface IExtendCategoryPages
	{
		IList<ISettingsPage> GetPages(IView view);
	}
}
