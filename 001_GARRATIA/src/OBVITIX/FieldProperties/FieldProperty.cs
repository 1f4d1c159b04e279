/*
 * Describes one database column (table, name, type, sizes, nullability, default, display and
 * formatting settings) and builds the right subclass for it. The static create and NewInstance
 * overloads pick a subclass from an SQL type name, a CLR Type or a schema DataRow, then fill in
 * names, sizes and defaults. Sizes go through the virtual setSize, so a subclass such as
 * StringFieldProperty can convert character counts. ParseDefault turns schema default text into a
 * plain value or leaves an expression. SqlType maps sqlTypeName to a DbType, and FieldValidator
 * reads IsNullable, AllowZero, FieldType, DisplayName and IgnoreValidation from these objects.
 */
using System;
using System.Data;
using OBVITIX.Util;
namespace OBVITIX.FieldProperties
{
	/// <summary>
	/// フィールドプロパティの基底クラス
	/// </summary>
    [Serializable]
    public abstract class FieldProperty: ICloneable
	{
        public String TableName;
        public String FieldName;
        public Type FieldType;
        /// <summary>
        /// For strings sized through StringFieldProperty.setSize, Length holds storage bytes and
        /// Precision holds the character count; MaxLength reads and writes Precision.
        /// </summary>
        public Int32 Length;
        public Int32 Precision;
        public Int32 Scale;
        public Boolean IsNullable;
        public Boolean IsPrimaryKey;
        public String Description;
		/// <summary>
		/// Read by SqlType to choose a DbType; the string branches of NewInstance(string) keep
		/// whatever the StringFieldProperty constructor stored here.
		/// </summary>
		public String sqlTypeName;
		public string DisplayName;
		public bool DoUpdate;
		public string Format;
		public string DisplayFormat;
		public string DbFormat;
        /// <summary>
        /// Backing store shared with subclasses, so an override such as StringFieldProperty's can
        /// convert on set while the getter returns the stored value.
        /// </summary>
        protected object mDefaultValue;
        public virtual object DefaultValue
        {
            get
            {
                return mDefaultValue;
            }
            set
            {
                mDefaultValue = value;
            }
        }
		/// <summary>
		/// When false, FieldValidator.ValidateRequired treats a zero in a numeric field as missing.
		/// </summary>
		public bool AllowZero;
		/// <summary>
		/// When true, FieldValidator.Validate accepts any value without running its checks.
		/// </summary>
		public bool IgnoreValidation;


		/// <summary>
		/// フィールド定義情報を初期化するためのコンストラクタです。
		/// </summary>
		public FieldProperty() 
		{
			// FieldType and sqlTypeName are left null here; StringFieldProperty's constructor sets
			// both. DefaultValue is assigned through the virtual property, so a subclass setter
			// runs before the subclass constructor body.
			TableName = "";
			FieldName = "";
			DisplayName = "";
			Length = 0;
			Precision = 0;
			Scale = 0;
			IsNullable = true;
			IsPrimaryKey = false;
			DefaultValue = null;
			Description = "";
			DoUpdate = true;
			Format = "";
			DisplayFormat = "";
			DbFormat = "";
			this.AllowZero = false;
			IgnoreValidation = false;
		}

		/// <summary>
		/// 初期化済フィールド定義情報からフィールド定義情報を生成します。
		/// </summary>
		public FieldProperty(FieldProperty p) 
		{
			// Copies field by field. FieldType and the default object are shared references unless
			// a subclass DefaultValue setter converts the value, because DefaultValue goes through
			// the setter of the object being built.
			TableName = p.TableName;
			FieldName = p.FieldName;
			FieldType = p.FieldType;
			Length = p.Length;
			Precision = p.Precision;
			Scale = p.Scale;
			IsNullable = p.IsNullable;
			IsPrimaryKey = p.IsPrimaryKey;
			DefaultValue = p.DefaultValue;

			Description = p.Description;
			sqlTypeName = p.sqlTypeName;
			DisplayName = p.DisplayName;
			Format = p.Format;
			DisplayFormat = p.DisplayFormat;
			DbFormat = p.DbFormat;
			DoUpdate = p.DoUpdate;
			AllowZero = p.AllowZero;
			IgnoreValidation = p.IgnoreValidation;
		}
	
