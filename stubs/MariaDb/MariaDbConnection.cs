// Stand-in for SQL Server (OBVITIX.Database.Driver.SqlServerConnection), which does not run on these machines:
// a SqlServerConnection (its transactions and commands kept) that runs the framework's commands on a local MariaDB in sql_mode MSSQL ([bracket] identifiers)
// through MySqlConnector. config: url "host[,port]" (environment variables such as %OBVITIX_MARIADB_PORT% are
// expanded, for a server started per run), database, user, password (encrypted when encryptUser),
// option (added to the connection string). T-SQL that MariaDB writes otherwise (TOP, declare/if/begin batches,
// schema procedures) is rewritten by TSql.
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;
using OBVITIX.Util;

namespace OBVITIX.Database.Driver
{
    public class MariaDbConnection : SqlServerConnection
    {
        protected override string BuildConnectionString()
        {
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder();
            string[] server = Environment.ExpandEnvironmentVariables(config.Url ?? "").Split(',');
            builder.Server = server[0].Trim();
            if (server.Length > 1) builder.Port = uint.Parse(server[1].Trim());
            if (!string.IsNullOrEmpty(config.Database)) builder.Database = config.Database;
            Crypt crypt = new Crypt();
            builder.UserID = config.EncryptUser ? crypt.DecryptString(config.User) : config.User;
            builder.Password = config.EncryptUser ? crypt.DecryptString(config.Password) : config.Password;
            builder.ConnectionTimeout = (uint)connectionTimeout;
            builder.AllowUserVariables = true; // the @variables of T-SQL batches (TSql)

            string result = builder.ConnectionString;
            if (!string.IsNullOrEmpty(config.Option)) result += ";" + config.Option;
            return result;
        }

        protected override DbConnection CreateConnection(string connectionString)
        {
            return new MySqlConnection(connectionString);
        }

        protected override void OpenInternal(IsolationLevel isolation, bool beginTransaction)
        {
            base.OpenInternal(isolation, false);
            // SQL Server's dialect: [bracket] and "double quote" identifiers, errors on bad data
            try
            {
                new MySqlCommand("SET SESSION sql_mode='MSSQL,STRICT_TRANS_TABLES'", (MySqlConnection)connection).ExecuteNonQuery();
            }
            catch (MySqlException e)
            {
                connection.Close();
                connection = null;
                throw BuildException(e);
            }
            if (beginTransaction) BeginTransaction(isolation);
        }

        /// <summary>
        /// T-SQL forms with a plain MariaDB equivalent: DELETE without FROM, GETDATE(), ISNULL(a, b); then TSql's.
        /// </summary>
        protected override string CommandText(Command command)
        {
            string text = command.Text;
            text = Regex.Replace(text, @"^(\s*DELETE)\s+(?!FROM\b)", "$1 FROM ", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"\bGETDATE\s*\(\s*\)", "NOW()", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"\bISNULL\s*\(", "IFNULL(", RegexOptions.IgnoreCase);
            return TSql.Rewrite(text);
        }

        /// <summary>SQL Server's schema procedures run as queries on information_schema.</summary>
        protected override DbCommand CreateDbCommand(Command command)
        {
            DbCommand dbCommand = base.CreateDbCommand(command);
            string query;
            if (command.CommandType == CommandType.StoredProcedure && TSql.SystemProcedures.TryGetValue(command.Text.Trim(), out query))
            {
                dbCommand.CommandType = CommandType.Text;
                dbCommand.CommandText = query;
            }
            return dbCommand;
        }

        protected override DbDataAdapter CreateDataAdapter()
        {
            return new MySqlDataAdapter();
        }

        /// <summary>
        /// COUNT(*) and integer arithmetic give BIGINT in MariaDB, INT in SQL Server: callers cast to int.
        /// </summary>
        public override object ExecuteScalar(Command command, int timeout)
        {
            object result = base.ExecuteScalar(command, timeout);
            if (result is long && (long)result >= int.MinValue && (long)result <= int.MaxValue)
                return (int)(long)result;
            return result;
        }

        public override DateTime SystemDate()
        {
            return (DateTime)ExecuteScalar(new Command("SELECT NOW()", CommandType.Text));
        }

        protected override ConnectionException BuildException(DbException ex, params Command[] commands)
        {
            MySqlException e = ex as MySqlException;
            if (e == null) return new ConnectionException(ex.Message, ex.ErrorCode, commands);
            return new ConnectionException(e.Message, e.Number, 0, config.Url, "", 0, commands);
        }

        #region dialect
        public override bool supportsTop() { return false; }
        public override bool supportsLimit() { return true; }
        public override bool supportsOffset() { return true; }

        public override string NamedParameterPrefix() { return "@"; }

        public override string QuoteIdentifier(string identifier)
        {
            return quoteIdentifier ? "`" + identifier.Replace("`", "``") + "`" : identifier;
        }

        public override string EscapeWildCards(string value)
        {
            StringBuilder result = new StringBuilder(value);

            result.Replace("\\", "\\\\");
            result.Replace("%", "\\%");
            result.Replace("_", "\\_");

            return result.ToString();
        }

        public override string Quote(string value)
        {
            StringBuilder result = new StringBuilder(value);

            result.Replace("\\", "\\\\");
            result.Replace("'", "''");
            return "'" + result.ToString() + "'";
        }
        #endregion
    }
}
