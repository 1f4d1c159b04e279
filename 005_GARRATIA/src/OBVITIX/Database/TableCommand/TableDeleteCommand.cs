/*
 * Builds a DELETE statement for one table and its parameters. AddWhere and AddWhereAnd collect
 * conditions, BuildQuery writes the text into the Command created in the constructor, and
 * BuildParameters copies each condition's parameters onto that same Command.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace OBVITIX.Database.TableCommand
{
	public class TableDeleteCommand : TableCommand
	{
		public string TableName;
		public List<TableCommandCondition> Where;

		public TableDeleteCommand( string tname )
		{
			this.TableName = tname;
			this.Where = new List<TableCommandCondition>();
			this.Command = new Command();
		}

		public void AddWhere( TableCommandCondition condition )
		{
			// The first condition keeps whatever operator it already carries, and each later one
			// is set to AND, so two conditions give "WHERE a AND b".
			if (Where.Count > 0)
				condition.ConditionOperator = "AND";

			Where.Add( condition );
		}

		public void AddWhereAnd( TableCommandCondition condition )
		{
			if (Where.Count > 0)
				condition.ConditionOperator = "AND";

			Where.Add( condition );
		}

		public override void BuildQuery()
		{
			StringBuilder builder = new StringBuilder();

			builder.Append( "DELETE FROM " + TableName + Environment.NewLine );

			// With no conditions no WHERE is written, so the statement deletes every row of the
			// table.
			if (Where.Count > 0)
			{
				builder.Append( " WHERE " );

				for (int i = 0 ; i < Where.Count ; i++)
				{
					TableCommandCondition cond = Where[i];
					if (!String.IsNullOrEmpty( cond.ConditionOperator ))
						builder.Append( " " + cond.ConditionOperator + " " );
					builder.Append( " " + cond.BuildCondition() + Environment.NewLine );
				}
			}

			this.Command.Text = builder.ToString();
		}

		public override void BuildParameters()
		{
			for (int i = 0 ; i < Where.Count ; i++)
			{
				TableCommandCondition cond = Where[i];
				List<Parameter> cols = cond.GetParameters();
				for (int j = 0 ; j < cols.Count ; j++)
				{
					Parameter col = cols[j];
					Parameter param = new Parameter( col );
					this.Command.SetParameter( param );
				}
			}
		}
	}
}
