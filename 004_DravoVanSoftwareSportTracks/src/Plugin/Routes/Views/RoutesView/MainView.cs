/*
 * Presents the routes view. The constructor builds the toolbar actions, and CreatePageControl
 * lazily creates a single MainWindow and connects it. Both selection proxies exist from
 * construction, so actions and IRouteView callers can hold them before the window exists. Once the
 * window is created, the proxies forward to it and to its route selection provider. The edit,
 * export and analyze menus are filled with the extension actions registered for this view.
 */
#region Using Directives

using System.Collections.Generic;
using System.Windows.Forms;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;

using DravoVanSoftware.SportTracks.Plugin.Routes.Preferences;
using DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView.Actions;

using DravoVanSoftware.SportTracks.Properties;

using DravoVanSoftware.SportTracks.Actions;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Views;

#endregion

namespace DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView
{
    internal class MainView : MainViewBase, IRouteView
    {
        #region Private Members

        private IApplication application;
        private RoutesPreferences preferences;
        private IList<IAction> actions;
        private MainWindow myMainWindow;

        // View selection info
        private SelectionProviderProxy viewSelectionProvider = new SelectionProviderProxy();
        private SelectionProviderProxy<IItemTrackSelectionInfo> routeSelectionProvider = new SelectionProviderProxy<IItemTrackSelectionInfo>();
        #endregion

        #region Constructor

        public MainView(IApplication application, RoutesPreferences preferences)
            : base(StandardViewIds.Routes)
        {
            this.application = application;
            this.preferences = preferences;

            // The add and remove actions get the view proxy rather than the window, because no
            // window exists yet. The ItemAdded handler reads myMainWindow when the event fires,
            // not when it is attached, so it reaches the window that CreatePageControl creates
            // later.
            AddRouteAction addRoute = new AddRouteAction(application, preferences.RoutesView.List, viewSelectionProvider);
            addRoute.ItemAdded += ((sender, e) => myMainWindow.ItemAdded());

            // Each menu is given the extension actions registered for its location, with this view
            // passed as their context.
            EditMenuAction editActions = new EditMenuAction(application, ExtendActionsManager.Instance.GetRouteViewActions(ExtendViewActions.Location.Edit, this));
            editActions.AlwaysVisible = true;
            ExportMenuAction exportActions = new ExportMenuAction(application, ExtendActionsManager.Instance.GetRouteViewActions(ExtendViewActions.Location.Export, this));
            exportActions.AlwaysVisible = true;
            // The order of this array is the order that Actions returns.
            actions = new IAction[] 
            {
                addRoute,
                new RemoveRouteAction(application, viewSelectionProvider),
                editActions,
                exportActions,
                new AnalyzeMenuAction(application, ExtendActionsManager.Instance.GetRouteViewActions(ExtendViewActions.Location.Analyze, this))
            };
        }

        #endregion

        #region Public Methods

        #region IView Members

        public override string Title
        {
            get { return Resources.UI_Views_Routes_MainView_Title; }
        }

        public override IList<IAction> Actions
        {
            get { return this.actions; }
        }

        public virtual Control CreatePageControl()
        {
            // The window is built only once. Later calls return the same instance, so the proxies
            // and the base MainWindow stay bound to one window.
            if (this.myMainWindow == null)
            {
                // Create window
                this.myMainWindow = new MainWindow();

                // Set input data
                this.myMainWindow.Application = this.application;
                this.myMainWindow.Preferences = this.preferences;

                // Redirecting the proxies here makes every holder of them, including the actions
                // created in the constructor, follow the new window's selections.
                this.viewSelectionProvider.SelectionProvider = this.myMainWindow;
                this.routeSelectionProvider.SelectionProvider = this.myMainWindow.RouteSelectionProvider;

                this.MainWindow = this.myMainWindow;
            }

            return this.myMainWindow;
        }

        #endregion

        #region IRouteView Members

        ISelectionProvider IRouteView.SelectionProvider
        {
            get { return viewSelectionProvider; }
        }

        ISelectionProvider<IItemTrackSelectionInfo> IRouteView.RouteSelectionProvider
        {
            get { return routeSelectionProvider; }
        }
        #endregion

        #endregion

        #region Public Types

        /// <summary>
        /// Names of the bookmark parameters: a route id and a mode, with "add" as one mode value.
        /// </summary>
        public class BookmarkParamId
        {
            public const string RouteId = "id";
            public const string Mode = "mode";
            public const string Mode_Add = "add";
        }

        #endregion
    }
}
