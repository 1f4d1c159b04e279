/*
 * Reads roles from acl_roles: the roles granted to a login through auth_users_roles, a single role
 * by name, and the id to give a role. The query methods wrap their work in connect and disconnect
 * calls and map each returned row into an AclRolesEntity.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using OBVITIX.Database;
using OBVITIX.Util;

namespace OBVITIX.Acl.Models
{
	[Serializable]
    public class AclRolesModel : TreeDataAccess<AclRolesEntity, AclRolesProperty>
    {
		public AclRolesModel() : base() { }

		public AclRolesModel(Connection connection) : base(connection) {}

		public List<IAclRole> findByUser(string userId)
		{
			List<IAclRole> list = new List<IAclRole>();
			string sql = @"select acl_roles.* from acl_roles
inner join auth_users_roles 
on acl_roles.id  = auth_users_roles.acl_roles_id
where auth_users_roles.login_id = @user_id
order by acl_roles_id";

			// Returns an empty list when the login has no role rows; disconnect runs even if the
			// query throws.
			try {
				connect();

				Command	 command = new Command(sql, System.Data.CommandType.Text);
				command.SetParameter(new Parameter("@user_id", System.Data.DbType.String, userId ));

				using (DataSet dataSet = connection.ExecuteQuery(command)) {
					foreach (System.Data.DataRow row in dataSet.Tables[0].Rows) {
						AclRolesEntity entity = new AclRolesEntity();
						entity.Map(row);

						list.Add(entity);
					}
				}

				return list;
			} finally {
				disconnect();
			}
		}

		protected override void setupId(ref AclRolesEntity node)
		{
			// Same rule as for resources, with the table name fixed: an existing name keeps its
			// id, a new one gets max(id) + 1, or 1 on an empty table.
			string sql = @"
if exists( select * from acl_roles where name = @name ) begin
    select id from acl_roles where name = @name
end
else begin
    select isnull(max(id),0) + 1 from acl_roles
end
";

			Command command = new Command(sql);
			command.SetParameter(new Parameter("@name", node.name));

			int maxId = NumberUtil.Value<int>(connection.ExecuteScalar(command));
			node.id = maxId;
			node.deleted = 0;
		}

		public IAclRole findByName(string name)
		{
			AclRolesEntity role = null;
			string sql = @"select acl_roles.* from acl_roles
where name = @name";

			try {
				connect();

				Command	 command = new Command(sql, System.Data.CommandType.Text);
				command.SetParameter(new Parameter("@name", System.Data.DbType.String, name ));

				using (DataSet dataSet = connection.ExecuteQuery(command)) {
					// Each row overwrites role, so with several rows of that name the last one is
					// returned, and null when none match.
					foreach (System.Data.DataRow row in dataSet.Tables[0].Rows) {
						AclRolesEntity entity = new AclRolesEntity();
						entity.Map(row);

						role = entity;
					}
				}

				return role;
			} finally {
				disconnect();
			}
		}
	}
}
