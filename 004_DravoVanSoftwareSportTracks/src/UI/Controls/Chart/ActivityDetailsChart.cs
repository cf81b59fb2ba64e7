/*
 * Plots one activity's data in a ZedGraph chart against distance, time or zone, and overlays lap
 * markers, cutoff lines and zone bands on the primary series. Setting the activity, zone category,
 * lap options or zone display triggers RefreshData. Series are then built through AddDataSeries,
 * which branches on the provider's x axis type. A nested SelectionInfo holds the current selection
 * three ways at once: zone numbers, DateTime ranges and distance ranges in meters. It derives the
 * others from whichever is set through the activity's moving-distance track, so a selection made
 * on one axis kind can be shown on another. User selections arrive in OnSelectingData and raise
 * SelectionChanged, while RefreshSelectedRanges maps stored selections back into axis units. Every
 * overlay object is recorded in markerGraphObjs so ResetChart can remove it before the next
 * rebuild.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Algorithm;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using ZedGraph;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Plugin.Activities;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
    /// <summary>
    /// Context-sensitive activity details chart control.
    /// </summary>
    internal class ActivityDetailsChart : ConfiguredChart<IActivityDetailsChartDataProvider>
    {
        #region Public properties
        /// <summary>
        /// Read from the current primary provider (Type), so it changes whenever the chart type
        /// changes; selection mapping, lap marker placement and FitToSelection all branch on it.
        /// </summary>
        public ActivityCharts.DetailChartXAxisType XAxisType
        {
            get { return Type.XAxisType; }
        }
        public ActivityCharts.ZoneBandTypes ZoneBandType
        {
            get { return Type.ZoneBandType; }
        }
        /// <summary>
        /// Write-only switch for lap markers; only an actual change calls RefreshData, so assigning
        /// the same value again does not redraw.
        /// </summary>
        public bool ShowLaps
        {
            set
            {
                if (showLaps != value)
                {
                    showLaps = value;
                    RefreshData(false);
                }
            }
        }
        /// <summary>
        /// lapDistanceMeters only matters for the Distance lap kind, where AddLapMarkers passes it
        /// to DistanceLapDetailInfo; either value changing triggers one refresh.
        /// </summary>
        public void SetLapDetails(ActivityLapsType.LapKind lapKind, double lapDistanceMeters)
        {
            if ((this.lapKind != lapKind) || (this.lapDistanceMeters != lapDistanceMeters))
            {
                this.lapKind = lapKind;
                this.lapDistanceMeters = lapDistanceMeters;
                RefreshData(false);
            }
        }
        public bool ShowZones
        {
            set
            {
                if (showZones != value)
                {
                    showZones = value;
                    RefreshData(false);
                }
            }
        }
        /// <summary>
        /// Does nothing when the same activity is passed again, so the selected zone is also left
        /// untouched in that case.
        /// </summary>
        public void SetActivity(IActivity activity, ZoneInfo selectedZone)
        {
            if (this.activity != activity)
            {
                // Unhooks the previous activity first so property changes on an activity no longer
                // shown cannot trigger refreshes here.
                if (this.activity != null)
                    this.activity.PropertyChanged -= new PropertyChangedEventHandler(OnActivityPropertyChanged);

                if (activity != null)
                    activity.PropertyChanged += new PropertyChangedEventHandler(OnActivityPropertyChanged);
                
                this.activity = activity;

                // The zone is set after the new activity is stored. The time and distance ranges
                // derived here use the new activity.
                SelectedZone = selectedZone;

                // The curves are rebuilt before RefreshSelectedRanges, because the selection is
                // applied to whatever curves GraphPane.CurveList holds at that moment; the call
                // inside the SelectedZone setter ran against the old curves.
                RefreshData(true);
                RefreshSelectedRanges();

                // With a null activity this removes the context menu entirely (see
                // RefreshChartContextMenu).
                RefreshChartContextMenu();
            }
        }
        /// <summary>
        /// Returns the zone whose one-based number is the lower bound of the first selected zone
        /// range, e.g. a selected range (3,5) gives Zones[2]; returns null when nothing is selected
        /// or the number falls outside the current category.
        /// </summary>
        public ZoneInfo SelectedZone
        {
            get 
            {
                if (selection.SelectedZoneNumbers.Count > 0)
                {
                    int zoneIndex = selection.SelectedZoneNumbers[0].Lower - 1;
                    if ((zoneIndex >= 0) && (zoneIndex < zoneCategory.Zones.Count))
                        return zoneCategory.Zones[zoneIndex];
                }
                return null;
            }
            // Finds the zone's one-based position by comparing with ==; a null or unmatched value
            // yields an empty list, and the SelectionInfo setter then clears every selection view.
            // A match also fills time and distance ranges from the zone's Times.
            set
            {
                IList<IValueRange<int>> selectedZoneNumbers = new List<IValueRange<int>>();
                int i = 1;
                if (zoneCategory != null)
                {
                    foreach (ZoneInfo zone in zoneCategory.Zones)
                    {
                        if (zone == value)
                        {
                            // zone range is one-based integer indices
                            selectedZoneNumbers.Add(new ValueRange<int>(i, i));
                            break;
                        }
                        i++;
                    }
                }

                selection.SelectedZoneNumbers = selectedZoneNumbers;
                RefreshSelectedRanges(); 
            }
        }
        /// <summary>
        /// The setter stores a new ZoneCategoryInfo without refreshing when its underlying Category
        /// is unchanged; only a different Category clears the selection and rebuilds the chart.
        /// </summary>
        public ZoneCategoryInfo ZoneCategory
        {
            get { return zoneCategory; }
            set
            {
                if (zoneCategory != value)
                {
                    bool categoryChanged = CategoriesChanged(zoneCategory, value);
                    // This is assigned before RefreshData, so the refresh triggered by a category
                    // change runs with the new zoneCategory.
                    zoneCategory = value;
                    if (categoryChanged)
                    {
                        selection.Clear();                            
                        RefreshData(true);
                    }
                }
            }
        }
        /// <summary>
        /// Replaces the whole selection with a single time range; the SelectionInfo setter clears
        /// any zone numbers and derives matching distance ranges from the activity's
        /// moving-distance track.
        /// </summary>
        public IValueRange<DateTime> SelectedTimeRange
        {
            set
            {
                IList<IValueRange<DateTime>> selectedTimeRanges = new List<IValueRange<DateTime>>();
                selectedTimeRanges.Add(value);
                selection.SelectedTimeRanges = selectedTimeRanges;
                RefreshSelectedRanges();
            }
        }
        /// <summary>
        /// Returns the live list held by SelectionInfo, in meters regardless of the display units.
        /// </summary>
        public IList<IValueRange<float>> SelectedDistanceRanges
        {
            get { return selection.SelectedDistanceRanges; }
        }
        #endregion

        #region Public events
        /// <summary>
        /// Raised only from OnSelectingData, i.e. for selections made on the chart itself, not when
        /// the public selection properties are set.
        /// </summary>
        public event EventHandler SelectionChanged;
        #endregion

        #region ConfiguredChart implementation
        /// <summary>
        /// Gets the localized name of an activity detail chart data provider for its own activity category.
        /// </summary>
        /// <param name="type">The chart data provider type</param>
        /// <returns>The localized name</returns>
        public override string ProviderTypeName(IActivityDetailsChartDataProvider type)
        {
            // The name depends on the current activity, which may be null before SetActivity is
            // called.
            return type.GetName(activity);
        }
        
        /// <summary>
        /// Gets the localized chart axis label of an activity detail chart data provider
        /// for its own activity category.
        /// </summary>
        /// <param name="type">The chart data provider type</param>
        /// <returns>The localized chart axis label</returns>
        public string ProviderTypeChartAxisLabel(IActivityDetailsChartDataProvider type)
        {
            return type.GetChartAxisLabel(activity);
        }

        /// <summary>
        /// Resize the X and Y axes to fit the data "nicely".
        /// </summary>
        public override void FitToWindow()
        {
            // if we've selected something, fit to the selection
            bool fitToSelection = false;
            {
                // Any curve carrying a non-empty range selection makes the whole chart fit to the
                // selection through the base implementation.
                foreach (CurveItem curve in GraphPane.CurveList)
                {
                    if ((curve.Selection().RangeSelection != null) && (curve.Selection().RangeSelection.Count > 0))
                    {
                        fitToSelection = true;
                        break;
                    }                    
                }        
            }

            if (fitToSelection == true)
            {
                base.FitToWindow();
            }
            else
            {
                // Pushing the current state onto ZedGraph's zoom stack lets the user step back out
                // of this autozoom.
                GraphPane pane = GraphPane;
                using (Graphics graphics = CreateGraphics())
                {
                    pane.ZoomStack.Push(pane, ZoomState.StateType.Zoom);

                    // Each axis goes through the overridden AutozoomAxisToData, so axes whose
                    // provider excludes outliers get the trimmed range rather than plain
                    // autoscale.
                    AutozoomAxisToData(graphics, pane, pane.XAxis);
                    AutozoomAxisToData(graphics, pane, pane.X2Axis);
                    foreach (YAxis axis in pane.YAxisList)
                    {
                        AutozoomAxisToData(graphics, pane, axis);
                    }
                    foreach (Y2Axis axis in pane.Y2AxisList)
                    {
                        AutozoomAxisToData(graphics, pane, axis);
                    }

                    // AxisChange recalculates the pane layout and tick values after the scale
                    // limits were changed.
                    pane.AxisChange(graphics);
                }

                Invalidate();
            }
        }
        #endregion

        #region ZedGraphControl overrides
        /// <summary>
        /// Create the data series, fitting to the selection except on zone charts.
        /// </summary>
        protected override void CreateDataSeries()
        {
            // Zone charts plot categories, not a continuous x range, so they never fit to a
            // selection.
            FitToSelection = XAxisType != ActivityCharts.DetailChartXAxisType.Zone;
            
            base.CreateDataSeries();
        }
        #endregion

        #region ConfiguredChart overrides
        /// <summary>
        /// Saves the chart and axes to image
        /// </summary>
        public override void SaveToImage()
        {
            // Without an activity nothing is saved; the file name joins the activity description
            // and the provider's base name.
            if (activity != null)
            {
                ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(activity);
                string filename = activityInfo.Description + ", " + Type.GetBaseName(activity);
                SaveToImage(filename);
            }
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Maps the axis back to the provider that filled it; axes without a provider fall back to
        /// ZedGraph's own autoscale.
        /// </summary>
        protected override void AutozoomAxisToData(Graphics graphics, GraphPane pane, Axis axis)
        {
            IActivityDetailsChartDataProvider chartDataProvider = GetProviderForAxis(axis);
            if (chartDataProvider != null)
                AutozoomAxisToData(graphics, pane, axis, chartDataProvider);
            else
                axis.ResetAutoScale(pane, graphics);
        }

        /// <summary>
        /// Keeps only secondary providers that share the primary's x axis type, since all series
        /// share one x axis and distance, time and zone values are not comparable.
        /// </summary>
        protected override IList<IActivityDetailsChartDataProvider> GetValidSecondaryChartDataProviders(
            IActivityDetailsChartDataProvider primary, IList<IActivityDetailsChartDataProvider> secondary)
        {
            IList<IActivityDetailsChartDataProvider> valid = new List<IActivityDetailsChartDataProvider>();
            foreach (IActivityDetailsChartDataProvider type in secondary)
            {
                if (type.XAxisType == primary.XAxisType)
                    valid.Add(type);
            }
            return valid;
        }

        /// <summary>
        /// One list column per provider, labelled with its base name for the current activity, 100
        /// wide and near-aligned.
        /// </summary>
        protected override IList<IListColumnDefinition> SecondaryListItems(IList<IActivityDetailsChartDataProvider> providers)
        {
            IList<IListColumnDefinition> listItems = new List<IListColumnDefinition>();
            foreach (IActivityDetailsChartDataProvider type in providers)
            {
                listItems.Add(new ListColumnInfo(type.Id, type.GetBaseName(activity),
                                                   type.MenuGroup, 100, StringAlignment.Near));
            }
            return listItems;
        }

        /// <summary>
        /// Converts the stored selection into the x units of the current axis and paints it on
        /// every curve; with no activity nothing is painted and existing curve selections are left
        /// as they are.
        /// </summary>
        protected override void RefreshSelectedRanges()
        {
            if (activity == null)
                return;

            switch (XAxisType)
            {
                // Zone numbers are used directly as x positions, matching the x = index + 1
                // placement in AddZoneDataSeries.
                case ActivityCharts.DetailChartXAxisType.Zone:
                    {
                        foreach (CurveItem curve in GraphPane.CurveList)
                        {
                            curve.ClearSelectedRange();
                            foreach (IValueRange<int> range in selection.SelectedZoneNumbers)
                                curve.AddSelectedRange(range.Lower, range.Upper, GraphPane);
                        }
                        Invalidate();
                        break;
                    }
                // The time axis is in seconds from the provider's chart start time, so each
                // DateTime bound is converted through TimeNotPaused with the activity's non-moving
                // times.
                case ActivityCharts.DetailChartXAxisType.Time:
                    {
                        ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(activity);
                        IValueRangeSeries<DateTime> movingTimes = activityInfo.NonMovingTimes;
                        DateTime activityStart = Type.GetChartDataStartTime(activity);

                        foreach (CurveItem curve in GraphPane.CurveList)
                        {
                            curve.ClearSelectedRange();
                            foreach (IValueRange<DateTime> range in selection.SelectedTimeRanges)
                            {
                                TimeSpan movingActivityStartTime = DateTimeRangeSeries.TimeNotPaused(activityStart, range.Lower, movingTimes);
                                float startTime = (float) movingActivityStartTime.TotalSeconds;
                                TimeSpan movingActivityEndTime = DateTimeRangeSeries.TimeNotPaused(activityStart, range.Upper, movingTimes);
                                float endTime = (float) movingActivityEndTime.TotalSeconds;
                                curve.AddSelectedRange(startTime, endTime, GraphPane);
                            }
                        }
                        Invalidate();
                        break;
                    }
                // Stored distances are meters and the axis uses the activity category's units;
                // with miles, a stored range of 1609.344–3218.688 m is drawn as 1–2.
                case ActivityCharts.DetailChartXAxisType.Distance:
                    {
                        foreach (CurveItem curve in GraphPane.CurveList)
                        {
                            curve.ClearSelectedRange();
                            foreach (IValueRange<float> range in selection.SelectedDistanceRanges)
                            {
                                float startDistance = (float) Length.Convert(range.Lower,
                                                                             Length.Units.Meter,
                                                                             activity.Category.DistanceUnits);
                                float endDistance = (float) Length.Convert(range.Upper,
                                                                           Length.Units.Meter,
                                                                           activity.Category.DistanceUnits);
                                curve.AddSelectedRange(startDistance, endDistance, GraphPane);
                            }
                        }
                        Invalidate();
                        break;
                    }
            }
        }

        /// <summary>
        /// No activity means no context menu at all rather than an empty or stale one.
        /// </summary>
        protected override void RefreshChartContextMenu()
        {
            if (activity != null)
            {
                base.RefreshChartContextMenu();
            }
            else
            {
                ContextMenuStrip = null;
            }
        }

        /// <summary>
        /// Removes only the overlay objects this class added, then forgets them; without this,
        /// lines and bands would pile up with each rebuild.
        /// </summary>
        protected override void ResetChart()
        {
            base.ResetChart();

            foreach (GraphObj graphObj in markerGraphObjs)
            {
                this.GraphPane.GraphObjList.Remove(graphObj);

            }
            markerGraphObjs.Clear();
        }

        /// <summary>
        /// Zone bands and lap markers are drawn only for the primary series and only when it
        /// produced at least one curve.
        /// </summary>
        protected override bool AddPrimaryDataSeries(ZedGraphControl chart, Axis yAxis,
            IActivityDetailsChartDataProvider chartDataProvider)
        {
            bool haveData = base.AddPrimaryDataSeries(chart, yAxis, chartDataProvider);
            if (!haveData)
                return false;

            AddZoneBands(yAxis, ZoneBandType);
            AddLapMarkers(yAxis);
            return true;
        }

        /// <summary>
        /// Configures the value axis and its title before dispatching, so the axis is set up even
        /// when no curve is added afterwards; unknown x axis types add nothing.
        /// </summary>
        protected override bool AddDataSeries(ZedGraphControl chart, Axis yAxis, IActivityDetailsChartDataProvider chartDataProvider)
        {
            if (activity == null)
                return false;
            
            chartDataProvider.ConfigureValueAxis(activity, yAxis);
            yAxis.Title.Text = ProviderTypeChartAxisLabel(chartDataProvider);
                                    
            switch (chartDataProvider.XAxisType)
            {
                case ActivityCharts.DetailChartXAxisType.Distance:
                    return AddDistanceDataSeries(chart, yAxis, chartDataProvider);
                case ActivityCharts.DetailChartXAxisType.Time:
                    return AddTimeDataSeries(chart, yAxis, chartDataProvider);
                case ActivityCharts.DetailChartXAxisType.Zone:
                    return AddZoneDataSeries(chart, yAxis, chartDataProvider);
                default:
                    return false;
            }
        }
        #endregion

        #region Axis scaling
        /// <summary>
        /// Finds a y range for one axis that drops outlying tails. It sorts the y values of every
        /// curve on the axis and takes the values trimPercent in from each end. min becomes the
        /// first value not below upper minus spread × expandPercent, and max the last value not
        /// above lower plus spread × expandPercent. Example: 100 sorted values, trim 0.08 gives
        /// indices 8 and 91; if these hold 100 and 200, spread is 100, so values from 40 to 260 are
        /// kept and a stray 5 or 500 is ignored.
        /// </summary>
        private IValueRange<double> GetDataRange(GraphPane pane, Axis axis, double trimPercent, double expandPercent)
        {
            List<double> allValues = new List<double>();
            foreach (CurveItem curve in GraphPane.CurveList)
            {
                if (curve.ValueAxis(pane) == axis)
                {
                    for (int i = 0; i < curve.Points.Count; i++)
                        allValues.Add(curve.Points[i].Y);
                }
            }
            // No points on this axis means no range; the caller then falls back to plain
            // autoscale.
            if (allValues.Count == 0)
                return null;
            allValues.Sort();

            // The cast truncates, so short series are not trimmed at all: 10 values × 0.08 = 0.8
            // gives trim 0.
            int trim = (int)(allValues.Count * trimPercent);

            // The clamps keep both indices inside the list even for a single value, where trim is
            // 0 and both indices are 0.
            int lowerIndex = Math.Min(allValues.Count-1, trim);
            int upperIndex = Math.Max(0, allValues.Count - trim - 1);
            // exclude the tails: instead of min=allValues[0], max=allValues[allValues.Count-1]
            // compute an offset w/ spread and clamp the min/max to it
            double lowerValueToRemove = allValues[lowerIndex];
            double upperValueToRemove = allValues[upperIndex];
            double delta = (upperValueToRemove - lowerValueToRemove);
            double lowerValueToRemove2 = (upperValueToRemove - delta * expandPercent);
            double upperValueToRemove2 = (lowerValueToRemove + delta * expandPercent);
            double min = Double.PositiveInfinity;
            double max = Double.NegativeInfinity;
            for (int i = 0; i < allValues.Count; i++)
            {
                if (allValues[i] >= lowerValueToRemove2)
                {
                    min = allValues[i];
                    break;
                }
            }
            for (int i = allValues.Count-1; i >= 0; i--)
            {
                if (allValues[i] <= upperValueToRemove2)
                {
                    max = allValues[i];
                    break;
                }
            }
            // A bound that no value satisfied leaves an infinity, and then null is returned so the
            // caller autoscales instead.
            if (!Double.IsPositiveInfinity(min) && !Double.IsNegativeInfinity(max))
                return new ValueRange<double>(min, max);
            
            return null;
        }

        /// <summary>
        /// Refresh the autozoom area of a particular axis using a given chart data provider
        /// </summary>
        private void AutozoomAxisToData(Graphics graphics, GraphPane pane, Axis axis, IActivityDetailsChartDataProvider provider)
        {
            // Only providers that ask for outlier exclusion get the trimmed range; others keep
            // ZedGraph's full-data autoscale.
            if (provider.ExcludeOutliers)
            {
                IValueRange<double> range = GetDataRange(pane, axis, 0.08, 1.6);
                if (range != null)
                {
                    // A spread within float rounding of the values is a flat curve: widened so the ticks differ.
                    double grace = range.Upper - range.Lower > Math.Abs(range.Upper) * 1e-5 ? 0 : Math.Abs(range.Upper) * 0.05 + 1;
                    axis.Scale.Min = range.Lower - grace;
                    axis.Scale.Max = range.Upper + grace;
                    // With min and max fixed by hand, PickScale recomputes the step sizes and
                    // label format for that range.
                    axis.Scale.PickScale(this.GraphPane, graphics, 1.0f);
                }
                else
                {
                    axis.ResetAutoScale(pane, graphics);
                }
            }
            else
            {
                axis.ResetAutoScale(pane, graphics);
            }
        }
        #endregion

        #region Dataset-specific functions
        /// <summary>
        /// Add a distance-based series to the graph
        /// </summary>
        private bool AddDistanceDataSeries(ZedGraphControl chart, Axis yAxis, IActivityDetailsChartDataProvider chartDataProvider)
        {
            // The distance axis is linear, with decimals and unit label taken from DistanceUnits,
            // i.e. the activity's category, then the category filter, then kilometers.
            GraphPane.XAxis.Type = AxisType.Linear;
            GraphPane.XAxis.SetMinimumDecimals(Length.DefaultDecimalPrecision(DistanceUnits));
            GraphPane.XAxis.MajorGrid.IsVisible = true;
            GraphPane.XAxis.Title.Text = CommonResources.Text.LabelDistance +
                                                " (" + Length.LabelPlural(DistanceUnits) + ")";
                        
            bool haveData = false;
            // Each returned series becomes its own curve on the given y axis; empty series yield
            // no curve and are skipped.
            IList<ChartDataSeriesInfo<float>> series = chartDataProvider.GetDataByDetailTrack(activity);
            foreach (ChartDataSeriesInfo<float> seriesInfo in series)
            {
                CurveItem curve = AddCurveItem(yAxis, seriesInfo.ChartType, seriesInfo.Color, seriesInfo.ValuePoints, chartDataProvider);
                if (curve != null)
                {
                    // The provider attaches its span handler to every curve it produced, here with
                    // the activity.
                    chartDataProvider.AddCalculateSpanHandler(activity, curve);
                    haveData = true;
                }
            }
            // True when at least one series produced a curve, which gates zone bands and lap
            // markers for the primary series.
            return haveData;
        }

        /// <summary>
        /// Add a time-based series to the graph
        /// </summary>
        private bool AddTimeDataSeries(ZedGraphControl chart, Axis yAxis, IActivityDetailsChartDataProvider chartDataProvider)
        {
            // Same flow as the distance series, but the x axis is a time axis with whole-second
            // precision.
            GraphPane.XAxis.SetTimeAxis();
            GraphPane.XAxis.SetMinimumDecimals(0);
            GraphPane.XAxis.MajorGrid.IsVisible = true;
            GraphPane.XAxis.Title.Text = CommonResources.Text.LabelTime;

            bool haveData = false;
            IList<ChartDataSeriesInfo<float>> series = chartDataProvider.GetDataByDetailTrack(activity);
            foreach (ChartDataSeriesInfo<float> seriesInfo in series)
            {
                CurveItem curve = AddCurveItem(yAxis, seriesInfo.ChartType, seriesInfo.Color, seriesInfo.ValuePoints, chartDataProvider);
                if (curve != null)
                {
                    chartDataProvider.AddCalculateSpanHandler(activity, curve);
                    haveData = true;    
                }                    
            }
            return haveData;
        }

        /// <summary>
        /// Add a per-zone series to the graph
        /// </summary>
        private bool AddZoneDataSeries(ZedGraphControl chart, Axis yAxis, IActivityDetailsChartDataProvider chartDataProvider)
        {
            // Zone charts use a text axis: one label per zone, no vertical grid and no axis title.
            GraphPane.XAxis.Type = AxisType.Text;
            GraphPane.XAxis.SetMinimumDecimals(0);
            GraphPane.XAxis.MajorGrid.IsVisible = false;
            GraphPane.XAxis.Title.Text = "";

            List<string> zoneLabels = new List<string>();
            // Labels stop before the last zone in the category; the point loop below uses the same
            // bound, so label positions and points stay aligned.
            for (int i = 0; i < zoneCategory.Zones.Count - 1; ++i)
                zoneLabels.Add(zoneCategory.Zones[i].Name);
            GraphPane.XAxis.Scale.TextLabels = zoneLabels.ToArray();

            bool haveData = false;
            IList<ChartDataSeriesInfo<ZoneInfo>> series = chartDataProvider.GetDataByZones(activity, zoneCategory);
            foreach (ChartDataSeriesInfo<ZoneInfo> zoneSeriesInfo in series)
            {
                // A series with no zone values adds no curve at all rather than an empty one.
                if (zoneSeriesInfo.Values.Count == 0)
                    continue;

                PointPairList zonePoints = new PointPairList();
                for (int i = 0; i < zoneCategory.Zones.Count - 1; ++i)
                {
                    ZoneInfo zone = zoneCategory.Zones[i];
                    // Zones missing from the series or holding NaN get no point, leaving a gap at
                    // that position.
                    if (zoneSeriesInfo.Values.ContainsKey(zone))
                    {
                        float v = zoneSeriesInfo.Values[zone];
                        if (!float.IsNaN(v))
                        {
                            // x = i + 1 gives the one-based zone number, the same numbering
                            // SelectionInfo uses for SelectedZoneNumbers.
                            float x = i + 1;
                            zonePoints.Add(new PointPair(x, v));
                        }
                    }
                }

                CurveItem curve = AddCurveItem(yAxis, zoneSeriesInfo.ChartType, zoneSeriesInfo.Color, zonePoints, chartDataProvider);
                if (curve != null)
                {
                    chartDataProvider.AddZoneCalculateSpanHandler(activity, curve, zoneCategory);
                    haveData = true;
                }
            }
            return haveData;
        }
        #endregion

        #region Line adding
        /// <summary>
        /// Returns null for an empty point list so callers can count only real curves; otherwise it
        /// copies the provider's ForceZeroYValue flag onto the curve's selection data.
        /// </summary>
        private CurveItem AddCurveItem(Axis yAxis, ChartDataSeriesType chartType, System.Drawing.Color color, PointPairList points, IActivityDetailsChartDataProvider chartDataProvider)
        {
            if (points.Count == 0)
                return null;

            CurveItem curve = AddGraphCurveItem(yAxis, chartType, points, color);
            curve.Selection().ForceZeroYValue = chartDataProvider.ForceZeroYValue;
            return curve;
        }
        #endregion

        #region Lap markers
        /// <summary>
        /// Lap markers need an activity and ShowLaps; the lap list comes from the cached activity
        /// info according to lapKind.
        /// </summary>
        private void AddLapMarkers(Axis yAxis)
        {
            if ((activity == null) || (!showLaps))
                return;

            ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(activity);
            IList<LapDetailInfo> lapDetailInfos = new List<LapDetailInfo>();
            switch (lapKind)
            {
                case ActivityLapsType.LapKind.Recorded:
                    lapDetailInfos = activityInfo.RecordedLapDetailInfo;
                    break;
                case ActivityLapsType.LapKind.Distance:
                    lapDetailInfos = activityInfo.DistanceLapDetailInfo(lapDistanceMeters);
                    break;
                case ActivityLapsType.LapKind.Custom:
                    lapDetailInfos = activityInfo.CustomDistanceLapDetailInfo;
                    break;
            }

            // An empty lap list, including a lap kind that no case matches, draws no markers.
            if (lapDetailInfos.Count == 0)
                return;

            IList<LapMarkerChartInfo> markerInfo = new List<LapMarkerChartInfo>();
            switch (XAxisType)
            {
                case ActivityCharts.DetailChartXAxisType.Time:
                    {
                        IValueRangeSeries<DateTime> movingTimes = activityInfo.NonMovingTimes;
                        DateTime activityStart = Type.GetChartDataStartTime(activity);
                        // previousValue starts as NaN, which compares unequal to everything, so
                        // the first lap always gets a marker.
                        float previousValue = float.NaN;
                        int i = 1;
                        foreach (LapDetailInfo lapDetail in lapDetailInfos)
                        {
                            DateTime lapEnd = lapDetail.EndTime;
                            TimeSpan movingActivityLapTime = DateTimeRangeSeries.TimeNotPaused(activityStart, lapEnd, movingTimes);
                            float lapTime = (float)movingActivityLapTime.TotalSeconds;
                            // Consecutive laps ending at the same x value produce one marker. i
                            // still advances, so if laps 1 and 2 map to the same time only lap 1
                            // is marked and the next marker is numbered 3.
                            if (lapTime != previousValue)
                                markerInfo.Add(new LapMarkerChartInfo(lapTime, i));
                            previousValue = lapTime;
                            i++;
                        }
                        break;
                    }
                case ActivityCharts.DetailChartXAxisType.Distance:
                    {
                        Length.Units yAxisUnits = activity.Category.DistanceUnits;
                        INumericTimeDataSeries movingCurve = activityInfo.MovingDistanceMetersTrack;
                        // Distance markers need a moving-distance track whose last value is
                        // positive; otherwise no markers are drawn on a distance axis.
                        if ((movingCurve != null) &&
                            (movingCurve.Count > 0) &&
                            (movingCurve[movingCurve.Count - 1].Value > 0))
                        {
                            float previousValue = float.NaN;
                            int i = 1;
                            foreach (LapDetailInfo lapDetail in lapDetailInfos)
                            {
                                DateTime lapEnd = lapDetail.EndTime;
                                // Laps ending before the track starts are skipped without
                                // advancing i, so the next drawn marker takes that lap number,
                                // unlike the time branch.
                                if (lapEnd >= movingCurve.StartTime)
                                {
                                    float movingDistanceAtLap = MovingDistanceAtTime(movingCurve, lapEnd);
                                    // Converted from meters to the category's units to match the
                                    // axis, e.g. 5000 m becomes 5 with kilometers.
                                    movingDistanceAtLap = (float)Length.Convert(movingDistanceAtLap,
                                                                                Length.Units.Meter, yAxisUnits);
                                    if (movingDistanceAtLap != previousValue)
                                        markerInfo.Add(new LapMarkerChartInfo(movingDistanceAtLap, i));
                                    previousValue = movingDistanceAtLap;
                                    i++;
                                }
                            }
                        }
                        break;
                    }
            }

            // Each marker is an image for its lap number plus two overlaid vertical lines of width
            // 1 and 3. All three are added through AddMarkerGraphObjToChart so ResetChart removes
            // them.
            foreach (LapMarkerChartInfo marker in markerInfo)
            {
                AddMarkerGraphObjToChart(new AxisImageObj(GraphPane.XAxis, marker.Value, LapMarkers.Instance.GetMarkerForLap(marker.LapNumber)));
                AddMarkerGraphObjToChart(new AxisLineObj(GraphPane.XAxis, marker.Value, Color.FromArgb(120, 33, 25, 22), 1.0f));
                AddMarkerGraphObjToChart(new AxisLineObj(GraphPane.XAxis, marker.Value, Color.FromArgb(140, 249, 214, 96), 3.0f));
            }
        }
        #endregion

        #region Zone bands
        /// <summary>
        /// Draws an optional cutoff line from the analysis preferences, for cadence and power only,
        /// and then, if ShowZones is set, the zone band lines, labels and fills.
        /// </summary>
        void AddZoneBands(Axis yAxis, ActivityCharts.ZoneBandTypes zoneBandType)
        {
            float limit = float.NaN;
            switch (zoneBandType)
            {
                case ActivityCharts.ZoneBandTypes.Cadence:
                    limit = Application.Instance.SystemPreferences.AnalysisSettings.CadenceCutoff;
                    break;
                case ActivityCharts.ZoneBandTypes.Power:
                    limit = Application.Instance.SystemPreferences.AnalysisSettings.PowerCutoff;
                    break;
            }
            // Band types other than cadence and power leave limit as NaN, so no cutoff line is
            // drawn.
            if (!float.IsNaN(limit))
            {
                // The cutoff is a dotted line of width 2 drawn against GraphPane.YAxis.
                AxisLineObj lowMovingCutoffLine = new AxisLineObj(GraphPane.YAxis, limit, Color.FromArgb(140, Color.FromArgb(58, 30, 20)));
                lowMovingCutoffLine.Line.Width = 2;
                lowMovingCutoffLine.Line.Style = DashStyle.Dot;
                AddMarkerGraphObjToChart(lowMovingCutoffLine);
            }

            // The cutoff line above is drawn even when zone display is off.
            if (!showZones)
                return;

            // Bands are requested with the DistanceActivity label type whatever the chart's x axis
            // type is.
            IList<ActivityCharts.ZoneBandInfo> zoneBands = ActivityCharts.GetZoneBands(ActivityCharts.SplitsChartXAxisLabelType.DistanceActivity, activity, zoneBandType);
            foreach (ActivityCharts.ZoneBandInfo zoneBand in zoneBands)
            {
                // Bands with either bound NaN are skipped entirely: no line, label or fill.
                if (!float.IsNaN(zoneBand.Low) && !float.IsNaN(zoneBand.High))
                {
                    // A dashed line marks the band's upper edge, tinted with the band color.
                    AxisLineObj lowMovingCutoffLine = new AxisLineObj(GraphPane.YAxis, zoneBand.High, Color.FromArgb(140, zoneBand.Color));
                    lowMovingCutoffLine.Line.Width = 2;
                    lowMovingCutoffLine.Line.Style = DashStyle.Dash;
                    AddMarkerGraphObjToChart(lowMovingCutoffLine);

                    // Height of the band in y units; an open-ended band such as Low 160, High +∞
                    // gets 10000000 so the label box and fill have a finite height.
                    float size = zoneBand.High - zoneBand.Low;
                    if (Single.IsPositiveInfinity(size))
                        size = 10000000.0f;
                    if (Single.IsNegativeInfinity(size))
                        size = -10000000.0f;

                    // Unlabelled bands still get their line and fill, only the text is omitted.
                    if (zoneBand.Label.Length > 0)
                    {
                        // The label is anchored at the band's lower value, spans the band height
                        // and is top-aligned.
                        AxisTextObj zoneBandText = new AxisTextObj(GraphPane.YAxis, zoneBand.Low, zoneBand.Label);
                        zoneBandText.Location.Height = size;
                        zoneBandText.Location.AlignV = AlignV.Top;
                        AddMarkerGraphObjToChart(zoneBandText);
                    }

                    // The fill covers the full plot width (x as a chart fraction 0 to 1) and the
                    // band's y range in scale units, with a vertical gradient from transparent to
                    // the band color at alpha 60.
                    GradientFillObj zoneBandFill = new GradientFillObj(0.0, zoneBand.Low, 1.0, size, CoordType.XChartFractionYScale);
                    zoneBandFill.MaximumSize = new Size(0, 50);
                    zoneBandFill.Fill.Type = FillType.GradientByY;
                    zoneBandFill.Fill.Color = Color.Transparent;
                    zoneBandFill.Fill.SecondaryValueGradientColor = Color.FromArgb(60, zoneBand.Color);
                    AddMarkerGraphObjToChart(zoneBandFill);
                }
            }
        }
        #endregion

        #region Event handling
        /// <summary>
        /// After the primary type changes, each secondary type is converted to the new x axis type;
        /// any that return null from ConvertType are dropped from the secondaries.
        /// </summary>
        private void OnTypeChanged(object sender, EventArgs e)
        {
            IList<IActivityDetailsChartDataProvider> secondaryTypes = new List<IActivityDetailsChartDataProvider>();
            foreach (IActivityDetailsChartDataProvider type in SecondaryTypes)
            {
                IActivityDetailsChartDataProvider convertedType = type.ConvertType(XAxisType);
                if (convertedType != null)
                    secondaryTypes.Add(convertedType);
            }
            SecondaryTypes = secondaryTypes;
        }

        /// <summary>
        /// Wired to both SelectData and SelectingData. It rebuilds the stored selection from the
        /// curve's range selection in the current axis units, then raises SelectionChanged.
        /// </summary>
        private void OnSelectingData(object sender, ZedGraphControl.SelectDataEventArgs e)
        {
            // Clearing first means a selection event without a curve or ranges leaves nothing
            // selected.
            selection.Clear();
            switch (XAxisType)
            {
                case ActivityCharts.DetailChartXAxisType.Zone:
                    {
                        IList<IValueRange<int>> zoneNumbers = new List<IValueRange<int>>();
                        if ((e.Curve != null) && (e.Curve.Selection().RangeSelection != null))
                        {
                            foreach (RangeSelection range in e.Curve.Selection().RangeSelection)
                            {
                                // Ranges with NaN bounds are ignored; zone x values are truncated
                                // to int, so 2.7 becomes zone 2.
                                if ((!float.IsNaN(range.Min.X)) && (!float.IsNaN(range.Max.X)))
                                    zoneNumbers.Add(new ValueRange<int>((int)range.Min.X, (int)range.Max.X));
                            }
                        }

                        selection.SelectedZoneNumbers = zoneNumbers;
                        break;
                    }
                case ActivityCharts.DetailChartXAxisType.Time:
                    {
                        ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(activity);
                        IValueRangeSeries<DateTime> movingTimes = activityInfo.NonMovingTimes;
                        DateTime activityStart = Type.GetChartDataStartTime(activity);

                        IList<IValueRange<DateTime>> timeRanges = new List<IValueRange<DateTime>>();
                        if ((e.Curve != null) && (e.Curve.Selection().RangeSelection != null))
                        {
                            foreach (RangeSelection range in e.Curve.Selection().RangeSelection)
                            {
                                if ((!float.IsNaN(range.Min.X)) && (!float.IsNaN(range.Max.X)))
                                {
                                    // Seconds on the axis are turned back into DateTime with
                                    // AddTimeAndPauses, using the same start time and non-moving
                                    // times as RefreshSelectedRanges.
                                    DateTime startTime = DateTimeRangeSeries.AddTimeAndPauses(activityStart, TimeSpan.FromSeconds(range.Min.X), movingTimes);
                                    DateTime endTime = DateTimeRangeSeries.AddTimeAndPauses(activityStart, TimeSpan.FromSeconds(range.Max.X), movingTimes);
                                    timeRanges.Add(new ValueRange<DateTime>(startTime, endTime));
                                }
                            }
                        }

                        selection.SelectedTimeRanges = timeRanges;
                        break;
                    }
                case ActivityCharts.DetailChartXAxisType.Distance:
                    {
                        IList<IValueRange<float>> distanceRanges = new List<IValueRange<float>>();
                        if ((e.Curve != null) && (e.Curve.Selection().RangeSelection != null))
                        {
                            foreach (RangeSelection range in e.Curve.Selection().RangeSelection)
                            {
                                if ((!float.IsNaN(range.Min.X)) && (!float.IsNaN(range.Max.X)))
                                {
                                    // Axis values are in the category's units and are stored as
                                    // meters, e.g. 1 mile becomes 1609.344.
                                    float startDistance = (float) Length.Convert(range.Min.X,
                                                                                 activity.Category.DistanceUnits,
                                                                                 Length.Units.Meter);
                                    float endDistance = (float) Length.Convert(range.Max.X,
                                                                               activity.Category.DistanceUnits,
                                                                               Length.Units.Meter);
                                    distanceRanges.Add(new ValueRange<float>(startDistance, endDistance));
                                }
                            }
                        }

                        selection.SelectedDistanceRanges = distanceRanges;
                        break;
                    }
            }

            // Raised after the selection has been fully stored, so handlers can read
            // SelectedDistanceRanges.
            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Every overlay goes through here so ResetChart can find and remove it later.
        /// </summary>
        private void AddMarkerGraphObjToChart(GraphObj obj)
        {
            markerGraphObjs.Add(obj);
            this.GraphPane.GraphObjList.Add(obj);
        }

        /// <summary>
        /// Ignores changes until the window handle exists, because BeginInvoke needs it. Off the UI
        /// thread it re-posts itself to the UI thread and runs the same logic there.
        /// </summary>
        private void OnActivityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsHandleCreated)
                return;

            if (this.InvokeRequired)
            {
                MethodInvoker mi = delegate {
                    OnActivityPropertyChanged(sender, e);
                };
                this.BeginInvoke(mi);
            }
            else
            {
                bool refresh = false;

                switch (e.PropertyName)
                {
                    // A category change always rebuilds; other properties rebuild only if the
                    // primary or any secondary provider reports that it depends on them.
                    case "Category":
                        refresh = true;
                        break;
                    default:
                        refresh = refresh || Type.NeedsRefresh(e.PropertyName);
                        foreach (IActivityDetailsChartDataProvider type in SecondaryTypes)
                            refresh = refresh || type.NeedsRefresh(e.PropertyName);
                        break;
                }

                if (refresh)
                    RefreshData(true);
            }
        }
        #endregion
       
        #region Helper methods
        /// <summary>
        /// null/null is no change, null against a value is a change, and otherwise the two Category
        /// references are compared. The object casts force reference comparison regardless of any
        /// == operator.
        /// </summary>
        private static bool CategoriesChanged(ZoneCategoryInfo category1, ZoneCategoryInfo category2)
        {
            if (category1 == null)
                return category2 != null;
            return (category2 == null) || ((object)category1.Category != (object)category2.Category);
        }

        /// <summary>
        /// Null when no application instance exists, which leaves DistanceUnits to fall back to
        /// kilometers.
        /// </summary>
        private IActivityCategory CategoryFilter
        {
            get
            {
                if (Application.Instance == null)
                    return null;
                return Application.Instance.DisplayOptions.SelectedCategoryFilter;
            }
        }

        /// <summary>
        /// The activity's category wins over the display filter; with neither, kilometers are used.
        /// </summary>
        private Length.Units DistanceUnits
        {
            get
            {
                IActivityCategory category = CategoryFilter;
                if (activity != null)
                    category = activity.Category;
                if (category == null)
                    return Length.Units.Kilometer;
                return category.DistanceUnits;
            }
        }

        /// <summary>
        /// Reads moving distance in meters at a time, clamped to the track. Before the start it
        /// gives 0, after the last point the last value, and in between the interpolated value.
        /// Example: a track starting 10:00 whose last point is at 3600 s with 10000 m gives 10000
        /// for 11:30.
        /// </summary>
        private static float MovingDistanceAtTime(INumericTimeDataSeries movingDistanceTrack, DateTime time)
        {
            if ((movingDistanceTrack == null) ||
                (movingDistanceTrack.Count == 0))
                return 0;
            if (time < movingDistanceTrack.StartTime)
                return 0;
            DateTime movingActivityEndTime = movingDistanceTrack.StartTime.AddSeconds(
               movingDistanceTrack[movingDistanceTrack.Count - 1].ElapsedSeconds);
            if (time > movingActivityEndTime)
            {
                return movingDistanceTrack[movingDistanceTrack.Count - 1].Value;
            }
            return (float) movingDistanceTrack.GetInterpolatedValue(time).Value;
        }

        /// <summary>
        /// Keeps one selection in three forms. Each setter clears all three, fills its own list,
        /// and derives the others through the activity's moving-distance track. Zone numbers yield
        /// times from each zone's Times, and then distances. Times yield distances, and distances
        /// yield times.
        /// </summary>
        private class SelectionInfo
        {
            /// <summary>
            /// Back-reference used to reach the chart's ZoneCategory and activity for the
            /// conversions.
            /// </summary>
            private ActivityDetailsChart chart;
            public SelectionInfo(ActivityDetailsChart chart)
            {
                this.chart = chart;
                Clear();
            }

            public void Clear()
            {
                selectedZoneNumbers.Clear();
                selectedTimeRanges.Clear();
                selectedDistanceRanges.Clear();
            }

            private IList<IValueRange<int>> selectedZoneNumbers = new List<IValueRange<int>>();
            public IList<IValueRange<int>> SelectedZoneNumbers
            {
                get { return selectedZoneNumbers; }
                set
                {
                    Clear();
                    // Times are collected from each selected zone's Times before the zone numbers
                    // are copied in.
                    IValueRangeSeries<DateTime> times = TimesForZoneNumbers(value);
                    foreach (IValueRange<int> v in value)
                        selectedZoneNumbers.Add(v);
                    foreach (IValueRange<DateTime> v in times)
                        selectedTimeRanges.Add(v);
                    // Distances are derived from the time list that was just filled, so zone, time
                    // and distance views describe the same span.
                    AddDistancesForTimes(selectedDistanceRanges, selectedTimeRanges);
                }
            }

            private IList<IValueRange<DateTime>> selectedTimeRanges = new List<IValueRange<DateTime>>();
            public IList<IValueRange<DateTime>> SelectedTimeRanges
            {
                get { return selectedTimeRanges; }
                set
                {
                    Clear();
                    foreach (IValueRange<DateTime> v in value)
                        selectedTimeRanges.Add(v);
                    // Zone numbers stay empty after a time selection, so SelectedZone then returns
                    // null.
                    AddDistancesForTimes(selectedDistanceRanges, value);
                }
            }

            private IList<IValueRange<float>> selectedDistanceRanges = new List<IValueRange<float>>();
            public IList<IValueRange<float>> SelectedDistanceRanges
            {
                get { return selectedDistanceRanges; }
                set
                {
                    Clear();
                    foreach (IValueRange<float> v in value)
                        selectedDistanceRanges.Add(v);
                    // Zone numbers stay empty here too; only the time view is derived.
                    AddTimesForDistances(selectedTimeRanges, selectedDistanceRanges);
                }
            }

            /// <summary>
            /// Zone ranges are inclusive and one-based: (2,3) adds the Times of Zones[1] and
            /// Zones[2]. Numbers outside the category are skipped, and a null category or empty
            /// input gives an empty series.
            /// </summary>
            private IValueRangeSeries<DateTime> TimesForZoneNumbers(IList<IValueRange<int>> ranges)
            {
                IValueRangeSeries<DateTime> times = new ValueRangeSeries<DateTime>();
                if ((chart.ZoneCategory == null) || (ranges.Count == 0))
                    return times;

                IList<ZoneInfo> zones = chart.ZoneCategory.Zones;
                foreach (IValueRange<int> zoneRange in ranges)
                {
                    for (int zoneNum = zoneRange.Lower; zoneNum <= zoneRange.Upper; zoneNum++)
                    {
                        int index = zoneNum - 1;
                        if ((index >= 0) && (index < zones.Count))
                            foreach (IValueRange<DateTime> timeRange in zones[index].Times)
                                times.Add(timeRange);
                    }
                }
                return times;
            }

            /// <summary>
            /// A single zero-width distance becomes a single point in time. Otherwise each range's
            /// ends are converted separately with GetTimeAtDistanceMeters, collected in a range
            /// series, then appended to the target list.
            /// </summary>
            private void AddTimesForDistances(IList<IValueRange<DateTime>> times, IList<IValueRange<float>> distances)
            {
                // Without an activity or a moving-distance track no times are added, so the time
                // view stays empty.
                if (chart.activity == null)
                    return;

                ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(chart.activity);

                IDistanceDataTrack movingDistanceTrack = activityInfo.MovingDistanceMetersTrack;
                if (movingDistanceTrack == null)
                    return;

                if ((distances.Count == 1) && (distances[0].Lower == distances[0].Upper))
                {
                    DateTime time = movingDistanceTrack.GetTimeAtDistanceMeters(distances[0].Lower);
                    times.Add(new ValueRange<DateTime>(time, time));
                }
                else
                {
                    IValueRangeSeries<DateTime> t = new ValueRangeSeries<DateTime>();
                    foreach (IValueRange<float> r in distances)
                    {
                        DateTime lowerTime = movingDistanceTrack.GetTimeAtDistanceMeters(r.Lower);
                        DateTime upperTime = movingDistanceTrack.GetTimeAtDistanceMeters(r.Upper);
                        t.Add(new ValueRange<DateTime>(lowerTime, upperTime));
                    }
                    foreach (IValueRange<DateTime> r in t)
                        times.Add(r);
                }
            }

            /// <summary>
            /// Mirror of AddTimesForDistances: a single zero-width time range becomes one distance
            /// point, and otherwise each range's ends are mapped to moving distance in meters.
            /// </summary>
            private void AddDistancesForTimes(IList<IValueRange<float>> distances, IList<IValueRange<DateTime>> times)
            {
                if (chart.activity == null)
                    return;

                ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(chart.activity);

                INumericTimeDataSeries movingDistanceTrack = activityInfo.MovingDistanceMetersTrack;
                if (movingDistanceTrack == null)
                    return;

                if ((times.Count == 1) && (times[0].Lower == times[0].Upper))
                {
                    float distance = MovingDistanceAtTime(movingDistanceTrack, times[0].Lower);
                    distances.Add(new ValueRange<float>(distance, distance));
                }
                else
                {
                    IValueRangeSeries<float> d = new ValueRangeSeries<float>();
                    foreach (IValueRange<DateTime> t in times)
                    {
                        float lowerDistance = MovingDistanceAtTime(movingDistanceTrack, t.Lower);
                        float upperDistance = MovingDistanceAtTime(movingDistanceTrack, t.Upper);
                        d.Add(new ValueRange<float>(lowerDistance, upperDistance));
                    }
                    foreach (IValueRange<float> r in d)
                        distances.Add(r);
                }
            }

            /// <summary>
            /// Same clamping as the chart's static MovingDistanceAtTime: 0 before the track, the
            /// last value after it, interpolated in between.
            /// </summary>
            protected float MovingDistanceAtTime(INumericTimeDataSeries movingDistanceTrack, DateTime time)
            {
                if ((movingDistanceTrack == null) ||
                    (movingDistanceTrack.Count == 0))
                    return 0;
                if (time < movingDistanceTrack.StartTime)
                    return 0;
                DateTime movingActivityEndTime = movingDistanceTrack.StartTime.AddSeconds(
                   movingDistanceTrack[movingDistanceTrack.Count - 1].ElapsedSeconds);
                if (time > movingActivityEndTime)
                {
                    return movingDistanceTrack[movingDistanceTrack.Count - 1].Value;
                }
                return (float) movingDistanceTrack.GetInterpolatedValue(time).Value;
            }
        }

        /// <summary>
        /// One lap marker: its x position in the axis's units (seconds or display distance) and the
        /// lap number that selects its image.
        /// </summary>
        private class LapMarkerChartInfo
        {
            public float Value;
            public int LapNumber;
            public LapMarkerChartInfo(float value, int lapNumber)
            {
                Value = value;
                LapNumber = lapNumber;
            }
        }
        #endregion

        #region Private variables
        /// <summary>
        /// Null until SetActivity is given one; most drawing and selection paths return early while
        /// it is null.
        /// </summary>
        private IActivity activity;
        private ZoneCategoryInfo zoneCategory;
        /// <summary>
        /// Created in the constructor and replaced nowhere, so its lists persist for the control's
        /// lifetime.
        /// </summary>
        private SelectionInfo selection;
        private bool showLaps;
        private bool showZones;
        /// <summary>
        /// Defaults to distance laps of 1000 m, so until SetLapDetails is called any shown lap
        /// markers come from DistanceLapDetailInfo(1000).
        /// </summary>
        private ActivityLapsType.LapKind lapKind = ActivityLapsType.LapKind.Distance;
        private double lapDistanceMeters = 1000;
        /// <summary>
        /// Overlay objects this chart added to GraphPane.GraphObjList; only these are removed in
        /// ResetChart.
        /// </summary>
        private IList<GraphObj> markerGraphObjs = new List<GraphObj>();
        #endregion

        public ActivityDetailsChart()
        {
            // The selection object is created before any other setup, since every selection path
            // dereferences it.
            selection = new SelectionInfo(this);

            GraphPane.XAxis.Title.Text = "";
            GraphPane.YAxis.Scale.FormatAuto = true;

            Type = ActivitiesPlugin.Instance.DefaultDetailChartProvider;
            // Unit preference changes rebuild the chart so axis labels and converted values use
            // the new units; nothing is subscribed when no application instance exists.
            if (ActivitiesPlugin.Instance.Application != null)
                ActivitiesPlugin.Instance.Application.SystemPreferences.PropertyChanged += delegate(object sender, PropertyChangedEventArgs e) {
                    if ((e.PropertyName == "DistanceUnits") ||
                        (e.PropertyName == "EnergyUnits") ||
                        (e.PropertyName == "WeightUnits") ||
                        (e.PropertyName == "EnergyUnits"))
                    {
                        RefreshData(true);
                    }
                };

                // handle changing chart types so we change the available types
                // of the secondary charts too
            TypeChanged += new EventHandler(OnTypeChanged);
                // handle selections by recalculating any selected data ranges
                // a multiple of our possible representations
            SelectData += new ZedGraphControl.SelectDataHandler(OnSelectingData);
            // The same handler serves both events, so the stored selection follows the chart's
            // range selection on each of them.
            SelectingData += new ZedGraphControl.SelectDataHandler(OnSelectingData);
        }
    }
}
