/*
 * Holds the settings of one saved activity report (its name, activity filter, list grouping and
 * chart set-up) and converts them to and from XML. Reports made with NewActivityReport start
 * flagged as new and take their name from a resource string. Reports from the public constructor
 * or ReadXml are not flagged as new. ReadXml starts from the same defaults as a new report and
 * overwrites the filter and chart only where it can read them. WriteXml produces the Filter,
 * ListOptions and Chart children that ReadXml looks for.
 */
using System.Collections.Generic;
using System.Xml;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI.Views.Activities.Reports;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Data
{
    internal class ActivityReport
    {
        /// <summary>
        /// True only for reports built by the private constructor and not later cleared, which in
        /// practice means reports from NewActivityReport.
        /// </summary>
        private bool bNewReport = true;
        private string name = "";
        /// <summary>
        /// Starts as an empty filter so a report always has one; ReadXml replaces it only when a
        /// Filter element yields a non-null filter.
        /// </summary>
        private ActivityFilter filter = new ActivityFilter();
        private GroupedActivities.GroupBy listGroupBy;
        private ActivityReportChart.ChartTypes chartType;
        private ActivityReportChart.IChartVariable chartValueVariable;
        private ActivityReportChart.IChartVariable chartByVariable;
        /// <summary>
        /// Exposed without a setter, so callers change the secondary variables by editing this list
        /// in place.
        /// </summary>
        private IList<ActivityReportChart.IChartVariable> chartSecondaryVariables = new List<ActivityReportChart.IChartVariable>();

        /// <summary>
        /// Creates a named report that is not flagged as new, with the chart settings from the
        /// chart defaults; the list grouping keeps the enum's default value.
        /// </summary>
        public ActivityReport(string name)
        {
            this.name = name;
            bNewReport = false;
            ActivityReportChart.GetDefaultChartParameters(out chartType, out chartValueVariable, out chartByVariable);
        }

        /// <summary>
        /// Leaves bNewReport at true; ReadXml also uses this constructor and then clears the flag
        /// itself.
        /// </summary>
        private ActivityReport()
        {
            name = Properties.Resources.Data_ActivityReport_NewReport_Text;
            ActivityReportChart.GetDefaultChartParameters(out chartType, out chartValueVariable, out chartByVariable);
        }

        public static ActivityReport NewActivityReport()
        {
            return new ActivityReport();
        }

        public override string ToString()
        {
            return Name;
        }

        public bool IsNewReport
        {
            get { return bNewReport; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public ActivityFilter Filter
        {
            get { return filter; }
            set { filter = value; }
        }

        public GroupedActivities.GroupBy ListGroupBy
        {
            get { return listGroupBy; }
            set { listGroupBy = value; }
        }

        public ActivityReportChart.ChartTypes ChartType
        {
            get { return chartType; }
            set { chartType = value; }
        }

        public ActivityReportChart.IChartVariable ChartValueVariable
        {
            get { return chartValueVariable; }
            set { chartValueVariable = value; }
        }

        public ActivityReportChart.IChartVariable ChartByVariable
        {
            get { return chartByVariable; }
            set { chartByVariable = value; }
        }

        public IList<ActivityReportChart.IChartVariable> ChartSecondaryVariables
        {
            get { return chartSecondaryVariables; }
        }

        #region XML Output

        /// <summary>
        /// Structure holding the xml tag names
        /// </summary>
        private class xmlTags
        {
            public const string name = "name";
            public const string style = "style";
            public const string type = "type";
            public const string groupBy = "groupBy";
            public const string Filter = "Filter";
            public const string Chart = "Chart";
            public const string Secondary = "Secondary";
            public const string ListOptions = "ListOptions";
        }

        /// <summary>
        /// Child elements are selected with the "ns" prefix, so nsmgr must map that prefix; the
        /// filter and chart keep the constructor defaults when they cannot be read.
        /// </summary>
        public static ActivityReport ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
        {
            ActivityReport report = new ActivityReport();
            report.bNewReport = false;
            // Replaces the resource-supplied name set by the private constructor.
            report.name = node.GetAttribute(xmlTags.name);

            // Get the filter node
            XmlNode filterNode = node.SelectSingleNode("ns:" + xmlTags.Filter, nsmgr);
            if (filterNode is XmlElement)
            {
                // Read the filter, if any
                ActivityFilter filter = ActivityFilter.ReadXml(xmlDoc, nsmgr, (XmlElement)filterNode);
                // A null result keeps the empty default filter.
                if (filter != null)
                    report.filter = filter;
            }

            // Get the list node
            XmlElement listNode = (XmlElement)node.SelectSingleNode("ns:" + xmlTags.ListOptions, nsmgr);
            // The current value, the enum default from construction, is passed as the fallback.
            report.listGroupBy = XmlUtils.ReadEnumAttrib(listNode, xmlTags.groupBy, report.listGroupBy);

            // Get the chart node
            XmlElement chartNode = (XmlElement)node.SelectSingleNode("ns:" + xmlTags.Chart, nsmgr);
            // Any exception while reading the chart is swallowed, which leaves the default chart
            // settings in place; this includes calling GetAttribute on a null chartNode when there
            // is no Chart element.
            try
            {
                ActivityReportChart.ChartTypes chartType = XmlUtils.ReadEnumAttrib(chartNode, xmlTags.style, ActivityReportChart.ChartTypes.None);
                ActivityReportChart.IChartVariable chartValueVariable = ActivityReportChart.VariableForId(chartNode.GetAttribute(xmlTags.type));
                ActivityReportChart.IChartVariable chartByVariable = ActivityReportChart.VariableForId(chartNode.GetAttribute(xmlTags.groupBy));
                // The three settings are applied together or not at all. For example, a known
                // style with an unknown type id leaves the type, by-variable and secondaries at
                // their defaults, so old and new values are never mixed.
                if (chartType != ActivityReportChart.ChartTypes.None && chartValueVariable != null && chartByVariable != null)
                {
                    report.chartType = chartType;
                    report.chartValueVariable = chartValueVariable;
                    report.chartByVariable = chartByVariable;
                    report.chartSecondaryVariables.Clear();

                    // The path is relative to the report node, so it names the Chart element
                    // again.
                    XmlNodeList secondaryNodes = node.SelectNodes("ns:" + xmlTags.Chart + "/ns:" + xmlTags.Secondary, nsmgr);
                    ActivityReportChart.IChartVariable secondaryVariable;
                    foreach (XmlElement secondary in secondaryNodes)
                    {
                        secondaryVariable = ActivityReportChart.VariableForId(secondary.GetAttribute(xmlTags.type));
                        // Unknown ids are skipped, so two Secondary elements where only one id is
                        // recognized give a one-item list.
                        if (secondaryVariable != null)
                            report.chartSecondaryVariables.Add(secondaryVariable);
                    }
                }
            }
            catch (System.Exception) { }

            return report;
        }

        /// <summary>
        /// Writes out the report as XML
        /// </summary>
        public static void WriteXml(ActivityReport report, XmlDocument xmlDoc, XmlElement node)
        {
            // The name goes on the passed element itself, and the sections below are appended as
            // its children.
            node.SetAttribute(xmlTags.name, report.Name);

            // Write out the filter
            XmlElement filterNode = xmlDoc.CreateElement(xmlTags.Filter);
            // Attached first and then filled by ActivityFilter.WriteXml, giving the Filter child
            // that ReadXml selects.
            node.AppendChild(filterNode);
            ActivityFilter.WriteXml(report.filter, xmlDoc, filterNode);

            // Write out the list stuff
            XmlElement listNode = xmlDoc.CreateElement(xmlTags.ListOptions);
            node.AppendChild(listNode);
            listNode.SetAttribute(xmlTags.groupBy, report.ListGroupBy.ToString());

            // Write out the chart stuff
            XmlElement chartNode = xmlDoc.CreateElement(xmlTags.Chart);
            node.AppendChild(chartNode);
            // The style is written as the enum name so ReadEnumAttrib can parse it back; type and
            // groupBy hold variable ids that VariableForId resolves on reading.
            chartNode.SetAttribute(xmlTags.style, report.ChartType.ToString());
            chartNode.SetAttribute(xmlTags.type, report.ChartValueVariable.Id);
            chartNode.SetAttribute(xmlTags.groupBy, report.ChartByVariable.Id);
            // Writes one Secondary child per variable in list order, and ReadXml restores them in
            // the same document order.
            foreach (ActivityReportChart.IChartVariable secondaryVariable in report.ChartSecondaryVariables)
            {
                XmlElement secondaryNode = xmlDoc.CreateElement(xmlTags.Secondary);
                chartNode.AppendChild(secondaryNode);
                secondaryNode.SetAttribute(xmlTags.type, secondaryVariable.Id);
            }
        }

        #endregion
    }
}
