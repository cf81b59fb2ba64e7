using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Xml;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Util;
using TimeOfDay = DravoVanSoftware.Common.Data.Measurement.Time.TimeOfDay;

namespace DravoVanSoftware.SportTracks.Data.Preferences
{
	public partial class ActivityFilterCriteria : INotifyPropertyChanged
	{
		#region SpeedFilter

		public partial class PaceFilter : SpeedFilter
		{
			#region Public Interface

			///<summary>
			/// Create a pace filter
			///</summary>
			///<param name="field"></param>
			///<param name="start">starting time</param>
			///<param name="startDistance"></param>
			///<param name="end">ending time</param>
			///<param name="endDistance"></param>
			public PaceFilter(SearchField field, TimeSpan start, Length startDistance, TimeSpan end, Length endDistance)
				: base(field, PaceLength(start, startDistance), PaceLength(end, endDistance))
			{
				// Forces the field type to AvgPace before the values are shown or matched.
				CoerceParameters();
				originalTime = start;
				// Copies the distance so later changes to the caller's Length do not alter the
				// value shown to the user.
				originalDistance = new Length(startDistance.Value, startDistance.ValueUnits);
			}

			/// <summary>
			/// Time property displayed to user
			/// </summary>
			public TimeSpan OriginalTime
			{
				get { return originalTime; }
			}

			/// <summary>
			/// Distance property displayed to user
			/// </summary>
			public Length OriginalDistance
			{
				get { return originalDistance; }
			}

			/// <summary>
			/// Exactly compares whole-second pace with the value the user typed; Less and More
			/// compare the stored speed in the reversed sense.
			/// </summary>
			public override bool Matches(ILogbook logbook, IActivity item)
			{
				switch (OperatorType)
				{
					case OperatorTypes.Exactly:
						// Filter item must be exactly equal to our value
						double itemValue = GetItemValue(item);
						if (double.IsNaN(itemValue))
							// Nan is treated as an empty field
							return double.IsNaN(Value1);
						// Converts the item's average speed from meters to the user's distance
						// unit. For example, 3 m/s becomes about 0.003 km per second.
						double itemValueInOriginalDistanceUnits = Length.Convert(itemValue, Length.Units.Meter, originalDistance.ValueUnits);
						// Gives the seconds needed to cover the user's distance at the item's
						// speed. For example, 1 km at 0.003 km/s is about 333 s.
						double originalDistanceValueRelativeToItem = originalDistance.Value / itemValueInOriginalDistanceUnits;
						double itemPaceValue = originalDistanceValueRelativeToItem / 1;
						// Rounding to whole seconds matches the resolution of paceSeconds, which
						// ReadXml sets by truncating originalTime.
						int itemPaceValueInSeconds = (int)Math.Round(itemPaceValue);
						// Somewhat cheesy, but since we only measure in seconds (as opposed to speed measured in miles or km), let's ignore the fraction rounding error
						return itemPaceValueInSeconds == paceSeconds;
					case OperatorTypes.Less:
						// Note that we're reversing these calls because higher speed values
						// are actually lower pace values
						return Value1 < GetItemValue(item);
					case OperatorTypes.More:
						// Note that we're reversing these calls because higher speed values
						// are actually lower pace values
						return Value1 > GetItemValue(item);
					default:
						return base.Matches(logbook, item);
				}
			}

			public override IActivityFilterPart Clone()
			{
				return new PaceFilter(this);
			}

			#endregion

			#region Private members

			protected override string ValueText(Length value, bool forEditor)
			{
				if (value == null)
					return "";

				Length unitLabel = new Length(1, value.ValueUnits);
				// The value is a speed per second, so it is rendered as a pace over one second in
				// the unit of the stored length.
				return Speed.ToPaceString(Length.Convert(value.Value, value.ValueUnits, Length.Units.Meter), TimeSpan.FromSeconds(1), unitLabel, "") + " " + Speed.Label(Speed.Units.Pace, unitLabel);
			}

