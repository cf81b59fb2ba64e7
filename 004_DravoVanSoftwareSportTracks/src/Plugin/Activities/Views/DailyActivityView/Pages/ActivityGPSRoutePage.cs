/*
 * Map page that loads the current selection into a route control and keeps the control's selection
 * in step with the view's route selection in both directions. RefreshControls chooses what to
 * show: a single activity is shown with displayRoute true; a group adds only its activities that
 * have a GPS route, with displayRoute false; anything else empties the control and hides the map.
 * Selections made on the map are pushed to RouteSelectionProvider. Selections from the provider
 * are applied to the map only when some item displays its route, and the updatingRouteControl flag
 * stops that write from echoing back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping;
using RouteControlItem = DravoVanSoftware.SportTracks.UI.Controls.Mapping.RouteControlItem;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Pages
{
    /// <summary>
    /// Map page of the daily activity view: the selected activity's track (or the tracks of a
    /// selected group) on the route control, its selection shared with the view's other pages.
    /// </summary>
    internal class ActivityGPSRoutePage : ActivityDetailPage
    {
        private System.ComponentModel.IContainer components = null;
        private RouteControlWithToolbar routeControl;
        /// <summary>
        /// This flag is true only while OnRouteSelectionChanged writes the provider's selection
        /// into the control. It tells the SelectedItemsChanged handler to ignore that change.
        /// </summary>
        private bool updatingRouteControl;

        public ActivityGPSRoutePage()
            : base(new Guid("{3B8D2E61-7C94-4F0A-A5E2-6D1C9B0F4E73}"))
        {
            InitializeComponent();

            // Forwards map double-clicks through the page's own event, keeping the original
            // sender.
            routeControl.ItemDoubleClick += delegate(object sender, RouteControlEvents.ItemEventArgs e)
            {
                if (ItemDoubleClick != null) ItemDoubleClick(sender, e);
            };

            // The map's selection goes to the view's route selection, unless it came from there.
            routeControl.SelectedItemsChanged += delegate(object sender, EventArgs e)
            {
                // Without this guard, applying the provider's selection would raise
                // SelectedItemsChanged and write the same selection straight back to the provider.
                if (updatingRouteControl) return;
                if (RouteSelectionProvider != null)
                {
                    RouteSelectionProvider.SelectedItems = RouteSelectedItems;
                }
            };
        }

        public event RouteControlEvents.ItemEventHandler ItemDoubleClick;

        internal RouteControlWithToolbar RouteControl
        {
            get { return routeControl; }
        }

        public override void ThemeChanged(ITheme visualTheme)
        {
            base.ThemeChanged(visualTheme);
            routeControl.ThemeChanged(visualTheme);
        }

        public override void UICultureChanged(CultureInfo culture)
        {
            base.UICultureChanged(culture);
            routeControl.UICultureChanged(culture);
        }

        public override string PageName
        {
            get { return ""; }
        }

        protected override void OnRouteSelectionProviderChanged()
        {
            base.OnRouteSelectionProviderChanged();
            // Each new view's provider gets a handler that routes its selection changes to
            // OnRouteSelectionChanged.
            if (RouteSelectionProvider != null)
            {
                RouteSelectionProvider.SelectedItemsChanged += delegate(object sender, EventArgs e) { OnRouteSelectionChanged(); };
            }
        }

        /// <summary>
        /// One activity is shown with its track; a group shows its activities that have a track.
        /// Anything else clears the map.
        /// </summary>
        protected override void RefreshControls()
        {
            System.Collections.IList selected = SelectionProvider.SelectedItems;
            // Zero or several selected items clear the map; selecting two activities, for example,
            // shows nothing.
            if (selected == null || selected.Count != 1)
            {
                ClearAll();
                return;
            }

            object item = selected[0];
            if (item is IActivity)
            {
                IActivity activity = (IActivity)item;
                // A single activity is shown with displayRoute true, under its own name.
                ShowItems(new IActivity[] { activity }, activity.Name, true);
            }
            else if (item is GroupedActivities)
            {
                GroupedActivities group = (GroupedActivities)item;
                IList<IActivity> withRoute = new List<IActivity>();
                foreach (IActivity activity in group.AllContainedItems)
                {
                    // Group members without a GPS route are left out. A group with no routed
                    // members reaches ShowItems with an empty list, so DisplayMap becomes false.
                    if (GPSRouteItem.HasGpsRoute(activity)) withRoute.Add(activity);
                }
                ShowItems(withRoute, group.GroupName, false);
            }
            else
            {
                ClearAll();
            }
        }

        private void ClearAll()
        {
            // An empty array is passed rather than null.
            routeControl.Items = new IRouteControlItem[] { };
            routeControl.DisplayMap = false;
        }

        private void ShowItems(IList<IActivity> activities, string name, bool displayRoute)
        {
            IList<IRouteControlItem> items = new List<IRouteControlItem>();
            bool anyRoute = false;
            foreach (IActivity activity in activities)
            {
                items.Add(new RouteControlItem(displayRoute, activity));
                // The map is shown only if at least one activity has a GPS route. A single
                // activity without a track still gets an item, but the map stays hidden.
                if (GPSRouteItem.HasGpsRoute(activity)) anyRoute = true;
            }
            routeControl.DisplayMap = anyRoute;
            routeControl.ItemName = name;
            routeControl.Items = items;
        }

        private IList<IItemTrackSelectionInfo> RouteSelectedItems
        {
            // Converts the control's current selection into the provider's track selection form.
            get { return GPSRouteItemSelectionInfo.FromRouteControlSelection(routeControl.SelectedItems); }
            set
            {
                IList<IRouteControlSelection> newSelection;
                // The converter returns the control's new selection through the out parameter,
                // plus one selection to scroll into view. When that selection is null, no
                // scrolling happens.
                IRouteControlSelection selection = GPSRouteItemSelectionInfo.GetRouteControlSelection(value, routeControl.Items, out newSelection);
                routeControl.SelectedItems = newSelection;
                if (selection != null) routeControl.EnsureVisible(new IRouteControlSelection[] { selection });
            }
        }

        private void OnRouteSelectionChanged()
        {
            // Only a single shown track takes the selection of the other pages.
            bool showsDetail = false;
            // The loop looks for any item with DisplayRoute set. ShowItems passes true only for a
            // single activity, so a shown group ignores selections from the other pages.
            foreach (IRouteControlItem item in routeControl.Items)
            {
                if (item.DisplayRoute) showsDetail = true;
            }
            if (!showsDetail) return;
            // The finally block resets the flag even if applying the selection throws. Otherwise,
            // later map selections would stop reaching the provider.
            try
            {
                updatingRouteControl = true;
                // RouteSelectionProvider is non-null here, because this method runs only from the
                // handler attached to it.
                RouteSelectedItems = RouteSelectionProvider.SelectedItems;
            }
            finally
            {
                updatingRouteControl = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.routeControl = new DravoVanSoftware.SportTracks.UI.Controls.RouteControlWithToolbar();
            this.SuspendLayout();
            this.routeControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.routeControl.Location = new System.Drawing.Point(0, 0);
            this.routeControl.Name = "routeControl";
            this.routeControl.Size = new System.Drawing.Size(404, 273);
            this.routeControl.TabIndex = 0;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.routeControl);
            this.Name = "ActivityGPSRoutePage";
            this.Size = new System.Drawing.Size(404, 273);
            this.ResumeLayout(false);
        }
    }
}
