/*
 * Builds a plain-text exception report joined with CRLF. It holds the exception type and message
 * and the target method, then a block for each SQL Server error when the exception is a
 * SqlException, and ends with the stack trace.
 */
namespace OBVITIX.ErrorMail {
	using System;
	using System.Diagnostics;
	using System.Data.SqlClient;

	public class ErrorMessage {

		public static string FormatErrorMessage(System.Exception e) {

			string message = e.GetType().ToString();
			message += " " + e.Message;
			// A null TargetSite concatenates as an empty string, leaving just "TargetSite=".
			message += "\r\nTargetSite=" + e.TargetSite;

			if (e.GetType() == typeof(SqlException)) {
				SqlException sqle = (SqlException)e;
				message += "\r\n\r\n[SQL Server]";
				message += "\r\nErrorCode=" + sqle.ErrorCode;
				// Each SqlError gets its own block headed by its zero-based index, so the first is
				// "<< 0 >>".
				for (int i = 0; i < sqle.Errors.Count; i++) {
					message += "\r\n\r\n<< " + i + " >>";
					message += "\r\n  Source=" + sqle.Errors[i].Source;
					message += "\r\n  Number=" + sqle.Errors[i].Number;
					message += "\r\n  State=" + sqle.Errors[i].State;
					message += "\r\n  Class=" + sqle.Errors[i].Class;
					message += "\r\n  Server=" + sqle.Errors[i].Server;
					message += "\r\n  Message=" + sqle.Errors[i].Message;
					message += "\r\n  Procedure=" + sqle.Errors[i].Procedure;
					message += "\r\n  LineNumber=" + sqle.Errors[i].LineNumber;
				}
			}

			// An exception that was never thrown has no stack trace, so this section stays empty.
			message += "\r\n\r\n[StackTrace]\r\n" + e.StackTrace;
			return message;
		}
	}
}
