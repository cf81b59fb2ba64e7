namespace DravoVanSoftware.SportTracks.Plugin.Routes.Preferences
{
	/// <summary>
	/// Routes plug-in preferences singleton: the routes view and the route map control settings.
	/// </summary>
	class RoutesPreferences
	{
		private static RoutesPreferences instance;
		private RoutesViewPreferences routesView = new RoutesViewPreferences();
		private RouteControlPreferences routeControl = new RouteControlPreferences();

		private RoutesPreferences()
		{
		}

		public static RoutesPreferences Instance
		{
			get
			{
				if (instance == null)
					instance = new RoutesPreferences();
				return instance;
			}
		}

		public RoutesViewPreferences RoutesView
		{
			get { return routesView; }
		}

		public RouteControlPreferences RouteControl
		{
			get { return routeControl; }
		}
	}
}
