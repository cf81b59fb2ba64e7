using System;
using Microsoft.Win32;

namespace DravoVanSoftware.SportTracks.Util
{
	class RegistryHelper
	{
        #region Static Properties
        /// <summary>
        /// Returns a string with the install folder for this installation of SportTracks.
        /// Returns the path to the directory that this assembly resides in as a fallback.
        /// </summary>
        public static string InstallFolder
        {
            get
            {
                RegistryKey pRoot64bitSw = null;
                RegistryKey pRootZone5 = null;
                RegistryKey pRootSportTracks = null;
                RegistryKey pRootVersion = null;

                // Any exception while reading is swallowed, so the caller always gets a path and
                // falls back to the assembly folder.
                try
                {
                    // Each key is opened only if its parent exists. The path is Software\DravoVan
                    // Software\SportTracks\3 under the local machine root.
                    pRoot64bitSw = Registry.LocalMachine.OpenSubKey("Software");

                    if (pRoot64bitSw != null)
                        pRootZone5 = pRoot64bitSw.OpenSubKey("DravoVan Software");
                    if (pRootZone5 != null)
                        pRootSportTracks = pRootZone5.OpenSubKey("SportTracks");
                    if (pRootSportTracks != null)
                        pRootVersion = pRootSportTracks.OpenSubKey("3");

                    if (pRootVersion != null)
                    {
                        Object pValue = pRootVersion.GetValue("InstallFolder");

                        if (pValue != null)
                            return pValue.ToString();
                    }
                }
                catch {  }					
                finally
                {
                    // Keys are closed in finally, innermost first, so they are released even when
                    // the value is returned from inside try.
                    if (pRootVersion != null)
                        pRootVersion.Close();
                    if (pRootSportTracks != null)
                        pRootSportTracks.Close();
                    if (pRootZone5 != null)
                        pRootZone5.Close();
                    if (pRoot64bitSw != null)
                        pRoot64bitSw.Close();
                }
            
                // Failed to get install path - fallback to code assembly path
				return System.IO.Path.GetDirectoryName(typeof(Application).Assembly.Location);
			}
        }
        #endregion
    }
}
