using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data.Fitness.CustomData;

namespace DravoVanSoftware.Common.Visuals.Fitness.CustomData
{
	/// <summary>
	/// Registry of the user interface for each custom data field type: its editor, its options
	/// page and its list column texts. Handlers are found by the data type's Id, so any instance
	/// of a registered type finds its handler.
	/// </summary>
	public class CustomDataTypeUI
	{
		/// <summary>
		/// How values of one data type show in list columns.
		/// </summary>
		public interface IListColumnUIHandler
		{
			int ListDefaultWidth(ICustomDataFieldDefinition fieldDefinition);
			StringAlignment ListDefaultTextAlign(ICustomDataFieldDefinition fieldDefinition);
			/// <summary>
			/// The cell text of one item; clipboardFormat asks for text fit to paste elsewhere.
			/// </summary>
			string ListItemText(ICustomDataFieldDefinition fieldDefinition, ICustomDataValueCollection item, bool clipboardFormat);
			/// <summary>
			/// The cell text of a group row, aggregated over the group's items as the field
			/// definition's GroupAggregation says.
			/// </summary>
			string ListGroupText(ICustomDataFieldDefinition fieldDefinition, IEnumerable<ICustomDataValueCollection> items, bool clipboardFormat);
		}

		/// <summary>
		/// The whole user interface of one data type.
		/// </summary>
		public interface IUIHandler : IListColumnUIHandler
		{
			/// <summary>
			/// A page editing the options of the field definitions selected in selectionProvider.
			/// </summary>
			IDetailPage CreateOptionsPageControl(ISelectionProvider selectionProvider);
			/// <summary>
			/// A control editing one value of the field.
			/// </summary>
			Control CreateEditorControl(ICustomDataFieldDefinition fieldDefinition);
			/// <summary>
			/// Points an editor made by CreateEditorControl at the value collection to edit.
			/// </summary>
			void SetEditorObject(ICustomDataFieldDefinition fieldDefinition, Control control, ICustomDataValueCollection valueCollection);
		}

		private static CustomDataTypeUI instance;

		private readonly IDictionary<Guid, IUIHandler> handlers = new Dictionary<Guid, IUIHandler>();

		private CustomDataTypeUI()
		{
		}

		public static CustomDataTypeUI Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new CustomDataTypeUI();
				}
				return instance;
			}
		}

		/// <summary>
		/// Registers the handler of the data type, replacing any handler registered before.
		/// </summary>
		public void SetUIHandler(ICustomDataFieldDataType dataType, IUIHandler handler)
		{
			handlers[dataType.Id] = handler;
		}

		/// <summary>
		/// The handler registered for the data type, or null when none is.
		/// </summary>
		public IUIHandler GetUIHandler(ICustomDataFieldDataType dataType)
		{
			IUIHandler handler;
			if (dataType != null && handlers.TryGetValue(dataType.Id, out handler))
			{
				return handler;
			}
			return null;
		}
	}
}
