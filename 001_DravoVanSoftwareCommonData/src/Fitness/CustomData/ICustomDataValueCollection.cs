namespace DravoVanSoftware.Common.Data.Fitness.CustomData
{
	/// <summary>
	/// An item that holds values of the logbook's custom data fields.
	/// </summary>
	public interface ICustomDataValueCollection
	{
		/// <summary>
		/// The value of the field, or null when it has none.
		/// </summary>
		object GetCustomDataValue(ICustomDataFieldDefinition fieldDefinition);

		/// <summary>
		/// Sets the value of the field; null clears it.
		/// </summary>
		void SetCustomDataValue(ICustomDataFieldDefinition fieldDefinition, object value);
	}
}
