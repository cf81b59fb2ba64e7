/*
 * Maps the favorites model onto a tree list: only folders can have children, shortcuts are always
 * leaves, and parents come from each item's back reference to its folder.
 */
using System.Collections.Generic;
using System.Collections;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.SportTracks.Plugin.Browser.Preferences;

namespace DravoVanSoftware.SportTracks.UI.Views.Browser
{
	class FavoritesTreeContentProvider : DefaultContentProvider
	{
		#region ITreeContentProvider Members
		public override IList GetChildren(object parentElement)
		{
			if (parentElement is ShortcutsFolder)
			{
				return (parentElement as ShortcutsFolder).Items;
			}
			// Non-folders get a fresh empty list rather than null.
			return new ArrayList();
		}

		public override object GetParent(object element)
		{
			if (element is ShortcutsFolder)
			{
				return (element as ShortcutsFolder).Folder;
			}
			if (element is UrlShortcut)
			{
				return (element as UrlShortcut).ParentFolder;
			}
			// Objects of any other type report no parent.
			return null;
		}

		public override bool HasChildren(object element)
		{
			if (element is ShortcutsFolder)
			{
				ShortcutsFolder _ShortcutsFolder = element as ShortcutsFolder;
				// A folder whose Items is null or empty is treated as a leaf.
				return _ShortcutsFolder.Items != null && _ShortcutsFolder.Items.Count > 0;
			}
			return false;
		}
		#endregion
	}

}
