/*
 * Shows one row per lap or split of an activity in a tree list, with columns for times, distances,
 * speed or pace, elevation, heart rate, cadence, power, notes and swim figures. SetData stores the
 * activity, split type and row filter, builds the rows through GetLapDetails, then refreshes
 * columns and row data. GetLapDetails also decides which rows start checked and whether times show
 * fractions of seconds. DoRefreshRowData binds the rows, keeps the prior selection and scroll
 * position when activity, split type and filter are unchanged, and applies the check boxes. The
 * nested label provider turns each LapDetailInfo into cell text by column id, reading the list's
 * state. The nested row renderer bolds and shades the totals row that filtered custom-time views
 * append.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.Common.Visuals.Util;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView
{
    /// <summary>
    /// Rows are LapDetailInfo objects; cell text and row styling come from the nested
    /// MyLabelProvider and MyRowDataRenderer that the constructor installs.
    /// </summary>
    class LapDetailList : ConfiguredTreeList
    {
        private MyLabelProvider labelProvider;
        /// <summary>
        /// Supplies the athlete for the heart rate columns; setting it through the Logbook property
        /// refreshes both columns and rows.
        /// </summary>
        private ILogbook logbook;
        /// <summary>
        /// The three prior values are captured at the end of each DoRefreshRowData that has rows to
        /// show. They are compared with the current values to decide whether selection and scroll
        /// position carry over.
        /// </summary>
        private IActivity priorActivity;
        private ActivitySplit.SplitTypes priorSplitType;
        private RowFilterType priorRowFilter;
        /// <summary>
        /// The current activity, split type and filter are set only through SetData.
        /// </summary>
        private IActivity activity;
        private ActivitySplit.SplitTypes splitType;
        private RowFilterType rowFilter;
        /// <summary>
        /// May become null when GetLapDetails runs with no activity; LapDetailInfoRows hides that
        /// by returning an empty list.
        /// </summary>
        private IList<LapDetailInfo> lapDetailInfo = new List<LapDetailInfo>();
        /// <summary>
        /// Non-null only for CustomTime splits with the AllIntervals filter, where it holds the
        /// non-rest rows. Null means the list shows no check boxes at all.
        /// </summary>
        private IList<LapDetailInfo> checkedRows;
        /// <summary>
        /// Replaced with an empty list on every GetLapDetails call and filled only for CustomTime
        /// splits.
        /// </summary>
        private IList<LapDetailInfo> allRecordedLaps = new List<LapDetailInfo>();
        /// <summary>
        /// Both static lists are filled once by the static constructor and shared by every
        /// instance.
        /// </summary>
        private static ICollection<ListColumnPreferences> allColumnPreferences;
        private static IList<ListColumnPreferences> defaultColumnPreferences;

        // The column for split speed may change to pace based on the user's preferences.
        // These columns stores appropriate text and changes that based on the preferences.
        private SpeedOrPaceColumn splitSpeedColumnInfo;
        /// <summary>
        /// All four speed-or-pace columns are also added to the available columns, and SetActivity
        /// hands each the current activity.
        /// </summary>
        private SpeedOrPaceColumn accumulatedSpeedColumnInfo;
        private SpeedOrPaceColumn speedChangeLastColumnInfo;
        private SpeedOrPaceColumn speedVsAvgColumnInfo;
        // We only want to show zeros for fractions of seconds when at least one interval
        // has a fraction of seconds. Otherwise we show whole seconds only.
        private bool hasFractionalSeconds;
        /// <summary>
        /// Passed to HeartRate.ToString for the four heart rate columns.
        /// </summary>
        private HeartRate.PercentTypes heartRatePercentType;
        // Workaround: A listbox always calls its selectionchanged event on checked change. The detail report 
        //             auto-select an interval when a checkbox is checked for a row. But if items are refreshed,
        //             it gets called twice, causing two changes in the graph and maximum min/max highlighting.
        //             An easy work-around is to add a flag while refreshing rows.
        private bool refreshingRows;

        /// <summary>
        /// Only matters for CustomTime splits; GetLapDetails ignores it for distance-based splits,
        /// and IsFiltered is false for them.
        /// </summary>
        public enum RowFilterType
        {
            AllIntervals = 0,
            RestIntervals = 1,
            ActiveIntervals = 2,
        }

        /// <summary>
        /// Order matters here. CreateAvailableColumns fills the four speed column fields, which
        /// SetActivity later dereferences, and the static constructor has already built
        /// DefaultColumnPreferences for VisibleColumns.
        /// </summary>
        public LapDetailList() {
            InitializeComponent();
            AvailableColumns = CreateAvailableColumns();
            VisibleColumns = DefaultColumnPreferences;
            labelProvider = new MyLabelProvider(this);
            LabelProvider = labelProvider;
            RowDataRenderer = new MyRowDataRenderer(this);
            ShowPlusMinus = false;
            // Lock Lap number and then the day within date column.
            NumLockedColumns = 2;
        }

        private void InitializeComponent() {
        }

        #region Properties
        [System.ComponentModel.Browsable(false),
        System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public ILogbook Logbook {
            get { return logbook; }
            set { SetLogbook(value); }
        }

        [System.ComponentModel.Browsable(false),
        System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public HeartRate.PercentTypes HeartRatePercentType {
            get { return heartRatePercentType; }
            // Returns early on an unchanged value to skip a repaint; a change only repaints, since
            // rows do not depend on this value.
            set {
                if(heartRatePercentType == value) return;
                heartRatePercentType = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Read-only; it changes only through SetData.
        /// </summary>
        public ActivitySplit.SplitTypes SplitType {
            get { return splitType; }
        }

        /// <summary>
        /// Read-only; it changes only through SetData.
        /// </summary>
        public RowFilterType RowFilter {
            get { return rowFilter; }
        }
        #endregion

        public IList<LapDetailInfo> LapDetailInfoRows {
            // Never returns null, even after SetData ran with a null activity.
            get { return lapDetailInfo ?? new List<LapDetailInfo>(); }
        }

        #region Data
        public IList<LapDetailInfo> AllRecordedLaps {
            // This is rough because it still may contain rest intervals.
            // Only used for map and elevation profile.
            get { return allRecordedLaps; }
        }

        public bool IsFiltered {
            // True only for CustomTime splits filtered to rest or active intervals. In that case
            // GetLapDetails appends a totals row as the last element, and cumulative columns sum
            // only laps of the same kind.
            get { return splitType == ActivitySplit.SplitTypes.CustomTime && (rowFilter == RowFilterType.ActiveIntervals || rowFilter == RowFilterType.RestIntervals); }
        }

        /// <summary>
        /// SetActivity must run first, and the split type and filter must be stored before
        /// GetLapDetails reads them. checkedRows is overwritten by reference on every call, and
        /// columns are refreshed before row data.
        /// </summary>
        public void SetData(IActivity activity, ActivitySplit.SplitTypes splitType, RowFilterType rowFilter) {
            SetActivity(activity);
            this.splitType = splitType;
            this.rowFilter = rowFilter;
            lapDetailInfo = GetLapDetails(ref checkedRows);
            RefreshColumns();
            RefreshRowData();
        }

        public override void UICultureChanged(System.Globalization.CultureInfo culture) {
            base.UICultureChanged(culture);
        }
        #endregion

        #region Column definition
        /// <summary>
        /// Each id must match across the column definitions, the preference list in the static
        /// constructor and the switch in MyLabelProvider.GetText. A mismatch leaves the column
        /// falling through to the base label provider.
        /// </summary>
        public class ColumnIds
        {
            public const string StartTime = "StartTime";
            public const string EndElapsed = "EndElapsed";
            public const string EndDistanceMeters = "EndDistanceMeters";
            public const string EndTime = "EndTime";  // Hidden
            public const string LapElapsed = "LapElapsed";
            public const string LapDistanceMeters = "LapDistanceMeters";
            public const string SplitSpeed = "SplitSpeed";
            public const string AccumulatedSpeed = "AccumulatedSpeed";
            public const string SpeedChangeLast = "SpeedChangeLast";
            public const string SpeedVsAverage = "SpeedVsAverage";
            public const string ElevationChange = "ElevationChange";
            public const string StartingHeartRate = "StartingHeartRate";
            public const string EndingHeartRate = "EndingHeartRate";
            public const string AverageHeartRate = "AverageHeartRate";
            public const string MaximumHeartRate = "MaximumHeartRate";
            public const string AverageCadence = "AverageCadence";
            public const string MaximumCadence = "MaximumCadence";
            public const string AveragePower = "AveragePower";
            public const string MaximumPower = "MaximumPower";
            // Notes column may have a comment button.
            public const string Notes = "Notes";
            public const string LapNumber = "LapNumber";
            public const string SwimLengths = "SwimLengths";
            public const string SwimTotalStrokes = "SwimTotalStrokes";
            public const string SwimAverageStrokes = "SwimAverageStrokes";
            public const string SwimStrokeType = "SwimStrokeType";
            public const string SwimSWOLF = "SwimSWOLF";
            public const string SwimEfficiency = "SwimEfficiency";
            public const string SwimStrokeRate = "SwimStrokeRate";
        }

        /// <summary>
        /// Lists every column id once with its default width, for a preferences editor to offer.
        /// </summary>
        public static ICollection<ListColumnPreferences> AllColumnPreferences {
            get { return allColumnPreferences; }
        }

        /// <summary>
        /// The eight columns shown until the user picks otherwise.
        /// </summary>
        public static IList<ListColumnPreferences> DefaultColumnPreferences {
            get { return defaultColumnPreferences; }
        }

        #region CreateAvailableColumns
        /// <summary>
        /// Besides returning the definitions, this assigns the four speed-or-pace column fields as
        /// a side effect. The swim columns pass the swimming category resource key as their third
        /// argument, where the other columns pass an empty string.
        /// </summary>
        private IList<IListColumnDefinition> CreateAvailableColumns() {
            IList<IListColumnDefinition> columns = new List<IListColumnDefinition>();

            // Using speed or pace is determined by preference.
            splitSpeedColumnInfo = new SpeedOrPaceColumn(ColumnIds.SplitSpeed, "Common_Label_SplitSpeed", "Common_Label_SplitPace", 70, StringAlignment.Far);
            accumulatedSpeedColumnInfo = new SpeedOrPaceColumn(ColumnIds.AccumulatedSpeed, "Common_Label_AccumulatedSpeed", "Common_Label_AccumulatedPace", 70, StringAlignment.Far);
            speedChangeLastColumnInfo = new SpeedOrPaceColumn(ColumnIds.SpeedChangeLast, "Common_Label_SpeedChangeLast", "Common_Label_PaceChangeLast", 96, StringAlignment.Far);
            speedVsAvgColumnInfo = new SpeedOrPaceColumn(ColumnIds.SpeedVsAverage, "Common_Label_SpeedVsAverage", "Common_Label_PaceVsAverage", 90, StringAlignment.Far);

            columns.Add(ListColumnInfo.TextFromResource(ColumnIds.StartTime, "Common_Label_StartTime", "", 70, StringAlignment.Far));
            columns.Add(ListColumnInfo.TextFromResource(ColumnIds.EndTime, "Common_Label_EndTime", "", 70, StringAlignment.Far));
            columns.Add(ListColumnInfo.TextFromResource(ColumnIds.EndElapsed, "Common_Label_Time", "", 70, StringAlignment.Far));
            columns.Add(ListColumnInfo.TextFromResource(ColumnIds.EndDistanceMeters, "Common_Label_Distance", "", 70, StringAlignment.Far));
            columns.Add(ListColumnInfo.TextFromResource(ColumnIds.LapElapsed, "Common_Label_SplitTime", "", 70, StringAlignment.Far));
            columns.Add(ListColumnInfo.TextFromResource(ColumnIds.LapDistanceMeters, "Common_Label_SplitDistance", "", 86, StringAlignment.Far));
            columns.Add(splitSpeedColumnInfo);
            columns.Add(accumulatedSpeedColumnInfo);
            columns.Add(speedChangeLastColumnInfo);
            columns.Add(speedVsAvgColumnInfo);
            columns.Add(ListColumnInfo.TextFromResource(ColumnIds.ElevationChange, "Common_Label_ElevationChange", "", 70, StringAlignment.Far));
            columns.Add(ListColumnInfo.TextFromResource(ColumnIds.StartingHeartRate, "Common_Label_StartingHR", "", 100, StringAlignment.Far));
            columns.Add(ListColumnInfo.TextFromResource(ColumnIds.EndingHeartRate, "Common_Label_EndingHR", "", 100, StringAlignment.Far));
            columns.Add(ListColumnInfo.TextFromResource(ColumnIds.AverageHeartRate, "Common_Label_AvgHR", "", 100, StringAlignment.Far));
            columns.Add(ListColumnInfo.TextFromResource(ColumnIds.MaximumHeartRate, "Common_Label_MaxHR", "", 100, StringAlignment.Far));
            columns.Add(ListColumnInfo.TextFromResource(ColumnIds.AverageCadence, "Common_Label_AvgCadence", "", 100, StringAlignment.Far));
            columns.Add(ListColumnInfo.TextFromResource(ColumnIds.MaximumCadence, "Common_Label_MaxCadence", "", 100, StringAlignment.Far));
            columns.Add(ListColumnInfo.TextFromResource(ColumnIds.AveragePower, "Common_Label_AvgPower", "", 100, StringAlignment.Far));
            columns.Add(ListColumnInfo.TextFromResource(ColumnIds.MaximumPower, "Common_Label_MaxPower", "", 100, StringAlignment.Far));
            columns.Add(ListColumnInfo.TextFromResource(ColumnIds.Notes, "Common_Label_Notes", "", 160, StringAlignment.Near));
            columns.Add(ListColumnInfo.TextFromResource(ColumnIds.LapNumber, "Common_Label_NumberSymbol", "", 30, StringAlignment.Center));
            columns.Add(ListColumnInfo.TextFromResource(ColumnIds.SwimLengths, "Common_Label_SwimLengths", "Data_ActivityCategory_MyActivities_Swimming_Name", 100, StringAlignment.Far));
            columns.Add(ListColumnInfo.TextFromResource(ColumnIds.SwimTotalStrokes, "Common_Label_SwimTotalStrokes", "Data_ActivityCategory_MyActivities_Swimming_Name", 100, StringAlignment.Far));
            columns.Add(ListColumnInfo.TextFromResource(ColumnIds.SwimAverageStrokes, "Common_Label_SwimAverageStrokes", "Data_ActivityCategory_MyActivities_Swimming_Name", 100, StringAlignment.Far));
            columns.Add(ListColumnInfo.TextFromResource(ColumnIds.SwimStrokeType, "Common_Label_SwimStrokeType", "Data_ActivityCategory_MyActivities_Swimming_Name", 100, StringAlignment.Center));
            columns.Add(ListColumnInfo.TextFromResource(ColumnIds.SwimSWOLF, "Common_Label_SwimSWOLF", "Data_ActivityCategory_MyActivities_Swimming_Name", 100, StringAlignment.Far));
            columns.Add(ListColumnInfo.TextFromResource(ColumnIds.SwimEfficiency, "Common_Label_SwimEfficiency", "Data_ActivityCategory_MyActivities_Swimming_Name", 100, StringAlignment.Far));
            columns.Add(ListColumnInfo.TextFromResource(ColumnIds.SwimStrokeRate, "Common_Label_SwimStrokeRate", "Data_ActivityCategory_MyActivities_Swimming_Name", 100, StringAlignment.Far));

            return columns;
        }
        #endregion

        #region Columns
        // The column preferences depend on the resources and the resources depend on the column
        // infos which depend on the preferences.
        static LapDetailList()
        {
            // All columns, used by talks preferences.
            allColumnPreferences = new List<ListColumnPreferences>();
            // Each of the 28 ids in ColumnIds appears here exactly once.
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.StartTime, 70));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.EndTime, 70));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.EndElapsed, 70));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.EndDistanceMeters, 70));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.LapElapsed, 70));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.LapDistanceMeters, 86));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.SplitSpeed, 70));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.AccumulatedSpeed, 70));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.SpeedChangeLast, 96));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.SpeedVsAverage, 90));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.ElevationChange, 70));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.StartingHeartRate, 100));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.EndingHeartRate, 100));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.AverageHeartRate, 100));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.MaximumHeartRate, 100));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.AverageCadence, 100));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.MaximumCadence, 100));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.AveragePower, 100));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.MaximumPower, 100));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Notes, 60));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.LapNumber, 30));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.SwimLengths, 100));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.SwimTotalStrokes, 100));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.SwimAverageStrokes, 100));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.SwimStrokeType, 100));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.SwimSWOLF, 100));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.SwimEfficiency, 100));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.SwimStrokeRate, 100));


            // Default columns.
            defaultColumnPreferences = ListColumnPreferences.PreferencesForIds(allColumnPreferences, new string[] {
                 ColumnIds.EndElapsed, ColumnIds.EndDistanceMeters, ColumnIds.LapElapsed, ColumnIds.LapDistanceMeters, ColumnIds.SplitSpeed, ColumnIds.SpeedChangeLast, ColumnIds.SpeedVsAverage, ColumnIds.ElevationChange
            });
        }
        #endregion
        #endregion

        #region IActivityDetailProviderControl Members
        /// <summary>
        /// Set only by GetLapDetails, and only for CustomTime splits. The label provider reads it
        /// to choose time formats and speed decimals.
        /// </summary>
        public bool HasFractionalSeconds {
            get { return hasFractionalSeconds; }
        }

        /// <summary>
        /// Lets code reacting to selection or check changes ignore the ones this list causes while
        /// rebinding rows.
        /// </summary>
        public bool IsRefreshingRows {
            get { return refreshingRows; }
        }

        /// <summary>
        /// Rebinds the rows built by GetLapDetails. When the activity, split type and filter match
        /// the last refresh, the same row index and top row are kept; otherwise the first row is
        /// selected.
        /// </summary>
        protected override void DoRefreshRowData() {
            // With nothing to show, the rows are cleared and the prior values stay untouched. The
            // next refresh therefore compares against the last refresh that had rows.
            if (activity == null || lapDetailInfo == null || lapDetailInfo.Count == 0) {
                ClearRowData();
                return;
            }

            // EndUpdate is called in the finally block only when BeginUpdate reported true, so the
            // two calls stay paired.
            bool didBeginUpdate = true;
            try {
                refreshingRows = true;
                didBeginUpdate = BeginUpdate();
                
                // A value of -1 means no row to select and no scroll position to restore.
                int entrySelect = -1;
                int entryTop = -1;
                // If the activity didn't change, but the split type changed, select the
                // interval that was selected before if possible.
                if(priorActivity == activity && priorSplitType == splitType && priorRowFilter == rowFilter) {
                    // Saves the scroll position so it can be restored after rebinding.
                    entryTop = TopRow;
                    // Takes the first LapDetailInfo among the selected items, if any.
                    LapDetailInfo priorSelect = Common.Visuals.Util.CollectionUtils.GetFirstItemOfType<LapDetailInfo>(SelectedItems);
                    if(priorSelect != null && RowData is IList<LapDetailInfo>) {
                        // The old selection is found by reference in the previous RowData, and its
                        // index is reused in the new list. For example, a selection at old index 3
                        // becomes new row 3 even when the row objects were rebuilt.
                        IList<LapDetailInfo> priorRange = (IList<LapDetailInfo>) RowData;
                        for(int i = 0; i < priorRange.Count && entrySelect == -1; ++i)
                            if(priorRange[i] == priorSelect)
                                entrySelect = i;
                    }
                }
                // Clamps to the last row. If the old list selected index 9 and the new list has 8
                // rows, row 7 is selected.
                if(entrySelect >= lapDetailInfo.Count)
                    entrySelect = lapDetailInfo.Count - 1;
                // However, if the activity changed, always select the first row, overwriting anything
                // that would have otherwise been done.
                if(entrySelect == -1 && lapDetailInfo.Count > 0)
                    entrySelect = 0;

                RowData = lapDetailInfo;
                // Check boxes appear only when GetLapDetails produced checked rows, which happens
                // only for CustomTime with AllIntervals.
                CheckBoxes = checkedRows != null;
                if(CheckBoxes) {
                    // Clears first so checks from the previous rows don't linger.
                    ClearAllChecked();
                    foreach(LapDetailInfo lap in checkedRows)
                        SetChecked(lap, true);
                }

                // The list is non-empty here, so entrySelect is at least 0 and one row is always
                // selected.
                SelectedItems = entrySelect != -1 ? new LapDetailInfo[] { lapDetailInfo[entrySelect] } : null;
                // EnsureVisible may scroll. When the view carries over, the saved TopRow is
                // applied afterwards so the user's scroll position wins.
                EnsureVisible(SelectedItems);
                if(entryTop != -1)
                    TopRow = entryTop;
                // Recorded only after a successful bind, for the comparison on the next refresh.
                priorActivity = activity;
                priorSplitType = splitType;
                priorRowFilter = rowFilter;
            } finally {
                // Reset in finally so an exception during the rebind cannot leave the flag set.
                refreshingRows = false;
                if(didBeginUpdate)
                    EndUpdate();
            }
        }

        #endregion

        #region Data
        internal IActivity Activity {
            get { return activity; }
        }

        /// <summary>
        /// Columns and rows are refreshed because heart rate text depends on the logbook's athlete.
        /// </summary>
        private void SetLogbook(ILogbook logbook) {
            this.logbook = logbook;
            RefreshColumns();
            RefreshRowData();
        }

        /// <summary>
        /// The handler is moved from the old activity to the new one, so only the shown activity's
        /// changes repaint this list. Null is allowed and simply leaves nothing subscribed.
        /// </summary>
        private void SetActivity(IActivity activity) {
            if(this.activity != null) {
                this.activity.PropertyChanged -= OnActivityPropertyChanged;
            }

            this.activity = activity;
            // The speed-or-pace columns receive the activity so their headings can follow it.
            this.splitSpeedColumnInfo.Activity = activity;
            this.accumulatedSpeedColumnInfo.Activity = activity;
            this.speedChangeLastColumnInfo.Activity = activity;
            this.speedVsAvgColumnInfo.Activity = activity;

            if(this.activity != null) {
                this.activity.PropertyChanged += OnActivityPropertyChanged;
            }
        }

        /// <summary>
        /// Builds the rows for the current activity, split type and row filter. As side effects it
        /// resets and sets checkedRows, hasFractionalSeconds and allRecordedLaps. It returns null
        /// when there is no activity.
        /// </summary>
        public IList<LapDetailInfo> GetLapDetails(ref IList<LapDetailInfo> checkedRows) {
            checkedRows = null;
            hasFractionalSeconds = false;
            allRecordedLaps = new List<LapDetailInfo>();
            if(activity == null) {
                return null;
            }

            // Lap data comes from the shared ActivityInfoCache rather than being computed here.
            ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(activity);
            IList<LapDetailInfo> returnList = null;

            switch(splitType) {
                case ActivitySplit.SplitTypes.CustomTime:
                    returnList = new List<LapDetailInfo>();

                    // Grab all laps with a positive value. Filter based on UI.
                    allRecordedLaps = activityInfo.RecordedLapDetailInfo;
                    // Keeps each recorded lap that matches the filter. For example, with laps
                    // active A, rest B, active C and the ActiveIntervals filter, the rows are A
                    // and C, then the active totals row is appended for three rows in all.
                    foreach(LapDetailInfo detail in allRecordedLaps) {
                        if (rowFilter == RowFilterType.AllIntervals ||
                            (rowFilter == RowFilterType.RestIntervals && detail.Rest) ||
                            (rowFilter == RowFilterType.ActiveIntervals && !detail.Rest)) {
                            returnList.Add(detail);
                        }
                    }
                    // The appended totals row is always last; IsActiveRestTotalsRow relies on that
                    // position.
                    if (rowFilter == RowFilterType.RestIntervals) {
                        returnList.Add(activityInfo.RestLapsTotalDetail);
                    } else if (rowFilter == RowFilterType.ActiveIntervals) {
                        returnList.Add(activityInfo.ActiveLapsTotalDetail);
                    }
                    // Only the unfiltered view gets check boxes, with every non-rest lap checked
                    // at the start.
                    if(rowFilter == RowFilterType.AllIntervals) {
                        checkedRows = new List<LapDetailInfo>();
                        foreach(LapDetailInfo detail in returnList) {
                            if(!detail.Rest)
                                checkedRows.Add(detail);
                        }
                    }

                    // Fractions are shown if any row, including a totals row, has a non-zero
                    // millisecond start time or lap time. For example, a lap elapsed of 1:05.250
                    // switches time formats to "0:00.00" and speeds to 2 decimals.
                    foreach(LapDetailInfo detail in returnList) {
                        if(detail.StartTime.Millisecond != 0 || detail.LapElapsed.Milliseconds != 0) {
                            hasFractionalSeconds = true;
                            break;
                        }
                    }
                    break;
                // The distance-based cases use the cache's list directly. They leave checkedRows
                // null, so no check boxes appear, and keep hasFractionalSeconds false.
                case ActivitySplit.SplitTypes.CustomDistance:
                    returnList = activityInfo.CustomDistanceLapDetailInfo;
                    break;
                default:
                    // The split type is turned into a length in meters for standard distance
                    // splits.
                    returnList = activityInfo.DistanceLapDetailInfo(ActivitySplit.MetersForSplitType(splitType));
                    break;
            }
            return returnList;
        }

        /// <summary>
        /// Property changes may arrive off the UI thread. Events before the handle exists are
        /// dropped, and others are re-posted asynchronously to the UI thread through BeginInvoke,
        /// re-entering this method.
        /// </summary>
        private void OnActivityPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            if(!IsHandleCreated) return;
            if(InvokeRequired) {
                MethodInvoker mi = delegate { OnActivityPropertyChanged(sender, e); };
                BeginInvoke(mi);
                return;
            }

            // A category change can alter the elevation, speed and distance units the label
            // provider reads from the activity.
            if(e.PropertyName == "Category") {

                // This will automatically refresh row data.
                RefreshColumns();
            }

            // Every property change repaints, since any lap value shown may have changed.
            Invalidate();
        }

        /// <summary>
        /// Compares by reference with the last row, and only while IsFiltered is true, because only
        /// filtered custom-time views append a totals row.
        /// </summary>
        private bool IsActiveRestTotalsRow(object element) {
            if(lapDetailInfo == null)
                return false;
            return IsFiltered && lapDetailInfo.Count > 0 && lapDetailInfo[lapDetailInfo.Count - 1] == element;
        }
        #endregion

        #region MyLabelProvider
        /// <summary>
        /// Produces cell text for each LapDetailInfo by column id, reading activity, filter,
        /// fractional-second and heart rate state from the owning list.
        /// </summary>
        class MyLabelProvider : DefaultLabelProvider
        {
            private LapDetailList tree;

            public MyLabelProvider(LapDetailList tree) {
                this.tree = tree;
            }

            // This depends on tree information, HasFractionalSeconds.
            private string TimeFormat {
                // The two formats are "0:00" without fractions and "0:00.00" with them.
                get {
                    if(!tree.HasFractionalSeconds)
                        return "0:00";
                    else
                        return "0:00.00";
                }
            }

            /// <summary>
            /// Speeds use 2 decimals when any lap has fractional seconds, otherwise none.
            /// </summary>
            private int SpeedDecimals {
                get {
                    if(!tree.HasFractionalSeconds)
                        return 0;
                    else
                        return 2;
                }
            }

            public override string GetText(object element, Column column) {
                // Rows render blank when there is no activity or the element is not a lap.
                if(Activity == null || !(element is LapDetailInfo)) return "";

                LapDetailInfo lapDetail = (LapDetailInfo) element;
                
                switch(column.Id) {
                    case LapDetailList.ColumnIds.StartTime:
                        // DateTime.MinValue marks an unknown start time, shown blank.
                        if (lapDetail.StartTime == DateTime.MinValue) {
                            return "";
                        }
                        // The lap time is shifted to the activity's local time before formatting.
                        DateTime startTime = Data.Activity.LocalTime(Activity, lapDetail.StartTime);
                        return startTime.ToShortTimeString();
                    case LapDetailList.ColumnIds.EndTime:
                        if (lapDetail.EndTime == DateTime.MinValue) {
                            return "";
                        }
                        return Data.Activity.LocalTime(Activity, lapDetail.EndTime).ToShortTimeString();
                    case LapDetailList.ColumnIds.EndElapsed:
                        return EndElapsedText(lapDetail);
                    case LapDetailList.ColumnIds.EndDistanceMeters:
                        float distanceMeters = lapDetail.EndDistanceMeters;
                        // When filtered, the distance is the running total of laps of this row's
                        // kind, not the activity's running distance.
                        if(IsSplitListFiltered)
                            distanceMeters = EndDistanceMetersThisType(lapDetail);
                        return DistanceText(distanceMeters);
                    case LapDetailList.ColumnIds.LapElapsed:
                        return Time.ToString(lapDetail.LapElapsed, TimeFormat);
                    case LapDetailList.ColumnIds.LapDistanceMeters:
                        return DistanceText(lapDetail.LapDistanceMeters);
                    case LapDetailList.ColumnIds.SplitSpeed:
                        // Split speed comes from the lap's own distance and elapsed time, in the
                        // category's speed units.
                        return TextUtils.ToSpeedText(lapDetail.LapDistanceMeters, lapDetail.LapElapsed, SpeedUnits, SpeedLength(SpeedUnits), SpeedDecimals);
                    case LapDetailList.ColumnIds.AccumulatedSpeed:
                        return AccumulatedSpeedText(lapDetail);
                    case LapDetailList.ColumnIds.SpeedChangeLast:
                        return SpeedChangeLastText(lapDetail);
                    case LapDetailList.ColumnIds.SpeedVsAverage:
                        return SpeedVsAverageText(lapDetail);
                    case LapDetailList.ColumnIds.ElevationChange:
                        return ElevationChangeText(lapDetail);
                    case LapDetailList.ColumnIds.StartingHeartRate:
                        // The athlete is null when no logbook is set.
                        return HeartRate.ToString((float)lapDetail.StartingHeartRatePerMinute, LogbookAthlete, HeartRatePercentType, false, true);
                    case LapDetailList.ColumnIds.EndingHeartRate:
                        return HeartRate.ToString((float)lapDetail.EndingHeartRatePerMinute, LogbookAthlete, HeartRatePercentType, false, true);
                    case LapDetailList.ColumnIds.AverageHeartRate:
                        return HeartRate.ToString((float)lapDetail.AverageHeartRatePerMinute, LogbookAthlete, HeartRatePercentType, false, true);
                    case LapDetailList.ColumnIds.MaximumHeartRate:
                        return HeartRate.ToString((float)lapDetail.MaximumHeartRatePerMinute, LogbookAthlete, HeartRatePercentType, false, true);
                    case LapDetailList.ColumnIds.AverageCadence:
                        // Cadence and power are shown with one decimal.
                        return TextUtils.ToString(lapDetail.AverageCadencePerMinute, "0.0");
                    case LapDetailList.ColumnIds.MaximumCadence:
                        return TextUtils.ToString(lapDetail.MaximumCadencePerMinute, "0.0");
                    case LapDetailList.ColumnIds.AveragePower:
                        return TextUtils.ToString(lapDetail.AveragePowerWatts, "0.0");
                    case LapDetailList.ColumnIds.MaximumPower:
                        return TextUtils.ToString(lapDetail.MaximumPowerWatts, "0.0");
                    case LapDetailList.ColumnIds.Notes:
                        return lapDetail.Notes;
                    case LapDetailList.ColumnIds.LapNumber:
                        // The totals row has no lap number of its own.
                        return IsActiveRestTotalsRow(lapDetail) ? "" : lapDetail.LapNumber.ToString();
                    case LapDetailList.ColumnIds.SwimLengths:
                    case LapDetailList.ColumnIds.SwimTotalStrokes:
                    case LapDetailList.ColumnIds.SwimAverageStrokes:
                    case LapDetailList.ColumnIds.SwimStrokeType:
                    case LapDetailList.ColumnIds.SwimSWOLF:
                    case LapDetailList.ColumnIds.SwimEfficiency:
                    case LapDetailList.ColumnIds.SwimStrokeRate:
                        // All swim columns share one helper that handles empty and rest laps once.
                        return SwimTextValue(column.Id, lapDetail);

                    default:
                        // Ids not handled above go to the base provider.
                        return base.GetText(element, column);
                }
            }

            /// <summary>
            /// The elapsed column's hour digits come from the largest time the column can show, so
            /// all rows share one width. That size is the activity time, or in filtered views the
            /// filter's totals time, raised to the last recorded lap's end time if that is longer.
            /// </summary>
            private string EndElapsedText(LapDetailInfo lapDetail) {
                ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(Activity);
                TimeSpan timeBase = activityInfo.Time;
                TimeSpan timeElapsed = lapDetail.EndElapsed;
                // Without recorded laps, the activity time alone decides the width.
                if(activityInfo.RecordedLapDetailInfo.Count > 0) {
                    TimeSpan lapTime = activityInfo.RecordedLapDetailInfo[activityInfo.RecordedLapDetailInfo.Count - 1].EndElapsed;
                    // When filtered, both the width base and the shown value switch to sums over
                    // laps of the same kind.
                    if(IsSplitListFiltered) {
                        if(this.RowFilter == RowFilterType.ActiveIntervals) {
                            timeBase = activityInfo.ActiveLapsTotalDetail.LapElapsed;
                        } else if(this.RowFilter == RowFilterType.RestIntervals) {
                            timeBase = activityInfo.RestLapsTotalDetail.LapElapsed;
                        }
                        timeElapsed = EndElapsedThisType(lapDetail);
                    }
                    if(lapTime > timeBase)
                        timeBase = lapTime;
                }
                // For a base under 1 hour the format is ":0:00", from 1 to under 10 hours it is
                // "0:0:00", and from 10 hours it is "00:0:00", with ".00" added when fractions are
                // shown.
                int hours = 0;
                if(timeBase.TotalHours >= 1)
                    hours++;
                if(timeBase.TotalHours >= 10)
                    hours++;
                string format = tree.HasFractionalSeconds ? ".00" : "";
                return Time.ToString(timeElapsed, new string('0', hours) + ":0:00" + format);
            }

            // Column can be just the end elapsed for this rest or lap duration only.
            // Because insights can filter based on the type, need to manually compute the
            // elapsed for just that type.
            private TimeSpan EndElapsedThisType(LapDetailInfo lapDetail) {
                // Walks back along PriorLap from this lap, summing the elapsed times of laps with
                // the same Rest flag, this lap included. For example, active 5:00, rest 1:00 and
                // active 4:00 give 9:00 for the third lap.
                TimeSpan elapsed = TimeSpan.Zero;
                bool rest = lapDetail.Rest;
                for(; lapDetail != null; lapDetail = lapDetail.PriorLap) {
                    if(lapDetail.Rest == rest)
                        elapsed = elapsed.Add(lapDetail.LapElapsed);
                }
                return elapsed;
            }

            // Column can be just the end elapsed for this rest or lap duration only.
            // Because insights can filter based on the type, need to manually compute the
            // distance for just that type.
            private float EndDistanceMetersThisType(LapDetailInfo lapDetail) {
                // Same walk as EndElapsedThisType, summing distances in a double and casting the
                // total to float. For example, active 1000 m, rest 50 m and active 800 m give 1800
                // m for the third lap.
                double distance = 0;
                bool rest = lapDetail.Rest;
                for(; lapDetail != null; lapDetail = lapDetail.PriorLap) {
                    if(lapDetail.Rest == rest)
                        distance += lapDetail.LapDistanceMeters;
                }
                return (float)distance;
            }

            /// <summary>
            /// Average speed from the start to the end of this lap; in filtered views it uses only
            /// laps of the same kind.
            /// </summary>
            private string AccumulatedSpeedText(LapDetailInfo lapDetail) {
                float distanceMeters = lapDetail.EndDistanceMeters;
                TimeSpan elapsed = lapDetail.EndElapsed;
                if(IsSplitListFiltered) {
                    distanceMeters = EndDistanceMetersThisType(lapDetail);
                    elapsed = EndElapsedThisType(lapDetail);
                }

                return TextUtils.ToSpeedText(distanceMeters, elapsed, SpeedUnits, SpeedLength(SpeedUnits), SpeedDecimals);
            }

            /// <summary>
            /// This element allows different text based on the user preferences.
            /// </summary>
            private string SpeedChangeLastText(LapDetailInfo lapDetail) {
                // Compares this lap's speed with the previous lap's, which in filtered views is
                // the previous lap of the same kind. The first row, or any lap lacking positive
                // elapsed on either side, shows blank. For example, 1000 m in 250 s (4 m/s)
                // followed by 1000 m in 200 s (5 m/s) passes 4 and 5 to ToSpeedChangeText.
                LapDetailInfo lastDetail = lapDetail.PriorLap;
                if(IsSplitListFiltered) {
                    while(lastDetail != null && lastDetail.Rest != lapDetail.Rest)
                        lastDetail = lastDetail.PriorLap;
                }
                if(lastDetail != null) {
                    if(lastDetail.LapElapsed.TotalSeconds > 0) {
                        if(lapDetail.LapElapsed.TotalSeconds > 0) {
                            double speed = lapDetail.LapDistanceMeters / lapDetail.LapElapsed.TotalSeconds;
                            double speedLast = lastDetail.LapDistanceMeters / lastDetail.LapElapsed.TotalSeconds;
                            return TextUtils.ToSpeedChangeText(speedLast, speed,
                                SpeedUnits, SpeedLength(SpeedUnits), 2);
                        }
                    }
                }
                return "";
            }

            /// <summary>
            /// This element allows different text based on the user preferences.
            /// </summary>
            private string SpeedVsAverageText(LapDetailInfo lapDetail) {
                // The totals row is the average itself, so comparing it would be meaningless.
                if(this.IsActiveRestTotalsRow(lapDetail))
                    return "";
                ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(this.Activity);
                // The baseline is the whole activity's average speed, or in filtered views the
                // matching totals row's distance over its time.
                double timeSeconds = activityInfo.Time.TotalSeconds;
                double distanceMeters = activityInfo.DistanceMeters;
                if(IsSplitListFiltered) {
                    if(this.RowFilter == RowFilterType.ActiveIntervals) {
                        timeSeconds = activityInfo.ActiveLapsTotalDetail.LapElapsed.TotalSeconds;
                        distanceMeters = activityInfo.ActiveLapsTotalDetail.LapDistanceMeters;
                    } else if(this.RowFilter == RowFilterType.RestIntervals) {
                        timeSeconds = activityInfo.RestLapsTotalDetail.LapElapsed.TotalSeconds;
                        distanceMeters = activityInfo.RestLapsTotalDetail.LapDistanceMeters;
                    }
                }
                // Both times must be positive to avoid dividing by zero. For example, a 5 km
                // activity in 1500 s averages about 3.33 m/s, and a 1000 m lap in 250 s (4 m/s) is
                // compared against that.
                if(timeSeconds > 0) {
                    if(lapDetail.LapElapsed.TotalSeconds > 0) {
                        double speed = lapDetail.LapDistanceMeters / lapDetail.LapElapsed.TotalSeconds;
                        double speedAverage = distanceMeters / timeSeconds;
                        return TextUtils.ToSpeedChangeText(speedAverage, speed, SpeedUnits, SpeedLength(SpeedUnits), 2);
                    }
                }
                return "";
            }

            private string ElevationChangeText(LapDetailInfo lapDetail) {
                // NaN marks an unknown elevation change and shows blank. Positive values get an
                // explicit "+", and zero or negative values are formatted as they are, with no
                // decimals.
                if(float.IsNaN(lapDetail.ElevationChangeMeters)) return "";
                double valueConverted = Length.Convert(lapDetail.ElevationChangeMeters, Length.Units.Meter, ElevationUnits);
                if(valueConverted > 0)
                    return "+" + Length.ToString(valueConverted, ElevationUnits, "N0");
                else
                    return Length.ToString(valueConverted, ElevationUnits, "N0");
            }

            /// <summary>
            /// Distances are converted from meters to the units chosen for this split type and
            /// activity.
            /// </summary>
            private string DistanceText(double meters) {
                Length.Units units = DistanceUnits;
                return Length.ToString(Length.Convert(meters, Length.Units.Meter, units), units);
            }

            #region Properties
            /// <summary>
            /// These properties forward to the owning list so text always reflects its current
            /// state.
            /// </summary>
            private IActivity Activity {
                get { return tree.Activity; }
            }

            public ActivitySplit.SplitTypes SplitType {
                get { return tree.SplitType; }
            }

            public RowFilterType RowFilter {
                get { return tree.RowFilter; }
            }

            private bool IsSplitListFiltered {
                get { return tree.IsFiltered; }
            }

            private bool IsActiveRestTotalsRow(LapDetailInfo lapDetail) {
                return tree.IsActiveRestTotalsRow(lapDetail);
            }

            /// <summary>
            /// Each unit property falls back to a default when there is no activity.
            /// </summary>
            private Length.Units DistanceUnits {
                get { return Activity == null ? Length.Units.Meter : ActivitySplit.DistanceUnits(SplitType, Activity); }
            }

            private Length.Units ElevationUnits {
                get { return Activity == null ? Length.Units.Meter : Activity.Category.ElevationUnits; }
            }

            private Speed.Units SpeedUnits {
                get { return Activity == null ? Speed.Units.Speed : Activity.Category.SpeedUnits; }
            }

            private Length SpeedLength(Speed.Units speedUnits) {
                return Activity == null ? ActivityCategory.DefaultSpeedLength : ActivitySplit.SpeedLength(speedUnits, SplitType, Activity);
            }

            /// <summary>
            /// Null when no logbook is set, which the heart rate formatting receives as is.
            /// </summary>
            private IAthlete LogbookAthlete {
                get { return tree.Logbook == null ? null : tree.Logbook.Athlete; }
            }

            private HeartRate.PercentTypes HeartRatePercentType {
                get { return tree.HeartRatePercentType; }
            }

            /// <summary>
            /// Laps without pool lengths show blank, and rest laps show "-" in every swim column.
            /// Stroke rate shows blank when the computed value is NaN.
            /// </summary>
            private string SwimTextValue(string columnId, LapDetailInfo lapDetail) {
                if(lapDetail.PoolLengths.Count == 0) {
                    return "";
                }

                if(lapDetail.Rest) {
                    return "-";
                }

                int value;
                switch(columnId) {
                    case LapDetailList.ColumnIds.SwimLengths:
                        value = Data.LapPoolLengths.SwimLengths(lapDetail.PoolLengths);
                        return value.ToString();
                    case LapDetailList.ColumnIds.SwimTotalStrokes:
                        return Data.LapPoolLengths.TotalStrokes(lapDetail.PoolLengths).ToString();
                    case LapDetailList.ColumnIds.SwimAverageStrokes:
                        double doubleValue = Data.LapPoolLengths.AverageStrokesPerLength(lapDetail.PoolLengths);
                        return doubleValue.ToString();
                    case LapDetailList.ColumnIds.SwimStrokeType:
                        return SwimStroke.Label(Data.LapPoolLengths.StrokeType(lapDetail.PoolLengths));
                    case LapDetailList.ColumnIds.SwimSWOLF:
                        doubleValue = Data.LapPoolLengths.AverageSWOLF(lapDetail.PoolLengths);
                        return doubleValue.ToString();
                    case LapDetailList.ColumnIds.SwimEfficiency:
                        return Data.LapPoolLengths.AverageEfficiency(lapDetail.PoolLengths).ToString();
                    case LapDetailList.ColumnIds.SwimStrokeRate:
                        doubleValue = Data.LapPoolLengths.StrokeRate(lapDetail.PoolLengths);
                        if(!double.IsNaN(doubleValue)) {
                            return doubleValue.ToString();
                        }
                        break;
                    default:
                        return "";
                }
                return "";
            }
            #endregion
        }
        #endregion

        #region MyRowDataRenderer
        /// <summary>
        /// Marks the totals row of a filtered view with a shaded line below it and bold text; all
        /// other rows keep the default look.
        /// </summary>
        class MyRowDataRenderer : DefaultRowDataRenderer
        {
            LapDetailList list;

            public MyRowDataRenderer(LapDetailList list) : base(list) { this.list = list; }

            /// <summary>
            /// Only the totals row, as identified by IsActiveRestTotalsRow, gets a decoration.
            /// </summary>
            protected override RowDecoration GetRowDecoration(object element) {
                if(list.IsActiveRestTotalsRow(element))
                    return RowDecoration.ShadedBelow;
                return RowDecoration.None;
            }

            /// <summary>
            /// Only the totals row is bold; other cells keep the base style.
            /// </summary>
            protected override FontStyle GetCellFontStyle(object element, Column column) {
                if(list.IsActiveRestTotalsRow(element))
                    return FontStyle.Bold;
                return base.GetCellFontStyle(element, column);
            }
        }
        #endregion
    }
}
