using System.Windows.Forms;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
    /// <summary>
    /// The panel a settings or report page is shown in: the page fills it, and it scrolls when
    /// the page is larger than the room given.
    /// </summary>
    internal class PagePanel : Panel
    {
        public PagePanel()
        {
            this.AutoScroll = true;
            this.DoubleBuffered = true;
        }
    }
}
