namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// The proxy to use for web requests; with UseProxy false the system default applies.
	/// </summary>
	public interface IInternetSettings
	{
		bool UseProxy { get; }
		string ProxyHost { get; }
		int ProxyPort { get; }
		string ProxyUsername { get; }
		string ProxyPassword { get; }
	}
}
