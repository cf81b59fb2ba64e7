/*
 * Shows an activity's laps or splits in a list above a chart, and keeps the list, the chart and
 * the map's route selection on the same split. The split kind is stored in the application's
 * display options and the list filter in the page preferences; when either reports a change,
 * RefreshControls rebuilds the list, the buttons and the chart. Custom time laps and custom
 * distance markers are edited on the activity by the add, edit, remove, recalculate and
 * rest-toggle handlers. Each handler sets changingLapData, changes the laps or markers, clears
 * ActivityInfoCache for the activity, and refreshes once the flag is cleared. Selection moves from
 * list to chart and route, from chart to list and route, and from route to list and chart;
 * refreshingTreeSelection and refreshingRouteSelection stop each of these updates from echoing
 * back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Algorithm;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Pages {
   /// <summary>
   /// Detail page for one activity whose list shows a LapDetailInfo row per split and whose chart
   /// plots the same rows. Most handlers read SelectedActivity and return at once when it is null.
   /// </summary>
   internal class ActivitySplitsPage : ActivityDetailPage {
      /// <summary>
      /// Property names handed to SplitByAccessor and ListFilterAccessor together with this page as
      /// the model; each value equals the name of the page property it stands for, SplitType or
      /// SplitListFilterType.
      /// </summary>
      public class PropertyName {
         public const string SplitType = "SplitType";
         public const string SplitListFilterType = "SplitListFilterType";
      }

      private System.ComponentModel.IContainer components;
      private System.Windows.Forms.SplitContainer splitContainer;
      private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
      private System.Windows.Forms.Label showLabel;
      private DravoVanSoftware.Common.Visuals.Button splitByButton;
      private DravoVanSoftware.Common.Visuals.Button listFilterButton;
      private System.Windows.Forms.TableLayoutPanel buttonTableLayoutPanel;
      private DravoVanSoftware.Common.Visuals.Button removeSplitButton;
      private DravoVanSoftware.Common.Visuals.Button editSplitButton;
      private DravoVanSoftware.Common.Visuals.Button addSplitButton;
      private DravoVanSoftware.Common.Visuals.Button recalculateButton;
      private System.Windows.Forms.ToolTip toolTip;
      private LapDetailList lapList;
      private DravoVanSoftware.Common.Visuals.Panel chartPanel;
      private ChartPageBanner chartBanner;
      private System.Windows.Forms.TableLayoutPanel chartLayoutPanel;
      private ChartPageChartToolbar chartToolbar;
      private UI.Controls.Chart.ActivitySplitsChart chart;
      private ChartTypeBannerController<IActivitySplitsChartDataProvider> chartBannerController;
      /// <summary>
      /// Splits-page preferences supplied through the Preferences setter. Until that setter runs
      /// the field is null, so SplitListFilterType reads AllIntervals and ignores writes.
      /// </summary>
      private Plugin.Activities.Preferences.SplitsPagePreferences preferences;
      /// <summary>
      /// True while a handler rewrites activity laps or distance markers. RefreshControls returns
      /// at once while it is set, so a refresh reached in the middle of an edit is skipped. Each
      /// handler clears the flag in a finally block and then calls RefreshControls itself.
      /// </summary>
      private bool changingLapData;
      /// <summary>
      /// True while RefreshRouteSelectedDistances writes the route provider's selection, so that
      /// OnRouteSelectionChanged ignores the change this page caused.
      /// </summary>
      private bool refreshingRouteSelection;
      /// <summary>
      /// True while the page itself is moving the selection between list, chart and route.
      /// OnListSelectedItemsChanged and the route provider handler return early while it is set,
      /// which breaks the list–chart–route feedback loop.
      /// </summary>
      private bool refreshingTreeSelection;

      /// <summary>
      /// The constructor replaces this with the two menu accessors. RefreshControls passes them to
      /// ControlModelAccessors.UpdateControls so the split-by and filter buttons show the current
      /// values.
      /// </summary>
      protected IList<IControlModelAccessor> modelAccessors = new List<IControlModelAccessor>();
      /// <summary>
      /// Controls that ThemeChanged themes as one group. The chart parts are themed separately.
      /// </summary>
      protected IList<Control> allControls = new List<Control>();
      /// <summary>
      /// Route point last picked on the map, as a moving-track distance and a time, stored by
      /// OnRouteSelectionChanged. OnAddSplitButtonClick uses it to prefill the add dialogs. NaN and
      /// DateTime.MinValue mean no point; OnSelectedItemsChanged resets both when the activity
      /// changes.
      /// </summary>
      private float routeDistanceSelected = float.NaN;
      private DateTime routeTimeSelected = DateTime.MinValue;

      /// <summary>
      /// Disposes the designer container, which owns the tooltip, before the base control disposes
      /// its children.
      /// </summary>
      protected override void Dispose(bool disposing) {
         if (disposing && components != null) {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Builds the layout. A horizontal SplitContainer holds the list area in Panel1, which keeps
      /// its size when the page resizes and is at least 60 pixels high, above the chart area. The
      /// top row holds the Show label, the split-by and filter link buttons, and the icon buttons
      /// aligned to the right. The chart area stacks the banner, then the toolbar, then the chart.
      /// Layout stays suspended until every property is set.
      /// </summary>
      private void InitializeComponent() {
         components = new System.ComponentModel.Container();
         splitContainer = new System.Windows.Forms.SplitContainer();
         tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
         listFilterButton = new DravoVanSoftware.Common.Visuals.Button();
         showLabel = new System.Windows.Forms.Label();
         splitByButton = new DravoVanSoftware.Common.Visuals.Button();
         buttonTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
         editSplitButton = new DravoVanSoftware.Common.Visuals.Button();
         addSplitButton = new DravoVanSoftware.Common.Visuals.Button();
         recalculateButton = new DravoVanSoftware.Common.Visuals.Button();
         removeSplitButton = new DravoVanSoftware.Common.Visuals.Button();
         lapList = new LapDetailList();
         chartPanel = new DravoVanSoftware.Common.Visuals.Panel();
         chartLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
         chartBanner = new ChartPageBanner();
         toolTip = new System.Windows.Forms.ToolTip(components);
         chartToolbar = new ChartPageChartToolbar();
         chart = new UI.Controls.Chart.ActivitySplitsChart();
         splitContainer.Panel1.SuspendLayout();
         splitContainer.Panel2.SuspendLayout();
         splitContainer.SuspendLayout();
         tableLayoutPanel.SuspendLayout();
         buttonTableLayoutPanel.SuspendLayout();
         chartPanel.SuspendLayout();
         chartLayoutPanel.SuspendLayout();
         this.SuspendLayout();
         //
         // splitContainer
         //
         splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
         splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
         splitContainer.Location = new System.Drawing.Point(0, 0);
         splitContainer.Name = "splitContainer";
         splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
         splitContainer.Panel1.Controls.Add(tableLayoutPanel);
         splitContainer.Panel1MinSize = 60;
         splitContainer.Panel2.Controls.Add(chartPanel);
         splitContainer.Size = new System.Drawing.Size(400, 279);
         splitContainer.SplitterDistance = 128;
         splitContainer.SplitterWidth = 3;
         splitContainer.TabIndex = 0;
         //
         // tableLayoutPanel
         //
         tableLayoutPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
         tableLayoutPanel.ColumnCount = 4;
         tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 88f));
         tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
         tableLayoutPanel.Controls.Add(listFilterButton, 2, 0);
         tableLayoutPanel.Controls.Add(showLabel, 0, 0);
         tableLayoutPanel.Controls.Add(splitByButton, 1, 0);
         tableLayoutPanel.Controls.Add(buttonTableLayoutPanel, 3, 0);
         tableLayoutPanel.Controls.Add(lapList, 0, 1);
         tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
         tableLayoutPanel.Name = "tableLayoutPanel";
         tableLayoutPanel.RowCount = 2;
         tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
         tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
         tableLayoutPanel.Size = new System.Drawing.Size(400, 128);
         tableLayoutPanel.TabIndex = 0;
         //
         // listFilterButton
         //
         listFilterButton.AutoSize = true;
         listFilterButton.BackColor = System.Drawing.Color.Transparent;
         listFilterButton.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
         listFilterButton.CenterImage = null;
         listFilterButton.Cursor = System.Windows.Forms.Cursors.Hand;
         listFilterButton.DialogResult = System.Windows.Forms.DialogResult.None;
         listFilterButton.HyperlinkStyle = true;
         listFilterButton.ImageMargin = 2;
         listFilterButton.LeftImage = DravoVanSoftware.SportTracks.Properties.Resources.Image_16_Interval_Active;
         listFilterButton.Location = new System.Drawing.Point(191, 0);
         listFilterButton.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
         listFilterButton.Name = "listFilterButton";
         listFilterButton.PushStyle = true;
         listFilterButton.RightImage = DravoVanSoftware.SportTracks.Properties.Resources.Image_16_MenuCascadeArrowRight;
         listFilterButton.Size = new System.Drawing.Size(76, 19);
         listFilterButton.TabIndex = 2;
         listFilterButton.Text = "Active";
         listFilterButton.TextAlign = System.Drawing.StringAlignment.Near;
         listFilterButton.TextLeftMargin = 2;
         listFilterButton.TextRightMargin = 2;
         //
         // showLabel
         //
         showLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
         showLabel.Location = new System.Drawing.Point(0, 3);
         showLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
         showLabel.Name = "showLabel";
         showLabel.Size = new System.Drawing.Size(85, 14);
         showLabel.TabIndex = 0;
         showLabel.Text = "Show:";
         //
         // splitByButton
         //
         splitByButton.AutoSize = true;
         splitByButton.BackColor = System.Drawing.Color.Transparent;
         splitByButton.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
         splitByButton.CenterImage = null;
         splitByButton.Cursor = System.Windows.Forms.Cursors.Hand;
         splitByButton.DialogResult = System.Windows.Forms.DialogResult.None;
         splitByButton.HyperlinkStyle = true;
         splitByButton.ImageMargin = 2;
         splitByButton.LeftImage = null;
         splitByButton.Location = new System.Drawing.Point(88, 0);
         splitByButton.Margin = new System.Windows.Forms.Padding(0);
         splitByButton.Name = "splitByButton";
         splitByButton.PushStyle = true;
         splitByButton.RightImage = DravoVanSoftware.SportTracks.Properties.Resources.Image_16_MenuCascadeArrowRight;
         splitByButton.Size = new System.Drawing.Size(100, 19);
         splitByButton.TabIndex = 1;
         splitByButton.Text = "Recorded laps";
         splitByButton.TextAlign = System.Drawing.StringAlignment.Near;
         splitByButton.TextLeftMargin = 2;
         splitByButton.TextRightMargin = 2;
         //
         // buttonTableLayoutPanel
         //
         buttonTableLayoutPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
         buttonTableLayoutPanel.ColumnCount = 5;
         buttonTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
         buttonTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         buttonTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         buttonTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         buttonTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 24f));
         buttonTableLayoutPanel.Controls.Add(editSplitButton, 3, 0);
         buttonTableLayoutPanel.Controls.Add(addSplitButton, 2, 0);
         buttonTableLayoutPanel.Controls.Add(recalculateButton, 1, 0);
         buttonTableLayoutPanel.Controls.Add(removeSplitButton, 4, 0);
         buttonTableLayoutPanel.Location = new System.Drawing.Point(267, 0);
         buttonTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
         buttonTableLayoutPanel.Name = "buttonTableLayoutPanel";
         buttonTableLayoutPanel.RowCount = 1;
         buttonTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24f));
         buttonTableLayoutPanel.Size = new System.Drawing.Size(133, 21);
         buttonTableLayoutPanel.TabIndex = 3;
         //
         // editSplitButton
         //
         editSplitButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
         editSplitButton.BackColor = System.Drawing.Color.Transparent;
         editSplitButton.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
         editSplitButton.CenterImage = null;
         editSplitButton.DialogResult = System.Windows.Forms.DialogResult.None;
         editSplitButton.HyperlinkStyle = false;
         editSplitButton.ImageMargin = 2;
         editSplitButton.LeftImage = null;
         editSplitButton.Location = new System.Drawing.Point(88, 0);
         editSplitButton.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
         editSplitButton.Name = "editSplitButton";
         editSplitButton.PushStyle = true;
         editSplitButton.RightImage = null;
         editSplitButton.Size = new System.Drawing.Size(21, 21);
         editSplitButton.TabIndex = 5;
         editSplitButton.TextAlign = System.Drawing.StringAlignment.Center;
         editSplitButton.TextLeftMargin = 2;
         editSplitButton.TextRightMargin = 2;
         //
         // addSplitButton
         //
         addSplitButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
         addSplitButton.BackColor = System.Drawing.Color.Transparent;
         addSplitButton.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
         addSplitButton.CenterImage = null;
         addSplitButton.DialogResult = System.Windows.Forms.DialogResult.None;
         addSplitButton.HyperlinkStyle = false;
         addSplitButton.ImageMargin = 2;
         addSplitButton.LeftImage = null;
         addSplitButton.Location = new System.Drawing.Point(64, 0);
         addSplitButton.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
         addSplitButton.Name = "addSplitButton";
         addSplitButton.PushStyle = true;
         addSplitButton.RightImage = null;
         addSplitButton.Size = new System.Drawing.Size(21, 21);
         addSplitButton.TabIndex = 4;
         addSplitButton.TextAlign = System.Drawing.StringAlignment.Center;
         addSplitButton.TextLeftMargin = 2;
         addSplitButton.TextRightMargin = 2;
         //
         // recalculateButton
         //
         recalculateButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
         recalculateButton.BackColor = System.Drawing.Color.Transparent;
         recalculateButton.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
         recalculateButton.CenterImage = null;
         recalculateButton.DialogResult = System.Windows.Forms.DialogResult.None;
         recalculateButton.HyperlinkStyle = false;
         recalculateButton.ImageMargin = 2;
         recalculateButton.LeftImage = null;
         recalculateButton.Location = new System.Drawing.Point(40, 0);
         recalculateButton.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
         recalculateButton.Name = "recalculateButton";
         recalculateButton.PushStyle = true;
         recalculateButton.RightImage = null;
         recalculateButton.Size = new System.Drawing.Size(21, 21);
         recalculateButton.TabIndex = 3;
         recalculateButton.TextAlign = System.Drawing.StringAlignment.Center;
         recalculateButton.TextLeftMargin = 2;
         recalculateButton.TextRightMargin = 2;
         //
         // removeSplitButton
         //
         removeSplitButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
         removeSplitButton.BackColor = System.Drawing.Color.Transparent;
         removeSplitButton.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
         removeSplitButton.CenterImage = null;
         removeSplitButton.DialogResult = System.Windows.Forms.DialogResult.None;
         removeSplitButton.HyperlinkStyle = false;
         removeSplitButton.ImageMargin = 2;
         removeSplitButton.LeftImage = null;
         removeSplitButton.Location = new System.Drawing.Point(112, 0);
         removeSplitButton.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
         removeSplitButton.Name = "removeSplitButton";
         removeSplitButton.PushStyle = true;
         removeSplitButton.RightImage = null;
         removeSplitButton.Size = new System.Drawing.Size(21, 21);
         removeSplitButton.TabIndex = 6;
         removeSplitButton.TextAlign = System.Drawing.StringAlignment.Center;
         removeSplitButton.TextLeftMargin = 2;
         removeSplitButton.TextRightMargin = 2;
         //
         // lapList
         //
         lapList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
         lapList.BackColor = System.Drawing.Color.Transparent;
         lapList.Border = (DravoVanSoftware.Common.Visuals.ControlBorder.Style)5;
         lapList.CheckBoxes = false;
         tableLayoutPanel.SetColumnSpan(lapList, 4);
         lapList.DefaultIndent = 15;
         lapList.DefaultRowHeight = -1;
         lapList.GroupBy = "";
         lapList.HeaderRowHeight = 21;
         lapList.Location = new System.Drawing.Point(0, 21);
         lapList.Margin = new System.Windows.Forms.Padding(0);
         lapList.MultiSelect = false;
         lapList.Name = "lapList";
         lapList.NumHeaderRows = (DravoVanSoftware.Common.Visuals.TreeList.HeaderRows)4;
         lapList.NumLockedColumns = 0;
         lapList.RowAlternatingColors = true;
         lapList.RowHotlightColor = System.Drawing.Color.FromArgb(200, 51, 153, 255);
         lapList.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
         lapList.RowHotlightMouse = false;
         lapList.RowSelectedColor = System.Drawing.SystemColors.Highlight;
         lapList.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
         lapList.RowSeparatorLines = true;
         lapList.ShowLines = false;
         lapList.ShowPlusMinus = false;
         lapList.Size = new System.Drawing.Size(400, 107);
         lapList.SortAscend = true;
         lapList.SortColumn = "";
         lapList.TabIndex = 4;
         //
         // chartPanel
         //
         chartPanel.Controls.Add(chartLayoutPanel);
         chartPanel.Controls.Add(chartBanner);
         chartPanel.Dock = System.Windows.Forms.DockStyle.Fill;
         chartPanel.Location = new System.Drawing.Point(0, 0);
         chartPanel.Name = "chartPanel";
         chartPanel.Size = new System.Drawing.Size(400, 148);
         chartPanel.TabIndex = 0;
         //
         // chartLayoutPanel
         //
         chartLayoutPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
         chartLayoutPanel.ColumnCount = 1;
         chartLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
         chartLayoutPanel.Controls.Add(chartToolbar, 0, 0);
         chartLayoutPanel.Controls.Add(chart, 0, 1);
         chartLayoutPanel.Location = new System.Drawing.Point(0, 23);
         chartLayoutPanel.Name = "chartLayoutPanel";
         chartLayoutPanel.RowCount = 2;
         chartLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22f));
         chartLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
         chartLayoutPanel.Size = new System.Drawing.Size(400, 125);
         chartLayoutPanel.TabIndex = 1;
         //
         // chartBanner
         //
         chartBanner.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
         chartBanner.BackColor = System.Drawing.Color.Transparent;
         chartBanner.HasMenuButton = true;
         chartBanner.Location = new System.Drawing.Point(0, 0);
         chartBanner.Name = "chartBanner";
         chartBanner.RightToLeft = System.Windows.Forms.RightToLeft.No;
         chartBanner.Size = new System.Drawing.Size(400, 22);
         chartBanner.Style = (DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle)1;
         chartBanner.TabIndex = 0;
         chartBanner.UseStyleFont = true;
         //
         // chartToolbar
         //
         chartToolbar.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
         chartToolbar.BottomBorder = true;
         chartToolbar.Location = new System.Drawing.Point(3, 0);
         chartToolbar.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
         chartToolbar.Name = "chartToolbar";
         chartToolbar.Size = new System.Drawing.Size(394, 22);
         chartToolbar.TabIndex = 0;
         //
         // chart
         //
         chart.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
         chart.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.None;
         chart.IsEnableSelection = true;
         chart.IsShowPointValues = true;
         chart.Location = new System.Drawing.Point(3, 22);
         chart.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
         chart.Name = "chart";
         chart.Padding = new System.Windows.Forms.Padding(5);
         chart.ScrollGrace = 0d;
         chart.ScrollMaxX = 0d;
         chart.ScrollMaxY = 0d;
         chart.ScrollMaxY2 = 0d;
         chart.ScrollMinX = 0d;
         chart.ScrollMinY = 0d;
         chart.ScrollMinY2 = 0d;
         chart.Size = new System.Drawing.Size(394, 100);
         chart.TabIndex = 1;
         //
         // ActivitySplitsPage
         //
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
         this.Controls.Add(splitContainer);
         this.MinimumSize = new System.Drawing.Size(392, 100);
         this.Name = "ActivitySplitsPage";
         this.Size = new System.Drawing.Size(400, 279);
         splitContainer.Panel1.ResumeLayout(false);
         splitContainer.Panel2.ResumeLayout(false);
         splitContainer.ResumeLayout(false);
         tableLayoutPanel.ResumeLayout(false);
         tableLayoutPanel.PerformLayout();
         buttonTableLayoutPanel.ResumeLayout(false);
         chartPanel.ResumeLayout(false);
         chartLayoutPanel.ResumeLayout(false);
         this.ResumeLayout(false);
      }

      /// <summary>
      /// Binds splitByButton to the page's SplitType through the base accessor and lets the user
      /// choose a split type from a popup menu.
      /// </summary>
      private class SplitByAccessor : ControlItemListModelAccessor<ActivitySplit.SplitTypes> {
         public SplitByAccessor(Control control, object model, string propertyName) : base(control, model, propertyName) {
            LabelProvider = new MyLabelProvider();
         }

         /// <summary>
         /// Rebuilds the menu on every call, with one entry per SplitTypes value and the current
         /// value checked. Choosing an entry writes ModelValue and then updates the button text. In
         /// left-to-right layout the menu is anchored at the button's top-right corner and opens
         /// below-right; in right-to-left layout it is anchored at the top-left corner and opens
         /// below-left.
         /// </summary>
         public override void SelectFromList(ITheme theme) {
            ActivitySplit.SplitTypes value = ModelValue;
            ContextMenuStrip menu = new STContextMenu(theme);
            menu.RightToLeft = Control.RightToLeft;
            foreach (ActivitySplit.SplitTypes item in MenuItems) {
               // The local copy gives each click handler its own value. With C# compilers before
               // version 5, the foreach variable is shared across iterations, so capturing item
               // directly would make every entry select the last value.
               ActivitySplit.SplitTypes itemSplitType = item;
               ToolStripMenuItem menuItem = new ToolStripMenuItem(LabelProvider.ToString(itemSplitType), null, delegate(object sender, EventArgs e) {
                  ModelValue = itemSplitType;
                  UpdateControl();
               });
               menuItem.Checked = (item == value);
               menu.Items.Add(menuItem);
               // A separator follows the CustomTime entry, so the entries listed after it form a
               // separate group.
               if (item == ActivitySplit.SplitTypes.CustomTime) {
                  menu.Items.Add(new ToolStripSeparator());
               }
            }

            Point pointOnScreen = new Point(Control.RightToLeft == RightToLeft.No ? Control.Width : 0, 0);
            menu.Show(Control.PointToScreen(pointOnScreen), Control.RightToLeft == RightToLeft.No ? ToolStripDropDownDirection.BelowRight : ToolStripDropDownDirection.BelowLeft);
         }

         /// <summary>
         /// The button is AutoSize, so new text changes its width. Laying out the parent again
         /// moves the neighbouring cells of the table layout to match.
         /// </summary>
         protected override void DoSetControlValue(ActivitySplit.SplitTypes value) {
            base.DoSetControlValue(value);
            Control.Parent.PerformLayout();
         }

         /// <summary>
         /// Every SplitTypes member, in the order Enum.GetValues returns them, which is sorted by
         /// underlying value.
         /// </summary>
         private ActivitySplit.SplitTypes[] MenuItems {
            get { return (ActivitySplit.SplitTypes[])Enum.GetValues(typeof(ActivitySplit.SplitTypes)); }
         }

         /// <summary>
         /// Builds a resource key from the enum name; for example, Kilometer becomes
         /// UI_Views_Activities_ActivityPage_Splits_SplitBy_Kilometer_Text. If the lookup throws,
         /// the enum name itself is the label.
         /// </summary>
         private class MyLabelProvider : IToStringConverter<ActivitySplit.SplitTypes> {
            public string ToString(ActivitySplit.SplitTypes value) {
               try {
                  return DravoVanSoftware.SportTracks.Properties.Resources.ResourceManager.GetString("UI_Views_Activities_ActivityPage_Splits_SplitBy_" + value.ToString() + "_Text");
               } catch { }
               return value.ToString();
            }
         }
      }

      /// <summary>
      /// Binds listFilterButton to the page's SplitListFilterType and offers the interval filters
      /// in a popup menu.
      /// </summary>
      private class ListFilterAccessor : ControlItemListModelAccessor<LapDetailList.RowFilterType> {
         public ListFilterAccessor(Control control, object model, string propertyName) : base(control, model, propertyName) {
            LabelProvider = new MyLabelProvider();
         }

         /// <summary>
         /// Icon for a filter value. RefreshListFilterButton uses the same method, so the button
         /// shows the icon of the checked menu entry; any other value gets the table icon.
         /// </summary>
         public static Image ButtonImage(LapDetailList.RowFilterType listFilterType) {
            switch (listFilterType) {
               case LapDetailList.RowFilterType.ActiveIntervals: return DravoVanSoftware.SportTracks.Properties.Resources.Image_16_Interval_Active;
               case LapDetailList.RowFilterType.RestIntervals: return DravoVanSoftware.SportTracks.Properties.Resources.Image_16_Interval_Rest;
               default: return CommonResources.Images.Table16;
            }
         }

         /// <summary>
         /// Works like the split-type menu but reserves a check margin, because each entry also
         /// carries its filter icon. The menu opens from the same corner rules.
         /// </summary>
         public override void SelectFromList(ITheme theme) {
            LapDetailList.RowFilterType value = ModelValue;
            ContextMenuStrip menu = new STContextMenu(theme);
            menu.RightToLeft = Control.RightToLeft;
            menu.ShowCheckMargin = true;
            foreach (LapDetailList.RowFilterType item in MenuItems) {
               LapDetailList.RowFilterType itemFilterType = item;
               ToolStripMenuItem menuItem = new ToolStripMenuItem(LabelProvider.ToString(item), ButtonImage(itemFilterType), delegate(object sender, EventArgs e) {
                  ModelValue = itemFilterType;
                  UpdateControl();
               });
               menuItem.Checked = (item == value);
               menu.Items.Add(menuItem);
            }

            Point pointOnScreen = new Point(Control.RightToLeft == RightToLeft.No ? Control.Width : 0, 0);
            menu.Show(Control.PointToScreen(pointOnScreen), Control.RightToLeft == RightToLeft.No ? ToolStripDropDownDirection.BelowRight : ToolStripDropDownDirection.BelowLeft);
         }

         protected override void DoSetControlValue(LapDetailList.RowFilterType value) {
            base.DoSetControlValue(value);
            Control.Parent.PerformLayout();
         }

         /// <summary>
         /// A fixed list of three filters in this order, not every enum member.
         /// </summary>
         private LapDetailList.RowFilterType[] MenuItems {
            get { return new LapDetailList.RowFilterType[] { LapDetailList.RowFilterType.AllIntervals, LapDetailList.RowFilterType.ActiveIntervals, LapDetailList.RowFilterType.RestIntervals }; }
         }

         /// <summary>
         /// Resource key built from the enum name, such as Data_SplitInterval_ActiveIntervals_Text.
         /// The label falls back to the enum name if the lookup throws.
         /// </summary>
         private class MyLabelProvider : IToStringConverter<LapDetailList.RowFilterType> {
            public string ToString(LapDetailList.RowFilterType value) {
               try {
                  return DravoVanSoftware.SportTracks.Properties.Resources.ResourceManager.GetString("Data_SplitInterval_" + value.ToString() + "_Text");
               } catch { }
               return value.ToString();
            }
         }
      }

      /// <summary>
      /// The Guid identifies this page to the base detail page. After the designer setup, the
      /// constructor assigns the button icons and click handlers, builds the two menu accessors
      /// with the page as their model, and wires list and page events. ConfigureChart runs last and
      /// reads the toolbar row height set by InitializeComponent.
      /// </summary>
      public ActivitySplitsPage() : base(new Guid("78549fbc-54fa-4a5b-98d8-bc03fa2d3d16")) {
         InitializeComponent();

         recalculateButton.CenterImage = CommonResources.Images.Calculator16;
         addSplitButton.CenterImage = CommonResources.Images.DocumentAdd16;
         editSplitButton.CenterImage = CommonResources.Images.Edit16;
         removeSplitButton.CenterImage = CommonResources.Images.Delete16;

         recalculateButton.Click += delegate {
            OnRecalculateButtonClick();
         };

         addSplitButton.Click += delegate {
            OnAddSplitButtonClick();
         };

         editSplitButton.Click += delegate {
            OnEditSplitButtonClick();
         };

         removeSplitButton.Click += delegate {
            OnRemoveSplitButtonClick();
         };

         SplitByAccessor splitByAccessor = new SplitByAccessor(splitByButton, this, PropertyName.SplitType);
         splitByButton.Click += delegate(object sender, EventArgs e) {
            splitByAccessor.SelectFromList(Theme);
         };

         ListFilterAccessor listFilterAccessor = new ListFilterAccessor(listFilterButton, this, PropertyName.SplitListFilterType);
         listFilterButton.Click += delegate(object sender, EventArgs e) {
            listFilterAccessor.SelectFromList(Theme);
         };

         // Arrays replace the lists created by the field initializers; nothing is added to them
         // later.
         modelAccessors = new IControlModelAccessor[] { splitByAccessor, listFilterAccessor };
         allControls = new Control[] { showLabel, splitByButton, listFilterButton, recalculateButton, addSplitButton, editSplitButton, removeSplitButton, lapList };

         PageMaximized = false;
         PropertyChanged += new PropertyChangedEventHandler(OnPagePropertyChanged);
         // Rebuilds the list rows and button states each time the list is shown or hidden.
         lapList.VisibleChanged += delegate(object sender, EventArgs e) {
            RefreshTreeList();
         };
         lapList.SelectedItemsChanged += delegate(object sender, EventArgs e) {
            // A selection change raised by the list's own row refresh does not push the selection
            // to the chart or the route.
            if (!lapList.IsRefreshingRows) {
               OnListSelectedItemsChanged();
            } else {
               // The row the refresh selects enables the edit and remove buttons all the same.
               RefreshListButtons();
            }
         };
         lapList.CheckedChanged += new TreeList.ItemEventHandler(OnListCheckedChanged);

         ConfigureChart();
      }

      /// <summary>
      /// Themes every control in allControls first. The chart panel, banner controller and chart
      /// are not in that group and are themed one by one; the chart panel also takes the theme's
      /// window colour.
      /// </summary>
      public override void ThemeChanged(ITheme visualTheme) {
         base.ThemeChanged(visualTheme);
         ControlUtils.ThemeChanged<Control>(visualTheme, allControls);

         chartPanel.ThemeChanged(visualTheme);
         chartPanel.BackColor = visualTheme.Window;
         chartBannerController.ThemeChanged(visualTheme);
         chart.ThemeChanged(visualTheme);
      }

      /// <summary>
      /// Re-applies the localized texts and tooltips. The cascade arrow is chosen from the page's
      /// RightToLeft so it points the way the accessor menus open.
      /// </summary>
      public override void UICultureChanged(System.Globalization.CultureInfo culture) {
         base.UICultureChanged(culture);

         showLabel.Text = CommonResources.Text.LabelShow + ":";
         toolTip.SetToolTip(recalculateButton, DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Activities_ActivityPage_Splits_btnRecalculate_Tooltip);
         toolTip.SetToolTip(addSplitButton, DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Activities_ActivityPage_Splits_btnAddSplit_Tooltip);
         toolTip.SetToolTip(editSplitButton, DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Activities_ActivityPage_Splits_btnEditSplit_Tooltip);
         toolTip.SetToolTip(removeSplitButton, DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Activities_ActivityPage_Splits_btnRemoveSplit_Tooltip);

         Image arrowRightLeft = (RightToLeft == RightToLeft.No) ? DravoVanSoftware.SportTracks.Properties.Resources.Image_16_MenuCascadeArrowRight : DravoVanSoftware.SportTracks.Properties.Resources.Image_16_MenuCascadeArrowLeft;
         splitByButton.RightImage = arrowRightLeft;
         listFilterButton.RightImage = arrowRightLeft;

         lapList.UICultureChanged(culture);
         chartBannerController.UICultureChanged(culture);
         chartToolbar.UICultureChanged(culture);
         chart.UICultureChanged(culture);
      }

      public override string PageName {
         get { return CommonResources.Text.LabelSplits; }
      }

      /// <summary>
      /// Applies the plugin-wide chart-tools setting, which the banner controller can also change,
      /// each time the page is shown.
      /// </summary>
      public override void ShowPage(string bookmark) {
         base.ShowPage(bookmark);
         ShowChartTools = ActivitiesPlugin.Instance.ShowChartTools;
      }

      /// <summary>
      /// Stored in Application.DisplayOptions.SelectedLapsType and converted by
      /// ActivitySplit.GetSplitType and GetLapsType. Without an Application it reads Kilometer and
      /// ignores writes. When display options report SelectedLapsType,
      /// OnDisplayOptionsPropertyChanged calls RefreshControls.
      /// </summary>
      public ActivitySplit.SplitTypes SplitType {
         get { return (Application == null) ? ActivitySplit.SplitTypes.Kilometer : ActivitySplit.GetSplitType(Application.DisplayOptions.SelectedLapsType); }
         set { if (Application != null) { Application.DisplayOptions.SelectedLapsType = ActivitySplit.GetLapsType(value); } }
      }

      /// <summary>
      /// Stored in the splits-page preferences; Preferences_PropertyChanged refreshes the page when
      /// ListFilterType changes there.
      /// </summary>
      public LapDetailList.RowFilterType SplitListFilterType {
         get { return (preferences == null) ? LapDetailList.RowFilterType.AllIntervals : preferences.ListFilterType; }
         set { if (preferences != null) { preferences.ListFilterType = value; } }
      }

      /// <summary>
      /// Takes the splits-page section of the activity preferences and pushes its chart type and
      /// secondary types into the chart. It also subscribes to preference changes and lets the two
      /// controllers keep the list configuration and the splitter height in preferences.List.
      /// OnChartTypeChanged and the secondary-types handler write to preferences without a null
      /// check, so this setter must run before the chart type can change.
      /// </summary>
      internal Plugin.Activities.Preferences.ActivityPreferences Preferences {
         set {
            preferences = value.DailyActivityView.SplitsPage;
            chart.Type = preferences.ChartType;
            chart.SecondaryTypes = preferences.SecondaryChartTypes;
            preferences.PropertyChanged += new PropertyChangedEventHandler(Preferences_PropertyChanged);
            new ConfiguredTreeListPreferencesController(lapList, preferences.List);
            new SplitContainerController(splitContainer, preferences.List, "Height");
         }
      }

      /// <summary>
      /// Wires the banner, toolbar and chart. SetAvailableCharts must run after the banner
      /// controller is created, because it assigns that controller's chart types.
      /// </summary>
      protected void ConfigureChart() {
         // Remembers the designer height of the toolbar row. ShowChartTools sets that row to zero
         // to hide the tools and restores this value to show them.
         chartToolsRowHeight = chartLayoutPanel.RowStyles[chartLayoutPanel.GetCellPosition(chartToolbar).Row].Height;
         chartBanner.ViewState = UI.ViewPanel.PanelState.Panel2LowerHalf;
         // The banner's view-state button toggles the page. From the lower-half state it
         // maximizes; from any other state it restores. OnPagePropertyChanged then updates the
         // banner state and the splitter.
         chartBanner.ViewStateButtonClick += delegate(object sender, EventArgs e) {
            PageMaximized = (chartBanner.ViewState == UI.ViewPanel.PanelState.Panel2LowerHalf);
         };

         chartBannerController = new ChartTypeBannerController<IActivitySplitsChartDataProvider>(chartBanner, chart);
         chartBannerController.CanSelectMoreCharts = true;
         // Turning chart tools on or off is saved as the plugin-wide setting and applied at once.
         chartBannerController.ShowChartToolsChanged += delegate(object sender, EventArgs e) {
            ActivitiesPlugin.Instance.ShowChartTools = chartBannerController.ShowChartTools;
            ShowChartTools = ActivitiesPlugin.Instance.ShowChartTools;
         };

         chartToolbar.ShowZonesButtonClick += delegate(object sender, EventArgs e) {
            OnChartShowZonesClick();
         };

         chart.TypeChanged += new EventHandler(OnChartTypeChanged);
         chart.SecondaryTypesChanged += delegate(object sender, EventArgs e) {
            preferences.SecondaryChartTypes = chart.SecondaryTypes;
         };
         chart.SelectedLapsChanged += new UI.Controls.Chart.ActivitySplitsChart.SelectedLapsChangedHandler(OnChartSelectedLapsChanged);

         SetAvailableCharts(Logbook);
      }

      /// <summary>
      /// Uses the plugin's standard splits chart providers as the banner's primary chart choices
      /// and as the chart's secondary types, then binds the toolbar to the chart. Each caller gets
      /// its own copy of the provider list.
      /// </summary>
      private void SetAvailableCharts(ILogbook logbook) {
         List<IActivitySplitsChartDataProvider> available = new List<IActivitySplitsChartDataProvider>(ActivitiesPlugin.Instance.StandardSplitsChartProviders);
         chartBannerController.AvailableChartTypes = available;
         chart.AvailableSecondaryTypes = available;
         chartToolbar.Chart = chart;
      }

      protected override void OnDisplayOptionsPropertyChanged(string propertyName) {
         base.OnDisplayOptionsPropertyChanged(propertyName);
         switch (propertyName) {
            case "SelectedLapsType":
               RefreshControls();
               break;
         }
      }

      /// <summary>
      /// The order matters. The remembered route point is cleared, the list is rebuilt for the new
      /// activity, and then the first row is selected, or nothing when there are no rows, so
      /// SelectedLap is set before the chart receives the laps and the activity. The base handler
      /// runs last.
      /// </summary>
      protected override void OnSelectedItemsChanged() {
         // Clear any external selections
         routeDistanceSelected = float.NaN;
         routeTimeSelected = DateTime.MinValue;
         RefreshTreeList();
         lapList.SelectedItems = TreeLaps.Count > 0 ? new object[] { TreeLaps[0] } : new object[0];
         chartToolbar.ButtonsDisabled = (SelectedActivity == null);
         chart.SetLaps(TreeLaps, SplitByLabelType);
         chart.SetActivity(SelectedActivity, SelectedLap);
         base.OnSelectedItemsChanged();
      }

      /// <summary>
      /// Follows the new route provider. Changes are ignored while the page is hidden or while the
      /// page is pushing its own selection.
      /// </summary>
      protected override void OnRouteSelectionProviderChanged() {
         base.OnRouteSelectionProviderChanged();
         if (RouteSelectionProvider != null) {
            RouteSelectionProvider.SelectedItemsChanged += delegate(object sender, EventArgs e) {
               if (!Visible || refreshingTreeSelection) { return; }
               OnRouteSelectionChanged();
            };
         }
      }

      protected override void OnLogbookChanged() {
         base.OnLogbookChanged();
         lapList.Logbook = Logbook;
      }

      /// <summary>
      /// Maximizing collapses Panel1, so only the chart area remains; restoring brings the list
      /// back and returns the banner to the lower-half state.
      /// </summary>
      protected void OnPagePropertyChanged(object sender, PropertyChangedEventArgs e) {
         if (e.PropertyName == "PageMaximized") {
            chartBanner.ViewState = PageMaximized ? UI.ViewPanel.PanelState.Maximized : UI.ViewPanel.PanelState.Panel2LowerHalf;
            if (splitContainer != null) {
               splitContainer.Panel1Collapsed = PageMaximized;
            }
         }
      }

      /// <summary>
      /// Runs after the user changes the list selection. It enables the matching buttons,
      /// highlights the lap on the chart and, when the page is visible, marks the lap on the route.
      /// The guard stops the chart and route handlers from feeding the selection back into the
      /// list.
      /// </summary>
      protected void OnListSelectedItemsChanged() {
         if (refreshingTreeSelection) { return; }

         RefreshListButtons();
         try {
            refreshingTreeSelection = true;
            chart.SetSelectedLap(SelectedLap);

            if (Visible) {
               RefreshRouteSelectedDistances();
            }
         } finally {
            refreshingTreeSelection = false;
         }
      }

      /// <summary>
      /// Flips the plugin-wide zone-band flag that belongs to the chart's current zone band type;
      /// other band types change nothing. RefreshShowZonesState then reads the flags back into the
      /// toolbar and the chart.
      /// </summary>
      protected void OnChartShowZonesClick() {
         bool bShowZones = !chartToolbar.ShowZones;
         switch (chart.ZoneBandType) {
            case ActivityCharts.ZoneBandTypes.HeartRate: case ActivityCharts.ZoneBandTypes.HeartRatePercent: ActivitiesPlugin.Instance.ShowHeartRateZoneChartBand = bShowZones; break;
            case ActivityCharts.ZoneBandTypes.Grade: ActivitiesPlugin.Instance.ShowClimbZoneChartBand = bShowZones; break;
            case ActivityCharts.ZoneBandTypes.Speed: ActivitiesPlugin.Instance.ShowSpeedZoneChartBand = bShowZones; break;
            case ActivityCharts.ZoneBandTypes.Cadence: ActivitiesPlugin.Instance.ShowHeartRateZoneChartBand = bShowZones; break;
            case ActivityCharts.ZoneBandTypes.Power: ActivitiesPlugin.Instance.ShowPowerZoneChartBand = bShowZones; break;
         }
         RefreshShowZonesState();
      }

      /// <summary>
      /// Saves the new chart type to preferences and updates the zones button, since zone bands
      /// depend on the chart type.
      /// </summary>
      protected void OnChartTypeChanged(object sender, EventArgs e) {
         preferences.ChartType = chart.Type;
         RefreshShowZonesState();
      }

      /// <summary>
      /// The list allows one selection, so only the first lap picked on the chart is selected; an
      /// empty pick clears the list selection. The guard keeps OnListSelectedItemsChanged from
      /// sending the lap back to the chart. That handler is therefore skipped, so the route is
      /// updated here directly.
      /// </summary>
      protected void OnChartSelectedLapsChanged(IList<LapDetailInfo> laps) {
         try {
            refreshingTreeSelection = true;

            if (laps.Count > 0) {
               lapList.Selected = new object[] { laps[0] };
            } else {
               lapList.Selected = null;
            }

            RefreshRouteSelectedDistances();
         } finally {
            refreshingTreeSelection = false;
         }
      }

      /// <summary>
      /// Skipped while laps are being changed. Otherwise it updates the heart-rate percent mode,
      /// the two menu buttons, the filter button, the list rows and the chart, in that order,
      /// because the chart reads TreeLaps from the rebuilt list.
      /// </summary>
      protected override void RefreshControls() {
         if (changingLapData) { return; }

         lapList.HeartRatePercentType = HeartRatePercentType;
         ControlModelAccessors.UpdateControls(modelAccessors);
         RefreshListFilterButton();
         RefreshTreeList();
         RefreshChart();
      }

      /// <summary>
      /// The interval filter is shown only for CustomTime splits, the only kind with rest and
      /// active laps here.
      /// </summary>
      protected void RefreshListFilterButton() {
         listFilterButton.Visible = (SplitType == ActivitySplit.SplitTypes.CustomTime);
         listFilterButton.LeftImage = ListFilterAccessor.ButtonImage(SplitListFilterType);
      }

      /// <summary>
      /// Recalculate and edit appear only for CustomTime; add and remove appear for CustomTime and
      /// CustomDistance. Enabled states come from the Can methods for the selected activity.
      /// </summary>
      protected void RefreshListButtons() {
         ActivitySplit.SplitTypes splitType = SplitType;
         bool bByTimeLap = (splitType == ActivitySplit.SplitTypes.CustomTime);
         bool bCustomLap = (splitType == ActivitySplit.SplitTypes.CustomTime) || (splitType == ActivitySplit.SplitTypes.CustomDistance);
         recalculateButton.Visible = bByTimeLap;
         addSplitButton.Visible = bCustomLap;
         editSplitButton.Visible = bByTimeLap;
         removeSplitButton.Visible = bCustomLap;

         IActivity activity = SelectedActivity;
         recalculateButton.Enabled = CanRecalculateSplits(activity);
         addSplitButton.Enabled = CanAddSplit(activity);
         editSplitButton.Enabled = CanEditSplit(activity);
         removeSplitButton.Enabled = CanRemoveSplit(activity);
      }

      /// <summary>
      /// Reloads the list for the current activity, split type and filter, then updates the buttons
      /// from the new rows and selection.
      /// </summary>
      protected void RefreshTreeList() {
         lapList.SetData(SelectedActivity, SplitType, SplitListFilterType);
         RefreshListButtons();
      }

      protected void RefreshChart() {
         chartBannerController.RefreshBannerText();
         chart.SetLaps(TreeLaps, SplitByLabelType);
         chart.SetSelectedLap(SelectedLap);
         RefreshShowZonesState();
      }

      private float chartToolsRowHeight;

      /// <summary>
      /// Hides the toolbar's zones button for chart types without a zone band. For the others, it
      /// shows the stored plugin-wide flag on the toolbar and applies it to the chart.
      /// </summary>
      private void RefreshShowZonesState() {
         bool bShowZones = false, bShowButton = true;
         switch (chart.ZoneBandType) {
            case ActivityCharts.ZoneBandTypes.HeartRate: case ActivityCharts.ZoneBandTypes.HeartRatePercent: bShowZones = ActivitiesPlugin.Instance.ShowHeartRateZoneChartBand; break;
            case ActivityCharts.ZoneBandTypes.Grade: bShowZones = ActivitiesPlugin.Instance.ShowClimbZoneChartBand; break;
            case ActivityCharts.ZoneBandTypes.Speed: bShowZones = ActivitiesPlugin.Instance.ShowSpeedZoneChartBand; break;
            case ActivityCharts.ZoneBandTypes.Cadence: bShowZones = ActivitiesPlugin.Instance.ShowHeartRateZoneChartBand; break;
            case ActivityCharts.ZoneBandTypes.Power: bShowZones = ActivitiesPlugin.Instance.ShowPowerZoneChartBand; break;
            default: bShowButton = false; break;
         }
         chartToolbar.ShowZonesButtonVisible = bShowButton;
         chartToolbar.ShowZones = bShowZones;
         chart.ShowZones = bShowZones;
      }

      /// <summary>
      /// Pushes the selected lap to the route provider as distances along
      /// ActualDistanceMetersTrack. With no selected lap, or no distance track, an empty list is
      /// sent, which clears the route selection.
      /// </summary>
      private void RefreshRouteSelectedDistances() {
         IActivity activity = SelectedActivity;
         if (activity == null) { return; }

         IList<IItemTrackSelectionInfo> itemsInfo = new List<IItemTrackSelectionInfo>();

         LapDetailInfo selected = SelectedLap;
         if (selected != null) {
            ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
            INumericTimeDataSeries actualDistanceTrack = info.ActualDistanceMetersTrack;
            if (actualDistanceTrack != null && actualDistanceTrack.Count > 0) {
               // Special deal for rest laps
               bool bAddEverythingElse = (SplitType == ActivitySplit.SplitTypes.CustomTime) && (lapList.AllRecordedLaps.IndexOf(selected) == -1);
               // In CustomTime mode, a selected row that is not among the list's recorded laps
               // leads to marking the distance ranges of all list rows except the last, instead of
               // one selected range. Rows whose range cannot be found are skipped.
               if (bAddEverythingElse) {
                  IValueRangeSeries<double> markedDistances = new ValueRangeSeries<double>();

                  IList<LapDetailInfo> laps = lapList.LapDetailInfoRows;
                  for (int i = 0; i < laps.Count - 1; i++) {
                     ValueRange<double> lapDistances = GetLapStartEndDistances(actualDistanceTrack, laps[i]);
                     if (lapDistances != null) {
                        markedDistances.Add(lapDistances);
                     }
                  }
                  if (markedDistances.Count > 0) {
                     itemsInfo.Add(new GPSRouteItemSelectionInfo(activity, null, markedDistances));
                  }
               } else {
                  // The normal case sends the lap's start and end distances as the selected range,
                  // with no marked ranges.
                  ValueRange<double> selectedDistances = GetLapStartEndDistances(actualDistanceTrack, selected);
                  if (selectedDistances != null) {
                     itemsInfo.Add(new GPSRouteItemSelectionInfo(activity, (IValueRange<double>)selectedDistances, null));
                  }
               }
            }
         }
         // The guard flag lets OnRouteSelectionChanged ignore the change event this assignment
         // raises.
         try {
            refreshingRouteSelection = true;
            if (RouteSelectionProvider != null) {
               RouteSelectionProvider.SelectedItems = itemsInfo;
            }
         } finally {
            refreshingRouteSelection = false;
         }
      }

      /// <summary>
      /// The start distance comes from the lap start. The end distance comes from the next lap's
      /// start, or, for the last lap, from the track's last moment. Example: a track from 10:00 to
      /// 10:30, a lap starting 10:05 and a next lap at 10:12 gives the interpolated distances at
      /// 10:05 and 10:12. Times outside the track keep its first or last entry instead of
      /// interpolating. Null is returned when interpolation yields no entry.
      /// </summary>
      private ValueRange<double> GetLapStartEndDistances(INumericTimeDataSeries actualDistanceTrack, LapDetailInfo lap) {
         ITimeValueEntry<float> start = actualDistanceTrack[0], end = actualDistanceTrack[actualDistanceTrack.Count - 1];
         DateTime startTime = lap.StartTime, endTime = lap.EndTime;
         DateTime nextLapStartTime = GetNextLapStartTime(lap);
         if (nextLapStartTime != DateTime.MinValue) {
            endTime = nextLapStartTime;
         } else if (actualDistanceTrack.Count > 0) {
            endTime = actualDistanceTrack.StartTime.AddSeconds(actualDistanceTrack.TotalElapsedSeconds);
         }

         if (startTime > actualDistanceTrack.EntryDateTime(start)) {
            start = actualDistanceTrack.GetInterpolatedValue(startTime);
         }
         if (endTime < actualDistanceTrack.EntryDateTime(end)) {
            end = actualDistanceTrack.GetInterpolatedValue(endTime);
         }

         if (start != null && end != null) {
            return new ValueRange<double>(start.Value, end.Value);
         }
         return null;
      }

      /// <summary>
      /// Keeps the page in step with preference changes: a new filter rebuilds everything, while
      /// chart type changes go straight to the chart.
      /// </summary>
      private void Preferences_PropertyChanged(object sender, PropertyChangedEventArgs e) {
         switch (e.PropertyName) {
            case "ListFilterType": RefreshControls(); break;
            case "ChartType": chart.Type = preferences.ChartType; break;
            case "SecondaryChartTypes": chart.SecondaryTypes = preferences.SecondaryChartTypes; break;
         }
      }

      /// <summary>
      /// Sets the banner's tools toggle and collapses or restores the toolbar row of the chart
      /// layout.
      /// </summary>
      private bool ShowChartTools {
         set {
            chartBannerController.ShowChartTools = value;
            chartLayoutPanel.RowStyles[chartLayoutPanel.GetCellPosition(chartToolbar).Row].Height = value ? chartToolsRowHeight : 0.0f;
         }
      }

      /// <summary>
      /// Recalculation needs distance data for the activity.
      /// </summary>
      private bool CanRecalculateSplits(IActivity activity) {
         return activity != null && ActivityInfoCache.Instance.GetInfo(activity).HasDistanceData;
      }

      /// <summary>
      /// A custom time lap can be added to any activity. A distance marker needs a non-empty moving
      /// distance track; every other split type returns false.
      /// </summary>
      private bool CanAddSplit(IActivity activity) {
         switch (SplitType) {
            case ActivitySplit.SplitTypes.CustomTime: return activity != null;
            case ActivitySplit.SplitTypes.CustomDistance:
               if (activity != null) {
                  ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                  return info.MovingDistanceMetersTrack != null && info.MovingDistanceMetersTrack.Count > 0;
               }
               break;
         }
         return false;
      }

      /// <summary>
      /// Edit needs a selected row that maps to an activity lap; ActualLapNumber returns -1 when it
      /// does not.
      /// </summary>
      private bool CanEditSplit(IActivity activity) {
         return activity != null && lapList.Selected.Count > 0 && SelectedLapNumber != -1;
      }

      /// <summary>
      /// Removal is limited to custom kinds and is refused for a row that IsFakeSplitSelected
      /// reports as having no lap or marker behind it. Only CustomTime also requires the row to map
      /// to an activity lap.
      /// </summary>
      private bool CanRemoveSplit(IActivity activity) {
         switch (SplitType) {
            case ActivitySplit.SplitTypes.CustomTime: return activity != null && lapList.Selected.Count > 0 && SelectedLapNumber != -1 && !IsFakeSplitSelected();
            case ActivitySplit.SplitTypes.CustomDistance: return activity != null && lapList.Selected.Count > 0 && !IsFakeSplitSelected();
            default: return false;
         }
      }

      /// <summary>
      /// Fresh copy of the list rows that is used for positions and indexes. When the list is
      /// filtered, its last row is dropped; the existing comment below says what that row is.
      /// </summary>
      private IList<LapDetailInfo> TreeLaps {
         get {
            IList<LapDetailInfo> results = new List<LapDetailInfo>(lapList.LapDetailInfoRows);
            if (lapList.IsFiltered && results.Count > 0) {
               // Drop the last one, which is the "whole" one.
               results.RemoveAt(results.Count - 1);
            }
            return results;
         }
      }

      /// <summary>
      /// The single selected LapDetailInfo, taken from lapList.SelectedItems through
      /// CollectionUtils; null when no activity is selected.
      /// </summary>
      private LapDetailInfo SelectedLap {
         get { return (SelectedActivity == null) ? null : Common.Visuals.Util.CollectionUtils.GetSingleItemOfType<LapDetailInfo>(lapList.SelectedItems); }
      }

      /// <summary>
      /// Start time of the row after the given one, or DateTime.MinValue when the lap is the last,
      /// is not found or is null. With an active or rest filter in CustomTime mode, the lookup uses
      /// AllRecordedLaps so that the neighbour is the next lap in time rather than the next row in
      /// the filtered list.
      /// </summary>
      private DateTime GetNextLapStartTime(LapDetailInfo selected) {
         if (selected != null) {
            IList<LapDetailInfo> laps = lapList.LapDetailInfoRows;
            if (SplitType == ActivitySplit.SplitTypes.CustomTime) {
               if (SplitListFilterType == LapDetailList.RowFilterType.ActiveIntervals || SplitListFilterType == LapDetailList.RowFilterType.RestIntervals) {
                  laps = lapList.AllRecordedLaps;
               }
            }
            int index = laps.IndexOf(selected);
            if (index >= 0 && index < laps.Count - 1) {
               return laps[index + 1].StartTime;
            }
         }
         return DateTime.MinValue;
      }

      private int SelectedLapNumber {
         get { return ActualLapNumber(SelectedLap); }
      }

      /// <summary>
      /// Maps a list row to an index into activity.Laps. Filtered views need the walk below;
      /// unfiltered, the row position in TreeLaps is the index (and, for distance splits, the
      /// marker index).
      /// </summary>
      private int ActualLapNumber(LapDetailInfo lap) {
         switch (SplitListFilterType) {
            case LapDetailList.RowFilterType.ActiveIntervals: return ActualLapNumber(false, lap);
            case LapDetailList.RowFilterType.RestIntervals: return ActualLapNumber(true, lap);
            default: return TreeLaps.IndexOf(lap);
         }
      }

      /// <summary>
      /// Walks every activity lap, counting those that the filter hides, so i minus that count is
      /// the lap's row in the filtered list. Example with the active filter and laps whose Rest
      /// flags are false, true, false: lap 0 is row 0; lap 1 is hidden, so the count becomes 1; lap
      /// 2 is row 1. Selecting row 1 therefore returns 2. Returns -1 when no lap matches.
      /// </summary>
      private int ActualLapNumber(bool restLap, LapDetailInfo lap) {
         IActivity activity = SelectedActivity;
         if (activity != null) {
            IList<LapDetailInfo> filteredLaps = TreeLaps;
            int filteredLapNumber = 0;
            for (int i = 0 ; i < activity.Laps.Count ; i++) {
               if (activity.Laps[i].Rest != restLap) {
                  filteredLapNumber++;
               } else {
                  int listNumber = i - filteredLapNumber;
                  if (listNumber < filteredLaps.Count && filteredLaps[listNumber] == lap) {
                     return i;
                  }
               }
            }
         }
         return -1;
      }

      /// <summary>
      /// A row is fake when its position lies beyond the last activity lap (CustomTime) or the last
      /// distance marker (CustomDistance). Example: two markers give max 1, so a third row at index
      /// 2 is fake. For other split types max stays -1 and every single selection counts as fake;
      /// with no rows, or not exactly one selected row, the answer is false.
      /// </summary>
      private bool IsFakeSplitSelected() {
         IActivity activity = SelectedActivity;
         if (activity != null) {
            IList<LapDetailInfo> loggedLaps = TreeLaps;
            if (loggedLaps.Count > 0 && lapList.Selected.Count == 1) {
               int index = loggedLaps.IndexOf(SelectedLap);
               int max = -1;
               switch (SplitType) {
                  case ActivitySplit.SplitTypes.CustomTime: max = activity.Laps.Count - 1; break;
                  case ActivitySplit.SplitTypes.CustomDistance: max = activity.DistanceMarkersMeters.Count - 1; break;
               }
               return index < 0 || index > max;
            }
         }
         return false;
      }

      /// <summary>
      /// Chooses the chart's x-axis labels. Mile-based splits get mile labels, kilometre-based
      /// splits get kilometre labels, CustomTime gets time labels, and any other kind uses the
      /// activity's distance units.
      /// </summary>
      private ActivityCharts.SplitsChartXAxisLabelType SplitByLabelType {
         get {
            switch (SplitType) {
               case ActivitySplit.SplitTypes.QuarterMile: case ActivitySplit.SplitTypes.HalfMile: case ActivitySplit.SplitTypes.Mile: case ActivitySplit.SplitTypes.TwoMile: case ActivitySplit.SplitTypes.FiveMile:
                  return ActivityCharts.SplitsChartXAxisLabelType.DistanceMile;
               case ActivitySplit.SplitTypes.Kilometer: case ActivitySplit.SplitTypes.TwoKilometer: case ActivitySplit.SplitTypes.FiveKilometer: case ActivitySplit.SplitTypes.TenKilometer:
                  return ActivityCharts.SplitsChartXAxisLabelType.DistanceKilometer;
               case ActivitySplit.SplitTypes.CustomTime:
                  return ActivityCharts.SplitsChartXAxisLabelType.Time;
               default:
                  return ActivityCharts.SplitsChartXAxisLabelType.DistanceActivity;
            }
         }
      }

      /// <summary>
      /// Toggles the Rest flag of the activity lap behind the checked row. It matches the row by
      /// reference in RecordedLapDetailInfo, and the position of that match is the lap index. When
      /// the recorded details list more laps than the activity stores, a lap is first added from
      /// that row's start time and its non-paused time. The cache is then cleared so the details
      /// are rebuilt.
      /// </summary>
      private void OnListCheckedChanged(object sender, TreeList.ItemEventArgs e) {
         IActivity activity = SelectedActivity;
         if (activity == null || e.Item == null) { return; }

         ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);

         int index = 0;
         foreach (LapDetailInfo lap in info.RecordedLapDetailInfo) {
            if (lap == e.Item) {
               try {
                  changingLapData = true;

                  if (index >= activity.Laps.Count) {
                     TimeSpan tsTime = DateTimeRangeSeries.TimeNotPaused(lap.StartTime, lap.EndTime, activity.TimerPauses);
                     activity.Laps.Add(lap.StartTime, tsTime);
                  }
                  activity.Laps[index].Rest = !activity.Laps[index].Rest;
                  ActivityInfoCache.Instance.ClearInfo(activity);
               } finally {
                  changingLapData = false;
               }
               RefreshControls();
               break;
            }
            index++;
         }
      }

      /// <summary>
      /// Two passes through the cache. Clearing every lap distance to NaN and recomputing makes the
      /// details take their distances from track data. Those computed distances are then stored on
      /// the laps, and the cache is cleared again so later reads reflect the stored values. Detail
      /// rows beyond the stored laps are ignored.
      /// </summary>
      private void OnRecalculateButtonClick() {
         IActivity activity = SelectedActivity;
         if (activity == null) { return; }

         try {
            changingLapData = true;
            foreach (LapInfo lapInfo in activity.Laps) {
               // Clear any distance setting
               lapInfo.TotalDistanceMeters = float.NaN;
            }
            ActivityInfoCache.Instance.ClearInfo(activity);
            ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
            // Use distance computed from track data, mainly for pace calculations
            int index = 0;
            foreach (LapDetailInfo lapInfo in info.RecordedLapDetailInfo) {
               if (index < activity.Laps.Count) {
                  activity.Laps[index].TotalDistanceMeters = lapInfo.LapDistanceMeters;
               }
               index++;
            }
            ActivityInfoCache.Instance.ClearInfo(activity);
         } finally {
            changingLapData = false;
         }
         RefreshControls();
      }

      /// <summary>
      /// CustomTime opens AddLap. A remembered route time becomes its EndTime, measured as
      /// non-paused time from the start of the moving track. A repeating lap replaces all laps;
      /// otherwise one lap is added or an existing one is split. CustomDistance opens
      /// AddDistanceMarker, prefilled with the route distance, which is NaN when none is
      /// remembered.
      /// </summary>
      private void OnAddSplitButtonClick() {
         IActivity activity = SelectedActivity;
         if (activity == null) { return; }

         ActivitySplit.SplitTypes splitType = SplitType;
         switch (splitType) {
            case ActivitySplit.SplitTypes.CustomTime: {
                  AddLap add = new AddLap();
                  add.ThemeChanged(Theme);
                  add.HasFractionalSeconds = lapList.HasFractionalSeconds;
                  add.Activity = activity;
                  if (routeTimeSelected != DateTime.MinValue) {
                     ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                     if (info.MovingDistanceMetersTrack != null && info.MovingDistanceMetersTrack.Count > 0) {
                        add.EndTime = DateTimeRangeSeries.TimeNotPaused(info.MovingDistanceMetersTrack.StartTime, routeTimeSelected, activity.TimerPauses);
                     }
                  }
                  if (add.ShowDialog() == DialogResult.OK) {
                     if (add.Repeating) {
                        CreateRepeatingTimeSplits(add.EndTime);
                     } else {
                        AddTimeSplit(add.Rest, add.EndTime, add.EndDistanceMeters, add.ElevationChangeMeters, add.AverageHeartRate, add.Notes);
                     }
                  }
               }
               break;
            case ActivitySplit.SplitTypes.CustomDistance: {
                  AddDistanceMarker add = new AddDistanceMarker();
                  add.ThemeChanged(Theme);
                  add.Activity = activity;
                  add.DistanceMeters = routeDistanceSelected;
                  if (add.ShowDialog() == DialogResult.OK) {
                     AddDistanceSplit(add.DistanceMeters, add.Repeating);
                  }
               }
               break;
         }
      }

      /// <summary>
      /// Only custom time laps are edited here, and only when the selected row maps to an activity
      /// lap.
      /// </summary>
      private void OnEditSplitButtonClick() {
         IActivity activity = SelectedActivity;
         if (activity == null) { return; }

         if (SelectedLap != null && SplitType == ActivitySplit.SplitTypes.CustomTime) {
            int splitNumber = SelectedLapNumber;
            if (splitNumber != -1) {
               EditSplit(splitNumber);
            }
         }
      }

      /// <summary>
      /// When the test passes, the user confirms removal before the selected row is mapped to a lap
      /// or marker index.
      /// </summary>
      private void OnRemoveSplitButtonClick() {
         IActivity activity = SelectedActivity;
         if (activity == null) { return; }

         ActivitySplit.SplitTypes splitType = SplitType;
         if (!IsFakeSplitSelected() &&
             SelectedLap != null &&
             ((lapList.RowData is IList<LapDetailInfo>) && (splitType == ActivitySplit.SplitTypes.CustomDistance)) ||
             (splitType == ActivitySplit.SplitTypes.CustomTime)) {
            if (MessageDialog.Show(DravoVanSoftware.SportTracks.Properties.Resources.Common_Prompt_ConfirmRemove_Message,
                                   DravoVanSoftware.SportTracks.Properties.Resources.Common_Prompt_ConfirmRemove_Title,
                                   MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes) {
               return;
            }

            int splitNumber = SelectedLapNumber;
            if (splitNumber != -1) {
               RemoveSplit(splitNumber);
            }
         }
      }

      /// <summary>
      /// Replaces every lap with laps of the given moving length. Each end time adds the time and
      /// skips non-moving periods, so a lap spans more wall time when it contains stops. Example:
      /// 10 minute laps on 35 minutes of activity time start laps at 10, 20 and 30 minutes of the
      /// loop, giving three laps; the last 5 minutes get no lap of their own. The first row of the
      /// rebuilt list is then selected.
      /// </summary>
      private void CreateRepeatingTimeSplits(TimeSpan time) {
         try {
            IActivity activity = SelectedActivity;
            changingLapData = true;
            ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
            activity.Laps.Clear();
            DateTime start = activity.StartTime, current = start;
            for (TimeSpan i = time ; i.TotalSeconds < info.Time.TotalSeconds ; i += time) {
               DateTime startTime = current;
               DateTime endTime = DateTimeRangeSeries.AddTimeAndPauses(startTime, time, info.NonMovingTimes);
               TimeSpan tsTime = DateTimeRangeSeries.TimeNotPaused(startTime, endTime, activity.TimerPauses);
               activity.Laps.Add(startTime, tsTime);
               current = endTime;
            }
            ActivityInfoCache.Instance.ClearInfo(activity);
         } finally {
            changingLapData = false;
         }
         RefreshControls();
         lapList.SelectedItems = new object[] { TreeLaps[0] };
      }

      /// <summary>
      /// The time argument is a cumulative end time measured from the first lap's start (or from
      /// the track start when there are no laps), not a lap length. An end after the last lap
      /// appends a new lap; an earlier end splits the recorded lap that contains it. A non-zero
      /// meters value is also cumulative, so the lap distance is meters minus the distance where
      /// the lap begins.
      /// </summary>
      private void AddTimeSplit(bool restInterval, TimeSpan time, float meters, float elevationChange, float averageHeartRate, string notes) {
         int newIndex = 0;
         try {
            IActivity activity = SelectedActivity;
            changingLapData = true;
            ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
            DateTime lapStart = info.ActualTrackStart;
            if (lapStart == DateTime.MinValue) {
               lapStart = activity.StartTime;
            }
            DateTime start = lapStart;
            float startMeters = 0.0f;
            // With existing laps covered by recorded details, the new lap begins where the last
            // lap ends (its start plus elapsed time, skipping non-moving periods) and at that
            // lap's end distance.
            if (activity.Laps.Count > 0 && info.RecordedLapDetailInfo.Count >= activity.Laps.Count) {
               lapStart = info.RecordedLapDetailInfo[0].StartTime;
               LapDetailInfo lastLap = info.RecordedLapDetailInfo[activity.Laps.Count - 1];
               start = DateTimeRangeSeries.AddTimeAndPauses(lastLap.StartTime, lastLap.LapElapsed, info.NonMovingTimes);
               startMeters = lastLap.EndDistanceMeters;
            }

            // Example: laps that end 20 minutes in and a time of 25 minutes append a lap from 20
            // to 25 minutes; a time of 12 minutes instead splits the lap that spans the 12-minute
            // mark.
            DateTime end = DateTimeRangeSeries.AddTimeAndPauses(lapStart, time, info.NonMovingTimes);
            ILapInfo lap = null;
            if (end > start) {
               DateTime startTime = start, endTime = end;
               TimeSpan tsTime = DateTimeRangeSeries.TimeNotPaused(startTime, endTime, activity.TimerPauses);
               activity.Laps.Add(startTime, tsTime);
               newIndex = activity.Laps.Count - 1;
               lap = activity.Laps[activity.Laps.Count - 1];
               if (meters != 0.0f) {
                  lap.TotalDistanceMeters = meters - startMeters;
               }
            } else {
               // Finds the recorded lap whose span contains the new end. The last lap's end is
               // rebuilt from its elapsed time, because the recorded end can run to the end of a
               // longer track.
               for (int i = 0 ; i < activity.Laps.Count ; i++) {
                  if (i < info.RecordedLapDetailInfo.Count) {
                     LapDetailInfo recordedLap = info.RecordedLapDetailInfo[i];
                     DateTime startTime = recordedLap.StartTime;
                     DateTime endTime = recordedLap.EndTime;
                     // Update the end time of the last section with the new lap duration value (the track duration may be too long).
                     if (i == activity.Laps.Count - 1) {
                        endTime = DateTimeRangeSeries.AddTimeAndPauses(startTime, recordedLap.LapElapsed, info.NonMovingTimes);
                     }

                     // The new lap takes the first part of the found lap, and the found lap is
                     // moved to start at the split point and keep the remainder of its time.
                     if (end > startTime && end < endTime) {
                        TimeSpan newTime = DateTimeRangeSeries.TimeNotPaused(startTime, end, activity.TimerPauses);
                        lap = new LapInfo(startTime, newTime);

                        ILapInfo splitLap = activity.Laps[i];
                        TimeSpan splitTime = splitLap.TotalTime;
                        splitLap.StartTime = end;
                        splitLap.TotalTime = DateTimeRangeSeries.TimeNotPaused(splitLap.StartTime, endTime, activity.TimerPauses);
                        if (meters != 0.0f) {
                           lap.TotalDistanceMeters = meters - recordedLap.StartDistanceMeters;
                        }
                        // When the found lap has a set distance and the new lap got none, distance
                        // is shared in proportion to time. Example: a 2000 m, 10 minute lap split
                        // at 4 minutes gives ratio 0.4, so the new lap gets 800 m and the old one
                        // keeps 1200 m.
                        if (!float.IsNaN(splitLap.TotalDistanceMeters)) {
                           float d = lap.TotalDistanceMeters;
                           if (d == 0) {
                              if (splitLap.TotalDistanceMeters > 0 && splitTime.TotalSeconds > 0) {
                                 float oldStart = recordedLap.StartDistanceMeters;
                                 double ratioDone = newTime.TotalSeconds / splitTime.TotalSeconds;
                                 double split = oldStart + splitLap.TotalDistanceMeters * ratioDone;
                                 if (split > oldStart) {
                                    d = Convert.ToSingle(split - oldStart);
                                 }
                                 lap.TotalDistanceMeters = d;
                              } else {
                                 // Without a usable lap distance, the share comes from the
                                 // activity's entered total distance, scaled by the cumulative
                                 // time over the moving time and measured from the previous lap's
                                 // start distance; it is applied only when both the entered
                                 // distance and the moving time are positive.
                                 INumericTimeDataSeries movingTrack = info.MovingDistanceMetersTrack;
                                 TimeSpan movingTime = TimeSpan.Zero;
                                 if (movingTrack.Count > 0) {
                                    movingTime = TimeSpan.FromSeconds(movingTrack[movingTrack.Count - 1].ElapsedSeconds);
                                 } else {
                                    movingTime = info.Time;
                                 }
                                 if (activity.TotalDistanceMetersEntered > 0 && movingTime.TotalSeconds > 0) {
                                    float oldStart = 0;
                                    if (i > 0) {
                                       oldStart = info.RecordedLapDetailInfo[i - 1].StartDistanceMeters;
                                    }
                                    double ratioDone = time.TotalSeconds / movingTime.TotalSeconds;
                                    double split = activity.TotalDistanceMetersEntered * ratioDone;
                                    if (split > oldStart) {
                                       d = Convert.ToSingle(split - oldStart);
                                    }
                                    lap.TotalDistanceMeters = d;
                                 }
                              }
                           }
                           splitLap.TotalDistanceMeters -= d;
                        }

                        ((ActivityLaps)activity.Laps).Insert(i, lap);
                        // The new lap now sits before the lap it was cut from, at that lap's old
                        // index.
                        newIndex = i;
                        break;
                     }
                  }
               }
            }
            // The dialog's optional values are applied only when non-zero. The rest flag and notes
            // are always applied.
            if (lap != null) {
               if (elevationChange != 0.0f) {
                  lap.ElevationChangeMeters = elevationChange;
               }
               if (averageHeartRate != 0.0f) {
                  lap.AverageHeartRatePerMinute = averageHeartRate;
               }
               lap.Rest = restInterval;
               lap.Notes = notes;
            }
            ActivityInfoCache.Instance.ClearInfo(activity);
         } finally {
            changingLapData = false;
         }
         // After the rebuild, the list row at the new lap's index is selected.
         RefreshControls();
         lapList.RefreshRowData(true);
         lapList.SelectedItems = new object[] { TreeLaps[newIndex] };
      }

      /// <summary>
      /// Repeating mode replaces all markers with multiples of the distance below the activity's
      /// total. Example: 1000 m on a 4500 m activity gives markers at 1000, 2000, 3000 and 4000. A
      /// single marker is appended when it is beyond the last one; otherwise it is inserted before
      /// the first larger marker, so the list stays ascending. When the value equals the last
      /// marker, nothing is inserted.
      /// </summary>
      private void AddDistanceSplit(float meters, bool bRepeating) {
         int newIndex = 0;
         try {
            IActivity activity = SelectedActivity;
            changingLapData = true;
            if (bRepeating) {
               ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
               activity.DistanceMarkersMeters.Clear();
               for (float dist = meters ; dist < info.DistanceMeters ; dist += meters) {
                  activity.DistanceMarkersMeters.Add(dist);
               }
            } else {
               if (activity.DistanceMarkersMeters.Count == 0 || activity.DistanceMarkersMeters[activity.DistanceMarkersMeters.Count - 1] < meters) {
                  activity.DistanceMarkersMeters.Add(meters);
                  newIndex = activity.DistanceMarkersMeters.Count - 1;
               } else {
                  newIndex = 0;
                  foreach (Single split in activity.DistanceMarkersMeters) {
                     float f = split;
                     if (f > meters) {
                        activity.DistanceMarkersMeters.Insert(newIndex, meters);
                        break;
                     }
                     newIndex++;
                  }
               }
            }
            ActivityInfoCache.Instance.ClearInfo(activity);
         } finally {
            changingLapData = false;
         }
         RefreshControls();
         lapList.RefreshRowData(true);
         lapList.SelectedItems = new object[] { TreeLaps[newIndex] };
      }

      /// <summary>
      /// Opens the lap editor prefilled from the recorded details. A value the user left as
      /// calculated, or left at zero, is not written back. Only real changes set bChanged, and only
      /// then are the cache and the page refreshed.
      /// </summary>
      private void EditSplit(int splitNumber) {
         IActivity activity = SelectedActivity;
         if (activity == null) { return; }

         ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
         if (splitNumber >= 0 && splitNumber < info.RecordedLapDetailInfo.Count) {
            LapDetailInfo detailInfo = info.RecordedLapDetailInfo[splitNumber];
            EditLapDetails edit = new EditLapDetails(splitNumber);
            edit.HasFractionalSeconds = lapList.HasFractionalSeconds;
            edit.ThemeChanged(Theme);
            edit.Activity = activity;
            edit.Rest = detailInfo.Rest;
            edit.EndTime = detailInfo.EndElapsed;
            edit.EndDistanceMeters = detailInfo.EndDistanceMeters;
            edit.ElevationChangeMeters = detailInfo.ElevationChangeMeters;
            edit.AverageHeartRate = detailInfo.AverageHeartRatePerMinute;
            edit.Notes = detailInfo.Notes;
            if (edit.ShowDialog() == DialogResult.OK) {
               bool bChanged = false;
               try {
                  changingLapData = true;

                  // If we're passed the laps entered in the activity, use it, otherwise we need
                  // to add another one (which happens when they enter more data without overwriting
                  // and they hit the "Use Device Data" button.)
                  ILapInfo lap = null;
                  if (splitNumber < activity.Laps.Count) {
                     lap = activity.Laps[splitNumber];
                     // A typed end distance becomes this lap's distance. The difference from the
                     // computed distance is balanced against the following laps. Example: computed
                     // 1000 m, typed 1200 m gives diff 200, which is taken from the next laps that
                     // have a set distance, in order, until it is used up. A diff of -150 adds 150
                     // m to the next lap.
                     if (!edit.IsDistanceCalculated && edit.EndDistanceMeters != 0.0f) {
                        float distMeters = edit.EndDistanceMeters - info.RecordedLapDetailInfo[splitNumber].StartDistanceMeters;
                        float diff = distMeters - detailInfo.LapDistanceMeters;
                        if (distMeters != lap.TotalDistanceMeters && diff != 0.0f) {
                           bChanged = true;
                           lap.TotalDistanceMeters = distMeters;
                           int diffIndex = splitNumber + 1;
                           if (diff > 0.0f) {
                              // Walk down the list, subtracting from the others, until the diff is resolved.
                              while (diffIndex < activity.Laps.Count && diff > 0) {
                                 ILapInfo nextLap = activity.Laps[diffIndex];
                                 if (!float.IsNaN(nextLap.TotalDistanceMeters)) {
                                    float subtract = Math.Min(diff, nextLap.TotalDistanceMeters);
                                    if (subtract > 0) {
                                       nextLap.TotalDistanceMeters -= subtract;
                                       diff -= subtract;
                                    }
                                 }
                                 diffIndex++;
                              }
                           } else if (diff < 0.0f && diffIndex < activity.Laps.Count) {
                              // We've got extra - just add it to the next item.
                              activity.Laps[diffIndex].TotalDistanceMeters -= diff;
                           }
                        }
                     }
                  } else {
                     // Need to add this one...
                     TimeSpan tsTime = DateTimeRangeSeries.TimeNotPaused(detailInfo.StartTime, detailInfo.EndTime, activity.TimerPauses);
                     bChanged = true;
                     activity.Laps.Add(detailInfo.StartTime, tsTime);
                     lap = activity.Laps[activity.Laps.Count - 1];
                     if (!edit.IsDistanceCalculated && edit.EndDistanceMeters != 0.0f) {
                        float distMeters = edit.EndDistanceMeters - info.RecordedLapDetailInfo[splitNumber].StartDistanceMeters;
                        float diff = distMeters - detailInfo.LapDistanceMeters;
                        if (diff != 0) {
                           // Let's just assume that whole diff was entered here...
                           activity.Laps[splitNumber].TotalDistanceMeters = distMeters;
                        }
                     }
                  }
                  // Elevation, heart rate, rest and notes are compared against the lap so that
                  // unchanged values do not count as a change.
                  if (lap != null) {
                     if (!edit.IsElevationCalculated && edit.ElevationChangeMeters != 0.0f && edit.ElevationChangeMeters != lap.ElevationChangeMeters) {
                        bChanged = true;
                        lap.ElevationChangeMeters = edit.ElevationChangeMeters;
                     }
                     if (!edit.IsHeartRateCalculated && edit.AverageHeartRate != 0.0f && edit.AverageHeartRate != lap.AverageHeartRatePerMinute) {
                        bChanged = true;
                        lap.AverageHeartRatePerMinute = edit.AverageHeartRate;
                     }
                     if (lap.Rest != edit.Rest) {
                        bChanged = true;
                        lap.Rest = edit.Rest;
                     }
                     if (lap.Notes != edit.Notes) {
                        bChanged = true;
                        lap.Notes = edit.Notes;
                     }
                  }
               }
               finally {
                  changingLapData = false;
               }
               // The selection is set again after the rebuild.
               if (bChanged) {
                  ActivityInfoCache.Instance.ClearInfo(activity);
                  RefreshControls();
                  lapList.SelectedItems = new object[] { SelectedLap }; // It may have reordered. Need to refresh the selection.
               }
            }
         }
      }

      /// <summary>
      /// CustomTime removal hands the removed lap's time to the next lap. Example without pauses: a
      /// lap starting 10:20 followed by a 10-minute lap at 10:30 leaves that next lap starting
      /// 10:20 with 20 minutes. If the next lap has a set distance, it also gains the removed lap's
      /// distance, or the recorded distance when none was set. CustomDistance removal simply
      /// deletes the marker at that index.
      /// </summary>
      private void RemoveSplit(int splitNumber) {
         IActivity activity = SelectedActivity;
         if (activity == null) { return; }

         ActivitySplit.SplitTypes splitType = SplitType;
         bool bChanged = false;
         try {
            changingLapData = true;
            IList<LapDetailInfo> loggedLaps = TreeLaps;
            if (splitType == ActivitySplit.SplitTypes.CustomTime) {
               if (splitNumber >= 0 && splitNumber < activity.Laps.Count) {
                  if (splitNumber < activity.Laps.Count - 1) {
                     // We need to update the next lap in line to continue the chain of run/pause time.
                     DateTime splitStart = activity.Laps[splitNumber].StartTime;
                     DateTime nextStart = activity.Laps[splitNumber + 1].StartTime;
                     TimeSpan diff = DateTimeRangeSeries.TimeNotPaused(splitStart, nextStart, activity.TimerPauses);
                     activity.Laps[splitNumber + 1].StartTime = splitStart;
                     activity.Laps[splitNumber + 1].TotalTime += diff;
                     // Update the next lap with any distance setting
                     if (!float.IsNaN(activity.Laps[splitNumber + 1].TotalDistanceMeters)) {
                        float distMeters = activity.Laps[splitNumber].TotalDistanceMeters;
                        if (float.IsNaN(distMeters)) {
                           // Not distance set, use any time recorded data
                           ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                           if (splitNumber < info.RecordedLapDetailInfo.Count) {
                              LapDetailInfo lapInfo = info.RecordedLapDetailInfo[splitNumber];
                              distMeters = lapInfo.LapDistanceMeters;
                           }
                        }
                        activity.Laps[splitNumber + 1].TotalDistanceMeters += distMeters;
                     }
                  }
                  activity.Laps.Remove(activity.Laps[splitNumber]);
                  bChanged = true;
               }
            } else if (splitType == ActivitySplit.SplitTypes.CustomDistance) {
               if (splitNumber >= 0 && splitNumber < activity.DistanceMarkersMeters.Count) {
                  activity.DistanceMarkersMeters.Remove(activity.DistanceMarkersMeters[splitNumber]);
                  bChanged = true;
               }
            }
         }
         finally {
            changingLapData = false;
         }
         if (bChanged) {
            ActivityInfoCache.Instance.ClearInfo(activity);
            RefreshControls();
         }
      }

      /// <summary>
      /// Maps the route selection back onto the page. The upper end of the selected time range, or
      /// of the first marked range when nothing is selected, is looked up on the moving distance
      /// track and remembered for the add dialogs. The list row containing that moment is then
      /// selected.
      /// </summary>
      private void OnRouteSelectionChanged() {
         IActivity activity = SelectedActivity;
         if (refreshingRouteSelection || activity == null) { return; }

         try {
            refreshingTreeSelection = true;
            routeDistanceSelected = float.NaN;
            routeTimeSelected = DateTime.MinValue;

            IValueRange<DateTime> selectedTime;
            IValueRangeSeries<DateTime> markedTimes;
            GetActivityRouteSelection(out selectedTime, out markedTimes);
            if (selectedTime == null) {
               selectedTime = new ValueRange<DateTime>(DateTime.MinValue, DateTime.MinValue);
               if (markedTimes != null && markedTimes.Count > 0) {
                  selectedTime = markedTimes[0];
               }
            }
            if (selectedTime.Upper != DateTime.MinValue && activity != null) {
               ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
               INumericTimeDataSeries track = info.MovingDistanceMetersTrack;
               if (track != null && track.Count > 0) {
                  ITimeValueEntry<float> entry = track.GetInterpolatedValue(selectedTime.Upper);
                  if (entry != null) {
                     routeDistanceSelected = entry.Value;
                     routeTimeSelected = selectedTime.Upper;
                  }
               }
            }

            // Selects the first row whose end is no more than one second before the route time.
            // Example: rows ending 10:05 and 10:10 with a route time of 10:07 skip the first (2
            // minutes) and select the second. The chart follows, and buttons are updated directly,
            // since the list handler is guarded.
            if (routeTimeSelected != DateTime.MinValue) {
               foreach (LapDetailInfo lap in TreeLaps) {
                  TimeSpan diff = routeTimeSelected - lap.EndTime;
                  if (diff.TotalSeconds < 1) {
                     bool old = refreshingTreeSelection;
                     try {
                        refreshingTreeSelection = true;
                        lapList.Selected = new LapDetailInfo[] { lap };
                        RefreshListButtons();
                        chart.SetSelectedLap(SelectedLap);
                     } finally {
                        refreshingTreeSelection = old;
                     }
                     break;
                  }
               }
            }
         } finally {
            refreshingTreeSelection = false;
         }
      }

      /// <summary>
      /// Uses the first selection entry whose reference id matches the activity and stops there.
      /// Distance-based selections are turned into time ranges through the activity's GPS route,
      /// and these replace the time ranges taken from the entry. With no matching entry both
      /// outputs stay null.
      /// </summary>
      private void GetActivityRouteSelection(out IValueRange<DateTime> selectedTime, out IValueRangeSeries<DateTime> markedTimes) {
         selectedTime = null;
         markedTimes = null;

         IActivity activity = SelectedActivity;
         foreach (IItemTrackSelectionInfo selectInfo in RouteSelectionProvider.SelectedItems) {
            if (selectInfo.ItemReferenceId == activity.ReferenceId) {
               selectedTime = selectInfo.SelectedTime;
               markedTimes = selectInfo.MarkedTimes;
               if (selectInfo.SelectedDistance != null || (selectInfo.MarkedDistances != null && activity.GPSRoute != null)) {
                  if (selectInfo.SelectedDistance != null) {
                     IList<IValueRange<double>> ranges = new IValueRange<double>[] { selectInfo.SelectedDistance };
                     IList<IValueRange<DateTime>> results = DistancesToTimes(activity.GPSRoute, ranges);
                     if (results.Count > 0) {
                        selectedTime = results[0];
                     }
                  }
                  if (selectInfo.MarkedDistances != null) {
                     List<IValueRange<double>> ranges = new List<IValueRange<double>>();
                     foreach (IValueRange<double> range in selectInfo.MarkedDistances) {
                        ranges.Add(range);
                     }
                     IList<IValueRange<DateTime>> results = DistancesToTimes(activity.GPSRoute, ranges);
                     markedTimes = new ValueRangeSeries<DateTime>();
                     foreach (IValueRange<DateTime> result in results) {
                        markedTimes.Add(result);
                     }
                  }
               }
               return;
            }
         }
      }

      /// <summary>
      /// The segments come back in pairs, and the toggling flag keeps only the second of each pair:
      /// the second, fourth and so on. Each kept, non-empty segment becomes a time range from its
      /// first point to its last.
      /// </summary>
      private static IList<IValueRange<DateTime>> DistancesToTimes(IGPSRoute route, IList<IValueRange<double>> distanceMetersRanges) {
         IList<IValueRange<DateTime>> results = new List<IValueRange<DateTime>>();

         bool valid = false;
         foreach (IGPSRoute selectedSegment in DravoVanSoftware.SportTracks.UI.Controls.Mapping.RouteControl.RouteSelectionSegment.GetRouteSegmentsForDistanceRanges(route, distanceMetersRanges)) {
            if (valid && selectedSegment.Count > 0) {
               results.Add(new ValueRange<DateTime>(selectedSegment.StartTime.AddSeconds(selectedSegment[0].ElapsedSeconds), selectedSegment.StartTime.AddSeconds(selectedSegment[selectedSegment.Count - 1].ElapsedSeconds)));
            }
            valid = !valid;
         }
         return results;
      }
   }
}
