/*
 * Holds the filter parts that test an activity's time, distance, climb, speed, pace or a plain
 * number against values the user entered. Each class converts those values into one base unit:
 * seconds for time, meters for distance, and distance per second for speed. The shared base class
 * compares them with what GetItemValue reads for an activity, mostly from the activity info cache.
 * The distance-based filters also keep the entered Length values, so text display and XML save and
 * load can use the user's own units. SpeedFilter builds on DistanceFilter, and PaceFilter builds
 * on SpeedFilter, by rescaling into the distance-based form.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Text;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Algorithm;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Data.Preferences
{
    public partial class ActivityFilterCriteria : System.ComponentModel.INotifyPropertyChanged
    {

        public partial class ElapsedTimeFilter : DoubleValueFilterBase, IActivityFilterPart
        {
            /// <summary>
            /// Passes the TimeSpan bounds to the base as seconds. It then hands Types.Time to the
            /// search field's ChangeAnyType, which runs only after the base constructor has stored
            /// the field.
            /// </summary>
            public ElapsedTimeFilter(SearchField field, TimeSpan start, TimeSpan end)
                : base(field, start.TotalSeconds, end.TotalSeconds)
            {
                CoerceParameters();
            }

            public ElapsedTimeFilter(SearchField field, IList<TimeSpan> values)
                : base(field, ToDoubleList(values))
            {
                CoerceParameters();
            }

            public ElapsedTimeFilter()
            {
            }

            public override double GetItemValue(IActivity item)
            {
                // Use custom data field if available for time
                if (SearchField.IsCustomField)
                {
                    // A custom field with no definition, a value that is not a TimeSpan, or a read
                    // that throws all lead to NaN.
                    ICustomDataFieldDefinition customFieldDefinition = SearchField.CustomField;
                    if (customFieldDefinition != null)
                    {
                        try
                        {
                            TimeSpan? ts = item.GetCustomDataValue(customFieldDefinition) as TimeSpan?;
                            if (ts != null && ts.HasValue)
                            {
                                return ts.Value.TotalSeconds;
                            }
                        }
                        catch { }
                    }
                    return double.NaN;
                }

                // Built-in times are rounded to whole seconds, so a stored time of 3725.6 s is
                // compared as 3726 s.
                switch (SearchField.Type)
                {
                    case SearchField.Types.StoppedTime:
                        TimeSpan stoppedTime = ActivityInfoCache.Instance.GetInfo(item).StoppedTime;
                        return Math.Round(stoppedTime.TotalSeconds);
                    case SearchField.Types.ActiveTime:
                        TimeSpan activeTime = ActivityInfoCache.Instance.GetInfo(item).ActiveLapsTotalDetail.EndElapsed;
                        return Math.Round(activeTime.TotalSeconds);
                    case SearchField.Types.RestTime:
                        TimeSpan restTime = ActivityInfoCache.Instance.GetInfo(item).RestLapsTotalDetail.EndElapsed;
                        return Math.Round(restTime.TotalSeconds);
                    default:
                        // Round time to nearest second for precise enough filter
                        return Math.Round(ActivityInfoCache.Instance.GetInfo(item).Time.TotalSeconds);
                }
            }

            public override IActivityFilterPart Clone()
            {
                return new ElapsedTimeFilter(this);
            }

            protected override string ValueText(double value, bool forEditor)
            {
                // Stored values are seconds, so they are turned back into a TimeSpan for display.
                TimeSpan timeValue = TimeSpan.FromSeconds(value);
                return DravoVanSoftware.Common.Data.Measurement.Time.ToString(timeValue);
            }

            private ElapsedTimeFilter(ElapsedTimeFilter filter)
                : base(filter)
            {
            }

            private static IList<double> ToDoubleList(IList<TimeSpan> values)
            {
                IList<double> dur = new List<double>();
                foreach (TimeSpan t in values)
                {
                    dur.Add(t.TotalSeconds);
                }
                return dur;
            }

            private void CoerceParameters()
            {
                SearchField.ChangeAnyType(SearchField.Types.Time);
            }
        }

        /// <summary>
        /// Stores meter values in the base for comparison. It also keeps the entered Length objects
        /// and a display precision, so Exactly matching and text can work in the user's unit.
        /// </summary>
        public class DistanceFilter : DoubleValueFilterBase, IActivityFilterPart
        {
            /// <summary>
            /// Number of decimals used when an activity's distance is rounded for Exactly matching.
            /// It follows the default for the units of the first entered value.
            /// </summary>
            private int precision;
            private Length value1Length = new Length(0, Length.Units.Kilometer); // range or single value
            private Length value2Length = new Length(0, Length.Units.Kilometer); // range end-value
            private Length aboutValueLength = null; // about value, null if not used
            private IList<Length> valuesLength = new List<Length>(); // list values (distance)

            /// <summary>
            /// For About, the half-width of the range is 1% of the entered value in its own units.
            /// For km, mile and nautical mile it is clamped to 0.1–0.5 of that unit, and for other
            /// units to 1–5. For example, 5 km gives 0.05, which is raised to 0.1 km, so Value1 and
            /// Value2 become 4900 m and 5100 m. A marathon of 42.195 km gives 0.42195 km, which is
            /// kept, so the range is about 41773 m to 42617 m.
            /// </summary>
            public DistanceFilter(SearchField field, OperatorTypes operatorType, Length value)
                : base(field, operatorType, ToDouble(value))
            {
                CoerceParameters();
                this.value1Length = value;
                this.precision = Length.DefaultDecimalPrecision(value.ValueUnits);
                if (operatorType == OperatorTypes.About)
                {
                    AboutValue = ToDouble(value);
                    aboutValueLength = value;
                    double aboutMetersRange = value.Value * ((double)0.01);
                    switch (value.ValueUnits)
                    {
                        // For larger distance range the about range can be larger than
                        // this to account for rounding in the older version of ST.
                        case Length.Units.Kilometer:
                        case Length.Units.Mile:
                        case Length.Units.NauticalMile:
                            aboutMetersRange = Math.Max(aboutMetersRange, 0.1); // km
                            aboutMetersRange = Math.Min(aboutMetersRange, 0.5); // km
                            break;
                        default:
                            aboutMetersRange = Math.Max(aboutMetersRange, 1);
                            aboutMetersRange = Math.Min(aboutMetersRange, 5);
                            break;
                    }
                    // The clamped half-width is still in the entered unit, so it is converted to
                    // meters before it is added to or taken from AboutValue.
                    double aboutRange = ToDouble(new Length(aboutMetersRange, value.ValueUnits));
                    Value1 = AboutValue - aboutRange;
                    Value2 = AboutValue + aboutRange;

                    // Update display:
                    value1Length = new Length(Length.Convert(Value1, Length.Units.Meter, value.ValueUnits), value.ValueUnits);
                    // The display bounds are rebuilt from the meter bounds in the entered unit.
                    // FilterText and WriteXml then show the widened range.
                    value2Length = new Length(Length.Convert(Value2, Length.Units.Meter, value.ValueUnits), value.ValueUnits);
                }
            }

            /// <summary>
            /// The ends are compared in meters, so mixed units still order correctly. Only the
            /// Length fields are swapped here; the base received the meter values in the order
            /// given.
            /// </summary>
            public DistanceFilter(SearchField field, Length start, Length end)
                : base(field, ToDouble(start), ToDouble(end))
            {
                this.value1Length = start;
                this.precision = Length.DefaultDecimalPrecision(start.ValueUnits);
                this.value2Length = end;
                double startMeters = ToDouble(start);
                double endMeters = ToDouble(end);
                if (endMeters < startMeters)
                {
                    Swap(ref value1Length, ref value2Length);
                }
                CoerceParameters();
            }

            /// <summary>
            /// An empty list leaves precision at its default of zero. Each Length is copied into
            /// valuesLength, so later changes to the caller's list are not reflected.
            /// </summary>
            public DistanceFilter(SearchField field, IList<Length> values)
                : base(field, ToDoubleList(values))
            {
                CoerceParameters();
                if (values.Count > 0)
                {
                    this.precision = Length.DefaultDecimalPrecision(values[0].ValueUnits);
                }
                foreach (Length v in values)
                {
                    valuesLength.Add(new Length(v.Value, v.ValueUnits));
                }
            }

            /// <summary>
            /// The protected setters keep the base meter value in step with the display Length.
            /// Derived classes assign through these instead of the raw fields.
            /// </summary>
            public Length Value1Length
            {
                get { return value1Length; }
                protected set { value1Length = value; Value1 = ToDouble(value1Length); }
            }
            public Length Value2Length
            {
                get { return value2Length; }
                protected set { value2Length = value; Value2 = ToDouble(value2Length); }
            }
            public Length AboutValueLength
            {
                get { return aboutValueLength; }
            }
            public IList<Length> ValuesLength
            {
                get { return valuesLength; }
            }

            /// <summary>
            /// All results are in meters. Ascend and descend totals depend on the climb zone
            /// selected in the display options when the call is made.
            /// </summary>
            public override double GetItemValue(IActivity item)
            {
                switch (SearchField.Type)
                {
                    case SearchField.Types.Ascend:
                        return ActivityInfoCache.Instance.GetInfo(item).TotalAscendingMeters(Application.Instance.DisplayOptions.SelectedClimbZone);
                    case SearchField.Types.Descend:
                        return ActivityInfoCache.Instance.GetInfo(item).TotalDescendingMeters(Application.Instance.DisplayOptions.SelectedClimbZone);
                    case SearchField.Types.ActiveDistance:
                        return ActivityInfoCache.Instance.GetInfo(item).ActiveLapsTotalDetail.EndDistanceMeters;
                    case SearchField.Types.RestDistance:
                        return ActivityInfoCache.Instance.GetInfo(item).RestLapsTotalDetail.EndDistanceMeters;
                    default:
                        return ActivityInfoCache.Instance.GetInfo(item).DistanceMeters;
                }
            }

            /// <summary>
            /// Exactly compares in the user's unit and precision, not in meters. For example, with
            /// value1Length 10.02 km and precision 2, an activity of 10023 m becomes 10.023 km,
            /// rounds to 10.02 and matches.
            /// </summary>
            public override bool Matches(ILogbook logbook, IActivity item)
            {
                if (OperatorType != OperatorTypes.Exactly)
                    return base.Matches(logbook, item);

                double itemValueMeters = GetItemValue(item);
                return Math.Round(Length.Convert(itemValueMeters, Length.Units.Meter, value1Length.ValueUnits), precision) == value1Length.Value;
            }

            public override IActivityFilterPart Clone()
            {
                return new DistanceFilter(this);
            }

            protected int Precision
            {
                get
                {
                    return precision;
                }
                set
                {
                    precision = value;
                }
            }

            protected virtual string ValueText(Length value, bool forEditor)
            {
                // Lowercase is used only outside the editor, so the unit label fits into the
                // running filter sentence.
                if (value == null)
                    return "";

                string text = Length.ToString(value.Value, value.ValueUnits) + " " +
                    Length.LabelAbbr(value.ValueUnits);
                if (!forEditor)
                    return text.ToLower();

                return text;
            }

            /// <summary>
            /// The editor form leaves out the field name and the operator. About shows the entered
            /// centre value when one was kept, and otherwise the lower bound. Any other operator
            /// shows the value list.
            /// </summary>
            protected override string FilterText(bool forEditor)
            {
                string fieldName = forEditor ? "" : SearchField.FieldSearchName + " ";
                switch (OperatorType)
                {
                    case OperatorTypes.About:
                        {
                            string operatorText = !forEditor && ShowOperator ? OperatorText(OperatorType) : "";
                            // aboutValueLength is null unless the About constructor or ReadXml set
                            // it.
                            return fieldName + operatorText + ValueText(aboutValueLength != null ? aboutValueLength : value1Length, forEditor);
                        }
                    case OperatorTypes.Exactly:
                    case OperatorTypes.Less:
                    case OperatorTypes.More:
                        {
                            string operatorText = !forEditor && ShowOperator ? OperatorText(OperatorType) : "";
                            return fieldName + operatorText + ValueText(value1Length, forEditor);
                        }
                    case OperatorTypes.Between:
                        return fieldName + RangeDisplayText(ValueText(value1Length, forEditor), ValueText(value2Length, forEditor));
                    default:
                        return fieldName + ValueText(valuesLength, forEditor);
                }
            }

            /// <summary>
            /// A single value is shown bare instead of as a one-item list. Every other count,
            /// including zero, goes through ListText.
            /// </summary>
            protected virtual string ValueText(IList<Length> values, bool forEditor)
            {
                if (values.Count == 1)
                {
                    return ValueText(values[0], forEditor);
                }
                else
                {
                    return ListText(values, forEditor);
                }
            }

            protected virtual string ListText(IList<Length> values, bool forEditor)
            {
                IList<string> convertedValues = new List<string>();
                foreach (Length value in values)
                {
                    convertedValues.Add(ValueText(value, forEditor));
                }
                return ListDisplayText(convertedValues, !forEditor);
            }

            /// <summary>
            /// Builds new Length objects from each source Length instead of keeping references, so
            /// the clone and the original do not share Length instances.
            /// </summary>
            protected DistanceFilter(DistanceFilter filter)
                : base(filter)
            {
                this.value1Length = filter.value1Length != null ? new Length(filter.value1Length.Value, filter.value1Length.ValueUnits) : null;
                this.precision = filter.precision;
                this.value2Length = filter.value2Length != null ? new Length(filter.value2Length.Value, filter.value2Length.ValueUnits) : null;
                this.aboutValueLength = filter.aboutValueLength != null ? new Length(filter.aboutValueLength.Value, filter.aboutValueLength.ValueUnits) : null;
                foreach (Length v in filter.valuesLength)
                {
                    valuesLength.Add(new Length(v.Value, v.ValueUnits));
                }
            }
            /// <summary>
            /// Every distance reaches the base class in meters through this conversion.
            /// </summary>
            private static double ToDouble(Length length)
            {
                return Length.Convert(length.Value, length.ValueUnits, Length.Units.Meter);
            }
            private static IList<double> ToDoubleList(IList<Length> values)
            {
                IList<double> dist = new List<double>();
                foreach (Length n in values)
                {
                    dist.Add(Length.Convert(n.Value, n.ValueUnits, Length.Units.Meter));
                }
                return dist;
            }

            private void CoerceParameters()
            {
                SearchField.ChangeAnyType(SearchField.Types.Distance);
            }

            public DistanceFilter()
            {
            }

            /// <summary>
            /// For v1 and v2, the current field value is passed to ReadLength as the fallback. For
            /// about and list entries, a NaN kilometer Length is passed, so an entry that yields
            /// NaN is skipped and does not become a real value.
            /// </summary>
            public override void ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
            {
                base.ReadXml(xmlDoc, nsmgr, node);

                XmlNode valueNode = node.SelectSingleNode("ns:v1", nsmgr);
                if (valueNode is XmlElement)
                {
                    value1Length = ReadLength((XmlElement)valueNode, "d", "u", value1Length);
                }

                valueNode = node.SelectSingleNode("ns:v2", nsmgr);
                if (valueNode is XmlElement)
                {
                    value2Length = ReadLength((XmlElement)valueNode, "d", "u", value2Length);
                }

                valueNode = node.SelectSingleNode("ns:about", nsmgr);
                if (valueNode is XmlElement)
                {
                    Length temp = ReadLength((XmlElement)valueNode, "d", "u", new Length(double.NaN, Length.Units.Kilometer));
                    if (temp != null && !double.IsNaN(temp.Value))
                    {
                        aboutValueLength = temp;
                    }
                }

                // List entries are appended to whatever valuesLength already holds.
                XmlNodeList list = node.SelectNodes("ns:lengths/ns:v", nsmgr);
                foreach (XmlElement valueElement in list)
                {
                    Length temp = ReadLength(valueElement, "d", "u", new Length(double.NaN, Length.Units.Kilometer));
                    if (temp != null && !double.IsNaN(temp.Value))
                    {
                        valuesLength.Add(temp);
                    }
                }

                // Precision is recomputed from the units that were loaded, so Exactly matching
                // rounds the same way it did when the filter was built.
                this.precision = Length.DefaultDecimalPrecision(value1Length.ValueUnits);
            }

            /// <summary>
            /// v1 and v2 are always written, about only when it is set, and lengths only when the
            /// list has entries. The element names and the d/u attribute keys match those that
            /// ReadXml looks for.
            /// </summary>
            public override void WriteXml(XmlDocument xmlDoc, XmlElement node)
            {
                base.WriteXml(xmlDoc, node);

                XmlElement elem = xmlDoc.CreateElement("v1");
                node.AppendChild(elem);
                WriteLength(elem, "d", "u", value1Length);

                elem = xmlDoc.CreateElement("v2");
                node.AppendChild(elem);
                WriteLength(elem, "d", "u", value2Length);

                if (aboutValueLength != null)
                {
                    elem = xmlDoc.CreateElement("about");
                    node.AppendChild(elem);
                    WriteLength(elem, "d", "u", aboutValueLength);
                }

                if (valuesLength.Count > 0)
                {
                    XmlElement valuesElement = xmlDoc.CreateElement("lengths");
                    node.AppendChild(valuesElement);

                    foreach (Length v in valuesLength)
                    {
                        elem = xmlDoc.CreateElement("v");
                        WriteLength(elem, "d", "u", v);
                        valuesElement.AppendChild(elem);
                    }
                }
            }

        }

        /// <summary>
        /// Compares raw numbers with no unit conversion. The only exception is calories, which
        /// follow the user's energy unit.
        /// </summary>
        public class NumberFilter : DoubleValueFilterBase
        {
            public NumberFilter(SearchField field, OperatorTypes operatorType, double value)
                : base(field, operatorType, value)
            {
                // About spans ±5% of the value. For example, 100 gives Value1 95 and Value2 105.
                if (operatorType == OperatorTypes.About)
                {
                    AboutValue = value;
                    double aboutRate = 0.05; // default 5% range
                    double aboutRange = AboutValue * aboutRate;
                    Value1 = AboutValue - aboutRange;
                    Value2 = AboutValue + aboutRange;
                }
            }

            public NumberFilter(SearchField field, double start, double end)
                : base(field, start, end)
            {
            }

            public NumberFilter(SearchField field, IList<double> values)
                : base(field, values)
            {
            }

            public NumberFilter()
            {
            }

            public override double GetItemValue(IActivity item)
            {
                // set according to custom field
                if (SearchField.IsCustomField)
                {
                    // Only a custom value boxed as a double is used; any other type, a missing
                    // definition or an exception gives NaN.
                    ICustomDataFieldDefinition customFieldDefinition = SearchField.CustomField;
                    if (customFieldDefinition != null)
                    {
                        try
                        {
                            double? doubleValue = item.GetCustomDataValue(customFieldDefinition) as double?;
                            if (doubleValue != null && doubleValue.HasValue)
                            {
                                return doubleValue.Value;
                            }
                        }
                        catch { }
                    }
                    return double.NaN;
                }

                switch (SearchField.Type)
                {
                    // Totals are converted from calories into the preferred energy unit and
                    // rounded. When Application.Instance is null, they stay in calories.
                    case SearchField.Types.Calories:
                        Energy.Units energyUnits = (Application.Instance != null) ?
                            Application.Instance.SystemPreferences.EnergyUnits : Energy.Units.Calorie;
                        return Math.Round(Energy.Convert((double)item.TotalCalories,
                            Energy.Units.Calorie, energyUnits));
                    case SearchField.Types.AvgGrade:
                        // The cached grade is multiplied by 100 to give a percentage, for example
                        // 0.035 becomes 3.5.
                        float g1 = ActivityInfoCache.Instance.GetInfo(item).AverageGrade;
                        double val = g1 * 100; // Grade in percent
                        return val;
                    case SearchField.Types.MaxGrade:
                        float g2 = ActivityInfoCache.Instance.GetInfo(item).MaximumGrade;
                        double val2 = g2 * 100; // Grade in percent
                        return val2;
                    case SearchField.Types.AvgCadence:
                        return ActivityInfoCache.Instance.GetInfo(item).AverageCadence;
                    case SearchField.Types.MaxCadence:
                        return ActivityInfoCache.Instance.GetInfo(item).MaximumCadence;
                    case SearchField.Types.ActiveAvgCadence:
                        return ActivityInfoCache.Instance.GetInfo(item).ActiveLapsTotalDetail.AverageCadencePerMinute;
                    case SearchField.Types.RestAvgCadence:
                        return ActivityInfoCache.Instance.GetInfo(item).RestLapsTotalDetail.AverageCadencePerMinute;
                    case SearchField.Types.AvgHeartRate:
                        return ActivityInfoCache.Instance.GetInfo(item).AverageHeartRate;
                    case SearchField.Types.MaxHeartRate:
                        return ActivityInfoCache.Instance.GetInfo(item).MaximumHeartRate;
                    case SearchField.Types.ActiveAvgHeartRate:
                        return ActivityInfoCache.Instance.GetInfo(item).ActiveLapsTotalDetail.AverageHeartRatePerMinute;
                    case SearchField.Types.RestAvgHeartRate:
                        return ActivityInfoCache.Instance.GetInfo(item).RestLapsTotalDetail.AverageHeartRatePerMinute;
                    case SearchField.Types.AvgPower:
                        return ActivityInfoCache.Instance.GetInfo(item).AveragePower;
                    case SearchField.Types.MaxPower:
                        return ActivityInfoCache.Instance.GetInfo(item).MaximumPower;
                    case SearchField.Types.ActiveAvgPower:
                        return ActivityInfoCache.Instance.GetInfo(item).ActiveLapsTotalDetail.AveragePowerWatts;
                    case SearchField.Types.RestAvgPower:
                        return ActivityInfoCache.Instance.GetInfo(item).RestLapsTotalDetail.AveragePowerWatts;
                }
                // Field types not listed in the switch give NaN.
                return double.NaN;
            }

            public override IActivityFilterPart Clone()
            {
                return new NumberFilter(this);
            }

            private NumberFilter(NumberFilter filter)
                : base(filter)
            {
            }
        }

        /// <summary>
        /// Reuses the distance machinery by treating a speed in units per hour as the distance
        /// covered in one second. For example, 36 km/h becomes 0.01 km, which is 10 m, so the base
        /// works in meters per second.
        /// </summary>
        public class SpeedFilter : DistanceFilter
        {
            /// <summary>
            /// Entered speed in units per hour, rounded to one decimal; Exactly matching compares
            /// against it.
            /// </summary>
            private double speed;

            public SpeedFilter(SearchField field, OperatorTypes operatorType, Length value)
                : base(field, operatorType, new Length(value.Value / 3600, value.ValueUnits))
            {
                // The base constructor has already called DistanceFilter's own CoerceParameters
                // with Distance. This call then passes AvgSpeed to the field.
                CoerceParameters();
                this.Precision = 1; // precision is different than distance filter
                // The base About logic has already set a 1% range on the per-second length; here
                // it is replaced. The new half-width is 5% of the per-hour value, clamped to
                // 0.1–0.5. For example, 36 km/h gives 1.8, clamped to 0.5, so the bounds become
                // 35.5 and 36.5 km/h, which are about 9.86 and 10.14 m/s.
                if (operatorType == OperatorTypes.About)
                {
                    double aboutRange = value.Value * ((double)0.05);
                    aboutRange = Math.Max(aboutRange, 0.1);
                    aboutRange = Math.Min(aboutRange, 0.5);
                    Value1Length = new Length((value.Value - aboutRange) / 3600, value.ValueUnits);
                    Value2Length = new Length((value.Value + aboutRange) / 3600, value.ValueUnits);
                }
                else if (operatorType == OperatorTypes.Exactly)
                {
                    // For example, 25.46 is stored as 25.5, matching the one-decimal rounding in
                    // Matches.
                    speed = Math.Round(value.Value, Precision);
                }
            }

            public SpeedFilter(SearchField field, Length start, Length end)
                : base(field, new Length(start.Value / 3600, start.ValueUnits),
                    new Length(end.Value / 3600, end.ValueUnits))
            {
                CoerceParameters();
            }

            /// <summary>
            /// Gives meters per second for a lap total, or 0 when the elapsed time is zero or
            /// negative. For example, 5000 m in 1250 s gives 4.
            /// </summary>
            public double LapSpeed(LapDetailInfo lapInfo)
            {
                double meters = lapInfo.EndDistanceMeters;
                TimeSpan time = lapInfo.EndElapsed;
                if (time.TotalSeconds > 0)
                    return meters / time.TotalSeconds;
                else
                    return 0;
            }

            /// <summary>
            /// Pace field types read the same speed sources as their speed counterparts, so every
            /// result is in meters per second.
            /// </summary>
            public override double GetItemValue(IActivity item)
            {
                switch (SearchField.Type)
                {
                    case SearchField.Types.MaxSpeed:
                    case SearchField.Types.MaxPace:
                        return ActivityInfoCache.Instance.GetInfo(item).FastestSpeedMetersPerSecond;
                    case SearchField.Types.ActiveAvgSpeed:
                    case SearchField.Types.ActiveAvgPace:
                        return LapSpeed(ActivityInfoCache.Instance.GetInfo(item).ActiveLapsTotalDetail);
                    case SearchField.Types.RestAvgSpeed:
                    case SearchField.Types.RestAvgPace:
                        return LapSpeed(ActivityInfoCache.Instance.GetInfo(item).RestLapsTotalDetail);
                    default:
                        return ActivityInfoCache.Instance.GetInfo(item).AverageSpeedMetersPerSecond;
                }
            }

            /// <summary>
            /// Exactly scales the activity's meters per second by 3600 to get distance per hour in
            /// the entered unit, rounds it to Precision and compares it with speed. For example,
            /// 6.95 m/s gives 25.02 km/h, which rounds to 25.0.
            /// </summary>
            public override bool Matches(ILogbook logbook, IActivity item)
            {
                if (OperatorType != OperatorTypes.Exactly)
                    return base.Matches(logbook, item);

                double itemValueMeters = GetItemValue(item);
                return Math.Round(Length.Convert(itemValueMeters * 3600, Length.Units.Meter, Value1Length.ValueUnits), Precision) == speed;
            }

            public override IActivityFilterPart Clone()
            {
                return new SpeedFilter(this);
            }

            /// <summary>
            /// Stored Lengths hold distance per second, so the meter value is formatted as a speed
            /// over one second in the Length's own unit.
            /// </summary>
            protected override string ValueText(Length value, bool forEditor)
            {
                if (value == null)
                    return "";

                Length oneDisplayUnit = new Length(1, value.ValueUnits);
                return DravoVanSoftware.Common.Data.Measurement.Speed.ToSpeedString(Length.Convert(value.Value, value.ValueUnits, Length.Units.Meter),
                    TimeSpan.FromSeconds(1), oneDisplayUnit, "") + " " +
                        DravoVanSoftware.Common.Data.Measurement.Speed.Label(DravoVanSoftware.Common.Data.Measurement.Speed.Units.Speed, oneDisplayUnit);
            }

            protected SpeedFilter(SpeedFilter filter)
                : base(filter)
            {
                this.speed = filter.speed;
            }

            private void CoerceParameters()
            {
                SearchField.ChangeAnyType(SearchField.Types.AvgSpeed);
            }

            public SpeedFilter()
            {
            }

            public override void ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
            {
                base.ReadXml(xmlDoc, nsmgr, node);

                // The base ReadXml resets precision from the units, so the speed precision of 1 is
                // set again afterwards. The current speed is passed as the fallback when the spd
                // attribute is read.
                this.Precision = 1; // precision is different than distance filter
                speed = XmlUtils.ReadAttrib(node, "spd", speed);

            }

            public override void WriteXml(XmlDocument xmlDoc, XmlElement node)
            {
                base.WriteXml(xmlDoc, node);

                node.SetAttribute("spd", XmlConvert.ToString(speed));
            }

        }

        public partial class PaceFilter : SpeedFilter
        {
            /// <summary>
            /// Whole seconds of the entered pace for Exactly, truncated by the int cast, so 299.7 s
            /// becomes 299.
            /// </summary>
            private int paceSeconds = 0;
            // Keep original values to avoid rounding errors and unit conversions:
            private TimeSpan originalTime = TimeSpan.Zero;
            private Length originalDistance = new Length(0, Length.Units.Kilometer);

            /// <summary>
            /// The pace is turned into a speed per hour by PaceLength. SpeedFilter then divides
            /// that by 3600, so all comparisons run on the same meters-per-second values as speed.
            /// </summary>
            public PaceFilter(SearchField field, OperatorTypes operatorType, TimeSpan time, Length distance)
                : base(field, operatorType, PaceLength(time, distance))
            {
                originalTime = time;
                originalDistance = new Length(distance.Value, distance.ValueUnits);

                // The half-width is the pace in seconds divided by 60, clamped to 5–60 seconds.
                // The slower pace, time plus range, gives the lower speed and so sets Value1.
                // Multiplying by 3600 makes PaceLength return distance per second instead of per
                // hour. For example, 300 s per km gives 1/305 km (about 3.28 m/s) up to 1/295 km
                // (about 3.39 m/s).
                if (operatorType == OperatorTypes.About)
                {
                    double aboutRange = time.TotalSeconds / 60;
                    aboutRange = Math.Max(aboutRange, 5);
                    aboutRange = Math.Min(aboutRange, 60);
                    Value1Length = PaceLength(TimeSpan.FromSeconds((time.TotalSeconds + aboutRange) * 3600), distance);
                    Value2Length = PaceLength(TimeSpan.FromSeconds((time.TotalSeconds - aboutRange) * 3600), distance);
                }
                else if (operatorType == OperatorTypes.Exactly)
                {
                    paceSeconds = (int)time.TotalSeconds;
                }
            }

            /// <summary>
            /// Converts a pace - time and distance - to a speed, distance per time period.
            /// Speed (m/s) = 1 / pace (s/m).
            /// </summary>
            private static Length PaceLength(TimeSpan time, Length distance)
            {
                // A zero or negative time yields a speed of -1 in the distance's units.
                if (time.TotalSeconds <= 0)
                {
                    // avoid division by zero
                    return new Length(-1, distance.ValueUnits);
                }
                // For example, 1 km in 300 s is 1 / (300/3600) h, which is 12 km/h.
                return new Length(distance.Value / time.TotalHours, distance.ValueUnits);
            }

        }

    }
}
