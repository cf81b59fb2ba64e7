/*
 * Links one custom-data field of a value collection to a themed text box, as a base for typed
 * editor controllers. The constructor takes the application singleton, applies the current visual
 * theme and listens to system preferences so a later theme change restyles the box. It stops
 * listening when the text box is disposed. SetEditorObject stores the collection to edit, asks the
 * model accessor to refresh the control, and enables the box only while a collection is present.
 * Subclasses supply ModelValue, and CustomDataValue reads and writes this field's entry in the
 * collection.
 */
using System;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.UI.Controls.CustomData
{
	abstract class TextBoxEditorControllerBase<ModelValueType, ModelAccessorType>
		where ModelAccessorType : IControlModelAccessor
	{
		abstract public ModelValueType ModelValue { get; set; }

		private Common.Visuals.Fitness.IApplication application;
		private ICustomDataFieldDefinition fieldDefinition;
		private TextBox textBox;

		private ICustomDataValueCollection valueCollection;
		/// <summary>
		/// Stays at its default until ModelAccessor is assigned, so every use checks it for null
		/// first.
		/// </summary>
		private ModelAccessorType modelAccessor = default(ModelAccessorType);

		public TextBoxEditorControllerBase(ICustomDataFieldDefinition fieldDefinition, TextBox textBox)
		{
			application = Application.Instance;
			this.fieldDefinition = fieldDefinition;
			this.textBox = textBox;

			//Make sure we unbind ourselves from our theme and from the preferences page when the control is disposed of.
			textBox.Disposed += delegate(Object sender, EventArgs e)
			{
				// Removal matches the earlier subscription because delegates built from the same
				// instance method compare equal.
				application.SystemPreferences.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnSystemPreferencesPropertyChanged);
			};
			application.SystemPreferences.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnSystemPreferencesPropertyChanged);

			// Styles the box straight away, since the handler only fires on later changes.
			OnThemeChanged();
		}

		public DravoVanSoftware.Common.Data.Fitness.ILogbook Logbook
		{
			get { return application.Logbook; }
		}

		public ITheme Theme
		{
			get { return application.VisualTheme; }
		}

		public ICustomDataFieldDefinition FieldDefinition
		{
			get { return fieldDefinition; }
		}

		public TextBox TextBox
		{
			get { return textBox; }
		}

		public ModelAccessorType ModelAccessor
		{
			get { return modelAccessor; }
			set
			{
				modelAccessor = value;

				if (modelAccessor != null)
					modelAccessor.UpdateControl();
			}
		}

		public ICustomDataValueCollection ValueCollection
		{
			get { return valueCollection; }
		}


		public void SetEditorObject(ICustomDataValueCollection valueCollection)
		{
			this.valueCollection = valueCollection;
			UpdateControl();
		}

		protected virtual void UpdateControl()
		{
			if (modelAccessor != null)
				modelAccessor.UpdateControl();

			// While no collection is set, the box is disabled and cannot be edited.
			textBox.Enabled = (valueCollection != null);
		}

		protected object CustomDataValue
		{
			get
			{
				// Reads as null until SetEditorObject supplies a collection.
				return (valueCollection == null) ? null : valueCollection.GetCustomDataValue(fieldDefinition);
			}
			set
			{
				// Needs a collection from SetEditorObject first, because this setter does not test
				// for null.
				valueCollection.SetCustomDataValue(fieldDefinition, value);
			}
		}

		private void OnSystemPreferencesPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "VisualTheme")
			{
				OnThemeChanged();
			}
		}

		private void OnThemeChanged()
		{
			textBox.ThemeChanged(application.VisualTheme);
		}
	}
}
