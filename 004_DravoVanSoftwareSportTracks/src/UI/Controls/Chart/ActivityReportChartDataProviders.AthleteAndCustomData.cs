/*
 * Builds chart series for the activity report from athlete diary entries (sick, injured, missed
 * workout) and from number or time-span custom fields in the logbook. Each provider fills a
 * dictionary from chart item to float through AddValue and wraps it in one ChartDataSeriesInfo,
 * either per activity or per group of activities. The injured and missed-workout providers sum
 * days over a group's date range when the group has one, otherwise they summarize the entries of
 * the group's activities, and they store NaN as 0. Custom-field providers look up their field
 * definition on every call and return an empty series list when the field cannot be found or has a
 * different data type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Activities.Controls;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;

using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.Common.Visuals.Chart;
using ZedGraph;
using DravoVanSoftware.SportTracks.UI.Controls.CustomData;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
    internal partial class ActivityReportChartDataProviders
    {
        #region Athlete

        public partial class AthleteSick : ActivityReportChartDataProviderBase
        {
            /// <summary>
            /// Declared with new, so it hides an inherited id member of the same name.
            /// </summary>
            new private static Guid id = new Guid("611517CA-9531-424c-87EE-72BD086A2B49");

            public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
            {
                IDictionary<IActivity, float> dataCollection = new Dictionary<IActivity, float>();
                IAthleteInfoEntry entry;
                foreach (IActivity activity in activities)
                {
                    entry = AthleteInfoEntry(activity);
                    // An activity scores 1 only when its athlete info entry exists and is marked
                    // sick. An activity with no entry scores 0, so it counts as not sick rather
                    // than as missing.
                    AddValue(dataCollection, activity, (entry != null && entry.Sick) ? 1 : 0);
                }
                return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, dataCollection) };
            }
        }

        public class AthleteInjured : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
        {
            new private static Guid id = new Guid("d852f714-251c-42e6-8f22-57c746917d91");
            /// <summary>
            /// Passes the provider's own id and the chosen series type to the base class.
            /// </summary>
            public AthleteInjured(ChartDataSeriesType chartType)
                : base(id, chartType)
            {
                DataColor = System.Drawing.Color.FromArgb(0xCC, 0x00, 0x00);
            }

            public override string Name
            {
                get
                {
                    return DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_Injured;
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
            /// Each group gets one value, computed on one of two paths depending on its group item.
            /// </summary>
            public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
            {
                IDictionary<GroupedActivities, float> dataCollection = new Dictionary<GroupedActivities, float>();

                IValueRange<System.DateTime> dateRange;
                float injuredDays;
                float value;

                foreach (GroupedActivities group in groups)
                {
                    // The as cast gives null for any group item that is not a date range, and that
                    // null selects the summary path below.
                    dateRange = group.GroupItem as IValueRange<System.DateTime>;
                    if (dateRange != null)
                    {
                        // For a date range, such as a week, the value is the athlete's total
                        // injured days between Lower and Upper. It comes from the logbook athlete,
                        // not from the activities in the group.
                        injuredDays = Athlete.TotalInjuredDays(LogbookAthlete, dateRange.Lower, dateRange.Upper);

                        // NaN becomes 0 here, whereas the custom-field providers keep NaN.
                        AddValue(dataCollection, group, (!float.IsNaN(injuredDays)) ? injuredDays : 0);
                    }
                    else
                    {
                        // Groups without a date range are summarized from the athlete info entries
                        // of all their activities, with "AthleteInjured" selecting which measure
                        // to summarize.
                        value = GroupedActivitiesLabelProvider.AthleteInfoSummarizeValue(GetEntries(group.AllContainedItems, false), "AthleteInjured");

                        if (float.IsNaN(value))
                        {
                            value = 0;
                        }

                        AddValue(dataCollection, group, value);
                    }
                }

                return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, dataCollection) };
            }

            public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
            {
                IDictionary<IActivity, float> dataCollection = new Dictionary<IActivity, float>();
                IAthleteInfoEntry entry;
                foreach (IActivity activity in activities)
                {
                    entry = AthleteInfoEntry(activity);
                    // Scored like the sick provider: 1 if the entry exists and is flagged injured,
                    // otherwise 0.
                    AddValue(dataCollection, activity, (entry != null && entry.Injured) ? 1 : 0);
                }
                return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, dataCollection) };
            }
        }

        public class AthleteMissedWorkout : ActivityReportChartDataProviderBase, IActivityReportChartDataProvider
        {
            new private static Guid id = new Guid("c65b3245-fe30-4384-bd66-2d73f1235e7d");
            public AthleteMissedWorkout(ChartDataSeriesType chartType)
                : base(id, chartType)
            {
                DataColor = System.Drawing.Color.FromArgb(0xA4, 0x00, 0x00);
            }

            public override string Name
            {
                get
                {
                    return DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_MissedWorkout;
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
            /// Same two paths as the injured provider, but with missed days and the
            /// "AthleteMissedWorkout" summary key.
            /// </summary>
            public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
            {
                IDictionary<GroupedActivities, float> dataCollection = new Dictionary<GroupedActivities, float>();
                IValueRange<System.DateTime> dateRange;
                float missedDays;
                float value;
                foreach (GroupedActivities group in groups)
                {
                    dateRange = group.GroupItem as IValueRange<System.DateTime>;
                    if (dateRange != null)
                    {
                        // For a date-range group the value is the athlete's total missed days in
                        // that range; NaN is stored as 0 on the next line.
                        missedDays = DravoVanSoftware.SportTracks.Data.Athlete.TotalMissedDays(LogbookAthlete, dateRange.Lower, dateRange.Upper);

                        AddValue(dataCollection, group, (!float.IsNaN(missedDays)) ? missedDays : 0);
                    }
                    else
                    {
                        value = GroupedActivitiesLabelProvider.AthleteInfoSummarizeValue(GetEntries(group.AllContainedItems, false), "AthleteMissedWorkout");

                        if (float.IsNaN(value))
                        {
                            value = 0;
                        }

                        AddValue(dataCollection, group, value);
                    }
                }
                return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, dataCollection) };
            }

            public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
            {
                IDictionary<IActivity, float> dataCollection = new Dictionary<IActivity, float>();
                IAthleteInfoEntry entry;
                foreach (IActivity activity in activities)
                {
                    entry = AthleteInfoEntry(activity);
                    // 1 only for an existing entry with MissedWorkout set, otherwise 0.
                    AddValue(dataCollection, activity, (entry != null && entry.MissedWorkout) ? 1 : 0);
                }
                return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, dataCollection) };
            }
        }
        #endregion

        #region CustomData

        /// <summary>
        /// Base for providers bound to one custom field. It keeps the field id and name given at
        /// construction and resolves them against the running application's logbook every time
        /// CustomField is read.
        /// </summary>
        public abstract class CustomDataChartProviderBase : ActivityReportChartDataProviderBase
        {
            private Guid customFieldId = Guid.Empty;
            private string customFieldName = "";

            public CustomDataChartProviderBase(Guid providerId, ChartDataSeriesType chartType, Guid customFieldId, String customFieldName)
                : base(providerId, chartType)
            {
                this.customFieldId = customFieldId;
                this.customFieldName = customFieldName;
            }

            public override string Id
            {
                get
                {
                    // Id is the base Id plus "." plus a field id. For example, a field found only
                    // by name yields the base Id, ".", and that definition's own id, not the
                    // stored one.
                    String txt = base.Id + ".";
                    ICustomDataFieldDefinition def = CustomField;
                    txt += (def != null) ? def.Id.ToString() : (customFieldId.ToString());
                    return txt;
                }
            }

            public override string Name
            {
                get
                {
                    return CustomFieldName;
                }
            }

            public override string MenuGroup
            {
                get
                {
                    return DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_LogbookProperties_CustomDataFieldsPage_Title;
                }
            }

            /// <summary>
            /// Each subclass supplies the data type id it can chart, and its data methods compare
            /// def.DataType.Id against it.
            /// </summary>
            protected abstract Guid DataTypeId { get; }

            /// <summary>
            /// Always returns the id stored at construction, even when CustomField was resolved by
            /// name to a definition with another id.
            /// </summary>
            public override Guid CustomFieldId
            {
                get
                {
                    return customFieldId;
                }
            }

            public override String CustomFieldName
            {
                get
                {
                    ICustomDataFieldDefinition def = CustomField;
                    // Uses the live definition's name, so a renamed field shows its current name.
                    // The stored name is used only when the field cannot be resolved.
                    return (def == null) ? customFieldName : def.Name;
                }
            }

            public ICustomDataFieldDefinition CustomField
            {
                get
                {
                    // With no application instance there is no logbook, so every data method sees
                    // no field and returns an empty series list.
                    if (Application.Instance == null)
                        return null;

                    // The first lookup matches the stored id, passed as a string, against the
                    // logbook's field definitions.
                    ICustomDataFieldDefinition def = DravoVanSoftware.SportTracks.Data.CustomDataFieldDefinition.FieldDefinitionForId(Application.Instance.Logbook, customFieldId.ToString());
                    if (def != null)
                        return def;

                    //Falls back to looking up by name
                    IList<ICustomDataFieldDefinition> fields = DravoVanSoftware.SportTracks.Data.CustomDataFieldDefinition.FieldDefinitionsForObjectType(Application.Instance.Logbook.CustomDataFieldDefinitions, typeof(IActivity));
                    // The fallback searches only fields defined for activities. It takes the first
                    // one whose name equals the stored name exactly, with case counted.
                    foreach (ICustomDataFieldDefinition f in fields)
                    {
                        if (customFieldName.Equals(f.Name))
                            return f;
                    }
                    return null;
                }
            }
        }

        public class Custom_Number : CustomDataChartProviderBase, IActivityReportChartDataProvider
        {
            public Custom_Number(ChartDataSeriesType chartType, Guid customFieldId, String customFieldName)
                : base(ProviderId, chartType, customFieldId, customFieldName)
            { }


            protected override Guid DataTypeId
            {
                get { return CustomDataFieldDefinitions.StandardDataTypes.NumberDataTypeId; }
            }

            /// <summary>
            /// One provider id is shared by every Custom_Number instance, and Id tells them apart
            /// by appending the field id. As a static field it is set before any constructor passes
            /// it to the base.
            /// </summary>
            public static Guid ProviderId = new Guid("4B88EFEA-D58A-45B0-A5B0-A23BA83BDA58");
            public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
            {
                ICustomDataFieldDefinition def = CustomField;
                // If the field is missing or is no longer a number field, the method returns no
                // series at all rather than values of the wrong type.
                if (def == null || def.DataType.Id != DataTypeId)
                    return new ChartDataSeriesInfo<GroupedActivities>[0];

                IDictionary<GroupedActivities, float> dataCollection = new Dictionary<GroupedActivities, float>();
                List<ICustomDataValueCollection> data;
                double val;
                foreach (GroupedActivities group in groups)
                {
                    data = new List<ICustomDataValueCollection>();
                    foreach (IActivity activity in group.AllContainedItems)
                    {
                        // Each activity is added as an ICustomDataValueCollection, so the number
                        // handler can reduce the field's values for the whole group to one chart
                        // value.
                        data.Add(activity);
                    }
                    val = NumberUIHandler.ChartValue(def, data);
                    // A NaN result is kept as NaN rather than turned into 0, so a group without a
                    // value is not shown as zero.
                    if (!double.IsNaN(val))
                        AddValue(dataCollection, group, (float)val);
                    else
                        AddValue(dataCollection, group, float.NaN);
                }

                return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, dataCollection) };
            }

            public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
            {
                ICustomDataFieldDefinition def = CustomField;
                if (def == null || def.DataType.Id != DataTypeId)
                    return new ChartDataSeriesInfo<IActivity>[0];

                IDictionary<IActivity, float> dataCollection = new Dictionary<IActivity, float>();
                double? val;
                foreach (IActivity activity in activities)
                {
                    // The as cast to Double? gives null when the field is unset or holds something
                    // other than a boxed double, and that activity then gets NaN.
                    val = activity.GetCustomDataValue(def) as Double?;
                    if (val.HasValue && !double.IsNaN(val.Value))
                    {
                        AddValue(dataCollection, activity, (float)val.Value);
                    }
                    else
                        AddValue(dataCollection, activity, float.NaN);
                }
                return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, dataCollection) };
            }

        }

        public class Custom_TimeSpan : CustomDataChartProviderBase, IActivityReportChartDataProvider
        {
            public Custom_TimeSpan(ChartDataSeriesType chartType, Guid customFieldId, String customFieldName)
                : base(ProviderId, chartType, customFieldId, customFieldName)
            { }

            /// <summary>
            /// The base configuration runs first and the time-axis setting is applied last, because
            /// these series hold durations in seconds.
            /// </summary>
            public override void ConfigureValueAxis(Axis axis)
            {
                base.ConfigureValueAxis(axis);
                axis.SetTimeAxis();
            }


            protected override Guid DataTypeId
            {
                get { return CustomDataFieldDefinitions.StandardDataTypes.TimeSpanDataTypeId; }
            }

            public static Guid ProviderId = new Guid("7D50AEA2-C20D-4EEB-A29B-66108DAF03C5");
            public IList<ChartDataSeriesInfo<GroupedActivities>> GetGroupedData(IList<GroupedActivities> groups)
            {
                ICustomDataFieldDefinition def = CustomField;
                if (def == null || def.DataType.Id != DataTypeId)
                    return new ChartDataSeriesInfo<GroupedActivities>[0];

                IDictionary<GroupedActivities, float> dataCollection = new Dictionary<GroupedActivities, float>();
                List<ICustomDataValueCollection> data;
                double val;
                foreach (GroupedActivities group in groups)
                {
                    data = new List<ICustomDataValueCollection>();
                    foreach (IActivity activity in group.AllContainedItems)
                    {
                        data.Add(activity);
                    }
                    // The time-span handler reduces the group's durations to one double; the next
                    // lines treat NaN the same way as the number provider.
                    val = TimeSpanUIHandler.ChartValue(def, data);
                    if (!double.IsNaN(val))
                        AddValue(dataCollection, group, (float)val);
                    else
                        AddValue(dataCollection, group, float.NaN);
                }

                return new ChartDataSeriesInfo<GroupedActivities>[] { new ChartDataSeriesInfo<GroupedActivities>(DataType, DataColor, dataCollection) };
            }

            public IList<ChartDataSeriesInfo<IActivity>> GetActivityData(IList<IActivity> activities)
            {
                ICustomDataFieldDefinition def = CustomField;
                if (def == null || def.DataType.Id != DataTypeId)
                    return new ChartDataSeriesInfo<IActivity>[0];

                IDictionary<IActivity, float> dataCollection = new Dictionary<IActivity, float>();
                TimeSpan? val;
                foreach (IActivity activity in activities)
                {
                    // Only a boxed TimeSpan gives a value; an unset field or any other type gives
                    // NaN.
                    val = activity.GetCustomDataValue(def) as TimeSpan?;
                    if (val.HasValue)
                    {
                        // The duration is charted in seconds; for example 1:30:00 becomes 5400.
                        AddValue(dataCollection, activity, (float)val.Value.TotalSeconds);
                    }
                    else
                        AddValue(dataCollection, activity, float.NaN);
                }
                return new ChartDataSeriesInfo<IActivity>[] { new ChartDataSeriesInfo<IActivity>(DataType, DataColor, dataCollection) };
            }


            public override string PieValueString(double value, NumberFormatInfo labelFormat)
            {
                // Converts the charted seconds back to a TimeSpan before formatting, so 5400 is
                // shown as a time of 1:30:00 rather than as a bare number.
                return DravoVanSoftware.Common.Data.Measurement.Time.ToString(TimeSpan.FromSeconds(value));
            }
        }

        #endregion

    }
}
