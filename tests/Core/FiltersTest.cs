/*
 * Tests the filters that turn raw input text into typed values, the validator messages for
 * rejected values, and a small adapter that binds two text boxes to a Row. Bind runs the filters,
 * validates, and writes to the entity only when every element is valid; ResetValidation clears
 * messages between attempts. The last test covers InitialParameters' JSON and query-string forms.
 */
using System;
using System.Windows.Forms;
using OBVITIX.FieldProperties;
using OBVITIX.Forms;
using OBVITIX.Forms.Filters;
using OBVITIX.Models;
using OBVITIX.Util;
using OBVITIX.Validators;
using OBVITIX.Windows.Forms.Adapters;
using Xunit;

namespace Tests.Core
{
    /// <summary>A form adapter as callers write them (see AuthUsersTableFormAdapter): two text boxes bound to a row.</summary>
    public class UserFormAdapter : FormAdapter
    {
        private Row row;
        public FormAdapterElement Name;
        public FormAdapterElement Age;

        public override Entity GetEntity() { return row; }
        public override void RenderView() { Name.Render(); Age.Render(); }
        /// <summary>
        /// The row is kept so that UpdateEntity can later write back to it.
        /// </summary>
        public override void SetEntity(Entity entity) { row = (Row)entity; Name.SetValue(row.GetValue("name")); Age.SetValue(row.GetValue("age")); }
        public override void UpdateEntity() { row.SetValue("name", Name.GetValue()); row.SetValue("age", Age.GetValue()); }
        public override void UpdateFields() { Name.UpdateField(); Age.UpdateField(); }
        /// <summary>
        /// Both elements are validated even if the first fails, so every error message is collected
        /// in one pass.
        /// </summary>
        public override bool Validate()
        {
            bool ret = true;
            if (!Name.Validate()) { ret = false; messages.Add(Name.ErrorMessage); }
            if (!Age.Validate()) { ret = false; messages.Add(Age.ErrorMessage); }
            return ret;
        }
    }

    public class FiltersTest
    {
        [Fact]
        public void FiltersTurnInputTextIntoTypedValues()
        {
            Assert.Equal(" a ", new DefaultFilter().FilterValue(" a "));
            // Full-width characters become ASCII, surrounding spaces are trimmed, and the result
            // is cut to 5 characters.
            Assert.Equal("ABC12", new StringFilter(5).FilterValue("　ＡＢＣ１２３４　"));
            // The third argument false turns truncation off.
            Assert.Equal("ABC1234", new StringFilter(5, StringUtil.NormalizeMode.Default, false).FilterValue("ABC1234"));
            // Full-width minus, comma and period are normalized, and the thousands separator is
            // dropped.
            Assert.Equal(-1234.5m, new NumberFilter<decimal>().FilterValue("－１，２３４．５０"));
            Assert.Equal(12, new NumberFilter<int>().FilterValue(" 012 "));
            // Precision 4 with scale 2 keeps two integer and two fractional digits: 123.456 loses
            // the leading 1 and the trailing 6, giving 23.45 without rounding.
            Assert.Equal(23.45m, new NumberFilter<decimal?>(4, 2).FilterValue("123.456"));
            Assert.Equal(0, new NumberFilter<int>().FilterValue("0"));
            // With scale 2, 0.001 truncates to zero; with scale 0, -0.5 likewise becomes 0.
            Assert.Equal(0d, new NumberFilter<double>(5, 2).FilterValue("0.001"));
            Assert.Equal(0, new NumberFilter<int>(5, 0).FilterValue("-0.5"));
            Assert.Equal(new DateTime(2020, 1, 2), new DateTimeFilter().FilterValue("２０２０／１／２ 13:45"));
            // Both text and DateTime input lose the time of day.
            Assert.Equal(new DateTime(2020, 1, 2), new DateTimeFilter().FilterValue(new DateTime(2020, 1, 2, 13, 45, 0)));
            // With an "HH:mm" format, "930" is read as 9:30 on today's date.
            Assert.Equal(DateTime.Today.AddHours(9).AddMinutes(30), new DateTimeFilter("HH:mm").FilterValue("930"));
            // An impossible month and day with the true flag give null instead of an exception.
            Assert.Null(new DateTimeFilter("yyyy/M/d", true).FilterValue("2020/13/45"));
        }

