/*
 * Hosts the routes view: a route list on top, with detail pages below it split into a left area
 * and a right area. The left area holds the summary page and three banner-selected pages; the
 * right area holds the GPS route page with a banner that drives its route control. The list's
 * selection is this window's selection, and every detail page gets this window and one shared
 * track-selection provider. The Application setter must run before ShowPage, because it supplies
 * the logbook and units and subscribes to their change events. The Preferences setter binds the
 * splitters and list layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;
using System.ComponentModel;

namespace DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView
{
   using DravoVanSoftware.SportTracks.Plugin.Routes.Preferences;
   using DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView.Pages;
   using DravoVanSoftware.SportTracks.UI;
   using DravoVanSoftware.SportTracks.UI.Views;
   using DravoVanSoftware.SportTracks.Controller;
   using DravoVanSoftware.SportTracks.UI.Controls;
   using DravoVanSoftware.Common.Visuals;
   using DravoVanSoftware.Common.Visuals.Mapping;
   using DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView.Actions;
   using DravoVanSoftware.SportTracks.UI.Controls.Mapping;
   using DravoVanSoftware.Common.Data.Fitness;
   using DravoVanSoftware.Common.Visuals.Fitness;
   using DravoVanSoftware.Common.Data;


   internal partial class MainWindow : UserControl, IViewMainWindow, ISelectionProvider
   {
      /// <summary>
      /// InitializeComponent must run first because every later step uses designer-created
      /// controls. The shared selection provider must exist before the loop hands it to the pages.
      /// </summary>
      public MainWindow()
      {
         InitializeComponent();

         routeSelectionProvider = new ViewRouteSelectionProvider();

         // These three pages are created in code rather than by the designer, and leftSideBanner
         // shows them inside leftSidePagesContainer.
         RouteDetailInfoPage routeDetailinfoPage = new RouteDetailInfoPage();
         RoutePhotoPage routePhotoPage = new RoutePhotoPage();
         RouteCustomFieldsPage routeCustomFieldsPage = new RouteCustomFieldsPage();

         this.routesList.KeyDown += new KeyEventHandler(routesList_KeyDown);
         // The list's event is re-raised with the list as sender, so subscribers of this window
         // see the same sender the list used.
         this.routesList.SelectedItemsChanged += delegate(object sender, EventArgs e)
           {
              if (SelectedItemsChanged != null)
              {
                 SelectedItemsChanged(sender, e);
              }
           };

         leftSideBanner.PageContentPanel = leftSidePagesContainer;
         leftSideBanner.Pages = new IDialogPage[] { routeDetailinfoPage, routePhotoPage, routeCustomFieldsPage };
         rightSideBanner.RouteControl = gpsRoutePage.RouteControl;
         gpsRoutePage.ItemDoubleClick += new RouteControlEvents.ItemEventHandler(OnGpsRoutePageItemDoubleClick);

         // This replaces the empty list from the field initializer with all five pages, including
         // the designer-placed summary and GPS pages. Application, ThemeChanged and
         // UICultureChanged iterate over this list.
         allDetailPages = new RouteDetailPage[] { summaryInfoPage, routeDetailinfoPage, routePhotoPage, routeCustomFieldsPage, gpsRoutePage };

         foreach (RouteDetailPage page in allDetailPages)
         {
            page.SelectionProvider = this;
            page.RouteSelectionProvider = routeSelectionProvider;
         }

         // Offers two layouts through the right banner. When the state becomes Panel3LowerRight
         // the left panel collapses, so the GPS page fills the bottom width; the other state shows
         // the left panel again.
         leftSideViewStateManager = new ViewStateManager(rightSideBanner,
          new ViewPanel.PanelState[] { ViewPanel.PanelState.Panel2LowerHalf, ViewPanel.PanelState.Panel3LowerRight },
         delegate(object sender, ViewStateManager.ViewStateChangedEventArgs e)
         {
            bottomSplitContainer.Panel1Collapsed = (e.ViewState == ViewPanel.PanelState.Panel3LowerRight);
         });
      }

      #region IViewMainWindow Members
      /// <summary>
      /// Write-only. It relies on allDetailPages already being filled by the constructor, and it
      /// attaches handlers each time it is set.
      /// </summary>
      public virtual IApplication Application
      {
         set
         {
            application = value;

            this.routesList.DistanceUnits = application.SystemPreferences.DistanceUnits;
            this.routesList.GPSLocationUnits = application.SystemPreferences.GPSLocationUnits;
            this.routesList.Logbook = application.Logbook;
            foreach (RouteDetailPage page in allDetailPages)
               page.Application = value;

            application.SystemPreferences.PropertyChanged += new PropertyChangedEventHandler(SystemPreferences_PropertyChanged);
            application.PropertyChanged += new PropertyChangedEventHandler(application_PropertyChanged);
         }
      }

      /// <summary>
      /// Takes the route whose ReferenceId matches the bookmark's "id" and selects it in the list.
      /// If "mode" is also "add", it calls ItemAdded. An unknown id or a missing "id" parameter
      /// changes nothing.
      /// </summary>
      public virtual void ShowPage(string bookmark)
      {
         ViewBookmarkParameters bookmarkParams = ViewBookmarkParameters.FromString(bookmark);
         IGPSRouteItem item = BookmarkRouteItem(bookmarkParams);
         if (item != null)
         {
            routesList.SelectedItems = new object[] { item };
            if (bookmarkParams.HasParam("mode"))
            {
               string param = bookmarkParams.ParamValue("mode");
               if (param == "add")
               {
                  ItemAdded();
               }
            }
         }
      }

      /// <summary>
      /// The view never blocks being hidden.
      /// </summary>
      public virtual bool HidePage()
      {
         return true;
      }

      public virtual void ThemeChanged(ITheme visualTheme)
      {
         this.routesList.ThemeChanged(visualTheme);
         this.leftSideBanner.ThemeChanged(visualTheme);
         this.rightSideBanner.ThemeChanged(visualTheme);

         foreach (IDetailPage page in allDetailPages)
            page.ThemeChanged(visualTheme);
      }

      public virtual void UICultureChanged(CultureInfo culture)
      {
         this.routesList.UICultureChanged(culture);
         this.leftSideBanner.UICultureChanged(culture);
         this.rightSideBanner.UICultureChanged(culture);

         foreach (IDetailPage page in allDetailPages)
            page.UICultureChanged(culture);
      }
      #endregion

      #region ISelectionProvider Members
      [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public virtual IList SelectedItems
      {
         get
         {
            return this.routesList.SelectedItems;
         }
         set
         {
            this.routesList.SelectedItems = value;
         }
      }

      public event EventHandler SelectedItemsChanged;
      #endregion

      /// <summary>
      /// Resets the layout to its default state, opens the first left page if there is one, then
      /// moves focus forward to the first tab-stop control inside the summary page. Passing null
      /// makes the search start from the beginning, and the final true lets it wrap.
      /// </summary>
      public virtual void ItemAdded()
      {
         leftSideViewStateManager.ViewState = leftSideViewStateManager.DefaultViewState;
         if (leftSideBanner.Pages.Count > 0)
         {
            leftSideBanner.CurrentPage = leftSideBanner.Pages[0];
         }
         summaryInfoPage.SelectNextControl(null, true, true, true, true);
      }

      /// <summary>
      /// Double-clicking a route item on the map selects that route in the list; items of other
      /// types are ignored.
      /// </summary>
      protected void OnGpsRoutePageItemDoubleClick(object sender, RouteControlEvents.ItemEventArgs e)
      {
         if (e.Item.Item is IRoute)
         {
            IRoute route = e.Item.Item as IRoute;
            routesList.Selected = new object[] { route };
         }
      }

      /// <summary>
      /// Hands both split containers and the list to controller objects, together with preference
      /// objects and the property names "Height" and "DetailWidth". The controllers are not kept in
      /// a field.
      /// </summary>
      internal RoutesPreferences Preferences
      {
         set
         {
            preferences = value;
            new SplitContainerController(mainSplitContainer, preferences.RoutesView.List, "Height");
            new SplitContainerController(bottomSplitContainer, preferences.RoutesView, "DetailWidth");
            new ConfiguredTreeListPreferencesController(routesList, preferences.RoutesView.List);
         }
      }

      internal ISelectionProvider<IItemTrackSelectionInfo> RouteSelectionProvider
      {
         get
         {
            return routeSelectionProvider;
         }
      }

      /// <summary>
      /// Only the two unit properties are forwarded to the list; other preference changes are
      /// ignored.
      /// </summary>
      private void SystemPreferences_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         switch (e.PropertyName)
         {
            case "DistanceUnits":
               this.routesList.DistanceUnits = application.SystemPreferences.DistanceUnits;
               break;
            case "GPSLocationUnits":
               this.routesList.GPSLocationUnits = application.SystemPreferences.GPSLocationUnits;
               break;
         }
      }

      private void application_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         switch (e.PropertyName)
         {
            case "Logbook":
               this.routesList.Logbook = application.Logbook;
               break;
         }
      }

      /// <summary>
      /// Delete runs the remove action against this window as the selection provider; before
      /// Application is set the key does nothing.
      /// </summary>
      private void routesList_KeyDown(object sender, KeyEventArgs e)
      {
         switch (e.KeyCode)
         {
            case Keys.Delete:
               if (application != null)
               {
                  RemoveRouteAction removeAction = new RemoveRouteAction(application, this);
                  removeAction.Run(Rectangle.Empty);
               }
               break;
         }
      }

      /// <summary>
      /// Returns the first route whose ReferenceId equals the "id" value, ignoring case under the
      /// invariant culture. It returns null when there is no logbook, no id, or no match.
      /// </summary>
      private IGPSRouteItem BookmarkRouteItem(ViewBookmarkParameters bookmarkParams)
      {
         if (application.Logbook != null && bookmarkParams.HasParam("id"))
         {
            string param = bookmarkParams.ParamValue("id");
            foreach (IGPSRouteItem item in application.Logbook.Routes)
            {
               if (item.ReferenceId.Equals(param, StringComparison.InvariantCultureIgnoreCase))
                  return item;
            }
         }
         return null;
      }

      private ViewRouteSelectionProvider routeSelectionProvider;
      private IApplication application;
      private RoutesPreferences preferences;
      private ViewStateManager leftSideViewStateManager;
      private IList<RouteDetailPage> allDetailPages = new List<RouteDetailPage>();

      /// <summary>
      /// Holds the track selection that all detail pages share.
      /// </summary>
      class ViewRouteSelectionProvider : ISelectionProvider<IItemTrackSelectionInfo>
      {
         private IList<IItemTrackSelectionInfo> selectedItems = new List<IItemTrackSelectionInfo>();

         public IList<IItemTrackSelectionInfo> SelectedItems
         {
            get { return selectedItems; }
            set
            {
               // The comparison is by reference, so assigning the same list instance again, even
               // after changing its contents, raises no event. Null is stored like any other
               // value.
               if (selectedItems == value)
                  return;

               selectedItems = value;
               if (SelectedItemsChanged != null)
                  SelectedItemsChanged(this, new EventArgs());
            }
         }
         public event EventHandler SelectedItemsChanged;
      }
   }
}
