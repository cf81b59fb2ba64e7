using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;

namespace DravoVanSoftware.SportTracks.Data
{
    /// <summary>
    /// A custom data field of the logbook: for which kind of item it is (activity, equipment,
    /// athlete entry or route), its data type, name, type options and how a group of items
    /// sums it up. The helpers find the fields and the items that carry them.
    /// </summary>
    internal class CustomDataFieldDefinition : ICustomDataFieldDefinition
    {
        private class xmlTags
        {
            public const string id = "id";
            public const string name = "name";
            public const string objectType = "objectType";
            public const string dataType = "dataType";
            public const string options = "options";
            public const string groupAggregation = "groupAggregation";
        }

        /// <summary>
        /// Orders fields by name, ignoring case.
        /// </summary>
        public class NameSorter : IComparer<ICustomDataFieldDefinition>
        {
            public int Compare(ICustomDataFieldDefinition x, ICustomDataFieldDefinition y)
            {
                return string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
            }
        }

        private Guid id;
        private string name = "";
        private ICustomDataFieldObjectType objectType;
        private ICustomDataFieldDataType dataType;
        private string options = "";
        private CustomDataFieldGroupAggregation.AggregationType groupAggregation = CustomDataFieldGroupAggregation.AggregationType.None;

        public CustomDataFieldDefinition(Guid id, ICustomDataFieldObjectType objectType, ICustomDataFieldDataType dataType)
        {
            this.id = id;
            this.objectType = objectType;
            this.dataType = dataType;
        }

        #region ICustomDataFieldDefinition

        public Guid Id
        {
            get { return id; }
        }

        public string Name
        {
            get { return name; }
            set { name = value ?? ""; OnPropertyChanged("Name"); }
        }

        public ICustomDataFieldObjectType ObjectType
        {
            get { return objectType; }
        }

        public ICustomDataFieldDataType DataType
        {
            get { return dataType; }
            set { dataType = value; OnPropertyChanged("DataType"); }
        }

        /// <summary>
        /// Options of the data type, in the form the type's options page reads.
        /// </summary>
        public string Options
        {
            get { return options; }
            set { options = value ?? ""; OnPropertyChanged("Options"); }
        }

