using System.Globalization;

namespace DravoVanSoftware.Common.Visuals
{
	/// <summary>
	/// The control a view shows; the view passes its page, theme and culture calls on to it.
	/// </summary>
	public interface IViewMainWindow
	{
		void ShowPage(string bookmark);
		bool HidePage();
		void ThemeChanged(ITheme visualTheme);
		void UICultureChanged(CultureInfo culture);
	}
}
