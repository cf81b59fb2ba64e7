/*
 * Stores custom field values keyed by field definition, where a null value means the field is
 * unset and is removed instead of stored. SetCustomDataValue raises "CustomDataValue" on the given
 * subject only when the value really changes. The static CopyTo copies every field defined for a
 * type from one value collection to another.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.SportTracks.Data
{
	class CustomDataFieldCollection
	{
		IDictionary<ICustomDataFieldDefinition, object> data = new Dictionary<ICustomDataFieldDefinition, object>();

		static public void CopyTo(ILogbook logbook, Type type, ICustomDataValueCollection source, ICustomDataValueCollection destination )
		{
			// Without a logbook there are no field definitions, so nothing is copied.
			if (logbook == null)
				return;

			foreach (ICustomDataFieldDefinition fieldDefinition in CustomDataFieldDefinition.FieldDefinitionsForObjectType(logbook.CustomDataFieldDefinitions,type))
			{
				// Values are copied including nulls, so fields empty in the source are passed to
				// the destination as null.
				destination.SetCustomDataValue(fieldDefinition, source.GetCustomDataValue(fieldDefinition));
			}
		}

		public bool Empty
		{
			get
			{
				// Null values are skipped here because Data exposes the dictionary to other code,
				// which may leave nulls in it.
				foreach (object value in data.Values)
					if (value != null)
						return false;
				return true;
			}
		}

		public object GetCustomDataValue(ICustomDataFieldDefinition fieldDefinition)
		{
			if (fieldDefinition == null)
				throw new ArgumentNullException();

			if (data.ContainsKey(fieldDefinition))
				return data[fieldDefinition];
			else
				return null;
		}

		public void SetCustomDataValue(IFirePropertyChanged subject, ICustomDataFieldDefinition fieldDefinition, object value)
		{
			if (fieldDefinition == null)
				throw new ArgumentNullException();

			object oldValue = GetCustomDataValue(fieldDefinition);
			if (value == null)
				data.Remove(fieldDefinition);
			else
				data[fieldDefinition] = value;
			// Equality is tested from both sides because either value may be null; for example,
			// null to 5 fires through the second clause and 5 to 5 fires nothing.
			if ((oldValue != null && !oldValue.Equals(value)) ||
				(value != null && !value.Equals(oldValue)))
				subject.OnPropertyChanged("CustomDataValue");
		}

		internal IDictionary<ICustomDataFieldDefinition, object> Data
		{
			get { return data; }
		}
	}
}
