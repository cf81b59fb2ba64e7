using System;
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;

using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Data.Preferences
{
	/// <summary>
	/// List preferences specific for our route-details page list
	/// </summary>
	internal partial class ListPreferences : INotifyPropertyChanged
	{
		/// <summary>
		/// Attribute and element names of the saved list preferences. Changing one makes older
		/// saved values fall back to defaults.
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


		private ICollection<ListColumnPreferences> columnDefaults;
		private IList<ListColumnPreferences> columns = new List<ListColumnPreferences>();
		/// <summary>
		/// Defaults are 500 by 200, no locked columns, ascending sort. Each one is also the
		/// fallback when ReadXml finds no attribute.
		/// </summary>
		private int width = 500;
		private int height = 200;
		private int numLockedColumns;
		private string sortColumn = "";
		private bool sortAscend = true;
		private string groupBy = "";


		/// <summary>
		/// Create a new preferences object
		/// </summary>
		/// <param name="columnDefaults">Which columns are defined</param>
		/// <param name="sortColumn">The column the list is currently sorted by</param>
		/// <param name="groupBy">The type of grouping that is selected</param>
		public ListPreferences(ICollection<ListColumnPreferences> columnDefaults, String sortColumn, String groupBy)
		{
			// The defaults collection is kept by reference, and Clone passes the same collection
			// on.
			this.columnDefaults = columnDefaults;
			this.sortColumn = sortColumn;
			this.groupBy = groupBy;
		}

		/// <summary>
		/// Read preferences from XML file
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <param name="nsmgr"></param>
		/// <param name="node"></param>
		/// <returns></returns>
		public virtual bool ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
		{
			// The Columns element may be missing, in which case columnsNode is null. The current
			// columns and the defaults are handed over with it.
			XmlNode columnsNode = node.SelectSingleNode("ns:" + xmlTags.Columns, nsmgr);
			columns = ListColumnPreferences.ReadXml(xmlDoc, nsmgr, columnsNode, columns, columnDefaults);
			// Each read passes the current field as the fallback value. Fields are set directly,
			// so no PropertyChanged is raised while reading.
			this.width = XmlUtils.ReadAttrib(node, xmlTags.width, this.width);
			this.height = XmlUtils.ReadAttrib(node, xmlTags.height, this.height);
			this.numLockedColumns = XmlUtils.ReadAttrib(node, xmlTags.numLockedColumns, this.numLockedColumns);
			this.sortColumn = XmlUtils.ReadAttrib(node, xmlTags.sortColumn, this.sortColumn);
			this.sortAscend = XmlUtils.ReadAttrib(node, xmlTags.sortAscend, this.sortAscend);
			this.groupBy = XmlUtils.ReadAttrib(node, xmlTags.groupBy, this.groupBy);
			// Always reports success.
			return true;
		}

		/// <summary>
		/// Write our preferences to the XML file
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <param name="node"></param>
		public virtual void WriteXml(XmlDocument xmlDoc, XmlElement node)
		{
			XmlElement columnsNode = xmlDoc.CreateElement(xmlTags.Columns);
			ListColumnPreferences.WriteXml(xmlDoc, columnsNode, columns);
			node.AppendChild(columnsNode);
			// XmlConvert writes culture-independent text, for example true as "true" and 500 as
			// "500".
			node.SetAttribute(xmlTags.width, XmlConvert.ToString(this.width));
			node.SetAttribute(xmlTags.height, XmlConvert.ToString(this.height));
			node.SetAttribute(xmlTags.numLockedColumns, XmlConvert.ToString(this.numLockedColumns));
			node.SetAttribute(xmlTags.sortColumn, this.sortColumn);
			node.SetAttribute(xmlTags.sortAscend, XmlConvert.ToString(this.sortAscend));
			node.SetAttribute(xmlTags.groupBy, this.groupBy);
		}
	}

}
