/*
 * Named URL entry inside a shortcuts folder, stored in XML as name and url attributes.
 */
using System.Collections.Generic;
using System.Xml;

using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.Plugin.Browser.Preferences
{
	internal class UrlShortcut : IShortcutFolderItem
	{
		private class xmlTags {
			public const string name = "name";
			public const string url = "url";
		}

		private ShortcutsFolder folder;
		public ShortcutsFolder ParentFolder {
			get {
				return folder;
			}
			// Assigning a different folder removes the item from the old folder's Items and adds
			// it to the new folder's, keeping both lists in step; assigning the same folder
			// changes nothing.
			set {
				if (folder != value) {
					folder.Items.Remove(this);
					folder = value;
					folder.Items.Add(this);
				}
			}
		}

		string name;
		public string Name {
			get {
				return name;
			}
			set {
				name = value;
			}
		}

		string url;
		public string Url {
			get {
				return url;
			}
			set {
				url = value;
			}
		}

		public UrlShortcut(ShortcutsFolder folder, string name, string url) {
			this.folder = folder;
			this.name = name;
			this.url = url;
		}

		/// <summary>
		/// GetAttribute returns an empty string for a missing attribute, so this returns false
		/// unless both name and url are present and non-empty; the fields are overwritten either
		/// way.
		/// </summary>
		public bool ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node) {
			name = node.GetAttribute(xmlTags.name);
			url = node.GetAttribute(xmlTags.url);

			return name.Length > 0 && url.Length > 0;
		}

		public void WriteXml(XmlDocument xmlDoc, XmlElement node) {
			node.SetAttribute(xmlTags.name, name);
			node.SetAttribute(xmlTags.url, url);
		}

		public override string ToString() {
			return Name;
		}
	}
}
