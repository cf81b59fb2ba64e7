/*
 * Installs, updates and removes plugins packaged as zip archives that contain a plugin.xml
 * manifest, working inside the common plugins folder. Installed plugins live under
 * Installed/<guid>. A new version for an already installed plugin is extracted under Update/<guid>
 * and only moved into place when InstallUpdates runs later. The older copy is then parked under
 * Uninstalled/<guid> so it can be restored if the new version's install command fails. The
 * manifest's optional install and uninstall elements name an external command, its arguments, and
 * a file that must exist afterwards.
 */
using Ionic.Utils.Zip;
using System;
using System.IO;
using System.Xml;
using System.Diagnostics;
using DravoVanSoftware.Common.Data;

namespace DravoVanSoftware.SportTracks.IO.Installer
{
   class PluginInstallPackage
   {
      /// <summary>
      /// Subfolder names under PluginsFolder; the installed, update and uninstalled trees each hold
      /// one folder per plugin, named by its Guid string.
      /// </summary>
      internal const string PluginsSubfolder = "Plugins";
      internal const string DataSubfolder = "Data";
      internal const string InstalledSubfolder = "Installed";
      internal const string UpdateSubfolder = "Update";
      internal const string UninstalledSubfolder = "Uninstalled";

      /// <summary>
      /// Raised for conditions the caller is expected to report to the user, such as a missing
      /// manifest, an existing install folder or a failed download.
      /// </summary>
      public class InstallException : System.Exception
      {
         public InstallException(string message) : base(message) { }
      }

      /// <summary>
      /// Manifest file name, looked up both inside package zips and at the root of each plugin
      /// folder.
      /// </summary>
      public static string InstallPackageConfigurationFile = "plugin.xml";
      private string installPackageLocation;

      /// <summary>
      /// Constructs a new installer object.
      /// </summary>
      /// <param name="installPackageLocation">Path to the install package file.</param>
      public PluginInstallPackage(string installPackageLocation)
      {
         // Normalising here means DownloadInstallPackage can test File.Exists directly against the
         // stored value.
         this.installPackageLocation = GetFullInstallPath(installPackageLocation);
      }

      /// <summary>
      /// Returns true if the given path is actually a plugin install package file.
      /// </summary>
      /// <param name="path"></param>
      /// <returns></returns>
      public static bool IsInstallPackage(string path)
      {
         // An http URL is checked only by its suffix; a local path must exist first.
         if (!IsPathHttp(path))
         {
            if (File.Exists(path))
            {
               // On non-Unix systems this lowercases the path, so "C:\P\Foo.ST3PLUGIN" becomes
               // "c:\p\foo.st3plugin" and passes the case-sensitive suffix test below.
               path = GetFullInstallPath(path);
            }
            else
            {
               return false;
            }
         }
         // True only when the path ends in "st3plugin" and has at least one character before it; a
         // bare "st3plugin" fails.
         return (path.Length > "st3plugin".Length &&
                 path.LastIndexOf("st3plugin") == path.Length - "st3plugin".Length);
      }

      /// <summary>
      /// Builds PluginsFolder/Installed/&lt;guid&gt; without checking that it exists.
      /// </summary>
      public static string InstalledPluginFolder(Guid pluginId)
      {
         string pluginsPath = Path.Combine(PluginsFolder, InstalledSubfolder);
         return Path.Combine(pluginsPath, pluginId.ToString());
      }

      public static string PluginsFolder
      {
         get { return Application.Instance.Configuration.CommonPluginsFolder; }
      }

      /// <summary>
      /// Builds PluginsFolder/Update/&lt;guid&gt; without checking that it exists.
      /// </summary>
      public static string UpdatePluginFolder(Guid pluginId)
      {
         string pluginsPath = Path.Combine(PluginsFolder, UpdateSubfolder);
         return Path.Combine(pluginsPath, pluginId.ToString());
      }

      /// <summary>
      /// Check if an attempt has been made to install a newer version of the plugin
      /// </summary>
      public static bool IsNewerPluginInstalled(Guid id, Version version)
      {
         // The installed folder is checked first, then a pending update; either one being new
         // enough is enough.
         if (IsNewerPluginInstalled(InstalledPluginFolder(id), version))
            return true;

         if (IsNewerPluginInstalled(UpdatePluginFolder(id), version))
            return true;

         // No luck
         return false;
      }

