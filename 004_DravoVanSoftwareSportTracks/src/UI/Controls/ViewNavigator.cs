using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Util;
using System.Drawing.Drawing2D;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
	///<summary>
	/// Control used for navigation in SportTracks by displaying one view at a time with navigation buttons in a heading.
	/// This control manages all navigation events between the display and the current navigation stack.
	///</summary>
	class ViewNavigator : UserControl
	{
		private ViewNavigationManager navigationManager = new ViewNavigationManager();

		#region Constructors and Events - ViewNavigator

		///<summary>
		/// Constructs an empty <see cref="ViewNavigator"/> 
		///</summary>
		public ViewNavigator()
		{
			//Enable transparent background color (alpha) depends on the Parent to draw background
			this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);

			// The heading controls must exist before the buttons and event handlers below are
			// attached to them.
			InitializeComponent();

			//Pair the buttons with the same navigationManager
			buttons.NavigationManager = navigationManager;

			//Hook up events
			labelSubtitle.Paint += new PaintEventHandler(labelSubtitle_Paint);
			labelSubtitle.LinkClicked += new LinkLabelLinkClickedEventHandler(labelSubtitle_LinkClicked);
			// All heading text comes from the manager's events, so the heading stays in step with
			// the manager's current view.
			navigationManager.ViewChanged += new EventHandler(navigationManager_ViewChanged);
			navigationManager.ViewPropertyChanged += new PropertyChangedEventHandler(navigationManager_ViewPropertyChanged);
		}

		///<summary>
		/// The control that the <see cref="ViewNavigationManager"/> will host the views in.
		///</summary>
		public System.Windows.Forms.Panel ViewContentPanel { set { navigationManager.ViewContentPanel = value; } }

		///<summary>
		/// Invoked when the <see cref="CurrentView"/> changes.
		///</summary>
		public event EventHandler ViewChanged;
		#endregion

		#region Properties - ViewNavigator

		///<summary>
		/// The view currenly being displayed based on the navigation location.
		///</summary>
		public IView CurrentView { get { return navigationManager.CurrentView; } }

		///<summary>
		/// Override the ViewHeading subtitle with the specified text.
		///</summary>
		public String SubTitleText
		{
			set
			{
				// The three leading spaces leave room for the dot drawn at the left in
				// labelSubtitle_Paint. RefreshLinkArea relies on them: text longer than 3
				// characters means a subtitle is present, and the link starts at index 3.
				if (value == null || value.Length == 0)
					labelSubtitle.Text = "";
				else
					labelSubtitle.Text = "   " + value;

				// Link area and visibility are settled first, then the label is placed beside the
				// title.
				RefreshLinkArea();
				PositionControls();
			}
		}

		bool bSubTitleHyperlink = false;
		public bool SubTitleHyperlink
		{
			get { return bSubTitleHyperlink; }
			set
			{
				bSubTitleHyperlink = value;
				RefreshLinkArea();
			}
		}
		#endregion

		#region Public Methods and Event Handlers - ViewNavigator

		///<summary>
		/// Refreshes the current theme
		///</summary>
		public void ThemeChanged(ITheme visualTheme)
		{
			panelHeading.ThemeChanged(visualTheme);

			// Make the link behave as normal text but still draw the underline portion when supposed to
			labelSubtitle.ForeColor = visualTheme.MainHeaderText;
			// All link colours equal the text colour, so the link is marked only by the underline
			// shown on hover.
			labelSubtitle.LinkColor = labelSubtitle.ForeColor;
			labelSubtitle.VisitedLinkColor = labelSubtitle.ForeColor;
			labelSubtitle.ActiveLinkColor = labelSubtitle.ForeColor;
			//Make sure the backColor is also transparent for overlapping onto the banner
			labelSubtitle.BackColor = Color.FromArgb(0, Color.Black);

			navigationManager.ThemeChanged(visualTheme);
		}

		///<summary>
		/// Refreshes the UI in the event of a language change
		///</summary>
		public void UICultureChanged(CultureInfo culture)
		{
			// Refresh the heading texts from the current view
			if (CurrentView != null)
			{
				// Title and subtitle are read from the view again so they appear in the new
				// language.
				panelHeading.Text = CurrentView.Title;
				SubTitleText = CurrentView.SubTitle;
			}

			navigationManager.UICultureChanged(culture);
			buttons.UICultureChanged(culture);
		}

		///<summary>
		/// Pushes the view on the stack, clearing the forward stack.
		///</summary>
		///<param name="view">The new <see cref="CurrentView"/></param>
		///<param name="bookmark">The bookmark data to hold for this view.</param>
		public void GoTo(IView view, string bookmark)
		{
			navigationManager.GoTo(view, bookmark);
		}

		///<summary>
		/// Goes back one view and resets the bookmark for the current view.
		///</summary>
		public void GoBack()
		{
			navigationManager.GoBack();
		}

		///<summary>
		/// Goes forward one view and resets the bookmark for the current view.
		///</summary>
		public void GoForward()
		{
			navigationManager.GoForward();
		}

		///<summary>
		/// Draws fixed, rounded end of subtitle link line (ensures crisp like highlight lines elsewhere)
		///</summary>
		void labelSubtitle_Paint(object sender, PaintEventArgs e)
		{
			// Nothing is drawn for an empty subtitle.
			if (labelSubtitle.Text.Length > 0)
			{
				using (Brush brush = new SolidBrush(labelSubtitle.ForeColor))
				{
					// The caller's smoothing mode is saved and restored after drawing.
					SmoothingMode cSmoothing = e.Graphics.SmoothingMode;
					e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

					// Draw the link area mini-arrow by hand, instead of waiting to set LinkArea for Label before measuring
					if (bSubTitleHyperlink)
					{
						SizeF size = e.Graphics.MeasureString(labelSubtitle.Text, labelSubtitle.Font);
						// The arrow sits 6 px past the measured end of the text: text 100 px wide
						// gives x = 106, or Width - 106 in right-to-left layout.
						int nLinkAreaWidth = (int)(size.Width + 6);
						int nHorSpot = RightToLeft == RightToLeft.No ? nLinkAreaWidth : labelSubtitle.Width - nLinkAreaWidth;
						// Half-height of the arrow is 30% of the font height, at least 4. A font
						// height of 20 gives 6: a triangle 12 px tall, centred on the font's
						// midline, with its tip 5 px out toward the reading direction.
						int nArrowSize = (int)Math.Max(4, Math.Round(labelSubtitle.Font.Height * 0.3));
						int nVertSpot = labelSubtitle.Font.Height / 2 - nArrowSize;
						int nDir = RightToLeft == RightToLeft.No ? 1 : -1;
						Point[] points = new Point[] { new Point(nHorSpot, nVertSpot), new Point(nHorSpot, nVertSpot + nArrowSize * 2 - 1), new Point(nHorSpot + (nArrowSize - 1) * nDir, nVertSpot + nArrowSize), new Point(nHorSpot + (nArrowSize - 1) * nDir, nVertSpot + nArrowSize - 1), new Point(nHorSpot, nVertSpot) };
						e.Graphics.FillPolygon(brush, points);
					}

					// A 5 px dot at the left edge, or the right edge in right-to-left layout,
					// inside the padding spaces.
					int nRadius = 5;
					int nHor = RightToLeft == RightToLeft.No ? 0 : labelSubtitle.Width - nRadius;
					e.Graphics.FillEllipse(brush, new Rectangle(nHor, 4, nRadius, nRadius));

					e.Graphics.SmoothingMode = cSmoothing;
				}
			}
		}
		#endregion

		#region Private Methods and Event Handlers - ViewNavigator

		///<summary>
		/// Forwards the click to the <see cref="CurrentView"/> so it can do it's own logic for handling the event.
		///</summary>
		void labelSubtitle_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			IView view = navigationManager.CurrentView;
			if (view != null)
				view.SubTitleClicked(labelSubtitle.Parent.RectangleToScreen(labelSubtitle.Bounds));
		}
		///<summary>
		/// Updates the view heading when changes happen in the current view (since properties of the view can change
		/// without re-triggering the ViewChanged event).
		///</summary>
		void navigationManager_ViewPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (CurrentView != null)
			{
				// Only these three property names are handled, and they must match the view's
				// names exactly; any other change leaves the heading as it is.
				switch (e.PropertyName)
				{
					case "Title":
						panelHeading.Text = CurrentView.Title;
						PositionControls();
						break;
					case "SubTitle":
						SubTitleText = CurrentView.SubTitle;
						PositionControls();
						break;
					case "SubTitleHyperlink":
						SubTitleHyperlink = CurrentView.SubTitleHyperlink;
						PositionControls();
						break;
				}
			}
		}

		///<summary>
		/// Updates the view heading when the view changes.
		///</summary>
		void navigationManager_ViewChanged(object sender, EventArgs e)
		{
			if (CurrentView != null)
			{
				panelHeading.Text = CurrentView.Title;
				SubTitleText = CurrentView.SubTitle;
				SubTitleHyperlink = CurrentView.SubTitleHyperlink;
			}
			// Raised even when there is no current view.
			FireViewChanged();
		}

		///<summary>
		/// Fires <see cref="ViewChanged"/> event handler
		///</summary>
		private void FireViewChanged()
		{
			if (ViewChanged != null)
				ViewChanged(this, new EventArgs());
		}

		///<summary>
		/// Overrides the default scale process to handle changing the fonts for the view heading.
		///</summary>
		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			base.ScaleControl(factor, specified);
			// The banner is scaled with the other child controls; the subtitle is placed again
			// beside the scaled title.
			PositionControls();
		}

		///<summary>
		/// Adjusts the sizes of the subtitle so it appears adjacent to the view heading.
		///</summary>
		private void PositionControls()
		{
			using (Graphics g = panelHeading.CreateGraphics())
			using (Font fromFont = panelHeading.CreateStyleFont())
			{
				// The title is measured with the banner's style font, shrunk by 2% and followed by
				// a 5 px gap: a 200 px title puts the subtitle at x = 201, with the rest of the
				// banner width left for the subtitle.
				int nTitleWidth = (int)(g.MeasureString(panelHeading.Text, fromFont).Width * 0.98) + 5;
				int nSubTitleWidth = panelHeading.Width - nTitleWidth;

				// In right-to-left layout the subtitle starts at 0 and the title takes the right
				// side.
				int nHorSpot = RightToLeft == RightToLeft.No ? nTitleWidth : 0;
				// Centres the label, which is 16 px high in the designer, in the banner: a banner
				// height of 36 gives y = 10.
				int nVertSpot = panelHeading.Height / 2 - 8;

				// The label is moved only when its place or width has changed, so no layout pass
				// is triggered when nothing moved.
				if (nHorSpot != labelSubtitle.Location.X
					|| nVertSpot != labelSubtitle.Location.Y
					|| nSubTitleWidth != labelSubtitle.Width)
				{
					labelSubtitle.Location = new Point(nHorSpot, nVertSpot);
					labelSubtitle.Width = nSubTitleWidth;
				}
			}
		}

		///<summary>
		/// Updates the link area of the subtitle and shows it only when it has text.
		///</summary>
		private void RefreshLinkArea()
		{
			// Clearing first means no link is left behind when the hyperlink is turned off or the
			// text changes.
			labelSubtitle.Links.Clear();

			if (labelSubtitle.Text.Length > 3)
			{
				if (bSubTitleHyperlink)
					labelSubtitle.LinkArea = new LinkArea(3, labelSubtitle.Text.Length - 3);
				labelSubtitle.Visible = true;
			}
			else
				labelSubtitle.Visible = false;
		}

		#region Windows Designer Objects - ViewNavigator

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
			private System.ComponentModel.IContainer components;
			private System.Windows.Forms.LinkLabel labelSubtitle;
			private ViewNavigatorButtons buttons;
		private ActionBanner panelHeading;

			/// <summary> 
			/// Required method for Designer support - do not modify 
			/// the contents of this method with the code editor.
			///</summary>
			private void InitializeComponent()
			{
			this.panelHeading = new DravoVanSoftware.Common.Visuals.ActionBanner();
			this.labelSubtitle = new System.Windows.Forms.LinkLabel();
			this.buttons = new DravoVanSoftware.SportTracks.UI.Controls.ViewNavigatorButtons();
			this.panelHeading.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelHeading
			// 
			this.panelHeading.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.panelHeading.BackColor = System.Drawing.Color.Transparent;
			this.panelHeading.Controls.Add(this.labelSubtitle);
			this.panelHeading.HasMenuButton = false;
			this.panelHeading.Location = new System.Drawing.Point(0, 0);
			this.panelHeading.MinimumSize = new System.Drawing.Size(180, 0);
			this.panelHeading.Name = "panelHeading";
			this.panelHeading.Size = new System.Drawing.Size(280, 36);
			this.panelHeading.Style = DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle.Header;
			this.panelHeading.TabIndex = 0;
			this.panelHeading.UseStyleFont = true;
			// 
			// labelSubtitle
			// 
			this.labelSubtitle.ActiveLinkColor = System.Drawing.Color.RoyalBlue;
			this.labelSubtitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.labelSubtitle.DisabledLinkColor = System.Drawing.Color.DimGray;
			this.labelSubtitle.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelSubtitle.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.labelSubtitle.Location = new System.Drawing.Point(107, 20);
			this.labelSubtitle.Name = "labelSubtitle";
			this.labelSubtitle.Size = new System.Drawing.Size(169, 16);
			this.labelSubtitle.TabIndex = 1;
			this.labelSubtitle.VisitedLinkColor = System.Drawing.Color.Blue;
			// 
			// buttons
			// 
			this.buttons.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttons.BackColor = System.Drawing.Color.Transparent;
			this.buttons.Location = new System.Drawing.Point(280, 0);
			this.buttons.Margin = new System.Windows.Forms.Padding(0);
			this.buttons.Name = "buttons";
			this.buttons.Size = new System.Drawing.Size(218, 36);
			this.buttons.TabIndex = 1;
			// 
			// ViewNavigator
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.buttons);
			this.Controls.Add(this.panelHeading);
			this.MinimumSize = new System.Drawing.Size(410, 0);
			this.Name = "ViewNavigator";
			this.Size = new System.Drawing.Size(500, 36);
			this.panelHeading.ResumeLayout(false);
			this.ResumeLayout(false);

			}

		#endregion
		#endregion
	}
}
