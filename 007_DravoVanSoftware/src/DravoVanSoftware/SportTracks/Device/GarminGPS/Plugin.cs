using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.Device.GarminGPS
{
	/// <summary>
	/// Holds the host application for the device code; the plug-in's entry point sets it.
	/// </summary>
	public class Plugin
	{
		private static Plugin instance;
		private IApplication application;

		private Plugin() { }

		public static Plugin Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new Plugin();
				}
				return instance;
			}
		}

		/// <summary>
		/// Null until the host assigns it, and again after the host shuts the plug-in down.
		/// </summary>
		public IApplication Application
		{
			get { return application; }
			set { application = value; }
		}
	}
}
