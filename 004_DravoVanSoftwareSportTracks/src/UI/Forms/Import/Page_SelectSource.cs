/*
 * Lets the user pick between importing from a device or from a file, and hosts both source
 * sub-pages in one content panel with only one visible at a time. The constructor builds the two
 * sub-pages, registers each with its selector button and a shared property-changed handler, then
 * shows the page that matches the wizard's last import source. Every wizard query (navigation
 * flags, Status, ShowPage, HidePage, ConfigureImportTask) is forwarded to whichever sub-page is
 * current. Button clicks switch the page and record the choice back on the wizard.
 */
namespace DravoVanSoftware.SportTracks.UI.Forms.Import {
	using System;
	using System.ComponentModel;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Resources;
	using System.Windows.Forms;	

	using DravoVanSoftware.Common.Visuals;	
	using DravoVanSoftware.SportTracks.Data.Settings;
	using DravoVanSoftware.SportTracks.Properties;
	using Button = DravoVanSoftware.Common.Visuals.Button;
	using Panel = System.Windows.Forms.Panel;

	internal class Page_SelectSource : UserControl, IWizardPage {


		/// <summary>
		/// Both dictionaries use the same sub-page objects as keys and are filled together in
		/// AddPage; ShowPage indexes both, so a page that was never added would throw
		/// KeyNotFoundException.
		/// </summary>
		private readonly IDictionary<IImportSourcePage, Button> pageButtons = new Dictionary<IImportSourcePage, Button>();
		private readonly IDictionary<IImportSourcePage, Control> pageControls = new Dictionary<IImportSourcePage, Control>();
		private ImportDataWizard wizard;
	
		internal interface IImportSourcePage : IWizardPage, INotifyPropertyChanged {
		
			bool ConfigureImportTask();
		}

		private bool showImportSourceSelectionButtons = true;
	
		public Page_SelectSource(ImportDataWizard wizard) {
			this.wizard = wizard;
			InitializeComponent();
		
			// Built once, before AddPage, so the same delegate instance is attached to every
			// sub-page.
			pagePropertyChangedHandler = new PropertyChangedEventHandler(page_PropertyChanged);
		
			pageDevice = new Page_SourceDevice(wizard);
			pageFile = new Page_SourceFile(wizard);
		
			AddPage(pageDevice, btnDevice);
			AddPage(pageFile, btnFile);
		
			// Sets currentPage; the forwarding members below would dereference null if this had
			// not run.
			ShowDefaultPage();
		
			btnDevice.Click += new EventHandler(btnDevice_Click);
			btnFile.Click += new EventHandler(btnFile_Click);
		}
		
		public bool CanFinish {
			get { return currentPage.CanFinish; }
		}
		
		public bool CanNext {
			get { return currentPage.CanNext; }
		}
	
		public bool CanPrev {
			get { return currentPage.CanPrev; }
		}
		
		public Control CreatePageControl() { return this; }
	
		public bool HidePage() {
			return currentPage.HidePage();
		}
	
		public string PageName { get { return Title; } }

		public void ShowPage(string bookmark) {
			currentPage.ShowPage(bookmark);
		}
	
	
		public IPageStatus Status {
			get { return currentPage.Status; }
		}
		
		public void ThemeChanged(ITheme visualTheme) {
			btnDevice.BorderColor = visualTheme.Border;
			btnFile.BorderColor = visualTheme.Border;
		
			foreach (IDialogPage page in pageControls.Keys)
				page.ThemeChanged(visualTheme);
		}
		
		public string Title { get { return Resources.UI_Forms_Import_Page_SelectSource_Title; } }
		
		public void UICultureChanged(System.Globalization.CultureInfo culture) {
		
			foreach (IDialogPage page in pageControls.Keys)
				page.UICultureChanged(culture);
		}
	
		public event PropertyChangedEventHandler PropertyChanged;
	
		private PropertyChangedEventHandler pagePropertyChangedHandler;
	
