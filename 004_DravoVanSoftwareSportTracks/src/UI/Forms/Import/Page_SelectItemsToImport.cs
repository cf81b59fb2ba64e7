/*
 * Import wizard page that lists the imported activities in a checkable tree and lets the user pick
 * which ones to import. Each time the page is shown, it rebuilds the rows from
 * wizard.ImportedActivities and re-checks wizard.SelectedItems. Every check change writes the
 * checked set back to the wizard. It also raises PropertyChanged for CanNext and CanFinish, which
 * are true only while at least one item is checked. A nested label provider produces the text for
 * each column from the activity and the wizard's import details.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.UI.Forms.Import
{
	internal class Page_SelectItemsToImport : UserControl, IWizardPage, IDialogPage, INotifyPropertyChanged
	{
		public Page_SelectItemsToImport(ImportDataWizard wizard)
		{
			this.wizard = wizard;
			InitializeComponent();
			
			warnGPS.Image = CommonResources.Images.Error16;

			treeItems.Columns.Add(new TreeList.Column(ImportItemsLabelProvider.ColumnId.DateTime, CommonResources.Text.LabelDate, 120, StringAlignment.Near));
			treeItems.Columns.Add(new TreeList.Column(ImportItemsLabelProvider.ColumnId.Distance, CommonResources.Text.LabelDistance, 100, StringAlignment.Far));
			treeItems.Columns.Add(new TreeList.Column(ImportItemsLabelProvider.ColumnId.Duration, CommonResources.Text.LabelTime, 70, StringAlignment.Far));
			treeItems.Columns.Add(new TreeList.Column(ImportItemsLabelProvider.ColumnId.Details, CommonResources.Text.LabelDetails, 300, StringAlignment.Near));
			toolTip.SetToolTip(warnGPS, Properties.Resources.UI_Forms_Import_Page_SelectItemsToImport_ErrorNone_Tooltip);
			treeItems.LabelProvider = new ImportItemsLabelProvider(wizard);
			// Fits two lines of text, because the date column puts the start time on a second
			// line, plus 4 pixels of padding.
			treeItems.DefaultRowHeight = Font.Height * 2 + 4;
			treeItems.CheckedChanged += new TreeList.ItemEventHandler(treeItems_CheckedChanged);
			
		}

		#region IWizardPage Members
		
		/// <summary>
		/// Finishing needs the same condition as moving on: at least one checked item.
		/// </summary>
		public bool CanFinish
		{
			get { return CanNext; }
		}
		
		public bool CanNext
		{
			get { return treeItems.CheckedElements.Count > 0; }
		}

		public bool CanPrev
		{
			get { return true; }
		}

		public Control CreatePageControl()
		{
			return this;
		}

		public bool HidePage()
		{
			return true;
		}

		public string PageName
		{
			get { return Title; }
		}

		/// <summary>
		/// Rebuilds the list before recounting, so the total reflects the wizard's current
		/// selection.
		/// </summary>
		public void ShowPage(string bookmark)
		{
			RefreshItemsList();
			RefreshTotalText();
		}
		#endregion


		#region IDialogPage Members

		public IPageStatus Status
		{
			// This page reports no status object.
			get { return null; }
		}

		public void ThemeChanged(ITheme visualTheme)
		{
			treeItems.ThemeChanged(visualTheme);
		}

		public string Title
		{
			get { return Properties.Resources.UI_Forms_Import_Page_SelectItemsToImport_Title; }
		}

		public void UICultureChanged(System.Globalization.CultureInfo culture)
		{
		}

		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		/// <summary>
		/// Runs after a checkbox changes. The state of the clicked item is copied to every other
		/// selected row, so one click can check or uncheck a whole multi-selection.
		/// </summary>
		private void treeItems_CheckedChanged(object sender, TreeList.ItemEventArgs e)
		{
			OnPropertyChanged("CanNext");
			OnPropertyChanged("CanFinish");
			// Check / uncheck all selected if checking one.
			if (treeItems.Selected.Count > 1)
			{
				// The clicked item is already in its new state here, so membership in
				// CheckedElements gives the state to copy.
				bool checkState = treeItems.CheckedElements.Contains(e.Item);
				try
				{
					treeItems.BeginUpdate();
					foreach (object o in treeItems.Selected)
					{
						if (o != e.Item)
						{
							treeItems.SetChecked(o, checkState);
						}
					}
				}
				finally
				{
					treeItems.EndUpdate();
				}
			}

			// The wizard's selection is updated only after the multi-select copy, so it includes
			// the rows that were changed together.
			wizard.SelectedItems = treeItems.CheckedElements;
			RefreshTotalText();
		}

		private void RefreshItemsList()
		{
			try
			{
				treeItems.BeginUpdate();
				// Checks are cleared before the rows are replaced, so no stale check survives.
				// Checks are then restored from the wizard, so going back and forth keeps the
				// user's choices.
				treeItems.ClearAllChecked();
				treeItems.RowData = wizard.ImportedActivities;
				foreach (object o in wizard.SelectedItems)
				{
					treeItems.SetChecked(o, true);
				}

			}
			finally
			{
				treeItems.EndUpdate();
			}
		}

		/// <summary>
		/// For example, 2 checked out of 5 imported shows "2 of 5". The warning icon appears only
		/// at 0, which is exactly when CanNext is false.
		/// </summary>
		private void RefreshTotalText()
		{
			int selected = treeItems.CheckedElements.Count;
			int total = wizard.ImportedActivities.Count;

			// Total selected: {0} of {1}
			labelTotal.Text = String.Format(Properties.Resources.UI_Forms_Import_Page_SelectItemsToImport_labelTotal_Text, selected, total);
			warnGPS.Visible = selected == 0;
		}

		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private ImportDataWizard wizard;

		#region Component Designer generated code

		private System.ComponentModel.IContainer components;
		private DravoVanSoftware.Common.Visuals.TreeList treeItems;
		private System.Windows.Forms.Label labelTotal;
		private System.Windows.Forms.PictureBox warnGPS;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.treeItems = new DravoVanSoftware.Common.Visuals.TreeList();
			this.labelTotal = new System.Windows.Forms.Label();
			this.warnGPS = new System.Windows.Forms.PictureBox();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
			((System.ComponentModel.ISupportInitialize)(this.warnGPS)).BeginInit();
			this.tableLayoutPanelMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// treeItems
			// 
			this.treeItems.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.treeItems.BackColor = System.Drawing.Color.Transparent;
			this.treeItems.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.SmallRoundShadow;
			this.treeItems.CheckBoxes = true;
			this.tableLayoutPanelMain.SetColumnSpan(this.treeItems, 2);
			this.treeItems.DefaultIndent = 15;
			this.treeItems.DefaultRowHeight = -1;
			this.treeItems.HeaderRowHeight = 21;
			this.treeItems.Location = new System.Drawing.Point(0, 0);
			this.treeItems.Margin = new System.Windows.Forms.Padding(0);
			this.treeItems.MultiSelect = true;
			this.treeItems.Name = "treeItems";
			this.treeItems.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.Auto;
			this.treeItems.NumLockedColumns = 0;
			this.treeItems.RowAlternatingColors = true;
			this.treeItems.RowHotlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(51)))), ((int)(((byte)(94)))), ((int)(((byte)(168)))));
			this.treeItems.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
			this.treeItems.RowHotlightMouse = false;
			this.treeItems.RowSelectedColor = System.Drawing.SystemColors.Highlight;
			this.treeItems.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
			this.treeItems.RowSeparatorLines = true;
			this.treeItems.ShowLines = false;
			this.treeItems.ShowPlusMinus = false;
			this.treeItems.Size = new System.Drawing.Size(483, 269);
			this.treeItems.TabIndex = 0;
			// 
			// labelTotal
			// 
			this.labelTotal.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.labelTotal.Location = new System.Drawing.Point(22, 274);
			this.labelTotal.Margin = new System.Windows.Forms.Padding(0, 5, 0, 0);
			this.labelTotal.Name = "labelTotal";
			this.labelTotal.Size = new System.Drawing.Size(461, 16);
			this.labelTotal.TabIndex = 1;
			this.labelTotal.Text = "Total selected: {0} of {1}";
			// 
			// warnGPS
			// 
			this.warnGPS.BackColor = System.Drawing.Color.Transparent;
			this.warnGPS.Location = new System.Drawing.Point(0, 273);
			this.warnGPS.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
			this.warnGPS.Name = "warnGPS";
			this.warnGPS.Size = new System.Drawing.Size(16, 17);
			this.warnGPS.TabIndex = 36;
			this.warnGPS.TabStop = false;
			this.toolTip.SetToolTip(this.warnGPS, "Select one or more items to continue.");
			// 
			// tableLayoutPanelMain
			// 
			this.tableLayoutPanelMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanelMain.ColumnCount = 2;
			this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 22F));
			this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanelMain.Controls.Add(this.treeItems, 0, 0);
			this.tableLayoutPanelMain.Controls.Add(this.labelTotal, 1, 1);
			this.tableLayoutPanelMain.Controls.Add(this.warnGPS, 0, 1);
			this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
			this.tableLayoutPanelMain.RowCount = 2;
			this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
			this.tableLayoutPanelMain.Size = new System.Drawing.Size(483, 293);
			this.tableLayoutPanelMain.TabIndex = 37;
			// 
			// Page_SelectItemsToImport
			// 
			this.Controls.Add(this.tableLayoutPanelMain);
			this.Name = "Page_SelectItemsToImport";
			this.Size = new System.Drawing.Size(483, 293);
			((System.ComponentModel.ISupportInitialize)(this.warnGPS)).EndInit();
			this.tableLayoutPanelMain.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private class ImportItemsLabelProvider : TreeList.ILabelProvider
		{
			public ImportItemsLabelProvider(ImportDataWizard wizard)
			{
				this.wizard = wizard;
			}

			private ImportDataWizard wizard;

			public System.Drawing.Image GetImage(object element, TreeList.Column column)
			{
				return null;
			}

			/// <summary>
			/// Returns an empty string for anything that is not an activity, for an unknown column,
			/// and for a Details cell with no entry.
			/// </summary>
			public string GetText(object element, DravoVanSoftware.Common.Visuals.TreeList.Column column)
			{
				if (element is DravoVanSoftware.Common.Data.Fitness.IActivity)
				{
					DravoVanSoftware.Common.Data.Fitness.IActivity activity = (DravoVanSoftware.Common.Data.Fitness.IActivity)element;
					DravoVanSoftware.Common.Data.Fitness.ActivityInfo info = DravoVanSoftware.Common.Data.Fitness.ActivityInfoCache.Instance.GetInfo(activity);

					if (column.Id == ColumnId.DateTime)
					{
						// Return a user-friendly date and time for display
						DateTime time = SportTracks.Data.Activity.LocalTime(activity, activity.StartTime);
						string s = time.ToString("ddd") + " " + time.ToShortDateString();
						if (activity.HasStartTime)
						{
							s += Environment.NewLine + time.ToShortTimeString();
						}
						return s;
					}
					else if (column.Id == ColumnId.Duration)
					{
						return Common.Data.Measurement.Time.ToString(info.Time);
					}
					else if (column.Id == ColumnId.Distance)
					{
						// The distance is stored in meters and converted to the category's
						// distance units, so 5000 m in a kilometer category shows as 5 km.
						Common.Data.Measurement.Length.Units units = activity.Category.DistanceUnits;
						return Common.Data.Measurement.Length.ToString(Common.Data.Measurement.Length.Convert(info.DistanceMeters, Common.Data.Measurement.Length.Units.Meter, units), units, "u");
					}
					else if (column.Id == ColumnId.Details)
					{
						// Details text comes from the wizard's per-activity map, keyed by the same
						// object that forms the row.
						if (wizard.ImportDetails.ContainsKey(element))
						{
							return wizard.ImportDetails[element];
						}
					}
				}
				return "";
			}

			/// <summary>
			/// These ids must match the ids given to the columns in the page constructor, because
			/// GetText picks a column's text by comparing them.
			/// </summary>
			public class ColumnId
			{
				public const string DateTime = "DateTime";
				public const string Duration = "Duration";
				public const string Distance = "Distance";
				public const string Details = "Details";
			}
		}

	}
}
