/*
 * Builds the sharing settings page, with one section per sharing service connector from
 * SharingServiceConnectorManager. Each section has a row with a checkbox and a settings button,
 * and a row below it with a profile panel spanning both columns. Each refresh removes the current
 * adapters and creates one ServiceConnectorAdapter per connector. Each adapter inserts its two
 * rows just before the table's trailing fixed-height row. An adapter reads its enabled flag from
 * the logbook when built; ticking or clearing its checkbox writes the flag back, shows or hides
 * the profile panel and tells the connector.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.UI.Controls;
using System.Drawing;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Views.Settings.Page
{
  partial class SharingPage : SettingsPageBase, ISettingsPage, INotifyPropertyChanged
  {
    /// <summary>
    /// Adapters in the order their rows were added; RemoveAdapterControls relies on this order.
    /// </summary>
    private IList<ServiceConnectorAdapter> adapters = new List<ServiceConnectorAdapter>();

    public SharingPage()
    {
      InitializeComponent();
      AllLabelControls = new Label[] { titleLabel };
    }

    #region ISettingsPage Members

    public Guid Id
    {
      // A new Guid is built on every call, but from the same string, so every call returns an
      // equal value.
      get { return new Guid("3e0cfc24-bd2e-4bb2-a924-8c55df99c157"); }
    }

    public override string PageName
    {
      get { return CommonResources.Text.LabelSharing; }
    }

    public override void UICultureChanged(CultureInfo culture)
    {
      base.UICultureChanged(culture);
      titleLabel.Text = Properties.Resources.UI_Views_Settings_Page_SharingPage_titleLabel_Text;
      foreach (var adapter in adapters)
        adapter.UICultureChanged(culture);
    }

    public override void ThemeChanged(ITheme visualTheme)
    {
      base.ThemeChanged(visualTheme);
      foreach (var adapter in adapters)
        adapter.ThemeChanged(visualTheme);
    }

    protected override void RefreshControls()
    {
      base.RefreshControls();
      // Without a running application there is no logbook or connector manager to read, so the
      // existing rows are left as they are.
      if (Application.Instance == null) return;

      // Rows are rebuilt from scratch on every refresh, so the page always matches the manager's
      // current connector list.
      RemoveAdapterControls();
      AddAdapterControls();
    }

    #endregion

    private void RemoveAdapterControls()
    {
      // Walks backwards because RemoveControls always deletes the two row styles just before the
      // trailing row, which belong to the most recently added adapter. Removing last-first keeps
      // each adapter's styles matched to its own rows.
      for (int i = adapters.Count - 1; i >= 0; --i)
        adapters[i].RemoveControls();
      adapters.Clear();
    }

    private void AddAdapterControls()
    {
      IList<ISharingServiceConnector> connectors = SharingServiceConnectorManager.Instance.AllSharingServiceConnectors;
      foreach (var connector in connectors)
      {
        try
        {
          // Id and Name are read inside the try, so a connector that throws here is logged and
          // left off the page while the rest still load.
          Guid id = connector.Id;
          string name = connector.Name;
          ServiceConnectorAdapter adapter = new ServiceConnectorAdapter(this, connector, id, name);
          adapter.AddControls();
          adapters.Add(adapter);
        }
        catch (Exception ex)
        {
          Logger.GetLogger(GetType()).Error(ex);
        }
      }
    }

    private class ServiceConnectorAdapter
    {
      /// <summary>
      /// Height given to the profile panel, and to its row style while sharing is enabled.
      /// </summary>
      private const int DefaultProfileHeight = 60;
      private SharingPage page;

      private ISharingServiceConnector connector;
      private Guid id;
      private string name;
      private CheckBox checkbox = null;
      private Common.Visuals.Button settingsButton = null;
      private SharingUserInfoPanel profilePanel = null;
      private bool enabled;

      public ServiceConnectorAdapter(SharingPage page, ISharingServiceConnector connector, Guid id, string name)
      {
        this.id = id;
        this.name = name;
        this.page = page;
        this.connector = connector;
        // The stored flag is looked up by connector.Id, not by the id argument.
        enabled = Application.Instance.STLogbook.GetSharingEnabled(connector.Id);
      }

      public bool Enabled
      {
        get { return enabled; }
        set
        {
          if (enabled == value) return;
          enabled = value;
          // Before AddControls there are no controls to update, so only the field changes.
          if (checkbox != null) RefreshEnabled();
        }
      }

      public void AddControls()
      {
        // Example: on the designer's two-row table, i is 1 and RowCount becomes 3. The new
        // AutoSize style goes in at index 1, so the 20-pixel row stays last. The checkbox and
        // button go in row 1; the profile panel then gets row 2 with RowCount 4. A second adapter
        // would use rows 3 and 4.
        int i = page.tableLayoutPanel.RowCount - 1;
        page.tableLayoutPanel.RowCount += 1;
        page.tableLayoutPanel.RowStyles.Insert(i, new RowStyle(SizeType.AutoSize));

        // Add the checkbox for enabling this connector, and a settings button.
        checkbox = new CheckBox();
        checkbox.Text = name;
        checkbox.CheckedChanged += OnCheckboxCheckedChanged;
        page.tableLayoutPanel.Controls.Add(checkbox, 0, i);

        settingsButton = new Common.Visuals.Button();
        settingsButton.AutoSize = true;
        settingsButton.Height = 23;
        settingsButton.Margin = new Padding(3, 0, 0, 2);
        settingsButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
        settingsButton.LeftImage = CommonResources.Images.Settings16;
        settingsButton.Text = Properties.Resources.UI_Views_Settings_MainView_Title;
        settingsButton.TextAlign = StringAlignment.Near;
        settingsButton.Click += OnSettingsButtonClick;
        page.tableLayoutPanel.Controls.Add(settingsButton, 1, i);

        // Add the sharing user info panel.
        i = page.tableLayoutPanel.RowCount - 1;
        page.tableLayoutPanel.RowCount += 1;
        page.tableLayoutPanel.RowStyles.Insert(i, new RowStyle(SizeType.AutoSize));
        
        profilePanel = new SharingUserInfoPanel();
        profilePanel.Height = DefaultProfileHeight;
        settingsButton.Margin = new Padding(0, 0, 0, 8);
        profilePanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        page.tableLayoutPanel.Controls.Add(profilePanel, 0, i);
        page.tableLayoutPanel.SetColumnSpan(profilePanel, 2);

        RefreshUserInfo();
        // A new CheckBox starts unchecked, so when enabled is true, RefreshEnabled's Checked
        // assignment raises CheckedChanged. That runs OnCheckboxCheckedChanged, which stores the
        // flag again and calls connector.SetEnabled.
        RefreshEnabled();
      }

      public void RemoveControls()
      {
        page.tableLayoutPanel.Controls.Remove(checkbox);
        page.tableLayoutPanel.Controls.Remove(settingsButton);
        page.tableLayoutPanel.Controls.Remove(profilePanel);

        // With RowCount 4, both removals hit index 1, leaving the designer's original two rows.
        // The index only matches this adapter's rows when it is the last one added.
        int index = page.tableLayoutPanel.RowCount - 3;
        page.tableLayoutPanel.RowStyles.RemoveAt(index);
        page.tableLayoutPanel.RowCount -= 1;
        page.tableLayoutPanel.RowStyles.RemoveAt(index);
        page.tableLayoutPanel.RowCount -= 1;
      }

      public void UICultureChanged(CultureInfo culture)
      {
        settingsButton.Text = Properties.Resources.UI_Views_Settings_MainView_Title;
        RefreshName();
        RefreshUserInfo();
      }

      public void ThemeChanged(ITheme visualTheme)
      {
        if (profilePanel != null) profilePanel.ThemeChanged(visualTheme);
      }

      private void OnSettingsButtonClick(object sender, EventArgs e)
      {
        if (Application.Instance.Logbook == null) return;

        try
        {
          connector.OpenSettingsDialog(Application.Instance.Logbook);
          // Re-read after the dialog closes so the profile panel shows whatever account state the
          // dialog left.
          RefreshUserInfo();
        }
        catch (Exception ex)
        {
          Logger.GetLogger(GetType()).Error(ex);
        }
      }

      private void RefreshName()
      {
        try
        {
          name = connector.Name;
          checkbox.Text = name;
        }
        catch (Exception ex)
        {
          Logger.GetLogger(GetType()).Error(ex);
        }
      }

      private void RefreshUserInfo()
      {
        if (profilePanel == null || Application.Instance.Logbook == null) return;
        try
        {
          string username;
          string url;
          string imageUrl;
          // The out values are passed to SetInfo in a different order: image URL, then user name,
          // then URL.
          connector.GetUserInfo(Application.Instance.Logbook, out username, out url, out imageUrl);
          profilePanel.SetInfo(imageUrl, username, url);
        }
        catch (Exception ex)
        {
          Logger.GetLogger(GetType()).Error(ex);
        }
      }

      private void RefreshEnabled()
      {
        checkbox.Checked = enabled;
        // When disabled, the panel is hidden, its row style height is set to 0 and the settings
        // button is greyed out. Enabling restores the 60-pixel height.
        TableLayoutPanelCellPosition position = page.tableLayoutPanel.GetCellPosition(profilePanel);
        profilePanel.Visible = enabled;
        page.tableLayoutPanel.RowStyles[position.Row].Height = enabled ? DefaultProfileHeight : 0;
        settingsButton.Enabled = enabled;
      }

      private void OnCheckboxCheckedChanged(object sender, EventArgs e)
      {
        // The logbook flag is written before the connector is told. If SetEnabled throws, the
        // error is only logged, and the stored flag and UI keep the new value. RefreshEnabled
        // assigns the same Checked value, so the event is not raised again.
        enabled = checkbox.Checked;
        Application.Instance.STLogbook.SetSharingEnabled(connector.Id, enabled);
        RefreshEnabled();
        try
        {
          connector.SetEnabled(Application.Instance.Logbook, enabled);
        }
        catch (Exception ex)
        {
          Logger.GetLogger(GetType()).Error(ex);
        }
      }
    }
  }
}
