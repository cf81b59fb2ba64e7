/*
 * Holds the shared layout and behaviour of a zone category settings page. A tree list of
 * categories sits on top, a details panel below, and buttons add, copy, remove and reorder
 * categories. Each list operation goes through the overridable AllZoneCategories, after which
 * RefreshControls rebuilds the tree and re-derives which buttons are enabled. A subclass supplies
 * the details page through DetailsPage, which makes the tree its selection provider; show, hide,
 * status, theme and culture calls are forwarded to that page when it is set. The selected category
 * is watched for Name changes so the tree repaints and a Status change is raised.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.Util;

using CollectionUtils = DravoVanSoftware.SportTracks.Util.CollectionUtils;
using Panel = System.Windows.Forms.Panel;
namespace DravoVanSoftware.SportTracks.UI.Views.Categories.Page
{
	/// <summary>
	/// General pattern for configuring zone categories page classes.
	///
	/// Override members:
	/// AllZoneCategories
	/// PageName
	///
	/// Sub-classes set up a ZoneCategoryDetailsPage (ZoneLabelInfo, ZoneEditInfo)
	/// and assign it to DetailsPage.
	/// </summary>
	internal class ZoneCategoryPageBase : UserControl
	{
		#region Members

		/// <summary>
		/// Set through the Logbook property so that each assignment also refreshes the tree and
		/// buttons.
		/// </summary>
		protected ILogbook logbook;
		ZoneCategoryDetailsPage detailsPage;
		/// <summary>
		/// The category currently subscribed to for PropertyChanged, kept so the handler can be
		/// detached when the selection moves.
		/// </summary>
		IZoneCategory selectedZoneCategory;

		private IContainer components;
		private TreeList zonesTreeList;
		private Panel panelCategoryList;
		private ActionBanner detailBanner;
		private DravoVanSoftware.Common.Visuals.Button addButton;
		private DravoVanSoftware.Common.Visuals.Button moveDownButton;
		private DravoVanSoftware.Common.Visuals.Button moveUpButton;
		private DravoVanSoftware.Common.Visuals.Button removeButton;
		private ToolTip toolTip;
		protected Panel panelCategoryDetail;
		private DravoVanSoftware.Common.Visuals.Button copyButton;
		private IList<Control> allControls = new List<Control>();

		#endregion

		#region Constructor

		public ZoneCategoryPageBase()
		{
			InitializeComponent();

			removeButton.LeftImage = CommonResources.Images.Delete16;
			addButton.LeftImage = CommonResources.Images.DocumentAdd16;
			copyButton.LeftImage = CommonResources.Images.DocumentCopy16;

			// Without an application instance, the subscription and the initial logbook load are
			// both skipped.
			if (Application.Instance != null)
			{
				Application.Instance.PropertyChanged += new PropertyChangedEventHandler(OnApplicationPropertyChanged);
			}

			zonesTreeList.Columns.Add(new TreeList.Column("Name", null, 0, StringAlignment.Near));
			zonesTreeList.SelectedItemsChanged += new System.EventHandler(this.OnZonesTreeSelectedItemsChanged);
			moveUpButton.Click += new System.EventHandler(this.OnMoveUpButtonClick);
			moveDownButton.Click += new System.EventHandler(this.OnMoveDownButtonClick);
			removeButton.Click += new System.EventHandler(this.OnRemoveButtonClick);
			addButton.Click += new System.EventHandler(this.OnAddButtonClick);
			copyButton.Click += new System.EventHandler(this.OnCopyButtonClick);

			// Replaces the empty list from the field initializer; these controls are the ones
			// ThemeChanged passes to ControlUtils.
			allControls = new Control[] {
        zonesTreeList,
        moveUpButton,
        moveDownButton,
        removeButton,
        addButton,
        detailBanner
      };

			// Setting Logbook refreshes the tree, so this runs after the column and handlers
			// exist. AllZoneCategories is virtual, so a subclass override runs here before the
			// subclass constructor body.
			if (Application.Instance != null)
				Logbook = Application.Instance.Logbook;
		}
		#endregion

		#region ISettingsPage Members

		public IList<ISettingsPage> SubPages
		{
			get
			{
				return null;
			}
		}

		public virtual string PageName
		{
			get { return "";}
		}

		public string Title
		{
			get { return PageName; }
		}

		public Control CreatePageControl()
		{
			return this;
		}

		public IPageStatus Status
		{
			get
			{
				// Returns null until a subclass assigns a details page.
				if (detailsPage != null)
				{
					return detailsPage.Status;
				}

				return null;
			}
		}

		public void ShowPage(string bookmark)
		{
			// The tree and buttons are refreshed first so the details page sees the current
			// selection.
			RefreshControls();
			if (detailsPage != null)
			{
				detailsPage.ShowPage(bookmark);
			}
		}

		public bool HidePage()
		{
			// With no details page, hiding is always allowed; otherwise the details page decides.
			return (detailsPage == null || detailsPage.HidePage());
		}

		#endregion

		#region IThemeable members

		public void ThemeChanged(ITheme visualTheme)
		{
			ControlUtils.ThemeChanged(visualTheme, allControls);
			if (detailsPage != null)
				detailsPage.ThemeChanged(visualTheme);
		}

		#endregion

		#region ICultureChangeListener members

		virtual public void UICultureChanged(System.Globalization.CultureInfo culture)
		{
			toolTip.SetToolTip(moveUpButton, CommonResources.Text.ActionMoveUp);
			toolTip.SetToolTip(moveDownButton, CommonResources.Text.ActionMoveDown);
			toolTip.SetToolTip(removeButton, CommonResources.Text.ActionRemove);
			addButton.Text = Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_btnAdd_Text;
			detailBanner.Text = Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_bannerDetail_Text;
			copyButton.Text = CommonResources.Text.ActionDuplicate;

			//pack the buttons
			ControlPackManager<Control> packManager = new ControlPackManager<Control>(new Control[] { moveUpButton, moveDownButton, removeButton, addButton, copyButton });
			// Button texts change with the culture, so the buttons are repacked after the texts
			// are set.
			packManager.PackDirection = ControlPackManager<Control>.Direction.Right;
			packManager.PackControls();

			RefreshControls();

			if (detailsPage != null)
				detailsPage.UICultureChanged(culture);
		}
		#endregion
		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion
		#region Properties

		protected virtual IZoneCategoryList AllZoneCategories
		{
			// Returns a new list on every call, so changes made through one call are not seen by
			// the next.
			get { return new Data.ZoneCategoryList(); }
		}

		protected virtual ILogbook Logbook
		{
			get { return logbook; }
			set
			{
				logbook = value;
				RefreshControls();
			}
		}

		protected ZoneCategoryDetailsPage DetailsPage
		{
			get { return detailsPage; }
			set
			{
				// The old page is detached from the tree before the new one is attached.
				if (detailsPage != null)
					detailsPage.SelectionProvider = null;
				detailsPage = value;
				if (detailsPage != null)
					detailsPage.SelectionProvider = zonesTreeList;
			}
		}

		protected virtual IZoneCategory SelectedZoneCategory
		{
			// MultiSelect is off, so at most one item is selected.
			get { return CollectionUtils.GetFirstItemOfType<IZoneCategory>(zonesTreeList.SelectedItems); }
		}

		#endregion

		#region Control management

		protected virtual void RefreshControls()
		{
			RefreshZoneCategoryTree();
			RefreshButtonState();
		}

		protected virtual void RefreshZoneCategoryTree()
		{
			bool beginUpdate = false;
			try
			{
				beginUpdate = zonesTreeList.BeginUpdate();
				IZoneCategoryList zoneCategories = AllZoneCategories;
				zonesTreeList.RowData = zoneCategories;
				// A selection is forced only when there is none, or when it is empty while
				// categories exist. For example, loading a logbook with 3 categories and nothing
				// selected selects index 0; an existing selection is kept.
				if (zonesTreeList.Selected == null ||
						(zonesTreeList.Selected.Count == 0 && zoneCategories != null && zoneCategories.Count > 0))
					zonesTreeList.Selected = new object[] { zoneCategories[0] };
			}
			finally
			{
				// EndUpdate runs only when BeginUpdate returned true, and sits in finally so an
				// exception still ends the update.
				if (beginUpdate)
					zonesTreeList.EndUpdate();
			}
		}

		protected virtual void RefreshButtonState()
		{
			IZoneCategory selectedZoneCategory = SelectedZoneCategory;
			bool canMoveUp = false;
			bool canMoveDown = false;
			IZoneCategoryList zoneCategories = null;
			if (selectedZoneCategory != null)
			{
				zoneCategories = AllZoneCategories;
				if (zoneCategories != null)
				{
					// Example with 3 categories: selecting index 0 gives up false and down true;
					// index 2 gives up true and down false.
					canMoveUp = (zoneCategories.IndexOf(selectedZoneCategory) > 0);
					canMoveDown = (zoneCategories.IndexOf(selectedZoneCategory) < zoneCategories.Count - 1);
				}
			}
			addButton.Enabled = (selectedZoneCategory != null);
			// Removal needs at least two categories, so the last remaining one cannot be removed.
			removeButton.Enabled = (selectedZoneCategory != null && zoneCategories != null && zoneCategories.Count > 1);
			moveUpButton.Enabled = canMoveUp;
			moveDownButton.Enabled = canMoveDown;
		}

		#endregion

		#region Event handlers

		protected virtual void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only a Logbook change reloads the page; other application properties are ignored.
			if (e.PropertyName == "Logbook")
			{
				Logbook = Application.Instance.Logbook;
			}
		}

		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		protected virtual void OnZonesTreeSelectedItemsChanged(object sender, EventArgs e)
		{
			RefreshButtonState();
			// A new delegate for the same target and method compares equal, so this detaches the
			// handler added earlier.
			if (selectedZoneCategory != null)
				selectedZoneCategory.PropertyChanged -= new PropertyChangedEventHandler(OnZoneCategoryPropertyChanged);
			selectedZoneCategory = SelectedZoneCategory;
			if (selectedZoneCategory != null)
				selectedZoneCategory.PropertyChanged += new PropertyChangedEventHandler(OnZoneCategoryPropertyChanged);
		}

		protected virtual void OnZoneCategoryPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Name")
			{
				// Name changes made on the category itself take the same path as edits reported by
				// the details page.
				OnZoneCategoryNameEdited(sender, new EventArgs());
			}
		}

		protected virtual void OnZoneCategoryNameEdited(object sender, EventArgs e)
		{
			zonesTreeList.Invalidate(); // in case of name change
			// Listeners of this page's PropertyChanged are told that Status may have changed.
			OnPropertyChanged("Status");
		}

		protected virtual void OnMoveUpButtonClick(object sender, EventArgs e)
		{
			IZoneCategory selected = SelectedZoneCategory;
			if (selected == null)
				return;
			IZoneCategoryList zoneCategories = AllZoneCategories;
			// Controls are refreshed only when the list reports that the move happened.
			if (zoneCategories.MoveUp(selected))
				RefreshControls();
		}

		protected virtual void OnMoveDownButtonClick(object sender, EventArgs e)
		{
			IZoneCategory selected = SelectedZoneCategory;
			if (selected == null)
				return;
			IZoneCategoryList zoneCategories = AllZoneCategories;
			if (zoneCategories.MoveDown(selected))
				RefreshControls();
		}

		protected virtual void OnRemoveButtonClick(object sender, EventArgs e)
		{
			IZoneCategory selected = SelectedZoneCategory;
			if (selected == null)
				return;
			if (!RemoveZoneCategoryPrompt())
				return;
			// The next selection is found while the removed category is still in the tree.
			object selection = zonesTreeList.FindNextSelectedAfterDelete(selected);
			IZoneCategoryList zoneCategories = AllZoneCategories;
			zoneCategories.Remove(selected);
			RefreshControlsAndSelectZoneCategory(selection);
		}

		protected virtual void OnAddButtonClick(object sender, EventArgs e)
		{
			IZoneCategoryList zoneCategories = AllZoneCategories;
			IZoneCategory newZoneCategory = zoneCategories.Add();
			RefreshControlsAndSelectZoneCategory(newZoneCategory);
			// The details page is told of the addition only after the new category is selected.
			if (detailsPage != null)
				detailsPage.ItemAdded();
		}

		protected virtual void OnCopyButtonClick(object sender, EventArgs e)
		{
			IZoneCategory selected = SelectedZoneCategory;
			if (selected == null)
				return;
			IZoneCategoryList zoneCategories = AllZoneCategories;
			IZoneCategory newZoneCategory = zoneCategories.AddCopy(selected);
			RefreshControlsAndSelectZoneCategory(newZoneCategory);
		}

		protected void RefreshControlsAndSelectZoneCategory(object selection)
		{
			bool beginUpdate = false;
			try
			{
				beginUpdate = zonesTreeList.BeginUpdate();
				// Setting the selection before the refresh means RefreshZoneCategoryTree finds a
				// non-empty selection and keeps it instead of falling back to the first category.
				zonesTreeList.Selected = new object[] { selection };
				RefreshControls();
			}
			finally
			{
				if (beginUpdate)
					zonesTreeList.EndUpdate();
			}

		}

		#endregion

		#region Helper methods

		protected virtual bool RemoveZoneCategoryPrompt()
		{
			// Returns true only when the user answers Yes; any other answer cancels the removal.
			return MessageDialog.Show(Properties.Resources.Common_Prompt_ConfirmRemove_Message, Properties.Resources.Common_Prompt_ConfirmRemove_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes;
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			// components owns the tooltip, so disposing it releases the tooltip as well.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.zonesTreeList = new DravoVanSoftware.Common.Visuals.TreeList();
			this.panelCategoryDetail = new System.Windows.Forms.Panel();
			this.detailBanner = new DravoVanSoftware.Common.Visuals.ActionBanner();
			this.panelCategoryList = new System.Windows.Forms.Panel();
			this.copyButton = new DravoVanSoftware.Common.Visuals.Button();
			this.moveDownButton = new DravoVanSoftware.Common.Visuals.Button();
			this.moveUpButton = new DravoVanSoftware.Common.Visuals.Button();
			this.removeButton = new DravoVanSoftware.Common.Visuals.Button();
			this.addButton = new DravoVanSoftware.Common.Visuals.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.panelCategoryDetail.SuspendLayout();
			this.panelCategoryList.SuspendLayout();
			this.SuspendLayout();
			//
			// zonesTreeList
			//
			this.zonesTreeList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.zonesTreeList.BackColor = System.Drawing.Color.Transparent;
			this.zonesTreeList.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.RoundSingle;
			this.zonesTreeList.CheckBoxes = false;
			this.zonesTreeList.DefaultIndent = 15;
			this.zonesTreeList.DefaultRowHeight = -1;
			this.zonesTreeList.HeaderRowHeight = 21;
			this.zonesTreeList.Location = new System.Drawing.Point(0, 25);
			this.zonesTreeList.MultiSelect = false;
			this.zonesTreeList.Name = "treeZones";
			this.zonesTreeList.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.None;
			this.zonesTreeList.NumLockedColumns = 0;
			this.zonesTreeList.RowAlternatingColors = false;
			this.zonesTreeList.RowHotlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(51)))), ((int)(((byte)(94)))), ((int)(((byte)(168)))));
			this.zonesTreeList.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
			this.zonesTreeList.RowHotlightMouse = true;
			this.zonesTreeList.RowSelectedColor = System.Drawing.SystemColors.Highlight;
			this.zonesTreeList.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
			this.zonesTreeList.RowSeparatorLines = false;
			this.zonesTreeList.ShowLines = false;
			this.zonesTreeList.ShowPlusMinus = false;
			this.zonesTreeList.SimpleMultiSelect = false;
			this.zonesTreeList.Size = new System.Drawing.Size(450, 134);
			this.zonesTreeList.TabIndex = 0;
			//
			// panelCategoryDetail
			//
			this.panelCategoryDetail.Controls.Add(this.detailBanner);
			this.panelCategoryDetail.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelCategoryDetail.Location = new System.Drawing.Point(0, 163);
			this.panelCategoryDetail.Name = "panelCategoryDetail";
			this.panelCategoryDetail.Size = new System.Drawing.Size(450, 227);
			this.panelCategoryDetail.TabIndex = 7;
			//
			// detailBanner
			//
			this.detailBanner.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.detailBanner.BackColor = System.Drawing.Color.Transparent;
			this.detailBanner.HasMenuButton = false;
			this.detailBanner.Location = new System.Drawing.Point(0, 0);
			this.detailBanner.Name = "bannerDetail";
			this.detailBanner.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.detailBanner.Size = new System.Drawing.Size(450, 22);
			this.detailBanner.Style = DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle.ContainerHeader;
			this.detailBanner.TabIndex = 5;
			this.detailBanner.Text = "Zone Details";
			this.detailBanner.UseStyleFont = true;
			//
			// panelCategoryList
			//
			this.panelCategoryList.Controls.Add(this.copyButton);
			this.panelCategoryList.Controls.Add(this.moveDownButton);
			this.panelCategoryList.Controls.Add(this.moveUpButton);
			this.panelCategoryList.Controls.Add(this.removeButton);
			this.panelCategoryList.Controls.Add(this.addButton);
			this.panelCategoryList.Controls.Add(this.zonesTreeList);
			this.panelCategoryList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelCategoryList.Location = new System.Drawing.Point(0, 0);
			this.panelCategoryList.Name = "panelCategoryList";
			this.panelCategoryList.Size = new System.Drawing.Size(450, 163);
			this.panelCategoryList.TabIndex = 8;
			//
			// copyButton
			//
			this.copyButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.copyButton.BackColor = System.Drawing.Color.Transparent;
			this.copyButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
			this.copyButton.CenterImage = null;
			this.copyButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.copyButton.HyperlinkStyle = false;
			this.copyButton.ImageMargin = 2;
			this.copyButton.LeftImage = null;
			this.copyButton.Location = new System.Drawing.Point(386, 0);
			this.copyButton.Name = "btnCopy";
			this.copyButton.PushStyle = true;
			this.copyButton.RightImage = null;
			this.copyButton.Size = new System.Drawing.Size(64, 23);
			this.copyButton.TabIndex = 5;
			this.copyButton.Text = "Copy";
			this.copyButton.TextAlign = System.Drawing.StringAlignment.Near;
			this.copyButton.TextLeftMargin = 2;
			this.copyButton.TextRightMargin = 2;
			//
			// moveDownButton
			//
			this.moveDownButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.moveDownButton.BackColor = System.Drawing.Color.Transparent;
			this.moveDownButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
			this.moveDownButton.CenterImage = null;
			this.moveDownButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.moveDownButton.HyperlinkStyle = false;
			this.moveDownButton.ImageMargin = 2;
			this.moveDownButton.LeftImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_MoveDown;
			this.moveDownButton.Location = new System.Drawing.Point(216, 0);
			this.moveDownButton.Name = "btnMoveDown";
			this.moveDownButton.PushStyle = true;
			this.moveDownButton.RightImage = null;
			this.moveDownButton.Size = new System.Drawing.Size(23, 23);
			this.moveDownButton.TabIndex = 2;
			this.moveDownButton.TextAlign = System.Drawing.StringAlignment.Near;
			this.moveDownButton.TextLeftMargin = 2;
			this.moveDownButton.TextRightMargin = 2;
			//
			// moveUpButton
			//
			this.moveUpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.moveUpButton.BackColor = System.Drawing.Color.Transparent;
			this.moveUpButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
			this.moveUpButton.CenterImage = null;
			this.moveUpButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.moveUpButton.HyperlinkStyle = false;
			this.moveUpButton.ImageMargin = 2;
			this.moveUpButton.LeftImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_MoveUp;
			this.moveUpButton.Location = new System.Drawing.Point(187, 0);
			this.moveUpButton.Name = "btnMoveUp";
			this.moveUpButton.PushStyle = true;
			this.moveUpButton.RightImage = null;
			this.moveUpButton.Size = new System.Drawing.Size(23, 23);
			this.moveUpButton.TabIndex = 1;
			this.moveUpButton.TextAlign = System.Drawing.StringAlignment.Near;
			this.moveUpButton.TextLeftMargin = 2;
			this.moveUpButton.TextRightMargin = 2;
			//
			// removeButton
			//
			this.removeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.removeButton.BackColor = System.Drawing.Color.Transparent;
			this.removeButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
			this.removeButton.CenterImage = null;
			this.removeButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.removeButton.HyperlinkStyle = false;
			this.removeButton.ImageMargin = 2;
			this.removeButton.LeftImage = null;
			this.removeButton.Location = new System.Drawing.Point(245, 0);
			this.removeButton.Name = "btnRemove";
			this.removeButton.PushStyle = true;
			this.removeButton.RightImage = null;
			this.removeButton.Size = new System.Drawing.Size(23, 23);
			this.removeButton.TabIndex = 3;
			this.removeButton.TextAlign = System.Drawing.StringAlignment.Near;
			this.removeButton.TextLeftMargin = 2;
			this.removeButton.TextRightMargin = 2;
			//
			// addButton
			//
			this.addButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.addButton.BackColor = System.Drawing.Color.Transparent;
			this.addButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
			this.addButton.CenterImage = null;
			this.addButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.addButton.HyperlinkStyle = false;
			this.addButton.ImageMargin = 2;
			this.addButton.LeftImage = null;
			this.addButton.Location = new System.Drawing.Point(274, 0);
			this.addButton.Name = "btnAdd";
			this.addButton.PushStyle = true;
			this.addButton.RightImage = null;
			this.addButton.Size = new System.Drawing.Size(106, 23);
			this.addButton.TabIndex = 4;
			this.addButton.Text = "Add Zone";
			this.addButton.TextAlign = System.Drawing.StringAlignment.Near;
			this.addButton.TextLeftMargin = 2;
			this.addButton.TextRightMargin = 2;
			//
			// ZoneCategoryPageBase
			//
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.panelCategoryList);
			this.Controls.Add(this.panelCategoryDetail);
			this.MaximumSize = new System.Drawing.Size(500, 500);
			this.MinimumSize = new System.Drawing.Size(450, 390);
			this.Name = "ZoneCategoryPageBase";
			this.Size = new System.Drawing.Size(450, 390);
			this.panelCategoryDetail.ResumeLayout(false);
			this.panelCategoryList.ResumeLayout(false);
			this.ResumeLayout(false);

		}
	}
}
