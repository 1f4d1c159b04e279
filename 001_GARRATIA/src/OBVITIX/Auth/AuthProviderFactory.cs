/*
 * Builds the authentication provider named in the "authenticate" config section. Each call reads
 * the section, creates the named class through ClassLoader, initializes it with that section and
 * returns it, with nothing cached between calls.
 */
using System.Diagnostics;
using OBVITIX.Util;

namespace OBVITIX.Auth
{
    public class AuthProviderFactory
    {
        public static AuthProvider GetInstance()
        {
            AuthConfigSection authConfig = (AuthConfigSection)OBVITIX.Config.ConfigFactory.GetConfig().GetSection("authenticate");
            Debug.Assert(authConfig != null);
            
            string providerClass = authConfig.ProviderClass;
            Debug.Assert(providerClass != "", "provider not set");

            AuthProvider authProvider = (AuthProvider)ClassLoader.CreateInstance(providerClass, "");
            Debug.Assert(authProvider != null, "Provider not set");

            authProvider.Init(authConfig);

            return authProvider;
        }
    }
}
