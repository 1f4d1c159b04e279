/*
 * Combines several table-command conditions into one clause. Each condition is wrapped in
 * parentheses and prefixed by its own ConditionOperator, and the parameters of all conditions are
 * merged in the same order.
 */
using System.Collections.Generic;
using System.Text;

namespace OBVITIX.Database.TableCommand
{

    public class ComplexCondition : TableCommandCondition
    {
        List<TableCommandCondition> Conditions;

        public ComplexCondition()
        {
            this.Conditions = new List<TableCommandCondition>();
        }
        public void AddCondition(TableCommandCondition cond)
        {
            this.Conditions.Add(cond);
        }

        /// <summary>
        /// Overwrites the joining word on the condition object it is given. Example:
        /// AddCondition(a) followed by AddCondition("AND", b) renders roughly " ( a ) AND ( b ) ",
        /// because the first condition's operator is usually empty.
        /// </summary>
        public void AddCondition(string op, TableCommandCondition cond)
        {
            cond.ConditionOperator = op;
            this.Conditions.Add(cond);
        }

        public override string BuildExpression()
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < this.Conditions.Count; i++)
            {
                TableCommandCondition cond = this.Conditions[i];
                builder.Append(cond.ConditionOperator + " ( " + cond.BuildCondition() + " ) ");
            }
            return builder.ToString();
        }

        /// <summary>
        /// The lists are concatenated without any name check, so parameter names must already be
        /// distinct across the grouped conditions.
        /// </summary>
        public override List<Parameter> GetParameters()
        {
            List<Parameter> list = new List<Parameter>();
            foreach (TableCommandCondition cond in this.Conditions)
            {
                list.AddRange(cond.GetParameters());
            }
            return list;
        }
    }
}
