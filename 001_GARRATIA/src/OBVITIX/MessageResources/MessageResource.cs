/*
 * Wraps a ResourceManager to read message strings and integers by key.
 */
using System;
using System.Resources;
using OBVITIX.Util;

namespace OBVITIX.MessageResources
{
    /// <summary>
    /// MessageResource クラスです。
    /// </summary>
    public class MessageResource
    {
        System.Resources.ResourceManager resource;

        private MessageResource()
        {
        }

        public MessageResource(ResourceManager resource)
        {
            this.resource = resource;
        }

        [Obsolete("MessageResource#GetStringを使用してください。")]
        public string Get(string key)
        {
            return GetString(key);
        }

        public string GetString(string key) 
        {
            String str = resource.GetString(key);
            // Turns the two-character sequences backslash-r, backslash-n and backslash-t stored in
            // resources into real carriage return, line feed and tab characters.
            return str.Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\t", "\t");
        }

        public int GetInt(string key)
        {
            String str = resource.GetString(key);
            // The raw string is converted without the escape replacement that GetString applies.
            return NumberUtil.Value<int>(str);
        }
    }
}
