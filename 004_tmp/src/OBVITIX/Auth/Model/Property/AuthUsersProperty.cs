using System;
using OBVITIX.Auth.Model.TableProperty;

namespace OBVITIX.Auth.Model.Property
{
    /// <summary>
    /// auth_users property for table setting and data binding
    /// </summary>
    [Serializable]
    public class AuthUsersProperty : AuthUsersTableProperty
    {
    }
}
