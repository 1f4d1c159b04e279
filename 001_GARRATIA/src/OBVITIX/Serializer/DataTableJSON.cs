/*
 * Builds a JSON object for a DataTable with a single Rows array, whose entries hold only the
 * requested columns, keyed by column name in the order given.
 */
using System;
using System.Data;

using Newtonsoft.Json;
using System.Collections.Specialized;

namespace OBVITIX.Serializer {
    public class DataTableJSON{
		protected DataTable mDataTable ;
        public DataTableJSON(DataTable dataTable) {
			mDataTable = dataTable;
        }
		
		/// <summary>
		/// Each name in columns must be a column of the table. DBNull becomes JSON null, and
		/// DateTime values become text through their current-culture ToString.
		/// </summary>
		public JavaScriptObject ToJSON(StringCollection columns) {
			JavaScriptObject o = new JavaScriptObject();
			
			JavaScriptArray rows = new JavaScriptArray();
			
			DataColumnCollection cs = mDataTable.Columns;
			for (int i = 0; i < mDataTable.Rows.Count; i++) {
				DataRow r = mDataTable.Rows[i];
				JavaScriptObject row = new JavaScriptObject();
				for (int j = 0; j < columns.Count; j++) {
					DataColumn c = cs[columns[j]];
					object val = r[c.ColumnName];
					if (val == DBNull.Value) val = null;
					else {
						if (c.DataType == typeof(System.DateTime)) val = val.ToString();
					}
					
					row.Add(c.ColumnName, val);
				}
				rows.Add(row);
			}
			o.Add("Rows", rows);
			
			return o;
		}
    }
}
