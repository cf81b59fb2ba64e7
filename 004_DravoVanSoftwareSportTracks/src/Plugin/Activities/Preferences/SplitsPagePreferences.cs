/*
 * Holds the splits page's preferences: the lap row filter, the list column layout, a main chart
 * provider and a list of secondary chart providers. Setters raise PropertyChanged with names from
 * PropertyName, and ReadXml and WriteXml move the values to and from XML. The split type is
 * written with them but is stored in the application's display options rather than here, so
 * reading XML changes a global setting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using DravoVanSoftware.SportTracks.Util;
using LapDetailList=DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.LapDetailList;


namespace DravoVanSoftware.SportTracks.Plugin.Activities.Preferences
{
    class SplitsPagePreferences : INotifyPropertyChanged
    {
        #region PropertyName

        /// <summary>
        /// The property names carried by PropertyChanged; each matches a public property.
        /// </summary>
        public class PropertyName
        {
            public const string ListFilterType = "ListFilterType";
            public const string ChartType = "ChartType";
            public const string SecondaryChartTypes = "SecondaryChartTypes";
        }

        #endregion

        #region Private classes

        /// <summary>
        /// ListOptions, Chart and Secondary name child elements; the rest name attributes.
        /// </summary>
        private class xmlTags
        {
            public const string listFilterType = "listFilterType";
            public const string splitType = "splitType";
            public const string type = "type";
            public const string dataId = "dataId";
            public const string ListOptions = "ListOptions";
            public const string Chart = "Chart";
            public const string Secondary = "Secondary";
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Members

        private ListPreferences listPreferences;
        private LapDetailList.RowFilterType listFilterType;
        /// <summary>
        /// Starts as the plugin's default provider and stays the fallback when a saved chart cannot
        /// be resolved.
        /// </summary>
        private IActivitySplitsChartDataProvider chartType = ActivitiesPlugin.Instance.DefaultSplitsChartProvider;
        private IList<IActivitySplitsChartDataProvider> secondaryChartTypes = new List<IActivitySplitsChartDataProvider>();

        #endregion

        #region Constructor

        public SplitsPagePreferences()
        {
            // The list offers every lap column, starts with the default set shown and locks the
            // first two columns.
            listPreferences = new ListPreferences(LapDetailList.AllColumnPreferences, "", "");
            listPreferences.Columns = LapDetailList.DefaultColumnPreferences;
            listPreferences.NumLockedColumns = 2;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Only a getter is exposed; callers change the shared ListPreferences object directly,
        /// which raises no event here.
        /// </summary>
        public ListPreferences List
        {
            get
            {
                return listPreferences;
            }
        }

        public LapDetailList.RowFilterType ListFilterType
        {
            get
            {
                return listFilterType;
            }
            set
            {
                // An unchanged value returns early, so handlers see only real changes.
                if (listFilterType == value)
                {
                    return;
                }
                listFilterType = value;
                NotifyPropertyChanged(SplitsPagePreferences.PropertyName.ListFilterType);
            }
        }


        public IActivitySplitsChartDataProvider ChartType
        {
            get
            {
                return chartType;
            }
            set
            {
                // Interface operands are compared by reference, so only a different provider
                // object raises the event.
                if (chartType == value)
                {
                    return;
                }
                chartType = value;
                NotifyPropertyChanged(SplitsPagePreferences.PropertyName.ChartType);
            }
        }

        public IList<IActivitySplitsChartDataProvider> SecondaryChartTypes
        {
            get
            {
                return secondaryChartTypes;
            }
            set
            {
                // No equality check here, so every assignment raises the event; adding to the
                // returned list raises nothing.
                secondaryChartTypes = value;
                NotifyPropertyChanged(SplitsPagePreferences.PropertyName.SecondaryChartTypes);
            }
        }

        #endregion

        #region Internal Methods

        internal void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Attributes and child elements that are missing leave the current values in place, and
        /// failures while resolving charts are swallowed, so true is the only result.
        /// </summary>
        public bool ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
        {
            // The current value is passed as the default for a missing or unreadable attribute.
            listFilterType = XmlUtils.ReadEnumAttrib<LapDetailList.RowFilterType>(node, xmlTags.listFilterType, listFilterType);
            XmlNode listNode = node.SelectSingleNode("ns:" + xmlTags.ListOptions, nsmgr);
            if (listNode != null)
            {
                // The split type is read from the outer node, where WriteXml puts it, but only
                // when a ListOptions child exists; the value goes into the application's display
                // options.
                SplitType = XmlUtils.ReadEnumAttrib<ActivitySplit.SplitTypes>(node, xmlTags.splitType, SplitType);
                listPreferences.ReadXml(xmlDoc, nsmgr, (XmlElement)listNode);
            }

            XmlNode chartNode = node.SelectSingleNode("ns:" + xmlTags.Chart, nsmgr);
            if (chartNode != null)
            {
                try
                {
                    // An unresolvable main chart keeps the current provider because it is passed
                    // as the fallback.
                    chartType = ReadChartType((XmlElement)chartNode, chartType);
                }
                catch
                {
                }

                XmlNodeList secondaryChartNodes = chartNode.SelectNodes("ns:" + xmlTags.Secondary, nsmgr);
                foreach (XmlElement secondaryChartNode in secondaryChartNodes)
                {
                    try
                    {
                        // A null fallback makes unknown secondary providers come back null so they
                        // are skipped; this local shadows the field.
                        IActivitySplitsChartDataProvider chartType = ReadChartType(secondaryChartNode, null);
                        if (chartType != null)
                        {
                            // Resolved providers are appended to the list already held; it is not
                            // cleared first.
                            secondaryChartTypes.Add(chartType);
                        }
                    }
                    catch
                    {
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Writes both attributes on node, then a ListOptions child and a Chart child holding the
        /// main provider's dataId and one Secondary element per secondary provider. No type
        /// attribute is written, so ReadChartType resolves saved charts by id.
        /// </summary>
        public void WriteXml(XmlDocument xmlDoc, XmlElement node)
        {
            node.SetAttribute(xmlTags.listFilterType, listFilterType.ToString());
            node.SetAttribute(xmlTags.splitType, SplitType.ToString());
            XmlElement element = xmlDoc.CreateElement(xmlTags.ListOptions);
            listPreferences.WriteXml(xmlDoc, element);
            node.AppendChild(element);

            XmlElement chartNode = xmlDoc.CreateElement(xmlTags.Chart);
            chartNode.SetAttribute(xmlTags.dataId, chartType.Id);
            foreach (IActivitySplitsChartDataProvider chartType in secondaryChartTypes)
            {
                XmlElement pluginNode = xmlDoc.CreateElement(xmlTags.Secondary);
                pluginNode.SetAttribute(xmlTags.dataId, chartType.Id);
                chartNode.AppendChild(pluginNode);
            }
            node.AppendChild(chartNode);
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Converts between the split type and the application's SelectedLapsType, so the value
        /// lives outside this object.
        /// </summary>
        private ActivitySplit.SplitTypes SplitType
        {
            get
            {
                return ActivitySplit.GetSplitType(ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedLapsType);
            }
            set
            {
                ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedLapsType = ActivitySplit.GetLapsType(value);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Resolution order: the type attribute as a standard provider name, then the dataId
        /// attribute, or the type when dataId is empty, matched against each standard provider's
        /// Id, then the given fallback. GetAttribute yields an empty string for a missing
        /// attribute, so an element with only dataId="X" falls through to the Id search for X.
        /// </summary>
        private IActivitySplitsChartDataProvider ReadChartType(XmlElement pluginNode, IActivitySplitsChartDataProvider chartType)
        {
            string typeName = pluginNode.GetAttribute(xmlTags.type);
            IActivitySplitsChartDataProvider newChartType = ActivitiesPlugin.Instance.StandardSplitsChartProviderForName(typeName);
            if (newChartType != null)
            {
                return newChartType;
            }
            string id = pluginNode.GetAttribute(xmlTags.dataId);
            if (id.Length == 0)
            {
                id = typeName;
            }
            foreach (IActivitySplitsChartDataProvider provider in ActivitiesPlugin.Instance.StandardSplitsChartProviders)
            {
                if (provider.Id == id)
                {
                    return provider;
                }
            }
            return chartType;
        }

        #endregion
    }
}
