using System;
using System.ComponentModel;

namespace DravoVanSoftware.Common.Data.Fitness.CustomData
{
	/// <summary>
	/// A custom data field the user defined in the logbook for one kind of item.
	/// </summary>
	public interface ICustomDataFieldDefinition : INotifyPropertyChanged
	{
		Guid Id { get; }
		string Name { get; set; }
		ICustomDataFieldObjectType ObjectType { get; }
		ICustomDataFieldDataType DataType { get; set; }

		/// <summary>
		/// Settings of the data type (such as number format), as text the data type reads.
		/// </summary>
		string Options { get; set; }

		/// <summary>
		/// How values of a group of items are summed up in lists and reports.
		/// </summary>
		CustomDataFieldGroupAggregation.AggregationType GroupAggregation { get; set; }
	}
}