			protected PaceFilter(PaceFilter filter)
				: base(filter)
			{
				originalTime = filter.originalTime;
				// Builds a new Length so the clone never shares its distance instance with the
				// source.
				originalDistance = new Length(filter.originalDistance.Value, filter.originalDistance.ValueUnits);
				paceSeconds = filter.paceSeconds;
			}

			private void CoerceParameters()
			{
				SearchField.ChangeAnyType(SearchField.Types.AvgPace);
			}

			#endregion
			#region Serialization

			public PaceFilter()
			{
			}

			public override void ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
			{
				base.ReadXml(xmlDoc, nsmgr, node);
				// A missing "tm" attribute reads as zero seconds.
				originalTime = TimeSpan.FromSeconds(XmlUtils.ReadAttrib(node, "tm", 0.0));
				XmlNode xnodPace = node.SelectSingleNode("ns:pace", nsmgr);
				// Without a pace element the distance keeps its current value.
				if (xnodPace is XmlElement)
					originalDistance = ReadLength((XmlElement)xnodPace, "d", "u", originalDistance);
				// Truncates rather than rounds, so a stored 299.7 s matches items whose pace
				// rounds to 299.
				paceSeconds = (int)originalTime.TotalSeconds;
			}

			public override void WriteXml(XmlDocument xmlDoc, XmlElement node)
			{
				base.WriteXml(xmlDoc, node);
				// Only the time and distance the user entered are written here; the speed values
				// are written by the base class.
				node.SetAttribute("tm", XmlConvert.ToString(originalTime.TotalSeconds));
				XmlElement paceNode = xmlDoc.CreateElement("pace");
				node.AppendChild(paceNode);
				WriteLength(paceNode, "d", "u", originalDistance);
			}
			#endregion
		}
		#endregion

		#region YearFilter

		public class YearFilter : DoubleValueFilterBase, IActivityFilterPart
		{
			public YearFilter(SearchField field, OperatorTypes operatorType, int value) : base(field, operatorType, value)
			{
				CoerceParameters();
			}

			public YearFilter(SearchField field, int start, int end) : base(field, start, end)
			{
				CoerceParameters();
			}

			public YearFilter(SearchField field, IList<int> values) : base(field, ToDoubleList(values))
			{
				CoerceParameters();
			}

			public YearFilter()
			{
			}

			public override double GetItemValue(IActivity item)
			{
				// Year is taken from the activity's local start time, not from UTC.
				DateTime value = Activity.LocalTime(item, item.StartTime);
				return value.Year;
			}

			public override IActivityFilterPart Clone()
			{
				return new YearFilter(this);
			}

			protected override bool ShowOperator
			{
				get
				{
					// Exactly and List show only the value, for example "2012", with no operator
					// text.
					return OperatorType == OperatorTypes.Less ||
								 OperatorType == OperatorTypes.More;
				}
			}

			protected override string ValueText(double value, bool forEditor)
			{
				// Format "0." prints the year with no decimal places.
				return value.ToString("0.");
			}
			private YearFilter(YearFilter filter)
				: base(filter)
			{
			}

			private void CoerceParameters()
			{
				SearchField.ChangeAnyType(SearchField.Types.StartDate);
				// An About match on a year, month, date or weekday has no sensible tolerance, so
				// it becomes Exactly.
				if (OperatorType == OperatorTypes.About)
					OperatorType = OperatorTypes.Exactly;
			}
		}
		#endregion

		#region MonthOfYearFilter

		public class MonthOfYearFilter : DoubleValueFilterBase, IActivityFilterPart
		{
			#region Public Interface

			public MonthOfYearFilter(SearchField field, OperatorTypes operatorType, int value) : base(field, operatorType, value)
			{
				CoerceParameters();
			}

			public MonthOfYearFilter(SearchField field, int start, int end) : base(field, start, end)
			{
				CoerceParameters();
			}

			public MonthOfYearFilter(SearchField field, IList<int> values) : base(field, ToDoubleList(values))
			{
				CoerceParameters();
			}

			public MonthOfYearFilter()
			{
			}