		private Page_SourceDevice pageDevice;
		private Page_SourceFile pageFile;
	
		private IImportSourcePage currentPage;
		
		public bool ShowDeviceToolbar { set { pageDevice.ShowDeviceToolbar = value; } }
		public ImportDataWizard.DeviceFilterOptions DeviceFilterOption { set { pageDevice.DeviceFilterOption = value; } }
		public bool AllowConfigureDevice  { set { pageDevice.AllowConfigureDevice = value; } }
		public bool AllowRemoveDevice { set { pageDevice.AllowRemoveDevice = value; } }
		
		public bool ConfigureImportTask() {
			return currentPage.ConfigureImportTask();
		}
		
		/// <summary>
		/// Values other than Device or File leave the current page unchanged, and unlike the button
		/// clicks this setter does not update LastImportSourceType.
		/// </summary>
		public ImportDataWizard.ImportSourceTypes ImportSourceType {
			set {
				switch (value)
				{
					case ImportDataWizard.ImportSourceTypes.Device:
						ShowPage(pageDevice);
						break;
					case ImportDataWizard.ImportSourceTypes.File:
						ShowPage(pageFile);
						break;
				}
			}
		}
		
		public bool ShowImportSourceSelectionButtons {
			get { return showImportSourceSelectionButtons; }
			set {
				if (value != showImportSourceSelectionButtons) {
					showImportSourceSelectionButtons = value;
					btnDevice.Visible = value;
					btnFile.Visible = value;
					// Column 0 holds the buttons: 61 restores the absolute width set in
					// InitializeComponent, while 0 collapses it so the content panel gets the full
					// width.
					tableLayoutPanelMain.ColumnStyles[0].Width = value ? 61 : 0;
				}
			}
		}

		/// <summary>
		/// Only the visible sub-page's notifications are relayed, re-raised with this control as
		/// sender, so the wizard sees one page.
		/// </summary>
		private void page_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			if (currentPage == sender)
				OnPropertyChanged(e.PropertyName);
		}
		
		private void btnDevice_Click(object sender, EventArgs e) {
			ShowPage(pageDevice);
			// ShowDefaultPage reads this value, so the chosen source becomes the default the next
			// time a selector is built for this wizard.
			wizard.LastImportSourceType = ImportPreferences.ImportSourceType.Device;
		}
		
		private void btnFile_Click(object sender, EventArgs e) {
			ShowPage(pageFile);
			wizard.LastImportSourceType = ImportPreferences.ImportSourceType.File;
		}
	
