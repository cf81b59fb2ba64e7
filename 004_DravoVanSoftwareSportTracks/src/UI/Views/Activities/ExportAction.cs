/*
 * Offers a menu of export actions for the selected activities, rebuilt from the current selection
 * each time it is read. The selection is flattened into single activities, and their count decides
 * whether the single-activity or the multi-activity export list is requested. The base menu class
 * reads Actions to decide visibility and to fill the popup in Run, while Refresh sets Enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DravoVanSoftware.SportTracks.Actions;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using System.Drawing;

namespace DravoVanSoftware.SportTracks.UI.Views.Activities
{
    internal class ExportAction : ActionMenuAction
    {
        private IApplication application;
        private ISelectionProvider selectionProvider;
        ActivitiesPlugin plugin = ActivitiesPlugin.Instance;
        
        /// <summary>
        /// Chains to the base parameterless constructor, so the action starts with a menu arrow and
        /// stays disabled until Refresh runs.
        /// </summary>
        public ExportAction(IApplication application, ISelectionProvider selectionProvider)
        {
            this.application = application;
            this.selectionProvider = selectionProvider;
        }

        override public String Title
        {
            get { return CommonResources.Text.ActionExport; }
        }

        override public Image Image
        {
            get { return CommonResources.Images.Export16; }
        }

        override public void Refresh()
        {
            Enabled = (SelectedActivities.Count > 0);
        }

        /// <summary>
        /// Only the getter is overridden, and it builds a new list on every read, so the menu
        /// always matches the current selection.
        /// </summary>
        override protected IList<IAction> Actions
        {
            get
            {
                IList<IAction> actions = new List<IAction>();
                IList<IActivity> selectedActivities = SelectedActivities;
                
                // Example: one selected group holding three activities flattens to three, so the
                // multi-activity list is requested. With nothing selected the empty list is
                // returned, which hides the menu unless AlwaysVisible is set.
                if (selectedActivities.Count == 1)
                {
                    actions = ExtendActionsManager.Instance.GetActivityExportActions(selectedActivities[0]);
                }
                else if (selectedActivities.Count > 1)
                {
                    actions = ExtendActionsManager.Instance.GetActivityExportActions(selectedActivities);
                }

                return actions;
            }
        }

        /// <summary>
        /// Grouped rows contribute all their contained activities, and items of any other type are
        /// skipped.
        /// </summary>
        private IList<IActivity> SelectedActivities
        {
            get
            {
                IList _selection = selectionProvider.SelectedItems;
                List<IActivity> selectedActivities = new List<IActivity>();
                foreach (object selection in _selection)
                {
                    if (selection is IActivity)
                    {
                        selectedActivities.Add((IActivity)selection);
                    }
                    else if (selection is GroupedActivities)
                    {
                        selectedActivities.AddRange(((GroupedActivities)selection).AllContainedItems);
                    }
                }

                return selectedActivities;
            }
        }
    }
}
