using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Serialization;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.GPS;

namespace DravoVanSoftware.SportTracks.Services.Google {
	#region Types

	/// <summary>
	/// Calls Google Directions V3 API to get navigation directions.
	/// </summary>
	public class DirectionService {
		#region Public Enums.Mode
		public enum Mode {
			None,
			Driving,
			Walking,
			Bicycling,
		}
		#endregion
		#region Public Enums.StatusCodes
		public enum StatusCodes {
			OK,					//indicates the response contains a valid result.
			NOT_FOUND,			//at least one of the locations specified in the requests's origin, destination, or waypoints could not be geocoded.
			ZERO_RESULTS,		//indicates no route could be found between the origin and destination.
			MAX_WAYPOINTS_EXCEEDED, //Returned if too many waypoints are sent without the optimize=true parameter.
			INVALID_REQUEST,	//the provided request was invalid.
			OVER_QUERY_LIMIT,	//service has received too many requests from your application.
			REQUEST_DENIED,		//service denied use of the directions service by your application.
			UNKNOWN_ERROR,		//A directions request could not be processed due to a server error. Please try again.
			REQUEST_TIMEOUT,	//Local status code: Request timed out
			CONNECTION_FAILURE,	//Local status code: Connection failure 
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Uses the Google Directions web service to get a route between the start and end locations.
		/// </summary>
		public static DirectionService.StatusCodes GetDirections(IList<IGPSPoint> route, IGPSPoint startLocation, IGPSPoint endLocation, Mode mode, float minimumMeters) {
			route.Clear();
			//If the minimum meters is -1, then don't worry about inserting extra points
			if (minimumMeters != -1f) {
				//Don't want to have too much valus because a long route will have a lot of points
				//and the chart drawing is too slow when there are too many points.
				float startToEndMeters = startLocation.DistanceMetersToPoint(endLocation);
				// The spacing is capped at 250 segments per straight-line distance. For example, a
				// 10 km trip with a 20 m minimum uses max(40, 20) = 40 m.
				minimumMeters = Math.Max(startToEndMeters / 250, minimumMeters);
			}
			try {
				string parameters = "";
				parameters += "origin=" + LatLngString(startLocation);
				parameters += "&destination=" + LatLngString(endLocation);
				// Mode.None is sent as "none", which the service is not expected to accept as a
				// travel mode.
				parameters += "&mode=" + mode.ToString().ToLower();
				parameters += "&sensor=false";
				string url = string.Format(Properties.Settings.Default.GoogleDirections_Url, parameters);

				MemoryStream memStream = null;
				try {
					//Create the webrequest
					bool okToProcess = true;
					HttpWebRequest webRequest = DravoVanSoftware.SportTracks.Util.ConnectionUtils.CreateHttpWebRequest(url, 10);
					using (Stream stream = webRequest.GetResponse().GetResponseStream()) {
						//Since we cannot go backwards in the XML stream, load into memory stream
						memStream = new MemoryStream();
						byte[] buffer = new byte[256];
						int read = stream.Read(buffer, 0, buffer.Length);
						DateTime start = DateTime.Now;
						// This loop measures a timeout for the whole body from the first read, in
						// addition to the per-request timeout. It stops once the elapsed time
						// passes webRequest.Timeout.
						while (read > 0 && okToProcess != false) {
							memStream.Write(buffer, 0, read);
							read = stream.Read(buffer, 0, buffer.Length);
							//check if it has timed out
							if ((DateTime.Now - start).TotalMilliseconds > webRequest.Timeout) {
								okToProcess = false;
							}
						}
					}

					// A body cut off by the timeout is not parsed, because a partial document
					// would fail to deserialize.
					if (memStream != null && okToProcess != false) {
						memStream.Position = 0;

						DirectionsResponse response = null;
						XmlSerializer serializer = new XmlSerializer(typeof(DirectionsResponse));
						object xmlResponse;
						using (TextReader textReader = new StreamReader(memStream)) {
							xmlResponse = serializer.Deserialize(textReader);
							response = xmlResponse as DirectionsResponse;
						}

						if (response == null) {
							return StatusCodes.UNKNOWN_ERROR;
						}

						//If there are no results because it is too far to walk, then try to get directions via driving
						if (response.Status == StatusCodes.ZERO_RESULTS && (mode == Mode.Bicycling || mode == Mode.Walking)) {
							// The recursive call passes the already adjusted minimumMeters.
							// Because the mode is now Driving, this fallback happens at most once.
							return GetDirections(route, startLocation, endLocation, Mode.Driving, minimumMeters);
						}

						if (response.Status != StatusCodes.OK) {
							return response.Status;
						}

						IInterpolateValues<IGPSPoint> interpolator;
						if (response.Routes.Count > 0) {
							//Add route points
							interpolator = new GPSPoint.ValueInterpolator();

							IList<DirectionLocation> locations = response.Routes[0].Locations;
							// The route was cleared on entry, so this starts as null and the first
							// location is added without interpolation.
							IGPSPoint previousLocationPoint = route.Count > 0 ? route[route.Count - 1] : null;
							foreach (DirectionLocation location in locations) {
								IGPSPoint locationPoint = new GPSPoint((float)location.LatitudeDegrees, (float)location.LongitudeDegrees, float.NaN);
								if (previousLocationPoint != null && minimumMeters != -1f) {
									//Is the distance too far between the points
									float distance = previousLocationPoint.DistanceMetersToPoint(locationPoint);
									// For example, points 95 m apart with a 40 m spacing need
									// ceil(2.375) = 3 segments. That adds 2 interpolated points at
									// 1/3 and 2/3, and then the location itself.
									double totalPointsNeeded = Math.Ceiling(distance / minimumMeters);
									if (totalPointsNeeded > 1) {
										//Need to setup points
										double percentStep = 1.0 / totalPointsNeeded;
										double currentPercent = 0.0;
										totalPointsNeeded = totalPointsNeeded - 1;
										while (totalPointsNeeded > 0) {
											currentPercent = currentPercent + percentStep;
											route.Add(interpolator.Interpolate(previousLocationPoint, locationPoint, currentPercent));
											totalPointsNeeded = totalPointsNeeded - 1;
										}
									}
								}
								
								route.Add(locationPoint);
								previousLocationPoint = locationPoint;
							}
						}
					} else {
						//Throw timeout error
						return StatusCodes.REQUEST_TIMEOUT;
					}
				} finally {
					if (memStream != null)
						memStream.Dispose();
				}
			} catch (WebException webError) {
				Trace.WriteLine(webError.Message);
				return StatusCodes.CONNECTION_FAILURE;
			} catch (Exception error) {
				Trace.WriteLine(error.Message);
				return StatusCodes.UNKNOWN_ERROR;
			}

			// This can be reached with an OK status but no routes or no decodable points. An empty
			// route is reported as ZERO_RESULTS.
			if (route.Count != 0) {
				return StatusCodes.OK;
			} else {
				return StatusCodes.ZERO_RESULTS;
			}
		}
		#endregion
		#region Private Methods
		private static string LatLngString(IGPSPoint point) {
			//use xml string conversion to ensure doubles are sent down correctly with decimal points and not something like 1,23
			return XmlConvert.ToString(point.LatitudeDegrees) + "," + XmlConvert.ToString(point.LongitudeDegrees);
		}
		#endregion
	}

