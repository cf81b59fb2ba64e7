using System.Collections.Generic;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Supplies detail pages for the athlete view.
	/// </summary>
	public interface IExtendAthleteDetailPages
	{
		IList<IDetailPage> GetDetailPages(IAthleteView view, ExtendViewDetailPages.Location location);
	}
}
