using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterBar
{
    /// <summary>
    /// Base of the filter bar parts: a remove button and a field label on the left, the part's own
    /// editors after them. Derived controls place their editors from label.Right in PackControls
    /// and then call the base, which sizes the control to its visible content.
    /// </summary>
    internal class FilterPartControlBase : UserControl
    {
        protected ITheme theme;
        protected Label label;
        private DravoVanSoftware.Common.Visuals.Button removeButton;

        public FilterPartControlBase()
        {
            InitializeComponent();
            removeButton.CenterImage = CommonResources.Images.Clear16;
            removeButton.Click += new EventHandler(removeButton_Click);
        }

        public event EventHandler FilterChanged;
        public event EventHandler RemoveControlClicked;

        public Control TheControl
        {
            get { return this; }
        }

        /// <summary>
        /// Field name shown before the editors.
        /// </summary>
        public virtual string LabelText
        {
            get { return ""; }
        }

        public virtual void ThemeChanged(ITheme visualTheme)
        {
            theme = visualTheme;
            label.ForeColor = visualTheme.ControlText;
        }

        public virtual void UICultureChanged(CultureInfo culture)
        {
            label.Text = LabelText;
            PackControls();
        }

        protected void OnFilterChanged(EventArgs e)
        {
            if (FilterChanged != null)
            {
                FilterChanged(this, e);
            }
        }

        /// <summary>
        /// Sets the width to end just after the right-most visible control.
        /// </summary>
        protected virtual void PackControls()
        {
            int right = 0;
            foreach (Control control in VisibleControls)
            {
                right = Math.Max(right, control.Right);
            }
            Width = right + 3;
        }

        /// <summary>
        /// The child controls that take space; derived controls leave out those they hide.
        /// </summary>
        protected virtual IList VisibleControls
        {
            get
            {
                ArrayList list = new ArrayList();
                foreach (Control control in Controls)
                {
                    list.Add(control);
                }
                return list;
            }
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            if (RemoveControlClicked != null)
            {
                RemoveControlClicked(this, e);
            }
        }

        private void InitializeComponent()
        {
            this.removeButton = new DravoVanSoftware.Common.Visuals.Button();
            this.label = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // removeButton
            // 
            this.removeButton.BackColor = System.Drawing.Color.Transparent;
            this.removeButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.removeButton.CenterImage = null;
            this.removeButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.removeButton.HyperlinkStyle = false;
            this.removeButton.ImageMargin = 2;
            this.removeButton.LeftImage = null;
            this.removeButton.Location = new System.Drawing.Point(2, 2);
            this.removeButton.Name = "removeButton";
            this.removeButton.PushStyle = true;
            this.removeButton.RightImage = null;
            this.removeButton.Size = new System.Drawing.Size(19, 19);
            this.removeButton.TabIndex = 1;
            this.removeButton.TextAlign = System.Drawing.StringAlignment.Center;
            this.removeButton.TextLeftMargin = 2;
            this.removeButton.TextRightMargin = 2;
            // 
            // label
            // 
            this.label.AutoSize = true;
            this.label.Location = new System.Drawing.Point(24, 5);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(0, 13);
            this.label.TabIndex = 2;
            // 
            // FilterPartControlBase
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.removeButton);
            this.Controls.Add(this.label);
            this.Name = "FilterPartControlBase";
            this.Size = new System.Drawing.Size(316, 23);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
