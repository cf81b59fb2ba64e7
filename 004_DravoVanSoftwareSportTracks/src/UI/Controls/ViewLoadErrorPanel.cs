/*
 * A user control that shows an error icon, a bold caption and a read-only multiline detail box
 * inside a rounded bordered panel. Callers fill the detail box through ErrorText, forward theme
 * changes through ThemeChanged, and call UICultureChanged to reload the caption from resources.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime;
using System.Runtime.Versioning;
using System.Windows.Forms;
using System.Xml.Schema;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Properties;
using Panel = DravoVanSoftware.Common.Visuals.Panel;
using TextBox = DravoVanSoftware.Common.Visuals.TextBox;
namespace DravoVanSoftware.SportTracks.UI.Controls
{
	internal class ViewLoadErrorPanel : UserControl
	{
		private IContainer components;

		private Panel panel;

		private Label labelCaption;

		private TextBox txtDetail;

		private PictureBox pictureBox1;

		public string ErrorText
		{
			set
			{
				// The detail box is disabled, so users can read this text but not edit it.
				this.txtDetail.Text = value;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.panel = new Panel();
			this.pictureBox1 = new PictureBox();
			this.txtDetail = new TextBox();
			this.labelCaption = new Label();
			this.panel.SuspendLayout();
			((ISupportInitialize)this.pictureBox1).BeginInit();
			base.SuspendLayout();
			this.panel.Border = ControlBorder.Style.SmallRoundShadow;
			this.panel.BorderColor = Color.Gray;
			this.panel.Controls.Add(this.pictureBox1);
			this.panel.Controls.Add(this.txtDetail);
			this.panel.Controls.Add(this.labelCaption);
			this.panel.Dock = DockStyle.Fill;
			this.panel.HeadingBackColor = Color.LightBlue;
			this.panel.HeadingFont = null;
			this.panel.HeadingLeftMargin = 0;
			this.panel.HeadingText = null;
			this.panel.HeadingTextColor = Color.Black;
			this.panel.HeadingTopMargin = 3;
			this.panel.Location = new Point(0, 0);
			this.panel.Name = "panel";
			this.panel.Size = new Size(300, 200);
			this.panel.TabIndex = 0;
			this.pictureBox1.BackgroundImageLayout = ImageLayout.Center;
			this.pictureBox1.Location = new Point(4, 9);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new Size(36, 36);
			this.pictureBox1.TabIndex = 2;
			this.pictureBox1.TabStop = false;
			this.txtDetail.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right);
			this.txtDetail.BackColor = Color.Gray;
			this.txtDetail.ForeColor = Color.Black;
			this.txtDetail.Location = new Point(46, 47);
			this.txtDetail.Multiline = true;
			this.txtDetail.Name = "txtDetail";
			this.txtDetail.Enabled = false;
			this.txtDetail.Size = new Size(241, 138);
			this.txtDetail.TabIndex = 1;
			this.labelCaption.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.labelCaption.Font = new Font("Arial", 14.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.labelCaption.Location = new Point(42, 14);
			this.labelCaption.Name = "labelCaption";
			this.labelCaption.Size = new Size(245, 30);
			this.labelCaption.TabIndex = 0;
			this.labelCaption.Text = "Error loading view";
			base.BackColor = Color.Transparent;
			base.Controls.Add(this.panel);
			base.MinimumSize = new Size(300, 200);
			base.Name = "ViewLoadErrorPanel";
			base.Size = new Size(300, 200);
			this.panel.ResumeLayout(false);
			this.panel.PerformLayout();
			((ISupportInitialize)this.pictureBox1).EndInit();
			base.ResumeLayout(false);
		}

		public ViewLoadErrorPanel()
		{
			this.InitializeComponent();
			// The icon is assigned after InitializeComponent, because pictureBox1 exists only once
			// that call has run.
			this.pictureBox1.BackgroundImage = CommonResources.Images.Error32;
		}

		public void ThemeChanged(ITheme visualTheme)
		{
			this.panel.ThemeChanged(visualTheme);
			// This runs after the panel's own theme handling, so the theme's window colour is the
			// back colour that stays.
			this.panel.BackColor = visualTheme.Window;
			this.txtDetail.ThemeChanged(visualTheme);
		}

		public void UICultureChanged(CultureInfo culture)
		{
			// This replaces the caption text that the designer code set at construction.
			this.labelCaption.Text = Resources.UI_Controls_ViewLoadErrorPanel_labelCaption_Text;
		}
	}
}