      /// <summary>
      /// Returns true when a folder exists and either has no manifest, has a manifest with no
      /// version attribute, or has a version at least as high as the given one. Any error reading
      /// or parsing the manifest counts as not newer.
      /// </summary>
      private static bool IsNewerPluginInstalled(string path, Version version)
      {
         if (!Directory.Exists(path))
            return false;

         string pluginXmlFile = Path.Combine(path, InstallPackageConfigurationFile);
         if (!File.Exists(pluginXmlFile))
            return true;

         try
         {
            XmlDocument pluginXml = new XmlDocument();
            pluginXml.Load(pluginXmlFile);
            string versionString = pluginXml.DocumentElement.GetAttribute("version");
            if (versionString.Length == 0)
               return true;

            Version installedVersion = new Version(versionString);
            // Equal versions count as newer, so reinstalling the same version reports true.
            if (installedVersion >= version)
               return true;
         }
         catch
         {
            // Ignore
         }

         return false;
      }

      /// <summary>
      /// Checks that the installation folder of the plugin exists.
      /// </summary>
      /// <exception cref="InstallException">Thrown if the plugin directory does not exist.</exception>
      /// <param name="id"></param>
      public static void MarkForUninstall(Guid id)
      {
         // Only verifies that the folder exists; nothing is moved or deleted here.
         string pluginPath = InstalledPluginFolder(id);
         if (!Directory.Exists(pluginPath))
         {
            throw new InstallException("Plugin directory '" + pluginPath + "' does not exist.");
         }
      }

      /// <summary>
      /// Remove the plugin installation folder.
      /// </summary>
      /// <returns>True if the folder was successfully removed.</returns>
      public static bool RemovePluginFolder(Guid id)
      {
         // The flag is set only when the manifest's uninstall command reports failure. In that
         // case the folder is kept and the method returns false; otherwise the folder is deleted
         // recursively and the method returns true.
         bool success = false;
         string pluginPath = InstalledPluginFolder(id);
         if (Directory.Exists(pluginPath))
         {
            string pluginXmlPath = Path.Combine(pluginPath, InstallPackageConfigurationFile);
            if (File.Exists(pluginXmlPath))
            {
               XmlDocument pluginXml = new XmlDocument();
               // A malformed manifest throws here and reaches the caller.
               pluginXml.Load(pluginXmlPath);
               if (!RunUninstallCommand(pluginPath, pluginXml))
               {
                  success = true;
               }
            }
            if (!success)
            {
               // Unlike DeleteDirectory, this does not clear read-only attributes first, and any
               // exception reaches the caller.
               Directory.Delete(pluginPath, true);
            }
         }
         return !success;
      }

      /// <summary>
      /// Install any updates set up in the plugin Update folder.
      /// </summary>
      /// <returns>True if updates were successfully applied.</returns>
      public static bool InstallUpdates()
      {
         // Set whenever any candidate fails, so one bad update makes the whole call return false
         // while the other candidates are still processed.
         bool requireRestart = false;
         string updateFolder = Path.Combine(PluginsFolder, UpdateSubfolder);
         if (Directory.Exists(updateFolder))
         {
            string installedFolder = Path.Combine(PluginsFolder, InstalledSubfolder);
            if (!Directory.Exists(installedFolder)) Directory.CreateDirectory(installedFolder);
            string uninstalledFolder = Path.Combine(PluginsFolder, UninstalledSubfolder);

            // Each subfolder of Update is taken as one pending plugin, named by its Guid.
            string[] updateCandidates = Directory.GetDirectories(updateFolder);
            foreach (string updateCandidate in updateCandidates)
            {
               try
               {
                  // Move directory to installed folder
                  string dirName = Path.GetFileName(updateCandidate);
                  string installedFolderDir = Path.Combine(installedFolder, dirName);
                  bool installedFolderExists = false;
                  string uninstalledFolderDir = Path.Combine(uninstalledFolder, dirName);

                  // The current install is moved aside rather than deleted so it can be restored
                  // if the new version's install command fails.
                  if (Directory.Exists(installedFolderDir))
                  {
                     installedFolderExists = true;

                     // Store previous version in uninstalled folder for now
                     if (!Directory.Exists(uninstalledFolder))
                     {
                        Directory.CreateDirectory(uninstalledFolder);
                     }
                     // Clears any older parked copy so the move below has a free target.
                     DeleteDirectory(uninstalledFolderDir);
                     Directory.Move(installedFolderDir, uninstalledFolderDir);
                  }

                  // Normally a no-op after the move above. It matters when no previous install
                  // existed but a folder still appeared, or when that move failed partway.
                  DeleteDirectory(installedFolderDir);
                  Directory.Move(updateCandidate, installedFolderDir);

                  // Now run any installation command in the plugin
                  string pluginXmlFile = Path.Combine(installedFolderDir, InstallPackageConfigurationFile);

                  if (File.Exists(pluginXmlFile))
                  {
                     XmlDocument pluginXml = new XmlDocument();
                     pluginXml.Load(pluginXmlFile);

                     // Without a manifest, no install command runs and the moved folder is
                     // accepted as is.
                     if (!RunInstallCommand(installedFolderDir, pluginXml))
                     {
                        // Run of the install command failed, restore previous version
                        requireRestart = true; 
                        DeleteDirectory(installedFolderDir);
                        // Restores the parked copy only when one was created for this candidate.
                        // On success, that copy stays under Uninstalled.
                        if (installedFolderExists && Directory.Exists(uninstalledFolderDir))
                        { 
                           Directory.Move(uninstalledFolderDir, installedFolderDir);
                           DeleteDirectory(uninstalledFolderDir);
                        }
                     }
                  }
               }
               catch (Exception exception)
               {
                  requireRestart = true;
                  // A failed move or a malformed manifest leaves the candidate wherever it ended
                  // up; the next candidate is still processed.
                  Logger.GetLogger(typeof(PluginInstallPackage)).Error(exception);
               }
            }
         }
         return !requireRestart;
      }

