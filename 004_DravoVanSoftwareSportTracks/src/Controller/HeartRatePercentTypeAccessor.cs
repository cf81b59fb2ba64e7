using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.UI;

namespace DravoVanSoftware.SportTracks.Controller
{
    /// <summary>
    /// An IValueAccessor for the HeartRateCalculation
    /// </summary>
    class HeartRatePercentTypeAccessor : ControlItemListModelAccessor<HeartRate.PercentTypes>
    {
        /// <summary>
        /// Constructs a HeartRateCalculation accessor with the given controller, object, and property name.
        /// </summary>
        /// <param name="textBox">The controller for this accessor.</param>
        /// <param name="model">The object that the accessor reads and writes values to.</param>
        /// <param name="modelPropertyName">The name of the property to read and write to in the model.</param>
        public HeartRatePercentTypeAccessor(TextBox textBox, object model, string modelPropertyName)
            : base(textBox, model, modelPropertyName)
        {
            // Only these two types can be chosen in the control; any other value can still appear
            // in the model.
            this.ItemList = new HeartRate.PercentTypes[]
            {
                HeartRate.PercentTypes.PercentOfMax,
                HeartRate.PercentTypes.PercentOfReserve
            };
            LabelProvider = new ToStringConverter();
        }

        /// <summary>
        /// This string conversion method is required by the ControlItemListAccessor
        /// This method takes the heart rate and returns the string to display in the control
        /// </summary>
        public class ToStringConverter : IToStringConverter<HeartRate.PercentTypes>
        {
            /// <summary>
            /// This method is required by the ControlItemListAccessor
            /// This method takes the heart percentage type and returns the string to display in the control
            /// </summary>
            /// <param name="value">The heart rate percentage to convert</param>
            /// <returns>A string to display the heart rate in the control</returns>
            public string ToString(HeartRate.PercentTypes value)
            {
                // Any value besides the two listed types is shown with the "none" label instead of
                // failing.
                switch (value)
                {
                    case HeartRate.PercentTypes.PercentOfMax: return CommonResources.Text.LabelPercentOfMax;
                    case HeartRate.PercentTypes.PercentOfReserve: return CommonResources.Text.LabelPercentOfReserve;
                    default: return CommonResources.Text.LabelNone;
                }
            }
        }
    }
}
