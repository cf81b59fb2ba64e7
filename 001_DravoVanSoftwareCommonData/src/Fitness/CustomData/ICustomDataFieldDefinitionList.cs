using System;
using System.Collections.Generic;

namespace DravoVanSoftware.Common.Data.Fitness.CustomData
{
	/// <summary>
	/// The custom data fields defined in a logbook.
	/// </summary>
	public interface ICustomDataFieldDefinitionList : IList<ICustomDataFieldDefinition>, INotifyCollectionChanged<ICustomDataFieldDefinition>
	{
		/// <summary>
		/// Adds a new field with a new id.
		/// </summary>
		ICustomDataFieldDefinition Add(ICustomDataFieldObjectType objectType, ICustomDataFieldDataType dataType, string name);

		/// <summary>
		/// Adds a new field with the given id.
		/// </summary>
		ICustomDataFieldDefinition Add(Guid id, ICustomDataFieldObjectType objectType, ICustomDataFieldDataType dataType, string name);

		/// <summary>
		/// Moves the field up past the nearest field of the same object type; false when it can't move.
		/// </summary>
		bool MoveUp(ICustomDataFieldDefinition field);

		/// <summary>
		/// Moves the field down past the nearest field of the same object type; false when it can't move.
		/// </summary>
		bool MoveDown(ICustomDataFieldDefinition field);
	}
}
