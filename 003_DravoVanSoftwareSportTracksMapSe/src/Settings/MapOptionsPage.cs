/*
 * A settings page with three check boxes that read and write the plugin's ShowAerial, ShowTopo and
 * ShowUrban flags. Each box writes its flag as soon as it changes, so there is nothing to apply or
 * cancel later. ShowPage loads the current flags into the boxes, and SetTexts fills the labels
 * from resources when the page is built and again whenever the UI culture changes. The page is its
 * own control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.MapServer.Terraserver.Properties;

namespace DravoVanSoftware.SportTracks.MapServer.Terraserver.Settings
{
    /// <summary>
    /// Settings page choosing which of the service's maps (aerial, topo, urban) the map lists.
    /// </summary>
    class MapOptionsPage : UserControl, ISettingsPage
    {
        private readonly Label lblDescription = new Label();
        private readonly CheckBox chkAerial = new CheckBox();
        private readonly CheckBox chkTopo = new CheckBox();
        private readonly CheckBox chkUrban = new CheckBox();

        public MapOptionsPage()
        {
            lblDescription.SetBounds(10, 10, 400, 20);
            chkAerial.SetBounds(20, 35, 380, 20);
            chkTopo.SetBounds(20, 60, 380, 20);
            chkUrban.SetBounds(20, 85, 380, 20);
            // Handlers are attached here, before ShowPage ever sets Checked, so loading the values
            // also runs them; see ShowPage.
            chkAerial.CheckedChanged += new EventHandler(chkAerial_CheckedChanged);
            chkTopo.CheckedChanged += new EventHandler(chkTopo_CheckedChanged);
            chkUrban.CheckedChanged += new EventHandler(chkUrban_CheckedChanged);
            Controls.AddRange(new Control[] { lblDescription, chkAerial, chkTopo, chkUrban });
            SetTexts();
        }

        private void SetTexts()
        {
            lblDescription.Text = Resources.MapOptionsPage_lblDescription_Text;
            chkAerial.Text = Resources.MapOptionsPage_chkAerial_Text;
            chkTopo.Text = Resources.MapOptionsPage_chkTopo_Text;
            chkUrban.Text = Resources.MapOptionsPage_chkUrban_Text;
        }

        private void chkAerial_CheckedChanged(object sender, EventArgs e)
        {
            TerraserverPlugin.Instance.ShowAerial = chkAerial.Checked;
        }

        private void chkTopo_CheckedChanged(object sender, EventArgs e)
        {
            TerraserverPlugin.Instance.ShowTopo = chkTopo.Checked;
        }

        private void chkUrban_CheckedChanged(object sender, EventArgs e)
        {
            TerraserverPlugin.Instance.ShowUrban = chkUrban.Checked;
        }

        #region ISettingsPage Members

        public Guid Id
        {
            // A fixed value, so every read returns an equal Guid and the page keeps one identity.
            get { return new Guid("0e6c1a52-4f55-4cf3-a7c6-93b1e0c8d2f4"); }
        }

        public IList<ISettingsPage> SubPages
        {
            get { return null; }
        }

        public string PageName
        {
            get { return Resources.MapOptionsPage_PageName; }
        }

        public string Title
        {
            get { return PageName; }
        }

        public IPageStatus Status
        {
            get { return null; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Control CreatePageControl()
        {
            // The same instance on every call; its controls were built once in the constructor.
            return this;
        }

        /// <summary>
        /// Shows the options as they stand now.
        /// </summary>
        public void ShowPage(string bookmark)
        {
            // Setting Checked raises CheckedChanged only when the value differs, and the handler
            // then writes back the flag just read, so showing the page changes no setting.
            chkAerial.Checked = TerraserverPlugin.Instance.ShowAerial;
            chkTopo.Checked = TerraserverPlugin.Instance.ShowTopo;
            chkUrban.Checked = TerraserverPlugin.Instance.ShowUrban;
        }

        public bool HidePage()
        {
            // Always true: each change was already applied by its handler, so there is nothing
            // left to check or save.
            return true;
        }

        public void ThemeChanged(ITheme visualTheme)
        {
            // Child controls with no colour of their own take these colours from the page.
            BackColor = visualTheme.Control;
            ForeColor = visualTheme.ControlText;
        }

        public void UICultureChanged(CultureInfo culture)
        {
            SetTexts();
        }

        #endregion
    }
}
