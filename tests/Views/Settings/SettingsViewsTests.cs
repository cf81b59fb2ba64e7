/*
 * Tests drive the activity category, heart rate zone, plug-in and custom field settings pages by
 * calling their private handlers and setting their private fields by reflection, on a logbook the
 * test builds. The constructor assembles an application object without running its constructor,
 * gives it a trial license, preferences, the logbook and a configuration rooted in a per-test
 * temporary folder, and installs it as the current instance before any page is created. Message
 * dialogs the pages open are closed by AnsweringDialogs, which also counts them. Dispose removes
 * the temporary folder after the base scope is torn down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Fitness.CustomData;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Settings;
using DravoVanSoftware.SportTracks.IO.Installer;
using DravoVanSoftware.SportTracks.UI.Controls.CustomData;
using DravoVanSoftware.SportTracks.UI.Views.Categories.Page;
using DravoVanSoftware.SportTracks.UI.Views.LogbookProperties;
using DravoVanSoftware.SportTracks.UI.Views.Settings.Page;
using DravoVanSoftware.SportTracks.Util;
using Xunit;

using Application = DravoVanSoftware.SportTracks.Application;
using static DravoVanSoftware.Tests.Views.Settings.PrivateMembers;

namespace DravoVanSoftware.Tests.Views.Settings
{
    using TreeList = DravoVanSoftware.Common.Visuals.TreeList;

    /// <summary>
    /// The categories, settings and logbook properties views on a logbook made here, through the
    /// pages' own code, with the program's application in its trial state.
    /// </summary>
    [Collection("Application instance")]
    public class SettingsViewsTests : ApplicationInstanceScope
    {
        private readonly Application application;
        private readonly Logbook logbook;
        /// <summary>
        /// A fresh GUID per test instance keeps each test's temporary folder apart from every other
        /// run.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "settings-views-" + Guid.NewGuid().ToString("N"));

        public SettingsViewsTests()
        {
            ApplicationConfiguration.LoadConfiguration();
            logbook = new Logbook();
            Logbook.CreateDefaultActivityCategories(logbook);
            // GetUninitializedObject makes the object without calling any constructor, so every
            // field the pages read must be set below before SetInstance publishes it.
            application = (Application)FormatterServices.GetUninitializedObject(typeof(Application));
            // The constructor never ran, so the finalizer is suppressed rather than left to run on
            // a half-built object.
            GC.SuppressFinalize(application);
            SetField(application, "licenseStatus", new Licensing.LicenseInfo());
            SetField(application, "preferences", new SystemPreferences(ApplicationConfiguration.Instance));
            SetField(application, "logbook", logbook);
            SetField(application, "config", new TestConfiguration(folder));
            SetInstance(application);
        }

        public override void Dispose()
        {
            base.Dispose();
            // The folder exists only if something wrote into it, and the check keeps Delete from
            // throwing when nothing did; true removes its contents too.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        /// <summary>
        /// Runs the action while a timer closes each message dialog it opens with the answer;
        /// returns how many were closed.
        /// </summary>
        private static int AnsweringDialogs(Action action, DialogResult answer = DialogResult.OK)
        {
            int answered = 0;
            // A Windows Forms timer ticks on this thread's message loop, so a tick runs only while
            // something pumps messages, such as the loop of a modal dialog opened by the action.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                // The open forms are copied first, because setting DialogResult closes a modal
                // form and would change the collection being walked.
                foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
                {
                    if (form.Modal && form.Visible)
                    {
                        answered++;
                        // Setting DialogResult on a modal form closes it with that answer, which
                        // its ShowDialog call then returns.
                        form.DialogResult = answer;
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                // Stopping in finally keeps the timer from answering dialogs in later code, even
                // when the action throws.
                timer.Stop();
                timer.Dispose();
            }
            return answered;
        }

        /// <summary>
        /// A plug-ins page whose catalog holds one plug-in, Sample notes 1.0.0.0 with this id,
        /// and its details; info is that plug-in's row.
        /// </summary>
        private static PluginsPage PageListingSampleNotes(Guid id, PluginsPage_PluginCatalogDetails details, out object info)
        {
            PluginsPage page = new PluginsPage();
            // Reading Handle creates the page's window handle before any of its code runs.
            IntPtr handle = page.Handle;
            Type infoType = typeof(PluginsPage).GetNestedType("PluginsPage_PluginInfo", BindingFlags.NonPublic);
            SystemPreferences.PluginOptionsInfo options = new SystemPreferences.PluginOptionsInfo();
            options.Id = id;
            options.Name = "Sample notes";
            options.Version = "1.0.0.0";
            // The nested row type is not public, so it is built by reflection from the options,
            // with both public and non-public constructors allowed.
            info = Activator.CreateInstance(infoType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { options }, null);
            IDictionary catalog = Field<IDictionary>(page, "pluginCatalogDetails");
            // Clearing first leaves this plug-in as the catalog's only entry, whatever the page
            // put there itself.
            catalog.Clear();
            catalog.Add(info, details);
            return page;
        }

        private static void Validate(Control control)
        {
            // OnValidated is protected; invoking it raises the control's Validated event as if the
            // user had left it.
            typeof(Control).GetMethod("OnValidated", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void CategoriesAddACategoryAndAHeartRateZoneSetWhoseZoneRefusesALowAboveItsHigh()
        {
            ActivityCategoriesPage categories = new ActivityCategoriesPage();
            IActivityCategory root = logbook.ActivityCategories.First();
            int subcategories = root.SubCategories.Count;
            Field<TreeList>(categories, "categoriesTreeList").Selected = new object[] { root };
            Invoke(categories, "OnAddButtonClick", categories, EventArgs.Empty);
            Assert.Equal(subcategories + 1, root.SubCategories.Count);
            // The new subcategory is appended, so it sits at the old count.
            IActivityCategory added = root.SubCategories[subcategories];

            // An emptied name is reported and never stored; a typed one is.
            ActivityCategoryDetailsPage details = Field<ActivityCategoryDetailsPage>(categories, "activityCategoryDetailsPage");
            DravoVanSoftware.Common.Visuals.TextBox name = Field<DravoVanSoftware.Common.Visuals.TextBox>(details, "nameTextBox");
            string defaultName = added.Name;
            name.Text = "";
            Assert.NotNull(categories.Status);
            Assert.Equal(defaultName, added.Name);
            name.Text = "Trail running";
            Assert.Null(categories.Status);
            Assert.Equal("Trail running", added.Name);

            HeartRateZonesPage heartRate = new HeartRateZonesPage();
            int sets = logbook.HeartRateZones.Count;
            Invoke(heartRate, "OnAddButtonClick", heartRate, EventArgs.Empty);
            Assert.Equal(sets + 1, logbook.HeartRateZones.Count);
            IZoneCategory set = logbook.HeartRateZones[sets];

            ZoneCategoryDetailsPage zones = Field<ZoneCategoryDetailsPage>(heartRate, "zoneCategoryDetailsPage");
            // The zone picked is the first after index 0 whose bounds are both finite; for zones
            // (-inf,100], (100,120], (120,inf) this is index 1.
            int index = Enumerable.Range(0, set.Zones.Count).First(i => !float.IsInfinity(set.Zones[i].Low) && !float.IsInfinity(set.Zones[i].High) && i > 0);
            Field<TreeList>(zones, "zoneRangesTreeList").Selected = new object[] { set.Zones[index] };
            float low = set.Zones[index].Low, high = set.Zones[index].High;

            // With low 100 and high 120, a low of 125 is above the high: one dialog is shown and
            // the low stays 100.
            Assert.Equal(1, AnsweringDialogs(delegate { zones.SelectedZoneRangeFromValue = high + 5; }));
            Assert.Equal(low, set.Zones[index].Low);

            // A low of 101 is accepted without any dialog and stored.
            Assert.Equal(0, AnsweringDialogs(delegate { zones.SelectedZoneRangeFromValue = low + 1; }));
            Assert.Equal(low + 1, set.Zones[index].Low);
        }

        [Fact]
        public void CategoryOptionsOkTurnsOnAdvancedSpeedOptions()
        {
            ActivityCategoriesPage categories = new ActivityCategoriesPage();
            IActivityCategory category = logbook.ActivityCategories.First();
            Assert.False(category.UseAdvancedSpeedOptions);
            Field<TreeList>(categories, "categoriesTreeList").Selected = new object[] { category };
            ActivityCategoryDetailsPage details = Field<ActivityCategoryDetailsPage>(categories, "activityCategoryDetailsPage");

            // The options button opens one dialog, and answering it with OK turns the setting on.
            Assert.Equal(1, AnsweringDialogs(delegate { Invoke(details, "OnOptionsButtonClick", details, EventArgs.Empty); }));
            Assert.True(category.UseAdvancedSpeedOptions);
        }

        [Fact]
        public void PluginsPageFindsAnUpdateInTheCatalogAndInstallsItsPackage()
        {
            string source = SourceFile();
            // The stub is found relative to this source file's path at compile time, three folders
            // up from its directory.
            string stub = Path.Combine(Path.GetDirectoryName(source), "..", "..", "..", "stubs", "PluginCatalog", "plugincatalog.py");
            // Binding to port 0 makes the system pick a free port; the listener is stopped at once
            // so the stub can bind that port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            using (Process server = Process.Start(new ProcessStartInfo("python3", "\"" + stub + "\" --port " + port) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                try
                {
                    // Reading the stub's first line blocks until it has written something, so no
                    // query is sent before it has started.
                    server.StandardOutput.ReadLine();
                    // The query URL takes the locale as {0} and the plug-in id as {1}, pointed at
                    // the local stub.
                    SetField(ApplicationConfiguration.Instance, "pluginCatalogDetailQueryUrl", "http://127.0.0.1:" + port + "/plugin_info.php?locale={0}&guid={1}");
                    Guid id = new Guid("5d2c7a8e-4b1f-4c3a-9e6d-0f1a2b3c4d5e");

                    PluginsPage_PluginCatalogDetails details = new PluginsPage_PluginCatalogDetails();
                    PluginsPage page = PageListingSampleNotes(id, details, out object info);

                    // The catalog query runs on the test thread itself, so its results are in
                    // details before the asserts.
                    Invoke(page, "DoPluginCatalogQuery", Thread.CurrentThread);
                    Assert.Equal(PluginsPage_PluginCatalogDetails.QueryStatusType.Succeeded, details.QueryStatus);
                    Assert.True(details.HasUpdate);
                    Assert.Equal("1.1.0.0", details.UpdateVersion);
                    Assert.True(PluginInstallPackage.IsInstallPackage(details.UpdateUrl));

                    PluginInstallPackage installer = new PluginInstallPackage(details.UpdateUrl);
                    using (Ionic.Utils.Zip.ZipFile zip = installer.DownloadInstallPackage())
                    {
                        XmlDocument manifest = PluginInstallPackage.UnpackPluginXml(zip);
                        // Any dialog the install opens is answered OK.
                        AnsweringDialogs(delegate { Invoke(page, "Install", zip, manifest, installer); });
                    }
                    Assert.True(File.Exists(Path.Combine(PluginInstallPackage.InstalledPluginFolder(id), "plugin.xml")));
                }
                finally
                {
                    // The stub is killed in finally so it never outlives the test, even when an
                    // assert fails.
                    server.Kill();
                }
            }
        }

        [Fact]
        public void PluginsPageLeavesThePluginInstalledWhenItsUpdatePackageFailsToInstall()
        {
            Guid id = new Guid("5d2c7a8e-4b1f-4c3a-9e6d-0f1a2b3c4d5e");
            // The plug-in's folder is made first so the plug-in counts as already installed before
            // the update.
            Directory.CreateDirectory(PluginInstallPackage.InstalledPluginFolder(id));
            string package = Path.Combine(folder, "sample-notes.st3plugin");
            using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
            {
                // The manifest has no plug-in id, so the installer fails on it.
                zip.AddEntry("plugin.xml", "<plugin name=\"Sample notes\" version=\"1.1.0.0\" />");
                zip.Save(package);
            }

            PluginsPage_PluginCatalogDetails details = new PluginsPage_PluginCatalogDetails();
            details.HasUpdate = true;
            details.UpdateUrl = package;
            PluginsPage page = PageListingSampleNotes(id, details, out object info);
            Field<TreeList>(page, "pluginsList").Selected = new object[] { info };

            // The update is confirmed, then its install error is closed.
            Assert.Equal(2, AnsweringDialogs(delegate { Invoke(page, "OnUpdateButtonClicked", page, EventArgs.Empty); }, DialogResult.Yes));
            Assert.Empty(((SystemPreferences)application.SystemPreferences).PluginOptions);
        }

        [Fact]
        public void CustomFieldsAreRefusedInTheTrialAndNumberAndTextFieldsAreSetOnAnActivity()
        {
            // Handlers are registered before GetUIHandler is asked for one below.
            CustomDataTypeUIHandlers.RegisterUIHandlers();
            ICustomDataFieldObjectType activities = CustomDataFieldDefinitions.StandardObjectType(typeof(IActivity));
            CustomDataFieldsPage page = new CustomDataFieldsPage();
            TreeList tree = Field<TreeList>(page, "fieldsTreeList");

            // The trial's limit: the add button makes no field.
            tree.Selected = new object[] { activities };
            // In the trial the add button shows one dialog and adds no definition.
            Assert.Equal(1, AnsweringDialogs(delegate { Invoke(page, "OnAddButtonClick", page, EventArgs.Empty); }));
            Assert.Empty(logbook.CustomDataFieldDefinitions);

            // Fields are added straight through the logbook, since the trial page refuses them.
            ICustomDataFieldDefinition number = logbook.CustomDataFieldDefinitions.Add(activities,
                CustomDataFieldDefinitions.StandardDataType(CustomDataFieldDefinitions.StandardDataTypes.NumberDataTypeId), "Cadence goal");
            ICustomDataFieldDefinition text = logbook.CustomDataFieldDefinitions.Add(activities,
                CustomDataFieldDefinitions.StandardDataType(CustomDataFieldDefinitions.StandardDataTypes.TextDataTypeId), "Shoes");

            // An emptied name is reported and the field keeps its name.
            Invoke(page, "RefreshControlsAndSelectFieldDefinition", text);
            CustomDataFieldDetailsPage details = Field<CustomDataFieldDetailsPage>(page, "detailsPage");
            DravoVanSoftware.Common.Visuals.TextBox name = Field<DravoVanSoftware.Common.Visuals.TextBox>(details, "nameTextBox");
            name.Text = "";
            Assert.NotNull(page.Status);
            Assert.Equal("Shoes", text.Name);

            IActivity activity = logbook.Activities.Add(new DateTime(2026, 3, 14, 12, 0, 0, DateTimeKind.Utc));
            // 85.5.ToString() uses the current culture, so the text typed matches the decimal
            // separator the editor reads.
            foreach (KeyValuePair<ICustomDataFieldDefinition, string> typed in new Dictionary<ICustomDataFieldDefinition, string> { { number, 85.5.ToString() }, { text, "Trail shoes" } })
            {
                CustomDataTypeUI.IUIHandler handler = CustomDataTypeUI.Instance.GetUIHandler(typed.Key.DataType);
                Control editor = handler.CreateEditorControl(typed.Key);
                handler.SetEditorObject(typed.Key, editor, activity);
                editor.Text = typed.Value;
                // Raising Validated makes the editor write its text into the activity's custom
                // data value.
                Validate(editor);
            }
            Assert.Equal(85.5, activity.GetCustomDataValue(number));
            Assert.Equal("Trail shoes", activity.GetCustomDataValue(text));
        }
    
        /// <summary>
        /// CallerFilePath fills in the path of this source file at compile time, which SourceFile
        /// returns unchanged.
        /// </summary>
        private static string SourceFile([CallerFilePath] string source = "")
        {
            return source;
        }
    }
}
