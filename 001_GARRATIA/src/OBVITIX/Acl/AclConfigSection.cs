/*
 * Holds a configuration section whose attributes name the provider class, the connection string
 * entry and the role, resource and rule classes. Each property reads and writes the base
 * ConfigurationSection indexer under the same key as its ConfigurationProperty attribute.
 */
using System.Configuration;

namespace OBVITIX.Acl
{
    public class AclConfigSection : ConfigurationSection
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AclConfigSection()
            : base(){}

        /// <summary>
        ///  アクセス制御情報プロバイダのフルクラス名を指定する
        /// </summary>
        [ConfigurationProperty("providerClass", IsRequired = true)]
        public string ProviderClass
        {
            // providerClass has no default and is required, so a section without it fails when the
            // configuration system loads the section.
            get { return (string)this["providerClass"]; }
            set { this["providerClass"] = value; }
        }

        /// <summary>
        ///  データベースに接続するための接続文字列のname属性値を指定する
        /// </summary>
        [ConfigurationProperty("connection", DefaultValue = "default")]
        public string Connection
        {
            // Falls back to "default" when the attribute is absent; the value is the name of a
            // connection string entry, not the connection string itself.
            get { return (string)this["connection"]; }
            set { this["connection"] = value; }

        }

        /// <summary>
        ///  アクセス制御クラスとして使うロール情報クラスのフルクラス名を指定する
        /// </summary>
        [ConfigurationProperty("roleClass", DefaultValue = "OBVITIX.Acl.DefaultAclRole,OBVITIX")]
        public string RoleClass
        {
            // This default and the two below use the "TypeName,AssemblyName" form, so they resolve
            // to classes in the OBVITIX assembly unless overridden.
            get { return (string)this["roleClass"]; }
            set { this["roleClass"] = value; }

        }

        /// <summary>
        ///  アクセス制御クラスとして使うリソースクラスのフルクラス名を指定する
        /// </summary>
        [ConfigurationProperty("resourceClass", DefaultValue = "OBVITIX.Acl.DefaultAclResource,OBVITIX")]
        public string ResourceClass
        {
            get { return (string)this["resourceClass"]; }
            set { this["resourceClass"] = value; }

        }

        /// <summary>
        ///  アクセス制御クラスとして使うルールクラスのフルクラス名を指定する
        /// </summary>
        [ConfigurationProperty("ruleClass", DefaultValue = "OBVITIX.Acl.DefaultAclRule,OBVITIX")]
        public string RuleClass
        {
            get { return (string)this["ruleClass"]; }
            set { this["ruleClass"] = value; }

        }
    }
}
