/*
 * Loads and saves ACL rules in acl_rules, each joined to the names of its resource and role. The
 * two list queries open a connection, map each row that is not soft-deleted into an
 * AclRulesEntity, and close the connection in finally. save fills in a missing role id from the
 * role name. It then looks for an existing rule with the same resource and role, and either
 * updates that row or inserts a new one under the next id. NewId and GetId use the current
 * connection without opening it, so inside save they run between connect and disconnect.
 */
using System;
using System.Collections.Generic;
using System.Data;
using OBVITIX.Database;
using OBVITIX.Models;
using OBVITIX.Util;

namespace OBVITIX.Acl.Models
{
	[Serializable]
	public class AclRulesModel : DbModel<AclRulesEntity, AclRulesProperty>
	{
		/// <summary>
		/// Set only when save cannot find the named role; later calls do not clear it.
		/// </summary>
		private string message;
		public string Message { get { return message; } }

		public AclRulesModel() : base()
		{
		}

		public AclRulesModel(Connection connection) : base(connection)
		{
		}

		public AclRulesModel(Connection connection, AclRulesProperty property) : base(connection, property)
		{
		}

		public List<IAclRule> GetRulesByResourceId(Int32 resourceId)
		{
			List<IAclRule> rules = new List<IAclRule>();
			try
			{
				base.connect();

				// The inner joins leave out any rule whose resource or role row is missing.
				string sql = @"select 
acl_rules.*,
acl_resources.name as resource_name,
acl_roles.name as role_name
from 
acl_rules
inner join acl_resources
on acl_rules.resource_id = acl_resources.id
inner join acl_roles
on acl_rules.role_id = acl_roles.id

where acl_rules.resource_id = @resource_id
and acl_rules.deleted = 0
";
				Command cmd = new Command(sql, CommandType.Text);

				cmd.SetParameter(new Parameter("@resource_id", DbType.Int32, resourceId));

				using (DataSet ds = connection.ExecuteQuery(cmd))
				{
					foreach (DataRow row in ds.Tables [0].Rows)
					{
						AclRulesEntity rule = new AclRulesEntity();

						rule.Map(row);

						rules.Add(rule);
					}
				}

				return rules;
			}
			finally
			{
				try
				{
					base.disconnect();
				}
				catch (Exception)
				{
					throw;
				}
			}
		}

		public List<AclRulesEntity> GetAllRules()
		{
			List<AclRulesEntity> rules = new List<AclRulesEntity>();
			try
			{
				base.connect();

				string sql = @"select 
acl_rules.*,
acl_resources.name as resource_name,
acl_roles.name as role_name

from 
acl_rules
inner join acl_resources
on acl_rules.resource_id = acl_resources.id
inner join acl_roles
on acl_rules.role_id = acl_roles.id
where acl_rules.deleted = 0
";
				Command cmd = new Command(sql, CommandType.Text);

				using (DataSet ds = connection.ExecuteQuery(cmd))
				{
					foreach (DataRow row in ds.Tables [0].Rows)
					{
						AclRulesEntity rule = new AclRulesEntity();

						rule.Map(row);

						rules.Add(rule);
					}
				}

				return rules;
			}
			finally
			{
				try
				{
					base.disconnect();
				}
				catch (Exception)
				{
					throw;
				}
			}
		}

		public int NewId()
		{
			// isnull makes the result 1 for an empty table; otherwise it is the largest id plus
			// one, for example 41 when the largest is 40.
			string sql = @"
select isnull( max(id), 0) + 1
from 
acl_rules
";
			Command cmd = new Command(sql, CommandType.Text);
			int new_id = (int)connection.ExecuteScalar(cmd);

			return new_id;
		}

		public int GetId(int resourceId, int roleId)
		{
			// The query has no deleted filter, so a soft-deleted rule for the same pair is also
			// found, and save then writes over that row. The method returns 0 when no row matches.
			string sql = @"
select id
from 
acl_rules
where resource_id = @resource_id
and role_id = @role_id
";
			Command cmd = new Command(sql, CommandType.Text);

			cmd.SetParameter(new Parameter("@resource_id", DbType.Int32, resourceId));
			cmd.SetParameter(new Parameter("@role_id", DbType.Int32, roleId));

			DataSet ds = connection.ExecuteQuery(cmd);

			Int32 id = 0;
			if (ds.Tables [0].Rows.Count > 0)
			{
				id = NumberUtil.IntValue(ds.Tables [0].Rows [0] [0]);
			}

			return id;
		}

		public override int save(AclRulesEntity rule)
		{
			try
			{
				base.connect();

				DataSource<AclRulesEntity> ds = new DataSource<AclRulesEntity>();

				ds.setConnection(connection);

				AclRulesProperty property = new AclRulesProperty();

				ds.setProperty(property);

				int rowAffected = 0;
				// IsDeleted is cleared only for the call to ds.save and then set back. The row is
				// written with deleted = 1, and the caller still sees the entity as deleted.
				if (rule.IsDeleted)
				{
					rule.deleted = 1;
					rule.IsDeleted = false;

					rowAffected = ds.save(rule);

					rule.IsDeleted = true;
				}
				else
				{
					// A role id of 0 means only a role name was given. If no role has that name,
					// Message is set and 0 is returned with nothing written.
					if (rule.roleId == 0)
					{
						AclRolesModel model = new AclRolesModel();
						IAclRole role = model.findByName(rule.roleName);

						if (role == null)
						{
							message = "対象ロールが見つかりません。ロール名を確認してください。";
							return 0;
						}

						rule.roleId = role.id;
					}

					int id = this.GetId(rule.resourceId, rule.roleId);

					// An existing row for the pair replaces the id the caller set. For example, if
					// resource 5 and role 2 are stored under id 9, the rule gets id 9 and is saved
					// as a change to that row.
					if (id > 0)
					{
						rule.id = id;
						rule.IsModified = true;
						rule.IsNew = false;

						rowAffected = ds.save(rule);
					}
					else
					{
						// No row exists for the pair, so the rule is saved as new under the next
						// free id.
						rule.id = this.NewId();

						rule.IsModified = true;
						rule.IsNew = true;

						rowAffected = ds.save(rule);
					}
				}

				return rowAffected;
			}
			finally
			{
				try
				{
					base.disconnect();
				}
				catch (Exception)
				{
					throw;
				}
			}
		}
	}
}
