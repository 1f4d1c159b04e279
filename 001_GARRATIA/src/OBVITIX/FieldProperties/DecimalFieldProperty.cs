/*
 * Holds the metadata of a decimal field and derives its value bounds and display width from
 * Precision and Scale. The stored bounds start at the full decimal range and are clamped on every
 * read by the largest number that fits the digit layout, so callers see the narrower of the two.
 * setSize maps length, precision and scale arguments onto those properties, and the copy
 * constructor carries the bounds across when cloning.
 */
using System;

using OBVITIX.Util;

namespace OBVITIX.FieldProperties
{
	/// <summary>
	/// decimal型フィールドにバインドされる各プロパティを管理するクラス
	/// </summary>
	[Serializable]
	public class DecimalFieldProperty:FieldProperty
	{

		/// <summary>
		/// 格納される値の最大値
		/// </summary>
		/// <remarks>
		/// プロパティで設定される最大桁数、小数点以下の桁数などプロパティ
		/// 値なども自動で計算して設定する。
		/// </remarks>
		private decimal mMaxValue;
		/// <summary>
		/// 格納される値の最小値
		/// </summary>
		/// <remarks>
		/// プロパティで設定される最大桁数、小数点以下の桁数などプロパティ
		/// 値なども自動で計算して設定する。
		/// </remarks>
		private decimal mMinValue;

		/// <summary>
		/// 格納される値の最大値
		/// </summary>
		public decimal MaxValue
		{
			get
			{
				string max = "";
				// The number of integer digits is Precision minus Scale. For Precision 5 and Scale
				// 2 this builds "999", then "999.99" below, so MaxValue is at most 999.99.
				max = new string('9', this.Precision-this.Scale);
				if(this.Scale>0)
					max=max+"."+new string('9', this.Scale);
				decimal major = decimal.Parse(max);
				// A set value can only narrow the bound: with that layout, setting 10000 still
				// reads back as 999.99.
				return (mMaxValue > major) ? major : mMaxValue;
			}
			set
			{
				mMaxValue = value;
			}
		}

		/// <summary>
		/// 格納される値の最小値
		/// </summary>
		public decimal MinValue
		{
			get
			{
				string max = "";
				max = new string('9', this.Precision - this.Scale);
				if (this.Scale > 0)
					max = max + "." + new string('9', this.Scale);
				// The same digit string negated, e.g. -999.99, so MinValue never reads below it.
				decimal minor = decimal.Parse(max) * new decimal(-1);
				return (mMinValue < minor) ? minor : mMinValue;
			}
			set
			{
				mMinValue = value;
			}
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DecimalFieldProperty()
		{
			mMaxValue = decimal.MaxValue;
			mMinValue = decimal.MinValue;

			FieldType = typeof(decimal);
			setup("decimal", "", "", "", 20, 18, 0, false, 0, false);
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <remarks>
		/// 引数で初期化できる
		/// </remarks>
		public DecimalFieldProperty(FieldProperty p) : base(p)
		{
			mMaxValue = decimal.MaxValue;
			mMinValue = decimal.MinValue;

			FieldType = typeof(decimal);

			// Bounds are copied only when the source is exactly a DecimalFieldProperty. They are
			// read through the clamping getters, so the copy stores values already clamped to the
			// source's layout.
			if (p.GetType() == this.GetType())
			{
				MaxValue = ((DecimalFieldProperty)p).MaxValue;
				MinValue = ((DecimalFieldProperty)p).MinValue;
			}
		}

		/// <summary>
		/// 格納される文字数の最大長
		/// </summary>
		public override int MaxLength
		{
			get
			{
				//全桁数(最大値)
				int len = this.Precision;
				//コンマ区切り分
				len += (this.Precision - this.Scale - 1) / 3;
				//符号対応
				len++;
				//小数点対応
				len++;

				// For Precision 10 and Scale 2: 10 digits + (10-2-1)/3 = 2 separators + 1 sign + 1
				// point = 14.
				return len;
			}
		}

		/// <summary>
		/// デフォルト値
		/// </summary>
		/// <remarks>
		/// 最大長を超える場合は切り捨てる。
		/// </remarks>
		public override object DefaultValue
		{
			set
			{
				if (value == null)
				{
					mDefaultValue = null;
					return;
				}

				mDefaultValue=OBVITIX.Util.NumberUtil.Value<decimal?>(value);
			}
			get
			{
				return mDefaultValue;
			}
		}

		public override string DefaultValueDisplay()
		{
			return OBVITIX.Util.NumberUtil.Format(DefaultValue,"#");
		}

		/// <summary>
		/// プロパティのクローン作成用メソッド
		/// </summary>
		public override object Clone()
		{
			return new DecimalFieldProperty(this);
		}

		/// <summary>
		/// 格納される値の最大桁数、小数桁数を設定する
		/// </summary>
		public override void setSize(int length, int precision, int scale)
		{
			//何もなしは何もせず
			if (length == 0 && precision == 0 && scale == 0)
				return;

			//lengthのみは全桁への設定ととる
			if (length != 0 && precision == 0 && scale == 0)
			{
				// Scale keeps its earlier value here. The bound getters need Scale to be no larger
				// than Precision, since new string with a negative count throws.
				Length = 20;			//decimalの全体桁数は設定しない
				Precision = length;
				return;
			}

			Length = 20;			//decimalの全体桁数は設定しない
			Precision = precision;
			Scale = scale;
		}
	}
}
