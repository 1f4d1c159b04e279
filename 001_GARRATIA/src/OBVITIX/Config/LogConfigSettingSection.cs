/*
 * Defines a System.Configuration section whose entries each describe one log setup by name, writer
 * class, free-form parameter string and level.
 */
using System;
using System.Configuration;

namespace OBVITIX.Config
{
    public class LogConfigSettingSection : ConfigurationSection
    {
        public LogConfigSettingSection() { }
        /// <summary>
        /// An empty property name with IsDefaultCollection lets add, clear and remove tags sit
        /// directly inside the section element, with no wrapping element.
        /// </summary>
        [ConfigurationProperty("", IsDefaultCollection = true)]
        [ConfigurationCollection(typeof(LogConfigSettingCollection), AddItemName = "add", ClearItemsName = "clear", RemoveItemName = "remove")]
        public LogConfigSettingCollection LogConfigs
        {
            get
            {
                return (LogConfigSettingCollection)base[""];
            }
        }
    }
    public class LogConfigSettingElement : ConfigurationElement
    {
        /// <summary>
        /// Marked required, so loading a section with an entry that lacks name fails with a
        /// configuration error.
        /// </summary>
        [ConfigurationProperty("name", IsRequired = true)]
        public string Name
        {
            get { return (String)this["name"]; }
            set { this["name"] = value; }
        }
        /// <summary>
        /// Given as "type,assembly" text; when the attribute is left out, the default writer type
        /// is used.
        /// </summary>
        [ConfigurationProperty("writerClass", DefaultValue = "OBVITIX.Log.DefaultLogWriter,OBVITIX.Common")]
        public string WriterClass
        {
            get { return (String)this["writerClass"]; }
            set { this["writerClass"] = value; }
        }
        [ConfigurationProperty("parameter")]
        public string Paramter
        {
            get { return (String)this["parameter"]; }
            set { this["parameter"] = value; }
        }
        [ConfigurationProperty("logLevel", DefaultValue = "FATAL")]
        public string LogLevel
        {
            get { return (string)this["logLevel"]; }
            set { this["logLevel"] = value; }
        }
    }
}