        [Theory]
        [InlineData("abc")]
        [InlineData("1.5")]
        [InlineData("12a")]
        public void NumberFilterKeepsTextThatIsNotANumberSoTheValidatorRefusesIt(string text)
        {
            // Text that is not an integer is returned unchanged, so the validator sees the raw
            // string and rejects it as a format error.
            object value = new NumberFilter<int>().FilterValue(text);
            Assert.Equal(text, value);
            Assert.Null(new NumberFilter<decimal?>().FilterValue("abc" + text) as decimal?);
            // The fourth argument true turns unparsable text into 0.
            Assert.Equal(0, new NumberFilter<int>(10, 0, false, true).FilterValue(text));
            FieldValidator v = FieldValidator.GetInstance(new IntFieldProperty("users", "age", "Age") { AllowZero = true });
            Assert.False(v.Validate(value));
            Assert.Equal("Age is not in a valid format.", v.ErrorMessage);
        }

        [Fact]
        public void BindFiltersValidatesAndUpdatesTheEntity()
        {
            UiThread.Run(() =>
            {
                var name = new TextBox();
                var age = new TextBox();
                FieldProperty ageProp = new IntFieldProperty("users", "age", "Age") { MinValue = 0, MaxValue = 150, AllowZero = true };
                FieldProperty nameProp = FieldProperty.create("nvarchar", "users", "name", "Name", 10, 0, 0, false, null, false);
                var form = new UserFormAdapter
                {
                    Name = new TextBoxAdapterElement(name, new StringFilter(nameProp), FieldValidator.GetInstance(nameProp)),
                    Age = new TextBoxAdapterElement(age, new NumberFilter<int>(ageProp), FieldValidator.GetInstance(ageProp)),
                };
                var row = new Row();
                row.SetValue("name", "Taro");
                row.SetValue("age", 20);
                form.SetEntity(row);
                form.RenderView();
                Assert.Equal("20", age.Text);

                age.Text = "abc";
                // Validation fails, so UpdateEntity is not run and the row keeps its old age of
                // 20.
                form.Bind();
                Assert.False(form.IsValid);
                Assert.Equal(new[] { "Age is not in a valid format." }, form.Messages);
                Assert.Equal(20, row.GetValue("age"));

                form.ResetValidation();
                name.Text = "　Ｈａｎａｋｏ ";
                // Full-width "151" normalizes to 151, above the MaxValue of 150; only the range
                // message appears because the name filters to valid text.
                age.Text = "１５１";
                form.Bind();
                Assert.Equal(new[] { "Age must be between 0 and 150." }, form.Messages);

                form.ResetValidation();
                age.Text = "３０";
                form.Bind();
                Assert.True(form.IsValid);
                // The name was trimmed and normalized from full-width, and age arrives as an int,
                // not a string.
                Assert.Equal(new object[] { "Hanako", 30 }, new[] { row.GetValue("name"), row.GetValue("age") });
            });
        }

        [Fact]
        public void InitialParametersGoToAndFromJson()
        {
            var p = new InitialParameters();
            p["id"] = 5;
            p["name"] = "Taro";
            // Assigning an existing key replaces its value and keeps its place, so "id" still
            // comes first in the output.
            p["id"] = 6;
            string json = p.toJSONString(null);
            Assert.Equal("{\"id\":6,\"name\":\"Taro\"}", json);
            Assert.Equal("id=6&name=Taro", p.toQuueryString(null));
            var back = new InitialParameters();
            back.fromJSONString(json);
            // A JSON number comes back as long, not int.
            Assert.Equal(6L, back["id"]);
            Assert.Equal("Taro", back.get("name"));
            Assert.False(back.nameExists("x"));
            // Loading empty JSON clears the values read earlier.
            back.fromJSONString("");
            Assert.False(back.nameExists("id"));
        }
    }
}
