/*
 * Tree data access for resource entities, whose setupId reuses the id of an existing row with the
 * same name or else takes the next free id.
 */
using System;
using OBVITIX.Database;
using OBVITIX.Util;

namespace OBVITIX.Acl.Models
{
    [Serializable]
    public class AclResourcesModel : TreeDataAccess<AclResourcesEntity, AclResourcesProperty>
    {
		public AclResourcesModel() : base() { }

		public AclResourcesModel(Connection connection) : base(connection) {}

		protected override void setupId(ref AclResourcesEntity node)
		{
			string sql = @"
if exists( select * from [{0}]  where name = @name ) begin
    select id from [{0}] where name = @name
end
else begin
    select isnull(max(id),0) + 1 from [{0}]
end
";

			Command command = new Command(string.Format(sql, property.EntityName));
			command.SetParameter(new Parameter("@name", node.name));

			// Example: with no row of that name and ids up to 5 the node gets 6; an empty table
			// gives 1.
			int maxId = NumberUtil.Value<int>(connection.ExecuteScalar(command));
			node.id = maxId;
			node.deleted = 0;
		}
	}
}
