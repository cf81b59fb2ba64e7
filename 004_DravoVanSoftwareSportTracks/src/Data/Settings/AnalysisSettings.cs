/*
 * Holds how activity data is analysed: whether stopped and paused time count, how heart-rate
 * percentages are taken, cadence and power cutoffs, and smoothing windows in seconds for five data
 * series. Every setter ignores a value equal to the current one. A real change goes through
 * Changed, which tells the owning SystemPreferences first and the object's own listeners second.
 */
using System.ComponentModel;

using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.SportTracks.Data.Settings
{
    /// <summary>
    /// How activity data is analysed. Each real change notifies the owning SystemPreferences with
    /// an "AnalysisSettings."-prefixed name, then its own listeners.
    /// </summary>
    class AnalysisSettings : DravoVanSoftware.Common.Data.Fitness.IAnalysisSettings, INotifyPropertyChanged
    {
        /// <summary>
        /// The owner is given at construction; when it is null, only this object's own listeners
        /// hear of changes.
        /// </summary>
        private SystemPreferences preferences;
        /// <summary>
        /// Defaults: stopped time included, paused time not, percentages of the maximum, both
        /// cutoffs 0, and each smoothing window 5 seconds.
        /// </summary>
        private bool includeStopped = true;
        private bool includePaused;
        private HeartRate.PercentTypes heartRatePercentType = HeartRate.PercentTypes.PercentOfMax;
        private int cadenceCutoff;
        private int powerCutoff;
        private int speedSmoothingSeconds = 5;
        private int elevationSmoothingSeconds = 5;
        private int heartRateSmoothingSeconds = 5;
        private int cadenceSmoothingSeconds = 5;
        private int powerSmoothingSeconds = 5;

        public AnalysisSettings(SystemPreferences preferences)
        {
            this.preferences = preferences;
        }

        public bool IncludeStopped
        {
            get { return includeStopped; }
            set { if (value != includeStopped) { includeStopped = value; Changed("IncludeStopped"); } }
        }

        public bool IncludePaused
        {
            get { return includePaused; }
            set { if (value != includePaused) { includePaused = value; Changed("IncludePaused"); } }
        }

        public HeartRate.PercentTypes HeartRatePercentType
        {
            get { return heartRatePercentType; }
            set { if (value != heartRatePercentType) { heartRatePercentType = value; Changed("HeartRatePercentType"); } }
        }

        public int CadenceCutoff
        {
            get { return cadenceCutoff; }
            set { if (value != cadenceCutoff) { cadenceCutoff = value; Changed("CadenceCutoff"); } }
        }

        public int PowerCutoff
        {
            get { return powerCutoff; }
            set { if (value != powerCutoff) { powerCutoff = value; Changed("PowerCutoff"); } }
        }

        public int SpeedSmoothingSeconds
        {
            get { return speedSmoothingSeconds; }
            set { if (value != speedSmoothingSeconds) { speedSmoothingSeconds = value; Changed("SpeedSmoothingSeconds"); } }
        }

        public int ElevationSmoothingSeconds
        {
            get { return elevationSmoothingSeconds; }
            set { if (value != elevationSmoothingSeconds) { elevationSmoothingSeconds = value; Changed("ElevationSmoothingSeconds"); } }
        }

        public int HeartRateSmoothingSeconds
        {
            get { return heartRateSmoothingSeconds; }
            set { if (value != heartRateSmoothingSeconds) { heartRateSmoothingSeconds = value; Changed("HeartRateSmoothingSeconds"); } }
        }

        public int CadenceSmoothingSeconds
        {
            get { return cadenceSmoothingSeconds; }
            set { if (value != cadenceSmoothingSeconds) { cadenceSmoothingSeconds = value; Changed("CadenceSmoothingSeconds"); } }
        }

        public int PowerSmoothingSeconds
        {
            get { return powerSmoothingSeconds; }
            set { if (value != powerSmoothingSeconds) { powerSmoothingSeconds = value; Changed("PowerSmoothingSeconds"); } }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The prefix keeps these names apart from other names the preferences report, while the
        /// object's own listeners get the bare name.
        /// </summary>
        private void Changed(string propertyName)
        {
            // Example: setting SpeedSmoothingSeconds from 5 to 10 sends
            // "AnalysisSettings.SpeedSmoothingSeconds" to the preferences and then raises
            // PropertyChanged with "SpeedSmoothingSeconds"; setting 5 while 5 is held sends
            // neither.
            if (preferences != null)
                preferences.NotifyPropertyChanged("AnalysisSettings." + propertyName);
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
