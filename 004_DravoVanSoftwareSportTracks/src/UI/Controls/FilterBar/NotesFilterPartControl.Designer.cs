namespace DravoVanSoftware.SportTracks.UI.Controls.FilterBar
{
	internal partial class NotesFilterPartControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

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
			this.Controls.Add(this.textBox);
			this.Name = "NotesFilterPartControl";
			this.Size = new System.Drawing.Size(316, 23);
			this.ResumeLayout(false);

		}

      private DravoVanSoftware.Common.Visuals.TextBox textBox;
		#endregion
	}
}
