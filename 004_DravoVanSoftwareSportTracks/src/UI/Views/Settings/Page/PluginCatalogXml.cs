using System;
using System.Xml.Serialization;

namespace DravoVanSoftware.SportTracks.Xml.DravoVanSoftware
{
    /// <summary>
    /// Answer of the plug-in catalog's detail query: the catalog entries asked for.
    /// </summary>
    [XmlRoot("plugins", Namespace = "")]
    public class plugins
    {
        [XmlElement("plugin")]
        public plugin[] plugin;
    }

    /// <summary>
    /// A plug-in in the catalog: its id, authors, released versions and links.
    /// </summary>
    public class plugin
    {
        public string guid = "";
        public string name = "";
        public pluginStatus status = pluginStatus.active;
        public string infourl = "";
        public devteam devteam;
        public forum forum;
        [XmlArrayItem("version")]
        public version[] versions;
    }

    /// <summary>
    /// How the catalog lists a plug-in: shown to all, hidden from the list, or part of the
    /// program.
    /// </summary>
    public enum pluginStatus
    {
        active,
        hidden,
        system
    }

    public class devteam
    {
        public admin admin;
    }

    public class admin
    {
        public string name;
        public string email;
    }

    public class forum
    {
        public string forumurl;
    }

    /// <summary>
    /// A released version; current when it may be offered as an update.
    /// </summary>
    public class version
    {
        public string versionnum = "";
        public DateTime releasedate;
        public bool current;
        public string downloadurl = "";
    }
}