	/// <summary>
	/// Overall response from Google Maps API v3
	/// </summary>
	[Serializable]
	public class DirectionsResponse {
		/// <summary>
		/// The status text maps directly onto the StatusCodes enum names. An unrecognized value
		/// makes deserialization throw, which is reported as UNKNOWN_ERROR.
		/// </summary>
		[XmlElement("status")]
		public DirectionService.StatusCodes Status = DirectionService.StatusCodes.UNKNOWN_ERROR;

		[XmlElement("route")]
		public List<DirectionRoute> Routes = new List<DirectionRoute>();
	}

	/// <summary>
	/// Represents each route results
	/// </summary>
	[Serializable]
	public class DirectionRoute {
		[XmlElement("summary")]
		public string Summary = "";

		[XmlElement("leg")]
		public List<DirectionLeg> Legs = new List<DirectionLeg>();

		[XmlElement("overview_polyline")]
		public DirectionPolyine Path = new DirectionPolyine();

		public IList<DirectionLocation> Locations {
			get {
				// The overview polyline is preferred. Step start and end points are used only when
				// it decodes to nothing, and consecutive duplicates are dropped so shared step
				// endpoints are added once.
				IList<DirectionLocation> locations = Path.Locations;
				if (locations.Count == 0) {
					foreach (DirectionLeg leg in Legs) {
						foreach (DirectionStep step in leg.Steps) {
							AddLocation(locations, step.StartLocation);
							AddLocation(locations, step.EndLocation);
						}
					}
				}
				return locations;
			}
		}
		/// <summary>
		/// Points with a NaN coordinate, meaning an element missing from the XML, are skipped. A
		/// point equal to the last one added is also skipped, so joined steps don't repeat their
		/// shared endpoint.
		/// </summary>
		internal static void AddLocation(IList<DirectionLocation> locations, DirectionLocation location) {
			if (location.IsEmpty)
				return;
			if (locations.Count > 0 && locations[locations.Count - 1].LatitudeDegrees == location.LatitudeDegrees && locations[locations.Count - 1].LongitudeDegrees == location.LongitudeDegrees)
				return;
			locations.Add(location);
		}
	}

