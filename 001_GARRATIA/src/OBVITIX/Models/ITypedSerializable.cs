/*
 * Requires a __TypeName string, serialized by XmlSerializer as an attribute.
 */
using System.Xml.Serialization;

namespace OBVITIX.Models
{
    public interface ITypedSerializable
    {
        [XmlAttribute]
        string __TypeName { get;set;}
    }
}
