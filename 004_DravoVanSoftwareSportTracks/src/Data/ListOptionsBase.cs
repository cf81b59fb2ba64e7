/*
 * Holds a list view's layout (columns, size, locked column count, sort column and direction,
 * grouping) and stores it in an XML element: columns as a child element, everything else as
 * attributes. Subclasses supply DefaultColumnSpecs, which ReadXml hands to ListItemOptions.ReadXml
 * together with the current columns. ReadXml and WriteXml share the names in xmlTags, so a written
 * element can be read back into the same fields.
 */
using System.Collections.Generic;
using System.Xml;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.Data
{
    abstract class ListOptionsBase
    {
        /// <summary>
        /// Column key and width pairs that ReadXml passes to the column reader; the getter is
        /// evaluated again on every ReadXml call.
        /// </summary>
        protected abstract ICollection<KeyValuePair<string, int>> DefaultColumnSpecs { get; }

        IList<ListItemOptions> columns = new List<ListItemOptions>();
        /// <summary>
        /// Starting size, kept unless ReadXml or a setter replaces it.
        /// </summary>
        int width = 500, height = 200;
        int numLockedColumns;
        string sortColumn = "", groupBy = "";
        /// <summary>
        /// New options sort ascending until changed.
        /// </summary>
        bool sortAscend = true;


        public ListOptionsBase(string sortColumn, string groupBy)
        {
            this.sortColumn = sortColumn;
            this.groupBy = groupBy;
        }
            #region Properties
        public IList<ListItemOptions> Columns
        {
            get { return columns; }
            set { columns = value; }
        }

        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        public int NumLockedColumns
        {
            get { return numLockedColumns; }
            set { numLockedColumns = value; }
        }

        public string SortColumn
        {
            get { return sortColumn; }
            set { sortColumn = value; }
        }

        public bool SortAscend
        {
            get { return sortAscend; }
            set { sortAscend = value; }
        }

        public string GroupBy
        {
            get { return groupBy; }
            set { groupBy = value; }
        }
        #endregion
        #region Read/Write Xml
        /// <summary>
        /// The Columns child is found with the "ns" prefix, so nsmgr must map that prefix. Columns
        /// are read first, then each attribute; every ReadAttrib call is given the field's current
        /// value. The method returns true in every case.
        /// </summary>
        public bool ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
        {
            XmlNode xmlNode = node.SelectSingleNode("ns:Columns", nsmgr);
            columns = ListItemOptions.ReadXml(xmlDoc, nsmgr, xmlNode, columns, DefaultColumnSpecs);

            width = XmlUtils.ReadAttrib(node, xmlTags.width, width);
            height = XmlUtils.ReadAttrib(node, xmlTags.height, height);
            numLockedColumns = XmlUtils.ReadAttrib(node, xmlTags.numLockedColumns, numLockedColumns);
            sortColumn = XmlUtils.ReadAttrib(node, xmlTags.sortColumn, sortColumn);
            sortAscend = XmlUtils.ReadAttrib(node, xmlTags.sortAscend, sortAscend);
            groupBy = XmlUtils.ReadAttrib(node, xmlTags.groupBy, groupBy);

            return true;
        }

        /// <summary>
        /// Appends a Columns child, then writes the six attributes. Numbers and booleans go through
        /// XmlConvert, which writes culture-invariant text such as "500" or "true".
        /// </summary>
        public void WriteXml(XmlDocument xmlDoc, XmlElement node)
        {
            XmlElement columnsNode = xmlDoc.CreateElement(xmlTags.Columns);
            ListItemOptions.WriteXml(xmlDoc, columnsNode, columns);
            node.AppendChild(columnsNode);
            node.SetAttribute(xmlTags.width, XmlConvert.ToString(width));
            node.SetAttribute(xmlTags.height, XmlConvert.ToString(height));
            node.SetAttribute(xmlTags.numLockedColumns, XmlConvert.ToString(numLockedColumns));
            node.SetAttribute(xmlTags.sortColumn, sortColumn);
            node.SetAttribute(xmlTags.sortAscend, XmlConvert.ToString(sortAscend));
            node.SetAttribute(xmlTags.groupBy, groupBy);
        }
        /// <summary>
        /// The single source of element and attribute names for both reading and writing; renaming
        /// one changes which saved attribute is read.
        /// </summary>
        private class xmlTags
        {
            public const string height = "height";
            public const string width = "width";
            public const string numLockedColumns = "numLockedColumns";
            public const string sortColumn = "sortColumn";
            public const string sortAscend = "sortAscend";
            public const string groupBy = "groupBy";
            public const string Columns = "Columns";
        }
        #endregion
    }
}
