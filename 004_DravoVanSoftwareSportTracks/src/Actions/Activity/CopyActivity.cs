/*
 * Duplicates the one selected activity in the logbook and opens the copy in a view. The
 * constructor subscribes to the selection provider and raises PropertyChanged for "Visible" on
 * every selection change. Visible and Run both look up the activity with
 * CollectionUtils.GetSingleItemOfType over the current selection. Run adds the copy with
 * Logbook.Activities.AddCopy. It then opens the Reports view if that view is already active, and
 * otherwise the DailyActivity view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.UI;

namespace DravoVanSoftware.SportTracks.Actions.Activity
{
    class CopyActivity
       : IAction, INotifyPropertyChanged
    {
        private ISelectionProvider selectionProvider;
      
        public CopyActivity(ISelectionProvider selectionProvider)
        {
            this.selectionProvider = selectionProvider;
            // Any change to the selection can change whether an activity is found, so listeners
            // are told to read Visible again.
            selectionProvider.SelectedItemsChanged += delegate
            {
                OnPropertyChanged("Visible");
            };
        }
        #region IAction Members

        public virtual IList<string> MenuPath
        {
            get
            {
                return null;
            }
        }
        public virtual bool Enabled { get { return true; } }

        /// <summary>
        /// Visible is true only when the selection lookup returns an activity. Run repeats this
        /// same lookup, so the action and its visibility agree.
        /// </summary>
        public virtual bool Visible { get { return CollectionUtils.GetSingleItemOfType<DravoVanSoftware.Common.Data.Fitness.IActivity> (selectionProvider.SelectedItems) != null; } }

        public bool HasMenuArrow
        {
            get
            {
                return false;
            }
        }
        public Image Image
        {
            get
            {
                return CommonResources.Images.DocumentCopy16;
            }
        }

        public void Refresh()
        {
        }

        // we get the selected activity and add a copy of it,
        // then the copy is shown in the current view
        public void Run(Rectangle rectButton)
        {
            DravoVanSoftware.Common.Data.Fitness.IActivity activity =
                CollectionUtils.GetSingleItemOfType<DravoVanSoftware.Common.Data.Fitness.IActivity>(selectionProvider.SelectedItems);

            // With no open logbook or no activity found in the selection, Run copies nothing and
            // opens no view.
            if (Application.Instance.Logbook == null || activity == null)
            {
                return;
            }

            //create a copy of activity and return it
            DravoVanSoftware.Common.Data.Fitness.IActivity copy = Application.Instance.Logbook.Activities.AddCopy(activity);

            String strArg;

            // check where to jump: depending on the view that is already on
            if (Application.Instance.ActiveView.Id == DravoVanSoftware.SportTracks.UI.StandardViewIds.Reports)
            {
                // Both branches pass the same argument, of the form id=<copy's
                // ReferenceId>&mode=add. They differ only in which view they open.
                strArg = "id=" + copy.ReferenceId + "&mode=add";
                Application.Instance.ShowView(StandardViewIds.Reports, strArg);

            }
            else
            {
                strArg = "id=" + Convert.ToString(copy.ReferenceId) + "&mode=add";
                Application.Instance.ShowView(StandardViewIds.DailyActivity, strArg);
            }

        }

        public string Title
        {
            get { return CommonResources.Text.ActionDuplicate; }
        }

        #endregion
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raising the event with this action as the sender and the given property name lets bound
        /// menus update only that property.
        /// </summary>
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
