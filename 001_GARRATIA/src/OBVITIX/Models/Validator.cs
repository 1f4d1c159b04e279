/*
 * Checks an entity against the field definitions from its property descriptor. For each field,
 * Validate skips the creation and modification timestamp fields, fields marked to ignore
 * validation and fields not updated. It runs the remaining fields' validators on the entity's
 * values and collects every failure message. The parameterless constructor leaves both the entity
 * and the descriptor unset, and Validate needs both.
 */
using System.Collections.Generic;
using OBVITIX.FieldProperties;
using OBVITIX.Validators;

namespace OBVITIX.Models
{
    /*
     *  Validator
     */

    public class Validator<TEntity, TProperty>
        where TEntity : IEntity
        where TProperty : IEntityProperty, new()
    {
        /* フィールド */

        protected TEntity target;
        protected TProperty property;
        private List<string> errorMessages;


        /* コンストラクタ */

        public Validator()
        {
            this.errorMessages = new List<string>();
        }

        public Validator(TEntity entity)
        {
            this.errorMessages = new List<string>();
            this.target = entity;
            // For value types default(TProperty) is non-null and is used as is; reference types
            // get a new instance.
            this.property = (default(TProperty) != null)? default(TProperty): new TProperty();
        }

        public Validator(TEntity entity, TProperty property)
        {
            this.errorMessages = new List<string>();
            this.target = entity;
            this.property = property;
        }


        /* パブリック プロパティ */

        public List<string> ErrorMessages
        {
            get { return this.errorMessages; }
            set { this.errorMessages = value; }
        }


        /* パブリック メソッド */

        public void Reset()
        {
            this.errorMessages.Clear();
        }

        /// <summary>
        /// Keeps going after a failure so that all messages are gathered. Messages are not cleared
        /// here, so call Reset before validating again.
        /// </summary>
        public virtual bool Validate()
        {
            bool valid = true;
            foreach (FieldProperty field in this.property.Fields()) {

                FieldValidator validator = FieldValidator.GetInstance(field);

                if (this.property.IsCreatedAtField(field)) { continue; }

                if (this.property.IsModifiedAtField(field)) { continue; }

                if (field.IgnoreValidation) { continue; }

                if (!field.DoUpdate) { continue; }

                if (!validator.Validate(this.target.GetValue(field.FieldName))) {
                    this.ErrorMessages.Add(validator.ErrorMessage);
                    valid = false;
                }
            }		
            return valid;
        }
    }
}
