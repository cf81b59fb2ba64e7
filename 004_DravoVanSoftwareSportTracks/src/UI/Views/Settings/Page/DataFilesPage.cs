/*
 * A settings page for the logbook folder, the backup folder, saving on close and the number of
 * backup copies, read from the application's system preferences. Each folder accessor is given
 * this page and a property name, so it works against SelectedDataFolder or SelectedBackupFolder.
 * The validated handlers then commit the trimmed folder to DataFileSettings or revert it. The two
 * list boxes are read-only and bound straight to DataFileSettings properties. Text changes raise a
 * "Status" change, so the host re-reads Status, which checks that the folders exist.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.Data.Settings;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.Util;
using TextBox = DravoVanSoftware.Common.Visuals.TextBox;

namespace DravoVanSoftware.SportTracks.UI.Views.Settings.Page
{
	/// <summary>
	/// Settings page for configuring the data files.
	/// </summary>
	internal class DataFilesPage
		: SettingsPageBase, ISettingsPage
	{
		#region Members

		IContainer components;
		Label promptToSaveLabel;
		TextBox promptToSaveTextBox;
		TextBox numBackupsTextBox;
		Label numBackupsLabel;
		TextBox dataFolderTextBox;
		Label dataFolderLabel;
		TableLayoutPanel tableLayoutPanel;
		/// <summary>
		/// Null when Application.Instance was null at construction.
		/// </summary>
		DataFileSettings dataFileSettings;
		private Label backupFolderLabel;
		private TextBox backupFolderTextBox;
		/// <summary>
		/// Working copies of the two folders. They are loaded from the settings in ShowPage and
		/// checked by Status, and they may hold untrimmed text.
		/// </summary>
		private string selectedDataFolder = "";
		private string selectedBackupFolder = "";

		#endregion

		#region Constructors

		/// <summary>
		/// Public constructor
		/// </summary>
		public DataFilesPage()
		{
			InitializeComponent();

			// DataFileSettings is reached through a cast to SystemPreferences.
			dataFileSettings = (Application.Instance != null ? ((SystemPreferences)Application.Instance.SystemPreferences).DataFileSettings : null);

			TextBoxDirectoryModelAccessor dataFolderAccessor = new TextBoxDirectoryModelAccessor(this.dataFolderTextBox, this, "SelectedDataFolder");
			// Theme is null here if ThemeChanged has not run yet.
			this.dataFolderTextBox.ButtonClick += delegate(object sender, EventArgs e) { dataFolderAccessor.SelectFromList(this.Theme); }; 
			// Signals that Status may have changed, so the host re-evaluates it on each edit, not
			// just when focus leaves the box.
			this.dataFolderTextBox.TextChanged += delegate(object sender, EventArgs e) { this.OnPropertyChanged("Status"); };
			// Validated fires after focus leaves and validation succeeds; that is where the folder
			// is committed or reverted.
			this.dataFolderTextBox.Validated += delegate(object sender, EventArgs e) { this.OnDataFolderTextBoxValidated(); };

			// Bound to the settings' "PromptToSave" property directly, so it has no page field and
			// no validation step.
			PromptToSaveAccessor promptToSaveAccessor = new PromptToSaveAccessor(this.promptToSaveTextBox, dataFileSettings);
			this.promptToSaveTextBox.ButtonClick += delegate(object sender, EventArgs e) { promptToSaveAccessor.SelectFromList(this.Theme); }; 

			NumBackupCopiesAccessor numBackupsAccessor = new NumBackupCopiesAccessor(this.numBackupsTextBox, dataFileSettings);
			this.numBackupsTextBox.ButtonClick += delegate(object sender, EventArgs e) { numBackupsAccessor.SelectFromList(this.Theme); }; 

			TextBoxDirectoryModelAccessor backupFolderAccessor = new TextBoxDirectoryModelAccessor(this.backupFolderTextBox, this, "SelectedBackupFolder");
			this.backupFolderTextBox.ButtonClick += delegate(object sender, EventArgs e) { backupFolderAccessor.SelectFromList(this.Theme); };
			this.backupFolderTextBox.TextChanged += delegate(object sender, EventArgs e) { this.OnPropertyChanged("Status"); };
			this.backupFolderTextBox.Validated += delegate(object sender, EventArgs e) { this.OnBackupFolderTextBoxValidated(); };

			// All four accessors are listed so that RefreshControls updates every text box.
			this.ModelAccessors = new IControlModelAccessor[] { dataFolderAccessor, promptToSaveAccessor, numBackupsAccessor, backupFolderAccessor };
			this.AllLabelControls = new Label[] { promptToSaveLabel, numBackupsLabel, dataFolderLabel, this.backupFolderLabel };
			this.AllDataControls = new Control[] { promptToSaveTextBox, numBackupsTextBox, dataFolderTextBox, backupFolderTextBox };
		}

		#endregion

		#region ISettingsPage

		public Guid Id
		{
			// A new Guid instance on each read, but always the same value.
			get { return new Guid("3b9083dc-b8a7-11db-96ed-005056c00008"); }
		}

		public override string PageName
		{
			get { return Resources.UI_Views_Settings_Page_DataFilesPage_Title; }
		}

		public override IPageStatus Status
		{
			get
			{
				// Trimming first makes whitespace-only input count as blank: "   " has length 0
				// after Trim and gives the blank-folder error.
				string trimmedDataFolder = selectedDataFolder.Trim();
				if (trimmedDataFolder.Length == 0)
					return new PageStatus(Resources.UI_Views_Settings_Page_DataFilesPage_Error_BlankDataFolder, MessageBoxIcon.Error, dataFolderTextBox);
				else if (!Directory.Exists(trimmedDataFolder))
					return new PageStatus(Resources.UI_Views_Settings_Page_DataFilesPage_Error_DataFolderNotFound, MessageBoxIcon.Error, dataFolderTextBox);

				// A blank backup folder is allowed; only a non-blank one must exist.
				string trimmedBackupFolder = selectedBackupFolder.Trim();
				if (trimmedBackupFolder.Length != 0 && !Directory.Exists(trimmedBackupFolder))
					return new PageStatus(Resources.UI_Views_Settings_Page_DataFilesPage_Error_DataFolderNotFound, MessageBoxIcon.Error, backupFolderTextBox);

				// Null means the page has no problem to report.
				return null;
			}
		}

		public override void ShowPage(string bookmark)
		{
			// The fields are reset from the settings before base.ShowPage refreshes the controls,
			// so the page shows saved values and drops any edit that was not committed.
			selectedDataFolder = (this.dataFileSettings != null ? this.dataFileSettings.DataFolder : "");
			selectedBackupFolder = (this.dataFileSettings != null ? this.dataFileSettings.BackupFolder : "");
			base.ShowPage(bookmark);
		}

		public override void UICultureChanged(CultureInfo culture)
		{
			// The base call refreshes the control values first; the label texts below are then
			// reloaded for the new culture.
			base.UICultureChanged(culture);

			// Respond to changes to the UI unique to this page.
			this.dataFolderLabel.Text = Resources.UI_Views_Settings_Page_DataFilesPage_labelDataFolder_Text;
			this.promptToSaveLabel.Text = Resources.UI_Views_Settings_Page_DataFilesPage_labelPromptToSave_Text;
			this.numBackupsLabel.Text = Resources.UI_Views_Settings_Page_DataFilesPage_labelNumBackups_Text;
			this.backupFolderLabel.Text = Resources.UI_Views_Settings_Page_DataFilesPage_backupFolderLabel_Text;
		}

		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.promptToSaveLabel = new System.Windows.Forms.Label();
			this.numBackupsLabel = new System.Windows.Forms.Label();
			this.numBackupsTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
			this.promptToSaveTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
			this.dataFolderTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
			this.dataFolderLabel = new System.Windows.Forms.Label();
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.backupFolderTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
			this.backupFolderLabel = new System.Windows.Forms.Label();
			this.tableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// promptToSaveLabel
			// 
			this.promptToSaveLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.promptToSaveLabel.Location = new System.Drawing.Point(0, 45);
			this.promptToSaveLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.promptToSaveLabel.Name = "promptToSaveLabel";
			this.promptToSaveLabel.Size = new System.Drawing.Size(227, 14);
			this.promptToSaveLabel.TabIndex = 3;
			this.promptToSaveLabel.Text = "Save logbook when closing:";
			// 
			// numBackupsLabel
			// 
			this.numBackupsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.numBackupsLabel.Location = new System.Drawing.Point(0, 67);
			this.numBackupsLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.numBackupsLabel.Name = "numBackupsLabel";
			this.numBackupsLabel.Size = new System.Drawing.Size(227, 14);
			this.numBackupsLabel.TabIndex = 5;
			this.numBackupsLabel.Text = "Make backups of logbooks:";
			// 
			// numBackupsTextBox
			// 
			this.numBackupsTextBox.AcceptsReturn = false;
			this.numBackupsTextBox.AcceptsTab = false;
			this.numBackupsTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.numBackupsTextBox.BackColor = System.Drawing.Color.White;
			this.numBackupsTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
			this.numBackupsTextBox.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
			this.numBackupsTextBox.Location = new System.Drawing.Point(230, 64);
			this.numBackupsTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
			this.numBackupsTextBox.MaxLength = 32767;
			this.numBackupsTextBox.Multiline = false;
			this.numBackupsTextBox.Name = "numBackupsTextBox";
			this.numBackupsTextBox.ReadOnly = true;
			this.numBackupsTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.numBackupsTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.numBackupsTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.numBackupsTextBox.Size = new System.Drawing.Size(140, 19);
			this.numBackupsTextBox.TabIndex = 6;
			this.numBackupsTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			// 
			// promptToSaveTextBox
			// 
			this.promptToSaveTextBox.AcceptsReturn = false;
			this.promptToSaveTextBox.AcceptsTab = false;
			this.promptToSaveTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.promptToSaveTextBox.BackColor = System.Drawing.Color.White;
			this.promptToSaveTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
			this.promptToSaveTextBox.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
			this.promptToSaveTextBox.Location = new System.Drawing.Point(230, 42);
			this.promptToSaveTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
			this.promptToSaveTextBox.MaxLength = 32767;
			this.promptToSaveTextBox.Multiline = false;
			this.promptToSaveTextBox.Name = "promptToSaveTextBox";
			this.promptToSaveTextBox.ReadOnly = true;
			this.promptToSaveTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.promptToSaveTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.promptToSaveTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.promptToSaveTextBox.Size = new System.Drawing.Size(140, 19);
			this.promptToSaveTextBox.TabIndex = 4;
			this.promptToSaveTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			// 
			// dataFolderTextBox
			// 
			this.dataFolderTextBox.AcceptsReturn = false;
			this.dataFolderTextBox.AcceptsTab = false;
			this.dataFolderTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.dataFolderTextBox.BackColor = System.Drawing.Color.White;
			this.dataFolderTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
			this.dataFolderTextBox.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_13_Folder;
			this.tableLayoutPanel.SetColumnSpan(this.dataFolderTextBox, 2);
			this.dataFolderTextBox.Location = new System.Drawing.Point(0, 20);
			this.dataFolderTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
			this.dataFolderTextBox.MaxLength = 32767;
			this.dataFolderTextBox.Multiline = false;
			this.dataFolderTextBox.Name = "dataFolderTextBox";
			this.dataFolderTextBox.ReadOnly = false;
			this.dataFolderTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.dataFolderTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.dataFolderTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.dataFolderTextBox.Size = new System.Drawing.Size(370, 19);
			this.dataFolderTextBox.TabIndex = 2;
			this.dataFolderTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			// 
			// dataFolderLabel
			// 
			this.dataFolderLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel.SetColumnSpan(this.dataFolderLabel, 2);
			this.dataFolderLabel.Location = new System.Drawing.Point(0, 3);
			this.dataFolderLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.dataFolderLabel.Name = "dataFolderLabel";
			this.dataFolderLabel.Size = new System.Drawing.Size(370, 14);
			this.dataFolderLabel.TabIndex = 1;
			this.dataFolderLabel.Text = "Default folder for new logbooks:";
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel.ColumnCount = 3;
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 230F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 143F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.Controls.Add(this.backupFolderTextBox, 0, 5);
			this.tableLayoutPanel.Controls.Add(this.dataFolderLabel, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.numBackupsTextBox, 1, 3);
			this.tableLayoutPanel.Controls.Add(this.dataFolderTextBox, 0, 1);
			this.tableLayoutPanel.Controls.Add(this.promptToSaveTextBox, 1, 2);
			this.tableLayoutPanel.Controls.Add(this.promptToSaveLabel, 0, 2);
			this.tableLayoutPanel.Controls.Add(this.numBackupsLabel, 0, 3);
			this.tableLayoutPanel.Controls.Add(this.backupFolderLabel, 0, 4);
			this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.RowCount = 6;
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
			this.tableLayoutPanel.Size = new System.Drawing.Size(377, 152);
			this.tableLayoutPanel.TabIndex = 7;
			// 
			// backupFolderTextBox
			// 
			this.backupFolderTextBox.AcceptsReturn = false;
			this.backupFolderTextBox.AcceptsTab = false;
			this.backupFolderTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.backupFolderTextBox.BackColor = System.Drawing.Color.White;
			this.backupFolderTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
			this.backupFolderTextBox.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_13_Folder;
			this.tableLayoutPanel.SetColumnSpan(this.backupFolderTextBox, 2);
			this.backupFolderTextBox.Location = new System.Drawing.Point(0, 112);
			this.backupFolderTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
			this.backupFolderTextBox.MaxLength = 32767;
			this.backupFolderTextBox.Multiline = false;
			this.backupFolderTextBox.Name = "backupFolderTextBox";
			this.backupFolderTextBox.ReadOnly = false;
			this.backupFolderTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.backupFolderTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.backupFolderTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.backupFolderTextBox.Size = new System.Drawing.Size(370, 19);
			this.backupFolderTextBox.TabIndex = 8;
			this.backupFolderTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			// 
			// backupFolderLabel
			// 
			this.backupFolderLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel.SetColumnSpan(this.backupFolderLabel, 2);
			this.backupFolderLabel.Location = new System.Drawing.Point(0, 95);
			this.backupFolderLabel.Margin = new System.Windows.Forms.Padding(0, 9, 3, 3);
			this.backupFolderLabel.Name = "backupFolderLabel";
			this.backupFolderLabel.Size = new System.Drawing.Size(370, 14);
			this.backupFolderLabel.TabIndex = 7;
			this.backupFolderLabel.Text = "Backup folder:";
			// 
			// DataFilesPage
			// 
			this.Controls.Add(this.tableLayoutPanel);
			this.MinimumSize = new System.Drawing.Size(380, 152);
			this.Name = "DataFilesPage";
			this.Padding = new System.Windows.Forms.Padding(8);
			this.Size = new System.Drawing.Size(380, 152);
			this.tableLayoutPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Operations

		/// <summary>
		/// Get or set the data folder.
		/// </summary>
		public string SelectedDataFolder
		{
			get { return this.selectedDataFolder; }
			// The value is stored as given; trimming happens in Status and in the validated
			// handlers.
			set { this.selectedDataFolder = value; }
		}

		/// <summary>
		/// Get or set the backup folder.
		/// </summary>
		public string SelectedBackupFolder
		{
			get { return this.selectedBackupFolder; }
			set { this.selectedBackupFolder = value; }
		}

		/// <summary>
		/// Validation or initialization has occurred on the DataFolder TextBox, update.
		/// </summary>
		protected virtual void OnDataFolderTextBoxValidated()
		{
			// Example: "  D:\Logs " becomes "D:\Logs" and is written to the settings only if that
			// directory exists.
			string trimmedDataFolder = this.selectedDataFolder.Trim();
			// If the data folder is specified, is not empty and the directory exists...
			if (dataFileSettings != null && trimmedDataFolder.Length > 0 && Directory.Exists(trimmedDataFolder))
			{
				this.dataFileSettings.DataFolder = trimmedDataFolder;
			}
			else
			{
				// Revert the selected data folder to the data folder in the settings.
				selectedDataFolder = this.dataFileSettings.DataFolder;
				// Refreshing puts the reverted value back into the text box, since the field alone
				// does not update the control.
				this.RefreshControls();
			}

			// Raised in both branches, so the host re-reads Status after either a commit or a
			// revert.
			this.OnPropertyChanged("Status");
		}

		/// <summary>
		/// Validation or initialization has occurred on the BackupFolder TextBox, update.
		/// </summary>
		protected virtual void OnBackupFolderTextBoxValidated()
		{
			string trimmedBackupFolder = this.selectedBackupFolder.Trim();
			// If the backup folder is empty or the directory exists...
			if (dataFileSettings != null && (trimmedBackupFolder.Length == 0 || Directory.Exists(trimmedBackupFolder)))
			{
				this.dataFileSettings.BackupFolder = trimmedBackupFolder;
			}
			else
			{
				// Revert the selected backup folder to the backup folder in the settings.
				selectedBackupFolder = this.dataFileSettings.BackupFolder;
				// Refreshing shows the reverted backup folder in the text box.
				this.RefreshControls();
			}

			this.OnPropertyChanged("Status");
		}

		#endregion

		#region Types 

		private class PromptToSaveAccessor
			: ControlItemListModelAccessor<bool>
		{
			public PromptToSaveAccessor(TextBox textBox, DataFileSettings dataFileSettings)
				: base(textBox, dataFileSettings, "PromptToSave")
			{
				// The list offers true and then false; the converter below supplies their labels.
				this.ItemList = new bool[] { true, false };
				this.LabelProvider = new ToStringConverter();
			}

			public class ToStringConverter
				: IToStringConverter<bool>
			{
				public string ToString(bool value)
				{
					return (value
						? Resources.UI_Views_Settings_Page_DataFilesPage_PromptToSaveOption_True
						: Resources.UI_Views_Settings_Page_DataFilesPage_PromptToSaveOption_False);
				}
			}
		}

		private class NumBackupCopiesAccessor
			: ControlItemListModelAccessor<int>
		{
			public NumBackupCopiesAccessor(TextBox textBox, DataFileSettings dataFileSettings)
				: base(textBox, dataFileSettings, "NumBackupCopies")
			{
				// The choices are zero to five backup copies.
				this.ItemList = new int[] { 0, 1, 2, 3, 4, 5 };
				this.LabelProvider = new ToStringConverter();
			}

			public class ToStringConverter
				: IToStringConverter<int>
			{
				public string ToString(int value)
				{
					// Each case picks its own resource. Zero uses a plain string, while 1 and
					// every other value go through string.Format with the value as the argument;
					// for example, 3 uses the N format.
					switch (value)
					{
						case 0: return Resources.UI_Views_Settings_Page_DataFilesPage_NumBackupsOption_0;
						case 1: return string.Format(Resources.UI_Views_Settings_Page_DataFilesPage_NumBackupsOption_1, value);
						default: return string.Format(Resources.UI_Views_Settings_Page_DataFilesPage_NumBackupsOption_N, value);
					}
				}
			}
		}

		#endregion
	}
}
