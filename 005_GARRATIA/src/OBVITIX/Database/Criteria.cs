/*
 * Collects WHERE, HAVING, ORDER BY and GROUP BY pieces through chained calls and turns them into
 * SQL text fragments and a parameter list when assemble runs. Where and having conditions are kept
 * as flat lists with AND/OR operator items between them. Their parameters are gathered in list
 * order, WHERE first and then HAVING. Order-by columns and their directions sit in two parallel
 * lists. Command builders call assemble and then read the public expression strings and
 * parameters.
 */
using System.Collections.Generic;
using System.Text;
using OBVITIX.Database.Expressions;
using OBVITIX.FieldProperties;

namespace OBVITIX.Database
{
    public class Criteria
    {
        /// <summary>
        /// WITH_ORDER_BY_REVERSE also fills reverseOrderByExpression, the order-by with every
        /// direction flipped.
        /// </summary>
        public enum AssembleOption : int
        {
            NONE
            ,WITH_ORDER_BY_REVERSE
        }

        /// <summary>
        /// Items alternate condition, operator, condition; the call that adds the following
        /// condition chooses the operator before it.
        /// </summary>
        private List<Expression> whereList;
        /// <summary>
        /// orderByList and orderByDirections are index-aligned, and every AddOrderBy adds exactly
        /// one entry to each.
        /// </summary>
        private List<string> orderByList;
        private List<string> orderByDirections;
        private List<string> groupByList;
        private List<Expression> havingList;
        public List<Parameter> parameters;

        /// <summary>
        /// These strings stay "" until assemble finds items for them, and builders test for "" to
        /// leave the clause out.
        /// </summary>
        public string whereExpression = "";
        public string orderByExpression = "";
        public string groupByExpression = "";
        public string havingExpression = "";
        public string reverseOrderByExpression = "";

        /// <summary>
        /// These are the default paging values a new Criteria carries; no method of this class
        /// reads or changes them.
        /// </summary>
        public int offset = -1;
        public int limit = 0;
              
        public Criteria()
        {
            whereList = new List<Expression>();
            groupByList = new List<string>();
            orderByDirections = new List<string>();
            orderByList = new List<string>();
            havingList = new List<Expression>();
            parameters = new List<Parameter>();

            whereExpression = "";
            groupByExpression = "";
            orderByExpression = "";
            havingExpression = "";
            reverseOrderByExpression = "";
        }

        /// <summary>
        /// Add OBVITIXCondition for WHERE clause
        /// </summary>
        public void AddWhere(Expression condition)
        {
            // The first condition gets no operator, and AddWhere behaves exactly like AddWhereAnd.
            // Example: where(a).whereOr(b).whereAnd(c) stores [a, OR, b, AND, c], which is joined
            // with no added grouping, so SQL's own precedence binds the AND first.
            if (whereList.Count > 0) whereList.Add(Operator.create("AND"));

            whereList.Add(condition);
        }

        public void AddWhereAnd(Expression condition)
        {
            if (whereList.Count > 0) whereList.Add(Operator.create("AND"));

            whereList.Add(condition);
        }

        public void AddWhereOr(Expression condition)
        {
            if (whereList.Count > 0) whereList.Add(Operator.create("OR"));

            whereList.Add(condition);
        }

        /// <summary>
        /// Add Order By 
        /// </summary>
        /// <param name="property">Field property</param>
        public void AddOrderBy(FieldProperty property)
        {
            // The field's FullName becomes the column text, and the direction defaults to ASC.
            orderByList.Add(property.FullName());
            orderByDirections.Add("ASC");
        }

        public void AddOrderBy(FieldProperty property, string direction)
        {
            orderByList.Add(property.FullName());
            orderByDirections.Add(direction);
        }

        /// <summary>
        /// Add Order By 
        /// </summary>
        /// <param name="columnName">Table column name</param>
        public void AddOrderBy(string columnName)
        {
            orderByList.Add(columnName);
            orderByDirections.Add("ASC");
        }

