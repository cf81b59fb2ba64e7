/*
 * Reads and writes heart-rate zone categories as XML and formats zone bounds for display in BPM.
 * An open end of a zone is held as negative or positive infinity. WriteXml omits the matching low
 * or high attribute, and ReadXml restores the infinity when the attribute is missing, so open
 * bounds survive a round trip. RangeText picks one of four resource formats by which ends are
 * infinite, using RangeValueText and ValueUnits for the numbers.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Data
{
    internal class HeartRateZone
    {
        /// <summary>
        /// Attribute and element names shared by ReadXml and WriteXml, so changing one changes the
        /// stored format in both directions.
        /// </summary>
        private class xmlTags
        {
            public const string name = "name";
            public const string referenceId = "referenceId";
            public const string low = "low";
            public const string high = "high";

            public const string Zones = "Zones";
            public const string Zone = "Zone";
            public const string Color = "Color";
        }

        #region Xml Serialization

        /// <summary>
        /// Returns null unless the category element has non-empty name and referenceId attributes,
        /// because GetAttribute yields an empty string when an attribute is missing. The nsmgr must
        /// map the ns prefix used in the zone queries.
        /// </summary>
        public static ZoneCategory ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr,
            System.Xml.XmlElement categoryNode)
        {
            ZoneCategory category = new ZoneCategory(categoryNode.GetAttribute(xmlTags.name));
            category.ReferenceId = categoryNode.GetAttribute(xmlTags.referenceId);

            if (category.ReferenceId.Length > 0 && category.Name.Length > 0)
            {
                XmlNodeList zoneNodes = categoryNode.SelectNodes("ns:Zones/ns:Zone", nsmgr);
                foreach (XmlElement zoneNode in zoneNodes)
                {
                    // A zone that throws while parsing, for example a low value XmlConvert cannot
                    // read, is skipped, and the remaining zones still load.
                    try
                    {
                        string name = zoneNode.GetAttribute(xmlTags.name);
                        // Color.Empty is the fallback, and WriteXml treats it as no color and
                        // writes no Color element for it.
                        Color color = XmlUtils.ReadColorAttributes(zoneNode.SelectSingleNode("ns:Color", nsmgr), Color.Empty);

                        // A Zone with only high="120" therefore reads as negative infinity to 120.
                        float low = float.NegativeInfinity;
                        float high = float.PositiveInfinity;
                        string attr = zoneNode.GetAttribute(xmlTags.low);
                        if (attr.Length > 0)
                        {
                            low = XmlConvert.ToSingle(attr);
                        }
                        attr = zoneNode.GetAttribute(xmlTags.high);
                        if (attr.Length > 0)
                        {
                            high = XmlConvert.ToSingle(attr);
                        }
                        NamedLowHighZone zone = new NamedLowHighZone(name, color, low, high);
                        category.Zones.Add(zone);
                    }
                    catch { }
                }
                return category;
            }
            return null;
        }

        /// <summary>
        /// Appends one Zones element holding a Zone per entry. The foreach casts every entry to
        /// NamedLowHighZone, so any other implementation of the zone interface would throw
        /// InvalidCastException.
        /// </summary>
        public static void WriteXml(IZoneCategory category, XmlDocument xmlDoc, XmlElement categoryNode)
        {
            categoryNode.SetAttribute(xmlTags.name, category.Name);
            categoryNode.SetAttribute(xmlTags.referenceId, category.ReferenceId);

            XmlElement zones = xmlDoc.CreateElement(xmlTags.Zones);
            foreach (NamedLowHighZone zone in category.Zones)
            {
                XmlElement semanticZone = xmlDoc.CreateElement(xmlTags.Zone);

                semanticZone.SetAttribute(xmlTags.name, zone.Name);
                if (!zone.Color.IsEmpty)
                {
                    XmlElement color = xmlDoc.CreateElement(xmlTags.Color);
                    XmlUtils.WriteColorAttributes(color, zone.Color);
                    semanticZone.AppendChild(color);
                }
                // XmlConvert writes culture-independent numbers, which matches XmlConvert.ToSingle
                // on read.
                if (!Single.IsNegativeInfinity(zone.Low))
                {
                    semanticZone.SetAttribute(xmlTags.low, XmlConvert.ToString(zone.Low));
                }
                if (!Single.IsPositiveInfinity(zone.High))
                {
                    semanticZone.SetAttribute(xmlTags.high, XmlConvert.ToString(zone.High));
                }
                zones.AppendChild(semanticZone);
            }
            categoryNode.AppendChild(zones);
        }

        #endregion

        /// <summary>
        /// Low -inf with high +inf gives the All text, a -inf low gives Below high, a +inf high
        /// gives Above low, and anything else gives Range. Example: 120 to 140 formats Range with
        /// "120" and "140 " plus the BPM label, so the unit follows only the last value. A null
        /// zone yields an empty string.
        /// </summary>
        public static string RangeText(INamedLowHighZone zone)
        {
            if (zone != null)
            {
                string description = "";
                if (float.IsNegativeInfinity(zone.Low))
                {
                    if (float.IsPositiveInfinity(zone.High))
                    {
                        description = Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_All;
                    }
                    else
                    {
                        description = string.Format(Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_Below, RangeValueText(zone.High) + " " + ValueUnits);
                    }
                }
                else if (float.IsPositiveInfinity(zone.High))
                {
                    description = string.Format(Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_Above, RangeValueText(zone.Low) + " " + ValueUnits);
                }
                else
                {
                    description = string.Format(Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_Range, RangeValueText(zone.Low),
                        RangeValueText(zone.High) + " " + ValueUnits);
                }
                return description;
            }
            return "";
        }

        /// <summary>
        /// Infinities print as empty, and other values round to whole numbers, so 139.6 gives
        /// "140".
        /// </summary>
        public static string RangeValueText(float value)
        {
            if (float.IsPositiveInfinity(value) || float.IsNegativeInfinity(value))
            {
                return "";
            }
            return value.ToString("0");
        }

        public static string ValueUnits
        {
            get
            {
                return DravoVanSoftware.Common.Visuals.CommonResources.Text.LabelBPM;
            }
        }
		#region HeartRateZone()
		/// <summary>
		/// Builds five adjoining zones at 0, 120, 140, 160, 180 and open above on every read. Each
		/// step lightens the base color by a further 0.25 through ControlPaint.Light, and the names
		/// append 1 to 5 to the resource text.
		/// </summary>
		public static IList<INamedLowHighZone> DefaultZones
		{
            get
            {
                Color color = ZoneCategory.HeartRateZoneDefaultColor;
                IList<INamedLowHighZone> zones = new List<INamedLowHighZone>();
                zones.Add(new NamedLowHighZone(Properties.Resources.Data_HeartRateZone_DefaultZoneText + " 1", color,
                    0, 120));
                zones.Add(new NamedLowHighZone(Properties.Resources.Data_HeartRateZone_DefaultZoneText + " 2", ControlPaint.Light(color, .25f),
                    120, 140));
                zones.Add(new NamedLowHighZone(Properties.Resources.Data_HeartRateZone_DefaultZoneText + " 3", ControlPaint.Light(color, .50f),
                    140, 160));
                zones.Add(new NamedLowHighZone(Properties.Resources.Data_HeartRateZone_DefaultZoneText + " 4", ControlPaint.Light(color, .75f),
                    160, 180));
                zones.Add(new NamedLowHighZone(Properties.Resources.Data_HeartRateZone_DefaultZoneText + " 5", ControlPaint.Light(color, 1.0f),
                    180, float.PositiveInfinity));

				return zones;
			}
		}
		#endregion
	}
}
