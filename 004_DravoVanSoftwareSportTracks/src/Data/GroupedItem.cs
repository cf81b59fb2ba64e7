using System;
using System.Collections.Generic;

namespace DravoVanSoftware.SportTracks
{
    /// <summary>
    /// A group of items and of sub-groups, as shown in a grouped list. (Its callers, in
    /// SportTracks.Util, .UI and .Plugin, find it in this namespace.)
    /// </summary>
    public interface IGroupedItem<T>
    {
        IList<T> Items { get; }
        IList<IGroupedItem<T>> SubGroups { get; }
    }
}

namespace DravoVanSoftware.SportTracks.Data
{
    /// <summary>
    /// Makes the group object of one grouping level.
    /// </summary>
    internal interface GroupItemFactory<T>
    {
        GroupedItem<T> CreateGroupedItem(string groupHierarchy, object groupItem, string groupName, IComparer<T> comparer);
    }

    /// <summary>
    /// Gives the group path of an item, outermost level first.
    /// </summary>
    internal interface ItemFieldValueProvider<T>
    {
        object[] GetValue(T item);
    }

    /// <summary>
    /// One group of a grouped list: its key object (GroupItem), its path ("a:b", GroupHierarchy),
    /// its items sorted by the comparer and its sub-groups.
    /// </summary>
    internal class GroupedItem<T> : IGroupedItem<T>
    {
        /// <summary>
        /// A filter that tells whether an item belongs in the grouped list.
        /// </summary>
        public interface ItemFilter<U>
        {
            bool MatchesFilter(U item);
        }

        /// <summary>
        /// Orders by the given comparer; items it finds equal keep the order they were added in,
        /// so two different items never collide as keys.
        /// </summary>
        private class StableComparer : IComparer<T>
        {
            private IComparer<T> comparer;
            private Dictionary<T, long> order = new Dictionary<T, long>();
            private long next;

            public StableComparer(IComparer<T> comparer)
            {
                this.comparer = comparer;
            }

            public int Compare(T x, T y)
            {
                if (object.Equals(x, y))
                    return 0;
                int result = comparer != null ? comparer.Compare(x, y) : 0;
                if (result != 0)
                    return result;
                return Order(x).CompareTo(Order(y));
            }

            private long Order(T item)
            {
                long value;
                if (!order.TryGetValue(item, out value))
                {
                    value = next++;
                    order.Add(item, value);
                }
                return value;
            }
        }

        private string groupHierarchy;
        private object groupItem;
        private string groupName;
        private IComparer<T> comparer;
        private SortedList<T, T> childItems;
        private List<GroupedItem<T>> childSubGroups = new List<GroupedItem<T>>();
        private bool isExpandable = true;
        private string groupNameResourceId;

        public GroupedItem(string groupHierarchy, object groupItem, string groupName, IComparer<T> comparer)
        {
            this.groupHierarchy = groupHierarchy;
            this.groupItem = groupItem;
            this.groupName = groupName ?? "";
            this.comparer = comparer;
            this.childItems = new SortedList<T, T>(new StableComparer(comparer));
        }

        public string GroupHierarchy
        {
            get { return groupHierarchy; }
        }

        public object GroupItem
        {
            get { return groupItem; }
        }

        /// <summary>
        /// The text of GroupNameResourceId when set, else the name given.
        /// </summary>
        public virtual string GroupName
        {
            get
            {
                if (!string.IsNullOrEmpty(groupNameResourceId))
                {
                    string text = Properties.Resources.ResourceManager.GetString(groupNameResourceId, Properties.Resources.Culture);
                    if (text != null)
                        return text;
                }
                return groupName;
            }
        }

        public string GroupNameResourceId
        {
            get { return groupNameResourceId; }
            set { groupNameResourceId = value; }
        }

        public IComparer<T> Comparer
        {
            get { return comparer; }
        }

        public bool IsExpandable
        {
            get { return isExpandable; }
            set { isExpandable = value; }
        }

        /// <summary>
        /// The group's own items (each item is its own key).
        /// </summary>
        public SortedList<T, T> ChildItems
        {
            get { return childItems; }
        }

        /// <summary>
        /// Same list as ChildItems.
        /// </summary>
        public SortedList<T, T> Items
        {
            get { return childItems; }
        }

        public IList<GroupedItem<T>> ChildSubGroups
        {
            get { return childSubGroups; }
        }

