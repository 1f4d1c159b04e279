/*
 * Builds a demo window that lays out labelled input controls in a four-column table: four text
 * boxes bound to a user-record adapter, then a set of standalone adapter elements. Each standalone
 * element is kept under a display name, and its starting value is applied when the form's Load
 * event fires. "Check inputs" validates and prints every standalone element. "Load user" and "Save
 * user" each open their own connection per click, and saving first binds and validates the
 * adapter. The remaining buttons open the roles tree editor or a draggable palette, or throw an
 * InvalidOperationException from a click handler.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.Win.Editors;
using OBVITIX.Auth.Model.Access;
using OBVITIX.Auth.Model.Entity;
using OBVITIX.Auth.Model.FormAdapter;
using OBVITIX.Auth.Model.TableAccess;
using OBVITIX.Auth.Model.TableProperty;
using OBVITIX.Auth.Model.TableRow;
using OBVITIX.Database;
using OBVITIX.Forms;
using OBVITIX.Forms.Filters;
using OBVITIX.Models;
using OBVITIX.Validators;
using OBVITIX.Windows;
using OBVITIX.Windows.Controls;
using OBVITIX.Windows.Forms;
using OBVITIX.Windows.Forms.Adapters;

namespace WinFormsExample
{
    /// <summary>A user of auth_users edited through AuthUsersFormAdapter, the other adapter elements, and buttons for the rest.</summary>
    public class MainForm : Form
    {
        /// <summary>
        /// The constructor assigns this adapter's four elements and gives it an empty row, so
        /// LoadUser and SaveUser always find an entity, even before any user has been loaded.
        /// </summary>
        private AuthUsersFormAdapter user = new AuthUsersFormAdapter();
        /// <summary>
        /// A list rather than a dictionary, so order is the order of the Input calls and a name may
        /// repeat; CheckInputs reports in this order.
        /// </summary>
        private List<KeyValuePair<string, FormAdapterElement>> inputs = new List<KeyValuePair<string, FormAdapterElement>>();
        /// <summary>
        /// With four columns, each label/control pair from Add takes two cells, so each row holds
        /// two fields.
        /// </summary>
        private TableLayoutPanel table = new TableLayoutPanel { ColumnCount = 4, Dock = DockStyle.Top, AutoSize = true };
        /// <summary>
        /// The shared output area that every button handler writes to; it is replaced on each
        /// click, never appended to.
        /// </summary>
        private TextBox result = new TextBox { Name = "result", Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical };

        /// <summary>
        /// A minimal IEnumerationItem used for the colour and priority lists; idEqualsTo uses
        /// object.Equals, so a boxed 1 matches Id 1 but the string "1" does not.
        /// </summary>
        public class Choice : IEnumerationItem
        {
            public object Id { get; set; }
            public string Name { get; set; }
            public bool IsDefault { get; set; }
            public bool idEqualsTo(object targetId) { return Equals(Id, targetId); }
            public object Clone() { return MemberwiseClone(); }
        }

        public MainForm()
        {
            Text = "OBVITIX WinForms example";
            ClientSize = new Size(760, 560);

            // Each text element gets a length filter and the validator that FieldValidator derives
            // from the matching column property of this table property object.
            AuthUsersTableProperty p = new AuthUsersTableProperty();
            user.LoginId = new TextBoxAdapterElement(Add("login id", new TextBox()), new StringFilter(64), FieldValidator.GetInstance(p.LoginId));
            user.Name = new TextBoxAdapterElement(Add("name", new TextBox()), new StringFilter(100), FieldValidator.GetInstance(p.Name));
            user.Password = new TextBoxAdapterElement(Add("password", new TextBox { UseSystemPasswordChar = true }), new StringFilter(100), FieldValidator.GetInstance(p.Password));
            user.Description = new TextBoxAdapterElement(Add("description", new TextBox()), new StringFilter(500), FieldValidator.GetInstance(p.Description));
            user.SetEntity(new AuthUsersTableRow());

            // Input does not set the value here; 1234.5m and the other starting values are applied
            // only when Load fires.
            Input("amount", new NumberInputElement(Add("amount", new TextBox()), 10, 2), 1234.5m);
            Input("day", new DateInputElement(Add("day", new TextBox()), "yyyy/M/d", "yyyy/MM/dd"), DateTime.Today);
            Enumerations colours = new Enumerations { new Choice { Id = 1, Name = "red" }, new Choice { Id = 2, Name = "green" }, new Choice { Id = 3, Name = "blue" } };
            ComboBox colour = Add("colour", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name", ValueMember = "Id" });
            colour.DataSource = colours;
            Input("colour", new DropDownListAdapterElement(colour, new DefaultFilter(), new DefaultValidator()), 2);
            Input("active", new CheckBoxAdapterElement(Add("active", new CheckBox())), 1);
            RadioButton[] sizes = { new RadioButton { Text = "S", AutoSize = true }, new RadioButton { Text = "M", AutoSize = true }, new RadioButton { Text = "L", AutoSize = true } };
            // The three radio buttons share one FlowLayoutPanel so they fill a single table cell,
            // while the element receives the array itself.
            Add("size", new FlowLayoutPanel { AutoSize = true }).Controls.AddRange(sizes);
            Input("size", new RadioButtonGroupAdapterElement(sizes), 1);
            CheckBoxList tags = Add("tags", new CheckBoxList { DataSource = colours.clone(), FlowDirection = FlowDirection.LeftToRight, Height = 30 });
            tags.Refresh();
            Input("tags", new CheckBoxListAdapterElement(tags), new object[] { 1, 3 });
            Enumerations levels = new Enumerations { new Choice { Id = "L", Name = "low" }, new Choice { Id = "H", Name = "high", IsDefault = true } };
            RadioButtonList priority = Add("priority", new RadioButtonList { DataSource = levels, FlowDirection = FlowDirection.LeftToRight, Height = 30 });
            priority.Refresh();
            Input("priority", new RadioButtonListAdapterElement(priority), "H");
            // This element is never added to the table, so it appears only in the CheckInputs
            // output.
            Input("not shown", new NullAdapterElement(), "kept");
            // The GcTextBox element is given a null validator, unlike the text boxes above.
            Input("code (Gc)", new GcTextBoxAdapterElement(Add("code (Gc)", new GcTextBox()), new StringFilter(10), null), "X-1");
            Input("price (Gc)", new GcNumberAdapterElement(Add("price (Gc)", new GcNumber())), 980m);
            Input("due (Gc)", new GcDateAdapterElement(Add("due (Gc)", new GcDate())), DateTime.Today.AddDays(7));
            GcComboBox fruit = Add("fruit (Gc)", new GcComboBox());
            fruit.Items.Add(new ListItem("A01", "apple"));
            fruit.Items.Add(new ListItem("B02", "banana"));
            fruit.Items.Add(new ListItem("C03", "cherry"));
            // The starting value "B02" is one of the ListItem values added just above.
            Input("fruit (Gc)", new GcDropDownListAdapterElement(fruit, 1, 0), "B02");

            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            buttons.Controls.Add(Button("Load user", LoadUser));
            buttons.Controls.Add(Button("Save user", SaveUser));
            buttons.Controls.Add(Button("Check inputs", CheckInputs));
            buttons.Controls.Add(Button("Roles...", delegate { TreeViewEditForm roles = new TreeViewEditForm(); roles.Initialize(new RolesTreeAdapter()); roles.Show(); }));
            buttons.Controls.Add(Button("Palette...", ShowPalette));
            buttons.Controls.Add(Button("Fail", delegate { throw new InvalidOperationException("The Fail button was pressed."); }));
            // WinForms docks the last-added control first, so table takes the top, buttons sit
            // under it, and the Fill-docked result box gets what remains.
            Controls.Add(result);
            Controls.Add(buttons);
            Controls.Add(table);
        }

        /// <summary>
        /// Names the control after its label, widens four control types to 160 pixels, and adds the
        /// label and then the control so they land in adjacent cells; the control is returned as
        /// its own type so callers can keep configuring it.
        /// </summary>
        private T Add<T>(string label, T control) where T : Control
        {
            control.Name = label;
            if (control is TextBox || control is GcComboBox || control is ComboBox || control is GcDate)
                control.Width = 160;
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(control);
            return control;
        }

        /// <summary>
        /// Each call adds its own Load handler that captures this element and value, so the
        /// starting values are applied in registration order when the form loads.
        /// </summary>
        private void Input(string name, FormAdapterElement element, object value)
        {
            Load += delegate { element.SetValue(value, true); };
            inputs.Add(new KeyValuePair<string, FormAdapterElement>(name, element));
        }

        private static Button Button(string text, EventHandler click)
        {
            Button b = new Button { Text = text, AutoSize = true, Name = text };
            b.Click += click;
            return b;
        }

        /// <summary>
        /// Only the login id typed in the form is used as the key; UpdateFields runs before it is
        /// read. If no row exists, the method returns early and the using block still disposes the
        /// connection.
        /// </summary>
        private void LoadUser(object sender, EventArgs e)
        {
            user.UpdateFields();
            AuthUsersTableRow key = new AuthUsersTableRow();
            key.LoginId = (string)user.LoginId.GetValue();
            using (Connection connection = ConnectionFactory.GetConnectionByName())
            {
                connection.Open();
                if (!new AuthUsersTableAccess(connection).Exists(key))
                {
                    result.Text = "No user " + key.LoginId;
                    return;
                }
                // The row is checked with AuthUsersTableAccess but fetched with AuthUsersAccess,
                // and the result replaces the adapter's entity before RenderView redraws the
                // fields.
                AuthUsersEntity found = new AuthUsersAccess(connection).Get(key.LoginId);
                user.SetEntity(found);
                user.RenderView();
                result.Text = "Loaded " + found.LoginId;
            }
        }

        /// <summary>
        /// The validation state is reset before Bind and IsValid is read after it; on failure,
        /// every message is shown one per line and nothing is written.
        /// </summary>
        private void SaveUser(object sender, EventArgs e)
        {
            user.ResetValidation();
            user.Bind();
            if (!user.IsValid)
            {
                result.Text = string.Join(Environment.NewLine, user.Messages.ToArray());
                return;
            }
            AuthUsersTableRow row = (AuthUsersTableRow)user.GetEntity();
            using (Connection connection = ConnectionFactory.GetConnectionByName())
            {
                connection.Open();
                AuthUsersTableAccess users = new AuthUsersTableAccess(connection);
                // The existence check on the bound row decides between Update and Insert; the
                // message is set only after the connection has been disposed.
                if (users.Exists(row))
                    users.Update(row);
                else
                    users.Insert(row);
            }
            result.Text = "Saved " + row.LoginId;
        }

        /// <summary>
        /// Every element is validated, even after a failure, so all errors show at once. An
        /// object[] value such as {1, 3} prints as "1,3", and each invalid line gets its
        /// ErrorMessage appended.
        /// </summary>
        private void CheckInputs(object sender, EventArgs e)
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, FormAdapterElement> input in inputs)
            {
                bool valid = input.Value.Validate(true);
                object value = input.Value.GetValue();
                string text = value is Array ? string.Join(",", Array.ConvertAll((object[])value, Convert.ToString)) : Convert.ToString(value);
                lines.Add(input.Key + " = " + text + (valid ? "" : "   <- " + input.Value.ErrorMessage));
            }
            result.Text = string.Join(Environment.NewLine, lines.ToArray());
        }

        private void ShowPalette(object sender, EventArgs e)
        {
            // A borderless window placed 10 pixels to the right of this form's edge and aligned
            // with its top; Show(this) makes this form its owner.
            Form palette = new Form { FormBorderStyle = FormBorderStyle.None, Size = new Size(180, 70), StartPosition = FormStartPosition.Manual, Location = new Point(Right + 10, Top), BackColor = Color.LightSteelBlue };
            Label handle = new Label { Text = "drag me", Dock = DockStyle.Top, BackColor = Color.SteelBlue, ForeColor = Color.White, Name = "handle" };
            Button close = new Button { Text = "Close", Top = 30, Left = 10 };
            close.Click += delegate { palette.Close(); };
            palette.Controls.Add(close);
            palette.Controls.Add(handle);
            // The dragger is given the palette and the handle label, and the instance is not kept
            // in any field.
            new WindowDragger(palette, handle);
            palette.Show(this);
        }
    }
}
