using System;
using System.Xml;

using DravoVanSoftware.Common.Data;

namespace DravoVanSoftware.SportTracks.Data
{
  class CachedImage : IWebImage
  {
    private string source;
    private string referenceId;
    public CachedImage() { }

    public CachedImage(string source, String referenceId)
    {
      if (IsPathFile(source))
        source = source.Substring(7);
      this.source = source;
      this.referenceId = referenceId;
    }

    public string Url
    {
      get
      {
        // A source set through the Source setter may still carry a scheme, so it is returned
        // unchanged.
        if (IsPathFile(source) || IsPathHttp(source))
          return source;
        return "file://" + source;
      }
    }

    public string Source { get { return source; } set { source = value; } }
    public string ReferenceId { get { return referenceId; } set { referenceId = value; } }


    static private bool IsPathFile(string path)
    {
      return (path != null 
        && path.Length > 7 
        && path.Substring(0, 7) == "file://");
    }

    static private bool IsPathHttp(string path)
    {
      return (path != null 
        && path.Length > 7 
        && path.Substring(0, 7) == "http://");
    }

    static public CachedImage ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
    {
      string source = node.GetAttribute(xmlTags.source);
      // A protocol-relative source for this host gets an explicit http scheme.
      if (source.IndexOf("//mobile-host.example") == 0)
        source = source.Replace("//mobile-host.example", "http://mobile-host.example");
      string referenceId = node.GetAttribute(xmlTags.referenceId);

      // GetAttribute returns an empty string for a missing attribute, so a node lacking either one
      // reads as null.
      return source.Length > 0 && referenceId.Length > 0 ? new CachedImage(source, referenceId) : null;
    }

    static public void WriteXml(CachedImage image, XmlDocument xmlDoc, XmlElement node)
    {
      node.SetAttribute(xmlTags.source, image.Source);
      node.SetAttribute(xmlTags.referenceId, image.ReferenceId);
    }

    class xmlTags
    {
      public const string source = "source";
      public const string referenceId = "referenceId";
    }

  }
}
