using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Data;

namespace DravoVanSoftware.SportTracks.Data
{
    /// <summary>
    /// Ordered list of custom field definitions. Reordering only swaps an item past others of the
    /// same object type, so fields of each type keep their relative order.
    /// </summary>
    internal class CustomDataFieldDefinitionList : ObservableCollection<ICustomDataFieldDefinition>, ICustomDataFieldDefinitionList
    {
        /// <summary>
        /// Adds a new custom data field definition to the logbook
        /// </summary>
        /// <param name="objectType">The object type that the field is for</param>
        /// <param name="dataType">The data type</param>
        /// <param name="name">The name of the field</param>
        /// <returns>The newly created custom field</returns>
        public ICustomDataFieldDefinition Add(ICustomDataFieldObjectType objectType, ICustomDataFieldDataType dataType, string name)
        {
            // Each call makes a new Guid, so fields with equal names stay distinct.
            ICustomDataFieldDefinition field = new CustomDataFieldDefinition(Guid.NewGuid(), objectType, dataType);
            field.Name = name;
            this.Add(field);
            return field;
        }

        /// <summary>
        /// Adds a new custom data field definition to the logbook
        /// </summary>
        /// <param name="id">The ID of the custom data field to create</param>
        /// <param name="objectType">The object type that the field is for</param>
        /// <param name="dataType">The data type</param>
        /// <param name="name">The name of the field</param>
        /// <returns>The newly created custom field</returns>
        public ICustomDataFieldDefinition Add(Guid id, ICustomDataFieldObjectType objectType, ICustomDataFieldDataType dataType, string name)
        {
            ICustomDataFieldDefinition field = new CustomDataFieldDefinition(id, objectType, dataType);
            field.Name = name;
            this.Add(field);
            return field;
        }

        /// <summary>
        /// Moves an item up within the list. This also ensures that the item is in the same group
        /// as the higher item.
        /// </summary>
        /// <param name="item">The item to move</param>
        /// <returns>Returns true if the item was moved, false otherwise.</returns>
        public override bool MoveUp(ICustomDataFieldDefinition item)
        {
            // Searches upward for the nearest item of the same object type and takes its place.
            // Returns false when the item is missing, already first, or has no same-type item
            // above it.
            int oldIndex = this.IndexOf(item);
            if (oldIndex > 0)
            {
                Type itemType = item.ObjectType.Type;
                oldIndex--;
                while (oldIndex >= 0 && this[oldIndex].ObjectType.Type != itemType)
                {
                    oldIndex--;
                }
                if (oldIndex >= 0)
                {
                    this.Remove(item);
                    this.Insert(oldIndex, item);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves an item down within the list. This also ensures that the item is in the same group
        /// as the lower item.
        /// </summary>
        /// <param name="item">The item to move</param>
        /// <returns>Returns true if the item was moved, false otherwise.</returns>
        public override bool MoveDown(ICustomDataFieldDefinition item)
        {
            // Searches downward for the nearest same-type item. The scan stops at the last index
            // even when that item has another type, so the item can still move to the end.
            int oldIndex = this.IndexOf(item);
            // A missing item has index -1, so it passes this test; in that case the Remove below
            // does nothing and the item is inserted anyway.
            if (oldIndex < this.Count - 1)
            {
                Type itemType = item.ObjectType.Type;
                oldIndex++;
                while (oldIndex < this.Count - 1 && this[oldIndex].ObjectType.Type != itemType)
                {
                    oldIndex++;
                }
                if (oldIndex < this.Count)
                {
                    this.Remove(item);
                    // The index was taken before the removal, so the item lands just after the
                    // same-type item it was moved past; at the end it is appended.
                    if (oldIndex < this.Count)
                        this.Insert(oldIndex, item);
                    else
                        this.Add(item);
                    return true;
                }
            }
            return false;
        }
    }
}
