/*
 * Reads a Polar HRM text file line by line and turns it into one imported activity with heart
 * rate, distance, cadence, altitude and power tracks plus laps. Import tracks the current
 * bracketed section: a header line switches into a section, a blank line leaves it, and each line
 * inside is handed to the matching helper (ParamInfo, TripInfo, IntervalInfo or HRInfo), which
 * keeps its own parsing state. Later sections read the ParamInfo filled from earlier ones, so the
 * Params lines (version, start time, interval, feature flags, units) must come before the IntTimes
 * and HRData lines they steer. After reading, Import builds the activity, laps and distance
 * markers from the collected state.
 */
using System;
using System.IO;
using System.Collections.Generic;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.IO.Import
{
	/// <summary>
	/// Implements IFileImporter; all parsing state lives in helper objects created fresh in each
	/// Import call, so an instance carries nothing from one file to the next.
	/// </summary>
	class FileImporter_HRM : IFileImporter
	{
		#region Sections
		/// <summary>
		/// Members must match the bracketed header text exactly, case-sensitively, because
		/// ProcessSectionHeaderLine builds "[Name]" from each enum name; None also marks being
		/// between sections.
		/// </summary>
		private enum Sections
		{
			None    = 0,
			Settings = 1,
			Params   = 2,
			Trip     = 3,
			HRData   = 4,
			// Settings 4.0 with IntTimes
			IntTimes = 5,
		}
		#endregion

		#region Params
		/// <summary>
		/// Names are compared case-sensitively with the key left of '=' in a Params or Settings
		/// line; a key with no match maps to None and is ignored.
		/// </summary>
		private enum Params
		{
			None         = 0,
			Version      = 1,
			Monitor      = 2,
			Mode         = 3,
			SMode        = 4,
			Date         = 5,
			StartTime    = 6,
			Length       = 7,
			Interval     = 8,
		}
		#endregion

		#region ParamInfo
		/// <summary>
		/// Collects settings from Params and Settings lines; the field defaults (miles, 5-second
		/// interval, no optional columns) stand when a key is absent or fails to parse.
		/// </summary>
		private class ParamInfo
		{
			private int monitor = 1;
			/// <summary>
			/// Miles unless a version 106/107 SMode selects kilometres; the unit-dependent
			/// conversions in IntervalInfo and HRInfo read it through Units.
			/// </summary>
			private Length.Units units = Length.Units.Mile;
			private DateTime startTime = DateTime.MinValue;
			private TimeSpan duration = TimeSpan.Zero;
			private int interval=5;
			private int fileVersion;
			private bool hasSpeed = false;
			private bool hasAltitude = false;
			private bool hasCadence = false;
			private bool hasPower = false;

			/// <summary>
			/// Splits the line at '=' and uses the first part as key and the second as value; lines
			/// without '=' are skipped. A parse failure is swallowed by the outer catch and leaves
			/// the field unchanged. Order matters: Mode and SMode read fileVersion, so Version must
			/// come first, and StartTime keeps the date from an earlier Date line.
			/// </summary>
			public void ProcessParamsSectionLine(Sections currentSection, string line)
			{
				try
				{
					string[] values = line.Split(new char[] {'='});
					if(values.Length > 1)
					{
						Params param = Params.None;
						foreach (Params p in System.Enum.GetValues(typeof(Params)))
						{
							if(String.Compare(values[0],
								System.Enum.GetName(typeof(Params), p),
								false)==0)
							{
								param = p;
								break;
							}
						}
						switch(param)
						{
							case Params.Version:
								fileVersion = System.Xml.XmlConvert.ToInt32(values[1]);
								break;
							case Params.Monitor:
								monitor = System.Xml.XmlConvert.ToInt32(values[1]);
								break;
							case Params.Mode:
								// format of mode parameter is SxxxTTT
								// the xxx indicates the units
								//    xx0 = metric, SI, kph    = m/s
								//    xx0 = metric, SI, min/km = min/s
								//    xx1 = US, miles
								//    xx2 = Air = knots
								//    xx3 = Marine = knots
								// and the TTT indicates the temerature format
								//    S1x = centigrade
								//    S2x = fahrenheit
								//    S3x = kelvin
								//    Sx0 = instantaneous speed/temp
								//    Sx1 = average speed/temp
								//    Sx2 = dspeed/dtemp //dt=2s (whatever this is...)
								//
								// Version 104
								// Mode -> SMode with feature flags
								// Version 105
								// Mode -> 2 bytes with cadence and speed marks
								if(fileVersion==105 && values[1].Length > 1)
								{
									// Only version 105 reads these two characters: the first
									// chooses between cadence and altitude for the third HRData
									// column, the second turns speed on.
									hasCadence    = (values[1][0]=='0');
									hasAltitude   = (values[1][0]=='1');
									hasSpeed      = (values[1][1]=='1');
								}
								break;
							case Params.SMode:
								// In version 106 and 107, the SMode was updated to a long list.
								// Speed, Cadence, Altitude, Power, Running Index, Training,
								// Zones Range, Zones Limit, BSL, WOPTI, TIZ
								// So to determine if the unit is in miles or km, we must check
								// the 8th value.
								if(fileVersion == 106 || fileVersion == 107)
								{
									// Each character is a 0/1 switch by position: speed, cadence,
									// altitude, power, with the eighth selecting kilometres when
									// '0'; e.g. "111000100" turns on speed, cadence and altitude
									// and selects kilometres. Shorter strings leave later flags at
									// their defaults.
									if(values[1].Length > 0) hasSpeed    = (values[1][0]=='1');
									if(values[1].Length > 1) hasCadence  = (values[1][1]=='1');
									if(values[1].Length > 2) hasAltitude = (values[1][2]=='1');
									if(values[1].Length > 3) hasPower    = (values[1][3]=='1');
									if(values[1].Length > 7)
									{
										if(values[1][7]=='0') units = Length.Units.Kilometer;
									}

								}
								break;
							case Params.Date:
								// In Params the date is eight digits, four for the year then two
								// each for month and day; in Settings it goes through
								// DateTime.Parse and a failure keeps the previous value.
								if(currentSection == Sections.Params)
								{
									startTime = new DateTime(
										System.Xml.XmlConvert.ToInt32(values[1].Substring(0,4)),
										System.Xml.XmlConvert.ToInt32(values[1].Substring(4,2)),
										System.Xml.XmlConvert.ToInt32(values[1].Substring(6,2)));
								}
								else if(currentSection == Sections.Settings)
								{
									try {
										startTime = DateTime.Parse(values[1]);
									} catch {
									}
								}
								break;
							case Params.StartTime:
								// The time is applied to the date already in startTime, read as
								// local time and stored as UTC; an empty value leaves startTime
								// untouched, and with no Date read the date parts come from
								// DateTime.MinValue.
								if(values[1].Length > 0)
								{
									TimeSpan time = ParseLongTimeSpan(values[1]);
									startTime = new DateTime(
										startTime.Year, startTime.Month, startTime.Day,
										time.Hours, time.Minutes, time.Seconds, time.Milliseconds,
										DateTimeKind.Local).ToUniversalTime();
								}
								break;
							case Params.Length:
								// Recording duration, e.g. "00:45:10.0" gives 45 min 10 s; Import
								// adds no activity while it stays zero.
								duration = ParseLongTimeSpan(values[1]);
								break;
							case Params.Interval:
								// Sample spacing in seconds for HRData rows; HRInfo treats the
								// value RRInterval as R-R mode instead.
								interval = System.Xml.XmlConvert.ToInt32(values[1]);
								break;
						}
					}
				}
				catch
				{
				}
			}
			#region Properties
			public int FileVersion
			{
				get { return fileVersion; }
			}

			public int Monitor
			{
				get { return monitor; }
			}

			public bool HasSpeed
			{
				get { return hasSpeed; }
			}

			public bool HasAltitude
			{
				get { return hasAltitude; }
			}

			public bool HasCadence
			{
				get { return hasCadence; }
			}

			public bool HasPower
			{
				get { return hasPower; }
			}

			public Length.Units Units
			{
				get { return units; }
			}

			public DateTime StartTime
			{
				get { return startTime; }
			}

			public TimeSpan Duration
			{
				get { return duration; }
			}

			public int Interval
			{
				get { return interval; }
			}
			#endregion
		}
		#endregion

		#region TripInfo
		/// <summary>
		/// Keeps only the first line of the Trip section, read as tenths of a kilometre: "123"
		/// gives 12.3 km, stored as 12300 m.
		/// </summary>
		private class TripInfo
		{
			private bool readTripDistance = false;
			private double tripDistance = 0;

			public void ProcessTripSectionLine(ParamInfo info, Sections currentSection, string line)
			{
				try
				{
					if(!readTripDistance)
					{
						// The flag is set before parsing, so even an unparsable first line stops
						// later lines from being used.
						readTripDistance = true;
						double distKm = (System.Xml.XmlConvert.ToInt32(line) / 10.0);
						// trip is specified in km for this format file
						this.tripDistance = Length.Convert(distKm, Length.Units.Kilometer, Length.Units.Meter);
					}
				}
				catch
				{
				}
			}

			public double TripDistanceMeters
			{
				get { return tripDistance; }
			}
		}
		#endregion

		#region IntervalInfo
		/// <summary>
		/// Holds one entry per lap in four parallel lists sharing an index; IntTimes describes each
		/// lap in five lines, and intTimeLine tells which of them the current line is.
		/// </summary>
		private class IntervalInfo
		{
			private IList<float> intervalSeconds = new List<float>();
			private IList<double> intervalMeters = new List<double>();
			private IList<int> intervalType = new List<int>();
			private IList<bool> intervalAuto = new List<bool>();

			/// <summary>
			/// Position 0–4 within the current lap's five-line block; it wraps back to 0 after the
			/// fifth line.
			/// </summary>
			int intTimeLine = 0;

			public void ProcessIntTimesSectionLine(ParamInfo info, Sections currentSection, string line)
			{
				switch(intTimeLine)
				{
					case 0:	// first timing line (time, not distance)
						try
						{
							string[] values = line.Split(new char[] {'\t'});
							double time = ParseLongTimeSpan(values[0]).TotalSeconds;
							intervalSeconds.Add((float)time);
							// Negative infinity marks the distance as unknown until the fourth
							// line supplies it; Import checks for this value before using a
							// distance.
							intervalMeters.Add(double.NegativeInfinity);
							intervalType.Add(0);	// normal interval
							intervalAuto.Add(false);
						}
						catch
						{
						}
						break;
					case 3: // mode line second for timing entry, type+dist
						try
						{
							double dist;
							string[] values = line.Split(new char[] {'\t'});
							// Writes into the entry created by the block's first line, so this
							// line only takes effect after that one added an entry.
							intervalType[intervalType.Count-1] = System.Xml.XmlConvert.ToInt32(values[0]);
							dist = System.Xml.XmlConvert.ToDouble(values[1]);
							// With kilometres the value is kept as read; otherwise it is
							// thousandths of a mile, e.g. 1500 gives 1.5 mi, about 2414 m.
							if(info.Units != Length.Units.Kilometer)
							{
								// imperial: distance in thousandths of a mile
								dist = Length.Convert(dist / 1000, Length.Units.Mile, Length.Units.Meter);
							}
							intervalMeters[intervalMeters.Count-1] = dist;
						}
						catch
						{
						}
						break;
					case 4: // last lap data line, manual/auto lap flag
						try
						{
							string[] values = line.Split(new char[] {'\t'});
							int manualFlag = System.Xml.XmlConvert.ToInt32(values[1]);
							// non-zero flag marks an auto lap
							intervalAuto[intervalAuto.Count-1] = ((manualFlag==0)?false:true);
						}
						catch
						{
						}
						break;
				}
				// advance to next line in section
				if(++intTimeLine > 4)
				{
					// The counter moves on even when a line failed to parse, keeping later blocks
					// aligned; lines at positions 1 and 2 are passed over unread.
					intTimeLine = 0;
				}
			}

			public IList<float> IntervalSeconds
			{
				get { return intervalSeconds; }
			}

			public IList<double> IntervalDistanceMeters
			{
				get { return intervalMeters; }
			}

			public IList<int> IntervalTypes
			{
				get { return intervalType; }
			}

			public IList<bool> IntervalAutos
			{
				get { return intervalAuto; }
			}
		}
		#endregion

		#region HRInfo
		/// <summary>
		/// Turns HRData rows into time series: each row is stamped at hrTime, which starts at
		/// ParamInfo.StartTime and moves forward by the sample spacing, and speed is integrated
		/// into a running distance.
		/// </summary>
		private class HRInfo
		{
			/// <summary>
			/// When Interval equals this value, the first column holds the beat-to-beat time in
			/// milliseconds rather than a heart rate, and the step length varies per row.
			/// </summary>
			private const int RRInterval = 238;

			/// <summary>
			/// Seconds of recording still to be covered; it caps how long each speed sample counts
			/// toward distance.
			/// </summary>
			private double totalSecondsRemaining = 0;

			private DateTime hrTime = DateTime.MinValue;
			private INumericTimeDataSeries hrData = new NumericTimeDataSeries2();
			private double distance = 0;
			private IDistanceDataTrack distanceData = new DistanceDataTrack2();
			private INumericTimeDataSeries cadenceData = new NumericTimeDataSeries2();
			private INumericTimeDataSeries altitudeData = new NumericTimeDataSeries2();
			private INumericTimeDataSeries powerData = new NumericTimeDataSeries2();

			public void ProcessHRInfoSectionLine(ParamInfo info, Sections currentSection, string line)
			{
				// Rows are ignored until a start time and a nonzero interval are known, so Params
				// must come before HRData. A parse error in a row drops its remaining columns and
				// its time step.
				if(info.StartTime != DateTime.MinValue && info.Interval != 0 &&
					(hrTime == DateTime.MinValue || totalSecondsRemaining >= 0))
				{
					try
					{
						// On the first row the budget is Duration plus one interval in fixed mode:
						// Length 12 s with interval 5 gives 17 s, so rows count 5, 5, 5 and then 2
						// seconds of distance, and any later row adds none.
						if(hrTime == DateTime.MinValue)
						{
							hrTime = info.StartTime;
							totalSecondsRemaining = info.Duration.TotalSeconds;
							if(info.Interval != RRInterval) totalSecondsRemaining += info.Interval;
						}
						double seconds = info.Interval;
						string[] values = line.Split(new char[] {'\t'});
						if(values.Length > 0)
						{
							// first value is heart rate
							int hr = System.Xml.XmlConvert.ToInt32(values[0]);
							// E.g. 800 ms gives a 0.8 s step and 60000/800 = 75 bpm.
							if(info.Interval == RRInterval)
							{
								seconds = hr / 1000.0;	// R-R interval here, in milliseconds
								hr = (int)(60000.0 / hr);	// convert to HR (beats per min)
							}
							hrData.Add(hrTime, hr);

							// Versions 105 and 102 use a fixed layout: the second column is speed
							// whenever present, the third is cadence or altitude depending on the
							// Mode flags.
							if(info.FileVersion == 105 || info.FileVersion == 102)
							{
								if(values.Length > 1)
								{
									// for version 105 and 102, the second value is speed
									// convert speed from km/h
									double speed_km = System.Xml.XmlConvert.ToInt32(values[1]) / 10.0;
									// Speed is stored in tenths, e.g. 125 is 12.5 per hour; over a
									// 5 s step that adds 12.5*1000*5/3600 ≈ 17.4 m in kilometre
									// mode, or the miles covered converted to metres otherwise.
									if(info.Units == Length.Units.Kilometer)
									{
										distance += speed_km * 1000 * Math.Min(seconds, totalSecondsRemaining) / 3600;
									}
									else
									{
										distance += Length.Convert(speed_km * Math.Min(seconds, totalSecondsRemaining) / 3600, Length.Units.Mile, Length.Units.Meter);
									}
									// The distance track holds the running total, not per-row
									// increments.
									distanceData.Add(hrTime, (float)distance);
								}
								if(values.Length > 2)
								{
									// third value is cadence or altitude
									if(info.HasCadence)
									{
										byte cad = (byte)System.Xml.XmlConvert.ToInt32(values[2]);
										cadenceData.Add(hrTime, cad);
									}
									else if(info.HasAltitude)
									{
										float alt = System.Xml.XmlConvert.ToInt32(values[2]);
										if (info.FileVersion == 102)
										{
											// version 102 stores altitude in tens
											alt *= 10;
										}
										if(info.Units != Length.Units.Kilometer)
										{
											// imperial, altitude in feet
											alt = (float)Length.Convert(alt, Length.Units.Foot, Length.Units.Meter);
										}
										altitudeData.Add(hrTime, alt);
									}
								}
							}
							else
							{
								// Other versions follow the SMode flags: columns come in the order
								// speed, cadence, altitude, power, and index only advances past
								// enabled ones, so with speed off and cadence on, cadence is the
								// second column.
								int index = 1;
								if(values.Length > index && info.HasSpeed)
								{
									// convert speed from km/h
									double speed_km = System.Xml.XmlConvert.ToInt32(values[index]) / 10.0;
									if(info.Units == Length.Units.Kilometer)
									{
										distance += speed_km * 1000 * Math.Min(seconds, totalSecondsRemaining) / 3600;
									}
									else
									{
										distance += Length.Convert(speed_km * Math.Min(seconds, totalSecondsRemaining) / 3600, Length.Units.Mile, Length.Units.Meter);
									}
									distanceData.Add(hrTime, (float)distance);
									index++;
								}
								if(values.Length > index && info.HasCadence)
								{
									byte cad = (byte)System.Xml.XmlConvert.ToInt32(values[index]);
									cadenceData.Add(hrTime, cad);
									index++;
								}
								if(values.Length > index && info.HasAltitude)
								{
									float alt = System.Xml.XmlConvert.ToInt32(values[index]);
									if(info.Units != Length.Units.Kilometer)
									{
										// imperial, altitude in feet
										alt = (float)Length.Convert(alt, Length.Units.Foot, Length.Units.Meter);
									}
									altitudeData.Add(hrTime, alt);
									index++;
								}
								if(values.Length > index && info.HasPower)
								{
									short power = (short)System.Xml.XmlConvert.ToInt32(values[index]);
									powerData.Add(hrTime, power);
									index++;
								}
							}
							// The timestamp advances by the full step even after the budget is
							// used up, while the budget is clamped at zero.
							hrTime = hrTime.AddSeconds(seconds);
							totalSecondsRemaining = Math.Max(0, totalSecondsRemaining - seconds);
						}
					}
					catch
					{
					}
				}
			}

			public double DistanceMeters
			{
				get { return distance; }
			}

			public INumericTimeDataSeries HeartRateData
			{
				get { return hrData; }
			}

			public IDistanceDataTrack DistanceData
			{
				get { return distanceData; }
			}

			public INumericTimeDataSeries CadenceData
			{
				get { return cadenceData; }
			}

			public INumericTimeDataSeries AltitudeData
			{
				get { return altitudeData; }
			}

			public INumericTimeDataSeries PowerData
			{
				get { return powerData; }
			}
		}
		#endregion

		#region LapData
		/// <summary>
		/// One lap entry from IntTimes; Meters stays negative infinity when no distance is known,
		/// and Seconds is the time from activity start to the lap's end, used as a sort key in
		/// Import.
		/// </summary>
		private class LapData
		{
			#region LapDataType
			/// <summary>
			/// Grouping key pairing lap type with the auto flag; Equals and GetHashCode compare by
			/// value so entries with the same pair share one dictionary slot.
			/// </summary>
			public class LapDataType
			{
				public int Type = 0;
				public bool Auto = false;

				public LapDataType(int type, bool auto)
				{
					this.Type = type;
					this.Auto = auto;
				}

				public override bool Equals(object obj)
				{
					LapDataType other = obj as LapDataType;
					if (other == null) return false;
					return Type == other.Type && Auto == other.Auto;
				}

				public override int GetHashCode()
				{
					return Type.GetHashCode() + 7 * Auto.GetHashCode();
				}
			}
			#endregion

			public float Seconds = 0;

			public double Meters = double.NegativeInfinity;

			public int Type = 0;

			public LapData(float seconds, double meters, int type)
			{
				Seconds = seconds;
				Meters = meters;
				Type = type;
			}

			/// <summary>
			/// Maps a single flag value to a lap note; 0 or a value combining several bits gives an
			/// empty string.
			/// </summary>
			public string LapTypeText
			{
				get
				{
					switch(Type)
					{
						case 1 : return "interval";
						case 2 : return "start of exercise";
						case 4 : return "finishing line";
						case 8 : return "uphill";
						case 16 : return "downhill";
						case 32 : return "service";
						case 64 : return "stopped";
						case 128 : return "orienteering";
						case 256 : return "u-turn";
						case 512 : return "summit / peak";
						case 1024 : return "sprint";
						case 2048 : return "crash";
						case 4096 : return "timeout";
						case 8192 : return "end of exercise";
						case 16384 : return "off road";
						case 32768 : return "road";
						case 65536 : return "head wind";
						case 131072 : return "tail wind";
						case 262144 : return "score / goal";
						case 524288 : return "penalty";
						case 1048576 : return "city / town";
						case 2097152 : return "navigation";
						case 4194304 : return "altitude calibration";
						case 8388608 : return "crossroads";
						case 16777216 : return "landmark";
						case 33554432 : return "phase change";
						default : return "";
					}
				}
			}
		}
		#endregion

		#region Static Methods
		/// <summary>
		/// Returns the section whose "[Name]" equals the whole line, case-sensitively, e.g.
		/// "[HRData]" gives HRData; anything else, including a header with extra spaces, gives
		/// None.
		/// </summary>
		private static Sections ProcessSectionHeaderLine(string line)
		{
			if(line.Length > 2)
			{
				foreach (Sections s in System.Enum.GetValues(typeof(Sections)))
				{
					string sectionName = "[" + System.Enum.GetName(typeof(Sections), s) + "]";
					if(String.Compare(line, sectionName, false)==0)
					{
						return s;
					}
				}
			}
			return Sections.None;
		}

		/// <summary>
		/// Parses [[h:]m:]s with fractional seconds in the last field; "01:02:03.5" gives 1 h, 2
		/// min, 3 s and 500 ms. The last field goes through XmlConvert, which uses '.' as decimal
		/// separator in any culture; fields before the last three are ignored.
		/// </summary>
		public static TimeSpan ParseLongTimeSpan(string time)
		{
			string[] numbers = time.Split(new char[]{':'});
			if(numbers.Length == 0) return TimeSpan.Zero;

			int milliSeconds = 0;
			int seconds = 0;
			int minutes = 0;
			int hours = 0;
			if(numbers.Length >= 1)
			{
				// Scaling to milliseconds first splits "03.5" into 3 s and 500 ms; the int casts
				// truncate any finer fraction.
				double twoDigitweirdness = (System.Xml.XmlConvert.ToDouble(numbers[numbers.Length-1]) * 1000);
				seconds = (int)(twoDigitweirdness / 1000);
				milliSeconds = (int)(twoDigitweirdness - (seconds * 1000));
			}
			if(numbers.Length >= 2)
			{
				minutes = int.Parse(numbers[numbers.Length-2]);
			}
			if(numbers.Length >= 3)
			{
				hours = int.Parse(numbers[numbers.Length-3]);
			}

			return new TimeSpan(0, hours, minutes, seconds, milliSeconds);
		}
		#endregion

		/// <summary>
		/// Built from a fixed string, so every call yields an equal identifier.
		/// </summary>
		public Guid Id
		{
			get { return new Guid("ec0b450e-fa35-40ac-9f56-985cef15ff59"); }
		}

		public string Name
		{
			get { return "Polar HRM File"; }
		}

		public string FileExtension
		{
			get { return "hrm"; }
		}

		public System.Drawing.Image Image
		{
			get { return Properties.Resources.Image_24_FileHRM; }
		}

		/// <summary>
		/// The configuration string is used directly as the file path. Returns true even when no
		/// activity is added, which happens when the file gives no start time or no duration.
		/// </summary>
		public bool Import(string configuration, IJobMonitor monitor, IImportResults importResults)
		{
			string filename = configuration;
			Sections currentSection = Sections.None;

			ParamInfo paramInfo = new ParamInfo();
			TripInfo tripInfo = new TripInfo();
			IntervalInfo intInfo = new IntervalInfo();
			HRInfo hrInfo = new HRInfo();

			using (StreamReader tcxReader = File.OpenText(filename))
			{
				string line;
				for (line = tcxReader.ReadLine(); line != null; line = tcxReader.ReadLine())
				{
					// A blank line closes the current section; the blank line itself then reaches
					// the None case, where it matches no header.
					if(currentSection != Sections.None && line.Length == 0)
					{
						currentSection = Sections.None;
					}
					Sections s;
					switch(currentSection)
					{
						// Lines outside a section that are not headers are skipped.
						case Sections.None:
							s = ProcessSectionHeaderLine(line);
							if(s != Sections.None)
							{
								currentSection = s;
							}
							break;
						case Sections.Params:
						// Settings lines share ParamInfo with Params; the section is passed on
						// because Date is read differently in each.
						case Sections.Settings:
							paramInfo.ProcessParamsSectionLine(currentSection, line);
							break;
						case Sections.Trip:
							tripInfo.ProcessTripSectionLine(paramInfo, currentSection, line);
							break;
						case Sections.IntTimes:
							intInfo.ProcessIntTimesSectionLine(paramInfo, currentSection, line);
							break;
						case Sections.HRData:
							hrInfo.ProcessHRInfoSectionLine(paramInfo, currentSection, line);
							break;
					}
				}
			}
			if(paramInfo.StartTime == DateTime.MinValue || paramInfo.Duration == TimeSpan.Zero)
			{
				return true;
			}

			IActivity act = importResults.AddActivity(paramInfo.StartTime);
			act.HasStartTime = true;
			((IGPSRouteItem)act).Metadata.Source = String.Format(Properties.Resources.Data_Activity_Metadata_Source_ImportedFromFile, Path.GetFileName(filename));
			act.TotalTimeEntered = paramInfo.Duration;

			// Speed-integrated distance from HRData wins; the Trip distance is used only when
			// HRData produced none.
			double distanceMeters = hrInfo.DistanceMeters;
			if(tripInfo.TripDistanceMeters != 0 && hrInfo.DistanceMeters == 0)
			{
				distanceMeters = tripInfo.TripDistanceMeters;
			}
			act.TotalDistanceMetersEntered = (float)distanceMeters;

			// load intervals and laps
			try
			{
				// Largest cumulative lap distance seen; when nonzero it replaces the entered total
				// distance below.
				double totalLapMeters = 0;

				// group all of the lap entries by lap type and auto flag
				IDictionary<LapData.LapDataType, IList<LapData>> intervalInfo =
					new Dictionary<LapData.LapDataType, IList<LapData>>();
				for(int i=0; i<intInfo.IntervalSeconds.Count; i++)
				{
					float seconds = intInfo.IntervalSeconds[i];
					double meters = intInfo.IntervalDistanceMeters[i];
					int type = intInfo.IntervalTypes[i];
					bool auto = intInfo.IntervalAutos[i];
					LapData.LapDataType key = new LapData.LapDataType(type, auto);
					if (!intervalInfo.ContainsKey(key))
					{
						intervalInfo.Add(key, new List<LapData>());
					}
					IList<LapData> info = intervalInfo[key];
					// Within one (type, auto) group each distance is added to the previous entry's
					// stored total, so 1000 then 1200 are stored as 1000 and 2200; an unknown
					// distance stays negative infinity and leaves totalLapMeters unchanged.
					if(info.Count > 0)
					{
						// mixed up documention (11/12) for the float value,
						// assuming float value is actually entered lap total, and only the interval
						// list shows the splits time
						meters = meters + info[info.Count-1].Meters;
					}
					info.Add(new LapData(seconds, meters, type));
					totalLapMeters = Math.Max(totalLapMeters, meters);
				}
				// look for "auto" laps, as maked by auto lap checkbox, and add markers
				// for these at the lap interval lengths
				foreach (KeyValuePair<LapData.LapDataType, IList<LapData>> pair in intervalInfo)
				{
					// Only the first auto group reached in the loop contributes; its cumulative
					// distances become distance markers rather than laps.
					if (pair.Key.Auto)
					{
						foreach (LapData lap in pair.Value)
						{
							act.DistanceMarkersMeters.Add((float)lap.Meters);
						}
						break;	// we only need one set of markers for the auto laps
					}
				}

				// load non-auto lap markers, which are "manual" or power laps. They don't have a distance,
				// the listed lap markers are the only distance and time
				SortedDictionary<float, LapData> lapData = new SortedDictionary<float,LapData>();
				// Non-auto laps from every group are merged by end time; when two groups share a
				// time exactly, the one visited later overwrites distance and type.
				foreach (KeyValuePair<LapData.LapDataType, IList<LapData>> pair in intervalInfo)
				{
					if (pair.Key.Auto == false)
					{
						foreach (LapData lap in pair.Value)
						{
							if(!lapData.ContainsKey(lap.Seconds))
							{
								lapData.Add(lap.Seconds, new LapData(lap.Seconds, lap.Meters, lap.Type));
							}
							else
							{
								lapData[lap.Seconds].Meters = lap.Meters;
								lapData[lap.Seconds].Type = lap.Type;
							}
						}
					}
				}

				// convert the sorted list into Laps - compute the sort to get the
				// time in seconds, and distance, according to file spec.
				// SportTracks keeps track of running totals itself, so no need here
				float lastTime = 0;
				double lastLapMeters = 0;
				foreach (LapData lapDataValue in lapData.Values)
				{
					// Each lap runs from the previous end time to this one: end times 300 and 620
					// s give a 300 s lap from 0 and a 320 s lap from 300. Distances are
					// differences of cumulative values; a lap with no distance leaves
					// lastLapMeters as it was, so the next known lap spans both.
					double lapSeconds = lapDataValue.Seconds - lastTime;
					ILapInfo info = act.Laps.Add(act.StartTime.AddSeconds(lastTime), TimeSpan.FromSeconds(lapSeconds));
					if(!double.IsNegativeInfinity(lapDataValue.Meters))
					{
						info.TotalDistanceMeters = (float)(lapDataValue.Meters - lastLapMeters);
						lastLapMeters = lapDataValue.Meters;
					}
					info.Notes = lapDataValue.LapTypeText;
					lastTime = lapDataValue.Seconds;
				}
				if(totalLapMeters != 0)
				{
					act.TotalDistanceMetersEntered = (float)totalLapMeters;
				}
			}
			catch
			{
			}

			// Entered totals are used only while no recorded track is attached; each non-empty
			// series below turns this off.
			act.UseEnteredData = true;
			if(hrInfo.HeartRateData.Count > 0)
			{
				act.HeartRatePerMinuteTrack = hrInfo.HeartRateData;
				act.UseEnteredData = false;
			}
			if(hrInfo.DistanceData.Count > 0)
			{
				// compute ratio between recorded, and actual distance
				// data may have been recorded in miles, but actual distance
				// converts to km.
				if(act.TotalDistanceMetersEntered != 0 && hrInfo.DistanceData[hrInfo.DistanceData.Count-1].Value > 0)
				{
					// Rescales the recorded track so it ends at the entered total: a track ending
					// at 9800 m with 10000 m entered gives r ≈ 1.0204, and every point is
					// multiplied by it.
					double r = act.TotalDistanceMetersEntered / hrInfo.DistanceData[hrInfo.DistanceData.Count-1].Value;
					// convert values in track by ratio
					act.DistanceMetersTrack = new DistanceDataTrack2();
					foreach (ITimeValueEntry<float> val in hrInfo.DistanceData)
					{
						act.DistanceMetersTrack.Add(hrInfo.DistanceData.EntryDateTime(val),(float)(val.Value * r));
					}
				}
				else
				{
					// Without a nonzero total or a positive end value, the recorded track is
					// attached unscaled.
					act.DistanceMetersTrack = hrInfo.DistanceData;
				}
				act.UseEnteredData = false;
			}
			if(hrInfo.CadenceData.Count > 0)
			{
				act.CadencePerMinuteTrack = hrInfo.CadenceData;
				act.UseEnteredData = false;
			}
			if(hrInfo.AltitudeData.Count > 0)
			{
				act.ElevationMetersTrack = hrInfo.AltitudeData;
				act.UseEnteredData = false;
			}
			if(hrInfo.PowerData.Count > 0)
			{
				act.PowerWattsTrack = hrInfo.PowerData;
				act.UseEnteredData = false;
			}

			return true;
		}
	}
}
