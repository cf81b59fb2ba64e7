using System.Drawing;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// A kind of device that activities can be imported from. A configured device is this kind
	/// plus a configuration string that the device itself makes and reads.
	/// </summary>
	public interface IFitnessDevice : IDataImporter
	{
		Image Image { get; }
		/// <summary>
		/// Lets the user configure the device, starting from configurationInfo (null for a new
		/// one); returns the new configuration.
		/// </summary>
		string Configure(string configurationInfo);
		/// <summary>
		/// A short text telling configured devices of this kind apart.
		/// </summary>
		string ConfiguredDescription(string configurationInfo);
		/// <summary>
		/// Imports from the device so configured, adding what it reads to importResults and
		/// reporting progress to monitor. Returns false when the import failed.
		/// </summary>
		bool Import(string configurationInfo, IJobMonitor monitor, IImportResults importResults);
	}
}