			/// <summary>
			/// Expands the operator into the explicit months it covers, so the editor can tick
			/// them. For example, Less 3 gives 1..3 and More 10 gives 10..12.
			/// </summary>
			public IList<int> EditorMonths
			{
				get
				{
					switch (OperatorType)
					{
						case OperatorTypes.About:
						case OperatorTypes.Exactly:
							// Casts to int, so the month value is assumed to be whole.
							return new int[] {(int)Value1};
						case OperatorTypes.Less:
							return IntegerRangeToList(1, (int)Value1);
						case OperatorTypes.More:
							return IntegerRangeToList((int)Value1, 12);
						case OperatorTypes.Between:
							return IntegerRangeToList((int)Value1, (int)Value2);
						default:
							return ToIntList(Values);
					}
				}
			}

			public override double GetItemValue(IActivity item)
			{
				DateTime value = Activity.LocalTime(item, item.StartTime);
				return value.Month;
			}

			public override IActivityFilterPart Clone()
			{
				return new MonthOfYearFilter(this);
			}

			#endregion

			#region Private members

			protected override bool ShowOperator
			{
				get
				{
					return OperatorType == OperatorTypes.Less ||
								 OperatorType == OperatorTypes.More;
				}
			}

			protected override string FilterText(bool forEditor)
			{
				if (!forEditor)
					return base.FilterText(forEditor);

				// The editor always lists the months, whatever operator is stored.
				return ValueText(ToDoubleList(EditorMonths), forEditor);
			}

			protected override string ValueText(double value, bool forEditor)
			{
				// MonthNames is zero based while months are 1..12, so value 1 gives January.
				// Values outside 1..12 throw.
				string result = (DateTimeFormatInfo.CurrentInfo).MonthNames[(int)value - 1];
				return forEditor ? result : result.ToLower();
			}

			protected override string ListText(IList<double> values, bool forEditor)
			{
				// The shorter month names are short enough
				// that we  never need to show the "many items" text, but for the editor,
				// that's what we want
				if (!forEditor)
					return base.ListText(values, forEditor);

				IList<string> monthNames = new List<string>();

				double v;
				foreach (double d in values)
				{
					v = d;
					// GetAbbreviatedMonthName takes the month number 1..12 directly, with no minus
					// one.
					monthNames.Add((DateTimeFormatInfo.CurrentInfo).GetAbbreviatedMonthName((int)v));
				}
				return ListDisplayText(monthNames, false);
			}
			private MonthOfYearFilter(MonthOfYearFilter filter)
				: base(filter)
			{
			}

			private void CoerceParameters()
			{
				SearchField.ChangeAnyType(SearchField.Types.StartDate);
				if (OperatorType == OperatorTypes.About)
					OperatorType = OperatorTypes.Exactly;
			}

			#endregion
		}
		#endregion

		#region DateFilter
		public class DateFilter : FilterBase, IActivityFilterPart
		{
			#region Public Interface

			/// <summary>
			/// Create an exact or less than or greater than filter
			/// </summary>
			/// <param name="field"></param>
			/// <param name="operatorType">Exactly, Less, or More</param>
			/// <param name="value">Value to check against</param>
			public DateFilter(SearchField field, OperatorTypes operatorType, DateTime value)
				: this(field, operatorType)
			{
				value1 = value;
				CoerceParameters();
			}

			/// <summary>
			/// For creating a Between filter. Min must be <= max.
			/// </summary>
			/// <param name="field"></param>
			/// <param name="start"></param>
			/// <param name="end"></param>
			public DateFilter(SearchField field, DateTime start, DateTime end)
				: this(field, OperatorTypes.Between)
			{
				value1 = start;
				value2 = end;
				// Keeps value1 <= value2, which the Between match relies on.
				if (value2 < value1)
					// Swap them if necessary
					Swap(ref value1, ref value2);
				CoerceParameters();
			}

			/// <summary>
			/// For creating a List filter. Non-empty list.
			/// </summary>
			/// <param name="field"></param>
			/// <param name="values"></param>
			public DateFilter(SearchField field, IList<DateTime> values)
				: this(field, OperatorTypes.List)
			{
				this.values = values;
				CoerceParameters();
			}

			public virtual string EditorText
			{
				get { return FilterText(true); }
			}

			public virtual string SearchDisplayText
			{
				get { return FilterText(false); }
			}

