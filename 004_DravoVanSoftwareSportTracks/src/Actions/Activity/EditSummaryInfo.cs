/*
 * An action that applies the fields chosen in the summary information dialog to every activity in
 * the current selection. The constructor ties Visible to selection changes. Run takes one snapshot
 * of the selected activities, shows the dialog, and on OK writes each field the dialog marks for
 * update, leaving the other fields as they were.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.UI.Forms.Edit;

namespace DravoVanSoftware.SportTracks.Actions.Activity
{
    /// <summary>
    /// Edits the category, location, name, equipment and notes of all selected activities at once
    /// through the summary information dialog; only the ticked fields change.
    /// </summary>
    internal class EditSummaryInfo : IAction, INotifyPropertyChanged
    {
        private ISelectionProvider selectionProvider;

        public EditSummaryInfo(ISelectionProvider selectionProvider)
        {
            this.selectionProvider = selectionProvider;
            // Visible depends on the selection, so listeners are told to read it again whenever
            // the selection changes; Enabled is constant and needs no notice.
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
            get { return Activities.Count > 0; }
        }

        public bool HasMenuArrow
        {
            get { return false; }
        }

        public Image Image
        {
            get { return Properties.Resources.Image_16_EditMore; }
        }

        public string Title
        {
            get { return Properties.Resources.Actions_Activity_EditSummaryInfo_Title; }
        }

        public void Refresh()
        {
        }

        public void Run(Rectangle rectButton)
        {
            // One snapshot: Activities is rebuilt from the selection on each read, and the loop
            // must edit the same list the dialog was given.
            IList<IActivity> activities = Activities;
            ILogbook logbook = Application.Instance.Logbook;
            if (logbook == null || activities.Count == 0)
            {
                return;
            }

            EditSummaryInformation form = new EditSummaryInformation();
            // Themed and filled before ShowDialog, which blocks until the dialog closes.
            form.ThemeChanged(ActivitiesPlugin.Instance.Application.VisualTheme);
            form.SetActivities(logbook, activities);
            if (form.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            foreach (IActivity activity in activities)
            {
                // Category, location and name are set to the same dialog value on every activity.
                if (form.UpdateCategory)
                    activity.Category = form.SelectedCategory;
                if (form.UpdateLocation)
                    activity.Location = form.SelectedLocation;
                if (form.UpdateName)
                    activity.Name = form.SelectedName;
                if (form.UpdateEquipment)
                {
                    // Replace empties the list first; otherwise the chosen items are added to what
                    // is there, and the Contains check keeps an item already in use from being
                    // listed twice.
                    if (form.EquipmentUpdateType == EditSummaryInformation.UpdateType.Replace)
                        activity.EquipmentUsed.Clear();
                    foreach (IEquipmentItem item in form.SelectedEquipment)
                        if (!activity.EquipmentUsed.Contains(item))
                            activity.EquipmentUsed.Add(item);
                }
                // Empty existing notes are set directly, so no leading newline appears; with Add
                // and empty dialog text the notes stay unchanged. Example: notes "A", adding "B"
                // gives "A", a newline, then "B"; Replace with empty text clears the notes.
                if (form.UpdateNotes)
                {
                    // Add appends the text on a new line after existing notes.
                    if (form.NotesUpdateType == EditSummaryInformation.UpdateType.Replace || activity.Notes.Length == 0)
                        activity.Notes = form.SelectedNotes;
                    else if (form.SelectedNotes.Length > 0)
                        activity.Notes += Environment.NewLine + form.SelectedNotes;
                }
            }
        }
        #endregion

        private IList<IActivity> Activities
        {
            get { return CollectionUtils.GetAllContainedItems<IActivity>(selectionProvider.SelectedItems); }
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
