namespace DravoVanSoftware.SportTracks.UI.Controls
{
    partial class RoutePanelWithBanner
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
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
            this.bannerRoute = new DravoVanSoftware.Common.Visuals.ActionBanner();
            this.btnViewMaximize = new DravoVanSoftware.Common.Visuals.Button();
            this.animationBusy = new DravoVanSoftware.Common.Visuals.Animation();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panelRoute = new DravoVanSoftware.SportTracks.UI.Controls.RoutePanel();
            this.bannerRoute.SuspendLayout();
            this.SuspendLayout();
            // 
            // bannerRoute
            // 
            this.bannerRoute.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.bannerRoute.BackColor = System.Drawing.Color.Transparent;
            this.bannerRoute.Controls.Add(this.btnViewMaximize);
            this.bannerRoute.Controls.Add(this.animationBusy);
            this.bannerRoute.HasMenuButton = true;
            this.bannerRoute.Location = new System.Drawing.Point(0, 0);
            this.bannerRoute.Name = "bannerRoute";
            this.bannerRoute.Size = new System.Drawing.Size(400, 24);
            this.bannerRoute.Style = DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle.Default;
            this.bannerRoute.TabIndex = 2;
            this.bannerRoute.Text = "Route";
            this.bannerRoute.UseStyleFont = true;
            // 
            // btnViewMaximize
            // 
            this.btnViewMaximize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnViewMaximize.BackColor = System.Drawing.Color.Transparent;
            this.btnViewMaximize.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.btnViewMaximize.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_View_2Pane_LowerHalf;
            this.btnViewMaximize.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnViewMaximize.HyperlinkStyle = false;
            this.btnViewMaximize.ImageMargin = 2;
            this.btnViewMaximize.LeftImage = null;
            this.btnViewMaximize.Location = new System.Drawing.Point(353, 1);
            this.btnViewMaximize.Name = "btnViewMaximize";
            this.btnViewMaximize.PushStyle = true;
            this.btnViewMaximize.RightImage = null;
            this.btnViewMaximize.Size = new System.Drawing.Size(21, 21);
            this.btnViewMaximize.TabIndex = 5;
            this.btnViewMaximize.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnViewMaximize.TextLeftMargin = 2;
            this.btnViewMaximize.TextRightMargin = 2;
            // 
            // animationBusy
            // 
            this.animationBusy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.animationBusy.BackColor = System.Drawing.Color.Transparent;
            this.animationBusy.FrameSpeedMs = 40;
            this.animationBusy.Images = new System.Drawing.Image[0];
            this.animationBusy.Location = new System.Drawing.Point(329, 2);
            this.animationBusy.Name = "animationBusy";
            this.animationBusy.Size = new System.Drawing.Size(18, 18);
            this.animationBusy.TabIndex = 3;
            // 
            // panelRoute
            // 
            this.panelRoute.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panelRoute.BackColor = System.Drawing.Color.Transparent;
            this.panelRoute.Location = new System.Drawing.Point(0, 25);
            this.panelRoute.Name = "panelRoute";
            this.panelRoute.ShowMapTools = false;
            this.panelRoute.Size = new System.Drawing.Size(400, 175);
            this.panelRoute.TabIndex = 3;
            // 
            // RoutePanelWithBanner
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.panelRoute);
            this.Controls.Add(this.bannerRoute);
            this.Name = "RoutePanelWithBanner";
            this.Size = new System.Drawing.Size(400, 200);
            this.bannerRoute.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private DravoVanSoftware.Common.Visuals.ActionBanner bannerRoute;
        private DravoVanSoftware.Common.Visuals.Animation animationBusy;
        private RoutePanel panelRoute;
        private System.Windows.Forms.ToolTip toolTip;
        private DravoVanSoftware.Common.Visuals.Button btnViewMaximize;

    }
}
