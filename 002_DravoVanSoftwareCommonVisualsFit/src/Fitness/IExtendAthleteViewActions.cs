using System.Collections.Generic;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Supplies actions for a menu of the athlete view; null or an empty list adds none.
	/// </summary>
	public interface IExtendAthleteViewActions
	{
		IList<IAction> GetActions(IAthleteView view, ExtendViewActions.Location location);
	}
}
