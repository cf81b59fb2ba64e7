/*
 * Hands out a fixed set of nine file importer objects through the FileImporters property of
 * IExtendDataImporters.
 */
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.IO.Import
{
    class ExtendFileImporters : IExtendDataImporters
    {
        public IList<IFileImporter> FileImporters
        {
            get {
                // Each read of FileImporters builds fresh importer instances, so separate reads
                // never share importer objects; the returned list is a fixed-size array, so adding
                // to or removing from it throws NotSupportedException.
                IFileImporter[] importers = new IFileImporter[] { 
                    new FileImporter_GPX(), 
                    new FileImporter_HRM(),
                    new FileImporter_FITLOG(),
                    new FileImporter_PWX(),
                    new FileImporter_BDX(),
                    new FileImporter_TCX(),
                    new FileImporter_HST(),
                    new FileImporter_XML_Suunto(),
                    new FileImporter_SML()
                };
                return importers;
            }
        }

        public void BeforeImport(System.Collections.IList items) { }

        public void AfterImport(System.Collections.IList added, System.Collections.IList updated) { }

    }
}
