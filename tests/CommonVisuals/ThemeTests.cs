/*
 * Checks that themed controls take their colours from the ITheme handed to ThemeChanged, and that
 * shared images and strings load from the library. A test theme with a different colour for every
 * property makes a swapped mapping visible. The banner's colour is read by rendering it off screen
 * into a bitmap and sampling one pixel.
 */
using System.Drawing;
using DravoVanSoftware.Common.Visuals;
using Xunit;

namespace DravoVanSoftware.Tests.CommonVisuals
{
    using VisualsTextBox = DravoVanSoftware.Common.Visuals.TextBox;

    [Collection("CommonVisuals windows")]
    public class ThemeTests
    {
        /// <summary>
        /// No two colours are the same, so a control that picks the wrong property fails its
        /// assertion instead of matching by chance.
        /// </summary>
        private class TestTheme : ITheme
        {
            public string ReferenceId { get { return "test"; } }
            public string Name { get { return "Test"; } }
            public Color Border { get { return Color.FromArgb(1, 2, 3); } }
            public Color Control { get { return Color.FromArgb(4, 5, 6); } }
            public Color ControlText { get { return Color.FromArgb(7, 8, 9); } }
            public Color Highlight { get { return Color.FromArgb(10, 11, 12); } }
            public Color HighlightText { get { return Color.FromArgb(13, 14, 15); } }
            public Color MainHeader { get { return Color.FromArgb(200, 30, 40); } }
            public Color MainHeaderText { get { return Color.White; } }
            public Color Selected { get { return Color.FromArgb(16, 17, 18); } }
            public Color SelectedText { get { return Color.FromArgb(19, 20, 21); } }
            public Color SubHeader { get { return Color.FromArgb(30, 160, 50); } }
            public Color SubHeaderText { get { return Color.Black; } }
            public Color Window { get { return Color.FromArgb(250, 240, 230); } }
        }

        /// <summary>
        /// Builds a 200 by 24 banner of the given style, applies the theme and paints it into a
        /// bitmap of the same size. The colour of one pixel is returned, which the test takes as
        /// the banner's background.
        /// </summary>
        private static Color BannerColor(ActionBanner.BannerStyle style, ITheme theme)
        {
            using (ActionBanner banner = new ActionBanner())
            using (Bitmap bitmap = new Bitmap(200, 24))
            {
                banner.Size = new Size(200, 24);
                banner.Style = style;
                banner.ThemeChanged(theme);
                // DrawToBitmap paints the control without showing any window.
                banner.DrawToBitmap(bitmap, new Rectangle(0, 0, 200, 24));
                // Far right of the banner, away from the title text.
                return bitmap.GetPixel(195, 12);
            }
        }

        [Fact]
        public void ControlsTakeTheThemeColours()
        {
            ITheme theme = new TestTheme();
            // The colours are compared as ToArgb integers, so only alpha, red, green and blue
            // count, not how each Color was made. Header1 must paint MainHeader (200, 30, 40) and
            // Header2 SubHeader (30, 160, 50).
            Assert.Equal(theme.MainHeader.ToArgb(), BannerColor(ActionBanner.BannerStyle.Header1, theme).ToArgb());
            Assert.Equal(theme.SubHeader.ToArgb(), BannerColor(ActionBanner.BannerStyle.Header2, theme).ToArgb());

            using (VisualsTextBox textBox = new VisualsTextBox())
            {
                // The text box maps Window to its background, ControlText to its text colour and
                // Border to its frame colour.
                textBox.ThemeChanged(theme);
                Assert.Equal(theme.Window, textBox.BackColor);
                Assert.Equal(theme.ControlText, textBox.ForeColor);
                Assert.Equal(theme.Border, textBox.BorderColor);
            }
        }

        [Fact]
        public void CommonResourcesAreReadFromTheLibrary()
        {
            // Loads a bitmap and two strings from the library's resources. Formatting the reading
            // status with "(2 of 5)" must give the whole status line, which checks the
            // placeholder's position as well as the words.
            Bitmap image = CommonResources.Images.Save16;
            Assert.NotNull(image);
            Assert.Equal("OK", CommonResources.Text.ActionOk);
            Assert.Equal("Reading (2 of 5)...", string.Format(CommonResources.Text.Devices.ImportJob_Status_Reading, "(2 of 5)"));
        }
    }
}
