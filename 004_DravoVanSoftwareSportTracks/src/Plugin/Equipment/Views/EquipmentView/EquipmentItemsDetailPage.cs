/*
 * Base detail page for equipment, resolving the current selection into equipment items and
 * refreshing the page when any of them changes. The selection may hold equipment items and grouped
 * items side by side; AllSelectedEquipmentItems merges both. Whenever the selection provider or
 * its selection changes, old PropertyChanged handlers are removed and new ones are attached to
 * each resolved item, and observedEquipmentItems records them so they can be detached later,
 * including on dispose. Change notifications from any thread end in RefreshControls on the UI
 * thread.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.Data;
using System.ComponentModel;
using System.Windows.Forms;

namespace DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView
{
    /// <summary>
    /// Shows data for the selection of equipment item treeitems.
    /// </summary>
    internal class EquipmentItemsDetailPage : DetailPageBase
    {
        // Observe exactly the same items that the selection provider has.
        private IList<INotifyPropertyChanged> observedEquipmentItems;

        private EquipmentItemsDetailPage()
            : this(Guid.Empty)
        {
        }

        public EquipmentItemsDetailPage(Guid id)
            : base(id)
        {
            observedEquipmentItems = new List<INotifyPropertyChanged>();
            // Clean up
            Disposed += delegate(object sender, EventArgs e)
            {
                RemoveEquipmentItemListeners();
            };
        }

        public IEquipmentItem SelectedEquipmentItem
        {
            get
            {
                return CollectionUtils.GetSingleItemOfType<IEquipmentItem>(SelectionProvider.SelectedItems);
            }
        }

        public IList<IEquipmentItem> SelectedEquipmentItems
        {
            get
            {
                return CollectionUtils.GetItemsOfType<IEquipmentItem>(SelectionProvider.SelectedItems);
            }
        }

        public IList<GroupedItem<IEquipmentItem>> SelectedEquipmentItemGroups
        {
            get
            {
                return CollectionUtils.GetItemsOfType<GroupedItem<IEquipmentItem>>(SelectionProvider.SelectedItems);
            }
        }

        /// <summary>
        /// Directly selected items come first, then the children of each selected group. Duplicates
        /// are skipped, so selecting A and a group holding A and B gives [A, B].
        /// </summary>
        public IList<IEquipmentItem> AllSelectedEquipmentItems
        {
            get
            {
                IList<IEquipmentItem> result = new List<IEquipmentItem>(SelectedEquipmentItems);
                foreach (GroupedItem<IEquipmentItem> group in SelectedEquipmentItemGroups)
                {
                    foreach (IEquipmentItem item in group.ChildItems.Values)
                    {
                        if (!result.Contains(item))
                            result.Add(item);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Listeners are rebuilt before the base handler runs, so they follow the new provider's
        /// selection.
        /// </summary>
        protected override void OnSelectionProviderChanged()
        {
            AddEquipmentItemListeners();
            base.OnSelectionProviderChanged();
        }

        protected override void OnSelectedItemsChanged()
        {
            AddEquipmentItemListeners();
            base.OnSelectedItemsChanged();
        }

        /// <summary>
        /// Detaching first keeps each item to one handler even when this runs several times for the
        /// same selection.
        /// </summary>
        protected virtual void AddEquipmentItemListeners()
        {
            RemoveEquipmentItemListeners();
            foreach (IEquipmentItem item in AllSelectedEquipmentItems)
            {
                item.PropertyChanged += new PropertyChangedEventHandler(OnEquipmentItemPropertyChanged);
                observedEquipmentItems.Add(item);
            }
        }

        protected virtual void RemoveEquipmentItemListeners()
        {
            foreach (INotifyPropertyChanged oldItem in observedEquipmentItems)
            {
                // A new delegate over the same target and method compares equal, so this removes
                // the handler added earlier.
                oldItem.PropertyChanged -= new PropertyChangedEventHandler(OnEquipmentItemPropertyChanged);
            }
            // Clearing the list lets a later call start over without detaching twice.
            observedEquipmentItems.Clear();
        }

        protected virtual void OnEquipmentItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Without a window handle there is nothing to refresh, and BeginInvoke would fail, so
            // the notification is dropped.
            if (!IsHandleCreated)
                return;

            // if we are running in a background thread, defer onto UI thread
            if (InvokeRequired)
            {
                // The queued call runs this method again on the UI thread, where InvokeRequired is
                // false and control reaches RefreshControls.
                BeginInvoke((MethodInvoker)delegate()
                {
                    OnEquipmentItemPropertyChanged(sender, e);
                });
                return;
            }

            RefreshControls();
        }
    }
}
