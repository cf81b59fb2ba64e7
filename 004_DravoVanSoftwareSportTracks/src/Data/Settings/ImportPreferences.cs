/*
 * Holds the import settings: the last folder used, the last import source type, the import window
 * size and the column setup of the file list. The constructor picks the starting folder in three
 * steps: the user's Personal folder first, then the configured default if it parses as an
 * Environment.SpecialFolder name, or else if it is an existing directory path. It then builds the
 * file-list preferences from ImportFileList's columns and default sort.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.SportTracks.Util;

using DravoVanSoftware.SportTracks.Plugin.Activities.Controls;

namespace DravoVanSoftware.SportTracks.Data.Settings
{
    class ImportPreferences
    {
        public enum ImportSourceType
        {
            Device,
            File,
            Other
        }

        /// <summary>
        /// The constructor always replaces this initial value.
        /// </summary>
        public String LastImportFolder = @"C:\";

        public bool ReadBryton = false;
        public ImportSourceType LastImportSourceType;

        public Size ImportWindowSize = new Size(720, 520);
        public ListPreferences FileList;

        public ImportPreferences(ApplicationConfiguration configuration, SystemPreferences preferences)
        {
            LastImportFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            String defaultImportFolder = configuration.DefaultImportFolder();
            if (defaultImportFolder != null && defaultImportFolder.Length > 0)
            {
                try
                {
                    // Enum.Parse throws for any text that is not a SpecialFolder member name, such
                    // as a plain path, which sends control to the catch.
                    LastImportFolder = Environment.GetFolderPath((Environment.SpecialFolder)Enum.Parse(typeof(Environment.SpecialFolder), defaultImportFolder));
                }
                catch
                {
                    // Maybe it just wasn't a special folder
					if (Directory.Exists(defaultImportFolder))
					{
						LastImportFolder = defaultImportFolder;
					}
                }
            }

            FileList = new ListPreferences(ImportFileList.AllColumnPreferences,
                ImportFileList.DefaultSortColumn, "");
            // The columns go into a new list, so adding or removing columns in FileList does not
            // change ImportFileList.DefaultColumnPreferences itself.
            List<ListColumnPreferences> columns = new List<ListColumnPreferences>(ImportFileList.DefaultColumnPreferences);
            FileList.Columns = columns;
        }
    }
}
