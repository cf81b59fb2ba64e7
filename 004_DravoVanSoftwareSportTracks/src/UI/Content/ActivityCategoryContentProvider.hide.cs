/*
 * Feeds an activity-category hierarchy to a TreeList by answering three questions about each
 * element: its children, whether it has any, and its parent. Elements that are not
 * IActivityCategory have no children and no parent.
 */
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.Common.Data.Fitness;
using System.Collections;

namespace DravoVanSoftware.SportTracks.UI.Content
{
    internal class ActivityCategoryContentProvider : DravoVanSoftware.Common.Visuals.TreeList.DefaultContentProvider
    {
        public override IList GetChildren(object parentElement)
        {
            if (parentElement is IActivityCategory)
            {
                // The subcategories are copied into a new ArrayList, so the tree gets a separate
                // list rather than the category's own collection.
                IList subCategories = new ArrayList();

                IActivityCategory category = (IActivityCategory)parentElement;
                foreach (IActivityCategory subCategory in category.SubCategories)
                {
                    subCategories.Add(subCategory);
                }
                return subCategories;
            }
            // Any other element, including null, returns null rather than an empty list.
            return null;
        }

        public override bool HasChildren(object element)
        {
            // A category with an empty SubCategories collection counts as a leaf, so the tree
            // shows no expander for it.
            return (element is IActivityCategory && ((IActivityCategory)element).SubCategories.Count > 0);
        }

        public override object GetParent(object element)
        {
            if (element is IActivityCategory)
            {
                IActivityCategory category = (IActivityCategory)element;
                return category.Parent;
            }
            return null;
        }
    }
}
