using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.SportTracks.Plugin.Mapping;
using DravoVanSoftware.SportTracks.Plugin.Routes;
using DravoVanSoftware.SportTracks.Plugin.Routes.Preferences;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.UI.Views.Settings;
using DravoVanSoftware.SportTracks.UI.Views.Settings.Page.Display;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
   /// <summary>
   /// User control with a banner and a route control.
   /// </summary>
   public partial class RouteControlWithBanner : UserControl
   {
      private ITheme theme;
      private IMapControlProvider currentMapControlProvider = null;

      /// <summary>
      /// Create a user control with a banner and route control.
      /// </summary>
      public RouteControlWithBanner()
      {
         InitializeComponent();

         // Create a sequence of images to use for an animated busy indicator.
         this.animationBusy.Images = new Image[] {
            Resources.Image_16_Working01,Resources.Image_16_Working02,Resources.Image_16_Working03,Resources.Image_16_Working04,
            Resources.Image_16_Working05,Resources.Image_16_Working06,Resources.Image_16_Working07,Resources.Image_16_Working08,
            Resources.Image_16_Working09,Resources.Image_16_Working10,Resources.Image_16_Working11,Resources.Image_16_Working12,
            Resources.Image_16_Working13,Resources.Image_16_Working14,Resources.Image_16_Working15,Resources.Image_16_Working16
         };

         //hide the busy animation when nothing is doing
         this.animationBusy.Visible = false;

         // The banner's sender is passed on unchanged, so subscribers receive the banner and not
         // this control. The null check skips raising the event when nothing has subscribed.
         this.banner.ViewStateButtonClicked += delegate(object sender, EventArgs e)
         {
            if (ViewStateButtonClicked != null)
               ViewStateButtonClicked(sender, e);
         };
         this.banner.MenuClicked += new EventHandler(banner_MenuClicked);
         this.routeControl.DownloadStatusChanged += delegate(object sender, EventArgs e)
         {
            RefreshDownloadStatus();
         };
         this.routeControl.SelectedItemsChanged += new EventHandler(routeControl_SelectedItemsChanged);
         this.routeControl.ItemClick += new RouteControlEvents.ItemEventHandler(routeControl_ItemClick);
         this.routeControl.ItemDoubleClick += new RouteControlEvents.ItemEventHandler(routeControl_ItemDoubleClick);

         // This falls back to the None provider when no provider's Id matches the stored
         // preference, including when the preference is empty. The first match wins.
         IMapControlProvider defaultMapControlProvider = new NoneMapControlProvider();
         IList<IMapControlProvider> mapControlProviders = MappingPluginsManager.Instance.AllMapControlProviders;
         foreach (IMapControlProvider mapControlProvider in mapControlProviders)
         {
            // The Id is compared as a string because the preference stores it in the form written
            // by MenuSelected.
            if (mapControlProvider.Id.ToString() == RoutesPreferences.Instance.RouteControl.LastUsedMapId)
            {
               defaultMapControlProvider = mapControlProvider;
               break;
            }
         }
         // At this point no provider is current, so the early return in SetMapControlProvider is
         // skipped. A map control is always created here.
         SetMapControlProvider(defaultMapControlProvider);
      }

      /// <summary>
      /// Called when the user has changed the theme.
      /// </summary>
      /// <param name="visualTheme">Visual theme.</param>
      public void ThemeChanged(ITheme visualTheme)
      {
         // The theme is kept for the context menu renderer, which is created later on each banner
         // menu click.
         theme = visualTheme;
         banner.ThemeChanged(visualTheme);
         routeControl.ThemeChanged(visualTheme);
      }

      /// <summary>
      /// Called when the user has changed the culture.
      /// </summary>
      /// <param name="culture">Culture.</param>
      public void UICultureChanged(CultureInfo culture)
      {
         // The banner text is rebuilt here because both the label and the provider name come from
         // resources that depend on the culture.
         RefreshBannerText();
         routeControl.UICultureChanged(culture);
      }

      /// <summary>
      /// Set to true to specify that the banner has a menu button.
      /// </summary>
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public bool HasBannerMenuButton
      {
         set
         {
            banner.HasMenuButton = value;
         }
      }

      /// <summary>
      /// Determines whether the view state button is visible or not.
      /// </summary>
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public bool HasViewStateButton
      {
         set
         {
            banner.HasViewStateButton = value;
         }
      }

      /// <summary>
      /// Determines whether the lap type button is visible or not.
      /// </summary>
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      [Browsable(false)]
      public bool HasLapTypeButton
      {
         set
         {
            routeControl.HasLapTypeButton = value;
         }
      }

      /// <summary>
      /// The state of view options.
      /// </summary>
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public ViewPanel.PanelState ViewState
      {
         get 
         {
            return banner.ViewState;
         }
         set
         {
            banner.ViewState = value;
         }
      }

      /// <summary>
      /// Determines if the map should be displayed.
      /// </summary>
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      [Browsable(false)]
      public bool DisplayMap
      {
         get
         {
            return routeControl.DisplayMap;
         }
         set
         {
            routeControl.DisplayMap = value;
         }
      }

      /// <summary>
      /// Name for the object shown below the route control.
      /// </summary>
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      [Browsable(false)]
      public string ItemName
      {
         get
         {
            return routeControl.ItemName;
         }
         set
         {
            routeControl.ItemName = value;
         }
      }

      /// <summary>
      /// List of all items to include.
      /// </summary>
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public IList<IRouteControlItem> Items
      {
         get
         {
            return routeControl.Items;
         }
         set
         {
            routeControl.Items = value;
         }
      }

      /// <summary>
      /// List of all items that are currently selected.
      /// </summary>
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public IList<IRouteControlSelection> SelectedItems
      {
         get
         {
            return routeControl.SelectedItems;
         }
         set
         {
            routeControl.SelectedItems = value;
         }
      }

      /// <summary>
      /// Ensures that the selection or selections are visible in all charts.
      /// </summary>
      public void EnsureVisible(IList<DravoVanSoftware.Common.Visuals.Mapping.IRouteControlSelection> selections)
      {
         routeControl.EnsureVisible(selections);
      }

      /// <summary>
      /// Event raised when view state button is clicked.
      /// </summary>
      public event EventHandler ViewStateButtonClicked;

      /// <summary>
      /// Event raised when the selected items have changed.
      /// </summary>
      public event EventHandler SelectedItemsChanged;

      /// <summary>
      /// Event raised when item on route control is clicked.
      /// </summary>
      public event RouteControlEvents.ItemEventHandler ItemClick;

      /// <summary>
      /// Event raised when item on route control is double clicked.
      /// </summary>
      public event RouteControlEvents.ItemEventHandler ItemDoubleClick;

      /// <summary>
      /// Called when the user control is resized.
      /// </summary>
      /// <param name="eventargs">EventArgs.</param>
      protected override void OnResize(EventArgs eventargs)
      {
         base.OnResize(eventargs);

         // Align animated busy indicator in banner
         animationBusy.Left = banner.Width - 32 - 34;
      }

      #region Private methods

      #region Misc

      /// <summary>
      /// Sets the text for the banner.
      /// </summary>
      protected virtual void RefreshBannerText()
      {
         // Without a current provider the banner shows the label alone. Otherwise it shows "label
         // : provider name".
         string text = Common.Visuals.CommonResources.Text.LabelRoute;
         if (currentMapControlProvider != null)
            text = text + " : " + currentMapControlProvider.Name;
         banner.Text = text;
      }

      /// <summary>
      /// Sets the map control provider.
      /// </summary>
      /// <param name="mapControlProvider">Map control provider.</param>
      private void SetMapControlProvider(IMapControlProvider mapControlProvider)
      {
         // Ensure that it is not already the selected
         if (currentMapControlProvider != null && currentMapControlProvider.Id == mapControlProvider.Id)
            return;

         // The early return above compares by Id, so choosing the provider already in use keeps
         // the existing map control instead of creating a new one. The argument must not be null;
         // its Id and CreateControl are used without a check.
         currentMapControlProvider = mapControlProvider;
         routeControl.MapControl = currentMapControlProvider.CreateControl();
         RefreshBannerText();
      }

      /// <summary>
      /// Refreshed the download status.
      /// </summary>
      private void RefreshDownloadStatus()
      {
         double downloadStatus = routeControl.DownloadStatus;
         // A status of exactly zero means nothing is downloading. The indicator is hidden and
         // stopped, and the method returns before the tooltip is touched, so the tooltip keeps its
         // last text while hidden.
         if (downloadStatus == 0)
         {
            //hide the busy animation when nothing is doing
            this.animationBusy.Visible = false;

            // Stop animation
            this.animationBusy.Stop();
            return;
         }
         else
         {
            // Start animation

            if (!animationBusy.Running)
            {
               animationBusy.Start();
               this.animationBusy.Visible = true;
            }
         }

         string progressInfo = "";
         // Values below 1 are read as a fraction and shown as a percentage, for example 0.456
         // gives "45%". Values of 1 or more are shown as a whole number with no percent sign, for
         // example 3.7 gives "3". Both are floored, never rounded.
         if (downloadStatus < 1)
            progressInfo = Math.Floor(downloadStatus * 100).ToString() + "%";
         else
            progressInfo = Math.Floor(downloadStatus).ToString();

         // The tooltip is updated only while a download is in progress.
         this.toolTip.SetToolTip(this.animationBusy, String.Format(Resources.UI_Controls_RoutePanel_animationBusy_Tooltip, progressInfo));
      }

      #endregion

      #region Control events

      /// <summary>
      /// The route control is passed on as the sender, not this control.
      /// </summary>
      private void routeControl_SelectedItemsChanged(object sender, EventArgs e)
      {
         if (this.SelectedItemsChanged != null)
            this.SelectedItemsChanged(sender, e);
      }

      /// <summary>
      /// Called when an item on the route control is clicked.
      /// </summary>
      /// <param name="sender">Sender.</param>
      /// <param name="e">Event arguments.</param>
      private void routeControl_ItemClick(object sender, RouteControlEvents.ItemEventArgs e)
      {
         if (this.ItemClick != null)
            this.ItemClick(sender, e);
      }

      /// <summary>
      /// Called when an item on the route control is double clicked.
      /// </summary>
      /// <param name="sender">Sender.</param>
      /// <param name="e">Event arguments.</param>
      private void routeControl_ItemDoubleClick(object sender, RouteControlEvents.ItemEventArgs e)
      {
         if (this.ItemDoubleClick != null)
            this.ItemDoubleClick(sender, e);
      }

      #endregion

      #region Banner and panel menu

      /// <summary>
      /// Called when the banner menu click.
      /// </summary>
      /// <param name="sender">Sender.</param>
      /// <param name="e">Event arguments.</param>
      private void banner_MenuClicked(object sender, EventArgs e)
      {
         // A fresh menu is built on every click, so the check marks and the show or hide text
         // match the current state.
         ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
         contextMenuStrip.RightToLeft = this.RightToLeft;
         contextMenuStrip.ShowCheckMargin = false;
         // This uses the theme stored by ThemeChanged. It is null until that method has been
         // called.
         contextMenuStrip.Renderer = new ThemedContextMenuStripRenderer(this.theme);

         // The None provider is listed first, apart from the plugin providers. Its item is checked
         // by Id comparison, so this new instance still shows as checked when a different None
         // instance is current.
         contextMenuStrip.Items.Add(new MapControlProviderMenuItem(this, new DravoVanSoftware.SportTracks.Plugin.Mapping.NoneMapControlProvider()));
         IList<IMapControlProvider> mapControlProviders = MappingPluginsManager.Instance.AllMapControlProviders;
         foreach (IMapControlProvider mapControlProvider in mapControlProviders)
         {
            contextMenuStrip.Items.Add(new MapControlProviderMenuItem(this, mapControlProvider));
         }
         contextMenuStrip.Items.Add(new ToolStripSeparator());

         String showMapToolsText = Resources.UI_Views_Routes_ShowMapToolsAction_Text;
         if (routeControl.ShowMapTools)
            showMapToolsText = Resources.UI_Views_Routes_HideMapToolsAction_Text;
         contextMenuStrip.Items.Add(new ToolStripMenuItem(showMapToolsText, Resources.Image_16_Wrench, new EventHandler(panelMenu_ToggleShowMapTools)));
         contextMenuStrip.Items.Add(new ToolStripSeparator());
         contextMenuStrip.Items.Add(new ToolStripMenuItem(Resources.Actions_OtherTasks_OpenSettingsView_Title, CommonResources.Images.Table16, new EventHandler(panelMenu_Settings)));

         // The width is set before x is computed because the left-to-right position depends on it.
         contextMenuStrip.Width = 100;
         // The coordinates are in the banner parent's space. Left to right, the menu's right edge
         // sits 2 pixels inside the banner's right edge: with Right 733, x is 631. Right to left,
         // the menu starts at the banner's left edge.
         int x = (this.banner.Parent.RightToLeft == RightToLeft.No) ? banner.Right - contextMenuStrip.Width - 2 : banner.Left;
         contextMenuStrip.Show(banner.Parent.PointToScreen(new System.Drawing.Point(x, banner.Bottom)));
      }

      /// <summary>
      /// Event called when the menu to toggle the map tools is selected.
      /// </summary>
      /// <param name="sender">Sender.</param>
      /// <param name="e">Args.</param>
      private void panelMenu_ToggleShowMapTools(object sender, EventArgs e)
      {
         routeControl.ShowMapTools = !routeControl.ShowMapTools;
         // This stores the value read back after the toggle, so the preference matches what the
         // control now shows.
         RoutesPreferences.Instance.RouteControl.ShowMapTools = routeControl.ShowMapTools;
      }

      /// <summary>
      /// Event called when the menu to open settings view is selected.
      /// </summary>
      /// <param name="sender">Sender.</param>
      /// <param name="e">Args.</param>
      private void panelMenu_Settings(object sender, EventArgs e)
      {
         RoutesPlugin.Instance.Application.ShowView(MainView.ViewId, "PageId=" + RoutesPage.PageId.ToString());
      }

      #region MapControlProviderMenuItem class

      /// <summary>
      /// Represents a menu item for a map control provider.
      /// </summary>
      private class MapControlProviderMenuItem : ToolStripMenuItem
      {
         private RouteControlWithBanner routeControl;
         public IMapControlProvider mapControlProvider;

         /// <summary>
         /// Create a menu item for a map control provider.
         /// </summary>
         /// <param name="routeControl">Route control.</param>
         /// <param name="mapControlProvider">Map control provider.</param>
         public MapControlProviderMenuItem(RouteControlWithBanner routeControl, IMapControlProvider mapControlProvider)
            : base(mapControlProvider.Name)
         {
            this.routeControl = routeControl;
            this.mapControlProvider = mapControlProvider;
            // Ids are compared rather than references, because the menu and the constructor create
            // separate provider instances.
            this.Checked = routeControl.currentMapControlProvider != null && routeControl.currentMapControlProvider.Id == mapControlProvider.Id;
            Click += new EventHandler(MenuSelected);
         }

         /// <summary>
         /// Called when a menu item is selected.
         /// </summary>
         /// <param name="sender">Sender.</param>
         /// <param name="e">Event arguments.</param>
         private void MenuSelected(object sender, EventArgs e)
         {
            routeControl.SetMapControlProvider(mapControlProvider);
            // The Id is stored as a string, in the form the constructor compares against on the
            // next load. It is saved even when the provider was already current.
            RoutesPreferences.Instance.RouteControl.LastUsedMapId = mapControlProvider.Id.ToString();
         }
      }

      #endregion

      #endregion

      #region Disposing

      /// <summary>
      /// Releases all resources used by this control.
      /// </summary>
      /// <param name="disposing">Indicates if the method is called by the user code (managed code = true) or from the runtime.</param>
      protected override void Dispose(bool disposing)
      {
         // components owns the tooltip created in InitializeComponent, so disposing it releases
         // the tooltip as well.
         if (disposing && (components != null))
         {
            components.Dispose();
         }

         base.Dispose(disposing);
      }

      #endregion

      #endregion

   }
}
