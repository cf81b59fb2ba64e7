/*
 * Holds an item's created and modified timestamps and a source string; a new instance stamps both
 * times with one second-truncated UTC moment, and the nested tag names serve the XML helpers.
 */
using System;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.SportTracks.Data
{
	internal partial class ItemMetadata : IItemMetadata
	{
		private string source = "";
		#region IItemMetadata Members
		/// <summary>
		/// Initialize metadata as being created "now"
		/// </summary>
		public ItemMetadata()
		{
			created = NowTime;
			modified = created;
		}

		/// <summary>
		/// Get current time (to same second), in UTC
		/// </summary>
		public static DateTime NowTime
		{
			get
			{
				DateTime now = DateTime.Now;
				// Sub-second parts are dropped before the UTC conversion, so local 10:15:42.731
				// becomes 10:15:42 and stored times are whole seconds.
				return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second).ToUniversalTime();
			}
		}

		DateTime created;
		public DateTime Created
		{
			get { return created; }
			set { created = value; }
		}

		DateTime modified;
		public DateTime Modified
		{
			get { return modified; }
			set { modified = value; }
		}

		public string Source
		{
			get { return source;  }
			set { source = value; }
		}

		// XML constants
		class xmlTags
		{
			public const string created = "created";
			public const string modified = "modified";
			public const string source = "source";
		}
		#endregion
	}

}
