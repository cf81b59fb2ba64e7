/*
 * Charts one value per group of activities in a Windows Forms control, with the groups laid out
 * along the x axis. The value is chosen by a value variable such as distance, time, pace, heart
 * rate or energy. The grouping is chosen by a discrete variable such as month, week, category or
 * single activity. SetParameters stores the activities, chart type and variables, then clears the
 * chart. FillChart turns the activities into a row list; FillDataSeries makes one point per row
 * through GetYValue, and SetDataSeriesColors colors each series from its variable. Secondary
 * variables draw as line series on their own right-hand axes over the same rows. Static Variable
 * instances are shared by callers, the registry and every Id comparison.
 */
using System;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using DravoVanSoftware.Common.Visuals.Chart.Formatter;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Settings;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.UI.Comparer;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.UI.Forms;
using DravoVanSoftware.SportTracks.Util;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;

namespace DravoVanSoftware.SportTracks.UI.Views.Activities.Reports
{
    /// <summary>
    /// Keeps the last activities, chart type and variables in fields so RefreshData can rebuild the
    /// chart from them. The only child control is the line chart, which is docked to fill the
    /// control.
    /// </summary>
    internal class ActivityReportChart : UserControl
    {
        #region Nested classes

        /// <summary>
        /// An interface for the variable that can be charted against an activity group,
        /// which could be a simple value, or a characteristic value of a collection of activities.
        /// </summary>
        public interface IChartVariable
        {
            /// <summary>
            /// Text is the name shown in menus and in ChartTitle. Id is the key used by
            /// VariableForId, by the selection dialog and by every branch in GetYValue. Color is
            /// applied by SetDataSeriesColors to the series line and to its axis labels.
            /// </summary>
            String Text { get; }
            String Id { get; }
            String AxisLabel { get; }
            IAxisFormatter AxisFormatter { get; }
            Color Color { get; }
        }

        /// <summary>
        /// The base class for chart variables
        /// </summary>
        private class ChartVariableBase : IChartVariable
        {
            #region Object Members

            /// <summary>
            /// The two resource keys are stored and looked up on every property read, not here.
            /// axisLabelResourceId must not be null, because AxisLabel reads its Length.
            /// </summary>
            public ChartVariableBase(String resourceId, String id, String axisLabelResourceId, IAxisFormatter axisFormatter, Color color)
            {
                this.resourceId = resourceId;
                this.id = id;
                this.axisLabelResourceId = axisLabelResourceId;
                this.axisFormatter = axisFormatter;
                this.color = color;
            }
            #endregion

            #region Properties
            /// <summary>
            /// resourceId and axisLabelResourceId are keys into the Resources table, not display
            /// text.
            /// </summary>
            String resourceId, id;
            String axisLabelResourceId;
            IAxisFormatter axisFormatter;
            Color color;

            public virtual String Text
            {
                // Looked up on every read. Variables built with an empty resourceId, the energy
                // ones, override Text so this lookup is not used for them.
                get { return Resources.ResourceManager.GetString(resourceId); }
            }

            public virtual String Id
            {
                get { return id; }
            }

            public virtual String AxisLabel
            {
                get
                {
                    // An empty key means no base label. DiscreteVariable always passes an empty
                    // key, so grouping variables have no axis label.
                    if (axisLabelResourceId.Length > 0)
                        return Resources.ResourceManager.GetString(axisLabelResourceId);

                    return "";
                }
            }

            public virtual IAxisFormatter AxisFormatter
            {
                get { return axisFormatter; }
            }

            public virtual Color Color
            {
                get { return color; }
            }
            #endregion //Properties

        }

        /// <summary>
        /// A chart variable that is not a value, but is used to group the selected activities
        /// </summary>
        private class DiscreteVariable : ChartVariableBase
        {
            #region Object Members

            /// <summary>
            /// The color is transparent and there is no axis label because this variable never
            /// becomes a series. FillChart reads only ActivityGroupBy from it to decide how the
            /// rows are built.
            /// </summary>
            public DiscreteVariable(String resourceId, String id, GroupedActivities.GroupBy activityGroupBy, IAxisFormatter axisFormatter)
                : base(resourceId, id, "", axisFormatter, Color.Transparent)
            {
                this.activityGroupBy = activityGroupBy;
            }
            #endregion

            #region Properties
            GroupedActivities.GroupBy activityGroupBy;

            /// <summary>
            /// GroupBy.None is handled by FillChart as one row per activity, sorted by start time,
            /// rather than as a grouping.
            /// </summary>
            public virtual GroupedActivities.GroupBy ActivityGroupBy
            {
                get { return activityGroupBy; }
            }
            #endregion //Properties
        }

        /// <summary>
        /// The base class for distance variables
        /// </summary>
        private class DistanceVariable : ChartVariableBase
        {
            #region Object Members


            /// <summary>
            /// Every distance variable uses the General formatter and the same fixed color. The
            /// unit suffix is added when AxisLabel is read.
            /// </summary>
            public DistanceVariable(String resourceId, String id, String axisLabelResourceId)
                : base(resourceId, id, axisLabelResourceId, new General(), Color.FromArgb(46, 52, 54))
            {
            }
            #endregion

            #region Properties
            public override string AxisLabel
            {
                get
                {
                    // Units are read from the selected category filter on every call, so the label
                    // follows changes to that filter. The result is the base label, a space, and
                    // the Length.LabelPlural text for those units in parentheses.
                    Length.Units distUnits = ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter.DistanceUnits;
                    return base.AxisLabel + " (" + Length.LabelPlural(distUnits) + ")";
                }
            }
            #endregion //Properties
        }

        /// <summary>
        /// The base class for elevation variables
        /// </summary>
        private class ElevationVariable : ChartVariableBase
        {
            #region Object Members


            /// <summary>
            /// Same as DistanceVariable except that the color is passed in and the suffix comes
            /// from the elevation units.
            /// </summary>
            public ElevationVariable(String resourceId, String id, String axisLabelResourceId, Color color)
                : base(resourceId, id, axisLabelResourceId, new General(), color)
            {
            }
            #endregion

            #region Properties
            public override string AxisLabel
            {
                get
                {
                    // Uses the filter's elevation units, not its distance units. These are the
                    // same units GetYValue converts ascent and descent into.
                    Length.Units distUnits = ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter.ElevationUnits;
                    return base.AxisLabel + " (" + Length.LabelPlural(distUnits) + ")";
                }
            }
            #endregion //Properties
        }

        /// <summary>
        /// A chart variable for speed and pace, which depends on a Speed preference
        /// </summary>
        private class SpeedPaceVariable : ChartVariableBase
        {
            #region Object Members

            /// <summary>
            /// Decides two things: the formatter chosen in the constructor, and which suffix
            /// AxisLabel appends.
            /// </summary>
            private Speed.Units speedUnits;


            /// <summary>
            /// FormatterForSpeedType is static so that it can be called in the base-constructor
            /// arguments, before this.speedUnits is assigned.
            /// </summary>
            public SpeedPaceVariable(String resourceId, String id, String axisLabelResourceId, Speed.Units speedUnits, Color color)
                : base(resourceId, id, axisLabelResourceId, FormatterForSpeedType(speedUnits), color)
            {
                this.speedUnits = speedUnits;
            }
            #endregion

            #region Properties
            public override string AxisLabel
            {
                get
                {
                    // The suffixes start as per-kilometre labels. Mile, yard, feet and inch switch
                    // both to per-mile labels, and every other length unit keeps the per-kilometre
                    // pair.
                    Length.Units distUnits = ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter.DistanceUnits;
                    String kmPerHr = CommonResources.Text.LabelKmPerHour;
                    String minPerKm = CommonResources.Text.LabelMinPerKm;
                    switch (distUnits)
                    {
                        case Length.Units.Mile:
                        case Length.Units.Yard:
                        case Length.Units.Feet:
                        case Length.Units.Inch:
                            kmPerHr = CommonResources.Text.LabelMilePerHour;
                            minPerKm = CommonResources.Text.LabelMinPerMile;
                            break;
                        default:
                            break;
                    }

                    String label = base.AxisLabel;
                    // Speed.Units.Speed gets the distance-per-hour suffix. Any other value, in
                    // this code Pace, gets the minutes-per-distance suffix.
                    if (this.speedUnits == Speed.Units.Speed)
                        return label + " (" + kmPerHr + ")";

                    return label + " (" + minPerKm + ")";
                }
            }
            #endregion //Properties

            #region Helper methods
            /// <summary>
            /// GetYValue returns speed as a plain number of distance units per hour. It returns
            /// pace as seconds per distance unit, so pace uses SecondsToTime and shows as a time.
            /// </summary>
            private static IAxisFormatter FormatterForSpeedType(Speed.Units speedUnits)
            {
                switch (speedUnits)
                {
                    case Speed.Units.Speed:
                        return new General();
                    default:
                        return new SecondsToTime();
                }
            }
            #endregion Helper methods
        }

        /// <summary>
        /// A chart variable for heart rate BPM
        /// </summary>
        private class HeartRateBPMVariable : ChartVariableBase
        {
            #region Object Members

            public HeartRateBPMVariable(String resourceId, String id, String axisLabelResourceId, Color color)
                : base(resourceId, id, axisLabelResourceId, new General(), color)
            {
            }
            #endregion

            #region Properties
            public override string AxisLabel
            {
                get
                {
                    return base.AxisLabel + " (" + CommonResources.Text.LabelBPM + ")";
                }
            }
            #endregion //Properties
        }

        /// <summary>
        /// A chart variable for heart rate percents
        /// </summary>
        private class HeartRatePercentVariable : ChartVariableBase
        {
            #region Object Members

            /// <summary>
            /// The same resource key serves as both the text key and the axis label key, and the
            /// formatter is Percent.
            /// </summary>
            public HeartRatePercentVariable(String resourceId, String id, Color color)
                : base(resourceId, id, resourceId, new Percent(), color)
            {
            }
            #endregion

            #region Properties
            /// <summary>
            /// Returns the full AxisLabel so that names in menus and in the chart title also show
            /// which percent type is in use.
            /// </summary>
            public override string Text
            {
                get
                {
                    return AxisLabel;
                }
            }
            public override string AxisLabel
            {
                get
                {
                    // The preference is read on every call, so the label follows changes to it.
                    // Only PercentOfReserve gets the reserve suffix; every other type is labelled
                    // as percent of maximum.
                    HeartRatePercent.PercentTypes type = HeartRatePercentType;
                    switch (type)
                    {
                        case HeartRatePercent.PercentTypes.PercentOfReserve:
                            return base.AxisLabel + " (" + CommonResources.Text.LabelPercentOfReserve + ") ";
                        default:
                            return base.AxisLabel + " (" + CommonResources.Text.LabelPercentOfMax + ") ";
                    }
                }
            }

