using System;
using OBVITIX.Util;
using OBVITIX.Models;
using OBVITIX.Auth.Model.Entity;
using OBVITIX.Auth.Model.Property;

namespace OBVITIX.Auth.Model.Validator
{
    /// <summary>
    /// Validator for auth_users entity
    /// </summary>
    [Serializable]
    public class AuthUsersValidator : OBVITIX.Models.Validator<AuthUsersEntity, AuthUsersProperty>
    {
        /// <summary>
        /// Each constructor only forwards its arguments to the base Validator.
        /// </summary>
        public AuthUsersValidator() : base() { }
        public AuthUsersValidator(AuthUsersEntity target) : base(target) { }
        public AuthUsersValidator(AuthUsersEntity target,
            AuthUsersProperty property)
            : base(target, property) { }
		/// <summary>
		/// Validate the entity by the preset validator properties
		/// </summary>
		/// <returns>True of valid</returns>
        public override bool Validate()
        {
            bool retVal = true;
            // A base failure returns false at once; otherwise true is returned, so the result
            // equals base.Validate().
            if(!base.Validate()) { return false; }
            return retVal;
        }
    }
}
