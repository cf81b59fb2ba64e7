/*
 * Shows the custom fields of athlete info entries as an athlete history detail page by hosting one
 * custom-field panel. Culture, theme, application and selection changes reaching the page are
 * passed on to the panel after the base class has handled them. The page takes its name from the
 * panel, and copies the panel's MenuGreyed value at construction and again each time the panel
 * reports a MenuEnabled change.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Plugin.Activities.Preferences;
using DravoVanSoftware.SportTracks.Plugin.Athlete.Preferences;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.UI.Controls;

namespace DravoVanSoftware.SportTracks.Plugin.Athlete.Views.AthleteView.Pages
{
  internal partial class AthleteHistoryEntryCustomFieldsPage : AthleteHistoryDetailPage
  {
    public AthleteHistoryEntryCustomFieldsPage() : base(new Guid("c990a9de-06bc-4a28-afc5-a71ec691c258"))
    {
      InitializeComponent();
      // The panel shows the custom fields of this data type; it is set right after
      // InitializeComponent has created the panel.
      customFieldsPage.DataObjectType = typeof(IAthleteInfoEntry);
      customFieldsPage.LabelColumnWidth = 124;
      // This sets the starting value; the handler below refreshes it later. The panel reports the
      // change under the name MenuEnabled, not MenuGreyed.
      MenuGreyed = customFieldsPage.MenuGreyed;
      customFieldsPage.PropertyChanged += new PropertyChangedEventHandler(delegate(object sender, PropertyChangedEventArgs e)
      {
        if (e.PropertyName == "MenuEnabled")
          MenuGreyed = customFieldsPage.MenuGreyed;
      });
    }

    internal ActivityPreferences Preferences
    {
      set { }
    }

    public override string PageName { get { return customFieldsPage.PageName; } }

    public override void UICultureChanged(CultureInfo culture)
    {
      base.UICultureChanged(culture);
      customFieldsPage.UICultureChanged(culture);
    }

    public override void ThemeChanged(ITheme visualTheme)
    {
      base.ThemeChanged(visualTheme);
      customFieldsPage.ThemeChanged(visualTheme);
    }

    protected override void OnApplicationChanged()
    {
      base.OnApplicationChanged();
      // The base handler runs first, so the panel gets the page's new application value.
      customFieldsPage.Application = base.Application;
    }

    protected override void OnSelectionProviderChanged()
    {
      base.OnSelectionProviderChanged();
      customFieldsPage.SelectionProvider = SelectionProvider;
    }
  }
}