			public OperatorTypes OperatorType
			{
				get { return operatorType; }
			}

			/// <summary>
			/// The first filter criteria value. This value must be set for all
			/// filter types (Exactly, Less, More, Between, List)
			/// </summary>
			public virtual DateTime Value1
			{
				get { return value1; }
			}

			/// <summary>
			/// The second filter criteria value. This value must be set for "between" filters.
			/// </summary>
			public virtual DateTime Value2
			{
				get { return value2; }
			}

			/// <summary>
			/// These values must be set for all "list" filters.
			/// </summary>
			public virtual IList<DateTime> Values
			{
				get { return values; }
			}

			/// <summary>
			/// Retrieve the value in an activity that this filter applies to,
			/// for instance, the start date.  Useful for checking other
			/// references to the same filter value.
			/// </summary>
			/// <param name="item"></param>
			/// <returns>equivalent value of item for this filter</returns>
			public virtual DateTime GetItemValue(IActivity item)
			{
				// Drops the time of day, so all date comparisons are whole local days.
				return Activity.LocalTime(item, item.StartTime).Date;
			}

			/// <summary>
			/// Run all the Filter Criteria on a given activity, to
			/// see if there's a match
			/// </summary>
			/// <param name="item"></param>
			/// <returns>true if the filter criteria match the activity</returns>
			public virtual bool Matches(ILogbook logbook, IActivity item)
			{
				DateTime t = GetItemValue(item);
				switch (operatorType)
				{
					case OperatorTypes.Exactly:
						return t == value1;
					case OperatorTypes.Less:
						// Less and More include the boundary day.
						return t <= value1;
					case OperatorTypes.More:
						return t >= value1;
					case OperatorTypes.About:
					// About falls through to the Between range test. The constructors map About to
					// Exactly, but ReadXml can still load About.
					case OperatorTypes.Between:
						return (t >= value1 && t <= value2);
					default:
						// List and any other operator test membership in Values. An empty list
						// never matches.
						return Values.Contains(t);
				}
			}

			/// <summary>
			/// Return a clone of this object
			/// </summary>
			/// <returns></returns>
			public virtual IActivityFilterPart Clone()
			{
				return new DateFilter(this);
			}

			#endregion
			#region Private members

			protected virtual string FilterText(bool forEditor)
			{
				// Search text carries the field name prefix; editor text does not.
				string searchEntry = forEditor ? "" : SearchField.FieldSearchName + " ";
				switch (operatorType)
				{
					case OperatorTypes.Exactly:
					case OperatorTypes.Less:
					case OperatorTypes.More:
						string opText = (!forEditor && ShowOperator ? OperatorText(OperatorType) : "");
						return searchEntry + opText + ValueText(this.Value1, forEditor);
					case OperatorTypes.Between:
						return searchEntry + RangeDisplayText(ValueText(this.Value1, forEditor), ValueText(this.Value2, forEditor));
					default:
						return searchEntry + ValueText(this.Values, forEditor);
				}
			}

			protected virtual bool ShowOperator
			{
				get
				{
					return OperatorType == OperatorTypes.Less ||
						     OperatorType == OperatorTypes.More;
				}
			}

			/// <summary>
			/// Return a list sorted consecutively, if the user didn't do that already
			/// </summary>
			/// <returns>list of values sorted</returns>
			protected virtual IList<DateTime> SortValues(IList<DateTime> values)
			{
				// There's no type out there that handles sorting AND removal of duplicates. So here a
				// "sorted list" is just that, not a set
				SortedList<DateTime, DateTime> sorted = new SortedList<DateTime, DateTime>();
				// Skips duplicates, because SortedList throws when a key is added twice.
				foreach (DateTime v in values)
					if (!sorted.ContainsKey(v))
						sorted.Add(v,v);
				return sorted.Values;
			}

			protected virtual string ValueText(IList<DateTime> values, bool forEditor)
			{
				// A single value shows as a plain value, not as a one-item list.
				if (values.Count == 1)
					return ValueText(values[0], forEditor);
				return ListText(SortValues(values), forEditor);
			}

