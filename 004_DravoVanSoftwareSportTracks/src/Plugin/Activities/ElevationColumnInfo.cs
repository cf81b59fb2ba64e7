using System.Drawing;
using System.Windows.Forms;

namespace DravoVanSoftware.SportTracks.Plugin.Activities
{
  /// <summary>
  /// Header text for an elevation column, with the length unit of the active category added to it.
  /// </summary>
  internal class ElevationColumnInfo : DravoVanSoftware.SportTracks.UI.ListItemInfo
  {
    public ElevationColumnInfo(string columnId, string resourceId, int width, StringAlignment align)
      : base(columnId, resourceId, "", width, align)
    {
      bResourceIds = true;
    }

    public override string Text(string columnId)
    {
      // Always show units for the currently selected category, or "my categories"
      // if no category is selected.
      DravoVanSoftware.Common.Data.Fitness.IActivityCategory category = null;

      if (ActivitiesPlugin.Instance.Application != null)
      {
        // Get the selected category, or "my categories" if no category is selected.
        category = ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter;
        // With no filter selected, this falls back to the "my categories" entry from the logbook,
        // and only when a logbook is loaded.
        if (category == null && ActivitiesPlugin.Instance.Application.Logbook != null)
        {
          category = DravoVanSoftware.SportTracks.Data.ActivityCategory.FindCategoryById(ActivitiesPlugin.Instance.Application.Logbook.ActivityCategories, DravoVanSoftware.SportTracks.Data.ActivityCategory.MyCategories_ID);
        }
      }

      if (category != null)
      {
        // The header gets an abbreviated unit suffix, such as "Elevation (m)".
        return base.Text(columnId) + " (" + DravoVanSoftware.Common.Data.Measurement.Length.LabelAbbr(category.ElevationUnits) + ")";
      }

      // With no application or no category found, the header appears without a unit.
      return base.Text(columnId);
    }
  }
}
