/*
 * Equipment detail page that hosts a CustomFieldsPage set up for IEquipmentItem objects. Culture,
 * theme, application and selection provider changes are passed on to the inner page, which takes
 * its page name from it. The outer MenuGreyed is copied from the inner page when the page is built
 * and again each time the inner page raises PropertyChanged for "MenuEnabled".
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI.Controls.CustomData;
using DravoVanSoftware.SportTracks.Plugin.Activities.Preferences;

namespace DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView.Pages
{
    internal class EquipmentItemCustomFieldsPage : EquipmentItemsDetailPage
    {
        private IContainer components;
        private CustomFieldsPage customFieldsPage;

        /// <summary>
        /// The fixed Guid is the page id handed to the base page.
        /// </summary>
        public EquipmentItemCustomFieldsPage()
            : base(new Guid("4220abf7-2a88-47b1-9444-af6111e043ed"))
        {
            InitializeComponent();
            customFieldsPage.DataObjectType = typeof(IEquipmentItem);
            customFieldsPage.LabelColumnWidth = 110;
            // This only sets the starting value; the handler below keeps it in step afterwards.
            MenuGreyed = customFieldsPage.MenuGreyed;
            customFieldsPage.PropertyChanged += delegate(object sender, PropertyChangedEventArgs e)
            {
                // Only this property name triggers the copy; other names raised by the inner page
                // leave MenuGreyed unchanged.
                if (e.PropertyName == "MenuEnabled")
                {
                    MenuGreyed = customFieldsPage.MenuGreyed;
                }
            };
        }

        internal ActivityPreferences Preferences
        {
            set
            {
            }
        }

        public override string PageName
        {
            get
            {
                return customFieldsPage.PageName;
            }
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
            customFieldsPage.Application = this.Application;
        }

        protected override void OnSelectionProviderChanged()
        {
            // The base call attaches equipment listeners first; the inner page then gets the same
            // provider, so both pages read one selection.
            base.OnSelectionProviderChanged();
            customFieldsPage.SelectionProvider = SelectionProvider;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The inner page is anchored on all four sides, so it stretches from its 600 by 400 start
        /// size when the page is resized.
        /// </summary>
        private void InitializeComponent()
        {
            this.customFieldsPage = new CustomFieldsPage();
            this.SuspendLayout();
            // 
            // customFieldsPage
            // 
            this.customFieldsPage.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.customFieldsPage.AutoScroll = true;
            this.customFieldsPage.Location = new System.Drawing.Point(0, 0);
            this.customFieldsPage.Name = "customFieldsPage";
            this.customFieldsPage.Size = new System.Drawing.Size(600, 400);
            this.customFieldsPage.TabIndex = 0;
            // 
            // EquipmentItemCustomFieldsPage
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.AutoScroll = true;
            this.Controls.Add(this.customFieldsPage);
            this.Name = "EquipmentItemCustomFieldsPage";
            this.ResumeLayout(false);
        }
    }
}
