/*
 * Keeps the column settings of a list (an id and a width) and moves them between memory and XML.
 * ReadXml rebuilds the list from saved Item elements and keeps only ids whose base part still
 * names a known column. WriteXml writes one Item per option, in list order. NewItems rebuilds the
 * list when the chosen ids change and reuses the existing widths.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.Data
{
    public class ListItemOptions
    {
        private class xmlTags
        {
            public const string id = "id";
            public const string width = "width";
            public const string Item = "Item";
        }

        private string id;
        private int width;

        public ListItemOptions(string id, int width)
        {
            this.id = id;
            this.width = width;
        }

        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        /// <summary>
        /// Returns the ids in the same order as the input list.
        /// </summary>
        public static IList<string> ItemIds(IList<ListItemOptions> items)
        {
            IList<string> itemIds = new List<string>();
            foreach (ListItemOptions itemOptions in items)
            {
                itemIds.Add(itemOptions.Id);
            }
            return itemIds;
        }

        /// <summary>
        /// Builds the result in the order of newIds. An id already in current keeps its existing
        /// option object, so its width carries over. An id found only in allItems gets a new option
        /// with that column's width, and an id found in neither is dropped. Example: current [A
        /// 80], newIds [B, A] and B defined with width 50 give [B 50, A 80].
        /// </summary>
        public static IList<ListItemOptions> NewItems(IList<ListItemOptions> current, IList<string> newIds,
                        ICollection<IListColumnDefinition> allItems)
        {
            IList<ListItemOptions> newOptions = new List<ListItemOptions>();

            foreach (string newId in newIds)
            {
                bool existed = false;
                foreach (ListItemOptions oldOption in current)
                {
                    if (oldOption.Id.Equals(newId))
                    {
                        newOptions.Add(oldOption);
                        existed = true;
                        break;
                    }
                }
                // Only reached when no current option matched, so a width already set is never
                // replaced by the column default.
                if (!existed)
                {
                    foreach (IListColumnDefinition col in allItems)
                    {
                        if (col.Id.Equals(newId))
                        {
                            newOptions.Add(new ListItemOptions(newId, col.Width));
                            break;
                        }
                    }
                }
            }

            return newOptions;
        }

        /// <summary>
        /// Returns defaultItems itself, not a copy, when nodeItems is null or when no saved Item
        /// passes the check below.
        /// </summary>
        public static IList<ListItemOptions> ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr,
                    XmlNode nodeItems, IList<ListItemOptions> defaultItems, ICollection<KeyValuePair<string, int>> allItems)
        {
            if (nodeItems == null)
            {
                return defaultItems;
            }

            IList<ListItemOptions> items = new List<ListItemOptions>();
            XmlNodeList itemNodes = nodeItems.SelectNodes("ns:" + xmlTags.Item, nsmgr);
            if (itemNodes != null)
            {
                foreach (XmlElement nodeItem in itemNodes)
                {
                    string itemId = nodeItem.GetAttribute(xmlTags.id);
                    // Only the part before the first dot is checked, but the option keeps the full
                    // id; a saved "Pace.Avg" is accepted when "Pace" is a known key and is stored
                    // as "Pace.Avg".
                    string baseid = itemId.Split(new char[] { '.' })[0];
                    // Double-check this is still valid by checking against default set of items
                    foreach (KeyValuePair<string, int> col in allItems)
                    {
                        if (col.Key.Equals(baseid))
                        {
                            // The known column's width from allItems is handed to
                            // XmlUtils.ReadAttrib. Because of the break, only the first matching
                            // key is used.
                            int width = XmlUtils.ReadAttrib(nodeItem, xmlTags.width, col.Value);
                            items.Add(new ListItemOptions(itemId, width));
                            break;
                        }
                    }
                }
            }
            if (items.Count > 0)
            {
                return items;
            }

            return defaultItems;
        }

        public static void WriteXml(XmlDocument xmlDoc, XmlElement nodeItems, IList<ListItemOptions> items)
        {
            foreach (ListItemOptions itemOptions in items)
            {
                XmlElement nodeItem = xmlDoc.CreateElement(xmlTags.Item);
                nodeItem.SetAttribute(xmlTags.id, itemOptions.Id);
                // XmlConvert writes the integer in a culture-independent form, so the value reads
                // back the same under any UI culture.
                nodeItem.SetAttribute(xmlTags.width, XmlConvert.ToString(itemOptions.Width));
                nodeItems.AppendChild(nodeItem);
            }
        }
    }
}
