using System;
using System.Xml;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Device.GarminGPS;

namespace DravoVanSoftware.SportTracks.Device.GarminAPI
{
  /// <summary>
  /// State and helpers shared by the device import handlers: the device and its control, the
  /// job's monitor and results, progress over the activities read, and the completion signals.
  /// </summary>
  abstract class DeviceImportHandlerBase
  {
    protected DeviceConfigurationInfo configInfo;
    protected GarminGPS.Device device;
    protected IJobMonitor monitor;
    protected IImportResults importResults;
    protected GarminDeviceControl deviceControl;

    private int currentActivity = 0;
    private int totalActivities = 0;

    protected DeviceImportHandlerBase(DeviceConfigurationInfo configInfo, GarminGPS.Device device, IJobMonitor monitor, IImportResults importResults, GarminDeviceControl deviceControl)
    {
      this.configInfo = configInfo;
      this.device = device;
      this.monitor = monitor;
      this.importResults = importResults;
      this.deviceControl = deviceControl;
    }

    protected int TotalActivities
    {
      get { return totalActivities; }
      set { totalActivities = value; }
    }

    /// <summary>
    /// Setting it reports CurrentActivity / TotalActivities as the job's progress.
    /// </summary>
    protected int CurrentActivity
    {
      get { return currentActivity; }
      set
      {
        currentActivity = value;
        if (totalActivities > 0)
          monitor.PercentComplete = (float)currentActivity / (float)totalActivities;
      }
    }

    /// <summary>
    /// 1 then -2 tells the host that the asynchronous import finished; keep the order.
    /// </summary>
    protected void SetAsyncImportCompletedFlag()
    {
      monitor.PercentComplete = 1.0f;
      monitor.PercentComplete = -2.0f;
    }

    /// <summary>
    /// 1 then -3 tells the host that the asynchronous import failed; keep the order.
    /// </summary>
    protected void SetAsyncImportFailedFlag()
    {
      monitor.PercentComplete = 1.0f;
      monitor.PercentComplete = -3.0f;
    }

    /// <summary>
    /// True when the logbook already holds an activity that starts at the given UTC time.
    /// </summary>
    protected bool ActivityExists(DateTime startTime)
    {
      IApplication application = GarminGPS.Plugin.Instance.Application;
      if (application == null || application.Logbook == null)
        return false;
      foreach (IActivity activity in application.Logbook.Activities)
      {
        if (activity.StartTime == startTime)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Removes the trailing line feeds, nulls and end-of-transmission marks the control leaves on
    /// XML text, which confuse the XML reader.
    /// </summary>
    protected static string TrimTextXml(string data)
    {
      data = data.TrimEnd('\n', '\0');
      return data.Replace("\u0004", "");
    }

    /// <summary>
    /// As TrimTextXml, and also white space at both ends, for listings and base64 file data.
    /// </summary>
    protected static string TrimCompressedXml(string data)
    {
      return TrimTextXml(data).Trim();
    }

    /// <summary>
    /// Appends a position to the route, created on the first point. A point without time takes
    /// the last point's time; a point earlier than the last is dropped and MinValue returned.
    /// </summary>
    protected static DateTime AddActivityPoint(ref IGPSRoute gpsRoute, DateTime time, bool timeSpecified, double elevationMeters, bool elevationSpecified, double latitude, double longitude)
    {
      if (!timeSpecified)
      {
        time = gpsRoute != null ? gpsRoute.EntryDateTime(gpsRoute[gpsRoute.Count - 1]) : DateTime.MinValue;
      }
      else
      {
        // The route is kept in UTC.
        if (time.Kind == DateTimeKind.Unspecified)
          time = DateTime.SpecifyKind(time, DateTimeKind.Local).ToUniversalTime();

        // Points read before the first time are moved to it.
        if (gpsRoute != null && gpsRoute.StartTime == DateTime.MinValue)
        {
          IGPSRoute newGpsRoute = new GPSRoute();
          foreach (ITimeValueEntry<IGPSPoint> point in gpsRoute)
            newGpsRoute.Add(time, point.Value);
          gpsRoute = newGpsRoute;
        }
      }

      float elevation = float.NaN;
      if (elevationSpecified)
        elevation = (float)elevationMeters;
      IGPSPoint gpsPoint = new GPSPoint((float)latitude, (float)longitude, elevation);
      if (gpsRoute == null || gpsRoute.Count == 0)
      {
        gpsRoute = new GPSRoute();
        gpsRoute.Add(time, gpsPoint);
        return time;
      }
      if (time >= gpsRoute.EntryDateTime(gpsRoute[gpsRoute.Count - 1]))
      {
        gpsRoute.Add(time, gpsPoint);
        return time;
      }
      return DateTime.MinValue;
    }

    /// <summary>
    /// Adds the number in the child element name (with the element's own prefix) to the track,
    /// created on its first value; a missing or unreadable value adds nothing.
    /// </summary>
    protected static void AddElementTrackPoint(XmlNamespaceManager nsmgr, XmlElement element, string name, ref INumericTimeDataSeries track, DateTime time)
    {
      XmlNode xmlNode = element.SelectSingleNode("./" + element.Prefix + ":" + name, nsmgr);
      if (xmlNode != null)
      {
        float value;
        try
        {
          value = (float)XmlConvert.ToDouble(xmlNode.InnerText);
        }
        catch (FormatException)
        {
          return;
        }
        if (track == null)
          track = new NumericTimeDataSeries();
        track.Add(time, value);
      }
    }
  }
}
