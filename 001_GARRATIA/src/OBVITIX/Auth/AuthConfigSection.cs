/*
 * Maps the authentication settings section of the configuration file onto typed properties. Each
 * getter and setter goes through the base indexer, keyed by the attribute name declared in its
 * ConfigurationProperty. Two attributes are required; the rest fall back to the declared defaults
 * when they are absent.
 */
using System.Xml.Serialization;
using System.Configuration;

namespace OBVITIX.Auth
{
    // Config.config で、ユーザ認証用のプロパティを定義するクラス
    public class AuthConfigSection : ConfigurationSection
    {
        public AuthConfigSection()
        {
        }

        /// <summary>
        /// IsRequired makes the configuration system reject the section when this attribute is
        /// missing. The indexer key must stay identical to the attribute name.
        /// </summary>
        [ConfigurationProperty("providerClass", IsRequired = true)]
        public string ProviderClass {
            get { return (string) this["providerClass"];}
            set { this["providerClass"] = value; }
        }

        [ConfigurationProperty("storageClass", IsRequired = true)]
        public string StorageClass {
            get { return (string) this["storageClass"];}
            set { this["storageClass"] = value; }
        }

        /// <summary>
        /// Defaults to an empty string when the attribute is absent, so callers get text rather
        /// than null.
        /// </summary>
        [ConfigurationProperty("hashMethod", DefaultValue = "")]
        public string HashMethod {
            get { return (string) this["hashMethod"];}
            set { this["hashMethod"] = value; }
        }

        [ConfigurationProperty("sessionName", DefaultValue = "AUTH")]
        public string sessionName
        {
            get { return (string)this["sessionName"]; }
            set { this["sessionName"] = value; }
        }

        /// <summary>
        /// The getter casts the stored object to int; the default is declared as the text "8".
        /// </summary>
        [ConfigurationProperty("saltLength", DefaultValue = "8")]
        public int SaltLength {
            get { return (int)this["saltLength"];}
            set { this["saltLength"] = value; }
        }

        /// <summary>
        /// Absent attributes give "default" here, "BASE64" for encode and "AUTH" for sessionName.
        /// </summary>
        [ConfigurationProperty("connection", DefaultValue = "default")]
        public string Connection {
            get { return (string)this["connection"];}
            set { this["connection"] = value; }
        }

        [ConfigurationProperty("encode", DefaultValue = "BASE64")]
        public string Encode {
            get { return (string)this["encode"];}
            set { this["encode"] = value; }
        }

        [ConfigurationProperty("option", DefaultValue = "")]
        public string Option {
            get { return (string)this["option"];}
            set { this["option"] = value; }
        }


    }
}
