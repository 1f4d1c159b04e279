using System.Data;
using System.Collections.Generic;

namespace OBVITIX.Database.CommandBuilder
{
    /// <summary>
    /// The Command Builder Base 
    /// </summary>
    public abstract class CommandBuilderBase
    {
        protected Command resultCommand;

        protected Connection connection = null;

        protected List<Parameter> parameters = new List<Parameter>();

        protected string query = "";

        protected Criteria criteria = new Criteria();


        /// <summary>
        /// Implementations must leave the finished SQL text in query; getCommand copies it into the
        /// command.
        /// </summary>
        public abstract void buildQuery();

        /// <summary>
        /// construcotr
        /// </summary>
        public CommandBuilderBase()
        {
            resultCommand = null;
            connection = null;
            parameters = new List<Parameter>();
            query = "";
            criteria = new Criteria();
        }

        /// <summary>
        /// set connection for command
        /// </summary>
        /// <param name="connection">Connection object</param>
        public void setConnection(Connection connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// set the criteria
        /// </summary>
        /// <param name="c">criteria</param>
        public void setCriteria(Criteria c)
        {
            criteria = c;
        }

        /// <summary>
        /// build parameters
        /// </summary>
        public virtual void buildParameters()
        {
            
        }

        /// <summary>
        /// Get the result command
        /// </summary>
        public virtual Command getCommand()
        {
            // The command is built only on the first call and cached. Criteria, parameters or
            // insert/where calls made after that do not change the returned command.
            if (resultCommand == null)
            {
                resultCommand = new Command();

                // if still no criteria then make new one
                if (criteria == null)
                {
                    criteria = new Criteria();
                }


                // This must run before buildQuery, which reads criteria.whereExpression. It also
                // rebuilds criteria.parameters from the where and having conditions.
                criteria.assemble();    // criteria arrange expression


                buildQuery();

                buildParameters(); // build parameters

                resultCommand.Text = query;

                resultCommand.CommandType = CommandType.Text;

                resultCommand.Parameters.Clear();
                // Builder parameters go first and criteria parameters second. For example, insert
                // values come before any where values.
                resultCommand.Parameters.AddRange(parameters);
                resultCommand.Parameters.AddRange(criteria.parameters);

                resultCommand.SetConnection(connection);

            }

            return resultCommand;
        }
    }
}
