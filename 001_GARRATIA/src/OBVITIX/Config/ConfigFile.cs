/*
 * Abstract access to application settings, connection strings and sections, each lookup supplied
 * by a subclass. GetBaseConfig returns an ExtConfig's own config field, or otherwise
 * ConfigFactory.OpenAppConfig().
 */
using System.Configuration;
using System.Security.Permissions;
using System.Web;
using System.Web.Caching;
using System.Security.Cryptography;

using OBVITIX.Util;

namespace OBVITIX.Config
{
    /// <summary>
    /// Summary description for ConfigFile.
    /// </summary>
    public abstract class ConfigFile
    {
        /// <summary>
        /// Assigned by code in this assembly and returned as is by GetCommonConfig, so it is null
        /// until assigned.
        /// </summary>
        internal System.Configuration.Configuration commonConfig;

        // Methods
        public abstract string GetAppSettingString(string key, string defaultValue);
        public abstract int GetAppSettingInt(string key, int defaultValue);
        public abstract string GetConnectionString(string name);
        public abstract System.Configuration.ConfigurationSection GetSection(string sectionName);
        

        public abstract string GetAppSettingString(string key);

        public System.Configuration.Configuration GetCommonConfig() 
        {
            return this.commonConfig;
        }
        public System.Configuration.Configuration GetBaseConfig() 
        {
            return this is ExtConfig ? ((ExtConfig)this).config : ConfigFactory.OpenAppConfig();
        }
    }
}
