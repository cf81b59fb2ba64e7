/*
 * Wraps one LineChart in a user control and drives its rebuilds. Setting Type or Activity to a new
 * value flags an autozoom and calls RefreshData, which runs the subclass hooks CreateDataSeries,
 * RefreshSelectedRanges and RestoreSavedChartSelections in that order inside one chart update, and
 * then rebuilds the context menu. The static helpers work out a chart type's x axis, zone bands,
 * watched activity properties, title, unit and color by reading the text of its enum name. The
 * theme passed to ThemeChanged is kept and reused for series colors, the context menu and the
 * dialogs this control opens. Subclasses report user selections through the Fire methods, which
 * raise the two selection events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.Common.Visuals.Forms;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
    /// <summary>
    /// Base of the activity charts: hosts a line chart for one activity, a main chart type on the
    /// left axis and further types on right axes. Subclasses build the series.
    /// </summary>
    public class ActivityChartBase : UserControl
    {
        /// <summary>
        /// What a chart shows. The suffix names the x axis: Time (elapsed time without pauses),
        /// Distance, DataTrack (track time with pauses, for editing); Zone types are one
        /// category per zone or lap.
        /// </summary>
        public enum ChartType
        {
            /// <summary>
            /// The helpers below read these names as text, by prefixes such as Zone, Elevation and
            /// Power and by the suffixes DataTrack, Distance and Time, so a new or renamed member
            /// takes its axis, unit, title and color from its spelling.
            /// </summary>
            None,
            ElevationTime,
            ElevationDistance,
            ElevationDataTrack,
            GradeTime,
            GradeDistance,
            SpeedTime,
            SpeedDistance,
            HeartRateTime,
            HeartRateDistance,
            HeartRateDataTrack,
            HeartRatePercentTime,
            HeartRatePercentDistance,
            CadenceTime,
            CadenceDistance,
            CadenceDataTrack,
            PowerTime,
            PowerDistance,
            PowerDataTrack,
            DistanceTime,
            DistanceDataTrack,
            TimeTime,
            TemperatureTime,
            TemperatureDistance,
            TemperatureDataTrack,
            VerticalOscillationTime,
            VerticalOscillationDistance,
            VerticalOscillationDataTrack,
            GroundContactTimeTime,
            GroundContactTimeDistance,
            GroundContactTimeDataTrack,
            PowerBalanceTime,
            PowerBalanceDistance,
            PowerBalanceDataTrack,
            TotalHemoglobinConcentrationTime,
            TotalHemoglobinConcentrationDistance,
            TotalHemoglobinConcentrationDataTrack,
            SaturatedHemoglobinPercentTime,
            SaturatedHemoglobinPercentDistance,
            SaturatedHemoglobinPercentDataTrack,
            /// <summary>
            /// Every member from here on starts with "Zone" and so gets a Category x axis,
            /// including ZoneTime and ZoneDistance despite their endings.
            /// </summary>
            ZoneElevationChange,
            ZoneDistance,
            ZoneTime,
            ZoneSpeed,
            ZoneAccumulatedSpeed,
            ZoneSpeedChangeLast,
            ZoneSpeedVsAverage,
            ZoneAverageHeartRate,
            ZoneMaximumHeartRate,
            ZoneAverageHeartRatePercent,
            ZoneMaximumHeartRatePercent,
            ZoneAverageCadence,
            ZoneAveragePower,
        }

        public enum XAxisTypes
        {
            Time,
            Distance,
            TrackTime,
            Category,
        }

        /// <summary>
        /// The zone category drawn as bands behind a chart.
        /// </summary>
        public enum ZoneBandTypes
        {
            None,
            HeartRate,
            Speed,
            Cadence,
            Power,
            Climb,
        }

        public class SelectedDistanceChangedEventArgs : EventArgs
        {
            /// <summary>Selected distances in the activity's distance units; NaN when nothing is selected.</summary>
            public float StartDistance;
            public float EndDistance;

            public SelectedDistanceChangedEventArgs(float start, float end)
            {
                StartDistance = start;
                EndDistance = end;
            }
        }
        public delegate void SelectedDistanceChangedHandler(object sender, SelectedDistanceChangedEventArgs e);

        public class SelectedTimeChangedEventArgs : EventArgs
        {
            /// <summary>Selected track times; MinValue when nothing is selected.</summary>
            public DateTime StartTime;
            public DateTime EndTime;

            public SelectedTimeChangedEventArgs(DateTime start, DateTime end)
            {
                StartTime = start;
                EndTime = end;
            }
        }
        public delegate void SelectedTimeChangedHandler(object sender, SelectedTimeChangedEventArgs e);

        public event SelectedDistanceChangedHandler SelectedDistanceChanged;
        public event SelectedTimeChangedHandler SelectedTrackTimeChanged;

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Created by InitializeComponent in the constructor, so it exists before any other member
        /// runs; the update, zoom and copy methods forward to it.
        /// </summary>
        protected LineChart lineChart;
        protected ITheme theme;
        protected IActivity activity;
        protected ChartType chartType = ChartType.None;
        /// <summary>Right axis of each secondary chart type, kept between refreshes so their zoom stays.</summary>
        protected IDictionary<ChartType, IAxis> rightAxis = new Dictionary<ChartType, IAxis>();
        /// <summary>
        /// Set by the Type and Activity setters and by subclasses through AutozoomNextRefresh;
        /// cleared only when a RefreshData completes without an exception.
        /// </summary>
        private bool bAutozoomNextRefresh;
        /// <summary>
        /// Setting it rebuilds the context menu, which shows the more-charts entry only while this
        /// is true and an activity is set.
        /// </summary>
        private bool canSelectMoreCharts;

        public ActivityChartBase()
        {
            InitializeComponent();
        }

        #region Properties
        public virtual string ChartTitle
        {
            // Uses the current activity and type, with the x axis named.
            get { return ChartTitleForType(activity, chartType, true); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual ChartType Type
        {
            get { return chartType; }
            set
            {
                // A new type has another value range, so the next refresh rescales to the data.
                if (chartType != value)
                {
                    chartType = value;
                    bAutozoomNextRefresh = true;
                    // The refresh runs synchronously here, so subclass hooks already see the new
                    // type; assigning the same type skips it.
                    RefreshData();
                }
            }
        }

        public XAxisTypes XAxisType
        {
            get { return XAxisTypeForChartType(chartType); }
        }

        public ZoneBandTypes ZoneBandType
        {
            get { return ZoneBandTypeForChartType(chartType); }
        }

        /// <summary>
        /// The charted activity. A new activity rebuilds the series and fits the chart to them.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IActivity Activity
        {
            get { return activity; }
            set
            {
                if (activity != value)
                {
                    activity = value;
                    bAutozoomNextRefresh = true;
                    // RefreshData also runs when the new activity is null, so CreateDataSeries
                    // overrides are called with no activity.
                    RefreshData();
                }
            }
        }

        /// <summary>
        /// Whether the context menu offers to pick more charts for the right axes.
        /// </summary>
        public bool CanSelectMoreCharts
        {
            get { return canSelectMoreCharts; }
            set
            {
                if (canSelectMoreCharts != value)
                {
                    canSelectMoreCharts = value;
                    // The menu is rebuilt at once, so the more-charts entry appears or disappears
                    // without waiting for a data refresh.
                    RefreshChartContextMenu();
                }
            }
        }

        protected bool AutozoomNextRefresh
        {
            get { return bAutozoomNextRefresh; }
            set { bAutozoomNextRefresh = value; }
        }

        protected bool HasSelectedDistanceChangedListeners
        {
            get { return SelectedDistanceChanged != null; }
        }

        protected bool HasSelectedTrackTimeChangedListeners
        {
            get { return SelectedTrackTimeChanged != null; }
        }

        /// <summary>The athlete of the open logbook, or null.</summary>
        protected internal static IAthlete LogbookAthlete
        {
            get
            {
                if (Application.Instance == null || Application.Instance.Logbook == null) return null;
                return Application.Instance.Logbook.Athlete;
            }
        }

        /// <summary>How heart rates are turned into percents, from the analysis settings.</summary>
        protected internal static HeartRate.PercentTypes HeartRatePercentType
        {
            get { return Application.Instance.SystemPreferences.AnalysisSettings.HeartRatePercentType; }
        }

        /// <summary>
        /// These zone getters read the display options on every access; nothing is cached in this
        /// control.
        /// </summary>
        protected internal static IZoneCategory SelectedClimbZone
        {
            get { return Application.Instance.DisplayOptions.SelectedClimbZone; }
        }
        protected IZoneCategory SelectedSpeedZone
        {
            get { return Application.Instance.DisplayOptions.SelectedSpeedZone; }
        }
        protected IZoneCategory SelectedHeartRateZone
        {
            get { return Application.Instance.DisplayOptions.SelectedHeartRateZone; }
        }
        protected IZoneCategory SelectedCadenceZone
        {
            get { return Application.Instance.DisplayOptions.SelectedCadenceZone; }
        }
        protected IZoneCategory SelectedPowerZone
        {
            get { return Application.Instance.DisplayOptions.SelectedPowerZone; }
        }
        #endregion

        #region Type helpers
        public static XAxisTypes XAxisTypeForChartType(ChartType chartType)
        {
            // Examples: HeartRateDataTrack gives TrackTime, ElevationDistance gives Distance, and
            // DistanceTime, which ends in Time, gives Time.
            if (chartType == ChartType.None) return XAxisTypes.Time;
            string name = chartType.ToString();
            // The Zone prefix is tested before any suffix, so ZoneTime and ZoneDistance become
            // Category rather than Time or Distance.
            if (name.StartsWith("Zone")) return XAxisTypes.Category;
            if (name.EndsWith("DataTrack")) return XAxisTypes.TrackTime;
            if (name.EndsWith("Distance") && chartType != ChartType.ZoneDistance) return XAxisTypes.Distance;
            return XAxisTypes.Time;
        }

        /// <summary>
        /// The zone category whose bands go behind a chart of this type.
        /// </summary>
        public static ZoneBandTypes ZoneBandTypeForChartType(ChartType chartType)
        {
            // Types not listed here, such as elevation, distance, time, temperature, ZoneTime and
            // ZoneDistance, get no bands.
            switch (chartType)
            {
                case ChartType.HeartRateTime:
                case ChartType.HeartRateDistance:
                case ChartType.HeartRateDataTrack:
                case ChartType.HeartRatePercentTime:
                case ChartType.HeartRatePercentDistance:
                case ChartType.ZoneAverageHeartRate:
                case ChartType.ZoneMaximumHeartRate:
                case ChartType.ZoneAverageHeartRatePercent:
                case ChartType.ZoneMaximumHeartRatePercent:
                    return ZoneBandTypes.HeartRate;
                case ChartType.SpeedTime:
                case ChartType.SpeedDistance:
                case ChartType.ZoneSpeed:
                case ChartType.ZoneAccumulatedSpeed:
                    return ZoneBandTypes.Speed;
                case ChartType.CadenceTime:
                case ChartType.CadenceDistance:
                case ChartType.CadenceDataTrack:
                case ChartType.ZoneAverageCadence:
                    return ZoneBandTypes.Cadence;
                case ChartType.PowerTime:
                case ChartType.PowerDistance:
                case ChartType.PowerDataTrack:
                case ChartType.ZoneAveragePower:
                    return ZoneBandTypes.Power;
                case ChartType.GradeTime:
                case ChartType.GradeDistance:
                    return ZoneBandTypes.Climb;
                default:
                    return ZoneBandTypes.None;
            }
        }

        /// <summary>
        /// The activity properties a chart of this type is drawn from; a change of one refreshes it.
        /// </summary>
        protected static IList<string> ActivityPropertyForChartType(ChartType chartType)
        {
            IList<string> properties = new List<string>();
            string name = chartType.ToString();
            // Example: ElevationDistance yields ElevationMetersTrack, GPSRoute,
            // DistanceMetersTrack, GPSRoute, TimerPauses and Laps, so a name can appear twice in
            // the list.
            if (name.StartsWith("Elevation") || name.StartsWith("Grade") || name == "ZoneElevationChange")
            {
                properties.Add("ElevationMetersTrack");
                properties.Add("GPSRoute");
            }
            // Zone heart-rate types and the HeartRatePercent types also match, since the name only
            // has to contain HeartRate.
            if (name.StartsWith("HeartRate") || name.Contains("HeartRate")) properties.Add("HeartRatePerMinuteTrack");
            if (name.StartsWith("Cadence") || name == "ZoneAverageCadence") properties.Add("CadencePerMinuteTrack");
            // PowerBalance is tested first because those names also start with Power; the else
            // keeps them from also adding PowerWattsTrack.
            if (name.StartsWith("PowerBalance")) properties.Add("PowerBalanceTrack");
            else if (name.StartsWith("Power") || name == "ZoneAveragePower") properties.Add("PowerWattsTrack");
            if (name.StartsWith("Temperature")) properties.Add("TemperatureCelsiusTrack");
            if (name.StartsWith("VerticalOscillation")) properties.Add("VerticalOscillationMillimetersTrack");
            if (name.StartsWith("GroundContactTime")) properties.Add("GroundContactTimeMillisecondsTrack");
            if (name.StartsWith("TotalHemoglobinConcentration")) properties.Add("TotalHemoglobinConcentrationTrack");
            if (name.StartsWith("SaturatedHemoglobinPercent")) properties.Add("SaturatedHemoglobinPercentTrack");
            // Every chart but the pure data-track ones depends on distance and time.
            properties.Add("DistanceMetersTrack");
            properties.Add("GPSRoute");
            properties.Add("TimerPauses");
            properties.Add("Laps");
            return properties;
        }

        public static string ChartTitleForType(IActivity activity, ChartType chartType)
        {
            return ChartTitleForType(activity, chartType, true);
        }

        /// <summary>
        /// The title of a chart type, with the unit of the activity's category; with bXAxisLabel
        /// the x axis is added ("Speed (km/h) / Time").
        /// </summary>
        public static string ChartTitleForType(IActivity activity, ChartType chartType, bool bXAxisLabel)
        {
            if (chartType == ChartType.None) return "";
            string name = chartType.ToString();
            string value;
            if (name.StartsWith("Zone"))
            {
                // Example: ZoneAverageHeartRate becomes "AverageHeartRate" and then the title
                // "Average Heart Rate (bpm)", with no x-axis part because its axis is Category.
                value = name.Substring(4);
            }
            else
            {
                // Only the first matching suffix is removed, DataTrack being tried before Distance
                // and Time: DistanceTime becomes "Distance" and GroundContactTimeTime becomes
                // "GroundContactTime".
                foreach (string suffix in new string[] { "DataTrack", "Distance", "Time" })
                {
                    // The length check keeps a name that is only the suffix itself from becoming
                    // empty.
                    if (name.EndsWith(suffix) && name.Length > suffix.Length)
                    {
                        name = name.Substring(0, name.Length - suffix.Length);
                        break;
                    }
                }
                value = name;
            }
            string unit = UnitLabel(activity, chartType);
            // Example: HeartRateDistance gives "Heart Rate (bpm)", and with the x-axis label it
            // gets " / " and the distance label added.
            string title = SplitWords(value) + (unit.Length > 0 ? " (" + unit + ")" : "");
            if (bXAxisLabel)
            {
                // Category axes add nothing to the title.
                switch (XAxisTypeForChartType(chartType))
                {
                    case XAxisTypes.Distance:
                        title += " / " + Resources.Common_Label_Distance;
                        break;
                    case XAxisTypes.Time:
                    case XAxisTypes.TrackTime:
                        title += " / " + Resources.Common_Label_Time;
                        break;
                }
            }
            return title;
        }

        private static string UnitLabel(IActivity activity, ChartType chartType)
        {
            string name = chartType.ToString();
            IActivityCategory category = activity != null ? activity.Category : null;
            // The percent cases come before the HeartRate test because ZoneAverageHeartRatePercent
            // and ZoneMaximumHeartRatePercent also contain HeartRate, and PowerBalance comes
            // before Power for the same reason.
            if (name.StartsWith("HeartRatePercent") || name.EndsWith("HeartRatePercent") || name.StartsWith("Grade") ||
                name.StartsWith("PowerBalance") || name.StartsWith("SaturatedHemoglobinPercent"))
                return "%";
            if (name.Contains("HeartRate")) return "bpm";
            if (name.StartsWith("Cadence") || name == "ZoneAverageCadence") return "rpm";
            if (name.StartsWith("Power") || name == "ZoneAveragePower") return "W";
            if (name.StartsWith("Temperature")) return "°C";
            if (name.StartsWith("VerticalOscillation")) return "mm";
            if (name.StartsWith("GroundContactTime")) return "ms";
            if (name.StartsWith("TotalHemoglobinConcentration")) return "g/dL";
            // Only elevation and distance take their unit from the category, so with no activity
            // or category they return an empty unit, as do types such as speed and time.
            if (category == null) return "";
            if (name.StartsWith("Elevation") || name == "ZoneElevationChange")
                return Length.LabelAbbr(category.ElevationUnits);
            if (name.StartsWith("Distance") || name == "ZoneDistance")
                return Length.LabelAbbr(category.DistanceUnits);
            return "";
        }

        private static string SplitWords(string name)
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                // A space goes before each capital that follows a non-capital:
                // "VerticalOscillation" becomes "Vertical Oscillation", while a run of capitals
                // stays together.
                if (i > 0 && char.IsUpper(name[i]) && !char.IsUpper(name[i - 1])) text.Append(' ');
                text.Append(name[i]);
            }
            return text.ToString();
        }

        /// <summary>
        /// A speed in m/s as the category shows it: speed per speed distance per hour, or pace as
        /// seconds per pace distance (0 for standing still).
        /// </summary>
        protected float SpeedAxisValue(double metersPerSecond, Length paceDistance, Length speedDistance)
        {
            // With no activity the value is a speed; otherwise the category's speed units choose
            // between speed and pace.
            if (activity == null || activity.Category.SpeedUnits == Speed.Units.Speed)
            {
                // Dividing by the distance's value scales both forms: a distance of 2 units halves
                // the speed figure and doubles the pace below.
                return (float)(metersPerSecond * 3600 * Length.Convert(1.0 / speedDistance.Value, Length.Units.Meter, speedDistance.ValueUnits));
            }
            // Zero or negative speed gives 0 instead of an infinite or negative pace.
            if (metersPerSecond <= 0) return 0;
            return (float)(1.0 / Length.Convert(1.0 / paceDistance.Value, Length.Units.Meter, paceDistance.ValueUnits) / metersPerSecond);
        }

        /// <summary>
        /// A speed in m/s in speed or pace of one distance unit.
        /// </summary>
        protected float SpeedAxisValue(double metersPerSecond, Length.Units distanceUnits)
        {
            if (activity == null || activity.Category.SpeedUnits == Speed.Units.Speed)
            {
                // With k the count of distance units in one meter from Length.Convert, speed is
                // m/s × 3600 × k; for k = 0.001, 5 m/s gives 18 units per hour.
                return (float)(metersPerSecond * 3600 * Length.Convert(1, Length.Units.Meter, distanceUnits));
            }
            if (metersPerSecond <= 0) return 0;
            // Pace is 1 / k / m/s seconds per unit; for k = 0.001, 5 m/s gives 200 seconds.
            return (float)(1 / Length.Convert(1, Length.Units.Meter, distanceUnits) / metersPerSecond);
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Holds back redrawing while a caller changes several things; false when an update is
        /// already open, and then the caller must not call EndUpdate.
        /// </summary>
        public bool BeginUpdate()
        {
            return lineChart.BeginUpdate();
        }

        public void EndUpdate()
        {
            lineChart.EndUpdate();
        }

        public void RefreshData()
        {
            bool bBeginUpdateSuccessful = true;
            try
            {
                // False when an outer update is already open; the finally block then leaves
                // EndUpdate to that outer caller.
                bBeginUpdateSuccessful = lineChart.BeginUpdate();
                // Series are rebuilt before the autozoom so the zoom fits the new data, and
                // selections are restored after both so they land on the final series.
                CreateDataSeries();
                if (bAutozoomNextRefresh)
                {
                    lineChart.AutozoomToData(true);
                }
                RefreshSelectedRanges();
                RestoreSavedChartSelections();
                // If a hook throws, the flag stays set, so the next successful refresh still
                // autozooms.
                bAutozoomNextRefresh = false;
            }
            finally
            {
                if (bBeginUpdateSuccessful)
                    lineChart.EndUpdate();
            }
            // Outside the finally block, so the menu is not rebuilt when a hook throws.
            RefreshChartContextMenu();
        }

        /// <summary>
        /// Lets the user pick the charts on the right axes. Subclasses offer their own list.
        /// </summary>
        public virtual void SelectMoreCharts()
        {
        }

        public virtual void SaveToImage()
        {
            // Without an activity no dialog is shown.
            if (activity == null) return;

            SaveChartImage saveImageForm = new SaveChartImage();
            saveImageForm.ThemeChanged(theme);
            saveImageForm.SetFilename(ChartTitle);
            if (saveImageForm.ShowDialog() == DialogResult.OK)
            {
                // The size is looked up in the form's ImageSizes by the form's ImageSize
                // selection.
                lineChart.SaveImage(saveImageForm.ImageSizes[saveImageForm.ImageSize], saveImageForm.FileName, saveImageForm.ImageFormat);
            }
        }

        public void FitToWindow()
        {
            lineChart.AutozoomToData(false);
        }

        public void ZoomIn()
        {
            lineChart.ZoomIn();
        }

        public void ZoomOut()
        {
            lineChart.ZoomOut();
        }

        public void CopyToClipboard()
        {
            // Renders the chart at its current on-screen size into a 24-bit bitmap with no alpha
            // channel.
            Bitmap image = new Bitmap(lineChart.Width, lineChart.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            lineChart.DrawToBitmap(image, new Rectangle(0, 0, image.Width, image.Height));
            Clipboard.SetImage(image);
        }

        public virtual void ThemeChanged(ITheme visualTheme)
        {
            theme = visualTheme;
            lineChart.ThemeChanged(visualTheme);
            // Series made before the first ThemeChanged keep their colors, because
            // SetDataSeriesColors does nothing while the theme is null.
            SetDataSeriesColors();
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// The base adds no series; overrides fill lineChart.DataSeries for the current type and
        /// activity.
        /// </summary>
        protected virtual void CreateDataSeries()
        {
        }

        protected virtual void RefreshSelectedRanges()
        {
        }

        protected virtual void RestoreSavedChartSelections()
        {
        }

        protected void FireSelectedDistanceChanged(object sender, SelectedDistanceChangedEventArgs e)
        {
            if (SelectedDistanceChanged != null) SelectedDistanceChanged(sender, e);
        }

        protected void FireSelectedTrackTimeChanged(object sender, SelectedTimeChangedEventArgs e)
        {
            if (SelectedTrackTimeChanged != null) SelectedTrackTimeChanged(sender, e);
        }

        /// <summary>
        /// Colors each series by its chart type: the main series filled, the others as lines.
        /// </summary>
        protected virtual void SetDataSeriesColors()
        {
            if (theme == null) return;

            // Each series' type is found from its value axis: the main axis means the main chart
            // type, a right axis is looked up in rightAxis, and an axis found in neither leaves
            // None.
            foreach (ChartDataSeries dataSeries in lineChart.DataSeries)
            {
                ChartType type = ChartType.None;
                if (dataSeries.ValueAxis == lineChart.YAxis)
                {
                    type = chartType;
                }
                else
                {
                    foreach (KeyValuePair<ChartType, IAxis> axis in rightAxis)
                    {
                        if (axis.Value == dataSeries.ValueAxis)
                        {
                            type = axis.Key;
                            break;
                        }
                    }
                }

                // For None, ColorForChartType returns the series' current line color, so such a
                // series keeps its color.
                Color color = ColorForChartType(type, dataSeries.LineColor);
                dataSeries.LineColor = color;
                dataSeries.ValueAxis.LabelColor = color;
                if (dataSeries.ValueAxis == lineChart.YAxis)
                {
                    // Translucent forms of the line color, with alpha 60 for the fill and 130 for
                    // the selection.
                    dataSeries.FillColor = Color.FromArgb(60, color);
                    dataSeries.SelectedColor = Color.FromArgb(130, color);
                }
                else
                {
                    // Secondary series get a thinner line and no fill color set here.
                    dataSeries.LineWidth = 1.5f;
                }
            }
        }

        private static Color ColorForChartType(ChartType type, Color defaultColor)
        {
            string name = type.ToString();
            // Checked in order: ZoneSpeedVsAverage takes the speed color, PowerBalance types take
            // the power color and DistanceTime takes the distance color, while temperature,
            // oscillation, ground contact and hemoglobin types fall through to the last color.
            if (name.StartsWith("Elevation") || name == "ZoneElevationChange") return Color.FromArgb(143, 89, 2);
            if (name.StartsWith("Grade")) return Color.FromArgb(193, 125, 17);
            if (name.Contains("Speed")) return Color.FromArgb(32, 74, 135);
            if (name.Contains("HeartRate")) return Color.FromArgb(164, 0, 0);
            if (name.Contains("Cadence")) return Color.FromArgb(78, 154, 6);
            if (name.Contains("Power")) return Color.FromArgb(92, 53, 102);
            if (name.StartsWith("Distance") || name == "ZoneDistance") return Color.FromArgb(46, 52, 54);
            if (name.StartsWith("Time") || name == "ZoneTime") return Color.FromArgb(85, 87, 83);
            if (type == ChartType.None) return defaultColor;
            return Color.FromArgb(117, 80, 123);
        }

        protected virtual void RefreshChartContextMenu()
        {
            if (activity != null)
            {
                // A new menu is built on every call and replaces the previous strip.
                lineChart.ContextMenuStrip = new STContextMenu(theme);
                if (canSelectMoreCharts)
                {
                    lineChart.ContextMenuStrip.Items.Add(new ToolStripMenuItem(Resources.Common_Action_ShowMoreCharts, Resources.Image_16_Chart, delegate(object sender, EventArgs e) { SelectMoreCharts(); }));
                }
                lineChart.ContextMenuStrip.Items.Add(new ToolStripMenuItem(Resources.Common_Action_FitToWindow, Resources.Image_16_CenterChart, delegate(object sender, EventArgs e) { FitToWindow(); }));
                lineChart.ContextMenuStrip.Items.Add(new ToolStripSeparator());
                lineChart.ContextMenuStrip.Items.Add(new ToolStripMenuItem(CommonResources.Text.ActionSaveImage + "...", CommonResources.Images.Save16, delegate(object sender, EventArgs e) { SaveToImage(); }));
                lineChart.ContextMenuStrip.Items.Add(new ToolStripMenuItem(CommonResources.Text.ActionCopy, CommonResources.Images.DocumentCopy16, delegate(object sender, EventArgs e) { CopyToClipboard(); }));
            }
            else
            {
                // Without an activity the chart has no context menu.
                lineChart.ContextMenuStrip = null;
            }
        }

        /// <summary>
        /// Shows the chart picker with the given columns; true with the new selection when confirmed.
        /// </summary>
        protected bool SelectMoreCharts(IList<IListColumnDefinition> allColumns, ref IList<string> selected)
        {
            ListSettingsDialog dialog = new ListSettingsDialog();
            dialog.Text = Resources.Common_Label_ChartDetails;
            dialog.ThemeChanged(theme);
            dialog.AllowFixedColumnSelect = false;
            // Zero selected is allowed, so the user can remove every extra chart.
            dialog.AllowZeroSelected = true;
            dialog.SelectedItemListLabel = Resources.UI_Controls_Chart_SelectMoreCharts_SelectedItems_Text;
            dialog.AddButtonLabel = Resources.UI_Controls_Chart_SelectMoreCharts_AddButton_Text;
            dialog.AvailableColumns = allColumns;
            dialog.SelectedColumns = selected;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // Selected is replaced only when the user confirms; after a cancel it is left as
                // it was.
                selected = dialog.SelectedColumns;
                return true;
            }
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Must run before anything uses lineChart, which the constructor ensures by calling it
        /// first; the chart is docked to fill the whole control.
        /// </summary>
        private void InitializeComponent()
        {
            this.lineChart = new DravoVanSoftware.Common.Visuals.Chart.LineChart();
            this.SuspendLayout();
            this.lineChart.BackColor = System.Drawing.Color.Transparent;
            this.lineChart.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.None;
            this.lineChart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lineChart.Location = new System.Drawing.Point(0, 0);
            this.lineChart.Name = "lineChart";
            this.lineChart.Size = new System.Drawing.Size(389, 243);
            this.lineChart.TabIndex = 0;
            this.Controls.Add(this.lineChart);
            this.Name = "ActivityChartBase";
            this.Size = new System.Drawing.Size(389, 243);
            this.ResumeLayout(false);
        }
    }
}