            private static HeartRatePercent.PercentTypes HeartRatePercentType
            {
                get
                {
                    // Falls back to PercentOfMax when ActivitiesPlugin.Instance.Application is
                    // null, so the label can still be built without an application.
                    if (ActivitiesPlugin.Instance.Application != null)
                        return (HeartRatePercent.PercentTypes)((SystemPreferences)ActivitiesPlugin.Instance.Application.SystemPreferences).AnalysisSettings.HeartRatePercentType;

                    return HeartRatePercent.PercentTypes.PercentOfMax;
                }
            }
            #endregion //Properties
        }

        /// <summary>
        /// A chart variable for energy
        /// </summary>
        private class EnergyVariable : ChartVariableBase
        {
            #region Object Members

            /// <summary>
            /// The resource keys are empty because both Text and AxisLabel are overridden. They
            /// come from Energy.Label for the current energy unit.
            /// </summary>
            public EnergyVariable(String id, IAxisFormatter axisFormatter, Color color)
                : base("", id, "", axisFormatter, color)
            {
            }
            #endregion

            #region Properties

            public override string Text
            {
                get
                {
                    return AxisLabel;
                }
            }
            public override string AxisLabel
            {
                get
                {
                    // Text returns this label too, so the menu name and the axis label always
                    // agree on the unit.
                    return Energy.Label(EnergyType);
                }
            }

            private static Energy.Units EnergyType
            {
                get
                {
                    // Uses the system energy preference, or calories when there is no application.
                    // GetYValue converts calorie totals into the same preference, so the label
                    // matches the numbers.
                    if (ActivitiesPlugin.Instance.Application != null)
                        return ActivitiesPlugin.Instance.Application.SystemPreferences.EnergyUnits;

                    return Energy.Units.Calorie;
                }
            }

            #endregion //Properties
        }

        /// <summary>
        /// A chart variable for distance variables for a single activity
        /// </summary>
        private class ActivityDistanceVariable : DistanceVariable
        {
            #region Object Members


            /// <summary>
            /// Keeps DistanceVariable's axis label and adds " / " and the activity label to Text
            /// only. Menus and the chart title then show it as a per-activity average.
            /// </summary>
            public ActivityDistanceVariable(String resourceId, String id, String axisLabelResourceId)
                : base(resourceId, id, axisLabelResourceId)
            {
            }
            #endregion

            #region Properties
            public override string Text
            {
                get
                {
                    return base.Text + " / " + CommonResources.Text.LabelActivity;
                }
            }
            #endregion //Properties
        }

        /// <summary>
        /// A chart variable for elevation variables for a single activity
        /// </summary>
        private class ActivityElevationVariable : ElevationVariable
        {
            #region Object Members


            /// <summary>
            /// The elevation counterpart of ActivityDistanceVariable. It is used for the average
            /// ascent and descent per activity.
            /// </summary>
            public ActivityElevationVariable(String resourceId, String id, String axisLabelResourceId, Color color)
                : base(resourceId, id, axisLabelResourceId, color)
            {
            }
            #endregion

            #region Properties
            public override string Text
            {
                get
                {
                    return base.Text + " / " + CommonResources.Text.LabelActivity;
                }
            }
            #endregion //Properties
        }

        /// <summary>
        /// A chart variable for energy correlated with single activities
        /// </summary>
        private class ActivityEnergyVariable : ChartVariableBase
        {
            #region Object Members

            /// <summary>
            /// The resource keys are empty because both Text and AxisLabel are overridden below.
            /// </summary>
            public ActivityEnergyVariable(String id, IAxisFormatter axisFormatter, Color color)
                : base("", id, "", axisFormatter, color)
            {
            }
            #endregion

            #region Properties

            public override string Text
            {
                get
                {
                    return AxisLabel;
                }
            }
            public override string AxisLabel
            {
                get
                {
                    // Joules get the kJ average label. Calories and any other unit get the
                    // calories average label. Each is followed by " / " and the activity label.
                    switch (EnergyType)
                    {
                        case Energy.Units.Calorie:
                            return CommonResources.Text.LabelAvgCalories + " / " + CommonResources.Text.LabelActivity;
                        case Energy.Units.Joule:
                            return CommonResources.Text.LabelAvgEnergyKJ + " / " + CommonResources.Text.LabelActivity;
                        default:
                            return CommonResources.Text.LabelAvgCalories + " / " + CommonResources.Text.LabelActivity;
                    }
                }
            }

            private static Energy.Units EnergyType
            {
                get
                {
                    if (ActivitiesPlugin.Instance.Application != null)
                        return ActivitiesPlugin.Instance.Application.SystemPreferences.EnergyUnits;

                    return Energy.Units.Calorie;
                }
            }

            #endregion //Properties
        }

        /// <summary>
        /// A chart variable for single activities
        /// </summary>
        private class ActivityChartVariable : ChartVariableBase
        {
            #region Object Members

            /// <summary>
            /// A generic per-activity variable with the formatter passed in. It is used for
            /// ActivityAvgTime with SecondsToTime.
            /// </summary>
            public ActivityChartVariable(String resourceId, String id, String axisLabelResourceId, IAxisFormatter axisFormatter, Color color)
                : base(resourceId, id, axisLabelResourceId, axisFormatter, color)
            {
            }
            #endregion

            #region Properties
            public override string Text
            {
                get
                {
                    return base.Text + " / " + CommonResources.Text.LabelActivity;
                }
            }

            #endregion //Properties
        }

        /// <summary>
        /// Formatter for a list of activity groups
        /// </summary>
        class GroupListFormatter : IAxisFormatter
        {

            #region Object Members

            /// <summary>
            /// The same row list FillChart plots, so x value n is labelled from row n.
            /// </summary>
            IList groups;

            public GroupListFormatter(IList groups)
            {
                this.groups = groups;
            }
            #endregion

            #region IAxisFormatter Members

            public string DiffLabel(double value, Graphics graphics)
            {
                return "";
            }

            public string TickLabel(double value, Graphics graphics)
            {
                // x values are row indexes and the cast truncates them. An index outside the list
                // gives an empty label, and so does a row that is not a GroupedActivities, such as
                // a plain activity.
                int index = (int)value;
                if ((index >= 0) && (index < groups.Count))
                    if (groups[index] is GroupedActivities)
                        return ((GroupedActivities)groups[index]).GroupName;

                return "";
            }

            public double TickValueSpacing(int minPixelSpacing, double pixelsPerValue)
            {
                // Every row gets a label when a row is wider than 66 pixels. Otherwise enough rows
                // are skipped to keep about 66 pixels between labels. For example, 20 pixels per
                // row gives ceiling(3.3) = 4, so a label every fourth row.
                if (pixelsPerValue > 66)
                    return 1;

                return (int)Math.Ceiling(66 / pixelsPerValue);
            }

            /// <summary>
            /// Tick and value labels are the same text, the group name.
            /// </summary>
            public string ValueLabel(double value, Graphics graphics)
            {
                return TickLabel(value, graphics);
            }
            #endregion
        }

        /// <summary>
        /// Formatter for a list of activities
        /// </summary>
        class ActivityListFormatter : IAxisFormatter
        {

            #region Object Members

            /// <summary>
            /// Holds the row list built for the by-activity grouping: activities sorted by start
            /// time plus the trailing totals row.
            /// </summary>
            IList activities;

            public ActivityListFormatter(IList activities)
            {
                this.activities = activities;
            }
            #endregion

            #region IAxisFormatter Members

            public string DiffLabel(double value, Graphics graphics)
            {
                return "";
            }

            public string TickLabel(double value, Graphics graphics)
            {
                // Labels each row with the activity's start date in the short date format. The
                // totals row and indexes out of range get an empty label.
                int index = (int)value;
                if ((index >= 0) && (index < activities.Count))
                    if (activities[index] is IActivity)
                        return ((IActivity)activities[index]).StartTime.ToShortDateString();

                return "";
            }

            public double TickValueSpacing(int minPixelSpacing, double pixelsPerValue)
            {
                // Uses the same 66-pixel spacing rule as GroupListFormatter. Adjacent dates may
                // not fit in a narrow chart, so rows are skipped rather than truncated.
                if (pixelsPerValue > 66)
                    return 1;

                return (int)Math.Ceiling(66 / pixelsPerValue);
            }

            public string ValueLabel(double value, Graphics graphics)
            {
                return TickLabel(value, graphics);
            }
            #endregion
        }

        /// <summary>
        /// Formatter for a labeled category list
        /// </summary>
        public class LabeledCategoryFormatter : IAxisFormatter
        {

            #region Object Members
            /// <summary>
            /// categoryLabels and keys run in parallel: label n is the text for the object at
            /// keys[n], which is also row n on the chart.
            /// </summary>
            ArrayList categoryLabels = new ArrayList();
            ArrayList keys = new ArrayList();
            /// <summary>
            /// Starts as NaN, so TruncateLabel leaves labels whole until the chart has asked for
            /// tick spacing at least once.
            /// </summary>
            double lastPPV = double.NaN;

            public LabeledCategoryFormatter(ArrayList categoryLabels, ArrayList keys)
            {
                this.categoryLabels = categoryLabels;
                this.keys = keys;
            }
            #endregion

            #region IAxisFormatter Members

            public double TickValueSpacing(int minPixelSpacing, double pixelsPerValue)
            {
                // Saves the current pixels per category for TruncateLabel. It always asks for a
                // tick on every category, so long labels are shortened instead of skipped.
                this.lastPPV = pixelsPerValue;
                return 1;
            }

            public virtual string TickLabel(double value, Graphics graphics)
            {
                // Tick labels are shortened to fit one category. ValueLabel still returns the full
                // text for other uses, such as the tooltip mentioned below.
                String label = ValueLabel(value, graphics);

                return TruncateLabel(label, graphics);
            }
            public virtual string ValueLabel(double value, Graphics graphics)
            {
                // The index is the truncated x value. Indexes outside the label list give an empty
                // string.
                int index = (int)value;
                if ((index >= 0) && (index < categoryLabels.Count))
                    return categoryLabels[index].ToString();

                return "";
            }

            public string DiffLabel(double value, Graphics graphics)
            {
                return "";
            }

            #endregion

