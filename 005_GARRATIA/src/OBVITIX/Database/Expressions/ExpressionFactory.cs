/*
 * Builds condition objects for query criteria, using the connection it was built with for the
 * connection's parameter-name rules and column quoting. The overloads for a string column
 * expression take the expression as it is, while FieldProperty overloads quote TableName.FieldName
 * and derive the parameter name from Alias(). Every columnValue overload that takes an operator
 * converts it to upper case. Unless a parameter name is passed in, it comes from the connection's
 * buildParameterName. The complex, strings and relation helpers just construct their conditions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using OBVITIX.FieldProperties;
using OBVITIX.Database.Conditions;

namespace OBVITIX.Database.Expressions
{
    public class ExpressionFactory
    {
        /// <summary>
        /// Null after the parameterless constructor, so only overloads that neither build a
        /// parameter name nor quote a column can be used then.
        /// </summary>
        private Connection contextConnection;
        public ExpressionFactory()
        {
            contextConnection = null;
        }

        public ExpressionFactory(Connection connection)
        {
            contextConnection = connection;
        }


        public ColumnValueCondition columnValue(string columnExpression, Object value) { 
            // The parameter name comes from the expression itself, so a.qty becomes @a__qty under
            // the default naming rules.
            String parameterName=contextConnection.buildParameterName(columnExpression);
            return new ColumnValueCondition(columnExpression, value, "=", parameterName);
        }
        public ColumnValueCondition columnValue(string columnExpression, Object value, String relationalOperator)
        {
            String parameterName = contextConnection.buildParameterName(columnExpression);
            // The operator is upper-cased, so "like" is stored as LIKE.
            return new ColumnValueCondition(columnExpression, value, relationalOperator.ToUpper(), parameterName);
        }
        /// <summary>
        /// This overload takes a collection of values instead of a single value, with the same
        /// naming and operator handling.
        /// </summary>
        public ColumnValueCondition columnValue(string columnExpression, IEnumerable value, String relationalOperator)
        {
            String parameterName = contextConnection.buildParameterName(columnExpression);
            return new ColumnValueCondition(columnExpression, value, relationalOperator.ToUpper(), parameterName);
        }
        /// <summary>
        /// The caller's parameter name is used as given, so this overload and the next one never
        /// touch the connection.
        /// </summary>
        public ColumnValueCondition columnValue(string columnExpression, Object value, String relationalOperator, String parameterName)
        {
            return new ColumnValueCondition(columnExpression, value, relationalOperator.ToUpper(), parameterName);
        }
        public ColumnValueCondition columnValue(string columnExpression, IEnumerable value, String relationalOperator,String parameterName)
        {
            return new ColumnValueCondition(columnExpression, value, relationalOperator.ToUpper(), parameterName);
        }


        public ColumnValueCondition columnValue(FieldProperty columnExpression, Object value) {
            // The parameter name comes from the field's alias, while the column text is the quoted
            // table-qualified name, such as "t"."c" when quoting is on.
            String parameterName = contextConnection.buildParameterName(columnExpression.Alias());
            return new ColumnValueCondition(contextConnection.QuoteColumnName(columnExpression.TableName, columnExpression.FieldName), value, "=", parameterName);
        }
        public ColumnValueCondition columnValue(FieldProperty columnExpression, Object value, String relationalOperator)
        {
            String parameterName = contextConnection.buildParameterName(columnExpression.Alias());
            return new ColumnValueCondition(contextConnection.QuoteColumnName(columnExpression.TableName, columnExpression.FieldName), value, relationalOperator.ToUpper(), parameterName);
        }
        public ColumnValueCondition columnValue(FieldProperty columnExpression, IEnumerable value, String relationalOperator)
        {
            String parameterName = contextConnection.buildParameterName(columnExpression.Alias());
            return new ColumnValueCondition(contextConnection.QuoteColumnName(columnExpression.TableName, columnExpression.FieldName), value, relationalOperator.ToUpper(), parameterName);
        }
        /// <summary>
        /// With an explicit parameter name only the column quoting uses the connection, so these
        /// two overloads still need one.
        /// </summary>
        public ColumnValueCondition columnValue(FieldProperty columnExpression, Object value, String relationalOperator, String parameterName)
        {
            return new ColumnValueCondition(contextConnection.QuoteColumnName(columnExpression.TableName, columnExpression.FieldName), value, relationalOperator.ToUpper(), parameterName);
        }
        public ColumnValueCondition columnValue(FieldProperty columnExpression, IEnumerable value, String relationalOperator,String parameterName)
        {
            return new ColumnValueCondition(contextConnection.QuoteColumnName(columnExpression.TableName, columnExpression.FieldName), value, relationalOperator.ToUpper(), parameterName);
        }

        public ComplexCondition complex() { return new ComplexCondition(); }
        public StringCondition strings(string expression) { return new StringCondition(expression); }
        public StringCondition strings(string expression, params Parameter[] parameters) { return new StringCondition(expression, parameters); }
        public StringCondition strings(string expression, IEnumerable<Parameter> parameters) { return new StringCondition(expression, parameters); }
        /// <summary>
        /// The relation and strings helpers take their operator and expression text as given and do
        /// not upper-case or quote them.
        /// </summary>
        public RelationCondition relation(string leftColumn, string rightColumn) { return new RelationCondition(leftColumn, rightColumn); }
        public RelationCondition relation(string leftColumn, string rightColumn, string relationalOperator) { return new RelationCondition(leftColumn, rightColumn, relationalOperator); }

        public RelationCondition relation(FieldProperty leftColumn, FieldProperty rightColumn) { return new RelationCondition(leftColumn, rightColumn); }
        public RelationCondition relation(FieldProperty leftColumn, FieldProperty rightColumn, string relationalOperator) { return new RelationCondition(leftColumn, rightColumn, relationalOperator); }
    }
}
