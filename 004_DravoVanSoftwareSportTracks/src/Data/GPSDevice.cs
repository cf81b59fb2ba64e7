/*
 * Holds a device's fixed Guid and an editable configuration string behind IConfiguredDevice. The
 * id is set once in the constructor and has no setter, while Configuration can be replaced at any
 * time.
 */
using System;
using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.SportTracks.Data
{
    class GPSDevice : IConfiguredDevice
    {   
        private Guid deviceId;
        private string configurationInfo;

        public GPSDevice(Guid deviceId, string configurationInfo)
        {
            this.deviceId = deviceId;
            this.configurationInfo = configurationInfo;
        }

        public override string ToString()
        {
            // Joins id and configuration with a slash, so an empty configuration yields the Guid
            // text followed by a bare slash.
            return deviceId.ToString() + "/" + configurationInfo;
        }

        #region IConfiguredDevice Members

        public Guid Id
        {
            get { return deviceId; }
        }

        public string Configuration
        {
            get { return configurationInfo; }
            set { configurationInfo = value; }
        }

        #endregion
    }
}