		/// <summary>
		/// フィールド定義情報を初期化します。
		/// </summary>
		/// SQL定義に従ったタイプ名
		/// <param name="sqlTypeName"></param>
		/// テーブル名
		/// <param name="entityName"></param>
		/// フィールド名
		/// <param name="fieldName"></param>
		/// 表示名
		/// <param name="displayName"></param>
		/// 幅(文字数)
		/// <param name="length"></param>
		/// 有効桁数
		/// <param name="precision"></param>
		/// 小数点以下桁数
		/// <param name="scale"></param>
		/// Null許可
		/// <param name="nullable"></param>
		/// 初期値
		/// <param name="defaultValue"></param>
		/// プライマリキー?
		/// <param name="isPrimaryKey"></param>
		public virtual void setup(string sqlTypeName, string entityName, string fieldName, string displayName, int length, int precision, int scale, bool nullable, object defaultValue, bool isPrimaryKey) 
		{
			// Sizes are stored as given, bypassing setSize. Description, DoUpdate, the three
			// format strings, AllowZero and IgnoreValidation are reset, so customize those after
			// calling setup; FieldType and subclass fields are untouched.
			this.sqlTypeName = sqlTypeName;
			TableName = entityName;
			FieldName = fieldName;
			DisplayName = displayName;
			Length = length;
			Precision = precision;
			Scale = scale;
			IsNullable = nullable;
			IsPrimaryKey = isPrimaryKey;
			DefaultValue = defaultValue;
			Description = "";
			DoUpdate = true;
			Format = "";
			DisplayFormat = "";
			DbFormat = "";
			AllowZero = false;
			IgnoreValidation = false;
		}


        public virtual void setSize(int length, int precision, int scale)
        {
			// Zero means keep the current value, so setSize(0, 10, 2) keeps Length and sets
			// Precision 10 and Scale 2; a size cannot be reset to zero this way.
			if (length == 0 && precision == 0 && scale == 0) return;

			if(length != 0) Length = length;
			if(precision != 0) Precision = precision;
			if(scale != 0) Scale = scale;
        }

        		#region create() methods

		// === create by sqlTypeName
		public static FieldProperty create( string sqlTypeName )
		{
			return FieldProperty.NewInstance(sqlTypeName);
		}

		public static FieldProperty create( string sqlTypeName, string tableName, string columnName, string displayName )
		{
			// NewInstance gives null for an unrecognized type name, and this overload then returns
			// that null unchanged.
			FieldProperty p = NewInstance(sqlTypeName);
			if( p != null )
			{
				p.TableName = tableName;
				p.FieldName = columnName;
				p.DisplayName = displayName;
			}
			return p;
		}

		public static FieldProperty create( string sqlTypeName, int length )
		{
			FieldProperty p = NewInstance(sqlTypeName);
			// Passing only the length lets StringFieldProperty treat it as a character count.
			p.setSize(length, 0, 0);
			return p;
		}

		public static FieldProperty create( string sqlTypeName, int precision, int scale )
		{
			FieldProperty p = NewInstance(sqlTypeName);
			p.setSize(0, precision, scale);
			return p;
		}
		
        public static FieldProperty create(string sqlTypeName, string tableName, string columnName, string displayName, int length, int prec, int scale, bool nullable, Object columnDef, bool isPrimaryKey)
        {
            FieldProperty p = FieldProperty.NewInstance(sqlTypeName);
            if (p != null)
            {
                p.TableName = tableName;
                p.FieldName = columnName;
				p.DisplayName = displayName;
                p.IsNullable = nullable;
                p.IsPrimaryKey = isPrimaryKey;
                // Only string and decimal definitions take the sizes; other types keep whatever
                // sizes they already have.
                if (p is StringFieldProperty || p is DecimalFieldProperty)
                {
                    p.setSize(length, prec, scale);
                }
				// columnDef is stored as passed, without ParseDefault, through the subclass
				// setter; a string definition therefore stores it as a string.
				p.DefaultValue = columnDef;
            }
            return p;
        }      

		// === create by fieldType
		public static FieldProperty create( Type type )
		{
			return FieldProperty.NewInstance(type);
		}
	
		public static FieldProperty create( Type type, string tableName, string columnName, string displayName )
		{
			FieldProperty p = NewInstance(type);
			if( p != null )
			{
				p.TableName = tableName;
				p.FieldName = columnName;
				p.DisplayName = displayName;
			}
			return p;
		}
			
