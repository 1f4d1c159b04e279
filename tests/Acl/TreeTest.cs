/*
 * Exercises the nested-set role and resource models over fixed rows. A node's parent is the
 * nearest node whose left and right sides enclose its own, and rows marked deleted are left out.
 * LoadTrees is also used by DbAclTest and DatabaseAuthTest, so changing its rows changes what
 * those tests expect. The tests find nodes, rename one, add nodes under a parent and delete a
 * whole subtree, reading results back as name:parent pairs.
 */
using System.Collections.Generic;
using OBVITIX.Acl.Models;
using Tests.Support;
using Xunit;

namespace Tests.Acl
{
    /// <summary>D5: TreeDataAccess over the nested-set rows of acl_roles and acl_resources.</summary>
    [Collection("MariaDb")]
    public class TreeTest
    {
        public TreeTest() { MariaDb.Start(); }

        /// <summary>The trees and rules DbAcl reads: site(admin(users), help), guest(staff(manager)), auditor, visitor (no rule).</summary>
        public static void LoadTrees()
        {
            // All four tables are cleared first, so each test starts from the same ids. In the
            // role tree, guest (1-6) encloses staff (2-5), which encloses manager (3-4); auditor
            // and visitor are roots, and gone is marked deleted. In the resource tree, site (1-8)
            // holds admin (2-5) with users (3-4) inside it, and also holds help (6-7). acl1 holds
            // manager and auditor, and acl2 holds guest.
            MariaDb.Execute("delete from acl_roles; delete from acl_resources; delete from acl_rules; delete from auth_users_roles;"
                + "insert into acl_roles (id, name, left_side, right_side, deleted) values (1,'guest',1,6,0),(2,'staff',2,5,0),(3,'manager',3,4,0),(4,'auditor',7,8,0),(5,'gone',9,10,1),(6,'visitor',11,12,0);"
                + "insert into acl_resources (id, name, left_side, right_side, deleted) values (1,'site',1,8,0),(2,'admin',2,5,0),(3,'users',3,4,0),(4,'help',6,7,0);"
                // guest reads the site but not admin, staff reads admin, manager does all on users, auditor reads admin but not users
                + "insert into acl_rules (id, resource_id, role_id, allow_read, deleted) values (1,1,1,1,0),(2,2,1,0,0),(3,2,2,1,0),(5,2,4,1,0),(6,3,4,0,0);"
                + "insert into acl_rules (id, resource_id, role_id, allow_create, allow_read, allow_update, allow_delete, deleted) values (4,3,3,1,1,1,1,0);"
                + "insert into auth_users_roles values ('acl1',3),('acl1',4),('acl2',1)");
        }

        [Fact]
        public void FindsAndUpdatesNodes()
        {
            LoadTrees();
            var roles = new AclRolesModel();
            List<AclRolesEntity> all = roles.findAll();
            // gone is missing because it is marked deleted, and roots show an empty parent name.
            Assert.Equal(new[] { "guest:", "staff:guest", "manager:staff", "auditor:", "visitor:" }, all.ConvertAll(r => r.name + ":" + r.parentName));

            AclResourcesEntity admin = new AclResourcesModel().findOne(new AclResourcesEntity { id = 2 });
            Assert.Equal("site", admin.parentName);
            Assert.Equal(new[] { "users" }, new AclResourcesModel().findChildNodes(admin).ConvertAll(r => r.name));
            // A null parent asks for the roots, which again leave out gone.
            Assert.Equal(new[] { "guest", "auditor", "visitor" }, roles.findChildNodes((AclRolesEntity)null).ConvertAll(r => r.name));

            AclRolesEntity staff = roles.findOne(new AclRolesEntity { id = 2 });
            staff.name = "clerk";
            staff.description = "front desk";
            Assert.Equal(1, roles.save(staff));
            staff = roles.findOne(staff);
            // Saving an existing node changes its name and description but keeps its sides at 2-5.
            Assert.Equal("clerk:front desk:2-5", staff.name + ":" + staff.description + ":" + staff.leftSide + "-" + staff.rightSide);
            // manager's parent name follows the rename of the node that encloses it.
            Assert.Equal("clerk", roles.findOne(new AclRolesEntity { id = 3 }).parentName);
        }

        [Fact]
        public void SavesNewNodesAndDeletesSubtrees()
        {
            LoadTrees();
            var roles = new AclRolesModel();
            // intern goes under auditor, which had no children before.
            roles.save(new AclRolesEntity { name = "intern", parent = roles.findOne(new AclRolesEntity { id = 4 }) });
            roles.delete(roles.findOne(new AclRolesEntity { id = 1 }));   // guest's subtree; auditor after it has a child
            // Deleting guest removed staff and manager with it, and auditor keeps the intern added
            // above.
            Assert.Equal(new[] { "auditor:", "intern:auditor", "visitor:" }, roles.findAll().ConvertAll(r => r.name + ":" + r.parentName));
            // A fresh db.config domain builds DbAcl from the changed rows. intern reads admin
            // through its parent auditor's rule.
            using (var domain = new ConfigDomain("db.config"))
                Assert.True(domain.Create<DbAclTest.InDomain>().Allowed("admin", OBVITIX.Acl.AclPrivilege.Read, "intern"));   // auditor's rule

            var resources = new AclResourcesModel();
            MariaDb.Execute("delete from acl_resources");
            // The first node saved into an empty table becomes a root, and the next line finds it
            // by id 1.
            resources.save(new AclResourcesEntity { name = "site" });   // the first node of an empty table
            resources.save(new AclResourcesEntity { name = "help", parent = resources.findOne(new AclResourcesEntity { id = 1 }) });
            Assert.Equal(new[] { "site:", "help:site" }, resources.findAll().ConvertAll(r => r.name + ":" + r.parentName));
        }
    }
}
