/*
 * Offers a menu action that opens the data track editor dialog for the activity in the current
 * selection. The constructor subscribes to the selection provider, so each selection change raises
 * PropertyChanged for Visible and the host can read Visible again. Visible is true only when the
 * selection yields a single activity. Run repeats that lookup and returns early when there is no
 * logbook or no single activity. Otherwise it builds the form, gives it the activity and the
 * current visual theme, and shows it modally.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI.Forms.Edit.DataTracks;
using System.Drawing;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using System.ComponentModel;

namespace DravoVanSoftware.SportTracks.Actions.Activity
{
	/// <summary>
	/// Action to edit all data tracks in an activity
	/// </summary>
	internal class EditDataTracks : IAction, INotifyPropertyChanged
	{
		private ISelectionProvider selectionProvider;

		#region Initialization
		public EditDataTracks(ISelectionProvider selectionProvider)
		{
			this.selectionProvider = selectionProvider;
			// Only Visible is announced here, because Enabled always returns true and never
			// changes.
			selectionProvider.SelectedItemsChanged += delegate(object sender, EventArgs e) { OnPropertyChanged("Visible"); };
		}
		#endregion

		#region IAction Members
		public virtual IList<String> MenuPath
		{
			get { return null; }
		}

		public virtual bool Enabled
		{
			get { return true; }
		}

		public virtual bool Visible
		{
			get { return (CollectionUtils.GetSingleItemOfType<IActivity>(selectionProvider.SelectedItems) != null); }
		}

		public bool HasMenuArrow
		{
			get { return false; }
		}

		public Image Image
		{
			get { return Properties.Resources.Image_16_EditLine; }
		}

		public void Refresh()
		{
		}

		public void Run(Rectangle rectButton)
		{
			IActivity activity = CollectionUtils.GetSingleItemOfType<IActivity>(selectionProvider.SelectedItems);
			// The selection is looked up again instead of relying on Visible, since Run can be
			// called after the selection has changed.
			if (Application.Instance.Logbook == null || activity == null)
			{
				return;
			}

			// Create the form
			UI.Forms.Edit.DataTracks.EditDataTracks form = new UI.Forms.Edit.DataTracks.EditDataTracks();
			form.Activity = activity;
			// The theme is applied before ShowDialog so the form is already styled when it first
			// appears.
			form.ThemeChanged(ActivitiesPlugin.Instance.Application.VisualTheme);

			// Show the form
			form.ShowDialog();
		}

		public String Title
		{
			get
			{
				return Properties.Resources.Actions_Activity_EditDataTracks_Title;
			}
		}
		#endregion

		#region INotifyPropertyChanged Members
		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(String propertyName)
		{
			// The event is null when nothing has subscribed, and invoking it without this check
			// would throw.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion
	}
}
