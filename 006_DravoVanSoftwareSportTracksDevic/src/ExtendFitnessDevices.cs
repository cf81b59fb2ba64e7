/*
 * Gives the host a list holding one FitnessDevice, which is created on the first read of
 * FitnessDevices.
 */
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.Device.Garmin
{
    /// <summary>
    /// Hands the protocol device to the import wizard.
    /// </summary>
    class ExtendFitnessDevices : IExtendFitnessDevices
    {
        /// <summary>
        /// Static, so every instance of this class returns the same list and the same device
        /// object.
        /// </summary>
        private static IList<IFitnessDevice> devices;

        public IList<IFitnessDevice> FitnessDevices
        {
            get
            {
                if (devices == null)
                {
                    devices = new List<IFitnessDevice>();
                    devices.Add(new FitnessDevice());
                }
                return devices;
            }
        }
    }
}
