/*
 * Describes the favorites tree to the tree list: a ShortcutsFolder's children are its Items, and
 * an IShortcutFolderItem's parent is its ParentFolder. Any other element is a leaf with no parent.
 */
using System.Collections;
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.SportTracks.Plugin.Browser.Preferences;

namespace DravoVanSoftware.SportTracks.Plugin.Browser.Views
{
	internal class FavoritesTreeContentProvider : DefaultContentProvider
	{
		public override IList GetChildren(object parentElement)
		{
			if (parentElement is ShortcutsFolder)
			{
				return ((ShortcutsFolder)parentElement).Items;
			}

			// Non-folders get a new empty list instead of null.
			return new ArrayList();
		}

		public override object GetParent(object element)
		{
			if (element is IShortcutFolderItem)
			{
				return ((IShortcutFolderItem)element).ParentFolder;
			}
			
			return null;
		}

		public override bool HasChildren(object element)
		{
			if (element is ShortcutsFolder)
			{
				ShortcutsFolder folder = (ShortcutsFolder)element;
				// A folder whose Items is null or empty counts as having no children.
				return (folder.Items != null && folder.Items.Count > 0);
			}

			return false;
		}
	}
}
