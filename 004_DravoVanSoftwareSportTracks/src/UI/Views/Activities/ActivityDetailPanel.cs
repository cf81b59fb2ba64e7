using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;
using DravoVanSoftware.Common.Visuals.GPS.MapControlLayer;
using DravoVanSoftware.SportTracks.UI.Controls;

namespace DravoVanSoftware.SportTracks.UI.Views.Activities
{
    /// <summary>
    /// Detail side of the older daily activities view: the activity detail pages on the left and
    /// the route map on the right. A chart range or zone picked on a page is shown on the route;
    /// the map's double-clicks, route edits and splitter moves go to the listeners.
    /// </summary>
    internal class ActivityDetailPanel : UserControl
    {
        private readonly SplitContainer splitContainerMain = new SplitContainer();
        private readonly ActivityDetailPagesPanel panelPages = new ActivityDetailPagesPanel();
        private readonly RoutePanelWithBanner panelRoute = new RoutePanelWithBanner();
        private readonly ActivityRouteInfoProvider routeInfoProvider = new ActivityRouteInfoProvider();
        private IActivity activity;

        public ActivityDetailPanel()
        {
            splitContainerMain.SuspendLayout();
            SuspendLayout();
            panelPages.Dock = DockStyle.Fill;
            panelRoute.BackColor = Color.Transparent;
            panelRoute.Dock = DockStyle.Fill;
            splitContainerMain.Dock = DockStyle.Fill;
            splitContainerMain.FixedPanel = FixedPanel.Panel1;
            splitContainerMain.Panel1.Controls.Add(panelPages);
            splitContainerMain.Panel2.Controls.Add(panelRoute);
            splitContainerMain.Size = new Size(1212, 333);
            splitContainerMain.SplitterDistance = 400;
            splitContainerMain.SplitterWidth = 3;
            Controls.Add(splitContainerMain);
            Size = new Size(1212, 333);
            splitContainerMain.ResumeLayout(false);
            ResumeLayout(false);

            panelRoute.InfoProvider = routeInfoProvider;
            // Both sides start in this state; the maximize handlers toggle from it.
            panelRoute.ViewState = ViewPanel.PanelState.Panel2LowerHalf;

            splitContainerMain.SplitterMoved += new SplitterEventHandler(splitContainerMain_SplitterMoved);
            panelPages.MaximizeViewButtonClick += new EventHandler(panelPages_MaximizeViewButtonClick);
            panelPages.RouteSelectionChanged = new ActivityDetailPagesPanel.RouteSelectionChangedHandler(panelPages_RouteSelectionChanged);
            panelRoute.MaximizeViewButtonClick += new EventHandler(panelRoute_MaximizeViewButtonClick);
            panelRoute.RouteMouseDoubleClick += new MouseEventHandler(panelRoute_RouteMouseDoubleClick);
            panelRoute.RouteModified += new EventHandler(panelRoute_RouteModified);
        }

        /// <summary>
        /// Width of the pages side in pixels; resizing the control changes only the map's width.
        /// </summary>
        public int DetailWidth
        {
            get { return splitContainerMain.SplitterDistance; }
            set { splitContainerMain.SplitterDistance = value; }
        }

        /// <summary>The map object under the mouse.</summary>
        public IMapControlObject RouteHighlight
        {
            get { return panelRoute.Highlight; }
        }

        /// <summary>The route as shown (and edited) on the map.</summary>
        public IGPSRoute GPSRoute
        {
            get { return panelRoute.GPSRoute; }
        }

        public event SplitterEventHandler DetailSplitterMoved;

        public event MouseEventHandler RouteMouseDoubleClick;

        public event EventHandler RouteModified;

        public void ThemeChanged(ITheme visualTheme)
        {
            panelPages.ThemeChanged(visualTheme);
            panelRoute.ThemeChanged(visualTheme);
        }

        public void UICultureChanged(System.Globalization.CultureInfo culture)
        {
            panelPages.UICultureChanged(culture);
            panelRoute.UICultureChanged(culture);
        }

        public void FitRouteToWindow()
        {
            panelRoute.FitRouteToWindow();
        }

        /// <summary>
        /// An activity was just added: its summary page opens ready for typing.
        /// </summary>
        public void AddedItem()
        {
            panelPages.AddedItem();
        }

