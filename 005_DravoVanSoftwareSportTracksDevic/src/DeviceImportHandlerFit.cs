/*
 * Imports activities from a device in two phases driven by repeated callbacks. BeginReadData
 * requests the FIT directory. Each HandleFinishReadFromDevice call then either parses that
 * directory into a queue of file paths or stores the data just read for one path, and asks for the
 * next path. When the queue is empty, a thread-pool worker decodes the stored data, parses it with
 * FileImporter_FIT and reports success or failure through the base class flags. readState, the
 * queue and the stored-data dictionary are shared across these calls, so the calls must come in
 * that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Device.GarminAPI.FitFile;
using DravoVanSoftware.SportTracks.Device.GarminGPS;
using System.Threading;
using System.Diagnostics;

namespace DravoVanSoftware.SportTracks.Device.GarminAPI
{
  class DeviceImportHandlerFit : DeviceImportHandlerBase, IDeviceImportHandler
  {
    private enum ReadState
    {
      ReadingDirectory,
      ReadingDetail
    }

    /// <summary>
    /// Decides whether the next HandleFinishReadFromDevice call carries the directory listing or
    /// one activity's data.
    /// </summary>
    private ReadState readState;

    private IList<string> activitiesToReadDetail = new List<string>();
    private string activityBeingRead = "";
    private int totalActivitiesToRead = 0;
    /// <summary>
    /// Maps each requested file path to the raw text returned for it, which is decoded only later
    /// in ProcessFitData.
    /// </summary>
    private IDictionary<string, string> readActivitiesCompressedFITData = new Dictionary<string, string>();

    public DeviceImportHandlerFit(DeviceConfigurationInfo configInfo, GarminGPS.Device device, IJobMonitor monitor, IImportResults importResults, GarminDeviceControl deviceControl)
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
      readState = ReadState.ReadingDirectory;
      deviceControl.ReadFitnessDirectoryFit(device);
    }

    public void HandleFinishReadFromDevice(string data)
    {
      if (readState == ReadState.ReadingDirectory)
      {
        readState = ReadState.ReadingDetail;
        ProcessReadDirectoryResults(data);
        // Cleared so that the directory text passed in this same call is not stored as activity
        // data below.
        activityBeingRead = "";
        totalActivitiesToRead = activitiesToReadDetail.Count;
      }

      if (activityBeingRead.Length > 0)
      {
        // If a path appears twice in the directory, the later read replaces the earlier one, so
        // each path is parsed only once.
        if (readActivitiesCompressedFITData.ContainsKey(activityBeingRead))
          readActivitiesCompressedFITData.Remove(activityBeingRead);
        readActivitiesCompressedFITData[activityBeingRead] = data;
        Trace.WriteLine("Save activity data");
      }

      if (activitiesToReadDetail.Count > 0)
      {
        activityBeingRead = activitiesToReadDetail[0];
        activitiesToReadDetail.RemoveAt(0);

        if (totalActivitiesToRead > 0)
        {
          // Fraction of files requested so far: with 4 queued, taking the first leaves 3, which
          // gives (4 - 3) / 4 = 0.25.
          monitor.PercentComplete = (float)(totalActivitiesToRead - activitiesToReadDetail.Count) / (float)totalActivitiesToRead;
          string parms = "(" + activityBeingRead + ")";
          monitor.StatusText = string.Format(CommonResources.Text.Devices.ImportJob_Status_Reading, parms);
        }

        Trace.WriteLine("Start read of activity " + activityBeingRead);
        deviceControl.ReadFitHistory(device, activityBeingRead);
      }
      else
      {
        monitor.StatusText = CommonResources.Text.Devices.ImportJob_Status_ImportComplete;

        // Parsing runs off the callback thread; an empty directory reaches this branch on the
        // first call and imports nothing.
        ThreadPool.QueueUserWorkItem(ProcessActivitiesWorker, this);
      }
    }

    private void ProcessReadDirectoryResults(string data)
    {
      data = TrimCompressedXml(data);
      XmlDocument doc = new XmlDocument();
      doc.XmlResolver = null;
      doc.LoadXml(data);
      XmlElement root = doc.DocumentElement;
      XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
      nsmgr.AddNamespace("ns", root.NamespaceURI);
      XmlNodeList nodes = root.SelectNodes("ns:File", nsmgr);
      foreach (XmlNode node in nodes)
      {
        XmlNode typeNode = node.SelectSingleNode("ns:FitId/ns:FileType", nsmgr);
        XmlNode creationNode = node.SelectSingleNode("ns:CreationTime", nsmgr);
        if ((typeNode != null) && (creationNode != null))
        {
          string sportType = typeNode.InnerText;
          if (sportType == "4") // only fitness directories
          {
            DateTime creationTime = XmlConvert.ToDateTime(creationNode.InnerText, XmlDateTimeSerializationMode.Utc);
            string path = ((XmlElement)node).GetAttribute("Path");
            // With ImportOnlyNew off, every matching file is queued; with it on, a file is skipped
            // when an activity already exists at its UTC creation time.
            if ((!configInfo.ImportOnlyNew) || (!ActivityExists(creationTime)))
              activitiesToReadDetail.Add(path);
          }
        }
      }
      Trace.WriteLine("Directory has " + activitiesToReadDetail.Count + " activities");
    }

    private static void ProcessActivitiesWorker(object state)
    {
      DeviceImportHandlerFit me = (state as DeviceImportHandlerFit);
      me.ProcessFitData();
    }

    private void ProcessFitData()
    {
      try
      {
        CurrentActivity = 0;
        TotalActivities = readActivitiesCompressedFITData.Count;
        Trace.WriteLine("ProcessFITData for " + readActivitiesCompressedFITData.Count + " activities");
        foreach (string data in readActivitiesCompressedFITData.Values)
        {
          // Invalid base64 or a parse error throws and lands in the catch below, which stops the
          // remaining files.
          MemoryStream ms = new MemoryStream(System.Convert.FromBase64String(TrimCompressedXml(data)));
          using (ms)
          {
            FileImporter_FIT importProvider = new FileImporter_FIT();

            // Parse the file
            importProvider.Import(ms, monitor, importResults);
            ++CurrentActivity;
          }
          ++CurrentActivity;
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

  }
}
