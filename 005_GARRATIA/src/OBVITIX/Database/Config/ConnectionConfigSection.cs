/*
 * Configuration section with two timeout settings, each defaulting to 15 and validated to lie
 * between 0 and 1800, plus a default collection of connection entries.
 */
using System.Configuration;

namespace OBVITIX.Database.Config {
	public class ConnectionConfigSection : ConfigurationSection {
		[IntegerValidator(MinValue = 0, MaxValue = 1800), ConfigurationPropertyAttribute("defaultConnectionTimeout", DefaultValue = 15)]
		public int DefaultConnectionTimeout {
			get { return (int)this["defaultConnectionTimeout"]; }
			set { this["defaultConnectionTimeout"] = value; }
		}

		[IntegerValidator(MinValue = 0, MaxValue = 1800), ConfigurationPropertyAttribute("defaultCommandTimeout", DefaultValue = 15)]
		public int DefaultCommandTimeout {
			get { return (int)this["defaultCommandTimeout"]; }
			set { this["defaultCommandTimeout"] = value; }
		}

		[ConfigurationProperty("", IsDefaultCollection = true), ConfigurationCollection(typeof(ConnectionConfigElementCollection), AddItemName = "add", ClearItemsName = "clear", RemoveItemName = "remove")]
		public ConnectionConfigElementCollection ConnectionConfigs {
			// The empty property name marks the collection as the section's default, so add, clear
			// and remove elements sit directly inside the section.
			get { return (ConnectionConfigElementCollection)this[""]; }
		}
	}
}
