
/*
 * A tree node that carries a Data payload of type T, initially default(T).
 */
namespace OBVITIX.Models
{
    public class GenericTreeNode<T> : TreeNode where T : new()
    {
        public T Data;

        public GenericTreeNode() {
            this.Data = default(T);
        }
    }
}
