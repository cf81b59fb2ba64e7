/*
 * Builds a small Windows Forms toolbar for a pie chart report that picks which data provider to
 * chart and how to group activities. Setting Logbook, Data, GroupBy or DataAvailable each rebuilds
 * the group-by options, button widths and button texts through RefreshControls. Group-by options
 * combine six fixed kinds with entries derived from the logbook's speed, climb, heart rate,
 * cadence and power zone categories. Changes to any of those zone collections also trigger a
 * refresh. The menus are opened through base-class helpers whose callbacks write the choice back
 * through the Data and GroupBy setters, so the change events fire from one place.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.SportTracks.Data.GroupedActivities;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using static DravoVanSoftware.SportTracks.UI.Controls.Chart.ActivityReportChartDataProviders;
using GroupByKind = DravoVanSoftware.SportTracks.Data.GroupedActivities.GroupBy;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Pages.Chart
{
  public partial class PieChartControls : ChartControlsBase
  {
    public PieChartControls()
    {
      InitializeComponent();

      groupByButton.LeftImage = CommonResources.Images.Hierarchy16;

      // Hook up events.
      dataButton.Click += OnDataButtonClick;
      groupByButton.Click += OnGroupByButtonClick;

      // Runs before any logbook is set, so the first state shows the default TotalDistance
      // provider and CategoryList grouping against only the fixed group-by kinds.
      RefreshControls();

      // Detaches from the zone collections so the logbook's collections no longer hold references
      // to this disposed control's handler.
      Disposed += delegate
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
      dataLabel.Text = CommonResources.Text.LabelData + ":";
    }
    public override void ThemeChanged(ITheme visualTheme)
    {
      base.ThemeChanged(visualTheme);
      dataLabel.ForeColor = visualTheme.ControlText;
    }

    internal ILogbook Logbook
    {
      set
      {
        // The old logbook is unhooked before replacement; otherwise its zone edits would keep
        // refreshing this control after a swap.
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
        // Refreshes even for null, which drops all zone-based group-by entries.
        RefreshControls();
      }
    }

    internal IActivityReportChartDataProvider Data
    {
      get { return data; }
      set
      {
        // Reselecting the current provider returns early, so DataChanged is raised only on a real
        // change.
        if (data == value) return;
        data = value;
        RefreshControls();
        if (DataChanged != null)
          DataChanged(this, new EventArgs());
      }
    }
    internal string GroupBy
    {
      get { return groupBy; }
      set
      {
        // Compared by string value, so setting the same key again raises no GroupByChanged.
        if (groupBy == value) return;
        groupBy = value;
        RefreshControls();
        if (GroupByChanged != null)
          GroupByChanged(this, new EventArgs());
      }
    }

    internal IList<IActivityReportChartDataProvider> DataAvailable
    {
      set
      {
        dataAvailable = value;
        RefreshControls();
      }
    }
    public event EventHandler DataChanged;
    public event EventHandler GroupByChanged;

    protected override void RefreshControls()
    {
      // Guards against zone-collection or setter calls arriving after the child controls are
      // disposed.
      if (IsDisposed) return;

      RefreshDataButtonWidth();
      // The group-by list is rebuilt before its width is measured and before the button text is
      // resolved, so both use the current zones.
      RefreshGroupByAvailable();
      RefreshGroupByButtonWidth();

      dataButton.Text = data != null ? data.FullName : "";
      // The text can be blank when the stored key no longer matches any option or its base kind.
      GroupByInfo info = EffectiveGroupByInfo(groupBy);
      groupByButton.Text = info != null ? info.ButtonText : "";
    }
    private void RefreshDataButtonWidth()
    {
      // The data button's column is resized to the width CalculateButtonWidth returns for the
      // available providers.
      tableLayoutPanel.ColumnStyles[tableLayoutPanel.GetColumn(dataButton)].Width = CalculateButtonWidth(dataButton, dataAvailable);
    }
    private void RefreshGroupByAvailable()
    {
      // Both collections are cleared first because Dictionary.Add throws on a duplicate key when
      // refreshes repeat.
      groupByAvailable.Clear();
      groupByLookup.Clear();

      AddGroupByAvailable(GroupByKind.TimeOfDay.ToString(), new GroupByInfo(GroupByKind.TimeOfDay.ToString(), CommonResources.Text.LabelTimeOfDay, true));
      AddGroupByAvailable(GroupByKind.DayOfWeek.ToString(), new GroupByInfo(GroupByKind.DayOfWeek.ToString(), CommonResources.Text.LabelDayOfWeek, true));
      AddGroupByAvailable(GroupByKind.LocationList.ToString(), new GroupByInfo(GroupByKind.LocationList.ToString(), CommonResources.Text.LabelLocation, false));
      AddGroupByAvailable(GroupByKind.CategoryList.ToString(), new GroupByInfo(GroupByKind.CategoryList.ToString(), CommonResources.Text.LabelCategory, false));
      AddGroupByAvailable(GroupByKind.TotalTime.ToString(), new GroupByInfo(GroupByKind.TotalTime.ToString(), CommonResources.Text.LabelTotalTime, false));
      AddGroupByAvailable(GroupByKind.TotalDistance.ToString(), new GroupByInfo(GroupByKind.TotalDistance.ToString(), CommonResources.Text.LabelTotalDistance, false));
      // Without a logbook only the six fixed kinds are offered.
      if (logbook != null)
      {
        AddZoneGroupByAvailable(logbook.SpeedZones, ZoneGroupBy.Speed, Resources.UI_Views_Categories_Page_SpeedZonesPage_Title);
        AddZoneGroupByAvailable(logbook.ClimbZones, ZoneGroupBy.Climb, Resources.UI_Views_Categories_Page_ClimbZonesPage_Title);
        AddZoneGroupByAvailable(logbook.HeartRateZones, ZoneGroupBy.HeartRate, Resources.UI_Views_Categories_Page_HeartRateZonesPage_Title);
        AddZoneGroupByAvailable(logbook.CadenceZones, ZoneGroupBy.Cadence, Resources.UI_Views_Categories_Page_CadenceZonesPage_Title);
        AddZoneGroupByAvailable(logbook.PowerZones, ZoneGroupBy.Power, Resources.UI_Views_Categories_Page_PowerZonesPage_Title);
      }
    }
    private void RefreshGroupByButtonWidth()
    {
      tableLayoutPanel.ColumnStyles[tableLayoutPanel.GetColumn(groupByButton)].Width = CalculateButtonWidth(groupByButton, groupByLookup.Values);
    }

    private void OnDataButtonClick(object sender, EventArgs e)
    {
      OpenDataProviderMenu(dataButton, data, dataAvailable, delegate(IActivityReportChartDataProvider selected) { Data = selected; });
    }
    private void OnGroupByButtonClick(object sender, EventArgs e)
    {
      // Resolves the highlighted entry for the menu: the exact key's entry, or the base kind's
      // entry when the stored key is a stale "Kind.n" form.
      GroupByInfo selectedInfo = EffectiveGroupByInfo(groupBy);
      if (groupByLookup.ContainsKey(groupBy))
        selectedInfo = groupByLookup[groupBy];
      OpenGroupByMenu(groupByButton, selectedInfo, groupByAvailable, groupByLookup, delegate(string selected) { GroupBy = selected; });
    }

    /// <summary>
    /// Any added, removed or changed zone category rebuilds the whole toolbar, since it changes
    /// which zone keys exist.
    /// </summary>
    private void OnLogbookZonesCollectionChanged(object sender, NotifyCollectionChangedEventArgs<IZoneCategory> e)
    {
      RefreshControls();
    }

    private void AddGroupByAvailable(string groupBy, GroupByInfo info)
    {
      // The list keeps menu order while the dictionary maps each key to its display info; both
      // must stay in step.
      groupByAvailable.Add(groupBy);
      groupByLookup.Add(groupBy, info);
    }
    private void AddZoneGroupByAvailable(IZoneCategoryList categories, ZoneGroupBy zoneGroupBy, string zoneName)
    {
      string name;

      // One category gives the bare key, e.g. "Speed", labelled with the page title alone. Several
      // give indexed keys "Speed.0", "Speed.1", each labelled with the category name and the page
      // title. An empty list adds nothing.
      if (categories.Count == 1)
      {
        name = zoneGroupBy.ToString();
        AddGroupByAvailable(name, new GroupByInfo(name, zoneName, true));
        return;
      }

      int index = 0;
      foreach (IZoneCategory category in categories)
      {
        name = zoneGroupBy.ToString() + "." + index.ToString();
        AddGroupByAvailable(name, new GroupByInfo(name, category.Name, zoneName, true));
        index++;
      }
    }
    /// <summary>
    /// Tries the exact key, then the text before the first dot. For example, a stored "Speed.1"
    /// still resolves after the logbook shrinks to one speed category, because "Speed" then exists.
    /// A key with no match and no dot-separated match yields null.
    /// </summary>
    private GroupByInfo EffectiveGroupByInfo(string by)
    {
      if (groupByLookup.ContainsKey(by))
        return groupByLookup[by];
      if (by != null)
      {
        string[] split = by.Split('.');
        if (split.Length > 1)
        {
          if (groupByLookup.ContainsKey(split[0]))
            return groupByLookup[split[0]];
        }
      }
      return null;
    }

    protected override void Dispose(bool disposing)
    {
      // Releases designer-owned components before the base class disposes the child controls.
      if (disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    private void InitializeComponent()
    {
      this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.dataButton = new DravoVanSoftware.Common.Visuals.Button();
      this.dataLabel = new System.Windows.Forms.Label();
      this.groupByButton = new DravoVanSoftware.Common.Visuals.Button();
      this.tableLayoutPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // tableLayoutPanel
      // 
      this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.tableLayoutPanel.ColumnCount = 4;
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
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
      this.dataButton.TabIndex = 2;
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
      this.groupByButton.TabIndex = 1;
      this.groupByButton.TextAlign = System.Drawing.StringAlignment.Near;
      this.groupByButton.TextLeftMargin = 2;
      this.groupByButton.TextRightMargin = 2;
      // 
      // PieChartControls
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.tableLayoutPanel);
      this.Margin = new System.Windows.Forms.Padding(0);
      this.Name = "PieChartControls";
      this.Size = new System.Drawing.Size(600, 30);
      this.tableLayoutPanel.ResumeLayout(false);
      this.tableLayoutPanel.PerformLayout();
      this.ResumeLayout(false);

    }
    #endregion

    private System.ComponentModel.IContainer components;
    private TableLayoutPanel tableLayoutPanel;
    private System.Windows.Forms.Label dataLabel;
    private DravoVanSoftware.Common.Visuals.Button groupByButton;
    private DravoVanSoftware.Common.Visuals.Button dataButton;
    private ILogbook logbook;
    /// <summary>
    /// Defaults shown until Data is set; this instance need not appear in dataAvailable.
    /// </summary>
    private IActivityReportChartDataProvider data = new TotalDistance(ChartDataSeriesType.Bar);
    /// <summary>
    /// Keys are enum names or zone keys such as "HeartRate.2", matching the keys built in
    /// RefreshGroupByAvailable.
    /// </summary>
    private string groupBy = GroupByKind.CategoryList.ToString();
    private IList<IActivityReportChartDataProvider> dataAvailable = new List<IActivityReportChartDataProvider>();
    /// <summary>
    /// Ordered group-by keys as shown in the menu; rebuilt on every refresh.
    /// </summary>
    private IList<string> groupByAvailable = new List<string>();
    /// <summary>
    /// Maps each group-by key to the GroupByInfo supplying its button and menu text.
    /// </summary>
    private IDictionary<string, GroupByInfo> groupByLookup = new Dictionary<string, GroupByInfo>();
  }
}