      /// <summary>
      /// Downloads (if http address) or gets (if local file) the zipped plugin install package.
      /// </summary>
      /// <returns></returns>
      /// <exception cref="InstallException">Thrown if package could not be downloaded.</exception>
      public ZipFile DownloadInstallPackage()
      {
         try
         {
            // A stored path that is not an existing file is treated as a URL, so a missing local
            // file surfaces as a download error.
            if (File.Exists(installPackageLocation))
            {
               using (Stream stream = new FileStream(installPackageLocation, FileMode.Open, FileAccess.Read))
               {
                  return ZipFile.Read(stream);
               }
            }
            else
            {
               bool SuccessfullyDrained = true;
               using (Stream httpStream = Util.ConnectionUtils.CreateHttpWebRequest(installPackageLocation, 60).GetResponse().GetResponseStream())
               {
                  using (Stream containerStream = new System.IO.MemoryStream())
                  {
                     // The response is copied 256 bytes at a time into memory so the zip reader
                     // gets a seekable stream.
                     byte[] buffer = new byte[256];
                     int read = httpStream.Read(buffer, 0, buffer.Length);
                     DateTime StartTime = System.DateTime.Now;
                     while ((read > 0)&&(SuccessfullyDrained != false))
                     {
                        containerStream.Write(buffer, 0, read);
                        read = httpStream.Read(buffer, 0, buffer.Length);
                        TimeSpan LapsedTime = System.DateTime.Now - StartTime;
                        // Caps the whole transfer at about 60 seconds, measured from the first
                        // read. Passing it stops the loop and leads to the throw below.
                        if (LapsedTime.TotalSeconds > 60)
                           {
                           SuccessfullyDrained = false;
                           }
                     }
                     if (SuccessfullyDrained == true)
                     {
                        // Rewinds the buffered copy so the zip reader starts at the first byte.
                        containerStream.Position = 0;
                        return ZipFile.Read(containerStream);
                     }
                  }
               }
               throw new System.Exception("http request fail.");
            }
         }
         catch (Exception ex)
         {
            // Every failure, including the timeout above, reaches the caller as an
            // InstallException carrying the original exception text.
            throw new InstallException("Could not download plugin install package at " + this.installPackageLocation + "." + Environment.NewLine + ex.ToString());
         }
      }

      /// <summary>
      /// Uses the first entry whose file name, ignoring folders inside the archive, exactly matches
      /// plugin.xml; the comparison is case-sensitive.
      /// </summary>
      public static XmlDocument UnpackPluginXml(ZipFile installPackageZipFile)
      {
         ZipEntry pluginXmlZipEntry = null;
         foreach (ZipEntry zipEntry in installPackageZipFile)
         {
            if (Path.GetFileName(zipEntry.FileName) == InstallPackageConfigurationFile)
            {
               pluginXmlZipEntry = zipEntry;
               break;
            }
         }

         if (pluginXmlZipEntry == null)
         {
            throw new InstallException("A required file 'plugin.xml' was not found in the install package. Please contact the plugin author for support.");
         }

         using (MemoryStream pluginXmlStream = new MemoryStream())
         {
            // The entry is extracted into memory, so nothing is written to disk before the
            // manifest has been read.
            pluginXmlZipEntry.Extract(pluginXmlStream);
            pluginXmlStream.Position = 0;
            XmlDocument pluginXml = new XmlDocument();
            pluginXml.Load(pluginXmlStream);
            return pluginXml;
         }
      }

