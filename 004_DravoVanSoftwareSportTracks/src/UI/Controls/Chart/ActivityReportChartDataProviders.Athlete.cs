/*
 * Turns athlete body and daily records (weight, body fat, BMI, energy consumed, mood, sleep hours,
 * sleep quality, sick days) into chart series for activity reports, with one nested provider class
 * per measure. Each provider has a grouped path and, where shown, a per-activity path. Groups
 * keyed by a date range are resolved directly from the logbook athlete. Any other grouping is
 * summarized from the athlete info entries of the group's contained items by a shared label
 * provider, selected by a string key. Both paths fill a dictionary from key to value through the
 * base add helpers and wrap it in a single series.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using ZedGraph;
using DravoVanSoftware.SportTracks.Data;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
    partial class ActivityReportChartDataProviders
    {
        /// <summary>
        /// Provides Athlete weight data for charting.
        /// </summary>
        public partial class AthleteWeight : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
        {
            /// <summary>
            /// Hooks the span label for a range selection on this curve, so the label shows the
            /// change in value across the selection.
            /// </summary>
            public override void AddCalculateSpanHandler(CurveItem curveItem)
            {
                // Each call adds another anonymous handler to the curve's selection event; nothing
                // here detaches it.
                curveItem.Selection().CalculateSpanLabel += delegate(GraphPane pane, CurveItem curve)
                    {
                        // The change is computed against the pane passed to the handler, so the
                        // same handler works for whichever pane raises the event.
                        double rangeChange = curve.Selection().RangeSelection.Change(pane);
                        // Positive changes get an explicit plus sign and the number is formatted
                        // by the curve's own value axis scale, so the label matches the axis text.
                        // For example, a change of 1.5 becomes "+" followed by the axis's text for
                        // 1.5, while zero and negative changes get no added sign.
                        return (rangeChange > 0 ? "+" : "") + curve.ValueAxis(pane).Scale.MakeLabel(pane, 0, rangeChange, 1);
                    };
            }

            /// <summary>
            /// Builds one value per group. Date-range groups use the entry that
            /// LastAthleteInfoEntry finds for the range's last day. Other groups use the label
            /// provider's "AthleteWeight" summary over entries gathered from the group's items. A
            /// date-range group with no entry gets no key, so it is absent from the series rather
            /// than plotted as zero.
            /// </summary>
            public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
            {
                IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
                foreach (GroupedActivities group in groups)
                {
                    // A group whose GroupItem is not an IValueRange<DateTime> gives null here and
                    // takes the summary branch, so non-date groupings still get a value.
                    IValueRange<DateTime> dateRange = group.GroupItem as IValueRange<DateTime>;
                    if (dateRange != null)
                    {
                        // Upper.Date drops the time of day, so a range ending late on a given day
                        // looks up that calendar day.
                        IAthleteInfoEntry entry = LastAthleteInfoEntry(dateRange.Upper.Date);
                        if (entry != null)
                            AddWeightValue(values, group, entry.WeightKilograms);
                    }
                    else
                    {
                        // GetEntries is called with true here and in the body fat and BMI
                        // providers, and with false in the energy, mood, sleep and sick providers.
                        float value = Plugin.Activities.Controls.GroupedActivitiesLabelProvider.AthleteInfoSummarizeValue(GetEntries(group.AllContainedItems,true), "AthleteWeight");
                        AddWeightValue(values, group, value);
                    }
                }

                // The result always holds exactly one series. An empty group list still produces
                // that series, just with an empty dictionary.
                return new ChartDataSeriesInfo<GroupedActivities>[] {
                new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values)};
            }

            /// <summary>
            /// Per activity, the entry from LastAthleteInfoEntry supplies the weight. Activities
            /// with no entry are left out of the dictionary instead of being plotted as zero.
            /// </summary>
            public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
            {
                IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
                foreach (IActivity activity in activities)
                {
                    IAthleteInfoEntry entry = LastAthleteInfoEntry(activity);
                    if (entry != null)
                        AddWeightValue(values, activity, entry.WeightKilograms);
                }

                return new ChartDataSeriesInfo<IActivity>[] {
                new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values)};
            }

            /// <summary>
            /// Identifier for this provider, distinct from the id values of the other providers in
            /// this file.
            /// </summary>
            private static Guid id = new Guid(0x4d97739b, 0x182e, 0x4e23, 0xa9, 0x67, 0xa1, 0x04, 0xf8, 0x6e, 0xbe, 0x45);
        }

        /// <summary>
        /// Charts body fat percentage with the same grouped and per-activity pattern as weight, but
        /// stores values through the plain AddValue helper.
        /// </summary>
        public class AthleteBodyFatPct : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
        {
            /// <summary>
            /// The chart type goes to the base together with this class's static id. Static
            /// initializers run before any instance constructor, so id is already set when base(id,
            /// chartType) executes.
            /// </summary>
            public AthleteBodyFatPct(ChartDataSeriesType chartType) : base(id, chartType)
            {
                // Fixed series color; each provider in this file uses a different RGB triple.
                DataColor = System.Drawing.Color.FromArgb(32, 74, 135);

            }

            public override string Name
            {
                get { return CommonResources.Text.LabelBodyFatPct; }
            }

            /// <summary>
            /// Every provider in this file returns the athlete view title here, so they all appear
            /// together under one menu group.
            /// </summary>
            public override string MenuGroup
            {
                get
                {
                    return DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Athlete_MainView_Title;
                }
            }

            /// <summary>
            /// Same span label logic as weight: the change across the selection, prefixed with "+"
            /// when positive and formatted by the value axis.
            /// </summary>
            public override void AddCalculateSpanHandler(CurveItem curveItem)
            {
                curveItem.Selection().CalculateSpanLabel += delegate(GraphPane pane, CurveItem curve)
                {
                    double rangeChange = curve.Selection().RangeSelection.Change(pane);
                    return (rangeChange > 0 ? "+" : "") + curve.ValueAxis(pane).Scale.MakeLabel(pane, 0, rangeChange, 1);
                };
            }

            /// <summary>
            /// Date-range groups read BodyFatPercentage from the entry found for the range's last
            /// day. Other groups use the "AthleteBodyFat" summary.
            /// </summary>
            public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
            {
                IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
                foreach (GroupedActivities group in groups)
                {
                    IValueRange<DateTime> dateRange = group.GroupItem as IValueRange<DateTime>;
                    if (dateRange != null)
                    {
                        IAthleteInfoEntry entry = LastAthleteInfoEntry(dateRange.Upper.Date);
                        if (entry != null)
                            AddValue(values, group, entry.BodyFatPercentage);
                    }
                    else
                    {
                        // For example, a summarized value of 22 is stored below as 0.22.
                        float value = Plugin.Activities.Controls.GroupedActivitiesLabelProvider.AthleteInfoSummarizeValue(GetEntries(group.AllContainedItems,true), "AthleteBodyFat");
                        //data is stored in %, convert to decimal
                        AddValue(values, group, value / 100);
                    }
                }

                return new ChartDataSeriesInfo<GroupedActivities>[] {
                new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values)};
            }

            /// <summary>
            /// Activities without an entry from LastAthleteInfoEntry are skipped, as in the weight
            /// provider.
            /// </summary>
            public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
            {
                IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
                foreach (IActivity activity in activities)
                {
                    IAthleteInfoEntry entry = LastAthleteInfoEntry(activity);
                    if (entry != null)
                        AddValue(values, activity, entry.BodyFatPercentage);
                }

                return new ChartDataSeriesInfo<IActivity>[] {
                new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values)};
            }

            private static Guid id = new Guid(0xb84a8b32, 0x3e96, 0x45e4, 0xb6, 0x16, 0xfd, 0x53, 0x30, 0x41, 0x35, 0x79);
        }

        /// <summary>
        /// Charts body mass index with the same lookup rules as weight and body fat: entry values
        /// for date ranges and activities, and the "AthleteBMI" summary for other groups.
        /// </summary>
        public class AthleteBMI : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
        {


            public AthleteBMI(ChartDataSeriesType chartType) : base(id, chartType)
            {
                DataColor = System.Drawing.Color.FromArgb(114, 159, 207);
             }

            public override string Name
            {
                get { return DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_BMI; }
            }

            public override string MenuGroup
            {
                get
                {
                    return DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Athlete_MainView_Title;
                }
            }

            /// <summary>
            /// Runs the base configuration first and then requires at least one decimal on axis
            /// labels, so this adjustment is applied on top of whatever the base sets.
            /// </summary>
            public override void ConfigureValueAxis(Axis axis)
            {
                base.ConfigureValueAxis(axis);
                axis.SetMinimumDecimals(1);
            }
            /// <summary>
            /// BMI span labels use the same signed-change format as weight and body fat.
            /// </summary>
            public override void AddCalculateSpanHandler(CurveItem curveItem)
            {
                curveItem.Selection().CalculateSpanLabel += delegate(GraphPane pane, CurveItem curve)
                {
                    double rangeChange = curve.Selection().RangeSelection.Change(pane);
                    return (rangeChange > 0 ? "+" : "") + curve.ValueAxis(pane).Scale.MakeLabel(pane, 0, rangeChange, 1);
                };
            }
            public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
            {
                IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
                foreach (GroupedActivities group in groups)
                {
                    IValueRange<DateTime> dateRange = group.GroupItem as IValueRange<DateTime>;
                    if (dateRange != null)
                    {
                        IAthleteInfoEntry entry = LastAthleteInfoEntry(dateRange.Upper.Date);
                        if (entry != null)
                            AddValue(values, group, entry.BMI);
                    }
                    else
                    {
                        // For groups that are not date ranges, the summarized BMI is stored as
                        // returned, with no rescaling.
                        float value = Plugin.Activities.Controls.GroupedActivitiesLabelProvider.AthleteInfoSummarizeValue(GetEntries(group.AllContainedItems, true), "AthleteBMI");
                        AddValue(values, group, value);
                    }
                }

                return new ChartDataSeriesInfo<GroupedActivities>[] {
                new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values)};
            }

            /// <summary>
            /// Activities with no entry from LastAthleteInfoEntry are omitted, so they leave gaps
            /// instead of zero values.
            /// </summary>
            public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
            {
                IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
                foreach (IActivity activity in activities)
                {
                    IAthleteInfoEntry entry = LastAthleteInfoEntry(activity);
                    if (entry != null)
                        AddValue(values, activity, entry.BMI);
                }

                return new ChartDataSeriesInfo<IActivity>[] {
                new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values)};
            }
            private static Guid id = new Guid(0x52c29793, 0xcea8, 0x4099, 0xbb, 0x5d, 0x84, 0xe5, 0xb1, 0x7f, 0xd4, 0x19);
        }

        /// <summary>
        /// Charts energy consumed. Values are converted to the current EnergyUnits before storage,
        /// and the series name follows the same unit choice.
        /// </summary>
        public class AthleteCaloriesConsumed : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
        {
            public AthleteCaloriesConsumed(ChartDataSeriesType chartType)  : base(id, chartType)
            {
                DataColor = System.Drawing.Color.FromArgb(92, 53, 102);
             }

            /// <summary>
            /// Name is computed on each read, so a change to EnergyUnits shows up the next time the
            /// name is requested.
            /// </summary>
            public override string Name
            {
                get
                {
                    // Any unit other than Calories selects the kilojoules label.
                    if (EnergyUnits == DravoVanSoftware.Common.Data.Measurement.Energy.Units.Calories)
                        return DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_CaloriesConsumed;
                    else
                        return DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_KilojoulesConsumed;
                }
            }
            public override string MenuGroup
            {
                get
                {
                    return DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Athlete_MainView_Title;
                }
            }

            /// <summary>
            /// Date-range groups total energy from Lower to Upper through
            /// Data.Athlete.TotalCalories, passing both ends with their time parts. The body
            /// providers instead look up a single day.
            /// </summary>
            public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
            {
                IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
                foreach (GroupedActivities group in groups)
                {
                    IValueRange<DateTime> dateRange = group.GroupItem as IValueRange<DateTime>;
                    if (dateRange != null)
                    {
                        float value = Data.Athlete.TotalCalories(LogbookAthlete, dateRange.Lower, dateRange.Upper);
                        // A NaN total becomes 0, so every date-range group gets a point.
                        AddEnergyValue(values, group, !Single.IsNaN(value)?value:0);
                    }
                    else
                    {
                        // Non-date groups use the "AthleteCaloriesConsumed" summary, and a NaN
                        // result is set to 0 before it is converted.
                        float value = Plugin.Activities.Controls.GroupedActivitiesLabelProvider.AthleteInfoSummarizeValue(GetEntries(group.AllContainedItems,false), "AthleteCaloriesConsumed");
                        if (Single.IsNaN(value))
                            value = 0;
                        AddEnergyValue(values, group, value);
                    }
                }

                return new ChartDataSeriesInfo<GroupedActivities>[] {
                new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values)};
            }

            /// <summary>
            /// This uses AthleteInfoEntry rather than LastAthleteInfoEntry. It records 0 for
            /// activities with no entry, so every activity in the list gets a key.
            /// </summary>
            public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
            {
                IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
                foreach (IActivity activity in activities)
                {
                    IAthleteInfoEntry entry = AthleteInfoEntry(activity);
                    // A missing entry becomes 0 before conversion, so it is stored as 0 in any
                    // unit.
                    AddEnergyValue(values, activity, entry!=null?entry.CaloriesConsumed:0);
                }

                return new ChartDataSeriesInfo<IActivity>[] {
                new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values)};
            }

            /// <summary>
            /// All energy values in this provider pass through here, so the dictionary holds values
            /// in the display unit. The result of Energy.Convert is cast back to float before
            /// storage.
            /// </summary>
            private void AddEnergyValue<T>(IDictionary<T, float> values, T key, float value)
            {
                //incoming value should always be in calories/kilocalories
                AddValue<T>(values, key, (float)Energy.Convert(value, DravoVanSoftware.Common.Data.Measurement.Energy.Units.Calories, EnergyUnits));
            }

            private static Guid id = new Guid(0xa381ca9a, 0x23d3, 0x479b, 0x90, 0x89, 0xb9, 0x5b, 0x21, 0x35, 0xbb, 0x43);
        }

        /// <summary>
        /// Charts mood, using averages for date-range groups and the entry's Mood for each
        /// activity.
        /// </summary>
        public class AthleteMood : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
        {
            public AthleteMood(ChartDataSeriesType chartType) : base(id, chartType)
            {
                DataColor = System.Drawing.Color.FromArgb(117, 68, 130);
             }

            public override string Name
            {
                get { return DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_Mood; }
            }

            public override string MenuGroup
            {
                get
                {
                    return DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Athlete_MainView_Title;
                }
            }
            /// <summary>
            /// Applies the base axis setup and then the shared mood axis setup. Sleep quality uses
            /// the same setup, so both scales are configured alike.
            /// </summary>
            public override void ConfigureValueAxis(Axis axis)
            {
                base.ConfigureValueAxis(axis);
                ConfigureMoodAxis(axis);
            }

            /// <summary>
            /// Date-range groups average mood from Lower to Upper with Data.Athlete.AverageMood,
            /// and a NaN average is plotted as 0.
            /// </summary>
            public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
            {
                IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
                foreach (GroupedActivities group in groups)
                {
                    IValueRange<DateTime> dateRange = group.GroupItem as IValueRange<DateTime>;
                    if (dateRange != null)
                    {
                        float value = Data.Athlete.AverageMood(LogbookAthlete, dateRange.Lower, dateRange.Upper);
                        AddValue(values, group, !Single.IsNaN(value) ? value : 0);
                    }
                    else
                    {
                        // Other groups use the "AthleteMood" summary, with NaN also replaced by 0.
                        float value = Plugin.Activities.Controls.GroupedActivitiesLabelProvider.AthleteInfoSummarizeValue(GetEntries(group.AllContainedItems, false), "AthleteMood");
                        if (Single.IsNaN(value))
                            value = 0;
                        AddValue(values, group, value);
                    }
                }

                return new ChartDataSeriesInfo<GroupedActivities>[] {
                new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values)};
            }

            /// <summary>
            /// Every activity gets a value: the entry's Mood, or 0 when AthleteInfoEntry returns
            /// null.
            /// </summary>
            public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
            {
                IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
                foreach (IActivity activity in activities)
                {
                    IAthleteInfoEntry entry = AthleteInfoEntry(activity);
                    AddValue(values, activity, entry!=null?entry.Mood:0);
                }

                return new ChartDataSeriesInfo<IActivity>[] {
                new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values)};
            }
            private static Guid id = new Guid(0xfb37d47f, 0x4c84, 0x465e, 0x99, 0xf0, 0x5e, 0x66, 0x62, 0x00, 0x0e, 0xf4);
        }

        /// <summary>
        /// Charts hours of sleep, averaging over date ranges and reading the entry's SleepHours for
        /// each activity.
        /// </summary>
        public class AthleteSleepHours : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
        {
            public AthleteSleepHours(ChartDataSeriesType chartType)  : base(id, chartType)
            {
                DataColor = System.Drawing.Color.FromArgb(78, 154, 6);
             }

            public override string Name
            {
                get { return DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_SleepHours; }
            }

            public override string MenuGroup
            {
                get
                {
                    return DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Athlete_MainView_Title;
                }
            }

            public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
            {
                IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
                foreach (GroupedActivities group in groups)
                {
                    IValueRange<DateTime> dateRange = group.GroupItem as IValueRange<DateTime>;
                    if (dateRange != null)
                    {
                        // NaN averages from AverageSleepHours become 0, so each date-range group
                        // always gets a point.
                        float value = Data.Athlete.AverageSleepHours(LogbookAthlete, dateRange.Lower, dateRange.Upper);
                        AddValue(values, group, !Single.IsNaN(value) ? value : 0);
                    }
                    else
                    {
                        // Non-date groups use the "AthleteSleepHours" summary over entries
                        // gathered with GetEntries(..., false), and NaN becomes 0.
                        float value = Plugin.Activities.Controls.GroupedActivitiesLabelProvider.AthleteInfoSummarizeValue(GetEntries(group.AllContainedItems, false), "AthleteSleepHours");
                        if (Single.IsNaN(value))
                            value = 0;
                        AddValue(values, group, value);
                    }
                }

                return new ChartDataSeriesInfo<GroupedActivities>[] {
                new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values)};
            }

            /// <summary>
            /// Activities with no entry are plotted as 0 hours rather than left out.
            /// </summary>
            public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
            {
                IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
                foreach (IActivity activity in activities)
                {
                    IAthleteInfoEntry entry = AthleteInfoEntry(activity);
                    AddValue(values, activity, entry != null ? entry.SleepHours : 0);
                }

                return new ChartDataSeriesInfo<IActivity>[] {
                new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values)};
            }
            private static Guid id = new Guid(0x4d3486ae, 0x9e7a, 0x4dd1, 0x8e, 0x89, 0x02, 0xa3, 0x9f, 0xba, 0x7c, 0x1c);
        }

        /// <summary>
        /// Charts sleep quality with the same averaging pattern as sleep hours and the same axis
        /// setup as mood.
        /// </summary>
        public class AthleteSleepQuality : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
        {
            public AthleteSleepQuality(ChartDataSeriesType chartType)  : base(id, chartType)
            {
                DataColor = System.Drawing.Color.FromArgb(136, 194, 80);
             }

            public override string Name
            {
                get { return DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_SleepQuality; }
            }

            public override string MenuGroup
            {
                get
                {
                    return DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Athlete_MainView_Title;
                }
            }
            /// <summary>
            /// Shares ConfigureMoodAxis with the mood provider and calls it after the base
            /// configuration.
            /// </summary>
            public override void ConfigureValueAxis(Axis axis)
            {
                base.ConfigureValueAxis(axis);
                ConfigureMoodAxis(axis);
            }

            public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
            {
                IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
                foreach (GroupedActivities group in groups)
                {
                    IValueRange<DateTime> dateRange = group.GroupItem as IValueRange<DateTime>;
                    if (dateRange != null)
                    {
                        // AverageSleepQuality covers the full range from Lower to Upper, and NaN
                        // is stored as 0.
                        float value = Data.Athlete.AverageSleepQuality(LogbookAthlete, dateRange.Lower, dateRange.Upper);
                        AddValue(values, group, !Single.IsNaN(value) ? value : 0);
                    }
                    else
                    {
                        // Non-date groups use the "AthleteSleepQuality" summary, with NaN replaced
                        // by 0 as in the other averaged providers.
                        float value = Plugin.Activities.Controls.GroupedActivitiesLabelProvider.AthleteInfoSummarizeValue(GetEntries(group.AllContainedItems, false), "AthleteSleepQuality");
                        if (Single.IsNaN(value))
                            value = 0;
                        AddValue(values, group, value);
                    }
                }

                return new ChartDataSeriesInfo<GroupedActivities>[] {
                new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values)};
            }

            /// <summary>
            /// Stores the entry's SleepQuality for each activity, or 0 when there is no entry, so
            /// every activity has a key.
            /// </summary>
            public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
            {
                IDictionary<IActivity, float> values = new Dictionary<IActivity, float>();
                foreach (IActivity activity in activities)
                {
                    IAthleteInfoEntry entry = AthleteInfoEntry(activity);
                    AddValue(values, activity, entry!=null?entry.SleepQuality:0);
                }

                return new ChartDataSeriesInfo<IActivity>[] {
                new ChartDataSeriesInfo<IActivity>(DataType, DataColor, values)};
            }
            private static Guid id = new Guid(0x848fdaeb, 0x64c3, 0x479e, 0xb1, 0x88, 0x3a, 0x3a, 0x6d, 0x40, 0xf1, 0x5c);
        }

        public partial class AthleteSick : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
        {
            /// <summary>
            /// Passes id and chart type to the base, then sets this provider's fixed series color.
            /// </summary>
            public AthleteSick(ChartDataSeriesType chartType) : base(id, chartType)
            {
                DataColor = System.Drawing.Color.FromArgb(255, 65, 65);
             }

            public override string Name
            {
                get { return DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_Sick; }
            }

            public override string MenuGroup
            {
                get
                {
                    return DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Athlete_MainView_Title;
                }
            }

            /// <summary>
            /// Date-range groups count sick days with Data.Athlete.TotalSickDays over the range.
            /// Other groups use the "AthleteSick" summary.
            /// </summary>
            public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
            {
                IDictionary<GroupedActivities, float> values = new Dictionary<GroupedActivities, float>();
                foreach (GroupedActivities group in groups)
                {
                    IValueRange<DateTime> dateRange = group.GroupItem as IValueRange<DateTime>;
                    if (dateRange != null)
                    {
                        float value = Data.Athlete.TotalSickDays(LogbookAthlete, dateRange.Lower, dateRange.Upper);
                        // NaN is stored as 0 here and in the summary branch below, so each group
                        // gets a value.
                        AddValue(values, group, !Single.IsNaN(value) ? value : 0);
                    }
                    else
                    {
                        float value = Plugin.Activities.Controls.GroupedActivitiesLabelProvider.AthleteInfoSummarizeValue(GetEntries(group.AllContainedItems, false), "AthleteSick");
                        if (Single.IsNaN(value))
                            value = 0;
                        AddValue(values, group, value);
                    }
                }

                return new ChartDataSeriesInfo<GroupedActivities>[] {
                new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, values)};
            }
        }
    }
}
