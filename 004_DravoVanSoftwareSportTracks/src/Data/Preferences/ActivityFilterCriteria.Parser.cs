/*
 * Turns lower-cased search tokens into typed values and filter parts, backed by culture-dependent
 * keyword tables that are built lazily on first use and then cached. DetermineDataTypeFromToken
 * classifies one token, with an optional following token for units, and tries kinds in a fixed
 * order: elapsed time with a separator, number (distance or year), date, month name, day name and
 * time-of-day name, with text as the fallback. The Add...FilterPart methods take that value and
 * advance a shared ref token index. If a range operator and a valid second endpoint follow, they
 * build a range filter; otherwise they build a single-value filter. Every filter is appended to
 * the parser's shared parts list. Default units and pace distance come from the running
 * application's selected category filter, then its system preferences, then fixed kilometre or
 * metre values.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks;
using TimeOfDay = DravoVanSoftware.Common.Data.Measurement.Time.TimeOfDay;

#endregion

namespace DravoVanSoftware.SportTracks.Data.Preferences
{
   /// <summary>
   /// Provides an object model for searching and filtering activities.
   /// </summary>
   public partial class ActivityFilterCriteria: INotifyPropertyChanged
   {
      #region Inner classes

      private partial class Parser
      {
         /// <summary>
         /// Pairs a parsed number with optional units so a unit keyword found later can be attached
         /// to it.
         /// </summary>
         private class LengthToken
         {
            /// <summary>
            /// Null means no unit keyword has been attached to the number.
            /// </summary>
            public Length.Units? Units;
            public double Value;

            /// <summary>
            /// Starts with no units; only the numeric value is known when the token is created.
            /// </summary>
            public LengthToken(double value)
            {
               this.Units = null;
               this.Value = value;
            }
         }

         // Assumes input text is lower-case
         private void AddDaysOfWeekFilterPart(object value, SearchField searchField, OperatorTypes operatorType, IList<Token> tokens, ref int tokenNum)
         {
            // The value arrives boxed from DetermineDataTypeFromToken; anything other than a day
            // list adds no part and leaves tokenNum untouched.
            if (!(value is IList<DayOfWeek>))
               return;
            IList<DayOfWeek> dows = (IList<DayOfWeek>)value;
            if (dows.Count == 0)
               return;
            // A multi-day list comes from the weekday (five days) or weekend (two days) keyword;
            // it becomes a set filter at once, ignoring the operator and any following range.
            if (dows.Count > 1)
            {
               parts.Add(new DayOfWeekFilter(searchField, dows));
               return;
            }

            DayOfWeek dow1 = dows[0];

            // tokenNum points just past the value token; a following "-", "..." or localized range
            // word is consumed before the second endpoint is checked.
            if (tokenNum < tokens.Count && keywordLookup.IsRangeOperator(tokens[tokenNum].LowerText))
            {
               ++tokenNum;

               IList<DayOfWeek> dows2;
               // The second endpoint must name exactly one day, so "monday - weekend" gives no
               // range; the range operator stays consumed and the code falls through to a
               // single-day filter on the first day.
               if (tokenNum < tokens.Count && TryParseDayOfWeekName(tokens[tokenNum].LowerText, out dows2) && dows2.Count == 1)
               {
                  ++tokenNum;

                  parts.Add(new DayOfWeekFilter(searchField, dow1, dows2[0]));
                  return;
               }
            }

            // A bare day or "~day" is treated as that exact day, while "<" and ">" keep their
            // meaning, e.g. "> tuesday".
            if (operatorType == OperatorTypes.Unspecified || operatorType == OperatorTypes.About)
               operatorType = OperatorTypes.Exactly;

            parts.Add(new DayOfWeekFilter(searchField, operatorType, dow1));
         }

         // Assumes input text is lower-case
         private void AddTimeOfDayListFilterPart(SearchField searchField, IList<Token> listTokens)
         {
            // Tokens that name no time of day are skipped without error; if none match, no part is
            // added.
            IList<TimeOfDay> timesOfDay = new List<TimeOfDay>();

            TimeOfDay tod;
            foreach (Token t in listTokens)
            {
               if (TryParseTimeOfDayName(t.Text, out tod))
                  timesOfDay.Add(tod);
            }

            if (timesOfDay.Count > 0)
               parts.Add(new TimeOfDayFilter(searchField, timesOfDay));
         }

         // Assumes input text is lower-case
         private void AddTimeOfDayFilterPart(object value, SearchField searchField, OperatorTypes operatorType, IList<Token> tokens, ref int tokenNum)
         {
            // Only a TimeOfDay value is accepted; any other type leaves parts and tokenNum
            // unchanged.
            if (!(value is TimeOfDay))
               return;
            TimeOfDay tod1 = (TimeOfDay)value;

            // Same range handling as for days: the operator is consumed first, then a second
            // time-of-day name completes the range.
            if (tokenNum < tokens.Count && keywordLookup.IsRangeOperator(tokens[tokenNum].LowerText))
            {
               ++tokenNum;

               TimeOfDay tod2;
               // If the token after the range operator is not a time-of-day name, the operator
               // stays consumed and a single-value filter is built from tod1.
               if (tokenNum < tokens.Count && TryParseTimeOfDayName(tokens[tokenNum].Text, out tod2))
               {
                  ++tokenNum;

                  parts.Add(new TimeOfDayFilter(searchField, tod1, tod2));
                  return;
               }
            }

            // About has no meaning for a named time of day, so it and an absent operator become
            // Exactly.
            if (operatorType == OperatorTypes.Unspecified || operatorType == OperatorTypes.About)
               operatorType = OperatorTypes.Exactly;

            parts.Add(new TimeOfDayFilter(searchField, operatorType, tod1));
         }

         // Assumes input text is lower-case
         private bool TryParseElapsedTime(string text, bool requireSeparator, out TimeSpan time)
         {
            // On failure the out value is zero, not a partial result.
            time = TimeSpan.Zero;

            // Reads text[0], so text must be non-empty; DetermineDataTypeFromToken rejects empty
            // tokens first. A leading letter rules out any elapsed time.
            if (char.IsLetter(text[0]))
               return false;

            // The culture's time separator is used, e.g. ":". With requireSeparator true, "42" is
            // rejected so plain numbers can be parsed as numbers later, while "1:30" goes on to
            // ParseTimeSpan.
            string timeSeparator = DateTimeFormatInfo.CurrentInfo.TimeSeparator;
            if (!requireSeparator || text.Contains(timeSeparator))
            {
               try
               {
                  // Any exception from ParseTimeSpan is caught and reported as false.
                  TimeSpan span = Time.ParseTimeSpan(text, false);
                  time = span;
                  return true;
               }
               catch { }
            }

            return false;
         }

         // Assumes input text is lower-case
         private bool TryParseMonthName(string lowerText, out int month)
         {
            // GetMonthOfYear returns 1–12 on a match and 0 otherwise, so 0 signals failure.
            month = keywordLookup.GetMonthOfYear(lowerText);
            return (month != 0);
         }

         // Assumes input text is lower-case
         private bool TryParseDayOfWeekName(string lowerText, out IList<DayOfWeek> dows)
         {
            // Returns an empty list for unknown text, one day for a day name, five for weekday and
            // two for weekend.
            dows = keywordLookup.GetDaysOfWeek(lowerText);
            return (dows.Count > 0);
         }

         // Assumes input text is lower-case
         private bool TryParseTimeOfDayName(string lowerText, out TimeOfDay tod)
         {
            // Unspecified is the lookup's no-match value.
            tod = keywordLookup.GetTimeOfDay(lowerText);
            return (tod != TimeOfDay.Unspecified);
         }

         /// <summary>
         /// DateTime.Parse follows the current culture; any parse exception is caught, and date
         /// stays MinValue on failure.
         /// </summary>
         private bool TryParseDate(string text, out DateTime date)
         {
            date = DateTime.MinValue;

            try
            {
               date = DateTime.Parse(text);
               return true;
            }
            catch
            {
            }

            return false;
         }

         /// <summary>
         /// On failure units is Meter, but callers should read it only when true is returned.
         /// </summary>
         internal bool TryParseUnitsName(string lowerText, out Length.Units units)
         {
            units = Length.Units.Meter;

            Length.Units? keywordUnits = keywordLookup.GetLengthUnits(lowerText);
            if (keywordUnits != null)
            {
               units = (Length.Units)keywordUnits;
               return true;
            }

            return false;
         }

         /// <summary>
         /// Looks in the speed-context unit table, separate from plain length units; Kilometer is
         /// returned on failure.
         /// </summary>
         internal bool TryParseSpeedLengthUnits(string lowerText, out Length.Units units)
         {
            units = Length.Units.Kilometer;

            Length.Units? keywordUnits = keywordLookup.GetSpeedLengthUnits(lowerText);
            if (keywordUnits != null)
            {
               units = (Length.Units)keywordUnits;
               return true;
            }

            return false;
         }

         /// <summary>
         /// A null Length from the lookup means the text names no pace distance.
         /// </summary>
         private bool TryParsePaceDistance(string lowerText, out Length distance)
         {
            distance = keywordLookup.GetPaceDistance(lowerText);
            return (distance != null);
         }

         /// <summary>
         /// Ascend and Descend use elevation units; every other field uses distance units. The
         /// selected category filter takes precedence, then system preferences, then Kilometer or
         /// Meter when there is no application instance.
         /// </summary>
         internal static Length.Units DefaultUnits(SearchField searchField)
         {
            bool isElevation = searchField.Type == SearchField.Types.Ascend || searchField.Type == SearchField.Types.Descend;

            DravoVanSoftware.Common.Visuals.Fitness.IApplication app = Application.Instance;
            if (app != null)
            {
               if (app.DisplayOptions.SelectedCategoryFilter != null)
               {
                  IActivityCategory selectedCat = app.DisplayOptions.SelectedCategoryFilter;
                  if (!isElevation)
                     return selectedCat.DistanceUnits;
                  else
                     return selectedCat.ElevationUnits;
               }

               if (!isElevation)
                  return app.SystemPreferences.DistanceUnits;
               else
                  return app.SystemPreferences.ElevationUnits;
            }

            if (!isElevation)
               return Length.Units.Kilometer;
            else
               return Length.Units.Meter;
         }

         /// <summary>
         /// Falls back from the selected category's pace distance to one unit of the system
         /// distance units, and finally to one kilometre when no application instance exists.
         /// </summary>
         private static Length DefaultPaceDistance(SearchField searchField)
         {
            DravoVanSoftware.Common.Visuals.Fitness.IApplication app = Application.Instance;
            if (app != null)
            {
               if (app.DisplayOptions.SelectedCategoryFilter != null)
                  return app.DisplayOptions.SelectedCategoryFilter.PaceDistance;

               return new Length(1, app.SystemPreferences.DistanceUnits);
            }

            return new Length(1, Length.Units.Kilometer);
         }

         // Assumes input is lower-case
         private SearchField.DataTypes DetermineDataTypeFromToken(Token t1, Token t2, ref object value, ref object units)
         {
            // Empty tokens are text; this also protects the text[0] reads below and in
            // TryParseElapsedTime.
            if (t1.Text.Length == 0)
               return SearchField.DataTypes.Text;

            // A token starting with a non-letter is tried as elapsed time, then number, then date.
            // Because a separator is required, "2010" is not taken as a time span.
            if (!Char.IsLetter(t1.Text[0]))
            {
               TimeSpan time;
               if (TryParseElapsedTime(t1.Text, true, out time))
               {
                  value = time;
                  return SearchField.DataTypes.ElapsedTime;
               }

               // The culture's group separator is removed before parsing, so "1,500" becomes
               // "1500" under a comma-grouping culture.
               string groupSeperator = NumberFormatInfo.CurrentInfo.NumberGroupSeparator;
               string text = t1.Text.Replace(groupSeperator, "");
               double dValue;
               Length.Units distanceUnits;
               if (double.TryParse(text, out dValue))
               {
                  // t2 is null when t1 is the last token. Only a number followed by a unit keyword
                  // sets units; the unit token's index is not advanced here.
                  if (t2 != null && TryParseUnitsName(t2.LowerText, out distanceUnits))
                  {
                     units = distanceUnits;
                     value = dValue;

                     return SearchField.DataTypes.Distance;
                  }

                  // A whole number from 1970 up to today's year plus ten is a year; 1500 and
                  // 2010.5 are not years, because the cast truncates 2010.5 to 2010, which no
                  // longer equals the value.
                  int year = (int)dValue;
                  if (year == dValue && year >= 1970)
                  {
                     if (year < (DateTime.Today.Year + 10))
                     {
                        value = year;
                        return SearchField.DataTypes.Year;
                     }
                  }

                  // A number without units is returned as Distance and units is left as the caller
                  // passed it.
                  value = dValue;
                  return SearchField.DataTypes.Distance;
               }

               // Reached only when the token is neither an elapsed time nor a number, e.g. a
               // culture-formatted date such as "5/3/2010".
               DateTime date;
               if (TryParseDate(t1.Text, out date))
               {
                  value = date;
                  return SearchField.DataTypes.Date;
               }
            }

            // Letter-led tokens, and digit-led tokens that matched none of the above, are checked
            // as month, day of week, then time of day; the first match wins.
            int month;
            if (TryParseMonthName(t1.LowerText, out month))
            {
               value = month;
               return SearchField.DataTypes.Month;
            }

            IList<DayOfWeek> dows;
            if (TryParseDayOfWeekName(t1.LowerText, out dows))
            {
               value = dows;
               return SearchField.DataTypes.DayOfWeek;
            }

            TimeOfDay tod;
            if (TryParseTimeOfDayName(t1.LowerText, out tod))
            {
               value = tod;
               return SearchField.DataTypes.TimeOfDay;
            }

            // Anything unrecognised is searched as plain text.
            return SearchField.DataTypes.Text;
         }

         // Assumes input text is lower-case
         private bool IsOperator(IList<Token> tokens, ref int tokenNum, ref OperatorTypes operatorType)
         {
            // tokens[tokenNum] is read without a bounds check, so callers must ensure tokenNum <
            // tokens.Count.
            OperatorTypes tempType = keywordLookup.GetOperator(tokens[tokenNum].LowerText);

            if (tempType != OperatorTypes.Unspecified)
            {
               // On a match the operator is stored and its token consumed; otherwise operatorType
               // and tokenNum are left as they were.
               operatorType = tempType;
               ++tokenNum;
               return true;
            }

            return false;
         }
      }

      #endregion

      public partial class KeywordLookup
      {
         /// <summary>
         /// Keyed by each field's FieldSearchName, which is how a typed field name is resolved to
         /// its field type and the data type its values are parsed as.
         /// </summary>
         private IDictionary<string, SearchField> searchFields = null;
         public IDictionary<string, SearchField> SearchFields
         {
            get
            {
               // Built once on first access; later reads return the same dictionary.
               if (searchFields == null)
               {
                  searchFields = new Dictionary<string, SearchField>();

                  // Registration order matters: when two fields share a search name, the first one
                  // registered wins.
                  AddSearchField(searchFields, new SearchField(SearchField.Types.StartDate, SearchField.DataTypes.Mixed));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.Category, SearchField.DataTypes.Text));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.Location, SearchField.DataTypes.Text));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.Name, SearchField.DataTypes.Text));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.Notes, SearchField.DataTypes.Text));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.TimeOfDay, SearchField.DataTypes.TimeOfDay));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.Intensity, SearchField.DataTypes.Text));

                  #region Weather and marker related fields

                  AddSearchField(searchFields, new SearchField(SearchField.Types.Weather, SearchField.DataTypes.Text));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.LapNotes, SearchField.DataTypes.Text));

                  #endregion

                  #region Equipment (gear) related fields

                  AddSearchField(searchFields, new SearchField(SearchField.Types.Equipment, SearchField.DataTypes.Text));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.EquipmentBrand, SearchField.DataTypes.Text));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.EquipmentModel, SearchField.DataTypes.Text));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.EquipmentName, SearchField.DataTypes.Text));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.EquipmentPurchaseLocation, SearchField.DataTypes.Text));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.EquipmentNotes, SearchField.DataTypes.Text));
                  #endregion 

                  AddSearchField(searchFields, new SearchField(SearchField.Types.Time, SearchField.DataTypes.ElapsedTime));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.StoppedTime, SearchField.DataTypes.ElapsedTime));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.ActiveTime, SearchField.DataTypes.ElapsedTime));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.RestTime, SearchField.DataTypes.ElapsedTime));

                  AddSearchField(searchFields, new SearchField(SearchField.Types.DayOfWeek, SearchField.DataTypes.DayOfWeek));

                  AddSearchField(searchFields, new SearchField(SearchField.Types.Distance, SearchField.DataTypes.Distance));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.Ascend, SearchField.DataTypes.Distance));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.Descend, SearchField.DataTypes.Distance));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.ActiveDistance, SearchField.DataTypes.Distance));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.RestDistance, SearchField.DataTypes.Distance));

                  AddSearchField(searchFields, new SearchField(SearchField.Types.Calories, SearchField.DataTypes.Number));

                  AddSearchField(searchFields, new SearchField(SearchField.Types.AvgGrade, SearchField.DataTypes.Number));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.MaxGrade, SearchField.DataTypes.Number));

                  AddSearchField(searchFields, new SearchField(SearchField.Types.AvgCadence, SearchField.DataTypes.Number));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.MaxCadence, SearchField.DataTypes.Number));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.ActiveAvgCadence, SearchField.DataTypes.Number));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.RestAvgCadence, SearchField.DataTypes.Number));

                  AddSearchField(searchFields, new SearchField(SearchField.Types.AvgHeartRate, SearchField.DataTypes.Number));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.MaxHeartRate, SearchField.DataTypes.Number));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.ActiveAvgHeartRate, SearchField.DataTypes.Number));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.RestAvgHeartRate, SearchField.DataTypes.Number));

                  AddSearchField(searchFields, new SearchField(SearchField.Types.AvgPower, SearchField.DataTypes.Number));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.MaxPower, SearchField.DataTypes.Number));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.ActiveAvgPower, SearchField.DataTypes.Number));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.RestAvgPower, SearchField.DataTypes.Number));

                  AddSearchField(searchFields, new SearchField(SearchField.Types.AvgSpeed, SearchField.DataTypes.Speed));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.MaxSpeed, SearchField.DataTypes.Speed));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.ActiveAvgSpeed, SearchField.DataTypes.Speed));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.RestAvgSpeed, SearchField.DataTypes.Speed));

                  AddSearchField(searchFields, new SearchField(SearchField.Types.AvgPace, SearchField.DataTypes.Pace));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.MaxPace, SearchField.DataTypes.Pace));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.ActiveAvgPace, SearchField.DataTypes.Pace));
                  AddSearchField(searchFields, new SearchField(SearchField.Types.RestAvgPace, SearchField.DataTypes.Pace));
               }

               return searchFields;
            }
         }

         /// <summary>
         /// A duplicate FieldSearchName is dropped silently instead of throwing, keeping the
         /// earlier field.
         /// </summary>
         private void AddSearchField(IDictionary<string, SearchField> searchFields, SearchField field)
         {
            if (!searchFields.ContainsKey(field.FieldSearchName))
               searchFields.Add(field.FieldSearchName, field);
         }

         /// <summary>
         /// Only these four symbols are operators; GetOperator returns Unspecified for anything
         /// else.
         /// </summary>
         private IDictionary<string, OperatorTypes> operators = null;
         private IDictionary<string, OperatorTypes> Operators
         {
            get
            {
               if (operators == null)
               {
                  operators = new Dictionary<string, OperatorTypes>();
                  operators.Add("=", OperatorTypes.Exactly);
                  operators.Add("<", OperatorTypes.Less);
                  operators.Add(">", OperatorTypes.More);
                  operators.Add("~", OperatorTypes.About);
               }
               return operators;
            }
         }

         #region RangeOperators

         /// <summary>
         /// Range separators are "-", "..." and a localized word taken from a range format
         /// resource.
         /// </summary>
         private IList<string> rangeOperators = null;
         private IList<string> RangeOperators
         {
            get
            {
               if (rangeOperators == null)
               {
                  rangeOperators = new List<string>();
                  rangeOperators.Add("-");
                  rangeOperators.Add("...");
                  // Formatting with two empty arguments, then trimming and lower-casing, leaves
                  // only the connecting word; a format such as "{0} to {1}" yields "to".
                  string range = String.Format(DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_Range, "", "").Trim().ToLower();
                  rangeOperators.Add(range);
               }
               return rangeOperators;
            }
         }

         #endregion

         #region MonthsOfYear

         /// <summary>
         /// DateTimeFormatInfo month-name arrays hold 13 entries, the 13th empty for 12-month
         /// calendars, so only the first 12 are read.
         /// </summary>
         private const int MonthsInYear = 12;

         private IDictionary<string, int> monthsOfYear = null;
         private IDictionary<string, int> MonthsOfYear
         {
            get
            {
               if (monthsOfYear == null)
               {
                  monthsOfYear = new Dictionary<string, int>();

                  // Full and abbreviated names both map to the month number 1–12. The ContainsKey
                  // checks avoid duplicate-key errors where an abbreviation equals the full name,
                  // as "may" does in English.
                  for (int i = 0; i < MonthsInYear; i++)
                  {
                     string lowerMonthName = DateTimeFormatInfo.CurrentInfo.MonthNames[i].ToLower();
                     if (!monthsOfYear.ContainsKey(lowerMonthName))
                        monthsOfYear.Add(lowerMonthName, (i + 1));

                     string lowerAbbrMonthName = DateTimeFormatInfo.CurrentInfo.AbbreviatedMonthNames[i].ToLower();
                     if (!monthsOfYear.ContainsKey(lowerAbbrMonthName))
                        monthsOfYear.Add(lowerAbbrMonthName, (i + 1));
                  }
               }
               return monthsOfYear;
            }
         }

         #endregion

         #region DaysOfWeek

         /// <summary>
         /// Lower-cased localized label that selects Monday–Friday in GetDaysOfWeek; cached after
         /// first read.
         /// </summary>
         private string weekday = null;
         private string Weekday
         {
            get
            {
               if (weekday == null)
                  weekday = (CommonResources.Text.LabelWeekday.ToLower());
               return weekday;
            }
         }

         /// <summary>
         /// Lower-cased localized label that selects Saturday and Sunday in GetDaysOfWeek.
         /// </summary>
         private string weekend = null;
         private string Weekend
         {
            get
            {
               if (weekend == null)
                  weekend = (CommonResources.Text.LabelWeekend.ToLower());
               return weekend;
            }
         }

         /// <summary>
         /// Maps lower-cased full and abbreviated localized day names to DayOfWeek values.
         /// </summary>
         private IDictionary<string, DayOfWeek> daysOfWeek = null;
         private IDictionary<string, DayOfWeek> DaysOfWeek
         {
            get
            {
               if (daysOfWeek == null)
               {
                  daysOfWeek = new Dictionary<string, DayOfWeek>();

                  foreach (DayOfWeek e in Enum.GetValues(typeof(DayOfWeek)))
                  {
                     // DayNames is indexed by the DayOfWeek value, Sunday being 0, so the cast
                     // lines up names with enum members.
                     string lowerDayName = DateTimeFormatInfo.CurrentInfo.DayNames[(int)e].ToLower();
                     if (!daysOfWeek.ContainsKey(lowerDayName))
                        daysOfWeek.Add(lowerDayName, e);

                     string lowerAbbrDayName = DateTimeFormatInfo.CurrentInfo.AbbreviatedDayNames[(int)e].ToLower();
                     if (!daysOfWeek.ContainsKey(lowerAbbrDayName))
                        daysOfWeek.Add(lowerAbbrDayName, e);
                  }
               }
               return daysOfWeek;
            }
         }

         #endregion

         #region TimesOfDay

         /// <summary>
         /// Keys are the lower-cased display strings of each named time of day, so parsing matches
         /// what the UI shows.
         /// </summary>
         private IDictionary<string, TimeOfDay> timesOfDay = null;
         private IDictionary<string, TimeOfDay> TimesOfDay
         {
            get
            {
               if (timesOfDay == null)
               {
                  timesOfDay = new Dictionary<string, TimeOfDay>();
                  timesOfDay.Add(Time.ToString(TimeOfDay.Morning).ToLower(), TimeOfDay.Morning);
                  timesOfDay.Add(Time.ToString(TimeOfDay.Afternoon).ToLower(), TimeOfDay.Afternoon);
                  timesOfDay.Add(Time.ToString(TimeOfDay.Evening).ToLower(), TimeOfDay.Evening);
                  timesOfDay.Add(Time.ToString(TimeOfDay.Night).ToLower(), TimeOfDay.Night);
                  timesOfDay.Add(Time.ToString(TimeOfDay.WakeTime).ToLower(), TimeOfDay.WakeTime);
               }
               return timesOfDay;
            }
         }

         #endregion

         #region LengthUnits

         /// <summary>
         /// Cached table behind GetLengthUnits, mapping lower-cased unit keywords to units.
         /// </summary>
         private IDictionary<string, Length.Units> lengthUnits = null;

         /// <summary>
         /// Cached table behind GetSpeedLengthUnits, kept separate because speed contexts accept
         /// their own unit keywords.
         /// </summary>
         private IDictionary<string, Length.Units> speedLengthUnits = null;

         #endregion

         #region PaceDistances

         /// <summary>
         /// Cached table behind GetPaceDistance; its Length values are returned directly to
         /// callers.
         /// </summary>
         private IDictionary<string, Length> paceDistances = null;

         #endregion
         /// <summary>
         /// Exact, case-sensitive key match; unknown text yields Unspecified.
         /// </summary>
         public OperatorTypes GetOperator(string lowerText)
         {
            if (Operators.ContainsKey(lowerText))
               return Operators[lowerText];

            return OperatorTypes.Unspecified;
         }

         /// <summary>
         /// List Contains uses ordinary string equality, so the text must already be lower-cased to
         /// match the localized word.
         /// </summary>
         public bool IsRangeOperator(string lowerText)
         {
            return RangeOperators.Contains(lowerText);
         }

         /// <summary>
         /// 0 is the no-match value, since valid months are 1–12.
         /// </summary>
         public int GetMonthOfYear(string lowerText)
         {
            if (MonthsOfYear.ContainsKey(lowerText))
               return MonthsOfYear[lowerText];

            return 0;
         }

         /// <summary>
         /// Weekday and weekend are checked before single day names, so the group wins if a label
         /// equals a day name. Each call returns a new array.
         /// </summary>
         public IList<DayOfWeek> GetDaysOfWeek(string lowerText)
         {
            if (lowerText == Weekday)
               return new DayOfWeek[] { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday,
               DayOfWeek.Friday };

            if (lowerText == Weekend)
               return new DayOfWeek[] { DayOfWeek.Saturday, DayOfWeek.Sunday };

            if (DaysOfWeek.ContainsKey(lowerText))
               return new DayOfWeek [] {DaysOfWeek[lowerText] };

            return new DayOfWeek [0];
         }

         /// <summary>
         /// Unspecified signals an unknown name to TryParseTimeOfDayName.
         /// </summary>
         public TimeOfDay GetTimeOfDay(string lowerText)
         {
            if (TimesOfDay.ContainsKey(lowerText))
               return TimesOfDay[lowerText];

            return TimeOfDay.Unspecified;
         }

         /// <summary>
         /// Null means not a unit keyword; TryParseUnitsName turns this into false.
         /// </summary>
         public Length.Units? GetLengthUnits(string lowerText)
         {
            if (LengthUnits.ContainsKey(lowerText))
               return LengthUnits[lowerText];

            return null;
         }

         /// <summary>
         /// Null means not a speed unit keyword.
         /// </summary>
         public Length.Units? GetSpeedLengthUnits(string lowerText)
         {
            if (SpeedLengthUnits.ContainsKey(lowerText))
               return SpeedLengthUnits[lowerText];
            return null;
         }

         /// <summary>
         /// Null means the text names no pace distance.
         /// </summary>
         public Length GetPaceDistance(string lowerText)
         {
            if (PaceDistances.ContainsKey(lowerText))
               return PaceDistances[lowerText];

            return null;
         }
      }
   }
}
