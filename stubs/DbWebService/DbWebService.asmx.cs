// Stand-in for the DbWebService server (DbWebService.asmx, not in the tree) that the web reference of
// 006 (OBVITIX.Database.DbWebServiceReference) was generated from. It keeps one framework Connection per
// session, made from the dataAccess entry "DbWebService" (else "default") of its web.config, and runs on it
// each command the client sends, serialized with XmlSerializer. Errors go back as SOAP faults whose detail
// is the framework's <exception> node (SoapExceptionBuilder), which DbWebServiceReference.BuildException reads.
using System;
using System.Data;
using System.IO;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using OBVITIX.Auth;
using OBVITIX.ErrorHandler;
using OBVITIX.Serializer;
using OBVITIX.Web.Util;

namespace OBVITIX.Database.Service
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class DbWebService : System.Web.Services.WebService
    {
        private const string SessionKey = "DbWebService.privateKey";

        [WebMethod(EnableSession = true)]
        public string Open(int isolation, bool beginTransaction, string user)
        {
            try
            {
                User remoteUser = new User();
                remoteUser.Name = user;
                Connection connection = ConnectionFactory.GetConnectionByName(remoteUser, "DbWebService");
                connection.Open((IsolationLevel)isolation, beginTransaction);

                string privateKey = Guid.NewGuid().ToString("N");
                Session[SessionKey] = privateKey;
                Session[privateKey] = connection;
                return privateKey;
            }
            catch (Exception ex)
            {
                throw BuildSoapException(ex);
            }
        }

        [WebMethod(EnableSession = true)]
        public void Close(bool commitTransaction)
        {
            string privateKey = (string)Session[SessionKey];
            try
            {
                GetConnection(privateKey).Close(commitTransaction);
            }
            catch (Exception ex)
            {
                throw BuildSoapException(ex);
            }
            finally
            {
                Session.Remove(privateKey);
                Session.Remove(SessionKey);
            }
        }

        [WebMethod(EnableSession = true)]
        public void BeginTransaction(string privateKey, int isolation)
        {
            try
            {
                GetConnection(privateKey).BeginTransaction((IsolationLevel)isolation);
            }
            catch (Exception ex)
            {
                throw BuildSoapException(ex);
            }
        }

        [WebMethod(EnableSession = true)]
        public void CommitTransaction(string privateKey)
        {
            try
            {
                GetConnection(privateKey).CommitTransaction();
            }
            catch (Exception ex)
            {
                throw BuildSoapException(ex);
            }
        }

        [WebMethod(EnableSession = true)]
        public void RollbackTransaction(string privateKey)
        {
            try
            {
                GetConnection(privateKey).RollbackTransaction();
            }
            catch (Exception ex)
            {
                throw BuildSoapException(ex);
            }
        }

        [WebMethod(EnableSession = true)]
        public string ExecuteQueryAsSerialized(string privateKey, string command, int timeout)
        {
            try
            {
                return GetConnection(privateKey).ExecuteQueryAsSerialized(ReadCommand(command), timeout);
            }
            catch (Exception ex)
            {
                throw BuildSoapException(ex);
            }
        }

        [WebMethod(EnableSession = true)]
        public DataSet ExecuteQueryBatch(string privateKey, string commands, int timeout)
        {
            try
            {
                return GetConnection(privateKey).ExecuteQueryBatch(ReadCommands(commands), timeout);
            }
            catch (Exception ex)
            {
                throw BuildSoapException(ex);
            }
        }

        [WebMethod(EnableSession = true)]
        public string ExecuteQueryBatchAsSerialized(string privateKey, string commands, int timeout)
        {
            try
            {
                DataSet ds = GetConnection(privateKey).ExecuteQueryBatch(ReadCommands(commands), timeout);
                StringWriter writer = new StringWriter();
                new DataSetJSON().SerializeDataSet(writer, ds);
                return writer.ToString();
            }
            catch (Exception ex)
            {
                throw BuildSoapException(ex);
            }
        }

        [WebMethod(EnableSession = true)]
        public int ExecuteUpdate(string privateKey, string command, int timeout)
        {
            try
            {
                return GetConnection(privateKey).ExecuteUpdate(ReadCommand(command), timeout);
            }
            catch (Exception ex)
            {
                throw BuildSoapException(ex);
            }
        }

        [WebMethod(EnableSession = true)]
        public int ExecuteUpdateBatch(string privateKey, string commands, int timeout)
        {
            try
            {
                return GetConnection(privateKey).ExecuteUpdateBatch(ReadCommands(commands), timeout);
            }
            catch (Exception ex)
            {
                throw BuildSoapException(ex);
            }
        }

        [WebMethod(EnableSession = true)]
        public DateTime SystemDate(string privateKey)
        {
            try
            {
                return GetConnection(privateKey).SystemDate();
            }
            catch (Exception ex)
            {
                throw BuildSoapException(ex);
            }
        }

        [WebMethod]
        public DbType GetDbType(string name)
        {
            return (DbType)Enum.Parse(typeof(DbType), name);
        }

        [WebMethod]
        public CommandType GetCommandType(string name)
        {
            return (CommandType)Enum.Parse(typeof(CommandType), name);
        }

        private Connection GetConnection(string privateKey)
        {
            Connection connection = Session[privateKey] as Connection;
            if (connection == null)
            {
                throw new ConnectionException("connection not open");
            }
            return connection;
        }

        private Command ReadCommand(string command)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(Command));
            return (Command)xmlSerializer.Deserialize(new StringReader(command));
        }

        private Command[] ReadCommands(string commands)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(Command[]));
            return (Command[])xmlSerializer.Deserialize(new StringReader(commands));
        }

        private SoapException BuildSoapException(Exception ex)
        {
            return SoapExceptionBuilder.Build(ErrorMessageBuilderFactory.GetInstance(ex));
        }
    }
}
