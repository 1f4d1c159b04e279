/*
 * Builds SQL condition fragments with named parameters. Expression holds the rendered text and its
 * parameter list, renders them lazily on the first getExpression or getParameters call, and caches
 * the text in builtExpression. ColumnValueCondition turns a column, an operator and a value into
 * text such as "t.id = @t__id", creating one parameter per value. Operator and OrOperator supply
 * the connective text between conditions.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace OBVITIX.Database.Expressions
{
    public abstract class Expression
    {
        /// <summary>
        /// These are the operator spellings compared against ColumnValueCondition's upper-cased
        /// relationalOperator. Only BETWEEN, IN and NOT IN change how the values are rendered.
        /// </summary>
        public const string NOT_EQUAL = "<>";
        public const string EQUAL = "=";
        public const string LESS_THAN = "<";
        public const string LESS_OR_EQUAL = "<=";
        public const string GREATER_THAN = ">";
        public const string GREATER_OR_EQUAL = ">=";

        public const string NOT = "NOT";
        public const string IN = "IN";
        public const string NOT_IN = "NOT IN";
        public const string BETWEEN = "BETWEEN";

        public const string LIKE = "LIKE";

        public const string CONTAINS = "CONTAINS";

        public const string AND = "AND";

        public const string OR = "OR";

        /// <summary>
        /// An empty string marks "not built yet", so an expression that builds to "" is rebuilt on
        /// every call.
        /// </summary>
        protected string builtExpression;
        protected List<Parameter> parameters;

        public Expression()
        {
            builtExpression = "";
            parameters = new List<Parameter>();
        }

        public abstract void buildExpression() ;

        /// <summary>
        /// Builds lazily on first use. getParameters also triggers the build, so either method can
        /// be called first.
        /// </summary>
        public virtual string getExpression()
        {
            if (builtExpression == "")
                buildExpression();
            return builtExpression;
        }

        public virtual List<Parameter> getParameters()
        {
            if (builtExpression == "")
                buildExpression();
            return parameters;
        }
    }


    public class Operator : Expression
    {
        public override void buildExpression()
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Matches "AND" or "OR" exactly and case-sensitively. Any other text, including lower
        /// case, returns null.
        /// </summary>
        public static Operator create( string baseExpression )
        {
            if (baseExpression == AND)
                return new AndOperator();
            else if (baseExpression == OR)
                return new OrOperator();
            else
                return null;
        }
    }


    public class OrOperator : Operator
    {
        public override void buildExpression()
        {
            // The connective is padded with a space on each side.
            builtExpression = " OR ";
        }
    }


    /// <summary>
    /// Compares a column with a value. The constructors take a FieldProperty or a raw column
    /// expression, use EQUAL or a given operator, and derive the parameter name or take it
    /// explicitly.
    /// </summary>
    public class ColumnValueCondition : Expression
    {
        private string columnExpression;

        private string relationalOperator;

        public ColumnValueCondition( OBVITIX.FieldProperties.FieldProperty p , object value )
        {
            // The derived name is "@" plus the property's alias. For example, a property whose
            // Alias() is "o__qty" gives "@o__qty".
            string paramName = "@" + p.Alias();
            this.columnExpression = p.FullName();
            this.relationalOperator = EQUAL;
            this.parameters = new List<Parameter>();

            // Strings are tested before IEnumerable because string implements IEnumerable. In the
            // other order a string would be split into one parameter per character.
            if (value is string)
            {
                this.addSingleParameter( paramName , value , p );
            }
            else if (value is System.Collections.IEnumerable)
            {
                this.addMultuParameter( paramName , (System.Collections.IEnumerable)value , p );
            }
            else
            {
                this.addSingleParameter( paramName , value , p );
            }
        }

        public ColumnValueCondition( OBVITIX.FieldProperties.FieldProperty p , object value , string relationalOperator )
        {
            string paramName = "@" + p.Alias();
            this.columnExpression = p.FullName();
            // Upper-casing lets "in" or "between" reach the IN and BETWEEN branches in
            // buildExpression.
            this.relationalOperator = relationalOperator.ToUpper();
            this.parameters = new List<Parameter>();


            if (value is string)
            {
                addSingleParameter( paramName , value , p );
            }
            else if (value is System.Collections.IEnumerable)
            {
                addMultuParameter( paramName , (System.Collections.IEnumerable)value , p );
            }
            else
            {
                this.addSingleParameter( paramName , value , p );
            }
        }

        /// <summary>
        /// The explicit parameterName is used as given, with no "@" prefix added. List values still
        /// get "_0", "_1" suffixes.
        /// </summary>
        public ColumnValueCondition( OBVITIX.FieldProperties.FieldProperty p , object value , string relationalOperator , string parameterName )
        {
            this.columnExpression = p.FullName();
            this.relationalOperator = relationalOperator.ToUpper();
            this.parameters = new List<Parameter>();


            if (value is string)
            {
                this.addSingleParameter( parameterName , value , p );
            }
            else if (value is System.Collections.IEnumerable)
            {
                this.addMultuParameter( parameterName , (System.Collections.IEnumerable)value , p );
            }
            else
            {
                this.addSingleParameter( parameterName , value , p );
            }
        }


        public ColumnValueCondition( string columnExperssion , object value )
        {
            // Dots become double underscores, so "o.qty" yields "@o__qty", a name with no dots.
            string paramName = "@" + columnExperssion.Replace(".", "__");
            this.columnExpression = columnExperssion;
            this.relationalOperator = EQUAL;
            this.parameters = new List<Parameter>();

            if (value is string)
            {
                this.addSingleParameter( paramName , value );
            }
            else if (value is System.Collections.IEnumerable)
            {
                this.addMultuParameter( paramName , (System.Collections.IEnumerable)value );
            }
            else
            {
                this.addSingleParameter( paramName , value );
            }
        }

        public ColumnValueCondition( string columnExperssion , object value , string relationalOperator )
        {
            string paramName = "@" + columnExperssion.Replace(".", "__");
            this.columnExpression = columnExperssion;
            this.relationalOperator = relationalOperator.ToUpper();
            this.parameters = new List<Parameter>();


            if (value is string)
            {
                addSingleParameter( paramName , value );
            }
            else if (value is System.Collections.IEnumerable)
            {
                addMultuParameter( paramName , (System.Collections.IEnumerable)value );
            }
            else
            {
                this.addSingleParameter( paramName , value );
            }
        }

        public ColumnValueCondition( string columnExperssion , object value , string relationalOperator , string parameterName )
        {
            this.columnExpression = columnExperssion;
            this.relationalOperator = relationalOperator.ToUpper();
            this.parameters = new List<Parameter>();


            if (value is string)
            {
                this.addSingleParameter( parameterName , value );
            }
            else if (value is System.Collections.IEnumerable)
            {
                this.addMultuParameter( parameterName , (System.Collections.IEnumerable)value );
            }
            else
            {
                this.addSingleParameter( parameterName , value );
            }
        }
        
        
        private void addMultuParameter( string parameterName , System.Collections.IEnumerable values , OBVITIX.FieldProperties.FieldProperty p )
        {
            int idx = 0;

            foreach (object value in values)
            {
                addSingleParameter( parameterName + "_" + idx.ToString() , value , p );
                idx++;
            }
        }

        private void addSingleParameter( string parameterName , object value , OBVITIX.FieldProperties.FieldProperty p )
        {
            // This overload passes the FieldProperty to Parameter, while the overload without it
            // passes only the name and the value.
            Parameter param = new Parameter( parameterName , p , value );
            parameters.Add( param );
        }

        private void addMultuParameter( string parameterName , System.Collections.IEnumerable values )
        {
            int idx = 0;

            foreach (object value in values)
            {
                addSingleParameter( parameterName + "_" + idx.ToString() , value );
                idx++;
            }
        }

        private void addSingleParameter( string parameterName , object value )
        {
            Parameter param = new Parameter( parameterName , value );
            parameters.Add( param );
        }


        public override void buildExpression()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append( this.columnExpression );
            builder.Append( " " );
            builder.Append( this.relationalOperator );
            builder.Append( " " );

            if (this.relationalOperator == BETWEEN)
            {
                this.buildBetweenValueExpression( builder );
            }
            else if (this.relationalOperator == IN
                  || this.relationalOperator == NOT_IN)
            {
                this.buildInValueExpression( builder );
            }
            else
            {
                this.buildDefaultValueExperssion( builder );
            }


            builtExpression = builder.ToString();
        }

        private void buildBetweenValueExpression( StringBuilder builder )
        {
            builder.Append( parameters[0].ParameterName );
            builder.Append( " AND " );
            builder.Append( parameters[1].ParameterName );
        }

        /// <summary>
        /// Joins every parameter name with commas inside parentheses, so an empty collection
        /// renders "()".
        /// </summary>
        private void buildInValueExpression( StringBuilder builder )
        {
            builder.Append( "(" );
            for (int i = 0 ; i < parameters.Count; i++)
            {
                if (i > 0) builder.Append( "," );

                builder.Append( parameters[i].ParameterName );
            }
            builder.Append( ")" );

        }

        /// <summary>
        /// Every other operator, including LIKE and CONTAINS, shows only the first parameter. A
        /// collection value still binds all its parameters but the text references just the first
        /// one, and an empty collection makes the index throw.
        /// </summary>
        private void buildDefaultValueExperssion( StringBuilder builder )
        {
            builder.Append( parameters[0].ParameterName );
        }
    }
}
