using System;
using System.IO;

namespace Tests.Support
{
    /// <summary>
    /// An AppDomain whose application config is another file. AclFactory, AuthProviderFactory, ConnectionFactory and
    /// appSettings read the config of the process, so a provider the shared App.config does not name (DbAcl,
    /// DatabaseAuthProvider, LdapAuthProvider) is made by its own factory in there. Create&lt;T&gt; makes a T inside it.
    /// </summary>
    public sealed class ConfigDomain : IDisposable
    {
        private readonly AppDomain domain;

        public ConfigDomain(string configFile)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // The domain takes the config file's name without extension, e.g. "acl.config" gives
            // "acl"; the same ApplicationBase loads the test assemblies from the output folder.
            domain = AppDomain.CreateDomain(Path.GetFileNameWithoutExtension(configFile), null,
                new AppDomainSetup { ApplicationBase = dir, ConfigurationFile = Path.Combine(dir, configFile) });
        }

        public T Create<T>() where T : MarshalByRefObject
        {
            // T is a MarshalByRefObject, so the caller holds a proxy and calls run inside the
            // domain with its config.
            return (T)domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
        }

        /// <summary>
        /// Unloading drops the domain and every object made in it.
        /// </summary>
        public void Dispose() { AppDomain.Unload(domain); }
    }
}
