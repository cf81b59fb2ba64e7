/*
 * Imports a fitlog XML file by deserializing it as a version 3 workbook, then version 2, then
 * version 1, and handing the first workbook that reads to the importer for that version. Each
 * importer also receives the open logbook's equipment and activity categories. Id, Name,
 * FileExtension and Image describe the importer to the host.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using System.Xml;
using System.Xml.Serialization;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.Common.Visuals.Fitness;

using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Xml;
using DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.FitnessLogbook;

using DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.FitnessLogbook.v1;
using DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.FitnessLogbook.v2;
using DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.FitnessLogbook.v3;
using v1FitnessWorkbook = DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.FitnessLogbook.v1.FitnessWorkbook;
using v2FitnessWorkbook = DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.FitnessLogbook.v2.FitnessWorkbook;
using v3FitnessWorkbook = DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.FitnessLogbook.v3.FitnessWorkbook;

namespace DravoVanSoftware.SportTracks.IO.Import
{
    class FileImporter_FITLOG : IFileImporter
    {
        #region IFileImporter Members

        /// <summary>
        /// A new Guid is built from the same fixed string on every call, so the identifier never
        /// varies.
        /// </summary>
        public Guid Id
        {
            get
            {
                return new Guid( "22029f33-8782-4cb8-9db0-7b535de950d8" );
            }
        }            

        public string Name
        {
            get
            {
                return "Fitness Logbook"; //$NON-NLS-1$
            }
        }

        public string FileExtension
        {
            get
            {
                return "fitlog"; //$NON-NLS-1$
            }
        }

        public Image Image
        {
            get
            {
                return Properties.Resources.Image_24_FileFITLOG;
            }
        }

        /// <summary>
        /// The configuration string is used directly as the path of the file to read.
        /// </summary>
        public bool Import(string configuration, IJobMonitor monitor, IImportResults importResults)
        {
             string filePath = configuration;
            
            // These empty lists stand in when no logbook is open, so the version importers always
            // receive non-null collections.
            IEnumerable<IEquipmentItem> existingEquipment = new List<IEquipmentItem>();
            IEnumerable<IActivityCategory> existingActivityCategories = new List<IActivityCategory>();
            if (Application.Instance.Logbook != null)
            {
                existingActivityCategories = Application.Instance.Logbook.ActivityCategories;
                existingEquipment = Application.Instance.Logbook.Equipment;
            }

            using( XmlTextReader reader = new XmlTextReader( filePath ) )
            {
                // With no resolver, the reader will not fetch external resources such as DTDs
                // referenced by the file.
                reader.XmlResolver = null;

                // We don't know what the version is, so attempt to read each versions data type.
                // We start with the latest version first, and then work down until we read the
                // data without erroring.
                // Note: since v3 and v2 are close in structure, it is almost guaranteed that
                // the file has a differing version if one of them fails.

                try
                {
                    // Try latest version.
                    XmlSerializer serializer = new XmlSerializer(typeof(v3FitnessWorkbook));

                    // Any exception in this block, including one thrown by ReadActivities after
                    // deserialization succeeded, sends control to the version 2 attempt.
                    v3FitnessWorkbook workbook = (v3FitnessWorkbook)serializer.Deserialize( reader );

                    FitlogV3Importer fitlogImporter = new FitlogV3Importer(monitor, importResults, existingEquipment, existingActivityCategories);
                    fitlogImporter.ReadActivities(workbook);
                }
                catch (Exception)
                {
                    try
                    {
                        // Workbook v3 didn't read. Try v2.
                        XmlSerializer serializer = new XmlSerializer(typeof(v2FitnessWorkbook));

                        v2FitnessWorkbook workbook = (v2FitnessWorkbook)serializer.Deserialize( reader );

                        FitlogV2Importer fitlogImporter = new FitlogV2Importer(monitor, importResults, existingEquipment, existingActivityCategories);
                        fitlogImporter.ReadActivities(workbook);
                    }
                    catch (Exception)
                    {
                        // Workbook v2 didn't read. Try v1.

                        XmlSerializer serializer = new XmlSerializer(typeof(v1FitnessWorkbook));

                        // The version 1 attempt has no handler, so an exception here leaves Import
                        // and reaches the caller.
                        v1FitnessWorkbook workbook = (v1FitnessWorkbook)serializer.Deserialize( reader );

                        FitlogV1Importer fitlogImporter = new FitlogV1Importer(monitor, importResults, existingEquipment, existingActivityCategories);
                        fitlogImporter.ReadActivities(workbook);
                    }
                }
            }

            // True is returned whenever no exception escapes; failure is signalled only by an
            // exception.
            return true;
        }

        #endregion
    }
}
