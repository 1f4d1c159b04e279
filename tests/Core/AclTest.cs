/*
 * Builds an in-memory ACL by name and checks how rules inherit. A resource without its own rule
 * takes its parent's rule, and a role without a rule takes its parent role's. A rule on a nearer
 * resource overrides one further up. Among several roles, one allowing role is enough, while
 * unknown roles or no roles are denied.
 */
using System.Collections.Generic;
using OBVITIX.Acl;
using Xunit;

namespace Tests.Core
{
    public class AclTest
    {
        private static List<IAclRole> Roles(params string[] names)
        {
            return new List<string>(names).ConvertAll(n => (IAclRole)new AclRole { name = n });
        }

        [Fact]
        public void RulesInheritDownResourceAndRoleTrees()
        {
            AccessControl acl = AclFactory.GetInstance();
            acl.AddResource("site", null);
            acl.AddResource("admin", "site");
            acl.AddResource("users", "admin");
            acl.AddRole("guest", null);
            acl.AddRole("staff", "guest");
            acl.AddRole("manager", "staff");
            acl.AddRule("site", "guest", AclPrivilege.Read);
            // None on admin denies guest there and on users below it, overriding guest's allow on
            // site.
            acl.AddRule("admin", "guest", AclPrivilege.None);
            acl.AddRule("admin", "staff", AclPrivilege.Read | AclPrivilege.Update);
            acl.AddRule("users", "manager", AclPrivilege.All);
            Assert.Equal("site/admin/users", acl.FindResourceByName("users").pathString);
            Assert.Equal("staff", acl.FindRoleByName("manager").parent.name);

            // manager has no rule on site, but its ancestor guest can read it.
            Assert.True(acl.IsAllowed("site", AclPrivilege.Read, Roles("manager")));
            // staff's rule on admin passes down to users.
            Assert.True(acl.IsAllowed("users", AclPrivilege.Update, Roles("staff")));
            Assert.True(acl.IsDenied("users", AclPrivilege.Read, Roles("guest")));
            // staff's rule grants only read and update.
            Assert.True(acl.IsDenied("users", AclPrivilege.Delete, Roles("staff")));
            Assert.True(acl.IsAllowed("users", AclPrivilege.Delete, Roles("manager")));
            // guest is denied on admin, but manager is allowed through staff, and that allow wins.
            Assert.True(acl.IsAllowed("admin", AclPrivilege.Read, Roles("guest", "manager")));
            Assert.True(acl.IsDenied("site", AclPrivilege.Read, Roles("nobody")));
            Assert.True(acl.IsDenied("site", AclPrivilege.Read, Roles()));
        }

        [Fact]
        public void RuleForAnUnknownNameIsRefused()
        {
            AccessControl acl = AclFactory.GetInstance();
            acl.AddResource("site", null);
            acl.AddResource("reports", null);
            acl.AddRole("guest", null);
            acl.AddRole("auditor", null);
            acl.AddRule("site", "guest", AclPrivilege.Read);
            // A misspelt resource or role name gives no rule, and the existing rule is unchanged.
            Assert.Null(acl.AddRule("stie", "guest", AclPrivilege.All));
            Assert.Null(acl.AddRule("site", "gust", AclPrivilege.Delete));
            Assert.True(acl.IsDenied("reports", AclPrivilege.Read, Roles("guest")));
            Assert.True(acl.IsDenied("site", AclPrivilege.Delete, Roles("auditor")));
            Assert.True(acl.IsAllowed("site", AclPrivilege.Read, Roles("guest")));
        }

        [Fact]
        public void RoleEnumeratorWalksRoles()
        {
            List<string> names = new List<string>();
            RoleEnumerator e = new RoleEnumerator(Roles("guest", "staff"));
            while (e.MoveNext()) names.Add(e.Current.name);
            Assert.Equal(new[] { "guest", "staff" }, names);
            // An enumerator made without roles has nothing to yield.
            Assert.False(new RoleEnumerator().MoveNext());
        }
    }
}
