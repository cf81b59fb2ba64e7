/*
 * Edits the options of a custom text data field: its single or multiline style, a hierarchy flag
 * with its separator character, a line count and a group summary. RefreshControls takes the
 * selected field definition, parses its Options string into the shared options object, fills the
 * controls, and shows either the hierarchy controls (single line) or the lines box (multiline).
 * Each handler changes options, writes its serialized form back to field.Options, then calls
 * RefreshControls to redraw. The refreshingControls flag keeps handlers from reacting while
 * RefreshControls sets control values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.Util;
using Image = System.Drawing.Image;

using CollectionUtils = DravoVanSoftware.SportTracks.Util.CollectionUtils;
namespace DravoVanSoftware.SportTracks.UI.Views.LogbookProperties.DataTypePages
{
	internal partial class TextOptionsPage : DetailPageBase, INotifyPropertyChanged
	{
		#region Constructors

		public TextOptionsPage()
			: base(new Guid("F4DAC902-5F7E-44ea-8BB7-6F440B784AEF"))
		{
			// Events are hooked only after InitializeComponent, because the controls do not exist
			// before it runs.
			InitializeComponent();

			styleTextBox.ButtonClick += OnStyleTextBoxButtonClick;
			hierachyCheckBox.CheckedChanged += OnHierachyCheckBoxCheckedChanged;
			separatorTextBox.Validated += OnSeparatorTextBoxValidated;
			linesTextBox.Validated += OnLinesTextBoxValidated;
			summarizeTextBox.ButtonClick += OnSummarizeTextBoxButtonClick;
		}

		#endregion

		#region Public methods

		public override void ThemeChanged(ITheme visualTheme)
		{
			base.ThemeChanged(visualTheme);

			ControlUtils.ThemeChanged(visualTheme,
				new System.Windows.Forms.Control[] { styleLabel, styleTextBox, hierarchyLabel,
				separatorLabel, separatorTextBox, linesLabel, linesTextBox,
				summarizeLabel, summarizeTextBox });
		}

		public override void UICultureChanged(CultureInfo culture)
		{
			base.UICultureChanged(culture);

			styleLabel.Text = Resources.UI_Views_LogbookProperties_DataTypePages_Text_styleLabel_Text;
			hierarchyLabel.Text = Resources.UI_Views_LogbookProperties_DataTypePages_Text_hierarchyLabel_Text;
			separatorLabel.Text = Resources.UI_Views_LogbookProperties_DataTypePages_Text_separatorLabel_Text;
			linesLabel.Text = Resources.UI_Views_LogbookProperties_DataTypePages_Text_linesLabel_Text;
			summarizeLabel.Text = Resources.UI_Views_LogbookProperties_summarizeLabel_Text;
		}

		#endregion

		#region Protected/private methods

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		protected override void RefreshControls()
		{
			base.RefreshControls();

			try
			{
				// Setting Checked below raises CheckedChanged; this flag makes that handler return
				// instead of writing the value back to the field.
				refreshingControls = true;

				tableLayoutPanel.SuspendLayout();

				// options is cleared first, so with no field or a field that is not of the text
				// type it stays null, and every handler that needs it returns early.
				options = null;

				ICustomDataFieldDefinition field = SelectedFieldDefinition;

				if (field != null && field.DataType.Id == CustomDataFieldDefinitions.StandardDataTypes.TextDataTypeId)
				{
					options = new TextDataTypeOptions(field.Options);
				}

				if (options != null)
				{
					styleTextBox.Text = StyleText(options.Multiline);
					hierachyCheckBox.Checked = options.Hierarchy;
					// With hierarchy off the separator box is shown empty, even though a separator
					// character is still stored.
					separatorTextBox.Text = options.Hierarchy ? options.HierarchyChar.ToString() : "";					
					linesTextBox.Text = options.Lines.ToString();
				}
				else
				{
					ControlUtils.SetText(
						"",
					   new System.Windows.Forms.Control[] { styleTextBox, separatorTextBox, linesTextBox });

					hierachyCheckBox.Checked = false;
				}

				// The summary is shown for any selected field, not only text fields, so it does
				// not depend on options.
				summarizeTextBox.Text = (field == null) ? "" : CustomDataFieldGroupAggregation.Label(field.GroupAggregation);

				styleTextBox.Enabled = (options != null);
				hierachyCheckBox.Enabled = (options != null);
				separatorTextBox.Enabled = (options != null) && options.Hierarchy;
				linesTextBox.Enabled = (options != null);
				summarizeTextBox.Enabled = (field != null);

				// Hierarchy and separator apply to single line text only, and lines to multiline
				// only, so exactly one group is visible when options exist.
				hierarchyLabel.Visible = (options != null) && !options.Multiline;
				hierachyCheckBox.Visible = (options != null) && !options.Multiline;

				separatorLabel.Visible = (options != null) && !options.Multiline;
				separatorTextBox.Visible = (options != null) && !options.Multiline;

				linesLabel.Visible = (options != null) && options.Multiline;
				linesTextBox.Visible = (options != null) && options.Multiline;
			}
			finally
			{
				// Runs even if filling the controls throws, so the flag never stays set and layout
				// is always resumed.
				refreshingControls = false;

				tableLayoutPanel.ResumeLayout(true);
			}
		}

		#endregion

		#region Private properties

		private ICustomDataFieldDefinition SelectedFieldDefinition
		{
			get
			{
				// Handlers read this again on each event rather than keeping a field, and treat
				// null as nothing to edit.
				return CollectionUtils.GetSingleItemOfType<ICustomDataFieldDefinition>(SelectionProvider.SelectedItems);
			}
		}

		#endregion

		#region Private methods

		static string StyleText(bool multiline)
		{
			if (multiline)
			{
				return Resources.UI_Views_LogbookProperties_DataTypePages_Text_StyleMultiline_Text;
			}
			else
			{
				return Resources.UI_Views_LogbookProperties_DataTypePages_Text_StyleSingle_Text;
			}
		}

		private void OnStyleTextBoxButtonClick(object sender, EventArgs e)
		{
			ICustomDataFieldDefinition field = SelectedFieldDefinition;
			if (field == null || options == null)
			{
				return;
			}

			IList<LabeledItem<bool>> styles = new List<LabeledItem<bool>>();

			styles.Add(new LabeledItem<bool>(false, StyleText(false)));
			styles.Add(new LabeledItem<bool>(true, StyleText(true)));

			LabeledItem<bool> current = null;
			// Marks the entry that matches the stored style, so the popup can open with the
			// current choice highlighted.
			foreach (LabeledItem<bool> style in styles)
			{
				if (style.Item == options.Multiline)
				{
					current = style;
				}
			}

			// The callback runs after the user picks a style: it stores the choice, reserializes
			// the options into the field and redraws, which swaps the visible controls.
			ControlUtils.OpenListPopup(Theme, styles, styleTextBox, current,
				delegate(LabeledItem<bool> selectedValue)
				{
					options.Multiline = selectedValue.Item;
					field.Options = options.ToString();

					RefreshControls();
				});
		}

		private void OnHierachyCheckBoxCheckedChanged(object sender, EventArgs e)
		{
			if (refreshingControls)
			{
				return;
			}

			ICustomDataFieldDefinition field = SelectedFieldDefinition;
			if (field == null || options == null)
			{
				return;
			}

			options.Hierarchy = hierachyCheckBox.Checked;
			field.Options = options.ToString();

			RefreshControls();
		}

		private void OnSeparatorTextBoxValidated(object sender, EventArgs e)
		{
			if (refreshingControls)
			{
				return;
			}

			ICustomDataFieldDefinition field = SelectedFieldDefinition;
			if (field == null || options == null)
			{
				return;
			}

			// An empty box falls back to ':', and only the first character is used; for example ""
			// stores ':'.
			string newSeparator = separatorTextBox.Text;
			if (newSeparator.Length < 1)
			{
				newSeparator = ":";
			}

			options.HierarchyChar = newSeparator[0];
			field.Options = options.ToString();

			RefreshControls();
		}

		private void OnLinesTextBoxValidated(object sender, EventArgs e)
		{
			if (refreshingControls)
			{
				return;
			}

			ICustomDataFieldDefinition field = SelectedFieldDefinition;
			if (field == null || options == null)
			{
				return;
			}

			try
			{
				// Parsed values are clamped to 1..20, so "0" becomes 1 and "25" becomes 20. Text
				// that does not parse throws, and the catch leaves Lines unchanged; the refresh
				// below then puts the old value back, e.g. "ab" is shown again as "4".
				int newLines = Int32.Parse(linesTextBox.Text);
				if (newLines < 1)
				{
					newLines = 1;
				}

				if (newLines > 20)
				{
					newLines = 20;
				}

				options.Lines = newLines;
			}
			catch
			{
			}

			field.Options = options.ToString();

			RefreshControls();
		}

		private void OnSummarizeTextBoxButtonClick(object sender, EventArgs e)
		{
			ICustomDataFieldDefinition field = SelectedFieldDefinition;
			if (field == null)
			{
				return;
			}

			LabeledItem<CustomDataFieldGroupAggregation.AggregationType> current = null;
			IList<LabeledItem<CustomDataFieldGroupAggregation.AggregationType>> summaries = new List<LabeledItem<CustomDataFieldGroupAggregation.AggregationType>>();
			// current stays null when the field's aggregation is not among the valid types, so the
			// popup opens with nothing selected.
			foreach (CustomDataFieldGroupAggregation.AggregationType aggregationType in field.DataType.ValidAggregationTypes(field))
			{
				LabeledItem<CustomDataFieldGroupAggregation.AggregationType> summaryItem =
					new LabeledItem<CustomDataFieldGroupAggregation.AggregationType>(
						aggregationType, CustomDataFieldGroupAggregation.Label(aggregationType));
				summaries.Add(summaryItem);

				if (field.GroupAggregation == aggregationType)
				{
					current = summaryItem;
				}
			}

			ControlUtils.OpenListPopup(Theme, summaries, summarizeTextBox, current,
				delegate (LabeledItem<CustomDataFieldGroupAggregation.AggregationType> selectedValue)
				{
					field.GroupAggregation = selectedValue.Item;
					RefreshControls();
				});
		}

		#endregion

		/// <summary>
		/// Serializes to five '|' separated slots: marker, multiline flag, hierarchy flag,
		/// separator character, line count.
		/// </summary>
		public class TextDataTypeOptions
		{
			static string Cookie = "#$x01";

			public bool Multiline = false;
			public bool Hierarchy = false;
			public char HierarchyChar = ':';
			public int Lines = 4;

			public TextDataTypeOptions(string text)
			{
				try
				{
					// A string whose first slot is not the marker keeps all defaults. Missing
					// trailing slots keep their defaults, and any exception (null text, a line
					// count that does not parse) is swallowed, keeping the values read before it.
					// Example: marker|1|0|:|6 gives Multiline true, Hierarchy false, ':' and 6.
					string[] options = text.Split(new[] { '|' });
					if (options.Length < 1 || options[0] != Cookie)
					{
						return;
					}

					if (options.Length > 1)
					{
						Multiline = (options[1] == "1");
					}

					if (options.Length > 2)
					{
						Hierarchy = (options[2] == "1");
					}

					if (options.Length > 3)
					{
						// An empty slot reads as '|', which matches ToString: a '|' separator
						// cannot be written inside a '|' separated string, so it is left out.
						HierarchyChar = options[3].Length > 0 ? options[3][0] : '|';
					}

					if (options.Length > 4)
					{
						Lines = Int32.Parse(options[4]);
					}
				}
				catch
				{
				}
			}

			public override string ToString()
			{
				// Always writes every slot, so a string read back by the constructor restores all
				// five values.
				string result = Cookie + '|';

				result += Multiline ? "1" : "0";
				result += '|';
				result += Hierarchy ? "1" : "0";
				result += '|';
				if (HierarchyChar != '|')
				{
					result += HierarchyChar;
				}
				result += '|';
				result += Lines.ToString();

				return result;
			}
		}

		/// <summary>
		/// Null unless the selected field is of the text type; RefreshControls replaces it and the
		/// handlers change it in place.
		/// </summary>
		TextDataTypeOptions options;
		private bool refreshingControls = false;
	}
}
