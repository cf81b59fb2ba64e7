using System;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.Device.Garmin
{
    /// <summary>
    /// A device reached through the device protocol on a USB or serial link. Its configuration is
    /// a DeviceConfigurationInfo string; the import runs an ImportJob with it.
    /// </summary>
    class FitnessDevice : IFitnessDevice
    {
        public Guid Id
        {
            get { return new Guid("5d3c1e1a-2b4f-4f7e-9a55-7b0f3e8c2a61"); }
        }

        public string Name
        {
            get { return "GPS device (USB or serial)"; }
        }

        public Image Image
        {
            get { return Properties.Resources.Image_48_Forerunner305; }
        }

        public string Configure(string configurationInfo)
        {
            DeviceConfigurationInfo configInfo = DeviceConfigurationInfo.Parse(configurationInfo);
            using (DevicePortPrompt prompt = new DevicePortPrompt(configInfo))
            {
                if (prompt.ShowDialog() != DialogResult.OK)
                {
                    return null;
                }
            }
            return configInfo.ToString();
        }

        /// <summary>
        /// "USB", or the serial port such as "COM3".
        /// </summary>
        public string ConfiguredDescription(string configurationInfo)
        {
            DeviceConfigurationInfo configInfo = DeviceConfigurationInfo.Parse(configurationInfo);
            if (configInfo.PortType == DeviceConfigurationInfo.PortTypes.COM)
            {
                return "COM" + configInfo.ComPort;
            }
            return "USB";
        }

        public bool Import(string configurationInfo, IJobMonitor monitor, IImportResults importResults)
        {
            ImportJob job = new ImportJob(Name + " " + ConfiguredDescription(configurationInfo),
                DeviceConfigurationInfo.Parse(configurationInfo), monitor, importResults);
            return job.Import();
        }
    }
}
