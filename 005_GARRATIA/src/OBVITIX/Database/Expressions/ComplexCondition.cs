/*
 * Fluent composite condition: add, and and or append sub-expressions with an AND or OR operator
 * between them, not prefixes NOT, and buildExpression renders it all inside parentheses. For
 * add(a).and(b) the text is "( " + a + " AND " + b + " )", with parameters gathered from each
 * child in order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace OBVITIX.Database.Expressions
{
	public class ComplexCondition : Expression
	{
		protected List<Expression> expressions;
		private string modifier;

		public ComplexCondition()
		{
			this.expressions = new List<Expression>();
			this.modifier = "";
		}

		public ComplexCondition not()
		{
			this.modifier = NOT;
			return this;
		}
		
		/// <summary>
		/// Behaves exactly like and.
		/// </summary>
		public ComplexCondition add (Expression expr)
		{
			if (this.expressions.Count > 0)
				this.expressions.Add(new AndOperator());
			this.expressions.Add(expr);
			return this;
		}


		public ComplexCondition and(Expression expr)
		{
			if (this.expressions.Count > 0)
				this.expressions.Add(new AndOperator());
			this.expressions.Add(expr);
			return this;
		}

		public ComplexCondition or(Expression expr)
		{
			if (this.expressions.Count > 0)
				this.expressions.Add(new OrOperator());
			this.expressions.Add(expr);
			return this;
		}

		public override void buildExpression()
		{
			StringBuilder buf = new StringBuilder();
			
			if (!string.IsNullOrEmpty (this.modifier))
			{
				buf.Append(this.modifier);
				buf.Append(" ");
			}
			// Rebuilt on each call, so building twice does not duplicate parameters.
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
