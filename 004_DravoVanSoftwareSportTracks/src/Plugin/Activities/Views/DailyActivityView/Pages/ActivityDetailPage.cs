/*
 * Base class for the daily activity view's pages. It keeps PropertyChanged listeners on the
 * activities currently selected and on the application's display options. When the selection
 * provider or its selected items change, all old activity listeners are dropped and new ones are
 * added for AllSelectedActivities. Activity changes raised off the UI thread are marshalled with
 * BeginInvoke and end in OnActivityPropertyChanged, which refreshes the page. Derived pages
 * override OnDisplayOptionsPropertyChanged and OnRouteSelectionProviderChanged. The Disposed
 * handler removes every listener.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Pages
{
    /// <summary>
    /// Base of the daily activity view's pages: shows the selected activities (single ones and
    /// those of selected groups), follows their changes and the display options, and shares the
    /// view's route selection.
    /// </summary>
    internal class ActivityDetailPage : DetailPageBase
    {
        private IDailyActivityView view;
        /// <summary>
        /// This lists exactly the objects that were subscribed, so removal unsubscribes those same
        /// objects even after the selection has moved on.
        /// </summary>
        private IList<INotifyPropertyChanged> observedActivities = new List<INotifyPropertyChanged>();
        /// <summary>
        /// Kept so that the handler can be removed from the old DisplayOptions object when
        /// Application changes.
        /// </summary>
        private INotifyPropertyChanged observedDisplayOptions;

        private ActivityDetailPage()
            : this(Guid.Empty)
        {
        }

        public ActivityDetailPage(Guid id)
            : base(id)
        {
            // Unsubscribing on disposal stops the activities and display options from keeping the
            // disposed page alive and calling into it.
            Disposed += delegate(object sender, EventArgs e)
            {
                RemoveActivityListeners();
                RemoveDisplayOptionsListener();
            };
        }

        /// <summary>
        /// The view the page is shown in; its route selection is the page's.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IDailyActivityView View
        {
            get { return view; }
            set
            {
                // OnRouteSelectionProviderChanged runs only when a different view is set;
                // assigning the same view again does nothing.
                if (view != value)
                {
                    view = value;
                    OnRouteSelectionProviderChanged();
                }
            }
        }

        public ISelectionProvider<IItemTrackSelectionInfo> RouteSelectionProvider
        {
            get { return view != null ? view.RouteSelectionProvider : null; }
        }

        public IActivity SelectedActivity
        {
            get { return CollectionUtils.GetSingleItemOfType<IActivity>(SelectionProvider.SelectedItems); }
        }

        public IList<IActivity> SelectedActivities
        {
            get { return CollectionUtils.GetItemsOfType<IActivity>(SelectionProvider.SelectedItems); }
        }

        /// <summary>
        /// The selected activities and those of the selected groups, each once.
        /// </summary>
        public IList<IActivity> AllSelectedActivities
        {
            get
            {
                // Single activities come first, then the members of each group, with duplicates
                // skipped. For example, selecting activity A and a group holding A and B gives [A,
                // B]. Contains is a linear search, so the cost grows with the square of the count.
                IList<IActivity> result = new List<IActivity>(SelectedActivities);
                foreach (GroupedActivities group in CollectionUtils.GetItemsOfType<GroupedActivities>(SelectionProvider.SelectedItems))
                {
                    foreach (IActivity activity in group.AllContainedItems)
                    {
                        if (!result.Contains(activity))
                            result.Add(activity);
                    }
                }
                return result;
            }
        }

        #region Units of the selected category
        private IActivityCategory SelectedCategory
        {
            get { return Application != null ? Application.DisplayOptions.SelectedCategoryFilter : null; }
        }

        protected Speed.Units SelectedCategorySpeedUnits
        {
            get
            {
                IActivityCategory category = SelectedCategory;
                // With no application, or no selected category filter, speeds fall back to meters
                // per second.
                return category != null ? category.SpeedUnits : Speed.Units.MetersPerSecond;
            }
        }

        /// <summary>
        /// The pace distance for pace units, else the speed distance, of the selected category.
        /// </summary>
        protected Length SelectedCategorySpeedLength
        {
            get
            {
                IActivityCategory category = SelectedCategory;
                // With no category, the length is 1 in the page's DistanceUnits.
                if (category == null) return new Length(1, DistanceUnits);
                return category.SpeedUnits == Speed.Units.Pace ? category.PaceDistance : category.SpeedDistance;
            }
        }

        protected IZoneCategory SelectedClimbZone
        {
            get { return Application != null ? Application.DisplayOptions.SelectedClimbZone : null; }
        }
        #endregion

        #region Change handling
        protected override void OnApplicationChanged()
        {
            // The old listener is removed first. Without this, switching Application would leave
            // the handler on the previous display options, or subscribe twice to the same ones.
            RemoveDisplayOptionsListener();
            if (Application != null)
            {
                observedDisplayOptions = Application.DisplayOptions;
                observedDisplayOptions.PropertyChanged += OnDisplayOptionsChanged;
            }
            base.OnApplicationChanged();
        }

        protected override void OnSelectionProviderChanged()
        {
            // AddActivityListeners removes the previous listeners before adding new ones, so
            // repeated calls do not stack handlers.
            AddActivityListeners();
            base.OnSelectionProviderChanged();
        }

        protected override void OnSelectedItemsChanged()
        {
            AddActivityListeners();
            base.OnSelectedItemsChanged();
        }

        /// <summary>
        /// Called when the view, and so the route selection provider, changes.
        /// </summary>
        protected virtual void OnRouteSelectionProviderChanged()
        {
        }

        /// <summary>
        /// Called on the UI thread when a shown activity changes; refreshes the page.
        /// </summary>
        protected virtual void OnActivityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshControls();
        }

        /// <summary>
        /// Called when a display option (selected zones, laps, category) changes.
        /// </summary>
        protected virtual void OnDisplayOptionsPropertyChanged(string propertyName)
        {
        }

        private void OnDisplayOptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            OnDisplayOptionsPropertyChanged(e.PropertyName);
        }

        private void OnObservedActivityChanged(object sender, PropertyChangedEventArgs e)
        {
            // BeginInvoke needs a window handle. Changes raised before the page's handle exists,
            // or after it is gone, are therefore dropped.
            if (!IsHandleCreated) return;
            if (InvokeRequired)
            {
                // The queued call re-enters this method on the UI thread, where InvokeRequired is
                // false. The handle check is repeated there.
                BeginInvoke(new MethodInvoker(delegate { OnObservedActivityChanged(sender, e); }));
                return;
            }
            OnActivityPropertyChanged(sender, e);
        }

        private void AddActivityListeners()
        {
            RemoveActivityListeners();
            // With no selection provider, the page is left with no activity listeners.
            if (SelectionProvider == null) return;
            foreach (IActivity activity in AllSelectedActivities)
            {
                activity.PropertyChanged += OnObservedActivityChanged;
                observedActivities.Add(activity);
            }
        }

        private void RemoveActivityListeners()
        {
            foreach (INotifyPropertyChanged activity in observedActivities)
            {
                activity.PropertyChanged -= OnObservedActivityChanged;
            }
            // Clearing the list ensures a later call, for example from the Disposed handler, does
            // not unsubscribe the same objects again.
            observedActivities.Clear();
        }

        private void RemoveDisplayOptionsListener()
        {
            if (observedDisplayOptions != null)
            {
                // Setting the field to null makes a second call, such as one on disposal after an
                // application change, do nothing.
                observedDisplayOptions.PropertyChanged -= OnDisplayOptionsChanged;
                observedDisplayOptions = null;
            }
        }
        #endregion
    }
}
