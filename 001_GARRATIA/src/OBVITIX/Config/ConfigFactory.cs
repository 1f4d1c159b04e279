/*
 * Locates and opens .NET configuration files and wraps them as ConfigFile objects. The name
 * "app.config" yields a DefaultConfig. Any other name is searched for on disk, opened as an
 * ExtConfig and cached by name in a static dictionary. Both kinds may name a second file in the
 * "common.config" app setting; that file is opened and attached as commonConfig. File lookup runs
 * from GetBaseConfig through the three-folder overload down to OpenConfigFile, which returns null
 * when the file does not exist.
 */
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using OBVITIX.Log;

namespace OBVITIX.Config
{
    /// <summary>
    /// ConfigFactory クラスです。
    /// コンフィグファイルを取得する際に使用します。
    /// </summary>
    public class ConfigFactory
    {
        private static Dictionary<string, ConfigFile> configs = new Dictionary<string,ConfigFile>();

        /// <summary>
        /// OFWのデフォルトコンフィグファイルからのコンフィグオブジェクトを取得します。
        /// </summary>
        /// <returns>app.config を参照しているコンフィグオブジェクト</returns>
        public static ConfigFile GetConfig()
        {
            return GetConfig("app.config");
        }

        /// <summary>
        /// 別モジュールのコンフィグオブジェクトを取得します。
        /// </summary>
        /// <param name="name">コンフィグファイル名</param>
        /// <returns>コンフィグオブジェクト</returns>
        public static ConfigFile GetConfig(string name)
        {
            // Only ExtConfig objects are stored here. The app.config branch adds nothing to the
            // dictionary, so each call for it builds a new DefaultConfig and reopens its common
            // file.
            if (configs.ContainsKey(name))
            {
                return configs[name];
            }
            else if (name == "app.config")
            {
                DefaultConfig defaultConfig = new DefaultConfig();
                
                // 共通コンフィグが指定されていれば共通コンフィグを設定する
                if (defaultConfig.GetAppSettingString("common.config") != null)
                {
                    // The common file path goes to OpenConfigFile with an empty base, and
                    // Path.Combine("", name) returns name unchanged, so a relative path resolves
                    // against the current directory. If that file does not exist, commonConfig
                    // stays null.
                    defaultConfig.commonConfig = OpenConfigFile("", defaultConfig.GetAppSettingString("common.config"));
                }

                return defaultConfig;
            }
            else
            {
                ExtConfig extConfig = new ExtConfig();
                extConfig.config = GetBaseConfig(name);

                // 共通コンフィグが指定されていれば共通コンフィグを設定する
                if (extConfig.config.AppSettings.Settings["common.config"] != null)
                {
                    extConfig.commonConfig = OpenConfigFile("", extConfig.config.AppSettings.Settings["common.config"].Value);
                }

                // A later call with the same name returns this cached object, so later edits to
                // the file on disk are not read again.
                configs[name] = extConfig;
                return extConfig;
            }
        }

        internal static Configuration OpenAppConfig()
        {
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            return configuration;
        }

        /// <summary>
        /// 設定ファイルがある場所を探して返却する
        /// 提供順位 1.アプリケーションディレクトリ 2.カレントディレクトリ 3.ベースディレクトリ
        /// </summary>
        /// <param name="name">設定ファイル名</param>
        /// <returns></returns>
        private static Configuration GetBaseConfig(string name)
        {
            // This is the directory of the manifest module of the assembly holding this class,
            // which may differ from both the entry program's folder and the current directory.
            string appDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

            string currentDir = Directory.GetCurrentDirectory();

            // Example with name x.config, assembly directory A and current directory C: the
            // candidates are A/x.config, A/config/x.config and A/../config/x.config, then the same
            // three under C, then x.config, config/x.config and ../config/x.config. The first one
            // that exists wins.
            Configuration configTmp = GetBaseConfig(appDir, name);
            if (configTmp != null)
            {
                return configTmp;
            }
            configTmp = GetBaseConfig(currentDir, name);
            if (configTmp != null)
            {
                return configTmp;
            }
            // GetBaseConfig("") => GetBaseConfig(Directory.GetCurrentDirectory()) 呼び出し元では指定がある場合 Directory.GetCurrentDirectory() へフォールバックされます。
            configTmp = GetBaseConfig("", name);
            if (configTmp != null)
            {
                return configTmp;
            }

            return null;
        }

        /// <summary>
        /// 各設定ファイルがある場所を探して返却する
        /// 提供順位 1.ベースディレクトリ 2.ベースディレクトリ/config 3.ベースディレクトリ/../config
        /// </summary>
        /// <param name="basePath">基準となるパス</param>
        /// <param name="name">設定ファイル名</param>
        /// <returns>アプリケーションの設定情報 見つからない場合はnull</returns>
        private static Configuration GetBaseConfig(string basePath, string name)
        {
            Configuration configTmp = OpenConfigFile(basePath, name);
            if (configTmp != null)
            {
                return configTmp;
            }
            configTmp = OpenConfigFile(Path.Combine(basePath, "config"), name);
            if (configTmp != null)
            {
                return configTmp;
            }
            configTmp = OpenConfigFile(Path.Combine(basePath, "..", "config"), name);
            if (configTmp != null)
            {
                return configTmp;
            }

            return null;
        }

        /// <summary>
        /// 指定された設定ファイル名からOpenConfigFileを行う
        /// 
        /// -------------対象とする宣言--------------
        /// &lt;?xml version="1.0" encoding="utf-8" ?&gt;
        /// &lt;configuration&gt;
        /// &lt;configSections&gt;
        /// &lt;section name="testSection" type="OBVITIX.Test.Config.TestConfigSection, OBVITIX.Test" /&gt;
        /// &lt;/configSections&gt;
        /// &lt;testSection testParam1="あああああ" testParam2="いいいいい" /&gt;
        /// &lt;/configuration&gt;
        /// -------------対象とする宣言--------------
        /// 
        /// </summary>
        /// <param name="basePath">設定ファイルのパス</param>
        /// <param name="name">設定ファイル名</param>
        /// <returns>開くことが出来た場合  指定ファイルが見つからない場合はnullを返却</returns>
        private static Configuration OpenConfigFile(string basePath, string name)
        {
            // 対象の設定ファイルの存在チェック
            string targetFilePath = Path.Combine(basePath, name);
            // Returning null for a missing file is what lets each caller move on to its next
            // candidate folder.
            if (!File.Exists(targetFilePath))
            {
                return null;
            }

            // Mapping the file as the exe-level config with ConfigurationUserLevel.None opens that
            // one file, layered over machine-level settings, instead of the running program's own
            // config.
            ExeConfigurationFileMap map = new ExeConfigurationFileMap();
            map.ExeConfigFilename = targetFilePath;
                        
            // 指定のファイル名から設定ファイルの情報を返却
            Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);

            return configuration;
        }
    }
}
