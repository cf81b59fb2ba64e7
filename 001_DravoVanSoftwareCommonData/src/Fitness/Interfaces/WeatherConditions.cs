namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// Kinds of weather an activity took place in.
	/// </summary>
	public class WeatherConditions
	{
		/// <summary>
		/// Names are stored in logbook files and pick the weather icons, so each value keeps its own
		/// name; only the "not set" names share the value of Unknown.
		/// </summary>
		public enum Type
		{
			Unknown,
			Clear,
			ScatterClouds,
			PartClouds,
			MostClouds,
			Clouds,
			Overcast,
			Haze,
			Fog,
			ChanceRain,
			LightRain,
			Rain,
			HeavyRain,
			ChanceThunder,
			Thunder,
			Snow,

			// Names used by older file formats and screens.
			ClearDay,
			ClearNight,
			LightClouds,
			ScatteredClouds,
			PartlyCloudy,
			MostlyCloudy,
			Cloudy,
			Hazy,
			ChanceOfRain,
			ModerateRain,
			ChanceOfThunder,
			Thunderstorm,
			Lightning,
			Sleet,
			Hail,
			Windy,
			Other,

			// Other names for "not set".
			None = Unknown,
			NotSet = Unknown,
			NotAvailable = Unknown,
			Unspecified = Unknown,
			Unspec = Unknown
		}
	}
}
