/*
 * Field property for single-precision float values. It fixes FieldType to float, defaults the
 * limits to the full float range, and computes the display length from Precision.
 */
using System;

using log4net;

using OBVITIX.Log;

namespace OBVITIX.FieldProperties
{
	/// <summary> 浮動小数点数（SINGLE型）のフィールドプロパティクラスです。 </summary>
	[Serializable]
	public class FloatFieldProperty : FieldProperty
	{
		/// <summary> フィールドが取り得る最大値。 MaxValue </summary>
		public float MaxValue;

		/// <summary> フィールドが取り得る最小値。 MinValue </summary>
		public float MinValue;

		/// <summary> デフォルトコンストラクタ </summary>
		public FloatFieldProperty()
			: base()
		{
			this.FieldType = typeof(float);
			// The default constructor passes "real" here, while the named constructor passes
			// "float".
			this.setup("real", "", "", "", 4, 7, 0, false, 0, false);

			this.MaxValue = float.MaxValue;
			this.MinValue = float.MinValue;
		}

		/// <summary> 追加コンストラクタ </summary>
		public FloatFieldProperty(string entityName, string fieldName, string displayName)
			: base()
		{
			this.FieldType = typeof(float);
			this.setup("float", entityName, fieldName, displayName, 4, 7, 0, false, 0, false);

			this.MaxValue = float.MaxValue;
			this.MinValue = float.MinValue;
		}

		/// <summary> コピーコンストラクタ </summary>
		public FloatFieldProperty(FieldProperty p)
			: base(p)
		{
			this.FieldType = typeof(float);

			// Limits are copied only when p has exactly this type; otherwise MaxValue and MinValue
			// stay at 0.
			if (p.GetType() == this.GetType())
			{
				this.MaxValue = ((FloatFieldProperty)p).MaxValue;
				this.MinValue = ((FloatFieldProperty)p).MinValue;
			}
		}

		/// <summary>フィールドが持つ最大文字列。</summary>
		public override int MaxLength
		{
			// Example: Precision 7 gives 7 digits, plus (7-1)/3 = 2 commas, plus one decimal digit
			// and a minus sign, 11 in all.
			get
			{
				// 小数点までの桁数を計算します。
				int ret = this.Precision;

				// 三桁ごと挿入される「,」のカンマ分
				ret += (ret - 1) / 3;

				// 小数点下の1桁
				ret++;

				// マイナス記号
				ret++;

				return ret;
			}
		}

		/// <summary>デフォルト値をフォーマットして返します。</summary>
		/// <returns>デフォルト値をフォーマットしたもの。</returns>
		public override string DefaultValueDisplay()
		{
			return OBVITIX.Util.NumberUtil.Format(this.DefaultValue, "#");
		}

		/// <summary>フィールドのデフォルト値。{FieldName}Default</summary>
		public override object DefaultValue
		{
			get
			{
				return this.mDefaultValue;
			}
			set
			{
				// Stored as a nullable float converted by NumberUtil.
				this.mDefaultValue = OBVITIX.Util.NumberUtil.Value<float?>(value);
			}
		}

		public override object Clone()
		{
			// The copy has the same type, so the limits are copied too.
			return new FloatFieldProperty(this);
		}
	}
}
