/*
 * Shows and edits the model, brand, purchase date and thumbnail of the selected equipment item on
 * a small detail page. The constructor ties each input control to a model accessor that names the
 * item property it reads and writes. It also gathers the controls into groups, so theme, text,
 * enabled and visibility changes can be applied to a whole group at once. When the selection
 * changes, the accessors are pointed at the new item. A refresh then either lets the accessors
 * fill the controls or, with no item, blanks and disables them and hides the thumbnail.
 */
namespace DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView.Pages
{
    internal class EquipmentItemSummaryInfoPage : EquipmentItemsDetailPage
    {
        /// <summary>
        /// Binds each input to an item property by name. OnSelectedItemsChanged and RefreshControls
        /// both work through this list, so a new field needs an accessor here before it is loaded.
        /// </summary>
        private System.Collections.Generic.IList<DravoVanSoftware.SportTracks.Controller.IControlModelAccessor> modelAccessors;
        private System.Collections.Generic.IList<System.Windows.Forms.Label> allLabelControls;
        /// <summary>
        /// Holds every input, including the calendar button and the thumbnail, so theming and
        /// enabling reach them too. The thumbnail is left out of allTextControls because it holds
        /// an image, not text.
        /// </summary>
        private System.Collections.Generic.IList<System.Windows.Forms.Control> allDataControls;
        private System.Collections.Generic.IList<DravoVanSoftware.Common.Visuals.TextBox> allTextControls;

        public EquipmentItemSummaryInfoPage()
            : base(new System.Guid("97a18a6a-242e-4677-aec5-59dd19f91812"))
        {
            {
                InitializeComponent();

                // Kept in a local so the button handler below can reach it. The brand list is
                // built from the logbook's equipment when the button is clicked, so brands added
                // later still appear.
                var brandAccessor = new DravoVanSoftware.SportTracks.Controller.TextBoxStringModelAccessor(brandTextBox, null, "Brand");
                brandTextBox.ButtonClick += delegate(object sender, System.EventArgs e)
                {
                    brandAccessor.SelectFromList(Theme, DravoVanSoftware.SportTracks.Data.EquipmentItems.Brands(Logbook.Equipment));
                };

                var datePurchasedAccessor = new DravoVanSoftware.SportTracks.Controller.TextBoxDateModelAccessor(datePurchasedTextBox, null, "DatePurchased");
                datePurchasedDateSelector.CenterImage = DravoVanSoftware.Common.Visuals.CommonResources.Images.Calendar16;
                // The calendar opens with the week starting on the user's preferred day, which is
                // read at click time.
                datePurchasedDateSelector.Click += delegate(object sender, System.EventArgs e)
                {
                    datePurchasedAccessor.SelectFromCalendar(Theme, Application.SystemPreferences.StartOfWeek);
                };

                modelAccessors = new DravoVanSoftware.SportTracks.Controller.IControlModelAccessor[]
                {
                    new DravoVanSoftware.SportTracks.Controller.TextBoxStringModelAccessor(modelTextBox, null, "Model"),
                    brandAccessor,
                    datePurchasedAccessor,
                    new DravoVanSoftware.SportTracks.Controller.ImageSelectorModelAccessor(thumbnailImageSelector, null, "PhotoThumbnail"),
                };
            }

            allLabelControls = new System.Windows.Forms.Label[]
            {
                modelLabel,
                brandLabel,
                datePurchasedLabel,
            };

            allDataControls = new System.Windows.Forms.Control[]
            {
                modelTextBox,
                brandTextBox,
                datePurchasedTextBox,
                datePurchasedDateSelector,
                thumbnailImageSelector,
            };

            allTextControls = new DravoVanSoftware.Common.Visuals.TextBox[]
            {
                modelTextBox,
                brandTextBox,
                datePurchasedTextBox,
            };
        }

        #region Base classes method overrides

        /// <summary>
        /// Called when the Visual Theme has changed.  Update any theme-dependent controls.
        /// </summary>
        public override void ThemeChanged(DravoVanSoftware.Common.Visuals.ITheme visualTheme)
        {
            base.ThemeChanged(visualTheme);
            DravoVanSoftware.SportTracks.Util.ControlUtils.ThemeChanged<System.Windows.Forms.Label>(visualTheme, allLabelControls);
            DravoVanSoftware.SportTracks.Util.ControlUtils.ThemeChanged<System.Windows.Forms.Control>(visualTheme, allDataControls);
        }

        /// <summary>
        /// Called when the UI Culture has changed.  Update any culture-dependent UI components.
        /// </summary>
        public override void UICultureChanged(System.Globalization.CultureInfo culture)
        {
            base.UICultureChanged(culture);
            // Replaces the designer's fixed English texts with resource strings and adds the colon
            // here.
            modelLabel.Text = DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_Model + ":";
            brandLabel.Text = DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_Brand + ":";
            datePurchasedLabel.Text = DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_DatePurchased + ":";
            thumbnailImageSelector.UICultureChanged(culture);
        }

