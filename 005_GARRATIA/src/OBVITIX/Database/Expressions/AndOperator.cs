/*
 * Operator expression whose built text is AND, padded by one space on each side.
 */
namespace OBVITIX.Database.Expressions
{
    /**
    * SQLの AND 演算子を含む式を表すクラスです．
    * */
    public class AndOperator : Operator
    {
		public override void buildExpression()
		{
            builtExpression = " AND ";
		}
    }
}
