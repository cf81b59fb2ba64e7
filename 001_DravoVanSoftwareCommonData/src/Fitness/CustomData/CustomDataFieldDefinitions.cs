/*
 * Holds the standard custom field data types, which turn field values into XML element text and
 * back, and hands out one shared object-type descriptor for each item interface that custom fields
 * can belong to. The three data types are built once in a fixed order, and both
 * AllStandardDataTypes and StandardDataType look them up from that array. Object-type descriptors
 * are created on first request and cached under a lock. Every data type shares DataTypeBase's load
 * and store path and supplies only its own text parsing and formatting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace DravoVanSoftware.Common.Data.Fitness.CustomData
{
	/// <summary>
	/// The standard data types of custom data fields (number, text, time span) and the object
	/// types (activity, equipment, athlete entry, route) that fields can belong to.
	/// </summary>
	public static class CustomDataFieldDefinitions
	{
		/// <summary>
		/// Ids of the standard data types, as stored in the logbook file.
		/// </summary>
		public static class StandardDataTypes
		{
			public static readonly Guid NumberDataTypeId = new Guid("6e0f3a3c-8a52-4a4e-9c0e-2b8f8f1e6a01");
			public static readonly Guid TextDataTypeId = new Guid("6e0f3a3c-8a52-4a4e-9c0e-2b8f8f1e6a02");
			public static readonly Guid TimeSpanDataTypeId = new Guid("6e0f3a3c-8a52-4a4e-9c0e-2b8f8f1e6a03");
		}

		/// <summary>
		/// One instance of each data type, shared by all callers; this order is the order
		/// AllStandardDataTypes lists them in.
		/// </summary>
		private static readonly ICustomDataFieldDataType[] dataTypes = new ICustomDataFieldDataType[]
		{
			new NumberDataType(),
			new TextDataType(),
			new TimeSpanDataType()
		};

		/// <summary>
		/// Cache of object-type descriptors keyed by item interface; reads and writes happen only
		/// inside the lock in StandardObjectType.
		/// </summary>
		private static readonly Dictionary<Type, ICustomDataFieldObjectType> objectTypes = new Dictionary<Type, ICustomDataFieldObjectType>();

		/// <summary>
		/// The standard data types: number, text and time span.
		/// </summary>
		public static IList<ICustomDataFieldDataType> AllStandardDataTypes
		{
			// Each call wraps the shared array in a new read-only view, so callers cannot replace
			// its entries.
			get { return Array.AsReadOnly(dataTypes); }
		}

		/// <summary>
		/// The standard data type with the id; null when there is none.
		/// </summary>
		public static ICustomDataFieldDataType StandardDataType(Guid id)
		{
			// Linear search over the three built-in types, matched by Id.
			foreach (ICustomDataFieldDataType dataType in dataTypes)
				if (dataType.Id == id)
					return dataType;
			return null;
		}

		/// <summary>
		/// The object type for items of the interface type (IActivity, IEquipmentItem,
		/// IAthleteInfoEntry or IRoute), one instance per type; null for any other type.
		/// </summary>
		public static ICustomDataFieldObjectType StandardObjectType(Type type)
		{
			// Other types are turned away before the cache is touched, so it only ever holds these
			// four keys.
			if (type != typeof(IActivity) && type != typeof(IEquipmentItem) && type != typeof(IAthleteInfoEntry) && type != typeof(IRoute))
				return null;
			// Without the lock, two threads asking for the same type at once could both miss the
			// cache, and the second Add would throw on a duplicate key.
			lock (objectTypes)
			{
				ICustomDataFieldObjectType objectType;
				if (!objectTypes.TryGetValue(type, out objectType))
				{
					objectType = new ObjectType(type);
					objectTypes.Add(type, objectType);
				}
				return objectType;
			}
		}

		private class ObjectType : ICustomDataFieldObjectType
		{
			private readonly Type type;

			public ObjectType(Type type)
			{
				this.type = type;
			}

			public Type Type
			{
				get { return type; }
			}

			/// <summary>
			/// Shown as the group of the type's fields, e.g. in the logbook's custom fields list.
			/// </summary>
			public string Name
			{
				// The last branch stands for IRoute, since a descriptor is only ever built for the
				// four types checked in StandardObjectType.
				get { return type == typeof(IActivity) ? "Activities" : type == typeof(IEquipmentItem) ? "Equipment" : type == typeof(IAthleteInfoEntry) ? "Athlete history" : "Routes"; }
			}

			public override string ToString()
			{
				return type.Name;
			}
		}

		private abstract class DataTypeBase : ICustomDataFieldDataType
		{
			private readonly Guid id;
			private readonly string name;
			private readonly CustomDataFieldGroupAggregation.AggregationType[] aggregations;

			protected DataTypeBase(Guid id, string name, params CustomDataFieldGroupAggregation.AggregationType[] aggregations)
			{
				this.id = id;
				this.name = name;
				this.aggregations = aggregations;
			}

			public Guid Id
			{
				get { return id; }
			}

			public string Name
			{
				get { return name; }
			}

			public object LoadValue(XmlElement node)
			{
				// Empty text is what StoreValue writes for null, so a stored null loads back as
				// null.
				if (node == null || node.InnerText.Length == 0)
					return null;
				try
				{
					// Malformed or out-of-range text yields null instead of failing the whole
					// load; any other exception still propagates.
					return Parse(node.InnerText);
				}
				catch (FormatException)
				{
					return null;
				}
				catch (OverflowException)
				{
					return null;
				}
			}

			public void StoreValue(XmlElement node, object value)
			{
				// Null is written as empty text rather than left out, keeping the element present.
				node.InnerText = value == null ? "" : Format(value);
			}

			public IList<CustomDataFieldGroupAggregation.AggregationType> ValidAggregationTypes(ICustomDataFieldDefinition fieldDefinition)
			{
				// The list depends only on the data type, so every field of this type gets the
				// same choices.
				return Array.AsReadOnly(aggregations);
			}

			protected abstract object Parse(string text);
			protected abstract string Format(object value);

			public override string ToString()
			{
				return name;
			}
		}

		private class NumberDataType : DataTypeBase
		{
			public NumberDataType()
				: base(StandardDataTypes.NumberDataTypeId, "Number",
					CustomDataFieldGroupAggregation.AggregationType.None,
					CustomDataFieldGroupAggregation.AggregationType.Sum,
					CustomDataFieldGroupAggregation.AggregationType.Average,
					CustomDataFieldGroupAggregation.AggregationType.TimeWeightedAverage,
					CustomDataFieldGroupAggregation.AggregationType.Minimum,
					CustomDataFieldGroupAggregation.AggregationType.Maximum,
					CustomDataFieldGroupAggregation.AggregationType.First,
					CustomDataFieldGroupAggregation.AggregationType.Last,
					CustomDataFieldGroupAggregation.AggregationType.CountUsed)
			{
			}

			protected override object Parse(string text)
			{
				// Invariant culture makes "1.5" parse the same in every locale; NumberStyles.Float
				// accepts exponents such as "1e3" but not thousands separators.
				return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
			}

			protected override string Format(object value)
			{
				return Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture);
			}
		}

		private class TextDataType : DataTypeBase
		{
			public TextDataType()
				: base(StandardDataTypes.TextDataTypeId, "Text",
					CustomDataFieldGroupAggregation.AggregationType.None,
					CustomDataFieldGroupAggregation.AggregationType.SameOrMultipleValues,
					CustomDataFieldGroupAggregation.AggregationType.First,
					CustomDataFieldGroupAggregation.AggregationType.Last,
					CustomDataFieldGroupAggregation.AggregationType.CountUsed)
			{
			}

			protected override object Parse(string text)
			{
				// Text is stored and loaded exactly as written.
				return text;
			}

			protected override string Format(object value)
			{
				return value.ToString();
			}
		}

		private class TimeSpanDataType : DataTypeBase
		{
			public TimeSpanDataType()
				: base(StandardDataTypes.TimeSpanDataTypeId, "Time span",
					CustomDataFieldGroupAggregation.AggregationType.None,
					CustomDataFieldGroupAggregation.AggregationType.Sum,
					CustomDataFieldGroupAggregation.AggregationType.Average,
					CustomDataFieldGroupAggregation.AggregationType.TimeWeightedAverage,
					CustomDataFieldGroupAggregation.AggregationType.Minimum,
					CustomDataFieldGroupAggregation.AggregationType.Maximum,
					CustomDataFieldGroupAggregation.AggregationType.First,
					CustomDataFieldGroupAggregation.AggregationType.Last,
					CustomDataFieldGroupAggregation.AggregationType.CountUsed)
			{
			}

			protected override object Parse(string text)
			{
				// Reads the ISO 8601 duration text that Format writes.
				return XmlConvert.ToTimeSpan(text);
			}

			protected override string Format(object value)
			{
				// The value must be a TimeSpan; 90 minutes is written as "PT1H30M".
				return XmlConvert.ToString((TimeSpan)value);
			}
		}
	}
}
