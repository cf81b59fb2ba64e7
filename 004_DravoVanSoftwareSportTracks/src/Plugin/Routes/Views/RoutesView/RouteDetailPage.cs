/*
 * Base for route detail pages. It turns the generic selection into routes: the routes selected
 * directly, the route groups, or both merged. It subscribes to PropertyChanged on every selected
 * route so that an edit to a route triggers RefreshControls on the UI thread. It can also send a
 * distance range on the single selected route to a separate track-selection provider. The route
 * listeners are rebuilt whenever the selection provider or the selected items change, each time
 * before the base class refreshes, and are removed when the control is disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.SportTracks.Data;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals.Util;

namespace DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView
{
    class RouteDetailPage : DetailPageBase
    {
        /// <summary>
        /// Separate from the base SelectionProvider: this one receives the distance selection
        /// written by RefreshRouteSelectedDistances and may be null, in which case nothing is
        /// written.
        /// </summary>
        private ISelectionProvider<IItemTrackSelectionInfo> routeSelectionProvider;
        /// <summary>
        /// True only while RefreshRouteSelectedDistances runs, so derived classes can tell
        /// selection changes they caused from other ones.
        /// </summary>
        protected bool refreshingRouteSelection;
        /// <summary>
        /// Routes currently subscribed to, kept so that the same objects can be unsubscribed later,
        /// even after the selection has moved on.
        /// </summary>
        private IList<INotifyPropertyChanged> observedRoutes;
        private RouteDetailPage() : this(Guid.Empty) { }
        public RouteDetailPage(Guid id)
            :
            base(id)
        {
            observedRoutes = new List<INotifyPropertyChanged>();
            // Removing the route listeners on dispose stops subscribed routes from keeping
            // references to this page through their handlers.
            Disposed += new EventHandler(Dispose);
        }
        private void Dispose(object sender, EventArgs e)
        {
            RemoveRouteListeners();
        }
        public ISelectionProvider<IItemTrackSelectionInfo> RouteSelectionProvider
        {
            get
            {
                return routeSelectionProvider;
            }
            set
            {
                // The setter always raises the change hook, even when the same provider is
                // assigned again.
                routeSelectionProvider = value;
                OnRouteSelectionProviderChanged();
            }
        }

        public IRoute SelectedRoute
        {
            get
            {
                // Reads from the base SelectionProvider, not from RouteSelectionProvider; its
                // result is null-checked where it is used below.
                return CollectionUtils.GetSingleItemOfType<IRoute>(SelectionProvider.SelectedItems);
            }
        }

        public IList<IRoute> SelectedRoutes
        {
            get
            {
                return CollectionUtils.GetItemsOfType<IRoute>(SelectionProvider.SelectedItems);
            }
        }

        public IList<GroupedItem<IRoute>> SelectedRouteGroups
        {
            get
            {
                return CollectionUtils.GetItemsOfType<GroupedItem<IRoute>>(SelectionProvider.SelectedItems);
            }
        }

        /// <summary>
        /// Returns all selected routes, including the children of any Route Groups.
        /// </summary>
        public IList<IRoute> AllSelectedRoutes
        {
            get
            {
                // Starts from a copy of the directly selected routes and appends group children
                // that are not already present, so a route chosen both directly and through a
                // group appears once. For example, route A selected plus a group holding A and B
                // gives [A, B]. Contains is a linear search, so the cost grows with the square of
                // the route count.
                IList<IRoute> routes = new List<IRoute>(SelectedRoutes);
                foreach (GroupedItem<IRoute> g in SelectedRouteGroups)
                {
                    foreach (IRoute route in g.ChildItems.Values)
                    {
                        if (!routes.Contains(route))
                        {
                            routes.Add(route);
                        }
                    }
                }
                return routes;
            }
        }

        protected override void OnSelectionProviderChanged()
        {
            // The listeners are rebuilt before the base call, so the refresh the base triggers
            // already happens with the new routes observed.
            AddRouteListeners();
            base.OnSelectionProviderChanged();
        }

        protected override void OnSelectedItemsChanged()
        {
            AddRouteListeners();
            base.OnSelectedItemsChanged();
        }
        //
        // Summary:
        //     Triggered when RouteDetailPage.RouteSelectionProvider is changed
        protected virtual void OnRouteSelectionProviderChanged()
        {
        }


        //
        // Summary:
        //     Hook in to events in the selected routes when they may be changed, in order
        //     to provide a common way for derived classes get updated for route changes
        protected virtual void AddRouteListeners()
        {
            // Dropping the existing subscriptions first means repeated calls never subscribe a
            // route twice, which would fire OnRoutePropertyChanged more than once per change.
            RemoveRouteListeners();

            foreach (IRoute route in AllSelectedRoutes)
            {
                // The cast assumes every route implements INotifyPropertyChanged; a route that
                // does not throws InvalidCastException here, after the earlier routes have already
                // been subscribed.
                INotifyPropertyChanged notify = (INotifyPropertyChanged)route;
                notify.PropertyChanged += new PropertyChangedEventHandler(OnRoutePropertyChanged);
                observedRoutes.Add(notify);
            }
        }

        //
        // Summary:
        //     Unhook events in the selected route from AddRouteListeners()
        protected virtual void RemoveRouteListeners()
        {
            foreach (INotifyPropertyChanged notify in observedRoutes)
            {
                // A new delegate over the same target and method compares equal to the one added
                // in AddRouteListeners, so this removes it.
                notify.PropertyChanged -= new PropertyChangedEventHandler(OnRoutePropertyChanged);
            }
            observedRoutes.Clear();
        }

        //
        // Summary:
        //     Handle a property change of a selected route from AddRouteListeners()
        protected virtual void OnRoutePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Without a window handle, InvokeRequired and BeginInvoke cannot marshal to the UI
            // thread, so changes that arrive before the handle exists are dropped.
            if (!IsHandleCreated) return;
            if (this.InvokeRequired)
            {
                // From another thread, the call is queued to the UI thread without waiting and
                // re-enters this method there, where it reaches RefreshControls.
                MethodInvoker method = new MethodInvoker(() =>
                {
                    OnRoutePropertyChanged(sender, e);
                });
                BeginInvoke(method);
            }
            else
            {
                RefreshControls();
            }
        }

        protected void RefreshRouteSelectedDistances(float startMeters, float endMeters)
        {
            // Update the route selection
            try
            {
                // Set before the provider is touched and cleared in finally, so the flag is false
                // again even if the assignment throws.
                refreshingRouteSelection = true;

                IList<IItemTrackSelectionInfo> selection = new List<IItemTrackSelectionInfo>();
                IRoute selectedRoute = SelectedRoute;
                if (selectedRoute != null)
                {
                    // Stays null unless both ends are numbers. For example, 100 and 250 give a
                    // range of 100 to 250 metres, while a NaN at either end passes null as the
                    // range.
                    ValueRange<double> distanceMetersRange = null;
                    // Create a dummy empty data series based on the appropriate type
                    // Not pretty, but it's the underlying data type (e.g. int or double)
                    // that matters for the date collection
                    IValueRangeSeries<double> dummySeries = new ValueRangeSeries<double>();

                    if (!Single.IsNaN(startMeters) && !Single.IsNaN(endMeters))
                    {
                        distanceMetersRange = new ValueRange<double>(startMeters, endMeters);
                    }
                    // Adds at most one entry. With no single selected route, the list is empty,
                    // and it replaces whatever the track-selection provider held.
                    selection.Add(new GPSRouteItemSelectionInfo(
                                      selectedRoute, distanceMetersRange, dummySeries));
                }

                if (RouteSelectionProvider != null)
                {
                    RouteSelectionProvider.SelectedItems = selection;
                }
            }
            finally
            {
                refreshingRouteSelection = false;
            }
        }
    }
}
