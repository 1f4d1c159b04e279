/*
 * Row keeps column values in a dictionary keyed by name, storing DBNull as null and reading
 * unknown names as null. User, UserRole and Role are subtypes that give each table its own row
 * type. Tables builds DefaultEntityProperty descriptions of auth_users, auth_users_roles and
 * acl_roles from FieldProperty entries, and adds key fields to the primary-key list as well.
 * NewUser fills a User ready for insert, with a password derived from its id.
 */
using System;
using System.Collections.Generic;
using OBVITIX.FieldProperties;
using OBVITIX.Models;

namespace Tests.Database
{
    /// <summary>An entity keeping its columns by name, as an application's table rows over the schema tables.</summary>
    public class Row : Entity
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        /// <summary>
        /// Turning DBNull into null lets tests use Assert.Null on NULL columns read back from the
        /// database.
        /// </summary>
        public override void SetValue(string name, object value) { values[name] = value == DBNull.Value ? null : value; }
        /// <summary>
        /// A name that was never set reads as null instead of throwing.
        /// </summary>
        public override object GetValue(string name) { object v; return values.TryGetValue(name, out v) ? v : null; }
        public object this[string name] { get { return GetValue(name); } set { SetValue(name, value); } }
    }

    public class User : Row { public List<UserRole> roles { get; set; } }
    public class UserRole : Row { public Role role { get; set; } }
    public class Role : Row { }

    public static class Tables
    {
        public static DefaultEntityProperty Users()
        {
            return Table("auth_users", typeof(User), F("varchar", "auth_users", "login_id", 64, true), F("varchar", "auth_users", "name", 100),
                F("varchar", "auth_users", "password", 100), F("varchar", "auth_users", "description", 500));
        }

        public static DefaultEntityProperty UsersRoles()
        {
            return Table("auth_users_roles", typeof(UserRole), F("varchar", "auth_users_roles", "login_id", 64, true), F("int", "auth_users_roles", "acl_roles_id", 0, true));
        }

        public static DefaultEntityProperty Roles()
        {
            return Table("acl_roles", typeof(Role), F("int", "acl_roles", "id", 0, true), F("varchar", "acl_roles", "name", 100),
                F("varchar", "acl_roles", "description", 500), F("int", "acl_roles", "deleted", 0), F("datetime", "acl_roles", "created_at", 0), F("datetime", "acl_roles", "modified_at", 0));
        }

        /// <summary>
        /// The password is "pw-" plus the id, so each user's password differs. A user built only as
        /// a lookup key still carries a name and description, which may be null.
        /// </summary>
        public static User NewUser(string id, string name, string description)
        {
            User u = new User();
            u["login_id"] = id; u["name"] = name; u["password"] = "pw-" + id; u["description"] = description;
            return u;
        }

        private static FieldProperty F(string type, string table, string name, int length, bool key = false)
        {
            // The bracketed name is passed next to the plain one, and key drives two arguments:
            // !key and key itself. Key fields are also the ones Table puts into primaryKeyList.
            return FieldProperty.NewInstance(type, table, name, "[" + name + "]", length, 0, 0, !key, null, key);
        }

        /// <summary>
        /// Fields keep their given order in fieldList, and each one with IsPrimaryKey is also added
        /// to primaryKeyList. So Users and Roles get one key column, and UsersRoles gets two:
        /// login_id and acl_roles_id.
        /// </summary>
        private static DefaultEntityProperty Table(string name, Type type, params FieldProperty[] fields)
        {
            DefaultEntityProperty p = new DefaultEntityProperty();
            p.EntityName = name;
            p.entityType = type;
            foreach (FieldProperty f in fields)
            {
                p.fieldList.Add(f);
                if (f.IsPrimaryKey) p.primaryKeyList.Add(f);
            }
            return p;
        }
    }
}
