/*
 * A single "column operator value(s)" condition for table commands. Constructors create one
 * Parameter per value, naming it from the field alias or a given expr. Array values get a numeric
 * suffix on each name, and typed overloads copy the SQL type, length, precision and scale from the
 * FieldProperty. BuildExpression renders the text according to the operator, and GetParameters
 * hands back the parameters that text refers to.
 */
using System.Collections.Generic;
using OBVITIX.FieldProperties;

namespace OBVITIX.Database.TableCommand
{
    public class ColumnValueCondition : TableCommandCondition
    {
        public TableCommandColumn Column;
        public List<Parameter> Parameters;
        /// <summary>
        /// Compared with exact, case-sensitive strings in BuildExpression; only "IN", "NOT IN" and
        /// "BETWEEN" get special rendering.
        /// </summary>
        public string Operator;

        public ColumnValueCondition(FieldProperty p, object value, string op)
        {
            // ConditionOperator is the joining word placed before this condition; it starts empty,
            // and ComplexCondition.AddCondition(op, cond) overwrites it.
            this.ConditionOperator = "";
            this.Column = new TableCommandColumn(p);
            this.Parameters = new List<Parameter>();
            // Example: a field with alias "price" gives a parameter named "@price".
            var prm = new Parameter("@" + p.Alias(), p.SqlType(), value);
            prm.Length = p.Length;
            prm.Precision = p.Precision;
            prm.Scale = p.Scale;
            this.Parameters.Add(prm);
            this.Operator = op;
        }

        public ColumnValueCondition(FieldProperty p, object[] values, string op)
        {
            this.ConditionOperator = "";
            this.Column = new TableCommandColumn(p);
            this.Parameters = new List<Parameter>();
            for (int i = 0; i < values.Length; i++)
            {
                // Example: alias "status" with two values gives "@status0" and "@status1"; an
                // empty array gives no parameters.
                var prm = new Parameter("@" + p.Alias() + i.ToString(), p.SqlType(), values[i]);
                prm.Length = p.Length;
                prm.Precision = p.Precision;
                prm.Scale = p.Scale;
                this.Parameters.Add(prm);
            }
            this.Operator = op;
        }

        public ColumnValueCondition( string column , string expr, object value, string op)
        {
            this.ConditionOperator = "";
            // The raw column text is used for both arguments of TableCommandColumn. This parameter
            // is built without a SQL type, unlike the FieldProperty overloads.
            this.Column = new TableCommandColumn(column, column);
            this.Parameters = new List<Parameter>();
            var prm = new Parameter(expr, value);
            this.Parameters.Add(prm);
            this.Operator = op;
        }

        public ColumnValueCondition(string column, string expr, object[] values, string op)
        {
            this.ConditionOperator = "";
            this.Column = new TableCommandColumn(column, column);
            this.Parameters = new List<Parameter>();
            for (int i = 0; i < values.Length; i++)
            {
                // expr is used as a name prefix. Example: "@v" with three values gives "@v0",
                // "@v1" and "@v2".
                var prm = new Parameter(expr + i.ToString(), values[i]);
                this.Parameters.Add(prm);
            }
            this.Operator = op;
        }

        public ColumnValueCondition(FieldProperty p, string expr, object value, string op)
        {
            this.ConditionOperator = "";
            this.Column = new TableCommandColumn(p);
            this.Parameters = new List<Parameter>();
            var prm = new Parameter(expr, p.SqlType(), value);
            prm.Length = p.Length;
            prm.Precision = p.Precision;
            prm.Scale = p.Scale;
            this.Parameters.Add(prm);
            this.Operator = op;
        }

        public ColumnValueCondition(FieldProperty p, string expr, object[] values, string op)
        {
            this.ConditionOperator = "";
            this.Column = new TableCommandColumn(p);
            this.Parameters = new List<Parameter>();
            for (int i = 0; i < values.Length; i++)
            {
                var prm = new Parameter(expr + i.ToString(), p.SqlType(), values[i]);
                prm.Length = p.Length;
                prm.Precision = p.Precision;
                prm.Scale = p.Scale;
                this.Parameters.Add(prm);
            }
            this.Operator = op;
        }

        public override string BuildExpression()
        {
            string expr = "";
            expr = this.Column.FullName() + " " + this.Operator + " ";

            if (this.Operator == "IN" || this.Operator == "NOT IN")
            {
                expr += "(";
                for (int i = 0; i < this.Parameters.Count; i++)
                {
                    if (i > 0)
                        expr += ",";
                    expr += this.Parameters[i].ParameterName;
                }
                expr += ")";
            }
            else if (this.Operator == "BETWEEN")
            {
                for (int i = 0; i < this.Parameters.Count; i++)
                {
                    if (i > 0)
                        expr += " AND ";
                    expr += this.Parameters[i].ParameterName;
                }
            }
            else
            {
                // Any other operator uses only the first parameter, so at least one must exist;
                // further parameters are left out of the text.
                expr += this.Parameters[0].ParameterName;
            }
            return expr;
        }

        /// <summary>
        /// Returns the live list, not a copy, so changes made by a caller affect this condition.
        /// </summary>
        public override List<Parameter> GetParameters()
        {
            return this.Parameters;
        }
    }
}
