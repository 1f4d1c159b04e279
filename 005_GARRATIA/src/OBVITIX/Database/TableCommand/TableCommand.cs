/*
 * Base for table commands: BuildQuery fills Command.Text and BuildParameters fills its parameters.
 * GetCommand builds the text only while it is empty, but clears and rebuilds the parameters on
 * every call.
 */
using System.Data;

namespace OBVITIX.Database.TableCommand
{
	public abstract class TableCommand
	{
		protected Command Command;
		protected Connection connection;

		public abstract void BuildQuery();
		public abstract void BuildParameters();

		public void BuildCommand()
		{
			BuildQuery();
			this.Command.CommandType = System.Data.CommandType.Text;
			BuildParameters();

		}

		public Command GetCommand()
		{
			if (Command.Text == "")
			{
				BuildQuery();
				this.Command.CommandType = System.Data.CommandType.Text;
			}
		
			this.Command.Parameters.Clear();
			BuildParameters();

			return this.Command;
		}
	}
}
