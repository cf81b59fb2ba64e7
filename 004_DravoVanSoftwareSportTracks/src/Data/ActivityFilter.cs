/*
 * Decides whether a fitness activity passes a user-built filter, and saves and restores that
 * filter as XML. An ActivityFilter holds a list of parts. Each part is an IFilterPart that tests
 * one aspect of an activity, such as category, date, weekday, distance, text, pace, speed,
 * duration or time of day, and reads and writes its own attributes. MatchesFilter requires every
 * part to match; then, if there is no category part, it also applies the separately set
 * ActivityCategory. ReadXml and WriteXml map each part's concrete class to a string tag through
 * the shared PartTypes table, with one Part element per part under a Parts element. Numeric parts
 * share ValueRangeBaseFilterPart, and text parts share TextKeywordPartBase for keyword parsing and
 * matching.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Dom = DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Plugin.Activities;

namespace DravoVanSoftware.SportTracks.Data
{
    /// <summary>
    /// Serves both as a filter over activities for grouped item views and as a cloneable value. A
    /// filter with no parts and no ActivityCategory matches every activity.
    /// </summary>
    class ActivityFilter : ICloneable, GroupedItem<Dom.IActivity>.ItemFilter<Dom.IActivity>
    {
        /// <summary>
        /// Element and attribute names for the filter's own XML; each part class keeps its own
        /// nested tag class for its attributes.
        /// </summary>
        private class xmlTags
        {
            public const string type = "type";

            public const string Parts = "Parts";
            public const string Part = "Part";
        }

        /// <summary>
        /// Backing store for PartTypes, null until the property is first read.
        /// </summary>
        private static IDictionary<string, Type> partTypes;

        /// <summary>
        /// Builds a new filter from the Part elements under node's Parts child. The XPath uses the
        /// prefix ns, so nsmgr must define it. A part is left out without any error if its type tag
        /// is not in PartTypes, its class cannot be constructed or its ReadXml throws. A partly
        /// damaged filter therefore loads with fewer parts instead of failing.
        /// </summary>
        public static ActivityFilter ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
        {
            ActivityFilter filter = new ActivityFilter();
            XmlNodeList partNodes = node.SelectNodes("ns:Parts/ns:Part", nsmgr);
            foreach (XmlElement xmlPart in partNodes)
            {
                // A missing type attribute yields an empty string, which is not a key in
                // PartTypes, so such an element is skipped.
                string type = xmlPart.GetAttribute(xmlTags.type);
                if (PartTypes.ContainsKey(type))
                {
                    Type partType = PartTypes[type];
                    try
                    {
                        // Each part class is created by reflection from its registered Type, and
                        // the part then reads its settings from the same element that carries the
                        // type tag.
                        IFilterPart part = ReflectionUtils.Construct<IFilterPart>(partType);
                        part.ReadXml(nsmgr, xmlPart);
                        filter.parts.Add(part);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return filter;
        }

        /// <summary>
        /// Appends one Parts element to node and one Part element per filter part, tagged so
        /// ReadXml can rebuild it. ActivityCategory is not written, so a round trip through XML
        /// keeps only the parts.
        /// </summary>
        public static void WriteXml(ActivityFilter filter, XmlDocument xmlDoc, XmlElement node)
        {
            XmlElement xmlParts = xmlDoc.CreateElement(xmlTags.Parts);
            node.AppendChild(xmlParts);

            foreach (IFilterPart part in filter.parts)
            {
                // TagForType matches exact runtime types. A part whose class is not registered,
                // including a subclass of a registered class, gets null and is silently left out
                // of the output.
                string type = TagForType(part.GetType());
                if (type != null)
                {
                    XmlElement xmlPart = xmlDoc.CreateElement(xmlTags.Part);
                    xmlPart.SetAttribute(xmlTags.type, type);
                    xmlParts.AppendChild(xmlPart);
                    part.WriteXml(xmlDoc, xmlPart);
                }
            }
        }

        /// <summary>
        /// Reverse lookup over PartTypes by linear scan of its eleven entries; the first key whose
        /// value equals the given type is returned.
        /// </summary>
        private static string TagForType(Type type)
        {
            foreach (KeyValuePair<string, Type> item in PartTypes)
            {
                if (item.Value == type)
                {
                    return item.Key;
                }
            }

            return null;
        }

        /// <summary>
        /// Lazily builds the table that ties each persisted type tag to its part class. The keys
        /// are what appears in saved XML, so renaming one makes saved filters lose that part on
        /// load. A new part class needs an entry here, or it will neither load nor save.
        /// </summary>
        private static IDictionary<string, Type> PartTypes
        {
            get
            {
                if (partTypes == null)
                {
                    partTypes = new Dictionary<string, Type>();
                    partTypes.Add("Category", typeof(CategoryFilterPart));
                    partTypes.Add("Date", typeof(DateFilterPart));
                    partTypes.Add("DayOfWeek", typeof(DayOfWeekFilterPart));
                    partTypes.Add("Distance", typeof(DistanceFilterPart));
                    partTypes.Add("Location", typeof(LocationFilterPart));
                    partTypes.Add("Name", typeof(NameFilterPart));
                    partTypes.Add("Notes", typeof(NotesFilterPart));
                    partTypes.Add("Pace", typeof(PaceFilterPart));
                    partTypes.Add("Speed", typeof(SpeedFilterPart));
                    partTypes.Add("Time", typeof(TimeFilterPart));
                    partTypes.Add("TimeOfDay", typeof(TimeOfDayFilterPart));
                }
                return partTypes;
            }
        }

        /// <summary>
        /// Contract for one condition in a filter. Besides matching and cloning, each part stores
        /// its settings as attributes on the Part element it is given.
        /// </summary>
        public interface IFilterPart : ICloneable, GroupedItem<Dom.IActivity>.ItemFilter<Dom.IActivity>
        {
            void ReadXml(XmlNamespaceManager nsmgr, XmlElement partNode);
            void WriteXml(XmlDocument xmlDoc, XmlElement node);
        }

        /// <summary>
        /// Parts are combined with logical AND in list order; callers may edit this list directly
        /// through Parts.
        /// </summary>
        IList<IFilterPart> parts = new List<IFilterPart>();

        /// <summary>
        /// Optional category restriction kept outside the part list; it is ignored whenever a
        /// CategoryFilterPart is present.
        /// </summary>
        IActivityCategory activityCategory = null;

        public ActivityFilter()
        {
        }

        /// <summary>
        /// Returns the live list, not a copy, so changes made through it affect what MatchesFilter
        /// and WriteXml see.
        /// </summary>
        public IList<IFilterPart> Parts
        {
            get
            {
                return this.parts;
            }
        }

        public IActivityCategory ActivityCategory
        {
            get
            {
                return this.activityCategory;
            }
            set
            {
                this.activityCategory = value;
            }
        }
        #region ICloneable Members

        /// <summary>
        /// Gives the copy its own part list with each part cloned, so editing the copy's parts
        /// leaves this filter unchanged.
        /// </summary>
        public object Clone()
        {
            ActivityFilter newFilter = new ActivityFilter();
            foreach (IFilterPart part in parts)
            {
                newFilter.parts.Add((IFilterPart)part.Clone());
            }
            newFilter.activityCategory = activityCategory; // Dont do a deep copy here
            return newFilter;
        }
        #endregion

        #region ItemFilter<IActivity> Members

        /// <summary>
        /// Returns false at the first part that rejects the item, so later parts are not evaluated.
        /// With no parts, the loop passes every item on to the category check.
        /// </summary>
        public bool MatchesFilter(Dom.IActivity item)
        {
            foreach (IFilterPart part in parts)
            {
                if (!part.MatchesFilter(item))
                {
                    return false;
                }
            }

            // An explicit CategoryFilterPart takes precedence, so the two category rules never
            // both apply. The filter's ActivityCategory only narrows the result when no such part
            // exists.
            if (ActivityCategory != null && !HasCategoryFilterPart)
            {
                // Passes the filter's category first and the item's category second to
                // IsDecendant.
                return DravoVanSoftware.SportTracks.Data.ActivityCategory.IsDecendant(activityCategory, item.Category);
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Uses an is test, so an instance of a subclass of CategoryFilterPart also counts.
        /// </summary>
        public bool HasCategoryFilterPart
        {
            get
            {
                foreach (IFilterPart part in this.parts)
                {
                    if (part is CategoryFilterPart)
                        return true;
                }
                return false;
            }
        }

        #region Filter Parts
        /// <summary>
        /// Keeps the selected category both as an object and as its reference id. Only the id is
        /// persisted; the object is looked up in the logbook when needed.
        /// </summary>
        public class CategoryFilterPart : IFilterPart
        {
            class xmlTags
            {
                public const string categoryId = "categoryId";
            }
            /// <summary>
            /// An empty id means no category has been chosen.
            /// </summary>
            string categoryId = "";
            IActivityCategory category = null;

            #region ICloneable Members
            public object Clone()
            {
                CategoryFilterPart newItem = new CategoryFilterPart();
                newItem.category = this.category;
                newItem.categoryId = this.categoryId;
                return newItem;
            }

            #endregion

            #region ItemFilter<IActivity> Members
            /// <summary>
            /// With no category chosen or none found, this part rejects every activity, unlike the
            /// text and numeric parts, which pass everything when unset.
            /// </summary>
            public bool MatchesFilter(Dom.IActivity item)
            {
                if (Category == null)
                    return false;

                return DravoVanSoftware.SportTracks.Data.ActivityCategory.IsDecendant(this.Category, item.Category);
            }
            #endregion
            public IActivityCategory Category
            {
                get
                {
                    // The lookup waits until a logbook is loaded. While it yields null, category
                    // stays null and the next access tries again.
                    if (category == null && categoryId.Length > 0 && Application.Instance.Logbook != null)
                    {
                        category = DravoVanSoftware.SportTracks.Data.ActivityCategory.FindCategoryById(Application.Instance.Logbook.ActivityCategories, categoryId);
                    }
                    return category;
                }
                set
                {
                    // Keeps categoryId in step with the object so WriteXml saves the chosen
                    // category's ReferenceId; setting null also clears the id.
                    category = value;
                    if (category != null)
                    {
                        categoryId = category.ReferenceId;
                    }
                    else
                    {
                        categoryId = "";
                    }
                }
            }

            /// <summary>
            /// Reads only the id; the Category getter finds the object later. A missing attribute
            /// gives an empty id, meaning no category.
            /// </summary>
            public void ReadXml(XmlNamespaceManager nsmgr, XmlElement node)
            {
                categoryId = node.GetAttribute(xmlTags.categoryId);
            }

            public void WriteXml(XmlDocument xmlDoc, XmlElement node)
            {
                node.SetAttribute(xmlTags.categoryId, categoryId);
            }
        }

        /// <summary>
        /// Compares the calendar date of an activity's local start time with one or two dates. The
        /// time of day is dropped on both sides, so comparisons are by whole days.
        /// </summary>
        public class DateFilterPart : IFilterPart
        {
            class xmlTags
            {
                public const string opType = "opType";
                public const string val1 = "val1";
                public const string val2 = "val2";
            }

            public enum OperatorTypes
            {
                On = 0,
                Before = 1,
                After = 2,
                Between = 3
            }

            /// <summary>
            /// Date1 and Date2 are set to the current date when the part is created, and Before is
            /// the default operator.
            /// </summary>
            public OperatorTypes OperatorType = OperatorTypes.Before;
            public DateTime Date1 = DateTime.Today;
            public DateTime Date2 = DateTime.Today;

            #region ICloneable Members

            public object Clone()
            {
                return new DateFilterPart() { OperatorType = OperatorType, Date1 = Date1, Date2 = Date2 };
            }
            #endregion

            #region ItemFilter<IActivity> Members

            /// <summary>
            /// Before and After include Date1 itself. For example, with Date1 on the 10th, an
            /// activity started on the 10th in local time matches both operators.
            /// </summary>
            public bool MatchesFilter(Dom.IActivity item)
            {
                if (Date1 == System.DateTime.MinValue) // Min = not Set
                    return false;

                switch (OperatorType)
                {
                    case OperatorTypes.On: return GetItemValue(item) == Date1.Date;
                    case OperatorTypes.Before: return GetItemValue(item) <= Date1.Date;
                    case OperatorTypes.After: return GetItemValue(item) >= Date1.Date;
                    case OperatorTypes.Between: return IsBetween(GetItemValue(item), Date1.Date, Date2.Date);
                    default: return false;
                }
            }

            #endregion

            /// <summary>
            /// Both val1 and val2 must hold valid date-time strings, because XmlConvert.ToDateTime
            /// throws on an empty or malformed value. The exception reaches ActivityFilter.ReadXml,
            /// which then drops this part.
            /// </summary>
            public void ReadXml(XmlNamespaceManager nsmgr, XmlElement node)
            {
                OperatorType = XmlUtils.ReadEnumAttrib<OperatorTypes>(node, xmlTags.opType, OperatorTypes.Before);
                Date1 = XmlConvert.ToDateTime((node.GetAttribute(xmlTags.val1)), XmlDateTimeSerializationMode.Unspecified).Date;
                Date2 = XmlConvert.ToDateTime((node.GetAttribute(xmlTags.val2)), XmlDateTimeSerializationMode.Unspecified).Date;
            }

            public void WriteXml(XmlDocument xmlDoc, XmlElement node)
            {
                node.SetAttribute(xmlTags.opType, this.OperatorType.ToString());
                // Only the date is written, in unspecified mode, so no time zone offset is stored
                // with it.
                node.SetAttribute(xmlTags.val1, XmlConvert.ToString(Date1.Date, XmlDateTimeSerializationMode.Unspecified));
                node.SetAttribute(xmlTags.val2, XmlConvert.ToString(Date2.Date, XmlDateTimeSerializationMode.Unspecified));
            }

            #region Private functions
            /// <summary>
            /// Converts the stored start time to local time before taking its date, so the day used
            /// is the local one.
            /// </summary>
            public DateTime GetItemValue(Dom.IActivity item)
            {
                return item.StartTime.ToLocalTime().Date;
            }

            /// <summary>
            /// Builds a ValueRange from the two dates and tests inclusively against its Lower and
            /// Upper bounds.
            /// </summary>
            private bool IsBetween(DateTime value, DateTime from, DateTime to)
            {
                ValueRange<DateTime> range = new ValueRange<DateTime>(from, to);
                return value >= range.Lower && value <= range.Upper;
            }
            #endregion
        }
        /// <summary>
        /// Matches on the weekday of an activity's local start time: either one specific day or one
        /// of the three negative codes held in DayOfWeek.
        /// </summary>
        public class DayOfWeekFilterPart : IFilterPart
        {
            private class xmlTags
            {
                public const string dayOfWeek = "dayOfWeek";
            }

            /// <summary>
            /// Values 0 to 6 are the numeric System.DayOfWeek values, with Sunday as 0 and Saturday
            /// as 6; negative values are the special codes below.
            /// </summary>
            public int DayOfWeek = Any;

            /// <summary>
            /// The special codes are negative, so they cannot coincide with any System.DayOfWeek
            /// value.
            /// </summary>
            public static int Any = -1;
            public static int Weekday = -2;
            public static int Weekend = -3;

            #region ICloneable Members

            public object Clone()
            {
                return new DayOfWeekFilterPart() { DayOfWeek = DayOfWeek };
            }
            #endregion

            #region ItemFilter<IActivity> Members

            public bool MatchesFilter(Dom.IActivity item)
            {
                if (DayOfWeek == Any)
                    return true;

                // Inside this class the field name DayOfWeek hides the enum in expressions, which
                // is why the day constants below are written with the System prefix.
                DayOfWeek itemWeek = item.StartTime.ToLocalTime().DayOfWeek;
                if (DayOfWeek == Weekday)
                {
                    return itemWeek == System.DayOfWeek.Monday || itemWeek == System.DayOfWeek.Tuesday
                    || itemWeek == System.DayOfWeek.Wednesday || itemWeek == System.DayOfWeek.Thursday || itemWeek == System.DayOfWeek.Friday;
                }
                else if (DayOfWeek == Weekend)
                {
                    return itemWeek == System.DayOfWeek.Saturday || itemWeek == System.DayOfWeek.Sunday;
                }
                else
                {
                    // For a specific day, Wednesday is stored as 3 and compared with the
                    // activity's weekday cast to int.
                    return (int)itemWeek == DayOfWeek;
                }
            }

            #endregion

            public void ReadXml(XmlNamespaceManager nsmgr, XmlElement node)
            {
                DayOfWeek = XmlUtils.ReadAttrib(node, xmlTags.dayOfWeek, DayOfWeek);
            }

            public void WriteXml(XmlDocument xmlDoc, XmlElement node)
            {
                // Writes the number itself, so the special codes are stored as -1, -2 or -3.
                node.SetAttribute(xmlTags.dayOfWeek, XmlConvert.ToString(DayOfWeek));
            }
        }

        /// <summary>
        /// Compares an activity's total distance from ActivityInfoCache with one or two values,
        /// each with its own length unit, using the same operators as the value range parts.
        /// </summary>
        public class DistanceFilterPart : IFilterPart
        {
            private class xmlTags
            {
                public const string opType = "opType";
                public const string val1 = "val1";
                public const string units1 = "units1";
                public const string val2 = "val2";
                public const string units2 = "units2";
            }

            /// <summary>
            /// If never assigned, the operator is About, the enum member numbered zero.
            /// </summary>
            public ValueRangeOperatorTypes OperatorType;
            public double Value1 = double.NaN;
            public Length.Units Value1Units = Length.Units.Kilometer;
            public double Value2 = double.NaN;
            public Length.Units Value2Units = Length.Units.Kilometer;

            /// <summary>
            /// Both units start as the user's preferred distance unit. Constructing a part
            /// therefore needs ActivitiesPlugin.Instance and its application to be available,
            /// including during Clone and XML loading.
            /// </summary>
            public DistanceFilterPart()
            {
                Value1Units = ActivitiesPlugin.Instance.Application.SystemPreferences.DistanceUnits;
                Value2Units = ActivitiesPlugin.Instance.Application.SystemPreferences.DistanceUnits;
            }

            #region ICloneable Members

            public object Clone()
            {
                return new DistanceFilterPart() { OperatorType = OperatorType, Value1 = Value1, Value1Units = Value1Units, Value2 = Value2, Value2Units = Value2Units };
            }
            #endregion

            #region ItemFilter<IActivity> Members

            /// <summary>
            /// An unset Value1 (NaN) lets every activity through. Other operators compare in
            /// Value1Units with the distance rounded to two decimals, so Exactly 5 km matches 4.996
            /// km but not 4.994 km.
            /// </summary>
            public bool MatchesFilter(Dom.IActivity item)
            {
                if (double.IsNaN(Value1))
                    return true;

                double activityDistance = GetDistance(item, Value1Units);

                switch (OperatorType)
                {
                    case ValueRangeOperatorTypes.Exactly: return activityDistance == Value1;
                    case ValueRangeOperatorTypes.About:
                        // For Value1 = 5 the tolerance is 0.1, giving a band of 4.9 to 5.1. For
                        // Value1 = 80 the 0.8 is capped at 0.5, giving 79.5 to 80.5.
                        double range = GetAboutDistanceRange(Value1);
                        return activityDistance >= Value1 - range && activityDistance <= Value1 + range;
                    case ValueRangeOperatorTypes.More: return activityDistance >= Value1;
                    case ValueRangeOperatorTypes.Less: return activityDistance <= Value1;
                    // Between is handled separately because Value2 may use a different unit from
                    // Value1.
                    case ValueRangeOperatorTypes.Between: return IsValueBetween(item);
                    default: return false;
                }
            }

            /// <summary>
            /// Converts both bounds to meters and compares them with the unrounded distance in
            /// meters, so the two ends may be given in different units. Both ends are inclusive,
            /// and both values must be set.
            /// </summary>
            private bool IsValueBetween(Dom.IActivity item)
            {
                if (double.IsNaN(Value1) || double.IsNaN(Value2))
                    return false; // Not a valid range

                double distance = ActivityInfoCache.Instance.GetInfo(item).DistanceMeters;
                double from = Length.Convert(Value1, Value1Units, Length.Units.Meter);
                double to = Length.Convert(Value2, Value2Units, Length.Units.Meter);
                ValueRange<double> range = new ValueRange<double>(from, to);
                return distance >= range.Lower && distance <= range.Upper;
            }
            #endregion

            /// <summary>
            /// Reads the same five attributes that WriteXml writes; the operator and units are
            /// stored as enum member names.
            /// </summary>
            public void ReadXml(XmlNamespaceManager nsmgr, XmlElement node)
            {
                OperatorType = XmlUtils.ReadEnumAttrib<ValueRangeOperatorTypes>(node, xmlTags.opType, OperatorType);
                Value1 = XmlUtils.ReadAttrib(node, xmlTags.val1, Value1);
                Value1Units = XmlUtils.ReadEnumAttrib<Length.Units>(node, xmlTags.units1, Value1Units);
                Value2 = XmlUtils.ReadAttrib(node, xmlTags.val2, Value2);
                Value2Units = XmlUtils.ReadEnumAttrib<Length.Units>(node, xmlTags.units2, Value2Units);
            }

            public void WriteXml(XmlDocument xmlDoc, XmlElement node)
            {
                node.SetAttribute(xmlTags.opType, OperatorType.ToString());
                // An unset value is written as the text NaN, which is what XmlConvert produces for
                // double.NaN.
                node.SetAttribute(xmlTags.val1, XmlConvert.ToString(Value1));
                node.SetAttribute(xmlTags.units1, Value1Units.ToString());
                node.SetAttribute(xmlTags.val2, XmlConvert.ToString(Value2));
                node.SetAttribute(xmlTags.units2, Value2Units.ToString());
            }

            #region Private functions

            /// <summary>
            /// Rounds to two decimal places in the requested unit, which makes the plain equality
            /// used by Exactly workable against a typed value.
            /// </summary>
            protected double GetDistance(Dom.IActivity item, Length.Units units)
            {
                return Math.Round(Length.Convert(ActivityInfoCache.Instance.GetInfo(item).DistanceMeters, Length.Units.Meter, units), 2);
            }

            /// <summary>
            /// The bounds 0.1 and 0.5 are applied in Value1Units, the unit MatchesFilter compares
            /// in. For Value1 = 30, the 1 percent is 0.3, which lies within the bounds and is used
            /// unchanged.
            /// </summary>
            protected double GetAboutDistanceRange(double value)
            {
                // 1% but smallest is 100m and max is 1/2km;
                double range = value * 0.01;
                range = Math.Max(range, 0.1);
                range = Math.Min(range, 0.5);
                return range;
            }
            #endregion
        }

        /// <summary>
        /// Matches when any keyword appears in the activity's location. Both sides are normalised
        /// so that colon-separated location levels compare without surrounding spaces.
        /// </summary>
        public class LocationFilterPart : TextKeywordPartBase, IFilterPart
        {
            #region ICloneable Members

            /// <summary>
            /// Copies the keyword list into a new list, so the clone and this part never share one
            /// list; the keywords are copied as they are, not parsed again from the text.
            /// </summary>
            public object Clone()
            {
                LocationFilterPart newItem = new LocationFilterPart();
                newItem.enteredText = this.enteredText;
                List<string> newkeywords = new List<string>();
                newkeywords.AddRange(this.keywords);
                newItem.keywords = newkeywords;
                return newItem;
            }
            #endregion

            #region ItemFilter<IActivity> Members

            /// <summary>
            /// Empty text, or text that yields no keywords, imposes no restriction.
            /// </summary>
            public bool MatchesFilter(Dom.IActivity item)
            {
                if (enteredText.Length == 0 || keywords.Count == 0)
                    return true;

                return IsValidKeyword(item.Location);
            }
            #endregion

            /// <summary>
            /// Searches the normalised location with IndexOf(string), which compares with the
            /// current culture. LocationText lowercases the location, while the keywords are
            /// compared as stored.
            /// </summary>
            protected override bool IsValidKeyword(string activityText)
            {
                string s = LocationText(activityText);
                foreach (string keyword in keywords)
                {
                    if (s.IndexOf(keyword) != -1)
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Rebuilds the keywords every time the text is set, trimming spaces around each
            /// colon-separated segment of a parsed keyword, so "Park : Trail" is stored as
            /// "Park:Trail".
            /// </summary>
            public override string EnteredText
            {
                get
                {
                    return enteredText;
                }
                set
                {
                    enteredText = value;
                    // Unlike the base setter, which assigns the parser's list, this one clears and
                    // refills the list object already held.
                    keywords.Clear();

                    IList<string> parsed = TextUtils.ParseKeywords(enteredText, true);
                    foreach (string word in parsed)
                    {
                        string s = "";
                        string[] words = word.Split(':');
                        foreach (string word1 in words)
                        {
                            if (s.Length > 0)
                                s += ":";
                            // Unlike LocationText, empty segments are kept here, so "a::b" stays
                            // "a::b".
                            s += word1.Trim();
                        }
                        keywords.Add(s);
                    }
                }
            }

            /// <summary>
            /// Lowercases the location and joins its colon-separated segments again. Segments after
            /// the first are trimmed, and empty ones are dropped; the first is lowercased but not
            /// trimmed. For example, "Home: Woods :" becomes "home:woods".
            /// </summary>
            private string LocationText(string text)
            {
                string[] locationFields = text.Split(new char[] { ':' });
                if (locationFields.Length == 0)
                    return "";

                StringBuilder folder = new StringBuilder(locationFields[0].ToLower());
                for (int i = 1; i < locationFields.Length; i++)
                {
                    string s = locationFields[i].Trim();
                    if (s.Length > 0)
                        folder.Append(":" + s.ToLower());
                }

                return folder.ToString();
            }
        }

        /// <summary>
        /// Matches activities whose name contains any of the keywords, using the base class's
        /// lowercase substring test.
        /// </summary>
        public class NameFilterPart : TextKeywordPartBase, IFilterPart
        {
            #region ICloneable Members

            /// <summary>
            /// Copies the keywords into a new list so the clone does not share this part's list.
            /// </summary>
            public object Clone()
            {
                NameFilterPart newItem = new NameFilterPart();
                newItem.enteredText = this.enteredText;
                List<string> newkeywords = new List<string>();
                newkeywords.AddRange(this.keywords);
                newItem.keywords = newkeywords;
                return newItem;
            }
            #endregion

            #region ItemFilter<IActivity> Members

            /// <summary>
            /// Empty text, or text that yields no keywords, imposes no restriction on names.
            /// </summary>
            public bool MatchesFilter(Dom.IActivity item)
            {
                if (enteredText.Length == 0 || keywords.Count == 0)
                    return true;

                return IsValidKeyword(item.Name);
            }
            #endregion
        }

        /// <summary>
        /// Applies the same keyword matching as NameFilterPart to the activity's notes.
        /// </summary>
        public class NotesFilterPart : TextKeywordPartBase, IFilterPart
        {
            #region ICloneable Members


            /// <summary>
            /// Copies the keywords into a new list so the clone does not share this part's list.
            /// </summary>
            public object Clone()
            {
                NotesFilterPart newItem = new NotesFilterPart();
                newItem.enteredText = this.enteredText;
                List<string> newkeywords = new List<string>();
                newkeywords.AddRange(this.keywords);
                newItem.keywords = newkeywords;
                return newItem;
            }
            #endregion

            #region ItemFilter<IActivity> Members

            public bool MatchesFilter(Dom.IActivity item)
            {
                if (enteredText.Length == 0 || keywords.Count == 0)
                    return true;

                return IsValidKeyword(item.Notes);
            }
            #endregion
        }

        /// <summary>
        /// Filters on average pace in whole seconds per mile or per kilometer, with the unit chosen
        /// from the user's distance preference.
        /// </summary>
        public class PaceFilterPart : ValueRangeBaseFilterPart
        {
            #region Virtual Function Implementations
            public override object Clone()
            {
                return new PaceFilterPart() { OperatorType = OperatorType, Value1 = Value1, Value2 = Value2 };
            }

            /// <summary>
            /// Pace is the reciprocal of the speed converted to distance units per second: 3 m/s is
            /// 0.003 km per second, giving 333 seconds per km after rounding. A zero or NaN speed
            /// yields NaN, and once Value1 is set, a NaN value fails every operator in
            /// MatchesFilter.
            /// </summary>
            protected override double GetItemValue(Dom.IActivity item)
            {
                double speed = ActivityInfoCache.Instance.GetInfo(item).AverageSpeedMetersPerSecond;
                if (!double.IsNaN(speed) && speed != 0)
                {
                    return Math.Round(1 / Length.Convert(speed, Length.Units.Meter, DistanceUnits), 0);
                }
                return double.NaN;
            }
            
            protected override double GetAboutRange(double value)
            {
                // The tolerance is the same for any target, so About 300 accepts 270 through 330.
                return 30; // Allow 30 sec/km within target
            }

            /// <summary>
            /// A preference of Mile, Smoot, Foot or Yard gives a pace per mile; any other
            /// preference, such as Meter, gives a pace per kilometer.
            /// </summary>
            private Length.Units DistanceUnits // use these units for calculation/presentation
            {
                get
                {
                    switch (ActivitiesPlugin.Instance.Application.SystemPreferences.DistanceUnits)
                    {
                        case Length.Units.Mile:
                        case Length.Units.Smoot:
                        case Length.Units.Foot:
                        case Length.Units.Yard:
                            return Length.Units.Mile;
                        default:
                            return Length.Units.Kilometer;
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Filters on average speed per hour in miles or kilometers, rounded to one decimal place.
        /// </summary>
        public class SpeedFilterPart : ValueRangeBaseFilterPart
        {
            #region Virtual Function Implementations
            public override object Clone()
            {
                return new SpeedFilterPart() { OperatorType = OperatorType, Value1 = Value1, Value2 = Value2 };
            }

            /// <summary>
            /// Multiplying meters per second by 3600 gives meters per hour, which is then converted
            /// to the distance unit: 3 m/s becomes 10800 m/h, or 10.8 km/h. Unlike PaceFilterPart,
            /// a zero speed gives 0 rather than NaN, so such activities can match Less.
            /// </summary>
            protected override double GetItemValue(Dom.IActivity item)
            {
                double speed = ActivityInfoCache.Instance.GetInfo(item).AverageSpeedMetersPerSecond;
                if (!double.IsNaN(speed))
                {
                    speed *= 3600;
                    speed = Length.Convert(speed, Length.Units.Meter, DistanceUnits);
                    speed = Math.Round(speed, 1);
                }
                return speed;
            }

            protected override double GetAboutRange(double value)
            {
                // The tolerance does not scale with the target, so About 20 accepts 19.5 through
                // 20.5.
                return 0.5; // Allow .5 kph within target
            }

            private Length.Units DistanceUnits // use these units for calculation/presentation
            {
                get
                {
                    switch (ActivitiesPlugin.Instance.Application.SystemPreferences.DistanceUnits)
                    {
                        case Length.Units.Mile:
                        case Length.Units.Smoot:
                        case Length.Units.Foot:
                        case Length.Units.Yard:
                            return Length.Units.Mile;
                        default:
                            return Length.Units.Kilometer;
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Filters on the activity's Time from ActivityInfoCache, measured in whole minutes.
        /// </summary>
        public class TimeFilterPart : ValueRangeBaseFilterPart
        {
            #region Virtual Function Implementations
            public override object Clone()
            {
                return new TimeFilterPart() { OperatorType = OperatorType, Value1 = Value1, Value2 = Value2 };
            }

            /// <summary>
            /// Rounds to whole minutes, so 44 min 31 s counts as 45 and matches Exactly 45.
            /// </summary>
            protected override double GetItemValue(Dom.IActivity item)
            {
                return Math.Round(ActivityInfoCache.Instance.GetInfo(item).Time.TotalMinutes, 0);
            }

            /// <summary>
            /// A 45 minute target allows 4.5 minutes either side; a 10 minute target is raised to
            /// 2, and a 900 minute target is capped at 60.
            /// </summary>
            protected override double GetAboutRange(double value)
            {
                // 10% but smallest is 2 min and max is 1 hour;
                double range = value * 0.1;
                range = Math.Max(range, 2);
                range = Math.Min(range, 60);
                return range;
            }
            #endregion
        }

        /// <summary>
        /// Matches activities whose local start time maps, through Time.FromDateTime, to the chosen
        /// TimeOfDay value; Any disables the part.
        /// </summary>
        public class TimeOfDayFilterPart : IFilterPart
        {
            private class xmlTags
            {
                public const string timeOfDay = "timeOfDay";
            }

            public DravoVanSoftware.Common.Data.Measurement.Time.TimeOfDay TimeOfDay = DravoVanSoftware.Common.Data.Measurement.Time.TimeOfDay.Any;

            #region ICloneable Members

            public object Clone()
            {
                return new TimeOfDayFilterPart() { TimeOfDay = TimeOfDay };
            }
            #endregion

            #region ItemFilter<IActivity> Members

            public bool MatchesFilter(Dom.IActivity item)
            {
                if (TimeOfDay == DravoVanSoftware.Common.Data.Measurement.Time.TimeOfDay.Any)
                    return true;

                // Without a start time there is nothing to classify, so any specific choice
                // rejects the activity.
                if (item.HasStartTime)
                {
                    return DravoVanSoftware.Common.Data.Measurement.Time.FromDateTime(item.StartTime.ToLocalTime()) == TimeOfDay;
                }

                return false;
            }
            #endregion

            public void ReadXml(XmlNamespaceManager nsmgr, XmlElement node)
            {
                // The value is stored as the enum member name, as WriteXml writes it.
                TimeOfDay = XmlUtils.ReadEnumAttrib<DravoVanSoftware.Common.Data.Measurement.Time.TimeOfDay>(node, xmlTags.timeOfDay, TimeOfDay);
            }

            public void WriteXml(XmlDocument xmlDoc, XmlElement node)
            {
                node.SetAttribute(xmlTags.timeOfDay, this.TimeOfDay.ToString());
            }
        }

        #region TextKeywordPartBase
        /// <summary>
        /// Shared state and matching for the text parts. It does not itself implement IFilterPart,
        /// but its public ReadXml and WriteXml satisfy that interface for the subclasses that
        /// declare it.
        /// </summary>
        public class TextKeywordPartBase
        {
            class xmlTags
            {
                public const string enteredText = "enteredText";
            }

            /// <summary>
            /// keywords is derived from enteredText by the EnteredText setter; code that assigns
            /// enteredText directly, as the Clone methods do, must also set keywords.
            /// </summary>
            protected string enteredText = "";
            protected IList<string> keywords = new List<string>();

            /// <summary>
            /// Lowercases the activity text and returns true as soon as any keyword occurs in it,
            /// so several keywords act as alternatives rather than all being required.
            /// </summary>
            protected virtual bool IsValidKeyword(string activityText)
            {
                string item = activityText.ToLower();
                foreach (string keyword in keywords)
                {
                    if (item.IndexOf(keyword) != -1)
                    {
                        return true;
                    }
                }
                return false;
            }

            public virtual string EnteredText
            {
                get
                {
                    return enteredText;
                }
                // Assigning the parser's result replaces the previous keyword list object.
                set
                {
                    enteredText = value;
                    keywords = TextUtils.ParseKeywords(enteredText, true);
                }
            }

            /// <summary>
            /// Goes through the EnteredText setter so the keywords are rebuilt from the loaded
            /// text. If reading the attribute throws, the previous text and keywords stay, and the
            /// exception never reaches ActivityFilter.ReadXml.
            /// </summary>
            public void ReadXml(XmlNamespaceManager nsmgr, XmlElement node)
            {
                try
                {
                    EnteredText = XmlUtils.ReadAttrib(node, xmlTags.enteredText, enteredText);
                }
                catch
                { }
            }

            public void WriteXml(XmlDocument xmlDoc, XmlElement node)
            {
                node.SetAttribute(xmlTags.enteredText, enteredText);
            }
        }
        #endregion
        #region ValueRangeBase
        /// <summary>
        /// Stored in XML by member name, so renaming a member changes how saved filters load. About
        /// is zero and is therefore the value of an OperatorType that was never assigned.
        /// </summary>
        public enum ValueRangeOperatorTypes
        {
            About = 0,
            Exactly = 1,
            Less = 2,
            More = 3,
            Between = 4
        }

        /// <summary>
        /// Template for numeric parts: subclasses supply the activity value in the units a user
        /// types and the tolerance for About, and this class applies the operator. Subclasses round
        /// their values to the precision a user types, which makes the plain equality of Exactly
        /// usable.
        /// </summary>
        public abstract class ValueRangeBaseFilterPart : IFilterPart
        {
            class xmlTags
            {
                public const string opType = "opType";
                public const string val1 = "val1";
                public const string val2 = "val2";
            }

            /// <summary>
            /// Value1 set to NaN means unset and disables the part; Value2 is read only by Between.
            /// </summary>
            public ValueRangeOperatorTypes OperatorType;
            public double Value1 = double.NaN;
            public double Value2 = double.NaN;

            #region ICloneable Members

            public abstract object Clone();
            #endregion

            #region ExpressionRange<IActivity> Members

            public bool MatchesFilter(Dom.IActivity item)
            {
                // An unset target lets every activity through, so a newly added part filters
                // nothing until Value1 is given.
                if (double.IsNaN(Value1))
                    return true;

                double activityValue = GetItemValue(item);

                switch (OperatorType)
                {
                    case ValueRangeOperatorTypes.Exactly: return activityValue == Value1;
                    case ValueRangeOperatorTypes.About:
                        double range = GetAboutRange(Value1);
                        return activityValue >= Value1 - range && activityValue <= Value1 + range;
                    case ValueRangeOperatorTypes.More: return activityValue >= Value1;
                    case ValueRangeOperatorTypes.Less: return activityValue <= Value1;
                    case ValueRangeOperatorTypes.Between:
                        // Between also needs Value2; without it every activity is rejected, unlike
                        // an unset Value1, which accepts all of them.
                        return !double.IsNaN(Value2) && IsBetween(activityValue, Value1, Value2);
                    default: return false;
                }
            }
            #endregion

            public void ReadXml(XmlNamespaceManager nsmgr, XmlElement node)
            {
                OperatorType = XmlUtils.ReadEnumAttrib<ValueRangeOperatorTypes>(node, xmlTags.opType, OperatorType);
                Value1 = XmlUtils.ReadAttrib(node, xmlTags.val1, Value1);
                Value2 = XmlUtils.ReadAttrib(node, xmlTags.val2, Value2);
            }

            /// <summary>
            /// Unset values are written as the text NaN alongside the operator name.
            /// </summary>
            public void WriteXml(XmlDocument xmlDoc, XmlElement node)
            {
                node.SetAttribute(xmlTags.opType, OperatorType.ToString());
                node.SetAttribute(xmlTags.val1, XmlConvert.ToString(Value1));
                node.SetAttribute(xmlTags.val2, XmlConvert.ToString(Value2));
            }

            protected abstract double GetItemValue(Dom.IActivity item);
            protected abstract double GetAboutRange(double value);

            #region Private functions
            /// <summary>
            /// Inclusive at both ends, using the Lower and Upper bounds of a ValueRange built from
            /// the two values.
            /// </summary>
            private bool IsBetween(double value, double from, double to)
            {
                ValueRange<double> range = new ValueRange<double>(from, to);
                return value >= range.Lower && value <= range.Upper;
            }
            #endregion
        }
        #endregion
        #endregion
    }
}
