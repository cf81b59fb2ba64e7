/*
 * Contract for a named item that belongs to a shortcuts folder.
 */
namespace DravoVanSoftware.SportTracks.UI.Views.Browser
{
	internal interface INamedChildItem
	{
		ShortcutsFolder Folder { get; set; }
		string Name { get; set; }
	}
}
