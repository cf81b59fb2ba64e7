/*
 * Resolves a shared application-data folder path, preferring a non-empty configured setting and
 * otherwise using the operating system's common application data folder.
 */
using System;
using System.Xml.Serialization;
using DravoVanSoftware.SportTracks.Data.Settings;

namespace DravoVanSoftware.SportTracks
{
    internal class EnvironmentSettings
    {
        /// <summary>
        /// Nothing is cached here; the setting is read again on every access.
        /// </summary>
        public static string CommonApplicationDataFolderPath
        {
            get
            {
                // An empty string is treated like null, so a blank setting also falls back to the
                // system folder.
                if (Properties.Settings.Default.EnvironmentSettings_CommonApplicationDataFolderPath != null &&
                    Properties.Settings.Default.EnvironmentSettings_CommonApplicationDataFolderPath.Length > 0)
                {
                    return Properties.Settings.Default.EnvironmentSettings_CommonApplicationDataFolderPath;
                }
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            }
        }

    }
}
