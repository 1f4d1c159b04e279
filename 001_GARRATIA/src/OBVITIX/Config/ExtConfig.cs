/*
 * Reads settings from a separately opened config file, then falls back to its commonConfig file,
 * then to a default. Every lookup checks config first and commonConfig second, so a key present in
 * both takes its value from config.
 */
using System.Configuration;

namespace OBVITIX.Config
{
    /// <summary>
    /// ExtConfigで参照する exe.configファイルからのコンフィグ参照オブジェクトです
    /// DefaultConfigを介在させないのは、参照ファイルが異なるのでプロパティの取得が出来なくなるためです。
    /// 拡張モジュールは各自実装するように
    /// </summary>
    public class ExtConfig : ConfigFile
    {
        internal Configuration config;

        public override string GetAppSettingString(string key, string defaultValue)
        {
            string str = "";
            //コンフィグの値取得
            KeyValueConfigurationElement element = config.AppSettings.Settings[key];
            // A key present with an empty value returns "" from config without consulting
            // commonConfig; only an absent key falls through.
            str = element != null ? element.Value : null;

            if (str != null) return str;

            //共通コンフィグの値取得
            if (commonConfig != null)
            {
                KeyValueConfigurationElement val = commonConfig.AppSettings.Settings[key];

                if (val != null)
                {
                    str = commonConfig.AppSettings.Settings[key].Value;

                    if (str != null) return str;
                }
            }

            //デフォルトの設定
            str = defaultValue;

            return str;
        }

        public override string GetAppSettingString(string key)
        {
            return GetAppSettingString(key, "");
        }

        /// <summary>
        /// Values from config are converted by NumberUtil.IntValue, and values from commonConfig by
        /// int.Parse. A key absent from commonConfig gives a null element whose .Value access
        /// throws; that exception, and any parse failure, lands in the catch and yields
        /// defaultValue.
        /// </summary>
        public override int GetAppSettingInt(string key, int defaultValue)
        {
            try
            {
                string str = "";
                //コンフィグの値取得
                str = config.AppSettings.Settings[key] != null ? config.AppSettings.Settings[key].Value : null;

                if (str != null) return OBVITIX.Util.NumberUtil.IntValue(str);

                //共通コンフィグの値取得
                if (commonConfig != null)
                {
                    str = commonConfig.AppSettings.Settings[key].Value;

                    if (str != null) return int.Parse(str);
                }
                
                return defaultValue;
            }
            catch
            {
                return defaultValue;
            }
        }

        public override string GetConnectionString(string name)
        {
            string str = "";
            //コンフィグの値取得
            str = config.ConnectionStrings.ConnectionStrings[name] != null ? config.ConnectionStrings.ConnectionStrings[name].ConnectionString : null;

            if (str != null) return str;

            //共通コンフィグの値取得
            if (commonConfig != null)
            {
                // Here an empty connection string in commonConfig counts as missing. The last
                // fallback is the first entry of config's connection string collection rather than
                // a default argument.
                str = commonConfig.ConnectionStrings.ConnectionStrings[name] != null ? commonConfig.ConnectionStrings.ConnectionStrings[name].ConnectionString : "";

                if (str != "") return str;
            }
            return config.ConnectionStrings.ConnectionStrings[0].ConnectionString;
        }

        public override ConfigurationSection GetSection(string sectionName)
        {
            ConfigurationSection configSection = null;

            //コンフィグの値取得
            configSection = config.GetSection(sectionName);
            if (configSection != null) return configSection;
            
            //共通コンフィグの値取得
            if (commonConfig != null)
            {
                configSection = commonConfig.GetSection(sectionName);

                if (configSection != null) return configSection;
            }

            // Null means neither file declares the section, so a caller's cast of the result also
            // gives null.
            return null;
        }
    }
}
