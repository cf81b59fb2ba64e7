/*
 * Implements the route edit-action and export-action extension points for single routes and for
 * route lists; all four methods return null, so no actions are supplied.
 */
using System.Collections.Generic;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.UI.Views.Routes {
	class ExtendRouteActions : IExtendRouteEditActions, IExtendRouteExportActions
	{
		IList<IAction> IExtendRouteEditActions.GetActions(IRoute routes) {
			return null;
		}

		IList<IAction> IExtendRouteEditActions.GetActions(IList<IRoute> routes) {
			return null;
		}

		IList<IAction> IExtendRouteExportActions.GetActions(IRoute routes) {
			return null;
		}

		IList<IAction> IExtendRouteExportActions.GetActions(IList<IRoute> routes) {
			return null;
		}
	}
}
