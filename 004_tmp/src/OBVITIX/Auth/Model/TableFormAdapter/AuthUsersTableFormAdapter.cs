using System.Web;

namespace OBVITIX.Auth.Model.TableFormAdapter
{
    /// <summary>
    /// auth_users TableFormAdapter
    /// </summary>
    public class AuthUsersTableFormAdapter : OBVITIX.Forms.FormAdapter
    {
        /// <summary>
        /// Null until SetEntity runs; UpdateEntity writes into this object, so SetEntity must be
        /// called first.
        /// </summary>
        private OBVITIX.Auth.Model.TableRow.AuthUsersTableRow table;
        
        /// <summary>
        /// The elements are never created here; they must be assigned before SetEntity, RenderView,
        /// UpdateFields, UpdateEntity or Validate is called.
        /// </summary>
        public OBVITIX.Forms.FormAdapterElement LoginId;
        public OBVITIX.Forms.FormAdapterElement Name;
        public OBVITIX.Forms.FormAdapterElement Password;
        public OBVITIX.Forms.FormAdapterElement Description;

        /// <summary>
        /// Get the entity to be updated
        /// </summary>
        /// <returns>Entity object</returns>
        public override OBVITIX.Models.Entity GetEntity()
        {
            return table;
        }
        /// <summary>
        /// Render the view
        /// </summary>
        public override void RenderView()
        {
            LoginId.Render();
            Name.Render();
            Password.Render();
            Description.Render();
        }
        /// <summary>
        /// Set the entity to be edit
        /// </summary>
        /// <param name="entity">Entity object</param>
        public override void SetEntity(OBVITIX.Models.Entity entity)
        {
            // An entity of another type throws InvalidCastException; a null entity fails on the
            // next line.
            table = (OBVITIX.Auth.Model.TableRow.AuthUsersTableRow)entity;
            LoginId.SetValue(table.LoginId);
            Name.SetValue(table.Name);
            Password.SetValue(table.Password);
            Description.SetValue(table.Description);
        }
        /// <summary>
        /// Update entity from input elements
        /// </summary>
        public override void UpdateEntity()
        {
            // Overwrites all four columns of the entity from SetEntity, Password included, with
            // whatever the elements hold.
            table.LoginId = OBVITIX.Util.StringUtil.StringValue(LoginId.GetValue());
            table.Name = OBVITIX.Util.StringUtil.StringValue(Name.GetValue());
            table.Password = OBVITIX.Util.StringUtil.StringValue(Password.GetValue());
            table.Description = OBVITIX.Util.StringUtil.StringValue(Description.GetValue());
        }

        /// <summary>
        /// Read the change from input and update elements
        /// </summary>
        public override void UpdateFields()
        {
            LoginId.UpdateField();
            Name.UpdateField();
            Password.UpdateField();
            Description.UpdateField();
        }

        /// <summary>
        /// Validate the form submit.
        /// </summary>
        /// <returns>True if valid</returns>
        public override bool Validate()
        {
            // Every element is validated even after a failure, so messages gets one entry per
            // invalid field.
            bool ret = true;
            bool res = LoginId.Validate();
            if (!res) { ret = false; messages.Add(LoginId.ErrorMessage); }            
            res = Name.Validate();
            if (!res) { ret = false; messages.Add(Name.ErrorMessage); }            
            res = Password.Validate();
            if (!res) { ret = false; messages.Add(Password.ErrorMessage); }            
            res = Description.Validate();
            if (!res) { ret = false; messages.Add(Description.ErrorMessage); }            
            return ret;
        }

    }
}
