/*
 * Defines grade zones for climbing, measured in percent, with a flag that marks the level band.
 * Static helpers build the default three-band category (ascending above 2, flat from -2 to 2,
 * descending below -2). They also format zone ranges and total ascent/descent text, and read and
 * write categories as XML. An infinite bound means an open end: RangeText renders it as below,
 * above or all; WriteXml omits that attribute; and ReadXml restores the infinity when the
 * attribute is absent, so bounds round-trip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using System.Drawing;
using DravoVanSoftware.Common.Data.Measurement;

namespace DravoVanSoftware.SportTracks.Data
{
    internal class ClimbZone : NamedLowHighZone
    {
        /// <summary>
        /// Marks the band between ascending and descending; it replaces the displayed name and
        /// excludes the zone from both the ascending and descending checks.
        /// </summary>
        private bool flat;

        public ClimbZone(string name, Color color, float low, float high)
            : base(name, color, low, high)
        {
            
        }

        public override string Name
        {
            get
            {
                // A flat zone reports the localized flat label instead of the name given to the
                // constructor, and WriteXml therefore stores that label too.
                if (flat)
                    return Properties.Resources.Data_ClimbZone_Flat;
                return base.Name;
            }
        }

        public bool FlatZone
        {
            get { return flat; }
            set { flat = value; }
        }

        public bool IsAcendingZone
        {
            get
            {
                // Only the lower bound is tested. The default ascending band (Low 2) qualifies,
                // while the flat band is excluded by its flag even though its range crosses zero.
                return !flat && Low >= 0;
            }
        }

        public bool IsDecendingZone
        {
            get
            {
                // The default descending band has Low at negative infinity and so qualifies; a
                // non-flat zone with Low exactly 0 passes both this and the ascending test.
                return !flat && Low <= 0;
            }
        }

        /// <summary>
        /// Picks a localized pattern by which bounds are infinite: both gives the all text,
        /// infinite Low gives below High, infinite High gives above Low, and otherwise a range.
        /// Example: Low -2 and High 2 fill the range pattern with -2.0% and 2.0%. A null zone gives
        /// an empty string.
        /// </summary>
        public static string RangeText(INamedLowHighZone zone)
        {
            if (zone != null)
            {
                string str = "";
                if (float.IsNegativeInfinity(zone.Low))
                {
                    if (float.IsPositiveInfinity(zone.High))
                        str = DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_All;
                    else
                        str = string.Format(DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_Below, RangeValueText(zone.High) + ValueUnits);
                }
                else if (float.IsPositiveInfinity(zone.High))
                    str = string.Format(DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_Above, RangeValueText(zone.Low) + ValueUnits);
                else
                    str = string.Format(DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_Range, RangeValueText(zone.Low) + ValueUnits, RangeValueText(zone.High) + ValueUnits);
                return str;
            }
            return "";
        }

        public static string RangeValueText(float value)
        {
            // Infinite bounds yield an empty string. Finite ones use one decimal in the current
            // culture, so 2 becomes 2.0.
            if (float.IsPositiveInfinity(value) || float.IsNegativeInfinity(value))
                return "";
            return value.ToString("0.0");
        }

        public static string ValueUnits
        {
            get
            {
                return "%";
            }
        }
        
        /// <summary>
        /// Creates an IZoneCategory with a default set of zones
        /// </summary>
        public static IZoneCategory DefaultZoneCategory
        {
            get
            {
                // A new category with new zones is built on every read, so callers can change the
                // result without touching the defaults.
                IZoneCategory category = new ZoneCategory(Properties.Resources.Data_ClimbZone_Standard);
                foreach (INamedLowHighZone zone in DefaultZones)
                    category.Zones.Add(zone);
                return category;
            }
        }

        public static IList<INamedLowHighZone> DefaultZones
        {
            get
            {
                Color color = ZoneCategory.ClimbZoneDefaultColor;
                IList<INamedLowHighZone> zones = new List<INamedLowHighZone>();
                // The bands are ordered ascending, flat, descending, sharing the boundaries at 2
                // and -2. The lower two use progressively lighter shades of the base climb color.
                zones.Add(new ClimbZone(Properties.Resources.Data_ClimbZone_Ascending, color, 2, float.PositiveInfinity));
                ClimbZone flatZone = new ClimbZone(Properties.Resources.Data_ClimbZone_Flat, ControlPaint.Light(color, .5f), -2, 2);
                flatZone.FlatZone = true;
                zones.Add(flatZone);
                zones.Add(new ClimbZone(Properties.Resources.Data_ClimbZone_Descending, ControlPaint.Light(color, 1f), float.NegativeInfinity, -2));
                return zones;
            }
        }

        /// <summary>
        /// Converts each total from meters to the requested units and formats its absolute value.
        /// It prefixes + for positive, - for negative and nothing for zero. For example, 120 and
        /// -80 meters become +120 and -80 joined by " / ", with the unit text coming from
        /// Length.ToString.
        /// </summary>
        public static string ClimbText(double totalAscending, double totalDescending, Length.Units elevationUnits)
        {
            string ascendPrefix = (totalAscending < 0 ? "-" : (totalAscending > 0 ? "+" : ""));
            string descendPrefix = (totalDescending < 0 ? "-" : (totalDescending > 0 ? "+" : ""));
            string climbInfo = ascendPrefix + DravoVanSoftware.Common.Data.Measurement.Length.ToString(Math.Abs(DravoVanSoftware.Common.Data.Measurement.Length.Convert(totalAscending,
                            DravoVanSoftware.Common.Data.Measurement.Length.Units.Meter, elevationUnits)), elevationUnits)
                            + " / " + descendPrefix + DravoVanSoftware.Common.Data.Measurement.Length.ToString(Math.Abs(DravoVanSoftware.Common.Data.Measurement.Length.Convert(totalDescending,
                            DravoVanSoftware.Common.Data.Measurement.Length.Units.Meter, elevationUnits)), elevationUnits);
            return climbInfo;
        }

        private class xmlTags
        {
            public const string name = "name";
            public const string referenceId = "referenceId";
            public const string low = "low";
            public const string high = "high";
            public const string flat = "flat";
            public const string Zones = "Zones";
            public const string Zone = "Zone";
            public const string Color = "Color";
        }

        /// <summary>
        /// Returns null unless the category element has both a non-empty name and a non-empty
        /// referenceId. Otherwise it returns the category, even if no zones could be read.
        /// </summary>
        public static ZoneCategory ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement categoryNode)
        {
            ZoneCategory category = new ZoneCategory(categoryNode.GetAttribute(xmlTags.name));
            category.ReferenceId = categoryNode.GetAttribute(xmlTags.referenceId);
            if (category.ReferenceId.Length > 0 && category.Name.Length > 0)
            {
                // Zones are selected under the ns prefix, so nsmgr must map it. A zone whose
                // attributes fail to parse, such as a non-numeric low, is skipped and the others
                // are kept.
                XmlNodeList nodes = categoryNode.SelectNodes("ns:" + xmlTags.Zones + "/ns:" + xmlTags.Zone, nsmgr);
                foreach (XmlElement node in nodes)
                {
                    try
                    {
                        string name = node.GetAttribute(xmlTags.name);
                        Color color = Util.XmlUtils.ReadColorAttributes(node.SelectSingleNode("ns:" + xmlTags.Color, nsmgr), Color.Empty);
                        bool flatZone = false;
                        // Only the presence of non-empty text matters; the attribute value is
                        // never parsed.
                        if (node.GetAttribute(xmlTags.flat).Length > 0)
                            flatZone = true;
                        float low = float.NegativeInfinity;
                        float high = float.PositiveInfinity;
                        string restAttribute = node.GetAttribute(xmlTags.low);
                        if (restAttribute.Length > 0)
                        {
                            low = XmlConvert.ToSingle(restAttribute);
                        }
                        restAttribute = node.GetAttribute(xmlTags.high);
                        if (restAttribute.Length > 0)
                        {
                            high = XmlConvert.ToSingle(restAttribute);
                        }
                        ClimbZone band = new ClimbZone(name, color, low, high);
                        band.FlatZone = flatZone;
                        category.Zones.Add(band);
                    }
                    catch
                    {
                        // something wrong with this node
                    }
                }
                return category;
            }
            return null;
        }

        /// <summary>
        /// The category must hold only ClimbZone instances, because the foreach casts each zone and
        /// any other type would throw an InvalidCastException.
        /// </summary>
        public static void WriteXml(IZoneCategory category, XmlDocument xmlDoc, XmlElement categoryNode)
        {
            categoryNode.SetAttribute(xmlTags.name, category.Name);
            categoryNode.SetAttribute(xmlTags.referenceId, category.ReferenceId);
            XmlElement elem = xmlDoc.CreateElement(xmlTags.Zones);
            foreach (ClimbZone zone in category.Zones)
            {
                XmlElement zoneNode = xmlDoc.CreateElement(xmlTags.Zone);
                zoneNode.SetAttribute(xmlTags.name, zone.Name);
                // Optional parts are left out rather than written empty: there is no Color child
                // for an empty color, and no low or high attribute for an infinite bound.
                if (!zone.Color.IsEmpty)
                {
                    XmlElement colorNode = xmlDoc.CreateElement(xmlTags.Color);
                    Util.XmlUtils.WriteColorAttributes(colorNode, zone.Color);
                    zoneNode.AppendChild(colorNode);
                }
                if (zone.FlatZone)
                {
                    zoneNode.SetAttribute(xmlTags.flat, XmlConvert.ToString(true));
                }
                if (!float.IsNegativeInfinity(zone.Low))
                {
                    zoneNode.SetAttribute(xmlTags.low, XmlConvert.ToString(zone.Low));
                }
                if (!float.IsPositiveInfinity(zone.High))
                {
                    zoneNode.SetAttribute(xmlTags.high, XmlConvert.ToString(zone.High));
                }
                elem.AppendChild(zoneNode);
            }
            categoryNode.AppendChild(elem);
        }
    }
}
