using System;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Drawing;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI.Content;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.SportTracks.UI.Controls;

namespace DravoVanSoftware.SportTracks.UI.Forms.Edit
{
    using Application = global::DravoVanSoftware.SportTracks.Application;
    /// <summary>
    /// Dialog box for editing summary information: category, location, name, equipment, notes
    /// </summary>
    internal class EditSummaryInformation : Form
    {
        /// <summary>
        /// Container that owns the tooltip; Dispose releases it only when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private DravoVanSoftware.Common.Visuals.Button okButton;
        private DravoVanSoftware.Common.Visuals.Button cancelButton;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel buttonTableLayoutPanel;
        private System.Windows.Forms.Label descriptionLabel;
        private System.Windows.Forms.CheckBox categoryCheckBox;
        private DravoVanSoftware.Common.Visuals.TextBox categoryTextBox;
        private System.Windows.Forms.CheckBox locationCheckBox;
        private DravoVanSoftware.Common.Visuals.TextBox locationTextBox;
        private System.Windows.Forms.CheckBox nameCheckBox;
        private DravoVanSoftware.Common.Visuals.TextBox nameTextBox;
        private System.Windows.Forms.CheckBox equipmentCheckBox;
        private System.Windows.Forms.RadioButton replaceEquipmentRadio;
        private System.Windows.Forms.RadioButton addEquipmentRadio;
        private EquipmentSelector equipmentSelector;
        private System.Windows.Forms.CheckBox notesCheckBox;
        private System.Windows.Forms.RadioButton replaceNotesRadio;
        private System.Windows.Forms.RadioButton addNotesRadio;
        private DravoVanSoftware.Common.Visuals.TextBox notesTextBox;

