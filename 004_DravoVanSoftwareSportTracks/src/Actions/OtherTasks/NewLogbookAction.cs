/*
 * Toolbar action that starts a new logbook. It first asks the application to save the current
 * logbook, and shows the creation wizard only when that call returns true. The wizard is given the
 * application's visual theme, and its logbook becomes the current one only when the dialog ends
 * with OK. Its other members return fixed values: always enabled and visible, no menu arrow, a
 * fixed icon and a fixed title.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.Actions.OtherTasks
{
   internal class NewLogbookAction : IAction, INotifyPropertyChanged
   {
      #region IAction Members

      public virtual IList<String> MenuPath
      {
         get { return null; }
      }

      public virtual bool Enabled
      {
         get { return true; }
      }

      public virtual bool Visible
      {
         get { return true; }
      }

      public virtual bool HasMenuArrow
      {
         get { return false; }
      }

      public virtual Image Image
      {
         get { return Resources.Image_16_JournalNew; }
      }

      public virtual void Refresh()
      {
      }

      public virtual void Run(Rectangle rectButton)
      {
         // SaveLogbook(false) gates the whole flow: a false result keeps the current logbook and
         // shows no wizard.
         if (Application.Instance.SaveLogbook(false))
         {
            DravoVanSoftware.SportTracks.UI.Forms.Application.CreateNewLogbookWizard wizard = new DravoVanSoftware.SportTracks.UI.Forms.Application.CreateNewLogbookWizard();
            wizard.ThemeChanged(Application.Instance.VisualTheme);
            // Cancel or close returns something other than OK, so the current logbook stays in
            // place.
            if (wizard.ShowDialog() == System.Windows.Forms.DialogResult.OK)
               Application.Instance.SetLogbook(wizard.Logbook);
         }
      }

      public virtual string Title
      {
         get { return CommonResources.Text.ActionNew; }
      }

      #endregion

      #region INotifyPropertyChanged Members

      public event PropertyChangedEventHandler PropertyChanged;

      #endregion

      private void OnPropertyChanged(string propertyName)
      {
         if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
   }
}
