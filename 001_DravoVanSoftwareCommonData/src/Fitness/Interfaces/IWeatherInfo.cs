using System.ComponentModel;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// Weather during an activity. Unset numbers are NaN, unset texts empty.
	/// </summary>
	public interface IWeatherInfo : INotifyPropertyChanged
	{
		WeatherConditions.Type Conditions { get; set; }
		float TemperatureCelsius { get; set; }
		float HumidityPercent { get; set; }
		string ConditionsText { get; set; }
		string ConditionsNotes { get; set; }
		float WindSpeedKilometersPerHour { get; set; }
		float WindDirectionDegrees { get; set; }
		float CurentSpeedKilometersPerHour { get; set; }
		float CurentDirectionDegrees { get; set; }
	}
}
