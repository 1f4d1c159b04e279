/*
 * Converts a DataSet to JSON and back using Json.NET's JavaScriptObject and JavaScriptArray.
 * Serialization builds {"tables":[{"name", "columns":[{"name","type","nullable"}],
 * "rows":[{column: value}]}]}, writing DateTime as text and DBNull as null. Deserialization reads
 * that shape back, rebuilds each column from its type name, and passes each cell through fixValue
 * so the value again matches its column's type.
 */
using System;
using System.IO;
using System.Data;
using OBVITIX.Util;
using Newtonsoft.Json;
using OBVITIX.Serializer;

namespace OBVITIX.Serializer
{
    public class DataSetJSON
    {
        private JavaScriptObject jso;

        public void SerializeDataSet(TextWriter writer, DataSet data)
        {
            jso = createDataSetElement(data);
            JsonSerializer serializer = new JsonSerializer();
            serializer.Serialize(writer, jso);
        }

        public DataSet DeserializeDataSet(TextReader reader)
        {
            JsonSerializer serializer = new JsonSerializer();
            // The root must be an object holding a "tables" array, as written by SerializeDataSet.
            JavaScriptObject jso = serializer.Deserialize(new JsonTextReader(reader), typeof(JavaScriptObject)) as JavaScriptObject;
            return parseDataSet(jso);
        }
        private JavaScriptObject createDataSetElement(DataSet data)
        {
            JavaScriptObject result = new JavaScriptObject();
            JavaScriptArray tablesElement = new JavaScriptArray();
            foreach (DataTable table in data.Tables)
            {
                tablesElement.Add(createDataTableElement(table));
            }
            result.Add("tables", tablesElement);
            return result;
        }
        private JavaScriptObject createDataTableElement(DataTable table)
        {
            JavaScriptObject result = new JavaScriptObject();
            // The table name is stored so parseTable can restore it. Columns and rows go into
            // separate arrays so the schema can be rebuilt before any value is read.
            result.Add("name", table.TableName);

            result.Add("columns", createColumnsElement(table));
            result.Add("rows", createDataRowsElement(table));

            return result;
        }

        private JavaScriptArray createColumnsElement(DataTable table)
        {
            JavaScriptArray result = new JavaScriptArray();
            for (int n = 0; n < table.Columns.Count; n++)
            {
                JavaScriptObject columnElement = new JavaScriptObject();
                DataColumn column = table.Columns[n];
                columnElement.Add("name", column.ColumnName);
                // FullName carries no assembly name, so on reading, only types that Type.GetType
                // can resolve from a bare name, such as System.Int32 or System.DateTime in the
                // core library, come back correctly.
                columnElement.Add("type", column.DataType.FullName);
                columnElement.Add("nullable", column.AllowDBNull);
                result.Add(columnElement);
            }
            return result;
        }

        private JavaScriptArray createDataRowsElement(DataTable table)
        {
            JavaScriptArray rowsElement = new JavaScriptArray();
            for (int n = 0; n < table.Rows.Count; n++)
            {
                JavaScriptObject rowElement = createDataRowElement(table.Rows[n]);
                rowsElement.Add(rowElement);
            }
            return rowsElement;
        }

        private JavaScriptObject createDataRowElement(DataRow row)
        {
            JavaScriptObject rowElement = new JavaScriptObject();
            for (int n = 0; n < row.Table.Columns.Count; n++)
            {
                DataColumn column = row.Table.Columns[n];
                object val = row[column];
                // DateTime values become text with seven fractional digits in the invariant
                // culture, without offset or Kind; fixValue parses them back through
                // DateUtil.DateValue.
                if (val is DateTime)
                {
                    val = ((DateTime)val).ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff", System.Globalization.CultureInfo.InvariantCulture);
                }
                // DBNull is written as JSON null, and fixValue turns null back into DBNull.Value.
                if (val == DBNull.Value)
                {
                    rowElement.Add(column.ColumnName, null);
                }
                else
                {
                    rowElement.Add(column.ColumnName, val);
                }
            }

            return rowElement;
        }

