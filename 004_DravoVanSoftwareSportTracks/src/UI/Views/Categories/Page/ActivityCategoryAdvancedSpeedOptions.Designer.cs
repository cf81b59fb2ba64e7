#region Using directives

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.Util;

#endregion

namespace DravoVanSoftware.SportTracks.UI.Views.Categories.Page
{
    /// <summary>
    /// Gives advanced (probably infrequently used) options for speed/pace values.
    /// </summary>
    partial class ActivityCategoryAdvancedSpeedOptions
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.okButton = new DravoVanSoftware.Common.Visuals.Button();
            this.cancelButton = new DravoVanSoftware.Common.Visuals.Button();
            this.toolTip = new System.Windows.Forms.ToolTip( this.components );
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.buttonTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.distanceLabel = new System.Windows.Forms.Label();
            this.distanceTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.distanceUnitsLabel = new System.Windows.Forms.Label();
            this.distanceUnitsTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.sampleTextLabel = new System.Windows.Forms.Label();
            this.tableLayoutPanel.SuspendLayout();
            this.buttonTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.okButton.BackColor = System.Drawing.Color.Transparent;
            this.okButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.okButton.CenterImage = null;
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.HyperlinkStyle = false;
            this.okButton.ImageMargin = 2;
            this.okButton.LeftImage = null;
            this.okButton.Location = new System.Drawing.Point(130,0);
            this.okButton.Margin = new Padding(3, 0, 3, 0);
            this.okButton.Name = "okButton";
            this.okButton.PushStyle = true;
            this.okButton.RightImage = null;
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1000;
            this.okButton.Text = "Ok";
            this.okButton.TextAlign = StringAlignment.Center;
            this.okButton.TextLeftMargin = 2;
            this.okButton.TextRightMargin = 2;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.cancelButton.BackColor = System.Drawing.Color.Transparent;
            this.cancelButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.cancelButton.CenterImage = null;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.HyperlinkStyle = false;
            this.cancelButton.ImageMargin = 2;
            this.cancelButton.LeftImage = null;
            this.cancelButton.Location = new System.Drawing.Point(211,0);
            this.cancelButton.Margin = new Padding(3, 0, 3, 0);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.PushStyle = true;
            this.cancelButton.RightImage = null;
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 1001;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.TextAlign = StringAlignment.Center;
            this.cancelButton.TextLeftMargin = 2;
            this.cancelButton.TextRightMargin = 2;
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel.Controls.Add(this.distanceUnitsTextBox, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.distanceUnitsLabel, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.distanceLabel, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.distanceTextBox, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.sampleTextLabel, 1, 2);
            this.tableLayoutPanel.Location = new System.Drawing.Point(12, 12);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 4;
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(283, 90);
            this.tableLayoutPanel.TabIndex = 7;
            // 
            // buttonTableLayoutPanel
            // 
            this.buttonTableLayoutPanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.buttonTableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            this.buttonTableLayoutPanel.ColumnCount = 3;
            this.buttonTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.buttonTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.buttonTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.buttonTableLayoutPanel.Controls.Add(this.cancelButton, 2, 0);
            this.buttonTableLayoutPanel.Controls.Add(this.okButton, 1, 0);
            this.buttonTableLayoutPanel.Location = new System.Drawing.Point(9, 124);
            this.buttonTableLayoutPanel.Name = "buttonTableLayoutPanel";
            this.buttonTableLayoutPanel.RowCount = 1;
            this.buttonTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.buttonTableLayoutPanel.Size = new System.Drawing.Size(289, 23);
            this.buttonTableLayoutPanel.TabIndex = 8;
            // 
            // distanceLabel
            // 
            this.distanceLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.distanceLabel.Location = new System.Drawing.Point(0,3);
            this.distanceLabel.Margin = new Padding(0, 3, 3, 3);
            this.distanceLabel.Name = "distanceLabel";
            this.distanceLabel.Size = new System.Drawing.Size(138, 14);
            this.distanceLabel.TabIndex = 0;
            this.distanceLabel.Text = "Distance:";
            // 
            // distanceTextBox
            // 
            this.distanceTextBox.AcceptsReturn = false;
            this.distanceTextBox.AcceptsTab = false;
            this.distanceTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.distanceTextBox.BackColor = System.Drawing.Color.White;
            this.distanceTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.distanceTextBox.ButtonImage = null;
            this.distanceTextBox.Location = new System.Drawing.Point(141,0);
            this.distanceTextBox.Margin = new Padding(0, 0, 0, 3);
            this.distanceTextBox.MaxLength = 32767;
            this.distanceTextBox.Multiline = false;
            this.distanceTextBox.Name = "distanceTextBox";
            this.distanceTextBox.ReadOnly = false;
            this.distanceTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.distanceTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.distanceTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.distanceTextBox.Size = new System.Drawing.Size(142, 19);
            this.distanceTextBox.TabIndex = 1;
            this.distanceTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // distanceUnitsLabel
            // 
            this.distanceUnitsLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.distanceUnitsLabel.Location = new System.Drawing.Point(0,25);
            this.distanceUnitsLabel.Margin = new Padding(0, 3, 3, 3);
            this.distanceUnitsLabel.Name = "distanceUnitsLabel";
            this.distanceUnitsLabel.Size = new System.Drawing.Size(138, 14);
            this.distanceUnitsLabel.TabIndex = 2;
            this.distanceUnitsLabel.Text = "Units:";
            // 
            // distanceUnitsTextBox
            // 
            this.distanceUnitsTextBox.AcceptsReturn = false;
            this.distanceUnitsTextBox.AcceptsTab = false;
            this.distanceUnitsTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.distanceUnitsTextBox.BackColor = System.Drawing.Color.White;
            this.distanceUnitsTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.distanceUnitsTextBox.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.distanceUnitsTextBox.Location = new System.Drawing.Point(141,22);
            this.distanceUnitsTextBox.Margin = new Padding(0, 0, 0, 3);
            this.distanceUnitsTextBox.MaxLength = 32767;
            this.distanceUnitsTextBox.Multiline = false;
            this.distanceUnitsTextBox.Name = "distanceUnitsTextBox";
            this.distanceUnitsTextBox.ReadOnly = true;
            this.distanceUnitsTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.distanceUnitsTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.distanceUnitsTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.distanceUnitsTextBox.Size = new System.Drawing.Size(142, 19);
            this.distanceUnitsTextBox.TabIndex = 3;
            this.distanceUnitsTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // sampleTextLabel
            // 
            this.sampleTextLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.sampleTextLabel.Location = new System.Drawing.Point(141,47);
            this.sampleTextLabel.Margin = new Padding(0, 3, 3, 3);
            this.sampleTextLabel.Name = "sampleTextLabel";
            this.sampleTextLabel.Size = new System.Drawing.Size(139, 14);
            this.sampleTextLabel.TabIndex = 4;
            // 
            // ActivityCategoryAdvancedSpeedOptions
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(307, 152);
            this.Controls.Add(this.buttonTableLayoutPanel);
            this.Controls.Add(this.tableLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ActivityCategoryAdvancedSpeedOptions";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Pace: Advanced Settings";
            this.tableLayoutPanel.ResumeLayout(false);
            this.buttonTableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private ITheme theme;

        private TextBoxFloatModelAccessor distanceModelAccessor;
        private LengthUnitsAccessor unitsModelAccessor;

        private Length paceDistance = DravoVanSoftware.SportTracks.Data.ActivityCategory.DefaultSpeedLength;
        private Length speedDistance = DravoVanSoftware.SportTracks.Data.ActivityCategory.DefaultSpeedLength;
        
        private DravoVanSoftware.Common.Visuals.Button okButton;
        private DravoVanSoftware.Common.Visuals.Button cancelButton;
        private System.Windows.Forms.ToolTip toolTip;
        private TableLayoutPanel tableLayoutPanel;
        private TableLayoutPanel buttonTableLayoutPanel;
        private Label distanceLabel;
        private Label distanceUnitsLabel;
        private DravoVanSoftware.Common.Visuals.TextBox distanceTextBox;
        private DravoVanSoftware.Common.Visuals.TextBox distanceUnitsTextBox;
        private Label sampleTextLabel;
    }
}
