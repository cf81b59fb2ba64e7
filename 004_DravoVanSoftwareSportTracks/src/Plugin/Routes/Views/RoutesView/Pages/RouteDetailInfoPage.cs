/*
 * Shows and edits the category, distance and description of the selected route, and hosts a route
 * detail chart under them. The constructor binds text boxes to route properties through model
 * accessors. OnSelectedItemsChanged hands the route to those accessors and to the chart, and
 * RefreshControls copies model values into the boxes or blanks them when no route is selected.
 * Distance display units follow the application and its system preferences. Selected ranges flow
 * both ways: the chart's selected-distance event goes to RefreshRouteSelectedDistances, and
 * changes from the route selection provider are pushed back into the chart unless the page is
 * hidden or the refreshing flag is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using DravoVanSoftware.SportTracks.UI.Forms;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView.Pages
{
  internal class RouteDetailInfoPage : RouteDetailPage
  {
    /// <summary>
    /// The GUID is handed to the base class; the accessor and control lists built here drive the
    /// refresh, theme and enable logic further down, so a new field has to be added to the matching
    /// lists to be themed, cleared or enabled.
    /// </summary>
    public RouteDetailInfoPage()
      : base(new Guid("15b9309d-6938-4d09-8cdf-2dc6def38995"))
    {
      InitializeComponent();

      TextBoxStringModelAccessor categoryAccessor =
        new TextBoxStringModelAccessor(categoryTextBox, null, "Category"); // do not localize
      // The category button opens a hierarchy picker over all route categories in the logbook,
      // passing ':' as the separator, and writes the choice through the same accessor that binds
      // the box.
      categoryTextBox.ButtonClick += delegate { categoryAccessor.SelectFromHierarchyTree(Theme, Route.Categories(Logbook.Routes), ':'); };

      // Kept in a field because SetDistanceUnits later changes its units, precision and format
      // string.
      distanceAccessor =
        new TextBoxLengthModelAccessor(distanceTextBox, null, "TotalDistanceMeters"); // do not localize

      modelAccessors = new IControlModelAccessor[]
                         {
                           categoryAccessor,
                           distanceAccessor,
                           new TextBoxStringModelAccessor(descriptionTextBox, null, "Description") // do not localize
                         };

      allLabelControls = new Label[] { categoryLabel, distanceLabel, descriptionLabel };
      // distanceTextBox is left out of this list, so RefreshControls never enables it and it stays
      // disabled as set in the designer; ThemeChanged themes it on its own.
      allDataControls = new Control[] { categoryTextBox, descriptionTextBox };
      allTextControls = new DravoVanSoftware.Common.Visuals.TextBox[] { categoryTextBox, distanceTextBox, descriptionTextBox };

      maximizeViewButton.CenterImage = CommonResources.Images.View2PaneLowerHalf16;
      // Reads the height of whichever chart layout row holds the toolbar, which the designer sets
      // to 22.
      chartToolsRowHeight = chartLayoutPanel.RowStyles[chartLayoutPanel.GetCellPosition(chartToolbar).Row].Height;
      chartToolbar.Chart = chart;

      // Links the banner to the chart and offers every provider in
      // RouteDetailChart.AllChartProviders as a chart type.
      chartBannerController = new ChartTypeBannerController<RouteDetailChart.IRouteDetailChartDataProvider>(chartBanner, chart);
      chartBannerController.AvailableChartTypes = RouteDetailChart.AllChartProviders;

      chart.SelectedDistanceChanged += OnChartSelectedDistanceChanged;
    }

    #region Component Designer generated code

    private System.ComponentModel.IContainer components;
    private DravoVanSoftware.Common.Visuals.TextBox distanceTextBox;
    private System.Windows.Forms.Label distanceLabel;
    private DravoVanSoftware.Common.Visuals.TextBox categoryTextBox;
    private System.Windows.Forms.Label categoryLabel;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
    private System.Windows.Forms.Label descriptionLabel;
    private DravoVanSoftware.Common.Visuals.TextBox descriptionTextBox;
    private DravoVanSoftware.Common.Visuals.Panel chartPanel;
    protected DravoVanSoftware.Common.Visuals.ActionBanner chartBanner;
    protected DravoVanSoftware.Common.Visuals.Button maximizeViewButton;
    private System.Windows.Forms.TableLayoutPanel chartLayoutPanel;
    private DravoVanSoftware.SportTracks.UI.Controls.Chart.RouteDetailChart chart;
    private DravoVanSoftware.SportTracks.UI.Controls.Chart.ConfiguredChartToolBar chartToolbar;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.distanceTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
      this.distanceLabel = new System.Windows.Forms.Label();
      this.categoryTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
      this.categoryLabel = new System.Windows.Forms.Label();
      this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.descriptionLabel = new System.Windows.Forms.Label();
      this.descriptionTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
      this.chartPanel = new DravoVanSoftware.Common.Visuals.Panel();
      this.chartLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.chart = new DravoVanSoftware.SportTracks.UI.Controls.Chart.RouteDetailChart();
      this.chartToolbar = new DravoVanSoftware.SportTracks.UI.Controls.Chart.ConfiguredChartToolBar();
      this.chartBanner = new DravoVanSoftware.Common.Visuals.ActionBanner();
      this.maximizeViewButton = new DravoVanSoftware.Common.Visuals.Button();
      this.tableLayoutPanel.SuspendLayout();
      this.chartPanel.SuspendLayout();
      this.chartLayoutPanel.SuspendLayout();
      this.chartBanner.SuspendLayout();
      this.SuspendLayout();
      // 
      // distanceTextBox
      // 
      this.distanceTextBox.AcceptsReturn = false;
      this.distanceTextBox.AcceptsTab = false;
      this.distanceTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.distanceTextBox.BackColor = System.Drawing.Color.White;
      this.distanceTextBox.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
      this.distanceTextBox.ButtonImage = null;
      this.distanceTextBox.Enabled = false;
      this.distanceTextBox.Location = new System.Drawing.Point(110, 22);
      this.distanceTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
      this.distanceTextBox.MaxLength = 32767;
      this.distanceTextBox.Multiline = false;
      this.distanceTextBox.Name = "distanceTextBox";
      this.distanceTextBox.ReadOnly = false;
      this.distanceTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
      this.distanceTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
      this.distanceTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.distanceTextBox.Size = new System.Drawing.Size(190, 19);
      this.distanceTextBox.TabIndex = 3;
      this.distanceTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
      // 
      // distanceLabel
      // 
      this.distanceLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.distanceLabel.Location = new System.Drawing.Point(0, 25);
      this.distanceLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
      this.distanceLabel.Name = "distanceLabel";
      this.distanceLabel.Size = new System.Drawing.Size(107, 14);
      this.distanceLabel.TabIndex = 2;
      this.distanceLabel.Text = "Distance:";
      // 
      // categoryTextBox
      // 
      this.categoryTextBox.AcceptsReturn = false;
      this.categoryTextBox.AcceptsTab = false;
      this.categoryTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.categoryTextBox.BackColor = System.Drawing.Color.White;
      this.categoryTextBox.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
      this.categoryTextBox.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
      this.categoryTextBox.Location = new System.Drawing.Point(110, 0);
      this.categoryTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
      this.categoryTextBox.MaxLength = 32767;
      this.categoryTextBox.Multiline = false;
      this.categoryTextBox.Name = "categoryTextBox";
      this.categoryTextBox.ReadOnly = false;
      this.categoryTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
      this.categoryTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
      this.categoryTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.categoryTextBox.Size = new System.Drawing.Size(190, 19);
      this.categoryTextBox.TabIndex = 1;
      this.categoryTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
      // 
      // categoryLabel
      // 
      this.categoryLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.categoryLabel.Location = new System.Drawing.Point(0, 3);
      this.categoryLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
      this.categoryLabel.Name = "categoryLabel";
      this.categoryLabel.Size = new System.Drawing.Size(107, 14);
      this.categoryLabel.TabIndex = 0;
      this.categoryLabel.Text = "Category:";
      // 
      // tableLayoutPanel
      // 
      this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.tableLayoutPanel.ColumnCount = 2;
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 110F));
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel.Controls.Add(this.descriptionLabel, 0, 2);
      this.tableLayoutPanel.Controls.Add(this.categoryLabel, 0, 0);
      this.tableLayoutPanel.Controls.Add(this.distanceTextBox, 1, 1);
      this.tableLayoutPanel.Controls.Add(this.distanceLabel, 0, 1);
      this.tableLayoutPanel.Controls.Add(this.categoryTextBox, 1, 0);
      this.tableLayoutPanel.Controls.Add(this.descriptionTextBox, 1, 2);
      this.tableLayoutPanel.Controls.Add(this.chartPanel, 0, 3);
      this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
      this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
      this.tableLayoutPanel.Name = "tableLayoutPanel";
      this.tableLayoutPanel.RowCount = 4;
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel.Size = new System.Drawing.Size(300, 414);
      this.tableLayoutPanel.TabIndex = 4;
      // 
      // descriptionLabel
      // 
      this.descriptionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.descriptionLabel.Location = new System.Drawing.Point(0, 47);
      this.descriptionLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
      this.descriptionLabel.Name = "descriptionLabel";
      this.descriptionLabel.Size = new System.Drawing.Size(107, 14);
      this.descriptionLabel.TabIndex = 4;
      this.descriptionLabel.Text = "Description:";
      // 
      // descriptionTextBox
      // 
      this.descriptionTextBox.AcceptsReturn = false;
      this.descriptionTextBox.AcceptsTab = false;
      this.descriptionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.descriptionTextBox.BackColor = System.Drawing.Color.White;
      this.descriptionTextBox.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
      this.descriptionTextBox.ButtonImage = null;
      this.descriptionTextBox.Location = new System.Drawing.Point(110, 44);
      this.descriptionTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 5);
      this.descriptionTextBox.MaxLength = 32767;
      this.descriptionTextBox.Multiline = false;
      this.descriptionTextBox.Name = "descriptionTextBox";
      this.descriptionTextBox.ReadOnly = false;
      this.descriptionTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
      this.descriptionTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
      this.descriptionTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.descriptionTextBox.Size = new System.Drawing.Size(190, 19);
      this.descriptionTextBox.TabIndex = 5;
      this.descriptionTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
      // 
      // chartPanel
      // 
      this.chartPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.chartPanel.BackColor = System.Drawing.Color.Transparent;
      this.chartPanel.BorderColor = System.Drawing.Color.Gray;
      this.tableLayoutPanel.SetColumnSpan(this.chartPanel, 2);
      this.chartPanel.Controls.Add(this.chartLayoutPanel);
      this.chartPanel.Controls.Add(this.chartBanner);
      this.chartPanel.HeadingBackColor = System.Drawing.Color.LightBlue;
      this.chartPanel.HeadingFont = null;
      this.chartPanel.HeadingLeftMargin = 0;
      this.chartPanel.HeadingText = null;
      this.chartPanel.HeadingTextColor = System.Drawing.Color.Black;
      this.chartPanel.HeadingTopMargin = 3;
      this.chartPanel.Location = new System.Drawing.Point(0, 68);
      this.chartPanel.Margin = new System.Windows.Forms.Padding(0);
      this.chartPanel.Name = "chartPanel";
      this.chartPanel.Size = new System.Drawing.Size(300, 346);
      this.chartPanel.TabIndex = 6;
      // 
      // chartLayoutPanel
      // 
      this.chartLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.chartLayoutPanel.ColumnCount = 1;
      this.chartLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.chartLayoutPanel.Controls.Add(this.chart, 0, 1);
      this.chartLayoutPanel.Controls.Add(this.chartToolbar, 0, 0);
      this.chartLayoutPanel.Location = new System.Drawing.Point(0, 23);
      this.chartLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
      this.chartLayoutPanel.Name = "chartLayoutPanel";
      this.chartLayoutPanel.RowCount = 2;
      this.chartLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
      this.chartLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.chartLayoutPanel.Size = new System.Drawing.Size(300, 323);
      this.chartLayoutPanel.TabIndex = 11;
      // 
      // chart
      // 
      this.chart.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.chart.BackColor = System.Drawing.Color.Transparent;
      this.chart.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.None;
      this.chart.Location = new System.Drawing.Point(3, 22);
      this.chart.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
      this.chart.Name = "chart";
      this.chart.Padding = new System.Windows.Forms.Padding(5);
      this.chart.Size = new System.Drawing.Size(294, 298);
      this.chart.TabIndex = 3;
      // 
      // chartToolbar
      // 
      this.chartToolbar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.chartToolbar.BottomBorder = true;
      this.chartToolbar.Location = new System.Drawing.Point(3, 0);
      this.chartToolbar.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
      this.chartToolbar.Name = "chartToolbar";
      this.chartToolbar.Size = new System.Drawing.Size(294, 22);
      this.chartToolbar.TabIndex = 2;
      // 
      // chartBanner
      // 
      this.chartBanner.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.chartBanner.BackColor = System.Drawing.Color.Transparent;
      this.chartBanner.Controls.Add(this.maximizeViewButton);
      this.chartBanner.HasMenuButton = true;
      this.chartBanner.Location = new System.Drawing.Point(0, 0);
      this.chartBanner.Name = "chartBanner";
      this.chartBanner.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.chartBanner.Size = new System.Drawing.Size(300, 22);
      this.chartBanner.Style = DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle.Header2;
      this.chartBanner.TabIndex = 2;
      this.chartBanner.Text = "Chart";
      this.chartBanner.UseStyleFont = true;
      // 
      // maximizeViewButton
      // 
      this.maximizeViewButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.maximizeViewButton.BackColor = System.Drawing.Color.Transparent;
      this.maximizeViewButton.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
      this.maximizeViewButton.CenterImage = null;
      this.maximizeViewButton.DialogResult = System.Windows.Forms.DialogResult.None;
      this.maximizeViewButton.HyperlinkStyle = false;
      this.maximizeViewButton.ImageMargin = 2;
      this.maximizeViewButton.LeftImage = null;
      this.maximizeViewButton.Location = new System.Drawing.Point(253, 0);
      this.maximizeViewButton.Name = "maximizeViewButton";
      this.maximizeViewButton.PushStyle = true;
      this.maximizeViewButton.RightImage = null;
      this.maximizeViewButton.Size = new System.Drawing.Size(21, 21);
      this.maximizeViewButton.TabIndex = 13;
      this.maximizeViewButton.TextAlign = System.Drawing.StringAlignment.Center;
      this.maximizeViewButton.TextLeftMargin = 2;
      this.maximizeViewButton.TextRightMargin = 2;
      this.maximizeViewButton.Visible = false;
      // 
      // RouteDetailInfoPage
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.Controls.Add(this.tableLayoutPanel);
      this.Name = "RouteDetailInfoPage";
      this.Size = new System.Drawing.Size(300, 414);
      this.tableLayoutPanel.ResumeLayout(false);
      this.chartPanel.ResumeLayout(false);
      this.chartLayoutPanel.ResumeLayout(false);
      this.chartBanner.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion

    #region UI Events

    public override void ThemeChanged(ITheme visualTheme)
    {
      base.ThemeChanged(visualTheme);
      ControlUtils.ThemeChanged(visualTheme, allLabelControls);
      ControlUtils.ThemeChanged(visualTheme, allDataControls);
      distanceTextBox.ThemeChanged(visualTheme);
      chartPanel.ThemeChanged(visualTheme);
      // Set after chartPanel's own ThemeChanged call, so the theme's window color wins over
      // whatever that call set.
      chartPanel.BackColor = visualTheme.Window;
      chartBannerController.ThemeChanged(visualTheme);
      chart.ThemeChanged(visualTheme);
    }

    public override void UICultureChanged(System.Globalization.CultureInfo culture)
    {
      base.UICultureChanged(culture);

      // Rebuilt from shared resources with a trailing colon, replacing the designer's fixed
      // English text.
      categoryLabel.Text = CommonResources.Text.LabelCategory + ":";
      distanceLabel.Text = CommonResources.Text.LabelDistance + ":";
      descriptionLabel.Text = CommonResources.Text.LabelDescription + ":";

      chartBannerController.UICultureChanged(culture);
      chartToolbar.UICultureChanged(culture);
      chart.UICultureChanged(culture);
    }

    public override string PageName
    {
      get { return Properties.Resources.UI_Views_Routes_bannerRouteDetailSummary_Text; }
    }

    #endregion

    #region Event Handlers

    protected override void OnApplicationChanged()
    {
      base.OnApplicationChanged();
      // Reapplies the unit settings to the distance accessor each time the application changes.
      SetDistanceUnits(DistanceUnits);
    }

    protected override void OnSystemPreferencesPropertyChanged(string propertyName)
    {
      base.OnSystemPreferencesPropertyChanged(propertyName);

      // Only DistanceUnits is handled; other property names have no effect here.
      switch (propertyName)
      {
        case "DistanceUnits":
          SetDistanceUnits(DistanceUnits);
          break;
      }
    }

    protected override void OnSelectedItemsChanged()
    {
      // A null route is also passed to the accessors and, below, to the chart.
      ControlModelAccessors.SetModel(SelectedRoute, modelAccessors);
      base.OnSelectedItemsChanged();

      // if a route is selected, then enable the chart toolbar, otherwise disable it.
      chartToolbar.Enabled = (SelectedRoute != null);
      chart.Route = SelectedRoute;
    }

    protected override void OnRouteSelectionProviderChanged()
    {
      base.OnRouteSelectionProviderChanged();
      if (RouteSelectionProvider != null)
      {
        RouteSelectionProvider.SelectedItemsChanged +=
          delegate 
          { 
            // Selection changes made elsewhere are ignored while this page is not visible.
            if (!Visible)
              return;
            OnRouteSelectionChanged(); 
          };
      }
    }

    /// <summary>
    /// With a route, the accessors copy model values into the boxes; without one, every text box is
    /// cleared. Data controls are then enabled only when a route exists.
    /// </summary>
    protected override void RefreshControls()
    {
      IRoute route = SelectedRoute;

      if (route != null)
      {
        ControlModelAccessors.UpdateControls(modelAccessors);
      }
      else
      {
        ControlUtils.SetText("", allTextControls);
      }

      ControlUtils.SetEnabled(route != null, allDataControls);
    }

    void SetDistanceUnits(Length.Units units)
    {
      distanceAccessor.DisplayUnits = units;
      // For example, if DefaultDecimalPrecision returns 2 for the units, the format string becomes
      // "N2u".
      distanceAccessor.DisplayRoudingPrecision = Length.DefaultDecimalPrecision(units);
      distanceAccessor.FormatString = "N" + distanceAccessor.DisplayRoudingPrecision + "u";
    }

    void OnChartSelectedDistanceChanged(object sender, RouteDetailChart.SelectedDistanceChangedEventArgs e)
    {
      // Passes the chart's from and to values straight on.
      RefreshRouteSelectedDistances(e.From, e.To);
    }

    void OnRouteSelectionChanged()
    {
      // ignore state changes the form caused while updating the route selection state
      if (refreshingRouteSelection) return;

      // Null when no route is selected, when no entry matches the route, or when the match has no
      // usable range.
      IValueRange<double> selectedDistance;
      GetRouteSelection(out selectedDistance);

      // if the route has a selection then update selected region display otherwise clear it.
      if (selectedDistance != null && !double.IsNaN(selectedDistance.Lower) && !double.IsNaN(selectedDistance.Upper))
      {
        chart.SetSelectedDistanceMeters((float)selectedDistance.Lower, (float)selectedDistance.Upper);
      }
      else
      {
        // NaN at both ends clears the chart's selected region.
        chart.SetSelectedDistanceMeters(float.NaN, float.NaN);
      }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Scans the provider's selected items and stops at the first entry whose ItemReferenceId
    /// equals the route's ReferenceId. Its range is taken only when it is non-null and the route
    /// has a GPS route; otherwise the result stays null.
    /// </summary>
    void GetRouteSelection(out IValueRange<double> selectedDistance)
    {
      selectedDistance = null;
      IRoute route = SelectedRoute;
      if (route == null)
        return;

      foreach (IItemTrackSelectionInfo selectionInfo in RouteSelectionProvider.SelectedItems)
      {
        if (selectionInfo.ItemReferenceId == route.ReferenceId)
        {
          if (selectionInfo.SelectedDistance != null && route.GPSRoute != null)
          {
            selectedDistance = selectionInfo.SelectedDistance;
          }
          break;
        }
      }
    }
    #endregion

    #region Private Members

    private TextBoxLengthModelAccessor distanceAccessor;
    private IList<IControlModelAccessor> modelAccessors;
    private IList<Label> allLabelControls;
    private IList<Control> allDataControls;
    private IList<DravoVanSoftware.Common.Visuals.TextBox> allTextControls;
    /// <summary>
    /// Created in the constructor and used afterwards for theme and culture updates.
    /// </summary>
    private ChartTypeBannerController<RouteDetailChart.IRouteDetailChartDataProvider> chartBannerController;
    /// <summary>
    /// Toolbar row height captured in the constructor from chartLayoutPanel's row styles.
    /// </summary>
    private float chartToolsRowHeight;

    #endregion
  }
}
