/*
 * A Windows Forms row for one filter part, with a remove button, a field label, an operator button
 * and a text box in a one-row table. RefreshOperator recomputes the operator button text, the text
 * box's read-only state and its dropdown arrow. It reads the operator from the attached FilterPart
 * when there is one, and otherwise from the locally held operator. Clicking the operator button
 * builds a themed menu from AvailableOperatorTypes, and picking an entry calls ChangeOperatorType.
 * Here the operator list is empty and the change, text and button-click hooks do nothing, so
 * derived controls fill them in.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterSelector
{
	/// <summary>
	/// Text-based filter part control.
	/// </summary>
	public class TextBoxOperatorFilterPartControl : FilterPartControlBase, IFilterPartControl
	{
		private IContainer components;
		private TableLayoutPanel tableLayoutPanel;
		private Label label;
		private DravoVanSoftware.Common.Visuals.Button operatorButton;
		private DravoVanSoftware.Common.Visuals.TextBox textBox;
		private DravoVanSoftware.Common.Visuals.Button removeButton;

		private ActivityFilterCriteria.OperatorTypes currentOperator;
		private bool refreshingControl;
		private bool beforeAfter;

		/// <summary>
		/// Constructor.
		/// </summary>
		public TextBoxOperatorFilterPartControl()
		{
			//
			// Required for Windows.UI.Form Designer support
			//
			InitializeComponent();

			this.FieldLabel = this.label;
			this.RemoveButton = this.removeButton;

			this.operatorButton.Click += new EventHandler(OnOperatorButtonClick);
			this.textBox.TextChanged += new EventHandler(OnTextBoxTextChanged);
			this.textBox.ButtonClick += new EventHandler(OnTextBoxButtonClick);

			this.Width = 280;

			// DefaultOperator is virtual, so a derived override runs here before the derived
			// constructor body has executed, and it must not depend on fields that body sets.
			this.currentOperator = this.DefaultOperator;
			this.RefreshOperator();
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
			this.tableLayoutPanel = new TableLayoutPanel();
			this.label = new Label();
			this.operatorButton = new DravoVanSoftware.Common.Visuals.Button();
			this.textBox = new DravoVanSoftware.Common.Visuals.TextBox();
			this.removeButton = new DravoVanSoftware.Common.Visuals.Button();
			this.tableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tableLayoutPanel.BackColor = Color.Transparent;
			this.tableLayoutPanel.ColumnCount = 4;
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 19F));
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel.Controls.Add(this.label, 1, 0);
			this.tableLayoutPanel.Controls.Add(this.operatorButton, 2, 0);
			this.tableLayoutPanel.Controls.Add(this.textBox, 3, 0);
			this.tableLayoutPanel.Controls.Add(this.removeButton, 0, 0);
			this.tableLayoutPanel.Location = new Point(2, 2);
			this.tableLayoutPanel.Margin = new Padding(2);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.RowCount = 1;
			this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel.Size = new Size(346, 19);
			this.tableLayoutPanel.TabIndex = 0;
			// 
			// label
			// 
			this.label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.label.AutoSize = true;
			this.label.Location = new Point(19, 2);
			this.label.Margin = new Padding(0, 3, 3, 1);
			this.label.Name = "label";
			this.label.Size = new Size(1, 16);
			this.label.TabIndex = 0;
			// 
			// operatorButton
			// 
			this.operatorButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.operatorButton.AutoSize = true;
			this.operatorButton.BackColor = Color.Transparent;
			this.operatorButton.BorderColor = Color.FromArgb(100, 40, 50, 120);
			this.operatorButton.CenterImage = null;
			this.operatorButton.Cursor = Cursors.Hand;
			this.operatorButton.DialogResult = DialogResult.None;
			this.operatorButton.HyperlinkStyle = true;
			this.operatorButton.ImageMargin = 2;
			this.operatorButton.LeftImage = null;
			this.operatorButton.Location = new Point(22, 0);
			this.operatorButton.Margin = new Padding(0, 1, 3, 0);
			this.operatorButton.Name = "operatorButton";
			this.operatorButton.PushStyle = true;
			this.operatorButton.RightImage = null;
			this.operatorButton.Size = new Size(1, 19);
			this.operatorButton.TabIndex = 1;
			this.operatorButton.TextAlign = StringAlignment.Center;
			this.operatorButton.TextLeftMargin = 2;
			this.operatorButton.TextRightMargin = 2;
			// 
			// textBox
			// 
			this.textBox.AcceptsReturn = false;
			this.textBox.AcceptsTab = false;
			this.textBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.textBox.BackColor = Color.White;
			this.textBox.BorderColor = Color.FromArgb(123, 114, 108);
			this.textBox.ButtonImage = null;
			this.textBox.Location = new Point(25, 0);
			this.textBox.Margin = new Padding(0);
			this.textBox.MaxLength = 32767;
			this.textBox.Multiline = false;
			this.textBox.Name = "textBox";
			this.textBox.ReadOnly = false;
			this.textBox.ReadOnlyColor = SystemColors.Control;
			this.textBox.ReadOnlyTextColor = SystemColors.ControlLight;
			this.textBox.RightToLeft = RightToLeft.No;
			this.textBox.Size = new Size(321, 19);
			this.textBox.TabIndex = 2;
			this.textBox.TextAlign = HorizontalAlignment.Left;
			// 
			// removeButton
			// 
			this.removeButton.BackColor = Color.Transparent;
			this.removeButton.BorderColor = Color.FromArgb(100, 40, 50, 120);
			this.removeButton.CenterImage = null;
			this.removeButton.DialogResult = DialogResult.None;
			this.removeButton.HyperlinkStyle = false;
			this.removeButton.ImageMargin = 2;
			this.removeButton.LeftImage = null;
			this.removeButton.Location = new Point(0, 0);
			this.removeButton.Margin = new Padding(0);
			this.removeButton.Name = "removeButton";
			this.removeButton.PushStyle = true;
			this.removeButton.RightImage = null;
			this.removeButton.Size = new Size(19, 19);
			this.removeButton.TabIndex = 3;
			this.removeButton.TextAlign = StringAlignment.Center;
			this.removeButton.TextLeftMargin = 2;
			this.removeButton.TextRightMargin = 2;
			// 
			// TextBoxOperatorFilterPartControl
			// 
			this.AutoScaleMode = AutoScaleMode.None;
			this.Controls.Add(this.tableLayoutPanel);
			this.Name = "TextBoxOperatorFilterPartControl";
			this.Size = new Size(350, 23);
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Used for theme changes.
		/// </summary>
		public override void ThemeChanged(ITheme visualTheme)
		{
			base.ThemeChanged(visualTheme);
			this.textBox.ThemeChanged(visualTheme);
		}


		public bool BeforeAfter
		{
			get { return beforeAfter; }
			set
			{
				// Returns early when the value is unchanged to skip a redundant refresh. When
				// true, More and Less are labelled After and Before.
				if (beforeAfter == value) { return; }
				beforeAfter = value;
				RefreshOperator();
			}
		}

		protected ActivityFilterCriteria.OperatorTypes CurrentOperator
		{
			get { return this.currentOperator; }
			set
			{
				// RefreshControls also rewrites the text from FilterPart.EditorText. While a
				// filter part is attached, RefreshOperator overwrites currentOperator with the
				// part's operator, so an assigned value only persists when FilterPart is null.
				if (this.currentOperator == value) { return; }
				this.currentOperator = value;
				this.RefreshControls();
			}
		}

		/// <summary>
		/// True while RefreshControls assigns textBox.Text, which raises TextChanged. A derived
		/// OnTextBoxTextChanged can use it to tell programmatic updates from typing.
		/// </summary>
		protected bool RefreshingControl
		{
			get { return this.refreshingControl; }
		}

		protected DravoVanSoftware.Common.Visuals.TextBox TextBox
		{
			get { return this.textBox; }
		}

		protected override void RefreshControls()
		{
			String text = "";
			if (this.FilterPart != null)
			{
				text = this.FilterPart.EditorText;
			}
			// The finally block clears the flag even if setting the text or refreshing throws, so
			// later user edits are not mistaken for refreshes.
			try
			{
				this.refreshingControl = true;
				this.textBox.Text = text;
				this.RefreshOperator();
			}
			finally
			{
				this.refreshingControl = false;
			}
		}

		protected virtual ActivityFilterCriteria.OperatorTypes DefaultOperator
		{
			get { return ActivityFilterCriteria.OperatorTypes.Unspecified; }
		}

		protected virtual ActivityFilterCriteria.OperatorTypes ApparentOperator(ActivityFilterCriteria.OperatorTypes operatorType)
		{
			return operatorType;
		}

		protected virtual IList<ActivityFilterCriteria.OperatorTypes> AvailableOperatorTypes
		{
			get { return new ActivityFilterCriteria.OperatorTypes[] { }; }
		}

		protected virtual bool CanEdit(ActivityFilterCriteria.OperatorTypes operatorType)
		{
			// By default only the List operator makes the text box read-only.
			return (operatorType != ActivityFilterCriteria.OperatorTypes.List);
		}

		protected virtual String OperatorLabel(ActivityFilterCriteria.OperatorTypes operatorType)
		{
			switch (operatorType)
			{
				case ActivityFilterCriteria.OperatorTypes.About:
					return Properties.Resources.UI_Controls_ActivityFilterBar_Operator_About;

				case ActivityFilterCriteria.OperatorTypes.Exactly:
					return Properties.Resources.UI_Controls_ActivityFilterBar_Operator_Exactly;

				case ActivityFilterCriteria.OperatorTypes.More:
					if (!this.beforeAfter) {
						return Properties.Resources.UI_Controls_ActivityFilterBar_Operator_More;
					}
					return Properties.Resources.UI_Controls_ActivityFilterBar_Operator_After;

				case ActivityFilterCriteria.OperatorTypes.Less:
					if (!this.beforeAfter) {
						return Properties.Resources.UI_Controls_ActivityFilterBar_Operator_Less;
					}
					return Properties.Resources.UI_Controls_ActivityFilterBar_Operator_Before;

				case ActivityFilterCriteria.OperatorTypes.Between:
					return Properties.Resources.UI_Controls_ActivityFilterBar_Operator_Between;

				default:
					// Unspecified, List and any other operator fall back to the "Is" label.
					break;
			}
			return Properties.Resources.UI_Controls_ActivityFilterBar_Operator_Is;
		}

		protected virtual void RefreshOperator()
		{
			ActivityFilterCriteria.IActivityFilterPart filterPart = this.FilterPart;
			if (filterPart != null) {
				this.currentOperator = filterPart.OperatorType;
			}

			// After the sync above, both branches yield the same value as currentOperator.
			ActivityFilterCriteria.OperatorTypes operatorType = ((filterPart != null) ? filterPart.OperatorType : this.currentOperator);
			ActivityFilterCriteria.OperatorTypes apparentOperatorType = ApparentOperator(operatorType);

			this.operatorButton.Text = OperatorLabel(apparentOperatorType);

			// The arrow and label follow the apparent operator, but ReadOnly follows the real one.
			// An ApparentOperator override can therefore change the display without changing
			// editability.
			this.textBox.ButtonImage = ((apparentOperatorType == ActivityFilterCriteria.OperatorTypes.List) ? Resources.Image_12_MenuCascadeArrowDown : null);
			this.textBox.ReadOnly = !CanEdit(operatorType);

		}

		protected virtual void ChangeOperatorType(ActivityFilterCriteria.OperatorTypes operatorType)
		{ }

		protected virtual void OnOperatorButtonClick(object sender, EventArgs e)
		{
			// A new menu is built on every click from the current AvailableOperatorTypes. With the
			// default empty list it has no items.
			ContextMenuStrip menu = new ContextMenuStrip();
			menu.ShowCheckMargin = false;
			menu.ShowImageMargin = false;
			menu.Renderer = new ThemedContextMenuStripRenderer(this.Theme);

			foreach (ActivityFilterCriteria.OperatorTypes operatorType in this.AvailableOperatorTypes)
			{
				menu.Items.Add(this.CreateOperatorTypeToolItem(operatorType));
			}

			// Converts the button's bottom-left corner from its parent's coordinates to screen
			// coordinates, so the menu opens just below the button.
			Point point = this.operatorButton.Parent.PointToScreen(new Point(this.operatorButton.Left, this.operatorButton.Bottom));
			menu.Show(point.X, point.Y);
		}

		protected virtual void OnTextBoxTextChanged(object sender, EventArgs e)
		{ }

		protected virtual void OnTextBoxButtonClick(object sender, EventArgs e)
		{ }

		private ToolStripItem CreateOperatorTypeToolItem(ActivityFilterCriteria.OperatorTypes operatorType)
		{
			// The text shows the apparent operator's label, but the handler passes the raw
			// operatorType, which the delegate captures separately for each item.
			return new ToolStripMenuItem(this.OperatorLabel(this.ApparentOperator(operatorType)), null,
				new EventHandler(delegate(object sender, EventArgs e)
				{
					this.ChangeOperatorType(operatorType);
					this.TextBox.Focus();
				}));
		}		
	}
}
