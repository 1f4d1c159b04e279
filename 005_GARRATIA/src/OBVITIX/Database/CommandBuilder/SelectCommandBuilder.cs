/*
 * Assembles a SELECT statement through chained calls that each return the builder. The from and
 * join calls fill joinBuilder and record every table or alias in fromTables. The select calls fill
 * a comma-separated column list, and distinct and option collect keywords that go right after
 * SELECT. Filter, grouping, ordering and paging calls are handed to the inherited criteria object.
 * buildQuery stitches these pieces into query, choosing TOP, LIMIT or a ROW_NUMBER wrapper by what
 * the connection reports it supports. Join conditions add their parameters to the shared
 * parameters list in call order, so the order of join calls fixes the parameter order.
 */
using System;
using System.Text;
using System.Collections.Generic;
using OBVITIX.FieldProperties;
using OBVITIX.Models;
using OBVITIX.Database;
using OBVITIX.Database.Expressions;

namespace OBVITIX.Database.CommandBuilder {
	public class SelectCommandBuilder : CommandBuilderBase {
		/// <summary>
		/// Keyword appended by distinct() to the option text written right after SELECT.
		/// </summary>
		public const string OPTION_DISTINCT = "distinct";

		/// <summary>
		/// Holds the FROM clause body: the first table with no prefix, then each join as " INNER
		/// JOIN t a ON ..." and the like.
		/// </summary>
		private StringBuilder		joinBuilder;
		private StringBuilder		selectListBuilder;
		/// <summary>
		/// Space-separated option text, empty until distinct or option is called.
		/// </summary>
		private string				selectOptions;
		/// <summary>
		/// Names used for the default "t.*" select list: the alias when one was given, else the
		/// table text as passed.
		/// </summary>
		private List<string>		fromTables;

		public SelectCommandBuilder()
			: base() {
			// A connection must be set before any EntityProperty or FieldProperty overload runs,
			// since those quote names through it.
			connection = ConnectionFactory.GetConnectionByName(new string[] { "default" });
			joinBuilder = new StringBuilder();
			selectListBuilder = new StringBuilder();
			selectOptions = "";
			fromTables = new List<string>();
		}

		public SelectCommandBuilder(Connection connection) : base() { 
			this.connection = connection;
			this.joinBuilder = new StringBuilder();
			this.selectListBuilder = new StringBuilder();
			this.selectOptions = "";
			this.fromTables = new List<string>();
		}


		#region FROM JOIN distinct top
		/// <summary>
		/// The from calls pass an empty join type, so the table text is written with no keyword
		/// before it.
		/// </summary>
		public SelectCommandBuilder from(string tableName) {
			joinInternal("", tableName, "");
			return this;
		}

		public SelectCommandBuilder from(string tableName, string alias) {
			joinInternal("", tableName, alias);
			return this;
		}

		public SelectCommandBuilder from(EntityProperty tableProperty) {
			// EntityProperty overloads build the table name from catalog, schema and entity name
			// through the connection's quoting. They use the property's own Alias unless one is
			// passed.
			joinInternal("", connection.QuoteTableName(tableProperty.Catalog, tableProperty.Schema, tableProperty.EntityName), tableProperty.Alias);
			return this;
		}

		public SelectCommandBuilder from(EntityProperty tableProperty, string alias) {
			joinInternal("", connection.QuoteTableName(tableProperty.Catalog, tableProperty.Schema, tableProperty.EntityName), alias);
			return this;
		}

		/// <summary>
		/// join maps to INNER JOIN; when no conditions are passed, no ON clause is written.
		/// </summary>
		public SelectCommandBuilder join(string tableName, params Expression[] conditions) {
			joinInternal("INNER JOIN", tableName, "", conditions);
			return this;
		}

		public SelectCommandBuilder join(string tableName, string alias, params Expression[] conditions) {
			joinInternal("INNER JOIN", tableName, alias, conditions);
			return this;
		}

		public SelectCommandBuilder joinLeft(string tableName, params Expression[] conditions) {
			joinInternal("LEFT JOIN", tableName, "", conditions);
			return this;
		}

