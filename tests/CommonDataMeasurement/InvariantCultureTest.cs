using System;
using System.Globalization;
using System.Threading;

namespace DravoVanSoftware.Tests.CommonDataMeasurement
{
    /// <summary>
    /// Runs each test with the invariant culture, so number text is the same on every machine.
    /// </summary>
    public abstract class InvariantCultureTest : IDisposable
    {
        private readonly CultureInfo savedCulture = Thread.CurrentThread.CurrentCulture;

        protected InvariantCultureTest()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = savedCulture;
        }
    }
}