            #region Properties
            /// <summary>
            /// The category labels, translated into strings
            /// </summary>
            public System.Collections.ArrayList CategoryLabels
            {
                get { return categoryLabels; }
            }
            /// <summary>
            /// The list of objects used to create the labelled categories being formatted
            /// </summary>
            public System.Collections.ArrayList Keys
            {
                get { return keys; }
            }
            #endregion //Properties

            #region Helper methods
            /// <summary>
            /// Truncate the label so that both the first and last characters are displayed.
            /// The maximum screen width can be represented with all the labels, or it can be
            /// completely filled with the first character of the labels.  Showing the first
            /// character is probably enough of a hint for the user to get the general idea,
            /// and hovering over the item will give a tooltip with the actual label.
            /// So we are calculating how much of the string can fit in the space of one category,
            /// and then showing as little of the string as possible beyond that.
            /// </summary>
            /// <param name="label"></param>
            /// <param name="graphics"></param>
            /// <returns></returns>
            protected string TruncateLabel(string label, Graphics graphics)
            {
                // Shortening runs only for non-empty labels and only after TickValueSpacing has
                // stored a width.
                if (label.Length > 0 && !Double.IsNaN(lastPPV))
                {
                    // Number of pixels available depends on where in the scale we are
                    int maxChars = Math.Max(1, (int)(lastPPV / 3.3));
                    // The narrower a category, the more pixels each character is allowed. Below 25
                    // pixels it is one character per 5 pixels, below 50 one per 4.2, and otherwise
                    // one per 3.3, never fewer than 1. For example, 40 pixels gives (int)(40 /
                    // 4.2) = 9 characters, and 20 pixels gives 4.
                    if (lastPPV < 25)
                        maxChars = Math.Max(1, (int)(lastPPV / 5));
                    else if (lastPPV < 50)
                        maxChars = Math.Max(1, (int)(lastPPV / 4.2));

                    // One character keeps only the first letter. A longer label keeps its first
                    // letter, "..." and its last maxChars - 2 characters, with the 2 taken off for
                    // the ellipsis. For example, maxChars 9 turns "Trail Running" into
                    // "T...Running", and maxChars 2 gives "T...". Labels that already fit are left
                    // as they are.
                    if (maxChars == 1)
                    {
                        label = label.Substring(0, 1);
                    }
                    else if (maxChars < label.Length)
                    {
                        maxChars -= 2;
                        if (maxChars > 0)
                            label = label.Substring(0, 1) + "..." + label.Substring(label.Length - maxChars);
                        else
                            label = label.Substring(0, 1) + "...";
                    }
                }
                return label;
            }
            #endregion Helper methods
        }

        /// <summary>
        /// Formatter for a category list of activities
        /// </summary>
        public class ActivityCategoryFormatter : ActivityReportChart.LabeledCategoryFormatter
        {
            #region Object Members

            /// <summary>
            /// Same truncation and spacing as LabeledCategoryFormatter. Only the text chosen for
            /// each label differs.
            /// </summary>
            public ActivityCategoryFormatter(ArrayList categoryLabels, ArrayList keys)
                : base(categoryLabels, keys)
            {
            }
            #endregion //Object Members

            #region Override methods
            /// <summary>
            /// Keeps only the text after the first colon, trimmed, so "Parent: Child" becomes
            /// "Child". The label stays whole when it has no colon, or when the colon is within its
            /// last two characters; "Running:" is unchanged.
            /// </summary>
            public override string ValueLabel(double value, System.Drawing.Graphics graphics)
            {
                String label = base.ValueLabel(value, graphics);
                int lengthLabelEnd = label.IndexOf(":");
                if ((lengthLabelEnd >= 0) && (lengthLabelEnd < label.Length - 2))
                    label = label.Substring(lengthLabelEnd + 1).Trim();

                return label;
            }

            #endregion //Override methods
        }

        #endregion


        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        private DravoVanSoftware.Common.Visuals.Chart.LineChart lineChart;

        /// <summary>Clean up any resources being used.</summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only when called from Dispose(), not from a
            // finalizer. Child controls such as lineChart are still handled by the base class.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the one chart control and docks it to fill the control. Layout is suspended while
        /// the chart is added and resumed with ResumeLayout(false), so no layout pass is forced
        /// here.
        /// </summary>
        private void InitializeComponent()
        {
            this.lineChart = new DravoVanSoftware.Common.Visuals.Chart.LineChart();
            this.SuspendLayout();
            // 
            // lineChart
            // 
            this.lineChart.BackColor = System.Drawing.Color.Transparent;
            this.lineChart.Border = (DravoVanSoftware.Common.Visuals.ControlBorder.Style)5;
            this.lineChart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lineChart.Location = new System.Drawing.Point(0, 0);
            this.lineChart.Name = "lineChart";
            this.lineChart.Size = new System.Drawing.Size(428, 392);
            this.lineChart.TabIndex = 0;
            // 
            // ActivityReportChart
            // 
            this.Controls.Add(this.lineChart);
            this.Name = "ActivityReportChart";
            this.Size = new System.Drawing.Size(428, 392);
            this.ResumeLayout(false);
        }
        #endregion


        #region Fields

        /// <summary>
        /// Stored so that the context menu and the dialogs created later use the same theme. It
        /// stays null until ThemeChanged is called.
        /// </summary>
        private ITheme theme;
        /// <summary>
        /// Maps each series on the chart to the variable it shows. It is cleared and rebuilt with
        /// the chart in SetParameters and read only by SetDataSeriesColors.
        /// </summary>
        private IDictionary<ChartDataSeries, IChartVariable> dataSeriesVariables = new Dictionary<ChartDataSeries, IChartVariable>();
        /// <summary>
        /// Starts empty, so a RefreshData call before any SetParameters leaves the chart empty
        /// rather than failing on a null list.
        /// </summary>
        private IList<IActivity> activities = new List<IActivity>();
        /// <summary>
        /// These three defaults match GetDefaultChartParameters, so a new control and a caller
        /// using the defaults describe the same chart.
        /// </summary>
        private ChartTypes chartType = ChartTypes.Bar;
        private IChartVariable valueVar = Variable.TotalDistance;
        private IChartVariable byVar = Variable.Month;
        /// <summary>
        /// Variables drawn as extra line series on right-hand axes. They are not part of the change
        /// check in SetParameters, so changing them needs a forced refresh.
        /// </summary>
        private IList<IChartVariable> secondaryCharts = new List<IChartVariable>();

        #endregion Fields


        #region Methods

        /// <summary>Constructs an ActivityReportChart</summary>
        public ActivityReportChart()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Get the list of secondary charts that should be drawn
        /// </summary>
        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<IChartVariable> SecondaryCharts
        {
            get { return secondaryCharts; }
            // Setting the list always rebuilds the chart and the menu through RefreshData. The
            // getter returns the live list, so changes made to it in place show only after the
            // next refresh.
            set
            {
                this.secondaryCharts = value;
                RefreshData();
            }
        }
        /// <summary>
        /// The menu already built keeps its old theme until RefreshChartContextMenu builds a new
        /// one, which happens on the next SetParameters or RefreshData.
        /// </summary>
        public void ThemeChanged(ITheme visualTheme)
        {
            theme = visualTheme;

            lineChart.ThemeChanged(theme);
        }

        /// <summary>
        /// Recreate the chart with the chart data.
        /// </summary>
        public void RefreshData() 
        {
            // Forcing skips the change check, so edits made inside the same activity list still
            // redraw. SetParameters returns before building the menu when there are no activities,
            // so this call makes sure the menu exists in that case too.
            SetParameters(activities, chartType, valueVar, byVar, true);
            RefreshChartContextMenu();
        }


        /// <summary>Default parameters for the chart.</summary>
        public static void GetDefaultChartParameters(out ChartTypes chartType, out IChartVariable valueVariable, out IChartVariable byVariable)
        {
            // A bar chart of total distance by month, the same values the fields start with.
            chartType = ChartTypes.Bar;
            valueVariable = Variable.TotalDistance;
            byVariable = Variable.Month;
        }

        /// <summary>Value variables that apply for the given chart type.</summary>
        public void GetValueVariables(ChartTypes type, out IList<IChartVariable> valueVariables)
        {
            // Returns the same ordered list for every chart type. The primary values come first,
            // then the per-activity averages that also work for single activities.
            valueVariables = new List<IChartVariable>();
            // Primary values that can be plotted
            valueVariables.Add(Variable.TotalDistance);
            valueVariables.Add(Variable.TotalTime);
            valueVariables.Add(Variable.NumActivities);
            valueVariables.Add(Variable.AvgPace);
            valueVariables.Add(Variable.MaxPace);
            valueVariables.Add(Variable.AvgSpeed);
            valueVariables.Add(Variable.MaxSpeed);
            valueVariables.Add(Variable.TotalAscend);
            valueVariables.Add(Variable.TotalDescend);
            valueVariables.Add(Variable.AvgHR);
            valueVariables.Add(Variable.MaxAvgHR);
            valueVariables.Add(Variable.MaxHR);
            valueVariables.Add(Variable.AvgHRPercent);
            valueVariables.Add(Variable.MaxAvgHRPercent);
            valueVariables.Add(Variable.MaxHRPercent);
            valueVariables.Add(Variable.Calories);
            valueVariables.Add(Variable.AvgCadence);
            valueVariables.Add(Variable.MaxAvgCadence);
            valueVariables.Add(Variable.MaxCadence);
			valueVariables.Add(Variable.AvgPower);
			valueVariables.Add(Variable.MaxAvgPower);
			valueVariables.Add(Variable.MaxPower);
            // Secondary values that can be used by one or many activities
            valueVariables.Add(Variable.ActivityAvgDistance);
            valueVariables.Add(Variable.ActivityAvgTime);
            valueVariables.Add(Variable.ActivityAvgAscend);
            valueVariables.Add(Variable.ActivityAvgDescend);
            valueVariables.Add(Variable.ActivityAvgCalories);
        }
        /// <summary>Group parameters that apply for the given type and value variable.</summary>
        public void GetByVariables(ChartTypes type, IChartVariable value, out IList<IChartVariable> byVariables)
        {
            // Bar charts allow all eight groupings. Fill charts allow only by activity, week,
            // month and year. ChartTypes.None gives an empty list.
            byVariables = new List<IChartVariable>();
            switch (type) {
                case ChartTypes.Bar:
                    // Date vs. Amount chart
                    byVariables.Add(Variable.ByActivity);
                    byVariables.Add(Variable.TimeOfDay);
                    byVariables.Add(Variable.DayOfWeek);
                    byVariables.Add(Variable.Week);
                    byVariables.Add(Variable.Month);
                    byVariables.Add(Variable.Year);
                    byVariables.Add(Variable.Location);
                    byVariables.Add(Variable.Category);
                    break;
                case ChartTypes.Fill:
                    byVariables.Add(Variable.ByActivity);
                    byVariables.Add(Variable.Week);
                    byVariables.Add(Variable.Month);
                    byVariables.Add(Variable.Year);
                    break;
            }
        }

