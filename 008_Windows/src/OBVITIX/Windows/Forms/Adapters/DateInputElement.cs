/*
 * Drives a TextBox for date entry. Keystrokes are limited to digits and date/time separators, text
 * is parsed by a DateTimeFilter built from the input format, and values are shown through an
 * optional composite format. The constructors take formats and validator either from strings or
 * from a FieldProperty, then hook KeyPress and Validating. On Validating, and on Leave once
 * FilterOnBlur is set true, the text is re-parsed and rewritten in the output format.
 */
using System;
using System.Windows.Forms;

namespace OBVITIX.Windows.Forms.Adapters
{
	using OBVITIX.FieldProperties;
	using OBVITIX.Forms;
	using OBVITIX.Forms.Filters;
	using OBVITIX.Validators;
	using OBVITIX.Util;

	using System.Text.RegularExpressions;

	public class DateInputElement : FormAdapterElement
	{

		/// <summary>
		/// Codes that keyPressHandler lets through unchecked, so backspace and the Ctrl editing
		/// shortcuts keep working.
		/// </summary>
		private enum ControlChars
		{
			CTRL_A = 0x01,
			CTRL_C = 0x03,
			CTRL_X = 0x18,
			CTRL_V = 0x16,
			CTRL_Z = 0x1A,
			BACKSPACE = 8
		}

		private TextBox theControl;

		private string inputFormat;
		private string outputFormat;

		/* 0-9 \-/ : .  spc*/
		private Regex acceptableCharPattern = new Regex(@"[\d\-/:\. ]");

		public DateInputElement()
		{
		}

		public DateInputElement(TextBox control)
		{
			theControl = control;
			// An empty output format makes formatValue fall back to StringUtil.StringValue.
			setup("yyyy/M/d", "");
			validator = createDefaultValidator();
			attachHandlers();
		}

		public DateInputElement(TextBox control, string inputFormat, string outputFormat)
		{
			theControl = control;
			setup(inputFormat, outputFormat);
			attachHandlers();
		}

		public DateInputElement(TextBox control, FieldProperty property)
		{
			theControl = control;
			setup(property, property.DisplayFormat);
			attachHandlers();
		}

		public DateInputElement(TextBox control, FieldProperty property, string inputFormat, string outputFormat)
		{
			theControl = control;
			setup(property, outputFormat);
			attachHandlers();
		}
		
		/// <summary>
		/// createDefaultValidator reads the inputFormat and outputFormat fields, so they must be
		/// assigned before it runs, as done here.
		/// </summary>
		public void setup(string inputFormat, string outputFormat)
		{
			this.inputFormat = inputFormat;
			this.outputFormat = outputFormat;
			filter = new DateTimeFilter(inputFormat);
			validator = createDefaultValidator();
		}

		public void setup(FieldProperty property, string outputFormat)
		{
			inputFormat = property.Format;
			this.outputFormat = outputFormat;
			filter = new DateTimeFilter(property.Format);
			// With a FieldProperty, the validator comes from the property instead of a built one.
			validator = FieldValidator.GetInstance(property);
		}

		private FieldValidator createDefaultValidator()
		{
			// Builds a datetime field property named after the control and copies both formats
			// onto it for the validator.
			FieldProperty prop = FieldProperty.NewInstance("datetime", "", theControl.Name, "", 8, 26, 0, true, 0, false);
			prop.DisplayFormat = outputFormat;
			prop.Format  =inputFormat;
			return FieldValidator.GetInstance(prop);
		}

		public override void UpdateField()
		{
			theValue = filter.FilterValue(theControl.Text);
		}

		public override void Render()
		{
			// A valid value is formatted; otherwise the stored value is shown unformatted as a
			// string.
			if(isValid)
			{
				theControl.Text = formatValue(theValue);
			}
			else
			{
				theControl.Text = StringUtil.StringValue(theValue);
			}
		}

		private string formatValue(object value)
		{
			string result = "";
			if(outputFormat == "")
				result = StringUtil.StringValue(value);
			else
			{
				// For example outputFormat "yyyy/MM/dd" gives "{0:yyyy/MM/dd}", which formats a
				// DateTime with that custom pattern.
				string format = "{0:" + outputFormat + "}";
				result = string.Format(format, value);
			}
		
			return result;
		}

		public override bool FilterOnBlur
		{
			get
			{
				return base.FilterOnBlur;
			}
			set
			{
				base.FilterOnBlur = value;
		
				// The Leave handler is attached only when the flag ends up true.
				if(filterOnBlur)
					theControl.Leave += new EventHandler(blurHandler);
			}
		}

		protected void blurHandler(object sender, EventArgs e)
		{
			theControl.Text = formatValue(filter.FilterValue(theControl.Text));
		}

		private void attachHandlers()
		{
			theControl.KeyPress += new KeyPressEventHandler(keyPressHandler);
			theControl.Validating += new System.ComponentModel.CancelEventHandler(validatingHandler);
		}

		private void keyPressHandler(object sender, KeyPressEventArgs e)
		{
			// Only printable characters are checked; with Ctrl+V passing through, pasted text is
			// checked only later on Validating.
			if(!isControlChar(e.KeyChar))
			{
				bool isValid = false;
				string newCharString = new string(e.KeyChar, 1);
				isValid = isAcceptable(newCharString);
				if(!isValid)
				{
					// Marking the event handled drops the character, so typing "a" is ignored
					// while "/" or ":" is accepted.
					e.Handled = true;
				}
			}
		}

		private bool isControlChar(char code)
		{
			if((int) code == (int)ControlChars.BACKSPACE)
				return true;
			else if((int) code == (int)ControlChars.CTRL_A)
				return true;
			else if((int) code == (int)ControlChars.CTRL_C)
				return true;
			else if((int) code == (int)ControlChars.CTRL_V)
				return true;
			else if((int) code == (int)ControlChars.CTRL_X)
				return true;
			else if((int) code == (int)ControlChars.CTRL_Z)
				return true;
			else
				return false;
		}

		private bool isAcceptable(string newCharString)
		{
			return acceptableCharPattern.IsMatch(newCharString);
		}

		private void validatingHandler(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Normalizes the text when focus is validated: a null parse clears the box, a date is
			// rewritten in the output format, and anything else is shown with ToString.
			object v = filter.FilterValue(theControl.Text);
			if(v == null)
			{
				theControl.Text = "";
			}
			else if(v is DateTime?)
			{
				DateTime? result = (DateTime?)v;
				if(result != null)
				theControl.Text = formatValue(result);
			}
			else
				theControl.Text = v.ToString();
		}
	}
}
