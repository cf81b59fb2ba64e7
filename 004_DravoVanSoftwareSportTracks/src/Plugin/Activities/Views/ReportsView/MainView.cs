/*
 * Presents the activity reports page: MainView owns the toolbar actions and a lazily created
 * MainWindow, and keeps one ActivityReportViewReport wrapper around whichever report preferences
 * the window has active. Changes to display options, report preferences, the application's logbook
 * and the report's filter criteria flow into property-change notifications that refresh the title,
 * subtitle or activity list. The nested wrapper caches the activities that pass the report's
 * filter, drops that cache whenever an input changes, and pushes the rebuilt list to the window. A
 * wrapper that is replaced is unsubscribed and disposed first, so it stops reacting to those
 * sources.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.SportTracks.Plugin.Activities.Preferences;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Actions;
using DravoVanSoftware.SportTracks.UI;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView
{
    class MainView : DravoVanSoftware.SportTracks.UI.Views.MainViewBase, IActivityReportsView
    {
        private IApplication application;
        private ActivityPreferences preferences;

        /// <summary>
        /// Created at field initialisation so the add and remove actions built in the constructor
        /// can hold it before any window exists; the window is plugged in later by
        /// CreatePageControl.
        /// </summary>
        private DravoVanSoftware.SportTracks.UI.SelectionProviderProxy viewSelectionProvider = new SelectionProviderProxy();
        IList<IAction> actions;
        MainWindow myMainWindow;

        public MainView(IApplication application, ActivityPreferences preferences)
            : base(StandardViewIds.Reports)
        {
            this.SubTitleHyperlink = true;

            this.application = application;
            this.preferences = preferences;

            // The subtitle is derived from SelectedCategoryFilter, so display option changes are
            // relayed as SubTitle notifications.
            application.DisplayOptions.PropertyChanged += (sender, e) => { OnDisplayOptionsPropertyChanged(e.PropertyName); };

            preferences.ReportsView.PropertyChanged += (sender, e) => { OnPreferencesPropertyChanged(e.PropertyName); };

            DailyActivityView.Actions.AddActivityAction addAction = new DailyActivityView.Actions.AddActivityAction(application, viewSelectionProvider);
            addAction.ItemAdded += (sender, e) => { myMainWindow.ItemAdded(); };

            // The edit and export menus are forced visible, while the analyze menu keeps its
            // default visibility; each menu receives the extension actions registered for its
            // location on this view.
            EditMenuAction editMenuAction = new EditMenuAction(application, ExtendActionsManager.Instance.GetActivityReportsViewActions(ExtendViewActions.Location.EditMenu, this));
            editMenuAction.AlwaysVisible = true;

            ExportMenuAction exportMenuAction = new ExportMenuAction(application, ExtendActionsManager.Instance.GetActivityReportsViewActions(ExtendViewActions.Location.ExportMenu, this));
            exportMenuAction.AlwaysVisible = true;

            this.actions = new IAction[] {
                addAction,
                new DailyActivityView.Actions.RemoveActivityAction(application, viewSelectionProvider),
                editMenuAction,
                exportMenuAction,
                new AnalyzeMenuAction(application, ExtendActionsManager.Instance.GetActivityReportsViewActions(ExtendViewActions.Location.AnalyzeMenu, this)),
                };
        }

        public static void DoSearch(string text)
        {
            // The reports view is shown first so that ActiveView is this view type; if the cast
            // fails or the window has not been created yet, the search text is dropped.
            SportTracks.Application.Instance.ShowView(StandardViewIds.Reports, "");

            MainView view = SportTracks.Application.Instance.ActiveView as MainView;
            if (view != null && view.myMainWindow != null)
            {
                view.myMainWindow.DoSearch(text);
            }
        }

        public override string PageName
        {
            get { return DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Activities_Reports_MainView_Title; }
        }

        public override string Title
        {
            get { return preferences.ReportsView.ActiveReport.Name; }
        }

        public override string SubTitle
        {
            // Shows the full path of the category currently chosen as the display filter.
            get { return Data.ActivityCategory.FullCategoryPath(application.DisplayOptions.SelectedCategoryFilter); }
        }

        public override string TasksHeading
        {
            get { return Title; }
        }

        public override void SubTitleClicked(Rectangle subTitleRect)
        {
            // Expects CreatePageControl to have run already, because myMainWindow is only assigned
            // there.
            myMainWindow.OpenActivityCategoriesFilterPopup(subTitleRect);
        }

        public override IList<IAction> Actions
        {
            get { return actions; }
        }

        /// <summary>
        /// Builds the window once and returns the same instance on later calls. The selection proxy
        /// is pointed at the window before the first SetActiveReport, so the actions see its
        /// selection, and the window's current report is wrapped immediately so it receives its
        /// activity list.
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
                SetActiveReport(myMainWindow.ActiveReport);
                myMainWindow.ActiveReportChanged += (sender, e) =>
                {
                    SetActiveReport(myMainWindow.ActiveReport);
                };
                // Hands the window to the base view class as well.
                this.MainWindow = myMainWindow;
            }
            return myMainWindow;
        }

        /// <summary>
        /// The single wrapper for the window's active report, replaced by SetActiveReport.
        /// </summary>
        ActivityReportViewReport activeReport;
        public DravoVanSoftware.Common.Visuals.Fitness.IActivityReport ActiveReport
        {
            get { return activeReport; }
        }

        ISelectionProvider IActivityReportsView.SelectionProvider
        {
            get { return viewSelectionProvider; }
        }

        /// <summary>
        /// Bookmark parameter names and the add mode value; none of them is read inside this class.
        /// </summary>
        public class BookmarkParamId
        {
            public const String ActivityId = "id";
            public const String PageId = "pageid";

            public const String Mode = "mode";
            public const String Mode_Add = "add";
        }

        /// <summary>
        /// Wraps a report and feeds its filtered activities to the window. Passing the report
        /// already wrapped returns early, so repeated ActiveReportChanged events do not rebuild the
        /// list or notify listeners.
        /// </summary>
        private void SetActiveReport(ActivityReportPreferences report)
        {
            if (activeReport != null && activeReport.Report == report)
                return;

            if (activeReport != null)
            {
                // The old wrapper is detached from this view and then disposed, which removes its
                // own subscriptions so it no longer refreshes the window.
                activeReport.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnActiveReportPropertyChanged);
                activeReport.Dispose();
            }
            this.activeReport = new ActivityReportViewReport(application, this, report);
            if (activeReport != null)
            {
                activeReport.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnActiveReportPropertyChanged);
            }
            if (activeReport != null && myMainWindow != null)
            {
                myMainWindow.SetActivities(activeReport.Activities);
            }
            OnPropertyChanged("ActiveReport");
        }

        private void OnDisplayOptionsPropertyChanged(String propertyName)
        {
            switch (propertyName)
            {
                case "SelectedCategoryFilter":
                    OnPropertyChanged("SubTitle");
                    break;
            }
        }

        /// <summary>
        /// Title reads the name of the active report, so a different active report in the
        /// preferences means a new title.
        /// </summary>
        private void OnPreferencesPropertyChanged(String propertyName)
        {
            switch (propertyName)
            {
                case "ActiveReport":
                    OnPropertyChanged("Title");
                    break;
            }
        }

        /// <summary>
        /// A rename of the report already wrapped also changes the title, arriving through the
        /// wrapper's Name notification.
        /// </summary>
        private void OnActiveReportPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Name":
                    OnPropertyChanged("Title");
                    break;
            }
        }

        /// <summary>
        /// Adapts one ActivityReportPreferences to IActivityReport, forwarding name and extension
        /// data to the preferences and computing the activity list from the application's logbook.
        /// </summary>
        public class ActivityReportViewReport : IActivityReport
        {
            private IApplication application;
            private MainView view;
            private ActivityReportPreferences report;
            private ILogbook logbook;
            private IList<IActivity> activities;

            /// <summary>
            /// Subscribes to five sources and to the current logbook; Dispose removes exactly these
            /// subscriptions, so both lists must be changed together.
            /// </summary>
            public ActivityReportViewReport(IApplication application, MainView view, ActivityReportPreferences report)
            {
                this.application = application;
                this.view = view;
                this.report = report;
                application.DisplayOptions.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnDisplayOptionsPropertyChanged);
                application.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnApplicationPropertyChanged);
                report.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnReportPropertyChanged);
                report.FilterCriteria.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnReportFilterCriteriaPropertyChanged);
                report.BeforeSave += new EventHandler(OnReportBeforeSave);
                SetLogbook(application.Logbook);
            }

            public void Dispose()
            {
                application.DisplayOptions.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnDisplayOptionsPropertyChanged);
                application.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnApplicationPropertyChanged);
                report.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnReportPropertyChanged);
                report.FilterCriteria.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnReportFilterCriteriaPropertyChanged);
                report.BeforeSave -= new EventHandler(OnReportBeforeSave);
                // Passing null only detaches the logbook handler and leaves no logbook.
                SetLogbook(null);
            }

            public ActivityReportPreferences Report
            {
                get { return report; }
            }

            #region IActivityReport Members

            public string Name
            {
                get { return report.Name; }
            }

            public bool IsDefaultNew
            {
                // Compares by reference against the report held by the shared preferences
                // instance.
                get { return report == ActivityPreferences.Instance.ReportsView.DefaultNewReport; }
            }

            public IList<IActivity> Activities
            {
                get
                {
                    // Without a logbook or report a fresh empty list is returned and nothing is
                    // cached, so a later call tries again.
                    if (logbook == null || report == null) return new List<IActivity>();
                    // Computed lazily and cached until RefreshActivitiesList clears it. For
                    // example, with 10 logbook activities of which 3 pass the filter, the first
                    // call builds and stores a list of 3 and later calls return that same list.
                    if (activities == null)
                    {
                        activities = new List<IActivity>();
                        // The filter depends on both the logbook and the selected category filter,
                        // which is why changes to either clear the cache.
                        Data.IItemFilter<DravoVanSoftware.Common.Data.Fitness.IActivity> filter = report.ActivityFilter(logbook, application.DisplayOptions.SelectedCategoryFilter);
                        foreach (IActivity activity in logbook.Activities)
                        {
                            if (filter.Matches(activity))
                            {
                                activities.Add(activity);
                            }
                        }
                    }
                    return activities;
                }
            }

            #endregion

            #region INotifyPropertyChanged Members

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Names raised by this wrapper's own notifications.
            /// </summary>
            public class PropertyName
            {
                public const String Name = "Name";
                public const String Activities = "Activities";
            }
            #endregion

            #region IExtensionData Members

            public event EventHandler BeforeSave;

            /// <summary>
            /// Extension data is stored on the underlying preferences, not on the wrapper.
            /// </summary>
            public byte[] GetExtensionData(Guid id)
            {
                return report.GetExtensionData(id);
            }

            public string GetExtensionText(Guid id)
            {
                return report.GetExtensionText(id);
            }

            public void SetExtensionData(Guid id, byte[] data)
            {
                report.SetExtensionData(id, data);
            }

            public void SetExtensionText(Guid id, string text)
            {
                report.SetExtensionText(id, text);
            }

            #endregion

            /// <summary>
            /// Moves the logbook subscription from the old logbook to the new one so only the
            /// current logbook triggers refreshes.
            /// </summary>
            private void SetLogbook(ILogbook logbook)
            {
                if (this.logbook != null)
                {
                    this.logbook.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnLogbookPropertyChanged);
                }
                this.logbook = logbook;
                if (this.logbook != null)
                {
                    this.logbook.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnLogbookPropertyChanged);
                }
            }

            #region Event Handling

            private void OnDisplayOptionsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                switch (e.PropertyName)
                {
                    case "SelectedCategoryFilter":
                        RefreshActivitiesList();
                        break;
                }
            }

            private void OnApplicationPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                switch (e.PropertyName)
                {
                    case "Logbook":
                        // The subscription and field are switched before refreshing so the rebuilt
                        // list reads the new logbook.
                        SetLogbook(application.Logbook);
                        RefreshActivitiesList();
                        break;
                }
            }

            private void OnReportPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                switch (e.PropertyName)
                {
                    case "Name":
                        OnPropertyChanged("Name");
                        break;
                }
            }

            /// <summary>
            /// Every criteria change refreshes, whatever property changed.
            /// </summary>
            private void OnReportFilterCriteriaPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                RefreshActivitiesList();
            }

            /// <summary>
            /// Relays the report's BeforeSave to this wrapper's subscribers with the original
            /// sender; an exception from a subscriber is logged instead of reaching the report that
            /// raised the event.
            /// </summary>
            private void OnReportBeforeSave(object sender, EventArgs e)
            {
                try
                {
                    if (BeforeSave != null)
                    {
                        BeforeSave(sender, e);
                    }
                }
                catch (Exception ex)
                {
                    Common.Data.Logger.GetLogger(GetType()).Error(ex);
                }
            }

            /// <summary>
            /// Subscriber exceptions are logged and swallowed so a failing listener does not
            /// interrupt the refresh that raised the notification.
            /// </summary>
            private void OnPropertyChanged(String propertyName)
            {
                try
                {
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                    }
                }
                catch (Exception ex)
                {
                    Common.Data.Logger.GetLogger(GetType()).Error(ex);
                }
            }

            private void OnLogbookPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                switch (e.PropertyName)
                {
                    case "Activities":
                        RefreshActivitiesList();
                        break;
                }
            }

            private void RefreshActivitiesList()
            {
                // Clearing the cache first makes the Activities getter rebuild from the current
                // logbook and filter.
                this.activities = null;
                // The nested class reads the view's private window field directly; before the
                // window exists only the notification is raised.
                if (this.view.myMainWindow != null)
                {
                    this.view.myMainWindow.SetActivities(this.Activities);
                }
                OnPropertyChanged("Activities");
            }

            #endregion
        }
    }
}
