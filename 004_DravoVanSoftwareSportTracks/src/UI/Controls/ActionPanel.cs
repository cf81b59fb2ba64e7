/*
 * A collapsible panel that lists actions as hyperlink-style buttons, one per row of a table
 * layout, with a toggle button that hides or shows the list. Assigning Actions first unsubscribes
 * and disposes the old buttons, then builds one button per action and listens to each action's
 * property changes so its button keeps tracking it. Collapsing, reassigning actions or a change in
 * an action's visibility drops the cached preferred size and requests layout, so GetPreferredSize
 * recomputes the height. ThemeChanged chooses black or white chevrons from the brightness of the
 * header text. A click runs the action with the button's screen rectangle, and any exception it
 * throws is shown in a message box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
   /// <summary>
   /// Panel with clickable menu-type items and expand/collapse support.
   /// </summary>
   /// <seealso cref="DravoVanSoftware.Common.Visuals.IAction"/>
   /// <seealso cref="DravoVanSoftware.Common.Visuals.Panel"/>
	internal class ActionPanel : UserControl
	{
		/// <summary>
		/// Each visible action takes this height plus one pixel for its border, both in its row
		/// style and in the preferred-height sum.
		/// </summary>
		private const int ButtonHeight = 20;

		private System.ComponentModel.IContainer components = null;
		private DravoVanSoftware.Common.Visuals.Panel panel;
		private DravoVanSoftware.Common.Visuals.Button expandCollapseButton;
		private System.Windows.Forms.TableLayoutPanel actionsTableLayoutPanel;
		private System.Windows.Forms.TableLayoutPanel expandCollapseTableLayoutPanel;

		private DravoVanSoftware.Common.Visuals.ITheme theme;

		private bool showCollapseButton = true;
		private IList<IAction> actions = new List<IAction>();
		/// <summary>
		/// Lets a property-change sender be matched to its button, and lets ClearActions
		/// unsubscribe and dispose each button; Dictionary.Add throws if the same action is added
		/// twice.
		/// </summary>
		private IDictionary<IAction, DravoVanSoftware.Common.Visuals.Button> actionControls = new Dictionary<IAction, DravoVanSoftware.Common.Visuals.Button>();
		private bool collapsed = false;
		private Image imageExpand, imageCollapse;
		/// <summary>
		/// Size.Empty marks the cache as stale; GetPreferredSize refills it and
		/// PreferredSizeChanged resets it.
		/// </summary>
		private Size preferredSize = Size.Empty;
		/// <summary>
		/// One handler instance is used for every subscription in AddAction and every removal in
		/// ClearActions.
		/// </summary>
		private PropertyChangedEventHandler actionPropertyChangedHandler;

		public ActionPanel()
		{
			InitializeComponent();
			
			// White chevrons are the default until ThemeChanged picks a set; the call at the end
			// of the constructor replaces the black image set in InitializeComponent.
			imageExpand = DravoVanSoftware.SportTracks.Properties.Resources.Image_16_DownDoubleChevronWhite;
			imageCollapse = DravoVanSoftware.SportTracks.Properties.Resources.Image_16_UpDoubleChevronWhite;
			expandCollapseButton.Click += delegate
			{
				Collapsed = !Collapsed;
			};

			actionPropertyChangedHandler = new PropertyChangedEventHandler(OnActionPropertyChanged);
			RefreshOpenCloseImage();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.panel = new DravoVanSoftware.Common.Visuals.Panel();
			this.expandCollapseTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.expandCollapseButton = new DravoVanSoftware.Common.Visuals.Button();
			this.actionsTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.panel.SuspendLayout();
			this.expandCollapseTableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel
			// 
			this.panel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panel.BackColor = System.Drawing.Color.Transparent;
			this.panel.Border = (DravoVanSoftware.Common.Visuals.ControlBorder.Style)6;
			this.panel.BorderColor = System.Drawing.Color.Gray;
			this.panel.Controls.Add(this.expandCollapseTableLayoutPanel);
			this.panel.Controls.Add(this.actionsTableLayoutPanel);
			this.panel.HeadingBackColor = System.Drawing.Color.LightBlue;
			this.panel.HeadingFont = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.panel.HeadingLeftMargin = 3;
			this.panel.HeadingText = "";
			this.panel.HeadingTextColor = System.Drawing.Color.Black;
			this.panel.HeadingTopMargin = 3;
			this.panel.Location = new System.Drawing.Point(0, 0);
			this.panel.Name = "panel";
			this.panel.RightGradientColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.panel.RightGradientPercent = 0.3;
			this.panel.Size = new System.Drawing.Size(150, 150);
			this.panel.TabIndex = 0;
			// 
			// expandCollapseTableLayoutPanel
			// 
			this.expandCollapseTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.expandCollapseTableLayoutPanel.ColumnCount = 1;
			this.expandCollapseTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.expandCollapseTableLayoutPanel.Controls.Add(this.expandCollapseButton, 0, 0);
			this.expandCollapseTableLayoutPanel.Location = new System.Drawing.Point(3, 3);
			this.expandCollapseTableLayoutPanel.Name = "expandCollapseTableLayoutPanel";
			this.expandCollapseTableLayoutPanel.RowCount = 1;
			this.expandCollapseTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.expandCollapseTableLayoutPanel.Size = new System.Drawing.Size(141, 19);
			this.expandCollapseTableLayoutPanel.TabIndex = 3;
			// 
			// expandCollapseButton
			// 
			this.expandCollapseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.expandCollapseButton.BackColor = System.Drawing.Color.Transparent;
			this.expandCollapseButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
			this.expandCollapseButton.CenterImage = DravoVanSoftware.SportTracks.Properties.Resources.Image_16_DownDoubleChevronBlack;
			this.expandCollapseButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.expandCollapseButton.HyperlinkStyle = false;
			this.expandCollapseButton.ImageMargin = 2;
			this.expandCollapseButton.LeftImage = null;
			this.expandCollapseButton.Location = new System.Drawing.Point(122, 0);
			this.expandCollapseButton.Margin = new System.Windows.Forms.Padding(0);
			this.expandCollapseButton.Name = "expandCollapseButton";
			this.expandCollapseButton.PushStyle = true;
			this.expandCollapseButton.RightImage = null;
			this.expandCollapseButton.Size = new System.Drawing.Size(19, 19);
			this.expandCollapseButton.TabIndex = 1;
			this.expandCollapseButton.TabStop = false;
			this.expandCollapseButton.TextAlign = System.Drawing.StringAlignment.Center;
			this.expandCollapseButton.TextLeftMargin = 2;
			this.expandCollapseButton.TextRightMargin = 2;
			// 
			// actionsTableLayoutPanel
			// 
			this.actionsTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.actionsTableLayoutPanel.ColumnCount = 1;
			this.actionsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.actionsTableLayoutPanel.Location = new System.Drawing.Point(1, 27);
			this.actionsTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
			this.actionsTableLayoutPanel.Name = "actionsTableLayoutPanel";
			this.actionsTableLayoutPanel.RowCount = 1;
			this.actionsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.actionsTableLayoutPanel.Size = new System.Drawing.Size(146, 119);
			this.actionsTableLayoutPanel.TabIndex = 2;
			// 
			// ActionPanel
			// 
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.panel);
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "ActionPanel";
			this.panel.ResumeLayout(false);
			this.expandCollapseTableLayoutPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		[Browsable(false),
		 DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Heading
		{
			get { return panel.HeadingText; }
			set { panel.HeadingText = value; }
		}

		[Browsable(false),
		 DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ShowCollapseButton
		{
			get { return showCollapseButton; }
			set
			{
				showCollapseButton = value;
				expandCollapseButton.Visible = showCollapseButton;
			}
		}

		[Browsable(false),
		 DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Collapsed
		{
			get { return collapsed; }
			set
			{
				if (collapsed != value)
				{
					collapsed = value;
					// Hiding the table hides every action row at once, and the size reset below
					// shrinks the control to its header.
					actionsTableLayoutPanel.Visible = !collapsed;
					RefreshOpenCloseImage();
					PreferredSizeChanged();
				}
			}
		}

		[Browsable(false),
		 DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IList<IAction> Actions
		{
			// The setter replaces all existing actions; a null list throws in the foreach, and an
			// empty list leaves only the filler row.
			set
			{
				ClearActions();
				foreach (IAction action in value)
				{
					AddAction(action);
				}

				PreferredSizeChanged();
			}
		}

		public void ThemeChanged(DravoVanSoftware.Common.Visuals.ITheme visualTheme)
		{
			theme = visualTheme;
			panel.ThemeChanged(visualTheme);

			this.panel.BackColor = visualTheme.Window;
			this.expandCollapseButton.BackColor = Color.Transparent;

			// GetBrightness returns a value from 0 to 1, so dark header text (below 0.5) gets
			// black chevrons and light text gets white ones.
			if (theme.MainHeaderText.GetBrightness() < 0.5)
			{
				imageExpand = DravoVanSoftware.SportTracks.Properties.Resources.Image_16_DownDoubleChevronBlack;
				imageCollapse = DravoVanSoftware.SportTracks.Properties.Resources.Image_16_UpDoubleChevronBlack;
			}
			else
			{
				imageExpand = DravoVanSoftware.SportTracks.Properties.Resources.Image_16_DownDoubleChevronWhite;
				imageCollapse = DravoVanSoftware.SportTracks.Properties.Resources.Image_16_UpDoubleChevronWhite;
			}

			RefreshOpenCloseImage();
		}

		public void UICultureChanged(System.Globalization.CultureInfo culture)
		{
			// Only titles and arrow images are updated here; row heights and the cached preferred
			// size stay as they are.
			foreach (var entry in actionControls)
			{
				entry.Value.Text = entry.Key.Title;

				if (entry.Key.HasMenuArrow)
				{
					entry.Value.RightImage = (this.RightToLeft == System.Windows.Forms.RightToLeft.No) ?
						DravoVanSoftware.SportTracks.Properties.Resources.Image_16_MenuCascadeArrowRight :
						DravoVanSoftware.SportTracks.Properties.Resources.Image_16_MenuCascadeArrowLeft;
				}
			}
		}

		public override Size GetPreferredSize(Size proposedSize)
		{
			if (preferredSize == Size.Empty)
			{
				float width = 0;

				// Example: collapsed gives 31 + 3 = 34; expanded with three visible actions gives
				// 31 + 3 × 21 = 94, and with one visible action 52 is raised to 60. Width stays 0,
				// so the result's width is MinimumSize.Width.
				float height = 31;
				if (collapsed)
				{
					height += 3;
				}
				else
				{
					foreach (IAction action in actions)
					{
						if (action.Visible)
						{
							height += ButtonHeight + 1 /* border */;
						}
					}

					height = Math.Max(60, height);
				}

				preferredSize = new Size(
					Math.Max(MinimumSize.Width, (int)Math.Ceiling(width)),
					Math.Max(MinimumSize.Height, (int)Math.Ceiling(height)));
			}

			return preferredSize;
		}

		private void RefreshOpenCloseImage()
		{
			// While expanded the button shows the collapse image, and while collapsed the expand
			// image.
			expandCollapseButton.CenterImage = (!collapsed) ? imageCollapse : imageExpand;
		}

		private void OnActionPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			bool preferredSizeChanged = false;

			// Entries are compared to the sender by reference; a sender that is not listed changes
			// nothing.
			foreach (var entry in actionControls)
			{
				if (entry.Key == sender)
				{
					IAction action = entry.Key;
					DravoVanSoftware.Common.Visuals.Button control = entry.Value;

					switch (e.PropertyName)
					{
						case "Title":
							control.Text = action.Title;
							break;

						case "Image":
							control.LeftImage = action.Image;
							break;

						case "Enabled":
							control.Enabled = action.Enabled;
							break;

						case "HasMenuArrow":
							control.RightImage =
								(action.HasMenuArrow) ?
								DravoVanSoftware.SportTracks.Properties.Resources.Image_16_MenuCascadeArrowRight :
								null;
							break;

						case "Visible":
							control.Visible = action.Visible;
							// A zero-height row keeps a hidden action from leaving a gap in the
							// list.
							actionsTableLayoutPanel.RowStyles[actionsTableLayoutPanel.GetRow(control)].Height =
								(action.Visible) ? ButtonHeight + 1 : 0;
							preferredSizeChanged = true;
							break;

						case "Greyed":
							if (sender is DravoVanSoftware.Common.Visuals.Fitness.ActionBase)
							{
								control.ForeColor = ((DravoVanSoftware.Common.Visuals.Fitness.ActionBase)sender).Greyed ?
									Color.FromArgb(100, Color.Black) :
									Color.Black;
							}
							break;
					}
				}
			}

			if (preferredSizeChanged)
			{
				PreferredSizeChanged();
			}
		}

		private void PreferredSizeChanged()
		{
			preferredSize = Size.Empty;
			// The cache is cleared before PerformLayout so the layout reads a freshly computed
			// size.
			PerformLayout();
		}

		private void ClearActions()
		{
			foreach (var entry in actionControls)
			{
				((INotifyPropertyChanged)entry.Key).PropertyChanged -= actionPropertyChangedHandler;
				actionsTableLayoutPanel.Controls.Remove(entry.Value);
				entry.Value.Dispose();
			}

			actions.Clear();
			actionControls.Clear();

			// Row styles are removed from the front until only the last one, the percent-sized
			// filler, is left.
			while (actionsTableLayoutPanel.RowStyles.Count > 1)
			{
				actionsTableLayoutPanel.RowStyles.RemoveAt(0);
			}
			actionsTableLayoutPanel.RowCount = 1;
		}

		private void AddAction(IAction action)
		{
			// Each action must also implement INotifyPropertyChanged, because the cast below
			// throws otherwise.
			actions.Add(action);

			((INotifyPropertyChanged)action).PropertyChanged += actionPropertyChangedHandler;

			CreateActionControl(action);
		}

		private void CreateActionControl(IAction action)
		{
			// Example: with RowCount 1, the new style is inserted at index 0 ahead of the filler,
			// RowCount becomes 2 and the button goes into row 0; the next action is inserted at
			// index 1, placed in row 1, and so on, so the filler always stays last.
			int height = (action.Visible) ? ButtonHeight + 1 : 0;

			actionsTableLayoutPanel.RowStyles.Insert(
				actionsTableLayoutPanel.RowCount - 1, new RowStyle(SizeType.Absolute, height));
			actionsTableLayoutPanel.RowCount++;

			DravoVanSoftware.Common.Visuals.Button button = new DravoVanSoftware.Common.Visuals.Button();
			button.HyperlinkStyle = true;
			button.Cursor = System.Windows.Forms.Cursors.Hand;
			button.TextAlign = StringAlignment.Near;
			button.Margin = new Padding(0, 0, 0, 1);
			button.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

			button.Text = action.Title;
			button.LeftImage = action.Image;
			button.Enabled = action.Enabled;
			button.Visible = action.Visible;
			if (action is DravoVanSoftware.Common.Visuals.Fitness.ActionBase)
			{
				button.ForeColor = ((DravoVanSoftware.Common.Visuals.Fitness.ActionBase)action).Greyed ? Color.FromArgb(100, Color.Black) : Color.Black;
			}

			if (action.HasMenuArrow)
			{
				button.RightImage = (this.RightToLeft == System.Windows.Forms.RightToLeft.No) ?
					DravoVanSoftware.SportTracks.Properties.Resources.Image_16_MenuCascadeArrowRight :
					DravoVanSoftware.SportTracks.Properties.Resources.Image_16_MenuCascadeArrowLeft;
			}

			// The delegate captures this action and this button, so each button runs only its own
			// action.
			button.Click += delegate { RunAction(action, button); };

			actionsTableLayoutPanel.Controls.Add(
				button, 0, actionsTableLayoutPanel.RowCount - 2);

			actionControls.Add(action, button);
		}

		private void RunAction(IAction action, Control control)
		{
			try
			{
				// The action receives the button's bounds, converted to screen coordinates through
				// its parent.
				action.Run(control.Parent.RectangleToScreen(control.Bounds));
			}
			catch (Exception e)
			{
				// Only the exception's message is shown; the control stays usable after the
				// failure.
				MessageBox.Show(e.Message);
			}
		}
	}
}
