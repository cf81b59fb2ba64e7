/*
 * Lists only the activities an equipment item was used with. CreateRowFilter narrows the activity
 * list's normal row filter: an activity must be in the item's used-with collection and also pass
 * the base filter. Setting EquipmentItem re-reads the logbook from the plug-in's application and
 * refreshes the rows. When no item is set, the refresh clears the list instead of running the base
 * refresh.
 */
using System.Collections.Generic;
using System.ComponentModel;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Activities.Controls;

namespace DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView.Pages
{
    /// <summary>
    /// Activity list of the equipment history page: the logbook's activities that the equipment
    /// item was used with. Without an item the list is empty.
    /// </summary>
    class EquipmentItemActivitiesList : ActivityList
    {
        private IEquipmentItem equipmentItem;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IEquipmentItem EquipmentItem
        {
            get { return equipmentItem; }
            set
            {
                // Assigning the same item again skips both the logbook lookup and the refresh.
                if (equipmentItem == value)
                    return;
                equipmentItem = value;
                // The logbook is null when the plug-in has no application.
                Logbook = EquipmentPlugin.Instance.Application != null ? EquipmentPlugin.Instance.Application.Logbook : null;
                DoRefreshRowData();
            }
        }

        protected override void DoRefreshRowData()
        {
            if (equipmentItem == null)
            {
                ClearRowData();
                return;
            }
            base.DoRefreshRowData();
        }

        protected override IItemFilter<IActivity> CreateRowFilter()
        {
            return new UsedWithFilter(equipmentItem, base.CreateRowFilter());
        }

        private class UsedWithFilter : IItemFilter<IActivity>
        {
            private IEquipmentItem item;
            private IItemFilter<IActivity> inner;

            public UsedWithFilter(IEquipmentItem item, IItemFilter<IActivity> inner)
            {
                this.item = item;
                this.inner = inner;
            }

            public bool Matches(IActivity activity)
            {
                // The null check comes first, so a filter built without an item matches nothing.
                // The inner filter runs only for activities the item was used with.
                return item != null && item.ActivitiesUsedWith.Contains(activity) && inner.Matches(activity);
            }
        }
    }
}
