/*
 * Checks the validators. FieldValidator is tried for each field kind: the good value, a bad
 * format, an out-of-range value and a required field. A Validator runs over a Row mapped from a
 * DataTable, and the mail address helpers are tried too. Prop builds a nullable property named
 * "Item", with the range 1 to 9 for the plain numeric kinds. Value turns the test text into the
 * field's type. Every error message is compared word for word.
 */
using System;
using System.Data;
using System.Globalization;
using OBVITIX.FieldProperties;
using OBVITIX.Models;
using OBVITIX.Util;
using OBVITIX.Validators;
using Xunit;

namespace Tests.Core
{
    public class ValidationTest
    {
        private static FieldProperty Prop(string kind)
        {
            FieldProperty p;
            switch (kind)
            {
                case "bool": p = new BoolFieldProperty(); break;
                case "byte": p = new ByteFieldProperty { MinValue = 1, MaxValue = 9 }; break;
                case "short": p = new ShortFieldProperty { MinValue = 1, MaxValue = 9 }; break;
                case "int": p = new IntFieldProperty { MinValue = 1, MaxValue = 9 }; break;
                case "long": p = new LongFieldProperty { MinValue = 1, MaxValue = 9 }; break;
                case "float": p = new FloatFieldProperty { MinValue = 1, MaxValue = 9 }; break;
                case "double": p = new DoubleFieldProperty { MinValue = 1, MaxValue = 9 }; break;
                // Three digits with one after the point, so the range is -99.9 to 99.9, as the
                // decimal rows expect.
                case "decimal": p = FieldProperty.create("decimal", 3, 1); break;
                case "date": p = new DateFieldProperty { MinValue = new DateTime(2000, 1, 1), MaxValue = new DateTime(2000, 12, 31), Format = "yyyy/MM/dd" }; break;
                // Any other kind is an nvarchar of at most 5 characters that must match the
                // lowercase-letters pattern.
                default: p = FieldProperty.create("nvarchar", 5); p.Format = "^[a-z]+$"; break;
            }
            p.DisplayName = "Item";
            p.IsNullable = true;
            return p;
        }

        private static object Value(FieldProperty p, string s)
        {
            // "x" stays a string, so the validator gets a value of the wrong type. Anything else
            // is converted with the invariant culture, e.g. "5.5" to a float for the float kind.
            return s == "x" ? s : Convert.ChangeType(s, p.FieldType, CultureInfo.InvariantCulture);
        }

        [Theory]
        [InlineData("bool", "True", "x", null, null)]
        [InlineData("byte", "5", "x", "10", "Item must be between 1 and 9.")]
        [InlineData("short", "5", "x", "10", "Item must be between 1 and 9.")]
        [InlineData("int", "5", "x", "10", "Item must be between 1 and 9.")]
        [InlineData("long", "5", "x", "10", "Item must be between 1 and 9.")]
        [InlineData("float", "5.5", "x", "10", "Item must be between 1 and 9.")]
        [InlineData("double", "5.5", "x", "10", "Item must be between 1 and 9.")]
        [InlineData("decimal", "-5.5", "x", "100", "Item must be between -99.9 and 99.9.")]
        [InlineData("decimal", "99.9", "5.55", "-100", "Item must be between -99.9 and 99.9.")]
        [InlineData("date", "2000-06-01", "x", "2001-01-01", "Item must be between 2000年1月1日 and 2000年12月31日.")]
        [InlineData("date", "2000-12-31", "2000-06-01 12:00", "1999-12-31", "Item must be between 2000年1月1日 and 2000年12月31日.")]
        [InlineData("string", "abc", "ABC", "abcdef", "Item must be between 0文字 and 5文字.")]
        public void TypedValidatorAcceptsAGoodValueAndRefusesBadFormatAndRange(string kind, string good, string bad, string outOfRange, string rangeMessage)
        {
            FieldProperty p = Prop(kind);
            FieldValidator v = FieldValidator.GetInstance(p);
            Assert.True(v.Validate(Value(p, good)), v.ErrorMessage);
            Assert.Equal("", v.ErrorMessage);
            Assert.False(v.Validate(Value(p, bad)));
            Assert.Equal("Item is not in a valid format.", v.ErrorMessage);
            // bool has no range, so it stops after the format check.
            if (outOfRange == null) return;
            Assert.False(v.Validate(Value(p, outOfRange)));
            Assert.Equal(rangeMessage, v.ErrorMessage);
        }

