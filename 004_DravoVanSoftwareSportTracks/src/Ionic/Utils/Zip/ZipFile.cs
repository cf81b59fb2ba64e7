using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Ionic.Utils.Zip
{
    /// <summary>
    /// A zip archive read from a stream (plug-in install packages). The reading and extracting is
    /// done by the DotNetZip package (namespace Ionic.Zip).
    /// </summary>
    public class ZipFile : IEnumerable<ZipEntry>, IDisposable
    {
        private Ionic.Zip.ZipFile zipFile;

        private ZipFile(Ionic.Zip.ZipFile zipFile)
        {
            this.zipFile = zipFile;
        }

        /// <summary>
        /// Reads the archive from the stream's current position to its end into memory, so the
        /// caller may close the stream before entries are extracted.
        /// </summary>
        public static ZipFile Read(Stream stream)
        {
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            copy.Position = 0;
            return new ZipFile(Ionic.Zip.ZipFile.Read(copy));
        }

        /// <summary>
        /// Extracts every entry below the folder, keeping the paths stored in the archive.
        /// </summary>
        public void ExtractAll(string path, bool wantOverwrite)
        {
            zipFile.ExtractAll(path, wantOverwrite ? Ionic.Zip.ExtractExistingFileAction.OverwriteSilently : Ionic.Zip.ExtractExistingFileAction.Throw);
        }

        public IEnumerator<ZipEntry> GetEnumerator()
        {
            foreach (Ionic.Zip.ZipEntry entry in zipFile)
                yield return new ZipEntry(entry);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            zipFile.Dispose();
        }
    }

    /// <summary>
    /// One entry of a ZipFile.
    /// </summary>
    public class ZipEntry
    {
        private Ionic.Zip.ZipEntry entry;

        internal ZipEntry(Ionic.Zip.ZipEntry entry)
        {
            this.entry = entry;
        }

        /// <summary>
        /// The entry's path inside the archive.
        /// </summary>
        public string FileName
        {
            get { return entry.FileName; }
        }

        /// <summary>
        /// Writes the entry's uncompressed content to the stream.
        /// </summary>
        public void Extract(Stream stream)
        {
            entry.Extract(stream);
        }
    }
}
