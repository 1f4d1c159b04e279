/*
 * Creates Connection instances from configuration. The config's class name is instantiated through
 * ClassLoader, then named, initialised with the config and bound to a user. The overloads that
 * take no user pass null or a NullUser and then call LoadCurrentUser on the result.
 */
using OBVITIX.Util;
using OBVITIX.Database.Config;
using OBVITIX.Auth;

namespace OBVITIX.Database
{
	public class ConnectionFactory
	{
        public static Connection GetConnection( ConnectionConfigElement config )
        {
            Connection conn = GetConnection( null, config );
            conn.LoadCurrentUser();
            return conn;
        }
		public static Connection GetConnection( OBVITIX.Auth.IUser user, OBVITIX.Database.Config.ConnectionConfigElement config)
		{
			string classname = config.ClassName;
			// Debug.Assert only fires in debug builds, so in other builds an empty class name goes
			// on to ClassLoader unchecked.
			System.Diagnostics.Debug.Assert( classname != "" );

			Connection conn = (Connection)ClassLoader.CreateInstance( classname , "" );
			conn.name = config.Name;
			conn.Init( config );
            conn.currentUser = user;

			return conn;
		}

        public static Connection GetConnectionByName(params string[] name)
        {
            Connection conn = GetConnectionByName( new NullUser(), name );
            // A name that resolves to no configuration, not even "default", yields null here
            // instead of a connection.
            if (conn == null)
                return null;
            conn.LoadCurrentUser();
            return conn;
        }

        public static Connection GetConnectionByName( OBVITIX.Auth.IUser user, params string[] name )
		{
			ConnectionConfigElement config = ConnectionConfigFactory.GetConfig( name );
            if (config == null)
                return null;

			string classname = config.ClassName;
			System.Diagnostics.Debug.Assert( classname != "" );

			Connection conn = (Connection)ClassLoader.CreateInstance( classname , "" );
			conn.name = config.Name;
			conn.Init( config );

            conn.currentUser = user;

			return conn;
		}

	}
}