			protected virtual string ValueText(DateTime value, bool forEditor)
			{
				return value.ToShortDateString();
			}

			protected virtual string RangeText(DateTime value1, DateTime value2, bool forEditor)
			{
				return RangeDisplayText(ValueText(value1, forEditor), ValueText(value2, forEditor));
			}

			protected virtual string ListText(IList<DateTime> values, bool forEditor)
			{
				IList<string> valueText = new List<string>();
				foreach (DateTime i in values)
					valueText.Add(ValueText(i, forEditor));
				return ListDisplayText(valueText, !forEditor);
			}

			protected DateFilter(SearchField field, OperatorTypes operatorType)
				: base(field)
			{
				this.operatorType = operatorType;
			}

			protected DateFilter(DateFilter filter)
				: base(filter.SearchField)
			{
				operatorType = filter.operatorType;
				value1 = filter.value1;
				value2 = filter.value2;
				// Copies the list so edits to the clone do not reach the source filter.
				values = new List<DateTime>(filter.values);
			}

			private OperatorTypes operatorType;
			/// <summary>
			/// MinValue means unset. WriteXml omits it and ReadXml skips it.
			/// </summary>
			private DateTime value1 = DateTime.MinValue;
			private DateTime value2 = DateTime.MinValue;
			private IList<DateTime> values = new List<DateTime>();

			private void CoerceParameters()
			{
				SearchField.ChangeAnyType(SearchField.Types.StartDate);
				if (operatorType == OperatorTypes.About)
					operatorType = OperatorTypes.Exactly;
			}

			#endregion
			#region Serialization

			public DateFilter()
			{
			}

			public override void ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
			{
				base.ReadXml(xmlDoc, nsmgr, node);
				// Each attribute that is missing keeps its current value, so ReadXml depends on
				// the defaults set by the parameterless constructor.
				operatorType = XmlUtils.ReadEnumAttrib(node, "op", operatorType);
				value1 = XmlUtils.ReadAttrib(node, "v1", value1);
				value2 = XmlUtils.ReadAttrib(node, "v2", value2);

				XmlNodeList valuesNode = node.SelectNodes("ns:values/ns:v", nsmgr);
				// Appends to the existing values, so reading twice into the same instance
				// duplicates entries.
				foreach (XmlElement childNode in valuesNode)
				{
					DateTime val = XmlUtils.ReadAttrib(childNode, "v", DateTime.MinValue);
					if (val != DateTime.MinValue)
						values.Add(val);
				}
			}

			public override void WriteXml(XmlDocument xmlDoc, XmlElement node)
			{
				base.WriteXml(xmlDoc, node);
				node.SetAttribute("op", operatorType.ToString());
				if (value1 != DateTime.MinValue)
					node.SetAttribute("v1", XmlConvert.ToString(value1, XmlDateTimeSerializationMode.Utc));
				if (value2 != DateTime.MinValue)
					node.SetAttribute("v2", XmlConvert.ToString(value2, XmlDateTimeSerializationMode.Utc));
				if (values.Count > 0)
				{
					XmlElement valuesNode = xmlDoc.CreateElement("values");
					node.AppendChild(valuesNode);
					foreach (DateTime val in values)
					{
						XmlElement valNode = xmlDoc.CreateElement("v");
						valNode.SetAttribute("v", XmlConvert.ToString(val, XmlDateTimeSerializationMode.Utc));
						valuesNode.AppendChild(valNode);
					}
				}
			}
			#endregion
		}
		#endregion

		#region DayOfWeekFilter

		public class DayOfWeekFilter : DoubleValueFilterBase, IActivityFilterPart
		{
			#region Public Interface

			/// <summary>
			/// Create an exact or less than or greater than filter, for
			/// one day of week
			/// </summary>
			/// <param name="field"></param>
			/// <param name="operatorType">Exactly, Less, or More</param>
			/// <param name="value">Value to check against</param>
			public DayOfWeekFilter(SearchField field, OperatorTypes operatorType, DayOfWeek value)
				: base(field, operatorType, ToDayPosition(value))
			{
				CoerceParameters();
			}

