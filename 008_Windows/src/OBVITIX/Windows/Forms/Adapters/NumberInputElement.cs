/*
 * Drives a TextBox for decimal entry bounded by precision (total digits) and scale (fraction
 * digits). setup derives integer and fraction digit limits, then sets MaxLength, builds an
 * anchored pattern for the allowed shape and, if no output format was given, derives one. KeyPress
 * rejects any character other than digits, '-', '.' and ',' and any keystroke whose resulting text
 * breaks the pattern. Validating, and Leave once FilterOnBlur is set true, re-parse through
 * NumberFilter<decimal?> and rewrite the text formatted.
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

	public class NumberInputElement : FormAdapterElement
	{

		private enum ControlChars
		{
			CTRL_A = 0x01,
			CTRL_C = 0x03,
			CTRL_X = 0x18,
			CTRL_V = 0x16,
			CTRL_Z = 0x1A,
			BACKSPACE = 8
		}

		private const int PRECISION_MAX = 28;
		private const int SCALE_MAX = 28;
		/// <summary>
		/// Defaults give 20 integer digits and no fraction part.
		/// </summary>
		private const int PRECISION_DEFAULT = 20;
		private const int SCALE_DEFAULT = 0;

		private TextBox theControl;
		private string outputFormat;

		private int precision;
		private int scale;
		private int intPartMaxLength;
		private int decimalPartMaxLength;

		/* 0-9 , - . */
		private Regex acceptableCharPattern = new Regex(@"[\d\-\.,]");
		/// <summary>
		/// Replaced by an anchored pattern in setupValidPattern during every setup.
		/// </summary>
		private Regex validPattern = new Regex(@"\-?[\d]+(\.[\d]+)?");

		public NumberInputElement()
		{

		}

		public NumberInputElement(TextBox control)
		{
			theControl = control;
			setup(PRECISION_DEFAULT, SCALE_DEFAULT, "");
			validator = createDefaultValidator();
			
			attachHandlers();
		}

		public NumberInputElement(TextBox control, int precision, int scale)
		{
			theControl = control;
			setup(precision, scale, "");
			validator = createDefaultValidator();
			
			attachHandlers();
		}

		/// <summary>
		/// The validator is still set, by setup's call to createDefaultValidator.
		/// </summary>
		public NumberInputElement(TextBox control, int precision, int scale, string outputFormat)
		{
			theControl = control;
			setup(precision, scale, outputFormat);

			attachHandlers();
		}

		public NumberInputElement(TextBox control, FieldProperty property)
		{
			theControl = control;
			setup(property, property.DisplayFormat);

			attachHandlers();
		}
		
		public NumberInputElement(TextBox control, FieldProperty property, string outputFormat)
		{
			theControl = control;
			setup(property, outputFormat);
			
			attachHandlers();
		}
		
		public void setup(int precision, int scale, string outputFormat)
		{
			this.precision = precision;
			this.scale = scale;
			
			// For example precision 10 and scale 2 give 8 integer digits and 2 fraction digits.
			intPartMaxLength = precision - scale;
			decimalPartMaxLength = scale;

			
			this.outputFormat = outputFormat;
			filter = new NumberFilter<decimal?>(this.precision, this.scale);
			// createDefaultValidator reads the precision and scale fields, so they must be
			// assigned first.
			validator = createDefaultValidator();
			
			// These three steps depend on the derived lengths and outputFormat being set above.
			setupMaxLength();
			setupValidPattern();
			setupOutputFormat();
		}

		public void setup(FieldProperty property, string outputFormat)
		{
			precision = property.Precision;
			scale = property.Scale;
			
			intPartMaxLength = precision - scale;
			decimalPartMaxLength = scale;

			this.outputFormat = outputFormat;
			filter = new NumberFilter<decimal?>(precision, scale);
			validator = FieldValidator.GetInstance(property);
			
			setupMaxLength();
			setupValidPattern();
			setupOutputFormat();
		}


		private void setupMaxLength()
		{
			// Allows the integer digits, one comma per three of them, the point plus fraction
			// digits when scale > 0, and one character for a minus sign; for example 8 and 2 give
			// 8 + 2 + 3 + 1 = 14, and the defaults give 20 + 6 + 0 + 1 = 27.
			int maxLength = intPartMaxLength + intPartMaxLength/3 + ((decimalPartMaxLength == 0)?(0):(decimalPartMaxLength + 1)) + 1;
			theControl.MaxLength = maxLength;
		}

		private FieldValidator createDefaultValidator()
		{
			// Builds a decimal field property named after the control, carrying the current
			// precision and scale.
			FieldProperty prop = FieldProperty.NewInstance("decimal", "", theControl.Name, "", 0, precision, scale, true, 0, false);
			return FieldValidator.GetInstance(prop);
		}


		private void setupOutputFormat()
		{
			// An explicitly given output format is kept as is.
			if(outputFormat != "")
				return;

			// For 8 integer and 2 fraction digits this builds "#######0.##", so 1234.5 shows as
			// "1234.5" and zero as "0".
			string intFormat = StringUtil.Repeat("#", intPartMaxLength - 1) + "0";
			string decimalFormat = StringUtil.Repeat("#", decimalPartMaxLength);
			string format = intFormat + ((decimalPartMaxLength > 0)?("." + decimalFormat):(""));
			outputFormat = format;
		}

		private void setupValidPattern()
		{
			// Doubled braces escape string.Format. For 8 and 2 the result is
			// ^\-?[\d]{0,8}(\.[\d]{0,2})?$, which also accepts partial input such as "", "-" and
			// "12." while typing.
			string intPart = string.Format(@"\-?[\d]{{0,{0}}}", intPartMaxLength);
			string decimalPart = string.Format(@"\.[\d]{{0,{0}}}", decimalPartMaxLength);
			string pattern = intPart;
			if(decimalPartMaxLength > 0)
				pattern += "(" + decimalPart + ")?";
			validPattern = new Regex("^" + pattern + "$");
		}

		public override void UpdateField()
		{
			theValue = filter.FilterValue(theControl.Text);
		}

		public override void Render()
		{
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
			theControl.KeyDown += new KeyEventHandler(keyDownHandler);
			theControl.KeyPress += new KeyPressEventHandler(keyPressHandler);
			theControl.Validating += new System.ComponentModel.CancelEventHandler(validatingHandler);
		}

		private void keyDownHandler(object sender, KeyEventArgs e)
		{
		}

		private void keyPressHandler(object sender, KeyPressEventArgs e)
		{
			if(!isControlChar(e.KeyChar))
			{
				bool isValid = false;
				string newCharString = new string(e.KeyChar, 1);
				isValid = isAcceptable(newCharString);
				if(!isValid)
				{
					e.Handled = true;
				}
				else //is acceptable
				{
					TextBox txt = (TextBox)sender;
					string source = txt.Text;
					// Builds the text as it would be after the keystroke by replacing the current
					// selection; for "12.3" with the caret at the end, typing "4" gives "12.34".
					string newString = source.Substring(0, txt.SelectionStart) + newCharString + source.Substring(txt.SelectionStart + txt.SelectionLength);
	
					isValid = isValidPattern(newString);
	
					if(!isValid)
					{
						e.Handled = true;
					}
					else
					{ //OK
						// The parsed value is only written to trace output and does not affect
						// whether the key is accepted.
						decimal? value = NumberUtil.Parse<decimal?>(newString);
						System.Diagnostics.Trace.WriteLine("value    : " + value.ToString());
					}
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

		private bool isValidPattern(string newString)
		{
			// Commas are removed before matching, so "1,234" is checked as "1234" and comma
			// positions are not checked.
			return validPattern.IsMatch(newString.Replace(",", ""));
		}

		/// <summary>
		/// Counts non-overlapping occurrences by restarting the search after each match; "a,,b"
		/// with "," gives 2.
		/// </summary>
		private int countString(string source, string needle)
		{
			int count = 0;
			for(int i = source.IndexOf(needle); i >= 0;i = source.IndexOf(needle, i + needle.Length))
			{
				count ++;
			}
			return count;
		}

		private void validatingHandler(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Any result that is not a decimal becomes null, and string.Format writes a null
			// argument as an empty string, so text that does not parse to a decimal ends up
			// cleared.
			decimal? result = filter.FilterValue(theControl.Text) as decimal?;
			theControl.Text = formatValue(result);
		}
	}
}
