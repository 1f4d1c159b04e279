/*
 * Describes a tinyint field whose values are held as nullable bytes. The default constructor sets
 * the database type and range, the copy constructor and Clone carry the range over, and
 * DefaultValue coerces whatever is assigned through NumberUtil.
 */
using System;
using OBVITIX.Util;

namespace OBVITIX.FieldProperties
{
    [Serializable]
    public class ByteFieldProperty :FieldProperty
    {
      //--- バリデーション用プロパティ　最大値と最小値 ---------
      public Byte MaxValue = Byte.MaxValue;
      public Byte MinValue = 0;

      /// <summary>
      /// デフォルトコンストラクタ
      /// </summary>
      public ByteFieldProperty()
        : base()
      {
        this.FieldType = typeof(Byte);
        setup("tinyint", "", "", "", 1, 3, 0, false, 0, false);
      }

      /// <summary>
      /// FieldPropertyで使うコンストラィクタ
      /// </summary>
      /// <param name="p"></param>
      public ByteFieldProperty(FieldProperty p)
            : base(p)
      {
          this.FieldType = typeof(Byte);
          // This is an exact type match, so a subclass or another kind of FieldProperty keeps the
          // full 0 to 255 range instead of being cast.
          if (p.GetType() == this.GetType())
          {
              this.MaxValue = ((ByteFieldProperty)p).MaxValue;
              this.MinValue = ((ByteFieldProperty)p).MinValue;
          }
      }

      /// <summary>
      /// 表示用のデフォルト値を返します。
      /// </summary>
      /// <returns></returns>
      public override string DefaultValueDisplay()
      {
        return (NumberUtil.Format(this.DefaultValue, "#"));
      }

      /// <summary>
      /// デフォルト値を設定
      /// </summary>
      public override object DefaultValue
      {
        get
        {
          return this.mDefaultValue;
        }
        set
        {
          // Values that cannot be converted, such as "abc" or "300" (which overflows), become null
          // rather than throwing. A value that is already a byte is kept as it is.
          this.mDefaultValue = NumberUtil.Value<Byte?>(value);
        }
      }
      /// <summary>
      /// このオブジェクトを複製して、新規のオブジェクトを作成します
      /// </summary>
      /// <returns></returns>
        public override object Clone()
        {
            return new ByteFieldProperty(this);
        }

        /// <summary>
        /// サイズを指定します。
        /// </summary>
        /// <param name="length">サイズ</param>
        public override void setSize(int length, int precision, int scale)
        {
            // Only precision is taken, and only when it is non-zero. Length and scale do not
            // change this type.
            if (precision != 0)  this.Precision = precision;
        }
    }
}
