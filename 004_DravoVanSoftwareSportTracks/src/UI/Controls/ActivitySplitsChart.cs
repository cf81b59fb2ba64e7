/*
 * Draws a per-lap chart for one activity. Each lap in the list becomes one x-axis category at
 * index 0, 1, 2 and so on. One primary series is drawn as bars, and any chosen secondary chart
 * types are drawn as lines on right-hand axes. SetActivity and SetLaps only store the activity,
 * the selected lap and the lap list. The CreateDataSeries override rebuilds every series from
 * them: FillDataSeries picks the axis label and formatter, and FillLapsChartDataSeries computes
 * one Y value per lap. The nested ChartSelection keeps one selected x range shared across all
 * series and raises SelectedLapsChanged with the lap under it. SetSelectedLap goes the other way,
 * mapping a lap object back to its category index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Xml.Serialization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using DravoVanSoftware.Common.Visuals.Chart.Formatter;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
  /// <summary>
  /// Holds the lap list, the selected lap and the label mode. Every x position in every series is a
  /// lap index into the laps list, and the x-axis Category formatter keeps the same order.
  /// </summary>
  public class ActivitySplitsChart : ActivityChartBase
  {
    /// <summary>
    /// Declared with new, so it hides a base member of the same name. When raised by
    /// ChartSelection, Laps holds zero laps (no selection) or exactly one lap.
    /// </summary>
    new public class SelectedLapsChangedEventArgs : EventArgs
    {
      public IList<LapDetailInfo> Laps;
      public SelectedLapsChangedEventArgs(IList<LapDetailInfo> laps)
      {
        this.Laps = laps;
      }
    }
    public delegate void SelectedLapsChangedHandler(object sender, SelectedLapsChangedEventArgs e);

    /// <summary>
    /// Chooses both the text of each category label and the distance unit used for speed and pace
    /// values. DistanceActivity uses the activity category's own distance unit.
    /// </summary>
    public enum XAxisLabelType
    {
      /// <summary>
      /// Text string of time since activity start, to end of each lap
      /// </summary>
      Time,
      /// <summary>
      /// Distance since activity start, to end of each lap
      /// </summary>
      DistanceActivity,
      /// <summary>
      /// Distance since activity start, in miles
      /// </summary>
      DistanceMile,
      /// <summary>
      /// Distance since activity start, in kilometers
      /// </summary>
      DistanceKilometer,
    }

    /// <summary>
    /// Keeps the chart's current x selection as a start/end pair and keeps all data series agreeing
    /// on it. The constructor hooks chart.lineChart's events, so lineChart must already exist when
    /// this is built.
    /// </summary>
    private class ChartSelection
    {
      private ActivitySplitsChart chart;
      /// <summary>
      /// NaN in these two fields means no selection. SetSelectedLap stores a lap index in the start
      /// field and NaN in the end field.
      /// </summary>
      private float xSelectionStart = float.NaN;
      private float xSelectionEnd = float.NaN;
      public ChartSelection(ActivitySplitsChart chart)
      {
        this.chart = chart;
        chart.lineChart.SelectingData += new ChartBase.SelectDataHandler(lineChart_SelectingData);
        chart.lineChart.SelectData += new ChartBase.SelectDataHandler(lineChart_SelectData);
      }
      /// <summary>
      /// Runs while the user is still selecting. The range is read from the series under the
      /// pointer and copied to every other series, so they all highlight the same laps. The handler
      /// then forwards to the select handler so listeners are updated live, not only when the drag
      /// finishes.
      /// </summary>
      private void lineChart_SelectingData(object sender, ChartBase.SelectDataEventArgs e)
      {
        e.DataSeries.GetSelectedRange(out xSelectionStart, out xSelectionEnd);
        if (chart.lineChart.DataSeries.Count > 0)
        {
          bool changed = true;
          try
          {
            // The update batch avoids one redraw per series. EndUpdate runs in finally only when
            // BeginUpdate returned true, so the two calls stay paired even if SetSelectedRange
            // throws.
            changed = chart.lineChart.BeginUpdate();
            foreach (ChartDataSeries series in chart.lineChart.DataSeries)
            {
              if (series != e.DataSeries)
                series.SetSelectedRange(xSelectionStart, xSelectionEnd);
            }
          }
          finally
          {
            if (changed)
              chart.lineChart.EndUpdate();
          }
        }
        lineChart_SelectData(sender, e);
      }
      private void lineChart_SelectData(object sender, ChartBase.SelectDataEventArgs e)
      {
        // With no series or no activity, the stored range is reset to NaN, which produces an empty
        // lap list below.
        if (e.DataSeries != null && chart.activity != null)
          e.DataSeries.GetSelectedRange(out xSelectionStart, out xSelectionEnd);
        else
        {
          xSelectionStart = float.NaN;
          xSelectionEnd = float.NaN;
        }
        // The event is raised only when there is a subscriber and the x axis uses the Category
        // formatter. AddPrimaryDataSeries installs that formatter only when the lap list is not
        // empty.
        if (chart.gr != null && chart.lineChart.XAxis.Formatter is Category)
        {
          IList<LapDetailInfo> laps = new List<LapDetailInfo>();
          if (!float.IsNaN(xSelectionStart))
          {
            Category axisCategories = (Category)chart.lineChart.XAxis.Formatter;
            // Only the start of the range is used, and it is truncated to a key index. For
            // example, a start of 2.7 selects Keys[2], the third lap. A negative start or one past
            // the last key adds nothing, so an empty list is sent.
            if (xSelectionStart >= 0 && xSelectionStart < axisCategories.Keys.Count)
              laps.Add((LapDetailInfo)axisCategories.Keys[(int)xSelectionStart]);
          }
          chart.gr(chart, new SelectedLapsChangedEventArgs(laps));
        }
      }
      /// <summary>
      /// Only records the index. Series are not touched until RestoreSelection is called.
      /// </summary>
      public void SetSelectedLap(float lapNum)
      {
        xSelectionStart = lapNum;
        xSelectionEnd = float.NaN;
      }
      /// <summary>
      /// Pushes the stored range to every series as it stands, NaN included. It does not call the
      /// select handler, so SelectedLapsChanged is not raised.
      /// </summary>
      public void RestoreSelection()
      {
        foreach (ChartDataSeries series in chart.lineChart.DataSeries)
          series.SetSelectedRange(xSelectionStart, xSelectionEnd);
      }
    }

    #region Private members
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Backing delegate for the SelectedLapsChanged event. ChartSelection invokes it directly.
    /// </summary>
    private SelectedLapsChangedHandler gr;
    /// <summary>
    /// Laps in chart order, as stored by SetLaps. Index i here is x position i in every series and
    /// key i in the x-axis Category formatter.
    /// </summary>
    private IList<LapDetailInfo> laps;
    private XAxisLabelType xAxisLabelType;
    /// <summary>
    /// Currently selected lap. RefreshSelectedRanges finds it among the category keys by reference.
    /// SetLaps clears it when the lap list changes.
    /// </summary>
    private LapDetailInfo lap;
    private IActivity lastChartedActivity;
    /// <summary>
    /// Starts empty, so by default CreateDataSeries adds only the primary series.
    /// </summary>
    private IList<ChartType> secondaryCharts = new ChartType[] { };
    private ChartSelection chartSelection;
    #endregion

    #region Private Methods
    /// <summary>
    /// Builds twelve column definitions, one per chartable lap measure, each with width 100. Each
    /// is keyed by its ChartType name, which is what lets SelectMoreCharts turn the chosen keys
    /// back into enum values with Enum.Parse.
    /// </summary>
    private IList<DravoVanSoftware.Common.Visuals.IListColumnDefinition> AllSecondaryColumns
    {
      get
      {
        IList<DravoVanSoftware.Common.Visuals.IListColumnDefinition> secondaryColumns = new List<DravoVanSoftware.Common.Visuals.IListColumnDefinition>();

        secondaryColumns.Add(new ListItemInfo(ChartType.ZoneTime.ToString(), ActivitySplitsChart.ChartTitleForType(activity, ChartType.ZoneTime), null, 100, StringAlignment.Near));
        secondaryColumns.Add(new ListItemInfo(ChartType.ZoneSpeed.ToString(), ActivitySplitsChart.ChartTitleForType(activity, ChartType.ZoneSpeed), null, 100, StringAlignment.Near));
        secondaryColumns.Add(new ListItemInfo(ChartType.ZoneAccumulatedSpeed.ToString(), ActivitySplitsChart.ChartTitleForType(activity, ChartType.ZoneAccumulatedSpeed), null, 100, StringAlignment.Near));
        secondaryColumns.Add(new ListItemInfo(ChartType.ZoneSpeedChangeLast.ToString(), ActivitySplitsChart.ChartTitleForType(activity, ChartType.ZoneSpeedChangeLast), null, 100, StringAlignment.Near));
        secondaryColumns.Add(new ListItemInfo(ChartType.ZoneSpeedVsAverage.ToString(), ActivitySplitsChart.ChartTitleForType(activity, ChartType.ZoneSpeedVsAverage), null, 100, StringAlignment.Near));
        secondaryColumns.Add(new ListItemInfo(ChartType.ZoneElevationChange.ToString(), ActivitySplitsChart.ChartTitleForType(activity, ChartType.ZoneElevationChange), null, 100, StringAlignment.Near));
        secondaryColumns.Add(new ListItemInfo(ChartType.ZoneAverageHeartRate.ToString(), ActivitySplitsChart.ChartTitleForType(activity, ChartType.ZoneAverageHeartRate), null, 100, StringAlignment.Near));
        secondaryColumns.Add(new ListItemInfo(ChartType.ZoneMaximumHeartRate.ToString(), ActivitySplitsChart.ChartTitleForType(activity, ChartType.ZoneMaximumHeartRate), null, 100, StringAlignment.Near));
        secondaryColumns.Add(new ListItemInfo(ChartType.ZoneAverageHeartRatePercent.ToString(), ActivitySplitsChart.ChartTitleForType(activity, ChartType.ZoneAverageHeartRatePercent), null, 100, StringAlignment.Near));
        secondaryColumns.Add(new ListItemInfo(ChartType.ZoneMaximumHeartRatePercent.ToString(), ActivitySplitsChart.ChartTitleForType(activity, ChartType.ZoneMaximumHeartRatePercent), null, 100, StringAlignment.Near));
        secondaryColumns.Add(new ListItemInfo(ChartType.ZoneAverageCadence.ToString(), ActivitySplitsChart.ChartTitleForType(activity, ChartType.ZoneAverageCadence), null, 100, StringAlignment.Near));
        secondaryColumns.Add(new ListItemInfo(ChartType.ZoneAveragePower.ToString(), ActivitySplitsChart.ChartTitleForType(activity, ChartType.ZoneAveragePower), null, 100, StringAlignment.Near));

        return secondaryColumns;
      }
    }

    /// <summary>
    /// Returns the current secondary list as it is, with no filtering. SelectMoreCharts uses it as
    /// the list that starts out checked.
    /// </summary>
    private IList<ChartType> CompatibleSecondaryChartTypes
    {
      get
      {
        return secondaryCharts;
      }
    }

    /// <summary>
    /// Also returns the stored list unfiltered. CreateDataSeries iterates it and skips
    /// ChartType.None entries itself.
    /// </summary>
    private IList<ChartType> ActualSecondaryChartTypes
    {
      get
      {
        return secondaryCharts;
      }
    }
    #endregion

    #region Constructor
    /// <summary>
    /// Chart to show speed, heart rate, elevation, etc and zones by laps
    /// </summary>
    public ActivitySplitsChart()
      : base()
    {
      this.InitializeComponent();
      // ChartSelection subscribes to lineChart events in its constructor, so it is created after
      // InitializeComponent has run.
      this.chartSelection = new ChartSelection(this);
    }
    #endregion

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.Name = "ActivitySplitsChart";
      this.Size = new System.Drawing.Size(389, 243);
      this.ResumeLayout(false);
    }

    #region Public Methods
    /// <summary>
    /// Tells this chart what laps to use in its chart
    /// </summary>
    /// <param name="laps"></param>
    /// <param name="xAxisLabelType"></param>
    public void SetLaps(IList<LapDetailInfo> laps, XAxisLabelType xAxisLabelType)
    {
      // When the laps differ by count or by object reference, the selected lap no longer belongs
      // to the list. It is dropped, and the next refresh rezooms. SetLaps only stores the values;
      // nothing in this method redraws.
      if (LapsChanged(this.laps, laps))
      {
        this.lap = null;
        this.AutozoomNextRefresh = true;
      }
      this.laps = laps;
      this.xAxisLabelType = xAxisLabelType;
    }

    /// <summary>
    /// Chart types for secondary charts
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IList<ActivityChartBase.ChartType> SecondaryCharts
    {
      get { return this.secondaryCharts; }
      set
      {
        // Assigning a new list redraws at once through RefreshData, unlike SetLaps.
        this.secondaryCharts = value;
        this.RefreshData();
      }
    }

    /// <summary>
    /// Provides the title of the chart that the chart's data comes from
    /// </summary>
    public override string ChartTitle
    {
      get
      {
        // Uses the primary chart type with the flag set to false, the same call ChartTitleForType
        // makes.
        return ActivityChartBase.ChartTitleForType(activity, chartType, false);
      }
    }

    /// <summary>
    /// Fires whenever the user changes the selection of laps on this chart
    /// </summary>
    public event SelectedLapsChangedHandler SelectedLapsChanged
    {
      // Synchronized accessors lock on the control instance, so concurrent subscribe and
      // unsubscribe calls are serialized.
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      add
      {
        gr += value;
      }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      remove
      {
        gr -= value;
      }
    }

    /// <summary>
    /// Sets the activity and selected lap that is shown and summarized in the chart when SetLaps is called
    /// </summary>
    /// <param name="activity"></param>
    /// <param name="lap"></param>
    public void SetActivity(IActivity activity, LapDetailInfo lap)
    {
      // The lap is stored before Activity is assigned, so anything the Activity setter triggers
      // already sees the new lap.
      this.lap = lap;
      this.Activity = activity;
    }

    /// <summary>
    /// Moves the highlight to the given lap without raising SelectedLapsChanged. The update batch
    /// collapses the range changes into one redraw.
    /// </summary>
    public void SetSelectedLap(LapDetailInfo lap)
    {
      bool changed = true;
      try
      {
        changed = lineChart.BeginUpdate();
        this.lap = lap;
        RefreshSelectedRanges();
      }
      finally
      {
        if (changed)
          lineChart.EndUpdate();
      }
    }

    /// <summary>
    /// Returns the title of a chart based on current activity and chart type and analysis settings
    /// </summary>
    /// <param name="chartType"></param>
    /// <returns></returns>
    public static string ChartTitleForType(IActivity activity, ChartType chartType)
    {
      return ActivityChartBase.ChartTitleForType(activity, chartType, false);
    }

    /// <summary>
    /// Allows user to choose a new set of secondary charts from the list of all possible
    /// </summary>
    public override void SelectMoreCharts()
    {
      // The current secondary types are passed to the base selection dialog as name strings. If
      // the dialog returns true, the edited names are parsed back into chart types.
      IList<string> selection = new List<string>();
      IList<ActivityChartBase.ChartType> compatible = this.CompatibleSecondaryChartTypes;
      foreach (ActivityChartBase.ChartType c in compatible)
        selection.Add(c.ToString());
      if (base.SelectMoreCharts(this.AllSecondaryColumns, ref selection))
      {
        List<ActivityChartBase.ChartType> newCharts = new List<ActivityChartBase.ChartType>();
        foreach (string s in selection)
        {
          try
          {
            // Names that are not ChartType members are skipped by the empty catch, so the new list
            // can be shorter than the selection.
            newCharts.Add((ActivityChartBase.ChartType)Enum.Parse(typeof(ActivityChartBase.ChartType), s));
          }
          catch { }
        }
        // Goes through the property setter, so the chart redraws with the new secondary series.
        this.SecondaryCharts = newCharts;
      }
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Two null lists count as unchanged, and null against non-null counts as changed. Otherwise
    /// the lists are equal only when they have the same count and the same object at every index.
    /// For example, a fresh list holding copies of the same laps counts as changed.
    /// </summary>
    private static bool LapsChanged(IList<LapDetailInfo> laps1, IList<LapDetailInfo> laps2)
    {
      if (laps1 == null)
        return (laps2 != null);
      if (laps2 == null)
        return true;
      if (laps1.Count != laps2.Count)
        return true;

      // This doesn't do a value comparison, just a reference comparison.  Not sure if we care
      // that a deep equals might be more accurate.
      for (int i = 0; i < laps1.Count; i++)
      {
        if (!Object.ReferenceEquals(laps1[i], laps2[i]))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Mile and Kilometer label modes force that unit. Time and DistanceActivity follow the
    /// activity's category. With no activity, the application's selected category filter decides.
    /// </summary>
    private static Length.Units DistanceUnits(IActivity activity, XAxisLabelType labelType)
    {
      switch (labelType)
      {
        case XAxisLabelType.DistanceMile:
          return Length.Units.Mile;
        case XAxisLabelType.DistanceKilometer:
          return Length.Units.Kilometer;
      }
      // not specific values in XAxisLabelType, so respect the value set in the activity
      if (activity != null)
        return activity.Category.DistanceUnits;
      return ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter.DistanceUnits;
    }

    /// <summary>
    /// Collapses the display unit to one of two speed bases. Foot, yard, mile and nautical mile
    /// become Mile, and any other unit, for example Meter, becomes Kilometer. Speed is then shown
    /// per hour and pace per minute of that base.
    /// </summary>
    private static Length.Units SpeedDistanceUnits(IActivity activity, XAxisLabelType labelType)
    {
      Length.Units distanceUnits = ActivitySplitsChart.DistanceUnits(activity, labelType);
      // For speed, to be accurate, we need to choose a unit that is based on distance only
      // i.e. not elevation units.  
      switch (distanceUnits)
      {
        case Length.Units.Foot:
        case Length.Units.Mile:
        case Length.Units.NauticalMile:
        case Length.Units.Yard:
          return Length.Units.Mile;
        default:
          // Assume any other unit is OK
          return Length.Units.Kilometer;
      }
    }

    /// <summary>
    /// Creates the chart's datasource of points based on the activity and activity chart type
    /// </summary>
    protected override void CreateDataSeries()
    {
      // Rebuilds everything from scratch. Old series and right axes are cleared, the primary
      // series is filled, and secondaries are added only when the primary produced points and an
      // activity is set.
      this.lastChartedActivity = activity;
      IDictionary<ActivityChartBase.ChartType, IAxis> newRightAxis = new Dictionary<ChartType, IAxis>();
      lineChart.DataSeries.Clear();
      lineChart.YAxisRight.Clear();
      if (activity != null && AddPrimaryDataSeries())
      {
        IList<ActivityChartBase.ChartType> actualSecondary = this.ActualSecondaryChartTypes;
        foreach (ActivityChartBase.ChartType chartType in actualSecondary)
        {
          if (chartType != ChartType.None)
          {
            IAxis yAxis = null;
            bool newAxis = false;
            // A right axis from the previous build is reused for the same chart type, so a user's
            // zoom on it survives a refresh. A new axis is autozoomed only once, when it is first
            // added.
            if (this.rightAxis.ContainsKey(chartType))
              yAxis = this.rightAxis[chartType];
            else
            {
              yAxis = new RightVerticalAxis(lineChart);
              newAxis = true;
            }
            // The new series is bound to its axis here, but the axis is added to the chart only if
            // the series gets points.
            ChartDataSeries dataSeries = new ChartDataSeries(lineChart, yAxis);
            FillDataSeries(activity, this.xAxisLabelType, this.laps, dataSeries, chartType);
            // FillDataSeries sets every series to Bar. Secondaries are switched to Line afterwards
            // so they draw over the primary bars.
            dataSeries.ChartType = ChartDataSeries.Type.Line;
            if (dataSeries.Points.Count > 0)
            {
              lineChart.DataSeries.Add(dataSeries);
              lineChart.YAxisRight.Add(yAxis);
              // Each chart type may appear only once in SecondaryCharts, because Dictionary.Add
              // rejects a repeated key.
              newRightAxis.Add(chartType, yAxis);
              if (newAxis)
                lineChart.AutozoomAxis(yAxis, true);
            }
          }
        }
      }
      // Replacing the dictionary drops the axes of chart types that are no longer charted or
      // produced no points.
      this.rightAxis = newRightAxis;
      SetDataSeriesColors();
    }

    /// <summary>
    /// Fills the primary series on the left axis. Returns false and leaves stripes and the x
    /// formatter untouched when no lap yields a value. Otherwise it adds zone stripes for the chart
    /// type and one category label per lap.
    /// </summary>
    private bool AddPrimaryDataSeries()
    {
      // Create the chart data models and axes
      ChartDataSeries dataSeries = new ChartDataSeries(lineChart, lineChart.YAxis);
      FillDataSeries(activity, this.xAxisLabelType, this.laps, dataSeries, this.chartType);

      if (dataSeries.Points.Count > 0)
      {
        // Add the datasource to the chart
        lineChart.DataSeries.Add(dataSeries);

        // Add stripes for existing zones, if appropriate for the chart type
        lineChart.YAxis.Stripes.Clear();
        // Every zone stripe uses this color, with alpha 40 for the fill and alpha 140 for its
        // dashed border lines.
        Color stripeFill = Color.FromArgb(58, 30, 20);
        switch (this.chartType)
        {
          case ChartType.ZoneSpeed:
          case ChartType.ZoneAccumulatedSpeed:
            if (ActivitiesPlugin.Instance.ShowSpeedZoneChartBand)
            {
              IZoneCategory selectedZones = this.SelectedSpeedZone;
              if (selectedZones != null)
              {
                for (int i = 0; i < selectedZones.Zones.Count; i++)
                {
                  INamedLowHighZone zone = selectedZones.Zones[i];
                  // Zone bounds are converted into the axis's speed or pace units. The converted
                  // values can come out in reverse order, so the swap keeps low no greater than
                  // high for AxisStripe.
                  float low = this.SpeedAxisValue(zone.Low, SpeedDistanceUnits(this.activity, this.xAxisLabelType));
                  float high = this.SpeedAxisValue(zone.High, SpeedDistanceUnits(this.activity, this.xAxisLabelType));
                  if (low > high)
                  {
                    float holderhigh = low;
                    low = high;
                    high = holderhigh;
                  }
                  AxisStripe stripe1 = new AxisStripe(low, high, Color.FromArgb(40, stripeFill));
                  stripe1.LineColor = Color.FromArgb(140, stripeFill);
                  stripe1.LineWidth = 2f;
                  stripe1.LineStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                  stripe1.Name = zone.Name;
                  lineChart.YAxis.Stripes.Add(stripe1);
                }
              }
            }
            break;

          case ChartType.ZoneAverageHeartRate:
          case ChartType.ZoneMaximumHeartRate:
            if (ActivitiesPlugin.Instance.ShowHeartRateZoneChartBand)
            {
              IZoneCategory selectedZones = this.SelectedHeartRateZone;
              if (selectedZones != null)
              {
                for (int i = 0; i < selectedZones.Zones.Count; i++)
                {
                  INamedLowHighZone zone = selectedZones.Zones[i];
                  // Heart-rate, cadence and power zones are already in the axis units, so the zone
                  // bounds are used as they are.
                  AxisStripe stripe1 = new AxisStripe(zone.Low, zone.High, Color.FromArgb(40, stripeFill));
                  stripe1.LineColor = Color.FromArgb(140, stripeFill);
                  stripe1.LineWidth = 2f;
                  stripe1.LineStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                  stripe1.Name = zone.Name;
                  lineChart.YAxis.Stripes.Add(stripe1);
                }
              }
            }
            break;

          case ChartType.ZoneAverageHeartRatePercent:
          case ChartType.ZoneMaximumHeartRatePercent:
            if (ActivitiesPlugin.Instance.ShowHeartRateZoneChartBand)
            {
              IZoneCategory selectedZones = this.SelectedHeartRateZone;
              if (selectedZones != null)
              {
                for (int i = 0; i < selectedZones.Zones.Count; i++)
                {
                  INamedLowHighZone zone = selectedZones.Zones[i];
                  // Zone bounds are converted to the same percent scale as the plotted values. A
                  // zone whose bound converts to NaN gets no stripe.
                  float low = Data.HeartRatePercent.ToPercent(zone.Low, LogbookAthlete, (Data.HeartRatePercent.PercentTypes)HeartRatePercentType);
                  float high = Data.HeartRatePercent.ToPercent(zone.High, LogbookAthlete, (Data.HeartRatePercent.PercentTypes)HeartRatePercentType);
                  if (!float.IsNaN(low) && !float.IsNaN(high))
                  {
                    AxisStripe stripe1 = new AxisStripe(low, high, Color.FromArgb(40, stripeFill));
                    stripe1.LineColor = Color.FromArgb(140, stripeFill);
                    stripe1.LineWidth = 2f;
                    stripe1.LineStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    stripe1.Name = zone.Name;
                    lineChart.YAxis.Stripes.Add(stripe1);
                  }
                }
              }
            }
            break;

          case ChartType.ZoneAverageCadence:
            if (ActivitiesPlugin.Instance.ShowCadenceZoneChartBand)
            {
              IZoneCategory selectedZones = SelectedCadenceZone;
              if (selectedZones != null)
              {
                for (int i = 0; i < selectedZones.Zones.Count; i++)
                {
                  INamedLowHighZone zone = selectedZones.Zones[i];
                  AxisStripe stripe1 = new AxisStripe(zone.Low, zone.High, Color.FromArgb(40, stripeFill));
                  stripe1.LineColor = Color.FromArgb(140, stripeFill);
                  stripe1.LineWidth = 2f;
                  stripe1.LineStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                  stripe1.Name = zone.Name;
                  lineChart.YAxis.Stripes.Add(stripe1);
                }
              }
            }
            break;

          case ChartType.ZoneAveragePower:
            if (ActivitiesPlugin.Instance.ShowPowerZoneChartBand)
            {
              IZoneCategory selectedZones = SelectedPowerZone;
              if (selectedZones != null)
              {
                for (int i = 0; i < selectedZones.Zones.Count; i++)
                {
                  INamedLowHighZone zone = selectedZones.Zones[i];
                  AxisStripe stripe1 = new AxisStripe(zone.Low, zone.High, Color.FromArgb(40, stripeFill));
                  stripe1.LineColor = Color.FromArgb(140, stripeFill);
                  stripe1.LineWidth = 2f;
                  stripe1.LineStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                  stripe1.Name = zone.Name;
                  lineChart.YAxis.Stripes.Add(stripe1);
                }
              }
            }
            break;
        }

        // Each lap adds one label and, at the same index, the lap object itself as a key.
        // ChartSelection and RefreshSelectedRanges rely on that pairing to map an x index to a lap
        // and back.
        if (this.laps != null && this.laps.Count > 0)
        {
          // Setup axis category labels
          Length.Units distanceUnits = DistanceUnits(this.activity, this.xAxisLabelType);
          ArrayList categories = new ArrayList();
          ArrayList keys = new ArrayList();
          int dataPointX = 0;
          foreach (LapDetailInfo lap in this.laps)
          {
            string categoryText = dataPointX.ToString();
            switch (this.xAxisLabelType)
            {
              case XAxisLabelType.Time:
                // Labels show the cumulative end of each lap, not the lap's own duration or
                // length.
                categoryText = Common.Data.Measurement.Time.ToString(lap.EndElapsed);
                break;
              case XAxisLabelType.DistanceActivity:
              case XAxisLabelType.DistanceKilometer:
              case XAxisLabelType.DistanceMile:
                // Example: a lap ending at 5000 m in Kilometer mode is converted to 5 and
                // formatted with that unit's default number of decimals.
                categoryText = DravoVanSoftware.Common.Data.Measurement.Length.ToString(Length.Convert(lap.EndDistanceMeters, Length.Units.Meter, distanceUnits), distanceUnits, "N" + Length.DefaultDecimalPrecision(distanceUnits));
                break;
            }

            categories.Add(categoryText);
            keys.Add(lap);

            dataPointX++;
          }

          // With category labels in place, the numeric axis label is cleared and vertical grid
          // lines are turned off.
          lineChart.XAxis.Formatter = new Category(categories, keys);
          lineChart.XAxis.Label = "";
          lineChart.XAxis.ChartLines = false;
        }

        return true;
      }

      return false;
    }

    /// <summary>
    /// Every series starts as Bar with a General formatter and no label. The switch then picks the
    /// label, and for time, pace and percent the formatter. The points come from
    /// FillLapsChartDataSeries.
    /// </summary>
    private static void FillDataSeries(IActivity activity, XAxisLabelType labelType, IList<LapDetailInfo> laps, ChartDataSeries dataSeries, ActivityChartBase.ChartType dataSeriesChartType)
    {
      dataSeries.ChartType = ChartDataSeries.Type.Bar;

      IAxisFormatter valueAxisFormatter = new General();
      string valueAxisLabel = "";

      switch (dataSeriesChartType)
      {
        case ActivityChartBase.ChartType.ZoneTime:
          valueAxisFormatter = new SecondsToTime();
          valueAxisLabel = CommonResources.Text.LabelTime;
          dataSeries.ValueAxisLabel = ChartDataSeries.ValueAxisLabelType.Time;
          break;

        case ActivityChartBase.ChartType.ZoneSpeed:
        case ActivityChartBase.ChartType.ZoneAccumulatedSpeed:
        case ActivityChartBase.ChartType.ZoneSpeedChangeLast:
        case ActivityChartBase.ChartType.ZoneSpeedVsAverage:
          // The unit text uses DistanceUnits. SpeedDistanceUnits maps the same four imperial units
          // to Mile, so the label matches the values.
          string speedLabel = CommonResources.Text.LabelKmPerHour;
          string paceLabel = CommonResources.Text.LabelMinPerKm;
          switch (DistanceUnits(activity, labelType))
          {
            case Length.Units.Foot:
            case Length.Units.NauticalMile:
            case Length.Units.Yard:
            case Length.Units.Mile:
              speedLabel = CommonResources.Text.LabelMilePerHour;
              paceLabel = CommonResources.Text.LabelMinPerMile;
              break;
          }
          String speedPaceText = "";
          // Dereferences the activity's category. CreateDataSeries calls this only when an
          // activity is set.
          if (activity.Category.SpeedUnits == Speed.Units.Speed)
          {
            if (dataSeriesChartType == ChartType.ZoneSpeedChangeLast)
              speedPaceText = CommonResources.Text.LabelSpeedChangeLast;
            else if (dataSeriesChartType == ChartType.ZoneSpeedVsAverage)
              speedPaceText = CommonResources.Text.LabelSpeedVsAverage;
            else
              speedPaceText = CommonResources.Text.LabelSpeed;
            valueAxisLabel = speedPaceText + " (" + speedLabel + ")";
          }
          else
          {
            if (dataSeriesChartType == ChartType.ZoneSpeedChangeLast)
              speedPaceText = CommonResources.Text.LabelPaceChangeLast;
            else if (dataSeriesChartType == ChartType.ZoneSpeedVsAverage)
              speedPaceText = CommonResources.Text.LabelPaceVsAverage;
            else
              speedPaceText = CommonResources.Text.LabelPace;
            valueAxisLabel = speedPaceText + " (" + paceLabel + ")";
            // Pace values are seconds per distance unit, so they are formatted as times. Speed
            // keeps the General formatter.
            valueAxisFormatter = new SecondsToTime();
          }
          break;

        case ActivityChartBase.ChartType.ZoneElevationChange:
          valueAxisLabel = CommonResources.Text.LabelElevationChange + " (" + DravoVanSoftware.Common.Data.Measurement.Length.LabelPlural(activity.Category.ElevationUnits) + ")";
          break;

        case ActivityChartBase.ChartType.ZoneAverageHeartRate:
          valueAxisLabel = CommonResources.Text.LabelAvgHR + " (" + CommonResources.Text.LabelBPM + ")";
          break;
        case ActivityChartBase.ChartType.ZoneMaximumHeartRate:
          valueAxisLabel = CommonResources.Text.LabelMaxHR + " (" + CommonResources.Text.LabelBPM + ")";
          break;
        case ActivityChartBase.ChartType.ZoneAverageHeartRatePercent:
          Data.HeartRatePercent.PercentTypes heartRatePercentType = (Data.HeartRatePercent.PercentTypes)HeartRatePercentType;
          if (heartRatePercentType == Data.HeartRatePercent.PercentTypes.PercentOfReserve)
            valueAxisLabel = CommonResources.Text.LabelAvgHR + " (" + CommonResources.Text.LabelPercentOfReserve + ")";
          else
            valueAxisLabel = CommonResources.Text.LabelAvgHR + " (" + CommonResources.Text.LabelPercentOfMax + ")";
          valueAxisFormatter = new Percent();
          break;
        case ActivityChartBase.ChartType.ZoneMaximumHeartRatePercent:
          Data.HeartRatePercent.PercentTypes heartRatePercentType2 = (Data.HeartRatePercent.PercentTypes)HeartRatePercentType;
          if (heartRatePercentType2 == Data.HeartRatePercent.PercentTypes.PercentOfReserve)
            valueAxisLabel = CommonResources.Text.LabelMaxHR + " (" + CommonResources.Text.LabelPercentOfReserve + ")";
          else
            valueAxisLabel = CommonResources.Text.LabelMaxHR + " (" + CommonResources.Text.LabelPercentOfMax + ")";
          valueAxisFormatter = new Percent();
          break;

        case ActivityChartBase.ChartType.ZoneAverageCadence:
          valueAxisLabel = CommonResources.Text.LabelAvgCadence + " (" + CommonResources.Text.LabelRPM + ")";
          break;

        case ActivityChartBase.ChartType.ZoneAveragePower:
          valueAxisLabel = CommonResources.Text.LabelAvgPower + " (" + CommonResources.Text.LabelWatts + ")";
          break;
      }

      FillLapsChartDataSeries(activity, labelType, laps, dataSeries, dataSeriesChartType);

      // An empty series leaves the axis formatter and label as they were.
      if (dataSeries.Points.Count > 0)
      {
        dataSeries.ValueAxis.Formatter = valueAxisFormatter;
        dataSeries.ValueAxis.Label = valueAxisLabel;
      }
    }

    /// <summary>
    /// Adds one point per lap at x = lap index, then sets the series range. Nothing is set when the
    /// list is null or empty. A lap whose value stays NaN gets no point but still advances x, so
    /// points keep lining up with the category labels.
    /// </summary>
    private static void FillLapsChartDataSeries(IActivity activity, XAxisLabelType labelType, IList<LapDetailInfo> laps,
      ChartDataSeries chartDataSeries, ActivityChartBase.ChartType type)
    {
      if (laps != null && laps.Count > 0)
      {
        DravoVanSoftware.Common.Data.Measurement.Length.Units destDistanceUnits = DistanceUnits(activity, labelType);
        DravoVanSoftware.Common.Data.Measurement.Length.Units destSpeedDistanceUnits = SpeedDistanceUnits(activity, labelType);

        // Whole-activity totals, used only as the baseline for ZoneSpeedVsAverage.
        ActivityInfo aInfo = ActivityInfoCache.Instance.GetInfo(activity);

        int dataPointX = 0;
        float dataPointYMin = float.MaxValue;
        // YMax starts at 0, so the top of the range never falls below zero. ZoneTime and
        // ZoneDistance also start YMin at 0, so their bars rise from zero.
        float dataPointYMax = 0;
        if (((type == ActivityChartBase.ChartType.ZoneDistance) ||
          (type == ActivityChartBase.ChartType.ZoneTime)))
          dataPointYMin = 0;
        LapDetailInfo priorLap = null;
        foreach (LapDetailInfo lap in laps)
        {
          float dataPointY = float.NaN;
          switch (type)
          {
            case ActivityChartBase.ChartType.ZoneTime:
              dataPointY = (float)lap.EndElapsed.TotalSeconds;
              break;

            case ActivityChartBase.ChartType.ZoneSpeed:
              if (lap.LapElapsed.TotalSeconds > 0)
              {
                // Speeds under 0.1 m/s count as zero. In pace mode a zero speed gives no point,
                // which avoids dividing by zero. Example, a 5 km lap in 1500 s: 3.333 m/s gives
                // 3.333*3600*0.001 = 12 km/h, or 1000/3.333 = 300 s (5:00) per km.
                double metersPerSecond = lap.LapDistanceMeters / lap.LapElapsed.TotalSeconds;
                if (metersPerSecond < 0.1)
                  metersPerSecond = 0;
                if (activity.Category.SpeedUnits == Speed.Units.Speed)
                  dataPointY = (float)(metersPerSecond * 3600 * Length.Convert(1, DravoVanSoftware.Common.Data.Measurement.Length.Units.Meter, destSpeedDistanceUnits));
                else if (metersPerSecond > 0)
                  dataPointY = (float)(1 / Length.Convert(1, DravoVanSoftware.Common.Data.Measurement.Length.Units.Meter, destSpeedDistanceUnits) / metersPerSecond);
              }
              break;
            case ActivityChartBase.ChartType.ZoneAccumulatedSpeed:
              if (lap.EndElapsed.TotalSeconds > 0)
              {
                // Same conversion as ZoneSpeed, but from the cumulative distance and time at the
                // lap's end, so it gives the average up to that point.
                double metersPerSecond = lap.EndDistanceMeters / lap.EndElapsed.TotalSeconds;
                if (metersPerSecond < 0.1)
                  metersPerSecond = 0;
                if (activity.Category.SpeedUnits == Speed.Units.Speed)
                  dataPointY = (float)(metersPerSecond * 3600 * Length.Convert(1, DravoVanSoftware.Common.Data.Measurement.Length.Units.Meter, destSpeedDistanceUnits));
                else if (metersPerSecond > 0)
                  dataPointY = (float)(1 / Length.Convert(1, DravoVanSoftware.Common.Data.Measurement.Length.Units.Meter, destSpeedDistanceUnits) / metersPerSecond);
              }
              break;
            case ActivityChartBase.ChartType.ZoneSpeedChangeLast:
              {
                // The first lap has nothing to compare with, so it is charted as 0. A later lap
                // gets no point when either lap has zero elapsed time.
                if (priorLap != null)
                {
                  if (priorLap.LapElapsed.TotalSeconds > 0 && lap.LapElapsed.TotalSeconds > 0)
                  {
                    double priorMetersPerSecond = priorLap.LapDistanceMeters / priorLap.LapElapsed.TotalSeconds;
                    if (priorMetersPerSecond < 0.1)
                      priorMetersPerSecond = 0;
                    double metersPerSecond = lap.LapDistanceMeters / lap.LapElapsed.TotalSeconds;
                    if (metersPerSecond < 0.1)
                      metersPerSecond = 0;
                    dataPointY = MetersPerSecondDifference(activity, destSpeedDistanceUnits, priorMetersPerSecond, metersPerSecond);
                  }
                }
                else
                  dataPointY = 0;
                break;
              }
            case ActivityChartBase.ChartType.ZoneSpeedVsAverage:
              {
                // Compares each lap with the whole-activity average. Laps with zero time, or an
                // activity with zero time, get no point.
                if (aInfo.Time.TotalSeconds > 0 && lap.LapElapsed.TotalSeconds > 0)
                {
                  double priorMetersPerSecond = aInfo.DistanceMeters / aInfo.Time.TotalSeconds;
                  if (priorMetersPerSecond < 0.1)
                    priorMetersPerSecond = 0;
                  double metersPerSecond = lap.LapDistanceMeters / lap.LapElapsed.TotalSeconds;
                  if (metersPerSecond < 0.1)
                    metersPerSecond = 0;
                  dataPointY = MetersPerSecondDifference(activity, destSpeedDistanceUnits, priorMetersPerSecond, metersPerSecond);
                }
                break;
              }
            case ActivityChartBase.ChartType.ZoneElevationChange:
              dataPointY = (float)DravoVanSoftware.Common.Data.Measurement.Length.Convert(lap.ElevationChangeMeters, DravoVanSoftware.Common.Data.Measurement.Length.Units.Meter, activity.Category.ElevationUnits);
              break;
            case ActivityChartBase.ChartType.ZoneAverageHeartRate:
              dataPointY = lap.AverageHeartRatePerMinute;
              break;
            case ActivityChartBase.ChartType.ZoneMaximumHeartRate:
              dataPointY = lap.MaximumHeartRatePerMinute;
              break;
            case ActivityChartBase.ChartType.ZoneAverageHeartRatePercent:
              dataPointY = Data.HeartRatePercent.ToPercent(lap.AverageHeartRatePerMinute, LogbookAthlete, (Data.HeartRatePercent.PercentTypes)HeartRatePercentType);
              break;
            case ActivityChartBase.ChartType.ZoneMaximumHeartRatePercent:
              dataPointY = Data.HeartRatePercent.ToPercent(lap.MaximumHeartRatePerMinute, LogbookAthlete, (Data.HeartRatePercent.PercentTypes)HeartRatePercentType);
              break;
            case ActivityChartBase.ChartType.ZoneAverageCadence:
              dataPointY = lap.AverageCadencePerMinute;
              break;
            case ActivityChartBase.ChartType.ZoneAveragePower:
              dataPointY = lap.AveragePowerWatts;
              break;
          }
          if (!float.IsNaN(dataPointY))
          {
            chartDataSeries.Points.Add(dataPointX, new PointF(dataPointX, dataPointY));

            // Note the minimum and maximum data point values along the Y axis
            dataPointYMin = Math.Min(dataPointYMin, dataPointY);
            dataPointYMax = Math.Max(dataPointYMax, dataPointY);
          }

          priorLap = lap;
          dataPointX++;
        }
        // Speed-type charts get 25% of their value range as padding below, never below 0. Example:
        // values from 10 to 14 give padding 1, so YMin becomes 9.
        switch (type)
        {
          case ActivityChartBase.ChartType.ZoneSpeed:
          case ActivityChartBase.ChartType.ZoneSpeedChangeLast:
          case ActivityChartBase.ChartType.ZoneSpeedVsAverage:
          case ActivityChartBase.ChartType.ZoneAccumulatedSpeed:
            float paddingheightSpeed = (dataPointYMax - dataPointYMin) * 0.25f;
            dataPointYMin = Math.Max(0, dataPointYMin - paddingheightSpeed);
            break;
        }
        // Consider the chart view range went from -0.5 before the lap 0 to 0.5 after the 
        // last lap, because then each lap is centered horizontally within its bar's range.
        chartDataSeries.XMin = -0.5f;
        // Example: 4 laps give an x range from -0.5 to 3.5.
        chartDataSeries.XMax = dataPointX - 0.5f;
        chartDataSeries.YMin = dataPointYMin;
        chartDataSeries.YMax = dataPointYMax;
      }
    }

    /// <summary>
    /// Speed mode returns the change in speed per hour: 3 to 3.5 m/s in km is 0.5*3600*0.001 = 1.8
    /// km/h. Pace mode returns the current minutes per unit minus the prior minutes per unit, in
    /// seconds, so a faster lap is negative.
    /// </summary>
    private static float MetersPerSecondDifference(IActivity activity, DravoVanSoftware.Common.Data.Measurement.Length.Units destSpeedDistanceUnits, double priorMetersPerSecond, double metersPerSecond)
    {
      if (activity.Category.SpeedUnits == Speed.Units.Speed)
      {
        double chartedMeasurementDelta = metersPerSecond - priorMetersPerSecond;
        float dataPointY = (float)(chartedMeasurementDelta * 3600 * Length.Convert(1, DravoVanSoftware.Common.Data.Measurement.Length.Units.Meter, destSpeedDistanceUnits));
        return dataPointY;
      }
      else
      {
        double minPerUnit = 0;
        // A zero speed leaves its term out of the pace difference, which avoids dividing by zero.
        if (priorMetersPerSecond != 0)
          minPerUnit = -1 / (Length.Convert(priorMetersPerSecond, DravoVanSoftware.Common.Data.Measurement.Length.Units.Meter, destSpeedDistanceUnits) * 60);
        if (metersPerSecond != 0)
          minPerUnit += 1 / (Length.Convert(metersPerSecond, DravoVanSoftware.Common.Data.Measurement.Length.Units.Meter, destSpeedDistanceUnits) * 60);
        // Example in km: prior 3.333 m/s is 5 min/km and current 4.1667 m/s is 4 min/km.
        // minPerUnit is -5 + 4 = -1, which returns -60 s.
        float dataPointY = (float)(TimeSpan.FromMinutes(minPerUnit).TotalSeconds);
        return dataPointY;
      }
    }

    protected override void RefreshSelectedRanges()
    {
      // "Alert" the chart of the currently selected lap - doesn't trigger the select event
      if (activity != null && lineChart.XAxis.Formatter is Category)
      {
        // The lap is found by reference among the category keys, and its index becomes the
        // selection. If it is not among the keys, the existing selection is left as it is.
        if (lap != null)
        {
          Category axisCategories = (Category)lineChart.XAxis.Formatter;
          int dataPointX = 0;
          foreach (object key in axisCategories.Keys)
          {
            if (key == lap)
            {
              this.chartSelection.SetSelectedLap(dataPointX);
              this.chartSelection.RestoreSelection();
              break;
            }
            dataPointX++;
          }
        }
        else
        {
          // With no selected lap, the range is cleared on every series.
          this.chartSelection.SetSelectedLap(float.NaN);
          this.chartSelection.RestoreSelection();
        }
      }
    }

    protected override void RestoreSavedChartSelections()
    {
      // Reapplies the last stored range to every series, including series just created, without
      // raising SelectedLapsChanged.
      chartSelection.RestoreSelection();
    }
    #endregion
  }
}
