/*
 * Defines the provider-neutral base for database connections that subclasses specialise through
 * the abstract *Internal methods, CreateDbCommand, CreateDataAdapter and BuildException.
 * Open/Close and BeginTransaction/Commit/Rollback keep nesting counters, so only the outermost
 * call reaches the provider and inner calls just move the count. The Execute* methods turn a
 * framework Command into a provider DbCommand with a timeout, run it, and copy output parameters
 * back into the Command. Any DbException they catch is wrapped through BuildException, written to
 * the error log with the current user and rethrown. Quoting, parameter naming, catalog queries and
 * DataSource/ExpressionFactory creation sit on the same instance, so subclasses can change SQL
 * dialect details in one place.
 */
using System;
using System.Diagnostics;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Reflection;

using OBVITIX.Auth;
using OBVITIX.ErrorHandler;
using OBVITIX.FieldProperties;
using OBVITIX.Models;
using OBVITIX.Serializer;
using OBVITIX.Util;
using OBVITIX.Log;
using OBVITIX.Database.Config;
using OBVITIX.Config;

namespace OBVITIX.Database
{
    public abstract class Connection : IDisposable
    {
        /// <summary>
        /// Public label for this connection; the Execute* methods add it to their start and end
        /// debug log lines.
        /// </summary>
        public string name;
        protected ConnectionConfigElement config;

        /// <summary>
        /// The logger name comes from reflection on the declaring type, so each log line is tagged
        /// with "Connection" whatever subclass is running.
        /// </summary>
        private Logger logger = LoggerFactory.GetLogger("OBVITIX.debug",MethodBase.GetCurrentMethod().DeclaringType.Name );
        
        /// <summary>
        /// Passed to every log and error-log call; it stays null until LoadCurrentUser runs.
        /// </summary>
        protected internal IUser currentUser = null;
        protected int connectionTimeout;
        protected int commandTimeout;
        protected int quoteStyle;
        protected IsolationLevel isolation;

        protected bool quoteIdentifier;

        /// <summary>
        /// Nesting depth of Open/connect calls; the provider connection is opened at 0 to 1 and
        /// closed when it drops back to 0.
        /// </summary>
        protected int connectionCount = 0;
        /// <summary>
        /// Nesting depth of BeginTransaction calls, kept the same way as connectionCount.
        /// </summary>
        protected int transactionCount = 0;

        protected abstract void OpenInternal(IsolationLevel isolation, bool beginTransaction);
        protected abstract void CloseInternal(bool commitTransaction);

        protected abstract void BeginTransactionInternal(IsolationLevel isolation);
        protected abstract void CommitTransactionInternal();
        protected abstract void RollbackTransactionInternal();

        protected abstract DbCommand CreateDbCommand(Command command);
        protected abstract DbDataAdapter CreateDataAdapter();

        public string Catalog
        {
            get { return config.Database; }
        }

        public abstract DateTime SystemDate();
        protected abstract ConnectionException BuildException(DbException ex,params Command[] commands);

        public bool QuotedIdentifier
        {
            get
            {
                return quoteIdentifier;
            }
            set
            {
                quoteIdentifier = value;
            }
        }

        #region connection routines

        // Constructor
        protected Connection() { }

        //Init
        internal void Init( ConnectionConfigElement config)
        {
            this.config = config;

            // Defaults come from the "dataAccess" section; a value of 0 in this connection's own
            // element means "use the section default".
            ConnectionConfigSection configSection = (ConnectionConfigSection)ConfigFactory.GetConfig().GetSection("dataAccess");
            
            // Example: CommandTimeout 0 with a section default of 30 gives 30; CommandTimeout 60
            // keeps 60.
            if (config.CommandTimeout == 0)
                commandTimeout = configSection.DefaultCommandTimeout;
            else
                commandTimeout = config.CommandTimeout;

            if (config.ConnectionTimeout == 0)
                connectionTimeout = configSection.DefaultConnectionTimeout;
            else
                connectionTimeout = config.ConnectionTimeout;

            quoteStyle = config.QuoteStyle;

            // Default isolation for the parameterless Open, connect and BeginTransaction
            // overloads.
            isolation = IsolationLevel.ReadUncommitted;
        }

