/*
 * Builds KML documents for Google Earth from either activities or planned routes, returning an
 * XmlDocument and writing nothing to disk here. Each public CreateDocument adds a kml root, wraps
 * several items in a Document element, and passes each item to AddActivity or AddRoute with a flag
 * that opens its folder only when it is the sole item. For an activity, AddActivity first scans
 * the GPS route to find the range of the chosen measure and derives a vertical scale. It then
 * writes a folder holding an optional start placemark, the route LineString and optional split and
 * end placemarks, calling HeightValue so every altitude uses the same minimum and scale.
 * CreateIconElement and AddExtrudeElements build the Style and altitude elements shared by these
 * placemarks, and no state survives between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Diagnostics;
using System.Drawing;

using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;

using Speed = DravoVanSoftware.Common.Data.Measurement.Speed;
using Length = DravoVanSoftware.Common.Data.Measurement.Length;
using Time = DravoVanSoftware.Common.Data.Measurement.Time;
using HeartRate = DravoVanSoftware.Common.Data.Fitness.HeartRate;
using Color = System.Drawing.Color;

namespace DravoVanSoftware.SportTracks.Xml.Google
{
    /// <summary>
    /// Stateless converter: every method is static and works only on the XmlDocument and options
    /// passed to it, so calls for different documents do not affect one another.
    /// </summary>
    class KmlConvert
    {
        /// <summary>
        /// Export settings read by both builders. The route builders read the marker flags, width,
        /// colour and height choice from here; a caller changes the output only through these
        /// fields.
        /// </summary>
        internal class OptionsInfo
        {
            public bool SaveToKmlFile = false;
            public string SaveFilename;
            public bool OpenInGoogleEarth = true;
            /// <summary>
            /// Written as the text of a geomScale element inside the route's Style, which exists
            /// only when a start/end icon is configured.
            /// </summary>
            public int RouteWidth;
            /// <summary>
            /// Written as eight hex digits in alpha, blue, green, red order. The Transparent
            /// default has alpha 0 and gives "00ffffff", so a caller must set a colour for the line
            /// to show.
            /// </summary>
            public Color RouteColor = Color.Transparent;
            /// <summary>
            /// Selects which smoothed track of the activity drives the altitude of each coordinate;
            /// None keeps every point at a constant 30.
            /// </summary>
            public enum RouteHeightType : int { None, Elevation, Speed, HeartRate, Cadence, Power };
            public RouteHeightType RouteHeight = RouteHeightType.None;
            /// <summary>
            /// Zero asks AddActivity to derive a scale from the measured range; any other value is
            /// used as given as the multiplier in HeightValue.
            /// </summary>
            public int RouteHeightScale = 0;
            public bool StartMarker = true;
            public bool SplitMarkers = false;
            /// <summary>
            /// CustomTime takes the recorded laps, CustomDistance the custom-distance laps, and
            /// every other value a fixed split length in meters from ActivitySplit.
            /// </summary>
            public ActivitySplit.SplitTypes SplitMarkerDistance = ActivitySplit.SplitTypes.CustomDistance;
            /// <summary>
            /// Controls the marker for the last split only; the earlier splits are governed by
            /// SplitMarkers.
            /// </summary>
            public bool EndMarker = true;
        }

        /// <summary>
        /// Builds one KML document for the given activities. With one activity its folder sits
        /// directly under kml and is opened; with several, the folders go into a Document element
        /// and start closed.
        /// </summary>
        public static XmlDocument CreateDocument(OptionsInfo options, IList<IActivity> activities)
        {
            XmlDocument xmlDoc = new XmlDocument();

            XmlDeclaration xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            // The document has no root element yet, so the reference node is null and InsertBefore
            // appends the declaration, making it the first node before the kml root is added.
            xmlDoc.InsertBefore(xmlDeclaration, xmlDoc.DocumentElement);

            XmlElement xmlRoot = xmlDoc.CreateElement("kml");
            xmlRoot.SetAttribute("xmlns", "http://earth.google.com/kml/2.0");
            xmlDoc.AppendChild(xmlRoot);

            // Several folders are grouped under one Document element, and later folders are
            // appended there because xmlRoot is reassigned.
            if (activities.Count > 1)
            {
                XmlElement el = xmlDoc.CreateElement("Document");
                xmlRoot.AppendChild(el);
                xmlRoot = el;
            }

            foreach (IActivity act in activities)
            {
                // openFolder is true only when there is exactly one activity, so a single export
                // opens expanded and a multi-activity export shows collapsed folders.
                AddActivity(xmlDoc, xmlRoot, options, act, activities.Count == 1);
            }

            return xmlDoc;
        }

        /// <summary>
        /// Appends one activity folder under root. The altitude range is computed before any
        /// element is written, because HeightValue needs the minimum and scale for the start point,
        /// the route and the split points alike. Then the folder gets open and name elements, the
        /// optional start placemark, the route placemark, and the split and end placemarks.
        /// </summary>
        private static void AddActivity(XmlDocument xmlDoc, XmlElement root, OptionsInfo options, IActivity activity, bool openFolder)
        {
            // Supplies the smoothed tracks, lap details, description, total time and distance used
            // throughout this method.
            ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);

            // Get the min and max height range, if used:
            double minHeight = double.PositiveInfinity;
            double maxHeight = double.NegativeInfinity;
            // With None the scan is skipped, min and max both end as 0, and HeightValue returns a
            // constant 30 for every point.
            bool useHeight = options.RouteHeight != OptionsInfo.RouteHeightType.None;
            int heightScale = options.RouteHeightScale;
            if (useHeight)
            {
                int i = 0;
                // Samples the chosen smoothed track at the time of each GPS point rather than at
                // the track's own samples, so the range matches exactly the values HeightValue
                // will later look up.
                foreach (ITimeValueEntry<IGPSPoint> entry in activity.GPSRoute)
                {
                    DateTime time = activity.GPSRoute.EntryDateTime(entry);
                    double height = 0;
                    // When the interpolated sample is null or NaN, height stays 0 and that 0 still
                    // takes part in the min/max comparison below.
                    switch (options.RouteHeight)
                    {
                        case OptionsInfo.RouteHeightType.Elevation:
                            {
                                ITimeValueEntry<float> ihe = info.SmoothedElevationTrack.GetInterpolatedValue(time);
                                if (ihe != null && !float.IsNaN(ihe.Value))
                                    height = ihe.Value;
                            }
                            break;
                        case OptionsInfo.RouteHeightType.Speed:
                            {
                                ITimeValueEntry<float> ihe = info.SmoothedSpeedTrack.GetInterpolatedValue(time);
                                if (ihe != null && !float.IsNaN(ihe.Value))
                                {
                                    height = ihe.Value;
                                    // Pace categories get the value's reciprocal times 60, so a
                                    // higher pace still draws higher; for example a value of 12
                                    // becomes 5. A zero value is left as 0 to avoid dividing by
                                    // zero.
                                    if (height != 0 && activity.Category.SpeedUnits == Speed.Units.Pace)
                                        height = 60.0 / height;
                                }
                            }
                            break;
                        case OptionsInfo.RouteHeightType.HeartRate:
                            {
                                ITimeValueEntry<float> ihe = info.SmoothedHeartRateTrack.GetInterpolatedValue(time);
                                if (ihe != null && !float.IsNaN(ihe.Value))
                                    height = ihe.Value;
                            }
                            break;
                        case OptionsInfo.RouteHeightType.Cadence:
                            {
                                ITimeValueEntry<float> ihe = info.SmoothedCadenceTrack.GetInterpolatedValue(time);
                                if (ihe != null && !float.IsNaN(ihe.Value))
                                    height = ihe.Value;
                            }
                            break;
                        case OptionsInfo.RouteHeightType.Power:
                            {
                                ITimeValueEntry<float> ihe = info.SmoothedPowerTrack.GetInterpolatedValue(time);
                                if (ihe != null && !float.IsNaN(ihe.Value))
                                    height = ihe.Value;
                            }
                            break;
                    }
                    if (!double.IsNegativeInfinity(height))
                    {
                        if (height < minHeight)
                            minHeight = height;
                        if (height > maxHeight)
                            maxHeight = height;
                    }
                    i++;
                }
            }
            // An empty GPS route, or no height option, leaves the minimum at +infinity; resetting
            // it to 0 keeps the later subtraction finite.
            if (double.IsPositiveInfinity(minHeight))
                minHeight = 0;
            if (double.IsPositiveInfinity(maxHeight))
                maxHeight = 0;

            {   
                // Check if we should populate the heightScale for the user:
                if (heightScale == 0)
                {
                    // The automatic scale stretches the range to about 200 units, truncated and at
                    // least 1. For example elevations 100 to 150 give diff 50 and scale 4; a range
                    // of 500 gives 0.4, truncated to 0, raised to 1. A flat range gives 1.
                    double diff = maxHeight - minHeight;
                    if (diff != 0.0)
                        heightScale = Math.Max(1, (int)(200.0 / diff));
                    else
                        heightScale = 1;
                }
                
                // Top folder:
                XmlElement folder = xmlDoc.CreateElement("Folder");
                root.AppendChild(folder);

                // Open?
                {
                    XmlElement el = xmlDoc.CreateElement("open");
                    // "1" shows the folder expanded in the Google Earth places list, "0"
                    // collapsed.
                    el.InnerText = openFolder ? "1" : "0";
                    folder.AppendChild(el);
                }

                // Name:
                {
                    XmlElement el = xmlDoc.CreateElement("name");
                    // The folder is labelled with the activity description supplied by
                    // ActivityInfo.
                    el.InnerText = info.Description;
                    folder.AppendChild(el);
                }
                {
                    // The start placemark sits on the first GPS point and carries the activity
                    // summary as its description.
                    if (options.StartMarker)
                    {
                        // Start placemark:
                        XmlElement placemark = xmlDoc.CreateElement("Placemark");
                        folder.AppendChild(placemark);

                        // Visibility:
                        XmlElement el = xmlDoc.CreateElement("visibility");
                        el.InnerText = "1";
                        placemark.AppendChild(el);

                        // Name:
                        el = xmlDoc.CreateElement("name");
                        // The date is always shown; the time of day is appended only when the
                        // activity has a real start time, so date-only activities do not show a
                        // misleading clock value.
                        DateTime startWhen = Activity.LocalTime(activity, activity.StartTime);
                        string txt = string.Format("{0} - {1}", CommonResources.Text.LabelStart, startWhen.ToShortDateString());
                        if (activity.HasStartTime)
                            txt += " " + startWhen.ToShortTimeString();
                        el.InnerText = txt;
                        placemark.AppendChild(el);

                        // Icon
                        ApplicationConfiguration.IconInfo iconInfo = ApplicationConfiguration.Instance.KmlConvertStartEndIcon();
                        // Without a configured icon the placemark gets no Style element and the
                        // viewer's default pin is used.
                        if (iconInfo != null)
                        {
                            XmlElement iconStyle = CreateIconElement(xmlDoc,
                                iconInfo.Url,
                                iconInfo.Location.X,
                                iconInfo.Location.Y,
                                iconInfo.Size.Width,
                                iconInfo.Size.Height);
                            placemark.AppendChild(iconStyle);
                        }

                        // Marker structure:
                        XmlElement pointEl = xmlDoc.CreateElement("Point");
                        placemark.AppendChild(pointEl);

                        // Description:
                        XmlElement descEl = xmlDoc.CreateElement("description");
                        placemark.AppendChild(descEl);
                        // Each part is joined with an HTML line break only when something precedes
                        // it, so the text never starts with a break. The category path is always
                        // present.
                        string desc = "";
                        if (activity.Location.Length > 0)
                            desc += CommonResources.Text.LabelLocation + ": " + activity.Location;
                        if (desc.Length > 0)
                            desc += "<br>";
                        desc += CommonResources.Text.LabelCategory + ": " + ActivityCategory.CategoryPath(activity.Category);
                        string climb = ClimbText(activity);
                        // ClimbText's result is added only when it is non-empty, with the same
                        // break rule as the other parts.
                        if (climb.Length > 0)
                        {
                            if (desc.Length > 0)
                                desc += "<br>";
                            desc += CommonResources.Text.LabelClimb + ": " + climb;
                        }
                        if (activity.Notes.Length > 0)
                        {
                            if (desc.Length > 0)
                                desc += "<br>";
                            desc += CommonResources.Text.LabelNotes + ": " + activity.Notes;
                        }
                        // The configured footer is appended directly after the last part, with no
                        // separator added here.
                        string footer = ApplicationConfiguration.Instance.KmlConvertDescriptionFooterHtml();
                        if (footer != null && footer.Length > 0)
                            desc += footer;
                        // InnerText escapes the markup, so the "<br>" tags are stored as text in
                        // the XML and become HTML again when the viewer reads the description.
                        descEl.InnerText = desc;

                        // Height elements:
                        if (useHeight)
                        {
                            // extrude and altitudeMode must sit inside the Point, so they are
                            // added to pointEl rather than to the placemark.
                            AddExtrudeElements(xmlDoc, pointEl);
                        }

                        // Coordinate:
                        XmlElement coordEl = xmlDoc.CreateElement("coordinates");
                        // Reads index 0 directly, so the activity's GPS route must hold at least
                        // one point whenever the start marker is enabled.
                        ITimeValueEntry<IGPSPoint> loc0 = activity.GPSRoute[0];
                        double height = HeightValue(options, info, activity, loc0, heightScale, minHeight);
                        // KML expects longitude, latitude, altitude in that order; XmlConvert
                        // formats with the invariant culture, so the decimal separator is always a
                        // period whatever the user's locale.
                        coordEl.InnerText = string.Format("{0},{1},{2}",
                            XmlConvert.ToString(loc0.Value.LongitudeDegrees),
                            XmlConvert.ToString(loc0.Value.LatitudeDegrees),
                            XmlConvert.ToString(height));
                        pointEl.AppendChild(coordEl);
                    }

                    // Route placemark:
                    {
                        XmlElement placemark = xmlDoc.CreateElement("Placemark");
                        folder.AppendChild(placemark);

                        // Visibility:
                        XmlElement el = xmlDoc.CreateElement("visibility");
                        el.InnerText = "1";
                        placemark.AppendChild(el);

                        // Name:
                        string name = CommonResources.Text.LabelRoute;
                        // The route placemark is named after the measure drawn as height, and
                        // falls back to the plain route label when RouteHeight is None.
                        switch (options.RouteHeight)
                        {
                            case OptionsInfo.RouteHeightType.Elevation: name = CommonResources.Text.LabelElevation; break;
                            case OptionsInfo.RouteHeightType.Speed:
                                // Speed categories get the speed label; every other unit setting
                                // gets the pace label, matching the reciprocal used for heights.
                                if (activity.Category.SpeedUnits == Speed.Units.Speed)
                                    name = CommonResources.Text.LabelSpeed;
                                else
                                    name = CommonResources.Text.LabelPace;
                                break;
                            case OptionsInfo.RouteHeightType.HeartRate: name = CommonResources.Text.LabelHeartRate; break;
                            case OptionsInfo.RouteHeightType.Cadence: name = CommonResources.Text.LabelCadence; break;
                            case OptionsInfo.RouteHeightType.Power: name = CommonResources.Text.LabelPower; break;
                        }
                        el = xmlDoc.CreateElement("name");
                        el.InnerText = name;
                        placemark.AppendChild(el);

                        // The route line's width and colour are written only inside this Style, so
                        // when no icon is configured the line gets neither and uses the viewer
                        // defaults.
                        ApplicationConfiguration.IconInfo iconInfo = ApplicationConfiguration.Instance.KmlConvertStartEndIcon();

                        // Icon
                        if (iconInfo != null)
                        {
                            // Icon
                            XmlElement styleEl = CreateIconElement(xmlDoc,
                                iconInfo.Url,
                                iconInfo.Location.X,
                                iconInfo.Location.Y,
                                iconInfo.Size.Width,
                                iconInfo.Size.Height);
                            placemark.AppendChild(styleEl);

                            // Geom scale
                            {
                                XmlElement scaleEl = xmlDoc.CreateElement("geomScale");
                                scaleEl.InnerText = options.RouteWidth.ToString();
                                styleEl.AppendChild(scaleEl);
                            }
                            // Route Color:
                            {
                                XmlElement colorEl = xmlDoc.CreateElement("geomColor");
                                Color c = options.RouteColor;
                                // Opaque red (A=255, R=255, G=0, B=0) is written as "ff0000ff":
                                // alpha, then blue, green and red, each as two lowercase hex
                                // digits.
                                colorEl.InnerText = string.Format("{0}{1}{2}{3}", c.A.ToString("x2"), c.B.ToString("x2"), c.G.ToString("x2"), c.R.ToString("x2"));
                                styleEl.AppendChild(colorEl);
                            }
                        }

                        // Track structure:
                        XmlElement lineEl = xmlDoc.CreateElement("LineString");
                        placemark.AppendChild(lineEl);

                        // Height elements:
                        if (useHeight)
                        {
                            // Extruding the LineString with relative altitude draws a curtain from
                            // the line down to the ground, which makes the height profile visible.
                            AddExtrudeElements(xmlDoc, lineEl);
                        }

                        // Coordinate string:
                        XmlElement coordEl = xmlDoc.CreateElement("coordinates");
                        StringBuilder builder = new StringBuilder();
                        // Every GPS point becomes one tuple with its own height from HeightValue,
                        // using the minimum and scale found in the earlier scan.
                        foreach (ITimeValueEntry<IGPSPoint> entry in activity.GPSRoute)
                        {
                            if (builder.Length > 0)
                                builder.Append(Environment.NewLine + " ");
                            double height = HeightValue(options, info, activity, entry, heightScale, minHeight);
                            builder.Append(string.Format("{0},{1},{2}",
                                XmlConvert.ToString(entry.Value.LongitudeDegrees),
                                XmlConvert.ToString(entry.Value.LatitudeDegrees),
                                XmlConvert.ToString(height)));
                        }
                        coordEl.InnerText = builder.ToString();
                        lineEl.AppendChild(coordEl);

                        // Splits
                        if (options.SplitMarkers || options.EndMarker)
                        {
                            // Without split markers the end placemark goes straight into the
                            // activity folder; with them, all split placemarks, including the end,
                            // go into a collapsed "Splits" subfolder.
                            XmlElement folderElement = folder;
                            if (options.SplitMarkers)
                            {
                                folderElement = xmlDoc.CreateElement("Folder");
                                folder.AppendChild(folderElement);

                                // Open?
                                {
                                    el = xmlDoc.CreateElement("open");
                                    el.InnerText = "0";
                                    folderElement.AppendChild(el);
                                }

                                // Name:
                                {
                                    el = xmlDoc.CreateElement("name");
                                    el.InnerText = CommonResources.Text.LabelSplits;
                                    folderElement.AppendChild(el);
                                }
                            }
                            // The empty list is always replaced by the switch below; splitDist
                            // keeps the category's distance units unless a fixed split length
                            // supplies its own.
                            IList<LapDetailInfo> splits = new List<LapDetailInfo>();
                            Length.Units splitDist = activity.Category.DistanceUnits;
                            Speed.Units speedUnits = activity.Category.SpeedUnits;
                        
                            // The reference distance used to format speed or pace text follows the
                            // category's unit choice, so pace is measured per its pace distance
                            // and speed per its speed distance.
                            Length speedDistance = speedUnits == Speed.Units.Pace ? activity.Category.PaceDistance : activity.Category.SpeedDistance;
                            switch (options.SplitMarkerDistance)
                            {
                                case ActivitySplit.SplitTypes.CustomTime:
                                    splits = info.RecordedLapDetailInfo;
                                    break;
                                case ActivitySplit.SplitTypes.CustomDistance:
                                    splits = info.CustomDistanceLapDetailInfo;
                                    break;
                                default:
                                    // For fixed split lengths, the laps are computed from the
                                    // length in meters, and the name's distance unit comes from
                                    // the split type, not the category.
                                    splits = info.DistanceLapDetailInfo(ActivitySplit.MetersForSplitType(options.SplitMarkerDistance));
                                    splitDist = ActivitySplit.DistanceUnits(options.SplitMarkerDistance, activity);
                                    break;
                            }
                            for (int i = 0; i < splits.Count; i++)
                            {
                                LapDetailInfo split = splits[i];
                                bool last = i == (splits.Count - 1);
                                // Non-last splits are shown only with SplitMarkers and the last
                                // only with EndMarker. With EndMarker alone, only the final split
                                // gets a placemark.
                                if ((!last && options.SplitMarkers) || (last && options.EndMarker))
                                {
                                    // Split placemark
                                    XmlElement splitPlacemark = xmlDoc.CreateElement("Placemark");
                                    folderElement.AppendChild(splitPlacemark);

                                    // Description:
                                    {
                                        XmlElement descEl = xmlDoc.CreateElement("description");
                                        splitPlacemark.AppendChild(descEl);

                                        // Split speed/pace:
                                        string speedPaceText = speedUnits == Speed.Units.Speed ? CommonResources.Text.LabelSplitSpeed : CommonResources.Text.LabelSplitPace;
                                        // The split speed or pace is built from this lap's own
                                        // distance and elapsed time.
                                        speedPaceText = speedPaceText + ": " + TextUtils.ToSpeedText(split.LapDistanceMeters, split.LapElapsed, speedUnits, speedDistance);

                                        // Comparison speed/pace vs. last:
                                        string lastText = speedUnits == Speed.Units.Speed ? CommonResources.Text.LabelSpeedChangeLast : CommonResources.Text.LabelPaceChangeLast;
                                        // The change versus the previous lap is added only when
                                        // there is a prior lap and both laps have a positive
                                        // duration; otherwise the label is written with no value,
                                        // so nothing is divided by zero.
                                        if (split.PriorLap != null)
                                        {
                                            if (split.PriorLap.LapElapsed.TotalSeconds > 0)
                                            {
                                                if (split.LapElapsed.TotalSeconds > 0)
                                                {
                                                    // Both speeds are in meters per second; the prior
                                                    // lap's speed is passed first, so the text describes
                                                    // the change from that lap to this one, shown with 2
                                                    // decimal places.
                                                    double sp0 = split.LapDistanceMeters / split.LapElapsed.TotalSeconds;
                                                    double sp1 = split.PriorLap.LapDistanceMeters / split.PriorLap.LapElapsed.TotalSeconds;
                                                    lastText = lastText + ": " + TextUtils.ToSpeedChangeText(sp1, sp0, speedUnits, speedDistance, 2);
                                                }
                                            }
                                        }

                                        // Comparison speed/pace vs. average:
                                        string avgText = speedUnits == Speed.Units.Speed ? CommonResources.Text.LabelSpeedVsAverage : CommonResources.Text.LabelPaceVsAverage;
                                        // The whole-activity average is total distance over total
                                        // time in meters per second, compared with this lap's
                                        // speed in the same way, and skipped when either time is
                                        // zero.
                                        double at = info.Time.TotalSeconds;
                                        if (at > 0)
                                        {
                                            if (split.LapElapsed.TotalSeconds > 0)
                                            {
                                                double sp0 = split.LapDistanceMeters / split.LapElapsed.TotalSeconds;
                                                double sp1 = info.DistanceMeters / at;
                                                avgText = avgText + ": " + TextUtils.ToSpeedChangeText(sp1, sp0, speedUnits, speedDistance, 2);
                                            }
                                        }

                                        // Elevation change:
                                        string elevText = CommonResources.Text.LabelElevationChange + ": ";
                                        // A NaN elevation change leaves only the label; otherwise
                                        // meters are converted to the category's elevation units
                                        // and rounded to whole numbers.
                                        if (!float.IsNaN(split.ElevationChangeMeters))
                                        {
                                            double elV = Length.Convert(split.ElevationChangeMeters, Length.Units.Meter, activity.Category.ElevationUnits);
                                            // Positive changes get an explicit plus sign; negative
                                            // ones already carry their minus from the number
                                            // formatting, and zero is written as 0.
                                            if (elV > 0)
                                                elevText += "+" + Length.ToString(elV, activity.Category.ElevationUnits, "N0");
                                            else
                                                elevText += Length.ToString(elV, activity.Category.ElevationUnits, "N0");
                                        }
                                        // The lines are joined with HTML breaks in a fixed order:
                                        // total time at the split end, split time, speed or pace,
                                        // change versus last, change versus average, elevation
                                        // change.
                                        descEl.InnerText = CommonResources.Text.LabelTime + ": " + Time.ToString(split.EndElapsed) +
                                            "<br>" + CommonResources.Text.LabelSplitTime + ": " + Time.ToString(split.LapElapsed) +
                                            "<br>" + speedPaceText +
                                            "<br>" + lastText +
                                            "<br>" + avgText +
                                            "<br>" + elevText;
                                        // Average heart rate is appended only when the lap has
                                        // one, formatted with the logbook athlete and the system's
                                        // heart-rate percent setting.
                                        if (!float.IsNaN(split.AverageHeartRatePerMinute))
                                        {
                                            descEl.InnerText += "<br>" + CommonResources.Text.LabelHeartRate + ": "
                                                + HeartRate.ToString(
                                                    split.AverageHeartRatePerMinute,
                                                    Application.Instance.Logbook.Athlete,
                                                    Application.Instance.SystemPreferences.AnalysisSettings.HeartRatePercentType,
                                                    false,
                                                    true);
                                        }
                                    }

                                    // Visibility:
                                    {
                                        el = xmlDoc.CreateElement("visibility");
                                        el.InnerText = "1";
                                        splitPlacemark.AppendChild(el);
                                    }

                                    // Name:
                                    {
                                        el = xmlDoc.CreateElement("name");
                                        // The last placemark shows the end distance and total
                                        // elapsed time; the others show only the cumulative
                                        // distance at the split, in splitDist units.
                                        if (last)
                                            el.InnerText = Length.ToString(Length.Convert(split.EndDistanceMeters, Length.Units.Meter, splitDist), splitDist, "u") + " / " + Time.ToString(split.EndElapsed);
                                        else
                                            el.InnerText = Length.ToString(Length.Convert(split.EndDistanceMeters, Length.Units.Meter, splitDist), splitDist, "u");

                                        splitPlacemark.AppendChild(el);
                                    }

                                    // Icon:
                                    {
                                        // Split markers use a fixed palette icon from Google
                                        // Earth's built-in resources instead of the configured
                                        // start/end icon.
                                        XmlElement styleEl = CreateIconElement(xmlDoc, "root://icons/palette-4.png", 0, 32, 32, 32);
                                        splitPlacemark.AppendChild(styleEl);
                                    }

                                    // Marker structure:
                                    XmlElement pointEl = xmlDoc.CreateElement("Point");
                                    splitPlacemark.AppendChild(pointEl);

                                    // Height elements:
                                    if (useHeight)
                                    {
                                        AddExtrudeElements(xmlDoc, pointEl);
                                    }

                                    // Coordinate:
                                    {
                                        XmlElement pointCoordEl = xmlDoc.CreateElement("coordinates");
                                        // The position is interpolated at the split's end time, so
                                        // a marker can fall between recorded GPS points. When no
                                        // point can be interpolated, the Point is left without
                                        // coordinates.
                                        ITimeValueEntry<IGPSPoint> point = activity.GPSRoute.GetInterpolatedValue(split.EndTime);
                                        if (point != null)
                                        {
                                            // The marker uses the same minimum and scale as the
                                            // route line, so it sits at the line's height at that
                                            // moment.
                                            double height = HeightValue(options, info, activity, point, heightScale, minHeight);
                                            pointCoordEl.InnerText = string.Format("{0},{1},{2}",
                                                XmlConvert.ToString(point.Value.LongitudeDegrees),
                                                XmlConvert.ToString(point.Value.LatitudeDegrees),
                                                XmlConvert.ToString(height));
                                            pointEl.AppendChild(pointCoordEl);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Route counterpart of the activity overload. It uses the same kml root, Document wrapper
        /// rule for several items, and open-only-when-single flag, delegating each route to
        /// AddRoute.
        /// </summary>
        public static XmlDocument CreateDocument(OptionsInfo options, IList<IRoute> routes)
        {
            XmlDocument xmlDoc = new XmlDocument();

            XmlDeclaration xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            xmlDoc.InsertBefore(xmlDeclaration, xmlDoc.DocumentElement);

            XmlElement xmlRoot = xmlDoc.CreateElement("kml");
            xmlRoot.SetAttribute("xmlns", "http://earth.google.com/kml/2.0");
            xmlDoc.AppendChild(xmlRoot);

            if (routes.Count > 1)
            {
                XmlElement el = xmlDoc.CreateElement("Document");
                xmlRoot.AppendChild(el);
                xmlRoot = el;
            }

            foreach (IRoute route in routes)
            {
                AddRoute(xmlDoc, xmlRoot, options, route, routes.Count == 1);
            }

            return xmlDoc;
        }

        /// <summary>
        /// Writes the folder for a planned route. No height scan is done; every coordinate is
        /// placed at a constant 30, no extrude elements are added, and RouteHeight is ignored. The
        /// start marker and the icon-dependent width and colour follow the same rules as for
        /// activities.
        /// </summary>
        private static void AddRoute(XmlDocument xmlDoc, XmlElement root, OptionsInfo options, IRoute route, bool openFolder)
        {
            // Top folder:
            XmlElement folder = xmlDoc.CreateElement("Folder");
            root.AppendChild(folder);

            // Open?
            {
                XmlElement el = xmlDoc.CreateElement("open");
                el.InnerText = openFolder ? "1" : "0";
                folder.AppendChild(el);
            }

            // Name:
            {
                XmlElement el = xmlDoc.CreateElement("name");
                el.InnerText = route.Name;
                folder.AppendChild(el);
            }
            {
                if (options.StartMarker)
                {
                    // Start placemark:
                    XmlElement placemark = xmlDoc.CreateElement("Placemark");
                    folder.AppendChild(placemark);

                    // Visibility:
                    XmlElement el = xmlDoc.CreateElement("visibility");
                    el.InnerText = "1";
                    placemark.AppendChild(el);

                    // Name:
                    el = xmlDoc.CreateElement("name");
                    // Routes have no start time, so the start placemark carries only the start
                    // label.
                    el.InnerText = CommonResources.Text.LabelStart;
                    placemark.AppendChild(el);

                    {
                        ApplicationConfiguration.IconInfo iconInfo = ApplicationConfiguration.Instance.KmlConvertStartEndIcon();

                        if (iconInfo != null)
                        {
                            XmlElement iconStyle = CreateIconElement(xmlDoc,
                                iconInfo.Url,
                                iconInfo.Location.X,
                                iconInfo.Location.Y,
                                iconInfo.Size.Width,
                                iconInfo.Size.Height);
                            placemark.AppendChild(iconStyle);
                        }
                    }

                    // Marker structure:
                    XmlElement pointEl = xmlDoc.CreateElement("Point");
                    placemark.AppendChild(pointEl);

                    // Description:
                    XmlElement descEl = xmlDoc.CreateElement("description");
                    placemark.AppendChild(descEl);
                    string desc = "";
                    // The description holds the location and notes plus the configured footer;
                    // category and climb lines are specific to activities and are not added here.
                    if (route.Location.Length > 0)
                        desc += CommonResources.Text.LabelLocation + ": " + route.Location;
                    if (desc.Length > 0)
                        desc += "<br>";
                    if (route.Notes.Length > 0)
                    {
                        if (desc.Length > 0)
                            desc += "<br>";
                        desc += CommonResources.Text.LabelNotes + ": " + route.Notes;
                    }
                    string footer = ApplicationConfiguration.Instance.KmlConvertDescriptionFooterHtml();
                    if (footer != null && footer.Length > 0)
                        desc += footer;
                    descEl.InnerText = desc;

                    // Coordinate:
                    XmlElement coordEl = xmlDoc.CreateElement("coordinates");
                    // As with activities, index 0 is read directly, so the route must have at
                    // least one GPS point when the start marker is on.
                    ITimeValueEntry<IGPSPoint> loc0 = route.GPSRoute[0];
                    // 30 matches what HeightValue returns for RouteHeightType.None, so route
                    // exports look like activity exports without height.
                    double height = 30;
                    coordEl.InnerText = string.Format("{0},{1},{2}",
                        XmlConvert.ToString(loc0.Value.LongitudeDegrees),
                        XmlConvert.ToString(loc0.Value.LatitudeDegrees),
                        XmlConvert.ToString(height));
                    pointEl.AppendChild(coordEl);
                }

                // Route placemark:
                {
                    XmlElement placemark = xmlDoc.CreateElement("Placemark");
                    folder.AppendChild(placemark);

                    // Visibility:
                    XmlElement el = xmlDoc.CreateElement("visibility");
                    el.InnerText = "1";
                    placemark.AppendChild(el);

                    // Name:
                    string name = CommonResources.Text.LabelRoute;
                    el = xmlDoc.CreateElement("name");
                    el.InnerText = name;
                    placemark.AppendChild(el);

                    ApplicationConfiguration.IconInfo iconInfo = ApplicationConfiguration.Instance.KmlConvertStartEndIcon();

                    // Icon
                    if (iconInfo != null)
                    {
                        // Icon
                        XmlElement styleEl = CreateIconElement(xmlDoc,
                            iconInfo.Url,
                            iconInfo.Location.X,
                            iconInfo.Location.Y,
                            iconInfo.Size.Width,
                            iconInfo.Size.Height);
                        placemark.AppendChild(styleEl);

                        // Geom scale
                        {
                            XmlElement scaleEl = xmlDoc.CreateElement("geomScale");
                            scaleEl.InnerText = options.RouteWidth.ToString();
                            styleEl.AppendChild(scaleEl);
                        }
                        // Route Color:
                        {
                            XmlElement colorEl = xmlDoc.CreateElement("geomColor");
                            Color c = options.RouteColor;
                            colorEl.InnerText = string.Format("{0}{1}{2}{3}", c.A.ToString("x2"), c.B.ToString("x2"), c.G.ToString("x2"), c.R.ToString("x2"));
                            styleEl.AppendChild(colorEl);
                        }
                    }

                    // Track structure:
                    XmlElement lineEl = xmlDoc.CreateElement("LineString");
                    placemark.AppendChild(lineEl);

                    // Coordinate string:
                    XmlElement coordEl = xmlDoc.CreateElement("coordinates");
                    StringBuilder builder = new StringBuilder();
                    // Every route point becomes a longitude, latitude, altitude tuple at the same
                    // fixed altitude, separated by whitespace as in AddActivity.
                    foreach (ITimeValueEntry<IGPSPoint> entry in route.GPSRoute)
                    {
                        if (builder.Length > 0)
                            builder.Append(Environment.NewLine + " ");
                        double height = 30;
                        builder.Append(string.Format("{0},{1},{2}",
                            XmlConvert.ToString(entry.Value.LongitudeDegrees),
                            XmlConvert.ToString(entry.Value.LatitudeDegrees),
                            XmlConvert.ToString(height)));
                    }
                    coordEl.InnerText = builder.ToString();
                    lineEl.AppendChild(coordEl);
                }

                {
                    if (options.EndMarker)
                    {
                        XmlElement folderElement = folder;
                        if (options.SplitMarkers)
                        {
                            folderElement = xmlDoc.CreateElement("Folder");
                            folder.AppendChild(folderElement);

                            // Open?
                            {
                                XmlElement el = xmlDoc.CreateElement("open");
                                el.InnerText = "0";
                                folderElement.AppendChild(el);
                            }

                            // Name:
                            {
                                XmlElement el = xmlDoc.CreateElement("name");
                                el.InnerText = CommonResources.Text.LabelSplits;
                                folderElement.AppendChild(el);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the altitude for one GPS entry: the chosen smoothed measure, interpolated at
        /// that entry's time, shifted by minHeight, multiplied by heightScale and lifted by 30. The
        /// minHeight and heightScale must come from AddActivity's scan so all points share one
        /// baseline.
        /// </summary>
        private static double HeightValue(OptionsInfo options, ActivityInfo info, IActivity activity, ITimeValueEntry<IGPSPoint> entry, int heightScale, double minHeight)
        {
            float height = float.NaN;
            // The entry's time is the key into every smoothed track, so points are matched to the
            // measure by time, not by index.
            DateTime time = activity.GPSRoute.EntryDateTime(entry);
            switch (options.RouteHeight)
            {
                // Without a height option every point sits at a constant 30, and the smoothed
                // tracks are not read.
                case OptionsInfo.RouteHeightType.None: return 30f;
                case OptionsInfo.RouteHeightType.Elevation: 
                    {
                        ITimeValueEntry<float> ihe = info.SmoothedElevationTrack.GetInterpolatedValue(time);
                        if (ihe != null)
                            height = ihe.Value;
                    }
                    break;
                case OptionsInfo.RouteHeightType.Speed:
                    {
                        ITimeValueEntry<float> ihe = info.SmoothedSpeedTrack.GetInterpolatedValue(time);
                        if (ihe != null)
                        {
                            height = ihe.Value;
                            // Applies the same reciprocal-times-60 pace conversion as the range
                            // scan, so values and range stay consistent; a zero value is left as
                            // 0.
                            if (height != 0 && activity.Category.SpeedUnits == Speed.Units.Pace)
                                height = 60.0f / height;
                        }
                    }
                    break;
                case OptionsInfo.RouteHeightType.HeartRate:
                    {
                        ITimeValueEntry<float> ihe = info.SmoothedHeartRateTrack.GetInterpolatedValue(time);
                        if (ihe != null)
                            height = ihe.Value;
                    }
                    break;
                case OptionsInfo.RouteHeightType.Cadence:
                    {
                        ITimeValueEntry<float> ihe = info.SmoothedCadenceTrack.GetInterpolatedValue(time);
                        if (ihe != null)
                            height = ihe.Value;
                    }
                    break;
                case OptionsInfo.RouteHeightType.Power:
                    {
                        ITimeValueEntry<float> ihe = info.SmoothedPowerTrack.GetInterpolatedValue(time);
                        if (ihe != null)
                            height = ihe.Value;
                    }
                    break;
                // Any unknown enum value gives altitude 0.
                default: return 0.0;
            }

            // Example: minimum 100, scale 4 and an elevation of 120 give (20 × 4) + 30 = 110. The
            // +30 keeps the lowest value 30 above ground. A missing or NaN sample returns 0 and
            // places the point on the ground.
            if (!float.IsNaN(height))
                return ((height - minHeight) * heightScale) + 30;
            else
                return 0;
        }

        /// <summary>
        /// Builds a Style &gt; IconStyle &gt; Icon element with the image href and optional x, y, w
        /// and h values. The caller appends it to a placemark and may add further children, such as
        /// geomScale and geomColor, to the returned Style.
        /// </summary>
        private static XmlElement CreateIconElement(XmlDocument xmlDoc, string href, int x, int y, int w, int h)
        {
            XmlElement styleEl = xmlDoc.CreateElement("Style");

            XmlElement iconStyleEl = xmlDoc.CreateElement("IconStyle");
            styleEl.AppendChild(iconStyleEl);

            XmlElement iconEl = xmlDoc.CreateElement("Icon");
            iconStyleEl.AppendChild(iconEl);

            XmlElement el = xmlDoc.CreateElement("href");
            iconEl.AppendChild(el);
            el.InnerText = href;
            // Zero values are left out rather than written, so an icon with location 0,0 and no
            // size gives just the href.
            if (x != 0)
            {
                el = xmlDoc.CreateElement("x");
                iconEl.AppendChild(el);
                el.InnerText = x.ToString();
            }
            if (y != 0)
            {
                el = xmlDoc.CreateElement("y");
                iconEl.AppendChild(el);
                el.InnerText = y.ToString();
            }
            if (w != 0)
            {
                el = xmlDoc.CreateElement("w");
                iconEl.AppendChild(el);
                el.InnerText = w.ToString();
            }
            if (h != 0)
            {
                el = xmlDoc.CreateElement("h");
                iconEl.AppendChild(el);
                el.InnerText = h.ToString();
            }
            return styleEl;
        }

        /// <summary>
        /// Makes altitudes measured from the ground and draws a line from each point or line
        /// segment down to the ground; used only when a height option is chosen.
        /// </summary>
        private static void AddExtrudeElements(XmlDocument xmlDoc, XmlElement appendTo)
        {
            {
                XmlElement el = xmlDoc.CreateElement("extrude");
                el.InnerText = "1";
                appendTo.AppendChild(el);
            }
            {
                XmlElement el = xmlDoc.CreateElement("altitudeMode");
                el.InnerText = "relativeToGround";
                appendTo.AppendChild(el);
            }
        }

        private static string ClimbText(IActivity activity)
        {
            return "";
        }
    }
}
