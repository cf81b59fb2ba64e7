/*
 * Shows the editable header of the selected activity (location, date, time, category and the
 * entered-versus-computed data toggle) above a page area that switches between built-in detail
 * pages and any pages supplied by ActivityDetailPageManager. The constructor builds the page list,
 * hides each built-in page control and hands the list to the banner, which owns page switching
 * inside panelPages. Setting Activity pushes the activity to every page and fills the header.
 * Edits in the header controls write straight back to the activity, and popups for location,
 * category, date and data source reuse the stored theme. The six chart pages report maximize
 * clicks here, and the panel collapses or restores the header half of the split container to
 * match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Globalization;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.SportTracks;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.UI.Content;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.UI.Views.Activities
{
    /// <summary>
    /// Handles rendering of the activities view summary pages
    /// </summary>
    public partial class ActivityDetailPagesPanel : UserControl
    {
        /// <summary>
        /// Information for the RouteSelectionChanged event
        /// </summary>
        public class RouteSelectionChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Kept as given by the caller; the event args hold a reference to the list, so
            /// handlers see whatever the list contains when they read it.
            /// </summary>
            readonly IList<ValueRange<float>> actualDistances;
            readonly bool bZoomToSelection;
            /// <summary>
            /// Built only by RouteSelectedDistanceChanged in this class, once per raised
            /// RouteSelectionChanged event.
            /// </summary>
            public RouteSelectionChangedEventArgs(IList<ValueRange<float>> actualDistances, bool bZoomToSelection)
            {
                this.actualDistances = actualDistances;
                this.bZoomToSelection = bZoomToSelection;
            }

            /// <summary>
            /// List of selected actual distance ranges.
            /// </summary>
            public IList<ValueRange<float>> ActualDistances
            {
                get { return actualDistances; }
            }

            /// <summary>
            /// If true, then also zoom to that distance range
            /// </summary>
            public bool ZoomToSelection
            {
                get { return bZoomToSelection; }
            }
        }

        /// <summary>
        /// Event handler for RouteSelectionChanged event
        /// </summary>
        public delegate void RouteSelectionChangedHandler(object sender, RouteSelectionChangedEventArgs e);

        /// <summary>
        /// Handler called when the selected route selection has changed
        /// </summary>
        public RouteSelectionChangedHandler RouteSelectionChanged;

        //Reference all data Pages
        readonly IList<IActivityDetailPage> pages = new List<IActivityDetailPage>();

        /// <summary>
        /// One instance of each built-in page lives for the life of the panel; the comparisons
        /// against bannerPage.CurrentPage below rely on these exact references.
        /// </summary>
        readonly ActivityPage_Summary pageSummary = new ActivityPage_Summary();
        readonly ActivityPage_Splits pageSplits = new ActivityPage_Splits();
        readonly ActivityPage_Speed pageSpeed = new ActivityPage_Speed();
        readonly ActivityPage_Elevation pageElevation = new ActivityPage_Elevation();
        readonly ActivityPage_Workout pageWorkout = new ActivityPage_Workout();
        readonly ActivityPage_Cadence pageCadence = new ActivityPage_Cadence();
        readonly ActivityPage_Power pagePower = new ActivityPage_Power();

        /// <summary>
        /// Holds null until ThemeChanged runs; the location, category, date and data-source popups
        /// are all given this value.
        /// </summary>
        private ITheme theme;

        /// <summary>
        /// Null means no activity is selected: the header is cleared and disabled, and every edit
        /// handler returns early.
        /// </summary>
        private IActivity activity = null;
        
        /// <summary>
        /// The order here matters: the controls must exist before events are wired, pages must be
        /// in the list before the banner receives it, and external pages are appended last so
        /// pages[0] stays pageSummary.
        /// </summary>
        public ActivityDetailPagesPanel()
        {
            InitializeComponent();

            // The calendar image is assigned here rather than in the designer file, which leaves
            // btnSelectDate.CenterImage unset.
            btnSelectDate.CenterImage = CommonResources.Images.Calendar16;

            // Setup banner
            bannerPage.PageContentPanel = panelPages;
            // Location and category are edited through both typing and a dropdown button, while
            // date and time are committed on Validated, that is, only after focus leaves the box.
            txtLocation.TextChanged += new EventHandler(txtLocation_TextChanged);
            txtLocation.ButtonClick += new EventHandler(txtLocation_ButtonClick);
            txtDateDate.Validated += new EventHandler(txtDateDate_Validated);
            btnSelectDate.Click += new EventHandler(btnSelectDate_Click);
            txtDateTime.Validated += new EventHandler(txtDateTime_Validated);
            btnUseEntered.Click += new EventHandler(btnUseEntered_Click);
            txtCategory.ButtonClick += new EventHandler(txtCategory_ButtonClick);

            //Setup Page selections
            pageSplits.OwnerPanel = this;
            // pageSummary is not given an OwnerPanel and has no maximize handler; only the six
            // chart pages below take part in the chart view-state switching.
            pageSpeed.OwnerPanel = this;
            pageElevation.OwnerPanel = this;
            pageWorkout.OwnerPanel = this;
            pageCadence.OwnerPanel = this;
            pagePower.OwnerPanel = this;

            //Setup event handlers for edit pages
            pageSplits.MaximizeChartViewButtonClick += new EventHandler(pageSplits_MaximizeChartViewButtonClick);
            // Each chart page gets its own handler because each handler reads and sets the
            // ChartViewState of that specific page.
            pageSpeed.MaximizeChartViewButtonClick += new EventHandler(pageSpeed_MaximizeChartViewButtonClick);
            pageElevation.MaximizeChartViewButtonClick += new EventHandler(pageElevation_MaximizeChartViewButtonClick);
            pageWorkout.MaximizeChartViewButtonClick += new EventHandler(pageWorkout_MaximizeChartViewButtonClick);
            pageCadence.MaximizeChartViewButtonClick += new EventHandler(pageCadence_MaximizeChartViewButtonClick);
            pagePower.MaximizeChartViewButtonClick += new EventHandler(pagePower_MaximizeChartViewButtonClick);

            // The built-in pages go in first, in the order the banner will list them; AddedItem
            // depends on pageSummary being at index 0.
            pages.Add(pageSummary);
            pages.Add(pageSplits);
            pages.Add(pageSpeed);
            pages.Add(pageElevation);
            pages.Add(pageWorkout);
            pages.Add(pageCadence);
            pages.Add(pagePower);

            //Create controls for pages
            IList<IDialogPage> controls = new List<IDialogPage>();
            // The banner takes IDialogPage entries, so each detail page is added twice: to pages
            // for notifications and to controls for display.
            foreach (IActivityDetailPage page in pages)
            {
                controls.Add(page);
                // Built-in page controls are created up front and hidden; the external pages below
                // are not passed through CreatePageControl here.
                page.CreatePageControl().Visible = false;
            }

            // A separator is inserted only when at least one external page exists, so with none
            // the banner shows just the seven built-in pages.
            IList<IActivityDetailPage> externalPages = ActivityDetailPageManager.Instance.ActivityDetailPages;
            if (externalPages.Count > 0)
            {
                // The separator goes only into the banner list, not into pages, so it never
                // receives Activity or RefreshPage calls.
                controls.Add(new PageSelectorBanner.PageSelectorSeparator());
                foreach (IActivityDetailPage page in externalPages)
                {
                    pages.Add(page);
                    controls.Add(page);
                }
            }

            // From here on the banner decides which page is current; ViewState,
            // OnRouteSelectedChanged and ResetPanelLocations all ask it through CurrentPage.
            bannerPage.Pages = controls;
        }

        /// <summary>
        /// Sets the selected activity
        /// </summary>
        public IActivity Activity
        {
            // Write-only property: callers cannot read the activity back through it.
            set
            {
                // The comparison is by reference. A new activity is pushed to every page (built-in
                // and external) and then the header is rebuilt; assigning the same activity again
                // instead runs a full RefreshPage, which refreshes the header and every page.
                if (activity != value)
                {
                    activity = value;

                    // Notify all pages about the new activity
                    foreach (IActivityDetailPage page in pages)
                        page.Activity = value;

                    //Filled in all values so update            
                    RefreshSelectedActivityDetails();
                } else {
                    // This branch also runs when both old and new values are null.
                    RefreshPage();
                }
            }
        }

        /// <summary>
        /// Returns the current viewing state
        /// </summary>
        public ViewPanel.PanelState ViewState
        {
            // Reports the layout state of whichever chart page is showing; the summary page and
            // any external page fall through to Panel3LowerRight.
            get
            {
                // The if-chain below matches the current page by reference against each chart page
                // in turn; at most one can match.
                if (pageSplits == bannerPage.CurrentPage)
                    return pageSplits.ChartViewState;
                else if (pageSpeed == bannerPage.CurrentPage)
                    return pageSpeed.ChartViewState;
                else if (pageElevation == bannerPage.CurrentPage)
                    return pageElevation.ChartViewState;
                else if (pageWorkout == bannerPage.CurrentPage)
                    return pageWorkout.ChartViewState;
                else if (pageCadence == bannerPage.CurrentPage)
                    return pageCadence.ChartViewState;
                else if (pagePower == bannerPage.CurrentPage)
                    return pagePower.ChartViewState;
                else
                    return (ViewPanel.PanelState.Panel3LowerRight);
            }
        }

        /// <summary>
        /// Notifies the page that its viewing state maximize button was selected
        /// </summary>
        public event EventHandler MaximizeViewButtonClick;

        /// <summary>
        /// Sets the theme for the pages
        /// </summary>
        /// <param name="visualTheme"></param>
        public void ThemeChanged(ITheme visualTheme)
        {
            // Stored so that popups and menus created later use the same theme.
            theme = visualTheme;

            // Labels only take the control text colour, while the custom text boxes and the banner
            // apply the whole theme themselves.
            bannerPage.ThemeChanged(visualTheme);

            labelLocation.ForeColor = visualTheme.ControlText;
            txtLocation.ThemeChanged(visualTheme);
            labelDate.ForeColor = visualTheme.ControlText;
            txtDateDate.ThemeChanged(visualTheme);
            txtDateTime.ThemeChanged(visualTheme);
            labelData.ForeColor = visualTheme.ControlText;
            labelCategory.ForeColor = visualTheme.ControlText;
            txtCategory.ThemeChanged(visualTheme);
        }

        /// <summary>
        /// Relabels the header from the shared resources after a UI language change and moves
        /// labelData to fit its new text width.
        /// </summary>
        public void UICultureChanged(CultureInfo culture)
        {
            bannerPage.UICultureChanged(culture);
            labelLocation.Text = CommonResources.Text.LabelLocation + ":";
            labelDate.Text = CommonResources.Text.LabelDate + ":";
            labelData.Text = CommonResources.Text.LabelData + ":";
            labelCategory.Text = CommonResources.Text.LabelCategory + ":";
            // labelData is AutoSize, so its Width already reflects the new text; placing it 5
            // pixels left of the button keeps its right edge fixed. Example: button Left 363 and a
            // label width of 33 give Left = 363 - 33 - 5 = 325.
            labelData.Left = btnUseEntered.Left - labelData.Width - 5;
        }

        /// <summary>
        /// Loads the latest page data
        /// </summary>
        public void RefreshPage()
        {
            //Update Header info
            RefreshSelectedActivityDetails();

            //Update Pages
            foreach (IActivityDetailPage page in pages)
                page.RefreshPage();
        }

        /// <summary>
        /// Prepares the panel for a freshly added activity: switches to the first page
        /// (pageSummary) and puts the caret in the location box with the text selected, so typing
        /// replaces it.
        /// </summary>
        public void AddedItem()
        {
            bannerPage.ShowPage(pages[0]);
            txtLocation.SelectAll();
            txtLocation.Focus();
        }

        /// <summary>
        /// Only the chart page currently on screen is told about the new route selection; hidden
        /// pages and the summary or external pages receive nothing.
        /// </summary>
        public void OnRouteSelectedChanged(ActivityRouteSelectionInfo selectionInfo)
        {
            if (pageSplits == bannerPage.CurrentPage)
                pageSplits.OnRouteSelectedChanged(selectionInfo);
            else if (pageSpeed == bannerPage.CurrentPage)
                pageSpeed.OnRouteSelectedChanged(selectionInfo);
            else if (pageElevation == bannerPage.CurrentPage)
                pageElevation.OnRouteSelectedChanged(selectionInfo);
            else if (pageWorkout == bannerPage.CurrentPage)
                pageWorkout.OnRouteSelectedChanged(selectionInfo);
            else if (pageCadence == bannerPage.CurrentPage)
                pageCadence.OnRouteSelectedChanged(selectionInfo);
            else if (pagePower == bannerPage.CurrentPage)
                pagePower.OnRouteSelectedChanged(selectionInfo);
        }

        /// <summary>
        /// Raises RouteSelectionChanged with this panel as sender; when no handler is attached the
        /// call does nothing.
        /// </summary>
        internal void RouteSelectedDistanceChanged(IList<ValueRange<float>> actualDistanceRanges, bool bZoomToSelection)
        {
            if (RouteSelectionChanged != null)
                RouteSelectionChanged(this, new RouteSelectionChangedEventArgs(actualDistanceRanges, bZoomToSelection));
        }

        /// <summary>
        /// Runs on every keystroke, so the activity's location follows the text box continuously
        /// rather than on validation.
        /// </summary>
        private void txtLocation_TextChanged(object sender, EventArgs e)
        {
            if (activity == null)
                return;

            string trimmed = txtLocation.Text;
            // The text is stored as typed, with no trimming; the assignment is made only when it
            // differs from the current location.
            if (trimmed != activity.Location)
                activity.Location = trimmed;
        }

        /// <summary>
        /// Shows a tree popup of every location used in the logbook, with the current one
        /// preselected; the pick arrives in popupLocation_ItemSelected.
        /// </summary>
        private void txtLocation_ButtonClick(object sender, EventArgs e)
        {
            if (Logbook == null)
                return;

            if (activity == null)
                return;

            // The popup is anchored to the text box's screen rectangle, found by converting its
            // Bounds from the parent's coordinates.
            Rectangle buttonBounds = txtLocation.Parent.RectangleToScreen(txtLocation.Bounds);

            // Locations are gathered from all logbook activities, duplicates and empty strings
            // included; grouping them into a tree is left to TreeListUtils.
            IList<string> activityLocations = new List<string>();
            foreach (IActivity act in Logbook.Activities) {
                activityLocations.Add(act.Location);
            }
            string location = activity.Location;
            // ':' is passed as the level separator; FindHierarchyNode below uses the same
            // separator so the current location can be matched against these nodes.
            IList<TreeListNode> rows = TreeListUtils.BuildHierarchyNodes(activityLocations, ':');


            // A new popup is built on each click with a single untitled column and a fixed height
            // of 200.
            TreeListPopup popup = new TreeListPopup();
            popup.Height = 200;
            popup.ThemeChanged(theme);
            popup.Tree.Columns.Add(new Column());
            popup.Tree.RowData = rows;
            popup.Tree.ShowPlusMinus = true;
            popup.FitContent = false;

            //Highlight current item
            TreeListNode currentLocation = TreeListUtils.FindHierarchyNode(rows, location, ':');
            // No row is preselected when the current location has no matching node.
            if (currentLocation != null)
                popup.Tree.Selected = new object[] { currentLocation };

            // The handler is attached to this popup instance only.
            popup.ItemSelected += new TreeListPopup.ItemSelectedEventHandler(popupLocation_ItemSelected);
            popup.Popup(buttonBounds);

        }

        /// <summary>
        /// Receives the node picked in the location popup and rebuilds a full location string from
        /// its place in the tree.
        /// </summary>
        private void popupLocation_ItemSelected(object sender, TreeListPopup.ItemSelectedEventArgs e)
        {
            if (activity == null)
                return;

            //User has made location selection
            if (e.Item is TreeListNode)
            {
                // Levels are joined with ": " (colon and space), although they were split on ':'
                // alone when the tree was built.
                activity.Location = TreeListUtils.HierarchyString((TreeListNode)e.Item, ": ");
                txtLocation.Text = activity.Location;
            }
        }

        /// <summary>
        /// Commits a typed date while keeping the stored time of day; bad input is ignored and the
        /// box is reset to the stored date.
        /// </summary>
        private void txtDateDate_Validated(object sender, EventArgs e)
        {
            if (activity == null)
                return;

            //Default to the current date and time
            DateTime newDate = activity.StartTime.Date;

            // Any parse failure is swallowed by the empty catch, leaving StartTime unchanged; the
            // last line then shows the stored date again.
            try
            {
                //Remember the activity time
                DateTime time = activity.StartTime.ToLocalTime();
                // DateTime.Parse reads the text using the current culture, so the accepted formats
                // follow the user's regional settings.
                newDate = DateTime.Parse(txtDateDate.Text.Trim());

                // The check is against the local date, since StartTime is kept in UTC and the box
                // shows local time.
                if (newDate != time.Date)
                {
                    // The new day is combined with the old local hour, minute and second, then
                    // turned back to UTC. Example: a start of 14:30:15 local moved to another day
                    // stays 14:30:15 local on that day.
                    newDate = new DateTime(newDate.Year, newDate.Month, newDate.Day, time.Hour, time.Minute, time.Second).ToUniversalTime();
                    activity.StartTime = newDate;
                }
            }
            catch
            {
            }

            //Refresh prior date value
            txtDateDate.Text = activity.StartTime.ToLocalTime().ToShortDateString();
        }

        /// <summary>
        /// Commits any date still being typed first, so the calendar opens on the current StartTime
        /// instead of a stale value.
        /// </summary>
        private void btnSelectDate_Click(object sender, EventArgs e)
        {
            if (activity == null)
                return;
            // Called directly with null sender and args; txtDateDate_Validated does not use either
            // of them.
            txtDateDate_Validated(null, null);

            // The week start follows the application's system preferences; the selected day is
            // passed back through the anonymous delegate.
            ControlUtils.OpenCalendarPopup(theme, ActivitiesPlugin.Instance.Application.SystemPreferences.StartOfWeek, txtDateDate, activity.StartTime, true, delegate(DateTime selectedDate)
            {
                popupDate_ItemSelected(selectedDate);
            });
        }

        /// <summary>
        /// Applies a day picked in the calendar the same way a typed date is applied: the new day
        /// keeps the old local time of day.
        /// </summary>
        private void popupDate_ItemSelected(DateTime selectedDate)
        {
            if (activity == null)
                return;

            DateTime time = activity.StartTime.ToLocalTime();
            // Only year, month and day come from the calendar; hour, minute and second come from
            // the current local start time before converting back to UTC.
            selectedDate = new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day, time.Hour, time.Minute, time.Second).ToUniversalTime();

            activity.StartTime = selectedDate;

            //Refresh prior date value
            txtDateDate.Text = activity.StartTime.ToLocalTime().ToShortDateString();
        }

        /// <summary>
        /// Commits a typed start time: an empty box clears HasStartTime, a valid time sets
        /// StartTime and HasStartTime, and unparseable text leaves the activity unchanged.
        /// </summary>
        private void txtDateTime_Validated(object sender, EventArgs e)
        {
            if (activity == null)
                return;

            // Trimmed so that input made only of spaces counts as empty and clears the time.
            string enteredTime = txtDateTime.Text.Trim();

            //Clear the time
            if (enteredTime.Length == 0)
            {
                // The flag is cleared only when it is set; StartTime itself is left alone.
                if (activity.HasStartTime)
                    activity.HasStartTime = false;
                txtDateTime.Text = "";
                return;
            }

            //Default to the current time
            DateTime date = activity.StartTime.ToLocalTime();
            // oldTime is the current local time of day; newTime starts equal to it, so a failed
            // parse leaves them equal.
            TimeSpan oldTime = date.TimeOfDay;
            TimeSpan newTime = oldTime;
            try
            {
                //Parse user entered data
                newTime = TextUtils.ParseTimeOfDayText(enteredTime);
                // Account for the seconds already in the activity:
                DateTime startTime = activity.StartTime.ToLocalTime();
                // The existing seconds are added to the parsed time. Example: a start of 09:10:42
                // with "7:45" entered gives 07:45:42, so the seconds survive an edit that states
                // only hours and minutes.
                newTime = newTime.Add(TimeSpan.FromSeconds(startTime.Second));

                // StartTime is also rewritten when the activity had no start time, even if the
                // entered time equals the stored one.
                if ((newTime != oldTime) || !activity.HasStartTime)
                {
                    DateTime timeToUse = new DateTime(date.Year, date.Month, date.Day, newTime.Hours, newTime.Minutes, newTime.Seconds);
                    activity.StartTime = timeToUse.ToUniversalTime();
                }
                // Set after StartTime so that a parse failure above skips it, leaving an activity
                // without a start time unchanged.
                if (!activity.HasStartTime) {
                    activity.HasStartTime = true;
                }
            }
            catch
            {
            }

            // The box is redrawn from the stored value, so rejected text reverts and accepted text
            // takes the short-time format.
            if (activity.HasStartTime)
            {
                txtDateTime.Text = activity.StartTime.ToLocalTime().ToShortTimeString();
            }
            else
            {
                txtDateTime.Text = "";
            }
        }

        /// <summary>
        /// Opens a two-item menu to choose between computed track data and entered values; the item
        /// matching the current UseEnteredData is checked.
        /// </summary>
        private void btnUseEntered_Click(object sender, EventArgs e)
        {
            if (activity == null)
                return;

            // A new menu is built on each click, and both items share btnUseEntered_Select as
            // their click handler.
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.ShowCheckMargin = true;
            menu.Renderer = new ThemedToolStripRenderer(theme);
            ToolStripMenuItem item = new ToolStripMenuItem(Properties.Resources.UI_Views_Activities_ActivityPage_Summary_btnUseEntered_No_Tooltip, CommonResources.Images.Calculator16, new EventHandler(btnUseEntered_Select));
            // The Tag carries the bool that btnUseEntered_Select casts back; false means use
            // calculated data.
            item.Tag = false;
            item.Checked = !activity.UseEnteredData;
            menu.Items.Add(item);
            item = new ToolStripMenuItem(Properties.Resources.UI_Views_Activities_ActivityPage_Summary_btnUseEntered_Yes_Tooltip, CommonResources.Images.Edit16, new EventHandler(btnUseEntered_Select));
            item.Tag = true;
            item.Checked = activity.UseEnteredData;
            menu.Items.Add(item);

            // The menu opens just right of the button, 2 pixels past its right edge and 2 pixels
            // above its top.
            Point showPoint = btnUseEntered.PointToScreen(new Point(btnUseEntered.Width + 2, -2));
            menu.Show(showPoint);
        }

        /// <summary>
        /// Applies the menu choice. Turning entered data on first fills any entered field that is
        /// still zero from the computed activity info, so the summary starts from the track's
        /// values.
        /// </summary>
        private void btnUseEntered_Select(object sender, EventArgs e)
        {
            if (sender is ToolStripItem) {
                ToolStripItem item = (ToolStripItem)sender;
                // Tag must be a bool; both menu items set it in btnUseEntered_Click.
                bool bUseEntered = (bool)item.Tag;
                if (bUseEntered != activity.UseEnteredData)
                {
                    // The QueueEvents value read here is written back in finally, even if copying
                    // the values throws.
                    bool bIsQueued = false;
                    try
                    {
                        // Assumes the activity implements INotifyDataChanged; the cast throws
                        // otherwise.
                        bIsQueued = ((INotifyDataChanged)activity).QueueEvents;
                        if (bUseEntered)
                        {
                            //Dont overwrite values if they are already non-zero
                            ActivityInfo current = ActivityInfoCache.Instance.GetInfo(activity);
                            // Only zero fields are copied, so values the user already entered
                            // stay. Example: entered distance 0 with 10000 m computed becomes
                            // 10000, while an entered time of 45 minutes is kept.
                            if (activity.TotalTimeEntered.TotalSeconds == 0)
                                activity.TotalTimeEntered = current.Time;
                            if (activity.TotalDistanceMetersEntered == 0)
                                activity.TotalDistanceMetersEntered = (float)current.DistanceMeters;

                            // Ascent and descent are computed with the climb zone currently
                            // selected in the display options, so the copied values depend on that
                            // setting.
                            if (activity.TotalAscendMetersEntered == 0)
                                activity.TotalAscendMetersEntered = (float)current.TotalAscendingMeters(ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedClimbZone);
                            if (activity.TotalDescendMetersEntered == 0)
                                activity.TotalDescendMetersEntered = (float)current.TotalDescendingMeters(ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedClimbZone);

                            if (activity.AverageHeartRatePerMinuteEntered == 0)
                                activity.AverageHeartRatePerMinuteEntered = current.AverageHeartRate;
                            if (activity.MaximumHeartRatePerMinuteEntered == 0)
                                activity.MaximumHeartRatePerMinuteEntered = current.MaximumHeartRate;

                            if (activity.AverageCadencePerMinuteEntered == 0)
                                activity.AverageCadencePerMinuteEntered = current.AverageCadence;
                            if (activity.MaximumCadencePerMinuteEntered == 0)
                                activity.MaximumCadencePerMinuteEntered = current.MaximumCadence;

                            if (activity.AveragePowerWattsEntered == 0)
                                activity.AveragePowerWattsEntered = current.AveragePower;
                            if (activity.MaximumPowerWattsEntered == 0)
                                activity.MaximumPowerWattsEntered = current.MaximumPower;
                        }
                        // The flag is set after the copying, for both on and off; turning it off
                        // leaves the entered values in place.
                        activity.UseEnteredData = bUseEntered;
                    }
                    finally
                    {
                        ((INotifyDataChanged)activity).QueueEvents = bIsQueued;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the logbook's category tree with the activity's category selected and expanded;
        /// the pick arrives in popupCategory_ItemSelected.
        /// </summary>
        private void txtCategory_ButtonClick(object sender, EventArgs e)
        {
            if (Logbook == null)
                return;

            if (activity == null)
                return;

            // Anchored to the category box the same way the location popup is anchored to its box.
            Rectangle buttonBounds = txtCategory.Parent.RectangleToScreen(txtCategory.Bounds);

            TreeListPopup popup = new TreeListPopup();
            popup.Height = 200;
            popup.ThemeChanged(theme);
            // The single column shows each category's Name, supplied through
            // ActivityCategoryContentProvider.
            popup.Tree.Columns.Add(new Column(DravoVanSoftware.SportTracks.Data.ActivityCategory.PropertyName.Name));
            popup.Tree.RowData = Logbook.ActivityCategories;
            popup.Tree.ContentProvider = new ActivityCategoryContentProvider();
            popup.Tree.ShowPlusMinus = true;
            popup.FitContent = false;

            //Highlight current item
            popup.Tree.Selected = new object[] { activity.Category };
            // Expands the current category node in the popup tree.
            popup.Tree.SetExpanded(activity.Category, true);

            popup.ItemSelected += new TreeListPopup.ItemSelectedEventHandler(popupCategory_ItemSelected);
            popup.Popup(buttonBounds);
        }

        /// <summary>
        /// Applies a picked category; if the activity was created at most 10 minutes ago, its
        /// equipment is also replaced by the equipment set to prefill for that category.
        /// </summary>
        private void popupCategory_ItemSelected(object sender, TreeListPopup.ItemSelectedEventArgs e)
        {
            if (activity == null)
                return;

            //User has made category selection
            if (e.Item is IActivityCategory)
            {
                IActivityCategory category = (IActivityCategory)e.Item;

                // The text box is updated before the category is assigned, showing the full path
                // of the chosen category.
                IActivity act = activity;
                txtCategory.Text = DravoVanSoftware.SportTracks.Data.ActivityCategory.CategoryPath(category);
                act.Category = category;

                // Compared against local DateTime.Now. Example: created at 10:00, a change at
                // 10:09 re-prefills equipment, while one at 10:11 leaves the equipment list as it
                // is.
                if (act.Metadata.Created.AddMinutes(10) >= DateTime.Now)
                {
                    act.EquipmentUsed.Clear();
                    AddEquipmentUsed(Logbook.Equipment, category);
                }
            }
        }

        /// <summary>
        /// Each maximize handler first raises MaximizeViewButtonClick, so listeners reading
        /// ViewState still see the page's old state, and then toggles the page between the two
        /// layouts.
        /// </summary>
        private void pageSplits_MaximizeChartViewButtonClick(object sender, EventArgs e)
        {
            if (MaximizeViewButtonClick != null)
                MaximizeViewButtonClick(this, e);

            // Only these two states toggle; any other ChartViewState leaves the page and the
            // header as they are.
            switch (pageSplits.ChartViewState)
            {
                // Leaving Panel3LowerLeft shows the header half again and moves the chart to the
                // lower half.
                case ViewPanel.PanelState.Panel3LowerLeft:
                    splitContainerMain.Panel1Collapsed = false;
                    pageSplits.ChartViewState = ViewPanel.PanelState.Panel2LowerHalf;
                    break;
                // Leaving Panel2LowerHalf hides the header half (Panel1) and gives the chart the
                // lower-left layout.
                case ViewPanel.PanelState.Panel2LowerHalf:
                    splitContainerMain.Panel1Collapsed = true;
                    pageSplits.ChartViewState = ViewPanel.PanelState.Panel3LowerLeft;
                    break;
            }
        }

        /// <summary>
        /// Same toggle as the splits handler, applied to the speed page.
        /// </summary>
        private void pageSpeed_MaximizeChartViewButtonClick(object sender, EventArgs e)
        {
            if (MaximizeViewButtonClick != null)
                MaximizeViewButtonClick(this, e);

            switch (pageSpeed.ChartViewState)
            {
                case ViewPanel.PanelState.Panel3LowerLeft:
                    splitContainerMain.Panel1Collapsed = false;
                    pageSpeed.ChartViewState = ViewPanel.PanelState.Panel2LowerHalf;
                    break;
                case ViewPanel.PanelState.Panel2LowerHalf:
                    splitContainerMain.Panel1Collapsed = true;
                    pageSpeed.ChartViewState = ViewPanel.PanelState.Panel3LowerLeft;
                    break;
            }
        }

        /// <summary>
        /// Same toggle, applied to the elevation page.
        /// </summary>
        private void pageElevation_MaximizeChartViewButtonClick(object sender, EventArgs e)
        {
            if (MaximizeViewButtonClick != null)
                MaximizeViewButtonClick(this, e);

            switch (pageElevation.ChartViewState)
            {
                case ViewPanel.PanelState.Panel3LowerLeft:
                    splitContainerMain.Panel1Collapsed = false;
                    pageElevation.ChartViewState = ViewPanel.PanelState.Panel2LowerHalf;
                    break;
                case ViewPanel.PanelState.Panel2LowerHalf:
                    splitContainerMain.Panel1Collapsed = true;
                    pageElevation.ChartViewState = ViewPanel.PanelState.Panel3LowerLeft;
                    break;
            }
        }

        /// <summary>
        /// Same toggle, applied to the workout page.
        /// </summary>
        private void pageWorkout_MaximizeChartViewButtonClick(object sender, EventArgs e)
        {
            if (MaximizeViewButtonClick != null)
                MaximizeViewButtonClick(this, e);

            switch (pageWorkout.ChartViewState)
            {
                case ViewPanel.PanelState.Panel3LowerLeft:
                    splitContainerMain.Panel1Collapsed = false;
                    pageWorkout.ChartViewState = ViewPanel.PanelState.Panel2LowerHalf;
                    break;
                case ViewPanel.PanelState.Panel2LowerHalf:
                    splitContainerMain.Panel1Collapsed = true;
                    pageWorkout.ChartViewState = ViewPanel.PanelState.Panel3LowerLeft;
                    break;
            }
        }

        /// <summary>
        /// Same toggle, applied to the cadence page.
        /// </summary>
        private void pageCadence_MaximizeChartViewButtonClick(object sender, EventArgs e)
        {
            if (MaximizeViewButtonClick != null)
                MaximizeViewButtonClick(this, e);

            switch (pageCadence.ChartViewState)
            {
                case ViewPanel.PanelState.Panel3LowerLeft:
                    splitContainerMain.Panel1Collapsed = false;
                    pageCadence.ChartViewState = ViewPanel.PanelState.Panel2LowerHalf;
                    break;
                case ViewPanel.PanelState.Panel2LowerHalf:
                    splitContainerMain.Panel1Collapsed = true;
                    pageCadence.ChartViewState = ViewPanel.PanelState.Panel3LowerLeft;
                    break;
            }
        }

        /// <summary>
        /// Same toggle, applied to the power page.
        /// </summary>
        private void pagePower_MaximizeChartViewButtonClick(object sender, EventArgs e)
        {
            if (MaximizeViewButtonClick != null)
                MaximizeViewButtonClick(this, e);

            switch (pagePower.ChartViewState)
            {
                case ViewPanel.PanelState.Panel3LowerLeft:
                    splitContainerMain.Panel1Collapsed = false;
                    pagePower.ChartViewState = ViewPanel.PanelState.Panel2LowerHalf;
                    break;
                case ViewPanel.PanelState.Panel2LowerHalf:
                    splitContainerMain.Panel1Collapsed = true;
                    pagePower.ChartViewState = ViewPanel.PanelState.Panel3LowerLeft;
                    break;
            }
        }


        /// <summary>
        /// Walks the equipment tree depth-first, adding each in-use item whose prefill list
        /// contains the category, and checks SubParts whether or not the parent matched.
        /// </summary>
        private void AddEquipmentUsed(IList<IEquipmentItem> equipmentItems, IActivityCategory category) {
            foreach (IEquipmentItem item in equipmentItems) {
                // The Contains check keeps an item from being added twice.
                if (item.InUse && item.PrefillCategories.Contains(category) && !activity.EquipmentUsed.Contains(item)) {
                    activity.EquipmentUsed.Add(item);
                }
                // Recursion stops at items without sub-parts.
                if (item.SubParts.Count > 0) {
                    AddEquipmentUsed(item.SubParts, category);
                }
            }
        }

        /// <summary>
        /// Read fresh from the application on each use rather than cached, so it follows whatever
        /// logbook is currently open.
        /// </summary>
        private ILogbook Logbook
        {
            get { return ActivitiesPlugin.Instance.Application.Logbook; }
        }

        /// <summary>
        /// Refreshes both date/time and location controls
        /// </summary>
        private void RefreshSelectedActivityDetails()
        {
            // Both flags stay false when no activity is set, which shows the calculator image and
            // disables the data controls.
            bool useEnteredData = false, anyData = false;
            if (activity == null)
            {
                txtLocation.Text = "";
                txtDateDate.Text = "";
                txtDateTime.Text = "";
                txtCategory.Text = "";
            } else {
                ActivityInfo act = ActivityInfoCache.Instance.GetInfo(activity);
                // Activities without any track data always count as using entered data, whatever
                // their UseEnteredData flag says.
                useEnteredData = activity.UseEnteredData || !act.HasAnyTrackData;
                anyData = act.HasAnyTrackData;

                txtLocation.Text = activity.Location;
                txtDateDate.Text = activity.StartTime.ToLocalTime().ToShortDateString();
                if (activity.HasStartTime) {
                    txtDateTime.Text = activity.StartTime.ToLocalTime().ToShortTimeString();
                } else {
                    txtDateTime.Text = "";
                }
                txtCategory.Text = DravoVanSoftware.SportTracks.Data.ActivityCategory.CategoryPath(activity.Category);
            }

            // The button image and tooltip show which source is in use: the edit image for entered
            // values, the calculator image for computed ones.
            if (useEnteredData) {
                btnUseEntered.CenterImage = SportTracks.Properties.Resources.Image_16_EditMore;
                toolTip.SetToolTip(btnUseEntered, Properties.Resources.UI_Views_Activities_ActivityPage_Summary_btnUseEntered_Yes_Tooltip);
            } else {
                btnUseEntered.CenterImage = SportTracks.Properties.Resources.Image_16_CalculatorMore;
                toolTip.SetToolTip(btnUseEntered, Properties.Resources.UI_Views_Activities_ActivityPage_Summary_btnUseEntered_No_Tooltip);
            }
            
            //Set enabled
            btnUseEntered.Enabled = anyData;
            // The data toggle is enabled only when track data exists, since there is nothing to
            // compute from otherwise.
            labelData.Enabled = anyData;
            // The header edit controls are enabled whenever an activity is set, independent of its
            // track data.
            txtLocation.Enabled = (activity != null);
            txtDateDate.Enabled = (activity != null);
            btnSelectDate.Enabled = (activity != null);
            txtDateTime.Enabled = (activity != null);
            txtCategory.Enabled = (activity != null);
        }

        /// <summary>
        /// Puts the current chart page back into the lower-half layout and shows the header again;
        /// for the summary or an external page only the header is restored.
        /// </summary>
        internal void ResetPanelLocations()
        {
            // The same target state is used for whichever chart page is current.
            ViewPanel.PanelState state = ViewPanel.PanelState.Panel2LowerHalf;
            if (pageSplits == bannerPage.CurrentPage)
            {
                pageSplits.ChartViewState = state;
            } else if (pageSpeed == bannerPage.CurrentPage)
            {
                pageSpeed.ChartViewState = state;
            }
            else if (pageElevation == bannerPage.CurrentPage)
            {
                pageElevation.ChartViewState = state;
            }
            else if (pageWorkout == bannerPage.CurrentPage)
            {
                pageWorkout.ChartViewState = state;
            }
            else if (pageCadence == bannerPage.CurrentPage)
            {
                pageCadence.ChartViewState = state;
            }
            else if (pagePower == bannerPage.CurrentPage)
            {
                pagePower.ChartViewState = state;
            }

            // Runs for every page, so the header always ends up visible.
            splitContainerMain.Panel1Collapsed = false;
        }
    }
}
