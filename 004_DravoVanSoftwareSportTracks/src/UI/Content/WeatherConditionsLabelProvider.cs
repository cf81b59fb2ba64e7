/*
 * Supplies tree-list icons: an element that is a labeled weather-condition item gets the 16-pixel
 * weather image matching its condition, and any other element gets no image.
 */
using System.Drawing;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Content
{
    /// <summary>
    /// Context note weathere icons
    /// </summary>
    class WeatherConditionsLabelProvider : DefaultLabelProvider
    {
        public override Image GetImage(object element, Column column)
        {
            if (element is LabeledItem<WeatherConditions.Type>)
            {
                LabeledItem<WeatherConditions.Type> lw = (LabeledItem<WeatherConditions.Type>)element;
                // The resource key is "Image_16_Weather_" followed by the enum value's name, so
                // each condition needs a resource named exactly that way, or GetObject returns
                // null and the row shows no icon.
                return (Image)Resources.ResourceManager.GetObject("Image_16_Weather_" + lw.Item.ToString());
            }
            return null;
        }

    }
}
