/*
 * Describes a named color scheme for Windows Forms controls, identified by a string reference id.
 * Eight built-in schemes come from static properties that build a fresh instance on every call,
 * and a static array collects them once. IsSystemTheme and Reset treat a theme as built-in only
 * when its reference id matches one in that array. CopyTheme duplicates the name and colors under
 * a new random id. ReadXml and WriteXml load and save the name and id as attributes and each color
 * as a child element.
 */
using System.Drawing;
using System;
using System.Xml;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.UI
{
    /// <summary>
    /// A base type for all applications's themes.  This theme implementation
    /// only works with Windows.Forms
    /// </summary>
    class Theme : ITheme
    {
        #region private var

        /// <summary>
        /// Text form of a Guid. It is the only identity IsSystemTheme and Reset look at, and
        /// ReadXml overwrites it.
        /// </summary>
        string referenceId;
        string name;
        /// <summary>
        /// Each Color field holds Color.Empty until a setter, a built-in initializer or ReadXml
        /// assigns it.
        /// </summary>
        Color border;
        Color control;
        Color controlText;
        Color highlight;
        Color highlightText;
        Color mainHeader;
        Color mainHeaderText;
        Color selected;
        Color selectedText;
        Color subHeader;
        Color subHeaderText;
        Color window;

        #endregion

        #region Public Construction

        /// <summary>
        /// Gives the theme a new random id, so it matches no built-in theme unless the id is later
        /// replaced, as the built-in initializers and ReadXml do. The name and all colors stay
        /// unset.
        /// </summary>
        public Theme()
        {
            referenceId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Available to derived types. Stores the given Guid's text as the id instead of generating
        /// one.
        /// </summary>
        protected Theme(Guid id)
        {
            referenceId = id.ToString();
        }

        /// <summary>
        /// Returns Name, which is null on a theme made by the public constructor until a name is
        /// set or read.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        #endregion

        #region Public definition

        /// <summary>
        /// The theme's unique id number to identify the theme
        /// </summary>
        public string ReferenceId
        {
            get { return referenceId; }
        }

        /// <summary>
        /// Unlike the XML tags below, these strings match the C# property names.
        /// </summary>
        public class PropertyName
        {
            public const string Name = "Name";
            public const string Border = "Border";
            public const string Control = "Control";
            public const string ControlText = "ControlText";
            public const string Highlight = "Highlight";
            public const string HighlightText = "HighlightText";
            public const string MainHeader = "MainHeader";
            public const string MainHeaderText = "MainHeaderText";
            public const string Selected = "Selected";
            public const string SelectedText = "SelectedText";
            public const string SubHeader = "SubHeader";
            public const string SubHeaderText = "SubHeaderText";
            public const string Window = "Window";
        }

        /// <summary>
        /// Gets or sets the theme display name.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets or sets the border color for the theme
        /// </summary>
        public Color Border
        {
            get { return border; }
            set { border = value; }
        }

        /// <summary>
        /// Gets or sets the control color for the theme
        /// </summary>
        public Color Control
        {
            get { return control; }
            set { control = value; }
        }

        /// <summary>
        /// Gets or sets the control text color for the theme
        /// </summary>
        public Color ControlText
        {
            get { return controlText; }
            set { controlText = value; }
        }

        /// <summary>
        /// Gets or sets the highlight color for the theme
        /// </summary>
        public Color Highlight
        {
            get { return highlight; }
            set { highlight = value; }
        }

        /// <summary>
        /// Gets or sets the highlight text color for the theme
        /// </summary>
        public Color HighlightText
        {
            get { return highlightText; }
            set { highlightText = value; }
        }

        /// <summary>
        /// Gets or sets the main header color for the theme
        /// </summary>
        public Color MainHeader
        {
            get { return mainHeader; }
            set { mainHeader = value; }
        }

        /// <summary>
        /// Gets or sets the main header text color for the theme
        /// </summary>
        public Color MainHeaderText
        {
            get { return mainHeaderText; }
            set { mainHeaderText = value; }
        }

        /// <summary>	
        /// Gets or sets the selected color for the theme
        /// </summary>
        public Color Selected
        {
            get { return selected; }
            set { selected = value; }
        }

        /// <summary>
        /// Gets or sets the selected text color for the theme
        /// </summary>
        public Color SelectedText
        {
            get { return selectedText; }
            set { selectedText = value; }
        }

        /// <summary>
        /// Gets or sets the sub header color for the theme
        /// </summary>
        public Color SubHeader
        {
            get { return subHeader; }
            set { subHeader = value; }
        }

        /// <summary>
        /// Gets or sets the sub header text color for the theme
        /// </summary>
        public Color SubHeaderText
        {
            get { return subHeaderText; }
            set { subHeaderText = value; }
        }

        /// <summary>
        /// Gets or sets the window color for the theme
        /// </summary>
        public Color Window
        {
            get { return window; }
            set { window = value; }
        }

        /// <summary>
        /// Gets a list of the system default themes.  These are not
        /// editable.
        /// </summary>
        /// <value>The system themes.</value>
        public static Theme[] SystemThemes
        {
            // Returns the shared array itself, so every caller sees the same instances that
            // IsSystemTheme and Reset read.
            get { return systemThemes; }
        }

        /// <summary>
        /// Gets the list of the default themes.
        /// </summary>
        public static Theme[] DefaultThemes
        {
            // Returns the same array as SystemThemes.
            get { return systemThemes; }
        }

        /// <summary>
        /// Filled once during class initialisation by calling each built-in property. Each call
        /// builds a new Theme, so these objects are distinct from any later result of WindowsBlue
        /// and the rest, and comparisons must use ReferenceId rather than object identity. The
        /// order here is the order SystemThemes returns.
        /// </summary>
        private static Theme[] systemThemes =
        {
            WindowsBlue,
            WindowsOlive,
            Aire,
            Stone,
            Aqua,
            Heather,
            Citrus,
            Daisy,
        };

        /// <summary>
        /// Copy constructor to create new theme instance.
        /// </summary>
        public Theme CopyTheme()
        {
            // The public constructor gives the copy a fresh random id. IsSystemTheme is therefore
            // false for the copy, and Reset leaves it unchanged and returns false, even when the
            // source was a built-in theme.
            Theme theme = new Theme();
            theme.Name = Name;
            theme.Border = Border;
            theme.Control = Control;
            theme.ControlText = ControlText;
            theme.Highlight = Highlight;
            theme.HighlightText = HighlightText;
            theme.MainHeader = MainHeader;
            theme.MainHeaderText = MainHeaderText;
            theme.Selected = Selected;
            theme.SelectedText = SelectedText;
            theme.SubHeader = SubHeader;
            theme.SubHeaderText = SubHeaderText;
            theme.Window = Window;

            return theme;
        }

        /// <summary>
        /// Searches the built-in array in order and stops at the first theme with a matching id.
        /// </summary>
        public bool IsSystemTheme
        {
            get 
            {
                foreach (Theme theme in SystemThemes)
                {
                    // string.Equals is ordinal and case-sensitive. An id read from XML must match
                    // the lowercase hyphenated text that Guid.ToString produced for the built-in
                    // theme exactly.
                    if (this.ReferenceId.Equals(theme.ReferenceId))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Copies the name and every color from the built-in theme with the same reference id and
        /// returns true. For any other id it changes nothing and returns false. For example, a
        /// theme loaded from XML whose id equals Aqua's gets Aqua's original colors back, even if
        /// they were edited.
        /// </summary>
        public bool Reset()
        {
            foreach (Theme theme in SystemThemes)
            {
                if (this.ReferenceId.Equals(theme.ReferenceId))
                {
                    // The id is not copied, because the match already proves it is equal.
                    this.Name = theme.Name;
                    this.Border = theme.Border;
                    this.Control = theme.Control;
                    this.ControlText = theme.ControlText;
                    this.Highlight = theme.Highlight;
                    this.HighlightText = theme.HighlightText;
                    this.MainHeader = theme.MainHeader;
                    this.MainHeaderText = theme.MainHeaderText;
                    this.Selected = theme.Selected;
                    this.SelectedText = theme.SelectedText;
                    this.SubHeader = theme.SubHeader;
                    this.SubHeaderText = theme.SubHeaderText;
                    this.Window = theme.Window;
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Default colorsets

        /// <summary>
        /// Builds a new instance on every call. The public constructor first creates a random id,
        /// and the object initializer then replaces it with this fixed Guid's text. Every
        /// WindowsBlue instance therefore shares one id and is recognised as a system theme.
        /// </summary>
        public static Theme WindowsBlue
        {
            get
            {
                return new Theme()
                {
                    referenceId = new Guid("4918c01a-7d89-4dc0-8b75-7ca6950a21e9").ToString(),
                    name = "Windows (Blue)",
                    border = Color.LightSteelBlue,
                    control = Color.FromArgb(236, 233, 216),
                    controlText = Color.Black,
                    highlight = Color.FromArgb(241, 239, 226),
                    highlightText = Color.Black,
                    mainHeader = Color.FromArgb(0, 84, 227),
                    mainHeaderText = Color.White,
                    selected = Color.FromArgb(49, 106, 197),
                    selectedText = Color.White,
                    subHeader = Color.FromArgb(155, 189, 244),
                    subHeaderText = Color.Black,
                    window = Color.FromArgb(252, 250, 245),
                };
            }
        }

        /// <summary>
        /// Same construction as WindowsBlue with a different fixed id. The order of assignments in
        /// an object initializer does not matter here, since each one sets a separate field.
        /// </summary>
        public static Theme WindowsOlive
        {
            get
            {
                return new Theme()
                {
                    referenceId = new Guid("ab1468b0-6222-441e-8e3a-47319880c35b").ToString(),
                    name = "Windows (Olive)",
                    border = Color.FromArgb(139, 161, 105),
                    control = Color.FromArgb(236, 233, 216),
                    controlText = Color.Black,
                    highlight = Color.FromArgb(241, 239, 226),
                    highlightText = Color.Black,
                    mainHeader = Color.FromArgb(139, 161, 105),
                    mainHeaderText = Color.White,
                    subHeader = Color.FromArgb(212, 214, 176),
                    subHeaderText = Color.Black,
                    selected = Color.FromArgb(147, 160, 112),
                    selectedText = Color.White,
                    window = Color.FromArgb(252, 250, 245),
                };
            }
        }

        /// <summary>
        /// The fixed id, not the display name, is what links a saved or copied-by-XML theme to this
        /// preset in IsSystemTheme and Reset.
        /// </summary>
        public static Theme Aqua
        {
            get
            {
                return new Theme()
                {
                    referenceId = new Guid("9e1c9f10-5ba3-438c-ac1f-8216475049e1").ToString(),
                    name = "Aqua",
                    border = Color.LightSteelBlue,
                    control = Color.FromArgb(222, 224, 226),
                    controlText = Color.Black,
                    highlight = Color.FromArgb(156, 228, 252),
                    highlightText = Color.Black,
                    mainHeader = Color.FromArgb(112, 170, 243),
                    mainHeaderText = Color.Black,
                    selected = Color.FromArgb(130, 183, 249),
                    selectedText = Color.Black,
                    subHeader = Color.FromArgb(183, 183, 183),
                    subHeaderText = Color.White,
                    window = Color.FromArgb(237, 237, 237),
                };
            }
        }

        /// <summary>
        /// Color.FromArgb with three arguments sets alpha to 255, so every preset color here is
        /// fully opaque.
        /// </summary>
        public static Theme Heather
        {
            get
            {
                return new Theme()
                {
                    referenceId = new Guid("74212820-5e0a-4584-ba8c-2d4bb34236db").ToString(),
                    name = "Heather",
                    border = Color.FromArgb(117, 181, 119),
                    control = Color.FromArgb(222, 230, 221),
                    controlText = Color.Black,
                    highlight = Color.FromArgb(227, 233, 210),
                    highlightText = Color.Black,
                    mainHeader = Color.FromArgb(44, 101, 45),
                    mainHeaderText = Color.White,
                    subHeader = Color.FromArgb(142, 196, 142),
                    subHeaderText = Color.Black,
                    selected = Color.FromArgb(163, 179, 205),
                    selectedText = Color.Black,
                    window = Color.FromArgb(241, 248, 241),
                };
            }
        }

        /// <summary>
        /// Same pattern as the other presets with its own fixed id. Unlike most presets, the main
        /// header text uses a custom color rather than Black or White.
        /// </summary>
        public static Theme Daisy
        {
            get
            {
                return new Theme()
                {
                    referenceId = new Guid("9656e5f3-d4d7-484f-bcbc-84d3a6fc7cbf").ToString(),
                    name = "Daisy",
                    border = Color.FromArgb(255, 193, 225),
                    control = Color.FromArgb(232, 224, 235),
                    controlText = Color.Black,
                    highlight = Color.FromArgb(191, 176, 204),
                    highlightText = Color.Black,
                    mainHeader = Color.FromArgb(255, 193, 225),
                    mainHeaderText = Color.FromArgb(245, 35, 146),
                    subHeader = Color.FromArgb(251, 142, 200),
                    subHeaderText = Color.Black,
                    selected = Color.FromArgb(244, 136, 176),
                    selectedText = Color.Black,
                    window = Color.FromArgb(255, 240, 255),
                };
            }
        }

        /// <summary>
        /// Built the same way as the other presets. Border and sub header share the same color,
        /// (133, 131, 106).
        /// </summary>
        public static Theme Stone
        {
            get
            {
                return new Theme()
                {
                    referenceId = new Guid("3f2e70fe-948a-4333-823b-0a743826a780").ToString(),
                    name = "Stone",
                    border = Color.FromArgb(133, 131, 106),
                    control = Color.FromArgb(183, 181, 158),
                    controlText = Color.Black,
                    highlight = Color.FromArgb(128, 123, 102),
                    highlightText = Color.White,
                    mainHeader = Color.FromArgb(70, 71, 58),
                    mainHeaderText = Color.FromArgb(218, 217, 205),
                    subHeader = Color.FromArgb(133, 131, 106),
                    subHeaderText = Color.White,
                    selected = Color.FromArgb(99, 100, 86),
                    selectedText = Color.White,
                    window = Color.FromArgb(208, 209, 203),
                };
            }
        }

        /// <summary>
        /// Built the same way as the other presets. Several text colors here are custom values
        /// rather than Black or White.
        /// </summary>
        public static Theme Citrus
        {
            get
            {
                return new Theme()
                {
                    referenceId = new Guid("275c17b6-ab9d-4888-8061-19908f39372a").ToString(),
                    name = "Citrus",
                    border = Color.FromArgb(168, 147, 169),
                    control = Color.FromArgb(210, 213, 219),
                    controlText = Color.Black,
                    highlight = Color.FromArgb(255, 201, 191),
                    highlightText = Color.FromArgb(191, 0, 0),
                    mainHeader = Color.FromArgb(206, 250, 103),
                    mainHeaderText = Color.FromArgb(48, 100, 0),
                    subHeader = Color.FromArgb(248, 171, 67),
                    subHeaderText = Color.FromArgb(255, 247, 230),
                    selected = Color.FromArgb(253, 249, 157),
                    selectedText = Color.Black,
                    window = Color.FromArgb(235, 232, 238),
                };
            }
        }

        /// <summary>
        /// Uses named colors such as Color.White and Color.Silver. System.Drawing.Color equality
        /// also compares the name, so Color.White does not Equal Color.FromArgb(255, 255, 255) even
        /// though both draw alike.
        /// </summary>
        public static Theme Aire
        {
            get
            {
                return new Theme()
                {
                    referenceId = new Guid("7e809db0-3005-4bcc-8e7c-aaff206c16db").ToString(),
                    name = "Aire",
                    border = Color.Silver,
                    control = Color.FromArgb(240, 240, 240),
                    controlText = Color.Black,
                    highlight = Color.FromArgb(220, 242, 200),
                    highlightText = Color.Black,
                    mainHeader = Color.FromArgb(32, 29, 101),
                    mainHeaderText = Color.White,
                    subHeader = Color.FromArgb(219, 230, 238),
                    subHeaderText = Color.Black,
                    selected = Color.FromArgb(171, 218, 252),
                    selectedText = Color.FromArgb(38, 0, 66),
                    window = Color.White,
                };
            }
        }

        #endregion

        #region Xml Parsing

        /// <summary>
        /// referenceId and name are attributes of the theme element, and the remaining strings are
        /// child element names. WriteXml writes the two attributes with literal strings that equal
        /// these, so renaming a tag here does not change what is written.
        /// </summary>
        private class xmlTags
        {
            public const string referenceId = "referenceId";
            public const string name = "name";
            public const string WindowColor = "WindowColor";
            public const string BorderColor = "BorderColor";
            public const string ControlColor = "ControlColor";
            public const string ControlTextColor = "ControlTextColor";
            public const string MainHeaderColor = "MainHeaderColor";
            public const string MainHeaderTextColor = "MainHeaderTextColor";
            public const string SubHeaderColor = "SubHeaderColor";
            public const string SubHeaderTextColor = "SubHeaderTextColor";
            public const string SelectedColor = "SelectedColor";
            public const string SelectedTextColor = "SelectedTextColor";
            public const string HighlightColor = "HighlightColor";
            public const string HighlightTextColor = "HighlightTextColor";
        }

        /// <summary>
        /// Overwrites this theme's id, name and all twelve colors from node, so the instance takes
        /// on the saved identity. A saved id equal to a built-in one makes IsSystemTheme true.
        /// Child lookups use the prefix ns, which nsmgr must define for the XPath to evaluate. It
        /// returns true on every path that does not throw.
        /// </summary>
        public bool ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
        {
            // GetAttribute yields an empty string when the attribute is missing, so such a theme
            // ends up with an empty id rather than keeping its random one.
            referenceId = node.GetAttribute(xmlTags.referenceId);
            name = node.GetAttribute(xmlTags.name);
            // SelectSingleNode returns null when the child element is absent. Each call hands that
            // result and a second color argument to XmlUtils.ReadColorAttributes; for the window
            // this is the same color the Windows presets use.
            window = XmlUtils.ReadColorAttributes(node.SelectSingleNode("ns:" + xmlTags.WindowColor, nsmgr), Color.FromArgb(252, 250, 245));
            border = XmlUtils.ReadColorAttributes(node.SelectSingleNode("ns:" + xmlTags.BorderColor, nsmgr), Color.FromArgb(64, 64, 64));
            // Several second arguments are KnownColor system colors, which resolve to the current
            // Windows color settings of the machine.
            control = XmlUtils.ReadColorAttributes(node.SelectSingleNode("ns:" + xmlTags.ControlColor, nsmgr), Color.FromKnownColor(KnownColor.Control));
            controlText = XmlUtils.ReadColorAttributes(node.SelectSingleNode("ns:" + xmlTags.ControlTextColor, nsmgr), Color.Black);
            mainHeader = XmlUtils.ReadColorAttributes(node.SelectSingleNode("ns:" + xmlTags.MainHeaderColor, nsmgr), Color.FromKnownColor(KnownColor.ActiveCaption));
            mainHeaderText = XmlUtils.ReadColorAttributes(node.SelectSingleNode("ns:" + xmlTags.MainHeaderTextColor, nsmgr), Color.Black);
            subHeader = XmlUtils.ReadColorAttributes(node.SelectSingleNode("ns:" + xmlTags.SubHeaderColor, nsmgr), Color.FromKnownColor(KnownColor.InactiveCaption));
            subHeaderText = XmlUtils.ReadColorAttributes(node.SelectSingleNode("ns:" + xmlTags.SubHeaderTextColor, nsmgr), Color.Black);
            selected = XmlUtils.ReadColorAttributes(node.SelectSingleNode("ns:" + xmlTags.SelectedColor, nsmgr), Color.FromKnownColor(KnownColor.Highlight));
            selectedText = XmlUtils.ReadColorAttributes(node.SelectSingleNode("ns:" + xmlTags.SelectedTextColor, nsmgr), Color.Black);
            highlight = XmlUtils.ReadColorAttributes(node.SelectSingleNode("ns:" + xmlTags.HighlightColor, nsmgr), Color.FromKnownColor(KnownColor.ControlLight));
            highlightText = XmlUtils.ReadColorAttributes(node.SelectSingleNode("ns:" + xmlTags.HighlightTextColor, nsmgr), Color.Black);
            return true;
        }

        /// <summary>
        /// Writes the name and id as attributes and appends one child element per color, in this
        /// order. Calling it twice on the same node appends a second set of color elements, because
        /// nothing already there is removed.
        /// </summary>
        public void WriteXml (XmlDocument xmlDoc, XmlElement node)
        {
            node.SetAttribute("name", Name);
            node.SetAttribute("referenceId", ReferenceId);
            WriteColorXml(xmlDoc, node, xmlTags.WindowColor, Window);
            WriteColorXml(xmlDoc, node, xmlTags.BorderColor, Border);
            WriteColorXml(xmlDoc, node, xmlTags.ControlColor, Control);
            WriteColorXml(xmlDoc, node, xmlTags.ControlTextColor, ControlText);
            WriteColorXml(xmlDoc, node, xmlTags.MainHeaderColor, MainHeader);
            WriteColorXml(xmlDoc, node, xmlTags.MainHeaderTextColor, MainHeaderText);
            WriteColorXml(xmlDoc, node, xmlTags.SubHeaderColor, SubHeader);
            WriteColorXml(xmlDoc, node, xmlTags.SubHeaderTextColor, SubHeaderText);
            WriteColorXml(xmlDoc, node, xmlTags.SelectedColor, Selected);
            WriteColorXml(xmlDoc, node, xmlTags.SelectedTextColor, SelectedText);
            WriteColorXml(xmlDoc, node, xmlTags.HighlightColor, Highlight);
            WriteColorXml(xmlDoc, node, xmlTags.HighlightTextColor, HighlightText);
        }

        /// <summary>
        /// Creates the element through xmlDoc without a namespace argument.
        /// XmlUtils.WriteColorAttributes then fills its attributes from the color before the
        /// element is appended under the theme element.
        /// </summary>
        void WriteColorXml (XmlDocument xmlDoc, XmlNode themeNode, string xmlTag, Color color)
        {
            XmlElement colorNode = xmlDoc.CreateElement(xmlTag);
            XmlUtils.WriteColorAttributes(colorNode, color);
            themeNode.AppendChild(colorNode);
        }
        #endregion
    }
}
