using System.Collections.Generic;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Supplies weather providers; the one chosen in the preferences fills in activity weather.
	/// </summary>
	public interface IExtendWeatherProviders
	{
		IList<IWeatherProvider> WeatherProviders { get; }
	}
}
