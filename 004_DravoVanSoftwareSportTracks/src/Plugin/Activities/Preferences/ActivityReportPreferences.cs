/*
 * Holds one saved activity report in four parts: a name, filter criteria, the list options of the
 * report's activity list, and per-page data keyed by Guid. ReadXml builds a default report and
 * overwrites only the parts whose child elements are present, so a missing Filter, ListOptions or
 * PageData element leaves the defaults from the constructor in place. WriteXml writes the name
 * attribute and all three child elements. Pages that listen to BeforeSave store their state
 * through the Set methods when FireBeforeSave is called. ActivityFilter wraps the report's
 * category test and criteria in a nested filter object.
 */
using System;
using System.ComponentModel;
using System.Xml;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Data.Preferences
{
    /// <summary>
    /// A saved activity report: its name, the filter that picks its activities, the report list's
    /// options and the data its pages keep.
    /// </summary>
    internal class ActivityReportPreferences : INotifyPropertyChanged
    {
        private string name;
        /// <summary>
        /// This object is never replaced: CopyTo and ReadXml copy into it with CopyFrom. A
        /// reference handed out by FilterCriteria, or held by a ReportFilter, therefore keeps
        /// seeing the report's current criteria.
        /// </summary>
        private ActivityFilterCriteria filterCriteria = new ActivityFilterCriteria();
        /// <summary>
        /// Unlike filterCriteria, CopyTo replaces this field and extensionData with clones. A
        /// reference taken earlier from the target's ListPreferences or ExtensionData no longer
        /// belongs to that report afterwards.
        /// </summary>
        private ListPreferences listPreferences;
        private ExtensionData extensionData = new ExtensionData();

        /// <summary>
        /// These are the element and attribute names of the saved XML. If one is renamed, ReadXml
        /// no longer finds that part in reports written before the change.
        /// </summary>
        private class xmlTags
        {
            public const string name = "name";
            public const string Filter = "Filter";
            public const string ListOptions = "ListOptions";
            public const string PageData = "PageData";
        }

        public class PropertyName
        {
            public const string Name = "Name";
        }

        /// <summary>
        /// The list options start from every available column with the default sort and grouping.
        /// The columns actually shown are then set to the default column set.
        /// </summary>
        public ActivityReportPreferences()
        {
            name = "";
            listPreferences = new ListPreferences(Plugin.Activities.Controls.ActivityList.AllColumnPreferences,
                                                  Plugin.Activities.Controls.ActivityList.DefaultSortColumn,
                                                  Plugin.Activities.Controls.ActivityList.DefaultGroupBy.ToString());
            listPreferences.Columns = Plugin.Activities.Controls.ActivityList.DefaultColumnPreferences;
        }

        /// <summary>
        /// An unsaved report with the default name.
        /// </summary>
        public static ActivityReportPreferences NewActivityReport()
        {
            ActivityReportPreferences report = new ActivityReportPreferences();
            // The name is set through the field, so no PropertyChanged event is raised here.
            report.name = Properties.Resources.Data_ActivityReport_NewReport_Text;
            return report;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised before the report is saved, so its pages can store their state in it.
        /// </summary>
        public event EventHandler BeforeSave;

        public string Name
        {
            get { return name; }
            set
            {
                // An assignment of the same name raises nothing, so listeners hear only real
                // changes.
                if (name != value)
                {
                    name = value;
                    if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(PropertyName.Name));
                }
            }
        }

        public ActivityFilterCriteria FilterCriteria
        {
            get { return filterCriteria; }
        }

        public ListPreferences ListPreferences
        {
            get { return listPreferences; }
        }

        public ExtensionData ExtensionData
        {
            get { return extensionData; }
        }

        public override string ToString()
        {
            return name;
        }

        public void FireBeforeSave()
        {
            if (BeforeSave != null) BeforeSave(this, EventArgs.Empty);
        }

        /// <summary>
        /// Copies name, filter, list options and page data into another report, which keeps its
        /// own identity and listeners.
        /// </summary>
        public void CopyTo(ActivityReportPreferences report)
        {
            // Setting the name through the property lets the target's listeners hear the change.
            // The other three parts are written straight to fields and raise no event.
            report.Name = name;
            report.filterCriteria.CopyFrom(filterCriteria);
            report.listPreferences = listPreferences.Clone();
            report.extensionData = extensionData.Clone();
        }

        /// <summary>
        /// The filter of the report's activities: those of the category (or one below it; null is
        /// every category) that match the report's criteria.
        /// </summary>
        public IItemFilter<IActivity> ActivityFilter(ILogbook logbook, IActivityCategory category)
        {
            return new ReportFilter(logbook, category, filterCriteria);
        }

        #region Page data
        public byte[] GetExtensionData(Guid id)
        {
            return extensionData.GetExtensionData(id);
        }

        public string GetExtensionText(Guid id)
        {
            return extensionData.GetExtensionText(id);
        }

        public void SetExtensionData(Guid id, byte[] data)
        {
            extensionData.SetExtensionData(id, data);
        }

        public void SetExtensionText(Guid id, string text)
        {
            extensionData.SetExtensionText(id, text);
        }
        #endregion

        #region Xml
        public static ActivityReportPreferences ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
        {
            ActivityReportPreferences report = new ActivityReportPreferences();
            report.name = XmlUtils.ReadAttrib(node, xmlTags.name, report.name);

            // The child elements are looked up under the prefix "ns". The caller's nsmgr must
            // define that prefix, or SelectSingleNode throws an XPathException.
            XmlElement filterNode = node.SelectSingleNode("ns:" + xmlTags.Filter, nsmgr) as XmlElement;
            if (filterNode != null)
            {
                ActivityFilterCriteria filter = ActivityFilterCriteria.ReadXml(xmlDoc, nsmgr, filterNode);
                // If the criteria reader returns null, the report keeps its default criteria.
                if (filter != null) report.filterCriteria.CopyFrom(filter);
            }

            XmlElement listNode = node.SelectSingleNode("ns:" + xmlTags.ListOptions, nsmgr) as XmlElement;
            if (listNode != null)
            {
                // The list options are read into the object the constructor built, not into a
                // replacement.
                report.listPreferences.ReadXml(xmlDoc, nsmgr, listNode);
            }

            XmlElement pageNode = node.SelectSingleNode("ns:" + xmlTags.PageData, nsmgr) as XmlElement;
            if (pageNode != null)
            {
                report.extensionData.ReadXml(xmlDoc, nsmgr, pageNode);
            }
            return report;
        }

        public void WriteXml(XmlDocument xmlDoc, XmlElement node)
        {
            // WriteXml fills the node it is given; creating and placing that node is up to the
            // caller.
            node.SetAttribute(xmlTags.name, name);

            XmlElement filterNode = xmlDoc.CreateElement(xmlTags.Filter);
            filterCriteria.WriteXml(xmlDoc, filterNode);
            node.AppendChild(filterNode);

            XmlElement listNode = xmlDoc.CreateElement(xmlTags.ListOptions);
            listPreferences.WriteXml(xmlDoc, listNode);
            node.AppendChild(listNode);

            XmlElement pageNode = xmlDoc.CreateElement(xmlTags.PageData);
            extensionData.WriteXml(xmlDoc, pageNode);
            node.AppendChild(pageNode);
        }
        #endregion

        /// <summary>
        /// Holds references, not copies, so later CopyFrom calls on the report's criteria change
        /// what an existing filter matches.
        /// </summary>
        private class ReportFilter : IItemFilter<IActivity>
        {
            private ILogbook logbook;
            private IActivityCategory category;
            private ActivityFilterCriteria criteria;

            public ReportFilter(ILogbook logbook, IActivityCategory category, ActivityFilterCriteria criteria)
            {
                this.logbook = logbook;
                this.category = category;
                this.criteria = criteria;
            }

            public bool Matches(IActivity item)
            {
                // The category test runs before the criteria are checked. With a Running category,
                // an activity in Running or in a category that ActivityCategory.IsDecendant puts
                // below it goes on to the criteria. A Cycling activity returns false at once, and
                // the criteria are never checked. A null category skips this test.
                if (category != null && item.Category != category && !ActivityCategory.IsDecendant(category, item.Category))
                    return false;
                return criteria.Matches(logbook, item);
            }
        }
    }
}
