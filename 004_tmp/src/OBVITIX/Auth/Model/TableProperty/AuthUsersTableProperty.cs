/*
 * Describes the auth_users columns for the data layer. The constructor builds one FieldProperty
 * per column from its type, table, column name and bracketed SQL identifier, and Fields and
 * PrimaryKeys expose them as sequences. Fields yields all four columns in a fixed order, and
 * PrimaryKeys yields only LoginId, so the login id is the table's only key column.
 */
using System;
using System.Collections.Generic;
using OBVITIX.Util;
using OBVITIX.Forms;
using OBVITIX.Database;
using OBVITIX.Database.TableCommand;
using OBVITIX.Models;
using OBVITIX.FieldProperties;

namespace OBVITIX.Auth.Model.TableProperty
{
    /// <summary>
    /// auth_users property for table setting
    /// </summary>
    [Serializable]
    public class AuthUsersTableProperty : OBVITIX.Models.EntityProperty
    {
        /// <summary>
        /// Public fields so callers can name columns directly, as AuthUsersAccess.VerifyCredential
        /// does when it builds its column conditions.
        /// </summary>
        public OBVITIX.FieldProperties.FieldProperty LoginId;
        public OBVITIX.FieldProperties.FieldProperty Name;
        public OBVITIX.FieldProperties.FieldProperty Password;
        public OBVITIX.FieldProperties.FieldProperty Description;
        /// <summary>
        /// Build the property
        /// </summary>
        public AuthUsersTableProperty()
        {
            EntityName = "auth_users";
            LoginId = OBVITIX.FieldProperties.FieldProperty.NewInstance("varchar","auth_users","login_id","[login_id]",64,0,0,false,"",true);
            Name = OBVITIX.FieldProperties.FieldProperty.NewInstance("varchar","auth_users","name","[name]",100,0,0,false,"",false);
            Password = OBVITIX.FieldProperties.FieldProperty.NewInstance("varchar","auth_users","password","[password]",100,0,0,false,"",false);
            Description = OBVITIX.FieldProperties.FieldProperty.NewInstance("varchar","auth_users","description","[description]",500,0,0,true,"",false);

        }
        /// <summary>
        /// Get the field properties
        /// </summary>
        /// <returns>Field property enumerator</returns>
        public override IEnumerable<OBVITIX.FieldProperties.FieldProperty> Fields()
        {
            yield return LoginId;
            yield return Name;
            yield return Password;
            yield return Description;

        }
        /// <summary>
        /// Get the primary key properties
        /// </summary>
        /// <returns>Primary key field property enumerator</returns>
        public override IEnumerable<OBVITIX.FieldProperties.FieldProperty> PrimaryKeys()
        {
            // Only login_id is yielded, so Password, Name and Description never take part in
            // identifying a row.
            yield return LoginId;

        }
    }
}
