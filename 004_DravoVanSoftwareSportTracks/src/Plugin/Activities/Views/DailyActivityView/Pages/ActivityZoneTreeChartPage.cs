/*
 * A base page for daily activity views that shows a zone list beside a chart and keeps the
 * selections in the list, the chart and the map route in step. Subclasses supply the actual
 * controls, zone categories and preferences by overriding virtual members that return null by
 * default, and the refresh and event code checks each control for null before use. A list
 * selection sets the chart's zone and highlights that zone's distances on the route. A chart
 * selection selects the matching zone in the list, or clears the list, and highlights the chosen
 * distances on the route. A route selection clears the list and moves the chart to the selected
 * time range, and the shared refreshingTreeSelection flag stops each change from looping back
 * through the other handlers.
 */
using System; 
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Plugin.Activities.Preferences;
using DravoVanSoftware.SportTracks.UI;
using static DravoVanSoftware.SportTracks.UI.ViewPanel;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.Common.Visuals.Chart;
using DravoVanSoftware.Common.Visuals.Util;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Pages
{
    internal class ActivityZoneTreeChartPage : ActivityDetailPage
    {
        /// <summary>
        /// Set by the Preferences setter; stays null when GetPagePreferences returns null, in which
        /// case chart type changes are not stored anywhere.
        /// </summary>
        private ZoneChartPagePreferences preferences;
        /// <summary>
        /// True while one of the selection handlers is pushing a selection to the other views; the
        /// list handler and the route handler return early while it is set, so the changes they
        /// cause are not echoed back.
        /// </summary>
        private bool refreshingTreeSelection;

        #region Constructor

        private ActivityZoneTreeChartPage() : this(Guid.Empty)
        {
            // Required for designer support - this will not be called at runtime
        }

        // Construct the control and its child controls
        public ActivityZoneTreeChartPage(Guid id) : base(id)
        {
            InitializeComponent();
            // Assigned before the PropertyChanged handler is attached, so this initial value does
            // not run OnPagePropertyChanged.
            PageMaximized = false;
            
            // Hook up PageMaximized changes.
            this.PropertyChanged += new PropertyChangedEventHandler(OnPagePropertyChanged);
        }

        #endregion

        /*==================== Controls ==============================*/
        
        protected IList<IControlModelAccessor> modelAccessors = new List<IControlModelAccessor>();
        /// <summary>
        /// Nothing in this class adds to these lists; it only reads them: labels and data controls
        /// get the theme, data controls are enabled by DataEntryEnabled, and text controls are
        /// blanked when no activity is selected.
        /// </summary>
        protected IList<Label> allLabelControls = new List<Label>(); // apply theme to these, too.
        protected IList<Control> allDataControls = new List<Control>();
        protected IList<DravoVanSoftware.Common.Visuals.TextBox> allTextControls = new List<DravoVanSoftware.Common.Visuals.TextBox>(); // set to "" on deselect
        
        #region Theme and Culture
        
        public override void ThemeChanged(ITheme visualTheme)
        {
            base.ThemeChanged(visualTheme);
            
            // The base theme is applied first, then the page's own labels and data controls, then
            // the list and chart when a subclass provides them.
            ControlUtils.ThemeChanged(visualTheme, allLabelControls);
            ControlUtils.ThemeChanged(visualTheme, allDataControls);

            if (ZonesList != null)
                ZonesList.ThemeChanged(visualTheme);
            if (Chart != null)
                Chart.ThemeChanged(visualTheme);
        }
        
        public override void UICultureChanged(CultureInfo culture)
        {
            base.UICultureChanged(culture);
            
            if (ZonesList != null)
                ZonesList.UICultureChanged(culture);
            if (Chart != null)
                Chart.UICultureChanged(culture);
        }

        public override void ShowPage(string bookmark)
        {
            base.ShowPage(bookmark);
            // Chart tools visibility is a plugin-wide setting written by the ShowChartToolsChanged
            // handler, so it is read again each time the page is shown.
            Chart.ShowChartTools = ActivitiesPlugin.Instance.ShowChartTools;
        }

        #endregion


        #region Preferences

        internal ActivityPreferences Preferences
        {
            // Write-only: takes the page's own preferences from the plugin preferences, copies the
            // stored chart types to the chart, then listens for later preference changes and binds
            // the list and the splitter to preferences.List.
            set
            {
                preferences = GetPagePreferences(value);
                if (preferences != null)
                {
                    if (Chart != null)
                    {
                        Chart.ChartType = preferences.ChartType;
                        Chart.ChartSecondaryTypes = preferences.SecondaryChartTypes;
                    }
                    
                    // Each assignment adds this handler again and creates new controllers for the
                    // list and the splitter.
                    preferences.PropertyChanged += Preferences_PropertyChanged;

                    if (ZonesList != null)
                        new ConfiguredTreeListPreferencesController(ZonesList, preferences.List);
                    if (ListChartSplitContainer != null)
                        new SplitContainerController(ListChartSplitContainer, preferences.List, "Height");
                }
            }
        }

        /// <summary>
        /// Subclasses implement this method to extract type-specific preferences from the plugin preferences object.
        /// </summary>
        protected virtual ZoneChartPagePreferences GetPagePreferences(ActivityPreferences preferences)
        {
            // Returning null leaves the page unbound, and the setter does nothing more.
            return null;
        }

        #endregion

        #region Controller

        /// <summary>
        /// Subclasses may override this method to configure which controls are and aren't editable, based 
        /// on the activity or the logbook.  Assume activity is non-null.
        /// </summary>
        protected virtual bool DataEntryEnabled(IActivity activity)
        {
            // The default keeps every control in allDataControls disabled.
            return false;
        }

        #endregion

        #region Subclass properties

        /// <summary>
        /// Subclasses must implement these properties in order to allow inheritance.
        /// </summary>
        protected virtual ZoneInfoList ZonesList { get { return null; } }
        protected virtual ActivityDetailChartWithBanner Chart { get { return null; } }
        protected virtual SplitContainer ListChartSplitContainer { get { return null; } }
        protected virtual IZoneCategoryList LogbookZoneCategories { get { return null; } }
        protected virtual IZoneCategory SelectedZoneCategory { get { return null; } }

        /// <summary>
        /// Returning null gives an empty zone list in RefreshTreeList and a null ZoneCategory on
        /// the chart.
        /// </summary>
        protected virtual ZoneCategoryInfo GetZoneCategoryInfo(IActivity activity)
        {
            return null;
        }
        
        #endregion
        
        #region Chart configuration

        protected void ConfigureChart(params IActivityDetailsChartDataProvider[] chartTypes)
        {
            // Arrays implement IList<T>, so the params array is passed straight to the list
            // overload.
            ConfigureChart((IList<IActivityDetailsChartDataProvider>)chartTypes);
        }

        /// <summary>
        /// The chart types are defined in sub-classes as they are view/activity type specific
        /// @param chartTypes Only the given chart types are displayed in the chart.
        /// </summary>
        protected void ConfigureChart(IList<IActivityDetailsChartDataProvider> chartTypes)
        {
            // Every call adds another set of event handlers to the chart, so this is meant to run
            // once per page.
            if (Chart == null)
                return;
            
            // Configure the chart
            Chart.AvailableCharts = chartTypes;
            // Starting in the lower half matches PageMaximized being false after construction.
            Chart.ViewState = PanelState.Panel2LowerHalf;
            
            Chart.ViewStateButtonClick += delegate(Object sender, EventArgs e)
            {
                // The state is read when the button is clicked: in Panel2LowerHalf this sets
                // PageMaximized true, and OnPagePropertyChanged then maximizes the chart and
                // collapses the list panel; in any other state it sets it false and restores the
                // lower half.
                PageMaximized = Chart.ViewState == PanelState.Panel2LowerHalf;
            };

            Chart.ShowChartToolsChanged += delegate(Object sender, EventArgs e)
            {
                ActivitiesPlugin.Instance.ShowChartTools = Chart.ShowChartTools;
            };
            
            Chart.ChartTypeChanged += delegate(Object sender, EventArgs e)
            {
                // Without page preferences the chart still changes type, but the choice is not
                // saved.
                if (preferences != null)
                    preferences.ChartType = Chart.ChartType;
            };
            
            Chart.ChartSecondaryTypesChanged += delegate(Object sender, EventArgs e)
            {
                if (preferences != null)
                    preferences.SecondaryChartTypes = Chart.ChartSecondaryTypes;
            };
            
            Chart.SelectionChanged += OnChartSelectionChanged;
        }
        #endregion

        #region Miscellaneous
        
        ///	<summary>
        /// The currently-selected ZoneInfo from the list, or null.
        ///	</summary>
        protected ZoneInfo SelectedZone
        {
            get
            {
                // Only the first ZoneInfo among the list's selected items is returned; items of
                // other types are skipped, and null comes back when there are none.
                if (SelectedActivity == null || ZonesList == null)
                    return null;
                else
                    return Common.Visuals.Util.CollectionUtils.GetFirstItemOfType<ZoneInfo>(ZonesList.SelectedItems);
            }
        }
        
        /// <summary>
        /// Test for a value that is NaN or zero.
        /// </summary>
        protected bool IsNaNOrZero(float value)
        {
            // Negative zero also compares equal to 0 here, so -0f counts as zero.
            return float.IsNaN(value) || value == 0;
        }
        
        #endregion
        
        #region PlugInPage overrides

        protected override void OnSelectedItemsChanged()
        {
            // Order matters: the accessors get the new activity first, then the list is rebuilt
            // for it, so the SelectedZone handed to the chart comes from the rebuilt list; the
            // base class runs last.
            ControlModelAccessors.SetModel(SelectedActivity, modelAccessors);
            
            RefreshTreeList();

            if (Chart != null)
            {
                IActivity selectedActivity = SelectedActivity;
                Chart.ZoneCategory = GetZoneCategoryInfo(selectedActivity);
                Chart.SetActivity(selectedActivity, SelectedZone);
            }

            base.OnSelectedItemsChanged();
        }

        protected override void OnRouteSelectionProviderChanged()
        {
            base.OnRouteSelectionProviderChanged();
            if (RouteSelectionProvider != null)
            {
                // The handler ignores route changes while the page is hidden, and while this page
                // is itself setting RouteSelectionProvider.SelectedItems from the list or chart
                // handlers, which run with the flag set.
                RouteSelectionProvider.SelectedItemsChanged += delegate(object sender, EventArgs e)
                {
                    if (!Visible || refreshingTreeSelection) return;
                    OnRouteSelectionChanged();
                };
            }
        }

        protected override void OnLogbookChanged()
        {
            base.OnLogbookChanged();

            if (ZonesList != null)
            {
                // A new logbook can bring different zone categories, so the list gets them again
                // along with the logbook.
                ZonesList.Logbook = Logbook;
                ZonesList.ZoneCategories = LogbookZoneCategories;
                ZonesList.ZoneCategory = SelectedZoneCategory;
            }
        }

        protected void OnPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only PageMaximized changes are handled: maximized shows the chart full size and
            // collapses the list panel, otherwise both go back to the split layout.
            if (e.PropertyName == "PageMaximized")
            {
                if (Chart != null)
                    Chart.ViewState = PageMaximized ? PanelState.Maximized : PanelState.Panel2LowerHalf;
                if (ListChartSplitContainer != null)
                    ListChartSplitContainer.Panel1Collapsed = PageMaximized;
            }
        }

        protected void OnListSelectedItemsChanged()
        {
            // Skipped while another handler is propagating a selection, and when there is no chart
            // to update.
            if (refreshingTreeSelection || Chart == null) return;

            try
            {
                refreshingTreeSelection = true;
                Chart.SelectedZone = SelectedZone;
                // An empty list of moving distances is passed because a zone is given, and the
                // zone's own times then decide the highlight.
                if (Visible)
                    RefreshRouteSelectedDistances(SelectedZone, new List<IValueRange<float>>());
            }
            finally
            {
                refreshingTreeSelection = false;
            }
        }

        /// <summary>
        /// Unlike the list handler this does not test the flag; it sets it so that selecting the
        /// zone in the list and setting the route selection do not call back into the other
        /// handlers.
        /// </summary>
        protected virtual void OnChartSelectionChanged(object sender, EventArgs e)
        {
            try
            {
                refreshingTreeSelection = true;
                ZoneInfo selectedZone = Chart.SelectedZone;
                if (ZonesList != null)
                    ZonesList.Selected = (selectedZone != null) ? new object[] { selectedZone } : null;
                
                // If approriate, show the map selection highlight.
                IList<IValueRange<float>> movingDistances = new List<IValueRange<float>>();
                // With a zone selected, its times drive the route highlight; without one, the
                // chart's selected distance ranges are used instead, still in moving distance, and
                // RefreshRouteSelectedDistances converts them.
                if (selectedZone == null)
                {
                    movingDistances = Chart.SelectedDistanceRanges;
                }
                if (Visible)
                    RefreshRouteSelectedDistances(selectedZone, movingDistances);
            }

            finally
            {
                refreshingTreeSelection = false;
            }
        }
        #endregion


        #region Summary rendering

        protected override void RefreshControls()
        {
            // The list needs the heart rate percent type before anything else is refreshed.
            if (ZonesList != null)
                ZonesList.HeartRatePercentType = HeartRatePercentType;

            IActivity activity = SelectedActivity;
            // With an activity the accessors copy model values into the controls; without one
            // every tracked text box is set to empty text.
            if (activity != null)
            {
                ControlModelAccessors.UpdateControls(modelAccessors);
            }
            else
            {
                ControlUtils.SetText("", allTextControls);
            }

            // Enabling depends on DataEntryEnabled, which receives whatever SelectedActivity
            // currently holds.
            ControlUtils.SetEnabled(DataEntryEnabled(activity), allDataControls);
            RefreshChart();
        }

        protected void RefreshTreeList()
        {
            if (ZonesList == null) return;
            // Categories and the chosen category are reapplied on every refresh, not only on
            // logbook change.
            ZonesList.ZoneCategories = LogbookZoneCategories;
            ZonesList.ZoneCategory = SelectedZoneCategory;
            IActivity activity = SelectedActivity;
            IList<ZoneInfo> zones = new List<ZoneInfo>();
            ZoneCategoryInfo zoneCategory = GetZoneCategoryInfo(activity);
            // Without category info the list is given an empty zone list for the activity.
            if (zoneCategory != null)
                zones = zoneCategory.Zones;
            ZonesList.SetData(activity, zones);
        }

        protected void RefreshChart()
        {
            if (Chart == null) return;
            // The chart's category and selected zone are reapplied from the current list state
            // before its data is refreshed.
            Chart.ZoneCategory = GetZoneCategoryInfo(SelectedActivity);
            Chart.SelectedZone = SelectedZone;
            Chart.RefreshData(false);
        }
        
        /// <summary>
        /// Builds the route highlight for the selected activity: from the zone's time ranges when a
        /// zone is given, otherwise from moving-distance ranges; with no activity an empty
        /// selection list clears the route.
        /// </summary>
        protected void RefreshRouteSelectedDistances(ZoneInfo selectedZone, IList<IValueRange<float>> movingDistances)
        {
            IList<IItemTrackSelectionInfo> selections = new List<IItemTrackSelectionInfo>();
            IActivity activity = SelectedActivity;
            if (activity != null)
            {
                ValueRange<double> selectedDistance = null;
                IValueRangeSeries<double> markedDistances = new ValueRangeSeries<double>();
                // Both distance tracks come from the cached activity info, so the zone times and
                // moving distances are both mapped onto the same actual distance track.
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);

                IDistanceDataTrack movingDistanceTrack = info.MovingDistanceMetersTrack;
                INumericTimeDataSeries actualDistanceTrack = info.ActualDistanceMetersTrack;

                if (selectedZone != null)
                {
                    foreach (IValueRange<DateTime> timeRange in selectedZone.Times)
                    {
                        ITimeValueEntry<float> tempEntry = actualDistanceTrack.GetInterpolatedValue(timeRange.Lower);
                        // A time with no interpolated value starts as NaN, which later drops the
                        // whole range.
                        float fromDistance = (tempEntry != null) ? tempEntry.Value : float.NaN;
                        // Ideally this would check there were no null points, but that's not currently possible..
                        if (tempEntry == null && actualDistanceTrack.Count > 0 && timeRange.Lower <= actualDistanceTrack.StartTime)
                            fromDistance = 0;
                        // Example: if the track starts at 10:05 and the zone range starts at 10:00
                        // with no value returned, the start distance is taken as 0; if the range's
                        // end also has no value, the last point of the track gives the end
                        // distance, provided the start is valid, the range is not empty and the
                        // track has points.
                        tempEntry = actualDistanceTrack.GetInterpolatedValue(timeRange.Upper);
                        if (tempEntry == null && !float.IsNaN(fromDistance) && timeRange.Lower < timeRange.Upper && actualDistanceTrack.Count > 0)
                            tempEntry = actualDistanceTrack[actualDistanceTrack.Count - 1];
                        // Only ranges with both ends known are added, and zone ranges always go to
                        // the marked distances, never to the single selected distance.
                        if (!float.IsNaN(fromDistance) && tempEntry != null)
                            markedDistances.Add(new ValueRange<double>(fromDistance, tempEntry.Value));
                    }
                }

                else
                {
                    foreach (IValueRange<float> movingDistance in movingDistances)
                    {
                        double from = ActualDistance(movingDistanceTrack, actualDistanceTrack, movingDistance.Lower);
                        double to = ActualDistance(movingDistanceTrack, actualDistanceTrack, movingDistance.Upper);
                        if (!double.IsNaN(from) && !double.IsNaN(to))
                        {
                            // Example: one valid moving range becomes the selected distance with
                            // nothing marked; two ranges become two marked distances with no
                            // selected distance.
                            if (movingDistances.Count == 1)
                            {
                                selectedDistance = new ValueRange<double>(from, to);
                            }
                            else
                            {
                                markedDistances.Add(new ValueRange<double>(from, to));
                            }
                        }
                    }
                }
                // Exactly one selection entry is added for the activity, even when both the
                // selected and marked distances are empty.
                selections.Add(new GPSRouteItemSelectionInfo(activity, selectedDistance, markedDistances));
            }
            
            if (RouteSelectionProvider != null)
                RouteSelectionProvider.SelectedItems = selections;
        }
        
        /// <summary>
        /// Converts a moving distance to an actual distance by finding the time at that moving
        /// distance and reading the actual distance track at that time; NaN means no value was
        /// returned for that time.
        /// </summary>
        private double ActualDistance(IDistanceDataTrack movingDistanceTrack, INumericTimeDataSeries actualDistanceTrack, float movingDistance)
        {
            // When interpolating the time at a distance it does not matter which track is interpolated
            // since they are in sync.  The actual distance track is used because it is a preferred type.
            // Also, INumericTimeDataSeries.GetInterpolatedValue() interpolates with different (better) discretization
            DateTime time = movingDistanceTrack.GetTimeAtDistanceMeters(movingDistance);
            ITimeValueEntry<float> actualDistance = actualDistanceTrack.GetInterpolatedValue(time);
            if (actualDistance == null)
                return double.NaN;
            return actualDistance.Value;
        }
        #endregion

        private void Preferences_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Mirrors changes made to the preferences elsewhere onto the chart; property names
            // other than the two chart type names are ignored.
            if (preferences == null) return;
            
            switch (e.PropertyName)
            {
                case "ChartType":
                    if (Chart != null)
                        Chart.ChartType = preferences.ChartType;
                    break;
                
                case "SecondaryChartTypes":
                    if (Chart != null)
                        Chart.ChartSecondaryTypes = preferences.SecondaryChartTypes;
                    break;
            }
        }
        
        /// <summary>
        /// Reads the route selection entry whose ItemReferenceId matches the selected activity and
        /// copies its time values; when distances are present and a GPS route is available they are
        /// converted to times, replacing the copied values. Both outputs stay null when no entry
        /// matches.
        /// </summary>
        private void GetActivityRouteSelection(out IValueRange<DateTime> selectedTime, out IValueRangeSeries<DateTime> markedTimes)
        {
            selectedTime = null;
            markedTimes = null;
            IActivity activity = SelectedActivity;
            foreach (IItemTrackSelectionInfo selection in RouteSelectionProvider.SelectedItems)
            {
                if (selection.ItemReferenceId == activity.ReferenceId)
                {
                    selectedTime = selection.SelectedTime;
                    markedTimes = selection.MarkedTimes;
                    // With no selected distance, and either no marked distances or no GPS route,
                    // the entry's own time values are returned unchanged.
                    if (selection.SelectedDistance == null &&
                        (selection.MarkedDistances == null || activity.GPSRoute == null))
                    {
                        // We don't need to do any conversion
                        break;
                    }
                    if (selection.SelectedDistance != null)
                    {
                        IList<IValueRange<DateTime>> selectedTimes = 
                            DistancesToTimes(activity.GPSRoute, new IValueRange<double>[] { selection.SelectedDistance });
                        // Only the first converted range becomes the selected time.
                        if (selectedTimes.Count > 0)
                        {
                            selectedTime = selectedTimes[0];
                        }
                    }
                    if (selection.MarkedDistances == null) break;
                    // The marked distances are copied into a list because DistancesToTimes takes
                    // an IList, and the result replaces the copied marked times.
                    List<IValueRange<double>> markedDistances = new List<IValueRange<double>>();
                    foreach (IValueRange<double> markedDistance in selection.MarkedDistances)
                    {
                        markedDistances.Add(markedDistance);
                    }
                    IList<IValueRange<DateTime>> temp = DistancesToTimes(activity.GPSRoute, markedDistances);
                    markedTimes = new ValueRangeSeries<DateTime>();
                    foreach (IValueRange<DateTime> time in temp)
                    {
                        markedTimes.Add(time);
                    }
                    break;
                }
            }
        }
        
        /// <summary>
        /// Turns distance ranges into time ranges by walking the route segments returned for those
        /// ranges and keeping every second one, starting with the second.
        /// </summary>
        private static IList<IValueRange<DateTime>> DistancesToTimes(IGPSRoute route, IList<IValueRange<double>> distanceMetersRanges)
        {
            IList<IValueRange<DateTime>> timeRanges = new List<IValueRange<DateTime>>();
            bool firstPointIsSelected = false;
            foreach (IGPSRoute routeSegment in DravoVanSoftware.SportTracks.UI.Controls.Mapping.RouteControl.RouteSelectionSegment.GetRouteSegmentsForDistanceRanges(route, distanceMetersRanges))
            {
                if (firstPointIsSelected && routeSegment.Count > 0)
                {
                    // Each kept segment's time range runs from the segment's start time plus the
                    // elapsed seconds of its first point to the same start plus the elapsed
                    // seconds of its last point.
                    timeRanges.Add(new ValueRange<DateTime>(
                        routeSegment.StartTime.AddSeconds(routeSegment[0].ElapsedSeconds),
                        routeSegment.StartTime.AddSeconds(routeSegment[routeSegment.Count - 1].ElapsedSeconds)));
                }
                // The toggle flips for every segment, empty ones included. Example: for segments
                // A, B, C, D only B and D produce time ranges.
                firstPointIsSelected = !firstPointIsSelected;
            }
            return timeRanges;
        }
        
        private void OnRouteSelectionChanged()
        {
            try
            {
                refreshingTreeSelection = true;
                // A route selection has no zone, so the list selection is cleared while the flag
                // stops the list handler from reacting.
                if (ZonesList != null)
                    ZonesList.Selected = null;
                if (Chart != null)
                {
                    IValueRange<DateTime> selectedTime;
                    IValueRangeSeries<DateTime> markedTimes;
                    GetActivityRouteSelection(out selectedTime, out markedTimes);
                    // A missing range, or one with either end at DateTime.MinValue, counts as no
                    // selection and clears the chart's zone instead.
                    if (selectedTime != null && selectedTime.Lower != DateTime.MinValue && selectedTime.Upper != DateTime.MinValue)
                    {
                        Chart.SelectedTimeRange = selectedTime;
                    }
                    else
                    {
                        Chart.SelectedZone = null;
                    }
                }
            }
            finally
            {
                refreshingTreeSelection = false;
            }
        }

        #region Form designer stuff
        
        protected override void Dispose(bool disposing)
        {
            // Only the designer component container is disposed here before the base class.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Fixes the page's default size and its 392 by 100 minimum, with automatic scaling turned
        /// off.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // ActivityZoneTreeChartPage
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.MinimumSize = new System.Drawing.Size(392, 100);
            this.Name = "ActivityZoneTreeChartPage";
            this.Size = new System.Drawing.Size(400, 279);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
