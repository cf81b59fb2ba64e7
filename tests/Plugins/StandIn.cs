/*
 * Runs a python3 script from the repository's stubs folder as a child process and kills it on
 * Dispose. Unless the caller asks for stdin, the constructor reads the script's first output line
 * before returning, so the script has said it is listening. The stubs folder is found from this
 * source file's compile-time path. Temp builds temp-file names that are kept apart per test
 * process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;

namespace DravoVanSoftware.Tests.Plugins
{
    /// <summary>
    /// Starts a stand-in from stubs/ (python3 script) and stops it on Dispose.
    /// </summary>
    internal sealed class StandIn : IDisposable
    {
        public readonly Process Process;

        public StandIn(string script, string arguments, bool stdio = false)
        {
            // The script path is quoted so that a folder containing spaces stays one argument,
            // while the arguments are appended as given.
            ProcessStartInfo info = new ProcessStartInfo("python3", "\"" + Path.Combine(Folder, script) + "\" " + arguments);
            info.UseShellExecute = false;
            info.RedirectStandardInput = stdio;
            info.RedirectStandardOutput = true;
            Process = Process.Start(info);
            // With stdio set, standard output is redirected but not read here, so the caller
            // handles both streams and knows when the script is ready.
            if (!stdio)
            {
                // the stand-in prints one line once it is listening
                Process.StandardOutput.ReadLine();
            }
        }

        /// <summary>
        /// The repository's stubs folder, beside tests/.
        /// </summary>
        public static string Folder
        {
            // CallerFilePath supplies this file's path at compile time, so
            // tests/Plugins/StandIn.cs goes up two folders to the repository root and then into
            // stubs, whatever the build output folder is.
            get { return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(SourceFile()), "..", "..", "stubs")); }
        }

        private static string SourceFile([CallerFilePath] string path = "")
        {
            return path;
        }

        public static string Temp(string name)
        {
            // The current process id in the name keeps parallel test runs apart; nothing is
            // created here.
            return Path.Combine(Path.GetTempPath(), "plugins-test-" + Process.GetCurrentProcess().Id + "-" + name);
        }

        public void Dispose()
        {
            // An InvalidOperationException from HasExited, Kill or WaitForExit is swallowed so it
            // does not escape Dispose; the wait is capped at five seconds.
            try
            {
                if (!Process.HasExited)
                {
                    Process.Kill();
                }
                Process.WaitForExit(5000);
            }
            catch (InvalidOperationException)
            {
            }
        }
    }
}
