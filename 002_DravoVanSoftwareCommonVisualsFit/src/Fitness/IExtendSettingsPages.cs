using System.Collections.Generic;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Supplies pages for the settings view; the host orders all pages by name.
	/// </summary>
	public interface IExtendSettingsPages
	{
		IList<ISettingsPage> SettingsPages { get; }
	}
}
