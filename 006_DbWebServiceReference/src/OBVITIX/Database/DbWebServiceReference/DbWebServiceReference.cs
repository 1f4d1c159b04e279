/*
 * Implements the Connection contract by sending every query, update and transaction call to a
 * remote SOAP web service instead of a local database driver. OpenInternal builds the service
 * proxy, gives it credentials and a fresh cookie container, and keeps the key that the service's
 * Open returns; the later calls use that proxy and pass that key, so OpenInternal has to run
 * first. Commands travel as XML text made by XmlSerializer, and query results come back as
 * serialized text that DataSetJSON turns into a DataSet. SOAP faults are turned into
 * ConnectionException by reading an exception element from the fault detail.
 */
using System;
using System.Collections.Generic;
using OBVITIX.Database;
using System.Data;
using System.Data.Common;
using OBVITIX.Database.DbWebServiceReference.DbWebService;
using OBVITIX.Log;
using System.Reflection;
using OBVITIX.Serializer;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using OBVITIX.Util;
using System.Net;
using OBVITIX.Auth;

namespace OBVITIX.Database.DbWebServiceReference
{
    public class DbWebServiceReference : Connection
    {
        private Logger logger = LoggerFactory.GetLogger("OBVITIX.debug", MethodBase.GetCurrentMethod().DeclaringType.Name);
        /// <summary>
        /// Proxy created in OpenInternal; it stays null until then, so any call that uses it before
        /// opening throws NullReferenceException.
        /// </summary>
        private OBVITIX.Database.DbWebServiceReference.DbWebService.DbWebService service;

        /// <summary>
        /// Assigned to the proxy, so cookies the service sets while handling Open are sent back on
        /// every later call made through the same proxy; DumpCookies reads it.
        /// </summary>
        private CookieContainer container;

        /// <summary>
        /// Returned by service.Open and passed as the first argument to the query, update,
        /// transaction and SystemDate calls.
        /// </summary>
        private string privateKey;

        protected override void OpenInternal(IsolationLevel isolation, bool beginTransaction)
        {
            logger.Log(LogLevel.Debug, MethodBase.GetCurrentMethod().Name, "start");
            try
            {
                // The user name sent to the service falls back step by step: the current user's
                // Id, then the auth provider's identity name, then the literal "nulluser" when
                // neither is available.
                String user = currentUser != null ? currentUser.Id : "nulluser";
                if (currentUser == null)
                {
                    Identity ident = AuthProviderFactory.GetInstance().GetIdentity();
                    if (ident != null)
                    {
                        user = ident.Name;
                    }
                }

                service = new DbWebService.DbWebService();
                service.Url = config.Url;
                // Credentials are attached only when a user name is configured; an empty string
                // means the proxy sends none.
                if (config.User != "")
                {
                    service.Credentials = new NetworkCredential(config.User,config.Password);
                }
                // Each open gets a new container, so cookies from an earlier session on this
                // object are not carried over.
                container = new CookieContainer();
                service.CookieContainer = container;
                // The isolation level is sent as its integer value, and the returned key ties
                // later calls to this session.
                privateKey = service.Open((int)isolation, beginTransaction, user);
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                // Only SoapException is translated; other exceptions, such as network errors,
                // reach the caller unchanged. Passing null means the resulting exception carries
                // no command.
                throw BuildException(ex, null);
            }
        }

        protected override void CloseInternal(bool commitTransaction)
        {
            logger.Log(LogLevel.Debug, MethodBase.GetCurrentMethod().Name, "start");
            try
            {
                service.Close(commitTransaction);
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                throw BuildException(ex, null);
            }
        }

        public override  DataSet ExecuteQuery(Command command, int timeout)
        {
            logger.Log(LogLevel.Debug, MethodBase.GetCurrentMethod().Name, "start");
            logger.Log(LogLevel.Debug, MethodBase.GetCurrentMethod().Name, command);
            try
            {
                // The command is sent as XML text from CopyCommand, and the reply is a serialized
                // DataSet that DataSetJSON parses back.
                String serializedDataSet = service.ExecuteQueryAsSerialized(privateKey, CopyCommand(command), timeout);
                StringReader reader = new StringReader(serializedDataSet);
                DataSetJSON ser = new DataSetJSON();
                DataSet ds = ser.DeserializeDataSet(reader);
                return ds;
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                throw BuildException(ex,command);
            }
            finally
            {
                logger.Debug(MethodBase.GetCurrentMethod().Name, "end");
            }
        }

