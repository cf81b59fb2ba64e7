/*
 * A wizard page that lists the imported activities the user picked and lets them choose, for each
 * one, whether to create a new logbook activity or update an existing one, and edit the details of
 * that choice. Selecting a row in treeItems runs RefreshSelectedItemDetails, which copies the
 * activity and its ImportItemAction from the wizard into the controls. The event handlers write
 * each edit straight back to the imported IActivity or to the wizard's ImportActions and
 * ActivityEquipment dictionaries, refresh that row, and often raise PropertyChanged for CanFinish.
 * Two flags stop feedback loops: bIgnoreCtrlChange makes handlers ignore values the code sets
 * itself, and bIgnoreRefresh blocks the detail reload while weather is written. Start-time edits
 * convert between the activity's local time and UTC and may replace its time-zone offset, and two
 * nested label providers draw the item list and the popup of existing activities.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI.Comparer;
using DravoVanSoftware.SportTracks.UI.Content;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.UI.Forms.Import
{
    using Application = global::DravoVanSoftware.SportTracks.Application;
    partial class Page_ReviewItemDetails : UserControl, IWizardPage, INotifyPropertyChanged
    {
        #region Private Members

        /// <summary>
        /// Theme last passed to ThemeChanged. It is kept so that the popups and the equipment group
        /// dialog, which are created later inside the handlers, get the same look as the page.
        /// </summary>
        private ITheme theme;
        /// <summary>
        /// Owning wizard. It holds the imported activities, the user's selection among them, and
        /// the per-activity ImportActions and ActivityEquipment dictionaries that this page reads
        /// and writes.
        /// </summary>
        private ImportDataWizard wizard;
        /// <summary>
        /// Set while the code assigns Checked or other control values itself. The CheckedChanged
        /// handlers return at once while it is true, so refreshed values are not written back into
        /// the import action.
        /// </summary>
        private bool bIgnoreCtrlChange;
        /// <summary>
        /// Set while a weather value is being written to the activity. RefreshSelectedItemDetails
        /// returns at once while it is true, so the detail controls are not reloaded in the middle
        /// of that edit.
        /// </summary>
        private bool bIgnoreRefresh;
        
        #endregion

        public Page_ReviewItemDetails(ImportDataWizard wizard)
        {
            // The same wizard instance is later handed to the list's label provider, so the page
            // and the list read one shared set of import actions.
            this.wizard = wizard;

            InitializeComponent();

            // All eight warning icons use the same image. Whether each one is shown is decided
            // later by RefreshWarningIcons.
            warnPower.Image = CommonResources.Images.Yeild16;
            warnCadence.Image = CommonResources.Images.Yeild16;
            warnHRM.Image = CommonResources.Images.Yeild16;
            warnDistance.Image = CommonResources.Images.Yeild16;
            warnElevation.Image = CommonResources.Images.Yeild16;
            warnGPS.Image = CommonResources.Images.Yeild16;
            warnRunningDynamics.Image = CommonResources.Images.Yeild16;
            warnTemperature.Image = CommonResources.Images.Yeild16;

            // Equipment comes from the application's logbook. When there is no logbook, the
            // selector gets no items and the group-selection handler is never attached.
            if (Logbook != null)
            {
                selectorEquipment.AvailableItems = Logbook.Equipment;
                selectorEquipment.DistanceUnits = Application.Instance.SystemPreferences.DistanceUnits;
                selectorEquipment.SelectByGroupClicked += new EventHandler(OnEquipmentSelectorSelectByGroupClicked);
            }

            // Let both action panels fill the detail area.
            panelActionCreateNewActivity.Dock = DockStyle.Fill;
            // Both panels fill the same area. RefreshSelectedItemDetails makes only one of them
            // visible, chosen by the selected item's action option.
            panelActionUpdateExistingActivity.Dock = DockStyle.Fill;

            // Set up the imported items list
            treeItems.Columns.Add(new TreeList.Column("ItemDescription", CommonResources.Text.LabelItem, 160, StringAlignment.Near));
            // The column ids "ItemDescription" and "ImportAction" must match
            // ImportItemsLabelProvider.ColumnId. The provider picks each cell's text and icon by
            // comparing column.Id with those constants.
            treeItems.Columns.Add(new TreeList.Column("ImportAction", Properties.Resources.Common_Label_ImportAction, 440, StringAlignment.Near));
            // The provider returns two lines for the description column. The row height set next
            // is twice the font height plus 4, so a 13-pixel font gives 30-pixel rows.
            treeItems.LabelProvider = new ImportItemsLabelProvider(wizard);

            // Make the rows a little higher to fit the two lines of text
            treeItems.DefaultRowHeight = this.Font.Height * 2 + 4;

            // Set the label texts
            labelImportAction.Text = Properties.Resources.UI_Forms_Import_Page_ReviewItemDetails_labelImportAction_Text;
            // The radio captions are taken from ActionOptionText, the same helper that names each
            // option.
            radioCreateNew.Text = ImportDataWizard.ImportItemAction.ActionOptionText(ImportDataWizard.ImportItemAction.Option.CreateNew);
            radioUpdateExisting.Text = ImportDataWizard.ImportItemAction.ActionOptionText(ImportDataWizard.ImportItemAction.Option.UpdateExisting);
            btnSelectDate.CenterImage = CommonResources.Images.Calendar16;
            // Labels built from the shared text resources get a trailing colon added here. The
            // page-specific resource strings below are assigned unchanged.
            labelDate.Text = CommonResources.Text.LabelDate + ":";
            labelCategory.Text = CommonResources.Text.LabelCategory + ":";
            labelWeather.Text = CommonResources.Text.LabelWeather + ":";
            labelEquipment.Text = CommonResources.Text.LabelEquipment + ":";
            labelLocation.Text = CommonResources.Text.LabelLocation + ":";
            labelName.Text = CommonResources.Text.LabelName + ":";
            labelNotes.Text = CommonResources.Text.LabelNotes + ":";
            labelActivityToUpdate.Text = Properties.Resources.UI_Forms_Import_Page_ReviewItemDetails_labelActivityToUpdate_Text;
            labelInformationToUpdate.Text = Properties.Resources.UI_Forms_Import_Page_ReviewItemDetails_labelInformationToUpdate_Text;
            // Checkbox captions must be set before the warning icons are placed at the end of the
            // constructor, because PlaceControlAfterCheckbox measures the caption text as it is at
            // that moment.
            chkUpdateGPS.Text = Properties.Resources.Data_Activity_Track_GPS;
            chkUpdateElevation.Text = Properties.Resources.Data_Activity_Track_Elevation;
            chkUpdateDistance.Text = Properties.Resources.Data_Activity_Track_Distance;
            chkUpdateHRM.Text = Properties.Resources.Data_Activity_Track_HeartRate;
            chkUpdateCadence.Text = Properties.Resources.Data_Activity_Track_Cadence;
            chkUpdatePower.Text = Properties.Resources.Data_Activity_Track_Power;
            chkUpdateRunningDynamics.Text = Properties.Resources.Label_RunningDynamics;
            chkUpdateTemperature.Text = CommonResources.Text.LabelTemperature;
            // These calls replace the tooltip text set in InitializeComponent with the resource
            // string, so all eight warnings show the same overwrite message.
            toolTip.SetToolTip(warnGPS, Properties.Resources.UI_Forms_Import_Page_ReviewItemDetails_WarnOverwrite_Tooltip);
            toolTip.SetToolTip(warnElevation, Properties.Resources.UI_Forms_Import_Page_ReviewItemDetails_WarnOverwrite_Tooltip);
            toolTip.SetToolTip(warnDistance, Properties.Resources.UI_Forms_Import_Page_ReviewItemDetails_WarnOverwrite_Tooltip);
            toolTip.SetToolTip(warnHRM, Properties.Resources.UI_Forms_Import_Page_ReviewItemDetails_WarnOverwrite_Tooltip);
            toolTip.SetToolTip(warnCadence, Properties.Resources.UI_Forms_Import_Page_ReviewItemDetails_WarnOverwrite_Tooltip);
            toolTip.SetToolTip(warnPower, Properties.Resources.UI_Forms_Import_Page_ReviewItemDetails_WarnOverwrite_Tooltip);
            toolTip.SetToolTip(warnRunningDynamics, Properties.Resources.UI_Forms_Import_Page_ReviewItemDetails_WarnOverwrite_Tooltip);
            toolTip.SetToolTip(warnTemperature, Properties.Resources.UI_Forms_Import_Page_ReviewItemDetails_WarnOverwrite_Tooltip);
            labelAdjustTrackStartTimes.Text = Properties.Resources.UI_Forms_Import_Page_ReviewItemDetails_labelAdjustTrackStartTimes_Text;
            radioAdjustStartTimesYes.Text = CommonResources.Text.LabelYes;
            radioAdjustStartTimesNo.Text = CommonResources.Text.LabelNo;

            // Add event handlers
            treeItems.SelectedItemsChanged += new EventHandler(treeItems_SelectedChanged);
            // The two action radios index wizard.ImportActions with the selected activity without
            // checking for an entry. They rely on RefreshSelectedItemDetails having added one when
            // that activity was selected.
            radioCreateNew.CheckedChanged += new EventHandler(radioCreateNew_CheckedChanged);
            radioUpdateExisting.CheckedChanged += new EventHandler(radioUpdateExisting_CheckedChanged);
            // Most text fields commit their value on Validated, when focus leaves them. Location
            // is the exception: it uses TextChanged, so it commits on every keystroke.
            txtDateDate.Validated += new EventHandler(txtDateDate_Validated);
            btnSelectDate.Click += new EventHandler(btnSelectDate_Click);
            txtDateTime.Validated += new EventHandler(txtDateTime_Validated);
            txtCategory.ButtonClick += new EventHandler(txtCategory_ButtonClick);
            txtWeatherTemperature.Validated += new EventHandler(txtWeatherTemperature_Validated);
            btnWeatherConditions.Click += new EventHandler(btnWeatherConditions_Click);
            txtWeatherConditions.Validated += new EventHandler(txtWeatherConditions_Validated);
            selectorEquipment.SelectedChanged += new EventHandler(selectorEquipment_SelectedChanged);
            txtLocation.TextChanged += new EventHandler(txtLocation_TextChanged);
            txtLocation.ButtonClick += new EventHandler(txtLocation_ButtonClick);
            txtName.Validated += new EventHandler(txtName_Validated);
            txtName.ButtonClick += new EventHandler(txtName_ButtonClick);
            txtNotes.Validated += new EventHandler(txtNotes_Validated);
            txtActivityToUpdate.ButtonClick += new EventHandler(txtActivityToUpdate_ButtonClick);
            // Each data checkbox writes one Update flag on the selected item's action and then
            // recomputes the overwrite warnings.
            chkUpdateGPS.CheckedChanged += new EventHandler(chkUpdateGPS_CheckedChanged);
            chkUpdateElevation.CheckedChanged += new EventHandler(chkUpdateElevation_CheckedChanged);
            chkUpdateDistance.CheckedChanged += new EventHandler(chkUpdateDistance_CheckedChanged);
            chkUpdateHRM.CheckedChanged += new EventHandler(chkUpdateHRM_CheckedChanged);
            chkUpdateCadence.CheckedChanged += new EventHandler(chkUpdateCadence_CheckedChanged);
            chkUpdatePower.CheckedChanged += new EventHandler(chkUpdatePower_CheckedChanged);
            chkUpdateRunningDynamics.CheckedChanged += new EventHandler(chkUpdateRunningDynamics_CheckedChanged);
            chkUpdateTemperature.CheckedChanged += new EventHandler(chkUpdateTemperature_CheckedChanged);
            radioAdjustStartTimesYes.CheckedChanged += new EventHandler(radioAdjustStartTimesYes_CheckedChanged);
            radioAdjustStartTimesNo.CheckedChanged += new EventHandler(radioAdjustStartTimesNo_CheckedChanged);

            // The Graphics object is only needed to measure caption text. The using block disposes
            // it once the icons are placed.
            using (Graphics g = this.CreateGraphics())
            {
                // Place the warning icons to the right of their associated checkboxes, so they will follow
                // if a translated UI changes the text length.
                PlaceControlAfterCheckbox(g, warnGPS, chkUpdateGPS);
                PlaceControlAfterCheckbox(g, warnElevation, chkUpdateElevation);
                PlaceControlAfterCheckbox(g, warnDistance, chkUpdateDistance);
                PlaceControlAfterCheckbox(g, warnHRM, chkUpdateHRM);
                PlaceControlAfterCheckbox(g, warnCadence, chkUpdateCadence);
                PlaceControlAfterCheckbox(g, warnPower, chkUpdatePower);
                PlaceControlAfterCheckbox(g, warnRunningDynamics, chkUpdateRunningDynamics);
                PlaceControlAfterCheckbox(g, warnTemperature, chkUpdateTemperature);
            }
        }

        #region IWizardPage Members

        public bool CanFinish
        {
            // Finish is allowed only while the wizard reports all import actions as valid.
            // Handlers raise PropertyChanged("CanFinish") after edits so the host can ask again.
            get { return wizard.AreImportActionsValid; }
        }

        public bool CanNext
        {
            // This page never offers Next; from here the user can only go back or finish.
            get { return false; }
        }

        public bool CanPrev
        {
            get { return true; }
        }

        public Control CreatePageControl()
        {
            return this;
        }

        public bool HidePage()
        {
            // Leaving the page is never blocked. Every edit has already been written to the
            // activities and actions as it was made.
            return true;
        }

        public string PageName
        {
            get { return Title; }
        }

        public void ShowPage(string bookmark)
        {
            // The item list is rebuilt each time the page is shown, so changes to the wizard's
            // selection on earlier pages are picked up. The bookmark argument is not used.
            RefreshItemsList();
        }

        public IPageStatus Status
        {
            get { return null; }
        }

        public void ThemeChanged(ITheme visualTheme)
        {
            // The theme is stored first so that popups opened later can use it, and then passed to
            // each control.
            theme = visualTheme;

            treeItems.ThemeChanged(visualTheme);
            bannerItem.ThemeChanged(visualTheme);

            labelImportAction.ForeColor = visualTheme.ControlText;
            radioCreateNew.ForeColor = visualTheme.ControlText;
            radioUpdateExisting.ForeColor = visualTheme.ControlText;
            labelDate.ForeColor = visualTheme.ControlText;
            txtDateDate.ThemeChanged(visualTheme);
            txtDateTime.ThemeChanged(visualTheme);
            labelCategory.ForeColor = visualTheme.ControlText;
            txtCategory.ThemeChanged(visualTheme);
            labelWeather.ForeColor = visualTheme.ControlText;
            txtWeatherTemperature.ThemeChanged(visualTheme);
            txtWeatherConditions.ThemeChanged(visualTheme);
            labelEquipment.ForeColor = visualTheme.ControlText;
            selectorEquipment.ThemeChanged(visualTheme);
            labelLocation.ForeColor = visualTheme.ControlText;
            txtLocation.ThemeChanged(visualTheme);
            labelName.ForeColor = visualTheme.ControlText;
            txtName.ThemeChanged(visualTheme);
            labelNotes.ForeColor = visualTheme.ControlText;
            txtNotes.ThemeChanged(visualTheme);
            labelActivityToUpdate.ForeColor = visualTheme.ControlText;
            txtActivityToUpdate.ThemeChanged(visualTheme);
            labelInformationToUpdate.ForeColor = visualTheme.ControlText;
            chkUpdateGPS.ForeColor = visualTheme.ControlText;
            chkUpdateElevation.ForeColor = visualTheme.ControlText;
            chkUpdateDistance.ForeColor = visualTheme.ControlText;
            chkUpdateHRM.ForeColor = visualTheme.ControlText;
            chkUpdateCadence.ForeColor = visualTheme.ControlText;
            chkUpdatePower.ForeColor = visualTheme.ControlText;
            chkUpdateRunningDynamics.ForeColor = visualTheme.ControlText;
            chkUpdateTemperature.ForeColor = visualTheme.ControlText;
            labelAdjustTrackStartTimes.ForeColor = visualTheme.ControlText;
            radioAdjustStartTimesYes.ForeColor = visualTheme.ControlText;
            radioAdjustStartTimesNo.ForeColor = visualTheme.ControlText;
        }

        public string Title
        {
            get { return Properties.Resources.UI_Forms_Import_Page_ReviewItemDetails_Title; }
        }

        public void UICultureChanged(CultureInfo culture)
        {
            // Only the equipment selector is told of the new culture. Label texts set in the
            // constructor are not assigned again here.
            selectorEquipment.UICultureChanged(culture);
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised through OnPropertyChanged. In this class the only property name ever passed is
        /// "CanFinish".
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Event Handlers

        private void treeItems_SelectedChanged(object sender, EventArgs e)
        {
            // Any change of the tree selection reloads all the detail controls for the newly
            // selected item.
            RefreshSelectedItemDetails();
        }

        private void OnEquipmentSelectorSelectByGroupClicked(object sender, System.EventArgs e)
        {
            IActivity activity = SelectedActivity; ;

            // The dialog needs exactly one selected activity. With no selection or several rows
            // selected, nothing is shown.
            if (activity == null)
                return;


            EquipmentSelectorGroupSelectionForm dialog = new EquipmentSelectorGroupSelectionForm();
            dialog.ThemeChanged(theme);
            dialog.Logbook = Logbook;
            dialog.DistanceUnits = selectorEquipment.DistanceUnits;

            // The dialog is modal. On OK with at least one item, SetEquipment makes the activity's
            // stored list equal to the dialog's choice, so a group pick replaces the current
            // equipment instead of adding to it.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                IList<IEquipmentItem> selectedItem = dialog.SelectedEquipmentItems;
                if (selectedItem.Count > 0)
                    selectorEquipment.Selected = SetEquipment(activity, selectedItem);
            }
        }

        private void radioCreateNew_CheckedChanged(object sender, EventArgs e)
        {
            // Ignored while a refresh sets the radio itself; otherwise the stored option would be
            // rewritten every time the details reload.
            if (bIgnoreCtrlChange) return;

            // There is no null check here. The radios are disabled in RefreshSelectedItemDetails
            // whenever no single activity is selected.
            wizard.ImportActions[SelectedActivity].ActionOption = ImportDataWizard.ImportItemAction.Option.CreateNew;

            // Reloading the details swaps the visible panel. Refreshing the row updates its action
            // text and icon, and CanFinish is announced because the change can affect whether all
            // actions are valid.
            RefreshSelectedItemDetails();
            treeItems.RefreshElements(new object[] { SelectedActivity });
            OnPropertyChanged("CanFinish");
        }

        private void radioUpdateExisting_CheckedChanged(object sender, EventArgs e)
        {
            if (bIgnoreCtrlChange) return;

            // Same steps as for create-new, with UpdateExisting stored instead. Until a target is
            // chosen, the row's icon is Error16.
            wizard.ImportActions[SelectedActivity].ActionOption = ImportDataWizard.ImportItemAction.Option.UpdateExisting;

            RefreshSelectedItemDetails();
            treeItems.RefreshElements(new object[] { SelectedActivity });
            OnPropertyChanged("CanFinish");
        }

        private void txtDateDate_Validated(object sender, EventArgs e)
        {
            IActivity activity = SelectedActivity;
            if (activity == null)
                return;

            // Save the current start time, and decide if it needs update
            DateTime newTime, originalTime = activity.StartTime;
            // newTime starts as the old date, but the parse below overwrites it. If the parse
            // throws, the catch leaves the activity unchanged and the text is reset to the stored
            // date, which throws away the bad input.
            newTime = originalTime.Date;

            try
            {
                DateTime localTime = Data.Activity.LocalTime(activity, activity.StartTime);
                newTime = DateTime.Parse(txtDateDate.Text.Trim());
                // Only a change of calendar day is applied, and the local time of day is kept. For
                // example, a local start of 07:15:30 moved to another day is still 07:15:30 on
                // that day.
                if (newTime != localTime.Date)
                {
                    localTime = new DateTime(newTime.Year, newTime.Month, newTime.Day,
                        localTime.Hour, localTime.Minute, localTime.Second);
                    DateTime ut = Data.Activity.UniversalTime(activity, localTime);
                    // ut.ToLocalTime() minus ut gives the system time zone's offset at the new
                    // instant, for example +1 h in winter against +2 h in summer. When it differs
                    // from the activity's stored offset, the activity takes the new offset, and
                    // UTC is computed again so the local clock time stays as entered.
                    TimeSpan offset = ut.ToLocalTime() - ut;
                    if (offset.TotalHours != activity.TimeZoneUtcOffset.TotalHours)
                        activity.TimeZoneUtcOffset = offset;
                    newTime = Data.Activity.UniversalTime(activity, localTime);

                    // Update start time
                    activity.StartTime = newTime;
                }
            }
            catch (Exception) { }

            // Update UI for current date.
            txtDateDate.Text = Data.Activity.LocalTime(activity, activity.StartTime).ToShortDateString();
            // The list row and the banner both show the start date, so both are refreshed.
            treeItems.RefreshElements(new object[] { SelectedActivity });
            RefreshBannerText(SelectedActivity);
            OnPropertyChanged("CanFinish");
        }

        private void btnSelectDate_Click(object sender, EventArgs e)
        {
            IActivity activity = SelectedActivity;
            if (activity == null)
                return;

            // Ensure content is up to date.
            txtDateDate_Validated(null, null);

            // Calling the validation first saves any typed date, so the calendar opens on that
            // date and not on the older stored one.
            DateTime date = Data.Activity.LocalTime(activity, activity.StartTime);

            // Open datepicker
            ControlUtils.OpenCalendarPopup(theme,
                Application.Instance.SystemPreferences.StartOfWeek,
                txtDateDate, date, false,
                delegate(DateTime selectedDate) { popupDate_ItemSelected(selectedDate); });
        }

        private void popupDate_ItemSelected(DateTime selectedDate)
        {
            IActivity activity = SelectedActivity;
            if (activity == null)
                return;

            DateTime newTime;
            DateTime localTime = Data.Activity.LocalTime(activity, activity.StartTime);
            newTime = selectedDate;
            // Same conversion as in txtDateDate_Validated, but it always runs: there is no compare
            // against the current day and no parse that could fail.
            localTime = new DateTime(newTime.Year, newTime.Month, newTime.Day,
                localTime.Hour, localTime.Minute, localTime.Second);
            DateTime ut = Data.Activity.UniversalTime(activity, localTime);
            TimeSpan offset = ut.ToLocalTime() - ut;
            if (offset.TotalHours != activity.TimeZoneUtcOffset.TotalHours)
                activity.TimeZoneUtcOffset = offset;
            newTime = Data.Activity.UniversalTime(activity, localTime);

            // Update start time
            activity.StartTime = newTime;

            // Update UI for current date.
            txtDateDate.Text = Data.Activity.LocalTime(activity, activity.StartTime).ToShortDateString();
            treeItems.RefreshElements(new object[] { SelectedActivity });
            RefreshBannerText(SelectedActivity);
            OnPropertyChanged("CanFinish");
        }

        private void txtDateTime_Validated(object sender, EventArgs e)
        {
            IActivity activity = SelectedActivity;
            if (activity == null)
                return;

            // Save the current start time, and decide if it needs update
            DateTime localTime = Data.Activity.LocalTime(activity, activity.StartTime);

            string timeText = txtDateTime.Text.Trim();
            // An empty field means "no start time". HasStartTime is cleared, but StartTime itself
            // is kept and still carries the date.
            if (timeText.Length == 0)
            {
                // No start time. Clear the time of day.
                if (activity.HasStartTime)
                    activity.HasStartTime = false;
                txtDateTime.Text = "";
            }
            else
            {
                // t starts as the current time of day, so if parsing throws, the comparison below
                // is never reached and the activity stays as it was.
                TimeSpan t = localTime.TimeOfDay;
                try
                {
                    // Recognize start time of day.
                    t = TextUtils.ParseTimeOfDayText(timeText);

                    // Keep the original seconds.
                    t = t.Add(TimeSpan.FromSeconds(localTime.Second));

                    // For example, a stored local time of 07:15:42 with 7:30 typed gives t =
                    // 07:30:42 once the seconds are kept, which differs, so the start is rebuilt.
                    // An unchanged time is also written when the activity had no start time yet.
                    if (t != localTime.TimeOfDay || !activity.HasStartTime)
                    {
                        localTime = new DateTime(localTime.Year, localTime.Month, localTime.Day, t.Hours, t.Minutes, t.Seconds);
                        DateTime ut = Data.Activity.UniversalTime(activity, localTime);
                        TimeSpan offset = ut.ToLocalTime() - ut;
                        if (offset.TotalHours != activity.TimeZoneUtcOffset.TotalHours)
                            activity.TimeZoneUtcOffset = offset;
                        activity.StartTime = Data.Activity.UniversalTime(activity, localTime);
                    }
                    // HasStartTime is set only after a successful parse and write, so a failed
                    // parse leaves an activity without a start time still without one.
                    if (!activity.HasStartTime)
                        activity.HasStartTime = true;
                }
                catch (Exception) { }

                // Update the string text
                if (activity.HasStartTime)
                    txtDateTime.Text = Data.Activity.LocalTime(activity, activity.StartTime).ToShortTimeString();
                else
                    txtDateTime.Text = "";
            }
            
            // Refreshing the row and the banner shows the new time, or its removal, in both
            // places.
            treeItems.RefreshElements(new object[] { SelectedActivity });
            RefreshBannerText(SelectedActivity);
            OnPropertyChanged("CanFinish");
        }

        private void txtCategory_ButtonClick(object sender, EventArgs e)
        {
            if (Logbook == null)
                return;

            IActivity activity = SelectedActivity;
            if (activity == null)
                return;

            // The popup is anchored to the text box's bounds converted to screen coordinates.
            Rectangle rect = txtCategory.Parent.RectangleToScreen(txtCategory.Bounds);
            TreeListPopup popup = new TreeListPopup();
            popup.RightToLeft = txtCategory.RightToLeft;
            popup.Height = 200;
            popup.ThemeChanged(theme);
            popup.Tree.Columns.Add(new TreeList.Column("Name"));
            // The rows are the logbook's activity categories, shown with plus/minus expanders at a
            // fixed 200-pixel height.
            popup.Tree.RowData = Logbook.ActivityCategories;
            popup.Tree.ContentProvider = new ActivityCategoryContentProvider();
            popup.Tree.ShowPlusMinus = true;
            popup.FitContent = false;

            // Preselects the activity's current category.
            popup.Tree.Selected = new object[] { activity.Category };

            popup.ItemSelected += popupCategory_ItemSelected;
            popup.Popup(rect);
        }

        private void popupCategory_ItemSelected(object sender, TreeListPopup.ItemSelectedEventArgs e)
        {
            IActivity activity = SelectedActivity;
            // Only a category element is applied; any other kind of selected item is ignored.
            if (e.Item is IActivityCategory)
            {
                IActivityCategory category = (IActivityCategory)e.Item;
                activity.Category = category;
                txtCategory.Text = Data.ActivityCategory.CategoryPath(activity.Category);

                // Reset equipment used.
                if (!wizard.ActivityEquipment.ContainsKey(activity))
                    wizard.ActivityEquipment.Add(activity, new List<IEquipmentItem>());
                // The equipment list is reset in place. The dictionary keeps the same list
                // instance, which is cleared, refilled with the in-use equipment prefilled for the
                // new category, and then shown in the selector.
                IList<IEquipmentItem> used = wizard.ActivityEquipment[activity];
                used.Clear();
                AddEquipmentUsed(used, Logbook.Equipment, category);
                selectorEquipment.Selected = used;
            }
        }

        #region Weather

        private void btnWeatherConditions_Click(object sender, EventArgs e)
        {
            IActivity activity = SelectedActivity;
            if (activity == null)
                return;

            // The activity's current condition decides which popup row is preselected and how far
            // the popup is shifted.
            WeatherConditions.Type condition = activity.Weather.Conditions;

            // We only let the user select a subset of the weather conditions types, 
            // combining similar types. Map these to the closest type to present as 
            // the preselected item.
            switch (condition)
            {
                // ModerateRain and HeavyRain both preselect Rain. A type not listed in this switch
                // keeps its value, and if it is not among the choices below, nothing is
                // preselected.
                case WeatherConditions.Type.LightClouds:
                    condition = WeatherConditions.Type.Clouds;
                    break;
                case WeatherConditions.Type.ModerateRain:
                case WeatherConditions.Type.HeavyRain:
                    condition = WeatherConditions.Type.Rain;
                    break;
                case WeatherConditions.Type.Lightning:
                    condition = WeatherConditions.Type.Thunderstorm;
                    break;
            }

            TreeListPopup popup = new TreeListPopup();
            popup.RightToLeft = btnWeatherConditions.RightToLeft;
            popup.ThemeChanged(theme);
            popup.Tree.Columns.Add(new TreeList.Column(null, "", 4, StringAlignment.Center));
            popup.Tree.LabelProvider = new WeatherConditionsLabelProvider();

            LabeledItem<WeatherConditions.Type> preselectedItem = null;
			IList<LabeledItem<WeatherConditions.Type>> choices = new List<LabeledItem<WeatherConditions.Type>>();
            // The order of this list fixes the popup rows and also the 1-based row number that is
            // used below to line the popup up with the button.
            choices.Add(new LabeledItem<WeatherConditions.Type>(WeatherConditions.Type.Unspecified, ""));
			choices.Add(new LabeledItem<WeatherConditions.Type>(WeatherConditions.Type.Clear, ""));
			choices.Add(new LabeledItem<WeatherConditions.Type>(WeatherConditions.Type.Clouds, ""));
			choices.Add(new LabeledItem<WeatherConditions.Type>(WeatherConditions.Type.Rain, ""));
			choices.Add(new LabeledItem<WeatherConditions.Type>(WeatherConditions.Type.Snow, ""));
			choices.Add(new LabeledItem<WeatherConditions.Type>(WeatherConditions.Type.Fog, ""));
            choices.Add(new LabeledItem<WeatherConditions.Type>(WeatherConditions.Type.Thunderstorm, ""));
            choices.Add(new LabeledItem<WeatherConditions.Type>(WeatherConditions.Type.Windy, ""));
            choices.Add(new LabeledItem<WeatherConditions.Type>(WeatherConditions.Type.Hail, ""));
            // We only allow manual editing of a subset of weather conditions types.
            int i = 0, row = -1;
            // i is incremented before the compare, so row is 1-based: Unspecified gives 1, Clear
            // 2, Rain 4. row stays -1 when the condition is not found.
            foreach (LabeledItem<WeatherConditions.Type> item in choices)
            {
                i++;
                if (condition == item.Item)
                {
                    preselectedItem = item;
                    row = i;
                    break;
                }
            }

            popup.Tree.RowData = choices;
            if (preselectedItem != null)
                popup.Tree.Selected = new object[] { preselectedItem };

            popup.ItemSelected += popupWeatherConditions_ItemSelected;

            // The anchor rectangle is moved 6 pixels left and made 11 pixels wider before the
            // popup opens.
            Rectangle rect = btnWeatherConditions.Parent.RectangleToScreen(btnWeatherConditions.Bounds);
            rect.X -= 6;
            rect.Width += 11;

            if (row != -1)
            {
                // Calculate where the item's location will be when open, shift location up so the
                // current item aligns with the button.
                int rowHeight = 2 + row * popup.Tree.RowDataRenderer.RowHeight(0);
                // With 18-pixel rows and Rain preselected (row 4), rowHeight is 2 + 4 × 18 = 74,
                // so the popup is raised 74 pixels. The estimated height is the fitted tree
                // height, capped at the popup height and at least 40, and the shift applies only
                // if the raised popup still ends above the working area's bottom.
                int height = Math.Max(Math.Min(popup.Height, popup.Tree.CalcFitHeight(popup.Height)), 40);
                Rectangle workingArea = Screen.GetWorkingArea(popup);
                Point location = new System.Drawing.Point(rect.Left, rect.Bottom - rowHeight);
                if (location.Y + height < workingArea.Bottom)
                    rect.Y -= rowHeight;
            }

            popup.Popup(rect);
        }

        private void popupWeatherConditions_ItemSelected(object sender, TreeListPopup.ItemSelectedEventArgs e)
        {
            IActivity activity = SelectedActivity;
            // The cast holds because RowData is the list of weather choices built in
            // btnWeatherConditions_Click.
            LabeledItem<WeatherConditions.Type> selected = (LabeledItem<WeatherConditions.Type>)e.Item;
            try
            {
                // bIgnoreRefresh is reset in finally even if the setter throws. After that, only
                // the button image is refreshed, not the whole detail area.
                bIgnoreRefresh = true;
                activity.Weather.Conditions = selected.Item;
            }
            finally
            {
                bIgnoreRefresh = false;
            }
            RefreshWeatherConditions(activity);
        }

        private void txtWeatherTemperature_Validated(object sender, EventArgs e)
        {
            IActivity activity = SelectedActivity;
            if (activity == null)
                return;

            // temperature starts as the stored Celsius value. The parse turns text in the user's
            // units into Celsius, and the activity is written only when the value differs.
            float temperature = activity.Weather.TemperatureCelsius;
            try
            {
                bIgnoreRefresh = true;
                temperature = Temperature.ParseTemperatureCelsiusText(txtWeatherTemperature.Text, TemperatureUnits);
                if (temperature != activity.Weather.TemperatureCelsius)
                    activity.Weather.TemperatureCelsius = temperature;
            }
            catch (Exception)
            {
            }
            finally
            {
                bIgnoreRefresh = false;
            }
            // The field is redrawn from the stored value. This tidies the formatting and puts back
            // the old value when the text failed to parse.
            RefreshWeatherTemperature(activity);
        }

        private void txtWeatherConditions_Validated(object sender, EventArgs e)
        {
            IActivity activity = SelectedActivity;
            if (activity == null)
                return;

            // The free-text conditions are written only when the text differs from the stored
            // text.
            if (txtWeatherConditions.Text != activity.Weather.ConditionsText)
                activity.Weather.ConditionsText = txtWeatherConditions.Text;
        }

        #endregion

        private void selectorEquipment_SelectedChanged(object sender, EventArgs e)
        {
            IActivity activity = SelectedActivity;
            if (activity == null)
                return;

            // The selector's choice is merged into the wizard's per-activity list, and that stored
            // list is then handed back to the selector.
            selectorEquipment.Selected = SetEquipment(activity, selectorEquipment.Selected);
        }

        /// <summary>
        /// Makes the wizard's stored list for the activity hold exactly the items in selected,
        /// editing that list in place and returning it. For example, stored [A, B] and selected [B,
        /// C]: A is queued for removal, B is taken out of selected, C is appended, then A is
        /// removed, giving [B, C]. The caller's selected list loses the items that were already
        /// stored.
        /// </summary>
        private IList<IEquipmentItem> SetEquipment(IActivity activity, IList<IEquipmentItem> selected)
        {
            // Make the selected items equal the item list.
            IList<IEquipmentItem> removed = new List<IEquipmentItem>();
            if (!wizard.ActivityEquipment.ContainsKey(activity))
                wizard.ActivityEquipment.Add(activity, new List<IEquipmentItem>());
            IList<IEquipmentItem> used = wizard.ActivityEquipment[activity];
            // A List cannot change while a foreach runs over it. So removals are collected first
            // and applied only after the additions.
            foreach (IEquipmentItem item in used)
            {
                if (selected.Contains(item))
                    selected.Remove(item);
                else
                    removed.Add(item);
            }
            foreach (IEquipmentItem item in selected)
                used.Add(item);
            foreach (IEquipmentItem item in removed)
                used.Remove(item);
            return used;
        }

        private void txtLocation_TextChanged(object sender, EventArgs e)
        {
            IActivity activity = SelectedActivity;
            if (activity == null)
                return;

            string location = txtLocation.Text;
            // Runs on every keystroke. The activity is written only when the text actually
            // differs.
            if (location != activity.Location)
                activity.Location = location;
        }

        private void txtLocation_ButtonClick(object sender, EventArgs e)
        {
            if (Logbook == null)
                return;

            IActivity activity = SelectedActivity;
            if (activity == null)
                return;

            Rectangle rect = txtLocation.Parent.RectangleToScreen(txtLocation.Bounds);
            IList<string> locationNames = new List<string>();
            // Every logbook activity adds its location, duplicates included. BuildHierarchyNodes
            // turns them into a tree using ':' as the level separator.
            foreach (IActivity a in Logbook.Activities)
                locationNames.Add(a.Location);
            string location = activity.Location;
            IList<TreeList.TreeListNode> nodes = TreeListUtils.BuildHierarchyNodes(locationNames, ':');
            TreeListPopup popup = new TreeListPopup();
            popup.RightToLeft = txtLocation.RightToLeft;
            popup.Height = 200;
            popup.ThemeChanged(theme);
            popup.Tree.Columns.Add(new TreeList.Column());
            popup.Tree.RowData = nodes;
            popup.Tree.ShowPlusMinus = true;
            popup.FitContent = false;

            // The current location is looked up with the same separator. When no node matches,
            // nothing is preselected.
            TreeList.TreeListNode selectedNode = TreeListUtils.FindHierarchyNode(nodes, location, ':');

            if (selectedNode != null)
                popup.Tree.Selected = new object[] { selectedNode };

            popup.ItemSelected += new TreeListPopup.ItemSelectedEventHandler(popupLocation_ItemSelected);
            popup.Popup(rect);
        }

        private void popupLocation_ItemSelected(object sender, TreeListPopup.ItemSelectedEventArgs e)
        {
            IActivity activity = SelectedActivity;
            if (activity == null)
                return;

            if (e.Item is TreeList.TreeListNode)
            {
                // The chosen node's path is turned back into text with ": " between levels, and
                // the field shows the stored result.
                activity.Location = TreeListUtils.HierarchyString((TreeList.TreeListNode)e.Item, ": ");
                txtLocation.Text = activity.Location;
            }
        }

        private void txtName_Validated(object sender, EventArgs e)
        {
            IActivity activity = SelectedActivity;
            if (activity == null)
                return;

            // The name is written only when the text differs from the stored name.
            if (txtName.Text != activity.Name)
                activity.Name = txtName.Text;
        }

        private void txtName_ButtonClick(object sender, EventArgs e)
        {
            IActivity activity = SelectedActivity;
            if (activity == null)
                return;

            // Sorted list of existing names.
            SortedList<string, string> namesList = new SortedList<string, string>();
            // Candidate names come from the activities returned for the category found by
            // MyCategories_ID.
            IActivityCategory myCategories = Data.ActivityCategory.FindCategoryById(Logbook.ActivityCategories, Data.ActivityCategory.MyCategories_ID);
            IList<IActivity> activities = Data.ActivityCategory.ActivitiesForCategory(Logbook.Activities, myCategories, true);
            string checkValue = activity.Name.ToLower();
            string preselectedName = null;
            foreach (IActivity a in activities)
            {
                string storedName = a.Name.Trim();
                if (storedName.Length > 0)
                {
                    // Names are merged case-insensitively through the lower-cased key, keeping the
                    // first spelling seen; "Easy Run" followed by "easy run" lists once, as "Easy
                    // Run". The SortedList orders the names by that key.
                    string sortKey = storedName.ToLower();
                    if (!namesList.ContainsKey(sortKey))
                        namesList.Add(sortKey, storedName);
                    else 
                        storedName = namesList[sortKey];
                    // A name whose key equals the current name in lower case is preselected, using
                    // the stored spelling.
                    if (sortKey == checkValue)
                        preselectedName = storedName;
                }
            }

            ControlUtils.OpenListPopup<string>(theme, namesList.Values, txtName, preselectedName,
                                        delegate(string selectedName) {
                                                   // The callback writes the chosen name to the
                                                   // activity and then shows it in the text box.
                                                   activity.Name = selectedName;
                                                   txtName.Text = activity.Name; });
        }

        private void txtNotes_Validated(object sender, EventArgs e)
        {
            IActivity activity = SelectedActivity;
            if (activity == null)
                return;

            if (txtNotes.Text != activity.Notes)
                activity.Notes = txtNotes.Text;
        }

        private void txtActivityToUpdate_ButtonClick(object sender, EventArgs e)
        {
            if (Logbook == null)
                return;

            IActivity activity = SelectedActivity;
            if (activity == null)
                return;

            // The logbook's activities are copied into a new list before sorting, so the logbook's
            // own collection keeps its order.
            List<IActivity> activities = new List<IActivity>();
            activities.AddRange(Logbook.Activities);
            activities.Sort(ActivityComparer.Default());
            // With no existing activities there is nothing to pick, and no popup opens.
            if (activities.Count == 0)
                return;

            Rectangle rect = txtActivityToUpdate.Parent.RectangleToScreen(txtActivityToUpdate.Bounds);
            TreeListPopup popup = new TreeListPopup();
            popup.RightToLeft = txtActivityToUpdate.RightToLeft;
            popup.Height = 200;
            popup.ThemeChanged(theme);
            // The column ids "Date" and "Category" must match ActivityPopupLabelProvider.ColumnId.
            popup.Tree.Columns.Add(new TreeList.Column("Date", CommonResources.Text.LabelDate, 160, StringAlignment.Near));
            popup.Tree.Columns.Add(new TreeList.Column("Category", CommonResources.Text.LabelCategory, 260, StringAlignment.Near));
            popup.Tree.NumHeaderRows = TreeList.HeaderRows.First;
            popup.Tree.LabelProvider = new ActivityPopupLabelProvider(wizard);
            popup.Tree.RowData = activities;

            // Preselect update item
            if (wizard.ImportActions[activity].ToUpdate != null && activities.Contains(wizard.ImportActions[activity].ToUpdate))
            {
                // The current target is selected only if it is still among the logbook's
                // activities.
                popup.Tree.Selected = new object[] { wizard.ImportActions[activity].ToUpdate };
            }
            else
            {
                // Find closest activity by date and select it
                popup.Tree.EnsureVisible(activities[activities.Count - 1]);
                // Otherwise the activity nearest by absolute start-time difference in seconds is
                // found. An import starting at 10:00 with candidates at 08:00 and 10:30 picks
                // 10:30 (1800 s against 7200 s); on a tie the earlier one in sorted order wins,
                // since only a strictly smaller difference replaces it. The match is scrolled into
                // view, not selected.
                double smallestDifference = double.PositiveInfinity;
                IActivity closestActivity = activities[0];
                foreach (IActivity a in activities)
                {
                    double diff = Math.Abs((activity.StartTime - a.StartTime).TotalSeconds);
                    if (diff < smallestDifference)
                    {
                        smallestDifference = diff;
                        closestActivity = a;
                    }
                }
                popup.Tree.EnsureVisible(closestActivity);
            }

            popup.ItemSelected += new TreeListPopup.ItemSelectedEventHandler(popupActivityToUpdate_ItemSelected);
            popup.Popup(rect);
        }

        private void popupActivityToUpdate_ItemSelected(object sender, TreeListPopup.ItemSelectedEventArgs e)
        {
            IActivity activity = SelectedActivity;
            if (activity == null)
                return;

            if (e.Item is IActivity)
            {
                // SetToUpdate receives both the imported activity and the chosen target.
                ImportDataWizard.ImportItemAction action = wizard.ImportActions[activity];
                action.SetToUpdate(activity, (IActivity)e.Item);

                try
                {
                    // The refresh sets radios and checkboxes, so their handlers are suppressed.
                    // Checkboxes are refreshed before the warning icons because
                    // RefreshWarningIcons reads their Checked state.
                    bIgnoreCtrlChange = true;
                    RefreshToUpdateText(action.ToUpdate);
                    RefreshAdjustStartTimes(activity);
                    RefreshToUpdateCheckboxes(action);
                    RefreshWarningIcons(action.ToUpdate);
                }
                finally
                {
                    bIgnoreCtrlChange = false;
                }

                // The row is refreshed so its action text and icon match the new target.
                treeItems.RefreshElements(new object[] { activity });
                OnPropertyChanged("CanFinish");
            }
        }

        private void chkUpdateGPS_CheckedChanged(object sender, EventArgs e)
        {
            // Skipped while a refresh sets the box. Otherwise the flag is written, the row is
            // refreshed (its warning icon may change), and the warnings are checked against the
            // target; for example, ticking GPS when the target already has a GPS route shows
            // warnGPS.
            if (bIgnoreCtrlChange) return;
            IActivity activity = SelectedActivity;
            if (activity == null) return;

            wizard.ImportActions[activity].UpdateGPS = chkUpdateGPS.Checked;
            treeItems.RefreshElements(new object[] { activity });
            RefreshWarningIcons(wizard.ImportActions[activity].ToUpdate);
        }

        private void chkUpdateElevation_CheckedChanged(object sender, EventArgs e)
        {
            if (bIgnoreCtrlChange) return;
            IActivity activity = SelectedActivity;
            if (activity == null) return;

            wizard.ImportActions[activity].UpdateElevation = chkUpdateElevation.Checked;
            treeItems.RefreshElements(new object[] { activity });
            RefreshWarningIcons(wizard.ImportActions[activity].ToUpdate);
        }

        private void chkUpdateDistance_CheckedChanged(object sender, EventArgs e)
        {
            if (bIgnoreCtrlChange) return;
            IActivity activity = SelectedActivity;
            if (activity == null) return;

            wizard.ImportActions[activity].UpdateDistance = chkUpdateDistance.Checked;
            treeItems.RefreshElements(new object[] { activity });
            RefreshWarningIcons(wizard.ImportActions[activity].ToUpdate);
        }

        private void chkUpdateHRM_CheckedChanged(object sender, EventArgs e)
        {
            if (bIgnoreCtrlChange) return;
            IActivity activity = SelectedActivity;
            if (activity == null) return;

            wizard.ImportActions[activity].UpdateHRM = chkUpdateHRM.Checked;
            treeItems.RefreshElements(new object[] { activity });
            RefreshWarningIcons(wizard.ImportActions[activity].ToUpdate);
        }

        private void chkUpdateCadence_CheckedChanged(object sender, EventArgs e)
        {
            if (bIgnoreCtrlChange) return;
            IActivity activity = SelectedActivity;
            if (activity == null) return;

            wizard.ImportActions[activity].UpdateCadence = chkUpdateCadence.Checked;
            treeItems.RefreshElements(new object[] { activity });
            RefreshWarningIcons(wizard.ImportActions[activity].ToUpdate);
        }

        private void chkUpdatePower_CheckedChanged(object sender, EventArgs e)
        {
            if (bIgnoreCtrlChange) return;
            IActivity activity = SelectedActivity;
            if (activity == null) return;

            wizard.ImportActions[activity].UpdatePower = chkUpdatePower.Checked;
            treeItems.RefreshElements(new object[] { activity });
            RefreshWarningIcons(wizard.ImportActions[activity].ToUpdate);
        }

        private void chkUpdateRunningDynamics_CheckedChanged(object sender, EventArgs e)
        {
            if (bIgnoreCtrlChange) return;
            IActivity activity = SelectedActivity;
            if (activity == null) return;

            wizard.ImportActions[activity].UpdateRunningDynamics = chkUpdateRunningDynamics.Checked;
            treeItems.RefreshElements(new object[] { activity });
            RefreshWarningIcons(wizard.ImportActions[activity].ToUpdate);
        }

        private void chkUpdateTemperature_CheckedChanged(object sender, EventArgs e)
        {
            if (bIgnoreCtrlChange) return;
            IActivity activity = SelectedActivity;
            if (activity == null) return;

            wizard.ImportActions[activity].UpdateTemperature = chkUpdateTemperature.Checked;
            treeItems.RefreshElements(new object[] { activity });
            RefreshWarningIcons(wizard.ImportActions[activity].ToUpdate);
        }

        private void radioAdjustStartTimesYes_CheckedChanged(object sender, EventArgs e)
        {
            if (bIgnoreCtrlChange) return;
            IActivity activity = SelectedActivity;
            if (activity == null) return;

            // The Yes and No handlers only set the action flag. They neither refresh the row nor
            // raise PropertyChanged.
            wizard.ImportActions[activity].AdjustTrackStartTimes = true;
        }

        private void radioAdjustStartTimesNo_CheckedChanged(object sender, EventArgs e)
        {
            if (bIgnoreCtrlChange) return;
            IActivity activity = SelectedActivity;
            if (activity == null) return;

            wizard.ImportActions[activity].AdjustTrackStartTimes = false;
        }

        #endregion

        #region Private helper methods

        private ILogbook Logbook
        {
            // Null when there is no application instance. Several callers return early, and the
            // constructor skips the equipment setup, in that case.
            get { return Application.Instance == null ? null : Application.Instance.Logbook; }
        }

        private IActivity SelectedActivity
        {
            get
            {
                // The activity is returned only when exactly one row is selected and that row is
                // an activity. In every other case handlers get null, and most of them then do
                // nothing.
                if (treeItems.Selected.Count == 1 && treeItems.Selected[0] is IActivity)
                {
                    return (IActivity)treeItems.Selected[0];
                }
                else
                {
                    return null;
                }
            }
        }

        private Temperature.Units TemperatureUnits
        {
            // Used to read and write weather temperatures. Without an application instance it
            // falls back to Celsius.
            get { return Application.Instance == null ? Temperature.Units.Celcius : Application.Instance.SystemPreferences.TemperatureUnits; }
        }

        // Places controls like warning icons after (to the right of) their checkboxes. This way the
        // position will be correct even when UIs are changed with a larger or smaller text-length.
        private void PlaceControlAfterCheckbox(Graphics graphics, PictureBox warning, CheckBox checkbox)
        {
            // For example, a checkbox at Left 151 whose caption measures 60 pixels puts the icon
            // at 151 + 60 + 20 = 231. The measured width is truncated to an int before the add.
            warning.Left = checkbox.Left + (int)graphics.MeasureString(checkbox.Text, checkbox.Font).Width + 20;
        }

        private void RefreshItemsList()
        {
            try
            {
                // Row and selection changes are batched between BeginUpdate and EndUpdate, and
                // EndUpdate runs in finally even if a step throws.
                treeItems.BeginUpdate();
                System.Collections.IList selectedItems = new System.Collections.ArrayList();
                // Rows keep the order of wizard.ImportedActivities, keeping only those that appear
                // in wizard.SelectedItems.
                foreach (IActivity a in wizard.ImportedActivities)
                {
                    if (wizard.SelectedItems.Contains(a))
                        selectedItems.Add(a);
                }

                treeItems.RowData = selectedItems;
                // The first row is selected so its details show at once. An empty list clears the
                // selection instead.
                if (selectedItems.Count > 0)
                    treeItems.Selected = new object[] { selectedItems[0] };
                else
                    treeItems.Selected = null;
            }
            finally
            {
                treeItems.EndUpdate();
            }
        }

        private void RefreshSelectedItemDetails()
        {
            // Skipped while a weather value is being written; see bIgnoreRefresh.
            if (bIgnoreRefresh)
                return;

            IActivity activity = SelectedActivity;
            try
            {
                // Every control assignment below runs with the change handlers suppressed, and
                // finally clears the flag even if a step throws.
                bIgnoreCtrlChange = true;

                if (activity != null)
                {
                    RefreshBannerText(activity);

                    // The first visit to an activity creates a default create-new action. Other
                    // handlers index ImportActions directly and depend on this entry.
                    if (!wizard.ImportActions.ContainsKey(activity))
                        wizard.ImportActions.Add(activity, ImportDataWizard.ImportItemAction.CreateNewActivity());
                    ImportDataWizard.ImportItemAction action = wizard.ImportActions[activity];
                    if (action.ActionOption == ImportDataWizard.ImportItemAction.Option.CreateNew)
                        radioCreateNew.Checked = true;
                    else
                        radioUpdateExisting.Checked = true;

                    // If no activities we can't update anything
                    radioCreateNew.Enabled = true;
                    // Update existing is hidden when the logbook has no activities, because no
                    // target could be picked.
                    radioUpdateExisting.Visible = Logbook != null && Logbook.Activities.Count > 0;
                    radioUpdateExisting.Enabled = true;

                    // Handle showing the panels
                    if (action.ActionOption == ImportDataWizard.ImportItemAction.Option.CreateNew)
                    {
                        panelActionUpdateExistingActivity.Visible = false;
                        panelActionCreateNewActivity.Visible = true;
                    }
                    else
                    {
                        panelActionCreateNewActivity.Visible = false;
                        panelActionUpdateExistingActivity.Visible = true;
                    }

                    DateTime localTime = Data.Activity.LocalTime(activity, activity.StartTime);
                    txtDateDate.Text = localTime.ToShortDateString();
                    // Without a start time only the date is shown, and the time field is left
                    // blank.
                    if (activity.HasStartTime)
                        txtDateTime.Text = localTime.ToShortTimeString();
                    else
                        txtDateTime.Text = "";
                    txtCategory.Text = Data.ActivityCategory.CategoryPath(activity.Category);
                    RefreshWeatherTemperature(activity);
                    RefreshWeatherConditions(activity);
                    txtWeatherConditions.Text = activity.Weather.ConditionsText;

                    // Without a stored equipment list, an empty one is shown. No wizard entry is
                    // added until the user changes the equipment.
                    if (wizard.ActivityEquipment.ContainsKey(activity))
                        selectorEquipment.Selected = wizard.ActivityEquipment[activity];
                    else
                        selectorEquipment.Selected = new List<IEquipmentItem>();

                    txtLocation.Text = activity.Location;
                    txtName.Text = activity.Name;
                    txtNotes.Text = activity.Notes;

                    // Checkboxes come before warnings because warnings read checkbox state. The
                    // adjust-start-times radios follow, and they keep their own nested guard.
                    RefreshToUpdateText(action.ToUpdate);
                    RefreshToUpdateCheckboxes(action);
                    RefreshWarningIcons(action.ToUpdate);
                    RefreshAdjustStartTimes(activity);

                    // Each checkbox is enabled only when the imported activity has that data as a
                    // non-null, non-empty track. Power counts watts or left-power percent, and
                    // running dynamics counts vertical oscillation or ground contact time.
                    chkUpdateGPS.Enabled = activity.GPSRoute != null && activity.GPSRoute.Count > 0;
                    chkUpdateElevation.Enabled = activity.ElevationMetersTrack != null && activity.ElevationMetersTrack.Count > 0;
                    chkUpdateDistance.Enabled = activity.DistanceMetersTrack != null && activity.DistanceMetersTrack.Count > 0;
                    chkUpdateHRM.Enabled = activity.HeartRatePerMinuteTrack != null && activity.HeartRatePerMinuteTrack.Count > 0;
                    chkUpdateCadence.Enabled = activity.CadencePerMinuteTrack != null && activity.CadencePerMinuteTrack.Count > 0;
                    chkUpdatePower.Enabled = (activity.PowerWattsTrack != null && activity.PowerWattsTrack.Count > 0)
                                             || (activity.LeftPowerPercentTrack != null && activity.LeftPowerPercentTrack.Count > 0);
                    chkUpdateRunningDynamics.Enabled = (activity.VerticalOscillationMillimetersTrack != null && activity.VerticalOscillationMillimetersTrack.Count > 0)
                                           || (activity.GroundContactTimeMillisecondsTrack != null && activity.GroundContactTimeMillisecondsTrack.Count > 0);
                    chkUpdateTemperature.Enabled = activity.TemperatureCelsiusTrack != null && activity.TemperatureCelsiusTrack.Count > 0;
                }
                else
                {
                    // No single activity selected.
                    bannerItem.Text = "";
                    // With no single activity selected, the banner is cleared and both radios
                    // disabled. The other fields keep their last values.
                    radioCreateNew.Enabled = false;
                    radioUpdateExisting.Enabled = false;
                }
            }
            finally
            {
                bIgnoreCtrlChange = false;
            }
        }

        private void RefreshBannerText(IActivity activity)
        {
            DateTime localTime = Data.Activity.LocalTime(activity, activity.StartTime);
            // The text is the weekday abbreviation, the short date, and " - " plus the time when
            // there is one. RefreshToUpdateText and both label providers build the same format.
            string bannerText = localTime.ToString("ddd") + " " + localTime.ToShortDateString();
            if (activity.HasStartTime)
                bannerText += " - " + localTime.ToShortTimeString();
            bannerItem.Text = bannerText;
        }

        private void RefreshWeatherTemperature(IActivity activity)
        {
            if (activity == null)
            {
                txtWeatherTemperature.Text = "";
                return;
            }
            // NaN marks an unknown temperature, which leaves the field empty.
            if (!float.IsNaN(activity.Weather.TemperatureCelsius))
            {
                // For example, 21.37 °C shown in Fahrenheit converts to 70.466 and rounds to 70.5
                // before it is formatted with its unit.
                double temperature = Math.Round(Temperature.Convert(activity.Weather.TemperatureCelsius, Temperature.Units.Celcius, TemperatureUnits), 1);
                txtWeatherTemperature.Text = Temperature.ToString(temperature, TemperatureUnits, "u");
            }
            else
            {
                txtWeatherTemperature.Text = "";
            }
        }

        private void RefreshWeatherConditions(IActivity activity)
        {
            if (activity == null || activity.Weather.Conditions == WeatherConditions.Type.Unspecified)
            {
                // Unspecified
                btnWeatherConditions.CenterImage = Properties.Resources.Image_16_Weather_Unspecified;
            }
            else
            {
                try
                {
                    // The resource name is built from the enum name, so Rain looks up
                    // "Image_16_Weather_Rain". If the lookup or the cast throws, the unspecified
                    // image is used.
                    btnWeatherConditions.CenterImage = (Bitmap)Properties.Resources.ResourceManager.GetObject("Image_16_Weather_" + activity.Weather.Conditions.ToString());
                }
                catch
                {
                    btnWeatherConditions.CenterImage = Properties.Resources.Image_16_Weather_Unspecified;
                }
            }
        }

        private void AddEquipmentUsed(IList<IEquipmentItem> equipment, IEnumerable<IEquipmentItem> equipmentItems, IActivityCategory category)
        {
            foreach (IEquipmentItem item in equipmentItems)
            {
                // Items not in use are skipped together with all their sub-parts. A used item
                // prefilled for the category is added once, and then its sub-parts are searched
                // the same way.
                if (item.InUse)
                {
                    // Select the item if it is prefilled for the category.
                    if (item.PrefillCategories.Contains(category) && !equipment.Contains(item))
                        equipment.Add(item);
                    if (item.SubParts.Count > 0)
                        AddEquipmentUsed(equipment, item.SubParts, category);
                }
            }
        }

        private void RefreshToUpdateText(IActivity activity)
        {
            if (activity != null)
            {
                DateTime localTime = Data.Activity.LocalTime(activity, activity.StartTime);
                string text = localTime.ToString("ddd") + " " + localTime.ToShortDateString();
                if (activity.HasStartTime)
                    text += " - " + localTime.ToShortTimeString();
                txtActivityToUpdate.Text = text;
            }
            else
            {
                // With no target chosen yet, the field shows a prompt to select one.
                txtActivityToUpdate.Text = Properties.Resources.UI_Forms_Import_Page_ReviewItemDetails_SelectActivity_Text;
            }
        }

        private void RefreshToUpdateCheckboxes(ImportDataWizard.ImportItemAction action)
        {
            chkUpdateGPS.Checked = action.UpdateGPS;
            chkUpdateElevation.Checked = action.UpdateElevation;
            chkUpdateDistance.Checked = action.UpdateDistance;
            chkUpdateHRM.Checked = action.UpdateHRM;
            chkUpdateCadence.Checked = action.UpdateCadence;
            chkUpdatePower.Checked = action.UpdatePower;
            chkUpdateRunningDynamics.Checked = action.UpdateRunningDynamics;
            chkUpdateTemperature.Checked = action.UpdateTemperature;
        }

        /// <summary>
        /// Warnings test the target activity, not the imported one. An icon shows when its box is
        /// checked and the target already holds that data, which the import would replace; with no
        /// target, every icon is hidden.
        /// </summary>
        private void RefreshWarningIcons(IActivity activity)
        {
            warnGPS.Visible = (activity != null && chkUpdateGPS.Checked && activity.GPSRoute != null && activity.GPSRoute.Count > 0);
            warnElevation.Visible = (activity != null && chkUpdateElevation.Checked && activity.ElevationMetersTrack != null && activity.ElevationMetersTrack.Count > 0);
            warnDistance.Visible = (activity != null && chkUpdateDistance.Checked && activity.DistanceMetersTrack != null && activity.DistanceMetersTrack.Count > 0);
            warnHRM.Visible = (activity != null && chkUpdateHRM.Checked && activity.HeartRatePerMinuteTrack != null && activity.HeartRatePerMinuteTrack.Count > 0);
            warnCadence.Visible = (activity != null && chkUpdateCadence.Checked && activity.CadencePerMinuteTrack != null && activity.CadencePerMinuteTrack.Count > 0);
            warnPower.Visible = (activity != null && chkUpdatePower.Checked && ((activity.PowerWattsTrack != null && activity.PowerWattsTrack.Count > 0)
                                                                            || (activity.LeftPowerPercentTrack != null && activity.LeftPowerPercentTrack.Count > 0)));
            warnRunningDynamics.Visible = (activity != null && chkUpdateRunningDynamics.Checked && ((activity.VerticalOscillationMillimetersTrack != null && activity.VerticalOscillationMillimetersTrack.Count > 0)
                                                                               || (activity.GroundContactTimeMillisecondsTrack != null && activity.GroundContactTimeMillisecondsTrack.Count > 0)));
            warnTemperature.Visible = (activity != null && chkUpdateTemperature.Checked && (activity.TemperatureCelsiusTrack != null && activity.TemperatureCelsiusTrack.Count > 0));
        }

        private void RefreshAdjustStartTimes(IActivity activity)
        {
            // The previous flag value is saved and put back instead of being cleared. When this
            // runs inside another guarded refresh, that outer suppression is still in force after
            // it returns.
            bool bExistingIgnore = bIgnoreCtrlChange;
            try
            {
                bIgnoreCtrlChange = true;
                ImportDataWizard.ImportItemAction action = wizard.ImportActions[activity];
                bool hasValidTrackStartTimes = false;
                if (action.ToUpdate != null)
                {
                    // An uncached ActivityInfo for the target is built just to learn whether it
                    // holds any track data.
                    ActivityInfo activityInfoCache = Application.CreateNonCachedActivityInfo(action.ToUpdate);
                    hasValidTrackStartTimes = activityInfoCache.HasAnyTrackData;
                }
                // Yes is shown only when the action asks for adjustment and the target has track
                // data. A target with no tracks shows No with both radios disabled, while the
                // stored AdjustTrackStartTimes value stays as it was, because the No handler is
                // suppressed.
                if (action.AdjustTrackStartTimes && hasValidTrackStartTimes != false)
                {
                    this.radioAdjustStartTimesYes.Checked = true;
                }
                else
                {
                    this.radioAdjustStartTimesNo.Checked = true;
                }
                this.radioAdjustStartTimesYes.Enabled = hasValidTrackStartTimes;
                this.radioAdjustStartTimesNo.Enabled = hasValidTrackStartTimes;
            }
            finally
            {
                bIgnoreCtrlChange = bExistingIgnore;
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // There is no event to raise when nothing has subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Classes

        /// <summary>
        /// Label Provider class for the items that were imported.
        /// </summary>
        class ImportItemsLabelProvider : TreeList.ILabelProvider
        {
            /// <summary>
            /// Ids matching the column ids given to treeItems in the page constructor.
            /// </summary>
            public class ColumnId
            {
                public const string ItemDescription = "ItemDescription";
                public const string ImportAction = "ImportAction";
            }

            private ImportDataWizard wizard;

            public ImportItemsLabelProvider(ImportDataWizard wizard)
            {
                this.wizard = wizard;
            }

            #region ILabelProvider Members

            public Image GetImage(object element, TreeList.Column column)
            {
                // Icons appear only for update actions: Error16 when no target is chosen, Yeild16
                // when the update would replace data already in the target. Create-new rows, and
                // rows with no action yet, show none.
                if (column.Id == ColumnId.ImportAction && wizard.ImportActions.ContainsKey(element))
                {
                    ImportDataWizard.ImportItemAction action = wizard.ImportActions[element];
                    if (action.ActionOption == ImportDataWizard.ImportItemAction.Option.UpdateExisting)
                    {
                        if (action.ToUpdate == null)
                            return CommonResources.Images.Error16;
                        if (HasAnyWarnings(action))
                            return CommonResources.Images.Yeild16;
                    }
                }
                return null;
            }

            public string GetText(object element, TreeList.Column column)
            {
                if (element is IActivity)
                {
                    IActivity activity = (IActivity)element;
                    ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                    if (column.Id == ColumnId.ItemDescription)
                    {
                        DateTime localTime = Data.Activity.LocalTime(activity, activity.StartTime);
                        string description = localTime.ToString("ddd") + " " + localTime.ToShortDateString();
                        if (activity.HasStartTime)
                            description += " - " + localTime.ToShortTimeString();
                        // The description has two lines to fit the doubled row height. The second
                        // line gives the distance in the activity category's units, then "  /  "
                        // and the total time.
                        description += Environment.NewLine;
                        Length.Units distanceUnits = activity.Category.DistanceUnits;
                        description += Length.ToString(Length.Convert(info.DistanceMeters, Length.Units.Meter, distanceUnits), distanceUnits, "u");
                        description += "  /  ";
                        description += Time.ToString(info.Time);
                        return description;
                    }
                    if (column.Id == ColumnId.ImportAction)
                    {
                        // A row with no action yet gets empty text in this column.
                        if (wizard.ImportActions.ContainsKey(element))
                            return wizard.ImportActions[element].Description;
                    }
                }
                return "";
            }

            private bool HasAnyWarnings(ImportDataWizard.ImportItemAction action)
            {
                // Runs the same tests as RefreshWarningIcons but reads the action's stored flags
                // instead of checkbox state, so it works for any row, not only the selected one.
                if (action.ActionOption != ImportDataWizard.ImportItemAction.Option.UpdateExisting)
                    return false;
                if (action.ToUpdate == null)
                    return false;

                if (action.UpdateGPS && action.ToUpdate.GPSRoute != null && action.ToUpdate.GPSRoute.Count > 0)
                    return true;
                if (action.UpdateElevation && action.ToUpdate.ElevationMetersTrack != null && action.ToUpdate.ElevationMetersTrack.Count > 0)
                    return true;
                if (action.UpdateDistance && action.ToUpdate.DistanceMetersTrack != null && action.ToUpdate.DistanceMetersTrack.Count > 0)
                    return true;
                if (action.UpdateHRM && action.ToUpdate.HeartRatePerMinuteTrack != null && action.ToUpdate.HeartRatePerMinuteTrack.Count > 0)
                    return true;
                if (action.UpdateCadence && action.ToUpdate.CadencePerMinuteTrack != null && action.ToUpdate.CadencePerMinuteTrack.Count > 0)
                    return true;
                if (action.UpdatePower && ((action.ToUpdate.PowerWattsTrack != null && action.ToUpdate.PowerWattsTrack.Count > 0)
                                        || (action.ToUpdate.LeftPowerPercentTrack != null && action.ToUpdate.LeftPowerPercentTrack.Count > 0)))
                    return true;
                if (action.UpdateRunningDynamics && ((action.ToUpdate.VerticalOscillationMillimetersTrack != null && action.ToUpdate.VerticalOscillationMillimetersTrack.Count > 0)
                                           || (action.ToUpdate.GroundContactTimeMillisecondsTrack != null && action.ToUpdate.GroundContactTimeMillisecondsTrack.Count > 0)))
                    return true;
                if (action.UpdateTemperature && (action.ToUpdate.TemperatureCelsiusTrack != null && action.ToUpdate.TemperatureCelsiusTrack.Count > 0))
                    return true;
                return false;
            }
            #endregion
        }

        /// <summary>
        /// Label provider for the popup of existing activities opened by
        /// txtActivityToUpdate_ButtonClick. It gives date text and the full category path, and no
        /// images.
        /// </summary>
        class ActivityPopupLabelProvider : TreeList.ILabelProvider
        {
            public class ColumnId
            {
                public const string Date = "Date";
                public const string Category = "Category";
            }

            private ImportDataWizard wizard;

            public ActivityPopupLabelProvider(ImportDataWizard wizard)
            {
                this.wizard = wizard;
            }

            #region ILabelProvider Members

            public Image GetImage(object element, TreeList.Column column)
            {
                return null;
            }

            public string GetText(object element, TreeList.Column column)
            {
                if (element is IActivity)
                {
                    IActivity activity = (IActivity)element;
                    ActivityInfoCache.Instance.GetInfo(activity);
                    if (column.Id == ColumnId.Date)
                    {
                        DateTime localTime = Data.Activity.LocalTime(activity, activity.StartTime);
                        string text = localTime.ToString("ddd") + " " + localTime.ToShortDateString();
                        if (activity.HasStartTime)
                            text += " - " + localTime.ToShortTimeString();
                        return text;
                    }
                    if (column.Id == ColumnId.Category)
                    {
                        // The category column shows the full category path of each existing
                        // activity.
                        return Data.ActivityCategory.FullCategoryPath(activity.Category);
                    }
                }
                return "";
            }

            #endregion
        }

        #endregion
    }
}
