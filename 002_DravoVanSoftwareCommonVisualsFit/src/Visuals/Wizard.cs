/*
 * Steps through a sequence of IWizardPage objects in one dialog, showing one page's control at a
 * time under a banner with its title. Every page switch goes through ShowPage, which lets the
 * current page refuse to hide, hands the stored theme and culture to the new page, and subscribes
 * to its PropertyChanged so that any change re-runs RefreshButtons. The page's position in Pages,
 * together with its own CanPrev, CanNext and CanFinish, decides which buttons are enabled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace DravoVanSoftware.Common.Visuals
{
    /// <summary>
    /// A dialog that walks through Pages one at a time: a banner with the page title, the page
    /// in the middle, and Back, Next, Finish and Cancel buttons that follow the page's CanPrev,
    /// CanNext and CanFinish. Finish closes with OK, Cancel with Cancel.
    /// </summary>
    public class Wizard : Form
    {
        protected ActionBanner bannerPage;
        protected Panel panelMain;
        protected Button btnPrev;
        protected Button btnNext;
        protected Button btnFinish;
        protected Button btnCancel;

        /// <summary>
        /// Never null, because the Pages setter replaces null with an empty array.
        /// </summary>
        private IWizardPage[] pages = new IWizardPage[0];
        private IWizardPage activePage;
        /// <summary>
        /// Null until ThemeChanged runs; ShowPage passes a theme on to a new page only once one is
        /// set.
        /// </summary>
        private ITheme theme;

        public Wizard()
        {
            bannerPage = new ActionBanner();
            panelMain = new Panel();
            btnPrev = new Button();
            btnNext = new Button();
            btnFinish = new Button();
            btnCancel = new Button();

            SuspendLayout();
            ClientSize = new Size(552, 426);
            FormBorderStyle = FormBorderStyle.Sizable;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;

            bannerPage.Style = ActionBanner.BannerStyle.Header1;
            bannerPage.Location = new Point(0, 0);
            bannerPage.Size = new Size(ClientSize.Width, 40);
            bannerPage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            panelMain.Location = new Point(12, 52);
            panelMain.Size = new Size(528, 327);
            panelMain.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panelMain.BackColor = Color.Transparent;

            Button[] buttons = { btnPrev, btnNext, btnFinish, btnCancel };
            // Buttons are 75 wide with 6 pixels between them, at x 222, 303, 384 and 465, so
            // Cancel ends at 540, 12 pixels from the 552 right edge. Anchoring keeps them in the
            // bottom-right corner on resize.
            int x = 222;
            foreach (Button button in buttons)
            {
                button.Size = new Size(75, 23);
                button.Location = new Point(x, 398);
                button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                x += 81;
            }
            // Clicks route through the virtual handlers, so a subclass override also governs the
            // buttons.
            btnPrev.Click += delegate { PrevClicked(); };
            btnNext.Click += delegate { NextClicked(); };
            btnFinish.Click += delegate { FinishClicked(); };
            btnCancel.Click += delegate { CancelClicked(); };

            Controls.Add(panelMain);
            Controls.Add(bannerPage);
            Controls.AddRange(buttons);
            CancelButton = btnCancel;
            ResumeLayout(false);
            // Sets the button captions at construction; a later culture change needs another call.
            UICultureChanged(CultureInfo.CurrentUICulture);
        }

        #region Pages

        /// <summary>The pages in order; setting them shows the first.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IWizardPage[] Pages
        {
            get { return pages; }
            set
            {
                // If the current page refuses to hide, it stays shown though it is no longer in
                // the new array, so ActiveIndex is -1 and Back and Next stay disabled. An empty
                // array leaves the current page in place.
                pages = value ?? new IWizardPage[0];
                if (pages.Length > 0)
                {
                    ShowPage(pages[0]);
                }
            }
        }

        /// <summary>The page shown, or null.</summary>
        public IWizardPage ActivePage
        {
            get { return activePage; }
        }

        /// <summary>
        /// Shows a page: the current one is asked to hide (and stays when it refuses), then the
        /// new page's control fills the middle and the buttons are refreshed.
        /// </summary>
        public void ShowPage(IWizardPage page)
        {
            // Showing the page already shown only refreshes the buttons; the page is not asked to
            // hide or to show again.
            if (page == activePage)
            {
                RefreshButtons();
                return;
            }
            if (activePage != null)
            {
                if (!activePage.HidePage())
                {
                    return;
                }
                // Unsubscribed before the switch so that the old page's later changes no longer
                // refresh this dialog.
                activePage.PropertyChanged -= OnPagePropertyChanged;
            }
            activePage = page;
            panelMain.Controls.Clear();
            // Passing null clears the middle and leaves no active page, which disables Back, Next
            // and Finish.
            if (page != null)
            {
                Control control = page.CreatePageControl();
                control.Dock = DockStyle.Fill;
                panelMain.Controls.Add(control);
                if (theme != null) page.ThemeChanged(theme);
                page.UICultureChanged(CultureInfo.CurrentUICulture);
                // Subscribed before page.ShowPage, so any change the page reports while showing
                // itself already refreshes the buttons.
                page.PropertyChanged += OnPagePropertyChanged;
                page.ShowPage(null);
                bannerPage.Text = page.Title;
            }
            RefreshButtons();
        }

        /// <summary>Moves to the next page when the current one allows it.</summary>
        public void GoNext()
        {
            // NextClicked checks only the position, so the page's own CanNext is enforced here
            // through CanNext.
            if (CanNext)
            {
                NextClicked();
            }
        }

        /// <summary>Enables the buttons from CanPrev, CanNext and CanFinish.</summary>
        protected void RefreshButtons()
        {
            btnPrev.Enabled = CanPrev;
            btnNext.Enabled = CanNext;
            btnFinish.Enabled = CanFinish;
            if (activePage != null)
            {
                // Re-reads the title so that a change reported through PropertyChanged also
                // reaches the banner.
                bannerPage.Text = activePage.Title;
            }
        }

        private int ActiveIndex
        {
            // -1 when no page is active or the active page is not in Pages, which disables Back
            // and Next.
            get { return Array.IndexOf(pages, activePage); }
        }

        private void OnPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The event may arrive off the UI thread; BeginInvoke queues the refresh on the form's
            // thread without waiting. Every property name triggers a full refresh.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(RefreshButtons));
            }
            else
            {
                RefreshButtons();
            }
        }

        #endregion

        #region Buttons

        protected virtual bool CanPrev
        {
            get { return activePage != null && activePage.CanPrev && ActiveIndex > 0; }
        }

        protected virtual bool CanNext
        {
            // With three pages, index 2 fails index < 2, so the last page never gets Next; Finish
            // depends only on the page.
            get { return activePage != null && activePage.CanNext && ActiveIndex >= 0 && ActiveIndex < pages.Length - 1; }
        }

        protected virtual bool CanFinish
        {
            get { return activePage != null && activePage.CanFinish; }
        }

        protected virtual void PrevClicked()
        {
            int index = ActiveIndex;
            if (index > 0)
            {
                ShowPage(pages[index - 1]);
            }
        }

        protected virtual void NextClicked()
        {
            int index = ActiveIndex;
            if (index >= 0 && index < pages.Length - 1)
            {
                ShowPage(pages[index + 1]);
            }
        }

        protected virtual void FinishClicked()
        {
            // A page that refuses to hide keeps the dialog open; with no page, the dialog closes
            // at once.
            if (activePage == null || activePage.HidePage())
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        protected virtual void CancelClicked()
        {
            // Cancel closes without asking the page to hide.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #endregion

        public virtual void ThemeChanged(ITheme visualTheme)
        {
            // The argument itself is stored and passed to the banner and the page, while this
            // form's own colours come from the result of DefaultTheme.Instance.
            theme = visualTheme;
            ITheme t = DefaultTheme.Instance(visualTheme);
            bannerPage.ThemeChanged(visualTheme);
            BackColor = t.Window;
            foreach (Button button in new[] { btnPrev, btnNext, btnFinish, btnCancel })
            {
                button.ForeColor = t.ControlText;
                button.BorderColor = t.Border;
            }
            if (activePage != null)
            {
                activePage.ThemeChanged(visualTheme);
            }
            // Repaints so that OnPaint draws the button row background with the new theme.
            Invalidate();
        }

        public virtual void UICultureChanged(CultureInfo culture)
        {
            // Captions come from CommonResources, not from the culture argument, which is only
            // passed on to the active page.
            btnPrev.Text = "< " + CommonResources.Text.ActionBack;
            btnNext.Text = CommonResources.Text.ActionNext + " >";
            btnFinish.Text = CommonResources.Text.ActionFinish;
            btnCancel.Text = CommonResources.Text.ActionCancel;
            if (activePage != null)
            {
                activePage.UICultureChanged(culture);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Drawn after the base paint with the stored theme, which is null before ThemeChanged
            // runs.
            MessageDialog.DrawButtonRowBackground(e.Graphics, this, theme);
        }
    }
}
