/*
 * Builds the text of a comparison between two columns, such as a join condition, into
 * builtExpression. Columns are given either as ready names or as FieldProperty objects whose full
 * names are read only when buildExpression runs. The operator defaults to EQUAL and is upper-cased
 * when given, so "like" is written as LIKE.
 */
using System.Text;

namespace OBVITIX.Database.Expressions
{
    /// <summary>
    /// Condition between two columns (e.g. join condition "a.id = b.a_id").
    /// </summary>
    public class RelationCondition : Expression
    {
        private string leftColumn;

        private string rightColumn;

        private string relationalOperator;

        private OBVITIX.FieldProperties.FieldProperty leftProperty;

        private OBVITIX.FieldProperties.FieldProperty rightProperty;

        public RelationCondition( string leftColumn , string rightColumn )
        {
            this.leftColumn = leftColumn;
            this.rightColumn = rightColumn;
            this.relationalOperator = EQUAL;
        }

        public RelationCondition( string leftColumn , string rightColumn , string relationalOperator )
        {
            this.leftColumn = leftColumn;
            this.rightColumn = rightColumn;
            this.relationalOperator = relationalOperator.ToUpper();
        }

        public RelationCondition( OBVITIX.FieldProperties.FieldProperty leftColumn , OBVITIX.FieldProperties.FieldProperty rightColumn )
        {
            this.leftProperty = leftColumn;
            this.rightProperty = rightColumn;
            this.relationalOperator = EQUAL;
        }

        public RelationCondition( OBVITIX.FieldProperties.FieldProperty leftColumn , OBVITIX.FieldProperties.FieldProperty rightColumn , string relationalOperator )
        {
            this.leftProperty = leftColumn;
            this.rightProperty = rightColumn;
            this.relationalOperator = relationalOperator.ToUpper();
        }

        public override void buildExpression()
        {
            // table alias of a property may be set after construction (Association)
            if (this.leftProperty != null) this.leftColumn = this.leftProperty.FullName();
            // A property side overwrites the string for that side on every build, so calling
            // buildExpression after an alias change picks up the new name.
            if (this.rightProperty != null) this.rightColumn = this.rightProperty.FullName();

            StringBuilder builder = new StringBuilder();
            builder.Append( this.leftColumn );
            builder.Append( " " );
            builder.Append( this.relationalOperator );
            builder.Append( " " );
            // Only spaces are added around the operator, with no quoting or parentheses, so the
            // column strings must already be in their final SQL form.
            builder.Append( this.rightColumn );

            builtExpression = builder.ToString();
        }
    }
}
