/*
 * Steps a banner through a fixed, ordered list of panel states. The constructor shows the first
 * state and subscribes to the banner's button. Each click moves to the next state, wrapping to the
 * first, and then calls the supplied handler. The ViewState setter jumps to a given state and
 * calls the handler only when the state actually changes. The array must hold at least one state.
 */
using System;
using DravoVanSoftware.SportTracks.UI.Controls;

namespace DravoVanSoftware.SportTracks.UI
{
   /// <summary>
   /// Class to handle cycling between two or more view states
   /// </summary>
   internal class ViewStateManager
   {
      #region Classes
      public class ViewStateChangedEventArgs : EventArgs
      {
         private ViewPanel.PanelState viewState;
         public ViewStateChangedEventArgs(ViewPanel.PanelState viewState)
         {
            this.viewState = viewState;
         }
         public ViewPanel.PanelState ViewState
         {
            get { return viewState; }
         }
      }

      public delegate void ViewStateChangedEventHandler(object sender, ViewStateChangedEventArgs e);
      #endregion

      #region Variables
      ViewPanelBanner banner;
      ViewPanel.PanelState[] states;
      ViewStateChangedEventHandler viewStateChangedHandler;
      #endregion

      #region Constructor
      public ViewStateManager(ViewPanelBanner banner, ViewPanel.PanelState[] states, ViewStateChangedEventHandler viewStateChangedHandler)
      {
         this.banner = banner; 
         this.states = states; 
         this.viewStateChangedHandler = viewStateChangedHandler; 

         // The initial state is set without calling the handler.
         banner.ViewState = states[0]; 
         banner.ViewStateButtonClicked += new EventHandler(banner_ViewStateButtonClicked); 
      }
      #endregion

      #region Public accessor functions
      public ViewPanel.PanelState ViewState 
      { 
         get {return banner.ViewState;} 
         set 
         {
            // Setting the current value does nothing, so the handler is not called.
            if (ViewState == value) return;
            banner.ViewState = value; 
            viewStateChangedHandler(this, new ViewStateChangedEventArgs(ViewState));
         } 
      }

      public ViewPanel.PanelState DefaultViewState
      {
         get { return states[0]; }
      }
      #endregion

      #region Private functions
      private void banner_ViewStateButtonClicked(object sender, EventArgs e)
      {
         // Step the next view state
         ViewPanel.PanelState curState = banner.ViewState;
         // If the current state is not in the array, the index stays 0 and the cycle restarts at
         // the first state. If a state appears twice, the first match wins.
         int nStateIndex = 0;
         for (int i=0; i<states.Length; i++)
         {
            if (curState == states[i])
            {
               nStateIndex = i + 1;
               break;
            }
         }
         // With three states, a current state of states[2] gives index 3, which wraps to 0.
         if (nStateIndex > states.Length - 1)
            nStateIndex = 0;

         banner.ViewState = states[nStateIndex];
         // Called on every click, even when a single-state array leaves the state unchanged.
         viewStateChangedHandler(this, new ViewStateChangedEventArgs(ViewState));
      }
      #endregion
   }
}
