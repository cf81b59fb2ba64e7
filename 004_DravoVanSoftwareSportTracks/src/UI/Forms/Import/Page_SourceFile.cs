/*
 * Implements the import wizard page where the user browses a folder and picks files to import. The
 * constructor indexes the wizard's file importers by id and by lowercase, dot-prefixed extension.
 * Those indexes decide which files the list shows, which icon each extension gets, whether Next is
 * enabled and which importer handles each file. Navigation runs through the folder text box: its
 * TextChanged handler writes wizard.LastImportFolder, TryNavigateToFolder copies that into
 * savedDataFolder, and RefreshFileList lists savedDataFolder. ConfigureImportTask turns the
 * selected files into a MultifileImporter and sets it as the wizard's import task.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Data;
using System.IO;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.Data.Settings;
using System.Drawing;
using System.Globalization;

namespace DravoVanSoftware.SportTracks.UI.Forms.Import
{
   using Application = global::DravoVanSoftware.SportTracks.Application;
   /// <summary>
   /// The wizard's file-source page; the wizard reads CanNext, ShowPage, HidePage and
   /// ConfigureImportTask through Page_SelectSource.IImportSourcePage.
   /// </summary>
   internal class Page_SourceFile : System.Windows.Forms.UserControl, Page_SelectSource.IImportSourcePage
   {
      #region Private Data

      private System.ComponentModel.IContainer components;
      private DravoVanSoftware.Common.Visuals.TextBox folderTextBox;
      private Plugin.Activities.Controls.ImportFileList filesTreeList;
      private DravoVanSoftware.Common.Visuals.Button upFolderButton;
      private ToolTip toolTip;
      private DravoVanSoftware.Common.Visuals.TextBox fileTypesTextBox;
      private System.Windows.Forms.Label labelFileTypes;
      private TableLayoutPanel tableLayoutPanelMain;

      #endregion

      /// <summary>
      /// components owns the tool tip created in InitializeComponent, so disposing it releases the
      /// tool tip too.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
         if ( disposing && ( components != null ) )
         {
            components.Dispose();
         }
         base.Dispose( disposing );
      }

      /// <summary>
      /// Lays out a three-row, three-column table. Row 0 holds the folder box across two columns
      /// and the up button in the fixed 26-pixel column. Row 1 holds the file list across all three
      /// columns and takes the spare height. Row 2 holds the label in the fixed 102-pixel column
      /// and the read-only file types box, which only the popup changes.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         this.folderTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
         this.filesTreeList = new DravoVanSoftware.SportTracks.Plugin.Activities.Controls.ImportFileList();
         this.upFolderButton = new DravoVanSoftware.Common.Visuals.Button();
         this.toolTip = new System.Windows.Forms.ToolTip( this.components );
         this.fileTypesTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
         this.labelFileTypes = new System.Windows.Forms.Label();
         this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
         this.tableLayoutPanelMain.SuspendLayout();
         this.SuspendLayout();
         // 
         // folderTextBox
         // 
         this.folderTextBox.AcceptsReturn = false;
         this.folderTextBox.AcceptsTab = false;
         this.folderTextBox.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                     | System.Windows.Forms.AnchorStyles.Right ) ) );
         this.folderTextBox.BackColor = System.Drawing.Color.White;
         this.folderTextBox.BorderColor = System.Drawing.Color.FromArgb( ( ( int )( ( ( byte )( 123 ) ) ) ), ( ( int )( ( ( byte )( 114 ) ) ) ), ( ( int )( ( ( byte )( 108 ) ) ) ) );
         this.folderTextBox.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_13_Folder;
         this.tableLayoutPanelMain.SetColumnSpan( this.folderTextBox, 2 );
         this.folderTextBox.Location = new System.Drawing.Point( 0, 2 );
         this.folderTextBox.Margin = new System.Windows.Forms.Padding( 0, 2, 0, 0 );
         this.folderTextBox.Multiline = false;
         this.folderTextBox.Name = "txtFolder";
         this.folderTextBox.ReadOnly = false;
         this.folderTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
         this.folderTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
         this.folderTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.folderTextBox.Size = new System.Drawing.Size( 455, 19 );
         this.folderTextBox.TabIndex = 0;
         this.folderTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
         // 
         // filesTreeList
         // 
         this.filesTreeList.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
                     | System.Windows.Forms.AnchorStyles.Left )
                     | System.Windows.Forms.AnchorStyles.Right ) ) );
         this.filesTreeList.BackColor = System.Drawing.Color.Transparent;
         this.filesTreeList.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.Sunken;
         this.filesTreeList.CheckBoxes = false;
         this.tableLayoutPanelMain.SetColumnSpan( this.filesTreeList, 3 );
         this.filesTreeList.DefaultIndent = 15;
         this.filesTreeList.DefaultRowHeight = 26;
         this.filesTreeList.HeaderRowHeight = 21;
         this.filesTreeList.Location = new System.Drawing.Point( 0, 26 );
         this.filesTreeList.Margin = new System.Windows.Forms.Padding( 0 );
         this.filesTreeList.MultiSelect = true;
         this.filesTreeList.Name = "treeFiles";
         this.filesTreeList.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.Four;
         this.filesTreeList.NumLockedColumns = 0;
         this.filesTreeList.RowAlternatingColors = false;
         this.filesTreeList.RowHotlightColor = System.Drawing.Color.FromArgb( ( ( int )( ( ( byte )( 200 ) ) ) ), ( ( int )( ( ( byte )( 51 ) ) ) ), ( ( int )( ( ( byte )( 94 ) ) ) ), ( ( int )( ( ( byte )( 168 ) ) ) ) );
         this.filesTreeList.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
         this.filesTreeList.RowHotlightMouse = false;
         this.filesTreeList.RowSelectedColor = System.Drawing.SystemColors.Highlight;
         this.filesTreeList.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
         this.filesTreeList.RowSeparatorLines = false;
         this.filesTreeList.ShowLines = false;
         this.filesTreeList.ShowPlusMinus = false;
         this.filesTreeList.Size = new System.Drawing.Size( 481, 243 );
         this.filesTreeList.TabIndex = 2;
         // 
         // upFolderButton
         // 
         this.upFolderButton.BackColor = System.Drawing.Color.Transparent;
         this.upFolderButton.BorderColor = System.Drawing.Color.FromArgb( ( ( int )( ( ( byte )( 100 ) ) ) ), ( ( int )( ( ( byte )( 40 ) ) ) ), ( ( int )( ( ( byte )( 50 ) ) ) ), ( ( int )( ( ( byte )( 120 ) ) ) ) );
         this.upFolderButton.CenterImage = null;
         this.upFolderButton.DialogResult = System.Windows.Forms.DialogResult.None;
         this.upFolderButton.HyperlinkStyle = false;
         this.upFolderButton.ImageMargin = 2;
         this.upFolderButton.LeftImage = null;
         this.upFolderButton.Location = new System.Drawing.Point( 458, 0 );
         this.upFolderButton.Margin = new System.Windows.Forms.Padding( 3, 0, 0, 0 );
         this.upFolderButton.Name = "btnUpFolder";
         this.upFolderButton.PushStyle = true;
         this.upFolderButton.RightImage = null;
         this.upFolderButton.Size = new System.Drawing.Size( 21, 23 );
         this.upFolderButton.TabIndex = 1;
         this.upFolderButton.TextAlign = System.Drawing.StringAlignment.Center;
         this.upFolderButton.TextLeftMargin = 2;
         this.upFolderButton.TextRightMargin = 2;
         this.toolTip.SetToolTip( this.upFolderButton, "Up one level" );
         // 
         // fileTypesTextBox
         // 
         this.fileTypesTextBox.AcceptsReturn = false;
         this.fileTypesTextBox.AcceptsTab = false;
         this.fileTypesTextBox.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                     | System.Windows.Forms.AnchorStyles.Right ) ) );
         this.fileTypesTextBox.BackColor = System.Drawing.Color.White;
         this.fileTypesTextBox.BorderColor = System.Drawing.Color.FromArgb( ( ( int )( ( ( byte )( 123 ) ) ) ), ( ( int )( ( ( byte )( 114 ) ) ) ), ( ( int )( ( ( byte )( 108 ) ) ) ) );
         this.fileTypesTextBox.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
         this.tableLayoutPanelMain.SetColumnSpan( this.fileTypesTextBox, 2 );
         this.fileTypesTextBox.Location = new System.Drawing.Point( 102, 272 );
         this.fileTypesTextBox.Margin = new System.Windows.Forms.Padding( 0, 3, 0, 0 );
         this.fileTypesTextBox.Multiline = false;
         this.fileTypesTextBox.Name = "txtFileTypes";
         this.fileTypesTextBox.ReadOnly = true;
         this.fileTypesTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
         this.fileTypesTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
         this.fileTypesTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.fileTypesTextBox.Size = new System.Drawing.Size( 379, 19 );
         this.fileTypesTextBox.TabIndex = 4;
         this.fileTypesTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
         // 
         // labelFileTypes
         // 
         this.labelFileTypes.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                     | System.Windows.Forms.AnchorStyles.Right ) ) );
         this.labelFileTypes.Location = new System.Drawing.Point( 0, 275 );
         this.labelFileTypes.Margin = new System.Windows.Forms.Padding( 0, 6, 0, 0 );
         this.labelFileTypes.Name = "labelFileTypes";
         this.labelFileTypes.Size = new System.Drawing.Size( 102, 16 );
         this.labelFileTypes.TabIndex = 3;
         this.labelFileTypes.Text = "File types:";
         // 
         // tableLayoutPanelMain
         // 
         this.tableLayoutPanelMain.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
                     | System.Windows.Forms.AnchorStyles.Left )
                     | System.Windows.Forms.AnchorStyles.Right ) ) );
         this.tableLayoutPanelMain.ColumnCount = 3;
         this.tableLayoutPanelMain.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Absolute, 102F ) );
         this.tableLayoutPanelMain.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Percent, 100F ) );
         this.tableLayoutPanelMain.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Absolute, 26F ) );
         this.tableLayoutPanelMain.Controls.Add( this.folderTextBox, 0, 0 );
         this.tableLayoutPanelMain.Controls.Add( this.fileTypesTextBox, 1, 2 );
         this.tableLayoutPanelMain.Controls.Add( this.labelFileTypes, 0, 2 );
         this.tableLayoutPanelMain.Controls.Add( this.upFolderButton, 2, 0 );
         this.tableLayoutPanelMain.Controls.Add( this.filesTreeList, 0, 1 );
         this.tableLayoutPanelMain.Location = new System.Drawing.Point( 0, 0 );
         this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
         this.tableLayoutPanelMain.RowCount = 3;
         this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Absolute, 26F ) );
         this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Percent, 100F ) );
         this.tableLayoutPanelMain.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Absolute, 24F ) );
         this.tableLayoutPanelMain.Size = new System.Drawing.Size( 481, 293 );
         this.tableLayoutPanelMain.TabIndex = 5;
         // 
         // Page_SourceFile
         // 
         this.Controls.Add( this.tableLayoutPanelMain );
         this.Name = "Page_SourceFile";
         this.Size = new System.Drawing.Size( 483, 293 );
         this.tableLayoutPanelMain.ResumeLayout( false );
         this.ResumeLayout( false );

      }

      // EVENTS
      public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

      /// <summary>
      /// Static, so the chosen file-type filter carries over to later instances of this page;
      /// Guid.Empty means no single importer, i.e. every extension that has a handler is shown.
      /// </summary>
      private static Guid filter = Guid.Empty;

      /// <summary>
      /// Bitmaps generated by RefreshFileImages and owned by this page; they are disposed and
      /// rebuilt on each refresh, while images supplied by importers are never added here.
      /// </summary>
      private IList<Image> multifileImages = new List<Image>();

      /// <summary>
      /// Folder whose contents the list currently shows. TryNavigateToFolder sets it and restores
      /// it on failure, and the TextChanged handler falls back to it when the typed path is not an
      /// existing folder.
      /// </summary>
      private string savedDataFolder = "C:\\";

      #region Private Mebers

      private ImportDataWizard wizard;
      private ITheme theme;
      /// <summary>
      /// Set while ShowPage assigns the folder box text, so the TextChanged handler does not
      /// rewrite wizard.LastImportFolder during that assignment.
      /// </summary>
      private bool bIgnoreCtrlChange = false;
      /// <summary>
      /// Only assigned when Application.Instance exists; otherwise it stays null.
      /// </summary>
      private SystemPreferences preferences;

      // Keeps track of the selection of all extensions that have handlers.
      private IList<FileImporterInfo> fileImporterHandlers = new List<FileImporterInfo>();

      // Keeps track of the selection corresponding to a specific file extension and the set of handlers.
      private IDictionary<string, IList<FileImporterInfo>> fileImportHandlersByExtension = new Dictionary<string, IList<FileImporterInfo>>();

      /// <summary>
      /// Static map from extension to the importer the user last picked in
      /// SelectImporterTypeDialog, used to preselect that importer the next time.
      /// </summary>
      private static IDictionary<string, IFileImporter> defaultHandlers = new Dictionary<string, IFileImporter>();

      #endregion

      /// <summary>
      /// Row type for the file-types popup; an Id of Guid.Empty stands for the no-filter row.
      /// </summary>
      public interface IFilterInfo
      {
         Guid Id
         {
            get;
         }
      }

      public class FilterInfoNameSorter : IComparer<IFilterInfo>
      {
         #region IComparer<IFilterInfo> Members

         /// <summary>
         /// Culture-sensitive comparison of the display text, so FileImporterInfo rows sort by name
         /// first and then by the "(*ext)" suffix.
         /// </summary>
         public int Compare( IFilterInfo x, IFilterInfo y )
         {
            return x.ToString().CompareTo( y.ToString() );
         }

         #endregion
      }

      /// <summary>
      /// The "all types" row of the popup; its Id is Guid.Empty, so choosing it clears the filter.
      /// </summary>
      private class FileFilterNone : IFilterInfo
      {
         public FileFilterNone( string name )
         {
            this.name = name;
         }

         public Guid Id
         {
            get
            {
               return Guid.Empty;
            }
         }

         public override string ToString()
         {
            return name;
         }

         private string name;
      }
      /// <summary>
      /// Snapshot of one importer's properties, taken once in LoadFileImportHandlers; Extension is
      /// stored lowercase with a leading dot, so it compares directly with
      /// Path.GetExtension(...).ToLower().
      /// </summary>
      private class FileImporterInfo : IFilterInfo
      {
         public FileImporterInfo( IFileImporter importer, Guid id, string extension, string name, Image image )
         {
            this.importer = importer;
            this.id = id;
            this.extension = extension;
            this.name = name;
            this.image = image;
         }

         public IFileImporter Importer
         {
            get
            {
               return importer;
            }
         }

         public Guid Id
         {
            get
            {
               return id;
            }
         }

         public string Extension
         {
            get
            {
               return extension;
            }
         }

         public string Name
         {
            get
            {
               return name;
            }
         }

         public Image Image
         {
            get
            {
               return image;
            }
         }

         /// <summary>
         /// For name "X" and extension ".abc" this gives "X (*.abc)", the text shown in the popup
         /// and the file types box and compared by FilterInfoNameSorter.
         /// </summary>
         public override string ToString()
         {
            return name + " (*" + extension + ")";
         }

         private IFileImporter importer;
         private Guid id;
         private string extension;
         private string name;
         private Image image;
      }

      /// <summary>
      /// The wizard's import task. It runs the resolved importer on each file in order and passes
      /// itself to every importer as the IJobMonitor. Status text is then prefixed with the current
      /// file name, while cancellation, progress and errors go straight to the wizard.
      /// </summary>
      private class MultifileImporter : ImportDataWizard.IImportTask, IJobMonitor
      {
         /// <summary>
         /// Stays true only while every file has added at most one activity.
         /// </summary>
         private bool bAllOneItemFiles = true;

         public MultifileImporter( IList<string> files, IDictionary<string, IFileImporter> extensionImporters )
         {
            this.files = files;
            this.extensionImporters = extensionImporters;
         }

         #region IImportTask Members

         /// <summary>
         /// Expects a key in extensionImporters for every file's lowercase extension;
         /// ConfigureImportTask only queues files whose extension got an importer. Stops at the
         /// first importer that returns false, and nothing imported before that point is rolled
         /// back here.
         /// </summary>
         public bool Import( ImportDataWizard wizard )
         {
            monitor = wizard;
            foreach ( string filename in files )
            {
               this.currentFilename = filename;
               // Progress is reset to 0 at the start of each file, so the bar shows progress
               // within the current file rather than across all files.
               monitor.StatusText = StatusFileText;
               monitor.PercentComplete = 0.0f;

               string extension = Path.GetExtension( filename ).ToLower();

               // Example: 5 activities before and 7 after gives 7 > 6, so the file held several
               // items and SkipSelectItems becomes false.
               int countBefore = wizard.ImportedActivities.Count;

               if ( !extensionImporters[extension].Import( filename, this, wizard ) )
               {
                  return false;
               }

               if ( wizard.ImportedActivities.Count > countBefore + 1 )
               {
                  bAllOneItemFiles = false;
               }

               monitor.PercentComplete = 1.0f;
            }

            return true;
         }

         /// <summary>
         /// Also true when the file list was empty, because the flag starts true.
         /// </summary>
         public bool SkipSelectItems
         {
            get
            {
               return bAllOneItemFiles;
            }
         }

         #endregion

         #region IJobMonitor Members

         /// <summary>
         /// monitor is only assigned at the start of Import, so these forwarding members rely on
         /// being called from inside an importer run.
         /// </summary>
         public bool Cancelled
         {
            get
            {
               return monitor.Cancelled;
            }
         }

         public string ErrorText
         {
            set
            {
               monitor.ErrorText = value;
            }
         }

         public float PercentComplete
         {
            set
            {
               monitor.PercentComplete = value;
            }
         }

         public string StatusText
         {
            set
            {
               monitor.StatusText = StatusFileText + Environment.NewLine + Environment.NewLine + value;
            }
         }

         #endregion

         private string StatusFileText
         {
            get
            {
               return "Importing " + currentFilename;
            }
         }

         private IList<string> files;
         private IDictionary<string, IFileImporter> extensionImporters;
         private string currentFilename;
         private IJobMonitor monitor;
      }

      #region Constructor

      /// <summary>
      /// Importers must be loaded before the filter check and before RefreshFileImages, because
      /// both read the handler lists. The folder listing itself is filled in ShowPage, not here.
      /// </summary>
      public Page_SourceFile( ImportDataWizard wizard )
      {
         this.wizard = wizard;
         InitializeComponent();

         this.upFolderButton.CenterImage = DravoVanSoftware.Common.Visuals.CommonResources.Images.FolderUp16;

         if ( Application.Instance != null )
         {
            preferences = ( SystemPreferences ) Application.Instance.SystemPreferences;
            // Built from the file list and the stored file-list preferences; no reference to the
            // controller is kept.
            new ConfiguredTreeListPreferencesController( filesTreeList, preferences.ImportPreferences.FileList );
         }


         LoadFileImportHandlers( wizard.FileImporters );

         // A filter remembered from an earlier instance may name an importer this wizard does not
         // have; in that case the page falls back to showing all types.
         if ( FileImportHandlerForId( filter ) == null )
         {
            filter = Guid.Empty;
         }

         this.toolTip.SetToolTip( this.upFolderButton, CommonResources.Text.ActionUpOneFolder );
         this.folderTextBox.TextChanged += new EventHandler( OnFolderTextBoxTextChanged );
         this.folderTextBox.Validated += new EventHandler( OnFolderTextBoxValidated );
         this.folderTextBox.ButtonClick += new EventHandler( OnFolderTextBoxButtonClick );
         this.upFolderButton.Click += new EventHandler( OnUpFolderButtonClick );

         this.filesTreeList.SelectedItemsChanged += new EventHandler( OnFilesTreeListSelectedChanged );
         this.filesTreeList.DoubleClick += new EventHandler( OnFilesTreeListDoubleClick );

         this.fileTypesTextBox.ButtonClick += new EventHandler( OnFileTypesTextBoxButtonClick );

         RefreshFileImages();
      }

      #endregion

      #region IImportSourcePage Members

      public bool CanFinish
      {
         get
         {
            return false;
         }
      }

      /// <summary>
      /// Enabled as soon as any selected name has an extension with at least one handler. A
      /// selection holding only unsupported names keeps Next disabled, and the double-click handler
      /// uses this to choose between advancing and opening a folder.
      /// </summary>
      public bool CanNext
      {
         get
         {
            foreach ( string filename in filesTreeList.SelectedFileNames )
            {
               if ( HasFileImportHandler( Path.GetExtension( filename ).ToLower() ) )
               {
                  return true;
               }
            }
            return false;
         }
      }

      public bool CanPrev
      {
         get
         {
            return true;
         }
      }

      public System.Windows.Forms.Control CreatePageControl()
      {
         return this;
      }

      /// <summary>
      /// Asks the list to dispose its link images and always allows leaving the page.
      /// </summary>
      public bool HidePage()
      {
         filesTreeList.DisposeLinkImages();
         return true;
      }

      public string PageName
      {
         get
         {
            return Title;
         }
      }

      /// <summary>
      /// Puts the remembered folder into the box, lists it and shows the current filter text. The
      /// guard flag stops the TextChanged handler from replacing LastImportFolder with
      /// savedDataFolder when the remembered folder no longer exists.
      /// </summary>
      public void ShowPage( string bookmark )
      {
         try
         {
            // Disable the handler for when the control changes below so it doesn't get confused
            bIgnoreCtrlChange = true;

            folderTextBox.Text = wizard.LastImportFolder;
            TryNavigateToFolder( wizard.LastImportFolder );

            RefreshFilterText();
         }
         finally
         {
            // Re-enable the event handler, because we're done initializing the box
            bIgnoreCtrlChange = false;
         }
      }

      public IPageStatus Status
      {
         get
         {
            return null;
         }
      }

      public void ThemeChanged( ITheme visualTheme )
      {
         theme = visualTheme;

         folderTextBox.ThemeChanged( visualTheme );
         filesTreeList.ThemeChanged( visualTheme );
         labelFileTypes.ForeColor = visualTheme.ControlText;
         fileTypesTextBox.ThemeChanged( visualTheme );
      }

      public string Title
      {
         get
         {
            return "";
         }
      }

      public void UICultureChanged( CultureInfo culture )
      {
         this.labelFileTypes.Text = Resources.UI_Forms_Import_Page_SourceFile_labelFileTypes_Text;
      }

      /// <summary>
      /// Resolves an importer once for each distinct extension. With one importer it uses that one;
      /// with several it asks through a dialog; with none the file is left out. Example: a.abc,
      /// b.abc and c.xyz, where .abc has two importers and .xyz none, show the dialog once and
      /// queue a and b. Returns false, setting no task, when the dialog gives no known importer.
      /// </summary>
      public bool ConfigureImportTask()
      {
         IList<string> files = new List<string>();
         IDictionary<string, IFileImporter> extensionImporters = new Dictionary<string, IFileImporter>();

         foreach ( string filename in filesTreeList.SelectedFileNames )
         {
            string extension = Path.GetExtension( filename ).ToLower();

            if ( !extensionImporters.ContainsKey( extension ) )
            {
               IList<FileImporterInfo> importersForExtension = FileImportHandlersForExtension( extension );
               if ( importersForExtension.Count == 1 )
               {
                  extensionImporters.Add( extension, importersForExtension[ 0 ].Importer );
               }
               else if ( importersForExtension.Count > 1 )
               {
                  IList<IFileImporter> importers = new List<IFileImporter>();
                  foreach ( FileImporterInfo info in importersForExtension )
                  {
                     importers.Add( info.Importer );
                  }

                  // Stays Guid.Empty when the dialog is not confirmed, and FileImportHandlerForId
                  // then finds no importer unless one has an empty id, so the method returns
                  // false.
                  Guid selectedType = Guid.Empty;

                  SelectImporterTypeDialog dialog = new SelectImporterTypeDialog();
                  dialog.ThemeChanged( theme );
                  dialog.Importers = importers;
                  if ( defaultHandlers.ContainsKey( extension ) )
                  {
                     dialog.SelectedTypeId = defaultHandlers[ extension ].Id;
                  }
                  if ( dialog.ShowDialog() == DialogResult.OK )
                  {
                     selectedType = dialog.SelectedTypeId;
                  }

                  FileImporterInfo selectedHandlerInfo = FileImportHandlerForId( selectedType );
                  if ( selectedHandlerInfo == null )
                  {
                     return false;
                  }
                  else
                  {
                     extensionImporters.Add( extension, selectedHandlerInfo.Importer );

                     // Save it as the last selected importer
                     defaultHandlers.Remove( extension );
                     defaultHandlers.Add( extension, selectedHandlerInfo.Importer );
                  }
               }
            }

            if ( extensionImporters.ContainsKey( extension ) )
            {
               files.Add( filename );
            }
         }

         // The task gets only files whose importer was resolved, so Import finds every extension
         // in the map.
         wizard.ImportTask = new MultifileImporter( files, extensionImporters );

         return true;
      }

      #endregion

      /// <summary>
      /// Returning true consumes Enter, so it does not reach the containing dialog. Navigation
      /// reads wizard.LastImportFolder, which the TextChanged handler has already set to the typed
      /// text when that folder exists.
      /// </summary>
      protected override bool ProcessDialogKey( Keys keyData )
      {
         // Handles Keypress of Enter on the Directory Textbox to navigate to the selection typed by the user
         // without having to OK the whole dialog
         if ( ( keyData == Keys.Return ) && ( this.folderTextBox.Focused ) )
         {
            if ( Directory.Exists( this.folderTextBox.Text ) )
            {
               this.TryNavigateToFolder( wizard.LastImportFolder );
               this.filesTreeList.Focus();
            }
            else
            {
               MessageDialog.Show( CommonResources.Text.ErrorText_FolderDoesntExist( this.folderTextBox.Text ), Resources.UI_Forms_Import_ImportDataWizard_Text, MessageBoxButtons.OK, MessageBoxIcon.Error );
            }

            return true;
         }

         return base.ProcessDialogKey( keyData );
      }

      /// <summary>
      /// Runs on every edit. An existing folder becomes LastImportFolder; empty or partial text
      /// makes LastImportFolder point back to savedDataFolder, the folder currently listed. The
      /// list itself is not refreshed here.
      /// </summary>
      protected void OnFolderTextBoxTextChanged( object sender, EventArgs e )
      {
         string newValue = this.folderTextBox.Text;
         if ( !this.bIgnoreCtrlChange && ( wizard.LastImportFolder != newValue ) )
         {
            if ( ( newValue.Length > 0 ) && Directory.Exists( newValue ) )
            {
               wizard.LastImportFolder = newValue;
            }
            else
            {
               wizard.LastImportFolder = savedDataFolder;
            }
         }

         OnPropertyChanged( "Status" );
      }

      /// <summary>
      /// When focus leaves the box, invalid text gets an error message and the box is reset to
      /// LastImportFolder. It only navigates when that differs from savedDataFolder, meaning a new
      /// valid folder was typed.
      /// </summary>
      protected void OnFolderTextBoxValidated( object sender, EventArgs e )
      {
         if ( !Directory.Exists( this.folderTextBox.Text ) )
         {
            MessageDialog.Show( CommonResources.Text.ErrorText_FolderDoesntExist( this.folderTextBox.Text ), Resources.UI_Forms_Import_ImportDataWizard_Text, MessageBoxButtons.OK, MessageBoxIcon.Error );
         }

         this.folderTextBox.Text = wizard.LastImportFolder;
         if ( wizard.LastImportFolder != savedDataFolder )
         {
            TryNavigateToFolder( wizard.LastImportFolder );
         }

         OnPropertyChanged( "Status" );
      }

      /// <summary>
      /// Opens a directory tree over the box's screen bounds; when the box has non-blank text, that
      /// path is expanded and selected.
      /// </summary>
      protected void OnFolderTextBoxButtonClick( object sender, EventArgs e )
      {
         DirectoryTreePopup popupFolder = new DirectoryTreePopup();
         popupFolder.RightToLeft = this.folderTextBox.RightToLeft;
         popupFolder.ThemeChanged( this.theme );

         popupFolder.Height = 240;
         if ( this.folderTextBox.Text.Trim().Length > 0 )
         {
            popupFolder.Tree.ExpandedPaths = new string[] { this.folderTextBox.Text };
            popupFolder.Tree.SelectedPath = this.folderTextBox.Text;
         }
         popupFolder.ItemSelected += new DirectoryTreePopup.ItemSelectedEventHandler( popupFolder_ItemSelected );
         popupFolder.Popup( this.folderTextBox.Parent.RectangleToScreen( this.folderTextBox.Bounds ) );
      }

      /// <summary>
      /// Setting the text fires TextChanged, which stores the path in LastImportFolder when it
      /// exists; TryNavigateToFolder then lists that folder.
      /// </summary>
      protected void popupFolder_ItemSelected( object sender, DirectoryTreePopup.ItemSelectedEventArgs e )
      {
         if ( ( e.Path != null ) && ( e.Path.Length > 0 ) )
         {
            this.folderTextBox.Text = e.Path;
            this.TryNavigateToFolder( this.wizard.LastImportFolder );
            this.filesTreeList.Focus();
         }
      }

      /// <summary>
      /// Moves to the parent of the folder being listed. The text assignment updates
      /// LastImportFolder through TextChanged before navigation reads it.
      /// </summary>
      protected void OnUpFolderButtonClick( object sender, EventArgs e )
      {
         try
         {
            this.folderTextBox.Text = Directory.GetParent( savedDataFolder ).FullName;
            TryNavigateToFolder( this.wizard.LastImportFolder );
            this.filesTreeList.Focus();
         }
         catch
         { } //users potentially navigate to a root folder and will get an exception if UpOneFolder was clicked
      }

      protected void OnFilesTreeListSelectedChanged( object sender, EventArgs e )
      {
         OnPropertyChanged( "CanNext" );
      }

      /// <summary>
      /// An importable selection advances the wizard; otherwise, when the list reports a single
      /// selected directory that still exists, the page opens it.
      /// </summary>
      protected void OnFilesTreeListDoubleClick( object sender, EventArgs e )
      {
         if ( filesTreeList.Selected.Count > 0 )
         {
            if ( CanNext )
            {
               wizard.GoNext();
            }
            else
            {
               string path = filesTreeList.SelectedSingleDirectory;
               if ( path != null )
               {
                  if ( Directory.Exists( path ) )
                  {
                     this.folderTextBox.Text = path;
                     TryNavigateToFolder( this.wizard.LastImportFolder );
                  }
               }
            }
         }
      }

      /// <summary>
      /// Shows the file types sorted by display text, with the "all types" row put first after
      /// sorting. The current filter's row is preselected; no row is preselected while the filter
      /// is Guid.Empty.
      /// </summary>
      protected void OnFileTypesTextBoxButtonClick( object sender, EventArgs e )
      {
         TreeListPopup fileTypesPopup = new TreeListPopup();
         fileTypesPopup.RightToLeft = this.fileTypesTextBox.RightToLeft;
         fileTypesPopup.ThemeChanged( this.theme );
         fileTypesPopup.Tree.Columns.Add( new DravoVanSoftware.Common.Visuals.TreeList.Column() );

         IFilterInfo selectedFilter = null;
         List<IFilterInfo> filters = new List<IFilterInfo>();
         foreach ( FileImporterInfo importerInfo in fileImporterHandlers )
         {
            filters.Add( importerInfo );

            if ( importerInfo.Id == filter )
            {
               selectedFilter = importerInfo;
            }
         }

         filters.Sort( new FilterInfoNameSorter() );

         if ( filters.Count > 0 )
         {
            filters.Insert( 0, new FileFilterNone( FilterTextForHandlerId( Guid.Empty ) ) );
         }
         else
         {
            // No file filters found, no way for us to import anything. Need to provide defaults.
            filters.Add( new FileFilterNone( FilterTextForHandlerId( Guid.Empty ) ) );
         }

         fileTypesPopup.Tree.RowData = filters;
         if ( selectedFilter != null )
         {
            fileTypesPopup.Tree.Selected = new object[] { selectedFilter };
         }
         fileTypesPopup.ItemSelected += new TreeListPopup.ItemSelectedEventHandler( OnPopupFileTypesItemSelected );
         fileTypesPopup.Popup( this.fileTypesTextBox.Parent.RectangleToScreen( this.fileTypesTextBox.Bounds ) );
      }

      /// <summary>
      /// Choosing the filter that is already active does nothing; otherwise both the listing and
      /// the extension icons are rebuilt, since both depend on the filter.
      /// </summary>
      protected void OnPopupFileTypesItemSelected( object sender, TreeListPopup.ItemSelectedEventArgs e )
      {
         IFilterInfo selectedFilter = ( IFilterInfo ) e.Item;
         if ( ( selectedFilter != null ) && ( selectedFilter.Id != filter ) )
         {
            filter = selectedFilter.Id;

            this.fileTypesTextBox.Text = selectedFilter.ToString();

            RefreshFileList();
            RefreshFileImages();
         }
      }

      private void OnPropertyChanged( string propertyName )
      {
         if ( this.PropertyChanged != null )
         {
            this.PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
         }
      }

      private void RefreshFilterText()
      {
         this.fileTypesTextBox.Text = FilterTextForHandlerId( filter );
      }

      /// <summary>
      /// On success savedDataFolder takes the value of wizard.LastImportFolder and the list is
      /// reloaded. On any exception, such as an unreadable folder, it logs and shows the message,
      /// then writes the previous folder back to savedDataFolder, LastImportFolder and the box. It
      /// then tries to relist that folder, ignoring any second failure.
      /// </summary>
      private void TryNavigateToFolder( string folderName )
      {
         string tmp = savedDataFolder;
         try
         {
            savedDataFolder = wizard.LastImportFolder;
            RefreshFileList();
         }
         catch ( Exception ex )
         {
            Logger.GetLogger( this.GetType() ).Error( ex );
            MessageDialog.Show( ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error );
            savedDataFolder = tmp;
            wizard.LastImportFolder = savedDataFolder;
            this.folderTextBox.Text = wizard.LastImportFolder;
            try
            {
               RefreshFileList();
            }
            catch { }
         }
      }

      /// <summary>
      /// Does nothing when savedDataFolder no longer exists, so the previous contents stay.
      /// Exceptions from reading the folder reach the caller. Subfolders are always listed.
      /// </summary>
      private void RefreshFileList()
      {
         if ( Directory.Exists( savedDataFolder ) )
         {
            IList<string> directories = new List<string>( Directory.GetDirectories( savedDataFolder ) );
            IList<string> files = new List<string>();

            string filterExt = "";
            FileImporterInfo info = FileImportHandlerForId( filter );
            if ( info != null )
            {
               filterExt = info.Extension;
            }

            // Link-type files are always listed. With a filter, only that importer's extension is
            // listed; without one, any extension that has a handler. Example: with filter ".abc",
            // files x.abc, y.xyz (which has a handler) and z.txt list only x.abc.
            IList<string> allFiles = new List<string>( Directory.GetFiles( savedDataFolder ) );

            foreach ( String file in allFiles )
            {
               string fileExt = Path.GetExtension( file ).ToLower();

               if ( this.filesTreeList.IsLink( fileExt ) )
               {
                  files.Add( file );
               }
               else
               {
                  if ( filterExt.Length > 0 )
                  {
                     if ( fileExt == filterExt )
                     {
                        files.Add( file );
                     }
                  }
                  else
                  {
                     if ( HasFileImportHandler( fileExt ) )
                     {
                        files.Add( file );
                     }
                  }
               }
            }

            filesTreeList.SetContents( directories, files );
         }
      }

      /// <summary>
      /// Picks one icon per handled extension. A lone importer supplies its own image; when the
      /// active filter's importer has that extension, its image is used; otherwise a generic file
      /// icon is labelled with the extension.
      /// </summary>
      private void RefreshFileImages()
      {
         foreach ( Image image in multifileImages )
         {
            image.Dispose();
         }
         multifileImages.Clear();

         FileImporterInfo importerInfo = FileImportHandlerForId( filter );
         IDictionary<string, Image> extensionImages = new Dictionary<string, Image>();

         foreach ( KeyValuePair<string, IList<FileImporterInfo>> pair in fileImportHandlersByExtension )
         {
            if ( pair.Value.Count == 1 )
            {
               // Use the only importer image available for the extension
               extensionImages.Add( pair.Key, pair.Value[ 0 ].Image );
            }
            else if ( importerInfo != null && importerInfo.Extension == pair.Key )
            {
               // Multiple importers available, but only one was selected, so just use that one's image.
               extensionImages.Add( pair.Key, importerInfo.Image );
            }
            else
            {
               // There are multiple importers, the user isn't filtering on a specific one, make a generic image.
               Image fileIcon = Properties.Resources.Image_24_FileUnknown;
               // A new bitmap the size of the base icon; the icon is drawn first and the extension
               // text on top of it.
               Image extensionImage = new Bitmap( fileIcon.Width, fileIcon.Height );
               using ( Graphics g = Graphics.FromImage( extensionImage ) )
               {
                  float ratio = 1.0f;
                  g.DrawImage( fileIcon, new Point( 0, 0 ) );
                  g.ScaleTransform( ratio, 1.0f );

                  // The text is clipped to this rectangle, so a longer extension is cut off
                  // instead of drawn past it.
                  Rectangle extensionClip = new Rectangle( 3, 0, 18, 23 );
                  g.SetClip( new Rectangle( extensionClip.X, extensionClip.Y,
                     ( int ) ( extensionClip.Width / ratio ), extensionClip.Height ) );

                  using ( Font font = new Font( this.Font.FontFamily, 8, GraphicsUnit.Pixel ) )
                  using ( Brush linkBrush = new SolidBrush( Color.FromArgb( 25, 24, 63 ) ) )
                  {
                     // ".abc" becomes "ABC"; a key of just "." stays as it is.
                     string ext = pair.Key.ToUpper();
                     if ( ext.Length > 1 ) ext = ext.Substring( 1 );
                     SizeF textSize = g.MeasureString( ext, font );
                     // Centers the text in the clip rectangle; for a text width of 12 the left
                     // edge is 3 + (18 - 12) / 2 = 6.
                     PointF textLocation = new PointF( extensionClip.Left + ( ( extensionClip.Width - ( textSize.Width * ratio ) ) / 2 ), extensionClip.Top + ( ( extensionClip.Height - textSize.Height ) / 2 ) );
                     g.DrawString( ext, font, linkBrush, textLocation );
                  }
               }

               multifileImages.Add( extensionImage );
               extensionImages.Add( pair.Key, extensionImage );
            }
         }

         filesTreeList.ExtensionImages = extensionImages;
      }

      #region IImportHandler Helper Methods

      /// <summary>
      /// Importers with a null or empty extension are skipped. Failing to read the image only logs
      /// it and leaves the image null, while any other property failure logs and skips that
      /// importer. Importers that share an extension are grouped under it, e.g. "ABC" becomes
      /// ".abc".
      /// </summary>
      private void LoadFileImportHandlers( IList<IFileImporter> fileImporters )
      {
         fileImporterHandlers.Clear();
         fileImportHandlersByExtension.Clear();

         foreach ( IFileImporter handler in fileImporters )
         {
            try
            {
               string fileExt = handler.FileExtension;
               if ( ( fileExt != null ) && ( fileExt.Length > 0 ) )
               {
                  fileExt = "." + fileExt.ToLower();

                  Guid id = handler.Id;
                  string name = handler.Name;
                  Image image = null;
                  try
                  {
                     image = handler.Image;
                  }
                  catch ( Exception e )
                  {
                     Logger.GetLogger( this.GetType() ).Error( e );
                  }

                  FileImporterInfo info = new FileImporterInfo( handler, id, fileExt, name, image );
                  fileImporterHandlers.Add( info );

                  if ( !fileImportHandlersByExtension.ContainsKey( fileExt ) )
                  {
                     fileImportHandlersByExtension.Add( fileExt, new List<FileImporterInfo>() );
                  }
                  fileImportHandlersByExtension[ fileExt ].Add( info );
               }
            }
            catch ( Exception e )
            {
               Logger.GetLogger( this.GetType() ).Error( e );
            }
         }
      }

      private bool HasFileImportHandler( string fileExt )
      {
         return fileImportHandlersByExtension.ContainsKey( fileExt );
      }

      private IList<FileImporterInfo> FileImportHandlersForExtension( string extension )
      {
         if ( fileImportHandlersByExtension.ContainsKey( extension ) )
         {
            return fileImportHandlersByExtension[ extension ];
         }
         else
         {
            return new List<FileImporterInfo>();
         }
      }

      /// <summary>
      /// Linear search in load order; when several importers share an id, the first one wins.
      /// </summary>
      private FileImporterInfo FileImportHandlerForId( Guid id )
      {
         foreach ( FileImporterInfo info in fileImporterHandlers )
         {
            if ( info.Id == id )
            {
               return info;
            }
         }
         return null;
      }

      /// <summary>
      /// An unknown id or Guid.Empty gives the "all" text: every loaded extension joined in load
      /// order, e.g. "*.abc,*.xyz", inserted into the resource format string. An extension shared
      /// by two importers appears twice.
      /// </summary>
      private string FilterTextForHandlerId( Guid id )
      {
         FileImporterInfo info = FileImportHandlerForId( id );
         if ( info != null )
         {
            return info.ToString();
         }
         else
         {
            // Return a filter with everything
            string extText = "";
            foreach ( FileImporterInfo handlerInfo in fileImporterHandlers )
            {
               if ( extText.Length > 0 )
               {
                  extText += ",";
               }
               extText += "*" + handlerInfo.Extension;

            }
            return String.Format( Resources.UI_Forms_Import_Page_SourceFile_txtFileTypes_All_Text, extText );
         }
      }
      #endregion
   }
}
