/*
 * Extends the auth_users table form adapter without adding members; all form behavior comes from
 * AuthUsersTableFormAdapter.
 */
using System;
using System.Web;
using OBVITIX.Auth.Model.TableFormAdapter;

namespace OBVITIX.Auth.Model.FormAdapter
{
    /// <summary>
    /// auth_users FormAdapter
    /// </summary>
    [Serializable]
    public class AuthUsersFormAdapter : AuthUsersTableFormAdapter
    {
        public AuthUsersFormAdapter() { }
    }
}