        protected override void OnSelectedItemsChanged()
        {
            // The accessors are rebound before the base handling runs, so by then they no longer
            // refer to the previously selected item.
            DravoVanSoftware.SportTracks.Controller.ControlModelAccessors.SetModel(SelectedEquipmentItem, modelAccessors);
            base.OnSelectedItemsChanged();
        }

        protected override void RefreshControls()
        {
            DravoVanSoftware.Common.Data.Fitness.IEquipmentItem i = SelectedEquipmentItem;
            if (i != null)
            {
                DravoVanSoftware.SportTracks.Controller.ControlModelAccessors.UpdateControls(modelAccessors);
            }
            else
            {
                // With nothing selected the accessors have no item to read, so the text boxes and
                // the image are cleared directly.
                DravoVanSoftware.SportTracks.Util.ControlUtils.SetText(string.Empty, allTextControls);
                thumbnailImageSelector.ImageLocation = null;
            }

            // Inputs are enabled only when a real item is selected, so nothing can be typed with
            // no item to hold it. The thumbnail is also hidden in that case.
            DravoVanSoftware.SportTracks.Util.ControlUtils.SetEnabled(i != null, allDataControls);
            thumbnailImageSelector.Visible = (i != null);
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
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
            this.thumbnailImageSelector = new DravoVanSoftware.Common.Visuals.ImageSelector();
            this.brandTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.datePurchasedLabel = new System.Windows.Forms.Label();
            this.datePurchasedTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.brandLabel = new System.Windows.Forms.Label();
            this.modelTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.modelLabel = new System.Windows.Forms.Label();
            this.datePurchasedDateSelector = new DravoVanSoftware.Common.Visuals.Button();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // thumbnailImageSelector
            // 
            this.thumbnailImageSelector.AllowDrop = true;
            this.thumbnailImageSelector.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.thumbnailImageSelector.BackColor = System.Drawing.Color.Transparent;
            this.thumbnailImageSelector.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.HotTrackBorder;
            this.thumbnailImageSelector.ImageLocation = null;
            this.thumbnailImageSelector.ImageSelectLocation = null;
            this.thumbnailImageSelector.Location = new System.Drawing.Point(235, 0);
            this.thumbnailImageSelector.Margin = new System.Windows.Forms.Padding(0);
            this.thumbnailImageSelector.MaximumImageSize = new System.Drawing.Size(300, 300);
            this.thumbnailImageSelector.MaximumSize = new System.Drawing.Size(800, 200);
            this.thumbnailImageSelector.Name = "thumbnailImageSelector";
            this.thumbnailImageSelector.ReadOnly = false;
            this.tableLayoutPanel.SetRowSpan(this.thumbnailImageSelector, 3);
            this.thumbnailImageSelector.Size = new System.Drawing.Size(65, 66);
            this.thumbnailImageSelector.TabIndex = 6;
            // 
            // brandTextBox
            // 
            this.brandTextBox.AcceptsReturn = false;
            this.brandTextBox.AcceptsTab = false;
            this.brandTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.brandTextBox.BackColor = System.Drawing.Color.White;
            this.brandTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.brandTextBox.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.tableLayoutPanel.SetColumnSpan(this.brandTextBox, 3);
            this.brandTextBox.Location = new System.Drawing.Point(109, 22);
            this.brandTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.brandTextBox.MaxLength = 32767;
            this.brandTextBox.Multiline = false;
            this.brandTextBox.Name = "brandTextBox";
            this.brandTextBox.PasswordChar = '\0';
            this.brandTextBox.ReadOnly = false;
            this.brandTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.brandTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.brandTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.brandTextBox.Size = new System.Drawing.Size(123, 19);
            this.brandTextBox.TabIndex = 3;
            this.brandTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // datePurchasedLabel
            // 
            this.datePurchasedLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.datePurchasedLabel.Location = new System.Drawing.Point(0, 47);
            this.datePurchasedLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.datePurchasedLabel.Name = "datePurchasedLabel";
            this.datePurchasedLabel.Size = new System.Drawing.Size(106, 16);
            this.datePurchasedLabel.TabIndex = 4;
            this.datePurchasedLabel.Text = "Date purchased:";
            // 
            // datePurchasedTextBox
            // 
            this.datePurchasedTextBox.AcceptsReturn = false;
            this.datePurchasedTextBox.AcceptsTab = false;
            this.datePurchasedTextBox.BackColor = System.Drawing.Color.White;
            this.datePurchasedTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.datePurchasedTextBox.ButtonImage = null;
            this.datePurchasedTextBox.Location = new System.Drawing.Point(109, 44);
            this.datePurchasedTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.datePurchasedTextBox.MaxLength = 32767;
            this.datePurchasedTextBox.Multiline = false;
            this.datePurchasedTextBox.Name = "datePurchasedTextBox";
            this.datePurchasedTextBox.PasswordChar = '\0';
            this.datePurchasedTextBox.ReadOnly = false;
            this.datePurchasedTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.datePurchasedTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.datePurchasedTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.datePurchasedTextBox.Size = new System.Drawing.Size(80, 19);
            this.datePurchasedTextBox.TabIndex = 5;
            this.datePurchasedTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // brandLabel
            // 
            this.brandLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.brandLabel.Location = new System.Drawing.Point(0, 25);
            this.brandLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.brandLabel.Name = "brandLabel";
            this.brandLabel.Size = new System.Drawing.Size(106, 16);
            this.brandLabel.TabIndex = 2;
            this.brandLabel.Text = "Brand:";
            // 
            // modelTextBox
            // 
            this.modelTextBox.AcceptsReturn = false;
            this.modelTextBox.AcceptsTab = false;
            this.modelTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.modelTextBox.BackColor = System.Drawing.Color.White;
            this.modelTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.modelTextBox.ButtonImage = null;
            this.tableLayoutPanel.SetColumnSpan(this.modelTextBox, 3);
            this.modelTextBox.Location = new System.Drawing.Point(109, 0);
            this.modelTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.modelTextBox.MaxLength = 32767;
            this.modelTextBox.Multiline = false;
            this.modelTextBox.Name = "modelTextBox";
            this.modelTextBox.PasswordChar = '\0';
            this.modelTextBox.ReadOnly = false;
            this.modelTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.modelTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.modelTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.modelTextBox.Size = new System.Drawing.Size(123, 19);
            this.modelTextBox.TabIndex = 1;
            this.modelTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // modelLabel
            // 
            this.modelLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.modelLabel.Location = new System.Drawing.Point(0, 3);
            this.modelLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.modelLabel.Name = "modelLabel";
            this.modelLabel.Size = new System.Drawing.Size(106, 16);
            this.modelLabel.TabIndex = 0;
            this.modelLabel.Text = "Model:";
            // 
            // datePurchasedDateSelector
            // 
            this.datePurchasedDateSelector.BackColor = System.Drawing.Color.Transparent;
            this.datePurchasedDateSelector.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.datePurchasedDateSelector.CenterImage = null;
            this.datePurchasedDateSelector.DialogResult = System.Windows.Forms.DialogResult.None;
            this.datePurchasedDateSelector.HyperlinkStyle = false;
            this.datePurchasedDateSelector.ImageMargin = 2;
            this.datePurchasedDateSelector.LeftImage = null;
            this.datePurchasedDateSelector.Location = new System.Drawing.Point(192, 44);
            this.datePurchasedDateSelector.Margin = new System.Windows.Forms.Padding(0);
            this.datePurchasedDateSelector.Name = "datePurchasedDateSelector";
            this.datePurchasedDateSelector.PushStyle = true;
            this.datePurchasedDateSelector.RightImage = null;
            this.datePurchasedDateSelector.Size = new System.Drawing.Size(19, 19);
            this.datePurchasedDateSelector.TabIndex = 16;
            this.datePurchasedDateSelector.TextAlign = System.Drawing.StringAlignment.Center;
            this.datePurchasedDateSelector.TextLeftMargin = 2;
            this.datePurchasedDateSelector.TextRightMargin = 2;
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel.ColumnCount = 5;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 109F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 83F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 65F));
            this.tableLayoutPanel.Controls.Add(this.modelLabel, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.datePurchasedDateSelector, 2, 2);
            this.tableLayoutPanel.Controls.Add(this.brandLabel, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.thumbnailImageSelector, 4, 0);
            this.tableLayoutPanel.Controls.Add(this.datePurchasedLabel, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.datePurchasedTextBox, 1, 2);
            this.tableLayoutPanel.Controls.Add(this.brandTextBox, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.modelTextBox, 1, 0);
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 3;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.Size = new System.Drawing.Size(300, 66);
            this.tableLayoutPanel.TabIndex = 17;
            // 
            // EquipmentItemSummaryInfoPage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "EquipmentItemSummaryInfoPage";
            this.Size = new System.Drawing.Size(300, 66);
            this.tableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private System.ComponentModel.IContainer components;
        protected DravoVanSoftware.Common.Visuals.ImageSelector thumbnailImageSelector;
        protected DravoVanSoftware.Common.Visuals.TextBox brandTextBox;
        protected System.Windows.Forms.Label datePurchasedLabel;
        protected DravoVanSoftware.Common.Visuals.TextBox datePurchasedTextBox;
        protected System.Windows.Forms.Label brandLabel;
        protected DravoVanSoftware.Common.Visuals.TextBox modelTextBox;
        protected System.Windows.Forms.Label modelLabel;
        protected DravoVanSoftware.Common.Visuals.Button datePurchasedDateSelector;
        /// <summary>
        /// The panel has five columns and three rows: label 109, text 83, calendar button 20, a
        /// stretch column, and the thumbnail at 65. At the designed width of 300, the stretch
        /// column gets 300 - 277 = 23 pixels, and the thumbnail spans all three rows.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
    }
}
