/*
 * Keeps the routes view layout settings: the routes list preferences, built from the RoutesList
 * defaults, and a detail panel width that defaults to 300 and raises PropertyChanged only when it
 * changes.
 */
using System.ComponentModel;
using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView;

namespace DravoVanSoftware.SportTracks.Plugin.Routes.Preferences
{
	class RoutesViewPreferences : INotifyPropertyChanged
	{
		public class PropertyName
		{
			public const string DetailWidth = "DetailWidth";
		}
		#region INotifyPropertyChanged implementation
		public event PropertyChangedEventHandler PropertyChanged;
		internal void NotifyPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		ListPreferences listPreferences;
		public RoutesViewPreferences()
		{
			// The default group-by value is stored in its string form.
			listPreferences = new ListPreferences(
				RoutesList.AllColumnPreferences,
				RoutesList.DefaultSortColumn,
				RoutesList.DefaultGroupBy.ToString());
			// The default column set is applied after construction, on top of the full column list
			// passed in above.
			listPreferences.Columns = RoutesList.DefaultColumnPreferences;
		}

		public ListPreferences List
		{
			get { return listPreferences; }
		}

		/// <summary>
		/// Starts at 300; setting the same width again raises no event.
		/// </summary>
		int detailWidth = 300;
		public int DetailWidth
		{
			get { return detailWidth; }
			set
			{
				if (detailWidth == value) return;
				detailWidth = value;
				NotifyPropertyChanged(PropertyName.DetailWidth);
			}
		}
	}
}
