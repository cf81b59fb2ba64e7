/*
 * Route detail page that hosts one CustomFieldsPage control set up for IRoute objects. It passes
 * on the culture, theme, application and selection provider it receives, each only after the base
 * class has handled it. Its page name comes from the inner control. Its MenuGreyed state is copied
 * from the inner control when the page is built, and again whenever the inner control raises a
 * "MenuEnabled" property change.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.UI.Controls.CustomData;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView.Pages
{
    class RouteCustomFieldsPage : RouteDetailPage
    {
        public RouteCustomFieldsPage()
            :
            base(new Guid("fa14656c-79d6-45b8-b91d-99a10461ec46"))
        {
            InitializeComponent();
            // Set right after InitializeComponent, which is what creates customFieldsPage;
            // touching the field any earlier would hit null.
            customFieldsPage.DataObjectType = typeof(IRoute);
            customFieldsPage.LabelColumnWidth = 110;
            
            // Copies the greyed state once up front, because the handler below only reacts to
            // later changes.
            MenuGreyed = customFieldsPage.MenuGreyed;
            customFieldsPage.PropertyChanged += new PropertyChangedEventHandler((object o, PropertyChangedEventArgs e) =>
            {
                if (e.PropertyName == "MenuEnabled")
                {
                    MenuGreyed = customFieldsPage.MenuGreyed;
                }
            });
        }

        #region Component Designer generated code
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
            this.customFieldsPage = new DravoVanSoftware.SportTracks.UI.Controls.CustomData.CustomFieldsPage();
            this.SuspendLayout();
            // 
            // customFieldsPage
            // 
            this.customFieldsPage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.customFieldsPage.AutoScroll = true;
            this.customFieldsPage.Location = new System.Drawing.Point(0, 0);
            this.customFieldsPage.Name = "customFieldsPage";
            this.customFieldsPage.Size = new System.Drawing.Size(600, 400);
            this.customFieldsPage.TabIndex = 0;
            // 
            // RouteCustomFieldsPage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.Controls.Add(this.customFieldsPage);
            this.Name = "RouteCustomFieldsPage";
            this.ResumeLayout(false);

        }
        private System.ComponentModel.IContainer components;
        private CustomFieldsPage customFieldsPage;
        #endregion

        /// <summary>
        /// Taken from the inner control instead of the base default, which is this control's Name.
        /// </summary>
        public override string PageName
        {
            get { return customFieldsPage.PageName; }
        }
        public override void UICultureChanged(CultureInfo culture)
        {
            base.UICultureChanged(culture);
            customFieldsPage.UICultureChanged(culture);
        }

        public override void ThemeChanged(ITheme visualTheme)
        {
            base.ThemeChanged(visualTheme);
            customFieldsPage.ThemeChanged(visualTheme);
        }

        protected override void OnApplicationChanged()
        {
            base.OnApplicationChanged();
            customFieldsPage.Application = Application;
        }

        protected override void OnSelectionProviderChanged()
        {
            base.OnSelectionProviderChanged();
            // The base call runs first; in RouteDetailPage it rebuilds the route listeners and
            // refreshes before the inner control gets the new provider.
            customFieldsPage.SelectionProvider = SelectionProvider;
        }

     }
}
