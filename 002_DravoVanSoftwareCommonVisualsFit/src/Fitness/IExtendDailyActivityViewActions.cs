using System.Collections.Generic;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Supplies actions for a menu of the daily activity view; null or an empty list adds none.
	/// </summary>
	public interface IExtendDailyActivityViewActions
	{
		IList<IAction> GetActions(IDailyActivityView view, ExtendViewActions.Location location);
	}
}
