/*
 * Builds a small strip of six buttons: four switch straight to fixed views through
 * Application.Instance.ShowView, and two step back and forward through a ViewNavigationManager's
 * history. The constructor wires the click handlers and maps each view button to its view id.
 * Assigning NavigationManager subscribes to its ViewChanged event, and each event then refreshes
 * which view button shows as selected and which buttons are enabled. Until a manager is assigned,
 * every button starts disabled.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Properties;
using Application = DravoVanSoftware.SportTracks.Application;
using Button = DravoVanSoftware.Common.Visuals.Button;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
    /// <summary>
    /// This control implements the "tray" in the lower left portion of the UI.
    /// It holds navigation buttons for switching views and navigating frontwards and backwards.
    /// </summary>
    public class ViewNavigatorButtons : UserControl
    {
        /// <summary>
        /// Set only through the NavigationManager property and may be null; every state update
        /// checks it for null first.
        /// </summary>
        private ViewNavigationManager navigationManager;

        /// <summary>
        /// Retains an association of navigation buttons and the views they are navigating.
        /// </summary>
        private IDictionary<Button, Guid> buttonViewIds = new Dictionary<Button, Guid>();

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Button dailyViewButton;
        private Button equipmentViewButton;
        private Button athleteViewButton;
        private Button reportsViewButton;
        private Button navigateForwardButton;
        private Button navigateBackButton;
        private System.Windows.Forms.ToolTip toolTip;

        /// <summary>
        /// Initializes a new instance of the ViewNavigatorButtons class.
        /// </summary>
        public ViewNavigatorButtons()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // The dictionary keys are the only buttons that the selected and enabled loops visit,
            // so back and forward are left out and handled on their own. Dictionary.Add throws if
            // the same button is mapped twice.
            AddButtonViewAssociation(dailyViewButton, StandardViewIds.DailyActivity);
            AddButtonViewAssociation(equipmentViewButton, StandardViewIds.Equipment);
            AddButtonViewAssociation(athleteViewButton, StandardViewIds.Athlete);
            AddButtonViewAssociation(reportsViewButton, StandardViewIds.Reports);

            // These handlers read the field when clicked, so they use whichever manager is
            // assigned at that moment.
            navigateBackButton.Click += delegate { navigationManager.GoBack(); };
            navigateForwardButton.Click += delegate { navigationManager.GoForward(); };

            // No manager exists yet, so this disables all six buttons.
            UpdateButtonEnabledState();
        }

        public void UICultureChanged(System.Globalization.CultureInfo culture)
        {
            // Only the four view buttons get tooltips, taken again from the resource strings so
            // the text follows the new UI language.
            toolTip.SetToolTip(dailyViewButton, Properties.Resources.UI_Views_Activities_Daily_MainView_Title);
            toolTip.SetToolTip(equipmentViewButton, Properties.Resources.UI_Views_Equipment_MainView_Title);
            toolTip.SetToolTip(athleteViewButton, Properties.Resources.UI_Views_Athlete_MainView_Title);
            toolTip.SetToolTip(reportsViewButton, Properties.Resources.UI_Views_Activities_Reports_MainView_Title);
        }

        #region Event handling methods
        /// <summary>
        /// Assigns the views manager that maintains navigation history.
        /// </summary>
        internal ViewNavigationManager NavigationManager
        {
            set
            {
                // Detaching from the previous manager stops its view changes from still updating
                // this control.
                if (this.navigationManager != null)
                {
                    this.navigationManager.ViewChanged -= new EventHandler(this.navigationManager_ViewChanged);
                }

                this.navigationManager = value;

                if (this.navigationManager != null)
                {
                    this.navigationManager.ViewChanged += new EventHandler(this.navigationManager_ViewChanged);
                }

                // Only the enabled state is refreshed here; selection stays as it was until the
                // next ViewChanged.
                UpdateButtonEnabledState();
            }
        }

        private void navigationManager_ViewChanged(object sender, EventArgs e)
        {
            // Both updates run, because a view change can move the current view and also change
            // CanGoBack or CanGoForward.
            UpdateButtonSelectedState();
            UpdateButtonEnabledState();
        }
        #endregion

        #region Helper methods
        private void AddButtonViewAssociation(Button button, Guid viewId)
        {
            buttonViewIds.Add(button, viewId);
            // The delegate captures the viewId parameter of this call, so each button keeps its
            // own id.
            button.Click += delegate
            {
                ShowView(viewId);
            };
        }

        private void ShowView(Guid viewId)
        {
            Application.Instance.ShowView(viewId, null);
        }

        private void UpdateButtonSelectedState()
        {
            // With no manager, view is null and every view button ends up unselected.
            IView view = (navigationManager != null ? navigationManager.CurrentView : null);

            foreach (Button button in buttonViewIds.Keys)
            {
                // For example, if the current view's Id equals StandardViewIds.Equipment, only
                // equipmentViewButton is set to Selected and the other three are cleared.
                button.Selected = ((view != null) && view.Id.Equals(buttonViewIds[button]));
            }
        }

        private void UpdateButtonEnabledState()
        {
            foreach (Button button in buttonViewIds.Keys)
            {
                // View buttons need only a manager. Back and forward also depend on the state of
                // the history.
                button.Enabled = (navigationManager != null);
            }
            // At the start of the history CanGoBack is false, so back stays disabled even while a
            // manager is set.
            navigateBackButton.Enabled = ((navigationManager != null) && navigationManager.CanGoBack);
            navigateForwardButton.Enabled = ((navigationManager != null) && navigationManager.CanGoForward);
        }
        #endregion

        #region Component designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Contained components such as the tooltip are disposed only on an explicit Dispose,
            // not when called from a finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.dailyViewButton = new Button();
            this.equipmentViewButton = new Button();
            this.athleteViewButton = new Button();
            this.reportsViewButton = new Button();
            this.navigateForwardButton = new Button();
            this.navigateBackButton = new Button();

            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            SuspendLayout();

            this.dailyViewButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.dailyViewButton.BackColor = System.Drawing.Color.Transparent;
            this.dailyViewButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.dailyViewButton.CenterImage = Resources.Image_24_Calendar;
            this.dailyViewButton.DialogResult = DialogResult.None;
            this.dailyViewButton.HyperlinkStyle = false;
            this.dailyViewButton.ImageMargin = 2;
            this.dailyViewButton.LeftImage = null;
            this.dailyViewButton.Location = new System.Drawing.Point(6, 3);
            this.dailyViewButton.Name = "dailyViewButton";
            this.dailyViewButton.PushStyle = true;
            this.dailyViewButton.RightImage = null;
            this.dailyViewButton.Size = new System.Drawing.Size(29, 29);
            this.dailyViewButton.TabIndex = 0;
            this.dailyViewButton.TabStop = false;
            this.dailyViewButton.TextAlign = System.Drawing.StringAlignment.Center;
            this.dailyViewButton.TextLeftMargin = 2;
            this.dailyViewButton.TextRightMargin = 2;

            this.equipmentViewButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.equipmentViewButton.BackColor = System.Drawing.Color.Transparent;
            this.equipmentViewButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.equipmentViewButton.CenterImage = Resources.Image_24_Equipment;
            this.equipmentViewButton.DialogResult = DialogResult.None;
            this.equipmentViewButton.HyperlinkStyle = false;
            this.equipmentViewButton.ImageMargin = 2;
            this.equipmentViewButton.LeftImage = null;
            this.equipmentViewButton.Location = new System.Drawing.Point(38, 3);
            this.equipmentViewButton.Name = "equipmentViewButton";
            this.equipmentViewButton.PushStyle = true;
            this.equipmentViewButton.RightImage = null;
            this.equipmentViewButton.Size = new System.Drawing.Size(29, 29);
            this.equipmentViewButton.TabIndex = 1;
            this.equipmentViewButton.TabStop = false;
            this.equipmentViewButton.TextAlign = System.Drawing.StringAlignment.Center;
            this.equipmentViewButton.TextLeftMargin = 2;
            this.equipmentViewButton.TextRightMargin = 2;

            this.athleteViewButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.athleteViewButton.BackColor = System.Drawing.Color.Transparent;
            this.athleteViewButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.athleteViewButton.CenterImage = Resources.Image_24_Athlete;
            this.athleteViewButton.DialogResult = DialogResult.None;
            this.athleteViewButton.HyperlinkStyle = false;
            this.athleteViewButton.ImageMargin = 2;
            this.athleteViewButton.LeftImage = null;
            this.athleteViewButton.Location = new System.Drawing.Point(70, 3);
            this.athleteViewButton.Name = "athleteViewButton";
            this.athleteViewButton.PushStyle = true;
            this.athleteViewButton.RightImage = null;
            this.athleteViewButton.Size = new System.Drawing.Size(29, 29);
            this.athleteViewButton.TabIndex = 2;
            this.athleteViewButton.TabStop = false;
            this.athleteViewButton.TextAlign = System.Drawing.StringAlignment.Center;
            this.athleteViewButton.TextLeftMargin = 2;
            this.athleteViewButton.TextRightMargin = 2;

            this.reportsViewButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.reportsViewButton.BackColor = System.Drawing.Color.Transparent;
            this.reportsViewButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.reportsViewButton.CenterImage = Resources.Image_24_Reports;
            this.reportsViewButton.DialogResult = DialogResult.None;
            this.reportsViewButton.HyperlinkStyle = false;
            this.reportsViewButton.ImageMargin = 2;
            this.reportsViewButton.LeftImage = null;
            this.reportsViewButton.Location = new System.Drawing.Point(102, 3);
            this.reportsViewButton.Name = "reportsViewButton";
            this.reportsViewButton.PushStyle = true;
            this.reportsViewButton.RightImage = null;
            this.reportsViewButton.Size = new System.Drawing.Size(29, 29);
            this.reportsViewButton.TabIndex = 3;
            this.reportsViewButton.TabStop = false;
            this.reportsViewButton.TextAlign = System.Drawing.StringAlignment.Center;
            this.reportsViewButton.TextLeftMargin = 2;
            this.reportsViewButton.TextRightMargin = 2;

            this.navigateForwardButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.navigateForwardButton.BackColor = System.Drawing.Color.Transparent;
            this.navigateForwardButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.navigateForwardButton.CenterImage = Resources.Image_24_BlueArrowRight;
            this.navigateForwardButton.DialogResult = DialogResult.None;
            this.navigateForwardButton.HyperlinkStyle = false;
            this.navigateForwardButton.ImageMargin = 2;
            this.navigateForwardButton.LeftImage = null;
            this.navigateForwardButton.Location = new System.Drawing.Point(180, 2);
            this.navigateForwardButton.Name = "navigateForwardButton";
            this.navigateForwardButton.PushStyle = true;
            this.navigateForwardButton.RightImage = null;
            this.navigateForwardButton.Size = new System.Drawing.Size(32, 32);
            this.navigateForwardButton.TabIndex = 5;
            this.navigateForwardButton.TabStop = false;
            this.navigateForwardButton.TextAlign = System.Drawing.StringAlignment.Center;
            this.navigateForwardButton.TextLeftMargin = 2;
            this.navigateForwardButton.TextRightMargin = 2;

            this.navigateBackButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.navigateBackButton.BackColor = System.Drawing.Color.Transparent;
            this.navigateBackButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.navigateBackButton.CenterImage = Resources.Image_24_BlueArrowLeft;
            this.navigateBackButton.DialogResult = DialogResult.None;
            this.navigateBackButton.HyperlinkStyle = false;
            this.navigateBackButton.ImageMargin = 2;
            this.navigateBackButton.LeftImage = null;
            this.navigateBackButton.Location = new System.Drawing.Point(145, 2);
            this.navigateBackButton.Name = "navigateBackButton";
            this.navigateBackButton.PushStyle = true;
            this.navigateBackButton.RightImage = null;
            this.navigateBackButton.Size = new System.Drawing.Size(32, 32);
            this.navigateBackButton.TabIndex = 4;
            this.navigateBackButton.TabStop = false;
            this.navigateBackButton.TextAlign = System.Drawing.StringAlignment.Center;
            this.navigateBackButton.TextLeftMargin = 2;
            this.navigateBackButton.TextRightMargin = 2;

            this.BackColor = System.Drawing.Color.Transparent;
            Controls.Add(this.dailyViewButton);
            Controls.Add(this.equipmentViewButton);
            Controls.Add(this.athleteViewButton);
            Controls.Add(this.reportsViewButton);
            Controls.Add(this.navigateForwardButton);
            Controls.Add(this.navigateBackButton);
            Name = "ViewNavigatorButtons";
            Size = new System.Drawing.Size(218, 36);
            ResumeLayout(false);
        }
        #endregion
    }
}
