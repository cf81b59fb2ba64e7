/*
 * Maps general length units to a small-distance display unit, formats values in that unit, and
 * parses typed text into centimeters. DefaultType picks inches for imperial units and centimeters
 * for everything else, and LengthUnits turns that choice back into a Length.Units value for
 * conversion. ToString expects the value already in the display unit. ParseCentimeters always
 * returns centimeters whatever the display unit, and returns NaN for text it cannot read. All
 * methods are static and share no state.
 */
using System;
using System.Windows.Forms;
using System.Text;
using DravoVanSoftware.Common.Visuals.Chart;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;

namespace DravoVanSoftware.SportTracks.Data.Measurement
{
    class SmallDistance
    {
        public enum DistanceType
        {
            Inches, Centimeters
        }

        /// <summary>
        /// The best unit for US vs EU measurement systems.
        /// </summary>
        /// <param name="units"></param>
        /// <returns></returns>
        public static DistanceType DefaultType(Length.Units units)
        {
            // Any unit not listed, metric or otherwise, falls through to the default and gets
            // centimeters.
            switch (units)
            {
                case Length.Units.Inch:
                case Length.Units.Foot:
                case Length.Units.Mile:
                case Length.Units.NauticalMile:
                case Length.Units.Yard:
                    return DistanceType.Inches;
                case Length.Units.Centimeter:
                case Length.Units.Meter:
                case Length.Units.Kilometer:
                default:
                    return DistanceType.Centimeters;
            }
        }

        /// <summary>
        /// For converting out of our new measurement
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Length.Units LengthUnits(DistanceType type)
        {
            switch (type)
            {
                case DistanceType.Inches: return Length.Units.Inch;
                case DistanceType.Centimeters: return Length.Units.Centimeter;
            }
            // Reached only for a DistanceType value outside the two named members, such as a cast
            // integer.
            return Length.Units.Centimeter;
        }

        /// <summary>
        /// I decided to show inches as notation shows.
        /// 
        /// 10" instead of 10.000002564 inches
        /// </summary>
        /// <param name="value">float</param>
        /// <param name="units">choice of metric representation</param>
        /// <returns>pretty prints to inches or centimeters atm</returns>
        public static string ToString(float value, DistanceType units)
        {
            // The centimeter text keeps the float's full default formatting, with no rounding.
            if (units == DistanceType.Centimeters)
                return value.ToString() + " cm";
            else
            {
                // Whole feet come from the truncated value, and the remainder keeps its fraction:
                // 70.5 gives feet = 5 and value 10.5, printed as 5' 10.5".
                int feet = ((int)value) / 12;
                value = value - (feet * 12);
                // Only the inches part is rounded, to two places, so 10.000002564 prints as 10.
                value = (float)Math.Round(value, 2);
                return string.Format("{0}' {1}\"",feet,value);
            }
        }

        /// <summary>
        /// Parses a string slightly smarter than a standard dbl.Parse
        /// 
        /// Acceptible formats are: #'#"|#|#f|#ft|#m|#cm
        /// </summary>
        /// <param name="units">The correct default unit as picked from current localization system (i.e., metric is in Centimeters)</param>
        /// <param name="strVal">User entered new string value</param>
        /// <returns>float</returns>
        public static float ParseCentimeters(DistanceType units, string strVal)
        {

            // Any exception below, including a null strVal failing on Length, is swallowed and
            // ends in NaN.
            try
            {
                // An empty string skips all parsing and returns NaN.
                if (strVal.Length > 0)
                {
                    // An apostrophe marks feet'inches form and overrides the default unit.
                    int iFeetIndex = strVal.IndexOf("'");
                    if (iFeetIndex != -1)
                    {
                        int feet = 0;
                        double inches = 0;
                        // A part that fails to parse stays 0, so "5'" gives 60 inches and "'7"
                        // gives 7 inches. "5'10\"" gives 70 inches, about 177.8 cm.
                        try { feet = int.Parse(strVal.Substring(0, iFeetIndex)); }
                        catch { }
                        try { inches = double.Parse(strVal.Substring(iFeetIndex + 1).Replace("\"", "")); }
                        catch { }

                        inches += feet * 12;
                        return (float)Length.Convert(inches, Length.Units.Inch, Length.Units.Centimeter);
                    }
                    else
                    {
                        // Despite its name, this holds the index of the last digit, or -1 if there
                        // is none.
                        int idxNonInt = strVal.LastIndexOfAny("0123456789".ToCharArray());
                        // The text ends in a digit, so there is no suffix and the unit comes from
                        // the units argument.
                        if (idxNonInt == strVal.Length - 1)
                        {   // all numeric, validate # and inferred units
                            double bareNumber = double.Parse(strVal);
                            if ( units == DistanceType.Inches)
                            {
                                // Small bare numbers are read as the larger unit: "6" with Inches
                                // becomes 72 inches, about 182.88 cm.
                                if (bareNumber < 10)
                                    bareNumber *= 12;
                                return (float)Length.Convert(bareNumber, Length.Units.Inch, Length.Units.Centimeter);
                            }
                            else
                            {
                                // With Centimeters, "1.8" becomes 180 cm and "175" stays 175 cm.
                                if (bareNumber < 10)
                                    bareNumber *= 100;
                                return (float)bareNumber;
                            }
                        }

                        // Everything up to the last digit is the number. With no digit at all,
                        // idxNonInt is -1, the string is empty and the result is NaN.
                        string strFullValue = strVal.Substring(0, idxNonInt + 1);
                        if (strFullValue.Length > 0)
                        {
                            double fullValue = double.Parse(strFullValue);
                            // The default unit applies when the suffix is not recognized. Unlike
                            // the bare-number branch, no small-number scaling happens here.
                            DistanceType vType = DistanceType.Inches;
                            if (units == DistanceType.Centimeters)
                                vType = DistanceType.Centimeters;

                            // Spaces and periods are trimmed from the suffix, so "6 ft." and "6FT"
                            // both give "ft".
                            string suffix = strVal.Substring(idxNonInt + 1).Trim(" .".ToCharArray()).ToLower();
                            if (suffix == "m" || suffix == "meter" || suffix == "meters")
                            {
                                vType = DistanceType.Centimeters;
                                // Meters are scaled to centimeters: "1.8 m" gives 180.
                                fullValue = fullValue * 100;
                            }
                            else if (suffix == "c" || suffix == "cm" || suffix == "cms" ||
                                    suffix == "centimeter" || suffix == "centimeters")
                            {
                                vType = DistanceType.Centimeters;
                            }
                            else if (suffix == "f" || suffix == "ft" || suffix == "feet")
                            {
                                vType = DistanceType.Inches;
                                // Feet are scaled to inches before the final conversion: "6 ft"
                                // gives 72 inches.
                                fullValue = fullValue * 12;
                            }
                            else if (suffix == "i" || suffix == "in" || suffix == "ins" || suffix == "inch" || suffix == "inches")
                            {
                                vType = DistanceType.Inches;
                            }

                            // At this point fullValue is in centimeters or inches according to
                            // vType. Only inches still need converting.
                            if (vType == DistanceType.Centimeters)
                                return (float)fullValue;    
                            return (float)Length.Convert(fullValue, Length.Units.Inch, Length.Units.Centimeter);
                        }
                    }
                }
            }
            catch
            {
            }
            return float.NaN;
        }
    }
}
