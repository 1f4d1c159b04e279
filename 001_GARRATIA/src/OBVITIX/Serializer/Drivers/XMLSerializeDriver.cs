/*
 * Serializer driver backed by XmlSerializer. Each call builds a new serializer for the given type
 * and then writes to, or reads from, the supplied text stream.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace OBVITIX.Serializer.Drivers
{
	public class XMLSerializeDriver : SerializeDriver
	{
		internal override void Serialize(System.Type t, System.IO.TextWriter writer, object o)
		{
			XmlSerializer serializer = new XmlSerializer(t);
			serializer.Serialize(writer, o);
		}
	
		internal override object Deserialize(System.Type t, System.IO.TextReader reader)
		{
			XmlSerializer serializer = new XmlSerializer(t);
			return serializer.Deserialize(reader);
		}
	}

}
