/*
 * Holds SQL text, a command type and an ordered parameter list that can be filled by name or
 * through chained direction setters. Execution is handed to a Connection: either one bound earlier
 * with SetConnection, or one passed to each call. ToString renders the command as JSON.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Xml.Serialization;
using OBVITIX.Models;
using OBVITIX.Serializer;

namespace OBVITIX.Database
{
    [Serializable]
    [XmlInclude(typeof(CommandType))]
    [XmlInclude(typeof(DbType))]
    [XmlInclude(typeof(ParameterDirection))]
    public class Command
    {
        private string text;
        [XmlElement(Type = typeof(string))]
        private CommandType commandType;
        private List<Parameter> parameters;

        /// <summary>
        /// The connection is set only through SetConnection. The Execute overloads without a
        /// connection argument dereference it, so it must be bound before they are called.
        /// </summary>
        private Connection connection;


        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public CommandType CommandType
        {
            get { return commandType; }
            set { commandType = value; }
        }

        public List<Parameter> Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }
        public void SetConnection(Connection connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// Defaults are empty text, CommandType.Text and an empty parameter list, so Parameters is
        /// non-null after any constructor.
        /// </summary>
        public Command()
        {
            text = "";
            commandType = CommandType.Text;
            parameters = new List<Parameter>();
        }
        public Command(string text)
        {
            this.text = text;
            this.commandType = CommandType.Text;
            this.parameters = new List<Parameter>();
        }
        public Command(string text, CommandType commandType)
        {
            this.text = text;
            this.commandType = commandType;
            this.parameters = new List<Parameter>();
        }

        public void SetParameter(Parameter parameter)
        {
            int idx = FindParameterIndex(parameter.ParameterName);
            if (idx < 0)
            {
                parameters.Add(parameter);
            }
            else
            {
                parameters[idx] = parameter;
            }
        }
        /// <summary>
        /// Appends without checking names, so this can create duplicate names, unlike SetParameter.
        /// </summary>
        public void AddParameter(Parameter parameter)
        {
            parameters.Add(parameter);
        }
        /// <summary>
        /// input, output and returnValue change the direction on the caller's own Parameter object,
        /// append it without a name check, and return this so calls can be chained.
        /// </summary>
        public Command input(Parameter parameter)
        {
            parameter.ParameterDirection = ParameterDirection.Input;
            this.parameters.Add(parameter);
            return this;
        }
        public Command output(Parameter parameter)
        {
            parameter.ParameterDirection = ParameterDirection.Output;
            this.parameters.Add(parameter);
            return this;
        }
        public Command returnValue(Parameter parameter)
        {
            parameter.ParameterDirection = ParameterDirection.ReturnValue;
            this.parameters.Add(parameter);
            return this;
        }

        /// <summary>
        /// Names are compared with ==, which is exact and case-sensitive. The result is -1 when no
        /// parameter matches; FindParameter returns null in that case.
        /// </summary>
        public int FindParameterIndex(string name)
        {
            return parameters.FindIndex(target => target.ParameterName == name);
        }

        public Parameter FindParameter(string name)
        {
            return parameters.Find(target => target.ParameterName == name);
        }

        /// <summary>
        /// Every Execute variant passes this command to Connection, which performs the actual
        /// database work.
        /// </summary>
        public DataSet ExecuteQuery()
        {
            return this.connection.ExecuteQuery(this);
        }
        public DataSet ExecuteQuery(Connection connection)
        {
            return connection.ExecuteQuery(this);
        }

        public DbDataReader ExecuteReader()
        {
            return this.connection.ExecuteReader(this);
        }
        public DbDataReader ExecuteReader(Connection connection)
        {
            return connection.ExecuteReader(this);
        }

        public int ExecuteUpdate()
        {
            return this.connection.ExecuteUpdate(this);
        }
        public int ExecuteUpdate(Connection connection)
        {
            return connection.ExecuteUpdate(this);
        }

        /// <summary>
        /// Rows are turned into T objects by the connection's ExecuteQueryAsTableRows.
        /// </summary>
        public List<T> ExecuteQueryAsObject<T>() where T : IEntity, new()
        {
            return this.connection.ExecuteQueryAsTableRows<T>(this);
        }

        public List<T> ExecuteQueryAsObject<T>(Connection connection) where T : IEntity, new()
        {
            return connection.ExecuteQueryAsTableRows<T>(this);
        }

        /// <summary>
        /// The serializer is built for GetType(), the runtime type, so a subclass is serialized as
        /// that subclass.
        /// </summary>
        public override string ToString()
        {
            JSONSerializer serial = new JSONSerializer(GetType());
            return serial.Serialize(this);
        }
    }
}
