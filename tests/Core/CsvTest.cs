/*
 * Exercises CsvReader over a string and over a StreamReader, CsvTokenizer, and StringTokenizer
 * with default and custom delimiters. The reader is driven by calling Next until false, then
 * GetValue by index or by header name. The tests pin down quoting, backslash escapes, empty
 * fields, and what comes back for absent columns.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using OBVITIX.IO;
using OBVITIX.Util;
using Xunit;

namespace Tests.Core
{
    public class CsvTest
    {
        [Fact]
        public void ReadsFileByIndexAndColumnName()
        {
            string path = Path.GetTempFileName();
            // The quoted field holds the delimiter, which must survive; the backslash-t pair in
            // the file text is a two-character escape that the reader turns into a real tab; the
            // surrounding quotes on the last field are stripped.
            File.WriteAllText(path, "id;name;city\n1;\"Sato; Taro\";東京\n2;Suzuki\\tJiro;\"Osaka\"\n", Encoding.UTF8);
            CsvReader r = new CsvReader(File.ReadAllText(path, Encoding.UTF8), ';');
            List<string> rows = new List<string>();
            while (r.Next())
                rows.Add(r.GetValue(0) + "|" + r.GetValue("name") + "|" + r.GetValue(2) + "|" + r.GetValue("zip") + "|" + r.GetValue(3));
            Assert.Equal(new[] { "1|Sato; Taro|東京||", "2|Suzuki\tJiro|Osaka||" }, rows);
            // ColumnDefinition maps each header name to its zero-based index.
            Assert.Equal(1, r.ColumnDefinition["name"]);

            r = new CsvReader(new StreamReader(path));
            // The flag is set before the first Next, so the header line comes back as data; with
            // no delimiter given, ';' is not a separator and the whole line is value 0.
            r.FirstLineAsColumnDefinition = false;
            Assert.True(r.Next());
            Assert.Equal("id;name;city", r.GetValue(0));
            // The stream-based reader holds the file open until Close, which must come before
            // File.Delete.
            r.Close();
            File.Delete(path);
        }

        [Fact]
        public void TokenizersSplitOnDelimitersAndKeepQuotedOnes()
        {
            List<string> tokens = new List<string>();
            // Two adjacent tabs give one empty token, and the tab inside quotes does not split.
            CsvTokenizer c = new CsvTokenizer("a\t\"b\tc\"\t\td");
            while (c.HasMoreTokens()) tokens.Add(c.NextToken());
            Assert.Equal(new[] { "a", "b\tc", "", "d" }, tokens);

            tokens.Clear();
            StringTokenizer s = new StringTokenizer("  alpha beta\t\tgamma\n");
            while (s.HasMoreTokens()) tokens.Add(s.NextToken());
            Assert.Equal(new[] { "alpha", "beta", "gamma" }, tokens);

            tokens.Clear();
            // StringTokenizer collapses runs of delimiters, so ",," yields no empty token, unlike
            // CsvTokenizer.
            s = new StringTokenizer("x,y,,z", new int[] { ',' });
            while (s.HasMoreTokens()) tokens.Add(s.NextToken());
            Assert.Equal(new[] { "x", "y", "z" }, tokens);
        }

        [Fact]
        public void EscapedBackslashAndEmptyFieldsAtTheEnd()
        {
            // In the data row, a doubled backslash collapses to one, backslash-t becomes a tab,
            // and the trailing comma leaves an empty third field.
            CsvReader r = new CsvReader("path,note,end\nC:\\\\temp\\\\new,a\\tb,\n");
            Assert.True(r.Next());
            Assert.Equal(new[] { "C:\\temp\\new", "a\tb", "" }, new[] { r.GetValue(0), r.GetValue(1), r.GetValue("end") });

            List<string> tokens = new List<string>();
            // The carriage return counts as whitespace, so "beta" carries no trailing "\r".
            StringTokenizer s = new StringTokenizer("alpha beta\r\n");
            while (s.HasMoreTokens()) tokens.Add(s.NextToken());
            Assert.Equal(new[] { "alpha", "beta" }, tokens);
            Assert.False(new StringTokenizer("").HasMoreTokens());
        }
    }
}
