/*
 * Keeps a single, lazily created preferences object for the process; its athlete view preferences
 * are built once in the private constructor and the same object is returned on every access.
 */
namespace DravoVanSoftware.SportTracks.Plugin.Athlete.Preferences
{

	/// <summary>
	/// Athlete Preferences Singleton class that contains all user preferences.
	/// </summary>
	class AthletePreferences
	{
		private static AthletePreferences instance;
		AthleteViewPreferences athleteViewPreferences;

		private AthletePreferences()
		{
			athleteViewPreferences = new AthleteViewPreferences();
		}

		public static AthletePreferences Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new AthletePreferences();
				}
				return instance;
			}
		}

		public AthleteViewPreferences AthleteView
		{
			get
			{
				return athleteViewPreferences;
			}
		}
	}

}
