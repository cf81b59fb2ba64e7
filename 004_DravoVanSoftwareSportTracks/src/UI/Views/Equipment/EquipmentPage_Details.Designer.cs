namespace DravoVanSoftware.SportTracks.UI.Views.Equipment
{
   partial class EquipmentPage_Details
   {
      /// <summary>Required designer variable.</summary>
      private System.ComponentModel.IContainer components = null;

      /// <summary>Clean up any resources being used.</summary>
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
         this.labelType = new System.Windows.Forms.Label();
         this.txtType = new DravoVanSoftware.Common.Visuals.TextBox();
         this.txtExpectedLifeValue = new DravoVanSoftware.Common.Visuals.TextBox();
         this.labelExpectedLife = new System.Windows.Forms.Label();
         this.txtExtraDistanceUsed = new DravoVanSoftware.Common.Visuals.TextBox();
         this.labelExtraDistanceUsed = new System.Windows.Forms.Label();
         this.txtPurchaseLocation = new DravoVanSoftware.Common.Visuals.TextBox();
         this.labelPurchaseLocation = new System.Windows.Forms.Label();
         this.btnExpectedLifeType = new DravoVanSoftware.Common.Visuals.Button();
         this.labelExpectedLifeType = new System.Windows.Forms.Label();
         this.txtPurchasePrice = new DravoVanSoftware.Common.Visuals.TextBox();
         this.labelPurchasePrice = new System.Windows.Forms.Label();
         this.labelCurrentlyInUse = new System.Windows.Forms.Label();
         this.chkInUse = new System.Windows.Forms.CheckBox();
         this.labelNotes = new System.Windows.Forms.Label();
         this.txtNotes = new DravoVanSoftware.Common.Visuals.TextBox();
         this.txtWeight = new DravoVanSoftware.Common.Visuals.TextBox();
         this.labelWeight = new System.Windows.Forms.Label();
         this.chkShow = new System.Windows.Forms.CheckBox();
         this.labelShow = new System.Windows.Forms.Label();
         this.SuspendLayout();
         // 
         // labelType
         // 
         this.labelType.Location = new System.Drawing.Point(0, 3);
         this.labelType.Name = "labelType";
         this.labelType.Size = new System.Drawing.Size(106, 16);
         this.labelType.TabIndex = 0;
         this.labelType.Text = "Type:";
         // 
         // txtType
         // 
         this.txtType.AcceptsReturn = false;
         this.txtType.AcceptsTab = false;
         this.txtType.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
         this.txtType.BackColor = System.Drawing.Color.White;
         this.txtType.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
         this.txtType.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
         this.txtType.Location = new System.Drawing.Point(109, 0);
         this.txtType.Multiline = false;
         this.txtType.Name = "txtType";
         this.txtType.ReadOnly = false;
         this.txtType.ReadOnlyColor = System.Drawing.SystemColors.Control;
         this.txtType.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
         this.txtType.Size = new System.Drawing.Size(150, 19);
         this.txtType.TabIndex = 1;
         this.txtType.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
         // 
         // txtExpectedLifeValue
         // 
         this.txtExpectedLifeValue.AcceptsReturn = false;
         this.txtExpectedLifeValue.AcceptsTab = false;
         this.txtExpectedLifeValue.BackColor = System.Drawing.Color.White;
         this.txtExpectedLifeValue.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
         this.txtExpectedLifeValue.ButtonImage = null;
         this.txtExpectedLifeValue.Location = new System.Drawing.Point(109, 23);
         this.txtExpectedLifeValue.Multiline = false;
         this.txtExpectedLifeValue.Name = "txtExpectedLifeValue";
         this.txtExpectedLifeValue.ReadOnly = false;
         this.txtExpectedLifeValue.ReadOnlyColor = System.Drawing.SystemColors.Control;
         this.txtExpectedLifeValue.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
         this.txtExpectedLifeValue.Size = new System.Drawing.Size(80, 19);
         this.txtExpectedLifeValue.TabIndex = 3;
         this.txtExpectedLifeValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
         // 
         // labelExpectedLife
         // 
         this.labelExpectedLife.Location = new System.Drawing.Point(0, 26);
         this.labelExpectedLife.Name = "labelExpectedLife";
         this.labelExpectedLife.Size = new System.Drawing.Size(106, 16);
         this.labelExpectedLife.TabIndex = 2;
         this.labelExpectedLife.Text = "Expected life:";
         // 
         // txtExtraDistanceUsed
         // 
         this.txtExtraDistanceUsed.AcceptsReturn = false;
         this.txtExtraDistanceUsed.AcceptsTab = false;
         this.txtExtraDistanceUsed.BackColor = System.Drawing.Color.White;
         this.txtExtraDistanceUsed.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
         this.txtExtraDistanceUsed.ButtonImage = null;
         this.txtExtraDistanceUsed.Location = new System.Drawing.Point(109, 46);
         this.txtExtraDistanceUsed.Multiline = false;
         this.txtExtraDistanceUsed.Name = "txtExtraDistanceUsed";
         this.txtExtraDistanceUsed.ReadOnly = false;
         this.txtExtraDistanceUsed.ReadOnlyColor = System.Drawing.SystemColors.Control;
         this.txtExtraDistanceUsed.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
         this.txtExtraDistanceUsed.Size = new System.Drawing.Size(80, 19);
         this.txtExtraDistanceUsed.TabIndex = 7;
         this.txtExtraDistanceUsed.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
         // 
         // labelExtraDistanceUsed
         // 
         this.labelExtraDistanceUsed.Location = new System.Drawing.Point(0, 49);
         this.labelExtraDistanceUsed.Name = "labelExtraDistanceUsed";
         this.labelExtraDistanceUsed.Size = new System.Drawing.Size(106, 16);
         this.labelExtraDistanceUsed.TabIndex = 6;
         this.labelExtraDistanceUsed.Text = "Extra km used:";
         // 
         // txtPurchaseLocation
         // 
         this.txtPurchaseLocation.AcceptsReturn = false;
         this.txtPurchaseLocation.AcceptsTab = false;
         this.txtPurchaseLocation.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
         this.txtPurchaseLocation.BackColor = System.Drawing.Color.White;
         this.txtPurchaseLocation.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
         this.txtPurchaseLocation.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
         this.txtPurchaseLocation.Location = new System.Drawing.Point(109, 92);
         this.txtPurchaseLocation.Multiline = false;
         this.txtPurchaseLocation.Name = "txtPurchaseLocation";
         this.txtPurchaseLocation.ReadOnly = false;
         this.txtPurchaseLocation.ReadOnlyColor = System.Drawing.SystemColors.Control;
         this.txtPurchaseLocation.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
         this.txtPurchaseLocation.Size = new System.Drawing.Size(150, 19);
         this.txtPurchaseLocation.TabIndex = 11;
         this.txtPurchaseLocation.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
         // 
         // labelPurchaseLocation
         // 
         this.labelPurchaseLocation.Location = new System.Drawing.Point(0, 95);
         this.labelPurchaseLocation.Name = "labelPurchaseLocation";
         this.labelPurchaseLocation.Size = new System.Drawing.Size(106, 16);
         this.labelPurchaseLocation.TabIndex = 10;
         this.labelPurchaseLocation.Text = "Purchase location:";
         // 
         // btnExpectedLifeType
         // 
         this.btnExpectedLifeType.BackColor = System.Drawing.Color.Transparent;
         this.btnExpectedLifeType.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
         this.btnExpectedLifeType.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
         this.btnExpectedLifeType.DialogResult = System.Windows.Forms.DialogResult.None;
         this.btnExpectedLifeType.HyperlinkStyle = false;
         this.btnExpectedLifeType.ImageMargin = 2;
         this.btnExpectedLifeType.LeftImage = null;
         this.btnExpectedLifeType.Location = new System.Drawing.Point(281, 24);
         this.btnExpectedLifeType.Name = "btnExpectedLifeType";
         this.btnExpectedLifeType.PushStyle = true;
         this.btnExpectedLifeType.RightImage = null;
         this.btnExpectedLifeType.Size = new System.Drawing.Size(17, 19);
         this.btnExpectedLifeType.TabIndex = 5;
         this.btnExpectedLifeType.TextAlign = System.Drawing.StringAlignment.Center;
         this.btnExpectedLifeType.TextLeftMargin = 2;
         this.btnExpectedLifeType.TextRightMargin = 2;
         // 
         // labelExpectedLifeType
         // 
         this.labelExpectedLifeType.AutoSize = true;
         this.labelExpectedLifeType.Location = new System.Drawing.Point(192, 26);
         this.labelExpectedLifeType.Name = "labelExpectedLifeType";
         this.labelExpectedLifeType.Size = new System.Drawing.Size(0, 13);
         this.labelExpectedLifeType.TabIndex = 4;
         // 
         // txtPurchasePrice
         // 
         this.txtPurchasePrice.AcceptsReturn = false;
         this.txtPurchasePrice.AcceptsTab = false;
         this.txtPurchasePrice.BackColor = System.Drawing.Color.White;
         this.txtPurchasePrice.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
         this.txtPurchasePrice.ButtonImage = null;
         this.txtPurchasePrice.Location = new System.Drawing.Point(109, 115);
         this.txtPurchasePrice.Multiline = false;
         this.txtPurchasePrice.Name = "txtPurchasePrice";
         this.txtPurchasePrice.ReadOnly = false;
         this.txtPurchasePrice.ReadOnlyColor = System.Drawing.SystemColors.Control;
         this.txtPurchasePrice.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
         this.txtPurchasePrice.Size = new System.Drawing.Size(80, 19);
         this.txtPurchasePrice.TabIndex = 13;
         this.txtPurchasePrice.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
         // 
         // labelPurchasePrice
         // 
         this.labelPurchasePrice.Location = new System.Drawing.Point(0, 118);
         this.labelPurchasePrice.Name = "labelPurchasePrice";
         this.labelPurchasePrice.Size = new System.Drawing.Size(106, 16);
         this.labelPurchasePrice.TabIndex = 12;
         this.labelPurchasePrice.Text = "Purchase price:";
         // 
         // labelCurrentlyInUse
         // 
         this.labelCurrentlyInUse.Location = new System.Drawing.Point(0, 141);
         this.labelCurrentlyInUse.Name = "labelCurrentlyInUse";
         this.labelCurrentlyInUse.Size = new System.Drawing.Size(106, 16);
         this.labelCurrentlyInUse.TabIndex = 14;
         this.labelCurrentlyInUse.Text = "Currently in use:";
         // 
         // chkInUse
         // 
         this.chkInUse.AutoSize = true;
         this.chkInUse.Location = new System.Drawing.Point(109, 141);
         this.chkInUse.Name = "chkInUse";
         this.chkInUse.Size = new System.Drawing.Size(15, 14);
         this.chkInUse.TabIndex = 15;
         this.chkInUse.UseVisualStyleBackColor = true;
         // 
         // labelNotes
         // 
         this.labelNotes.Location = new System.Drawing.Point(0, 164);
         this.labelNotes.Name = "labelNotes";
         this.labelNotes.Size = new System.Drawing.Size(106, 16);
         this.labelNotes.TabIndex = 18;
         this.labelNotes.Text = "Notes:";
         // 
         // txtNotes
         // 
         this.txtNotes.AcceptsReturn = false;
         this.txtNotes.AcceptsTab = false;
         this.txtNotes.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
         this.txtNotes.BackColor = System.Drawing.Color.White;
         this.txtNotes.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
         this.txtNotes.ButtonImage = null;
         this.txtNotes.Location = new System.Drawing.Point(109, 161);
         this.txtNotes.Multiline = true;
         this.txtNotes.Name = "txtNotes";
         this.txtNotes.ReadOnly = false;
         this.txtNotes.ReadOnlyColor = System.Drawing.SystemColors.Control;
         this.txtNotes.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
         this.txtNotes.Size = new System.Drawing.Size(221, 39);
         this.txtNotes.TabIndex = 19;
         this.txtNotes.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
         // 
         // txtWeight
         // 
         this.txtWeight.AcceptsReturn = false;
         this.txtWeight.AcceptsTab = false;
         this.txtWeight.BackColor = System.Drawing.Color.White;
         this.txtWeight.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
         this.txtWeight.ButtonImage = null;
         this.txtWeight.Location = new System.Drawing.Point(109, 69);
         this.txtWeight.Multiline = false;
         this.txtWeight.Name = "txtWeight";
         this.txtWeight.ReadOnly = false;
         this.txtWeight.ReadOnlyColor = System.Drawing.SystemColors.Control;
         this.txtWeight.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
         this.txtWeight.Size = new System.Drawing.Size(80, 19);
         this.txtWeight.TabIndex = 9;
         this.txtWeight.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
         // 
         // labelWeight
         // 
         this.labelWeight.Location = new System.Drawing.Point(0, 72);
         this.labelWeight.Name = "labelWeight";
         this.labelWeight.Size = new System.Drawing.Size(106, 16);
         this.labelWeight.TabIndex = 8;
         this.labelWeight.Text = "Weight (kg):";
         // 
         // chkShow
         // 
         this.chkShow.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
         this.chkShow.AutoSize = true;
         this.chkShow.Location = new System.Drawing.Point(314, 141);
         this.chkShow.Name = "chkShow";
         this.chkShow.Size = new System.Drawing.Size(15, 14);
         this.chkShow.TabIndex = 17;
         this.chkShow.UseVisualStyleBackColor = true;
         // 
         // labelShow
         // 
         this.labelShow.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
         this.labelShow.Location = new System.Drawing.Point(247, 141);
         this.labelShow.Name = "labelShow";
         this.labelShow.Size = new System.Drawing.Size(63, 16);
         this.labelShow.TabIndex = 16;
         this.labelShow.Text = "Show:";
         // 
         // EquipmentPage_Details
         // 
         this.Controls.Add(this.chkShow);
         this.Controls.Add(this.labelShow);
         this.Controls.Add(this.txtWeight);
         this.Controls.Add(this.labelWeight);
         this.Controls.Add(this.txtNotes);
         this.Controls.Add(this.labelNotes);
         this.Controls.Add(this.chkInUse);
         this.Controls.Add(this.labelCurrentlyInUse);
         this.Controls.Add(this.txtPurchasePrice);
         this.Controls.Add(this.labelPurchasePrice);
         this.Controls.Add(this.labelExpectedLifeType);
         this.Controls.Add(this.btnExpectedLifeType);
         this.Controls.Add(this.txtPurchaseLocation);
         this.Controls.Add(this.labelPurchaseLocation);
         this.Controls.Add(this.txtExtraDistanceUsed);
         this.Controls.Add(this.labelExtraDistanceUsed);
         this.Controls.Add(this.txtExpectedLifeValue);
         this.Controls.Add(this.labelExpectedLife);
         this.Controls.Add(this.txtType);
         this.Controls.Add(this.labelType);
         this.MinimumSize = new System.Drawing.Size(300, 200);
         this.Name = "EquipmentPage_Details";
         this.Size = new System.Drawing.Size(330, 200);
         this.ResumeLayout(false);
         this.PerformLayout();
      }

      #endregion

      private System.Windows.Forms.Label labelType;
      private DravoVanSoftware.Common.Visuals.TextBox txtType;
      private DravoVanSoftware.Common.Visuals.TextBox txtExpectedLifeValue;
      private System.Windows.Forms.Label labelExpectedLife;
      private DravoVanSoftware.Common.Visuals.TextBox txtExtraDistanceUsed;
      private System.Windows.Forms.Label labelExtraDistanceUsed;
      private DravoVanSoftware.Common.Visuals.TextBox txtPurchaseLocation;
      private System.Windows.Forms.Label labelPurchaseLocation;
      private DravoVanSoftware.Common.Visuals.Button btnExpectedLifeType;
      private System.Windows.Forms.Label labelExpectedLifeType;
      private DravoVanSoftware.Common.Visuals.TextBox txtPurchasePrice;
      private System.Windows.Forms.Label labelPurchasePrice;
      private System.Windows.Forms.Label labelCurrentlyInUse;
      private System.Windows.Forms.CheckBox chkInUse;
      private System.Windows.Forms.Label labelNotes;
      private DravoVanSoftware.Common.Visuals.TextBox txtNotes;
      private DravoVanSoftware.Common.Visuals.TextBox txtWeight;
      private System.Windows.Forms.Label labelWeight;
      private System.Windows.Forms.CheckBox chkShow;
      private System.Windows.Forms.Label labelShow;
   }
}
