/*
 * Describes a 16-bit integer field stored as "smallint", with FieldType Int16 and inclusive Int16
 * MinValue/MaxValue bounds for validation. The default value is converted to a nullable Int16 on
 * assignment, and MaxLength gives the widest formatted text. Clone goes through the copy
 * constructor, so the bounds survive copying.
 */
using System;
using OBVITIX.Util;

namespace OBVITIX.FieldProperties
{
    [Serializable]
    public class ShortFieldProperty :FieldProperty
    {
      //--- バリデーション用プロパティ　最大値と最小値 ---------
      public Int16 MaxValue = Int16.MaxValue;
      /// <summary>
      /// The defaults cover all of Int16, so values are unrestricted until a caller narrows them.
      /// </summary>
      public Int16 MinValue = Int16.MinValue;

      /// <summary>
      /// デフォルトコンストラクタ
      /// </summary>
      public ShortFieldProperty()
        : base()
      {
        this.FieldType = typeof(Int16);
        setup("smallint", "", "", "", 2, 5, 0, false, 0, false);
      }

      /// <summary>
      /// プロパティ設定済みのコンストラクタ
      /// </summary>
      /// <param name="entityName">エンティティ名</param>
      /// <param name="fieldName">フィールド名</param>
      /// <param name="displayName">ユーザ向けフィールド名</param>
      public ShortFieldProperty(string entityName, string fieldName, string displayName)
        : base()
      {
        this.FieldType = typeof(Int16);
        setup("smallint", entityName, fieldName, displayName, 2, 5, 0, false, 0, false);
      }

      /// <summary>
      /// FieldPropertyで使うコンストラィクタ
      /// </summary>
      /// <param name="p"></param>
      public ShortFieldProperty(FieldProperty p)
            : base(p)
      {
          this.FieldType = typeof(Int16);
          // Requires an exact type match: a FieldProperty of any other type, subclasses included,
          // leaves the full-range defaults in place.
          if (p.GetType() == this.GetType())
          {
              this.MaxValue = ((ShortFieldProperty)p).MaxValue;
              this.MinValue = ((ShortFieldProperty)p).MinValue;
          }
      }

      //---文字列の最大長を取得する-------------------------------------
      public override int MaxLength
      {
        // With Precision 5 and Scale 0: 5 digits + (5 - 0 - 1) / 3 = 1 separator + 1 sign = 7,
        // which matches the length of -32,768.
        get
        {
          //符号を入れてなくてはけないので精度分の長さをとる
          int result = this.Precision;

          //整数部が３桁以上になり桁数区切りが入ることを考慮する
          result += (this.Precision - this.Scale -1) / 3;

          //符号分をプラスする
          result++;
          return result;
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
          // The value is converted here, so after assignment DefaultValue holds a boxed Int16 or
          // null rather than the object that was passed in.
          this.mDefaultValue = NumberUtil.Value<Int16?>(value);
        }
      }
      /// <summary>
      /// このオブジェクトを複製して、新規のオブジェクトを作成します
      /// </summary>
      /// <returns></returns>
        public override object Clone()
        {
            return new ShortFieldProperty(this);
        }

        /// <summary>
        /// サイズを指定します。
        /// </summary>
        /// <param name="length">サイズ</param>
        public override void setSize(int length, int precision, int scale)
        {
            // Only precision is honoured; length and scale are ignored, and a zero precision is
            // treated as no change.
            if (precision != 0)  this.Precision = precision;
        }
    }
}
