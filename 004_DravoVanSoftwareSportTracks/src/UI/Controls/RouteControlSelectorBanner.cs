using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.SportTracks.Plugin.Mapping;
using DravoVanSoftware.SportTracks.Plugin.Routes;
using DravoVanSoftware.SportTracks.Plugin.Routes.Preferences;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.UI.Views.Settings;
using DravoVanSoftware.SportTracks.UI.Views.Settings.Page.Display;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
    /// <summary>
    /// The banner over a route control: it names the map in use, and its menu chooses the map
    /// provider, shows or hides the map tools and opens the route settings. The provider chosen
    /// is kept in the preferences and used again for the next route control given.
    /// </summary>
    public class RouteControlSelectorBanner : ViewPanelBanner
    {
        private RouteControlWithToolbar routeControl;
        private IMapControlProvider currentMapControlProvider;
        private ITheme theme;

        public RouteControlSelectorBanner()
        {
            MenuClicked += new EventHandler(banner_MenuClicked);
        }

        /// <summary>
        /// The route control whose map this banner selects. Setting one gives it the map of the
        /// provider last used (the None provider when that is not found).
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public RouteControlWithToolbar RouteControl
        {
            get { return routeControl; }
            set
            {
                routeControl = value;
                // Reset so SetMapControlProvider's Id check cannot skip: a new route control
                // always gets a map control of its own.
                currentMapControlProvider = null;
                if (routeControl == null)
                    return;
                // The None provider is used when the saved id matches no loaded provider. Ids are
                // compared as strings, as the preferences keep them.
                IMapControlProvider defaultMapControlProvider = new NoneMapControlProvider();
                foreach (IMapControlProvider mapControlProvider in MappingPluginsManager.Instance.AllMapControlProviders)
                {
                    if (mapControlProvider.Id.ToString() == RoutesPreferences.Instance.RouteControl.LastUsedMapId)
                    {
                        defaultMapControlProvider = mapControlProvider;
                        break;
                    }
                }
                SetMapControlProvider(defaultMapControlProvider);
            }
        }

        public new void ThemeChanged(ITheme visualTheme)
        {
            theme = visualTheme;
            base.ThemeChanged(visualTheme);
        }

        public void UICultureChanged(CultureInfo culture)
        {
            RefreshBannerText();
        }

        private void RefreshBannerText()
        {
            string text = CommonResources.Text.LabelRoute;
            if (currentMapControlProvider != null)
                text = text + " : " + currentMapControlProvider.Name;
            Text = text;
        }

        private void SetMapControlProvider(IMapControlProvider mapControlProvider)
        {
            // Choosing the provider already in use keeps the existing map control rather than
            // creating another.
            if (currentMapControlProvider != null && currentMapControlProvider.Id == mapControlProvider.Id)
                return;
            currentMapControlProvider = mapControlProvider;
            if (routeControl != null)
                routeControl.MapControl = currentMapControlProvider.CreateControl();
            RefreshBannerText();
        }

        private void banner_MenuClicked(object sender, EventArgs e)
        {
            if (routeControl == null)
                return;
            ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
            contextMenuStrip.RightToLeft = this.RightToLeft;
            contextMenuStrip.ShowCheckMargin = false;
            contextMenuStrip.Renderer = new ThemedContextMenuStripRenderer(this.theme);

            List<IMapControlProvider> providers = new List<IMapControlProvider>();
            // None always comes first, ahead of the plug-in providers. The list is rebuilt on each
            // click.
            providers.Add(new NoneMapControlProvider());
            providers.AddRange(MappingPluginsManager.Instance.AllMapControlProviders);
            foreach (IMapControlProvider provider in providers)
            {
                // A copy per provider, so each item's click selects its own provider.
                IMapControlProvider menuProvider = provider;
                ToolStripMenuItem item = new ToolStripMenuItem(provider.Name);
                item.Checked = currentMapControlProvider != null && currentMapControlProvider.Id == provider.Id;
                item.Click += delegate(object s, EventArgs args)
                {
                    SetMapControlProvider(menuProvider);
                    // Saved after switching; the RouteControl setter reads it back for the next
                    // route control.
                    RoutesPreferences.Instance.RouteControl.LastUsedMapId = menuProvider.Id.ToString();
                };
                contextMenuStrip.Items.Add(item);
            }
            contextMenuStrip.Items.Add(new ToolStripSeparator());

            string showMapToolsText = routeControl.ShowMapTools ? Resources.UI_Views_Routes_HideMapToolsAction_Text : Resources.UI_Views_Routes_ShowMapToolsAction_Text;
            contextMenuStrip.Items.Add(new ToolStripMenuItem(showMapToolsText, Resources.Image_16_Wrench, delegate(object s, EventArgs args)
            {
                routeControl.ShowMapTools = !routeControl.ShowMapTools;
                // The new state is kept in the preferences as well as applied to the control.
                RoutesPreferences.Instance.RouteControl.ShowMapTools = routeControl.ShowMapTools;
            }));
            contextMenuStrip.Items.Add(new ToolStripSeparator());
            contextMenuStrip.Items.Add(new ToolStripMenuItem(Resources.Actions_OtherTasks_OpenSettingsView_Title, CommonResources.Images.Table16, delegate(object s, EventArgs args)
            {
                // The bookmark opens the settings view on the routes page.
                RoutesPlugin.Instance.Application.ShowView(MainView.ViewId, "PageId=" + RoutesPage.PageId.ToString());
            }));

            // The width is fixed before showing so the position can use it. Left to right: with
            // Right at 400, x is 298, putting the menu's right edge 2 pixels inside the banner's.
            // Right to left: the menu starts at the banner's left.
            contextMenuStrip.Width = 100;
            int x = (this.Parent.RightToLeft == RightToLeft.No) ? Right - contextMenuStrip.Width - 2 : Left;
            // The point is in the parent's coordinates; Bottom places the menu just below the
            // banner.
            contextMenuStrip.Show(Parent.PointToScreen(new System.Drawing.Point(x, Bottom)));
        }
    }
}
