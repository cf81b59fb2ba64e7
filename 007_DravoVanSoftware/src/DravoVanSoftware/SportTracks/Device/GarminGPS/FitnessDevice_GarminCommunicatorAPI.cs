/*
 * Imports workout activities from a connected fitness device into the host's import results,
 * running Import in two calls. The first call only arms doImport and signals the monitor. The
 * second creates a GarminDeviceControl and wires its events in sequence: ReadyChanged initializes
 * it and starts FindDevices, FinishFindDevices picks a device and starts a TCX or GPX history
 * read, ProgressReadFromDevice reports read progress and forwards cancellation, and
 * FinishReadFromDevice queues the XML to a thread-pool worker. The worker deserializes the XML and
 * turns each TCX activity or GPX track into an IActivity with route, data tracks, laps and a
 * category. The handlers and the worker share this instance's fields (chosen format, progress
 * counters, category list), and outcomes reach the host only through the monitor's status, error
 * and PercentComplete values.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using GarminGPS.Xml.Garmin.v2;
using GarminGPS.Xml.Topografix.Gpx11;

namespace DravoVanSoftware.SportTracks.Device.GarminGPS
{
	/// <summary>
	/// Uses the Garmin Communicator API.
	/// </summary>
	class FitnessDevice_GarminCommunicatorAPI : IFitnessDevice, IDataImporter
	{
		#region Support classes & enums
		/// <summary>
		/// Bundles the four arguments ProcessActivities needs, so they can travel through the
		/// thread pool's single object state to ProcessActivitiesWorker.
		/// </summary>
		private class ProcessActivitiesData
		{
			public IJobMonitor          Monitor;
			public IImportResults       ImportResults;
			public string               XmlData;
			public XmlDataTypes         XmlDataType;
			//------------------------------------------------------------
			public ProcessActivitiesData ( IJobMonitor monitor, IImportResults importResults, string xmlData, XmlDataTypes xmlDataType )
			{
				Monitor       = monitor;
				ImportResults = importResults;
				XmlData       = xmlData;
				XmlDataType   = xmlDataType;
			}
		}
      //------------------------------------------------------------
      internal enum XmlDataTypes { Gpx, Tcx }
		#endregion

		#region Private data
      /// <summary>
      /// Alternates between the two phases of Import: false means the next call is the first phase,
      /// which sets it to true; the second phase sets it back to false.
      /// </summary>
      private bool                           doImport      = false;
      private Guid                           id;
      private string                         name;
      private Image                          image;
      /// <summary>
      /// Last in-range read percentage. A later value below it is counted as the start of a new
      /// read step.
      /// </summary>
      private double                         lastPercent;
      /// <summary>
      /// Denominator for PercentComplete while activities are processed; it is set from the parsed
      /// data before the read loops run.
      /// </summary>
      private int                            totalActivities;
      /// <summary>
      /// Numerator for PercentComplete while processing; ProcessActivities resets it to 0 and every
      /// loop iteration that CountActivities counted advances it by one.
      /// </summary>
      private int                            currentActivity;
      /// <summary>
      /// Starts empty and is replaced by the logbook's category list when one is available. While
      /// it is empty, SetActivityCategory can match nothing.
      /// </summary>
      private IList<IActivityCategory>       categories    = new List<IActivityCategory>();
      /// <summary>
      /// Maps a sport to the category name prefixes that SetActivityCategory tries, in array order.
      /// </summary>
      private IDictionary<Sport_t, string[]> sportCategoryLookup = new Dictionary<Sport_t, string[]>();
      /// <summary>
      /// Step number shown in the reading status as "(n)". It is bumped on each drop in read
      /// percentage and once more when the read finishes.
      /// </summary>
      private int                            importStepNumber = 1;
      /// <summary>
      /// Format chosen when the device's data types are inspected. It is handed to the worker so
      /// the matching serializer is used.
      /// </summary>
      private XmlDataTypes                   xmlDataType = XmlDataTypes.Tcx;
		#endregion

		#region Public
      //============================================================
      public FitnessDevice_GarminCommunicatorAPI ( Guid guid, string name, Image image )
      {
         id    = guid;
         this.name  = name;
         this.image = image;
         // Matching is by case-insensitive prefix of the category name, so a category named
         // "Running - Trail" matches the first entry, while a category named "Run" only matches on
         // the second entry.
         sportCategoryLookup.Add ( Sport_t.Running, new String [] { "Running", "Run" } );
         sportCategoryLookup.Add ( Sport_t.Biking, new String [] { "Cycling", "Biking", "Bike" } );
         sportCategoryLookup.Add ( Sport_t.Other, new String [] { "Other", "Misc" } );
      }

      //============================================================
      public Guid Id
      {
         get { return id; }
      }

      //============================================================
      public string Name
      {
         get { return name; }
      }

      //============================================================
      public Image Image
      {
         get { return image; }
      }

      //============================================================
      public bool Import ( string configurationInfo, IJobMonitor monitor, IImportResults importResults )
      {
         // check if this is the second invokation
         // or the first?

         if ( !doImport )
         {
            // import to access device
            doImport = true;
            // First phase: the device is not touched yet; the monitor is only given a status and
            // the foreground signal.
            monitor.StatusText = CommonResources.Text.Devices.ImportJob_Status_OpeningDevice;
            SetCallForegroundThreadFlag ( monitor );
            return true;
         }

         // device access - this is the second invokation when
         // the callback flags are all set and we're back
         // in the UI thread
         doImport = false;
         // A fresh control is created on every second-phase call. The handlers below close over it
         // together with monitor and importResults.
         GarminDeviceControl control = new GarminDeviceControl ();

         // Runs once device discovery finishes. It chooses a device, picks TCX or GPX, and starts
         // the read, or reports failure through the monitor.
         control.FinishFindDevices += delegate ( object sender, GarminDeviceControl.FinishFindDevicesEventArgs e )
         {
            // look at the devices detected, figure out which is the first one
            // with valid software version and the right data types
            Device deviceDetected = null;

            // if more than one device detected, prompt user to choose one device
            IList<Device> devicesAvailable = new List<Device> ();

            // Only devices with a non-empty software version other than "0" are kept. All others
            // are ignored, both for the default and for the prompt.
            if ( e.Devices.Length > 0 )
            {
               foreach ( Device device in e.Devices )
               {
                  if ( device.SoftwareVersion.Length > 0 && device.SoftwareVersion != "0" )
                  {
                     // The first kept device becomes the default, so with exactly one kept device
                     // no dialog is shown.
                     devicesAvailable.Add ( device );

                     // use the first device detected if none been selected (default)
                     if ( deviceDetected == null )
                        deviceDetected = device;
                  }
               }
            }

            // The prompt appears only when two or more devices qualify. It is preselected with the
            // default, and its Device property holds the user's choice afterwards.
            if ( devicesAvailable.Count > 1 )
            {
               PromptForDevice promptForDevice = new PromptForDevice ();
               promptForDevice.DevicesAvailable = devicesAvailable;
               promptForDevice.Device = deviceDetected;
               // Any dialog result other than OK is treated as a cancel and ends the import as
               // failed, without reading.
               if ( promptForDevice.ShowDialog () == DialogResult.OK )
               {
                  deviceDetected = promptForDevice.Device;
               }
               else
               {
                  // cancel
                  monitor.StatusText = CommonResources.Text.Devices.ImportJob_Status_Cancelled;
                  SetAsyncImportFailedFlag ( monitor );
                  return;
               }
            }

            // If the device offers neither readable format, no read is started and the import is
            // reported as failed.
            if ( deviceDetected != null )
            {
               // Scans every data type the device advertises. Each format counts only if its type,
               // extension (both compared case-insensitively) and CanRead all match.
               bool foundTcxHistory = false;
               bool foundGpxHistory = false;
               foreach ( DataType dataType in deviceDetected.DataTypes.DataType )
               {
                  if ( dataType.Type.Equals ( "fitnesshistory", StringComparison.InvariantCultureIgnoreCase )
                   &&  dataType.Extension.Equals ( "tcx", StringComparison.InvariantCultureIgnoreCase )
                   &&  dataType.CanRead )
                  {
                     foundTcxHistory = true;
                  }

                  if ( dataType.Type.Equals ( "gpsdata", StringComparison.InvariantCultureIgnoreCase )
                   &&  dataType.Extension.Equals ( "gpx", StringComparison.InvariantCultureIgnoreCase )
                   &&  dataType.CanRead )
                  {
                     foundGpxHistory = true;
                  }
               }

               // TCX history wins when both formats are readable; GPX is used only as the
               // fallback.
               if ( foundTcxHistory )
               {
                  xmlDataType = XmlDataTypes.Tcx;
                  control.ReadTcxHistory ( deviceDetected );
               }
               else if ( foundGpxHistory )
               {
                  xmlDataType = XmlDataTypes.Gpx;
                  control.ReadGpxHistory ( deviceDetected );
               }
               else
               {
                  monitor.StatusText = CommonResources.Text.Devices.ImportJob_Status_ImportComplete;
                  monitor.ErrorText  = CommonResources.Text.Devices.ImportJob_Status_ImportError;
                  SetAsyncImportFailedFlag ( monitor );
                  return;
               }

               // Resets the step state before the read so the first progress event is not taken as
               // a drop, and the status starts at "(1)".
               lastPercent = 0;
               importStepNumber = 1;
               UpdateReadingProgress ( monitor );
            }
            else
            {
               monitor.StatusText = CommonResources.Text.Devices.ImportJob_Status_ImportComplete;
               monitor.ErrorText  = Properties.Resources.No_Devices_Found;
               SetAsyncImportFailedFlag ( monitor );
               return;
            }
         };

         // Read progress handler. Percentages in 0..1 go to the monitor, and a fall in value
         // starts a new numbered step. For example, values 0.4, 0.9, then 0.1 move the status from
         // "(1)" to "(2)".
         control.ProgressReadFromDevice += delegate ( object sender, GarminDeviceControl.TransferProgressEventArgs e )
         {
            // A NaN percent returns early, which also skips the cancellation check for that event.
            if ( Double.IsNaN(e.Percent ) )
               return;

            // Values outside 0..1 are not shown, but the cancel check below still runs for them.
            if ( e.Percent >= 0 && e.Percent <= 1 )
            {
               if ( e.Percent < lastPercent )
               {
                  importStepNumber++;
                  UpdateReadingProgress ( monitor );
               }

               lastPercent = e.Percent;
               monitor.PercentComplete = (float)e.Percent;
            }

            // Cancellation is polled only here, so it takes effect on the next progress event
            // after the user cancels.
            if ( monitor.Cancelled )
            {
               control.CancelReadFromDevice ();
            }
         };

         // Read completion: a failed transfer ends the import as failed; a successful one hands
         // the XML to the worker.
         control.FinishReadFromDevice += delegate ( object sender, GarminDeviceControl.TransferCompleteEventArgs e )
         {
            if ( !e.Success )
            {
               monitor.StatusText = CommonResources.Text.Devices.ImportJob_Status_ImportComplete;
               monitor.ErrorText = CommonResources.Text.Devices.ImportJob_Status_ImportError;
               SetAsyncImportFailedFlag ( monitor );
               return;
            }

            monitor.StatusText = CommonResources.Text.Devices.ImportJob_Status_ImportComplete;
            // One more step for the parsing stage. After a single-step read the status shows
            // "(2)".
            importStepNumber++;
            UpdateReadingProgress ( monitor );

            // Parsing and activity creation run on a pool thread. The format value is captured
            // into the state object at this moment, so a later change to the field does not affect
            // this run.
            ThreadPool.QueueUserWorkItem ( new WaitCallback ( ProcessActivitiesWorker ), new ProcessActivitiesData ( monitor, importResults, e.XmlData, xmlDataType ) );
         };

         // The control signals readiness through this event. Only after Initialize succeeds is
         // FindDevices called, and the FinishFindDevices handler is already attached by then.
         control.ReadyChanged += delegate ( object sender, EventArgs e )
         {
            if ( control.Initialize () )
            {
               control.FindDevices ();
            }
            else
            {
               monitor.StatusText = CommonResources.Text.Devices.ImportJob_Status_ImportComplete;
               monitor.ErrorText  = Properties.Resources.Communicator_Plugin_Initialize_Error;
               SetAsyncImportFailedFlag ( monitor );
            }
         };
         // Returns while device work is still pending; the eventual success or failure is reported
         // only through the monitor.
         return true;
      }

      //============================================================
      public string Configure ( string configurationInfo )
      {
         // No settings are kept, so the configuration string is always empty.
         return "";
      }

      //============================================================
      public string ConfiguredDescription ( string configurationInfo )
      {
         return this.Name;
      }
		#endregion

		#region Private
      //============================================================
      private void SetCallForegroundThreadFlag ( IJobMonitor monitor )
      {
         // Leaves PercentComplete at -1 after passing through 0. Import's first phase returns
         // right after this call.
         monitor.PercentComplete = 0.0f;
         monitor.PercentComplete = -1.0f;
      }

      //============================================================
      private void SetAsyncImportCompletedFlag ( IJobMonitor monitor )
      {
         // Leaves PercentComplete at -2 after passing through 1. It is set only at the end of a
         // ProcessActivities run that raised no exception.
         monitor.PercentComplete = 1.0f;
         monitor.PercentComplete = -2.0f;
      }

      //============================================================
      private void SetAsyncImportFailedFlag ( IJobMonitor monitor )
      {
         // Leaves PercentComplete at -3 after passing through 1. It is used for every failure and
         // cancellation path, from the dialog through parsing.
         monitor.PercentComplete = 1.0f;
         monitor.PercentComplete = -3.0f;
      }

      //============================================================
      private void UpdateReadingProgress ( IJobMonitor monitor )
      {
         // Inserts the current step in parentheses into the reading status, for example "(2)".
         monitor.StatusText = String.Format ( CommonResources.Text.Devices.ImportJob_Status_Reading, "(" + importStepNumber + ")" );
      }

      //============================================================
      private void ProcessActivitiesWorker ( object state )
      {
         // The state is always the ProcessActivitiesData built in the FinishReadFromDevice
         // handler.
         ProcessActivitiesData data = (ProcessActivitiesData)state;
         ProcessActivities ( data.Monitor, data.ImportResults, data.XmlData, data.XmlDataType );
      }

      //============================================================
      private void ProcessActivities ( IJobMonitor monitor, IImportResults importResults, String xmlData, XmlDataTypes xmlDataType )
      {
         // remove extraneous white space, in particular,
         // trailing carriage returns wich can confused the
         // TextReader/XmlReader
         xmlData = xmlData.TrimEnd ( '\n', '\0' );
         // Unlike the TrimEnd above, which touches only trailing newline and null characters, this
         // removes every U+0004 character anywhere in the text.
         xmlData = xmlData.Replace ( "\u0004", "" );

         // Declared outside the try so the finally block can close it even when deserialization
         // throws.
         StringReader stringReader = null;
         try
         {
            stringReader = new StringReader ( xmlData );

            // The category list is refreshed on each run when the logbook is reachable; otherwise
            // the list from the previous run, or the initial empty list, stays in use.
            if ( Plugin.Instance.Application != null
              && Plugin.Instance.Application.Logbook != null )
            {
               categories = Plugin.Instance.Application.Logbook.ActivityCategories;
            }

            // Reset before either format is read so progress for this run starts from 0.
            currentActivity = 0;
            switch ( xmlDataType )
            {
            case XmlDataTypes.Tcx:
               // serialize xml to create training center database
               XmlSerializer tcxSerializer = new XmlSerializer ( typeof(TrainingCenterDatabase_t) );
               TrainingCenterDatabase_t tcd ;
               {
                  // Malformed XML throws here and is reported through the catch below as an import
                  // error.
                  tcd = (TrainingCenterDatabase_t) tcxSerializer.Deserialize ( stringReader );
               }

               // add the activities from the data source
               totalActivities = CountActivities ( tcd.Activities );
               // The count is computed first because the per-activity progress divides by it.
               ReadActivities ( monitor, importResults, tcd.Activities );
               break;

            case XmlDataTypes.Gpx:
               // serialize xml to create gpx data
               XmlSerializer gpxSerializer = new XmlSerializer ( typeof(gpxType) );
               gpxType gpx ;
               {
                  // Deserialized into the GPX 1.1 object model; only its trk elements are used
                  // below.
                  gpx = (gpxType) gpxSerializer.Deserialize ( stringReader );
               }

               // add the activities from the data source
               if ( gpx == null )
                  break;

               // Without tracks nothing is imported, yet the run still ends with the completion
               // signal.
               if ( gpx.trk != null )
               {
                  // Each track becomes at most one activity, so the track count is the progress
                  // denominator.
                  totalActivities = gpx.trk.Length;
                  ReadActivities ( monitor, importResults, gpx.trk );
               }
               break;
            }

            // Reached even when no activity was created, for example when the GPX result is null.
            SetAsyncImportCompletedFlag ( monitor );
         }
         catch ( Exception e )
         {
            // Any exception during parsing or activity creation ends here. Its message becomes the
            // monitor's error text and the run is flagged as failed; activities already added are
            // not removed.
            Trace.WriteLine ( e.StackTrace );
            monitor.StatusText = CommonResources.Text.Devices.ImportJob_Status_ImportError;
            monitor.ErrorText  = e.Message;
            SetAsyncImportFailedFlag ( monitor );
         }
         finally
         {
            // Closes the reader on every path, including after an exception.
            if ( stringReader != null )
               stringReader.Close ();
         }
      }

      //============================================================
      private void ReadActivities ( IJobMonitor monitor, IImportResults importResults, ActivityList_t activities )
		{
         // A TCX file without an Activities element imports nothing and leaves progress untouched.
         if ( activities == null )
            return;

         // create activities from activity data
         IActivity activity;
         // Plain activities are read first, then multisport sessions, so the result order follows
         // that grouping.
         if ( activities.Activity != null )
         {
            foreach ( Activity_t activityT in activities.Activity )
            {
               // Returns null for an activity with no laps; progress below still advances, so the
               // count stays in step with CountActivities.
               activity = ReadActivity ( monitor, importResults, activityT );
               if ( activity != null )
               {
                  SetActivityCategory ( categories, activityT.Sport, activity );
               }

               // update progress
               currentActivity++;
               // Because the increments mirror CountActivities case by case, the last one gives
               // exactly 1.0. For example, the third of four activities gives 0.75.
               monitor.PercentComplete = (float) currentActivity / (float) totalActivities;
            }
         }

         // create activities from multisport activity data
         if ( activities.MultiSportSession != null )
         {
            // Each leg of a session becomes its own activity; the session itself creates no
            // combined activity.
            IActivity multisportActivity;
            foreach ( MultiSportSession_t multisportT in activities.MultiSportSession )
            {
               // create activity from firstsport
               if ( multisportT.FirstSport != null && multisportT.FirstSport.Activity != null )
               {
                  // The first leg is read only when both FirstSport and its Activity are present,
                  // matching the counting rule.
                  multisportActivity = ReadActivity ( monitor, importResults, multisportT.FirstSport.Activity );
                  if ( multisportActivity != null )
                  {
                     SetActivityCategory ( categories, multisportT.FirstSport.Activity.Sport, multisportActivity );
                  }

                  // update progress
                  currentActivity++;
                  monitor.PercentComplete = (float) currentActivity / (float) totalActivities;
               }

               // create activity from next sport
               if ( multisportT.NextSport != null )
               {
                  // Legs with a null Activity are skipped and not counted, matching
                  // CountActivities.
                  foreach ( NextSport_t nextsportT in multisportT.NextSport )
                  {
                     if ( nextsportT.Activity != null )
                     {
                        multisportActivity = ReadActivity ( monitor, importResults, nextsportT.Activity );
                        if ( multisportActivity != null )
                        {
                           // Each next sport is categorized with the first sport's Sport value,
                           // not its own, when the session has a first sport.
                           SetActivityCategory ( categories, ( multisportT.FirstSport != null && multisportT.FirstSport.Activity != null ) ? multisportT.FirstSport.Activity.Sport : nextsportT.Activity.Sport, multisportActivity );
                        }

                        // update progress
                        currentActivity++;
                        // Same progress update as for plain activities.
                        monitor.PercentComplete = (float) currentActivity / (float) totalActivities;
                     }
                  }
               }
            }
         }
      }

      //============================================================
      private IActivity ReadActivity ( IJobMonitor monitor, IImportResults importResults, Activity_t inActivity )
		{
			// An activity without laps is dropped before anything is added to the import results.
			if ( inActivity == null
			  || inActivity.Lap == null
			  || inActivity.Lap.Length < 1 )
				return null;

			// add activity
			DateTime startTime = inActivity.Lap [ 0 ].StartTime ;
         // The start time is that of the first lap. The activity is added to the results before
         // any data is read, so it stays there even if no track data follows.
         IActivity activity = importResults.AddActivity ( startTime );
			activity.HasStartTime = true;

			// Create empty data tracks (so we can check later if there is any data)
         activity.ElevationMetersTrack      = new NumericTimeDataSeries ();
         // These series start empty on purpose: the counts checked after the lap loop decide which
         // tracks are kept.
         activity.DistanceMetersTrack       = new DistanceDataTrack ();
         activity.HeartRatePerMinuteTrack   = new NumericTimeDataSeries ();
         activity.CadencePerMinuteTrack     = new NumericTimeDataSeries ();
         activity.PowerWattsTrack           = new NumericTimeDataSeries ();

			// Newlines in notes are converted to the platform line ending.
			activity.Notes = inActivity.Notes;
         if ( activity.Notes != null )
            activity.Notes = activity.Notes.Replace ( "\n", Environment.NewLine );

         // Tracks whether the previous trackpoint carried no data at all; two such points in a row
         // produce a timer pause.
         bool pausedPrev = false;
			// DateTime.MinValue stands for "no previous trackpoint yet", which lets the first
			// point pass the time check.
			DateTime prevTime = DateTime.MinValue;
			int lapIndex = 0;
			foreach ( ActivityLap_t lap in inActivity.Lap )
			{
				// Calories, distance and duration are summed over all laps into the activity's
				// entered totals.
				activity.TotalCalories += lap.Calories;
            activity.TotalDistanceMetersEntered += (float)lap.DistanceMeters;
            activity.TotalTimeEntered = TimeSpan.FromSeconds ( activity.TotalTimeEntered.TotalSeconds + lap.TotalTimeSeconds );

            // Get lap info
            ILapInfo lapInfo = activity.Laps.Add ( lap.StartTime, TimeSpan.FromSeconds ( lap.TotalTimeSeconds ) );
            lapInfo.TotalDistanceMeters = (float)lap.DistanceMeters;
            lapInfo.TotalCalories       = (float)lap.Calories;
            // A lap counts as rest only when its intensity is Resting.
            lapInfo.Rest                = lap.Intensity == Intensity_t.Resting;
            lapInfo.Notes               = lap.Notes;

            if ( lap.AverageHeartRateBpm != null )
            {
               // Average heart rate is copied only when the lap provides it.
               lapInfo.AverageHeartRatePerMinute = (float) lap.AverageHeartRateBpm.Value;
            }
            
            if ( lap.CadenceSpecified )
            {
               lapInfo.AverageCadencePerMinute  = (float) lap.Cadence;
            }

				// Adds a marker at the cumulative distance after every lap except the last. For
				// laps of 1000, 1500 and 800 m, markers are added at 1000 and 2500.
				if ( lapIndex < inActivity.Lap.Length-1 )
				{
               // add lap marker
               activity.DistanceMarkersMeters.Add ( activity.TotalDistanceMetersEntered );
				}

				// Get points
				if ( lap.Track != null )
				{
					// Trackpoints from every track segment of every lap feed the same activity
					// tracks in file order.
					foreach ( Track_t track in lap.Track )
					{
						if ( track.Trackpoint != null )
						{
							for ( int i = 0; i < track.Trackpoint.Length; ++i )
							{
                        Trackpoint_t point = track.Trackpoint [ i ];
                        // A point counts as stopped unless at least one of the fields below adds
                        // data.
                        bool isStopped = true;

                        // A point earlier than the previous one is skipped entirely, though
                        // prevTime is still set to its time below.
                        if ( prevTime == DateTime.MinValue || point.Time >= prevTime )
                        {
                           // position
                           if ( point.Position != null )
                           {
                              // With a position, altitude goes into the GPS point rather than the
                              // separate elevation track.
                              AddActivityPoint ( activity, point.Time, true, point.AltitudeMeters, point.AltitudeMetersSpecified, point.Position.LatitudeDegrees, point.Position.LongitudeDegrees );
                              isStopped = false;
                           }
                           else
                           {
                              // altitude
                              if ( point.AltitudeMetersSpecified )
                              {
                                 // Altitude goes into the elevation track only when the point has
                                 // no position.
                                 AddTrackPoint ( activity.ElevationMetersTrack, point.Time, (float)point.AltitudeMeters );
                                 isStopped = false;
                              }
                           }

                           // distance
                           if ( point.DistanceMetersSpecified )
                           {
                              // Every series is filled through AddTrackPoint, which drops values
                              // earlier than the series' last entry.
                              AddTrackPoint ( activity.DistanceMetersTrack, point.Time, (float)point.DistanceMeters );
                              isStopped = false;
                           }

                           // hr
                           if ( point.HeartRateBpm != null )
                           {
                              // Heart rate is stored as the point's bpm value.
                              AddTrackPoint ( activity.HeartRatePerMinuteTrack, point.Time, point.HeartRateBpm.Value );
                              isStopped = false;
                           }

                           // cadence
                           if ( point.CadenceSpecified )
                           {
                              // Standard cadence is stored here; run cadence from the extension
                              // below goes into the same series.
                              AddTrackPoint ( activity.CadencePerMinuteTrack, point.Time, point.Cadence );
                              isStopped = false;
                           }

                           // power
                           // gotta dig it from the bunch of crazy Any
                           if ( point.Extensions != null )
                           {
                              // Power and run cadence live in extension elements that the
                              // serializer leaves as raw XML.
                              XmlElement [] elements = point.Extensions.Any;
                              if ( elements != null )
                              {
                                 foreach ( XmlElement attach in elements )
                                 {
                                    // Only the TPX element in the activity extension namespace is
                                    // inspected, and only its direct children are read.
                                    if ( attach.NamespaceURI == "http://www.garmin.com/xmlschemas/ActivityExtension/v2"
                                      && attach.Name == "TPX"
                                      && attach.ChildNodes != null )
                                    {
                                       // what is attached to the Trackpoint_t
                                       foreach ( XmlNode child in attach.ChildNodes )
                                       {
                                          // Watts values go into the power series; text that
                                          // XmlConvert cannot parse is skipped without marking the
                                          // point as having data.
                                          if ( child.Name == "Watts" )
                                          {
                                             try
                                             {
                                                // found power
                                                float value = (float) XmlConvert.ToDouble ( child.InnerText );
                                                AddTrackPoint ( activity.PowerWattsTrack, point.Time, value );
                                                isStopped = false;
                                             }
                                             catch
                                             {
                                                // ERROR: skip
                                             }
                                          }
                                          else if ( child.Name == "RunCadence" )
                                          {
                                             // RunCadence values go into the cadence series.
                                             // Parsing follows XmlConvert's XML number rules, so a
                                             // culture-specific decimal comma fails and is
                                             // skipped.
                                             try
                                             {
                                                // found cadence
                                                float value = (float) XmlConvert.ToDouble ( child.InnerText );
                                                AddTrackPoint ( activity.CadencePerMinuteTrack, point.Time, value );
                                                isStopped = false;
                                             }
                                             catch
                                             {
                                                // ERROR: skip
                                             }
                                          }
                                       }
                                    }
                                 }
                              }
                           }

                           // create timerstops if this is an actively moving
                           // chain of points in between breaks of data
                           if ( isStopped )
                           {
                              // A pause spans from the previous point's time to this point's time,
                              // and only when both points were empty. For example, empty points at
                              // 10:00:05 and 10:00:10 give the pause 10:00:05–10:00:10.
                              if ( pausedPrev )
                              {
                                 activity.TimerPauses.Add ( new ValueRange<DateTime> ( prevTime, point.Time ) );
                              }
                           }
                        }

							   // Updated for every point, including points skipped for going back
							   // in time.
							   prevTime = point.Time;
                        pausedPrev = isStopped;
                     }
						}
					}
				}
				// Counts laps so the marker check above can tell the last lap.
				lapIndex++;
			}
			
			// Remove the data tracks if there is nothing in it.
         if ( activity.ElevationMetersTrack.Count == 0 )
            activity.ElevationMetersTrack = null;
         // Empty series are set to null so the host sees no track rather than an empty one.
         if ( activity.DistanceMetersTrack.Count == 0 )
            activity.DistanceMetersTrack = null;
         if ( activity.HeartRatePerMinuteTrack.Count == 0 )
            activity.HeartRatePerMinuteTrack = null;
         if ( activity.CadencePerMinuteTrack.Count == 0 )
            activity.CadencePerMinuteTrack = null;
			if ( activity.PowerWattsTrack.Count == 0 )
				activity.PowerWattsTrack = null;

			// activity information
			ActivityInfo info = ActivityInfoCache.Instance.GetInfo ( activity );
         // When the laps provided no duration, the duration computed from the tracks is used
         // instead.
         if ( activity.TotalTimeEntered.TotalSeconds == 0 )
            activity.TotalTimeEntered = info.Time;
         // Likewise, a zero entered distance is replaced by the distance computed from the tracks.
         if ( activity.TotalDistanceMetersEntered == 0 )
            activity.TotalDistanceMetersEntered = (float)info.DistanceMeters;
			// Drops the cached info for this activity once the two totals have been taken from it.
			ActivityInfoCache.Instance.ClearInfo ( activity );

         // Use the entered information if there is no supplementary data tracks
         activity.UseEnteredData = ( activity.GPSRoute == null
            && activity.ElevationMetersTrack == null
            && activity.DistanceMetersTrack == null
            && activity.HeartRatePerMinuteTrack == null
            && activity.CadencePerMinuteTrack == null );

         // Power data is not part of the UseEnteredData test above, so an activity with only power
         // data still uses entered data.
         return activity;
		}

      //============================================================
      bool SetActivityCategory ( IList<IActivityCategory> categories, Sport_t sport, IActivity activity )
      {
         // Sports missing from the lookup leave the activity without a category.
         if ( !sportCategoryLookup.ContainsKey(sport) )
            return false;

         // Prefixes are tried in their array order, but the search is depth-first.
         string [] categoryList = sportCategoryLookup [ sport ];
         // For each prefix, a non-matching category's subcategories are searched with all prefixes
         // before its siblings are checked. So under "Running", a top-level category "Workouts"
         // with a subcategory "Run Easy" wins over a later top-level "Running".
         foreach ( string category in categoryList )
         {
            foreach ( IActivityCategory activityCategory in categories )
            {
               // try match exactly
               if ( activityCategory.Name.StartsWith ( category, true, null ) )
               {
                  // The first match is taken and the search stops.
                  activity.Category = activityCategory;
                  return true;
               }

               // recursively find matching subcategory
               if ( activityCategory.SubCategories.Count > 0 )
               {
                  // Recursion passes the subcategory list with the same sport, so depth is bounded
                  // only by the category tree.
                  bool result = SetActivityCategory ( activityCategory.SubCategories, sport, activity );
                  if ( result == true )
                     return true;
               }
            }
         }

         return false;
      }

      // adds a track point if the time is greater or equal to the last point
      private static void AddTrackPoint ( INumericTimeDataSeries track, DateTime time, float value )
		{
			// Equal times are accepted and earlier ones are dropped, so each series stays
			// non-decreasing in time.
			if ( track.Count == 0 || time >= track.EntryDateTime(track[track.Count-1]) )
			{
				track.Add ( time, value );
			}
		}

		//============================================================
		private int CountActivities ( ActivityList_t activities )
		{
			// Counts what ReadActivities will iterate. A null list gives 0, which also keeps the
			// progress division from running.
			int activityCount = 0;
			if ( activities != null )
			{
				// count activity
				if ( activities.Activity != null )
				{
					// Counts every entry, including null ones, because the read loop advances
					// progress for each entry too.
					activityCount += activities.Activity.Length;
				}

				// count multisport session
				activityCount += CountActivities ( activities.MultiSportSession );
			}

			return activityCount;
		}

		//============================================================
		private int CountActivities ( MultiSportSession_t [] sessions )
		{
			// A session adds one for a present first leg and one for each present next leg.
			int activityCount = 0;
			if ( sessions != null )
			{
				foreach ( MultiSportSession_t session in sessions )
				{
					// count first sport
					if ( session.FirstSport != null 
					 && session.FirstSport.Activity != null )
					{
						// Requires both FirstSport and its Activity, as the read loop does.
						activityCount += 1;
					}

					// count subsequent sports
					if ( session.NextSport != null )
					{
						foreach ( NextSport_t nextSport in session.NextSport )
						{
							if ( nextSport.Activity != null )
							{
								// Next legs with a null Activity are not counted, as the read loop
								// skips them.
								activityCount += 1;
							}
						}
					}
				}
			}

			return activityCount;
		}

		//============================================================
      private static DateTime AddActivityPoint ( IActivity activity, DateTime time, bool timeSpecified, double elevationMeters, bool elevationSpecified, double latitude, double longitude )
		{
         // ReadActivity passes true for timeSpecified, so from there only the else branch runs.
         if ( !timeSpecified )
         {
            // Use duration since start of activity if no time
            time = activity.GPSRoute != null ? activity.GPSRoute.EntryDateTime ( activity.GPSRoute [ activity.GPSRoute.Count-1 ] ) : DateTime.MinValue;
         }
         else
         {
            // A route that starts at MinValue is rebuilt with every existing point re-added at the
            // current point's time.
            if ( activity.GPSRoute != null && activity.GPSRoute.StartTime == DateTime.MinValue )
            {
               // Convert > 0 elapsed times to UTC times
               IGPSRoute gpsRoute = new GPSRoute ();
               foreach ( ITimeValueEntry<IGPSPoint> point in activity.GPSRoute )
               {
                  gpsRoute.Add ( time, point.Value );
               }
               activity.GPSRoute = gpsRoute;
            }
         }

			// NaN marks a missing elevation in the GPS point.
			float elevation = Single.NaN;
			if ( elevationSpecified )
				elevation = (float)elevationMeters;
			// Coordinates and elevation are narrowed to float.
			IGPSPoint gpsPoint = new GPSPoint ( (float)latitude, (float)longitude, elevation );
         // The first point creates the route, so a null or empty route is never left behind once a
         // point arrives.
         if ( activity.GPSRoute == null || activity.GPSRoute.Count == 0 )
			{
				activity.GPSRoute = new GPSRoute ();
				activity.GPSRoute.Add ( time, gpsPoint );
            return time;
			}
			else if ( time >= activity.GPSRoute.EntryDateTime ( activity.GPSRoute [ activity.GPSRoute.Count-1 ] ) )
			{
				// NOTE: Ignore points that go back in time, the route doesn't let you add them
				activity.GPSRoute.Add ( time, gpsPoint );
            // Returns the time under which the point was stored.
            return time;
			}
         // MinValue signals a rejected point; ReadActivity ignores the return value in this
         // overload.
         return DateTime.MinValue;
		}

		//============================================================
		private static ActivityInfo CreateNonCachedActivityInfo ( IActivity activity )
		{
			// Returns ActivityInfoCache's info for the activity.
			return ActivityInfoCache.Instance.GetInfo ( activity );
		}
		#endregion

		#region GPX file data

      //============================================================
      private void ReadActivities ( IJobMonitor monitor, IImportResults importResults, trkType[] tracks )
      {
         // One namespace manager is shared across all tracks; it is built lazily from the first
         // matching extension element.
         XmlNamespaceManager nsmgr = null;
         foreach ( trkType track in tracks ) 
         {
            // A null result, meaning a track with no usable data, adds no activity, but progress
            // still advances.
            ReadActivity ( monitor, importResults, ref nsmgr, track );

            // update progress
            currentActivity++;
            // Each track adds one step, so after the last track the value is 1.0.
            monitor.PercentComplete = (float) currentActivity / (float) totalActivities;
         }
      }

      //============================================================
      private IActivity ReadActivity ( IJobMonitor monitor, IImportResults importResults, ref XmlNamespaceManager nsmgr, trkType track )
      {
         // Tracks without segments are skipped before any result is added.
         if ( track == null || track.trkseg == null )
            return null;

         // Data is collected into local series first, because the activity can only be created
         // once the earliest start time is known.
         IGPSRoute       gpsRoute            = null;
         INumericTimeDataSeries          htrSeries           = null;
         INumericTimeDataSeries          cadSeries           = null;

         int   trackIndex = 0;
         // Segments are merged in order into one route and one set of series per track.
         while ( track.trkseg != null && trackIndex < track.trkseg.Length )
         {
            // The null check below skips segments that have no points.
            trksegType sequencedTrack = track.trkseg [ trackIndex ];
            if ( sequencedTrack.trkpt != null )
            {
               foreach ( wptType wptType in sequencedTrack.trkpt )
               {
					   // The returned time is MinValue when the point was rejected for going back
					   // in time or had no usable time. Extension data is skipped in that case by
					   // the check below.
					   DateTime time = AddActivityPoint ( ref gpsRoute, wptType.time, wptType.timeSpecified, (double) wptType.ele, wptType.eleSpecified, (double) wptType.lat, (double) wptType.lon );

                  # region extract data from extensions
                  // Extensions are raw XML elements; only track point extension elements in the
                  // expected namespace are read.
                  if ( wptType.extensions != null && wptType.extensions.Any != null )
                  {
                     foreach ( XmlElement element in wptType.extensions.Any )
                     {
                        // LocalName ignores the prefix, so any prefix bound to that namespace
                        // matches.
                        if ( element.NamespaceURI == "http://www.garmin.com/xmlschemas/TrackPointExtension/v1"
                          && element.LocalName == "TrackPointExtension" )
                        {
                           // create namespace manager to query element
                           if ( nsmgr == null )
                           {
                              // Registers the first matching element's prefix and namespace. Later
                              // queries build their XPath from each element's own prefix against
                              // this manager.
                              nsmgr = new XmlNamespaceManager ( element.OwnerDocument.NameTable );
                              nsmgr.AddNamespace ( element.Prefix, element.NamespaceURI );
                           }

				               // Heart rate and cadence are stored only under a time the route
				               // accepted, which keeps both series in the route's time order.
				               if ( ( time != DateTime.MinValue ) )
				               {
                              // Reads the hr child into the heart rate series, creating the series
                              // on first use.
                              AddElementTrackPoint ( nsmgr, element, "hr", ref htrSeries, time );
                              // Reads the cad child into the cadence series the same way.
                              AddElementTrackPoint ( nsmgr, element, "cad", ref cadSeries, time );
				               }
                        }
                     }
                  }
                  #endregion extract data from extensions
               }
				}
            // Advances to the next segment; the loop also stops if the segment array becomes null.
            trackIndex++;
         }

         // The start is the earliest start among the route, heart rate and cadence series that
         // have data.
         DateTime start = DateTime.MinValue;
         if ( gpsRoute != null && gpsRoute.Count > 0 )
         {
            start = gpsRoute.StartTime;
         }

         if ( htrSeries != null && htrSeries.Count > 0 )
         {
            // A series starting before the route moves the activity start earlier.
            if ( start == DateTime.MinValue || htrSeries.StartTime < start )
			      start = htrSeries.StartTime;
         }

         if ( cadSeries != null && cadSeries.Count > 0 )
         {
            // Same rule for cadence.
            if ( start == DateTime.MinValue || cadSeries.StartTime < start )
			      start = cadSeries.StartTime;
         }

         // Unlike the TCX path, a track with no data creates no activity at all.
         if ( start == DateTime.MinValue )
            return null;

         // once we have a start date, create the activity
         IActivity activity = importResults.AddActivity ( start );

         // create activity from gps data
         if ( gpsRoute != null && gpsRoute.Count > 0 )
         {
            // Points are copied one by one into a new route owned by the activity, keeping each
            // entry's time.
            activity.GPSRoute = new GPSRoute ();
            foreach ( ITimeValueEntry<IGPSPoint> point in gpsRoute )
            {
               // Each entry keeps its own time, not an offset from the start.
               activity.GPSRoute.Add ( gpsRoute.EntryDateTime ( point ), point.Value );
            }
         }

         // create activity from heart rate data
         if ( htrSeries != null && htrSeries.Count > 0 )
         {
            // Heart rate is copied into a new series on the activity the same way.
            activity.HeartRatePerMinuteTrack = new NumericTimeDataSeries ();
            foreach ( ITimeValueEntry<float> point in htrSeries )
            {
               // Entry times come from the local series.
               activity.HeartRatePerMinuteTrack.Add ( htrSeries.EntryDateTime ( point ), point.Value );
            }
         }

         // create activity from cadence data
         if ( cadSeries != null && cadSeries.Count > 0 )
         {
            // Cadence is copied into a new series on the activity.
            activity.CadencePerMinuteTrack = new NumericTimeDataSeries ();
            foreach ( ITimeValueEntry<float> point in cadSeries )
            {
               // Entry times come from the local series.
               activity.CadencePerMinuteTrack.Add ( cadSeries.EntryDateTime ( point ), point.Value );
            }
         }

         /* these are all there is to know about the activity from GPX file
         except for distance/calories... need activity info to figure them out */
         ActivityInfo info = ActivityInfoCache.Instance.GetInfo ( activity );
         // A new activity has no entered duration, so the duration computed from the tracks is
         // normally used.
         if ( activity.TotalTimeEntered.TotalSeconds == 0 )
            activity.TotalTimeEntered = info.Time;
         // The distance is likewise taken from the computed info when none was entered.
         if ( activity.TotalDistanceMetersEntered == 0 )
            activity.TotalDistanceMetersEntered = (float)info.DistanceMeters;
			// Drops the cached info for this activity once the totals have been taken from it.
			ActivityInfoCache.Instance.ClearInfo ( activity );

         // Use the entered information if there is no supplementary data tracks
			activity.UseEnteredData = ( activity.GPSRoute == null
            && activity.ElevationMetersTrack == null
            && activity.DistanceMetersTrack == null
            && activity.HeartRatePerMinuteTrack == null
            && activity.CadencePerMinuteTrack == null );

         // GPX data never fills elevation or distance tracks, so UseEnteredData is false exactly
         // when a route or a heart rate or cadence series exists.
         return activity;
      }

      //============================================================
      private static DateTime AddActivityPoint ( ref IGPSRoute gpsRoute, DateTime time, bool timeSpecified, double elevationMeters, bool elevationSpecified, double latitude, double longitude )
		{
         // A GPX time whose Kind is Unspecified is treated as local and converted to UTC. For
         // example, with a local offset of +2 hours, 12:00 becomes 10:00.
         if ( !timeSpecified )
         {
            // Use duration since start of activity if no time
            time = gpsRoute != null ? gpsRoute.EntryDateTime ( gpsRoute[gpsRoute.Count-1] ) : DateTime.MinValue;
         }
         else
         {
            // ST's GPS route must be based on UTC time
            if ( time.Kind == DateTimeKind.Unspecified )
               time = DateTime.SpecifyKind ( time, DateTimeKind.Local ).ToUniversalTime ();

            // Points added before any time was known sit at MinValue. When the first timed point
            // arrives, they are all re-added at its time: two untimed points followed by one at
            // 10:00 leave all three at 10:00.
            if ( gpsRoute != null && gpsRoute.StartTime == DateTime.MinValue )
            {
               // Convert > 0 elapsed times to UTC times
               IGPSRoute newGpsRoute = new GPSRoute ();
               foreach ( ITimeValueEntry<IGPSPoint> point in gpsRoute )
               {
                  newGpsRoute.Add ( time, point.Value );
               }
               gpsRoute = newGpsRoute;
            }
         }

			// NaN marks a missing elevation in the GPS point.
			float elevation = Single.NaN;
			if ( elevationSpecified )
				elevation = (float)elevationMeters;
			// Coordinates and elevation are narrowed to float.
			IGPSPoint gpsPoint = new GPSPoint ( (float)latitude, (float)longitude, elevation );
         // The ref parameter lets this method create the caller's route on the first point.
         if ( gpsRoute == null || gpsRoute.Count == 0 )
			{
				gpsRoute = new GPSRoute ();
				gpsRoute.Add ( time, gpsPoint );
            return time;
			}
			else if ( time >= gpsRoute.EntryDateTime ( gpsRoute [ gpsRoute.Count-1 ] ) )
			{
				// NOTE: Ignore points that go back in time, the route doesn't let you add them
				gpsRoute.Add ( time, gpsPoint );
            // Returns the stored time; ReadActivity uses it to time heart rate and cadence.
            return time;
			}
         // MinValue tells the caller the point was not stored.
         return DateTime.MinValue;
		}

      //============================================================
		private static void AddElementTrackPoint ( XmlNamespaceManager nsmgr, XmlElement element, string name, ref INumericTimeDataSeries track, DateTime time )
		{
         // Selects the direct child named with the element's own prefix, for example
         // "./{prefix}:hr", resolved through the namespace manager.
         XmlNode xmlNode = element.SelectSingleNode ( "./" + element.Prefix + ":" + name, nsmgr );
			if ( xmlNode != null )
			{
				try
				{
					// XmlConvert uses the XML number format; text it cannot parse throws and is
					// ignored by the empty catch below.
					float value = (float)XmlConvert.ToDouble ( xmlNode.InnerText );

               // The series is created on first use through the ref parameter.
               AddActivityTrackPoint ( ref track, time, value );
				}
				catch { }
			}
		}
		
		//============================================================
		private static void AddActivityTrackPoint ( ref INumericTimeDataSeries track, DateTime time, float value )
		{
			// A null series means no value has been seen yet; it is created lazily so that tracks
			// without data stay null.
			if ( track == null )
			{
				track = new NumericTimeDataSeries ();
			}

			// No time-order check is made here; order relies on the caller passing only times the
			// route accepted, which never decrease.
			track.Add ( time, value );
		}
		#endregion
   }
}
