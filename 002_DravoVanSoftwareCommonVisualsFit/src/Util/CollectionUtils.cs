using System.Collections;
using System.Collections.Generic;

namespace DravoVanSoftware.Common.Visuals.Util
{
    /// <summary>
    /// Picks items of one type out of untyped lists, such as a list's selected items.
    /// </summary>
    public class CollectionUtils
    {
        /// <summary>The items of the list that are of ItemType, in list order; a null list gives none.</summary>
        public static IList<ItemType> GetItemsOfType<ItemType>(IList list)
        {
            List<ItemType> items = new List<ItemType>();
            if (list != null)
            {
                foreach (object item in list)
                {
                    if (item is ItemType)
                    {
                        items.Add((ItemType)item);
                    }
                }
            }
            return items;
        }

        /// <summary>The first item of ItemType, or the default when there is none.</summary>
        public static ItemType GetFirstItemOfType<ItemType>(IList list)
        {
            if (list != null)
            {
                foreach (object item in list)
                {
                    if (item is ItemType)
                    {
                        return (ItemType)item;
                    }
                }
            }
            return default(ItemType);
        }

        /// <summary>
        /// The item when the list holds exactly one item and it is of ItemType; otherwise the
        /// default.
        /// </summary>
        public static ItemType GetSingleItemOfType<ItemType>(IList list)
        {
            if (list != null && list.Count == 1 && list[0] is ItemType)
            {
                return (ItemType)list[0];
            }
            return default(ItemType);
        }
    }
}