        /// <summary>
        /// Null until ThemeChanged runs; OnPaint skips the button-row background while it is null,
        /// and each popup is themed with it.
        /// </summary>
        private ITheme theme;
        private ILogbook logbook;
        private IList<IActivity> activities;
        /// <summary>
        /// Set by SetActivities to the category found by MyCategories_ID, then changed only by a
        /// pick in the category popup; unchecking the category box keeps it, so rechecking shows
        /// the last pick again.
        /// </summary>
        private IActivityCategory selectedCategory;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds an 8-row, 3-column table: check boxes in column 0, editors spanning columns 1 and
        /// 2, and Replace/Add radios split over columns 1 and 2. The last row takes the spare
        /// height so the notes box grows with the form; the placeholder texts are overwritten by
        /// the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.okButton = new DravoVanSoftware.Common.Visuals.Button();
            this.cancelButton = new DravoVanSoftware.Common.Visuals.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.categoryTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.categoryCheckBox = new System.Windows.Forms.CheckBox();
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.buttonTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.locationCheckBox = new System.Windows.Forms.CheckBox();
            this.locationTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.nameCheckBox = new System.Windows.Forms.CheckBox();
            this.nameTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.equipmentCheckBox = new System.Windows.Forms.CheckBox();
            this.replaceEquipmentRadio = new System.Windows.Forms.RadioButton();
            this.addEquipmentRadio = new System.Windows.Forms.RadioButton();
            this.equipmentSelector = new EquipmentSelector();
            this.notesCheckBox = new System.Windows.Forms.CheckBox();
            this.replaceNotesRadio = new System.Windows.Forms.RadioButton();
            this.addNotesRadio = new System.Windows.Forms.RadioButton();
            this.notesTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.tableLayoutPanel.SuspendLayout();
            this.buttonTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.okButton.BackColor = System.Drawing.Color.Transparent;
            this.okButton.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
            this.okButton.CenterImage = null;
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.HyperlinkStyle = false;
            this.okButton.ImageMargin = 2;
            this.okButton.LeftImage = null;
            this.okButton.Location = new System.Drawing.Point(245, 0);
            this.okButton.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.okButton.Name = "okButton";
            this.okButton.PushStyle = true;
            this.okButton.RightImage = null;
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1000;
            this.okButton.Text = "Ok";
            this.okButton.TextAlign = System.Drawing.StringAlignment.Center;
            this.okButton.TextLeftMargin = 2;
            this.okButton.TextRightMargin = 2;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.cancelButton.BackColor = System.Drawing.Color.Transparent;
            this.cancelButton.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
            this.cancelButton.CenterImage = null;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.HyperlinkStyle = false;
            this.cancelButton.ImageMargin = 2;
            this.cancelButton.LeftImage = null;
            this.cancelButton.Location = new System.Drawing.Point(326, 0);
            this.cancelButton.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.PushStyle = true;
            this.cancelButton.RightImage = null;
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 1001;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.TextAlign = System.Drawing.StringAlignment.Center;
            this.cancelButton.TextLeftMargin = 2;
            this.cancelButton.TextRightMargin = 2;
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel.ColumnCount = 3;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.notesTextBox, 1, 7);
            this.tableLayoutPanel.Controls.Add(this.addNotesRadio, 2, 6);
            this.tableLayoutPanel.Controls.Add(this.replaceNotesRadio, 1, 6);
            this.tableLayoutPanel.Controls.Add(this.notesCheckBox, 0, 6);
            this.tableLayoutPanel.Controls.Add(this.equipmentSelector, 1, 5);
            this.tableLayoutPanel.Controls.Add(this.addEquipmentRadio, 2, 4);
            this.tableLayoutPanel.Controls.Add(this.replaceEquipmentRadio, 1, 4);
            this.tableLayoutPanel.Controls.Add(this.equipmentCheckBox, 0, 4);
            this.tableLayoutPanel.Controls.Add(this.nameTextBox, 1, 3);
            this.tableLayoutPanel.Controls.Add(this.nameCheckBox, 0, 3);
            this.tableLayoutPanel.Controls.Add(this.locationTextBox, 1, 2);
            this.tableLayoutPanel.Controls.Add(this.locationCheckBox, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.categoryTextBox, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.categoryCheckBox, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.descriptionLabel, 0, 0);
            this.tableLayoutPanel.Location = new System.Drawing.Point(12, 12);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 8;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(398, 254);
            this.tableLayoutPanel.TabIndex = 7;
            // 
            // categoryTextBox
            // 
            this.categoryTextBox.AcceptsReturn = false;
            this.categoryTextBox.AcceptsTab = false;
            this.categoryTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.categoryTextBox.BackColor = System.Drawing.Color.White;
            this.categoryTextBox.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
            this.categoryTextBox.ButtonImage = Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.tableLayoutPanel.SetColumnSpan(this.categoryTextBox, 2);
            this.categoryTextBox.Location = new System.Drawing.Point(103, 23);
            this.categoryTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.categoryTextBox.MaxLength = 32767;
            this.categoryTextBox.Multiline = false;
            this.categoryTextBox.Name = "txtCategory";
            this.categoryTextBox.ReadOnly = true;
            this.categoryTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.categoryTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.categoryTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.categoryTextBox.Size = new System.Drawing.Size(295, 19);
            this.categoryTextBox.TabIndex = 2;
            this.categoryTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // categoryCheckBox
            // 
            this.categoryCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.categoryCheckBox.AutoSize = true;
            this.categoryCheckBox.Location = new System.Drawing.Point(0, 25);
            this.categoryCheckBox.Margin = new System.Windows.Forms.Padding(0, 2, 3, 3);
            this.categoryCheckBox.MinimumSize = new System.Drawing.Size(100, 0);
            this.categoryCheckBox.Name = "chkCategory";
            this.categoryCheckBox.Size = new System.Drawing.Size(100, 17);
            this.categoryCheckBox.TabIndex = 1;
            this.categoryCheckBox.Text = "Category:";
            this.categoryCheckBox.UseVisualStyleBackColor = true;
            // 
            // descriptionLabel
            // 
            this.descriptionLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tableLayoutPanel.SetColumnSpan(this.descriptionLabel, 3);
            this.descriptionLabel.Location = new System.Drawing.Point(0, 3);
            this.descriptionLabel.Margin = new System.Windows.Forms.Padding(0, 3, 0, 6);
            this.descriptionLabel.Name = "labelDescription";
            this.descriptionLabel.Size = new System.Drawing.Size(398, 14);
            this.descriptionLabel.TabIndex = 0;
            this.descriptionLabel.Text = "Change the following items for the {0} selected activities:";
            // 
            // buttonTableLayoutPanel
            // 
            this.buttonTableLayoutPanel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.buttonTableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            this.buttonTableLayoutPanel.ColumnCount = 3;
            this.buttonTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.buttonTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.buttonTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.buttonTableLayoutPanel.Controls.Add(this.cancelButton, 2, 0);
            this.buttonTableLayoutPanel.Controls.Add(this.okButton, 1, 0);
            this.buttonTableLayoutPanel.Location = new System.Drawing.Point(9, 288);
            this.buttonTableLayoutPanel.Name = "buttonTableLayoutPanel";
            this.buttonTableLayoutPanel.RowCount = 1;
            this.buttonTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.buttonTableLayoutPanel.Size = new System.Drawing.Size(404, 23);
            this.buttonTableLayoutPanel.TabIndex = 8;
            // 
            // locationCheckBox
            // 
            this.locationCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.locationCheckBox.AutoSize = true;
            this.locationCheckBox.Location = new System.Drawing.Point(0, 47);
            this.locationCheckBox.Margin = new System.Windows.Forms.Padding(0, 2, 3, 3);
            this.locationCheckBox.MinimumSize = new System.Drawing.Size(100, 0);
            this.locationCheckBox.Name = "chkLocation";
            this.locationCheckBox.Size = new System.Drawing.Size(100, 17);
            this.locationCheckBox.TabIndex = 3;
            this.locationCheckBox.Text = "Location:";
            this.locationCheckBox.UseVisualStyleBackColor = true;
            // 
            // locationTextBox
            // 
            this.locationTextBox.AcceptsReturn = false;
            this.locationTextBox.AcceptsTab = false;
            this.locationTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.locationTextBox.BackColor = System.Drawing.Color.White;
            this.locationTextBox.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
            this.locationTextBox.ButtonImage = Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.tableLayoutPanel.SetColumnSpan(this.locationTextBox, 2);
            this.locationTextBox.Location = new System.Drawing.Point(103, 45);
            this.locationTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.locationTextBox.MaxLength = 32767;
            this.locationTextBox.Multiline = false;
            this.locationTextBox.Name = "txtLocation";
            this.locationTextBox.ReadOnly = false;
            this.locationTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.locationTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.locationTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.locationTextBox.Size = new System.Drawing.Size(295, 19);
            this.locationTextBox.TabIndex = 4;
            this.locationTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // nameCheckBox
            // 
            this.nameCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.nameCheckBox.AutoSize = true;
            this.nameCheckBox.Location = new System.Drawing.Point(0, 69);
            this.nameCheckBox.Margin = new System.Windows.Forms.Padding(0, 2, 3, 3);
            this.nameCheckBox.MinimumSize = new System.Drawing.Size(100, 0);
            this.nameCheckBox.Name = "chkName";
            this.nameCheckBox.Size = new System.Drawing.Size(100, 17);
            this.nameCheckBox.TabIndex = 5;
            this.nameCheckBox.Text = "Name:";
            this.nameCheckBox.UseVisualStyleBackColor = true;
            // 
            // nameTextBox
            // 
            this.nameTextBox.AcceptsReturn = false;
            this.nameTextBox.AcceptsTab = false;
            this.nameTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.nameTextBox.BackColor = System.Drawing.Color.White;
            this.nameTextBox.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
            this.nameTextBox.ButtonImage = Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.tableLayoutPanel.SetColumnSpan(this.nameTextBox, 2);
            this.nameTextBox.Location = new System.Drawing.Point(103, 67);
            this.nameTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.nameTextBox.MaxLength = 32767;
            this.nameTextBox.Multiline = false;
            this.nameTextBox.Name = "txtName";
            this.nameTextBox.ReadOnly = false;
            this.nameTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.nameTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.nameTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.nameTextBox.Size = new System.Drawing.Size(295, 19);
            this.nameTextBox.TabIndex = 6;
            this.nameTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // equipmentCheckBox
            // 
            this.equipmentCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.equipmentCheckBox.AutoSize = true;
            this.equipmentCheckBox.Location = new System.Drawing.Point(0, 91);
            this.equipmentCheckBox.Margin = new System.Windows.Forms.Padding(0, 2, 3, 3);
            this.equipmentCheckBox.MinimumSize = new System.Drawing.Size(100, 0);
            this.equipmentCheckBox.Name = "chkEquipment";
            this.equipmentCheckBox.Size = new System.Drawing.Size(100, 17);
            this.equipmentCheckBox.TabIndex = 7;
            this.equipmentCheckBox.Text = "Equipment:";
            this.equipmentCheckBox.UseVisualStyleBackColor = true;
            // 
            // replaceEquipmentRadio
            // 
            this.replaceEquipmentRadio.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.replaceEquipmentRadio.Checked = true;
            this.replaceEquipmentRadio.Location = new System.Drawing.Point(103, 90);
            this.replaceEquipmentRadio.Margin = new System.Windows.Forms.Padding(0, 1, 3, 3);
            this.replaceEquipmentRadio.Name = "rdoReplaceEquipment";
            this.replaceEquipmentRadio.Size = new System.Drawing.Size(141, 17);
            this.replaceEquipmentRadio.TabIndex = 8;
            this.replaceEquipmentRadio.TabStop = true;
            this.replaceEquipmentRadio.Text = "Replace";
            this.replaceEquipmentRadio.UseVisualStyleBackColor = true;
            // 
            // addEquipmentRadio
            // 
            this.addEquipmentRadio.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.addEquipmentRadio.Location = new System.Drawing.Point(247, 90);
            this.addEquipmentRadio.Margin = new System.Windows.Forms.Padding(0, 1, 0, 3);
            this.addEquipmentRadio.Name = "rdoAddEquipment";
            this.addEquipmentRadio.Size = new System.Drawing.Size(151, 17);
            this.addEquipmentRadio.TabIndex = 9;
            this.addEquipmentRadio.Text = "Add";
            this.addEquipmentRadio.UseVisualStyleBackColor = true;
            // 
            // equipmentSelector
            // 
            this.equipmentSelector.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.equipmentSelector.BackColor = System.Drawing.Color.Transparent;
            this.equipmentSelector.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
            this.equipmentSelector.ButtonImage = Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.tableLayoutPanel.SetColumnSpan(this.equipmentSelector, 2);
            this.equipmentSelector.Location = new System.Drawing.Point(103, 111);
            this.equipmentSelector.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.equipmentSelector.Name = "selectorEquipment";
            this.equipmentSelector.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.equipmentSelector.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.equipmentSelector.Size = new System.Drawing.Size(295, 48);
            this.equipmentSelector.TabIndex = 10;
            // 
            // notesCheckBox
            // 
            this.notesCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.notesCheckBox.AutoSize = true;
            this.notesCheckBox.Location = new System.Drawing.Point(0, 164);
            this.notesCheckBox.Margin = new System.Windows.Forms.Padding(0, 2, 3, 3);
            this.notesCheckBox.MinimumSize = new System.Drawing.Size(100, 0);
            this.notesCheckBox.Name = "chkNotes";
            this.notesCheckBox.Size = new System.Drawing.Size(100, 17);
            this.notesCheckBox.TabIndex = 11;
            this.notesCheckBox.Text = "Notes:";
            this.notesCheckBox.UseVisualStyleBackColor = true;
            // 
            // replaceNotesRadio
            // 
            this.replaceNotesRadio.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.replaceNotesRadio.Checked = true;
            this.replaceNotesRadio.Location = new System.Drawing.Point(103, 163);
            this.replaceNotesRadio.Margin = new System.Windows.Forms.Padding(0, 1, 3, 3);
            this.replaceNotesRadio.Name = "rdoReplaceNotes";
            this.replaceNotesRadio.Size = new System.Drawing.Size(141, 17);
            this.replaceNotesRadio.TabIndex = 12;
            this.replaceNotesRadio.TabStop = true;
            this.replaceNotesRadio.Text = "Replace";
            this.replaceNotesRadio.UseVisualStyleBackColor = true;
            // 
            // addNotesRadio
            // 
            this.addNotesRadio.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.addNotesRadio.Location = new System.Drawing.Point(247, 163);
            this.addNotesRadio.Margin = new System.Windows.Forms.Padding(0, 1, 0, 3);
            this.addNotesRadio.Name = "rdoAddNotes";
            this.addNotesRadio.Size = new System.Drawing.Size(151, 17);
            this.addNotesRadio.TabIndex = 13;
            this.addNotesRadio.Text = "Add";
            this.addNotesRadio.UseVisualStyleBackColor = true;
            // 
            // notesTextBox
            // 
            this.notesTextBox.AcceptsReturn = true;
            this.notesTextBox.AcceptsTab = false;
            this.notesTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.notesTextBox.BackColor = System.Drawing.Color.White;
            this.notesTextBox.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
            this.notesTextBox.ButtonImage = null;
            this.tableLayoutPanel.SetColumnSpan(this.notesTextBox, 2);
            this.notesTextBox.Location = new System.Drawing.Point(103, 184);
            this.notesTextBox.Margin = new System.Windows.Forms.Padding(0);
            this.notesTextBox.MaxLength = 32767;
            this.notesTextBox.Multiline = true;
            this.notesTextBox.Name = "txtNotes";
            this.notesTextBox.ReadOnly = false;
            this.notesTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.notesTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.notesTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.notesTextBox.Size = new System.Drawing.Size(295, 70);
            this.notesTextBox.TabIndex = 14;
            this.notesTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // EditSummaryInformation
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(422, 316);
            this.Controls.Add(this.buttonTableLayoutPanel);
            this.Controls.Add(this.tableLayoutPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditSummaryInformation";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "NOTRANSLATE: Dialog Title";
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.buttonTableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Order matters: controls must exist before the localized texts replace the designer
        /// placeholders and the handlers are attached. The final RefreshAll disables every editor
        /// and the OK button, since no check box starts checked.
        /// </summary>
        public EditSummaryInformation()
        {
            InitializeComponent();

            Text = Properties.Resources.UI_Forms_Edit_EditSummaryInformation_Title;
            // This text still holds a format placeholder; SetActivities fills in the activity
            // count.
            descriptionLabel.Text = Properties.Resources.UI_Forms_Edit_EditSummaryInformation_labelDescription_Text;
            categoryCheckBox.Text = CommonResources.Text.LabelCategory + ":";
            locationCheckBox.Text = CommonResources.Text.LabelLocation + ":";
            nameCheckBox.Text = CommonResources.Text.LabelName + ":";
            equipmentCheckBox.Text = CommonResources.Text.LabelEquipment + ":";
            replaceEquipmentRadio.Text = CommonResources.Text.ActionReplace;
            addEquipmentRadio.Text = CommonResources.Text.ActionAdd;
            notesCheckBox.Text = CommonResources.Text.LabelNotes + ":";
            replaceNotesRadio.Text = CommonResources.Text.ActionReplace;
            addNotesRadio.Text = CommonResources.Text.ActionAdd;
            okButton.Text = CommonResources.Text.ActionOk;
            cancelButton.Text = CommonResources.Text.ActionCancel;

            categoryCheckBox.CheckedChanged += new EventHandler(OnCategoryCheckBoxCheckedChanged);
            categoryTextBox.ButtonClick += new EventHandler(OnCategoryTextBoxButtonClick);

            locationCheckBox.CheckedChanged += new EventHandler(OnLocationCheckBoxCheckedChanged);
            locationTextBox.ButtonClick += new EventHandler(OnLocationTextBoxButtonClick);

            nameCheckBox.CheckedChanged += new EventHandler(OnNameCheckBoxCheckedChanged);
            nameTextBox.ButtonClick += new EventHandler(OnNameTextBoxButtonClick);

            equipmentCheckBox.CheckedChanged += new EventHandler(OnEquipmentCheckBoxCheckedChanged);
            notesCheckBox.CheckedChanged += new EventHandler(OnNotesCheckBoxCheckedChanged);

            okButton.Click += new EventHandler(OnOkButtonClick);
            cancelButton.Click += new EventHandler(OnCancelButtonClick);

            // When there is no application or logbook, the equipment selector gets no items and
            // the select-by-group handler is never attached.
            IApplication app = Application.Instance;
            if (app != null && app.Logbook != null)
            {
                equipmentSelector.AvailableItems = app.Logbook.Equipment;
                equipmentSelector.DistanceUnits = app.SystemPreferences.DistanceUnits;
                equipmentSelector.SelectByGroupClicked += new EventHandler(OnEquipmentSelectorSelectByGroupClicked);
            }

            // Reapplies the size saved by an earlier instance, but only for a sizable border
            // style.
            RestoreFormSize();
            RefreshAll();
        }

        /// <summary>
        /// Each Update* flag tells the caller whether to touch that field; the matching Selected*
        /// value is meaningful only when the flag is true.
        /// </summary>
        public bool UpdateCategory
        {
            get
            {
                return categoryCheckBox.Checked;
            }
        }
        public IActivityCategory SelectedCategory
        {
            get
            {
                return this.selectedCategory;
            }
        }

        public bool UpdateLocation
        {
            get
            {
                return locationCheckBox.Checked;
            }
        }
        /// <summary>
        /// Trimmed on every read, so "  Park: Loop " comes back as "Park: Loop"; an empty result is
        /// returned as is.
        /// </summary>
        public string SelectedLocation
        {
            get
            {
                return locationTextBox.Text.Trim();
            }
        }

        public bool UpdateName
        {
            get
            {
                return nameCheckBox.Checked;
            }
        }
        public string SelectedName
        {
            get
            {
                return nameTextBox.Text.Trim();
            }
        }

        public bool UpdateEquipment
        {
            get
            {
                return equipmentCheckBox.Checked;
            }
        }
        /// <summary>
        /// Replace unless the Add radio is chosen; the designer checks Replace first, so Replace is
        /// the default.
        /// </summary>
        public UpdateType EquipmentUpdateType
        {
            get
            {
                if (this.replaceEquipmentRadio.Checked)
                {
                    return UpdateType.Replace;
                }
                return UpdateType.Add;
            }
        }
        /// <summary>
        /// Returns the selector's current list; unchecking the equipment box replaces it with an
        /// empty list.
        /// </summary>
        public IList<IEquipmentItem> SelectedEquipment
        {
            get
            {
                return equipmentSelector.Selected;
            }
        }

        public bool UpdateNotes
        {
            get
            {
                return notesCheckBox.Checked;
            }
        }
        /// <summary>
        /// Same rule as the equipment choice: Replace by default, Add only when its radio is
        /// checked.
        /// </summary>
        public UpdateType NotesUpdateType
        {
            get
            {
                if (this.replaceNotesRadio.Checked)
                {
                    return UpdateType.Replace;
                }
                return UpdateType.Add;
            }
        }
        public string SelectedNotes
        {
            get
            {
                return notesTextBox.Text.Trim();
            }
        }

        /// <summary>
        /// Formats the count into the description, e.g. 3 gives "...for the 3 selected
        /// activities:", and hides it when only one activity is passed. The category is reset to
        /// the root found by id, and RefreshAll redraws its path if the category box is already
        /// checked.
        /// </summary>
        public void SetActivities(ILogbook logbook, IList<IActivity> activities)
        {
            this.logbook = logbook;
            this.activities = activities;
            this.descriptionLabel.Text = string.Format(Properties.Resources.UI_Forms_Edit_EditSummaryInformation_labelDescription_Text, activities.Count);
            this.descriptionLabel.Visible = (activities.Count > 1);
            this.selectedCategory = ActivityCategory.FindCategoryById(logbook.ActivityCategories, ActivityCategory.MyCategories_ID);

            RefreshAll();
        }
        /// <summary>
        /// Stores the theme for OnPaint and the popups, recolors the plain check boxes and radios,
        /// and forwards the theme to the custom controls so they restyle themselves.
        /// </summary>
        public void ThemeChanged(ITheme theme)
        {
            this.theme = theme;

            this.BackColor = theme.Control;

            categoryCheckBox.ForeColor = theme.ControlText;
            categoryTextBox.ThemeChanged(theme);

            locationCheckBox.ForeColor = theme.ControlText;
            locationTextBox.ThemeChanged(theme);

            nameCheckBox.ForeColor = theme.ControlText;
            nameTextBox.ThemeChanged(theme);

            equipmentCheckBox.ForeColor = theme.ControlText;
            replaceEquipmentRadio.ForeColor = theme.ControlText;
            addEquipmentRadio.ForeColor = theme.ControlText;
            equipmentSelector.ThemeChanged(theme);

            notesCheckBox.ForeColor = theme.ControlText;
            replaceNotesRadio.ForeColor = theme.ControlText;
            addNotesRadio.ForeColor = theme.ControlText;
            notesTextBox.ThemeChanged(theme);
        }

        /// <summary>
        /// The button-row background is drawn over the base paint, so it must follow base.OnPaint.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (theme != null)
            {
                MessageDialog.DrawButtonRowBackground(e.Graphics, this, this.theme);
            }
        }

