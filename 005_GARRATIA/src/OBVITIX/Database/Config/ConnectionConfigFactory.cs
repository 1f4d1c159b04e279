/*
 * Resolves a connection configuration from the "dataAccess" section, returning null when that
 * section is absent. It treats the keys as a path, tries the longest prefix first, and falls back
 * to the entry named "default".
 */
using System.Text;

namespace OBVITIX.Database.Config
{
	public class ConnectionConfigFactory
	{
		public static ConnectionConfigElement GetConfig( params string[] keys )
		{
			return FindConfig( keys );
		}

		public static ConnectionConfigElement FindConfig( params string[] keys )
		{
			ConnectionConfigSection section = (ConnectionConfigSection)OBVITIX.Config.ConfigFactory.GetConfig().GetSection( "dataAccess" );
			if (section == null)
				return null;

			ConnectionConfigElement config = null;
			// Example: keys a, b, c are tried as "a/b/c", then "a/b", then "a". With no keys the
			// loop is skipped and "default" is used.
			for (int i = keys.Length; i > 0; i--)
			{
				string name = BuildConfigKey( i , keys );
				config = section.ConnectionConfigs[name];
				if (config != null)
				{
					break;
				}
			}
			if (config == null)
				return section.ConnectionConfigs["default"];
			return config;
		}

		public static string BuildConfigKey( int depth , params string[] keys )
		{
			StringBuilder builder = new StringBuilder();

			for (int i = 0 ; i < depth ; i++)
			{
				if (i > 0)
				{
					builder.Append( "/" );
				}
				builder.Append( keys[i] );
			}
			return builder.ToString();
		}
	}
}
