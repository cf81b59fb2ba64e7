using System;
using System.Collections.Generic;
using System.ComponentModel;

using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// A report of the reports view: a named filter over the logbook's activities.
	/// </summary>
	public interface IActivityReport : INotifyPropertyChanged, IExtensionData
	{
		string Name { get; }
		/// <summary>
		/// True for the unsaved report that a new report starts from.
		/// </summary>
		bool IsDefaultNew { get; }
		/// <summary>
		/// The logbook's activities that match the report.
		/// </summary>
		IList<IActivity> Activities { get; }
		/// <summary>Raised before the report is saved, so pages can store their extension data.</summary>
		event EventHandler BeforeSave;
	}
}