		public SelectCommandBuilder joinLeft(string tableName, string alias, params Expression[] conditions) {
			joinInternal("LEFT JOIN", tableName, alias, conditions);
			return this;
		}

		public SelectCommandBuilder joinRight(string tableName, params Expression[] conditions) {
			joinInternal("RIGHT JOIN", tableName, "", conditions);
			return this;
		}

		public SelectCommandBuilder joinRight(string tableName, string alias, params Expression[] conditions) {
			joinInternal("RIGHT JOIN", tableName, alias, conditions);
			return this;
		}

		public SelectCommandBuilder join(EntityProperty tableProperty, params Expression[] conditions) {
			joinInternal("INNER JOIN", connection.QuoteTableName(tableProperty.Catalog, tableProperty.Schema, tableProperty.EntityName), tableProperty.Alias, conditions);
			return this;
		}

		public SelectCommandBuilder join(EntityProperty tableProperty, string alias, params Expression[] conditions) {
			joinInternal("INNER JOIN", connection.QuoteTableName(tableProperty.Catalog, tableProperty.Schema, tableProperty.EntityName), alias, conditions);
			return this;
		}

		public SelectCommandBuilder joinLeft(EntityProperty tableProperty, params Expression[] conditions) {
			joinInternal("LEFT JOIN", connection.QuoteTableName(tableProperty.Catalog, tableProperty.Schema, tableProperty.EntityName), tableProperty.Alias, conditions);
			return this;
		}
		public SelectCommandBuilder joinLeft(EntityProperty tableProperty, string alias, params Expression[] conditions) {
			joinInternal("LEFT JOIN", connection.QuoteTableName(tableProperty.Catalog, tableProperty.Schema, tableProperty.EntityName), alias, conditions);
			return this;
		}
		public SelectCommandBuilder joinRight(EntityProperty tableProperty, params Expression[] conditions) {
			joinInternal("RIGHT JOIN", connection.QuoteTableName(tableProperty.Catalog, tableProperty.Schema, tableProperty.EntityName), tableProperty.Alias, conditions);
			return this;
		}
		public SelectCommandBuilder joinRight(EntityProperty tableProperty, string alias, params Expression[] conditions) {
			joinInternal("RIGHT JOIN", connection.QuoteTableName(tableProperty.Catalog, tableProperty.Schema, tableProperty.EntityName), alias, conditions);
			return this;
		}

		/// <summary>
		/// Appends one table to the FROM text. For example, joinLeft("orders", "o", c1, c2) adds "
		/// LEFT JOIN orders o ON &lt;c1&gt; AND &lt;c2&gt;" and records "o" in fromTables.
		/// </summary>
		private void joinInternal(string joinType, string tableName, string alias, params Expression[] conditions) {
			if (joinType != "")
			{
				joinBuilder.Append(" ");
				joinBuilder.Append(joinType + " ");
			}
			joinBuilder.Append(tableName);

			if (alias != "")
			{
				joinBuilder.Append(" " + alias);
				// The alias, not the table, goes into fromTables so that the default "o.*" matches
				// how the table is named in the query.
				fromTables.Add(alias);
			}
			else
			{
				fromTables.Add(tableName);
			}
			
			// add join conditions
			if (conditions != null)
			{
				// An empty params array, as when the caller passes no conditions, skips the ON
				// keyword altogether.
				if (conditions.Length > 0)
				{
					joinBuilder.Append(" ON ");
					int j = 0;
					foreach (Expression cond in conditions)
					{
						// Each condition is built before its text and parameters are read.
						cond.buildExpression();
						if (j > 0) joinBuilder.Append(" AND ");
						joinBuilder.Append(cond.getExpression());
						// Parameters join the shared list in the same order as their conditions
						// appear in the SQL.
						parameters.AddRange(cond.getParameters());
						j++;
					}
				}
			}
		}

		public SelectCommandBuilder distinct() {
			// Options are separated by one space, so distinct() followed by option("x") gives
			// "distinct x".
			if (selectOptions.Length > 0) selectOptions += " ";
			selectOptions += OPTION_DISTINCT;
			return this;
		}

