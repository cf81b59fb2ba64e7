/*
 * Defines the column ids for the route detail list and builds, on first request, one shared list
 * of nine text columns. Each column is labelled from a resource key, is 100 wide and is
 * near-aligned.
 */
using System.Collections.Generic;
using System.Collections;
using System.Drawing;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.Util;

using System.Management;


namespace DravoVanSoftware.SportTracks.Data
{
	/// <summary>
	/// Static that sets up all our route detail page columns, including preference settings
	/// </summary>
	internal class RouteInfoDetailColumns
	{
		/// <summary>
		/// These ids are passed as the column keys when the definitions are built below.
		/// </summary>
		public const string Distance = "Distance";
		public const string TimeElapsed = "TimeElapsed";
		public const string Elevation = "Elevation";
		public const string Time = "Time";
		public const string Location = "Location"; //the location the point was taken on the route
		public const string PaceOrSpeed = "PaceOrSpeed";
		public const string HeartRate = "HeartRate";
		public const string Cadence = "Cadence";
		public const string Power = "Power";
		/// <summary>
		/// Holds the shared list; it stays null until AllColumns is first read.
		/// </summary>
		private static IList<IListColumnDefinition> allColumns;

		public static IList<IListColumnDefinition> AllColumns
		{
			get
			{
				// The first read builds the list and later reads return that same instance, so any
				// change a caller makes to it is seen by every other caller.
				if(allColumns == null)
					CreateAllColumns();
				return allColumns;
			}
		}

		private static void CreateAllColumns()
		{
			allColumns = new List<IListColumnDefinition>();
			// Each entry pairs a column id with its label resource key, width 100 and near
			// alignment; the order of these calls is the order AllColumns returns.
			allColumns.Add(ListColumnInfo.TextFromResource(RouteInfoDetailColumns.Distance, "Common_Label_Distance", "", 100, StringAlignment.Near));
			allColumns.Add(ListColumnInfo.TextFromResource(RouteInfoDetailColumns.TimeElapsed, "Common_Label_TimeElapsed", "", 100, StringAlignment.Near));
			allColumns.Add(ListColumnInfo.TextFromResource(RouteInfoDetailColumns.Elevation, "Common_Label_Elevation", "", 100, StringAlignment.Near));
			allColumns.Add(ListColumnInfo.TextFromResource(RouteInfoDetailColumns.Time, "Common_Label_Time", "", 100, StringAlignment.Near));
			allColumns.Add(ListColumnInfo.TextFromResource(RouteInfoDetailColumns.Location, "Common_Label_Location", "", 100, StringAlignment.Near));
			allColumns.Add(ListColumnInfo.TextFromResource(RouteInfoDetailColumns.PaceOrSpeed, "Common_Label_PaceOrSpeed", "", 100, StringAlignment.Near));
			allColumns.Add(ListColumnInfo.TextFromResource(RouteInfoDetailColumns.HeartRate, "Common_Label_HeartRate", "", 100, StringAlignment.Near));
			allColumns.Add(ListColumnInfo.TextFromResource(RouteInfoDetailColumns.Cadence, "Common_Label_Cadence", "", 100, StringAlignment.Near));
			allColumns.Add(ListColumnInfo.TextFromResource(RouteInfoDetailColumns.Power, "Common_Label_Power", "", 100, StringAlignment.Near));
		}
	}

}
