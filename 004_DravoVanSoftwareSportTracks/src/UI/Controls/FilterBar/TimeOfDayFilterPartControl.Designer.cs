namespace DravoVanSoftware.SportTracks.UI.Controls.FilterBar {
    using System;
    
    
    internal class TimeOfDayFilterPartControl : global::DravoVanSoftware.SportTracks.UI.Controls.FilterBar.FilterPartControlBase, global::DravoVanSoftware.SportTracks.UI.Controls.FilterBar.IFilterPartControl {
        
        private global::DravoVanSoftware.SportTracks.Data.ActivityFilter.TimeOfDayFilterPart filterPart;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        
        private DravoVanSoftware.Common.Visuals.TextBox textBox;
        
        public TimeOfDayFilterPartControl() {
            this.InitializeComponent();
            this.textBox.ButtonClick += new EventHandler(
                    this.textBox_ButtonClick);
        }
        
        public override string LabelText {
            get {
                return global::DravoVanSoftware.Common.Visuals.CommonResources.Text.LabelTimeOfDay;
            }
        }
        
        public global::DravoVanSoftware.SportTracks.Data.ActivityFilter.IFilterPart FilterPart {
            get {
                return this.filterPart;
            }
            set {
                this.filterPart = ((global::DravoVanSoftware.SportTracks.Data.ActivityFilter.TimeOfDayFilterPart)(value));
                this.RefreshControl();
            }
        }
        
        public override void ThemeChanged(global::DravoVanSoftware.Common.Visuals.ITheme visualTheme) {
            base.ThemeChanged(visualTheme);
            this.textBox.ThemeChanged(this.theme);
        }
        
        private void textBox_ButtonClick(object sender, EventArgs e) {
            global::DravoVanSoftware.Common.Visuals.TreeListPopup popup = new global::DravoVanSoftware.Common.Visuals.TreeListPopup();
            popup.ThemeChanged(this.theme);
           popup.Tree.Columns.Add(new global::DravoVanSoftware.Common.Visuals.TreeList.Column());
            LabeledItem<global::DravoVanSoftware.Common.Data.Measurement.Time.TimeOfDay> selected_item = null;
            System.Collections.Generic.IList<LabeledItem<global::DravoVanSoftware.Common.Data.Measurement.Time.TimeOfDay>> items = new System.Collections.Generic.List<LabeledItem<global::DravoVanSoftware.Common.Data.Measurement.Time.TimeOfDay>>();
            LabeledItem<global::DravoVanSoftware.Common.Data.Measurement.Time.TimeOfDay> item;
            foreach (global::DravoVanSoftware.Common.Data.Measurement.Time.TimeOfDay tod in
                    Enum.GetValues(typeof(global::DravoVanSoftware.Common.Data.Measurement.Time.TimeOfDay))) {
                item = new LabeledItem<global::DravoVanSoftware.Common.Data.Measurement.Time.TimeOfDay>(tod, this.TimeOfDayText(tod));
                items.Add(item);
                if (item.Item == this.filterPart.TimeOfDay) {
                    selected_item = item;
                }
            }
            
            popup.Tree.RowData = items;
            if (selected_item != null) {
                popup.Tree.Selected = new object[] {selected_item};
            }
            popup.ItemSelected +=
                    new global::DravoVanSoftware.Common.Visuals.TreeListPopup.ItemSelectedEventHandler(
                            this.popup_ItemSelected);
            popup.Popup(this.textBox.Parent.RectangleToScreen(this.textBox.Bounds));
        }
        
        private void popup_ItemSelected(object sender, global::DravoVanSoftware.Common.Visuals.TreeListPopup.ItemSelectedEventArgs e) {
            global::DravoVanSoftware.Common.Data.Measurement.Time.TimeOfDay tod = ((LabeledItem<global::DravoVanSoftware.Common.Data.Measurement.Time.TimeOfDay>)(e.Item)).Item;
            if (this.filterPart.TimeOfDay != tod) {
                this.filterPart.TimeOfDay = tod;
                this.RefreshControl();
                this.OnFilterChanged(null);
            }
        }
        
        private void RefreshControl() {
            this.textBox.Text = this.TimeOfDayText(this.filterPart.TimeOfDay);
        }
        
        private string TimeOfDayText(global::DravoVanSoftware.Common.Data.Measurement.Time.TimeOfDay tod) {
            if (tod == global::DravoVanSoftware.Common.Data.Measurement.Time.TimeOfDay.Any) {
                return global::DravoVanSoftware.Common.Visuals.CommonResources.Text.LabelAny;
            }
            return global::DravoVanSoftware.Common.Data.Measurement.Time.ToString(tod);
        }
        
        protected override void PackControls() {
            this.textBox.Left = (this.label.Right + 3);
            base.PackControls();
        }
        
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        #region Component Designer generated code
        
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.textBox = new global::DravoVanSoftware.Common.Visuals.TextBox();
            this.SuspendLayout();
            // 
            // textBox
            // 
            this.textBox.BackColor = global::System.Drawing.Color.White;
            this.textBox.BorderColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.textBox.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.textBox.Location = new global::System.Drawing.Point(109, 2);
            this.textBox.Multiline = false;
            this.textBox.Name = "textBox";
            this.textBox.ReadOnly = true;
            this.textBox.ReadOnlyColor = global::System.Drawing.SystemColors.Control;
            this.textBox.ReadOnlyTextColor = global::System.Drawing.SystemColors.ControlLight;
            this.textBox.Size = new global::System.Drawing.Size(148, 19);
            this.textBox.TabIndex = 0;
            this.textBox.TextAlign = global::System.Windows.Forms.HorizontalAlignment.Left;
            this.Controls.Add(this.textBox);
            this.Name = "TimeOfDayFilterPartControl";
            this.Size = new global::System.Drawing.Size(316, 23);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
