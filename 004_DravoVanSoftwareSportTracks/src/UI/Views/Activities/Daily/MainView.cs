/*
 * Runs the daily activity page. It creates a MainWindow control on demand and passes page
 * lifecycle, theme, culture and selection calls on to it. It also offers four actions, which are
 * refreshed when the page is shown or the selection changes. The subtitle shows the application's
 * selected category filter. Clicking the subtitle opens a tree popup of the logbook's categories,
 * and picking one stores it as the filter, raises PropertyChanged for SubTitle and tells the
 * control to re-filter. Until CreatePageControl has run, the methods that pass calls on to the
 * control do nothing.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Actions;
using System.Globalization;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Data;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using System.Collections;
using System.ComponentModel;
using DravoVanSoftware.SportTracks.UI.Content;
using System.Drawing;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Views.Activities.Daily
{
    class MainView : IView, IDialogPage, INotifyPropertyChanged, ISelectionProvider
    {
        public static Guid ViewId
        {
            // A new Guid is built from the same string on each call, so Id compares equal across
            // calls and across instances.
            get { return new Guid("1dc82ca0-88aa-45a5-a6c6-c25f56ad1fc3"); }
        }

        private ActivitiesPlugin plugin = ActivitiesPlugin.Instance;
        private MainWindow viewControl;
        private IAction addActivityAction;
        private IAction removeActivityAction;
        private IAction editActivityAction;
        private IAction exportAction;

        public MainView()
        {
            // Each action is built once per view and receives the application and this view.
            addActivityAction = new AddActivityAction(ActivitiesPlugin.Instance.Application, this);
            removeActivityAction = new RemoveActivityAction(ActivitiesPlugin.Instance.Application, this);
            editActivityAction = new EditActivityAction(ActivitiesPlugin.Instance.Application, this);
            exportAction = new ExportAction(ActivitiesPlugin.Instance.Application, this);
            // If the application is null, the actions are still created with a null application,
            // but no PropertyChanged subscription is made.
            if (ActivitiesPlugin.Instance.Application != null)
            {
                ActivitiesPlugin.Instance.Application.PropertyChanged += new PropertyChangedEventHandler(Application_PropertyChanged);
            }
        }

        #region ISelectionProvider Members

        public System.Collections.IList SelectedItems
        {
            get 
            {
                // Before the control exists, callers get a fresh empty ArrayList rather than null,
                // and assigning a selection is ignored.
                if (viewControl != null)
                {
                    return viewControl.SelectedItems;
                }
                return new ArrayList();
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

        #region IView Members

        public Guid Id
        {
            get { return ViewId; }
        }

        public string PageName
        {
            get { return Title; }
        }

        public IPageStatus Status
        {
            // This page reports no status.
            get { return null; }
        }

        #endregion


        #region IDialogPage Members

        public string Title
        {
            get { return Resources.UI_Views_Activities_Daily_MainView_Title; }
        }

        public string SubTitle
        {
            get
            {
                // With no filter selected, the subtitle is an empty string; otherwise it is the
                // category's full path.
                if (ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter != null)
                {
                    return ActivityCategory.FullCategoryPath(ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter);
                }
                return "";
            }
        }

        public bool SubTitleHyperlink
        {
            get { return true; }
        }

        public string TasksHeading
        {
            get { return Title; }
        }

        public System.Collections.Generic.IList<IAction> Actions
        {
            // A new array is built on every call, always in the order add, remove, edit, export;
            // RefreshActions walks this same list.
            get { return new IAction[] { addActivityAction, removeActivityAction, editActivityAction, exportAction }; }
        }

        public void SubTitleClicked(Rectangle subTitleRect)
        {
            // Without a logbook there are no categories to list, so no popup is shown.
            if (ActivitiesPlugin.Instance.Application.Logbook == null)
            {
                return;
            }
            IApplication app = ActivitiesPlugin.Instance.Application;
            Rectangle rect = subTitleRect;
            // The popup is placed 5 right and 9 down from the subtitle bounds and made 3 narrower,
            // e.g. a rectangle at (100,20) with width 200 becomes (105,29) with width 197.
            rect.Offset(5, 9);
            rect.Width -= 3;
            TreeListPopup popupCategory = new TreeListPopup();
            popupCategory.Height = 400;
            popupCategory.ThemeChanged(app.VisualTheme);
            popupCategory.Tree.Columns.Add(new TreeList.Column(ActivityCategory.PropertyName.Name));
            popupCategory.Tree.RowData = app.Logbook.ActivityCategories;
            popupCategory.Tree.ContentProvider = new UI.Content.ActivityCategoryContentProvider();
            popupCategory.Tree.ShowPlusMinus = false;
            popupCategory.FitContent = true;
            // The current filter, if any, is shown as the selected row.
            if (ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter != null)
            {
                popupCategory.Tree.Selected = new object[] { ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter };
            }
            IList parentCategories = new ArrayList();
            AddAllParentCategories(app.Logbook.ActivityCategories, parentCategories);
            // Every category that has subcategories is expanded, so the whole tree opens unfolded;
            // the list is only assigned when it is non-empty.
            if (parentCategories.Count > 0)
            {
                popupCategory.Tree.Expanded = parentCategories;
            }

            // A new popup and a new handler subscription are created on each click.
            popupCategory.ItemSelected += new TreeListPopup.ItemSelectedEventHandler(popupCategory_ItemSelected);
            popupCategory.Popup(rect);
        }

        private void popupCategory_ItemSelected(object sender, TreeListPopup.ItemSelectedEventArgs e)
        {
            // Items that are not categories are ignored and leave the filter unchanged.
            if (e.Item is IActivityCategory)
            {
                ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter = (IActivityCategory)e.Item;
                // The filter-changed handler is reused with null arguments; it does not read them.
                viewControl_FilterChanged(null, null);
            }
        }

        public Control CreatePageControl()
        {
            // The control is created once and then reused, and its handlers are attached only at
            // creation, so they are never subscribed twice.
            if (viewControl == null)
            {
                viewControl = new MainWindow();
                viewControl.SelectedChanged += new EventHandler(viewControl_SelectedChanged);
                viewControl.FilterChanged += new EventHandler(viewControl_FilterChanged);
            }
            return viewControl;
        }
        void viewControl_FilterChanged(object sender, EventArgs e)
        {
            // SubTitle is announced before the control re-applies the category filter.
            OnPropertyChanged("SubTitle");
            if (viewControl != null)
            {
                viewControl.CategoryFilterChanged();
            }
        }

        public void ShowPage(string bookmark)
        {
            // Actions are refreshed even when no control has been created yet.
            RefreshActions();
            if (viewControl != null)
            {
                viewControl.ShowPage(bookmark);
            }
        }

        public bool HidePage()
        {
            // With no control, hiding is always allowed.
            if (viewControl == null)
            {
                return true;
            }
            return viewControl.HidePage();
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
            // With no subscribers, the event is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        void Application_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a Logbook change is handled here; it raises a SubTitle change so hosts read the
            // subtitle again.
            if (e.PropertyName == Application.PropertyName.Logbook)
            {
                OnPropertyChanged("SubTitle");
            }
        }

        #region Event Handlers

        private void viewControl_SelectedChanged(object sender, EventArgs e)
        {
            // Actions are refreshed before SelectedItemsChanged fires, so listeners see the
            // actions already updated for the new selection.
            RefreshActions();
            if (SelectedItemsChanged != null)
                SelectedItemsChanged(this, e);
        }

        #endregion

        #region Helper Functions

        private void RefreshActions()
        {
            foreach (IAction action in Actions)
            {
                action.Refresh();
            }
        }

        /// <summary>
        /// Depth-first: each parent is added before its children are walked, and leaves are never
        /// added. For example, Running &gt; Trail &gt; Hills plus a leaf Cycling gives Running,
        /// then Trail.
        /// </summary>
        private void AddAllParentCategories(IList<IActivityCategory> categories, IList parentCategories)
        {
            foreach (IActivityCategory category in categories)
            {
                if (category.SubCategories.Count > 0)
                {
                    parentCategories.Add(category);
                    AddAllParentCategories(category.SubCategories, parentCategories);
                }
            }
        }

        #endregion
    }
}
