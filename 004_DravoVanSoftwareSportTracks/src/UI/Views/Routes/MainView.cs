/*
 * Connects the routes page to the host as a view, a dialog page and a selection source. The
 * MainWindow control is built once, on the first CreatePageControl call. Until then SelectedItems
 * reads null and ignores writes, and theme, culture and bookmark calls reach no control. The four
 * route actions get this object as their selection provider, and each selection change in the
 * control refreshes them before SelectedItemsChanged is raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DravoVanSoftware.SportTracks.Plugin.Routes;
using DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView.Actions;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Actions;

namespace DravoVanSoftware.SportTracks.UI.Views.Routes
{
    class MainView : IView, IDialogPage, INotifyPropertyChanged, ISelectionProvider
    {
        /// <summary>
        /// Static string fields shared by every MainView; each value equals its field name.
        /// </summary>
        public class ColumnIds
        {
            public static string Name = "Name";
            public static string Category = "Category";
            public static string Location = "Location";
            public static string Description = "Description";
            public static string TotalDistance = "TotalDistance";
            public static string NumItems = "NumItems";
            public static string TotalTime = "TotalTime";
            public static string StartLocation = "StartLocation";
        }

        public MainView()
        {
            addRouteAction = new AddRouteAction(RoutesPlugin.Instance.Application, this);
            removeRouteAction = new RemoveRouteAction(RoutesPlugin.Instance.Application, this);
            editRouteAction = new EditRouteAction(RoutesPlugin.Instance.Application, this);
            exportAction = new ExportAction(RoutesPlugin.Instance.Application, this);
        }

        /// <summary>
        /// Builds a new Guid on each call from the same fixed text, so every call returns an equal
        /// value; Id returns it as well.
        /// </summary>
        public static Guid ViewId
        {
            get { return new Guid("e9a99ef8-c497-11db-96fe-005056c00008"); }
        }

        public IList SelectedItems
        {
            get
            {
                if (viewControl != null)
                {
                    return viewControl.SelectedItems;
                }
                return null;
            }
            set
            {
                if (viewControl != null)
                    viewControl.SelectedItems = value;
            }
        }
        public event EventHandler SelectedItemsChanged;

        #region IView Members

        public Guid Id
        {
            get { return ViewId; }
        }

        #endregion

        #region IDialogPage Members

        public string PageName
        {
            get { return Title; }
        }

        public IPageStatus Status
        {
            get { return null; }
        }


        public string Title
        {
            get { return DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Routes_MainView_Title; }
        }


        public string SubTitle
        {
            get { return null; }
        }

        public string TasksHeading
        {
            get { return Title; }
        }

        /// <summary>
        /// A fresh array on each call, always in the order add, remove, edit, export;
        /// RefreshActions walks this same list.
        /// </summary>
        public IList<IAction> Actions
        {
            get
            {
                return new IAction[] {
                    addRouteAction,
                    removeRouteAction,
                    editRouteAction,
                    exportAction
                    };
            }
        }


        public bool SubTitleHyperlink
        {
            get { return false; }
        }

        public void SubTitleClicked(Rectangle subTitleRect)
        {
        }

        /// <summary>
        /// Only the first call builds the control and subscribes to its SelectedChanged; later
        /// calls return that same instance, so the handler is attached once.
        /// </summary>
        public Control CreatePageControl()
        {
            if (viewControl == null)
            {
                viewControl = new MainWindow();
                viewControl.SelectedChanged += new EventHandler(viewControl_SelectedChanged);
            }
            return viewControl;
        }

        /// <summary>
        /// Actions are refreshed whether or not the control exists; the bookmark reaches only a
        /// control already created.
        /// </summary>
        public void ShowPage(string bookmark)
        {
            RefreshActions();
            if (viewControl != null)
            {
                viewControl.ShowPage(bookmark);
            }
        }

        public bool HidePage()
        {
            return true;
        }

        public void ThemeChanged(ITheme visualTheme)
        {
            if (viewControl != null)
            {
                viewControl.ThemeChanged(visualTheme);
            }
        }

        public void UICultureChanged(System.Globalization.CultureInfo culture)
        {
            if (viewControl != null)
            {
                viewControl.UICultureChanged(culture);
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// The Synchronized accessors lock on this instance, so adds and removes from different
        /// threads run one at a time against the backing delegate.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.propertyChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.propertyChanged -= value; }

        }

        #endregion

        /// <summary>
        /// Refreshes the actions first, so SelectedItemsChanged handlers find them already updated
        /// for the new selection; the control's event args are passed through unchanged.
        /// </summary>
        private void viewControl_SelectedChanged(object sender, EventArgs e)
        {
            RefreshActions();
            if (SelectedItemsChanged != null)
                SelectedItemsChanged(this, e);
        }


        /// <summary>
        /// Raises PropertyChanged with this view as sender; with no subscribers nothing happens.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.propertyChanged != null)
            {
                this.propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void RefreshActions()
        {
            foreach (IAction action in Actions)
            {
                action.Refresh();
            }
        }


        private PropertyChangedEventHandler propertyChanged;

        private MainWindow viewControl;
        private IAction addRouteAction;
        private IAction removeRouteAction;
        private IAction editRouteAction;
        private IAction exportAction;
        private RoutesPlugin plugin = RoutesPlugin.Instance;
    }
}
