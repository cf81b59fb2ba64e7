/*
 * Stores optional weather readings, using NaN for an unset float, Unknown for unset conditions and
 * an empty string for unset text. ReadXml builds a new instance from the attributes of one
 * element, and WriteXml writes back only the values that are set, so unset readings stay absent
 * from the XML after a round trip. The public setters raise PropertyChanged only when the stored
 * value changes. ReadXml assigns the fields directly and raises no events. IsEmpty reports whether
 * every reading still holds its unset marker.
 */
using System;
using System.Xml;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Util;
using WeatherConditions = DravoVanSoftware.Common.Data.Fitness.WeatherConditions;

namespace DravoVanSoftware.SportTracks.Data
{
    class WeatherInfo : IWeatherInfo
    {
        /// <summary>
        /// Unknown marks the conditions as not recorded: WriteXml skips the attribute and IsEmpty
        /// counts it as unset.
        /// </summary>
        private WeatherConditions.Type conditions = WeatherConditions.Type.Unknown;
        /// <summary>
        /// Every float field starts as NaN, meaning no reading. WriteXml, IsEmpty and the values
        /// ReadXml passes to XmlUtils all depend on that marker, so 0 is a real reading (for
        /// example 0 degrees), not an absent one.
        /// </summary>
        private float temperature = float.NaN;
        private float humidityPercent = float.NaN;
        /// <summary>
        /// Text fields start empty rather than null, so WriteXml and IsEmpty can read Length
        /// without first checking for null.
        /// </summary>
        private string conditionsText = "";
        private string conditionsNotes = "";
        private float windSpeed = float.NaN;
        private float windDirection = float.NaN;
        private float currentSpeed = float.NaN;
        private float currentDirection = float.NaN;

        public WeatherInfo()
        {
        }

        /// <summary>
        /// ReadXml and WriteXml both use these attribute names, so renaming one changes the stored
        /// format in both directions. They are separate from the PropertyName strings sent with
        /// change events.
        /// </summary>
        private class xmlTags
        {
            public const string conditions = "conditions";
            public const string temperatureCelsius = "temperatureCelsius";
            public const string humidityPercent = "humidityPercent";
            public const string conditionsText = "conditionsText";
            public const string conditionsNotes = "conditionsNotes";
            public const string windSpeedKilometersPerHour = "windSpeedKilometersPerHour";
            public const string windDirectionDegrees = "windDirectionDegrees";
            public const string curentSpeedKilometersPerHour = "curentSpeedKilometersPerHour";
            public const string curentDirectionDegrees = "curentDirectionDegrees";
        }

        /// <summary>
        /// Creates a fresh instance and fills it from the attributes of node. Each enum or float
        /// read passes XmlUtils the attribute name and the field's initial value (Unknown or NaN)
        /// as the third argument.
        /// </summary>
        public static WeatherInfo ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
        {
            WeatherInfo weatherInfo = new WeatherInfo();

            weatherInfo.conditions = XmlUtils.ReadEnumAttrib<WeatherConditions.Type>(node, xmlTags.conditions, weatherInfo.conditions);
            weatherInfo.temperature = XmlUtils.ReadFloatAttrib(node, xmlTags.temperatureCelsius, weatherInfo.temperature);
            weatherInfo.humidityPercent = XmlUtils.ReadFloatAttrib(node, xmlTags.humidityPercent, weatherInfo.humidityPercent);
            // XmlElement.GetAttribute returns an empty string for a missing attribute, which
            // matches the empty-text marker used throughout this class.
            weatherInfo.conditionsText = node.GetAttribute(xmlTags.conditionsText);
            weatherInfo.conditionsNotes = node.GetAttribute(xmlTags.conditionsNotes);
            weatherInfo.windSpeed = XmlUtils.ReadFloatAttrib(node, xmlTags.windSpeedKilometersPerHour, weatherInfo.windSpeed);
            weatherInfo.windDirection = XmlUtils.ReadFloatAttrib(node, xmlTags.windDirectionDegrees, weatherInfo.windDirection);
            weatherInfo.currentSpeed = XmlUtils.ReadFloatAttrib(node, xmlTags.curentSpeedKilometersPerHour, weatherInfo.currentSpeed);
            weatherInfo.currentDirection = XmlUtils.ReadFloatAttrib(node, xmlTags.curentDirectionDegrees, weatherInfo.currentDirection);
            return weatherInfo;
        }

        /// <summary>
        /// Sets an attribute only for a value that differs from its unset marker, so a fresh
        /// instance adds nothing to node. Nothing already on node is removed.
        /// </summary>
        public static void WriteXml(WeatherInfo info, XmlDocument xmlDoc, XmlElement node)
        {
            if (info.conditions != WeatherConditions.Type.Unknown)
                node.SetAttribute(xmlTags.conditions, info.conditions.ToString());
            // XmlConvert.ToString formats floats without regard to the current culture, so 21.5 is
            // written with a dot on every locale.
            if (!float.IsNaN(info.temperature))
                node.SetAttribute(xmlTags.temperatureCelsius, XmlConvert.ToString(info.temperature));
            if (!float.IsNaN(info.humidityPercent))
                node.SetAttribute(xmlTags.humidityPercent, XmlConvert.ToString(info.humidityPercent));
            if (info.conditionsText.Length > 0)
                node.SetAttribute(xmlTags.conditionsText, info.conditionsText);
            if (info.conditionsNotes.Length > 0)
                node.SetAttribute(xmlTags.conditionsNotes, info.conditionsNotes);
            if (!float.IsNaN(info.windSpeed))
                node.SetAttribute(xmlTags.windSpeedKilometersPerHour, XmlConvert.ToString(info.windSpeed));
            if (!float.IsNaN(info.windDirection))
                node.SetAttribute(xmlTags.windDirectionDegrees, XmlConvert.ToString(info.windDirection));
            if (!float.IsNaN(info.currentSpeed))
                node.SetAttribute(xmlTags.curentSpeedKilometersPerHour, XmlConvert.ToString(info.currentSpeed));
            if (!float.IsNaN(info.currentDirection))
                node.SetAttribute(xmlTags.curentDirectionDegrees, XmlConvert.ToString(info.currentDirection));
        }

