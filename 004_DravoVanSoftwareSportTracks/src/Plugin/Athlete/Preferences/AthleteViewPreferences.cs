/*
 * Holds the athlete view's preferences as two objects: list settings for the athlete history list
 * and chart-page settings. The constructor creates both, and the getters return those same
 * instances, so callers change settings in place rather than replacing them. Change notification
 * goes through NotifyPropertyChanged, which raises PropertyChanged only when a handler is
 * attached.
 */
using System.Collections.Generic;
using System.ComponentModel;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.SportTracks.Plugin.Athlete.Views.AthleteView;

namespace DravoVanSoftware.SportTracks.Plugin.Athlete.Preferences
{
    class AthleteViewPreferences : INotifyPropertyChanged
    {
        public AthleteViewPreferences()
        {
            // The group-by default is passed as a string through ToString(), not as its own type.
            this.listPreferences = new ListPreferences(AthleteHistoryList.AllColumnPreferences, AthleteHistoryList.DefaultSortColumn, AthleteHistoryList.DefaultGroupBy.ToString());
            // Replaces the constructor's columns with the default set; all column preferences stay
            // available to choose from.
            this.listPreferences.Columns = AthleteHistoryList.DefaultColumnPreferences;

            this.chartPage = new ChartPagePreferences();
        }

        public ListPreferences List
        {
            get { return this.listPreferences; }
        }

        public ChartPagePreferences ChartPage
        {
            get { return this.chartPage; }
        }

        #region INotifyPropertyChanged Members
        internal void NotifyPropertyChanged(string propertyName)
        {
            // Without this check, raising the event with no subscribers would throw a
            // NullReferenceException.
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public class PropertyName
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        private ListPreferences listPreferences;
        private ChartPagePreferences chartPage;
    }
}
