namespace DravoVanSoftware.SportTracks.UI.Forms.Import
{
    partial class Page_ReviewItemDetails
    {
        private System.ComponentModel.IContainer components = null;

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
            this.labelImportAction = new System.Windows.Forms.Label();
            this.bannerItem = new DravoVanSoftware.Common.Visuals.ActionBanner();
            this.treeItems = new DravoVanSoftware.Common.Visuals.TreeList();
            this.panelActionDetail = new System.Windows.Forms.Panel();
            this.panelActionUpdateExistingActivity = new System.Windows.Forms.Panel();
            this.tableLayoutPanelUpdateMain = new System.Windows.Forms.TableLayoutPanel();
            this.radioAdjustStartTimesNo = new System.Windows.Forms.RadioButton();
            this.warnPower = new System.Windows.Forms.PictureBox();
            this.radioAdjustStartTimesYes = new System.Windows.Forms.RadioButton();
            this.labelActivityToUpdate = new System.Windows.Forms.Label();
            this.labelAdjustTrackStartTimes = new System.Windows.Forms.Label();
            this.warnDistance = new System.Windows.Forms.PictureBox();
            this.warnCadence = new System.Windows.Forms.PictureBox();
            this.txtActivityToUpdate = new DravoVanSoftware.Common.Visuals.TextBox();
            this.chkUpdatePower = new System.Windows.Forms.CheckBox();
            this.warnHRM = new System.Windows.Forms.PictureBox();
            this.warnElevation = new System.Windows.Forms.PictureBox();
            this.labelInformationToUpdate = new System.Windows.Forms.Label();
            this.chkUpdateDistance = new System.Windows.Forms.CheckBox();
            this.chkUpdateGPS = new System.Windows.Forms.CheckBox();
            this.warnGPS = new System.Windows.Forms.PictureBox();
            this.chkUpdateCadence = new System.Windows.Forms.CheckBox();
            this.chkUpdateHRM = new System.Windows.Forms.CheckBox();
            this.chkUpdateElevation = new System.Windows.Forms.CheckBox();
            this.chkUpdateTemperature = new System.Windows.Forms.CheckBox();
            this.warnTemperature = new System.Windows.Forms.PictureBox();
            this.panelActionCreateNewActivity = new System.Windows.Forms.Panel();
            this.tableLayoutPanelCreateMain = new System.Windows.Forms.TableLayoutPanel();
            this.selectorEquipment = new DravoVanSoftware.SportTracks.UI.Controls.EquipmentSelector();
            this.txtDateTime = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelEquipment = new System.Windows.Forms.Label();
            this.btnSelectDate = new DravoVanSoftware.Common.Visuals.Button();
            this.txtNotes = new DravoVanSoftware.Common.Visuals.TextBox();
            this.txtWeatherConditions = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelNotes = new System.Windows.Forms.Label();
            this.labelDate = new System.Windows.Forms.Label();
            this.btnWeatherConditions = new DravoVanSoftware.Common.Visuals.Button();
            this.txtWeatherTemperature = new DravoVanSoftware.Common.Visuals.TextBox();
            this.txtDateDate = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelLocation = new System.Windows.Forms.Label();
            this.labelWeather = new System.Windows.Forms.Label();
            this.txtLocation = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelCategory = new System.Windows.Forms.Label();
            this.txtCategory = new DravoVanSoftware.Common.Visuals.TextBox();
            this.txtName = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelName = new System.Windows.Forms.Label();
            this.radioCreateNew = new System.Windows.Forms.RadioButton();
            this.radioUpdateExisting = new System.Windows.Forms.RadioButton();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.tableLayoutPanelAction = new System.Windows.Forms.TableLayoutPanel();
            this.chkUpdateRunningDynamics = new System.Windows.Forms.CheckBox();
            this.warnRunningDynamics = new System.Windows.Forms.PictureBox();
            this.panelActionDetail.SuspendLayout();
            this.panelActionUpdateExistingActivity.SuspendLayout();
            this.tableLayoutPanelUpdateMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.warnPower)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.warnDistance)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.warnCadence)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.warnHRM)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.warnElevation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.warnGPS)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.warnTemperature)).BeginInit();
            this.panelActionCreateNewActivity.SuspendLayout();
            this.tableLayoutPanelCreateMain.SuspendLayout();
            this.tableLayoutPanelAction.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.warnRunningDynamics)).BeginInit();
            this.SuspendLayout();
            // 
            // labelImportAction
            // 
            this.labelImportAction.AutoSize = true;
            this.labelImportAction.Location = new System.Drawing.Point(0, 3);
            this.labelImportAction.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.labelImportAction.Name = "labelImportAction";
            this.labelImportAction.Size = new System.Drawing.Size(71, 13);
            this.labelImportAction.TabIndex = 2;
            this.labelImportAction.Text = "Import action:";
            // 
            // bannerItem
            // 
            this.bannerItem.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.bannerItem.BackColor = System.Drawing.Color.Transparent;
            this.bannerItem.HasMenuButton = false;
            this.bannerItem.Location = new System.Drawing.Point(0, 210);
            this.bannerItem.Name = "bannerItem";
            this.bannerItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.bannerItem.Size = new System.Drawing.Size(922, 22);
            this.bannerItem.Style = DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle.Header2;
            this.bannerItem.TabIndex = 1;
            this.bannerItem.UseStyleFont = true;
            // 
            // treeItems
            // 
            this.treeItems.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeItems.BackColor = System.Drawing.Color.Transparent;
            this.treeItems.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.SmallRoundShadow;
            this.treeItems.CheckBoxes = false;
            this.treeItems.DefaultIndent = 15;
            this.treeItems.DefaultRowHeight = -1;
            this.treeItems.HeaderRowHeight = 21;
            this.treeItems.Location = new System.Drawing.Point(0, 1);
            this.treeItems.MultiSelect = false;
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
            this.treeItems.Size = new System.Drawing.Size(922, 205);
            this.treeItems.TabIndex = 0;
            // 
            // panelActionDetail
            // 
            this.panelActionDetail.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelActionDetail.Controls.Add(this.panelActionUpdateExistingActivity);
            this.panelActionDetail.Controls.Add(this.panelActionCreateNewActivity);
            this.panelActionDetail.Location = new System.Drawing.Point(0, 267);
            this.panelActionDetail.Margin = new System.Windows.Forms.Padding(0);
            this.panelActionDetail.Name = "panelActionDetail";
            this.panelActionDetail.Size = new System.Drawing.Size(922, 143);
            this.panelActionDetail.TabIndex = 4;
            // 
            // panelActionUpdateExistingActivity
            // 
            this.panelActionUpdateExistingActivity.Controls.Add(this.tableLayoutPanelUpdateMain);
            this.panelActionUpdateExistingActivity.Location = new System.Drawing.Point(440, 0);
            this.panelActionUpdateExistingActivity.Name = "panelActionUpdateExistingActivity";
            this.panelActionUpdateExistingActivity.Size = new System.Drawing.Size(623, 142);
            this.panelActionUpdateExistingActivity.TabIndex = 1;
            // 
            // tableLayoutPanelUpdateMain
            // 
            this.tableLayoutPanelUpdateMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelUpdateMain.ColumnCount = 7;
            this.tableLayoutPanelUpdateMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 151F));
            this.tableLayoutPanelUpdateMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 64F));
            this.tableLayoutPanelUpdateMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 73F));
            this.tableLayoutPanelUpdateMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 36F));
            this.tableLayoutPanelUpdateMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 44F));
            this.tableLayoutPanelUpdateMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 76F));
            this.tableLayoutPanelUpdateMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 154F));
            this.tableLayoutPanelUpdateMain.Controls.Add(this.radioAdjustStartTimesNo, 2, 5);
            this.tableLayoutPanelUpdateMain.Controls.Add(this.warnPower, 6, 3);
            this.tableLayoutPanelUpdateMain.Controls.Add(this.radioAdjustStartTimesYes, 1, 5);
            this.tableLayoutPanelUpdateMain.Controls.Add(this.labelActivityToUpdate, 0, 0);
            this.tableLayoutPanelUpdateMain.Controls.Add(this.labelAdjustTrackStartTimes, 0, 5);
            this.tableLayoutPanelUpdateMain.Controls.Add(this.warnDistance, 3, 3);
            this.tableLayoutPanelUpdateMain.Controls.Add(this.warnCadence, 6, 2);
            this.tableLayoutPanelUpdateMain.Controls.Add(this.txtActivityToUpdate, 1, 0);
            this.tableLayoutPanelUpdateMain.Controls.Add(this.chkUpdatePower, 4, 3);
            this.tableLayoutPanelUpdateMain.Controls.Add(this.warnHRM, 6, 1);
            this.tableLayoutPanelUpdateMain.Controls.Add(this.warnElevation, 3, 2);
            this.tableLayoutPanelUpdateMain.Controls.Add(this.labelInformationToUpdate, 0, 1);
            this.tableLayoutPanelUpdateMain.Controls.Add(this.chkUpdateDistance, 1, 3);
            this.tableLayoutPanelUpdateMain.Controls.Add(this.chkUpdateGPS, 1, 1);
            this.tableLayoutPanelUpdateMain.Controls.Add(this.warnGPS, 3, 1);
            this.tableLayoutPanelUpdateMain.Controls.Add(this.chkUpdateCadence, 4, 2);
            this.tableLayoutPanelUpdateMain.Controls.Add(this.chkUpdateHRM, 4, 1);
            this.tableLayoutPanelUpdateMain.Controls.Add(this.chkUpdateElevation, 1, 2);
            this.tableLayoutPanelUpdateMain.Controls.Add(this.chkUpdateTemperature, 4, 4);
            this.tableLayoutPanelUpdateMain.Controls.Add(this.warnTemperature, 6, 4);
            this.tableLayoutPanelUpdateMain.Controls.Add(this.chkUpdateRunningDynamics, 1, 4);
            this.tableLayoutPanelUpdateMain.Controls.Add(this.warnRunningDynamics, 3, 4);
            this.tableLayoutPanelUpdateMain.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelUpdateMain.Name = "tableLayoutPanelUpdateMain";
            this.tableLayoutPanelUpdateMain.RowCount = 6;
            this.tableLayoutPanelUpdateMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tableLayoutPanelUpdateMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            this.tableLayoutPanelUpdateMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            this.tableLayoutPanelUpdateMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            this.tableLayoutPanelUpdateMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tableLayoutPanelUpdateMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tableLayoutPanelUpdateMain.Size = new System.Drawing.Size(623, 142);
            this.tableLayoutPanelUpdateMain.TabIndex = 6;
            // 
            // radioAdjustStartTimesNo
            // 
            this.radioAdjustStartTimesNo.AutoSize = true;
            this.radioAdjustStartTimesNo.Location = new System.Drawing.Point(215, 115);
            this.radioAdjustStartTimesNo.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.radioAdjustStartTimesNo.Name = "radioAdjustStartTimesNo";
            this.radioAdjustStartTimesNo.Size = new System.Drawing.Size(39, 17);
            this.radioAdjustStartTimesNo.TabIndex = 34;
            this.radioAdjustStartTimesNo.TabStop = true;
            this.radioAdjustStartTimesNo.Text = "No";
            this.radioAdjustStartTimesNo.UseVisualStyleBackColor = true;
            // 
            // warnPower
            // 
            this.warnPower.BackColor = System.Drawing.Color.Transparent;
            this.warnPower.Location = new System.Drawing.Point(444, 69);
            this.warnPower.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.warnPower.Name = "warnPower";
            this.warnPower.Size = new System.Drawing.Size(16, 16);
            this.warnPower.TabIndex = 40;
            this.warnPower.TabStop = false;
            this.toolTip.SetToolTip(this.warnPower, "Existing data will be replaced.");
            this.warnPower.Visible = false;
            // 
            // radioAdjustStartTimesYes
            // 
            this.radioAdjustStartTimesYes.AutoSize = true;
            this.radioAdjustStartTimesYes.Location = new System.Drawing.Point(151, 115);
            this.radioAdjustStartTimesYes.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.radioAdjustStartTimesYes.Name = "radioAdjustStartTimesYes";
            this.radioAdjustStartTimesYes.Size = new System.Drawing.Size(43, 17);
            this.radioAdjustStartTimesYes.TabIndex = 33;
            this.radioAdjustStartTimesYes.TabStop = true;
            this.radioAdjustStartTimesYes.Text = "Yes";
            this.radioAdjustStartTimesYes.UseVisualStyleBackColor = true;
            // 
            // labelActivityToUpdate
            // 
            this.labelActivityToUpdate.Location = new System.Drawing.Point(0, 3);
            this.labelActivityToUpdate.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.labelActivityToUpdate.Name = "labelActivityToUpdate";
            this.labelActivityToUpdate.Size = new System.Drawing.Size(146, 17);
            this.labelActivityToUpdate.TabIndex = 23;
            this.labelActivityToUpdate.Text = "Activity to update:";
            // 
            // labelAdjustTrackStartTimes
            // 
            this.labelAdjustTrackStartTimes.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelAdjustTrackStartTimes.Location = new System.Drawing.Point(0, 117);
            this.labelAdjustTrackStartTimes.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.labelAdjustTrackStartTimes.Name = "labelAdjustTrackStartTimes";
            this.labelAdjustTrackStartTimes.Size = new System.Drawing.Size(151, 17);
            this.labelAdjustTrackStartTimes.TabIndex = 32;
            this.labelAdjustTrackStartTimes.Text = "Adjust data start times:";
            // 
            // warnDistance
            // 
            this.warnDistance.BackColor = System.Drawing.Color.Transparent;
            this.warnDistance.Location = new System.Drawing.Point(288, 69);
            this.warnDistance.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.warnDistance.Name = "warnDistance";
            this.warnDistance.Size = new System.Drawing.Size(16, 16);
            this.warnDistance.TabIndex = 37;
            this.warnDistance.TabStop = false;
            this.toolTip.SetToolTip(this.warnDistance, "Existing data will be replaced.");
            this.warnDistance.Visible = false;
            // 
            // warnCadence
            // 
            this.warnCadence.BackColor = System.Drawing.Color.Transparent;
            this.warnCadence.Location = new System.Drawing.Point(444, 47);
            this.warnCadence.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.warnCadence.Name = "warnCadence";
            this.warnCadence.Size = new System.Drawing.Size(16, 16);
            this.warnCadence.TabIndex = 39;
            this.warnCadence.TabStop = false;
            this.toolTip.SetToolTip(this.warnCadence, "Existing data will be replaced.");
            this.warnCadence.Visible = false;
            // 
            // txtActivityToUpdate
            // 
            this.txtActivityToUpdate.AcceptsReturn = false;
            this.txtActivityToUpdate.AcceptsTab = false;
            this.txtActivityToUpdate.BackColor = System.Drawing.Color.White;
            this.txtActivityToUpdate.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtActivityToUpdate.ButtonImage = DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.tableLayoutPanelUpdateMain.SetColumnSpan(this.txtActivityToUpdate, 4);
            this.txtActivityToUpdate.Location = new System.Drawing.Point(151, 0);
            this.txtActivityToUpdate.Margin = new System.Windows.Forms.Padding(0);
            this.txtActivityToUpdate.MaxLength = 32767;
            this.txtActivityToUpdate.Multiline = false;
            this.txtActivityToUpdate.Name = "txtActivityToUpdate";
            this.txtActivityToUpdate.ReadOnly = true;
            this.txtActivityToUpdate.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtActivityToUpdate.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtActivityToUpdate.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtActivityToUpdate.Size = new System.Drawing.Size(211, 19);
            this.txtActivityToUpdate.TabIndex = 24;
            this.txtActivityToUpdate.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // chkUpdatePower
            // 
            this.chkUpdatePower.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelUpdateMain.SetColumnSpan(this.chkUpdatePower, 2);
            this.chkUpdatePower.Location = new System.Drawing.Point(324, 69);
            this.chkUpdatePower.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.chkUpdatePower.Name = "chkUpdatePower";
            this.chkUpdatePower.Size = new System.Drawing.Size(120, 20);
            this.chkUpdatePower.TabIndex = 31;
            this.chkUpdatePower.Text = "Power";
            this.chkUpdatePower.UseMnemonic = false;
            this.chkUpdatePower.UseVisualStyleBackColor = true;
            // 
            // warnHRM
            // 
            this.warnHRM.BackColor = System.Drawing.Color.Transparent;
            this.warnHRM.Location = new System.Drawing.Point(444, 25);
            this.warnHRM.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.warnHRM.Name = "warnHRM";
            this.warnHRM.Size = new System.Drawing.Size(16, 16);
            this.warnHRM.TabIndex = 38;
            this.warnHRM.TabStop = false;
            this.toolTip.SetToolTip(this.warnHRM, "Existing data will be replaced.");
            this.warnHRM.Visible = false;
            // 
            // warnElevation
            // 
            this.warnElevation.BackColor = System.Drawing.Color.Transparent;
            this.warnElevation.Location = new System.Drawing.Point(288, 47);
            this.warnElevation.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.warnElevation.Name = "warnElevation";
            this.warnElevation.Size = new System.Drawing.Size(16, 16);
            this.warnElevation.TabIndex = 36;
            this.warnElevation.TabStop = false;
            this.toolTip.SetToolTip(this.warnElevation, "Existing data will be replaced.");
            this.warnElevation.Visible = false;
            // 
            // labelInformationToUpdate
            // 
            this.labelInformationToUpdate.Location = new System.Drawing.Point(0, 27);
            this.labelInformationToUpdate.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.labelInformationToUpdate.Name = "labelInformationToUpdate";
            this.labelInformationToUpdate.Size = new System.Drawing.Size(146, 17);
            this.labelInformationToUpdate.TabIndex = 25;
            this.labelInformationToUpdate.Text = "Add/update data:";
            // 
            // chkUpdateDistance
            // 
            this.chkUpdateDistance.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelUpdateMain.SetColumnSpan(this.chkUpdateDistance, 2);
            this.chkUpdateDistance.Location = new System.Drawing.Point(151, 69);
            this.chkUpdateDistance.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.chkUpdateDistance.Name = "chkUpdateDistance";
            this.chkUpdateDistance.Size = new System.Drawing.Size(137, 20);
            this.chkUpdateDistance.TabIndex = 28;
            this.chkUpdateDistance.Text = "Speed & distance";
            this.chkUpdateDistance.UseMnemonic = false;
            this.chkUpdateDistance.UseVisualStyleBackColor = true;
            // 
            // chkUpdateGPS
            // 
            this.chkUpdateGPS.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelUpdateMain.SetColumnSpan(this.chkUpdateGPS, 2);
            this.chkUpdateGPS.Location = new System.Drawing.Point(151, 25);
            this.chkUpdateGPS.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.chkUpdateGPS.Name = "chkUpdateGPS";
            this.chkUpdateGPS.Size = new System.Drawing.Size(137, 20);
            this.chkUpdateGPS.TabIndex = 26;
            this.chkUpdateGPS.Text = "GPS";
            this.chkUpdateGPS.UseMnemonic = false;
            this.chkUpdateGPS.UseVisualStyleBackColor = true;
            // 
            // warnGPS
            // 
            this.warnGPS.BackColor = System.Drawing.Color.Transparent;
            this.warnGPS.Location = new System.Drawing.Point(288, 25);
            this.warnGPS.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.warnGPS.Name = "warnGPS";
            this.warnGPS.Size = new System.Drawing.Size(16, 16);
            this.warnGPS.TabIndex = 35;
            this.warnGPS.TabStop = false;
            this.toolTip.SetToolTip(this.warnGPS, "Existing data will be replaced.");
            this.warnGPS.Visible = false;
            // 
            // chkUpdateCadence
            // 
            this.chkUpdateCadence.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelUpdateMain.SetColumnSpan(this.chkUpdateCadence, 2);
            this.chkUpdateCadence.Location = new System.Drawing.Point(324, 47);
            this.chkUpdateCadence.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.chkUpdateCadence.Name = "chkUpdateCadence";
            this.chkUpdateCadence.Size = new System.Drawing.Size(120, 20);
            this.chkUpdateCadence.TabIndex = 30;
            this.chkUpdateCadence.Text = "Cadence";
            this.chkUpdateCadence.UseMnemonic = false;
            this.chkUpdateCadence.UseVisualStyleBackColor = true;
            // 
            // chkUpdateHRM
            // 
            this.chkUpdateHRM.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelUpdateMain.SetColumnSpan(this.chkUpdateHRM, 2);
            this.chkUpdateHRM.Location = new System.Drawing.Point(324, 25);
            this.chkUpdateHRM.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.chkUpdateHRM.Name = "chkUpdateHRM";
            this.chkUpdateHRM.Size = new System.Drawing.Size(120, 20);
            this.chkUpdateHRM.TabIndex = 29;
            this.chkUpdateHRM.Text = "Heart rate";
            this.chkUpdateHRM.UseMnemonic = false;
            this.chkUpdateHRM.UseVisualStyleBackColor = true;
            // 
            // chkUpdateElevation
            // 
            this.chkUpdateElevation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelUpdateMain.SetColumnSpan(this.chkUpdateElevation, 2);
            this.chkUpdateElevation.Location = new System.Drawing.Point(151, 47);
            this.chkUpdateElevation.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.chkUpdateElevation.Name = "chkUpdateElevation";
            this.chkUpdateElevation.Size = new System.Drawing.Size(137, 20);
            this.chkUpdateElevation.TabIndex = 27;
            this.chkUpdateElevation.Text = "Elevation";
            this.chkUpdateElevation.UseMnemonic = false;
            this.chkUpdateElevation.UseVisualStyleBackColor = true;
            // 
            // chkUpdateTemperature
            // 
            this.chkUpdateTemperature.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelUpdateMain.SetColumnSpan(this.chkUpdateTemperature, 2);
            this.chkUpdateTemperature.Location = new System.Drawing.Point(324, 91);
            this.chkUpdateTemperature.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.chkUpdateTemperature.Name = "chkUpdateTemperature";
            this.chkUpdateTemperature.Size = new System.Drawing.Size(120, 20);
            this.chkUpdateTemperature.TabIndex = 33;
            this.chkUpdateTemperature.Text = "Temperature";
            this.chkUpdateTemperature.UseMnemonic = false;
            this.chkUpdateTemperature.UseVisualStyleBackColor = true;
            // 
            // warnTemperature
            // 
            this.warnTemperature.BackColor = System.Drawing.Color.Transparent;
            this.warnTemperature.Location = new System.Drawing.Point(444, 91);
            this.warnTemperature.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.warnTemperature.Name = "warnTemperature";
            this.warnTemperature.Size = new System.Drawing.Size(16, 16);
            this.warnTemperature.TabIndex = 42;
            this.warnTemperature.TabStop = false;
            this.toolTip.SetToolTip(this.warnTemperature, "Existing data will be replaced.");
            this.warnTemperature.Visible = false;
            // 
            // panelActionCreateNewActivity
            // 
            this.panelActionCreateNewActivity.Controls.Add(this.tableLayoutPanelCreateMain);
            this.panelActionCreateNewActivity.Location = new System.Drawing.Point(0, 0);
            this.panelActionCreateNewActivity.Name = "panelActionCreateNewActivity";
            this.panelActionCreateNewActivity.Size = new System.Drawing.Size(434, 142);
            this.panelActionCreateNewActivity.TabIndex = 0;
            this.panelActionCreateNewActivity.Visible = false;
            // 
            // tableLayoutPanelCreateMain
            // 
            this.tableLayoutPanelCreateMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelCreateMain.ColumnCount = 8;
            this.tableLayoutPanelCreateMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.tableLayoutPanelCreateMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 64F));
            this.tableLayoutPanelCreateMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 19F));
            this.tableLayoutPanelCreateMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.tableLayoutPanelCreateMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanelCreateMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 108F));
            this.tableLayoutPanelCreateMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 86F));
            this.tableLayoutPanelCreateMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelCreateMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanelCreateMain.Controls.Add(this.selectorEquipment, 1, 3);
            this.tableLayoutPanelCreateMain.Controls.Add(this.txtDateTime, 5, 0);
            this.tableLayoutPanelCreateMain.Controls.Add(this.labelEquipment, 0, 3);
            this.tableLayoutPanelCreateMain.Controls.Add(this.btnSelectDate, 3, 0);
            this.tableLayoutPanelCreateMain.Controls.Add(this.txtNotes, 7, 2);
            this.tableLayoutPanelCreateMain.Controls.Add(this.txtWeatherConditions, 3, 2);
            this.tableLayoutPanelCreateMain.Controls.Add(this.labelNotes, 6, 2);
            this.tableLayoutPanelCreateMain.Controls.Add(this.labelDate, 0, 0);
            this.tableLayoutPanelCreateMain.Controls.Add(this.btnWeatherConditions, 2, 2);
            this.tableLayoutPanelCreateMain.Controls.Add(this.txtWeatherTemperature, 1, 2);
            this.tableLayoutPanelCreateMain.Controls.Add(this.txtDateDate, 1, 0);
            this.tableLayoutPanelCreateMain.Controls.Add(this.labelLocation, 6, 0);
            this.tableLayoutPanelCreateMain.Controls.Add(this.labelWeather, 0, 2);
            this.tableLayoutPanelCreateMain.Controls.Add(this.txtLocation, 7, 0);
            this.tableLayoutPanelCreateMain.Controls.Add(this.labelCategory, 0, 1);
            this.tableLayoutPanelCreateMain.Controls.Add(this.txtCategory, 1, 1);
            this.tableLayoutPanelCreateMain.Controls.Add(this.txtName, 7, 1);
            this.tableLayoutPanelCreateMain.Controls.Add(this.labelName, 6, 1);
            this.tableLayoutPanelCreateMain.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelCreateMain.Name = "tableLayoutPanelCreateMain";
            this.tableLayoutPanelCreateMain.RowCount = 4;
            this.tableLayoutPanelCreateMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tableLayoutPanelCreateMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tableLayoutPanelCreateMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tableLayoutPanelCreateMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 48F));
            this.tableLayoutPanelCreateMain.Size = new System.Drawing.Size(434, 142);
            this.tableLayoutPanelCreateMain.TabIndex = 6;
            // 
            // selectorEquipment
            // 
            this.selectorEquipment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.selectorEquipment.BackColor = System.Drawing.Color.Transparent;
            this.selectorEquipment.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.selectorEquipment.ButtonImage = null;
            this.tableLayoutPanelCreateMain.SetColumnSpan(this.selectorEquipment, 5);
            this.selectorEquipment.Location = new System.Drawing.Point(90, 72);
            this.selectorEquipment.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
            this.selectorEquipment.Name = "selectorEquipment";
            this.selectorEquipment.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.selectorEquipment.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.selectorEquipment.Size = new System.Drawing.Size(208, 48);
            this.selectorEquipment.TabIndex = 16;
            // 
            // txtDateTime
            // 
            this.txtDateTime.AcceptsReturn = false;
            this.txtDateTime.AcceptsTab = false;
            this.txtDateTime.BackColor = System.Drawing.Color.White;
            this.txtDateTime.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtDateTime.ButtonImage = null;
            this.txtDateTime.Location = new System.Drawing.Point(198, 0);
            this.txtDateTime.Margin = new System.Windows.Forms.Padding(0);
            this.txtDateTime.MaxLength = 32767;
            this.txtDateTime.Multiline = false;
            this.txtDateTime.Name = "txtDateTime";
            this.txtDateTime.ReadOnly = false;
            this.txtDateTime.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtDateTime.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtDateTime.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtDateTime.Size = new System.Drawing.Size(65, 19);
            this.txtDateTime.TabIndex = 8;
            this.txtDateTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // labelEquipment
            // 
            this.labelEquipment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelEquipment.Location = new System.Drawing.Point(0, 75);
            this.labelEquipment.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.labelEquipment.Name = "labelEquipment";
            this.labelEquipment.Size = new System.Drawing.Size(90, 14);
            this.labelEquipment.TabIndex = 15;
            this.labelEquipment.Text = "Equipment:";
            // 
            // btnSelectDate
            // 
            this.btnSelectDate.BackColor = System.Drawing.Color.Transparent;
            this.btnSelectDate.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.btnSelectDate.CenterImage = null;
            this.tableLayoutPanelCreateMain.SetColumnSpan(this.btnSelectDate, 2);
            this.btnSelectDate.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnSelectDate.HyperlinkStyle = false;
            this.btnSelectDate.ImageMargin = 2;
            this.btnSelectDate.LeftImage = null;
            this.btnSelectDate.Location = new System.Drawing.Point(173, 0);
            this.btnSelectDate.Margin = new System.Windows.Forms.Padding(0);
            this.btnSelectDate.Name = "btnSelectDate";
            this.btnSelectDate.PushStyle = true;
            this.btnSelectDate.RightImage = null;
            this.btnSelectDate.Size = new System.Drawing.Size(20, 20);
            this.btnSelectDate.TabIndex = 7;
            this.btnSelectDate.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnSelectDate.TextLeftMargin = 2;
            this.btnSelectDate.TextRightMargin = 2;
            // 
            // txtNotes
            // 
            this.txtNotes.AcceptsReturn = true;
            this.txtNotes.AcceptsTab = false;
            this.txtNotes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtNotes.BackColor = System.Drawing.Color.White;
            this.txtNotes.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtNotes.ButtonImage = null;
            this.txtNotes.Location = new System.Drawing.Point(392, 48);
            this.txtNotes.Margin = new System.Windows.Forms.Padding(0);
            this.txtNotes.MaxLength = 32767;
            this.txtNotes.Multiline = true;
            this.txtNotes.Name = "txtNotes";
            this.txtNotes.ReadOnly = false;
            this.txtNotes.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtNotes.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtNotes.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.tableLayoutPanelCreateMain.SetRowSpan(this.txtNotes, 2);
            this.txtNotes.Size = new System.Drawing.Size(42, 94);
            this.txtNotes.TabIndex = 22;
            this.txtNotes.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // txtWeatherConditions
            // 
            this.txtWeatherConditions.AcceptsReturn = false;
            this.txtWeatherConditions.AcceptsTab = false;
            this.txtWeatherConditions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtWeatherConditions.BackColor = System.Drawing.Color.White;
            this.txtWeatherConditions.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtWeatherConditions.ButtonImage = null;
            this.tableLayoutPanelCreateMain.SetColumnSpan(this.txtWeatherConditions, 3);
            this.txtWeatherConditions.Location = new System.Drawing.Point(173, 48);
            this.txtWeatherConditions.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
            this.txtWeatherConditions.MaxLength = 32767;
            this.txtWeatherConditions.Multiline = false;
            this.txtWeatherConditions.Name = "txtWeatherConditions";
            this.txtWeatherConditions.ReadOnly = false;
            this.txtWeatherConditions.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtWeatherConditions.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtWeatherConditions.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtWeatherConditions.Size = new System.Drawing.Size(125, 19);
            this.txtWeatherConditions.TabIndex = 14;
            this.txtWeatherConditions.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // labelNotes
            // 
            this.labelNotes.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelNotes.Location = new System.Drawing.Point(306, 51);
            this.labelNotes.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.labelNotes.Name = "labelNotes";
            this.labelNotes.Size = new System.Drawing.Size(86, 14);
            this.labelNotes.TabIndex = 21;
            this.labelNotes.Text = "Notes:";
            // 
            // labelDate
            // 
            this.labelDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelDate.Location = new System.Drawing.Point(0, 3);
            this.labelDate.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.labelDate.Name = "labelDate";
            this.labelDate.Size = new System.Drawing.Size(90, 14);
            this.labelDate.TabIndex = 5;
            this.labelDate.Text = "Date:";
            // 
            // btnWeatherConditions
            // 
            this.btnWeatherConditions.BackColor = System.Drawing.Color.Transparent;
            this.btnWeatherConditions.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.btnWeatherConditions.CenterImage = DravoVanSoftware.SportTracks.Properties.Resources.Image_16_Weather_Unspecified;
            this.btnWeatherConditions.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnWeatherConditions.HyperlinkStyle = false;
            this.btnWeatherConditions.ImageMargin = 2;
            this.btnWeatherConditions.LeftImage = null;
            this.btnWeatherConditions.Location = new System.Drawing.Point(154, 48);
            this.btnWeatherConditions.Margin = new System.Windows.Forms.Padding(0);
            this.btnWeatherConditions.Name = "btnWeatherConditions";
            this.btnWeatherConditions.PushStyle = true;
            this.btnWeatherConditions.RightImage = null;
            this.btnWeatherConditions.Size = new System.Drawing.Size(19, 20);
            this.btnWeatherConditions.TabIndex = 13;
            this.btnWeatherConditions.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnWeatherConditions.TextLeftMargin = 2;
            this.btnWeatherConditions.TextRightMargin = 2;
            // 
            // txtWeatherTemperature
            // 
            this.txtWeatherTemperature.AcceptsReturn = false;
            this.txtWeatherTemperature.AcceptsTab = false;
            this.txtWeatherTemperature.BackColor = System.Drawing.Color.White;
            this.txtWeatherTemperature.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtWeatherTemperature.ButtonImage = null;
            this.txtWeatherTemperature.Location = new System.Drawing.Point(90, 48);
            this.txtWeatherTemperature.Margin = new System.Windows.Forms.Padding(0);
            this.txtWeatherTemperature.MaxLength = 32767;
            this.txtWeatherTemperature.Multiline = false;
            this.txtWeatherTemperature.Name = "txtWeatherTemperature";
            this.txtWeatherTemperature.ReadOnly = false;
            this.txtWeatherTemperature.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtWeatherTemperature.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtWeatherTemperature.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtWeatherTemperature.Size = new System.Drawing.Size(60, 19);
            this.txtWeatherTemperature.TabIndex = 12;
            this.txtWeatherTemperature.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // txtDateDate
            // 
            this.txtDateDate.AcceptsReturn = false;
            this.txtDateDate.AcceptsTab = false;
            this.txtDateDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDateDate.BackColor = System.Drawing.Color.White;
            this.txtDateDate.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtDateDate.ButtonImage = null;
            this.tableLayoutPanelCreateMain.SetColumnSpan(this.txtDateDate, 2);
            this.txtDateDate.Location = new System.Drawing.Point(90, 0);
            this.txtDateDate.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.txtDateDate.MaxLength = 32767;
            this.txtDateDate.Multiline = false;
            this.txtDateDate.Name = "txtDateDate";
            this.txtDateDate.ReadOnly = false;
            this.txtDateDate.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtDateDate.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtDateDate.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtDateDate.Size = new System.Drawing.Size(80, 19);
            this.txtDateDate.TabIndex = 6;
            this.txtDateDate.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // labelLocation
            // 
            this.labelLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelLocation.Location = new System.Drawing.Point(306, 3);
            this.labelLocation.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.labelLocation.Name = "labelLocation";
            this.labelLocation.Size = new System.Drawing.Size(86, 14);
            this.labelLocation.TabIndex = 17;
            this.labelLocation.Text = "Location:";
            // 
            // labelWeather
            // 
            this.labelWeather.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelWeather.Location = new System.Drawing.Point(0, 51);
            this.labelWeather.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.labelWeather.Name = "labelWeather";
            this.labelWeather.Size = new System.Drawing.Size(90, 14);
            this.labelWeather.TabIndex = 11;
            this.labelWeather.Text = "Weather:";
            // 
            // txtLocation
            // 
            this.txtLocation.AcceptsReturn = false;
            this.txtLocation.AcceptsTab = false;
            this.txtLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLocation.BackColor = System.Drawing.Color.White;
            this.txtLocation.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtLocation.ButtonImage = DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.txtLocation.Location = new System.Drawing.Point(392, 0);
            this.txtLocation.Margin = new System.Windows.Forms.Padding(0);
            this.txtLocation.MaxLength = 32767;
            this.txtLocation.Multiline = false;
            this.txtLocation.Name = "txtLocation";
            this.txtLocation.ReadOnly = false;
            this.txtLocation.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtLocation.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtLocation.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtLocation.Size = new System.Drawing.Size(42, 19);
            this.txtLocation.TabIndex = 18;
            this.txtLocation.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // labelCategory
            // 
            this.labelCategory.Location = new System.Drawing.Point(0, 27);
            this.labelCategory.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.labelCategory.Name = "labelCategory";
            this.labelCategory.Size = new System.Drawing.Size(87, 14);
            this.labelCategory.TabIndex = 9;
            this.labelCategory.Text = "Category:";
            // 
            // txtCategory
            // 
            this.txtCategory.AcceptsReturn = false;
            this.txtCategory.AcceptsTab = false;
            this.txtCategory.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCategory.BackColor = System.Drawing.Color.White;
            this.txtCategory.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtCategory.ButtonImage = DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.tableLayoutPanelCreateMain.SetColumnSpan(this.txtCategory, 5);
            this.txtCategory.Location = new System.Drawing.Point(90, 24);
            this.txtCategory.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
            this.txtCategory.MaxLength = 32767;
            this.txtCategory.Multiline = false;
            this.txtCategory.Name = "txtCategory";
            this.txtCategory.ReadOnly = true;
            this.txtCategory.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtCategory.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtCategory.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtCategory.Size = new System.Drawing.Size(208, 19);
            this.txtCategory.TabIndex = 10;
            this.txtCategory.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // txtName
            // 
            this.txtName.AcceptsReturn = false;
            this.txtName.AcceptsTab = false;
            this.txtName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtName.BackColor = System.Drawing.Color.White;
            this.txtName.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtName.ButtonImage = DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.txtName.Location = new System.Drawing.Point(392, 24);
            this.txtName.Margin = new System.Windows.Forms.Padding(0);
            this.txtName.MaxLength = 32767;
            this.txtName.Multiline = false;
            this.txtName.Name = "txtName";
            this.txtName.ReadOnly = false;
            this.txtName.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtName.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtName.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtName.Size = new System.Drawing.Size(42, 19);
            this.txtName.TabIndex = 20;
            this.txtName.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // labelName
            // 
            this.labelName.Location = new System.Drawing.Point(306, 27);
            this.labelName.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(82, 14);
            this.labelName.TabIndex = 19;
            this.labelName.Text = "Name:";
            // 
            // radioCreateNew
            // 
            this.radioCreateNew.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.radioCreateNew.AutoSize = true;
            this.radioCreateNew.Location = new System.Drawing.Point(107, 1);
            this.radioCreateNew.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.radioCreateNew.Name = "radioCreateNew";
            this.radioCreateNew.Size = new System.Drawing.Size(164, 17);
            this.radioCreateNew.TabIndex = 3;
            this.radioCreateNew.TabStop = true;
            this.radioCreateNew.Text = "Create new activity";
            this.radioCreateNew.UseVisualStyleBackColor = true;
            // 
            // radioUpdateExisting
            // 
            this.radioUpdateExisting.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.radioUpdateExisting.AutoSize = true;
            this.radioUpdateExisting.Location = new System.Drawing.Point(271, 1);
            this.radioUpdateExisting.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.radioUpdateExisting.Name = "radioUpdateExisting";
            this.radioUpdateExisting.Size = new System.Drawing.Size(651, 17);
            this.radioUpdateExisting.TabIndex = 4;
            this.radioUpdateExisting.TabStop = true;
            this.radioUpdateExisting.Text = "Update existing activity";
            this.radioUpdateExisting.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanelAction
            // 
            this.tableLayoutPanelAction.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelAction.ColumnCount = 3;
            this.tableLayoutPanelAction.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 107F));
            this.tableLayoutPanelAction.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 164F));
            this.tableLayoutPanelAction.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelAction.Controls.Add(this.labelImportAction, 0, 0);
            this.tableLayoutPanelAction.Controls.Add(this.radioUpdateExisting, 2, 0);
            this.tableLayoutPanelAction.Controls.Add(this.radioCreateNew, 1, 0);
            this.tableLayoutPanelAction.Location = new System.Drawing.Point(0, 238);
            this.tableLayoutPanelAction.Name = "tableLayoutPanelAction";
            this.tableLayoutPanelAction.RowCount = 1;
            this.tableLayoutPanelAction.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tableLayoutPanelAction.Size = new System.Drawing.Size(922, 24);
            this.tableLayoutPanelAction.TabIndex = 5;
            // 
            // chkUpdateRunningDynamics
            // 
            this.chkUpdateRunningDynamics.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelUpdateMain.SetColumnSpan(this.chkUpdateRunningDynamics, 2);
            this.chkUpdateRunningDynamics.Location = new System.Drawing.Point(151, 91);
            this.chkUpdateRunningDynamics.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.chkUpdateRunningDynamics.Name = "chkUpdateRunningDynamics";
            this.chkUpdateRunningDynamics.Size = new System.Drawing.Size(137, 20);
            this.chkUpdateRunningDynamics.TabIndex = 32;
            this.chkUpdateRunningDynamics.Text = "Running dynamics";
            this.chkUpdateRunningDynamics.UseMnemonic = false;
            this.chkUpdateRunningDynamics.UseVisualStyleBackColor = true;
            // 
            // warnRunningDynamics
            // 
            this.warnRunningDynamics.BackColor = System.Drawing.Color.Transparent;
            this.warnRunningDynamics.Location = new System.Drawing.Point(288, 91);
            this.warnRunningDynamics.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.warnRunningDynamics.Name = "warnRunningDynamics";
            this.warnRunningDynamics.Size = new System.Drawing.Size(16, 16);
            this.warnRunningDynamics.TabIndex = 44;
            this.warnRunningDynamics.TabStop = false;
            this.toolTip.SetToolTip(this.warnRunningDynamics, "Existing data will be replaced.");
            this.warnRunningDynamics.Visible = false;
            // 
            // Page_ReviewItemDetails
            // 
            this.Controls.Add(this.tableLayoutPanelAction);
            this.Controls.Add(this.panelActionDetail);
            this.Controls.Add(this.bannerItem);
            this.Controls.Add(this.treeItems);
            this.Name = "Page_ReviewItemDetails";
            this.Size = new System.Drawing.Size(922, 410);
            this.panelActionDetail.ResumeLayout(false);
            this.panelActionUpdateExistingActivity.ResumeLayout(false);
            this.tableLayoutPanelUpdateMain.ResumeLayout(false);
            this.tableLayoutPanelUpdateMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.warnPower)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.warnDistance)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.warnCadence)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.warnHRM)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.warnElevation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.warnGPS)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.warnTemperature)).EndInit();
            this.panelActionCreateNewActivity.ResumeLayout(false);
            this.tableLayoutPanelCreateMain.ResumeLayout(false);
            this.tableLayoutPanelAction.ResumeLayout(false);
            this.tableLayoutPanelAction.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.warnRunningDynamics)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DravoVanSoftware.Common.Visuals.TreeList treeItems;
        private DravoVanSoftware.Common.Visuals.ActionBanner bannerItem;
        private System.Windows.Forms.Label labelImportAction;
        private System.Windows.Forms.Panel panelActionDetail;
        private System.Windows.Forms.Panel panelActionCreateNewActivity;
        private System.Windows.Forms.Panel panelActionUpdateExistingActivity;
        private DravoVanSoftware.Common.Visuals.TextBox txtLocation;
        private System.Windows.Forms.Label labelLocation;
        private DravoVanSoftware.Common.Visuals.TextBox txtCategory;
        private System.Windows.Forms.Label labelCategory;
        private DravoVanSoftware.Common.Visuals.TextBox txtNotes;
        private System.Windows.Forms.Label labelNotes;
        private DravoVanSoftware.Common.Visuals.TextBox txtName;
        private System.Windows.Forms.Label labelName;
        private DravoVanSoftware.SportTracks.UI.Controls.EquipmentSelector selectorEquipment;
        private System.Windows.Forms.Label labelEquipment;
        private DravoVanSoftware.Common.Visuals.TextBox txtWeatherConditions;
        private DravoVanSoftware.Common.Visuals.TextBox txtWeatherTemperature;
        private DravoVanSoftware.Common.Visuals.Button btnWeatherConditions;
        private System.Windows.Forms.Label labelWeather;
        private System.Windows.Forms.RadioButton radioCreateNew;
        private System.Windows.Forms.RadioButton radioUpdateExisting;
        private DravoVanSoftware.Common.Visuals.Button btnSelectDate;
        private DravoVanSoftware.Common.Visuals.TextBox txtDateTime;
        private DravoVanSoftware.Common.Visuals.TextBox txtDateDate;
        private System.Windows.Forms.Label labelDate;
        private DravoVanSoftware.Common.Visuals.TextBox txtActivityToUpdate;
        private System.Windows.Forms.Label labelActivityToUpdate;
        private System.Windows.Forms.CheckBox chkUpdateElevation;
        private System.Windows.Forms.CheckBox chkUpdateHRM;
        private System.Windows.Forms.CheckBox chkUpdateGPS;
        private System.Windows.Forms.Label labelInformationToUpdate;
        private System.Windows.Forms.CheckBox chkUpdatePower;
        private System.Windows.Forms.CheckBox chkUpdateCadence;
        private System.Windows.Forms.CheckBox chkUpdateDistance;
        private System.Windows.Forms.Label labelAdjustTrackStartTimes;
        private System.Windows.Forms.RadioButton radioAdjustStartTimesNo;
        private System.Windows.Forms.RadioButton radioAdjustStartTimesYes;
        private System.Windows.Forms.PictureBox warnElevation;
        private System.Windows.Forms.PictureBox warnGPS;
        private System.Windows.Forms.PictureBox warnPower;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.PictureBox warnCadence;
        private System.Windows.Forms.PictureBox warnHRM;
        private System.Windows.Forms.PictureBox warnDistance;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelAction;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelUpdateMain;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelCreateMain;
        private System.Windows.Forms.CheckBox chkUpdateTemperature;
        private System.Windows.Forms.PictureBox warnTemperature;
        private System.Windows.Forms.CheckBox chkUpdateRunningDynamics;
        private System.Windows.Forms.PictureBox warnRunningDynamics;
    }
}
