using System;
using System.Collections.Generic;
using System.Xml;

namespace DravoVanSoftware.Common.Data.Fitness.CustomData
{
	/// <summary>
	/// The kind of value a custom data field holds (text, number, time span ...), and how such
	/// values are stored in the logbook file.
	/// </summary>
	public interface ICustomDataFieldDataType
	{
		Guid Id { get; }
		string Name { get; }

		/// <summary>
		/// Reads a value written by StoreValue; null when the node holds none.
		/// </summary>
		object LoadValue(XmlElement node);

		/// <summary>
		/// Writes the value into the node.
		/// </summary>
		void StoreValue(XmlElement node, object value);

		/// <summary>
		/// The ways a group of values of this type may be summed up for the field.
		/// </summary>
		IList<CustomDataFieldGroupAggregation.AggregationType> ValidAggregationTypes(ICustomDataFieldDefinition fieldDefinition);
	}
}
