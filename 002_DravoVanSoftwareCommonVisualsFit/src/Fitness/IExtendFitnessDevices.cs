using System.Collections.Generic;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Supplies the kinds of device the import wizard can read from.
	/// </summary>
	public interface IExtendFitnessDevices
	{
		IList<IFitnessDevice> FitnessDevices { get; }
	}
}
