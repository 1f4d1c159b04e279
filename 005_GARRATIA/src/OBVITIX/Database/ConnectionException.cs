/*
 * An exception that carries database error details: error number, state, server, procedure and
 * line number, plus the commands that were running when it occurred. The fields are protected and
 * exposed only through getters, so only constructors and subclasses set them. Constructors that
 * lack details fill in zero or an empty string, and every constructor creates the command list.
 */
using System;
using System.Collections.Generic;

namespace OBVITIX.Database
{
    public class ConnectionException : Exception
    {
        protected int errorNumber;
        protected byte state;
        protected string server;
        protected string procedure;
        protected int lineNumber;
        /// <summary>
        /// Every constructor creates this list, so Commands is never null, though it can be empty.
        /// </summary>
        protected List<Command> commands;

        public int ErrorNumber
        {
            get { return errorNumber; }
        }
        public byte State
        {
            get { return state; }
        }
        public string Server
        {
            get { return server; }
        }
        public string Procedure
        {
            get { return procedure; }
        }
        public int LineNumber
        {
            get { return lineNumber; }
        }
        public List<Command> Commands
        {
            get { return commands; }
        }

        public ConnectionException()
            : base()
        {
            this.errorNumber = 0;
            this.state = 0;
            this.server = "";
            this.procedure = "";
            this.lineNumber = 0;
            this.commands = new List<Command>();
        }

        public ConnectionException(string message)
            : base(message)
        {
            this.errorNumber = 0;
            this.state = 0;
            this.server = "";
            this.procedure = "";
            this.lineNumber = 0;
            this.commands = new List<Command>();
        }

        /// <summary>
        /// commands is null only when a caller passes null explicitly; that case is guarded so the
        /// list stays empty.
        /// </summary>
        public ConnectionException(string message, int errorNumber, byte state, string server,
                                   string procedure, int lineNumber, params Command[] commands)
            : base(message)
        {
            this.errorNumber = errorNumber;
            this.state = state;
            this.server = server;
            this.procedure = procedure;
            this.lineNumber = lineNumber;
            this.commands = new List<Command>();
            if (commands != null)
                this.commands.AddRange(commands);
        }

        /// <summary>
        /// Takes only the error number; state, server, procedure and line number get the same empty
        /// defaults as the message-only constructor.
        /// </summary>
        public ConnectionException(string message, int errorNumber, params Command[] commands)
            : base(message)
        {
            this.errorNumber = errorNumber;
            state = 0;
            server = "";
            procedure = "";
            lineNumber = 0;
            this.commands = new List<Command>();
            if (commands != null)
                this.commands.AddRange(commands);
        }
    }
}
