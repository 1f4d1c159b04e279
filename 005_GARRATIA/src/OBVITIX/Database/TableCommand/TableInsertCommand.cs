/*
 * Builds a parameterized INSERT for one table. Each AddInsert(FieldProperty, value) records a
 * column name in double quotes, the placeholder "@" plus the field name, and a Parameter carrying
 * the value with the field's type and sizes. BuildQuery writes into Command.Text the column names
 * and then the placeholders, in the same list order and one per line. BuildParameters copies every
 * column's and every condition's parameters onto Command. Conditions take an AND or OR operator
 * from the second one on.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
using System.Text;
using OBVITIX.FieldProperties;
using OBVITIX.Database.Conditions;

namespace OBVITIX.Database.TableCommand
{
	public class TableInsertCommand : TableCommand
	{
		public string TableName;
		public List<TableCommandColumn> InsertColumns;
		public List<TableCommandCondition> Where;

		public TableInsertCommand(string tableName)
		{
			this.TableName = tableName;
			this.InsertColumns = new List<TableCommandColumn>();
			this.Where = new List<TableCommandCondition>();
			this.Command = new Command();
		}

		#region BUILD SQL

		public void AddInsert(FieldProperty property, Object value)
		{
			TableCommandColumn col = new TableCommandColumn();
			col.TableName = property.TableName;
			// The column name is wrapped in double quotes while the placeholder uses the bare
			// name, so field id gives column "id" in quotes and placeholder @id.
			col.ColumnName = "\"" + property.FieldName + "\"";
			col.Expression = "@" + property.FieldName;
			Parameter p = new Parameter(col.Expression, property.SqlType(), value);
			p.Length = property.Length;
			p.Precision = property.Precision;
			p.Scale = property.Scale;
			col.AddParameter(p);
			this.InsertColumns.Add(col);
		}

		public void AddInsert(TableCommandColumn c)
		{
			this.InsertColumns.Add(c);
		}

		public void AddWhere(TableCommandCondition condition)
		{
			// The first condition keeps whatever operator it already has, and each later one gets
			// AND; AddWhere and AddWhereAnd behave the same.
			if (this.Where.Count > 0) condition.ConditionOperator = "AND";
			this.Where.Add(condition);
		}

		public void AddWhereAnd(TableCommandCondition condition)
		{
			if (this.Where.Count > 0) condition.ConditionOperator = "AND";
			this.Where.Add(condition);
		}

		public void AddWhereOr(TableCommandCondition condition)
		{
			if (this.Where.Count > 0) condition.ConditionOperator = "OR";
			this.Where.Add(condition);
		}

		public override void BuildQuery()
		{
			StringBuilder queryString = new StringBuilder();

			// With fields id and name this yields INSERT INTO t ( "id" , "name" ) VALUES ( @id ,
			// @name ) spread over several lines, with values in the same order as the columns.
			queryString.Append("INSERT INTO " + TableName + " ( " + Environment.NewLine);
			int col_count = 0;
			for (int i = 0; i < InsertColumns.Count; i++)
			{
				TableCommandColumn Col = this.InsertColumns[i];

				if (col_count > 0) queryString.Append(",");
				queryString.Append(" " + Col.ColumnName + Environment.NewLine);
				col_count++;
			}

			queryString.Append(" ) VALUES ( " + Environment.NewLine);
			col_count = 0;
			for (int i = 0; i < InsertColumns.Count; i++)
			{
				TableCommandColumn Col = this.InsertColumns[i];
				if (col_count > 0) queryString.Append(",");

				// A column added through AddInsert(TableCommandColumn) with an empty Expression
				// falls back to "@" plus its ColumnName.
				if (Col.Expression != "")
				{
					queryString.Append(" " + Col.Expression + Environment.NewLine);
				}
				else
				{
					queryString.Append(" @" + Col.ColumnName + Environment.NewLine);
				}
				col_count++;
			}

			queryString.Append(" ) " + Environment.NewLine);

			this.Command.Text = queryString.ToString();
		}
		#endregion

		public override void BuildParameters()
		{
			if (this.Command == null) BuildCommand();
			int param_count = 0;
			for (int i = 0; i < InsertColumns.Count; i++)
			{
				TableCommandColumn Col = this.InsertColumns[i];
				
				// set params
				List<Parameter> parameters = Col.Parameters;
				for (int j = 0; j < parameters.Count; j++)
				{
					Parameter p = parameters[j];
					
					// Each parameter is copied, so Command holds its own Parameter instances
					// separate from the column's.
					Parameter np = new Parameter(p);
					
					this.Command.SetParameter(np);
				}
				param_count++;
			}

			// Condition parameters are added after all column parameters.
			for (int i = 0; i < this.Where.Count; i++)
			{
				TableCommandCondition condition = this.Where[i];

				// set params
				List<Parameter> parameters = condition.GetParameters();
				for (int j = 0; j < parameters.Count; j++)
				{
					Parameter p = parameters[j];
					Parameter np = new Parameter(p);

					this.Command.SetParameter(np);
				}
			}
		}
	}
}
