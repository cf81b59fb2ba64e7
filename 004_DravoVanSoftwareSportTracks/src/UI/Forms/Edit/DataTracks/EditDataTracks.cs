/*
 * Edits the numeric data tracks of an activity on a working copy and writes them back only when OK
 * is pressed. Setting Activity copies the activity, turns any GPS route elevation into an editable
 * elevation series, and loads every track into `dataSeries` with a false `trackChanged` flag. Each
 * edit acts on the track named by `currentDataTrack`. Add, remove, trim, reset, import and
 * start-time shifts mostly finish in RefreshChartWithNewDataSeries, which keeps the start time
 * consistent, pushes the series into the working activity and refreshes the controls. A start-time
 * shift lives only in `trackStartTime` until StoreStartTime rebuilds the series, which happens on
 * a track switch and on OK. SaveChanges then copies every series, with empty ones as null, into
 * the original activity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using DravoVanSoftware.SportTracks;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.UI.Forms.Edit.DataTracks
{
   /// <summary>
   /// Provides the GUI for editing data tracks
   /// </summary>
   public partial class EditDataTracks : System.Windows.Forms.Form
   {
      /// <summary>
      /// Data tracks that can be edited
      /// </summary>
      private enum DataTrack
      {
         /// <summary>
         /// Elevation
         /// </summary>
         Elevation,
         /// <summary>
         /// Distance
         /// </summary>
         Distance,
         /// <summary>
         /// Heart rate
         /// </summary>
         HeartRate,
         /// <summary>
         /// Cadence
         /// </summary>
         Cadence,
         /// <summary>
         /// Power
         /// </summary>
         Power,
         /// <summary>
         /// Temperature
         /// </summary>
         Temperature,
         /// <summary>
         /// Vertical oscillation
         /// </summary>
         VerticalOscillation,
         /// <summary>
         /// Ground contact time
         /// </summary>
         GroundContactTime,
         /// <summary>
         /// Power balance
         /// </summary>
         PowerBalance,
         /// <summary>
         /// Total hemoglobin concentration
         /// </summary>
         TotalHemoglobinConcentration,
         /// <summary>
         /// Saturated hemoglobin percent
         /// </summary>
         SaturatedHemoglobinPercent
      };

      /// <summary>
      /// Delay before the first repeat while a move button is held; after that each tick waits
      /// RepeatIntervalMs. Holding for 2 s gives one move on press, one at 800 ms, then one every
      /// 60 ms: about 1 + 1 + (2000 - 800) / 60 = 22 seconds of shift.
      /// </summary>
      private const int StartIntervalMs = 800;
      private const int RepeatIntervalMs = 60;

      /// <summary>
      /// Key into dataSeries, chartTypes, trackChanged and dataTrackLabels; every edit and refresh
      /// reads or replaces the series stored under this key.
      /// </summary>
      private DataTrack currentDataTrack = DataTrack.HeartRate;
      /// <summary>
      /// The data track that is preferred by the user (may not have any data)
      /// </summary>
      private static DataTrack preferredDataTrack = DataTrack.HeartRate;

      /// <summary>
      /// The window size
      /// </summary>
      private static Size windowSize = new Size( 650, 470 );

      /// <summary>
      /// True to show the heart rate zone band
      /// </summary>
      private static bool showHRZoneChartBand = false;

      /// <summary>
      /// Set only by ThemeChanged; OnPaint and the child dialogs and popups receive this value,
      /// which stays null until ThemeChanged has been called.
      /// </summary>
      private ITheme theme;
      /// <summary>
      /// The activity passed to the Activity setter; nothing is written into it except by
      /// SaveChanges.
      /// </summary>
      private IActivity originalActivity;
      /// <summary>
      /// Working copy shown by the chart; SetDataSeries pushes each edited series into the matching
      /// property of this copy.
      /// </summary>
      private IActivity activity;
      /// <summary>
      /// Start time shown in txtStartTime for the current track, in universal time. It can differ
      /// from the series' own start until StoreStartTime applies it; MinValue means the track has
      /// no data and disables the start-time and duration boxes.
      /// </summary>
      private DateTime trackStartTime = DateTime.MinValue;
      // The series' own start when trackStartTime was last taken from it.
      private DateTime seriesStartTime = DateTime.MinValue;
      /// <summary>
      /// Filled in the constructor for every DataTrack member, because the data track popup looks
      /// up a label for each enum value.
      /// </summary>
      private Dictionary<DataTrack, string> dataTrackLabels = new Dictionary<DataTrack, string>();
      /// <summary>
      /// Filled by the Activity setter with one non-null series per DataTrack, so
      /// SelectedDataSeries and the refresh methods can only run after Activity has been set.
      /// </summary>
      private Dictionary<DataTrack, INumericTimeDataSeries> dataSeries = new Dictionary<DataTrack, INumericTimeDataSeries>();
      /// <summary>
      /// Filled in the constructor; RefreshChart reads the chart type for the current track from
      /// here.
      /// </summary>
      private Dictionary<DataTrack, ActivityChartBase.ChartType> chartTypes = new Dictionary<DataTrack, ActivityChartBase.ChartType>();
      /// <summary>
      /// True once the track has been edited; it enables the Reset button and, in
      /// RefreshChartWithNewDataSeries, keeps a pending start-time shift across edits.
      /// </summary>
      private Dictionary<DataTrack, bool> trackChanged = new Dictionary<DataTrack, bool>();
      /// <summary>
      /// Range chosen in the chart, set by chart_SelectedTrackTimeChanged. MinValue for the start
      /// means no selection and leaves the Remove button disabled.
      /// </summary>
      private DateTime selectedChartStartTime = DateTime.MinValue;
      private DateTime selectedChartEndTime = DateTime.MinValue;

      /// <summary>
      /// Seconds added per timer tick: -1 for the earlier button, +1 for the later one.
      /// </summary>
      private int repeatValue;

      /// <summary>
      /// Sets up text, images and tooltips, attaches every event handler, and fills the label and
      /// chart type tables. It also saves the plugin-wide heart rate zone band setting so OK and
      /// Cancel can restore it. The form size comes from the static windowSize, so a resized window
      /// reopens at that size.
      /// </summary>
      public EditDataTracks()
      {
         InitializeComponent();

         Icon = Properties.Resources.Icon_16_EditLine;
         Text = Properties.Resources.UI_Forms_Edit_DataTracks_EditDataTracks_Title;

         labelDataTrack.Text = Properties.Resources.UI_Forms_Edit_DataTracks_EditDataTracks_labelDataTrack_Text;
         labelStartTime.Text = CommonResources.Text.LabelStartTime + ":";
         labelDuration.Text = CommonResources.Text.LabelDuration + ":";
         toolTip.SetToolTip( btnAdd, CommonResources.Text.ActionAdd );
         toolTip.SetToolTip( btnRemove, CommonResources.Text.ActionRemove );
         toolTip.SetToolTip( btnTrim, Properties.Resources.UI_Forms_Edit_DataTracks_EditDataTracks_btnTrim_Tooltip );
         toolTip.SetToolTip( btnReset, Properties.Resources.UI_Views_Settings_Page_Display_ThemesPage_btnResetTheme_Text );
         toolTip.SetToolTip( btnImport, CommonResources.Text.ActionImport );
         toolTip.SetToolTip( btnExport, CommonResources.Text.ActionExport );
         toolTip.SetToolTip( btnCenter, Properties.Resources.Common_Action_FitToWindow );
         toolTip.SetToolTip( btnZoomIn, CommonResources.Text.ActionZoomIn );
         toolTip.SetToolTip( btnZoomOut, CommonResources.Text.ActionZoomOut );

         btnRemove.CenterImage = CommonResources.Images.Delete16;
         btnAdd.CenterImage = CommonResources.Images.DocumentAdd16;
         btnImport.CenterImage = CommonResources.Images.Import16;
         btnExport.CenterImage = CommonResources.Images.Export16;

         btnMoveOneSecondEarlier.CenterImage = CommonResources.Images.StepLeft16;
         btnMoveOneSecondLater.CenterImage = CommonResources.Images.StepRight16;
         btnReset.LeftImage = CommonResources.Images.Undo16;

         btnOk.Text = CommonResources.Text.ActionOk;
         btnCancel.Text = CommonResources.Text.ActionCancel;

         // The handlers are attached here in code; the designer file sets only layout and
         // appearance.
         txtDataTrack.ButtonClick += new EventHandler( txtDataTrack_ButtonClick );
         txtStartTime.Validated += new EventHandler( txtStartTime_Validated );
         btnMoveOneSecondEarlier.MouseDown += new MouseEventHandler( btnMoveOneSecondEarlier_MouseDown );
         btnMoveOneSecondEarlier.MouseUp += new MouseEventHandler( btnMoveOneSecond_MouseUp );
         btnMoveOneSecondLater.MouseDown += new MouseEventHandler( btnMoveOneSecondLater_MouseDown );
         btnMoveOneSecondLater.MouseUp += new MouseEventHandler( btnMoveOneSecond_MouseUp );
         timerMoveStartTime.Tick += new EventHandler( timerMoveStartTime_Tick );
         btnAdd.Click += new EventHandler( btnAdd_Click );
         btnRemove.Click += new EventHandler( btnRemove_Click );
         btnTrim.Click += new EventHandler( btnTrim_Click );
         btnReset.Click += new EventHandler( btnReset_Click );
         btnImport.Click += new EventHandler( btnImport_Click );
         btnExport.Click += new EventHandler( btnExport_Click );
         btnZoneBands.Click += new EventHandler( btnZoneBands_Click );
         btnCenter.Click += new EventHandler( btnCenter_Click );
         btnZoomIn.Click += new EventHandler( btnZoomIn_Click );
         btnZoomOut.Click += new EventHandler( btnZoomOut_Click );

         chart.SelectedTrackTimeChanged += new ActivityChartBase.SelectedTimeChangedHandler( chart_SelectedTrackTimeChanged );
         chart.MovingData += new ChartBase.MovingDataHandler( chart_MovingData );

         btnOk.Click += new EventHandler(btnOk_Click);
         btnCancel.Click += new EventHandler(btnCancel_Click);

         // Each DataTrack needs an entry, since txtDataTrack_ButtonClick indexes this table for
         // every enum value.
         dataTrackLabels.Add( DataTrack.Elevation, CommonResources.Text.LabelElevation );
         dataTrackLabels.Add( DataTrack.Distance, CommonResources.Text.LabelDistance );
         dataTrackLabels.Add( DataTrack.HeartRate, CommonResources.Text.LabelHeartRate );
         dataTrackLabels.Add( DataTrack.Cadence, CommonResources.Text.LabelCadence );
         dataTrackLabels.Add( DataTrack.Power, CommonResources.Text.LabelPower );
         dataTrackLabels.Add( DataTrack.Temperature, CommonResources.Text.LabelTemperature );
         dataTrackLabels.Add( DataTrack.VerticalOscillation, CommonResources.Text.LabelVerticalOscillation );
         dataTrackLabels.Add( DataTrack.GroundContactTime, CommonResources.Text.LabelGroundContactTime );
         dataTrackLabels.Add( DataTrack.PowerBalance, CommonResources.Text.LabelPowerBalance );
         dataTrackLabels.Add( DataTrack.TotalHemoglobinConcentration, CommonResources.Text.LabelTotalHemoglobinConcentration );
         dataTrackLabels.Add( DataTrack.SaturatedHemoglobinPercent, CommonResources.Text.LabelSaturatedHemoglobinPercent );

         // Each DataTrack needs an entry, since RefreshChart indexes this table with
         // currentDataTrack.
         chartTypes.Add( DataTrack.Elevation, ActivityChartBase.ChartType.ElevationDataTrack );
         chartTypes.Add( DataTrack.Distance, ActivityChartBase.ChartType.DistanceDataTrack );
         chartTypes.Add( DataTrack.HeartRate, ActivityChartBase.ChartType.HeartRateDataTrack );
         chartTypes.Add( DataTrack.Cadence, ActivityChartBase.ChartType.CadenceDataTrack );
         chartTypes.Add( DataTrack.Power, ActivityChartBase.ChartType.PowerDataTrack );
         chartTypes.Add( DataTrack.Temperature, ActivityChartBase.ChartType.TemperatureDataTrack );
         chartTypes.Add( DataTrack.VerticalOscillation, ActivityChartBase.ChartType.VerticalOscillationDataTrack );
         chartTypes.Add( DataTrack.GroundContactTime, ActivityChartBase.ChartType.GroundContactTimeDataTrack );
         chartTypes.Add( DataTrack.PowerBalance, ActivityChartBase.ChartType.PowerBalanceDataTrack );
         chartTypes.Add( DataTrack.TotalHemoglobinConcentration, ActivityChartBase.ChartType.TotalHemoglobinConcentrationDataTrack );
         chartTypes.Add( DataTrack.SaturatedHemoglobinPercent, ActivityChartBase.ChartType.SaturatedHemoglobinPercentDataTrack );

         // Save the current HR zone band state before any editing is done
         showHRZoneChartBand = ActivitiesPlugin.Instance.ShowHeartRateZoneChartBand;

         // Don't allow distance editing yet...we need timestamps for the distance tracks
         chart.ReadOnly = ( currentDataTrack == DataTrack.Distance );

         // Reset
         btnRemove.Enabled = false;
         // windowSize is written back from Size in both btnOk_Click and btnCancel_Click.
         Size = windowSize;
      }

      /// <summary>
      /// Initializes this control's data
      /// </summary>
      public IActivity Activity
      {
         // Copies the given activity, loads the series for every track, picks the track to show,
         // then binds the chart and refreshes. dataSeries.Add and trackChanged.Add throw on a key
         // that is already present, so this setter can run only once per form.
         set
         {
            // Kept so SaveChanges, Reset, HasGPSRoute and the local/universal time conversions can
            // refer to the unedited activity.
            originalActivity = value;

            // Start with a duplicate activity...if user cancels, the original
            // activity won't have been modified
            activity = new Activity();
            // All later edits go to this copy; the original receives data only in SaveChanges.
            DravoVanSoftware.SportTracks.Data.Activity.CopyTo( originalActivity, activity );
            // With a route, elevation is taken from the route points into ElevationMetersTrack and
            // the copy's route is cleared, so the chart shows elevation as an ordinary editable
            // track. HasGPSRoute reads originalActivity, so it still reports the route after this.
            if ( activity.GPSRoute != null && activity.GPSRoute.Count > 0 )
            {
               activity.ElevationMetersTrack = GetGPSRouteElevationTrack( activity );
               activity.GPSRoute = null;
            }

            // Initialize data series' for all data tracks
            AddDataSeries( DataTrack.Elevation, activity.ElevationMetersTrack );
            // AddDataSeries stores an empty series for a missing track, so no entry in dataSeries
            // is null.
            AddDataSeries( DataTrack.Distance, activity.DistanceMetersTrack );
            AddDataSeries( DataTrack.HeartRate, activity.HeartRatePerMinuteTrack );
            AddDataSeries( DataTrack.Cadence, activity.CadencePerMinuteTrack );
            AddDataSeries( DataTrack.Power, activity.PowerWattsTrack );
            AddDataSeries( DataTrack.Temperature, activity.TemperatureCelsiusTrack );
            AddDataSeries( DataTrack.VerticalOscillation, activity.VerticalOscillationMillimetersTrack );
            AddDataSeries( DataTrack.GroundContactTime, activity.GroundContactTimeMillisecondsTrack );
            AddDataSeries( DataTrack.PowerBalance, activity.LeftPowerPercentTrack );
            AddDataSeries( DataTrack.TotalHemoglobinConcentration, activity.TotalHemoglobinConcentrationTrack );
            AddDataSeries( DataTrack.SaturatedHemoglobinPercent, activity.SaturatedHemoglobinPercentTrack );

            // Start with the track chosen last time. If it is empty, fall back to heart rate, then
            // to elevation. For example, with Power preferred but empty, heart rate empty and 100
            // elevation points, Elevation is shown. If all three are empty, the empty preferred
            // track stays selected.
            currentDataTrack = preferredDataTrack;
            if ( dataSeries[currentDataTrack].Count == 0 )
            {
               if ( dataSeries[DataTrack.HeartRate].Count > 0 )
               {
                  currentDataTrack = DataTrack.HeartRate;
               }
               else if ( dataSeries[DataTrack.Elevation].Count > 0 )
               {
                  currentDataTrack = DataTrack.Elevation;
               }
            }

            // The chart must have the working activity before RefreshAll sets the chart type and
            // range on it.
            chart.SetActivity( activity, null );
            // Sets trackStartTime and seriesStartTime from the chosen track's series before the
            // start-time box is filled.
            ResetStartTime();
            RefreshAll();
         }
      }

            /// <summary>
            /// Stores the theme for later dialogs and painting, and recolors the labels, text
            /// boxes, chart and chart panel.
            /// </summary>
            public void ThemeChanged(ITheme theme)
            {
              this.theme = theme;

              BackColor = theme.Control;

              labelDataTrack.ForeColor = theme.ControlText;
              txtDataTrack.ThemeChanged(theme);

              labelStartTime.ForeColor = theme.ControlText;
              txtStartTime.ThemeChanged(theme);

              labelDuration.ForeColor = theme.ControlText;
              txtDuration.ThemeChanged(theme);

              panelChart.ThemeChanged(theme);
              chart.ThemeChanged(theme);
              panelChart.ThemeChanged(theme);
              panelChart.BackColor = theme.Window;
            }

            /// <summary>
            /// Draws the button row background after the base paint, using the theme stored by
            /// ThemeChanged.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
              base.OnPaint(e);
              MessageDialog.DrawButtonRowBackground(e.Graphics, this, theme);
            }

            /// <summary>
            /// Opens a one-column popup listing every DataTrack in enum order with its label. The
            /// current track is preselected, and dataTrack_ItemSelected handles the choice. The
            /// popup is placed over txtDataTrack's screen rectangle.
            /// </summary>
            private void txtDataTrack_ButtonClick(object sender, EventArgs e)
            {
              TreeListPopup popup = new TreeListPopup();
              popup.RightToLeft = txtDataTrack.RightToLeft;
              popup.ThemeChanged(theme);

              popup.Tree.Columns.Add(new TreeList.Column());
              LabeledItem<DataTrack> selectedItem = null;
              IList<LabeledItem<DataTrack>> allItems = new List<LabeledItem<DataTrack>>();
              foreach (DataTrack dataTrack in Enum.GetValues(typeof(DataTrack)))
              {
                LabeledItem<DataTrack> item = new LabeledItem<DataTrack>(dataTrack, dataTrackLabels[dataTrack]);
                allItems.Add(item);
                if (dataTrack == currentDataTrack)
                {
                  selectedItem = item;
                }
              }

              popup.Tree.RowData = allItems;
              if (selectedItem != null)
              {
                popup.Tree.Selected = new object[] { selectedItem };
              }

              popup.ItemSelected += new TreeListPopup.ItemSelectedEventHandler(dataTrack_ItemSelected);
              popup.Popup(txtDataTrack.Parent.RectangleToScreen(txtDataTrack.Bounds));
            }

            /// <summary>
            /// Choosing the track already shown does nothing. Otherwise the order matters:
            /// StoreStartTime first commits the pending shift into the old track, since it works on
            /// the series under currentDataTrack. Only then does the key change. ResetStartTime
            /// reads the new track's start, and FixSelectedTimes clips the chart selection to the
            /// new track's span.
            /// </summary>
            private void dataTrack_ItemSelected(object sender, TreeListPopup.ItemSelectedEventArgs e)
            {
              LabeledItem<DataTrack> selected = (LabeledItem<DataTrack>)e.Item;
              if (selected.Item != currentDataTrack)
              {
                // Static, so the next form opened in this process starts on this track if it has
                // data.
                preferredDataTrack = selected.Item;
                StoreStartTime();
                currentDataTrack = selected.Item;
                ResetStartTime();
                FixSelectedTimes();
                RefreshAll();
              }
            }

            /// <summary>
            /// Parses the text as local time and converts it to universal time against the original
            /// activity. Parse errors are swallowed before trackStartTime is assigned, and
            /// RefreshStartTime then rewrites the box from trackStartTime, so invalid text reverts
            /// to the last good value. The track is marked changed only if the time actually
            /// differs.
            /// </summary>
            private void txtStartTime_Validated(object sender, EventArgs e)
            {
              try
              {
                DateTime originalTime = trackStartTime;
                trackStartTime = DravoVanSoftware.SportTracks.Data.Activity.UniversalTime(originalActivity, DateTime.Parse(txtStartTime.Text));
                if (trackStartTime != originalTime)
                {
                  trackChanged[currentDataTrack] = true;
                }
              }
              catch (Exception ) { }
              RefreshStartTime();
              RefreshButtons();
            }

      /// <summary>
      /// Moves the start one second earlier at once and starts the repeat timer. RefreshButtons
      /// runs so Reset becomes enabled now that the track is marked changed.
      /// </summary>
      private void btnMoveOneSecondEarlier_MouseDown(object sender, MouseEventArgs e)
      {
         StartRepeatTimer( -1 );
         RefreshButtons();
      }

      /// <summary>
      /// Same as the earlier button, with +1 second per step.
      /// </summary>
      private void btnMoveOneSecondLater_MouseDown(object sender, MouseEventArgs e)
      {
         StartRepeatTimer( 1 );
         RefreshButtons();
      }

      /// <summary>
      /// Both move buttons stop the repeat here when the mouse is released.
      /// </summary>
      private void btnMoveOneSecond_MouseUp(object sender, MouseEventArgs e)
      {
         timerMoveStartTime.Enabled = false;
      }

      /// <summary>
      /// The first tick comes after StartIntervalMs; the interval is then shortened, so later ticks
      /// come every RepeatIntervalMs until mouse-up.
      /// </summary>
      private void timerMoveStartTime_Tick(object sender, EventArgs e)
      {
         MoveStartTime( repeatValue );
         timerMoveStartTime.Interval = RepeatIntervalMs;
      }

      /// <summary>
      /// The series span is passed to the AddData dialog together with the chart selection. Adding
      /// time inserts a segment with start and end values, shifting later points when it lands
      /// inside the series. Adding a point changes the current series in place.
      /// </summary>
      private void btnAdd_Click(object sender, EventArgs e)
      {
         DateTime start = SelectedDataSeries.StartTime;
         DateTime end = start.AddSeconds( SelectedDataSeries.TotalElapsedSeconds );

         AddData addData = new AddData();
         addData.ThemeChanged( theme );
         addData.SetTimeSpan( activity, SelectedDataSeries, SelectedDataSeries.StartTime, end, selectedChartStartTime, selectedChartEndTime );
         if ( addData.ShowDialog() != DialogResult.OK )
            return;

         bool change = false;
         INumericTimeDataSeries newData = null;

         switch ( addData.AddOption )
         {
            case AddData.AddOptions.AddTime:
               {
                  change = true;
                  // The code treats a StartTime of MinValue as an empty track, so the new series
                  // holds only the two ends of the added segment.
                  if ( SelectedDataSeries.StartTime == DateTime.MinValue )
                  {
                     // There wasn't anything in the data set before
                     newData = new NumericTimeDataSeries2();
                     newData.Add( addData.StartTime, addData.StartValue );
                     newData.Add( addData.StartTime.Add( addData.Duration ), addData.EndValue );
                  }
                  else
                  {
                     // Inserting inside the series rebuilds it: points before the insert offset
                     // keep their time, and the rest move later by the added duration. Example:
                     // points at 0, 100 and 200 s, with 30 s inserted at 50 s. The rebuilt points
                     // are at 0, 130 and 230 s, plus the two new ends at 50 and 80 s.
                     if ( addData.StartTime < end )
                     {
                        // Build the new data set, shifting the points after the inserted time
                        INumericTimeDataSeries oldData = SelectedDataSeries;
                        newData = new NumericTimeDataSeries2();
                        double duration = addData.Duration.TotalSeconds;
                        double startOffset = ( addData.StartTime - SelectedDataSeries.StartTime ).TotalSeconds;
                        foreach ( ITimeValueEntry<float> entry in oldData )
                        {
                           // SelectedDataSeries is still the old series here, because dataSeries
                           // is not replaced until RefreshChartWithNewDataSeries.
                           if ( entry.ElapsedSeconds < startOffset )
                              newData.Add( SelectedDataSeries.StartTime.AddSeconds( entry.ElapsedSeconds ), entry.Value );
                           else
                              newData.Add( SelectedDataSeries.StartTime.AddSeconds( entry.ElapsedSeconds + duration ), entry.Value );
                        }
                     }
                     else
                        newData = SelectedDataSeries;

                     newData.Add( addData.StartTime, addData.StartValue );
                     newData.Add( addData.StartTime.Add( addData.Duration ), addData.EndValue );
                  }

                  // Adds interpolated points between the two new ends, at the interval chosen in
                  // the dialog.
                  if ( addData.FillPoints )
                     FillDataSeries( newData, addData.StartTime, addData.Duration.TotalSeconds, addData.FillSeconds );
                  
                  break;
               }

            case AddData.AddOptions.AddPoint:
               {
                  change = true;
                  // newData stays null in this case, so RefreshChartWithNewDataSeries only redraws
                  // and does not call SetDataSeries.
                  SelectedDataSeries.Add( addData.StartTime, addData.Value );
                  break;
               }
         }

         if ( change )
         {
            trackChanged[currentDataTrack] = true;
            RefreshChartWithNewDataSeries( newData );
         }
         // Every edit button returns keyboard focus to the chart when it finishes.
         chart.Focus();
      }

      /// <summary>
      /// Needs both data and a chart selection. The RemoveData dialog then either cuts the selected
      /// time out of the track or drops the points inside the selection.
      /// </summary>
      private void btnRemove_Click(object sender, EventArgs e)
      {
         if ( SelectedDataSeries.StartTime == DateTime.MinValue || selectedChartStartTime == DateTime.MinValue )
            return;

         DateTime end = SelectedDataSeries.StartTime.AddSeconds( SelectedDataSeries.TotalElapsedSeconds );
         RemoveData removeData = new RemoveData();
         removeData.ThemeChanged( theme );
         // SetGPSRouteElevationTrack writes elevation values into route points by index and keeps
         // the route's own times, so a track with a route is not offered removal of time.
         removeData.AllowRemoveTime = !HasGPSRoute;
         removeData.SetTimeSpan( SelectedDataSeries.StartTime, end, selectedChartStartTime, selectedChartEndTime );
         if ( removeData.ShowDialog() != DialogResult.Yes )
            return;

         // Track the changes made to data series
         bool change = false;
         INumericTimeDataSeries newData = null;

         if ( removeData.RemoveTime )
         {
            // Rebuild the data series, removing the selected range and adjusting the start time
            change = true;
            // Cutting time keeps points before the selection, drops points inside it, and moves
            // points after it earlier by the selection length. Example: a selection from 10:05:00
            // to 10:07:00 gives adjust = -120, so a point at 10:10:00 moves to 10:08:00. Points
            // exactly on either boundary are dropped, because both tests are strict.
            float adjust = -(float)( selectedChartEndTime - selectedChartStartTime ).TotalSeconds;
            newData = new NumericTimeDataSeries2();
            for ( int i = 0; i < SelectedDataSeries.Count; i++ )
            {
               DateTime time = SelectedDataSeries.EntryDateTime( SelectedDataSeries[i] );
               if ( time < selectedChartStartTime )
               {
                  newData.Add( time, SelectedDataSeries[i].Value );
                  change = true;
               }
               else if ( time > selectedChartEndTime )
               {
                  newData.Add( time.AddSeconds( adjust ), SelectedDataSeries[i].Value );
                  change = true;
               }
            }

            // Reset the selected chart time so we don't blow up searching for non-existant datapoints
            selectedChartStartTime = DateTime.MinValue;
            selectedChartEndTime = DateTime.MinValue;
         }
         else
         {
            // Remove the selected data range
            for ( int i = SelectedDataSeries.Count - 1; i >= 0; i-- )
            {
               DateTime time = SelectedDataSeries.EntryDateTime( SelectedDataSeries[i] );
               if ( time >= selectedChartStartTime && time <= selectedChartEndTime )
               {
                  // For elevation with a route, the point is kept and set to NaN, so the point
                  // count still matches the route for SaveChanges.
                  if ( currentDataTrack == DataTrack.Elevation && HasGPSRoute )
                  {
                     // Keep the point so it stays aligned with the GPS route, just clear its value
                     SelectedDataSeries.SetValueAt( i, float.NaN );
                  }
                  else
                     SelectedDataSeries.RemoveAt( i );
                  change = true;
               }
            }
         }

         if ( change )
         {
            trackChanged[currentDataTrack] = true;
            // In the in-place branch newData is null, so only the chart and controls are
            // refreshed.
            RefreshChartWithNewDataSeries( newData );
         }
         chart.Focus();
      }

      /// <summary>
      /// Asks for upper and lower bounds and rebuilds the series without the values outside them.
      /// The bounds are exclusive: with an upper bound of 200, a value of exactly 200 is removed.
      /// NaN values are always kept.
      /// </summary>
      private void btnTrim_Click(object sender, EventArgs e)
      {
         // Can't trim an empty data track
         if ( SelectedDataSeries.StartTime == DateTime.MinValue )
            return;

         // Pop up dialog for user to confirm/modify upper and lower bounds to trim at
         TrimData trim = new TrimData();
         trim.ThemeChanged( theme );
         if ( trim.ShowDialog() != DialogResult.OK )
            return;
         
         // The dialog values are in the category's elevation units, while the elevation series
         // stores meters, so elevation bounds are converted before comparing.
         float trimUpper = trim.UpperValue;
         if ( currentDataTrack == DataTrack.Elevation )
            trimUpper = (float)Length.Convert( trimUpper, activity.Category.ElevationUnits, Length.Units.Meter );

         float trimLower = trim.LowerValue;
         if ( currentDataTrack == DataTrack.Elevation )
            trimLower = (float)Length.Convert( trimLower, activity.Category.ElevationUnits, Length.Units.Meter );

         bool change = false;
         INumericTimeDataSeries newData = new NumericTimeDataSeries2();
         // The rebuilt series takes this setting from the current series; for a route-based
         // elevation track it is the value GetGPSRouteElevationTrack set.
         newData.AllowMultipleAtSameTime = SelectedDataSeries.AllowMultipleAtSameTime;

         foreach ( ITimeValueEntry<float> entry in SelectedDataSeries )
         {
            if ( float.IsNaN( entry.Value ) ||
               ( ( !trim.TrimUpper || entry.Value < trimUpper ) && ( !trim.TrimLower || entry.Value > trimLower ) ) )
            {
               newData.Add( SelectedDataSeries.StartTime.AddSeconds( entry.ElapsedSeconds ), entry.Value );
            }
            else
            {
               change = true;
               // With a route, a trimmed elevation point becomes NaN rather than being dropped,
               // keeping one entry per route point.
               if ( currentDataTrack == DataTrack.Elevation && HasGPSRoute )
                  newData.Add( SelectedDataSeries.StartTime.AddSeconds( entry.ElapsedSeconds ), float.NaN );
            }
         }

         if ( change )
         {
            trackChanged[currentDataTrack] = true;
            RefreshChartWithNewDataSeries( newData );
         }
         chart.Focus();
      }

      /// <summary>
      /// Reloads the current track from the original activity; elevation comes from the route again
      /// when the original has one. trackChanged is cleared before the refresh, so
      /// RefreshChartWithNewDataSeries resets the start time to the reloaded series' start and any
      /// pending shift is dropped.
      /// </summary>
      private void btnReset_Click(object sender, EventArgs e)
      {
         INumericTimeDataSeries series = null;
         switch ( currentDataTrack )
         {
            case DataTrack.Distance:
               series = originalActivity.DistanceMetersTrack;
               break;

            case DataTrack.Elevation:
               if ( HasGPSRoute )
                  series = GetGPSRouteElevationTrack( originalActivity );
               else
                  series = originalActivity.ElevationMetersTrack;
               break;

            case DataTrack.HeartRate:
               series = originalActivity.HeartRatePerMinuteTrack;
               break;

            case DataTrack.Cadence:
               series = originalActivity.CadencePerMinuteTrack;
               break;

            case DataTrack.Power:
               series = originalActivity.PowerWattsTrack;
               break;

            case DataTrack.Temperature:
               series = originalActivity.TemperatureCelsiusTrack;
               break;

            case DataTrack.VerticalOscillation:
               series = originalActivity.VerticalOscillationMillimetersTrack;
               break;

            case DataTrack.GroundContactTime:
               series = originalActivity.GroundContactTimeMillisecondsTrack;
               break;

            case DataTrack.PowerBalance:
               series = originalActivity.LeftPowerPercentTrack;
               break;

            case DataTrack.TotalHemoglobinConcentration:
               series = originalActivity.TotalHemoglobinConcentrationTrack;
               break;

            case DataTrack.SaturatedHemoglobinPercent:
               series = originalActivity.SaturatedHemoglobinPercentTrack;
               break;
         }

         // A track missing from the original becomes an empty series, so dataSeries never holds
         // null.
         if ( series == null )
            series = new NumericTimeDataSeries2();
         else
            series = new NumericTimeDataSeries2( series );

         trackChanged[currentDataTrack] = false;
         RefreshChartWithNewDataSeries( series );
      }

      private void btnImport_Click(object sender, EventArgs e)
      {
         Import();
      }

      private void btnExport_Click(object sender, EventArgs e)
      {
         Export();
      }

      /// <summary>
      /// Only the heart rate chart has a band to toggle. The plugin-wide flag is flipped here but
      /// restored from showHRZoneChartBand on OK or Cancel, so the toggle lasts only while this
      /// form is open.
      /// </summary>
      private void btnZoneBands_Click(object sender, EventArgs e)
      {
         switch ( chart.Type )
         {
            case ActivityChartBase.ChartType.HeartRateDataTrack:
               ActivitiesPlugin.Instance.ShowHeartRateZoneChartBand = !ActivitiesPlugin.Instance.ShowHeartRateZoneChartBand;
               break;
         }

         RefreshZoneBandButton();
         chart.RefreshData();
         chart.Focus();
      }

      /// <summary>
      /// Fit, zoom in and zoom out are passed to the chart; RefreshChart enables these buttons only
      /// when the track has data.
      /// </summary>
      private void btnCenter_Click(object sender, EventArgs e)
      {
         chart.FitToWindow();
         chart.Focus();
      }

      private void btnZoomIn_Click(object sender, EventArgs e)
      {
         chart.ZoomIn();
         chart.Focus();
      }

      private void btnZoomOut_Click(object sender, EventArgs e)
      {
         chart.ZoomOut();
         chart.Focus();
      }

      /// <summary>
      /// Stores the chart's selected range for Add, Remove and FixSelectedTimes, and updates the
      /// Remove button.
      /// </summary>
      private void chart_SelectedTrackTimeChanged(object sender, ActivityChartBase.SelectedTimeChangedEventArgs e)
      {
         selectedChartStartTime = e.StartTime;
         selectedChartEndTime = e.EndTime;
         
         RefreshButtons();
      }

      /// <summary>
      /// Dragging in the chart shifts every value in the selected range by the drag height
      /// converted to data units. Screen Y grows downward, so dragging up gives a positive delta.
      /// Example: with 2 pixels per bpm, a 6-pixel drag up adds 3 bpm, so 140 becomes 143. Distance
      /// is not listed in the switch below, so dragging changes no distance value.
      /// </summary>
      private void chart_MovingData(object sender, ChartBase.MovingDataEventArgs e)
      {
         ChartDataSeries dataSeries = e.DataSeries;
         if ( dataSeries == null )
            return;

         // Track the changes made to data series
         bool change = false;

         float minValue, maxValue;
         dataSeries.GetSelectedRange( out minValue, out maxValue );

         // Change the values of the data series based on the direction of the mouse drag
         int pixelDelta = e.PriorPoint.Y - e.MousePoint.Y;
         float valueDelta = (float)( pixelDelta / dataSeries.ValueAxis.PixelsPerValue );
         int places = 0;
         float limit = 1;
         // Elevation steps are converted to meters and rounded to one decimal, with a 0.1 m
         // minimum. The other tracks round to whole units, with a minimum step of 1.
         if ( currentDataTrack == DataTrack.Elevation )
         {
            valueDelta = (float)Length.Convert( valueDelta, activity.Category.ElevationUnits, Length.Units.Meter );
            places = 1;
            limit = 0.1f;
         }

         switch ( currentDataTrack )
         {
            case DataTrack.Elevation:
            case DataTrack.HeartRate:
            case DataTrack.Cadence:
            case DataTrack.Power:
            case DataTrack.Temperature:
            case DataTrack.VerticalOscillation:
            case DataTrack.GroundContactTime:
            case DataTrack.PowerBalance:
            case DataTrack.TotalHemoglobinConcentration:
            case DataTrack.SaturatedHemoglobinPercent:
               // A step below the limit changes nothing, and the event's mouse point is set back
               // to the prior point. For example, a 1-pixel drag at 2 pixels per bpm gives 0.5
               // bpm, which is below the limit of 1.
               if ( Math.Abs( valueDelta ) >= limit )
               {
                  for ( int i = 0; i < SelectedDataSeries.Count; i++ )
                  {
                     float value = SelectedDataSeries[i].Value;
                     float elapsedSeconds = SelectedDataSeries[i].ElapsedSeconds;
                     if ( dataSeries.IsInSelectedRange( elapsedSeconds ) )
                     {
                        float newValue = (float)Math.Round( value + valueDelta, places );
                        if ( newValue != value )
                           SelectedDataSeries.SetValueAt( i, newValue );
                        change = true;
                     }
                  }
               }
               else
               {
                  e.MousePoint = new Point( e.PriorPoint.X, e.PriorPoint.Y );
               }

               break;
         }

         // Values were changed in place, so the cached activity info is cleared and the chart
         // redrawn without replacing the series.
         if ( change )
         {
            trackChanged[currentDataTrack] = true;
            ActivityInfoCache.Instance.ClearInfo( activity );
            chart.RefreshData();
            RefreshButtons();
         }
      }

      /// <summary>
      /// StoreStartTime must run before SaveChanges, because only the current track can still hold
      /// an uncommitted start shift; other tracks were committed when the user switched away from
      /// them. The window size and the zone band setting are stored before closing.
      /// </summary>
      private void btnOk_Click(object sender, EventArgs e)
      {
              windowSize = Size;
        ActivitiesPlugin.Instance.ShowHeartRateZoneChartBand = showHRZoneChartBand;
        StoreStartTime();
        // Update the original activity's data
        DialogResult = btnOk.DialogResult;
        SaveChanges();
        Close();
      }

      /// <summary>
      /// SaveChanges is not called, so nothing is written back to originalActivity.
      /// </summary>
      private void btnCancel_Click(object sender, EventArgs e)
      {
        windowSize = Size;
        ActivitiesPlugin.Instance.ShowHeartRateZoneChartBand = showHRZoneChartBand;
        DialogResult = btnCancel.DialogResult;
        Close();
      }

      /// <summary>
      /// Whether the activity has a GPS Route
      /// </summary>
      private bool HasGPSRoute
      {
         // Reads the original activity, because the Activity setter cleared the route on the
         // working copy.
         get
         {
            return ( originalActivity.GPSRoute != null && originalActivity.GPSRoute.Count > 0 );
         }
      }

      /// <summary>
      /// Fill the specified data series with values
      /// </summary>
      /// <param name="dataSeries">The data series</param>
      /// <param name="start">The start time to begin filling from</param>
      /// <param name="totalSeconds">The total range of seconds to place values over.
      /// This doesn't have to be the full range of the data series.</param>
      /// <param name="fillIntervalSeconds">The interval of fill (i.e. every 5 seconds)</param>
      private void FillDataSeries( INumericTimeDataSeries dataSeries, DateTime start, double totalSeconds, int fillIntervalSeconds )
      {
         // Adds interpolated points every fillIntervalSeconds over totalSeconds. With an interval
         // above 1, start is first moved back to a whole number of intervals from the series
         // start. Example: series at 10:00:00, start 10:00:07, interval 5 and total 30. The offset
         // becomes 5, so start is 10:00:05, and points go at 10:00:10, :15, :20, :25 and :30. An
         // interval of zero or less adds nothing.
         if ( fillIntervalSeconds > 0 )
         {
            // Adjust the start time to be a multiple of fillIntervalSeconds away from the original start time
            // This ensures that filling won't move the currently available points
            if ( fillIntervalSeconds > 1 )
            {
               int offset = (int)( start - dataSeries.StartTime ).TotalSeconds;
               offset = ( offset / fillIntervalSeconds ) * fillIntervalSeconds;
               start = dataSeries.StartTime.AddSeconds( offset );
            }

            // Fill the specified range, skipping the first point since we don't need it
            for ( int seconds = fillIntervalSeconds; seconds < totalSeconds; seconds += fillIntervalSeconds )
            {
               // Times where the series gives no interpolated value are skipped.
               ITimeValueEntry<float> value = dataSeries.GetInterpolatedValue( start.AddSeconds( seconds ) );
               if ( value != null )
               {
                  dataSeries.Add( start.AddSeconds( seconds ), value.Value );
               }
            }
         }
      }

      /// <summary>
      /// Replace the selected data series with the one passed in here.
      /// This refreshes the chart and handles start time issues, etc.
      /// </summary>
      /// <param name="newData">The data series to replace the selected data series with.
      /// If null, just refreshes.</param>
      private void RefreshChartWithNewDataSeries( INumericTimeDataSeries newData )
      {
         // Cached activity info is cleared first, since the series it was computed from is about
         // to change.
         ActivityInfoCache.Instance.ClearInfo( activity );

         // A null newData keeps the current series object, which the caller has already changed in
         // place.
         if ( newData != null )
            dataSeries[currentDataTrack] = newData;

         // Reset track start time
         if ( !trackChanged[currentDataTrack] || trackStartTime == DateTime.MinValue || SelectedDataSeries.Count == 0 )
         {
            ResetStartTime();
         }
         else
            // An edit that moved the series' first point moves the start with it, keeping any
            // pending shift.
            trackStartTime = SelectedDataSeries.StartTime + ( trackStartTime - seriesStartTime );
         // Recorded so the next call can compute the pending shift against this start.
         seriesStartTime = SelectedDataSeries.StartTime;

         // Out chart refresh/selection logic behaves differently depending on whether we were given a new data series
         bool isChartUpdate = chart.BeginUpdate();
         try
         {
            // Fix selected times
            if ( selectedChartStartTime == DateTime.MinValue )
            {
               // Make sure the no-data case is processed...otherwise chart tries to use some internal default,
               // which will show notes when adding data to a track with no data
               chart.SetSelectedRange( selectedChartStartTime, selectedChartStartTime );
            }
            else
               FixSelectedTimes();

            RefreshAll();

            // Refresh chart to show data
            if ( newData != null )
               SetDataSeries( newData );
            else
               chart.RefreshData();
         }
         finally
         {
            // End update, if necessary
            if ( isChartUpdate )
               chart.EndUpdate();
         }
      }

      /// <summary>
      /// Reset the track's start time based on the selected data track
      /// </summary>
      private void ResetStartTime()
      {
         // An empty track gets MinValue, which disables the start-time controls and blanks the
         // duration.
         if ( SelectedDataSeries.Count > 0 )
            trackStartTime = SelectedDataSeries.StartTime;
         else
            trackStartTime = DateTime.MinValue;
         seriesStartTime = SelectedDataSeries.StartTime;
      }

      /// <summary>
      /// Store the track's start time back into the selected data track
      /// </summary>
      private void StoreStartTime()
      {
         // Only change the data series
         if ( trackStartTime != DateTime.MinValue )
         {
            // Rebuilds the series so each entry keeps its elapsed seconds but counts from
            // trackStartTime. Example: series start 10:00:00 and trackStartTime 10:00:30, so an
            // entry at 45 s lands at 10:01:15. The rebuilt series also replaces the track in the
            // working activity.
            if ( SelectedDataSeries.Count == 0 || SelectedDataSeries.StartTime != trackStartTime )
            {
               // Shift the data series to the new start time
               INumericTimeDataSeries newDataTrack = new NumericTimeDataSeries2();
               foreach ( ITimeValueEntry<float> entry in SelectedDataSeries )
               {
                  newDataTrack.Add( trackStartTime.AddSeconds( entry.ElapsedSeconds ), entry.Value );
               }

               // Replace the selected data set
               dataSeries[currentDataTrack] = newDataTrack;
               SetDataSeries( newDataTrack );
            }
         }
         else
         {
            // No start time
            if ( SelectedDataSeries.Count > 0 )
            {
               // A start of MinValue with data present replaces the track with an empty series.
               dataSeries[currentDataTrack] = new NumericTimeDataSeries2();
            }
         }
      }

      /// <summary>
      /// Stores the direction, sets the long first delay, and moves once at once so a single click
      /// shifts one second.
      /// </summary>
      private void StartRepeatTimer( int interval )
      {
         repeatValue = interval;
         timerMoveStartTime.Interval = StartIntervalMs;
         timerMoveStartTime.Enabled = true;
         MoveStartTime( interval );
      }

      /// <summary>
      /// Only trackStartTime moves here; the series itself is shifted later by StoreStartTime.
      /// </summary>
      private void MoveStartTime( int seconds )
      {
         trackStartTime = trackStartTime.AddSeconds( seconds );
         trackChanged[currentDataTrack] = true;
         RefreshStartTime();
      }

      /// <summary>
      /// Clips the chart selection to the track's span and tells the chart only if the range
      /// changed. Example: with data from 10:00 to 10:30, a selection from 9:50 to 10:10 becomes
      /// 10:00 to 10:10. A selection from 10:40 to 10:50 becomes 10:40 to 10:30, an inverted range,
      /// so it is cleared to MinValue.
      /// </summary>
      private void FixSelectedTimes()
      {
         // Fix selected start/end time
         if ( SelectedDataSeries.StartTime != DateTime.MinValue && selectedChartStartTime != DateTime.MinValue )
         {
            DateTime oldStart = selectedChartStartTime;
            DateTime oldEnd = selectedChartEndTime;
            if ( SelectedDataSeries.StartTime > selectedChartStartTime )
               selectedChartStartTime = SelectedDataSeries.StartTime;

            DateTime actualEnd = SelectedDataSeries.StartTime.AddSeconds( SelectedDataSeries.TotalElapsedSeconds );
            if ( actualEnd < selectedChartEndTime )
               selectedChartEndTime = actualEnd;

            if ( selectedChartStartTime > selectedChartEndTime )
            {
               selectedChartStartTime = DateTime.MinValue;
               selectedChartEndTime = DateTime.MinValue;
            }

            if ( oldStart != selectedChartStartTime || oldEnd != selectedChartEndTime )
               chart.SetSelectedRange( selectedChartStartTime, selectedChartEndTime );
         }
      }

      /// <summary>
      /// Updates the track name, start time, duration, chart type and buttons from the current
      /// state.
      /// </summary>
      private void RefreshAll()
      {
         RefreshDataTrack();
         RefreshStartTime();
         RefreshDuration();
         RefreshChart();
         RefreshButtons();
      }

      private void RefreshDataTrack()
      {
         txtDataTrack.Text = dataTrackLabels[currentDataTrack];
      }

      private void RefreshStartTime()
      {
         // The box shows local time as a short date, two spaces and a long time;
         // txtStartTime_Validated parses it back. Shifting is disabled for elevation with a route,
         // because SetGPSRouteElevationTrack keeps the route's own times and takes only values by
         // index.
         bool enabled = ( trackStartTime != DateTime.MinValue );
         if ( enabled )
         {
            DateTime localTrackStartTime = DravoVanSoftware.SportTracks.Data.Activity.LocalTime( originalActivity, trackStartTime );
            txtStartTime.Text = localTrackStartTime.ToShortDateString() + "  " + localTrackStartTime.ToLongTimeString();
         }
         else
         {
            txtStartTime.Text = Properties.Resources.UI_Forms_Edit_DataTracks_EditDataTracks_txtStartTime_NoData;
         }

         txtStartTime.Enabled = enabled && ( currentDataTrack != DataTrack.Elevation || !HasGPSRoute );
         btnMoveOneSecondEarlier.Enabled = enabled && ( currentDataTrack != DataTrack.Elevation || !HasGPSRoute );
         btnMoveOneSecondLater.Enabled = enabled && ( currentDataTrack != DataTrack.Elevation || !HasGPSRoute );
      }

      private void RefreshDuration()
      {
         // The duration is the last entry's elapsed seconds. Indexing Count - 1 relies on
         // trackStartTime being MinValue whenever the series is empty.
         bool enabled = ( trackStartTime != DateTime.MinValue );
         if ( enabled )
         {
            // Leaving off start time because it's always 0 for now
            txtDuration.Text = DravoVanSoftware.Common.Data.Measurement.Time.ToString( TimeSpan.FromSeconds( SelectedDataSeries[SelectedDataSeries.Count - 1].ElapsedSeconds ) );
         }
         else
         {
            txtDuration.Text = "";
         }

         txtDuration.Enabled = enabled;
      }

      private void RefreshButtons()
      {
         // Add is not offered for distance, nor for elevation with a route. Import is likewise off
         // for elevation with a route, and Trim is off for distance. Remove needs a chart
         // selection, and Reset needs an earlier edit on this track.
         bool hasData = SelectedDataSeries.StartTime != DateTime.MinValue;
         btnAdd.Enabled = currentDataTrack != DataTrack.Distance && ( currentDataTrack != DataTrack.Elevation || !HasGPSRoute );
         btnImport.Enabled = ( currentDataTrack != DataTrack.Elevation || !HasGPSRoute );
         btnRemove.Enabled = ( selectedChartStartTime != DateTime.MinValue );
         btnReset.Enabled = trackChanged[currentDataTrack];
         btnTrim.Enabled = ( currentDataTrack != DataTrack.Distance );

         // Hide buttons that don't make sense without a track
         btnRemove.Visible = hasData;
         btnTrim.Visible = hasData;
         btnReset.Visible = hasData;
         btnExport.Visible = hasData;

         // If no data, make some buttons smaller so the text fits into the text boxes properly
         if ( hasData )
         {
            btnAdd.LeftImage = null;
            btnAdd.CenterImage = CommonResources.Images.DocumentAdd16;
            btnAdd.Text = "";
            btnAdd.Width = 23;

            btnImport.LeftImage = null;
            btnImport.CenterImage = CommonResources.Images.Import16;
            btnImport.Text = "";
            btnImport.Left = btnReset.Right + 4;
            btnImport.Width = 23;

         }
         else
         {
            btnAdd.LeftImage = CommonResources.Images.DocumentAdd16;
            btnAdd.CenterImage = null;
            btnAdd.Text = Properties.Resources.UI_Forms_Edit_DataTracks_EditDataTracks_btnAdd_AddDataTrack;

            btnImport.LeftImage = CommonResources.Images.Import16;
            btnImport.CenterImage = null;
            btnImport.Text = CommonResources.Text.ActionImport;

            // Make buttons adjust to text width
            Util.ControlUtils.FitControlToContents( new DravoVanSoftware.Common.Visuals.Button[] { btnAdd, btnImport } );

            // Move import button directly after add button
            btnImport.Left = btnAdd.Right + 4;
         }
      }

      /// <summary>
      /// Switches the chart to the current track's chart type inside an update and makes it
      /// read-only for distance. Fit and zoom are enabled only when the track has data.
      /// </summary>
      private void RefreshChart()
      {
         // This causes it to hide all the data tracks (as if none were checked)
         bool updating = chart.BeginUpdate();
         try
         {
            chart.Type = chartTypes[currentDataTrack];
            chart.ReadOnly = ( currentDataTrack == DataTrack.Distance );
         }
         finally
         {
            if ( updating )
               chart.EndUpdate();
         }

         RefreshZoneBandButton();

         bool hasData = SelectedDataSeries.StartTime != DateTime.MinValue;
         btnCenter.Enabled = hasData;
         btnZoomIn.Enabled = hasData;
         btnZoomOut.Enabled = hasData;
      }

      /// <summary>
      /// Save user's changes into the original activity
      /// </summary>
      private void SaveChanges()
      {
         // With a route, elevation goes back into the route points, taking entry i for point i;
         // otherwise it is stored as the elevation track. Remove and Trim write NaN rather than
         // dropping elevation points while a route exists, so the count still matches the route.
         if ( HasGPSRoute )
         {
            SetGPSRouteElevationTrack( originalActivity, GetDataSeries( DataTrack.Elevation ) );
         }
         else
         {
            originalActivity.ElevationMetersTrack = GetDataSeries( DataTrack.Elevation );
         }

         // GetDataSeries turns an empty series into null, so an emptied track is cleared on the
         // original activity.
         INumericTimeDataSeries distance = GetDataSeries( DataTrack.Distance );
         if ( distance != null )
         {
            originalActivity.DistanceMetersTrack = new DistanceDataTrack2( distance );
         }
         else
         {
            originalActivity.DistanceMetersTrack = null;
         }

         originalActivity.HeartRatePerMinuteTrack = GetDataSeries( DataTrack.HeartRate );
         originalActivity.CadencePerMinuteTrack = GetDataSeries( DataTrack.Cadence );
         originalActivity.PowerWattsTrack = GetDataSeries( DataTrack.Power );
         originalActivity.TemperatureCelsiusTrack = GetDataSeries( DataTrack.Temperature );
         originalActivity.VerticalOscillationMillimetersTrack = GetDataSeries( DataTrack.VerticalOscillation );
         originalActivity.GroundContactTimeMillisecondsTrack = GetDataSeries( DataTrack.GroundContactTime );
         originalActivity.LeftPowerPercentTrack = GetDataSeries( DataTrack.PowerBalance );
         originalActivity.TotalHemoglobinConcentrationTrack = GetDataSeries( DataTrack.TotalHemoglobinConcentration );
         originalActivity.SaturatedHemoglobinPercentTrack = GetDataSeries( DataTrack.SaturatedHemoglobinPercent );

         // Clear cached aggregate info
         ActivityInfoCache.Instance.ClearInfo( originalActivity );
      }

      /// <summary>
      /// Add a data series
      /// </summary>
      /// <param name="dataTrack">The data track to set</param>
      /// <param name="series">The data series to add, if any</param>
      private void AddDataSeries( DataTrack dataTrack, INumericTimeDataSeries series )
      {
         // A missing track is stored as an empty series and every track starts as unchanged.
         // Dictionary.Add throws if the track is already present.
         if ( series != null )
            dataSeries.Add( dataTrack, series );
         else
            dataSeries.Add( dataTrack, new NumericTimeDataSeries2() );

         trackChanged.Add( dataTrack, false );
      }

      /// <summary>
      /// Set the given data series
      /// </summary>
      /// <param name="series">The series to set, if any</param>
      private void SetDataSeries( INumericTimeDataSeries series )
      {
         // Writes the series into the working activity's property for the current track, so the
         // chart draws it; distance is wrapped in DistanceDataTrack2.
         switch ( currentDataTrack )
         {
            case DataTrack.Distance:
               if (series != null)
                  activity.DistanceMetersTrack = new DistanceDataTrack2( series );
               else
                  activity.DistanceMetersTrack = null;
               break;

            case DataTrack.Elevation:
               activity.ElevationMetersTrack = series;
               break;

            case DataTrack.HeartRate:
               activity.HeartRatePerMinuteTrack = series;
               break;

            case DataTrack.Cadence:
               activity.CadencePerMinuteTrack = series;
               break;

            case DataTrack.Power:
               activity.PowerWattsTrack = series;
               break;

            case DataTrack.Temperature:
               activity.TemperatureCelsiusTrack = series;
               break;

            case DataTrack.VerticalOscillation:
               activity.VerticalOscillationMillimetersTrack = series;
               break;

            case DataTrack.GroundContactTime:
               activity.GroundContactTimeMillisecondsTrack = series;
               break;

            case DataTrack.PowerBalance:
               activity.LeftPowerPercentTrack = series;
               break;

            case DataTrack.TotalHemoglobinConcentration:
               activity.TotalHemoglobinConcentrationTrack = series;
               break;

            case DataTrack.SaturatedHemoglobinPercent:
               activity.SaturatedHemoglobinPercentTrack = series;
               break;
         }
      }

      /// <summary>
      /// Get the data series for the given track
      /// </summary>
      /// <param name="dataTrack">The data track to get values for</param>
      /// <returns>The current set of data or null if it's empty</returns>
      private INumericTimeDataSeries GetDataSeries( DataTrack dataTrack )
      {
         // Empty series become null here, so SaveChanges clears tracks the user emptied.
         if ( dataSeries[dataTrack].Count == 0 )
            return null;
         else
            return dataSeries[dataTrack];
      }

      /// <summary>
      /// Get a new elevation series for the GPS Route
      /// </summary>
      /// <param name="activity">The activity with a GPS Route</param>
      /// <returns>A new data series for the activity's GPS Route</returns>
      private INumericTimeDataSeries GetGPSRouteElevationTrack( IActivity activity )
      {
         // One entry is added per route point, at that point's time, with its elevation; the
         // setting is turned on before any point is added.
         INumericTimeDataSeries dataTrack = new NumericTimeDataSeries2();
         dataTrack.AllowMultipleAtSameTime = true;

         foreach ( ITimeValueEntry<IGPSPoint> entry in activity.GPSRoute )
         {
            dataTrack.Add( activity.GPSRoute.EntryDateTime( entry ), entry.Value.ElevationMeters );
         }

         return dataTrack;
      }

      /// <summary>
      /// Set the specified activity's GPS Route to use the specified elevation data
      /// </summary>
      /// <param name="activity">The activity with GPS Route</param>
      /// <param name="elevationTrack">The new elevation data</param>
      private void SetGPSRouteElevationTrack( IActivity activity, INumericTimeDataSeries elevationTrack )
      {
         // Builds a new route with each point's latitude, longitude and time, taking its elevation
         // from entry i of elevationTrack. Example: route point 3 at 120 s with elevation entry 3
         // equal to 250 gives a new point 3 at 120 s and 250 m.
         IGPSRoute route = new GPSRoute2();
         for ( int i = 0; i < activity.GPSRoute.Count; i++ )
         {
            IGPSPoint point = new GPSPoint( activity.GPSRoute[i].Value.LatitudeDegrees,
               activity.GPSRoute[i].Value.LongitudeDegrees,
               elevationTrack[i].Value );
            route.Add( activity.GPSRoute.StartTime.AddSeconds( activity.GPSRoute[i].ElapsedSeconds ), point );
         }

         activity.GPSRoute = route;
      }

      /// <summary>
      /// Refresh for zone band settings
      /// </summary>
      private void RefreshZoneBandButton()
      {
         // Only the heart rate band has a stored setting; the button is hidden when the chart has
         // no zone band type. The icon and tooltip show whether the band is on, and the button is
         // disabled without data.
         bool showZoneBand = false;
         switch ( chart.ZoneBandType )
         {
            case ActivityChartBase.ZoneBandTypes.HeartRate:
               showZoneBand = ActivitiesPlugin.Instance.ShowHeartRateZoneChartBand;
               break;
         }

         btnZoneBands.Visible = ( chart.ZoneBandType != ActivityChartBase.ZoneBandTypes.None );
         if ( showZoneBand )
         {
            btnZoneBands.CenterImage = Properties.Resources.Image_16_ChartZoneBand;
            toolTip.SetToolTip( btnZoneBands, Properties.Resources.Common_Action_HideZones );
         }
         else
         {
            btnZoneBands.CenterImage = Properties.Resources.Image_16_ChartZoneBandOff;
            toolTip.SetToolTip( btnZoneBands, Properties.Resources.Common_Action_ShowZones );
         }

         btnZoneBands.Enabled = ( SelectedDataSeries.StartTime != DateTime.MinValue );
      }

      /// <summary>
      /// Get the selected data series
      /// </summary>
      private INumericTimeDataSeries SelectedDataSeries
      {
         get
         {
            // Depends on dataSeries having been filled by the Activity setter.
            return dataSeries[currentDataTrack];
         }
      }

      /// <summary>
      /// Import comma separated data into data series
      /// </summary>
      private void Import()
      {
         // Reads a CSV file that uses the current culture's list separator into a new series,
         // which replaces the current track. Times are the Seconds column counted from the working
         // activity's start, so export and re-import can place data differently, since Export
         // writes seconds from the series start.
         FileDialog fileDialog = new OpenFileDialog();
         fileDialog.Filter = "Comma separated file (*.csv)|*.csv|All files|*.*";
         DialogResult dialogResult = fileDialog.ShowDialog();

         if ( dialogResult == DialogResult.OK )
         {
            try
            {
               using ( StreamReader reader = File.OpenText( fileDialog.FileName ) )
               {
                  string[] separators = new string[] { System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator };
                  // An empty file returns without changing anything.
                  if ( reader.EndOfStream )
                     return;

                  string[] header = reader.ReadLine().Split( separators, StringSplitOptions.None );
                  int secondsIndex = -1;
                  int valueIndex = -1;
                  // The Seconds and Value columns may be in any order and are matched
                  // case-insensitively after trimming; without both, the import returns silently.
                  for ( int i = 0; i < header.Length; i++ )
                  {
                     string name = header[i].Trim();
                     if ( name.Equals( "Seconds", StringComparison.InvariantCultureIgnoreCase ) )
                        secondsIndex = i;
                     else if ( name.Equals( "Value", StringComparison.InvariantCultureIgnoreCase ) )
                        valueIndex = i;
                  }

                  if ( secondsIndex == -1 || valueIndex == -1 )
                     return;

                  INumericTimeDataSeries newData = new NumericTimeDataSeries2();
                  while ( !reader.EndOfStream )
                  {
                     string[] line = reader.ReadLine().Split( separators, StringSplitOptions.None );
                     // Rows with too few fields are skipped.
                     if ( secondsIndex < line.Length && valueIndex < line.Length )
                     {
                        try
                        {
                           // Seconds are parsed with the current culture and truncated to whole
                           // seconds, so 12.7 becomes 12. An empty value adds no point, and a row
                           // that fails to parse is ignored by the inner catch.
                           int seconds = (int)double.Parse( line[secondsIndex].Trim() );
                           float value = float.NaN;
                           string strValue = line[valueIndex].Trim();
                           if ( strValue.Length > 0 )
                           {
                              value = (float)double.Parse( strValue );
                              newData.Add( activity.StartTime.AddSeconds( seconds ), value );
                           }
                        }
                        catch ( Exception )
                        {
                           // Ignore data that's not formatted correctly
                        }
                     }
                  }

                  // This had better not bring in any distance data!
                  RefreshChartWithNewDataSeries( newData );
               }
            }
            catch ( Exception exc )
            {
               // File errors, such as a file that cannot be opened, are shown in an error dialog
               // and the track is left as it was.
               MessageDialog.Show( exc.Message, CommonResources.Text.ActionImport,
                  MessageBoxButtons.OK, MessageBoxIcon.Error );
            }
         }
      }

      /// <summary>
      /// Export data series as comma separated data
      /// </summary>
      private void Export()
      {
         // Writes a Seconds and Value header and one row per non-NaN entry, with elapsed seconds
         // from the series start and the current culture's list separator, matching what Import
         // reads. Write errors are shown in an error dialog.
         FileDialog fileDialog = new SaveFileDialog();
         fileDialog.Filter = "Comma separated file (*.csv)|*.csv|All files|*.*";
         DialogResult dialogResult = fileDialog.ShowDialog();

         if ( dialogResult == DialogResult.OK )
         {
            String listSeparator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            try
            {
               using ( StreamWriter writer = File.CreateText( fileDialog.FileName ) )
               {
                  writer.WriteLine( "Seconds" + listSeparator + "Value" );

                  foreach ( ITimeValueEntry<float> entry in SelectedDataSeries )
                  {
                     if ( !float.IsNaN( entry.Value ) )
                        writer.WriteLine( entry.ElapsedSeconds + listSeparator + entry.Value );
                  }
               }
            }
            catch ( Exception exc )
            {
               MessageDialog.Show( exc.Message, CommonResources.Text.ActionExport,
                  MessageBoxButtons.OK, MessageBoxIcon.Error );
            }
         }
      }
   }
}
