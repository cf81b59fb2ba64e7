/*
 * Clears the athlete info entry for the one selected date, after the user confirms. The action is
 * enabled only while the selection resolves to an entry, and it re-evaluates this on every
 * selection change.
 */
using System;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.Plugin.Athlete.Views.AthleteView.Actions
{
   class ClearAthleteInfoAction : ActionBase
   {
      private IApplication application;
      private ISelectionProvider selectionProvider;

      public ClearAthleteInfoAction(IApplication application, ISelectionProvider selectionProvider)
      {
         this.application = application;
         this.selectionProvider = selectionProvider;
         // This handler stays attached for the provider's lifetime, keeping Enabled in step with
         // the selection.
         this.selectionProvider.SelectedItemsChanged += delegate
         {
            Refresh();
         };
         Refresh();
      }

      public override string Title
      {
         get { return Properties.Resources.UI_Views_Athlete_ClearAthleteInfoAction_Text; }
      }

      public override System.Drawing.Image Image
      {
         get { return CommonResources.Images.Delete16; }
      }

      public override void Refresh()
      {
         Enabled = !(SelectedEntry == null);
      }

      /// <summary>
      /// The logbook and the entry are checked again here because Run can be reached without a
      /// fresh Refresh.
      /// </summary>
      public override void Run(System.Drawing.Rectangle rectButton)
      {
         if (application.Logbook == null)
            return;
         IAthleteInfoEntry athleteInfoEntry = SelectedEntry;
         if (athleteInfoEntry == null)
            return;
         // The prompt shows the entry's date, and anything other than Yes cancels.
         if (MessageDialog.Show(string.Format(Properties.Resources.UI_Views_Athlete_ClearAthleteInfoAction_ClearConfirmationPrompt_Text, athleteInfoEntry.Date.ToShortDateString()), Properties.Resources.UI_Views_Athlete_ClearAthleteInfoAction_ClearConfirmationPrompt_Title, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation) != System.Windows.Forms.DialogResult.Yes)
            return;
         athleteInfoEntry.Clear();
      }

      private IAthleteInfoEntry SelectedEntry
      {
         get
         {
            if (application.Logbook == null)
               return null;
            // DateTime.MinValue is treated as "no single date selected", which yields no entry.
            DateTime singleItemOfType = CollectionUtils.GetSingleItemOfType<DateTime>(selectionProvider.SelectedItems);
            if (singleItemOfType != DateTime.MinValue)
               return application.Logbook.Athlete.InfoEntries.EntryForDate(singleItemOfType);
            return null;
         }
      }
   }
}
