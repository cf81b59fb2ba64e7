/*
 * Holds the equipment plug-in's single shared object, the application handle it is given, and the
 * saving and loading of its view preferences to and from XML. The nested Plugin class is what
 * implements IPlugin. It has no state of its own and forwards the application handle and both
 * option calls to the lazily created singleton, so all state lives in one place. ReadOptions fills
 * EquipmentPreferences from two list-settings child elements and several attributes on the plug-in
 * node, keeping the current value for anything absent. WriteOptions writes the same names back,
 * taking them from the shared xmlTags constants.
 */
using System;
using System.Xml;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Plugin.Equipment.Preferences;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using static DravoVanSoftware.SportTracks.UI.Controls.Chart.EquipmentUseChart;

namespace DravoVanSoftware.SportTracks.Plugin.Equipment
{
	/// <summary>
	/// Root structure for the plug-in.
	/// </summary>
	internal class EquipmentPlugin
	{
		/// <summary>
		/// Created on the first read of Instance and reused after that; the private constructor
		/// leaves Instance as the only way to get an object.
		/// </summary>
		private static EquipmentPlugin instance = null;

		public static EquipmentPlugin Instance
		{
			get { if (null == instance) instance = new EquipmentPlugin(); return instance; }
		}

		/// <summary>
		/// Assigned through the nested Plugin class's Application setter.
		/// </summary>
		private IApplication application;

		public IApplication Application
		{
			get { return application; }
			set { application = value; }
		}

		private EquipmentPlugin()
		{ }

		/// <summary>
		/// A handle to the user interface preferences for this plugin.
		/// </summary>
		public EquipmentPreferences Preferences
		{
			get { return EquipmentPreferences.Instance; }
		}

		public void ReadOptions(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement pluginNode)
		{
			// The child element is looked up with the "ns" prefix, so nsmgr must map that prefix;
			// when the element is missing, the list settings stay as they are.
			XmlNode listNode = pluginNode.SelectSingleNode("ns:" + xmlTags.ListOptions, nsmgr);
			if (listNode != null)
			{
				Preferences.EquipmentView.List.ReadXml(xmlDoc, nsmgr, (XmlElement)listNode);
			}
			// Parse receives the current image size as its fallback, so the existing setting is
			// passed along for the case where the attribute yields no size; each attribute read
			// below passes the current value the same way.
			Preferences.EquipmentView.List.ImageSize = UI.ImageThumbnailSize.Parse(pluginNode.GetAttribute(xmlTags.listImageSize), Preferences.EquipmentView.List.ImageSize);
			Preferences.EquipmentView.DetailWidth = XmlUtils.ReadAttrib(pluginNode, xmlTags.detailWidth, Preferences.EquipmentView.DetailWidth);

			XmlNode historyPageListNode = pluginNode.SelectSingleNode("ns:" + xmlTags.HistoryPageListOptions, nsmgr);
			if (historyPageListNode != null)
			{
				Preferences.EquipmentView.HistoryPage.List.ReadXml(xmlDoc, nsmgr, (XmlElement)historyPageListNode);
			}
			Preferences.EquipmentView.HistoryPage.ShowChartTools = XmlUtils.ReadAttrib(pluginNode, xmlTags.historyPageShowChartTools, Preferences.EquipmentView.HistoryPage.ShowChartTools);
			// The chart type is stored as a provider Id and turned back into a provider object by
			// ReadChartType.
			Preferences.EquipmentView.HistoryPage.ChartType = ReadChartType(pluginNode, Preferences.EquipmentView.HistoryPage.ChartType);
		}

		public void WriteOptions(XmlDocument xmlDoc, XmlElement pluginNode)
		{
			// Each list writes itself into a fresh element, which is then appended; the
			// single-value settings go on pluginNode as attributes under the names ReadOptions
			// looks for.
			XmlElement e = xmlDoc.CreateElement(xmlTags.ListOptions);
			Preferences.EquipmentView.List.WriteXml(xmlDoc, e);
			pluginNode.AppendChild(e);
			// XmlConvert.ToString formats the value independently of the current culture.
			pluginNode.SetAttribute(xmlTags.detailWidth, XmlConvert.ToString(Preferences.EquipmentView.DetailWidth));
			pluginNode.SetAttribute(xmlTags.listImageSize, Preferences.EquipmentView.List.ImageSize.Id);
			XmlElement e2 = xmlDoc.CreateElement(xmlTags.HistoryPageListOptions);
			Preferences.EquipmentView.HistoryPage.List.WriteXml(xmlDoc, e2);
			pluginNode.AppendChild(e2);
			pluginNode.SetAttribute(xmlTags.historyPageShowChartTools, XmlConvert.ToString(Preferences.EquipmentView.HistoryPage.ShowChartTools));
			pluginNode.SetAttribute(xmlTags.historyPageChartType, Preferences.EquipmentView.HistoryPage.ChartType.Id);
		}

		/// <summary>
		/// Names shared by ReadOptions, WriteOptions and ReadChartType, so changing a constant
		/// changes what both reading and writing use.
		/// </summary>
		private class xmlTags
		{
			public const string detailWidth = "detailWidth";
			public const string listImageSize = "listImageSize";
			public const string historyPageShowChartTools = "historyPageShowChartTools";
			public const string historyPageChartType = "historyPageChartType";
			public const string ListOptions = "ListOptions";
			public const string HistoryPageListOptions = "HistoryPageListOptions";
		}

		/// <summary>
		/// Linear scan of EquipmentUseChart.AllChartProviders that returns the first provider whose
		/// Id exactly equals the stored attribute text (a case-sensitive comparison). For example,
		/// a stored Id that no listed provider has falls back to defaultChartType, which is the
		/// caller's current chart type.
		/// </summary>
		private IEquipmentUseChartDataProvider ReadChartType(XmlElement pluginNode, IEquipmentUseChartDataProvider defaultChartType)
		{
			// Return the ChartDataProvider who's Id matches the node value
			string id = pluginNode.GetAttribute(xmlTags.historyPageChartType);
			IEquipmentUseChartDataProvider[] chartProviders = EquipmentUseChart.AllChartProviders;
			foreach (IEquipmentUseChartDataProvider chartProvider in chartProviders)
			{
				if (chartProvider.Id == id) return chartProvider;
			}

			return defaultChartType;
		}

		/// <summary>
		/// Internal class implementing the plug-in's root interface.
		/// </summary>
		private class Plugin : IPlugin
		{
			/// <summary>
			/// The host hands the application in here, and it is stored on the singleton rather
			/// than on this object.
			/// </summary>
			public IApplication Application { set { EquipmentPlugin.Instance.Application = value; } }

			public Guid Id { get { return new Guid("0d92d0ca-de54-11db-9705-00e08161165f"); } }
			public string Name { get { return "SportTracks Equipment View Plugin"; } }
			public string Version { get { return GetType().Assembly.GetName().Version.ToString(3); } }

			public void ReadOptions(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement pluginNode)
			{
				EquipmentPlugin.Instance.ReadOptions(xmlDoc, nsmgr, pluginNode);
			}
			public void WriteOptions(XmlDocument xmlDoc, XmlElement pluginNode)
			{
				EquipmentPlugin.Instance.WriteOptions(xmlDoc, pluginNode);
			}
		}
	}
}
