/*
 * Serializer abstraction over text readers and writers; ObjectSerializer binds one target type to
 * a SerializeDriver and forwards each call along with that type.
 */
using System;
using System.IO;

namespace OBVITIX.Serializer
{
	public abstract class Serializer
	{
		public abstract void Serialize(TextWriter writer, Object target);
		public abstract Object Deserialize(TextReader reader);
	}

	public class ObjectSerializer : Serializer
	{
		private System.Type type;
		private OBVITIX.Serializer.Drivers.SerializeDriver driver;

		public ObjectSerializer(System.Type t, Drivers.SerializeDriver d)
		{
			type = t;
			driver = d;
		}

		public override void Serialize(TextWriter writer, Object target)
		{
			// The stored type is passed on every call.
			driver.Serialize(type, writer, target);
		}

		public override Object Deserialize(TextReader reader)
		{
			return driver.Deserialize(type, reader);
		}

	}
}
