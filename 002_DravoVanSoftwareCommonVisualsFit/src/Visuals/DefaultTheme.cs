using System.Drawing;

namespace DravoVanSoftware.Common.Visuals
{
    /// <summary>
    /// The theme controls paint with until they are given one: system colours.
    /// </summary>
    public class DefaultTheme : ITheme
    {
        private static readonly DefaultTheme instance = new DefaultTheme();

        /// <summary>
        /// Returns the theme given, or the default theme when it is null.
        /// </summary>
        public static ITheme Instance(ITheme theme)
        {
            return theme ?? instance;
        }

        public string ReferenceId { get { return "00000000-0000-0000-0000-000000000000"; } }
        public string Name { get { return "Default"; } }
        public Color Border { get { return SystemColors.ControlDark; } }
        public Color Control { get { return SystemColors.Control; } }
        public Color ControlText { get { return SystemColors.ControlText; } }
        public Color Highlight { get { return SystemColors.ControlLight; } }
        public Color HighlightText { get { return SystemColors.ControlText; } }
        public Color MainHeader { get { return SystemColors.ActiveCaption; } }
        public Color MainHeaderText { get { return SystemColors.ActiveCaptionText; } }
        public Color Selected { get { return SystemColors.Highlight; } }
        public Color SelectedText { get { return SystemColors.HighlightText; } }
        public Color SubHeader { get { return SystemColors.InactiveCaption; } }
        public Color SubHeaderText { get { return SystemColors.InactiveCaptionText; } }
        public Color Window { get { return SystemColors.Window; } }
    }
}
