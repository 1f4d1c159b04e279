using System;

using OBVITIX.Web.Auth.Model;
using OBVITIX.Database;
using OBVITIX.ErrorHandler;

namespace OBVITIX.Web.Auth.Model
{
    /// <summary>
    /// AuthAutoLoginAccess の概要の説明です。
    /// </summary>
    [Serializable]
    public class AuthAutoLoginAccess : OBVITIX.Database.TableAccess<AuthAutoLoginEntity, AuthAutoLoginProperty>
    {
        /// <summary>
        /// constructer
        /// </summary>
        public AuthAutoLoginAccess() : base()
        {
        }

        /// <summary>
        /// constructer
        /// </summary>
        /// <param name="connection">DB接続</param>
        public AuthAutoLoginAccess(OBVITIX.Database.Connection connection) : base(connection)
        {
        }

    }
}
