/*
 * Creates, saves, opens and backs up logbook files on disk. Create only picks an unused file name
 * and marks the logbook unsaved. Save writes the logbook as one XML document with a .logbook3
 * extension and clears the dirty flags. Open parses the XML through Logbook.ReadXml and reports
 * failures through the JobResults out parameter instead of throwing; files with the .logbook
 * extension also get their cached images copied and are redirected to .logbook3. Backup copies the
 * saved file into a backup folder after pruning the oldest copies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.IO;
using DravoVanSoftware.SportTracks.Jobs;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI;

namespace DravoVanSoftware.SportTracks.IO
{
   internal class LogbookIO
   {
      /// <summary>
      /// Pairs a backup path with its last-write time; CompareTo orders by Date alone, so List.Sort
      /// in Backup puts the oldest backup first.
      /// </summary>
      private class FilenameWithDate : IComparable<FilenameWithDate>
      {
         public string Filename;
         public DateTime Date;
         public FilenameWithDate(string filename, DateTime date)
         {
            Filename = filename;
            Date = date;
         }

         public int CompareTo(FilenameWithDate other)
         {
            return this.Date.CompareTo(other.Date);
         }
      }

      public static Logbook Create(string dataFolder)
      {
         Logbook logbook = new Logbook();
         string filenameFormat = Path.Combine(dataFolder, Properties.Resources.IO_LogbookIO_DefaultFileName + "{0}.logbook3");
         string filename = String.Format(filenameFormat, "");
         int num = 1;
         while (File.Exists(filename))
         {
            // num is incremented before use, so the candidates run bare name, then ' (2)', ' (3)'
            // and so on until no file exists.
            num++;
            filename = String.Format(filenameFormat, " (" + num.ToString() + ")");
         }
         logbook.FileLocation = filename;
         logbook.Unsaved = true;
         return logbook;
      }

      /// <summary>
      /// Keeps at most numCopies read-only copies of the saved file. It returns without copying
      /// when numCopies is zero or less, the logbook is unsaved or the file is missing, but throws
      /// when no path is set.
      /// </summary>
      public static void Backup(string backupFolder, Logbook logbook, int numCopies)
      {
         if (numCopies <= 0)
         {
            return;
         }
         if (logbook.Unsaved)
         {
            return;
         }
         if (logbook.FileLocation.Length == 0)
         {
            throw new Exception("Path not specified");
         }
         if (!File.Exists(logbook.FileLocation))
         {
            return;
         }

         // A backup folder is used only if it is non-empty and already exists; otherwise copies go
         // next to the logbook, and no folder is created.
         string actualBackupFolder = Path.GetDirectoryName(logbook.FileLocation);
         if (backupFolder.Length > 0)
         {
            if (Directory.Exists(backupFolder))
            {
               actualBackupFolder = backupFolder;
            }
         }

         string filenameWithoutExtension = Path.GetFileNameWithoutExtension(logbook.FileLocation);
         List<FilenameWithDate> existingBackups = new List<FilenameWithDate>();
         foreach (string filename in Directory.GetFiles(actualBackupFolder, filenameWithoutExtension + "~backup-*.logbook3"))
         {
            DateTime dateTime = File.GetLastWriteTime(filename);
            existingBackups.Add(new FilenameWithDate(filename, dateTime));
         }
         existingBackups.Sort();

         // Leaves numCopies - 1 old copies so the new one brings the total to numCopies: with
         // numCopies 3 and five existing backups, the three oldest are removed.
         while (existingBackups.Count > numCopies - 1)
         {
            try
            {
               // Backups are set read-only when created, so the attribute is cleared first or
               // Delete would fail.
               File.SetAttributes(existingBackups[0].Filename, FileAttributes.Normal);
               File.Delete(existingBackups[0].Filename);
            }
            catch
            {
            }
            // The entry is dropped whether or not the delete succeeded, so the loop always ends.
            existingBackups.RemoveAt(0);
         }

         // Names take the form 'name~backup-yyMMdd.logbook3', which the search pattern above
         // matches; a second backup on the same day gets '-2', a third '-3'.
         string filenameFormat = Path.Combine(actualBackupFolder, filenameWithoutExtension + "~backup-" + DateTime.Now.ToString("yyMMdd") + "{0}.logbook3");
         string backupFilename = String.Format(filenameFormat, "");
         int num = 1;
         while (File.Exists(backupFilename))
         {
            num++;
            backupFilename = String.Format(filenameFormat, "-" + num.ToString());
         }
         File.Copy(logbook.FileLocation, backupFilename);
         File.SetAttributes(backupFilename, FileAttributes.ReadOnly);
      }

      /// <summary>
      /// Exceptions from path handling or XmlDocument.Save propagate, so true is the only value
      /// ever returned.
      /// </summary>
      public static bool Save(Logbook logbook)
      {
         if (logbook.FileLocation.Length == 0)
         {
            throw new Exception("Path not specified");
         }
         // Forcing .logbook3 here means a logbook opened from a .logbook file is written as a new
         // file instead of over the old one.
         logbook.FileLocation = Path.ChangeExtension(logbook.FileLocation, ".logbook3");
         Directory.CreateDirectory(Path.GetDirectoryName(logbook.FileLocation));
         XmlDocument xmlDoc = new XmlDocument();
         XmlDeclaration xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
         xmlDoc.InsertBefore(xmlDeclaration, xmlDoc.DocumentElement);
         // The declaration was inserted while the document was still empty, so the root element
         // from Logbook.WriteXml follows it.
         xmlDoc.AppendChild(Logbook.WriteXml(logbook, xmlDoc));

         xmlDoc.Save(logbook.FileLocation);

         logbook.Unsaved = false;
         logbook.Modified = false;
         return true;
      }

      /// <summary>
      /// On every failure results is set to ErrorException with the cause and null is returned, so
      /// callers must check the return value; success leaves results at Ok.
      /// </summary>
      public static Logbook Open(string filename, IJobMonitor monitor, out JobResults results)
      {
         results = new JobResults(JobResults.FinishStatusType.Ok);
         if (!File.Exists(filename))
         {
            results.FinishStatus = JobResults.FinishStatusType.ErrorException;
            results.ErrorException = new Exception("File '" + filename + "' could not be found.");
            return null;
         }
         // A file named preferences.system.xml, in any letter case, is rejected before parsing.
         if (Path.GetFileName(filename).ToLower() == "preferences.system.xml")
         {
            results.FinishStatus = JobResults.FinishStatusType.ErrorException;
            results.ErrorException = new Exception("File '" + filename + "' is not a valid logbook.");
            return null;
         }
         XmlDocument xmlDoc = new XmlDocument();
         // With no resolver, external DTDs and entities named in the file are not fetched during
         // Load.
         xmlDoc.XmlResolver = null;
         try
         {
            xmlDoc.Load(filename);

            XmlElement root = xmlDoc.DocumentElement;

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
            // Binds the prefix 'ns' to the logbook namespace so the XPath queries inside ReadXml
            // can match namespaced elements.
            nsmgr.AddNamespace("ns", "urn:uuid:D0EB2ED5-49B6-44e3-B13C-CF15BE7DD7DD");
            Logbook logbook = Logbook.ReadXml(xmlDoc, nsmgr, root);
            if (logbook != null)
            {
               logbook.FileLocation = filename;
               logbook.Modified = false;
               string extension = Path.GetExtension(filename);
               // The comparison is case-sensitive, so only a lower-case .logbook extension takes
               // this path.
               if (extension == ".logbook")
               {
                  CopySportTracks2CachedImages(logbook);
                  logbook.FileLocation = Path.ChangeExtension(logbook.FileLocation, ".logbook3");
                  logbook.Unsaved = true;
                  logbook.Modified = true; // Force the user to save
               }
               return logbook;
            }

            results.FinishStatus = JobResults.FinishStatusType.ErrorException;
            results.ErrorException = new Exception("Problem reading file '" + filename + "'.");
            return null;

         }
         catch (Exception ex)
         {
            results.FinishStatus = JobResults.FinishStatusType.ErrorException;
            results.ErrorException = ex;
            return null;
         }
      }

      private static void CopySportTracks2CachedImages(ILogbook logbook)
      {
         string sportTracks2CacheFolder = Path.Combine("DravoVanSoftware", Path.Combine("SportTracks", "2.0"));

         foreach (IEquipmentItem equipItem in logbook.Equipment)
         {
            CopySportTracks2CachedImage(equipItem.Photo, sportTracks2CacheFolder);
            CopySportTracks2CachedImage(equipItem.PhotoThumbnail, sportTracks2CacheFolder);
         }

         foreach (DateTime updateDate in logbook.Athlete.InfoEntries.EntryDates)
         {
            IAthleteInfoEntry athleteInfoEntry = logbook.Athlete.InfoEntries.EntryForDate(updateDate);
            if (athleteInfoEntry != null)
            {
               CopySportTracks2CachedImage(athleteInfoEntry.Photo, sportTracks2CacheFolder);
            }
         }
      }

      /// <summary>
      /// Does nothing for a null image, an empty reference id, a missing source or an existing
      /// target, so no file is ever overwritten; copy errors are ignored and opening continues.
      /// </summary>
      private static void CopySportTracks2CachedImage(IWebImage image, string sportTracks2CacheFolder)
      {
         if (image == null)
         {
            return;
         }
         string referenceId = image.ReferenceId;
         if ((referenceId == null) || (referenceId.Length == 0))
         {
            return;
         }
         string oldLocation = ImageCache.ImageCacheLocation(image, sportTracks2CacheFolder);
         if (!System.IO.File.Exists(oldLocation))
         {
            return;
         }
         string newLocation = ImageCache.ImageCacheLocation(image);
         if (System.IO.File.Exists(newLocation))
         {
            return;
         }
         try
         {
            System.IO.File.Copy(oldLocation, newLocation);
         }
         catch
         {
         }
      }
   }
}
