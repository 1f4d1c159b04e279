/*
 * Lets the configuration system read a dataAccess section as a keyed list of connection
 * definitions. Each child element becomes a DataAccessConfigElement stored under its required name
 * attribute, and add, remove and clear child tags are honoured.
 */
using System.Configuration;


namespace OBVITIX.Config
{
	/// <summary>
	/// dataAccessセクションの接続定義(DataAccessConfigElement)のコレクション
	/// </summary>
	public class DataAccessConfigCollection : ConfigurationElementCollection
	{
		public DataAccessConfigCollection()
		{}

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
			return new DataAccessConfigElement();
		}

		/// <summary>
		/// 要素のキー(name)を取得します。
		/// </summary>
		protected override object GetElementKey(ConfigurationElement element)
		{
			// The name is the map key, so entries are found and removed by name. An element
			// without a name fails the required-attribute check when the section is read.
			return ((DataAccessConfigElement)element).Name;
		}
	}

	/// <summary>
	/// dataAccessセクションの接続定義
	/// </summary>
	public class DataAccessConfigElement : ConfigurationElement
	{
		[ConfigurationProperty("name", IsRequired = true)]
		public string Name
		{
			get { return (string)this["name"]; }
			set { this["name"] = value; }
		}
	}
}
