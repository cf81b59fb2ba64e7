/*
 * Combines a RoutePanel map view with an ActionBanner header that holds a maximize button and a
 * busy animation, and exposes the inner panel's methods and events through this control. Most
 * public members pass straight to panelRoute, and the panel's double-click, route-modified and
 * selection events are raised again with this control as sender. The banner menu lets the user
 * pick a map provider or toggle the map tools, and both choices are written to RoutesPlugin
 * preferences. Those preferences are read back when the control becomes visible and when the
 * banner text is refreshed, so the last chosen provider is restored.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.GPS.MapControlLayer.GPSRoutes;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.SportTracks.Plugin.Routes;
using DravoVanSoftware.SportTracks.UI.Views.Settings.Page.Display;
using DravoVanSoftware.SportTracks.UI.Views.Settings;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
    partial class RoutePanelWithBanner : UserControl
    {
        public RoutePanelWithBanner()
        {
            // Must run first, because the designer code creates the child controls that the lines
            // below load images into and attach handlers to.
            InitializeComponent();

            // load busy animation images
            animationBusy.Images = new Image[] {
                Properties.Resources.Image_16_Working01,
                Properties.Resources.Image_16_Working02,
                Properties.Resources.Image_16_Working03,
                Properties.Resources.Image_16_Working04,
                Properties.Resources.Image_16_Working05,
                Properties.Resources.Image_16_Working06,
                Properties.Resources.Image_16_Working07,
                Properties.Resources.Image_16_Working08,
                Properties.Resources.Image_16_Working09,
                Properties.Resources.Image_16_Working10,
                Properties.Resources.Image_16_Working11,
                Properties.Resources.Image_16_Working12,
                Properties.Resources.Image_16_Working13,
                Properties.Resources.Image_16_Working14,
                Properties.Resources.Image_16_Working15,
                Properties.Resources.Image_16_Working16,
            };

            // The View State button
            btnViewMaximize.Click += new EventHandler(btnViewMaximize_Click);

            // Actionbanner Click
            bannerRoute.MenuClicked += new System.EventHandler(bannerRoute_MenuClicked);

            // Three panel events are raised again from this control so listeners need not reach
            // the inner panel; DownloadStatusChanged instead drives the busy animation.
            panelRoute.RouteMouseDoubleClick += new MouseEventHandler(panelRoute_RouteMouseDoubleClick);
            panelRoute.DownloadStatusChanged += new EventHandler(panelRoute_DownloadStatusChanged);
            panelRoute.RouteModified += new EventHandler(panelRoute_RouteModified);
            panelRoute.SelectedChanged += new EventHandler(panelRoute_SelectedChanged);
        }

        #region Properties - Public

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IGPSRoute GPSRoute
        {
            // Read-only here; the route lives in the inner panel.
            get { return panelRoute.GPSRoute; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IInfoTextProvider InfoProvider
        {
            // Write-only; the value is handed to the inner panel and not kept by this control.
            set { panelRoute.InfoProvider = value; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IGPSBounds AddRouteBounds
        {
            set { panelRoute.AddRouteBounds = value; }
        }

        public ICollection<IMapControlObject> Selected
        {
            // Both accessors go to the inner panel, so this control holds no copy of the
            // selection.
            get { return panelRoute.Selected; }
            set { panelRoute.Selected = value; }
        }

        public IMapControlObject Highlight
        {
            get { return panelRoute.Highlight; }
        }

        /// <summary>
        /// Visual state of this view.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ViewPanel.PanelState ViewState
        {
            get { return viewState; }
            // Assigning a state also swaps the maximize button icon for the image ViewPanel gives
            // that state, keeping the icon in step with the last value set.
            set 
            { 
                viewState = value;
                btnViewMaximize.CenterImage = ViewPanel.ImageForPanelState(viewState);
            }
        }

        #endregion

        #region Events
        public event MouseEventHandler RouteMouseDoubleClick;
        public event EventHandler RouteModified;
        public event EventHandler SelectedChanged;
        /// <summary>
        /// Raised from the maximize button click with the button, not this control, as sender.
        /// </summary>
        public event EventHandler MaximizeViewButtonClick;
        #endregion

        #region Theme / Cultures
        public void ThemeChanged(ITheme visualTheme)
        {
            // Stored because the banner menu is rebuilt on every click with a renderer made from
            // this theme.
            theme = visualTheme;
            bannerRoute.ThemeChanged(visualTheme);
            panelRoute.ThemeChanged(visualTheme);
        }

        public void UICultureChanged(CultureInfo culture)
        {
            // Refreshing the banner text also reapplies the stored map provider to the panel
            // before the panel updates its own culture.
            RefershBannerText();
            panelRoute.UICultureChanged(culture);
        }
        #endregion

        #region MapInteractionControl Wrappers

        public void ClearAll()
        {
            panelRoute.ClearAll();
        }

        public void ShowActivity(IActivity activity, string name)
        {
            panelRoute.ShowActivity(activity, name);
        }

        public void ShowRoute(IGPSRoute route, string name)
        {
            panelRoute.ShowRoute(route, name);
        }

        public void ShowMarkers(IList<IMapMarker> markers, string name)
        {
            panelRoute.ShowMarkers(markers, name);
        }
        
        public void RefreshLapMarkers()
        {
            panelRoute.RefreshLapMarkers();
        }

        public void FitRouteToWindow()
        {
            panelRoute.FitRouteToWindow();
        }

        public void SetSelectionDistanceMeters(IList<ValueRange<float>> actualDistances, bool bZoomToSelection)
        {
            panelRoute.SetSelectionDistanceMeters(actualDistances, bZoomToSelection);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Runs the base first so normal visibility handling happens before the map provider and
        /// tools are restored.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            // Change the map provider when activate
            if (Visible)
            {
                // Restore the MapProvider.
                IMapProvider lastProvider = LastUsedMapProvider; // Avoid calling twice
                // Null when no id is stored or no registered provider has that id; the panel then
                // keeps whatever provider it already has.
                if (lastProvider != null)
                {
                    panelRoute.MapProvider = lastProvider;
                }
                // The map tools setting is reapplied on each show, so a toggle made elsewhere is
                // picked up here.
                panelRoute.ShowMapTools = RoutesPlugin.Instance.Preferences.RouteControl.ShowMapTools;
            }
        }
        #endregion

        #region Event Handlers

        private void btnViewMaximize_Click(object sender, EventArgs e)
        {
            if (MaximizeViewButtonClick != null)
                MaximizeViewButtonClick(sender, e);
        }

        private void bannerRoute_MenuClicked(object sender, EventArgs e)
        {
            // A new menu is built on each click, so the check marks always reflect the provider
            // the panel holds at that moment.
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.ShowCheckMargin = false;
            menu.Renderer = new ThemedToolStripRenderer(theme);

            ToolStripMenuItem menuItem;

            // The panel's "none" provider comes first, ahead of every provider the manager lists.
            menuItem = new ToolStripMenuItem(panelRoute.MapProviderNone.Name, null, new EventHandler(bannerRouteMenu_Select));
            menuItem.Tag = panelRoute.MapProviderNone;
            // Reference comparison: the item is checked only when the panel holds this exact
            // provider object.
            menuItem.Checked = panelRoute.MapProvider == menuItem.Tag;
            menu.Items.Add(menuItem);

            IList<IMapProvider> maps = MapProviderManager.Instance.AllMapProviders;
            foreach (IMapProvider map in maps)
            {
                menuItem = new ToolStripMenuItem(map.Name, null, new EventHandler(bannerRouteMenu_Select));
                menuItem.Tag = map;
                menuItem.Checked = panelRoute.MapProvider == menuItem.Tag;
                menu.Items.Add(menuItem);
            }

            menu.Items.Add(new ToolStripSeparator());

            {
                // The label names the action the click will perform, so it reads "hide" while the
                // tools are shown.
                string sText = Properties.Resources.UI_Views_Routes_ShowMapToolsAction_Text;
                if (panelRoute.ShowMapTools)
                    sText = Properties.Resources.UI_Views_Routes_HideMapToolsAction_Text;
                menuItem = new ToolStripMenuItem(sText, Properties.Resources.Image_16_Wrench, new EventHandler(toggleMapTools_Select));
                menu.Items.Add(menuItem);

                menu.Items.Add(new ToolStripSeparator());

                menuItem = new ToolStripMenuItem(Properties.Resources.Actions_OtherTasks_OpenSettingsView_Title, Common.Visuals.CommonResources.Images.Table16, new EventHandler(routeSettings_Select));
                menu.Items.Add(menuItem);

                menu.Width = 100;
                // Right-aligns the menu under the banner: with the banner's Right at 400 and a
                // width of 100, the point is x = 298 at the banner's bottom edge, converted from
                // parent to screen coordinates.
                menu.Show(bannerRoute.Parent.PointToScreen(new Point(bannerRoute.Right - menu.Width - 2, bannerRoute.Bottom)));
            }
        }

        private void bannerRouteMenu_Select(object sender, EventArgs e)
        {
            // Every item that carries a map provider uses this handler; the tag says which
            // provider was picked.
            if (sender is ToolStripItem)
            {
                ToolStripItem menuItem = sender as ToolStripItem;
                if (menuItem.Tag is IMapProvider)
                {
                    panelRoute.MapProvider = (IMapProvider)menuItem.Tag;
                    // The id is stored as a string, the same form LastUsedMapProvider compares
                    // against.
                    RoutesPlugin.Instance.Preferences.RouteControl.LastUsedMapId = panelRoute.MapProvider.Id.ToString();
                }
                else
                {
                    // An item whose tag is not an IMapProvider clears both the panel provider and
                    // the stored id.
                    panelRoute.MapProvider = null;
                    RoutesPlugin.Instance.Preferences.RouteControl.LastUsedMapId = null;
                }
                // Must follow the preference write, because the banner text is taken from the
                // stored id.
                RefershBannerText();

                panelRoute.SetFocusToMapControl();
            }
        }

        private void toggleMapTools_Select(object sender, EventArgs e)
        {
            // Flips the panel setting and saves the new value, so the next show restores it.
            panelRoute.ShowMapTools = !panelRoute.ShowMapTools;
            RoutesPlugin.Instance.Preferences.RouteControl.ShowMapTools = panelRoute.ShowMapTools;
            panelRoute.SetFocusToMapControl();
        }

        private void routeSettings_Select(object sender, EventArgs e)
        {
            // Opens the main view at the routes settings page by passing its page id as a
            // parameter string.
            RoutesPlugin.Instance.Application.ShowView(MainView.ViewId, "PageId=" + RoutesPage.PageId.ToString());
        }

        private void panelRoute_RouteMouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (RouteMouseDoubleClick != null)
                RouteMouseDoubleClick(this, e);
        }

        private void panelRoute_DownloadStatusChanged(object sender, EventArgs e)
        {
            // The provider's download queue length decides whether the busy animation shows.
            int queueSize = panelRoute.MapProvider.DownloadQueueSize;
            // An empty queue hides and stops the animation.
            if (queueSize == 0)
            {
                animationBusy.Visible = false;
                animationBusy.Stop();
            }
            else
            {
                // Started only when not already running, so repeated status changes do not restart
                // the frames; the tooltip below is still updated each time.
                if (!animationBusy.Running)
                {
                    animationBusy.Start();
                    animationBusy.Visible = true;
                }
                // The tooltip text is formatted with the current queue size.
                toolTip.SetToolTip(animationBusy, String.Format(Properties.Resources.UI_Controls_RoutePanel_animationBusy_Tooltip, queueSize));
            }
        }

        private void panelRoute_RouteModified(object sender, EventArgs e)
        {
            // Raised with this control as sender, like the selection event below.
            if (RouteModified != null)
                RouteModified(this, e);
        }

        private void panelRoute_SelectedChanged(object sender, EventArgs e)
        {
            if (SelectedChanged != null)
                SelectedChanged(this, e);
        }
        #endregion

        #region Private Methods
        private IMapProvider LastUsedMapProvider
        {
            get
            {
                // With no stored id there is nothing to match, and null is returned at once.
                if (RoutesPlugin.Instance.Preferences.RouteControl.LastUsedMapId != null)
                {
                    IList<IMapProvider> allProviders = MapProviderManager.Instance.AllMapProviders;
                    foreach (IMapProvider p in allProviders)
                    {
                        // Linear scan comparing each provider id's string form to the stored
                        // string; the first match wins.
                        if (p.Id.ToString().Equals(RoutesPlugin.Instance.Preferences.RouteControl.LastUsedMapId))
                        {
                            return p;
                        }
                    }                
                }
                return null;
            }
        }

        private void RefershBannerText()
        {
            // Read once into a local, since each access scans every provider.
            IMapProvider lastProvider = LastUsedMapProvider;
            if (lastProvider != null)
            {
                // With a provider stored, the banner shows the route label followed by " : " and
                // the provider name, and the panel is switched to that provider.
                bannerRoute.Text = CommonResources.Text.LabelRoute + " : " + lastProvider.Name;
                panelRoute.MapProvider = lastProvider;
            }
            else
            {
                // Without a match only the plain route label is shown, and the panel provider is
                // left unchanged.
                bannerRoute.Text = CommonResources.Text.LabelRoute;
            }        
        }
        #endregion

        #region Private variables

        /// <summary>
        /// Null until ThemeChanged is called.
        /// </summary>
        private ITheme theme;
        /// <summary>
        /// Backing field for ViewState; holds the enum default until the property is set.
        /// </summary>
        private ViewPanel.PanelState viewState;
        #endregion
    }
}
