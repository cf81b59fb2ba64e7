/*
 * Keeps the equipment plug-in's settings in one object that EquipmentPreferences.Instance creates
 * on first access, and EquipmentView gives access to the view settings. The view settings hold the
 * equipment list's columns, sort, grouping and thumbnail size, the width of the detail pane, and
 * the history page's activity list, chart type and chart-tools flag. Each setter shown here stores
 * the new value and raises PropertyChanged only when the value differs from the current one, so
 * assigning the same value again notifies no listener.
 */
using System.ComponentModel;

using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.SportTracks.Plugin.Activities.Controls;
using DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;

namespace DravoVanSoftware.SportTracks.Plugin.Equipment.Preferences
{
    /// <summary>
    /// Equipment plug-in preferences singleton: holds the equipment view preferences.
    /// </summary>
    class EquipmentPreferences
    {
        /// <summary>
        /// Assigned by the Instance getter on its first call and not replaced anywhere in this
        /// code.
        /// </summary>
        private static EquipmentPreferences instance;
        private EquipmentViewPreferences equipmentView = new EquipmentViewPreferences();

        /// <summary>
        /// Private, so the only way to reach the preferences is through Instance.
        /// </summary>
        private EquipmentPreferences()
        {
        }

        public static EquipmentPreferences Instance
        {
            get
            {
                // Lazy creation: the first read builds the object, and later reads return that
                // same object.
                if (instance == null)
                    instance = new EquipmentPreferences();
                return instance;
            }
        }

        public EquipmentViewPreferences EquipmentView
        {
            get { return equipmentView; }
        }
    }

    /// <summary>
    /// Equipment list, detail pane width and history page settings; a change raises PropertyChanged.
    /// </summary>
    class EquipmentViewPreferences : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private EquipmentListPreferences list = new EquipmentListPreferences();
        private HistoryPagePreferences historyPage = new HistoryPagePreferences();
        /// <summary>
        /// Starting width of the detail pane, used until DetailWidth is assigned a different value.
        /// </summary>
        private int detailWidth = 300;

        public EquipmentListPreferences List
        {
            get { return list; }
        }

        public HistoryPagePreferences HistoryPage
        {
            get { return historyPage; }
        }

        public int DetailWidth
        {
            get { return detailWidth; }
            set
            {
                // An unchanged value returns early with no event; for example, assigning 300 to a
                // fresh object raises nothing.
                if (detailWidth == value)
                    return;
                detailWidth = value;
                // The event field is null while nothing is subscribed, so it is checked before the
                // call.
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("DetailWidth"));
            }
        }
    }

    /// <summary>
    /// Equipment list settings: the list's columns, sort and grouping plus the photo thumbnail size.
    /// </summary>
    class EquipmentListPreferences : ListPreferences
    {
        private ImageThumbnailSize imageSize = ImageThumbnailSize.Small;

        public EquipmentListPreferences()
            : base(EquipmentList.AllColumnPreferences, EquipmentList.DefaultSortColumn, EquipmentList.DefaultGroupBy.ToString())
        {
            // The base constructor receives every column preference, the default sort column and
            // the default grouping. The visible columns are then replaced with the default
            // selection.
            Columns = EquipmentList.DefaultColumnPreferences;
        }

        public ImageThumbnailSize ImageSize
        {
            get { return imageSize; }
            set
            {
                if (imageSize == value)
                    return;
                imageSize = value;
                // Uses the change notification that ListPreferences provides.
                NotifyPropertyChanged("ImageSize");
            }
        }
    }

    /// <summary>
    /// History page settings: the activity list, the chart type and whether the chart tools show.
    /// </summary>
    class HistoryPagePreferences : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private ListPreferences list;
        private bool showChartTools = false;
        /// <summary>
        /// Starts on the first chart provider. AllChartProviders must hold at least one entry, or
        /// indexing it throws during construction.
        /// </summary>
        private EquipmentUseChart.IEquipmentUseChartDataProvider chartType = EquipmentUseChart.AllChartProviders[0];

        public HistoryPagePreferences()
        {
            // Passes an empty group-by value, while the equipment list passes its default
            // grouping.
            list = new ListPreferences(ActivityList.AllColumnPreferences, ActivityList.DefaultSortColumn, "");
            // Sorts descending by the activity list's default sort column.
            list.SortAscend = false;
            list.Columns = ActivityList.DefaultColumnPreferences;
        }

        public ListPreferences List
        {
            get { return list; }
        }

        public bool ShowChartTools
        {
            get { return showChartTools; }
            set
            {
                if (showChartTools == value)
                    return;
                showChartTools = value;
                NotifyPropertyChanged("ShowChartTools");
            }
        }

        public EquipmentUseChart.IEquipmentUseChartDataProvider ChartType
        {
            get { return chartType; }
            set
            {
                // Compares the provider references, so only a different provider object raises
                // ChartType.
                if (chartType == value)
                    return;
                chartType = value;
                NotifyPropertyChanged("ChartType");
            }
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
