/*
 * Forwards PropertyChanged from the data behind a route control's items through one event of its
 * own, keeping its subscriptions in step with the control. Each ItemsChanged drops every
 * subscription and subscribes afresh to the current items, so removed items stop reporting, and
 * the control's Disposed unhooks everything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DravoVanSoftware.Common.Visuals.Mapping;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping.RouteControl
{
    /// <summary>
    /// Passes on PropertyChanged of the activities and routes shown by a route control, following
    /// the control's item list as it changes. The sender is the changed activity or route.
    /// </summary>
    internal class RouteItemsDataChangeListener
    {
        private IRouteControl control;
        /// <summary>
        /// The objects subscribed to, kept so Unsubscribe detaches exactly these; a data object
        /// shared by several items is held once, so each of its changes is forwarded once.
        /// </summary>
        private List<INotifyPropertyChanged> items = new List<INotifyPropertyChanged>();

        public RouteItemsDataChangeListener(IRouteControl control)
        {
            this.control = control;
            control.ItemsChanged += OnItemsChanged;
            control.Disposed += delegate(object sender, EventArgs e)
            {
                control.ItemsChanged -= OnItemsChanged;
                Unsubscribe();
            };
            Subscribe();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnItemsChanged(object sender, EventArgs e)
        {
            // Unsubscribing first means a rebuilt list never leaves a handler attached twice or
            // attached to a dropped item.
            Unsubscribe();
            Subscribe();
        }

        /// <summary>
        /// Items whose Item doesn't raise PropertyChanged are skipped, and a null Items list leaves
        /// nothing subscribed.
        /// </summary>
        private void Subscribe()
        {
            if (control.Items == null)
                return;
            foreach (IRouteControlItem item in control.Items)
            {
                INotifyPropertyChanged data = item.Item as INotifyPropertyChanged;
                if (data != null && !items.Contains(data))
                {
                    data.PropertyChanged += OnItemPropertyChanged;
                    items.Add(data);
                }
            }
        }

        private void Unsubscribe()
        {
            foreach (INotifyPropertyChanged data in items)
                data.PropertyChanged -= OnItemPropertyChanged;
            items.Clear();
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(sender, e);
        }
    }
}
