using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Algorithm;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using DravoVanSoftware.SportTracks.Plugin.Activities;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
   /// <summary>
   /// Chart control built on ActivityChartBase. It owns the list of secondary measures, the zone
   /// category used for column charts, the highlighted date ranges and a ChartSelection helper, and
   /// rebuilds its series through CreateDataSeries.
   /// </summary>
   public class ActivityDetailChart : ActivityChartBase
   {
      #region Public interface
      /// <summary>
      /// The order of these steps matters. The ChartSelection constructor reaches into lineChart to
      /// subscribe to its selection events, so component setup runs first. The selection helper
      /// must exist before any refresh, because RestoreSavedChartSelections and
      /// RefreshSelectedRanges call it.
      /// </summary>
      public ActivityDetailChart()
      {
         InitializeComponent();
         // The helper keeps a reference to this chart and lives as long as the control; no other
         // instance is created.
         chartSelection = new ChartSelection(this);
         // Inner chart moves are passed on through lineChart_MovingData, which re-raises them as
         // this control's MovingData event with the original sender and args.
         lineChart.MovingData += new ChartBase.MovingDataHandler(lineChart_MovingData);
      }

      /// <summary>
      /// Custom event args to handle offering up the selected zones to the user
      /// </summary>
      public class SelectedZonesChangedEventArgs : EventArgs
      {
         /// <summary>
         /// Filled by ChartSelection from the category formatter's keys. It holds at most one zone,
         /// and it is empty when the selection was cleared or fell outside the column range.
         /// </summary>
         public IList<ZoneInfo> Zones;

         /// <summary>
         /// Keeps the caller's list reference as given.
         /// </summary>
         public SelectedZonesChangedEventArgs(IList<ZoneInfo> zones)
         {
            Zones = zones;
         }
      }

      // Types:
      public enum SecondaryChartType
      {
         /// <summary>
         /// Member names are round-tripped as strings. AddSecondaryColumnIfValid uses ToString() as
         /// the picker column key and SelectMoreCharts parses the key back with Enum.Parse, so
         /// renaming a member changes which keys are recognised. None matches no case in the
         /// filters and is dropped from every derived list.
         /// </summary>
         None = 0,
         /// <summary>
         /// Elevation through SaturatedHemoglobinPercent are line measures.
         /// CompatibleSecondaryChartTypes keeps them only while the x axis is Time or Distance.
         /// </summary>
         Elevation = 1,
         Grade = 2,
         Speed = 3,
         HeartRate = 4,
         HeartRatePercent = 5,
         Cadence = 6,
         Power = 7,
         Temperature = 8,
         VerticalOscillation = 9,
         GroundContactTime = 10,
         PowerBalance = 11,
         TotalHemoglobinConcentration = 12,
         SaturatedHemoglobinPercent = 13,
         /// <summary>
         /// The Zone members are column measures. They are kept only while the x axis is Category,
         /// and each is drawn as one value per zone.
         /// </summary>
         ZoneElevationChange = 14,
         ZoneDistance = 15,
         ZoneTime = 16,
         ZoneSpeed = 17,
         ZoneSpeedVsAverage = 18,
         ZoneAverageHeartRate = 19,
         ZoneMaximumHeartRate = 20,
         ZoneAverageHeartRatePercent = 21,
         ZoneMaximumHeartRatePercent = 22,
      }

      /// <summary>
      /// Axis formatter for balance percentages. It labels a value by the side it leans to and by
      /// the larger share rather than by the raw number; the labelling itself is in GetLabel.
      /// </summary>
      public class PowerBalanceFormatter : DravoVanSoftware.Common.Visuals.Chart.Formatter.General
      {
         /// <summary>
         /// Set through the ref argument by TickValueSpacing and used by both label methods, so
         /// labels follow the precision chosen for the current tick spacing.
         /// </summary>
         int tickPrecision;
         /// <summary>
         /// Starts at one decimal and is handed by ref to the shared spacing helper, which may
         /// change it.
         /// </summary>
         int valuePrecision = 1;

         public PowerBalanceFormatter()
         {
         }
         /// <summary>
         /// Turns a 0..100 value into a side letter plus the mirrored share. 40 gives "R 60%" with
         /// precision 0, 62.5 gives "L 62.5%" with precision 1, and exactly 50 gives "50/50". The
         /// number is formatted with the "N" format, so digit grouping and the decimal mark follow
         /// the current culture.
         /// </summary>
         public static string GetLabel(double value, int precision)
         {
            // Only an exact 50.0 gets the even label. 50.01 at precision 0 takes the normal path
            // and prints "L 50%".
            if (value == 50.0)
            {
               return "50/50";
            }
            
            // Values outside 0..100 get an empty label, so ticks beyond that range show no text
            // instead of a misleading side.
            if (value < 0 || value > 100)
            {
               return "";
            }

            // Values below 50 are tagged R; everything else that reaches here, including values
            // just above 50, is tagged L.
            string leftright = value < 50.0 ? "R" : "L";
            // Mirrors the value around 50 so the printed share is always the larger side: 30
            // becomes 70 and 70 stays 70.
            value = Math.Abs(value - 50.0) + 50.0;

            // Negative precision is clamped to 0, giving the format "N0"; precision 2 gives "N2".
            precision = Math.Max(precision, 0);
            string format = "N";
            if (precision > 0)
            {
               format += precision.ToString();
            }
            else
            {
               format += "0";
            }

            return leftright + " " + value.ToString(format) + "%";
         }

         /// <summary>
         /// Delegates tick spacing to the default formatter helper and passes both precision fields
         /// by ref, so the helper can set how many decimals the labels use.
         /// </summary>
         public virtual double TickValueSpacing(int minPixelSpacing, double pixelsPerValue)
         {
            return DravoVanSoftware.Common.Visuals.Chart.Formatter.Default.TickValueSpacing(
               minPixelSpacing, pixelsPerValue, ref tickPrecision, ref valuePrecision);
         }

         /// <summary>
         /// Tick labels use the precision left by the last TickValueSpacing call.
         /// </summary>
         public override string TickLabel(double value, Graphics graphics)
         {
            return Label(value, tickPrecision);
         }

         public override string ValueLabel(double value, Graphics graphics)
         {
            return Label(value, tickPrecision);
         }
         /// <summary>
         /// Thin wrapper so both label methods share the static GetLabel rules.
         /// </summary>
         private string Label(double value, int precision)
         {
            return GetLabel(value, precision);
         }
      }

      // Events:
      public delegate void SelectedZonesChangedHandler(object sender, SelectedZonesChangedEventArgs e);
      /// <summary>
      /// Raised by ChartSelection when the user selects a column on a zone-category x axis. The
      /// args carry the zone under the selection, or an empty list when none applies.
      /// </summary>
      public event SelectedZonesChangedHandler SelectedZonesChanged;

      /// <summary>
      /// Re-raised from the inner chart by lineChart_MovingData.
      /// </summary>
      public event ChartBase.MovingDataHandler MovingData;

      /// <summary>
      /// Attach a new activity to be charted, and the selected zone.
      /// </summary>
      public void SetActivity(IActivity activity, ZoneInfo zone)
      {
         // Acts only when the activity object changes. Passing the same activity with a different
         // zone leaves the current zone and ranges untouched; SetSelectedRanges is the way to
         // change the zone alone.
         if (this.activity != activity)
         {
            // Detaches from the previous activity so its later property changes no longer trigger
            // refreshes of this chart.
            if (this.activity != null)
            {
               this.activity.PropertyChanged -= new PropertyChangedEventHandler(OnActivityPropertyChanged);
            }
            // Stores an empty date selection in the helper. On the next restore SetSelectedRange
            // then receives end == MinValue, so every series' selection is cleared instead of an
            // old range being mapped onto the new activity.
            chartSelection.SetSelectedRange(DateTime.MinValue, DateTime.MinValue);
            this.zone = zone;
            if (zone != null)
            {
               // The zone's own Times series object becomes the highlighted-range set; it is not
               // copied here.
               selectedRanges = zone.Times;
            }
            else
            {
               // Without a zone there is nothing to highlight, so an empty range series is used
               // rather than null; RefreshSelectedRanges enumerates this field without a null
               // check.
               selectedRanges = new ValueRangeSeries<DateTime>();
            }

            if (activity != null)
            {
               // Subscribes so edits to the new activity reach OnActivityPropertyChanged.
               activity.PropertyChanged += new PropertyChangedEventHandler(OnActivityPropertyChanged);
            }
            // The Activity property is assigned last, after the zone, the ranges and the event
            // hookup are already in place.
            this.Activity = activity;
         }
      }
      /// <summary>
      /// Highlights the given date ranges with no zone attached. A category axis then finds no zone
      /// and clears its column selection.
      /// </summary>
      public void SetSelectedRanges(IValueRangeSeries<DateTime> ranges, bool bClearSelected)
      {
         SetSelectedRanges(null, ranges, bClearSelected);
      }
      /// <summary>
      /// Selecting the total row (a zone whose TotalInfo is itself) passes null ranges, which the
      /// private overload turns into an empty series. Picking the total therefore removes all
      /// highlights while still recording the zone.
      /// </summary>
      public void SetSelectedRanges(ZoneInfo zone, bool bClearSelected)
      {
         IValueRangeSeries<DateTime> ranges = null;
         if (zone != null && zone.TotalInfo != zone)
         {
            ranges = zone.Times;
         }
         SetSelectedRanges(zone, ranges, bClearSelected);
      }
      /// <summary>
      /// The public form always discards the highlighted ranges as well, so only this single range
      /// remains selected.
      /// </summary>
      public void SetSelectedRange(DateTime start, DateTime end)
      {
         SetSelectedRange(start, end, true);
      }
      /// <summary>
      /// Opens the base picker with the secondary measures that are currently valid pre-ticked. If
      /// the picker reports a change, the chosen keys are parsed back to enum values and stored;
      /// assigning SecondaryCharts triggers RefreshData.
      /// </summary>
      public override void SelectMoreCharts()
      {
         // Create lists of available and selected chart types
         IList<string> selected = new List<string>();
         // Only entries that fit the current x axis and do not repeat the primary measure are
         // pre-ticked. Stored entries that do not fit are therefore lost if the user confirms.
         IList<SecondaryChartType> currentSecondaryCharts = CompatibleSecondaryChartTypes;
         // Enum names serve as the column keys, matching the keys AddSecondaryColumnIfValid
         // offers.
         foreach (SecondaryChartType row in currentSecondaryCharts)
         {
            selected.Add(row.ToString());
         }

         // Show the picker view
         if (SelectMoreCharts(AllSecondaryColumns, ref selected))
         {
            // Copy chart type names to list so its easier to select
            IList<SecondaryChartType> newSecondaryTypes = new List<SecondaryChartType>();
            // The order of the returned keys becomes the order of the secondary series and right
            // axes.
            foreach (string column in selected)
            {
               // Enum.Parse throws for a key that names no member. The empty catch drops that key
               // and keeps the rest of the selection.
               try
               {
                  newSecondaryTypes.Add((SecondaryChartType)Enum.Parse(typeof(SecondaryChartType), column));
               }
               catch
               {
                  // Column was not valid, ignore it
               }
            }
            
            // Update the chart with new secondary ones
            SecondaryCharts = newSecondaryTypes;
         }
      }

      // Attributes:
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      [System.ComponentModel.Browsable(false)]
      public override ChartType Type
      {
         // Returns the chartType field that the rest of this class reads directly when choosing
         // origins, stripes and formatters.
         get
         {
            return chartType;
         }
         // The secondary list is pruned against the new primary. With Speed and HeartRate stored
         // and the primary changed from ElevationTime to HeartRateDistance, the compatible list is
         // just Speed; the counts differ (1 vs 2), so SecondaryCharts becomes {Speed} and the
         // chart refreshes.
         set
         {
            // Assigning the current type again does nothing.
            if (Type != value)
            {
               // Update secondary charts to new types.
               base.Type = value;
               // Must be read after base.Type is updated, because compatibility is judged against
               // the new primary type and its x axis.
               IList<SecondaryChartType> secondaryTypes = CompatibleSecondaryChartTypes;
               // Equal counts mean nothing was filtered out. The stored list is then left as it
               // is, because its entries are axis-neutral and are mapped to Time or Distance
               // variants only at build time.
               if (secondaryTypes.Count != SecondaryCharts.Count)
               {
                  SecondaryCharts = secondaryTypes;
                  // RefreshData is handled by setting secondary property
               }
            }
         }
      }
      /// <summary>
      /// The zone category supplies the columns for the Category x axis and the data for the Zone
      /// measures.
      /// </summary>
      public ZoneCategoryInfo ZoneCategory
      {
         get
         {
            return zoneCategory;
         }
         set
         {
            // Only a different info object goes further.
            if (zoneCategory != value)
            {
               // If the new object wraps the same underlying Category, the selected zone is kept.
               // Otherwise the zone is dropped and the next refresh autozooms, because the old
               // zone and the old value range no longer apply.
               if (CategoriesChanged(zoneCategory, value))
               {
                  zone = null;
                  AutozoomNextRefresh = true;
               }
               zoneCategory = value;
            }
         }
      }
      /// <summary>
      /// Controls whether series may be dragged: CanEditTrack returns false while this is true. The
      /// default is true.
      /// </summary>
      public bool ReadOnly
      {
         get
         {
            return readOnly;
         }
         set
         {
            // On a change the series are rebuilt so every series' AllowMove flag is evaluated
            // again.
            if (readOnly != value)
            {
               readOnly = value;
               RefreshData();
            }
         }
      }
      /// <summary>
      /// Axis-neutral list of the extra measures. ActualSecondaryChartTypes maps it to concrete
      /// chart types when the series are built.
      /// </summary>
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      [System.ComponentModel.Browsable(false)]
      public IList<SecondaryChartType> SecondaryCharts
      {
         get
         {
            // Returns the stored list object itself, not a copy.
            return secondaryCharts;
         }
         set
         {
            // Every assignment rebuilds the chart, even when the same list is assigned again.
            secondaryCharts = value;
            RefreshData();
         }
      }
      #endregion

      #region Implementation

      /// <summary>
      /// Rebuilds every series from scratch. The primary series comes first and sets xAxisOrigin;
      /// lap markers and secondaries are added only if the primary produced points. Right axes are
      /// reused per chart type, so a secondary keeps its zoom across rebuilds, while axes that no
      /// longer hold a series are forgotten.
      /// </summary>
      protected override void CreateDataSeries()
      {
         // Records which activity and axis type this build was made for.
         lastChartedActivity = this.activity;
         lastChartedXAxisType = XAxisType;

         // Collects only the axes that actually received a series in this build. It replaces
         // rightAxis at the end.
         IDictionary<ChartType, IAxis> newRightAxis = new Dictionary<ChartType, IAxis>();

         // Series and right axes are cleared before anything else, so an early return or an empty
         // primary leaves an empty chart instead of stale data.
         lineChart.DataSeries.Clear();
         lineChart.YAxisRight.Clear();

         if (this.activity != null)
         {
            // Lap markers are cleared only when there is an activity to draw.
            lineChart.XAxis.Markers.Clear();
            // When the primary has no origin or no points, the chart stays empty: no laps and no
            // secondaries are added.
            if (AddPrimaryDataSeries() == true)
            {
               AddLapMarkers();

               // Entries that do not fit the current x axis produce no chart type here and are
               // skipped.
               IList<ChartType> availableSecondaryCharts = ActualSecondaryChartTypes;
               foreach (ChartType type in availableSecondaryCharts)
               {
                  IAxis axis = null;
                  bool newAxis = false;
                  // Reusing the axis from the last build keeps whatever zoom the user applied to
                  // this measure.
                  if (rightAxis.ContainsKey(type))
                  {
                     axis = rightAxis[type];
                  }
                  else
                  {
                     // A type seen for the first time gets a fresh right axis; it is autozoomed
                     // below once it holds data.
                     axis = new RightVerticalAxis(lineChart);
                     newAxis = true;
                  }

                  ChartDataSeries chartDataSeries = new ChartDataSeries(lineChart, axis);
                  // Dragging is allowed only for TrackTime series and only while ReadOnly is
                  // false.
                  chartDataSeries.AllowMove = CanEditTrack(type);
                  // The primary's origin is used, so secondary samples line up on the same x
                  // scale.
                  FillDataSeries(activity, xAxisOrigin, zoneCategory, chartDataSeries, type);
                  // Set after FillDataSeries, replacing the XYLine or YColumn type that method
                  // chose, so secondary series are drawn as Line.
                  chartDataSeries.ChartType = ChartDataSeries.Type.Line;
                  // A secondary without points is not added, and its axis is not carried into
                  // newRightAxis, so no empty axis is shown.
                  if (chartDataSeries.Points.Count > 0)
                  {
                     lineChart.DataSeries.Add(chartDataSeries);

                     lineChart.YAxisRight.Add(axis);
                     newRightAxis.Add(type, axis);
                     if (newAxis)
                     {
                        // Only brand-new axes are autozoomed; reused axes keep their current
                        // range.
                        lineChart.AutozoomAxis(axis, true);
                     }
                  }
               }
            }
         }

         // Axes for measures dropped in this build are discarded here.
         rightAxis = newRightAxis;
         // Colors are assigned after all series exist, so the coloring sees the final set of
         // series.
         SetDataSeriesColors();
      }

      /// <summary>
      /// Adds one marker per lap end on the x axis. Which laps are used follows the display option:
      /// recorded laps, fixed-distance laps or custom-distance laps. Markers are placed only on
      /// Time and Distance axes, with the same x mapping the data points use.
      /// </summary>
      private void AddLapMarkers()
      {
         // Nothing is added unless the plugin option for lap markers is on.
         if (activity != null && ActivitiesPlugin.Instance.ShowLapMarkersOnChart)
         {
            ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
            // Starts empty, so a lap kind without a matching case yields no markers.
            IList<LapDetailInfo> details = new List<LapDetailInfo>();
            switch (Application.Instance.DisplayOptions.SelectedLapsType.Kind)
            {
               case ActivityLapsType.LapKind.RecordedLaps:
                  details = info.RecordedLapDetailInfo;
                  break;
               case ActivityLapsType.LapKind.DistanceLaps:
                  // Fixed-distance laps are computed for the distance stored in the selected laps
                  // type.
                  details = info.DistanceLapDetailInfo(Application.Instance.DisplayOptions.SelectedLapsType.DistanceMeters);
                  break;
               case ActivityLapsType.LapKind.CustomDistanceLaps:
                  details = info.CustomDistanceLapDetailInfo;
                  break;
            }

            // The method leaves before the x-axis switch when there are no laps.
            if (details.Count == 0)
            {
               return;
            }

            switch (XAxisType)
            {
               case XAxisTypes.Time:
               {
                  IValueRangeSeries<DateTime> pausedTimes = info.NonMovingTimes;
                  float previousX = float.NaN;
                  foreach (LapDetailInfo lapInfo in details)
                  {
                     DateTime lapTime = lapInfo.EndTime;
                     // x is the TimeNotPaused span from the origin to the lap end, with the
                     // non-moving ranges passed in, in seconds. FillChartDataSeries uses the same
                     // conversion for Time points, so markers sit on the data.
                     float x = (float)DateTimeRangeSeries.TimeNotPaused(xAxisOrigin, lapTime, pausedTimes).TotalSeconds;
                     // When consecutive laps end at the same x, only the first of them gets a
                     // marker.
                     if (x != previousX)
                     {
                        lineChart.XAxis.Markers.Add(new LapAxisMarker(x, LapMarkers.Instance.GetMarkerForLap(lapInfo.LapNumber)));
                     }
                     previousX = x;
                  }
                  break;
               }
               // Track-time axes get no lap markers.
               case XAxisTypes.TrackTime:
                  break;
               case XAxisTypes.Distance:
                  INumericTimeDataSeries distanceTrack = info.MovingDistanceMetersTrack;
                  // Distance markers need a moving-distance track whose last value is above zero;
                  // otherwise no distance axis can be derived.
                  if (distanceTrack != null && distanceTrack.Count > 0 && (distanceTrack[distanceTrack.Count - 1].Value > 0))
                  {
                     float previousValue = float.NaN;
                     foreach (LapDetailInfo lapInfo in details)
                     {
                        DateTime lapTime = lapInfo.EndTime;
                        // Laps that end before the distance track starts are skipped rather than
                        // all being placed at distance zero.
                        if (lapTime >= distanceTrack.StartTime)
                        {
                           float distance = MovingDistanceAtTime(distanceTrack, lapTime);
                           // Converted from meters to the category's distance units, matching the
                           // x values of the data points.
                           distance = (float)Length.Convert(distance, Length.Units.Meter, activity.Category.DistanceUnits);

                           if (distance != previousValue)
                           {
                              lineChart.XAxis.Markers.Add(new LapAxisMarker(distance, LapMarkers.Instance.GetMarkerForLap(lapInfo.LapNumber)));
                           }
                           previousValue = distance;
                        }
                     }
                  }
                  break;
            }
         }
      }

      /// <summary>
      /// Picks the x origin, draws zone bands on the left axis, fills the primary series and sets
      /// up the x axis. It returns true only when the primary series received at least one point; a
      /// false return tells CreateDataSeries to stop.
      /// </summary>
      private bool AddPrimaryDataSeries()
      {
         // Reset on every build so an origin from a previous activity can never carry over.
         xAxisOrigin = DateTime.MinValue;
         // Determine x-axis type
         switch (chartType)
         {
            // Raw DataTrack types start their x axis at the start of their own recorded track.
            case ChartType.DistanceDataTrack:
               if (activity.DistanceMetersTrack != null && activity.DistanceMetersTrack.Count > 0)
               {
                  xAxisOrigin = activity.DistanceMetersTrack.StartTime;
               }
               break;
            case ChartType.ElevationDataTrack:
               // GPS route elevation wins over the elevation track, the same priority
               // FillDataSeries uses when it draws ElevationDataTrack.
               if (activity.GPSRoute != null && activity.GPSRoute.Count > 0)
               {
                  xAxisOrigin = activity.GPSRoute.StartTime;
               }
               else if (activity.ElevationMetersTrack != null && activity.ElevationMetersTrack.Count > 0)
               {
                  xAxisOrigin = activity.ElevationMetersTrack.StartTime;
               }
               break;
            case ChartType.HeartRateDataTrack:
               if (activity.HeartRatePerMinuteTrack != null && activity.HeartRatePerMinuteTrack.Count > 0)
               {
                  xAxisOrigin = activity.HeartRatePerMinuteTrack.StartTime;
               }
               break;
            case ChartType.CadenceDataTrack:
               if (activity.CadencePerMinuteTrack != null && activity.CadencePerMinuteTrack.Count > 0)
               {
                  xAxisOrigin = activity.CadencePerMinuteTrack.StartTime;
               }
               break;
            case ChartType.PowerDataTrack:
               if (activity.PowerWattsTrack != null && activity.PowerWattsTrack.Count > 0)
               {
                  xAxisOrigin = activity.PowerWattsTrack.StartTime;
               }
               break;
            case ChartType.TemperatureDataTrack:
               if (activity.TemperatureCelsiusTrack != null && activity.TemperatureCelsiusTrack.Count > 0)
               {
                  xAxisOrigin = activity.TemperatureCelsiusTrack.StartTime;
               }
               break;
            case ChartType.VerticalOscillationDataTrack:
               if (activity.VerticalOscillationMillimetersTrack != null && activity.VerticalOscillationMillimetersTrack.Count > 0)
               {
                  xAxisOrigin = activity.VerticalOscillationMillimetersTrack.StartTime;
               }
               break;
            case ChartType.GroundContactTimeDataTrack:
               if (activity.GroundContactTimeMillisecondsTrack != null && activity.GroundContactTimeMillisecondsTrack.Count > 0)
               {
                  xAxisOrigin = activity.GroundContactTimeMillisecondsTrack.StartTime;
               }
               break;
            case ChartType.PowerBalanceDataTrack:
               if (activity.LeftPowerPercentTrack != null && activity.LeftPowerPercentTrack.Count > 0)
               {
                  xAxisOrigin = activity.LeftPowerPercentTrack.StartTime;
               }
               break;
            case ChartType.TotalHemoglobinConcentrationDataTrack:
               if (activity.TotalHemoglobinConcentrationTrack != null && activity.TotalHemoglobinConcentrationTrack.Count > 0)
               {
                  xAxisOrigin = activity.TotalHemoglobinConcentrationTrack.StartTime;
               }
               break;
            case ChartType.SaturatedHemoglobinPercentDataTrack:
               if (activity.SaturatedHemoglobinPercentTrack != null && activity.SaturatedHemoglobinPercentTrack.Count > 0)
               {
                  xAxisOrigin = activity.SaturatedHemoglobinPercentTrack.StartTime;
               }
               break;
            default:
            {
               // All other types measure x from the actual track start reported by the activity
               // info.
               ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
               xAxisOrigin = info.ActualTrackStart;
               // Falls back to the activity's own start time when the info has no track start.
               if (xAxisOrigin == DateTime.MinValue)
               {
                  xAxisOrigin = activity.StartTime;
               }
               break;
            }
         }

         // A DataTrack type whose track is missing or empty leaves the origin at MinValue, so
         // nothing is drawn.
         if (xAxisOrigin == DateTime.MinValue)
         {
            return false;
         }

         // Stripes are cleared on every build, so bands disappear when the new type has none.
         lineChart.YAxis.Stripes.Clear();
         // Show band for climb zones if appropriate
         Color stripeColor = Color.FromArgb(58, 30, 20);
         switch (chartType)
         {
            case ChartType.GradeDistance:
            case ChartType.GradeTime:
               if (ActivitiesPlugin.Instance.ShowClimbZoneChartBand)
               {
                  // Bands come from the selected climb zone category; with none selected, no
                  // stripes are added.
                  IZoneCategory climbZone = SelectedClimbZone;
                  if (climbZone != null)
                  {
                     for (int i = 0; i < climbZone.Zones.Count; i++)
                     {
                        INamedLowHighZone zone = climbZone.Zones[i];
                        float low = zone.Low;
                        float high = zone.High;
                        // Open-ended zones are clamped to ±10000 so the stripe gets finite edges.
                        if (float.IsNegativeInfinity(low))
                        {
                           low = -10000f;
                        }
                        if (float.IsPositiveInfinity(high))
                        {
                           high = 10000f;
                        }
                        AxisStripe stripe = new AxisStripe(low, high, Color.FromArgb(40, stripeColor));
                        stripe.LineColor = Color.FromArgb(140, stripeColor);
                        stripe.LineWidth = 2;
                        stripe.LineStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                        stripe.Name = zone.Name;
                        lineChart.YAxis.Stripes.Add(stripe);
                     }
                  }
               }
               break;
            case ChartType.SpeedDistance:
            case ChartType.SpeedTime:
            case ChartType.ZoneSpeed:
            case ChartType.ZoneAccumulatedSpeed:
               if (ActivitiesPlugin.Instance.ShowSpeedZoneChartBand)
               {
                  IZoneCategory speedZone = SelectedSpeedZone;
                  if (speedZone != null)
                  {
                     for (int i = 0; i < speedZone.Zones.Count; i++)
                     {
                        INamedLowHighZone zone = speedZone.Zones[i];
                        // Speed zone bounds are converted to axis units with the category's pace
                        // and speed distances, so the bands line up with the plotted values.
                        float low = SpeedAxisValue(zone.Low, activity.Category.PaceDistance, activity.Category.SpeedDistance);
                        float high = SpeedAxisValue(zone.High, activity.Category.PaceDistance, activity.Category.SpeedDistance);
                        // If the conversion puts low above high, the two are swapped so every
                        // stripe runs from the lower to the higher axis value.
                        if (low > high)
                        {
                           float tmp = low;
                           low = high;
                           high = tmp;
                        }
                        AxisStripe stripe = new AxisStripe(low, high, Color.FromArgb(40, stripeColor));
                        stripe.LineColor = Color.FromArgb(140, stripeColor);
                        stripe.LineWidth = 2;
                        stripe.LineStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                        stripe.Name = zone.Name;
                        lineChart.YAxis.Stripes.Add(stripe);
                     }
                  }
               }
               break;
            case ChartType.HeartRateDistance:
            case ChartType.HeartRateTime:
            case ChartType.HeartRateDataTrack:
            case ChartType.ZoneAverageHeartRate:
            case ChartType.ZoneMaximumHeartRate:
               if (ActivitiesPlugin.Instance.ShowHeartRateZoneChartBand)
               {
                  IZoneCategory hrZone = SelectedHeartRateZone;
                  if (hrZone != null)
                  {
                     for (int i = 0; i < hrZone.Zones.Count; i++)
                     {
                        INamedLowHighZone zone = hrZone.Zones[i];
                        // Heart-rate bands use the zone bounds as given, in beats per minute like
                        // the plotted values.
                        AxisStripe stripe = new AxisStripe(zone.Low, zone.High, Color.FromArgb(40, stripeColor));
                        stripe.LineColor = Color.FromArgb(140, stripeColor);
                        stripe.LineWidth = 2;
                        stripe.LineStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                        stripe.Name = zone.Name;
                        lineChart.YAxis.Stripes.Add(stripe);
                     }
                  }
               }
               break;
            case ChartType.HeartRatePercentDistance:
            case ChartType.HeartRatePercentTime:
            case ChartType.ZoneAverageHeartRatePercent:
            case ChartType.ZoneMaximumHeartRatePercent:
               if (ActivitiesPlugin.Instance.ShowHeartRateZoneChartBand)
               {
                  IZoneCategory hrZone = SelectedHeartRateZone;
                  if (hrZone != null)
                  {
                     for (int i = 0; i < hrZone.Zones.Count; i++)
                     {
                        INamedLowHighZone zone = hrZone.Zones[i];
                        // Converts the bpm bounds to the same percent basis as the chart, using
                        // the logbook athlete and the chosen percent type.
                        float percentLow = HeartRate.ToPercent(zone.Low, LogbookAthlete, HeartRatePercentType);
                        float percentHigh = HeartRate.ToPercent(zone.High, LogbookAthlete, HeartRatePercentType);
                        // A zone is skipped when either bound cannot be converted (NaN), for
                        // example when the athlete has no usable heart-rate values.
                        if (float.IsNaN(percentLow) == false && float.IsNaN(percentHigh) == false)
                        {
                           AxisStripe stripe = new AxisStripe(percentLow, percentHigh, Color.FromArgb(40, stripeColor));
                           stripe.LineColor = Color.FromArgb(140, stripeColor);
                           stripe.LineWidth = 2;
                           stripe.LineStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                           stripe.Name = zone.Name;
                           lineChart.YAxis.Stripes.Add(stripe);
                        }
                     }
                  }
               }
               break;
            case ChartType.CadenceDistance:
            case ChartType.CadenceTime:
            case ChartType.ZoneAverageCadence:
               if (ActivitiesPlugin.Instance.ShowCadenceZoneChartBand)
               {
                  IZoneCategory cadenceZone = SelectedCadenceZone;
                  if (cadenceZone != null)
                  {
                     for (int i = 0; i < cadenceZone.Zones.Count; i++)
                     {
                        INamedLowHighZone zone = cadenceZone.Zones[i];
                        AxisStripe stripe = new AxisStripe(zone.Low, zone.High, Color.FromArgb(40, stripeColor));
                        stripe.LineColor = Color.FromArgb(140, stripeColor);
                        stripe.LineWidth = 2;
                        stripe.LineStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                        stripe.Name = zone.Name;
                        lineChart.YAxis.Stripes.Add(stripe);
                     }
                  }
               }
               {
                  // This block runs whether or not the zone band option is on. A positive cutoff
                  // is drawn as a zero-height stripe, that is a dashed line at the cutoff value,
                  // and it carries no name.
                  int cutoff = Application.Instance.SystemPreferences.AnalysisSettings.CadenceCutoff;
                  if (cutoff > 0)
                  {
                     AxisStripe stripe = new AxisStripe(cutoff, cutoff, Color.FromArgb(40, stripeColor));
                     stripe.LineColor = Color.FromArgb(140, stripeColor);
                     stripe.LineWidth = 2;
                     stripe.LineStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                     lineChart.YAxis.Stripes.Add(stripe);
                  }
               }
               break;
            case ChartType.PowerDistance:
            case ChartType.PowerTime:
            case ChartType.ZoneAveragePower:
               if (ActivitiesPlugin.Instance.ShowPowerZoneChartBand)
               {
                  IZoneCategory powerZone = SelectedPowerZone;
                  if (powerZone != null)
                  {
                     for (int i = 0; i < powerZone.Zones.Count; i++)
                     {
                        INamedLowHighZone zone = powerZone.Zones[i];
                        AxisStripe stripe = new AxisStripe(zone.Low, zone.High, Color.FromArgb(40, stripeColor));
                        stripe.LineColor = Color.FromArgb(140, stripeColor);
                        stripe.LineWidth = 2;
                        stripe.LineStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                        stripe.Name = zone.Name;
                        lineChart.YAxis.Stripes.Add(stripe);
                     }
                  }
               }
               {
                  // Same cutoff line as for cadence, using the power cutoff from the analysis
                  // settings; it is also drawn regardless of the zone band option.
                  int cutoff = Application.Instance.SystemPreferences.AnalysisSettings.PowerCutoff;
                  if (cutoff > 0)
                  {
                     AxisStripe stripe = new AxisStripe(cutoff, cutoff, Color.FromArgb(40, stripeColor));
                     stripe.LineColor = Color.FromArgb(140, stripeColor);
                     stripe.LineWidth = 2;
                     stripe.LineStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                     lineChart.YAxis.Stripes.Add(stripe);
                  }
               }
               break;
            // These speed types get no bands.
            case ChartType.ZoneSpeedChangeLast:
               {
                  break;
               }
            case ChartType.ZoneSpeedVsAverage:
                  break;
         }

         // The primary always goes on the chart's left Y axis; only secondaries use right axes.
         ChartDataSeries dataSeries = new ChartDataSeries(lineChart, lineChart.YAxis);
         dataSeries.AllowMove = CanEditTrack(chartType);
         FillDataSeries(activity, xAxisOrigin, zoneCategory, dataSeries, chartType);
         // Without points the x axis keeps its previous formatter and label, and the caller
         // receives false.
         if (dataSeries.Points.Count > 0)
         {
            lineChart.DataSeries.Add(dataSeries);

            switch (XAxisType)
            {
               case XAxisTypes.Time:
               case XAxisTypes.TrackTime:
                  // Time and TrackTime x values are seconds, shown through the seconds-to-time
                  // formatter.
                  lineChart.XAxis.Formatter = new DravoVanSoftware.Common.Visuals.Chart.Formatter.SecondsToTime();
                  lineChart.XAxis.Label = CommonResources.Text.LabelTime;
                  lineChart.XAxis.ChartLines = true;
                  break;
               case XAxisTypes.Distance:
                  // Distance x values are shown with 2 decimals, and the axis label names the
                  // category's distance unit.
                  lineChart.XAxis.Formatter = new DravoVanSoftware.Common.Visuals.Chart.Formatter.General(2);
                  lineChart.XAxis.Label = CommonResources.Text.LabelDistance + " (" + Length.LabelPlural(activity.Category.DistanceUnits) + ")";
                  lineChart.XAxis.ChartLines = true;
                  break;
               case XAxisTypes.Category:
                  // A category with no zones leaves the x axis formatter as it was.
                  if (zoneCategory != null && zoneCategory.Zones.Count > 0)
                  {
                     ArrayList zoneNames = new ArrayList();
                     ArrayList zones = new ArrayList();
                     foreach (ZoneInfo zoneInfo in zoneCategory.Zones)
                     {
                        // The total row is skipped here, the same rule FillZoneChartDataSeries
                        // uses, so column i and key i refer to the same zone.
                        if (zoneInfo.TotalInfo != zoneInfo)
                        {
                           zoneNames.Add(zoneInfo.Name);
                           zones.Add(zoneInfo);
                        }
                  	}
                     
                     // The ZoneInfo objects are stored as formatter keys. ChartSelection and
                     // RefreshSelectedRanges later look zones up in them by column index or by
                     // reference.
                     lineChart.XAxis.Formatter = new DravoVanSoftware.Common.Visuals.Chart.Formatter.Category(zoneNames, zones);
                     lineChart.XAxis.Label = "";
                     lineChart.XAxis.ChartLines = false;
                  }
                  break;
            }
            
            return true;
         }
         return false;
      }

      /// <summary>
      /// Returns the temperature track in the user's preferred unit. For Fahrenheit it builds a new
      /// series with F = 32 + C × 1.8 (20 °C becomes 68 °F) and leaves the activity's track
      /// unchanged. For other units, or an empty track, the stored track is returned as is.
      /// </summary>
      private static INumericTimeDataSeries GetTemperatureTrack(IActivity activity)
      {
         INumericTimeDataSeries track = activity.TemperatureCelsiusTrack;
         if (track != null && track.Count > 0)
         {
            Temperature.Units units = Application.Instance.SystemPreferences.TemperatureUnits;
            if (units == Temperature.Units.Fahrenheit)
            {
               INumericTimeDataSeries newTrack = new NumericTimeDataSeries2();
               foreach (ITimeValueEntry<Single> entry in track)
               {
                  newTrack.Add(track.EntryDateTime(entry),
                     (float)(32.0 + entry.Value * 1.8));
               }
               track = newTrack;
            }
         }
         return track;
      }

      /// <summary>
      /// Configures one series for one measure. The x-axis kind of the measure decides between
      /// columns and XY lines, a switch picks the value-axis label and formatter, and a second
      /// switch picks the source track and unit multiplier and hands them to a fill helper. Label
      /// and formatter are applied to the series' axis only if points were produced.
      /// </summary>
      private static void FillDataSeries(IActivity activity, DateTime xAxisOrigin, ZoneCategoryInfo zoneCategory, ChartDataSeries dataSeries, ChartType dataSeriesChartType)
      {
         ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(activity);

         // Each series uses the x-axis kind of its own chart type, not the chart's current
         // XAxisType.
         XAxisTypes xType = XAxisTypeForChartType(dataSeriesChartType);
         if (xType == XAxisTypes.Category)
         {
            // Zone measures are drawn as columns; all others start as XY lines.
            dataSeries.ChartType = ChartDataSeries.Type.YColumn;
         }
         else
         {
            dataSeries.ChartType = ChartDataSeries.Type.XYLine;
         }

         // Plain numeric formatting and an empty label are the defaults for any type without its
         // own case below.
         DravoVanSoftware.Common.Visuals.Chart.IAxisFormatter formatter = new DravoVanSoftware.Common.Visuals.Chart.Formatter.General();
         string label = "";

         // SmartZoom is set on the series' axis for every fill: on for the two speed line types,
         // off for everything else.
         dataSeries.ValueAxis.SmartZoom = false;
         if (dataSeriesChartType == ChartType.SpeedDistance ||
            dataSeriesChartType == ChartType.SpeedTime)
         {
            dataSeries.ValueAxis.SmartZoom = true;
         }

         switch (dataSeriesChartType)
         {
            case ChartType.SpeedDistance:
            case ChartType.SpeedTime:
            case ChartType.ZoneSpeed:
            case ChartType.ZoneSpeedVsAverage:
            {
               string labelName = "";
               // Speed units show numbers with 2 decimals. Pace units show the values as times,
               // because pace is plotted as seconds per pace distance.
               if (activity.Category.SpeedUnits == Speed.Units.Speed)
               {
                  if (dataSeriesChartType == ChartType.ZoneSpeedVsAverage)
                  {
                     labelName = CommonResources.Text.LabelSpeedVsAverage;
                  }
                  else
                  {
                     labelName = CommonResources.Text.LabelSpeed;
                  }
                  
                  formatter = new DravoVanSoftware.Common.Visuals.Chart.Formatter.General(2);
               }
               else
               {
                  if (dataSeriesChartType == ChartType.ZoneSpeedVsAverage)
                  {
                     labelName = CommonResources.Text.LabelPaceVsAverage;
                  }
                  else
                  {
                     labelName = CommonResources.Text.LabelPace;
                  }
                  formatter = new DravoVanSoftware.Common.Visuals.Chart.Formatter.SecondsToTime();
               }

               // The unit text uses the pace distance when pace is selected and the speed distance
               // otherwise, matching the multiplier used for the values.
               string labelAbbr = Speed.Label(activity.Category.SpeedUnits, activity.Category.SpeedUnits == Speed.Units.Pace? activity.Category.PaceDistance : activity.Category.SpeedDistance);
               label = labelName + " (" + labelAbbr + ")";
               break;
            }
             case ChartType.DistanceDataTrack:
               label = CommonResources.Text.LabelDistance + " (" + Length.LabelPlural(activity.Category.DistanceUnits) + ")";
               // Distance and elevation ask the chart to label the axis minimum.
               dataSeries.ValueAxisLabel = ChartDataSeries.ValueAxisLabelType.Minimum;
               break;
            case ChartType.ElevationDistance:
            case ChartType.ElevationTime:
            case ChartType.ElevationDataTrack:
               label = CommonResources.Text.LabelElevation + " (" + Length.LabelPlural(activity.Category.ElevationUnits) + ")";
               dataSeries.ValueAxisLabel = ChartDataSeries.ValueAxisLabelType.Minimum;
               break;
            case ChartType.GradeDistance:
            case ChartType.GradeTime:
               // Grade is plotted as a percentage with one decimal; the track is multiplied by 100
               // further down.
               label = CommonResources.Text.LabelGrade + " %";
               formatter = new DravoVanSoftware.Common.Visuals.Chart.Formatter.General(1);
               break;
            case ChartType.HeartRateDistance:
            case ChartType.HeartRateTime:
            case ChartType.HeartRateDataTrack:
               label = CommonResources.Text.LabelHeartRate + " (" + CommonResources.Text.LabelBPM + ")";
               break;
            case ChartType.HeartRatePercentDistance:
            case ChartType.HeartRatePercentTime:
               {
                  // The label names the percent basis, reserve or maximum, that the values are
                  // converted to.
                  HeartRate.PercentTypes hrType = HeartRatePercentType;
                  if (hrType == HeartRate.PercentTypes.PercentOfHeartRateReserve)
                  {
                     label = CommonResources.Text.LabelHeartRate + " (" + CommonResources.Text.LabelPercentOfReserve + ")";
                  }
                  else
                  {
                     label = CommonResources.Text.LabelHeartRate + " (" + CommonResources.Text.LabelPercentOfMax + ")";
                  }
                  formatter = new DravoVanSoftware.Common.Visuals.Chart.Formatter.Percent();
                  break;
               }
            case ChartType.CadenceDistance:
            case ChartType.CadenceTime:
            case ChartType.CadenceDataTrack:
               label = CommonResources.Text.LabelCadence + " (" + CommonResources.Text.LabelRPM + ")";
               break;
            case ChartType.PowerDistance:
            case ChartType.PowerTime:
            case ChartType.PowerDataTrack:
               label = CommonResources.Text.LabelPower + " (" + CommonResources.Text.LabelWatts + ")";
               break;
            case ChartType.TemperatureDistance:
            case ChartType.TemperatureTime:
            case ChartType.TemperatureDataTrack:
               // The temperature unit label comes from the same system preference
               // GetTemperatureTrack converts to.
               label = CommonResources.Text.LabelTemperature + " (" + Temperature.Label(Application.Instance.SystemPreferences.TemperatureUnits) + ")";
               break;
            case ChartType.VerticalOscillationDistance:
            case ChartType.VerticalOscillationTime:
            case ChartType.VerticalOscillationDataTrack:
               label = CommonResources.Text.LabelVerticalOscillation + " (" + Length.LabelAbbr(Length.Units.Millimeter) + ")";
               break;
            case ChartType.GroundContactTimeDistance:
            case ChartType.GroundContactTimeTime:
            case ChartType.GroundContactTimeDataTrack:
               label = CommonResources.Text.LabelGroundContactTime + " (" + Time.LabelAbbr(Time.TimeRange.Milliseconds) + ")";
               break;
            case ChartType.PowerBalanceDistance:
            case ChartType.PowerBalanceTime:
            case ChartType.PowerBalanceDataTrack:
               // Balance values are labelled by side and share through PowerBalanceFormatter.
               label = CommonResources.Text.LabelPowerBalance;
               formatter = new PowerBalanceFormatter();
               break;
            case ChartType.TotalHemoglobinConcentrationDistance:
            case ChartType.TotalHemoglobinConcentrationTime:
            case ChartType.TotalHemoglobinConcentrationDataTrack:
               label = CommonResources.Text.LabelTotalHemoglobinConcentration;
               break;
            case ChartType.SaturatedHemoglobinPercentDistance:
            case ChartType.SaturatedHemoglobinPercentTime:
            case ChartType.SaturatedHemoglobinPercentDataTrack:
               label = CommonResources.Text.LabelSaturatedHemoglobinPercent;
               break;
            case ChartType.ZoneElevationChange:
               label = CommonResources.Text.LabelElevationChange + " (" + Length.LabelPlural(activity.Category.ElevationUnits) + ")";
               break;
            case ChartType.ZoneDistance:
				   // Zone distances use 2 decimals; zone times, below, are seconds shown as times.
				   formatter = new DravoVanSoftware.Common.Visuals.Chart.Formatter.General(2);
               label = CommonResources.Text.LabelDistance + " (" + Length.LabelPlural(activity.Category.DistanceUnits) + ")";
               break;
            case ChartType.ZoneTime:
				   formatter = new DravoVanSoftware.Common.Visuals.Chart.Formatter.SecondsToTime();
               label = CommonResources.Text.LabelTime;
               break;
            case ChartType.ZoneAverageHeartRate:
               label = CommonResources.Text.LabelAvgHR + " (" + CommonResources.Text.LabelBPM + ")";
               break;
            case ChartType.ZoneMaximumHeartRate:
               label = CommonResources.Text.LabelMaxHR + " (" + CommonResources.Text.LabelBPM + ")";
               break;
            case ChartType.ZoneAverageHeartRatePercent:
               {
                  HeartRate.PercentTypes hrType = HeartRatePercentType;
                  if (hrType == HeartRate.PercentTypes.PercentOfHeartRateReserve)
                  {
                     label = CommonResources.Text.LabelAvgHR + " (" + CommonResources.Text.LabelPercentOfReserve + ")";
                  }
                  else
                  {
                     label = CommonResources.Text.LabelAvgHR + " (" + CommonResources.Text.LabelPercentOfMax + ")";
                  }
                  formatter = new DravoVanSoftware.Common.Visuals.Chart.Formatter.Percent();
                  break;
               }
            case ChartType.ZoneMaximumHeartRatePercent:
               {
                  HeartRate.PercentTypes hrType = HeartRatePercentType;
                  if (hrType == HeartRate.PercentTypes.PercentOfHeartRateReserve)
                  {
                     label = CommonResources.Text.LabelMaxHR + " (" + CommonResources.Text.LabelPercentOfReserve + ")";
                  }
                  else
                  {
                     label = CommonResources.Text.LabelMaxHR + " (" + CommonResources.Text.LabelPercentOfMax + ")";
                  }
                  formatter = new DravoVanSoftware.Common.Visuals.Chart.Formatter.Percent();
                  break;
               }
         }

         INumericTimeDataSeries track = null;
         switch (dataSeriesChartType)
         {
            case ChartType.SpeedDistance:
            case ChartType.SpeedTime:
               // Speed with a 1 km speed distance: Length.Convert(1, Meter, km) is 0.001, so the
               // multiplier is 3600 × 0.001 = 3.6, and a sample of 5 m/s plots as 18 km/h.
               track = activityInfo.SmoothedSpeedTrack;
               if (track != null && track.Count > 0)
               {
                  if (activity.Category.SpeedUnits == Speed.Units.Speed)
                  {
                     // Convert m/s to SpeedDistance/hr
                     FillChartDataSeries(activity, xAxisOrigin, dataSeries, track, xType, 3600d * Length.Convert(1.0 / activity.Category.SpeedDistance.Value, Length.Units.Meter, activity.Category.SpeedDistance.ValueUnits));
                  }
                  else
                  {
                     // Convert 1/(m/s) to 1/(PaceDistance/s)
                     FillChartDataSeriesInverse(activity, xAxisOrigin, dataSeries, track, xType, 1.0 / Length.Convert(1.0 / activity.Category.PaceDistance.Value, Length.Units.Meter, activity.Category.PaceDistance.ValueUnits));
                  }
               }
               break;
            case ChartType.ElevationDistance:
            case ChartType.ElevationTime:
               track = activityInfo.SmoothedElevationTrack;
               if (track != null && track.Count > 0)
               {
                  // Elevation is stored in meters and scaled to the category's elevation units.
                  FillChartDataSeries(activity, xAxisOrigin, dataSeries, track, xType, Length.Convert(1.0, Length.Units.Meter, activity.Category.ElevationUnits));
               }
               break;
            case ChartType.GradeDistance:
            case ChartType.GradeTime:
               track = activityInfo.SmoothedGradeTrack;
               if (track != null && track.Count > 0)
               {
                  // Grade samples are fractions, so 0.05 plots as 5.
                  FillChartDataSeries(activity, xAxisOrigin, dataSeries, track, xType, 100);
               }
               break;
            case ChartType.HeartRateDistance:
            case ChartType.HeartRateTime:
               track = activityInfo.SmoothedHeartRateTrack;
               if (track != null && track.Count > 0)
               {
                  FillChartDataSeries(activity, xAxisOrigin, dataSeries, track, xType, 1.0);
               }
               break;
            case ChartType.HeartRatePercentDistance:
            case ChartType.HeartRatePercentTime:
               track = activityInfo.SmoothedHeartRateTrack;
               if (track != null && track.Count > 0)
               {
                  // Percent-of-heart-rate points are computed per sample from athlete values
                  // rather than with a fixed multiplier.
                  FillChartHeartRatePercentDataSeries(activity, xAxisOrigin, dataSeries, track, xType);
               }
               break;
            case ChartType.CadenceDistance:
            case ChartType.CadenceTime:
               track = activityInfo.SmoothedCadenceTrack;
               if (track != null && track.Count > 0)
               {
                  FillChartDataSeries(activity, xAxisOrigin, dataSeries, track, xType, 1.0);
               }
               break;
            case ChartType.PowerDistance:
            case ChartType.PowerTime:
               track = activityInfo.SmoothedPowerTrack;
               if (track != null && track.Count > 0)
               {
                  FillChartDataSeries(activity, xAxisOrigin, dataSeries, track, xType, 1.0);
                  dataSeries.ValueAxis.Formatter = new PowerBalanceFormatter();
               }
               break;
            case ChartType.TemperatureDistance:
            case ChartType.TemperatureTime:
               // Temperature for both line types goes through the unit conversion helper.
               track = GetTemperatureTrack(activity);
               if (track != null && track.Count > 0)
               {
                  FillChartDataSeries(activity, xAxisOrigin, dataSeries, track, xType, 1.0);
               }
               break;
            case ChartType.VerticalOscillationDistance:
            case ChartType.VerticalOscillationTime:
               // Vertical oscillation, ground contact time, balance and hemoglobin read the
               // activity's raw tracks, while the measures above use the smoothed tracks from the
               // activity info.
               track = activity.VerticalOscillationMillimetersTrack;
               if (track != null && track.Count > 0)
               {
                  FillChartDataSeries(activity, xAxisOrigin, dataSeries, track, xType, 1.0);
               }
               break;
            case ChartType.GroundContactTimeDistance:
            case ChartType.GroundContactTimeTime:
               track = activity.GroundContactTimeMillisecondsTrack;
               if (track != null && track.Count > 0)
               {
                  FillChartDataSeries(activity, xAxisOrigin, dataSeries, track, xType, 1.0);
               }
               break;
            case ChartType.PowerBalanceDistance:
            case ChartType.PowerBalanceTime:
               track = activity.LeftPowerPercentTrack;
               if (track != null && track.Count > 0)
               {
                  FillChartDataSeries(activity, xAxisOrigin, dataSeries, track, xType, 1.0);
               }
               break;
            case ChartType.TotalHemoglobinConcentrationDistance:
            case ChartType.TotalHemoglobinConcentrationTime:
               track = activity.TotalHemoglobinConcentrationTrack;
               if (track != null && track.Count > 0)
               {
                  FillChartDataSeries(activity, xAxisOrigin, dataSeries, track, xType, 1.0);
               }
               break;
            case ChartType.SaturatedHemoglobinPercentDistance:
            case ChartType.SaturatedHemoglobinPercentTime:
               track = activity.SaturatedHemoglobinPercentTrack;
               if (track != null && track.Count > 0)
               {
                  FillChartDataSeries(activity, xAxisOrigin, dataSeries, track, xType, 1.0);
               }
               break;
            case ChartType.DistanceDataTrack:
               track = activity.DistanceMetersTrack;
               if (track != null && track.Count > 0)
               {
                  FillChartDataSeries(activity, xAxisOrigin, dataSeries, track, xType, Length.Convert(1.0, Length.Units.Meter, activity.Category.DistanceUnits));
               }
               break;
            case ChartType.ElevationDataTrack:
               if (activity.GPSRoute != null && activity.GPSRoute.Count > 0)
               {
                  // The GPS route is positioned by its own elapsed seconds shifted to the origin,
                  // with elevation scaled to the category's elevation units.
                  FillElevationFromGPSRoute(activity, xAxisOrigin, dataSeries, Length.Convert(1.0, Length.Units.Meter, activity.Category.ElevationUnits));
               }
               else
               {
                  track = activity.ElevationMetersTrack;
                  if (track != null && track.Count > 0)
                  {
                     FillChartDataSeries(activity, xAxisOrigin, dataSeries, track, xType, Length.Convert(1.0, Length.Units.Meter, activity.Category.ElevationUnits));
                  }
               }
               break;
            case ChartType.HeartRateDataTrack:
               track = activity.HeartRatePerMinuteTrack;
               if (track != null && track.Count > 0)
               {
                  FillChartDataSeries(activity, xAxisOrigin, dataSeries, track, xType, 1.0);
               }
               break;
            case ChartType.CadenceDataTrack:
               track = activity.CadencePerMinuteTrack;
               if (track != null && track.Count > 0)
               {
                  FillChartDataSeries(activity, xAxisOrigin, dataSeries, track, xType, 1.0);
               }
               break;
            case ChartType.PowerDataTrack:
               track = activity.PowerWattsTrack;
               if (track != null && track.Count > 0)
               {
                  FillChartDataSeries(activity, xAxisOrigin, dataSeries, track, xType, 1.0);
               }
               break;
            case ChartType.TemperatureDataTrack:
               track = GetTemperatureTrack(activity);
               if (track != null && track.Count > 0)
               {
                  FillChartDataSeries(activity, xAxisOrigin, dataSeries, track, xType, 1.0);
               }
               break;
            case ChartType.VerticalOscillationDataTrack:
               track = activity.VerticalOscillationMillimetersTrack;
               if (track != null && track.Count > 0)
               {
                  FillChartDataSeries(activity, xAxisOrigin, dataSeries, track, xType, 1.0);
               }
               break;
            case ChartType.GroundContactTimeDataTrack:
               track = activity.GroundContactTimeMillisecondsTrack;
               if (track != null && track.Count > 0)
               {
                  FillChartDataSeries(activity, xAxisOrigin, dataSeries, track, xType, 1.0);
               }
               break;
            case ChartType.PowerBalanceDataTrack:
               track = activity.LeftPowerPercentTrack;
               if (track != null && track.Count > 0)
               {
                  FillChartDataSeries(activity, xAxisOrigin, dataSeries, track, xType, 1.0);
                  dataSeries.ValueAxis.Formatter = new PowerBalanceFormatter();
               }
               break;
            case ChartType.TotalHemoglobinConcentrationDataTrack:
               track = activity.TotalHemoglobinConcentrationTrack;
               if (track != null && track.Count > 0)
               {
                  FillChartDataSeries(activity, xAxisOrigin, dataSeries, track, xType, 1.0);
               }
               break;
            case ChartType.SaturatedHemoglobinPercentDataTrack:
               track = activity.SaturatedHemoglobinPercentTrack;
               if (track != null && track.Count > 0)
               {
                  FillChartDataSeries(activity, xAxisOrigin, dataSeries, track, xType, 1.0);
               }
               break;
            case ChartType.ZoneElevationChange:
            case ChartType.ZoneDistance:
            case ChartType.ZoneTime:
            case ChartType.ZoneSpeed:
            case ChartType.ZoneSpeedVsAverage:
            case ChartType.ZoneAverageHeartRate:
            case ChartType.ZoneMaximumHeartRate:
            case ChartType.ZoneAverageHeartRatePercent:
            case ChartType.ZoneMaximumHeartRatePercent:
               // Zone measures are filled per zone column from the category; no track is involved.
               FillZoneChartDataSeries(activity, zoneCategory, dataSeries, dataSeriesChartType);
               break;
         }

         // An empty series leaves its axis with the formatter and label it had before.
         if (dataSeries.Points.Count > 0)
         {
            dataSeries.ValueAxis.Formatter = formatter;
            dataSeries.ValueAxis.Label = label;
         }
      }

      /// <summary>
      /// Points are keyed by x in a SortedList, so they stay ordered by x whatever the insertion
      /// order. NaN x or y values are dropped silently. A second point at an existing x makes
      /// SortedList.Add throw; the exception is caught and traced, and the first point is kept.
      /// </summary>
      private static void AddPoint(SortedList<float, PointF> points, float x, float y)
      {
         if (!float.IsNaN(x) && !float.IsNaN(y))
         {
            try
            {
               points.Add(x, new PointF(x, y));
            }
            catch
            {
               Trace.WriteLine("Added a point to a chart that already exists");
            }
         }

      }

      /// <summary>
      /// Plots elevation from the GPS route. x = elapsed seconds + (route start − origin); for a
      /// route starting 30 s after the origin, an entry at 10 s elapsed lands at x = 40.
      /// Consecutive equal x values are skipped, and NaN elevations are dropped by AddPoint.
      /// </summary>
      private static void FillElevationFromGPSRoute(IActivity activity, DateTime xAxisOrigin, ChartDataSeries chartDataSeries, double multiplier)
      {
         // GPSRoute
         float previousX = float.NaN;
         double secondsShift = (activity.GPSRoute.StartTime - xAxisOrigin).TotalSeconds;

         foreach (ITimeValueEntry<IGPSPoint> entry in activity.GPSRoute)
         {
            float x = (float)entry.ElapsedSeconds + (float)secondsShift;
            if (x != previousX)
            {
               AddPoint(chartDataSeries.Points, x, (float)(entry.Value.ElevationMeters * multiplier));
            }
            previousX = x;
         }

      }

      /// <summary>
      /// Places each sample of a track at an x for the requested axis kind, with y = value ×
      /// multiplier. Time uses time excluding non-moving ranges, TrackTime uses raw elapsed time
      /// shifted to the origin, and Distance uses moving distance converted to the category's
      /// units. Category gets no points here.
      /// </summary>
      private static void FillChartDataSeries(IActivity activity, DateTime xAxisOrigin, ChartDataSeries chartDataSeries, INumericTimeDataSeries data, XAxisTypes type, double multiplier)
      {
         ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(activity);
         switch (type)
         {
            case XAxisTypes.Time:
            {
               IValueRangeSeries<DateTime> pausedTimes = activityInfo.NonMovingTimes;
               float previousX = float.NaN;
               foreach (ITimeValueEntry<Single> entry in data)
               {
                  DateTime entryTime = data.EntryDateTime(entry);
                  TimeSpan span = DateTimeRangeSeries.TimeNotPaused(xAxisOrigin, entryTime, pausedTimes);
                  // The same TimeNotPaused mapping is used for lap markers and for highlighted
                  // ranges, so the three stay aligned.
                  float x = (float)span.TotalSeconds;
                  // Only runs of equal consecutive x values are filtered here. A repeat that is
                  // not adjacent reaches AddPoint and is rejected there.
                  if (x != previousX)
                  {
                     AddPoint(chartDataSeries.Points, x, (float)(entry.Value * multiplier));
                  }
                  previousX = x;
               }
               break;
            }
            case XAxisTypes.TrackTime:
            {
               float previousX = float.NaN;
               // The shift lines this track up with the origin when it starts later; a track
               // starting 12 s after the origin adds 12 to every elapsed value.
               double secondsShift = (data.StartTime - xAxisOrigin).TotalSeconds;

               foreach (ITimeValueEntry<Single> entry in data)
               {
                  float x = (float)entry.ElapsedSeconds + (float)secondsShift;
                  if (x != previousX)
                  {
                     AddPoint(chartDataSeries.Points, x, (float)(entry.Value * multiplier));
                  }
                  previousX = x;
               }
               break;
            }
            case XAxisTypes.Distance:
            {
               INumericTimeDataSeries distanceTrack = activityInfo.MovingDistanceMetersTrack;
               // Requires a non-empty moving-distance track whose final value is above zero;
               // otherwise the distance series stays empty.
               if (distanceTrack != null && distanceTrack.Count > 0 && (distanceTrack[distanceTrack.Count - 1].Value > 0))
               {
                  float previousX = float.NaN;
                  foreach (ITimeValueEntry<Single> entry in data)
                  {
                     DateTime entryTime = data.EntryDateTime(entry);
                     // Samples recorded before the distance track starts are skipped instead of
                     // collapsing onto distance zero.
                     if (entryTime >= distanceTrack.StartTime)
                     {
                        float distance = MovingDistanceAtTime(distanceTrack, entryTime);
                        distance = (float)Length.Convert(distance, Length.Units.Meter, activity.Category.DistanceUnits);

                        if (distance != previousX)
                        {
                           AddPoint(chartDataSeries.Points, distance, (float)(entry.Value * multiplier));
                        }
                        previousX = distance;
                     }
                  }
               }
               break;
            }
         }
      }

      /// <summary>
      /// Fills a series with y = multiplier / value, which turns speed samples into pace. Samples
      /// equal to zero are skipped and do not update the duplicate check. TrackTime produces no
      /// points.
      /// </summary>
      private static void FillChartDataSeriesInverse(IActivity activity, DateTime xAxisOrigin, ChartDataSeries chartDataSeries, INumericTimeDataSeries data, XAxisTypes type, double multiplier)
      {
         ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(activity);
         switch (type)
         {
            case XAxisTypes.Time:
            {
               IValueRangeSeries<DateTime> pausedTimes = activityInfo.NonMovingTimes;
               float previousX = float.NaN;
               foreach (ITimeValueEntry<Single> entry in data)
               {
                  DateTime entryTime = data.EntryDateTime(entry);
                  float x = 0;
                  // Samples before the origin get a negative x: the span from the sample to the
                  // origin, negated.
                  if (entryTime < xAxisOrigin)
                  {
                     TimeSpan span = DateTimeRangeSeries.TimeNotPaused(entryTime, xAxisOrigin, pausedTimes);
                     x = -(float)span.TotalSeconds;
                  }
                  else
                  {
                     TimeSpan span = DateTimeRangeSeries.TimeNotPaused(xAxisOrigin, entryTime, pausedTimes);
                     x = (float)span.TotalSeconds;
                  }
                  if (entry.Value != 0)
                  {
                     if (x != previousX)
                     {
                        AddPoint(chartDataSeries.Points, x, (float)(multiplier / entry.Value));
                     }
                     previousX = x;
                  }
               }

               break;
            }
            case XAxisTypes.Distance:
            {
               INumericTimeDataSeries distanceTrack = activityInfo.MovingDistanceMetersTrack;
               float previousX = float.NaN;
               foreach (ITimeValueEntry<Single> entry in data)
               {
                  DateTime entryTime = data.EntryDateTime(entry);
                  // MovingDistanceAtTime returns 0 before the track starts or when there is no
                  // track, so such samples all map to x = 0 and only the first of them is kept.
                  float distance = MovingDistanceAtTime(distanceTrack, entryTime);
                  distance = (float)Length.Convert(distance, Length.Units.Meter, activity.Category.DistanceUnits);
                  if (entry.Value != 0)
                  {
                     if (distance != previousX)
                     {
                        AddPoint(chartDataSeries.Points, distance, (float)(multiplier / entry.Value));
                     }
                     previousX = distance;
                  }
               }
               break;
            }
            case XAxisTypes.TrackTime:
               break;

         }

      }

      /// <summary>
      /// Plots heart rate as a percentage using the athlete entry in effect today, not on the
      /// activity date. With max 190, a sample of 152 bpm plots as 80%. With resting 50 and max
      /// 190, a sample of 120 bpm plots as 100 × 70 / 140 = 50%. If the athlete values do not
      /// support the chosen basis, no points are added at all.
      /// </summary>
      private static void FillChartHeartRatePercentDataSeries(IActivity activity, DateTime xAxisOrigin, ChartDataSeries chartDataSeries, INumericTimeDataSeries data, XAxisTypes type)
      {
         HeartRate.PercentTypes hrType = HeartRatePercentType;
         IAthlete athlete = LogbookAthlete;
         float restingHR = float.NaN;
         float maxHR = float.NaN;
         if (athlete != null)
         {
            IAthleteInfoEntry entry = athlete.InfoEntries.LastEntryAsOfDate(DateTime.Today);
            if (entry != null)
            {
               restingHR = entry.RestingHeartRatePerMinute;
               maxHR = entry.MaximumHeartRatePerMinute;
            }
         }
         // The percent-of-max basis needs a positive maximum; otherwise the method returns with an
         // empty series.
         if (hrType == HeartRate.PercentTypes.PercentOfMaxHeartRate)
         {
            if (float.IsNaN(maxHR) || maxHR <= 0)
            {
               return;
            }
         }
         else if (hrType == HeartRate.PercentTypes.PercentOfHeartRateReserve)
         {
            // The reserve basis needs positive resting and maximum rates with max above resting,
            // so the divisor max − resting is always positive.
            if (float.IsNaN(restingHR) || restingHR <= 0 || float.IsNaN(maxHR) || maxHR <= 0 || maxHR <= restingHR)
            {
               return;
            }
         }

         ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(activity);
         float heartRate = float.NaN;

         switch (type)
         {
            case XAxisTypes.Time:
            {
               IValueRangeSeries<DateTime> pausedTimes = activityInfo.NonMovingTimes;
               float previousX = float.NaN;
               foreach (ITimeValueEntry<Single> entry in data)
               {
                  DateTime entryTime = data.EntryDateTime(entry);
                  TimeSpan span = DateTimeRangeSeries.TimeNotPaused(xAxisOrigin, entryTime, pausedTimes);
                  float x = (float)span.TotalSeconds;
                  if (x != previousX)
                  {
                     if (hrType == HeartRate.PercentTypes.PercentOfMaxHeartRate)
                     {
                        heartRate = 100 * entry.Value / maxHR;
                     }
                     else if (hrType == HeartRate.PercentTypes.PercentOfHeartRateReserve)
                     {
                        // Rates below the resting rate are clamped to 0% rather than plotted as
                        // negative.
                        heartRate = Math.Max(0, 100 * (entry.Value - restingHR) / (maxHR - restingHR));
                     }
                     // For any other percent type heartRate stays NaN, and AddPoint drops every
                     // point.
                     AddPoint(chartDataSeries.Points, x, heartRate);
                  }
                  previousX = x;
               }
               break;
            }
            // Track-time axes get no percent series.
            case XAxisTypes.TrackTime:
            {
               break;
            }
            case XAxisTypes.Distance:
            {
               INumericTimeDataSeries distanceTrack = activityInfo.MovingDistanceMetersTrack;
               float previousX = float.NaN;
               foreach (ITimeValueEntry<Single> entry in data)
               {
                  DateTime entryTime = data.EntryDateTime(entry);
                  float distance = MovingDistanceAtTime(distanceTrack, entryTime);
                  distance = (float)Length.Convert(distance, Length.Units.Meter, activity.Category.DistanceUnits);

                  if (distance != previousX)
                  {
                     if (hrType == HeartRate.PercentTypes.PercentOfMaxHeartRate)
                     {
                        heartRate = 100 * entry.Value / maxHR;
                     }
                     else if (hrType == HeartRate.PercentTypes.PercentOfHeartRateReserve)
                     {
                        heartRate = Math.Max(0, 100 * (entry.Value - restingHR) / (maxHR - restingHR));
                     }
                     AddPoint(chartDataSeries.Points, distance, heartRate);
                  }
                  previousX = distance;
               }
               break;
            }
         }

      }

      /// <summary>
      /// Builds one column per zone, skipping the total row. x is the zone's position (0, 1, 2, …),
      /// and y is the chosen zone statistic in display units. The loop tracks the smallest and
      /// largest y, then sets the series limits so each column is centred on its index. An empty or
      /// null category adds nothing and leaves the limits untouched.
      /// </summary>
      private static void FillZoneChartDataSeries(IActivity activity, ZoneCategoryInfo zoneCategory, ChartDataSeries chartDataSeries, ChartType type)
      {
         if (zoneCategory != null && zoneCategory.Zones.Count > 0)
         {
            HeartRate.PercentTypes hrType = HeartRatePercentType;
            IAthlete athlete = LogbookAthlete;
            float restingHR = float.NaN;
            float maxHR = float.NaN;
            if (athlete != null)
            {
               // As in the percent series, athlete values are taken as of today.
               IAthleteInfoEntry entry = athlete.InfoEntries.LastEntryAsOfDate(DateTime.Today);
               if (entry != null)
               {
                  restingHR = entry.RestingHeartRatePerMinute;
                  maxHR = entry.MaximumHeartRatePerMinute;
               }
            }

            ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(activity);
            // Column index. It advances for every non-total zone, including zones with no value,
            // so columns stay aligned with the category formatter's names.
            float count = 0.0f;
            // Despite its name this holds the running minimum of y. It starts at 0, so the lower
            // limit never rises above zero, except for the two speed types, where it starts at
            // float.MaxValue so the real minimum is found.
            float previousY = 0.0f;
            // Starting at 0 keeps the upper limit at or above zero.
            float maxYValue = 0.0f;
            if (type == ChartType.ZoneSpeed || type == ChartType.ZoneSpeedVsAverage)
            {
               previousY = float.MaxValue;
            }
            foreach (ZoneInfo zoneInfo in zoneCategory.Zones)
            {
               if (zoneInfo.TotalInfo != zoneInfo)
               {
                  float y = float.NaN;
                  switch (type) 
                  {
                     case ChartType.ZoneElevationChange:
                        y = (float)Length.Convert(zoneInfo.ElevationChangeMeters, Length.Units.Meter, activity.Category.ElevationUnits);
                        break;
                     case ChartType.ZoneDistance:
                        y = (float)Length.Convert(zoneInfo.TotalDistanceMeters, Length.Units.Meter, activity.Category.DistanceUnits);
                        break;
                     case ChartType.ZoneTime:
                        y = (float)zoneInfo.TotalTime.TotalSeconds;
                        break;
                     case ChartType.ZoneSpeed:
                        if (zoneInfo.TotalTime.TotalSeconds > 0)
                        {
                           // 3000 m in 600 s gives 5 m/s, which plots as 18 km/h with a 1 km speed
                           // distance. Zones with no time keep y = NaN and get no column value.
                           double speed = zoneInfo.TotalDistanceMeters / zoneInfo.TotalTime.TotalSeconds;   // m / s
                           if (activity.Category.SpeedUnits == Speed.Units.Speed)
                           {
                              // Convert m/s to SpeedDistance/hr
                              y = (float)(speed * 3600.0 * Length.Convert(1.0 / activity.Category.SpeedDistance.Value, Length.Units.Meter, activity.Category.SpeedDistance.ValueUnits));
                           }
                           else
                           {
                              // Pace needs a positive speed. With a 1 km pace distance, 5 m/s
                              // plots as 1000 / 5 = 200 s per km.
                              if (speed > 0)
                              {
                                 // Convert 1/(m/s) to 1/(PaceDistance/s)
                                 y = (float)(1.0 / (Length.Convert(1.0 / activity.Category.PaceDistance.Value, Length.Units.Meter, activity.Category.PaceDistance.ValueUnits)) / speed);
                              }
                           }
                        }
                        break;
                     case ChartType.ZoneSpeedVsAverage:
                        // Both the activity's total time and the zone time must be positive;
                        // otherwise the zone gets no value.
                        if (activityInfo.Time.TotalSeconds > 0)
                        {
                           if (zoneInfo.TotalTime.TotalSeconds > 0)
                           {
                              double totalSpeed = activityInfo.DistanceMeters / activityInfo.Time.TotalSeconds;   // m / s
                              double zoneSpeed = zoneInfo.TotalDistanceMeters / zoneInfo.TotalTime.TotalSeconds;   // m / s
                              if (activity.Category.SpeedUnits == Speed.Units.Speed)
                              {
                                 // Convert m/s to SpeedDistance/hr
                                 y = (float)((zoneSpeed - totalSpeed) * 3600.0 * Length.Convert(1.0 / activity.Category.SpeedDistance.Value, Length.Units.Meter, activity.Category.SpeedDistance.ValueUnits));
                              }
                              else
                              {
                                 double difference = 0.0;
                                 if (totalSpeed != 0)
                                 {
                                    // Both speeds become minutes per pace distance, and y is zone
                                    // pace minus overall pace, in seconds. With a 1 km pace
                                    // distance, 4 m/s is 0.24 km/min, about 4.167 min; 5 m/s is
                                    // 0.3 km/min, about 3.333 min. The difference of −0.833 min
                                    // plots as −50 s, so a faster zone shows a negative value.
                                    difference = -(1.0 / activity.Category.PaceDistance.Value) / (Length.Convert(totalSpeed, Length.Units.Meter, activity.Category.PaceDistance.ValueUnits) * 60.0);  // convert total speed m/s to pace per min
                                 }
                                 if (zoneSpeed != 0)
                                 {
                                    difference += (1.0 / activity.Category.PaceDistance.Value) / (Length.Convert(zoneSpeed, Length.Units.Meter, activity.Category.PaceDistance.ValueUnits) * 60.0);  // convert zone speed m/s to pace per min
                                 }
                                 y = (float)TimeSpan.FromMinutes(difference).TotalSeconds;

                              }
                           }
                        }
                        break;
                     case ChartType.ZoneAverageHeartRate:
                        y = (float)zoneInfo.AverageHeartRate;
                        break;
                     case ChartType.ZoneMaximumHeartRate:
                        y = (float)zoneInfo.MaximumHeartRate;
                        break;
                     case ChartType.ZoneAverageHeartRatePercent:
                        if (hrType == HeartRate.PercentTypes.PercentOfMaxHeartRate)
                        {
                           // A missing or zero maximum leaves this zone without a value, but the
                           // other zones are still plotted, unlike the per-sample percent series,
                           // which adds no points at all.
                           if (float.IsNaN(maxHR) == false && maxHR != 0)
                           {
                              y = (float)(100 * zoneInfo.AverageHeartRate / maxHR);
                           }
                        }
                        else if (hrType == HeartRate.PercentTypes.PercentOfHeartRateReserve)
                        {
                           // The reserve basis needs both athlete values nonzero and max above
                           // resting; averages below the resting rate are clamped to 0.
                           if (float.IsNaN(restingHR) == false && restingHR != 0
                              && float.IsNaN(maxHR) == false && maxHR != 0
                              && maxHR > restingHR)
                           {
                              y = (float)Math.Max(0, 100 * (zoneInfo.AverageHeartRate - restingHR) / (maxHR - restingHR));
                           }
                        }
                        break;
                     case ChartType.ZoneMaximumHeartRatePercent:
                        if (hrType == HeartRate.PercentTypes.PercentOfMaxHeartRate)
                        {
                           if (float.IsNaN(maxHR) == false && maxHR != 0)
                           {
                              y = (float)(100 * zoneInfo.MaximumHeartRate / maxHR);
                           }
                        }
                        else if (hrType == HeartRate.PercentTypes.PercentOfHeartRateReserve)
                        {
                           if (float.IsNaN(restingHR) == false && restingHR != 0
                              && float.IsNaN(maxHR) == false && maxHR != 0
                              && maxHR > restingHR)
                           {
                              y = (float)Math.Max(0, 100 * (zoneInfo.MaximumHeartRate - restingHR) / (maxHR - restingHR));
                           }
                        }
                        break;
                  }

                  // Zones without a value get no point but still use up an index, leaving a gap at
                  // their column.
                  if (!float.IsNaN(y))
                  {
                     AddPoint(chartDataSeries.Points, count, y);
                     previousY = Math.Min(previousY, y);
                     maxYValue = Math.Max(maxYValue, y);
                  }

                  count++;
               }
            }

            switch (type)
            {
               // Special handling here to add a bit more space around the values
               case ChartType.ZoneSpeed:
               case ChartType.ZoneSpeedVsAverage:
               {
                  // Pads the lower bound by a quarter of the value range. It never goes below 0,
                  // except for the vs-average chart, whose values can be negative.
                  // Example: zone speeds from 10 to 14 give adjust 1 and YMin 9.
                  float adjust = (maxYValue - previousY) * 0.25f;
                  previousY = (type == ChartType.ZoneSpeedVsAverage) ? previousY - adjust : Math.Max(0, previousY - adjust);
                  break;
               }
            }
            
            // Half a unit of padding on each side: three zones give an x range of −0.5 to 2.5.
            chartDataSeries.XMin = -0.5f;
            chartDataSeries.XMax = count - 0.5f;
            // The computed lower limit (zero or below, or the padded minimum for speed) and the
            // largest value become the series' y range.
            chartDataSeries.YMin = previousY;
            chartDataSeries.YMax = maxYValue;
         }
      }

      /// <summary>
      /// Lap marker with fixed styling: a three-pixel first line and two semi-transparent colors,
      /// drawn with the lap's image from LapMarkers.
      /// </summary>
      private class LapAxisMarker : AxisMarker
      {
         public LapAxisMarker(float value, Image image) : base(value, image)
         {
            Line1Width = 3;
            Line1Color = Color.FromArgb(140, 249, 214, 96);
            Line2Color = Color.FromArgb(120, 33, 25, 22);
         }
      }

      /// <summary>
      /// Keeps the chart's current selection so it can be mirrored and restored. A selection is
      /// held either as a date range set from code (bDateSelection true) or as raw x values with
      /// the axis type they belong to (from a drag or a category). RestoreSelection reapplies
      /// whichever form is stored, converting x values when the axis type has changed.
      /// </summary>
      private class ChartSelection
      {
         /// <summary>
         /// Subscribes to both the in-progress and the final selection events of the inner chart;
         /// the helper is not detached anywhere in the code shown.
         /// </summary>
         public ChartSelection(ActivityDetailChart chart)
         {
            this.chart = chart;
            chart.lineChart.SelectingData += new ChartBase.SelectDataHandler(lineChart_SelectingData);
            chart.lineChart.SelectData += new ChartBase.SelectDataHandler(lineChart_SelectData);
         }
         /// <summary>
         /// Runs while the user drags. The selection becomes x-based, it is copied to every other
         /// series inside one update block, and then the final-selection handler is reused so
         /// listeners follow the drag live.
         /// </summary>
         private void lineChart_SelectingData(object sender, ChartBase.SelectDataEventArgs e)
         {
            bDateSelection = false;
            xAxisType = chart.XAxisType;
            // The range is read from the series the user is dragging on.
            e.DataSeries.GetSelectedRange(out xSelectionStart, out xSelectionEnd);

            if (chart.lineChart.DataSeries.Count > 0)
            {
               bool updated = true;
               try
               {
                  // EndUpdate is called only if BeginUpdate returned true, so the two calls stay
                  // paired.
                  updated = chart.lineChart.BeginUpdate();
                  foreach (ChartDataSeries chartDataSeries in chart.lineChart.DataSeries)
                  {
                     if (chartDataSeries != e.DataSeries)
                     {
                        chartDataSeries.SetSelectedRange(xSelectionStart, xSelectionEnd);
                     }
                  }
               }
               finally
               {
                  if (updated)
                  {
                     chart.lineChart.EndUpdate();
                  }
               }
            }

            lineChart_SelectData(sender, e);            
         }
         /// <summary>
         /// Final selection handling. The range is read (or cleared), applied to the other series,
         /// and then reported: on line axes as actual distances and as track times, on a category
         /// axis as the zone under the selection.
         /// </summary>
         private void lineChart_SelectData(object sender, ChartBase.SelectDataEventArgs e)
         {
            if (e.DataSeries != null && chart.activity != null)
            {
               // Without a series or without an activity the selection is treated as cleared (NaN
               // on both ends).
               e.DataSeries.GetSelectedRange(out xSelectionStart, out xSelectionEnd);
            }
            else
            {
               xSelectionStart = float.NaN;
               xSelectionEnd = float.NaN;
            }
            // Besides copying the range, this clears the highlighted regions on every series, so a
            // user selection replaces any zone highlighting.
            SelectOtherDataSeries(xSelectionStart, xSelectionEnd, e.DataSeries);

            if (chart.XAxisType != XAxisTypes.Category)
            {
               // The distance conversion runs only if someone listens, since it walks the
               // activity's distance tracks.
               if (chart.HasSelectedDistanceChangedListeners)
               {
                  // Convert to selection "distances"
                  float start = float.NaN;
                  float end = float.NaN;

                  if (!float.IsNaN(xSelectionStart))
                  {
                     // A click without a drag gives no end; the start is used for both ends.
                     float lastX = xSelectionStart;
                     if (!float.IsNaN(xSelectionEnd))
                     {
                        lastX = xSelectionEnd;
                     }

                     ActivityInfo info = ActivityInfoCache.Instance.GetInfo(chart.activity);
                     IValueRangeSeries<DateTime> pausedTimes = info.NonMovingTimes;
                     INumericTimeDataSeries movingDistance = info.MovingDistanceMetersTrack;
                     INumericTimeDataSeries actualDistance = info.ActualDistanceMetersTrack;

                     DateTime startTime = DateTime.MinValue;
                     DateTime endTime = DateTime.MinValue;
                     switch (chart.XAxisType)
                     {
                        case XAxisTypes.Time:
                        {
                          // Maps the plotted seconds back to clock times by adding the non-moving
                          // ranges, the reverse of the direction used when the points were
                          // plotted.
                          startTime = DateTimeRangeSeries.AddTimeAndPauses(chart.xAxisOrigin, TimeSpan.FromSeconds(xSelectionStart), pausedTimes);
                           endTime = DateTimeRangeSeries.AddTimeAndPauses(chart.xAxisOrigin, TimeSpan.FromSeconds(lastX), pausedTimes);
                           break;
                        }
                        case XAxisTypes.Distance:
                        {
                           // Distance x values are converted back to meters and looked up on the
                           // moving-distance track to get the clock times.
                           startTime = TimeAtDistance((float)Length.Convert(xSelectionStart, chart.activity.Category.DistanceUnits, Length.Units.Meter), movingDistance);
                           endTime = TimeAtDistance((float)Length.Convert(lastX, chart.activity.Category.DistanceUnits, Length.Units.Meter), movingDistance);
                           break;
                        }
                     }

                     // Track-time and category axes leave the times at MinValue, so the event
                     // reports NaN for both ends.
                     if (startTime != DateTime.MinValue && endTime != DateTime.MinValue && actualDistance.Count > 0)
                     {
                        DateTime actualTime = actualDistance.StartTime;
                        DateTime actualEndTime = actualDistance.StartTime.AddSeconds(actualDistance[actualDistance.Count - 1].ElapsedSeconds);
                        float actualEndDistance = actualDistance[actualDistance.Count - 1].Value;
                        // Only selections that overlap the actual-distance track are converted;
                        // others are reported as NaN.
                        if (endTime >= actualTime && startTime <= actualEndTime)
                        {
                           // Times before the track map to 0 and times after it map to the last
                           // distance; times in between are interpolated on the actual-distance
                           // track.
                           if (startTime <= actualTime)
                           {
                              start = 0;
                           }
                           else if (startTime >= actualEndTime)
                           {
                              start = actualEndDistance;
                           }
                           else
                           {
                              ITimeValueEntry<float> entry = actualDistance.GetInterpolatedValue(startTime);
                              if (entry != null)
                              {
                                 start = entry.Value;
                              }
                           }

                           if (endTime <= actualTime)
                           {
                              end = 0;
                           }
                           else if (endTime >= actualEndTime)
                           {
                              end = actualEndDistance;
                           }
                           else
                           {
                              ITimeValueEntry<float> entry = actualDistance.GetInterpolatedValue(endTime);
                              if (entry != null)
                              {
                                 end = entry.Value;
                              }
                           }

                           // If either end could not be interpolated, both are reported as NaN so
                           // listeners never receive a half-valid pair.
                           if (float.IsNaN(start) || float.IsNaN(end))
                           {
                              start = float.NaN;
                              end = float.NaN;
                           }
                        }
                     }
                  }

                  // Fired after every selection, even a cleared or unconvertible one, with NaN
                  // meaning no selection.
                  chart.FireSelectedDistanceChanged(chart, new SelectedDistanceChangedEventArgs(start, end));
               }

               // Track-time selections are reported only when the chart's axis is TrackTime.
               if (chart.HasSelectedTrackTimeChangedListeners && chart.XAxisType == XAxisTypes.TrackTime)
               {
                  // Convert to selection "time"
                  DateTime start = DateTime.MinValue;
                  DateTime end = DateTime.MinValue;

                  if (!float.IsNaN(xSelectionStart))
                  {
                     float lastX = xSelectionStart;
                     if (!float.IsNaN(xSelectionEnd))
                     {
                        lastX = xSelectionEnd;
                     }

                     DateTime startTime = chart.xAxisOrigin;
                     startTime = new DateTime(startTime.Ticks); // KISS: make sure kind=unspecified to avoid timezone issues
                     // x is seconds from the origin: an origin of 09:00:00 and x = 90 give
                     // 09:01:30.
                     start = startTime.AddSeconds(xSelectionStart);
                     end = startTime.AddSeconds(lastX);
                  }

                  chart.FireSelectedTrackTimeChanged(chart, new SelectedTimeChangedEventArgs(start, end));
               }
            }
            else
            {
               // Category selection
               if (chart.SelectedZonesChanged != null && chart.lineChart.XAxis.Formatter is DravoVanSoftware.Common.Visuals.Chart.Formatter.Category)
               {
                  IList<ZoneInfo> zones = new List<ZoneInfo>();
                  if (!float.IsNaN(xSelectionStart))
                  {
                     DravoVanSoftware.Common.Visuals.Chart.Formatter.Category formatter = (DravoVanSoftware.Common.Visuals.Chart.Formatter.Category)(chart.lineChart.XAxis.Formatter);
                     // The x value is truncated to a column index: x = 1.7 selects the zone stored
                     // at key 1. Values outside 0..count − 1 give an empty list.
                     if (xSelectionStart >= 0 && xSelectionStart < formatter.Keys.Count)
                     {
                        zones.Add((ZoneInfo)formatter.Keys[(int)xSelectionStart]);
                     }
                  }
                  chart.SelectedZonesChanged(chart, new SelectedZonesChangedEventArgs(zones));
               }
            }
         }

         /// <summary>
         /// Stores a date range; the next RestoreSelection passes it to the chart's
         /// SetSelectedRange without clearing the highlighted ranges.
         /// </summary>
         public void SetSelectedRange(DateTime start, DateTime end)
         {
            bDateSelection = true;
            this.start = start;
            this.end = end;
         }
         /// <summary>
         /// Stores a column index with no end; RestoreSelection applies it to all series as-is
         /// while the axis type is unchanged.
         /// </summary>
         public void SetSelectedCategory(float categoryNum)
         {
            bDateSelection = false;
            xSelectionStart = categoryNum;
            xSelectionEnd = float.NaN;
            xAxisType = chart.XAxisType;
         }
         /// <summary>
         /// Reapplies the stored selection after a rebuild. A date range is re-mapped by the chart
         /// onto whatever axis is shown. Raw x values are converted between Time and Distance when
         /// the axis type changed; every other pairing, and any failed conversion, clears the
         /// selection.
         /// </summary>
         public void RestoreSelection()
         {
            if (bDateSelection)
            {
               chart.SetSelectedRange(start, end, false);
            }
            else
            {
               if (chart.XAxisType != xAxisType)
               {
                  bool rangeValid = false;
                  // convert selection of xAxisType to the range of chart.XAxisType
                  if (!float.IsNaN(xSelectionStart) && !float.IsNaN(xSelectionEnd) && chart.activity != null)
                  {
                     ActivityInfo info = ActivityInfoCache.Instance.GetInfo(chart.activity);
                     IValueRangeSeries<DateTime> pausedTimes = info.NonMovingTimes;
                     INumericTimeDataSeries movingDistance = info.MovingDistanceMetersTrack;
                     if (movingDistance != null && movingDistance.Count > 0)
                     {
                        switch (xAxisType)
                        {
                           case XAxisTypes.Time:
                           {
                              if (chart.XAxisType == XAxisTypes.Distance)
                              {
                                 // Time to distance: the seconds are turned back into clock times,
                                 // clamped to the moving-distance track, interpolated there and
                                 // converted to the category's distance units.
                                 DateTime selStart = DateTimeRangeSeries.AddTimeAndPauses(chart.xAxisOrigin, TimeSpan.FromSeconds(xSelectionStart), pausedTimes);
                                 DateTime selEnd = DateTimeRangeSeries.AddTimeAndPauses(chart.xAxisOrigin, TimeSpan.FromSeconds(xSelectionEnd), pausedTimes);

                                 DateTime actualEnd = movingDistance.EntryDateTime(movingDistance[movingDistance.Count - 1]);
                                 if (selStart < movingDistance.StartTime)
                                 {
                                    selStart = movingDistance.StartTime;
                                 }
                                 if (selEnd > actualEnd)
                                 {
                                    selEnd = actualEnd;
                                 }
                                 ITimeValueEntry<float> startValue = movingDistance.GetInterpolatedValue(selStart);
                                 ITimeValueEntry<float> endValue = movingDistance.GetInterpolatedValue(selEnd);
                                 if (startValue != null && endValue != null)
                                 {
                                    float distStart = (float)Length.Convert(startValue.Value, Length.Units.Meter, chart.activity.Category.DistanceUnits);
                                    float distEnd = (float)Length.Convert(endValue.Value, Length.Units.Meter, chart.activity.Category.DistanceUnits);
                                    // A reversed result is treated as invalid and clears the
                                    // selection.
                                    if (distEnd >= distStart)
                                    {
                                       rangeValid = true;
                                       xSelectionStart = distStart;
                                       xSelectionEnd = distEnd;
                                    }
                                 }
                              }
                              break;
                           }
                           case XAxisTypes.Distance:
                           {
                              if (chart.XAxisType == XAxisTypes.Time)
                              {
                                 // Distance to time: the distances are converted back to meters,
                                 // located on the moving-distance track, and turned into seconds
                                 // excluding non-moving ranges.
                                 float distStart = (float)Length.Convert(xSelectionStart, chart.activity.Category.DistanceUnits, Length.Units.Meter);
                                 float distEnd = (float)Length.Convert(xSelectionEnd, chart.activity.Category.DistanceUnits, Length.Units.Meter);

                                 DateTime startTime = TimeAtDistance(distStart, movingDistance);
                                 DateTime endTime = TimeAtDistance(distEnd, movingDistance);

                                 float start = (float)DateTimeRangeSeries.TimeNotPaused(chart.xAxisOrigin, startTime, pausedTimes).TotalSeconds;
                                 float end = (float)DateTimeRangeSeries.TimeNotPaused(chart.xAxisOrigin, endTime, pausedTimes).TotalSeconds;
                                 if (end >= start)
                                 {
                                    rangeValid = true;
                                    xSelectionStart = start;
                                    xSelectionEnd = end;
                                 }
                              }
                              break;
                           }
                        }
                     }
                  }
                  if (rangeValid == false)
                  {
                     xSelectionStart = float.NaN;
                     xSelectionEnd = float.NaN;
                  }

                  // Records the axis the stored values now belong to, so a later restore does not
                  // convert them a second time.
                  xAxisType = chart.XAxisType;
               }
               // Applied to every series, including the one the selection was originally made on.
               foreach (ChartDataSeries chartDataSeries in chart.lineChart.DataSeries)
               {
                  chartDataSeries.SetSelectedRange(xSelectionStart, xSelectionEnd);
               }
            }
         }

         /// <summary>
         /// Copies a range to every series except the given one, then clears the highlighted
         /// regions on all series, including the given one, inside one update block.
         /// </summary>
         private void SelectOtherDataSeries(float from, float to, ChartDataSeries selectedDataSeries)
         {
            if (chart.lineChart.DataSeries.Count > 0)
            {
               bool updated = true;
               try
               {
                  updated = chart.lineChart.BeginUpdate();
                  foreach (ChartDataSeries chartDataSeries in chart.lineChart.DataSeries)
                  {
                     if (chartDataSeries != selectedDataSeries)
                     {
                        chartDataSeries.SetSelectedRange(from, to);
                     }
                     chartDataSeries.ClearSelectedRegions();
                  }
               }
               finally
               {
                  if (updated)
                  {
                     chart.lineChart.EndUpdate();
                  }
               }
            }
         }

         /// <summary>
         /// Finds the clock time at which the distance track reaches a distance, with linear
         /// interpolation. For entries (0 s, 0 m) and (100 s, 400 m), 100 m gives ratio 0.25 and so
         /// 25 s after the start. Negative distances and tracks with fewer than two points return
         /// the start time, and distances past the last value return the end time.
         /// </summary>
         private DateTime TimeAtDistance(float distance, INumericTimeDataSeries distanceTrack)
         {
            if (distance < 0 || distanceTrack.Count < 2)
            {
               return distanceTrack.StartTime;
            }
            if (distance > distanceTrack[distanceTrack.Count - 1].Value)
            {
               return distanceTrack.StartTime.AddSeconds(distanceTrack[distanceTrack.Count - 1].ElapsedSeconds);
            }
            int i;
            // The scan starts at the beginning, so when values repeat, the earliest crossing is
            // returned.
            for (i = 1; i < distanceTrack.Count; i++)
            {
               if (distanceTrack[i].Value == distance)
               {
                  return distanceTrack.StartTime.AddSeconds(distanceTrack[i].ElapsedSeconds);
               }
               if (distanceTrack[i].Value > distance)
               {
                  float y1 = distanceTrack[i - 1].Value;
                  float y2 = distanceTrack[i].Value;
                  // A flat segment has no slope to interpolate along, so the later entry's time is
                  // returned.
                  if (y1 == y2)
                  {
                     return distanceTrack.StartTime.AddSeconds(distanceTrack[i].ElapsedSeconds);
                  }
                  double ratio = (distance - y1) / (y2 - y1);
                  double elapsed1 = distanceTrack[i - 1].ElapsedSeconds;
                  double elapsed2 = distanceTrack[i].ElapsedSeconds;
                  return distanceTrack.StartTime.AddSeconds(elapsed1).AddSeconds(ratio * (elapsed2 - elapsed1));
               }
            }
            return distanceTrack.StartTime.AddSeconds(distanceTrack[distanceTrack.Count -1].ElapsedSeconds);
         }

         /// <summary>
         /// Back-reference to the owning chart; its lineChart, activity, XAxisType and origin are
         /// read on every event.
         /// </summary>
         ActivityDetailChart chart;
         /// <summary>
         /// Starts in date mode with empty dates, so a restore before any selection clears all
         /// series.
         /// </summary>
         bool bDateSelection = true;
         DateTime start = DateTime.MinValue;
         DateTime end = DateTime.MinValue;
         /// <summary>
         /// Axis type the stored x values belong to; RestoreSelection compares it with the chart's
         /// current axis.
         /// </summary>
         XAxisTypes xAxisType = XAxisTypes.Distance;
         /// <summary>
         /// NaN marks an unset end in both fields.
         /// </summary>
         float xSelectionStart = float.NaN;
         float xSelectionEnd = float.NaN;
      }

      /// <summary>
      /// Columns offered by the picker for the current x axis: seven line measures for Time or
      /// Distance and nine zone measures for Category, minus the one already shown as primary.
      /// Track-time axes are offered nothing. Temperature and the other sensor measures are
      /// accepted in SecondaryCharts but are not offered here.
      /// </summary>
      private IList<IListColumnDefinition> AllSecondaryColumns
      {
         get
         {
            XAxisTypes xType = XAxisType;
            IList<IListColumnDefinition> columns = new List<IListColumnDefinition>();

            switch (xType)
            {
               case XAxisTypes.Time:
                  AddSecondaryColumnIfValid(columns, SecondaryChartType.Elevation, ChartType.ElevationTime);
                  AddSecondaryColumnIfValid(columns, SecondaryChartType.Grade, ChartType.GradeTime);
                  AddSecondaryColumnIfValid(columns, SecondaryChartType.Speed, ChartType.SpeedTime);
                  AddSecondaryColumnIfValid(columns, SecondaryChartType.HeartRate, ChartType.HeartRateTime);
                  AddSecondaryColumnIfValid(columns, SecondaryChartType.HeartRatePercent, ChartType.HeartRatePercentTime);
                  AddSecondaryColumnIfValid(columns, SecondaryChartType.Cadence, ChartType.CadenceTime);
                  AddSecondaryColumnIfValid(columns, SecondaryChartType.Power, ChartType.PowerTime);
                  break;
               case XAxisTypes.Distance:
                  AddSecondaryColumnIfValid(columns, SecondaryChartType.Elevation, ChartType.ElevationDistance);
                  AddSecondaryColumnIfValid(columns, SecondaryChartType.Grade, ChartType.GradeDistance);
                  AddSecondaryColumnIfValid(columns, SecondaryChartType.Speed, ChartType.SpeedDistance);
                  AddSecondaryColumnIfValid(columns, SecondaryChartType.HeartRate, ChartType.HeartRateDistance);
                  AddSecondaryColumnIfValid(columns, SecondaryChartType.HeartRatePercent, ChartType.HeartRatePercentDistance);
                  AddSecondaryColumnIfValid(columns, SecondaryChartType.Cadence, ChartType.CadenceDistance);
                  AddSecondaryColumnIfValid(columns, SecondaryChartType.Power, ChartType.PowerDistance);
                  break;
               case XAxisTypes.Category:
                  AddSecondaryColumnIfValid(columns, SecondaryChartType.ZoneDistance, ChartType.ZoneDistance);
                  AddSecondaryColumnIfValid(columns, SecondaryChartType.ZoneTime, ChartType.ZoneTime);
                  AddSecondaryColumnIfValid(columns, SecondaryChartType.ZoneSpeed, ChartType.ZoneSpeed);
                  AddSecondaryColumnIfValid(columns, SecondaryChartType.ZoneSpeedVsAverage, ChartType.ZoneSpeedVsAverage);
                  AddSecondaryColumnIfValid(columns, SecondaryChartType.ZoneElevationChange, ChartType.ZoneElevationChange);
                  AddSecondaryColumnIfValid(columns, SecondaryChartType.ZoneAverageHeartRate, ChartType.ZoneAverageHeartRate);
                  AddSecondaryColumnIfValid(columns, SecondaryChartType.ZoneMaximumHeartRate, ChartType.ZoneMaximumHeartRate);
                  AddSecondaryColumnIfValid(columns, SecondaryChartType.ZoneAverageHeartRatePercent, ChartType.ZoneAverageHeartRatePercent);
                  AddSecondaryColumnIfValid(columns, SecondaryChartType.ZoneMaximumHeartRatePercent, ChartType.ZoneMaximumHeartRatePercent);
                  break;
            }

            return columns;
         }
      }

      /// <summary>
      /// The column key is the enum name that SelectMoreCharts parses back. The title comes from
      /// ChartTitleForType, and the column is 100 wide and left-aligned.
      /// </summary>
      private void AddSecondaryColumnIfValid(IList<IListColumnDefinition> columns, SecondaryChartType secondaryType, ChartType chartType)
      {
         if (SameAsPrimary(secondaryType) == false)
         {
            columns.Add(new ListColumnInfo(secondaryType.ToString(), ChartTitleForType(activity, chartType, false), null, 100, StringAlignment.Near));
         }
      }


      /// <summary>
      /// Filters the stored secondary list down to the entries that suit the current x axis and
      /// differ from the primary measure, keeping their order. None and any entry on a track-time
      /// axis are dropped.
      /// </summary>
      private IList<SecondaryChartType> CompatibleSecondaryChartTypes
      {
         get
         {
            XAxisTypes xType = XAxisType;
            IList<SecondaryChartType> secondaryTypes = new List<SecondaryChartType>();
            foreach (SecondaryChartType chartType in secondaryCharts)
            {
               switch (chartType)
               {
                  case SecondaryChartType.Elevation:
                  case SecondaryChartType.Grade:
                  case SecondaryChartType.Speed:
                  case SecondaryChartType.HeartRate:
                  case SecondaryChartType.HeartRatePercent:
                  case SecondaryChartType.Cadence:
                  case SecondaryChartType.Power:
                  case SecondaryChartType.Temperature:
                  case SecondaryChartType.VerticalOscillation:
                  case SecondaryChartType.GroundContactTime:
                  case SecondaryChartType.PowerBalance:
                  case SecondaryChartType.TotalHemoglobinConcentration:
                  case SecondaryChartType.SaturatedHemoglobinPercent:
                     if (SameAsPrimary(chartType) == false && IsXAxisLineType)
                     {
                        secondaryTypes.Add(chartType);
                     }
                     break;
                  case SecondaryChartType.ZoneElevationChange:
                  case SecondaryChartType.ZoneDistance:
                  case SecondaryChartType.ZoneTime:
                  case SecondaryChartType.ZoneSpeed:
                  case SecondaryChartType.ZoneSpeedVsAverage:
                  case SecondaryChartType.ZoneAverageHeartRate:
                  case SecondaryChartType.ZoneMaximumHeartRate:
                  case SecondaryChartType.ZoneAverageHeartRatePercent:
                  case SecondaryChartType.ZoneMaximumHeartRatePercent:
                     if (SameAsPrimary(chartType) == false && IsXAxisCategoryType)
                     {
                        secondaryTypes.Add(chartType);
                     }
                     break;
               }
            }
            return secondaryTypes;
         }
      }

      /// <summary>
      /// True for Time and Distance only; TrackTime counts as neither a line axis nor a category
      /// axis here.
      /// </summary>
      private bool IsXAxisLineType
      {
         get
         {
            XAxisTypes type = XAxisType;
            return (type == XAxisTypes.Time || type == XAxisTypes.Distance);
         }
      }

      private bool IsXAxisCategoryType
      {
         get
         {
            return (XAxisType == XAxisTypes.Category);
         }
      }

      /// <summary>
      /// True when a secondary entry would repeat the primary measure in any of its Time, Distance
      /// or DataTrack forms. Grade, Speed and HeartRatePercent have no DataTrack form to match.
      /// None and any unlisted value return false.
      /// </summary>
      private bool SameAsPrimary(SecondaryChartType secondaryChart)
      {
         switch (secondaryChart)
         {
            case SecondaryChartType.Elevation:
               return chartType == ChartType.ElevationTime ||
                  chartType == ChartType.ElevationDistance ||
                  chartType == ChartType.ElevationDataTrack;
            case SecondaryChartType.Grade:
               return chartType == ChartType.GradeTime ||
                  chartType == ChartType.GradeDistance;
            case SecondaryChartType.Speed:
               return chartType == ChartType.SpeedTime ||
                  chartType == ChartType.SpeedDistance;
            case SecondaryChartType.HeartRate:
               return chartType == ChartType.HeartRateTime ||
                  chartType == ChartType.HeartRateDistance ||
                  chartType == ChartType.HeartRateDataTrack;
            case SecondaryChartType.HeartRatePercent:
               return chartType == ChartType.HeartRatePercentTime ||
                  chartType == ChartType.HeartRatePercentDistance;
            case SecondaryChartType.Cadence:
               return chartType == ChartType.CadenceTime ||
                  chartType == ChartType.CadenceDistance ||
                  chartType == ChartType.CadenceDataTrack;
            case SecondaryChartType.Power:
               return chartType == ChartType.PowerTime ||
                  chartType == ChartType.PowerDistance ||
                  chartType == ChartType.PowerDataTrack;
            case SecondaryChartType.Temperature:
               return chartType == ChartType.TemperatureTime ||
                  chartType == ChartType.TemperatureDistance ||
                  chartType == ChartType.TemperatureDataTrack;
            case SecondaryChartType.VerticalOscillation:
               return chartType == ChartType.VerticalOscillationTime ||
                  chartType == ChartType.VerticalOscillationDistance ||
                  chartType == ChartType.VerticalOscillationDataTrack;
            case SecondaryChartType.GroundContactTime:
               return chartType == ChartType.GroundContactTimeTime ||
                  chartType == ChartType.GroundContactTimeDistance ||
                  chartType == ChartType.GroundContactTimeDataTrack;
            case SecondaryChartType.PowerBalance:
               return chartType == ChartType.PowerBalanceTime ||
                  chartType == ChartType.PowerBalanceDistance ||
                  chartType == ChartType.PowerBalanceDataTrack;
            case SecondaryChartType.TotalHemoglobinConcentration:
               return chartType == ChartType.TotalHemoglobinConcentrationTime ||
                  chartType == ChartType.TotalHemoglobinConcentrationDistance ||
                  chartType == ChartType.TotalHemoglobinConcentrationDataTrack;
            case SecondaryChartType.SaturatedHemoglobinPercent:
               return chartType == ChartType.SaturatedHemoglobinPercentTime ||
                  chartType == ChartType.SaturatedHemoglobinPercentDistance ||
                  chartType == ChartType.SaturatedHemoglobinPercentDataTrack;

            case SecondaryChartType.ZoneDistance:
               return chartType == ChartType.ZoneDistance;
            case SecondaryChartType.ZoneElevationChange:
               return chartType == ChartType.ZoneElevationChange;
            case SecondaryChartType.ZoneSpeed:
               return chartType == ChartType.ZoneSpeed;
            case SecondaryChartType.ZoneSpeedVsAverage:
               return chartType == ChartType.ZoneSpeedVsAverage;
            case SecondaryChartType.ZoneTime:
               return chartType == ChartType.ZoneTime;
            case SecondaryChartType.ZoneAverageHeartRate:
               return chartType == ChartType.ZoneAverageHeartRate;
            case SecondaryChartType.ZoneMaximumHeartRate:
               return chartType == ChartType.ZoneMaximumHeartRate;
            case SecondaryChartType.ZoneAverageHeartRatePercent:
               return chartType == ChartType.ZoneAverageHeartRatePercent;
            case SecondaryChartType.ZoneMaximumHeartRatePercent:
               return chartType == ChartType.ZoneMaximumHeartRatePercent;

         }
         return false;
      }

      /// <summary>
      /// Maps each stored entry to the concrete chart type for the current axis, for example Speed
      /// becomes SpeedTime on Time and SpeedDistance on Distance. Entries that do not fit the axis
      /// are skipped. SameAsPrimary is not consulted here; pruning against the primary happens when
      /// SecondaryCharts is set through the Type setter or the picker.
      /// </summary>
      private IList<ChartType> ActualSecondaryChartTypes
      {
         get
         {
            XAxisTypes xType = XAxisType;
            IList<ChartType> types = new List<ChartType>();
            foreach (SecondaryChartType secondaryChart in secondaryCharts)
            {
               switch (secondaryChart)
               {
                  case SecondaryChartType.Elevation:
                     if (xType == XAxisTypes.Time)
                     {
                        types.Add(ChartType.ElevationTime);
                     }
                     else if (xType == XAxisTypes.Distance)
                     {
                        types.Add(ChartType.ElevationDistance);
                     }
                     break;
                  case SecondaryChartType.Grade:
                     if (xType == XAxisTypes.Time)
                     {
                        types.Add(ChartType.GradeTime);
                     }
                     else if (xType == XAxisTypes.Distance)
                     {
                        types.Add(ChartType.GradeDistance);
                     }
                     break;
                  case SecondaryChartType.Speed:
                     if (xType == XAxisTypes.Time)
                     {
                        types.Add(ChartType.SpeedTime);
                     }
                     else if (xType == XAxisTypes.Distance)
                     {
                        types.Add(ChartType.SpeedDistance);
                     }
                     break;
                  case SecondaryChartType.HeartRate:
                     if (xType == XAxisTypes.Time)
                     {
                        types.Add(ChartType.HeartRateTime);
                     }
                     else if (xType == XAxisTypes.Distance)
                     {
                        types.Add(ChartType.HeartRateDistance);
                     }
                     break;
                  case SecondaryChartType.HeartRatePercent:
                     if (xType == XAxisTypes.Time)
                     {
                        types.Add(ChartType.HeartRatePercentTime);
                     }
                     else if (xType == XAxisTypes.Distance)
                     {
                        types.Add(ChartType.HeartRatePercentDistance);
                     }
                     break;
                  case SecondaryChartType.Cadence:
                     if (xType == XAxisTypes.Time)
                     {
                        types.Add(ChartType.CadenceTime);
                     }
                     else if (xType == XAxisTypes.Distance)
                     {
                        types.Add(ChartType.CadenceDistance);
                     }
                     break;
                  case SecondaryChartType.Power:
                     if (xType == XAxisTypes.Time)
                     {
                        types.Add(ChartType.PowerTime);
                     }
                     else if (xType == XAxisTypes.Distance)
                     {
                        types.Add(ChartType.PowerDistance);
                     }
                     break;
                  case SecondaryChartType.Temperature:
                     if (xType == XAxisTypes.Time)
                     {
                        types.Add(ChartType.TemperatureTime);
                     }
                     else if (xType == XAxisTypes.Distance)
                     {
                        types.Add(ChartType.TemperatureDistance);
                     }
                     break;
                  case SecondaryChartType.VerticalOscillation:
                     if (xType == XAxisTypes.Time)
                     {
                        types.Add(ChartType.VerticalOscillationTime);
                     }
                     else if (xType == XAxisTypes.Distance)
                     {
                        types.Add(ChartType.VerticalOscillationDistance);
                     }
                     break;
                  case SecondaryChartType.GroundContactTime:
                     if (xType == XAxisTypes.Time)
                     {
                        types.Add(ChartType.GroundContactTimeTime);
                     }
                     else if (xType == XAxisTypes.Distance)
                     {
                        types.Add(ChartType.GroundContactTimeDistance);
                     }
                     break;
                  case SecondaryChartType.PowerBalance:
                     if (xType == XAxisTypes.Time)
                     {
                        types.Add(ChartType.PowerBalanceTime);
                     }
                     else if (xType == XAxisTypes.Distance)
                     {
                        types.Add(ChartType.PowerBalanceDistance);
                     }
                     break;
                  case SecondaryChartType.TotalHemoglobinConcentration:
                     if (xType == XAxisTypes.Time)
                     {
                        types.Add(ChartType.TotalHemoglobinConcentrationTime);
                     }
                     else if (xType == XAxisTypes.Distance)
                     {
                        types.Add(ChartType.TotalHemoglobinConcentrationDistance);
                     }
                     break;
                  case SecondaryChartType.SaturatedHemoglobinPercent:
                     if (xType == XAxisTypes.Time)
                     {
                        types.Add(ChartType.SaturatedHemoglobinPercentTime);
                     }
                     else if (xType == XAxisTypes.Distance)
                     {
                        types.Add(ChartType.SaturatedHemoglobinPercentDistance);
                     }
                     break;
                  case SecondaryChartType.ZoneDistance:
                     if (xType == XAxisTypes.Category)
                     {
                        types.Add(ChartType.ZoneDistance);
                     }
                     break;
                  case SecondaryChartType.ZoneElevationChange:
                     if (xType == XAxisTypes.Category)
                     {
                        types.Add(ChartType.ZoneElevationChange);
                     }
                     break;
                  case SecondaryChartType.ZoneSpeed:
                     if (xType == XAxisTypes.Category)
                     {
                        types.Add(ChartType.ZoneSpeed);
                     }
                     break;
                  case SecondaryChartType.ZoneSpeedVsAverage:
                     if (xType == XAxisTypes.Category)
                     {
                        types.Add(ChartType.ZoneSpeedVsAverage);
                     }
                     break;
                  case SecondaryChartType.ZoneAverageHeartRate:
                     if (xType == XAxisTypes.Category)
                     {
                        types.Add(ChartType.ZoneAverageHeartRate);
                     }
                     break;
                  case SecondaryChartType.ZoneMaximumHeartRate:
                     if (xType == XAxisTypes.Category)
                     {
                        types.Add(ChartType.ZoneMaximumHeartRate);
                     }
                     break;
                  case SecondaryChartType.ZoneAverageHeartRatePercent:
                     if (xType == XAxisTypes.Category)
                     {
                        types.Add(ChartType.ZoneAverageHeartRatePercent);
                     }
                     break;
                  case SecondaryChartType.ZoneMaximumHeartRatePercent:
                     if (xType == XAxisTypes.Category)
                     {
                        types.Add(ChartType.ZoneMaximumHeartRatePercent);
                     }
                     break;
                  case SecondaryChartType.ZoneTime:
                     if (xType == XAxisTypes.Category)
                     {
                        types.Add(ChartType.ZoneTime);
                     }
                     break;
               }
            }
            return types;
         }
      }


      /// <summary>
      /// Returns 0 for a null or empty track and for times before the track starts, and the last
      /// distance for times after it ends. Times in between are interpolated, so with 0 m at
      /// 10:00:00 and 400 m at 10:01:40, a time of 10:00:25 gives 100 m.
      /// </summary>
      private static float MovingDistanceAtTime(INumericTimeDataSeries movingDistanceTrack, DateTime time)
      {
         if (movingDistanceTrack == null || movingDistanceTrack.Count == 0)
         {
            return 0;
         }
         if (time < movingDistanceTrack.StartTime)
         {
            return 0;
         }
         DateTime endTime = movingDistanceTrack.StartTime.AddSeconds(movingDistanceTrack[movingDistanceTrack.Count - 1].ElapsedSeconds);
         if (time > endTime)
         {
            return movingDistanceTrack[movingDistanceTrack.Count - 1].Value;
         }
         return movingDistanceTrack.GetInterpolatedValue(time).Value;
      }


      // Other helpers:
      bool CanEditTrack(ChartType type)
      {
         // Only track-time series can be dragged, and only while the chart is not read-only.
         return !ReadOnly && XAxisTypeForChartType(type) == XAxisTypes.TrackTime;
      }
      #endregion

      /// <summary>
      /// Date ranges drawn as highlighted regions by RefreshSelectedRanges. This may be the
      /// selected zone's own Times object; it is replaced with a fresh empty series, not cleared in
      /// place.
      /// </summary>
      private IValueRangeSeries<DateTime> selectedRanges = new ValueRangeSeries<DateTime>();
      /// <summary>
      /// Clock time that maps to x = 0 on Time and TrackTime axes. It is set by
      /// AddPrimaryDataSeries and stays MinValue when the primary could not be drawn, which the
      /// highlight code checks before converting.
      /// </summary>
      private DateTime xAxisOrigin = DateTime.MinValue;
      /// <summary>
      /// The default is an empty fixed-size array, so the list must be replaced through
      /// SecondaryCharts rather than added to.
      /// </summary>
      IList<SecondaryChartType> secondaryCharts = new SecondaryChartType[] {};
      /// <summary>
      /// Starts read-only, so series cannot be dragged until ReadOnly is set to false.
      /// </summary>
      private bool readOnly = true;

      /// <summary>
      /// Supplies the columns and zone data on the Category axis; changed through ZoneCategory.
      /// </summary>
      private ZoneCategoryInfo zoneCategory;
      /// <summary>
      /// Selected zone; RefreshSelectedRanges looks it up among the category formatter's keys.
      /// </summary>
      private ZoneInfo zone;
      private IActivity lastChartedActivity;
      private XAxisTypes lastChartedXAxisType = XAxisTypes.Distance;

      private ChartSelection chartSelection;

      #region Designer helpers

      /// <summary>
      /// Re-raises the inner chart's move with the original sender and arguments.
      /// </summary>
      private void lineChart_MovingData(object sender, ChartBase.MovingDataEventArgs e)
      {
         MovingData(sender, e);
      }

      /// <summary>
      /// Handles edits to the charted activity. Nothing happens before the window handle exists.
      /// Calls from other threads are re-posted asynchronously to the UI thread with the same
      /// arguments, and a refresh with autozoom runs only when the changed property feeds a drawn
      /// measure.
      /// </summary>
      private void OnActivityPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         if (!IsHandleCreated)
         {
            return;
         }

         // PropertyChanged event must occur in my thread in order to get graphics context.
         if (InvokeRequired)
         {
            System.Windows.Forms.MethodInvoker invoker = null;
            if (invoker == null)
            {
               // The anonymous method captures sender and e, so the re-posted call sees the same
               // event.
               invoker = delegate { OnActivityPropertyChanged(sender, e); };
            }
            BeginInvoke(invoker);
            return;
         }

         // Unrelated property changes are ignored, which avoids a rebuild for every edit.
         if (CurrentChartActivityProperties.Contains(e.PropertyName))
         {
            AutozoomNextRefresh = true;
            RefreshData();
         }
      }

      /// <summary>
      /// Names of the activity properties behind the primary measure and every drawn secondary
      /// measure. Names added for the secondaries are checked for duplicates before being added.
      /// </summary>
      private IList<string> CurrentChartActivityProperties
      {
         get
         {
            List<string> properties = new List<string>();

            properties.AddRange(ActivityPropertyForChartType(chartType));

            IList<ChartType> availableSecondaryCharts = ActualSecondaryChartTypes;
            foreach (ChartType type in availableSecondaryCharts)
            {
               IList<string> moreProperties = ActivityPropertyForChartType(type);
               foreach (string property in moreProperties)
               {
                  if (!properties.Contains(property))
                  {
                     properties.Add(property);
                  }
               }
            }
            return properties;
         }
      }

      // Comparers:

      static bool CategoriesChanged(ZoneCategoryInfo category1, ZoneCategoryInfo category2)
      {
         // Two nulls count as unchanged and exactly one null counts as changed; otherwise the
         // wrapped Category values are compared with !=.
         if (category1 == null)
         {
            return !(category2 == null);
         }
         if (category2 == null)
         {
            return true;
         }
         return category1.Category != category2.Category;
      }

      /// <summary>
      /// Redraws the highlighted regions from selectedRanges on every series for the current axis.
      /// Ranges of zero or negative width are skipped. On a Category axis the selected zone is
      /// marked as a column selection through ChartSelection instead of as regions.
      /// </summary>
      protected override void RefreshSelectedRanges()
      {
         if (this.activity != null)
         {
            ActivityInfo info = ActivityInfoCache.Instance.GetInfo(this.activity);
            XAxisTypes xType = XAxisType;
            switch (xType)
            {
               case XAxisTypes.Time:
                  foreach (ChartDataSeries chartDataSeries in lineChart.DataSeries)
                  {
                     // Each series loses its old regions first, so ranges removed since the last
                     // draw disappear.
                     chartDataSeries.ClearSelectedRegions();
                     if (chartDataSeries.Points.Count > 0 && xAxisOrigin != DateTime.MinValue)
                     {
                        IValueRangeSeries<DateTime> pausedTimes = info.NonMovingTimes;
                        foreach (IValueRange<DateTime> range in selectedRanges)
                        {
                           // The same TimeNotPaused mapping the points use, so a range lines up
                           // with its samples.
                           float xMin = (float)DateTimeRangeSeries.TimeNotPaused(xAxisOrigin, range.Lower, pausedTimes).TotalSeconds;
                           float xMax = (float)DateTimeRangeSeries.TimeNotPaused(xAxisOrigin, range.Upper, pausedTimes).TotalSeconds;
                           if (xMax > xMin)
                           {
                              chartDataSeries.AddSelecedRegion(xMin, xMax);
                           }
                        }
                     }
                  }
                  break;

               case XAxisTypes.TrackTime:
                  foreach (ChartDataSeries chartDataSeries in lineChart.DataSeries)
                  {
                     chartDataSeries.ClearSelectedRegions();
                     if (chartDataSeries.Points.Count > 0 && xAxisOrigin != DateTime.MinValue)
                     {
                        foreach (IValueRange<DateTime> range in selectedRanges)
                        {
                           // Track time is a plain offset from the origin: a range from 09:02:00
                           // to 09:03:00 with origin 09:00:00 becomes 120..180.
                           float xMin = (float)(range.Lower - xAxisOrigin).TotalSeconds;
                           float xMax = (float)(range.Upper - xAxisOrigin).TotalSeconds;
                           if (xMax > xMin)
                           {
                              chartDataSeries.AddSelecedRegion(xMin, xMax);
                           }
                        }
                     }
                  }
                  break;
               case XAxisTypes.Distance:
                  foreach (ChartDataSeries chartDataSeries in lineChart.DataSeries)
                  {
                     chartDataSeries.ClearSelectedRegions();
                     INumericTimeDataSeries distanceTrack = info.MovingDistanceMetersTrack;
                     if (chartDataSeries.Points.Count > 0 && distanceTrack != null && distanceTrack.Count > 0)
                     {
                        DateTime endTime = distanceTrack.EntryDateTime(distanceTrack[distanceTrack.Count - 1]);
                        foreach (IValueRange<DateTime> range in selectedRanges)
                        {
                           DateTime start = range.Lower;
                           DateTime end = range.Upper;
                           // Ranges are clamped to the moving-distance track before interpolation,
                           // so a range that starts before the track begins at distance 0.
                           if (start < distanceTrack.StartTime)
                           {
                              start = distanceTrack.StartTime;
                           }
                           if (end > endTime)
                           {
                              end = endTime;
                           }
                           ITimeValueEntry<Single> startValue = distanceTrack.GetInterpolatedValue(start);
                           ITimeValueEntry<Single> endValue = distanceTrack.GetInterpolatedValue(end);
                           if (startValue != null && endValue != null)
                           {
                              float startDistance = (float)Length.Convert(startValue.Value, Length.Units.Meter, activity.Category.DistanceUnits);
                              float endDistance = (float)Length.Convert(endValue.Value, Length.Units.Meter, activity.Category.DistanceUnits);
                              if (endDistance > startDistance)
                              {
                                 chartDataSeries.AddSelecedRegion(startDistance, endDistance);
                              }
                           }
                        }
                     }
                  }
                  break;
               case XAxisTypes.Category:
                  if (lineChart.XAxis.Formatter is DravoVanSoftware.Common.Visuals.Chart.Formatter.Category)
                  {
                     // With no zone, or with the total row, the column selection is cleared.
                     if (zone != null && zone.TotalInfo != zone)
                     {
                        DravoVanSoftware.Common.Visuals.Chart.Formatter.Category formatter = (DravoVanSoftware.Common.Visuals.Chart.Formatter.Category)(lineChart.XAxis.Formatter);
                        int num = 0;
                        foreach (object key in formatter.Keys)
                        {
                           // Zones are matched by reference against the stored keys; the index
                           // found is the zone's column.
                           if (key == zone)
                           {
                              chartSelection.SetSelectedCategory(num);
                              chartSelection.RestoreSelection();
                              break;
                           }
                           ++num;
                        }
                     }
                     else
                     {
                        chartSelection.SetSelectedCategory(float.NaN);
                        chartSelection.RestoreSelection();
                     }
                  }
                  break;
            }
         }
      }

      protected override void RestoreSavedChartSelections()
      {
         chartSelection.RestoreSelection();
      }

      /// <summary>
      /// Replaces the highlighted ranges and the selected zone within one update block. Null ranges
      /// become an empty series.
      /// </summary>
      private void SetSelectedRanges(ZoneInfo zone, IValueRangeSeries<DateTime> ranges, bool bClearSelected)
      {
         if (ranges == null)
         {
            ranges = new ValueRangeSeries<DateTime>();
         }
         bool updated = true;
         try
         {
            updated = lineChart.BeginUpdate();
            // The old single selection is cleared before the new ranges are assigned, because
            // SetSelectedRange with clearing also empties selectedRanges; the assignment below
            // must come after it.
            if (bClearSelected)
            {
               SetSelectedRange(DateTime.MinValue, DateTime.MinValue);
            }
            this.zone = zone;
            selectedRanges = ranges;

            RefreshSelectedRanges();
         }
         finally
         {
            if (updated)
            {
               lineChart.EndUpdate();
            }
         }
      }

      /// <summary>
      /// Selects one date range on every series, mapped to the current axis. An end of MinValue
      /// clears the selection. On the Distance axis the range is clamped to the moving-distance
      /// track and interpolated. A reversed result, or a Category axis, also clears it.
      /// </summary>
      private void SetSelectedRange(DateTime start, DateTime end, bool bClearSelectedRanges)
      {
         bool updated = true;
         try
         {
            updated = lineChart.BeginUpdate();
            // When requested, the highlighted ranges are reset as well, and each series' regions
            // are removed in the loop below.
            if (bClearSelectedRanges)
            {
               selectedRanges = new ValueRangeSeries<DateTime>();
            }
            if (activity != null)
            {
               // The range is stored first so a later rebuild can restore it through
               // RestoreSelection.
               chartSelection.SetSelectedRange(start, end);
               ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
               XAxisTypes xType = XAxisType;

               foreach (ChartDataSeries chartDataSeries in lineChart.DataSeries)
               {
                  if (bClearSelectedRanges)
                  {
                     chartDataSeries.ClearSelectedRegions();
                  }
                  float xMin = float.NaN;
                  float xMax = float.NaN;

                  if (end != DateTime.MinValue)
                  {
                     switch (xType)
                     {
                        case XAxisTypes.Time:
                        {
                           if (xAxisOrigin != DateTime.MinValue)
                           {
                              IValueRangeSeries<DateTime> pausedTimes = info.NonMovingTimes;

                              float startTimeSeconds = (float)DateTimeRangeSeries.TimeNotPaused(xAxisOrigin, start, pausedTimes).TotalSeconds;
                              float endTimeSeconds = (float)DateTimeRangeSeries.TimeNotPaused(xAxisOrigin, end, pausedTimes).TotalSeconds;
                              // Unlike the highlight code, a zero-width range is accepted here; it
                              // is turned into a start-only selection below.
                              if (endTimeSeconds >= startTimeSeconds)
                              {
                                 xMin = startTimeSeconds;
                                 xMax = endTimeSeconds;
                              }
                           }
                           break;
                        }
                        case XAxisTypes.TrackTime:
                        {
                           if (xAxisOrigin != DateTime.MinValue)
                           {
                              float startSeconds = (float)(start - xAxisOrigin).TotalSeconds;
                              float endSeconds = (float)(end - xAxisOrigin).TotalSeconds;

                              if (endSeconds >= startSeconds)
                              {
                                 xMin = startSeconds;
                                 xMax = endSeconds;
                              }
                           }
                           break;
                        }
                        case XAxisTypes.Distance:
                        {
                           INumericTimeDataSeries distanceTrack = info.MovingDistanceMetersTrack;
                           if (distanceTrack != null && distanceTrack.Count > 0)
                           {
                              DateTime endTime = distanceTrack.EntryDateTime(distanceTrack[distanceTrack.Count - 1]);
                              if (start < distanceTrack.StartTime)
                              {
                                 start = distanceTrack.StartTime;
                              }
                              if (end > endTime)
                              {
                                 end = endTime;
                              }
                              ITimeValueEntry<Single> startValue = distanceTrack.GetInterpolatedValue(start);
                              ITimeValueEntry<Single> endValue = distanceTrack.GetInterpolatedValue(end);
                              if (startValue != null && endValue != null)
                              {
                                 float startDistance = (float)Length.Convert(startValue.Value, Length.Units.Meter, activity.Category.DistanceUnits);
                                 float endDistance = (float)Length.Convert(endValue.Value, Length.Units.Meter, activity.Category.DistanceUnits);
                                 if (endDistance >= startDistance)
                                 {
                                    xMin = startDistance;
                                    xMax = endDistance;
                                 }
                              }
                           }
                           break;
                        }
                     }
                  }
                  // A zero-width range is passed with a NaN end, the same start-only form a single
                  // click produces.
                  if (xMax == xMin)
                  {
                     xMax = float.NaN;
                  }

                  chartDataSeries.SetSelectedRange(xMin, xMax);
               }
            }
         }
         finally
         {
            if (updated)
            {
               lineChart.EndUpdate();
            }
         }
      }

      /// <summary>
      /// Disposes the designer container when there is one, then lets the base class release the
      /// rest.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Component Designer generated code

      /// <summary> 
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.SuspendLayout();
         // 
         // ActivityDetailChart
         // 
         this.Name = "ActivityDetailChart";
         this.Size = new System.Drawing.Size(389, 243);
         this.ResumeLayout(false);

      }

      #endregion

      /// <summary>
      /// Designer component container; Dispose releases it only when it is not null.
      /// </summary>
      private System.ComponentModel.IContainer components;
  
      #endregion
   }

}
