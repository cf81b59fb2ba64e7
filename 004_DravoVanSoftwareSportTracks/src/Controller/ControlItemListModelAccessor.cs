using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Controller
{
	/// <summary>
	/// A control accessor that
	/// - displays enumeration values via a string got from a set of valid values
	/// - shows a list when the user changes the value
	/// </summary>
	/// <typeparam name="PropertyType">The type of the property.</typeparam>
	internal class ControlItemListModelAccessor<PropertyType> : ControlModelAccessor<PropertyType>
	{
		Control control;
		/// <summary>
		/// Never null: the setter replaces null with an empty array.
		/// </summary>
		PropertyType[] itemList = new PropertyType[0];
		/// <summary>
		/// Shows null as "" and any other value through ToString.
		/// </summary>
		IToStringConverter<PropertyType> labelProvider = new DefaultLabelProvider();

		/// <summary>
		/// Constructs an enum control accessor.
		/// </summary>
		/// <param name="control">The control to access.</param>
		/// <param name="model">The model object to access through the control.</param>
		/// <param name="modelPropertyName">The name of the property to access.</param>
		public ControlItemListModelAccessor(Control control, object model, string modelPropertyName)
			: base(model, modelPropertyName)
		{
			this.control = control;
		}

		/// <summary>
		/// The list of items to select from when the user interacts with the corresponding control.
		/// </summary>
		public virtual PropertyType[] ItemList
		{
			get { return itemList; }
			set
			{
				if (value == null)
					value = new PropertyType[0];
				itemList = value;
				// Changing the list or the label provider redraws the control at once from the
				// current model value.
				UpdateControl();
			}
		}
				
		/// <summary>
		/// The object used to create a string from a enum value.
		/// </summary>
		public IToStringConverter<PropertyType> LabelProvider
		{
			get { return labelProvider;  }
			set
			{
				if (value == null)
					value = new DefaultLabelProvider();
				labelProvider = value;
				UpdateControl();
			}
		}

		public virtual void SelectFromList(ITheme theme)
		{
			SelectFromList(theme, CreateItemList(ItemList));
		}

		/// <summary>
		/// Convenience for accessing the strongly typed control.
		/// </summary>
		protected Control Control
		{
			get { return control; }
		}

		/// <summary>
		/// Gets the value from the control.
		/// </summary>
		/// <remarks>The default implementation always returns the defualt value.</remarks>
		/// <returns>Returns the value in the control.</returns>
		protected override PropertyType DoGetControlValue()
		{
			// This version never reads the control; the value is chosen through the popup list,
			// and subclasses that can read a value back override this.
			return default(PropertyType);
		}

		/// <summary>
		/// Set the value in the control.
		/// </summary>
		/// <param name="value"></param>
		/// <remarks>The default implementation uses the labelProvider set in <see cref="LabelProvider"/>.</remarks>
		protected override void DoSetControlValue(PropertyType value)
		{
			Control.Text = labelProvider.ToString(value);
		}


		/// <summary>
		/// Takes any System.Array; every element is cast to PropertyType, so an element of another
		/// type throws InvalidCastException.
		/// </summary>
		protected IList<LabeledItem<PropertyType>> CreateItemList(System.Array values)
		{
			IList<LabeledItem<PropertyType>> list = new List<LabeledItem<PropertyType>>();
			foreach (PropertyType value in values)
				list.Add(new LabeledItem<PropertyType>(value, labelProvider.ToString(value)));
			return list;
		}

		protected virtual void SelectFromList(ITheme theme, IList<LabeledItem<PropertyType>> items)
		{
			// No popup opens when there is no model or nothing to choose from.
			if (Model == null || items.Count == 0)
				return;
			LabeledItem<PropertyType> current = null;

			//Find the item with a matching enum value, or null if none is found
			PropertyType value = ModelValue;
			foreach (LabeledItem<PropertyType> item in items)
			{
				// A null model value matches only a null item. If nothing matches, current stays
				// null and the popup opens with no preselected item.
				if (item.Item == null && value == null || item.Item != null && item.Item.Equals(value))
				{ 
					current = item; 
					break; 
				}
			}

			ControlUtils.OpenListPopup(theme, items, Control, current, delegate(LabeledItem<PropertyType> selectedValue)
			{
				// UpdateControl is called directly because OnModelValueChanged skips any
				// notification raised while the model is being set.
				ModelValue = selectedValue.Item;
				UpdateControl();
			});
		}

		private class DefaultLabelProvider : IToStringConverter<PropertyType>
		{
			public string ToString(PropertyType value)
			{
				if (value == null)
					return "";
				return value.ToString();
			}
		}
	}
}
