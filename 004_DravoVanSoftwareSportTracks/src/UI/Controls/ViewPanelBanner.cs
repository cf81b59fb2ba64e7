/*
 * A banner control built on ActionBanner that carries one small push button for switching a view
 * panel's layout state. The button's image follows ViewState, its visibility follows
 * HasViewStateButton, and its clicks are passed on to subscribers of ViewStateButtonClicked
 * through a stored delegate. Resizing or changing right-to-left direction moves the button to sit
 * near the trailing edge, leaving extra room when HasMenuButton is true.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
	/// <summary>
	/// Represents the banner for an application page
	/// </summary>
	public class ViewPanelBanner : ActionBanner 
	{
    private System.ComponentModel.IContainer components = null;
    private DravoVanSoftware.Common.Visuals.Button viewStateButton;
    /// <summary>
    /// Combined subscribers of ViewStateButtonClicked; it stays null until one is added, so the
    /// click handler checks it before invoking.
    /// </summary>
    private EventHandler pw;
    private ViewPanel.PanelState viewState;

    protected override void Dispose(bool disposing) {
      if (disposing && components != null)
        components.Dispose();

      base.Dispose(disposing);
    }

    #region Component Designer generated code

    private void InitializeComponent() {
      viewStateButton = new DravoVanSoftware.Common.Visuals.Button();
      this.SuspendLayout();
      // 
      // viewStateButton
      // 
      viewStateButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      viewStateButton.BackColor = System.Drawing.Color.Transparent;
      viewStateButton.BorderColor = System.Drawing.Color.FromArgb(((int) (((byte) (100)))), ((int) (((byte) (40)))), ((int) (((byte) (50)))), ((int) (((byte) (120)))));
      viewStateButton.DialogResult = System.Windows.Forms.DialogResult.None;
      viewStateButton.HyperlinkStyle = false;
      viewStateButton.ImageMargin = 2;
      viewStateButton.LeftImage = null;
      viewStateButton.Location = new System.Drawing.Point(448, 1);
      viewStateButton.Name = "btnViewState";
      viewStateButton.PushStyle = true;
      viewStateButton.RightImage = null;
      viewStateButton.Size = new System.Drawing.Size(21, 21);
      viewStateButton.TabIndex = 0;
      viewStateButton.TextAlign = System.Drawing.StringAlignment.Center;
      viewStateButton.TextLeftMargin = 2;
      viewStateButton.TextRightMargin = 2;
      this.Controls.Add(viewStateButton);
      // 
      // ViewPanelBanner
      // 
      this.Name = "ViewPanelBanner";
      this.Size = new System.Drawing.Size(492, 24);
      this.ResumeLayout(false);

    }
    #endregion

    private bool hasViewStateButton = true;

		public ViewPanelBanner()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

      // setup the images
      this.viewStateButton.CenterImage = CommonResources.Images.View1Pane16;
      // Clicks are forwarded with the button, not the banner, as sender.
      viewStateButton.Click += delegate(object sender, EventArgs e) {
        if (pw != null)
          pw(sender, e);
      };
		}

    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Browsable(false)]
    public ViewPanel.PanelState ViewState {
      get {
        return viewState;
      }
      set {
        this.viewState = value;
        // Replaces the View1Pane16 image set in the constructor with the image ViewPanel supplies
        // for this state.
        this.viewStateButton.CenterImage = ViewPanel.ImageForPanelState(viewState);
      }
    }

    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Browsable(false)]
    public virtual bool HasViewStateButton {
      get {
        return hasViewStateButton;
      }
      set {
        hasViewStateButton = value;
        viewStateButton.Visible = hasViewStateButton;
      }
    }

    public event EventHandler ViewStateButtonClicked
    {
      add { pw = (EventHandler)Delegate.Combine(pw, value); }
      remove { pw = (EventHandler)Delegate.Remove(pw, value); }
    }

    protected DravoVanSoftware.Common.Visuals.Button ViewStateButton {
      get {
        return viewStateButton;
      }
    }

    override protected void OnResize(System.EventArgs eventargs)
		{
			base.OnResize (eventargs);

			PositionViewStateButton();
		}

		override protected void OnRightToLeftChanged(System.EventArgs eventargs) 
		{
			base.OnRightToLeftChanged (eventargs);

			PositionViewStateButton ();
		}

		private void PositionViewStateButton()
		{
			// Skips positioning if a resize or direction change arrives before InitializeComponent
			// has created the button.
			if (viewStateButton != null)
			{
				// With the designer sizes, 492 - 21 - 5 = 466; with a menu button, 446; in
				// right-to-left, 492 - 446 - 21 = 25, mirroring the gap.
				int nPos = Width - viewStateButton.Width - 5;
          
				if (HasMenuButton)
				{
					nPos -= 20;
				}

				if (RightToLeft == System.Windows.Forms.RightToLeft.Yes)
				{
					nPos = Width - nPos - viewStateButton.Width;
				}

				viewStateButton.Left = nPos;
			}
		}
	}
}
