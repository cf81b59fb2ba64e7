using System;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// Data that plug-ins keep on an item, stored with the logbook under the plug-in's id.
	/// </summary>
	public interface IExtensionData
	{
		byte[] GetExtensionData(Guid id);
		string GetExtensionText(Guid id);
		void SetExtensionData(Guid id, byte[] data);
		void SetExtensionText(Guid id, string text);
	}
}