		public SelectCommandBuilder option(string option) {
			if (selectOptions.Length > 0) selectOptions += " ";
			selectOptions += option;
			return this;
		}

		#endregion

		#region SELECT

		public SelectCommandBuilder select(string column) {
			selectInternal(column, "");
			return this;
		}

		public SelectCommandBuilder select(IEnumerable<string> columns) {
			foreach (string s in columns) {
				selectInternal(s, "");
			}
			return this;
		}

		public SelectCommandBuilder select(string column, string alias) {
			// Only the alias is quoted here; the column text is used as given.
			selectInternal(column, connection.QuoteIdentifier(alias));
			return this;
		}

		public SelectCommandBuilder select(FieldProperty column) {
			// The column is qualified and quoted by the connection as table plus field, and
			// aliased with the property's Alias().
			selectInternal(connection.QuoteColumnName(column.TableName, column.FieldName), 
							connection.QuoteIdentifier(column.Alias()));
			return this;
		}

		public SelectCommandBuilder select(FieldProperty column, string alias) {
			selectInternal(connection.QuoteColumnName(column.TableName, column.FieldName),
							connection.QuoteIdentifier(alias));
			return this;
		}

		public SelectCommandBuilder select(IEnumerable<FieldProperty> columns) {
			foreach (FieldProperty p in columns) {
				selectInternal(connection.QuoteColumnName(p.TableName, p.FieldName),
							connection.QuoteIdentifier(p.Alias()));
			}
			return this;
		}

		/// <summary>
		/// Adds one entry, comma-separated with no space, so two calls give text like "a,b AS x".
		/// </summary>
		private void selectInternal(string column, string alias) {
			if(selectListBuilder.Length > 0) selectListBuilder.Append(",");
			selectListBuilder.Append(column);
			if (alias != "") {
				selectListBuilder.Append(" AS " + alias);
			}
		}

		#endregion

		#region WHERE GROUPBY HAVING ORDERBY LIMIT OFFSET
		/// <summary>
		/// Filter, grouping and ordering calls are stored on criteria and only turned into text by
		/// buildQuery.
		/// </summary>
		public SelectCommandBuilder where(Expression cond) {
			criteria.where(cond);
			return this;
		}

		public SelectCommandBuilder whereAnd(Expression cond) {
			criteria.whereAnd(cond);
			return this;
		}

		public SelectCommandBuilder whereOr(Expression cond) {
			criteria.whereOr(cond);
			return this;
		}

		public SelectCommandBuilder having(Expression cond) {
			criteria.having(cond);
			return this;
		}

		public SelectCommandBuilder havingAnd(Expression cond) {
			criteria.havingAnd(cond);
			return this;
		}

		public SelectCommandBuilder havingOr(Expression cond) {
			criteria.havingOr(cond);
			return this;
		}

		public SelectCommandBuilder groupBy(string column) {
			criteria.groupBy(column);
			return this;
		}

		public SelectCommandBuilder groupBy(FieldProperty column) {
			criteria.groupBy(connection.QuoteColumnName(column.TableName, column.FieldName));
			return this;
		}

		public SelectCommandBuilder orderBy(string column) {
			// The direction defaults to ASC when none is given.
			criteria.AddOrderBy(column, "ASC");
			return this;
		}

		public SelectCommandBuilder orderBy(string column, string direction) {
			criteria.AddOrderBy(column, direction);
			return this;
		}

		public SelectCommandBuilder orderBy(FieldProperty column) {
			criteria.AddOrderBy(connection.QuoteColumnName(column.TableName, column.FieldName), "ASC");
			return this;
		}

		public SelectCommandBuilder orderBy(FieldProperty column, string direction) {
			criteria.AddOrderBy(connection.QuoteColumnName(column.TableName, column.FieldName), direction);
			return this;
		}

		/// <summary>
		/// limit and offset only take effect in buildQuery, where limit &gt; 0 turns on TOP, LIMIT
		/// or row-number paging.
		/// </summary>
		public SelectCommandBuilder limit(int n) {
			criteria.limit = n;
			return this;
		}

		public SelectCommandBuilder offset(int n) {
			criteria.offset = n;
			return this;
		}

		#endregion

