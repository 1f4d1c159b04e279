/*
 * Creates a DataSource for an entity type and binds it to a connection looked up by name through
 * ConnectionFactory.
 */
using OBVITIX.Models;

namespace OBVITIX.Database
{
    public class DataSourceFactory
    {

        public static DataSource<T> getDataSource<T>(params string[] names)
            where T : Entity
            , new()
        {
            DataSource<T> dataSource = new DataSource<T>();

            // Calling with no arguments gives an empty array, not null, so the lookup still runs.
            // Only an explicit null skips binding a connection.
            if (names != null)
            {
                var con = ConnectionFactory.GetConnectionByName(names);
                dataSource.setConnection(con);
            }

            return dataSource;
        }

    }
}