        #region IWeatherInfo Members

        /// <summary>
        /// Each constant equals the name of the property whose setter sends it in
        /// PropertyChangedEventArgs.
        /// </summary>
        public class PropertyName
        {
            public const string Conditions = "Conditions";
            public const string TemperatureCelsius = "TemperatureCelsius";
            public const string HumidityPercent = "HumidityPercent";
            public const string ConditionsText = "ConditionsText";
            public const string ConditionsNotes = "ConditionsNotes";
            public const string WindSpeedKilometersPerHour = "WindSpeedKilometersPerHour";
            public const string WindDirectionDegrees = "WindDirectionDegrees";
            public const string CurentSpeedKilometersPerHour = "CurentSpeedKilometersPerHour";
            public const string CurentDirectionDegrees = "CurentDirectionDegrees";
        }
        
        /// <summary>
        /// Raised by a setter after it stores a new value. It stays null while nobody subscribes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets and sets the weather conditions.
        /// </summary>
        public WeatherConditions.Type Conditions
        {
            get { return conditions; }
            set
            {
                // The equality check suppresses the event when the same enum value is assigned
                // again.
                if (conditions == value) { return; }
                conditions = value;
                OnPropertyChanged(PropertyName.Conditions);
            }
        }

        /// <summary>
        /// Gets and sets the temperature in degrees celsius.
        /// </summary>
        public float TemperatureCelsius
        {
            get { return temperature; }
            set
            {
                // Floats are compared with ==, and NaN never equals NaN. Assigning NaN to a
                // temperature that is already NaN therefore stores it and raises PropertyChanged,
                // while assigning 20 over 20 returns early. Every float property here behaves the
                // same way.
                if (temperature == value) { return; }
                temperature = value;
                OnPropertyChanged(PropertyName.TemperatureCelsius);
            }
        }

        /// <summary>
        /// Gets and sets the humidity in percentage (0 = none, 100 = saturated).
        /// </summary>
        public float HumidityPercent
        {
            get { return humidityPercent; }
            set
            {
                if (humidityPercent == value) { return; }
                humidityPercent = value;
                OnPropertyChanged(PropertyName.HumidityPercent);
            }
        }

        /// <summary>
        /// Gets and sets an optional description of conditions.
        /// </summary>
        public string ConditionsText
        {
            get { return conditionsText; }
            set
            {
                // String == compares contents, so an equal string held in a different instance
                // raises no event.
                if (conditionsText == value) { return; }
                conditionsText = value;
                OnPropertyChanged(PropertyName.ConditionsText);
            }
        }

        /// <summary>
        /// Gets and sets optional notes about the weather conditions.
        /// </summary>
        public string ConditionsNotes
        {
            get { return conditionsNotes; }
            set
            {
                if (conditionsNotes == value) { return; }
                conditionsNotes = value;
                OnPropertyChanged(PropertyName.ConditionsNotes);
            }
        }

        /// <summary>
        /// Gets and sets the wind speed.
        /// </summary>
        public float WindSpeedKilometersPerHour
        {
            get { return windSpeed; }
            set
            {
                if (windSpeed == value) { return; }
                windSpeed = value;
                OnPropertyChanged(PropertyName.WindSpeedKilometersPerHour);
            }
        }

        /// <summary>
        /// Gets and sets the wind direction in degrees (0 = North).
        /// </summary>
        public float WindDirectionDegrees
        {
            get { return windDirection; }
            set
            {
                if (windDirection == value) { return; }
                windDirection = value;
                OnPropertyChanged(PropertyName.WindDirectionDegrees);
            }
        }

        /// <summary>
        /// Gets and sets the current water speed.
        /// </summary>
        public float CurentSpeedKilometersPerHour
        {
            get { return currentSpeed; }
            set
            {
                if (currentSpeed == value) { return; }
                currentSpeed = value;
                OnPropertyChanged(PropertyName.CurentSpeedKilometersPerHour);
            }
        }

        /// <summary>
        /// Gets and sets the current direction in degrees (0 = North).
        /// </summary>
        public float CurentDirectionDegrees
        {
            get { return currentDirection; }
            set
            {
                if (currentDirection == value) { return; }
                currentDirection = value;
                OnPropertyChanged(PropertyName.CurentDirectionDegrees);
            }
        }

        #endregion

        /// <summary>
        /// True only when all nine values still hold their unset markers. A single recorded value,
        /// even 0 degrees or a humidity of 0, makes it false.
        /// </summary>
        internal bool IsEmpty
        {
            get
            {
                return
                    (conditions == WeatherConditions.Type.Unknown) &&
                    (float.IsNaN(temperature)) &&
                    (float.IsNaN(humidityPercent)) &&
                    (conditionsText.Length == 0) &&
                    (conditionsNotes.Length == 0) &&
                    (float.IsNaN(windSpeed)) &&
                    (float.IsNaN(windDirection)) &&
                    (float.IsNaN(currentSpeed)) &&
                    (float.IsNaN(currentDirection));
            }
        }

        /// <summary>
        /// Raises PropertyChanged with the given name. The null check skips the call when no
        /// handler is attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
