/*
 * Exposes localized strings and bitmaps for the settings pages, the item list arranger and map
 * editing as static properties, each looked up by a fixed key. It also opens a KML document in
 * Google Earth. The Google Earth helper saves the document to a temporary .kml file. It then
 * either hands that file to the viewer's COM interface or, when the COM object cannot be created,
 * starts the executable found through the current user's registry. It may wait for a newly started
 * viewer, raises the viewer's windows, and pauses five seconds before deleting the temporary file,
 * all on the calling thread.
 */
namespace DravoVanSoftware.SportTracks.Properties {

    internal partial class Resources {
        /// <summary>
        /// Nothing is cached in these getters: every read performs a new lookup against
        /// resourceCulture. Whatever culture that field holds at the moment of the read decides
        /// which translation comes back, with ResourceManager falling back through parent cultures
        /// to the neutral resources.
        /// </summary>
        internal static string UI_Views_Settings_Page_PluginsPage_btnUpdate_Install_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_btnUpdate_Install_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_PluginsPage_btnViewPluginCatalog_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_btnViewPluginCatalog_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_PluginsPage_Confirm_Uninstall_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_Confirm_Uninstall_Text", resourceCulture);
            }
        }
        /// <summary>
        /// The confirm text and its title are separate keys. A dialog needs both properties read,
        /// and each can be missing on its own.
        /// </summary>
        internal static string UI_Views_Settings_Page_PluginsPage_Confirm_Update_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_Confirm_Update_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_PluginsPage_Confirm_Update_Title {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_Confirm_Update_Title", resourceCulture);
            }
        }
        /// <summary>
        /// The error text comes back unformatted. Any placeholders it holds are left as they are,
        /// because nothing in this getter fills them.
        /// </summary>
        internal static string UI_Views_Settings_Page_PluginsPage_Error_InstallException_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_Error_InstallException_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_PluginsPage_Error_InstallException_Title {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_Error_InstallException_Title", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_PluginsPage_Error_NeedManualUninstall_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_Error_NeedManualUninstall_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_PluginsPage_Error_UninstallException_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_Error_UninstallException_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_PluginsPage_Error_UninstallException_Title {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_Error_UninstallException_Title", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_PluginsPage_labelAuthor_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_labelAuthor_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_PluginsPage_labelEmail_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_labelEmail_Text", resourceCulture);
            }
        }
        /// <summary>
        /// The update-state texts under labelInfo are independent keys. Choosing which one to show
        /// happens outside these getters, which only return the stored text.
        /// </summary>
        internal static string UI_Views_Settings_Page_PluginsPage_labelInfo_CheckingForUpdates_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_labelInfo_CheckingForUpdates_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_PluginsPage_labelInfo_NoDetails_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_labelInfo_NoDetails_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_PluginsPage_labelInfo_UpdateAvailable_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_labelInfo_UpdateAvailable_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_PluginsPage_labelInfo_UpToDateOk_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_labelInfo_UpToDateOk_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_PluginsPage_labelInstalledPlugins_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_labelInstalledPlugins_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_PluginsPage_Message_InstallOK_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_Message_InstallOK_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_PluginsPage_Message_InstallOK_Title {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_Message_InstallOK_Title", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_PluginsPage_Message_UninstallOK_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_Message_UninstallOK_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_PluginsPage_Message_UpdateOK_Title {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_Message_UpdateOK_Title", resourceCulture);
            }
        }
        /// <summary>
        /// The page title is an ordinary string entry, fetched the same way as the control captions
        /// around it.
        /// </summary>
        internal static string UI_Views_Settings_Page_PluginsPage_Title {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_Title", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_PluginsPage_treePlugins_Column_Enabled_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_treePlugins_Column_Enabled_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_PluginsPage_treePlugins_Column_Name_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_treePlugins_Column_Name_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_PluginsPage_treePlugins_Column_Version_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_treePlugins_Column_Version_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_PluginsPage_Uninstall_Title {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_Uninstall_Title", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_PluginsPage_Warning_Restart_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_Warning_Restart_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_PluginsPage_Warning_Restart_Title {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_PluginsPage_Warning_Restart_Title", resourceCulture);
            }
        }
        /// <summary>
        /// Route settings captions follow. Each key embeds the control name, so a control renamed
        /// in the designer keeps reading its old key until this literal changes too.
        /// </summary>
        internal static string UI_Views_Settings_Page_RoutesPage_chkLatLonLines_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_RoutesPage_chkLatLonLines_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_RoutesPage_labelLapMarkerDetails_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_RoutesPage_labelLapMarkerDetails_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_RoutesPage_labelLatLonLineColor_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_RoutesPage_labelLatLonLineColor_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_RoutesPage_labelLatLonLineWidth_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_RoutesPage_labelLatLonLineWidth_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_RoutesPage_labelMarkerColor_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_RoutesPage_labelMarkerColor_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_RoutesPage_labelMarkerSize_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_RoutesPage_labelMarkerSize_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_RoutesPage_labelMarkerType_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_RoutesPage_labelMarkerType_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_RoutesPage_labelRouteArrows_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_RoutesPage_labelRouteArrows_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_RoutesPage_labelRouteColor_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_RoutesPage_labelRouteColor_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_RoutesPage_labelRouteSelected_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_RoutesPage_labelRouteSelected_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_RoutesPage_labelRouteWidth_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_RoutesPage_labelRouteWidth_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_RoutesPage_labelShowGPSPoints_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_RoutesPage_labelShowGPSPoints_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_RoutesPage_labelShowStoppedMarkers_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_RoutesPage_labelShowStoppedMarkers_Text", resourceCulture);
            }
        }
        /// <summary>
        /// This title belongs to the route-details selection and is read like any caption, with a
        /// null result if the entry is absent.
        /// </summary>
        internal static string UI_Views_Settings_Page_RoutesPage_SelectDetails_Title {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_RoutesPage_SelectDetails_Title", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_RoutesPage_Title {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_RoutesPage_Title", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_SharingPage_titleLabel_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_SharingPage_titleLabel_Text", resourceCulture);
            }
        }
        /// <summary>
        /// The system page captions start here. Each button and label reads its own key, so a
        /// translation can change one caption without touching the rest.
        /// </summary>
        internal static string UI_Views_Settings_Page_SystemPage_activateButton_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_SystemPage_activateButton_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_SystemPage_activationCodeLabel_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_SystemPage_activationCodeLabel_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_SystemPage_btnSystemLog_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_SystemPage_btnSystemLog_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_SystemPage_buyButton_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_SystemPage_buyButton_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_SystemPage_installationIdLabel_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_SystemPage_installationIdLabel_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_SystemPage_labelVersion_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_SystemPage_labelVersion_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_SystemPage_licensingInfoLabel_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_SystemPage_licensingInfoLabel_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_SystemPage_paymentInvoiceIdLabel_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_SystemPage_paymentInvoiceIdLabel_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_SystemPage_reactivateButton_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_SystemPage_reactivateButton_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_SystemPage_Title {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_SystemPage_Title", resourceCulture);
            }
        }
        /// <summary>
        /// The weather page keys use a shorter prefix than the other settings pages. The literal
        /// must still match the resource entry exactly as written.
        /// </summary>
        internal static string UI_Views_Settings_Page_Weather_labelConfiguration_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_Weather_labelConfiguration_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_Weather_labelWeatherProvider_Text {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_Weather_labelWeatherProvider_Text", resourceCulture);
            }
        }
        internal static string UI_Views_Settings_Page_Weather_Title {
            get {
                return ResourceManager.GetString("UI_Views_Settings_Page_Weather_Title", resourceCulture);
            }
        }
        /// <summary>
        /// The format string is returned raw. A caller that uses it with string.Format must supply
        /// as many arguments as the translated text has placeholders, or formatting throws.
        /// </summary>
        internal static string Util_TextUtils_CopyOfName_Format {
            get {
                return ResourceManager.GetString("Util_TextUtils_CopyOfName_Format", resourceCulture);
            }
        }
        /// <summary>
        /// The day, month and year characters are three separate lookups, so a translation can pick
        /// a different letter for each field of a date guide.
        /// </summary>
        internal static string Util_TextUtils_DateFieldGuideText_DayChar {
            get {
                return ResourceManager.GetString("Util_TextUtils_DateFieldGuideText_DayChar", resourceCulture);
            }
        }
        internal static string Util_TextUtils_DateFieldGuideText_MonthChar {
            get {
                return ResourceManager.GetString("Util_TextUtils_DateFieldGuideText_MonthChar", resourceCulture);
            }
        }
        internal static string Util_TextUtils_DateFieldGuideText_YearChar {
            get {
                return ResourceManager.GetString("Util_TextUtils_DateFieldGuideText_YearChar", resourceCulture);
            }
        }
        /// <summary>
        /// These three keys carry a different leading segment from the map keys that follow. Each
        /// getter uses its literal as written, so entries must exist under that exact spelling.
        /// </summary>
        internal static string Virtuals_MapControl_PointerMode_Edit_Prompt_ConfirmRemove_Title {
            get {
                return ResourceManager.GetString("Virtuals_MapControl_PointerMode_Edit_Prompt_ConfirmRemove_Title", resourceCulture);
            }
        }
        internal static string Virtuals_MapControl_PointerMode_Edit_Prompt_ConfirmRemoveMulti_Text {
            get {
                return ResourceManager.GetString("Virtuals_MapControl_PointerMode_Edit_Prompt_ConfirmRemoveMulti_Text", resourceCulture);
            }
        }
        internal static string Virtuals_MapControl_PointerMode_Edit_Prompt_ConfirmRemoveOne_Text {
            get {
                return ResourceManager.GetString("Virtuals_MapControl_PointerMode_Edit_Prompt_ConfirmRemoveOne_Text", resourceCulture);
            }
        }
        internal static string Visuals_MapControl_Autoroute_Error_Text {
            get {
                return ResourceManager.GetString("Visuals_MapControl_Autoroute_Error_Text", resourceCulture);
            }
        }
        /// <summary>
        /// The one-item and many-item texts are two distinct keys. This getter performs no
        /// pluralisation and picks neither form by count.
        /// </summary>
        internal static string Visuals_MapControl_DeletePointsCommand_Many_Text {
            get {
                return ResourceManager.GetString("Visuals_MapControl_DeletePointsCommand_Many_Text", resourceCulture);
            }
        }
        internal static string Visuals_MapControl_DeletePointsCommand_One_Text {
            get {
                return ResourceManager.GetString("Visuals_MapControl_DeletePointsCommand_One_Text", resourceCulture);
            }
        }
        internal static string Visuals_MapControl_ExtendAtEndCommand_Text {
            get {
                return ResourceManager.GetString("Visuals_MapControl_ExtendAtEndCommand_Text", resourceCulture);
            }
        }
        internal static string Visuals_MapControl_ExtendAtStartCommand_Text {
            get {
                return ResourceManager.GetString("Visuals_MapControl_ExtendAtStartCommand_Text", resourceCulture);
            }
        }
        /// <summary>
        /// The map help texts from here on are one key per editing step, each fetched independently
        /// on every read.
        /// </summary>
        internal static string Visuals_MapControl_HelpText_AddRouteStart {
            get {
                return ResourceManager.GetString("Visuals_MapControl_HelpText_AddRouteStart", resourceCulture);
            }
        }
        internal static string Visuals_MapControl_HelpText_EndMeasure {
            get {
                return ResourceManager.GetString("Visuals_MapControl_HelpText_EndMeasure", resourceCulture);
            }
        }
        internal static string Visuals_MapControl_HelpText_ExtendRouteAdd {
            get {
                return ResourceManager.GetString("Visuals_MapControl_HelpText_ExtendRouteAdd", resourceCulture);
            }
        }
        internal static string Visuals_MapControl_HelpText_ExtendRouteFinish {
            get {
                return ResourceManager.GetString("Visuals_MapControl_HelpText_ExtendRouteFinish", resourceCulture);
            }
        }
        internal static string Visuals_MapControl_HelpText_InsertPoint {
            get {
                return ResourceManager.GetString("Visuals_MapControl_HelpText_InsertPoint", resourceCulture);
            }
        }
        internal static string Visuals_MapControl_HelpText_MovePoint {
            get {
                return ResourceManager.GetString("Visuals_MapControl_HelpText_MovePoint", resourceCulture);
            }
        }
        internal static string Visuals_MapControl_HelpText_MoveSection {
            get {
                return ResourceManager.GetString("Visuals_MapControl_HelpText_MoveSection", resourceCulture);
            }
        }
        internal static string Visuals_MapControl_HelpText_MoveStartEnd {
            get {
                return ResourceManager.GetString("Visuals_MapControl_HelpText_MoveStartEnd", resourceCulture);
            }
        }
        internal static string Visuals_MapControl_HelpText_SelectRange {
            get {
                return ResourceManager.GetString("Visuals_MapControl_HelpText_SelectRange", resourceCulture);
            }
        }
        internal static string Visuals_MapControl_HelpText_StartMeasure {
            get {
                return ResourceManager.GetString("Visuals_MapControl_HelpText_StartMeasure", resourceCulture);
            }
        }
        internal static string Visuals_MapControl_HelpText_StartPointMove {
            get {
                return ResourceManager.GetString("Visuals_MapControl_HelpText_StartPointMove", resourceCulture);
            }
        }
        internal static string Visuals_MapControl_HelpText_StartSectionMove {
            get {
                return ResourceManager.GetString("Visuals_MapControl_HelpText_StartSectionMove", resourceCulture);
            }
        }
        internal static string Visuals_MapControl_InsertPointCommand_Text {
            get {
                return ResourceManager.GetString("Visuals_MapControl_InsertPointCommand_Text", resourceCulture);
            }
        }
        /// <summary>
        /// This entry supplies the caption shown for the no-provider choice and is read like the
        /// other captions.
        /// </summary>
        internal static string Visuals_MapControl_MapProvider_None_Text {
            get {
                return ResourceManager.GetString("Visuals_MapControl_MapProvider_None_Text", resourceCulture);
            }
        }
        internal static string Visuals_MapControl_MovePointsCommand_Many_Text {
            get {
                return ResourceManager.GetString("Visuals_MapControl_MovePointsCommand_Many_Text", resourceCulture);
            }
        }
        internal static string Visuals_MapControl_MovePointsCommand_One_Text {
            get {
                return ResourceManager.GetString("Visuals_MapControl_MovePointsCommand_One_Text", resourceCulture);
            }
        }
        /// <summary>
        /// The pointer mode captions are separate keys, one per mode, so each mode's label can be
        /// translated alone.
        /// </summary>
        internal static string Visuals_MapControl_PointerMode_Edit_Text {
            get {
                return ResourceManager.GetString("Visuals_MapControl_PointerMode_Edit_Text", resourceCulture);
            }
        }
        internal static string Visuals_MapControl_PointerMode_Explore_Text {
            get {
                return ResourceManager.GetString("Visuals_MapControl_PointerMode_Explore_Text", resourceCulture);
            }
        }
        internal static string Visuals_MapControl_PointerMode_Extend_Route {
            get {
                return ResourceManager.GetString("Visuals_MapControl_PointerMode_Extend_Route", resourceCulture);
            }
        }
        internal static string Visuals_MapControl_PointerMode_Measure_Text {
            get {
                return ResourceManager.GetString("Visuals_MapControl_PointerMode_Measure_Text", resourceCulture);
            }
        }
        internal static string Visuals_MapControl_PointerMode_Playback_Text {
            get {
                return ResourceManager.GetString("Visuals_MapControl_PointerMode_Playback_Text", resourceCulture);
            }
        }
        internal static string Visuals_MapControl_PointerMode_Select_Text {
            get {
                return ResourceManager.GetString("Visuals_MapControl_PointerMode_Select_Text", resourceCulture);
            }
        }
        /// <summary>Icon of the Training Center (.tcx, .hst) file importers.</summary>
        internal static System.Drawing.Bitmap Image_24_FileGarmin {
            // GetObject returns an object that this getter casts to Bitmap. A missing key returns
            // null, which the cast passes through as a null bitmap, while an entry of another type
            // makes the cast throw InvalidCastException.
            get {
                object obj = ResourceManager.GetObject("Image_24_FileGarmin", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        /// <summary>
        /// The item list arranger captions use the same string lookup as the settings pages, keyed
        /// by control name.
        /// </summary>
        internal static string UI_Controls_ItemListArranger_labelSelected_Text {
            get {
                return ResourceManager.GetString("UI_Controls_ItemListArranger_labelSelected_Text", resourceCulture);
            }
        }
        internal static string UI_Controls_ItemListArranger_labelAvailable_Text {
            get {
                return ResourceManager.GetString("UI_Controls_ItemListArranger_labelAvailable_Text", resourceCulture);
            }
        }
        internal static string UI_Controls_ItemListArranger_btnAdd_Text {
            get {
                return ResourceManager.GetString("UI_Controls_ItemListArranger_btnAdd_Text", resourceCulture);
            }
        }
        /// <summary>
        /// This caption sits under a common prefix rather than a page prefix, so several screens
        /// can read the same entry.
        /// </summary>
        internal static string Common_Action_SaveImage {
            get {
                return ResourceManager.GetString("Common_Action_SaveImage", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap Image_16_View_2Pane_LowerHalf {
            // Same cast as the other bitmap getter but written inline. A missing entry gives null
            // and an entry of another type throws InvalidCastException.
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("Image_16_View_2Pane_LowerHalf", resourceCulture);
            }
        }
    }
}

namespace DravoVanSoftware.SportTracks.Util {
    using System;
    using System.Diagnostics;
    using System.Xml;
    using System.IO;
    using DravoVanSoftware.Common.Visuals;
    using Microsoft.Win32;
    using System.Threading;
    using KEYHOLELib;

    /// <summary>
    /// Static helper with no instance state. Its private static fields hold the file extension, the
    /// registry key paths, the process name and the executable name used to locate and launch the
    /// viewer.
    /// </summary>
    internal class GoogleEarth {
        /// <summary>
        /// Save the document to a temp file, start or reach the viewer, load the file into it, then
        /// remove the file. The call blocks for a long time: up to fifteen seconds of startup wait
        /// plus a fixed five-second pause before deletion. A caller on the UI thread freezes for
        /// that long. Failures inside the outer try end quietly without a message, except for the
        /// missing-install dialog.
        /// </summary>
        public static void OpenApplication(XmlDocument kmlDoc) {
            string tempFileName = null;
            try {
                // GetTempFileName yields a unique name, and the .kml suffix is appended so the
                // viewer recognises the file type. The document is then written under that
                // suffixed name.
                tempFileName = Path.GetTempFileName() + GoogleEarth.KmlFileExtension;
                // Saving before any viewer work means the file already exists when OpenFile or the
                // command line refers to it.
                kmlDoc.Save(tempFileName);

                // A null value here later selects the executable-launch path instead of the COM
                // path.
                KHInterfaceClass googleEarth = null;
                // Starting from an empty string lets the Length checks below tell whether a
                // registry install directory was found.
                string installDir = "";

                // Set when the viewer was already running before this call. A running viewer needs
                // no startup wait on the COM path.
                bool rebootEarth = false;
                Process[] earthProc = GoogleEarth.GetGoogleEarthProcesses();
                if (earthProc.Length > 0) rebootEarth = true;
                // The start point for measuring elapsed time. On the executable path it stays at
                // this value, so time spent in the failed COM attempt and the registry lookup
                // counts toward the fifteen-second wait.
                DateTime now = System.DateTime.Now;

                // See if the COM interface is properly installed
                try {
                    // Creating the COM object throws when the interface is not registered, which
                    // diverts control to the registry fallback below.
                    googleEarth = new KHInterfaceClass();
                    // Restarted after a successful creation, so on the COM path the wait counts
                    // only from the moment the object exists.
                    now = System.DateTime.Now;
                }
                catch {
                    googleEarth = null;

                    // The Plus registry key is tried first under the current user, and the plain
                    // key only when the first is absent. If both exist, the Plus install directory
                    // wins.
                    RegistryKey regKey = Registry.CurrentUser.OpenSubKey(GoogleEarthPlusRegistryKey);
                    if (regKey == null) regKey = Registry.CurrentUser.OpenSubKey(GoogleEarthRegistryKey);
                    if (regKey != null) {
                        // Only reached when a key was opened. The value is turned into the path
                        // that Path.Combine joins with the executable name. Any exception here is
                        // caught by the outer catch, ending the method without a message.
                        installDir = (regKey.GetValue(InstallDirRegistryKey)).ToString();
                        regKey.Close();
                    }

                    // With neither COM nor a registry directory there is no way to open the file,
                    // so an error dialog is shown. This return still runs the finally block, which
                    // means the five-second pause and the file deletion still happen.
                    if (installDir.Length == 0)	{
                        MessageDialog.Show(Properties.Resources.Actions_Activity_ExportToGoogleEarth_Error_Title, Properties.Resources.Actions_Activity_ExportToGoogleEarth_Error_Text, System.Windows.Forms.MessageBoxButtons.OK);
                        return;
                    }
                }

                // Processes are listed again because creating the COM object may have started the
                // viewer since the first check.
                earthProc = GoogleEarth.GetGoogleEarthProcesses();
                foreach (Process p in earthProc) Application.Instance.BringWindowToTop(p.MainWindowHandle);

                if (googleEarth != null) {
                    // If the process was already running on beginning, we can skip the wait time
                    if (!rebootEarth) {
                        TimeSpan diffTime = System.DateTime.Now.Subtract(now);
                        if (diffTime.TotalSeconds < I_WAIT_TIME) {
                            Thread.Sleep((int)((I_WAIT_TIME - diffTime.TotalSeconds) * 1000));
                        }
                    }

                    // OpenFile receives the suffixed temp path that was saved above.
                    googleEarth.OpenFile(tempFileName);
                }
                else if (installDir.Length > 0)	{
                    // Joins the registry install directory with the fixed executable name to form
                    // the full path to start.
                    string executabelPath = System.IO.Path.Combine(installDir, GoogleEarth.ApplicationExecutableName);
                    try {
                        // The file path is wrapped in quotes so a temp directory containing spaces
                        // reaches the viewer as a single argument.
                        System.Diagnostics.Process.Start(executabelPath, "\"" + tempFileName + "\"");

                        // On this path the wait always applies, whether or not a viewer was
                        // running at the start. It is measured from the time taken near the top,
                        // so, for example, 2 seconds spent in the failed COM attempt leave a 13000
                        // ms sleep.
                        TimeSpan diffTime = System.DateTime.Now.Subtract(now);
                        if (diffTime.TotalSeconds < I_WAIT_TIME) {
                            Thread.Sleep((int)((I_WAIT_TIME - diffTime.TotalSeconds) * 1000));
                        }
                    }
                    catch {
                    }
                }

                // A second pass raises windows of any process started by the launch or the COM
                // open, after the file has been handed over.
                earthProc = GoogleEarth.GetGoogleEarthProcesses();
                foreach (Process p in earthProc)
                    Application.Instance.BringWindowToTop(p.MainWindowHandle);
            }
            catch {
            }
            finally {
                if (tempFileName != null) {
                    // The five-second pause gives the viewer time to read the file before it is
                    // removed. It runs on every exit once a name was set, including the early
                    // return after the error dialog.
                    Thread.Sleep(5000);
                    // This delete sits outside any catch, so an exception it raises propagates to
                    // the caller even though earlier failures were absorbed.
                    File.Delete(tempFileName);
                }
            }
            return;
        }

        /// <summary>
        /// Returns the running viewer processes by name. A failed query yields an empty array
        /// instead of null, so callers can test Length and iterate without a null check.
        /// </summary>
        static private Process[] GetGoogleEarthProcesses() {
            Process[] processes = new Process[0];
            try {
                // Matches on the process name without its .exe extension, as
                // Process.GetProcessesByName expects.
                processes = Process.GetProcessesByName(ApplicationProcessName);
            }
            catch {
                // The empty array makes a failed query look the same as no running viewer.
                processes = new Process[0];
            }
            return processes;
        }

        /// <summary>
        /// Target startup wait in seconds. It is held as a double so the elapsed-time subtraction
        /// stays fractional before conversion to milliseconds.
        /// </summary>
        private const double I_WAIT_TIME = 15;

        /// <summary>
        /// Suffix appended to the temp file name. The viewer reads the file by this extension.
        /// </summary>
        static private string KmlFileExtension = ".kml";

        /// <summary>
        /// Both registry paths are opened under the current user only. An install recorded solely
        /// for the machine is not found by this lookup.
        /// </summary>
        static private string GoogleEarthPlusRegistryKey = "Software\\Google\\Google Earth Plus";
        static private string GoogleEarthRegistryKey = "Software\\Google\\Google Earth";
        /// <summary>
        /// Name of the registry value that holds the install directory, read from whichever of the
        /// two keys opened.
        /// </summary>
        static private string InstallDirRegistryKey = "InstallDir";
        /// <summary>
        /// The process name has no extension while the executable name has one. The first feeds the
        /// process lookup and the second feeds Path.Combine for the launch.
        /// </summary>
        static private string ApplicationProcessName = "GoogleEarth";
        static private string ApplicationExecutableName = "GoogleEarth.exe";
    }
}
