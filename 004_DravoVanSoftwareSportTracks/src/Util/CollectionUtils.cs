/*
 * Extends the shared collection helpers with a few more. They return the first element of any
 * sequence, find a string in a collection with or without case sensitivity, and flatten a mixed
 * list of items and item groups. The flattened list holds each distinct item once.
 */
using System;
using System.Collections.Generic;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.Util
{
    class CollectionUtils : DravoVanSoftware.Common.Visuals.Util.CollectionUtils
    {
        /// <summary>
        /// A null or empty collection returns default(ItemType), which cannot be told apart from a
        /// first element that equals the default.
        /// </summary>
        public static ItemType FirstElement<ItemType>(IEnumerable<ItemType> collection)
        {
            if (collection == null) return default(ItemType);
            IEnumerator<ItemType> enumerator = collection.GetEnumerator();
            if (enumerator != null && enumerator.MoveNext())
                return enumerator.Current;
            else
                return default(ItemType);
        }

        public static string FindString(ICollection<string> values, string value)
        {
            return FindString(values, value, false);
        }

        public static string FindString(ICollection<string> values, string value, bool caseSensitive)
        {
            // Only the search value is trimmed, not the candidates: " Run " matches "run" ignoring
            // case, but not "run ". A null value throws.
            value = value.Trim();
            // Both modes compare with the current culture's rules.
            StringComparison stringComparison = caseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;
            foreach (string val in values)
            {
                if (value.Equals(val, stringComparison))
                    return val;
            }
            // Null means no element matched.
            return null;
        }

        /// <summary>
        /// Direct items come first, in list order. Then come the items of each group, depth first.
        /// Contains, which compares with Equals, drops duplicates, so an item found both directly
        /// and in a group appears only once, at its first position.
        /// </summary>
        public static IList<ItemType> GetAllContainedItems<ItemType>(System.Collections.IList itemList)
        {
            List<ItemType> items = new List<ItemType>();
            foreach (ItemType item in GetItemsOfType<ItemType>(itemList))
            {
                if (!items.Contains(item))
                    items.Add(item);
            }
            AddGroupItems<ItemType>(GetItemsOfType<IGroupedItem<ItemType>>(itemList), items);
            return items;
        }

        private static void AddGroupItems<ItemType>(IList<IGroupedItem<ItemType>> groups, IList<ItemType> allItems)
        {
            foreach (IGroupedItem<ItemType> group in groups)
            {
                foreach (ItemType item in group.Items)
                {
                    if (!allItems.Contains(item))
                        allItems.Add(item);
                }
                // A group's own items are added before its subgroups are visited, and recursion
                // continues to any depth.
                AddGroupItems(group.SubGroups, allItems);
            }
        }
    }
}
