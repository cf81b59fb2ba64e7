/*
 * Builds text and images for a list that mixes single items with groups of them. GetText and
 * GetImage check the element's type in a fixed order: first ItemType, then GroupedItem<ItemType>,
 * and anything else goes straight to the wrapped provider. Each typed case goes through a
 * protected virtual overload. By default each overload also delegates to the wrapped provider, so
 * a subclass overrides only the item or group case it wants to change and inherits the rest.
 */
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;
using System.Drawing;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Data;

namespace DravoVanSoftware.SportTracks.UI.Content
{
    /// <summary>
    /// DefaultProviderType must implement ILabelProvider, since every fallback path calls its
    /// GetText or GetImage. ItemType and GroupByType have no constraints.
    /// </summary>
    internal class GroupedItemLabelProviderBase<DefaultProviderType, ItemType, GroupByType> : DefaultLabelProvider
        where DefaultProviderType : ILabelProvider
    {
        private DefaultProviderType defaultLabelProvider;
        private GroupByType groupBy;

        public GroupedItemLabelProviderBase(DefaultProviderType defaultLabelProvider, GroupByType groupBy)
        {
            this.defaultLabelProvider = defaultLabelProvider;
            this.groupBy = groupBy;
        }

        public GroupByType GroupBy
        {
            get
            {
                return groupBy;
            }
            set
            {
                groupBy = value;
            }
        }

        public override Image GetImage(object element, Column column)
        {
            // ItemType is tested before GroupedItem<ItemType>, so an element that matches both is
            // treated as a single item.
            if (element is ItemType)
            {
                return GetImage((ItemType)element, column);
            }
            else if (element is GroupedItem<ItemType>)
            {
                return GetImage((GroupedItem<ItemType>)element, column);
            }
            else
            {
                // This also handles elements of neither type, such as null, so the wrapped
                // provider decides what they show.
                return defaultLabelProvider.GetImage(element, column);
            }
        }

        public override string GetText(object element, Column column)
        {
            if (element is ItemType)
            {
                return GetText((ItemType)element, column);
            }
            else if (element is GroupedItem<ItemType>)
            {
                return GetText((GroupedItem<ItemType>)element, column);
            }
            else
            {
                return defaultLabelProvider.GetText(element, column);
            }
        }

        /// <summary>
        /// Exposed so subclass overrides can still fall back to the wrapped provider for columns
        /// they don't handle.
        /// </summary>
        protected DefaultProviderType DefaultLabelProvider
        {
            get
            {
                return defaultLabelProvider;
            }
        }

        protected virtual Image GetImage(ItemType item, Column column)
        {
            return defaultLabelProvider.GetImage(item, column);
        }

        protected virtual string GetText(ItemType item, Column column)
        {
            return defaultLabelProvider.GetText(item, column);
        }

        protected virtual Image GetImage(GroupedItem<ItemType> group, Column column)
        {
            return defaultLabelProvider.GetImage(group, column);
        }

        protected virtual string GetText(GroupedItem<ItemType> group, Column column)
        {
            return defaultLabelProvider.GetText(group, column);
        }
    }
}