			/// <summary>
			/// For creating a Between filter, for a range of days of week
			/// </summary>
			/// <param name="field"></param>
			/// <param name="start"></param>
			/// <param name="end"></param>
			public DayOfWeekFilter(SearchField field, DayOfWeek start, DayOfWeek end)
				: base(field, ToDayPosition(start), ToDayPosition(end))
			{
				CoerceParameters();
			}

			/// <summary>
			/// For creating a filter where it's in any of a list of days of week
			/// </summary>
			/// <param name="field"></param>
			/// <param name="values"></param>
			public DayOfWeekFilter(SearchField field, IList<DayOfWeek> values)
				: base(field, ToDayPositions(values))
			{
				CoerceParameters();
			}

			public DayOfWeekFilter()
			{
			}

			public IList<DayOfWeek> EditorDaysOfWeek
			{
				get
				{
					IList<DayOfWeek> list = new List<DayOfWeek>();
					switch (OperatorType)
					{
						case OperatorTypes.About:
						case OperatorTypes.Exactly:
							list.Add(ToDayOfWeek((int)Value1));
							break;
						case OperatorTypes.Less:
							// Less covers the days from the start of the week through Value1.
							// Because positions are used, the comparison follows the user's week
							// order.
							for (int i = ToDayPosition(StartOfWeek); i <= (int)Value1; i++)
								list.Add(ToDayOfWeek(i));
							break;
						case OperatorTypes.More:
							for (int i = (int)Value1; i <= ToDayPosition(EndOfWeek); i++)
								list.Add(ToDayOfWeek(i));
							break;
						case OperatorTypes.Between:
							for (int i = (int)Value1; i <= (int)Value2; i++)
								list.Add(ToDayOfWeek(i));
							break;
						default:
							// List values
							foreach (double d in Values)
								list.Add(ToDayOfWeek((int)d));
							break;
					}
					return list;
				}
			}

			public override double GetItemValue(IActivity item)
			{
				DateTime value = Activity.LocalTime(item, item.StartTime);
				// Positions let Less, More and Between follow the configured start of week.
				return ToDayPosition(value.DayOfWeek);
			}

			public override IActivityFilterPart Clone()
			{
				return new DayOfWeekFilter(this);
			}
			#endregion

			#region Private members

			protected override bool ShowOperator
			{
				get
				{
					return OperatorType == OperatorTypes.Less ||
						 OperatorType == OperatorTypes.More;
				}
			}

			protected override string FilterText(bool forEditor)
			{
				IList<DayOfWeek> dows = EditorDaysOfWeek;
				// A full Monday-to-Friday set is shown as the weekday label, in any order and for
				// any operator.
				if (IsWeekday(dows))
				{
					string weekday = CommonResources.Text.LabelWeekday;
					return forEditor ? weekday : weekday.ToLower();
				}
				if (IsWeekend(dows))
				{
					string weekend = CommonResources.Text.LabelWeekend;
					return forEditor ? weekend : weekend.ToLower();
				}
				if (!forEditor)
					return base.FilterText(forEditor);
				// The editor shows the explicit list of days expanded from the operator.
				return ValueText(ToDayPositions(EditorDaysOfWeek), forEditor);
			}
			protected override string ValueText(double value, bool forEditor)
			{
				// Converts the position back to a DayOfWeek to index DayNames, which starts at
				// Sunday = 0.
				string result = (DateTimeFormatInfo.CurrentInfo).DayNames[(int)ToDayOfWeek((int)value)];
				return forEditor ? result : result.ToLower();
			}

			protected override string ListText(IList<double> values, bool forEditor)
			{
				// The shorter day names are short enough
				// that we  never need to show the "many items" text, but for the editor,
				// that's what we want
				if (!forEditor)
					return base.ListText(values, forEditor);

				IList<string> dayNames = new List<string>();

				double v;
				foreach (double d in values)
				{
					v = d;
					dayNames.Add((DateTimeFormatInfo.CurrentInfo).GetAbbreviatedDayName(ToDayOfWeek((int)v)));
				}
				return ListDisplayText(dayNames, false);
			}

			private DayOfWeekFilter(DayOfWeekFilter filter)
				: base(filter)
			{

			}

