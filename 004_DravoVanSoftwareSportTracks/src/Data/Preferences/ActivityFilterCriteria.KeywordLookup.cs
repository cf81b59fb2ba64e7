/*
 * Builds lookup tables that turn words typed into an activity filter into length units or
 * distances, and declares the shared pieces of filter parts. Each table is built the first time
 * its property is read, by walking every Length.Units value, and is then cached in a backing field
 * for later reads. On a key clash the first unit to claim a word keeps it. The XML tag names, the
 * part interface and the operator list are used when filter parts are matched against activities
 * and saved to XML.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;

namespace DravoVanSoftware.SportTracks.Data.Preferences
{
	/// <summary>
	/// Represents all the criteria being used in the ActivityFilter.
	/// </summary>
	public partial class ActivityFilterCriteria : System.ComponentModel.INotifyPropertyChanged
	{
		public partial class KeywordLookup
		{
			/// <summary>
			/// Keys are lowercase abbreviations, singular labels and plural labels, so a lookup
			/// must lowercase its input first.
			/// </summary>
			private IDictionary<string, Length.Units> LengthUnits 
			{
				get 
				{
					if (lengthUnits == null)
					{
						lengthUnits = new Dictionary<string, Length.Units>();
						foreach (Length.Units units in Enum.GetValues(typeof(Length.Units)))
						{
							string keyword;
							// Abbreviation (plus: sometimes one letter abbreviation also works)
							keyword = Length.LabelAbbr(units).ToLower();
							if (!lengthUnits.ContainsKey(keyword))
							{
								lengthUnits.Add(keyword, units);
							}
							// A multi-letter abbreviation also registers its first letter as a
							// shortcut, but only if no earlier unit or form already took that
							// letter.
							if (keyword.Length > 1)
							{
								keyword = keyword.Substring(0, 1);
								if (!lengthUnits.ContainsKey(keyword))
								{
									lengthUnits.Add(keyword, units);
								}
							}

							// Singular
							keyword = Length.LabelCap(units).ToLower();
							if (!lengthUnits.ContainsKey(keyword))
							{
								lengthUnits.Add(keyword, units);
							}

							// Plural
							keyword = Length.LabelPlural(units).ToLower();
							if (!lengthUnits.ContainsKey(keyword))
							{
								lengthUnits.Add(keyword, units);
							}
						}
					}
					return lengthUnits;
				}
			}
			private IDictionary<string, Length.Units> SpeedLengthUnits
			{
				get
				{
					if (speedLengthUnits == null)
					{
						speedLengthUnits = new Dictionary<string, Length.Units>();
						foreach (Length.Units units in Enum.GetValues(typeof(Length.Units)))
						{
							// Keys are speed labels for one of each unit and are not lowercased,
							// so matching depends on the label's exact case.
							string keyword = Speed.Label(Speed.Units.Speed, new Length(1, units));
							if (!speedLengthUnits.ContainsKey(keyword))
							{
								speedLengthUnits.Add(keyword, units);
							}
						}
					}
					return speedLengthUnits;
				}
			}
			private IDictionary<string, Length> PaceDistances
			{
				get
				{
					if (paceDistances == null)
					{
						paceDistances = new Dictionary<string, Length>();
						foreach (Length.Units units in Enum.GetValues(typeof(Length.Units)))
						{
							Length length = new Length(1, units);
							// The value is the one-unit Length itself, so a match yields a
							// distance rather than just a unit.
							string keyword = Speed.Label(Speed.Units.Pace, length, false);
							if (!paceDistances.ContainsKey(keyword))
							{
								paceDistances.Add(keyword, length);
							}

						}
					}
					return paceDistances;
				}
			}
		}

		private class xmlTags
		{
			public const string text = "text";
			public const string id = "id";
			public const string Parts = "Parts";
			public const string Part = "Part";
		}

		/// <summary>
		/// Each part tests one activity against its field and operator, copies itself, and
		/// round-trips through XML.
		/// </summary>
		public interface IActivityFilterPart
		{
			ActivityFilterCriteria.SearchField SearchField { get; }
			ActivityFilterCriteria.OperatorTypes OperatorType { get; }
			string SearchDisplayText { get; }
			string EditorText { get; }
			bool Matches(ILogbook logbook, IActivity activity);
			ActivityFilterCriteria.IActivityFilterPart Clone();
			void WriteXml(XmlDocument xmlDoc, XmlElement node);
			void ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node);
		}

		public enum OperatorTypes { Unspecified, About, Exactly, Less, More, Between, List };
	}
}
