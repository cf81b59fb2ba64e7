/*
 * Keeps the category filter, the zone category chosen for each of five measures (heart rate,
 * speed, power, cadence, climb) and the laps type in one object that views listen to. Each setter
 * stores the value and calls Changed, which raises PropertyChanged only when a listener is
 * attached.
 */
using System.ComponentModel;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.Data.Options
{
    /// <summary>
    /// The display choices shared by all views for the running program. A change raises
    /// PropertyChanged with the property's name (see PropertyName); setting the value already
    /// held raises nothing. Laps start as the recorded laps; no category or zone is chosen.
    /// </summary>
    internal class DisplayOptions : IDisplayOptions
    {
        /// <summary>
        /// Listeners can compare the event's property name against these constants instead of
        /// typing the strings; each constant equals the name of its property.
        /// </summary>
        public class PropertyName
        {
            public const string SelectedCategoryFilter = "SelectedCategoryFilter";
            public const string SelectedHeartRateZone = "SelectedHeartRateZone";
            public const string SelectedSpeedZone = "SelectedSpeedZone";
            public const string SelectedPowerZone = "SelectedPowerZone";
            public const string SelectedCadenceZone = "SelectedCadenceZone";
            public const string SelectedClimbZone = "SelectedClimbZone";
            public const string SelectedLapsType = "SelectedLapsType";
        }

        /// <summary>
        /// A null category or zone means none is chosen; setting null over a choice counts as a
        /// change and raises the event.
        /// </summary>
        private IActivityCategory selectedCategoryFilter;
        private IZoneCategory selectedHeartRateZone;
        private IZoneCategory selectedSpeedZone;
        private IZoneCategory selectedPowerZone;
        private IZoneCategory selectedCadenceZone;
        private IZoneCategory selectedClimbZone;
        private ActivityLapsType selectedLapsType = ActivityLapsType.RecordedLapsType;

        public event PropertyChangedEventHandler PropertyChanged;

        public IActivityCategory SelectedCategoryFilter
        {
            get { return selectedCategoryFilter; }
            // The category and zone setters use the reference != on interface types, so assigning
            // a different object that holds the same data still raises the event.
            set { if (value != selectedCategoryFilter) { selectedCategoryFilter = value; Changed(PropertyName.SelectedCategoryFilter); } }
        }

        public IZoneCategory SelectedHeartRateZone
        {
            get { return selectedHeartRateZone; }
            set { if (value != selectedHeartRateZone) { selectedHeartRateZone = value; Changed(PropertyName.SelectedHeartRateZone); } }
        }

        public IZoneCategory SelectedSpeedZone
        {
            get { return selectedSpeedZone; }
            set { if (value != selectedSpeedZone) { selectedSpeedZone = value; Changed(PropertyName.SelectedSpeedZone); } }
        }

        public IZoneCategory SelectedPowerZone
        {
            get { return selectedPowerZone; }
            set { if (value != selectedPowerZone) { selectedPowerZone = value; Changed(PropertyName.SelectedPowerZone); } }
        }

        public IZoneCategory SelectedCadenceZone
        {
            get { return selectedCadenceZone; }
            set { if (value != selectedCadenceZone) { selectedCadenceZone = value; Changed(PropertyName.SelectedCadenceZone); } }
        }

        public IZoneCategory SelectedClimbZone
        {
            get { return selectedClimbZone; }
            set { if (value != selectedClimbZone) { selectedClimbZone = value; Changed(PropertyName.SelectedClimbZone); } }
        }

        public ActivityLapsType SelectedLapsType
        {
            get { return selectedLapsType; }
            // Laps types are compared with Equals instead, so a laps type equal to the current one
            // raises nothing even when it is another object.
            set { if (!value.Equals(selectedLapsType)) { selectedLapsType = value; Changed(PropertyName.SelectedLapsType); } }
        }

        private void Changed(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