        /// <summary>Find the chart variable with the given Id.</summary>
        public static IChartVariable VariableForId(String id)
        {
            // Returns null for an Id that is not registered, so callers must check for null. The
            // registry holds both value and grouping variables, so one lookup serves both kinds.
            if (Variable.VariableRegistry.ContainsKey(id))
                return Variable.VariableRegistry[id];

            return null;
        }

        /// <summary>Sets chart parameters and (re)fills the chart.</summary>
        public void SetParameters(IList<IActivity> activities, ChartTypes chartType, IChartVariable valueVariable, IChartVariable byVariable)
        {
            // Not forced: the chart is rebuilt only when the activities, chart type or either
            // variable differ from the stored ones.
            SetParameters(activities, chartType, valueVariable, byVariable, false);
        }
        /// <summary>Sets chart parameters and (re)fills the chart.</summary>
        public void SetParameters(IList<IActivity> activities, ChartTypes chartType, IChartVariable valueVariable, IChartVariable byVariable, IList<IChartVariable> secondaryVariables)
        {
            // Replaces the secondary list and forces a rebuild, because the change check does not
            // look at secondary variables.
            this.secondaryCharts = secondaryVariables;
            SetParameters(activities, chartType, valueVariable, byVariable, true);
        }
        #endregion Methods