        /// <summary>
        /// If focus cannot move to OK, for example because a field's validation refuses to let go,
        /// the dialog stays open and nothing is saved.
        /// </summary>
        protected virtual void OnOkButtonClick(Object sender, EventArgs e)
        {
            // First, focus the ok button, so that any edited field with
            // focus will fire it's validation event.
            if (!okButton.Focus())
            {
                return;
            }

            // ProcessOkButton is the override point to veto closing; only on true are the size
            // saved and the OK result set.
            if (ProcessOkButton())
            {
                SaveFormSize();
                DialogResult = this.okButton.DialogResult;
                Close();
            }
        }

        /// <summary>
        /// Cancel always saves the size and closes, with no veto hook.
        /// </summary>
        protected virtual void OnCancelButtonClick(Object sender, EventArgs e)
        {
            SaveFormSize();
            DialogResult = this.cancelButton.DialogResult;
            Close();
        }

        /// <summary>
        /// Accepts every time here; a subclass can return false to keep the dialog open.
        /// </summary>
        protected virtual bool ProcessOkButton()
        {
            return true;
        }

        /// <summary>
        /// Only sizable border styles use the stored size; nothing happens before the first save.
        /// </summary>
        protected virtual void RestoreFormSize()
        {
            if (FormBorderStyle == FormBorderStyle.Sizable || FormBorderStyle == FormBorderStyle.SizableToolWindow)
            {
                if (windowSize != null)
                {
                    Size = windowSize.Value;
                }
            }
        }
        /// <summary>
        /// Writes the static field, so the next instance of the dialog opens at this size.
        /// </summary>
        protected virtual void SaveFormSize()
        {
            if (FormBorderStyle == FormBorderStyle.Sizable || FormBorderStyle == FormBorderStyle.SizableToolWindow)
            {
                windowSize = Size;
            }
        }

