/*
 * Models one piece of equipment in the logbook and reads and writes it as XML: its text and number
 * fields, photos, prefill categories, nested sub-parts, extension data and custom field values.
 * Every property setter and both nested list classes go through OnPropertyChanged, which stamps
 * the metadata's modified time unless the owning Logbook is loading, then raises PropertyChanged.
 * SubPartList keeps each part's partOf back-reference in step with its owner's list, and the
 * PartOf setter works only through those lists. ReadXml fills fields directly, bypassing the
 * setters, recurses into nested sub-parts and reads the metadata last. WriteXml writes the same
 * layout, leaving out empty strings, NaN floats, an unset purchase date and empty lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Data
{
    /// <summary>
    /// One piece of equipment. A part (PartOf set) sits in its owner's SubParts and takes its type
    /// from the owner; an item's ActivitiesUsedWith is kept by the activities' equipment lists.
    /// Unset expected lives are NaN.
    /// </summary>
    internal class EquipmentItem : IEquipmentItem, IFirePropertyChanged
    {
        /// <summary>
        /// Attribute and element names of the stored XML, shared by ReadXml and WriteXml; renaming
        /// one makes existing files lose that value on reading. Custom field values carry their
        /// field id in the short attribute "f".
        /// </summary>
        private class xmlTags
        {
            public const string referenceId = "referenceId";
            public const string brand = "brand";
            public const string model = "model";
            public const string type = "type";
            public const string notes = "notes";
            public const string datePurchased = "datePurchased";
            public const string purchaseLocation = "purchaseLocation";
            public const string purchasePrice = "purchasePrice";
            public const string weightKilograms = "weightKilograms";
            public const string weightUnits = "weightUnits";
            public const string expectedLifeKilometers = "expectedLifeKilometers";
            public const string expectedLifeMonths = "expectedLifeMonths";
            public const string expectedLifeHours = "expectedLifeHours";
            public const string extraKilometersUsed = "extraKilometersUsed";
            public const string inUse = "inUse";
            public const string displayWithActivity = "displayWithActivity";
            public const string id = "id";
            public const string customDataField = "f";
            public const string Metadata = "Metadata";
            public const string Photo = "Photo";
            public const string PhotoThumbnail = "PhotoThumbnail";
            public const string PrefillCategories = "PrefillCategories";
            public const string ActivitiesUsedWith = "ActivitiesUsedWith";
            public const string Item = "Item";
            public const string SubParts = "SubParts";
            public const string EquipmentItem = "EquipmentItem";
            public const string ExtensionData = "ExtensionData";
            public const string CustomData = "CustomData";
            public const string Value = "Value";
        }

        /// <summary>
        /// Names passed to PropertyChanged; each matches the public property it reports, and the
        /// nested lists report SubParts and PrefillCategories through the same names.
        /// </summary>
        public class PropertyName
        {
            public const string Brand = "Brand";
            public const string Model = "Model";
            public const string Type = "Type";
            public const string Notes = "Notes";
            public const string DatePurchased = "DatePurchased";
            public const string PurchaseLocation = "PurchaseLocation";
            public const string PurchasePrice = "PurchasePrice";
            public const string WeightKilograms = "WeightKilograms";
            public const string WeightUnits = "WeightUnits";
            public const string ExpectedLifeKilometers = "ExpectedLifeKilometers";
            public const string ExpectedLifeMonths = "ExpectedLifeMonths";
            public const string ExpectedLifeHours = "ExpectedLifeHours";
            public const string ExtraKilometersUsed = "ExtraKilometersUsed";
            public const string InUse = "InUse";
            public const string DisplayWithActivity = "DisplayWithActivity";
            public const string Photo = "Photo";
            public const string PhotoThumbnail = "PhotoThumbnail";
            public const string PartOf = "PartOf";
            public const string SubParts = "SubParts";
            public const string PrefillCategories = "PrefillCategories";
            public const string ExtensionData = "ExtensionData";
        }

        /// <summary>
        /// Sub-parts: adding an item makes this item its owner (taking it from any other owner),
        /// removing it leaves it without one.
        /// </summary>
        private class SubPartList : Collection<IEquipmentItem>
        {
            /// <summary>
            /// The item whose SubParts this list is; parts added here get it as their partOf.
            /// </summary>
            private EquipmentItem owner;

            public SubPartList(EquipmentItem owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// An item already in the list is ignored, so adding twice neither duplicates it nor
            /// raises events. Items that are not EquipmentItem are stored but get no back-link.
            /// </summary>
            protected override void InsertItem(int index, IEquipmentItem item)
            {
                if (Contains(item))
                    return;
                EquipmentItem part = item as EquipmentItem;
                // Taking a part from another owner goes through that owner's SubParts.Remove, so
                // its RemoveItem clears the old link and raises SubParts on the old owner before
                // the link is set to this owner.
                if (part != null && part.partOf != null && part.partOf != owner)
                    part.partOf.SubParts.Remove(part);
                base.InsertItem(index, item);
                if (part != null)
                {
                    part.partOf = owner;
                    part.OnPropertyChanged(PropertyName.PartOf);
                }
                // Raised on every insert that is not skipped, after the part's own PartOf event.
                owner.OnPropertyChanged(PropertyName.SubParts);
            }

            protected override void RemoveItem(int index)
            {
                EquipmentItem part = this[index] as EquipmentItem;
                base.RemoveItem(index);
                // The link is cleared only while it still points at this owner, so a link already
                // moved elsewhere stays as it is.
                if (part != null && part.partOf == owner)
                {
                    part.partOf = null;
                    part.OnPropertyChanged(PropertyName.PartOf);
                }
                owner.OnPropertyChanged(PropertyName.SubParts);
            }

            protected override void SetItem(int index, IEquipmentItem item)
            {
                // Replacing goes through remove then insert, so the outgoing part loses its link
                // and the incoming one is taken from any other owner.
                RemoveItem(index);
                InsertItem(index, item);
            }

            protected override void ClearItems()
            {
                // Parts are removed one at a time from the end because base.ClearItems would not
                // call RemoveItem, leaving each part's partOf pointing here; clearing n parts
                // raises SubParts n times.
                while (Count > 0)
                    RemoveItem(Count - 1);
            }
        }

        /// <summary>
        /// A list that reports every change to its item.
        /// </summary>
        private class NotifyingList<T> : Collection<T>
        {
            private EquipmentItem owner;
            /// <summary>
            /// The single property name reported for every change to this list.
            /// </summary>
            private string propertyName;

            public NotifyingList(EquipmentItem owner, string propertyName)
            {
                this.owner = owner;
                this.propertyName = propertyName;
            }

            protected override void InsertItem(int index, T item)
            {
                base.InsertItem(index, item);
                // Each change is reported after the base list has changed, so handlers already see
                // the new contents.
                owner.OnPropertyChanged(propertyName);
            }

            protected override void RemoveItem(int index)
            {
                base.RemoveItem(index);
                owner.OnPropertyChanged(propertyName);
            }

            protected override void SetItem(int index, T item)
            {
                base.SetItem(index, item);
                owner.OnPropertyChanged(propertyName);
            }

            protected override void ClearItems()
            {
                base.ClearItems();
                // Clearing reports a change even when the list was already empty.
                owner.OnPropertyChanged(propertyName);
            }
        }

        #region Member variables

        private ILogbook logbook;
        /// <summary>
        /// A fresh Guid text for new items; ReadXml replaces it with the stored reference id, which
        /// activities and other files use to find this item.
        /// </summary>
        private string referenceId = Guid.NewGuid().ToString();
        /// <summary>
        /// Replaced as a whole by ReadXml, after everything else on the item has been read.
        /// </summary>
        private ItemMetadata metadata = new ItemMetadata();
        /// <summary>
        /// Set in the constructor and only swapped through SetExtensionData, so the DataChanged
        /// subscription follows it; WriteXml reads its Empty without a null check.
        /// </summary>
        private ExtensionData extensionData;
        private CustomDataFieldCollection customDataFieldCollection = new CustomDataFieldCollection();
        private string brand = "";
        private string model = "";
        private string type = "";
        private string notes = "";
        private DateTime datePurchased = DateTime.MinValue;
        private string purchaseLocation = "";
        private string purchasePrice = "";
        /// <summary>
        /// NaN means no weight given; WriteFloat leaves NaN values out of the XML, and ReadXml
        /// passes NaN as the value for a missing attribute.
        /// </summary>
        private float weightKilograms = float.NaN;
        private Weight.Units weightUnits = Weight.Units.Kilogram;
        private float expectedLifeKilometers = float.NaN;
        private float expectedLifeMonths = float.NaN;
        private float expectedLifeHours = float.NaN;
        /// <summary>
        /// Defaults to 0, not NaN, so it is always written, e.g. 0 becomes "0".
        /// </summary>
        private float extraKilometersUsed;
        private bool inUse = true;
        private bool displayWithActivity = true;
        private CachedImage photo;
        private CachedImage photoThumbnail;
        /// <summary>
        /// Only SubPartList writes this field; the PartOf setter changes it by adding to or
        /// removing from an owner's SubParts.
        /// </summary>
        private EquipmentItem partOf;
        private SubPartList subParts;
        private NotifyingList<IActivityCategory> prefillCategories;
        /// <summary>
        /// A plain list: changes to it raise no PropertyChanged and do not stamp the modified time.
        /// ReadXml does not fill it directly; it adds this item to each activity's EquipmentUsed
        /// instead.
        /// </summary>
        private List<IActivity> activitiesUsedWith = new List<IActivity>();

        #endregion

        /// <summary>
        /// Both notifying lists need this instance, so they are built here; SetExtensionData also
        /// subscribes to the empty extension data's DataChanged.
        /// </summary>
        public EquipmentItem(ILogbook logbook)
        {
            this.logbook = logbook;
            subParts = new SubPartList(this);
            prefillCategories = new NotifyingList<IActivityCategory>(this, PropertyName.PrefillCategories);
            SetExtensionData(new ExtensionData());
        }

        #region IEquipmentItem

        public string ReferenceId
        {
            get { return referenceId; }
        }

        public IItemMetadata Metadata
        {
            get { return metadata; }
        }

        /// <summary>
        /// Brand and model, e.g. "Acme Racer".
        /// </summary>
        public string Name
        {
            // Trim drops the joining space when one part is empty: brand "Acme" with model ""
            // gives "Acme", and both empty gives "".
            get { return (brand + " " + model).Trim(); }
        }

        public string Brand
        {
            get { return brand; }
            set { brand = value ?? ""; OnPropertyChanged(PropertyName.Brand); }
        }

        public string Model
        {
            get { return model; }
            set { model = value ?? ""; OnPropertyChanged(PropertyName.Model); }
        }

        /// <summary>
        /// A part's type names its owner ("Part of ...").
        /// </summary>
        public string Type
        {
            get
            {
                // The stored type stays in the field while the item is a part and comes back when
                // it is detached; WriteXml writes the stored value, not this text.
                if (partOf != null)
                    return string.Format(Properties.Resources.Data_EquipmentItem_PartOf, partOf.Name);
                return type;
            }
            set { type = value ?? ""; OnPropertyChanged(PropertyName.Type); }
        }

        public string Notes
        {
            get { return notes; }
            set { notes = value ?? ""; OnPropertyChanged(PropertyName.Notes); }
        }

        public DateTime DatePurchased
        {
            get { return datePurchased; }
            set { datePurchased = value; OnPropertyChanged(PropertyName.DatePurchased); }
        }

        public string PurchaseLocation
        {
            get { return purchaseLocation; }
            set { purchaseLocation = value ?? ""; OnPropertyChanged(PropertyName.PurchaseLocation); }
        }

        public string PurchasePrice
        {
            get { return purchasePrice; }
            set { purchasePrice = value ?? ""; OnPropertyChanged(PropertyName.PurchasePrice); }
        }

        public float WeightKilograms
        {
            get { return weightKilograms; }
            set { weightKilograms = value; OnPropertyChanged(PropertyName.WeightKilograms); }
        }

        public Weight.Units WeightUnits
        {
            get { return weightUnits; }
            set { weightUnits = value; OnPropertyChanged(PropertyName.WeightUnits); }
        }

        public float ExpectedLifeKilometers
        {
            get { return expectedLifeKilometers; }
            set { expectedLifeKilometers = value; OnPropertyChanged(PropertyName.ExpectedLifeKilometers); }
        }

        public float ExpectedLifeMonths
        {
            get { return expectedLifeMonths; }
            set { expectedLifeMonths = value; OnPropertyChanged(PropertyName.ExpectedLifeMonths); }
        }

        public float ExpectedLifeHours
        {
            get { return expectedLifeHours; }
            set { expectedLifeHours = value; OnPropertyChanged(PropertyName.ExpectedLifeHours); }
        }

        public float ExtraKilometersUsed
        {
            get { return extraKilometersUsed; }
            set { extraKilometersUsed = value; OnPropertyChanged(PropertyName.ExtraKilometersUsed); }
        }

        public bool InUse
        {
            get { return inUse; }
            set { inUse = value; OnPropertyChanged(PropertyName.InUse); }
        }

        public bool DisplayWithActivity
        {
            get { return displayWithActivity; }
            set { displayWithActivity = value; OnPropertyChanged(PropertyName.DisplayWithActivity); }
        }

        public IWebImage Photo
        {
            get { return photo; }
            // The given image is not kept: a new CachedImage is built from its Url and
            // ReferenceId, so the getter returns a different instance.
            set { photo = value != null ? new CachedImage(value.Url, value.ReferenceId) : null; OnPropertyChanged(PropertyName.Photo); }
        }

        public IWebImage PhotoThumbnail
        {
            get { return photoThumbnail; }
            set { photoThumbnail = value != null ? new CachedImage(value.Url, value.ReferenceId) : null; OnPropertyChanged(PropertyName.PhotoThumbnail); }
        }

        /// <summary>
        /// Setting moves the item into the new owner's SubParts (null makes it a top-level item).
        /// </summary>
        public IEquipmentItem PartOf
        {
            get { return partOf; }
            set
            {
                // Setting the current owner again does nothing and raises no event.
                if (value == partOf)
                    return;
                // Detaching first runs the old owner's RemoveItem, which clears partOf and raises
                // PartOf on this item.
                if (partOf != null)
                    partOf.SubParts.Remove(this);
                // Adding to the new owner's SubParts sets partOf and raises PartOf, so no separate
                // event is needed on this branch.
                if (value != null)
                    value.SubParts.Add(this);
                else
                    OnPropertyChanged(PropertyName.PartOf);
            }
        }

        public IList<IEquipmentItem> SubParts
        {
            get { return subParts; }
        }

        public IList<IActivityCategory> PrefillCategories
        {
            get { return prefillCategories; }
        }

        public IList<IActivity> ActivitiesUsedWith
        {
            get { return activitiesUsedWith; }
        }

        #endregion

        #region INotifyPropertyChanged, IExtensionData, ICustomDataValueCollection

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public so the nested lists and the extension data handler can report changes through it.
        /// The modified stamp is skipped only when the logbook is a Logbook whose Loading is true;
        /// with a null logbook or another ILogbook every change stamps it.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            Logbook owner = logbook as Logbook;
            if (owner == null || !owner.Loading)
                metadata.Modified = ItemMetadata.NowTime;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public byte[] GetExtensionData(Guid id)
        {
            // All four extension methods delegate to the current extensionData; writes there come
            // back through OnExtensionDataChanged as an ExtensionData property change.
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

        public object GetCustomDataValue(ICustomDataFieldDefinition fieldDefinition)
        {
            return customDataFieldCollection.GetCustomDataValue(fieldDefinition);
        }

        public void SetCustomDataValue(ICustomDataFieldDefinition fieldDefinition, object value)
        {
            // The item itself is passed along with the field and value to the collection holding
            // the values.
            customDataFieldCollection.SetCustomDataValue(this, fieldDefinition, value);
        }

        private void SetExtensionData(ExtensionData data)
        {
            // Unsubscribing from the old data before swapping keeps a replaced ExtensionData from
            // raising ExtensionData on this item.
            if (extensionData != null)
                extensionData.DataChanged -= OnExtensionDataChanged;
            extensionData = data;
            if (extensionData != null)
                extensionData.DataChanged += OnExtensionDataChanged;
        }

        private void OnExtensionDataChanged(object sender, EventArgs e)
        {
            // Any change inside the extension data is reported as one ExtensionData change, which
            // also stamps the modified time.
            OnPropertyChanged(PropertyName.ExtensionData);
        }

        #endregion

        public override string ToString()
        {
            return Name;
        }

        #region Xml

        /// <summary>
        /// Reads an item with its sub-parts (nested in it). Activities are read before equipment,
        /// so the activities it was used with are found in the logbook and linked here. Null when
        /// the element has no reference id.
        /// </summary>
        public static EquipmentItem ReadXml(ILogbook logbook, XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
        {
            // The constructor already builds the lists and empty extension data; fields below are
            // set directly, so no per-field events are raised while reading.
            EquipmentItem item = new EquipmentItem(logbook);
            item.referenceId = node.GetAttribute(xmlTags.referenceId);
            // A missing reference id discards the element; the sub-part loop below skips such null
            // results.
            if (item.referenceId.Length == 0)
                return null;
            item.brand = node.GetAttribute(xmlTags.brand);
            item.model = node.GetAttribute(xmlTags.model);
            item.type = node.GetAttribute(xmlTags.type);
            item.notes = node.GetAttribute(xmlTags.notes);
            string datePurchased = node.GetAttribute(xmlTags.datePurchased);
            if (datePurchased.Length > 0)
                item.datePurchased = XmlConvert.ToDateTime(datePurchased, "yyyy-MM-dd");
            item.purchaseLocation = node.GetAttribute(xmlTags.purchaseLocation);
            item.purchasePrice = node.GetAttribute(xmlTags.purchasePrice);
            // Each value given for a missing attribute equals the field's initializer (NaN,
            // Kilogram, 0 or true), matching what WriteXml leaves out.
            item.weightKilograms = XmlUtils.ReadFloatAttrib(node, xmlTags.weightKilograms, float.NaN);
            item.weightUnits = XmlUtils.ReadEnumAttrib<Weight.Units>(node, xmlTags.weightUnits, Weight.Units.Kilogram);
            item.expectedLifeKilometers = XmlUtils.ReadFloatAttrib(node, xmlTags.expectedLifeKilometers, float.NaN);
            item.expectedLifeMonths = XmlUtils.ReadFloatAttrib(node, xmlTags.expectedLifeMonths, float.NaN);
            item.expectedLifeHours = XmlUtils.ReadFloatAttrib(node, xmlTags.expectedLifeHours, float.NaN);
            item.extraKilometersUsed = XmlUtils.ReadFloatAttrib(node, xmlTags.extraKilometersUsed, 0);
            item.inUse = XmlUtils.ReadAttrib(node, xmlTags.inUse, true);
            item.displayWithActivity = XmlUtils.ReadAttrib(node, xmlTags.displayWithActivity, true);

            // Each photo element is optional; without one the image stays null.
            XmlElement photoNode = (XmlElement)node.SelectSingleNode("ns:" + xmlTags.Photo, nsmgr);
            if (photoNode != null)
                item.photo = CachedImage.ReadXml(xmlDoc, nsmgr, photoNode);
            XmlElement thumbnailNode = (XmlElement)node.SelectSingleNode("ns:" + xmlTags.PhotoThumbnail, nsmgr);
            if (thumbnailNode != null)
                item.photoThumbnail = CachedImage.ReadXml(xmlDoc, nsmgr, thumbnailNode);

            foreach (XmlElement categoryNode in node.SelectNodes("ns:" + xmlTags.PrefillCategories + "/ns:" + xmlTags.Item, nsmgr))
            {
                // Categories are looked up by reference id in the logbook's categories, so those
                // must already be loaded; ids that match no category are dropped without error.
                IActivityCategory category = ActivityCategory.FindCategoryById(logbook.ActivityCategories, categoryNode.GetAttribute(xmlTags.id));
                if (category != null)
                    item.prefillCategories.Add(category);
            }

            // Index of the logbook's activities by reference id, built once per item; if two
            // activities share an id, the later one wins.
            Dictionary<string, IActivity> activities = new Dictionary<string, IActivity>();
            foreach (IActivity activity in logbook.Activities)
                activities[activity.ReferenceId] = activity;
            foreach (XmlElement activityNode in node.SelectNodes("ns:" + xmlTags.ActivitiesUsedWith + "/ns:" + xmlTags.Item, nsmgr))
            {
                IActivity activity;
                // The link is made on the activity side by adding this item to its EquipmentUsed,
                // skipping activities that already list it; ids of unknown activities are ignored.
                if (activities.TryGetValue(activityNode.GetAttribute(xmlTags.id), out activity) && !activity.EquipmentUsed.Contains(item))
                    activity.EquipmentUsed.Add(item);
            }

            foreach (XmlElement partNode in node.SelectNodes("ns:" + xmlTags.SubParts + "/ns:" + xmlTags.EquipmentItem, nsmgr))
            {
                // Sub-parts are nested elements read by the same method, so each part links its
                // own activities and its own parts in turn.
                EquipmentItem part = ReadXml(logbook, xmlDoc, nsmgr, partNode);
                if (part != null)
                    item.subParts.Add(part);
            }

            XmlElement extensionDataNode = (XmlElement)node.SelectSingleNode("ns:" + xmlTags.ExtensionData, nsmgr);
            if (extensionDataNode != null)
            {
                ExtensionData data = new ExtensionData();
                // The read data replaces the empty one only when its ReadXml reports success, and
                // through SetExtensionData so the change subscription moves to it.
                if (data.ReadXml(xmlDoc, nsmgr, extensionDataNode))
                    item.SetExtensionData(data);
            }

            XmlNodeList valueNodes = node.SelectNodes("ns:" + xmlTags.CustomData + "/ns:" + xmlTags.Value, nsmgr);
            if (valueNodes.Count > 0)
            {
                // Field ids are keyed by Guid.ToString(), the same text WriteXml stores in the "f"
                // attribute, so the case-sensitive lookup matches them exactly. Only equipment
                // fields already in the logbook are mapped.
                IDictionary<string, ICustomDataFieldDefinition> fieldMapping = new Dictionary<string, ICustomDataFieldDefinition>();
                foreach (ICustomDataFieldDefinition definition in CustomDataFieldDefinition.FieldDefinitionsForObjectType(logbook.CustomDataFieldDefinitions, typeof(IEquipmentItem)))
                    fieldMapping[definition.Id.ToString()] = definition;
                foreach (XmlElement valueNode in valueNodes)
                {
                    ICustomDataFieldDefinition definition;
                    if (fieldMapping.TryGetValue(valueNode.GetAttribute(xmlTags.customDataField), out definition))
                    {
                        object value = definition.DataType.LoadValue(valueNode);
                        // Values for unknown fields, fields of other object types, or ones the
                        // data type loads as null are dropped.
                        if (value != null)
                            item.customDataFieldCollection.SetCustomDataValue(item, definition, value);
                    }
                }
            }

            // Read last, so the stored times win over the stamps made while reading.
            item.metadata = ItemMetadata.ReadXml(xmlDoc, nsmgr, (XmlElement)node.SelectSingleNode("ns:" + xmlTags.Metadata, nsmgr));
            return item;
        }

        /// <summary>
        /// Writes the item with its sub-parts nested in it.
        /// </summary>
        public static void WriteXml(IEquipmentItem item, XmlDocument xmlDoc, XmlElement node)
        {
            // The cast throws InvalidCastException for an IEquipmentItem that is not an
            // EquipmentItem, since the private fields are read directly.
            EquipmentItem equipment = (EquipmentItem)item;
            node.SetAttribute(xmlTags.referenceId, equipment.referenceId);
            if (equipment.brand.Length > 0) node.SetAttribute(xmlTags.brand, equipment.brand);
            if (equipment.model.Length > 0) node.SetAttribute(xmlTags.model, equipment.model);
            if (equipment.type.Length > 0) node.SetAttribute(xmlTags.type, equipment.type);
            if (equipment.notes.Length > 0) node.SetAttribute(xmlTags.notes, equipment.notes);
            // DateTime.MinValue stands for no purchase date and is left out; any time of day is
            // lost, since only the date is written.
            if (equipment.datePurchased != DateTime.MinValue)
                node.SetAttribute(xmlTags.datePurchased, XmlConvert.ToString(equipment.datePurchased, "yyyy-MM-dd"));
            if (equipment.purchaseLocation.Length > 0) node.SetAttribute(xmlTags.purchaseLocation, equipment.purchaseLocation);
            if (equipment.purchasePrice.Length > 0) node.SetAttribute(xmlTags.purchasePrice, equipment.purchasePrice);
            WriteFloat(node, xmlTags.weightKilograms, equipment.weightKilograms);
            // Written even at the Kilogram default; only the text fields, floats and date are left
            // out when unset.
            node.SetAttribute(xmlTags.weightUnits, equipment.weightUnits.ToString());
            WriteFloat(node, xmlTags.expectedLifeKilometers, equipment.expectedLifeKilometers);
            WriteFloat(node, xmlTags.expectedLifeMonths, equipment.expectedLifeMonths);
            WriteFloat(node, xmlTags.expectedLifeHours, equipment.expectedLifeHours);
            WriteFloat(node, xmlTags.extraKilometersUsed, equipment.extraKilometersUsed);
            // XmlConvert writes the booleans as "true" or "false".
            node.SetAttribute(xmlTags.inUse, XmlConvert.ToString(equipment.inUse));
            node.SetAttribute(xmlTags.displayWithActivity, XmlConvert.ToString(equipment.displayWithActivity));

            // The metadata element is always written, so ReadXml always finds one to read last.
            XmlElement metadataNode = xmlDoc.CreateElement(xmlTags.Metadata);
            node.AppendChild(metadataNode);
            ItemMetadata.WriteXml(equipment.metadata, xmlDoc, metadataNode);

            if (equipment.photo != null)
            {
                XmlElement photoNode = xmlDoc.CreateElement(xmlTags.Photo);
                node.AppendChild(photoNode);
                CachedImage.WriteXml(equipment.photo, xmlDoc, photoNode);
            }
            if (equipment.photoThumbnail != null)
            {
                XmlElement thumbnailNode = xmlDoc.CreateElement(xmlTags.PhotoThumbnail);
                node.AppendChild(thumbnailNode);
                CachedImage.WriteXml(equipment.photoThumbnail, xmlDoc, thumbnailNode);
            }

            // Both lists store reference ids only; ReadXml resolves them against the logbook's
            // categories and activities, and an empty list writes no element.
            WriteIds(xmlDoc, node, xmlTags.PrefillCategories, equipment.prefillCategories, delegate(IActivityCategory c) { return c.ReferenceId; });
            WriteIds(xmlDoc, node, xmlTags.ActivitiesUsedWith, equipment.activitiesUsedWith, delegate(IActivity a) { return a.ReferenceId; });

            // Parts are written as whole EquipmentItem elements under SubParts, recursively, so a
            // part's own parts nest one level deeper.
            if (equipment.subParts.Count > 0)
            {
                XmlElement partsNode = xmlDoc.CreateElement(xmlTags.SubParts);
                node.AppendChild(partsNode);
                foreach (IEquipmentItem part in equipment.subParts)
                {
                    XmlElement partNode = xmlDoc.CreateElement(xmlTags.EquipmentItem);
                    partsNode.AppendChild(partNode);
                    WriteXml(part, xmlDoc, partNode);
                }
            }

            // Nothing is written for empty extension data, so a reloaded item keeps the empty data
            // from its constructor.
            if (!equipment.extensionData.Empty)
            {
                XmlElement extensionDataNode = xmlDoc.CreateElement(xmlTags.ExtensionData);
                node.AppendChild(extensionDataNode);
                equipment.extensionData.WriteXml(xmlDoc, extensionDataNode);
            }

            if (equipment.customDataFieldCollection.Data.Count > 0)
            {
                XmlElement customDataNode = xmlDoc.CreateElement(xmlTags.CustomData);
                node.AppendChild(customDataNode);
                // Each value gets its own Value element: the field id in "f", and the content
                // written by the field's data type, which must read it back through LoadValue.
                foreach (KeyValuePair<ICustomDataFieldDefinition, object> data in equipment.customDataFieldCollection.Data)
                {
                    XmlElement valueNode = xmlDoc.CreateElement(xmlTags.Value);
                    customDataNode.AppendChild(valueNode);
                    valueNode.SetAttribute(xmlTags.customDataField, data.Key.Id.ToString());
                    data.Key.DataType.StoreValue(valueNode, data.Value);
                }
            }
        }

        /// <summary>
        /// Writes one child element named by the name argument, holding an Item element with an id
        /// attribute per entry; the converter picks the id, e.g. two categories give two Items
        /// holding their reference ids. An empty list writes nothing.
        /// </summary>
        private static void WriteIds<T>(XmlDocument xmlDoc, XmlElement node, string name, IList<T> items, Converter<T, string> id)
        {
            if (items.Count == 0)
                return;
            XmlElement listNode = xmlDoc.CreateElement(name);
            node.AppendChild(listNode);
            foreach (T item in items)
            {
                XmlElement itemNode = xmlDoc.CreateElement(xmlTags.Item);
                listNode.AppendChild(itemNode);
                itemNode.SetAttribute(xmlTags.id, id(item));
            }
        }

        private static void WriteFloat(XmlElement node, string attribute, float value)
        {
            // NaN marks an unset value and is left out; other values use XmlConvert's
            // culture-independent form, e.g. 2.5 becomes "2.5" and 0 becomes "0".
            if (!float.IsNaN(value))
                node.SetAttribute(attribute, XmlConvert.ToString(value));
        }

        #endregion
    }
}
