/*
 * Builds a parameterized INSERT statement. Each insert call adds a quoted column and a matching
 * parameter placeholder together with its Parameter, and buildQuery wraps both lists into the
 * statement text when getCommand runs. The connection given to the constructor supplies identifier
 * quoting and parameter naming.
 */
using System.Text;
using OBVITIX.Database.Expressions;
using OBVITIX.FieldProperties;


namespace OBVITIX.Database.CommandBuilder
{
    public class InsertCommandBuilder: CommandBuilderBase
    {
        private string targetTable;

        private StringBuilder columnsBuilder;

        private StringBuilder valuesBuilder;



        public InsertCommandBuilder(Connection connection)
        {
            this.connection = connection;
            columnsBuilder = new StringBuilder();
            valuesBuilder = new StringBuilder();
            targetTable = "";
        }

        public InsertCommandBuilder into(string tableName)
        {
            targetTable = tableName;
            return this;
        }

        /// <summary>
        /// Columns and placeholders grow in step, with a comma only after the first entry, so the
        /// nth column pairs with the nth placeholder. Two calls give "( c1,c2 ) VALUES ( p1,p2 )".
        /// A connection must be present, because it quotes the column and names the parameter.
        /// </summary>
        public InsertCommandBuilder insert(FieldProperty property, object value)
        {
            if (columnsBuilder.Length > 0) columnsBuilder.Append(",");
            if (valuesBuilder.Length > 0) valuesBuilder.Append(",");

            columnsBuilder.Append(connection.QuoteIdentifier(property.FieldName));

            string paramName = connection.buildParameterName(property.FieldName);

            valuesBuilder.Append( paramName);

            Parameter p = new Parameter(paramName, property.SqlType(), value);

            // Length, precision and scale are copied from the field so that the parameter
            // describes the column it fills.
            p.Length = property.Length;
            p.Precision = property.Precision;
            p.Scale = property.Scale;

            parameters.Add(p);

            return this;
        }


        public InsertCommandBuilder where(Expression cond)
        {
            criteria.AddWhere(cond);
            return this;
        }

        public InsertCommandBuilder whereAnd(Expression cond)
        {
            criteria.AddWhereAnd(cond);
            return this;
        }

        public InsertCommandBuilder whereOr(Expression cond)
        {
            criteria.AddWhereOr(cond);
            return this;
        }

        /// <summary>
        /// An INSERT INTO target ( columns ) VALUES ( placeholders ) statement is built, and a
        /// WHERE clause from the criteria is appended after VALUES whenever assemble produced one.
        /// </summary>
        public override void buildQuery()
        {
            
            StringBuilder q = new StringBuilder();

            q.Append("INSERT INTO " + targetTable);
            q.Append(" ( " + columnsBuilder.ToString() + " )");
            q.Append(" VALUES ( " + valuesBuilder.ToString() + " )");

            if (criteria.whereExpression != "")
            {
                q.Append(" WHERE " + criteria.whereExpression);
            }

            query = q.ToString();
        }
    }
}
