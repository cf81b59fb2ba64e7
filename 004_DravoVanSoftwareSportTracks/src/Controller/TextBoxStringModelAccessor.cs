using System;
using System.Collections.Generic;
using System.Linq;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.UI;

namespace DravoVanSoftware.SportTracks.Controller
{
    ///	<summary>
    /// Controls a DravoVanSoftware.Common.Visuals.TextBox for editing a string property 
    ///	on a data model.
    ///	</summary>
    class TextBoxStringModelAccessor : TextBoxModelAccessor<string>
    {
		// Ctor
		public TextBoxStringModelAccessor(TextBox textBox, object model, String modelPropertyName) : base(textBox, model, modelPropertyName)
		{
		}

		/// <summary>
		/// Shows list picker, populated with supplied items.  TextBox is filled with selected item.
		/// </summary>
		public void SelectFromList(ITheme theme, IList<string> items)
		{
			// Without a model or without items there is nothing to pick. Items must not be null,
			// because Count is read first.
			if (Model == null || items.Count == 0)
				return;

			// A null model value goes to the popup as empty text.
			string modelVal = ModelValue ?? "";
			ControlUtils.OpenListPopup(theme, items, TextBox
				, modelVal, delegate(string selectedValue)
				{
					ModelValue = selectedValue;
					UpdateControl();
				});

		}

		/// <summary>
		/// Shows hierarchy list picker, using values from supplied items to build hierarchy.
		/// TextBox is filled with selected hierarchy string.
		/// </summary>
		public void SelectFromHierarchyTree(ITheme theme, IList<string> items, char hierarchySeparator)
		{
            if (Model == null || items.Count == 0)
                return;

            var rootNodes = TreeListUtils.BuildHierarchyNodes(items, hierarchySeparator);

            string modelVal = ModelValue ?? "";
            var treeNodeForCurrentValue = TreeListUtils.FindHierarchyNode(rootNodes, modelVal, hierarchySeparator);
            var popup = ControlUtils.ConfigureTreeListPopup(theme, rootNodes, TextBox, treeNodeForCurrentValue,
                delegate(TreeListNode selectedValue)
                {
                    // The separator passed here has a trailing space. The one used to build and
                    // search the tree does not.
                    ModelValue = TreeListUtils.HierarchyString(selectedValue, hierarchySeparator + " ");
                    UpdateControl();
                });

            popup.Tree.ShowPlusMinus = true;
            // Bounds are in the parent's coordinates, so the parent converts them to screen
            // coordinates for the popup. The text box must have a parent.
            popup.Popup(TextBox.Parent.RectangleToScreen(TextBox.Bounds));
		}
		
		
		/// <inheritdoc />
		protected override string DoGetControlValue()
		{
			// We don't guarentee no nulls if some evil animal has access to our TextBox
			return (TextBox.Text);
		}

		/// <inheritdoc />
		protected override void DoSetControlValue(string value)
		{
			if (value == null) value = "";
			// Null shows as empty text and surrounding whitespace is dropped. The box can
			// therefore differ from the stored model value.
			// Text that differs only by surrounding whitespace is left as typed, so a space
			// being typed is not dropped with the caret thrown back to the start.
			if (TextBox.Text.Trim() != value.Trim()) TextBox.Text = value.Trim();
		}

	}
}
