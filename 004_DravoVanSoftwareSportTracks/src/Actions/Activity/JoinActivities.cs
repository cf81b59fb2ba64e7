/*
 * Offers a Join action that merges the activities found in the current selection into one new
 * activity and then opens a view on it. Visible is true only when the selection holds more than
 * one activity. Each selection change raises PropertyChanged for Visible so the host can query it
 * again. Run passes the activity list and the application logbook to Data.Activity.AddJoined. If
 * an activity comes back, it shows the Reports or DailyActivity view with an argument string that
 * names the new activity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.Common.Data.Fitness;
using System.Drawing;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Actions.Activity
{
	/// <summary>
	/// Action for joining activities
	/// </summary>
	internal class JoinActivities : IAction, INotifyPropertyChanged
	{
		private ISelectionProvider selectionProvider;

		#region Initialization
		public JoinActivities(ISelectionProvider selectionProvider)
		{
			this.selectionProvider = selectionProvider;
			selectionProvider.SelectedItemsChanged += delegate(object sender, EventArgs e) { OnPropertyChanged("Visible"); };
		}
		#endregion

		#region IAction Members
		public IList<String> MenuPath
		{
			get { return new String[] { }; }
		}

		public bool Enabled
		{
			get { return true; }
		}

		public bool Visible
		{
			// Each read collects the activities from the current selection again. For example, two
			// activities give a count of 2 and show the action, while one gives 1 and hides it.
			get { return (Activities.Count > 1); }
		}

		public bool HasMenuArrow
		{
			get { return false; }
		}

		public String Title
		{
			get
			{
				return Properties.Resources.Common_Action_Join;
			}
		}

		public Image Image
		{
			get { return Properties.Resources.Image_16_Join; }
		}

		public void Refresh()
		{
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(String propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public void Run(Rectangle rectButton)
		{
			// The list is built once here, and that same list is both counted and passed to
			// AddJoined, so the check and the join see the same activities.
			List<IActivity> selectedActivities = new List<IActivity>(Activities);
			if (selectedActivities.Count <= 1) // This shouldn't happen since the command is hidden in this case
			{
				return;
			}
			IActivity activity = Data.Activity.AddJoined(Application.Instance.Logbook, selectedActivities);
			// A null result means no joined activity was added, and then no view is shown.
			if (activity != null)
			{
				// Reports has a different sequence rule to get a new activity - we want to use specific id rather
				// than rely on the folder 'live' selection there
				if (Application.Instance.ActiveView.Id == StandardViewIds.Reports)
				{
					// Both branches build the same string, for example "id=abc&mode=add" for
					// reference id abc. Only the target view differs.
					String args = "id=" + activity.ReferenceId + "&mode=add";
					Application.Instance.ShowView(StandardViewIds.Reports, args);
				}
				else
				{
					String args = "id=" + activity.ReferenceId + "&mode=add";
					Application.Instance.ShowView(StandardViewIds.DailyActivity, args);
				}
			}
		}
		#endregion

		#region Private methods
		private IList<IActivity> Activities
		{
			get
			{
				return CollectionUtils.GetAllContainedItems<IActivity>(selectionProvider.SelectedItems);
			}
		}
		#endregion
	}
}