        // LoadCurrentUser
        internal void LoadCurrentUser()
        {
            AuthProvider authProvider = AuthProviderFactory.GetInstance();
            Identity identity = authProvider.GetIdentity();
            // When there is no identity, a NullUser is stored instead, so logging and error
            // building get a user object rather than null.
            if (identity == null)
            {
                currentUser = new NullUser();
            }
            else
            {
                currentUser = identity.User;
            }
        }

        // Open
        public void Open()
        {
            Open(isolation, false);
        }

        public void Open(IsolationLevel isolation)
        {
            Open(isolation, false);
        }

        // Open With BeginTransaction
        public void Open(IsolationLevel isolation, bool beginTransaction)
        {
            try
            {
                // Only the outermost Open reaches the provider. A nested Open just raises the
                // count, and the isolation and beginTransaction arguments are then ignored.
                if (connectionCount == 0)
                {
                    OpenInternal(isolation, beginTransaction);
                }
            }
            finally
            {
                // The count goes up in finally even when OpenInternal throws, so every Open call
                // has to be paired with a Close.
                connectionCount++;
            }
        }

        // Connect
        public void connect()
        {
            connect(isolation, false);

        }


        // Connect
        public void connect(IsolationLevel isolation)
        {
            connect(isolation, false);

        }


        // Connect
        public void connect(IsolationLevel isolation, bool beginTransaction)
        {
            try
            {
                if (connectionCount == 0)
                {
                    // Same counting as Open, but it goes through the overridable connectInternal
                    // hook. That hook calls OpenInternal unless a subclass changes it.
                    connectInternal(isolation, beginTransaction);
                }
            }
            finally
            {
                connectionCount++;
            }
        }

        // Open With BeginTransaction
        protected virtual void connectInternal(IsolationLevel isolation, bool beginTransaction)
        {
            OpenInternal(isolation, beginTransaction);
        }


        // Close
        public virtual void Close()
        {
            Close(false);
        }

        // Close with CommitTransaction flag
        public virtual void Close(bool commitTransaction)
        {
            // Example: Open, Open, Close leaves the count at 1 with the provider still open; the
            // next Close reaches 0 and calls CloseInternal.
            connectionCount--;
            Debug.Assert(connectionCount > -1);
            if (connectionCount <= 0)
            {
                CloseInternal(commitTransaction);
                // Resetting to 0 keeps a stray extra Close from leaving a negative count in
                // release builds, where the assert is not checked.
                connectionCount = 0;
            }
        }


        // disconnect
        public virtual void disconnect()
        {
            // Goes through Close(false), so disconnectInternal is not called on this path.
            Close(false);

        }

        // disconnect with CommitTransaction flag
        public virtual void disconnect(bool commitTransaction)
        {
            // Mirrors Close(bool), but the last release calls the overridable disconnectInternal
            // hook instead of CloseInternal directly.
            connectionCount--;
            Debug.Assert(connectionCount > -1);
            if (connectionCount <= 0)
            {
                disconnectInternal(commitTransaction);
                connectionCount = 0;
            }
        }


        // disconnect with CommitTransaction flag
        protected virtual void disconnectInternal(bool commitTransaction)
        {
            CloseInternal(commitTransaction);
        }

        #endregion connection routines

        #region transaction routines
        public virtual void BeginTransaction()
        {
            BeginTransaction(isolation);
        }


        // BeginTransaction with IsolationLevel
        public virtual void BeginTransaction(IsolationLevel isolation)
        {
            try
            {
                // Only the outermost BeginTransaction starts a provider transaction, and inner
                // calls only count. The count rises in finally even if the provider call throws.
                if (transactionCount == 0)
                {
                    BeginTransactionInternal(isolation);
                }
            }
            finally
            {
                transactionCount++;
            }
        }


        // End transaction and commit.
        public virtual void CommitTransaction()
        {
            // An inner commit only lowers the count. The real commit happens when the count
            // reaches 0.
            transactionCount--;
            Debug.Assert(transactionCount > -1);
            if (transactionCount <= 0)
            {
                CommitTransactionInternal();
                transactionCount = 0;
            }
        }


