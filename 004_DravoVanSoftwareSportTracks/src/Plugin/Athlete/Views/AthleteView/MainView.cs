/*
 * Athlete view shell: the constructor builds the view's action list once, and CreatePageControl
 * creates the MainWindow lazily. A SelectionProviderProxy is handed to the actions and to
 * IAthleteView callers before any window exists. CreatePageControl later points it at the window,
 * so selection flows from the window to those actions through one fixed object.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Actions;
using DravoVanSoftware.SportTracks.Plugin.Athlete.Preferences;
using DravoVanSoftware.SportTracks.Plugin.Athlete.Views.AthleteView.Actions;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Views;

namespace DravoVanSoftware.SportTracks.Plugin.Athlete.Views.AthleteView
{
   class MainView : MainViewBase, IAthleteView
   {
      IApplication application;
      AthletePreferences preferences;
      /// <summary>
      /// Created with the view so the actions can hold it from the start; it is connected to the
      /// window only in CreatePageControl.
      /// </summary>
      SelectionProviderProxy viewSelectionProvider = new SelectionProviderProxy();
      IList<IAction> actions;

      MainWindow myMainWindow;

      public MainView(IApplication application, AthletePreferences preferences)
         :
         base(StandardViewIds.Athlete)
      {
         this.application = application;
         this.preferences = preferences;

         AddAthleteInfoAction addAction = new AddAthleteInfoAction(application, viewSelectionProvider);
         // Forwards the add action's ItemAdded event to the window that CreatePageControl creates.
         addAction.ItemAdded += new EventHandler(delegate(object sender, EventArgs e)
         {
            myMainWindow.ItemAdded();
         });

         // The Edit, Export and Analyze menus are filled from ExtendActionsManager once, at
         // construction.
         actions = new IAction[] {
            addAction,
            new ClearAthleteInfoAction(application, viewSelectionProvider),
            new EditMenuAction(application, ExtendActionsManager.Instance.GetAthleteViewActions(ExtendViewActions.Location.Edit, this)),
            new ExportMenuAction(application, ExtendActionsManager.Instance.GetAthleteViewActions(ExtendViewActions.Location.Export, this)),
            new AnalyzeMenuAction(application, ExtendActionsManager.Instance.GetAthleteViewActions(ExtendViewActions.Location.Analyze, this))};
      }

      public override string Title
      {
         get { return Properties.Resources.UI_Views_Athlete_MainView_Title; }
      }

      public override IList<IAction> Actions
      {
          get { return actions; }
      }

      #region IDialogPage Members

      /// <summary>
      /// Creates and wires the window only on the first call; later calls return the same control.
      /// The proxy is pointed at the window here, and the window is also stored in the base class
      /// MainWindow property.
      /// </summary>
      public virtual Control CreatePageControl()
      {
         if (myMainWindow == null)
         {
            myMainWindow = new MainWindow();
            myMainWindow.OwningView = this;
            myMainWindow.Application = application;
            myMainWindow.Preferences = preferences;
            viewSelectionProvider.SelectionProvider = myMainWindow;

            MainWindow = myMainWindow;
         }
         return myMainWindow;
      }

      #endregion

      #region IAthleteView Members

      /// <summary>
      /// Returns the proxy rather than the window, so callers get the same object whether or not
      /// the page control exists yet.
      /// </summary>
      ISelectionProvider IAthleteView.SelectionProvider
      {
          get { return viewSelectionProvider; }
      }

      #endregion
   }
}
