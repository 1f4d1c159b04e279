/*
 * Implements the Connection base for SQL Server. OpenInternal builds a connection string from
 * config, opens a new connection and can begin a transaction. CreateDbCommand turns a Command and
 * its Parameters into a provider command enlisted in that transaction. CloseInternal commits or
 * rolls back any open transaction and then closes. The connection and transaction fields carry
 * this state between calls, and each open creates a new connection. Subclasses can change the
 * connection string, the provider connection or the command text through the virtual hooks.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using OBVITIX.Util;

namespace OBVITIX.Database.Driver
{
    /// <summary>
    /// Connection to SQL Server through System.Data.SqlClient.
    /// config: url (server[\instance][,port]), database, user, password (encrypted when encryptUser), option (added to the connection string).
    /// </summary>
    public class SqlServerConnection : Connection
    {
        protected DbConnection connection;
        protected DbTransaction transaction;

        public SqlServerConnection() : base()
        {
            connection = null;
            transaction = null;
        }

        protected virtual string BuildConnectionString()
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = config.Url;
            if (!string.IsNullOrEmpty(config.Database)) builder.InitialCatalog = config.Database;
            if (string.IsNullOrEmpty(config.User))
            {
                // When no user is configured, Windows authentication is used and the password
                // setting is ignored.
                builder.IntegratedSecurity = true;
            }
            else
            {
                Crypt crypt = new Crypt();
                // When EncryptUser is set, both the user and the password are passed through
                // Crypt.DecryptString before use.
                builder.UserID = config.EncryptUser ? crypt.DecryptString(config.User) : config.User;
                builder.Password = config.EncryptUser ? crypt.DecryptString(config.Password) : config.Password;
            }
            builder.ConnectTimeout = connectionTimeout;

            string result = builder.ConnectionString;
            // Option is appended as raw text after the builder's string, so it can add keys the
            // builder does not set.
            if (!string.IsNullOrEmpty(config.Option)) result += ";" + config.Option;
            return result;
        }

        protected virtual DbConnection CreateConnection(string connectionString)
        {
            return new SqlConnection(connectionString);
        }

        /// <summary>
        /// The text sent to the server; a subclass for another server's dialect may rewrite it.
        /// </summary>
        protected virtual string CommandText(Command command)
        {
            return command.Text;
        }

        protected override void OpenInternal(IsolationLevel isolation, bool beginTransaction)
        {
            try
            {
                connection = CreateConnection(BuildConnectionString());
                connection.Open();
            }
            catch (DbException e)
            {
                connection.Close();
                connection = null;
                throw BuildException(e);
            }
            // The transaction begins only after the connection has opened. A failure to open is
            // rethrown as a ConnectionException built from the provider error.
            if (beginTransaction) BeginTransaction(isolation);
        }

        protected override void CloseInternal(bool commitTransaction)
        {
            if (connection == null) return;
            try
            {
                if (transaction != null)
                {
                    if (commitTransaction) CommitTransactionInternal();
                    else RollbackTransactionInternal();
                    // Once the transaction has been committed or rolled back, transactionCount is
                    // reset to 0.
                    transactionCount = 0;
                }
            }
            finally
            {
                // The finally block closes the connection even when the commit or rollback throws.
                connection.Close();
                connection = null;
            }
        }

        protected override void BeginTransactionInternal(IsolationLevel isolation)
        {
            transaction = connection.BeginTransaction(isolation);
        }

        protected override void CommitTransactionInternal()
        {
            transaction.Commit();
            transaction = null;
        }

        protected override void RollbackTransactionInternal()
        {
            transaction.Rollback();
            transaction = null;
        }

        protected override DbCommand CreateDbCommand(Command command)
        {
            DbCommand dbCommand = connection.CreateCommand();
            dbCommand.CommandText = CommandText(command);
            dbCommand.Transaction = transaction;
            dbCommand.CommandType = command.CommandType;
            foreach (Parameter param in command.Parameters)
            {
                DbParameter p = dbCommand.CreateParameter();
                p.ParameterName = param.ParameterName;
                // AnsiString is the unset type (Parameter(name, value)): the value gives the type
                if (param.ParameterType != DbType.AnsiString) p.DbType = param.ParameterType;
                // Size is set only when a positive length was given; otherwise the provider infers
                // it.
                if (param.Length > 0) p.Size = param.Length;
                if (param.ParameterType == DbType.Decimal)
                {
                    // Precision and scale are narrowed to byte, the type DbParameter uses for
                    // them.
                    p.Precision = (byte)param.Precision;
                    p.Scale = (byte)param.Scale;
                }
                p.Direction = param.ParameterDirection;
                p.Value = FixValue(param.ParameterValue);
                dbCommand.Parameters.Add(p);
            }
            return dbCommand;
        }

        protected override DbDataAdapter CreateDataAdapter()
        {
            return new SqlDataAdapter();
        }

        public override DateTime SystemDate()
        {
            // The time comes from the server's clock through GETDATE(), so DataSource timestamps
            // follow the server rather than the application host.
            return (DateTime)ExecuteScalar(new Command("SELECT GETDATE()", CommandType.Text));
        }

        protected override ConnectionException BuildException(DbException ex, params Command[] commands)
        {
            SqlException e = ex as SqlException;
            if (e == null) return new ConnectionException(ex.Message, ex.ErrorCode, commands);
            // For SqlException, the error number, state, server, procedure and line are kept.
            // Other provider errors keep only the message and error code.
            return new ConnectionException(e.Message, e.Number, e.State, e.Server, e.Procedure, e.LineNumber, commands);
        }
    }
}
