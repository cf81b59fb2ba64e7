using System;

namespace DravoVanSoftware.SportTracks.UI
{
    /// <summary>
    /// Converts a value to the string to display in a control
    /// </summary>
    /// <typeparam name="ValueType">The type of value to convert</typeparam>
    interface IToStringConverter<ValueType>
    {
        /// <summary>
        /// Get the display string for the value
        /// </summary>
        /// <param name="value">The value to convert</param>
        /// <returns>The string to display</returns>
        string ToString(ValueType value);
    }
}
