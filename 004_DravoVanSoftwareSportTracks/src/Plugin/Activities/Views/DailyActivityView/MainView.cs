/*
 * Defines the daily activity view: its title, a subtitle that follows the category filter, its
 * toolbar actions and a page control created once. Both selection proxies exist from construction,
 * so actions and IDailyActivityView callers can hold them before the window exists.
 * CreatePageControl later points them at the MainWindow. A change to the display options'
 * SelectedCategoryFilter is turned into a SubTitle property change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Actions;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Activities.Preferences;
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Actions;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Views;
using SportTracksResources = DravoVanSoftware.SportTracks.Properties.Resources;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView
{
    internal class MainView : MainViewBase, IDailyActivityView
    {
        private IApplication application;
        private ActivityPreferences preferences;
        private IList<IAction> actions;
        private MainWindow myMainWindow;
        /// <summary>
        /// The proxies are handed out before the page exists. Their SelectionProvider is set only
        /// in CreatePageControl.
        /// </summary>
        private SelectionProviderProxy viewSelectionProvider = new SelectionProviderProxy();
        private SelectionProviderProxy<IItemTrackSelectionInfo> routeSelectionProvider = new SelectionProviderProxy<IItemTrackSelectionInfo>();

        public MainView(IApplication application, ActivityPreferences preferences)
            : base(StandardViewIds.DailyActivity)
        {
            SubTitleHyperlink = true;
            this.application = application;
            this.preferences = preferences;

            ((INotifyPropertyChanged)application.DisplayOptions).PropertyChanged += delegate(object sender, PropertyChangedEventArgs e)
            {
                // The display options must implement INotifyPropertyChanged, or the cast in the
                // constructor throws.
                OnDisplayOptionsPropertyChanged(e.PropertyName);
            };

            AddActivityAction addAction = new AddActivityAction(application, viewSelectionProvider);
            addAction.ItemAdded += delegate(object sender, EventArgs e)
            {
                // myMainWindow is set only in CreatePageControl, so this handler expects the page
                // to exist by the time an item is added.
                myMainWindow.ItemAdded();
            };

            // Extension actions for each menu are fetched once, at construction. Only the edit and
            // export menus are marked AlwaysVisible.
            ActionMenuAction editMenu = new EditMenuAction(application, ExtendActionsManager.Instance.GetDailyActivityViewActions(ExtendViewActions.Location.EditMenu, this));
            editMenu.AlwaysVisible = true;
            ActionMenuAction exportMenu = new ExportMenuAction(application, ExtendActionsManager.Instance.GetDailyActivityViewActions(ExtendViewActions.Location.ExportMenu, this));
            exportMenu.AlwaysVisible = true;

            // This array's order is the order the Actions property exposes.
            actions = new IAction[]
            {
                addAction,
                new RemoveActivityAction(application, viewSelectionProvider),
                editMenu,
                exportMenu,
                new AnalyzeMenuAction(application, ExtendActionsManager.Instance.GetDailyActivityViewActions(ExtendViewActions.Location.AnalyzeMenu, this))
            };
        }

        /// <summary>
        /// The title of this view
        /// </summary>
        public override string Title
        {
            get
            {
                return SportTracksResources.UI_Views_Activities_Daily_MainView_Title;
            }
        }

        /// <summary>
        /// The full path of the selected category filter
        /// </summary>
        public override string SubTitle
        {
            get
            {
                // Returns the full path of the current category filter, for example a parent and
                // child category joined into one path.
                return ActivityCategory.FullCategoryPath(application.DisplayOptions.SelectedCategoryFilter);
            }
        }

        public override void SubTitleClicked(Rectangle subTitleRect)
        {
            // Like the ItemAdded handler, this relies on CreatePageControl having created
            // myMainWindow.
            myMainWindow.OpenActivityCategoriesFilterPopup(subTitleRect);
        }

        public override IList<IAction> Actions
        {
            get
            {
                return actions;
            }
        }

        public virtual Control CreatePageControl()
        {
            // The window is built once. Later calls return the same instance, so the proxies and
            // the base MainWindow are wired only on the first call.
            if (myMainWindow == null)
            {
                myMainWindow = new MainWindow();
                myMainWindow.OwningView = this;
                myMainWindow.Application = application;
                myMainWindow.Preferences = preferences;
                viewSelectionProvider.SelectionProvider = myMainWindow;
                routeSelectionProvider.SelectionProvider = myMainWindow.RouteSelectionProvider;
                this.MainWindow = myMainWindow;
            }
            return myMainWindow;
        }

        /// <summary>
        /// Explicit interface members return the proxies rather than the window, so callers keep
        /// valid references across window creation.
        /// </summary>
        ISelectionProvider IDailyActivityView.SelectionProvider
        {
            get
            {
                return viewSelectionProvider;
            }
        }

        ISelectionProvider<IItemTrackSelectionInfo> IDailyActivityView.RouteSelectionProvider
        {
            get
            {
                return routeSelectionProvider;
            }
        }

        private void OnDisplayOptionsPropertyChanged(string propertyName)
        {
            // Only a category-filter change affects the subtitle. Other display-option changes are
            // ignored here.
            if (propertyName == "SelectedCategoryFilter")
            {
                OnPropertyChanged("SubTitle");
            }
        }

        /// <summary>
        /// String keys for bookmark parameters, plus "add" as one value of the mode parameter.
        /// </summary>
        public class BookmarkParamId
        {
            public const string ActivityId = "id";
            public const string PageId = "pageid";
            public const string Mode = "mode";
            public const string Mode_Add = "add";
        }
    }
}