      /// <summary>
      /// Downloads, reads the manifest and installs in one step; the zip is disposed once
      /// installation returns.
      /// </summary>
      public bool Install(bool update)
      {
         // Load/download install zip and get plugin manifest
         using (ZipFile installPackageZipFile = DownloadInstallPackage())
         {
            XmlDocument pluginXml = UnpackPluginXml(installPackageZipFile);

            return Install(installPackageZipFile, pluginXml, update);
         }
      }

      /// <summary>
      /// Returns false only when a fresh install's command fails. Missing folders, a bad id and
      /// extraction errors throw instead.
      /// </summary>
      public bool Install(ZipFile installPackageZipFile, XmlDocument pluginXml, bool update)
      {
         bool requireRestart = false;

         // The manifest root must carry a Guid "id" attribute; a missing or malformed value makes
         // the Guid constructor throw.
         Guid pluginId = new Guid(pluginXml.DocumentElement.GetAttribute("id"));
         string pluginFolderPath = InstalledPluginFolder(pluginId);
         
         bool update2 = false;

         // Prepare for installation
         if (Directory.Exists(pluginFolderPath))
         {
            // For an update to an installed plugin, files go to the Update folder, replacing any
            // earlier pending update, and are applied later by InstallUpdates.
            if (update)
            {
               pluginFolderPath = UpdatePluginFolder(pluginId);
               // Remove previous update if that exists
               DeleteDirectory(pluginFolderPath);
               // Marks the extraction as a staged update, so the install command is deferred to
               // InstallUpdates.
               update2 = true;
            }
            else
            {
               throw new InstallException("The plugin installation directory '" + pluginFolderPath + "' already exists. Uninstall the plugin first.");
            }
         }
         // Also creates the Installed or Update parent folder when it does not exist yet.
         Directory.CreateDirectory(pluginFolderPath);

         // Extract plugin files to installation folder
         installPackageZipFile.ExtractAll(pluginFolderPath, true);

         //Run install commands in plugin
         if (!update2)
         {
            // A failed command removes the partly installed folder entirely.
            if (!RunInstallCommand(pluginFolderPath, pluginXml))
            {
               DeleteDirectory(pluginFolderPath);
               requireRestart = true;
            }
         }
         return !requireRestart;
      }

      /// <summary>
      /// Returns true when the folder is gone or never existed, and false only on an IOException.
      /// Other exceptions, such as access errors, reach the caller.
      /// </summary>
      public static bool DeleteDirectory(string Path)
      {
         if (Directory.Exists(Path))
         {
            try
            {
               // Clearing attributes first lets recursive delete remove files marked read-only.
               ClearAttributes(Path);
               Directory.Delete(Path, true);
            }
            catch (IOException e)
            {
               Logger.GetLogger(typeof(PluginInstallPackage)).Error(e);
               return false;
            }
         }               
         return true;
      }

      /// <summary>
      /// Works depth-first and resets every file to Normal; folder attributes are not changed.
      /// </summary>
      public static void ClearAttributes(string currentDir)
      {
         if (Directory.Exists(currentDir))
         {
            string[] currentSubDirs = Directory.GetDirectories(currentDir);
            foreach (string Dir in currentSubDirs)
            {
               ClearAttributes(Dir);
            }

            string[] currentFiles;
            currentFiles = Directory.GetFiles(currentDir);

            foreach (string currentFile in currentFiles)
            {
               File.SetAttributes(currentFile, FileAttributes.Normal);
            }
         }
      }
      private static bool IsPathHttp(string path)
      {
         return (path != null && path.Length > "http://".Length && path.Substring(0, "http://".Length) == "http://");
      }

      /// <summary>
      /// URLs are returned untouched, since lowercasing could change the resource they point to.
      /// </summary>
      private static string GetFullInstallPath(string path)
      {
         if (IsPathHttp(path))
            return path;

         string result = Util.PathUtils.GetLongPathName(path);

         // Linux is case sensitive, so don't lower it
         if (Environment.OSVersion.Platform == PlatformID.Unix)
            return result;

         return result.ToLower();
      }

