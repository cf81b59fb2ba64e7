using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using DravoVanSoftware.SportTracks;
using DravoVanSoftware.SportTracks.Util;
using Xunit;

namespace DravoVanSoftware.Tests.Start
{
    using STApplication = DravoVanSoftware.SportTracks.Application;

    /// <summary>
    /// This collection is shared with other classes that replace the static Application instance,
    /// so they never run alongside this one.
    /// </summary>
    [Collection("Application instance")]
    public class TrialAndUpdateTests
    {
        /// <summary>A new unlicensed program instance, as Main makes it (other tests leave stand-ins behind).</summary>
        private static STApplication Program()
        {
            {
                STApplication program = new STApplication();
                // The configuration is loaded before the preferences because they are built from
                // ApplicationConfiguration.Instance.
                ApplicationConfiguration.LoadConfiguration();
                typeof(STApplication).GetField("preferences", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(program, new DravoVanSoftware.SportTracks.Data.Settings.SystemPreferences(ApplicationConfiguration.Instance));
                typeof(STApplication).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, program);
            }
            // This returns the instance stored just above through the private static field.
            return STApplication.Instance;
        }

        [Fact]
        public void TrialRefusesTheThirdEquipmentItemAndAnyLicenseFile()
        {
            STApplication program = Program();
            Assert.False(program.IsLicensed);

            DravoVanSoftware.SportTracks.Data.Logbook logbook = new DravoVanSoftware.SportTracks.Data.Logbook();
            // The trial accepts two equipment items; the third throws and leaves the count at two.
            logbook.Equipment.Add();
            logbook.Equipment.Add();
            Assert.Throws<InvalidOperationException>(delegate { logbook.Equipment.Add(); });
            Assert.Equal(2, logbook.Equipment.Count);

            // A license file for this installation still does not pass the check: no code verifies.
            Directory.CreateDirectory(program.Configuration.CommonDataFolder);
            Licensing.LicenseInfo written = new Licensing.LicenseInfo();
            written.InvoiceId = "INV-1";
            written.InstallId = Licensing.SoftwareInstallId;
            written.ActivationCode = "0123456789abcdef";
            Licensing.SaveLicenseFile(written);
            Licensing.LicenseInfo read = Licensing.CheckLicense();
            Assert.Equal(Licensing.LicenseStatus.CorruptLicenseFile, read.Status);
            Assert.False(read.IsActivated);
            // The file written above is removed so it does not stay in the shared common data
            // folder.
            File.Delete(Path.Combine(program.Configuration.CommonDataFolder, "license.txt"));
        }

        private static Process StartStandIn(string script, params string[] args)
        {
            // The stubs folder is found three levels above the build output folder, not from the
            // source path as StandIn does it.
            string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "stubs"));
            // The arguments are joined with spaces and are not quoted.
            ProcessStartInfo info = new ProcessStartInfo("python3", "\"" + Path.Combine(stubs, script) + "\" " + string.Join(" ", args));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            Process process = Process.Start(info);
            // This blocks until the first line arrives. If the script exits first, ReadLine
            // returns null and the test goes on anyway.
            process.StandardOutput.ReadLine(); // "serving on ..." once it listens
            return process;
        }

        [Fact]
        public void UpdateCheckReadsTheNewestVersionFromTheUpdateStandIn()
        {
            Program();
            Process server = StartStandIn(Path.Combine("UpdateServer", "updateserver.py"), "--port", "8088");
            try
            {
                SoftwareUpdater updater = new SoftwareUpdater();
                // The private GetLatestVersionUrl is called with true, and its result is cast to
                // UpdateInfo.
                SoftwareUpdater.UpdateInfo info = (SoftwareUpdater.UpdateInfo)typeof(SoftwareUpdater)
                    .GetMethod("GetLatestVersionUrl", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(updater, new object[] { true });
                Assert.NotNull(info);
                Assert.Equal(new Version(3, 1, 0), info.CurrentVersion);
                Assert.False(info.Required);
                Assert.Contains("version=3.1.0", info.InfoUrl);
            }
            finally
            {
                // The server is killed but not waited for.
                server.Kill();
            }
        }

        [Fact]
        public void ActivationIsRefusedByTheLicenseServerStandIn()
        {
            Program();
            Process server = StartStandIn(Path.Combine("LicenseServer", "licenseserver.py"), "--port", "8087");
            try
            {
                Licensing.LicenseInfo info = new Licensing.LicenseInfo();
                info.InvoiceId = "INV-1";
                info.InstallId = Licensing.SoftwareInstallId;
                // ThrowsAny accepts any exception type; only its message is checked, and it must
                // name the invoice.
                Exception refused = Assert.ThrowsAny<Exception>(delegate { Licensing.GetActivationCodeFromServer(info); });
                Assert.Contains("INV-1", refused.Message);
            }
            finally
            {
                server.Kill();
            }
        }
    }
}
