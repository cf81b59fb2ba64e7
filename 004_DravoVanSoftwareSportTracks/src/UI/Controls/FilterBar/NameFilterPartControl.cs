/*
 * Lets the user type text into a NameFilterPart's EnteredText. Each edit in the text box is copied
 * into the filter part and raises the filter-changed notification. Assigning FilterPart pushes the
 * stored text back into the box. Setting the box's Text can also trigger the change handler, so
 * the handler compares values to avoid a spurious notification.
 */
using System;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.SportTracks.Data.ActivityFilter;
using ITheme=DravoVanSoftware.Common.Visuals.ITheme;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterBar
{
	/// <summary>
	/// Represents a filter for activity name
	/// </summary>
	internal class NameFilterPartControl : FilterPartControlBase, IFilterPartControl
	{
		private NameFilterPart filterPart;
        public NameFilterPartControl()
        {
            InitializeComponent();
            textBox.TextChanged += new EventHandler(textBox_TextChanged);
        }

        #region 'Active' pattern
        private void textBox_TextChanged(object sender, EventArgs e)
		{
			// Guards against echo. If a refresh sets the text to "run" while EnteredText is
			// already "run", the handler sees equal strings and raises nothing.
			if (filterPart.EnteredText != textBox.Text)
			{
				filterPart.EnteredText = this.textBox.Text;
				OnFilterChanged(null);
			}
		}
		private void RefreshControl()
		{
			this.textBox.Text = filterPart.EnteredText;
		}
		#endregion

		#region 'Overloaded' methods

		public override string LabelText
		{
			get
			{
				return DravoVanSoftware.Common.Visuals.CommonResources.Text.LabelName;
			}
		}

		protected override void PackControls()
		{
            // Same layout rule as the other filter parts: the text box starts 3 pixels right of
            // the label.
            textBox.Left = label.Right + 3;
			base.PackControls();
		}

		#endregion


		#region IFilterPartControl Members

		public IFilterPart FilterPart
		{
			get
			{
				return filterPart;
			}
			set
			{
				// Direct cast, so passing a part of another type throws InvalidCastException.
				filterPart = (NameFilterPart) value;
				RefreshControl();
			}
		}

		public override void ThemeChanged(ITheme visualTheme)
		{
			base.ThemeChanged(visualTheme);
			// The text box is themed after the base call, using the inherited theme field.
			textBox.ThemeChanged(theme);
		}

		#endregion

        #region Component Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private DravoVanSoftware.Common.Visuals.TextBox textBox;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.SuspendLayout();
            // 
            // textBox
            // 
            this.textBox.BackColor = System.Drawing.Color.White;
            this.textBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.textBox.ButtonImage = null;
            this.textBox.Location = new System.Drawing.Point(109, 2);
            this.textBox.Multiline = false;
            this.textBox.Name = "textBox";
            this.textBox.ReadOnly = false;
            this.textBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.textBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.textBox.Size = new System.Drawing.Size(200, 19);
            this.textBox.TabIndex = 0;
            this.textBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // NameFilterPartControl
            // 
            this.Controls.Add(this.textBox);
            this.Name = "NameFilterPartControl";
            this.Size = new System.Drawing.Size(316, 23);
            this.ResumeLayout(false);

        }
        #endregion

    }
}
