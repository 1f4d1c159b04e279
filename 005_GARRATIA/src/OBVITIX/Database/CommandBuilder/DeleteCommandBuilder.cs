/*
 * Builds a DELETE statement for one table. The optional WHERE comes from the inherited criteria,
 * which from, where, whereAnd and whereOr fill through chained calls before getCommand assembles
 * the command.
 */
using System.Text;
using OBVITIX.Database.Expressions;

namespace OBVITIX.Database.CommandBuilder
{
    public class DeleteCommandBuilder: CommandBuilderBase
    {
        private string targetTable;

        public DeleteCommandBuilder(Connection connection)
        {
            this.connection = connection;
            targetTable = "";
        }

        public DeleteCommandBuilder from(string tableName)
        {
            targetTable = tableName;
            return this;
        }

        public DeleteCommandBuilder where(Expression cond)
        {
            criteria.AddWhere(cond);
            return this;
        }

        public DeleteCommandBuilder whereAnd(Expression cond)
        {
            criteria.AddWhereAnd(cond);
            return this;
        }

        public DeleteCommandBuilder whereOr(Expression cond)
        {
            criteria.AddWhereOr(cond);
            return this;
        }

        /// <summary>
        /// whereExpression is filled only by criteria.assemble, which getCommand runs before
        /// buildQuery. The table name goes in exactly as given, so the default "" yields "DELETE
        /// FROM" with no table.
        /// </summary>
        public override void buildQuery()
        {

            StringBuilder q = new StringBuilder();

            q.Append("DELETE FROM " + targetTable);

            if (criteria.whereExpression != "")
            {
                q.Append(" WHERE " + criteria.whereExpression);
            }

            query = q.ToString();
        }
    }
}
