/*
 * A toolbar action that clears the currently selected athlete info entry after the user confirms a
 * dialog showing the entry's date. Refresh enables it only while exactly one selected item is such
 * an entry, and Run repeats that check before acting.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using Res = DravoVanSoftware.SportTracks.Properties.Resources;

namespace DravoVanSoftware.SportTracks.UI.Views.Athlete
{
    internal class ClearAthleteInfoAction : Actions.ActionBase
    {
        private readonly DravoVanSoftware.Common.Visuals.Fitness.IApplication application;
        private readonly DravoVanSoftware.Common.Visuals.ISelectionProvider selectionProvider;
        private readonly Plugin.Athlete.AthletePlugin plugin = Plugin.Athlete.AthletePlugin.Instance;

        public ClearAthleteInfoAction(DravoVanSoftware.Common.Visuals.Fitness.IApplication application, DravoVanSoftware.Common.Visuals.ISelectionProvider selectionProvider)
        {
            this.application = application;
            this.selectionProvider = selectionProvider;
            // The action starts disabled, and only Refresh turns it on once it sees a suitable
            // selection.
            this.Enabled = false;
        }

        public override string Title
        {
            get
            {
                return Res.UI_Views_Athlete_ClearAthleteInfoAction_Text;
            }
        }

        public override System.Drawing.Image Image
        {
            get
            {
                return DravoVanSoftware.Common.Visuals.CommonResources.Images.Delete16;
            }
        }

        public override void Refresh()
        {
            object item = SelectedItem;
            this.Enabled = (item is IAthleteInfoEntry);
        }

        public override void Run(System.Drawing.Rectangle rectButton)
        {
            // The logbook is taken from the plugin singleton rather than from the application
            // passed to the constructor, and nothing happens when the logbook or its athlete is
            // missing.
            ILogbook logbook = Plugin.Athlete.AthletePlugin.Instance.Application.Logbook;
            if (logbook != null)
            {
                if (logbook.Athlete != null)
                {
                    object item = this.SelectedItem;
                    // The type test is repeated here, so Run does nothing if the current selection
                    // is not a single entry, whatever Refresh last decided.
                    if (item is IAthleteInfoEntry)
                    {
                        IAthleteInfoEntry entry = (IAthleteInfoEntry)item;
                        string prompt = string.Format(Res.UI_Views_Athlete_ClearAthleteInfoAction_ClearConfirmationPrompt_Text, entry.Date.ToShortDateString());
                        // The entry is cleared only when the user answers Yes; No leaves it
                        // untouched.
                        if (MessageDialog.Show(prompt,
                            Res.UI_Views_Athlete_ClearAthleteInfoAction_ClearConfirmationPrompt_Title,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
                        {
                            entry.Clear();
                        }
                    }   
                }
            }
        }

        private object SelectedItem
        {
            get
            {
                IList items = this.selectionProvider.SelectedItems;
                // Null is returned for a missing or empty selection and for several items, which
                // keeps both Refresh and Run from acting on multi-selections.
                if ((items != null) && (items.Count == 1))
                {
                    return items[0];
                }

                return null;
            }
        }
    }
}
