using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals.Chart;
using DravoVanSoftware.Common.Visuals.Chart.Formatter;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Plugin.Athlete;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Data.Settings;
using System.ComponentModel;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
  /// <summary>
  /// Hosts a configurable History 
  /// </summary>
  internal class AthleteHistoryChart : ConfiguredChart<IAthleteHistoryChartDataProvider>
  {
    private IAthlete athlete;
    private DateTime xAxisOrigin = DateTime.MinValue;
    /// <summary>
    /// The time parts of these dates are ignored. Only .Date is used when ranges are computed.
    /// </summary>
    private DateTime selectedDateStart = DateTime.MinValue, selectedDateEnd = DateTime.MinValue;//times won't be used

    public AthleteHistoryChart()
    {
      // Setting Type here calls RefreshData. Athlete is still null at this point, so no series are
      // created.
      Type = AthleteHistoryChartDataProviders.DefaultChartType;
      if (AthletePlugin.Instance.Application != null)
      {
        // A unit change redraws the values in the new units without refitting, because
        // bAutozoomNextRefresh stays false.
        AthletePlugin.Instance.Application.SystemPreferences.PropertyChanged += delegate(Object obj, PropertyChangedEventArgs eArgs)
        {
          if (eArgs.PropertyName == SystemPreferences.PropertyName.DistanceUnits
            || eArgs.PropertyName == SystemPreferences.PropertyName.EnergyUnits
            || eArgs.PropertyName == SystemPreferences.PropertyName.WeightUnits
            || eArgs.PropertyName == SystemPreferences.PropertyName.EnergyUnits)
          {
            RefreshData();
          }
        };
      }
      AvailableSecondaryTypes = AthleteHistoryChartDataProviders.AllChartProviders;
    }

    /// <summary>
    /// Updates the chart with new athlete and time span
    /// </summary>
    /// <param name="athlete"></param>
    /// <param name="start"></param>
    /// <param name="end"></param>
    public void SetAthlete(IAthlete athlete, DateTime start, DateTime end)
    {
      // xAxisOrigin is reset when the new athlete's series are built, so the start is clamped
      // after the athlete is assigned.
      this.selectedDateStart = start;

      // The chart never extends past today, which matches the last point being carried forward to
      // today.
      if (end > DateTime.Today)
        end = DateTime.Today;
      this.selectedDateEnd = end;
      Athlete = athlete;
      // DateTime.MinValue means no selection and is not clamped.
      if (start != DateTime.MinValue && start < xAxisOrigin)
      {
        this.selectedDateStart = xAxisOrigin;
        RefreshSelectedRanges();
      }
    }

    /// <summary>
    /// Updates the chart with new time span
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    public void SetSelectedDates(DateTime start, DateTime end)
    {
      bool bOKToEndUpdate = true;
      try
      {
        bOKToEndUpdate = lineChart.BeginUpdate();

        if (start < xAxisOrigin)
          start = xAxisOrigin;
        this.selectedDateStart = start;

        if (end > DateTime.Today)
          end = DateTime.Today;
        this.selectedDateEnd = end;

        RefreshSelectedRanges();
      }
      finally
      {
        if (bOKToEndUpdate)
        {
          lineChart.EndUpdate();
        }
      }
    }

    /// <summary>
    /// Opens a save  dialog for saving the chart as an image.
    /// </summary>
    public override void SaveToImage()
    {
      if (Athlete != null)
        SaveToImage(Athlete.Name + " - " + Type.Name);
    }

    #region Properties
    protected IAthlete Athlete
    {
      get
      {
        return athlete;
      }
      set
      {
        // Assigning the same athlete again does nothing. Callers of SetAthlete must not rely on it
        // to refresh the dates, since RefreshSelectedRanges runs only when the athlete changes.
        if (athlete != value)
        {
          athlete = value;

          //Refresh data
          bool bOKToEndUpdate = true;
          try
          {
            bOKToEndUpdate = lineChart.BeginUpdate();

            CreateDataSeries();
            // Always refits on a new athlete, unlike RefreshData, which refits only after a change
            // of Type.
            lineChart.AutozoomToData(true); //When setting a new dataset fit to window always
            RefreshSelectedRanges();
          }
          finally
          {
            if (bOKToEndUpdate)
            {
              lineChart.EndUpdate();
            }
          }

          RefreshChartContextMenu();
        }
      }
    }
    #endregion

    #region Protected methods
    /// <summary>
    /// Updates the currently selected ranges in the plot.
    /// </summary>
    protected override void RefreshSelectedRanges()
    {
      if (athlete != null)
      {

        foreach (ChartDataSeries chartDataSeries in lineChart.DataSeries)
        {
          float selectedStart = float.NaN, selectedEnd = float.NaN;
          // A series with no points gets a NaN range, which clears its selection.
          if (chartDataSeries.Points.Count > 0)
          { //Must have data
            if (this.xAxisOrigin != DateTime.MinValue)
            {
              if (this.selectedDateStart >= this.xAxisOrigin)
              {
                // X values are whole days from the origin. For example, with the origin at 1 Mar
                // and a start of 11 Mar, the value is 10.
                selectedStart = (float)(this.selectedDateStart.Date - this.xAxisOrigin).TotalDays;
                if (this.selectedDateEnd != DateTime.MinValue)
                {
                  selectedEnd = (float)(this.selectedDateEnd.Date - this.xAxisOrigin).TotalDays;
                }
              }
            }
          }
          chartDataSeries.SetSelectedRange(selectedStart, selectedEnd);
        }
      }
    }

    /// <summary>
    /// Adds menu items. Remember to call this base class method last to attach the base class items to the contextmenu.
    /// </summary>
    protected override void RefreshChartContextMenu()
    {
      if (athlete != null)
        base.RefreshChartContextMenu();
      else
        lineChart.ContextMenuStrip = null;
    }

    protected override bool AddDataSeries(LineChart lineChart, IAxis yAxis, IAthleteHistoryChartDataProvider chartDataProvider)
    {
      if (athlete == null)
        return false;
      // Reset first so that a return for an athlete with no entries leaves the origin unset, and
      // RefreshSelectedRanges then selects nothing.
      this.xAxisOrigin = DateTime.MinValue;

      SortedList<DateTime, DateTime> allDates = new SortedList<DateTime, DateTime>();
      foreach (DateTime stamp in athlete.InfoEntries.EntryDates)
      {
        if (!allDates.ContainsKey(stamp)) //Oh well, can skip dates without effect if the stamps were on the same day
          allDates.Add(stamp, stamp);
      }

      if (allDates.Count == 0) //No use
        return false;

      bool retVal = false;

      // The origin is the date of the earliest entry, so x = 0 is that day and every other point
      // counts whole days from it.
      this.xAxisOrigin = allDates.Keys[0].Date;
      lineChart.XAxis.Formatter = new DaysToDate(this.xAxisOrigin);
      float stepStart = float.NaN, step, value = 0;
      ChartDataSeries chartDataSerie;

      IList<IAthleteHistoryChartDataSeries> chartDataSeries = chartDataProvider.GetDataByDate(athlete);
      foreach (IAthleteHistoryChartDataSeries chartSeriesInfo in chartDataSeries)
      {
        if (chartSeriesInfo.Values.Count == 0)
        {
          continue;
        }
        retVal = true;
        chartDataSerie = CreateDataSeries(lineChart, yAxis, chartSeriesInfo.ChartType, chartSeriesInfo.Color);

        chartDataSerie.ValueAxisLabel = chartSeriesInfo.ChartAxisLabelType;

        stepStart = float.NaN;
        value = 0;

        // Every series is stepped over the same set of entry dates. A value is held until the next
        // entry that has one.
        foreach (DateTime stamp in allDates.Keys)
        {
          TimeSpan timeElapsed = stamp.Date - xAxisOrigin;
          step = (float)timeElapsed.TotalDays;
          float thisvalue = float.NaN;

          if (chartSeriesInfo.Values.ContainsKey(stamp))
            thisvalue = chartSeriesInfo.Values[stamp];

          if (!float.IsNaN(thisvalue))
          {
            // Several entries on the same day share one step, so only the last value for that day
            // is plotted.
            if (!float.IsNaN(stepStart) && step != stepStart)
            { //New point
              AddPoint(chartDataSerie.Points, stepStart, value);
            }
            stepStart = step;
            value = thisvalue;
          }
        }
        // value starts at 0 and is set only from non-NaN values, so this is always true here.
        // Because a series with no values is skipped earlier, a last point is always added.
        if (!float.IsNaN(value))
        { //Add last point, and extend it to today
          AddPoint(chartDataSerie.Points, stepStart, value);
          step = (float)((DateTime.Today - xAxisOrigin)).TotalDays;
          // Adds a flat segment out to today so the latest value stays visible. It is skipped when
          // the last entry is today or later.
          if (step > stepStart)
            AddPoint(chartDataSerie.Points, step, value);
        }

        lineChart.DataSeries.Add(chartDataSerie);
      }
      return retVal; //True when at least 1 dataserie has been added
    }
    #endregion
  }
}
