/*
 * Converts DataTable and DataSet objects to and from a compact XML layout. A table element carries
 * a name attribute, a columns list of name/type pairs and a rows list, in which each cell is an
 * element named after its column with its text in a value attribute. The serialize methods build
 * the whole tree in the shared doc field before writing it, so the create helpers only work once
 * doc has been set. The deserialize methods load into the same field and walk the tree back into
 * new tables. Null cells write no element and come back as DBNull.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

using OBVITIX.Util;

namespace OBVITIX.Serializer {
    public class DataSXSerializer {

        /// <summary>
        /// Replaced at the start of every public call, and the create helpers build their nodes
        /// through it, so one instance should not run two calls at the same time.
        /// </summary>
        private XmlDocument doc;

        /// <summary>
        ///  빈 컬럼값은 데이터셋에 포함시키지 않음.
        /// </summary>
        public bool IgnoreEmptyValue;

        /// <summary>
        /// flag of human readble
        /// new line on attribute and idented
        /// </summary>
        public bool HumanReadable = false;

        public DataSXSerializer() {
        }

        /// <summary>
        /// Writes a single table as the document root, with no dataset wrapper. HumanReadable turns
        /// on indenting and puts each attribute on its own line.
        /// </summary>
        public void SerializeDataTable(TextWriter writer, DataTable table) {
            doc = new XmlDocument();
            doc.AppendChild(createDataTableElement(table));
            XmlWriterSettings settings = new XmlWriterSettings();
            if (HumanReadable) {
                settings.Indent = true;
                settings.NewLineOnAttributes = true;
            }
            else settings.Indent = false;
            // Close flushes the XML into writer; with the default XmlWriterSettings the TextWriter
            // itself stays open for the caller.
            XmlWriter xwriter = XmlWriter.Create(writer, settings);
            doc.WriteContentTo(xwriter);
            xwriter.Close();
        }

        /// <summary>
        /// Same as SerializeDataTable, but every table is wrapped in dataset and tables elements,
        /// which DeserializeDataSet expects.
        /// </summary>
        public void SerializeDataSet(TextWriter writer, DataSet data) {
            doc = new XmlDocument();
            doc.AppendChild(createDataSetElement(data));
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = false;

            if (HumanReadable) {
                settings.Indent = true;
                settings.NewLineOnAttributes = true;
            }
            else settings.Indent = false;            
            
            XmlWriter xwriter = XmlWriter.Create(writer, settings);
            doc.WriteContentTo(xwriter);
            xwriter.Close();
        }

        /// <summary>
        /// Expects the table element to be the document's last node, as SerializeDataTable writes
        /// it. XmlResolver is cleared so that loading fetches no external resources.
        /// </summary>
        public DataTable DeserializeDataTable(TextReader reader) {
            doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(reader);
            XmlElement ele = (XmlElement)doc.LastChild;
            return parseTable(ele);
        }

        /// <summary>
        /// The root here is the dataset element; its first child holds the tables.
        /// </summary>
        public DataSet DeserializeDataSet(TextReader reader) {
            doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(reader);
            XmlElement ele = (XmlElement)doc.LastChild;
            return parseDataSet(ele);
        }

        private XmlElement createDataSetElement(DataSet data) {
            XmlElement dsE = doc.CreateElement("dataset");
            XmlElement tbsE = doc.CreateElement("tables");
            foreach (DataTable t in data.Tables) {
                tbsE.AppendChild(createDataTableElement(t));
            }
            dsE.AppendChild(tbsE);
            return dsE;
        }

        private XmlElement createDataTableElement(DataTable table) {
            XmlElement tbE = doc.CreateElement("table");
            tbE.SetAttribute("name", table.TableName);
            tbE.AppendChild(createColumnsElement(table));
            tbE.AppendChild(createDataRowsElement(table));
            return tbE;
        }

        /// <summary>
        /// Each column's type is stored as its FullName without an assembly, for example
        /// System.Int32, and parseColumn resolves it again with Type.GetType.
        /// </summary>
        private XmlElement createColumnsElement(DataTable table) {
            XmlElement csE = doc.CreateElement("columns");
            for (int i = 0; i < table.Columns.Count; i++) {
                DataColumn c = table.Columns[i];
                XmlElement cE = doc.CreateElement("column");
                cE.SetAttribute("name", c.ColumnName);
                cE.SetAttribute("type", c.DataType.FullName);
                csE.AppendChild(cE);
            }
            return csE;
        }

        private XmlElement createDataRowsElement(DataTable table) {
            XmlElement rowsE = doc.CreateElement("rows");
            for (int i = 0; i < table.Rows.Count; i++) {
                XmlElement rowE = createDataRowElement(table.Rows[i]);
                rowsE.AppendChild(rowE);
            }
            return rowsE;
        }

        /// <summary>
        /// Cells are written in column order. A null return from createRowColumnElement leaves the
        /// cell out, and parseTable then reads it back as DBNull.
        /// </summary>
        private XmlElement createDataRowElement(DataRow row) {
            XmlElement rowE = doc.CreateElement("row");
            for (int i = 0; i < row.Table.Columns.Count; i++) {
                DataColumn c = row.Table.Columns[i];
                XmlElement colE = createRowColumnElement(row[c], c);
                if (colE != null) rowE.AppendChild(colE);
				
            }
            return rowE;
        }

        /// <summary>
        /// Element names come from XmlConvert.EncodeLocalName, so a column named "Unit Price"
        /// becomes Unit_x0020_Price. parseTable encodes names the same way to find the cell again.
        /// </summary>
        private XmlElement createRowColumnElement(object o, DataColumn column) {
            if (o == DBNull.Value) return null;
            // A value skipped here has no element, so on reading it becomes DBNull rather than an
            // empty string.
            if (IgnoreEmptyValue) {
                if (o == null) return null;
                if (StringUtil.StringValue(o) == "") return null;
            } 
            XmlElement colE = doc.CreateElement(XmlConvert.EncodeLocalName(column.ColumnName));
            // A null object still gets an element, but without a value attribute, so
            // parseRowColumn returns its empty inner text.
            if (o == null) { ; }
            else {
                if (o is string) {
                    // Character 0x0B is not allowed in XML 1.0 text, so vertical tabs are written
                    // as spaces and do not come back on reading.
                    o = o.ToString().Replace((char)0x0b, ' ');
                } else if (o is DateTime) {
                    // DateTimes use a fixed invariant-culture pattern with seven fraction digits,
                    // so the text does not depend on the current culture; the DateTime Kind is not
                    // stored.
                    o = ((DateTime)o).ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff", System.Globalization.CultureInfo.InvariantCulture);
                }
                colE.SetAttribute("value", o.ToString());
            }

            return colE;
        }

        /// <summary>
        /// element is the dataset root. Its first child is the tables element, and each child of
        /// that element is cast to XmlElement and parsed as a table.
        /// </summary>
        private DataSet parseDataSet(XmlElement element) {
            DataSet ds = new DataSet();
            XmlElement datasetE = (XmlElement)element.ChildNodes[0];
            for (int i = 0; i < datasetE.ChildNodes.Count; i++) {
                DataTable t = parseTable((XmlElement)datasetE.ChildNodes[i]);
                ds.Tables.Add(t);
            }
            return ds;
        }

        /// <summary>
        /// Columns are built first so that each row can find its cells by encoded column name. Each
        /// cell string is then converted to its column's type, and a column with no cell element in
        /// a row gets DBNull.
        /// </summary>
        private DataTable parseTable(XmlElement element) {
            DataTable table = new DataTable();
            table.TableName = element.GetAttribute("name");
            XmlElement columnsE = (XmlElement)element.SelectSingleNode("columns");
            table.Columns.AddRange(parseColumns(columnsE));

            XmlNodeList rowNodes = element.SelectNodes("rows/row");
            for (int i = 0; i < rowNodes.Count; i++) {
                XmlElement rowEle = (XmlElement)rowNodes.Item(i);
                DataRow row = table.NewRow();
                foreach (DataColumn c in table.Columns) {
                    row[c.ColumnName] = fixValue(c, parseRowColumn((XmlElement)rowEle.SelectSingleNode(XmlConvert.EncodeLocalName(c.ColumnName))));
                }
                table.Rows.Add(row);
            }
            return table;
        }

        private DataColumn[] parseColumns(XmlElement element) {
            DataColumn[] columns = new DataColumn[element.ChildNodes.Count];
            for (int i = 0; i < element.ChildNodes.Count; i++) {
                DataColumn c = parseColumn((XmlElement)element.ChildNodes[i]);
                columns[i] = c;
            }
            return columns;
        }

        /// <summary>
        /// Type.GetType with a bare full name such as System.String finds the core library types.
        /// </summary>
        private DataColumn parseColumn(XmlElement element) {
            string name = element.GetAttribute("name");
            string type = element.GetAttribute("type");
            int length = NumberUtil.Value<int>(element.GetAttribute("length"));
            DataColumn c = new DataColumn(name, Type.GetType(type));
            return c;
        }

        /// <summary>
        /// Returns null when the row has no cell element; otherwise it takes the value attribute,
        /// falling back to the inner text.
        /// </summary>
        private object parseRowColumn(XmlElement element) {
            if (element == null) return null;
            if (element.HasAttribute("value")) return element.GetAttribute("value");
            return element.InnerText;
        }

        /// <summary>
        /// Turns the string read from XML into the column's type through NumberUtil and DateUtil. A
        /// null input and an unparsable date both become DBNull, and column types not listed here,
        /// strings included, keep the string as read.
        /// </summary>
        private object fixValue(DataColumn c, object val) {
            Type t = c.DataType;
            if (val == null) return DBNull.Value;
            if (t == typeof(int)) {
                return NumberUtil.Value<int>(val);
            } else if (t == typeof(byte)) {
                return NumberUtil.Value<byte>(val);
            } else if (t == typeof(short)) {
                return NumberUtil.Value<short>(val);
            } else if (t == typeof(long)) {
                return NumberUtil.Value<long>(val);
            } else if (t == typeof(bool)) {
                return NumberUtil.Value<bool>(val);
            } else if (t == typeof(DateTime)) {
                DateTime? dt = OBVITIX.Util.DateUtil.DateValue(val);
                if (dt == null) return DBNull.Value;
                return dt;
            } else if (t == typeof(Decimal)) {
                return NumberUtil.Value<decimal>(val);
            } else if (t == typeof(float)) {
                return NumberUtil.Value<float>(val);
            } else if (t == typeof(double)) {
                return NumberUtil.Value<double>(val);
            }else if (t==typeof(Type)) {
                return Type.GetType(val.ToString());
            } else if (t.IsEnum) {
                return val;
            } else if (t.IsPrimitive ||t.IsValueType) {
                return val;
            } else return val;
        }        
    }
}
