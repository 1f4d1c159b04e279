/*
 * Pages a select with three nested queries. The innermost is the normal select limited to TOP
 * offset+limit-1 rows in the requested order. The middle one takes TOP limit of those rows in
 * reversed order, and the outermost sorts them back into the requested order.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace OBVITIX.Database.TableCommand
{
	public class PagedSelectCommand : TableSelectCommand
	{
		private int offset;
		private int limit;
		public int Offset { get { return offset; } set { offset = value; } }
		public int Limit { get { return limit; } set { limit = value; } }

		public PagedSelectCommand()
			: base()
		{ }

		public PagedSelectCommand( string tableName ) : base(tableName)
		{ }

		public PagedSelectCommand( string tableName, string alias)
			: base(tableName, alias)
		{ }

		public override void BuildParameters()
		{
			/* 
			 * In select command, the only parameters are in where
			 * and having, so only process those parts
			 */
			List<TableCommandCondition> conditions = new List<TableCommandCondition>( Where );
			conditions.AddRange( Having );
			for (int i = 0 ; i < conditions.Count ; i++)
			{
				TableCommandCondition cond = conditions[i];
				List<Parameter> cols = cond.GetParameters();
				for (int j = 0 ; j < cols.Count ; j++)
				{
					Parameter col = cols[j];

					Parameter param = new Parameter( col );

					this.Command.Parameters.Add( param );
				}
			}
		}

		public override void BuildQuery()
		{
			// Example: Offset 10 and Limit 5 give lastRow 14. The inner query keeps 14 rows, the
			// middle one keeps the last 5 of them, and the outer one puts those 5 back in order.
			int firstRow = offset;
			int lastRow = offset + limit - 1;

			StringBuilder builder = new StringBuilder();

			string orderBy = BuildOrderBy();

			builder.Append( "SELECT " );

			if (this.Modifier != "")
			{
				builder.Append( Modifier + " " );
			}

			builder.Append( "TOP " + lastRow.ToString() );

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

				builder.Append( orderBy );
			}

			StringBuilder inner = new StringBuilder();

			inner.Append( "SELECT TOP " + limit.ToString() + " * " );
			inner.Append( " FROM (" );
			inner.Append( builder.ToString() );
			// The derived tables expose their columns under the select aliases, which use "__"
			// where FullName uses ".". That is why the middle and outer ORDER BY replace dots,
			// turning "t.name" into "t__name".
			inner.Append( " ) as inner_table " );

			// reverse order by
			if (OrderBy.Count > 0)
			{
				inner.Append( " ORDER BY " );

				inner.Append( BuildReverseOrderBy().Replace(".","__") );
			}
			// Without an ORDER BY, the outer query adds no sort clause and the middle TOP has no
			// defined order to take its rows from.
			string sql = string.Format("SELECT * FROM ( {0} ) as outer_table {1}",inner.ToString(),OrderBy.Count > 0 ? "order by " + orderBy.Replace(".","__") : "");

			this.Command.Text = sql;
		}

		/// <summary>
		/// Flips each sort term: "t.name  ASC" becomes " t.name DESC ", a term with no direction
		/// becomes DESC, and any other direction becomes ASC. Empty entries are dropped on split,
		/// so the double space that AddOrderBy inserts does no harm.
		/// </summary>
		public string BuildReverseOrderBy()
		{
			StringBuilder builder = new StringBuilder();
			for (int i = 0 ; i < OrderBy.Count ; i++)
			{
				if (i > 0) builder.Append( "," );
				TableCommandColumn col = OrderBy[i];

				string[] words = col.FullName().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if ( words.Length == 1 )
				{
					builder.Append(" "+words[0]+ " DESC " + Environment.NewLine);
				}
				else
				{
					builder.Append( " " + words[0] + (words[1].ToUpper() == "ASC" ? " DESC " : " ASC ") + Environment.NewLine );

				}
				
			}
			return builder.ToString();
		}
	}
}
