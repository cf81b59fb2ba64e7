/*
 * Routes weather requests to one selected provider, chosen from those exposed by extension objects
 * in loaded plugin assemblies. A single lazily created instance builds its extension list once,
 * then picks the provider whose Id text equals the stored preference id. It reselects whenever a
 * preferences property whose name contains that id name changes. The request methods return a
 * neutral result (false, null, NaN or empty) when no provider is selected or the provider throws,
 * logging the exception.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.SportTracks.Data.Settings;

namespace DravoVanSoftware.SportTracks.Plugin
{
	internal class WeatherProviderManager
	{
		private static WeatherProviderManager instance;

		private IList<IExtendWeatherProviders> weatherProviderExtensions;
		private IWeatherProvider currentProvider;


		/// <summary>
		/// Selection runs here, which also loads the extensions, before subscribing, so the first
		/// choice reflects the current preference.
		/// </summary>
		private WeatherProviderManager()
		{
			SetCurrentWeatherProvider();

			Application.Instance.SystemPreferences.PropertyChanged += new PropertyChangedEventHandler(SystemPreferences_PropertyChanged);
		}

		public static WeatherProviderManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new WeatherProviderManager();
				}

				return instance;
			}
		}

		public IList<IWeatherProvider> AllWeatherProviders
		{
			get
			{
				// Extensions load only once, but each extension's provider list is re-read on
				// every access; a throwing extension is logged and skipped while the others still
				// contribute.
				LoadWeatherProviderExtensions();

				List<IWeatherProvider> result = new List<IWeatherProvider>();

				foreach (IExtendWeatherProviders extension in weatherProviderExtensions)
				{
					try
					{
						IList<IWeatherProvider> weatherProviders = extension.WeatherProviders;

						if (weatherProviders != null && weatherProviders.Count > 0)
						{
							result.AddRange(weatherProviders);
						}
					}
					catch (Exception e)
					{
						Logger.GetLogger(GetType()).Error("An exception occurred retrieving weather providers from plugin.", e);
					}
				}

				return result;
			}
		}

		public bool GetForecastInfo(string location, string configuration, DateTime day,
		                            out float highCelsius, out float lowCelsius,
		                            out WeatherConditions.Type conditions, out string conditionsText)
		{
			// Outputs are assigned before any return because C# requires out parameters set on
			// every path; NaN marks an unknown temperature.
			highCelsius = float.NaN;
			lowCelsius = float.NaN;
			conditions = WeatherConditions.Type.NotSet;
			conditionsText = "";

			if (currentProvider == null)
				return false;

			try
			{
				return currentProvider.GetForecastInfo(location, configuration, day, out highCelsius, out lowCelsius,
				                                       out conditions, out conditionsText);
			}
			catch (Exception e)
			{
				Logger.GetLogger(GetType()).Error("Could not get forecast info.", e);
			}

			return false;
		}

		public IWeatherInfo GetWeatherInfo(string location, string configuration, DateTime time, IGPSLocation gpsLocation)
		{
			if (currentProvider == null)
				return null;

			try
			{
				return currentProvider.GetWeatherInfo(location, configuration, time, gpsLocation);
			}
			catch (Exception e)
			{
				Logger.GetLogger(GetType()).Error("Could not get weather info.", e);
			}

			return null;
		}

		public bool ResolveLocation(ref string location)
		{
			if (currentProvider == null)
				return false;

			try
			{
				return currentProvider.ResolveLocation(ref location);
			}
			catch (Exception e)
			{
				Logger.GetLogger(GetType()).Error("Could not resolve weather location.", e);
			}

			return false;
		}

		public string WeatherProviderName
		{
			get
			{
				string name = null;

				try
				{
					if (currentProvider != null)
					{
						name = currentProvider.Name;
					}
				}
				catch
				{
				}

				// Name failures are swallowed and a null name becomes empty, so callers always get
				// a string.
				if (name == null)
					name = "";

				return name;
			}
		}

		public bool IsWeatherProviderSelected
		{
			get
			{
				return (currentProvider != null);
			}
		}

		private void LoadWeatherProviderExtensions()
		{
			if (weatherProviderExtensions != null)
				return;

			weatherProviderExtensions = new List<IExtendWeatherProviders>();

			IList<Assembly> assemblies = new List<Assembly>();

			ICollection<IPlugin> plugins = PluginManager.Instance.LoadedPlugins;
			foreach (IPlugin plugin in plugins)
			{
				Assembly assembly = plugin.GetType().Assembly;
				// Several plugins may live in one assembly; duplicates are dropped so its
				// extensions are not constructed twice.
				if (!assemblies.Contains(assembly))
				{
					assemblies.Add(assembly);
				}
			}

			weatherProviderExtensions =
				PluginManager.ConstructExtensionProviders<IExtendWeatherProviders>(assemblies, typeof (IExtendWeatherProviders));
		}

		private void SystemPreferences_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Matching uses Contains, so any property name that includes this text triggers
			// reselection.
			if (e.PropertyName.Contains("WeatherProviderId"))
			{
				SetCurrentWeatherProvider();
			}
		}

		private void SetCurrentWeatherProvider()
		{
			string weatherProviderId = ((SystemPreferences)Application.Instance.SystemPreferences).WeatherProviderId;
			// Cleared first so an id that matches no provider leaves none selected; for example, a
			// removed plugin's id makes IsWeatherProviderSelected false. The first matching
			// provider wins.
			currentProvider = null;

			foreach (IWeatherProvider provider in AllWeatherProviders)
			{
				if (provider.Id.ToString() == weatherProviderId)
				{
					currentProvider = provider;
					break;
				}
			}
		}
	}
}
