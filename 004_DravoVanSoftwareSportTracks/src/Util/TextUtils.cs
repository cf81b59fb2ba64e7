/*
 * Static, stateless helpers that format and parse user-facing text. They build unique copy names,
 * speed and pace labels, and signed speed or pace changes. They also format dates, percentages,
 * GPS points and numbers that may be NaN, and parse percentages, times of day and quoted keyword
 * lists. Most formatting is delegated to the Speed, Length and Time types and to localized
 * resource strings, so results depend on the current culture.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals.Chart;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.Util
{
    class TextUtils
    {
        /// <summary>
        /// Returns a new name for an item that doesn't match any
        /// of those given in a list of strings.
        /// Uses the given name as a basis, starting with the original.
        /// </summary>
        /// <returns>string</returns>
        public static string CopyOfName(string originalName, IList<string> names)
        {
            // The copy format is filled with an optional "(digits) " group and an empty name,
            // which gives a pattern for the copy decoration alone. Removing every match strips
            // earlier copy markers, so copying a copy starts again from the plain name.
            string searchRegEx = string.Format(Resources.Util_TextUtils_CopyOfName_Format, "(\\([0-9]+\\) )?", "");
            originalName = Regex.Replace(originalName, searchRegEx, "");

            // zero iteration case
            string newName = string.Format(Resources.Util_TextUtils_CopyOfName_Format, "", originalName);
            // The first candidate has no number, so numbering starts at (2). If names already hold
            // the unnumbered copy and (2), the loop returns (3).
            int iterationNumber = 2;
            while (names.Contains(newName))
            {
                newName = string.Format(Resources.Util_TextUtils_CopyOfName_Format, "(" + iterationNumber + ") ", originalName);
                ++iterationNumber;
            }
            return newName;
        }

        /// <summary>
        /// Short label of a speed or pace per one distance unit, such as "km/h" or "min/mi".
        /// </summary>
        public static string SpeedUnits(Speed.Units speedUnits, Length.Units distanceUnits)
        {
            // Builds the label for a speed or pace over a length of exactly one distance unit.
            return Speed.Label(speedUnits, new Length(1, distanceUnits));
        }

        public static string ToSpeedText(double distanceMeters, TimeSpan duration,
                                         Speed.Units speedUnits, Length speedLength)
        {
            // Zero seconds digits leaves the seconds format empty, so Speed.ToString uses its own
            // default.
            return ToSpeedText(distanceMeters, duration, speedUnits, speedLength, 0);
        }

        public static string ToSpeedText(double distanceMeters, TimeSpan duration,
                                         Speed.Units speedUnits, Length speedLength,
                                         int numSecondsDigits)
        {
            string secondsFormat = "";
            // Only pace values get an explicit seconds format. For example, 2 digits gives
            // "0:00.00". Speed values pass an empty format.
            if ((speedUnits == Speed.Units.Pace) && (numSecondsDigits > 0))
            {
                secondsFormat = "0:00." + new String('0', numSecondsDigits);
            }
            return Speed.ToString(distanceMeters, duration, speedUnits, speedLength, secondsFormat);
        }

        public static string ToSpeedChangeText(double metersPerSecondFrom, double metersPerSecondTo,
                                               Speed.Units speedUnits, Length speedLength,
                                               int numSecondsDigits)
        {
            // Pace and speed changes need different math: pace is the inverse of speed, so each
            // branch has its own helper.
            if (speedUnits == Speed.Units.Pace)
                return ToPaceChangeText(metersPerSecondFrom, metersPerSecondTo,
                                        speedLength.Value, speedLength.ValueUnits,
                                        numSecondsDigits);
            else
                return ToSpeedChangeText(metersPerSecondFrom, metersPerSecondTo,
                                        speedLength.Value, speedLength.ValueUnits,
                                        numSecondsDigits);
        }

        private static string ToPaceChangeText(double metersPerSecondFrom, double metersPerSecondTo,
                                               double speedDistanceValue, Length.Units speedDistanceUnits,
                                               int numSecondsDigits)
        {
            // Length.Convert scales meters into the display unit, so applying it to a speed gives
            // display units per second.
            metersPerSecondFrom = Length.Convert(metersPerSecondFrom, Length.Units.Meter, speedDistanceUnits);
            metersPerSecondTo = Length.Convert(metersPerSecondTo, Length.Units.Meter, speedDistanceUnits);
            double minutesChange = 0;
            // Pace in minutes per unit is 1/(v*60), and the change is the new pace minus the old.
            // A zero speed contributes nothing instead of dividing by zero. For example, 3 m/s to
            // 4 m/s in km gives 4.167 - 5.556 = -1.389 minutes.
            if (metersPerSecondFrom != 0)
                minutesChange = ((-1 / (metersPerSecondFrom * 60)));
            if (metersPerSecondTo != 0)
                minutesChange += ((1 / (metersPerSecondTo * 60)));
            // Pace is reported per speedDistanceValue units, for instance per 5 km, so the
            // per-unit change is scaled up.
            if (speedDistanceValue != 1)
                minutesChange = minutesChange * speedDistanceValue;
            // Rounding happens before the sign is chosen, so a change that rounds to zero gets no
            // prefix. In the example, -83.33 s rounds to -83 at 0 digits.
            double secondsChange = Math.Round(TimeSpan.FromMinutes(minutesChange).TotalSeconds, numSecondsDigits);
            string prefix = "";
            if (secondsChange < 0)
            {
                secondsChange = -secondsChange;
                prefix = "-";
            }
            else if (secondsChange > 0)
            {
                prefix = "+";
            }
            // The magnitude is formatted as minutes and seconds with the requested fraction
            // digits, then the sign is prepended.
            return prefix + Time.ToString(TimeSpan.FromSeconds(secondsChange), "0:00." + new String('0', numSecondsDigits));
        }

        private static string ToSpeedChangeText(double metersPerSecondFrom, double metersPerSecondTo,
                                                double speedDistanceValue, Length.Units speedDistanceUnits,
                                                int numSecondsDigits)
        {
            metersPerSecondFrom = Length.Convert(metersPerSecondFrom, Length.Units.Meter, speedDistanceUnits);
            metersPerSecondTo = Length.Convert(metersPerSecondTo, Length.Units.Meter, speedDistanceUnits);

            // Asking for seconds digits raises speed precision from one decimal to two.
            int decimals = (numSecondsDigits > 0 ? 2 : 1);
            // Multiplying by 3600 gives display units per hour. For example, 3 m/s to 4 m/s in km
            // gives 0.001 * 3600 = 3.6, which formats as "+3.6".
            double unitsPerHourChange = Math.Round(60 * 60 * (metersPerSecondTo - metersPerSecondFrom), decimals);
            string prefix = "";
            if (unitsPerHourChange < 0)
            {
                unitsPerHourChange = -unitsPerHourChange;
                prefix = "-";
            }
            else if (unitsPerHourChange > 0)
            {
                prefix = "+";
            }
            // The sign is chosen before this division, and the value is divided after rounding;
            // the N format below restores the decimal count.
            if (speedDistanceValue != 1)
                unitsPerHourChange = unitsPerHourChange / speedDistanceValue;

            // A zero change returns "0.0" or "0.00" with no sign and a literal '.', while non-zero
            // values use the culture's N format.
            if (unitsPerHourChange == 0)
                return "0." + new String('0', decimals);
            else
            {
                string numberFormat = "N" + decimals;
                return prefix + unitsPerHourChange.ToString(numberFormat);
            }
        }

        /// <summary>
        /// Empty or whitespace-only text becomes the localized "(none)" label. A null text throws.
        /// </summary>
        public static  string ReplaceBlankWithNoneParens(string text)
        {
            if (text.Trim().Length == 0)
            {
                return CommonResources.Text.LabelNoneParens;
            }
            else
            {
                return text;
            }
        }

        public static string ToShortDateString(DateTime dateTime)
        {
            // DateTime.MinValue is treated as no date and shown as an empty string. The same holds
            // in the two methods below.
            if (dateTime == DateTime.MinValue)
                return "";
            else
                return dateTime.ToShortDateString();
        }

        public static string ToLocalTimeShortDateString(DateTime dateTime)
        {
            // The value is converted to local time before formatting, so a UTC timestamp near
            // midnight can show the next or previous day.
            if (dateTime == DateTime.MinValue)
                return "";
            else
                return dateTime.ToLocalTime().ToShortDateString();
        }

        public static string ToShortTimeString(DateTime dateTime)
        {
            if (dateTime == DateTime.MinValue)
                return "";
            else
                return dateTime.ToShortTimeString();
        }

        public static string YesNoText(bool val)
        {
            if (val)
                return CommonResources.Text.LabelYes;
            else
                return CommonResources.Text.LabelNo;
        }

        /// <summary>
        /// The input is already a percentage, not a fraction: (12.345, 1) gives "12.3%", with the
        /// number formatted in the current culture.
        /// </summary>
        public static string ToPercentText(double percent, int precision)
        {
            return "" + Math.Round(percent, precision) + "%";
        }

        /// <summary>
        /// Utility method to convert a GPS point into string. Any GPS location (passed or failed)
        /// are valid.
        /// </summary>
        /// <returns>not null</returns>
        public static string ToString(IGPSPoint point, GPSLocation.Units units)
        {
            if (point == null)
            {
                return "";
            }
            else
            {
                // "+4" is used for any unit not listed in the switch below.
                string format = "+4";
                switch (units)
                {
                    case GPSLocation.Units.DecimalDegrees: format = "+3"; break; 
                    case GPSLocation.Units.DegreesDecimalMinutes: format = "+4"; break; 
                    case GPSLocation.Units.DegreesMinutesSeconds: format = "m-1"; break; 
                    case GPSLocation.Units.UTM: format = "m0"; break; 
                }
                return point.ToString(format);
            }
        }

        public static string ToString(float value, string format)
        {
            // NaN formats as an empty string instead of "NaN". The double overload below does the
            // same.
            if (float.IsNaN(value))
                return "";
            else
                return value.ToString(format);
        }

        public static string ToString(double value, string format)
        {
            if (double.IsNaN(value))
                return "";
            else
                return value.ToString(format);
        }

        /// <summary>
        /// Prepares text for the clipboard, quoting multi-line text.
        /// </summary>
        public static string MultilineTextToClipboard(string text)
        {
            // wrap multi-line comments in quotes
            if (text.Contains(Environment.NewLine))
                text = "\"" + text.Replace(Environment.NewLine, new string('\n', 1)) + "\"";
            // Single-line text is returned unchanged. Multi-line text has each Environment.NewLine
            // reduced to a single '\n' inside the added quotes.
            return text;
        }

        public static double ParsePercentText(string text, double defaultVal,
                                              int precision,
                                              double min, double max)
        {
            // "45 %" becomes "45". Empty text returns min when min is set, and defaultVal
            // otherwise.
            text = text.Replace("%", "").Trim();
            double percent = defaultVal;
            if ((text.Length == 0) && (!double.IsNaN(min)))
            {
                return min;
            }
            else if (text.Length > 0)
            {
                try
                {
                    // The result is a fraction, so "45" gives 0.45. Parsing uses the current
                    // culture, and any parse failure is swallowed, leaving defaultVal.
                    percent = double.Parse(text) / 100.0;
                    // A NaN min or max disables that bound. Clamping happens before rounding, so
                    // with max 1.0, "150" gives 1.0.
                    if (!double.IsNaN(min))
                    {
                        percent = Math.Max(percent, min);
                    }
                    if (!double.IsNaN(max))
                    {
                        percent = Math.Min(percent, max);
                    }
                    // Zero precision means no rounding. With precision 2, "12.345" gives 0.12345,
                    // which rounds to 0.12.
                    if (precision != 0)
                    {
                        percent = Math.Round(percent, precision);
                    }
                }
                catch { }
            }
            return percent;
        }

        public static TimeSpan ParseTimeOfDayText(string text)
        {
            // remove special chars first, including am/pm
            text = text.Trim().ToLower();
            // Any 'p' marks the time as PM; otherwise any 'a' marks it as AM. The Trim below
            // strips a, p and m only from the ends of the text.
            bool isAm = false;
            bool isPm = false;
            if (text.IndexOf('p') != -1)
            {
                isPm = true;
            }
            else if (text.IndexOf('a') != -1)
            {
                isAm = true;
            }
            text = text.Trim("apm".ToCharArray()).Trim();

            // handle other locale delimiters
            text = text.Replace(".", ":");

            // make sure we have minutes 
            if (text.IndexOf(':') == -1)
            {
                // A bare hour such as "9" becomes "9:00", so TimeSpan.Parse reads it as hours
                // rather than days.
                text = text + ":00";
            }

            // Text that is still not a valid time throws here.
            TimeSpan time = TimeSpan.Parse(text);
            // "9:30 pm" gives 21:30, while "12 pm" stays 12:00.
            if (isPm && time.Hours < 12)
            {
                time = time.Add(new TimeSpan(12, 0, 0));
            }
            // "12 am" gives 00:00.
            if (isAm && time.Hours == 12)
            {
                time = time.Subtract(new TimeSpan(12, 0, 0));
            }

            return time;
        }

        public static string DateFieldGuideText()
        {
            // The day and month guides each repeat their localized character twice. The year guide
            // repeats its character four times.
            string d = Resources.Util_TextUtils_DateFieldGuideText_DayChar + Resources.Util_TextUtils_DateFieldGuideText_DayChar;
            string m = Resources.Util_TextUtils_DateFieldGuideText_MonthChar + Resources.Util_TextUtils_DateFieldGuideText_MonthChar;
            string y = Resources.Util_TextUtils_DateFieldGuideText_YearChar + Resources.Util_TextUtils_DateFieldGuideText_YearChar;
            string yyyy = y + y;

            // Each part of this date is distinct, so its culture-formatted short date shows where
            // day, month and year go.
            DateTime guideTime = new DateTime(2012, 10, 15);
            string guideExample = guideTime.ToShortDateString();
            // The four-digit year is replaced before "12", so a two-digit year is caught only when
            // the culture's short date shows one.
            guideExample = guideExample.Replace("2012", yyyy);
            guideExample = guideExample.Replace("12", y);
            guideExample = guideExample.Replace("10", m);
            guideExample = guideExample.Replace("15", d);

            return guideExample;
        }

        public static IList<string> ParseKeywords(string strKeywords, bool toLower)
        {
            // Spaces outside quotes end a keyword, and each quote both ends the current keyword
            // and toggles quoting. Empty keywords are never added. For example, ab "c d"e gives
            // ab, c d and e.
            IList<string> keywords = new List<string>();
            bool isInQuote = false;
            StringBuilder keyword = new StringBuilder();

            for (int i = 0; i < strKeywords.Length; ++i)
            {
                if (strKeywords[i] == '"')
                {
                    // end of keyword
                    if (keyword.Length > 0)
                    {
                        keywords.Add(keyword.ToString());
                        keyword.Length = 0;
                    }
                    isInQuote = !isInQuote;
                }
                else if ((strKeywords[i] == ' ') && !isInQuote)
                {
                    // end of keyword
                    if (keyword.Length > 0)
                    {
                        keywords.Add(keyword.ToString());
                        keyword.Length = 0;
                    }
                }
                else
                {
                    if (toLower)
                    {
                        // Lowercasing is per character, using the current culture.
                        keyword.Append(char.ToLower(strKeywords[i]));
                    }
                    else
                    {
                        keyword.Append(strKeywords[i]);
                    }
                }
            }
            // Text after an unterminated quote is still returned as the last keyword.
            if (keyword.Length > 0)
            {
                keywords.Add(keyword.ToString());
            }
            return keywords;
        }
    }
}
