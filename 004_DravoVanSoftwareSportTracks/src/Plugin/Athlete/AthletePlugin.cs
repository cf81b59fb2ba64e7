/*
 * Holds the athlete view plugin's state as one lazily created object, and saves and restores the
 * athlete view preferences to and from the plugin's XML node. The host talks to the nested Plugin
 * class, which forwards the application reference and the option reading and writing to that
 * object. ReadOptions and WriteOptions share one layout. List settings go in a ListOptions child,
 * the main chart is stored as attributes on the plugin node, and a Chart child holds the zoom plus
 * one Secondary child per extra chart. Chart types are saved by provider id and turned back into
 * providers by ReadChartType, which tries the nine standard providers before building a
 * custom-field provider.
 */
#region usings

using System;
using System.Collections.Generic;
using System.Xml;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Athlete.Preferences;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using DravoVanSoftware.SportTracks.UI.Controls.Chart.AthleteHistoryChartDataProviders;
using DravoVanSoftware.SportTracks.Util;

#endregion

namespace DravoVanSoftware.SportTracks.Plugin.Athlete
{
    internal class AthletePlugin
    {
        #region Singleton code

        /// <summary>
        /// Created on the first read of Instance and then reused, so every Plugin object forwards
        /// to this same object.
        /// </summary>
        static AthletePlugin instance;

        public static AthletePlugin Instance
        {
            get
            {
                if (instance == null)
                    instance = new AthletePlugin();
                return instance;
            }
        }

        #endregion

        #region Plugin

        /// <summary>
        /// Host-facing adapter that keeps no state of its own: every property set and every call
        /// lands on the shared AthletePlugin instance.
        /// </summary>
        private class Plugin : IPlugin
        {
            #region IPlugin Members

            public IApplication Application
            {
                set { Instance.Application = value; }
            }

            public Guid Id
            {
                get { return new Guid("8a60cb3b-b75b-49c5-8d44-c37441866941"); }
            }

            public string Name
            {
                get { return "SportTracks Athlete View Plugin"; }
            }

            public string Version
            {
                get { return GetType().Assembly.GetName().Version.ToString(3); }
            }

            public void ReadOptions(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement pluginNode)
            {
                Instance.ReadOptions(xmlDoc, nsmgr, pluginNode);
            }

            public void WriteOptions(XmlDocument xmlDoc, XmlElement pluginNode)
            {
                Instance.WriteOptions(xmlDoc, pluginNode);
            }
            #endregion
        }

        #endregion

        #region Private interface

        /// <summary>
        /// Attribute and element names used by both ReadOptions and WriteOptions. Changing one
        /// changes the saved format, and values written under the old name would no longer be read.
        /// </summary>
        private class xmlTags
        {
            public const string showChartTools = "showChartTools";
            public const string chartType = "chartType";
            public const string dataId = "dataId";
            public const string customId = "chartTypeCustomId";
            public const string customName = "chartTypeCustomName";
            public const string zoom = "zoom";

            public const string ListOptions = "ListOptions";
            public const string Chart = "Chart";
            public const string Secondary = "Secondary";
		
        }

        private IApplication application;
        /// <summary>
        /// Keyed by legacy chart type names, which are matched only against the old chartType
        /// attribute. The providers' own Id values are what WriteOptions saves.
        /// </summary>
        private IDictionary<string, IAthleteHistoryChartDataProvider> standardCharts = new Dictionary<string,IAthleteHistoryChartDataProvider>();
        private AthletePlugin()
        {
            standardCharts.Add("WeightTime", new Weight());
            standardCharts.Add("BodyFatTime", new BodyFatPct());
            standardCharts.Add("BMI", new BMI());
            standardCharts.Add("Skinfold", new Skinfold());
            standardCharts.Add("RestingHR", new RestingHeartRate());
            standardCharts.Add("RestingMaxHR", new RestingAndMaxHeartRate());
            standardCharts.Add("BloodPressure", new BloodPressure());
            standardCharts.Add("CaloriesConsumed", new CaloriesConsumed());
            standardCharts.Add("SleepHours", new SleepHours());
        }

        public IApplication Application
        {
            get { return application; }
            set { application = value; }
        }

        public AthletePreferences Preferences
        {
            get { return AthletePreferences.Instance; }
        }

        public IList<IAthleteHistoryChartDataProvider> StandardChartProviders
        {
            get {
                // A new list is built on each call, so callers can change it without touching the
                // dictionary.
                return new List<IAthleteHistoryChartDataProvider>(standardCharts.Values); }
        }

