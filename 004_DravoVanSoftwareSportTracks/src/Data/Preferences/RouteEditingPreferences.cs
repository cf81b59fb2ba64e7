/*
 * Holds the route editor's autoroute and time-extension choices and saves them as attributes of
 * one XML element. WriteXml writes all six attributes under the names in xmlTags, and ReadXml
 * reads the same names back, passing each field's current value as the fallback. A node missing
 * some attributes therefore leaves those fields as they were. Call ReadXml after construction to
 * replace the defaults with saved values.
 */
using System.Xml;
using DravoVanSoftware.SportTracks.Services.Google;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Data.Preferences
{
    /// <summary>
    /// Choices of the route map's edit mode that are kept between runs: how a route is extended
    /// (following roads through the directions service, on which side, with times).
    /// </summary>
    public class RouteEditingPreferences
    {
        public enum ExtendFromTypes
        {
            None,
            Start,
            Finish
        }

        public enum AutorouteRoadSides
        {
            Left,
            Center,
            Right
        }

        /// <summary>
        /// These names are used both to write and to read; renaming one means a value saved under
        /// the old name is no longer found and the field keeps its current value.
        /// </summary>
        private static class xmlTags
        {
            public const string doAutoroute = "doAutoroute";
            public const string autorouteMode = "autorouteMode";
            public const string autorouteRoadSide = "autorouteRoadSide";
            public const string autorouteSideDistanceMeters = "autorouteSideDistanceMeters";
            public const string doExtendTime = "doExtendTime";
            public const string extendTimeMetersPerSecond = "extendTimeMetersPerSecond";
        }

        /// <summary>
        /// Defaults before any read: no autorouting, walking mode, the center of the road with no
        /// side offset, no time extension, and 3 metres per second.
        /// </summary>
        private bool doAutoroute = false;
        private DirectionService.Mode autorouteMode = DirectionService.Mode.Walking;
        private AutorouteRoadSides autorouteRoadSide = AutorouteRoadSides.Center;
        private float autorouteSideDistanceMeters = 0;
        private bool doExtendTime = false;
        private double extendTimeMetersPerSecond = 3;

        public bool DoAutoroute
        {
            get { return doAutoroute; }
            set { doAutoroute = value; }
        }

        public DirectionService.Mode AutorouteMode
        {
            get { return autorouteMode; }
            set { autorouteMode = value; }
        }

        public AutorouteRoadSides AutorouteRoadSide
        {
            get { return autorouteRoadSide; }
            set { autorouteRoadSide = value; }
        }

        public float AutorouteSideDistanceMeters
        {
            get { return autorouteSideDistanceMeters; }
            set { autorouteSideDistanceMeters = value; }
        }

        public bool DoExtendTime
        {
            get { return doExtendTime; }
            set { doExtendTime = value; }
        }

        public double ExtendTimeMetersPerSecond
        {
            get { return extendTimeMetersPerSecond; }
            set { extendTimeMetersPerSecond = value; }
        }

        /// <summary>
        /// Missing attributes keep the current values.
        /// </summary>
        public void ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
        {
            // Each reader returns the attribute's value when present and otherwise the value
            // passed in, here the field itself.
            doAutoroute = XmlUtils.ReadAttrib(node, xmlTags.doAutoroute, doAutoroute);
            // The enum readers take the current value as their fallback too.
            autorouteMode = XmlUtils.ReadEnumAttrib(node, xmlTags.autorouteMode, autorouteMode);
            autorouteRoadSide = XmlUtils.ReadEnumAttrib(node, xmlTags.autorouteRoadSide, autorouteRoadSide);
            autorouteSideDistanceMeters = XmlUtils.ReadFloatAttrib(node, xmlTags.autorouteSideDistanceMeters, autorouteSideDistanceMeters);
            doExtendTime = XmlUtils.ReadAttrib(node, xmlTags.doExtendTime, doExtendTime);
            extendTimeMetersPerSecond = XmlUtils.ReadAttrib(node, xmlTags.extendTimeMetersPerSecond, extendTimeMetersPerSecond);
        }

        public void WriteXml(XmlDocument xmlDoc, XmlElement node)
        {
            // XmlConvert writes culture-independent text ("true"/"false", numbers with a dot), so
            // a file written under one locale reads back the same under another.
            node.SetAttribute(xmlTags.doAutoroute, XmlConvert.ToString(doAutoroute));
            // Enums are written by member name through ToString, so renaming an enum member
            // changes the text that is saved.
            node.SetAttribute(xmlTags.autorouteMode, autorouteMode.ToString());
            node.SetAttribute(xmlTags.autorouteRoadSide, autorouteRoadSide.ToString());
            node.SetAttribute(xmlTags.autorouteSideDistanceMeters, XmlConvert.ToString(autorouteSideDistanceMeters));
            node.SetAttribute(xmlTags.doExtendTime, XmlConvert.ToString(doExtendTime));
            node.SetAttribute(xmlTags.extendTimeMetersPerSecond, XmlConvert.ToString(extendTimeMetersPerSecond));
        }
    }
}
