/*
 * Configuration element describing one named database connection, read from the application
 * configuration through System.Configuration. Each property reads and writes the attribute of the
 * same name in the element's property bag and casts it to the declared type.
 */
using System.Configuration;

namespace OBVITIX.Database.Config
{
	public class ConnectionConfigElement:ConfigurationElement
	{
		/// <summary>
		/// Required: loading an element without a name raises a configuration error.
		/// </summary>
		[ConfigurationProperty("name",IsRequired = true)]
		public string Name
		{
			get { return (string)this["name"]; }
			set { this["name"] = value; }
		}

		/// <summary>
		/// Assembly-qualified "type,assembly" name of the connection class; when the attribute is
		/// absent, SqlServerConnection from the OBVITIX.Database assembly is used.
		/// </summary>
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

		[ConfigurationProperty("quoteStyle")]
		public int QuoteStyle
		{
			get { return (int)this["quoteStyle"]; }
			set { this["quoteStyle"] = value; }
		}

		/// <summary>
		/// Both timeouts default to 0 when their attribute is omitted.
		/// </summary>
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

		/// <summary>
		/// Defaults to true when the attribute is omitted.
		/// </summary>
		[ConfigurationProperty("encryptUser", DefaultValue = true)]
		public bool EncryptUser
		{
			get { return (bool)this["encryptUser"]; }
			set { this["encryptUser"] = value; }
		}

	}
}
