using System.Collections.Generic;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;

namespace DravoVanSoftware.SportTracks.UI.Forms.Import
{
	/// <summary>
	/// History activities gathered under one category or location while the wizard guesses the
	/// category and location of imported activities.
	/// </summary>
	internal class ActivitiesCollection
	{
		private readonly IList<IActivity> activities = new List<IActivity>();

		public IList<IActivity> Activities
		{
			get { return activities; }
		}

		/// <summary>
		/// The union of the GPS bounds of the activities that have a route; null when none has.
		/// </summary>
		public IGPSBounds Bounds
		{
			get
			{
				IGPSBounds bounds = null;
				foreach (IActivity activity in activities)
				{
					if (activity.GPSRoute == null || activity.GPSRoute.Count == 0)
						continue;
					IGPSBounds routeBounds = GPSBounds.FromGPSRoute(activity.GPSRoute);
					bounds = (bounds == null) ? routeBounds : bounds.Union(routeBounds);
				}
				return bounds;
			}
		}
	}
}
