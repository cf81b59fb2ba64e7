using System.Collections;
using System.Collections.Generic;
using System.Drawing;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI.Content;

namespace DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView.Pages
{
    /// <summary>
    /// Tree of activity categories with their subcategories, one Name column, fully expanded.
    /// </summary>
    internal class ActivityCategoriesTree : TreeList
    {
        public ActivityCategoriesTree()
        {
            ContentProvider = new ActivityCategoryContentProvider();
            Columns.Add(new TreeList.Column("Name", null, 0, StringAlignment.Near));
        }

        /// <summary>
        /// The top-level categories shown; null or none empties the tree.
        /// </summary>
        public IEnumerable<IActivityCategory> Categories
        {
            set
            {
                IList rows = new ArrayList();
                if (value != null)
                {
                    foreach (IActivityCategory category in value)
                        rows.Add(category);
                }
                RowData = rows;
                SetExpanded(rows, true, true);
            }
        }
    }
}