        public override List<T> ExecuteQueryAsTableRows<T>(Command command, int timeout)
        {
            logger.Debug(MethodBase.GetCurrentMethod().Name, "start");
            logger.Debug(MethodBase.GetCurrentMethod().Name, command);
            try
            {
                List<T> ret = new List<T>();
                String serializedDataSet = service.ExecuteQueryAsSerialized(privateKey, CopyCommand(command), timeout);
                StringReader reader = new StringReader(serializedDataSet);
                DataSetJSON ser = new DataSetJSON();
                DataSet ds = ser.DeserializeDataSet(reader);
                // Only the first table of the result is mapped; any further tables are ignored,
                // and a result with no tables makes this indexer throw.
                DataRowCollection rows = ds.Tables[0].Rows;
                foreach (DataRow row in rows)
                {
                    // For a reference type T, default(T) is null, so a new T is built for each
                    // row; for a value type T, default(T) is used and Map fills that copy before
                    // it is added.
                    T tr = default(T) != null ? default(T) : new T();
                    tr.Map(row);
                    ret.Add(tr);
                }
                return ret;
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                throw BuildException(ex,command);
            }
            finally
            {
                logger.Debug(MethodBase.GetCurrentMethod().Name, "end");
            }
        }

        public override int ExecuteUpdate(Command command, int timeout)
        {
            logger.Debug(MethodBase.GetCurrentMethod().Name, "start");
            logger.Debug(MethodBase.GetCurrentMethod().Name, command);
            try
            {
                // The affected-row count comes straight from the service.
                return service.ExecuteUpdate(privateKey, CopyCommand(command), timeout);
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                throw BuildException(ex,  command);
            }
            finally
            {
                logger.Debug(MethodBase.GetCurrentMethod().Name, "end");
            }
        }

        public override DataSet ExecuteQueryBatch(Command[] commands, int timeout)
        {
            logger.Debug(MethodBase.GetCurrentMethod().Name, "start");
            // Each command is logged before the batch is sent, so the log shows the full batch
            // even if the call fails.
            foreach (Command command in commands)
            {
                logger.Debug(MethodBase.GetCurrentMethod().Name, command);
            }
            try
            {
                // The whole array is serialized into one XML document, so the service receives the
                // batch in a single call.
                String serializedDataSet = service.ExecuteQueryBatchAsSerialized(privateKey, CopyCommandArray(commands), timeout);
                StringReader reader = new StringReader(serializedDataSet);
                DataSetJSON ser = new DataSetJSON();
                DataSet ds = ser.DeserializeDataSet(reader);
                return ds;
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                // The whole array goes to BuildException, so the ConnectionException carries every
                // command in the batch, not just the one that failed.
                throw BuildException(ex, commands);
            }
            finally
            {
                logger.Debug(MethodBase.GetCurrentMethod().Name, "end");
            }
        }

        public override int ExecuteUpdateBatch(Command[] commands,int timeout)
        {
            logger.Debug(MethodBase.GetCurrentMethod().Name, "start");
            foreach (Command command in commands)
            {
                logger.Debug(MethodBase.GetCurrentMethod().Name, command);
            }
            try
            {
                return service.ExecuteUpdateBatch(privateKey, CopyCommandArray(commands), timeout);
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                throw BuildException(ex, commands);
            }
            finally
            {
                logger.Debug(MethodBase.GetCurrentMethod().Name, "end");
            }
        }

        protected override void BeginTransactionInternal(IsolationLevel isolation)
        {
            logger.Debug(MethodBase.GetCurrentMethod().Name, "start");
            try
            {
                service.BeginTransaction(privateKey, (int)isolation);
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                throw BuildException(ex, null);
            }
            finally
            {
                logger.Debug(MethodBase.GetCurrentMethod().Name, "end");
            }
        }

