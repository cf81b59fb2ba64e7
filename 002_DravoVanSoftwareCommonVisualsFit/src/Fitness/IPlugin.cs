using System;
using System.Xml;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Entry point of a plug-in. The host constructs every implementing type it finds, hands it
	/// the application (null again at shutdown) and stores its options under its Id.
	/// </summary>
	public interface IPlugin
	{
		/// <summary>
		/// Fixed id; the host keys the plug-in and its stored options by it.
		/// </summary>
		Guid Id { get; }
		IApplication Application { set; }
		string Name { get; }
		string Version { get; }

		/// <summary>
		/// Reads the plug-in's options from the element the host stored for it.
		/// </summary>
		void ReadOptions(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement pluginNode);
		/// <summary>
		/// Writes the plug-in's options into the element the host creates for it.
		/// </summary>
		void WriteOptions(XmlDocument xmlDoc, XmlElement pluginNode);
	}
}
