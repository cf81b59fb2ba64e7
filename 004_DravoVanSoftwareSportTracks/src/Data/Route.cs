/*
 * Stores a route as one XML element: plain fields become attributes, while metadata, the GPS
 * track, the photo, extension data and custom field values become child elements. ReadXml assigns
 * fields directly rather than through the property setters, so loading raises no change events.
 * The metadata read at the end of ReadXml replaces the instance created with the object. Extension
 * data is held in an instance whose DataChanged event is relayed as an ExtensionData property
 * change.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.SportTracks.IO;
using DravoVanSoftware.Common.Data.Fitness.CustomData;


namespace DravoVanSoftware.SportTracks.Data
{
	/// <summary>
	/// Database class for storing simple routes, namely the GPS data
	/// </summary>
	internal partial class Route : IRoute, IGPSRouteItem, System.ComponentModel.INotifyPropertyChanged, IExtensionData, ICustomDataValueCollection, IFirePropertyChanged
	{
		private class xmlTags
		{
			public const string referenceId = "referenceId";
			public const string name = "name";
			public const string description = "description";
			public const string location = "location";
			public const string category = "category";
			public const string notes = "notes";
			public const string customDataField = "f";
			public const string Metadata = "Metadata";
			public const string GPSRoute = "GPSRoute";
			public const string Photo = "Photo";
			public const string ExtensionData = "ExtensionData";
			public const string CustomData = "CustomData";
			public const string Value = "Value";
		}

		#region Member Variables
		ExtensionData extensionData;
		string referenceId;
		ILogbook logbook;
		CachedImage photo;
		IGPSRoute gpsRoute;
		ItemMetadata metadata = new ItemMetadata();
		string name = "";
		string description = "";
		string location = "";
		string category = "";
		string notes = "";
		CustomDataFieldCollection customDataFieldCollection = new CustomDataFieldCollection();
		#endregion

		/// <summary>
		/// Instantiate new route, and set up its default properties
		/// </summary>
		public Route()
		{
			// Each new route gets a fresh GUID string as its reference id; ReadXml overwrites it
			// with the stored one.
			referenceId = Guid.NewGuid().ToString();
			// Starting with an empty ExtensionData keeps the field non-null, which WriteXml and
			// the extension accessors rely on.
			SetExtensionData(new ExtensionData());
		}

		/// <summary>
		/// Read attributes from XML file to set up this route
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <param name="nsmgr"></param>
		/// <param name="node"></param>
		/// <returns></returns>
		public bool ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
		{
			// A missing attribute reads as an empty string, so absent text fields load as "" and a
			// missing referenceId makes ReadXml return false.
			referenceId = node.GetAttribute(xmlTags.referenceId);
			name = node.GetAttribute(xmlTags.name);
			description = node.GetAttribute(xmlTags.description);
			location = node.GetAttribute(xmlTags.location);
			category = node.GetAttribute(xmlTags.category);
			notes = node.GetAttribute(xmlTags.notes);

			// Get the GPS data
			XmlNode gpsRouteNode = node.SelectSingleNode("ns:" + xmlTags.GPSRoute, nsmgr);
			if (gpsRouteNode != null)
			{
				// If the track turns out to have zero points it is dropped to null, so
				// TotalDistanceMeters reports 0 and WriteXml omits the GPSRoute element.
				gpsRoute = new GPSRoute2();
				GPSRouteIO.ReadXml(gpsRoute, xmlDoc, nsmgr, (XmlElement)gpsRouteNode);

				// If the GPS data has no points, make it equal to null
				if (gpsRoute.Count == 0)
					this.gpsRoute = null;
			}

			// Get the image data
			XmlNode photoNode = node.SelectSingleNode("ns:" + xmlTags.Photo, nsmgr);
			if (photoNode != null)
			{
				CachedImage photo = CachedImage.ReadXml(xmlDoc, nsmgr, (XmlElement)photoNode);
				// A null result from CachedImage.ReadXml leaves any existing photo unchanged.
				if (photo != null)
					this.photo = photo;
			}

			XmlNode extensionDataNode = node.SelectSingleNode("ns:" + xmlTags.ExtensionData, nsmgr);
			if (extensionDataNode != null)
			{
				ExtensionData data = new ExtensionData();
				// The parsed data replaces the current instance only when its ReadXml reports
				// success; otherwise the empty instance from the constructor stays.
				if (data.ReadXml(xmlDoc, nsmgr, (XmlElement)extensionDataNode))
					SetExtensionData(data);
			}

			XmlNodeList valueNodes = node.SelectNodes("ns:" + xmlTags.CustomData + "/ns:" + xmlTags.Value, nsmgr);
			if (valueNodes != null)
			{
				// This reads logbook, so the logbook must be assigned before ReadXml reaches the
				// custom data values.
				IList<ICustomDataFieldDefinition> fieldDefinitions = CustomDataFieldDefinition.FieldDefinitionsForObjectType(logbook.CustomDataFieldDefinitions, typeof(IRoute));
				//make a mapping of all the fields the Logbook knows about..
				//  we do this because when loading and saving from the XML, it seems odd to have an O(n^2) algorithm..
				IDictionary<string, ICustomDataFieldDefinition> fieldMapping = new Dictionary<string, ICustomDataFieldDefinition>();
				foreach (ICustomDataFieldDefinition definition in fieldDefinitions)
				{
					// Keys are the definition ids as strings, matching the f attribute that
					// WriteXml stores; Dictionary.Add throws if two definitions share an id.
					fieldMapping.Add(definition.Id.ToString(), definition);
				}
				foreach (XmlElement valueNode in valueNodes)
				{
					string fieldRef = valueNode.GetAttribute(xmlTags.customDataField);
					// Values whose field id is not defined for routes are skipped, and null
					// results from LoadValue are not stored.
					if (fieldMapping.ContainsKey(fieldRef))
					{
						ICustomDataFieldDefinition fieldDef = fieldMapping[fieldRef];
						object value = fieldDef.DataType.LoadValue(valueNode);
						if (!(value == null))
							customDataFieldCollection.SetCustomDataValue(this, fieldDef, value);
					}
				}
			}

			// A missing Metadata element gives null here, and ItemMetadata.ReadXml then returns
			// metadata stamped with the current time.
			metadata = ItemMetadata.ReadXml(xmlDoc, nsmgr, (XmlElement)node.SelectSingleNode("ns:" + xmlTags.Metadata, nsmgr));
			return (this.referenceId.Length > 0);
		}

		/// <summary>
		/// Write this route to the XML file
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <param name="node"></param>
		public void WriteXml(XmlDocument xmlDoc, XmlElement node)
		{
			node.SetAttribute(xmlTags.referenceId, referenceId);
			// Metadata is appended before the other children; reading finds children by name, so
			// their order does not matter on load.
			XmlElement metadataNode = xmlDoc.CreateElement(xmlTags.Metadata);
			node.AppendChild(metadataNode);
			ItemMetadata.WriteXml(metadata, xmlDoc, metadataNode);

			node.SetAttribute(xmlTags.name, name);
			node.SetAttribute(xmlTags.description, description);
			node.SetAttribute(xmlTags.location, location);
			node.SetAttribute(xmlTags.category, category);
			node.SetAttribute(xmlTags.notes, notes);

			if (gpsRoute != null)
			{
				XmlElement gpsNode = xmlDoc.CreateElement(xmlTags.GPSRoute);
				GPSRouteIO.WriteXml(gpsRoute, xmlDoc, gpsNode, true);
				node.AppendChild(gpsNode);
			}
			if (photo != null)
			{
				XmlElement photoNode = xmlDoc.CreateElement(xmlTags.Photo);
				CachedImage.WriteXml(photo, xmlDoc, photoNode);
				node.AppendChild(photoNode);
			}

			// Empty extension data and an empty custom data collection produce no element at all,
			// and ReadXml then keeps the defaults.
			if (!extensionData.Empty)
			{
				XmlElement extensionDataNode = xmlDoc.CreateElement(xmlTags.ExtensionData);
				node.AppendChild(extensionDataNode);
				extensionData.WriteXml(xmlDoc, extensionDataNode);
			}

			if (customDataFieldCollection.Data.Count > 0)
			{
				XmlElement customDataNode = xmlDoc.CreateElement(xmlTags.CustomData);
				node.AppendChild(customDataNode);
				foreach (KeyValuePair<ICustomDataFieldDefinition, object> data in customDataFieldCollection.Data)
				{
					XmlElement valueNode = xmlDoc.CreateElement(xmlTags.Value);
					customDataNode.AppendChild(valueNode);
					valueNode.SetAttribute(xmlTags.customDataField, data.Key.Id.ToString());
					data.Key.DataType.StoreValue(valueNode, data.Value);
				}
			}
		}

		#region IExtensionData Members
		public byte[] GetExtensionData(Guid id)
		{
			return extensionData.GetExtensionData(id);
		}

		public string GetExtensionText(Guid id)
		{
			return extensionData.GetExtensionText(id);
		}

		public void SetExtensionData(Guid id, byte[] data)
		{
			extensionData.SetExtensionData(id, data);
		}

		public void SetExtensionText(Guid id, string text)
		{
			extensionData.SetExtensionText(id, text);
		}
		#endregion

		/// <summary>
		/// Replace the extension data, moving our change listener to the new instance
		/// </summary>
		/// <param name="extensionData"></param>
		private void SetExtensionData(ExtensionData extensionData)
		{
			// Unhooking the old instance stops its DataChanged events from reaching this route
			// after it has been replaced.
			if (this.extensionData != null)
				this.extensionData.DataChanged -= new EventHandler(OnExtensionDataDataChanged);
			this.extensionData = extensionData;
			if (this.extensionData != null)
				this.extensionData.DataChanged += new EventHandler(OnExtensionDataDataChanged);
		}

		private void OnExtensionDataDataChanged(object sender, EventArgs e)
		{
			// Extension data changes go through OnPropertyChanged, so outside loading they also
			// stamp Modified.
			OnPropertyChanged(PropertyName.ExtensionData);
		}
	}
}
