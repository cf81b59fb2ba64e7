/*
 * Edits a ValueRangeBaseFilterPart through an operator button and one or two numeric text boxes.
 * Assigning FilterPart pushes its operator and values into the controls through RefreshControl.
 * Typing in a box, leaving a box and picking from the operator popup all write back into the part,
 * and each raises a filter change only when the value really changes. PackControls and
 * VisibleControls show the second box, the 'and' label and the second units label only for the
 * Between operator. Subclasses supply the units text and may override parsing and formatting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.SportTracks.Data.ActivityFilter;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.Util;
using System.Globalization;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.SportTracks.Data.Settings;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterBar
{
	internal partial class ValueRangeFilterPartControlBase : FilterPartControlBase, IFilterPartControl
	{
      /// <summary>
      /// Null until FilterPart is assigned; PackControls returns early while it is null.
      /// </summary>
      private ValueRangeBaseFilterPart filterPart;

		public ValueRangeFilterPartControlBase()
		{
         InitializeComponent();
         this.btnOperator.Click += new EventHandler(btnOperator_Click);
         this.textBox1.TextChanged += new EventHandler(textBox1_TextChanged);
         this.textBox1.Validated += new EventHandler(textBox1_Validated);
         this.textBox2.TextChanged += new EventHandler(textBox2_TextChanged);
         this.textBox2.Validated += new EventHandler(textBox2_Validated);
		}

		#region IFilterPartControl Members

		/// <summary>
		/// Units shown after each box; an empty string hides both units labels.
		/// </summary>
		public virtual string LabelUnitsText { get { return ""; } }

		public IFilterPart FilterPart
		{
			get { return filterPart; }
			set
			{
				filterPart = (ValueRangeBaseFilterPart)value;

				RefreshControl();
			}
		}

		#endregion

		public override void ThemeChanged(ITheme visualTheme)
		{
			base.ThemeChanged(visualTheme);
			this.btnOperator.ForeColor = visualTheme.ControlText;
			this.textBox1.ThemeChanged(theme);
         this.labelUnits1.ForeColor = visualTheme.ControlText;
			this.labelAnd.ForeColor = visualTheme.ControlText;
			this.textBox2.ThemeChanged(theme);
         this.labelUnits2.ForeColor = visualTheme.ControlText;
		}

		public override void UICultureChanged(CultureInfo culture)
		{
			this.labelAnd.Text = Resources.UI_Controls_ActivityFilterBar_labelAnd_Text;

         // Units text is read again on every culture change, and RefreshControl then lays the row
         // out with the new label widths before the base call.
         string units = LabelUnitsText;
         this.labelUnits1.Text = units;
         this.labelUnits1.Visible = units.Length > 0;
         this.labelUnits2.Text = units;
         this.labelUnits2.Visible = units.Length > 0;

			RefreshControl();
			
			base.UICultureChanged(culture);
		}

      /// <summary>
      /// Gives both boxes the same width and re-packs. When this is called from a constructor, such
      /// as SpeedFilterPartControl's, filterPart is still null, so the layout step returns at once.
      /// </summary>
      protected void SetTextBoxWidth(int width)
      {
         this.textBox1.Width = width;
         this.textBox2.Width = width;

         PackControls();
      }

		void btnOperator_Click(object sender, System.EventArgs e)
		{
			// Builds a one-column popup with one row per ValueRangeOperatorTypes value, labelled
			// by OperatorText, and preselects the row that matches the current operator.
			TreeListPopup popup = new TreeListPopup();
			popup.ThemeChanged(theme);
         popup.Tree.Columns.Add(new TreeList.Column(null, "", 0, System.Drawing.StringAlignment.Center));

         LabeledItem<ValueRangeOperatorTypes> sel = null;
         IList<LabeledItem<ValueRangeOperatorTypes>> items = new List<LabeledItem<ValueRangeOperatorTypes>>();
         foreach (ValueRangeOperatorTypes opType in Enum.GetValues(typeof(ValueRangeOperatorTypes)))
         {
            LabeledItem<ValueRangeOperatorTypes> item = new LabeledItem<ValueRangeOperatorTypes>(opType, OperatorText(opType));
            items.Add(item);

            if (item.Item == filterPart.OperatorType) sel = item;
         }
         popup.Tree.RowData = items;
         if (sel != null) popup.Tree.Selected = new object[] { sel };

			popup.ItemSelected += new TreeListPopup.ItemSelectedEventHandler(popup_ItemSelected);
			// Bounds is in the parent's coordinates, so the parent converts it to the screen
			// rectangle that anchors the popup at the button.
			popup.Popup(btnOperator.Parent.RectangleToScreen(btnOperator.Bounds));
		}

		void popup_ItemSelected(object sender, TreeListPopup.ItemSelectedEventArgs e)
		{
			ValueRangeOperatorTypes opType = ((LabeledItem<ValueRangeOperatorTypes>)e.Item).Item;
			// Picking the current operator again does nothing. A new operator is stored,
			// RefreshControl shows or hides the second-value controls, and a filter change is
			// raised.
			if (filterPart.OperatorType != opType)
			{
				filterPart.OperatorType = opType;
				RefreshControl();
				OnFilterChanged(null);
			}
		}

		void textBox1_TextChanged(object sender, EventArgs e)
		{
         // Trimmed text goes through ParseText, and a change is raised only when the parsed number
         // differs from Value1. Empty or unparseable text throws, which sets Value1 to NaN without
         // raising a change. The second box works the same way for Value2.
         try
         {
            double val = ParseText(textBox1.Text.Trim());
            if (val != filterPart.Value1)
            {
               filterPart.Value1 = val;
               OnFilterChanged(null);
            }
         }
         catch
         {
            filterPart.Value1 = double.NaN;
         }
		}

		void textBox1_Validated(object sender, EventArgs e)
		{
			// When focus leaves, the box is rewritten from the stored value. In a speed box
			// "12.34" becomes "12.3", and unparseable text leaves the box empty.
			textBox1.Text = ValueText(filterPart.Value1);
		}

		void textBox2_TextChanged(object sender, EventArgs e)
		{
         try
         {
            double val = ParseText(textBox2.Text.Trim());
            if (val != filterPart.Value2)
            {
               filterPart.Value2 = val;
               OnFilterChanged(null);
            }
         }
         catch
         {
            filterPart.Value2 = double.NaN;
         }
		}

		void textBox2_Validated(object sender, EventArgs e)
		{
			textBox2.Text = ValueText(filterPart.Value2);
		}

		void RefreshControl()
		{
			// Writes the stored operator and values into the controls, with NaN shown as an empty
			// box, then re-lays out, because the operator decides whether the second box is shown.
			btnOperator.Text = OperatorText(filterPart.OperatorType);
			textBox1.Text = ValueText(filterPart.Value1);
			textBox2.Text = ValueText(filterPart.Value2);

			PackControls();
		}

      protected virtual string OperatorText(ValueRangeOperatorTypes opType)
      {
         // The resource name is built from the enum name; for example, Between gives
         // "UI_Controls_ActivityFilterBar_Operator_Between".
         return Resources.ResourceManager.GetString("UI_Controls_ActivityFilterBar_Operator_" + opType.ToString());
      }

      protected virtual double ParseText(string text) { return double.Parse(text); }

      protected virtual string ValueText(double value)
      {
         if (double.IsNaN(value)) return "";
         return value.ToString();
      }

		protected override void PackControls()
		{
			if (filterPart == null) return;
        
			// Controls are chained left to right, 3 pixels apart, with each units label 1 pixel
			// after its box. For example, label.Right 60 puts the button at 63, and with its
			// designer width of 75 textBox1 goes at 141.
			btnOperator.Left = label.Right + 3;
			textBox1.Left = btnOperator.Right + 3;

			System.Windows.Forms.Control lastControl = textBox1;
			// lastControl tracks the rightmost placed control, so 'and' follows the units label
			// only when that label has text.
			if (labelUnits1.Text.Length > 0)
			{
				labelUnits1.Left = lastControl.Right + 1;
				lastControl = labelUnits1;
			}
			if (filterPart.OperatorType == ValueRangeOperatorTypes.Between)
			{
            labelAnd.Left = lastControl.Right + 3;
            labelAnd.Visible = true;
            textBox2.Left = labelAnd.Right + 3;
				textBox2.Visible = true;
            labelUnits2.Left = textBox2.Right + 1;
            labelUnits2.Visible = labelUnits2.Text.Length > 0;
			}
			else
			{
				labelAnd.Visible = false;
				textBox2.Visible = false;
				labelUnits2.Visible = false;
			}

			base.PackControls();
		}

      protected override IList VisibleControls
      {
        get
        {
          // Starts from the base list and drops units labels that have no text. Unless the
          // operator is Between, it also drops the second-value controls, so the list matches what
          // PackControls shows.
          ArrayList list = new ArrayList();
          list.AddRange(base.VisibleControls);

          if (labelUnits1.Text.Length == 0) list.Remove(labelUnits1);
          if (labelUnits2.Text.Length == 0) list.Remove(labelUnits2);
          if (filterPart.OperatorType != ValueRangeOperatorTypes.Between)
          {
            list.Remove(labelAnd);
            list.Remove(textBox2);
            list.Remove(labelUnits2);
          }

          return list;
        }
      }

		#region Component Designer generated code

      private DravoVanSoftware.Common.Visuals.TextBox textBox1;
      private DravoVanSoftware.Common.Visuals.TextBox textBox2;
      private System.Windows.Forms.Label labelAnd;
      private DravoVanSoftware.Common.Visuals.Button btnOperator;
      private System.Windows.Forms.Label labelUnits1;
      private System.Windows.Forms.Label labelUnits2;
      private System.ComponentModel.IContainer components = null;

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
         this.textBox1 = new DravoVanSoftware.Common.Visuals.TextBox();
         this.textBox2 = new DravoVanSoftware.Common.Visuals.TextBox();
         this.labelAnd = new System.Windows.Forms.Label();
         this.btnOperator = new DravoVanSoftware.Common.Visuals.Button();
         this.labelUnits1 = new System.Windows.Forms.Label();
         this.labelUnits2 = new System.Windows.Forms.Label();
         this.SuspendLayout();
         // 
         // textBox1
         // 
         this.textBox1.BackColor = System.Drawing.Color.White;
         this.textBox1.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
         this.textBox1.ButtonImage = null;
         this.textBox1.Location = new System.Drawing.Point(147, 2);
         this.textBox1.Multiline = false;
         this.textBox1.Name = "textBox1";
         this.textBox1.ReadOnly = false;
         this.textBox1.ReadOnlyColor = System.Drawing.SystemColors.Control;
         this.textBox1.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
         this.textBox1.Size = new System.Drawing.Size(80, 19);
         this.textBox1.TabIndex = 0;
         this.textBox1.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
         // 
         // textBox2
         // 
         this.textBox2.BackColor = System.Drawing.Color.White;
         this.textBox2.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
         this.textBox2.ButtonImage = null;
         this.textBox2.Location = new System.Drawing.Point(315, 2);
         this.textBox2.Multiline = false;
         this.textBox2.Name = "textBox2";
         this.textBox2.ReadOnly = false;
         this.textBox2.ReadOnlyColor = System.Drawing.SystemColors.Control;
         this.textBox2.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
         this.textBox2.Size = new System.Drawing.Size(80, 19);
         this.textBox2.TabIndex = 2;
         this.textBox2.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
         // 
         // labelAnd
         // 
         this.labelAnd.AutoSize = true;
         this.labelAnd.Location = new System.Drawing.Point(267, 5);
         this.labelAnd.Name = "labelAnd";
         this.labelAnd.Size = new System.Drawing.Size(25, 13);
         this.labelAnd.TabIndex = 5;
         this.labelAnd.Text = "and";
         // 
         // btnOperator
         // 
         this.btnOperator.BackColor = System.Drawing.Color.Transparent;
         this.btnOperator.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
         this.btnOperator.CenterImage = null;
         this.btnOperator.Cursor = System.Windows.Forms.Cursors.Hand;
         this.btnOperator.DialogResult = System.Windows.Forms.DialogResult.None;
         this.btnOperator.HyperlinkStyle = true;
         this.btnOperator.ImageMargin = 2;
         this.btnOperator.LeftImage = null;
         this.btnOperator.Location = new System.Drawing.Point(66, 4);
         this.btnOperator.Name = "btnOperator";
         this.btnOperator.PushStyle = false;
         this.btnOperator.RightImage = null;
         this.btnOperator.Size = new System.Drawing.Size(75, 16);
         this.btnOperator.TabIndex = 6;
         this.btnOperator.Text = "is on";
         this.btnOperator.TextAlign = System.Drawing.StringAlignment.Center;
         this.btnOperator.TextLeftMargin = 2;
         this.btnOperator.TextRightMargin = 2;
         // 
         // labelUnits1
         // 
         this.labelUnits1.AutoSize = true;
         this.labelUnits1.Location = new System.Drawing.Point(241, 5);
         this.labelUnits1.Name = "labelUnits1";
         this.labelUnits1.Size = new System.Drawing.Size(0, 13);
         this.labelUnits1.TabIndex = 8;
         // 
         // labelUnits2
         // 
         this.labelUnits2.AutoSize = true;
         this.labelUnits2.Location = new System.Drawing.Point(417, 5);
         this.labelUnits2.Name = "labelUnits2";
         this.labelUnits2.Size = new System.Drawing.Size(0, 13);
         this.labelUnits2.TabIndex = 9;
         // 
         // ValueRangeFilterPartControlBase
         // 
         this.Controls.Add(this.labelUnits2);
         this.Controls.Add(this.labelUnits1);
         this.Controls.Add(this.btnOperator);
         this.Controls.Add(this.labelAnd);
         this.Controls.Add(this.textBox2);
         this.Controls.Add(this.textBox1);
         this.Name = "ValueRangeFilterPartControlBase";
         this.Size = new System.Drawing.Size(511, 23);
         this.Controls.SetChildIndex(this.textBox1, 0);
         this.Controls.SetChildIndex(this.textBox2, 0);
         this.Controls.SetChildIndex(this.labelAnd, 0);
         this.Controls.SetChildIndex(this.btnOperator, 0);
         this.Controls.SetChildIndex(this.label, 0);
         this.Controls.SetChildIndex(this.labelUnits1, 0);
         this.Controls.SetChildIndex(this.labelUnits2, 0);
         this.ResumeLayout(false);
         this.PerformLayout();

      }

      #endregion

      #endregion
	}
}