        /// <summary>
        /// Reads the layout that WriteOptions produces. The XPath lookups use the "ns" prefix, so
        /// nsmgr must map that prefix to the saved elements' namespace. A missing element or
        /// attribute leaves the current preference value as it is.
        /// </summary>
        public void ReadOptions(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement pluginNode)
        {
            #region List
            XmlNode xmlListOptionsNode = pluginNode.SelectSingleNode("ns:ListOptions", nsmgr);
            if (xmlListOptionsNode != null)
                Preferences.AthleteView.List.ReadXml(xmlDoc, nsmgr, xmlListOptionsNode as XmlElement);
            #endregion
            #region Chart
            // The current value is passed as the default, so a node without this attribute keeps
            // the existing setting.
            Preferences.AthleteView.ChartPage.ShowChartTools = XmlUtils.ReadAttrib(pluginNode, xmlTags.showChartTools, Preferences.AthleteView.ChartPage.ShowChartTools);
            Preferences.AthleteView.ChartPage.ChartType = ReadChartType(pluginNode, Preferences.AthleteView.ChartPage.ChartType);
            XmlNode xmlChartNode = pluginNode.SelectSingleNode("ns:Chart", nsmgr);
            if (xmlChartNode != null)
            {
                string zoomId = (xmlChartNode as XmlElement).GetAttribute(xmlTags.zoom);
                // An empty or missing zoom attribute leaves the existing zoom unchanged.
                if (zoomId.Length > 0)
                    Preferences.AthleteView.ChartPage.Zoom = ChartDateZoom.ParseId(zoomId);

                XmlNodeList xmlSecondaryNodes = xmlChartNode.SelectNodes("ns:Secondary", nsmgr);
                foreach (XmlElement xmlNode in xmlSecondaryNodes)
                {
                    // Each Secondary element is read on its own and any exception is discarded.
                    // One bad entry therefore drops only that chart, and the rest still load.
                    try
                    {
                        // Passing null as the fallback means an entry that resolves to no chart
                        // type is skipped rather than added.
                        IAthleteHistoryChartDataProvider chartType = ReadChartType(xmlNode, null);
                        if (chartType != null)
                        {
                            Preferences.AthleteView.ChartPage.SecondaryChartTypes.Add(chartType);
                        }
                    }
                    catch { }
                }
            }
            #endregion
        }
        /// <summary>
        /// Writes the children and attributes in the same layout ReadOptions expects. The chart
        /// type is saved only as dataId; the legacy chartType attribute is never written.
        /// </summary>
        public void WriteOptions(XmlDocument xmlDoc, XmlElement pluginNode)
        {
            #region List
            XmlElement xmlListOptionsNode = xmlDoc.CreateElement(xmlTags.ListOptions);
            Preferences.AthleteView.List.WriteXml(xmlDoc, xmlListOptionsNode);
            pluginNode.AppendChild(xmlListOptionsNode);
            #endregion 
            #region Chart
            pluginNode.SetAttribute(xmlTags.showChartTools, XmlConvert.ToString(Preferences.AthleteView.ChartPage.ShowChartTools));
            pluginNode.SetAttribute(xmlTags.dataId, Preferences.AthleteView.ChartPage.ChartType.Id);
            WriteCustomDataType(pluginNode, Preferences.AthleteView.ChartPage.ChartType);

            XmlElement xmlChartNode = xmlDoc.CreateElement(xmlTags.Chart);
            xmlChartNode.SetAttribute(xmlTags.zoom, ChartDateZoom.Id(Preferences.AthleteView.ChartPage.Zoom));
            foreach (IAthleteHistoryChartDataProvider chart in Preferences.AthleteView.ChartPage.SecondaryChartTypes)
            {
                XmlElement xmlNode = xmlDoc.CreateElement(xmlTags.Secondary);
                xmlNode.SetAttribute(xmlTags.dataId, chart.Id);
                WriteCustomDataType(xmlNode, chart);
                xmlChartNode.AppendChild(xmlNode);
            }
            pluginNode.AppendChild(xmlChartNode);
            #endregion
        }
        #region Chart types
        /// <summary>
        /// Returns the passed chartType when nothing matches. The checks run in order: the legacy
        /// chartType key first, then dataId (or the legacy value when dataId is empty) against each
        /// standard provider's Id, and only then a custom-field provider. For example,
        /// chartType="BMI" returns the BMI provider without looking at dataId.
        /// </summary>
        private IAthleteHistoryChartDataProvider ReadChartType(XmlElement pluginNode, IAthleteHistoryChartDataProvider chartType) {
            #region backwards compatibility
            // For save compatibility reasons, support old "chartType" attribute.
            var oldId = pluginNode.GetAttribute(xmlTags.chartType);
            foreach (string standardChartId in standardCharts.Keys)
                if (standardChartId == oldId)
                    return standardCharts[standardChartId];
            #endregion backwards compatibility
            var newId = pluginNode.GetAttribute(xmlTags.dataId);
            if (newId.Length == 0)
                newId = oldId;
            foreach (IAthleteHistoryChartDataProvider standardChart in standardCharts.Values)
                if (standardChart.Id == newId)
                    return standardChart;

            // Custom data type.
            if (newId.IndexOf(Custom_Number.ProviderId.ToString()) == 0)
            {
                // An id starting with the custom provider's id names a custom field. new Guid
                // throws when customId is missing or is not a GUID, and the catch then keeps the
                // fallback.
                try
                {
                    Guid customFieldId = new Guid(pluginNode.GetAttribute(xmlTags.customId));
                    string customFieldName = pluginNode.GetAttribute(xmlTags.customName);
                    chartType = new Custom_Number(customFieldId, customFieldName);
                }
                catch { }
            }
            return chartType;
        }
        /// <summary>
        /// Counterpart of the custom branch in ReadChartType: writes the field id and name it needs
        /// to rebuild a Custom_Number. Other providers get no extra attributes.
        /// </summary>
        private void WriteCustomDataType(XmlElement pluginNode, IAthleteHistoryChartDataProvider chartType)
        {
            if (chartType is Custom_Number)
            {
                Custom_Number chart = chartType as Custom_Number;
                pluginNode.SetAttribute(xmlTags.customId, chart.CustomFieldId.ToString());
                pluginNode.SetAttribute(xmlTags.customName, chart.CustomFieldName);
            }
        }
        #endregion Chart types
        #endregion
    }
}
