using System;

namespace DravoVanSoftware.SportTracks.Controller
{
	///<summary>
	/// Controller that exchanges data between a control and a model object.
	///</summary>
	///<typeparam name="PropertyType">The type of the property.</typeparam>
	///<remarks>
	/// To access a property in a model object via a control call <see cref="ControlValue"/> and <see cref="ModelValue"/> 
	/// to syncronize the two values.
	/// Any subscriber to the <see cref="ModelAccessor.ModelValueChanged"/>and <see cref="ControlValueChanged"/> gets called 
	/// when the value changes to keep rest of the world updated.
	///</remarks>
	internal abstract class ControlModelAccessor<PropertyType> : ModelReflectionAccessor<PropertyType>, IControlModelAccessor
	{
		/// <summary>
		/// True while code writes into the control, so the control's own change event does not
		/// write the value straight back into the model.
		/// </summary>
		bool ignoreControlChange = false;
		
		///<summary>
		/// Constructs a control accessor to access a given model object.
		///</summary>
		///<param name="model">The model object to access.</param>
		public ControlModelAccessor(object model, string modelPropertyName)
			: base(model, modelPropertyName)
		{
		}

		protected abstract PropertyType DoGetControlValue();
		protected abstract void DoSetControlValue(PropertyType value);

		///<summary>
		/// The value displayed by the control.
		///</summary>
		public virtual PropertyType ControlValue
		{
			get { return DoGetControlValue(); }
			set
			{
				// Saved and restored for the same nesting reason as in ModelAccessor.ModelValue.
				bool prev = ignoreControlChange;
				try
				{
					ignoreControlChange = true;
					DoSetControlValue(value);
					// ControlValueChanged is raised only for sets made through this property, not
					// for user edits, which go through OnControlValueChanged.
					if (ControlValueChanged != null)
						ControlValueChanged(this, new EventArgs());
				}
				finally
				{
					ignoreControlChange = prev;
				}
			}
		}

		///<summary>
		/// Updates the control to reflect the current model value.
		///</summary>
		public virtual void UpdateControl()
		{
			ControlValue = ModelValue;
		}

		///<summary>
		/// Updates the model value.
		///</summary>
		public virtual void UpdateModel()
		{
			ModelValue = ControlValue;
		}

		public event EventHandler ControlValueChanged;

		///<summary>
		/// Indicates whether the control value is currrently being updated.
		///</summary>
		protected bool IsUpdatingControl { get { return ignoreControlChange; } }

		///<summary>
		/// Called by subclass when a VALUE changed event is fired on the the control.
		///</summary>
		protected void OnControlValueChanged()
		{
			//Ignore the event if a transaction is in progress, or we are updating the Model.
			if (ignoreControlChange)
				return;
			// A user edit is written straight to the model; the model's setter raises
			// IsUpdatingModel, so its change notification does not echo back into the control.
			UpdateModel();
		}

		///<summary>
		/// Called by subclass when a changed event is fired on the the model 
		/// to determine whether the control needs to be updated.
		///</summary>
		protected virtual void OnModelValueChanged()
		{
			//Ignore the event if a transaction is in progress
			if (IsUpdatingModel)
				return;
			// The model was changed from elsewhere, so the control is refreshed to match.
			UpdateControl();
		}
	}
}
