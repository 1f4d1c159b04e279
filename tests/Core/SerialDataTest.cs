/*
 * Round-trip tests for the DataSet and DataTable serializers, to JSON and to XML. Sample builds
 * two tables that cover int, string with quote and markup characters, DateTime, decimal, bool,
 * long and double, plus rows of DBNull. AssertSame compares table names, column names and types,
 * and row values by position. The last test writes under one culture and reads under another, with
 * millisecond dates and a column name holding a space.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using OBVITIX.Serializer;
using Xunit;

namespace Tests.Core
{
    public class SerialDataTest
    {
        /// <summary>
        /// Built afresh on each call, so expected and actual never share a DataSet. The second
        /// users row is DBNull in every column except id and active, and the second items row has
        /// no code.
        /// </summary>
        private static DataSet Sample()
        {
            DataSet ds = new DataSet();
            DataTable users = ds.Tables.Add("users");
            users.Columns.Add("id", typeof(int));
            users.Columns.Add("name", typeof(string));
            users.Columns.Add("born", typeof(DateTime));
            users.Columns.Add("price", typeof(decimal));
            users.Columns.Add("active", typeof(bool));
            users.Rows.Add(1, "佐藤 \"a\" <b>", new DateTime(2001, 2, 3, 4, 5, 6), 12.5m, true);
            users.Rows.Add(2, DBNull.Value, DBNull.Value, DBNull.Value, false);
            DataTable items = ds.Tables.Add("items");
            items.Columns.Add("code", typeof(long));
            items.Columns.Add("rate", typeof(double));
            items.Rows.Add(9876543210L, 0.25);
            items.Rows.Add(DBNull.Value, 3.0);
            return ds;
        }

        /// <summary>
        /// The DataType must match exactly, so a decimal read back as double fails. ItemArray is
        /// compared item by item, so a null cell must come back as DBNull.Value, not as null.
        /// </summary>
        private static void AssertSame(DataSet expected, DataSet actual)
        {
            Assert.Equal(expected.Tables.Count, actual.Tables.Count);
            for (int t = 0; t < expected.Tables.Count; t++)
            {
                DataTable e = expected.Tables[t], a = actual.Tables[t];
                Assert.Equal(e.TableName, a.TableName);
                Assert.Equal(e.Columns.Count, a.Columns.Count);
                for (int c = 0; c < e.Columns.Count; c++)
                {
                    Assert.Equal(e.Columns[c].ColumnName, a.Columns[c].ColumnName);
                    Assert.Equal(e.Columns[c].DataType, a.Columns[c].DataType);
                }
                Assert.Equal(e.Rows.Count, a.Rows.Count);
                for (int r = 0; r < e.Rows.Count; r++)
                    Assert.Equal(e.Rows[r].ItemArray, a.Rows[r].ItemArray);
            }
        }

        [Fact]
        public void DataSetJsonRoundTrip()
        {
            DataSetJSON s = new DataSetJSON();
            StringWriter w = new StringWriter();
            s.SerializeDataSet(w, Sample());
            AssertSame(Sample(), s.DeserializeDataSet(new StringReader(w.ToString())));
        }

        [Fact]
        public void DataTableJsonGivesChosenColumns()
        {
            DataTableJSON s = new DataTableJSON(Sample().Tables["users"]);
            // Only the listed columns appear, one object per row inside "Rows", and DBNull becomes
            // null. The expected born value is DateTime's default ToString in the current culture,
            // so it follows the culture the test runs in.
            string json = JsonConvert.SerializeObject(s.ToJSON(new StringCollection { "id", "name", "born" }));
            Assert.Equal("{\"Rows\":[{\"id\":1,\"name\":\"佐藤 \\\"a\\\" <b>\",\"born\":\"" + new DateTime(2001, 2, 3, 4, 5, 6)
                + "\"},{\"id\":2,\"name\":null,\"born\":null}]}", json);
        }

        [Fact]
        public void DataSXRoundTrip()
        {
            DataSXSerializer s = new DataSXSerializer();
            StringWriter w;
            foreach (bool ignoreEmptyValue in new[] { false, true })   // the default keeps NULL cells as well
            {
                // With IgnoreEmptyValue set, NULL cells are left out of the text, yet they must
                // still read back as DBNull with the same columns.
                s.IgnoreEmptyValue = ignoreEmptyValue;
                w = new StringWriter();
                s.SerializeDataSet(w, Sample());
                AssertSame(Sample(), s.DeserializeDataSet(new StringReader(w.ToString())));
            }

            w = new StringWriter();
            // The table is written alone and read back as a DataTable. It is put into a new
            // DataSet so that AssertSame can compare it with Sample minus the users table.
            s.SerializeDataTable(w, Sample().Tables["items"]);
            DataSet one = new DataSet();
            one.Tables.Add(s.DeserializeDataTable(new StringReader(w.ToString())));
            DataSet expected = Sample();
            expected.Tables.Remove("users");
            AssertSame(expected, one);
        }

        [Fact]
        public void DatesKeepTheirFractionInAnotherCultureAndNamesMayHoldSpaces()
        {
            DataSet ds = new DataSet();
            DataTable t = ds.Tables.Add("t");
            t.Columns.Add("first name", typeof(string));
            t.Columns.Add("at", typeof(DateTime));
            // The 789 ms fraction must survive both formats.
            t.Rows.Add("Taro", new DateTime(2001, 2, 3, 4, 5, 6, 789));
            StringWriter json = new StringWriter(), xml = new StringWriter();
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // Written under ja-JP and read under en-US. The finally restores the caller's
                // culture, so later tests do not run under en-US.
                CultureInfo.CurrentCulture = new CultureInfo("ja-JP");
                new DataSetJSON().SerializeDataSet(json, ds);
                new DataSXSerializer().SerializeDataSet(xml, ds);
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                AssertSame(ds, new DataSetJSON().DeserializeDataSet(new StringReader(json.ToString())));
                AssertSame(ds, new DataSXSerializer().DeserializeDataSet(new StringReader(xml.ToString())));
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }
    }
}
