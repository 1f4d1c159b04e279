/*
 * Manages two trees, one of resources and one of roles, and a flat list of rules. Each rule ties a
 * resource name and a role name to a privilege decision. AddResource and AddRole hang new nodes
 * under a named parent and also index them by name. AddRule only accepts names that are null or
 * already registered. IsAllowed climbs from the resource and from each caller role toward the
 * roots until it finds the nearest rule, reading matching rules through the private
 * RuleEnumerator. Resources and roles must therefore be added before any rule or check that names
 * them.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using OBVITIX.Log;
using System.Reflection;

namespace OBVITIX.Acl
{
    public class AccessControl
    {

        private static Logger logger = LoggerFactory.GetLogger("OBVITIX.debug", MethodBase.GetCurrentMethod().DeclaringType.Name);

        protected AclConfigSection config;

        protected IAclResource resourceTree;
        protected IAclRole roleTree;
        protected Dictionary<string, IAclResource> resourceIndex;
        protected Dictionary<string, IAclRole> roleIndex;
        /// <summary>
        /// Scanned in insertion order, so for a given resource and role pair the earliest rule
        /// added is the one that decides.
        /// </summary>
        protected List<IAclRule> rules;

        public AccessControl()
        {
            this.resourceTree = new AclResource();
            this.roleTree = new AclRole();
            this.resourceIndex = new Dictionary<string, IAclResource>();
            this.roleIndex = new Dictionary<string, IAclRole>();
            this.rules = new List<IAclRule>();
        }

        public void Init(AclConfigSection config)
        {
            this.config = config;
        }

        public IAclResource AddResource(string name, string parentName)
        {
            IAclResource resource = new AclResource();
            resource.name = name;
            // A null or unregistered parent name resolves to the root, so the new resource becomes
            // a top-level child instead of failing.
            IAclResource parentResource = FindResourceByName(parentName);
            if (parentResource != null)
            {
                parentResource.appendChild(resource);
            }
            // Runs after the node is already attached to its parent; a duplicate name makes
            // Dictionary.Add throw ArgumentException here.
            this.resourceIndex.Add(name, resource);
            return resource;
        }

        // ロールツリーを作成
        public IAclRole AddRole(string name, string parentName)
        {
            IAclRole role = new AclRole();
            role.name = name;
            // As with resources, a null or unknown parent puts the role directly under the root.
            IAclRole parentRole = this.FindRoleByName(parentName);
            if (parentRole != null)
            {
                parentRole.appendChild(role);
            }
            this.roleIndex.Add(name, role);
            return role;
        }


        /// <summary>
        /// ルールに登録する
        /// </summary>
        /// <param name="resourceName">リソース</param>
        /// <param name="roleName">ロール</param>
        /// <param name="privilege">権限</param>
        public IAclRule AddRule(string resourceName, string roleName, AclPrivilege privilege)
        {
            IAclResource resource = this.FindResourceByName(resourceName);
            // A null name targets the root on purpose, but a non-null name that resolves to the
            // root was never registered, so the rule is refused and null is returned; roles get
            // the same check below.
            if (resource == null || (resourceName != null && resource == this.resourceTree))
                return null;
            IAclRole role = this.FindRoleByName(roleName);
            if (role == null || (roleName != null && role == this.roleTree))
                return null;
            IAclRule rule = new AclRule();
            rule.resourceName = resource.name;
            rule.roleName = role.name;
            rule.privilege = privilege;
            this.rules.Add(rule);
            return rule;
        }

        /// <summary>
        /// リソースに対するアクセス権を確認
        /// </summary>
        /// <param name="resourceName">リソース名</param>
        /// <param name="privilege">アクション</param>
        /// <param name="roles">ロール(IAclRoleの配列)</param>
        /// <returns>アクセス権</returns>
        public virtual bool IsAllowed(string resourceName, AclPrivilege privilege, IEnumerable<IAclRole> roles)
        {

            // FindResourceByName maps unknown names to the root, so an unregistered resource is
            // judged by rules attached to the root, that is, rules added with a null resource
            // name.
            IAclResource resource = this.FindResourceByName(resourceName);
            if (resource == null)
                return true;

            // found is reset for each role but allowed is not, so a role that finds no rule keeps
            // the previous role's decision.
            bool allowed = false;
            bool found = false;
            foreach (IAclRole clientRole in roles)
            {
                IAclRole role = this.FindRoleByName(clientRole.name);
                found = false;
                // Resource ancestors are the outer loop and role ancestors the inner one, so a
                // nearer resource wins over a nearer role. Example: doc under folder, editor under
                // user, rules (folder, editor, allow) and (doc, user, deny). Checking editor on
                // doc, res=doc finds nothing for editor, then finds the user rule and denies.
                for (IAclResource res = resource; res != null; res = res.parent as IAclResource)
                {
                    for (IAclRole r = role; r != null; r = r.parent as IAclRole)
                    {
                        RuleEnumerator ruleEnumerator = new RuleEnumerator(rules, res);
                        while (ruleEnumerator.MoveNext())
                        {
                            if (ruleEnumerator.Current.roleName == r.name)
                            {
                                found = true;
                                allowed = ruleEnumerator.Current.isAllowed(privilege);
                                break;
                            }
                        }
                        if (found) break;
                    }
                    if (found) break;
                }
                // Stops at the first role that is granted access; a denial lets the next role try,
                // so the result is true when any role's nearest rule allows.
                if (found && allowed == true)
                    break;
            }
            return allowed;
        }

        public virtual bool IsDenied(string resourceName, AclPrivilege privilege, List<IAclRole> roles)
        {
            return !this.IsAllowed(resourceName, privilege, roles);
        }


        /// <summary>
        /// Never returns null while resourceTree is set, because null and unknown names both give
        /// the root.
        /// </summary>
        public IAclResource FindResourceByName(string name)
        {
            if (name == null)
                return this.resourceTree;

            if (this.resourceIndex.ContainsKey(name))
            {
                return this.resourceIndex[name];
            }
            else
            {
                return this.resourceTree;
            }
        }

        public IAclRole FindRoleByName(string name)
        {
            if (name == null)
                return roleTree;

            if (this.roleIndex.ContainsKey(name))
            {
                return this.roleIndex[name];
            }
            else
            {
                return roleTree;
            }
        }

        /// <summary>
        /// The base version returns a new empty list, and a check made with it runs no role loop
        /// and returns false.
        /// </summary>
        public virtual List<IAclRole> GetRolesByUser(string loginId)
        {
            return new List<IAclRole>();
        }

        public void DumpRoles()
        {
        }

        public void DumpResources()
        {
        }

        /// <summary>
        /// Yields, in list order, only the rules whose resourceName equals the target's name.
        /// IsAllowed builds a fresh one for each resource and role pair.
        /// </summary>
        private class RuleEnumerator : IEnumerator<IAclRule>
        {
            private int position;
            private List<IAclRule> rules;
            private IAclResource target;

            public RuleEnumerator(List<IAclRule> rules, IAclResource target)
            {
                this.rules = rules;
                this.target = target;
                this.position = -1;
            }

            public IAclRule Current
            {
                get { return this.rules[this.position]; }
            }

            public void Dispose()
            {
                this.rules = null;
                this.target = null;
            }

            object IEnumerator.Current
            {
                get { throw new Exception("The method or operation is not implemented."); }
            }

            /// <summary>
            /// Searches from the next position and jumps to the match. Example: rules [A doc, B
            /// img, C doc] with target doc give A at 0, then C at 2; position 3 then finds nothing,
            /// is parked at Count, and false is returned.
            /// </summary>
            public bool MoveNext()
            {
                this.position++;
                if (this.position > this.rules.Count)
                    return false;

                int index = this.rules.FindIndex(
                    this.position,
                    delegate(IAclRule rule) { return rule.resourceName == target.name; });

                if (index >= this.position)
                {
                    this.position = index;
                    return true;
                }
                else
                {
                    this.position = this.rules.Count;
                    return false;
                }
            }

            public void Reset()
            {
                this.position = -1;
            }
        }
    }
}
