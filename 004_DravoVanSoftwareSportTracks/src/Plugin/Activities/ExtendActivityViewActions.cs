/*
 * Supplies the menu actions for daily activity and activity report views. Both view-specific entry
 * points hand the view's selection provider to one shared dispatcher, which picks the edit or
 * export action set by location. Every call builds new action objects, each bound to that
 * provider.
 */
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.Plugin.Activities
{
    class ExtendActivityViewActions : IExtendDailyActivityViewActions, IExtendActivityReportsViewActions
    {
        #region IExtendDailyActivityViewActions Members

        /// <summary>
        /// Forwards to the shared overload, reading SelectionProvider from the view, so the view
        /// must not be null.
        /// </summary>
        public IList<IAction> GetActions(IDailyActivityView view, ExtendViewActions.Location location)
        {
            return GetActions(location, view.SelectionProvider);
        }

        #endregion

        #region IExtendActivityReportsViewActions Members

        public IList<IAction> GetActions(IActivityReportsView view, ExtendViewActions.Location location)
        {
            return GetActions(location, view.SelectionProvider);
        }

        #endregion

        public IList<IAction> GetActions(ExtendViewActions.Location location, ISelectionProvider selectionProvider)
        {
            // Any location other than Edit or Export gets an empty array rather than null, so
            // callers can iterate the result without a check.
            switch (location)
            {
                case ExtendViewActions.Location.Edit:
                    return EditMenuActions(selectionProvider);
                case ExtendViewActions.Location.Export:
                    return ExportMenuActions(selectionProvider);
                default:
                    return new IAction[0];
            }
        }

        private IList<IAction> EditMenuActions(ISelectionProvider selectionProvider)
        {
            // All five edit actions share the one selection provider, so each works on the view's
            // current selection; the array keeps this order.
            return new IAction[] {
                new Actions.Activity.CopyActivity (selectionProvider),
                new Actions.Activity.EditDataTracks (selectionProvider),
                new Actions.Activity.EditSummaryInfo (selectionProvider),
                new Actions.Activity.SplitActivity (selectionProvider),        
                new Actions.Activity.JoinActivities (selectionProvider),
            };
        }

        private IList<IAction> ExportMenuActions(ISelectionProvider selectionProvider)
        {
            // The three export actions are built the same way as the edit set.
            return new IAction[] {
                new Actions.Activity.ExportToGoogleEarth (selectionProvider),
                new Actions.Activity.ExportToGPX (selectionProvider),
                new Actions.Activity.ExportToFitlog (selectionProvider),
            };
        }
    }
}