        private DataSet parseDataSet(JavaScriptObject element)
        {
            DataSet result = new DataSet();
            JavaScriptArray tablesElement = (JavaScriptArray)element["tables"];
            for (int n = 0; n < tablesElement.Count; n++)
            {
                DataTable table = parseTable((JavaScriptObject)tablesElement[n]);
                result.Tables.Add(table);
            }
            return result;
        }

        private DataTable parseTable(JavaScriptObject element)
        {
            DataTable result = new DataTable();
            result.TableName = OBVITIX.Util.StringUtil.StringValue(element["name"]);

            // Columns are added before any row is created, because NewRow takes its schema from
            // the table's current columns.
            JavaScriptArray columnsElement = (JavaScriptArray)element["columns"];
            result.Columns.AddRange(parseColumns(columnsElement));
            JavaScriptArray rowsElement = (JavaScriptArray)element["rows"];
            for (int n = 0; n < rowsElement.Count; n++)
            {
                JavaScriptObject rowElement = (JavaScriptObject)rowsElement[n];
                DataRow row = result.NewRow();
                foreach (DataColumn c in result.Columns)
                {
                    // A column with no key in the row object is left at the new row's default
                    // value instead of failing.
                    if (rowElement.ContainsKey(c.ColumnName))
                    {
                        row[c.ColumnName] = fixValue(c, rowElement[c.ColumnName]);
                    }
                }
                result.Rows.Add(row);
            }

            return result;
        }

        DataColumn[] parseColumns(JavaScriptArray element)
        {
            DataColumn[] result = new DataColumn[element.Count];
            for (int n = 0; n < element.Count; n++)
            {
                DataColumn col = parseColumn((JavaScriptObject)element[n]);
                result[n] = col;
            }
            return result;
        }

        private DataColumn parseColumn(JavaScriptObject element)
        {
            string name = OBVITIX.Util.StringUtil.StringValue(element["name"]);
            string columnTypeName = OBVITIX.Util.StringUtil.StringValue(element["type"]);
            bool nullable = OBVITIX.Util.NumberUtil.BoolValue(element["nullable"]);

            // Type.GetType returns null for a name it cannot resolve from this assembly or the
            // core library.
            DataColumn result = new DataColumn(name, Type.GetType(columnTypeName));
            result.AllowDBNull = nullable;
            return result;
        }

        private object fixValue(DataColumn c, object val)
        {
            // JSON does not keep the .NET type of a cell, so each value is converted by its
            // column's DataType. For example, a number in an Int16 column goes through
            // NumberUtil.Value<Int16>, and a date column's text goes through DateUtil.DateValue.
            Type t = c.DataType;
            if (val == null) return DBNull.Value;
            else if (t == typeof(Int32))
            {
                return NumberUtil.Value<Int32>(val);
            }
            else if (t == typeof(Byte))
            {
                return NumberUtil.Value<Byte>(val);
            }
            else if (t == typeof(Int16))
            {
                return NumberUtil.Value<Int16>(val);
            }
            else if (t == typeof(Int64))
            {
                return NumberUtil.Value<Int64>(val);
            }
            else if (t == typeof(Boolean))
            {
                return NumberUtil.Value<Boolean>(val);
            }
            else if (t == typeof(DateTime))
            {
                return DateUtil.DateValue(val);
            }
            else if (t == typeof(Decimal))
            {
                return NumberUtil.Value<Decimal>(val);
            }
            else if (t == typeof(Single))
            {
                return NumberUtil.Value<Single>(val);
            }
            else if (t == typeof(Double))
            {
                return NumberUtil.Value<Double>(val);
            }
            else if (t == typeof(Type))
            {
                // Type columns hold a type name, and the same bare-name resolution rules apply as
                // for column types.
                return System.Type.GetType(val.ToString());
            }
            else if (t.IsEnum)
            {
                // Enums, other value types and reference types pass through unchanged, leaving any
                // conversion to the DataRow assignment in parseTable.
                return val;
            }
            else if (t.IsPrimitive || t.IsValueType)
            {
                return val;
            }
            else return val;
            }

        }
    }
