using System.Collections.Generic;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Supplies connectors to sharing services.
	/// </summary>
	public interface IExtendSharingServiceConnectors
	{
		IList<ISharingServiceConnector> SharingServiceConnectors { get; }
	}
}
