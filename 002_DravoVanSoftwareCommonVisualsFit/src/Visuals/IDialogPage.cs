using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace DravoVanSoftware.Common.Visuals
{
    /// <summary>
    /// A page a host shows in a panel: it makes its control and is told when it is shown, hidden,
    /// and when the theme or the UI culture change.
    /// </summary>
    public interface IDialogPage : INotifyPropertyChanged
    {
        string PageName { get; }
        string Title { get; }
        IPageStatus Status { get; }
        Control CreatePageControl();
        void ShowPage(string bookmark);
        /// <summary>Returns false to keep the page showing.</summary>
        bool HidePage();
        void ThemeChanged(ITheme visualTheme);
        void UICultureChanged(CultureInfo culture);
    }

    /// <summary>
    /// A page of a settings tree.
    /// </summary>
    public interface ISettingsPage : IDialogPage
    {
        Guid Id { get; }
        IList<ISettingsPage> SubPages { get; }
    }

    /// <summary>
    /// A page of a wizard.
    /// </summary>
    public interface IWizardPage : IDialogPage
    {
        bool CanPrev { get; }
        bool CanNext { get; }
        bool CanFinish { get; }
    }
}
