/*
 * Condition whose SQL text is fixed at construction, optionally carrying parameters for the
 * placeholders in that text. Because the text is already final, buildExpression does nothing, and
 * the stored text and parameters are returned as given.
 */
using System.Collections.Generic;
using System.Data;

namespace OBVITIX.Database.Conditions
{
	public class StringCondition : Expressions.Expression
	{
		public StringCondition()
		{
			this.builtExpression = "";
		}
		
		public StringCondition(string exp)
		{
			this.builtExpression = exp;
		}

		public StringCondition(string exp, string paramName, OBVITIX.FieldProperties.FieldProperty property, object value)
		{
			this.builtExpression = exp;
			// The type comes from the field's SqlType, and Length, Precision and Scale are copied
			// so the parameter matches the column definition.
			Parameter param = new Parameter(paramName, property.SqlType(), value);
			param.Length = property.Length;
			param.Precision = property.Precision;
			param.Scale = property.Scale;
			this.parameters.Add(param);
		}

		public StringCondition(string exp, string paramName, DbType type, object value)
		{
			this.builtExpression = exp;
			this.parameters = new List<Parameter>();
			Parameter param = new Parameter(paramName, type, value);
			this.parameters.Add(param);
		}

		public StringCondition(string exp, string paramName, object value)
		{
			this.builtExpression = exp;
			this.parameters = new List<Parameter>();
			Parameter param = new Parameter(paramName, value);
			this.parameters.Add(param);
		}
		/// <summary>
		/// Parameters are copied into a new list, so items added later to the caller's collection
		/// are not seen.
		/// </summary>
		public StringCondition(string exp, IEnumerable<Parameter> parameters)
		{
			this.builtExpression = exp;
			this.parameters = new List<Parameter>();
			this.parameters.AddRange(parameters);
		}

		public string BuildExpression()
		{
			return builtExpression;
		}

		public List<Parameter> GetParameters()
		{
			return parameters;
		}

		public override void buildExpression()
		{
			//何もしない
		}
	}
}