        #region Image support
        public void SaveToImage()
        {
            // The dialog's folder, size choice and custom size are static, so they carry over from
            // the last accepted save.
            SaveChartImage saveForm = new SaveChartImage();
            saveForm.ThemeChanged(theme);
            // The default file name is the chart title, placed in the remembered folder.
            saveForm.SetFilename(ChartTitle);

            // The image is written only when the user confirms. Its size is looked up in the
            // dialog's size table by the chosen size type.
            if (saveForm.ShowDialog() == DialogResult.OK)
                lineChart.SaveImage(saveForm.ImageSizes[saveForm.ImageSize], saveForm.FileName, saveForm.ImageFormat);
        }
        public void FitToWindow()
        {
            // The same chart call SetParameters makes after a rebuild, but with false instead of
            // true.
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


        /// <summary>
        /// Renders the chart at its current on-screen size into a 24-bit RGB bitmap and puts that
        /// bitmap on the clipboard.
        /// </summary>
        public void CopyToClipboard()
        {
            // Get the image and put it in the clipboard
            Bitmap lineChartImage = new Bitmap(lineChart.Width, lineChart.Height, PixelFormat.Format24bppRgb);
            lineChart.DrawToBitmap(lineChartImage, new Rectangle(0, 0, lineChartImage.Width, lineChartImage.Height));
            Clipboard.SetImage(lineChartImage);
        }
        #endregion Image support

        #region Secondary chart support

        /// <summary>Choose more charts.</summary>
        public void SelectMoreCharts()
        {
            // The current secondary variables are preselected in the dialog by Id.
            IList<String> selectedSecondaryVars = new List<String>();
            foreach (IChartVariable var in CompatibleSecondaryChartVariables)
                selectedSecondaryVars.Add(var.Id);

            // The dialog offers every secondary variable allowed for the current chart type. For
            // ChartTypes.None that is none.
            IList<IListColumnDefinition> availableColumns = AllSecondaryColumns;
            // On OK the returned Ids are mapped back to variables in the order the user chose. An
            // Id that matches no variable is dropped.
            if (SelectMoreCharts(availableColumns, ref selectedSecondaryVars))
            {
                IList<IChartVariable> secondaryVars = new List<IChartVariable>();
                foreach (String id in selectedSecondaryVars)
                {
                    // A linear search for each selected Id, over at most the 27 variables
                    // AllSecondaryVariables returns.
                    foreach (IChartVariable var in AllSecondaryVariables)
                    {
                        if (var.Id == id)
                        {
                            secondaryVars.Add(var);
                            break;
                        }
                    }
                }
                // Assigned through the property so that the chart is rebuilt with the new series.
                SecondaryCharts = secondaryVars;
            }
        }

        #endregion Secondary chart support


        #region Private methods and context menu support

        /// <summary>
        /// The context menu handlers only forward to the public commands, so the menu and outside
        /// callers run the same code.
        /// </summary>
        private void lineChart_ContextMenu_ShowMoreCharts(object sender, EventArgs e)
        {
            SelectMoreCharts();
        }

        private void lineChart_ContextMenu_SaveImage(object sender, EventArgs e)
        {
            SaveToImage();
        }

        private void lineChart_ContextMenu_CenterChart(object sender, EventArgs e)
        {
            FitToWindow();
        }

        private void lineChart_ContextMenu_Copy(object sender, EventArgs e)
        {
            CopyToClipboard();
        }

        /// <summary>
        /// A list that is reference-equal to the stored one counts as unchanged even if its
        /// contents were edited, which is why RefreshData forces a rebuild. Otherwise the lists
        /// differ when the counts differ or when any activity is missing from the old set. Order is
        /// ignored.
        /// </summary>
        private bool ActivitiesChanged(IList<IActivity> activities)
        {
            if (this.activities == activities)
                return false;

            if (this.activities.Count != activities.Count)
                return true;

            // Built from the stored list as a lookup set. The stored list must not hold the same
            // activity twice, because Dictionary.Add throws on a duplicate key.
            IDictionary<IActivity, IActivity> oldActivities = new Dictionary<IActivity, IActivity>();
            foreach (IActivity activity in this.activities)
                oldActivities.Add(activity, activity);

            foreach (IActivity activity in activities)
                if (!oldActivities.ContainsKey(activity))
                    return true;

            return false;
        }
        /// <summary>
        /// Used as the default file name for saved images. It is the value text, " / " and the
        /// grouping text, or empty when either variable is null.
        /// </summary>
        private String ChartTitle
        {
            get
            {
                if ((valueVar != null) && (byVar != null))
                    return valueVar.Text + " / " + byVar.Text;
                return "";
            }
        }

        /// <summary>
        /// Update the chart with the list of daily totals.
        /// </summary>
        private void SetParameters(IList<IActivity> activities, ChartTypes chartType, IChartVariable valueVariable, IChartVariable byVariable, bool bForceRefresh)
        {
            // Returns early only when not forced and nothing differs. Variables are compared by
            // reference, so callers should pass the shared Variable instances, for example from
            // VariableForId, for an unchanged setup to be recognised.
            if (!bForceRefresh && !ActivitiesChanged(activities) &&
               (this.chartType == chartType && valueVar == valueVariable && byVar == byVariable))
                return;

            try
            {
                // State is stored before drawing, so later change checks and RefreshData use these
                // values even if filling the chart throws.
                this.activities = activities;
                this.chartType = chartType;
                this.valueVar = valueVariable;
                this.byVar = byVariable;

                // BeginUpdate is paired with EndUpdate in the finally block. The chart leaves
                // update mode even on the early return for an empty list or on an exception.
                lineChart.BeginUpdate();
                lineChart.DataSeries.Clear();
                dataSeriesVariables.Clear();
                // Right-hand axes are cleared because FillChart adds a new one for each secondary
                // series on every rebuild.
                lineChart.YAxisRight.Clear();

                // With no activities the chart stays empty. This return still runs the finally
                // block but skips RefreshChartContextMenu below.
                if (activities.Count == 0)
                    return;
                
                // ChartTypes.None adds no series, but it still goes on to coloring and autozoom.
                switch (chartType)
                {
                    case ChartTypes.Bar:
                        FillChart(activities, valueVariable, byVariable, ChartDataSeries.Type.Bar);
                        break;
                    case ChartTypes.Fill:
                        FillChart(activities, valueVariable, byVariable, ChartDataSeries.Type.Fill);
                        break;
                }
                // Colors are applied only after all series exist, because SetDataSeriesColors
                // walks dataSeriesVariables.
                SetDataSeriesColors();
                lineChart.AutozoomToData(true);
            }
            finally
            {
                lineChart.EndUpdate();
            }
            RefreshChartContextMenu();
        }

        private void FillChart(IList<IActivity> activities, IChartVariable valueVariable, IChartVariable byVariable, ChartDataSeries.Type dataChartType)
        {
            // Only a DiscreteVariable grouping draws anything; any other by-variable leaves the
            // chart empty. The loops below stop one short of the last row, so the row list is
            // expected to end with a row that is not plotted.
            if (byVariable is DiscreteVariable)
            {
                // Create the activity groups to use as data points
                IList groups = new ArrayList();
                switch (((DiscreteVariable)byVariable).ActivityGroupBy)
                {
                    // One row per activity, copied into an ArrayList and sorted by start time with
                    // ActivityComparer. An empty totals row is then appended as the last row, the
                    // one that FillDataSeries and the label loop leave out.
                    case GroupedActivities.GroupBy.None:
                        ArrayList list = new ArrayList();
                        foreach (IActivity activity in activities)
                            list.Add(activity);
                        list.Sort(ActivityComparer.Create(ActivitiesPlugin.Instance.Application.Logbook, ActivityComparer.Columns.StartTime.ToString(), true));
                        list.Add(GroupedActivities.CreateTotalsRow((IActivityCategory)null, new IActivity[0]));
                        groups = list;
                        break;
                    default:
                        // Any real grouping is done by GroupItems with no category and the default
                        // comparer. The result is used as a non-generic IList, like the None case.
                        groups = (IList)GroupedActivities.GroupItems((IActivityCategory)null, activities, ((DiscreteVariable)byVariable).ActivityGroupBy, ActivityComparer.Default());
                        break;
                }

                // With one row or fewer there is nothing to plot, because the last row is always
                // skipped. For example, two activities grouped by activity give three rows,
                // plotted at x = 0 and x = 1.
                if (groups.Count > 1)
                {
                    // Create the primary chart data series
                    ChartDataSeries dataSeries = new ChartDataSeries(lineChart, lineChart.YAxis);
                    dataSeries.ChartType = dataChartType;
                    FillDataSeries(dataSeries, valueVariable, dataChartType, groups);
                    // Exception to transparency rule:  don't draw a line that doesn't touch any data.
                    if (dataSeries.Points.Count > 0)
                    {
                        // Secondary series, the x-axis formatter and the x-axis settings are set
                        // up only when the primary series has at least one point. An all-NaN bar
                        // series leaves the chart blank.
                        lineChart.DataSeries.Add(dataSeries);
                        dataSeriesVariables.Add(dataSeries, valueVariable);

                        // Create the secondary chart(s), if any
                        foreach (IChartVariable secondaryVar in secondaryCharts)
                        {
                            // Each secondary variable gets its own right-hand axis, so values on
                            // different scales each keep their own range. The axis is attached
                            // only if its series has points.
                            IAxis yAxis = new RightVerticalAxis(lineChart);
                            ChartDataSeries secondarySeries = new ChartDataSeries(lineChart, yAxis);
                            // Secondary series are always lines, whatever the primary type.
                            // FillDataSeries therefore plots their missing values as 0.
                            secondarySeries.ChartType = ChartDataSeries.Type.Line;

                            FillDataSeries(secondarySeries, secondaryVar, ChartDataSeries.Type.Line, groups);
                            // Exception to transparency rule:  don't draw a line that doesn't touch any data.
                            if (secondarySeries.Points.Count > 0)
                            {
                                lineChart.DataSeries.Add(secondarySeries);
                                dataSeriesVariables.Add(secondarySeries, secondaryVar);
                                this.lineChart.YAxisRight.Add(yAxis);
                            }
                        }

                        // Label each bar
                        if ((byVariable.Id == Variable.Week.Id) ||
                            (byVariable.Id == Variable.Month.Id))
                        {
                            // Week and Month rows use GroupListFormatter, which thins labels by
                            // pixel spacing instead of truncating them. The by-activity grouping
                            // labels rows by start date. Every other grouping uses a category
                            // formatter that labels every row and shortens labels to fit.
                            lineChart.XAxis.Formatter = new GroupListFormatter(groups);
                        }
                        else if (((DiscreteVariable)byVariable).ActivityGroupBy == GroupedActivities.GroupBy.None)
                        {
                            lineChart.XAxis.Formatter = new ActivityListFormatter(groups);
                        }
                        else
                        {
                            // Labels and keys leave out the last row, so label n matches row n and
                            // point x = n. Every row here must be a GroupedActivities, or the cast
                            // throws.
                            ArrayList labels = new ArrayList();
                            ArrayList keys = new ArrayList();
                            for (Int32 iGroup = 0; iGroup < groups.Count - 1; ++iGroup)
                            {
                                GroupedActivities group = (GroupedActivities)groups[iGroup];
                                labels.Add(group.GroupName);
                                keys.Add(group);
                            }
                            // Category labels go through ActivityCategoryFormatter, which keeps
                            // only the text after a colon. The other groupings use the plain
                            // category formatter.
                            if (byVariable.Id == Variable.Category.Id)
                                lineChart.XAxis.Formatter = new ActivityCategoryFormatter(labels, keys);
                            else
                                lineChart.XAxis.Formatter = new LabeledCategoryFormatter(labels, keys);
                        }
                        // Group labels take the place of an axis title. ChartLines is on for fill
                        // charts and off for bar charts.
                        lineChart.XAxis.Label = "";
                        lineChart.XAxis.ChartLines = (dataChartType != ChartDataSeries.Type.Bar);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the value axis label and formatter from the variable, then adds one point per row
        /// at x = row index, leaving out the last row. Rows that are neither GroupedActivities nor
        /// IActivity stay NaN.
        /// </summary>
        private static void FillDataSeries(ChartDataSeries dataSeries, IChartVariable valueVariable, ChartDataSeries.Type dataChartType, System.Collections.IList rows)
        {
            dataSeries.ValueAxis.Label = valueVariable.AxisLabel;
            dataSeries.ValueAxis.Formatter = valueVariable.AxisFormatter;
            for (int index = 0; index < rows.Count - 1; ++index)
            {
                float x = index;
                float y = float.NaN;
                if (rows[index] is GroupedActivities)
                {
                    GroupedActivities totalsGroup = (GroupedActivities)rows[index];
                    // Distance and elevation units are read from the selected category filter, the
                    // same source the variable labels use, so values and axis text agree.
                    y = GetYValue(totalsGroup, valueVariable, ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter.DistanceUnits, ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter.ElevationUnits);
                }
                else if (rows[index] is IActivity)
                {
                    IActivity activity = (IActivity)rows[index];
                    y = GetYValue(activity, valueVariable, ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter.DistanceUnits, ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter.ElevationUnits);
                }
                // Filled areas and lines always need a value to show.  So if there's no value, show 0.
                if (dataChartType == ChartDataSeries.Type.Fill || dataChartType == ChartDataSeries.Type.Line)
                {
                    if (Single.IsNaN(y))
                        y = 0;
                }
                // Only bar series can reach this point with NaN. Those rows are left out, which
                // leaves a gap at that x instead of a zero bar.
                if (!Single.IsNaN(y))
                    dataSeries.Points.Add(x, new PointF(x, y));
            }
            // Shorten bar charts, which get an extra data point at the end for their bar height
            // Or narrow bar charts, which don't have as much padding on left and right
            if (dataChartType == ChartDataSeries.Type.Bar)
                dataSeries.XMin = -0.5f;
            // XMax = rows.Count - 1.5 puts the right edge half a unit past the last plotted x,
            // which is rows.Count - 2. Bars also get XMin = -0.5, so the first bar is centred on
            // 0. For example, 5 rows plot x = 0 to 3 and span -0.5 to 3.5.
            dataSeries.XMax = rows.Count - 1.5f;
        }

        /// <summary>
        /// Sums distance and time only over activities where both are positive. For example, 10 km
        /// in 3000 s plus a 5 km activity with no time gives 10000 m and 3000 s. An empty group or
        /// one with no such activity gives zero totals.
        /// </summary>
        private static void GetDistanceTimeTotals(GroupedActivities group, out double totalMeters, out TimeSpan totalTime)
        {
            totalMeters = 0.0;
            totalTime = TimeSpan.Zero;
            foreach (IActivity activity in group.AllContainedItems)
            {
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                double meters = info.DistanceMeters;
                TimeSpan time = info.Time;
                // Exclude activities that have no distance or time
                // This is especially noticeable on the Date vs. Duration charts, where
                // the length of the time axis is being artificially stretched by all the zero-time
                // activities at the ends of each year/month/activity
                if (meters > 0 && time.TotalSeconds > 0)
                {
                    totalMeters += meters;
                    totalTime += time;
                }
            }
        }

        /// <summary>
        /// Return the Y value for the given activity group and value variable type
        /// </summary>
        private static float GetYValue(GroupedActivities group, IChartVariable valueVariable, Length.Units distanceUnits, Length.Units elevationUnits)
        {
            // Starts as NaN. Any Id with no matching branch below, grouping variables included,
            // returns NaN: bar charts leave it out and fill or line charts draw it as 0.
            float y = Single.NaN;
            if (valueVariable.Id == Variable.TotalDistance.Id)
            {
                // Total distance uses the group's own distance, which includes activities without
                // time. Only the average pace and speed branches filter through
                // GetDistanceTimeTotals.
                y = (float)Length.Convert(group.DistanceMeters, Length.Units.Meter, distanceUnits);
            }
            else if (valueVariable.Id == Variable.TotalTime.Id)
            {
                // Time is in seconds so that the SecondsToTime formatter of the time variables can
                // show it.
                y = (float)group.Time.TotalSeconds;
            }
            else if (valueVariable.Id == Variable.NumActivities.Id)
            {
                y = group.AllContainedItems.Count;
            }
            else if (valueVariable.Id == Variable.AvgPace.Id)
            {
                // Pace is seconds per display distance unit. Length.Convert(1, Meter, units) is
                // units per meter; its inverse is meters per unit, which is divided by meters per
                // second. For example, 10000 m in 3000 s is 3.333 m/s; for kilometres that is 1000
                // / 3.333 = 300 s, or 5:00.
                double meters = 0.0;
                TimeSpan time = TimeSpan.Zero;
                GetDistanceTimeTotals(group, out meters, out time);

                // Exclude activities that have no distance or time
                if (time.TotalSeconds > 0)
                {
                    double metersPerSec = meters / time.TotalSeconds;
                    if (metersPerSec > 0)
                        y = (float)((1 / Length.Convert(1, Length.Units.Meter, distanceUnits)) / metersPerSec);
                }
            }
            else if (valueVariable.Id == Variable.MaxPace.Id)
            {
                // NaN and zero fastest speeds are left as NaN, which also avoids dividing by zero
                // in the pace formula.
                double metersPerSec = group.FastestAverageSpeedMetersPerSecond;
                // Exclude activities that have no distance or time
                if ((double.IsNaN(metersPerSec) == false) && (metersPerSec > 0))
                    y = (float)((1 / Length.Convert(1, Length.Units.Meter, distanceUnits)) / metersPerSec);
            }
            else if (valueVariable.Id == Variable.AvgSpeed.Id)
            {
                // Meters per second × 3600 × display units per meter gives display units per hour.
                // For example, 3.333 × 3600 × 0.001 = 12 km/h. Unlike pace, zero distance with
                // positive time gives 0, not NaN.
                double meters = 0.0;
                TimeSpan time = TimeSpan.Zero;
                GetDistanceTimeTotals(group, out meters, out time);

                // Exclude activities that have no distance or time
                if (time.TotalSeconds > 0)
                {
                    double metersPerSec = meters / time.TotalSeconds;
                    y = (float)(metersPerSec * 3600 * Length.Convert(1, Length.Units.Meter, distanceUnits));
                }
            }
            else if (valueVariable.Id == Variable.MaxSpeed.Id)
            {
                // Only NaN is excluded here; a zero fastest speed plots as 0.
                double metersPerSec = group.FastestAverageSpeedMetersPerSecond;
                // Exclude activities that have no distance or time
                if (double.IsNaN(metersPerSec) == false)
                    y = (float)(metersPerSec * 3600 * Length.Convert(1, Length.Units.Meter, distanceUnits));
            }
            else if (valueVariable.Id == Variable.TotalAscend.Id)
            {
                // Ascent uses the climb zone chosen in ActivityChartBase and is converted from
                // meters into the filter's elevation units.
                y = (float)Length.Convert(group.TotalAscendingMeters(ActivityChartBase.SelectedClimbZone), Length.Units.Meter, elevationUnits);
            }
            else if (valueVariable.Id == Variable.TotalDescend.Id)
            {
                // The value from TotalDescendingMeters is negated before conversion. The
                // per-activity version does the same, so both kinds of row share one sign.
                y = (float)Length.Convert(-group.TotalDescendingMeters(ActivityChartBase.SelectedClimbZone), Length.Units.Meter, elevationUnits);
            }
            else if (valueVariable.Id == Variable.AvgHR.Id)
            {
                // Heart rate, cadence and power values are used as the group gives them, with no
                // unit conversion.
                y = group.AverageHeartRate;
            }
            else if (valueVariable.Id == Variable.MaxAvgHR.Id)
            {
                y = group.MaximumAverageHeartRate;
            }
            else if (valueVariable.Id == Variable.MaxHR.Id)
            {
                y = group.MaximumHeartRate;
            }
            else if (valueVariable.Id == Variable.Calories.Id)
            {
                // Calorie totals are converted into the system energy unit, the same unit that
                // EnergyVariable's label shows.
                y = (float)Energy.Convert(group.TotalCalories, Energy.Units.Calorie, ActivitiesPlugin.Instance.Application.SystemPreferences.EnergyUnits);
            }
            else if (valueVariable.Id == Variable.AvgCadence.Id)
            {
                y = group.AverageCadence;
            }
            else if (valueVariable.Id == Variable.MaxAvgCadence.Id)
            {
                y = group.MaximumAverageCadence;
            }
            else if (valueVariable.Id == Variable.MaxCadence.Id)
            {
                y = group.MaximumCadence;
            }
            else if (valueVariable.Id == Variable.AvgPower.Id)
            {
                y = group.AveragePower;
            }
            else if (valueVariable.Id == Variable.MaxAvgPower.Id)
            {
                y = group.MaximumAveragePower;
            }
            else if (valueVariable.Id == Variable.MaxPower.Id)
            {
                y = group.MaximumPower;
            }
            else if (valueVariable.Id == Variable.AvgHRPercent.Id)
            {
                // Percentages come from HeartRate.ToPercent, using the logbook athlete and the
                // percent type held by ActivityChartBase. This is the same preference that
                // HeartRatePercentVariable reads for its label.
                y = HeartRate.ToPercent(group.AverageHeartRate, ActivityChartBase.LogbookAthlete, ActivityChartBase.HeartRatePercentType);
            }
            else if (valueVariable.Id == Variable.MaxAvgHRPercent.Id)
            {
                y = HeartRate.ToPercent(group.MaximumAverageHeartRate, ActivityChartBase.LogbookAthlete, ActivityChartBase.HeartRatePercentType);
            }
            else if (valueVariable.Id == Variable.ActivityAvgDistance.Id)
            {
                // Averages only over activities with positive distance. For example, 30 km over 3
                // activities with distance and 1 without gives 10 km. When none has distance, y
                // stays at the total.
                y = (float)Length.Convert(group.DistanceMeters, Length.Units.Meter, distanceUnits);
                // Convert to activity averages
                float numActivities = 0.0f;
                foreach (IActivity activity in group.AllContainedItems)
                    if (ActivityInfoCache.Instance.GetInfo(activity).DistanceMeters > 0)
                        ++numActivities;
                if (numActivities > 0)
                    y = y / numActivities;
            }
            else if (valueVariable.Id == Variable.ActivityAvgTime.Id)
            {
                // Counts only activities with positive time. For example, 9000 s over 3 timed
                // activities gives 3000 s per activity.
                y = (float)group.Time.TotalSeconds;
                // Convert to activity averages
                float numActivities = 0.0f;
                foreach (IActivity activity in group.AllContainedItems)
                    if (ActivityInfoCache.Instance.GetInfo(activity).Time.TotalSeconds > 0)
                        ++numActivities;
                if (numActivities > 0)
                    y = y / numActivities;
            }
            else if (valueVariable.Id == Variable.ActivityAvgAscend.Id)
            {
                // The ascent total is divided by the number of activities with positive distance,
                // the same count used for the average distance.
                y = (float)Length.Convert(group.TotalAscendingMeters(ActivityChartBase.SelectedClimbZone), Length.Units.Meter, elevationUnits);
                // Convert to activity averages
                float numActivities = 0.0f;
                foreach (IActivity activity in group.AllContainedItems)
                    if (ActivityInfoCache.Instance.GetInfo(activity).DistanceMeters > 0)
                        ++numActivities;
                if (numActivities > 0)
                    y = y / numActivities;
            }
            else if (valueVariable.Id == Variable.ActivityAvgDescend.Id)
            {
                // Like the average ascent, the average descent is divided by the number of
                // activities with positive distance.
                y = (float)Length.Convert(-group.TotalDescendingMeters(ActivityChartBase.SelectedClimbZone), Length.Units.Meter, elevationUnits);
                // Convert to activity averages
                float numActivities = 0.0f;
                foreach (IActivity activity in group.AllContainedItems)
                    if (ActivityInfoCache.Instance.GetInfo(activity).DistanceMeters > 0)
                        ++numActivities;
                if (numActivities > 0)
                    y = y / numActivities;
            }
            else if (valueVariable.Id == Variable.ActivityAvgCalories.Id)
            {
                // Averages in calories first, counting activities whose TotalCalories is positive,
                // then converts once into the energy unit. For example, 1500 over 3 counted
                // activities gives 500 before conversion.
                y = (float)group.TotalCalories;
                // Convert to activity averages
                float numActivities = 0.0f;
                foreach (IActivity activity in group.AllContainedItems)
                    if (activity.TotalCalories > 0)
                        ++numActivities;
                if (numActivities > 0)
                    y = y / numActivities;
                y = (float)Energy.Convert(y, Energy.Units.Calorie, ActivitiesPlugin.Instance.Application.SystemPreferences.EnergyUnits);
            }
            return y;
        }

        /// <summary>
        /// Return the Y value for the given activity and value variable type
        /// </summary>
        private static float GetYValue(IActivity activity, IChartVariable valueVariable, Length.Units distanceUnits, Length.Units elevationUnits)
        {
            // Each activity is its own row here. A total and its per-activity average share a
            // branch, and "max average" and "max" variables both use the activity's maximum.
            ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
            Single y = Single.NaN;
            // Distance is converted from meters into the passed distance units, the same as for
            // groups.
            if (valueVariable.Id == Variable.TotalDistance.Id || 
                valueVariable.Id == Variable.ActivityAvgDistance.Id)
            {
                y = (float)Length.Convert(info.DistanceMeters, Length.Units.Meter, distanceUnits);
            }
            else if (valueVariable.Id == Variable.TotalTime.Id ||
                valueVariable.Id == Variable.ActivityAvgTime.Id)
            {
                y = (float)info.Time.TotalSeconds;
            }
            else if (valueVariable.Id == Variable.NumActivities.Id)
            {
                // Each activity row counts as one activity.
                y = 1;
            }
            else if (valueVariable.Id == Variable.AvgPace.Id)
            {
                // Exclude activities that have no distance or time
                if (info.Time.TotalSeconds > 0)
                {
                    // The same pace formula as for groups, over this one activity. Zero time or
                    // zero distance leaves the value NaN.
                    double metersPerSec = info.DistanceMeters / info.Time.TotalSeconds;
                    if (metersPerSec > 0)
                        y = (float)((1 / Length.Convert(1, Length.Units.Meter, distanceUnits)) / metersPerSec);
                }
            }
            else if (valueVariable.Id == Variable.MaxPace.Id)
            {
                double metersPerSec = info.FastestSpeedMetersPerSecond;
                // Exclude activities that have no distance or time
                if ((double.IsNaN(metersPerSec) == false) && (metersPerSec > 0))
                    y = (float)((1 / Length.Convert(1, Length.Units.Meter, distanceUnits)) / metersPerSec);
            }
            else if (valueVariable.Id == Variable.AvgSpeed.Id)
            {
                // Exclude activities that have no distance or time
                if (info.Time.TotalSeconds > 0)
                {
                    // Speed in display units per hour: meters per second × 3600 × display units
                    // per meter.
                    double metersPerSec = info.DistanceMeters / info.Time.TotalSeconds;
                    y = (float)metersPerSec;
                    y = (float)(y * 3600 * Length.Convert(1, Length.Units.Meter, distanceUnits));
                }
            }
            else if (valueVariable.Id == Variable.MaxSpeed.Id)
            {
                double metersPerSec = info.FastestSpeedMetersPerSecond;
                // Exclude activities that have no distance or time
                if (double.IsNaN(metersPerSec) == false)
                    y = (float)(metersPerSec * 3600 * Length.Convert(1, Length.Units.Meter, distanceUnits));
            }
            else if (valueVariable.Id == Variable.TotalAscend.Id || valueVariable.Id == Variable.ActivityAvgAscend.Id)
            {
                y = (float)Length.Convert(info.TotalAscendingMeters(ActivityChartBase.SelectedClimbZone), Length.Units.Meter, elevationUnits);
            }
            else if (valueVariable.Id == Variable.TotalDescend.Id || 
                     valueVariable.Id == Variable.ActivityAvgDescend.Id)
            {
                y = (float)Length.Convert(-info.TotalDescendingMeters(ActivityChartBase.SelectedClimbZone), Length.Units.Meter, elevationUnits);
            }
            else if (valueVariable.Id == Variable.AvgHR.Id)
            {
                y = info.AverageHeartRate;
            }
            else if (valueVariable.Id == Variable.MaxAvgHR.Id ||
                     valueVariable.Id == Variable.MaxHR.Id)
            {
                y = info.MaximumHeartRate;
            }
            else if (valueVariable.Id == Variable.Calories.Id ||
                     valueVariable.Id == Variable.ActivityAvgCalories.Id)
            {
                // Uses the activity's own TotalCalories rather than the info cache, converted into
                // the system energy unit.
                y = (float)Energy.Convert(activity.TotalCalories, Energy.Units.Calorie, ActivitiesPlugin.Instance.Application.SystemPreferences.EnergyUnits);
            }
            else if (valueVariable.Id == Variable.AvgCadence.Id)
            {
                y = info.AverageCadence;
            }
            else if (valueVariable.Id == Variable.MaxAvgCadence.Id ||
                     valueVariable.Id == Variable.MaxCadence.Id)
            {
                y = info.MaximumCadence;
            }
			else if (valueVariable.Id == Variable.AvgPower.Id)
			{
				y = info.AveragePower;
			}
			else if (valueVariable.Id == Variable.MaxAvgPower.Id ||
					 valueVariable.Id == Variable.MaxPower.Id)
			{
				y = info.MaximumPower;
			}
			else if (valueVariable.Id == Variable.AvgHRPercent.Id)
			{
				y = HeartRate.ToPercent(info.AverageHeartRate, ActivityChartBase.LogbookAthlete, ActivityChartBase.HeartRatePercentType);
			}
			else if (valueVariable.Id == Variable.MaxAvgHRPercent.Id ||
					 valueVariable.Id == Variable.MaxHRPercent.Id)
			{
				y = HeartRate.ToPercent(info.MaximumHeartRate, ActivityChartBase.LogbookAthlete, ActivityChartBase.HeartRatePercentType);
			}
            return y;
        }

        /// <summary>(Re)create context menu.</summary>
        protected void RefreshChartContextMenu()
        {
            // A new menu is built on every call so that it uses the current theme. The items are
            // more charts, fit to window, a separator, save image and copy, each wired to the
            // handlers above.
            lineChart.ContextMenuStrip = new STContextMenu(theme);
            lineChart.ContextMenuStrip.Items.Add(new ToolStripMenuItem(Properties.Resources.Common_Action_ShowMoreCharts, Properties.Resources.Image_16_Chart, new System.EventHandler(lineChart_ContextMenu_ShowMoreCharts)));
            lineChart.ContextMenuStrip.Items.Add(new ToolStripMenuItem(Properties.Resources.Common_Action_FitToWindow, Properties.Resources.Image_16_CenterChart, new System.EventHandler(lineChart_ContextMenu_CenterChart)));
            lineChart.ContextMenuStrip.Items.Add(new ToolStripSeparator());
            lineChart.ContextMenuStrip.Items.Add(new ToolStripMenuItem(Properties.Resources.Common_Action_SaveImage + "...", CommonResources.Images.Save16, new System.EventHandler(lineChart_ContextMenu_SaveImage)));
            lineChart.ContextMenuStrip.Items.Add(new ToolStripMenuItem(CommonResources.Text.ActionCopy, CommonResources.Images.DocumentCopy16, new System.EventHandler(lineChart_ContextMenu_Copy)));
        }
        /// <summary>Apply each chart variable's color to its data series.</summary>
        protected void SetDataSeriesColors()
        {
            foreach (KeyValuePair<ChartDataSeries, IChartVariable> dataSeriesVariable in dataSeriesVariables)
            {
                ChartDataSeries dataSeries = dataSeriesVariable.Key;
                IChartVariable var = dataSeriesVariable.Value;
                Color color = var.Color;
                dataSeries.LineColor = color;
                dataSeries.ValueAxis.LabelColor = color;
                if (dataSeries.ValueAxis == lineChart.YAxis)
                {
                    dataSeries.FillColor = Color.FromArgb(60, color);
                    dataSeries.SelectedColor = Color.FromArgb(130, color);
                }
                else
                {
                    // Right axis is the secondary axis
                    dataSeries.LineWidth = 1.5f;
                }
            }
        }

        /// <summary>Get the list of value variables that are used as secondary charts</summary>
        IList<IChartVariable> CompatibleSecondaryChartVariables
        {
            get
            {
                // Returns the current secondary list itself. SelectMoreCharts uses it only to
                // preselect Ids.
                return secondaryCharts;
            }
        }

        /// <summary>Get the list of all possible secondary chart variables based on the current chart settings</summary>
        IList<IChartVariable> AllSecondaryVariables
        {
            get
            {
                // Bar and fill charts get the same 27 variables as GetValueVariables.
                // ChartTypes.None gets an empty list, so no secondary chart can be chosen.
                IList<IChartVariable> variables = new List<IChartVariable>();

                if (chartType == ChartTypes.Bar || 
                    chartType == ChartTypes.Fill)
                {
                    variables.Add(Variable.TotalDistance);
                    variables.Add(Variable.TotalTime);
                    variables.Add(Variable.NumActivities);
                    variables.Add(Variable.AvgPace);
                    variables.Add(Variable.MaxPace);
                    variables.Add(Variable.AvgSpeed);
                    variables.Add(Variable.MaxSpeed);
                    variables.Add(Variable.TotalAscend);
                    variables.Add(Variable.TotalDescend);
                    variables.Add(Variable.AvgHR);
                    variables.Add(Variable.MaxAvgHR);
                    variables.Add(Variable.MaxHR);
                    variables.Add(Variable.AvgHRPercent);
                    variables.Add(Variable.MaxAvgHRPercent);
                    variables.Add(Variable.MaxHRPercent);
                    variables.Add(Variable.Calories);
                    variables.Add(Variable.AvgCadence);
                    variables.Add(Variable.MaxAvgCadence);
                    variables.Add(Variable.MaxCadence);
					variables.Add(Variable.AvgPower);
					variables.Add(Variable.MaxAvgPower);
					variables.Add(Variable.MaxPower);
                    variables.Add(Variable.ActivityAvgDistance);
                    variables.Add(Variable.ActivityAvgTime);
                    variables.Add(Variable.ActivityAvgAscend);
                    variables.Add(Variable.ActivityAvgDescend);
                    variables.Add(Variable.ActivityAvgCalories);
                }

                return variables;
            }
        }

        /// <summary>Get the list of columns the user can choose to display.</summary>
        IList<IListColumnDefinition> AllSecondaryColumns
        {
            get
            {
                // Each variable becomes a dialog column keyed by its Id, so SelectMoreCharts can
                // map the selected Ids back to variables.
                IList<IListColumnDefinition> columns = new List<IListColumnDefinition>();
                foreach (IChartVariable variable in AllSecondaryVariables)
                    columns.Add(new ListItemInfo(
                        variable.Id,
                        variable.Text,
                        null,
                        1, StringAlignment.Center));

                return columns;
            }
        }

        /// <summary>Lets user choose a different set of charts.</summary>
        /// <param name="secondaryColumnsAvailable">All columns available for display</param>
        /// <param name="selectedIds">Active columns, ordered by user preference. Return selected columns.</param>
        /// <returns>If user accepted the changes</returns>
        protected bool SelectMoreCharts(ICollection<IListColumnDefinition> secondaryColumnsAvailable, ref IList<String> selectedIds)
        {
            // Zero selections are allowed, so the user can remove every secondary chart.
            // selectedIds is replaced only on OK; otherwise it is left as it was passed in.
            Common.Visuals.Forms.ListSettingsDialog lc = new Common.Visuals.Forms.ListSettingsDialog();
            lc.Text = Properties.Resources.Common_Label_ChartDetails;
            lc.ThemeChanged(theme);
            lc.AllowFixedColumnSelect = false;
            lc.AllowZeroSelected = true;
            lc.SelectedItemListLabel = Properties.Resources.UI_Controls_Chart_SelectMoreCharts_SelectedItems_Text;
            lc.AddButtonLabel = Properties.Resources.UI_Controls_Chart_SelectMoreCharts_AddButton_Text;
            lc.Icon = Properties.Resources.Icon_16_Chart;
            lc.AvailableColumns = secondaryColumnsAvailable;
            lc.SelectedColumns = selectedIds;

            if (lc.ShowDialog() == DialogResult.OK)
            {
                selectedIds = lc.SelectedColumns;
                return true;
            }
            return false;
        }
        #endregion //Private methods and context menu support

        #region Helper classes
        /// <summary>
        /// The available variables
        /// </summary>
        private class Variable
        {
            #region Class Members
            /// <summary>
            /// Built on first access from the static variables below and reused after that. Keys
            /// are Ids, which must be unique because Dictionary.Add throws on a duplicate. Ids
            /// don't always match field names: MaxAvgHR has Id "MaxHR" and MaxHR has "MaxMaxHR".
            /// </summary>
            public static IDictionary<String,IChartVariable> VariableRegistry
            {
                get
                {
                    if (variableRegistry == null)
                    {
                        variableRegistry = new Dictionary<String,IChartVariable>();
                        variableRegistry.Add(TotalDistance.Id, TotalDistance);
                        variableRegistry.Add(TotalTime.Id, TotalTime);
                        variableRegistry.Add(NumActivities.Id, NumActivities);
                        variableRegistry.Add(AvgPace.Id, AvgPace);
                        variableRegistry.Add(MaxPace.Id, MaxPace);
                        variableRegistry.Add(AvgSpeed.Id, AvgSpeed);
                        variableRegistry.Add(MaxSpeed.Id, MaxSpeed);
                        variableRegistry.Add(TotalAscend.Id, TotalAscend);
                        variableRegistry.Add(TotalDescend.Id, TotalDescend);
                        variableRegistry.Add(AvgHR.Id, AvgHR);
                        variableRegistry.Add(MaxAvgHR.Id, MaxAvgHR);
                        variableRegistry.Add(MaxHR.Id, MaxHR);
                        variableRegistry.Add(AvgHRPercent.Id, AvgHRPercent);
                        variableRegistry.Add(MaxAvgHRPercent.Id, MaxAvgHRPercent);
                        variableRegistry.Add(MaxHRPercent.Id, MaxHRPercent);
                        variableRegistry.Add(Calories.Id, Calories);
                        variableRegistry.Add(AvgCadence.Id, AvgCadence);
                        variableRegistry.Add(MaxAvgCadence.Id, MaxAvgCadence);
                        variableRegistry.Add(MaxCadence.Id, MaxCadence);
						variableRegistry.Add(AvgPower.Id, AvgPower);
						variableRegistry.Add(MaxAvgPower.Id, MaxAvgPower);
						variableRegistry.Add(MaxPower.Id, MaxPower);
                        variableRegistry.Add(ActivityAvgDistance.Id, ActivityAvgDistance);
                        variableRegistry.Add(ActivityAvgTime.Id, ActivityAvgTime);
                        variableRegistry.Add(ActivityAvgAscend.Id, ActivityAvgAscend);
                        variableRegistry.Add(ActivityAvgDescend.Id, ActivityAvgDescend);
                        variableRegistry.Add(ActivityAvgCalories.Id, ActivityAvgCalories);
                        variableRegistry.Add(ByActivity.Id, ByActivity);
                        variableRegistry.Add(TimeOfDay.Id, TimeOfDay);
                        variableRegistry.Add(DayOfWeek.Id, DayOfWeek);
                        variableRegistry.Add(Week.Id, Week);
                        variableRegistry.Add(Month.Id, Month);
                        variableRegistry.Add(Year.Id, Year);
                        variableRegistry.Add(Location.Id, Location);
                        variableRegistry.Add(Category.Id, Category);
                    }
                    return variableRegistry;
                }
            }
            /// <summary>
            /// Shared instances. SetParameters compares variables by reference, while GetYValue and
            /// FillChart compare by Id against these fields.
            /// </summary>
            public  static ChartVariableBase TotalDistance   = new DistanceVariable("Common_Label_TotalDistance","TotalDistance","Common_Label_Distance");
            public  static ChartVariableBase TotalTime       = new ChartVariableBase("Common_Label_Time","Time","Common_Label_Time", new SecondsToTime(),Color.FromArgb(85, 87, 83));
            public  static ChartVariableBase NumActivities   = new ChartVariableBase("Common_Label_NumActivities","NumActivities","Common_Label_NumActivities", new General(),Color.FromArgb(46, 52, 54));
            /// <summary>
            /// The pace pair uses Speed.Units.Pace, so they get SecondsToTime and per-distance time
            /// suffixes. The speed pair gets General and per-hour suffixes.
            /// </summary>
            public  static ChartVariableBase AvgPace         = new SpeedPaceVariable("Common_Label_AvgPace", "AvgPace", "Common_Label_AvgPace", Speed.Units.Pace,Color.FromArgb(32, 74, 135));
            public  static ChartVariableBase MaxPace         = new SpeedPaceVariable("Common_Label_FastestPace", "FastestPace", "Common_Label_FastestPace", Speed.Units.Pace,Color.FromArgb(53, 101, 164));
            public  static ChartVariableBase AvgSpeed        = new SpeedPaceVariable("Common_Label_AvgSpeed", "AvgSpeed", "Common_Label_AvgSpeed", Speed.Units.Speed,Color.FromArgb(32, 74, 135));
            public  static ChartVariableBase MaxSpeed        = new SpeedPaceVariable("Common_Label_FastestSpeed", "FastestSpeed", "Common_Label_FastestSpeed", Speed.Units.Speed,Color.FromArgb(53, 101, 164));
            public  static ChartVariableBase TotalAscend     = new ElevationVariable("Common_Label_Ascending", "TotalAscend","Common_Label_Ascending",Color.FromArgb(143, 89, 2));
            public  static ChartVariableBase TotalDescend    = new ElevationVariable("Common_Label_Descending", "TotalDescend","Common_Label_Descending",Color.FromArgb(193, 125, 17));
            public  static ChartVariableBase AvgHR           = new HeartRateBPMVariable("Common_Label_AvgHR", "AvgHR","Common_Label_AvgHR",Color.FromArgb(204,  0, 0));
            public  static ChartVariableBase MaxAvgHR        = new HeartRateBPMVariable("Common_Label_MaxAvgHR", "MaxHR","Common_Label_MaxAvgHR",Color.FromArgb(164, 0, 0));
            public  static ChartVariableBase MaxHR           = new HeartRateBPMVariable("Common_Label_MaxHR", "MaxMaxHR","Common_Label_MaxHR",Color.FromArgb(164, 0, 0));
            /// <summary>
            /// The percent variables reuse the plain heart-rate resource keys.
            /// HeartRatePercentVariable adds the percent-type suffix to both Text and AxisLabel.
            /// </summary>
            public  static ChartVariableBase AvgHRPercent    = new HeartRatePercentVariable("Common_Label_AvgHR", "AvgHRPercent",Color.FromArgb(204,  0, 0));
            public  static ChartVariableBase MaxAvgHRPercent = new HeartRatePercentVariable("Common_Label_MaxAvgHR", "MaxHRPercent",Color.FromArgb(164, 0, 0));
            public  static ChartVariableBase MaxHRPercent    = new HeartRatePercentVariable("Common_Label_MaxHR", "MaxMaxHRPercent", Color.FromArgb(164, 0, 0));
            /// <summary>
            /// The field is Calories but its Id is "TotalCalories". Lookups must use the Id.
            /// </summary>
            public  static ChartVariableBase Calories        = new EnergyVariable("TotalCalories", new General(),Color.FromArgb( 62, 125, 4));
            public  static ChartVariableBase AvgCadence      = new ChartVariableBase("Common_Label_AvgCadence","AvgCadence","Common_Label_AvgCadence", new General(), Color.FromArgb(78, 154, 6));
            public  static ChartVariableBase MaxAvgCadence   = new ChartVariableBase("Common_Label_MaxAvgCadence","MaxCadence","Common_Label_MaxAvgCadence", new General(), Color.FromArgb(62, 125, 4));
            public  static ChartVariableBase MaxCadence      = new ChartVariableBase("Common_Label_MaxCadence","MaxMaxCadence","Common_Label_MaxCadence", new General(), Color.FromArgb(62, 125, 4));
            public  static ChartVariableBase AvgPower        = new ChartVariableBase("Common_Label_AvgPower", "AvgPower", "Common_Label_AvgPower", new General(), Color.FromArgb(117, 68, 130));
            public  static ChartVariableBase MaxAvgPower     = new ChartVariableBase("Common_Label_MaxAvgPower", "MaxPower", "Common_Label_MaxAvgPower", new General(), Color.FromArgb(92, 53, 102));
            public  static ChartVariableBase MaxPower        = new ChartVariableBase("Common_Label_MaxPower", "MaxMaxPower", "Common_Label_MaxPower", new General(), Color.FromArgb(92, 53, 102));

            // Secondary values that can be used by one or many activities
            public static ChartVariableBase ActivityAvgDistance = new ActivityDistanceVariable("Common_Label_AvgDistance", "ActivityAvgDistance","Common_Label_AvgDistance");
            public static ChartVariableBase ActivityAvgTime     = new ActivityChartVariable("Common_Label_AvgTime", "ActivityAvgTime","Common_Label_AvgTime",new SecondsToTime(),Color.FromArgb(85, 87, 83));
            public static ChartVariableBase ActivityAvgAscend   = new ActivityElevationVariable("Common_Label_AvgAscend", "ActivityAvgAscend","Common_Label_AvgAscend",Color.FromArgb(143, 89, 2));
            public static ChartVariableBase ActivityAvgDescend  = new ActivityElevationVariable("Common_Label_AvgDescend", "ActivityAvgDescend","Common_Label_AvgDescend",Color.FromArgb(193, 125, 17));
            public static ChartVariableBase ActivityAvgCalories = new ActivityEnergyVariable("ActivityAvgCalories",new General(),Color.FromArgb(62, 125, 4));

            /// <summary>
            /// ByActivity uses GroupBy.None, which FillChart turns into one sorted row per
            /// activity, labelled by start date.
            /// </summary>
            public static DiscreteVariable ByActivity  = new DiscreteVariable("Common_Label_Activity","ByActivity",GroupedActivities.GroupBy.None,new General());
            public static DiscreteVariable TimeOfDay   = new DiscreteVariable("Common_Label_TimeOfDay","TimeOfDay",GroupedActivities.GroupBy.TimeOfDay,new General());
            public static DiscreteVariable DayOfWeek   = new DiscreteVariable("Common_Label_DayOfWeek", "DayOfWeek",GroupedActivities.GroupBy.DayOfWeek,new General());
            public static DiscreteVariable Week        = new DiscreteVariable("Common_Label_Week","Week",GroupedActivities.GroupBy.Week,new General());
            public static DiscreteVariable Month       = new DiscreteVariable("Common_Label_Month","Month",GroupedActivities.GroupBy.Month,new General());
            /// <summary>
            /// FillChart's Week and Month label rule matches by Id, so Year and the groupings below
            /// use the category formatters.
            /// </summary>
            public static DiscreteVariable Year        = new DiscreteVariable("Common_Label_Year","Year",GroupedActivities.GroupBy.YearMonth,new General());
            public static DiscreteVariable Location    = new DiscreteVariable("Common_Label_Location", "Location",GroupedActivities.GroupBy.LocationList,new General());
            public static DiscreteVariable Category    = new DiscreteVariable("Common_Label_Category", "Category", GroupedActivities.GroupBy.CategoryList, new General());

            /// <summary>
            /// Static initializers run in textual order, and this one only sets null. The
            /// dictionary is built later in VariableRegistry, after every variable above exists.
            /// </summary>
            private static IDictionary<String,IChartVariable> variableRegistry = null;
            #endregion //Class Members
        }
        #endregion //Helper classes

        #region SaveChart
        /// <summary>
        /// Dialog to save chart image to a file
        /// </summary>
        private class SaveChartImage : DravoVanSoftware.Common.Visuals.SaveImage
        {
            #region Class Members
            /// <summary>
            /// Static, so the folder, the chosen size and the custom size carry over between
            /// dialogs for the life of the process. They change only when the OK button is
            /// processed successfully.
            /// </summary>
            static String lastFolder = null;
            static ImageSizeType lastImageSize = ImageSizeType.Medium;
            static Size customSize = new Size(1000, 600);
            #endregion

            #region Constructors
            public SaveChartImage()
            {
                if (lastFolder == null)
                {
                    // On first use the folder defaults to the user's Personal folder.
                    lastFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                }

                IDictionary<ImageSizeType, Size> sizes = ImageSizes;
                sizes.Remove(ImageSizeType.Custom);
                ImageSizes.Add(ImageSizeType.Custom, customSize);
                ImageSizes = sizes;

                // Preselects the size type accepted last time, or Medium at first.
                ImageSize = lastImageSize;
            }

            #endregion Constructor

            #region Methods
            public void SetFilename(String chartDescription)
            {
                // The default path is the remembered folder plus the chart title, with
                // PathUtils.ReplaceIllegalChars putting '-' in place of the characters it
                // replaces.
                FileName = Path.Combine(lastFolder, PathUtils.ReplaceIllegalChars(chartDescription, '-'));
            }

            protected override bool ProcessOkButton()
            {
                // The folder, size and custom size are remembered only when the base dialog
                // accepts OK. A cancelled or failed save leaves the previous choices in place.
                if (base.ProcessOkButton())
                {
                    lastFolder = Path.GetDirectoryName(FileName);
                    lastImageSize = ImageSize;
                    customSize = CustomImageSize;
                    return true;
                }
                return false;
            }
            #endregion //Methods
        }
        #endregion //Save chart

        #region Enums
        /// <summary>
        /// None draws nothing: SetParameters has no case for it, and GetByVariables and
        /// AllSecondaryVariables give empty lists for it.
        /// </summary>
        public enum ChartTypes
        {
            None,
            Bar,
            Fill
        }
        #endregion //Enums
    }
}