        [Fact]
        public void NumbersGivenAsTextPassAndDigitsAreCountedByPart()
        {
            // Text and int inputs pass as well. Digits are counted by part: with 3 digits and 1
            // after the point, 1234.5 has 4 integer digits where only 2 are allowed.
            FieldValidator d = FieldValidator.GetInstance(Prop("decimal"));
            Assert.True(d.Validate("-12.5"), d.ErrorMessage);
            Assert.False(d.ValidateFormat(1234.5m));
            FieldValidator s = FieldValidator.GetInstance(Prop("short"));
            Assert.True(s.Validate("7"), s.ErrorMessage);
            Assert.True(s.Validate(7), s.ErrorMessage);
            // Trace: precision 5 and scale 2 allow 3 integer digits, so 123.45 passes and so does
            // its negative. 0.55 with precision 2 and scale 2 has no integer digit. 1234.5 is
            // within the range yet fails on its 4 integer digits.
            Assert.True(TypeChecker.CheckNumeric(123.45m, -999.99m, 999.99m, 5, 2));
            Assert.True(TypeChecker.CheckNumeric(-123.45m, -999.99m, 999.99m, 5, 2));
            Assert.True(TypeChecker.CheckNumeric(0.55m, -0.99m, 0.99m, 2, 2));
            Assert.False(TypeChecker.CheckNumeric(1234.5m, -9999.99m, 9999.99m, 5, 2));
        }

        [Theory]
        [InlineData("string", "  ")]
        [InlineData("date", null)]
        [InlineData("int", "0")]
        public void RequiredRefusesAnEmptyValue(string kind, string value)
        {
            // An all-space string, a null date and an int 0 all count as missing once the field is
            // not nullable.
            FieldProperty p = Prop(kind);
            p.IsNullable = false;
            FieldValidator v = FieldValidator.GetInstance(p);
            Assert.False(v.Validate(value));
            Assert.Equal("Item is required.", v.ErrorMessage);
        }

        [Fact]
        public void ModelValidatorChecksEveryUpdatedFieldOfAMappedEntity()
        {
            // Three fields, but the table has only id and name. Row 0 passes. Row 1 fails twice:
            // id 0 gives "required", and "Hanako-san" is 10 characters against 5. The messages
            // come in field order, and the absent created_at adds none.
            var props = new DefaultEntityProperty();
            props.fieldList.Add(FieldProperty.create("int", "users", "id", "Id"));
            props.fieldList.Add(FieldProperty.create("nvarchar", "users", "name", "Name", 5, 0, 0, false, null, false));
            props.fieldList.Add(FieldProperty.create("datetime", "users", "created_at", "Created"));
            var t = new DataTable();
            t.Columns.Add("id", typeof(int));
            t.Columns.Add("name", typeof(string));
            t.Rows.Add(3, "Taro");
            t.Rows.Add(0, "Hanako-san");
            var good = new Row();
            good.Map(t.Rows[0]);
            Assert.True(new Validator<Row, DefaultEntityProperty>(good, props).Validate());
            var bad = new Row();
            bad.Map(t.Rows[1]);
            var validator = new Validator<Row, DefaultEntityProperty>(bad, props);
            Assert.False(validator.Validate());
            Assert.Equal(new[] { "Id is required.", "Name must be between 0文字 and 5文字." }, validator.ErrorMessages);
        }

        [Fact]
        public void MailAddressesAreNormalizedAndBadOnesRefused()
        {
            // The display name is put in quotes and the address is lowercased.
            Assert.Equal("\"Taro\" <taro@example.com>", MailAddressUtil.NormalizeMailAddress("Taro <TARO@Example.COM>"));
            Assert.Equal("\"Taro Yamada\" <taro@example.com>", MailAddressUtil.NormalizeMailAddress("Taro Yamada <taro@example.com>"));
            // ';' becomes ',', the space is removed, and full-width characters turn into lowercase
            // ASCII.
            Assert.Equal("a@x.com,b@x.jp", MailAddressUtil.NormalizeMailAddressList("a@x.com; Ｂ＠ｘ．ｊｐ"));
            var v = new MailAddressValidator();
            Assert.True(v.ValidateMailAddressList("a@x.com, \"Taro\" <taro@example.com>"));
            // Every bad entry gets its own message, which carries its 1-based position and the
            // address. The valid first entry adds none.
            Assert.False(v.ValidateMailAddressList("a@x.com,b@@x.com,c.@x.com"));
            Assert.Equal(new[] { "(2件目[b@@x.com]) メールアドレスには\"@\"(アットマーク)が一つだけ必要です。",
                "(3件目[c.@x.com]) \"@\"(アットマーク)の直前は\".\"(ドット)は記述できません。" }, v.ErrorMessage);
            var list = new MailSpecListValidator(new StringFieldProperty("users", "mail", "Mail"));
            Assert.True(list.Validate("Taro <taro@example.com>, b@x.jp"));
            Assert.False(list.Validate("Taro <taro@example.com>, b@x"));
            // The message carries the property's display name and the refused address.
            Assert.Equal("Mail アドレス b@x が正しくありません。", list.ErrorMessage);
        }
    }
}
