/*
 * A thin subclass of Expressions.ColumnValueCondition that places the same constructors in the
 * Conditions namespace. Each constructor forwards its arguments unchanged, except that expr moves
 * to the last position in the base call.
 */
using System.Collections;
using OBVITIX.FieldProperties;

namespace OBVITIX.Database.Conditions
{
    public class ColumnValueCondition : Expressions.ColumnValueCondition
    {
        public ColumnValueCondition(FieldProperty p, object value, string op) : base(p, value, op)
        {
        }

        /// <summary>
        /// A string argument binds to this overload and not to the IEnumerable one, even though
        /// string is itself IEnumerable, so the text is passed on as one value.
        /// </summary>
        public ColumnValueCondition(FieldProperty p, string value, string op) : base(p, value, op)
        {
        }

        public ColumnValueCondition(FieldProperty p, IEnumerable values, string op) : base(p, values, op)
        {
        }

        public ColumnValueCondition(FieldProperty p, string expr, object value, string op)
            : base(p, value, op, expr)
        {
        }

        public ColumnValueCondition(FieldProperty p, string expr, string value, string op)
            : base(p, value, op, expr)
        {
        }

        public ColumnValueCondition(FieldProperty p, string expr, IEnumerable values, string op)
            : base(p, values, op, expr)
        {
        }

        /// <summary>
        /// Column-name overloads take the raw column text in place of a FieldProperty. Their expr
        /// argument is passed to the base constructor after op.
        /// </summary>
        public ColumnValueCondition(string column, string expr, object value, string op)
            : base(column, value, op, expr)
        {
        }

        public ColumnValueCondition(string column, string expr, string value, string op)
            : base(column, value, op, expr)
        {
        }

        public ColumnValueCondition(string column, string expr, IEnumerable values, string op)
            : base(column, values, op, expr)
        {
        }
    }
}
