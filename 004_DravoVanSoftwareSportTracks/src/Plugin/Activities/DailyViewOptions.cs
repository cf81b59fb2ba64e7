/*
 * Keeps the daily view settings: a detail page width that starts at 405, and a nested
 * ActivityViewListOptions created with "StartTime" and GroupBy.None. ReadXml takes the width from
 * an attribute, passing the current width as the fallback. It then hands any ListOptions child to
 * the list options. WriteXml writes the same two parts in the same shape.
 */
using System.Xml;
using static DravoVanSoftware.SportTracks.Data.GroupedActivities;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Data;

namespace DravoVanSoftware.SportTracks.Plugin.Activities
{
    internal class DailyViewOptions
    {
        private class xmlTags
        {
            public const string detailPageWidth = "detailPageWidth";
            public const string ListOptions = "ListOptions";
        }

        private ActivityViewListOptions listOptions = new ActivityViewListOptions(
            "StartTime", GroupBy.None.ToString());
        private int detailPageWidth = 405;

        public DailyViewOptions()
        {
        }

        public int DetailPageWidth
        {
            get { return detailPageWidth; }
            set { detailPageWidth = value; }
        }

        /// <summary>
        /// Getter only: the list options object lives as long as this instance and is updated in
        /// place by ReadXml.
        /// </summary>
        public ActivityViewListOptions ListOptions
        {
            get { return listOptions; }
        }

        public bool ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
        {
            detailPageWidth = XmlUtils.ReadAttrib(node, xmlTags.detailPageWidth, detailPageWidth);
            XmlNode listOptionsNode = node.SelectSingleNode("ns:" + xmlTags.ListOptions, nsmgr);
            if (listOptionsNode != null)
            {
                listOptions.ReadXml(xmlDoc, nsmgr, (XmlElement)listOptionsNode);
            }
            return true;
        }

        public void WriteXml(XmlDocument xmlDoc, XmlElement node)
        {
            // XmlConvert.ToString gives culture-invariant text, so the number reads back the same
            // whatever the locale.
            node.SetAttribute(xmlTags.detailPageWidth, XmlConvert.ToString(detailPageWidth));
            XmlElement listOptionsElem = xmlDoc.CreateElement(xmlTags.ListOptions);
            listOptions.WriteXml(xmlDoc, listOptionsElem);
            node.AppendChild(listOptionsElem);
        }
    }
}
