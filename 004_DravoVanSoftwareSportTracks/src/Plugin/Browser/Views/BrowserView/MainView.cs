/*
 * Browser view that offers two favorites actions and creates its page control lazily. The
 * add-to-favorites action gets a proxy selection provider at construction, before any window
 * exists. When CreatePageControl first builds the window, the proxy is pointed at the window's URL
 * selection provider, so the action follows the window's selection. The subtitle is read from the
 * window, and a SubTitle change notification is raised whenever the window reports a change.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DravoVanSoftware.SportTracks.Plugin.Browser.Actions;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Views;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.Plugin.Browser.Views.BrowserView
{
   internal class MainView : MainViewBase, IView
   {
      private IApplication application;
      private IList<IAction> actions;
      private MainWindow myMainWindow;
      private SelectionProviderProxy urlSelectionProvider = new SelectionProviderProxy();

      public MainView(IApplication application)
         : base(StandardViewIds.Browser)
      {
         this.application = application;

         this.actions = new IAction[] {
				new AddToFavoritesAction(application, urlSelectionProvider),
				new OrganizeFavoritesAction(application)
			};
      }

      #region IView Members
      public override string Title
      {
         get { return Properties.Resources.UI_Views_Browser_MainView_Title; }
      }

      public override string SubTitle
      {
         // Before the page control is created there is no window, so the subtitle is empty.
         get { return myMainWindow != null ? myMainWindow.SubTitle : ""; }
      }

      public override IList<IAction> Actions
      {
         get { return actions; }
      }

      public virtual Control CreatePageControl()
      {
         // Later calls return the same window, so the event handler and proxy wiring are set up
         // only once.
         if (myMainWindow == null)
         {
            myMainWindow = new MainWindow();
            myMainWindow.SubTitleChanged += delegate(object sender, EventArgs e) { OnPropertyChanged("SubTitle"); };
            urlSelectionProvider.SelectionProvider = myMainWindow.UrlSelectionProvider;
            MainWindow = myMainWindow;
         }
         return myMainWindow;
      }
      #endregion
   }
}
