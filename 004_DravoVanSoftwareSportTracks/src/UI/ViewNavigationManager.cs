/*
 * Keeps a back/forward history of views, each with a bookmark, and shows the current view's
 * control inside a content panel. Each navigation first asks the visible view to hide and stops if
 * it refuses. It then changes the history, shows the new current view and raises ViewChanged. A
 * view's control is created the first time it is shown and reused afterwards; if creation fails,
 * an error panel takes its place. The theme and UI culture are remembered and applied to each view
 * as it is shown, and property changes are passed on only for the current view. ViewContentPanel
 * must be set before any view is shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;
using System.Globalization;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI.Controls;

namespace DravoVanSoftware.SportTracks.UI
{
    class ViewNavigationManager
    {

        /// <summary>
        /// historyViews and historyBookmarks are parallel lists: the bookmark at each index belongs
        /// to the view at the same index.
        /// </summary>
        private IList<IView> historyViews = new List<IView>();
        private IList<string> historyBookmarks = new List<string>();
        /// <summary>
        /// -1 means the history is empty. Otherwise it indexes both lists.
        /// </summary>
        private int currentPosition = -1;

        /// <summary>
        /// Nothing in this class removes entries, so each view's control is built once and reused
        /// on every later visit.
        /// </summary>
        private IDictionary<IView, Control> viewControls = new Dictionary<IView, Control>();

        public ViewNavigationManager()
        {
            // Captured at construction so views shown before any UICultureChanged call still
            // receive a culture.
            uiCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            // Kept in a field so ShowCurrentView can remove and re-add the same delegate instance.
            viewPropertyChangedHandler = new PropertyChangedEventHandler(view_PropertyChanged);
        }


        public event EventHandler ViewChanged;

        public event PropertyChangedEventHandler ViewPropertyChanged;
            
        public System.Windows.Forms.Panel ViewContentPanel { set { viewContentPanel = value; } }
        /// <summary>
        /// Returns null when the position is out of range, as with an empty history at -1.
        /// </summary>
        public IView CurrentView { get { return currentPosition >= 0 && currentPosition < historyViews.Count ? historyViews[currentPosition] : null; } }
        public bool CanGoBack { get { return currentPosition > 0 && historyViews.Count > 0; } }
        public bool CanGoForward { get { return currentPosition < historyViews.Count - 1 && historyViews.Count > 0; } }
        
        public void ThemeChanged(ITheme visualTheme)
        {
            theme = visualTheme;
            SetCurrentViewTheme(theme);
        }
        
        public void UICultureChanged(CultureInfo culture)
        {
            uiCulture = culture;
            SetCurrentViewUICulture(culture);
        }

        /// <summary>
        /// Replaces the current history entry with the given view, and navigates to the new view.
        /// </summary>
        public void ReplaceCurrentView(IView view, string bookmark)
        {
            // The loop removes the current entry as well as all later ones. For example, [A,B,C]
            // at position 1 becomes [A], then [A,view] at position 1. With an empty history at -1,
            // nothing is removed.
            if (CurrentView == view) return;
            if (!HideCurrentView()) return;
            //clear out any existing forward log
            while (historyViews.Count > currentPosition && historyViews.Count > 0)
            {
                historyViews.RemoveAt(historyViews.Count - 1);
                historyBookmarks.RemoveAt(historyBookmarks.Count - 1);
            }
            historyViews.Add(view);
            historyBookmarks.Add(bookmark);
            currentPosition = historyViews.Count - 1;
            ShowCurrentView();
            OnViewChanged();
        }
        
        /// <summary>
        /// If the view is already the current one, just calls ShowPage(). Otherwise, clears the historyStack after the currentPosition and
        /// adds this view to the end of the list.  Then shows it.
        /// </summary>
        public void GoTo(IView view, string bookmark)
        {
            // For the same view this only reloads the page with the new bookmark. The stored
            // bookmark, the history and the ViewChanged event are left untouched.
            if (CurrentView == view)
            {
                ((IDialogPage)CurrentView).ShowPage(bookmark);
                return;            
            }
            if (!HideCurrentView()) return;
            //clear out any existing forward log
            while (historyViews.Count - 1 > currentPosition && historyViews.Count > 0)
            {
                historyViews.RemoveAt(historyViews.Count - 1);
                historyBookmarks.RemoveAt(historyBookmarks.Count - 1);
            }
            historyViews.Add(view);
            historyBookmarks.Add(bookmark);
            currentPosition = historyViews.Count - 1;

            ShowCurrentView();
            OnViewChanged();
        }
        
        /// <summary>
        /// If we can go back, decrements the position in the history and shows that.
        /// </summary>
        public void GoBack()
        {
            // If the visible view refuses to hide, the position does not move and no event is
            // raised.
            if (currentPosition <= 0 || historyViews.Count == 0) return;
            if (!HideCurrentView()) return;
            currentPosition--;
            ShowCurrentView();
            OnViewChanged();
        }
        
        /// <summary>
        /// If we can go forward, increments the position in the history and shows that.
        /// </summary>
        public void GoForward()
        {
            if (currentPosition >= historyViews.Count - 1 || historyViews.Count == 0) return;
            if (!HideCurrentView()) return;
            currentPosition++;
            ShowCurrentView();
            OnViewChanged();
        }

        private void view_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Handlers stay attached to views left in the history, so this check is what drops
            // their changes.
            if (CurrentView == sender)
            {
                OnViewPropertyChanged(e);
            }
        }

        private void SetCurrentViewTheme(ITheme theme)
        {
            IView currentView = CurrentView;
            if (currentView != null)
            {
                ((IDialogPage)currentView).ThemeChanged(theme);
                // A view whose control failed to load also has its error panel re-themed.
                if (viewControls.ContainsKey(currentView) && viewControls[currentView] is ViewLoadErrorPanel)
                {
                    ((ViewLoadErrorPanel)(viewControls[currentView])).ThemeChanged(theme);
                }
            }
        }

        private void SetCurrentViewUICulture(CultureInfo culture)
        {
            IView currentView = CurrentView;
            if (currentView != null)
            {
                ((IDialogPage)currentView).UICultureChanged(culture);
                if (viewControls.ContainsKey(currentView) && viewControls[currentView] is ViewLoadErrorPanel)
                {
                    ((ViewLoadErrorPanel)(viewControls[currentView])).UICultureChanged(culture);
                }
            }
        }
        
        /// <summary>
        /// Assumes that CurrentView is not null.  Creates the control if needed and calls show page.  Also tells the content panel to display the control.
        /// </summary>
        private void ShowCurrentView()
        {
            // With an empty history the position is -1, so this returns without doing anything.
            if (currentPosition >= historyViews.Count || currentPosition < 0) return;    //protect against invalid position.

            // Removing the handler before adding it leaves exactly one subscription, however often
            // the view is shown.
            IView currentView = historyViews[currentPosition];

            ((INotifyPropertyChanged)currentView).PropertyChanged -= viewPropertyChangedHandler;
            ((INotifyPropertyChanged)currentView).PropertyChanged += viewPropertyChangedHandler;
            // Also runs when the view is already the visible one but its control was hidden, as
            // HideCurrentView does.
            if (currentView != currentVisibleView || (viewControls.ContainsKey(currentView) && !viewControls[currentView].Visible))
            {
                if (!viewControls.ContainsKey(currentView))
                {
                    Control control = null;
                    try
                    {
                        control = currentView.CreatePageControl();
                        if (control == null)
                        {
                            // Throwing sends a null control down the same error-panel path as a
                            // failing CreatePageControl.
                            throw new Exception("CreatePageControl() returned a null control.");
                        }
                    }
                    catch (Exception e)
                    {
                        // The panel shows the exception message and stack trace in place of the
                        // view.
                        control = new ViewLoadErrorPanel();
                        ((ViewLoadErrorPanel)control).ErrorText = e.Message + Environment.NewLine + Environment.NewLine + e.StackTrace;
                    }
                    viewControls.Add(currentView, control);
                    if (control != null)
                    {
                        control.Dock = DockStyle.Fill;
                        // Added hidden; it becomes visible only after ShowPage below has run.
                        control.Visible = false;
                        viewContentPanel.Controls.Add(control);
                    }
                }

                if (theme != null)
                {
                    SetCurrentViewTheme(theme);
                }
                SetCurrentViewUICulture(uiCulture);
                // Cleared before ShowPage so the new page starts without dates highlighted or
                // marked by the previous page.
                ClearCalendar();
                currentView.ShowPage(historyBookmarks[currentPosition]);

                if (viewControls.ContainsKey(currentView))
                {
                    Control control = viewControls[currentView];   //set to be the active one
                    control.Visible = true;
                    // Lets the panel scroll when it is smaller than the control's minimum size.
                    viewContentPanel.AutoScrollMinSize = control.MinimumSize;
                    // Usually HideCurrentView has already hidden this control. This covers the
                    // cases where that did not happen.
                    if (currentVisibleView != null && currentVisibleView != currentView && viewControls.ContainsKey(currentVisibleView))
                    {
                        //remove the currentVisibleView
                        viewControls[currentVisibleView].Visible = false;
                    }
                    currentVisibleView = currentView;    //set the currentVisibleView ONLY AFTER show page succeeds.
                    viewContentPanel.PerformLayout();
                }
            }
        }
        
        private void OnViewChanged()
        {
            if (ViewChanged != null)
            {
                ViewChanged(this, new EventArgs());
            }
        }

        private void OnViewPropertyChanged(PropertyChangedEventArgs e)
        {
            if (ViewPropertyChanged != null)
            {
                ViewPropertyChanged(this, e);
            }
        }

        /// <summary>
        /// Tells the current page to hide.  Returns true if its okay to do so.
        /// </summary>
        /// <returns>Boolean</returns>
        private bool HideCurrentView()
        {
            if (currentVisibleView == null) return true;
            // A false result from HidePage vetoes the navigation, and the caller leaves the
            // history unchanged.
            if (((IDialogPage)currentVisibleView).HidePage())
            {
                if (viewControls.ContainsKey(currentVisibleView))
                {
                    viewControls[currentVisibleView].Visible = false;
                }
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Clears out the calendar if this is a page that has a calendar control.
        /// </summary>
        private void ClearCalendar()
        {
            // Skipped until both the main window and the calendar exist.
            if (Application.Instance.MainWindow != null && Application.Instance.Calendar != null)
            {
                Application.Instance.Calendar.SetHighlightedDates(null);
                Application.Instance.Calendar.SetMarkedDates(null);          
            }
        }
        
        /// <summary>
        /// This is the view whose control is on screen. It can differ from CurrentView while a
        /// navigation is in progress.
        /// </summary>
        private IView currentVisibleView;
		private System.Windows.Forms.Panel viewContentPanel;
		/// <summary>
		/// Stays null until ThemeChanged is called; until then ShowCurrentView applies no theme.
		/// </summary>
		private ITheme theme;
		private CultureInfo uiCulture;
        private PropertyChangedEventHandler viewPropertyChangedHandler;
    }
}
