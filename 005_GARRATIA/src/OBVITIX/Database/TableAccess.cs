/*
 * Generic table access that builds INSERT, UPDATE, DELETE, COUNT and SELECT commands for one table
 * from TTableProperty's field metadata, runs them on a Connection, and maps result rows into
 * TTableRow objects. Each public operation calls a matching Build method, which can also be called
 * alone to get the command without running it. Row-based update, delete, exists and get find the
 * row through its primary-key fields, reading values from the row by field name; condition-based
 * overloads use the given TableCommandCondition instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using OBVITIX.Models;
using OBVITIX.Database.TableCommand;
using OBVITIX.FieldProperties;

namespace OBVITIX.Database
{
	[Obsolete("DataSourceクラスを使ってください")]
	public class TableAccess<TTableRow, TTableProperty>
		where TTableRow : IEntity, new()
		where TTableProperty : IEntityProperty, new()
	{
		protected Connection connection;
		protected TTableProperty property;

		protected TableAccess()
		{
			// The protected default constructor uses the connection registered as "default".
			this.connection = ConnectionFactory.GetConnectionByName("default");
			this.property = new TTableProperty ();
		}

		public TableAccess(Connection db)
		{
			this.connection = db;
			this.property = new TTableProperty ();
		}

		public TableAccess(Connection db,TTableProperty property)
		{
			this.connection = db;
			this.property = property;
		}
		
		public int Insert(TTableRow data)
		{
			TableInsertCommand command = this.BuildInsertCommand(data);

			// Returns the affected row count reported by ExecuteUpdate.
			int rowCount = this.connection.ExecuteUpdate(command.GetCommand());


			return rowCount;
		}
		public int Update(TTableRow data)
		{
			TableUpdateCommand command = this.BuildUpdateCommand(data);

			int rowCount = this.connection.ExecuteUpdate(command.GetCommand());

			return rowCount;
		}
		public int Update(TTableRow data, TableCommandCondition condition)
		{
			TableUpdateCommand command = this.BuildUpdateCommand(data, condition);

			int rowCount = this.connection.ExecuteUpdate(command.GetCommand());

			return rowCount;
		}
		public int Delete(TTableRow data)
		{
			TableDeleteCommand command = this.BuildDeleteCommand(data);

			int rowCount = this.connection.ExecuteUpdate(command.GetCommand());
			return rowCount;
		}
		public int Delete(TableCommandCondition condition)
		{
			TableDeleteCommand command = this.BuildDeleteCommand(condition);

			int rowCount = this.connection.ExecuteUpdate(command.GetCommand());
			return rowCount;
		}



		public bool Exists(TTableRow data)
		{
			TableSelectCommand command = this.BuildExistsCommand(data);

			DataSet ds = this.connection.ExecuteQuery(command.GetCommand());

			// An unboxing cast, which throws unless the scalar is a boxed Int32.
			int cnt = (int)this.connection.ExecuteScalar(command.GetCommand());
			return cnt > 0;

		}

		public int Count(TableCommandCondition condition)
		{
			TableSelectCommand command = this.BuildCountCommand(condition);

			DataSet ds = this.connection.ExecuteQuery(command.GetCommand());

			return (int)this.connection.ExecuteScalar(command.GetCommand());
		}

		public TTableRow Get(TTableRow condition)
		{
			TableSelectCommand command = this.BuildSelectCommand(condition);

			DataSet ds = this.connection.ExecuteQuery(command.GetCommand());

			// Returns default(TTableRow), which is null for reference types, when no row matches;
			// only the first row is mapped.
			TTableRow row = default(TTableRow);
			if (ds.Tables[0].Rows.Count > 0)
			{
				row = new TTableRow();
				// Map receives the table's entity name as its alias argument.
				row.Map(ds.Tables[0].Rows[0],this.property.EntityName);
			}

			return row;
		}

		public List<TTableRow> GetList(TableCommandCondition condition, List<TableCommandColumn> order)
		{
			TableSelectCommand command = this.BuildSelectCommand(condition, order);

			var ds = this.connection.ExecuteQuery(command.GetCommand());

			var items = new List<TTableRow> ();
			if (ds.Tables[0].Rows.Count > 0)
			{
				TTableRow row;
				foreach (DataRow rowData in ds.Tables[0].Rows)
				{
					row = new TTableRow();
					row.Map(rowData,this.property.EntityName);
					items.Add(row);
				}
			}
			return items;
		}

		public List<TTableRow> Pagenate(
			TableCommandCondition condition, List<TableCommandColumn> order,
			int offset, int limit
		)
		{
			// The page is clamped against the total count first: an offset beyond the count
			// returns an empty list, and for count 10, offset 8 and limit 5, 8 + 5 exceeds 10, so
			// limit becomes 10 - 8 + 1 = 3.
			int count = this.Count(condition);
			if (offset > count) return new List<TTableRow> ();
			if (offset + limit > count) limit = count - offset + 1;

			PagedSelectCommand command = this.BuildPagedSelectCommand(condition, order, offset, limit);

			var ds = this.connection.ExecuteQuery(command.GetCommand());

			var items = new List<TTableRow> ();
			if (ds.Tables[0].Rows.Count > 0)
			{
				TTableRow row;
				foreach (DataRow rowData in ds.Tables[0].Rows)
				{
					row = new TTableRow();
					row.Map(rowData,this.property.EntityName);
					items.Add(row);
				}
			}
			return items;
		}


		public TableInsertCommand BuildInsertCommand(TTableRow row)
		{
			// Only fields marked DoUpdate are inserted; the others are omitted.
			TableInsertCommand command = new TableInsertCommand(this.property.EntityName);
			foreach (var column in this.property.Fields())
			{
				if (column.DoUpdate)
				{
					command.AddInsert(column, row.GetValue(column.FieldName));
				}
			}
			return command;
		}
		public TableUpdateCommand BuildUpdateCommand(TTableRow row)
		{
			// Each DoUpdate field goes into SET, and each primary-key field goes into WHERE,
			// compared with = through a parameter named @PK_ plus the field name; a key field that
			// is also DoUpdate appears in both.
			TableUpdateCommand command = new TableUpdateCommand(this.property.EntityName);
			foreach (var column in this.property.Fields())
			{
				if (column.DoUpdate)
				{
					command.AddUpdate(column, row.GetValue(column.FieldName));
				}
				if (column.IsPrimaryKey)
				{
					command.AddWhere(new ColumnValueCondition(column, "@PK_" + column.FieldName, row.GetValue(column.FieldName), "="));
				}
			}

			return command;
		}
		public TableUpdateCommand BuildUpdateCommand(TTableRow row,TableCommandCondition condition)
		{
			// WHERE comes only from condition; primary keys are not added here.
			TableUpdateCommand command = new TableUpdateCommand(this.property.EntityName);
			foreach (var column in this.property.Fields())
			{
				if (column.DoUpdate)
				{
					command.AddUpdate(column, row.GetValue(column.FieldName));
				}
			}

			command.AddWhere(condition);
			return command;
		}
		public TableDeleteCommand BuildDeleteCommand(TableCommandCondition condition)
		{
			TableDeleteCommand command = new TableDeleteCommand(this.property.EntityName);
			command.AddWhere(condition);
			return command;
		}
		public TableDeleteCommand BuildDeleteCommand(TTableRow row)
		{
			// Adds one equality condition per primary-key field, using values from the row.
			TableDeleteCommand command = new TableDeleteCommand(this.property.EntityName);
			foreach (var column in this.property.PrimaryKeys())
			{
				command.AddWhere(new ColumnValueCondition(column, "@PK_" + column.FieldName, row.GetValue(column.FieldName), "="));
			}

			return command;
		}

		public TableSelectCommand BuildExistsCommand(TTableRow row)
		{
			TableSelectCommand command = new TableSelectCommand(this.property.EntityName);
			// Selects COUNT(*) under the column name CNT, filtered by the row's primary keys.
			command.AddSelect(new TableCommandColumn("CNT", "COUNT(*)"));

			foreach (var column in this.property.PrimaryKeys())
			{
				command.AddWhere(new ColumnValueCondition(column, "@PK_" + column.FieldName, row.GetValue(column.FieldName), "="));
			}
			return command;
		}

		public TableSelectCommand BuildSelectCommand(TTableRow row)
		{
			// Selects every field but filters on the primary keys only.
			TableSelectCommand command = new TableSelectCommand(this.property.EntityName);
			foreach (var column in this.property.Fields())
			{
				command.AddSelect(column);
				if (column.IsPrimaryKey)
				{
					command.AddWhere(new ColumnValueCondition(column, "@PK_" + column.FieldName, row.GetValue(column.FieldName), "="));
				}
			}

			return command;
		}
		public TableSelectCommand BuildSelectCommand(TableCommandCondition condition, List<TableCommandColumn> order)
		{
			TableSelectCommand command = new TableSelectCommand(this.property.EntityName);
			foreach (var column in this.property.Fields())
			{
				command.AddSelect(column);
			}

			// A null condition adds no filter, and a null order list adds no ordering.
			if(condition != null)
				command.AddWhere(condition);
			
			if(order != null)
				command.OrderBy.AddRange(order);

			return command;
		}

		public PagedSelectCommand BuildPagedSelectCommand(
			TableCommandCondition condition, List<TableCommandColumn> order,
			int offset, int limit
		)
		{
			// Offset and Limit are passed through unchanged; rendering them is left to
			// PagedSelectCommand.
			PagedSelectCommand command = new PagedSelectCommand(this.property.EntityName);
			command.Offset = offset;
			command.Limit = limit;

			foreach (var column in this.property.Fields())
			{
				command.AddSelect(column);
			}

			if (condition != null)
				command.AddWhere(condition);

			if (order != null)
				command.OrderBy.AddRange(order);

			return command;
		}

		public TableSelectCommand BuildCountCommand(TableCommandCondition condition)
		{
			TableSelectCommand command = new TableSelectCommand(this.property.EntityName);
			command.AddSelect(new TableCommandColumn("CNT", "COUNT(*)"));

			if (condition != null)
				command.AddWhere(condition);

			return command;
		}

		public string GetSelectListString(string tableAlias, string columnAliasPrefix)
		{
			// With alias t, prefix p and fields A and B, the lines are ", t.A AS pA" and ", t.B AS
			// pB"; Substring(1) drops only the first comma, so the result starts with a space.
			// With no fields the string is empty and Substring(1) throws
			// ArgumentOutOfRangeException.
			StringBuilder buf = new StringBuilder();

			foreach (var column in this.property.Fields())
			{
				buf.AppendLine(", " + tableAlias + "." + column.FieldName + " AS " + columnAliasPrefix + column.FieldName);
			}

			return buf.ToString().Substring(1);
		}

	}
}
