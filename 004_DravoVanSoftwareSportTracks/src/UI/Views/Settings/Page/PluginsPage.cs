/*
 * Builds the settings page that lists installed plugins and lets the user enable, disable, update
 * or uninstall them, with catalog details fetched from a web service. The constructor builds the
 * list rows once, from loaded plugins and stored plugin options. It also creates one
 * catalog-details entry per row in a dictionary that the page, its label provider and a background
 * query all share. While the page is shown, a thread-pool worker downloads each plugin's catalog
 * XML, fills in the matching entry, and sends redraws back to the UI thread through Invoke.
 * Check-box, update and uninstall actions change load states in the system preferences and set a
 * restart flag, which HidePage reports once and then clears.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.IO.Installer;
using DravoVanSoftware.SportTracks.Xml.DravoVanSoftware;
using DravoVanSoftware.SportTracks.Data.Settings;

namespace DravoVanSoftware.SportTracks.UI.Views.Settings.Page
{
    /// <summary>
    /// Settings page for plugins, and its own ISettingsPage; its sub-pages are the full page list
    /// held by the settings page manager.
    /// </summary>
    internal class PluginsPage : SettingsPageBase, ISettingsPage
    {
        // Constructor

        public PluginsPage()
        {
            // The designer controls must exist before any of the setup below touches them.
            InitializeComponent();

            // The cast requires the application's preferences object to be a SystemPreferences;
            // the page reads and edits its PluginOptions list in place.
            preferences = (SystemPreferences) Application.Instance.SystemPreferences;

            // The label provider gets the same dictionary instance as the page, so status images
            // in the details column follow changes the background query makes to its entries.
            pluginsList.LabelProvider = new PluginListLabelProvider(pluginCatalogDetails);
            // The column ids equal property names of PluginsPage_PluginInfo. The label provider
            // checks the id "PluginInfoText" to add status images, and UICultureChanged relabels
            // columns by index 0 to 2, so this order must be kept.
            pluginsList.Columns.Add(new TreeList.Column("PluginName", Properties.Resources.UI_Views_Settings_Page_PluginsPage_treePlugins_Column_Name_Text, 240, StringAlignment.Near));
            pluginsList.Columns.Add(new TreeList.Column("PluginVersion", Properties.Resources.UI_Views_Settings_Page_PluginsPage_treePlugins_Column_Version_Text, 90, StringAlignment.Center));
            pluginsList.Columns.Add(new TreeList.Column("PluginInfoText", CommonResources.Text.LabelDetails, 340, StringAlignment.Near));
            // Check changes drive enabling and disabling; selection changes drive the details
            // pane.
            pluginsList.CheckedChanged += new TreeList.ItemEventHandler(OnPluginsListCheckedChanged);
            pluginsList.SelectedItemsChanged += new EventHandler(OnPluginsListSelectedChanged);

            viewPluginCatalogButton.Click += new System.EventHandler(OnViewPluginCatalogButtonClick);

            // The details pane only raises these events; each handler acts on the catalog details
            // of the single selected row.
            detailsPage.EmailLinkLabelClicked += new EventHandler(OnEmailLinkLabelClicked);
            detailsPage.MoreInformationButtonClicked += new EventHandler(OnMoreInformationButtonClicked);
            detailsPage.UpdateButtonClicked += new EventHandler(OnUpdateButtonClicked);
            detailsPage.DiscussButtonClicked += new EventHandler(OnDiscussButtonClicked);
            detailsPage.UninstallButtonClicked += new EventHandler(OnUninstallButtonClicked);

            // Rows and catalog entries are built here, before the page is first shown; later
            // actions only redraw the existing rows.
            RefreshPluginListRowData();

            if (Application.Instance != null)
            {
                // Listening for the IsLicensed property keeps the catalog button's lock look in
                // step with the licence.
                Application.Instance.PropertyChanged += new PropertyChangedEventHandler(OnApplicationPropertyChanged);
            }
        }

        // Public properties

        public Guid Id => new Guid("b8e6e330-b8a7-11db-96ed-005056c00008");

        public override string PageName => Properties.Resources.UI_Views_Settings_Page_PluginsPage_Title;

        /// <summary>
        /// Returns the manager's full list of settings pages.
        /// </summary>
        public override IList<ISettingsPage> SubPages => SettingsPageManager.Instance.SettingsPages;

        // Public methods

        public override void ThemeChanged(ITheme visualTheme)
        {
            base.ThemeChanged(visualTheme);

            ControlUtils.ThemeChanged(visualTheme,
                new System.Windows.Forms.Control[] { labelInstalledPlugins,
                viewPluginCatalogButton,
                pluginsList,
                bannerPluginDetails });
            this.detailsPage.ThemeChanged(visualTheme);

            // The button's text colour is derived from the theme, so the lock styling is
            // recomputed after every theme change.
            RefreshPluginCatalogButtonLockStatus();
        }

        public override void UICultureChanged(CultureInfo culture)
        {
            base.UICultureChanged(culture);

            // Columns are addressed by index, in the order the constructor added them.
            pluginsList.Columns[0].Text = Properties.Resources.UI_Views_Settings_Page_PluginsPage_treePlugins_Column_Name_Text;
            pluginsList.Columns[1].Text = Properties.Resources.UI_Views_Settings_Page_PluginsPage_treePlugins_Column_Version_Text;
            pluginsList.Columns[2].Text = CommonResources.Text.LabelDetails;
            labelInstalledPlugins.Text = Properties.Resources.UI_Views_Settings_Page_PluginsPage_labelInstalledPlugins_Text;
            viewPluginCatalogButton.Text = Properties.Resources.UI_Views_Settings_Page_PluginsPage_btnViewPluginCatalog_Text;
            // Runs after the new button text is set, because the lock refresh also refits the
            // button to its contents.
            RefreshPluginCatalogButtonLockStatus();
            bannerPluginDetails.Text = Properties.Resources.UI_Views_Settings_Page_PluginsPage_bannerPluginDetails_Text;
            this.detailsPage.UICultureChanged(culture);
        }

        public override void ShowPage(string bookmark)
        {
            base.ShowPage(bookmark);

            // The licence state may have changed while the page was hidden.
            RefreshPluginCatalogButtonLockStatus();

            // The flag stops repeated ShowPage calls from starting overlapping queries. HidePage
            // clears it, so each new showing queries the catalog again.
            if (!queriedPluginCatalog)
            {
                queriedPluginCatalog = true;
                // The calling UI thread is passed as state, so the worker can copy its culture and
                // UI culture before doing anything else.
                ThreadPool.QueueUserWorkItem(new WaitCallback(DoPluginCatalogQuery), Thread.CurrentThread);
            }
        }

        public override bool HidePage()
        {
            // Clearing the flag lets the next ShowPage start a fresh catalog query.
            this.queriedPluginCatalog = false;

            // The restart notice is shown once per hide and then cleared, so the same changes are
            // not reported twice.
            if (needRestart)
            {
                MessageDialog.Show(
                    String.Format(Properties.Resources.UI_Views_Settings_Page_PluginsPage_Warning_Restart_Text, "SportTracks"),
                    Properties.Resources.UI_Views_Settings_Page_PluginsPage_Warning_Restart_Title,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                needRestart = false;
            }
            
            return base.HidePage();
        }

        // Protected methods

        protected override void RefreshControls()
        {
            base.RefreshControls();

            pluginsList.Invalidate();
            // Reference comparison. Assigning a different item to the details pane updates it;
            // when the selection is unchanged, the pane is refreshed directly instead.
            if (detailsPage.SelectedItem != SelectedPluginDetails)
            {   // Update the selected plugin display
                detailsPage.SelectedItem = SelectedPluginDetails;
            } else
            {   // (redundant call for non - selection changed scenarios)
                detailsPage.RefreshControls();
            }
        }

        /// <summary>
        /// Linear search of the stored options by plugin id. It returns the first match, or null
        /// when the plugin has no stored entry.
        /// </summary>
        private SystemPreferences.PluginOptionsInfo OptionsForPlugin(Guid pluginId)
        {
            foreach (SystemPreferences.PluginOptionsInfo options in preferences.PluginOptions)
            {
                if (options.Id == pluginId)
                {
                    return options;
                }
            }
            return null;
        }

        /// <summary>
        /// Rows are every loaded plugin outside the system assemblies, minus those stored as
        /// Uninstalled. To these are added stored entries that are Deactivated, or Disabled with a
        /// folder still present, and have no loaded plugin. Example: options A Disabled with
        /// folder, B Deactivated, C Installed; loaded A and D. Rows are A (unchecked), B (from
        /// options) and D (checked); C is not listed unless it is loaded.
        /// </summary>
        protected virtual void RefreshPluginListRowData()
        {
            // Get data rows from the combination of all loaded plugins, plus any other disabled or not loaded plugin
            IList<SystemPreferences.PluginOptionsInfo> missingOptions = new List<SystemPreferences.PluginOptionsInfo>();
            // The first pass collects candidates for rows that have no loaded plugin behind them.
            foreach (SystemPreferences.PluginOptionsInfo options in preferences.PluginOptions)
            {
                switch (options.LoadState)
                {
                    case SystemPreferences.PluginOptionsInfo.PluginLoadState.Disabled:
                        // A Disabled entry becomes a row only if its folder, named by the plugin's
                        // Guid string, still exists under the installed-plugins folder.
                        string path = Path.Combine(PluginManager.InstalledPluginsFolder, options.Id.ToString());
                        bool folderExists = Directory.Exists(path);
                        if (folderExists)
                        {
                            missingOptions.Add(options);
                        }
                        break;
                    // Deactivated entries are listed with no folder check.
                    case SystemPreferences.PluginOptionsInfo.PluginLoadState.Deactivated:
                        missingOptions.Add(options);
                        break;
                    default:
                        break;
                }
            }

            ICollection<IPlugin> plugins = PluginManager.Instance.LoadedPlugins;
            List<PluginsPage_PluginInfo> data = new List<PluginsPage_PluginInfo>();
            IList checkedData = new ArrayList();
            IList systemCheckedData = new ArrayList();
            foreach (IPlugin plugin in plugins)
            {
                // Plugins whose assembly is the application's own, or sits in its folder, are
                // never listed.
                if (!IsSystemAssembly(plugin.GetType().Assembly))
                {
                    PluginsPage_PluginInfo info = new PluginsPage_PluginInfo(plugin);

                    // Update data from any other disabled plugins
                    bool isChecked = true;
                    bool includeInRowData = true;
                    SystemPreferences.PluginOptionsInfo options = OptionsForPlugin(plugin.Id);
                    // Any stored state other than Installed means the row is unchecked. The entry
                    // leaves the missing list so the plugin is not listed twice.
                    if (options != null && options.LoadState != SystemPreferences.PluginOptionsInfo.PluginLoadState.Installed)
                    {
                        isChecked = false;
                        missingOptions.Remove(options);
                        // A plugin marked Uninstalled stays loaded until restart, but it gets no
                        // row.
                        includeInRowData = options.LoadState != SystemPreferences.PluginOptionsInfo.PluginLoadState.Uninstalled;
                    }

                    if (includeInRowData)
                    {
                        data.Add(info);
                    }

                    if (isChecked)
                    {
                        // System plugins get an indeterminate box instead of a tick, and the check
                        // handler keeps that state fixed.
                        if (info.SystemPlugin)
                        {
                            systemCheckedData.Add(info);
                        } else
                        {
                            checkedData.Add(info);
                        }
                    }
                }
            }
            foreach (SystemPreferences.PluginOptionsInfo options in missingOptions)
            {
                // These rows wrap stored options, so their name, version and id come from
                // preferences rather than from a loaded plugin.
                data.Add(new PluginsPage_PluginInfo(options));
            }
            // Sorted by PluginName, using the culture-sensitive string.CompareTo.
            data.Sort(PluginsPage_PluginInfo.NameComparer);
            // Check states are applied only after the rows are in the list, since they refer to
            // these same row objects.
            this.pluginsList.RowData = data;
            
            foreach (PluginsPage_PluginInfo info in checkedData)
            {
                pluginsList.SetChecked(info, true);
            }
            foreach (PluginsPage_PluginInfo info in systemCheckedData)
            {
                pluginsList.SetCheckedState(info, CheckState.Indeterminate);
            }

            // The lock guards the dictionary shared with the label provider and the background
            // query.
            lock (pluginCatalogDetails)
            {
                foreach (PluginsPage_PluginInfo info in data)
                {
                    PluginsPage_PluginCatalogDetails catalogDetails = new PluginsPage_PluginCatalogDetails();

                    // The query skips rows with a Guid.Empty id, so these are marked NotFound here
                    // instead of waiting for a result.
                    if (info.Id == Guid.Empty)
                    {   // This must be a disabled plugin
                        catalogDetails.IsDisabledPlugin = true;
                        catalogDetails.QueryStatus = PluginsPage_PluginCatalogDetails.QueryStatusType.NotFound;
                    }

                    // Keys are the row objects themselves; PluginsPage_PluginInfo does not
                    // override Equals, so keys compare by reference.
                    this.pluginCatalogDetails.Add(info, catalogDetails);
                }
            }
        }

        /// <summary>
        /// Invokes this function via thread pool.
        /// </summary>
        protected virtual void DoPluginCatalogQuery(object state)
        {
			// The state is the UI thread passed by ShowPage. Copying its cultures makes
			// culture-dependent work on this worker match the UI.
			Thread threadState = (Thread) state;
			Thread.CurrentThread.CurrentCulture = threadState.CurrentCulture;
			Thread.CurrentThread.CurrentUICulture = threadState.CurrentUICulture;

            IDictionary<PluginsPage_PluginInfo, PluginsPage_PluginCatalogDetails> tempPluginCatalogDetails = new Dictionary<PluginsPage_PluginInfo, PluginsPage_PluginCatalogDetails>();
            lock (pluginCatalogDetails)
            {
                // A snapshot is taken under the lock so the slow network work below runs without
                // holding it. The entry objects themselves are shared, so the label provider and
                // details pane still see the updates made to them.
                tempPluginCatalogDetails = new Dictionary<PluginsPage_PluginInfo, PluginsPage_PluginCatalogDetails>(pluginCatalogDetails);
            }

            foreach (PluginsPage_PluginInfo info in tempPluginCatalogDetails.Keys)
            {
                // Rows with an empty id were already marked NotFound when the rows were built.
                if (info.Id != Guid.Empty)
                {
                    PluginsPage_PluginCatalogDetails catalogDetails = tempPluginCatalogDetails[info];
                    try
                    {
                        // An installed version string that Version cannot parse throws here, and
                        // the row ends up marked Failed.
                        Version pluginVersion = new Version(info.PluginVersion);

                        DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.plugin pluginCatalogDetail = null;
                        string pluginUrl = ApplicationConfiguration.Instance.PluginDetailsUrl(info.Id);
                        // One HTTP request per plugin, run one after another, so a slow reply
                        // delays every later row.
                        HttpWebRequest request = ConnectionUtils.CreateHttpWebRequest(pluginUrl, 120);
                        using (Stream responseData = request.GetResponse().GetResponseStream())
                        using (MemoryStream logStream = new MemoryStream())
                        {
                            // The reply is copied into memory in 256-byte chunks, then rewound to
                            // position 0 for the deserializer.
                            byte[] buffer = new byte[256];
                            int bytes = responseData.Read(buffer, 0, buffer.Length);
                            while (bytes > 0)
                            {
                                logStream.Write(buffer, 0, bytes);
                                bytes = responseData.Read(buffer, 0, buffer.Length);
                            }

                            responseData.Close();
                            logStream.Position = 0;

                            // The reply must deserialize as a plugins document. The first plugin
                            // element whose guid matches the row id is used.
                            XmlSerializer catalogSerializer = new XmlSerializer(typeof(DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.plugins));
                            DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.plugins catalogXml = (DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.plugins)catalogSerializer.Deserialize(logStream);

                            if (catalogXml.plugin != null)
                            {
                                foreach (DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.plugin catalogPlugin in catalogXml.plugin)
                                {
                                    // Guid.ToString gives the lowercase hyphenated form; the
                                    // case-insensitive comparison still matches a catalog guid
                                    // written in capitals.
                                    if (catalogPlugin.guid.Equals(info.Id.ToString(), StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        pluginCatalogDetail = catalogPlugin;
                                        break;
                                    }
                                }
                            }
                        }

                        if (pluginCatalogDetail != null)
                        {
                            // Author fields are copied only where the catalog provides them, so
                            // any missing part leaves the entry's own values.
                            catalogDetails.QueryStatus = PluginsPage_PluginCatalogDetails.QueryStatusType.Succeeded;

                            if (pluginCatalogDetail.devteam != null && pluginCatalogDetail.devteam.admin != null)
                            {
                                if (pluginCatalogDetail.devteam.admin.name != null)
                                {
                                    catalogDetails.AuthorName = pluginCatalogDetail.devteam.admin.name;
                                }
                                
                                if (pluginCatalogDetail.devteam.admin.email != null)
                                {
                                    catalogDetails.AuthorEmail = pluginCatalogDetail.devteam.admin.email;
                                }
                            }

                            // Among the versions flagged current that have a non-empty download
                            // URL, the one with the latest release date is picked.
                            if (pluginCatalogDetail.versions != null && pluginCatalogDetail.versions.Length > 0)
                            {
                                // DateTime.MinValue serves as "none found", so a candidate must be
                                // strictly later than it to be picked.
                                DateTime updateDate = DateTime.MinValue;
                                string updateVersionString = "";
                                string updateUrl = "";

                                foreach (DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.version pluginVersionCatalog in pluginCatalogDetail.versions)
                                {
                                    if (pluginVersionCatalog.current &&
                                        pluginVersionCatalog.downloadurl != null && pluginVersionCatalog.downloadurl.Length > 0 &&
                                        pluginVersionCatalog.releasedate > updateDate)
                                    {
                                        updateDate = pluginVersionCatalog.releasedate;
                                        updateVersionString = pluginVersionCatalog.versionnum;
                                        updateUrl = pluginVersionCatalog.downloadurl;
                                    }
                                }

                                // An update is offered only if the picked version parses and is
                                // strictly greater than the installed one. Version compares
                                // numerically: installed 1.2 against catalog 1.10 gives minor
                                // parts 2 and 10, so this is an update. A catalog version that
                                // cannot be parsed is skipped with no message.
                                if (updateDate != DateTime.MinValue &&
                                    updateUrl != null && updateUrl.Length > 0)
                                {
                                    try
                                    {
                                        Version updateVersion = new Version(updateVersionString);
                                        if (updateVersion > pluginVersion)
                                        {
                                            catalogDetails.HasUpdate = true;
                                            catalogDetails.UpdateDate = updateDate;
                                            catalogDetails.UpdateVersion = updateVersionString;
                                            catalogDetails.UpdateUrl = updateUrl;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }

                            // Catalog entries with hidden or system status get no more-information
                            // or discussion links.
                            if (pluginCatalogDetail.status != DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.pluginStatus.hidden &&
                                pluginCatalogDetail.status != DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.pluginStatus.system)
                            {
                                catalogDetails.MoreInfoUrl = DravoVanSoftware.SportTracks.Util.ApplicationConfiguration.Instance.PluginMoreInfoUrl(info.Id, pluginCatalogDetail.infourl);

                                if (pluginCatalogDetail.forum != null && pluginCatalogDetail.forum.forumurl != null)
                                {
                                    catalogDetails.DiscussUrl = pluginCatalogDetail.forum.forumurl;
                                }
                            }
                            
                            // System status is recorded whatever the link rule above decided.
                            catalogDetails.IsSystemPlugin = (pluginCatalogDetail.status == DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.pluginStatus.system);
                        } else
                        {
                            // No catalog entry matches this plugin's id.
                            catalogDetails.QueryStatus = PluginsPage_PluginCatalogDetails.QueryStatusType.NotFound;
                        }

                        // The row's details text now comes from the entry, replacing the initial
                        // checking-for-updates text.
                        info.PluginInfoText = catalogDetails.InfoText;
                    } catch (Exception ex)
                    {   // Query failed for some reason
                        // Any failure, whether network, XML or version parsing, is traced and
                        // marked Failed with empty details text. The loop then moves on to the
                        // next plugin.
                        Trace.WriteLine(ex.ToString());
                        catalogDetails.QueryStatus = PluginsPage_PluginCatalogDetails.QueryStatusType.Failed;
                        info.PluginInfoText = "";
                    }

                    try
                    {
                        // Redraw list
                        this.Invoke(new ThreadStart(delegate
                        {
                            if (this.pluginsList != null && !this.pluginsList.IsDisposed)
                            {
                                this.pluginsList.Invalidate();
                            }
                        }));

                        // If selected, update display
                        if (Selected == info)
                        {
                            this.Invoke(new ThreadStart(delegate
                            {
                                if (this.detailsPage != null && !this.detailsPage.IsDisposed)
                                {
                                    this.detailsPage.RefreshControls();
                                }
                            }));
                        }
                    }
                    catch (ObjectDisposedException)
                    {   // The page was closed while the query ran
                        // Once the page is gone, the worker stops and the remaining plugins are
                        // not queried.
                        return;
                    }
                    catch (InvalidOperationException)
                    {   // The page's handle is gone
                        return;
                    }
                }
            }
        }

        protected override void OnRightToLeftChanged(EventArgs e)
        {
            base.OnRightToLeftChanged(e);

            // A right-to-left change picks the mirrored arrow image for the catalog button.
            RefreshPluginCatalogButtonLockStatus();
        }

        /// <summary>
        /// Keeps stored load states in step with the ticks. Ticking sets an existing entry to
        /// Installed; unticking sets it to Disabled, or adds a new Disabled entry. Either change
        /// asks for a restart.
        /// </summary>
        protected virtual void OnPluginsListCheckedChanged(object sender, TreeList.ItemEventArgs e)
        {
            if (e.Item is PluginsPage_PluginInfo)
            {
                PluginsPage_PluginInfo info = (PluginsPage_PluginInfo) e.Item;
                // System rows are forced back to indeterminate and empty-id rows back to
                // unchecked, with no preference change and no restart request.
                if (info.SystemPlugin)
                {
                    pluginsList.SetCheckedState(e.Item, CheckState.Indeterminate);
                    return;
                }
                if (info.Id == Guid.Empty)
                {
                    pluginsList.SetChecked(e.Item, false);
                    return;
                }

                // The flag is set before the state is applied, even when ticking finds no stored
                // entry to change.
                needRestart = true;

                // The new state is read from the list's set of checked elements, not from the
                // event arguments.
                if (pluginsList.CheckedElements.Contains(e.Item))
                {
                    // Plugin checked
                    SystemPreferences.PluginOptionsInfo options = OptionsForPlugin(info.Id);
                    // A plugin with no stored entry already shows as checked when rows are built,
                    // so ticking it records nothing.
                    if (options != null)
                    {
                        options.LoadState = SystemPreferences.PluginOptionsInfo.PluginLoadState.Installed;
                    }
                }
                else
                {
                    // Plugin unchecked
                    bool createNew = true;
                    SystemPreferences.PluginOptionsInfo options = OptionsForPlugin(info.Id);
                    if (options != null)
                    {
                        options.LoadState = SystemPreferences.PluginOptionsInfo.PluginLoadState.Disabled;
                        createNew = false;
                    }

                    if (createNew)
                    {
                        // The new entry copies name, version, id and assembly file name, the same
                        // fields a row built from options reads.
                        SystemPreferences.PluginOptionsInfo pluginOptions = new SystemPreferences.PluginOptionsInfo();
                        pluginOptions.LoadState = SystemPreferences.PluginOptionsInfo.PluginLoadState.Disabled;
                        pluginOptions.Id = info.Id;
                        pluginOptions.Name = info.PluginName;
                        pluginOptions.Version = info.PluginVersion;
                        pluginOptions.AssemblyName = info.AssemblyName;
                        preferences.PluginOptions.Add(pluginOptions);
                    }
                }
            }
        }

        protected virtual void OnPluginsListSelectedChanged(object sender, EventArgs e)
        {
            // Null when zero or more than one row is selected, or when the selected row has no
            // catalog entry.
            detailsPage.SelectedItem = SelectedPluginDetails;
        }

        protected virtual void OnViewPluginCatalogButtonClick(object sender, EventArgs e)
        {
            // Without licence room for another plugin, the user gets the trial error instead of
            // the catalog.
            if (!PluginManager.Instance.CanInstallMorePlugins)
            {   // License check
                Licensing.ShowTrialError_CantAddPlugin(this);
                return;
            }

            Application.Instance.ShowView(StandardViewIds.Browser, ApplicationConfiguration.Instance.PluginCatalogUrl());
        }
        
        protected virtual void OnEmailLinkLabelClicked(object sender, EventArgs e)
        {
            PluginsPage_PluginCatalogDetails pluginCatalogDetail = SelectedPluginDetails;
            // An empty address means the catalog gave none, so the link does nothing.
            if (pluginCatalogDetail == null || pluginCatalogDetail.AuthorEmail.Length == 0) return;

            System.Net.Mail.MailAddress address;
            try
            {
                // Addresses that MailAddress cannot parse end the handler with no message.
                address = new System.Net.Mail.MailAddress(pluginCatalogDetail.AuthorEmail);
            }
            catch (FormatException)
            {
                return;
            }

            // User and host are percent-escaped separately and joined around '@' before the mailto
            // URL is handed to the shell.
            Process.Start("mailto://" + Uri.EscapeDataString(address.User) + "@" + Uri.EscapeDataString(address.Host));
        }
        
        protected virtual void OnMoreInformationButtonClicked(object sender, EventArgs e)
        {
            PluginsPage_PluginCatalogDetails pluginCatalogDetail = SelectedPluginDetails;
            // An empty URL means the catalog gave none or the plugin has hidden or system status,
            // so the button does nothing.
            if (pluginCatalogDetail == null || pluginCatalogDetail.MoreInfoUrl.Length == 0) return;

            Application.Instance.ShowView(StandardViewIds.Browser, pluginCatalogDetail.MoreInfoUrl);
        }

        protected virtual void OnUpdateButtonClicked(object sender, EventArgs e)
        {
            PluginsPage_PluginCatalogDetails pluginCatalogDetail = SelectedPluginDetails;
            // UpdateUrl is non-empty only when the query found a strictly newer current version.
            if (pluginCatalogDetail == null || pluginCatalogDetail.UpdateUrl.Length == 0) return;

            // URLs that PluginInstallPackage recognises as install packages are installed in
            // place; any other URL opens in the built-in browser.
            if (PluginInstallPackage.IsInstallPackage(pluginCatalogDetail.UpdateUrl))
            {   // Try to install/update via package...
                if (MessageDialog.Show(Properties.Resources.UI_Views_Settings_Page_PluginsPage_Confirm_Update_Text,
                    Properties.Resources.UI_Views_Settings_Page_PluginsPage_Confirm_Update_Title,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
                {
                    PluginInstallPackage installer = new PluginInstallPackage(pluginCatalogDetail.UpdateUrl);
                    try
                    {
                        // The downloaded zip is disposed whether the update succeeds or fails.
                        using (Ionic.Utils.Zip.ZipFile zipFile = installer.DownloadInstallPackage())
                        {
                            XmlDocument pluginXml = PluginInstallPackage.UnpackPluginXml(zipFile);
                            // The load state and restart flag are saved before uninstalling,
                            // because Uninstall overwrites both.
                            SystemPreferences.PluginOptionsInfo options = OptionsForPlugin(Selected.Id);
                            SystemPreferences.PluginOptionsInfo.PluginLoadState loadState = (options != null) ? options.LoadState : SystemPreferences.PluginOptionsInfo.PluginLoadState.Installed;
                            bool restart = needRestart;
                            // Attempt to uninstall first
                            if (Uninstall(Selected))
                            {
                                // If Uninstall returns false, the package is not installed at all.
                                // Install returns false on cancel or after showing its own error.
                                if (!Install(zipFile, pluginXml, installer))
                                {   // Nothing replaces the plugin, so its options entry and the restart flag are put back
                                    // Example: a Disabled entry goes back to Disabled. With no
                                    // earlier entry, the Uninstalled entry that Uninstall added is
                                    // removed again.
                                    if (options != null) options.LoadState = loadState;
                                    else preferences.PluginOptions.Remove(OptionsForPlugin(Selected.Id));
                                    needRestart = restart;
                                }
                            }
                        }
                    }
                    catch (PluginInstallPackage.InstallException ex)
                    {
                        // Download and unpack errors land here. Package errors show their own
                        // message; any other error shows generic text plus its message and is
                        // logged.
                        MessageDialog.Show(ex.Message, Properties.Resources.UI_Views_Settings_Page_PluginsPage_Error_InstallException_Title,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    catch (Exception ex)
                    {                        
                        MessageDialog.Show(Properties.Resources.UI_Views_Settings_Page_PluginsPage_Error_InstallException_Text +
                            Environment.NewLine + Environment.NewLine + ex.Message,
                            Properties.Resources.UI_Views_Settings_Page_PluginsPage_Error_InstallException_Title,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Logger.GetLogger(GetType()).Error(ex);
                    }

                    // Redrawn whether or not the update succeeded.
                    pluginsList.Invalidate();
                    detailsPage.RefreshControls();
                }
            } else
            {   // Direct download, sent browser to URL
                Application.Instance.ShowView(StandardViewIds.Browser, pluginCatalogDetail.UpdateUrl);
            }
        }

        protected virtual void OnDiscussButtonClicked(object sender, EventArgs e)
        {
            PluginsPage_PluginCatalogDetails pluginCatalogDetail = SelectedPluginDetails;
            if (pluginCatalogDetail == null || pluginCatalogDetail.DiscussUrl.Length == 0) return;

            Application.Instance.ShowView(StandardViewIds.Browser, pluginCatalogDetail.DiscussUrl);
        }
        
        protected virtual void OnUninstallButtonClicked(object sender, EventArgs e)
        {
            // Uninstalling needs exactly one selected row.
            if (Selected != null)
            {
                if (MessageDialog.Show(Properties.Resources.UI_Views_Settings_Page_PluginsPage_Confirm_Uninstall_Text,
                    Properties.Resources.UI_Views_Settings_Page_PluginsPage_Uninstall_Title,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes)
                {
                    // Uninstall shows its own error dialogs, so only success is reported here,
                    // together with the restart notice.
                    if (Uninstall(Selected))
                    {
                        MessageDialog.Show(Properties.Resources.UI_Views_Settings_Page_PluginsPage_Message_UninstallOK_Text +
                            Environment.NewLine + Environment.NewLine + String.Format(Properties.Resources.UI_Views_Settings_Page_PluginsPage_Warning_Restart_Text, "SportTracks"),
                            Properties.Resources.UI_Views_Settings_Page_PluginsPage_Uninstall_Title,
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }

                    // The row stays in the list until the rows are next built; only its drawing
                    // and the details pane are refreshed.
                    pluginsList.Invalidate();
                    detailsPage.RefreshControls();
                }
            }
        }

        /// <summary>
        /// Locked look when no more plugins may be installed: a grey lock on the left, no arrow on
        /// the right, and text at alpha 100 of the theme colour. The button is then refitted to its
        /// contents.
        /// </summary>
        private void RefreshPluginCatalogButtonLockStatus()
        {
            // License check
            viewPluginCatalogButton.LeftImage = PluginManager.Instance.CanInstallMorePlugins ? null : Properties.Resources.Image_16_GreyLock;
            viewPluginCatalogButton.RightImage = PluginManager.Instance.CanInstallMorePlugins ? ViewPluginCatalogButtonImage : null;
            viewPluginCatalogButton.ForeColor = PluginManager.Instance.CanInstallMorePlugins ?
                this.Theme.ControlText : Color.FromArgb(100, Theme.ControlText);
            ControlUtils.FitControlToContents(new DravoVanSoftware.Common.Visuals.Button[] { viewPluginCatalogButton });
        }

        private void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the licence property matters here, since it decides the lock look.
            if (e.PropertyName == "IsLicensed")
            {
                RefreshPluginCatalogButtonLockStatus();
            }
        }

        // Private methods

        private bool Install(Ionic.Utils.Zip.ZipFile installPackageZipFile, XmlDocument pluginXml, PluginInstallPackage installer)
        {
            // Returns true only after a successful install, which shows the success and restart
            // message and sets the restart flag. Every failure shows its own dialog and returns
            // false; a false result from the installer counts as a cancel.
            try
            {
                if (!installer.Install(installPackageZipFile, pluginXml, true))
                {   // User cancelled installation
                    return false;
                }
            } catch (PluginInstallPackage.InstallException ex)
            {
                MessageDialog.Show(ex.Message, Properties.Resources.UI_Views_Settings_Page_PluginsPage_Error_InstallException_Title,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            } catch (Exception ex)
            {
                MessageDialog.Show(Properties.Resources.UI_Views_Settings_Page_PluginsPage_Error_InstallException_Text +
                    Environment.NewLine + Environment.NewLine + ex.Message,
                    Properties.Resources.UI_Views_Settings_Page_PluginsPage_Error_InstallException_Title,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.GetLogger(GetType()).Error(ex);
                return false;
            }

            MessageDialog.Show(Properties.Resources.UI_Views_Settings_Page_PluginsPage_Message_InstallOK_Text +
                Environment.NewLine + Environment.NewLine + String.Format(Properties.Resources.UI_Views_Settings_Page_PluginsPage_Warning_Restart_Text, "SportTracks"),
                Properties.Resources.UI_Views_Settings_Page_PluginsPage_Message_UpdateOK_Title,
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            needRestart = true;

            return true;
        }

        private bool Uninstall(PluginsPage_PluginInfo info)
        {
            // The folder check runs before the empty-id check, so a row with no folder gets the
            // manual-uninstall message whatever its id.
            string path = PluginInstallPackage.InstalledPluginFolder(info.Id);
            if (!Directory.Exists(path))
            {   // Unsupported uninstall... no installed folder found.
                MessageDialog.Show(Properties.Resources.UI_Views_Settings_Page_PluginsPage_Error_NeedManualUninstall_Text,
                    Properties.Resources.UI_Views_Settings_Page_PluginsPage_Uninstall_Title,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            if (info.Id == Guid.Empty)
            {   // This must be a disabled plugin
                return false;
            }

            try
            {
                // This only marks the plugin for removal. The entry is then set to Uninstalled,
                // which hides the row the next time rows are built, and a restart is requested.
                PluginInstallPackage.MarkForUninstall(info.Id);
                
                bool createNew = true;
                SystemPreferences.PluginOptionsInfo options = OptionsForPlugin(info.Id);
                if (options != null)
                {
                    options.LoadState = SystemPreferences.PluginOptionsInfo.PluginLoadState.Uninstalled;
                    createNew = false;
                }

                if (createNew)
                {
                    SystemPreferences.PluginOptionsInfo pluginOptions = new SystemPreferences.PluginOptionsInfo();
                    pluginOptions.LoadState = SystemPreferences.PluginOptionsInfo.PluginLoadState.Uninstalled;
                    pluginOptions.Id = info.Id;
                    pluginOptions.Name = info.PluginName;
                    pluginOptions.Version = info.PluginVersion;
                    pluginOptions.AssemblyName = info.AssemblyName;
                    preferences.PluginOptions.Add(pluginOptions);
                }

                needRestart = true;

                return true;
            }
            catch (PluginInstallPackage.InstallException ex)
            {
                MessageDialog.Show(ex.Message,
                    Properties.Resources.UI_Views_Settings_Page_PluginsPage_Error_UninstallException_Title,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            catch (Exception ex)
            {
                MessageDialog.Show(Properties.Resources.UI_Views_Settings_Page_PluginsPage_Error_UninstallException_Text +
                    Environment.NewLine + Environment.NewLine + ex.Message,
                    Properties.Resources.UI_Views_Settings_Page_PluginsPage_Error_UninstallException_Title,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.GetLogger(GetType()).Error(ex);
                return false;
            }
        }

        // Private properties

        private Image ViewPluginCatalogButtonImage
        {
            get
            {
                // Any right-to-left setting other than No, including Inherit, uses the mirrored
                // arrow.
                return (this.RightToLeft != RightToLeft.No) ? Properties.Resources.Image_16_Go_RTL : Properties.Resources.Image_16_Go;
            }
        }

        private PluginsPage_PluginInfo Selected
        {
            get
            {
                IList list = pluginsList.Selected;
                // Null unless exactly one row is selected.
                if (list != null && list.Count == 1)
                {
                    return (PluginsPage_PluginInfo)list[0];
                }
                else
                {
                    return null;
                }
            }
        }

        private PluginsPage_PluginCatalogDetails SelectedPluginDetails
        {
            get
            {
                PluginsPage_PluginCatalogDetails pluginCatalogDetails = null;
                PluginsPage_PluginInfo info = Selected;
                if (info != null)
                {
                    // Lookups take the same lock as the worker and the label provider.
                    lock (this.pluginCatalogDetails)
                    {
                        if (this.pluginCatalogDetails.ContainsKey(info))
                        {
                            pluginCatalogDetails = this.pluginCatalogDetails[info];
                        }
                    }
                }
                return pluginCatalogDetails;
            }
        }

        /// <summary>
        /// Compares CodeBase URI strings. The result is true for the application's own assembly, or
        /// when the application's folder string starts with the assembly's folder string. Example:
        /// an assembly in the application folder gives index 0 and true; one in a subfolder of it
        /// gives -1, because the longer path is not found inside the shorter one.
        /// </summary>
        private bool IsSystemAssembly(Assembly assembly)
        {
            // Return whether the assembly is from Application.exe or a sibling DLL
            Assembly appAssembly = typeof(Application).Assembly;
            string appFolder = Path.GetDirectoryName(appAssembly.CodeBase);
            return assembly.CodeBase == appAssembly.CodeBase || (appFolder.IndexOf(Path.GetDirectoryName(assembly.CodeBase)) == 0);
        }

        // Fields

        private SystemPreferences preferences;
        /// <summary>
        /// Set by any enable, disable, install or uninstall, and restored after a failed update;
        /// cleared only when HidePage shows the restart notice.
        /// </summary>
        private bool needRestart;
        /// <summary>
        /// Stops the catalog query from being started again while the page stays shown.
        /// </summary>
        private bool queriedPluginCatalog;

        // Inner classes

        private class PluginsPage_PluginInfo
        {
            // Constructor

            public PluginsPage_PluginInfo(IPlugin plugin)
            {
                // A row for a loaded plugin. The options field stays null, so every property reads
                // from the plugin.
                this.plugin = plugin;
            }

            /// <summary>
            /// A row for a plugin known only from preferences. Its properties read from options,
            /// and Deactivated rows start with the no-details text instead of checking-for-updates.
            /// </summary>
            public PluginsPage_PluginInfo(SystemPreferences.PluginOptionsInfo options)
            {
                this.options = options;
                if (options.LoadState == SystemPreferences.PluginOptionsInfo.PluginLoadState.Deactivated)
                {
                    info = Properties.Resources.UI_Views_Settings_Page_PluginsPage_labelInfo_NoDetails_Text;
                }
            }

            // Public methods

            public override string ToString()
            {
                return PluginName;
            }

            // Public properties

            public string PluginEnabled
            {
                get
                {
                    // Returns an empty string for every row.
                    return "";
                }
            }

            public string PluginName
            {
                get
                {
                    // Options take precedence; for rows built from preferences the plugin field is
                    // null and is never read.
                    if (options != null)
                    {
                        return options.Name;
                    }
                    else
                    {
                        return plugin.Name;
                    }
                }
            }

            public string PluginVersion
            {
                get
                {
                    if (options != null)
                    {
                        return options.Version;
                    }
                    else
                    {
                        return plugin.Version;
                    }
                }
            }

            public string PluginInfoText
            {
                get
                {
                    return info;
                }
                set
                {
                    info = value;
                }
            }

            public Guid Id
            {
                get
                {
                    if (options != null)
                    {
                        return options.Id;
                    }
                    else
                    {
                        return plugin.Id;
                    }
                }
            }

            public string AssemblyName
            {
                get
                {
                    if (options != null)
                    {
                        return options.AssemblyName;
                    }
                    else
                    {
                        // The file name of the plugin assembly's CodeBase, the same form that new
                        // options entries store.
                        return Path.GetFileName(plugin.GetType().Assembly.CodeBase);
                    }
                }
            }

            public bool SystemPlugin
            {
                get
                {
                    // Rows from preferences are never system plugins; a loaded one is a system
                    // plugin only when its id equals one fixed Guid.
                    if (options != null)
                    {
                        return false;
                    }
                    else
                    {
                        if (Id == new Guid("f1e0c349-7a14-44e6-a86b-cbf6b0ad869e"))
                        {
                            return true;
                        }
                        return false;
                    }
                }
            }
            
            public static IComparer<PluginsPage_PluginInfo> NameComparer
            {
                get
                {
                    // Each call returns a new comparer instance.
                    return new PluginInfoNameComparer();
                }
            }

            // Private classes

            private class PluginInfoNameComparer : IComparer<PluginsPage_PluginInfo>
            {
                public int Compare(PluginsPage_PluginInfo x, PluginsPage_PluginInfo y)
                {
                    // Orders rows by PluginName with the culture-sensitive string.CompareTo.
                    return x.PluginName.CompareTo(y.PluginName);
                }
            }

            // Private fields

            private IPlugin plugin;
            private SystemPreferences.PluginOptionsInfo options;
            /// <summary>
            /// Every row starts with the checking-for-updates text until the worker or the options
            /// constructor replaces it.
            /// </summary>
            private string info = Properties.Resources.UI_Views_Settings_Page_PluginsPage_labelInfo_CheckingForUpdates_Text;
        }

        /// <summary>
        /// Adds the catalog status image to the details column, reading the shared dictionary under
        /// its lock; all other cells use the default provider.
        /// </summary>
        private class PluginListLabelProvider : TreeList.DefaultLabelProvider
        {
            public PluginListLabelProvider(IDictionary<PluginsPage_PluginInfo, PluginsPage_PluginCatalogDetails> pluginCatalogDetails)
            {
                this.pluginCatalogDetails = pluginCatalogDetails;
            }

            public override Image GetImage(object element, TreeList.Column column)
            {
                if (element is PluginsPage_PluginInfo && column.Id == "PluginInfoText")
                {
                    lock (pluginCatalogDetails)
                    {
                        if (pluginCatalogDetails.ContainsKey((PluginsPage_PluginInfo)element))
                        {
                            PluginsPage_PluginCatalogDetails catalogDetails = pluginCatalogDetails[(PluginsPage_PluginInfo)element];
                            return catalogDetails.StatusImage;
                        }
                    }
                }

                return base.GetImage(element, column);
            }
            
            private IDictionary<PluginsPage_PluginInfo, PluginsPage_PluginCatalogDetails> pluginCatalogDetails;
        }

        /// <summary>
        /// Shared across threads. Every read and write of the dictionary itself locks on this
        /// instance, while the worker fills in entry objects after taking its snapshot.
        /// </summary>
        private IDictionary<PluginsPage_PluginInfo, PluginsPage_PluginCatalogDetails> pluginCatalogDetails = new Dictionary<PluginsPage_PluginInfo, PluginsPage_PluginCatalogDetails>();

        #region Designer
        protected override void Dispose(bool disposing)
        {
            // Releases designer components before the base control.
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        //Designer
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelInstalledPlugins;
        private DravoVanSoftware.Common.Visuals.TreeList pluginsList;
        private DravoVanSoftware.Common.Visuals.ActionBanner bannerPluginDetails;
        private DravoVanSoftware.Common.Visuals.Button viewPluginCatalogButton;
        private System.Windows.Forms.Panel panelPluginDetail;
        private System.Windows.Forms.TableLayoutPanel topTableLayoutPanel;
        /// <summary>
        /// The details pane, whose button and link events the constructor routes to this page's
        /// handlers.
        /// </summary>
        private PluginsPage_DetailsPage detailsPage;

        /// <summary>
        /// Designer layout: a top row with the label and catalog button, the plugin list below it,
        /// and a bottom panel holding the banner and details pane. Sizes are for the base size of
        /// 396 by 350 and adjust through anchors.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelInstalledPlugins = new System.Windows.Forms.Label();
            this.pluginsList = new DravoVanSoftware.Common.Visuals.TreeList();
            this.bannerPluginDetails = new DravoVanSoftware.Common.Visuals.ActionBanner();
            this.viewPluginCatalogButton = new DravoVanSoftware.Common.Visuals.Button();
            this.panelPluginDetail = new System.Windows.Forms.Panel();
            this.detailsPage = new PluginsPage_DetailsPage();
            this.topTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.panelPluginDetail.SuspendLayout();
            this.topTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelInstalledPlugins
            // 
            this.labelInstalledPlugins.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInstalledPlugins.Location = new System.Drawing.Point(0, 4);
            this.labelInstalledPlugins.Margin = new System.Windows.Forms.Padding(0, 4, 3, 3);
            this.labelInstalledPlugins.Name = "labelInstalledPlugins";
            this.labelInstalledPlugins.Size = new System.Drawing.Size(223, 14);
            this.labelInstalledPlugins.TabIndex = 0;
            this.labelInstalledPlugins.Text = "Installed plugins:";
            // 
            // pluginsList
            // 
            this.pluginsList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pluginsList.BackColor = System.Drawing.Color.Transparent;
            this.pluginsList.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.FlatRaisedThin;
            this.pluginsList.CheckBoxes = true;
            this.pluginsList.DefaultIndent = 15;
            this.pluginsList.DefaultRowHeight = -1;
            this.pluginsList.HeaderRowHeight = 21;
            this.pluginsList.Location = new System.Drawing.Point(0, 26);
            this.pluginsList.MultiSelect = false;
            this.pluginsList.Name = "pluginsList";
            this.pluginsList.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.OnePlusExtraColumns;
            this.pluginsList.NumLockedColumns = 0;
            this.pluginsList.RowAlternatingColors = true;
            this.pluginsList.RowHotlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(51)))), ((int)(((byte)(94)))), ((int)(((byte)(168)))));
            this.pluginsList.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
            this.pluginsList.RowHotlightMouse = false;
            this.pluginsList.RowSelectedColor = System.Drawing.SystemColors.Highlight;
            this.pluginsList.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
            this.pluginsList.RowSeparatorLines = true;
            this.pluginsList.ShowLines = false;
            this.pluginsList.ShowPlusMinus = false;
            this.pluginsList.SimpleMultiSelect = false;
            this.pluginsList.Size = new System.Drawing.Size(396, 178);
            this.pluginsList.TabIndex = 2;
            // 
            // bannerPluginDetails
            // 
            this.bannerPluginDetails.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.bannerPluginDetails.BackColor = System.Drawing.Color.Transparent;
            this.bannerPluginDetails.HasMenuButton = false;
            this.bannerPluginDetails.Location = new System.Drawing.Point(0, 0);
            this.bannerPluginDetails.Margin = new System.Windows.Forms.Padding(0);
            this.bannerPluginDetails.Name = "bannerPluginDetails";
            this.bannerPluginDetails.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.bannerPluginDetails.Size = new System.Drawing.Size(396, 22);
            this.bannerPluginDetails.Style = DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle.Header;
            this.bannerPluginDetails.TabIndex = 3;
            this.bannerPluginDetails.Text = "Plugin Details";
            this.bannerPluginDetails.UseStyleFont = true;
            // 
            // viewPluginCatalogButton
            // 
            this.viewPluginCatalogButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.viewPluginCatalogButton.BackColor = System.Drawing.Color.Transparent;
            this.viewPluginCatalogButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.viewPluginCatalogButton.CenterImage = null;
            this.viewPluginCatalogButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.viewPluginCatalogButton.HyperlinkStyle = false;
            this.viewPluginCatalogButton.ImageMargin = 2;
            this.viewPluginCatalogButton.LeftImage = null;
            this.viewPluginCatalogButton.Location = new System.Drawing.Point(233, 0);
            this.viewPluginCatalogButton.Margin = new System.Windows.Forms.Padding(0);
            this.viewPluginCatalogButton.Name = "viewPluginCatalogButton";
            this.viewPluginCatalogButton.PushStyle = true;
            this.viewPluginCatalogButton.RightImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_Go;
            this.viewPluginCatalogButton.Size = new System.Drawing.Size(163, 23);
            this.viewPluginCatalogButton.TabIndex = 1;
            this.viewPluginCatalogButton.Text = "View Plugin Catalog";
            this.viewPluginCatalogButton.TextAlign = System.Drawing.StringAlignment.Near;
            this.viewPluginCatalogButton.TextLeftMargin = 2;
            this.viewPluginCatalogButton.TextRightMargin = 2;
            // 
            // panelPluginDetail
            // 
            this.panelPluginDetail.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelPluginDetail.Controls.Add(this.detailsPage);
            this.panelPluginDetail.Controls.Add(this.bannerPluginDetails);
            this.panelPluginDetail.Location = new System.Drawing.Point(0, 207);
            this.panelPluginDetail.Margin = new System.Windows.Forms.Padding(0);
            this.panelPluginDetail.Name = "panelPluginDetail";
            this.panelPluginDetail.Size = new System.Drawing.Size(396, 143);
            this.panelPluginDetail.TabIndex = 9;
            // 
            // detailsPage
            // 
            this.detailsPage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.detailsPage.Location = new System.Drawing.Point(0, 28);
            this.detailsPage.Margin = new System.Windows.Forms.Padding(0);
            this.detailsPage.Name = "detailsPage";
            this.detailsPage.Size = new System.Drawing.Size(396, 115);
            this.detailsPage.TabIndex = 4;
            // 
            // topTableLayoutPanel
            // 
            this.topTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.topTableLayoutPanel.ColumnCount = 2;
            this.topTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.topTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 170F));
            this.topTableLayoutPanel.Controls.Add(this.viewPluginCatalogButton, 1, 0);
            this.topTableLayoutPanel.Controls.Add(this.labelInstalledPlugins, 0, 0);
            this.topTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.topTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.topTableLayoutPanel.Name = "topTableLayoutPanel";
            this.topTableLayoutPanel.RowCount = 1;
            this.topTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.topTableLayoutPanel.Size = new System.Drawing.Size(396, 26);
            this.topTableLayoutPanel.TabIndex = 10;
            // 
            // PluginsPage
            // 
            this.Controls.Add(this.topTableLayoutPanel);
            this.Controls.Add(this.panelPluginDetail);
            this.Controls.Add(this.pluginsList);
            this.MaximumSize = new System.Drawing.Size(0, 600);
            this.MinimumSize = new System.Drawing.Size(300, 50);
            this.Name = "PluginsPage";
            this.Size = new System.Drawing.Size(396, 350);
            this.panelPluginDetail.ResumeLayout(false);
            this.topTableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
