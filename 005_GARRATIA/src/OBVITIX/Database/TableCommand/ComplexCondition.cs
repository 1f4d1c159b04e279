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

        public void AddCondition(string op, TableCommandCondition cond)
        {
            cond.ConditionOperator = op;
            this.Conditions.Add(cond);
        }

        public override string BuildExpression()
        {
            StringBuilder list = new StringBuilder();
            for (int o = 0; o < this.Conditions.Count; o++)
            {
                TableCommandCondition cond = this.Conditions[o];
                list.Append(cond.ConditionOperator + " ( " + cond.BuildCondition() + " ) ");
            }
            return list.ToString();
        }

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
