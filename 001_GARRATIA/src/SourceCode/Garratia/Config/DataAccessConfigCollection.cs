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
			return ((DataAccessConfigElement)element).Name;
		}

		/// <summary>
		/// 名前で接続定義を取得します。無い場合はnullを返します。
		/// </summary>
		public new DataAccessConfigElement this[string name]
		{
			get { return (DataAccessConfigElement)BaseGet(name); }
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

		[ConfigurationProperty("className", DefaultValue = "OBVITIX.Database.Driver.SqlServerConnection,OBVITIX.Database")]
		public string ClassName
		{
			get { return (string)this["className"]; }
			set { this["className"] = value; }
		}

		[ConfigurationProperty("url")]
		public string Url
		{
			get { return (string)this["url"]; }
			set { this["url"] = value; }
		}

		[ConfigurationProperty("database")]
		public string Database
		{
			get { return (string)this["database"]; }
			set { this["database"] = value; }
		}

		[ConfigurationProperty("user")]
		public string User
		{
			get { return (string)this["user"]; }
			set { this["user"] = value; }
		}

		[ConfigurationProperty("password")]
		public string Password
		{
			get { return (string)this["password"]; }
			set { this["password"] = value; }
		}

		[ConfigurationProperty("option")]
		public string Option
		{
			get { return (string)this["option"]; }
			set { this["option"] = value; }
		}

		[ConfigurationProperty("quoteStyle", DefaultValue = 0)]
		public int QuoteStyle
		{
			get { return (int)this["quoteStyle"]; }
			set { this["quoteStyle"] = value; }
		}

		[ConfigurationProperty("connectionTimeout", DefaultValue = 0)]
		public int ConnectionTimeout
		{
			get { return (int)this["connectionTimeout"]; }
			set { this["connectionTimeout"] = value; }
		}

		[ConfigurationProperty("commandTimeout", DefaultValue = 0)]
		public int CommandTimeout
		{
			get { return (int)this["commandTimeout"]; }
			set { this["commandTimeout"] = value; }
		}

		[ConfigurationProperty("encryptUser", DefaultValue = true)]
		public bool EncryptUser
		{
			get { return (bool)this["encryptUser"]; }
			set { this["encryptUser"] = value; }
		}
	}
}
