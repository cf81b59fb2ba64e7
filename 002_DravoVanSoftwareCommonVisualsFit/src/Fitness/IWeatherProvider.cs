using System;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Looks up weather for a location. The configuration is a provider-defined string stored in
	/// the preferences beside the location.
	/// </summary>
	public interface IWeatherProvider
	{
		Guid Id { get; }
		string Name { get; }
		/// <summary>
		/// The forecast for a day; returns false when there is none.
		/// </summary>
		bool GetForecastInfo(string location, string configuration, DateTime day,
			out float highCelsius, out float lowCelsius,
			out WeatherConditions.Type conditions, out string conditionsText);
		/// <summary>
		/// The weather at a time, at gpsLocation when given, else at location; null when unknown.
		/// </summary>
		IWeatherInfo GetWeatherInfo(string location, string configuration, DateTime time, IGPSLocation gpsLocation);
		/// <summary>
		/// Replaces location with the form the provider knows it by; returns false when the
		/// location is not found.
		/// </summary>
		bool ResolveLocation(ref string location);
	}
}
