using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Text.RegularExpressions;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Data.Preferences
{
public partial class ActivityFilterCriteria: INotifyPropertyChanged
{
    /// <summary>
    /// Text filter
    /// </summary>
    public partial class TextFilter : FilterBase, IActivityFilterPart
    {
        /// <summary>
        /// Search display (ie: Description: (easy run))
        /// </summary>
        public string SearchDisplayText {
            get {
                // The display text of a filter with more than one token gets wrapped in
                // parentheses, so it reads as one group after the field name. For example, the
                // tokens easy and "Run" on a Notes field give a search name, a space, then (easy
                // "Run").
                string criteria = displayText;
                if (multipleTokens) {
                    criteria = "(" + criteria + ")";
                }
                string display = this.SearchField.FieldSearchName;
                // Fields with an empty search name, such as a StartDate field whose data type has
                // no label, show only the criteria with no leading space.
                if (display.Length > 0) {
                    display = display + " ";
                }
                return display + criteria;
            }
        }

        /// <summary>
        /// Does the logbook item match this field definition?
        /// </summary>
        /// <param name="logbook">The logbook.</param>
        /// <param name="item">The activity item.</param>
        /// <returns>True if the the item matches, False otherwise.</returns>
        public bool Matches(ILogbook logbook, IActivity item) {
            // IFF we don't have a valid text field, then don't match.
            if (!validTextField) {
                return false;
            }
            // Go through and match all the tokens to the text in the field.
            for (int i = 0; i < matchPatterns.Count; ++i) {
                string matchPattern = matchPatterns[i];
                // A quoted token matches case-sensitively and an unquoted one ignores case. The
                // patterns are escaped literals, so each token is a plain substring test, not a
                // regular expression.
                RegexOptions matchOptions = (exact[i] ? RegexOptions.None : RegexOptions.IgnoreCase);
                // Compare to the specific field here (empty string, if only checking multi-field).
                string toMatch = null;
                // Handle custom field first
                if (this.SearchField.IsCustomField) {
                    ICustomDataFieldDefinition customField = this.SearchField.CustomField;
                    if (customField != null) {
                        // Any error reading the custom value is swallowed and counts as no value.
                        // A value that is not a string also becomes null and cannot match.
                        try {
                            toMatch = item.GetCustomDataValue(customField) as string;
                        }
                        catch { }
                    }
                } else {
                    switch (this.SearchField.Type) {
                        case SearchField.Types.Any:
                            // Go through all fields and match any results.
                            if (AnyMatches(logbook, item, matchPattern, matchOptions)) {
                                return true;
                            }
                            break;
                        case SearchField.Types.Category:
                            // See if the text matches the category.
                            if (Regex.IsMatch(item.Category.Name, matchPattern, matchOptions)) {
                                return true;
                            }
                            // See if the text matches the full category path.
                            String fullCategory = ActivityCategory.FullCategoryPath(item.Category);
                            if (Regex.IsMatch(fullCategory, matchPattern, matchOptions)) {
                                return true;
                            }
                            break;
                        case SearchField.Types.Location:
                            toMatch = item.Location;
                            break;
                        case SearchField.Types.Name:
                            toMatch = item.Name;
                            break;
                        case SearchField.Types.Notes:
                            toMatch = item.Notes;
                            break;
                        case SearchField.Types.Intensity:
                            toMatch = Intensity.ToString(item.Intensity);
                            break;
                        case SearchField.Types.Weather:
                            toMatch = item.Weather.ConditionsText;
                            break;
                        case SearchField.Types.LapNotes:
                            // Laps with empty notes are skipped, so an empty note is never tested
                            // against the pattern.
                            foreach (ILapInfo lap in item.Laps) {
                                if (lap.Notes.Length > 0 && Regex.IsMatch(lap.Notes, matchPattern, matchOptions)) {
                                    return true;
                                }
                            }
                            break;
                        case SearchField.Types.Equipment:
                        case SearchField.Types.EquipmentBrand:
                        case SearchField.Types.EquipmentModel:
                        case SearchField.Types.EquipmentName:
                        case SearchField.Types.EquipmentPurchaseLocation:
                        case SearchField.Types.EquipmentNotes:
                            if (MatchesEquipment(logbook, item, matchPattern, matchOptions)) {
                                return true;
                            }
                            break;
                    }
                }
                // IFF not empty string, and we match it...
                if (toMatch != null && toMatch.Length > 0 && Regex.IsMatch(toMatch, matchPattern, matchOptions)) {
                    return true;
                }
            }
            // Failed to find a match...
            return false;
        }

        /// <summary>
        /// Update the match pattern based on a new set of tokens.
        /// </summary>
        public IList<Token> Tokens {
            get {
                return tokens;
            }
            set {
                // The list is copied, so later changes to the caller's list do not affect this
                // filter. The Token objects themselves are shared with the caller.
                tokens = new List<Token>(value);
                matchPatterns.Clear();
                exact.Clear();
                displayText = "";
                // The valid-field test must run before the loop, because it decides whether
                // patterns are built at all. The display text is built either way.
                validTextField = (this.SearchField.IsCustomField && this.SearchField.DataType == SearchField.DataTypes.Text) || ValidTextFields.Contains(this.SearchField.Type);

                // Build up the regex.
                foreach (Token t in value) {
                    if (validTextField) {
                        // Patterns and the exact flags are added in pairs, so the same index in
                        // matchPatterns and exact always refers to the same token.
                        matchPatterns.Add(Regex.Escape(t.Text));
                        exact.Add(t.Quoted);
                    }
                    if (displayText.Length > 0) {
                        displayText = displayText + " ";
                    }
                    if (t.Quoted) {
                        displayText = displayText + "\"" + t.Text + "\"";
                    } else {
                        // Unquoted tokens are shown lowercased, matching their case-insensitive
                        // search. Quoted tokens keep their case and their quotes.
                        displayText = displayText + t.LowerText;
                    }
                }
                multipleTokens = value.Count > 1;
            }
        }

        /// <summary>
        /// This method searches every text the activity carries: category, location, name, notes,
        /// intensity, activity custom text fields, weather, lap notes and the equipment used. It
        /// stops at the first hit.
        /// </summary>
        private bool AnyMatches(ILogbook logbook, IActivity item, string matchPattern, RegexOptions matchOptions) {
            // See if the text matches the category.
            if (Regex.IsMatch(item.Category.Name, matchPattern, matchOptions)) {
                return true;
            }
            // See if the text matches the full category path.
            String fullCategory = ActivityCategory.FullCategoryPath(item.Category);
            if (Regex.IsMatch(fullCategory, matchPattern, matchOptions)) {
                return true;
            }
            // See if the text matches the location
            if (item.Location.Length > 0 && Regex.IsMatch(item.Location, matchPattern, matchOptions)) {
                return true;
            }

            // See if the text matches the name
            if (item.Name.Length > 0 && Regex.IsMatch(item.Name, matchPattern, matchOptions)) {
                return true;
            }

            // See if the text matches the notes
            if (item.Notes.Length > 0 && Regex.IsMatch(item.Notes, matchPattern, matchOptions)) {
                return true;
            }

            // See if the text matches the intensity
            string intensity = Intensity.ToString(item.Intensity);
            if (intensity.Length > 0 && Regex.IsMatch(intensity, matchPattern, matchOptions)) {
                return true;
            }

            // See if the text matches the custom fields
            if (MatchesCustomFields(logbook, typeof(IActivity), item, matchPattern, matchOptions)) {
                return true;
            }

            // See if the text matches the weather
            if (item.Weather.ConditionsText.Length > 0 && Regex.IsMatch(item.Weather.ConditionsText, matchPattern, matchOptions)) {
                return true;
            }

            // See if the text matches the lap notes
            foreach (ILapInfo lap in item.Laps) {
                if (lap.Notes.Length > 0 && Regex.IsMatch(lap.Notes, matchPattern, matchOptions)) {
                    return true;
                }
            }

            // See if the text matches the equipment-related data
            foreach (IEquipmentItem equipmentItem in item.EquipmentUsed) {
                if (MatchesEquipmentItemAny(logbook, item, equipmentItem, matchPattern, matchOptions)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each equipment item used by the activity is tested against the one sub-field picked by
        /// the search field type. A single item that matches is enough.
        /// </summary>
        private bool MatchesEquipment(ILogbook logbook, IActivity item, string matchPattern, RegexOptions matchOptions) {
            // go through the equipment items used in this activity
            foreach (IEquipmentItem equipmentItem in item.EquipmentUsed) {
                switch (this.SearchField.Type) {
                    case SearchField.Types.Equipment:
                        if (MatchesEquipmentItemAny(logbook, item, equipmentItem, matchPattern, matchOptions)) {
                            return true;
                        }
                        break;
                    case SearchField.Types.EquipmentBrand:
                        if (Regex.IsMatch(equipmentItem.Brand, matchPattern, matchOptions)) {
                            return true;
                        }
                        break;
                    case SearchField.Types.EquipmentModel:
                        if (Regex.IsMatch(equipmentItem.Model, matchPattern, matchOptions)) {
                            return true;
                        }
                        break;
                    case SearchField.Types.EquipmentName:
                        if (Regex.IsMatch(equipmentItem.Name, matchPattern, matchOptions)) {
                            return true;
                        }
                        break;
                    case SearchField.Types.EquipmentPurchaseLocation:
                        if (Regex.IsMatch(equipmentItem.PurchaseLocation, matchPattern, matchOptions)) {
                            return true;
                        }
                        break;
                    case SearchField.Types.EquipmentNotes:
                        if (Regex.IsMatch(equipmentItem.Notes, matchPattern, matchOptions)) {
                            return true;
                        }
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Equipment brand, model and purchase location are not part of this any-field search of an
        /// item. Only name, notes and equipment custom text fields are.
        /// </summary>
        private bool MatchesEquipmentItemAny(ILogbook logbook, IActivity item, IEquipmentItem equipmentItem, string matchPattern, RegexOptions matchOptions) {
            // See if the text matches the name
            if (Regex.IsMatch(equipmentItem.Name, matchPattern, matchOptions)) {
                return true;
            }

            // See if the text matches the notes
            if (equipmentItem.Notes.Length > 0 && Regex.IsMatch(equipmentItem.Notes, matchPattern, matchOptions)) {
                return true;
            }

            // See if the text matches the custom fields
            if (MatchesCustomFields(logbook, typeof(IEquipmentItem), equipmentItem, matchPattern, matchOptions)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only text-typed custom fields whose object type equals itemType are tested. Values that
        /// are not strings are skipped.
        /// </summary>
        private bool MatchesCustomFields(ILogbook logbook, Type itemType, ICustomDataValueCollection item, string matchPattern, RegexOptions matchOptions) {
            // See if the text matches the custom fields
            foreach (ICustomDataFieldDefinition customDataField in logbook.CustomDataFieldDefinitions) {
                if (customDataField.ObjectType.Type == itemType && customDataField.DataType.Id == CustomDataFieldDefinitions.StandardDataTypes.TextDataTypeId) {
                    object customData = item.GetCustomDataValue(customDataField);
                    if (customData is string && Regex.IsMatch((string)customData, matchPattern, matchOptions)) {
                        return true;
                    }
                }
            }
            return false;
        }
            
        /// <summary>
        /// The valid text fields
        /// </summary>
        private IList<SearchField.Types> ValidTextFields {
            get {
                // A new array is built on every call, so callers cannot change the set of text
                // fields.
                return new SearchField.Types[] {    SearchField.Types.Any, 
                                                    SearchField.Types.Category, 
                                                    SearchField.Types.Location, 
                                                    SearchField.Types.Name, 
                                                    SearchField.Types.Notes,
                                                    SearchField.Types.Intensity,
                                                    SearchField.Types.Weather,
                                                    SearchField.Types.LapNotes,
                                                    SearchField.Types.Equipment,
                                                    SearchField.Types.EquipmentBrand,
                                                    SearchField.Types.EquipmentModel,
                                                    SearchField.Types.EquipmentName,
                                                    SearchField.Types.EquipmentPurchaseLocation,
                                                    SearchField.Types.EquipmentNotes
                                                    };
            }
        }

        /// <summary>
        /// Clone ourselves.
        /// </summary>
        /// <returns>new IActivityFilterPart</returns>
        public IActivityFilterPart Clone() {
            return new TextFilter(this);
        }

        /// <summary>
        /// Internal constructor for clone.
        /// </summary>
        /// <param name="filter">The filter we're cloning.</param>
        private TextFilter(TextFilter filter) 
            : base(filter.SearchField) {
            // The values go through the Tokens setter, so the clone rebuilds its own patterns and
            // display text for the copied field.
            Tokens = filter.Tokens;
        }

        /// <summary>
        /// Construct a text filter.
        /// </summary>
        public TextFilter() {
        }
        /// <summary>
        /// Read in the filter from an Xml document.
        /// </summary>
        /// <param name="xmlDoc">The xml document.</param>
        /// <param name="nsmgr">The namespace manager.</param>
        /// <param name="node">The node for this filter part.</param>
        public override void ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node) {
			base.ReadXml(xmlDoc, nsmgr, node);
			// Entries with an empty v attribute are dropped. A missing exact attribute reads as
			// false, meaning a case-insensitive token.
			IList<Token> tokens = new List<Token>();
			XmlNodeList matches = node.SelectNodes("ns:values/ns:v", nsmgr);
            foreach (XmlElement match in matches) {
				string valueText = match.GetAttribute("v");
				bool exact = XmlUtils.ReadAttrib(match, "exact", false);
				if (valueText.Length > 0) {
					tokens.Add(new Token(valueText, exact));
				}
			}
			// Assigning through the setter rebuilds the patterns only after base.ReadXml has set
			// the search field, since the valid-field test depends on it.
			Tokens = tokens;
        }

        /// <summary>
        /// Write out the filter to an Xml document.
        /// </summary>
        /// <param name="xmlDoc">The xml document.</param>
        /// <param name="node">The node to output to.</param>
        public override void WriteXml(XmlDocument xmlDoc, XmlElement node) {
            base.WriteXml(xmlDoc, node);
			// No values element is written when there are no tokens. Reading such a node back
			// gives an empty token list.
			if (tokens.Count > 0) {
				XmlElement values = xmlDoc.CreateElement("values");
				node.AppendChild(values);
				foreach (Token token in tokens) {
					XmlElement vNode = xmlDoc.CreateElement("v");
					vNode.SetAttribute("v", token.Text);
					// The Quoted flag is saved as exact, and ReadXml reads it back from that same
					// attribute.
					vNode.SetAttribute("exact", XmlConvert.ToString(token.Quoted));
					values.AppendChild(vNode);
				}
			}
        }
	}

    /// <summary>
    /// I'm a helper class: I encapsulate and handle a single token from a match.
    /// </summary>
    /// <example>
    /// javaScript=> text="javaScript" quoted=true
    /// text=> text="javaScript" quoted=false
    /// </example>
    public class Token {
        /// <summary>
        /// The text of this token.
        /// </summary>
        public string text;
        /// <summary>
        /// Whether this item was quoted or not.
        /// </summary>
        public bool quoted;
        /// <summary>
        /// Cached lowercase version of text.
        /// </summary>
        private string lowerText = null;

        /// <summary>
        /// Create a new token.
        /// </summary>
        /// <param name="text">The text of the token.</param>
        /// <param name="quoted">Whether the token was originally wrapped in quotes.</param>
        public Token(string text, bool quoted) {
            // The public fields can be set directly, which bypasses the Text setter and leaves any
            // cached lowercase text out of date.
            this.text = text;
            this.quoted = quoted;
        }
		
		/// <summary>
		/// The text of this token
		/// </summary>
		public string Text {
			get {
				return text;
			}
			set {
			    text = value;
			    // Clearing the cache makes LowerText follow the new text the next time it is read.
			    lowerText = null;
            }
		}
	
		/// <summary>
		/// Whether this item was quoted or not.
		/// </summary>
		public bool Quoted {
			get {
				return quoted;
			}
		    set {
		        this.quoted = value;
		    }
		}

        /// <summary>
        /// Lowercase version of the text.
        /// </summary>
        public string LowerText {
            get
            {
                if (lowerText == null)
                {
                    // The lowercase text is computed on first use and reused until Text is set
                    // again.
                    lowerText = text.ToLower();
                }
                return lowerText;
            }
        }
    }

    /// <summary>
    /// Helper class: A search field definition.
    /// </summary>
    public partial class SearchField {
		/// <summary>
		/// The type of this field.
		/// </summary>
		Types type;
		/// <summary>
		/// The specific search type of this field.
		/// </summary>
		DataTypes dataType;
		/// <summary>
		/// The custom field id of this field, if present.
		/// </summary>
		Guid customFieldId = Guid.Empty;
		/// <summary>
		/// The custom field name of this field, if present.
		/// </summary>
		string customFieldName = "";

		/// <summary>
		/// Clone a search field.
		/// </summary>
		/// <param name="field">The search field.</param>
		public SearchField(SearchField field) {
			// The copy takes the custom id and name too, so a cloned custom field resolves to the
			// same definition.
			customFieldId = field.customFieldId;
			customFieldName = field.customFieldName;
			type = field.type;
			dataType = field.dataType;
		}
		/// <summary>
		/// Build up a search field from a custom field definition.
		/// </summary>
		/// <param name="customField">The custom field definition.</param>
		public SearchField(ICustomDataFieldDefinition customField) {
		    customFieldId = customField.Id;
		    customFieldName = customField.Name;
		    type = Types.Custom;
		    // A custom data type that is not text, number or time span leaves dataType at its
		    // default value.
		    if (customField.DataType.Id == CustomDataFieldDefinitions.StandardDataTypes.TextDataTypeId) {
		        dataType = DataTypes.Text;
            } else if (customField.DataType.Id == CustomDataFieldDefinitions.StandardDataTypes.NumberDataTypeId) {
		        dataType = DataTypes.Number;
		    } else if (customField.DataType.Id == CustomDataFieldDefinitions.StandardDataTypes.TimeSpanDataTypeId) {
		        dataType = DataTypes.ElapsedTime;
		    }
		}
		/// <summary>
		/// Build up a search field for a custom field by name, ID, and type.
		/// </summary>
		/// <param name="customFieldId">The id of the custom field.</param>
		/// <param name="customFieldName">The name of the custom field.</param>
		/// <param name="dataType">The data type of the custom field.</param>
		public SearchField(Guid customFieldId, string customFieldName, DataTypes dataType) {
			this.customFieldId = customFieldId;
			this.customFieldName = customFieldName;
			type = Types.Custom;
			this.dataType = dataType;
		}
		/// <summary>
		/// Build up a search field that's not custom.
		/// </summary>
		/// <param name="type">The type of search field.</param>
		/// <param name="dataType">The data type of the field.</param>
		public SearchField(Types type, DataTypes dataType) {
			this.type = type;
			this.dataType = dataType;
		}
		/// <summary>
		/// Are these two search fields equal?
		/// </summary>
		/// <param name="fields1">one list.</param>
		/// <param name="fields2">another list.</param>
		/// <returns></returns>
		public static bool Equal(IList<SearchField> fields1, IList<SearchField> fields2) {
			// The comparison depends on order: the same fields in a different order are not equal.
			// The custom field name is not compared, only its id.
			if (fields1.Count != fields2.Count) {
				return false;
			}
			for (int i = 0; i < fields1.Count; i++) {
				if (fields1[i].type != fields2[i].type || fields1[i].dataType != fields2[i].dataType || fields1[i].customFieldId != fields2[i].customFieldId) {
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// The found type of this search field.
		/// </summary>
		public Types Type {
			get {
				return type;
			}
		}
		/// <summary>
		/// Change a field definition of type any to a new definition.
		/// </summary>
		/// <param name="newType"></param>
		/// <returns></returns>
		public bool ChangeAnyType(Types newType) {
			// Only an Any field can be retyped. For every other type the call changes nothing and
			// returns false.
			if (type == Types.Any) {
				type = newType;
				return true;
			}
			return false;
		}
		/// <summary>
		/// Our specific data type.
		/// </summary>
		public DataTypes DataType {
			get {
				return dataType;
			}
			set {
				if (dataType == value) {
					return;
				}
				dataType = value;
			}
		}
		/// <summary>
		/// Is this a custom field?
		/// </summary>
		public bool IsCustomField {
			get {
				// Custom-ness is decided by a non-empty id alone, not by the type being Custom.
				return customFieldId != Guid.Empty;
			}
		}
		/// <summary>
		/// The custom field id for this field.
		/// </summary>
		public Guid CustomFieldId {
			get {
				return customFieldId;
			}
		}
		/// <summary>
		/// The custom field name for this field.
		/// </summary>
		public string CustomFieldName {
			get {
				ICustomDataFieldDefinition field = CustomField;
				// The live definition's name wins, so a field renamed in the logbook shows its
				// current name. The stored name is only used when no definition is found.
				return (field == null ? customFieldName : field.Name);
			}
		}
		/// <summary>
		/// The custom field for this field.
		/// </summary>
		public ICustomDataFieldDefinition CustomField {
			get {
				// Without a running application there is no logbook to search, so no definition is
				// found.
				if (Application.Instance == null) return null;
                ICustomDataFieldDefinition customDataFieldDefinition = CustomDataFieldDefinition.FieldDefinitionForId(Application.Instance.Logbook, customFieldId.ToString());
                if (customDataFieldDefinition != null) return customDataFieldDefinition;

                // Look for custom data field with a similar name
                string name = ToSearchName(customFieldName);
                IList<ICustomDataFieldDefinition> activityFields = CustomDataFieldDefinition.FieldDefinitionsForObjectType(Application.Instance.Logbook.CustomDataFieldDefinitions, typeof(IActivity));
                foreach (ICustomDataFieldDefinition field in activityFields) {
                    if (name.Equals(ToSearchName(field.Name))) {
                        return field;
                    }
                }
                return null;
            }
		}
		/// <summary>
		/// Our display name (only, no search clause).
		/// </summary>
		public string FieldDisplayName {
			get {
				if (IsCustomField) {
					return CustomFieldName;
				}
				switch (type) {
					case Types.StartDate:
						// A StartDate field whose data type is not year, month or date falls
						// through and gets an empty display name.
						switch (dataType) {
							case DataTypes.Year:
								return CommonResources.Text.LabelYear;
							case DataTypes.Month:
								return CommonResources.Text.LabelMonth;
							case DataTypes.Date:
								return CommonResources.Text.LabelDate;
						}
					    break;
					case Types.Category:
						return CommonResources.Text.LabelCategory;
					case Types.Location:
						return CommonResources.Text.LabelLocation;
					case Types.Name:
						return CommonResources.Text.LabelName;
					case Types.Notes:
						return CommonResources.Text.LabelNotes;
					case Types.TimeOfDay:
						return CommonResources.Text.LabelTimeOfDay;
					case Types.Intensity:
						return CommonResources.Text.LabelIntensity;
					case Types.Weather:
						return CommonResources.Text.LabelWeather;
					case Types.LapNotes:
						return CommonResources.Text.LabelLap + "-" + CommonResources.Text.LabelNotes;
					case Types.Equipment:
						return CommonResources.Text.LabelEquipment;
					case Types.EquipmentBrand:
						return CommonResources.Text.LabelEquipment + "-" + Properties.Resources.Common_Label_Brand;
					case Types.EquipmentModel:
						return CommonResources.Text.LabelEquipment + "-" + Properties.Resources.Common_Label_Model;
					case Types.EquipmentName:
						return CommonResources.Text.LabelEquipment + "-" + CommonResources.Text.LabelName;
					case Types.EquipmentPurchaseLocation:
						return CommonResources.Text.LabelEquipment + "-" + Properties.Resources.Common_Label_PurchaseLocation;
					case Types.EquipmentNotes:
						return CommonResources.Text.LabelEquipment + "-" + CommonResources.Text.LabelNotes;
					case Types.Time:
						return CommonResources.Text.LabelTime;
					case Types.StoppedTime:
						return CommonResources.Text.LabelStoppedTime;
					case Types.ActiveTime:
						return CommonResources.Text.LabelTime + "-" + Properties.Resources.Data_SplitInterval_ActiveIntervals_Text;
					case Types.RestTime:
						return CommonResources.Text.LabelTime + "-" + Properties.Resources.Data_SplitInterval_RestIntervals_Text;
					case Types.DayOfWeek:
						return CommonResources.Text.LabelDayOfWeek;
					case Types.Distance:
						return CommonResources.Text.LabelDistance;
					case Types.Ascend:
						return CommonResources.Text.LabelAscending;
					case Types.Descend:
						return CommonResources.Text.LabelDescending;
					case Types.ActiveDistance:
						return CommonResources.Text.LabelDistance + "-" + Properties.Resources.Data_SplitInterval_ActiveIntervals_Text;
					case Types.RestDistance:
						return CommonResources.Text.LabelDistance + "-" + Properties.Resources.Data_SplitInterval_RestIntervals_Text;
					case Types.Calories:
						// The kilojoule label is used only when an application is running and its
						// energy unit is Joule. In every other case the calories label is used.
						if (Application.Instance == null || Application.Instance.SystemPreferences.EnergyUnits != Energy.Units.Joule) {
							return CommonResources.Text.LabelCalories;
						} else {
							return CommonResources.Text.LabelEnergyKJ;
						}
					case Types.AvgGrade:
						return CommonResources.Text.LabelAvgGrade;
					case Types.MaxGrade:
						return CommonResources.Text.LabelMaxGrade;
					case Types.AvgCadence:
						return CommonResources.Text.LabelAvgCadence;
					case Types.MaxCadence:
						return CommonResources.Text.LabelMaxCadence;
					case Types.ActiveAvgCadence:
						return CommonResources.Text.LabelAvgCadence + "-" + Properties.Resources.Data_SplitInterval_ActiveIntervals_Text;
					case Types.RestAvgCadence:
						return CommonResources.Text.LabelAvgCadence + "-" + Properties.Resources.Data_SplitInterval_RestIntervals_Text;
					case Types.AvgHeartRate:
						return CommonResources.Text.LabelAvgHR;
					case Types.MaxHeartRate:
						return CommonResources.Text.LabelMaxHR;
					case Types.ActiveAvgHeartRate:
						return CommonResources.Text.LabelAvgHR + "-" + Properties.Resources.Data_SplitInterval_ActiveIntervals_Text;
					case Types.RestAvgHeartRate:
						return CommonResources.Text.LabelAvgHR + "-" + Properties.Resources.Data_SplitInterval_RestIntervals_Text;
					case Types.AvgPower:
						return CommonResources.Text.LabelAvgPower;
					case Types.MaxPower:
						return CommonResources.Text.LabelMaxPower;
					case Types.ActiveAvgPower:
						return CommonResources.Text.LabelAvgPower + "-" + Properties.Resources.Data_SplitInterval_ActiveIntervals_Text;
					case Types.RestAvgPower:
						return CommonResources.Text.LabelAvgPower + "-" + Properties.Resources.Data_SplitInterval_RestIntervals_Text;
					case Types.AvgSpeed:
						return CommonResources.Text.LabelAvgSpeed;
					case Types.MaxSpeed:
						return CommonResources.Text.LabelFastestSpeed;
					case Types.ActiveAvgSpeed:
						return CommonResources.Text.LabelAvgSpeed + "-" + Properties.Resources.Data_SplitInterval_ActiveIntervals_Text;
					case Types.RestAvgSpeed:
						return CommonResources.Text.LabelAvgSpeed + "-" + Properties.Resources.Data_SplitInterval_RestIntervals_Text;
					case Types.AvgPace:
						return CommonResources.Text.LabelAvgPace;
					case Types.MaxPace:
						return CommonResources.Text.LabelFastestPace;
					case Types.ActiveAvgPace:
						return CommonResources.Text.LabelAvgPace + "-" + Properties.Resources.Data_SplitInterval_ActiveIntervals_Text;
					case Types.RestAvgPace:
						return CommonResources.Text.LabelAvgPace + "-" + Properties.Resources.Data_SplitInterval_RestIntervals_Text;
				}
				// A type with no label here, such as Any, has an empty display name. That in turn
				// gives an empty search name and no field prefix in SearchDisplayText.
				return "";
			}
		}
		/// <summary>
		/// Our search  name.
		/// </summary>
		public string FieldSearchName {
			get {
				// Every StartDate field searches under the date label, whether its data type is
				// year, month or date.
				if (type == Types.StartDate) {
					return ToSearchName(CommonResources.Text.LabelDate);
				}
				return ToSearchName(FieldDisplayName);
			}
		}
	}
}

}
