/*
 * Holds the daily activity view's display settings: the activity list layout, the detail panel
 * width and one preferences object per zone or splits page, and persists the width and list layout
 * to XML. The zone page fields are built by their initializers before the constructor body runs,
 * so the constructor can give their lists starting column sets. Only DetailWidth raises
 * PropertyChanged; the pages and list are reached through read-only properties and changed in
 * place. ReadXml and WriteXml handle only the detailPageWidth attribute and the ListOptions child
 * element.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Preferences
{
    /// <summary>
    /// Daily Activity View specific preferences
    /// </summary>
    internal class DailyActivityViewPreferences : INotifyPropertyChanged
    {
        private DravoVanSoftware.SportTracks.Data.Preferences.ListPreferences listPreferences;
        /// <summary>
        /// Starting width for the detail panel, kept when ReadXml finds no stored value.
        /// </summary>
        private int detailWidth = 300;

        public DailyActivityViewPreferences()
        {
            // The list preferences get every activity list column, the list's default sort column
            // and default grouping as a string; the lines below then make the sort descending and
            // show only the default columns.
            listPreferences = new DravoVanSoftware.SportTracks.Data.Preferences.ListPreferences(
                    Plugin.Activities.Controls.ActivityList.AllColumnPreferences,
                    Plugin.Activities.Controls.ActivityList.DefaultSortColumn,
                    Plugin.Activities.Views.DailyActivityView.DailyActivityList.DefaultGroupBy.ToString()
                );
            listPreferences.SortAscend = false;
            listPreferences.Columns = Plugin.Activities.Controls.ActivityList.DefaultColumnPreferences;

            // speedPage, elevationPage and workoutPage are already built here by their field
            // initializers. Each gets the same five-column layout, with the second column matching
            // its measure. cadencePage, powerPage and splitsPage keep the columns their own
            // constructors give.
            speedPage.List.Columns = DravoVanSoftware.SportTracks.Data.Preferences.ListColumnPreferences.PreferencesForIds(
                Views.DailyActivityView.ZoneInfoList.AllColumnPreferences,
                new string[] { "Name", "Speed", "Distance", "Time", "Percent" });
            elevationPage.List.Columns = DravoVanSoftware.SportTracks.Data.Preferences.ListColumnPreferences.PreferencesForIds(
                Views.DailyActivityView.ZoneInfoList.AllColumnPreferences,
                new string[] { "Name", "ElevationChange", "Distance", "Time", "Percent" });
            workoutPage.List.Columns = DravoVanSoftware.SportTracks.Data.Preferences.ListColumnPreferences.PreferencesForIds(
                Views.DailyActivityView.ZoneInfoList.AllColumnPreferences,
                new string[] { "Name", "AverageHeartRate", "Distance", "Time", "Percent" });
        }

        #region Properties
        public DravoVanSoftware.SportTracks.Data.Preferences.ListPreferences List { get { return listPreferences; } }

        private SplitsPagePreferences splitsPage = new SplitsPagePreferences();
        public SplitsPagePreferences SplitsPage { get { return splitsPage; } }

        /// <summary>
        /// Each zone page field reads its default chart provider from ActivitiesPlugin.Instance, so
        /// the plugin instance must exist before this object is created.
        /// </summary>
        private ZoneChartPagePreferences speedPage = new ZoneChartPagePreferences(Activities.ActivitiesPlugin.Instance.DefaultSpeedPageChartProvider);
        public ZoneChartPagePreferences SpeedPage { get { return speedPage; } }

        private ZoneChartPagePreferences elevationPage = new ZoneChartPagePreferences(Activities.ActivitiesPlugin.Instance.DefaultElevationPageChartProvider);
        public ZoneChartPagePreferences ElevationPage { get { return elevationPage; } }

        private ZoneChartPagePreferences workoutPage = new ZoneChartPagePreferences(Activities.ActivitiesPlugin.Instance.DefaultHeartRatePageChartProvider);
        public ZoneChartPagePreferences WorkoutPage { get { return workoutPage; } }

        private ZoneChartPagePreferences cadencePage = new ZoneChartPagePreferences(Activities.ActivitiesPlugin.Instance.DefaultCadencePageChartProvider);
        public ZoneChartPagePreferences CadencePage { get { return cadencePage; } }

        private ZoneChartPagePreferences powerPage = new ZoneChartPagePreferences(Activities.ActivitiesPlugin.Instance.DefaultPowerPageChartProvider);
        public ZoneChartPagePreferences PowerPage { get { return powerPage; } }

        public int DetailWidth
        {
            get { return detailWidth; }
            set
            {
                // Setting the width it already has, such as 300 when it is 300, raises no event.
                if (detailWidth != value)
                {
                    detailWidth = value;
                    NotifyPropertyChanged(PropertyName.DetailWidth);
                }
            }
        }
        #endregion

        /// <summary>
        /// Names passed as PropertyName in change events, so subscribers can compare against these
        /// constants instead of literal strings.
        /// </summary>
        public class PropertyName
        {
            public const string DetailWidth = "DetailWidth";
        }

        /// <summary>
        /// PropertyChanged event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #region Read and Write XML
        /// <summary>
        /// Attribute and element names in the stored XML; renaming them stops earlier saved
        /// settings from being read back.
        /// </summary>
        private class xmlTags
        {
            public const string detailPageWidth = "detailPageWidth";
            public const string ListOptions = "ListOptions";
        }

        /// <summary>
        /// The width is written to the field directly, so loading raises no PropertyChanged. The
        /// current width is passed as the fallback value. The "ns" prefix must be mapped in nsmgr
        /// for the ListOptions lookup to work. The list keeps its current settings when that
        /// element is missing. The method always returns true.
        /// </summary>
        public bool ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
        {
            detailWidth = Util.XmlUtils.ReadAttrib(node, xmlTags.detailPageWidth, detailWidth);
            XmlNode listOptionsNode = node.SelectSingleNode("ns:" + xmlTags.ListOptions, nsmgr);
            if (listOptionsNode != null)
            {
                listPreferences.ReadXml(xmlDoc, nsmgr, (XmlElement) listOptionsNode);
            }
            return true;
        }

        public void WriteXml(XmlDocument xmlDoc, XmlElement node)
        {
            node.SetAttribute(xmlTags.detailPageWidth, XmlConvert.ToString(detailWidth));
            XmlElement listOptionsNode = xmlDoc.CreateElement(xmlTags.ListOptions);
            listPreferences.WriteXml(xmlDoc, listOptionsNode);
            node.AppendChild(listOptionsNode);
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Raises the event only when it has at least one subscriber.
        /// </summary>
        internal void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
