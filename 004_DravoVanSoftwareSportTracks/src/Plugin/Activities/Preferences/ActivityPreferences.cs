/*
 * Provides one shared ActivityPreferences object that owns the preference objects for the daily
 * activity view and the reports view. The instance is created on first access to Instance. The two
 * sub-objects are built once in the private constructor and are readonly, so every caller reads
 * and changes the same preference objects.
 */
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Pages;
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Preferences
{
    /// <summary>
    /// A container for all public preference properties and methods. Clients
    /// may access preferences through ActivityPreferences.Instance.
    /// </summary>
    internal class ActivityPreferences
    {
        #region Public members
        public static ActivityPreferences Instance
        {
            get { 
                // The first access builds the instance, and every later access returns that same
                // object.
                if (instance == null) {
                    instance = new ActivityPreferences ();
                }
                return instance; }
        }

        public DailyActivityViewPreferences DailyActivityView
        {
            get { return dailyActivityViewPreferences; }
        }
        public ReportsViewPreferences ReportsView
        {
            get { return reportsViewPreferences; }
        }
        #endregion

        #region Private fields
        private static         ActivityPreferences instance                    = null;

        private readonly       DailyActivityViewPreferences                    dailyActivityViewPreferences;
        private readonly       ReportsViewPreferences                          reportsViewPreferences;
        #endregion

        #region Constructor
        /// <summary>
        /// Private, so Instance is the only way to obtain an object.
        /// </summary>
        private ActivityPreferences() {
            this.dailyActivityViewPreferences        = new DailyActivityViewPreferences ();
            this.reportsViewPreferences              = new ReportsViewPreferences ();
        }
        #endregion
    }
}
