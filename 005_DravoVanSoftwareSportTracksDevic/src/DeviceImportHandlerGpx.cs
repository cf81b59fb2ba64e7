/*
 * Imports GPX tracks from a device. BeginReadData asks for the GPX history, and the single
 * HandleFinishReadFromDevice call trims the returned XML and hands it to a thread-pool worker. The
 * worker deserializes it into the gpxType classes and turns each track into one activity,
 * collecting positions, then heart rate and cadence from Garmin track point extensions. Series
 * times and the start time are shifted by the configured hour adjustment, and success or failure
 * is reported through the base class flags.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Device.GarminGPS;
using GarminGPS.Xml.Topografix.Gpx11;

namespace DravoVanSoftware.SportTracks.Device.GarminAPI
{
  class DeviceImportHandlerGpx : DeviceImportHandlerBase, IDeviceImportHandler
  {
    string xmlData;

    public DeviceImportHandlerGpx(DeviceConfigurationInfo configInfo, GarminGPS.Device device, IJobMonitor monitor, IImportResults importResults, GarminDeviceControl deviceControl)
      : base(configInfo, device, monitor, importResults, deviceControl)
    {
    }

    public bool DoStatusUpdate 
    {
      get
      {
        return true;
      }
    }

    public void BeginReadData()
    {
      deviceControl.ReadGpxHistory(device);
    }

    public void HandleFinishReadFromDevice(string data)
    {
      monitor.StatusText = CommonResources.Text.Devices.ImportJob_Status_ImportComplete;
      // Stored in a field because the worker reads it later from another thread.
      xmlData = TrimTextXml(data);

      ThreadPool.QueueUserWorkItem(ProcessActivitiesWorker, this);
    }

    private static void ProcessActivitiesWorker(object state)
    {
      DeviceImportHandlerGpx me = (state as DeviceImportHandlerGpx);
      me.ProcessGpxData();
    }

    private void ProcessGpxData()
    {
      try
      {
        CurrentActivity = 0;
        
        XmlSerializer xs = new XmlSerializer(typeof(gpxType));
        gpxType myGpx = null;
        XmlReaderSettings readerSettings = new XmlReaderSettings();
        // DTDs are ignored and no resolver is set, so the reader fetches nothing outside the
        // string.
        readerSettings.DtdProcessing = DtdProcessing.Ignore;
        readerSettings.XmlResolver = null;
        using (TextReader txr = new StringReader(xmlData))
        using (XmlReader xr = XmlReader.Create(txr, readerSettings))
          myGpx = (gpxType)xs.Deserialize(xr);
        // A file with no tracks still completes, with zero activities imported.
        if ((myGpx != null) && (myGpx.trk != null))
        {
          TotalActivities = myGpx.trk.Length;
          XmlNamespaceManager nsmgr = null;
          foreach (trkType track in myGpx.trk)
          {
            // The namespace manager is built from the first matching extension element and then
            // reused for every later track; a track without usable times yields null but is still
            // counted.
            ReadActivity(ref nsmgr, track);
            ++CurrentActivity;
          }
        }

        SetAsyncImportCompletedFlag();
      }
      catch (Exception ex)
      {
        monitor.StatusText = CommonResources.Text.Devices.ImportJob_Status_ImportError;
        monitor.ErrorText = ex.Message;
        SetAsyncImportFailedFlag();
      }
    }

    private IActivity ReadActivity(ref XmlNamespaceManager nsmgr, trkType track)
    {
      if ((track == null) || (track.trkseg == null))
        return null;

      // Activity elements
      IGPSRoute gpsRoute = null;
      INumericTimeDataSeries hrt = null;
      INumericTimeDataSeries cad = null;

      // Extract the different tracks
      for (int i = 0; i < track.trkseg.Length; ++i)
      {
        trksegType trkSeg = track.trkseg[i];
        if (trkSeg.trkpt != null)
        {
          foreach (wptType wpt in trkSeg.trkpt)
          {
            // Coordinates are cast from the generated classes to double; the returned time gates
            // the extension reads below.
            DateTime dt = AddActivityPoint(ref gpsRoute, wpt.time, wpt.timeSpecified, (double)wpt.ele, wpt.eleSpecified, (double)wpt.lat, (double)wpt.lon);
            if ((wpt.extensions != null) && (wpt.extensions.Any != null))
            {
              // Extended elements
              foreach (XmlElement child in wpt.extensions.Any)
                if (child.NamespaceURI == "http://www.garmin.com/xmlschemas/TrackPointExtension/v1")
                  if (child.LocalName == "TrackPointExtension")
                  {
                    // Created once, with the prefix of the first extension element seen, so later
                    // elements are looked up under that prefix.
                    if (nsmgr == null)
                    {
                      nsmgr = new XmlNamespaceManager(child.OwnerDocument.NameTable);
                      nsmgr.AddNamespace(child.Prefix, child.NamespaceURI);
                    }
                    // Heart rate and cadence are stored only when the point had a time, since the
                    // series are keyed by it.
                    if (dt != DateTime.MinValue)
                    {
                      // Garmin Extensions
                      AddElementTrackPoint(nsmgr, child, "hr", ref hrt, dt);
                      AddElementTrackPoint(nsmgr, child, "cad", ref cad, dt);
                    }
                  }
            }
          }
        }
      }

      // Create the activity if valid
      DateTime startTime = DateTime.MinValue;
      // The start is the earliest first time among route, heart rate and cadence; MinValue means
      // none had entries, and then no activity is created.
      if (gpsRoute != null)
      {
        if (gpsRoute.Count > 0)
          startTime = gpsRoute.StartTime;
      }
      if (hrt != null)
      {
        if (hrt.Count > 0)
        {
          if ((startTime == DateTime.MinValue) || (hrt.StartTime < startTime))
            startTime = hrt.StartTime;
        }
      }
      if (cad != null)
      {
        if (cad.Count > 0)
        {
          if ((startTime == DateTime.MinValue) || (cad.StartTime < startTime))
            startTime = cad.StartTime;
        }
      }

      if (startTime != DateTime.MinValue)
      {
        // Example: with HoursAdjustment -2, a first point at 10:00 gives an activity starting at
        // 08:00; the loops below shift every entry the same way.
        startTime = startTime.AddHours(configInfo.HoursAdjustment);
        IActivity activity = importResults.AddActivity(startTime);
        activity.Metadata.Source = string.Format(CommonResources.Text.Devices.ImportJob_ActivityImportSource, device.DisplayName);

        if (gpsRoute != null)
        {
          if (gpsRoute.Count > 0)
          {
            activity.GPSRoute = new GPSRoute();
            foreach (ITimeValueEntry<IGPSPoint> e in gpsRoute)
              activity.GPSRoute.Add(gpsRoute.EntryDateTime(e).AddHours(configInfo.HoursAdjustment), e.Value);  // Fix hours adjustment
          }
        }
        if (hrt != null)
        {
          if (hrt.Count > 0)
          {
            activity.HeartRatePerMinuteTrack = new NumericTimeDataSeries();
            foreach (ITimeValueEntry<float> e in hrt)
              activity.HeartRatePerMinuteTrack.Add(hrt.EntryDateTime(e).AddHours(configInfo.HoursAdjustment), e.Value);  // Fix hours adjustment
          }
        }
        if (cad != null)
        {
          if (cad.Count > 0)
          {
            activity.CadencePerMinuteTrack = new NumericTimeDataSeries();
            foreach (ITimeValueEntry<float> e in cad)
              activity.CadencePerMinuteTrack.Add(cad.EntryDateTime(e).AddHours(configInfo.HoursAdjustment), e.Value);  // Fix hours adjustment
          }
        }

        // Compute time and distance if not specified
        ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
        // Only zero totals are filled, from info computed over the tracks just copied.
        if (activity.TotalTimeEntered.TotalSeconds == 0.0)
          activity.TotalTimeEntered = info.Time;
        if (activity.TotalDistanceMetersEntered == 0.0)
          activity.TotalDistanceMetersEntered = (float)info.DistanceMeters;
        // Clears the cached info computed from this activity's tracks.
        ActivityInfoCache.Instance.ClearInfo(activity);
        // Entered totals are used only when the activity has none of these tracks.
        activity.UseEnteredData = ((activity.GPSRoute == null) && (activity.ElevationMetersTrack == null) && (activity.DistanceMetersTrack == null) && (activity.HeartRatePerMinuteTrack == null) && (activity.CadencePerMinuteTrack == null));

        return activity;
      }

      return null;
    }
  }
}
