namespace DravoVanSoftware.SportTracks.UI.Views.Settings.Page.Display
{
    partial class ThemesPage
    {
        private System.ComponentModel.IContainer components;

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
            this.components = new System.ComponentModel.Container();
            this.labelName = new System.Windows.Forms.Label();
            this.panelThemeDetail = new System.Windows.Forms.Panel();
            this.colorHighlightText = new DravoVanSoftware.Common.Visuals.ColorSelector();
            this.labelHighlightText = new System.Windows.Forms.Label();
            this.colorHighlight = new DravoVanSoftware.Common.Visuals.ColorSelector();
            this.labelHighlight = new System.Windows.Forms.Label();
            this.colorSelectedText = new DravoVanSoftware.Common.Visuals.ColorSelector();
            this.labelSelectedText = new System.Windows.Forms.Label();
            this.colorSelected = new DravoVanSoftware.Common.Visuals.ColorSelector();
            this.labelSelected = new System.Windows.Forms.Label();
            this.colorSubheadingText = new DravoVanSoftware.Common.Visuals.ColorSelector();
            this.labelSubheadingText = new System.Windows.Forms.Label();
            this.colorSubheading = new DravoVanSoftware.Common.Visuals.ColorSelector();
            this.labelSubheading = new System.Windows.Forms.Label();
            this.colorHeadingText = new DravoVanSoftware.Common.Visuals.ColorSelector();
            this.labelHeadingText = new System.Windows.Forms.Label();
            this.colorHeading = new DravoVanSoftware.Common.Visuals.ColorSelector();
            this.labelHeading = new System.Windows.Forms.Label();
            this.colorBorder = new DravoVanSoftware.Common.Visuals.ColorSelector();
            this.labelBorder = new System.Windows.Forms.Label();
            this.colorWindow = new DravoVanSoftware.Common.Visuals.ColorSelector();
            this.labelWindow = new System.Windows.Forms.Label();
            this.colorText = new DravoVanSoftware.Common.Visuals.ColorSelector();
            this.labelText = new System.Windows.Forms.Label();
            this.colorBackground = new DravoVanSoftware.Common.Visuals.ColorSelector();
            this.labelBackground = new System.Windows.Forms.Label();
            this.themeNameTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.themeDetailsBanner = new DravoVanSoftware.Common.Visuals.ActionBanner();
            this.panelThemeList = new System.Windows.Forms.Panel();
            this.topTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.labelSelectTheme = new System.Windows.Forms.Label();
            this.themesTreeList = new DravoVanSoftware.Common.Visuals.TreeList();
            this.buttonsPanel = new System.Windows.Forms.Panel();
            this.resetThemeButton = new DravoVanSoftware.Common.Visuals.Button();
            this.importButton = new DravoVanSoftware.Common.Visuals.Button();
            this.copyThemeButton = new DravoVanSoftware.Common.Visuals.Button();
            this.exportButton = new DravoVanSoftware.Common.Visuals.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.bottomTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.panelThemeDetail.SuspendLayout();
            this.panelThemeList.SuspendLayout();
            this.topTableLayoutPanel.SuspendLayout();
            this.buttonsPanel.SuspendLayout();
            this.bottomTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelName
            // 
            this.labelName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.labelName.Location = new System.Drawing.Point(0, 3);
            this.labelName.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(87, 14);
            this.labelName.TabIndex = 6;
            this.labelName.Text = "Name:";
            // 
            // panelThemeDetail
            // 
            this.panelThemeDetail.Controls.Add(this.bottomTableLayoutPanel);
            this.panelThemeDetail.Controls.Add(this.themeDetailsBanner);
            this.panelThemeDetail.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelThemeDetail.Location = new System.Drawing.Point(0, 145);
            this.panelThemeDetail.Margin = new System.Windows.Forms.Padding(0);
            this.panelThemeDetail.Name = "panelThemeDetail";
            this.panelThemeDetail.Size = new System.Drawing.Size(396, 205);
            this.panelThemeDetail.TabIndex = 8;
            // 
            // colorHighlightText
            // 
            this.colorHighlightText.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.colorHighlightText.BackColor = System.Drawing.Color.Transparent;
            this.colorHighlightText.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
            this.colorHighlightText.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.colorHighlightText.Location = new System.Drawing.Point(297, 132);
            this.colorHighlightText.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.colorHighlightText.Name = "colorHighlightText";
            this.colorHighlightText.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.colorHighlightText.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.colorHighlightText.Selected = System.Drawing.Color.Empty;
            this.colorHighlightText.Size = new System.Drawing.Size(79, 19);
            this.colorHighlightText.TabIndex = 31;
            // 
            // labelHighlightText
            // 
            this.labelHighlightText.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.labelHighlightText.Location = new System.Drawing.Point(187, 135);
            this.labelHighlightText.Margin = new System.Windows.Forms.Padding(15, 3, 3, 3);
            this.labelHighlightText.Name = "labelHighlightText";
            this.labelHighlightText.Size = new System.Drawing.Size(107, 14);
            this.labelHighlightText.TabIndex = 30;
            this.labelHighlightText.Text = "Highlight text:";
            // 
            // colorHighlight
            // 
            this.colorHighlight.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.colorHighlight.BackColor = System.Drawing.Color.Transparent;
            this.colorHighlight.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
            this.colorHighlight.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.colorHighlight.Location = new System.Drawing.Point(90, 132);
            this.colorHighlight.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.colorHighlight.Name = "colorHighlight";
            this.colorHighlight.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.colorHighlight.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.colorHighlight.Selected = System.Drawing.Color.Empty;
            this.colorHighlight.Size = new System.Drawing.Size(79, 19);
            this.colorHighlight.TabIndex = 29;
            // 
            // labelHighlight
            // 
            this.labelHighlight.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.labelHighlight.Location = new System.Drawing.Point(0, 135);
            this.labelHighlight.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.labelHighlight.Name = "labelHighlight";
            this.labelHighlight.Size = new System.Drawing.Size(87, 14);
            this.labelHighlight.TabIndex = 28;
            this.labelHighlight.Text = "Highlight:";
            // 
            // colorSelectedText
            // 
            this.colorSelectedText.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.colorSelectedText.BackColor = System.Drawing.Color.Transparent;
            this.colorSelectedText.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
            this.colorSelectedText.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.colorSelectedText.Location = new System.Drawing.Point(297, 110);
            this.colorSelectedText.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.colorSelectedText.Name = "colorSelectedText";
            this.colorSelectedText.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.colorSelectedText.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.colorSelectedText.Selected = System.Drawing.Color.Empty;
            this.colorSelectedText.Size = new System.Drawing.Size(79, 19);
            this.colorSelectedText.TabIndex = 27;
            // 
            // labelSelectedText
            // 
            this.labelSelectedText.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.labelSelectedText.Location = new System.Drawing.Point(187, 113);
            this.labelSelectedText.Margin = new System.Windows.Forms.Padding(15, 3, 3, 3);
            this.labelSelectedText.Name = "labelSelectedText";
            this.labelSelectedText.Size = new System.Drawing.Size(107, 14);
            this.labelSelectedText.TabIndex = 26;
            this.labelSelectedText.Text = "Selected text:";
            // 
            // colorSelected
            // 
            this.colorSelected.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.colorSelected.BackColor = System.Drawing.Color.Transparent;
            this.colorSelected.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
            this.colorSelected.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.colorSelected.Location = new System.Drawing.Point(90, 110);
            this.colorSelected.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.colorSelected.Name = "colorSelected";
            this.colorSelected.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.colorSelected.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.colorSelected.Selected = System.Drawing.Color.Empty;
            this.colorSelected.Size = new System.Drawing.Size(79, 19);
            this.colorSelected.TabIndex = 25;
            // 
            // labelSelected
            // 
            this.labelSelected.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.labelSelected.Location = new System.Drawing.Point(0, 113);
            this.labelSelected.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.labelSelected.Name = "labelSelected";
            this.labelSelected.Size = new System.Drawing.Size(87, 14);
            this.labelSelected.TabIndex = 24;
            this.labelSelected.Text = "Selected:";
            // 
            // colorSubheadingText
            // 
            this.colorSubheadingText.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.colorSubheadingText.BackColor = System.Drawing.Color.Transparent;
            this.colorSubheadingText.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
            this.colorSubheadingText.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.colorSubheadingText.Location = new System.Drawing.Point(297, 88);
            this.colorSubheadingText.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.colorSubheadingText.Name = "colorSubheadingText";
            this.colorSubheadingText.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.colorSubheadingText.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.colorSubheadingText.Selected = System.Drawing.Color.Empty;
            this.colorSubheadingText.Size = new System.Drawing.Size(79, 19);
            this.colorSubheadingText.TabIndex = 23;
            // 
            // labelSubheadingText
            // 
            this.labelSubheadingText.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.labelSubheadingText.Location = new System.Drawing.Point(187, 91);
            this.labelSubheadingText.Margin = new System.Windows.Forms.Padding(15, 3, 3, 3);
            this.labelSubheadingText.Name = "labelSubheadingText";
            this.labelSubheadingText.Size = new System.Drawing.Size(107, 14);
            this.labelSubheadingText.TabIndex = 22;
            this.labelSubheadingText.Text = "Subheading text:";
            // 
            // colorSubheading
            // 
            this.colorSubheading.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.colorSubheading.BackColor = System.Drawing.Color.Transparent;
            this.colorSubheading.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
            this.colorSubheading.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.colorSubheading.Location = new System.Drawing.Point(90, 88);
            this.colorSubheading.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.colorSubheading.Name = "colorSubheading";
            this.colorSubheading.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.colorSubheading.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.colorSubheading.Selected = System.Drawing.Color.Empty;
            this.colorSubheading.Size = new System.Drawing.Size(79, 19);
            this.colorSubheading.TabIndex = 21;
            // 
            // labelSubheading
            // 
            this.labelSubheading.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.labelSubheading.Location = new System.Drawing.Point(0, 91);
            this.labelSubheading.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.labelSubheading.Name = "labelSubheading";
            this.labelSubheading.Size = new System.Drawing.Size(87, 14);
            this.labelSubheading.TabIndex = 20;
            this.labelSubheading.Text = "Subheading:";
            // 
            // colorHeadingText
            // 
            this.colorHeadingText.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.colorHeadingText.BackColor = System.Drawing.Color.Transparent;
            this.colorHeadingText.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
            this.colorHeadingText.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.colorHeadingText.Location = new System.Drawing.Point(297, 66);
            this.colorHeadingText.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.colorHeadingText.Name = "colorHeadingText";
            this.colorHeadingText.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.colorHeadingText.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.colorHeadingText.Selected = System.Drawing.Color.Empty;
            this.colorHeadingText.Size = new System.Drawing.Size(79, 19);
            this.colorHeadingText.TabIndex = 19;
            // 
            // labelHeadingText
            // 
            this.labelHeadingText.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.labelHeadingText.Location = new System.Drawing.Point(187, 69);
            this.labelHeadingText.Margin = new System.Windows.Forms.Padding(15, 3, 3, 3);
            this.labelHeadingText.Name = "labelHeadingText";
            this.labelHeadingText.Size = new System.Drawing.Size(107, 14);
            this.labelHeadingText.TabIndex = 18;
            this.labelHeadingText.Text = "Heading text:";
            // 
            // colorHeading
            // 
            this.colorHeading.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.colorHeading.BackColor = System.Drawing.Color.Transparent;
            this.colorHeading.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
            this.colorHeading.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.colorHeading.Location = new System.Drawing.Point(90, 66);
            this.colorHeading.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.colorHeading.Name = "colorHeading";
            this.colorHeading.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.colorHeading.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.colorHeading.Selected = System.Drawing.Color.Empty;
            this.colorHeading.Size = new System.Drawing.Size(79, 19);
            this.colorHeading.TabIndex = 17;
            // 
            // labelHeading
            // 
            this.labelHeading.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.labelHeading.Location = new System.Drawing.Point(0, 69);
            this.labelHeading.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.labelHeading.Name = "labelHeading";
            this.labelHeading.Size = new System.Drawing.Size(87, 14);
            this.labelHeading.TabIndex = 16;
            this.labelHeading.Text = "Heading:";
            // 
            // colorBorder
            // 
            this.colorBorder.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.colorBorder.BackColor = System.Drawing.Color.Transparent;
            this.colorBorder.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
            this.colorBorder.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.colorBorder.Location = new System.Drawing.Point(297, 44);
            this.colorBorder.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.colorBorder.Name = "colorBorder";
            this.colorBorder.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.colorBorder.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.colorBorder.Selected = System.Drawing.Color.Empty;
            this.colorBorder.Size = new System.Drawing.Size(79, 19);
            this.colorBorder.TabIndex = 15;
            // 
            // labelBorder
            // 
            this.labelBorder.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.labelBorder.Location = new System.Drawing.Point(187, 47);
            this.labelBorder.Margin = new System.Windows.Forms.Padding(15, 3, 3, 3);
            this.labelBorder.Name = "labelBorder";
            this.labelBorder.Size = new System.Drawing.Size(107, 14);
            this.labelBorder.TabIndex = 14;
            this.labelBorder.Text = "Border:";
            // 
            // colorWindow
            // 
            this.colorWindow.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.colorWindow.BackColor = System.Drawing.Color.Transparent;
            this.colorWindow.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
            this.colorWindow.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.colorWindow.Location = new System.Drawing.Point(90, 44);
            this.colorWindow.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.colorWindow.Name = "colorWindow";
            this.colorWindow.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.colorWindow.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.colorWindow.Selected = System.Drawing.Color.Empty;
            this.colorWindow.Size = new System.Drawing.Size(79, 19);
            this.colorWindow.TabIndex = 13;
            // 
            // labelWindow
            // 
            this.labelWindow.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.labelWindow.AutoSize = true;
            this.labelWindow.Location = new System.Drawing.Point(0, 47);
            this.labelWindow.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.labelWindow.Name = "labelWindow";
            this.labelWindow.Size = new System.Drawing.Size(87, 13);
            this.labelWindow.TabIndex = 12;
            this.labelWindow.Text = "Window:";
            // 
            // colorText
            // 
            this.colorText.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.colorText.BackColor = System.Drawing.Color.Transparent;
            this.colorText.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
            this.colorText.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.colorText.Location = new System.Drawing.Point(297, 22);
            this.colorText.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.colorText.Name = "colorText";
            this.colorText.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.colorText.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.colorText.Selected = System.Drawing.Color.Empty;
            this.colorText.Size = new System.Drawing.Size(79, 19);
            this.colorText.TabIndex = 11;
            // 
            // labelText
            // 
            this.labelText.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.labelText.Location = new System.Drawing.Point(187, 25);
            this.labelText.Margin = new System.Windows.Forms.Padding(15, 3, 3, 3);
            this.labelText.Name = "labelText";
            this.labelText.Size = new System.Drawing.Size(107, 14);
            this.labelText.TabIndex = 10;
            this.labelText.Text = "Text:";
            // 
            // colorBackground
            // 
            this.colorBackground.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.colorBackground.BackColor = System.Drawing.Color.Transparent;
            this.colorBackground.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
            this.colorBackground.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.colorBackground.Location = new System.Drawing.Point(90, 22);
            this.colorBackground.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.colorBackground.Name = "colorBackground";
            this.colorBackground.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.colorBackground.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.colorBackground.Selected = System.Drawing.Color.Empty;
            this.colorBackground.Size = new System.Drawing.Size(79, 19);
            this.colorBackground.TabIndex = 9;
            // 
            // labelBackground
            // 
            this.labelBackground.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.labelBackground.Location = new System.Drawing.Point(0, 25);
            this.labelBackground.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.labelBackground.Name = "labelBackground";
            this.labelBackground.Size = new System.Drawing.Size(87, 14);
            this.labelBackground.TabIndex = 8;
            this.labelBackground.Text = "Background:";
            // 
            // themeNameTextBox
            // 
            this.themeNameTextBox.AcceptsReturn = false;
            this.themeNameTextBox.AcceptsTab = false;
            this.themeNameTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.themeNameTextBox.BackColor = System.Drawing.Color.White;
            this.themeNameTextBox.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
            this.themeNameTextBox.ButtonImage = null;
            this.bottomTableLayoutPanel.SetColumnSpan(this.themeNameTextBox, 3);
            this.themeNameTextBox.Location = new System.Drawing.Point(90, 0);
            this.themeNameTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.themeNameTextBox.MaxLength = 32767;
            this.themeNameTextBox.Multiline = false;
            this.themeNameTextBox.Name = "txtName";
            this.themeNameTextBox.PasswordChar = '\0';
            this.themeNameTextBox.ReadOnly = false;
            this.themeNameTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.themeNameTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.themeNameTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.themeNameTextBox.Size = new System.Drawing.Size(286, 19);
            this.themeNameTextBox.TabIndex = 7;
            this.themeNameTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // themeDetailsBanner
            // 
            this.themeDetailsBanner.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.themeDetailsBanner.BackColor = System.Drawing.Color.Transparent;
            this.themeDetailsBanner.HasMenuButton = false;
            this.themeDetailsBanner.Location = new System.Drawing.Point(0, 0);
            this.themeDetailsBanner.Name = "bannerThemeDetails";
            this.themeDetailsBanner.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.themeDetailsBanner.Size = new System.Drawing.Size(396, 22);
            this.themeDetailsBanner.Style = DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle.Header2;
            this.themeDetailsBanner.TabIndex = 5;
            this.themeDetailsBanner.Text = "Theme Details";
            this.themeDetailsBanner.UseStyleFont = true;
            // 
            // panelThemeList
            // 
            this.panelThemeList.Controls.Add(this.topTableLayoutPanel);
            this.panelThemeList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelThemeList.Location = new System.Drawing.Point(0, 0);
            this.panelThemeList.Name = "panelThemeList";
            this.panelThemeList.Size = new System.Drawing.Size(396, 145);
            this.panelThemeList.TabIndex = 9;
            // 
            // topTableLayoutPanel
            // 
            this.topTableLayoutPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.topTableLayoutPanel.ColumnCount = 2;
            this.topTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 159F));
            this.topTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.topTableLayoutPanel.Controls.Add(this.labelSelectTheme, 0, 0);
            this.topTableLayoutPanel.Controls.Add(this.themesTreeList, 0, 1);
            this.topTableLayoutPanel.Controls.Add(this.buttonsPanel, 1, 0);
            this.topTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.topTableLayoutPanel.Name = "topTableLayoutPanel";
            this.topTableLayoutPanel.RowCount = 2;
            this.topTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.topTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.topTableLayoutPanel.Size = new System.Drawing.Size(396, 143);
            this.topTableLayoutPanel.TabIndex = 6;
            // 
            // labelSelectTheme
            // 
            this.labelSelectTheme.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.labelSelectTheme.Location = new System.Drawing.Point(0, 6);
            this.labelSelectTheme.Margin = new System.Windows.Forms.Padding(0, 6, 3, 3);
            this.labelSelectTheme.Name = "labelSelectTheme";
            this.labelSelectTheme.Size = new System.Drawing.Size(156, 14);
            this.labelSelectTheme.TabIndex = 0;
            this.labelSelectTheme.Text = "Select a theme:";
            // 
            // themesTreeList
            // 
            this.themesTreeList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.themesTreeList.BackColor = System.Drawing.Color.Transparent;
            this.themesTreeList.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.SmallRoundShadow;
            this.themesTreeList.CheckBoxes = false;
            this.topTableLayoutPanel.SetColumnSpan(this.themesTreeList, 2);
            this.themesTreeList.DefaultIndent = 15;
            this.themesTreeList.DefaultRowHeight = -1;
            this.themesTreeList.HeaderRowHeight = 21;
            this.themesTreeList.Location = new System.Drawing.Point(0, 26);
            this.themesTreeList.Margin = new System.Windows.Forms.Padding(0, 0, 0, 1);
            this.themesTreeList.MultiSelect = false;
            this.themesTreeList.Name = "treeThemes";
            this.themesTreeList.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.None;
            this.themesTreeList.NumLockedColumns = 0;
            this.themesTreeList.RowAlternatingColors = false;
            this.themesTreeList.RowHotlightColor = System.Drawing.Color.FromArgb(200, 51, 94, 168);
            this.themesTreeList.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
            this.themesTreeList.RowHotlightMouse = true;
            this.themesTreeList.RowSelectedColor = System.Drawing.SystemColors.Highlight;
            this.themesTreeList.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
            this.themesTreeList.RowSeparatorLines = false;
            this.themesTreeList.ShowLines = false;
            this.themesTreeList.ShowPlusMinus = false;
            this.themesTreeList.SimpleMultiSelect = false;
            this.themesTreeList.Size = new System.Drawing.Size(396, 116);
            this.themesTreeList.TabIndex = 1;
            // 
            // buttonsPanel
            // 
            this.buttonsPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.buttonsPanel.Controls.Add(this.resetThemeButton);
            this.buttonsPanel.Controls.Add(this.importButton);
            this.buttonsPanel.Controls.Add(this.copyThemeButton);
            this.buttonsPanel.Controls.Add(this.exportButton);
            this.buttonsPanel.Location = new System.Drawing.Point(159, 0);
            this.buttonsPanel.Margin = new System.Windows.Forms.Padding(0);
            this.buttonsPanel.Name = "buttonsPanel";
            this.buttonsPanel.Size = new System.Drawing.Size(237, 26);
            this.buttonsPanel.TabIndex = 2;
            // 
            // resetThemeButton
            // 
            this.resetThemeButton.BackColor = System.Drawing.Color.Transparent;
            this.resetThemeButton.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
            this.resetThemeButton.CenterImage = null;
            this.resetThemeButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.resetThemeButton.HyperlinkStyle = false;
            this.resetThemeButton.ImageMargin = 2;
            this.resetThemeButton.LeftImage = null;
            this.resetThemeButton.Location = new System.Drawing.Point(3, 0);
            this.resetThemeButton.Name = "btnResetTheme";
            this.resetThemeButton.PushStyle = true;
            this.resetThemeButton.RightImage = null;
            this.resetThemeButton.Size = new System.Drawing.Size(65, 23);
            this.resetThemeButton.TabIndex = 2;
            this.resetThemeButton.Text = "Reset";
            this.resetThemeButton.TextAlign = System.Drawing.StringAlignment.Near;
            this.resetThemeButton.TextLeftMargin = 2;
            this.resetThemeButton.TextRightMargin = 2;
            // 
            // importButton
            // 
            this.importButton.BackColor = System.Drawing.Color.Transparent;
            this.importButton.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
            this.importButton.CenterImage = null;
            this.importButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.importButton.HyperlinkStyle = false;
            this.importButton.ImageMargin = 2;
            this.importButton.LeftImage = null;
            this.importButton.Location = new System.Drawing.Point(185, 0);
            this.importButton.Name = "btnImport";
            this.importButton.PushStyle = true;
            this.importButton.RightImage = null;
            this.importButton.Size = new System.Drawing.Size(23, 23);
            this.importButton.TabIndex = 4;
            this.importButton.TextAlign = System.Drawing.StringAlignment.Near;
            this.importButton.TextLeftMargin = 2;
            this.importButton.TextRightMargin = 2;
            // 
            // copyThemeButton
            // 
            this.copyThemeButton.BackColor = System.Drawing.Color.Transparent;
            this.copyThemeButton.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
            this.copyThemeButton.CenterImage = null;
            this.copyThemeButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.copyThemeButton.HyperlinkStyle = false;
            this.copyThemeButton.ImageMargin = 2;
            this.copyThemeButton.LeftImage = null;
            this.copyThemeButton.Location = new System.Drawing.Point(74, 0);
            this.copyThemeButton.Name = "btnCopyTheme";
            this.copyThemeButton.PushStyle = true;
            this.copyThemeButton.RightImage = null;
            this.copyThemeButton.Size = new System.Drawing.Size(71, 23);
            this.copyThemeButton.TabIndex = 3;
            this.copyThemeButton.Text = "Copy";
            this.copyThemeButton.TextAlign = System.Drawing.StringAlignment.Near;
            this.copyThemeButton.TextLeftMargin = 2;
            this.copyThemeButton.TextRightMargin = 2;
            // 
            // exportButton
            // 
            this.exportButton.BackColor = System.Drawing.Color.Transparent;
            this.exportButton.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
            this.exportButton.CenterImage = null;
            this.exportButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.exportButton.HyperlinkStyle = false;
            this.exportButton.ImageMargin = 2;
            this.exportButton.LeftImage = null;
            this.exportButton.Location = new System.Drawing.Point(214, 0);
            this.exportButton.Name = "btnExport";
            this.exportButton.PushStyle = true;
            this.exportButton.RightImage = null;
            this.exportButton.Size = new System.Drawing.Size(23, 23);
            this.exportButton.TabIndex = 5;
            this.exportButton.TextAlign = System.Drawing.StringAlignment.Near;
            this.exportButton.TextLeftMargin = 2;
            this.exportButton.TextRightMargin = 2;
            // 
            // bottomTableLayoutPanel
            // 
            this.bottomTableLayoutPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.bottomTableLayoutPanel.ColumnCount = 5;
            this.bottomTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.bottomTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 82F));
            this.bottomTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 125F));
            this.bottomTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 82F));
            this.bottomTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.bottomTableLayoutPanel.Controls.Add(this.labelName, 0, 0);
            this.bottomTableLayoutPanel.Controls.Add(this.colorHighlightText, 3, 6);
            this.bottomTableLayoutPanel.Controls.Add(this.labelBackground, 0, 1);
            this.bottomTableLayoutPanel.Controls.Add(this.colorSelectedText, 3, 5);
            this.bottomTableLayoutPanel.Controls.Add(this.labelHighlightText, 2, 6);
            this.bottomTableLayoutPanel.Controls.Add(this.colorSubheadingText, 3, 4);
            this.bottomTableLayoutPanel.Controls.Add(this.labelWindow, 0, 2);
            this.bottomTableLayoutPanel.Controls.Add(this.colorHeadingText, 3, 3);
            this.bottomTableLayoutPanel.Controls.Add(this.colorHighlight, 1, 6);
            this.bottomTableLayoutPanel.Controls.Add(this.colorBorder, 3, 2);
            this.bottomTableLayoutPanel.Controls.Add(this.labelSelectedText, 2, 5);
            this.bottomTableLayoutPanel.Controls.Add(this.colorText, 3, 1);
            this.bottomTableLayoutPanel.Controls.Add(this.labelHeading, 0, 3);
            this.bottomTableLayoutPanel.Controls.Add(this.labelHighlight, 0, 6);
            this.bottomTableLayoutPanel.Controls.Add(this.labelSubheadingText, 2, 4);
            this.bottomTableLayoutPanel.Controls.Add(this.labelSubheading, 0, 4);
            this.bottomTableLayoutPanel.Controls.Add(this.colorSelected, 1, 5);
            this.bottomTableLayoutPanel.Controls.Add(this.labelHeadingText, 2, 3);
            this.bottomTableLayoutPanel.Controls.Add(this.labelSelected, 0, 5);
            this.bottomTableLayoutPanel.Controls.Add(this.themeNameTextBox, 1, 0);
            this.bottomTableLayoutPanel.Controls.Add(this.labelBorder, 2, 2);
            this.bottomTableLayoutPanel.Controls.Add(this.colorBackground, 1, 1);
            this.bottomTableLayoutPanel.Controls.Add(this.colorSubheading, 1, 4);
            this.bottomTableLayoutPanel.Controls.Add(this.labelText, 2, 1);
            this.bottomTableLayoutPanel.Controls.Add(this.colorWindow, 1, 2);
            this.bottomTableLayoutPanel.Controls.Add(this.colorHeading, 1, 3);
            this.bottomTableLayoutPanel.Location = new System.Drawing.Point(0, 26);
            this.bottomTableLayoutPanel.Name = "bottomTableLayoutPanel";
            this.bottomTableLayoutPanel.RowCount = 7;
            this.bottomTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.bottomTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.bottomTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.bottomTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.bottomTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.bottomTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.bottomTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.bottomTableLayoutPanel.Size = new System.Drawing.Size(396, 179);
            this.bottomTableLayoutPanel.TabIndex = 32;
            // 
            // ThemesPage
            // 
            this.Controls.Add(this.panelThemeList);
            this.Controls.Add(this.panelThemeDetail);
            this.MaximumSize = new System.Drawing.Size(500, 600);
            this.MinimumSize = new System.Drawing.Size(396, 350);
            this.Name = "ThemesPage";
            this.Size = new System.Drawing.Size(396, 350);
            this.panelThemeDetail.ResumeLayout(false);
            this.panelThemeList.ResumeLayout(false);
            this.topTableLayoutPanel.ResumeLayout(false);
            this.buttonsPanel.ResumeLayout(false);
            this.bottomTableLayoutPanel.ResumeLayout(false);
            this.bottomTableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label labelName;
        private DravoVanSoftware.Common.Visuals.ActionBanner themeDetailsBanner;
        private DravoVanSoftware.Common.Visuals.TreeList themesTreeList;
        private System.Windows.Forms.Panel panelThemeDetail;
        private DravoVanSoftware.Common.Visuals.Button resetThemeButton;
        private DravoVanSoftware.Common.Visuals.TextBox themeNameTextBox;
        private System.Windows.Forms.Panel panelThemeList;
        private System.Windows.Forms.Label labelSelectTheme;
        private DravoVanSoftware.Common.Visuals.ColorSelector colorHeadingText;
        private System.Windows.Forms.Label labelHeadingText;
        private DravoVanSoftware.Common.Visuals.ColorSelector colorHeading;
        private System.Windows.Forms.Label labelHeading;
        private DravoVanSoftware.Common.Visuals.ColorSelector colorBorder;
        private System.Windows.Forms.Label labelBorder;
        private DravoVanSoftware.Common.Visuals.ColorSelector colorWindow;
        private System.Windows.Forms.Label labelWindow;
        private DravoVanSoftware.Common.Visuals.ColorSelector colorText;
        private System.Windows.Forms.Label labelText;
        private DravoVanSoftware.Common.Visuals.ColorSelector colorBackground;
        private System.Windows.Forms.Label labelBackground;
        private DravoVanSoftware.Common.Visuals.ColorSelector colorSubheadingText;
        private System.Windows.Forms.Label labelSubheadingText;
        private DravoVanSoftware.Common.Visuals.ColorSelector colorSubheading;
        private System.Windows.Forms.Label labelSubheading;
        private DravoVanSoftware.Common.Visuals.ColorSelector colorHighlightText;
        private System.Windows.Forms.Label labelHighlightText;
        private DravoVanSoftware.Common.Visuals.ColorSelector colorHighlight;
        private System.Windows.Forms.Label labelHighlight;
        private DravoVanSoftware.Common.Visuals.ColorSelector colorSelectedText;
        private System.Windows.Forms.Label labelSelectedText;
        private DravoVanSoftware.Common.Visuals.ColorSelector colorSelected;
        private System.Windows.Forms.Label labelSelected;
        private DravoVanSoftware.Common.Visuals.Button copyThemeButton;
        private DravoVanSoftware.Common.Visuals.Button importButton;
        private DravoVanSoftware.Common.Visuals.Button exportButton;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.TableLayoutPanel topTableLayoutPanel;
        private System.Windows.Forms.Panel buttonsPanel;
        private System.Windows.Forms.TableLayoutPanel bottomTableLayoutPanel;
    }
}