		public static FieldProperty create( Type type, int length )
		{
			FieldProperty p = NewInstance(type);
			p.setSize(length, 0, 0);
			return p;
		}

		public static FieldProperty create( Type type, int precision, int scale )
		{
			FieldProperty p = NewInstance(type);
			p.setSize(0, precision, scale);
			return p;
		}

		public static FieldProperty create( Type type, string tableName, string columnName, string displayName, int length, int prec, int scale, bool nullable, Object columnDef, bool isPrimaryKey )
		{
			FieldProperty p = NewInstance(type);
			if( p != null )
			{
				p.TableName = tableName;
				p.FieldName = columnName;
				p.DisplayName = displayName;
				p.IsNullable = nullable;
				p.IsPrimaryKey = isPrimaryKey;
				if( p is StringFieldProperty || p is DecimalFieldProperty )
				{
					p.setSize(length, prec, scale);
				}
				p.DefaultValue = columnDef;
			}
			return p;
		}
		

		#endregion

        #region NewInstance() methods

        /// <summary>
        /// Matching is exact and case-sensitive against lowercase names, so anything else,
        /// including a name with a size suffix such as "varchar(50)", returns null.
        /// </summary>
        public static FieldProperty NewInstance(string sqlTypeName)
        {
            if (sqlTypeName.CompareTo("decimal") == 0)
            {
                return new DecimalFieldProperty();
            }
            else if (sqlTypeName.CompareTo("int") == 0)
            {
                return new IntFieldProperty();
            }
			else if (sqlTypeName.CompareTo("smallint") == 0)
			{
                return new ShortFieldProperty();
			}
			else if (sqlTypeName.CompareTo("varchar") == 0)
			{
                // Single-byte types only clear UseWideChar; sqlTypeName stays "nvarchar" as the
                // StringFieldProperty constructor left it, until setup or another caller replaces
                // it.
                StringFieldProperty p = new StringFieldProperty();
                p.UseWideChar = false;
                return p;
			}
			else if (sqlTypeName.CompareTo("char") == 0)
			{
                StringFieldProperty p = new StringFieldProperty();
                p.UseWideChar = false;
                return p;
			}
			else if (sqlTypeName.CompareTo("text") == 0)
			{
                StringFieldProperty p = new StringFieldProperty();
                p.UseWideChar = false;
                return p;
			}
			else if (sqlTypeName.CompareTo("nvarchar") == 0)
			{
                StringFieldProperty p = new StringFieldProperty();
                p.UseWideChar = true;
                return p;
			}
			else if (sqlTypeName.CompareTo("nchar") == 0)
			{
                StringFieldProperty p = new StringFieldProperty();
                p.UseWideChar = true;
                return p;
			}
			else if (sqlTypeName.CompareTo("ntext") == 0)
			{
                StringFieldProperty p = new StringFieldProperty();
                p.UseWideChar = true;
                return p;
			}
			else if (sqlTypeName.CompareTo("datetime") == 0)
			{
                return new DateFieldProperty();
			}
			else if (sqlTypeName.CompareTo("smalldatetime") == 0)
			{
                // smalldatetime narrows MinValue and MaxValue and records its own type name, while
                // datetime keeps the DateFieldProperty defaults.
                DateFieldProperty p = new DateFieldProperty();
                p.sqlTypeName = sqlTypeName;
				p.MinValue = new DateTime(1900,1,1);
				p.MaxValue = new DateTime(2079,6,6);
                return p;
			}
			else if( sqlTypeName == "bigint" )
			{
                return new LongFieldProperty();
			}
			else if( sqlTypeName == "int identity" )
			{
                // Identity variants map to the same classes as their plain types.
                return new IntFieldProperty();
			}
			else if( sqlTypeName == "bigint identity" )
			{
                return new LongFieldProperty();
			}
			else if( sqlTypeName == "tinyint" )
			{
                return new ByteFieldProperty();
			}
			else if( sqlTypeName == "money" )
			{
                DecimalFieldProperty p = new DecimalFieldProperty();
				// money passes 20, 19 and 4 through setSize and records "money", so SqlType gives
				// Decimal.
				p.setSize(20, 19, 4);
                p.sqlTypeName = sqlTypeName;
                return p;
			}
			else if( sqlTypeName == "float" )
			{
                // SQL float maps to DoubleFieldProperty, while the CLR float overload below gives
                // FloatFieldProperty.
                return new DoubleFieldProperty();
			}
			else
			{
				return null;
			}
        }

