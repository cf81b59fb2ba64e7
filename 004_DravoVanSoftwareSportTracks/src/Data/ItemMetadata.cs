/*
 * Converts metadata to and from attributes on one XML element, storing both timestamps as UTC
 * strings and writing the source attribute only when it is non-empty.
 */
using System.Xml;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.SportTracks.Data
{
	/// <summary>
	/// Helper static methods for reading/writing ItemMetadata to XML
	/// </summary>
	internal partial class ItemMetadata : IItemMetadata
	{
		public static ItemMetadata ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
		{
			ItemMetadata item = new ItemMetadata();
			// A null element yields fresh metadata stamped with the current time. If the element
			// exists but lacks a timestamp attribute, the empty string that comes back is rejected
			// by XmlConvert.ToDateTime.
			if (node != null)
			{
				item.Created = XmlConvert.ToDateTime(node.GetAttribute(xmlTags.created), XmlDateTimeSerializationMode.Utc);
				item.Modified = XmlConvert.ToDateTime(node.GetAttribute(xmlTags.modified), XmlDateTimeSerializationMode.Utc);
				item.Source = node.GetAttribute(xmlTags.source);
			}
			return item;
		}

		public static void WriteXml(IItemMetadata metadata, XmlDocument xmlDoc, XmlElement node)
		{
			node.SetAttribute(xmlTags.created, XmlConvert.ToString(metadata.Created, XmlDateTimeSerializationMode.Utc));
			node.SetAttribute(xmlTags.modified, XmlConvert.ToString(metadata.Modified, XmlDateTimeSerializationMode.Utc));
			if (metadata.Source.Length > 0)
				node.SetAttribute(xmlTags.source, metadata.Source);
		}
	}

}