		private void OnPropertyChanged(string propertyName) {
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	
		private void AddPage(IImportSourcePage page, Button button) {
			pageButtons.Add(page, button);
			page.PropertyChanged += pagePropertyChangedHandler;
		
			Control pageControl = page.CreatePageControl();
			pageControls.Add(page, pageControl);
			// Added hidden and filling the panel; ShowPage later only toggles Visible, so both
			// sub-pages stay inside panelContent.
			pageControl.Visible = false;
			pageControl.Dock = DockStyle.Fill;
		
			panelContent.Controls.Add(pageControl);
		}
	
		private void ShowDefaultPage() {
		
			switch (wizard.LastImportSourceType)
			{
				case ImportPreferences.ImportSourceType.Device:
					ShowPage(pageDevice);
					break;
				case ImportPreferences.ImportSourceType.File:
					ShowPage(pageFile);
					break;
				// Any other stored value falls back to the device page.
				default:
					ShowPage(pageDevice);
					break;
			}
		}
	
		private void ShowPage(IImportSourcePage page) {
			// Re-selecting the current page, for example by clicking its already selected button,
			// skips the reshow and the notifications.
			if (currentPage == page)
				return;
		
			if (currentPage != null) {
				pageControls[currentPage].Visible = false;
				pageButtons[currentPage].Selected = false;
			}
		
			currentPage = page;
			pageControls[currentPage].Visible = true;
			pageButtons[currentPage].Selected = true;
		
			currentPage.ShowPage(null);
		
			// The navigation flags can differ between sub-pages, so the wizard is told to query
			// them again after every switch.
			OnPropertyChanged("CanPrev");
			OnPropertyChanged("CanNext");
			OnPropertyChanged("CanFinish");
		}
	
		private IContainer components;
		private Button btnDevice;
		private Button btnFile;
		private Panel panelContent;
		private TableLayoutPanel tableLayoutPanelMain;

		protected override void Dispose(bool disposing) {
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Two-column table: each button sits in a 61-pixel fixed row in column 0, and the content
		/// panel spans all three rows in column 1.
		/// </summary>
		private void InitializeComponent() {
			btnDevice = new Button();
			btnFile = new Button();
			panelContent = new Panel();
			tableLayoutPanelMain = new TableLayoutPanel();
			tableLayoutPanelMain.SuspendLayout();
			SuspendLayout();

			btnDevice.BackColor = Color.Transparent;
			btnDevice.BorderColor = Color.FromArgb(100, 40, 50, 120);
			btnDevice.CenterImage = Resources.Image_48_Device;
			btnDevice.DialogResult = DialogResult.None;
			btnDevice.HyperlinkStyle = false;
			btnDevice.ImageMargin = 2;
			btnDevice.LeftImage = null;
			btnDevice.Location = new Point(0, 0);
			btnDevice.Margin = new Padding(0);
			btnDevice.Name = "btnDevice";
			btnDevice.PushStyle = true;
			btnDevice.RightImage = null;
			btnDevice.Size = new Size(52, 52);
			btnDevice.TabIndex = 0;
			btnDevice.TextAlign = StringAlignment.Center;
			btnDevice.TextLeftMargin = 2;
			btnDevice.TextRightMargin = 2;

			btnFile.BackColor = Color.Transparent;
			btnFile.BorderColor = Color.FromArgb(100, 40, 50, 120);
			btnFile.CenterImage = Resources.Image_48_Folder;
			btnFile.DialogResult = DialogResult.None;
			btnFile.HyperlinkStyle = false;
			btnFile.ImageMargin = 2;
			btnFile.LeftImage = null;
			btnFile.Location = new Point(0, 61);
			btnFile.Margin = new Padding(0);
			btnFile.Name = "btnFile";
			btnFile.PushStyle = true;
			btnFile.RightImage = null;
			btnFile.Size = new Size(52, 52);
			btnFile.TabIndex = 1;
			btnFile.TextAlign = StringAlignment.Center;
			btnFile.TextLeftMargin = 2;
			btnFile.TextRightMargin = 2;

			panelContent.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			panelContent.Location = new Point(61, 0);
			panelContent.Margin = new Padding(0);
			panelContent.Name = "panelContent";
			tableLayoutPanelMain.SetRowSpan(panelContent, 3);
			panelContent.Size = new Size(422, 293);
			panelContent.TabIndex = 2;

			tableLayoutPanelMain.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tableLayoutPanelMain.ColumnCount = 2;
			tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 61F));
			tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tableLayoutPanelMain.Controls.Add(btnDevice, 0, 0);
			tableLayoutPanelMain.Controls.Add(panelContent, 1, 0);
			tableLayoutPanelMain.Controls.Add(btnFile, 0, 1);
			tableLayoutPanelMain.Location = new Point(0, 0);
			tableLayoutPanelMain.Name = "tableLayoutPanelMain";
			tableLayoutPanelMain.RowCount = 3;
			tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 61F));
			tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 61F));
			tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			tableLayoutPanelMain.Size = new Size(483, 293);
			tableLayoutPanelMain.TabIndex = 3;

			Controls.Add(tableLayoutPanelMain);
			Name = "Page_SelectSource";
			Size = new Size(483, 293);
			tableLayoutPanelMain.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
