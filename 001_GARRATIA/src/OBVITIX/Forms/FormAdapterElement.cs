using System;
using OBVITIX.Forms.Filters;
using OBVITIX.Validators;

namespace OBVITIX.Forms
{
	/// <summary>
	/// Base class for form fields that hold, render and validate a value.
	/// </summary>
	public abstract class FormAdapterElement
	{
		/// <summary>
		/// Constructs
		/// </summary>
		public FormAdapterElement()
		{
            filter = null;
            validator = null;
            // A new element reports valid until Validate runs with a validator that rejects the
            // value.
            isValid = true;
		}

		/// <summary>
		/// Updates Field
		/// </summary>
		public abstract void UpdateField();

        /// <summary>
        /// Renders
        /// </summary>
        public abstract void Render();

        /// <summary>
        /// True if internal Field is Valid
        /// </summary>
        public bool IsValid
        {
            // Returns the result stored by the last Validate call; changing the value does not
            // recompute it.
            get
            {
                return isValid;
            }
        }

        /// <summary>
        /// true if filtering on lost focus
        /// </summary>
		public virtual bool FilterOnBlur 
		{
			get
			{
				return filterOnBlur;
			}
			set
			{
				filterOnBlur = value;
			}
		}

        #region Field Filtering And Validation
        /// <summary>
        /// Error Message of Internal Field
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                // Without a validator there is no message, so an empty string is returned rather
                // than null.
                if(validator == null) return "";
                return validator.ErrorMessage;
            }
        }

        /// <summary>
        /// Gets the value
        /// </summary>
        /// <returns>Object</returns>
        public virtual Object GetValue()
        {
            return theValue;
        }

        /// <summary>
        /// Gets the value
        /// </summary>
        /// <param name="updateField">refresh the value</param>
        /// <returns>Object</returns>
        public virtual Object GetValue(bool updateField)
        {
            if(updateField)
            {
                // The field is read into the value first, so the result matches what the field
                // holds now.
                UpdateField();
            }
            return theValue;
        }

        /// <summary>
        /// Sets the value
        /// </summary>
        /// <param name="value">new value</param>
        public virtual void SetValue(object value)
        {
            theValue = value;
        }

        /// <summary>
        /// Sets the value
        /// </summary>
        /// <param name="value">new value</param>
        /// <param name="render">true if to be displayed</param>
        public virtual void SetValue(object value,bool render)
        {
            theValue = value;
            if(render)
            {
                // Render runs after assignment so the display shows the new value.
                Render();
            }
        }
        
        /// <summary>
        /// Validates the value
        /// </summary>
        /// <returns>bool</returns>
        public virtual bool Validate()
        {
            // Without a validator every value counts as valid, null included.
            if(validator == null) 
            {
                isValid = true;
            }
            else 
            {
                isValid = validator.Validate(theValue);
            }
            return isValid;
        }

        /// <summary>
        /// Validates the value
        /// </summary>
        /// <param name="updateField">refresh the value</param>
        /// <returns>bool</returns>
        public virtual bool Validate(bool updateField)
        {
            // Refreshing first makes the check run on the field's current content rather than the
            // last stored value.
            if(updateField) UpdateField();
            if(validator == null) 
            {
                isValid = true;
            }
            else 
            {
                isValid = validator.Validate(theValue);
            }
            return isValid;
        }

        #endregion

		protected Filter filter;
        protected FieldValidator validator;
        protected Object theValue;
        protected bool isValid;
		protected bool filterOnBlur;
    }
}
