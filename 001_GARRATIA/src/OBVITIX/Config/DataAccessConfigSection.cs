/*
 * Binds a custom configuration section holding two integer timeouts and an unnamed default
 * collection of entries, all read and written through the ConfigurationSection indexer by
 * attribute name.
 */
using System.Configuration;


namespace OBVITIX.Config
{
	public class DataAccessConfigSection : ConfigurationSection
	{
       public DataAccessConfigSection()
		{}

        /// <summary>
        /// Both timeouts accept 0 to 1800 and fall back to 15 when the attribute is absent; a value
        /// outside that range is rejected by the validator when the section is loaded or the
        /// property is set.
        /// </summary>
        [IntegerValidator(MinValue = 0, MaxValue = 1800)]
        [ConfigurationProperty("defaultConnectionTimeout", DefaultValue = 15)]
        public int DefaultConnectionTimeout
        {
            get
            {
                return (int)this["defaultConnectionTimeout"];
            }
            set
            {
                this["defaultConnectionTimeout"] = value;
            }
        }

        [IntegerValidator(MinValue = 0, MaxValue = 1800)]
        [ConfigurationProperty("defaultCommandTimeout", DefaultValue = 15)]
        public int DefaultCommandTimeout
        {
            get
            {
                return (int)this["defaultCommandTimeout"];
            }
            set
            {
                this["defaultCommandTimeout"] = value;
            }
        }

        /// <summary>
        /// The empty name plus IsDefaultCollection lets add, clear and remove elements sit directly
        /// inside the section element.
        /// </summary>
        [ConfigurationProperty("", IsDefaultCollection = true)]
        [ConfigurationCollection(typeof(DataAccessConfigCollection), AddItemName = "add", ClearItemsName = "clear", RemoveItemName = "remove")]
        public DataAccessConfigCollection DataAccessConfigs
        {
            get { return (DataAccessConfigCollection) this[""]; }
        }
	}
}
