/*
 * Supplies edit actions for a single activity or for a list of activities, each overload returning
 * its own action list.
 */
#region Using directives

using System.Collections.Generic;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;

#endregion

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	public interface IExtendActivityEditActions
	{
		IList<IAction> GetActions(IActivity activity);
		IList<IAction> GetActions(IList<IActivity> activities);
	}
}
