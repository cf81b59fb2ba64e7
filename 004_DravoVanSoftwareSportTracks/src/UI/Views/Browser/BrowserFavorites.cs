/*
 * Holds browser favorites as a tree of shortcut folders under an unnamed root folder, plus an
 * optional homepage that points into that tree. ReadXml rebuilds all state from the Homepage and
 * Shortcuts child elements. It then rebinds the homepage to the matching shortcut inside the tree
 * and appends any default shortcuts whose URLs are missing. WriteXml emits the same two elements.
 * Items exposes the root folder's live list, so edits through it change the stored favorites.
 */
using System.Xml;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using System.Collections;
using System;
using DravoVanSoftware.Common.Data.Fitness;
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.Plugin.Browser.Preferences;


namespace DravoVanSoftware.SportTracks.UI.Views.Browser
{
	class BrowserFavorites
	{
		UrlShortcut homepage;
		ShortcutsFolder rootFolder = new ShortcutsFolder(null, null);

		public BrowserFavorites()
		{
		}

		public UrlShortcut Homepage { get { return homepage; } set { homepage = value; } }
		public IList Items { get { return rootFolder.Items; } }

		public bool ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
		{
			// State is cleared first, so a node without Homepage or Shortcuts children yields an
			// empty tree rather than keeping earlier data.
			homepage = null;
			rootFolder = new ShortcutsFolder(null, null);
			XmlNode homePageNode = node.SelectSingleNode("ns:Homepage", nsmgr);
			if (homePageNode != null)
			{
				UrlShortcut homePage = new UrlShortcut(null, "", "");
				// The homepage is kept only when the shortcut's own ReadXml reports success;
				// otherwise it stays null.
				if (homePage.ReadXml(xmlDoc, nsmgr, homePageNode as XmlElement))
				{
					homepage = homePage;
				}
			}
			XmlNode shortcuts = node.SelectSingleNode("ns:Shortcuts", nsmgr);
			if (shortcuts != null)
			{
				rootFolder = new ShortcutsFolder(null, null);
				rootFolder.ReadXml(xmlDoc, nsmgr, shortcuts as XmlElement);
			}
			if (homepage != null)
			{
				// the instance needs to exist in the folders.
				UrlShortcut homePage = FindUrl(rootFolder, homepage.Url);
				if (homePage != null)
				{
					homepage = homePage;
				}
			}

			// Add default items.
			AddIfNotFound("SportTracks Discussion Forums", "http://www.vendor-site.example/SportTracks/Forums/");
			AddIfNotFound("SportTracks Downloads", "http://www.vendor-site.example/SportTracks/Downloads/");
			AddIfNotFound("SportTracks Homepage", "http://www.vendor-site.example/SportTracks/Online/");
			// The result is true on every path.
			return true;
		}

		public void WriteXml(XmlDocument xmlDoc, XmlElement node)
		{
			if (homepage != null)
			{
				XmlElement homePage = xmlDoc.CreateElement(xmlTags.Homepage);
				homepage.WriteXml(xmlDoc, homePage);
				node.AppendChild(homePage);
			}
			// Shortcuts is written even for an empty root folder, while Homepage is written only
			// when one is set.
			XmlElement shortcuts = xmlDoc.CreateElement(xmlTags.Shortcuts);
			rootFolder.WriteXml(xmlDoc, shortcuts);
			node.AppendChild(shortcuts);
		}

		internal ShortcutsFolder RootFolder { get { return rootFolder; } }

		private void AddIfNotFound(string name, string url)
		{
			if (FindUrl(rootFolder, url) == null)
			{
				UrlShortcut us = new UrlShortcut(null, name, url);
				rootFolder.Items.Add(us);
			}
		}

		/// <summary>
		/// Depth-first search in list order that returns the first match or null. For example, with
		/// root [folder A [x], x2] where x and x2 share a URL, x is returned because A is visited
		/// first.
		/// </summary>
		private UrlShortcut FindUrl(ShortcutsFolder folder, string url)
		{
			foreach (object o in folder.Items)
			{
				if (o is UrlShortcut)
				{
					if ((o as UrlShortcut).Url.Equals(url, StringComparison.InvariantCultureIgnoreCase))
					{
						return (o as UrlShortcut);
					}
				}
				else if (o is ShortcutsFolder)
				{
					UrlShortcut us = FindUrl(o as ShortcutsFolder, url);
					if (us != null)
					{
						return us;
					}
				}
			}
			return null;
		}

		#region class xmlTags
		private class xmlTags
		{
			public const string Homepage = "Homepage";
			public const string Shortcuts = "Shortcuts";
		}
		#endregion
	}
}