        // End transaction and rollback.
        public virtual void RollbackTransaction()
        {
            // An inner rollback also only lowers the count. Whichever of commit or rollback brings
            // the count to 0 decides the outcome of the whole transaction.
            transactionCount--;
            Debug.Assert(transactionCount > -1);
            if (transactionCount <= 0)
            {
                RollbackTransactionInternal();
                transactionCount = 0;
            }
        }
        #endregion transaction routines

        #region methods
        // Execute Select SQL command with the default timeout and return DataSet.
        public virtual DataSet ExecuteQuery(Command command)
        {
            return ExecuteQuery(command, commandTimeout);
        }

        // Execute Select SQL command with the given timeout and return DataSet.
        public virtual DataSet ExecuteQuery(Command command, int timeout)
        {
            logger.Log(LogLevel.FINE,currentUser,MethodBase.GetCurrentMethod().Name, "start " + this.name);
            logger.Log(LogLevel.FINE,currentUser,MethodBase.GetCurrentMethod().Name, command);
            try
            {
                // CreateDbCommand builds the provider command from the framework Command; the
                // timeout is given in seconds, as DbCommand.CommandTimeout expects.
                DbCommand dbCommand = CreateDbCommand(command);
                dbCommand.CommandTimeout = timeout;
                DbDataAdapter dbDataAdapter = CreateDataAdapter();
                dbDataAdapter.SelectCommand = dbCommand;
                DataSet ds = new DataSet();
                // Fill opens, reads and closes its own reader, so the output parameters can be
                // read once Fill has returned.
                int rows = dbDataAdapter.Fill(ds);
                
                // Output and InputOutput values are copied back into the caller's Command, so the
                // caller reads them there and not from a return value.
                readOutputParameters(dbCommand, ref command);

                return ds;
            }
            catch (DbException e)
            {
                // BuildException gets the failing command so the wrapped exception can describe
                // it. The error is logged before the rethrow, so callers do not have to log it
                // again.
                ConnectionException conEx = this.BuildException(e, new Command[] { command });


                // write to error log
                ErrorMessageBuilder errorMessageBuilder = ErrorMessageBuilderFactory.GetInstance(conEx, currentUser);
                errorMessageBuilder.WriteLog();
                throw conEx;
            }
            finally
            {
                logger.Log(LogLevel.FINE, currentUser, MethodBase.GetCurrentMethod().Name, "end " + this.name);
            }
        }


        // Execute Select SQL statement with the default timeout and return a data reader.
        public virtual DbDataReader ExecuteReader(Command command)
        {
            return ExecuteReader(command, commandTimeout);
        }

        // Execute Select SQL statement with the given timeout and return a data reader.
        public virtual DbDataReader ExecuteReader(Command command, int timeout)
        {
            logger.Log(LogLevel.FINE, currentUser, MethodBase.GetCurrentMethod().Name, "start " + this.name);
            logger.Log(LogLevel.FINE, currentUser, MethodBase.GetCurrentMethod().Name, command);
            try
            {
                DbCommand dbCommand = CreateDbCommand(command);
                dbCommand.CommandTimeout = timeout;
                // The reader is returned open and the caller owns it. Output parameters are not
                // copied here, because provider output values are generally not available until
                // the reader is closed.
                DbDataReader reader = dbCommand.ExecuteReader();

                return reader;
            }
            catch (DbException e)
            {
                ConnectionException conEx = this.BuildException(e, new Command[] { command });


                // write to error log
                ErrorMessageBuilder errorMessageBuilder = ErrorMessageBuilderFactory.GetInstance(conEx, currentUser);
                errorMessageBuilder.WriteLog();
                throw conEx;
            }
        }


        // Execute Select SQL Statement with the default timeout and return a scalar object.
        public virtual object ExecuteScalar(Command command)
        {
            return ExecuteScalar(command, commandTimeout);
        }

