/*
 * An action that splits one selected activity in two. Run shows the split dialog, adds a copy of
 * the activity to the logbook, then trims original and copy either by time (Split) or by entered
 * distance (SplitByDistance). It then opens the copy in the reports view if that is active,
 * otherwise in the daily activity view. Both split methods clear the cached ActivityInfo of both
 * activities once they have changed them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Algorithm;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.UI;

namespace DravoVanSoftware.SportTracks.Actions.Activity
{
    /// <summary>
    /// Splits the selected activity in two at the point picked in the split dialog. The activity
    /// keeps everything up to the split; a copy added to the logbook keeps everything from the end
    /// of the removed gap, and is then shown.
    /// </summary>
    internal class SplitActivity : IAction, INotifyPropertyChanged
    {
        private ISelectionProvider selectionProvider;

        public SplitActivity(ISelectionProvider selectionProvider)
        {
            this.selectionProvider = selectionProvider;
            selectionProvider.SelectedItemsChanged += delegate(object sender, EventArgs e) { OnPropertyChanged("Visible"); };
        }

        #region IAction Members
        public virtual IList<string> MenuPath
        {
            get { return null; }
        }

        public virtual bool Enabled
        {
            get { return true; }
        }

        public virtual bool Visible
        {
            get { return SelectedActivity != null; }
        }

        public bool HasMenuArrow
        {
            get { return false; }
        }

        public Image Image
        {
            get { return Properties.Resources.Image_16_Split; }
        }

        public string Title
        {
            get { return Properties.Resources.Actions_Activity_EditSplit_Title; }
        }

        public void Refresh()
        {
        }

        public void Run(Rectangle rectButton)
        {
            IActivity activity = SelectedActivity;
            ILogbook logbook = Application.Instance.Logbook;
            if (logbook == null || activity == null)
            {
                return;
            }

            UI.Forms.Edit.SplitActivity form = new UI.Forms.Edit.SplitActivity();
            form.ThemeChanged(ActivitiesPlugin.Instance.Application.VisualTheme);
            form.SetActivity(logbook, activity);
            if (form.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // The copy is made after OK and before any trimming, so each half is cut from the same
            // untouched data.
            IActivity copy = logbook.Activities.AddCopy(activity);
            if (form.IsTimeSplit)
            {
                Split(activity, copy, form.SplitTime, form.RemoveTime);
            }
            else
            {
                SplitByDistance(activity, copy, form.SplitMeters);
            }

            String args = "id=" + copy.ReferenceId + "&mode=add";
            // The args name the copy and ask for add mode; the view stays reports only if reports
            // is the active view.
            Application.Instance.ShowView(Application.Instance.ActiveView.Id == StandardViewIds.Reports ? StandardViewIds.Reports : StandardViewIds.DailyActivity, args);
        }
        #endregion

        /// <summary>
        /// Cuts activity at splitTime of moving time; copy (a full copy of it) starts removeTime
        /// later. Entered totals are shared out the same way, so an activity without recorded data
        /// splits too.
        /// </summary>
        internal static void Split(IActivity activity, IActivity copy, TimeSpan splitTime, TimeSpan removeTime)
        {
            // Both instants, both totals and the split distance are read from the untrimmed
            // activity before either trim, since trimming changes the activity this info
            // describes.
            ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
            DateTime splitAt = DateTimeRangeSeries.AddTimeAndPauses(activity.StartTime, splitTime, info.NonMovingTimes);
            DateTime continueAt = DateTimeRangeSeries.AddTimeAndPauses(activity.StartTime, splitTime + removeTime, info.NonMovingTimes);
            TimeSpan totalTime = activity.TotalTimeEntered;
            float totalMeters = activity.TotalDistanceMetersEntered;
            float splitMeters = (float)DistanceAt(info, splitAt);

            Data.Activity.TrimAfterTime(activity, splitAt);
            Data.Activity.TrimBeforeTime(copy, continueAt);
            // After trimming, copy's StartTime is raised to continueAt if it is still earlier, so
            // it never starts inside the removed gap.
            if (copy.StartTime < continueAt)
            {
                copy.StartTime = continueAt;
            }

            // Example: 60 min entered, splitTime 40, removeTime 5: activity gets 40, copy 60 - 40
            // - 5 = 15; with 30 min entered, activity keeps 30 and copy gets zero.
            activity.TotalTimeEntered = totalTime < splitTime ? totalTime : splitTime;
            copy.TotalTimeEntered = totalTime > splitTime + removeTime ? totalTime - splitTime - removeTime : TimeSpan.Zero;
            // Distance is shared only when the split point lies strictly between 0 and the entered
            // total; otherwise the entered distances are left as they are. Example: 10000 m with
            // 4000 m at splitAt gives 4000 and 6000, the distance during removeTime staying in
            // copy's share.
            if (splitMeters > 0 && splitMeters < totalMeters)
            {
                activity.TotalDistanceMetersEntered = splitMeters;
                copy.TotalDistanceMetersEntered = totalMeters - splitMeters;
            }
            // The cached info was built from the untrimmed data; clearing it makes the next
            // GetInfo recompute for each activity.
            ActivityInfoCache.Instance.ClearInfo(activity);
            ActivityInfoCache.Instance.ClearInfo(copy);
        }

        /// <summary>
        /// An activity without recorded time splits its entered distance only.
        /// </summary>
        private static void SplitByDistance(IActivity activity, IActivity copy, double splitMeters)
        {
            // The total comes from computed info, read before the entered distance is changed;
            // copy gets the remainder, floored at 0. Example: 10000 m split at 4000 gives 4000 and
            // 6000; split at 12000 gives 12000 and 0.
            double totalMeters = ActivityInfoCache.Instance.GetInfo(activity).DistanceMeters;
            activity.TotalDistanceMetersEntered = (float)splitMeters;
            copy.TotalDistanceMetersEntered = (float)Math.Max(0, totalMeters - splitMeters);
            ActivityInfoCache.Instance.ClearInfo(activity);
            ActivityInfoCache.Instance.ClearInfo(copy);
        }

        private static double DistanceAt(ActivityInfo info, DateTime time)
        {
            ITimeDataSeries<float> distTrack = info.MovingDistanceMetersTrack;
            // No distance track or no interpolated value gives 0, which makes Split leave the
            // entered distances as they are.
            if (distTrack == null || distTrack.Count == 0)
            {
                return 0;
            }
            ITimeValueEntry<float> value = distTrack.GetInterpolatedValue(time);
            return value != null ? value.Value : 0;
        }

        private IActivity SelectedActivity
        {
            get { return CollectionUtils.GetSingleItemOfType<IActivity>(selectionProvider.SelectedItems); }
        }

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
    }
}
