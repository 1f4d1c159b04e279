using System;
using System.Xml.Serialization;
using OBVITIX.Util;
using OBVITIX.Database.TableCommand;
using OBVITIX.Models;
using OBVITIX.FieldProperties;
using OBVITIX.Auth.Model.TableRow;

namespace OBVITIX.Auth.Model.Entity
{
    /// <summary>
    /// auth_users custom entity
    /// </summary>
	[Serializable]
	[XmlType(TypeName="User")]
    public class AuthUsersEntity : OBVITIX.Auth.Model.TableRow.AuthUsersTableRow, IUser
    {
        public AuthUsersEntity()
        {
        }

        /// <summary>
        /// Clone the object
        /// </summary>
        /// <returns>Cloned object</returns>
        public override object Clone()
        {
            // Creates the derived type so the clone keeps the IUser members, not just the table
            // row.
            AuthUsersEntity target = new AuthUsersEntity();
            target.CopyFrom(this);
            return target;   
        }

        /// <summary>
        /// Copy values from the row to the object
        /// </summary>
        /// <param name="source">Source object to be copy</param>
        public virtual void CopyFrom(AuthUsersEntity source)
        {
            // The entity has no fields of its own, so copying is left entirely to the row.
            base.CopyFrom(source);

        }
		/// <summary>
		/// Get or set login_id as id
		/// </summary>
		public string Id { 
			// Id is an alias of LoginId: setting either changes both.
			get { return LoginId; } 
			set { LoginId = value; }
		}
    }
}
