/*
 * Turns a free-text activity search into filter parts and tests activities against them.
 * ParseFilterText splits the text into tokens and groups the tokens under the search field keyword
 * or custom field name that comes before them. It hands those groups to Parser, whose parts become
 * FilterParts; an activity matches only when every part matches. Parts can also be built with the
 * CreateDistanceFilterPart, CreateSpeedFilterPart and CreatePaceFilterPart helpers, or read from
 * XML, where a registered id picks the part type to construct. The user's entered text is kept
 * alongside the parts, and changes to the part list raise PropertyChanged for FilterParts.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Data.Preferences
{
	/// <summary>
	/// This is an object that searches for a filter on an activity, the SportTracks filter is basically a string search,
	/// but now allows searching on attribute fields.  The filter can still be set from a string (ie what the user types in
	/// an edit box) or by building up IActivityFilterPart objects and adding them into this filter object
	/// </summary>
	public partial class ActivityFilterCriteria : INotifyPropertyChanged
	{
		/// <summary>
		/// Holds the property name raised when this class replaces or refills its part list.
		/// </summary>
		public class PropertyName
		{
			public const string FilterParts = "FilterParts";
		}

		#region private and protected members

		#region parsing member classes

		/// <summary>
		/// Base class for any filter on any activity - defines values for search field, and provides
		/// support for saving/reloading from xml
		/// </summary>
		public class FilterBase
		{
			/// <summary>
			/// Attribute and element names used in the saved XML for a filter part; renaming one
			/// makes filters saved earlier read back with their defaults.
			/// </summary>
			public class xmlTags
			{
				public const string fieldType = "field";
				public const string fieldDataType = "type";

				public const string fieldCustomId = "customId";
				public const string fieldCustomName = "name";

				public const string operatorType = "op";
				public const string value1 = "v1";
				public const string value2 = "v2";
				public const string aboutValue = "about";
				public const string values = "values";
				public const string lengths = "lengths";
				public const string value = "v";
				public const string exact = "exact";

				public const string spd = "spd";
				public const string tm = "tm";
				public const string d = "d";
				public const string u = "u";
				public const string pace = "pace";
			}

			/// <summary>
			/// The public constructor sets this to a new SearchField built from the caller's field.
			/// The parameterless constructor leaves it null until ReadXml assigns it.
			/// </summary>
			protected SearchField field;

			public FilterBase(SearchField field)
			{
				this.field = new SearchField(field);
			}

			protected FilterBase()
			{
			}

			public virtual void ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
			{
				// Missing attributes fall back to Any and Mixed. A custom field needs a non-empty
				// id that parses as a Guid; otherwise field keeps its previous value. For a part
				// created without a field, that value stays null, so CreatePart discards the part.
				SearchField.Types fieldType = XmlUtils.ReadEnumAttrib(node, xmlTags.fieldType, SearchField.Types.Any);
				SearchField.DataTypes dataType = XmlUtils.ReadEnumAttrib(node, xmlTags.fieldDataType, SearchField.DataTypes.Mixed);

				if (fieldType == SearchField.Types.Custom)
				{
					string fieldId = XmlUtils.ReadAttrib(node, xmlTags.fieldCustomId, "");
					string name = XmlUtils.ReadAttrib(node, xmlTags.fieldCustomName, "");
					if (fieldId.Length > 0)
					{
						try
						{
							Guid customId = new Guid(fieldId);
							field = new SearchField(customId, name, dataType);
						}
						catch
						{
							// any error, no custom field exists with that id, no need to continue with this filter
						}
					}
				}
				else
				{
					field = new SearchField(fieldType, dataType);
				}
			}

			public virtual void WriteXml(XmlDocument xmlDoc, XmlElement node)
			{
				// The custom id and name are written only for custom fields, matching ReadXml,
				// which only looks for them when the type is Custom.
				node.SetAttribute(xmlTags.fieldType, field.Type.ToString());
				node.SetAttribute(xmlTags.fieldDataType, field.DataType.ToString());

				if (field.IsCustomField)
				{
					node.SetAttribute(xmlTags.fieldCustomId, field.CustomFieldId.ToString());
					node.SetAttribute(xmlTags.fieldCustomName, field.CustomFieldName);
				}
			}

			/// <summary>
			/// Each missing attribute falls back to the value or the units of defaultValue, so a
			/// node with only one of the two attributes mixes saved and default parts.
			/// </summary>
			protected Length ReadLength(XmlElement node, string distanceTag, string unitsTag, Length defaultValue)
			{
				double distance = XmlUtils.ReadAttrib(node, distanceTag, defaultValue.Value);
				Length.Units units = XmlUtils.ReadEnumAttrib(node, unitsTag, defaultValue.ValueUnits);
				return new Length(distance, units);
			}

			protected void WriteLength(XmlElement node, string distanceTag, string unitsTag, Length value)
			{
				// XmlConvert writes the number without culture formatting, so it reads back the
				// same on any locale.
				node.SetAttribute(distanceTag, XmlConvert.ToString(value.Value));
				node.SetAttribute(unitsTag, value.ValueUnits.ToString());
			}

			public SearchField SearchField
			{
				get { return field; }
			}

			/// <summary>
			/// Used by the range constructor to put the smaller bound first.
			/// </summary>
			public void Swap<T>(ref T t1, ref T t2)
			{
				T t = t1;
				t1 = t2;
				t2 = t;
			}

			/// <summary>
			/// Returns the symbol with a trailing space so it can go straight in front of a value;
			/// Between, List and any other operator get an empty string.
			/// </summary>
			public string OperatorText(OperatorTypes op)
			{
				switch (op)
				{
					case OperatorTypes.About: return "~ ";
					case OperatorTypes.Exactly: return "= ";
					case OperatorTypes.Less: return "< ";
					case OperatorTypes.More: return "> ";
					default: return "";
				}
			}

			public string RangeDisplayText(string s1, string s2)
			{
				return s1 + " - " + s2;
			}

			/// <summary>
			/// Joins items with single spaces, e.g. "1", "2", "3" with addParens gives "(1 2 3)";
			/// an empty list gives an empty string even when parentheses were asked for.
			/// </summary>
			public string ListDisplayText(IList<string> s, bool addParens)
			{
				if (s.Count == 0) { return ""; }
				string text = addParens ? "(" : "";
				for (int i = 0; i < s.Count; i++)
				{
					if (i != 0) { text += " "; }
					text += s[i];
				}
				if (addParens) { text += ")"; }
				return text;
			}

			public string MultipleItemsEditorText
			{
				// Editor placeholder that wraps the shared "multiple" label in double angle
				// brackets.
				get { return "<<" + CommonResources.Text.LabelMultiple + ">>"; }
			}

		}

		/// <summary>
		/// Filter part for double fields
		/// </summary>
		public class DoubleValueFilterBase : FilterBase, IActivityFilterPart
		{
			/// <summary>
			/// Picks the comparison Matches applies: Exactly, Less and More use value1, About and
			/// Between use the value1 to value2 range, and any other operator tests membership in
			/// values.
			/// </summary>
			private OperatorTypes operatorType;
			private double value1;
			private double value2;
			/// <summary>
			/// NaN means no About centre was given; FilterText then shows value1, and WriteXml
			/// leaves the attribute out.
			/// </summary>
			private double aboutValue = double.NaN;
			private IList<double> values = new List<double>();

			protected DoubleValueFilterBase(SearchField field, OperatorTypes operatorType, double value)
				: this(field, operatorType)
			{
				this.value1 = value;
			}

			/// <summary>
			/// The bounds are ordered so value1 is never above value2, e.g. (10, 5) stores 5 and
			/// 10, which the range test in Matches relies on.
			/// </summary>
			protected DoubleValueFilterBase(SearchField field, double start, double end)
				: this(field, OperatorTypes.Between)
			{
				value1 = start;
				value2 = end;
				if (value2 < value1) { Swap(ref value1, ref value2); }
			}

			/// <summary>
			/// Keeps the caller's list object itself, so later changes to that list change this
			/// filter; only the copy constructor makes a separate list.
			/// </summary>
			protected DoubleValueFilterBase(SearchField field, IList<double> values)
				: this(field, OperatorTypes.List)
			{
				this.values = values;
			}

			protected DoubleValueFilterBase(SearchField field, OperatorTypes operatorType)
				: base(field)
			{
				this.operatorType = operatorType;
			}

			public virtual string EditorText { get { return FilterText(true); } }
			public virtual string SearchDisplayText { get { return FilterText(false); } }

			public OperatorTypes OperatorType { get { return operatorType; } protected set { operatorType = value; } }
			public virtual double Value1 { get { return value1; } protected set { value1 = value; } }
			public virtual double Value2 { get { return value2; } protected set { value2 = value; } }
			public virtual double AboutValue { get { return aboutValue; } protected set { aboutValue = value; } }
			public virtual IList<double> Values { get { return values; } }

			/// <summary>
			/// Subclasses return the activity's number here; the base NaN makes the Exactly, Less,
			/// More, About and Between comparisons all false.
			/// </summary>
			public virtual double GetItemValue(IActivity item) { return double.NaN; }

			/// <summary>
			/// Less and More are inclusive, so Less 5 accepts exactly 5. About reuses the Between
			/// range, which ElapsedTimeFilter's constructor sets around the centre value.
			/// </summary>
			public virtual bool Matches(ILogbook logbook, IActivity item)
			{
				double itemValue = GetItemValue(item);
				switch (operatorType)
				{
					case OperatorTypes.Exactly: return itemValue == value1;
					case OperatorTypes.Less: return itemValue <= value1;
					case OperatorTypes.More: return itemValue >= value1;
					case OperatorTypes.About:
					case OperatorTypes.Between:
						return itemValue >= value1 && itemValue <= value2;
					default: return Values.Contains(itemValue);
				}
			}

			public virtual IActivityFilterPart Clone() { return new DoubleValueFilterBase(this); }

			#region utility functions for double conversions
			protected static IList<double> ToDoubleList(IList<int> values)
			{
				IList<double> newValues = new List<double>();
				foreach (int v in values)
				{ newValues.Add((double)v); }
				return newValues;
			}

			/// <summary>
			/// The cast truncates toward zero, so 2.7 becomes 2 and -2.7 becomes -2.
			/// </summary>
			protected static IList<int> ToIntList(IList<double> values)
			{
				IList<int> newValues = new List<int>();
				foreach (double v in values)
				{ double d = (double)v; newValues.Add((int)d); }
				return newValues;
			}

			/// <summary>
			/// Both ends are included, e.g. (3, 5) gives 3, 4, 5; a v1 greater than v2 gives an
			/// empty list.
			/// </summary>
			protected static IList<int> IntegerRangeToList(int v1, int v2)
			{
				IList<int> list = new List<int>();
				for (int v = v1; v <= v2; v++)
				{ list.Add(v); }
				return list;
			}
			#endregion

			/// <summary>
			/// Editor text is only the value part. Search display text puts the field's search name
			/// first and, when ShowOperator allows, the operator symbol. About shows AboutValue
			/// when one was set, otherwise value1, and Between renders as "low - high".
			/// </summary>
			protected virtual string FilterText(bool forEditor)
			{
				string text = forEditor ? "" : SearchField.FieldSearchName + " ";
				switch (OperatorType)
				{
					case OperatorTypes.About:
						{
							string opText = !forEditor && ShowOperator ? OperatorText(OperatorType) : "";
							return text + opText + ValueText(!double.IsNaN(AboutValue) ? AboutValue : Value1, forEditor);
						}
					case OperatorTypes.Exactly:
					case OperatorTypes.Less:
					case OperatorTypes.More:
						{
							string opText = !forEditor && ShowOperator ? OperatorText(OperatorType) : "";
							return text + opText + ValueText(Value1, forEditor);
						}
					case OperatorTypes.Between:
						return text + RangeDisplayText(ValueText(Value1, forEditor), ValueText(Value2, forEditor));
					default:
						return text + ValueText(Values, forEditor);
				}
			}

			/// <summary>
			/// About is left out here, so the About case in FilterText only shows its symbol if a
			/// subclass overrides this.
			/// </summary>
			protected virtual bool ShowOperator
			{
				get
				{
					return OperatorType == OperatorTypes.Less
						  || OperatorType == OperatorTypes.More
						  || OperatorType == OperatorTypes.Exactly;
				}
			}

			/// <summary>
			/// SortedList drops duplicates and sorts in ascending order, e.g. 3, 1, 3, 2 becomes 1,
			/// 2, 3.
			/// </summary>
			protected virtual IList<double> SortValues(IList<double> values)
			{
				SortedList<double, double> list = new SortedList<double, double>();
				foreach (double item in values)
				{
					double d = (double)item;
					if (!list.ContainsKey(d)) { list.Add(d, d); }
				}

				return list.Values;
			}

			/// <summary>
			/// Checks only the ends. On a sorted list without duplicates, first plus count minus
			/// one equals last for 4, 5, 6 (4 + 2 = 6) but not for 4, 5, 7.
			/// </summary>
			protected virtual bool IsListContinuousRange(IList<double> values)
			{
				return values.Count > 1 && ((values[0] + (values.Count - 1)) == values[values.Count - 1]);
			}

			/// <summary>
			/// A single value prints on its own. Otherwise a continuous run prints as a range and
			/// anything else as a list; an empty list ends up as an empty string through
			/// ListDisplayText.
			/// </summary>
			protected virtual string ValueText(IList<double> values, bool forEditor)
			{
				if (values.Count == 1) { return ValueText(values[0], forEditor); }

				IList<double> sortedList = SortValues(values);
				if (IsListContinuousRange(sortedList) && sortedList.Count > 1)
				{
					return RangeText(sortedList[0], sortedList[sortedList.Count - 1], forEditor);
				}
				return ListText(sortedList, forEditor);
			}

			protected virtual string ValueText(double value, bool forEditor)
			{
				return value.ToString();
			}

			protected virtual string RangeText(double value1, double value2, bool forEditor)
			{
				return RangeDisplayText(ValueText(value1, forEditor), ValueText(value2, forEditor));
			}

			protected virtual string ListText(IList<double> values, bool forEditor)
			{
				IList<string> text = new List<string>();
				foreach (double v in values)
				{ double d = (double)v; text.Add(ValueText(d, forEditor)); }
				// Parentheses are added only for search display, not for the editor.
				return ListDisplayText(text, !forEditor);
			}

			#region ctors/clone

			/// <summary>
			/// Copies the value list into a new list so the clone and its source can change
			/// independently.
			/// </summary>
			protected DoubleValueFilterBase(DoubleValueFilterBase filter)
				: base(filter.SearchField)
			{
				this.operatorType = filter.operatorType;
				this.value1 = filter.value1;
				this.value2 = filter.value2;
				this.aboutValue = filter.aboutValue;
				this.values = new List<double>(filter.values);
			}

			protected DoubleValueFilterBase()
			{
			}
			#endregion

			#region IO
			/// <summary>
			/// The defaults are the current field values, so attributes missing from the node leave
			/// the constructor's values in place. List values are appended to whatever values
			/// already holds, and entries that read as NaN are skipped. The XPath uses the ns
			/// prefix, so nsmgr must map it.
			/// </summary>
			public override void ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
			{
				base.ReadXml(xmlDoc, nsmgr, node);

				operatorType = XmlUtils.ReadEnumAttrib(node, xmlTags.operatorType, operatorType);
				value1 = XmlUtils.ReadAttrib(node, xmlTags.value1, value1);
				value2 = XmlUtils.ReadAttrib(node, xmlTags.value2, value2);
				aboutValue = XmlUtils.ReadAttrib(node, xmlTags.aboutValue, aboutValue);
				XmlNodeList valueNodes = node.SelectNodes("ns:" + xmlTags.values + "/ns:" + xmlTags.value, nsmgr);
				foreach (XmlElement valueNode in valueNodes)
				{
					double d = XmlUtils.ReadAttrib(valueNode, xmlTags.value, double.NaN);
					if (!double.IsNaN(d))
					{
						values.Add(d);
					}
				}
			}

			/// <summary>
			/// The About centre and the values element are written only when present, matching the
			/// NaN and empty-list defaults that ReadXml falls back to.
			/// </summary>
			public override void WriteXml(XmlDocument xmlDoc, XmlElement node)
			{
				base.WriteXml(xmlDoc, node);

				node.SetAttribute(xmlTags.operatorType, operatorType.ToString());
				node.SetAttribute(xmlTags.value1, XmlConvert.ToString(value1));
				node.SetAttribute(xmlTags.value2, XmlConvert.ToString(value2));
				if (!double.IsNaN(aboutValue))
				{
					node.SetAttribute(xmlTags.aboutValue, XmlConvert.ToString(aboutValue));
				}
				if (values.Count > 0)
				{
					XmlElement valueNode = xmlDoc.CreateElement(xmlTags.values);
					node.AppendChild(valueNode);
					foreach (double v in values)
					{
						double val = (double)v;
						XmlElement eNode = xmlDoc.CreateElement(xmlTags.value);
						eNode.SetAttribute(xmlTags.value, XmlConvert.ToString(val));
						valueNode.AppendChild(eNode);
					}
				}
			}
			#endregion
		}

		#region any filter

		/// <summary>
		/// This is a table of all our filter parts ids (or basically all our custom filter parts) and the type
		/// in the activity filter for each
		/// </summary>
		private static IDictionary<string, Type> partIds = new Dictionary<string, Type>();
		/// <summary>
		/// Fills the id table once for the class. WriteXml stores these ids in each Part element,
		/// and ReadXml uses them to choose the type to construct, so renaming one makes saved parts
		/// with the old id unreadable.
		/// </summary>
		static ActivityFilterCriteria()
		{
			// create our table of all the filter part types
			partIds.Add("ElapsedTime", typeof(ElapsedTimeFilter));
			partIds.Add("Number", typeof(NumberFilter));
			partIds.Add("Year", typeof(YearFilter));
			partIds.Add("MonthOfYear", typeof(MonthOfYearFilter));
			partIds.Add("DayOfWeek", typeof(DayOfWeekFilter));
			partIds.Add("TimeOfDay", typeof(TimeOfDayFilter));
			partIds.Add("Text", typeof(TextFilter));
			partIds.Add("Date", typeof(DateFilter));
			partIds.Add("Distance", typeof(DistanceFilter));
			partIds.Add("Speed", typeof(SpeedFilter));
			partIds.Add("Pace", typeof(PaceFilter));
		}

		/// <summary>
		/// Search the part's type in our table, and if found return its id
		/// </summary>
		/// <param name="part"></param>
		/// <returns></returns>
		private static string PartId(IActivityFilterPart part)
		{
			// An entry matches when its registered type is the part's own type or derives from it.
			// The key of the first matching entry is returned, or null when no entry qualifies.
			foreach (KeyValuePair<string, Type> kvp in partIds)
			{
				if (part.GetType().IsAssignableFrom(kvp.Value))
				{
					return kvp.Key;
				}
			}
			return null;
		}

		private static IActivityFilterPart CreatePart(string id, XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
		{
			// The Dictionary indexer throws KeyNotFoundException for an id that is not registered.
			Type type = partIds[id];
			IActivityFilterPart part = ReflectionUtils.Construct<IActivityFilterPart>(type);
			part.ReadXml(xmlDoc, nsmgr, node);
			// A null SearchField means ReadXml could not set up the field, e.g. a custom field
			// with an unreadable id, so the part is dropped.
			return part.SearchField == null ? null : part;
		}
		#endregion

		#region ElapsedTime Filter
		/// <summary>
		/// This is a special filter for elapsed time for two reasons - the default for the parameter is totalSeconds, not double,
		/// and when you search with about (~) if sets a range instead
		/// </summary>
		public partial class ElapsedTimeFilter : DoubleValueFilterBase, IActivityFilterPart
		{
			/// <summary>
			/// The time is stored as total seconds. For About, the search becomes a range of 10
			/// percent either side of the value, held between 120 and 3600 seconds. For example, 30
			/// minutes gives 1620 to 1980 seconds, 10 minutes widens to 480 to 720, and 20 hours is
			/// held to one hour either side.
			/// </summary>
			public ElapsedTimeFilter(SearchField field, OperatorTypes operatorType, TimeSpan value):base(field, operatorType, value.TotalSeconds)
			{
				CoerceParameters();
				if (operatorType == OperatorTypes.About)
				{
					// about a certain time, we will search in range around that time
					AboutValue = value.TotalSeconds;
					double range = 0.1;	// 10 percent of value, or at least 2 minutes who cares?
					double delta = value.TotalSeconds * range;
					delta = Math.Max(delta, 120);
					delta = Math.Min(delta, 3600);	// no more than an hour plus or minus!
					Value1 = AboutValue - delta;
					Value2 = AboutValue + delta;
				}
			}
		}
		#endregion
		#endregion

		// this is our "executable" search string that is created from the text like user types into the box
		private IList<IActivityFilterPart> filterParts = new List<IActivityFilterPart>();

		/// <summary>
		/// Null means there is no entered text, so DisplayText falls back to text generated from
		/// the parts; an empty string is kept as is.
		/// </summary>
		private string enteredText = "";
		#endregion

		#region the parser - used to take the text string and parse it into filter parts

		/// <summary>
		/// Splits the text into tokens - quoted strings stay whole, operators and parens are separate tokens
		/// </summary>
		public static IList<Token> ParseTextToTokens(string text)
		{
			// Null or whitespace-only text gives no tokens.
			if (text != null) { text = text.Trim(); }
			if (text == null || text.Length == 0) { return new List<Token>(); }

			// every odd item after splitting on quotes is a quoted string
			IList<Token> quotedTokens = new List<Token>();
			// Splitting on quotes puts quoted text at odd indexes, e.g. a "long run" > 5 gives 'a
			// ', 'long run', ' > 5'. An unclosed quote makes the rest of the text quoted, and
			// empty pieces such as those from "" are dropped.
			string[] items = text.Split('"');
			for (int i = 0; i < items.Length; i++)
			{
				bool quoted = i % 2 == 1;
				if (items[i].Length > 0)
				{
					quotedTokens.Add(new Token(items[i], quoted));
				}
			}

			foreach (Token token in quotedTokens)
			{
				if (!token.Quoted)
				{
					// Each operator and parenthesis character is padded with spaces, so x>5
					// becomes three tokens. Every character is padded separately, so <= gives two
					// tokens.
					token.Text = Regex.Replace(token.Text, "([()<>=~])", " $0 ");
				}
			}

			IList<Token> tokens = new List<Token>();
			foreach (Token token in quotedTokens)
			{
				if (token.Quoted)
				{
					tokens.Add(token);
				}
				else
				{
					// Only spaces separate words here; a tab stays inside a word.
					string[] words = token.Text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					foreach (string word in words)
					{
						tokens.Add(new Token(word, false));
					}
				}
			}
			return tokens;
		}

		public static bool IsRange(IList<Token> tokens)
		{
			// True only for exactly three tokens whose middle one KeywordLookup treats as a range
			// operator.
			if (tokens.Count != 3) { return false; }
			KeywordLookup keywordLookup = new KeywordLookup();
			return keywordLookup.IsRangeOperator(tokens[1].LowerText);
		}

		/// <summary>
		/// Each search field found starts a new TokenList, and the non-field tokens that follow are
		/// collected into it. Tokens before the first field go into a list with no field.
		/// </summary>
		public static IList<IActivityFilterPart> ParseFilterText(ILogbook logbook, string text)
		{
			IList<Token> tokens = ParseTextToTokens(text);
			if (tokens.Count == 0) { return new List<IActivityFilterPart>(); }

			KeywordLookup keywordLookup = new KeywordLookup();
			IList<TokenList> tokenLists = new List<TokenList>();
			int tokenNum = 0;
			do
			{
				Token token = tokens[tokenNum];
				SearchField searchField = null;
				// IsSearchField advances tokenNum itself, except when it cuts a keyword prefix off
				// a token; the same token is then read again with its shortened text.
				if (IsSearchField(logbook, keywordLookup, tokens, ref tokenNum, ref searchField) && searchField != null)
				{
					tokenLists.Add(new TokenList(searchField));
				}
				else
				{
					if (tokenLists.Count == 0) { tokenLists.Add(new TokenList()); }
					tokenLists[tokenLists.Count - 1].Tokens.Add(token);
				}
			} while (tokenNum < tokens.Count);

			Parser parser = new Parser(keywordLookup, tokenLists);
			return parser.FilterParts;
		}

		/// <summary>
		/// Only unquoted tokens can name a field. An exact keyword match comes first, then an exact
		/// match on a custom activity field's search name, then a keyword that starts the token. In
		/// that last case the keyword is cut from the token's text and tokenNum is not advanced, so
		/// a keyword written together with its value reads as the field followed by the value.
		/// </summary>
		private static bool IsSearchField(ILogbook logbook, KeywordLookup keywordLookup, IList<Token> tokens, ref int tokenNum, ref SearchField searchField)
		{
			bool ret = false;
			Token token = tokens[tokenNum];
			if (!token.Quoted)
			{
				string searchName = token.LowerText;
				if (keywordLookup.SearchFields.ContainsKey(searchName))
				{
					searchField = new SearchField(keywordLookup.SearchFields[searchName]);
					ret = true;
				}
				else
				{
					// Custom field definitions come from the logbook, so logbook must not be null
					// once an unquoted token is not a keyword.
					IList<ICustomDataFieldDefinition> customDefs = CustomDataFieldDefinition.FieldDefinitionsForObjectType(logbook.CustomDataFieldDefinitions, typeof(IActivity));
					foreach (ICustomDataFieldDefinition def in customDefs)
					{
						SearchField field = new SearchField(def);
						if (searchName == field.FieldSearchName)
						{
							searchField = field;
							tokenNum++;
							return true;
						}
					}
					// Prefix matching follows the dictionary's enumeration order, so when two
					// keywords both start the token, the first one enumerated is used.
					foreach (KeyValuePair<string, SearchField> kvp in keywordLookup.SearchFields)
					{
						if (searchName.StartsWith(kvp.Key))
						{
							searchField = new SearchField(kvp.Value);
							// The cut uses the keyword's length on the original text, so the
							// remainder keeps the user's casing.
							token.Text = token.Text.Length > kvp.Key.Length
								? token.Text.Substring(kvp.Key.Length) : "";
							return true;
						}
					}
				}
			}
			// Keyword matches and tokens that are not fields both move on to the next token here.
			tokenNum++;
			return ret;
		}

		#region filter part builders

		/// <summary>
		/// Builds a distance part without going through ParseFilterText. The first token must parse
		/// as a number in the current culture, an optional second token names the units, and
		/// otherwise the field's default units apply. Null comes back for no tokens or a
		/// non-numeric first token.
		/// </summary>
		public static DistanceFilter CreateDistanceFilterPart(SearchField searchField, OperatorTypes operatorType, IList<Token> tokens)
		{
			if (tokens.Count == 0) { return null; }

			// The parser gets no token lists and is used only for its helper methods.
			Parser parserStub = new Parser(new KeywordLookup(), new List<TokenList>());
			int searchPos = 0;
			double value = 0;
			Length.Units units = Parser.DefaultUnits(searchField);
			if (double.TryParse(tokens[searchPos].Text, out value))
			{
				searchPos++;
				Length.Units parsedUnits;
				if (searchPos < tokens.Count && parserStub.TryParseUnitsName(tokens[searchPos].LowerText, out parsedUnits))
				{
					searchPos++;
					units = parsedUnits;
				}

				// searchPos is passed on so the parser carries on after the number and units.
				return parserStub.CreateDistanceFilterPart(value, units, searchField, operatorType, tokens, ref searchPos);
			}
			return null;
		}

		/// <summary>
		/// Same steps as the distance builder, except the units token is read as speed length
		/// units.
		/// </summary>
		public static SpeedFilter CreateSpeedFilterPart(SearchField searchField, OperatorTypes operatorType, IList<Token> tokens)
		{
			if (tokens.Count == 0) { return null; }

			Parser parserStub = new Parser(new KeywordLookup(), new List<TokenList>());
			int searchPos = 0;
			double value = 0;
			Length.Units units = Parser.DefaultUnits(searchField);
			if (double.TryParse(tokens[searchPos].Text, out value))
			{
				searchPos++;
				Length.Units parsedUnits;
				if (searchPos < tokens.Count && parserStub.TryParseSpeedLengthUnits(tokens[searchPos].LowerText, out parsedUnits))
				{
					searchPos++;
					units = parsedUnits;
				}

				return parserStub.CreateSpeedFilterPart(value, units, searchField, operatorType, tokens, ref searchPos);
			}
			return null;
		}

		/// <summary>
		/// The first token goes to the parser as is, without being parsed as a number here, and
		/// reading resumes at the second token.
		/// </summary>
		public static SpeedFilter CreatePaceFilterPart(SearchField searchField, OperatorTypes operatorType, IList<Token> tokens)
		{
			if (tokens.Count == 0) { return null; }

			Parser parserStub = new Parser(new KeywordLookup(), new List<TokenList>());
			int searchPos = 1;
			return parserStub.CreatePaceFilterPart(tokens[0], searchField, operatorType, tokens, ref searchPos);
		}

		#endregion

		#endregion

		#region property changed

		public event PropertyChangedEventHandler PropertyChanged;

		internal void NotifyPropertyChanged(string propertyName)
		{
			// The null check is needed because invoking an event with no subscribers throws
			// NullReferenceException.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion

		#region public methods
		/// <summary>
		/// The search criteria, in text like format - what the user enters - returns in same format
		/// </summary>
		public string EnteredText { get { return enteredText; } }

		/// <summary>
		/// The text version of the filter or its tokens (if exists)
		/// </summary>
		public void SetEnteredText(ILogbook logbook, string value)
		{
			// Setting the same text again skips reparsing. A null value is stored but leaves the
			// current parts in place, and DisplayText then shows text generated from them.
			if (enteredText == value) { return; }		// no change!
			enteredText = value;
			if (enteredText != null)
			{
				// Parsing goes through the FilterParts setter, which replaces the parts and
				// notifies only when their display text differs.
				FilterParts = ParseFilterText(logbook, enteredText);
			}
		}

		public override string ToString()
		{
			return DisplayText;
		}

		/// <summary>
		/// The text to display to the user, could be the enteredText or the text created from the filter parts
		/// </summary>
		public string DisplayText
		{
			get
			{
				return enteredText != null ? enteredText : ActualFilterText;
			}
		}

		/// <summary>
		/// The displayed, formatted filter text
		/// </summary>
		public string ActualFilterText
		{
			get
			{
				return SearchDisplayText(filterParts);
			}
		}

		/// <summary>
		/// Set of filter parts to use in filtering
		/// </summary>
		public IList<IActivityFilterPart> FilterParts
		{
			get { return this.filterParts; }
			set
			{
				// Parts are compared by their rendered text, so a new list that renders the same
				// as the current one is ignored: the old list is kept and nothing is raised.
				if (ActualFilterText != SearchDisplayText(value))
				{
					filterParts = value;
					NotifyPropertyChanged(PropertyName.FilterParts);
				}
			}
		}

		public void Clear()
		{
			// Clearing parts that are already empty raises no notification, because the setter
			// sees identical empty text.
			enteredText = "";
			FilterParts = new List<IActivityFilterPart>();
		}

		public void CopyFrom(ActivityFilterCriteria filter)
		{
			// Nothing happens when both the entered text and the rendered parts are equal.
			// Otherwise the existing list is emptied and refilled in place with clones, so any
			// caller holding that list sees the change, and one notification is raised.
			if (EnteredText != filter.EnteredText || SearchDisplayText(filterParts) != SearchDisplayText(filter.FilterParts))
			{
				enteredText = filter.EnteredText;
				this.filterParts.Clear();
				foreach (IActivityFilterPart part in filter.FilterParts)
				{
					this.filterParts.Add(part.Clone());
				}
				NotifyPropertyChanged(PropertyName.FilterParts);
			}
		}

		public bool Matches(ILogbook logbook, IActivity item)
		{
			// Every part must match; with no parts, every activity matches.
			foreach (IActivityFilterPart part in filterParts)
			{
				if (!part.Matches(logbook, item))
				{
					return false;
				}
			}
			return true;
		}

		public ActivityFilterCriteria Clone()
		{
			// The copy starts with no PropertyChanged subscribers.
			ActivityFilterCriteria search = new ActivityFilterCriteria();
			search.enteredText = enteredText; // first just clone text - so that it doesn't have to parse text since we are doing our own search filters
			foreach (IActivityFilterPart part in this.filterParts)
			{
				search.filterParts.Add(part.Clone());
			}
			return search;
		}

		private static string SearchDisplayText(IList<IActivityFilterPart> parts)
		{
			// Parts are joined with single spaces, e.g. two parts render as 'first second'; no
			// parts give an empty string.
			if (parts.Count == 0) { return ""; }
			StringBuilder sb = new StringBuilder();
			sb.Append(parts[0].SearchDisplayText);
			for (int i = 1; i < parts.Count; i++)
			{
				sb.Append(' ');
				sb.Append(parts[i].SearchDisplayText);
			}
			return sb.ToString();
		}
		#endregion

		#region XML IO

		public static ActivityFilterCriteria ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
		{
			ActivityFilterCriteria search = new ActivityFilterCriteria();
			// GetAttribute returns an empty string when the attribute is absent, and that becomes
			// null, so DisplayText falls back to the parts' text. The text is not reparsed, and no
			// notification is raised.
			string enteredText = node.GetAttribute("text");
			if (enteredText.Length == 0) { enteredText = null; }
			search.enteredText = enteredText;

			XmlNodeList nodes = node.SelectNodes("ns:Parts/ns:Part", nsmgr);
			foreach (XmlElement xmlPart in nodes)
			{
				string id = xmlPart.GetAttribute("id");
				IActivityFilterPart part = CreatePart(id, xmlDoc, nsmgr, xmlPart);
				// Parts whose field could not be restored are skipped, while an unregistered id
				// throws from CreatePart.
				if (part != null)
				{
					search.filterParts.Add(part);
				}
			}
			return search;

		}
		public void WriteXml(XmlDocument xmlDoc, XmlElement node)
		{
			// Null and empty text are both left out, so either one reads back as null.
			if (enteredText != null && enteredText.Length > 0)
			{
				node.SetAttribute("text", enteredText);
			}
			if (filterParts.Count > 0)
			{
				XmlElement parts = xmlDoc.CreateElement("Parts");
				node.AppendChild(parts);

				foreach (IActivityFilterPart part in this.filterParts)
				{
					XmlElement xmlPart = xmlDoc.CreateElement("Part");
					parts.AppendChild(xmlPart);
					// ReadXml later looks up this id in partIds to choose the type, and the part
					// writes its own attributes into the same element.
					xmlPart.SetAttribute("id", PartId(part));
					part.WriteXml(xmlDoc, xmlPart);
				}
			}
		}

		#endregion
	}
}
