/*
 * Composite SQL condition that places operator expressions from Operator.create between
 * sub-expressions and renders the whole inside parentheses, optionally prefixed by a modifier.
 * buildExpression builds every child first, so nested conditions render recursively and their
 * parameters are collected in order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OBVITIX.FieldProperties;
using OBVITIX.Database.Expressions;

namespace OBVITIX.Database.Conditions
{
	public class ComplexCondition : Expression
	{
		private List<Expression> expressions;
		private string modifier;

		public ComplexCondition()
		{
			this.modifier = "";
			this.expressions = new List<Expression>();
		}

		public ComplexCondition(Expression cond)
		{
			this.modifier = "";
			this.expressions = new List<Expression>();
			this.expressions.Add(cond);
		}

		/// <summary>
		/// No operator goes before the first condition; each later one is preceded by an AND
		/// operator.
		/// </summary>
		public void AddCondition(Expression cond)
		{
			if (this.expressions.Count > 0)
				this.expressions.Add(Operator.create(AND));
			this.expressions.Add(cond);
		}

		public void AddCondition(string op, Expression cond)
		{
			if (this.expressions.Count > 0)
				this.expressions.Add(Operator.create(op));
			this.expressions.Add(cond);
		}

		public override void buildExpression()
		{
			StringBuilder buf = new StringBuilder();

			if (!string.IsNullOrEmpty(this.modifier))
			{
				buf.Append(this.modifier);
				buf.Append(" ");
			}
			// Parameters are recreated on each build, so building twice does not duplicate them.
			this.parameters = new List<Parameter>();
			buf.Append("( ");

			foreach (Expression expression in this.expressions)
			{
				expression.buildExpression();
				buf.Append(expression.getExpression());
				this.parameters.AddRange(expression.getParameters());
			}
			buf.Append(" )");

			this.builtExpression = buf.ToString();

		}
	}
}
