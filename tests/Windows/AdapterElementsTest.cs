/*
 * Tests that Windows Forms and GrapeCity controls, once wrapped in adapter elements, show values
 * passed to SetValue and return the current input from GetValue. Each test builds its controls,
 * adds them to a form, shows the form, then alternates between calling the adapter and changing
 * the control directly, and closes the form at the end. Items supplies a shared three-entry list
 * in which entry 2 is the default. RaiseValidating fires a control's Validating handlers without
 * moving focus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.Win.Editors;
using OBVITIX.Forms.Filters;
using OBVITIX.Models;
using OBVITIX.Validators;
using OBVITIX.Windows.Controls;
using OBVITIX.Windows.Forms.Adapters;
using Xunit;

namespace Tests.Windows
{
    public class AdapterElementsTest
    {
        /// <summary>
        /// Smallest enumeration item the controls can bind to. idEqualsTo uses object.Equals, so a
        /// boxed 2 matches another boxed 2. Clone is a shallow member copy.
        /// </summary>
        public class Item : IEnumerationItem
        {
            public object Id { get; set; }
            public string Name { get; set; }
            public bool IsDefault { get; set; }
            public bool idEqualsTo(object targetId) { return Equals(Id, targetId); }
            public object Clone() { return MemberwiseClone(); }
        }

        /// <summary>
        /// Each call returns a new collection, so controls never share one list. Entry 2 ("green")
        /// is the only default, which is why F5 expects 2 to be preselected.
        /// </summary>
        public static Enumerations Items()
        {
            return new Enumerations { new Item { Id = 1, Name = "red" }, new Item { Id = 2, Name = "green", IsDefault = true }, new Item { Id = 3, Name = "blue" } };
        }

        /// <summary>
        /// OnValidating is protected on Control, so reflection calls it directly. The
        /// CancelEventArgs starts uncancelled.
        /// </summary>
        private static void RaiseValidating(Control c)
        {
            typeof(Control).GetMethod("OnValidating", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { new CancelEventArgs() });
        }

        [Fact]
        public void F1_ElementsShowValuesAndReadTheInput()
        {
            UiThread.Run(() =>
            {
                var form = new Form();
                var number = new TextBox { Name = "amount" };
                var date = new TextBox { Name = "day" };
                var check = new CheckBox();
                var radios = new[] { new RadioButton(), new RadioButton() };
                var combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name", ValueMember = "Id" };
                form.Controls.AddRange(new Control[] { number, date, check, radios[0], radios[1], combo });
                combo.DataSource = Items();
                form.Show();

                var n = new NumberInputElement(number, 10, 2);
                // Formatting drops trailing zeros: 1234.5m shows as "1234.5" and 0m shows as "0".
                n.SetValue(1234.5m, true);
                Assert.Equal("1234.5", number.Text);
                n.SetValue(0m, true);
                Assert.Equal("0", number.Text);
                // The parser accepts a sign and a thousands separator: "-1,200.25" reads back as
                // -1200.25m.
                number.Text = "-1,200.25";
                Assert.Equal(-1200.25m, n.GetValue(true));

                var d = new DateInputElement(date);
                // Slash-separated year/month/day text, here the leap day of 2024, parses to a
                // DateTime.
                date.Text = "2024/2/29";
                Assert.Equal(new DateTime(2024, 2, 29), d.GetValue(true));

                var c = new CheckBoxAdapterElement(check);
                // The check box maps 1 to checked and unchecked to 0.
                c.SetValue(1, true);
                Assert.True(check.Checked);
                check.Checked = false;
                Assert.Equal(0, c.GetValue(true));

                var r = new RadioButtonGroupAdapterElement(radios);
                // The value is the index of the checked button, so 1 checks the second button.
                // Checking radios[0] afterwards clears radios[1] because both share the form,
                // which is why the read gives 0.
                r.SetValue(1, true);
                Assert.True(radios[1].Checked);
                radios[0].Checked = true;
                Assert.Equal(0, r.GetValue(true));

                var dd = new DropDownListAdapterElement(combo, new DefaultFilter(), new DefaultValidator());
                // The lookup goes through ValueMember "Id", so value 3 selects the "blue" item.
                // Index 0 is "red", whose Id is 1.
                dd.SetValue(3, true);
                Assert.Equal("blue", combo.Text);
                combo.SelectedIndex = 0;
                Assert.Equal(1, dd.GetValue(true));
                form.Close();
            });
        }

        [Fact]
        public void F5_CheckBoxListAndRadioButtonListFromADataSource()
        {
            UiThread.Run(() =>
            {
                var form = new Form();
                var checks = new CheckBoxList { DataSource = Items() };
                var radios = new RadioButtonList { DataSource = Items() };
                form.Controls.Add(checks);
                form.Controls.Add(radios);
                form.Show();
                // Both lists are refreshed after Show before the test reads them, and each must
                // start on the IsDefault entry, Id 2.
                checks.Refresh();
                radios.Refresh();
                Assert.Equal(new object[] { 2 }, checks.getValues());
                Assert.Equal(2, radios.getValue());

                var cl = new CheckBoxListAdapterElement(checks);
                // The check box list takes and returns an array of ids. The radio list takes and
                // returns a single id.
                cl.SetValue(new object[] { 1, 3 }, true);
                Assert.Equal(new object[] { 1, 3 }, cl.GetValue(true));
                var rl = new RadioButtonListAdapterElement(radios);
                rl.SetValue(3, true);
                Assert.Equal(3, rl.GetValue(true));
                // Mono refreshes every control when a modal dialog opens
                checks.Refresh();
                radios.Refresh();
                // The values set through the adapters have to survive another Refresh.
                Assert.Equal(new object[] { 1, 3 }, checks.getValues());
                Assert.Equal(3, radios.getValue());
                form.Close();
            });
        }

        [Fact]
        public void F6_GrapeCityAdaptersSetAndReadValues()
        {
            UiThread.Run(() =>
            {
                var form = new Form();
                var text = new GcTextBox();
                var number = new GcNumber();
                var date = new GcDate();
                var combo = new GcComboBox();
                form.Controls.AddRange(new Control[] { text, number, date, combo });
                form.Show();
                // These items are added after the form is shown. Each ListItem carries a code and
                // a fruit name.
                combo.Items.Add(new ListItem("A01", "apple"));
                combo.Items.Add(new ListItem("B02", "banana"));
                combo.Items.Add(new ListItem("C03", "cherry"));

                var t = new GcTextBoxAdapterElement(text, null, null);
                var n = new GcNumberAdapterElement(number);
                var d = new GcDateAdapterElement(date);
                var c = new GcDropDownListAdapterElement(combo, 1, 0);
                // The GrapeCity adapters accept strings and convert them: "12.5" becomes 12.5m and
                // "2024/3/1" becomes 1 March 2024. The combo is selected by the code "B02", which
                // lands on index 1.
                t.SetValue("abc", true);
                n.SetValue("12.5", true);
                d.SetValue("2024/3/1", true);
                c.SetValue("B02", true);
                Assert.Equal("abc", text.Text);
                Assert.Equal(12.5m, number.Value);
                Assert.Equal(new DateTime(2024, 3, 1), date.Value);
                Assert.Equal(1, combo.SelectedIndex);

                text.Text = "xyz";
                number.Text = "7";
                // A cleared date reads back as null rather than a default DateTime.
                date.Value = null;
                combo.SelectedIndex = 2;
                Assert.Equal("xyz", t.GetValue(true));
                Assert.Equal(7m, n.GetValue(true));
                Assert.Null(d.GetValue(true));
                // Reading the combo returns the code of the selected item, "C03" for index 2.
                Assert.Equal("C03", c.GetValue(true));
                form.Close();
            });
        }

        [Fact]
        public void BadNumberAndDateAreRefusedWithTheirMessage()
        {
            UiThread.Run(() =>
            {
                var form = new Form();
                var number = new TextBox { Name = "amount" };
                var date = new TextBox { Name = "day" };
                form.Controls.Add(number);
                form.Controls.Add(date);
                form.Show();
                var n = new NumberInputElement(number, 10, 2);
                var d = new DateInputElement(date);

                // A lone minus sign is not a number, so firing Validating empties the box.
                number.Text = "-";
                RaiseValidating(number);
                Assert.Equal("", number.Text);
                number.Text = "abc";
                // UpdateField runs before Validate so the element checks the text just typed.
                // Non-numeric text fails, and the message reports the format error.
                n.UpdateField();
                Assert.False(n.Validate());
                Assert.Contains("is not in a valid format", n.ErrorMessage);

                // Month 13 and day 45 are out of range, so the date is refused with the same
                // format message.
                date.Text = "2024/13/45";
                d.UpdateField();
                Assert.False(d.Validate());
                Assert.Contains("is not in a valid format", d.ErrorMessage);
                form.Close();
            });
        }

        [Fact]
        public void DropDownsFindTheItemByValue()
        {
            UiThread.Run(() =>
            {
                var form = new Form();
                var combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name", ValueMember = "Id" };
                var gc = new GcComboBox();
                // With no ValueMember, the items themselves are the values, so "M" is matched
                // directly.
                var sizes = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };   // plain values, no ValueMember
                form.Controls.Add(combo);
                form.Controls.Add(gc);
                form.Controls.Add(sizes);
                combo.DataSource = Items();
                sizes.Items.AddRange(new object[] { "S", "M", "L" });
                form.Show();
                foreach (var id in new[] { 10, 20, 30 })
                    gc.Items.Add(new ListItem("n" + id, id));

                var dd = new DropDownListAdapterElement(combo, new DefaultFilter(), new DefaultValidator());
                // Value 2 is found through Id and selects "green", the entry marked IsDefault.
                dd.SetValue(2, true);
                Assert.Equal("green", combo.Text);
                var plain = new DropDownListAdapterElement(sizes, new DefaultFilter(), new DefaultValidator());
                plain.SetValue("M", true);
                Assert.Equal("M", sizes.Text);
                // Index 2 of S, M, L reads back as the item itself, "L".
                sizes.SelectedIndex = 2;
                Assert.Equal("L", plain.GetValue(true));
                var g = new GcDropDownListAdapterElement(gc, 0, 1);
                // Of the ints 10, 20 and 30, value 30 is at index 2. Setting null clears the
                // selection to -1.
                g.SetValue(30, true);
                Assert.Equal(2, gc.SelectedIndex);
                g.SetValue(null, true);
                Assert.Equal(-1, gc.SelectedIndex);
                form.Close();
            });
        }
    }
}
