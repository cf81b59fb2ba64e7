/*
 * Builds and combines latitude/longitude rectangles, each stored as its north-west and south-east
 * corners. The static From methods scan the input once and grow four edges from the first usable
 * location, returning null when none was found. The edge properties read straight from the two
 * corners, and Center, the sizes, Contains, Union and Intersect are all worked out from those
 * edges. Union and Intersect return new bounds and leave this one unchanged.
 */
using System;
using System.Collections.Generic;

namespace DravoVanSoftware.Common.Data.GPS
{
	/// <inheritdoc cref="IGPSBounds"/>
	public class GPSBounds : IGPSBounds
	{
		private IGPSLocation northWest;
		private IGPSLocation southEast;

		/// <summary>
		/// Bounds from the top left and bottom right corners.
		/// </summary>
		public GPSBounds(IGPSLocation northWest, IGPSLocation southEast)
		{
			// North and west are read from this corner, south and east from the other.
			this.northWest = northWest;
			this.southEast = southEast;
		}

		/// <summary>
		/// Bounds of the route's points, or null for a null or empty route.
		/// </summary>
		public static IGPSBounds FromGPSRoute(IGPSRoute route)
		{
			if (route == null)
				return null;
			List<IGPSLocation> locations = new List<IGPSLocation>();
			// Only each entry's point is kept; the times play no part in the bounds.
			foreach (ITimeValueEntry<IGPSPoint> entry in route)
				locations.Add(entry.Value);
			return FromGPSLocations(locations);
		}

		/// <summary>
		/// Bounds of the points, or null when there are none.
		/// </summary>
		public static IGPSBounds FromGPSPoints(IEnumerable<IGPSPoint> points)
		{
			return FromGPSLocations(points);
		}

		/// <summary>
		/// Bounds of the locations, or null when there are none. Null locations and NaN
		/// coordinates are skipped.
		/// </summary>
		public static IGPSBounds FromGPSLocations(IEnumerable<IGPSLocation> locations)
		{
			if (locations == null)
				return null;
			// NaN means no usable location yet; checking north alone is enough because all four
			// edges are set together.
			float north = float.NaN, south = float.NaN, west = float.NaN, east = float.NaN;
			foreach (IGPSLocation location in locations)
			{
				if (location == null || float.IsNaN(location.LatitudeDegrees) || float.IsNaN(location.LongitudeDegrees))
					continue;
				if (float.IsNaN(north))
				{
					// The first usable location seeds every edge, so a single point gives bounds
					// of zero size.
					north = south = location.LatitudeDegrees;
					west = east = location.LongitudeDegrees;
					continue;
				}
				// Example: (10, 20) then (12, 18) give north 12, south 10, west 18, east 20.
				north = Math.Max(north, location.LatitudeDegrees);
				south = Math.Min(south, location.LatitudeDegrees);
				west = Math.Min(west, location.LongitudeDegrees);
				east = Math.Max(east, location.LongitudeDegrees);
			}
			if (float.IsNaN(north))
				return null;
			return new GPSBounds(new GPSLocation(north, west), new GPSLocation(south, east));
		}

		public float NorthLatitudeDegrees
		{
			get { return northWest.LatitudeDegrees; }
		}

		public float SouthLatitudeDegrees
		{
			get { return southEast.LatitudeDegrees; }
		}

		public float WestLongitudeDegrees
		{
			get { return northWest.LongitudeDegrees; }
		}

		public float EastLongitudeDegrees
		{
			get { return southEast.LongitudeDegrees; }
		}

		public IGPSLocation NorthWest
		{
			get { return northWest; }
		}

		public IGPSLocation SouthEast
		{
			get { return southEast; }
		}

		public IGPSLocation Center
		{
			get
			{
				// With north 12, south 10, west 18, east 20 this gives (11, 19).
				return new GPSLocation((NorthLatitudeDegrees + SouthLatitudeDegrees) / 2,
					(WestLongitudeDegrees + EastLongitudeDegrees) / 2);
			}
		}

		public float LatitudeDegrees
		{
			get { return NorthLatitudeDegrees - SouthLatitudeDegrees; }
		}

		public float LongitudeDegrees
		{
			get { return EastLongitudeDegrees - WestLongitudeDegrees; }
		}

		public bool Contains(IGPSLocation location)
		{
			return location.LatitudeDegrees <= NorthLatitudeDegrees && location.LatitudeDegrees >= SouthLatitudeDegrees &&
				location.LongitudeDegrees >= WestLongitudeDegrees && location.LongitudeDegrees <= EastLongitudeDegrees;
		}

		public bool Contains(IGPSBounds bounds)
		{
			// A rectangle lies inside another when both of its opposite corners do.
			return Contains(bounds.NorthWest) && Contains(bounds.SouthEast);
		}

		public IGPSBounds Union(IGPSBounds bounds)
		{
			return new GPSBounds(
				new GPSLocation(Math.Max(NorthLatitudeDegrees, bounds.NorthLatitudeDegrees), Math.Min(WestLongitudeDegrees, bounds.WestLongitudeDegrees)),
				new GPSLocation(Math.Min(SouthLatitudeDegrees, bounds.SouthLatitudeDegrees), Math.Max(EastLongitudeDegrees, bounds.EastLongitudeDegrees)));
		}

		public IGPSBounds Intersect(IGPSBounds bounds)
		{
			float north = Math.Min(NorthLatitudeDegrees, bounds.NorthLatitudeDegrees);
			float south = Math.Max(SouthLatitudeDegrees, bounds.SouthLatitudeDegrees);
			float west = Math.Max(WestLongitudeDegrees, bounds.WestLongitudeDegrees);
			float east = Math.Min(EastLongitudeDegrees, bounds.EastLongitudeDegrees);
			// Example: latitudes 10–12 and 13–15 give north 12 below south 13, so null; bounds
			// that only touch at an edge give zero-size bounds instead.
			if (north < south || east < west)
				return null;
			return new GPSBounds(new GPSLocation(north, west), new GPSLocation(south, east));
		}
	}
}
