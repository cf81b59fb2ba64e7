/*
 * Starts and runs the desktop program's single shared application object. `Main` creates the
 * instance and calls `Run`, which sets up logging, configuration folders, licensing, plugins,
 * preferences and the logbook, then shows the main window and blocks in the Windows Forms message
 * loop until that window closes. After that it saves preferences and unloads plugins. A named
 * semaphore shared by all processes started from the same executable path lets the code count
 * running copies. Plugin installation, the first load of plugins and the restart warning depend on
 * that count. Logbook replacement and update prompts can be requested from any thread, but they
 * are posted to the UI thread through the main window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data.Settings;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Controls.CustomData;
using DravoVanSoftware.SportTracks.UI.Forms;
using DravoVanSoftware.SportTracks.UI.Forms.Application;
using DravoVanSoftware.SportTracks.Events;
using DravoVanSoftware.SportTracks.IO;
using DravoVanSoftware.SportTracks.IO.Installer;
using DravoVanSoftware.SportTracks.Jobs;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks
{
    class Application : IApplication, System.ComponentModel.INotifyPropertyChanged
    {
        internal const string Namespace = "urn:uuid:D0EB2ED5-49B6-44e3-B13C-CF15BE7DD7DD";

        internal const string WebFilesSubfolder = "Web Files";
        internal const string ImagesSubfolder = "Images";
        internal const string ImportedSubfolder = "Imported";
        internal const string InstallPluginsSubfolder = "InstallPlugins";
        internal const string InstallPluginsConfigFilename = "install-plugins-config.xml";

        /// <summary>
        /// Cache for `ApplicationDataSubfolder`; it stays null until the property is first read.
        /// </summary>
        private static string appDataSubfolder = null;

        /// <summary>
        /// Relative folder path made of the company, product-name and version constants. Both the
        /// common and the per-user data folders in `AppConfiguration` are built on it.
        /// </summary>
        internal static string ApplicationDataSubfolder {
            get {
                if (appDataSubfolder == null)
                {
                    // For example, "DravoVanSoftware\SportTracks\3". The result is built on first
                    // use and reused after that.
                    appDataSubfolder = Path.Combine(ApplicationCompany, Path.Combine(ApplicationName, ApplicationVersion));
                }
                return appDataSubfolder;
            }
        }

        internal const string ApplicationTitle = ApplicationName;
        private const string ApplicationCompany = "DravoVanSoftware";
        private const string ApplicationName = "SportTracks";
        private const string ApplicationVersion = "3";
        internal const string Reg_Company = "DravoVan Software"; // Used for registry and event log
        internal const string Reg_ProductName = ApplicationName; // Used for registry and event log
        internal const string Reg_ProductVersion = ApplicationVersion; // Used for registry and event log
        internal const string LogFileName = "System.Log.txt";
        internal const string ApplicationConfigFileName = "app.config.xml";
        internal const string LicenseFile = "license.txt";

        internal const bool RequiresActivation = true;
        internal static DateTime Expiration = DateTime.MinValue;
        internal const int LicenseRevalidateFrequencyDays = 7; // must activate license at least once every 7 days

        internal const string LogbookExtension = "logbook3";
        internal const string PluginPackageExtension = "st3plugin";

        /// <summary>
        /// String constants for the property names raised through `PropertyChanged`; the literals
        /// "IsLicensed" and "Logbook" used further down match these values.
        /// </summary>
        public class PropertyName
        {
            public const string VisualTheme = "VisualTheme";
            public const string ActiveView = "ActiveView";
            public const string Logbook = "Logbook";
            public const string IsLicensed = "IsLicensed";
        }

        /// <summary>
        /// Windows Forms dialogs and the message loop need a single-threaded apartment. Start-up
        /// failures are shown in message boxes instead of escaping. For a
        /// `TypeInitializationException`, a second box shows the inner exception, because that
        /// holds the real cause of a failed static constructor.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try {
                instance = new Application();
                instance.Run();
            }
            catch (TypeInitializationException ex)
            {
                MessageBox.Show("Problem starting application: " + ex.ToString() + Environment.NewLine + ex.StackTrace);
                MessageBox.Show("Detailed exception info: " + ex.InnerException.ToString() + Environment.NewLine + ex.InnerException.StackTrace);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Problem starting application: " + ex.ToString() + Environment.NewLine + ex.StackTrace);
            }
        }

        #region Process management
        // Count running processes

        const int MAX_SEMAPHORE_COUNT = 10000; // large number is fine, we use it to get the count

        /// <summary>
        /// Gets the number of processes holding the shared semaphore, including this one, since the
        /// constructor already took a slot. Release returns the count before it was raised, and
        /// `WaitOne` takes the slot back right away. Example with two processes running: the count
        /// is 10000 - 2 = 9998, Release returns 9998, and the property returns 10000 - 9998 = 2. A
        /// result of 1 means no other copy is running.
        /// </summary>
        public int InstanceCount {
            get {
                int count = Application.Instance.semaphore.Release(); // we aren't counting ourself so don't subtract later
                Application.Instance.semaphore.WaitOne();
                return MAX_SEMAPHORE_COUNT - count;
            }
        }
        #endregion


        #region Monodevelop helpers
        // Used for determining if mono is running and tailoring UI to work better there.
        public static bool IsMonoRunning {
            // The type "Mono.Runtime" exists only when running on Mono, so a successful lookup
            // identifies that runtime.
            get {
                return Type.GetType ("Mono.Runtime") != null;
            }
        }

        /// <summary>
        /// P/Invoke into user32.dll. It is only callable on Windows, so both callers check the
        /// platform first.
        /// </summary>
        private class Win32
        {
            [DllImport("user32.dll", EntryPoint = "BringWindowToTop")]
            public static extern bool BringWindowToTop(IntPtr hWnd);
        }
        #endregion

        /// <summary>
        /// Builds a fresh `ActivityInfo` directly from the current analysis settings instead of
        /// asking `ActivityInfoCache`. It needs `Instance` and its preferences to exist, which
        /// holds only after `Run` has created them.
        /// </summary>
        public static ActivityInfo CreateNonCachedActivityInfo(IActivity activity) {
            return new ActivityInfo(activity, (AnalysisSettings)Instance.preferences.AnalysisSettings);
        }

        #region Fields
        /// <summary>
        /// Computes folder paths on demand. `Configuration` returns this object, and `Run` reads it
        /// before anything else.
        /// </summary>
        private IApplicationConfigurationInfo config = new AppConfiguration();
        /// <summary>
        /// Created in `Run` after plugins from the install folder are deployed. Until then, members
        /// that read preferences, such as `VisualTheme`, cannot be used.
        /// </summary>
        private DravoVanSoftware.SportTracks.Data.Settings.SystemPreferences preferences;
        private IDisplayOptions displayOptions = new DravoVanSoftware.SportTracks.Data.Options.DisplayOptions();
        private ApplicationLogbookPropertyChangeEvents logbookEvents;
        private PluginExtensions pluginExtensions = new PluginExtensions();

        /// <summary>
        /// Set once by `Main` before `Run`. Static helpers such as `InstallDeployedPlugins` reach
        /// the running object through `Instance`.
        /// </summary>
        private static Application instance;

        private MainWindow mainWindow;
        private DravoVanSoftware.SportTracks.Data.Logbook logbook;
        private Licensing.LicenseInfo licenseStatus = new Licensing.LicenseInfo();
        private SoftwareUpdater updater = new SoftwareUpdater();
        /// <summary>
        /// The named semaphore this process holds one slot of for its whole life; `InstanceCount`
        /// reads the running-process count from it.
        /// </summary>
        private Semaphore semaphore;
        #endregion

        #region Construction
        /// <summary>
        /// Runs before `Run`, so no configuration or logging is available yet. This is where the
        /// process reserves its slot in the shared semaphore.
        /// </summary>
        public Application()
        {
            // Make sure no 100-Continue is set (that causes connection to be deferred to first request)
            ServicePointManager.Expect100Continue = false;

            // Register all UI handlers
            CustomDataTypeUIHandlers.RegisterUIHandlers();

            logbookEvents = new ApplicationLogbookPropertyChangeEvents(this);

            // Track the number of running application instances.
            bool createdNew = false;
            
            // The semaphore name comes from the executable's full path with colons and backslashes
            // removed. For example, C:\Apps\X\run.exe becomes CAppsXrun.exe, so only copies
            // started from the same path count together.
            string fileLocation = Assembly.GetExecutingAssembly().Location;
            fileLocation = fileLocation.Replace(":", "").Replace("\\", "");

            // Initial and maximum count are both 10000. Whether this process created the semaphore
            // or opened an existing one, it then takes a slot below.
            semaphore = new Semaphore(MAX_SEMAPHORE_COUNT,
                                                  MAX_SEMAPHORE_COUNT,
                                                  fileLocation, out createdNew);
                                                  
            // Lowers the shared count by one for this process. `InstanceCount` relies on that
            // reduction to include this copy.
            semaphore.WaitOne();
        }

        /// <summary>
        /// Gives this process's slot back to the shared semaphore when the object is finalized.
        /// </summary>
        ~Application()
        {
            semaphore.Release();
        }
        #endregion

        #region Initialization and setup
        /// <summary>
        /// The start-up order matters. The log path must be set before anything logs, and
        /// visual-style settings must be applied before any window is created, or
        /// `SetCompatibleTextRenderingDefault` throws. The license is checked only after the data
        /// folder exists. Deployed plugins are installed before preferences load plugins. The main
        /// window is created only after the logbook load has been scheduled.
        /// </summary>
        private void Run()
        {
            // Ensure that log location is set
            Logger.LogFilePath = Path.Combine(Configuration.UserDataFolder, LogFileName);

            // Need to setup visual styles to get GlassUI and others to work properly
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

            // Enable emulation of IE10 mode for all sporttracks processes started as we are using it in our GoogleMaps plugin.
            RegistryKey regKey = null;
            // Writes a DWORD value named after the executable under the current user's
            // browser-emulation feature key. Any failure, such as a missing key that makes
            // `OpenSubKey` return null, is ignored, and start-up goes on. The key is closed in
            // every case.
            try
            {
                regKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION",true);
                regKey.SetValue("sporttracks.exe", 0x2711, RegistryValueKind.DWord);
            }
            catch { }
            finally
            {
                if (regKey != null)
                    regKey.Close();
            }

            // The folder creation below swallows errors, so a folder that cannot be created only
            // shows up later, when something tries to use it.
            ApplicationConfiguration.LoadConfiguration();

            // Ensure necessary folders are available
            if (!Directory.Exists(Configuration.UserDataFolder))
                try { Directory.CreateDirectory(Configuration.UserDataFolder); } catch { }
            if (!Directory.Exists(Configuration.UserPluginsFolder))
                try { Directory.CreateDirectory(Configuration.UserPluginsFolder); } catch { }
            if (!Directory.Exists(Configuration.UserPluginsDataFolder))
                try { Directory.CreateDirectory(Configuration.UserPluginsDataFolder); } catch { }

            // Now we can check license status, since data folder should be available.
            LicenseStatus = Licensing.CheckLicense();

            // Need to load plugins to install plugins, so let's install plugins if configured to do so
            InstallDeployedPlugins();

            // `Load` returns false when no saved preferences were found. In that case every plugin
            // is loaded here, with the flag set only when this is the sole running copy.
            preferences = new DravoVanSoftware.SportTracks.Data.Settings.SystemPreferences(ApplicationConfiguration.Instance);
            bool loadFromFile = preferences.Load(this);
            if (!loadFromFile)
            {
                // First time loading app, so load all plugins
                PluginManager.Instance.LoadPlugins(this, InstanceCount <= 1);
            }

            // Register event handling.
            // Register this after loading the settings, so UICulture doesn't get used before plugins are ready to receive it.
            preferences.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(preferences_PropertyChanged);
            // The main window does not exist yet at this point, so this call does nothing; the
            // culture is passed again once the window has been created.
            UICultureChanged(preferences.UICulture);


            // Installer package?
            if (InstallPlugins(Environment.GetCommandLineArgs()))
            {
                // We either could not install, or should close the app after installing
                return;
            }

            // Revalidate the license periodically, if needed
            if (this.licenseStatus.Status == Licensing.LicenseStatus.ValidLicense)
            {
                // Runs only for a license that is already valid; unlicensed and trial states skip
                // it.
                Licensing.RevalidateLicense(licenseStatus);
            }

            // Prompt user for license info if we are using the trial version
            if (!IsLicensed)
            {
                // Trial age in whole days, rounded. For example, with `MaxDaysUseTrial` of 30, an
                // install 30.4 days ago rounds to 30 and shows nothing, while 31 days shows the
                // trial splash. Choosing OK there opens the activation wizard on its purchase
                // page.
                TimeSpan elapsed = DateTime.Today - Licensing.InstallDate;
                int daysElapsed = (int)Math.Round(elapsed.TotalDays);
                if (daysElapsed > Licensing.MaxDaysUseTrial)
                {
                    TrialSplashScreen trialSplash = new TrialSplashScreen();
                    trialSplash.ThemeChanged(this.VisualTheme);
                    if (trialSplash.ShowDialog() == DialogResult.OK)
                    {
                        // Open activation window
                        LicenseActivationWizard form = new LicenseActivationWizard();
                        form.ThemeChanged(this.VisualTheme);
                        form.GoToBuyNowPage();
                        form.ShowDialog();
                    }
                }
            }

            // Load the logbook
            bool logbookFound = OpenLogbook();
            // `OpenLogbook` returns false only when there was nothing to open. In that case a
            // silent job creates a new logbook in the configured data folder.
            if (!logbookFound)
            {
                JobOptions options = new JobOptions(JobOptions.RunModeType.ForegroundSilent);
                JobManager.Instance.ScheduleJob(new CreateNewLogbook(preferences.DataFileSettings.DataFolder, true), options, false);
            }

            // Create main window
            mainWindow = new MainWindow();
            // Passes the window's Shown event on to `MainWindowShown` subscribers, keeping the
            // original sender.
            mainWindow.Shown += (sender, e) =>
            {
                if (MainWindowShown != null)
                    MainWindowShown(sender, e);
            };

            // Update visuals
            UICultureChanged(preferences.UICulture);
            // This is the first point where `mainWindow` exists. The culture, license status,
            // default view and theme are pushed to it here, before the message loop starts.
            mainWindow.LicenseStatus = this.licenseStatus;
            mainWindow.GoToView(ViewManager.Instance.GetViewById(ViewManager.Instance.DefaultViewId), null);
            ThemeChanged(preferences.VisualTheme);

            // Now that we've loaded part of the UI, run any checks that will update the UI too.
            this.SoftwareUpdater.CheckForUpdates(preferences);

            // Start the app
            if (IsMonoRunning) {
                // On Mono, an exception that escapes the message loop is swallowed, so the
                // shutdown steps below still run. On other runtimes it propagates to `Main`.
                try {
                    System.Windows.Forms.Application.Run (mainWindow); 
                } catch (Exception) {
                    
                }
            } else {
                System.Windows.Forms.Application.Run(mainWindow);
            }

            // Reached only after the main window has closed and the message loop has ended.
            preferences.Save();
            PluginManager.Instance.UnloadPlugins();
        }
        #endregion

        #region Software Update
        delegate void PromptToUpdateCallback(SoftwareUpdater.UpdateInfo updateInfo);
        /// <summary>
        /// Can be called from a background thread. The prompt is posted to the UI thread, so the
        /// main window's handle must already exist.
        /// </summary>
        internal void PromptToUpdate(SoftwareUpdater.UpdateInfo updateInfo)
        {
            mainWindow.BeginInvoke(new PromptToUpdateCallback(DoPromptToUpdate), new object[] { updateInfo });
        }
        /// <summary>
        /// Runs on the UI thread. On Yes, a non-empty info URL opens in the built-in browser view,
        /// and a non-empty install URL is navigated in a new `WebBrowser` control. On No, nothing
        /// happens.
        /// </summary>
        private void DoPromptToUpdate(SoftwareUpdater.UpdateInfo updateInfo)
        {
            DialogResult result = 
                MessageDialog.Show(String.Format(Properties.Resources.Application_NewerVersion_Text, ApplicationName),
                String.Format(Properties.Resources.Application_Updater_Title, ApplicationName),
                MessageBoxButtons.YesNo);

            if (result == DialogResult.Yes)
            {
                // Launch infoUrl so user can see new things and install from there

                if (updateInfo.InfoUrl.Length > 0)
                {
                    ShowView(StandardViewIds.Browser, updateInfo.InfoUrl);
                }

                if(updateInfo.InstallUrl.Length > 0)
                {
                    System.Windows.Forms.WebBrowser webBrowser = new WebBrowser();
                    webBrowser.Navigate(updateInfo.InstallUrl);
                }
            }
        }
        #endregion

        #region Selection / Logbook Management
        delegate void SetLogbookCallback(DravoVanSoftware.SportTracks.Data.Logbook logbook);
        /// <summary>
        /// A null logbook clears the current one. Only a logbook that already has a file on disk is
        /// added to the recently used list. The actual swap is posted to the UI thread.
        /// </summary>
        internal void SetLogbook(DravoVanSoftware.SportTracks.Data.Logbook logbook)
        {
            // Record sucessful load in MRU
            if (logbook != null && !logbook.Unsaved)
            {
                preferences.AddFilenameToLogbookMru(logbook.FileLocation);
            }

            // Actual logbook update needs to be done from the UI thread.
            mainWindow.BeginInvoke(new SetLogbookCallback(DoSetLogbook), new object[] { logbook });
        }

        delegate void BringWindowToTopCallback(IntPtr hWnd);

        /// <summary>
        /// Does nothing on Unix, where user32.dll is not available.
        /// </summary>
        public void DoBringWindowToTop(IntPtr hWnd)
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix)
                Win32.BringWindowToTop(hWnd);
        }

        internal void BringWindowToTop(IntPtr hWnd)
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix)
                Win32.BringWindowToTop(hWnd);
        }

        /// <summary>
        /// Needs a non-null `logbook`. The filter pairs the logbook extension with an all-files
        /// entry. If the logbook already has a location, the dialog starts at that file; otherwise
        /// it starts in the data folder. `FileLocation` changes only when the user confirms. The
        /// return value tells whether a name was chosen.
        /// </summary>
        internal bool PromptForLogbookSaveName()
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = String.Format(Properties.Resources.Actions_OtherTasks_OpenLogbookAction_FileOpenFilter_Logbook, ApplicationName)
                    + "(*"+LogbookExtension+")|*."+LogbookExtension+"|"
                    + Properties.Resources.Actions_OtherTasks_OpenLogbookAction_FileOpenFilter_All + "|*.*";
            dlg.AddExtension = true;
            dlg.DefaultExt = LogbookExtension;
            dlg.Title = Properties.Resources.Application_SaveNewLogbookTitle;

            // If no name for logbook yet, use data folder
            if (logbook.FileLocation.Length > 0)
            {
                dlg.FileName = logbook.FileLocation;
                dlg.InitialDirectory = Path.GetDirectoryName(logbook.FileLocation);
            }
            else
            {
                dlg.InitialDirectory = preferences.DataFileSettings.DataFolder;
            }

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // Set new name
                logbook.FileLocation = dlg.FileName;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when the caller may go on, for example to close the logbook, and false when
        /// the user cancelled. With `forceNoPrompt` set, no confirmation is asked, although a
        /// never-saved logbook still goes through the file-name dialog. A null logbook returns true
        /// straight away.
        /// </summary>
        internal bool SaveLogbook(bool forceNoPrompt)
        {
            if (logbook != null)
            {
                // A logbook already on disk is saved when forced or modified. A never-saved
                // logbook has this value overwritten by the user's answer below.
                bool needSave = forceNoPrompt || logbook.Modified;
                // For a logbook that was never saved: Cancel stops everything, and Yes requires
                // picking a file name. No discards the save, yet `Modified` is still cleared and
                // the method returns true.
                if (logbook.Unsaved)
                {
                    DialogResult result = DialogResult.Yes; // Assume yes if no prompt
                    if (!forceNoPrompt)
                    {
                        result = MessageDialog.Show(
                            Properties.Resources.Application_ConfirmLogbookSave_Text,
                            Properties.Resources.Application_ConfirmLogbookSave_Title,
                            MessageBoxButtons.YesNoCancel);
                    }

                    if (result == DialogResult.Cancel)
                    {
                        return false;
                    }
                    else if (result == DialogResult.Yes)
                    {
                        // Cancel out if name is not specified.
                        if (PromptForLogbookSaveName())
                        {
                            needSave = true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        needSave = false;
                    }
                }
                else
                {
                    // No data changed, no need to save (unless we've already confirmed that we want to save above, due to lack of location)
                    if (needSave && !forceNoPrompt && preferences.DataFileSettings.PromptToSave)
                    {
                        // Asked only when there is something to save, the caller did not force it,
                        // and the preference asks for confirmation. No skips the save but still
                        // returns true.
                        DialogResult result = MessageDialog.Show(
                            Properties.Resources.Application_ConfirmLogbookSave_Text,
                            Properties.Resources.Application_ConfirmLogbookSave_Title,
                            MessageBoxButtons.YesNoCancel);

                        if (result == DialogResult.Cancel)
                        {
                            return false;
                        }
                        needSave = (result == DialogResult.Yes);
                    }
                }

                // The backup is made before the save. If the backup fails, OK goes ahead with
                // saving without it, and Cancel aborts.
                if (needSave)
                {
                    try
                    {
                        LogbookIO.Backup(preferences.DataFileSettings.BackupFolder, logbook, preferences.DataFileSettings.NumBackupCopies);
                    }
                    catch (Exception ex)
                    {
                        if (MessageDialog.Show(Properties.Resources.Application_BackupError_Text + System.Environment.NewLine + System.Environment.NewLine + ex.Message, Properties.Resources.Application_SaveError_Title, MessageBoxButtons.OKCancel, MessageBoxIcon.Error) == DialogResult.Cancel)
                        {
                            return false;
                        }
                    }

                    // Retries until a save succeeds. After a failure, OK asks for a new file name
                    // and tries again, while Cancel, or cancelling the name dialog, returns false
                    // with `Modified` left unchanged.
                    while (needSave)
                    {
                        try
                        {
                            // Handlers of the before-save event run first. The cached activity
                            // info is then discarded and memory is collected, so the write starts
                            // with less memory in use.
                            logbook.FireBeforeSave();
                            ActivityInfoCache.Instance.ClearAllInfo();
                            GC.Collect(); // Garbage collect all the dirty activity stuff before saving to a file, which can tend to use extra memory
                            LogbookIO.Save(logbook);
                            preferences.AddFilenameToLogbookMru(logbook.FileLocation);
                            needSave = false;
                        }
                        catch (Exception ex)
                        {
                            if (MessageDialog.Show(Properties.Resources.Application_SaveError_Text + System.Environment.NewLine + System.Environment.NewLine + ex.Message, Properties.Resources.Application_SaveError_Title, MessageBoxButtons.OKCancel, MessageBoxIcon.Error) == DialogResult.Cancel)
                            {
                                return false;
                            }

                            if (!PromptForLogbookSaveName())
                                return false;
                        }
                    }
                }
                // Reached on every path that did not return false, including the ones where
                // nothing was written.
                logbook.Modified = false;
            }
            return true;
        }

        /// <summary>
        /// The logbook is cleared only when `SaveLogbook` reports that it may proceed.
        /// </summary>
        internal bool CloseLogbook()
        {
            if (SaveLogbook(false))
            {
                SetLogbook(null);
                return true;
            }
            return false;
        }
        #endregion

        #region Properties
        internal SoftwareUpdater SoftwareUpdater
        {
            get
            {
                return updater;
            }
        }

        public static Application Instance
        {
            get
            {
                return instance;
            }
        }

        public MainWindow MainWindow
        {
            get
            {
                return mainWindow;
            }
        }

        public ApplicationLogbookPropertyChangeEvents LogbookEvents
        {
            get
            {
                return logbookEvents;
            }
        }
        #endregion

        #region Visuals Changed
        private void UICultureChanged(System.Globalization.CultureInfo culture)
        {
            if (mainWindow != null)
            {
                mainWindow.UICultureChanged(System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        private void ThemeChanged(ITheme visualTheme)
        {
            mainWindow.ThemeChanged(visualTheme);
            MessageDialog.ThemeChanged(visualTheme);
            JobManager.Instance.ThemeChanged(visualTheme);
        }
        #endregion

        public DravoVanSoftware.SportTracks.Data.Logbook STLogbook
        {
            get
            {
                return this.logbook;
            }
        }
        /// <summary>
        /// Write-only. Readers use `IsLicensed` and `LicenseId`, which read the field. The main
        /// window is updated only if it already exists, and exceptions thrown by `PropertyChanged`
        /// subscribers are swallowed.
        /// </summary>
        internal Licensing.LicenseInfo LicenseStatus
        {
            set
            {
                this.licenseStatus = value;
                if(this.MainWindow != null)
                    this.MainWindow.LicenseStatus = value;

                try 
                {
                    this.OnPropertyChanged("IsLicensed");
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns true as soon as a load job is scheduled, not when the load succeeds; the job
        /// runs with a progress dialog that closes itself when it finishes.
        /// </summary>
        private bool OpenLogbook()
        {
            String filenameToOpen = null;

            // A logbook file given on the command line takes precedence
            String[] args = Environment.GetCommandLineArgs();
            // `GetCommandLineArgs` puts the program path first, so a length of two means exactly
            // one argument. It is used only if it names an existing file after conversion to its
            // long path form.
            if (args.Length == 2)
            {
                String longPath = PathUtils.GetLongPathName(args[1]);
                if (File.Exists(longPath))
                {
                    filenameToOpen = longPath;
                }
            }
            
            // Get the last used logbook from the MRU list.
            if (filenameToOpen == null && preferences.LogbookMru.Count > 0)
            {
                // When no usable argument is given, the first entry of the recently used list is
                // opened. With an empty list, nothing is opened.
                filenameToOpen = preferences.LogbookMru[0];
            }

            if (filenameToOpen != null)
            {
                JobOptions options = new JobOptions(JobOptions.RunModeType.ForegroundProgressDialog);
                options.CloseOnFinishOk = true;
                JobManager.Instance.ScheduleJob(new LoadLogbook(filenameToOpen), options, false);
                return true;
            }
            return false;
        }

        #region Implementation: IApplication
        Form IApplication.MainWindow { get { return mainWindow; } }
        
        /// <summary>
        /// The view is looked up by id and shown with the given bookmark; the browser view gets a
        /// URL this way in `DoPromptToUpdate`.
        /// </summary>
        public void ShowView(Guid viewId, string bookmark)
        {
            mainWindow.GoToView(ViewManager.Instance.GetViewById(viewId), bookmark);
        }

        public IView ActiveView
        {
            get
            {
                return mainWindow.ActiveView;
            }
        }

        public ICalendar Calendar
        {
            get { return mainWindow.Calendar; }
        }

        public DravoVanSoftware.Common.Data.Fitness.ILogbook Logbook
        {
            get
            {
                return logbook;
            }
        }

        public IApplicationConfigurationInfo Configuration
        {
            get
            {
                return config;
            }
        }

        public ISystemPreferences SystemPreferences
        {
            get
            {
                return preferences;
            }
        }

        public IDisplayOptions DisplayOptions
        {
            get
            {
                return displayOptions;
            }
        }

        /// <summary>
        /// Reads through the static `Instance`, so it requires preferences to have been created in
        /// `Run`.
        /// </summary>
        public ITheme VisualTheme
        {
            get
            {
                return Instance.preferences.VisualTheme;
            }
        }

        public IPluginExtensions PluginExtensions
        {
            get { return pluginExtensions; }
        }

        /// <summary>
        /// Only an activated license counts, so a trial or expired state returns false.
        /// </summary>
        public bool IsLicensed
        {
            get
            {
                return this.licenseStatus.IsActivated;
            }
        }

        /// <summary>
        /// Returns null unless the license is activated; otherwise returns its invoice id.
        /// </summary>
        public string LicenseId
        {
            get
            {
                if (!this.licenseStatus.IsActivated)
                    return null;
                return this.licenseStatus.InvoiceId;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event on the calling thread, which may be a worker thread when called from
        /// `LicenseStatus`.
        /// </summary>
        internal void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raised once the main window's own Shown event fires, through the handler attached in
        /// `Run`.
        /// </summary>
        public event EventHandler MainWindowShown;

        #endregion

        #region Misc

        /// <summary>
        /// Runs on the UI thread via `SetLogbook`. It replaces the logbook and re-targets the
        /// property-change forwarding, with null detaching it. It then applies each sharing
        /// connector's per-logbook enabled flag, raises `Logbook`, and queues the activity-info
        /// precalculation on the thread pool.
        /// </summary>
        private void DoSetLogbook(DravoVanSoftware.SportTracks.Data.Logbook logbook)
        {
            this.logbook = logbook;
            logbookEvents.SetLogbookEvents(this.logbook != null ? this.logbook.Events : null);

            if (logbook != null)
            {
                foreach (ISharingServiceConnector connector in SharingServiceConnectorManager.Instance.AllSharingServiceConnectors)
                {
                    connector.SetEnabled(logbook, logbook.GetSharingEnabled(connector.Id));
                }
            }
            OnPropertyChanged("Logbook");
            ThreadPool.QueueUserWorkItem(new WaitCallback(LoadAllActivityInfo));
        }

        /// <summary>
        /// Runs on a thread-pool thread. The logbook field is read once into a local, and its
        /// activities are copied under a lock on it, so the loop works on a fixed list even if
        /// another logbook is set meanwhile.
        /// </summary>
        private void LoadAllActivityInfo(object state)
        {
            List<IActivity> activities = new List<IActivity>();
            DravoVanSoftware.SportTracks.Data.Logbook current = logbook;
            if (current != null)
            {
                lock (current)
                {
                    activities.AddRange(current.Activities);
                }
            }

            // Drops info computed for any earlier logbook before filling the cache again.
            ActivityInfoCache.Instance.ClearAllInfo();

            Trace.WriteLine("Start calculating info for " + activities.Count + " activities.");
            DateTime startTime = DateTime.Now;
            foreach (IActivity activity in activities)
            {
                // Reading distance, time and lap details makes the cache compute and keep them;
                // the values themselves are discarded.
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                double dummy = info.DistanceMeters;
                TimeSpan time = info.Time;
                var laps = info.RecordedLapDetailInfo;
            }
            Trace.WriteLine("Calculating info for " + activities.Count + " activities in " + (DateTime.Now-startTime).TotalSeconds + " seconds.");
            GC.Collect(); // Garbage collect all the dirty activity stuff from the load, which can tend to use extra memory
        }
        #endregion
        #region Stuff
        /// <summary>
        /// Installs plugins staged in the InstallPlugins folder under the registered install
        /// folder. Nothing happens while another copy is running. Each `plugin` element below the
        /// root gives an id, a version and a file name. Elements with a malformed id or version, an
        /// empty file name, a file that is not an install package, or a newer version already
        /// installed are skipped. Invalid XML skips all of them.
        /// </summary>
        private static void InstallDeployedPlugins()
        {
            if (Instance.InstanceCount > 1)
                return; // Do not install while other instances are running, since a plugin might be reloaded while using it. 

            var pluginsToInstall = new List<String>();
            String deploymentFolder = RegistryHelper.InstallFolder;
            if (deploymentFolder != null && deploymentFolder.Length > 0)
            {
                String installPluginsFolder = Path.Combine(deploymentFolder, InstallPluginsSubfolder);
                String installPluginsConfigFile = Path.Combine(installPluginsFolder, InstallPluginsConfigFilename);
                if (Directory.Exists(installPluginsFolder)
                    && File.Exists(installPluginsConfigFile))
                {
                    try
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        // With no resolver, loading the configuration does not fetch external
                        // resources referenced by the XML.
                        xmlDoc.XmlResolver = null;
                        xmlDoc.Load(installPluginsConfigFile);
                        foreach (XmlElement pluginNode in
                            xmlDoc.DocumentElement.SelectNodes("plugin"))
                        {
                            // Found a plugin to install
                            try
                            {
                                Guid id = new Guid(pluginNode.GetAttribute("id"));
                                Version version = new Version(pluginNode.GetAttribute("version"));
                                String filename = pluginNode.GetAttribute("file");
                                if (filename.Length == 0)
                                    continue;
                                String path = Path.Combine(installPluginsFolder, filename);
                                if (!PluginInstallPackage.IsInstallPackage(path))
                                    continue;
                                if (!PluginInstallPackage.IsNewerPluginInstalled(id, version))
                                {
                                    // Newer version not installed, so install this one
                                    pluginsToInstall.Add(path); // Note: Must do actual install outside of try/catch block, since it will otherwise cause user-visible error to pop up.
                                }

                            }
                            catch
                            {
                                // Ignore
                            }
                        }
                    }
                    catch
                    {
                        // Invalid XML. Ignore
                    }
                }
            }
            // Each install runs separately. A failure is logged and the next package is still
            // tried.
            foreach (String path in pluginsToInstall)
            {
                PluginInstallPackage pip = new PluginInstallPackage(path);
                try
                {
                    pip.Install(true);
                }
                catch (System.Exception ex)
                {
                    Logger.GetLogger(typeof(PluginInstallPackage)).Error(ex);
                }
            }
        }

        /// <summary>
        /// Looks at every command-line argument, the program path included, and installs each one
        /// that is an install package. Errors are shown per package. Returns true when any argument
        /// was a package, even if every install failed; `Run` then returns without opening the main
        /// window.
        /// </summary>
        private static bool InstallPlugins(String[] args)
        {
            IList<String> pluginsToInstall = new List<String>();
            foreach (String arg in args)
            {
                // Is it an installer package?
                if (PluginInstallPackage.IsInstallPackage(arg))
                {
                    pluginsToInstall.Add(arg);
                }
            }

            // Install plugins
            int installCount = 0;
            foreach (String path in pluginsToInstall)
            {
                PluginInstallPackage pip = new PluginInstallPackage(path);
                try
                {
                    if (pip.Install(true))
                        installCount++;
                }
                catch (PluginInstallPackage.InstallException ex)
                {
                    MessageBox.Show(ex.Message, Properties.Resources.UI_Views_Settings_Page_PluginsPage_Error_InstallException_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Properties.Resources.UI_Views_Settings_Page_PluginsPage_Error_InstallException_Text + Environment.NewLine + Environment.NewLine + ex.Message, Properties.Resources.UI_Views_Settings_Page_PluginsPage_Error_InstallException_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            // The success message appears only if at least one install succeeded. It asks for a
            // restart when other copies are running, since they still have the old plugins loaded.
            if (installCount > 0)
            {
                string message = Properties.Resources.UI_Views_Settings_Page_PluginsPage_Message_InstallOK_Text;
                if (Application.Instance.InstanceCount > 1)
                {
                    message = message + Environment.NewLine + Environment.NewLine
                        + String.Format(Properties.Resources.UI_Views_Settings_Page_PluginsPage_Warning_Restart_Text, Application.ApplicationTitle);
                }
                MessageBox.Show(message, Properties.Resources.UI_Views_Settings_Page_PluginsPage_Message_InstallOK_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            return pluginsToInstall.Count > 0;
        }

        /// <summary>
        /// Only `UICulture` and `VisualTheme` changes are acted on; all other preference changes
        /// are ignored here.
        /// </summary>
        private void preferences_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "UICulture")
            {
                UICultureChanged(preferences.UICulture);
            }
            else if (e.PropertyName == "VisualTheme")
            {
                ThemeChanged(preferences.VisualTheme);
            }
        }
        #endregion

        /// <summary>
        /// Every path is built again on each read. The common folders sit below the shared
        /// application-data location, and the user folders below the local application data folder,
        /// both ending in `ApplicationDataSubfolder`.
        /// </summary>
        private class AppConfiguration : IApplicationConfigurationInfo
        {
            public string CommonDataFolder
            {
                get
                {
                    return Path.Combine(
                        EnvironmentSettings.CommonApplicationDataFolderPath,
                        ApplicationDataSubfolder);
                }
            }

            public string CommonPluginsFolder
            {
                get
                {
                    return Path.Combine(CommonDataFolder, "Plugins");
                }
            }

            public string CommonPluginsDataFolder
            {
                get
                {
                    return Path.Combine(CommonPluginsFolder, "Data");
                }
            }

            /// <summary>
            /// Sits next to Data below the common Plugins folder, for example the common data
            /// folder followed by Plugins\Installed.
            /// </summary>
            public string CommonPluginsInstalledFolder
            {
                get
                {
                    return Path.Combine(CommonPluginsFolder, "Installed");
                }
            }

            public string CommonWebFilesFolder
            {
                get { return Path.Combine(CommonDataFolder, WebFilesSubfolder); }
            }

            public string UserDataFolder
            {
                get
                {
                    // For example, the local application data folder followed by
                    // DravoVanSoftware\SportTracks\3. Plugin and plugin-data folders are nested
                    // below it as Plugins and Plugins\Data.
                    return Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                        ApplicationDataSubfolder);
                }
            }

            /// <summary>
            /// `Run` creates this folder and its Data child at start-up if they are missing.
            /// </summary>
            public string UserPluginsFolder
            {
                get
                {
                    return Path.Combine(UserDataFolder, "Plugins");
                }
            }

            public string UserPluginsDataFolder
            {
                get
                {
                    return Path.Combine(UserPluginsFolder, "Data");
                }
            }
        }
    }
}
