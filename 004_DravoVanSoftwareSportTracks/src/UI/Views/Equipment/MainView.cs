/*
 * Page for the equipment list. It builds its MainWindow control only once, in CreatePageControl,
 * and forwards selection, theme, culture and bookmarks to it. Before that, the selection reads as
 * null and all forwarded calls do nothing. It owns the add and remove actions and refreshes them
 * whenever the page is shown or the selection changes. It then re-raises the window's selection
 * change as SelectedItemsChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Xml;

using DravoVanSoftware.SportTracks;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Plugin.Equipment;
using DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView.Actions;

namespace DravoVanSoftware.SportTracks.UI.Views.Equipment
{
    class MainView : IView, IDialogPage, INotifyPropertyChanged, ISelectionProvider
    {
        EquipmentPlugin plugin = EquipmentPlugin.Instance;
        MainWindow viewControl;
        
        IAction addItemAction;
        IAction removeItemAction;

        /// <summary>
        /// These string keys name the equipment list's columns.
        /// </summary>
        public class ColumnIds
        {
            public static string Name = "Name";
            public static string Type = "Type";
            public static string ExpectedLife = "ExpectedLife";
            public static string LifeRemainingStatus = "LifeRemainingStatus";
            public static string TotalUse = "TotalUse";
            public static string TotalUseTime = "TotalUseTime";
            public static string TotalUseDistance = "TotalUseDistance";
            public static string LastUsed = "LastUsed";
            public static string Usage = "Usage";
            public static string LifeRemaining = "LifeRemaining";
            public static string ReplacementDate = "ReplacementDate";
            public static string DatePurchased = "DatePurchased";
            public static string PurchasePrice = "PurchasePrice";
            public static string PurchaseLocation = "PurchaseLocation";
            public static string Age = "Age";
            public static string Notes = "Notes";
            public static string InUse = "InUse";
            public static string NumActivities = "NumActivities";
        }

        /// <summary>
        /// The list's column definitions by id. Built on each read, so the distance column's
        /// heading follows the current distance units.
        /// </summary>
        public static IDictionary<string, IListColumnDefinition> AllColumns
        {
            get
            {
                IDictionary<string, IListColumnDefinition> columns = new Dictionary<string, IListColumnDefinition>();
                // This reads the application's system preferences through the plugin instance, so
                // the application must already be set when the columns are requested.
                Plugin.Equipment.Views.EquipmentView.EquipmentList.AddDefaultColumns(columns, EquipmentPlugin.Instance.Application.SystemPreferences.DistanceUnits);
                return columns;
            }
        }

        /// <summary>
        /// Creates an instance of the MainView class.
        /// </summary>
        public MainView()
        {
            // Both actions receive this view, and RefreshActions refreshes them through Actions.
            addItemAction = new AddEquipmentItemAction(EquipmentPlugin.Instance.Application, this);
            removeItemAction = new RemoveEquipmentItemAction(EquipmentPlugin.Instance.Application, this);
        }

        public static Guid ViewId
        {
            // A new Guid is built on each call, but it always has the same value, so callers can
            // compare it with Id.
            get { return new Guid("92e1a9b4-de58-11db-9705-00e08161165f"); }
        }

        #region IView Members

        public Guid Id { get { return ViewId; } } // Must be a UniqueId Guid for this view

        #endregion Members

        #region IPageContainer Members

        public IList SelectedItems
        {
            get
            {
                if (viewControl != null)
                {
                    // Before CreatePageControl has run, reads return null and writes are dropped.
                    return viewControl.SelectedItems;
                }
                return null;
            }
            set
            {
                if (viewControl != null)
                {
                    viewControl.SelectedItems = value;
                }
            }
        }

        public event EventHandler SelectedItemsChanged;

        #endregion
   
        #region IDialogPage Members

        public string PageName { get { return this.Title; } }

        public IPageStatus Status { get { return null; } }

        public string Title
        {
            get
            {
                return DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Equipment_MainView_Title;
            }
        }

        public string SubTitle { get { return null; } }

        public string TasksHeading { get { return this.Title; } }

        public IList<IAction> Actions
        {
            get
            {
                // A new array is built on each read, but it always holds the same two action
                // objects.
                return new IAction[] { addItemAction, removeItemAction };
            }
        }

        public bool SubTitleHyperlink { get { return false; } }

        public void SubTitleClicked(Rectangle subTitleRect)
        {
        }

        public Control CreatePageControl()
        {
            // Repeated calls return the same window, and the selection handler is attached only
            // once.
            if (viewControl == null)
            {
                viewControl = new MainWindow();
                viewControl.SelectedChanged +=new EventHandler(viewControl_SelectedChanged);
            }
            return viewControl;
        }

        private void viewControl_SelectedChanged(object sender, EventArgs e)
        {
            // Actions are refreshed before listeners hear of the change, so handlers of
            // SelectedItemsChanged already see their updated state.
            RefreshActions();
            if (SelectedItemsChanged != null)
            {
                SelectedItemsChanged(this, e);
            }
        }

        public void ShowPage(string bookmark)
        {
            // Actions are refreshed even when no window exists yet, and the bookmark reaches the
            // window only once it has been created.
            RefreshActions();
            if (viewControl != null)
            {
                viewControl.ShowPage(bookmark);
            }
        }

        public bool HidePage()
        {
            // Always returns true, so leaving this page is never refused.
            return true;
        }

        public void ThemeChanged(ITheme visualTheme)
        {
            if (viewControl != null)
            {
                viewControl.ThemeChanged(visualTheme);
            }
        }

        public void UICultureChanged(CultureInfo culture)
        {
            if (viewControl != null)
            {
                viewControl.UICultureChanged(culture);
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Helper functions

        private void RefreshActions()
        {
            foreach (IAction action in Actions)
            {
                action.Refresh();
            }
        }
        #endregion
        #region ISelectionProvider Members

        public object Selection
        {
            get
            {
                if (viewControl != null)
                {
                    // Returns the window's single selected item, as distinct from the
                    // SelectedItems list.
                    return viewControl.SelectedItem;
                }
                return null;
            }
        }

        #endregion
    }
}
