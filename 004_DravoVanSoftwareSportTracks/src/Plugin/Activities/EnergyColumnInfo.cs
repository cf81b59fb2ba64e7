using System.Drawing;
using DravoVanSoftware.Common.Data.Measurement;

namespace DravoVanSoftware.SportTracks.Plugin.Activities
{
  /// <summary>
  /// Header text for an energy column: one text resource for calories and one for kilojoules,
  /// picked by the energy units of the system preferences (calories when there is no application).
  /// </summary>
  internal class EnergyColumnInfo : DravoVanSoftware.SportTracks.UI.ListItemInfo
  {
    private readonly string kilojouleResourceId;

    public EnergyColumnInfo(string columnId, string calorieResourceId, string kilojouleResourceId, int width, StringAlignment align)
      : base(columnId, calorieResourceId, "", width, align)
    {
      this.kilojouleResourceId = kilojouleResourceId;
      bResourceIds = true;
    }

    public override string Text(string columnId)
    {
      if (ActivitiesPlugin.Instance.Application != null &&
          ActivitiesPlugin.Instance.Application.SystemPreferences.EnergyUnits == Energy.Units.Kilojoules)
      {
        return Properties.Resources.ResourceManager.GetString(kilojouleResourceId);
      }
      return base.Text(columnId);
    }
  }
}
