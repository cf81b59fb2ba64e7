using System;
using System.ComponentModel;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// The running host as plug-ins and pages see it: its window, views, logbook, preferences and
	/// licence state. PropertyChanged reports "Logbook", "ActiveView", "VisualTheme" and "IsLicensed".
	/// </summary>
	public interface IApplication : INotifyPropertyChanged
	{
		Form MainWindow { get; }
		/// <summary>
		/// Shows the view with the given id, opened at the bookmark (a view-defined string).
		/// </summary>
		void ShowView(Guid viewId, string bookmark);
		IView ActiveView { get; }
		ICalendar Calendar { get; }
		/// <summary>
		/// The open logbook, or null while none is open.
		/// </summary>
		ILogbook Logbook { get; }
		IApplicationConfigurationInfo Configuration { get; }
		ISystemPreferences SystemPreferences { get; }
		IDisplayOptions DisplayOptions { get; }
		ITheme VisualTheme { get; }
		IPluginExtensions PluginExtensions { get; }
		bool IsLicensed { get; }
		/// <summary>
		/// The licence id, or null while the product is not activated.
		/// </summary>
		string LicenseId { get; }

		event EventHandler MainWindowShown;
	}
}
