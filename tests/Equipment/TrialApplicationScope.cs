using System.Reflection;
using System.Runtime.Serialization;

using DravoVanSoftware.SportTracks.Util;

using Application = DravoVanSoftware.SportTracks.Application;

namespace DravoVanSoftware.Tests.Equipment
{
    /// <summary>
    /// Puts a bare trial application, with its logbook events, in place as the program's instance
    /// for each test, and the previous one back after it.
    /// </summary>
    public abstract class TrialApplicationScope : ApplicationInstanceScope
    {
        protected TrialApplicationScope()
        {
            ApplicationConfiguration.LoadConfiguration();
            Application app = (Application)FormatterServices.GetUninitializedObject(typeof(Application));
            typeof(Application).GetField("licenseStatus", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(app, new Licensing.LicenseInfo());
            typeof(Application).GetField("logbookEvents", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(app, new DravoVanSoftware.SportTracks.Events.ApplicationLogbookPropertyChangeEvents(app));
            SetInstance(app);
        }
    }
}