			private DayOfWeek StartOfWeek
			{
				get
				{
					// Sometimes the Application object is null before Activate(), but logbook preferences try to initialize
					if (Application.Instance == null)
						return DayOfWeek.Monday;

					return Application.Instance.SystemPreferences.StartOfWeek;
				}
			}

			private DayOfWeek EndOfWeek
			{
				get
				{
					// Sometimes the Application object is null before Activate(), but logbook preferences try to initialize
					if (Application.Instance == null)
						return DayOfWeek.Sunday;

					// The end of the week is the day before the start. For example, a Monday start
					// (1) gives Sunday (0), and a Sunday start gives -1 + 7 = Saturday.
					int dow = (int)Application.Instance.SystemPreferences.StartOfWeek - 1;
					if (dow < 0)
						dow += 7;
					return (DayOfWeek)dow;
				}

			}

			private bool IsWeekday(IList<DayOfWeek> dows)
			{
				return dows.Count == 5 &&
							 dows.Contains(DayOfWeek.Monday) &&
							 dows.Contains(DayOfWeek.Tuesday) &&
							 dows.Contains(DayOfWeek.Wednesday) &&
							 dows.Contains(DayOfWeek.Thursday) &&
							 dows.Contains(DayOfWeek.Friday);
			}
			private bool IsWeekend(IList<DayOfWeek> dows)
			{
				return
				   dows.Count == 2 && dows.Contains(DayOfWeek.Saturday) && dows.Contains(DayOfWeek.Sunday);
			}

			/// <summary>
			/// Converts a day to its position from the start of the week. For example, with a
			/// Monday start, Sunday becomes 0 - 1 + 7 = 6.
			/// </summary>
			private static int ToDayPosition(DayOfWeek dow)
			{
				// We have to store the DOW position
				// instead of the raw value, otherwise
				// we can't sort them, and we can't run
				// lt or gt comparisons to figure out
				// how they should merge.
				// We return this from the FilterCriteria
				// to keep these two index systems separate,
				// in the case where weeks start on Sundays.
				if (Application.Instance == null)
					return (int)dow;

				int pos = (int)dow - (int)Application.Instance.SystemPreferences.StartOfWeek;
				if (pos < 0)
					pos += 7;
				return pos;
			}
			private static IList<double> ToDayPositions(IList<DayOfWeek> dows)
			{
				IList<double> result = new List<double>();
				foreach (DayOfWeek d in dows)
					result.Add(ToDayPosition(d));
				return result;
			}

			/// <summary>
			/// Inverse of ToDayPosition. For example, with a Monday start, position 6 becomes 6 + 1
			/// - 7 = 0, which is Sunday.
			/// </summary>
			private static DayOfWeek ToDayOfWeek(int position)
			{
				if (Application.Instance == null)
					return (DayOfWeek)position;

				int dow = position + (int)Application.Instance.SystemPreferences.StartOfWeek;
				if (dow > 6)
					dow -= 7;
				return (DayOfWeek)dow;
			}
			private void CoerceParameters()
			{
				SearchField.ChangeAnyType(SearchField.Types.StartDate);
				if (OperatorType == OperatorTypes.About)
					OperatorType = OperatorTypes.Exactly;
			}
			#endregion
		}
		#endregion
		#region TimeOfDayFilter

		public class TimeOfDayFilter : DoubleValueFilterBase, IActivityFilterPart
		{
			#region Public Interface

			public TimeOfDayFilter(SearchField field, OperatorTypes operatorType, TimeOfDay value)
				: base(field, operatorType, ((int)value))
			{
				CoerceParameters();
			}

			public TimeOfDayFilter(SearchField field, TimeOfDay start, TimeOfDay end)
				: base(field, (int)start, (int)end)
			{
				CoerceParameters();
			}

			public TimeOfDayFilter(SearchField field, IList<TimeOfDay> values)
				: base(field, ToDoubleList(values))
			{
				CoerceParameters();
			}

			public TimeOfDayFilter()
			{
			}

