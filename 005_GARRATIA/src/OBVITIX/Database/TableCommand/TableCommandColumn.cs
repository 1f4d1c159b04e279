/*
 * Describes one column or SQL expression used by table commands, together with the parameters it
 * binds. FullName prefers Expression and otherwise gives "table.column", while Alias gives
 * "table__column". Parameters built from a FieldProperty take its SqlType, Length, Precision and
 * Scale.
 */
using System.Collections.Generic;

namespace OBVITIX.Database.TableCommand
{
	public class TableCommandColumn
	{
		public string TableName;
		public string ColumnName;
		public string Expression;
		public List< Parameter > Parameters;

		public TableCommandColumn()
		{
			ColumnName = "";
			Expression = "";
			Parameters = new List< Parameter >();
		}

		/// <summary>
		/// The copy shares the same Parameters list object with c, so adding a parameter to either
		/// adds it to both.
		/// </summary>
		public TableCommandColumn( TableCommandColumn c )
		{
			TableName = c.TableName;
			ColumnName = c.ColumnName;
			Expression = c.Expression;
			Parameters = c.Parameters;
		}

		public TableCommandColumn( OBVITIX.FieldProperties.FieldProperty p)
		{
			TableName = p.TableName;
			ColumnName = p.FieldName;
			Expression = "";
			Parameters = new List<Parameter>();
		}

		public TableCommandColumn( string columnName , string expr )
		{
			TableName = "";
			ColumnName = columnName;
			Expression = expr;
			Parameters = new List<Parameter>();

		}

		public TableCommandColumn( OBVITIX.FieldProperties.FieldProperty p , string expr )
		{
			TableName = p.TableName;
			ColumnName = p.FieldName;
			Expression = expr;
			Parameters = new List<Parameter>();
		}

		public TableCommandColumn( OBVITIX.FieldProperties.FieldProperty p , string expr , object value )
		{
			TableName = p.TableName;
			ColumnName = p.FieldName;
			Expression = expr;
			Parameters = new List<Parameter>();
			// expr serves both as the column expression and as the parameter name, e.g. "@qty".
			Parameter param = new Parameter( expr , p.SqlType() , value );

			param.Length = p.Length;
			param.Precision = p.Precision;
			param.Scale = p.Scale;

			Parameters.Add( param );
		}

		public void AddParameter( string paramName , OBVITIX.FieldProperties.FieldProperty property )
		{
			Parameter p = new Parameter( paramName , property.SqlType() );

			p.Length = property.Length;
			p.Precision = property.Precision;
			p.Scale = property.Scale;

			Parameters.Add( p );
		}

		public void AddParameter( string paramName , OBVITIX.FieldProperties.FieldProperty property , object value )
		{
			Parameter p = new Parameter( paramName , property.SqlType() , value );

			p.Length = property.Length;
			p.Precision = property.Precision;
			p.Scale = property.Scale;

			Parameters.Add( p );
		}

		public void AddParameter(Parameter param)
		{
			Parameters.Add(param);
		}

		/// <summary>
		/// set first parameter value
		/// </summary>
		/// <param name="value"></param>
		public void SetParameterValue( object value )
		{
			// Does nothing when there are no parameters.
			if (Parameters.Count == 0)
			{
			}
			else
				Parameters[0].ParameterValue = value;
		}

		public void SetParameterValue( object value , int p)
		{
			// An index at or past Count is ignored without error.
			if (Parameters.Count > p)
			{
				Parameters[p].ParameterValue = value;
			}
		}

		public void SetParameterValue( object value , string pname )
		{
			// Only the first parameter with an exactly matching, case-sensitive name is set. An
			// unknown name changes nothing.
			for (int i = 0 ; i < Parameters.Count ; i++)
			{
				if (Parameters[i].ParameterName == pname)
				{
					Parameters[i].ParameterValue = value;
					break;
				}
			}
		}

		public List<Parameter> GetParameters()
		{
			return Parameters;
		}

		/// <summary>
		/// alias for select
		/// </summary>
		public string Alias()
		{
			// Example: table "orders" and column "qty" give "orders__qty". With an empty table
			// name, the column name is returned alone.
			if (TableName == "")
				return ColumnName;
			else
				return TableName + "__" + ColumnName;
		}

		/// <summary>
		/// fullname for where,orderby
		/// </summary>
		public string FullName()
		{
			// Expression takes priority, so a column given a sort suffix such as "t.name  ASC"
			// returns that whole text.
			if (Expression != "")
				return Expression;
			else if (TableName == "")
				return ColumnName;
			else
				return TableName + "." + ColumnName;
		}
	}
}
