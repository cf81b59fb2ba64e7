using System;
using System.ComponentModel;
using DravoVanSoftware.Common.Data.Fitness.CustomData;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// A planned or recorded way, kept without the data of an activity.
	/// </summary>
	public interface IRoute : IGPSRouteItem, INotifyPropertyChanged, IExtensionData, ICustomDataValueCollection
	{
		string Name { get; set; }
		string Description { get; set; }
		string Location { get; set; }
		string Category { get; set; }
		string Notes { get; set; }

		/// <summary>
		/// Length of the GPS route.
		/// </summary>
		float TotalDistanceMeters { get; }

		/// <summary>
		/// Time span of the GPS route.
		/// </summary>
		TimeSpan TotalTime { get; }

		IWebImage Photo { get; set; }
	}
}
