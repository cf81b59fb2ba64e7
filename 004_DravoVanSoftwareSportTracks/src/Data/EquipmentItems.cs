/*
 * Static filters over a sequence of equipment items that each build a new list and leave the input
 * untouched. They select by the InUse flag, by whether PartOf is set, or, for part assignment, by
 * combining those tests. The string-list helpers pass the items and a property name to
 * ReflectionUtils, and Types first narrows the items through NonPartItems.
 */
using System.Collections.Generic;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.UI.Comparer;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Data
{
	internal class EquipmentItems
    {
        /// <summary>
        /// Keeps items whose InUse is true in input order, and an empty input gives an empty list.
        /// </summary>
        public static IList<IEquipmentItem> InUseItems(IEnumerable<IEquipmentItem> equipmentItems)
        {
            IList<IEquipmentItem> tempVar = new List<IEquipmentItem>();
            foreach (IEquipmentItem equipmentItem in equipmentItems)
            {
                if (equipmentItem.InUse)
                {
                    tempVar.Add(equipmentItem);
                }
            }
            return tempVar;
        }

        /// <summary>
        /// Items with a PartOf owner count as parts, and NonPartItems below is the exact
        /// complement, so the two together split the input.
        /// </summary>
        public static IList<IEquipmentItem> PartItems(IEnumerable<IEquipmentItem> equipmentItems)
        {
            IList<IEquipmentItem> tempVar = new List<IEquipmentItem>();
            foreach (IEquipmentItem equipmentItem in equipmentItems)
            {
                if (equipmentItem.PartOf != null)
                {
                    tempVar.Add(equipmentItem);
                }
            }
            return tempVar;
        }

        public static IList<IEquipmentItem> NonPartItems(IEnumerable<IEquipmentItem> equipmentItems)
        {
            IList<IEquipmentItem> tempVar = new List<IEquipmentItem>();
            foreach (IEquipmentItem equipmentItem in equipmentItems)
            {
                if (equipmentItem.PartOf == null)
                {
                    tempVar.Add(equipmentItem);
                }
            }
            return tempVar;
        }

        /// <summary>
        /// Returns an empty list when assignToItem already has sub-parts. Otherwise a candidate
        /// must be top-level (PartOf null), in use, and not assignToItem itself, and the result is
        /// sorted by EquipmentComparer.Default() rather than kept in input order.
        /// </summary>
        public static IList<IEquipmentItem> AssignablePartOwners(IEnumerable<IEquipmentItem> equipmentItems, IEquipmentItem assignToItem)
        {
            List<IEquipmentItem> assignablePartOwners = new List<IEquipmentItem>();
            if (assignToItem.SubParts.Count == 0)
            {
                foreach (IEquipmentItem equipmentItem in equipmentItems)
                {
                    if (equipmentItem.PartOf == null && equipmentItem != assignToItem && equipmentItem.InUse)
                    {
                        assignablePartOwners.Add(equipmentItem);
                    }
                }
            }
            assignablePartOwners.Sort(EquipmentComparer.Default());
            return assignablePartOwners;
        }

        /// <summary>
        /// The property is named by a string, so a renamed property is not caught by the compiler.
        /// </summary>
        public static IList<string> Brands(IEnumerable<IEquipmentItem> equipmentItems)
        {
            return ReflectionUtils.GetUniqueStringPropertyValues(equipmentItems, "Brand");
        }

		public static IList<string> PurchaseLocations(IEnumerable<IEquipmentItem> equipmentItems)
		{
            return ReflectionUtils.GetUniqueStringPropertyValues(equipmentItems, "PurchaseLocation");
		}

		/// <summary>
		/// Only top-level items contribute here, so a part's Type never appears in this list.
		/// </summary>
		public static IList<string> Types(IEnumerable<IEquipmentItem> equipmentItems)
		{
            return ReflectionUtils.GetUniqueStringPropertyValues(EquipmentItems.NonPartItems(equipmentItems), "Type");
		}
	}
}