        // Execute Select SQL Statement with the given timeout and return a scalar object.
        public virtual object ExecuteScalar(Command command, int timeout)
        {
            logger.Log(LogLevel.FINE, currentUser, MethodBase.GetCurrentMethod().Name, "start " + this.name);
            logger.Log(LogLevel.FINE, currentUser, MethodBase.GetCurrentMethod().Name, command);
            try
            {
                object result;
                DbCommand dbCommand = CreateDbCommand(command);
                dbCommand.CommandTimeout = timeout;
                result = dbCommand.ExecuteScalar();

                // For ExecuteScalar the command has finished when the call returns, so output
                // values can be copied at once.
                readOutputParameters(dbCommand, ref command);
                return result;
            }
            catch (DbException e)
            {
                ConnectionException conEx = this.BuildException(e, new Command[] { command });

                // write to error log
                ErrorMessageBuilder errorMessageBuilder = ErrorMessageBuilderFactory.GetInstance(conEx, currentUser);
                errorMessageBuilder.WriteLog();

                throw conEx;
            }
            finally
            {
                logger.Log(LogLevel.FINE, currentUser, MethodBase.GetCurrentMethod().Name, "end " + this.name);
            }
        }

        public virtual int ExecuteUpdate(Command command)
        {
            return ExecuteUpdate(command, commandTimeout);
        }


        public virtual int ExecuteUpdate(Command command,int timeout)
        {
            logger.Log(LogLevel.FINE, currentUser, MethodBase.GetCurrentMethod().Name, "start " + this.name);
            logger.Log(LogLevel.FINE, currentUser, MethodBase.GetCurrentMethod().Name, command);
            try
            {
                int result;

                DbCommand dbCommand = CreateDbCommand(command);
                dbCommand.CommandTimeout = timeout;
                // ExecuteNonQuery gives the affected row count, which is kept unless the command
                // declares a return-value parameter.
                result = dbCommand.ExecuteNonQuery();

                // Example: a procedure that updates 3 rows and returns 5 through @RETURN_VALUE
                // makes this method return 5.
                if (HasReturnValue(dbCommand)) {
                   result = GetReturnValue(dbCommand);
                }
                readOutputParameters(dbCommand, ref command);
                return result;
            }
            catch (DbException e)
            {
                ConnectionException conEx = this.BuildException(e, new Command[] { command });

                // write to error log
                ErrorMessageBuilder errorMessageBuilder = ErrorMessageBuilderFactory.GetInstance(conEx, currentUser);
                errorMessageBuilder.WriteLog();

                throw conEx;
            }
            finally
            {
                logger.Log(LogLevel.FINE, currentUser, MethodBase.GetCurrentMethod().Name, "end " + this.name);
            }
        }

        protected virtual bool HasReturnValue(DbCommand command) {
            // Looked up by the literal name "@RETURN_VALUE", so a provider whose commands use
            // another name for the return parameter needs to override both of these methods.
            if (command.Parameters.Contains("@RETURN_VALUE")) return true;
            return false;
        }
        protected virtual int GetReturnValue(DbCommand command){
            if (command.Parameters.Contains("@RETURN_VALUE")) {
                // NumberUtil.IntValue converts whatever value the provider placed in the parameter
                // into an int.
                return NumberUtil.IntValue(command.Parameters["@RETURN_VALUE"].Value);
            }
            return 0;
        }
        protected void readOutputParameters(DbCommand dbcommand, ref Command baseCommand)
        {
            // Each framework parameter is matched to the provider parameter of the same name, so
            // CreateDbCommand has to keep the names unchanged. Return-value parameters are not
            // copied back.
            foreach (Parameter param in baseCommand.Parameters)
            {
                if (param.ParameterDirection == ParameterDirection.Output)
                {
                    param.ParameterValue = dbcommand.Parameters[param.ParameterName].Value;
                }
                else if (param.ParameterDirection == ParameterDirection.InputOutput)
                {
                    param.ParameterValue = dbcommand.Parameters[param.ParameterName].Value;
                }
                else
                {
                    //no need to read parameterValue
                }
            }
        }

        public virtual string ExecuteQueryAsSerialized(Command command)
        {
            return ExecuteQueryAsSerialized(command, commandTimeout);
        }

