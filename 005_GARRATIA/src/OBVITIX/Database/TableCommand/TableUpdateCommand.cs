/*
 * Builds an UPDATE with a SET list and WHERE conditions. Each SET entry writes "column =
 * expression". AddUpdate with a property uses "@FieldName" as both the expression and the
 * parameter name. BuildParameters then passes the SET parameters, followed by the WHERE
 * parameters, to the command through SetParameter.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace OBVITIX.Database.TableCommand
{
	public class TableUpdateCommand : TableCommand
	{
		public string TableName;
		public List<TableCommandColumn> UpdateColumns;
		public List<TableCommandCondition> Where;

		public TableUpdateCommand( string tname )
		{
			this.TableName = tname;
			this.Where = new List<TableCommandCondition>();
			this.UpdateColumns = new List<TableCommandColumn>();
			this.Command = new Command();
		}

		public void AddUpdate( OBVITIX.FieldProperties.FieldProperty property , object value )
		{
			TableCommandColumn c = new TableCommandColumn();
			c.TableName = property.TableName;
			c.ColumnName = property.FieldName;
			// Example: FieldName "qty" produces "qty = @qty" in the SET list and a parameter
			// "@qty" carrying the value and the property's SqlType, Length, Precision and Scale.
			c.Expression = "@" + property.FieldName;

			Parameter p = new Parameter( c.Expression , property.SqlType() , value );
			p.Length = property.Length;
			p.Precision = property.Precision;
			p.Scale = property.Scale;
			c.AddParameter( p );
			this.UpdateColumns.Add( c );
		}

		/// <summary>
		/// A column added here must already hold any parameters its Expression references, since
		/// BuildParameters reads them from its Parameters list.
		/// </summary>
		public void AddUpdate( TableCommandColumn c )
		{
			this.UpdateColumns.Add( c );
		}

		public void AddWhere( TableCommandCondition condition )
		{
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

		public void AddWhereOr( TableCommandCondition condition )
		{
			if (Where.Count > 0)
				condition.ConditionOperator = "OR";

			Where.Add( condition );
		}

		public override void BuildQuery()
		{
			StringBuilder builder = new StringBuilder();

			builder.Append( "UPDATE " + TableName + " SET " + Environment.NewLine );
			int idx = 0;
			for (int i = 0 ; i < this.UpdateColumns.Count ; i++)
			{
				TableCommandColumn c = UpdateColumns[i];
				if (idx > 0)
					builder.Append( "," );
				// SET uses the bare ColumnName, without the table prefix that FullName would add.
				builder.Append( " " + c.ColumnName + " = " + c.Expression + Environment.NewLine );
				idx++;
			}

			if (Where.Count > 0)
			{
				builder.Append( " WHERE " );

				for (int i = 0 ; i < Where.Count ; i++)
				{
					TableCommandCondition cond = Where[i];
					// As in the select command, a connective is printed for any condition with a
					// non-empty operator.
					if (!String.IsNullOrEmpty( cond.ConditionOperator ))
						builder.Append( " " + cond.ConditionOperator + " " );
					builder.Append( " " + cond.BuildCondition() + Environment.NewLine );
				}
			}

			this.Command.Text = builder.ToString();


		}

		public override void BuildParameters()
		{
			if (this.Command == null)
				BuildCommand();

			int idx = 0;
			for (int i = 0 ; i < this.UpdateColumns.Count ; i++)
			{
				TableCommandColumn u = UpdateColumns[i];
				List<Parameter> cols = u.Parameters;
				for (int j = 0 ; j < cols.Count ; j++)
				{
					Parameter p = cols[j];
					Parameter param = new Parameter( p );
					// Parameters go in through SetParameter here, rather than through
					// Parameters.Add as in the select command.
					this.Command.SetParameter( param );
				}
				idx++;
			}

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