        /// <summary>
        /// Same list as ChildSubGroups.
        /// </summary>
        public IList<GroupedItem<T>> SubGroups
        {
            get { return childSubGroups; }
        }

        /// <summary>
        /// The group's own items followed by those of its sub-groups, depth first.
        /// </summary>
        public IList<T> AllContainedItems
        {
            get
            {
                List<T> items = new List<T>(childItems.Values);
                foreach (GroupedItem<T> group in childSubGroups)
                    items.AddRange(group.AllContainedItems);
                return items;
            }
        }

        IList<T> IGroupedItem<T>.Items
        {
            get { return childItems.Values; }
        }

        IList<IGroupedItem<T>> IGroupedItem<T>.SubGroups
        {
            get { return childSubGroups.ConvertAll<IGroupedItem<T>>(delegate(GroupedItem<T> g) { return g; }); }
        }

        public override string ToString()
        {
            return GroupName;
        }

        /// <summary>
        /// Groups are equal when they are of the same class, on the same path, with equal keys, so
        /// a list keeps its open and selected groups when it is refreshed with new group objects.
        /// </summary>
        public override bool Equals(object obj)
        {
            GroupedItem<T> other = obj as GroupedItem<T>;
            return other != null && other.GetType() == GetType() && other.groupHierarchy == groupHierarchy
                && object.Equals(other.groupItem, groupItem);
        }

        public override int GetHashCode()
        {
            return (groupHierarchy ?? "").GetHashCode() ^ (groupItem != null ? groupItem.GetHashCode() : 0);
        }

        protected static IList<GroupedItem<U>> GroupItemsByPartsField<U>(IEnumerable<U> items, GroupItemFactory<U> factory,
            ItemFieldValueProvider<U> valueProvider, IComparer<U> comparer)
        {
            return GroupItemsByPartsField<U>(items, null, factory, valueProvider, comparer);
        }

        /// <summary>
        /// Groups the items that pass the filter (all when it is null) by the path the value
        /// provider gives: one level per path element, each item in the group of its last
        /// element. Groups on a level are sorted by their key when the keys compare, else by
        /// name. An empty path counts as the path "".
        /// </summary>
        protected static IList<GroupedItem<U>> GroupItemsByPartsField<U>(IEnumerable<U> items, IItemFilter<U> filter,
            GroupItemFactory<U> factory, ItemFieldValueProvider<U> valueProvider, IComparer<U> comparer)
        {
            List<GroupedItem<U>> roots = new List<GroupedItem<U>>();
            Dictionary<string, GroupedItem<U>> groups = new Dictionary<string, GroupedItem<U>>();
            foreach (U item in items)
            {
                if (filter != null && !filter.Matches(item))
                    continue;
                object[] path = valueProvider.GetValue(item);
                if (path == null || path.Length == 0)
                    path = new object[] { "" };

                GroupedItem<U> parent = null;
                string hierarchy = null;
                foreach (object part in path)
                {
                    string name = part != null ? part.ToString() : "";
                    hierarchy = hierarchy == null ? name : hierarchy + ":" + name;
                    GroupedItem<U> group;
                    if (!groups.TryGetValue(hierarchy, out group))
                    {
                        group = factory.CreateGroupedItem(hierarchy, part, name, comparer);
                        groups.Add(hierarchy, group);
                        if (parent == null)
                            roots.Add(group);
                        else
                            parent.ChildSubGroups.Add(group);
                    }
                    parent = group;
                }
                if (!parent.ChildItems.ContainsKey(item))
                    parent.ChildItems.Add(item, item);
            }
            GroupedItem<U>.SortGroups(roots);
            return roots;
        }

        private static void SortGroups(List<GroupedItem<T>> groups)
        {
            groups.Sort(CompareGroups);
            foreach (GroupedItem<T> group in groups)
                SortGroups(group.childSubGroups);
        }

        private static int CompareGroups(GroupedItem<T> x, GroupedItem<T> y)
        {
            IComparable key = x.groupItem as IComparable;
            if (key != null && y.groupItem != null && x.groupItem.GetType() == y.groupItem.GetType())
            {
                try
                {
                    return key.CompareTo(y.groupItem);
                }
                catch (ArgumentException)
                {
                }
            }
            return string.Compare(x.GroupName, y.GroupName, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
