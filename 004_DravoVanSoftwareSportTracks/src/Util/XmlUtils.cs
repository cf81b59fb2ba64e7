/*
 * Static helpers that read and write values held in XML attributes, child nodes and CDATA. The
 * typed ReadAttrib readers share one pattern: a missing or empty attribute, or any parse failure,
 * leaves the caller's default in place instead of throwing. Colors are stored as a known color
 * name where one matches and as hex ARGB otherwise. DateTime lists are packed into a base64 binary
 * block, and ReadBinaryArray unpacks it using the same layout.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace DravoVanSoftware.SportTracks.Util
{
  internal class XmlUtils
  {
    private class xmlTags
    {
      public const string version = "version";
      public const string data = "data";
    }

    public XmlUtils()
    {
    }

    /// <summary>
    /// GetAttribute yields an empty string for a missing attribute, so absent and empty values both
    /// keep defaultVal. The same holds in every overload below that tests Length.
    /// </summary>
    public static string ReadAttrib(XmlElement node, string attrib, string defaultVal)
    {
      try
      {
        string strVal = node.GetAttribute(attrib);
        if (strVal.Length > 0)
          defaultVal = strVal;
      }
      catch { }
      return defaultVal;
    }

    public static double ReadAttrib(XmlElement node, string attrib, double defaultVal)
    {
      try
      {
        string strVal = node.GetAttribute(attrib);
        // XmlConvert parses independently of culture, so "1.5" reads as 1.5 on any machine, while
        // "1,5" throws and the default is returned.
        if (strVal.Length > 0)
          defaultVal = XmlConvert.ToDouble(strVal);
      }
      catch { }
      return defaultVal;
    }

    public static float ReadFloatAttrib(XmlElement node, string attrib, float defaultVal)
    {
      try
      {
        string strVal = node.GetAttribute(attrib);
        if (strVal.Length > 0)
          defaultVal = XmlConvert.ToSingle(strVal);
      }
      catch { }
      return defaultVal;
    }

    public static long ReadAttrib(XmlElement node, string attrib, long defaultVal)
    {
      try
      {
        string strVal = node.GetAttribute(attrib);
        if (strVal.Length > 0)
          defaultVal = XmlConvert.ToInt64(strVal);
      }
      catch { }
      return defaultVal;
    }

    public static int ReadAttrib(XmlElement node, string attrib, int defaultVal)
    {
      try
      {
        string strVal = node.GetAttribute(attrib);
        if (strVal.Length > 0)
          defaultVal = XmlConvert.ToInt32(strVal);
      }
      catch { }
      return defaultVal;
    }

    public static bool ReadAttrib(XmlElement node, string attrib, bool defaultVal)
    {
      try
      {
        string strVal = node.GetAttribute(attrib);
        if (strVal.Length > 0)
          defaultVal = XmlConvert.ToBoolean(strVal);
      }
      catch {
        // Fallback for values that are not xsd:boolean (e.g. "TRUE"):
        // Boolean.Parse is more forgiving
        try
        {
          // A value that neither parser accepts, such as "yes", leaves defaultVal unchanged.
          defaultVal = Boolean.Parse(node.GetAttribute(attrib));
        }
        catch { }
      }
      return defaultVal;
    }

    public static TimeSpan ReadAttrib(XmlElement node, string attrib, TimeSpan defaultVal)
    {
      try
      {
        string strVal = node.GetAttribute(attrib);
        // TimeSpan.Parse expects the [d.]hh:mm:ss form; for example, "1.02:00:00" is one day and
        // two hours.
        if (strVal.Length > 0)
          defaultVal = TimeSpan.Parse(strVal);
      }
      catch { }
      return defaultVal;
    }

    public static DateTime ReadAttrib(XmlElement node, string attrib, DateTime defaultVal)
    {
      try
      {
        // There is no empty check here: an absent attribute makes XmlConvert throw, which returns
        // defaultVal. Utc mode converts a value that carries an offset into UTC.
        defaultVal = XmlConvert.ToDateTime(node.GetAttribute(attrib), XmlDateTimeSerializationMode.Utc);
      }
      catch { }
      return defaultVal;
    }

    public static T ReadEnumAttrib<T>(XmlElement node, string attrib, T defaultVal)
    {
      try
      {
        string strVal = node.GetAttribute(attrib);
        // Enum.Parse is case-sensitive and also accepts numeric strings and comma-separated flag
        // names; a name that is not in T throws and keeps the default.
        if (strVal.Length > 0)
          defaultVal = (T)Enum.Parse(typeof(T), strVal);
      }
      catch { }
      return defaultVal;
    }

    public static Nullable<T> ReadNullableEnumAttrib<T>(XmlElement node, string attrib, Nullable<T> defaultVal)
      where T : struct
    {
      try
      {
        string strVal = node.GetAttribute(attrib);
        // Returns defaultVal, which may be null, when the attribute is empty or does not parse as
        // T.
        if (strVal.Length > 0)
        {
          T enumVal = (T)Enum.Parse(typeof(T), strVal);
          return new Nullable<T>(enumVal);
        }
      }
      catch { }
      return defaultVal;
    }

    public static string ReadChildNodeInnerText(XmlNode node, string nodeName, XmlNamespaceManager nsmgr, string defaultValue)
    {
      try
      {
        // nodeName is an XPath evaluated relative to node. Only the first match is used, and an
        // XPath error is swallowed as if the node were missing.
        XmlNode nameNode = node.SelectSingleNode(nodeName, nsmgr);
        if (nameNode != null)
          defaultValue = nameNode.InnerText;
      }
      catch { }
      return defaultValue;
    }

    #region Colors and Rectangles

    /// <summary>
    /// This list of colors excludes all system colors, which all appear as black outside
    /// of the system-specific run of the program.
    /// </summary>
    private static KnownColor[] excludedColors = {
      KnownColor.ActiveBorder,
      KnownColor.ActiveCaption,
      KnownColor.ActiveCaptionText,
      KnownColor.AppWorkspace,
      KnownColor.ButtonFace,
      KnownColor.ButtonHighlight,
      KnownColor.ButtonShadow,
      KnownColor.Control,
      KnownColor.ControlDark,
      KnownColor.ControlDarkDark,
      KnownColor.ControlLight,
      KnownColor.ControlLightLight,
      KnownColor.ControlText,
      KnownColor.Desktop,
      KnownColor.Highlight,
      KnownColor.HighlightText,
      KnownColor.HotTrack,
      KnownColor.InactiveBorder,
      KnownColor.InactiveCaption,
      KnownColor.InactiveCaptionText,
      KnownColor.Info,
      KnownColor.InfoText,
      KnownColor.Menu,
      KnownColor.MenuHighlight,
      KnownColor.MenuText,
      KnownColor.ScrollBar,
      KnownColor.Window,
      KnownColor.WindowFrame,
      KnownColor.WindowText
    };

    public static void WriteRectangleAttributes(XmlElement node, Rectangle rect)
    {
      node.SetAttribute("x", XmlConvert.ToString(rect.X));
      node.SetAttribute("y", XmlConvert.ToString(rect.Y));
      node.SetAttribute("width", XmlConvert.ToString(rect.Width));
      node.SetAttribute("height", XmlConvert.ToString(rect.Height));
    }

    /// <summary>
    /// All four attributes must parse. If any is missing or malformed, or node is not an element,
    /// the whole default rectangle is returned rather than a partial one.
    /// </summary>
    public static Rectangle ReadRectangleAttributes(XmlNode node, Rectangle defaultVal)
    {
      if (node == null)
        return defaultVal;
      try
      {
        XmlElement nd = (XmlElement)node;
        return new Rectangle
        {
          X = XmlConvert.ToInt32(nd.GetAttribute("x")),
          Y = XmlConvert.ToInt32(nd.GetAttribute("y")),
          Width = XmlConvert.ToInt32(nd.GetAttribute("width")),
          Height = XmlConvert.ToInt32(nd.GetAttribute("height"))
        };
      }
      catch { }
      return defaultVal;
    }

    public static void WriteColorAttributes(XmlElement node, Color color)
    {
      // Scans KnownColor in enum order and writes the name of the first non-system color whose
      // ARGB equals the input. Matching is by value only, so a system color is never stored by
      // name, and a color with no match falls through to hex.
      foreach (KnownColor kc in Enum.GetValues(typeof(KnownColor)))
      {
        if (Color.FromKnownColor(kc).ToArgb() == color.ToArgb())
        {
          if (excludedColors.Contains(kc))
            continue;

          node.SetAttribute("color", kc.ToString("G"));
          return;
        }
      }
      // A negative ARGB prints as eight hex digits in two's complement; for example, 0x80112233
      // becomes "80112233", which int.Parse with HexNumber reads back as the same int.
      node.SetAttribute("argb", color.ToArgb().ToString("X"));
    }

    public static Color ReadColorAttributes(XmlNode node, Color defaultVal)
    {
      if (node == null)
        return defaultVal;
      try
      {
        XmlElement nd = (XmlElement)node;
        string strVal = nd.GetAttribute("color");
        // A color name takes precedence over argb when both are present.
        if (strVal.Length > 0)
          return Color.FromName(strVal);
        strVal = nd.GetAttribute("argb");
        // An ARGB of zero, which WriteColorAttributes writes as "0", is read back as defaultVal
        // rather than as transparent black.
        if (strVal == "" || strVal == "0")
          return defaultVal;

        return Color.FromArgb(int.Parse(strVal, System.Globalization.NumberStyles.HexNumber));
      }
      catch { }
      return defaultVal;
    }

    #endregion

    #region Reading and writing of lists (e.g. lists of sub-nodes)

    /// <summary>
    /// Linear, case-insensitive key search in dictionary enumeration order; unlike the indexer, it
    /// lets "ABC" match a key "abc".
    /// </summary>
    public static T FindMappedValue<T>(string value, Dictionary<string, T> valueMap, T defaultVal)
    {
      foreach (KeyValuePair<string, T> kvp in valueMap)
      {
        if (value.Equals(kvp.Key, StringComparison.InvariantCultureIgnoreCase))
          return kvp.Value;
      }
      return defaultVal;
    }

    private static int dataArrayVersion_DateTime = 1;

    /// <summary>
    /// Layout: an 8-byte count, then that many 8-byte tick values, base64-encoded in a CDATA
    /// section inside a data child. Dates are appended to dataArray without clearing it. Returns
    /// false only when the data child is absent. A truncated block is logged via Trace, keeps the
    /// dates read so far, and still returns true.
    /// </summary>
    public static bool ReadBinaryArray(IList<DateTime> dataArray, XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
    {
      XmlElement dataElement = (XmlElement)node.SelectSingleNode("ns:data", nsmgr);
      if (dataElement == null)
        return false;
      int version = XmlConvert.ToInt32(dataElement.GetAttribute(xmlTags.version));
      XmlCDataSection cdata = (XmlCDataSection)dataElement.FirstChild;
      
      Byte[] buffer = Convert.FromBase64String(cdata.Data);
      using (MemoryStream stream = new MemoryStream(buffer))
      {
        using (BinaryReader reader = new BinaryReader(stream))
        {
          try
          {
            long dataCount = reader.ReadInt64();
            for (int i = 0; i < dataCount; i++)
            {
              try
              {
                DateTime d = new DateTime(reader.ReadInt64());
                dataArray.Add(d);
              }
              catch (Exception e)
              {
                throw e;
              }
            }

          }
          catch (Exception e)
          {
            System.Diagnostics.Trace.WriteLine(e.StackTrace);
          }
        }
      }
      return true;
    }

    public static void WriteBinaryArray(IList<DateTime> data, XmlDocument xmlDoc, XmlElement node)
    {
      // Nothing is written for null or empty input, so ReadBinaryArray later finds no data child
      // and returns false.
      if (data == null || data.Count == 0)
        return;
      using (MemoryStream stream = new MemoryStream())
      {
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
          long count = data.Count;
          writer.Write(count); // long: 8
          foreach (DateTime d in data)
          {
            writer.Write(d.Ticks); // long: 8
          }
          XmlElement dataElement = xmlDoc.CreateElement(xmlTags.data);
          dataElement.SetAttribute(xmlTags.version, XmlConvert.ToString(dataArrayVersion_DateTime));
          node.AppendChild(dataElement);
          // For example, two dates give 8 + 2 × 8 = 24 bytes, which base64 encodes as 32
          // characters.
          Byte[] buffer = stream.ToArray();
          dataElement.AppendChild(xmlDoc.CreateCDataSection(Convert.ToBase64String(buffer, 0, buffer.Length)));
        }
      }
    }
    #endregion
  }
}
