/*
 * Defines the preset date windows that a chart can zoom to. It converts a preset to and from its
 * stored id string, and gives its display label and the date range it covers. Ids are the enum
 * names and are parsed back ignoring case, with AllDates as the fallback. Each range ends at
 * today's date and reaches back by a calendar offset, so it is worked out again on every call.
 */
using System;
using DravoVanSoftware.Common.Data;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
    class ChartDateZoom
    {
        public enum ZoomTypes { LastWeek, LastTwoWeeks, LastMonth, LastTwoMonths, LastThreeMonths, LastYear, LastTwoYears, AllDates };
        public static string Id(ZoomTypes type)
        {
            return type.ToString();
        }
    
        /// <summary>
        /// Null, empty or unknown text is caught and gives AllDates; "lastweek" parses to LastWeek,
        /// and a numeric string such as "2" parses to the member with that value.
        /// </summary>
        public static ZoomTypes ParseId(string id)
        {
            try
            {
                return (ZoomTypes)Enum.Parse(typeof(ZoomTypes), id, true);
            }
            catch
            {}
            return ZoomTypes.AllDates;
        }

        public static string Label(ZoomTypes type)
        {
            switch(type)
            {
                case ZoomTypes.LastWeek: return Properties.Resources.ChartDateZoom_LastWeek_Text;
                // The multi-week, multi-month and multi-year labels reuse one format resource per
                // unit, filled with the count.
                case ZoomTypes.LastTwoWeeks: return string.Format(Properties.Resources.ChartDateZoom_LastNWeeks_Text, 2); 
                case ZoomTypes.LastMonth: return Properties.Resources.ChartDateZoom_LastMonth_Text;
                case ZoomTypes.LastTwoMonths: return string.Format(Properties.Resources.ChartDateZoom_LastNMonths_Text, 2); 
                case ZoomTypes.LastThreeMonths: return string.Format(Properties.Resources.ChartDateZoom_LastNMonths_Text, 3); 
                case ZoomTypes.LastYear: return Properties.Resources.ChartDateZoom_LastYear_Text;
                case ZoomTypes.LastTwoYears: return string.Format(Properties.Resources.ChartDateZoom_LastNYears_Text, 2);
                case ZoomTypes.AllDates: return Properties.Resources.ChartDateZoom_AllDates_Text;
            }
            // Reached only for values outside the defined members, such as an integer cast to
            // ZoomTypes.
            return "";
        }

        public static IValueRange<DateTime> ZoomDateRange(ZoomTypes type)
        {
            // DateTime.Today has no time part, so both ends fall at midnight; on the 31st of a
            // month, LastMonth starts on the last day of the shorter month before, because
            // AddMonths clamps the day.
            DateTime dateNow = DateTime.Today;
            switch(type)
            {
                case ZoomTypes.LastWeek: return new ValueRange<DateTime>(dateNow.AddDays(-7), dateNow);
                case ZoomTypes.LastTwoWeeks: return new ValueRange<DateTime>(dateNow.AddDays(-14), dateNow);
                case ZoomTypes.LastMonth: return new ValueRange<DateTime>(dateNow.AddMonths(-1), dateNow);
                case ZoomTypes.LastTwoMonths: return new ValueRange<DateTime>(dateNow.AddMonths(-2), dateNow);
                case ZoomTypes.LastThreeMonths: return new ValueRange<DateTime>(dateNow.AddMonths(-3), dateNow);
                case ZoomTypes.LastYear: return new ValueRange<DateTime>(dateNow.AddYears(-1), dateNow);
                case ZoomTypes.LastTwoYears: return new ValueRange<DateTime>(dateNow.AddYears(-2), dateNow);
                // The full DateTime span stands for no limit, and the same range is returned below
                // for values that no case matches.
                case ZoomTypes.AllDates: return new ValueRange<DateTime>(DateTime.MinValue, DateTime.MaxValue);
            }
            return new ValueRange<DateTime>(DateTime.MinValue, DateTime.MaxValue);
        }
    }
}
