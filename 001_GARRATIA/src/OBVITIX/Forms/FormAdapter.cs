/*
 * Base for adapters between a form and an entity. Bind copies input with UpdateFields, runs
 * Validate, stores the result in IsValid, and only when that passes writes back with UpdateEntity.
 * ResetValidation clears the flag and the messages; Bind clears neither, so messages collect
 * across repeated binds until it is called.
 */
using System.Collections.Generic;

using OBVITIX.Models;

namespace OBVITIX.Forms
{
    public abstract class FormAdapter
    {
        // フィールド
        protected bool isValid;
        protected List<string> messages;

        // プロパティ
        public bool IsValid { get { return this.isValid; } }
        public List<string> Messages { get { return this.messages; } }

        // コンストラクタ
        public FormAdapter()
        {
            this.messages = new List<string>();
        }

        // 検証
        public abstract bool Validate();
        /// <summary>
        /// UpdateFields must run before Validate so that validation sees the submitted values.
        /// </summary>
        public virtual void Bind()
        {
            this.UpdateFields();
            this.isValid = this.Validate();
            if (this.isValid) {
                this.UpdateEntity();
            }
        }
        public virtual void ResetValidation()
        {
            this.isValid = false;
            this.messages.Clear();
        }
        public abstract void UpdateFields();

        // DataAccessor
        public abstract void SetEntity(Entity entity);
        public abstract Entity GetEntity();
        public abstract void UpdateEntity();

        // View
        public abstract void RenderView();
    }
}
