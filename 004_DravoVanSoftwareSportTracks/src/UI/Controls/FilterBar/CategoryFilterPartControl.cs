/*
 * Shows and edits the activity category held by a CategoryFilterPart. The category appears as a
 * path in a read-only text box that has a drop-down button. Clicking the button opens a tree popup
 * over the logbook's categories. Picking a different category stores it in the filter part,
 * updates the text and raises the filter-changed notification. FilterPart must be assigned before
 * the user interacts, because the handlers read filterPart directly.
 */
using System;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.SportTracks.Data;
using static DravoVanSoftware.SportTracks.Data.ActivityFilter;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.UI.Content;
using ITheme=DravoVanSoftware.Common.Visuals.ITheme;
using DravoVanSoftware.SportTracks.Properties;
using System.Drawing;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterBar
{
	/// <summary>
	/// Represents a filter for activity category
	/// </summary>
	internal class CategoryFilterPartControl : FilterPartControlBase, IFilterPartControl
	{
		/// <summary>
		/// Filter part being edited. It is replaced through the FilterPart setter and changed in
		/// place when a category is picked.
		/// </summary>
		private CategoryFilterPart filterPart;
        public CategoryFilterPartControl()
		{
            InitializeComponent();
            textBox.ButtonClick += new System.EventHandler(textBox_ButtonClick);
		}
        #region 'Active' pattern
        private void textBox_ButtonClick(object sender, EventArgs e)
        {
            // Without a logbook there are no categories to list, so the click does nothing.
            DravoVanSoftware.Common.Data.Fitness.ILogbook logbook = ActivitiesPlugin.Instance.Application.Logbook;
            if (logbook == null)
                return;

            // Calculate location for popup
            Rectangle buttonRect = this.textBox.Parent.RectangleToScreen(this.textBox.Bounds);

            TreeListPopup popup = new TreeListPopup();
            popup.Height = 200;
            popup.ThemeChanged(theme);
            popup.Tree.Columns.Add(new Column(ActivityCategory.PropertyName.Name));
            // Rows are the logbook's category collection. The content provider supplies the single
            // name column, and plus/minus glyphs let nested categories expand.
            popup.Tree.RowData = logbook.ActivityCategories;
            popup.Tree.ContentProvider = new ActivityCategoryContentProvider();
            popup.Tree.ShowPlusMinus = true;
            popup.FitContent = false;
            // Highlights the current category. When none is set, the tree opens with no selection.
            if (filterPart.Category != null)
                popup.Tree.Selected = new object[] { filterPart.Category };
            // A fresh popup and handler are created on every click.
            popup.ItemSelected += new TreeListPopup.ItemSelectedEventHandler(popup_ItemSelected);
            popup.Popup(buttonRect);
        }

        private void popup_ItemSelected(object sender, TreeListPopup.ItemSelectedEventArgs e)
        {
            if (e.Item is DravoVanSoftware.Common.Data.Fitness.IActivityCategory)
            {
                DravoVanSoftware.Common.Data.Fitness.IActivityCategory category = (DravoVanSoftware.Common.Data.Fitness.IActivityCategory)e.Item;
                // Reference comparison: picking the category that is already set raises no change.
                if (filterPart.Category != category)
                {
                    filterPart.Category = category;
                    // The category is stored first so the refresh shows the new path, and only
                    // then are listeners notified.
                    RefreshControl();
                    OnFilterChanged(null);
                }
            }
        }
        private void RefreshControl()
        {
            this.textBox.Text = ActivityCategory.CategoryPath(filterPart.Category);
        }

        #endregion

        #region 'Overloaded' methods
        public override string LabelText
		{
			get
			{
				return DravoVanSoftware.Common.Visuals.CommonResources.Text.LabelCategory;
			}
		}

		protected override void PackControls()
		{
            // The text box sits 3 pixels right of the label before the base layout runs.
            textBox.Left = label.Right + 3;
			base.PackControls();
		}

		#endregion

		#region IFilterPartControl Members

		public IFilterPart FilterPart
		{
			get
			{
				return filterPart;
			}
			set
			{
				// Direct cast: assigning any part that is not a CategoryFilterPart throws
				// InvalidCastException.
				filterPart = (CategoryFilterPart) value;
				RefreshControl();
			}
		}

		public override void ThemeChanged(ITheme visualTheme)
		{
			base.ThemeChanged(visualTheme);
			// Base call runs first, then the text box is themed with the inherited theme field
			// rather than the argument.
			textBox.ThemeChanged(theme);
		}

		#endregion

        #region Component Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private DravoVanSoftware.Common.Visuals.TextBox textBox;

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
            this.textBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.SuspendLayout();
            // 
            // textBox
            // 
            this.textBox.BackColor = System.Drawing.Color.White;
            this.textBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.textBox.ButtonImage = ((System.Drawing.Image)(DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown));
            this.textBox.Location = new System.Drawing.Point(109, 2);
            this.textBox.Multiline = false;
            this.textBox.Name = "textBox";
            this.textBox.ReadOnly = true;
            this.textBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.textBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.textBox.Size = new System.Drawing.Size(200, 19);
            this.textBox.TabIndex = 0;
            this.textBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // CategoryFilterPartControl
            // 
            this.Controls.Add(this.textBox);
            this.Name = "CategoryFilterPartControl";
            this.Controls.SetChildIndex(this.textBox, 0);
            this.Controls.SetChildIndex(this.label, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
