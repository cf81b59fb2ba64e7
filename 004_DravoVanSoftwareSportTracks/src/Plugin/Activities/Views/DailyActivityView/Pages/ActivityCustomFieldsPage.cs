/*
 * Shows the custom data fields of activities by hosting one CustomFieldsPage that fills the whole
 * page. Culture, theme, application and selection-provider changes are passed on to that inner
 * page. The outer page's MenuGreyed is copied from the inner page at construction and again each
 * time the inner page reports "MenuEnabled".
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI.Controls.CustomData;
using System.ComponentModel;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Pages
{
    /// <summary>
    /// Control for showing activity custom fields
    /// </summary>
    internal class ActivityCustomFieldsPage : ActivityDetailPage
    {
        private IContainer components;
        private CustomFieldsPage customFieldsPage;

        public ActivityCustomFieldsPage()
            : base(new Guid("2f2c910d-a92f-4851-9aa3-6d952c4abc6d"))
        {
            InitializeComponent();

            // Must come after InitializeComponent, which creates customFieldsPage; it makes the
            // inner page deal with activity objects.
            customFieldsPage.DataObjectType = typeof(IActivity);
            // Copies the starting state once; the handler below copies it again on later changes.
            MenuGreyed = customFieldsPage.MenuGreyed;

            customFieldsPage.PropertyChanged += delegate(object sender, PropertyChangedEventArgs e)
            {
                // Other property names are ignored, so only this notification updates the greyed
                // state.
                if (e.PropertyName == "MenuEnabled")
                {
                    MenuGreyed = customFieldsPage.MenuGreyed;
                }
            };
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
            customFieldsPage = new CustomFieldsPage();
            SuspendLayout();
            // 
            // customFieldsPage
            // 
            customFieldsPage.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            customFieldsPage.AutoScroll = true;
            customFieldsPage.Location = new Point(0, 0);
            customFieldsPage.Name = "customFieldsPage";
            customFieldsPage.Size = new Size(600, 400);
            customFieldsPage.TabIndex = 0;
            // 
            // ActivityCustomFieldsPage
            // 
            AutoScaleMode = AutoScaleMode.None;
            AutoScroll = true;
            Controls.Add(customFieldsPage);
            Name = "ActivityCustomFieldsPage";
            ResumeLayout(false);
        }

        internal Preferences.ActivityPreferences Preferences
        {
            set
            {
            }
        }

        #region Properties
        /// <summary>
        /// The tab title comes from the inner page, so it follows that page's own text.
        /// </summary>
        public override string PageName
        {
            get { return customFieldsPage.PageName; }
        }
        #endregion

        #region Public Mehods
        public override void UICultureChanged(System.Globalization.CultureInfo culture)
        {
            base.UICultureChanged(culture);
            customFieldsPage.UICultureChanged(culture);
        }

        public override void ThemeChanged(ITheme visualTheme)
        {
            base.ThemeChanged(visualTheme);
            customFieldsPage.ThemeChanged(visualTheme);
        }
        #endregion

        #region Protected Methods
        protected override void OnApplicationChanged()
        {
            base.OnApplicationChanged();
            // Keeps the inner page's application in step with this page's application whenever it
            // changes.
            customFieldsPage.Application = Application;
        }

        protected override void OnSelectionProviderChanged()
        {
            base.OnSelectionProviderChanged();
            // Gives the inner page the same selection source, so it shows fields for whatever this
            // page has selected.
            customFieldsPage.SelectionProvider = SelectionProvider;
        }
        #endregion
    }
}
