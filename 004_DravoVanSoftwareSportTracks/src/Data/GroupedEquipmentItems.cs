/*
 * Groups equipment items for display by in-use state or by a single field (type, brand or usage),
 * producing GroupedItem nodes whose Name summarises their members. GroupItems first drops items
 * that are part of another item. It then builds the two in-use groups itself, or hands the items
 * to GroupItemsByPartsField with a factory that creates this class and a provider that returns the
 * chosen field's value. GroupBy.None and any other unhandled value yield null rather than a list.
 */
using System;
using System.Collections.Generic;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.Data
{
    class GroupedEquipmentItems : GroupedItem<IEquipmentItem>
    {
        /// <summary>
        /// ParseGroupBy matches stored strings against these member names, so renaming a member
        /// changes which strings parse.
        /// </summary>
        public enum GroupBy
        {
            None,
            InUse,
            Type,
            Brand,
            Usage,
        }

        public GroupedEquipmentItems(string groupHierarchy, Object groupItem, string groupName, IComparer<IEquipmentItem> comparer)
            : base(groupHierarchy, groupItem, groupName, comparer)
        {
        }

        /// <summary>
        /// Returns the single non-empty name shared by all contained items. Once two different
        /// non-empty names appear, it returns the localised multiple label in parentheses, and it
        /// returns "" when no item has a name. For example, names "A", "", "A" give "A", while "A",
        /// "B" give the multiple label.
        /// </summary>
        public string Name
        {
            get
            {
                string singleName = "";
                foreach (IEquipmentItem item in AllContainedItems)
                {
                    if (singleName.Length > 0 && item.Name.Length > 0 && item.Name != singleName)
                    {
                        return string.Format("({0})", CommonResources.Text.LabelMultiple);
                    }
                    else if (item.Name.Length > 0)
                    {
                        singleName = item.Name;
                    }
                }
                return singleName;
            }
        }

        /// <summary>
        /// Enum.Parse here is case-sensitive and throws on null, empty or unknown text. Every such
        /// failure maps to None.
        /// </summary>
        public static GroupBy ParseGroupBy(string groupBy)
        {
            try
            {
                return (GroupBy)Enum.Parse(typeof(GroupBy), groupBy);
            }
            catch
            {
                return GroupBy.None;
            }
        }

        public static IList<GroupedItem<IEquipmentItem>> GroupItems(IEnumerable<IEquipmentItem> items, GroupBy groupBy, IComparer<IEquipmentItem> comparer)
        {
            // First, filter out part of items - these will be in the item, not on the group
            IList<IEquipmentItem> realItems = new List<IEquipmentItem>();
            foreach (IEquipmentItem item in items)
            {
                if (item.PartOf == null)
                {
                    realItems.Add(item);
                }
            }

            // Then group by the selected field
            switch (groupBy)
            {
                case GroupBy.InUse:
                    return GroupItemsByInUse(realItems, comparer);

                case GroupBy.Type:
                case GroupBy.Brand:
                case GroupBy.Usage:
                    // Type, Brand and Usage share one path. The provider switches on groupBy to
                    // pick which field becomes the group key.
                    return GroupItemsByPartsField(realItems, new GroupedEquipmentItemsItemFactory(), new EquipmentItemFieldValueProvider(groupBy), comparer);

                // Callers must handle a null result for None.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds an "in use" group keyed by true and a "not in use" group keyed by false, adds
        /// each top-level item to one of them, and returns only the non-empty groups, in-use first.
        /// Empty input gives an empty list.
        /// </summary>
        private static IList<GroupedItem<IEquipmentItem>> GroupItemsByInUse(IList<IEquipmentItem> items, IComparer<IEquipmentItem> comparer)
        {
            GroupedEquipmentItems inUse = new GroupedEquipmentItems("inUse", true, DravoVanSoftware.SportTracks.Properties.Resources.Data_GroupedEquipmentItems_InUse_Text, comparer);
            GroupedEquipmentItems notInUse = new GroupedEquipmentItems("notInUse", false, DravoVanSoftware.SportTracks.Properties.Resources.Data_GroupedEquipmentItems_NotInUse_Text, comparer);

            foreach (IEquipmentItem item in items)
            {
                // Repeats the PartOf check, so this method also filters correctly if given
                // unfiltered items.
                if (item.PartOf == null)
                {
                    if (item.InUse)
                    {
                        inUse.ChildItems.Add(item, item);
                    }
                    else
                    {
                        notInUse.ChildItems.Add(item, item);
                    }
                }
            }

            IList<GroupedItem<IEquipmentItem>> groups = new List<GroupedItem<IEquipmentItem>>();
            if (inUse.ChildItems.Count > 0)
            {
                groups.Add(inUse);
            }
            if (notInUse.ChildItems.Count > 0)
            {
                groups.Add(notInUse);
            }
            return groups;
        }

        /// <summary>
        /// Lets the shared grouping code create GroupedEquipmentItems instances, so every resulting
        /// group exposes Name.
        /// </summary>
        protected class GroupedEquipmentItemsItemFactory : GroupItemFactory<IEquipmentItem>
        {
            public GroupedItem<IEquipmentItem> CreateGroupedItem(string groupHierarchy, object groupItem, string groupName, IComparer<IEquipmentItem> comparer)
            {
                return new GroupedEquipmentItems(groupHierarchy, groupItem, groupName, comparer);
            }
        }

        protected class EquipmentItemFieldValueProvider : ItemFieldValueProvider<IEquipmentItem>
        {
            GroupBy groupBy;

            public EquipmentItemFieldValueProvider(GroupBy groupBy)
            {
                this.groupBy = groupBy;
            }

            /// <summary>
            /// Returns a one-element key array. Type and Brand are trimmed, so values that differ
            /// only in surrounding spaces fall into the same group.
            /// </summary>
            public object[] GetValue(IEquipmentItem item)
            {
                switch (groupBy)
                {
                    case GroupBy.Type:
                        return new object[] { item.Type.Trim() };
                    case GroupBy.Brand:
                        return new object[] { item.Brand.Trim() };
                    case GroupBy.Usage:
                        {
                            EquipmentInfo info = new EquipmentInfo(item);
                            // The usage key is the text computed by an EquipmentInfo built around
                            // the item.
                            return new object[] { info.UsageText };
                        }
                    default:
                        return new object[] { "" };
                }
            }
        }
    }
}
