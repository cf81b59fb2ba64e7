/*
 * Static helpers for cadence and power zones, with no state of their own. Both kinds read their
 * XML through HeartRateZone.ReadXml and format bound values through HeartRateZone.RangeValueText.
 * CadenceZone reuses PowerZone.RangeText with its RPM label, and PowerZone.DefaultBands with its
 * own color and lower bounds, so a change to either PowerZone helper changes both kinds of zone.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.SportTracks.Data
{
    /// <summary>
    /// Cadence zones (revolutions per minute). They are stored in the same XML form as heart rate
    /// zones.
    /// </summary>
    internal class CadenceZone
    {
        public static ZoneCategory ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement categoryNode)
        {
            return HeartRateZone.ReadXml(xmlDoc, nsmgr, categoryNode);
        }

        public static string RangeText(INamedLowHighZone zone)
        {
            // Passes the RPM label, so the text shows the PowerZone format with cadence units.
            return PowerZone.RangeText(zone, ValueUnits);
        }

        public static string RangeValueText(float value)
        {
            return HeartRateZone.RangeValueText(value);
        }

        public static string ValueUnits
        {
            get { return DravoVanSoftware.Common.Visuals.CommonResources.Text.LabelRPM; }
        }

        /// <summary>
        /// Five bands: 0-60, 60-75, 75-90, 90-105 and 105 upward.
        /// </summary>
        public static IList<INamedLowHighZone> DefaultZones
        {
            // With these lows the last band, from 105 up, has a high of positive infinity.
            get { return PowerZone.DefaultBands(ZoneCategory.CadenceZoneDefaultColor, new float[] { 0, 60, 75, 90, 105 }); }
        }
    }

    /// <summary>
    /// Power zones (watts), stored in the same XML form as heart rate zones.
    /// </summary>
    internal class PowerZone
    {
        public static ZoneCategory ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement categoryNode)
        {
            return HeartRateZone.ReadXml(xmlDoc, nsmgr, categoryNode);
        }

        public static string RangeText(INamedLowHighZone zone)
        {
            return RangeText(zone, ValueUnits);
        }

        public static string RangeValueText(float value)
        {
            return HeartRateZone.RangeValueText(value);
        }

        public static string ValueUnits
        {
            get { return DravoVanSoftware.Common.Visuals.CommonResources.Text.LabelWatts; }
        }

        /// <summary>
        /// Five bands: 0-100, 100-150, 150-200, 200-250 and 250 upward.
        /// </summary>
        public static IList<INamedLowHighZone> DefaultZones
        {
            get { return DefaultBands(ZoneCategory.PowerZoneDefaultColor, new float[] { 0, 100, 150, 200, 250 }); }
        }

        /// <summary>
        /// Whole-number bounds with the units after the upper one, open sides as above/below.
        /// </summary>
        internal static string RangeText(INamedLowHighZone zone, string units)
        {
            // A missing zone gives an empty text rather than an exception.
            if (zone == null)
                return "";
            // A negative infinite low marks a zone with no lower bound; only the upper bound is
            // shown.
            if (float.IsNegativeInfinity(zone.Low))
            {
                // A zone open on both sides shows the "all" text and no numbers.
                if (float.IsPositiveInfinity(zone.High))
                    return Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_All;
                return string.Format(Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_Below, RangeValueText(zone.High) + " " + units);
            }
            if (float.IsPositiveInfinity(zone.High))
                return string.Format(Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_Above, RangeValueText(zone.Low) + " " + units);
            // For a closed zone the units follow only the upper bound, so the text reads as a
            // range ending in units.
            return string.Format(Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_Range, RangeValueText(zone.Low),
                RangeValueText(zone.High) + " " + units);
        }

        /// <summary>
        /// One zone per lower bound, the last one open upward; each lightened 25% more.
        /// </summary>
        internal static IList<INamedLowHighZone> DefaultBands(Color color, float[] lows)
        {
            IList<INamedLowHighZone> zones = new List<INamedLowHighZone>();
            for (int i = 0; i < lows.Length; i++)
            {
                // Each zone's high is the next entry's low, so the bands touch without gaps. For
                // example, with lows {0, 100, 150, 200, 250} the third zone spans 150 to 200 and
                // the fifth spans 250 to infinity.
                float high = i + 1 < lows.Length ? lows[i + 1] : float.PositiveInfinity;
                // Names are the resource text plus a 1-based number. The lightening grows by 0.25
                // per zone, so the first zone keeps the base color and the fifth is lightened by
                // 1.0.
                zones.Add(new NamedLowHighZone(Properties.Resources.Data_HeartRateZone_DefaultZoneText + " " + (i + 1),
                    ControlPaint.Light(color, i * 0.25f), lows[i], high));
            }
            return zones;
        }
    }
}