        protected override void CommitTransactionInternal()
        {
            logger.Debug(MethodBase.GetCurrentMethod().Name, "start");
            try
            {
                service.CommitTransaction(privateKey);
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                // An empty array is passed rather than null, so the exception gets an empty
                // command list instead of a null one.
                throw BuildException(ex,new Command[0]);
            }
            finally
            {
                logger.Debug(MethodBase.GetCurrentMethod().Name, "end");
            }
        }

        protected override void RollbackTransactionInternal()
        {
            logger.Debug(MethodBase.GetCurrentMethod().Name, "start");
            try
            {
                service.RollbackTransaction(privateKey);
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                throw BuildException(ex,new Command[0]);
            }
            finally
            {
                logger.Debug(MethodBase.GetCurrentMethod().Name, "end");
            }
        }

        protected override DbCommand CreateDbCommand(Command command)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        protected override DbDataAdapter CreateDataAdapter()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// There is no catch here, so a SoapException from this call reaches the caller
        /// untranslated.
        /// </summary>
        public override DateTime SystemDate()
        {
            return service.SystemDate(privateKey);
        }

        private string CopyCommand(Command command)
        {
            // The serializer is built from the runtime type, so a subclass of Command is written
            // with its own fields and root element.
            XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(command.GetType());
            StringWriter writer = new StringWriter();
            xmlSerializer.Serialize(writer, command);
            // Closing does not discard the buffer; ToString still returns everything written.
            writer.Close();
            return writer.ToString();
        }

        private string CopyCommandArray(Command[] commands)
        {
            // The serializer is built for the array type, so for example two commands produce one
            // document holding both elements.
            XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(commands.GetType());
            StringWriter writer = new StringWriter();
            xmlSerializer.Serialize(writer, commands);
            writer.Close();
            return writer.ToString();
        }

        public override int GetLastIdentity()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        private void DumpCookies()
        {
            logger.Debug(MethodBase.GetCurrentMethod().Name, "dump cookies:");

            // Cookies are looked up for the proxy's current Url, so this works only after
            // OpenInternal has created the service and container.
            CookieCollection myCookies = container.GetCookies(new Uri(service.Url));
            foreach (Cookie myCookie in myCookies)
                logger.Debug(MethodBase.GetCurrentMethod().Name, myCookie.Name + " = " + myCookie.Value);
        }



        protected override ConnectionException BuildException(DbException ex, params Command[] commands)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Reads a structured error from the fault detail. For example, a detail whose
        /// exception/type is the full name of ConnectionException and whose errorNumber is "42"
        /// yields a ConnectionException with error number 42 plus the state, server, procedure and
        /// line number read from the same element.
        /// </summary>
        protected ConnectionException BuildException(System.Web.Services.Protocols.SoapException ex,params Command[] commands)
        {
            XmlNode detail = ex.Detail;
            if (XmlUtil.NodeExists(detail, "exception"))
            {
                String type = StringUtil.StringValue(XmlUtil.GetText(detail, "exception/type"));
                String message = StringUtil.StringValue(XmlUtil.GetText(detail, "exception/message"));
                // A full-name match is required; any other server-side exception type takes the
                // shorter branch below.
                if (type.Equals(typeof(ConnectionException).FullName))
                {
                    int errorNumber = NumberUtil.Value<int>(XmlUtil.GetText(detail, "exception/errorNumber"));
                    byte state = NumberUtil.Value<byte>(XmlUtil.GetText(detail, "exception/state"));
                    string server = StringUtil.StringValue(XmlUtil.GetText(detail, "exception/server"));
                    string procedure = StringUtil.StringValue(XmlUtil.GetText(detail, "exception/procedure"));
                    int lineNumber = NumberUtil.Value<int>(XmlUtil.GetText(detail, "exception/lineNumber"));
                    return new ConnectionException(message, errorNumber, state, server, procedure, lineNumber, commands);
                }
                else
                {
                    // For other exception types only the message is kept, and the error number is
                    // set to -1.
                    return new ConnectionException(message, -1,  commands);
                }
            }
            else
            {
                // With no exception element in the detail, the SOAP fault's own message is used
                // and no commands are attached.
                return new ConnectionException(ex.Message);
            }
        }
    }
}
