/*
 * Shows a summary of the open logbook on a settings page: its file name, folder, creation time,
 * size on disk, and a table of counts. RefreshControls reads Application.Instance.Logbook and
 * fills the labels and the statistics tree. It runs whenever the page is shown, when the UI
 * culture changes, and when the application reports a change to its "Logbook" property. The
 * constructor hooks up that notification, and also builds the two tree columns that
 * UICultureChanged later renames by index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Util;
using Logbook = DravoVanSoftware.SportTracks.Data.Logbook;

namespace DravoVanSoftware.SportTracks.UI.Views.LogbookProperties
{
   public class SummaryPropertiesPage : UserControl, ISettingsPage
   {
      #region IDialogPage implementation

      /// <summary>
      /// Returns a fixed GUID, so the page has the same identity every time it is read, even though
      /// each get builds a new Guid value.
      /// </summary>
      public Guid Id
      {
         get { return new Guid("3bd5ec21-17be-451d-89dc-2b4723497239"); }
      }

      public IList<ISettingsPage> SubPages
      {
         get { return null; }
      }

      public string PageName
      {
         get { return Properties.Resources.UI_Views_LogbookProperties_SummaryPropertiesPage_Title; }
      }

      public string Title
      {
         get { return PageName; }
      }

      /// <summary>
      /// The page is its own control, so every call hands back this same instance rather than a new
      /// one.
      /// </summary>
      public Control CreatePageControl()
      {
         return this;
      }

      public IPageStatus Status
      {
         get { return null; }
      }

      /// <summary>
      /// The bookmark is ignored; each showing just rebuilds the displayed values from the current
      /// logbook.
      /// </summary>
      public void ShowPage(String bookmark)
      {
         RefreshControls();
      }

      /// <summary>
      /// Returning true means this page never blocks being hidden.
      /// </summary>
      public bool HidePage()
      {
         return true;
      }

      /// <summary>
      /// Applies the theme to the controls collected in allControls by the constructor; controls
      /// left out of that list keep their old look.
      /// </summary>
      public void ThemeChanged(ITheme visualTheme)
      {
         ControlUtils.ThemeChanged(visualTheme, allControls);
      }

      public void UICultureChanged(CultureInfo culture)
      {
         filenameLabel.Text = CommonResources.Text.LabelFilename + ":";
         folderLabel.Text = CommonResources.Text.LabelFolder + ":";
         createdLabel.Text = Properties.Resources.UI_Views_LogbookProperties_createdLabel_Text;
         fileSizeLabel.Text = Properties.Resources.UI_Views_LogbookProperties_sizeLabel_Text;
         statisticsLabel.Text = Properties.Resources.UI_Views_LogbookProperties_statisticsLabel_Text;
         // Columns 0 and 1 exist only because the constructor adds the name and value columns in
         // that order.
         statisticsTree.Columns[0].Text = CommonResources.Text.LabelName;
         statisticsTree.Columns[1].Text = CommonResources.Text.LabelValue;
         RefreshControls();
      }

      #endregion

      #region INotifyPropertyChanged Members

      public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

      #endregion

      #region Protected

      /// <summary>
      /// With no logbook, the file name, created and size labels are emptied and the tree gets no
      /// rows. Otherwise every field is recomputed from the logbook.
      /// </summary>
      protected virtual void RefreshControls()
      {
         ILogbook logbook = Application.Instance.Logbook;

         if (logbook == null)
         {
            ControlUtils.SetText("", new System.Windows.Forms.Control[] { filenameValueLabel, createdValueLabel, fileSizeValueLabel });
            statisticsTree.RowData = null;
         }
         else
         {
            filenameValueLabel.Text = Logbook.FileName(logbook);
            folderValueLabel.Text = Logbook.DirectoryName(logbook);
            
            DateTime created = logbook.Metadata.Created;
            // Both parts are formatted with the thread's current culture.
            createdValueLabel.Text = created.ToShortDateString() + " " + created.ToShortTimeString();

            try
            {
               System.IO.FileInfo finfo = new System.IO.FileInfo(logbook.FileLocation);
               // The integer division runs before the cast to double, so the size is truncated to
               // whole kilobytes. For example, 2047 bytes gives 1 KB, and Math.Round receives a
               // whole number.
               long sizeK = (long)Math.Round((double)(finfo.Length / 1024), 0);
               fileSizeValueLabel.Text = sizeK.ToString("N0") + " KB";
            }
            catch
            {
               fileSizeValueLabel.Text = "";
            }

            statisticsTree.RowData = GetStatisticsRows(logbook);
         }
      }

      #endregion

      #region Private

      /// <summary>
      /// Only a change to the "Logbook" property triggers a refresh; notifications for other
      /// properties are ignored.
      /// </summary>
      private void OnApplicationPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
         if (e.PropertyName == "Logbook") //$NON-NLS-1$
         {
            RefreshControls();
         }
      }

      /// <summary>
      /// Builds the rows in display order: four item counts, then the GPS and track point totals,
      /// then memory use. Counts are preformatted with "N0", so the rows hold strings.
      /// </summary>
      private IList<StatisticsInfoRow> GetStatisticsRows(ILogbook logbook)
      {
         IList<StatisticsInfoRow> statsRows = new List<StatisticsInfoRow>();
 
         statsRows.Add(new StatisticsInfoRow(Properties.Resources.UI_Views_LogbookProperties_Statistics_Activities_Text, logbook.Activities.Count.ToString("N0")));
         statsRows.Add(new StatisticsInfoRow(Properties.Resources.UI_Views_LogbookProperties_Statistics_Routes_Text, logbook.Routes.Count.ToString("N0")));
         statsRows.Add(new StatisticsInfoRow(Properties.Resources.UI_Views_LogbookProperties_Statistics_EquipmentItems_Text, logbook.Equipment.Count.ToString("N0")));
         statsRows.Add(new StatisticsInfoRow(Properties.Resources.UI_Views_LogbookProperties_Statistics_AthleteHistoryEntries_Text, logbook.Athlete.InfoEntries.EntryDates.Count.ToString("N0")));

         int gpsPointCount = 0;
         int trackPointCount = 0;

         // GPS points from routes and from activities go into one total. Routes or activities
         // without a GPS route add nothing.
         foreach (IRoute route in logbook.Routes)
         {
            if (route.GPSRoute != null)
            {
               gpsPointCount += route.GPSRoute.Count;
            }
         }

         // Each non-null data track adds its point count to a single shared total. For example, an
         // activity with 100 GPS points, 100 distance points and 100 heart-rate points adds 100 to
         // gpsPointCount and 200 to trackPointCount.
         foreach (IActivity activity in logbook.Activities)
         {
            if (activity.GPSRoute != null)
            {
               gpsPointCount += activity.GPSRoute.Count;
            }
            if (activity.DistanceMetersTrack != null)
            {
               trackPointCount += activity.DistanceMetersTrack.Count;
            }
            if (activity.ElevationMetersTrack != null)
            {
               trackPointCount += activity.ElevationMetersTrack.Count;
            }
            if (activity.HeartRatePerMinuteTrack != null)
            {
               trackPointCount += activity.HeartRatePerMinuteTrack.Count;
            }
            if (activity.CadencePerMinuteTrack != null)
            {
               trackPointCount += activity.CadencePerMinuteTrack.Count;
            }
            if (activity.PowerWattsTrack != null)
            {
               trackPointCount += activity.PowerWattsTrack.Count;
            }
            if (activity.TemperatureCelsiusTrack != null)
            {
               trackPointCount += activity.TemperatureCelsiusTrack.Count;
            }
            if (activity.VerticalOscillationMillimetersTrack != null)
            {
               trackPointCount += activity.VerticalOscillationMillimetersTrack.Count;
            }
            if (activity.GroundContactTimeMillisecondsTrack != null)
            {
               trackPointCount += activity.GroundContactTimeMillisecondsTrack.Count;
            }
            if (activity.LeftPowerPercentTrack != null)
            {
               trackPointCount += activity.LeftPowerPercentTrack.Count;
            }
            if (activity.TotalHemoglobinConcentrationTrack != null)
            {
               trackPointCount += activity.TotalHemoglobinConcentrationTrack.Count;
            }
            if (activity.SaturatedHemoglobinPercentTrack != null)
            {
               trackPointCount += activity.SaturatedHemoglobinPercentTrack.Count;
            }
         }

         statsRows.Add(new StatisticsInfoRow(Properties.Resources.UI_Views_LogbookProperties_Statistics_GPSDataPoints_Text, gpsPointCount.ToString("N0")));
         statsRows.Add(new StatisticsInfoRow(Properties.Resources.UI_Views_LogbookProperties_Statistics_DataTrackPoints_Text, trackPointCount.ToString("N0")));
         // GetTotalMemory(true) forces a garbage collection before it measures, so this row can
         // make the refresh slower. Its label is a literal string and is not localized.
         statsRows.Add(new StatisticsInfoRow("GC Total Memory", GC.GetTotalMemory(true).ToString("N0")));
         
         return statsRows;
      }

      #endregion

      #region Controls and Layout

      /// <summary>
      /// These column ids match the property names of StatisticsInfoRow.
      /// </summary>
      private const string ColumnId_Name = "Name"; //$NON-NLS-1$
      private const string ColumnId_Value = "Value"; //$NON-NLS-1$

      private System.ComponentModel.IContainer components;
      private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
      private Label filenameLabel;
      private Label filenameValueLabel;
      private Label createdValueLabel;
      private Label createdLabel;
      private Label fileSizeLabel;
      private Label fileSizeValueLabel;
      private Label statisticsLabel;
      private TreeList statisticsTree;
      private Label folderValueLabel;
      private Label folderLabel;
      /// <summary>
      /// The constructor replaces this initial empty list with the controls that ThemeChanged will
      /// restyle.
      /// </summary>
      IList<Control> allControls = new List<Control>();

      /// <summary>
      /// InitializeComponent has to run before the columns and the control list are built, because
      /// both use the controls it creates. The handler is attached only if the application instance
      /// exists.
      /// </summary>
      public SummaryPropertiesPage()
      {
         InitializeComponent();

         statisticsTree.Columns.Add(new TreeList.Column(ColumnId_Name, CommonResources.Text.LabelName, 200, StringAlignment.Near));
         statisticsTree.Columns.Add(new TreeList.Column(ColumnId_Value, CommonResources.Text.LabelValue, 120, StringAlignment.Near));

         allControls = new List<Control> { filenameLabel, filenameValueLabel, folderLabel, folderValueLabel, createdLabel, createdValueLabel, 
                                          fileSizeLabel, fileSizeValueLabel, statisticsLabel, statisticsTree };

         if (Application.Instance != null)
         {
            Application.Instance.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnApplicationPropertyChanged);
         }
      }

      /// <summary>
      /// The designer container is disposed only on an explicit dispose, not during finalization.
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
      /// Lays out a two-column table: a fixed 157-pixel label column and a value column that
      /// stretches. It has five rows, where the fourth is a fixed 20 pixels and the last one,
      /// holding the statistics tree, takes the remaining height.
      /// </summary>
      private void InitializeComponent()
      {
         this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
         this.folderValueLabel = new System.Windows.Forms.Label();
         this.folderLabel = new System.Windows.Forms.Label();
         this.statisticsLabel = new System.Windows.Forms.Label();
         this.createdValueLabel = new System.Windows.Forms.Label();
         this.createdLabel = new System.Windows.Forms.Label();
         this.filenameValueLabel = new System.Windows.Forms.Label();
         this.filenameLabel = new System.Windows.Forms.Label();
         this.fileSizeLabel = new System.Windows.Forms.Label();
         this.fileSizeValueLabel = new System.Windows.Forms.Label();
         this.statisticsTree = new DravoVanSoftware.Common.Visuals.TreeList();
         this.tableLayoutPanel.SuspendLayout();
         this.SuspendLayout();
         // 
         // tableLayoutPanel
         // 
         this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.tableLayoutPanel.ColumnCount = 2;
         this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 157F));
         this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.tableLayoutPanel.Controls.Add(this.folderValueLabel, 1, 1);
         this.tableLayoutPanel.Controls.Add(this.folderLabel, 0, 1);
         this.tableLayoutPanel.Controls.Add(this.statisticsLabel, 0, 4);
         this.tableLayoutPanel.Controls.Add(this.createdValueLabel, 1, 2);
         this.tableLayoutPanel.Controls.Add(this.createdLabel, 0, 2);
         this.tableLayoutPanel.Controls.Add(this.filenameValueLabel, 1, 0);
         this.tableLayoutPanel.Controls.Add(this.filenameLabel, 0, 0);
         this.tableLayoutPanel.Controls.Add(this.fileSizeLabel, 0, 3);
         this.tableLayoutPanel.Controls.Add(this.fileSizeValueLabel, 1, 3);
         this.tableLayoutPanel.Controls.Add(this.statisticsTree, 1, 4);
         this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
         this.tableLayoutPanel.MinimumSize = new System.Drawing.Size(300, 200);
         this.tableLayoutPanel.Name = "tableLayoutPanel";
         this.tableLayoutPanel.RowCount = 5;
         this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
         this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.tableLayoutPanel.Size = new System.Drawing.Size(450, 425);
         this.tableLayoutPanel.TabIndex = 0;
         // 
         // folderValueLabel
         // 
         this.folderValueLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.folderValueLabel.Location = new System.Drawing.Point(157, 23);
         this.folderValueLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
         this.folderValueLabel.Name = "folderValueLabel";
         this.folderValueLabel.Size = new System.Drawing.Size(290, 30);
         this.folderValueLabel.TabIndex = 3;
         // 
         // folderLabel
         // 
         this.folderLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.folderLabel.Location = new System.Drawing.Point(0, 23);
         this.folderLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
         this.folderLabel.Name = "folderLabel";
         this.folderLabel.Size = new System.Drawing.Size(154, 30);
         this.folderLabel.TabIndex = 2;
         this.folderLabel.Text = "Folder:";
         // 
         // statisticsLabel
         // 
         this.statisticsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.statisticsLabel.Location = new System.Drawing.Point(0, 99);
         this.statisticsLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
         this.statisticsLabel.Name = "statisticsLabel";
         this.statisticsLabel.Size = new System.Drawing.Size(154, 14);
         this.statisticsLabel.TabIndex = 8;
         this.statisticsLabel.Text = "Statistics:";
         // 
         // createdValueLabel
         // 
         this.createdValueLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.createdValueLabel.Location = new System.Drawing.Point(157, 59);
         this.createdValueLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
         this.createdValueLabel.Name = "createdValueLabel";
         this.createdValueLabel.Size = new System.Drawing.Size(290, 14);
         this.createdValueLabel.TabIndex = 5;
         // 
         // createdLabel
         // 
         this.createdLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.createdLabel.Location = new System.Drawing.Point(0, 59);
         this.createdLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
         this.createdLabel.Name = "createdLabel";
         this.createdLabel.Size = new System.Drawing.Size(154, 14);
         this.createdLabel.TabIndex = 4;
         this.createdLabel.Text = "Created:";
         // 
         // filenameValueLabel
         // 
         this.filenameValueLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.filenameValueLabel.Location = new System.Drawing.Point(157, 3);
         this.filenameValueLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
         this.filenameValueLabel.Name = "filenameValueLabel";
         this.filenameValueLabel.Size = new System.Drawing.Size(290, 14);
         this.filenameValueLabel.TabIndex = 1;
         // 
         // filenameLabel
         // 
         this.filenameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.filenameLabel.Location = new System.Drawing.Point(0, 3);
         this.filenameLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
         this.filenameLabel.Name = "filenameLabel";
         this.filenameLabel.Size = new System.Drawing.Size(154, 14);
         this.filenameLabel.TabIndex = 0;
         this.filenameLabel.Text = "File name:";
         // 
         // fileSizeLabel
         // 
         this.fileSizeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.fileSizeLabel.Location = new System.Drawing.Point(0, 79);
         this.fileSizeLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
         this.fileSizeLabel.Name = "fileSizeLabel";
         this.fileSizeLabel.Size = new System.Drawing.Size(154, 14);
         this.fileSizeLabel.TabIndex = 6;
         this.fileSizeLabel.Text = "Size:";
         // 
         // fileSizeValueLabel
         // 
         this.fileSizeValueLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.fileSizeValueLabel.Location = new System.Drawing.Point(157, 79);
         this.fileSizeValueLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
         this.fileSizeValueLabel.Name = "fileSizeValueLabel";
         this.fileSizeValueLabel.Size = new System.Drawing.Size(290, 14);
         this.fileSizeValueLabel.TabIndex = 7;
         // 
         // statisticsTree
         // 
         this.statisticsTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.statisticsTree.BackColor = System.Drawing.Color.Transparent;
         this.statisticsTree.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.Flat;
         this.statisticsTree.CheckBoxes = false;
         this.statisticsTree.DefaultIndent = 15;
         this.statisticsTree.DefaultRowHeight = -1;
         this.statisticsTree.HeaderRowHeight = 21;
         this.statisticsTree.Location = new System.Drawing.Point(157, 96);
         this.statisticsTree.Margin = new System.Windows.Forms.Padding(0);
         this.statisticsTree.MultiSelect = false;
         this.statisticsTree.Name = "statisticsTree";
         this.statisticsTree.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.Auto;
         this.statisticsTree.NumLockedColumns = 0;
         this.statisticsTree.RowAlternatingColors = false;
         this.statisticsTree.RowHotlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(49)))), ((int)(((byte)(106)))), ((int)(((byte)(197)))));
         this.statisticsTree.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
         this.statisticsTree.RowHotlightMouse = false;
         this.statisticsTree.RowSelectedColor = System.Drawing.SystemColors.Highlight;
         this.statisticsTree.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
         this.statisticsTree.RowSeparatorLines = false;
         this.statisticsTree.ShowLines = false;
         this.statisticsTree.ShowPlusMinus = false;
         this.statisticsTree.Size = new System.Drawing.Size(293, 329);
         this.statisticsTree.TabIndex = 9;
         // 
         // SummaryPropertiesPage
         // 
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
         this.Controls.Add(this.tableLayoutPanel);
         this.MaximumSize = new System.Drawing.Size(500, 500);
         this.MinimumSize = new System.Drawing.Size(450, 390);
         this.Name = "SummaryPropertiesPage";
         this.Size = new System.Drawing.Size(450, 425);
         this.tableLayoutPanel.ResumeLayout(false);
         this.ResumeLayout(false);

      }

      #endregion

      #region Tree Data

      /// <summary>
      /// An immutable name/value pair used as one row of the statistics tree. The value is stored
      /// as given, with no formatting.
      /// </summary>
      public class StatisticsInfoRow
      {
         private string name;
         private object value;

         public StatisticsInfoRow(string name, object value)
         {
            this.name = name;
            this.value = value;
         }

         public string Name
         {
            get { return name; }
         }

         public object Value
         {
            get { return value; }
         }
      }

      #endregion
   }
}
