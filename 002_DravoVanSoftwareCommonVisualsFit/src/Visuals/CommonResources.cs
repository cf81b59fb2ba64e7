using System.Drawing;
using System.Globalization;
using System.Resources;

namespace DravoVanSoftware.Common.Visuals
{
    /// <summary>
    /// Images and texts shared by the library and the program, read from the library's resources
    /// in the current UI culture.
    /// </summary>
    public static class CommonResources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager("DravoVanSoftware.Common.Visuals.Properties.Resources", typeof(CommonResources).Assembly);
                }
                return resourceManager;
            }
        }

        private static string GetString(string name)
        {
            return ResourceManager.GetString(name, CultureInfo.CurrentUICulture);
        }

        private static Bitmap GetImage(string name)
        {
            return (Bitmap)ResourceManager.GetObject(name, CultureInfo.CurrentUICulture);
        }

        public static class Images
        {
            public static Bitmap Analyze16 { get { return GetImage("Image_Analyze16"); } }
            public static Bitmap Calculator16 { get { return GetImage("Image_Calculator16"); } }
            public static Bitmap Calendar16 { get { return GetImage("Image_Calendar16"); } }
            public static Bitmap Camera16 { get { return GetImage("Image_Camera16"); } }
            public static Bitmap Camera32 { get { return GetImage("Image_Camera32"); } }
            public static Bitmap CheckboxChecked16 { get { return GetImage("Image_CheckboxChecked16"); } }
            public static Bitmap CheckboxUnchecked16 { get { return GetImage("Image_CheckboxUnchecked16"); } }
            public static Bitmap Clear16 { get { return GetImage("Image_Clear16"); } }
            public static Bitmap Delete16 { get { return GetImage("Image_Delete16"); } }
            public static Bitmap DocumentAdd16 { get { return GetImage("Image_DocumentAdd16"); } }
            public static Bitmap DocumentCopy16 { get { return GetImage("Image_DocumentCopy16"); } }
            public static Bitmap Edit16 { get { return GetImage("Image_Edit16"); } }
            public static Bitmap Error16 { get { return GetImage("Image_Error16"); } }
            public static Bitmap Error32 { get { return GetImage("Image_Error32"); } }
            public static Bitmap Export16 { get { return GetImage("Image_Export16"); } }
            public static Bitmap Favorite16 { get { return GetImage("Image_Favorite16"); } }
            public static Bitmap Folder16 { get { return GetImage("Image_Folder16"); } }
            public static Bitmap FolderUp16 { get { return GetImage("Image_FolderUp16"); } }
            public static Bitmap Hierarchy16 { get { return GetImage("Image_Hierarchy16"); } }
            public static Bitmap Hourglass16 { get { return GetImage("Image_Hourglass16"); } }
            public static Bitmap Import16 { get { return GetImage("Image_Import16"); } }
            public static Bitmap Information16 { get { return GetImage("Image_Information16"); } }
            public static Bitmap Redo16 { get { return GetImage("Image_Redo16"); } }
            public static Bitmap Refresh16 { get { return GetImage("Image_Refresh16"); } }
            public static Bitmap Report16 { get { return GetImage("Image_Report16"); } }
            public static Bitmap Save16 { get { return GetImage("Image_Save16"); } }
            public static Bitmap Settings16 { get { return GetImage("Image_Settings16"); } }
            public static Bitmap StepLeft16 { get { return GetImage("Image_StepLeft16"); } }
            public static Bitmap StepRight16 { get { return GetImage("Image_StepRight16"); } }
            public static Bitmap Table16 { get { return GetImage("Image_Table16"); } }
            public static Bitmap TrackCadence16 { get { return GetImage("Image_TrackCadence16"); } }
            public static Bitmap TrackElevation16 { get { return GetImage("Image_TrackElevation16"); } }
            public static Bitmap TrackEmpty16 { get { return GetImage("Image_TrackEmpty16"); } }
            public static Bitmap TrackGPS16 { get { return GetImage("Image_TrackGPS16"); } }
            public static Bitmap TrackHeartRate16 { get { return GetImage("Image_TrackHeartRate16"); } }
            public static Bitmap TrackPower16 { get { return GetImage("Image_TrackPower16"); } }
            public static Bitmap Undo16 { get { return GetImage("Image_Undo16"); } }
            public static Bitmap View1Pane16 { get { return GetImage("Image_View1Pane16"); } }
            public static Bitmap View2PaneLeftHalf16 { get { return GetImage("Image_View2PaneLeftHalf16"); } }
            public static Bitmap View2PaneLowerHalf16 { get { return GetImage("Image_View2PaneLowerHalf16"); } }
            public static Bitmap View2PaneRightHalf16 { get { return GetImage("Image_View2PaneRightHalf16"); } }
            public static Bitmap View2PaneUpperHalf16 { get { return GetImage("Image_View2PaneUpperHalf16"); } }
            public static Bitmap View3PaneLowerLeft16 { get { return GetImage("Image_View3PaneLowerLeft16"); } }
            public static Bitmap View3PaneLowerRight16 { get { return GetImage("Image_View3PaneLowerRight16"); } }
            public static Bitmap View3PaneUpperHalf16 { get { return GetImage("Image_View3PaneUpperHalf16"); } }
            public static Bitmap ViewMaximize16 { get { return GetImage("Image_ViewMaximize16"); } }
            public static Bitmap ViewRestore16 { get { return GetImage("Image_ViewRestore16"); } }
            public static Bitmap Yeild16 { get { return GetImage("Image_Yeild16"); } }
            public static Bitmap Yeild32 { get { return GetImage("Image_Yeild32"); } }
            public static Bitmap ZoomIn16 { get { return GetImage("Image_ZoomIn16"); } }
        }

        public static class Text
        {
            public static string ActionAdd { get { return GetString("Text_ActionAdd"); } }
            public static string ActionAnalyze { get { return GetString("Text_ActionAnalyze"); } }
            public static string ActionBack { get { return GetString("Text_ActionBack"); } }
            public static string ActionCancel { get { return GetString("Text_ActionCancel"); } }
            public static string ActionClose { get { return GetString("Text_ActionClose"); } }
            public static string ActionCopy { get { return GetString("Text_ActionCopy"); } }
            public static string ActionDuplicate { get { return GetString("Text_ActionDuplicate"); } }
            public static string ActionEdit { get { return GetString("Text_ActionEdit"); } }
            public static string ActionExport { get { return GetString("Text_ActionExport"); } }
            public static string ActionFinish { get { return GetString("Text_ActionFinish"); } }
            public static string ActionImport { get { return GetString("Text_ActionImport"); } }
            public static string ActionMoveDown { get { return GetString("Text_ActionMoveDown"); } }
            public static string ActionMoveUp { get { return GetString("Text_ActionMoveUp"); } }
            public static string ActionNew { get { return GetString("Text_ActionNew"); } }
            public static string ActionNext { get { return GetString("Text_ActionNext"); } }
            public static string ActionNo { get { return GetString("Text_ActionNo"); } }
            public static string ActionOk { get { return GetString("Text_ActionOk"); } }
            public static string ActionOpen { get { return GetString("Text_ActionOpen"); } }
            public static string ActionRedo { get { return GetString("Text_ActionRedo"); } }
            public static string ActionRefresh { get { return GetString("Text_ActionRefresh"); } }
            public static string ActionRemove { get { return GetString("Text_ActionRemove"); } }
            public static string ActionReplace { get { return GetString("Text_ActionReplace"); } }
            public static string ActionSaveImage { get { return GetString("Text_ActionSaveImage"); } }
            public static string ActionSelectAll { get { return GetString("Text_ActionSelectAll"); } }
            public static string ActionSelectNone { get { return GetString("Text_ActionSelectNone"); } }
            public static string ActionUndo { get { return GetString("Text_ActionUndo"); } }
            public static string ActionUpOneFolder { get { return GetString("Text_ActionUpOneFolder"); } }
            public static string ActionYes { get { return GetString("Text_ActionYes"); } }
            public static string ActionZoomIn { get { return GetString("Text_ActionZoomIn"); } }
            public static string ActionZoomOut { get { return GetString("Text_ActionZoomOut"); } }
            public static string LabelAccumulatedPace { get { return GetString("Text_LabelAccumulatedPace"); } }
            public static string LabelAccumulatedSpeed { get { return GetString("Text_LabelAccumulatedSpeed"); } }
            public static string LabelActivity { get { return GetString("Text_LabelActivity"); } }
            public static string LabelAny { get { return GetString("Text_LabelAny"); } }
            public static string LabelAscending { get { return GetString("Text_LabelAscending"); } }
            public static string LabelAthleteName { get { return GetString("Text_LabelAthleteName"); } }
            public static string LabelAvgAscend { get { return GetString("Text_LabelAvgAscend"); } }
            public static string LabelAvgCadence { get { return GetString("Text_LabelAvgCadence"); } }
            public static string LabelAvgCalories { get { return GetString("Text_LabelAvgCalories"); } }
            public static string LabelAvgDescend { get { return GetString("Text_LabelAvgDescend"); } }
            public static string LabelAvgDistance { get { return GetString("Text_LabelAvgDistance"); } }
            public static string LabelAvgEnergyKJ { get { return GetString("Text_LabelAvgEnergyKJ"); } }
            public static string LabelAvgGrade { get { return GetString("Text_LabelAvgGrade"); } }
            public static string LabelAvgHR { get { return GetString("Text_LabelAvgHR"); } }
            public static string LabelAvgPace { get { return GetString("Text_LabelAvgPace"); } }
            public static string LabelAvgPower { get { return GetString("Text_LabelAvgPower"); } }
            public static string LabelAvgSpeed { get { return GetString("Text_LabelAvgSpeed"); } }
            public static string LabelAvgTime { get { return GetString("Text_LabelAvgTime"); } }
            public static string LabelBPM { get { return GetString("Text_LabelBPM"); } }
            public static string LabelBodyFatPct { get { return GetString("Text_LabelBodyFatPct"); } }
            public static string LabelCadence { get { return GetString("Text_LabelCadence"); } }
            public static string LabelCalories { get { return GetString("Text_LabelCalories"); } }
            public static string LabelCategory { get { return GetString("Text_LabelCategory"); } }
            public static string LabelCharts { get { return GetString("Text_LabelCharts"); } }
            public static string LabelClimb { get { return GetString("Text_LabelClimb"); } }
            public static string LabelData { get { return GetString("Text_LabelData"); } }
            public static string LabelDate { get { return GetString("Text_LabelDate"); } }
            public static string LabelDateOfBirth { get { return GetString("Text_LabelDateOfBirth"); } }
            public static string LabelDay { get { return GetString("Text_LabelDay"); } }
            public static string LabelDayOfWeek { get { return GetString("Text_LabelDayOfWeek"); } }
            public static string LabelDescending { get { return GetString("Text_LabelDescending"); } }
            public static string LabelDescription { get { return GetString("Text_LabelDescription"); } }
            public static string LabelDetails { get { return GetString("Text_LabelDetails"); } }
            public static string LabelDevice { get { return GetString("Text_LabelDevice"); } }
            public static string LabelDistance { get { return GetString("Text_LabelDistance"); } }
            public static string LabelDuration { get { return GetString("Text_LabelDuration"); } }
            public static string LabelElapsedTime { get { return GetString("Text_LabelElapsedTime"); } }
            public static string LabelElevation { get { return GetString("Text_LabelElevation"); } }
            public static string LabelElevationChange { get { return GetString("Text_LabelElevationChange"); } }
            public static string LabelEnergyKJ { get { return GetString("Text_LabelEnergyKJ"); } }
            public static string LabelEquipment { get { return GetString("Text_LabelEquipment"); } }
            public static string LabelFastest { get { return GetString("Text_LabelFastest"); } }
            public static string LabelFastestPace { get { return GetString("Text_LabelFastestPace"); } }
            public static string LabelFastestSpeed { get { return GetString("Text_LabelFastestSpeed"); } }
            public static string LabelFilename { get { return GetString("Text_LabelFilename"); } }
            public static string LabelFolder { get { return GetString("Text_LabelFolder"); } }
            public static string LabelFrom { get { return GetString("Text_LabelFrom"); } }
            public static string LabelGrade { get { return GetString("Text_LabelGrade"); } }
            public static string LabelGroundContactTime { get { return GetString("Text_LabelGroundContactTime"); } }
            public static string LabelGroupBy { get { return GetString("Text_LabelGroupBy"); } }
            public static string LabelHeartRate { get { return GetString("Text_LabelHeartRate"); } }
            public static string LabelHeight { get { return GetString("Text_LabelHeight"); } }
            public static string LabelHistory { get { return GetString("Text_LabelHistory"); } }
            public static string LabelIntensity { get { return GetString("Text_LabelIntensity"); } }
            public static string LabelItem { get { return GetString("Text_LabelItem"); } }
            public static string LabelKmPerHour { get { return GetString("Text_LabelKmPerHour"); } }
            public static string LabelLap { get { return GetString("Text_LabelLap"); } }
            public static string LabelLarge { get { return GetString("Text_LabelLarge"); } }
            public static string LabelList { get { return GetString("Text_LabelList"); } }
            public static string LabelLocation { get { return GetString("Text_LabelLocation"); } }
            public static string LabelMap { get { return GetString("Text_LabelMap"); } }
            public static string LabelMaxAvgCadence { get { return GetString("Text_LabelMaxAvgCadence"); } }
            public static string LabelMaxAvgHR { get { return GetString("Text_LabelMaxAvgHR"); } }
            public static string LabelMaxAvgPower { get { return GetString("Text_LabelMaxAvgPower"); } }
            public static string LabelMaxCadence { get { return GetString("Text_LabelMaxCadence"); } }
            public static string LabelMaxGrade { get { return GetString("Text_LabelMaxGrade"); } }
            public static string LabelMaxHR { get { return GetString("Text_LabelMaxHR"); } }
            public static string LabelMaxPower { get { return GetString("Text_LabelMaxPower"); } }
            public static string LabelMedium { get { return GetString("Text_LabelMedium"); } }
            public static string LabelMilePerHour { get { return GetString("Text_LabelMilePerHour"); } }
            public static string LabelMinPerKm { get { return GetString("Text_LabelMinPerKm"); } }
            public static string LabelMinPerMile { get { return GetString("Text_LabelMinPerMile"); } }
            public static string LabelMonth { get { return GetString("Text_LabelMonth"); } }
            public static string LabelMonths_Lower { get { return GetString("Text_LabelMonths_Lower"); } }
            public static string LabelMultiple { get { return GetString("Text_LabelMultiple"); } }
            public static string LabelName { get { return GetString("Text_LabelName"); } }
            public static string LabelNo { get { return GetString("Text_LabelNo"); } }
            public static string LabelNone { get { return GetString("Text_LabelNone"); } }
            public static string LabelNoneParens { get { return GetString("Text_LabelNoneParens"); } }
            public static string LabelNotes { get { return GetString("Text_LabelNotes"); } }
            public static string LabelNumActivities { get { return GetString("Text_LabelNumActivities"); } }
            public static string LabelPace { get { return GetString("Text_LabelPace"); } }
            public static string LabelPaceChangeLast { get { return GetString("Text_LabelPaceChangeLast"); } }
            public static string LabelPaceVsAverage { get { return GetString("Text_LabelPaceVsAverage"); } }
            public static string LabelPercentOfMax { get { return GetString("Text_LabelPercentOfMax"); } }
            public static string LabelPercentOfReserve { get { return GetString("Text_LabelPercentOfReserve"); } }
            public static string LabelPhoto { get { return GetString("Text_LabelPhoto"); } }
            public static string LabelPower { get { return GetString("Text_LabelPower"); } }
            public static string LabelPowerBalance { get { return GetString("Text_LabelPowerBalance"); } }
            public static string LabelProperties { get { return GetString("Text_LabelProperties"); } }
            public static string LabelRPM { get { return GetString("Text_LabelRPM"); } }
            public static string LabelRange { get { return GetString("Text_LabelRange"); } }
            public static string LabelRestingHR { get { return GetString("Text_LabelRestingHR"); } }
            public static string LabelRoute { get { return GetString("Text_LabelRoute"); } }
            public static string LabelSaturatedHemoglobinPercent { get { return GetString("Text_LabelSaturatedHemoglobinPercent"); } }
            public static string LabelSex { get { return GetString("Text_LabelSex"); } }
            public static string LabelSexFemale { get { return GetString("Text_LabelSexFemale"); } }
            public static string LabelSexMale { get { return GetString("Text_LabelSexMale"); } }
            public static string LabelSharing { get { return GetString("Text_LabelSharing"); } }
            public static string LabelShow { get { return GetString("Text_LabelShow"); } }
            public static string LabelShowBy { get { return GetString("Text_LabelShowBy"); } }
            public static string LabelSmall { get { return GetString("Text_LabelSmall"); } }
            public static string LabelSpeed { get { return GetString("Text_LabelSpeed"); } }
            public static string LabelSpeedChangeLast { get { return GetString("Text_LabelSpeedChangeLast"); } }
            public static string LabelSpeedVsAverage { get { return GetString("Text_LabelSpeedVsAverage"); } }
            public static string LabelSplitPace { get { return GetString("Text_LabelSplitPace"); } }
            public static string LabelSplitSpeed { get { return GetString("Text_LabelSplitSpeed"); } }
            public static string LabelSplitTime { get { return GetString("Text_LabelSplitTime"); } }
            public static string LabelSplits { get { return GetString("Text_LabelSplits"); } }
            public static string LabelStart { get { return GetString("Text_LabelStart"); } }
            public static string LabelStartTime { get { return GetString("Text_LabelStartTime"); } }
            public static string LabelStopped { get { return GetString("Text_LabelStopped"); } }
            public static string LabelStoppedTime { get { return GetString("Text_LabelStoppedTime"); } }
            public static string LabelTemperature { get { return GetString("Text_LabelTemperature"); } }
            public static string LabelTime { get { return GetString("Text_LabelTime"); } }
            public static string LabelTimeOfDay { get { return GetString("Text_LabelTimeOfDay"); } }
            public static string LabelTo { get { return GetString("Text_LabelTo"); } }
            public static string LabelToday { get { return GetString("Text_LabelToday"); } }
            public static string LabelTotal { get { return GetString("Text_LabelTotal"); } }
            public static string LabelTotalAscending { get { return GetString("Text_LabelTotalAscending"); } }
            public static string LabelTotalDescending { get { return GetString("Text_LabelTotalDescending"); } }
            public static string LabelTotalDistance { get { return GetString("Text_LabelTotalDistance"); } }
            public static string LabelTotalHemoglobinConcentration { get { return GetString("Text_LabelTotalHemoglobinConcentration"); } }
            public static string LabelTotalTime { get { return GetString("Text_LabelTotalTime"); } }
            public static string LabelType { get { return GetString("Text_LabelType"); } }
            public static string LabelValue { get { return GetString("Text_LabelValue"); } }
            public static string LabelVerticalOscillation { get { return GetString("Text_LabelVerticalOscillation"); } }
            public static string LabelWatts { get { return GetString("Text_LabelWatts"); } }
            public static string LabelWeather { get { return GetString("Text_LabelWeather"); } }
            public static string LabelWeek { get { return GetString("Text_LabelWeek"); } }
            public static string LabelWeekday { get { return GetString("Text_LabelWeekday"); } }
            public static string LabelWeekend { get { return GetString("Text_LabelWeekend"); } }
            public static string LabelWeight { get { return GetString("Text_LabelWeight"); } }
            public static string LabelYear { get { return GetString("Text_LabelYear"); } }
            public static string LabelYearMonth { get { return GetString("Text_LabelYearMonth"); } }
            public static string LabelYes { get { return GetString("Text_LabelYes"); } }
            public static string LabelZone { get { return GetString("Text_LabelZone"); } }
            public static string MessageExportComplete { get { return GetString("Text_MessageExportComplete"); } }

            /// <summary>The message for a folder that is not there.</summary>
            public static string ErrorText_FolderDoesntExist(string folder)
            {
                return string.Format(GetString("Text_ErrorText_FolderDoesntExist"), folder);
            }

            public static class Devices
            {
                public static string ImportJob_ActivityImportSource { get { return GetString("Text_Devices_ImportJob_ActivityImportSource"); } }
                public static string ImportJob_Status_Cancelled { get { return GetString("Text_Devices_ImportJob_Status_Cancelled"); } }
                public static string ImportJob_Status_CouldNotOpenDeviceError { get { return GetString("Text_Devices_ImportJob_Status_CouldNotOpenDeviceError"); } }
                public static string ImportJob_Status_ImportComplete { get { return GetString("Text_Devices_ImportJob_Status_ImportComplete"); } }
                public static string ImportJob_Status_ImportError { get { return GetString("Text_Devices_ImportJob_Status_ImportError"); } }
                public static string ImportJob_Status_OpeningDevice { get { return GetString("Text_Devices_ImportJob_Status_OpeningDevice"); } }
                public static string ImportJob_Status_Reading { get { return GetString("Text_Devices_ImportJob_Status_Reading"); } }
            }
        }
    }
}
