/*
 * An operator whose built expression is the empty string, so it adds no text.
 */
namespace OBVITIX.Database.Expressions
{
    public class NullOperator : Operator
    {
        public override void buildExpression()
        {
            this.builtExpression = "";
        }
    }
}