        public virtual string ExecuteQueryAsSerialized(Command command, int timeout)
        {
            logger.Log(LogLevel.FINE, currentUser, MethodBase.GetCurrentMethod().Name, "start " + this.name);
            logger.Log(LogLevel.FINE, currentUser, MethodBase.GetCurrentMethod().Name, command);

            try
            {
                // Runs through ExecuteQuery, so the query is logged and its errors are handled
                // there as well as here. The DataSet is then turned into a JSON string.
                DataSet instanceDataSet = ExecuteQuery(command, timeout);

                return SerializeDataSet(instanceDataSet);
            }
            catch (DbException e)
            {
                ConnectionException conEx = this.BuildException(e, new Command[] { command });

                // write to error log
                ErrorMessageBuilder errorMessageBuilder = ErrorMessageBuilderFactory.GetInstance(conEx, currentUser);
                errorMessageBuilder.WriteLog();

                throw conEx;
            }
            finally
            {
                logger.Log(LogLevel.FINE, currentUser, MethodBase.GetCurrentMethod().Name, "end " + this.name);
            }
        }
        public virtual List<T> ExecuteQueryAsTableRows<T>(Command command) where T : IEntity, new()
        {
            return this.ExecuteQueryAsTableRows<T>(command, commandTimeout);
        }

        public virtual List<T> ExecuteQueryAsTableRows<T>(Command command,int timeout) where T: IEntity, new()
        {
            logger.Log(LogLevel.FINE, currentUser, MethodBase.GetCurrentMethod().Name, "start " + this.name);
            logger.Log(LogLevel.FINE, currentUser, MethodBase.GetCurrentMethod().Name, command);

            List<T> result = new List<T>();
            
            try
            {
                // The using block disposes the reader that ExecuteReader hands over, even when
                // mapping a row throws.
                using (DbDataReader reader = ExecuteReader(command, timeout))
                {
                    while (reader.Read())
                    {
                        // A new T is created and filled through Map for each row, so the list
                        // holds one entity per row in reader order. No rows gives an empty list.
                        T RowEntity = new T();
                        RowEntity.Map(reader);
                        result.Add(RowEntity);
                        
                    }
                }

                return result;
            }
            catch (DbException e)
            {
                ConnectionException conEx = this.BuildException(e, new Command[] { command });

                // write to error log
                ErrorMessageBuilder errorMessageBuilder = ErrorMessageBuilderFactory.GetInstance(conEx, currentUser);
                errorMessageBuilder.WriteLog();

                throw conEx;
            }
            finally
            {
                logger.Log(LogLevel.FINE, currentUser, MethodBase.GetCurrentMethod().Name, "end " + this.name);
            }
        }



        // Execute Select SQL commands with the default timeout and return DataSet.
        public virtual DataSet ExecuteQueryBatch(Command[] commands)
        {
            return ExecuteQueryBatch(commands, commandTimeout);
        }

        // Execute Select SQL commands with the given timeout and return DataSet.
        public virtual DataSet ExecuteQueryBatch(Command[] commands, int timeout)
        {
            logger.Log(LogLevel.FINE, currentUser, MethodBase.GetCurrentMethod().Name, "start " + this.name);
            foreach (Command cmd in commands)
                logger.Log(LogLevel.FINE, currentUser, MethodBase.GetCurrentMethod().Name, cmd);
            try
            {
                int tableIndex = 0;
                DataSet newDS = new DataSet();

                foreach (Command cmd in commands)
                {
                    // Every command runs on its own through ExecuteQuery with the same timeout,
                    // and a failure stops the batch at that command.
                    DataSet result = ExecuteQuery(cmd, timeout);
                    foreach (DataTable result_dt in result.Tables)
                    {
                        // Each table is copied because a DataTable can belong to only one DataSet.
                        // It is renamed so names run on across all commands: two tables from the
                        // first command and one from the second become Table0, Table1 and Table2.
                        DataTable table = result_dt.Copy();
                        table.TableName = "Table" + tableIndex.ToString();
                        newDS.Tables.Add(table);
                        tableIndex++;
                    }
                }
                return newDS;
            }
            catch (DbException e)
            {
                ConnectionException conEx = this.BuildException(e, commands);

                // write to error log
                ErrorMessageBuilder errorMessageBuilder = ErrorMessageBuilderFactory.GetInstance(conEx, currentUser);
                errorMessageBuilder.WriteLog();
                throw conEx;
            }
            finally
            {
                logger.Log(LogLevel.FINE, currentUser, MethodBase.GetCurrentMethod().Name, "end " + this.name);
            }

        }

        public virtual int ExecuteUpdateBatch(Command[] commands)
        {
            return ExecuteUpdateBatch(commands,commandTimeout);

        }

