/*
 * String column definition that adds a minimum length and a wide-character flag to FieldProperty.
 * UseWideChar decides in setSize whether a character count becomes a doubled byte Length, so it
 * must be set before sizes are applied; NewInstance follows that order. The DefaultValue override
 * stores every assigned default as a string via StringUtil.StringValue.
 */
using System;
using OBVITIX.Util;
namespace OBVITIX.FieldProperties
{
	/// <summary>
	/// 文字列型のフィールド定義情報
	/// </summary>
    [Serializable]
    public class StringFieldProperty : FieldProperty
	{
		private int minLength;

		/// <summary>
		/// 最低文字長を取得/設定します。
		/// </summary>
		public int MinLength
		{
			get
			{
				return this.minLength;
			}
			set
			{
				this.minLength = value;
			}
		}

		private bool useWideChar;
		/// <summary>
		/// データベースが日本語文字セットの場合、文字列型が2バイトで格納されるかどうかを取得/設定します。
		/// </summary>
		/// trueの場合、1文字は2バイトで格納されます。
		/// falseの場合、1文字は1バイトで格納されます。
		/// もし、1文字2バイトや4バイトで符号化された文字列を1バイトで格納する設定にした場合、
		/// ”文字列データが切り捨てられます”のエラーが発生する可能性があります。
		public bool UseWideChar
		{
			get
			{
				return this.useWideChar;
			}
			set
			{
				this.useWideChar = value;
			}
		}


		/// <summary>
		/// フィールド定義情報を初期化するためのコンストラクタです。
		/// </summary>
		public StringFieldProperty() 
		{
			this.FieldType = typeof(string);
			// Defaults to nvarchar with Length 8000 bytes and Precision 4000 characters, not
			// nullable, with an empty-string default; setup assigns these sizes directly, so
			// setSize's doubling is not involved.
			setup("nvarchar","","","",8000,4000,0,false,"",false);
			this.Format = "";
			this.useWideChar = true;
		}

		/// <summary>
		/// 指定したテーブル名、フィールド名、表示名により、フィールド定義情報を初期化します。
		/// </summary>
		/// <param name="entityName"></param>
		/// <param name="fieldName"></param>
		/// <param name="displayName"></param>
		public StringFieldProperty(string entityName, string fieldName, string displayName) 
		{
			this.FieldType = typeof(string);
			setup("nvarchar", entityName, fieldName, displayName, 8000, 4000, 0, false, "", false);
			this.useWideChar = true;
		}
		
		/// <summary>
		/// 初期化済フィールド定義情報から、フィールド定義情報を初期化するためのコンストラクタです。
		/// </summary>
		public StringFieldProperty(FieldProperty p) : base(p) 
		{
			this.FieldType = typeof(string);
			// String-specific fields are copied only when p has exactly the same runtime type as
			// the object being built; otherwise minLength stays 0 and useWideChar stays false.
			if( p.GetType() == this.GetType() )
			{
				this.Format = (p as StringFieldProperty).Format;
				this.minLength = (p as StringFieldProperty).minLength;
				this.useWideChar = (p as StringFieldProperty).useWideChar;
			}
		}
			
		/// <summary>
		/// 初期値を取得/設定します。
		/// </summary>
		public override object DefaultValue
		{
			get
			{
                return mDefaultValue;
			}
			set
			{
                mDefaultValue = StringUtil.StringValue(value);
			}
		}

		#region ICloneable メンバー
		
		public override object Clone()
		{
			return new StringFieldProperty(this);
		}

		#endregion
		public override void setSize(int length, int precision, int scale)
		{
			if (length == 0 && precision == 0 && scale == 0) return;

			// A length alone is a character count. With UseWideChar, setSize(50,0,0) gives Length
			// 100 and Precision 50; without it, both become 50. Any other non-zero mix assigns all
			// three values as given, zeros included, so setSize(0,10,0) leaves Length 0.
			if (length != 0 && precision == 0 && scale == 0)
			{
				if( this.useWideChar )
				{
					this.Length = length * 2;
					this.Precision = length;
				}
				else
                {
                    this.Length = length;
                    this.Precision = length;
                }
			}
			else
			{
				this.Length = length;
				this.Precision = precision;
				this.Scale = scale;
			}
		}
	}
}
