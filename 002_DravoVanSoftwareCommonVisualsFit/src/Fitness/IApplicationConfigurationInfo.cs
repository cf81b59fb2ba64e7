namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Folders the host uses for its data: common ones shared by all users and per-user ones.
	/// </summary>
	public interface IApplicationConfigurationInfo
	{
		string CommonDataFolder { get; }
		string CommonPluginsFolder { get; }
		string CommonPluginsDataFolder { get; }
		/// <summary>
		/// Where installed plug-in packages live; the host scans it for plug-in assemblies.
		/// </summary>
		string CommonPluginsInstalledFolder { get; }
		string CommonWebFilesFolder { get; }
		string UserDataFolder { get; }
		string UserPluginsFolder { get; }
		string UserPluginsDataFolder { get; }
	}
}