        public virtual int ExecuteUpdateBatch(Command[] commands,int timeout)
        {
            logger.Log(LogLevel.FINE, currentUser, MethodBase.GetCurrentMethod().Name, "start " + this.name);
            try
            {
                int result = 0;
                // Returns the sum of each ExecuteUpdate result, and an empty array gives 0. No
                // transaction is opened here, so commands that already ran stay applied if a later
                // one throws.
                foreach (Command cmd in commands)
                {
                    int rows = ExecuteUpdate(cmd, timeout);
                    result += rows;
                }

                return result;
            }
            catch (DbException e)
            {
                ConnectionException conEx = this.BuildException(e, commands);

                // write to error log
                ErrorMessageBuilder errorMessageBuilder = ErrorMessageBuilderFactory.GetInstance(conEx, currentUser);
                errorMessageBuilder.WriteLog();

                throw conEx;
            }
            finally
            {
                logger.Log(LogLevel.FINE, currentUser, MethodBase.GetCurrentMethod().Name, "end " + this.name);
            }

        }
       
        /// <summary>
        /// Uses DataSetJSON to write the whole DataSet into an in-memory StringWriter and returns
        /// the text.
        /// </summary>
        private string SerializeDataSet(DataSet data)
        {
            DataSetJSON ser = new DataSetJSON();
            StringWriter sw = new StringWriter();
            ser.SerializeDataSet(sw, data);

            return sw.ToString();
        }
        #endregion methods

        #region utility functions

        public virtual string Quote(string value)
        {
            StringBuilder result = new StringBuilder(value);

            // Single quotes are doubled and the result is wrapped in quotes, so the input it's
            // becomes 'it''s'.
            result.Replace("'", "''");
            return "'" + result.ToString() + "'";
        }

        public virtual string QuoteIdentifier(string identifier)
        {
            string leftQuote;
            string rightQuote;
            // Identifiers are wrapped in double quotes only when QuotedIdentifier is true;
            // otherwise they pass through unchanged.
            leftQuote = quoteIdentifier == true ? "\"" : "";
            rightQuote = quoteIdentifier == true ? "\"" : "";

            return leftQuote + identifier + rightQuote;
        }

        public virtual string QuoteColumnName(String tableName, String columnName)
        {
            return QuoteIdentifier(tableName) + "." + QuoteIdentifier(columnName);
        }

        public virtual string QuoteTableName(string dbname, string schema, string table)
        {
            string result = "";
            // Parts with an empty string are left out. ("", "dbo", "t") gives dbo.t and ("", "",
            // "t") gives t.
            if (dbname == "")
            {
            }
            else
            {
                result += QuoteIdentifier(dbname) + ".";
            }

            if (schema == "")
            {
                if (result == "")
                {
                }
                else
                {
                    // A database with an empty schema gets a second dot, so ("db", "", "t") gives
                    // db..t, with the schema position left blank.
                    result += ".";
                }
            }
            else
            {
                result += QuoteIdentifier(schema) + ".";
            }

            result += QuoteIdentifier(table);
            return result;
            
        }

        public virtual string EscapeWildCards(string value)
        {
            StringBuilder result = new StringBuilder(value);

            // Each wildcard character is put in brackets so it matches literally in a LIKE
            // pattern: 50%_x becomes 50[%][_]x.
            result.Replace("%", "[%]");
            result.Replace(";", "[;]");
            result.Replace("_", "[_]");

            return result.ToString();
        }

        /// <summary>
        /// Get last occurance of a generated identity field ( auto increment )
        /// </summary>
        public virtual int GetLastIdentity()
        {
            // The base class has no way to get an identity and returns 0, so subclasses override
            // this overload and the next one.
            return 0;
        }

        public virtual int GetLastIdentity(string identityName)
        {
            return 0;
        }

        public virtual string Implode(IEnumerable list, string glue, bool quote)
        {
            StringBuilder result = new StringBuilder();

            foreach (Object listItem in list)
            {
                // The glue goes in only when something has already been appended. With glue ",",
                // ["", "a"] unquoted gives a, because the empty first item adds no length. A null
                // item fails when ToString is called on it.
                if (result.Length > 0) result.Append(glue);

                if (quote)
                {
                    result.Append(this.Quote(listItem.ToString()));
                }
                else
                {
                    result.Append(listItem.ToString());
                }
            }

            return result.ToString();
        }

