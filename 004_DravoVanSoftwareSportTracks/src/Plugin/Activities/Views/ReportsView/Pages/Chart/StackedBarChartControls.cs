/*
 * Builds the option bar above a stacked bar chart, with three drop-down buttons that choose the
 * data series, the grouping of bars and the stacking within each bar. Choices are stored as string
 * keys. RefreshControls rebuilds an ordered key list and a key-to-GroupByInfo dictionary for each
 * menu, resizes the button columns and resolves the button captions from the stored keys. Stack-by
 * choices include zone categories read from the logbook, so changes to any of its five zone
 * collections trigger a rebuild. The Data, GroupBy and StackBy setters raise a matching changed
 * event only when the value actually differs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using static DravoVanSoftware.SportTracks.Data.GroupedActivities;
using GroupByType = DravoVanSoftware.SportTracks.Data.GroupedActivities.GroupBy;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Pages.Chart
{
    public class StackedBarChartControls : ChartControlsBase
    {
        public StackedBarChartControls()
        {
            // The buttons must exist before their images and click handlers are set below. The
            // first RefreshControls call runs before any logbook is assigned, so no zone entries
            // exist yet and the default stack-by key resolves to an empty caption.
            InitializeComponent();
            groupByButton.LeftImage = CommonResources.Images.Hierarchy16;
            stackByButton.LeftImage = Properties.Resources.Image_16_BarStack;

            dataButton.Click += new EventHandler(OnDataButtonClick);
            groupByButton.Click += new EventHandler(OnGroupByButtonClick);
            stackByButton.Click += new EventHandler(OnStackByButtonClick);

            RefreshControls();
            // The logbook can outlive this control, so the handler is detached from the five zone
            // collections once the control is disposed.
            this.Disposed += delegate
            {
                if (logbook != null)
                {
                    logbook.ClimbZones.CollectionChanged -= OnLogbookZonesCollectionChanged;
                    logbook.SpeedZones.CollectionChanged -= OnLogbookZonesCollectionChanged;
                    logbook.HeartRateZones.CollectionChanged -= OnLogbookZonesCollectionChanged;
                    logbook.CadenceZones.CollectionChanged -= OnLogbookZonesCollectionChanged;
                    logbook.PowerZones.CollectionChanged -= OnLogbookZonesCollectionChanged;
                }
            };
        }

        public override void UICultureChanged(CultureInfo culture)
        {
            base.UICultureChanged(culture);
            // The base class does not set this label's text here, so it is rebuilt in the new
            // culture on every change.
            dataLabel.Text = CommonResources.Text.LabelData + ":";
        }

        public override void ThemeChanged(ITheme visualTheme)
        {
            base.ThemeChanged(visualTheme);
            dataLabel.ForeColor = visualTheme.ControlText;
        }

        /// <summary>
        /// Write-only. The handler is removed from the old logbook before the swap so that its zone
        /// edits stop refreshing this control. Assigning null leaves the stack-by menu with no zone
        /// entries.
        /// </summary>
        internal ILogbook Logbook
        {
            set
            {
                if (logbook != null)
                {
                    logbook.ClimbZones.CollectionChanged -= OnLogbookZonesCollectionChanged;
                    logbook.SpeedZones.CollectionChanged -= OnLogbookZonesCollectionChanged;
                    logbook.HeartRateZones.CollectionChanged -= OnLogbookZonesCollectionChanged;
                    logbook.CadenceZones.CollectionChanged -= OnLogbookZonesCollectionChanged;
                    logbook.PowerZones.CollectionChanged -= OnLogbookZonesCollectionChanged;
                }
                logbook = value;
                if (logbook != null)
                {
                    logbook.ClimbZones.CollectionChanged += OnLogbookZonesCollectionChanged;
                    logbook.SpeedZones.CollectionChanged += OnLogbookZonesCollectionChanged;
                    logbook.HeartRateZones.CollectionChanged += OnLogbookZonesCollectionChanged;
                    logbook.CadenceZones.CollectionChanged += OnLogbookZonesCollectionChanged;
                    logbook.PowerZones.CollectionChanged += OnLogbookZonesCollectionChanged;
                }
                // Stack-by options depend on the logbook's zone lists, so menus, widths and
                // captions are rebuilt after every assignment.
                RefreshControls();
            }
        }

        internal IActivityReportChartDataProvider Data
        {
            get { return data; }
            set
            {
                // Reference comparison: reselecting the current provider neither rebuilds the
                // controls nor raises DataChanged.
                if (data == value)
                {
                    return;
                }
                data = value;
                RefreshControls();
                if (DataChanged != null)
                {
                    DataChanged(this, new EventArgs());
                }
            }
        }

        internal string GroupBy
        {
            get { return groupBy; }
            set
            {
                if (groupBy == value)
                {
                    return;
                }
                // Any string is accepted, even a key missing from the menu; in that case the
                // caption is empty, because EffectiveGroupByInfo finds nothing.
                groupBy = value;
                RefreshControls();
                if (GroupByChanged != null)
                {
                    GroupByChanged(this, new EventArgs());
                }
            }
        }

        internal string StackBy
        {
            get { return stackBy; }
            set
            {
                if (stackBy == value)
                {
                    return;
                }
                stackBy = value;
                RefreshControls();
                if (StackByChanged != null)
                {
                    StackByChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Write-only and unchecked: each assignment rebuilds the controls but raises no event, and
        /// the current Data is kept even if it is absent from the new list.
        /// </summary>
        internal IList<IActivityReportChartDataProvider> DataAvailable
        {
            set
            {
                this.dataAvailable = value;
                RefreshControls();
            }
        }

        public event EventHandler DataChanged;
        public event EventHandler GroupByChanged;
        public event EventHandler StackByChanged;

        protected override void RefreshControls()
        {
            // A call can still arrive after disposal, for example from a property setter, and the
            // child controls must not be touched then.
            if (this.IsDisposed) return;

            // The order matters: both lookups are refilled before the width calculations that read
            // their values and before the caption lookups below.
            RefreshGroupByAvailable();
            RefreshStackByAvailable();
            RefreshDataButtonWidth();
            RefreshGroupByButtonWidth();
            RefreshStackByButtonWidth();

            dataButton.Text = data != null ? data.FullName : "";
            
            GroupByInfo groupByInfo = EffectiveGroupByInfo(groupByLookup, groupBy);
            groupByButton.Text = groupByInfo != null ? groupByInfo.ButtonText : "";

            GroupByInfo stackByInfo = EffectiveGroupByInfo(stackByLookup, stackBy);
            stackByButton.Text = stackByInfo != null ? stackByInfo.ButtonText : "";
        }

        /// <summary>
        /// Clearing first is needed because Dictionary.Add throws on a key that already exists. The
        /// list keeps the order in which the menu shows the entries.
        /// </summary>
        private void RefreshGroupByAvailable()
        {
            groupByAvailable.Clear();
            groupByLookup.Clear();
            AddGroupByAvailable(groupByAvailable, groupByLookup,
                GroupByType.Day.ToString(),
                new GroupByInfo(GroupByType.Day.ToString(), CommonResources.Text.LabelDay, true));
            AddGroupByAvailable(groupByAvailable, groupByLookup,
                GroupByType.Week.ToString(),
                new GroupByInfo(GroupByType.Week.ToString(), CommonResources.Text.LabelWeek, true));
            AddGroupByAvailable(groupByAvailable, groupByLookup,
                GroupByType.Month.ToString(),
                new GroupByInfo(GroupByType.Month.ToString(), CommonResources.Text.LabelMonth, true));
            AddGroupByAvailable(groupByAvailable, groupByLookup,
                GroupByType.YearMonth.ToString(),
                new GroupByInfo(GroupByType.YearMonth.ToString(), CommonResources.Text.LabelYear, true));
            AddGroupByAvailable(groupByAvailable, groupByLookup,
                GroupByType.TimeOfDay.ToString(),
                new GroupByInfo(GroupByType.TimeOfDay.ToString(), CommonResources.Text.LabelTimeOfDay, true));
            AddGroupByAvailable(groupByAvailable, groupByLookup,
                GroupByType.DayOfWeek.ToString(),
                new GroupByInfo(GroupByType.DayOfWeek.ToString(), CommonResources.Text.LabelDayOfWeek, true));
            AddGroupByAvailable(groupByAvailable, groupByLookup,
                GroupByType.LocationList.ToString(),
                new GroupByInfo(GroupByType.LocationList.ToString(), CommonResources.Text.LabelLocation, false));
            AddGroupByAvailable(groupByAvailable, groupByLookup,
                GroupByType.CategoryList.ToString(),
                new GroupByInfo(GroupByType.CategoryList.ToString(), CommonResources.Text.LabelCategory, false));
            AddGroupByAvailable(groupByAvailable, groupByLookup,
                GroupByType.TotalTime.ToString(),
                new GroupByInfo(GroupByType.TotalTime.ToString(), CommonResources.Text.LabelTotalTime, false));
            AddGroupByAvailable(groupByAvailable, groupByLookup,
                GroupByType.TotalDistance.ToString(),
                new GroupByInfo(GroupByType.TotalDistance.ToString(), CommonResources.Text.LabelTotalDistance, false));
        }

        /// <summary>
        /// Stack-by has no calendar period options, only the two cyclic ones, the list-based ones
        /// and the zone categories. The zone entries are appended only while a logbook is set.
        /// </summary>
        private void RefreshStackByAvailable()
        {
            stackByAvailable.Clear();
            stackByLookup.Clear();
            AddGroupByAvailable(stackByAvailable, stackByLookup,
                GroupByType.TimeOfDay.ToString(),
                new GroupByInfo(GroupByType.TimeOfDay.ToString(), CommonResources.Text.LabelTimeOfDay, true));
            AddGroupByAvailable(stackByAvailable, stackByLookup,
                GroupByType.DayOfWeek.ToString(),
                new GroupByInfo(GroupByType.DayOfWeek.ToString(), CommonResources.Text.LabelDayOfWeek, true));
            AddGroupByAvailable(stackByAvailable, stackByLookup,
                GroupByType.LocationList.ToString(),
                new GroupByInfo(GroupByType.LocationList.ToString(), CommonResources.Text.LabelLocation, false));
            AddGroupByAvailable(stackByAvailable, stackByLookup,
                GroupByType.CategoryList.ToString(),
                new GroupByInfo(GroupByType.CategoryList.ToString(), CommonResources.Text.LabelCategory, false));
            AddGroupByAvailable(stackByAvailable, stackByLookup,
                GroupByType.TotalTime.ToString(),
                new GroupByInfo(GroupByType.TotalTime.ToString(), CommonResources.Text.LabelTotalTime, false));
            AddGroupByAvailable(stackByAvailable, stackByLookup,
                GroupByType.TotalDistance.ToString(),
                new GroupByInfo(GroupByType.TotalDistance.ToString(), CommonResources.Text.LabelTotalDistance, false));
            if (logbook != null)
            {
                AddZoneGroupByAvailable(stackByAvailable, stackByLookup, logbook.SpeedZones,
                    ZoneGroupBy.Speed, Properties.Resources.UI_Views_Categories_Page_SpeedZonesPage_Title);
                AddZoneGroupByAvailable(stackByAvailable, stackByLookup, logbook.ClimbZones,
                    ZoneGroupBy.Climb, Properties.Resources.UI_Views_Categories_Page_ClimbZonesPage_Title);
                AddZoneGroupByAvailable(stackByAvailable, stackByLookup, logbook.HeartRateZones,
                    ZoneGroupBy.HeartRate, Properties.Resources.UI_Views_Categories_Page_HeartRateZonesPage_Title);
                AddZoneGroupByAvailable(stackByAvailable, stackByLookup, logbook.CadenceZones,
                    ZoneGroupBy.Cadence, Properties.Resources.UI_Views_Categories_Page_CadenceZonesPage_Title);
                AddZoneGroupByAvailable(stackByAvailable, stackByLookup, logbook.PowerZones,
                    ZoneGroupBy.Power, Properties.Resources.UI_Views_Categories_Page_PowerZonesPage_Title);
            }
        }

        private void RefreshDataButtonWidth()
        {
            // Each button's column is given the width that CalculateButtonWidth derives from the
            // full option set, replacing the designer's fixed 100 so that the column width follows
            // the option set rather than the current caption.
            tableLayoutPanel.ColumnStyles[tableLayoutPanel.GetColumn(dataButton)].Width = CalculateButtonWidth(dataButton, dataAvailable);
        }

        private void RefreshGroupByButtonWidth()
        {
            tableLayoutPanel.ColumnStyles[tableLayoutPanel.GetColumn(groupByButton)].Width = CalculateButtonWidth(groupByButton, groupByLookup.Values);
        }

        private void RefreshStackByButtonWidth()
        {
            tableLayoutPanel.ColumnStyles[tableLayoutPanel.GetColumn(stackByButton)].Width = CalculateButtonWidth(stackByButton, stackByLookup.Values);
        }

        private void OnDataButtonClick(object sender, EventArgs e)
        {
            OpenDataProviderMenu(dataButton, data, dataAvailable, delegate(IActivityReportChartDataProvider selected) { this.Data = selected; });
        }

        private void OnGroupByButtonClick(object sender, EventArgs e)
        {
            // The stored key may not exist literally. A key such as "HeartRate.0" falls back to
            // the "HeartRate" entry when the logbook has a single heart rate category, so the menu
            // still marks an entry.
            GroupByInfo selected = EffectiveGroupByInfo(groupByLookup, groupBy);
            if (groupByLookup.ContainsKey(groupBy))
            {
                selected = groupByLookup[groupBy];
            }
            // The callback goes through the property setter, so picking the current entry is a
            // no-op and any other choice rebuilds the controls and raises GroupByChanged.
            OpenGroupByMenu(groupByButton, selected, groupByAvailable, groupByLookup, delegate(string selectedGroupBy) { this.GroupBy = selectedGroupBy; });
        }

        private void OnStackByButtonClick(object sender, EventArgs e)
        {
            // Resolves the selection as for group-by: the exact key first, then the prefix before
            // the first dot.
            GroupByInfo selected = EffectiveGroupByInfo(stackByLookup, stackBy);
            if (stackByLookup.ContainsKey(stackBy))
            {
                selected = stackByLookup[stackBy];
            }
            OpenGroupByMenu(stackByButton, selected, stackByAvailable, stackByLookup, delegate(string selectedStackBy) { this.StackBy = selectedStackBy; });
        }

        /// <summary>
        /// Any add, remove or edit in a zone list can change the number and names of categories and
        /// therefore the stack-by keys, so everything is rebuilt.
        /// </summary>
        private void OnLogbookZonesCollectionChanged(object sender, NotifyCollectionChangedEventArgs<IZoneCategory> e)
        {
            RefreshControls();
        }

        /// <summary>
        /// Keeps the list and dictionary in step. A duplicate key throws from the dictionary after
        /// the list has already been appended to.
        /// </summary>
        private void AddGroupByAvailable(IList<string> available, IDictionary<string, GroupByInfo> lookup, string groupBy, GroupByInfo info)
        {
            available.Add(groupBy);
            lookup.Add(groupBy, info);
        }

        /// <summary>
        /// Key naming depends on the category count. With exactly one category the key is the bare
        /// name, such as "Power", labelled with the page title. With three categories the keys are
        /// "Power.0", "Power.1" and "Power.2", each carrying the category name plus the page title.
        /// With zero categories no entry is added.
        /// </summary>
        private void AddZoneGroupByAvailable(IList<string> available, IDictionary<string, GroupByInfo> lookup, IZoneCategoryList categories, ZoneGroupBy zoneGroupBy, string zoneName)
        {
            if (categories.Count == 1)
            {
                string zone = zoneGroupBy.ToString();
                AddGroupByAvailable(available, lookup, zone, new GroupByInfo(zone, zoneName, true));
                return;
            }

            int i = 0;
            foreach (IZoneCategory category in categories)
            {
                // The suffix is the category's position in the enumeration, so reordering or
                // removing categories changes which category a stored key such as "Speed.1" refers
                // to.
                string zone = zoneGroupBy.ToString() + "." + i.ToString();
                AddGroupByAvailable(available, lookup, zone, new GroupByInfo(zone, category.Name, zoneName, true));
                ++i;
            }
        }

        /// <summary>
        /// Resolves a stored key to its menu entry. An exact match wins. Otherwise a dotted key
        /// falls back to its first segment when that is registered. For example, "HeartRate.2" maps
        /// to "HeartRate" when only a single category entry exists. It returns null when neither
        /// matches, and the callers then show an empty caption.
        /// </summary>
        private GroupByInfo EffectiveGroupByInfo(IDictionary<string, GroupByInfo> lookup, string by)
        {
            if (lookup.ContainsKey(by))
            {
                return lookup[by];
            }
            if (by != null)
            {
                string[] split = by.Split('.');
                // A key without a dot gives a single segment and skips the fallback, so "Month"
                // resolves only by exact match.
                if (split.Length > 1 && lookup.ContainsKey(split[0]))
                {
                    return lookup[split[0]];
                }
            }
            return null;
        }

        /// <summary>
        /// The layout is one row of five columns: the auto-sized label, three fixed-width button
        /// columns that the width refresh methods resize, and a percent column that absorbs the
        /// remaining space.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.dataButton = new DravoVanSoftware.Common.Visuals.Button();
            this.dataLabel = new System.Windows.Forms.Label();
            this.groupByButton = new DravoVanSoftware.Common.Visuals.Button();
            this.stackByButton = new DravoVanSoftware.Common.Visuals.Button();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel.ColumnCount = 5;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.stackByButton, 3, 0);
            this.tableLayoutPanel.Controls.Add(this.dataButton, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.dataLabel, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.groupByButton, 2, 0);
            this.tableLayoutPanel.Location = new System.Drawing.Point(3, 5);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(3, 5, 4, 3);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 1;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(594, 21);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // dataButton
            // 
            this.dataButton.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataButton.BackColor = System.Drawing.Color.Transparent;
            this.dataButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.dataButton.CenterImage = null;
            this.dataButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.dataButton.HyperlinkStyle = false;
            this.dataButton.ImageMargin = 2;
            this.dataButton.LeftImage = null;
            this.dataButton.Location = new System.Drawing.Point(36, 0);
            this.dataButton.Margin = new System.Windows.Forms.Padding(0, 0, 2, 0);
            this.dataButton.Name = "dataButton";
            this.dataButton.PushStyle = true;
            this.dataButton.RightImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.dataButton.Size = new System.Drawing.Size(98, 21);
            this.dataButton.TabIndex = 1;
            this.dataButton.TextAlign = System.Drawing.StringAlignment.Near;
            this.dataButton.TextLeftMargin = 2;
            this.dataButton.TextRightMargin = 2;
            // 
            // dataLabel
            // 
            this.dataLabel.AutoSize = true;
            this.dataLabel.Location = new System.Drawing.Point(0, 3);
            this.dataLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 4);
            this.dataLabel.Name = "dataLabel";
            this.dataLabel.Size = new System.Drawing.Size(33, 13);
            this.dataLabel.TabIndex = 0;
            this.dataLabel.Text = "Data:";
            // 
            // groupByButton
            // 
            this.groupByButton.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupByButton.BackColor = System.Drawing.Color.Transparent;
            this.groupByButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.groupByButton.CenterImage = null;
            this.groupByButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.groupByButton.HyperlinkStyle = false;
            this.groupByButton.ImageMargin = 2;
            this.groupByButton.LeftImage = null;
            this.groupByButton.Location = new System.Drawing.Point(136, 0);
            this.groupByButton.Margin = new System.Windows.Forms.Padding(0, 0, 2, 0);
            this.groupByButton.Name = "groupByButton";
            this.groupByButton.PushStyle = true;
            this.groupByButton.RightImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.groupByButton.Size = new System.Drawing.Size(98, 21);
            this.groupByButton.TabIndex = 2;
            this.groupByButton.TextAlign = System.Drawing.StringAlignment.Near;
            this.groupByButton.TextLeftMargin = 2;
            this.groupByButton.TextRightMargin = 2;
            // 
            // stackByButton
            // 
            this.stackByButton.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.stackByButton.BackColor = System.Drawing.Color.Transparent;
            this.stackByButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.stackByButton.CenterImage = null;
            this.stackByButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.stackByButton.HyperlinkStyle = false;
            this.stackByButton.ImageMargin = 2;
            this.stackByButton.LeftImage = null;
            this.stackByButton.Location = new System.Drawing.Point(236, 0);
            this.stackByButton.Margin = new System.Windows.Forms.Padding(0, 0, 2, 0);
            this.stackByButton.Name = "stackByButton";
            this.stackByButton.PushStyle = true;
            this.stackByButton.RightImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.stackByButton.Size = new System.Drawing.Size(98, 21);
            this.stackByButton.TabIndex = 3;
            this.stackByButton.TextAlign = System.Drawing.StringAlignment.Near;
            this.stackByButton.TextLeftMargin = 2;
            this.stackByButton.TextRightMargin = 2;
            // 
            // StackedBarChartControls
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "StackedBarChartControls";
            this.Size = new System.Drawing.Size(600, 30);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Releases designer components when disposing, then lets the base class dispose the child
        /// controls. The Disposed handler attached in the constructor runs as part of this.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private ILogbook logbook;
        /// <summary>
        /// The defaults are a bar-type total distance series grouped by month and stacked by the
        /// first heart rate zone category.
        /// </summary>
        private IActivityReportChartDataProvider data = new UI.Controls.Chart.ActivityReportChartDataProviders.TotalDistance(ChartDataSeriesType.Bar);
        private string groupBy = GroupByType.Month.ToString();
        /// <summary>
        /// This "HeartRate.0" default matches a registered key only when the logbook has two or
        /// more heart rate categories. With exactly one category it resolves through the prefix
        /// fallback to "HeartRate".
        /// </summary>
        private string stackBy = ZoneGroupBy.HeartRate.ToString() + ".0";
        /// <summary>
        /// Starts empty rather than null, so the data button width can be computed before any list
        /// is assigned.
        /// </summary>
        private IList<IActivityReportChartDataProvider> dataAvailable = new List<IActivityReportChartDataProvider>();
        /// <summary>
        /// The menu order of group-by keys, rebuilt alongside groupByLookup on every refresh.
        /// </summary>
        private IList<string> groupByAvailable = new List<string>();
        /// <summary>
        /// Maps each group-by key to its entry. Its values supply the captions and the width
        /// calculation for the group-by button.
        /// </summary>
        private IDictionary<string, GroupByInfo> groupByLookup = new Dictionary<string, GroupByInfo>();
        /// <summary>
        /// The menu order of stack-by keys, including any zone keys taken from the logbook.
        /// </summary>
        private IList<string> stackByAvailable = new List<string>();
        /// <summary>
        /// Maps each stack-by key to its entry. It is emptied and refilled on every refresh, so
        /// zone keys follow the logbook's current categories.
        /// </summary>
        private IDictionary<string, GroupByInfo> stackByLookup = new Dictionary<string, GroupByInfo>();
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Label dataLabel;
        private DravoVanSoftware.Common.Visuals.Button groupByButton;
        private DravoVanSoftware.Common.Visuals.Button dataButton;
        private DravoVanSoftware.Common.Visuals.Button stackByButton;
    }
}