        /// <summary>
        /// Shows both sides again, with the current page's chart back in its normal place.
        /// </summary>
        public void ResetPanelLocations()
        {
            panelPages.ResetPanelLocations();
            panelRoute.ViewState = ViewPanel.PanelState.Panel2LowerHalf;
            splitContainerMain.Panel1Collapsed = false;
            splitContainerMain.Panel2Collapsed = false;
        }

        public void ClearAll()
        {
            activity = null;
            routeInfoProvider.Activity = null;
            panelPages.Activity = null;
            panelRoute.ClearAll();
        }

        public void ShowActivity(IActivity activity)
        {
            this.activity = activity;
            routeInfoProvider.Activity = activity;
            panelPages.Activity = activity;
            panelRoute.ShowActivity(activity, RouteName(activity));
        }

        /// <summary>
        /// A group row: no pages, and one marker on the map for each activity with a route.
        /// </summary>
        public void ShowActivityGroup(IList<IActivity> activities, string name)
        {
            activity = null;
            routeInfoProvider.Activity = null;
            panelPages.Activity = null;

            IList<IMapMarker> markers = new List<IMapMarker>();
            foreach (IActivity groupActivity in activities)
            {
                if (groupActivity.GPSRoute != null && groupActivity.GPSRoute.Count > 0)
                {
                    markers.Add(new ActivityMapMarker(groupActivity));
                }
            }
            panelRoute.ShowMarkers(markers, name);
        }

        /// <summary>
        /// The shown activity changed: the pages are refreshed, and the map follows a new route or
        /// new laps.
        /// </summary>
        public void DataChanged(IList<string> propertiesSet)
        {
            if (activity == null)
                return;

            panelPages.RefreshPage();
            if (propertiesSet.Contains(Data.Activity.PropertyName.GPSRoute))
            {
                panelRoute.ShowActivity(activity, RouteName(activity));
            }
            else if (propertiesSet.Contains(Data.Activity.PropertyName.Laps))
            {
                panelRoute.RefreshLapMarkers();
            }
        }

        /// <summary>
        /// Name of the shown route, used for a saved map image: the activity's name, else its
        /// local start date.
        /// </summary>
        private static string RouteName(IActivity activity)
        {
            return string.IsNullOrEmpty(activity.Name) ? activity.StartTime.ToLocalTime().ToShortDateString() : activity.Name;
        }

        private void splitContainerMain_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (DetailSplitterMoved != null)
                DetailSplitterMoved(this, e);
        }

        private void panelPages_RouteSelectionChanged(object sender, ActivityDetailPagesPanel.RouteSelectionChangedEventArgs e)
        {
            panelRoute.SetSelectionDistanceMeters(e.ActualDistances, e.ZoomToSelection);
        }

        private void panelPages_MaximizeViewButtonClick(object sender, EventArgs e)
        {
            // Raised before the pages switch state, so ViewState still tells the old one: from the
            // normal state the pages take the whole panel, from the maximized one the map returns.
            switch (panelPages.ViewState)
            {
                case ViewPanel.PanelState.Panel2LowerHalf:
                    splitContainerMain.Panel2Collapsed = true;
                    break;
                case ViewPanel.PanelState.Panel3LowerLeft:
                    splitContainerMain.Panel2Collapsed = false;
                    break;
            }
        }

        private void panelRoute_MaximizeViewButtonClick(object sender, EventArgs e)
        {
            switch (panelRoute.ViewState)
            {
                case ViewPanel.PanelState.Panel3LowerRight:
                    splitContainerMain.Panel1Collapsed = false;
                    panelRoute.ViewState = ViewPanel.PanelState.Panel2LowerHalf;
                    break;
                case ViewPanel.PanelState.Panel2LowerHalf:
                    splitContainerMain.Panel1Collapsed = true;
                    panelRoute.ViewState = ViewPanel.PanelState.Panel3LowerRight;
                    break;
            }
        }

        private void panelRoute_RouteMouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (RouteMouseDoubleClick != null)
                RouteMouseDoubleClick(this, e);
        }

        private void panelRoute_RouteModified(object sender, EventArgs e)
        {
            if (RouteModified != null)
                RouteModified(this, e);
        }
    }
}
