/*
 * Holds one plugin's catalog details as public fields and derives from them a status text and a
 * 16-pixel status image for display. Both properties branch mainly on QueryStatus and HasUpdate,
 * and the image also checks IsDisabledPlugin first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;


namespace DravoVanSoftware.SportTracks.UI.Views.Settings.Page
{
   /// <summary>
   /// PluginsPage_PluginCatalogDetails is a helper class that contains the update status of a plugin.
   /// </summary>
   class PluginsPage_PluginCatalogDetails
   {
      /// <summary>
      /// Text describing the plugin's update status.
      /// </summary>
      public string InfoText
      {
         get
         {
            // Failed and NotFound have no case of their own, so both fall to the default
            // no-details text.
            switch (QueryStatus)
            {
               case QueryStatusType.InProgress: return Properties.Resources.UI_Views_Settings_Page_PluginsPage_labelInfo_CheckingForUpdates_Text;
               case QueryStatusType.Succeeded:
                  // UpdateVersion and then the short date string of UpdateDate are passed, in that
                  // order, to the resource format string.
                  if (HasUpdate)
                     return string.Format(Properties.Resources.UI_Views_Settings_Page_PluginsPage_labelInfo_UpdateAvailable_Text, UpdateVersion, UpdateDate.ToShortDateString());
                  else
                     return Properties.Resources.UI_Views_Settings_Page_PluginsPage_labelInfo_UpToDateOk_Text;
               default:
                  return Properties.Resources.UI_Views_Settings_Page_PluginsPage_labelInfo_NoDetails_Text;
            }
         }
      }
      public Image StatusImage
      {
         get
         {
            // This check runs before the status switch, so a disabled plugin shows the blank image
            // even while a query is running or an update exists.
            if (IsDisabledPlugin)
               return Properties.Resources.Image_16_Blank;
            switch (QueryStatus)
            {
               case QueryStatusType.InProgress: return Common.Visuals.CommonResources.Images.Hourglass16;
               case QueryStatusType.Succeeded:
                  if (HasUpdate)
                     return Common.Visuals.CommonResources.Images.Yeild16;
                  else
                     return Properties.Resources.Image_16_GreenLight;
               default:
                  return Properties.Resources.Image_16_Blank;
            }
         }
      }

      public enum QueryStatusType  { InProgress, Failed, Succeeded, NotFound }
      /// <summary>
      /// Unless assigned, this holds the enum's zero value, InProgress.
      /// </summary>
      public QueryStatusType QueryStatus;
      /// <summary>
      /// Read only when QueryStatus is Succeeded and HasUpdate is true.
      /// </summary>
      public DateTime UpdateDate = DateTime.MinValue;
      public string UpdateVersion = "";
      public bool HasUpdate = false;
      public string AuthorName = "";
      public string AuthorEmail = "";
      public string MoreInfoUrl = "";
      public string UpdateUrl = "";
      public bool IsSystemPlugin = false;
      public bool IsDisabledPlugin = false;
      public string DiscussUrl = "";
   }
}
