using System.Collections.Generic;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Supplies detail pages for activities: pages of the daily activity view, and the older single-activity pages.
	/// </summary>
	public interface IExtendActivityDetailPages
	{
		/// <summary>
		/// Pages shown for one activity at a time; each is handed the activity to show.
		/// </summary>
		IList<IActivityDetailPage> ActivityDetailPages { get; }
		IList<IDetailPage> GetDetailPages(IDailyActivityView view, ExtendViewDetailPages.Location location);
	}
}
