/*
 * Supplies a tree list with its rows: the input list is the top level, and each expandable group
 * with children lists its subgroups and then its items. Parent lookups use a child-to-group map
 * that GetChildren fills the first time it lists a group; when that map has no entry, GetParent
 * searches depth-first from the top-level list. InputChanged empties both caches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.SportTracks.Data;

namespace DravoVanSoftware.SportTracks.UI.Content
{
	class GroupedItemContentProvider<T> : DefaultContentProvider
	{
		/// <summary>
		/// Top-level list set by InputChanged or GetElements; FindParent starts its search here.
		/// </summary>
		private IList rootItems;

		private IDictionary childParents = new Hashtable();
		/// <summary>
		/// Used as a set: a group is added once its children are in childParents, so they are
		/// recorded only on the first GetChildren call for that group.
		/// </summary>
		private IDictionary parents = new Hashtable();

		public override void InputChanged(object oldInput, object newInput)
		{
			if (newInput is IList)
				rootItems = (IList)newInput;
			else
				rootItems = null;

			// The cached links belong to the old input, so GetParent would otherwise return groups
			// that are no longer shown.
			childParents.Clear();
			parents.Clear();
		}

		public override IList GetChildren(object parentElement)
		{
			if (HasChildren(parentElement) && (parentElement is GroupedItem<T>))
			{
				GroupedItem<T> group = (GroupedItem<T>)parentElement;

				ArrayList result = new ArrayList();
				result.AddRange((ICollection)group.ChildSubGroups);
				result.AddRange((ICollection)group.ChildItems.Values);

				if (!parents.Contains(parentElement))
				{
					parents.Add(parentElement, null);
					foreach (object o in result)
					{
						childParents.Add(o, parentElement);
					}
				}

				return result;
			}
			return new ArrayList();
		}

		public override IList GetElements(object inputElement)
		{
			if (inputElement is IList)
			{
				rootItems = (IList)inputElement;
				return rootItems;
			}

			return base.GetElements(inputElement);
		}

		public override object GetParent(object element)
		{
			if (element == null)
				return null;

			if (childParents.Contains(element))
			{
				return childParents[element];
			}
			else
			{
				// Reached when the element's parent has never been listed by GetChildren.
				return FindParent(rootItems, element);
			}
		}

		public override bool HasChildren(object element)
		{
			if (element is GroupedItem<T>)
			{
				GroupedItem<T> group = (GroupedItem<T>)element;
				// A group that is not expandable, or has no subgroups or items, shows as a leaf.
				return group.IsExpandable && ((group.ChildItems.Count + group.ChildSubGroups.Count) > 0);
			}

			return false;
		}

		/// <summary>
		/// Returns the first expandable group that directly holds element, as a T key of ChildItems
		/// or as one of ChildSubGroups; it returns null when nothing matches or items is null.
		/// </summary>
		private GroupedItem<T> FindParent(IEnumerable items, object element)
		{
			if (items == null)
				return null;

			foreach (object o in items)
			{
				if (o is GroupedItem<T>)
				{
					GroupedItem<T> group = (GroupedItem<T>)o;

					// A group that is not expandable is skipped together with all its subgroups.
					if (group.IsExpandable)
					{
						if (element is T)
						{
							if (group.ChildItems.ContainsKey((T)element))
							{
								return group;
							}
						}
						else if ((element is GroupedItem<T>) && group.ChildSubGroups.Contains((GroupedItem<T>)element))
						{
							return group;
						}

						if (group.ChildSubGroups.Count > 0)
						{
							GroupedItem<T> find = FindParent(group.ChildSubGroups, element);
							if (find != null)
								return find;
						}
					}
				}
			}
			return null;
		}
	}
}
