/*
 * Holds per-plugin extension values keyed by Guid in two separate maps, one for text and one for
 * raw bytes, so a plugin can keep either or both under the same id. The Set methods replace or
 * remove an entry and raise DataChanged. The Get methods hand back an empty string or empty array
 * for unknown ids, so callers cannot tell a missing entry from an empty one. ReadXml feeds each
 * stored Plugin element back through the Set methods. WriteXml merges both maps per Guid into one
 * Plugin element with an id attribute, an optional text attribute and a base64 CDATA child.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using System.Xml.Serialization;

namespace DravoVanSoftware.SportTracks.Data
{
  internal class ExtensionData : IExtensionData
  {
    private class xmlTags
    {
      public const string id = "id";
      public const string text = "text";
      public const string Plugins = "Plugins";
      public const string Plugin = "Plugin";
    }

    /// <summary>
    /// Neither map ever holds a null or empty value, because the setters only add non-empty ones;
    /// Empty relies on this to report an object with nothing stored.
    /// </summary>
    private IDictionary<Guid, string> pluginText = new Dictionary<Guid, string>();
    private IDictionary<Guid, byte[]> pluginData = new Dictionary<Guid, byte[]>();

    public ExtensionData()
    {
    }

    /// <summary>
    /// If empty, the other read and write extension methods won't 
    /// be called.
    /// 
    /// This is meant as a performance optimization for import/export.
    /// </summary>
    public bool Empty
    {
      get { return pluginText.Count == 0 && pluginData.Count == 0; }
    }

    public event EventHandler DataChanged;

    public byte[] GetExtensionData(Guid id)
    {
      // The stored array itself is returned, so changes made to it show up in this object without
      // raising DataChanged.
      if (pluginData.ContainsKey(id))
        return pluginData[id];
      return new byte[] { };
    }

    public string GetExtensionText(Guid id)
    {
      if (pluginText.ContainsKey(id))
        return pluginText[id];
      return "";
    }

    public void SetExtensionData(Guid id, byte[] data)
    {
      // Removing first lets Add succeed when the id is already present, and it means a null or
      // empty value simply deletes the entry.
      pluginData.Remove(id);
      if (data != null && data.Length > 0)
        pluginData.Add(id, data);

      // DataChanged fires on every call, even when the value did not change, and always with null
      // event args.
      if (DataChanged != null)
        DataChanged(this, null);
    }

    public void SetExtensionText(Guid id, string text)
    {
      pluginText.Remove(id);
      if (text != null && text.Length > 0)
        pluginText.Add(id, text);

      if (DataChanged != null)
        DataChanged(this, null);
    }

    #region ICloneable Members

    /// <summary>
    /// The copy gets its own dictionaries, but the strings and byte arrays are shared with the
    /// source, so editing a returned array affects both objects.
    /// </summary>
    public ExtensionData Clone()
    {
      return new ExtensionData(this);
    }

    private ExtensionData(ExtensionData data)
    {
      foreach (KeyValuePair<Guid, string> pair in data.pluginText)
        pluginText.Add(pair.Key, pair.Value);

      foreach (KeyValuePair<Guid, byte[]> pair in data.pluginData)
        pluginData.Add(pair.Key, pair.Value);
    }

    #endregion

    #region Xml Serialization

    public bool ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
    {
      // The XPath uses the ns prefix, so nsmgr must map it. Entries already in the maps are kept
      // and are only overwritten for ids found here.
      XmlNodeList nl = node.SelectNodes("ns:Plugins/ns:Plugin", nsmgr);
      foreach (XmlElement el in nl)
      {
        string id = el.GetAttribute(xmlTags.id);
        if (id.Length>0)
        {
          try
          {
            // An unparsable id throws, and the catch below skips that element; text that was set
            // before a bad base64 payload throws stays set.
            Guid guid = new Guid(id);
            string text = el.GetAttribute(xmlTags.text);
            if (text.Length > 0)
              SetExtensionText(guid, text);
            // Only a CDATA section that is the element's first child is read as data.
            if (el.FirstChild is XmlCDataSection)
            {
              XmlCDataSection cdata = (XmlCDataSection)el.FirstChild;
              byte[] data = Convert.FromBase64String(cdata.Data);
              if (data != null && data.Length > 0)
                SetExtensionData(guid, data);
            }
          }
          catch 
          {
            // If guid invalid then skip it.
          }
        }
      }
      // Returns true even when elements were skipped.
      return true;
    }

    public void WriteXml(XmlDocument xmlDoc, XmlElement node)
    {
      // Nothing is written when both maps are empty, not even an empty Plugins element.
      if (Empty)
        return;

      // Merge pluginText and pluginData, because less xml nodes
      // to write and we can directly use the cdata node for both fields
      IDictionary<Guid, TextDataPair> textDataPairs = new Dictionary<Guid, TextDataPair>();
      // Example: text for A plus data for A and B gives two Plugin elements, A with a text
      // attribute and a CDATA child, and B with only the CDATA child.
      foreach (KeyValuePair<Guid,String> pair in pluginText)
      {
        TextDataPair pair1 = new TextDataPair();
        pair1.Text = pair.Value;
        textDataPairs.Add(pair.Key, pair1);
      }
      foreach (KeyValuePair<Guid, byte[]> pair in pluginData)
      {
        TextDataPair pair1 = null;
        if (textDataPairs.ContainsKey(pair.Key))
          pair1 = textDataPairs[pair.Key];
        else
        {
          pair1 = new TextDataPair();
          textDataPairs.Add(pair.Key, pair1);
        }
        pair1.Data = pair.Value;
      }

      // Write the plugin data to xml
      XmlElement plugins = xmlDoc.CreateElement(xmlTags.Plugins);
      node.AppendChild(plugins);

      foreach (KeyValuePair<Guid,TextDataPair> pair in textDataPairs)
      {
        XmlElement plugin = xmlDoc.CreateElement(xmlTags.Plugin);
        plugins.AppendChild(plugin);

        plugin.SetAttribute(xmlTags.id, pair.Key.ToString());
        // Text defaults to an empty string in TextDataPair, so entries that only have data get no
        // text attribute.
        if (pair.Value.Text.Length > 0)
          plugin.SetAttribute(xmlTags.text, pair.Value.Text);
        if (pair.Value.Data != null && pair.Value.Data.Length > 0)
          plugin.AppendChild(xmlDoc.CreateCDataSection(
            Convert.ToBase64String(pair.Value.Data, 0, pair.Value.Data.Length)));
      }
    }

    private class TextDataPair
    {
      /// <summary>
      /// Xml decoding/encoding handled by WriteXml/ReadXml
      /// </summary>
      public string Text = "";

      /// <summary>
      /// Xml decoding/encoding handled by WriteXml/ReadXml
      /// </summary>
      public byte[] Data;
    }

    #endregion
  }
}
