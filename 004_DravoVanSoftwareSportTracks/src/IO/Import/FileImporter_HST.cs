/*
 * Imports a Garmin Training Center v1 XML history file into SportTracks activities. Import checks
 * the root namespace and deserializes the file into the Garmin object model. It then counts every
 * run in the running, biking, other and multisport folders, and walks those folders recursively.
 * Each run becomes an activity through ReadActivity and is given a category by name prefix. The
 * monitor, the results sink, the category list and the two progress counters are fields shared by
 * these methods, so Import sets them before any folder is read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.Xml.Serialization;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.Xml.Garmin.v1;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.IO.Import
{
    /// <summary>
    /// Per-import state lives in fields and is overwritten by each call to Import.
    /// </summary>
    class FileImporter_HST : IFileImporter
    {
        #region IFileImporter Members

        public Guid Id
        {
            // A new Guid is built on each read, but its value is the same every time.
            get { return new Guid("314bcfbd-491e-4c31-900d-cf624b64124e"); }
        }
        public string Name
        {
            get { return "Garmin Training Center Database v1"; }
        }

        public string FileExtension
        {
            get { return "hst"; }
        }

        public System.Drawing.Image Image
        {
            get { return Resources.Image_24_FileGarmin; }
        }

        /// <summary>
        /// Set by Import and read by the ReadActivities overloads to report progress.
        /// </summary>
        private IJobMonitor monitor;
        /// <summary>
        /// Set by Import; ReadActivity creates every activity through it.
        /// </summary>
        private IImportResults importResults;

        /// <summary>
        /// Throws for an unreadable file or a wrong namespace; otherwise returns true, even when no
        /// activity was added.
        /// </summary>
        public bool Import(string configuration, IJobMonitor monitor, IImportResults importResults)
        {
            this.monitor = monitor;
            this.importResults = importResults;

            // The configuration string is used directly as the path of the file to read.
            string fileName = configuration;

            XmlDocument xmldoc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities referenced by the
            // file.
            xmldoc.XmlResolver = null;
            xmldoc.Load(fileName);

            XmlElement docElem = xmldoc.DocumentElement;
            // Only the root element's namespace is checked, and any other version is rejected
            // before deserialization.
            if (docElem.NamespaceURI != "http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v1")
                throw new Exception("Incompatible file version.");

            XmlTextReader xmltr = null;
            try
            {
                // The file is read a second time, through a reader the serializer can consume; the
                // XmlDocument above is used only for the version check.
                xmltr = new XmlTextReader(fileName);
                xmltr.XmlResolver = null;

                TrainingCenterDatabase_t trainingCenterDatabase =
                    (TrainingCenterDatabase_t)new XmlSerializer(typeof(TrainingCenterDatabase_t)).Deserialize(xmltr);
                // A file without a History section imports nothing and still reports success.
                if (trainingCenterDatabase.History == null)
                    return true;
                // Without a logbook, the empty list from the field initializer stays, so no
                // category is assigned.
                if (Application.Instance.Logbook != null)
                    categories = Application.Instance.Logbook.ActivityCategories;

                currentActivity = 0;
                // The total counts every run, including runs with no laps, because the read loops
                // advance currentActivity for those too, so PercentComplete ends at exactly 1.
                // Example: 3 running, 0 biking, 1 other and 2 multisport runs give 6, and after
                // the fourth run the monitor shows 4/6.
                totalActivities =
                    CountRuns(trainingCenterDatabase.History.Running) +
                    CountRuns(trainingCenterDatabase.History.Biking) +
                    CountRuns(trainingCenterDatabase.History.Other) +
                    CountRuns(trainingCenterDatabase.History.MultiSport);
                // Each folder gets its own list of name prefixes, tried in order, with the
                // localized default category name last.
                ReadActivities(trainingCenterDatabase.History.Running, new string[] { "Running", "Run", SportTracks.Properties.Resources.Data_ActivityCategory_MyActivities_Running_Name});
                ReadActivities(trainingCenterDatabase.History.Biking, new string[] { "Biking", "Bike", "Cycling", "Cycle", SportTracks.Properties.Resources.Data_ActivityCategory_MyActivities_Cycling_Name});
                ReadActivities(trainingCenterDatabase.History.Other, new string[] { "Other", "Misc", SportTracks.Properties.Resources.Data_ActivityCategory_MyActivities_Other_Name});
                // Multisport has no localized fallback name, so only these two prefixes are tried.
                ReadActivities(trainingCenterDatabase.History.MultiSport, new string[] { "Multisport", "Multi" });
            }
            finally
            {
                // Closing in finally releases the file even when deserialization or reading
                // throws.
                if (xmltr != null)
                    xmltr.Close();
            }
            return true;
        }

        /// <summary>
        /// Division by totalActivities happens only inside loops that counted at least one run, so
        /// it is never zero there.
        /// </summary>
        private int totalActivities;
        private int currentActivity;

        /// <summary>
        /// Counts the runs in a folder and, recursively, in all of its subfolders; a null folder
        /// counts as zero. It visits the same runs as the matching ReadActivities overload, so
        /// progress lines up.
        /// </summary>
        private int CountRuns(HistoryFolder_t folder)
        {
            int count = 0;
            if (folder != null)
            {
                if (folder.Run != null)
                    count += folder.Run.Length;
                if (folder.Folder != null)
                    foreach (HistoryFolder_t childFolder in folder.Folder)
                        count += CountRuns(childFolder);
            }
            return count;
        }
        /// <summary>
        /// Counts a session's first sport and each next sport only when it has a run, the same
        /// conditions ReadActivities checks before reading them.
        /// </summary>
        private int CountRuns(MultiSportFolder_t folder)
        {
            int count = 0;
            if (folder != null)
            {
                if (folder.MultiSportSession != null)
                    foreach (MultiSportSession_t multiSportSession in folder.MultiSportSession)
                    {
                        if (multiSportSession.FirstSport != null && multiSportSession.FirstSport.Run != null)
                            count++;
                        if (multiSportSession.NextSport != null)
                            foreach (NextSport_t nextSport in multiSportSession.NextSport)
                            {
                                if (nextSport.Run != null)
                                    count++;
                            }
                    }
                if (folder.Folder != null)
                    foreach (MultiSportFolder_t childFolder in folder.Folder)
                        count += CountRuns(childFolder);
            }
            return count;
        }

        /// <summary>
        /// Reads this folder's runs before descending into subfolders, and passes the same prefixes
        /// down so nested runs are categorized alike.
        /// </summary>
        private void ReadActivities(HistoryFolder_t folder, string[] categoryNamePrefills)
        {
            if (folder != null)
            {
                if (folder.Run != null)
                    foreach (Run_t run in folder.Run)
                    {
                        IActivity activity = ReadActivity(run);
                        // A run with no laps yields null and gets no category, but it still counts
                        // toward progress.
                        if (activity != null)
                            SetActivityCategory(categories, activity, categoryNamePrefills);
                        currentActivity++;
                        monitor.PercentComplete = (float)currentActivity / totalActivities;
                    }
                if (folder.Folder != null)
                    foreach (HistoryFolder_t childFolder in folder.Folder)
                        ReadActivities(childFolder, categoryNamePrefills);
            }
        }
        /// <summary>
        /// Reads each session's first sport and then its next sports in order, then recurses into
        /// subfolders with the same prefixes.
        /// </summary>
        private void ReadActivities(MultiSportFolder_t folder, string[] categoryNamePrefills)
        {
            if (folder != null)
            {
                if (folder.MultiSportSession != null)
                    foreach (MultiSportSession_t multiSportSession in folder.MultiSportSession)
                    {
                        // Legs without a run are skipped and not counted, matching CountRuns.
                        if (multiSportSession.FirstSport != null && multiSportSession.FirstSport.Run != null)
                        {
                            IActivity activity = ReadActivity(multiSportSession.FirstSport.Run);
                            if (activity != null)
                                SetActivityCategory(categories, activity, categoryNamePrefills);
                            currentActivity++;
                            monitor.PercentComplete = (float)currentActivity / totalActivities;
                        }
                        if (multiSportSession.NextSport != null)
                            foreach (NextSport_t nextSport in multiSportSession.NextSport)
                            {
                                if (nextSport.Run != null)
                                {
                                    IActivity activity = ReadActivity(nextSport.Run);
                                    if (activity != null)
                                        SetActivityCategory(categories, activity, categoryNamePrefills);
                                    currentActivity++;
                                    monitor.PercentComplete = (float)currentActivity / totalActivities;
                                }
                            }
                    }
                if (folder.Folder != null)
                    foreach (MultiSportFolder_t childFolder in folder.Folder)
                        ReadActivities(childFolder, categoryNamePrefills);
            }
        }

        /// <summary>
        /// Builds one activity from a run and returns it, or returns null when the run has no laps
        /// so nothing is added to the results.
        /// </summary>
        private IActivity ReadActivity(Run_t run)
        {
            // These switches are fixed. The first lets every accepted point, even one carrying
            // only a time, open a pause; the second keeps time-only points from moving
            // lastLapEndTime.
            bool gapsBetweenLapsRemainVisibleOnGraphs = true;
            bool useEarlierTimestampFromElevationAndDistance = false;

            if (run != null && run.Lap != null && run.Lap.Length > 0)
            {
                // The activity starts at the first lap's start time, and the laps are read in file
                // order.
                DateTime start = run.Lap[0].StartTime;
                IActivity activity = importResults.AddActivity(start);
                activity.HasStartTime = true;

                // MinValue means no data-bearing point has been read yet in this run. After that
                // it holds the time of the latest point that carried data, across laps and
                // segments.
                DateTime lastLapEndTime = DateTime.MinValue;
                // All four tracks are created up front so points can be appended; empty ones are
                // set back to null after the loop.
                activity.ElevationMetersTrack = new NumericTimeDataSeries();
                activity.DistanceMetersTrack = new DistanceDataTrack();
                activity.HeartRatePerMinuteTrack = new NumericTimeDataSeries();
                activity.CadencePerMinuteTrack = new NumericTimeDataSeries();
                activity.Notes = run.Notes;

                for (int iLap = 0; iLap < run.Lap.Length; iLap++)
                {
                    ActivityLap_t lap = run.Lap[iLap];

                    activity.TotalCalories += lap.Calories;
                    activity.TotalDistanceMetersEntered += (float)lap.DistanceMeters;
                    // Lap times are summed in seconds; for example, laps of 300.5 s and 299.5 s
                    // give a total of 600 s.
                    activity.TotalTimeEntered = TimeSpan.FromSeconds(
                        activity.TotalTimeEntered.TotalSeconds + lap.TotalTimeSeconds);
                    ILapInfo li = activity.Laps.Add(lap.StartTime,
                        TimeSpan.FromSeconds(lap.TotalTimeSeconds));
                    li.TotalDistanceMeters = (float)lap.DistanceMeters;
                    li.TotalCalories = (float)lap.Calories;
                    if (lap.AverageHeartRateBpmSpecified)
                        li.AverageHeartRatePerMinute = (float)lap.AverageHeartRateBpm;
                    if (lap.CadenceSpecified)
                        li.AverageCadencePerMinute = (float)lap.Cadence;

                    // Markers hold the cumulative entered distance at each lap boundary; laps of
                    // 1000, 1000 and 500 m give markers at 1000 and 2000 m.
                    if (iLap < run.Lap.Length - 1) //Don't add last lap as distance marker
                        activity.DistanceMarkersMeters.Add(activity.TotalDistanceMetersEntered);

                    if (lap.Track != null)
                        foreach (Track_t tracksegment in lap.Track)
                            if (tracksegment.Trackpoint != null)
                            {
                                // Reset per track segment so the first accepted point of each
                                // segment can record a pause.
                                DateTime lastTimeWithNonSpecialData = DateTime.MinValue;
                                for (int i = 0; i < tracksegment.Trackpoint.Length; i++)
                                {
                                    Trackpoint_t tp = tracksegment.Trackpoint[i];
                                    bool isSpecial = true;
                                    // Points earlier than the last data point already read are
                                    // ignored entirely, so overlapping segments never step back in
                                    // time.
                                    if (lastLapEndTime == DateTime.MinValue || tp.Time >= lastLapEndTime)
                                    {
                                        if (tp.Position != null)
                                        {
                                            // A point with a position goes to the GPS route
                                            // through the GPX helper, which also receives its
                                            // altitude, so the elevation track only gets points
                                            // without a position.
                                            DravoVanSoftware.SportTracks.Xml.Topografix.GpxConvert.AddActivityPoint(activity, tp.Time, true,
                                                tp.AltitudeMeters, tp.AltitudeMetersSpecified,
                                                tp.Position.LatitudeDegrees, tp.Position.LongitudeDegrees);
                                            isSpecial = false;
                                        }
                                        else if (tp.AltitudeMetersSpecified)
                                        {
                                            AddTrackPoint(activity.ElevationMetersTrack, tp.Time, (float)tp.AltitudeMeters);
                                            isSpecial = false;
                                        }
                                        // Distance, heart rate and cadence are recorded
                                        // independently of position; AddTrackPoint drops a value
                                        // older than its track's last entry.
                                        if (tp.DistanceMetersSpecified)
                                        {
                                            AddTrackPoint(activity.DistanceMetersTrack, tp.Time, (float)tp.DistanceMeters);
                                            isSpecial = false;
                                        }
                                        if (tp.HeartRateBpmSpecified)
                                        {
                                            AddTrackPoint(activity.HeartRatePerMinuteTrack, tp.Time, tp.HeartRateBpm);
                                            isSpecial = false;
                                        }
                                        if (tp.CadenceSpecified)
                                        {
                                            AddTrackPoint(activity.CadencePerMinuteTrack, tp.Time, tp.Cadence);
                                            isSpecial = false;
                                        }
                                        // Because gapsBetweenLapsRemainVisibleOnGraphs is true,
                                        // this holds for every accepted point.
                                        if (isSpecial == false || gapsBetweenLapsRemainVisibleOnGraphs)
                                        {
                                            // Only the first accepted point of a segment adds a
                                            // pause, running from the previous data point to this
                                            // one. For example, a segment ending at 10:00:00
                                            // followed by one starting at 10:05:00 gives a pause
                                            // from 10:00:00 to 10:05:00. In the run's first
                                            // segment lastLapEndTime is still MinValue, so no
                                            // pause is added.
                                            if (lastTimeWithNonSpecialData == DateTime.MinValue)
                                            {
                                                lastTimeWithNonSpecialData = tp.Time;
                                                if (lastLapEndTime != DateTime.MinValue)
                                                    activity.TimerPauses.Add(
                                                        new ValueRange<DateTime>(lastLapEndTime, lastTimeWithNonSpecialData));
                                            }
                                        }
                                    }
                                    // Only points carrying data advance the cut-off time, so a
                                    // time-only point neither filters later points nor marks the
                                    // end of earlier data.
                                    if (isSpecial == false || useEarlierTimestampFromElevationAndDistance)
                                        lastLapEndTime = tp.Time;
                                }
                            }
                }
                //Clear distance data if a route is present
                if (activity.GPSRoute != null && activity.GPSRoute.Count > 0 && activity.DistanceMetersTrack != null)
                    activity.DistanceMetersTrack.Clear();

                // Empty tracks become null so the UseEnteredData test below treats them as absent;
                // the distance track cleared above also ends up null here.
                if (activity.ElevationMetersTrack.Count == 0)
                    activity.ElevationMetersTrack = null;
                if (activity.DistanceMetersTrack.Count == 0)
                    activity.DistanceMetersTrack = null;
                if (activity.HeartRatePerMinuteTrack.Count == 0)
                    activity.HeartRatePerMinuteTrack = null;
                if (activity.CadencePerMinuteTrack.Count == 0)
                    activity.CadencePerMinuteTrack = null;

                //Fill in missing entered time and distance from the track data,
                //and use the entered data when there is no track data at all
                ActivityInfo info = Application.CreateNonCachedActivityInfo(activity);
                // Entered totals summed from the laps take priority; the computed info fills only
                // values that summed to zero.
                if (activity.TotalTimeEntered.TotalSeconds == 0.0)
                    activity.TotalTimeEntered = info.Time;
                if (activity.TotalDistanceMetersEntered == 0.0f)
                    activity.TotalDistanceMetersEntered = (float)info.DistanceMeters;
                // Entered data is used only when the run produced no route and no track, for
                // example laps with totals but no track points.
                activity.UseEnteredData =
                    activity.GPSRoute == null &&
                    activity.ElevationMetersTrack == null &&
                    activity.DistanceMetersTrack == null &&
                    activity.HeartRatePerMinuteTrack == null &&
                    activity.CadencePerMinuteTrack == null;
                return activity;
            }
            return null;
        }

        /// <summary>
        /// This empty list means no category matches until Import replaces it with the logbook's
        /// categories.
        /// </summary>
        private IList<IActivityCategory> categories = new List<IActivityCategory>();

        /// <summary>
        /// Recursively iterate over category names looking for a prefill match on name, set corresponding
        /// category once found (depth first) 
        /// </summary>
        private static bool SetActivityCategory(IList<IActivityCategory> categories, IActivity activity, string[] categoryNamePrefills)
        {
            // Prefixes are tried in the given order. For each one, categories are scanned in list
            // order and matched case-insensitively with the current culture. A non-matching
            // category that has children is searched with the full prefix list before its next
            // sibling is checked. So with prefixes Biking then Bike, an earlier parent with a
            // child "Bike Trainer" wins over a later top-level "Biking".
            foreach (string categoryNamePrefill in categoryNamePrefills)
            {
                foreach (IActivityCategory category in categories)
                {
                    if (category.Name.StartsWith(categoryNamePrefill, true, null))
                    {
                        activity.Category = category;
                        return true;
                    }
                    else if (category.SubCategories.Count > 0)
                    {
                        bool categoryWasSet = SetActivityCategory(category.SubCategories, activity, categoryNamePrefills);
                        if (categoryWasSet)
                        {
                            return true;
                        }
                    }
                }
            }
            // Returning false leaves the activity's category unchanged.
            return false;
        }

        /// <summary>
        /// Appends a GPS point to a route's track, giving it NaN elevation when none is given. The
        /// point is added only when the track is empty or its time is not before the last entry.
        /// </summary>
        private static void AddRoutePoint(IRoute route, DateTime time, bool timeSpecified,
            double elevationMeters, bool elevationSpecified, double latitude, double longitude)
        {
            // If no time is specified, start after the last entry with duration 1
            // If second entry is specified and first is not, assume first entry happens immediately before second
            if (timeSpecified == false)
            {
                // Without a time, the point takes the last entry's time, or MinValue when the
                // route has no track.
                if (route.GPSRoute != null)
                    time = route.GPSRoute.EntryDateTime(route.GPSRoute[route.GPSRoute.Count - 1]);
                else
                    time = DateTime.MinValue;
            }
            else if (route.GPSRoute != null && route.GPSRoute.StartTime == DateTime.MinValue)
            {
                // When the existing track starts at MinValue, every existing point is re-stamped
                // with this first real time.
                GPSRoute newGPSRoute = new GPSRoute();
                foreach (ITimeValueEntry<IGPSPoint> entry in route.GPSRoute)
                    newGPSRoute.Add(time, entry.Value);
                route.GPSRoute = newGPSRoute;
            }

            // NaN marks a missing elevation.
            float elevation = float.NaN;
            if (elevationSpecified)
                elevation = (float)elevationMeters;

            IGPSPoint point = new GPSPoint((float)latitude, (float)longitude, elevation);
            if (route.GPSRoute == null || route.GPSRoute.Count == 0)
            {
                route.GPSRoute = new GPSRoute();
                route.GPSRoute.Add(time, point);
            }
            else if (time >= route.GPSRoute.EntryDateTime(route.GPSRoute[route.GPSRoute.Count - 1]))
                route.GPSRoute.Add(time, point);
        }

        /// <summary>
        /// Appends only in time order: equal timestamps are kept and earlier ones dropped, so the
        /// series stays sorted. For example, after an entry at 10:00:05, a value at 10:00:03 is
        /// ignored.
        /// </summary>
        private static void AddTrackPoint(INumericTimeDataSeries track, DateTime time, float value)
        {
            if (track.Count == 0 || time >= track.EntryDateTime(track[track.Count - 1]))
                track.Add(time, value);
        }
        #endregion
    }
}
