using System;
using System.Configuration;
using System.Reflection;

namespace Tests.Support
{
    /// <summary>
    /// Mono: the first use of System.Web's configuration (the first SOAP client proxy made, for one) puts System.Web's
    /// configuration system into ConfigurationManager, which in a test host no longer reads Tests.dll.config (a program
    /// still reads its own .config). Keep runs such code and puts the client configuration system back.
    /// </summary>
    public static class ClientConfig
    {
        public static void Keep(Action action)
        {
            // The client configuration system is read from ConfigurationManager's private static
            // field before action can replace it.
            FieldInfo system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            object client = system.GetValue(null);
            try
            {
                action();
            }
            finally
            {
                // In finally, so the saved system is put back even when action throws.
                system.SetValue(null, client);
            }
        }
    }
}
