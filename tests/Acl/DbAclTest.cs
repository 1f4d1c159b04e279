/*
 * Checks DbAcl against the role, resource and rule rows that TreeTest.LoadTrees writes. The checks
 * run inside a separate domain opened on db.config, so that AclFactory builds the database
 * provider there. InDomain is the object made in that domain; each of its methods calls
 * AclFactory.GetInstance again and hands back plain strings, bools or counts. The MariaDb
 * collection keeps these tests from running in parallel with the other tests that rewrite the same
 * tables.
 */
using System;
using System.Collections.Generic;
using OBVITIX.Acl;
using OBVITIX.Acl.Models;
using OBVITIX.Acl.Models.Base;
using OBVITIX.Database;
using Tests.Support;
using Xunit;

namespace Tests.Acl
{
    /// <summary>D6: DbAcl, as AclFactory makes it from the acl section of db.config, over the rows of TreeTest.LoadTrees.</summary>
    [Collection("MariaDb")]
    public class DbAclTest
    {
        /// <summary>
        /// Every test in the class needs the database, so it is started before each one.
        /// </summary>
        public DbAclTest() { MariaDb.Start(); }

        /// <summary>Runs in the db.config domain.</summary>
        public class InDomain : MarshalByRefObject
        {
            public string Provider() { return AclFactory.GetInstance().GetType().Name; }

            public string RolesOf(string loginId)
            {
                return string.Join(",", AclFactory.GetInstance().GetRolesByUser(loginId).ConvertAll(r => r.name));
            }

            public bool Allowed(string resource, AclPrivilege privilege, params string[] roles)
            {
                // Only the name is set on each role entity, so these checks pass only if IsAllowed
                // finds the role and its parents by name.
                return AclFactory.GetInstance().IsAllowed(resource, privilege, Array.ConvertAll(roles, n => (IAclRole)new AclRolesEntity { name = n }));
            }

            public bool UserAllowed(string loginId, string resource, AclPrivilege privilege)
            {
                AccessControl acl = AclFactory.GetInstance();
                // The roles come from the user's rows in auth_users_roles. acl1 holds manager and
                // auditor and is allowed on users through manager alone.
                return acl.IsAllowed(resource, privilege, acl.GetRolesByUser(loginId));
            }

            public int SaveRule(int resourceId, string roleName, AclPrivilege privilege)
            {
                // Returns the count from save: 1 when the row was written, and 0 for a role name
                // that has no row.
                return new AclRulesModel().save(new AclRulesEntity { resourceId = resourceId, roleName = roleName, privilege = privilege });
            }
        }

        [Fact]
        public void RolesResourcesAndRulesFromTables()
        {
            TreeTest.LoadTrees();
            using (var domain = new ConfigDomain("db.config"))
            {
                InDomain acl = domain.Create<InDomain>();
                Assert.Equal("DbAcl", acl.Provider());
                Assert.Equal("manager,auditor", acl.RolesOf("acl1"));
                Assert.Equal("", acl.RolesOf("nobody"));
                Assert.True(acl.Allowed("users", AclPrivilege.Delete, "manager"));
                Assert.True(acl.Allowed("admin", AclPrivilege.Read, "manager"));      // staff's rule, role parent
                Assert.False(acl.Allowed("admin", AclPrivilege.Update, "manager"));
                Assert.True(acl.UserAllowed("acl1", "users", AclPrivilege.Update));   // one role of two allows
                Assert.False(acl.UserAllowed("acl2", "users", AclPrivilege.Read));

                // an allow on a parent resource goes down to a child with no rule
                Assert.True(acl.Allowed("help", AclPrivilege.Read, "guest"));
                Assert.True(acl.Allowed("help", AclPrivilege.Read, "manager"));
                // a deny on the resource itself wins over the parent's allow
                Assert.False(acl.Allowed("admin", AclPrivilege.Read, "guest"));
                Assert.False(acl.Allowed("users", AclPrivilege.Read, "auditor"));
                Assert.True(acl.Allowed("admin", AclPrivilege.Read, "auditor"));
                // a role with no rule anywhere
                Assert.False(acl.Allowed("site", AclPrivilege.Read, "visitor"));

                // AclRulesModel.save adds a rule, then changes the same resource/role pair
                Assert.Equal(1, acl.SaveRule(4, "visitor", AclPrivilege.Read));
                // Resource 4 is help and visitor is role 6. The rule just saved is seen by the
                // next check without reopening the domain.
                Assert.True(acl.Allowed("help", AclPrivilege.Read, "visitor"));
                Assert.Equal(1, acl.SaveRule(4, "visitor", AclPrivilege.Create));
                // Saving the same resource and role pair again replaced its privileges: read is
                // gone and only create is set.
                Assert.False(acl.Allowed("help", AclPrivilege.Read, "visitor"));
                Assert.True(acl.Allowed("help", AclPrivilege.Create, "visitor"));
                // There is one row for visitor after two saves, so the second save updated the
                // first row instead of adding another.
                Assert.Equal(1L, MariaDb.Scalar("select count(*) from acl_rules where role_id = 6"));
                // nosuchrole has no row in acl_roles, so nothing is saved and the count is 0.
                Assert.Equal(0, acl.SaveRule(4, "nosuchrole", AclPrivilege.Read));
            }
        }

        [Fact]
        public void RuleCopiesKeepNamesAndRowsGetTheirTimes()
        {
            TreeTest.LoadTrees();
            // Resource 1, site, has only rule 1 (guest's read), so the first rule returned is that
            // one.
            AclRulesEntity rule = (AclRulesEntity)new AclRulesModel().GetRulesByResourceId(1)[0];
            AclRulesEntity copy = (AclRulesEntity)rule.Clone();
            Assert.Equal("site:guest", copy.resourceName + ":" + copy.roleName);

            // the generated table property saves through DbModel with created_at / modified_at filled
            Assert.Equal(1, new DbModel<AclRulesTableRow, AclRulesTableProperty>().save(new AclRulesTableRow { id = 7, resourceId = 4, roleId = 4, allowRead = 1, IsNew = true }));
            // Row 7 was given neither time, so both columns being set shows that the save filled
            // them.
            Assert.Equal(1L, MariaDb.Scalar("select count(*) from acl_rules where id = 7 and created_at is not null and modified_at is not null"));
        }
    }
}
