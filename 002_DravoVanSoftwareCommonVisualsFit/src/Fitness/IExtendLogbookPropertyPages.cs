using System.Collections.Generic;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Supplies pages for the logbook properties shown in the given view.
	/// </summary>
	public interface IExtendLogbookPropertyPages
	{
		IList<ISettingsPage> GetPages(IView view);
	}
}