        /// <summary>
        /// カラムの型により、フィールド定義情報のインスタンスを生成します。
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static FieldProperty NewInstance(Type type)
        {
            // Strings created here keep UseWideChar true from the constructor; an unlisted type
            // such as bool returns null.
            if (type == typeof(int))
            {
                return new IntFieldProperty();
            }
			else if( type == typeof(long))
			{
                return new LongFieldProperty();
			}
			else if (type == typeof(byte))
			{
                return new ByteFieldProperty();
			}
			else if (type == typeof(short))
			{
                return new ShortFieldProperty();
			}
			else if (type == typeof(string))
			{
                return new StringFieldProperty();
			}
			else if (type == typeof(decimal))
			{
                return new DecimalFieldProperty();
			}
			else if (type == typeof(float))
			{
                return new FloatFieldProperty();
			}
			else if (type == typeof(double))
			{
                return new DoubleFieldProperty();
			}
			else if( type == typeof(DateTime))
			{
                return new DateFieldProperty();
			}
			else
			{
				return null;
			}
        }

		public static FieldProperty NewInstance(DataRow row)
		{
            // setup then replaces sqlTypeName with the row's type name and stores sizes directly,
            // so string Length is not doubled; the display name stays empty and IsPrimaryKey is
            // false.
            String typeName = row["TYPE_NAME"].ToString();
            FieldProperty p = NewInstance(typeName);
            if (p != null) 
			{
                // ParseDefault strips the schema's parentheses and quotes from COLUMN_DEF before
                // it becomes the default.
                p.setup( typeName,
					row["TABLE_NAME"].ToString(),
					row["COLUMN_NAME"].ToString(),
					"", // displayName
					NumberUtil.IntValue(row["LENGTH"].ToString()),
					NumberUtil.IntValue(row["PRECISION"].ToString()),
					NumberUtil.IntValue(row["SCALE"].ToString()),
					NumberUtil.BoolValue(row["NULLABLE"].ToString()),
					ParseDefault(row["COLUMN_DEF"]),
					false);
			}
            return p;
		}

        /// <summary>
        /// Same steps as the create overload that takes the same arguments.
        /// </summary>
        public static FieldProperty NewInstance(string sqlTypeName, string tableName, string columnName, string displayName, int length, int prec, int scale, bool nullable, Object columnDef, bool isPrimaryKey)
        {
            FieldProperty p = FieldProperty.NewInstance(sqlTypeName);
            if (p != null)
            {
                p.TableName = tableName;
                p.FieldName = columnName;
				p.DisplayName = displayName;
                p.IsNullable = nullable;
                p.IsPrimaryKey = isPrimaryKey;
                if (p is StringFieldProperty || p is DecimalFieldProperty)
                {
                    p.setSize(length, prec, scale);
                }
				p.DefaultValue = columnDef;
            }
            return p;
        }      
		#endregion
	
        /// <summary>
        /// Assigns every value directly: sizes bypass setSize, and sqlTypeName, FieldType and the
        /// formatting fields are left alone.
        /// </summary>
        public static void SetFieldProperty(FieldProperty aProperty, String tableName, String columnName, string displayName, Int32 length, Int32 prec, Int32 scale, Boolean nullable, Object columnDef, Boolean isPrimaryKey)
		{
			aProperty.FieldName = columnName;
			aProperty.TableName = tableName;
			aProperty.Length = length;
            aProperty.Precision = prec;
			aProperty.Scale = scale;
			aProperty.IsNullable = nullable;
			aProperty.DefaultValue = columnDef;
            aProperty.IsPrimaryKey = isPrimaryKey;
            aProperty.DisplayName = displayName;
        }	
        
