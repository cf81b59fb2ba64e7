using System;
using System.Reflection;

using Application = DravoVanSoftware.SportTracks.Application;

namespace DravoVanSoftware.Tests
{
    /// <summary>
    /// Lets a test class put an application of its own making in place as the program's instance,
    /// and puts the previous one back after each test.
    /// </summary>
    public abstract class ApplicationInstanceScope : IDisposable
    {
        private static readonly FieldInfo InstanceField = typeof(Application).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic);
        private readonly object previousApplication = InstanceField.GetValue(null);

        private protected static void SetInstance(Application application)
        {
            InstanceField.SetValue(null, application);
        }

        public virtual void Dispose()
        {
            InstanceField.SetValue(null, previousApplication);
        }
    }
}
