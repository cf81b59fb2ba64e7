/*
 * Lets the user choose a weather provider from those registered with the weather provider manager
 * and enter a location, and stores both in the system preferences. RefreshControls copies
 * preferences into the two boxes. Meanwhile a flag stops those programmatic text writes from
 * counting as user edits. A user edit, or a provider change, marks the location as needing
 * resolution. It is resolved when the box is validated or the page hides. A resolved location is
 * stored only if the manager accepts it or the box is empty, and the controls are then reloaded
 * from preferences.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using System.Collections.Generic;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using CommonTextBox = DravoVanSoftware.Common.Visuals.TextBox;

namespace DravoVanSoftware.SportTracks.UI.Views.Settings.Page
{
    /// <summary>
    /// Settings page for weather configuration
    /// </summary>
    internal class WeatherPage : SettingsPageBase, ISettingsPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public WeatherPage()
        {
            InitializeComponent();
            // Held as the concrete preferences type because the page reads and writes the weather
            // provider id, configuration and location on it.
            preferences = (SportTracks.Data.Settings.SystemPreferences)(SportTracks.Application.Instance.SystemPreferences);
            // The provider box is read-only (set in the designer), so its button is the only way
            // to change the provider.
            weatherProviderTextBox.ButtonClick += delegate(object sender, System.EventArgs e) { SelectWeatherProvider(); };
            locationTextBox.TextChanged += new System.EventHandler(this.OnLocationTextBoxTextChanged);
            locationTextBox.Validated += new System.EventHandler(this.OnLocationTextBoxValidated);

            // Set up parent-class arrays
            AllLabelControls = new Label[] { weatherProviderLabel, locationLabel };
            AllDataControls = new Control[] { weatherProviderTextBox, locationTextBox };
        }

        /// <summary>
        /// Gets the unique identifier for this settings page
        /// </summary>
        public Guid Id
        {
            get
            {
                // A fixed literal, so every instance reports the same identifier.
                return new Guid("ea20eb82-9b05-441b-a9ad-b8fa99b28d3d");
            }
        }

        /// <summary>
        /// Gets the name of this settings page
        /// </summary>
        public override string PageName
        {
            get
            {
                return SportTracks.Properties.Resources.UI_Views_Settings_Page_Weather_Title;
            }
        }

        /// <summary>
        /// Called by the display language UI when the
        /// cultures to be displayed are changed
        /// </summary>
        public override void UICultureChanged(CultureInfo culture)
        {
            base.UICultureChanged(culture);
            weatherProviderLabel.Text = SportTracks.Properties.Resources.UI_Views_Settings_Page_Weather_labelWeatherProvider_Text;
            // Built from a shared resource string with a colon appended, matching the designer
            // default "Location:".
            locationLabel.Text = CommonResources.Text.LabelLocation + ":";
        }

        /// <summary>
        /// Called when the application is in the process of shutting down or
        /// is changing the current display page.  Gives pages a chance to
        /// verify settings and prevent the page change or application
        /// shutdown if necessary.
        /// </summary>
        /// <returns>true if OK to close, false if close is cancelled.</returns>
        public override bool HidePage()
        {
            // Attempt to resolve location if needed; if this doesn't succeed,
            // the settings will be cancelled
            if (needToResolveLocation)
            {
                // ResolveLocation clears the flag first, so a failed resolution is not retried on
                // a later hide; the return value comes only from the base class.
                ResolveLocation();
            }

            return base.HidePage();
        }

        /// <summary>
        /// Puts preferences data into controls
        /// </summary>
        protected override void RefreshControls()
        {
            base.RefreshControls();
            try
            {
                // Suppresses OnLocationTextBoxTextChanged while the text is set below; the finally
                // block resets it even if the provider manager throws.
                refreshingControls = true;

                // With no registered providers both boxes are disabled and blanked rather than
                // showing stale preference values.
                bool enabled = SportTracks.Plugin.WeatherProviderManager.Instance.AllWeatherProviders.Count != 0;
                weatherProviderTextBox.Enabled = enabled;
                locationTextBox.Enabled = enabled;

                weatherProviderTextBox.Text = enabled ? WeatherProviderManager.Instance.WeatherProviderName : "";
                locationTextBox.Text = enabled ? preferences.WeatherLocation : "";
            }
            finally
            {
                refreshingControls = false;
            }
        }

        /// <summary>
        /// Called when the Location text box is modified; marks the
        /// location as needing to be resolved.
        /// </summary>
        protected virtual void OnLocationTextBoxTextChanged(object sender, System.EventArgs e)
        {
            if (refreshingControls)
            {
                // Without this, every refresh, including the one at the end of ResolveLocation,
                // would mark the location dirty again.
                return;
            }

            needToResolveLocation = true;
        }

        /// <summary>
        /// Called when the Location text box is validated; calls
        /// ResolveLocation if needed.
        /// </summary>
        protected virtual void OnLocationTextBoxValidated(object sender, System.EventArgs e)
        {
            // Resolution runs only after a user edit or provider change, so tabbing through an
            // unchanged box does not call the resolver.
            if (needToResolveLocation)
            {
                ResolveLocation();
            }
        }

        /// <summary>
        /// Opens a dialog allowing the user to select the desired
        /// weather provider.
        /// </summary>
        private void SelectWeatherProvider()
        {
            // A null selectedValue means the stored provider id matched no registered provider,
            // and the popup opens with nothing preselected.
            IList<LabeledItem<IWeatherProvider>> creators = new List<LabeledItem<IWeatherProvider>>(); ;

            LabeledItem<IWeatherProvider> selectedValue = null;
            foreach (IWeatherProvider weatherProvider in WeatherProviderManager.Instance.AllWeatherProviders)
            {
                LabeledItem<IWeatherProvider> item = new LabeledItem<IWeatherProvider>(weatherProvider, weatherProvider.Name);
                creators.Add(item);
                // Preferences store the provider id as a string, so each provider's id is compared
                // in its string form.
                if (item.Item.Id.ToString() == preferences.WeatherProviderId)
                {
                    selectedValue = item;
                }
            }

            // No providers means no popup; RefreshControls has already disabled the box in that
            // case.
            if (creators.Count == 0)
            {
                return;
            }

            ControlUtils.OpenListPopup<LabeledItem<IWeatherProvider>>(this.Theme, creators, weatherProviderTextBox, selectedValue,
                delegate(LabeledItem<IWeatherProvider> selectedValue2)
                {
                    // Callback when selection attempt is made
                    string newValue = selectedValue2.Item.Id.ToString();
                    // Picking the provider that is already stored changes nothing.
                    if (newValue != preferences.WeatherProviderId)
                    {
                        // Changing providers; null out the provider's configuration data
                        preferences.WeatherProviderId = newValue;
                        // Checked after the new id is stored, so the configuration is cleared only
                        // when the manager then reports a selected provider. The location is
                        // flagged for re-resolution by the new provider on the next validate or
                        // hide.
                        if (WeatherProviderManager.Instance.IsWeatherProviderSelected)
                            preferences.WeatherConfiguration = "";
                        needToResolveLocation = true;
                        RefreshControls();
                    }
                });
        }

        /// <summary>
        /// Resolves the contents of Location text box using the
        /// Location Resolver.
        /// </summary>
        private void ResolveLocation()
        {
            // Cleared before resolving so an exception or rejection does not leave the page
            // retrying.
            needToResolveLocation = false;
            try
            {
                Cursor = Cursors.WaitCursor;
                String location = this.locationTextBox.Text.Trim();
                // The resolver may rewrite the text through the ref argument. Blank input is
                // always stored, so "   " trims to "" and clears the saved location even if the
                // resolver returns false. A rejected non-empty entry leaves the saved value
                // unchanged.
                if (WeatherProviderManager.Instance.ResolveLocation(ref location) || (location.Length == 0))
                {
                    preferences.WeatherLocation = location;
                }
            }
            finally
            {
                // Restored in finally so a throwing resolver does not leave the wait cursor
                // showing.
                Cursor = Cursors.Default;
            }

            // Reloading replaces rejected text with the stored location and shows any rewrite the
            // resolver made.
            RefreshControls();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        ///Required method for Designer support - do not modify
        ///the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.locationLabel = new System.Windows.Forms.Label();
            this.locationTextBox = new CommonTextBox();
            this.weatherProviderTextBox = new CommonTextBox();
            this.weatherProviderLabel = new System.Windows.Forms.Label();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // locationLabel
            // 
            this.locationLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.locationLabel.Location = new System.Drawing.Point(0, 45);
            this.locationLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.locationLabel.Name = "locationLabel";
            this.locationLabel.Size = new System.Drawing.Size(377, 14);
            this.locationLabel.TabIndex = 3;
            this.locationLabel.Text = "Location:";
            // 
            // locationTextBox
            // 
            this.locationTextBox.AcceptsReturn = false;
            this.locationTextBox.AcceptsTab = false;
            this.locationTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.locationTextBox.BackColor = System.Drawing.Color.White;
            this.locationTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.locationTextBox.ButtonImage = null;
            this.locationTextBox.Location = new System.Drawing.Point(0, 62);
            this.locationTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.locationTextBox.MaxLength = 32767;
            this.locationTextBox.Multiline = false;
            this.locationTextBox.Name = "locationTextBox";
            this.locationTextBox.PasswordChar = '\0';
            this.locationTextBox.ReadOnly = false;
            this.locationTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.locationTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.locationTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.locationTextBox.Size = new System.Drawing.Size(377, 19);
            this.locationTextBox.TabIndex = 4;
            this.locationTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // weatherProviderTextBox
            // 
            this.weatherProviderTextBox.AcceptsReturn = false;
            this.weatherProviderTextBox.AcceptsTab = false;
            this.weatherProviderTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.weatherProviderTextBox.BackColor = System.Drawing.Color.White;
            this.weatherProviderTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.weatherProviderTextBox.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.weatherProviderTextBox.Location = new System.Drawing.Point(0, 20);
            this.weatherProviderTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.weatherProviderTextBox.MaxLength = 32767;
            this.weatherProviderTextBox.Multiline = false;
            this.weatherProviderTextBox.Name = "weatherProviderTextBox";
            this.weatherProviderTextBox.PasswordChar = '\0';
            this.weatherProviderTextBox.ReadOnly = true;
            this.weatherProviderTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.weatherProviderTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.weatherProviderTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.weatherProviderTextBox.Size = new System.Drawing.Size(377, 19);
            this.weatherProviderTextBox.TabIndex = 2;
            this.weatherProviderTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // weatherProviderLabel
            // 
            this.weatherProviderLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.weatherProviderLabel.Location = new System.Drawing.Point(0, 3);
            this.weatherProviderLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.weatherProviderLabel.Name = "weatherProviderLabel";
            this.weatherProviderLabel.Size = new System.Drawing.Size(377, 14);
            this.weatherProviderLabel.TabIndex = 1;
            this.weatherProviderLabel.Text = "Weather provider:";
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 380F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.weatherProviderLabel, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.locationTextBox, 0, 3);
            this.tableLayoutPanel.Controls.Add(this.weatherProviderTextBox, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.locationLabel, 0, 2);
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 4;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.Size = new System.Drawing.Size(380, 200);
            this.tableLayoutPanel.TabIndex = 5;
            // 
            // WeatherPage
            // 
            this.Controls.Add(this.tableLayoutPanel);
            this.MinimumSize = new System.Drawing.Size(380, 200);
            this.Name = "WeatherPage";
            this.Padding = new System.Windows.Forms.Padding(8);
            this.Size = new System.Drawing.Size(380, 200);
            this.tableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Member data
        /// </summary>
        #region Member Data

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private Label locationLabel;
        private CommonTextBox locationTextBox;
        private CommonTextBox weatherProviderTextBox;
        private Label weatherProviderLabel;
        private TableLayoutPanel tableLayoutPanel;
        private SportTracks.Data.Settings.SystemPreferences preferences;
        /// <summary>
        /// True only while RefreshControls writes the boxes.
        /// </summary>
        private bool refreshingControls = false;
        /// <summary>
        /// Set by user edits to the location or by a provider change; cleared at the start of
        /// ResolveLocation.
        /// </summary>
        private bool needToResolveLocation = false;

        #endregion //Member Data

    }
}
