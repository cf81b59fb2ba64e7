using System.Collections.Generic;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Supplies pages for the activity reports view.
	/// </summary>
	public interface IExtendActivityReportPages
	{
		IList<IDetailPage> GetReportPages(IActivityReportsView view, ExtendViewDetailPages.Location location);
	}
}
