using System.Text;
using System.IO;

namespace OBVITIX.Util
{
	/// <summary>
	/// Splits a line into tokens, tab-separated by default. Quote characters are dropped, e.g.
	/// a\t"b\tc" -&gt; "a", "b\tc". A trailing delimiter yields one final empty token: "a\t" -&gt;
	/// "a", "".
	/// </summary>
	public class CsvTokenizer
	{
		private const int EOF = -1;
		private TextReader reader;
		private int c;
		private string token;
		private int delimiter = '\t'; // contents delimiter

		private int quote = '"'; // quote character

		private bool delimited; // the last token ended at a delimiter, so one more (maybe empty) follows

		public CsvTokenizer(TextReader reader) 
		{
			this.reader = reader;
			// c always holds the next unconsumed character, or EOF; every branch below reads ahead
			// exactly once per character it consumes.
			c = this.reader.Read();

		}

		public CsvTokenizer(string s) 
		{
			reader = new StringReader(s);
			c = reader.Read();
		}

		public CsvTokenizer(string s, int delimiter) 
		{
			reader = new StringReader(s);
			c = reader.Read();

			this.delimiter = delimiter;
		}

		public bool HasMoreTokens() 
		{
			if (c != EOF || delimited)
				return true;
			else
				return false;
		}

		public string NextToken() 
		{
			// After the last token, further calls return null.
			if(c == EOF && !delimited) 
			{
				this.token = null;
				return this.token;
			}
			delimited = false;

			StringBuilder token = new StringBuilder();
			bool inQuotation = false; // if in quotation?

			while(c != EOF) 
			{
				if(c == quote) 
				{
					// quote character
					if(inQuotation) 
					{
						// in quotation, quote char. is end char.
						c = reader.Read();
						inQuotation = false;
					}
					else 
					{
						// not in quotation, starts quotation
						inQuotation = true;
						c = reader.Read();
					}
				}
				else if(inQuotation) 
				{
					// in quotation
					if(c == '\\') 
					{
						// escape character
						token.Append((char)c);
						// The backslash and the character after it are both kept. The escaped
						// character is not matched against quote or delimiter, so \" and \t stay
						// inside the token.
						c = reader.Read();	// skip escape character
						token.Append((char)c);
						c = reader.Read();
					}
					else 
					{
						// other chracter
						token.Append((char)c);
						c = reader.Read();
					}
				}
				else 
				{
					// not in quotation
					if(c == delimiter) 
					{
						// contents delimiter
						//if delimiter is "\t" since tab is whitespace chracter,
						//the leading and trailing whitespace characters will be reduced by StringTokenizer managed.
						//remove the possibility to occurred this case.
						c = reader.Read();
						delimited = true;
						break;
					}
					else if(c == '\\') 
					{
						// escapse chracter
						token.Append((char)c);
						c = reader.Read();
						token.Append((char)c);
						c = reader.Read();
					}
					else 
					{
						// other chracter
						token.Append((char)c);
						c = reader.Read();
					}
				}
			}
			this.token = token.ToString();
			return this.token;
		}

	}
}
