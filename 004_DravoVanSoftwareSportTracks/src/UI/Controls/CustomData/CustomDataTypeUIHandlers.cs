/*
 * Registers editing UI handlers with the shared CustomDataTypeUI instance for three standard
 * custom data types: text, number and time span. Each type comes from
 * CustomDataFieldDefinitions.StandardDataType for its id, and each is paired with a new handler
 * object created on every call.
 */
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Fitness.CustomData;

namespace DravoVanSoftware.SportTracks.UI.Controls.CustomData
{
    class CustomDataTypeUIHandlers
    {
        public static void RegisterUIHandlers()
        {
            CustomDataTypeUI.Instance.SetUIHandler(
                CustomDataFieldDefinitions.StandardDataType(CustomDataFieldDefinitions.StandardDataTypes.TextDataTypeId),
                new TextUIHandler());

            CustomDataTypeUI.Instance.SetUIHandler(
                CustomDataFieldDefinitions.StandardDataType(CustomDataFieldDefinitions.StandardDataTypes.NumberDataTypeId),
                new NumberUIHandler());

            CustomDataTypeUI.Instance.SetUIHandler(
                CustomDataFieldDefinitions.StandardDataType(CustomDataFieldDefinitions.StandardDataTypes.TimeSpanDataTypeId),
                new TimeSpanUIHandler());            
        }
    }
}
