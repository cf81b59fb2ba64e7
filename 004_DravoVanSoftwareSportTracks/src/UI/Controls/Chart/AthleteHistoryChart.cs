/*
 * Plots an athlete's history on a ZedGraph chart with a date X axis, using one curve for each
 * series that the current data provider returns. Assigning an athlete rebuilds the curves, zooms
 * the X axis and redraws the selection. All three steps run inside one BeginUpdate/EndUpdate pair.
 * The selectedDates list is shared state: SetSelectedDates or a user selection (SelectData) fills
 * it, and RefreshSelectedRanges draws it onto every curve. Changes to the unit preferences trigger
 * a data refresh. The zoom range comes from either the logbook's entry dates or the last month,
 * widened by the axis grace.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals.Chart;
using ZedGraph;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Plugin.Athlete;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
    internal class AthleteHistoryChart : 
        ConfiguredChart<IAthleteHistoryChartDataProvider>
    {
        public AthleteHistoryChart()
        {
            GraphPane.XAxis.Type = AxisType.Date;
            GraphPane.XAxis.Title.Text = ""; // turn off default title, since we currently don't have space
            GraphPane.YAxis.Scale.FormatAuto = true;
            // Starts with the Weight provider that the static constructor creates.
            Type = DefaultChartType;
            if (AthletePlugin.Instance.Application != null) // may be null at design time
            {
                //subscribe for unit changes
                ISystemPreferences sp = AthletePlugin.Instance.Application.SystemPreferences;
                // When the distance, energy or weight units change, the curves are rebuilt so that
                // their values appear in the new units.
                sp.PropertyChanged += delegate(Object sender, PropertyChangedEventArgs e)
                {
                    if (e.PropertyName == "DistanceUnits" || e.PropertyName == "EnergyUnits" || e.PropertyName == "WeightUnits" || e.PropertyName == "EnergyUnits")
                        RefreshData(true);
                };
            }
            SelectData += new ZedGraphControl.SelectDataHandler(AthleteHistoryChart_SelectData);
        }

        #region Public Properties

        public static IAthleteHistoryChartDataProvider DefaultChartType
        {
            get { return defaultChartType; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Dates are set before the athlete, so the Athlete setter's RefreshSelectedRanges draws
        /// the new selection. If the athlete is unchanged, SetSelectedDates has already redrawn it.
        /// </summary>
        public void SetAthlete(IAthlete athlete, DateTime start, DateTime end)
        {
            SetSelectedDates(start, end);
            Athlete = athlete;
        }

        public void SetSelectedDates(DateTime start, DateTime end)
        {
            // BeginUpdate's return value decides whether this call also runs EndUpdate.
            bool bEndUpdate = true;
            try
            {
                bEndUpdate = BeginUpdate();

                selectedDates.Clear();
                // With no end date, the selection is the start day alone. Otherwise the end is
                // exclusive and moves back one day. For example, start Mar 1 and end Mar 8 give
                // Mar 1–Mar 7. The end is then capped at today.
                if (end == DateTime.MinValue)
                {
                    end = start;
                }
                else
                {
                    end = end.AddDays(-1);
                }
                if (end > DateTime.Today)
                {
                    end = DateTime.Today;
                }
                // When start is MinValue, no range is added, so the selection is simply cleared.
                if (start != DateTime.MinValue)
                {
                    selectedDates.Add(new ValueRange<DateTime>(start, end));
                }

                RefreshSelectedRanges();
            }
            finally
            {
                if (bEndUpdate)
                {
                    EndUpdate();
                }
            }
        }

        public override void AutozoomToData()
        {
            // Autozoom follows the zoom type stored in the athlete view's chart-page preferences.
            ChartDateZoom.ZoomTypes zoomType = AthletePlugin.Instance.Preferences.AthleteView.ChartPage.Zoom;
            SetXAxisZoom(this, zoomType);
        }

        public override void FitToWindow()
        {
            SetXAxisZoom(this, ChartDateZoom.ZoomTypes.AllDates);
        }

        public override void SaveToImage()
        {
            // Nothing is saved without an athlete. The image name joins the athlete's name and the
            // chart type's name.
            if (athlete != null)
            {
                SaveToImage(athlete.Name + " - " + Type.Name);
            }
        }

        #endregion

        #region Private Properties

        protected IAthlete Athlete
        {
            get { return athlete; }
            set
            {
                // Assigning the same athlete again does nothing, so no rebuild or re-zoom happens.
                if (athlete != value)
                {
                    athlete = value;
                    bool bEndUpdate = true;
                    try
                    {
                        bEndUpdate = BeginUpdate();
                        
                        CreateDataSeries();
                        AutozoomToData();
                        RefreshSelectedRanges();
                    }
                    finally
                    {
                        if (bEndUpdate)
                        {
                            EndUpdate();
                        }
                    }

                    // The context menu is refreshed after EndUpdate. It is removed when there is
                    // no athlete.
                    RefreshChartContextMenu();
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Every curve loses its old highlight and gets each range in selectedDates. The dates are
        /// converted to XDate values and narrowed to float to match the curve's range API.
        /// </summary>
        protected override void RefreshSelectedRanges()
        {
            if (null != athlete)
            {
                foreach (CurveItem curve in GraphPane.CurveList)
                {
                    curve.ClearSelectedRange();
                    foreach (IValueRange<DateTime> selectedDate in selectedDates)
                    {
                        float left = (float)new XDate(selectedDate.Lower).XLDate;
                        float right = (float)new XDate(selectedDate.Upper).XLDate;

                        curve.AddSelectedRange(left, right, GraphPane);
                    }
                }
                Invalidate();
            }
        }

        protected override void RefreshChartContextMenu()
        {
            if (null == athlete)
            {
                ContextMenuStrip = null;
            }
            else
            {
                base.RefreshChartContextMenu();
            }
        }

        protected override bool AddDataSeries(ZedGraphControl chart, Axis yAxis, IAthleteHistoryChartDataProvider chartDataProvider)
        {
            IList<DateTime> uniqueEntryDates = UniqueEntryDates(athlete);
            // If the athlete has no entries, the method returns false before the value axis is
            // configured.
            if (0 == uniqueEntryDates.Count)
            {
                return false;
            }

            chartDataProvider.ConfigureValueAxis(yAxis);

            bool bHaveData = false;
            // Entry dates are walked in sorted order. A series gets a point only on dates where it
            // has a value. A NaN value still updates previousValue but adds no point.
            IList<ChartDataSeriesInfo<DateTime>> dataSeries = chartDataProvider.GetDataByDate(athlete);
            foreach (ChartDataSeriesInfo<DateTime> series in dataSeries)
            {
                if (series.Values.Count > 0)
                {
                    PointPairList pointList = new PointPairList();
                    DateTime previousDate = DateTime.MinValue;
                    float previousValue = float.NaN;
                    // pad data so it shows as continuous and add data so chart points appear
                    // on the data points, instead of on the boundaries
                    foreach (DateTime uniqueDate in uniqueEntryDates)
                    {
                        if (series.Values.ContainsKey(uniqueDate))
                        {
                            previousDate = uniqueDate;

                            previousValue = series.Values[uniqueDate];
                            if (!float.IsNaN(previousValue))
                            {
                                pointList.Add(new PointPair(new XDate(previousDate), previousValue));
                            }
                        }
                    }

                    // The last value is repeated at today so the line runs to the present. A
                    // trailing NaN suppresses this. For example, Jan 1 = 70 and Jan 5 = NaN yield
                    // only the Jan 1 point.
                    if (!float.IsNaN(previousValue))
                    {
                        DateTime now = DateTime.Today;
                        if (now > previousDate)
                        {
                            pointList.Add(new PointPair(new XDate(now), previousValue));
                        }
                    }
                    
                    // A series whose values are all NaN produces no curve.
                    if (pointList.Count > 0)
                    {
                        bHaveData = true;
                        CurveItem curve = AddGraphCurveItem(yAxis, series.ChartType, pointList, series.Color);
                        chartDataProvider.AddCalculateSpanHandler(curve);
                    }
                }
            }
            // Returns true when at least one curve was added.
            return bHaveData;
        }

        void AthleteHistoryChart_SelectData(object sender, ZedGraphControl.SelectDataEventArgs e)
        {
            // A user selection replaces the stored ranges rather than adding to them. Ranges with
            // a NaN end are skipped.
            selectedDates.Clear();
            if (null != e.Curve && null != e.Curve.Selection().RangeSelection)
            {
                foreach (RangeSelection range in e.Curve.Selection().RangeSelection)
                {
                    //skipping NaN values
                    if (!Single.IsNaN(range.Min.X) && !Single.IsNaN(range.Max.X))
                        selectedDates.Add(new ValueRange<DateTime>(
                            new XDate((double)range.Min.X).DateTime, new XDate((double)range.Max.X).DateTime));
                }
            }
        }

        IList<DateTime> UniqueEntryDates(IAthlete athlete)
        {
            if (null == athlete)
            {
                return new List<DateTime>();
            }

            // The SortedList removes duplicate dates and orders them ascending. Its Keys serve as
            // the returned list.
            SortedList<DateTime, DateTime> uniqueEntryDates = new SortedList<DateTime, DateTime>();
            foreach (DateTime entryDate in athlete.InfoEntries.EntryDates)
            {
                if (!uniqueEntryDates.ContainsKey(entryDate))
                {
                    uniqueEntryDates.Add(entryDate, entryDate);
                }
            }

            return uniqueEntryDates.Keys;
        }

        /// <summary>
        /// Each side is padded by the span multiplied by the axis grace. For example, a 30-day span
        /// with MinGrace 0.05 starts 1.5 days earlier.
        /// </summary>
        internal static void SetXAxisZoom(IConfiguredChart chart, ChartDateZoom.ZoomTypes zoomType)
        {
            IValueRange<DateTime> dateRange = MaxRange;
            if (zoomType != ChartDateZoom.ZoomTypes.AllDates)
            {
                dateRange = ChartDateZoom.ZoomDateRange(zoomType);
            }

            double lower = new XDate(dateRange.Lower).XLDate;
            double upper = new XDate(dateRange.Upper).XLDate;

            double gap = (upper - lower);
            lower -= gap * chart.GraphPane.XAxis.Scale.MinGrace;
            upper += gap * chart.GraphPane.XAxis.Scale.MaxGrace;
            chart.SetAxisZoom(chart.GraphPane.XAxis, lower, upper);
        }

        /// <summary>
        /// Reads entry dates from the application logbook's athlete, not the chart's athlete. The
        /// range runs from the first listed date to today, or covers the last month when there is
        /// no logbook or no entries.
        /// </summary>
        static private IValueRange<DateTime> MaxRange
        {
            get
            {
                if (Application.Instance.Logbook != null)
                {
                    IList<DateTime> entryDates = Application.Instance.Logbook.Athlete.InfoEntries.EntryDates;
                    if (entryDates.Count > 0)
                    {
                        return new ValueRange<DateTime>(entryDates[0], DateTime.Today);
                    }
                }
                return new ValueRange<DateTime>(DateTime.Today.AddMonths(-1), DateTime.Today);
            }
        }

        #endregion

        #region Private Members

        IAthlete athlete;

        /// <summary>
        /// Holds the date ranges highlighted on every curve. The end dates are inclusive.
        /// </summary>
        IList<IValueRange<DateTime>> selectedDates = new List<IValueRange<DateTime>>();

        private static IAthleteHistoryChartDataProvider defaultChartType;

        #endregion

        #region Constructor for static objects

        static AthleteHistoryChart()
        {
            defaultChartType = new AthleteHistoryChartDataProviders.Weight();
        }

        #endregion
    }
}
