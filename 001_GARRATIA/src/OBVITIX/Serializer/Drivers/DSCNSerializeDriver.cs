/*
 * An internal class with no members; it holds no state and defines no behavior.
 */
namespace OBVITIX.Serializer.Drivers
{
    class DSCNSerializeDriver
    {
    }
}
