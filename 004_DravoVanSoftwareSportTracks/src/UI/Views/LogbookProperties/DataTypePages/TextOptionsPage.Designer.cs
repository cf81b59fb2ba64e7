namespace DravoVanSoftware.SportTracks.UI.Views.LogbookProperties.DataTypePages
{
	partial class TextOptionsPage
	{
		private System.ComponentModel.IContainer components;

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.styleLabel = new System.Windows.Forms.Label();
			this.styleTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
			this.hierarchyLabel = new System.Windows.Forms.Label();
			this.hierachyCheckBox = new System.Windows.Forms.CheckBox();
			this.separatorLabel = new System.Windows.Forms.Label();
			this.separatorTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
			this.linesLabel = new System.Windows.Forms.Label();
			this.linesTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
			this.summarizeLabel = new System.Windows.Forms.Label();
			this.summarizeTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
			this.tableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel.ColumnCount = 5;
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 123F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 103F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.Controls.Add(this.styleLabel, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.styleTextBox, 1, 0);
			this.tableLayoutPanel.Controls.Add(this.hierarchyLabel, 0, 1);
			this.tableLayoutPanel.Controls.Add(this.hierachyCheckBox, 1, 1);
			this.tableLayoutPanel.Controls.Add(this.separatorLabel, 2, 1);
			this.tableLayoutPanel.Controls.Add(this.separatorTextBox, 3, 1);
			this.tableLayoutPanel.Controls.Add(this.linesLabel, 0, 2);
			this.tableLayoutPanel.Controls.Add(this.linesTextBox, 1, 2);
			this.tableLayoutPanel.Controls.Add(this.summarizeLabel, 0, 3);
			this.tableLayoutPanel.Controls.Add(this.summarizeTextBox, 1, 3);
			this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.RowCount = 5;
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.Size = new System.Drawing.Size(450, 155);
			this.tableLayoutPanel.TabIndex = 1;
			// 
			// styleLabel
			// 
			this.styleLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.styleLabel.Location = new System.Drawing.Point(0, 3);
			this.styleLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.styleLabel.Name = "styleLabel";
			this.styleLabel.Size = new System.Drawing.Size(120, 14);
			this.styleLabel.TabIndex = 0;
			this.styleLabel.Text = "Style:";
			// 
			// styleTextBox
			// 
			this.styleTextBox.AcceptsReturn = false;
			this.styleTextBox.AcceptsTab = false;
			this.styleTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.styleTextBox.BackColor = System.Drawing.Color.White;
			this.styleTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
			this.styleTextBox.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
			this.styleTextBox.Location = new System.Drawing.Point(123, 0);
			this.styleTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
			this.styleTextBox.MaxLength = 32767;
			this.styleTextBox.Multiline = false;
			this.styleTextBox.Name = "styleTextBox";
			this.styleTextBox.ReadOnly = false;
			this.styleTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.styleTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.styleTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.styleTextBox.Size = new System.Drawing.Size(117, 19);
			this.styleTextBox.TabIndex = 1;
			this.styleTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			// 
			// hierarchyLabel
			// 
			this.hierarchyLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.hierarchyLabel.Location = new System.Drawing.Point(0, 25);
			this.hierarchyLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.hierarchyLabel.Name = "hierarchyLabel";
			this.hierarchyLabel.Size = new System.Drawing.Size(120, 14);
			this.hierarchyLabel.TabIndex = 2;
			this.hierarchyLabel.Text = "Hierarchy:";
			// 
			// hierachyCheckBox
			// 
			this.hierachyCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.hierachyCheckBox.Location = new System.Drawing.Point(123, 24);
			this.hierachyCheckBox.Margin = new System.Windows.Forms.Padding(0, 2, 3, 3);
			this.hierachyCheckBox.Name = "hierachyCheckBox";
			this.hierachyCheckBox.Size = new System.Drawing.Size(117, 17);
			this.hierachyCheckBox.TabIndex = 3;
			this.hierachyCheckBox.UseVisualStyleBackColor = true;
			// 
			// separatorLabel
			// 
			this.separatorLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.separatorLabel.Location = new System.Drawing.Point(243, 25);
			this.separatorLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.separatorLabel.Name = "separatorLabel";
			this.separatorLabel.Size = new System.Drawing.Size(100, 14);
			this.separatorLabel.TabIndex = 4;
			this.separatorLabel.Text = "Separator:";
			// 
			// separatorTextBox
			// 
			this.separatorTextBox.AcceptsReturn = false;
			this.separatorTextBox.AcceptsTab = false;
			this.separatorTextBox.BackColor = System.Drawing.Color.White;
			this.separatorTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
			this.separatorTextBox.ButtonImage = null;
			this.separatorTextBox.Location = new System.Drawing.Point(346, 22);
			this.separatorTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
			this.separatorTextBox.MaxLength = 1;
			this.separatorTextBox.Multiline = false;
			this.separatorTextBox.Name = "separatorTextBox";
			this.separatorTextBox.ReadOnly = false;
			this.separatorTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.separatorTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.separatorTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.separatorTextBox.Size = new System.Drawing.Size(48, 19);
			this.separatorTextBox.TabIndex = 5;
			this.separatorTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			// 
			// linesLabel
			// 
			this.linesLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.linesLabel.Location = new System.Drawing.Point(0, 47);
			this.linesLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.linesLabel.Name = "linesLabel";
			this.linesLabel.Size = new System.Drawing.Size(120, 14);
			this.linesLabel.TabIndex = 6;
			this.linesLabel.Text = "Lines:";
			// 
			// linesTextBox
			// 
			this.linesTextBox.AcceptsReturn = false;
			this.linesTextBox.AcceptsTab = false;
			this.linesTextBox.BackColor = System.Drawing.Color.White;
			this.linesTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
			this.linesTextBox.ButtonImage = null;
			this.linesTextBox.Location = new System.Drawing.Point(123, 44);
			this.linesTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
			this.linesTextBox.MaxLength = 2;
			this.linesTextBox.Multiline = false;
			this.linesTextBox.Name = "linesTextBox";
			this.linesTextBox.ReadOnly = false;
			this.linesTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.linesTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.linesTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.linesTextBox.Size = new System.Drawing.Size(48, 19);
			this.linesTextBox.TabIndex = 7;
			this.linesTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			// 
			// summarizeLabel
			// 
			this.summarizeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.summarizeLabel.Location = new System.Drawing.Point(0, 69);
			this.summarizeLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.summarizeLabel.Name = "summarizeLabel";
			this.summarizeLabel.Size = new System.Drawing.Size(120, 14);
			this.summarizeLabel.TabIndex = 8;
			this.summarizeLabel.Text = "Summarize:";
			// 
			// summarizeTextBox
			// 
			this.summarizeTextBox.AcceptsReturn = false;
			this.summarizeTextBox.AcceptsTab = false;
			this.summarizeTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.summarizeTextBox.BackColor = System.Drawing.Color.White;
			this.summarizeTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
			this.summarizeTextBox.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
			this.summarizeTextBox.Location = new System.Drawing.Point(123, 66);
			this.summarizeTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
			this.summarizeTextBox.MaxLength = 1;
			this.summarizeTextBox.Multiline = false;
			this.summarizeTextBox.Name = "summarizeTextBox";
			this.summarizeTextBox.ReadOnly = true;
			this.summarizeTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.summarizeTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.summarizeTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.summarizeTextBox.Size = new System.Drawing.Size(117, 19);
			this.summarizeTextBox.TabIndex = 9;
			this.summarizeTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			// 
			// TextOptionsPage
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.tableLayoutPanel);
			this.Name = "TextOptionsPage";
			this.Size = new System.Drawing.Size(450, 155);
			this.tableLayoutPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
		private System.Windows.Forms.Label styleLabel;
		private DravoVanSoftware.Common.Visuals.TextBox styleTextBox;
		private System.Windows.Forms.Label hierarchyLabel;
		private System.Windows.Forms.CheckBox hierachyCheckBox;
		private System.Windows.Forms.Label separatorLabel;
		private DravoVanSoftware.Common.Visuals.TextBox separatorTextBox;
		private System.Windows.Forms.Label linesLabel;
		private DravoVanSoftware.Common.Visuals.TextBox linesTextBox;
		private System.Windows.Forms.Label summarizeLabel;
		private DravoVanSoftware.Common.Visuals.TextBox summarizeTextBox;
	}
}