        public void AddOrderBy(string columnName, string direction)
        {
            // The direction text is inserted verbatim, so its spelling and case reach the SQL
            // unchanged.
            orderByList.Add(columnName);
            orderByDirections.Add(direction);
        }

        /// <summary>
        /// Add Group By 
        /// </summary>
        /// <param name="property">Field property</param>
        public void AddGroupBy(FieldProperty property)
        {
            groupByList.Add(property.FullName());
        }

        public void AddGroupBy(string column)
        {
            groupByList.Add(column);
        }

        public void AddHaving(Expression condition)
        {
            // HAVING follows the same operator rules as WHERE, with the first item having no
            // operator.
            if (havingList.Count > 0) havingList.Add(Operator.create("AND"));

            havingList.Add(condition);
        }

        public void AddHavingAnd(Expression condition)
        {
            if (havingList.Count > 0) havingList.Add(Operator.create("AND"));

            havingList.Add(condition);
        }

        public void AddHavingOr(Expression condition)
        {
            if (havingList.Count > 0) havingList.Add(Operator.create("OR"));

            havingList.Add(condition);
        }

        public void assemble()
        {
            assemble(AssembleOption.NONE);
        }

        public void assemble(AssembleOption option)
        {
            // The parameter list is replaced on every call, so calling assemble again rebuilds the
            // list without duplicates. An empty list leaves its expression string at its previous
            // value. The reverse order-by is built only with the option.
            parameters = new List<Parameter>();

            if (whereList.Count > 0)
            {
                whereExpression = BuildWhere();
            }

            if (orderByList.Count > 0)
            {
                orderByExpression = BuildOrderBy();

                if (option == AssembleOption.WITH_ORDER_BY_REVERSE)
                {
                    reverseOrderByExpression = BuildReverseOrderBy();
                }

            }

            if (groupByList.Count > 0)
            {
                groupByExpression = BuildGroupBy();
            }

            if (havingList.Count > 0)
            {
                havingExpression = BuildHaving();
            }

        }


        private void BuildQuery()
        {
            if (whereList.Count > 0)
            {
                whereExpression = BuildWhere();
            }

            if (orderByList.Count > 0)
            {
                orderByExpression = BuildOrderBy();
            }

            if (groupByList.Count > 0)
            {
                groupByExpression = BuildGroupBy();
            }

            if (havingList.Count > 0)
            {
                havingExpression = BuildHaving();
            }
        }

        private string BuildWhere()
        {
            StringBuilder qry = new StringBuilder();

            Expression item;

            for (int i = 0; i < whereList.Count; i++)
            {
                item = whereList[i];

                // buildExpression runs before getExpression on every assemble, so text and
                // parameters are regenerated each time.
                item.buildExpression();

                qry.Append(item.getExpression());

                parameters.AddRange( item.getParameters() );
            }
            return qry.ToString();
        }

        private string BuildOrderBy()
        {
            StringBuilder qry = new StringBuilder();

            for (int i = 0; i < orderByList.Count; i++)
            {
                // A comma separates entries and each column is followed by its direction, giving
                // for example "a ASC,b DESC".
                if ( i > 0 ) qry.Append(",");

                qry.Append(orderByList[i]);

                qry.Append( " " + orderByDirections[i]);
            }
            return qry.ToString();
        }

        private string BuildReverseOrderBy()
        {
            StringBuilder qry = new StringBuilder();

            for (int i = 0; i < orderByList.Count; i++)
            {
                if (i > 0) qry.Append(",");

                qry.Append(orderByList[i]);

                // Only the exact text "DESC" becomes ASC; anything else, including "desc" or
                // "ASC", becomes DESC. Example: "a ASC,b DESC" turns into "a DESC,b ASC".
                qry.Append(" " + (orderByDirections[i] == "DESC" ? "ASC" : "DESC" ));
            }
            return qry.ToString();
        }

