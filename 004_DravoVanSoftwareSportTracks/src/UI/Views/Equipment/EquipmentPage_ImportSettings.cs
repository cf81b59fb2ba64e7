/*
 * Shows the logbook's activity categories as a checkable tree and keeps the checked set in step
 * with the current equipment item's prefill categories. The constructor listens for the
 * application's logbook being replaced, and SetLogbook listens for logbook data changes, so
 * category edits rebuild the tree rows. Setting EquipmentItem calls RefreshPage, which copies the
 * item's prefill categories into the check marks. Checking a node passes its state down to its
 * subcategories and adds or removes that whole subtree from the item's prefill list. While that
 * write-back runs, bIgnoreRefresh makes RefreshPage return early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI.Content;
using DravoVanSoftware.SportTracks.Plugin.Equipment;

namespace DravoVanSoftware.SportTracks.UI.Views.Equipment
{
	class EquipmentPage_ImportSettings : UserControl, IEquipmentDetailPage, IDialogPage, INotifyPropertyChanged
	{
		public EquipmentPage_ImportSettings()
		{
			InitializeComponent();

			// With no application, no events are hooked and logbook stays null, so
			// RefreshCategoriesListRowData leaves the tree without rows.
			if (EquipmentPlugin.Instance.Application != null)
			{
				EquipmentPlugin.Instance.Application.PropertyChanged += new PropertyChangedEventHandler(Application_PropertyChanged);
				SetLogbook(EquipmentPlugin.Instance.Application.Logbook);
			}

			// Replaces the default content provider set in InitializeComponent; the tree shows a
			// single Name column.
			treeCategories.ContentProvider = new ActivityCategoryContentProvider();
			treeCategories.Columns.Add(new TreeList.Column("Name", null, 0, StringAlignment.Near));
			treeCategories.CheckedChanged += new DravoVanSoftware.Common.Visuals.TreeList.ItemEventHandler(treeCategories_CheckedChanged);
			// equipmentItem is still null here, so this leaves the tree disabled with nothing
			// checked.
			RefreshPage();
			RefreshCategoriesListRowData();
		}
		#region Component Designer generated code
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

		private void InitializeComponent()
		{
			TreeList.DefaultContentProvider contentProvider1 = new TreeList.DefaultContentProvider();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EquipmentPage_ImportSettings));
			TreeList.DefaultLabelProvider labelProvider1 = new TreeList.DefaultLabelProvider();
			this.labelInstructions = new System.Windows.Forms.Label();
			this.treeCategories = new DravoVanSoftware.Common.Visuals.TreeList();
			this.SuspendLayout();
			// 
			// labelInstructions
			// 
			this.labelInstructions.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.labelInstructions.Location = new System.Drawing.Point(0, 0);
			this.labelInstructions.Name = "labelInstructions";
			this.labelInstructions.Size = new System.Drawing.Size(330, 30);
			this.labelInstructions.TabIndex = 0;
			this.labelInstructions.Text = "Mark this equipment item as used when importing to the categories checked below:" +
			"";
			// 
			// treeCategories
			// 
			this.treeCategories.Anchor = (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.treeCategories.BackColor = System.Drawing.Color.Transparent;
			this.treeCategories.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.Sunken;
			this.treeCategories.CheckBoxes = true;
			this.treeCategories.ContentProvider = contentProvider1;
			this.treeCategories.DefaultIndent = 15;
			this.treeCategories.DefaultRowHeight = -1;
			this.treeCategories.HeaderRowHeight = 21;
			this.treeCategories.LabelProvider = labelProvider1;
			this.treeCategories.Location = new System.Drawing.Point(0, 33);
			this.treeCategories.MultiSelect = false;
			this.treeCategories.Name = "treeCategories";
			this.treeCategories.NumHeaderRows = ((DravoVanSoftware.Common.Visuals.TreeList.HeaderRows)(0));
			this.treeCategories.NumLockedColumns = 0;
			this.treeCategories.RowAlternatingColors = false;
			this.treeCategories.RowData = null;
			this.treeCategories.RowHotlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(51)))), ((int)(((byte)(94)))), ((int)(((byte)(168)))));
			this.treeCategories.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
			this.treeCategories.RowHotlightMouse = true;
			this.treeCategories.RowSelectedColor = System.Drawing.SystemColors.Highlight;
			this.treeCategories.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
			this.treeCategories.RowSeparatorLines = false;
			this.treeCategories.ShowLines = false;
			this.treeCategories.ShowPlusMinus = false;
			this.treeCategories.Size = new System.Drawing.Size(330, 167);
			this.treeCategories.TabIndex = 1;
			// 
			// EquipmentPage_ImportSettings
			// 
			this.Controls.Add(this.treeCategories);
			this.Controls.Add(this.labelInstructions);
			this.MinimumSize = new System.Drawing.Size(80, 80);
			this.Name = "EquipmentPage_ImportSettings";
			this.Size = new System.Drawing.Size(330, 200);
			this.ResumeLayout(false);

		}
		#endregion

		#region IDialogPage Members
		public string PageName
		{
			get { return Properties.Resources.UI_Views_Equipment_EquipmentPage_ImportSettings_Title; }
		}

		public IPageStatus Status
		{
			get { return null; }
		}

		public string Title
		{
			get { return PageName; }
		}

		public bool HidePage()
		{
			return true;
		}

		public Control CreatePageControl()
		{
			return this;
		}

		public void ShowPage(string bookmark)
		{
		}

		public void ThemeChanged(ITheme visualTheme)
		{
			theme = visualTheme;

			labelInstructions.ForeColor = visualTheme.ControlText;
			treeCategories.ThemeChanged(visualTheme);
		}

		public void UICultureChanged(CultureInfo culture)
		{
			labelInstructions.Text = Properties.Resources.UI_Views_Equipment_EquipmentPage_ImportSettings_labelInstructions_Text;
		}
		#endregion
		#region IEquipmentDetailPage Members
		public IEquipmentItem EquipmentItem
		{
			set
			{
				// Assigning the same item again skips RefreshPage, so the check marks are not
				// rebuilt.
				if (equipmentItem != value)
				{
					equipmentItem = value;
					RefreshPage();
				}
			}
		}
		#endregion

		public void RefreshPage()
		{
			// Set only while treeCategories_CheckedChanged writes to PrefillCategories, so that
			// change does not clear and re-check the tree mid-edit.
			if (bIgnoreRefresh)
				return;

			// An item that is not in use gets a disabled, unchecked tree even if it still holds
			// prefill categories.
			if (equipmentItem == null || !equipmentItem.InUse)
			{
				treeCategories.Enabled = false;
				treeCategories.Selected = null;
				treeCategories.ClearAllChecked();
			}
			else
			{
				treeCategories.Enabled = true;
				try
				{
					treeCategories.BeginUpdate();
					treeCategories.Selected = null;
					treeCategories.ClearAllChecked();
					// The tree was cleared first, so afterwards exactly the item's prefill
					// categories are checked.
					foreach (IActivityCategory category in equipmentItem.PrefillCategories)
					{
						treeCategories.SetChecked(category, true);
					}
				}
				finally
				{
					treeCategories.EndUpdate();
				}
			}
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		void Application_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == Application.PropertyName.Logbook)
			{
				SetLogbook(EquipmentPlugin.Instance.Application.Logbook);
			}
		}

		private void logbook_DataChanged(object sender, NotifyDataChangedEventArgs e)
		{
			// A refresh happens if the ActivityCategories property was set, or if an Add action's
			// new items include any IActivityCategory. For example, adding one category alongside
			// other objects triggers it once, thanks to the break.
			bool bRefresh = e.PropertiesSet.Contains(Logbook.PropertyName.ActivityCategories);

			// Also refresh when explicitly adding activity categories
			if (e.Action == NotifyDataChangedAction.Add)
			{
				foreach (object o in e.NewItems)
				{
					if (o is IActivityCategory)
					{
						bRefresh = true;
						break;
					}
				}
			}
			if (bRefresh)
				RefreshCategoriesListRowData();
		}
		void treeCategories_CheckedChanged(object sender, TreeList.ItemEventArgs e)
		{
			if (equipmentItem == null)
				return;

			if (e.Item is IActivityCategory)
			{
				IActivityCategory category = (IActivityCategory)e.Item;
				// Read after the tree has applied the click, so this is the state the user just
				// chose.
				CheckState newCheckState = treeCategories.ElementCheckState(e.Item);

				// update all sub categories to this item
				if (category.SubCategories.Count > 0)
				{
					try
					{
						treeCategories.BeginUpdate();

						// Pushes the same state to every descendant, not just the direct children.
						SetCheckedState(category.SubCategories, newCheckState);
					}
					finally
					{
						treeCategories.EndUpdate();
					}
				}

				// Update activity categories to prefill
				try
				{
					bIgnoreRefresh = true;
					// Anything other than Checked, such as Unchecked or Indeterminate, removes the
					// category and its whole subtree from the prefill list.
					if (treeCategories.ElementCheckState(e.Item) == CheckState.Checked)
						AddPrefillCategory(new IActivityCategory[] { category });
					else
						RemovePrefillCategory(new IActivityCategory[] { category });
				}
				finally
				{
					bIgnoreRefresh = false;
				}
			}
		}
		#endregion

		private void SetCheckedState(IList<IActivityCategory> categories, CheckState checkState)
		{
			foreach (IActivityCategory category in categories)
			{
				treeCategories.SetCheckedState(category, checkState);
				if (category.SubCategories.Count > 0)
					SetCheckedState(category.SubCategories, checkState);
			}
		}
		private void AddPrefillCategory(IList<IActivityCategory> categories)
		{
			foreach (IActivityCategory category in categories)
			{
				// Add to list
				if (!equipmentItem.PrefillCategories.Contains(category))
				{
					equipmentItem.PrefillCategories.Add(category);
				}

				// check sub categories
				if (category.SubCategories.Count > 0)
					AddPrefillCategory(category.SubCategories);
			}
		}
		/// <summary>
		/// Walks the same subtree as AddPrefillCategory, removing each category and all of its
		/// descendants.
		/// </summary>
		private void RemovePrefillCategory(IList<IActivityCategory> categories)
		{
			foreach (IActivityCategory category in categories)
			{
				// Remove from list
				equipmentItem.PrefillCategories.Remove(category);

				// sub categories
				if (category.SubCategories.Count > 0)
					RemovePrefillCategory(category.SubCategories);
			}
		}

		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		private void SetLogbook(ILogbook logbook)
		{
			this.logbook = logbook;
			// A null logbook adds no handler, and the refresh below clears the tree rows.
			if (logbook != null)
			{
				((INotifyDataChanged)logbook).DataChanged += new NotifyDataChangedEventHandler(logbook_DataChanged);
			}
			RefreshCategoriesListRowData();
		}
		private void RefreshCategoriesListRowData()
		{
			// Without categories, the rows and selection are cleared rather than left showing
			// stale data.
			if ((logbook == null) || (logbook.ActivityCategories.Count == 0))
			{
				treeCategories.RowData = null;
				treeCategories.Selected = null;
			}
			else
			{
				try
				{
					treeCategories.BeginUpdate();

					// Set row data for treeCategories
					treeCategories.RowData = logbook.ActivityCategories;

					// Expand all parent nodes
					IList parentCategories = new ArrayList();
					// Collects only categories that have subcategories, depth-first. For Cycling >
					// Road > Gravel, it collects Cycling and Road, so leaves are not expanded.
					AddAllParentCategories(logbook.ActivityCategories, parentCategories);
					// An empty list is not assigned, so a flat category list keeps its current
					// expansion state.
					if (parentCategories.Count > 0)
					{
						treeCategories.Expanded = parentCategories;
					}
				}
				finally
				{
					treeCategories.EndUpdate();
				}
			}
		}
		/// <summary>
		/// Appends to the caller's list instead of returning a new one, so recursive calls share
		/// one list.
		/// </summary>
		private void AddAllParentCategories(IList<IActivityCategory> categories, IList parentCategories)
		{
			foreach (IActivityCategory category in categories)
			{
				if (category.SubCategories.Count > 0)
				{
					parentCategories.Add(category);
					AddAllParentCategories(category.SubCategories, parentCategories);
				}
			}
		}

		private System.ComponentModel.IContainer components;
		private Label labelInstructions;
		private TreeList treeCategories;

		private ITheme theme;
		private ILogbook logbook;
		/// <summary>
		/// Null until the host assigns EquipmentItem; the checked-change handler does nothing while
		/// it is null.
		/// </summary>
		private IEquipmentItem equipmentItem;
		private bool bIgnoreRefresh;
	}
}