		public override void buildQuery() {
			// Row-number paging is chosen when offset >= 0 and limit > 0.
			bool useRowNum = false;

			if (criteria.offset >= 0 && criteria.limit > 0)
			{
				useRowNum = true;
			}

			// With offset 20 and limit 10, row_start is 21 and row_end is 30.
			int row_start = criteria.offset + 1;
			int row_end = criteria.offset + criteria.limit;
			string tmpl;

			StringBuilder selectBuilder = new StringBuilder();

			// SELECT
			selectBuilder.Append("SELECT");
			if (!string.IsNullOrEmpty(selectOptions)) {
				selectBuilder.Append(" ");
				selectBuilder.Append(selectOptions);
			}

			// TOP
			if (connection.supportsTop())
			{
				// On TOP connections with paging on, a ROW_NUMBER column is put in front of the
				// select list; without paging, "TOP limit" is used instead.
				if (criteria.limit > 0)
				{
					if (useRowNum)
					{
						// The trailing ", " joins the row-number column to the select list that
						// follows. OVER(ORDER BY ...) takes the order-by text, so paging on such a
						// connection needs an orderBy call.
						selectBuilder.Append(string.Format(" ROW_NUMBER() OVER(ORDER BY {0}) AS ___rownum, ", criteria.orderByExpression));
					}
					else
					{
						selectBuilder.Append(" TOP " + criteria.limit.ToString());
					}
				}
			}

			selectBuilder.Append(" ");

			// With no select calls, each entry of fromTables becomes "t.*", for example "u.*,o.*".
			// This text is written into selectListBuilder itself, so later buildQuery calls reuse
			// it.
			if (selectListBuilder.Length == 0) {
				// SELECT ALL COLUMNS BY DEFAULT
				foreach(string t in fromTables) {
					if (selectListBuilder.Length > 0) {
						selectListBuilder.Append(",");
					}
					selectListBuilder.Append(t + ".*");
				}
			}
			selectBuilder.Append(selectListBuilder.ToString());
			selectBuilder.Append(" FROM ");
			selectBuilder.Append(joinBuilder.ToString());
			// Each clause is emitted only when criteria holds non-empty text for it.
			if (criteria.whereExpression != "") {
				selectBuilder.Append(" WHERE ");
				selectBuilder.Append(criteria.whereExpression);
			}
			if (criteria.groupByExpression != "") {
				selectBuilder.Append(" GROUP BY ");
				selectBuilder.Append(criteria.groupByExpression);
			}
			if (criteria.havingExpression != "") {
				selectBuilder.Append(" HAVING ");
				selectBuilder.Append(criteria.havingExpression);
			}
			if (criteria.orderByExpression != "")
			{
				// On the row-number path the inner ORDER BY is left out, and the ordering is
				// carried by OVER(...) and the outer query.
				if (connection.supportsTop() && useRowNum)
				{
				}
				else
				{
					selectBuilder.Append(" ORDER BY ");
					selectBuilder.Append(criteria.orderByExpression);
				}
			}
			// LIMIT connections write "LIMIT offset,limit" when paging, for example "LIMIT 20,10",
			// and otherwise "LIMIT limit".
			if (connection.supportsLimit())
			{
				if (criteria.limit > 0)
				{
					if (useRowNum)
					{
						selectBuilder.Append(" LIMIT " + criteria.offset.ToString() + "," + criteria.limit.ToString());
					}
					else
					{
						selectBuilder.Append(" LIMIT " + criteria.limit.ToString());
					}
				}
			}

			// Wraps the inner query as a derived table named ordered and keeps the rows whose
			// ___rownum is between row_start and row_end. The outer order by turns each "." into
			// "__", so "t.name" becomes "t__name", which the outer query can only resolve as a
			// column of ordered.
			if (connection.supportsTop() && useRowNum)
			{
				tmpl = "select * from( {0} ) as ordered where ___rownum between {1} and {2} order by {3}";
				query = string.Format(tmpl, selectBuilder.ToString(), row_start, row_end, criteria.orderByExpression.Replace(".", "__"));
			}
			else
			{
				query = selectBuilder.ToString();
			}
		}
	}
}
