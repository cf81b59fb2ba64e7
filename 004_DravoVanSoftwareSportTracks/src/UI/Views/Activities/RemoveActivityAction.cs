/*
 * Removes the selected activities from the logbook after the user confirms. Its enabled state
 * follows the selection: the constructor subscribes to selection changes, and Refresh enables the
 * action when at least one activity is selected. Run works out the selection again itself, so it
 * returns without doing anything when nothing is selected or there is no logbook.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Actions;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Properties;
using System.Drawing;
 
namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Actions
{
    internal class RemoveActivityAction : SportTracks.Actions.ActionBase
    {
        private IApplication application;
        private ISelectionProvider selectionProvider;
        ActivitiesPlugin plugin = ActivitiesPlugin.Instance;

        public RemoveActivityAction(IApplication application, ISelectionProvider selectionProvider)
        {
            this.application = application;
            this.selectionProvider = selectionProvider;

            // Starts disabled; the subscription below re-evaluates Enabled whenever the selection
            // changes.
            Enabled = false;
            selectionProvider.SelectedItemsChanged += delegate { Refresh(); };
        }

        override public String Title
        {
            get { return CommonResources.Text.ActionRemove; }
        }

        override public Image Image
        {
            get { return CommonResources.Images.Delete16; }
        }

        override public void Refresh()
        {
            Enabled = (SelectedActivities.Count > 0);
        }

        /// <summary>
        /// The button rectangle is not used here; the only UI shown is the confirmation dialog.
        /// </summary>
        public override void Run(Rectangle rectButton)
        {
            ILogbook logbook = ActivitiesPlugin.Instance.Application.Logbook;
            if (logbook == null) return;

            IList<IActivity> selectedActivities = SelectedActivities;
            if (selectedActivities.Count <= 0) return;

            // The single-activity wording is the default; for more than one activity the count is
            // formatted into the prompt, so three selected activities give the multiple-activity
            // text with 3 filled in.
            string removeConfirmation = Resources.UI_Views_Activities_RemoveActivityAction_RemoveConfirmationPrompt_Text;
            if (selectedActivities.Count > 1)
            {
                removeConfirmation = string.Format(Resources.UI_Views_Activities_RemoveActivityAction_Multiple_RemoveConfirmationPrompt_Text, selectedActivities.Count);
            }

            if (MessageDialog.Show(removeConfirmation, CommonResources.Text.ActionRemove, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                // QueueEvents is set to true for the removal loop, and the previous value is
                // restored in finally, so it is put back even if a Remove call throws.
                bool oldQueueEvents = logbook.QueueEvents;
                try
                {
                    logbook.QueueEvents = true;
                    foreach (IActivity activity in selectedActivities)
                    {
                        logbook.Activities.Remove(activity);
                    }
                }
                finally
                {
                    logbook.QueueEvents = oldQueueEvents;
                }
            }
        }
        
        /// <summary>
        /// Grouped rows contribute all their contained activities, and selected items of any other
        /// type are ignored.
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
