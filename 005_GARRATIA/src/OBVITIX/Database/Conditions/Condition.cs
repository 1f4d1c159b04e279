/*
 * Abstract base for SQL condition pieces: subclasses supply parameters and may override
 * BuildExpression, whose text BuildCondition returns as is, and which is empty by default.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OBVITIX.FieldProperties;

namespace OBVITIX.Database.Conditions {
	public abstract class Condition {
		public string	ConditionOperator;

		public abstract List<Parameter> GetParameters();

		public virtual string BuildCondition() {
			StringBuilder sql = new StringBuilder();
			sql.Append(BuildExpression());
			return sql.ToString();
		}

		public virtual string BuildExpression() {
			return "";
		}
	}
}
