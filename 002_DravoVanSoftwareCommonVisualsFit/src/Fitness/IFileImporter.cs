using System.Drawing;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Imports files of one kind, told apart by their extension.
	/// </summary>
	public interface IFileImporter : IDataImporter
	{
		/// <summary>
		/// The extension handled, without the dot, e.g. "gpx".
		/// </summary>
		string FileExtension { get; }
		Image Image { get; }
		/// <summary>
		/// Imports the file whose path is configurationInfo, adding what it reads to importResults
		/// and reporting progress to monitor. Returns false when the import failed.
		/// </summary>
		bool Import(string configurationInfo, IJobMonitor monitor, IImportResults importResults);
	}
}
