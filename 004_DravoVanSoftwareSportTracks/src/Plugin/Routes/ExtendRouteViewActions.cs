/*
 * Supplies the menu actions for the route view: the Edit location gets a duplicate-route action,
 * and the Export location gets GPX and Google Earth export actions. All actions are built on the
 * selection provider passed in, and any other location gets an empty array.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView.Actions;
using DravoVanSoftware.SportTracks.UI.Forms;

namespace DravoVanSoftware.SportTracks.Plugin.Routes
{
    internal class ExtendRouteViewActions : IExtendRouteViewActions
    {
        #region IExtendRouteViewActions Members

        /// <summary>
        /// Forwards to the location-based overload using the view's own selection provider.
        /// </summary>
        public IList<IAction> GetActions(IRouteView view, ExtendViewActions.Location location)
        {
            return GetActions(location, view.SelectionProvider);
        }

        public IList<IAction> GetActions(ExtendViewActions.Location location, ISelectionProvider selectionProvider)
        {
            switch (location)
            {
                case ExtendViewActions.Location.Edit:
                    return EditMenuActions(selectionProvider);
                case ExtendViewActions.Location.Export:
                    return ExportMenuActions(selectionProvider);
                default:
                    // An empty array rather than null, so callers can enumerate the result without
                    // a check.
                    return new IAction[] { };
            }
        }

        IList<IAction> EditMenuActions(ISelectionProvider selectionProvider)
        {
            return new IAction[]
            {
                new DuplicateRouteAction(selectionProvider)
            };
        }

        /// <summary>
        /// The export actions come from the activity action namespace and are given the route
        /// selection provider.
        /// </summary>
        IList<IAction> ExportMenuActions(ISelectionProvider selectionProvider)
        {
            return new IAction[]
            {
                new SportTracks.Actions.Activity.ExportToGPX(selectionProvider),
                new SportTracks.Actions.Activity.ExportToGoogleEarth(selectionProvider)
            };
        }
        #endregion
    }
}
