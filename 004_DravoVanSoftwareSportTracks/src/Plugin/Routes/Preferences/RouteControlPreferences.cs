/*
 * Holds the route map display settings that can be changed at run time, namely the last used map
 * id and three on/off switches, and raises PropertyChanged with the matching PropertyName constant
 * whenever one of them really changes. The switches default to on, the map id starts as null, and
 * the route editing settings are kept in one RouteEditingPreferences object that belongs to this
 * class.
 */
using System.ComponentModel;
using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.Plugin.Routes.Preferences
{
    internal class RouteControlPreferences : INotifyPropertyChanged
	{
		public class PropertyName
		{
            /// <summary>
            /// These strings are the names passed in PropertyChanged, and each one matches the name
            /// of its property.
            /// </summary>
            public const string LastUsedMapId = "LastUsedMapId";
			public const string ShowMapTools = "ShowMapTools";
			public const string ShowLapMarkersOnRoute = "ShowLapMarkersOnRoute";
			public const string ShowElevationShadingOverlay = "ShowElevationShadingOverlay";
		}
		#region INotifyPropertyChanged implementation
		public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        private string lastUsedMapId;
        public string LastUsedMapId
        {
            get { return lastUsedMapId; }
            set
            {
                // Assigning the current value again raises no event, so listeners only run on real
                // changes.
                if (lastUsedMapId == value) return;
                lastUsedMapId = value;
                NotifyPropertyChanged(PropertyName.LastUsedMapId);   
            }
        }

		/// <summary>
		/// On by default, like the other two switches.
		/// </summary>
		private bool showMapTools = true;
		public bool ShowMapTools
		{
			get { return showMapTools; }
			set
			{
				if (showMapTools == value) return;
				showMapTools = value;
				NotifyPropertyChanged(PropertyName.ShowMapTools);
			}
		}

		private bool showLapMarkersOnRoute = true;
		public bool ShowLapMarkersOnRoute
		{
			get { return showLapMarkersOnRoute; }
			set
			{
				if (showLapMarkersOnRoute == value) return;
				showLapMarkersOnRoute = value;
				NotifyPropertyChanged(PropertyName.ShowLapMarkersOnRoute);
			}
		}

		/// <summary>
		/// The field name is shorter than the property, but the event still uses the property's
		/// name.
		/// </summary>
		private bool showElevationShading = true;
		public bool ShowElevationShadingOverlay
		{
			get { return showElevationShading; }
			set
			{
				if (showElevationShading == value) return;
				showElevationShading = value;
				NotifyPropertyChanged(PropertyName.ShowElevationShadingOverlay);
			}
		}

		RouteEditingPreferences editingPreferences = new RouteEditingPreferences();
		/// <summary>
		/// Get-only, so callers change the editing settings on this one object rather than replace
		/// it.
		/// </summary>
		public RouteEditingPreferences EditingPreferences
		{
			get { return editingPreferences; }
		}

		/// <summary>
		/// Internal so other code in the assembly can raise the event; the null check skips the
		/// call when there are no subscribers.
		/// </summary>
		internal void NotifyPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
