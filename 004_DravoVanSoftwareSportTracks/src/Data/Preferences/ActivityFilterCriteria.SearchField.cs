/*
 * Turns tokenized search text into a list of activity filter parts. Each TokenList pairs a
 * SearchField with its tokens, and the Parser walks those lists once, the first time FilterParts
 * is read. For each token it decides whether the token opens or closes a parenthesized list, is an
 * operator, or is a value. Values go by the field's data type to helpers that parse an optional
 * range or operator, append filters to the parser's shared parts list and, for single values, move
 * a token index passed by reference. A field of type Any or data type Mixed has its DataType
 * overwritten from the first value token it meets.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;

namespace DravoVanSoftware.SportTracks.Data.Preferences
{
    public partial class ActivityFilterCriteria : System.ComponentModel.INotifyPropertyChanged
    {
        public partial class SearchField
        {
            /// <summary>
            /// Builds the prefix form of a field name: lower-cased, with the characters . * ( ) !
            /// removed, spaces turned into hyphens and a colon appended. For example, "Avg. Speed
            /// (km)" becomes "avg speed km" after removal and then "avg-speed-km:". An empty string
            /// returns empty with no colon, a null argument throws at the Length check, and ToLower
            /// uses the current culture.
            /// </summary>
            private static string ToSearchName(string text)
            {
                if (text.Length == 0)
                    return "";
                // The space replacement runs after the regex, so a space next to a removed
                // character still becomes a hyphen: "a (b)" gives "a b" and then "a-b:".
                return (Regex.Replace(text.ToLower(), "[.*()!]", "")).Replace(" ", "-") + ":";
            }

            /// <summary>
            /// Orders search fields by FieldDisplayName using string.CompareTo, which is
            /// culture-sensitive. A null x or a null display name on x throws
            /// NullReferenceException, while a null display name on y sorts x after y.
            /// </summary>
            public class NameComparer : IComparer<SearchField>
            {
                public int Compare(SearchField x, SearchField y)
                {
                    return x.FieldDisplayName.CompareTo(y.FieldDisplayName);
                }
            }

            /// <summary>
            /// The kind of value a search field compares against; the parser picks its
            /// filter-building branch from this. Mixed, like a field of type Any, makes the parser
            /// replace the data type with one determined from the first value token.
            /// </summary>
            public enum DataTypes
            {
                Mixed,
                Text,
                ElapsedTime,
                DayOfWeek,
                TimeOfDay,
                Distance,
                Number,
                Speed,
                Pace,
                Year,
                Month,
                Date,
            }

            /// <summary>
            /// Members take implicit values in declaration order, so inserting one shifts the
            /// numeric value of every member after it.
            /// </summary>
            public enum Types
            {
                StartDate,
                /// <summary>
                /// Any is the default field for a TokenList and the field the parser falls back to
                /// after each completed part; with it the data type is taken from the token being
                /// parsed.
                /// </summary>
                Any,
                Category,
                Location,
                Name,
                Notes,
                Intensity,
                Weather,
                LapNotes,
                Equipment,
                EquipmentBrand,
                EquipmentModel,
                EquipmentName,
                EquipmentPurchaseLocation,
                EquipmentNotes,
                Time,
                StoppedTime,
                ActiveTime,
                RestTime,
                DayOfWeek,
                TimeOfDay,
                Distance,
                ActiveDistance,
                RestDistance,
                Ascend,
                Descend,
                Calories,
                AvgGrade,
                MaxGrade,
                AvgCadence,
                MaxCadence,
                ActiveAvgCadence,
                RestAvgCadence,
                AvgHeartRate,
                MaxHeartRate,
                ActiveAvgHeartRate,
                RestAvgHeartRate,
                AvgPower,
                MaxPower,
                ActiveAvgPower,
                RestAvgPower,
                AvgSpeed,
                MaxSpeed,
                ActiveAvgSpeed,
                RestAvgSpeed,
                AvgPace,
                MaxPace,
                ActiveAvgPace,
                RestAvgPace,
                Custom,
                Data,
            }
        }

        /// <summary>
        /// SearchField is a public field that the parser may change, since a field of type Any or
        /// data type Mixed gets its DataType overwritten while parsing.
        /// </summary>
        private class TokenList
        {
            public SearchField SearchField;
            /// <summary>
            /// Without an explicit field the tokens are matched as text against any field.
            /// </summary>
            public TokenList() : this(new SearchField(SearchField.Types.Any, SearchField.DataTypes.Text)) { }
            /// <summary>
            /// Created once per instance; the Tokens property hands out this same list, so callers
            /// add tokens to it directly.
            /// </summary>
            private IList<Token> tokens = new List<Token>();
            public TokenList(SearchField searchField)
            {
                SearchField = searchField;
            }
            public IList<Token> Tokens
            {
                get
                {
                    return tokens;
                }
            }
        }

        private partial class Parser
        {
            /// <summary>
            /// One entry per search field and its tokens, processed in order.
            /// </summary>
            IList<TokenList> tokenLists;
            KeywordLookup keywordLookup;
            /// <summary>
            /// Output list shared by every Add helper; it stays null until FilterParts is first
            /// read.
            /// </summary>
            List<IActivityFilterPart> parts;

            /// <summary>
            /// Keeps references to the given lookup and lists; nothing is parsed until FilterParts
            /// is read.
            /// </summary>
            public Parser(KeywordLookup keywordLookup, IList<TokenList> tokenLists)
            {
                this.keywordLookup = keywordLookup;
                this.tokenLists = tokenLists;
            }
            /// <summary>
            /// Later changes to the token lists are not reflected once the parts have been built
            /// and cached.
            /// </summary>
            public IList<IActivityFilterPart> FilterParts
            {
                get
                {
                    if (parts == null)
                        BuildParts();
                    return parts;
                }
            }
            /// <summary>
            /// Scans each token list with index t. A "(" switches into list mode, where value
            /// tokens are collected until ")" or the end of the list and then become one list
            /// filter. Outside list mode each value token, together with any tokens its helper
            /// consumes, becomes one filter. Example: tokens "(" "5" "10" ")" "20" under a Number
            /// field give one NumberFilter for 5 and 10, then "20" is parsed under a fresh Any
            /// field.
            /// </summary>
            private void BuildParts()
            {
                parts = new List<IActivityFilterPart>();
                foreach (TokenList tokenList in tokenLists)
                {
                    // An empty token list ends the whole build, not just this list, so token lists
                    // after it produce no parts.
                    if (tokenList.Tokens.Count == 0)
                        break;

                    // the search field for the next token or parenthesized list of tokens;
                    // after a part has been added it falls back to the 'any' search field
                    SearchField searchField = tokenList.SearchField;
                    OperatorTypes operatorType = OperatorTypes.Unspecified;
                    bool parenFilter = false;
                    List<Token> listTokens = new List<Token>();

                    // The do-while reads Tokens[0] before testing the count. That read is in range
                    // only because empty lists were stopped above.
                    int t = 0;
                    do
                    {
                        Token tok = tokenList.Tokens[t];
                        // A ")" outside a list also lands here; with nothing collected it only
                        // resets the field and operator.
                        if (tok.Text == ")")
                        {
                            // complete the list of constraints 
                            parenFilter = false;
                            // The ")" is consumed before the collected list is turned into a
                            // filter.
                            t++;
                            if (listTokens.Count > 0)
                            {
                                AddListFilterPart(searchField, listTokens);
                                listTokens.Clear();
                            }
                            // After a list the field resets to Any/Text and the operator to
                            // Unspecified, the same reset that follows a single part.
                            searchField = new SearchField(SearchField.Types.Any, SearchField.DataTypes.Text);
                            operatorType = OperatorTypes.Unspecified;
                            // In a do-while, continue jumps to the loop condition, so the advanced
                            // t is rechecked before the next token is read.
                            continue;
                        }
                        else if (tok.Text == "(")
                        {
                            // means the next search field has to match all items in this list!
                            parenFilter = true;
                            // The "(" is consumed here, and the loop condition decides whether any
                            // tokens follow. A second "(" inside a list only sets the flag again.
                            t++;
                        }
                        else
                        {
                            // Skips operator tokens while IsOperator accepts the token at t. t and
                            // operatorType are passed by reference so IsOperator can record the
                            // operator and move the index, and tok is refreshed to the token now
                            // at t. If operators run to the end of the list, nothing is added for
                            // them.
                            while (t < tokenList.Tokens.Count && IsOperator(tokenList.Tokens, ref t, ref operatorType))
                            {
                                if (t < tokenList.Tokens.Count)
                                    tok = tokenList.Tokens[t];
                            }

                            // more tokens to process...
                            if (t < tokenList.Tokens.Count)
                            {
                                // List filters do not use the operator, and inside a list
                                // operatorType is not reset until ")".
                                if (parenFilter)
                                {
                                    listTokens.Add(tok);
                                    t++;
                                }
                                else
                                {
                                    // AddFilterPart moves t past every token it uses, such as
                                    // units or a range, and the part uses whatever field and
                                    // operator were active.
                                    AddFilterPart(searchField, operatorType, tokenList.Tokens, ref t);
                                    // A new Any field object is created rather than reusing one,
                                    // because parsing can overwrite a field's DataType.
                                    searchField = new SearchField(SearchField.Types.Any, SearchField.DataTypes.Text);
                                    operatorType = OperatorTypes.Unspecified;
                                }
                            }
                        }
                    } while (t < tokenList.Tokens.Count);

                    // an unclosed list
                    if (listTokens.Count > 0)
                    {
                        // A list opened with "(" but never closed still becomes a filter when the
                        // token list ends.
                        AddListFilterPart(searchField, listTokens);
                        listTokens.Clear();
                    }
                }
            }

            /// <summary>
            /// Adds at most one filter for all collected list tokens. With an Any field or Mixed
            /// data type, the data type comes from the first token, with the second as lookahead
            /// (null for a one-item list), and is written into the field object itself. The parsed
            /// value and units are discarded because each list helper reparses every token. Data
            /// types with no case below, and Speed and Pace, whose helpers add nothing, produce no
            /// part.
            /// </summary>
            private void AddListFilterPart(SearchField searchField, IList<Token> listTokens)
            {
                // Guards the list helpers; the distance list helper reads listTokens[0] without
                // checking the count.
                if (listTokens.Count == 0)
                    return;

                // figure out the search field type from the first item
                // if we are using the 'any' search field or a mixed one
                if (searchField.Type == SearchField.Types.Any || searchField.DataType == SearchField.DataTypes.Mixed)
                {
                    Object value = null;
                    Object units = null;
                    searchField.DataType = DetermineDataTypeFromToken(listTokens[0], (listTokens.Count > 1 ? listTokens[1] : null), ref value, ref units);
                }

                // A text list becomes one TextFilter over every collected token. The typed
                // branches below instead skip tokens that fail to parse.
                if (searchField.DataType == SearchField.DataTypes.Text)
                {
                    parts.Add(new TextFilter(searchField, listTokens));
                    return;
                }
                switch (searchField.DataType)
                {
                    case SearchField.DataTypes.ElapsedTime:
                        AddElapsedTimeListFilterPart(searchField, listTokens);
                        break;
                    case SearchField.DataTypes.Distance:
                        // a list of lengths, no ranges
                        AddDistanceListFilterPart(searchField, listTokens);
                        break;
                    case SearchField.DataTypes.Number:
                        AddNumberListFilterPart(searchField, listTokens);
                        break;
                    case SearchField.DataTypes.Speed:
                        AddSpeedListFilterPart(searchField, listTokens);
                        break;
                    case SearchField.DataTypes.Pace:
                        AddPaceListFilterPart(searchField, listTokens);
                        break;
                    case SearchField.DataTypes.Year:
                        AddYearListFilterPart(searchField, listTokens);
                        break;
                    case SearchField.DataTypes.Month:
                        AddMonthOfYearListFilterPart(searchField, listTokens);
                        break;
                    case SearchField.DataTypes.Date:
                        AddDateListFilterPart(searchField, listTokens);
                        break;
                    case SearchField.DataTypes.DayOfWeek:
                        AddDayOfWeekListFilterPart(searchField, listTokens);
                        break;
                    case SearchField.DataTypes.TimeOfDay:
                        AddTimeOfDayListFilterPart(searchField, listTokens);
                        break;
                }
            }

            /// <summary>
            /// Builds one filter from the token at tokenNum, moving tokenNum past it and past any
            /// units, range keyword and upper bound the chosen helper consumes. Number and Speed
            /// fields parse the value directly. Every other data type asks
            /// DetermineDataTypeFromToken for a value, an optional second value and a type, and the
            /// type replaces the field's DataType only for an Any field or Mixed data type. If the
            /// value does not fit the final data type, the typed helpers add nothing, so the token
            /// is consumed without producing a part.
            /// </summary>
            private void AddFilterPart(SearchField searchField, OperatorTypes operatorType, IList<Token> tokens, ref int tokenNum)
            {
                Token tok = tokens[tokenNum];
                // The value token is consumed before the type switch, so every lookahead below
                // starts at the next token.
                tokenNum++;

                // numbers and speeds are parsed directly; for everything else the data type
                // is determined from the token (and possibly the next one) first
                Object firstValue = null;
                Object secondValue = null;
                switch (searchField.DataType)
                {
                    case SearchField.DataTypes.Number:
                        double numberValue;
                        // On a failed parse firstValue stays null and AddNumberFilterPart returns
                        // without adding a part.
                        if (double.TryParse(tok.Text, out numberValue))
                            firstValue = numberValue;
                        break;
                    case SearchField.DataTypes.Speed:
                        double speedValue;
                        if (double.TryParse(tok.Text, out speedValue))
                            firstValue = speedValue;
                        Length.Units speedUnits;
                        // The token after a speed value is consumed only if it parses as speed
                        // units; otherwise the speed helper falls back to the field's default
                        // units.
                        if (tokenNum < tokens.Count && TryParseSpeedLengthUnits(tokens[tokenNum].LowerText, out speedUnits))
                        {
                            tokenNum++;
                            secondValue = speedUnits;
                        }
                        break;
                    default:
                        SearchField.DataTypes parsedType = DetermineDataTypeFromToken(tok, tokenNum < tokens.Count ? tokens[tokenNum] : null, ref firstValue, ref secondValue);
                        
                        // A non-null secondValue means the lookahead token was used, so tokenNum
                        // skips it. A null one leaves that token for the range or operator checks.
                        if (secondValue != null)
                            tokenNum++; // we did a two-token test on these tokens
                        // For a field with a fixed data type the parsed type is ignored, but
                        // firstValue and secondValue from detection are still passed to the
                        // helpers.
                        if (searchField.Type == SearchField.Types.Any || searchField.DataType == SearchField.DataTypes.Mixed)
                            searchField.DataType = parsedType;
                        break;
                }

                // A text field matches only the single value token; a lookahead token consumed
                // above is not part of the filter.
                if (searchField.DataType == SearchField.DataTypes.Text)
                {
                    parts.Add(new TextFilter(searchField, tok));
                    return;
                }

                switch (searchField.DataType)
                {
                    case SearchField.DataTypes.ElapsedTime:
                        AddElapsedTimeFilterPart(firstValue, searchField, operatorType, tokens, ref tokenNum);
                        break;
                    case SearchField.DataTypes.Distance:
                        AddPart(CreateDistanceFilterPart(firstValue, secondValue, searchField, operatorType, tokens, ref tokenNum));
                        break;
                    case SearchField.DataTypes.Number:
                        AddNumberFilterPart(firstValue, searchField, operatorType, tokens, ref tokenNum);
                        break;
                    case SearchField.DataTypes.Speed:
                        AddPart(CreateSpeedFilterPart(firstValue, secondValue, searchField, operatorType, tokens, ref tokenNum));
                        break;
                    case SearchField.DataTypes.Pace:
                        // Pace hands over the raw token, which CreatePaceFilterPart reparses as an
                        // elapsed time; the detected value is not used.
                        AddPart(CreatePaceFilterPart(tok, searchField, operatorType, tokens, ref tokenNum));
                        break;
                    case SearchField.DataTypes.Year:
                        AddYearFilterPart(firstValue, searchField, operatorType, tokens, ref tokenNum);
                        break;
                    case SearchField.DataTypes.Month:
                        AddMonthOfYearFilterPart(firstValue, searchField, operatorType, tokens, ref tokenNum);
                        break;
                    case SearchField.DataTypes.Date:
                        AddDateFilterPart(firstValue, searchField, operatorType, tokens, ref tokenNum);
                        break;
                    case SearchField.DataTypes.DayOfWeek:
                        AddDaysOfWeekFilterPart(firstValue, searchField, operatorType, tokens, ref tokenNum);
                        break;
                    case SearchField.DataTypes.TimeOfDay:
                        AddTimeOfDayFilterPart(firstValue, searchField, operatorType, tokens, ref tokenNum);
                        break;
                }
            }

            /// <summary>
            /// The Create helpers return null when the value is unusable, and such results are
            /// dropped so that parts never holds null.
            /// </summary>
            private void AddPart(IActivityFilterPart part)
            {
                if (part != null)
                    parts.Add(part);
            }

            /// <summary>
            /// Adds one ElapsedTimeFilter holding every list token that parses as an elapsed time.
            /// Tokens that fail are skipped, and if none parse no part is added.
            /// </summary>
            private void AddElapsedTimeListFilterPart(SearchField searchField, IList<Token> listTokens)
            {
                // a list of times doesn't / can't have ranges
                IList<TimeSpan> times = new List<TimeSpan>();
                TimeSpan time;
                foreach (Token tok in listTokens)
                    if (TryParseElapsedTime(tok.Text, false, out time))
                        times.Add(time);
                if (times.Count > 0)
                    parts.Add(new ElapsedTimeFilter(searchField, times));
            }

            /// <summary>
            /// Adds a range filter when the value is followed by a range keyword and a parsable
            /// time. Otherwise it adds a single-value filter with the given operator, defaulting to
            /// About. A value that is not a TimeSpan adds nothing and leaves tokenNum unchanged.
            /// </summary>
            private void AddElapsedTimeFilterPart(object value, SearchField searchField, OperatorTypes operatorType, IList<Token> tokens, ref int tokenNum)
            {
                if (!(value is TimeSpan))
                    return;
                TimeSpan from = (TimeSpan)value;

                if (tokenNum < tokens.Count && keywordLookup.IsRangeOperator(tokens[tokenNum].LowerText))
                {
                    tokenNum++;
                    if (tokenNum < tokens.Count)
                    {
                        // If ParseTimeSpan throws, the exception is swallowed and the single-value
                        // filter below is added. The range keyword stays consumed, and the
                        // unparsed token is left for the next part, because tokenNum moves past
                        // the upper bound only after the range filter is added.
                        try
                        {
                            TimeSpan to = Time.ParseTimeSpan(tokens[tokenNum].Text, false);
                            parts.Add(new ElapsedTimeFilter(searchField, from, to));
                            tokenNum++;
                            return;
                        }
                        catch { };
                    }
                }
                // the operator
                if (operatorType == OperatorTypes.Unspecified)
                    operatorType = OperatorTypes.About;

                parts.Add(new ElapsedTimeFilter(searchField, operatorType, from));
            }

            /// <summary>
            /// Turns a parenthesized list into one DistanceFilter of lengths. First pass: each
            /// number becomes a LengthToken, taking the next token as its units when it parses as a
            /// unit name, and tokens that are neither are skipped. Second pass: the first explicit
            /// unit becomes the units of every number without one, falling back to the field's
            /// default units. Example: 5 10 km 20 reads as 5, 10 km and 20, and all three get the
            /// units parsed from km.
            /// </summary>
            private void AddDistanceListFilterPart(SearchField searchField, IList<Token> listTokens)
            {
                IList<LengthToken> lengthTokens = new List<LengthToken>();
                // listTokens is never empty here, because AddListFilterPart returns early on an
                // empty list.
                int t = 0;
                do
                {
                    double value;
                    bool parsed = double.TryParse(listTokens[t].Text, out value);
                    t++;
                    if (parsed)
                    {
                        LengthToken lengthToken = new LengthToken(value);
                        lengthTokens.Add(lengthToken);

                        // there could be a string of value+units
                        Length.Units units;
                        // A units token is consumed only directly after a number; a unit name
                        // standing alone fails the number parse and is skipped.
                        if (t < listTokens.Count && TryParseUnitsName(listTokens[t].Text, out units))
                        {
                            t++;
                            lengthToken.Units = units;
                        }
                    }
                } while (t < listTokens.Count);

                // figure out the default -- first lengthToken that has a units value
                Length.Units defaultUnits = DefaultUnits(searchField);
                // Only the first explicit unit sets the default. With 5 mi 10 km 20, the 20 takes
                // mi, while 10 keeps km.
                foreach (LengthToken lengthToken in lengthTokens)
                {
                    if (lengthToken.Units.HasValue)
                    {
                        defaultUnits = lengthToken.Units.Value;
                        break;
                    }
                }

                IList<Length> lengths = new List<Length>();
                foreach (LengthToken lengthToken in lengthTokens)
                {
                    if (!lengthToken.Units.HasValue)
                        lengthToken.Units = defaultUnits;
                    lengths.Add(new Length(lengthToken.Value, lengthToken.Units.Value));
                }
                // If no number parsed, no part is added.
                if (lengths.Count > 0)
                {
                    parts.Add(new DistanceFilter(searchField, lengths));
                }
            }

            /// <summary>
            /// Returns a single-value or range DistanceFilter, or null when the value is not a
            /// double. Units from the detection step take precedence; without them the field's
            /// default units are used.
            /// </summary>
            internal DistanceFilter CreateDistanceFilterPart(Object value, Object units, SearchField searchField, OperatorTypes operatorType, IList<Token> tokens, ref int tokenNum)
            {
                if (!(value is double))
                    return null;
                double fromValue = (double)value;

                Length.Units fromUnits = DefaultUnits(searchField);
                bool unitsProvided = false;
                if (units is Length.Units)
                {
                    fromUnits = (Length.Units)units;
                    unitsProvided = true;
                }

                // Range form: value, range keyword, number, optional units. If the upper bound
                // does not parse, the keyword stays consumed and the single-value filter below is
                // returned.
                if (tokenNum < tokens.Count && keywordLookup.IsRangeOperator(tokens[tokenNum].LowerText))
                {
                    tokenNum++;
                    double toValue;
                    if (tokenNum < tokens.Count && double.TryParse(tokens[tokenNum].Text, out toValue))
                    {
                        tokenNum++;
                        Length.Units toUnits = fromUnits;
                        Length.Units parsedUnits;
                        if (tokenNum < tokens.Count && TryParseUnitsName(tokens[tokenNum].LowerText, out parsedUnits))
                        {
                            tokenNum++;
                            toUnits = parsedUnits;
                            // Units written only after the upper bound also apply to the lower
                            // bound, so "5 to 10 km" gives both ends in km, while "5 mi to 10 km"
                            // keeps mi for the lower bound. With no units anywhere, both ends use
                            // the field's default.
                            if (!unitsProvided)
                                fromUnits = toUnits;
                        }
                        return new DistanceFilter(searchField, new Length(fromValue, fromUnits), new Length(toValue, toUnits));
                    }
                }

                // the operator and single value and units
                if (operatorType == OperatorTypes.Unspecified)
                    operatorType = OperatorTypes.About;
                return new DistanceFilter(searchField, operatorType, new Length(fromValue, fromUnits));
            }

            /// <summary>
            /// Collects every list token that parses as a double into one NumberFilter. Other
            /// tokens are skipped, and a list with no numbers adds nothing.
            /// </summary>
            private void AddNumberListFilterPart(SearchField searchField, IList<Token> listTokens)
            {
                // a list of doubles doesn't / can't have ranges
                IList<double> values = new List<double>();
                double value;
                foreach (Token tok in listTokens)
                    if (double.TryParse(tok.Text, out value))
                        values.Add(value);
                if (values.Count > 0)
                    parts.Add(new NumberFilter(searchField, values));
            }

            /// <summary>
            /// Adds a range NumberFilter for "value keyword number", otherwise a single-value
            /// filter defaulting to About. A non-double value adds nothing. A range keyword without
            /// a parsable upper bound is consumed, and the single-value filter is added instead.
            /// </summary>
            private void AddNumberFilterPart(object value, SearchField searchField, OperatorTypes operatorType, IList<Token> tokens, ref int tokenNum)
            {
                if (!(value is double))
                    return;
                double fromValue = (double)value;

                if (tokenNum < tokens.Count && keywordLookup.IsRangeOperator(tokens[tokenNum].LowerText))
                {
                    tokenNum++;
                    double toValue;
                    if (tokenNum < tokens.Count && double.TryParse(tokens[tokenNum].Text, out toValue))
                    {
                        tokenNum++;
                        parts.Add(new NumberFilter(searchField, fromValue, toValue));
                        return;
                    }
                }
                // the operator
                if (operatorType == OperatorTypes.Unspecified)
                    operatorType = OperatorTypes.About;

                parts.Add(new NumberFilter(searchField, operatorType, fromValue));
            }

            /// <summary>
            /// Left empty, so a parenthesized speed list produces no part.
            /// </summary>
            private void AddSpeedListFilterPart(SearchField searchField, IList<Token> listTokens)
            {
                // a list of speeds is not supported
            }

            /// <summary>
            /// Returns a single-value or range SpeedFilter built from lengths, or null if the value
            /// is not a double. It follows the same steps as CreateDistanceFilterPart, but reads
            /// the range's units with TryParseSpeedLengthUnits.
            /// </summary>
            internal SpeedFilter CreateSpeedFilterPart(Object value, Object units, SearchField searchField, OperatorTypes operatorType, IList<Token> tokens, ref int tokenNum)
            {
                if (!(value is double))
                    return null;
                double fromValue = (double)value;

                // units already parsed because we know this is speed, so a non-null value can only be a valid unit
                Length.Units fromUnits = DefaultUnits(searchField);
                bool unitsProvided = false;
                if (units is Length.Units)
                {
                    fromUnits = (Length.Units)units;
                    unitsProvided = true;
                }

                if (tokenNum < tokens.Count && keywordLookup.IsRangeOperator(tokens[tokenNum].LowerText))
                {
                    tokenNum++;
                    double toValue;
                    if (tokenNum < tokens.Count && double.TryParse(tokens[tokenNum].Text, out toValue))
                    {
                        tokenNum++;
                        Length.Units toUnits = fromUnits;
                        Length.Units parsedUnits;
                        if (tokenNum < tokens.Count && TryParseSpeedLengthUnits(tokens[tokenNum].LowerText, out parsedUnits))
                        {
                            tokenNum++;
                            toUnits = parsedUnits;
                            // Units given only after the upper bound are copied to the lower
                            // bound, so both ends share units unless the first value had its own.
                            if (!unitsProvided)
                                fromUnits = toUnits;
                        }
                        return new SpeedFilter(searchField, new Length(fromValue, fromUnits), new Length(toValue, toUnits));
                    }
                }

                // the operator and single value and units
                if (operatorType == OperatorTypes.Unspecified)
                    operatorType = OperatorTypes.About;
                return new SpeedFilter(searchField, operatorType, new Length(fromValue, fromUnits));
            }

            /// <summary>
            /// Left empty, so a parenthesized pace list produces no part.
            /// </summary>
            private void AddPaceListFilterPart(SearchField searchField, IList<Token> listTokens)
            {
                // a list of paces is not supported
            }
            /// <summary>
            /// Parses the token as an elapsed time, then an optional pace distance, then an
            /// optional range keyword with a second pace and distance. It returns null before
            /// consuming anything further if the first token is not an elapsed time. Without a
            /// range, the single pace filter defaults to About.
            /// </summary>
            internal PaceFilter CreatePaceFilterPart(Token token, SearchField searchField, OperatorTypes operatorType, IList<Token> tokens, ref int tokenNum)
            {
                // pace
                TimeSpan fromPace;
                if (!TryParseElapsedTime(token.Text, false, out fromPace))
                    return null;

                // default pace distance
                Length fromDistance = DefaultPaceDistance(searchField);
                bool distanceProvided = false;

                // optional pace distance
                Length pod;
                // The distance a pace is measured over starts as the field's default and is
                // replaced when the next token parses as a pace distance.
                if (tokenNum < tokens.Count && TryParsePaceDistance(tokens[tokenNum].LowerText, out pod))
                {
                    tokenNum++;
                    fromDistance = pod;
                    distanceProvided = true;
                }

                // If the keyword is found but the second pace does not parse, the keyword stays
                // consumed and a single-value filter is returned.
                if (tokenNum < tokens.Count && keywordLookup.IsRangeOperator(tokens[tokenNum].LowerText))
                {
                    tokenNum++;
                    TimeSpan toPace;
                    if (tokenNum < tokens.Count && TryParseElapsedTime(tokens[tokenNum].Text, false, out toPace))
                    {
                        tokenNum++;
                        Length toDistance = fromDistance;
                        if (tokenNum < tokens.Count && TryParsePaceDistance(tokens[tokenNum].LowerText, out pod))
                        {
                            tokenNum++;
                            toDistance = pod;
                            // A distance written only after the second pace applies to both ends,
                            // the same rule as for distance and speed ranges.
                            if (!distanceProvided)
                                fromDistance = toDistance;
                        }
                        return new PaceFilter(searchField, fromPace, fromDistance, toPace, toDistance);
                    }
                }

                // the operator
                if (operatorType == OperatorTypes.Unspecified)
                    operatorType = OperatorTypes.About;
                return new PaceFilter(searchField, operatorType, fromPace, fromDistance);
            }

            /// <summary>
            /// Collects each list token that parses as an int into one YearFilter; other tokens are
            /// skipped and an empty result adds nothing.
            /// </summary>
            private void AddYearListFilterPart(SearchField searchField, IList<Token> listTokens)
            {
                // a list of years doesn't / can't have ranges
                IList<int> values = new List<int>();
                int value;
                foreach (Token tok in listTokens)
                    if (int.TryParse(tok.Text, out value))
                        values.Add(value);
                if (values.Count > 0)
                    parts.Add(new YearFilter(searchField, values));
            }

            /// <summary>
            /// Adds a year range for "value keyword int", otherwise a single-year filter; a value
            /// that is not an int adds nothing. Unspecified and About both become Exactly, and
            /// other operators are kept.
            /// </summary>
            private void AddYearFilterPart(object value, SearchField searchField, OperatorTypes operatorType, IList<Token> tokens, ref int tokenNum)
            {
                if (!(value is int))
                    return;
                int from = (int)value;

                if (tokenNum < tokens.Count && keywordLookup.IsRangeOperator(tokens[tokenNum].LowerText))
                {
                    tokenNum++;
                    int to;
                    if (tokenNum < tokens.Count && int.TryParse(tokens[tokenNum].Text, out to))
                    {
                        tokenNum++;
                        parts.Add(new YearFilter(searchField, from, to));
                        return;
                    }
                }
                // the operator
                if (operatorType == OperatorTypes.Unspecified || operatorType == OperatorTypes.About)
                    operatorType = OperatorTypes.Exactly;
                parts.Add(new YearFilter(searchField, operatorType, from));
            }

            /// <summary>
            /// Reads each lower-cased token with TryParseMonthName; matches go into one
            /// MonthOfYearFilter, and a list with no matches adds nothing.
            /// </summary>
            private void AddMonthOfYearListFilterPart(SearchField searchField, IList<Token> listTokens)
            {
                IList<int> values = new List<int>();
                int value;
                foreach (Token tok in listTokens)
                {
                    if (TryParseMonthName(tok.LowerText, out value))
                        values.Add(value);
                }
                if (values.Count > 0)
                    parts.Add(new MonthOfYearFilter(searchField, values));
            }

            /// <summary>
            /// The lower bound is the int produced by detection, while a range's upper bound is
            /// parsed as a month name. As with years and dates, Unspecified and About become
            /// Exactly.
            /// </summary>
            private void AddMonthOfYearFilterPart(object value, SearchField searchField, OperatorTypes operatorType, IList<Token> tokens, ref int tokenNum)
            {
                if (!(value is int))
                    return;
                int from = (int)value;

                if (tokenNum < tokens.Count && keywordLookup.IsRangeOperator(tokens[tokenNum].LowerText))
                {
                    tokenNum++;
                    int to;
                    if (tokenNum < tokens.Count && TryParseMonthName(tokens[tokenNum].LowerText, out to))
                    {
                        tokenNum++;
                        parts.Add(new MonthOfYearFilter(searchField, from, to));
                        return;
                    }
                }
                // the operator
                if (operatorType == OperatorTypes.Unspecified || operatorType == OperatorTypes.About)
                    operatorType = OperatorTypes.Exactly;

                parts.Add(new MonthOfYearFilter(searchField, operatorType, from));
            }

            /// <summary>
            /// Collects each token that TryParseDate accepts into one DateFilter; unparsable tokens
            /// are skipped.
            /// </summary>
            private void AddDateListFilterPart(SearchField searchField, IList<Token> listTokens)
            {
                // a list of dates doesn't / can't have ranges
                IList<DateTime> times = new List<DateTime>();
                DateTime time;
                foreach (Token tok in listTokens)
                    if (TryParseDate(tok.Text, out time))
                        times.Add(time);
                if (times.Count > 0)
                    parts.Add(new DateFilter(searchField, times));
            }

            /// <summary>
            /// Adds a date range for "value keyword date" or a single-date filter; a value that is
            /// not a DateTime adds nothing. Unspecified and About become Exactly.
            /// </summary>
            private void AddDateFilterPart(object value, SearchField searchField, OperatorTypes operatorType, IList<Token> tokens, ref int tokenNum)
            {
                if (!(value is DateTime))
                    return;
                DateTime from = (DateTime)value;

                if (tokenNum < tokens.Count && keywordLookup.IsRangeOperator(tokens[tokenNum].LowerText))
                {
                    tokenNum++;
                    DateTime to;
                    if (tokenNum < tokens.Count && TryParseDate(tokens[tokenNum].Text, out to))
                    {
                        tokenNum++;
                        parts.Add(new DateFilter(searchField, from, to));
                        return;
                    }
                }
                // the operator
                if (operatorType == OperatorTypes.Unspecified || operatorType == OperatorTypes.About)
                    operatorType = OperatorTypes.Exactly;
                parts.Add(new DateFilter(searchField, operatorType, from));
            }


            /// <summary>
            /// TryParseDayOfWeekName gives a list, so one name can stand for several days. Days are
            /// merged in first-seen order with duplicates removed, so a repeated day or overlapping
            /// names add each day once, and a list with no recognised names adds nothing.
            /// </summary>
            private void AddDayOfWeekListFilterPart(SearchField searchField, IList<Token> listTokens)
            {
                IList<DayOfWeek> values = new List<DayOfWeek>();
                IList<DayOfWeek> days;
                foreach (Token tok in listTokens)
                {
                    if (TryParseDayOfWeekName(tok.LowerText, out days))
                    {
                        foreach (DayOfWeek d in days)
                            if (!values.Contains(d))
                                values.Add(d);
                    }
                }
                if (values.Count > 0)
                    parts.Add(new DayOfWeekFilter(searchField, values));
            }
        }

    }
}
