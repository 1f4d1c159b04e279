// Stands in for Newtonsoft.Json.JavaScriptObject of Json.NET 1.x, which no Json.NET served here (9.0.1 and later) has:
// a JSON object as a dictionary of names to values (string, long, double, bool, null, JavaScriptObject, JavaScriptArray).
using System.Collections.Generic;

namespace Newtonsoft.Json
{
    [JsonConverter(typeof(JavaScriptValueConverter))]
    public class JavaScriptObject : Dictionary<string, object>
    {
    }
}
