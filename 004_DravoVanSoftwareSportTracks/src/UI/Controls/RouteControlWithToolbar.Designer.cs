using System.Resources;
using System.ComponentModel;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
   partial class RouteControlWithToolbar
   {
      protected override void Dispose(bool disposing)
      {
				if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Component Designer generated code

      /// <summary> 
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
				this.components = new System.ComponentModel.Container();
				this.toolsPanel = new System.Windows.Forms.Panel();
				this.pointerModeButton = new DravoVanSoftware.Common.Visuals.Button();
				this.pointerModeToolStripContainer = new System.Windows.Forms.ToolStripContainer();
				this.lapTypeButton = new DravoVanSoftware.Common.Visuals.Button();
				this.pointerToolbarPanel = new System.Windows.Forms.Panel();
				this.refreshButton = new DravoVanSoftware.Common.Visuals.Button();
				this.fitToWindowButton = new DravoVanSoftware.Common.Visuals.Button();
				this.zoomOutButton = new DravoVanSoftware.Common.Visuals.Button();
				this.zoomInButton = new DravoVanSoftware.Common.Visuals.Button();
				this.routePanel = new DravoVanSoftware.Common.Visuals.Panel();
				this.routeControl = new DravoVanSoftware.SportTracks.UI.Controls.RouteControl();
				this.toolTip = new System.Windows.Forms.ToolTip(this.components);
				this.saveImageButton = new DravoVanSoftware.Common.Visuals.Button();
				this.toolsPanel.SuspendLayout();
				this.pointerModeToolStripContainer.SuspendLayout();
				this.routePanel.SuspendLayout();
				this.SuspendLayout();
				// 
				// toolsPanel
				// 
				this.toolsPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
				this.toolsPanel.Controls.Add(this.saveImageButton);
				this.toolsPanel.Controls.Add(this.pointerModeButton);
				this.toolsPanel.Controls.Add(this.pointerModeToolStripContainer);
				this.toolsPanel.Controls.Add(this.lapTypeButton);
				this.toolsPanel.Controls.Add(this.pointerToolbarPanel);
				this.toolsPanel.Controls.Add(this.refreshButton);
				this.toolsPanel.Controls.Add(this.fitToWindowButton);
				this.toolsPanel.Controls.Add(this.zoomOutButton);
				this.toolsPanel.Controls.Add(this.zoomInButton);
				this.toolsPanel.Location = new System.Drawing.Point(0, 0);
				this.toolsPanel.Name = "toolsPanel";
				this.toolsPanel.Size = new System.Drawing.Size(524, 23);
				this.toolsPanel.TabIndex = 0;
				// 
				// pointerModeButton
				// 
				this.pointerModeButton.BackColor = System.Drawing.Color.Transparent;
				this.pointerModeButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
				this.pointerModeButton.CenterImage = null;
				this.pointerModeButton.DialogResult = System.Windows.Forms.DialogResult.None;
				this.pointerModeButton.HyperlinkStyle = false;
				this.pointerModeButton.ImageMargin = 2;
				this.pointerModeButton.LeftImage = null;
				this.pointerModeButton.Location = new System.Drawing.Point(0, 1);
				this.pointerModeButton.Margin = new System.Windows.Forms.Padding(0);
				this.pointerModeButton.Name = "pointerModeButton";
				this.pointerModeButton.PushStyle = true;
				this.pointerModeButton.RightImage = null;
				this.pointerModeButton.Size = new System.Drawing.Size(100, 21);
				this.pointerModeButton.TabIndex = 1;
				this.pointerModeButton.TextAlign = System.Drawing.StringAlignment.Near;
				this.pointerModeButton.TextLeftMargin = 2;
				this.pointerModeButton.TextRightMargin = 2;
				// 
				// pointerModeToolStripContainer
				// 
				this.pointerModeToolStripContainer.BottomToolStripPanelVisible = false;
				this.pointerModeToolStripContainer.ContentPanel.Size = new System.Drawing.Size(100, 0);
				this.pointerModeToolStripContainer.LeftToolStripPanelVisible = false;
				this.pointerModeToolStripContainer.Location = new System.Drawing.Point(0, 0);
				this.pointerModeToolStripContainer.Margin = new System.Windows.Forms.Padding(0);
				this.pointerModeToolStripContainer.Name = "pointerModeToolStripContainer";
				this.pointerModeToolStripContainer.RightToolStripPanelVisible = false;
				this.pointerModeToolStripContainer.Size = new System.Drawing.Size(100, 23);
				this.pointerModeToolStripContainer.TabIndex = 2;
				this.pointerModeToolStripContainer.Visible = false;
				// 
				// lapTypeButton
				// 
				this.lapTypeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
				this.lapTypeButton.BackColor = System.Drawing.Color.Transparent;
				this.lapTypeButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
				this.lapTypeButton.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_SelectLapMarkerType;
				this.lapTypeButton.DialogResult = System.Windows.Forms.DialogResult.None;
				this.lapTypeButton.Enabled = false;
				this.lapTypeButton.HyperlinkStyle = false;
				this.lapTypeButton.ImageMargin = 2;
				this.lapTypeButton.LeftImage = null;
				this.lapTypeButton.Location = new System.Drawing.Point(381, 1);
				this.lapTypeButton.Name = "lapTypeButton";
				this.lapTypeButton.PushStyle = true;
				this.lapTypeButton.RightImage = null;
				this.lapTypeButton.Size = new System.Drawing.Size(21, 21);
				this.lapTypeButton.TabIndex = 3;
				this.lapTypeButton.TextAlign = System.Drawing.StringAlignment.Center;
				this.lapTypeButton.TextLeftMargin = 2;
				this.lapTypeButton.TextRightMargin = 2;
				// 
				// pointerToolbarPanel
				// 
				this.pointerToolbarPanel.Location = new System.Drawing.Point(100, 0);
				this.pointerToolbarPanel.Margin = new System.Windows.Forms.Padding(0);
				this.pointerToolbarPanel.Name = "pointerToolbarPanel";
				this.pointerToolbarPanel.Size = new System.Drawing.Size(275, 23);
				this.pointerToolbarPanel.TabIndex = 2;
				// 
				// refreshButton
				// 
				this.refreshButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
				this.refreshButton.BackColor = System.Drawing.Color.Transparent;
				this.refreshButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
				this.refreshButton.CenterImage = null;
				this.refreshButton.DialogResult = System.Windows.Forms.DialogResult.None;
				this.refreshButton.Enabled = false;
				this.refreshButton.HyperlinkStyle = false;
				this.refreshButton.ImageMargin = 2;
				this.refreshButton.LeftImage = null;
				this.refreshButton.Location = new System.Drawing.Point(405, 1);
				this.refreshButton.Name = "refreshButton";
				this.refreshButton.PushStyle = true;
				this.refreshButton.RightImage = null;
				this.refreshButton.Size = new System.Drawing.Size(21, 21);
				this.refreshButton.TabIndex = 4;
				this.refreshButton.TextAlign = System.Drawing.StringAlignment.Center;
				this.refreshButton.TextLeftMargin = 2;
				this.refreshButton.TextRightMargin = 2;
				// 
				// fitToWindowButton
				// 
				this.fitToWindowButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
				this.fitToWindowButton.BackColor = System.Drawing.Color.Transparent;
				this.fitToWindowButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
				this.fitToWindowButton.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_CenterMap;
				this.fitToWindowButton.DialogResult = System.Windows.Forms.DialogResult.None;
				this.fitToWindowButton.Enabled = false;
				this.fitToWindowButton.HyperlinkStyle = false;
				this.fitToWindowButton.ImageMargin = 2;
				this.fitToWindowButton.LeftImage = null;
				this.fitToWindowButton.Location = new System.Drawing.Point(453, 1);
				this.fitToWindowButton.Name = "fitToWindowButton";
				this.fitToWindowButton.PushStyle = true;
				this.fitToWindowButton.RightImage = null;
				this.fitToWindowButton.Size = new System.Drawing.Size(21, 21);
				this.fitToWindowButton.TabIndex = 6;
				this.fitToWindowButton.TextAlign = System.Drawing.StringAlignment.Center;
				this.fitToWindowButton.TextLeftMargin = 2;
				this.fitToWindowButton.TextRightMargin = 2;
				// 
				// zoomOutButton
				// 
				this.zoomOutButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
				this.zoomOutButton.BackColor = System.Drawing.Color.Transparent;
				this.zoomOutButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
				this.zoomOutButton.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_ZoomOut;
				this.zoomOutButton.DialogResult = System.Windows.Forms.DialogResult.None;
				this.zoomOutButton.Enabled = false;
				this.zoomOutButton.HyperlinkStyle = false;
				this.zoomOutButton.ImageMargin = 2;
				this.zoomOutButton.LeftImage = null;
				this.zoomOutButton.Location = new System.Drawing.Point(477, 1);
				this.zoomOutButton.Name = "zoomOutButton";
				this.zoomOutButton.PushStyle = true;
				this.zoomOutButton.RightImage = null;
				this.zoomOutButton.Size = new System.Drawing.Size(21, 21);
				this.zoomOutButton.TabIndex = 7;
				this.zoomOutButton.TextAlign = System.Drawing.StringAlignment.Center;
				this.zoomOutButton.TextLeftMargin = 2;
				this.zoomOutButton.TextRightMargin = 2;
				// 
				// zoomInButton
				// 
				this.zoomInButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
				this.zoomInButton.BackColor = System.Drawing.Color.Transparent;
				this.zoomInButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
				this.zoomInButton.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_ZoomIn;
				this.zoomInButton.DialogResult = System.Windows.Forms.DialogResult.None;
				this.zoomInButton.Enabled = false;
				this.zoomInButton.HyperlinkStyle = false;
				this.zoomInButton.ImageMargin = 2;
				this.zoomInButton.LeftImage = null;
				this.zoomInButton.Location = new System.Drawing.Point(500, 1);
				this.zoomInButton.Name = "zoomInButton";
				this.zoomInButton.PushStyle = true;
				this.zoomInButton.RightImage = null;
				this.zoomInButton.Size = new System.Drawing.Size(21, 21);
				this.zoomInButton.TabIndex = 8;
				this.zoomInButton.TextAlign = System.Drawing.StringAlignment.Center;
				this.zoomInButton.TextLeftMargin = 2;
				this.zoomInButton.TextRightMargin = 2;
				// 
				// routePanel
				// 
				this.routePanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
				this.routePanel.BackColor = System.Drawing.Color.Transparent;
				this.routePanel.BorderColor = System.Drawing.Color.Gray;
				this.routePanel.Controls.Add(this.routeControl);
				this.routePanel.HeadingBackColor = System.Drawing.Color.LightBlue;
				this.routePanel.HeadingFont = null;
				this.routePanel.HeadingLeftMargin = 0;
				this.routePanel.HeadingText = null;
				this.routePanel.HeadingTextColor = System.Drawing.Color.Black;
				this.routePanel.HeadingTopMargin = 3;
				this.routePanel.Location = new System.Drawing.Point(0, 23);
				this.routePanel.Name = "routePanel";
				this.routePanel.Size = new System.Drawing.Size(524, 222);
				this.routePanel.TabIndex = 1;
				// 
				// routeControl
				// 
				this.routeControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
				this.routeControl.Dock = System.Windows.Forms.DockStyle.Fill;
				this.routeControl.Location = new System.Drawing.Point(2, 2);
				this.routeControl.Name = "routeControl";
				this.routeControl.Size = new System.Drawing.Size(519, 217);
				this.routeControl.TabIndex = 0;
				// 
				// saveImageButton
				// 
				this.saveImageButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
				this.saveImageButton.BackColor = System.Drawing.Color.Transparent;
				this.saveImageButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
				this.saveImageButton.CenterImage = null;
				this.saveImageButton.DialogResult = System.Windows.Forms.DialogResult.None;
				this.saveImageButton.Enabled = false;
				this.saveImageButton.HyperlinkStyle = false;
				this.saveImageButton.ImageMargin = 2;
				this.saveImageButton.LeftImage = null;
				this.saveImageButton.Location = new System.Drawing.Point(429, 1);
				this.saveImageButton.Name = "saveImageButton";
				this.saveImageButton.PushStyle = true;
				this.saveImageButton.RightImage = null;
				this.saveImageButton.Size = new System.Drawing.Size(21, 21);
				this.saveImageButton.TabIndex = 9;
				this.saveImageButton.TextAlign = System.Drawing.StringAlignment.Center;
				this.saveImageButton.TextLeftMargin = 2;
				this.saveImageButton.TextRightMargin = 2;
				// 
				// RouteControlWithToolbar
				// 
				this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
				this.Controls.Add(this.routePanel);
				this.Controls.Add(this.toolsPanel);
				this.Name = "RouteControlWithToolbar";
				this.Size = new System.Drawing.Size(524, 245);
				this.toolsPanel.ResumeLayout(false);
				this.pointerModeToolStripContainer.ResumeLayout(false);
				this.pointerModeToolStripContainer.PerformLayout();
				this.routePanel.ResumeLayout(false);
				this.ResumeLayout(false);

			}

			#endregion

			#region Private members
			private IContainer components;
      private System.Windows.Forms.Panel toolsPanel;
      private DravoVanSoftware.Common.Visuals.Panel routePanel;
      private RouteControl routeControl;
      private DravoVanSoftware.Common.Visuals.Button fitToWindowButton;
      private DravoVanSoftware.Common.Visuals.Button zoomOutButton;
      private DravoVanSoftware.Common.Visuals.Button zoomInButton;
      private System.Windows.Forms.ToolTip toolTip;
      private DravoVanSoftware.Common.Visuals.Button refreshButton;
      private DravoVanSoftware.Common.Visuals.Button pointerModeButton;
      private System.Windows.Forms.Panel pointerToolbarPanel;
      private DravoVanSoftware.Common.Visuals.Button lapTypeButton;
      private System.Windows.Forms.ToolStripContainer pointerModeToolStripContainer;
			private DravoVanSoftware.Common.Visuals.Button saveImageButton;
			#endregion
		}
}
