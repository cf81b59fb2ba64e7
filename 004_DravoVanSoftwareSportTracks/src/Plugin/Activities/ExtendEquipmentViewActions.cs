/*
 * Supplies the actions an equipment view adds to its menus, chosen by menu location. The
 * view-based overload takes the view's selection provider and forwards it to the location-based
 * one. Only the edit menu gets a non-empty list from it: a single duplicate action bound to that
 * provider. Every other location gets an empty array.
 */
namespace DravoVanSoftware.SportTracks.Plugin.Activities
{
    internal class ExtendEquipmentViewActions : DravoVanSoftware.Common.Visuals.Fitness.IExtendEquipmentViewActions
    {

        #region IExtendEquipmentViewActions Members
        public System.Collections.Generic.IList<DravoVanSoftware.Common.Visuals.IAction> GetActions(DravoVanSoftware.Common.Visuals.Fitness.IEquipmentView view, DravoVanSoftware.Common.Visuals.Fitness.ExtendViewActions.Location location)
        {
            return GetActions(location, view.SelectionProvider);
        }

        /// <summary>
        /// Unlisted locations fall to the default branch as well, so callers always receive a list
        /// from this switch and never null.
        /// </summary>
        public System.Collections.Generic.IList<DravoVanSoftware.Common.Visuals.IAction> GetActions(DravoVanSoftware.Common.Visuals.Fitness.ExtendViewActions.Location location, DravoVanSoftware.Common.Visuals.ISelectionProvider selectionProvider)
        {
            switch (location)
            {
                case DravoVanSoftware.Common.Visuals.Fitness.ExtendViewActions.Location.EditMenu:
                    return EditMenuActions(selectionProvider);

                case DravoVanSoftware.Common.Visuals.Fitness.ExtendViewActions.Location.FileMenu:
                case DravoVanSoftware.Common.Visuals.Fitness.ExtendViewActions.Location.HelpMenu:
                case DravoVanSoftware.Common.Visuals.Fitness.ExtendViewActions.Location.ViewMenu:
                default:
                    return new DravoVanSoftware.Common.Visuals.IAction[] { };
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// A new action is built on each call, so it holds the provider the caller passed rather
        /// than one kept by this class.
        /// </summary>
        private System.Collections.Generic.IList<DravoVanSoftware.Common.Visuals.IAction> EditMenuActions(DravoVanSoftware.Common.Visuals.ISelectionProvider selectionProvider)
        {
            return new DravoVanSoftware.Common.Visuals.IAction[] {
			    new DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView.Actions.DuplicateEquipmentItemAction(selectionProvider)
            };
        }
        #endregion

    }
}
