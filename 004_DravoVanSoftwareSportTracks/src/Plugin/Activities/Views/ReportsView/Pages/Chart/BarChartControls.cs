/*
 * A WinForms control strip lets the user pick a bar chart's data provider and its grouping key
 * through two menu buttons. Setting Logbook, Data, GroupBy or DataAvailable calls RefreshControls,
 * which rebuilds the grouping choices, resizes both button columns and updates the button
 * captions. The grouping choices are the fixed activity groupings plus entries for each zone list
 * of the logbook. A menu choice goes back through the Data or GroupBy setter, so DataChanged or
 * GroupByChanged is raised only when the value really changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using DravoVanSoftware.SportTracks.Data;
using static DravoVanSoftware.SportTracks.Data.GroupedActivities;
using DravoVanSoftware.SportTracks.UI;
using Button = DravoVanSoftware.Common.Visuals.Button;
using ActivityGroupBy = DravoVanSoftware.SportTracks.Data.GroupedActivities.GroupBy;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Pages.Chart
{
	public class BarChartControls : ChartControlsBase
	{
		/// <summary>
		/// The three collections are created before InitializeComponent and RefreshControls because
		/// RefreshControls reads them. The logbook is still null here, so the first refresh lists
		/// only the eleven fixed groupings.
		/// </summary>
		public BarChartControls()
		{
			dataAvailable = new List<IActivityReportChartDataProvider>();
			groupByAvailable = new List<string>();
			groupByLookup = new Dictionary<string, GroupByInfo>();

			InitializeComponent();

			groupByButton.LeftImage = CommonResources.Images.Hierarchy16;

			dataButton.Click += new EventHandler(OnDataButtonClick);
			groupByButton.Click += new EventHandler(OnGroupByButtonClick);

			RefreshControls();

			// Removes the zone handlers on disposal so the logbook's collections stop holding
			// delegates to this control after it is gone.
			Disposed += delegate
			{
				if (logbook != null)
				{
					logbook.ClimbZones.CollectionChanged -= new NotifyCollectionChangedEventHandler<IZoneCategory>(OnLogbookZonesCollectionChanged);
					logbook.SpeedZones.CollectionChanged -= new NotifyCollectionChangedEventHandler<IZoneCategory>(OnLogbookZonesCollectionChanged);
					logbook.HeartRateZones.CollectionChanged -= new NotifyCollectionChangedEventHandler<IZoneCategory>(OnLogbookZonesCollectionChanged);
					logbook.CadenceZones.CollectionChanged -= new NotifyCollectionChangedEventHandler<IZoneCategory>(OnLogbookZonesCollectionChanged);
					logbook.PowerZones.CollectionChanged -= new NotifyCollectionChangedEventHandler<IZoneCategory>(OnLogbookZonesCollectionChanged);
				}
			};
		}

		public override void UICultureChanged(System.Globalization.CultureInfo culture)
		{
			base.UICultureChanged(culture);

			dataLabel.Text = CommonResources.Text.LabelData + ":";
		}

		public override void ThemeChanged(ITheme visualTheme)
		{
			base.ThemeChanged(visualTheme);

			dataLabel.ForeColor = visualTheme.ControlText;
		}

		/// <summary>
		/// Handlers are removed from the old logbook before the new one is stored, so assigning the
		/// same logbook twice leaves one subscription per collection, not two. Assigning null drops
		/// all zone groupings at the next refresh.
		/// </summary>
		internal ILogbook Logbook
		{
			set
			{
				if (logbook != null)
				{
					logbook.ClimbZones.CollectionChanged -= new NotifyCollectionChangedEventHandler<IZoneCategory>(OnLogbookZonesCollectionChanged);
					logbook.SpeedZones.CollectionChanged -= new NotifyCollectionChangedEventHandler<IZoneCategory>(OnLogbookZonesCollectionChanged);
					logbook.HeartRateZones.CollectionChanged -= new NotifyCollectionChangedEventHandler<IZoneCategory>(OnLogbookZonesCollectionChanged);
					logbook.CadenceZones.CollectionChanged -= new NotifyCollectionChangedEventHandler<IZoneCategory>(OnLogbookZonesCollectionChanged);
					logbook.PowerZones.CollectionChanged -= new NotifyCollectionChangedEventHandler<IZoneCategory>(OnLogbookZonesCollectionChanged);
				}
				logbook = value;
				if (logbook != null)
				{
					logbook.ClimbZones.CollectionChanged += new NotifyCollectionChangedEventHandler<IZoneCategory>(OnLogbookZonesCollectionChanged);
					logbook.SpeedZones.CollectionChanged += new NotifyCollectionChangedEventHandler<IZoneCategory>(OnLogbookZonesCollectionChanged);
					logbook.HeartRateZones.CollectionChanged += new NotifyCollectionChangedEventHandler<IZoneCategory>(OnLogbookZonesCollectionChanged);
					logbook.CadenceZones.CollectionChanged += new NotifyCollectionChangedEventHandler<IZoneCategory>(OnLogbookZonesCollectionChanged);
					logbook.PowerZones.CollectionChanged += new NotifyCollectionChangedEventHandler<IZoneCategory>(OnLogbookZonesCollectionChanged);
				}
				RefreshControls();
			}
		}

		internal IActivityReportChartDataProvider Data
		{
			get
			{
				return data;
			}
			set
			{
				// The comparison is by reference, so choosing the provider that is already
				// selected raises no DataChanged.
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
			get
			{
				return groupBy;
			}
			set
			{
				// Strings compare by value, so reselecting the same key, e.g. "Month", neither
				// refreshes nor raises GroupByChanged.
				if (groupBy == value)
				{
					return;
				}

				groupBy = value;
				RefreshControls();

				if (GroupByChanged != null)
				{
					GroupByChanged(this, new EventArgs());
				}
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

		/// <summary>
		/// The order matters: the group-by column width is measured from groupByLookup, and the
		/// caption is resolved against it, so the list must be rebuilt first.
		/// </summary>
		protected override void RefreshControls()
		{
			if (IsDisposed)
			{
				return;
			}

			RefreshDataButtonWidth();
			RefreshGroupByAvailable();
			RefreshGroupByButtonWidth();

			dataButton.Text = data != null ? data.FullName : "";
			GroupByInfo groupByInfo = EffectiveGroupByInfo(groupBy);
			// An unknown key that has no matching prefix leaves the button caption empty.
			groupByButton.Text = (groupByInfo != null) ? groupByInfo.ButtonText : "";
		}

		private void RefreshDataButtonWidth()
		{
			// The button's column (1 for data, per InitializeComponent) has an absolute width,
			// which is replaced on every refresh.
			tableLayoutPanel.ColumnStyles[tableLayoutPanel.GetColumn(dataButton)].Width =
				CalculateButtonWidth(dataButton, dataAvailable);
		}

		private void RefreshGroupByAvailable()
		{
			// The list is rebuilt from scratch each time. Clearing first is required because
			// Dictionary.Add in AddGroupByAvailable throws on a key that is already present.
			groupByAvailable.Clear();
			groupByLookup.Clear();

			AddGroupByAvailable(ActivityGroupBy.None.ToString(), new GroupByInfo(ActivityGroupBy.None.ToString(), CommonResources.Text.LabelActivity, false));
			AddGroupByAvailable(ActivityGroupBy.Day.ToString(), new GroupByInfo(ActivityGroupBy.Day.ToString(), CommonResources.Text.LabelDay, true));
			AddGroupByAvailable(ActivityGroupBy.Week.ToString(), new GroupByInfo(ActivityGroupBy.Week.ToString(), CommonResources.Text.LabelWeek, true));
			AddGroupByAvailable(ActivityGroupBy.Month.ToString(), new GroupByInfo(ActivityGroupBy.Month.ToString(), CommonResources.Text.LabelMonth, true));
			AddGroupByAvailable(ActivityGroupBy.YearMonth.ToString(), new GroupByInfo(ActivityGroupBy.YearMonth.ToString(), CommonResources.Text.LabelYear, true));
			AddGroupByAvailable(ActivityGroupBy.TimeOfDay.ToString(), new GroupByInfo(ActivityGroupBy.TimeOfDay.ToString(), CommonResources.Text.LabelTimeOfDay, true));
			AddGroupByAvailable(ActivityGroupBy.DayOfWeek.ToString(), new GroupByInfo(ActivityGroupBy.DayOfWeek.ToString(), CommonResources.Text.LabelDayOfWeek, true));
			AddGroupByAvailable(ActivityGroupBy.LocationList.ToString(), new GroupByInfo(ActivityGroupBy.LocationList.ToString(), CommonResources.Text.LabelLocation, false));
			AddGroupByAvailable(ActivityGroupBy.CategoryList.ToString(), new GroupByInfo(ActivityGroupBy.CategoryList.ToString(), CommonResources.Text.LabelCategory, false));
			AddGroupByAvailable(ActivityGroupBy.TotalTime.ToString(), new GroupByInfo(ActivityGroupBy.TotalTime.ToString(), CommonResources.Text.LabelTotalTime, false));
			AddGroupByAvailable(ActivityGroupBy.TotalDistance.ToString(), new GroupByInfo(ActivityGroupBy.TotalDistance.ToString(), CommonResources.Text.LabelTotalDistance, false));

			// Zone groupings are added only when a logbook is set, in this order: speed, climb,
			// heart rate, cadence, power.
			if (logbook != null)
			{
				AddZoneGroupByAvailable(logbook.SpeedZones,
										ZoneGroupBy.Speed,
										Properties.Resources.UI_Views_Categories_Page_SpeedZonesPage_Title);
				AddZoneGroupByAvailable(logbook.ClimbZones,
					ZoneGroupBy.Climb,
					Properties.Resources.UI_Views_Categories_Page_ClimbZonesPage_Title);
				AddZoneGroupByAvailable(logbook.HeartRateZones,
					ZoneGroupBy.HeartRate,
					Properties.Resources.UI_Views_Categories_Page_HeartRateZonesPage_Title);
				AddZoneGroupByAvailable(logbook.CadenceZones,
					ZoneGroupBy.Cadence,
					Properties.Resources.UI_Views_Categories_Page_CadenceZonesPage_Title);
				AddZoneGroupByAvailable(logbook.PowerZones,
					ZoneGroupBy.Power,
					Properties.Resources.UI_Views_Categories_Page_PowerZonesPage_Title);
			}
		}

		private void RefreshGroupByButtonWidth()
		{
			tableLayoutPanel.ColumnStyles[tableLayoutPanel.GetColumn(groupByButton)].Width =
				CalculateButtonWidth(groupByButton, groupByLookup.Values);
		}

		private void OnDataButtonClick(object sender, EventArgs e)
		{
			OpenDataProviderMenu(dataButton, data, dataAvailable, delegate(IActivityReportChartDataProvider selected)
			{
				Data = selected;
			});
		}

		private void OnGroupByButtonClick(object sender, EventArgs e)
		{
			// Resolves the current key, or its zone family prefix, into the entry passed to
			// OpenGroupByMenu together with the ordered keys and the lookup.
			GroupByInfo info = EffectiveGroupByInfo(groupBy);
			if (groupByLookup.ContainsKey(groupBy))
			{
				info = groupByLookup[groupBy];
			}
			OpenGroupByMenu<string>(groupByButton, info, groupByAvailable, groupByLookup, delegate(string selected)
			{
				// Routing the choice through the setter gives the same refresh and event as a
				// programmatic change.
				GroupBy = selected;
			});
		}

		/// <summary>
		/// Any change to a zone list can change the keys. For example, adding a second heart rate
		/// category turns "HeartRate" into "HeartRate.0" and "HeartRate.1".
		/// </summary>
		private void OnLogbookZonesCollectionChanged(object sender, NotifyCollectionChangedEventArgs<IZoneCategory> e)
		{
			RefreshControls();
		}

		/// <summary>
		/// The list keeps menu order and the dictionary gives lookup by key, so both must be
		/// updated together.
		/// </summary>
		private void AddGroupByAvailable(string groupBy, GroupByInfo info)
		{
			groupByAvailable.Add(groupBy);
			groupByLookup.Add(groupBy, info);
		}

		/// <summary>
		/// One category gives a bare key such as "Speed". Two or more give indexed keys "Speed.0",
		/// "Speed.1" with the category name and the zone title. An empty list takes the loop branch
		/// and adds nothing.
		/// </summary>
		private void AddZoneGroupByAvailable(IZoneCategoryList categories, ZoneGroupBy zoneGroupBy, string zoneName)
		{
			if (categories.Count == 1)
			{
				string groupBy = zoneGroupBy.ToString();
				AddGroupByAvailable(groupBy, new GroupByInfo(groupBy, zoneName, true));
			}
			else
			{
				int index = 0;
				foreach (IZoneCategory category in categories)
				{
					string groupBy = zoneGroupBy.ToString() + "." + index.ToString();
					AddGroupByAvailable(groupBy, new GroupByInfo(groupBy, category.Name, zoneName, true));
					index++;
				}
			}
		}

		/// <summary>
		/// Tries the exact key first, then the text before the first dot. For example, a stored
		/// "HeartRate.2" with only one heart rate category left resolves to the "HeartRate" entry.
		/// A stored "HeartRate" while several categories exist has no dot, so it finds nothing and
		/// returns null.
		/// </summary>
		private GroupByInfo EffectiveGroupByInfo(string by)
		{
			if (groupByLookup.ContainsKey(by))
			{
				return groupByLookup[by];
			}
			if (by != null)
			{
				string[] pieces = by.Split('.');
				if ((pieces.Length > 1) && groupByLookup.ContainsKey(pieces[0]))
				{
					return groupByLookup[pieces[0]];
				}
			}
			return null;
		}

		#region Disposing

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Column 0 sizes to the label. Columns 1 and 2 start at an absolute 100 that
		/// RefreshControls later overwrites. Column 3 takes the remaining width.
		/// </summary>
		private void InitializeComponent()
		{
			tableLayoutPanel = new TableLayoutPanel();
			dataButton = new Button();
			dataLabel = new Label();
			groupByButton = new Button();
			tableLayoutPanel.SuspendLayout();
			SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			tableLayoutPanel.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left)
				| AnchorStyles.Right);
			tableLayoutPanel.ColumnCount = 4;
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100F));
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100F));
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tableLayoutPanel.Controls.Add(dataButton, 1, 0);
			tableLayoutPanel.Controls.Add(dataLabel, 0, 0);
			tableLayoutPanel.Controls.Add(groupByButton, 2, 0);
			tableLayoutPanel.Location = new Point(3, 5);
			tableLayoutPanel.Margin = new Padding(3, 5, 4, 3);
			tableLayoutPanel.Name = "tableLayoutPanel";
			tableLayoutPanel.RowCount = 1;
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			tableLayoutPanel.Size = new Size(594, 21);
			tableLayoutPanel.TabIndex = 0;
			// 
			// dataButton
			// 
			dataButton.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
				| AnchorStyles.Left)
				| AnchorStyles.Right));
			dataButton.BackColor = Color.Transparent;
			dataButton.BorderColor = Color.FromArgb(100, 40, 50, 120);
			dataButton.CenterImage = null;
			dataButton.DialogResult = DialogResult.None;
			dataButton.HyperlinkStyle = false;
			dataButton.ImageMargin = 2;
			dataButton.LeftImage = null;
			dataButton.Location = new Point(36, 0);
			dataButton.Margin = new Padding(0, 0, 2, 0);
			dataButton.Name = "dataButton";
			dataButton.PushStyle = true;
			dataButton.RightImage = DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
			dataButton.Size = new Size(98, 21);
			dataButton.TabIndex = 2;
			dataButton.TextAlign = StringAlignment.Near;
			dataButton.TextLeftMargin = 2;
			dataButton.TextRightMargin = 2;
			// 
			// dataLabel
			// 
			dataLabel.AutoSize = true;
			dataLabel.Location = new Point(0, 3);
			dataLabel.Margin = new Padding(0, 3, 3, 4);
			dataLabel.Name = "dataLabel";
			dataLabel.Size = new Size(33, 13);
			dataLabel.TabIndex = 0;
			dataLabel.Text = "Data:";
			// 
			// groupByButton
			// 
			groupByButton.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
				| AnchorStyles.Left)
				| AnchorStyles.Right));
			groupByButton.BackColor = Color.Transparent;
			groupByButton.BorderColor = Color.FromArgb(100, 40, 50, 120);
			groupByButton.CenterImage = null;
			groupByButton.DialogResult = DialogResult.None;
			groupByButton.HyperlinkStyle = false;
			groupByButton.ImageMargin = 2;
			groupByButton.LeftImage = null;
			groupByButton.Location = new Point(136, 0);
			groupByButton.Margin = new Padding(0, 0, 2, 0);
			groupByButton.Name = "groupByButton";
			groupByButton.PushStyle = true;
			groupByButton.RightImage = DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
			groupByButton.Size = new Size(98, 21);
			groupByButton.TabIndex = 1;
			groupByButton.TextAlign = StringAlignment.Near;
			groupByButton.TextLeftMargin = 2;
			groupByButton.TextRightMargin = 2;
			// 
			// BarChartControls
			// 
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(tableLayoutPanel);
			Margin = new Padding(0);
			Name = "BarChartControls";
			Size = new Size(600, 30);
			tableLayoutPanel.ResumeLayout(false);
			tableLayoutPanel.PerformLayout();
			ResumeLayout(false);
		}

		#endregion

		private IContainer components;
		private TableLayoutPanel tableLayoutPanel;
		private Label dataLabel;
		private Button groupByButton;
		private Button dataButton;

		private ILogbook logbook;
		/// <summary>
		/// Defaults until a caller assigns otherwise: a total-distance provider for bar series,
		/// grouped by month.
		/// </summary>
		private IActivityReportChartDataProvider data = new SportTracks.UI.Controls.Chart.ActivityReportChartDataProviders.TotalDistance(ChartDataSeriesType.Bar);
		private string groupBy = ActivityGroupBy.Month.ToString();
		/// <summary>
		/// Replaced wholesale by the DataAvailable setter and used only to size the data button and
		/// fill its menu.
		/// </summary>
		private IList<IActivityReportChartDataProvider> dataAvailable;
		/// <summary>
		/// Ordered group-by keys shown in the menu. They must match groupByLookup's keys one to
		/// one, since RefreshGroupByAvailable rebuilds both together.
		/// </summary>
		private IList<string> groupByAvailable;
		private IDictionary<string, GroupByInfo> groupByLookup;
	}
}
