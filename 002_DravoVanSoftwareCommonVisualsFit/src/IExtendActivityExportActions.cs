/*
 * Supplies export actions for one activity or for a list of activities through two overloads.
 */
using System.Collections.Generic;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	public interface IExtendActivityExportActions
	{
		IList<IAction> GetActions(IActivity activity);
		IList<IAction> GetActions(IList<IActivity> activities);
	}
}
