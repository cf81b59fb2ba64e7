/*
 * Keeps the preferences of an activity reports view and saves and restores them as XML. The state
 * covers whether the search area is expanded, the fields last searched, a most-recent-first filter
 * history, a list height, a template report for new reports, the active report and the saved
 * reports. ReadXml fills the fields from attributes and child elements of one node, and WriteXml
 * writes the same data back onto a node. Setters and AddToFilterHistory raise PropertyChanged
 * after a real change, while ReadXml writes searchExpanded, searchFields, filterHistory and
 * listHeight directly and raises no property notification for them.
 */
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.SportTracks.Util;
using System;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Preferences
{
  internal class ReportsViewPreferences : INotifyPropertyChanged
  {
    /// <summary>
    /// Cap on the filter history, enforced only by AddToFilterHistory trimming from the end;
    /// ReadXml loads every stored filter without trimming.
    /// </summary>
    private static int FilterHistoryMaxCount = 20;

    #region Private members
    /// <summary>
    /// The list of search fields last input by the user.
    /// </summary>
    private IList<ActivityFilterCriteria.SearchField> searchFields = new List<ActivityFilterCriteria.SearchField>();

    /// <summary>
    /// The filter history. The first entry is more recent, to the end are older
    /// entries. Note that the DisplayText is recalculated for history items
    /// from the ActualFilterText every time it's opened, based on the current
    /// language and default sport.
    /// </summary>
    private IList<ActivityFilterCriteria> filterHistory = new List<ActivityFilterCriteria>();

    private bool searchExpanded = false;

    /// <summary>
    /// Default used until ReadXml finds a listHeight attribute, since ReadXml passes the current
    /// value as the fallback.
    /// </summary>
    private int listHeight = 300;

    /// <summary>
    /// Template for new reports, created once in the constructor and never replaced; ReadXml loads
    /// ListOptions and PageDataDefaults into this same object in place.
    /// </summary>
    private ActivityReportPreferences defaultNewReport;

    /// <summary>
    /// Saved reports; the constructor subscribes to its changes so that each one is reported as an
    /// AllReports property change.
    /// </summary>
    private ObservableCollection<ActivityReportPreferences> allReports = new ObservableCollection<ActivityReportPreferences>();

    #endregion

    /// <summary>
    /// Names passed in PropertyChangedEventArgs; each equals the name of the property it announces,
    /// so handlers can compare against these constants.
    /// </summary>
    public class PropertyName
    {
      public const string SearchExpanded = "SearchExpanded";
      public const string SearchFields = "SearchFields";
      public const string FilterHistory = "FilterHistory";
      public const string ListHeight = "ListHeight";
      public const string ActiveReport = "ActiveReport";
      public const string AllReports = "AllReports";
    }

    public ReportsViewPreferences()
    {
      defaultNewReport = ActivityReportPreferences.NewActivityReport();
      // The active report starts out as the template itself, so it sees whatever ReadXml later
      // loads into the template.
      activeReport = defaultNewReport;
      allReports.CollectionChanged += delegate(object sender,
          NotifyCollectionChangedEventArgs<ActivityReportPreferences> e)
      {
        NotifyPropertyChanged(PropertyName.AllReports);
      };
    }

    #region Xml handling
    /// <summary>
    /// Names used by WriteXml; ReadXml uses literal XPath strings with the "ns" prefix instead, so
    /// renaming an element here needs the matching XPath changed too.
    /// </summary>
    private class xmlTags
    {
      public const string searchExpanded = "searchExpanded";

      public const string fieldType = "field";
      public const string fieldDataType = "type";
      public const string fieldCustomId = "customId";
      public const string fieldCustomName = "name";
      public const string listHeight = "listHeight";

      public const string SearchFields = "SearchFields";
      public const string SearchField = "SearchField";
      public const string FilterHistory = "FilterHistory";
      public const string Filter = "Filter";
      public const string ListOptions = "ListOptions";
      public const string PageDataDefaults = "PageDataDefaults";
      public const string Reports = "Reports";
      public const string Report = "Report";
    }

    /// <summary>
    /// Requires nsmgr to define the "ns" prefix used in every query. Lists are cleared and rebuilt,
    /// so a missing element leaves them empty, while searchExpanded and listHeight keep their
    /// current values when their attribute is absent.
    /// </summary>
    public bool ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr,
      XmlElement node)
    {
      searchExpanded = XmlUtils.ReadAttrib(node, xmlTags.searchExpanded,
        searchExpanded);

      // Read the fields last used to search for activities.
      searchFields.Clear();
      XmlNodeList fieldNodes = node.SelectNodes("ns:SearchFields/ns:SearchField",
          nsmgr);
      foreach (XmlElement fieldNode in fieldNodes)
      {
        ActivityFilterCriteria.SearchField.Types type =
          XmlUtils.ReadEnumAttrib<ActivityFilterCriteria.SearchField.Types>(
          fieldNode, xmlTags.fieldType, ActivityFilterCriteria.SearchField.Types.Any);
        ActivityFilterCriteria.SearchField.DataTypes dataType =
          XmlUtils.ReadEnumAttrib<ActivityFilterCriteria.SearchField.DataTypes>(
          fieldNode, xmlTags.fieldDataType, ActivityFilterCriteria.SearchField.DataTypes.Mixed);
        // A custom field needs a non-empty id that parses as a GUID; a malformed id makes the Guid
        // constructor throw, and the catch drops that entry, while the name may be empty.
        if (ActivityFilterCriteria.SearchField.Types.Custom == type)
        {
          string customIdString = XmlUtils.ReadAttrib(fieldNode, xmlTags.fieldCustomId, "");
          string customName = XmlUtils.ReadAttrib(fieldNode, xmlTags.fieldCustomName, "");
          if (customIdString.Length > 0)
          {
            try
            {
              Guid customId = new Guid(customIdString);
              searchFields.Add(new ActivityFilterCriteria.SearchField(customId, customName, dataType));
            }
            catch { }
          }
        }
        else if ((ActivityFilterCriteria.SearchField.Types.Any != type) &&
          (ActivityFilterCriteria.SearchField.DataTypes.Mixed != dataType))
        {
          // Other entries are kept only when the type is not Any and the data type is not Mixed,
          // the fallbacks passed above, so an entry lacking either attribute is dropped.
          searchFields.Add(new ActivityFilterCriteria.SearchField(type, dataType));
        }
      }

      // Filters are added in document order, so the first Filter element becomes the most recent
      // entry; a null result from ActivityFilterCriteria.ReadXml is skipped.
      filterHistory.Clear();
      {
        XmlNodeList filters = node.SelectNodes("ns:FilterHistory/ns:Filter", nsmgr);
        foreach (XmlElement filterNode in filters)
        {
          ActivityFilterCriteria filter = ActivityFilterCriteria.ReadXml(xmlDoc, nsmgr,
            filterNode);
          if (null != filter)
          {
            filterHistory.Add(filter);
          }
        }
      }

      listHeight = XmlUtils.ReadAttrib(node, xmlTags.listHeight, listHeight);

      {
        XmlNode listNode = node.SelectSingleNode("ns:ListOptions", nsmgr);
        if (null != listNode)
        {
          // The cast holds because the XPath selects only elements.
          defaultNewReport.ListPreferences.ReadXml(xmlDoc, nsmgr, (XmlElement)listNode);
        }
      }

      {
        XmlNode pageNode = node.SelectSingleNode("ns:PageDataDefaults", nsmgr);
        if (null != pageNode)
        {
          defaultNewReport.ExtensionData.ReadXml(xmlDoc, nsmgr, (XmlElement)pageNode);
        }
      }

      {
        // Unreadable reports are skipped. ActiveReport is not read here, so it keeps whatever
        // object it referred to before.
        allReports.Clear();
        XmlNodeList reportsList = node.SelectNodes("ns:Reports/ns:Report", nsmgr);
        foreach (XmlElement reportNode in reportsList)
        {
          ActivityReportPreferences report = ActivityReportPreferences.ReadXml(xmlDoc, nsmgr, reportNode);
          if (report != null)
          {
            allReports.Add(report);
          }
        }
      }

      // Returns true whenever the method completes; parts that fail to read are skipped rather
      // than reported.
      return true;
    }

    /// <summary>
    /// Writes attributes on node and appends SearchFields, FilterHistory, ListOptions and
    /// PageDataDefaults even when empty; Reports appears only when at least one report exists, and
    /// the active report is not written.
    /// </summary>
    public void WriteXml(XmlDocument xmlDoc, XmlElement node)
    {
      node.SetAttribute(xmlTags.searchExpanded, XmlConvert.ToString(searchExpanded));

      {
        XmlElement fieldsNode = xmlDoc.CreateElement(xmlTags.SearchFields);
        foreach (ActivityFilterCriteria.SearchField field in searchFields)
        {
          XmlElement fieldNode = xmlDoc.CreateElement(xmlTags.SearchField);
          fieldNode.SetAttribute(xmlTags.fieldType, field.Type.ToString());
          fieldNode.SetAttribute(xmlTags.fieldDataType, field.DataType.ToString());
          // Id and name are written only for custom fields, matching ReadXml, which needs them
          // only for the Custom type.
          if (field.IsCustomField)
          {
            fieldNode.SetAttribute(xmlTags.fieldCustomId, field.CustomFieldId.ToString());
            fieldNode.SetAttribute(xmlTags.fieldCustomName, field.CustomFieldName);
          }
          fieldsNode.AppendChild(fieldNode);
        }
        node.AppendChild(fieldsNode);
      }

      // Save the filter history.
      {
        XmlElement filtersNode = xmlDoc.CreateElement(xmlTags.FilterHistory);
        foreach (ActivityFilterCriteria filter in filterHistory)
        {
          XmlElement filterNode = xmlDoc.CreateElement(xmlTags.Filter);
          filter.WriteXml(xmlDoc, filterNode);
          filtersNode.AppendChild(filterNode);
        }
        node.AppendChild(filtersNode);
        // Attribute order does not matter, so setting listHeight inside this block changes nothing
        // in the output.
        node.SetAttribute(xmlTags.listHeight, XmlConvert.ToString(listHeight));
      }

      {
        XmlElement listPrefsNode = xmlDoc.CreateElement(xmlTags.ListOptions);
        defaultNewReport.ListPreferences.WriteXml(xmlDoc, listPrefsNode);
        node.AppendChild(listPrefsNode);
      }

      {
        XmlElement pageDataNode = xmlDoc.CreateElement(xmlTags.PageDataDefaults);
        defaultNewReport.ExtensionData.WriteXml(xmlDoc, pageDataNode);
        node.AppendChild(pageDataNode);
      }

      // Omitting an empty Reports element reads back the same way, as ReadXml then finds no Report
      // nodes and leaves the list empty.
      if (allReports.Count > 0)
      {
        XmlElement reportsNode = xmlDoc.CreateElement(xmlTags.Reports);
        node.AppendChild(reportsNode);
        foreach (ActivityReportPreferences report in allReports)
        {
          XmlElement reportNode = xmlDoc.CreateElement(xmlTags.Report);
          report.WriteXml(xmlDoc, reportNode);
          reportsNode.AppendChild(reportNode);
        }
      }
    }
    #endregion

    #region Properties
    public bool SearchExpanded
    {
      get
      {
        return searchExpanded;
      }
      set
      {
        // Setters compare first so listeners hear only real changes.
        if (searchExpanded != value)
        {
          searchExpanded = value;
          NotifyPropertyChanged(PropertyName.SearchExpanded);
        }
      }
    }

    /// <summary>
    /// The fields the user last searched with.
    /// </summary>
    public IList<ActivityFilterCriteria.SearchField> SearchFields
    {
      get
      {
        return searchFields;
      }
      set
      {
        // The lists are compared by content through SearchField.Equal; an equal list keeps the old
        // instance and raises nothing, otherwise the caller's list is stored by reference.
        if (false == ActivityFilterCriteria.SearchField.Equal(searchFields, value))
        {
          searchFields = value;
          NotifyPropertyChanged(PropertyName.SearchFields);
        }
      }
    }

    /// <summary>
    /// The filter history. Read the ActualFilterText and sport from the filters
    /// in the history to regenerate the DisplayText, if needed.
    /// </summary>
    public IList<ActivityFilterCriteria> FilterHistory => filterHistory;

    /// <summary>
    /// Ignores filters with no parts or blank display text. Entries with the same ActualFilterText
    /// are collected first and removed afterwards, because removing from the list while enumerating
    /// it would throw. Example: with 20 entries and a new text, inserting gives 21 and the oldest
    /// is dropped; if the text matched entry 5, removal leaves 19 and insertion restores 20 with
    /// nothing trimmed.
    /// </summary>
    public void AddToFilterHistory(ActivityFilterCriteria filterToAdd)
    {
      if ((filterToAdd.FilterParts.Count == 0) || (filterToAdd.DisplayText.Trim().Length == 0))
      {
        return;
      }

      IList<ActivityFilterCriteria> duplicateItems = new List<ActivityFilterCriteria>();
      foreach (ActivityFilterCriteria existingFilter in filterHistory)
      {
        if (existingFilter.ActualFilterText == filterToAdd.ActualFilterText)
        {
          duplicateItems.Add(existingFilter);
        }
      }
      foreach (ActivityFilterCriteria duplicateItem in duplicateItems)
      {
        filterHistory.Remove(duplicateItem);
      }
      // A clone is stored rather than the caller's object.
      filterHistory.Insert(0, filterToAdd.Clone());
      while (filterHistory.Count > FilterHistoryMaxCount)
      {
        filterHistory.RemoveAt(filterHistory.Count - 1);
      }
      NotifyPropertyChanged(PropertyName.FilterHistory);
    }

    public int ListHeight
    {
      get { return listHeight; }
      set
      {
        if (listHeight != value)
        {
          listHeight = value;
          NotifyPropertyChanged(PropertyName.ListHeight);
        }
      }
    }

    /// <summary>
    /// Always the same template object, so changes made through it are what WriteXml saves as
    /// ListOptions and PageDataDefaults.
    /// </summary>
    public ActivityReportPreferences DefaultNewReport => defaultNewReport;

    private ActivityReportPreferences activeReport;
    public ActivityReportPreferences ActiveReport
    {
      get { return activeReport; }
      set
      {
        // Compares identity, so assigning a different object with equal content still notifies.
        if (!ReferenceEquals(activeReport, value))
        {
          activeReport = value;
          NotifyPropertyChanged(PropertyName.ActiveReport);
        }
      }
    }

    /// <summary>
    /// Exposes the collection itself; additions and removals by callers raise AllReports through
    /// the constructor's handler.
    /// </summary>
    public IList<ActivityReportPreferences> AllReports => allReports;

    #endregion

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raised synchronously on the caller's thread; the null check covers the case with no
    /// subscribers.
    /// </summary>
    internal void NotifyPropertyChanged(string propertyName)
    {
      if (null != PropertyChanged)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    #endregion
  }
}
