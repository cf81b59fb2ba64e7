/*
 * Serializes device connection settings to and from a semicolon-separated key=value string; Parse
 * is the only way to create an instance, and ToString writes the same keys it reads.
 */
using System;

namespace DravoVanSoftware.SportTracks.Device.Garmin
{
  class DeviceConfigurationInfo
  {
    public enum PortTypes { USB, COM };
    public PortTypes PortType;
    public int ComPort = 1;
    public bool AdjustForDaylightSavings = true;
    public bool TurnOffDevice = false;
    public int HoursAdjustment;

    private DeviceConfigurationInfo()
    {
    }

    public override string ToString()
    {
      return "type=" + this.PortType + ";port=" + this.ComPort + ";adjdst=" + (this.AdjustForDaylightSavings ? "1" : "0") + ";turnoff=" + (this.TurnOffDevice ? "1" : "0") + ";hr=" + HoursAdjustment;
    }

    /// <summary>
    /// Null input yields defaults; unknown keys and items without exactly one '=' are skipped, a
    /// type other than COM selects USB, and non-numeric port or hr values make int.Parse throw.
    /// </summary>
    public static DeviceConfigurationInfo Parse(string configurationInfo)
    {
      DeviceConfigurationInfo dci = new DeviceConfigurationInfo();
      if (configurationInfo != null)
      {
        foreach(string nameValue in configurationInfo.Split(';'))
        {
          string[] pair = nameValue.Split('=');
          if (pair.Length == 2) 
          {
            switch (pair[0])
            {
              case "type":
                if (pair[1] == "COM")  dci.PortType = PortTypes.COM;
                else dci.PortType = PortTypes.USB;
                break;
              case "port" : dci.ComPort = int.Parse(pair[1]); break;
              // Only "1" means true; any other text, such as "true", sets false.
              case "adjdst" : dci.AdjustForDaylightSavings = (pair[1] == "1"); break;
              case "turnoff" : dci.TurnOffDevice = (pair[1] == "1"); break;
              case "hr": dci.HoursAdjustment = int.Parse(pair[1]); break;
            }
          }
        }
      }
      return dci;
    }
  }
}
