using System.Windows.Forms;

namespace DravoVanSoftware.Common.Visuals.Mapping
{
	/// <summary>
	/// What mouse actions do on one route control.
	/// </summary>
	public interface IRouteControlPointerMode
	{
		IRouteControlPointerModeProvider Provider { get; }
		/// <summary>
		/// The mode's own toolbar, or null when it has none.
		/// </summary>
		Control CreateToolbarControl();
	}
}
