/*
 * Holds the import options: prefilling location and category, and splitting an activity at long
 * stops after a set number of hours. It reports each change through INotifyPropertyChanged. Every
 * setter compares the new value with the stored one and raises PropertyChanged only when they
 * differ, naming the property by a PropertyName constant. As a result, listeners get one event for
 * each real change.
 */
using System.ComponentModel;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.Data.Settings
{
    class ImportSettings: IImportSettings, INotifyPropertyChanged
    {
        #region Private fields
        private SystemPreferences preferences;
        /// <summary>
        /// Defaults until a setter changes them: both prefills and splitting are on, with a 4 hour
        /// split threshold.
        /// </summary>
        private bool bPrefillLocation = true;
        private bool bPrefillCategory = true;
        private bool bSplitActivity = true;
        private float splitActivityHours = 4f;
        #endregion

        #region Public properties
        /// <summary>
        /// Whether to use prefill based on location.
        /// </summary>
        public bool PrefillLocation
        {
            get { return this.bPrefillLocation; }
            set
            {
                if (value != this.bPrefillLocation)
                {
                    this.bPrefillLocation = value;
                    this.OnPropertyChanged(PropertyName.PrefillLocation);
                }
            }
        }

        /// <summary>
        /// Whether to use prefill based on the most recent activity category.
        /// </summary>
        public bool PrefillCategory
        {
            get { return this.bPrefillCategory; }
            set
            {
                if (value != this.bPrefillCategory)
                {
                    this.bPrefillCategory = value;
                    this.OnPropertyChanged(PropertyName.PrefillCategory);
                }
            }
        }

        /// <summary>
        /// Whether to split activies on stops with elapsed time longer than the specified duration.
        /// </summary>
        public bool SplitActivity
        {
            get { return this.bSplitActivity; }
            set
            {
                if (value != this.bSplitActivity)
                {
                    this.bSplitActivity = value;
                    this.OnPropertyChanged(PropertyName.SplitActivity);
                }
            }
        }

        /// <summary>
        /// Duration used for SplitActivity.
        /// </summary>
        public float SplitActivityHours
        {
            get { return this.splitActivityHours; }
            set
            {
                // This is a plain float comparison. Setting 4f when 4f is already stored raises
                // nothing, but NaN never equals itself, so assigning NaN raises PropertyChanged on
                // every set.
                if (value != this.splitActivityHours)
                {
                    this.splitActivityHours = value;
                    this.OnPropertyChanged(PropertyName.SplitActivityHours);
                }
            }
        }
        #endregion

        #region Constructors
        public ImportSettings(SystemPreferences preferences)
        {
            this.preferences = preferences;
        }
        #endregion

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Skips raising when there are no subscribers, because invoking a null event delegate
        /// throws NullReferenceException.
        /// </summary>
        internal void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Each string equals its property's name, and PropertyChanged listeners match on that
        /// name. Renaming a property without updating its constant stops those listeners from
        /// recognising the change.
        /// </summary>
        public class PropertyName
        {
            public const string PrefillLocation = "PrefillLocation";
            public const string PrefillCategory = "PrefillCategory";
            public const string SplitActivity = "SplitActivity";
            public const string SplitActivityHours = "SplitActivityHours";
        } 
        #endregion
    }
}