      /// <summary>
      /// Run the install command, if the plugin install manifest has one.
      /// </summary>
      /// <param name="pluginPath">Installation path</param>
      /// <param name="pluginXml">Plugin manifest</param>
      /// <returns>True if the command was successfully run.</returns>
      private static bool RunInstallCommand(string pluginPath, XmlDocument pluginXml)
      {
         // Starts as true so a manifest with no install element, or one with no command, counts as
         // success.
         bool success = true;
         XmlNode installNode = pluginXml.SelectSingleNode("plugin/install");
         if (installNode is XmlElement)
         {
            XmlElement installElement = installNode as XmlElement;
            string command = Util.XmlUtils.ReadAttrib(installElement, "command", "");
            string args = Util.XmlUtils.ReadAttrib(installElement, "args", "");
            string verify = Util.XmlUtils.ReadAttrib(installElement, "verify", "");
            bool delete = Util.XmlUtils.ReadAttrib(installElement, "delete", false);

            // The command is first resolved relative to the plugin folder.
            string commandPath = (command.Length != 0)
               ? Path.Combine(pluginPath, command)
               : "";

            if (commandPath.Length > 0)
            {
               try
               {
                  bool useShellExecute = false;
                  // When no such file ships with the plugin, the raw command text is handed to the
                  // shell, for example a program on the search path.
                  if (!File.Exists(commandPath))
                  {
                     commandPath = command;
                     useShellExecute = true;
                  }

                  ProcessStartInfo startInfo = new ProcessStartInfo(commandPath, args);
                  startInfo.CreateNoWindow = true;
                  startInfo.WorkingDirectory = pluginPath;
                  if (!useShellExecute)
                  {
                     startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                  }
                  startInfo.UseShellExecute = useShellExecute;
                  Process process = new Process();
                  process.StartInfo = startInfo;
                  process.Start();
                  // Blocks until the command exits; exit code 0 is the only success.
                  process.WaitForExit();
                  success = (process.ExitCode == 0);
               }
               catch (Exception exception)
               {
                  Logger.GetLogger(typeof(PluginInstallPackage)).Error(exception);
                  success = false;
               }
            }

            // The verify file, relative to the plugin folder, must exist afterwards even when no
            // command was run.
            if (success && verify.Length > 0)
            {
               string filePath = Path.Combine(pluginPath, verify);
               if (!File.Exists(filePath))
               {
                  success = false;
               }
            }

            if (success)
            {
               // Delete any installation exe files
               if (delete && commandPath.Length > 0)
               {
                  try
                  {
                     if (File.Exists(commandPath))
                     {
                        File.Delete(commandPath);
                     }
                  }
                  catch
                  {
                  }
               }
            }
         }
         return success;
      }

      /// <summary>
      /// Mirrors RunInstallCommand for the uninstall element, with two differences: the command
      /// must exist inside the plugin folder, or the result is failure, and there is no delete
      /// option.
      /// </summary>
      private static bool RunUninstallCommand(string pluginPath, XmlDocument pluginXml)
      {
         bool success = true;
         // No uninstall element, or one with no command, counts as success, so RemovePluginFolder
         // goes on to delete the folder.
         XmlNode installNode = pluginXml.SelectSingleNode("plugin/uninstall");
         if (installNode is XmlElement)
         {
            XmlElement installElement = installNode as XmlElement;
            string command = Util.XmlUtils.ReadAttrib(installElement, "command", "");
            string args = Util.XmlUtils.ReadAttrib(installElement, "args", "");
            string verify = Util.XmlUtils.ReadAttrib(installElement, "verify", "");

            string commandPath = (command.Length != 0)
               ? Path.Combine(pluginPath, command)
               : "";

            if (commandPath.Length > 0)
            {
               if (File.Exists(commandPath))
               {
                  try
                  {
                     bool useShellExecute = false;
                     if (!File.Exists(commandPath))
                     {
                        commandPath = command;
                        useShellExecute = true;
                     }

                     ProcessStartInfo startInfo = new ProcessStartInfo(commandPath, args);
                     startInfo.CreateNoWindow = true;
                     startInfo.WorkingDirectory = pluginPath;
                     if (!useShellExecute)
                     {
                        startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                     }
                     startInfo.UseShellExecute = useShellExecute;
                     Process process = new Process();
                     process.StartInfo = startInfo;
                     process.Start();
                     process.WaitForExit();
                     // Exit code 0 is the only success; any other value makes RemovePluginFolder
                     // keep the folder.
                     success = (process.ExitCode == 0);
                  }
                  catch (Exception exception)
                  {
                     Logger.GetLogger(typeof(PluginInstallPackage)).Error(exception);
                     success = false;
                  }
               }
               else
               {
                  success = false;
               }
            }

            // As with install, a verify file named in the manifest must exist for the result to
            // count as success.
            if (success && verify.Length > 0)
            {
               string filePath = Path.Combine(pluginPath, verify);
               if (!File.Exists(filePath))
               {
                  success = false;
               }
            }
         }
         return success;
      }
   }
}
