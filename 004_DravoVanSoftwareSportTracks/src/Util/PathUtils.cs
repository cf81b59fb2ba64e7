using System.Text;
using System;
using System.Runtime.InteropServices;

namespace DravoVanSoftware.SportTracks.Util
{
    class PathUtils
    {
        /// <summary>
        /// The order of these nine characters is the order IllegalCharsList prints them in.
        /// </summary>
        private static char[] illegalFilenameChars = new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

        /// <summary>
        /// Replaces illegal file characters in a string with a replacement character
        /// </summary>
        /// <param name="path">File path to fix</param>
        /// <param name="replacementChar">Character to replace them with</param>
        /// <returns></returns>
        public static string ReplaceIllegalChars(string path, char replacementChar)
        {
            foreach (char c in illegalFilenameChars)
            {
                path = path.Replace(c, replacementChar);
            }
            return path;
        }

        /// <summary>
        /// Tests whether filename is legal
        /// </summary>
        /// <param name="path">File path to test</param>
        /// <returns>true if file path is invalid</returns>
        public static bool HasAnyIllegalChars(string path)
        {
            // Returns true as soon as any listed character appears. A null path throws.
            return (path.IndexOfAny(illegalFilenameChars) > -1);
        }

        /// <summary>
        /// Gives a single string of a list of illegal file characters
        /// </summary>
        /// <param name="separator">The string to include in between illegal characters</param>
        /// <returns>Single string with each illegal character</returns>
        public static string IllegalCharsList(string separator)
        {
            // The separator goes only between characters, never before the first. Example:
            // separator " " gives "\ / : * ? \" < > |".
            string s = "";
            foreach (char c in illegalFilenameChars)
            {
                if (s.Length > 0)
                { s += separator + c; }
                else
                {
                    s += c;
                }
            }
            return s;
        }

        /// <summary>
        /// Given a file path, returns just the file's name with the extension stripped out if one of the extensiosn given
        /// </summary>
        /// <param name="filename">The path or just the name of a file</param>
        /// <param name="extensionsToStrip">The extensions to strip out</param>
        /// <returns></returns>
        public static string GetFileNameWithoutExtension(string filename, string[] extensionsToStrip)
        {
            // A null or empty name is returned unchanged, and extensionsToStrip is then never
            // read.
            if ((filename != null) && (filename.Length > 0))
            {
                filename = System.IO.Path.GetFileName(filename); //strip right to left, eg. get just filename + extension
                // Extensions are tried in the order given, each on the name already stripped by
                // the previous ones. For "a.tar.gz", {".gz", ".tar"} yields "a", but {".tar",
                // ".gz"} yields "a.tar".
                foreach (string ext in extensionsToStrip)
                {
                    int extIndex = filename.LastIndexOf(ext);
                    // The last match has to sit exactly at the end, so ".gz" is not removed from
                    // "a.gz.bak". The match is case-sensitive.
                    if (extIndex >= 0 && extIndex == (filename.Length - ext.Length))
                        filename = filename.Remove(extIndex);
                }
            }
            return filename;
        }

        //////////////////////////////
        //  for device location management
        /////////////////////////////

        // http://support.microsoft.com/kb/253508/en-us
        [DllImport("kernel32.dll")]
        private static extern uint GetLongPathName(string shortname,
            StringBuilder longnamebuff, uint buffersize);

        /// <summary>
        /// Gives the long format of the path name.  On x64 OS, this will return a path name to a 
        /// folder in "Program Files (x86)" instead of just "Program Files".  32 bit applications
        /// will convert before use the shortname, so this code is designed so that all 
        /// applications can also use this function to get back to the correct path 
        /// on x64 OS.
        /// </summary>
        /// <param name="filename">Shortened filename</param>
        /// <returns>Long filenmae at least on windows systems</returns>
        public static string GetLongPathName(string filename)
        {
            //don't do anything in Unix
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                return filename;

            //Windows / NT
            StringBuilder longpath = new StringBuilder(256);
            // The buffer size passed to the API is the builder's capacity in characters, 256 at first.
            uint retval = (uint)longpath.Capacity;
            uint needed = GetLongPathName(filename, longpath, retval);
            if (needed == 0)
                return filename;
            if (needed > retval)
            {
                longpath = new StringBuilder((int)needed);
                retval = (uint)longpath.Capacity;
                needed = GetLongPathName(filename, longpath, retval);
                if (needed == 0 || needed > retval)
                    return filename;
            }
            return (longpath.ToString());
        }
    }
}
