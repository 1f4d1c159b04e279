/*
 * Supplies the last-resort error mail settings and the fixed header text that begins every error
 * mail body.
 */
using System;
using System.Text;

namespace OBVITIX.ErrorMail
{
	/// <summary> デフォルトエラーメール機能クラスです。 </summary>
	/// <remarks>コンストラクタが存在せず、スタティックメソッドからのみアクセス可能なクラスです。</remarks>
	internal class DefaultErrorMail
	{
		#region デフォルト値の定義

		static readonly System.Net.Mail.MailAddress defaultFrom =
			new System.Net.Mail.MailAddress(
				"alert-owner@sender.example",
				"システムエラー！",
				System.Text.Encoding.GetEncoding("iso-2022-jp"));
		static readonly System.Net.Mail.MailAddress defaultTo =
			new System.Net.Mail.MailAddress("alert_adv@ops.example");

		static readonly System.Net.Mail.MailAddress defaultCc =
			new System.Net.Mail.MailAddress("it_mobile@ops.example");

		static readonly string defaultSubject =
			"AD-Visor NEXT：システムエラー発生";

		static readonly string defaultBody =
			"AD-Visor NEXTにてシステムエラー（バッチ処理エラー）が発生しました。";
		#endregion

		/// <summary>
		/// Sets only From, To, CC and Subject; Bcc, ReplyTo, Sender and Comment keep
		/// ErrorMailSection's empty or null defaults.
		/// </summary>
		public static ErrorMailSection MakeErrorMailSection()
		{
			return new ErrorMailSection()
			{
				From = defaultFrom,
				To = { defaultTo },
				CC = { defaultCc },
				Subject = defaultSubject,
			};
		}

		public static string MakeDefaultBody(string comment)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(defaultBody);
			sb.AppendLine();
			// A null or empty comment adds no lines, so the header runs straight into the server
			// line.
			if(comment != null && comment != string.Empty)
			{
				sb.AppendLine(comment);
				sb.AppendLine();
			}
			sb.AppendLine("サーバー: " + System.Environment.MachineName);
			sb.AppendLine("プログラム: " + System.Diagnostics.Process.GetCurrentProcess().ProcessName);
			sb.AppendLine("発生日時: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
			sb.AppendLine();
			// The body ends with this error heading; ErrorMail appends the actual message directly
			// after it.
			sb.AppendLine("[エラー内容]");
			return sb.ToString();
		}
	}
}
