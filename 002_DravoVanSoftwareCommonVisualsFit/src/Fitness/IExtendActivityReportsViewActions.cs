using System.Collections.Generic;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Supplies actions for a menu of the activity reports view; null or an empty list adds none.
	/// </summary>
	public interface IExtendActivityReportsViewActions
	{
		IList<IAction> GetActions(IActivityReportsView view, ExtendViewActions.Location location);
	}
}
