/*
 * Internal CSV serialization driver type with only an empty constructor.
 */
namespace OBVITIX.Serializer.Drivers
{
    class CSVSerializeDriver
    {
        public CSVSerializeDriver()
        {
        }
    }
}
