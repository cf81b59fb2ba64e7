/*
 * Shows the activity category tree with checkboxes for the selected equipment item, and keeps the
 * checked categories in step with that item's prefill category list. RefreshControls copies the
 * model into the tree. The CheckedChanged handler copies user edits back into the model, and
 * passes a category's new state down to all its subcategories in both the tree and the list. While
 * the handler edits the model, updatingModel is set, so any refresh that runs during the edit
 * returns at once and leaves the tree alone. Application and logbook changes reload the tree's
 * category set from ActivityCategories.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.Util;
using System.Drawing;

#endregion

namespace DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView.Pages
{
    /// <summary>
    /// With this page, the user can set which categories prefill with this
    /// equipment item.
    /// </summary>
    internal class EquipmentItemImportSettingsPage : EquipmentItemsDetailPage
    {
        private System.ComponentModel.IContainer components = null;
        private ActivityCategoriesTree categoriesTree;
        private System.Windows.Forms.Label instructionsLabel;

        // Whether the model is currently being updated (to avoid possible infinite loops).
        private bool updatingModel = false;

        #region Constructors
        /// <summary>
        /// Public constructor.
        /// </summary>
        public EquipmentItemImportSettingsPage()
            : base(new Guid("40791c13-0826-4906-86d5-9f64bdfa1a11"))
        {
            InitializeComponent();
            // Must follow InitializeComponent, because categoriesTree is only created there.
            categoriesTree.CheckedChanged += categoriesTree_CheckedChanged;
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.categoriesTree = new ActivityCategoriesTree();
            this.instructionsLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // categoriesTree
            // 
            this.categoriesTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.categoriesTree.BackColor = System.Drawing.Color.Transparent;
            this.categoriesTree.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.SmallRoundShadow;
            this.categoriesTree.CheckBoxes = true;
            this.categoriesTree.DefaultIndent = 15;
            this.categoriesTree.DefaultRowHeight = -1;
            this.categoriesTree.HeaderRowHeight = 21;
            this.categoriesTree.Location = new System.Drawing.Point(0, 36);
            this.categoriesTree.MultiSelect = false;
            this.categoriesTree.Name = "categoriesTree";
            this.categoriesTree.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.None;
            this.categoriesTree.NumLockedColumns = 0;
            this.categoriesTree.RowAlternatingColors = false;
            this.categoriesTree.RowHotlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(51)))), ((int)(((byte)(94)))), ((int)(((byte)(168)))));
            this.categoriesTree.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
            this.categoriesTree.RowHotlightMouse = true;
            this.categoriesTree.RowSelectedColor = System.Drawing.SystemColors.Highlight;
            this.categoriesTree.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
            this.categoriesTree.RowSeparatorLines = false;
            this.categoriesTree.ShowLines = false;
            this.categoriesTree.ShowPlusMinus = false;
            this.categoriesTree.SimpleMultiSelect = false;
            this.categoriesTree.Size = new System.Drawing.Size(330, 164);
            this.categoriesTree.TabIndex = 1;
            // 
            // instructionsLabel
            // 
            this.instructionsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.instructionsLabel.Location = new System.Drawing.Point(0, 3);
            this.instructionsLabel.Name = "instructionsLabel";
            this.instructionsLabel.Size = new System.Drawing.Size(330, 30);
            this.instructionsLabel.TabIndex = 0;
            this.instructionsLabel.Text = "Mark this equipment item as used when importing to the categories checked below:";
            // 
            // EquipmentItemImportSettingsPage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.categoriesTree);
            this.Controls.Add(this.instructionsLabel);
            this.Name = "EquipmentItemImportSettingsPage";
            this.Size = new System.Drawing.Size(330, 200);
            this.ResumeLayout(false);
        }

        #endregion

        #region IDetailPage Members

        /// <summary>
        /// The visual theme has changed.
        /// </summary>
        /// <param name="visualTheme">The visual theme.</param>
        public override void ThemeChanged(ITheme visualTheme)
        {
            base.ThemeChanged(visualTheme);

            // Reads the Theme property rather than the argument, after the base call has run.
            ControlUtils.ThemeChanged<Control>(Theme, new Control[] { instructionsLabel, categoriesTree });
        }
        #endregion

        #region IView Members
        /// <summary>
        /// The UI culture has changed.
        /// </summary>
        /// <param name="culture">The new culture.</param>
        public override void UICultureChanged(CultureInfo culture)
        {
            base.UICultureChanged(culture);

            // Replaces the designer's fixed text with the localized resource string.
            instructionsLabel.Text = Resources.UI_Views_Equipment_EquipmentPage_ImportSettings_labelInstructions_Text;
        }
        #endregion

        #region IDetailPage Members

        /// <summary>
        /// The page's name.
        /// </summary>
        public override string PageName
        {
            get
            {
                return Resources.UI_Views_Equipment_EquipmentPage_ImportSettings_Title;
            }
        }
        #endregion

        #region RefreshablePageControl Members
        /// <summary>
        /// The application has changed.
        /// </summary>
        protected override void OnApplicationChanged()
        {
            // Reloads only the categories themselves; check states come from RefreshControls.
            RefreshTreeCategories();
        }

        /// <summary>
        /// The logbook has changed.
        /// </summary>
        protected override void OnLogbookChanged()
        {
            RefreshTreeCategories();
        }

        /// <summary>
        /// Refresh the controls, using data from the model.
        /// </summary>
        protected override void RefreshControls()
        {
            if (updatingModel) return; // Avoid potential infinite loop.

            // With no selection, item is null, so the tree ends up disabled with every box
            // cleared.
            IEquipmentItem item = SelectedEquipmentItem;

            try
            {
                // BeginUpdate is paired with EndUpdate in finally, so the tree is released even if
                // checking a category throws.
                categoriesTree.BeginUpdate();

                // Only enable categories tree if the equipment is in use.
                categoriesTree.Enabled = item != null && item.InUse;

                // Clear the selection (otherwise we can end up with an unexpected checkbox selected).
                categoriesTree.Selected = null;

                // Uncheck all categories.
                categoriesTree.ClearAllChecked();

                // Check the prefill categories.
                if (item != null && item.InUse)
                {
                    // The tree was cleared first, so a category that is no longer in the list does
                    // not stay checked. Subcategories added by the cascade are in the list
                    // themselves, so each one is checked here on its own.
                    foreach (IActivityCategory category in item.PrefillCategories)
                    {
                        categoriesTree.SetChecked(category, true);
                    }
                }
            }
            finally
            {
                categoriesTree.EndUpdate();
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Refresh the tree of categories.  Needs to be called when the
        /// application or logbook changes.
        /// </summary>
        private void RefreshTreeCategories()
        {
            categoriesTree.Categories = ActivityCategories;
        }

        // Event handler for checking/unchecking a category.
        private void categoriesTree_CheckedChanged(object sender, ItemEventArgs e)
        {
            IEquipmentItem item = SelectedEquipmentItem;

            // If no equipment item selected or checked item is not an activity category,
            // shouldn't happen, but bail out anyway.
            if (item == null || !(e.Item is IActivityCategory))
            {
                return;
            }

            IActivityCategory category = (IActivityCategory)e.Item;
            // Reads the state the user just gave this node, and then pushes it down to every
            // descendant.
            CheckState checkState = categoriesTree.ElementCheckState(e.Item);

            // First set all the checkboxes of the children, if any.  
            if (category.SubCategories.Count > 0)
            {
                try
                {
                    categoriesTree.BeginUpdate();
                    SetCheckedState(categoriesTree, category.SubCategories, checkState);
                }
                finally
                {
                    categoriesTree.EndUpdate();
                }
            }

            // Update model.
            try
            {
                updatingModel = true;

                // A Checked state adds the category; any other state removes it. For example,
                // checking a category with two subcategories adds all three to PrefillCategories,
                // and unchecking it removes all three.
                if (categoriesTree.ElementCheckState(e.Item) == CheckState.Checked)
                {
                    // The single category is wrapped in an array so the recursive helpers can walk
                    // it together with its descendants.
                    AddPrefillCategory(item, new IActivityCategory[] { category });
                }
                else
                {
                    RemovePrefillCategory(item, new IActivityCategory[] { category });
                }
            }
            finally
            {
                updatingModel = false;
            }
        }

        /// <summary>
        /// Gives every category in the subtree the same state, depth first.
        /// </summary>
        private void SetCheckedState(TreeList tree, IEnumerable<IActivityCategory> categories, CheckState checkState)
        {
            foreach (IActivityCategory category in categories)
            {
                tree.SetCheckedState(category, checkState);

                if (category.SubCategories.Count > 0)
                {
                    SetCheckedState(tree, category.SubCategories, checkState);
                }
            }
        }

        private void AddPrefillCategory(IEquipmentItem item, IEnumerable<IActivityCategory> categories)
        {
            foreach (IActivityCategory category in categories)
            {
                // The Contains test keeps the list free of duplicates when a subcategory was
                // already checked on its own before its parent.
                if (!item.PrefillCategories.Contains(category))
                {
                    item.PrefillCategories.Add(category);
                }

                if (category.SubCategories.Count > 0)
                {
                    AddPrefillCategory(item, category.SubCategories);
                }
            }

        }

        /// <summary>
        /// Walks the subtree the same way as AddPrefillCategory and removes each category in it.
        /// </summary>
        private void RemovePrefillCategory(IEquipmentItem item, IEnumerable<IActivityCategory> categories)
        {
            foreach (IActivityCategory category in categories)
            {
                item.PrefillCategories.Remove(category);

                if (category.SubCategories.Count > 0)
                {
                    RemovePrefillCategory(item, category.SubCategories);
                }
            }
        }
        #endregion
    }
}