        //テーブル定義から取れた、デフォルト値を、あるべき形にする。
        public static object ParseDefault(object o)
        {
            // Null or empty text gives null. Up to two outer parenthesis layers are removed, and
            // "null" becomes null. A literal then loses one more parenthesis layer and its quotes:
            // "((0))" becomes "0" and "('abc')" becomes "abc". "(getdate())" becomes "getdate()"
            // and is returned as an expression.
            if (o == null)
            {
                return null;
            }
            string value = StringUtil.StringValue(o);
            if( value == "")
            {
                return null;
            }
            if (value.StartsWith("(") && value.EndsWith(")"))
            {value = value.Substring(1, value.Length - 2);}
            if (value.StartsWith("(") && value.EndsWith(")"))
            {value = value.Substring(1, value.Length - 2);}
            if (value == "null")
            {
                return null;
            }
            if (DefaultIsValue(value))
            {
                if (value.StartsWith("(") && value.EndsWith(")"))
                {value = value.Substring(1, value.Length - 2);}
                if (value.StartsWith("'") && value.EndsWith("'"))
                { value = value.Substring(1, value.Length - 2); }
                return value;
            }
            else
            {
                return value;
            }
        }

        public static bool DefaultIsValue(object o)
		{
			// A value counts as a literal when it is null, wrapped in single quotes, or contains
			// no "("; so "'x'" and "0" are literals, while "getdate()" is not.
			if( o == null ) return true;
			String s = o.ToString();
			if( s.StartsWith("'") && s.EndsWith("'") )
			{
				return true;
			}
			else if( s.IndexOf("(") < 0 )
			{
				return true;
			}
			return false;
		}
		
        /// <summary>
        /// フィールドの型を返す。
        /// </summary>
        /// <returns>DbType</returns>
        public DbType SqlType()
		{
			// Names must match exactly in lowercase. "long", "short" and "byte" are accepted
			// beside the SQL names, and any unlisted name, including "text" or "ntext", falls back
			// to DbType.String.
			if (sqlTypeName == "int")
			{
				return DbType.Int32;
			}
			else if (sqlTypeName == "bigint")
			{
				return DbType.Int64;
			}
			else if (sqlTypeName == "long")
			{
				return DbType.Int64;
			}
			else if (sqlTypeName == "byte")
			{
				return DbType.Byte;
			}
			else if (sqlTypeName == "tinyint")
            {
                return DbType.Byte;
			}
            else if (sqlTypeName == "smallint")
            {
                return DbType.Int16;
            }
            else if (sqlTypeName == "short")
			{
				return DbType.Int16;
			}
			else if (sqlTypeName == "varchar")
			{
				return DbType.String;
			}
			else if (sqlTypeName == "nvarchar")
			{
				return DbType.String;
			}
			else if (sqlTypeName == "char")
			{
				return DbType.StringFixedLength;
			}
			else if (sqlTypeName == "nchar")
			{
				return DbType.StringFixedLength;
			}
			else if (sqlTypeName == "decimal")
			{
				return DbType.Decimal;
			}
			else if (sqlTypeName == "money")
			{
				return DbType.Decimal;
			}
			else if (sqlTypeName == "float")
			{
				return DbType.Double;
			}
			else if (sqlTypeName == "real")
			{
				return DbType.Single;
			}
			else if (sqlTypeName == "datetime")
			{
				return DbType.DateTime;
			}
			else if (sqlTypeName == "smalldatetime")
			{
				return DbType.DateTime;
			}
            else
            {
                {
                    return DbType.String;
                }
			}
		}

		/// <summary>
		/// 最大長を取得する。
		/// 文字列の場合には、Precisionと同じ値を返す。
		/// </summary>
		public virtual int MaxLength
		{
			// Setting it changes Precision only; Length is not recomputed.
			get
			{
				return this.Precision;
			}
			set
			{
				this.Precision = value;
			}
		}
		

		/// <summary>
		/// 初期値の表示用文字列を作成します。
		/// </summary>
		/// <returns></returns>
		public virtual string DefaultValueDisplay()
		{
			return string.Empty;
		}

		/// <summary>
		/// テーブル名.フィールド名の書式で名称を返します。
		/// </summary>
		/// <returns></returns>
		public string FullName()
		{
			// For example, table "T" and field "F" give "T.F".
			return this.TableName + "." + this.FieldName;
		}
		
		/// <summary>
		/// エイリアスを作成します。
		/// </summary>
		/// <returns></returns>
		public string Alias()
		{
			// The same pair gives "T__F", a name without the dot.
			return this.TableName + "__" + this.FieldName;
		}

		#region ICloneable メンバー

		/// <summary>
		/// The base returns null; StringFieldProperty overrides it to return a copy built with its
		/// copy constructor.
		/// </summary>
		public virtual object Clone()
		{
			return null;
		}

		#endregion
	}
}
