namespace DravoVanSoftware.SportTracks.Properties {
    internal partial class Resources {
        
        internal static string UI_Forms_LicenseActivationWizard_ProcessActivation_Success_Text {
            get {
                return ResourceManager.GetString("UI_Forms_LicenseActivationWizard_ProcessActivation_Success_Text", resourceCulture);
            }
        }
        
        internal static string UI_Forms_LicenseActivationWizard_Title {
            get {
                return ResourceManager.GetString("UI_Forms_LicenseActivationWizard_Title", resourceCulture);
            }
        }
        
      internal static string UI_Forms_TrialSplashScreen_daysUseLabel {
            get {
                return ResourceManager.GetString("UI_Forms_TrialSplashScreen_daysUseLabel", resourceCulture);
            }
        }
        
        internal static string UI_Forms_TrialSplashScreen_trialVersionLabel {
            get {
                return ResourceManager.GetString("UI_Forms_TrialSplashScreen_trialVersionLabel", resourceCulture);
            }
        }
        
        internal static string UI_Sidebar_UpgradeButton_Text {
            get {
                return ResourceManager.GetString("UI_Sidebar_UpgradeButton_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Cadence_Title {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Cadence_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Cycling_Title {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Cycling_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Elevation_Title {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Elevation_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Power_Title {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Power_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Splits_Action_MarkAll_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Splits_Action_MarkAll_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Splits_btnAddSplit_Tooltip {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Splits_btnAddSplit_Tooltip", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Splits_btnEditSplit_Tooltip {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Splits_btnEditSplit_Tooltip", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Splits_btnRecalculate_Tooltip {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Splits_btnRecalculate_Tooltip", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Splits_btnRemoveSplit_Tooltip {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Splits_btnRemoveSplit_Tooltip", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Splits_SplitBy_CustomDistance_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Splits_SplitBy_CustomDistance_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Splits_SplitBy_CustomTime_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Splits_SplitBy_CustomTime_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Splits_SplitBy_FiveKilometer_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Splits_SplitBy_FiveKilometer_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Splits_SplitBy_FiveMile_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Splits_SplitBy_FiveMile_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Splits_SplitBy_HalfMile_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Splits_SplitBy_HalfMile_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Splits_SplitBy_Kilometer_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Splits_SplitBy_Kilometer_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Splits_SplitBy_Mile_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Splits_SplitBy_Mile_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Splits_SplitBy_QuarterMile_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Splits_SplitBy_QuarterMile_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Splits_SplitBy_TenKilometer_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Splits_SplitBy_TenKilometer_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Splits_SplitBy_TwoKilometer_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Splits_SplitBy_TwoKilometer_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Splits_SplitBy_TwoMile_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Splits_SplitBy_TwoMile_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Splits_SplitFilter_ActiveIntervals_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Splits_SplitFilter_ActiveIntervals_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Splits_SplitFilter_AllIntervals_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Splits_SplitFilter_AllIntervals_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Splits_SplitFilter_RestIntervals_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Splits_SplitFilter_RestIntervals_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Summary_btnCalculateCalories_Tooltip {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Summary_btnCalculateCalories_Tooltip", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Summary_btnUseEntered_No_Tooltip {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Summary_btnUseEntered_No_Tooltip", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Summary_btnUseEntered_Yes_Tooltip {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Summary_btnUseEntered_Yes_Tooltip", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Summary_calcDistance {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Summary_calcDistance", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Summary_calcDistanceFromGPS {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Summary_calcDistanceFromGPS", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Summary_calcDistanceFromSensor {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Summary_calcDistanceFromSensor", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Summary_FillLaps_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Summary_FillLaps_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Summary_FillLaps_Title {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Summary_FillLaps_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Summary_Title {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Summary_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPage_Workout_Title {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPage_Workout_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_ActivityPageBase_UseCategoryZone {
            get {
                return ResourceManager.GetString("UI_Views_Activities_ActivityPageBase_UseCategoryZone", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_AddActivityAction_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_AddActivityAction_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_AddDistanceMarker_Error_AlreadyExists {
            get {
                return ResourceManager.GetString("UI_Views_Activities_AddDistanceMarker_Error_AlreadyExists", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_AddDistanceMarker_Error_DistanceEmpty {
            get {
                return ResourceManager.GetString("UI_Views_Activities_AddDistanceMarker_Error_DistanceEmpty", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_AddDistanceMarker_Error_DistanceTooLong {
            get {
                return ResourceManager.GetString("UI_Views_Activities_AddDistanceMarker_Error_DistanceTooLong", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_AddDistanceMarker_radioAddSingle_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_AddDistanceMarker_radioAddSingle_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_AddDistanceMarker_radioCreateRepeating_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_AddDistanceMarker_radioCreateRepeating_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_AddDistanceMarker_Title {
            get {
                return ResourceManager.GetString("UI_Views_Activities_AddDistanceMarker_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_AddLap_CalculatedFromData {
            get {
                return ResourceManager.GetString("UI_Views_Activities_AddLap_CalculatedFromData", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_AddLap_Error_AlreadyExists {
            get {
                return ResourceManager.GetString("UI_Views_Activities_AddLap_Error_AlreadyExists", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_AddLap_Error_DistanceTooLong {
            get {
                return ResourceManager.GetString("UI_Views_Activities_AddLap_Error_DistanceTooLong", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_AddLap_Error_InvalidDistance {
            get {
                return ResourceManager.GetString("UI_Views_Activities_AddLap_Error_InvalidDistance", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_AddLap_Error_TimeEmpty {
            get {
                return ResourceManager.GetString("UI_Views_Activities_AddLap_Error_TimeEmpty", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_AddLap_Error_TimeTooLong {
            get {
                return ResourceManager.GetString("UI_Views_Activities_AddLap_Error_TimeTooLong", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_AddLap_radioAddSingle_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_AddLap_radioAddSingle_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_AddLap_radioCreateRepeating_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_AddLap_radioCreateRepeating_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_AddLap_Title {
            get {
                return ResourceManager.GetString("UI_Views_Activities_AddLap_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_Daily_MainView_Title {
            get {
                return ResourceManager.GetString("UI_Views_Activities_Daily_MainView_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_Daily_MainWindow_ActivitiesList_LastMonth_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_Daily_MainWindow_ActivitiesList_LastMonth_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_Daily_MainWindow_ActivitiesList_LastWeek_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_Daily_MainWindow_ActivitiesList_LastWeek_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_Daily_MainWindow_ActivitiesList_ThisMonth_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_Daily_MainWindow_ActivitiesList_ThisMonth_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_Daily_MainWindow_ActivitiesList_ThisWeek_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_Daily_MainWindow_ActivitiesList_ThisWeek_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_Daily_MainWindow_labelViewDates_Weekly_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_Daily_MainWindow_labelViewDates_Weekly_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_EditLapDetails_Title {
            get {
                return ResourceManager.GetString("UI_Views_Activities_EditLapDetails_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_RemoveActivityAction_Multiple_RemoveConfirmationPrompt_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_RemoveActivityAction_Multiple_RemoveConfirmationPrompt_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_RemoveActivityAction_RemoveConfirmationPrompt_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_RemoveActivityAction_RemoveConfirmationPrompt_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_Reports_MainView_Title {
            get {
                return ResourceManager.GetString("UI_Views_Activities_Reports_MainView_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_Reports_MainWindow_labelShowActivities_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_Reports_MainWindow_labelShowActivities_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_Reports_MainWindow_rdoSaveNew_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_Reports_MainWindow_rdoSaveNew_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_Reports_MainWindow_rdoUpdateExisting_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_Reports_MainWindow_rdoUpdateExisting_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_Reports_OrganizeReports_Title {
            get {
                return ResourceManager.GetString("UI_Views_Activities_Reports_OrganizeReports_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_Reports_OrganizeReportsAction_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_Reports_OrganizeReportsAction_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_Reports_PageChart_labelBy_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_Reports_PageChart_labelBy_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_Reports_PageChart_Title {
            get {
                return ResourceManager.GetString("UI_Views_Activities_Reports_PageChart_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_Reports_PageCompare_Title {
            get {
                return ResourceManager.GetString("UI_Views_Activities_Reports_PageCompare_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_Reports_SaveReport_Title {
            get {
                return ResourceManager.GetString("UI_Views_Activities_Reports_SaveReport_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_Reports_SaveReportAction_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_Reports_SaveReportAction_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Activities_Reports_SelectReportAction_Text {
            get {
                return ResourceManager.GetString("UI_Views_Activities_Reports_SelectReportAction_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Athlete_AddAthleteInfo_Title {
            get {
                return ResourceManager.GetString("UI_Views_Athlete_AddAthleteInfo_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Athlete_AddAthleteInfoAction_Text {
            get {
                return ResourceManager.GetString("UI_Views_Athlete_AddAthleteInfoAction_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Athlete_AddInjuredDates_DayText {
            get {
                return ResourceManager.GetString("UI_Views_Athlete_AddInjuredDates_DayText", resourceCulture);
            }
        }
        
        internal static string UI_Views_Athlete_AddInjuredDates_Title {
            get {
                return ResourceManager.GetString("UI_Views_Athlete_AddInjuredDates_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Athlete_AddMissedWorkoutDates_DayText {
            get {
                return ResourceManager.GetString("UI_Views_Athlete_AddMissedWorkoutDates_DayText", resourceCulture);
            }
        }
        
        internal static string UI_Views_Athlete_AddMissedWorkoutDates_Title {
            get {
                return ResourceManager.GetString("UI_Views_Athlete_AddMissedWorkoutDates_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Athlete_AddMultipleCheckedDays_radioEndingOn_Text {
            get {
                return ResourceManager.GetString("UI_Views_Athlete_AddMultipleCheckedDays_radioEndingOn_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Athlete_AddMultipleCheckedDays_radioStartingOn_Text {
            get {
                return ResourceManager.GetString("UI_Views_Athlete_AddMultipleCheckedDays_radioStartingOn_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Athlete_AddSickDates_DayText {
            get {
                return ResourceManager.GetString("UI_Views_Athlete_AddSickDates_DayText", resourceCulture);
            }
        }
        
        internal static string UI_Views_Athlete_AddSickDates_Title {
            get {
                return ResourceManager.GetString("UI_Views_Athlete_AddSickDates_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Athlete_ClearAthleteInfoAction_ClearConfirmationPrompt_Text {
            get {
                return ResourceManager.GetString("UI_Views_Athlete_ClearAthleteInfoAction_ClearConfirmationPrompt_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Athlete_ClearAthleteInfoAction_ClearConfirmationPrompt_Title {
            get {
                return ResourceManager.GetString("UI_Views_Athlete_ClearAthleteInfoAction_ClearConfirmationPrompt_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Athlete_ClearAthleteInfoAction_Text {
            get {
                return ResourceManager.GetString("UI_Views_Athlete_ClearAthleteInfoAction_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Athlete_MainView_Title {
            get {
                return ResourceManager.GetString("UI_Views_Athlete_MainView_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Athlete_MainWindow_treeHistory_1DayColumn_Text {
            get {
                return ResourceManager.GetString("UI_Views_Athlete_MainWindow_treeHistory_1DayColumn_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Athlete_MainWindow_treeHistory_1EntryColumn_Text {
            get {
                return ResourceManager.GetString("UI_Views_Athlete_MainWindow_treeHistory_1EntryColumn_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Athlete_MainWindow_treeHistory_NDaysColumn_Text {
            get {
                return ResourceManager.GetString("UI_Views_Athlete_MainWindow_treeHistory_NDaysColumn_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Athlete_MainWindow_treeHistory_NEntriesColumn_Text {
            get {
                return ResourceManager.GetString("UI_Views_Athlete_MainWindow_treeHistory_NEntriesColumn_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Athlete_Name_Text {
            get {
                return ResourceManager.GetString("UI_Views_Athlete_Name_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Browser_AddToFavoritesAction_Text {
            get {
                return ResourceManager.GetString("UI_Views_Browser_AddToFavoritesAction_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Browser_FavoritesTreeLabelProvider_RootFolder_Text {
            get {
                return ResourceManager.GetString("UI_Views_Browser_FavoritesTreeLabelProvider_RootFolder_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Browser_MainView_btnGo_Text {
            get {
                return ResourceManager.GetString("UI_Views_Browser_MainView_btnGo_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Browser_MainView_Title {
            get {
                return ResourceManager.GetString("UI_Views_Browser_MainView_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Browser_OrganizeFavoritesAction_Text {
            get {
                return ResourceManager.GetString("UI_Views_Browser_OrganizeFavoritesAction_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Browser_OrganizeFavoritesView_NewFolder_Text {
            get {
                return ResourceManager.GetString("UI_Views_Browser_OrganizeFavoritesView_NewFolder_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Browser_OrganizeFavoritesView_Title {
            get {
                return ResourceManager.GetString("UI_Views_Browser_OrganizeFavoritesView_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Browser_OrganizeFavoritesWindow_BannerDetails_Folder_Text {
            get {
                return ResourceManager.GetString("UI_Views_Browser_OrganizeFavoritesWindow_BannerDetails_Folder_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Browser_OrganizeFavoritesWindow_BannerDetails_Shortcut_Text {
            get {
                return ResourceManager.GetString("UI_Views_Browser_OrganizeFavoritesWindow_BannerDetails_Shortcut_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Browser_OrganizeFavoritesWindow_btnAddFolder_Text {
            get {
                return ResourceManager.GetString("UI_Views_Browser_OrganizeFavoritesWindow_btnAddFolder_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Browser_OrganizeFavoritesWindow_chkHomepage_Text {
            get {
                return ResourceManager.GetString("UI_Views_Browser_OrganizeFavoritesWindow_chkHomepage_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Browser_OrganizeFavoritesWindow_Error_BlankName {
            get {
                return ResourceManager.GetString("UI_Views_Browser_OrganizeFavoritesWindow_Error_BlankName", resourceCulture);
            }
        }
        
        internal static string UI_Views_Browser_OrganizeFavoritesWindow_Error_BlankUrl {
            get {
                return ResourceManager.GetString("UI_Views_Browser_OrganizeFavoritesWindow_Error_BlankUrl", resourceCulture);
            }
        }
        
        internal static string UI_Views_Browser_OrganizeFavoritesWindow_labelFolder_Text {
            get {
                return ResourceManager.GetString("UI_Views_Browser_OrganizeFavoritesWindow_labelFolder_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Browser_OrganizeFavoritesWindow_labelName_Text {
            get {
                return ResourceManager.GetString("UI_Views_Browser_OrganizeFavoritesWindow_labelName_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Browser_OrganizeFavoritesWindow_labelUrl_Text {
            get {
                return ResourceManager.GetString("UI_Views_Browser_OrganizeFavoritesWindow_labelUrl_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Categories_MainView_Title {
            get {
                return ResourceManager.GetString("UI_Views_Categories_MainView_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Categories_Page_ActivityCategoriesPage_bannerDetail_Text {
            get {
                return ResourceManager.GetString("UI_Views_Categories_Page_ActivityCategoriesPage_bannerDetail_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Categories_Page_ActivityCategoriesPage_btnAdd_Text {
            get {
                return ResourceManager.GetString("UI_Views_Categories_Page_ActivityCategoriesPage_btnAdd_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Categories_Page_ActivityCategoriesPage_chkUseParentSettings_Text {
            get {
                return ResourceManager.GetString("UI_Views_Categories_Page_ActivityCategoriesPage_chkUseParentSettings_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Categories_Page_ActivityCategoriesPage_chkUseSystemUnits_Text {
            get {
                return ResourceManager.GetString("UI_Views_Categories_Page_ActivityCategoriesPage_chkUseSystemUnits_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Categories_Page_ActivityCategoriesPage_Error_BlankName {
            get {
                return ResourceManager.GetString("UI_Views_Categories_Page_ActivityCategoriesPage_Error_BlankName", resourceCulture);
            }
        }
        
        internal static string UI_Views_Categories_Page_ActivityCategoriesPage_labelCalorieCalc_Text {
            get {
                return ResourceManager.GetString("UI_Views_Categories_Page_ActivityCategoriesPage_labelCalorieCalc_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Categories_Page_ActivityCategoriesPage_labelHeartRateZone_Text {
            get {
                return ResourceManager.GetString("UI_Views_Categories_Page_ActivityCategoriesPage_labelHeartRateZone_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Categories_Page_ActivityCategoriesPage_labelOptions_Text {
            get {
                return ResourceManager.GetString("UI_Views_Categories_Page_ActivityCategoriesPage_labelOptions_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Categories_Page_ActivityCategoriesPage_labelSpeedZones_Text {
            get {
                return ResourceManager.GetString("UI_Views_Categories_Page_ActivityCategoriesPage_labelSpeedZones_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Categories_Page_ActivityCategoriesPage_labelSubcategoryOf_Text {
            get {
                return ResourceManager.GetString("UI_Views_Categories_Page_ActivityCategoriesPage_labelSubcategoryOf_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Categories_Page_ActivityCategoriesPage_labelUnits_Text {
            get {
                return ResourceManager.GetString("UI_Views_Categories_Page_ActivityCategoriesPage_labelUnits_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Categories_Page_ActivityCategoriesPage_NewCategory_Text {
            get {
                return ResourceManager.GetString("UI_Views_Categories_Page_ActivityCategoriesPage_NewCategory_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Categories_Page_ActivityCategoriesPage_Prompt_RemoveMultiple_Text {
            get {
                return ResourceManager.GetString("UI_Views_Categories_Page_ActivityCategoriesPage_Prompt_RemoveMultiple_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Categories_Page_ActivityCategoriesPage_Prompt_RemoveSingle_Text {
            get {
                return ResourceManager.GetString("UI_Views_Categories_Page_ActivityCategoriesPage_Prompt_RemoveSingle_Text", resourceCulture);
            }
        }
        
        internal static string UI_Views_Categories_Page_ActivityCategoriesPage_Title {
            get {
                return ResourceManager.GetString("UI_Views_Categories_Page_ActivityCategoriesPage_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Categories_Page_ActivityCategoryAdvancedSpeedOptions_Title {
            get {
                return ResourceManager.GetString("UI_Views_Categories_Page_ActivityCategoryAdvancedSpeedOptions_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Categories_Page_CadenceZonesPage_NewCategory_Name {
            get {
                return ResourceManager.GetString("UI_Views_Categories_Page_CadenceZonesPage_NewCategory_Name", resourceCulture);
            }
        }
        
        internal static string UI_Views_Categories_Page_CadenceZonesPage_Title {
            get {
                return ResourceManager.GetString("UI_Views_Categories_Page_CadenceZonesPage_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Categories_Page_ClimbZonesPage_NewCategory_Name {
            get {
                return ResourceManager.GetString("UI_Views_Categories_Page_ClimbZonesPage_NewCategory_Name", resourceCulture);
            }
        }
        
        internal static string UI_Views_Categories_Page_ClimbZonesPage_Title {
            get {
                return ResourceManager.GetString("UI_Views_Categories_Page_ClimbZonesPage_Title", resourceCulture);
            }
        }
        
        internal static string UI_Views_Categories_Page_DistanceZonesPage_NewCategory_Title {
            get {
                return ResourceManager.GetString("UI_Views_Categories_Page_DistanceZonesPage_NewCategory_Title", resourceCulture);
            }
        }
    }
}
