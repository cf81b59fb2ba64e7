/*
 * Puts every folder of the configuration interface under one root given by the test. Common and
 * user data are the root itself, and plug-ins and web files go in subfolders. Nothing is created
 * on disk.
 */
using System.IO;

using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.Tests
{
    /// <summary>
    /// The program's data and plug-in folders, all under one folder of the test's own.
    /// </summary>
    internal class TestConfiguration : IApplicationConfigurationInfo
    {
        /// <summary>
        /// The root is used exactly as passed, so a relative root gives relative paths.
        /// </summary>
        private readonly string folder;

        public TestConfiguration(string folder)
        {
            this.folder = folder;
        }

        /// <summary>
        /// The common and user data folders are the same folder, so files from both land side by
        /// side.
        /// </summary>
        public string CommonDataFolder { get { return folder; } }
        public string CommonPluginsFolder { get { return Path.Combine(folder, "Plugins"); } }
        /// <summary>
        /// For example, a root of /tmp/x gives /tmp/x/Plugins/Data.
        /// </summary>
        public string CommonPluginsDataFolder { get { return Path.Combine(CommonPluginsFolder, "Data"); } }
        public string CommonPluginsInstalledFolder { get { return Path.Combine(CommonPluginsFolder, "Installed"); } }
        public string CommonWebFilesFolder { get { return Path.Combine(folder, "Web"); } }
        public string UserDataFolder { get { return folder; } }
        public string UserPluginsFolder { get { return Path.Combine(folder, "UserPlugins"); } }
        public string UserPluginsDataFolder { get { return Path.Combine(UserPluginsFolder, "Data"); } }
    }
}
