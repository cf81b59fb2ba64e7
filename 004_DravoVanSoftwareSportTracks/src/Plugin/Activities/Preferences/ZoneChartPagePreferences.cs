/*
 * Stores the zone chart page's settings: a column list for the zone table, a primary chart data
 * provider and a list of secondary providers, with change notification and XML save and restore.
 * ReadXml restores the list options, then the primary chart, then each secondary chart.
 * Secondaries are converted to the primary's X-axis type, so the primary must be resolved first.
 * Providers are saved by their Id in a dataId attribute and are found again by name or by id among
 * the ActivitiesPlugin providers.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Preferences
{
   internal class ZoneChartPagePreferences : INotifyPropertyChanged
   {
      public ZoneChartPagePreferences(IActivityDetailsChartDataProvider chartType)
      {
         this.chartType = chartType;

         // The column list starts with ZoneInfoList's default columns, chosen from its full column
         // set, with one locked column.
         listPreferences = new ListPreferences(Views.DailyActivityView.ZoneInfoList.AllColumnPreferences, "","");
         listPreferences.Columns = Views.DailyActivityView.ZoneInfoList.DefaultColumnPreferences;
         listPreferences.NumLockedColumns = 1;
      }

      public ListPreferences List
      {
         get
         {
            return (listPreferences);
         }
      }

      public IActivityDetailsChartDataProvider ChartType
      {
         get
         {
            return (chartType);
         }
         set
         {
            // Assigning the same provider returns early without notifying.
            if (chartType == value)
               return;
            chartType = value;
            NotifyPropertyChanged(PropertyName.ChartType);
         }
      }

      public IList<IActivityDetailsChartDataProvider> SecondaryChartTypes
      {
         get
         {
            return secondaryChartTypes;
         }
         // Unlike ChartType, this setter always notifies, even when given the same list; the list
         // it sets is the one that ReadXml later appends into.
         set
         {
            secondaryChartTypes = value;
            NotifyPropertyChanged(PropertyName.SecondaryChartTypes);
         }
      }


      #region INotifyPropertyChanged Members

      public event PropertyChangedEventHandler PropertyChanged;

      #endregion

      #region Public methods, constants

      internal void NotifyPropertyChanged(string propertyName)
      {
         if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }

      public class PropertyName
      {
         public const string ChartType = "ChartType";
         public const string SecondaryChartTypes = "SecondaryChartTypes";
      }

      #endregion

      #region Save/Restore Index

      private class xmlTags
      {
         public const string type = "type";
         public const string dataId = "dataId";
         public const string ListOptions = "ListOptions";
         public const string Chart = "Chart";
         public const string Secondary = "Secondary";
      }

      public bool ReadXml(XmlDocument xmlDoc,
                   XmlNamespaceManager nsmgr,
                   XmlElement node)
      {
         //List
         XmlNode listOptionsNode = node.SelectSingleNode("ns:"+xmlTags.ListOptions, nsmgr);
         if (listOptionsNode != null)
            listPreferences.ReadXml(xmlDoc, nsmgr, (XmlElement)listOptionsNode);

         //Chart
         XmlNode activityChartNode = node.SelectSingleNode("ns:"+xmlTags.Chart, nsmgr);
         if (activityChartNode != null)
         {
            //Primary Chart
            try
            {
               // A failed read leaves the previous chartType in place, and ReadPrimaryChartType
               // also returns it unchanged when neither lookup matches.
               chartType = ReadPrimaryChartType((XmlElement)activityChartNode, chartType);
            }
            catch { }
            //Secondary Chart
            XmlNodeList secondaryNodeList = activityChartNode.SelectNodes("ns:" + xmlTags.Secondary, nsmgr);
            // Secondaries are added to the existing list without clearing it first, so any already
            // held stay. A failure on one entry skips only that entry.
            foreach (XmlElement secondaryNode in secondaryNodeList)
            {
               try
               {
                  // Passing null as the fallback means an unresolvable entry comes back as null
                  // and is not added.
                  IActivityDetailsChartDataProvider tempType = ReadSecondaryChartType(secondaryNode, null);
                  if (tempType != null)
                     secondaryChartTypes.Add(tempType);
               }
               catch { }
            }
         }
         // Always returns true; missing ListOptions or Chart elements leave the current values
         // unchanged.
         return (true);
      }

      /// <summary>
      /// Writes a ListOptions element and a Chart element that carries the primary's dataId, with
      /// one Secondary child per secondary provider in list order; no type attributes are written.
      /// </summary>
      public void WriteXml(XmlDocument xmlDoc, XmlElement node)
      {
         //List
         XmlElement listOptionsNode = xmlDoc.CreateElement(xmlTags.ListOptions);
         listPreferences.WriteXml(xmlDoc, listOptionsNode);
         node.AppendChild(listOptionsNode);

         //Chart
         XmlElement activityChartNode = xmlDoc.CreateElement(xmlTags.Chart);
         activityChartNode.SetAttribute(xmlTags.dataId, chartType.Id);
         foreach (IActivityDetailsChartDataProvider provider in secondaryChartTypes)
         {
            XmlElement secondaryNode = xmlDoc.CreateElement(xmlTags.Secondary);
            secondaryNode.SetAttribute(xmlTags.dataId, provider.Id);
            activityChartNode.AppendChild(secondaryNode);
         }
         node.AppendChild(activityChartNode);
      }      

      /// <summary>
      /// Tries the type attribute as a standard provider name first. Otherwise it falls back to
      /// ReadNewChartType, which returns the passed-in provider when nothing matches.
      /// </summary>
      private IActivityDetailsChartDataProvider ReadPrimaryChartType(XmlElement pluginNode, IActivityDetailsChartDataProvider chartType)
      {
         string enumValue = pluginNode.GetAttribute(xmlTags.type);
         IActivityDetailsChartDataProvider type = ActivitiesPlugin.Instance.StandardDetailChartProviderForName(enumValue); //Original Way
         if (type != null) return (type);

         //New Way
         return (ReadNewChartType(enumValue, pluginNode, chartType));
      }

      private IActivityDetailsChartDataProvider ReadSecondaryChartType(XmlElement pluginNode, IActivityDetailsChartDataProvider chartType)
      {
         string enumValue = pluginNode.GetAttribute(xmlTags.type);
         IActivityDetailsChartDataProvider type = ActivitiesPlugin.Instance.StandardDetailChartProviderForName(enumValue);
         if (type == null)
         {
            type = ActivitiesPlugin.Instance.LookupStandardDetailChartSecondaryProviderByName(enumValue);
         }
         // Converts the found provider to the current primary chart's X-axis type; if that yields
         // null, the id-based lookup is tried instead.
         if (type != null) type = type.ConvertType(this.chartType.XAxisType);
         if (type != null) return (type);
         return (ReadNewChartType(enumValue, pluginNode, chartType));
      }


      private IActivityDetailsChartDataProvider ReadNewChartType(string chartAttribValue, XmlElement pluginNode, IActivityDetailsChartDataProvider chartType)
      {
         string dataValue = pluginNode.GetAttribute(xmlTags.dataId);
         // When dataId is absent, the type attribute's value is tried as a provider id instead.
         if (dataValue.Length == 0) dataValue = chartAttribValue; //just in case they use the wrong attrib name

         // The first provider with an equal Id wins; with no match the caller's fallback is
         // returned, and that fallback may be null.
         foreach (IActivityDetailsChartDataProvider provider in ActivitiesPlugin.Instance.StandardDetailChartProviders)
         {
            if (provider.Id == dataValue) return provider;
         }
         return chartType;
      }

      #endregion

      #region Private interface

      ListPreferences listPreferences;
      IActivityDetailsChartDataProvider chartType;
      IList<IActivityDetailsChartDataProvider> secondaryChartTypes = new List<IActivityDetailsChartDataProvider>();

      #endregion
   }
}
