/*
 * A dialog for choosing whether to cut values above an upper bound, below a lower bound, or both.
 * The choices live in static fields, so a later instance in the same process opens with the last
 * edits. The constructor localizes text, wires handlers and pushes the stored state into the
 * controls. Check boxes and text boxes then write straight back to the statics, and the caller
 * reads them through the four read-only properties. ThemeChanged stores the theme that OnPaint
 * uses for the button row.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using CommonResources = DravoVanSoftware.Common.Visuals.CommonResources;

namespace DravoVanSoftware.SportTracks.UI.Forms.Edit.DataTracks
{
   public class TrimData : Form
   {
      private System.ComponentModel.IContainer components;
      private DravoVanSoftware.Common.Visuals.Button btnOk;
      private DravoVanSoftware.Common.Visuals.Button btnCancel;
      private DravoVanSoftware.Common.Visuals.TextBox txtLower;
      private CheckBox chkRemoveUpper;
      private DravoVanSoftware.Common.Visuals.TextBox txtUpper;
      private CheckBox chkRemoveLower;

      /// <summary>
      /// Defaults are trim both, above 200 and below 20; being static, they are shared by every
      /// instance.
      /// </summary>
      private static bool trimUpper = true;
      private static float upperValue = 200;
      private static bool trimLower = true;
      private static float lowerValue = 20;

      private ITheme theme;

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

      #region Windows Form Designer generated code

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.btnOk = new DravoVanSoftware.Common.Visuals.Button();
         this.btnCancel = new DravoVanSoftware.Common.Visuals.Button();
         this.txtLower = new DravoVanSoftware.Common.Visuals.TextBox();
         this.chkRemoveUpper = new System.Windows.Forms.CheckBox();
         this.txtUpper = new DravoVanSoftware.Common.Visuals.TextBox();
         this.chkRemoveLower = new System.Windows.Forms.CheckBox();
         this.SuspendLayout();
         // 
         // btnOk
         // 
         this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.btnOk.BackColor = System.Drawing.Color.Transparent;
         this.btnOk.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
         this.btnOk.CenterImage = null;
         this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
         this.btnOk.HyperlinkStyle = false;
         this.btnOk.ImageMargin = 2;
         this.btnOk.LeftImage = null;
         this.btnOk.Location = new System.Drawing.Point(100, 77);
         this.btnOk.Name = "btnOk";
         this.btnOk.PushStyle = true;
         this.btnOk.RightImage = null;
         this.btnOk.Size = new System.Drawing.Size(75, 23);
         this.btnOk.TabIndex = 4;
         this.btnOk.Text = "Ok";
         this.btnOk.TextAlign = System.Drawing.StringAlignment.Center;
         this.btnOk.TextLeftMargin = 2;
         this.btnOk.TextRightMargin = 2;
         // 
         // btnCancel
         // 
         this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.btnCancel.BackColor = System.Drawing.Color.Transparent;
         this.btnCancel.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
         this.btnCancel.CenterImage = null;
         this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.btnCancel.HyperlinkStyle = false;
         this.btnCancel.ImageMargin = 2;
         this.btnCancel.LeftImage = null;
         this.btnCancel.Location = new System.Drawing.Point(181, 77);
         this.btnCancel.Name = "btnCancel";
         this.btnCancel.PushStyle = true;
         this.btnCancel.RightImage = null;
         this.btnCancel.Size = new System.Drawing.Size(75, 23);
         this.btnCancel.TabIndex = 5;
         this.btnCancel.Text = "Cancel";
         this.btnCancel.TextAlign = System.Drawing.StringAlignment.Center;
         this.btnCancel.TextLeftMargin = 2;
         this.btnCancel.TextRightMargin = 2;
         // 
         // txtLower
         // 
         this.txtLower.AcceptsReturn = false;
         this.txtLower.AcceptsTab = false;
         this.txtLower.BackColor = System.Drawing.Color.White;
         this.txtLower.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
         this.txtLower.ButtonImage = null;
         this.txtLower.Location = new System.Drawing.Point(191, 34);
         this.txtLower.Multiline = false;
         this.txtLower.Name = "txtLower";
         this.txtLower.ReadOnly = false;
         this.txtLower.ReadOnlyColor = System.Drawing.SystemColors.Control;
         this.txtLower.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
         this.txtLower.Size = new System.Drawing.Size(61, 19);
         this.txtLower.TabIndex = 3;
         this.txtLower.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
         // 
         // chkRemoveUpper
         // 
         this.chkRemoveUpper.AutoSize = true;
         this.chkRemoveUpper.Location = new System.Drawing.Point(12, 12);
         this.chkRemoveUpper.Name = "chkRemoveUpper";
         this.chkRemoveUpper.Size = new System.Drawing.Size(126, 17);
         this.chkRemoveUpper.TabIndex = 0;
         this.chkRemoveUpper.Text = "Remove data above:";
         this.chkRemoveUpper.UseVisualStyleBackColor = true;
         // 
         // txtUpper
         // 
         this.txtUpper.AcceptsReturn = false;
         this.txtUpper.AcceptsTab = false;
         this.txtUpper.BackColor = System.Drawing.Color.White;
         this.txtUpper.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
         this.txtUpper.ButtonImage = null;
         this.txtUpper.Location = new System.Drawing.Point(191, 10);
         this.txtUpper.Multiline = false;
         this.txtUpper.Name = "txtUpper";
         this.txtUpper.ReadOnly = false;
         this.txtUpper.ReadOnlyColor = System.Drawing.SystemColors.Control;
         this.txtUpper.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
         this.txtUpper.Size = new System.Drawing.Size(61, 19);
         this.txtUpper.TabIndex = 1;
         this.txtUpper.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
         // 
         // chkRemoveLower
         // 
         this.chkRemoveLower.AutoSize = true;
         this.chkRemoveLower.Location = new System.Drawing.Point(12, 36);
         this.chkRemoveLower.Name = "chkRemoveLower";
         this.chkRemoveLower.Size = new System.Drawing.Size(124, 17);
         this.chkRemoveLower.TabIndex = 2;
         this.chkRemoveLower.Text = "Remove data below:";
         this.chkRemoveLower.UseVisualStyleBackColor = true;
         // 
         // TrimData
         // 
         this.ClientSize = new System.Drawing.Size(266, 105);
         this.Controls.Add(this.chkRemoveLower);
         this.Controls.Add(this.txtUpper);
         this.Controls.Add(this.chkRemoveUpper);
         this.Controls.Add(this.txtLower);
         this.Controls.Add(this.btnOk);
         this.Controls.Add(this.btnCancel);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "TrimData";
         this.ShowIcon = false;
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
         this.Text = "Remove data outside range";
         this.ResumeLayout(false);
         this.PerformLayout();

      }
      #endregion

      public TrimData()
      {
         InitializeComponent();

         Text = DravoVanSoftware.SportTracks.Properties.Resources.UI_Forms_Edit_DataTracks_EditDataTracks_btnTrim_Tooltip;
         chkRemoveUpper.Text = DravoVanSoftware.SportTracks.Properties.Resources.UI_Forms_Edit_DataTracks_TrimData_chkRemoveUpper_Text;
         chkRemoveLower.Text = DravoVanSoftware.SportTracks.Properties.Resources.UI_Forms_Edit_DataTracks_TrimData_chkRemoveLower_Text;

         chkRemoveUpper.CheckedChanged += new EventHandler(chkRemoveUpper_CheckedChanged);
         txtUpper.Validated += new EventHandler(txtUpper_Validated);
         chkRemoveLower.CheckedChanged += new EventHandler(chkRemoveLower_CheckedChanged);
         txtLower.Validated += new EventHandler(txtLower_Validated);

         btnOk.Text = CommonResources.Text.ActionOk;
         btnCancel.Text = CommonResources.Text.ActionCancel;
         btnOk.Click += new EventHandler(btnOk_Click);
         btnCancel.Click += new EventHandler(btnCancel_Click);

         // Handlers are already attached, so setting Checked here can fire CheckedChanged, which
         // re-enters RefreshAll. It settles because the handler writes back the same value it was
         // given.
         RefreshAll();
      }

      /// <summary>
      /// Edits are stored as the user makes them, so these return the last edits whether the dialog
      /// closed with Ok or Cancel.
      /// </summary>
      public bool TrimUpper { get { return trimUpper; } }
      public float UpperValue { get { return upperValue; } }
      public bool TrimLower { get { return trimLower; } }
      public float LowerValue { get { return lowerValue; } }

      public void ThemeChanged(ITheme theme)
      {
         this.theme = theme;

         BackColor = theme.Control;

         chkRemoveUpper.ForeColor = theme.ControlText;
         txtUpper.ThemeChanged(theme);
         chkRemoveLower.ForeColor = theme.ControlText;
         txtLower.ThemeChanged(theme);
      }

      protected override void OnPaint(PaintEventArgs e)
      {
         base.OnPaint(e);

         // Uses the theme stored by ThemeChanged to paint the button row.
         MessageDialog.DrawButtonRowBackground(e.Graphics, this, theme);
      }

      private void chkRemoveUpper_CheckedChanged(object sender, EventArgs e)
      {
         trimUpper = chkRemoveUpper.Checked;
         // Clearing one box forces the other on, so both bounds can never be off. For example,
         // unchecking upper sets trimLower true, and RefreshAll then ticks and enables the lower
         // box.
         if (!trimUpper)
            trimLower = true;
         RefreshAll();
      }
      private void txtUpper_Validated(object sender, EventArgs e)
      {
         // Validated fires when focus leaves the box. Text that does not parse keeps the old
         // value, and RefreshUpperValue rewrites the box with it: typing "abc" shows "200" again.
         upperValue = ParseValue(txtUpper, upperValue);
         RefreshUpperValue();
      }
      private void chkRemoveLower_CheckedChanged(object sender, EventArgs e)
      {
         trimLower = chkRemoveLower.Checked;
         if (!trimLower)
            trimUpper = true;
         RefreshAll();
      }
      private void txtLower_Validated(object sender, EventArgs e)
      {
         lowerValue = ParseValue(txtLower, lowerValue);
         RefreshLowerValue();
      }
      private void btnOk_Click(object sender, EventArgs e)
      {
         DialogResult = btnOk.DialogResult;
         Close();
      }
      private void btnCancel_Click(object sender, EventArgs e)
      {
         DialogResult = btnCancel.DialogResult;
         Close();
      }

      /// <summary>
      /// Returns currentValue on any parse exception, such as empty or non-numeric text.
      /// </summary>
      private static float ParseValue(Control control, float currentValue)
      {
         try
         {
            // Parses with the current culture and rounds to one decimal, so "12.34" becomes 12.3.
            return (float)Math.Round(System.Double.Parse(control.Text), 1);
         }
         catch (Exception) {}

         return currentValue;
      }

      private void RefreshAll()
      {
         RefreshUpperValue();
         RefreshLowerValue();
      }
      /// <summary>
      /// Also disables the text box while its bound is off, so its value cannot be edited then.
      /// </summary>
      private void RefreshUpperValue()
      {
         chkRemoveUpper.Checked = trimUpper;
         txtUpper.Enabled = trimUpper;
         txtUpper.Text = upperValue.ToString();
      }
      private void RefreshLowerValue()
      {
         chkRemoveLower.Checked = trimLower;
         txtLower.Enabled = trimLower;
         txtLower.Text = lowerValue.ToString();
      }
   }
}