			public IList<TimeOfDay> EditorTimesOfDay
			{
				get
				{
					IList<TimeOfDay> list = new List<TimeOfDay>();
					switch (OperatorType)
					{
						case OperatorTypes.About:
						case OperatorTypes.Exactly:
							list.Add(ToTimeOfDay((int)Value1));
							break;
						case OperatorTypes.Less:
							// Less starts at 0, so it assumes the TimeOfDay values start at 0 and
							// run through Evening.
							for (int i = 0; i <= (int)Value1; i++)
								list.Add(ToTimeOfDay(i));
							break;
						case OperatorTypes.More:
							// More runs up to Evening, taken as the last TimeOfDay value.
							for (int i = (int)Value1; i <= (int)TimeOfDay.Evening; i++)
								list.Add(ToTimeOfDay(i));
							break;
						case OperatorTypes.Between:
							for (int i = (int)Value1; i <= (int)Value2; i++)
								list.Add(ToTimeOfDay(i));
							break;
						default:
							// List values
							foreach (double d in Values)
								list.Add(ToTimeOfDay((int)d));
							break;
					}
					return list;
				}
			}

			/// <summary>
			/// Given a filter item, return the appropriate comparing value.
			/// </summary>
			/// <param name="item"></param>
			/// <returns></returns>
			public override double GetItemValue(IActivity item)
			{
				// Hack so it won't match things with no time on them
				if (!item.HasStartTime)
					return Double.NaN;
				return (int)Activity.TimeOfDay(item);
			}

			public override IActivityFilterPart Clone()
			{
				return new TimeOfDayFilter(this);
			}
			#endregion

			#region Private members

			protected override bool ShowOperator
			{
				get
				{
					return OperatorType == OperatorTypes.Less ||
								 OperatorType == OperatorTypes.More;
				}
			}

			protected override string FilterText(bool forEditor)
			{
				// Since there's only 5 options, we could just
				// spell them out for both.
				if (!forEditor)
					return base.FilterText(forEditor);

				return ValueText(ToDoubleList(EditorTimesOfDay), forEditor);
			}

			protected override string ValueText(double value, bool forEditor)
			{
				// Negative values show as empty text.
				if (value < 0)
					return "";
				string result = Time.ToString(ToTimeOfDay((int)value));
				return forEditor ? result : result.ToLower();
			}

			private TimeOfDayFilter(TimeOfDayFilter filter)
				: base(filter)
			{
			}

			/// <summary>
			/// The field type is not forced here, unlike the date-based filters.
			/// </summary>
			private void CoerceParameters()
			{
				if (OperatorType == OperatorTypes.About)
					OperatorType = OperatorTypes.Exactly;
			}

			private static IList<double> ToDoubleList(IList<TimeOfDay> values)
			{
				IList<double> toRet = new List<double>();
				foreach (TimeOfDay val in values)
					toRet.Add((int)val);
				return toRet;
			}

			private IList<TimeOfDay> ToTimeOfDayList(IList<double> values)
			{
				IList<TimeOfDay> toRet = new List<TimeOfDay>();
				double v;
				foreach (double d in values)
				{
					v = d;
					toRet.Add(ToTimeOfDay((int)v));
				}
				return toRet;
			}

			private TimeOfDay ToTimeOfDay(int value)
			{
				return (TimeOfDay)value;
			}

			#endregion
		}
		#endregion

		#region TextFilter
		public partial class TextFilter : FilterBase, IActivityFilterPart
		{
			#region Public interface
			public TextFilter(SearchField field, Token token)
				: this(field, new Token[] { token })
			{
			}

			public OperatorTypes OperatorType
			{
				// Text filters carry no operator.
				get { return OperatorTypes.Unspecified; }
			}
			#endregion

			#region Internal members
			/// <summary>
			/// These fields are not used by the members above.
			/// </summary>
			private bool validTextField = true;
			IList<string> matchPatterns = new List<string>();
			IList<bool> exact = new List<bool>();
			#endregion

			IList<Token> tokens;
			bool multipleTokens;

			string displayText = "";

			public TextFilter(SearchField field, IList<Token> tokens)
				: base(field)
			{
				Tokens = tokens;
			}

			public virtual string EditorText
			{
				get { return displayText; }
			}
		}
		#endregion
	}
}