	/// <summary>
	/// Represents each leg in route
	/// </summary>
	[Serializable]
	public class DirectionLeg {
		[XmlElement("step")]
		public List<DirectionStep> Steps = new List<DirectionStep>();

		public IList<DirectionLocation> Locations {
			get {
				IList<DirectionLocation> locations = new List<DirectionLocation>();
				foreach (DirectionStep step in Steps) {
					DirectionRoute.AddLocation(locations, step.StartLocation);
					DirectionRoute.AddLocation(locations, step.EndLocation);
				}
				return locations;
			}
		}
	}

	/// <summary>
	/// Represents each step direction
	/// </summary>
	[Serializable]
	public class DirectionStep {
		[XmlElement("start_location")]
		public DirectionLocation StartLocation = DirectionLocation.Empty;

		[XmlElement("end_location")]
		public DirectionLocation EndLocation = DirectionLocation.Empty;
	}

	/// <summary>
	/// Represents each step lat/lng location
	/// </summary>
	[Serializable]
	public class DirectionLocation {
		[XmlElement("lat")]
		public double LatitudeDegrees = double.NaN;

		[XmlElement("lng")]
		public double LongitudeDegrees = double.NaN;

		public DirectionLocation() { }

		public DirectionLocation(double lat, double lng) {
			this.LatitudeDegrees = lat;
			this.LongitudeDegrees = lng;
		}

		public static DirectionLocation Empty {
			get {
				return new DirectionLocation();
			}
		}

		public bool IsEmpty {
			get {
				return double.IsNaN(LatitudeDegrees) || double.IsNaN(LongitudeDegrees);
			}
		}

		public override string ToString() {
			return "(" + LatitudeDegrees.ToString() + "," + LongitudeDegrees.ToString() + ")";
		}
	}

	/// <summary>
	/// Represents each step lat/lng polyline data
	/// Ref: https://developers.google.com/maps/documentation/utilities/polylinealgorithm
	/// </summary>
	[Serializable]
	public class DirectionPolyine {
		[XmlElement("points")]
		public string Points = "";

		[XmlElement("levels")]
		public string Levels = "";

		public IList<DirectionLocation> Locations {
			get {
				IList<DirectionLocation> locations = new List<DirectionLocation>();
				// A string shorter than two characters cannot hold even one latitude/longitude
				// pair, so no points are returned. The route then falls back to the step
				// locations.
				if (Points.Length < 2) {
					return locations;
				}

				int index = 0;
				int latitude = 0;
				int longitude = 0;

				while (index < Points.Length) {
					int chunk = 32;
					int shift = 0;
					int result = 0;
					int character;
					int bits;

					// Each character carries 5 data bits offset by 63, and a chunk of 32 or more
					// means another character follows. For example, '_' (95) gives chunk 32, so 0
					// data bits are added and reading continues.
					do {
						character = Points[index++];
						chunk = character - 63;
						bits = chunk & 31;
						bits <<= shift;
						result |= bits;
						shift += 5;
					} while (chunk >= 32);

					int latitudeDelta;
					if ((result & 1) == 1) {
						// An odd result marks a negative delta. For example, result 5 gives ~(5 >>
						// 1) = -3 and result 4 gives 4 >> 1 = 2.
						latitudeDelta = ~(result >> 1);
					}
					else {
						latitudeDelta = result >> 1;
					}
					// Values are stored as deltas from the previous point, so the running totals
					// must be kept across iterations. They are scaled by 1e-5 below, so 3850000
					// becomes 38.5 degrees.
					latitude += latitudeDelta;

					shift = 0;
					// Longitude decoding mirrors the latitude loop above: 5-bit groups, low bits
					// first, continuing while the 0x20 flag is set. Each point in the string is a
					// latitude/longitude pair, so this reads the second value of the pair.
					result = 0;

					do {
						chunk = Points[index++] - 63;
						result |= (chunk & 31) << shift;
						shift += 5;
					} while (chunk >= 32);

					int longitudeDelta = (result & 1) == 1 ? ~(result >> 1) : result >> 1;
					longitude += longitudeDelta;

					locations.Add(new DirectionLocation((double)latitude * 1.0E-05, (double)longitude * 1.0E-05));
				}
				return locations;
			}
		}
	}
	#endregion
}
