using System.ComponentModel;

using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Display choices shared by all views: the category filter, the zone category shown for each
	/// kind of zone and the kind of laps shown. Each change raises PropertyChanged with the
	/// property name.
	/// </summary>
	public interface IDisplayOptions : INotifyPropertyChanged
	{
		IActivityCategory SelectedCategoryFilter { get; set; }
		IZoneCategory SelectedHeartRateZone { get; set; }
		IZoneCategory SelectedSpeedZone { get; set; }
		IZoneCategory SelectedPowerZone { get; set; }
		IZoneCategory SelectedCadenceZone { get; set; }
		IZoneCategory SelectedClimbZone { get; set; }
		ActivityLapsType SelectedLapsType { get; set; }
	}
}
