/*
 * Speed zone categories, covering display text for zone bounds in the chosen speed or pace units,
 * default categories for running and cycling, a single catch-all zone list, and XML reading and
 * writing. Bounds are held as speed values, with infinity for an open end. RangeText and
 * RangeValueText format them through TextUtils.ToSpeedText and Speed.Label. The running and
 * cycling defaults choose their bands by comparing the current UI culture name with "en-US", and
 * the XML part keeps the same attribute layout and infinity rules as the heart-rate zones.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.Data
{
    internal class SpeedZone
    {
        /// <summary>
        /// Attribute and element names used by both ReadXml and WriteXml.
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

        /// <summary>
        /// For pace, lowBand takes zone.High and highBand takes zone.Low, and an infinite or zero
        /// highBand counts as open. Trace: the catch-all zone (-inf, +inf) gives All in speed
        /// units, but in pace it gives Above "0:00" because lowBand becomes +inf and highBand -inf.
        /// Walking from 0 to 1.78816 in pace gives lowBand 1.78816 and highBand 0, so it reads
        /// Above with that value. A null zone yields an empty string.
        /// </summary>
        public static string RangeText(INamedLowHighZone zone, DravoVanSoftware.Common.Data.Measurement.Speed.Units speedUnits,
            DravoVanSoftware.Common.Data.Measurement.Length speedLength)
        {
            if (zone != null)
            {
                string description = "";
                float lowBand = zone.Low;
                float highBand = zone.High;
                if (speedUnits == DravoVanSoftware.Common.Data.Measurement.Speed.Units.Pace)
                {
                    lowBand = zone.High;
                    highBand = zone.Low;
                }
                // float.IsInfinity tests both signs, unlike the heart-rate formatting, which
                // matters because the pace swap can move +inf into lowBand.
                if (float.IsInfinity(lowBand))
                {
                    if (float.IsInfinity(highBand) || highBand == 0)
                    {
                        // In pace units a range open at both ends is shown starting at 0:00
                        // instead of using the All text.
                        if (speedUnits == DravoVanSoftware.Common.Data.Measurement.Speed.Units.Pace)
                        {
							description = string.Format(Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_Above, "0:00");
                        }
                        else
                        {
							description = Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_All;
                        }
                    }
                    else
                    {
                        // Pace with only a finite highBand is shown as a range from 0:00 up to it
                        // rather than as Below.
                        if (speedUnits == DravoVanSoftware.Common.Data.Measurement.Speed.Units.Pace)
                        {
							description = string.Format(Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_Range, "0:00", TextUtils.ToSpeedText(highBand, TimeSpan.FromSeconds(1), speedUnits, speedLength)
                                + " " + DravoVanSoftware.Common.Data.Measurement.Speed.Label(speedUnits, speedLength, false));
                        }
                        else
                        {
							description = string.Format(Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_Below, TextUtils.ToSpeedText(highBand, TimeSpan.FromSeconds(1), speedUnits, speedLength)
                                + " " + DravoVanSoftware.Common.Data.Measurement.Speed.Label(speedUnits, speedLength, false));
                        }
                    }
                }
                else
                {
                    // In speed units a zone from 0 to infinity lands here and reads as Above with
                    // 0 formatted.
                    if (float.IsInfinity(highBand) || highBand == 0)
                    {
						description = string.Format(Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_Above, TextUtils.ToSpeedText(lowBand, TimeSpan.FromSeconds(1), speedUnits, speedLength)
                            + " " + DravoVanSoftware.Common.Data.Measurement.Speed.Label(speedUnits, speedLength, false));
                    }
                    else
                    {
						// With both bounds finite, the unit label follows only the second value.
						description = string.Format(Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_Range, TextUtils.ToSpeedText(lowBand, TimeSpan.FromSeconds(1), speedUnits, speedLength),
                            TextUtils.ToSpeedText(highBand, TimeSpan.FromSeconds(1), speedUnits, speedLength) + " " + DravoVanSoftware.Common.Data.Measurement.Speed.Label(speedUnits, speedLength, false));
                    }
                }
                return description;
            }
            return "";
        }

        /// <summary>
        /// Returns empty for infinities and for zero, so a zero bound prints as blank. Other values
        /// go to ToSpeedText with a one-second TimeSpan, the same call RangeText makes.
        /// </summary>
        public static string RangeValueText(float value, DravoVanSoftware.Common.Data.Measurement.Speed.Units speedUnits,
            DravoVanSoftware.Common.Data.Measurement.Length speedLength)
        {
            if (float.IsPositiveInfinity(value) || float.IsNegativeInfinity(value) || value == 0)
            {
                return "";
            }
            return TextUtils.ToSpeedText(value, TimeSpan.FromSeconds(1), speedUnits, speedLength);
        }

        /// <summary>
        /// Builds a new category on every read with three contiguous zones: walking from 0,
        /// jogging, and running open above.
        /// </summary>
        public static ZoneCategory DefaultRunningCategory
        {
            get
            {
                ZoneCategory category = new ZoneCategory(Properties.Resources.Data_ActivityCategory_MyActivities_Running_Name);

                // Add default running speed zone bands
                Color color = ZoneCategory.SpeedZoneDefaultColor;
                // The name must equal "en-US" exactly, so any other culture, including other
                // English ones such as en-GB, takes the second set of bounds.
                if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name == "en-US")
                {
                    category.Zones.Add(new NamedLowHighZone(Properties.Resources.Data_SpeedZone_Walking_Text, color, 0f, 1.78816f));
                    category.Zones.Add(new NamedLowHighZone(Properties.Resources.Data_SpeedZone_Jogging_Text, ControlPaint.Light(color, .5f),
                        1.78816f, 2.68224f));
                    category.Zones.Add(new NamedLowHighZone(Properties.Resources.Data_SpeedZone_Running_Text, ControlPaint.Light(color, 1.0f),
                        2.68224f, float.PositiveInfinity));
                }
                else
                {
                    category.Zones.Add(new NamedLowHighZone(Properties.Resources.Data_SpeedZone_Walking_Text, color, 0f, 1.8518518f));
                    category.Zones.Add(new NamedLowHighZone(Properties.Resources.Data_SpeedZone_Jogging_Text, ControlPaint.Light(color, .5f), 1.8518518f, 2.7777777f));
                    category.Zones.Add(new NamedLowHighZone(Properties.Resources.Data_SpeedZone_Running_Text, ControlPaint.Light(color, 1.0f), 2.7777777f, float.PositiveInfinity));
                }

                return category;
            }
        }

        /// <summary>
        /// Four contiguous zones run from 0 to open above. The en-US bounds are 10, 15 and 20
        /// multiplied by 0.44704 (10 × 0.44704 = 4.4704), and the other bounds are 15, 25 and 35
        /// divided by 3.6 (15 / 3.6 ≈ 4.1667). Colors lighten by 0.33, 0.66 and 1.0.
        /// </summary>
        public static ZoneCategory DefaultCyclingCategory
        {
            get
            {
                ZoneCategory category = new ZoneCategory(Properties.Resources.Data_ActivityCategory_MyActivities_Cycling_Name);
                Color color = ZoneCategory.SpeedZoneDefaultColor;
                if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name == "en-US")
                {
                    category.Zones.Add(new NamedLowHighZone(Properties.Resources.Data_SpeedZone_DefaultZoneText + " 1", color, 0f, 10.0f*0.44704f));
                    category.Zones.Add(new NamedLowHighZone(Properties.Resources.Data_SpeedZone_DefaultZoneText + " 2", ControlPaint.Light(color, .33f),
                        10.0f*0.44704f, 15.0f*0.44704f));
                    category.Zones.Add(new NamedLowHighZone(Properties.Resources.Data_SpeedZone_DefaultZoneText + " 3", ControlPaint.Light(color, .66f),
                        15.0f * 0.44704f, 20.0f * 0.44704f));
                    category.Zones.Add(new NamedLowHighZone(Properties.Resources.Data_SpeedZone_DefaultZoneText + " 4", ControlPaint.Light(color, 1.0f),
                        20f*0.44704f, float.PositiveInfinity));
                }
                else
                {
                    category.Zones.Add(new NamedLowHighZone(Properties.Resources.Data_SpeedZone_DefaultZoneText + " 1", color, 0, 15.0f / 3.6f));
                    category.Zones.Add(new NamedLowHighZone(Properties.Resources.Data_SpeedZone_DefaultZoneText + " 2", ControlPaint.Light(color, .33f),
                        15.0f / 3.6f, 25.0f / 3.6f));
                    category.Zones.Add(new NamedLowHighZone(Properties.Resources.Data_SpeedZone_DefaultZoneText + " 3", ControlPaint.Light(color, .66f),
                        25.0f / 3.6f, 35.0f / 3.6f));
                    category.Zones.Add(new NamedLowHighZone(Properties.Resources.Data_SpeedZone_DefaultZoneText + " 4", ControlPaint.Light(color, 1.0f),
                        35.0f / 3.6f, float.PositiveInfinity));
                }

                return category;
            }
        }

		/// <summary>
		/// A single zone spanning negative to positive infinity, so every value falls in it.
		/// RangeText shows it as All for speed and as Above 0:00 for pace.
		/// </summary>
		public static IList<INamedLowHighZone> DefaultZones
		{
			get
			{
				IList<INamedLowHighZone> categoryZones = new List<INamedLowHighZone>();

				// Add one zone covering all values
				NamedLowHighZone defaultSpeedZone = new NamedLowHighZone(Properties.Resources.Data_SpeedZone_DefaultZoneText,
					ZoneCategory.SpeedZoneDefaultColor, Single.NegativeInfinity, Single.PositiveInfinity);

				categoryZones.Add(defaultSpeedZone);

				return categoryZones;
			}
		}

        #region Xml Serialization

        /// <summary>
        /// Returns null unless name and referenceId are non-empty, and the nsmgr must define the ns
        /// prefix. A zone that fails to parse is dropped without stopping the rest.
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
                    try
                    {
                        string name = zoneNode.GetAttribute(xmlTags.name);
                        Color color = XmlUtils.ReadColorAttributes(zoneNode.SelectSingleNode("ns:Color", nsmgr), Color.Empty);

                        // Missing low or high attributes become open bounds, which WriteXml
                        // produces by leaving infinite values out.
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
        /// The foreach casts each zone to NamedLowHighZone, so another zone type in the category
        /// would throw. An empty Color gets no Color element.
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
                // Zero is written as low="0", because only infinities are omitted.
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
    }
}
