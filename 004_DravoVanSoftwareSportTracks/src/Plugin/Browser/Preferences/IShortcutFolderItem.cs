using System.Xml.Serialization;
using System.Drawing.Imaging;

using DravoVanSoftware.SportTracks.UI;

namespace DravoVanSoftware.SportTracks.Plugin.Browser.Preferences
{
    /// <summary>
    /// Interface used for folders and shortcuts so that we know what type of item we have
    /// </summary>
    interface IShortcutFolderItem
    {
        /// <summary>
        /// The folder the item is in
        /// </summary>
        ShortcutsFolder ParentFolder { get; set; }

        /// <summary>
        /// The name of the item
        /// </summary>
        string Name { get; set; }
    }
}
