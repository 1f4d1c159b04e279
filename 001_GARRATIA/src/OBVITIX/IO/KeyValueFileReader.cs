/*
 * Reads key/value pairs one line at a time from a TextReader or a string, skipping blank lines and
 * lines that start with ";". Next moves to the next such line and splits it at the delimiter, "="
 * by default. GetKey and GetValue then return the two parts of that line, so Next must have
 * returned true before either is called.
 */
namespace OBVITIX.IO {
	using System;
	using System.IO;
	using OBVITIX.Util;

	public class KeyValueFileReader {

		private TextReader reader;
		private string[] keyValue;
		private string lineBuffer;
		private string delimiter = "=";

		public KeyValueFileReader(TextReader reader) {
			this.reader = reader;
			lineBuffer = "";
		}

		public KeyValueFileReader(string s) {
			reader = new StringReader(s);
			lineBuffer = "";
		}

		public KeyValueFileReader(string s, string delimiter) {
			reader = new StringReader(s);
			this.delimiter = delimiter;
			lineBuffer = "";
		}

		public bool Next() {

			if (reader.Peek() == -1) return false;

			while (reader.Peek() != -1) {

				// The comment check runs on the trimmed line.
				lineBuffer = StringUtil.Trim(reader.ReadLine());
				if (string.IsNullOrEmpty(lineBuffer)) continue;
				if (lineBuffer.StartsWith(";")) continue;

				break;
			}

			// This is reached when the input ends in blank or comment lines. For example, with
			// "a=1\n;x" the second Next reads ";x", runs out of input and returns false.
			if (string.IsNullOrEmpty(lineBuffer) || lineBuffer.StartsWith(";")) {
				lineBuffer = null;
				return false;
			}

			ParseLine();
			return true;
		}

		private void ParseLine() {

			keyValue = StringUtil.SplitKeyValue(lineBuffer, delimiter);
		}

		public string GetKey() {

			return keyValue[0];
		}
	
		public string GetValue() {

			return keyValue[1];
		}
	}
}
