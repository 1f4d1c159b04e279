/*
 * Binds the generic Validator to auth_users table rows and their property set; the three
 * constructors only forward to the base, so all validation logic comes from Validator.
 */
using OBVITIX.Util;
using OBVITIX.Models;
using OBVITIX.Auth.Model.TableRow;
using OBVITIX.Auth.Model.TableProperty;

namespace OBVITIX.Auth.Model.TableValidator
{
    /// <summary>
    /// Validator for auth_users table entity
    /// </summary>
    public class AuthUsersTableValidator : OBVITIX.Models.Validator<AuthUsersTableRow, AuthUsersTableProperty>
    {
        public AuthUsersTableValidator() : base() { }
        public AuthUsersTableValidator(AuthUsersTableRow target) : base(target) { }
        public AuthUsersTableValidator(AuthUsersTableRow target,
            AuthUsersTableProperty property)
            : base(target, property) { }
    }
}
