using System.Collections.Generic;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// What the host has loaded from plug-ins, for plug-ins that work with each other.
	/// </summary>
	public interface IPluginExtensions
	{
		ICollection<IPlugin> LoadedPlugins { get; }
		IList<IExtendFitnessDevices> FitnessDeviceExtensions { get; }
	}
}
