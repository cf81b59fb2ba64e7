using System.Collections.Generic;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// An activity's time in each zone of one zone category: one ZoneInfo per zone in the
	/// category's order, then the total row.
	/// </summary>
	public class ZoneCategoryInfo
	{
		private IZoneCategory category;
		private IList<ZoneInfo> zones;

		internal ZoneCategoryInfo(IZoneCategory category, IList<ZoneInfo> zones)
		{
			this.category = category;
			this.zones = zones;
		}

		public IZoneCategory Category
		{
			get { return category; }
		}

		/// <summary>
		/// The zones, the total row last.
		/// </summary>
		public IList<ZoneInfo> Zones
		{
			get { return zones; }
		}
	}
}
