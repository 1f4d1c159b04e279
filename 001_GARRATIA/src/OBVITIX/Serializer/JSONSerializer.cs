/*
 * Converts objects of one fixed type to and from JSON text. JSONConverter maps between the object
 * and an intermediate JSON form. Newtonsoft's JsonSerializer writes that form to a string, or
 * reads trimmed text back into a JavaScriptObject before converting it.
 */
namespace OBVITIX.Serializer {
    using System;

	using OBVITIX.Util;

	using System.IO;

	using Newtonsoft.Json;
	using Newtonsoft.Json.Converters;

	public class JSONSerializer {

		private System.Type mType;

		private JSONConverter mConverter;

		public JSONSerializer(Type t) {
			mType = t;
			mConverter = new JSONConverter(mType);
		}

		public string Serialize(object o) {

			object jo = mConverter.CreateElementCore(o, mType);

			Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();
			StringWriter sw = new StringWriter();

			serializer.Serialize(new JsonTextWriter(sw), jo);

			return sw.ToString();
		}

		public object Deserialize(string s) {

			string json = StringUtil.Trim(s);

			Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();

			// If the text does not deserialize to a JavaScriptObject, the `as` cast yields null,
			// and that null is handed to ParseElementCore.
			Newtonsoft.Json.JavaScriptObject jo = 
				serializer.Deserialize(
				new Newtonsoft.Json.JsonTextReader(new StringReader(json)), typeof(JavaScriptObject)) as JavaScriptObject;
			
			return mConverter.ParseElementCore(jo, mType);
		}

	}
}
