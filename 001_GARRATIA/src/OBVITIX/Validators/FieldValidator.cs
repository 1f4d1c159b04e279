/*
 * Base validator that checks a value against one FieldProperty and puts a message from the
 * "common" message resource in ErrorMessage. GetInstance finds the concrete validator by class
 * name, creates it with its parameterless constructor, then assigns the resource and property.
 * Validate runs its steps in a fixed order and stops at the first failure. Each step clears
 * ErrorMessage first, so afterwards the message reflects only the step that failed, or is empty.
 * Subclasses override the type, length, range and format steps, which all pass here.
 */
using OBVITIX.FieldProperties;
using System;
using System.Text;
using OBVITIX.MessageResources;
using OBVITIX.Util;


namespace OBVITIX.Validators
{
	/// <summary>
	/// 検証オブジェクトの抽象クラスです。
	/// </summary>
	public abstract class FieldValidator
	{
		/// <summary>
		/// メッセージリソースです。
		/// </summary>
        protected MessageResource mResource;

		/// <summary>
		/// フィールド定義情報が格納されたオブジェクトです。
		/// </summary>
        protected FieldProperty mProperty;

		/// <summary>
		/// 検証時のエラーメッセージです。
		/// </summary>
		public string ErrorMessage;

		#region Constractor methods
		/// <summary>
		/// 検証オブジェクトのインスタンスを初期化するためのコンストラクタです。
		/// </summary>
		public FieldValidator()
		{
            mResource = MessageResourceFactory.GetInstance(new string[] { "common" });
            mProperty = null;
			ErrorMessage = "";
		}

		/// <summary>
		/// フィールド定義情報をもとに検証オブジェクトのインスタンスを初期化するためのコンストラクタです。
		/// </summary>
		/// <param name="p"></param>
        public FieldValidator(FieldProperty p)
		{
            mResource = MessageResourceFactory.GetInstance(new string[] { "common" });
            mProperty = p;
			ErrorMessage = "";
		}
		#endregion
		
		#region public methods

		/// <summary>
		/// フィールド定義情報から、検証オブジェクトのインスタンスを取得します。
		/// </summary>
		/// <param name="property"></param>
		/// <returns></returns>
        public static FieldValidator GetInstance(FieldProperty property)
		{
			Type type = property.GetType();
			// Type.GetType with a namespace-qualified name searches only the assembly making the
			// call and the core library, so the validator must be in OBVITIX.Validators in this
			// assembly. If no type matches, subtype is null and CreateInstance throws.
			Type subtype = Type.GetType(typeof(FieldValidator).Namespace + "." + BuildSubclassName(type.Name));
		
			FieldValidator instance = (FieldValidator)Activator.CreateInstance(subtype);
            instance.mResource = MessageResourceFactory.GetInstance(new string[] { "common" });
            instance.mProperty = property;
			instance.ErrorMessage = "";
			return instance;
		}

		private static string BuildSubclassName(string TargetClassName)
		{
			string sname = "";
			// Keeps everything before "Property" and appends "Validator", so "ShortFieldProperty"
			// gives "ShortFieldValidator". A name without "Property" yields "", which matches no
			// type.
			int index = TargetClassName.IndexOf("Property");
			if (index < 0) return "";
			string namepart1 = TargetClassName.Substring(0, index);
			sname = namepart1 + "Validator";
			return sname;
		}

		/// <summary>
		/// 属性の値が仕様に反しないかどうかの検証を行います。
		/// </summary>
		/// <param name="aValue"></param>
		/// <returns></returns>
		public virtual bool Validate(object aValue)
		{
			this.ErrorMessage = "";
			if (this.mProperty.IgnoreValidation)return true;
			// The required check runs only for non-nullable fields; for nullable ones a null or
			// blank value is accepted just below, with no further check.
			if( !mProperty.IsNullable )
			{
				if( !this.ValidateRequired(aValue) )
				{
					return false;
				}
			}
			if (aValue == null) return true;
            if (aValue.ToString().Trim() == "") return true;
            // Type is checked before length, range and format, so those steps can expect a
            // convertible value; the first failing step returns false with its message.
            if (!ValidateType(aValue))
            {
				return false;
			}
			if( !this.ValidateLength(aValue) )
			{
				return false;
			}
			if( !this.ValidateRange(aValue) )
			{
				return false;
			}
            if (!ValidateFormat(aValue))
            {
				return false;
			}
            return true;
		}

		/// <summary>
		/// 属性の値が入力されているかどうかの検証を行います。
		/// </summary>
		/// <param name="aValue"></param>
		/// <returns></returns>
		public virtual bool ValidateRequired(object aValue)
		{
			ErrorMessage = "";
			if (aValue == null)
			{
				ErrorMessage = string.Format(mResource.GetString("ERR_REQUIRED_MISSING"), this.mProperty.DisplayName);
				return false;
			}
			if (aValue.ToString().Trim() == "")
			{
				ErrorMessage = string.Format(mResource.GetString("ERR_REQUIRED_MISSING"), this.mProperty.DisplayName);
				return false;
			}
            // For numeric field types a zero also counts as missing unless AllowZero is set. With
            // AllowZero false, "0" fails with ERR_REQUIRED_MISSING while "5" passes.
            if (this.mProperty.FieldType == typeof(byte)
            || this.mProperty.FieldType == typeof(short)
			|| this.mProperty.FieldType == typeof(int)
			|| this.mProperty.FieldType == typeof(long)
			|| this.mProperty.FieldType == typeof(float)
			|| this.mProperty.FieldType == typeof(double)
			|| this.mProperty.FieldType == typeof(decimal))
			{
				if (!this.mProperty.AllowZero)
				{
					decimal cnv = NumberUtil.Value<decimal>(aValue);
					if (cnv == 0)
					{
						ErrorMessage = string.Format(mResource.GetString("ERR_REQUIRED_MISSING"), this.mProperty.DisplayName);
						return false;
					}
				} 
			}
			return true;
		}
        
        /// <summary>
        /// 属性の値がデータ型に適合するかの検証を行います。
        /// </summary>
        /// <param name="aValue"></param>
        /// <returns></returns>
        public virtual bool ValidateType(object aValue)
        {
			// The base type, range, length and format checks succeed for every value; subclasses
			// supply the real rules.
			ErrorMessage = "";
			return true;
        }
        
        /// <summary>
        /// 属性の値が範囲内かどうかの検証を行います。
        /// </summary>
        /// <param name="aValue"></param>
        /// <returns></returns>
        public virtual bool ValidateRange(object aValue)
        {
			ErrorMessage = "";
            return true;
        }
       
        /// <summary>
        /// 属性の値が有効桁数を超えないかどうかの検証を行います。
        /// </summary>
        /// <param name="aValue"></param>
        /// <returns></returns>
		public virtual bool ValidateLength(object aValue)
		{
			ErrorMessage = "";
            return true;
		}

        /// <summary>
        /// 属性の値の書式が適切かどうかの検証を行います。
        /// </summary>
        /// <param name="aValue"></param>
        /// <returns></returns>
        public virtual bool ValidateFormat(object aValue)
        {
			ErrorMessage = "";
            return true;
        }
        #endregion
	
	}
}
