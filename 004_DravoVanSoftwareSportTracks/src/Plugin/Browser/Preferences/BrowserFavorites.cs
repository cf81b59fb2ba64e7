/*
 * Holds a homepage and a tree of shortcut folders and URL shortcuts, and loads and saves them as
 * XML. ReadXml rebuilds both from the Homepage and Shortcuts child elements. It then swaps the
 * loaded homepage for any shortcut in the tree with the same URL, so both refer to one object.
 * Last, it appends each required shortcut from the application configuration whose URL is not yet
 * present. WriteXml writes a Homepage element only when one is set, and writes a Shortcuts element
 * every time. URL lookups search subfolders depth first and ignore case.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Plugin.Browser.Preferences
{
    class BrowserFavorites
    {
        private UrlShortcut homepage = null;
        public UrlShortcut Homepage
        {
            get { return homepage; }
            set { homepage = value; }
        }
        
        /// <summary>
        /// ReadXml replaces this object, so a list taken from Items before a read is not the one
        /// read afterwards.
        /// </summary>
        private ShortcutsFolder rootFolder = new ShortcutsFolder(null,null);
        public System.Collections.IList Items
        {
            get { return rootFolder.Items; }
        }
        
        /// <summary>
        /// Reads the given xml node, which should be called BrowserFavorites.  Ensures
        /// that we have at least the required shortcuts.
        /// </summary>
        public bool ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
        {
            // Reset first so that elements missing from the XML leave empty values instead of data
            // from an earlier read.
            homepage = null;
            rootFolder = new ShortcutsFolder(null,null);
            
            XmlNode homepageNode = node.SelectSingleNode("ns:" + xmlTags.Homepage, nsmgr);
            if (homepageNode != null)
            {
                UrlShortcut shortcut = new UrlShortcut(rootFolder, "", "");
                // The parsed homepage is kept only when its own ReadXml returns true.
                if (shortcut.ReadXml(xmlDoc, nsmgr, (XmlElement)homepageNode))
                {
                    homepage = shortcut;
                }
            }

            XmlNode shortcutsNode = node.SelectSingleNode("ns:" + xmlTags.Shortcuts, nsmgr);
            if (shortcutsNode != null)
            {
                rootFolder = new ShortcutsFolder(null,null);
                rootFolder.ReadXml(xmlDoc, nsmgr, (XmlElement)shortcutsNode);
            }
            
            if (homepage != null)
            {
                UrlShortcut found = FindUrl(rootFolder, homepage.Url);
                if (found != null)
                {
                    homepage = found; //ensures the homepage item is in our list, not a separate item.
                }
            }

            //Ensure we have all required shortcuts
            foreach (ApplicationConfiguration.ShortcutInfo shortcutInfo in ApplicationConfiguration.Instance.BrowserShortcuts())
            {
                if (shortcutInfo.Required)
                {
                    // AddIfNotFound returns null when the URL already exists. So a required
                    // homepage entry becomes the homepage only when it was newly added and no
                    // homepage was loaded.
                    UrlShortcut newShortcut = AddIfNotFound(shortcutInfo.Name, shortcutInfo.Url);
                    if (homepage == null && newShortcut != null && shortcutInfo.Homepage)
                    {
                        homepage = newShortcut;
                    }
                }
            }
            // Returns true on every path, whatever was found in the XML.
            return true;
        }

        public void WriteXml(XmlDocument xmlDoc, XmlElement node)
        {
            if (homepage != null)
            {
                XmlElement homepageNode = xmlDoc.CreateElement(xmlTags.Homepage);
                homepage.WriteXml(xmlDoc, homepageNode);
                node.AppendChild(homepageNode);
            }

            // The Shortcuts element is written even when the tree is empty.
            XmlElement shortcutsNode = xmlDoc.CreateElement(xmlTags.Shortcuts);
            rootFolder.WriteXml(xmlDoc, shortcutsNode);
            node.AppendChild(shortcutsNode);

        }
        
        internal ShortcutsFolder RootFolder
        {
            get { return rootFolder; }
        }
        
        private class xmlTags
        {
            public const string Homepage = "Homepage";
            public const string Shortcuts = "Shortcuts";
        }
        
        /// <summary>
        /// Adds the shortcut only if another one for the same url doesn't exist.
        /// </summary>
        private UrlShortcut AddIfNotFound(string name, string url)
        {
            // The search covers every subfolder, but a new shortcut is always added at the root.
            if (FindUrl(rootFolder, url) == null)
            {
                UrlShortcut shortcut = new UrlShortcut(rootFolder, name, url);
                rootFolder.Items.Add(shortcut);
                return shortcut;
            }
            return null;
        }
        
        private UrlShortcut FindUrl(ShortcutsFolder folder, string url)
        {
            foreach (object item in folder.Items)
            {
                if (item is UrlShortcut)
                {
                    // The first case-insensitive match in depth-first order wins. Items that are
                    // neither shortcuts nor folders are skipped.
                    if (((UrlShortcut)item).Url.Equals(url, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return (UrlShortcut)item;
                    }
                }
                else if (item is ShortcutsFolder)
                {
                    UrlShortcut subfolderShortcut = FindUrl((ShortcutsFolder)item, url);
                    if (subfolderShortcut != null)
                    {
                        return subfolderShortcut;
                    }
                }
            }
            return null;
        }
    }
}
