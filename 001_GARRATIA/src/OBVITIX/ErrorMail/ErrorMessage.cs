namespace OBVITIX.ErrorMail {
	using System;
	using System.Diagnostics;
	using System.Data.SqlClient;

	public class ErrorMessage {

		public static string FormatErrorMessage(System.Exception e) {

			string html = e.GetType().ToString();
			html += " " + e.Message;
			html += "\r\nTargetSite=" + e.TargetSite;

			if (e.GetType() == typeof(SqlException)) {
				SqlException sqle = (SqlException)e;
				html += "\r\n\r\n[SQL Server]";
				html += "\r\nErrorCode=" + sqle.ErrorCode;
				for (int i = 0; i < sqle.Errors.Count; i++) {
					html += "\r\n\r\n<< " + i + " >>";
					html += "\r\n  Source=" + sqle.Errors[i].Source;
					html += "\r\n  Number=" + sqle.Errors[i].Number;
					html += "\r\n  State=" + sqle.Errors[i].State;
					html += "\r\n  Class=" + sqle.Errors[i].Class;
					html += "\r\n  Server=" + sqle.Errors[i].Server;
					html += "\r\n  Message=" + sqle.Errors[i].Message;
					html += "\r\n  Procedure=" + sqle.Errors[i].Procedure;
					html += "\r\n  LineNumber=" + sqle.Errors[i].LineNumber;
				}
			}

			html += "\r\n\r\n[StackTrace]\r\n" + e.StackTrace;
			return html;
		}
	}
}
