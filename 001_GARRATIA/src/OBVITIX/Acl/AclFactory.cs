/*
 * Builds the ACL provider named in the "acl" config section. The config and the section are read
 * into static fields on first use. Each GetInstance call then creates the named class through
 * ClassLoader, initializes it with that section and returns it.
 */
using System.Diagnostics;
using OBVITIX.Config;
using OBVITIX.Util;

namespace OBVITIX.Acl
{
    public class AclFactory
    {
        private static ConfigFile appConfig;
        private static AclConfigSection aclConfig;

        public static AccessControl GetInstance()
        {
            LoadConfig();

            string providerClass = aclConfig.ProviderClass;
            Debug.Assert(providerClass != "", "acl provider not set");

            AccessControl acl = (AccessControl)ClassLoader.CreateInstance(providerClass, "");
            Debug.Assert(acl != null, "acl Provider not set");

            acl.Init(aclConfig);

            return acl;
        }

        private static void LoadConfig()
        {
            if (appConfig == null) appConfig = ConfigFactory.GetConfig();
            // Each field is filled only while it is null, so a missing acl section is looked up
            // again on the next call.
            if (aclConfig == null) aclConfig = (AclConfigSection)appConfig.GetSection("acl");
        }
    }
}
