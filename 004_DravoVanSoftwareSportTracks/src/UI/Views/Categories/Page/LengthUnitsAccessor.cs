using System.Collections.Generic;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Controller;

namespace DravoVanSoftware.SportTracks.UI.Views.Categories.Page
{
    /// <summary>
    /// Shows a Length.Units property in a text box by its plural label and lets the user choose
    /// another from the units offered.
    /// </summary>
    internal class LengthUnitsAccessor : ControlItemListModelAccessor<Length.Units>
    {
        public LengthUnitsAccessor(TextBox textBox, object model, string modelPropertyName, IList<Length.Units> units)
            : base(textBox, model, modelPropertyName)
        {
            LabelProvider = new UnitsLabelProvider();
            Length.Units[] items = new Length.Units[units.Count];
            units.CopyTo(items, 0);
            ItemList = items;
        }

        private class UnitsLabelProvider : IToStringConverter<Length.Units>
        {
            public string ToString(Length.Units value)
            {
                return Length.LabelPlural(value);
            }
        }
    }
}
