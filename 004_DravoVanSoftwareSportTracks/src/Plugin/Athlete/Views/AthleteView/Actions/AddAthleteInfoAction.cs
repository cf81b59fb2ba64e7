/*
 * Adds an athlete info entry through a toolbar action. Run opens the entry dialog with today's
 * date, and after a confirmed entry it selects that date in the selection provider and raises
 * ItemAdded.
 */
using System;
using System.Drawing;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.Common.Visuals.Forms;

namespace DravoVanSoftware.SportTracks.Plugin.Athlete.Views.AthleteView.Actions
{
    class AddAthleteInfoAction : ActionBase
    {
        /// <summary>
        /// Raised after the new entry's date has been put into the selection, so subscribers see
        /// the updated selection.
        /// </summary>
        public event EventHandler ItemAdded;
        private IApplication application;
        private ISelectionProvider selectionProvider;

        public AddAthleteInfoAction(IApplication application, ISelectionProvider selectionProvider)
        {
            this.application = application;
            this.selectionProvider = selectionProvider;
        }

        public override string Title
        {
            get
            {
                return Resources.UI_Views_Athlete_AddAthleteInfoAction_Text;
            }
        }

        public override Image Image
        {
            get
            {
                return Common.Visuals.CommonResources.Images.DocumentAdd16;
            }
        }

        /// <summary>
        /// rectButton is not used; the dialog opens modally wherever the form places itself.
        /// </summary>
        public override void Run(Rectangle rectButton)
        {
            // Without a logbook there is nowhere to store an entry, so the dialog is never shown.
            if (application.Logbook == null)
            {
                return;
            }

            AddAthleteInfo frm = new AddAthleteInfo();
            // The theme is read from the plugin singleton, not from the application passed to the
            // constructor.
            frm.ThemeChanged(AthletePlugin.Instance.Application.VisualTheme);
            frm.Date = DateTime.Today;
            // A confirmed dialog whose Date is still DateTime.MinValue is treated like a cancel:
            // nothing is selected and ItemAdded is not raised.
            if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK && frm.Date != DateTime.MinValue)
            {
                // select added entry
                this.selectionProvider.SelectedItems = new object[] { frm.Date };
                if (ItemAdded != null)
                {
                    ItemAdded(this, new EventArgs());
                }
            }
        }
    }
}
