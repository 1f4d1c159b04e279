/*
 * Defines conditions for WHERE and HAVING lists. Each condition supplies its SQL text through
 * BuildExpression, wrapped by BuildCondition, and its parameters through GetParameters.
 * ConditionOperator holds the AND/OR connective that the owning command prints before it.
 * StringCondition is a verbatim SQL fragment whose constructors attach zero or one parameter.
 */
using System.Collections.Generic;
using System.Text;
using System.Data;

namespace OBVITIX.Database.TableCommand
{
	public abstract class TableCommandCondition
	{
		public string ConditionOperator;

		public abstract List<Parameter > GetParameters();
		
		/// <summary>
		/// Subclasses that override only BuildExpression get their text through here. The base
		/// BuildExpression yields an empty string.
		/// </summary>
		public virtual string BuildCondition()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(BuildExpression());
			return builder.ToString();
		}

		public virtual string BuildExpression()
		{
			return "";
		}
	}


	public class StringCondition : TableCommandCondition
	{
		public string Expression;
		public List<Parameter> Paramters;

		public StringCondition()
		{
			this.ConditionOperator = "";
			this.Expression = "";
			this.Paramters = new List<Parameter>();
		}

		public StringCondition( string exp )
		{
			this.ConditionOperator = "";
			this.Expression = exp;
			this.Paramters = new List<Parameter>();
		}

		public StringCondition( string exp , string paramName , OBVITIX.FieldProperties.FieldProperty property , object value )
		{
			this.ConditionOperator = "";
			this.Expression = exp;
			this.Paramters = new List<Parameter>();
			// The parameter carries the property's SqlType, Length, Precision and Scale, whereas
			// the DbType overload below sets only the type.
			Parameter param = new Parameter( paramName , property.SqlType() , value );
			param.Length = property.Length;
			param.Precision = property.Precision;
			param.Scale = property.Scale;
			this.Paramters.Add( param );
		}

		public StringCondition( string exp , string paramName , System.Data.DbType type , object value )
		{
			this.ConditionOperator = "";
			this.Expression = exp;
			this.Paramters = new List<Parameter>();
			Parameter param = new Parameter( paramName , type , value );
			this.Paramters.Add( param );
		}

		public override string BuildExpression()
		{
			return Expression;
		}

		public override List<Parameter> GetParameters()
		{
			return Paramters;
		}
		
	}
}
