/*
 * Builds a plain SELECT from lists of select columns, WHERE and HAVING conditions, and GROUP BY
 * and ORDER BY columns. The Add methods fill those lists and set a condition's connective when it
 * is not the first in its list. BuildQuery joins the clauses in SQL order, and BuildParameters
 * hands the WHERE then HAVING parameters to the command. With no select columns the query selects
 * "*".
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace OBVITIX.Database.TableCommand
{
	public class TableSelectCommand : TableCommand
	{
		public string TableName;
		/// <summary>
		/// The constructors do not initialise this field, so it starts as null, and StringBuilder
		/// appends nothing for a null string.
		/// </summary>
		public string Modifier;
		public List<TableCommandColumn> SelectColumns;
		public List<TableCommandCondition> Where;
		public List<TableCommandColumn> OrderBy;
		public List<TableCommandColumn> GroupBy;
		public List<TableCommandCondition> Having;

		public TableSelectCommand()
		{
			this.TableName = "";
			this.SelectColumns = new List<TableCommandColumn>();
			this.Where = new List<TableCommandCondition>();
			this.GroupBy = new List<TableCommandColumn>();
			this.OrderBy = new List<TableCommandColumn>();
			this.Having = new List<TableCommandCondition>();
			this.Command = new Command();
		}

		public TableSelectCommand( string tableName )
		{
			this.TableName = tableName;
			this.SelectColumns = new List<TableCommandColumn>();
			this.Where = new List<TableCommandCondition>();
			this.GroupBy = new List<TableCommandColumn>();
			this.OrderBy = new List<TableCommandColumn>();
			this.Having = new List<TableCommandCondition>();
			this.Command = new Command();
		}

		public TableSelectCommand( string tableName, string alias )
		{
			// The alias is appended after a space, so TableName becomes e.g. "orders o" and is
			// inserted as-is after FROM.
			this.TableName = tableName + " " + alias;
			this.SelectColumns = new List<TableCommandColumn>();
			this.Where = new List<TableCommandCondition>();
			this.GroupBy = new List<TableCommandColumn>();
			this.OrderBy = new List<TableCommandColumn>();
			this.Having = new List<TableCommandCondition>();
			this.Command = new Command();
		}

		public void AddSelect( TableCommandColumn column )
		{
			SelectColumns.Add( column );
		}

		public void AddSelect( OBVITIX.FieldProperties.FieldProperty property )
		{
			TableCommandColumn c = new TableCommandColumn();
			c.TableName = property.TableName;
			c.ColumnName = property.FieldName;
			SelectColumns.Add( c );
		}

		public void AddSelect( OBVITIX.FieldProperties.FieldProperty property , string expr )
		{
			TableCommandColumn c = new TableCommandColumn();
			c.TableName = property.TableName;
			c.ColumnName = property.FieldName;
			c.Expression = expr;
			SelectColumns.Add( c );
		}

		public void AddWhere( TableCommandCondition condition )
		{
			// The first condition keeps whatever ConditionOperator it already has (StringCondition
			// sets ""), so BuildWhere prints a connective before it only if the caller set one.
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
			// Conditions are joined as plain text with no added parentheses, so "a AND b OR c"
			// follows SQL precedence.
			if (Where.Count > 0)
				condition.ConditionOperator = "OR";

			Where.Add( condition );
		}

		public void AddOrderBy( OBVITIX.FieldProperties.FieldProperty property )
		{
			TableCommandColumn c = new TableCommandColumn();
			c.TableName = property.TableName;
			c.ColumnName = property.FieldName;
			// At this point Expression is empty, so FullName yields "table.column" and the stored
			// expression becomes e.g. "t.name  ASC". Later FullName calls return that whole text.
			c.Expression = c.FullName() + "  ASC";

			OrderBy.Add( c );
		}

		public void AddOrderBy( OBVITIX.FieldProperties.FieldProperty property , string direction )
		{
			TableCommandColumn c = new TableCommandColumn();
			c.TableName = property.TableName;
			c.ColumnName = property.FieldName;
			c.Expression = c.FullName() + " " + direction;

			OrderBy.Add( c );
		}

		public void AddGroupBy( OBVITIX.FieldProperties.FieldProperty property )
		{
			TableCommandColumn c = new TableCommandColumn();
			c.TableName = property.TableName;
			c.ColumnName = property.FieldName;
			GroupBy.Add( c );
		}

		public void AddHaving( TableCommandCondition condition )
		{
			if (Having.Count > 0)
				condition.ConditionOperator = "AND";

			Having.Add( condition );
		}

		public void AddHavingAnd( TableCommandCondition condition )
		{
			if (Having.Count > 0)
				condition.ConditionOperator = "AND";

			Having.Add( condition );
		}

		public void AddHavingOr( TableCommandCondition condition )
		{
			if (Having.Count > 0)
				condition.ConditionOperator = "OR";

			Having.Add( condition );
		}

		public override void BuildParameters()
		{
			/* 
			 * In select command, the only parameters are in where
			 * and having, so only process those parts
			 */
			List<TableCommandCondition> conditions = new List<TableCommandCondition>( Where );
			// WHERE parameters come first and HAVING parameters second, matching the order in
			// which their texts appear in the query.
			conditions.AddRange( Having );
			for (int i = 0 ; i < conditions.Count ; i++)
			{
				TableCommandCondition cond = conditions[i];
				List<Parameter> cols = cond.GetParameters();
				for (int j = 0 ; j < cols.Count ; j++)
				{
					Parameter col = cols[j];

					// A new Parameter built from each condition parameter is added to the command,
					// not the condition's own object.
					Parameter param = new Parameter( col );

					this.Command.Parameters.Add( param );
				}
			}
		}

		public override void BuildQuery()
		{
			StringBuilder builder = new StringBuilder();

			builder.Append( "SELECT " );

			// Unlike the paged version, no space follows the modifier; the newline appended next
			// separates it from the column list.
			if (this.Modifier != "")
			{
				builder.Append( Modifier );
			}

			builder.Append( Environment.NewLine );

			if (SelectColumns.Count == 0)
			{
				builder.Append( "*" );
			}
			else
			{
				builder.Append( BuildSelectList() );
			}

			builder.Append( string.Format( " FROM {0} " , TableName ) );

			if (Where.Count > 0)
			{
				builder.Append( " WHERE " );

				builder.Append( BuildWhere() );

			}

			if (GroupBy.Count > 0)
			{
				// " GROUP BY" has no trailing space because each term from BuildGroupBy starts
				// with one.
				builder.Append( " GROUP BY" );

				builder.Append( BuildGroupBy() );
			}
			
			if (Having.Count > 0)
			{
				builder.Append( " HAVING " );

				builder.Append( BuildHaving() );
			}

			if (OrderBy.Count > 0)
			{
				builder.Append( " ORDER BY " );

				builder.Append( BuildOrderBy() );
			}
			this.Command.Text = builder.ToString();
		}

		public string BuildSelectList()
		{
			StringBuilder builder = new StringBuilder();
			for (int i = 0 ; i < SelectColumns.Count ; i++)
			{
				if (i > 0) builder.Append( "," );
				TableCommandColumn col = SelectColumns[i];
				// Example: column orders.qty yields " orders.qty AS orders__qty ", and a column
				// with an Expression yields " expr AS table__column ".
				builder.Append( string.Format( " {0} AS {1} " , col.FullName() , col.Alias() ) );
				builder.Append( Environment.NewLine );
			}
			return builder.ToString();
		}

		public string BuildWhere()
		{
			StringBuilder builder = new StringBuilder();
			for (int i = 0 ; i < Where.Count ; i++)
			{
				TableCommandCondition cond = Where[i];
				// A connective is printed for any condition whose operator is non-empty, including
				// the first.
				if (!String.IsNullOrEmpty( cond.ConditionOperator ))
					builder.Append( " " + cond.ConditionOperator + " " );
				builder.Append( " " + cond.BuildCondition() + Environment.NewLine );
			}
			return builder.ToString();
		}

		public string BuildOrderBy()
		{
			StringBuilder builder = new StringBuilder();
			for (int i = 0 ; i < OrderBy.Count ; i++)
			{
				if (i > 0) builder.Append( "," );
				TableCommandColumn col = OrderBy[i];
				// Each term is FullName, which for AddOrderBy columns already contains the
				// direction.
				builder.Append( " " + col.FullName() + Environment.NewLine );
			}
			return builder.ToString();
		}

		public string BuildGroupBy()
		{
			StringBuilder builder = new StringBuilder();
			for (int i = 0 ; i < GroupBy.Count ; i++)
			{
				if (i > 0) builder.Append( "," );

				TableCommandColumn col = GroupBy[i];
				builder.Append( " " + col.FullName() + Environment.NewLine );
			}
			return builder.ToString();
		}

		public string BuildHaving()
		{
			StringBuilder builder = new StringBuilder();
			for (int i = 0 ; i < Having.Count ; i++)
			{
				TableCommandCondition cond = Having[i];
				// Unlike BuildWhere, the connective of the first HAVING condition is never
				// printed.
				if (i > 0 && !String.IsNullOrEmpty( cond.ConditionOperator ))
					builder.Append( " " + cond.ConditionOperator + " " );
				builder.Append( " " + cond.BuildCondition() + Environment.NewLine );
			}
			return builder.ToString();
		}
	}
}
