using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Controller;

namespace DravoVanSoftware.SportTracks.UI.Forms
{
    partial class ExtendRouteDialog
    {
        private System.ComponentModel.IContainer components;
        private Button okButton;
        private Button cancelButton;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel buttonTableLayoutPanel;
        private System.Windows.Forms.Label extendFromLabel;
        private System.Windows.Forms.RadioButton fromStartRadio;
        private System.Windows.Forms.RadioButton fromFinishRadio;
        private System.Windows.Forms.CheckBox autorouteCheckbox;
        private System.Windows.Forms.Label autorouteModeLabel;
        private TextBox autorouteModeTextBox;
        private System.Windows.Forms.Label autorouteSideLabel;
        private TextBox autorouteSideTextBox;
        private System.Windows.Forms.CheckBox extendTimeCheckbox;
        private TextBox autorouteSideAmountTextBox;
        private System.Windows.Forms.Label autorouteSideAmountUnitsLabel;
        private System.Windows.Forms.Label extendTimeSpeedLabel;
        private TextBox extendTimeTextBox;
        private System.Windows.Forms.Label extendTimeSpeedUnitsLabel;

        private ITheme theme;
        private TextBoxLengthModelAccessor autorouteSideAmountAccessor;
        private Common.Data.Measurement.Speed.Units speedUnits;

        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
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
            this.components = new System.ComponentModel.Container();
            this.okButton = new DravoVanSoftware.Common.Visuals.Button();
            this.cancelButton = new DravoVanSoftware.Common.Visuals.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.extendTimeCheckbox = new System.Windows.Forms.CheckBox();
            this.extendFromLabel = new System.Windows.Forms.Label();
            this.fromStartRadio = new System.Windows.Forms.RadioButton();
            this.fromFinishRadio = new System.Windows.Forms.RadioButton();
            this.autorouteCheckbox = new System.Windows.Forms.CheckBox();
            this.autorouteModeLabel = new System.Windows.Forms.Label();
            this.autorouteModeTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.autorouteSideLabel = new System.Windows.Forms.Label();
            this.autorouteSideTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.autorouteSideAmountTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.autorouteSideAmountUnitsLabel = new System.Windows.Forms.Label();
            this.extendTimeSpeedLabel = new System.Windows.Forms.Label();
            this.extendTimeTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.extendTimeSpeedUnitsLabel = new System.Windows.Forms.Label();
            this.buttonTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel.SuspendLayout();
            this.buttonTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.BackColor = System.Drawing.Color.Transparent;
            this.okButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.okButton.CenterImage = null;
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.HyperlinkStyle = false;
            this.okButton.ImageMargin = 2;
            this.okButton.LeftImage = null;
            this.okButton.Location = new System.Drawing.Point(265, 0);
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
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.BackColor = System.Drawing.Color.Transparent;
            this.cancelButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.cancelButton.CenterImage = null;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.HyperlinkStyle = false;
            this.cancelButton.ImageMargin = 2;
            this.cancelButton.LeftImage = null;
            this.cancelButton.Location = new System.Drawing.Point(346, 0);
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
            this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel.ColumnCount = 4;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 104F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 124F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 85F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 105F));
            this.tableLayoutPanel.Controls.Add(this.extendTimeCheckbox, 0, 5);
            this.tableLayoutPanel.Controls.Add(this.extendFromLabel, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.fromStartRadio, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.fromFinishRadio, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.autorouteCheckbox, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.autorouteModeLabel, 0, 3);
            this.tableLayoutPanel.Controls.Add(this.autorouteModeTextBox, 1, 3);
            this.tableLayoutPanel.Controls.Add(this.autorouteSideLabel, 0, 4);
            this.tableLayoutPanel.Controls.Add(this.autorouteSideTextBox, 1, 4);
            this.tableLayoutPanel.Controls.Add(this.autorouteSideAmountTextBox, 2, 4);
            this.tableLayoutPanel.Controls.Add(this.autorouteSideAmountUnitsLabel, 3, 4);
            this.tableLayoutPanel.Controls.Add(this.extendTimeSpeedLabel, 0, 6);
            this.tableLayoutPanel.Controls.Add(this.extendTimeTextBox, 1, 6);
            this.tableLayoutPanel.Controls.Add(this.extendTimeSpeedUnitsLabel, 2, 6);
            this.tableLayoutPanel.Location = new System.Drawing.Point(12, 12);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 7;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(418, 204);
            this.tableLayoutPanel.TabIndex = 7;
            // 
            // extendTimeCheckbox
            // 
            this.extendTimeCheckbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.extendTimeCheckbox.Checked = true;
            this.extendTimeCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tableLayoutPanel.SetColumnSpan(this.extendTimeCheckbox, 3);
            this.extendTimeCheckbox.Location = new System.Drawing.Point(0, 119);
            this.extendTimeCheckbox.Margin = new System.Windows.Forms.Padding(0, 7, 3, 3);
            this.extendTimeCheckbox.Name = "extendTimeCheckbox";
            this.extendTimeCheckbox.Size = new System.Drawing.Size(310, 17);
            this.extendTimeCheckbox.TabIndex = 10;
            this.extendTimeCheckbox.Text = "Extend route time";
            this.extendTimeCheckbox.UseVisualStyleBackColor = true;
            // 
            // extendFromLabel
            // 
            this.extendFromLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel.SetColumnSpan(this.extendFromLabel, 3);
            this.extendFromLabel.Location = new System.Drawing.Point(0, 3);
            this.extendFromLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.extendFromLabel.Name = "extendFromLabel";
            this.extendFromLabel.Size = new System.Drawing.Size(310, 14);
            this.extendFromLabel.TabIndex = 0;
            this.extendFromLabel.Text = "Extend route from:";
            // 
            // fromStartRadio
            // 
            this.fromStartRadio.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fromStartRadio.Location = new System.Drawing.Point(19, 21);
            this.fromStartRadio.Margin = new System.Windows.Forms.Padding(19, 1, 3, 3);
            this.fromStartRadio.Name = "fromStartRadio";
            this.fromStartRadio.Size = new System.Drawing.Size(82, 17);
            this.fromStartRadio.TabIndex = 1;
            this.fromStartRadio.Text = "Start";
            this.fromStartRadio.UseVisualStyleBackColor = true;
            // 
            // fromFinishRadio
            // 
            this.fromFinishRadio.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fromFinishRadio.Checked = true;
            this.fromFinishRadio.Location = new System.Drawing.Point(104, 21);
            this.fromFinishRadio.Margin = new System.Windows.Forms.Padding(0, 1, 3, 3);
            this.fromFinishRadio.Name = "fromFinishRadio";
            this.fromFinishRadio.Size = new System.Drawing.Size(121, 17);
            this.fromFinishRadio.TabIndex = 2;
            this.fromFinishRadio.TabStop = true;
            this.fromFinishRadio.Text = "Finish";
            this.fromFinishRadio.UseVisualStyleBackColor = true;
            // 
            // autorouteCheckbox
            // 
            this.autorouteCheckbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.autorouteCheckbox.Checked = true;
            this.autorouteCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tableLayoutPanel.SetColumnSpan(this.autorouteCheckbox, 3);
            this.autorouteCheckbox.Location = new System.Drawing.Point(0, 48);
            this.autorouteCheckbox.Margin = new System.Windows.Forms.Padding(0, 7, 3, 3);
            this.autorouteCheckbox.Name = "autorouteCheckbox";
            this.autorouteCheckbox.Size = new System.Drawing.Size(310, 17);
            this.autorouteCheckbox.TabIndex = 3;
            this.autorouteCheckbox.Text = "Autoroute between points";
            this.autorouteCheckbox.UseVisualStyleBackColor = true;
            // 
            // autorouteModeLabel
            // 
            this.autorouteModeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.autorouteModeLabel.Location = new System.Drawing.Point(19, 71);
            this.autorouteModeLabel.Margin = new System.Windows.Forms.Padding(19, 3, 3, 3);
            this.autorouteModeLabel.Name = "autorouteTypeLabel";
            this.autorouteModeLabel.Size = new System.Drawing.Size(82, 14);
            this.autorouteModeLabel.TabIndex = 4;
            this.autorouteModeLabel.Text = "Route type:";
            // 
            // autorouteModeTextBox
            // 
            this.autorouteModeTextBox.AcceptsReturn = false;
            this.autorouteModeTextBox.AcceptsTab = false;
            this.autorouteModeTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.autorouteModeTextBox.BackColor = System.Drawing.Color.White;
            this.autorouteModeTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.autorouteModeTextBox.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.autorouteModeTextBox.Location = new System.Drawing.Point(104, 68);
            this.autorouteModeTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.autorouteModeTextBox.MaxLength = 32767;
            this.autorouteModeTextBox.Multiline = false;
            this.autorouteModeTextBox.Name = "autorouteTypeTextBox";
            this.autorouteModeTextBox.ReadOnly = true;
            this.autorouteModeTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.autorouteModeTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.autorouteModeTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.autorouteModeTextBox.Size = new System.Drawing.Size(121, 19);
            this.autorouteModeTextBox.TabIndex = 5;
            this.autorouteModeTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // autorouteSideLabel
            // 
            this.autorouteSideLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.autorouteSideLabel.Location = new System.Drawing.Point(19, 93);
            this.autorouteSideLabel.Margin = new System.Windows.Forms.Padding(19, 3, 3, 3);
            this.autorouteSideLabel.Name = "autorouteSideLabel";
            this.autorouteSideLabel.Size = new System.Drawing.Size(82, 14);
            this.autorouteSideLabel.TabIndex = 6;
            this.autorouteSideLabel.Text = "Road side:";
            // 
            // autorouteSideTextBox
            // 
            this.autorouteSideTextBox.AcceptsReturn = false;
            this.autorouteSideTextBox.AcceptsTab = false;
            this.autorouteSideTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.autorouteSideTextBox.BackColor = System.Drawing.Color.White;
            this.autorouteSideTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.autorouteSideTextBox.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.autorouteSideTextBox.Location = new System.Drawing.Point(104, 90);
            this.autorouteSideTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.autorouteSideTextBox.MaxLength = 32767;
            this.autorouteSideTextBox.Multiline = false;
            this.autorouteSideTextBox.Name = "autorouteSideTextBox";
            this.autorouteSideTextBox.ReadOnly = true;
            this.autorouteSideTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.autorouteSideTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.autorouteSideTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.autorouteSideTextBox.Size = new System.Drawing.Size(121, 19);
            this.autorouteSideTextBox.TabIndex = 7;
            this.autorouteSideTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // autorouteSideAmountTextBox
            // 
            this.autorouteSideAmountTextBox.AcceptsReturn = false;
            this.autorouteSideAmountTextBox.AcceptsTab = false;
            this.autorouteSideAmountTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.autorouteSideAmountTextBox.BackColor = System.Drawing.Color.White;
            this.autorouteSideAmountTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.autorouteSideAmountTextBox.ButtonImage = null;
            this.autorouteSideAmountTextBox.Location = new System.Drawing.Point(228, 90);
            this.autorouteSideAmountTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.autorouteSideAmountTextBox.MaxLength = 32767;
            this.autorouteSideAmountTextBox.Multiline = false;
            this.autorouteSideAmountTextBox.Name = "autorouteSideAmountTextBox";
            this.autorouteSideAmountTextBox.ReadOnly = false;
            this.autorouteSideAmountTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.autorouteSideAmountTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.autorouteSideAmountTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.autorouteSideAmountTextBox.Size = new System.Drawing.Size(82, 19);
            this.autorouteSideAmountTextBox.TabIndex = 8;
            this.autorouteSideAmountTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // autorouteSideAmountUnitsLabel
            // 
            this.autorouteSideAmountUnitsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.autorouteSideAmountUnitsLabel.Location = new System.Drawing.Point(313, 93);
            this.autorouteSideAmountUnitsLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.autorouteSideAmountUnitsLabel.Name = "autorouteSideAmountUnitsLabel";
            this.autorouteSideAmountUnitsLabel.Size = new System.Drawing.Size(102, 14);
            this.autorouteSideAmountUnitsLabel.TabIndex = 9;
            this.autorouteSideAmountUnitsLabel.Text = "meters";
            // 
            // extendTimeSpeedLabel
            // 
            this.extendTimeSpeedLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.extendTimeSpeedLabel.Location = new System.Drawing.Point(19, 142);
            this.extendTimeSpeedLabel.Margin = new System.Windows.Forms.Padding(19, 3, 3, 3);
            this.extendTimeSpeedLabel.Name = "extendTimeSpeedLabel";
            this.extendTimeSpeedLabel.Size = new System.Drawing.Size(82, 14);
            this.extendTimeSpeedLabel.TabIndex = 11;
            this.extendTimeSpeedLabel.Text = "Speed:";
            // 
            // extendTimeTextBox
            // 
            this.extendTimeTextBox.AcceptsReturn = false;
            this.extendTimeTextBox.AcceptsTab = false;
            this.extendTimeTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.extendTimeTextBox.BackColor = System.Drawing.Color.White;
            this.extendTimeTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.extendTimeTextBox.ButtonImage = null;
            this.extendTimeTextBox.Location = new System.Drawing.Point(104, 139);
            this.extendTimeTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.extendTimeTextBox.MaxLength = 32767;
            this.extendTimeTextBox.Multiline = false;
            this.extendTimeTextBox.Name = "extendTimeTextBox";
            this.extendTimeTextBox.ReadOnly = false;
            this.extendTimeTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.extendTimeTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.extendTimeTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.extendTimeTextBox.Size = new System.Drawing.Size(121, 19);
            this.extendTimeTextBox.TabIndex = 12;
            this.extendTimeTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // extendTimeSpeedUnitsLabel
            // 
            this.extendTimeSpeedUnitsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.extendTimeSpeedUnitsLabel.Location = new System.Drawing.Point(228, 142);
            this.extendTimeSpeedUnitsLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.extendTimeSpeedUnitsLabel.Name = "extendTimeSpeedUnitsLabel";
            this.extendTimeSpeedUnitsLabel.Size = new System.Drawing.Size(82, 14);
            this.extendTimeSpeedUnitsLabel.TabIndex = 13;
            this.extendTimeSpeedUnitsLabel.Text = "km/h";
            // 
            // buttonTableLayoutPanel
            // 
            this.buttonTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonTableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            this.buttonTableLayoutPanel.ColumnCount = 3;
            this.buttonTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.buttonTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.buttonTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.buttonTableLayoutPanel.Controls.Add(this.cancelButton, 2, 0);
            this.buttonTableLayoutPanel.Controls.Add(this.okButton, 1, 0);
            this.buttonTableLayoutPanel.Location = new System.Drawing.Point(9, 238);
            this.buttonTableLayoutPanel.Name = "buttonTableLayoutPanel";
            this.buttonTableLayoutPanel.RowCount = 1;
            this.buttonTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.buttonTableLayoutPanel.Size = new System.Drawing.Size(424, 23);
            this.buttonTableLayoutPanel.TabIndex = 8;
            // 
            // ExtendRouteDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(442, 266);
            this.Controls.Add(this.buttonTableLayoutPanel);
            this.Controls.Add(this.tableLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExtendRouteDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "NOTRANSLATE: Dialog Title";
            this.tableLayoutPanel.ResumeLayout(false);
            this.buttonTableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

    }
}
