using System.Collections.Generic;
using System.ComponentModel;

using DravoVanSoftware.SportTracks.UI.Controls.Chart;

namespace DravoVanSoftware.SportTracks.Plugin.Athlete.Preferences
{
	/// <summary>
	/// Settings of the athlete history chart page: the main chart, the charts on the secondary
	/// axes, the date zoom and whether the chart tools show. Each setter raises PropertyChanged
	/// when the value changes.
	/// </summary>
	class ChartPagePreferences : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		private IAthleteHistoryChartDataProvider chartType = AthleteHistoryChart.DefaultChartType;
		private IList<IAthleteHistoryChartDataProvider> secondaryChartTypes = new List<IAthleteHistoryChartDataProvider>();
		private ChartDateZoom.ZoomTypes zoom = ChartDateZoom.ZoomTypes.LastThreeMonths;
		private bool showChartTools = false;

		public IAthleteHistoryChartDataProvider ChartType
		{
			get { return chartType; }
			set
			{
				if (chartType == value)
					return;
				chartType = value;
				NotifyPropertyChanged("ChartType");
			}
		}

		/// <summary>
		/// The list is kept as given; readers of the options add to it.
		/// </summary>
		public IList<IAthleteHistoryChartDataProvider> SecondaryChartTypes
		{
			get { return secondaryChartTypes; }
			set
			{
				if (secondaryChartTypes == value)
					return;
				secondaryChartTypes = value != null ? value : new List<IAthleteHistoryChartDataProvider>();
				NotifyPropertyChanged("SecondaryChartTypes");
			}
		}

		public ChartDateZoom.ZoomTypes Zoom
		{
			get { return zoom; }
			set
			{
				if (zoom == value)
					return;
				zoom = value;
				NotifyPropertyChanged("Zoom");
			}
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

		private void NotifyPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