        private string BuildGroupBy()
        {
            StringBuilder qry = new StringBuilder();

            for (int i = 0; i < groupByList.Count; i++)
            {
                if (i > 0) qry.Append(",");

                qry.Append(groupByList[i]);
            }
            return qry.ToString();
        }

        private string BuildHaving()
        {
            StringBuilder qry = new StringBuilder();

            for (int i = 0; i < havingList.Count; i++)
            {
                Expression item = havingList[i];

                item.buildExpression();

                qry.Append(item.getExpression());

                parameters.AddRange(item.getParameters());
            }

            return qry.ToString();
        }

        
        /// <summary>
        /// Add where conditions.
        /// </summary>
        /// <param name="condition">do accept variable length of condition</param>
        /// <returns>self instance</returns>
        public Criteria where(params Expression[] condition)
        {
            // Every condition passes through AddWhere, so all of them are joined with AND.
            foreach (Expression c in condition)
            {
                AddWhere(c);
            }
            return this;
        }

        /// <summary>
        /// Add where condition
        /// </summary>
        public Criteria where(Expression condition)
        {
            AddWhere(condition);
            return this;
        }

        /// <summary>
        /// Add where and condition.
        /// </summary>
        public Criteria whereAnd( Expression condition )
        {
            AddWhereAnd(condition);
            return this;
        }

        /// <summary>
        /// Add where or condition
        /// </summary>
        public Criteria whereOr(Expression condition)
        {
            AddWhereOr(condition);
            return this;
        }


        /// <summary>
        /// A single FieldProperty argument binds to orderBy(FieldProperty) instead, because C#
        /// prefers a normal-form match to a params expansion; both end in the same ASC entry.
        /// </summary>
        public Criteria orderBy(params FieldProperty[] property)
        {
            foreach (FieldProperty p in property)
            {
                AddOrderBy(p);
            }
            return this;
        }

        public Criteria orderBy(FieldProperty property)
        {
            AddOrderBy(property);
            return this;
        }

        public Criteria orderBy(FieldProperty property, string direction )
        {
            AddOrderBy(property, direction);
            return this;
        }


        /// <summary>
        /// orderBy("a", "b") binds to orderBy(string, string), because C# prefers the normal form
        /// to a params expansion, so "b" becomes a direction rather than a second column. Only
        /// three or more strings, or an array, reach this overload.
        /// </summary>
        public Criteria orderBy(params string[] columns)
        {
            foreach (string c in columns)
            {
                AddOrderBy(c);
            }
            return this;
        }

 
        public Criteria orderBy(string columnName)
        {
            AddOrderBy(columnName);
            return this;
        }

        public Criteria orderBy(string columnName, string direction)
        {
            AddOrderBy(columnName, direction);
            return this;
        }

        public Criteria groupBy(params FieldProperty[] properties)
        {
            foreach (FieldProperty p in properties)
            {
                AddGroupBy(p);
            }
            return this;
        }

        public Criteria groupBy(FieldProperty property )
        {
            AddGroupBy(property);
            return this;
        }

        public Criteria groupBy(params string[] columns )
        {
            foreach (string c in columns)
            {
                AddGroupBy(c);
            }
            return this;
        }

        public Criteria groupBy(string column )
        {
            // Adds to the list directly, with the same effect as AddGroupBy(string).
            groupByList.Add(column);
            return this;
        }

        public Criteria having(Expression condition)
        {
            // The having, havingAnd and havingOr methods return this so HAVING conditions chain
            // like the where methods.
            AddHaving(condition);
            return this;
        }

        public Criteria havingAnd(Expression condition)
        {
            AddHavingAnd(condition);
            return this;
        }

        public Criteria havingOr(Expression condition)
        {
            AddHavingOr(condition);
            return this;
        }


        
    }
}