        public static Object FixValue(Object value)
        {
            // Converts null to DBNull.Value when a value is sent to the database; Filter does the
            // reverse when values are read back.
            if (value == null)
                return DBNull.Value;

            return value;
        }

        public static Object Filter(Object value)
        {
            if (value == DBNull.Value)
                return null;

            return value;
        }

        #endregion utility functions

        /// <summary>
        /// The base versions of the three describe/list methods return null, and subclasses supply
        /// real results.
        /// </summary>
        public virtual IEntityProperty DescribeTable(string tableName) { return null; }
        public virtual DataSet ListTables(string tableName) { return null; }

        public virtual DataSet DescribeStoredProcedure(string procedureName) { return null; }
        
        public virtual DataSet GetColumnInfo(string tableName) {
            
            // The catalog stored procedures sp_columns, sp_sproc_columns and sp_pkeys run through
            // ExecuteQuery with the default timeout, so an open connection is needed first.
            string strSql="sp_columns";
            Command command = new Command(strSql, CommandType.StoredProcedure);
            command.SetParameter(new Parameter("@table_name",DbType.String, tableName));

            return ExecuteQuery(command);
        }

        public virtual DataSet GetSpColumnInfo(string procName)
        {
            
            string strSql = "sp_sproc_columns";
            Command command = new Command(strSql, CommandType.StoredProcedure);
            command.SetParameter(new Parameter("@procedure_name", DbType.String, procName));

            return ExecuteQuery(command);
            
        }

        public virtual DataSet GetPrimaryKeys(string tableName)
        {
          
            string sql = "sp_pkeys";
            Command command = new Command(sql, CommandType.StoredProcedure);
            command.SetParameter(new Parameter("@table_name",DbType.String, tableName));
            

            return ExecuteQuery(command);
        }

        public virtual DataSet GetColumnComments(string tableName)
        {
           
            // Reads the MS_Description extended properties of every column of the named table in
            // the dbo schema; the table name is bound as the @TableName parameter.
            string sql = @"
SELECT   *
FROM   ::fn_listextendedproperty (NULL, 'user', 'dbo', 'table', @TableName, 'column', default) xp
where xp.name = N'MS_Description'
";
            Command command = new Command(sql,CommandType.Text);
            command.SetParameter(new Parameter("@TableName",DbType.String, tableName));

            return ExecuteQuery(command);
        }


        #region IDispose

        public virtual void Dispose()
        {
            // Closes the provider connection without committing, however deep the nesting is, and
            // resets both counters. Nothing happens when the connection is not open.
            if (connectionCount > 0) {
                this.CloseInternal(false);
                connectionCount = 0;
                transactionCount = 0;
                
            }
        }
        #endregion

        #region data accesslayer crud feature

        #region database feature
        /// <summary>
        /// Default dialect answers (TOP yes, LIMIT and OFFSET no), which subclasses can override.
        /// </summary>
        public virtual bool supportsTop() { return true; }
        public virtual bool supportsLimit() { return false; }
        public virtual bool supportsOffset() { return false; }
        #endregion

        #region naming convention
        public virtual string NamedParameterPrefix() { return "@"; }
        public virtual string NamedParameterSuffix() { return ""; }
        public virtual string buildParameterName(string baseName) {
            // Dots become double underscores so a qualified column makes a valid name: t.col
            // becomes @t__col with the default prefix and suffix.
            return NamedParameterPrefix() + baseName.Replace(".", "__") + NamedParameterSuffix(); 
        }

        #endregion

        #region datasource
        public virtual DataSource<TEntity> getDataSource<TEntity>() where TEntity : Entity, new()
        {
            // The new DataSource is bound to this connection, so its queries share this
            // connection's counters and transaction.
            DataSource<TEntity> source = new DataSource<TEntity>();
            source.setConnection(this);
            return source;
        }
        #endregion

        #region expression factory
        public virtual Expressions.ExpressionFactory getExpressionFactory()
        {
            // The factory keeps this connection so it can build parameter names and quoted column
            // names in this dialect.
            return new Expressions.ExpressionFactory(this);
        }

        #endregion

        #region datatable maintainance
        #endregion
        #endregion
    }
}