        /// <summary>
        /// The category text itself is filled or cleared by RefreshEditBoxes, not here.
        /// </summary>
        private void OnCategoryCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            RefreshAll();
        }
        /// <summary>
        /// Opens a tree of the logbook's categories anchored under the text box's screen rectangle,
        /// with the current category selected and expanded; the pick arrives in
        /// OnCategoryPopupItemSelected.
        /// </summary>
        private void OnCategoryTextBoxButtonClick(object sender, EventArgs e)
        {
            Rectangle buttonArea = categoryTextBox.Parent.RectangleToScreen(categoryTextBox.Bounds);

            TreeListPopup popup = new TreeListPopup();
            popup.RightToLeft = categoryTextBox.RightToLeft;
            popup.Height = 200;
            popup.ThemeChanged(theme);
            popup.Tree.Columns.Add(new TreeList.Column("Name"));
            popup.Tree.RowData = this.logbook.ActivityCategories;
            popup.Tree.ContentProvider = new ActivityCategoryContentProvider();
            popup.Tree.ShowPlusMinus = true;
            popup.FitContent = false;
            popup.Tree.Selected = new Object[] { this.selectedCategory };
            popup.Tree.SetExpanded(this.selectedCategory, true);
            popup.ItemSelected += new TreeListPopup.ItemSelectedEventHandler(OnCategoryPopupItemSelected);
            popup.Popup(buttonArea);
        }
        private void OnCategoryPopupItemSelected(object sender, TreeListPopup.ItemSelectedEventArgs e)
        {
            // Items that are not categories are ignored, leaving both the text and
            // selectedCategory unchanged.
            if (e.Item is IActivityCategory)
            {
                IActivityCategory category = (IActivityCategory)e.Item;
                categoryTextBox.Text = ActivityCategory.CategoryPath(category);
                this.selectedCategory = category;
            }
        }

        /// <summary>
        /// Unchecking clears the typed location, so rechecking starts empty.
        /// </summary>
        private void OnLocationCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            if (!locationCheckBox.Checked)
            {
                locationTextBox.Text = "";
            }
            RefreshAll();
        }
        /// <summary>
        /// Gathers the location of every activity in the logbook, not only the selected ones, and
        /// builds a tree by splitting each on ':'. The current text is looked up in that tree so
        /// the popup can preselect it; when no node matches, nothing is preselected.
        /// </summary>
        private void OnLocationTextBoxButtonClick(object sender, EventArgs e)
        {
            Rectangle buttonArea = locationTextBox.Parent.RectangleToScreen(locationTextBox.Bounds);

            IList<String> locations = new List<string>();
            foreach (IActivity activity in logbook.Activities)
            {
                locations.Add(activity.Location);
            }

            String selectedLocation = locationTextBox.Text.Trim();

            IList<TreeList.TreeListNode> locationNodes = TreeListUtils.BuildHierarchyNodes(locations, ':');
            TreeList.TreeListNode selectedNode = TreeListUtils.FindHierarchyNode(locationNodes, selectedLocation, ':');

            TreeListPopup popup = new TreeListPopup();
            popup.RightToLeft = locationTextBox.RightToLeft;
            popup.Height = 200;
            popup.ThemeChanged(theme);
            popup.Tree.Columns.Add(new TreeList.Column());
            popup.Tree.RowData = locationNodes;
            popup.Tree.ShowPlusMinus = true;
            popup.FitContent = false;
            if (selectedNode != null)
            {
                popup.Tree.Selected = new Object[] { selectedNode };
            }
            popup.ItemSelected += new TreeListPopup.ItemSelectedEventHandler(OnLocationPopupItemSelected);
            popup.Popup(buttonArea);
        }
        private void OnLocationPopupItemSelected(object sender, TreeListPopup.ItemSelectedEventArgs e)
        {
            if (e.Item is TreeList.TreeListNode)
            {
                // Rebuilds the text from the chosen node with ": " as separator, while the tree
                // was split on ':' alone.
                locationTextBox.Text = TreeListUtils.HierarchyString((TreeList.TreeListNode)e.Item, ": ");
            }
        }

        /// <summary>
        /// Unchecking clears the typed name, so rechecking starts empty.
        /// </summary>
        private void OnNameCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            if (!nameCheckBox.Checked)
            {
                nameTextBox.Text = "";
            }
            RefreshAll();
        }
        /// <summary>
        /// Collects distinct names from activities in the current category filter, keyed by
        /// lowercase so the list is case-insensitively unique and sorted. For "Run", "run " and
        /// "Bike" the keys are "bike" and "run", giving values "Bike" and "Run"; the first spelling
        /// seen wins.
        /// </summary>
        private void OnNameTextBoxButtonClick(object sender, EventArgs e)
        {
            SortedList<string, string> names = new SortedList<string, string>();
            IList<IActivity> filteredActivities = ActivityCategory.ActivitiesForCategory(logbook.Activities, Application.Instance.DisplayOptions.SelectedCategoryFilter, true);
            string selectedName = null;
            foreach (IActivity activity in filteredActivities)
            {
                string name = activity.Name.Trim();
                // Blank names are left out of the list.
                if (name.Length > 0)
                {
                    string compare = name.ToLower();
                    if (!names.ContainsKey(compare))
                    {
                        names.Add(compare, name);
                    }
                    else
                    {
                        name = names[compare];
                    }
                    // Compares with the untrimmed activity name, so text "run " matches that
                    // activity and preselects the stored spelling "Run".
                    if (nameTextBox.Text == activity.Name)
                    {
                        selectedName = name;
                    }
                }
            }

            TreeListPopup popup = new TreeListPopup();
            popup.RightToLeft = nameTextBox.RightToLeft;
            popup.ThemeChanged(theme);
            popup.Tree.Columns.Add(new TreeList.Column());
            popup.Tree.RowData = names.Values;
            if (selectedName != null)
            {
                popup.Tree.Selected = new Object[] { selectedName };
            }
            popup.ItemSelected += new TreeListPopup.ItemSelectedEventHandler(OnNamePopupItemSelected);
            popup.Popup(nameTextBox.Parent.RectangleToScreen(nameTextBox.Bounds));
        }
        private void OnNamePopupItemSelected(object sender, TreeListPopup.ItemSelectedEventArgs e)
        {
            // Only string items are accepted; anything else leaves the text box unchanged.
            if (e.Item is String)
            {
                nameTextBox.Text = (String)e.Item;
            }
        }

        /// <summary>
        /// Unchecking empties the equipment selection, so rechecking starts with nothing selected.
        /// </summary>
        private void OnEquipmentCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            if (!equipmentCheckBox.Checked)
            {
                equipmentSelector.Selected = new List<IEquipmentItem>();
            }
            RefreshAll();
        }
        /// <summary>
        /// Without a logbook the group dialog is not shown. Its result replaces the selection only
        /// on OK with at least one item; an empty result keeps the current selection.
        /// </summary>
        private void OnEquipmentSelectorSelectByGroupClicked(object sender, EventArgs e)
        {
            if (logbook == null)
            {
                return;
            }
            EquipmentSelectorGroupSelectionForm form = new EquipmentSelectorGroupSelectionForm();
            form.ThemeChanged(theme);
            form.Logbook = logbook;
            form.DistanceUnits = this.equipmentSelector.DistanceUnits;
            if (form.ShowDialog() == DialogResult.OK)
            {
                IList<IEquipmentItem> selectedItems = form.SelectedEquipmentItems;
                if (selectedItems.Count > 0)
                {
                    equipmentSelector.Selected = selectedItems;
                }
            }
        }

        /// <summary>
        /// Unchecking clears the notes text, so rechecking starts empty.
        /// </summary>
        private void OnNotesCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            if (!notesCheckBox.Checked)
            {
                notesTextBox.Text = "";
            }
            RefreshAll();
        }

        /// <summary>
        /// Called after every check box change and at the end of construction and SetActivities.
        /// </summary>
        private void RefreshAll()
        {
            RefreshButtons();
            RefreshEditBoxes();
        }
        private void RefreshButtons()
        {
            // OK is enabled only while at least one field is checked; with none checked it stays
            // disabled.
            okButton.Enabled = categoryCheckBox.Checked || locationCheckBox.Checked || nameCheckBox.Checked || equipmentCheckBox.Checked || notesCheckBox.Checked;
        }
        private void RefreshEditBoxes()
        {
            categoryTextBox.Enabled = categoryCheckBox.Checked;
            locationTextBox.Enabled = locationCheckBox.Checked;
            nameTextBox.Enabled = nameCheckBox.Checked;
            equipmentSelector.Enabled = equipmentCheckBox.Checked;
            replaceEquipmentRadio.Enabled = equipmentCheckBox.Checked;
            addEquipmentRadio.Enabled = equipmentCheckBox.Checked;
            notesTextBox.Enabled = notesCheckBox.Checked;
            replaceNotesRadio.Enabled = notesCheckBox.Checked;
            addNotesRadio.Enabled = notesCheckBox.Checked;
            // The category path appears only while the box is checked; otherwise the text is
            // blanked, though selectedCategory is kept.
            if (categoryCheckBox.Checked)
            {
                categoryTextBox.Text = ActivityCategory.CategoryPath(this.selectedCategory);
            }
            else
            {
                categoryTextBox.Text = "";
            }
        }

        /// <summary>
        /// Null until the first save from a sizable dialog; being static, it is shared by all
        /// instances for the life of the process.
        /// </summary>
        private static Size? windowSize = null;

        /// <summary>
        /// Tells the caller whether equipment or notes replace what the activities have or are
        /// added to it.
        /// </summary>
        public enum UpdateType
        {
            Replace,
            Add,
        }
    }
}
