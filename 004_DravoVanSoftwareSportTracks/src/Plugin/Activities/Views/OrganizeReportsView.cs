/*
 * A settings page for reordering, renaming and deleting the saved report definitions, held as a
 * list in the plugin preferences. ShowPage binds the tree list to that list, so the handlers here
 * change the preferences directly. Each selection change runs RefreshControls, which fills the
 * name box and sets which buttons are enabled; the refreshingControls flag keeps the TextChanged
 * handler from writing that fill-in back. The move and remove handlers change the list in place
 * and then rebind the tree rows. Name edits go to the selected report on every keystroke, and
 * savedName supplies a fallback when the box is emptied.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views
{
	internal class OrganizeReportsView : UserControl, IView, IDialogPage, System.ComponentModel.INotifyPropertyChanged
	{
		#region Properties

		public static Guid ViewId
		{
			get { return new Guid("da09a796-5af8-4c02-9e8b-e13e8d8083cc"); }
		}

		public Guid Id
		{
			get { return ViewId; }
		}

		public string PageName
		{
			get { return Title; }
		}

		public IPageStatus Status
		{
			// The dialog host always gets no status from here; the blank-name error is shown only
			// in panelStatus, through RefreshPageStatus.
			get { return null; }
		}

		#endregion
		#region IViewPart Members

		public string Title
		{
			get { return Resources.Plugin_Activities_Reports_OrganizeReportsView_Title; }
		}

		public string SubTitle
		{
			get { return null; }
		}

		public string TasksHeading
		{
			get { return Title; }
		}

		public IList<IAction> Actions
		{
			// Builds a new one-element array on each read, holding the single action created in
			// the constructor.
			get { return new IAction[] { goToReportsAction }; }
		}

		public bool SubTitleHyperlink
		{
			get { return false; }
		}

		public void SubTitleClicked(Rectangle subTitleRect)
		{
		}

		#endregion
		#region IDialogPage Members

		public Control CreatePageControl()
		{
			return this;
		}

		public void ShowPage(string bookmark)
		{
			// Binds the live preferences list, not a copy, so reorders, removals and renames in
			// this view change the stored reports.
			reportsTreeList.RowData = AllReports;
			// Selects the first report when the list is not empty; with no reports, the selection
			// is cleared.
			reportsTreeList.Selected = AllReports.Count > 0 ? new object[] { AllReports[0] } : null;
		}

		public bool HidePage()
		{
			return true;
		}

		#endregion
		#region INotifyPropertyChanged Members

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		#endregion

		public void ThemeChanged(ITheme visualTheme)
		{
			theme = visualTheme;
			ControlUtils.ThemeChanged(visualTheme, allControls);
			panelStatus.ThemeChanged(visualTheme);
		}

		public void UICultureChanged(System.Globalization.CultureInfo culture)
		{
			RefreshControls();

			moveUpButton.Text = CommonResources.Text.ActionMoveUp;
			moveDownButton.Text = CommonResources.Text.ActionMoveDown;
			removeButton.Text = CommonResources.Text.ActionRemove;
			reportDetailBanner.Text = CommonResources.Text.LabelDetails;
			nameLabel.Text = CommonResources.Text.LabelName + ":";
		}

		#region Private

		private class GoToReportsAction : ActionBase
		{
			public override string Title
			{
				get { return Resources.UI_Views_Activities_Reports_MainView_Title; }
			}

			public override Image Image
			{
				get { return CommonResources.Images.Report16; }
			}

			public override void Run(Rectangle rect)
			{
				// Switches the application to the main reports view, leaving this page.
				ActivitiesPlugin.Instance.Application.ShowView(StandardViewIds.Reports, null);
			}
		}

		private ActivitiesPlugin plugin = ActivitiesPlugin.Instance;
		private ITheme theme;
		private IList<System.Windows.Forms.Control> allControls = new List<Control>();
		/// <summary>
		/// True only while RefreshControls writes nameTextBox.Text, so OnNameTextBoxTextChanged can
		/// skip that programmatic change.
		/// </summary>
		private bool refreshingControls;
		private IAction goToReportsAction;

		// Need to save the name because TextBox.Validated is not fired until after the list box's selection has changed
		private string savedName = "";

		private IList<ActivityReportPreferences> AllReports
		{
			get { return plugin.Preferences.ReportsView.AllReports; }
		}

		public OrganizeReportsView()
		{
			InitializeComponent();

			#region user control initialization

			removeButton.LeftImage = CommonResources.Images.Delete16;

			reportsTreeList.Columns.Add(new TreeList.Column("Name", (string)null, 0, StringAlignment.Near));
			reportsTreeList.SelectedItemsChanged += new EventHandler(OnReportsTreeListSelectedItemsChanged);
			moveUpButton.Click += new EventHandler(OnMoveUpButtonClick);
			moveDownButton.Click += new EventHandler(OnMoveDownButtonClick);
			removeButton.Click += new EventHandler(OnRemoveButtonClick);
			nameTextBox.TextChanged += new EventHandler(OnNameTextBoxTextChanged);
			nameTextBox.Validated += new EventHandler(OnNameTextBoxValidated);

			RefreshPageStatus();

			// Replaces the initial empty list with a fixed array; ThemeChanged applies the theme
			// to each control in it.
			allControls = new Control[]
			{
				reportsTreeList,
				moveUpButton,
				moveDownButton,
				removeButton,
				reportDetailBanner,
				nameLabel,
				nameTextBox,
			};

			goToReportsAction = new GoToReportsAction();

			#endregion
		}

		#region Events Handling

		private void OnReportsTreeListSelectedItemsChanged(object sender, EventArgs e)
		{
			RefreshControls();

			// Runs after RefreshControls has loaded the name box, recording the new item's name as
			// the fallback for an emptied box.
			ActivityReportPreferences item = SelectedItem;
			if (item != null)
				savedName = item.Name;
		}

		private void OnMoveUpButtonClick(object sender, EventArgs e)
		{
			ActivityReportPreferences item = SelectedItem;
			if (item != null)
			{
				int index = AllReports.IndexOf(item);
				if (index > 0)
				{
					// With [A,B,C] and B at index 1, removing gives [A,C] and inserting at 0 gives
					// [B,A,C].
					AllReports.Remove(item);
					AllReports.Insert(index - 1, item);
					RefreshTreeRowData();
					RefreshControls();
				}
			}
		}

		private void OnMoveDownButtonClick(object sender, EventArgs e)
		{
			ActivityReportPreferences item = SelectedItem;
			if (item != null)
			{
				int index = AllReports.IndexOf(item);
				// The last item cannot move down; for an item not found, IndexOf returns -1, which
				// fails the null check above first.
				if (index < AllReports.Count - 1)
				{
					AllReports.Remove(item);
					// With [A,B,C] and B at 1, removal gives [A,C]; then 2 is not below 2, so B is
					// appended, giving [A,C,B]. With A at 0, removal gives [B,C] and inserting at
					// 1 gives [B,A,C].
					if (index + 1 < AllReports.Count)
						AllReports.Insert(index + 1, item);
					else
						AllReports.Add(item);

					RefreshTreeRowData();
					RefreshControls();
				}
			}
		}

		private void OnRemoveButtonClick(object sender, EventArgs e)
		{
			ActivityReportPreferences item = SelectedItem;
			if (item != null)
			{
				bool shouldRemove = MessageDialog.Show(Resources.Common_Prompt_ConfirmRemove_Message,
					Resources.Common_Prompt_ConfirmRemove_Title,
					MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes;
				if (shouldRemove)
				{
					// Computed before Remove, while the item is still in the tree's rows, so the
					// list can find its neighbour.
					object selectedAfterDelete = reportsTreeList.FindNextSelectedAfterDelete(item);
					AllReports.Remove(item);
					RefreshTreeRowDataAndSetSelected(selectedAfterDelete);
				}
			}
		}

		private void OnNameTextBoxTextChanged(object sender, EventArgs e)
		{
			string newName = nameTextBox.Text;
			ActivityReportPreferences item = SelectedItem;
			if (!refreshingControls && item != null && item.Name != newName)
			{
				// An empty box puts back the name from the last selection or validation; the box
				// itself stays empty, so RefreshPageStatus flags it.
				if (newName.Length > 0)
					item.Name = newName;
				else
					item.Name = savedName;
				reportsTreeList.Refresh();
				RefreshPageStatus();
			}
		}

		private void OnNameTextBoxValidated(object sender, EventArgs e)
		{
			ActivityReportPreferences item = SelectedItem;
			if (item != null)
			{
				// Rewrites the box from the item, so an emptied box shows the restored name; the
				// TextChanged that follows sees equal names and writes nothing.
				nameTextBox.Text = item.Name;
				savedName = item.Name;
				RefreshPageStatus();
			}
		}

		#endregion

		private ActivityReportPreferences SelectedItem
		{
			get { return Common.Visuals.Util.CollectionUtils.GetSingleItemOfType<ActivityReportPreferences>(reportsTreeList.SelectedItems); }
		}

		#region Refreshing Controls

		private void RefreshTreeRowDataAndSetSelected(object selected)
		{
			try
			{
				// BeginUpdate is paired with EndUpdate in the finally block, so the tree resumes
				// drawing even if rebinding or selecting throws.
				reportsTreeList.BeginUpdate();
				RefreshTreeRowData();
				reportsTreeList.Selected = selected != null ? new object[] { selected } : null;
				if (selected != null)
					nameTextBox.Focus();
			}
			finally
			{
				reportsTreeList.EndUpdate();
			}
		}

		private void RefreshTreeRowData()
		{
			reportsTreeList.RowData = plugin.Preferences.ReportsView.AllReports;
		}

		private void RefreshControls()
		{
			try
			{
				// Set before the name box is written and cleared in the finally block, so a throw
				// cannot leave TextChanged handling off.
				refreshingControls = true;
				RefreshButtonEnabledState();
				ActivityReportPreferences item = SelectedItem;

				nameTextBox.Text = item != null ? item.Name : "";
				nameTextBox.Enabled = item != null;
				RefreshPageStatus();
			}
			finally
			{
				refreshingControls = false;
			}
		}

		private void RefreshButtonEnabledState()
		{
			ActivityReportPreferences item = SelectedItem;
			moveUpButton.Enabled = item != null && AllReports.IndexOf(item) > 0;
			// Enabled unless the item is last; for example, with three reports the item at index 2
			// is not below 2.
			moveDownButton.Enabled = item != null && AllReports.IndexOf(item) < (AllReports.Count - 1);
			removeButton.Enabled = item != null;
		}

		private void RefreshPageStatus()
		{
			IPageStatus status = null;
			ActivityReportPreferences item = SelectedItem;
			if (item != null)
			{
				// Trim makes a name of only spaces count as blank here, although
				// OnNameTextBoxTextChanged stores such a name because it tests only the length.
				if (nameTextBox.Text.Trim().Length == 0)
					status = new PageStatus(Resources.UI_Views_Browser_OrganizeFavoritesWindow_Error_BlankName, MessageBoxIcon.Error, nameTextBox);
			}

			panelStatus.SetPageStatus(status);
			bool hasMessage = (status != null && status.Message != null && status.Message.Length > 0);
			// Looks up panelStatus's row and gives it 34 pixels (8 + 26) when there is a message,
			// or 0 to collapse it.
			tableLayoutPanel.RowStyles[tableLayoutPanel.GetRow(panelStatus)].Height = hasMessage ? (float)(8 + 26) : 0;
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only components is disposed here; the child controls are released through
			// base.Dispose.
			if (disposing)
				if (components != null)
					components.Dispose();

			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainPagePanel = new DravoVanSoftware.SportTracks.UI.Controls.PagePanel();
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.reportsTreeList = new DravoVanSoftware.Common.Visuals.TreeList();
			this.nameTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
			this.moveUpButton = new DravoVanSoftware.Common.Visuals.Button();
			this.removeButton = new DravoVanSoftware.Common.Visuals.Button();
			this.moveDownButton = new DravoVanSoftware.Common.Visuals.Button();
			this.reportDetailBanner = new DravoVanSoftware.Common.Visuals.ActionBanner();
			this.nameLabel = new System.Windows.Forms.Label();
			this.panelStatus = new DravoVanSoftware.SportTracks.UI.Views.PageStatusPanel();
			this.mainPagePanel.SuspendLayout();
			this.tableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainPagePanel
			// 
			this.mainPagePanel.AutoScroll = true;
			this.mainPagePanel.AutoScrollMinSize = new System.Drawing.Size(440, 300);
			this.mainPagePanel.Controls.Add(this.tableLayoutPanel);
			this.mainPagePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainPagePanel.Location = new System.Drawing.Point(0, 0);
			this.mainPagePanel.Margin = new System.Windows.Forms.Padding(0);
			this.mainPagePanel.Name = "mainPagePanel";
			this.mainPagePanel.Size = new System.Drawing.Size(440, 400);
			this.mainPagePanel.TabIndex = 10;
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.tableLayoutPanel.ColumnCount = 3;
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 160F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.Controls.Add(this.reportsTreeList, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.nameTextBox, 1, 5);
			this.tableLayoutPanel.Controls.Add(this.moveUpButton, 2, 0);
			this.tableLayoutPanel.Controls.Add(this.removeButton, 2, 2);
			this.tableLayoutPanel.Controls.Add(this.moveDownButton, 2, 1);
			this.tableLayoutPanel.Controls.Add(this.reportDetailBanner, 0, 4);
			this.tableLayoutPanel.Controls.Add(this.nameLabel, 0, 5);
			this.tableLayoutPanel.Controls.Add(this.panelStatus, 0, 6);
			this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel.MaximumSize = new System.Drawing.Size(500, 600);
			this.tableLayoutPanel.MinimumSize = new System.Drawing.Size(440, 300);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.RowCount = 7;
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 34F));
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel.Size = new System.Drawing.Size(440, 397);
			this.tableLayoutPanel.TabIndex = 9;
			// 
			// reportsTreeList
			// 
			this.reportsTreeList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.reportsTreeList.BackColor = System.Drawing.Color.Transparent;
			this.reportsTreeList.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.FixedSingle;
			this.reportsTreeList.CheckBoxes = false;
			this.tableLayoutPanel.SetColumnSpan(this.reportsTreeList, 2);
			this.reportsTreeList.DefaultIndent = 15;
			this.reportsTreeList.DefaultRowHeight = -1;
			this.reportsTreeList.HeaderRowHeight = 21;
			this.reportsTreeList.Location = new System.Drawing.Point(0, 0);
			this.reportsTreeList.Margin = new System.Windows.Forms.Padding(0);
			this.reportsTreeList.MultiSelect = false;
			this.reportsTreeList.Name = "reportsTreeList";
			this.reportsTreeList.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.One;
			this.reportsTreeList.NumLockedColumns = 0;
			this.reportsTreeList.RowAlternatingColors = false;
			this.reportsTreeList.RowHotlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(51)))), ((int)(((byte)(94)))), ((int)(((byte)(168)))));
			this.reportsTreeList.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
			this.reportsTreeList.RowHotlightMouse = true;
			this.reportsTreeList.RowSelectedColor = System.Drawing.SystemColors.Highlight;
			this.reportsTreeList.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
			this.reportsTreeList.RowSeparatorLines = false;
			this.tableLayoutPanel.SetRowSpan(this.reportsTreeList, 4);
			this.reportsTreeList.ShowLines = false;
			this.reportsTreeList.ShowPlusMinus = true;
			this.reportsTreeList.Size = new System.Drawing.Size(280, 313);
			this.reportsTreeList.TabIndex = 0;
			// 
			// nameTextBox
			// 
			this.nameTextBox.AcceptsReturn = false;
			this.nameTextBox.AcceptsTab = false;
			this.nameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.nameTextBox.BackColor = System.Drawing.Color.White;
			this.nameTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
			this.nameTextBox.ButtonImage = null;
			this.tableLayoutPanel.SetColumnSpan(this.nameTextBox, 2);
			this.nameTextBox.Location = new System.Drawing.Point(120, 341);
			this.nameTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
			this.nameTextBox.MaxLength = 32767;
			this.nameTextBox.Multiline = false;
			this.nameTextBox.Name = "nameTextBox";
			this.nameTextBox.ReadOnly = false;
			this.nameTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.nameTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.nameTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.nameTextBox.Size = new System.Drawing.Size(317, 19);
			this.nameTextBox.TabIndex = 7;
			this.nameTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			// 
			// moveUpButton
			// 
			this.moveUpButton.BackColor = System.Drawing.Color.Transparent;
			this.moveUpButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
			this.moveUpButton.CenterImage = null;
			this.moveUpButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.moveUpButton.HyperlinkStyle = false;
			this.moveUpButton.ImageMargin = 2;
			this.moveUpButton.LeftImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_MoveUp;
			this.moveUpButton.Location = new System.Drawing.Point(283, 0);
			this.moveUpButton.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
			this.moveUpButton.Name = "moveUpButton";
			this.moveUpButton.PushStyle = true;
			this.moveUpButton.RightImage = null;
			this.moveUpButton.Size = new System.Drawing.Size(154, 23);
			this.moveUpButton.TabIndex = 3;
			this.moveUpButton.Text = "Move Up";
			this.moveUpButton.TextAlign = System.Drawing.StringAlignment.Near;
			this.moveUpButton.TextLeftMargin = 2;
			this.moveUpButton.TextRightMargin = 2;
			// 
			// removeButton
			// 
			this.removeButton.BackColor = System.Drawing.Color.Transparent;
			this.removeButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
			this.removeButton.CenterImage = null;
			this.removeButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.removeButton.HyperlinkStyle = false;
			this.removeButton.ImageMargin = 2;
			this.removeButton.LeftImage = null;
			this.removeButton.Location = new System.Drawing.Point(283, 52);
			this.removeButton.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
			this.removeButton.Name = "removeButton";
			this.removeButton.PushStyle = true;
			this.removeButton.RightImage = null;
			this.removeButton.Size = new System.Drawing.Size(154, 23);
			this.removeButton.TabIndex = 2;
			this.removeButton.Text = "Remove";
			this.removeButton.TextAlign = System.Drawing.StringAlignment.Near;
			this.removeButton.TextLeftMargin = 2;
			this.removeButton.TextRightMargin = 2;
			// 
			// moveDownButton
			// 
			this.moveDownButton.BackColor = System.Drawing.Color.Transparent;
			this.moveDownButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
			this.moveDownButton.CenterImage = null;
			this.moveDownButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.moveDownButton.HyperlinkStyle = false;
			this.moveDownButton.ImageMargin = 2;
			this.moveDownButton.LeftImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_MoveDown;
			this.moveDownButton.Location = new System.Drawing.Point(283, 26);
			this.moveDownButton.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
			this.moveDownButton.Name = "moveDownButton";
			this.moveDownButton.PushStyle = true;
			this.moveDownButton.RightImage = null;
			this.moveDownButton.Size = new System.Drawing.Size(154, 23);
			this.moveDownButton.TabIndex = 4;
			this.moveDownButton.Text = "Move Down";
			this.moveDownButton.TextAlign = System.Drawing.StringAlignment.Near;
			this.moveDownButton.TextLeftMargin = 2;
			this.moveDownButton.TextRightMargin = 2;
			// 
			// reportDetailBanner
			// 
			this.reportDetailBanner.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.reportDetailBanner.BackColor = System.Drawing.Color.Transparent;
			this.tableLayoutPanel.SetColumnSpan(this.reportDetailBanner, 3);
			this.reportDetailBanner.HasMenuButton = false;
			this.reportDetailBanner.Location = new System.Drawing.Point(0, 316);
			this.reportDetailBanner.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
			this.reportDetailBanner.Name = "reportDetailBanner";
			this.reportDetailBanner.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.reportDetailBanner.Size = new System.Drawing.Size(440, 22);
			this.reportDetailBanner.Style = DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle.SelectedTab;
			this.reportDetailBanner.TabIndex = 5;
			this.reportDetailBanner.UseStyleFont = true;
			// 
			// nameLabel
			// 
			this.nameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.nameLabel.Location = new System.Drawing.Point(0, 344);
			this.nameLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.nameLabel.Name = "nameLabel";
			this.nameLabel.Size = new System.Drawing.Size(117, 14);
			this.nameLabel.TabIndex = 6;
			this.nameLabel.Text = "Name:";
			// 
			// panelStatus
			// 
			this.panelStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panelStatus.BackColor = System.Drawing.Color.Transparent;
			this.tableLayoutPanel.SetColumnSpan(this.panelStatus, 3);
			this.panelStatus.Location = new System.Drawing.Point(3, 366);
			this.panelStatus.Name = "panelStatus";
			this.panelStatus.Size = new System.Drawing.Size(434, 28);
			this.panelStatus.TabIndex = 13;
			// 
			// OrganizeReportsView
			// 
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.mainPagePanel);
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "OrganizeReportsView";
			this.Size = new System.Drawing.Size(440, 400);
			this.mainPagePanel.ResumeLayout(false);
			this.tableLayoutPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private System.ComponentModel.IContainer components;
		private TreeList reportsTreeList;
		private ActionBanner reportDetailBanner;
		private System.Windows.Forms.Label nameLabel;
		private DravoVanSoftware.Common.Visuals.TextBox nameTextBox;
		private DravoVanSoftware.Common.Visuals.Button moveDownButton;
		private DravoVanSoftware.Common.Visuals.Button moveUpButton;
		private DravoVanSoftware.Common.Visuals.Button removeButton;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
		/// <summary>
		/// Sits in row 6 of tableLayoutPanel; RefreshPageStatus shows or hides it by changing that
		/// row's height.
		/// </summary>
		private UI.Views.PageStatusPanel panelStatus;
		private DravoVanSoftware.SportTracks.UI.Controls.PagePanel mainPagePanel;
		#endregion
	}
}
