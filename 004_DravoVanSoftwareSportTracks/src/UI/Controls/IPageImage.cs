using System.Drawing;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
    /// <summary>
    /// Defines a page that provides an image
    /// </summary>
    interface IPageImage
    {
        /// <summary>
        /// The image of the page
        /// </summary>
        Image Image { get; }
    }
}
