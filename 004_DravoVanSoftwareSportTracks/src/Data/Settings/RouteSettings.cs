using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.Data.Settings
{
    /// <summary>
    /// Route drawing settings. Each real change notifies the owning SystemPreferences (when there
    /// is one) with a "RouteSettings."-prefixed name, then its own listeners.
    /// </summary>
    class RouteSettings : IRouteSettings, INotifyPropertyChanged
    {
        private SystemPreferences preferences;
        /// <summary>
        /// Defaults are a blue route, an orange selection and red markers.
        /// </summary>
        private Color routeColor = Color.FromArgb(0, 0, 255);
        private Color routeSelectedColor = Color.FromArgb(255, 128, 0);
        private int routeWidth = 3;
        private bool showRouteArrows = true;
        /// <summary>
        /// No initialiser is given, so this starts at the enum's zero member.
        /// </summary>
        private Marker.Type markerShape;
        private int markerSize = 7;
        private Color markerColor = Color.FromArgb(255, 0, 0);
        private bool showGPSPoints;
        private bool showStoppedMarkers;
        /// <summary>
        /// The getter hands out this same array. Editing its elements in place changes the setting
        /// without any notification; assign a new array to notify.
        /// </summary>
        private string[] markerDetails = new string[] { "Distance", "TimeElapsed", "Elevation" };
        private string[] lapMarkerDetails = new string[] { "LapNumber", "TimeElapsed", "TotalDistance" };
        private bool showLatLonLines;
        private Color latLonLineColor = Color.FromArgb(128, 128, 128);
        private int latLonLineWidth = 1;

        /// <summary>
        /// Preferences may be null for settings that belong to no preferences.
        /// </summary>
        public RouteSettings(SystemPreferences preferences)
        {
            this.preferences = preferences;
        }

        public Color RouteColor
        {
            get { return routeColor; }
            // Color equality also compares the known-colour name. Replacing FromArgb(255,0,0) with
            // Color.Red therefore counts as a change even though the ARGB is the same.
            set { if (value != routeColor) { routeColor = value; Changed("RouteColor"); } }
        }

        public Color RouteSelectedColor
        {
            get { return routeSelectedColor; }
            set { if (value != routeSelectedColor) { routeSelectedColor = value; Changed("RouteSelectedColor"); } }
        }

        public int RouteWidth
        {
            get { return routeWidth; }
            set { if (value != routeWidth) { routeWidth = value; Changed("RouteWidth"); } }
        }

        public bool ShowRouteArrows
        {
            get { return showRouteArrows; }
            set { if (value != showRouteArrows) { showRouteArrows = value; Changed("ShowRouteArrows"); } }
        }

        public Marker.Type MarkerShape
        {
            get { return markerShape; }
            set { if (value != markerShape) { markerShape = value; Changed("MarkerShape"); } }
        }

        public int MarkerSize
        {
            get { return markerSize; }
            set { if (value != markerSize) { markerSize = value; Changed("MarkerSize"); } }
        }

        public Color MarkerColor
        {
            get { return markerColor; }
            set { if (value != markerColor) { markerColor = value; Changed("MarkerColor"); } }
        }

        public bool ShowGPSPoints
        {
            get { return showGPSPoints; }
            set { if (value != showGPSPoints) { showGPSPoints = value; Changed("ShowGPSPoints"); } }
        }

        public bool ShowStoppedMarkers
        {
            get { return showStoppedMarkers; }
            set { if (value != showStoppedMarkers) { showStoppedMarkers = value; Changed("ShowStoppedMarkers"); } }
        }

        /// <summary>
        /// Ids of the details shown in a route point's info box.
        /// </summary>
        public string[] MarkerDetails
        {
            get { return markerDetails; }
            // A null becomes an empty array, so the getter never returns null. There is no
            // equality check here, so every assignment notifies, including the same array.
            set { markerDetails = value ?? new string[0]; Changed("MarkerDetails"); }
        }

        /// <summary>
        /// Ids of the details shown in a lap marker's info box.
        /// </summary>
        public string[] LapMarkerDetails
        {
            get { return lapMarkerDetails; }
            // Same null and notification rules as MarkerDetails.
            set { lapMarkerDetails = value ?? new string[0]; Changed("LapMarkerDetails"); }
        }

        public bool ShowLatLonLines
        {
            get { return showLatLonLines; }
            set { if (value != showLatLonLines) { showLatLonLines = value; Changed("ShowLatLonLines"); } }
        }

        public Color LatLonLineColor
        {
            get { return latLonLineColor; }
            set { if (value != latLonLineColor) { latLonLineColor = value; Changed("LatLonLineColor"); } }
        }

        public int LatLonLineWidth
        {
            get { return latLonLineWidth; }
            set { if (value != latLonLineWidth) { latLonLineWidth = value; Changed("LatLonLineWidth"); } }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The owning preferences hear first, as "RouteSettings." plus the name (for example
        /// "RouteSettings.RouteWidth"). This object's listeners then get the bare name.
        /// </summary>
        private void Changed(string propertyName)
        {
            if (preferences != null)
                preferences.NotifyPropertyChanged("RouteSettings." + propertyName);
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
