/*
 * Maps the children of a log configuration section to LogConfigSettingElement objects keyed by
 * name, honouring add, remove and clear tags, and offers a typed lookup by that name.
 */
using System;
using System.Configuration;

namespace OBVITIX.Config
{
    /// <summary>
    /// logセクションの要素(LogConfigSettingElement)のコレクション
    /// </summary>
    public class LogConfigSettingCollection : ConfigurationElementCollection
    {
        public LogConfigSettingCollection() : base() { }

        /// <summary>
        /// コレクションの種類を取得します。
        /// </summary>
        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.AddRemoveClearMap; }
        }

        /// <summary>
        /// 格納する要素を作成します。
        /// </summary>
        protected override ConfigurationElement CreateNewElement()
        {
            return new LogConfigSettingElement();
        }

        /// <summary>
        /// 要素のキー(name)を取得します。
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((LogConfigSettingElement)element).Name;
        }

        /// <summary>
        /// 名前で要素を取得します。無い場合はnullを返します。
        /// </summary>
        public new LogConfigSettingElement this[string name]
        {
            // BaseGet returns null for an unknown key, so callers must check the result. The new
            // modifier hides the base string indexer, so the lookup comes back already typed.
            get { return (LogConfigSettingElement)BaseGet(name); }
        }
    }
}
