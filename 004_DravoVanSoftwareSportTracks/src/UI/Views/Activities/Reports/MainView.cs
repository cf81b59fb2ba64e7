using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.UI.Content;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Views.Activities.Reports
{
    /// <summary>
    /// The view keeps the MainWindow it creates in viewControl but does not implement IDisposable;
    /// this attribute silences the analysis warning for that.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    internal class MainView : IView, INotifyPropertyChanged, ISelectionProvider
    {
        public MainView()
        {
            saveReportAction = new SaveReportAction(this);
            selectReportAction = new SelectReportAction(this);
            editAction = new EditActivityAction(plugin.Application, this);
            exportAction = new ExportAction(plugin.Application, this);

            if (plugin.Application != null) plugin.Application.PropertyChanged += new PropertyChangedEventHandler(Application_PropertyChanged);
        }

        #region IView Members

        /// <summary>
        /// The unique ID for this view.
        /// </summary>
        public static Guid ViewId { get { return new Guid("99498256-cf51-11db-9705-005056c00008"); } }

        public IList SelectedItems {
            get { if (viewControl != null) return viewControl.SelectedItems; else return new ArrayList(); }
            set { if (viewControl != null) viewControl.SelectedItems = value; }
        }

        public event EventHandler SelectedItemsChanged;

        /// <summary>
        /// Gets the unique ID for this view.
        /// </summary>
        public Guid Id { get {return ViewId;}}

        /// <summary>
        /// Gets the name of the page to show in the tree control.
        /// </summary>
        public string PageName {get {return Resources.UI_Views_Activities_Reports_MainView_Title;}}

        /// <summary>
        /// Gets the page's current status.
        /// </summary>
        public IPageStatus Status {get {return null;}}

        public string Title {get {return plugin.CurrentReport.Name;}}
        /// <summary>
        /// With no category filter the subtitle is empty.
        /// </summary>
        public string SubTitle {get { if (plugin.Application.DisplayOptions.SelectedCategoryFilter != null) return ActivityCategory.FullCategoryPath(plugin.Application.DisplayOptions.SelectedCategoryFilter); else return ""; }}
        public string TasksHeading {get {return Title;}}

        /// <summary>
        /// Gets the actions that the user can perform on this view.
        /// </summary>
        public IList<IAction> Actions { get { return new IAction[] { saveReportAction, selectReportAction, editAction, exportAction }; } }

        /// <summary>
        /// The subtitle is a link; clicking it opens the category filter popup.
        /// </summary>
        public bool SubTitleHyperlink { get { return true; } }

        public void SubTitleClicked(Rectangle subTitleRect) {
            // Without a logbook there are no categories to list, so no popup opens.
            if (plugin.Application.Logbook == null) return;
            IApplication app = plugin.Application;

            Rectangle showBelow = subTitleRect;
            // For example, a subtitle rectangle at (100, 50) with width 80 becomes (86, 56) with
            // width 96, so its right edge moves from 180 to 182.
            showBelow.Offset(-14, +6);
            showBelow.Width += 16; // Adding some space to make sure right edge is below button(s)

            TreeListPopup popupCategory = new TreeListPopup();
            popupCategory.Height = 400;
            popupCategory.ThemeChanged(app.VisualTheme);
            popupCategory.Tree.Columns.Add(new TreeList.Column(ActivityCategory.PropertyName.Name));
            popupCategory.Tree.RowData = app.Logbook.ActivityCategories;
            popupCategory.Tree.ContentProvider = new ActivityCategoryContentProvider();
            popupCategory.Tree.ShowPlusMinus = false;
            popupCategory.FitContent = true;
            // The current filter is preselected so the popup opens on it.
            if (plugin.Application.DisplayOptions.SelectedCategoryFilter != null) popupCategory.Tree.Selected = new object[] { plugin.Application.DisplayOptions.SelectedCategoryFilter };
            IList catsToExpand = new ArrayList();
            // Only categories that have subcategories are collected, depth first. Since plus/minus
            // buttons are hidden, this is what shows the whole tree opened. With no parent
            // categories, Expanded is left unset.
            AddAllParentCategories(app.Logbook.ActivityCategories, catsToExpand);
            if (catsToExpand.Count > 0) popupCategory.Tree.Expanded = catsToExpand;
            popupCategory.ItemSelected += new TreeListPopup.ItemSelectedEventHandler(popupCategory_ItemSelected);
            popupCategory.Popup(showBelow);
        }

        /// <summary>
        /// Creates the page's control.
        /// </summary>
        public Control CreatePageControl()
        {
            // The control is created once and reused, so SelectedChanged is subscribed only once.
            // Until then, SelectedItems returns an empty list and the report methods do nothing.
            if (viewControl == null)
            {
                viewControl = new MainWindow();
                viewControl.SelectedChanged += new EventHandler(viewControl_SelectedChanged);
            }
            return viewControl;
        }

        /// <summary>
        /// Informs the control that it should show itself. This method is called by the view container and
        /// not intended to be called directly.
        /// </summary>
        /// <param name="bookmark">The state of the page previously obtained from CurrentBookmark.</param>
        public void ShowPage(string bookmark)
        {
            // Actions are refreshed even before the control exists, so they reflect an empty
            // selection.
            RefreshActions();
            if (viewControl != null)
                viewControl.ShowPage(bookmark);
        }

        /// <summary>
        /// Called when the view should hide itself. This can be used to cancel an editing session for
        /// instance by returning false. This method is called by the view container and not intended to be
        /// called directly.
        /// </summary>
        /// <returns>Returns false if the view cancelled it's hiding.</returns>
        public bool HidePage()
        {
            // With no control yet, hiding is always allowed.
            return viewControl == null || viewControl.HidePage();
        }

        /// <summary>
        /// Call when the visual theme changed. This method is called by the view container and not intended to be
        /// called directly.
        /// </summary>
        public void ThemeChanged(ITheme visualTheme)
        {
            if (viewControl != null)
                viewControl.ThemeChanged(visualTheme);
        }

        /// <summary>
        /// Call when the selected UI culture changed. This method is called by the view container and not intended to be
        /// called directly.
        /// </summary>
        public void UICultureChanged(System.Globalization.CultureInfo culture)
        {
            if (viewControl != null)
                viewControl.UICultureChanged(culture);
        }
        #endregion

        public void ShowReport(ActivityReport report) {
            if (viewControl != null) {
                // Title reads plugin.CurrentReport, so the change is raised only after the control
                // has handled the report.
                viewControl.ShowReport(report);
                OnPropertyChanged("Title");
            }
        }
        public void SaveUpdatedReport(ActivityReport report) {
            if (viewControl != null) {
                viewControl.SaveUpdatedReport(report);
                OnPropertyChanged("Title");
            }
        }
        public void SaveNewReport(string reportName) {
            if (viewControl != null) {
                viewControl.SaveNewReport(reportName);
                OnPropertyChanged("Title");
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        private void Application_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // A different logbook can change the category path shown, so the subtitle is
            // re-raised.
            if (e.PropertyName == Application.PropertyName.Logbook)
                OnPropertyChanged("SubTitle");
        }

        private void viewControl_SelectedChanged(object sender, EventArgs e) {
            RefreshActions();
            if (SelectedItemsChanged != null)
                SelectedItemsChanged(this, EventArgs.Empty);
        }

        private void popupCategory_ItemSelected(object sender, TreeListPopup.ItemSelectedEventArgs e) {
            // Items that are not activity categories are ignored, so the filter and subtitle stay
            // as they were.
            if (e.Item is IActivityCategory) {
                // The filter must be stored before SubTitle is raised, because SubTitle reads it
                // back. The control then refilters its workouts.
                plugin.Application.DisplayOptions.SelectedCategoryFilter = (IActivityCategory)e.Item;
                OnPropertyChanged("SubTitle");
                if (viewControl != null)
                    viewControl.CategoryFilterChanged();
            }
        }

        private void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private void RefreshActions() {
            foreach (IAction action in Actions)
                action.Refresh();
        }

        private void AddAllParentCategories(IList<IActivityCategory> categories, IList parentCategories) {
            foreach (IActivityCategory cat in categories) {
                if (cat.SubCategories.Count<=0)
                    continue;

                parentCategories.Add(cat);
                AddAllParentCategories(cat.SubCategories, parentCategories);
            }
        }
        /// <summary>
        /// Field initializers run before the constructor body, so plugin is already set when the
        /// constructor reads plugin.Application.
        /// </summary>
        private ActivitiesPlugin plugin = ActivitiesPlugin.Instance;
        private MainWindow viewControl;
        private readonly IAction saveReportAction;
        private readonly IAction selectReportAction;
        private readonly IAction editAction;
        private readonly IAction exportAction;
    }
}
