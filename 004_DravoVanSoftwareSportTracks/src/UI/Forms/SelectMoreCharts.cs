/*
 * Sets up the shared list-settings dialog for choosing extra charts, taking its title, labels and
 * icon from resources.
 */
using System.Drawing;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Forms
{
    /// <summary>
    /// UI Dialog Box for selecting which charts to display
    /// </summary>
    class SelectMoreCharts: Common.Visuals.Forms.ListSettingsDialog
    {
        public SelectMoreCharts()
            : base()
        {
            Text = Resources.Common_Label_ChartDetails;
            AllowFixedColumnSelect = false;
            // The user may confirm with no charts selected, and fixed-column selection is turned
            // off.
            AllowZeroSelected = true;
            SelectedItemListLabel = Resources.UI_Controls_Chart_SelectMoreCharts_SelectedItems_Text;
            AddButtonLabel = Resources.UI_Controls_Chart_SelectMoreCharts_AddButton_Text;
            Icon = Resources.Icon_16_Chart;
        }

    }
}
