/*
 * Exports the selected GPS route items as a GPX document. Run asks for a path, and Export passes
 * the open logbook and the route items through GpxConvert.ToGPX, then serializes the resulting
 * gpxType as indented UTF-8 XML without a byte-order mark. The action is visible whenever the
 * selection holds route items, but it is enabled only if at least one of them has a non-empty GPS
 * route. Both flags are recomputed from the selection on each read, and the SelectedItemsChanged
 * handler raises both so that bound menus refresh.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Xml.Topografix;
using GarminGPS.Xml.Topografix.Gpx11;
using DravoVanSoftware.SportTracks.Data;

namespace DravoVanSoftware.SportTracks.Actions.Activity
{
   class ExportToGPX : IAction, INotifyPropertyChanged
   {
      #region IAction Members

      public ExportToGPX(ISelectionProvider selectionProvider)
      {
         this.selectionProvider = selectionProvider;
         // Visible and Enabled both depend on the selection, so both are raised on every selection
         // change.
         selectionProvider.SelectedItemsChanged += delegate(object sender, System.EventArgs e)
         {
            OnPropertyChanged("Visible");
            OnPropertyChanged("Enabled");
         };
      }

      public virtual IList<string> MenuPath
      {
         get { return (null); }
      }

      public virtual bool Enabled
      {
         get { return (RouteItemHasGPSData(RouteItems)); }
      }

      public virtual bool Visible
      {
         get { return (RouteItems.Count > 0); }
      }

      public virtual bool HasMenuArrow
      {
         get { return (false); }
      }

      public virtual Image Image
      {
         get { return (Properties.Resources.Image_16_DocumentBlank); }
      }

      public virtual void Refresh() { }

      public virtual void Run(Rectangle rectButton)
      {
         // With no logbook open there is nothing to export, and the action returns silently.
         if (Application.Instance.Logbook == null)
         {
            return;
         }

         // display a dialog to let the user specify a filename
         FileDialog fileDialog = new SaveFileDialog();
         fileDialog.Filter = "GPS eXchange File (*.gpx)|*.gpx|All files|*.*";
         if (fileDialog.ShowDialog() == DialogResult.OK)
         {
            // Failures during conversion or writing appear as an error dialog showing the
            // exception message; success shows the shared completion text.
            try
            {
               Export(fileDialog.FileName);
               MessageDialog.Show(CommonResources.Text.MessageExportComplete, Properties.Resources.Actions_Activity_ExportToGPX_Message_Title);
            }
            catch (Exception e)
            {
               MessageDialog.Show(e.Message, Properties.Resources.Actions_Activity_ExportToGPX_Message_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
         }
      }

      public virtual string Title
      {
         get { return (Properties.Resources.Actions_Activity_ExportToGPX_Title); }
      }

      public event PropertyChangedEventHandler PropertyChanged;
      #endregion

      void Export(string filename)
      {
         gpxType exportWorkbook = GpxConvert.ToGPX(Application.Instance.Logbook, RouteItems);

         //Write out the data to the file        
         XmlSerializer s = new XmlSerializer(exportWorkbook.GetType());

         //Write with the Encoding = utf-8
         XmlTextWriter tw = new XmlTextWriter(filename, new UTF8Encoding(false));
         // new UTF8Encoding(false) leaves out the byte-order mark that Encoding.UTF8 would write;
         // the output is indented one character per level.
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
      /// Returns true at the first item whose route is non-null and holds at least one point. An
      /// empty selection, or items whose routes are all null or empty, gives false, which disables
      /// the action.
      /// </summary>
      private bool RouteItemHasGPSData(IList<IGPSRouteItem> routeItems)
      {
         foreach (IGPSRouteItem item in routeItems)
         {
            if (item.GPSRoute != null && item.GPSRoute.Count > 0) return true;
         }
         return false;
      }


      private IList<IGPSRouteItem> RouteItems
      {
         get
         {
            return CollectionUtils.GetAllContainedItems<IGPSRouteItem>(selectionProvider.SelectedItems);
         }
      }

      #endregion

      private ISelectionProvider selectionProvider;
   }
}
