/*
 * Exports the activities in the current selection to a file the user picks. Run asks for a path,
 * and Export converts the open logbook and the selected activities to a FitnessWorkbook, then
 * serializes it as indented UTF-8 XML. The menu entry appears only while the selection holds at
 * least one activity. The constructor's SelectedItemsChanged handler re-raises Visible so that a
 * bound menu reads it again.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Xml.DravoVanSoftware;
using DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.FitnessLogbook.v3;
using System.Xml;


namespace DravoVanSoftware.SportTracks.Actions.Activity
{
   class ExportToFitlog : IAction, INotifyPropertyChanged
   {
      #region IAction Members

      public ExportToFitlog(ISelectionProvider selectionProvider)
      {
         this.selectionProvider = selectionProvider;
         // Visible is computed from the selection on each read, so this notification is how
         // listeners learn it changed; Enabled is constant and is never raised.
         selectionProvider.SelectedItemsChanged += delegate(object sender, System.EventArgs e)
         {
            OnPropertyChanged("Visible");
         };
      }

      public virtual IList<string> MenuPath
      {
         get { return (null); }
      }

      public virtual bool Enabled
      {
         get { return (true); }
      }

      public virtual bool Visible
      {
         get { return (Activities.Count > 0); }
      }

      public bool HasMenuArrow
      {
         get { return (false); }
      }

      public Image Image
      {
         get { return (Properties.Resources.Image_16_DocumentBlank); }
      }

      public void Refresh() { }

      public void Run(Rectangle rectButton)
      {
         // Without an open logbook there is nothing to convert, so the action returns without
         // showing any dialog.
         if (Application.Instance.Logbook == null)
         {
            return;
         }

         // display a dialog to let the user specify a filename
         FileDialog fileDialog = new SaveFileDialog();
         // Filter entries come in description|pattern pairs, so this offers the .fitlog type first
         // and an all-files choice second.
         fileDialog.Filter = Properties.Resources.Actions_Activity_ExportToFitlog_Title + "|*.fitlog|All files|*.*";
         if (fileDialog.ShowDialog() == DialogResult.OK)
         {
            // Any exception from converting or writing is shown as its message in an error dialog
            // instead of leaving the menu handler.
            try
            {
               Export(fileDialog.FileName);
               MessageDialog.Show(CommonResources.Text.MessageExportComplete, Properties.Resources.Actions_Activity_ExportToFitlog_Message_Title);
            }
            catch (Exception e)
            {
               MessageDialog.Show(e.Message, Properties.Resources.Actions_Activity_ExportToFitlog_Message_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
         }
      }

      public string Title
      {
         get { return (Properties.Resources.Actions_Activity_ExportToFitlog_Title); }
      }

      public event PropertyChangedEventHandler PropertyChanged;
      #endregion

      void Export(string filename)
      {
         FitnessWorkbook exportWorkbook = FitnessLogConvert.ToFitnessWorkbook(Application.Instance.Logbook, Activities);

         //Write out the data to the file        
         XmlSerializer s = new XmlSerializer(exportWorkbook.GetType());

         //Write with the Encoding = utf-8
         XmlTextWriter tw = new XmlTextWriter(filename, Encoding.UTF8);
         // Encoding.UTF8 writes a byte-order mark at the start of the file, and the element tree
         // is indented one character per level.
         tw.Formatting = System.Xml.Formatting.Indented;
         tw.Indentation = 1;
         s.Serialize(tw, exportWorkbook);
         tw.Close();
      }

      #region Overrides/Accessors/Helper Methods

      private void OnPropertyChanged(string propertyName)
      {
         if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
      /// <summary>
      /// This is queried again from the selection provider on every access, so Visible and Export
      /// see the selection as it is at that moment.
      /// </summary>
      IList<IActivity> Activities
      {
         get
         {
            return CollectionUtils.GetAllContainedItems<IActivity>(selectionProvider.SelectedItems);
         }
      }
      #endregion

      private ISelectionProvider selectionProvider;
   }
}
