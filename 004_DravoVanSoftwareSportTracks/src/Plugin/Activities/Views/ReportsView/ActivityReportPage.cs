/*
 * Base page for activity-report views: it follows the reports view's active report, keeps that
 * report's activity list, and calls RefreshControls whenever the report, its activity list or any
 * listed activity changes. Setting View wires the selection provider and subscribes to the view's
 * "ActiveReport" changes. It then calls OnActiveReportChanged. That method moves the
 * PropertyChanged and BeforeSave subscriptions to the new report and hands its activities to
 * OnActivitiesChanged. OnActivitiesChanged replaces the list, re-subscribes to each activity and
 * refreshes. Activity listeners are removed again when the control is disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.UI;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView
{
    internal class ActivityReportPage : DetailPageBase, IDetailPage, IDialogPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Report whose PropertyChanged and BeforeSave events this page is subscribed to; null when
        /// the view has no active report.
        /// </summary>
        private IActivityReport activeReport;
        private IList<IActivity> reportActivities;
        /// <summary>
        /// Exactly the objects that got our PropertyChanged handler, kept apart from
        /// reportActivities so unsubscription still reaches them after that list is replaced.
        /// </summary>
        private IList<INotifyPropertyChanged> observedActivities;

        private ActivityReportPage()
            : this(Guid.Empty)
        {
        }

        public ActivityReportPage(Guid id)
            : base(id)
        {
            reportActivities = new List<IActivity>();
            observedActivities = new List<INotifyPropertyChanged>();

            // Remove activity listeners when the control is disposed
            Disposed += delegate
                        {
                            RemoveActivityListeners();
                        };
        }

        protected IActivityReport ActiveReport
        {
            get { return activeReport; }
        }

        protected IList<IActivity> ReportActivities
        {
            get { return reportActivities; }
        }

        public IActivity SelectedActivity
        {
            get { return CollectionUtils.GetSingleItemOfType<IActivity>(SelectionProvider.SelectedItems); }
        }

        public IList<IActivity> SelectedActivities
        {
            get { return CollectionUtils.GetItemsOfType<IActivity>(SelectionProvider.SelectedItems); }
        }

        public IList<IGroupedItem<IActivity>> SelectedActivityGroups
        {
            get { return CollectionUtils.GetItemsOfType<IGroupedItem<IActivity>>(SelectionProvider.SelectedItems); }
        }

        public IList<IActivity> AllSelectedActivities
        {
            // Goes through the SportTracks.Util CollectionUtils and GetAllContainedItems, unlike
            // SelectedActivities, which keeps only selected items that are themselves IActivity.
            get { return DravoVanSoftware.SportTracks.Util.CollectionUtils.GetAllContainedItems<IActivity>(SelectionProvider.SelectedItems); }
        }

        protected override void OnApplicationChanged()
        {
            base.OnApplicationChanged();
            // Now that we have the application, we can listen for display options changes
            Application.DisplayOptions.PropertyChanged += delegate(Object sender, PropertyChangedEventArgs e)
            {
                // Only the property name reaches the virtual hook; subclasses override
                // OnDisplayOptionsPropertyChanged to react.
                OnDisplayOptionsPropertyChanged(e.PropertyName);
            };
        }

        protected virtual void OnDisplayOptionsPropertyChanged(string propertyName)
        {
        }

        protected virtual void AddActivityListeners()
        {
            // Drops the previous subscriptions first, so repeated calls never leave an activity
            // with two handlers or keep listening to activities no longer in the report.
            RemoveActivityListeners();

            foreach (IActivity activity in ReportActivities)
            {
                activity.PropertyChanged += OnActivityPropertyChanged;
                observedActivities.Add(activity);
            }
        }

        protected virtual void RemoveActivityListeners()
        {
            foreach (INotifyPropertyChanged observedActivity in observedActivities)
            {
                observedActivity.PropertyChanged -= OnActivityPropertyChanged;
            }
            // Emptied after unsubscribing, so a second call, such as Dispose after a report
            // change, does nothing.
            observedActivities.Clear();
        }

        protected virtual void OnActivityPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // If this view is not currently visible, we don't need to do anything
            if (!IsHandleCreated)
            {
                // Without a window handle neither BeginInvoke nor a redraw can work, so changes
                // arriving before the handle exists are ignored.
                return;
            }

            // If this was on a background thread, we need to marshal it onto the UI thread
            if (InvokeRequired)
            {
                // Re-enters this same method on the UI thread, where InvokeRequired is false and
                // RefreshControls runs; BeginInvoke queues it without blocking the raising thread.
                MethodInvoker invoker = delegate
                                        {
                                            OnActivityPropertyChanged(sender, e);
                                        };
                BeginInvoke(invoker);
                return;
            }

            RefreshControls();
        }

        protected virtual void OnActiveReportChanged(IActivityReport report)
        {
            if (activeReport != null)
            {
                // Unhooks the outgoing report first so its later events no longer refresh this
                // page.
                activeReport.PropertyChanged -= OnActiveReportPropertyChanged;
                activeReport.BeforeSave -= OnActiveReportBeforeSave;
            }

            activeReport = report;

            if (activeReport != null)
            {
                activeReport.PropertyChanged += OnActiveReportPropertyChanged;
                activeReport.BeforeSave += OnActiveReportBeforeSave;
            }

            // A null report yields an empty list, so old activity listeners are cleared and the
            // controls refresh with nothing shown.
            OnActivitiesChanged(activeReport != null ? activeReport.Activities : new List<IActivity>());
        }

        protected virtual void OnActiveReportPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Activities")
            {
                // Only a change to "Activities" reloads the list; other report property changes
                // are ignored here.
                OnActivitiesChanged(activeReport.Activities);
            }
        }

        protected virtual void OnActiveReportBeforeSave(object sender, EventArgs e)
        {
        }

        protected virtual void OnActivitiesChanged(IList<IActivity> activities)
        {
            // Order matters: the list is stored before AddActivityListeners iterates
            // ReportActivities, and the refresh runs after listeners are attached.
            reportActivities = activities;
            AddActivityListeners();
            RefreshControls();
        }

        internal IActivityReportsView View
        {
            set
            {
                SelectionProvider = value.SelectionProvider;
                value.PropertyChanged += delegate(Object sender, PropertyChangedEventArgs e)
                                           {
                                               if (e.PropertyName == "ActiveReport")
                                                   OnActiveReportChanged(value.ActiveReport);
                                            };
                // Syncs immediately with the view's current report instead of waiting for the
                // first "ActiveReport" change.
                OnActiveReportChanged(value.ActiveReport);
            }
        }
    }
}
