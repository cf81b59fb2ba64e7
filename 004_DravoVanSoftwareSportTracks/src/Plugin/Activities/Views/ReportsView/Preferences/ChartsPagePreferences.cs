/*
 * Holds the Reports view chart page layout settings (panel style, six splitter positions and a
 * list of per-chart settings) and turns them to and from one XML string through PersistentData.
 * Saving writes a prefs root with the panel style and split0 to split5 attributes, plus one panel
 * element per chart with its primary data attributes and secondary children. Loading reads the
 * same shape back and fills charts in order through PreferencesForChart. It converts older panels
 * that carry a style attribute using the two lookup tables at the end. Splitter changes go through
 * SetSplitterLocation, which raises PropertyChanged with the matching SplitterNLocation name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using static DravoVanSoftware.SportTracks.UI.Controls.MultiPartPanel;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.Data;
using static DravoVanSoftware.SportTracks.Data.GroupedActivities;
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Pages.Chart;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Preferences
{
   class ChartsPagePreferences : INotifyPropertyChanged
   {
      /// <summary>
      /// Names one chart data source by its provider id, with an optional custom field id and name;
      /// CustomFieldId stays Guid.Empty when no custom field applies, and only then are the custom
      /// attributes left out of the XML.
      /// </summary>
      public class ChartProviderInfo
      {
         public string DataId;
         public Guid CustomFieldId = Guid.Empty;
         public string CustomFieldName = "";
         public ChartProviderInfo(string id)
         {
            DataId = id;
         }
      }
      /// <summary>
      /// Settings for one chart panel. A new instance is a bar chart of total distance grouped by
      /// month, with StackBy set to the heart rate zone name with ".0" appended, and no secondary
      /// series; loading overwrites these fields only where the XML supplies them.
      /// </summary>
      public class ChartPreferences
      {
         public Guid ChartTypePageId;
         public ChartProviderInfo PrimaryData;
         public string GroupBy = DravoVanSoftware.SportTracks.Data.GroupedActivities.GroupBy.Month.ToString();
         public string StackBy = ZoneGroupBy.HeartRate.ToString() + ".0";
         public IList<ChartProviderInfo> SecondaryData = new List<ChartProviderInfo>();
         public ChartPreferences() { 
            // Default settings
            ChartTypePageId = BarChartPage.PageId;
            PrimaryData = new ChartProviderInfo(new ActivityReportChartDataProviders.TotalDistance(ChartDataSeriesType.Bar).Id);
            GroupBy = DravoVanSoftware.SportTracks.Data.GroupedActivities.GroupBy.Month.ToString();
         }
      }
      
      /// <summary>
      /// One entry per splitter, indexed 0 to 5 to match Splitter0Location to Splitter5Location;
      /// the constructor fixes the count, and the loader only updates existing entries and never
      /// adds any.
      /// </summary>
      IList<int> splitterLocations = new List<int>();
      /// <summary>
      /// Per-chart settings by panel position; the list only grows, through PreferencesForChart, so
      /// loaded charts replace entries by index and entries past the loaded count keep their
      /// earlier values.
      /// </summary>
      IList<ChartPreferences> chartPreferences = new List<ChartPreferences>();

      PanelStyles panelStyle;

      public ChartsPagePreferences()
      {
         // These get overwritten when preferences are loaded, 
         // but I don't want to have them be default 0, because then
         // we won't set the panel width if there wasn't a saved preference
         for (int i = 0; i < 6; i++)
            splitterLocations.Add((int)(SplitContainerController.SplitterValuePercentMultiplier * 0.50F));
      }

      /// <summary>
      /// Attribute and element names for the saved XML; style and type are only read, from older
      /// data, and never written.
      /// </summary>
      private class xmlTags
      {
         public const string root = "prefs";
         public const string panels = "panels";
         public const string panel = "panel";
         public const string split = "split";
         public const string pageId = "pageId";
         public const string dataId = "dataId";
         public const string customId = "chartTypeCustomId";
         public const string customName = "chartTypeCustomName";
         public const string groupBy = "groupBy";
         public const string stackBy = "stackBy";
         public const string secondary = "secondary";
         public const string style = "style";   // Legacy
         public const string type = "type";     // Legacy
      }

      /// <summary>
      /// Writes dataId always, and the custom field id and name only when a custom field is set, so
      /// GetChartProviderInfoAttribs can tell the two cases apart by whether chartTypeCustomId is
      /// present.
      /// </summary>
      private static void SetChartProviderInfoAttribs(XmlElement node, ChartProviderInfo info)
      {
         node.SetAttribute(xmlTags.dataId, info.DataId);
         if (info.CustomFieldId != Guid.Empty)
         {
            node.SetAttribute(xmlTags.customId, info.CustomFieldId.ToString());
            node.SetAttribute(xmlTags.customName, info.CustomFieldName);
         }
      }
      /// <summary>
      /// Reads only the custom field part; the caller must already have set DataId. A missing
      /// chartTypeCustomId leaves the defaults. An id that is not a valid Guid makes the
      /// constructor throw, which is swallowed, so CustomFieldId stays Guid.Empty and the name is
      /// not read.
      /// </summary>
      private static void GetChartProviderInfoAttribs(ChartProviderInfo info, XmlElement node)
      {
         string customIdString = node.GetAttribute(xmlTags.customId);
         if (customIdString.Length > 0)
         {
            try
            {
               info.CustomFieldId = new Guid(customIdString);
               info.CustomFieldName = node.GetAttribute(xmlTags.customName);
            }
            catch
            {
            }
         }
      }

      /// <summary>
      /// Serializes all settings to one XML string and reads them back; the getter writes the shape
      /// that the setter's non-legacy path expects.
      /// </summary>
      public string PersistentData
      {
         get
         {
            XmlDocument doc = new XmlDocument();
            XmlElement prefs = doc.CreateElement(xmlTags.root);
            prefs.SetAttribute(xmlTags.panels, panelStyle.ToString());
            for (int ii = 0; ii < splitterLocations.Count; ii++)
            {
               // Splitter positions are flat attributes named split plus the index, giving split0
               // through split5 for the six entries.
               prefs.SetAttribute(xmlTags.split + ii, XmlConvert.ToString(splitterLocations[ii]));
            }
            XmlElement panelstags = doc.CreateElement(xmlTags.panels);
            prefs.AppendChild(panelstags);
            // Charts are written in list order, and the setter restores them to the same positions
            // by counting panels as it reads.
            foreach (ChartPreferences cPref in this.chartPreferences)
            {
               XmlElement panelTag = doc.CreateElement(xmlTags.panel);
               panelstags.AppendChild(panelTag);

               panelTag.SetAttribute(xmlTags.pageId, cPref.ChartTypePageId.ToString());
               SetChartProviderInfoAttribs(panelTag, cPref.PrimaryData);
               panelTag.SetAttribute(xmlTags.groupBy, cPref.GroupBy);
               panelTag.SetAttribute(xmlTags.stackBy, cPref.StackBy);
               foreach (ChartProviderInfo info in cPref.SecondaryData)
               {
                  XmlElement secondaryTag = doc.CreateElement(xmlTags.secondary);
                  panelTag.AppendChild(secondaryTag);
                  SetChartProviderInfoAttribs(secondaryTag, info);
               }
            }
            return prefs.OuterXml;
         }
         set
         {
            // An empty string keeps every current value, so with no saved settings the constructor
            // defaults stay in place.
            if (value.Length == 0) return;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(value);
            XmlElement root = doc.DocumentElement;
            // The current panel style and splitter values are passed as fallbacks, so a missing
            // attribute keeps what was already there.
            panelStyle = XmlUtils.ReadEnumAttrib(root, xmlTags.panels, panelStyle);
            for (int ii = 0; ii < splitterLocations.Count; ii++)
            {
               splitterLocations[ii] = XmlUtils.ReadAttrib(root, xmlTags.split+ii, splitterLocations[ii]);
            }
            // Only panel elements under the panels child of the root are read; chartIndex counts
            // panels accepted, not panels seen, so a skipped panel leaves no gap.
            XmlNodeList panelList = root.SelectNodes(xmlTags.panels + "/" + xmlTags.panel);
            int chartIndex = 0;
            foreach (XmlElement panel in panelList)
            {
               // Any exception while reading a panel abandons that panel, and the loop goes on to
               // the next one.
               try
               {
                  bool isLegacy = false;
                  {
                     string legacyStyle = panel.GetAttribute(xmlTags.style);
                     // A non-empty style attribute marks the older format, where chart type, data
                     // and group-by were stored as variable names rather than ids.
                     if (legacyStyle.Length > 0)
                     {
                        isLegacy = true;
                        string legacyPrimaryData = panel.GetAttribute(xmlTags.type);
                        string legacyGroupBy = panel.GetAttribute(xmlTags.groupBy);
                        IList<string> legacySecondaryData = new List<string>();

                        XmlNodeList children = panel.SelectNodes(xmlTags.secondary);
                        foreach (XmlElement child in children)
                        {
                           string id = child.GetAttribute(xmlTags.type);
                           if (id.Length > 0)
                              legacySecondaryData.Add(id);
                        }

                        // Convert to new style info
                        Guid pageId = Guid.Empty;
                        // Only "Fill" and "Bar" map to a page; any other style leaves pageId
                        // empty, and the panel is dropped before it takes a chart index.
                        if (legacyStyle == "Fill")
                           pageId = LineChartPage.PageId;
                        else if (legacyStyle == "Bar")
                           pageId = BarChartPage.PageId;

                        if (pageId == Guid.Empty) continue;

                        // An unknown primary variable name yields an empty id and drops the whole
                        // panel, while unknown secondary names below are only left out.
                        string primaryDataId = GetDataIdForVariable(legacyPrimaryData);
                        if (primaryDataId.Length == 0) continue;

                        string groupBy = GroupBy.None.ToString();
                        if (!GetGroupByForVariable(legacyGroupBy, ref groupBy))
                           continue;

                        // StackBy is not set on this path, so the chart keeps the stack setting it
                        // already had, or the default from a new ChartPreferences.
                        ChartPreferences chartpref = PreferencesForChart(chartIndex++);
                        chartpref.ChartTypePageId = pageId;
                        chartpref.PrimaryData = new ChartProviderInfo( primaryDataId );
                        chartpref.GroupBy = groupBy;
                        // Secondary data is cleared first because PreferencesForChart may return
                        // an existing entry whose list already holds series.
                        chartpref.SecondaryData.Clear();
                        foreach (string legacyData in legacySecondaryData)
                        {
                           string secondaryDataId = GetDataIdForVariable(legacyData);
                           if (secondaryDataId.Length > 0)
                              chartpref.SecondaryData.Add(new ChartProviderInfo( secondaryDataId ) );
                        }
                     }
                  }
                  if (!isLegacy)
                  {
                     // A missing or malformed pageId makes the Guid constructor throw before
                     // PreferencesForChart runs, so the panel is skipped without using up an
                     // index.
                     Guid pageId = new Guid(panel.GetAttribute(xmlTags.pageId));

                     ChartPreferences chartpref = PreferencesForChart(chartIndex++);
                     chartpref.ChartTypePageId = pageId;

                     // DataId comes from the attribute here; GetChartProviderInfoAttribs then adds
                     // only the custom field part.
                     chartpref.PrimaryData = new ChartProviderInfo( panel.GetAttribute(xmlTags.dataId) );
                     GetChartProviderInfoAttribs(chartpref.PrimaryData, panel);

                     chartpref.GroupBy = XmlUtils.ReadAttrib(panel, xmlTags.groupBy, chartpref.GroupBy);
                     chartpref.StackBy = XmlUtils.ReadAttrib(panel, xmlTags.stackBy, chartpref.StackBy);
                     chartpref.SecondaryData.Clear();
                     XmlNodeList secondaryList = panel.SelectNodes(xmlTags.secondary);
                     foreach (XmlElement child in secondaryList)
                     {
                        string id = child.GetAttribute(xmlTags.dataId);
                        // Secondary elements without a dataId are ignored.
                        if (id.Length > 0)
                        {
                           ChartProviderInfo info = new ChartProviderInfo( child.GetAttribute(xmlTags.dataId) );
                           GetChartProviderInfoAttribs(info, child);
                           chartpref.SecondaryData.Add(info);
                        }
                     }
                  }
               }
               catch (Exception) { }
            }
         }
      }

      #region IPanelsProvider
      /// <summary>
      /// Plain field access with no change notification, unlike the splitter properties.
      /// </summary>
      public PanelStyles PanelStyle {
         get
         {
            return panelStyle;
         }
         set
         {
            panelStyle = value;
         }
      }

      #region "Splitter" Property
      /// <summary>
      /// Each SplitterNLocation property forwards to the shared list with a fixed index, so the
      /// property names stay in step with GetSplitterLocationPropertyName.
      /// </summary>
      public int Splitter0Location
      {
         get
         {
            return GetSplitterLocation(0);
         }
         set
         {
            SetSplitterLocation(0, value);
         }
      }
      public int Splitter1Location
      {
         get
         {
            return GetSplitterLocation(1);
         }
         set
         {
            SetSplitterLocation(1, value);
         }
      }
      public int Splitter2Location
      {
         get
         {
            return GetSplitterLocation(2);
         }
         set
         {
            SetSplitterLocation(2, value);
         }
      }
      public int Splitter3Location
      {
         get
         {
            return GetSplitterLocation(3);
         }
         set
         {
            SetSplitterLocation(3, value);
         }
      }
      public int Splitter4Location
      {
         get
         {
            return GetSplitterLocation(4);
         }
         set
         {
            SetSplitterLocation(4, value);
         }
      }
      public int Splitter5Location
      {
         get
         {
            return GetSplitterLocation(5);
         }
         set
         {
            SetSplitterLocation(5, value);
         }
      }
      /// <summary>
      /// Builds the property name for a splitter index; for example, 3 gives "Splitter3Location".
      /// The result must match the property names above for PropertyChanged listeners to bind.
      /// </summary>
      public string GetSplitterLocationPropertyName(int splitterNumber)
      {
         return "Splitter" + splitterNumber + "Location";
      }
      #endregion
      #endregion

      /// <summary>
      /// Returns the settings for a chart position, first appending default ChartPreferences until
      /// the list is long enough; for example, index 2 on an empty list adds three entries and
      /// returns the third. A negative index adds nothing and then throws at the indexer.
      /// </summary>
      public ChartPreferences PreferencesForChart(int index)
      {
         while (chartPreferences.Count < index + 1)
            chartPreferences.Add(new ChartPreferences());

         return chartPreferences[index];
      }

      #region INotifyPropertyChanged Members
      public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
      #endregion
      /// <summary>
      /// Indexes straight into splitterLocations, so only indexes 0 to 5 are valid.
      /// </summary>
      private int GetSplitterLocation(int splitterNumber)
      {
         return splitterLocations[splitterNumber];
      }
      private void SetSplitterLocation(int splitterNumber, int value)
      {
         // Setting the same value returns early, so no PropertyChanged is raised when nothing
         // changes.
         if (splitterLocations[splitterNumber] == value) return;
         splitterLocations[splitterNumber] = value;
         NotifyPropertyChanged(GetSplitterLocationPropertyName(splitterNumber));
      }
      /// <summary>
      /// Does nothing when no handler is attached.
      /// </summary>
      private void NotifyPropertyChanged(String propertyName)
      {
         if (PropertyChanged == null)
            return;

         PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
      }

      #region Legacy data
      /// <summary>
      /// Maps an older variable name to a chart data provider id string. The lookup is
      /// case-sensitive, and an unknown name returns an empty string, which the loader treats as
      /// not found. The table is rebuilt on each call.
      /// </summary>
      private string GetDataIdForVariable(string variableName)
      {
         // This is only used for converting legacy data
         IDictionary<string, string> variableToId = new Dictionary<string, string> {
            { "TotalDistance", "31b2d513-9474-4278-8006-2829480a8cdd" },
            { "Time", "f9d7ed7c-2549-46a3-b4cc-26a5c08b052d" } ,
            { "NumActivities", "d4cc6955-0858-4ac1-9858-62cd7b1863c3" },
            { "AvgPace", "6b084812-9fb1-4f81-bc58-39f045f1a48f" },
            { "FastestPace", "13949f2f-1cf2-45d5-bce6-9b6f6caca199" },
            { "AvgSpeed", "5e6c2ee1-ed4b-460f-964a-0ffca30d83db" },
            { "FastestSpeed", "87403980-f018-4a0a-860a-2de73e2056b6" },
            { "TotalAscend", "81ed9196-886f-43c8-a6cf-a5f4083c12da" }, 
            { "TotalDescend", "89d3668a-9f8d-4404-b59f-285cbac733ab" }, 
            { "AvgHR", "37810143-cc6f-4c88-bb5a-4e06d5e04ece" }, 
            { "MaxHR", "58935e10-6a33-4e7b-800b-13321b143fb2" }, 
            { "MaxMaxHR", "92ef4385-6ff5-4b9d-9068-00c14c38d519" }, 
            { "AvgHRPercent", "c49e205b-78ed-4e02-a629-a40fd1aa2e22" },
            { "MaxHRPercent", "89f18d8e-44d3-44f8-9c1d-6a0ebd4a05f8" },
            { "MaxMaxHRPercent", "2231bfb0-68ae-4fe3-a2fd-59a4b505091f" },
            { "TotalCalories", "100a42dc-bcaa-43cf-9ba3-c97621b2b4a3" },
            { "AvgCadence", "6fbcf719-6e92-458c-bd6c-1fa6fafb382c" } ,
            { "MaxCadence", "9e5b8c07-12fa-4745-aab8-a42277bc8c93" },
            { "MaxMaxCadence", "2c41b219-ff56-4637-932e-c4a0e971b65e" },
            { "AvgPower", "1898f9b3-fefd-4311-9772-ab971ab1dc84" },
            { "MaxPower", "e6911625-f08d-4349-b6a0-dc292446806a" },
            { "MaxMaxPower", "64656939-9107-4cbd-b41c-6ec640497cac" },
            { "ActivityAvgDistance", "e7425ec0-0935-4d64-a4dc-d7cc9936d507" },
            { "ActivityAvgTime", "784ad9f3-471f-452d-95b3-655cae2c462f" },
            { "ActivityAvgAscend", "67721c82-00df-4480-aadc-286e8b7e33cc" }, 
            { "ActivityAvgDescend", "9bd48de7-3699-4a2f-927b-566174f5fee1" }, 
            { "ActivityAvgCalories", "d79c54d9-7c05-438e-aef5-0d95a74c306f" }
         };
         if (variableToId.ContainsKey(variableName))
            return variableToId[variableName];

         return "";
      }
      /// <summary>
      /// Maps an older group-by name to a GroupBy name; for example, "Year" becomes YearMonth and
      /// "ByActivity" becomes None. Any other name is passed through unchanged, and the method
      /// returns true in every case.
      /// </summary>
      private bool GetGroupByForVariable(string variableName, ref string groupBy)
      {
         IDictionary<string, string> variableToGroupBy = new Dictionary<string, string> {
            { "ByActivity", GroupBy.None.ToString() },
            { "Day", GroupBy.Day.ToString() },
            { "Week", GroupBy.Week.ToString() },
            { "Month", GroupBy.Month.ToString() },
            { "Year", GroupBy.YearMonth.ToString() },
            { "TimeOfDay",  GroupBy.TimeOfDay.ToString() },
            { "DayOfWeek", GroupBy.DayOfWeek.ToString() },
            { "Location",  GroupBy.LocationList.ToString() },
            { "Category", GroupBy.CategoryList.ToString() }
         };

         if (variableToGroupBy.ContainsKey(variableName))
            groupBy = variableToGroupBy[variableName];
         else
            // These could just be zone group bys, which are old.
            groupBy = variableName;

         return true;
      }
      #endregion
   }
}
