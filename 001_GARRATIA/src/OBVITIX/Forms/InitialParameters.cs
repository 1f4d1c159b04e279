/*
 * Holds named parameters as an ordered list of key/value pairs. It can load them from a JSON
 * object with Newtonsoft's JavaScriptObject, and write them back as JSON or as a key=value query
 * string. set keeps each name unique, while fromJSONString replaces the whole list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.IO;
using Newtonsoft.Json;

namespace OBVITIX.Forms
{
    public class InitialParameters
    {
        private List<KeyValuePair<string, object>> parameters;

        public InitialParameters()
        {
            this.clear();
        }

        public void clear()
        {
            this.parameters = new List<KeyValuePair<string, object>>();
        }

        /// <summary>
        /// Linear search that returns the first matching index, or -1 when the name is absent.
        /// </summary>
        private int indexOf(string name)
        {
            return this.parameters.FindIndex(
                delegate(KeyValuePair<string, object> kv) { return kv.Key == name; });
        }

        private int indexOf(string name, int start)
        {
            return this.parameters.FindIndex(
                start, delegate(KeyValuePair<string, object> kv) { return kv.Key == name; });
        }

        public bool nameExists(string name)
        {
            return this.indexOf(name) >= 0;
        }

        /// <summary>
        /// Returns null both for a missing name and for a stored null; nameExists tells the two
        /// apart.
        /// </summary>
        public object get(string name)
        {
            int i = this.indexOf(name);
            if (i < 0)
                return null;
            else
                return this.parameters[i].Value;
        }

        /// <summary>
        /// An existing name is replaced in place and keeps its position; a new name is appended at
        /// the end.
        /// </summary>
        public void set(string name, object value)
        {
            KeyValuePair<string, object> kv = new KeyValuePair<string, object>(name, value);
            int i = this.indexOf(name);
            if (i < 0)
            {
                this.parameters.Add(kv);
            }
            else
            {
                this.parameters[this.indexOf(name)] = kv;
            }
        }

        public object this[string name]
        {
            get { return this.get(name); }
            set { this.set(name, value); }
        }

        /// <summary>
        /// Always discards the current parameters first. Null, empty or any text not starting with
        /// "{" (including leading whitespace) leaves the list empty without error. Values are
        /// stored exactly as the deserializer produced them.
        /// </summary>
        public void fromJSONString(string jsonString)
        {
            this.parameters = new List<KeyValuePair<string,object>>();
            if (string.IsNullOrEmpty(jsonString))
            {
                return;
            }
            if (!jsonString.StartsWith("{")) {
                return;
            }
            JsonSerializer serializer = new JsonSerializer();
            JavaScriptObject js = serializer.Deserialize(new JsonTextReader(new StringReader(jsonString)), typeof(JavaScriptObject)) as JavaScriptObject;
            foreach (string k in js.Keys)
            {
                this.parameters.Add(new KeyValuePair<string,object>(k, js[k]));
            }
        }

        public virtual void fromQueryString(string queryString)
        {
            throw new Exception("method not implemented");
        }

        public string toJSONString(object o)
        {
            JavaScriptObject js = new JavaScriptObject();
            JsonSerializer serializer = new JsonSerializer();
            StringWriter writer = new StringWriter();

            // Pairs are added in list order; set never creates duplicate names, so Add does not
            // meet the same key twice.
            foreach (KeyValuePair<string, object> kv in this.parameters)
            {
                js.Add(kv.Key, kv.Value);
            }

            serializer.Serialize(writer, js);

            return writer.ToString();
        }

        /// <summary>
        /// Pairs are joined with "&amp;" in list order. Example: a=1 then b="x" give "a=1&amp;b=x"
        /// if StringUtil.StringValue renders them as 1 and x.
        /// </summary>
        public virtual string toQuueryString(object o)
        {
            StringBuilder sb = new StringBuilder();

            foreach (KeyValuePair<string, object> kv in this.parameters)
            {
                if (sb.Length > 0)
                    sb.Append("&");
                sb.Append(kv.Key + "=" + OBVITIX.Util.StringUtil.StringValue(kv.Value));
            }
            return sb.ToString();
        }
    }
}
