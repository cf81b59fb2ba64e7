/*
 * Checks that refreshing the equipment list keeps each group's expanded or collapsed state. After
 * every refresh, each group is looked up again through an item it contains. Changes to one item
 * trigger the refreshes while the other item's group is inspected.
 */
using System.Collections.Generic;
using System.Linq;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView;
using Xunit;

namespace DravoVanSoftware.Tests.Equipment
{
    /// <summary>
    /// The equipment list's refresh builds new groups; each keeps the open or closed state its
    /// group had before.
    /// </summary>
    [Collection("Application instance")]
    public class EquipmentListGroupsTests : TrialApplicationScope
    {
        [Fact]
        public void ARefreshLeavesEachGroupOpenOrClosedAsItWas()
        {
            Logbook logbook = new Logbook();
            IEquipmentItem nike = logbook.Equipment.Add();
            IEquipmentItem trek = logbook.Equipment.Add();
            using (EquipmentList list = new EquipmentList())
            {
                list.GroupBy = EquipmentList.DefaultGroupBy.ToString();
                list.Logbook = logbook;
                list.RefreshRowData(true);
                // One item is selected before the later refreshes run.
                list.SelectedItems = new object[] { trek };

                // The selected item changes before this refresh, and the other item's group must
                // still come back expanded.
                trek.InUse = false;
                list.RefreshRowData(true);
                Assert.True(list.IsExpanded(GroupOf(list, nike)));

                // Collapse nike's group, then change trek and refresh; the group rebuilt for nike
                // must come back collapsed.
                list.SetExpanded(GroupOf(list, nike), false);
                trek.Model = "Emonda";
                list.RefreshRowData(true);
                Assert.False(list.IsExpanded(GroupOf(list, nike)));
            }
        }

        private static GroupedItem<IEquipmentItem> GroupOf(EquipmentList list, IEquipmentItem item)
        {
            // Single throws unless exactly one group holds the item, so the lookup also checks
            // that the item sits in one group.
            return ((IList<GroupedItem<IEquipmentItem>>)list.RowData).Single(g => g.AllContainedItems.Contains(item));
        }
    }
}
