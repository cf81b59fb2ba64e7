using System;
using System.ComponentModel;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Preferences of the whole program. PropertyChanged names a changed setting, with subsection
	/// settings prefixed by their section, e.g. "RouteSettings.MarkerColor".
	/// </summary>
	public interface ISystemPreferences : INotifyPropertyChanged
	{
		DayOfWeek StartOfWeek { get; }
		Length.Units DistanceUnits { get; }
		Length.Units ElevationUnits { get; }
		Weight.Units WeightUnits { get; }
		Energy.Units EnergyUnits { get; }
		Temperature.Units TemperatureUnits { get; }
		GPSLocation.Units GPSLocationUnits { get; }

		IRouteSettings RouteSettings { get; }
		IInternetSettings InternetSettings { get; }
		IImportSettings ImportSettings { get; }
		IAnalysisSettings AnalysisSettings { get; }
	}
}
