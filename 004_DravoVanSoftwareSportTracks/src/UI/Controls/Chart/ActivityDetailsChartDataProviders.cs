/*
 * Supplies the series, axis setup and selection summaries for an activity's detail chart. Each
 * track-based provider reads one measure from the cached ActivityInfo and plots it against
 * pause-free time or moving distance, while each zone provider reads one value per training zone.
 * Track providers hand a time series and a unit multiplier to FillPointPairList, which turns each
 * entry's timestamp into an x value. Zone providers implement IZoneCategoryDataProvider so the
 * shared static GetDataByZones and AddZoneCalculateSpanHandler can fetch per-zone values and build
 * weighted averages. Span handlers use TimesForSelection to map a selected x range back to
 * wall-clock times and moving seconds before summarising it. ConvertType lets the chart swap to
 * the matching provider for another axis, looked up by name in the plugin.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using ZedGraph;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Algorithm;
using DravoVanSoftware.SportTracks.Data;
using CommonResources = DravoVanSoftware.Common.Visuals.CommonResources;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using System.Collections;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
    /// <summary>
    /// Container for the nested provider types and the zone interface; it declares no members of
    /// its own, so everything is reached through the nested classes.
    /// </summary>
    class ActivityDetailsChartDataProviders
    {
        /// <summary>
        /// Base of every provider class below. It stores the identity, series type, x-axis type and
        /// zone band given at construction and supplies defaults that subclasses override: empty
        /// data, no span handler, a ConvertType that only matches its own axis, and no refresh
        /// triggers. Track subclasses reuse FillPointPairList, MovingDistanceAtTime and
        /// TimesForSelection; zone subclasses reuse the static GetDataByZones and
        /// AddZoneCalculateSpanHandler by passing themselves as the IZoneCategoryDataProvider.
        /// </summary>
        public class ActivityDetailsChartDataProviderBase : IActivityDetailsChartDataProvider
        {
            /// <summary>
            /// Field initializers run before this body, so these arguments replace the Bar and Zone
            /// defaults declared on the fields; a provider built with the Time axis reports Time
            /// from XAxisType even though the field starts as Zone.
            /// </summary>
            public ActivityDetailsChartDataProviderBase(Guid id, ChartDataSeriesType chartType, ActivityCharts.DetailChartXAxisType xAxisType,
                ActivityCharts.ZoneBandTypes zoneBandType)
            {
                this.id = id;
                this.chartType = chartType;
                this.xAxisType = xAxisType;
                this.zoneBandType = zoneBandType;
            }

            #region IChartDataProvider Members

            /// <summary>
            /// The Guid is exposed as its string form; the ByTime and ByDistance subclasses each
            /// pass a fixed static Guid, so every instance of one of them reports the same Id.
            /// </summary>
            public string Id
            {
                get
                {
                    return id.ToString();
                }
            }

            /// <summary>
            /// Name is empty at this level; FullName and ChartAxisLabel both return it, while the
            /// visible names come from GetBaseName, GetName and GetChartAxisLabel, which subclasses
            /// build from resource text and the activity's units.
            /// </summary>
            public string Name
            {
                get
                {
                    return "";
                }
            }

            public string MenuGroup
            {
                get
                {
                    return "";
                }
            }

            public string FullName
            {
                get
                {
                    return this.Name;
                }
            }

            public Guid CustomFieldId
            {
                get
                {
                    return Guid.Empty;
                }
            }

            public string CustomFieldName
            {
                get
                {
                    return "";
                }
            }

            public string ChartAxisLabel
            {
                get
                {
                    return Name;
                }
            }

            /// <summary>
            /// Subclasses return true here for smoothed speed, vertical oscillation, ground contact
            /// time and both hemoglobin measures; the flag is only reported, and nothing in these
            /// classes acts on it.
            /// </summary>
            public virtual bool ExcludeOutliers
            {
                get
                {
                    return false;
                }
            }

            #endregion

            #region IActivityDetailsChartDataProvider Members

            public ActivityCharts.DetailChartXAxisType XAxisType
            {
                get
                {
                    return xAxisType;
                }
            }

            public ActivityCharts.ZoneBandTypes ZoneBandType
            {
                get
                {
                    return zoneBandType;
                }
            }

            /// <summary>
            /// Subclasses override this to choose resource text, in some cases depending on the
            /// activity's category; the base falls back to the empty Name.
            /// </summary>
            public virtual string GetBaseName(IActivity activity)
            {
                return Name;
            }

            public virtual string GetUnitsLabel(IActivity activity)
            {
                return "";
            }

            /// <summary>
            /// Joins the base name and the axis label with " / "; for instance a provider whose
            /// base name is "Cadence" on a distance axis yields "Cadence / " followed by the
            /// distance label from XAxisLabel.
            /// </summary>
            public string GetName(IActivity activity)
            {
                return GetBaseName(activity) + " / " + XAxisLabel;
            }

            /// <summary>
            /// Parentheses are added only when GetUnitsLabel returns something, so "Power" with
            /// units "W" becomes "Power (W)", while a provider with empty units shows the bare base
            /// name without an empty "()".
            /// </summary>
            public virtual string GetChartAxisLabel(IActivity activity)
            {
                string units = GetUnitsLabel(activity);
                if (units.Length > 0)
                {
                    units = " (" + units + ")";
                }
                return GetBaseName(activity) + units;
            }

            /// <summary>
            /// Base axis setup: a linear scale whose title is the ChartAxisLabel property.
            /// Overrides call this first and then add decimals, time formatting or a custom label
            /// formatter on top.
            /// </summary>
            public virtual void ConfigureValueAxis(IActivity activity, Axis axis)
            {
                axis.Type = AxisType.Linear;
                axis.Title.Text = ChartAxisLabel;
            }

            /// <summary>
            /// Reference instant for the time axis. Both FillPointPairList and TimesForSelection
            /// count pause-free seconds from it, so the plotted x values and the selection mapping
            /// share one origin.
            /// </summary>
            public virtual DateTime GetChartDataStartTime(IActivity activity)
            {
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                //Use the ActualTrackStart instead of activity.StartTime
                DateTime startTime = info.ActualTrackStart;
                // The cache reports DateTime.MinValue when it has no actual track start; falling
                // back to the activity's StartTime keeps the seconds from being counted from year
                // one.
                if (startTime == DateTime.MinValue) startTime = activity.StartTime;
                return startTime;
            }

            /// <summary>
            /// Base mapping between axes: asking for the provider's own axis returns this, any
            /// other axis returns null. Subclass overrides name a standard provider for the axes
            /// they support and fall back here, so an axis they do not list yields null unless it
            /// is their own.
            /// </summary>
            public virtual IActivityDetailsChartDataProvider ConvertType(ActivityCharts.DetailChartXAxisType xAxisType)
            {
                if (xAxisType == XAxisType) return this;
                return null;
            }

            /// <summary>
            /// No property change triggers a refresh by default; overrides return true only for the
            /// exact activity property names their plotted data depends on.
            /// </summary>
            public virtual bool NeedsRefresh(string propertyName)
            {
                return false;
            }

            /// <summary>
            /// Returns an empty array rather than null, so a provider without detail-track data
            /// produces no series while callers can still iterate the result.
            /// </summary>
            public virtual IList<ChartDataSeriesInfo<float>> GetDataByDetailTrack(IActivity activity)
            {
                return new ChartDataSeriesInfo<float>[] { };
            }

            /// <summary>
            /// Same empty default for zone charts; the zone providers override it to call the
            /// static GetDataByZones with themselves as the data source.
            /// </summary>
            public virtual IList<ChartDataSeriesInfo<ZoneInfo>> GetDataByZones(IActivity activity, ZoneCategoryInfo zoneCategory)
            {
                return new ChartDataSeriesInfo<ZoneInfo>[] { };
            }

            /// <summary>
            /// Plain stored flag with no logic in these classes; its value is only kept and
            /// returned.
            /// </summary>
            public bool ForceZeroYValue
            {
                get { return forceZeroYValue; }
                set { forceZeroYValue = value; }
            }

            #endregion

            #region Public Methods

            /// <summary>
            /// Default span hook subscribes nothing, so a selection on this provider's curve gets
            /// no summary label unless a subclass attaches a CalculateSpanLabel handler.
            /// </summary>
            public virtual void AddCalculateSpanHandler(IActivity activity, CurveItem curveItem)
            {
                // Nothing
            }

            public virtual void AddZoneCalculateSpanHandler(IActivity activity, CurveItem curveItem, ZoneCategoryInfo zoneCategory)
            {
                // Nothing
            }

            #endregion

            #region Public Properties

            /// <summary>
            /// Series type can be changed after construction; GetDataByDetailTrack and the zone
            /// helper read it at the moment they build each series.
            /// </summary>
            public ChartDataSeriesType DataType
            {
                get
                {
                    return chartType;
                }
                set
                {
                    chartType = value;
                }
            }

            /// <summary>
            /// Starts from the field default and is overwritten by most subclass constructors;
            /// series built later pick up whatever value is current.
            /// </summary>
            public Color DataColor
            {
                get
                {
                    return dataColor;
                }
                set
                {
                    dataColor = value;
                }
            }

            #endregion

            #region Protected Properties

            /// <summary>
            /// Time and Distance have their own labels; every other axis value, Zone included,
            /// falls through to the zone label.
            /// </summary>
            protected string XAxisLabel
            {
                get
                {
                    switch (xAxisType)
                    {
                        case ActivityCharts.DetailChartXAxisType.Time:
                            return CommonResources.Text.LabelTime;
                        case ActivityCharts.DetailChartXAxisType.Distance:
                            return CommonResources.Text.LabelDistance;
                        default:
                            return CommonResources.Text.LabelZone;
                    }
                }
            }

            /// <summary>
            /// Null whenever Application.Instance is null, so every caller has to accept a missing
            /// category filter.
            /// </summary>
            protected IActivityCategory CategoryFilter
            {
                get
                {
                    if (Application.Instance == null) return null;
                    return Application.Instance.DisplayOptions.SelectedCategoryFilter;
                }
            }

            #endregion

            #region Protected Methods

            /// <summary>
            /// The activity's own category wins; the selected category filter is used only when no
            /// activity is given. With a null activity and no application instance the result is
            /// null, and callers then fall back to their own defaults.
            /// </summary>
            protected IActivityCategory ActivityCategory(IActivity activity)
            {
                IActivityCategory category = CategoryFilter;
                if (activity != null)
                    category = activity.Category;
                return category;
            }

            /// <summary>
            /// Plots entry × multiplier, used for values that scale linearly with the raw track
            /// such as speed, elevation or grade.
            /// </summary>
            protected void FillPointPairList(PointPairList points, IActivity activity, INumericTimeDataSeries data,
                ActivityCharts.DetailChartXAxisType xAxisType, double multiplier)
            {
                FillPointPairList(points, activity, data, xAxisType, multiplier, false);
            }

            /// <summary>
            /// Plots multiplier ÷ entry, used for pace, where a faster raw speed must give a
            /// smaller value.
            /// </summary>
            protected void FillPointPairListInverse(PointPairList points, IActivity activity, INumericTimeDataSeries data,
               ActivityCharts.DetailChartXAxisType xAxisType, double multiplier)
            {
                FillPointPairList(points, activity, data, xAxisType, multiplier, true);
            }
            
            /// <summary>
            /// Appends one point per usable entry and never clears points first. On the Time axis x
            /// is the pause-free seconds since GetChartDataStartTime; on the Distance axis x is the
            /// moving distance at the entry's time in the category's distance units. Any other
            /// axis, such as Zone, adds nothing.
            /// </summary>
            private void FillPointPairList(PointPairList points, IActivity activity, INumericTimeDataSeries data,
                ActivityCharts.DetailChartXAxisType xAxisType, double multiplier, bool inverse)
            {
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);

                switch (xAxisType) {
                    case ActivityCharts.DetailChartXAxisType.Time:
                        {
                            IValueRangeSeries<DateTime> nonMovingTimes = info.NonMovingTimes;
                            DateTime startTime = GetChartDataStartTime(activity);

                            // NaN compares unequal to everything, so the first entry always passes
                            // the duplicate test; afterwards an entry whose pause-free seconds
                            // equal the previous one is skipped, keeping a single point per x
                            // value.
                            float priorSeconds = float.NaN;
                            foreach (ITimeValueEntry<float> entry in data)
                            {
                                DateTime entryTime = data.EntryDateTime(entry);
                                // Paused stretches are left out of the count, so a sample taken
                                // after a five-minute stop sits only as far along the axis as the
                                // time spent moving.
                                float seconds = (float) DateTimeRangeSeries.TimeNotPaused(startTime, entryTime, nonMovingTimes).TotalSeconds;
                                // For example a raw 4 m/s with multiplier 3.6 plots 14.4, while in
                                // inverse mode with multiplier 1000 the same entry plots 250.
                                double val = inverse ? multiplier / entry.Value : entry.Value * multiplier;
                                //when the double estimate is infinity
                                if(Double.IsInfinity(val))
                                    val= 0;
                                // Infinity, for example 1000 divided by a zero speed entry, was
                                // turned into 0 just above, so a standstill plots at 0; NaN, such
                                // as zero divided by zero, is dropped without adding a point.
                                if (!double.IsNaN(val) && seconds != priorSeconds)
                                    points.Add(new PointPair(seconds, val));
                                // The prior value advances even when a NaN point was dropped, so a
                                // following entry with the same x is also skipped.
                                priorSeconds = seconds;
                            }
                            break;
                        }
                    case ActivityCharts.DetailChartXAxisType.Distance:
                        {
                            INumericTimeDataSeries distances = info.MovingDistanceMetersTrack;
                            // Distance plotting needs a moving-distance track that exists, has
                            // entries and ends above zero metres; if not, the series is left
                            // empty.
                            if (distances != null && distances.Count > 0 && distances[distances.Count - 1].Value > 0)
                            {
                                float priorDistance = float.NaN;
                                foreach (ITimeValueEntry<float> entry in data)
                                {
                                    DateTime entryTime = data.EntryDateTime(entry);
                                    // Entries older than the first distance sample are skipped
                                    // rather than all being stacked at distance 0.
                                    if (entryTime >= distances.StartTime)
                                    {
                                        float distance = MovingDistanceAtTime(distances, entryTime);
                                        //convert distance to the current system settings
                                        distance = (float)Length.Convert(distance, Length.Units.Meter, activity.Category.DistanceUnits);
                                        double val = inverse ? multiplier / entry.Value : entry.Value * multiplier;
                                        //when the double estimate is infinity
                                        if (Double.IsInfinity(val))
                                            val = 0;
                                        // While the athlete stands still the moving distance does
                                        // not grow, so consecutive entries share one x; only the
                                        // first of each such run is kept.
                                        if (!double.IsNaN(val) && distance != priorDistance)
                                            points.Add(new PointPair(distance, val));
                                        priorDistance = distance;
                                    }
                                }
                            }
                            break;
                        }
                }
            }

            /// <summary>
            /// Moving distance in metres at a wall-clock time, clamped to the track. Example: a
            /// track starting at 10:00 whose last sample is 3600 s later at 9500 m gives 0 for
            /// 09:59, 9500 for 11:05, and an interpolated value for 10:30. A null or empty track
            /// gives 0.
            /// </summary>
            protected float MovingDistanceAtTime(INumericTimeDataSeries movingDistanceTrack, DateTime time)
            {
                if (movingDistanceTrack == null || movingDistanceTrack.Count == 0)
                    return 0.0f;

                if (time < movingDistanceTrack.StartTime)
                    return 0.0f;

                if (time > movingDistanceTrack.StartTime.AddSeconds(movingDistanceTrack[movingDistanceTrack.Count - 1].ElapsedSeconds))
                    return movingDistanceTrack[movingDistanceTrack.Count - 1].Value;

                return movingDistanceTrack.GetInterpolatedValue(time).Value;
            }

            /// <summary>
            /// Converts one selected x range into wall-clock start and end times plus the moving
            /// seconds between them. Outputs start as MinValue and 0; the method returns true only
            /// when both times were set, so on the Zone axis, which has no case here, or with no
            /// usable distance track, it returns false.
            /// </summary>
            protected bool TimesForSelection(IActivity activity, RangeSelection selection,
                out DateTime startTime, out DateTime endTime, out double secondsDuration)
            {
                startTime = DateTime.MinValue;
                endTime = DateTime.MinValue;
                secondsDuration = 0;

                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                IValueRangeSeries<DateTime> nonMovingTimes = info.NonMovingTimes;
                DateTime activityStart = GetChartDataStartTime(activity);
                
                switch (XAxisType)
                {
                    case ActivityCharts.DetailChartXAxisType.Time:
                        {
                            // On the time axis x is pause-free seconds; AddTimeAndPauses takes the
                            // activity's non-moving ranges into account, so the wall-clock times
                            // line up with the x values FillPointPairList produced with
                            // TimeNotPaused.
                            startTime = DateTimeRangeSeries.AddTimeAndPauses(activityStart, TimeSpan.FromSeconds(selection.Min.X), nonMovingTimes);
                            endTime = DateTimeRangeSeries.AddTimeAndPauses(activityStart, TimeSpan.FromSeconds(selection.Max.X), nonMovingTimes);
                            // Because x is already moving seconds, the duration is the plain width
                            // of the selection, e.g. 120 to 420 gives 300 seconds.
                            secondsDuration = selection.Max.X - selection.Min.X;
                            break;
                        }
                    case ActivityCharts.DetailChartXAxisType.Distance:
                        {
                            IDistanceDataTrack distances = info.MovingDistanceMetersTrack;
                            // Same guard as in FillPointPairList. Selection x values are in
                            // category distance units, so they are converted back to metres before
                            // the time lookup; the duration is the moving time between the two
                            // times found.
                            if (distances != null && distances.Count > 0 && distances[distances.Count - 1].Value > 0)
                            {
                                startTime = distances.GetTimeAtDistanceMeters(Length.Convert(selection.Min.X, activity.Category.DistanceUnits, Length.Units.Meter));
                                endTime = distances.GetTimeAtDistanceMeters(Length.Convert(selection.Max.X, activity.Category.DistanceUnits, Length.Units.Meter));
                                secondsDuration = DateTimeRangeSeries.TimeNotPaused(startTime, endTime, nonMovingTimes).TotalSeconds;
                            }
                            break;
                        }
                }
                return startTime != DateTime.MinValue && endTime != DateTime.MinValue;
            }

            /// <summary>
            /// Collects the zones a zone-chart selection covers, without repeats across several
            /// selections. Example: a selection from 1.5 to 3.2 gives (int)1.5 − 1 = 0 as the first
            /// index and keeps going while the index is below 3.2, so indices 0 through 3 are
            /// tried; indices outside the zone list are ignored.
            /// </summary>
            protected static IList<ZoneInfo> ZonesForSelection(RangeSelectionList selectionList, ZoneCategoryInfo zoneCategory)
            {
                IList<ZoneInfo> zones = new List<ZoneInfo>();
                foreach (RangeSelection selection in selectionList)
                {
                    for (int zoneIndex = (int)selection.Min.X - 1; zoneIndex < selection.Max.X; zoneIndex++)
                    {
                        if (zoneIndex >= 0 && zoneIndex < zoneCategory.Zones.Count
                            && !zones.Contains(zoneCategory.Zones[zoneIndex]))
                        {
                            zones.Add(zoneCategory.Zones[zoneIndex]);
                        }
                    }
                }
                return zones;
            }

            #endregion

            #region Protected Methods

            /// <summary>
            /// Builds one series holding a value per zone from the provider's GetZoneValue; zones
            /// whose value is NaN are left out of the dictionary, so they get no bar. The series
            /// type and colour are taken from the provider.
            /// </summary>
            protected static IList<ChartDataSeriesInfo<ZoneInfo>> GetDataByZones(IZoneCategoryDataProvider dataProvider, IActivity activity, ZoneCategoryInfo zoneCategory)
            {
                IDictionary<ZoneInfo, float> data = new Dictionary<ZoneInfo, float>();
                for (int zoneIndex = 0; zoneIndex < zoneCategory.Zones.Count - 1; zoneIndex++)
                {
                    ZoneInfo zone = zoneCategory.Zones[zoneIndex];
                    float val = dataProvider.GetZoneValue(activity, zoneCategory, zone);
                    if (!float.IsNaN(val))
                        data.Add(zone, val);
                }

                return new ChartDataSeriesInfo<ZoneInfo>[] { new ChartDataSeriesInfo<ZoneInfo>(dataProvider.DataType,
                    dataProvider.DataColor, data) };
            }

            /// <summary>
            /// Attaches a span label to a zone curve: the selected zones' values are averaged, each
            /// weighted by the zone's total seconds or, when the provider asks for it, by the
            /// zone's total metres. Example with distance weights: 300 s/km over 2000 m and 240
            /// s/km over 1000 m give (600000 + 240000) / 3000 = 280.
            /// </summary>
            protected static void AddZoneCalculateSpanHandler(IZoneCategoryDataProvider dataProvider, IActivity activity, CurveItem curveItem,
                ZoneCategoryInfo zoneCategory)
            {
                curveItem.Selection().CalculateSpanLabel += delegate(GraphPane pane, CurveItem curve){
                    double totalWeight = 0, average = 0;
                    bool overMeters = dataProvider.AverageOverZoneDistance(activity, zoneCategory);
                    foreach (ZoneInfo zone in ZonesForSelection(curve.Selection().RangeSelection, zoneCategory))
                    {
                        double zoneWeight = zone.TotalTime.TotalSeconds;
                        // Pace has to be averaged per distance, not per time, to come out as
                        // overall time over overall distance.
                        if (overMeters) zoneWeight = zone.TotalDistanceMeters;
                        float zoneVal = dataProvider.GetZoneValue(activity, zoneCategory, zone);
                        // NaN zones add neither value nor weight, so a zone without data does not
                        // pull the average toward zero.
                        if (!float.IsNaN(zoneVal))
                        {
                            average += zoneVal * zoneWeight;
                            totalWeight += zoneWeight;
                        }
                    }
                    // With no weight at all the average stays 0, so the label shows zero rather
                    // than a division result.
                    if (totalWeight != 0)
                        average /= totalWeight;
                    
                    return curve.ValueAxis(pane).Scale.MakeLabel(pane, 0, average, 1);
                };
            }

            #endregion

            #region Private Members

            private Guid id;
            private ActivityCharts.ZoneBandTypes zoneBandType;
            private bool forceZeroYValue;
            private ChartDataSeriesType chartType = ChartDataSeriesType.Bar;
            /// <summary>
            /// Field defaults hold only until the constructor runs; every constructor in this class
            /// assigns chartType and xAxisType from its arguments.
            /// </summary>
            private ActivityCharts.DetailChartXAxisType xAxisType = ActivityCharts.DetailChartXAxisType.Zone;
            /// <summary>
            /// Colour used until a subclass constructor or a caller sets DataColor.
            /// </summary>
            private Color dataColor = Color.FromArgb(46, 52, 54);

            #endregion
        }

        #region Activity Detail Chart Data Providers
        /// <summary>
        /// Shared base for speed-type providers: name, units and axis formatting switch between
        /// speed and pace according to the category's speed units, and subclasses only provide the
        /// two label texts.
        /// </summary>
        public abstract class SpeedBase : ActivityDetailsChartDataProviderBase
        {
            public SpeedBase(Guid id, ChartDataSeriesType chartType, ActivityCharts.DetailChartXAxisType xAxisType,
                ActivityCharts.ZoneBandTypes zoneBandType)
                : base(id, chartType, xAxisType, zoneBandType)
            {
            }

            /// <summary>
            /// Pace units select PaceLabel; every other unit setting selects SpeedLabel.
            /// </summary>
            public override string GetBaseName(IActivity activity)
            {
                Speed.Units speedUnits = ActivitySpeedUnits(activity);
                if (speedUnits == Speed.Units.Pace)
                    return PaceLabel;
                return SpeedLabel;
            }

            /// <summary>
            /// Units combine the unit kind with the category's speed or pace distance, so the label
            /// follows whichever distance SpeedLength picks.
            /// </summary>
            public override string GetUnitsLabel(IActivity activity)
            {
                Speed.Units speedUnits = ActivitySpeedUnits(activity);
                Length speedLength = SpeedLength(speedUnits, activity);
                return Speed.Label(speedUnits, speedLength);
            }

            /// <summary>
            /// Speed values get at least one decimal; pace values are formatted as times on the
            /// axis. The final call is applied for either unit kind.
            /// </summary>
            public override void ConfigureValueAxis(IActivity activity, Axis axis)
            {
                base.ConfigureValueAxis(activity, axis);
                switch (ActivitySpeedUnits(activity))
                {
                    case Speed.Units.Speed:
                        axis.SetMinimumDecimals(1);
                        break;
                    case Speed.Units.Pace:
                        axis.SetTimeAxis();
                        break;
                }
                axis.SetCheckZeroLever(false);
            }
        
            /// <summary>
            /// Uses the category from ActivityCategory and defaults to Speed when neither the
            /// activity nor the filter supplies one.
            /// </summary>
            protected Speed.Units ActivitySpeedUnits(IActivity activity)
            {
                Speed.Units speedUnits = Speed.Units.Speed;
                IActivityCategory activityCategory = ActivityCategory(activity);
                if (activityCategory != null)
                {
                    speedUnits = activityCategory.SpeedUnits;
                }
                return speedUnits;
            }

            /// <summary>
            /// Precedence for the distance unit: the activity's category, then the selected filter,
            /// then the application default. Pace uses the category's pace distance, anything else
            /// its speed distance.
            /// </summary>
            protected Length SpeedLength(Speed.Units speedUnits, IActivity activity)
            {
                if (activity != null)
                {
                    return speedUnits != Speed.Units.Pace ? activity.Category.SpeedDistance : activity.Category.PaceDistance;
                }
                IActivityCategory activityCategory = CategoryFilter;
                if (activityCategory != null)
                {
                    return speedUnits != Speed.Units.Pace ? activityCategory.SpeedDistance : activityCategory.PaceDistance;
                }
                return DravoVanSoftware.SportTracks.Data.ActivityCategory.DefaultSpeedLength;
            }

            /// <summary>
            /// Difference between two speeds expressed in the display unit. For speed with a
            /// one-kilometre distance, 5 m/s against an average of 4 m/s gives (5 − 4) × 3600 ×
            /// 0.001 = 3.6. For pace it returns seconds per unit: 4 m/s is 1000 / 4 / 60 ≈ 4.167
            /// min/km and 5 m/s is ≈ 3.333, so the result is about −0.833 min, i.e. −50 seconds.
            /// </summary>
            protected float MetersPerSecondDifference(IActivity activity, Length speedLength, double priorMetersPerSecond, double metersPerSecond)
            {
                if (activity.Category.SpeedUnits == Speed.Units.Speed)
                {
                    return (float)((metersPerSecond - priorMetersPerSecond) * 60 * 60 * Length.Convert(1 / speedLength.Value, Length.Units.Meter, speedLength.ValueUnits));
                }
                else
                {
                    double minPerUnit = 0;
                    // A zero speed has no finite pace, so a zero term is skipped instead of
                    // dividing by zero; with a zone speed of 0 only the negated average pace
                    // remains.
                    if (priorMetersPerSecond != 0)
                        minPerUnit -= 1 / speedLength.Value / (Length.Convert(priorMetersPerSecond, Length.Units.Meter, speedLength.ValueUnits) * 60);
                    if (metersPerSecond != 0)
                        minPerUnit += 1 / speedLength.Value / (Length.Convert(metersPerSecond, Length.Units.Meter, speedLength.ValueUnits) * 60);
                    // Converts the minute difference to seconds so the value suits a
                    // time-formatted pace axis, e.g. −0.8333 minutes becomes −50.
                    double seconds = TimeSpan.FromMinutes(minPerUnit).TotalSeconds;
                    return (float)seconds;
                }
            }

            protected abstract string SpeedLabel { get; }
            protected abstract string PaceLabel { get; }
        }

        /// <summary>
        /// Smoothed speed or pace along the detail track, drawn as a filled series and tied to the
        /// speed zone band; the ByDistance and ByTime subclasses fix the axis.
        /// </summary>
        public class SmoothedSpeed : SpeedBase
        {
            public SmoothedSpeed(Guid id, ActivityCharts.DetailChartXAxisType xAxisType)
                : base(id, ChartDataSeriesType.Fill, xAxisType, ActivityCharts.ZoneBandTypes.Speed)
            {
                DataColor = Color.FromArgb(32, 74, 135);
            }

            public override bool ExcludeOutliers
            {
                get
                {
                    return true;
                }
            }

            /// <summary>
            /// Maps each axis to a standard provider found by name in the plugin; only an axis not
            /// listed here reaches the base.
            /// </summary>
            public override IActivityDetailsChartDataProvider ConvertType(ActivityCharts.DetailChartXAxisType xAxisType)
            {
                switch (xAxisType)
                {
                    case ActivityCharts.DetailChartXAxisType.Distance:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("SpeedDistance");
                    case ActivityCharts.DetailChartXAxisType.Time:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("SpeedTime");
                    case ActivityCharts.DetailChartXAxisType.Zone:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ZoneSpeed");
                }
                return base.ConvertType(xAxisType);
            }

            /// <summary>
            /// True only for the two named activity properties; a change to any other property
            /// leaves this chart as it is.
            /// </summary>
            public override bool NeedsRefresh(string propertyName)
            {
                return propertyName == "DistanceMetersTrack" || propertyName == "GPSRoute";
            }

            /// <summary>
            /// Reads the cached smoothed speed track, which the multipliers below treat as metres
            /// per second, and converts it with a multiplier: forward for speed, inverse for pace.
            /// An empty or missing track gives one empty series.
            /// </summary>
            public override IList<ChartDataSeriesInfo<float>> GetDataByDetailTrack(IActivity activity)
            {
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                Length speedLength = SpeedLength(activity != null ? activity.Category.SpeedUnits : Speed.Units.Speed, activity);
                INumericTimeDataSeries data = info.SmoothedSpeedTrack;
                ChartDataSeriesInfo<float> series = new ChartDataSeriesInfo<float>(DataType, DataColor);
                if (data != null && data.Count > 0) {
                    if (activity.Category.SpeedUnits == Speed.Units.Speed)
                    {
                        // Metres per second to the category's speed unit: with a speed distance of
                        // one kilometre the conversion gives 0.001, so the multiplier is 3600 ×
                        // 0.001 = 3.6 and 5 m/s plots as 18.
                        FillPointPairList(series.ValuePoints, activity, data, XAxisType, 60 * 60 * Length.Convert(1 / activity.Category.SpeedDistance.Value, Length.Units.Meter, activity.Category.SpeedDistance.ValueUnits));
                    }
                    else
                    {
                        // Pace multiplier is the speed distance in metres: for one kilometre it is
                        // 1 / 0.001 = 1000, and the inverse fill gives 1000 / 5 = 200 seconds per
                        // kilometre for 5 m/s.
                        FillPointPairListInverse(series.ValuePoints, activity, data, XAxisType, 1.0 / Length.Convert(1 / activity.Category.PaceDistance.Value, Length.Units.Meter, activity.Category.PaceDistance.ValueUnits));
                    }
                }

                return new ChartDataSeriesInfo<float>[] { series };
            }

            /// <summary>
            /// Span label for speed: the moving metres and moving seconds of all selections are
            /// summed and divided once, so a long slow stretch counts in proportion to its time
            /// rather than as an equal share. Example: 3000 m over 600 s gives 5 m/s, shown as 18
            /// with a one-kilometre speed distance.
            /// </summary>
            public override void AddCalculateSpanHandler(IActivity activity, CurveItem curveItem)
            {
                curveItem.Selection().CalculateSpanLabel += delegate(GraphPane pane, CurveItem curve)
                {
                    ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                    INumericTimeDataSeries distances = info.MovingDistanceMetersTrack;
                    double totalMeters = 0, totalSeconds = 0;
                    foreach (RangeSelection selection in curve.Selection().RangeSelection)
                    {
                        DateTime startTime, endTime;
                        double secondsDuration;
                        if (TimesForSelection(activity, selection, out startTime, out endTime, out secondsDuration))
                        {
                            // Distances are interpolated at the wall-clock times from
                            // TimesForSelection; a selection for which either lookup returns null
                            // adds nothing to the totals.
                            ITimeValueEntry<float> distanceStart = distances.GetInterpolatedValue(startTime),
                                distanceEnd = distances.GetInterpolatedValue(endTime);
                            if (distanceStart != null && distanceEnd != null)
                            {
                                totalMeters += distanceEnd.Value - distanceStart.Value;
                                totalSeconds += secondsDuration;
                            }
                        }
                    }
                    float val = float.NaN;
                    if (totalSeconds > 0)
                    {
                        Length speedLength = SpeedLength(activity != null ? activity.Category.SpeedUnits : Speed.Units.Speed, activity);
                        double metersPerSecond = totalMeters / totalSeconds;
                        // Anything under 0.1 m/s counts as standing still: speed then shows 0 and
                        // pace stays NaN, which produces an empty label.
                        if (metersPerSecond < .1)
                            metersPerSecond = 0;
                        if (ActivitySpeedUnits(activity) == Speed.Units.Speed)
                        {
                            val = (float)(metersPerSecond * 60 * 60 * Length.Convert(1 / speedLength.Value, Length.Units.Meter, speedLength.ValueUnits));
                        }
                        else
                        {
                            if (metersPerSecond > 0)
                                val = (float)(1 / Length.Convert(1 / speedLength.Value, Length.Units.Meter, speedLength.ValueUnits) / metersPerSecond);
                        }
                    }
                    // An empty string is returned when no selection produced moving seconds or the
                    // pace could not be computed.
                    if (float.IsNaN(val))
                        return "";
                    return curve.ValueAxis(pane).Scale.MakeLabel(pane, 0, val, 1);
                };
            }

            protected override string SpeedLabel
            {
                get { return CommonResources.Text.LabelSpeed; }
            }

            protected override string PaceLabel
            {
                get { return CommonResources.Text.LabelPace; }
            }
        }

        /// <summary>
        /// Distance-axis variant; its static Guid gives every instance the same Id.
        /// </summary>
        public class SmoothedSpeedByDistance : SmoothedSpeed
        {
            private static Guid id = new Guid("a0aeb84e-6ab5-4677-8ada-74dc0eba8616");

            public SmoothedSpeedByDistance() : base(id, ActivityCharts.DetailChartXAxisType.Distance) { }
        }
        /// <summary>
        /// Time-axis variant with its own fixed Guid.
        /// </summary>
        public class SmoothedSpeedByTime : SmoothedSpeed
        {
            private static Guid id = new Guid("d4f13cf9-2538-4781-a84d-900184c2816c");

            public SmoothedSpeedByTime() : base(id, ActivityCharts.DetailChartXAxisType.Time) { }
        }

        /// <summary>
        /// Base for providers that plot one numeric track from the activity info. A subclass
        /// supplies the track and optionally a multiplier and a cutoff; this class plots it through
        /// FillPointPairList and summarises selections as a time-weighted average.
        /// </summary>
        public abstract class NumericDataTrackBase : ActivityDetailsChartDataProviderBase, IActivityDetailsChartDataProvider
        {
            public NumericDataTrackBase(Guid id, ActivityCharts.DetailChartXAxisType xAxisType, Color color,
                ActivityCharts.ZoneBandTypes zoneBandType)
                : base(id, ChartDataSeriesType.Fill, xAxisType, zoneBandType)
            {
                DataColor = color;
            }

            /// <summary>
            /// A null or empty track gives one empty series; otherwise the track is plotted on the
            /// provider's axis with GetMultiplier applied to every value.
            /// </summary>
            public override IList<ChartDataSeriesInfo<float>> GetDataByDetailTrack(IActivity activity)
            {
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                INumericTimeDataSeries dataTrack = GetDataTrack(info);
                ChartDataSeriesInfo<float> series = new ChartDataSeriesInfo<float>(DataType, DataColor);
                if (dataTrack != null && dataTrack.Count > 0) {
                    FillPointPairList(series.ValuePoints, activity, dataTrack, XAxisType, GetMultiplier(activity));
                }

                return new ChartDataSeriesInfo<float>[] { series };
            }

            /// <summary>
            /// May return null, which the callers treat as having no data.
            /// </summary>
            protected abstract INumericTimeDataSeries GetDataTrack(ActivityInfo info);

            /// <summary>
            /// Raw track values are plotted unchanged unless a subclass scales them.
            /// </summary>
            protected virtual double GetMultiplier(IActivity activity)
            {
                return 1;
            }

            /// <summary>
            /// Span label: for each selection MinMaxAvgRange gives an average over its wall-clock
            /// range, and the averages are weighted by each selection's moving seconds. Example:
            /// 150 over 60 s and 170 over 120 s give (9000 + 20400) / 180 ≈ 163.3.
            /// </summary>
            public override void AddCalculateSpanHandler(IActivity activity, CurveItem curveItem)
            {
                curveItem.Selection().CalculateSpanLabel += delegate(GraphPane pane, CurveItem curve)
                {
                    ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                    IValueRangeSeries<DateTime> nonMovingTimes = info.NonMovingTimes;
                    float overallAvg, overallMin, overallMax, withinAvg, withinMax;
                    INumericTimeDataSeries dataTrack = GetDataTrack(info);
                    // The cutoff goes straight to MinMaxAvgRange; the base value is NaN and only
                    // cadence and power supply one from preferences.
                    float cutoff = GetCutoff(activity);

                    double totalVal = 0, totalSeconds = 0;
                    foreach (RangeSelection selection in curve.Selection().RangeSelection)
                    {
                        DateTime startTime, endTime;
                        double secondsDuration;
                        if (TimesForSelection(activity, selection, out startTime, out endTime, out secondsDuration))
                        {
                            Common.Data.Algorithm.NumericTimeDataSeries.MinMaxAvgRange(dataTrack, startTime, endTime, nonMovingTimes, cutoff,
                                out overallMin, out overallMax, out overallAvg, out withinMax, out withinAvg);
                            // Selections without a usable average are left out of both totals, so
                            // they neither add value nor dilute the result.
                            if (!float.IsNaN(withinAvg))
                            {
                                totalVal += withinAvg * secondsDuration;
                                totalSeconds += secondsDuration;
                            }
                        }
                    }
                    float val = float.NaN;
                    if (totalSeconds > 0)
                    {
                        val = (float)(totalVal / totalSeconds);
                    }
                    if (float.IsNaN(val))
                        return "";
                    // The averages are in raw track units, so the multiplier is applied once at
                    // the end, matching the scale of the plotted curve.
                    return SpanLabel(pane, curve.ValueAxis(pane), 0, val * GetMultiplier(activity), 1);
                };
            }

            /// <summary>
            /// Formatting hook for the span value; no class in this listing overrides it, so the
            /// axis scale's own label format is used.
            /// </summary>
            protected virtual string SpanLabel(GraphPane pane, Axis axis, int index, double dVal, int precision)
            {
                return axis.Scale.MakeLabel(pane, 0, dVal, precision);
            }

            /// <summary>
            /// NaN is the default cutoff; the cadence and power providers override it.
            /// </summary>
            protected virtual float GetCutoff(IActivity activity)
            {
                return float.NaN;
            }
        }

        /// <summary>
        /// Smoothed elevation in the category's elevation units, with no zone band; its span label
        /// shows the change across the selection instead of an average.
        /// </summary>
        public class SmoothedElevation : NumericDataTrackBase
        {
            public SmoothedElevation(Guid id, ActivityCharts.DetailChartXAxisType xAxisType)
                : base(id, xAxisType, Color.FromArgb(143, 89, 2), ActivityCharts.ZoneBandTypes.None)
            {
            }

            public override string GetBaseName(IActivity activity)
            {
                return CommonResources.Text.LabelElevation;
            }

            public override string GetUnitsLabel(IActivity activity)
            {
                return Length.LabelPlural(activity.Category.ElevationUnits);
            }

            public override void ConfigureValueAxis(IActivity activity, Axis axis)
            {
                base.ConfigureValueAxis(activity, axis);
                // The number of decimals follows the elevation unit's default precision, so the
                // axis labels match the unit shown in the title.
                axis.SetMinimumDecimals(Length.DefaultDecimalPrecision(activity.Category.ElevationUnits));
            }

            public override IActivityDetailsChartDataProvider ConvertType(ActivityCharts.DetailChartXAxisType xAxisType)
            {
                switch (xAxisType)
                {
                    case ActivityCharts.DetailChartXAxisType.Distance:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ElevationDistance");
                    case ActivityCharts.DetailChartXAxisType.Time:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ElevationTime");
                    case ActivityCharts.DetailChartXAxisType.Zone:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ZoneElevationChange");
                }
                return base.ConvertType(xAxisType);
            }

            public override bool NeedsRefresh(string propertyName)
            {
                // Elevation depends on the elevation track and also on the distance track and GPS
                // route, so any of the three triggers a refresh.
                return propertyName == "ElevationMetersTrack" || propertyName == "DistanceMetersTrack" || propertyName == "GPSRoute";
            }

            protected override INumericTimeDataSeries GetDataTrack(ActivityInfo info)
            {
                return info.SmoothedElevationTrack;
            }

            protected override double GetMultiplier(IActivity activity)
            {
                // Metres-to-elevation-unit factor, obtained by converting one metre; with metres
                // as the unit it is 1.
                return Length.Convert(1, Length.Units.Meter, activity.Category.ElevationUnits);
            }

            /// <summary>
            /// Replaces the averaging handler: the label is the value change that
            /// RangeSelection.Change reports for the selection, with "+" added only for positive
            /// changes; zero and falls get no prefix.
            /// </summary>
            public override void AddCalculateSpanHandler(IActivity activity, CurveItem curveItem)
            {
                curveItem.Selection().CalculateSpanLabel += delegate(GraphPane pane, CurveItem curve)
                {
                    double val = curve.Selection().RangeSelection.Change(pane);
                    return (val > 0 ? "+" : "") + curve.ValueAxis(pane).Scale.MakeLabel(pane, 0, val, 1);
                };
            }
        }

        public class SmoothedElevationByDistance : SmoothedElevation
        {
            private static Guid id = new Guid("bdb7a00c-cac7-4b4d-8d74-453c5219a3ab");

            public SmoothedElevationByDistance() : base(id, ActivityCharts.DetailChartXAxisType.Distance) { }
        }
        public class SmoothedElevationByTime : SmoothedElevation
        {
            private static Guid id = new Guid("92ad5fe2-379a-4175-bdd0-e1a01ac36334");

            public SmoothedElevationByTime() : base(id, ActivityCharts.DetailChartXAxisType.Time) { }
        }

        /// <summary>
        /// Smoothed grade plotted as a percentage and tied to the grade zone band. Its ConvertType
        /// lists no zone provider, so asking for the zone axis gets null from the base.
        /// </summary>
        public class SmoothedGrade : NumericDataTrackBase
        {
            public SmoothedGrade(Guid id, ActivityCharts.DetailChartXAxisType xAxisType)
                : base(id, xAxisType, Color.FromArgb(193, 125, 17), ActivityCharts.ZoneBandTypes.Grade)
            {
            }

            public override string GetBaseName(IActivity activity)
            {
                return CommonResources.Text.LabelGrade;
            }

            public override string GetChartAxisLabel(IActivity activity)
            {
                // The axis label appends " %" directly instead of the parenthesised units form
                // used by the base.
                return GetBaseName(activity) + " %";
            }

            public override void ConfigureValueAxis(IActivity activity, Axis axis)
            {
                base.ConfigureValueAxis(activity, axis);
                axis.SetMinimumDecimals(1);
            }

            public override IActivityDetailsChartDataProvider ConvertType(ActivityCharts.DetailChartXAxisType xAxisType)
            {
                switch (xAxisType)
                {
                    case ActivityCharts.DetailChartXAxisType.Distance:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("GradeDistance");
                    case ActivityCharts.DetailChartXAxisType.Time:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("GradeTime");
                }
                return base.ConvertType(xAxisType);
            }

            public override bool NeedsRefresh(string propertyName)
            {
                return propertyName == "ElevationMetersTrack" || propertyName == "DistanceMetersTrack" || propertyName == "GPSRoute";
            }

            protected override INumericTimeDataSeries GetDataTrack(ActivityInfo info)
            {
                return info.SmoothedGradeTrack;
            }

            protected override double GetMultiplier(IActivity activity)
            {
                // The factor of 100 turns the track's values into percent, e.g. a stored 0.05
                // plots and averages as 5.
                return 100;
            }
        }

        public class SmoothedGradeByDistance : SmoothedGrade
        {
            private static Guid id = new Guid("3cac197d-fd78-48af-988a-33682ca81e24");

            public SmoothedGradeByDistance() : base(id, ActivityCharts.DetailChartXAxisType.Distance) { }
        }
        public class SmoothedGradeByTime : SmoothedGrade
        {
            private static Guid id = new Guid("e3172185-6be6-46ca-a1a6-b6e26ea016a3");

            public SmoothedGradeByTime() : base(id, ActivityCharts.DetailChartXAxisType.Time) { }
        }

        /// <summary>
        /// Smoothed heart rate in beats per minute with the heart rate zone band; the zone axis
        /// maps to the average-heart-rate zone provider.
        /// </summary>
        public class SmoothedHeartRate : NumericDataTrackBase
        {
            public SmoothedHeartRate(Guid id, ActivityCharts.DetailChartXAxisType xAxisType)
                : base(id, xAxisType, Color.FromArgb(204, 0, 0), ActivityCharts.ZoneBandTypes.HeartRate)
            {
            }

            public override string GetBaseName(IActivity activity)
            {
                return CommonResources.Text.LabelHeartRate;
            }

            public override string GetUnitsLabel(IActivity activity)
            {
                return CommonResources.Text.LabelBPM;
            }

            public override IActivityDetailsChartDataProvider ConvertType(ActivityCharts.DetailChartXAxisType xAxisType)
            {
                switch (xAxisType)
                {
                    case ActivityCharts.DetailChartXAxisType.Distance:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("HeartRateDistance");
                    case ActivityCharts.DetailChartXAxisType.Time:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("HeartRateTime");
                    case ActivityCharts.DetailChartXAxisType.Zone:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ZoneAverageHeartRate");
                }
                return base.ConvertType(xAxisType);
            }

            public override bool NeedsRefresh(string propertyName)
            {
                // Refreshes when the distance track or the heart rate track changes.
                return propertyName == "DistanceMetersTrack" || propertyName == "HeartRatePerMinuteTrack";
            }

            protected override INumericTimeDataSeries GetDataTrack(ActivityInfo info)
            {
                return info.SmoothedHeartRateTrack;
            }
        }

        public class SmoothedHeartRateByDistance : SmoothedHeartRate
        {
            private static Guid id = new Guid("f6f2f451-530d-432c-be0d-9d6cbc930a43");

            public SmoothedHeartRateByDistance() : base(id, ActivityCharts.DetailChartXAxisType.Distance) { }
        }
        public class SmoothedHeartRateByTime : SmoothedHeartRate
        {
            private static Guid id = new Guid("89af9422-5e6d-48b1-a5db-fbaab84ae6f7");

            public SmoothedHeartRateByTime() : base(id, ActivityCharts.DetailChartXAxisType.Time) { }
        }

        /// <summary>
        /// Base for heart rate shown as a percentage, either of maximum or of reserve depending on
        /// the analysis setting. It reads resting and maximum values from the logbook athlete and
        /// checks them before any percentage is computed.
        /// </summary>
        public abstract class HeartRatePercentBase : ActivityDetailsChartDataProviderBase
        {
            public HeartRatePercentBase(Guid id, ChartDataSeriesType chartType, ActivityCharts.DetailChartXAxisType xAxisType)
                : base(id, chartType, xAxisType, ActivityCharts.ZoneBandTypes.HeartRatePercent)
            {
                DataColor = Color.FromArgb(204, 0, 0);
            }

            public override string GetBaseName(IActivity activity)
            {
                return CommonResources.Text.LabelHeartRate + " (" + HeartRatePercentTypeLabel + ")";
            }

            /// <summary>
            /// The preference is read on every access, so a changed setting applies to the next
            /// chart build; without an application instance the type is OfMax.
            /// </summary>
            protected HeartRate.PercentTypes HeartRatePercentType
            {
                get
                {
                    if (Application.Instance != null)
                        return Application.Instance.SystemPreferences.AnalysisSettings.HeartRatePercentType;
                    return HeartRate.PercentTypes.OfMax;
                }
            }

            /// <summary>
            /// Returns false when the values needed by the current percent type are missing or
            /// unusable: OfMax needs a maximum above 0, OfReserve needs a resting rate above 0 and
            /// a maximum above that. Any other percent type returns true and the outputs may stay
            /// NaN.
            /// </summary>
            protected bool GetRestingMax(out float resting, out float max)
            {
                HeartRate.PercentTypes percentType = HeartRatePercentType;
                IAthlete athlete = LogbookAthlete;
                resting = float.NaN;
                max = float.NaN;
                if (athlete != null)
                {
                    // The athlete entry is looked up with today's date rather than the activity's
                    // date, so an old activity is scaled with the current resting and maximum
                    // values.
                    IAthleteInfoEntry entry = athlete.InfoEntries.LastEntryAsOfDate(DateTime.Today);
                    if (entry != null)
                    {
                        resting = entry.RestingHeartRatePerMinute;
                        max = entry.MaximumHeartRatePerMinute;
                    }
                }

                if (percentType == HeartRate.PercentTypes.OfMax)
                {
                    if (float.IsNaN(max) || max <= 0)
                        return false;
                }
                else if (percentType == HeartRate.PercentTypes.OfReserve)
                {
                    if (float.IsNaN(resting) || resting <= 0 || float.IsNaN(max) || max <= 0 || max <= resting)
                        return false;
                }
                return true;
            }

            /// <summary>
            /// Example of max: 150 bpm with a maximum of 190 gives 100 × 150 / 190 ≈ 78.9. Example
            /// of reserve with resting 50 and maximum 190: 120 bpm gives 100 × 70 / 140 = 50, and
            /// 40 bpm would be negative and is clamped to 0. Any other type returns the heart rate
            /// unchanged.
            /// </summary>
            protected float HeartRatePercentValue(HeartRate.PercentTypes percentType,
                float heartRate, float restingHeartRate, float maxHeartRate)
            {
                if (percentType == HeartRate.PercentTypes.OfMax)
                    return 100 * heartRate / maxHeartRate;
                if (percentType == HeartRate.PercentTypes.OfReserve)
                    return Math.Max(0, 100 * (heartRate - restingHeartRate) / (maxHeartRate - restingHeartRate));
                return heartRate;
            }

            /// <summary>
            /// Any type other than OfReserve is labelled as percent of maximum.
            /// </summary>
            protected string HeartRatePercentTypeLabel
            {
                get
                {
                    if (HeartRatePercentType == HeartRate.PercentTypes.OfReserve)
                        return CommonResources.Text.LabelPercentOfReserve;
                    return CommonResources.Text.LabelPercentOfMax;
                }
            }

            /// <summary>
            /// Null when there is no application instance or no logbook; GetRestingMax then leaves
            /// both values NaN and reports failure for either percent type.
            /// </summary>
            private IAthlete LogbookAthlete
            {
                get
                {
                    if (Application.Instance != null && Application.Instance.Logbook != null)
                        return Application.Instance.Logbook.Athlete;
                    return null;
                }
            }
        }

        /// <summary>
        /// Smoothed heart rate converted to percent per point. The conversion is a formula rather
        /// than a single multiplier, so this class builds its points itself instead of going
        /// through FillPointPairList.
        /// </summary>
        public class SmoothedHeartRatePercent : HeartRatePercentBase, IActivityDetailsChartDataProvider
        {
            public SmoothedHeartRatePercent(Guid id, ActivityCharts.DetailChartXAxisType xAxisType)
                : base(id, ChartDataSeriesType.Fill, xAxisType)
            {
            }

            public override IActivityDetailsChartDataProvider ConvertType(ActivityCharts.DetailChartXAxisType xAxisType)
            {
                switch (xAxisType)
                {
                    case ActivityCharts.DetailChartXAxisType.Distance:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("HeartRatePercentDistance");
                    case ActivityCharts.DetailChartXAxisType.Time:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("HeartRatePercentTime");
                    case ActivityCharts.DetailChartXAxisType.Zone:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ZoneAverageHeartRatePercent");
                }
                return base.ConvertType(xAxisType);
            }

            public override bool NeedsRefresh(string propertyName)
            {
                return propertyName == "DistanceMetersTrack" || propertyName == "HeartRatePerMinuteTrack";
            }

            /// <summary>
            /// If resting or maximum values are unusable, one empty series is returned. Otherwise
            /// each entry is converted with HeartRatePercentValue, and entries whose x equals the
            /// previous entry's are skipped, as in FillPointPairList.
            /// </summary>
            public override IList<ChartDataSeriesInfo<float>> GetDataByDetailTrack(IActivity activity)
            {
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                INumericTimeDataSeries dataTrack = info.SmoothedHeartRateTrack;
                ChartDataSeriesInfo<float> series = new ChartDataSeriesInfo<float>(DataType, DataColor);
                if (dataTrack != null && dataTrack.Count > 0) {

                    HeartRate.PercentTypes percentType = HeartRatePercentType;
                    float restingHeartRate, maxHeartRate;
                    if (GetRestingMax(out restingHeartRate, out maxHeartRate))
                    {
                        switch (XAxisType)
                        {
                            case ActivityCharts.DetailChartXAxisType.Time:
                                {
                                    IValueRangeSeries<DateTime> nonMovingTimes = info.NonMovingTimes;
                                    DateTime startTime = GetChartDataStartTime(activity);

                                    float priorSeconds = float.NaN;
                                    foreach (ITimeValueEntry<float> entry in dataTrack)
                                    {
                                        DateTime entryTime = dataTrack.EntryDateTime(entry);
                                        float seconds = (float)DateTimeRangeSeries.TimeNotPaused(startTime, entryTime, nonMovingTimes).TotalSeconds;
                                        if (seconds != priorSeconds)
                                            series.ValuePoints.Add(new PointPair(seconds, HeartRatePercentValue(percentType, entry.Value, restingHeartRate, maxHeartRate)));
                                        priorSeconds = seconds;
                                    }
                                    break;
                                }
                            case ActivityCharts.DetailChartXAxisType.Distance:
                                {
                                    // Unlike FillPointPairList there is no check on the distance
                                    // track here; with no track MovingDistanceAtTime gives 0 for
                                    // every entry, so the duplicate check keeps only the first
                                    // point.
                                    INumericTimeDataSeries distances = info.MovingDistanceMetersTrack;
                                    float priorDistance = float.NaN;
                                    foreach (ITimeValueEntry<float> entry in dataTrack)
                                    {
                                        DateTime entryTime = dataTrack.EntryDateTime(entry);
                                        float distance = MovingDistanceAtTime(distances, entryTime);
                                        distance = (float)Length.Convert(distance, Length.Units.Meter, activity.Category.DistanceUnits);
                                        if (distance != priorDistance)
                                            series.ValuePoints.Add(new PointPair(distance, HeartRatePercentValue(percentType, entry.Value, restingHeartRate, maxHeartRate)));
                                        priorDistance = distance;
                                    }
                                    break;
                                }
                        }
                    }
                }

                return new ChartDataSeriesInfo<float>[] { series };
            }

            /// <summary>
            /// Span label: the time-weighted average bpm of the selections is computed first and
            /// converted to percent once. For reserve the clamp at 0 therefore applies to the
            /// average, not to each sample.
            /// </summary>
            public override void AddCalculateSpanHandler(IActivity activity, CurveItem curveItem)
            {
                curveItem.Selection().CalculateSpanLabel += delegate(GraphPane pane, CurveItem curve)
                {
                    ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                    IValueRangeSeries<DateTime> nonMovingTimes = info.NonMovingTimes;
                    float overallAvg, overallMin, overallMax, withinAvg, withinMax;
                    INumericTimeDataSeries dataTrack = info.SmoothedHeartRateTrack;
                    HeartRate.PercentTypes percentType = HeartRatePercentType;
                    float restingHeartRate, maxHeartRate;
                    // Without usable resting and maximum values no percentage can be formed, so
                    // the label is empty.
                    if (!GetRestingMax(out restingHeartRate, out maxHeartRate))
                        return "";

                    double totalVal = 0, totalSeconds = 0;
                    foreach (RangeSelection selection in curve.Selection().RangeSelection)
                    {
                        DateTime startTime, endTime;
                        double secondsDuration;
                        if (TimesForSelection(activity, selection, out startTime, out endTime, out secondsDuration))
                        {
                            Common.Data.Algorithm.NumericTimeDataSeries.MinMaxAvgRange(dataTrack, startTime, endTime, nonMovingTimes, float.NaN,
                                out overallMin, out overallMax, out overallAvg, out withinMax, out withinAvg);
                            if (!float.IsNaN(withinAvg))
                            {
                                totalVal += withinAvg * secondsDuration;
                                totalSeconds += secondsDuration;
                            }
                        }
                    }
                    float val = float.NaN;
                    if (totalSeconds > 0)
                    {
                        val = (float)(totalVal / totalSeconds);
                        val = HeartRatePercentValue(percentType, val, restingHeartRate, maxHeartRate);
                    }
                    if (float.IsNaN(val))
                        return "";
                    return curve.ValueAxis(pane).Scale.MakeLabel(pane, 0, val, 1);
                };
            }
        }

        public class SmoothedHeartRatePercentByDistance : SmoothedHeartRatePercent
        {
            private static Guid id = new Guid("46b8080a-a83a-44d6-ae7a-893ac5235eac");

            public SmoothedHeartRatePercentByDistance() : base(id, ActivityCharts.DetailChartXAxisType.Distance) { }
        }
        public class SmoothedHeartRatePercentByTime : SmoothedHeartRatePercent
        {
            private static Guid id = new Guid("efaa2d45-070e-4cb9-9ba9-f3545ec978bf");

            public SmoothedHeartRatePercentByTime() : base(id, ActivityCharts.DetailChartXAxisType.Time) { }
        }

        /// <summary>
        /// Smoothed cadence with the cadence zone band; its span average uses the cadence cutoff
        /// from the analysis preferences.
        /// </summary>
        public class SmoothedCadence : NumericDataTrackBase
        {
            public SmoothedCadence(Guid id, ActivityCharts.DetailChartXAxisType xAxisType)
                : base(id, xAxisType, Color.FromArgb(78, 154, 6), ActivityCharts.ZoneBandTypes.Cadence)
            {
            }

            public override string GetBaseName(IActivity activity)
            {
                return CommonResources.Text.LabelCadence;
            }

            public override string GetUnitsLabel(IActivity activity)
            {
                return CommonResources.Text.LabelRPM;
            }

            public override IActivityDetailsChartDataProvider ConvertType(ActivityCharts.DetailChartXAxisType xAxisType)
            {
                switch (xAxisType)
                {
                    case ActivityCharts.DetailChartXAxisType.Distance:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("CadenceDistance");
                    case ActivityCharts.DetailChartXAxisType.Time:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("CadenceTime");
                }
                return base.ConvertType(xAxisType);
            }

            public override bool NeedsRefresh(string propertyName)
            {
                return propertyName == "DistanceMetersTrack" || propertyName == "CadencePerMinuteTrack";
            }

            protected override INumericTimeDataSeries GetDataTrack(ActivityInfo info)
            {
                return info.SmoothedCadenceTrack;
            }

            protected override float GetCutoff(IActivity activity)
            {
                // Without an application instance the cutoff is NaN, the same as the base default.
                if (Application.Instance == null)
                    return float.NaN;
                return Application.Instance.SystemPreferences.AnalysisSettings.CadenceCutoff;
            }
        }

        public class SmoothedCadenceByDistance : SmoothedCadence
        {
            private static Guid id = new Guid("41edf725-4244-44d0-bef0-ba38dec4572a");

            public SmoothedCadenceByDistance() : base(id, ActivityCharts.DetailChartXAxisType.Distance) { }
        }
        public class SmoothedCadenceByTime : SmoothedCadence
        {
            private static Guid id = new Guid("8564362b-bb68-4420-9758-0f89838e02b0");

            public SmoothedCadenceByTime() : base(id, ActivityCharts.DetailChartXAxisType.Time) { }
        }

        /// <summary>
        /// Smoothed power in watts with the power zone band; its span average uses the power cutoff
        /// from the analysis preferences.
        /// </summary>
        public class SmoothedPower : NumericDataTrackBase
        {
            public SmoothedPower(Guid id, ActivityCharts.DetailChartXAxisType xAxisType)
                : base(id, xAxisType, Color.FromArgb(92, 53, 102), ActivityCharts.ZoneBandTypes.Power)
            {
            }

            public override string GetBaseName(IActivity activity)
            {
                return CommonResources.Text.LabelPower;
            }

            public override string GetUnitsLabel(IActivity activity)
            {
                return CommonResources.Text.LabelWatts;
            }

            public override IActivityDetailsChartDataProvider ConvertType(ActivityCharts.DetailChartXAxisType xAxisType)
            {
                switch (xAxisType)
                {
                    case ActivityCharts.DetailChartXAxisType.Distance:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("PowerDistance");
                    case ActivityCharts.DetailChartXAxisType.Time:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("PowerTime");
                }
                return base.ConvertType(xAxisType);
            }

            public override bool NeedsRefresh(string propertyName)
            {
                return propertyName == "DistanceMetersTrack" || propertyName == "PowerWattsTrack";
            }

            protected override INumericTimeDataSeries GetDataTrack(ActivityInfo info)
            {
                return info.SmoothedPowerTrack;
            }

            protected override float GetCutoff(IActivity activity)
            {
                if (Application.Instance == null)
                    return float.NaN;
                return Application.Instance.SystemPreferences.AnalysisSettings.PowerCutoff;
            }
        }

        public class SmoothedPowerByDistance : SmoothedPower
        {
            private static Guid id = new Guid("db746d6f-8ae1-4fb3-a6ff-f5269463d639");

            public SmoothedPowerByDistance() : base(id, ActivityCharts.DetailChartXAxisType.Distance) { }
        }
        public class SmoothedPowerByTime : SmoothedPower
        {
            private static Guid id = new Guid("db12efd8-4e92-46d8-aed5-c7d19bd45d75");

            public SmoothedPowerByTime() : base(id, ActivityCharts.DetailChartXAxisType.Time) { }
        }

        /// <summary>
        /// Temperature taken directly from the activity's track, not from a smoothed cache track,
        /// shown in the unit chosen in system preferences.
        /// </summary>
        public class Temperature : NumericDataTrackBase
        {
            public Temperature(Guid id, ActivityCharts.DetailChartXAxisType xAxisType)
                : base(id, xAxisType, Color.FromArgb(60, 60, 60), ActivityCharts.ZoneBandTypes.None)
            {
            }

            public override string GetBaseName(IActivity activity)
            {
                return CommonResources.Text.LabelTemperature;
            }

            public override string GetUnitsLabel(IActivity activity)
            {
                return DravoVanSoftware.Common.Data.Measurement.Temperature.Label(Application.Instance.SystemPreferences.TemperatureUnits);
            }

            public override IActivityDetailsChartDataProvider ConvertType(ActivityCharts.DetailChartXAxisType xAxisType)
            {
                switch (xAxisType)
                {
                    case ActivityCharts.DetailChartXAxisType.Distance:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("TemperatureDistance");
                    case ActivityCharts.DetailChartXAxisType.Time:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("TemperatureTime");
                }
                return base.ConvertType(xAxisType);
            }

            public override bool NeedsRefresh(string propertyName)
            {
                return propertyName == "DistanceMetersTrack" || propertyName == "TemperatureCelsiusTrack";
            }

            /// <summary>
            /// For Fahrenheit a new series is built with F = 32 + C × 1.8, e.g. 20 °C becomes 68;
            /// an empty or missing track, or Celsius as the unit, returns the activity's own track.
            /// </summary>
            protected override INumericTimeDataSeries GetDataTrack(ActivityInfo info)
            {
                INumericTimeDataSeries temperature = info.Activity.TemperatureCelsiusTrack;
                if (Application.Instance.SystemPreferences.TemperatureUnits == DravoVanSoftware.Common.Data.Measurement.Temperature.Units.Fahrenheit && temperature != null && temperature.Count > 0)
                {
                    INumericTimeDataSeries newSeries = new NumericTimeDataSeries2();
                    foreach (ITimeValueEntry<float> entry in temperature)
                    {
                        newSeries.Add(temperature.EntryDateTime(entry), (float)(32 + entry.Value * 1.8));
                    }
                    temperature = newSeries;
                }
                return temperature;
            }
        }

        public class TemperatureByDistance : Temperature
        {
            private static Guid id = new Guid("d864abc7-44a8-440e-b7af-1ec8308e7f61");

            public TemperatureByDistance() : base(id, ActivityCharts.DetailChartXAxisType.Distance) { }
        }
        public class TemperatureByTime : Temperature
        {
            private static Guid id = new Guid("2a1c1350-018d-45cd-b643-7d0ff3d5493b");

            public TemperatureByTime() : base(id, ActivityCharts.DetailChartXAxisType.Time) { }
        }

        /// <summary>
        /// Vertical oscillation taken from the activity's raw track and smoothed on each request;
        /// values are scaled to centimetres for display.
        /// </summary>
        public class SmoothedVerticalOscillation : NumericDataTrackBase
        {
            public SmoothedVerticalOscillation(Guid id, ActivityCharts.DetailChartXAxisType xAxisType)
                : base(id, xAxisType, Color.FromArgb(234, 28, 114), ActivityCharts.ZoneBandTypes.None)
            {
            }

            public override bool ExcludeOutliers
            {
                get
                {
                    return true;
                }
            }

            public override string GetBaseName(IActivity activity)
            {
                return CommonResources.Text.LabelVerticalOscillation;
            }

            public override string GetUnitsLabel(IActivity activity)
            {
                return Length.LabelAbbr(Length.Units.Centimeter);
            }

            public override IActivityDetailsChartDataProvider ConvertType(ActivityCharts.DetailChartXAxisType xAxisType)
            {
                switch (xAxisType)
                {
                    case ActivityCharts.DetailChartXAxisType.Distance:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("VerticalOscillationDistance");
                    case ActivityCharts.DetailChartXAxisType.Time:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("VerticalOscillationTime");
                }
                return base.ConvertType(xAxisType);
            }

            public override bool NeedsRefresh(string propertyName)
            {
                return propertyName == "DistanceMetersTrack" || propertyName == "VerticalOscillationMillimetersTrack";
            }

            protected override INumericTimeDataSeries GetDataTrack(ActivityInfo info)
            {
                INumericTimeDataSeries dataTrack = info.Activity.VerticalOscillationMillimetersTrack;
                if (dataTrack != null)
                {
                    float minAvg, maxAvg;
                    // Smoothing runs on every call to GetDataTrack, both when plotting and in each
                    // span label, and the min/max outputs are discarded.
                    return dataTrack.Smooth(5, out minAvg, out maxAvg);
                }
                return null;
            }

            protected override double GetMultiplier(IActivity activity)
            {
                // Matches the centimetre units label: a raw 85 plots as 8.5.
                return .1;
            }
        }

        public class VerticalOscillationByDistance : SmoothedVerticalOscillation
        {
            private static Guid id = new Guid("465b17f9-d394-4e67-b74d-7b5a930ca344");

            public VerticalOscillationByDistance() : base(id, ActivityCharts.DetailChartXAxisType.Distance) { }
        }
        public class VerticalOscillationByTime : SmoothedVerticalOscillation
        {
            private static Guid id = new Guid("3079a363-dec6-4a31-90b4-4442abb1a936");

            public VerticalOscillationByTime() : base(id, ActivityCharts.DetailChartXAxisType.Time) { }
        }

        /// <summary>
        /// Ground contact time from the activity's raw track, smoothed on each request and shown in
        /// milliseconds with no scaling.
        /// </summary>
        public class SmoothedGroundContactTime : NumericDataTrackBase
        {
            public SmoothedGroundContactTime(Guid id, ActivityCharts.DetailChartXAxisType xAxisType)
                : base(id, xAxisType, Color.FromArgb(242, 173, 24), ActivityCharts.ZoneBandTypes.None)
            {
            }

            public override bool ExcludeOutliers
            {
                get
                {
                    return true;
                }
            }

            public override string GetBaseName(IActivity activity)
            {
                return CommonResources.Text.LabelGroundContactTime;
            }

            public override string GetUnitsLabel(IActivity activity)
            {
                return Time.LabelAbbr(Time.TimeRange.Milliseconds);
            }

            public override IActivityDetailsChartDataProvider ConvertType(ActivityCharts.DetailChartXAxisType xAxisType)
            {
                switch (xAxisType)
                {
                    case ActivityCharts.DetailChartXAxisType.Distance:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("GroundContactTimeDistance");
                    case ActivityCharts.DetailChartXAxisType.Time:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("GroundContactTimeTime");
                }
                return base.ConvertType(xAxisType);
            }

            public override bool NeedsRefresh(string propertyName)
            {
                return propertyName == "DistanceMetersTrack" || propertyName == "GroundContactTimeMillisecondsTrack";
            }

            protected override INumericTimeDataSeries GetDataTrack(ActivityInfo info)
            {
                INumericTimeDataSeries dataTrack = info.Activity.GroundContactTimeMillisecondsTrack;
                if (dataTrack != null)
                {
                    float minAvg, maxAvg;
                    return dataTrack.Smooth(5, out minAvg, out maxAvg);
                }
                return null;
            }
        }

        public class GroundContactTimeByDistance : SmoothedGroundContactTime
        {
            private static Guid id = new Guid("420151ba-ace0-4ae5-8014-6b5d472fa78c");

            public GroundContactTimeByDistance() : base(id, ActivityCharts.DetailChartXAxisType.Distance) { }
        }
        public class GroundContactTimeByTime : SmoothedGroundContactTime
        {
            private static Guid id = new Guid("f2106969-7ffc-439e-8a31-26ddd227f77d");

            public GroundContactTimeByTime() : base(id, ActivityCharts.DetailChartXAxisType.Time) { }
        }

        /// <summary>
        /// Left power percentage from the activity's raw track without smoothing; axis tick labels
        /// are produced by the power balance formatter.
        /// </summary>
        public class PowerBalance : NumericDataTrackBase
        {
            public PowerBalance(Guid id, ActivityCharts.DetailChartXAxisType xAxisType)
                : base(id, xAxisType, Color.FromArgb(234, 28, 114), ActivityCharts.ZoneBandTypes.None)
            {
            }

            public override string GetBaseName(IActivity activity)
            {
                return CommonResources.Text.LabelPowerBalance;
            }

            public override IActivityDetailsChartDataProvider ConvertType(ActivityCharts.DetailChartXAxisType xAxisType)
            {
                switch (xAxisType)
                {
                    case ActivityCharts.DetailChartXAxisType.Distance:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("PowerBalanceDistance");
                    case ActivityCharts.DetailChartXAxisType.Time:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("PowerBalanceTime");
                }
                return base.ConvertType(xAxisType);
            }

            public override bool NeedsRefresh(string propertyName)
            {
                return propertyName == "DistanceMetersTrack" || propertyName == "LeftPowerPercentTrack";
            }

            protected override INumericTimeDataSeries GetDataTrack(ActivityInfo info)
            {
                return info.Activity.LeftPowerPercentTrack;
            }

            public override void ConfigureValueAxis(IActivity activity, Axis axis)
            {
                base.ConfigureValueAxis(activity, axis);
                // Each tick value on this axis is formatted by PowerBalanceFormatter with
                // precision 1 instead of the scale's default number format.
                axis.ScaleFormatEvent += delegate(GraphPane pane, Axis ax, double val, int index)
                {
                    return ActivityDetailChart.PowerBalanceFormatter.GetLabel(val, 1);
                };
            }
        }

        public class PowerBalanceByDistance : PowerBalance
        {
            private static Guid id = new Guid("009c1e0a-f260-4cb3-a9ea-e5a489a7686a");

            public PowerBalanceByDistance() : base(id, ActivityCharts.DetailChartXAxisType.Distance) { }
        }
        public class PowerBalanceByTime : PowerBalance
        {
            private static Guid id = new Guid("c55d36fa-8997-4d15-acd6-139c6393e413");

            public PowerBalanceByTime() : base(id, ActivityCharts.DetailChartXAxisType.Time) { }
        }

        /// <summary>
        /// Total hemoglobin concentration from the activity's raw track, smoothed on each request
        /// and reported with ExcludeOutliers set.
        /// </summary>
        public class TotalHemoglobinConcentration : NumericDataTrackBase
        {
            public TotalHemoglobinConcentration(Guid id, ActivityCharts.DetailChartXAxisType xAxisType)
                : base(id, xAxisType, Color.FromArgb(255,83,61), ActivityCharts.ZoneBandTypes.None)
            {
            }

            public override string GetBaseName(IActivity activity)
            {
                return CommonResources.Text.LabelTotalHemoglobinConcentration;
            }

            public override bool ExcludeOutliers
            {
                get
                {
                    return true;
                }
            }

            public override IActivityDetailsChartDataProvider ConvertType(ActivityCharts.DetailChartXAxisType xAxisType)
            {
                switch (xAxisType)
                {
                    case ActivityCharts.DetailChartXAxisType.Distance:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("TotalHemoglobinConcentrationDistance");
                    case ActivityCharts.DetailChartXAxisType.Time:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("TotalHemoglobinConcentrationTime");
                }
                return base.ConvertType(xAxisType);
            }

            public override bool NeedsRefresh(string propertyName)
            {
                return propertyName == "DistanceMetersTrack" || propertyName == "TotalHemoglobinConcentrationTrack";
            }

            protected override INumericTimeDataSeries GetDataTrack(ActivityInfo info)
            {
                INumericTimeDataSeries dataTrack = info.Activity.TotalHemoglobinConcentrationTrack;
                if (dataTrack != null)
                {
                    float minAvg, maxAvg;
                    return dataTrack.Smooth(5, out minAvg, out maxAvg);
                }
                return null;
            }
        }

        public class TotalHemoglobinConcentrationByDistance : TotalHemoglobinConcentration
        {
            private static Guid id = new Guid("1996b54d-409b-4507-91dc-0d6c0a17cc12");

            public TotalHemoglobinConcentrationByDistance() : base(id, ActivityCharts.DetailChartXAxisType.Distance) { }
        }
        public class TotalHemoglobinConcentrationByTime : TotalHemoglobinConcentration
        {
            private static Guid id = new Guid("38d3c621-f5aa-4fff-830c-76c34740fcb7");

            public TotalHemoglobinConcentrationByTime() : base(id, ActivityCharts.DetailChartXAxisType.Time) { }
        }

        /// <summary>
        /// Saturated hemoglobin percentage from the activity's raw track, smoothed on each request,
        /// with ExcludeOutliers set.
        /// </summary>
        public class SaturatedHemoglobinPercent : NumericDataTrackBase
        {
            public SaturatedHemoglobinPercent(Guid id, ActivityCharts.DetailChartXAxisType xAxisType)
                : base(id, xAxisType, Color.FromArgb(44, 193, 146), ActivityCharts.ZoneBandTypes.None)
            {
            }

            public override string GetBaseName(IActivity activity)
            {
                return CommonResources.Text.LabelSaturatedHemoglobinPercent;
            }

            public override bool ExcludeOutliers
            {
                get
                {
                    return true;
                }
            }

            public override IActivityDetailsChartDataProvider ConvertType(ActivityCharts.DetailChartXAxisType xAxisType)
            {
                switch (xAxisType)
                {
                    case ActivityCharts.DetailChartXAxisType.Distance:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("SaturatedHemoglobinPercentDistance");
                    case ActivityCharts.DetailChartXAxisType.Time:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("SaturatedHemoglobinPercentTime");
                }
                return base.ConvertType(xAxisType);
            }

            public override bool NeedsRefresh(string propertyName)
            {
                return propertyName == "DistanceMetersTrack" || propertyName == "SaturatedHemoglobinPercentTrack";
            }

            protected override INumericTimeDataSeries GetDataTrack(ActivityInfo info)
            {
                INumericTimeDataSeries dataTrack = info.Activity.SaturatedHemoglobinPercentTrack;
                if (dataTrack != null)
                {
                    float minAvg, maxAvg;
                    return dataTrack.Smooth(5, out minAvg, out maxAvg);
                }
                return null;
            }
        }

        public class SaturatedHemoglobinPercentByDistance : SaturatedHemoglobinPercent
        {
            private static Guid id = new Guid("f0469098-af4b-4000-adeb-ea46e75ddbf5");

            public SaturatedHemoglobinPercentByDistance() : base(id, ActivityCharts.DetailChartXAxisType.Distance) { }
        }
        public class SaturatedHemoglobinPercentByTime : SaturatedHemoglobinPercent
        {
            private static Guid id = new Guid("949f4d0a-f02c-49e5-8e9b-9efbba2b3c2b");

            public SaturatedHemoglobinPercentByTime() : base(id, ActivityCharts.DetailChartXAxisType.Time) { }
        }

        /// <summary>
        /// Contract the static zone helpers rely on: GetZoneValue gives one value per zone, with
        /// NaN meaning no bar and no part in averages; AverageOverZoneDistance picks distance
        /// rather than time as the weight; DataType and DataColor style the series.
        /// </summary>
        public interface IZoneCategoryDataProvider
        {
            bool AverageOverZoneDistance(IActivity activity, ZoneCategoryInfo zoneCategory);

            ChartDataSeriesType DataType { get; }
            
            Color DataColor {get;}
            
            float GetZoneValue(IActivity activity, ZoneCategoryInfo zoneCategory, ZoneInfo zone);
        }

        /// <summary>
        /// Average speed or pace per zone, bar series with the speed zone band; because its own
        /// axis is Zone, ConvertType returns itself for Zone and maps time and distance to the
        /// standard speed providers.
        /// </summary>
        public class SpeedByZone : SpeedBase, IZoneCategoryDataProvider
        {
            private static Guid id = new Guid("d811d832-09c1-4919-be5e-23ff6332f981");

            public SpeedByZone()
                : base(id, ChartDataSeriesType.Bar, ActivityCharts.DetailChartXAxisType.Zone, ActivityCharts.ZoneBandTypes.Speed)
            {
                DataColor = Color.FromArgb(32, 74, 135);
            }

            public override IActivityDetailsChartDataProvider ConvertType(ActivityCharts.DetailChartXAxisType xAxisType)
            {
                switch (xAxisType)
                {
                    case ActivityCharts.DetailChartXAxisType.Distance:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("SpeedDistance");
                    case ActivityCharts.DetailChartXAxisType.Time:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("SpeedTime");
                }
                return base.ConvertType(xAxisType);
            }

            public override IList<ChartDataSeriesInfo<ZoneInfo>> GetDataByZones(IActivity activity, ZoneCategoryInfo zoneCategory)
            {
                return GetDataByZones(this, activity, zoneCategory);
            }

            public override void AddZoneCalculateSpanHandler(IActivity activity, CurveItem curveItem, ZoneCategoryInfo zoneCategory)
            {
                AddZoneCalculateSpanHandler(this, activity, curveItem, zoneCategory);
            }

            #region IZoneCategoryDataProvider Members

            /// <summary>
            /// Pace averages are weighted by distance so the combined figure equals total time over
            /// total distance.
            /// </summary>
            public bool AverageOverZoneDistance(IActivity activity, ZoneCategoryInfo zoneCategory)
            {
                return ActivitySpeedUnits(activity) == Speed.Units.Pace;
            }

            /// <summary>
            /// Example: a zone with 6000 m in 1200 s is 5 m/s, shown as 18 for speed with a
            /// one-kilometre distance, or 1000 / 5 = 200 seconds for pace. Zones with no time
            /// return NaN; speeds below 0.1 m/s show 0 for speed and NaN for pace.
            /// </summary>
            public float GetZoneValue(IActivity activity, ZoneCategoryInfo zoneCategory, ZoneInfo zone)
            {
                Length speedLength = SpeedLength(activity != null ? activity.Category.SpeedUnits : Speed.Units.Speed, activity);
                float val = float.NaN;
                if (zone.TotalTime.TotalSeconds > 0)
                {
                    double metersPerSecond = zone.TotalDistanceMeters / zone.TotalTime.TotalSeconds;
                    if (metersPerSecond < .1)
                        metersPerSecond = 0;
                    if (ActivitySpeedUnits(activity) == Speed.Units.Speed)
                    {
                        val = (float)(metersPerSecond * 60 * 60 * Length.Convert(1 / speedLength.Value, Length.Units.Meter, speedLength.ValueUnits));
                    }
                    else
                    {
                        if (metersPerSecond > 0)
                            val = (float)(1 / Length.Convert(1 / speedLength.Value, Length.Units.Meter, speedLength.ValueUnits) / metersPerSecond);
                    }
                }

                return val;
            }

            #endregion

            #region OverrideMethods

            protected override string SpeedLabel
            {
                get { return CommonResources.Text.LabelSpeed; }
            }

            protected override string PaceLabel
            {
                get { return CommonResources.Text.LabelPace; }
            }

            #endregion
        }

        /// <summary>
        /// How much each zone's speed or pace differs from the whole activity's average; it has no
        /// ConvertType override, so only the zone axis returns a provider.
        /// </summary>
        public class SpeedVsAverageByZone : SpeedBase, IZoneCategoryDataProvider
        {
            private static Guid id = new Guid("6f534899-9203-4ed8-80b8-189857f79027");

            public SpeedVsAverageByZone()
                : base(id, ChartDataSeriesType.Bar, ActivityCharts.DetailChartXAxisType.Zone, ActivityCharts.ZoneBandTypes.None)
            {
                DataColor = Color.FromArgb(114, 159, 207);
            }

            public override IList<ChartDataSeriesInfo<ZoneInfo>> GetDataByZones(IActivity activity, ZoneCategoryInfo zoneCategory)
            {
                return GetDataByZones(this, activity, zoneCategory);
            }

            public override void AddZoneCalculateSpanHandler(IActivity activity, CurveItem curveItem, ZoneCategoryInfo zoneCategory)
            {
                AddZoneCalculateSpanHandler(this, activity, curveItem, zoneCategory);
            }

            #region IZoneCategoryDataProvider Members

            public bool AverageOverZoneDistance(IActivity activity, ZoneCategoryInfo zoneCategory)
            {
                return ActivitySpeedUnits(activity) == Speed.Units.Pace;
            }

            /// <summary>
            /// The reference is the activity's overall distance over its overall time from the
            /// cached info; both speeds are clamped to 0 below 0.1 m/s before
            /// MetersPerSecondDifference turns them into a signed difference in display units.
            /// </summary>
            public float GetZoneValue(IActivity activity, ZoneCategoryInfo zoneCategory, ZoneInfo zone)
            {
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                Length speedLength = SpeedLength(activity != null ? activity.Category.SpeedUnits : Speed.Units.Speed, activity);
                float val = float.NaN;
                if (info.Time.TotalSeconds > 0 && zone.TotalTime.TotalSeconds > 0)
                {
                    double metersPerSecond = info.DistanceMeters / info.Time.TotalSeconds;
                    if (metersPerSecond < .1)
                        metersPerSecond = 0;
                    double zoneMetersPerSecond = zone.TotalDistanceMeters / zone.TotalTime.TotalSeconds;
                    if (zoneMetersPerSecond < .1)
                        zoneMetersPerSecond = 0;
                    val = MetersPerSecondDifference(activity, speedLength, metersPerSecond, zoneMetersPerSecond);
                }
                return val;
            }

            #endregion

            #region OverrideMethods

            protected override string SpeedLabel
            {
                get { return CommonResources.Text.LabelSpeedVsAverage; }
            }

            protected override string PaceLabel
            {
                get { return CommonResources.Text.LabelPaceVsAverage; }
            }

            #endregion
        }

        /// <summary>
        /// Distance covered in each zone, as bars in the category's distance units.
        /// </summary>
        public class DistanceByZone : ActivityDetailsChartDataProviderBase, IZoneCategoryDataProvider
        {
            private static Guid id = new Guid("caeabbc5-0e7a-47c8-88db-f1fe1f117059");

            public DistanceByZone()
                : base(id, ChartDataSeriesType.Bar, ActivityCharts.DetailChartXAxisType.Zone, ActivityCharts.ZoneBandTypes.None)
            {
                DataColor = Color.FromArgb(85,87,83);
            }

            #region OverrideMethods

            public override string GetBaseName(IActivity activity)
            {
                return CommonResources.Text.LabelDistance;
            }

            public override string GetUnitsLabel(IActivity activity)
            {
                return Length.LabelPlural(activity.Category.DistanceUnits);
            }

            public override void ConfigureValueAxis(IActivity activity, Axis axis)
            {
                base.ConfigureValueAxis(activity, axis);
                axis.SetMinimumDecimals(Length.DefaultDecimalPrecision(activity.Category.DistanceUnits));
            }

            public override IList<ChartDataSeriesInfo<ZoneInfo>> GetDataByZones(IActivity activity, ZoneCategoryInfo zoneCategory)
            {
                return GetDataByZones(this, activity, zoneCategory);
            }

            public override void AddZoneCalculateSpanHandler(IActivity activity, CurveItem curveItem, ZoneCategoryInfo zoneCategory)
            {
                AddZoneCalculateSpanHandler(this, activity, curveItem, zoneCategory);
            }

            #endregion

            #region IZoneCategoryDataProvider Members

            public bool AverageOverZoneDistance(IActivity activity, ZoneCategoryInfo zoneCategory)
            {
                return false;
            }

            public float GetZoneValue(IActivity activity, ZoneCategoryInfo zoneCategory, ZoneInfo zone)
            {
                // Zone metres converted to the category unit; this never returns NaN, so every
                // zone passed in by the helper gets a bar.
                return (float)Length.Convert(zone.TotalDistanceMeters, Length.Units.Meter, activity.Category.DistanceUnits);
            }

            #endregion
        }

        /// <summary>
        /// Seconds spent in each zone, as bars on a time-formatted axis.
        /// </summary>
        public class TimeByZone : ActivityDetailsChartDataProviderBase, IZoneCategoryDataProvider
        {
            private static Guid id = new Guid("bcc88c00-e14d-4fd2-bf3c-fb62e267967e");

            public TimeByZone()
                : base(id, ChartDataSeriesType.Bar, ActivityCharts.DetailChartXAxisType.Zone, ActivityCharts.ZoneBandTypes.None)
            {
                DataColor = Color.FromArgb(85,87,83);
            }

            #region OverrideMethods
            public override string GetBaseName(IActivity activity)
            {
                return CommonResources.Text.LabelTime;
            }

            public override void ConfigureValueAxis(IActivity activity, Axis axis)
            {
                base.ConfigureValueAxis(activity, axis);
                axis.SetTimeAxis();
            }

            public override IList<ChartDataSeriesInfo<ZoneInfo>> GetDataByZones(IActivity activity, ZoneCategoryInfo zoneCategory)
            {
                return GetDataByZones(this, activity, zoneCategory);
            }

            public override void AddZoneCalculateSpanHandler(IActivity activity, CurveItem curveItem, ZoneCategoryInfo zoneCategory)
            {
                AddZoneCalculateSpanHandler(this, activity, curveItem, zoneCategory);
            }

            #endregion

            #region IZoneCategoryDataProvider Members

            public bool AverageOverZoneDistance(IActivity activity, ZoneCategoryInfo zoneCategory)
            {
                return false;
            }

            public float GetZoneValue(IActivity activity, ZoneCategoryInfo zoneCategory, ZoneInfo zone)
            {
                // Plain seconds; SetTimeAxis in ConfigureValueAxis formats them as times on the
                // axis.
                return (float)zone.TotalTime.TotalSeconds;
            }

            #endregion
        }

        /// <summary>
        /// Elevation change per zone; time and distance axes switch to the standard elevation
        /// providers.
        /// </summary>
        public class ElevationChangeByZone : ActivityDetailsChartDataProviderBase, IZoneCategoryDataProvider
        {
            private static Guid id = new Guid("22ce632f-a113-48c8-b55b-3f0659a605ef");

            public ElevationChangeByZone() : base(id, ChartDataSeriesType.Bar, ActivityCharts.DetailChartXAxisType.Zone, ActivityCharts.ZoneBandTypes.None)
            {
                DataColor = Color.FromArgb(143, 89, 2);
            }

            public override string GetBaseName(IActivity activity)
            {
                return CommonResources.Text.LabelElevationChange;
            }

            public override string GetUnitsLabel(IActivity activity)
            {
                return Length.LabelPlural(activity.Category.ElevationUnits);
            }

            public override IActivityDetailsChartDataProvider ConvertType(ActivityCharts.DetailChartXAxisType xAxisType)
            {
                switch (xAxisType)
                {
                    case ActivityCharts.DetailChartXAxisType.Distance:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ElevationDistance");
                    case ActivityCharts.DetailChartXAxisType.Time:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ElevationTime");
                }
                return base.ConvertType(xAxisType);
            }

            public override IList<ChartDataSeriesInfo<ZoneInfo>> GetDataByZones(IActivity activity, ZoneCategoryInfo zoneCategory)
            {
                return GetDataByZones(this, activity, zoneCategory);
            }

            public override void AddZoneCalculateSpanHandler(IActivity activity, CurveItem curveItem, ZoneCategoryInfo zoneCategory)
            {
                AddZoneCalculateSpanHandler(this, activity, curveItem, zoneCategory);
            }

            #region IZoneCategoryDataProvider Members

            public bool AverageOverZoneDistance(IActivity activity, ZoneCategoryInfo zoneCategory)
            {
                return false;
            }

            public float GetZoneValue(IActivity activity, ZoneCategoryInfo zoneCategory, ZoneInfo zone)
            {
                // NaN means the zone has no elevation data; returning it makes the helper omit
                // that bar.
                if (double.IsNaN(zone.ElevationChangeMeters))
                    return float.NaN;
                return (float)zone.ElevationChangeMeters;
            }
            #endregion
        }

        /// <summary>
        /// Average heart rate per zone in beats per minute with the heart rate zone band.
        /// </summary>
        public class AverageHeartRateByZone : ActivityDetailsChartDataProviderBase, IZoneCategoryDataProvider
        {
            private static Guid id = new Guid("7cb8523b-1659-42b1-ba50-814f1a6fc5bd");

            public AverageHeartRateByZone()
                : base(id, ChartDataSeriesType.Bar, ActivityCharts.DetailChartXAxisType.Zone, ActivityCharts.ZoneBandTypes.HeartRate)
            {
                DataColor = Color.FromArgb(204, 0, 0);
            }

            #region OverrideMethods
            public override string GetBaseName(IActivity activity)
            {
                return CommonResources.Text.LabelAvgHR;
            }

            public override string GetUnitsLabel(IActivity activity)
            {
                return CommonResources.Text.LabelBPM;
            }

            public override IActivityDetailsChartDataProvider ConvertType(ActivityCharts.DetailChartXAxisType xAxisType)
            {
                switch (xAxisType)
                {
                    case ActivityCharts.DetailChartXAxisType.Distance:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("HeartRateDistance");
                    case ActivityCharts.DetailChartXAxisType.Time:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("HeartRateTime");
                }
                return base.ConvertType(xAxisType);
            }

            public override IList<ChartDataSeriesInfo<ZoneInfo>> GetDataByZones(IActivity activity, ZoneCategoryInfo zoneCategory)
            {
                return GetDataByZones(this, activity, zoneCategory);
            }

            public override void AddZoneCalculateSpanHandler(IActivity activity, CurveItem curveItem, ZoneCategoryInfo zoneCategory)
            {
                AddZoneCalculateSpanHandler(this, activity, curveItem, zoneCategory);
            }

            #endregion

            #region IZoneCategoryDataProvider Members

            public bool AverageOverZoneDistance(IActivity activity, ZoneCategoryInfo zoneCategory)
            {
                return false;
            }

            public float GetZoneValue(IActivity activity, ZoneCategoryInfo zoneCategory, ZoneInfo zone)
            {
                // A NaN zone average is passed on, so the zone gets no bar and no weight in the
                // span average.
                if (double.IsNaN(zone.AverageHeartRate))
                    return float.NaN;
                return (float)zone.AverageHeartRate;
            }

            #endregion
        }

        /// <summary>
        /// Maximum heart rate per zone; it has no ConvertType override, so only the zone axis
        /// returns a provider and other axes return null.
        /// </summary>
        public class MaximumHeartRateByZone : ActivityDetailsChartDataProviderBase, IZoneCategoryDataProvider
        {
            private static Guid id = new Guid("0d5f3103-6708-4ce9-8cca-63dfdcebc35a");
         
            public MaximumHeartRateByZone()
                : base(id, ChartDataSeriesType.Bar, ActivityCharts.DetailChartXAxisType.Zone, ActivityCharts.ZoneBandTypes.HeartRate)
            {
                DataColor = Color.FromArgb(164, 0, 0);
            }

            #region OverrideMethods

            public override string GetBaseName(IActivity activity)
            {
                return CommonResources.Text.LabelMaxHR;
            }

            public override string GetUnitsLabel(IActivity activity)
            {
                return CommonResources.Text.LabelBPM;
            }

            public override IList<ChartDataSeriesInfo<ZoneInfo>> GetDataByZones(IActivity activity, ZoneCategoryInfo zoneCategory)
            {
                return GetDataByZones(this, activity, zoneCategory);
            }

            public override void AddZoneCalculateSpanHandler(IActivity activity, CurveItem curveItem, ZoneCategoryInfo zoneCategory)
            {
                AddZoneCalculateSpanHandler(this, activity, curveItem, zoneCategory);
            }

            #endregion

            #region IZoneCategoryDataProvider Members

            public bool AverageOverZoneDistance(IActivity activity, ZoneCategoryInfo zoneCategory)
            {
                return false;
            }

            public float GetZoneValue(IActivity activity, ZoneCategoryInfo zoneCategory, ZoneInfo zone)
            {
                if (double.IsNaN(zone.MaximumHeartRate))
                    return float.NaN;
                return (float)zone.MaximumHeartRate;
            }

            #endregion
        }

        /// <summary>
        /// Average heart rate per zone as percent of maximum or reserve, using the colour set by
        /// HeartRatePercentBase.
        /// </summary>
        public class AverageHeartRatePercentByZone : HeartRatePercentBase, IZoneCategoryDataProvider
        {
            private static Guid id = new Guid("a60222eb-fd4f-468e-8286-d43a7156038b");
           
            public AverageHeartRatePercentByZone() : base(id, ChartDataSeriesType.Bar, ActivityCharts.DetailChartXAxisType.Zone)
            {
            }

            #region OverrideMethods

            public override string GetBaseName(IActivity activity)
            {
                return CommonResources.Text.LabelAvgHR + " (" + HeartRatePercentTypeLabel + ")";
            }

            public override IActivityDetailsChartDataProvider ConvertType(ActivityCharts.DetailChartXAxisType xAxisType)
            {
                switch (xAxisType)
                {
                    case ActivityCharts.DetailChartXAxisType.Distance:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("HeartRatePercentDistance");
                    case ActivityCharts.DetailChartXAxisType.Time:
                        return ActivitiesPlugin.Instance.StandardDetailChartProviderForName("HeartRatePercentTime");
                }
                return base.ConvertType(xAxisType);
            }

            public override IList<ChartDataSeriesInfo<ZoneInfo>> GetDataByZones(IActivity activity, ZoneCategoryInfo zoneCategory)
            {
                return GetDataByZones(this, activity, zoneCategory);
            }

            public override void AddZoneCalculateSpanHandler(IActivity activity, CurveItem curveItem, ZoneCategoryInfo zoneCategory)
            {
                AddZoneCalculateSpanHandler(this, activity, curveItem, zoneCategory);
            }

            #endregion

            #region IZoneCategoryDataProvider Members

            public bool AverageOverZoneDistance(IActivity activity, ZoneCategoryInfo zoneCategory)
            {
                return false;
            }

            public float GetZoneValue(IActivity activity, ZoneCategoryInfo zoneCategory, ZoneInfo zone)
            {
                HeartRate.PercentTypes percentType = HeartRatePercentType;
                float restingHeartRate, maxHeartRate;
                // A zone average of 0 is treated like missing data, as are unusable resting or
                // maximum values; in both cases NaN is returned and the zone is left out.
                if (GetRestingMax(out restingHeartRate, out maxHeartRate) && !double.IsNaN(zone.AverageHeartRate) && zone.AverageHeartRate != 0)
                    return HeartRatePercentValue(percentType, (float)zone.AverageHeartRate, restingHeartRate, maxHeartRate);
                return float.NaN;
            }

            #endregion
        }

        /// <summary>
        /// Maximum heart rate per zone as percent, with its own darker colour set after the base
        /// constructor's.
        /// </summary>
        public class MaximumHeartRatePercentByZone : HeartRatePercentBase, IZoneCategoryDataProvider
        {
            private static Guid id = new Guid("afd06212-2935-4124-81cd-e713cbbf3c2a");
          
            public MaximumHeartRatePercentByZone() : base(id, ChartDataSeriesType.Bar, ActivityCharts.DetailChartXAxisType.Zone)
            {
                DataColor = Color.FromArgb(164, 0, 0);
            }

            #region OverrideMethods

            public override string GetBaseName(IActivity activity)
            {
                return CommonResources.Text.LabelMaxHR + " (" + HeartRatePercentTypeLabel + ")";
            }

            public override IList<ChartDataSeriesInfo<ZoneInfo>> GetDataByZones(IActivity activity, ZoneCategoryInfo zoneCategory)
            {
                return GetDataByZones(this, activity, zoneCategory);
            }

            public override void AddZoneCalculateSpanHandler(IActivity activity, CurveItem curveItem, ZoneCategoryInfo zoneCategory)
            {
                AddZoneCalculateSpanHandler(this, activity, curveItem, zoneCategory);
            }

            #endregion

            #region IZoneCategoryDataProvider Members

            public bool AverageOverZoneDistance(IActivity activity, ZoneCategoryInfo zoneCategory)
            {
                return false;
            }

            public float GetZoneValue(IActivity activity, ZoneCategoryInfo zoneCategory, ZoneInfo zone)
            {
                HeartRate.PercentTypes percentType = HeartRatePercentType;
                float restingHeartRate, maxHeartRate;
                // Same rules as the average variant: percent only when resting and maximum values
                // are usable and the zone maximum is a non-zero number, otherwise NaN.
                if (GetRestingMax(out restingHeartRate, out maxHeartRate) && !double.IsNaN(zone.MaximumHeartRate) && zone.MaximumHeartRate != 0)
                    return HeartRatePercentValue(percentType, (float)zone.MaximumHeartRate, restingHeartRate, maxHeartRate);
                return float.NaN;
            }

            #endregion
        }
        #endregion
    }
}
