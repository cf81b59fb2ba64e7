/*
 * Installs every plug-in package listed beside the built program into a temporary plugins folder
 * and checks the result. The constructor builds an Application without running its constructor and
 * gives it a TestConfiguration rooted at a unique temporary folder through its private config
 * field. It then registers that object via SetInstance, so the installer's paths resolve under the
 * folder. The base Dispose runs first, and the override then removes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml;

using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.IO.Installer;
using Xunit;

using Application = DravoVanSoftware.SportTracks.Application;

namespace DravoVanSoftware.Tests.Plugins
{
    /// <summary>
    /// The plug-in packages the build puts beside the program (InstallPlugins/) install through the
    /// program's own installer into a plugins folder made here.
    /// </summary>
    [Collection("Application instance")]
    public class PackageInstallTests : ApplicationInstanceScope
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "package-install-" + Guid.NewGuid().ToString("N"));

        public PackageInstallTests()
        {
            // GetUninitializedObject skips Application's constructor; SuppressFinalize keeps the
            // finalizer from running on the partly built object.
            Application application = (Application)FormatterServices.GetUninitializedObject(typeof(Application));
            GC.SuppressFinalize(application);
            typeof(Application).GetField("config", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(application, new TestConfiguration(folder));
            SetInstance(application);
        }

        public override void Dispose()
        {
            base.Dispose();
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        [Fact]
        public void EveryListedPackageInstallsUnderItsPluginIdAndIsThenNotInstalledAgain()
        {
            // Uses the build configuration this test assembly was built in, so the packages are
            // read from the matching bin folder.
            string installPlugins = Path.Combine(RepositoryFolder(), "004_DravoVanSoftwareSportTracks", "bin",
                typeof(PackageInstallTests).Assembly.GetCustomAttribute<AssemblyConfigurationAttribute>().Configuration, "InstallPlugins");
            XmlDocument config = new XmlDocument();
            config.Load(Path.Combine(installPlugins, "install-plugins-config.xml"));
            XmlNodeList entries = config.DocumentElement.SelectNodes("plugin");
            Assert.Equal(3, entries.Count);

            foreach (XmlElement entry in entries)
            {
                Guid id = new Guid(entry.GetAttribute("id"));
                Version version = new Version(entry.GetAttribute("version"));
                string package = Path.Combine(installPlugins, entry.GetAttribute("file"));
                Assert.True(PluginInstallPackage.IsInstallPackage(package));
                // The folder is new for each test instance, so nothing yet counts as installed
                // before the first install.
                Assert.False(PluginInstallPackage.IsNewerPluginInstalled(id, version));

                Assert.True(new PluginInstallPackage(package).Install(true));

                // The manifest and the plug-in's DLLs stand at the top of Installed/<id>/, where
                // the plug-in manager finds them; the plug-in there answers to the package's id.
                string installed = PluginInstallPackage.InstalledPluginFolder(id);
                Assert.Equal(Path.Combine(folder, "Plugins", "Installed", id.ToString()), installed);
                Assert.True(File.Exists(Path.Combine(installed, "plugin.xml")));
                List<Guid> pluginIds = new List<Guid>();
                foreach (string dll in Directory.GetFiles(installed, "*.dll"))
                {
                    // Every non-abstract IPlugin type in every installed DLL is created, including
                    // types with non-public constructors via the true argument; exactly one must
                    // exist, and it must report the package's id.
                    foreach (Type type in Assembly.LoadFrom(dll).GetTypes())
                    {
                        if (typeof(IPlugin).IsAssignableFrom(type) && !type.IsAbstract)
                            pluginIds.Add(((IPlugin)Activator.CreateInstance(type, true)).Id);
                    }
                }
                Assert.Equal(new[] { id }, pluginIds);

                // The next start finds this version installed and leaves it.
                Assert.True(PluginInstallPackage.IsNewerPluginInstalled(id, version));
            }
        }

        /// <summary>
        /// CallerFilePath supplies this source file's path at build time; two levels up from
        /// tests/Plugins is the repository root.
        /// </summary>
        private static string RepositoryFolder([CallerFilePath] string path = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", ".."));
        }
    }
}
