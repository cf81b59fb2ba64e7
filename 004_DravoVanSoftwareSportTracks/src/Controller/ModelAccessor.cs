using System;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.Util;
using System.Reflection;

namespace DravoVanSoftware.SportTracks.Controller
{
	///<summary>
	/// Providers access to a property stored a model object.
	///</summary>
	///<typeparam name="PropertyType">The type of the property.</typeparam>
	///<remarks>
	/// The model accessor support getting and setting the property
	/// value in the model object through it's <see cref="ModelValue"/> property.
	///</remarks>
	internal abstract class ModelAccessor<PropertyType> : IModelAccessor
	{
		/// <summary>
		/// A null model turns the accessor inert: reads return DefaultValue and writes are dropped
		/// without any error.
		/// </summary>
		object model;
		bool isUpdatingModel;
		PropertyType defaultValue;

		protected abstract void DoSetModelValue(PropertyType value);
		protected abstract PropertyType DoGetModelValue();

		///<summary>
		/// Constructs a model accessor for a given model object.
		///</summary>
		///<param name="model">The model object to access.</param>
		public ModelAccessor(object model)
		{
			this.model = model;
			this.defaultValue = default(PropertyType);
		}

		///<summary>
		/// Indicates whether the model is currently being updatedd.
		///</summary>
		public bool IsUpdatingModel { get { return isUpdatingModel; } }

		///<summary>
		/// The model object to access.
		///</summary>
		public object Model
		{
			get { return model; }
			set { model = value; }
		}

		///<summary>
		/// A string indication whata property in the model that the 
		/// control accessor is access. Can be null.
		///</summary>
		public string ModelPropertyName
		{
			get { return modelPropertyName; }
			set
			{
				// Null is stored as "" so subclasses can test Length without a null check.
				if (value == null)
					value = "";
				modelPropertyName = value;
			}
		}
		string modelPropertyName = "";

		public event System.ComponentModel.PropertyChangedEventHandler ModelValueChanged;

		///<summary>
		/// Gets or sets the value stored in the associcated model property.
		///</summary>
		public PropertyType ModelValue
		{
			get
			{
				if (model == null)
					return DefaultValue;
				return DoGetModelValue();
			}
			set
			{
				if (model == null)
					return;
				// The previous flag is restored rather than cleared, so a nested set made from a
				// ModelValueChanged handler leaves IsUpdatingModel true until the outermost set
				// returns.
				bool prev = isUpdatingModel;
				try
				{
					// While this is true, OnModelValueChanged in ControlModelAccessor skips
					// pushing the value back into the control.
					isUpdatingModel = true;
					DoSetModelValue(value);
					// ModelValueChanged is raised only when DoSetModelValue returned without
					// throwing.
					if (ModelValueChanged != null)
						ModelValueChanged(this, new System.ComponentModel.PropertyChangedEventArgs(ModelPropertyName));
				}
				catch (TargetInvocationException exception)
				{
					// Reflection wraps an exception thrown inside the property setter in
					// TargetInvocationException; the inner message is the one the model raised, so
					// that is shown instead.
					string message = exception.Message;
					if (exception.InnerException != null)
						message = exception.InnerException.Message;
					MessageDialog.Show(message, "SportTracks", 
						System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				}
				catch (Exception exception)
				{
					// Any failure is reported in a dialog and swallowed, so the caller of the
					// setter never sees it.
					string message = exception.Message;
					MessageDialog.Show(message, "SportTracks",
						System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				}
				finally
				{
					isUpdatingModel = prev;
				}
			}
		}

		///<summary>
		/// The value to be used when the model object is null.
		///</summary>
		public virtual PropertyType DefaultValue
		{
			get { return defaultValue; }
			set { defaultValue = value; }
		}
	}

	///<summary>
	/// A model accessor that uses reflection to access the modeel properties.
	///</summary>
	///<typeparam name="PropertyType">The type of the property.</typeparam>
	internal abstract class ModelReflectionAccessor<PropertyType> : ModelAccessor<PropertyType>
	{
		///<summary>
		/// Constructs a reflection based model accessor.
		///</summary>
		///<param name="model">The model object.</param>
		///<param name="modelPropertyName">The name of the model property.</param>
		public ModelReflectionAccessor(object model, string modelPropertyName)
			: base(model)
		{
			this.ModelPropertyName = modelPropertyName;
		}

		protected override void DoSetModelValue(PropertyType value)
		{
			// With no property name, sets are ignored and gets return DefaultValue.
			if (ModelPropertyName.Length == 0)
				return;
			Type modelType = Model.GetType();
			// The property is looked up on every call by name and by exact type PropertyType; a
			// failed lookup throws here and ends up in the ModelValue error dialog.
			PropertyInfo modelProperty = modelType.GetProperty(ModelPropertyName, typeof(PropertyType));
			modelProperty.GetSetMethod().Invoke(Model, new object[] { value });
		}

		protected override PropertyType DoGetModelValue()
		{
			if (ModelPropertyName.Length == 0)
				return DefaultValue;
			Type modelType = Model.GetType();
			PropertyInfo modelProperty = modelType.GetProperty(ModelPropertyName, typeof(PropertyType));
			return (PropertyType)modelProperty.GetGetMethod().Invoke(Model, null);
		}
	}
}
