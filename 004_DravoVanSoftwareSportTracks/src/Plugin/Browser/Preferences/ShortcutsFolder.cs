/*
 * Models a named folder in a tree of browser shortcuts and saves it to XML. Each folder holds a
 * reference to its parent and an untyped Items list of UrlShortcut and nested ShortcutsFolder
 * objects. ReadXml rebuilds that list recursively from a namespaced element. WriteXml emits a name
 * attribute and an Items child, recursing into subfolders.
 */
#region Using directives

using System.Collections;
using System.Xml;

#endregion

namespace DravoVanSoftware.SportTracks.Plugin.Browser.Preferences
{
  class ShortcutsFolder : IShortcutFolderItem
  {
    #region Private XML Tags

    private class xmlTags
    {
      public const string name = "name";
      public const string Items = "Items";
      public const string UrlShortcut = "UrlShortcut";
      public const string ShortcutsFolder = "ShortcutsFolder";
    }
    #endregion

    ShortcutsFolder folder;
    string name;
    /// <summary>
    /// Untyped list: WriteXml serializes only UrlShortcut and ShortcutsFolder entries and skips
    /// anything else.
    /// </summary>
    IList items = new ArrayList();

    public ShortcutsFolder(ShortcutsFolder folder, string name)
    {
      this.folder = folder;
      this.name = name;
    }

    public ShortcutsFolder ParentFolder
    {
      get
      {
        return folder;
      }

      set
      {
        // Moving the folder unlinks it from the old parent's Items and appends it to the new
        // parent's Items. Both parents are dereferenced, so neither may be null. Assigning the
        // current parent does nothing, which avoids adding a duplicate entry.
        if(folder != value)
        {
          folder.Items.Remove(this);
          folder = value;
          folder.Items.Add(this);
        }
      }
    }

    #region IShortcutItem Members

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

    public IList Items
    {
      get
      {
        return items;
      }
    }
    #endregion

    public override string ToString() {
      return Name;
    }

    #region ISerializeXml Members

    public bool ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
    {
      name = node.GetAttribute(xmlTags.name);
      // A fresh list replaces the old one, so a list obtained earlier from Items no longer
      // reflects this folder.
      items = new ArrayList();

      // Items
      XmlNodeList itemsnodes = node.SelectNodes("ns:Items/ns:UrlShortcut", nsmgr);
      foreach(XmlElement subnode in itemsnodes)
      {
        UrlShortcut shortcut = new UrlShortcut(this, "", "");
        if(shortcut.ReadXml(xmlDoc, nsmgr, subnode)){ items.Add(shortcut); };
      }
      // Subfolders are loaded after all shortcuts, so a saved order that mixed the two comes back
      // with the shortcuts first.
      itemsnodes = node.SelectNodes("ns:Items/ns:ShortcutsFolder", nsmgr);
      foreach(XmlElement subnode in itemsnodes)
      {
        ShortcutsFolder shortcutsfolder = new ShortcutsFolder(this, "");
        if(shortcutsfolder.ReadXml(xmlDoc, nsmgr, subnode)){ items.Add(shortcutsfolder); }
      }

      // A nameless folder reports failure, which makes the parent's ReadXml drop it.
      return Name.Length > 0;
    }

    public void WriteXml(XmlDocument xmlDoc, XmlElement node)
    {
      node.SetAttribute(xmlTags.name, Name);
      if(items.Count > 0)
      {
        XmlElement itemsnode = xmlDoc.CreateElement(xmlTags.Items);
        foreach(object obj in items)
        {
          XmlElement subnode = null;
          if (obj is UrlShortcut) {
            subnode = xmlDoc.CreateElement(xmlTags.UrlShortcut);
            ((UrlShortcut)obj).WriteXml(xmlDoc, subnode);
          }
          if (obj is ShortcutsFolder) {
            subnode = xmlDoc.CreateElement(xmlTags.ShortcutsFolder);
            ((ShortcutsFolder)obj).WriteXml(xmlDoc, subnode);
          }

          if (subnode != null)
            itemsnode.AppendChild(subnode);
        }
        node.AppendChild(itemsnode);
      }
    }

    #endregion
  }
}
