/*
 * Reads settings through ConfigurationManager: app settings by key with a fallback default, and
 * configuration sections by name.
 */
using System;
using System.Configuration;
using System.Xml.Schema;
using OBVITIX.IO;
using OBVITIX.Util;

namespace OBVITIX.Config
{
    /// <summary>
    /// Defaultコンフィグ。
    /// </summary>
    public class DefaultConfig : ConfigFile
    {

        /// <summary>
        /// アプリケーション設定キー
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="defaultValue">既定値</param>
        /// <returns>値</returns>
        public override string GetAppSettingString(string key, string defaultValue)
        {
            // AppSettings gives null for a missing key; a key that is present with an empty value
            // returns "" rather than the default.
            string s = ConfigurationManager.AppSettings[key];
            if (s == null)
            {
                return defaultValue;
            }
            else
            {
                return s;                
            }
        }

        /// <summary>
        /// アプリケーション設定キー
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="defaultValue">既定値</param>
        /// <returns>値</returns>
        public override int GetAppSettingInt(string key,int defaultValue)
        {
            // Only a missing key gives the default; a present value, even an empty one, goes to
            // NumberUtil for parsing.
            string s = ConfigurationManager.AppSettings[key];
            if (s == null)
            {
                return defaultValue;
            }
            else
            {
                return NumberUtil.Value<Int32>(s);
            }
        }

        /// <summary>
        /// 接続文字列
        /// </summary>
        /// <param name="name">キー</param>
        /// <returns>値</returns>
        public override string GetConnectionString(string name)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// 指定したセクションを取得する。
        /// </summary>
        /// <param name="sectionName">セクション名</param>
        /// <returns>セクション</returns>
        public override System.Configuration.ConfigurationSection GetSection(string sectionName)
        {
            // ConfigurationManager.GetSection yields null for a section that is not declared, and
            // the cast passes null through; a section object of another type makes the cast throw.
            return (System.Configuration.ConfigurationSection)System.Configuration.ConfigurationManager.GetSection(sectionName);
        }


        /// <summary>
        /// アプリケーション設定キー
        /// </summary>
        /// <param name="key">キー</param>
        /// <returns>値</returns>
        public override string GetAppSettingString(string key)
        {
            // With no default given, a missing key yields "".
            return GetAppSettingString(key,"");
        }
    }
}
