using System;

using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// A connection to a service that activities are shared with, switched on or off per logbook.
	/// </summary>
	public interface ISharingServiceConnector
	{
		Guid Id { get; }
		string Name { get; }
		void SetEnabled(ILogbook logbook, bool enabled);
		/// <summary>
		/// Opens the service's own settings dialog for the logbook's account.
		/// </summary>
		void OpenSettingsDialog(ILogbook logbook);
		/// <summary>
		/// The account linked to the logbook: user name, profile address and picture address.
		/// </summary>
		void GetUserInfo(ILogbook logbook, out string username, out string url, out string imageUrl);
	}
}
