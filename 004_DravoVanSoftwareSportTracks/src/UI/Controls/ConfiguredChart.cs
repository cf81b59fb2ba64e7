using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Forms;
using DravoVanSoftware.Common.Visuals.Chart;
using DravoVanSoftware.Common.Visuals.Chart.Formatter;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Athlete;
using DravoVanSoftware.SportTracks.UI.Forms;
using DravoVanSoftware.SportTracks.Data.Settings;
using System.Collections.Generic;
using DravoVanSoftware.SportTracks.Properties;
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
  /// <summary>
  /// Hosts a configurable chart.
  /// </summary>
  internal class ConfiguredChart<ProviderType> : UserControl
    where ProviderType : IChartDataProvider
  {
    protected LineChart lineChart;
    private ITheme theme;

    /// <summary>
    /// Main series provider. Stays null until Type is first set, and CreateDataSeries draws nothing
    /// while it is null.
    /// </summary>
    private ProviderType chartType;
    private IList<ProviderType> secondaryChartTypes = new List<ProviderType>();
    private IList<ProviderType> availableSecondaryChartTypes = new List<ProviderType>();
    /// <summary>
    /// Set by the Type setter and cleared at the end of RefreshData. Only a change of main type
    /// refits the whole chart, so zoom survives other refreshes.
    /// </summary>
    private bool bAutozoomNextRefresh;

    /// <summary>
    /// Select many axis with the same value/provider.
    /// </summary>
    private IDictionary<ProviderType, IAxis> rightAxis = new Dictionary<ProviderType, IAxis>();

    /// <summary>
    /// Creates sub controls header and sets other values.
    /// </summary>
    public ConfiguredChart()
    {
      // Must run before the synchronizer is built, because the synchronizer subscribes to events
      // on lineChart, which this call creates.
      InitializeComponent();

      //Ugly, but if you do synch immediatly in the other charts, it will run before they are initialized by inherited classes
      new ChartSelectionSynchronizaton(lineChart);
    }

    #region Datasource properties
    /// <summary>
    /// Type of dataseries.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ProviderType Type
    {
      get
      {
        return chartType;
      }
      set
      {
        // The check uses Id, not reference, so assigning a different provider instance with the
        // same Id neither refreshes nor refits. The first assignment always passes because
        // chartType is null.
        if (chartType == null || chartType.Id != value.Id)
        {
          chartType = value;
          bAutozoomNextRefresh = true;
          RefreshData();
        }
      }
    }

    /// <summary>
    /// Chart types to show with the second y-axis. Must be a subset of AvailableSecondaryTypes.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IList<ProviderType> SecondaryTypes
    {
      get
      {
        return secondaryChartTypes;
      }
      set
      {
        // The list is stored as given, not copied. Changing it later in place does not refresh the
        // chart until RefreshData is called.
        secondaryChartTypes = value;
        RefreshData();
      }
    }
    /// <summary>
    /// All available chart types. Any selected types in SecondaryTypes must reside in this list.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IList<ProviderType> AvailableSecondaryTypes
    {
      get
      {
        return availableSecondaryChartTypes;
      }
      set
      {
        availableSecondaryChartTypes = value;
      }
    }

    /// <summary>
    /// Occurs when a user has changed the types of second Y-axis charts.
    /// </summary>
    public event EventHandler SecondaryTypesChanged;
    #endregion
    #region Public Methods
    /// <summary>
    /// Shows a dialog to select more charts to view.
    /// </summary>
    public void SelectMoreCharts()
    {
      //Create a string of what we've got
      IList<string> selectedIds = new List<string>();
      // Only compatible providers seed the dialog, so a selected type that matches the main type
      // or is not in AvailableSecondaryTypes is dropped once the user confirms.
      IList<ProviderType> chartProviders = CompatibleSecondaryChartDataProviders;
      foreach (ProviderType ap in chartProviders)
      {
        selectedIds.Add(ap.Id);
      }

      if (SelectMoreCharts(AvailableSecondaryTypes, ref selectedIds))
      {
        IList<ProviderType> newSelectedProviders = new List<ProviderType>();
        // The new list follows the dialog's order of Ids. Ids that match no available provider are
        // dropped silently, and the first provider with a matching Id wins.
        foreach (string columnId in selectedIds)
        {
          foreach (ProviderType ap in AvailableSecondaryTypes)
          {
            if (ap.Id == columnId)
            {
              newSelectedProviders.Add(ap);
              break;
            }
          }
        }
        SecondaryTypes = newSelectedProviders;

        if (SecondaryTypesChanged != null)
          SecondaryTypesChanged(this, null);
      }
    }
    #region Refresh methods
    /// <summary>
    /// Refreshes the data to display.
    /// </summary>
    public void RefreshData()
    {
      bool bOKToEndUpdate = true;
      try
      {
        // BeginUpdate reports whether this call opened the update. EndUpdate runs only in that
        // case, so a nested refresh does not close an outer caller's update.
        bOKToEndUpdate = lineChart.BeginUpdate();

        CreateDataSeries();

        if (bAutozoomNextRefresh)
        {
          lineChart.AutozoomToData(true); //When setting a new dataset fit to window always
        }

        RefreshSelectedRanges();

        // Cleared only after a refresh succeeds. If CreateDataSeries throws, the next refresh
        // still autozooms.
        bAutozoomNextRefresh = false;
      }
      finally
      {
        if (bOKToEndUpdate)
        {
          lineChart.EndUpdate();
        }
      }

      // Runs outside the update block. Subclasses may show or hide the menu depending on data
      // state that this refresh has just set.
      RefreshChartContextMenu();
    }
    #endregion

    /// <summary>
    /// Opens a save as dialog for saving the chart as an image.
    /// </summary>
    public virtual void SaveToImage()
    {
      // Throws if chartType has not been set yet.
      SaveToImage(chartType.Name);
    }

    /// <summary>
    /// Fits the chart to the window.
    /// </summary>
    public void FitToWindow()
    {
      lineChart.AutozoomToData(false);
    }

    /// <summary>
    /// Zooms into the chart.
    /// </summary>
    public void ZoomIn()
    {
      lineChart.ZoomIn();
    }

    /// <summary>
    /// Zooms out the chart.
    /// </summary>
    public void ZoomOut()
    {
      lineChart.ZoomOut();
    }

    /// <summary>
    /// Copies the chart to the clipboard.
    /// </summary>
    public void CopyToClipboard()
    {
      //Draw chart to bitmap
      Bitmap bitmap = new Bitmap(lineChart.Width, lineChart.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
      lineChart.DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));

      //Set image
      Clipboard.SetImage(bitmap);
    }
    #endregion

    #region ISportTracksUITheme Members
    public void ThemeChanged(ITheme visualTheme)
    {
      lineChart.ThemeChanged(visualTheme);
      theme = visualTheme;
    }
    #endregion

    #region Protected Methods
    protected void SaveToImage(string description)
    {
      SaveChartImage saveDialog = new SaveChartImage();
      saveDialog.ThemeChanged(theme);
      saveDialog.SetFilename(description);
      if (saveDialog.ShowDialog() == DialogResult.OK)
      {
        // ImageSize indexes into ImageSizes, so the dialog must keep the two in step.
        lineChart.SaveImage(saveDialog.ImageSizes[saveDialog.ImageSize], saveDialog.FileName, saveDialog.ImageFormat);
      }
    }
    /// <summary>
    /// Creates/updates dataseries and adds it to the chart.
    /// </summary>
    protected virtual void CreateDataSeries()
    {
      if (chartType == null) //If it hasn't been set yet
      {
        return;
      }

      // Collects only the axes that ended up with data. Axes for providers that were dropped or
      // returned nothing are discarded when this replaces rightAxis.
      IDictionary<ProviderType, IAxis> newRightAxis = new Dictionary<ProviderType, IAxis>();

      lineChart.DataSeries.Clear();
      lineChart.YAxisRight.Clear();

      // Secondary axes are built only when the main series has data. With an empty main series the
      // chart stays cleared and rightAxis becomes empty.
      if (AddDataSeries(lineChart, lineChart.YAxis, chartType))
      {
        lineChart.YAxis.Label = chartType.ChartAxisLabel;
        lineChart.YAxis.Formatter = chartType.ChartAxisFormatter;
        lineChart.YAxis.ChartLines = true;

        IList<ProviderType> chartProviders = CompatibleSecondaryChartDataProviders;
        foreach (ProviderType ap in chartProviders)
        {
          IAxis newAxis = null;
          bool newlyCreated = false;
          // An existing axis object is reused for a provider that is still selected, so its
          // current zoom survives the refresh. Only brand-new axes are autozoomed.
          if (rightAxis.ContainsKey(ap))
          {
            newAxis = rightAxis[ap];
          }
          else
          {
            newAxis = new RightVerticalAxis(lineChart);
            newlyCreated = true;
          }
          newAxis.Label = ap.ChartAxisLabel;
          newAxis.Formatter = ap.ChartAxisFormatter;

          if (AddDataSeries(lineChart, newAxis, ap))
          {
            lineChart.YAxisRight.Add(newAxis);
            newRightAxis.Add(ap, newAxis);
            if (newlyCreated)
              lineChart.AutozoomAxis(newAxis, true);
          }
        }
      }

      //Update list of axis
      rightAxis = newRightAxis;

    }

    protected virtual ChartDataSeries CreateDataSeries(LineChart lineChart, IAxis yAxis, ChartDataSeries.Type type, Color color)
    {
      ChartDataSeries chartDataSerie = new ChartDataSeries(lineChart, yAxis);
      chartDataSerie.ChartType = type;
      chartDataSerie.LineColor = color;
      chartDataSerie.ValueAxis.LabelColor = color;
      // Marker style is kept only on the main Y axis. Series on a right-hand axis are drawn as
      // lines instead.
      if (chartDataSerie.ValueAxis != lineChart.YAxis)
        if (type == ChartDataSeries.Type.Markers)
          chartDataSerie.ChartType = ChartDataSeries.Type.Line;
      if (type == ChartDataSeries.Type.Filled || type == ChartDataSeries.Type.Markers)
      {
        // The fill and selection colours are the series colour with alpha 0x3c (60 of 255) and
        // 0x82 (130 of 255), so a selection shows as a darker shade of the fill.
        chartDataSerie.FillColor = Color.FromArgb(0x3c, color);
        chartDataSerie.SelectedColor = Color.FromArgb(0x82, color);
      }
      else
      {
        chartDataSerie.LineWidth = 1.5f;
      }

      return chartDataSerie;
    }

    /// <summary>
    /// Adds dataseries to chart
    /// </summary>
    /// <param name="lineChart"></param>
    /// <param name="yAxis"></param>
    /// <param name="chartDataProvider"></param>
    /// <returns>false if nothing could be shown</returns>
    protected virtual bool AddDataSeries(LineChart lineChart, IAxis yAxis, ProviderType chartDataProvider)
    {
      // Base version shows nothing. Subclasses must override it and return true once at least one
      // series has been added.
      return false;
    }

    /// <summary>
    /// Adds a point to the points list. It checks for nan and exceptions.
    /// </summary>
    /// <param name="points"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    protected static void AddPoint(SortedList<float, PointF> points, float x, float y)
    {
      // Points where either coordinate is NaN are skipped. A duplicate x keeps the first point and
      // only writes a trace line, because SortedList.Add throws on an existing key.
      if (!float.IsNaN(x) && !float.IsNaN(y))
      {
        try
        {
          points.Add(x, new PointF(x, y));
        }
        catch //Throws exception if it already exists
        {
          Trace.WriteLine("Added a point to a chart that already exists");
        }
      }
    }

    /// <summary>
    /// Updates the currently selected ranges in the plot.
    /// </summary>
    protected virtual void RefreshSelectedRanges()
    {
    }

    /// <summary>
    /// Adds menu items. Remember to call this base class method last to attach the base class items to the contextmenu.
    /// </summary>
    protected virtual void RefreshChartContextMenu()
    {
      // A new menu is built on every refresh so it picks up the current theme. Subclasses add
      // their items first and then call this.
      lineChart.ContextMenuStrip = new STContextMenu(theme);
      lineChart.ContextMenuStrip.Items.Add(new ToolStripMenuItem(Resources.Common_Action_ShowMoreCharts, Resources.Image_16_Chart, delegate(object sender, EventArgs e) { SelectMoreCharts(); }));
      lineChart.ContextMenuStrip.Items.Add(new ToolStripMenuItem(Resources.Common_Action_FitToWindow, Resources.Image_16_CenterChart, delegate(object sender, EventArgs e) { FitToWindow(); }));
      lineChart.ContextMenuStrip.Items.Add(new ToolStripSeparator());
      lineChart.ContextMenuStrip.Items.Add(new ToolStripMenuItem(Resources.Common_Action_SaveImage + "...", CommonResources.Images.Save16, delegate(object sender, EventArgs e) { SaveToImage(); }));
      lineChart.ContextMenuStrip.Items.Add(new ToolStripMenuItem(CommonResources.Text.ActionCopy, CommonResources.Images.DocumentCopy16, delegate(object sender, EventArgs e) { CopyToClipboard(); }));
    }

    /// <summary>
    /// Shows a select more charts dialog
    /// </summary>
    /// <param name="allSecondaryProviders"></param>
    /// <param name="selectedIds"></param>
    /// <returns></returns>
    protected bool SelectMoreCharts(IList<ProviderType> allSecondaryProviders, ref IList<string> selectedIds)
    {
      //Get current items
      ICollection<IListColumnDefinition> availableCharts = ListItems(allSecondaryProviders);

      //Show Chart Details dialog
      ListSettingsDialog dialog = new ListSettingsDialog();
      dialog.Text = Resources.Common_Label_ChartDetails;
      dialog.ThemeChanged(theme);
      dialog.AllowFixedColumnSelect = false;
      // The user may clear every secondary chart, which leaves an empty SecondaryTypes list.
      dialog.AllowZeroSelected = true;
      dialog.SelectedItemListLabel = Resources.UI_Controls_Chart_SelectMoreCharts_SelectedItems_Text;
      dialog.AddButtonLabel = Resources.UI_Controls_Chart_SelectMoreCharts_AddButton_Text;

      dialog.Icon = Resources.Icon_16_Chart;
      dialog.AvailableColumns = availableCharts;
      dialog.SelectedColumns = selectedIds;

      if (dialog.ShowDialog() == DialogResult.OK)
      {
        selectedIds = dialog.SelectedColumns;
        return true;
      }
      return false;
    }

    protected virtual IList<ProviderType> CompatibleSecondaryChartDataProviders
    {
      get
      {
        IList<ProviderType> allSelected = SecondaryTypes;
        IList<ProviderType> onlyCompatible = new List<ProviderType>();
        foreach (ProviderType chart in allSelected)
        {
          // A secondary type is dropped if it is not available or has the same Id as the main
          // type, so the main series is never also plotted on a right-hand axis.
          if (AvailableSecondaryTypes.Contains(chart) && (chartType == null || chartType.Id != chart.Id))
          {
            onlyCompatible.Add(chart);
          }
        }
        return onlyCompatible;
      }
    }

    #endregion
    #region Private Methods
    private IList<IListColumnDefinition> ListItems(IList<ProviderType> providers)
    {
      IList<IListColumnDefinition> items = new List<IListColumnDefinition>();
      foreach (ProviderType provider in providers)
      {
        items.Add(new ListItemInfo(provider.Id, provider.Name, null, 100, StringAlignment.Near));
      }
      return items;
    }
    #endregion

    #region Component Designer generated code
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.lineChart = new DravoVanSoftware.Common.Visuals.Chart.LineChart();
      this.SuspendLayout();
      // 
      // lineChart
      // 
      this.lineChart.BackColor = System.Drawing.Color.Transparent;
      this.lineChart.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.None;
      this.lineChart.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lineChart.Location = new System.Drawing.Point(0, 0);
      this.lineChart.Name = "lineChart";
      this.lineChart.Size = new System.Drawing.Size(389, 243);
      this.lineChart.TabIndex = 0;
      // 
      // ActivityChartBase
      // 
      this.Controls.Add(this.lineChart);
      this.Name = "ActivityChartBase";
      this.Size = new System.Drawing.Size(389, 243);
      this.ResumeLayout(false);
    }
    #endregion
    /// <summary>
    /// Encapsulates logic for synchronizing selections between all coordinated charts.
    /// </summary>
    private class ChartSelectionSynchronizaton
    {
      private LineChart chart;

      /// <summary>
      /// Lives only through the event handlers attached here. No field holds it, and it is never
      /// unsubscribed.
      /// </summary>
      public ChartSelectionSynchronizaton(LineChart chart)
      {
        this.chart = chart;
        chart.SelectingData += new LineChart.SelectDataHandler(lineChart_SelectingData);
        chart.SelectData += new LineChart.SelectDataHandler(lineChart_SelectData);
      }

      private void lineChart_SelectingData(Object sender, LineChart.SelectDataEventArgs e)
      {
        float start = float.NaN, end = float.NaN;
        // With no series on the event, start and end stay NaN, which clears the selection on every
        // series.
        if (e.DataSeries != null) //Must be a selection event from another chart
          e.DataSeries.GetSelectedRange(out start, out end);
        SelectOtherDataSeries(start, end, e.DataSeries);
      }
      void lineChart_SelectData(object sender, ChartBase.SelectDataEventArgs e)
      {
        float start = float.NaN, end = float.NaN;
        if (e.DataSeries != null) //Must be a selection event from another chart
          e.DataSeries.GetSelectedRange(out start, out end);
        SelectOtherDataSeries(start, end, e.DataSeries);
      }

      private void SelectOtherDataSeries(float start, float end, ChartDataSeries selectedDataSeries)
      {
        if (chart.DataSeries.Count > 0)
        {
          Trace.WriteLine("start = " + start.ToString() + ", end = " + end.ToString());
          bool bOKToEndUpdate = true;
          try
          {
            bOKToEndUpdate = chart.BeginUpdate();
            foreach (ChartDataSeries chartDataSerie in chart.DataSeries)
            {
              // The series that raised the event keeps its own range, and every other series takes
              // the same start and end.
              if (chartDataSerie != selectedDataSeries)
                chartDataSerie.SetSelectedRange(start, end);
              // Runs for every series, including the source, so any filled selection regions are
              // always cleared after a selection event.
              chartDataSerie.ClearSelectedRegions(); //Clear selection filled in Athletechart if there was no data
            }
          }
          finally
          {
            if (bOKToEndUpdate)
            {
              chart.EndUpdate();
            }
          }
        }
      }
    }
  }
}
