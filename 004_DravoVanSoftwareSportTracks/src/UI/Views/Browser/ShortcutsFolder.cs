/*
 * Represents one folder in a tree of URL shortcuts. It holds a name, a reference to its parent
 * folder and an untyped list whose entries are UrlShortcut or nested ShortcutsFolder objects.
 * ReadXml rebuilds that list recursively from an element's Items child, and WriteXml writes it
 * back in the same shape, so a folder can be saved and loaded as a nested XML subtree.
 */
using System.Xml;
using System.Collections;
using DravoVanSoftware.SportTracks.Plugin.Browser.Preferences;

namespace DravoVanSoftware.SportTracks.UI.Views.Browser;

/// <summary>
/// Internal item that repesents a folder
/// </summary>
internal class ShortcutsFolder : INamedChildItem
{  
    private class xmlTags
    {
        public const string name = "name";
        public static string Items = "Items";
        public static string UrlShortcut = "UrlShortcut";
        public const string ShortcutsFolder = "ShortcutsFolder";
    }
    private ShortcutsFolder folder; 
    public ShortcutsFolder(ShortcutsFolder folder, string name)
    {
        this.folder = folder;
        this.name = name;
    }

    public ShortcutsFolder Folder
    {
        get
        {
            return folder;
        }
        set
        {
            // Moving a folder takes it out of the current parent's Items and adds it to the new
            // parent's, keeping the parent reference and both lists in step.
            if (folder != value)
            {
                folder.Items.Remove(this);
                folder = value;
                folder.Items.Add(this);
            }
        }
    }

    private string name;

    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            name = value;
        }
    }

    IList items = new ArrayList();

    public IList Items
    {
        get
        {
            return items;
        }
    }

    /// <summary>
    /// Read the folder config recursively.
    /// </summary>
    /// <param name="xmlDoc"></param>
    /// <param name="nsmgr"></param>
    /// <param name="node"></param>
    /// <returns></returns>
    public bool ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
    {
        name = node.GetAttribute(xmlTags.name);
        // Replaces the list rather than clearing it, so items held before the read are dropped.
        items = new ArrayList();

        {
            XmlNodeList urlShortcutNodes;

            // Shortcuts at this level
            urlShortcutNodes = node.SelectNodes("ns:" + xmlTags.Items + "/ns:" + xmlTags.UrlShortcut, nsmgr);
            foreach (XmlElement urlShortcutNode in urlShortcutNodes)
            {
                UrlShortcut shortcut = new UrlShortcut(null, "", "");
                // A shortcut is kept only when its own ReadXml reports success.
                if (shortcut.ReadXml(xmlDoc, nsmgr, urlShortcutNode))
                {
                    items.Add(shortcut);
                }
            }
        }

        {
            XmlNodeList folderNodes;
            // Folders within this folder
            folderNodes = node.SelectNodes("ns:" + xmlTags.Items + "/ns:" + xmlTags.ShortcutsFolder, nsmgr);
            foreach (XmlElement folderNode in folderNodes)
            {
                // Each child is created with this folder as its parent and reads its own subtree,
                // recursing as deep as the XML nests.
                ShortcutsFolder child = new ShortcutsFolder(this, "");
                if (child.ReadXml(xmlDoc, nsmgr, folderNode))
                {
                    items.Add(child);
                }
            }
        }
        // A missing name attribute gives an empty name, so the folder reports failure and its
        // parent does not add it.
        return (this.name.Length > 0);
    }

    public void WriteXml(XmlDocument xmlDoc, XmlElement node)
    {
        node.SetAttribute(xmlTags.name, this.Name);
        // An empty folder writes only its name attribute, with no Items element.
        if (this.items.Count > 0)
        {
            XmlElement itemsNode = xmlDoc.CreateElement(xmlTags.Items);
            foreach (object child in this.items)
            {
                XmlElement childNode = null;
                if (child is UrlShortcut)
                {
                    childNode = xmlDoc.CreateElement(xmlTags.UrlShortcut);
                    ((UrlShortcut)child).WriteXml(xmlDoc, childNode);
                }
                if (child is ShortcutsFolder)
                {
                    childNode = xmlDoc.CreateElement("ShortcutsFolder");
                    ((ShortcutsFolder)child).WriteXml(xmlDoc, childNode);
                }
                // Items of any other type produce no element and are left out of the output.
                if (childNode != null)
                {
                    itemsNode.AppendChild(childNode);
                }
            }
            node.AppendChild(itemsNode);
        }
    }

    public override string ToString()
    {
        return this.Name;
    }

}
