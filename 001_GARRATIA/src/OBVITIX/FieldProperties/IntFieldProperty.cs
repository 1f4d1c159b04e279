/*
 * Describes an integer field. It fixes the field type to int and clamps the stored minimum and
 * maximum to what the current Precision digits allow. It converts default values to nullable int
 * and derives a display width from Precision and Scale. Clone and the copy constructor carry the
 * range over only between instances of exactly this type.
 */
using System;



using OBVITIX.Util;

using log4net;

namespace OBVITIX.FieldProperties
{
    /// <summary>
    /// 整数項目プロパティクラス
    /// </summary>
   [Serializable]
    public class IntFieldProperty : FieldProperty
    {
        /// <summary>
        /// These are the raw bounds; the MaxValue and MinValue getters narrow them further whenever
        /// Precision is below 10.
        /// </summary>
        private int mMaxValue = int.MaxValue;
        private int mMinValue = int.MinValue;

      /// <summary>
      /// 引数無しコンストラクタ
      /// </summary>
       public IntFieldProperty()
            : base()
        {
            FieldType = typeof(int);
            setup("int", "", "", "", 4, 10, 0, false, 0,false);
        }

      /// <summary>
      /// コンストラクタ
      /// </summary>
      /// <param name="entityName">エンティティ名</param>
      /// <param name="fieldName">項目名</param>
      /// <param name="displayName">表示名</param>
        public IntFieldProperty(string entityName, string fieldName, string displayName)
            : base()
        {
            FieldType = typeof(int);
            setup("int", entityName, fieldName, displayName, 4,10, 0,false,0,false);
        }

      /// <summary>
      /// 別の項目プロパティからのコピーコンストラクタ
      /// </summary>
      /// <param name="p">コピーもととなる項目プロパティ</param>
        public IntFieldProperty(FieldProperty p)
            : base(p)
        {
            FieldType = typeof(int);
            // The check is for an exact type match, so a subclass or a different field type keeps
            // the default full int range. The copied values come from the source's getters, so
            // they are already clamped by the source's Precision.
            if (p.GetType() == this.GetType())
            {
                MaxValue = ((IntFieldProperty)p).MaxValue;
                MinValue = ((IntFieldProperty)p).MinValue;
            }
        }

      /// <summary>
      /// 文字数
      /// </summary>
        public override int MaxLength
        {
            get
            {
                // The width is the digit count, plus one extra character for every full group of
                // three digits beyond the first, plus one more. For example, Precision 10 and
                // Scale 0 give 10 + 9/3 + 1 = 14.
                int length = Precision;
                length += (Precision - Scale - 1) / 3;
                length += 1;//自身の長さ
                return length;
            }
        }


        /// <summary>
        /// 最大値
        /// </summary>
        public int MaxValue
        {
            get
            {
                // At 10 or more digits, all nines would exceed int.MaxValue (2147483647), so only
                // the stored bound applies there.
                if (Precision < 10)
                {
                    // For example, Precision 4 builds "9999", so a stored maximum of int.MaxValue
                    // is reported as 9999, while a stored 500 stays 500.
                    string maxString = new string('9', Precision);
                    int intMax = int.Parse(maxString);
                    return mMaxValue > intMax ? intMax : mMaxValue;
                }
                else
                {
                    return mMaxValue;
                }

            }
            set
            {
                mMaxValue = value;
            }
        }

        /// <summary>
        /// 最小値
        /// </summary>
        public int MinValue
        {
            get
            {
                if (Precision < 10)
                {
                    // This mirrors MaxValue: Precision 4 gives -9999, and the larger of that and
                    // the stored minimum is returned.
                    string minString = new string('9', Precision);
                    int intMin = int.Parse(minString) * -1;
                    return mMinValue < intMin ? intMin : mMinValue;
                }
                else
                {
                    return mMinValue;
                }
            }
            set
            {
                mMinValue = value;
            }
        }
        /// <summary>
        /// デフォルト値（表示用）

        /// </summary>
        /// <returns></returns>
        public override string DefaultValueDisplay()
        {
            return NumberUtil.Format(DefaultValue, "#");
        }

        /// <summary>
        /// デフォルト値
        /// </summary>
        public override object DefaultValue
        {
            set
            {
                // Whatever is assigned is stored only after NumberUtil.Value<int?> converts it, so
                // the getter hands back that converted value, not the original object.
                mDefaultValue = NumberUtil.Value<int?>(value);
            }
            get
            {
                return mDefaultValue;
            }
        }
      /// <summary>
      /// クローン
      /// </summary>
      /// <returns></returns>
        public override object Clone()
        {
            // Going through the copy constructor means the same-type check passes, so the clone
            // keeps this instance's clamped MaxValue and MinValue.
            return new IntFieldProperty(this);
        }
        /// <summary>
        /// サイズ設定
        /// </summary>
        /// <param name="length"></param>
        /// <param name="precision"></param>
        /// <param name="scale"></param>
      public override void setSize(int length, int precision, int scale)
      {
         // Only precision is used; length and scale are ignored. A precision of zero leaves the
         // current Precision unchanged.
         if ( precision != 0 ){
            this.Precision = precision;
         }
      }
   }
}
