/*
 * Shows a row of toggle-style buttons, one per dialog page, and swaps the matching page control in
 * and out of an external content panel. Setting Pages rebuilds the buttons in a table layout and
 * shows the first page when the current one is gone. A button click or a CurrentPage assignment
 * goes through ShowPage, which asks the visible page to hide and only then shows the new one. Page
 * controls are created lazily on first show and cached, with an error panel used when creation
 * fails. The stored theme and UI culture are pushed into the current page each time it is shown
 * and whenever they change.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;

using DravoVanSoftware.Common.Visuals;
using Button = DravoVanSoftware.Common.Visuals.Button;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
    /// <summary>
    /// Control to show a row of buttons to let a user divide controls onto specific pages
    /// </summary>
    public class PageSelectorButtonBar : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// One shared handler instance, so it can be detached and reattached on a page without
        /// stacking duplicate subscriptions.
        /// </summary>
        System.ComponentModel.PropertyChangedEventHandler pagePropertyChangedHandler;

        IList<IDialogPage> pages = new List<IDialogPage>();
        /// <summary>
        /// Holds each page's content control once it has been created, so later visits reuse it
        /// instead of calling CreatePageControl again.
        /// </summary>
        IDictionary<IDialogPage, Control> pageControls = new Dictionary<IDialogPage, Control>();
        IDictionary<IDialogPage, Button> pageButtons = new Dictionary<IDialogPage, Button>();

        /// <summary>
        /// currentPage is the page selected last, and currentVisiblePage is the page whose control
        /// is actually on screen. ShowCurrentPage brings the two back in line.
        /// </summary>
        private IDialogPage currentPage, currentVisiblePage;

        /// <summary>
        /// Button for one page that draws a tinted background when selected and a down arrow when
        /// selected or hovered. A click routes to ShowPage on the owning bar.
        /// </summary>
        private class PageButton : Button
        {
            PageSelectorButtonBar pageSelector;
            IDialogPage page;

            public PageButton(PageSelectorButtonBar pageSelector, IDialogPage page)
            {
                this.pageSelector = pageSelector;
                this.page = page;

                Margin = new Padding(0, 0, 5, 0);
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                WrapText = true;
                // The initial selection matches the bar's current page. Later changes are made by
                // ShowCurrentPage.
                Selected = (page == pageSelector.CurrentPage);
                Click += delegate(object sender, EventArgs e) { pageSelector.ShowPage(page); };
            }

            protected override void DrawBackground(Graphics graphics, Rectangle drawRect)
            {
                if (Selected)
                {
                    Color selectedColor = (pageSelector.Theme != null ? pageSelector.Theme.SubHeader : Color.Transparent);
                    // Without hover the theme's sub-header colour is drawn at alpha 200, so
                    // hovering makes the selected button look more solid.
                    if (!IsHovering) selectedColor = Color.FromArgb(200, selectedColor);
                    Rectangle selectedRect = new Rectangle(1, 1, drawRect.Width - 3, drawRect.Height - 2);
                    using (Brush selectedBrush = new SolidBrush(selectedColor))
                    {
                        graphics.FillRectangle(selectedBrush, selectedRect);
                    }
                    // The hover drawing is layered on top of the selected fill.
                    DrawBackground_Hover(graphics, drawRect);
                }
                else
                {
                    base.DrawBackground(graphics, drawRect);
                }
            }
            /// <summary>
            /// A pushed button is filled with the full-opacity sub-header colour, or transparent
            /// when no theme is set.
            /// </summary>
            protected override void OnDrawBackgroundPushed(Graphics graphics, Rectangle rect)
            {
                Color selectedColor = (pageSelector.Theme != null ? pageSelector.Theme.SubHeader : Color.Transparent);
                Rectangle selectedRect = new Rectangle(1, 1, rect.Width - 3, rect.Height - 2);
                using (Brush selectedBrush = new SolidBrush(selectedColor))
                {
                    graphics.FillRectangle(selectedBrush, selectedRect);
                }
            }
            protected override void DrawText(Graphics graphics, string text, Font font, Brush brush, Rectangle rect, StringFormat format)
            {
                // The text is measured at the width left between the margins, so WrapText can
                // break it over lines, and its vertical position is centred in the height minus 4
                // pixels.
                int textWidth = Width - TextLeftMargin - TextRightMargin;
                SizeF textSize = graphics.MeasureString(text, font, textWidth);
                Rectangle newTextRect = new Rectangle(TextLeftMargin, (int)((Height - 4 - textSize.Height) / 2), Width - TextLeftMargin - TextRightMargin, (int)textSize.Width + 1);
                // The text moves by one pixel right and down while the button is drawn pushed.
                if (DrawPushed)
                {
					newTextRect.Offset(1, 1);
				}
                base.DrawText(graphics, text, font, brush, newTextRect, format);
            }

            protected override void DrawImages(Graphics graphics, Rectangle drawRect)
            {
                base.DrawImages(graphics, drawRect);

                if (Selected || IsHovering)
                {
                    Image image = Properties.Resources.Image_12_MenuCascadeArrowDown;
                    // The arrow is centred horizontally, with its top 14 pixels above the bottom
                    // of the drawing rectangle.
                    Point imageLocation = new Point(drawRect.X + ((drawRect.Width - image.Width) / 2), drawRect.Bottom - 14);
                    graphics.DrawImage(image, imageLocation);
                }
            }

            protected override void DrawBorder(Graphics graphics, Rectangle drawRect)
            {
                // Idle buttons skip the normal border and get a squared outline in the border
                // colour at alpha 60, one pixel smaller than the drawing rectangle.
                if (Selected || IsHovering || Focused)
                    base.DrawBorder(graphics, drawRect);
                else
                {
                    Rectangle paddedRect = new Rectangle(drawRect.Location, new Size(drawRect.Width - 1, drawRect.Height - 1));
                    ControlBorder.DrawBorder(graphics, paddedRect, ControlBorder.Style.Squared,
                        Color.FromArgb(60, BorderColor), Color.Transparent);
                }
            }
        }

        public PageSelectorButtonBar()
        {
            InitializeComponent();

            // The UI culture is captured from the creating thread and used until UICultureChanged
            // supplies another.
            uiCulture = Thread.CurrentThread.CurrentUICulture;
            pagePropertyChangedHandler = new PropertyChangedEventHandler(OnPagePropertyChanged);
        }

        /// <summary>
        /// The content panel where this control will show information. This property needs to be set
        /// to the panel control that this control is a child of, in order for the page control to know
        /// how big to size itself. This control will keep the panel's mincontent size set to the same
        /// min size as the control you're showing.
        /// </summary>
        public System.Windows.Forms.Panel PageContentPanel
        {
            // ShowCurrentPage adds page controls to this panel and sets its scroll size, so it
            // must be assigned before the first page is shown through Pages or CurrentPage.
            set { pageContentPanel = value; }
        }

        /// <summary>
        /// The pages that make up this view.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IList<IDialogPage> Pages
        {
            get { return pages; }
            set
            {
                // A null list is treated as empty, which removes all buttons and shows no page.
                if (value == null) { value = new List<IDialogPage>(); }
                // Layout stays suspended while the columns and buttons are rebuilt, and resumes
                // once with a forced layout.
                tableLayoutPanel.SuspendLayout();
                // Reset things
                foreach (Button button in pageButtons.Values)
                {
                    tableLayoutPanel.Controls.Remove(button);
                    button.Dispose();
                }
                pageButtons.Clear();
                // Only the designer's percent column survives the reset, and it stays as the
                // trailing fill column.
                tableLayoutPanel.ColumnCount = 1;
                // Remove all columns but the last 'fill' column
                while (tableLayoutPanel.ColumnStyles.Count > 1)
                {
                    tableLayoutPanel.ColumnStyles.RemoveAt(0);
                }

                pages = value;
                foreach (IDialogPage page in pages)
                {
                    ColumnStyle columnStyle = new ColumnStyle(SizeType.Absolute, 100);
                    // Insert new buttons in front of the fill column
                    tableLayoutPanel.ColumnStyles.Insert(
                        tableLayoutPanel.ColumnStyles.Count - 1,
                        columnStyle);
                    Button newButton = CreatePageButton(page);
                    pageButtons.Add(page, newButton);
                    // The new button goes into the column just inserted before the fill column.
                    // For example, with three pages it lands in columns 0, 1 and 2, and
                    // ColumnCount becomes 4 with the fill column last.
                    tableLayoutPanel.Controls.Add(newButton,
                        tableLayoutPanel.ColumnStyles.Count - 2, 0);
                }
                tableLayoutPanel.ColumnCount = pages.Count + 1;
                tableLayoutPanel.ResumeLayout(true);
                // Hide pages that aren't being shown
                foreach (IDialogPage page in pages)
                {
                    // Every page except the current one is told to hide. Their HidePage results
                    // are ignored here.
                    if (page != currentPage)
                    {
                        page.HidePage();
                    }
                }
                RefreshPageButtonsText();

                // Show the first page
                if (pages.Count > 0 && (currentPage == null || !pages.Contains(currentPage)))
                {
                    ShowPage(pages[0]);
                }
            }
        }

        public ITheme Theme
        {
            get { return theme; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IDialogPage CurrentPage
        {
            get { return currentPage; }
            // Assigning a page goes through the same hide-then-show path as a button click.
            set { ShowPage(value); }
        }

        /// <summary>
        /// Only the current page receives the theme now. Other pages receive the stored theme when
        /// they are next shown.
        /// </summary>
        public virtual void ThemeChanged(ITheme visualTheme)
        {
            theme = visualTheme;
            SetCurrentPageTheme(theme);
        }
            
        /// <summary>
        /// Button captions are refreshed for all pages, while only the current page receives the
        /// culture until another is shown.
        /// </summary>
        public virtual void UICultureChanged(CultureInfo culture)
        {
            uiCulture = culture;
            RefreshPageButtonsText();
            SetCurrentPageUICulture(culture);
        }

        /// <summary>
        /// Selecting the page that is already current does nothing. If the visible page refuses to
        /// hide, the switch is abandoned and currentPage is left unchanged.
        /// </summary>
        public void ShowPage(IDialogPage page)
        {
            if (currentPage != page)
            {
                if (HideCurrentPage())
                {
                    currentPage = page;
                    ShowCurrentPage();
                }
            }
        }

        /// <summary>
        /// Create the button that goes along the page selector bar.
        /// The resulting control will be positioned in a table layout panel.
        /// This method can be overridden by subclasses in order to have different types of page buttons.
        /// </summary>
        protected virtual Button CreatePageButton(IDialogPage page)
        {
            // Returns the built-in PageButton, which draws the selected and hover states and calls
            // ShowPage when clicked.
            return new PageButton(this, page);
        }

        protected void OnPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a Title change on the current page refreshes the captions. Pages shown earlier
            // stay subscribed, but their events are ignored here.
            if (currentPage == sender && e.PropertyName == "Title")
            {
                RefreshPageButtonsText();
            }
        }

        /// <summary>
        /// Get the button text for a page.
        /// This method can be overridden by subclasses that want special behavior.
        /// </summary>
        protected virtual string PageButtonText(IDialogPage page)
        {
            return page.Title;
        }

        /// <summary>
        /// Rewrites every button caption from PageButtonText, which subclasses can override.
        /// </summary>
        private void RefreshPageButtonsText()
        {
            foreach (KeyValuePair<IDialogPage, Button> pair in pageButtons)
            {
                pair.Value.Text = PageButtonText(pair.Key);
            }
        }

        private void SetCurrentPageTheme(ITheme theme)
        {
            if (currentPage != null)
            {
                currentPage.ThemeChanged(theme);
                // An error panel standing in for a failed page control gets the same theme as its
                // page.
                if (pageControls.ContainsKey(currentPage))
                    if (pageControls[currentPage] is ViewLoadErrorPanel)
                        ((ViewLoadErrorPanel)pageControls[currentPage]).ThemeChanged(theme);
            }
        }
        private void SetCurrentPageUICulture(CultureInfo culture)
        {
            if (currentPage != null)
            {
                currentPage.UICultureChanged(culture);
                if (pageControls.ContainsKey(currentPage))
                    if (pageControls[currentPage] is ViewLoadErrorPanel)
                        ((ViewLoadErrorPanel)pageControls[currentPage]).UICultureChanged(culture);
            }
        }

        private void ShowCurrentPage()
        {
            // Moves the selected look to the current page's button, then subscribes to the page's
            // property changes with a detach before the attach, so repeat visits keep one
            // subscription.
            foreach (KeyValuePair<IDialogPage, Button> bp in pageButtons)
            {
                bp.Value.Selected = (bp.Key == currentPage);
            }
            ((INotifyPropertyChanged)currentPage).PropertyChanged -= pagePropertyChangedHandler;
            ((INotifyPropertyChanged)currentPage).PropertyChanged += pagePropertyChangedHandler;
            // When the page's control is already the one on screen, only the selection and
            // subscription are updated.
            if (currentPage != currentVisiblePage)
            {
                if (!pageControls.ContainsKey(currentPage))
                {
                    Control pageControl = null;
                    // A failed or null page control is replaced by a ViewLoadErrorPanel showing
                    // the exception message and stack trace, and that panel is cached like a
                    // normal page control.
                    try
                    {
                        pageControl = currentPage.CreatePageControl();
                        if (pageControl == null) { throw new Exception("PageControl() returned a null control."); }
                    }
                    catch (Exception e)
                    {
                        pageControl = new ViewLoadErrorPanel()
                        {
                            ErrorText = e.Message + Environment.NewLine + Environment.NewLine + e.StackTrace
                        };
                    }
                    // The control is cached before it is configured, so the next visit finds it
                    // whatever happened during creation.
                    pageControls.Add(currentPage, pageControl);
                    if (pageControl != null)
                    {
                        pageControl.Dock = DockStyle.Fill;
                        // The control is added hidden and becomes visible only further down, after
                        // the page has been themed, localised and shown.
                        pageControl.Visible = false;
                        pageContentPanel.Controls.Add(pageControl);
                    }
                }
                // Set these each time so that if anything was localized/themed changed since last time, the page will be updated
                if (theme != null) { SetCurrentPageTheme(theme); }
                SetCurrentPageUICulture(uiCulture);

                // The page is told to show itself after its control exists and before that control
                // is made visible.
                currentPage.ShowPage(null);
                if (pageControls.ContainsKey(currentPage))
                {
                    Control pageControl = pageControls[currentPage];
                    pageControl.Visible = true;
                    pageContentPanel.AutoScrollMinSize = pageControl.MinimumSize;

                    // After the new control is visible, the previously visible page's control is
                    // hidden, and the new page becomes the visible one.
                    if (currentVisiblePage != null && pageControls.ContainsKey(currentVisiblePage))
                    { pageControls[currentVisiblePage].Visible = false; }
                    currentVisiblePage = currentPage;
                }
                // Captions are refreshed because a page may update its title while it is being
                // shown.
                RefreshPageButtonsText();
            }
        }

        /// <summary>
        /// Returns true when nothing is on screen. Otherwise the visible page's HidePage decides,
        /// and only on true is its control hidden and the switch allowed.
        /// </summary>
        private bool HideCurrentPage()
        {
            if (currentVisiblePage == null)
            {
                return true;
            }
            else
            {
                if (currentVisiblePage.HidePage())
                {
                    if (pageControls.ContainsKey(currentVisiblePage))
                    { pageControls[currentVisiblePage].Visible = false; }
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        #region Designer Methods and Variables

        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Panel pageContentPanel;
        /// <summary>
        /// theme stays null until ThemeChanged is called, and while it is null ShowCurrentPage
        /// skips applying a theme.
        /// </summary>
        private ITheme theme;
        private CultureInfo uiCulture;

        /// <summary>
        /// Disposes the designer container when disposing, then lets the base class dispose the
        /// child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) { components.Dispose(); }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a one-row table whose single 100% column is the fill column that the Pages setter
        /// keeps last. AutoScaleMode None keeps the 900 by 34 layout from being rescaled.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 1;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(900, 34);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // PageSelectorButtonBar
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.tableLayoutPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "PageSelectorButtonBar";
            this.Size = new System.Drawing.Size(900, 34);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
