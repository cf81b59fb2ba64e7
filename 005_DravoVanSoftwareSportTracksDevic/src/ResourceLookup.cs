/*
 * Gives localized UI strings as static properties, each passing a fixed key to GetString.
 * GetString picks the most specific resource for the current UI culture and falls back to a
 * visible placeholder rather than null.
 */
using System;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Util;
using System.Threading;
using DravoVanSoftware.SportTracks.Device.GarminAPI.Properties;

namespace DravoVanSoftware.SportTracks.Device.GarminAPI
{
  class ResourceLookup
  {
    internal static string Communicator_Plugin_Initialize_Error
    {
      get { return GetString("Communicator_Plugin_Initialize_Error"); }
    }

    internal static string Communicator_Plugin_Initialize_NoInternet
    {
      get { return GetString("Communicator_Plugin_Initialize_NoInternet"); }
    }

    internal static string No_Devices_Found
    {
      get { return GetString("No_Devices_Found"); }
    }

    internal static string DeviceConfigurationDlg_chkImportOnlyNew_Text
    {
      get { return GetString("DeviceConfigurationDlg_chkImportOnlyNew_Text"); }
    }

    internal static string Label_Total_Training_Effect
    {
      get { return GetString("Label_Total_Training_Effect"); }
    }

    internal static string Label_Recovery_HeartRate
    {
      get { return GetString("Label_Recovery_HeartRate"); }
    }

    internal static string Label_Recovery_HeartRate_Decrease
    {
      get { return GetString("Label_Recovery_HeartRate_Decrease"); }
    }
    

    /// <summary>
    /// Example for UI culture "de-DE" and key "No_Devices_Found": it tries
    /// "de_DE_No_Devices_Found", then "de_No_Devices_Found", then the bare key, and finally returns
    /// "[MISSING: No_Devices_Found]". The result is never null.
    /// </summary>
    internal static string GetString(string resourceId)
    {
        // Only the first two parts of the culture name are used, so a name with three parts uses
        // just its first two.
        string[] cultureIds = Thread.CurrentThread.CurrentUICulture.Name.Split('-');
        string result = null;
        if (cultureIds.Length > 1)
            result = Resources.ResourceManager.GetString(cultureIds[0] + "_" + cultureIds[1] + "_" + resourceId);
        if (result == null && cultureIds.Length > 0)
            result = Resources.ResourceManager.GetString(cultureIds[0] + "_" + resourceId);
        if (result == null)
            result = Resources.ResourceManager.GetString(resourceId);
        if (result == null)
            result = "[MISSING: " + resourceId + "]";

        return result;
    }
  }
}