        public CustomDataFieldGroupAggregation.AggregationType GroupAggregation
        {
            get { return groupAggregation; }
            set { groupAggregation = value; OnPropertyChanged("GroupAggregation"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        public override string ToString()
        {
            return name;
        }

        #region Static helpers

        /// <summary>
        /// The fields defined for items of the type, in list order.
        /// </summary>
        public static IList<ICustomDataFieldDefinition> FieldDefinitionsForObjectType(IEnumerable<ICustomDataFieldDefinition> definitions, Type type)
        {
            List<ICustomDataFieldDefinition> result = new List<ICustomDataFieldDefinition>();
            foreach (ICustomDataFieldDefinition definition in definitions)
                if (definition.ObjectType != null && definition.ObjectType.Type == type)
                    result.Add(definition);
            return result;
        }

        /// <summary>
        /// The logbook's field with the id (a Guid in text form); null when there is none.
        /// </summary>
        public static CustomDataFieldDefinition FieldDefinitionForId(ILogbook logbook, string fieldId)
        {
            if (logbook == null || fieldId == null)
                return null;
            foreach (ICustomDataFieldDefinition definition in logbook.CustomDataFieldDefinitions)
                if (string.Equals(definition.Id.ToString(), fieldId, StringComparison.OrdinalIgnoreCase))
                    return definition as CustomDataFieldDefinition;
            return null;
        }

        /// <summary>
        /// The logbook's items of the object type: activities, equipment, athlete entries or
        /// routes.
        /// </summary>
        public static IEnumerable ObjectsForType(ILogbook logbook, ICustomDataFieldObjectType objectType)
        {
            Type type = objectType != null ? objectType.Type : null;
            if (type == typeof(IActivity))
                return logbook.Activities;
            if (type == typeof(IEquipmentItem))
                return logbook.Equipment;
            if (type == typeof(IRoute))
                return logbook.Routes;
            if (type == typeof(IAthleteInfoEntry))
            {
                List<IAthleteInfoEntry> entries = new List<IAthleteInfoEntry>();
                foreach (DateTime date in logbook.Athlete.InfoEntries.EntryDates)
                {
                    IAthleteInfoEntry entry = logbook.Athlete.InfoEntries.EntryForDate(date);
                    if (entry != null)
                        entries.Add(entry);
                }
                return entries;
            }
            return new object[0];
        }

        /// <summary>
        /// True when any item of the field's type holds a value for it.
        /// </summary>
        public static bool HasData(ILogbook logbook, ICustomDataFieldDefinition definition)
        {
            if (logbook == null || definition == null)
                return false;
            foreach (object item in ObjectsForType(logbook, definition.ObjectType))
            {
                ICustomDataValueCollection values = item as ICustomDataValueCollection;
                if (values != null && values.GetCustomDataValue(definition) != null)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The distinct non-empty texts of the field among the items, sorted.
        /// </summary>
        public static IList<string> GetUniqueValues(ICustomDataFieldDefinition definition, IEnumerable items, bool caseSensitive)
        {
            StringComparer comparer = caseSensitive ? StringComparer.CurrentCulture : StringComparer.CurrentCultureIgnoreCase;
            SortedDictionary<string, string> values = new SortedDictionary<string, string>(comparer);
            foreach (object item in items)
            {
                ICustomDataValueCollection collection = item as ICustomDataValueCollection;
                if (collection == null)
                    continue;
                object value = collection.GetCustomDataValue(definition);
                string text = value != null ? value.ToString() : "";
                if (text.Length > 0 && !values.ContainsKey(text))
                    values.Add(text, text);
            }
            return new List<string>(values.Values);
        }

        /// <summary>
        /// The date an item stands at: an activity's start, an athlete entry's date, a piece of
        /// equipment's purchase date; DateTime.MinValue for anything else.
        /// </summary>
        public static DateTime ItemDate(ICustomDataValueCollection item)
        {
            if (item is IActivity)
                return ((IActivity)item).StartTime;
            if (item is IAthleteInfoEntry)
                return ((IAthleteInfoEntry)item).Date;
            if (item is IEquipmentItem)
                return ((IEquipmentItem)item).DatePurchased;
            return DateTime.MinValue;
        }

        /// <summary>
        /// The weight of an item in a time-weighted average: an activity's time in seconds, 1 for
        /// any other item.
        /// </summary>
        public static double ItemTimeWeight(ICustomDataValueCollection item)
        {
            if (item is IActivity)
                return ActivityInfoCache.Instance.GetInfo((IActivity)item).Time.TotalSeconds;
            return 1;
        }

        #endregion

        #region Xml

        /// <summary>
        /// Null when the id, the object type or the data type can't be read.
        /// </summary>
        public static CustomDataFieldDefinition ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
        {
            try
            {
                Guid id = new Guid(node.GetAttribute(xmlTags.id));
                Type type = typeof(IActivity).Assembly.GetType(node.GetAttribute(xmlTags.objectType), false);
                if (type == null)
                    return null;
                ICustomDataFieldObjectType objectType = CustomDataFieldDefinitions.StandardObjectType(type);
                ICustomDataFieldDataType dataType = CustomDataFieldDefinitions.StandardDataType(new Guid(node.GetAttribute(xmlTags.dataType)));
                if (objectType == null || dataType == null)
                    return null;
                CustomDataFieldDefinition definition = new CustomDataFieldDefinition(id, objectType, dataType);
                definition.name = node.GetAttribute(xmlTags.name);
                definition.options = node.GetAttribute(xmlTags.options);
                definition.groupAggregation = Util.XmlUtils.ReadEnumAttrib<CustomDataFieldGroupAggregation.AggregationType>(node, xmlTags.groupAggregation, CustomDataFieldGroupAggregation.AggregationType.None);
                return definition;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        public static void WriteXml(ICustomDataFieldDefinition definition, XmlDocument xmlDoc, XmlElement node)
        {
            node.SetAttribute(xmlTags.id, definition.Id.ToString());
            node.SetAttribute(xmlTags.name, definition.Name);
            node.SetAttribute(xmlTags.objectType, definition.ObjectType.Type.FullName);
            node.SetAttribute(xmlTags.dataType, definition.DataType.Id.ToString());
            if (definition.Options.Length > 0)
                node.SetAttribute(xmlTags.options, definition.Options);
            node.SetAttribute(xmlTags.groupAggregation, definition.GroupAggregation.ToString());
        }

        #endregion
    }
}
